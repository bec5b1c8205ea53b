/*
 * A preferences window that stores CPU and memory usage limits for the client and shows localised
 * messages. The constructor loads a culture-specific INI file into ini_File, builds the designer
 * controls and sets up the left tool strip. The CPU and memory toggle switches turn each threshold
 * slider on or off. The toggle and slider handlers write the chosen value, or "0" when the switch
 * is off, into the NGClient section of BackupSetup.ini, but only if that file already exists.
 * cputres and memtres remember the last value so that turning a switch back on restores it, and
 * every handler does nothing while bLoading is true.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualBasic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using RBSysLibNet82;
using valbeZa;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Management;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace rClient
{
    public partial class frmpreferences : System.Windows.Forms.Form
    {
        /// <summary>
        /// File name of the settings INI that the threshold handlers write to; each handler joins
        /// it to Global.ClientDB through Common.AppendBS before every read or write.
        /// </summary>
        private const string sIniName = "BackupSetup.ini";
        private Point offset;
        private CheckBox[] chkboxarrays;


        public frmpreferences()
            : base()
        {
            // The culture name becomes the file's base name, so a strCulture of "en-US" reads
            // en-US.ini from a Culture folder under ClientDB; ini_File is set before
            // InitializeComponent and is used later for localised message text.
            ini_File = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture")+Global.strCulture+".ini");
            InitializeComponent();
            SetPropertiesForStylesTabSwitches();
            toolstripLeftPreferences.Renderer = new rclientToolStrip();
            toolstripLeftPreferences.RenderMode = ToolStripRenderMode.System;
        }

        #region Color Slider Eventhandlers

        /// <summary>
        /// Saves the dragged CPU threshold at once; e.NewValue is both written to the INI and
        /// cached, so dragging to 75 stores CpuThreshold=75 and sets cputres to 75.
        /// </summary>
        private void SliderCpu_Scroll(object sender, ScrollEventArgs e)
        {

                    // bLoading stays true while the form fills its controls, so values set by code
                    // at that stage are not written back to the INI.
                    if (!bLoading)
                    {
                        INIFile INI = new INIFile(Common.AppendBS(Global.ClientDB) + sIniName);

                        // The cached value changes only when the INI file exists; if
                        // BackupSetup.ini is missing, a drag moves the slider but neither cputres
                        // nor the file changes.
                        if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + sIniName))
                        {
                            INI.IniWriteValue("NGClient", "CpuThreshold", e.NewValue.ToString());
                            cputres = e.NewValue;
                        }
                    }

        }

        /// <summary>
        /// Memory counterpart of SliderCpu_Scroll: it writes e.NewValue under MemoryThreshold and
        /// caches it in memtres, under the same bLoading and file-exists conditions.
        /// </summary>
        private void Slidermemory_Scroll(object sender, ScrollEventArgs e)
        {
            if (!bLoading)
            {

                INIFile INI = new INIFile(Common.AppendBS(Global.ClientDB) + sIniName);

                if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + sIniName))
                {
                    INI.IniWriteValue("NGClient", "MemoryThreshold", e.NewValue.ToString());
                    memtres = e.NewValue;
                }
            }
            
        }

        #endregion

        #region Toggle switch event Handlers

        /// <summary>
        /// Event handler for handling toogle switch value change for CPUUsage
        /// </summary>
        /// <param name="sender">sender of event</param>
        /// <param name="e">Information about event</param>
        /// 
        private void togggleswitchcpu_CheckedChanged(object sender, EventArgs e)
        {

            // On turns the slider back on and restores its last value; off disables it and stores
            // "0", which acts as the "no CPU limit" marker in the INI.
            INIFile INI = null;
            if (!bLoading)
            {
                if (togggleswitchcpu.Checked == true)
                {
                    // A cputres of 0 means no threshold has been kept, either because none was set
                    // or because the switch was turned off, so the slider starts at 90. For
                    // example, off and then on gives a slider at 90 and CpuThreshold=90.
                    if (cputres == 0)
                    {
                        lblcputres.Enabled = true;
                        this.SliderCpu.Enabled = true;
                        this.SliderCpu.Value = 90;
                    }
                    else
                    {
                        lblcputres.Enabled = true;
                        this.SliderCpu.Enabled = true;
                        this.SliderCpu.Value = cputres;
                    }

                     // Whatever value the slider now shows is saved, so the INI matches the screen
                     // even when the default of 90 was just applied.
                     INI = new INIFile(Common.AppendBS(Global.ClientDB) + sIniName);

                    if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + sIniName))
                        INI.IniWriteValue("NGClient", "CpuThreshold", SliderCpu.Value.ToString());
                }
                else
                {
                    // Clearing the cache makes the next switch-on fall back to 90 instead of the
                    // value used before the switch was turned off.
                    cputres = 0;

                    lblcputres.Enabled = false;
                    this.SliderCpu.Enabled = false;
                    // 10 is only what the disabled slider shows; the stored setting is "0", not
                    // 10.
                    this.SliderCpu.Value = 10;
                    INI = new INIFile(Common.AppendBS(Global.ClientDB) + sIniName);

                    if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + sIniName))
                        INI.IniWriteValue("NGClient", "CpuThreshold", "0");


                }
            }
        }

        /// <summary>
        /// Event handler for handling toogle switch value change for MemoryUsage
        /// </summary>
        /// <param name="sender">sender of event</param>
        /// <param name="e">Information about event</param>
        /// 
        private void toogleswitchmem_CheckedChanged(object sender, EventArgs e)
        {
            // Same on/off logic as the CPU toggle, applied to the memory slider, the
            // MemoryThreshold key and memtres.
            INIFile INI = null;
            if (!bLoading)
            {
                if (toogleswitchmem.Checked == true)
                {

                    // With no remembered value, the memory slider defaults to 80; the CPU slider
                    // defaults to 90.
                    if (memtres == 0)
                    {
                        lblMemtres.Enabled = true;
                        this.Slidermemory.Enabled = true;
                        this.Slidermemory.Value = 80;
                    }
                    else
                    {
                        lblMemtres.Enabled = true;
                        this.Slidermemory.Enabled = true;
                        this.Slidermemory.Value = memtres;
                    }

                    INI = new INIFile(Common.AppendBS(Global.ClientDB) + sIniName);

                    if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + sIniName))
                        INI.IniWriteValue("NGClient", "MemoryThreshold", Slidermemory.Value.ToString());

                }
                else
                {
                    // Resetting memtres means re-enabling starts again from 80.
                    memtres = 0;

                    lblMemtres.Enabled = false;
                    this.Slidermemory.Enabled = false;
                    // The disabled slider shows 10 while the INI records "0" for memory.
                    this.Slidermemory.Value = 10;

                    INI = new INIFile(Common.AppendBS(Global.ClientDB) + sIniName);

                    if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + sIniName))
                        INI.IniWriteValue("NGClient", "MemoryThreshold", "0");

                }
            }
        }

        #endregion

        #region External Methods declared

        /// <summary>
        /// Win32 CopyFile from kernel32; bFailIfExists controls whether an existing target file
        /// blocks the copy.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "CopyFile")]
        static extern long CopyFile(string lpExistingFileName, string lpNewFileName, bool bFailIfExists);

        /// <summary>
        /// CARRCREATEKEYSPACE returns an int handle, and the clear, destroy, initialize and encrypt
        /// entry points below each take that handle as carrickHandle.
        /// </summary>
        [DllImport("rbcardes32.DLL", EntryPoint = "CARRCREATEKEYSPACE")]
        private static extern int CARRCREATEKEYSPACE();

        [DllImport("rbcardes32.DLL", EntryPoint = "CARRCLEARKEYSPACE")]
        private static extern void CARRCLEARKEYSPACE(int carrickHandle);

        [DllImport("rbcardes32.DLL", EntryPoint = "CARRDESTROYKEYSPACE")]
        private static extern long CARRDESTROYKEYSPACE(int carrickHandle);

        /// <summary>
        /// Takes the key string together with an explicit keyLen, so the length passed must
        /// describe the string supplied.
        /// </summary>
        [DllImport("rbcardes32.DLL", EntryPoint = "CARRINITIALIZEKEYSPACE")]
        private static extern int CARRINITIALIZEKEYSPACE(int carrickHandle, string theKey, int keyLen);

        /// <summary>
        /// Both buffers are marshalled as strings, and numberOfBlocks is passed as a 4-byte
        /// integer.
        /// </summary>
        [DllImport("rbcardes32.DLL", EntryPoint = "CARRENCRYPT")]
        private static extern int CARRENCRYPT(
        [MarshalAs(UnmanagedType.I4)] int carrickHandle,
        string inputBuffer, string outputBuffer,
        [MarshalAs(UnmanagedType.I4)] int numberOfBlocks
        );

        #endregion

        #region Private Variable Declaration

        /// <summary>
        /// Last enabled CPU threshold as a slider value; 0 means the switch is off or no value has
        /// been kept in this form instance.
        /// </summary>
        private int cputres = 0;
        /// <summary>
        /// Last enabled memory threshold, kept to the same rule as cputres, where 0 means off or
        /// unset.
        /// </summary>
        private int memtres = 0;
        /// <summary>
        /// Set to true by txtManualFileSizeLimitSelection_TextChanged when a numeric size is typed;
        /// nothing shown here resets it.
        /// </summary>
        private bool bchanged = false;
        private bool bapply = false;
        frmRbclient frmRBclient = new frmRbclient();
        bool isTopPanelDragged = false;

        private RBSCheckedListBox rch = new RBSCheckedListBox();

        private Size sz_panel_size = new Size(728, 487);
        private Point p = new Point(164, 34);
        bool b_Override = false;
   
        #endregion

        #region FormLoad

        /// <summary>
        /// The culture text is applied again on every activation, not only on the first load, so
        /// the form picks up culture changes made while it was in the background.
        /// </summary>
        private void frmpreferences_Activated(object sender, EventArgs e)
        {
            try
            {
                // Any exception from ChangeCulture is swallowed, so a localisation failure leaves
                // the current text and the form still activates.
                ChangeCulture();
            }
            catch(Exception)
            {
            }  
        }

        #endregion

        #region Override Password

        /// <summary>
        /// Unlocks the connection settings table; no shown handler locks it again.
        /// </summary>
        void btnEdit_Click(Object sender, System.EventArgs e)
        {
            tbllayoupanelconnection.Enabled = true ;
        }

        #endregion

        #region Database Object Declarations

        /// <summary>
        /// Shared guard for the event handlers: while it is true, the slider, toggle and file-size
        /// handlers return without touching the INI files or bchanged.
        /// </summary>
        bool bLoading = false;
        DBModule db_MOD = null;

        #endregion

        #region Encryption Options using Blowfish Algorithm.

        bool bChangeHex = false;
        bool bChangeASC = false;
        bool b_PWChanged = false;
        bool b_temppathChanged = false;
        bool b_temppatchpathChanged = false;
        bool b_FIBtemppatchpathChanged = false;

        bool b_MSGBOX = false;
        string svKey = String.Empty;
        string mSecureKey = "";
        string mHexKey = "";
        string mUnSecureKey = "";
        bool bGenMode = false;
        int nBlowfishLen = 0;
        long mlngPriority = 0;
        string strEncMethod = String.Empty;
        #endregion

        #region Priority
        /// <summary>
        /// These match the Win32 process priority class values: normal 0x20, idle 0x40, high 0x80
        /// and realtime 0x100.
        /// </summary>
        private const long NORMAL_PRIORITY_CLASS = 0x20L;
        private const long IDLE_PRIORITY_CLASS = 0x40L;
        private const long HIGH_PRIORITY_CLASS = 0x80L;
        private const long REALTIME_PRIORITY_CLASS = 0x100L;
        #endregion

        #region INI File Object Declarations
        /// <summary>
        /// Holds the culture INI opened in the constructor; message text such as strMSG60 and
        /// strMSG61 is read from its Preferences section.
        /// </summary>
        INIFile ini_File = null;
        #endregion

        #region Other Object Declarations
        RKey r_KEY = new RKey();
        frmPrintform frm_Printform = new frmPrintform();
        frmpreferences frmpref = null;
        RBSysLibNet82.cCryptoSys rb_SYSLIBNET82 = new RBSysLibNet82.cCryptoSys();
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Control Declarations

        private System.Windows.Forms.Panel pnltopPanel;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.LinkLabel lbtnClose;
        private System.Windows.Forms.ToolStrip toolstripLeftPreferences;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.Panel pnlconnection;
        private System.Windows.Forms.Panel pnlbackupsettings;
        internal System.Windows.Forms.CheckBox chkHidetheBackupProgressScreen;
        internal System.Windows.Forms.CheckBox chkStealthMode;
        internal System.Windows.Forms.CheckBox chkScheduleOnStartUp;
        internal System.Windows.Forms.Button btnDrateRelBrowse;
        internal System.Windows.Forms.TextBox txtdraterelrefpath;
        internal System.Windows.Forms.Label lblDrateRelRefPath;
        internal System.Windows.Forms.Button btnTempBrowse;
        internal System.Windows.Forms.TextBox txttempfilepath;
        internal System.Windows.Forms.Label lblTempFilePath;
        internal System.Windows.Forms.Label lblProcessingPriority;
        private System.Windows.Forms.Panel pnlclientLocks;
        private System.Windows.Forms.Panel pnladvancedoptions;
        private System.Windows.Forms.Panel pnlbackupExclusions;
        private System.Windows.Forms.CheckedListBox chkLstboxVirtualExclusions;
        internal System.Windows.Forms.Label lblVirtualExclusions;
        internal System.Windows.Forms.ComboBox cmbBackupSet;
        internal System.Windows.Forms.Label lblWildCardFolderExclusions;
        internal System.Windows.Forms.Label lblBackupSet;
        internal System.Windows.Forms.Label lblWildCardFileExclusions;
        private System.Windows.Forms.RichTextBox rchTxtWildcardFileExclusions;
        private System.Windows.Forms.RichTextBox rchtxtWildcardFolderExclusions;
        private System.Windows.Forms.CheckBox chkExchangeFolderLevelBackup;
        private System.Windows.Forms.CheckBox chkSwitchBackupEngine;
        internal System.Windows.Forms.Button btnApply;
        internal System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblfolderExclusion;
        private System.Windows.Forms.Label lblfileExclusion;
        private System.Windows.Forms.CheckBox chklockdeletefilesfromserver;
        private System.Windows.Forms.CheckBox chklocksystemstateplugin;
        private System.Windows.Forms.CheckBox chklockactivedirectoryplugin;
        private System.Windows.Forms.CheckBox chklocksqlserverplugin;
        private System.Windows.Forms.CheckBox chklockexchangeserverplugin;
        private System.Windows.Forms.CheckBox chklocksimpleinterfacemode;
        private System.Windows.Forms.CheckBox chklocksharepoint;
        private System.Windows.Forms.CheckBox chklockcloudservices;
        private System.Windows.Forms.CheckBox chklockfullimagebackupplugin;
        private System.Windows.Forms.CheckBox chklockvmwareplugin;
        private System.Windows.Forms.CheckBox chklockdbconvert;
        private System.Windows.Forms.CheckBox chklockhypervplugin;
        private System.Windows.Forms.CheckBox chklockredirectrestore;
        private System.Windows.Forms.CheckBox chklockrunscheduleoption;
        private System.Windows.Forms.CheckBox chklockrunnow;
        private System.Windows.Forms.CheckBox chklockruncopytodisk;
        private System.Windows.Forms.CheckBox chhlockrunestimator;
        private System.Windows.Forms.CheckBox chklockencryptionkeymethod;
        private System.Windows.Forms.CheckBox chklockEntirebackupsetmenu;
        private System.Windows.Forms.CheckBox chklockAutoSelectfeature;
        private System.Windows.Forms.CheckBox chkLockRestoreFileSelection;
        private System.Windows.Forms.CheckBox chklockNewBackupsetmenu;
        private System.Windows.Forms.CheckBox chkchangeFileSelection;
        private System.Windows.Forms.CheckBox chkLockSchedulerWindow;
        private System.Windows.Forms.ComboBox cmbprocessingpriorty;
        private System.Windows.Forms.Panel pnluserpassword;
        private System.Windows.Forms.Label lblBackupSettingsLock;
        private System.Windows.Forms.ComboBox cmbencryptmethod;
        private System.Windows.Forms.Button btncreatesupportpack;
        private System.Windows.Forms.Button btncreatekeyfile;
        private System.Windows.Forms.Button btnGenerateKey;
        internal System.Windows.Forms.TextBox txtencryptionHex;
        internal System.Windows.Forms.Label lblEncryptionKeyHex;
        internal System.Windows.Forms.TextBox txtEncryptAscii;
        internal System.Windows.Forms.Label lblEncryptionKey;
        internal System.Windows.Forms.Label lblEncryptionMethod;
        private System.Windows.Forms.GroupBox gpboxMaxFileSizeLimit;
        internal System.Windows.Forms.ComboBox cmbMaxFileSize;
        internal System.Windows.Forms.ComboBox cmbManualFileSizeLimitSelection;
        internal System.Windows.Forms.TextBox txtManualFileSizeLimitSelection;
        private System.Windows.Forms.GroupBox gpboxDrateRel;
        internal System.Windows.Forms.ComboBox cmbSpeedLevel;
        internal System.Windows.Forms.Label lblSpeedLevel;
        internal System.Windows.Forms.ComboBox cmbMaxMemoryUsage;
        internal System.Windows.Forms.Label lblMaxMemoryUsage;
        internal System.Windows.Forms.TextBox txtDrateRelFolderLimit;
        internal System.Windows.Forms.Label lblDrateRelFolderLimit;
        internal System.Windows.Forms.TextBox txtStoreNameChars;
        internal System.Windows.Forms.Label lblStoreNameChars;
        private Microsoft.VisualBasic.PowerPacks.ShapeContainer shapeContainer1;
        private System.Windows.Forms.Panel pnlregistration;
        internal System.Windows.Forms.TextBox txtDUNLogin;
        internal System.Windows.Forms.TextBox txtEntryName;
        internal System.Windows.Forms.TextBox txtDUNPassword;
        internal System.Windows.Forms.TextBox txtEMail;
        internal System.Windows.Forms.Label lblEMail;
        internal System.Windows.Forms.TextBox txtFax;
        internal System.Windows.Forms.Label lblFax;
        internal System.Windows.Forms.TextBox txtZipCode;
        internal System.Windows.Forms.Label lblZipCode;
        internal System.Windows.Forms.TextBox txtTelephone;
        internal System.Windows.Forms.Label lblTelephone;
        internal System.Windows.Forms.Label label2;
        internal System.Windows.Forms.TextBox txtCountry;
        internal System.Windows.Forms.Label lblCountry;
        internal System.Windows.Forms.TextBox txtState;
        internal System.Windows.Forms.Label lblstateeqs;
        internal System.Windows.Forms.TextBox txtCity;
        internal System.Windows.Forms.Label lblCityeq;
        internal System.Windows.Forms.TextBox txtAddress2;
        internal System.Windows.Forms.Label lblAddress2eqs;
        internal System.Windows.Forms.TextBox txtAddress1;
        internal System.Windows.Forms.Label lblAddress1eqs;
        internal System.Windows.Forms.TextBox txtCompany;
        internal System.Windows.Forms.Label lblcompany;
        internal System.Windows.Forms.TextBox txtName;
        internal System.Windows.Forms.Label lblnameeqs;
        internal System.Windows.Forms.TextBox txtModem;
        internal System.Windows.Forms.TextBox txtFTPURL;
        internal System.Windows.Forms.TextBox txtServerDialUpNumber2;
        internal System.Windows.Forms.TextBox txtPrefix;
        private System.Windows.Forms.CheckBox chkprefix;
        private System.Windows.Forms.CheckBox chkareacode;
        internal System.Windows.Forms.TextBox txtAreaCode;
        internal System.Windows.Forms.TextBox txtTimeout;
        internal System.Windows.Forms.TextBox txtServerDialUpNumber1;
        private System.Windows.Forms.CheckBox chkAdvanced;
        private System.Windows.Forms.CheckBox chkAutoFilter;
        private System.Windows.Forms.CheckBox ChkAlwaysSave;
        internal System.Windows.Forms.Label lblCultureSettings;
        private System.Windows.Forms.ComboBox cmbculture;
        private System.Windows.Forms.ToolStripLabel tstripHeaderText;
        private System.Windows.Forms.ToolStripLabel tstripConnection;
        private System.Windows.Forms.ToolStripLabel tstripBackup;
        private System.Windows.Forms.ToolStripLabel tstripClientLocks;
        private System.Windows.Forms.ToolStripLabel tstripAdvncedOption;
        private System.Windows.Forms.Panel pnlToolstrip;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineB;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineR;
        private System.Windows.Forms.GroupBox gbothersettings;
        private System.Windows.Forms.ToolStripLabel tstripBackupExclusion;
        private System.Windows.Forms.Label lblTemp;
        private System.Windows.Forms.TableLayoutPanel tbllayoupanelconnection;
        internal System.Windows.Forms.Label lbloverridePassword;
        internal System.Windows.Forms.TextBox txtLogin;
        internal System.Windows.Forms.TextBox txtBandWidth;
        internal System.Windows.Forms.Label lblAccountGroup;
        internal System.Windows.Forms.Label lblBandWidth;
        internal System.Windows.Forms.TextBox txtAccountGroup;
        internal System.Windows.Forms.TextBox txtCommandPort;
        internal System.Windows.Forms.Label lblCommandPort;
        internal System.Windows.Forms.TextBox txtoverridepassword;
        internal System.Windows.Forms.TextBox txtBackupServerURL;
        internal System.Windows.Forms.Label lblPassword;
        internal System.Windows.Forms.Label lbllogin;
        internal System.Windows.Forms.TextBox txtPassword;
        internal System.Windows.Forms.Label lblBackupServerURL;
        internal System.Windows.Forms.Label lblConfirmPassword;
        internal System.Windows.Forms.TextBox txtConfirmPassword;
        internal System.Windows.Forms.Button btnEdit;
        private JCS.ToggleSwitch toogleswitchmem;
        private JCS.ToggleSwitch togggleswitchcpu;
        private System.Windows.Forms.Label lblMemtres;
        private ColorSlider.ColorSlider Slidermemory;
        private System.Windows.Forms.Label lblcputres;
        private ColorSlider.ColorSlider SliderCpu;
        private System.Windows.Forms.Label lblmemmoryusage;
        private System.Windows.Forms.Label lblcpuusage;
        internal System.Windows.Forms.Button btnFIBTempPath;
        internal System.Windows.Forms.TextBox txtFullImageBackupTempPath;
        internal System.Windows.Forms.Label lblFullImageBackupTempPath;
        private System.Windows.Forms.GroupBox grpbyFileAttributes;
        private System.Windows.Forms.CheckBox chkTemporary;
        private System.Windows.Forms.CheckBox chkReadOnly;
        private System.Windows.Forms.CheckBox chkSystem;
        private System.Windows.Forms.CheckBox chkHidden;
        private System.Windows.Forms.Label lblKeyLengthMsg;

        #endregion

        #region Text Changed Events

        /// <summary>
        /// bchanged is set only for non-empty text that parses as an int; "12a" or an empty box
        /// leaves it unchanged rather than clearing it.
        /// </summary>
        private void txtManualFileSizeLimitSelection_TextChanged(object sender, EventArgs e)
        {
            if (!bLoading)
            {
                int ncount = 0;
                if (!string.IsNullOrEmpty(txtManualFileSizeLimitSelection.Text) && int.TryParse(txtManualFileSizeLimitSelection.Text, out ncount))
                {
                    bchanged = true;
                }
            }
        }

        /// <summary>
        /// When the unit changes and the size box holds a valid integer, this tells the user the
        /// new limit. It does not set bchanged.
        /// </summary>
        private void cmbManualFileSizeLimitSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!bLoading)
            {
                int ncount = 0;
                if (!string.IsNullOrEmpty(txtManualFileSizeLimitSelection.Text) && int.TryParse(txtManualFileSizeLimitSelection.Text, out ncount))
                {

                    // Both message parts come from the culture file's Preferences section, with
                    // English text supplied for when the key is absent.
                    string szungMaxFileSize = ini_File.IniReadValue("Preferences", "strMSG60", "Max File Size is set to");
                    string szungSkipClientRestrictions = ini_File.IniReadValue("Preferences", "strMSG61", "the client will skip the files that are over");

                    // The tooltip appears only when Global.bshowtooltip is on, while the message
                    // box below always shows. With the English texts, "50" and "MB", it reads "Max
                    // File Size is set to 50 MB,the client will skip the files that are over 50
                    // MB", with character code 32 (a space) between the parts.
                    if (Global.bshowtooltip)
                        Common.ShowToolTip(szungMaxFileSize + Common.Chr(32) + txtManualFileSizeLimitSelection.Text + Common.Chr(32) + cmbManualFileSizeLimitSelection.SelectedItem.ToString() + "," + szungSkipClientRestrictions + Common.Chr(32) + txtManualFileSizeLimitSelection.Text + Common.Chr(32) + cmbManualFileSizeLimitSelection.SelectedItem.ToString(), txtManualFileSizeLimitSelection);
                    // The text is the same as in the tooltip, joined from the size box and the
                    // selected unit twice, and it is shown under Global.ProductName as the
                    // caption.
                    MessageBox.Show(szungMaxFileSize + Common.Chr(32) + txtManualFileSizeLimitSelection.Text + Common.Chr(32) + cmbManualFileSizeLimitSelection.SelectedItem.ToString() + "," + szungSkipClientRestrictions + Common.Chr(32) + txtManualFileSizeLimitSelection.Text + Common.Chr(32) + cmbManualFileSizeLimitSelection.SelectedItem.ToString(), Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        #endregion
    }
}
