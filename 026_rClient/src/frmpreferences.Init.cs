// frmpreferences.InitializeComponent, which the first commit calls (frmpreferences.cs constructor) but has nowhere:
// it creates the declared controls, lays them out by tab (one panel per tool-strip tab, as tstrip*_Click show them)
// and wires the handlers the pieces hold by their names.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace rClient
{
    /// <summary>The preferences tool strip's renderer (the constructor sets it).</summary>
    internal class rclientToolStrip : ToolStripSystemRenderer { }

    public partial class frmpreferences
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            pnltopPanel = new System.Windows.Forms.Panel();
            lblHeader = new System.Windows.Forms.Label();
            lbtnClose = new System.Windows.Forms.LinkLabel();
            toolstripLeftPreferences = new System.Windows.Forms.ToolStrip();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            pnlconnection = new System.Windows.Forms.Panel();
            pnlbackupsettings = new System.Windows.Forms.Panel();
            chkHidetheBackupProgressScreen = new System.Windows.Forms.CheckBox();
            chkStealthMode = new System.Windows.Forms.CheckBox();
            chkScheduleOnStartUp = new System.Windows.Forms.CheckBox();
            btnDrateRelBrowse = new System.Windows.Forms.Button();
            txtdraterelrefpath = new System.Windows.Forms.TextBox();
            lblDrateRelRefPath = new System.Windows.Forms.Label();
            btnTempBrowse = new System.Windows.Forms.Button();
            txttempfilepath = new System.Windows.Forms.TextBox();
            lblTempFilePath = new System.Windows.Forms.Label();
            lblProcessingPriority = new System.Windows.Forms.Label();
            pnlclientLocks = new System.Windows.Forms.Panel();
            pnladvancedoptions = new System.Windows.Forms.Panel();
            pnlbackupExclusions = new System.Windows.Forms.Panel();
            chkLstboxVirtualExclusions = new System.Windows.Forms.CheckedListBox();
            lblVirtualExclusions = new System.Windows.Forms.Label();
            cmbBackupSet = new System.Windows.Forms.ComboBox();
            lblWildCardFolderExclusions = new System.Windows.Forms.Label();
            lblBackupSet = new System.Windows.Forms.Label();
            lblWildCardFileExclusions = new System.Windows.Forms.Label();
            rchTxtWildcardFileExclusions = new System.Windows.Forms.RichTextBox();
            rchtxtWildcardFolderExclusions = new System.Windows.Forms.RichTextBox();
            chkExchangeFolderLevelBackup = new System.Windows.Forms.CheckBox();
            chkSwitchBackupEngine = new System.Windows.Forms.CheckBox();
            btnApply = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            lblfolderExclusion = new System.Windows.Forms.Label();
            lblfileExclusion = new System.Windows.Forms.Label();
            chklockdeletefilesfromserver = new System.Windows.Forms.CheckBox();
            chklocksystemstateplugin = new System.Windows.Forms.CheckBox();
            chklockactivedirectoryplugin = new System.Windows.Forms.CheckBox();
            chklocksqlserverplugin = new System.Windows.Forms.CheckBox();
            chklockexchangeserverplugin = new System.Windows.Forms.CheckBox();
            chklocksimpleinterfacemode = new System.Windows.Forms.CheckBox();
            chklocksharepoint = new System.Windows.Forms.CheckBox();
            chklockcloudservices = new System.Windows.Forms.CheckBox();
            chklockfullimagebackupplugin = new System.Windows.Forms.CheckBox();
            chklockvmwareplugin = new System.Windows.Forms.CheckBox();
            chklockdbconvert = new System.Windows.Forms.CheckBox();
            chklockhypervplugin = new System.Windows.Forms.CheckBox();
            chklockredirectrestore = new System.Windows.Forms.CheckBox();
            chklockrunscheduleoption = new System.Windows.Forms.CheckBox();
            chklockrunnow = new System.Windows.Forms.CheckBox();
            chklockruncopytodisk = new System.Windows.Forms.CheckBox();
            chhlockrunestimator = new System.Windows.Forms.CheckBox();
            chklockencryptionkeymethod = new System.Windows.Forms.CheckBox();
            chklockEntirebackupsetmenu = new System.Windows.Forms.CheckBox();
            chklockAutoSelectfeature = new System.Windows.Forms.CheckBox();
            chkLockRestoreFileSelection = new System.Windows.Forms.CheckBox();
            chklockNewBackupsetmenu = new System.Windows.Forms.CheckBox();
            chkchangeFileSelection = new System.Windows.Forms.CheckBox();
            chkLockSchedulerWindow = new System.Windows.Forms.CheckBox();
            cmbprocessingpriorty = new System.Windows.Forms.ComboBox();
            pnluserpassword = new System.Windows.Forms.Panel();
            lblBackupSettingsLock = new System.Windows.Forms.Label();
            cmbencryptmethod = new System.Windows.Forms.ComboBox();
            btncreatesupportpack = new System.Windows.Forms.Button();
            btncreatekeyfile = new System.Windows.Forms.Button();
            btnGenerateKey = new System.Windows.Forms.Button();
            txtencryptionHex = new System.Windows.Forms.TextBox();
            lblEncryptionKeyHex = new System.Windows.Forms.Label();
            txtEncryptAscii = new System.Windows.Forms.TextBox();
            lblEncryptionKey = new System.Windows.Forms.Label();
            lblEncryptionMethod = new System.Windows.Forms.Label();
            gpboxMaxFileSizeLimit = new System.Windows.Forms.GroupBox();
            cmbMaxFileSize = new System.Windows.Forms.ComboBox();
            cmbManualFileSizeLimitSelection = new System.Windows.Forms.ComboBox();
            txtManualFileSizeLimitSelection = new System.Windows.Forms.TextBox();
            gpboxDrateRel = new System.Windows.Forms.GroupBox();
            cmbSpeedLevel = new System.Windows.Forms.ComboBox();
            lblSpeedLevel = new System.Windows.Forms.Label();
            cmbMaxMemoryUsage = new System.Windows.Forms.ComboBox();
            lblMaxMemoryUsage = new System.Windows.Forms.Label();
            txtDrateRelFolderLimit = new System.Windows.Forms.TextBox();
            lblDrateRelFolderLimit = new System.Windows.Forms.Label();
            txtStoreNameChars = new System.Windows.Forms.TextBox();
            lblStoreNameChars = new System.Windows.Forms.Label();
            shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            pnlregistration = new System.Windows.Forms.Panel();
            txtDUNLogin = new System.Windows.Forms.TextBox();
            txtEntryName = new System.Windows.Forms.TextBox();
            txtDUNPassword = new System.Windows.Forms.TextBox();
            txtEMail = new System.Windows.Forms.TextBox();
            lblEMail = new System.Windows.Forms.Label();
            txtFax = new System.Windows.Forms.TextBox();
            lblFax = new System.Windows.Forms.Label();
            txtZipCode = new System.Windows.Forms.TextBox();
            lblZipCode = new System.Windows.Forms.Label();
            txtTelephone = new System.Windows.Forms.TextBox();
            lblTelephone = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            txtCountry = new System.Windows.Forms.TextBox();
            lblCountry = new System.Windows.Forms.Label();
            txtState = new System.Windows.Forms.TextBox();
            lblstateeqs = new System.Windows.Forms.Label();
            txtCity = new System.Windows.Forms.TextBox();
            lblCityeq = new System.Windows.Forms.Label();
            txtAddress2 = new System.Windows.Forms.TextBox();
            lblAddress2eqs = new System.Windows.Forms.Label();
            txtAddress1 = new System.Windows.Forms.TextBox();
            lblAddress1eqs = new System.Windows.Forms.Label();
            txtCompany = new System.Windows.Forms.TextBox();
            lblcompany = new System.Windows.Forms.Label();
            txtName = new System.Windows.Forms.TextBox();
            lblnameeqs = new System.Windows.Forms.Label();
            txtModem = new System.Windows.Forms.TextBox();
            txtFTPURL = new System.Windows.Forms.TextBox();
            txtServerDialUpNumber2 = new System.Windows.Forms.TextBox();
            txtPrefix = new System.Windows.Forms.TextBox();
            chkprefix = new System.Windows.Forms.CheckBox();
            chkareacode = new System.Windows.Forms.CheckBox();
            txtAreaCode = new System.Windows.Forms.TextBox();
            txtTimeout = new System.Windows.Forms.TextBox();
            txtServerDialUpNumber1 = new System.Windows.Forms.TextBox();
            chkAdvanced = new System.Windows.Forms.CheckBox();
            chkAutoFilter = new System.Windows.Forms.CheckBox();
            ChkAlwaysSave = new System.Windows.Forms.CheckBox();
            lblCultureSettings = new System.Windows.Forms.Label();
            cmbculture = new System.Windows.Forms.ComboBox();
            tstripHeaderText = new System.Windows.Forms.ToolStripLabel();
            tstripConnection = new System.Windows.Forms.ToolStripLabel();
            tstripBackup = new System.Windows.Forms.ToolStripLabel();
            tstripClientLocks = new System.Windows.Forms.ToolStripLabel();
            tstripAdvncedOption = new System.Windows.Forms.ToolStripLabel();
            pnlToolstrip = new System.Windows.Forms.Panel();
            toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            lineB = new Microsoft.VisualBasic.PowerPacks.LineShape();
            lineR = new Microsoft.VisualBasic.PowerPacks.LineShape();
            gbothersettings = new System.Windows.Forms.GroupBox();
            tstripBackupExclusion = new System.Windows.Forms.ToolStripLabel();
            lblTemp = new System.Windows.Forms.Label();
            tbllayoupanelconnection = new System.Windows.Forms.TableLayoutPanel();
            lbloverridePassword = new System.Windows.Forms.Label();
            txtLogin = new System.Windows.Forms.TextBox();
            txtBandWidth = new System.Windows.Forms.TextBox();
            lblAccountGroup = new System.Windows.Forms.Label();
            lblBandWidth = new System.Windows.Forms.Label();
            txtAccountGroup = new System.Windows.Forms.TextBox();
            txtCommandPort = new System.Windows.Forms.TextBox();
            lblCommandPort = new System.Windows.Forms.Label();
            txtoverridepassword = new System.Windows.Forms.TextBox();
            txtBackupServerURL = new System.Windows.Forms.TextBox();
            lblPassword = new System.Windows.Forms.Label();
            lbllogin = new System.Windows.Forms.Label();
            txtPassword = new System.Windows.Forms.TextBox();
            lblBackupServerURL = new System.Windows.Forms.Label();
            lblConfirmPassword = new System.Windows.Forms.Label();
            txtConfirmPassword = new System.Windows.Forms.TextBox();
            btnEdit = new System.Windows.Forms.Button();
            toogleswitchmem = new JCS.ToggleSwitch();
            togggleswitchcpu = new JCS.ToggleSwitch();
            lblMemtres = new System.Windows.Forms.Label();
            Slidermemory = new ColorSlider.ColorSlider();
            lblcputres = new System.Windows.Forms.Label();
            SliderCpu = new ColorSlider.ColorSlider();
            lblmemmoryusage = new System.Windows.Forms.Label();
            lblcpuusage = new System.Windows.Forms.Label();
            btnFIBTempPath = new System.Windows.Forms.Button();
            txtFullImageBackupTempPath = new System.Windows.Forms.TextBox();
            lblFullImageBackupTempPath = new System.Windows.Forms.Label();
            grpbyFileAttributes = new System.Windows.Forms.GroupBox();
            chkTemporary = new System.Windows.Forms.CheckBox();
            chkReadOnly = new System.Windows.Forms.CheckBox();
            chkSystem = new System.Windows.Forms.CheckBox();
            chkHidden = new System.Windows.Forms.CheckBox();
            lblKeyLengthMsg = new System.Windows.Forms.Label();
            SuspendLayout();
            chkLstboxVirtualExclusions.Items.AddRange(new object[] { "Application Data", "Cookies", "History", "Temporary Internet Files", "System", "Temporary", "Windows" });
            cmbManualFileSizeLimitSelection.Items.AddRange(new object[] { "MB", "GB", "TB", "PB", "EB", "ZB", "YB" });
            cmbprocessingpriorty.Items.AddRange(new object[] { "Low", "Normal", "High" });
            cmbSpeedLevel.Items.AddRange(new object[] { "0", "1", "2", "3", "4", "5", "6", "7", "8" });   // the patch engine's speed levels
            cmbMaxMemoryUsage.Items.AddRange(new object[] { "16", "32", "64", "128", "256", "512" });   // megabytes, 16 the engine's default
            foreach (FieldInfo f in typeof(frmpreferences).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.GetValue(this) is Control c)
                {
                    c.Name = f.Name;
                    if (c is TextBox || c is ComboBox) c.Width = 300;
                    if (c is ComboBox cmb) cmb.DropDownStyle = ComboBoxStyle.DropDownList;
                    if (c is CheckBox || c is Label) c.AutoSize = true;
                    if (c is Button) c.Size = new Size(150, 28);
                }
            // the panels stand where the first commit keeps them (p, sz_panel_size), the tabs on their left
            ClientSize = new Size(p.X + sz_panel_size.Width, p.Y + sz_panel_size.Height + 45);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            pnltopPanel.SetBounds(0, 0, ClientSize.Width, p.Y - 4);
            lblHeader.SetBounds(8, 6, 600, 20);
            lbtnClose.SetBounds(ClientSize.Width - 30, 6, 24, 20);
            lbtnClose.Text = "X";
            pnltopPanel.Controls.AddRange(new Control[] { lblHeader, lbtnClose });
            toolstripLeftPreferences.Dock = DockStyle.Fill;
            toolstripLeftPreferences.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolstripLeftPreferences.Items.AddRange(new ToolStripItem[] { toolStripSeparator3, toolStripSeparator1, toolStripSeparator4, toolStripSeparator5, tstripHeaderText, tstripConnection, tstripBackup, tstripClientLocks, tstripAdvncedOption, toolStripButton1, tstripBackupExclusion });
            pnlToolstrip.SetBounds(0, p.Y, p.X - 4, sz_panel_size.Height);
            pnlToolstrip.Controls.Add(toolstripLeftPreferences);
            shapeContainer1.Shapes.AddRange(new Microsoft.VisualBasic.PowerPacks.Shape[] { lineB, lineR });

            TabPanel(pnlconnection, true);
            tbllayoupanelconnection.SetBounds(10, 5, sz_panel_size.Width - 30, 250);
            tbllayoupanelconnection.ColumnCount = 2;
            tbllayoupanelconnection.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 230));
            tbllayoupanelconnection.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Control[] connection = { lblBackupServerURL, txtBackupServerURL, lbllogin, txtLogin, lblPassword, txtPassword, lblConfirmPassword, txtConfirmPassword, lblAccountGroup, txtAccountGroup, lblCommandPort, txtCommandPort, lblBandWidth, txtBandWidth, lbloverridePassword, txtoverridepassword };
            for (int i = 0; i < connection.Length; i++)
                tbllayoupanelconnection.Controls.Add(connection[i], i % 2, i / 2);
            pnlconnection.Controls.Add(tbllayoupanelconnection);
            Rows(pnlconnection, 10, 255, new Control[] { null, btnEdit }, new Control[] { lblEncryptionMethod, cmbencryptmethod }, new Control[] { lblEncryptionKey, txtEncryptAscii, lblKeyLengthMsg },
                new Control[] { lblEncryptionKeyHex, txtencryptionHex }, new Control[] { null, btnGenerateKey, btncreatekeyfile, btncreatesupportpack });
            // the registration and dial-up values the form keeps but does not show
            pnlregistration.Controls.AddRange(new Control[] { pnluserpassword, txtDUNLogin, txtDUNPassword, txtFTPURL, txtServerDialUpNumber2, txtServerDialUpNumber1, txtEntryName, txtEMail, lblEMail, txtFax, lblFax, txtZipCode, lblZipCode, txtTelephone, lblTelephone, label2, txtCountry, lblCountry, txtState, lblstateeqs, txtCity, lblCityeq, txtAddress2, lblAddress2eqs, txtAddress1, lblAddress1eqs, txtCompany, lblcompany, txtName, lblnameeqs, txtModem, txtPrefix, chkprefix, chkareacode, txtAreaCode, txtTimeout, gbothersettings });
            gbothersettings.Controls.AddRange(new Control[] { chkAdvanced, chkAutoFilter, ChkAlwaysSave });
            pnlconnection.Controls.Add(pnlregistration);

            TabPanel(pnlbackupsettings, false);
            btnTempBrowse.Width = btnDrateRelBrowse.Width = btnFIBTempPath.Width = 90;
            btnGenerateKey.Width = btncreatekeyfile.Width = 140;
            btncreatesupportpack.Width = 170;
            Rows(pnlbackupsettings, 10, 10, new Control[] { lblTempFilePath, txttempfilepath, btnTempBrowse }, new Control[] { lblDrateRelRefPath, txtdraterelrefpath, btnDrateRelBrowse },
                new Control[] { lblFullImageBackupTempPath, txtFullImageBackupTempPath, btnFIBTempPath }, new Control[] { lblStoreNameChars, txtStoreNameChars },
                new Control[] { chkScheduleOnStartUp }, new Control[] { chkStealthMode }, new Control[] { chkHidetheBackupProgressScreen });
            gpboxMaxFileSizeLimit.SetBounds(10, 270, 340, 110);
            cmbMaxFileSize.Width = txtManualFileSizeLimitSelection.Width = 150;
            cmbManualFileSizeLimitSelection.Width = 80;
            Rows(gpboxMaxFileSizeLimit, -220, 25, new Control[] { null, cmbMaxFileSize }, new Control[] { null, txtManualFileSizeLimitSelection, cmbManualFileSizeLimitSelection });
            gpboxDrateRel.SetBounds(360, 270, 350, 130);
            cmbSpeedLevel.Width = cmbMaxMemoryUsage.Width = txtDrateRelFolderLimit.Width = 90;
            Rows(gpboxDrateRel, 10, 25, new Control[] { lblSpeedLevel, cmbSpeedLevel }, new Control[] { lblMaxMemoryUsage, cmbMaxMemoryUsage }, new Control[] { lblDrateRelFolderLimit, txtDrateRelFolderLimit });
            pnlbackupsettings.Controls.AddRange(new Control[] { gpboxMaxFileSizeLimit, gpboxDrateRel });

            TabPanel(pnladvancedoptions, false);
            togggleswitchcpu.Width = toogleswitchmem.Width = 50;
            SliderCpu.Width = Slidermemory.Width = 200;
            Rows(pnladvancedoptions, 10, 10, new Control[] { lblCultureSettings, cmbculture }, new Control[] { lblProcessingPriority, cmbprocessingpriorty }, new Control[] { chkSwitchBackupEngine },
                new Control[] { chkExchangeFolderLevelBackup }, new Control[] { lblcpuusage, togggleswitchcpu, SliderCpu, lblcputres }, new Control[] { lblmemmoryusage, toogleswitchmem, Slidermemory, lblMemtres });
            grpbyFileAttributes.SetBounds(10, 280, 500, 60);
            foreach (CheckBox c in new[] { chkHidden, chkSystem, chkReadOnly, chkTemporary }) { c.AutoSize = false; c.Width = 115; }
            Rows(grpbyFileAttributes, 10 - 230, 25, new Control[] { null, chkHidden, chkSystem, chkReadOnly, chkTemporary });
            pnladvancedoptions.Controls.Add(grpbyFileAttributes);

            TabPanel(pnlclientLocks, false);
            lblBackupSettingsLock.Location = new Point(10, 10);
            pnlclientLocks.Controls.Add(lblBackupSettingsLock);
            CheckBox[] locks = { chkLockSchedulerWindow, chkchangeFileSelection, chklockNewBackupsetmenu, chklockEntirebackupsetmenu, chklockAutoSelectfeature, chkLockRestoreFileSelection, chklockredirectrestore, chklockrunscheduleoption, chklockrunnow, chklockruncopytodisk, chhlockrunestimator, chklockencryptionkeymethod, chklockdeletefilesfromserver, chklocksystemstateplugin, chklockactivedirectoryplugin, chklocksqlserverplugin, chklockexchangeserverplugin, chklocksimpleinterfacemode, chklocksharepoint, chklockcloudservices, chklockfullimagebackupplugin, chklockvmwareplugin, chklockdbconvert, chklockhypervplugin };
            for (int i = 0; i < locks.Length; i++) locks[i].Location = new Point(20 + i / 12 * 340, 40 + i % 12 * 28);
            pnlclientLocks.Controls.AddRange(locks);

            TabPanel(pnlbackupExclusions, false);
            rchTxtWildcardFileExclusions.Size = rchtxtWildcardFolderExclusions.Size = new Size(450, 60);
            chkLstboxVirtualExclusions.Size = new Size(300, 130);
            Rows(pnlbackupExclusions, 10, 10, new Control[] { lblBackupSet, cmbBackupSet }, new Control[] { lblWildCardFileExclusions, rchTxtWildcardFileExclusions }, new Control[] { null, lblfileExclusion },
                new Control[] { lblWildCardFolderExclusions, rchtxtWildcardFolderExclusions }, new Control[] { null, lblfolderExclusion }, new Control[] { lblVirtualExclusions, chkLstboxVirtualExclusions });
            lblTemp.SetBounds(0, sz_panel_size.Height - 20, p.X - 4, 20);
            pnlToolstrip.Controls.Add(lblTemp);
            lblTemp.BringToFront();
            btnApply.SetBounds(ClientSize.Width - 200, ClientSize.Height - 38, 90, 28);
            btnCancel.SetBounds(ClientSize.Width - 100, ClientSize.Height - 38, 90, 28);
            Controls.AddRange(new Control[] { pnlconnection, pnlbackupsettings, pnlclientLocks, pnladvancedoptions, pnlbackupExclusions, pnlToolstrip, pnltopPanel, btnApply, btnCancel, shapeContainer1 });
            cmbencryptmethod.SelectedIndexChanged += cmbencryptmethod_SelectedIndexChanged;
            cmbBackupSet.SelectedIndexChanged += cmbBackupSet_SelectedIndexChanged;
            rchtxtWildcardFolderExclusions.MouseHover += rchtxtWildcardFolderExclusions_MouseHover;
            txtEncryptAscii.TextChanged += txtEncryptAscii_TextChanged;
            txtEncryptAscii.Enter += txtEncryptAscii_Enter;
            btnGenerateKey.Click += btnGenerateKey_Click;
            btncreatekeyfile.Click += btncreatekeyfile_Click;
            cmbMaxFileSize.SelectedIndexChanged += cmbMaxFileSize_SelectedIndexChanged;
            btncreatesupportpack.Click += btncreatesupportpack_Click;
            btnCancel.Click += btnCancel_Click;
            btnEdit.MouseEnter += btnEdit_MouseEnter;
            btnEdit.MouseLeave += btnEdit_MouseLeave;
            chkSwitchBackupEngine.CheckedChanged += chkSwitchBackupEngine_CheckedChanged;
            cmbMaxMemoryUsage.SelectedIndexChanged += cmbMaxMemoryUsage_SelectedIndexChanged;
            txtencryptionHex.TextChanged += txtencryptionHex_TextChanged;
            txttempfilepath.TextChanged += txttempfilepath_TextChanged;
            txtencryptionHex.Enter += txtencryptionHex_Enter;
            txtencryptionHex.KeyPress += txtencryptionHex_KeyPress;
            cmbprocessingpriorty.Click += cmbprocessingpriorty_Click;
            cmbculture.SelectedIndexChanged += cmbculture_SelectedIndexChanged;
            txtStoreNameChars.Validating += txtStoreNameChars_Validating;
            txtPassword.GotFocus += txtPassword_GotFocus;
            txtPassword.LostFocus += txtPassword_LostFocus;
            txtEncryptAscii.LostFocus += txtEncryptAscii_LostFocus;
            txtConfirmPassword.Leave += txtConfirmPassword_Leave;
            txtDrateRelFolderLimit.Validating += txtDrateRelFolderLimit_Validating;
            btncreatekeyfile.MouseEnter += btncreatekeyfile_MouseEnter;
            btncreatekeyfile.MouseLeave += btncreatekeyfile_MouseLeave;
            btncreatesupportpack.MouseEnter += btncreatesupportpack_MouseEnter;
            btncreatesupportpack.MouseLeave += btncreatesupportpack_MouseLeave;
            btnGenerateKey.MouseEnter += btnGenerateKey_MouseEnter;
            btnGenerateKey.MouseLeave += btnGenerateKey_MouseLeave;
            btnTempBrowse.MouseEnter += btnTempBrowse_MouseEnter;
            btnTempBrowse.MouseLeave += btnTempBrowse_MouseLeave;
            btnDrateRelBrowse.MouseEnter += btnDrateRelBrowse_MouseEnter;
            btnDrateRelBrowse.MouseLeave += btnDrateRelBrowse_MouseLeave;
            btnApply.MouseEnter += btnApply_MouseEnter;
            btnApply.MouseLeave += btnApply_MouseLeave;
            btnCancel.MouseEnter += btnCancel_MouseEnter;
            btnCancel.MouseLeave += btnCancel_MouseLeave;
            txtLogin.TextChanged += txtLogin_TextChanged;
            chkExchangeFolderLevelBackup.Click += chkExchangeFolderLevelBackup_Click;
            txtPassword.Leave += txtPassword_Leave;
            SliderCpu.Scroll += SliderCpu_Scroll;
            Slidermemory.Scroll += Slidermemory_Scroll;
            togggleswitchcpu.CheckedChanged += togggleswitchcpu_CheckedChanged;
            toogleswitchmem.CheckedChanged += toogleswitchmem_CheckedChanged;
            Activated += frmpreferences_Activated;
            btnEdit.Click += btnEdit_Click;
            txtManualFileSizeLimitSelection.TextChanged += txtManualFileSizeLimitSelection_TextChanged;
            cmbManualFileSizeLimitSelection.SelectedIndexChanged += cmbManualFileSizeLimitSelection_SelectedIndexChanged;
            Load += frmpreferencescopy_Load;
            lbtnClose.MouseHover += lbtnClose_MouseHover;
            txtdraterelrefpath.TextChanged += txtdraterelrefpath_TextChanged;
            lbtnClose.MouseLeave += lbtnClose_MouseLeave;
            chkHidetheBackupProgressScreen.CheckedChanged += chkHidetheBackupProgressScreen_CheckedChanged;
            cmbSpeedLevel.SelectedIndexChanged += cmbSpeedLevel_SelectedIndexChanged;
            btnTempBrowse.Click += btnTempBrowse_Click;
            btnDrateRelBrowse.Click += btnDrateRelBrowse_Click;
            tstripConnection.Click += tstripConnection_Click;
            tstripBackup.Click += tstripBackup_Click;
            tstripClientLocks.Click += tstripClientLocks_Click;
            tstripAdvncedOption.Click += tstripAdvncedOption_Click;
            tstripBackupExclusion.Click += tstripBackupExclusion_Click;
            lbtnClose.LinkClicked += lbtnClose_LinkClicked;
            pnltopPanel.MouseDown += pnltopPanel_MouseDown;
            pnltopPanel.MouseMove += pnltopPanel_MouseMove;
            pnltopPanel.MouseUp += pnltopPanel_MouseUp;
            txtPassword.TextChanged += txtPassword_TextChanged;
            tstripHeaderText.MouseMove += tstripHeaderText_MouseMove;
            tstripHeaderText.MouseUp += tstripHeaderText_MouseUp;
            tstripHeaderText.MouseDown += tstripHeaderText_MouseDown;
            btnApply.Click += btnApply_Click;
            btncreatekeyfile.MouseHover += btncreatekeyfile_MouseHover;
            btncreatesupportpack.MouseHover += btncreatesupportpack_MouseHover;
            txtEncryptAscii.Leave += txtEncryptAscii_Leave;
            ResumeLayout(false);
        }

        /// <summary>A tab's panel where the first commit keeps them (p, sz_panel_size).</summary>
        private void TabPanel(Panel pnl, bool bVisible)
        {
            // Every tab panel gets these same bounds, so they stack on top of each other and only
            // Visible decides which one shows.
            pnl.SetBounds(p.X, p.Y, sz_panel_size.Width, sz_panel_size.Height);
            pnl.AutoScroll = true;
            pnl.Visible = bVisible;
        }

        /// <summary>Rows of a caption and its fields, from y on: the caption (a label, or a box that carries its own text) at x,
        /// the fields left to right from x + 230 (null leaves the caption's place empty).</summary>
        private static void Rows(Control parent, int x, int y, params Control[][] rows)
        {
            foreach (Control[] row in rows)
            {
                int cx = x, h = 24;
                for (int i = 0; i < row.Length; i++)
                {
                    // Fields start at x + 230 unless the caption runs past that point. Example: x
                    // = 10 and a caption 100 wide gives cx = 118, then Max(118, 240) = 240.
                    if (i == 1) cx = Math.Max(cx, x + 230);
                    if (row[i] == null) continue;
                    // Labels are moved down 4 so their text lines up with the taller boxes beside
                    // them.
                    row[i].Location = new Point(cx, y + (row[i] is Label ? 4 : 0));
                    parent.Controls.Add(row[i]);
                    cx += row[i].Width + 8;
                    h = Math.Max(h, row[i].Height);
                }
                // Each row is as tall as its tallest control, and at least 24, with an 8-pixel gap
                // before the next row.
                y += h + 8;
            }
        }
    }
}
