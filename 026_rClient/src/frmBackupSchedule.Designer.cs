namespace rClient
{
    public partial class frmBackupSchedule
    {
        private void InitializeComponent()
        {
            pnltopPanel = new System.Windows.Forms.Panel();
            lblHeader = new System.Windows.Forms.Label();
            lbtnClose = new System.Windows.Forms.LinkLabel();
            pnlMain = new System.Windows.Forms.Panel();
            lblApply = new System.Windows.Forms.Label();
            lblSuspendBackupSet = new System.Windows.Forms.Label();
            tsSuspendBackupSet = new JCS.ToggleSwitch();
            ecpPurgeRetention = new rClient.ExpandCollapsePanel.ExpandCollapsePanel();
            cmbEncryptionMethod = new System.Windows.Forms.ComboBox();
            tsPurgeIfDeleted = new JCS.ToggleSwitch();
            lblPurgeIfDeleted = new System.Windows.Forms.Label();
            tsEncryption = new JCS.ToggleSwitch();
            lblEncryption = new System.Windows.Forms.Label();
            rbNumberOfBackupSetstoKeepOnline = new System.Windows.Forms.RadioButton();
            rbPurgeFilesolderthan = new System.Windows.Forms.RadioButton();
            lblKLVersioning = new System.Windows.Forms.Label();
            txtKLVersioning = new System.Windows.Forms.TextBox();
            chkNoEncryption = new System.Windows.Forms.CheckBox();
            txtSessionQuota = new System.Windows.Forms.TextBox();
            txtNoOfBackupSetstoKeepOnline = new System.Windows.Forms.TextBox();
            lblDays = new System.Windows.Forms.Label();
            txtPurgeDays = new System.Windows.Forms.TextBox();
            chkPurgeFilesolderthan = new System.Windows.Forms.CheckBox();
            cmbpurge = new System.Windows.Forms.ComboBox();
            lblSessionQuota = new System.Windows.Forms.Label();
            txtSesionQuota = new System.Windows.Forms.NumericUpDown();
            lblPurge = new System.Windows.Forms.Label();
            lblCompressionLevel = new System.Windows.Forms.Label();
            lblFileSelection = new System.Windows.Forms.Label();
            lblNumberOfBackupSetstoKeepOnline = new System.Windows.Forms.Label();
            txtSesionQuotaNuberofBackupsetstokeepOnline = new System.Windows.Forms.NumericUpDown();
            cmbCompressionLevel = new System.Windows.Forms.ComboBox();
            cmbFileSelection = new System.Windows.Forms.ComboBox();
            chkPurgeIfDeleted = new System.Windows.Forms.CheckBox();
            chkKLVofFilesOnline = new System.Windows.Forms.CheckBox();
            ecpSettings = new rClient.ExpandCollapsePanel.ExpandCollapsePanel();
            pnlProperties = new System.Windows.Forms.Panel();
            lblPostBatchScript = new System.Windows.Forms.Label();
            lblPreBatchScript = new System.Windows.Forms.Label();
            pnlScheduleOptions = new System.Windows.Forms.Panel();
            pBoxSettings = new System.Windows.Forms.PictureBox();
            cbAttemptWindow = new System.Windows.Forms.CheckBox();
            cbdndsettings = new System.Windows.Forms.CheckBox();
            cbbackupwindow = new System.Windows.Forms.CheckBox();
            lblattemptnotes = new System.Windows.Forms.Label();
            lblterminatewindow = new System.Windows.Forms.Label();
            cmbBackupWindow = new System.Windows.Forms.ComboBox();
            cmbAttemptWindow = new System.Windows.Forms.ComboBox();
            lblTaskStatus = new System.Windows.Forms.Label();
            txtAfterBackup = new System.Windows.Forms.RichTextBox();
            cbAfterBackup = new System.Windows.Forms.CheckBox();
            cbBeforeBackup = new System.Windows.Forms.CheckBox();
            chkApplyToAllBackupset = new System.Windows.Forms.CheckBox();
            txtBeforeBackup = new System.Windows.Forms.RichTextBox();
            ecpSchedule = new rClient.ExpandCollapsePanel.ExpandCollapsePanel();
            lblTip = new System.Windows.Forms.Label();
            pnlBackupPeriod = new System.Windows.Forms.Panel();
            chkUseWindowsTaskScheduler = new System.Windows.Forms.CheckBox();
            lblAction = new System.Windows.Forms.Label();
            cmbNETReadyAction = new System.Windows.Forms.ComboBox();
            rbDaily = new System.Windows.Forms.RadioButton();
            rbWeekly = new System.Windows.Forms.RadioButton();
            dtpDate = new System.Windows.Forms.DateTimePicker();
            rbMonthly = new System.Windows.Forms.RadioButton();
            lblDate = new System.Windows.Forms.Label();
            rbOnceOnly = new System.Windows.Forms.RadioButton();
            lblStartTime = new System.Windows.Forms.Label();
            rbNetReady = new System.Windows.Forms.RadioButton();
            cmbStartTime = new System.Windows.Forms.ComboBox();
            rbOndemand = new System.Windows.Forms.RadioButton();
            chkSaturday = new System.Windows.Forms.CheckBox();
            chkEvery = new System.Windows.Forms.CheckBox();
            chkThursday = new System.Windows.Forms.CheckBox();
            ChkFirst = new System.Windows.Forms.CheckBox();
            chkFriday = new System.Windows.Forms.CheckBox();
            chkSecond = new System.Windows.Forms.CheckBox();
            chkWednesday = new System.Windows.Forms.CheckBox();
            chkThird = new System.Windows.Forms.CheckBox();
            chkTuesday = new System.Windows.Forms.CheckBox();
            chkFifth = new System.Windows.Forms.CheckBox();
            chkMonday = new System.Windows.Forms.CheckBox();
            chkFourth = new System.Windows.Forms.CheckBox();
            chkSunday = new System.Windows.Forms.CheckBox();
            pnlLogonAccount = new System.Windows.Forms.Panel();
            lblRunTask = new System.Windows.Forms.Label();
            btnTask = new System.Windows.Forms.Button();
            rbLocalSystemAccount = new System.Windows.Forms.RadioButton();
            rbWindowsAccount = new System.Windows.Forms.RadioButton();
            pnlLogoffShutdown = new System.Windows.Forms.Panel();
            cbLogoff = new System.Windows.Forms.CheckBox();
            cbShutdown = new System.Windows.Forms.CheckBox();
            lblPostBackup = new System.Windows.Forms.Label();
            ecpBackupType = new rClient.ExpandCollapsePanel.ExpandCollapsePanel();
            pnlBackuptype = new System.Windows.Forms.Panel();
            tsDifferentialMode = new JCS.ToggleSwitch();
            lblDifferentialMode = new System.Windows.Forms.Label();
            pnlFullImageBackupSettings = new System.Windows.Forms.Panel();
            lblFIBLocation = new System.Windows.Forms.Label();
            btnFIBLocation = new System.Windows.Forms.Button();
            chkVolumelockonbackup = new System.Windows.Forms.CheckBox();
            chkSkipFreeSpace = new System.Windows.Forms.CheckBox();
            rbDifferential = new System.Windows.Forms.RadioButton();
            pnlDrateRelOption = new System.Windows.Forms.Panel();
            lblRollFwdThreshold = new System.Windows.Forms.Label();
            txtTempPatch = new System.Windows.Forms.TextBox();
            txtRollFwd = new System.Windows.Forms.TextBox();
            txtRollFwdThreshold = new System.Windows.Forms.NumericUpDown();
            rbThresholdSize = new System.Windows.Forms.RadioButton();
            rbRollFwdThreshold = new System.Windows.Forms.RadioButton();
            cmbThresholdSize = new System.Windows.Forms.ComboBox();
            rbIncremental = new System.Windows.Forms.RadioButton();
            pnlChunk = new System.Windows.Forms.Panel();
            lblChunkTo = new System.Windows.Forms.Label();
            txtChkSize = new System.Windows.Forms.TextBox();
            lblChunkSize = new System.Windows.Forms.Label();
            txtChunkThreshold = new System.Windows.Forms.TextBox();
            cbSplit = new System.Windows.Forms.CheckBox();
            lblChunkThresholdSize = new System.Windows.Forms.Label();
            rbDrateRel = new System.Windows.Forms.RadioButton();
            rbFull = new System.Windows.Forms.RadioButton();
            btnCancel = new System.Windows.Forms.Button();
            btnApply = new System.Windows.Forms.Button();
            cmbBackupSet = new System.Windows.Forms.ComboBox();
            lblBackupSet = new System.Windows.Forms.Label();
            ecpBackupLocations = new rClient.ExpandCollapsePanel.ExpandCollapsePanel();
            pnlBackupLocations = new System.Windows.Forms.Panel();
            rjButton1 = new RBSConfig.RJButton();
            cmbServer = new System.Windows.Forms.ComboBox();
            lblCloud = new System.Windows.Forms.Label();
            chkServer = new System.Windows.Forms.CheckBox();
            chkAmazonS3 = new System.Windows.Forms.CheckBox();
            lblOnSite = new System.Windows.Forms.Label();
            chkLocal = new System.Windows.Forms.CheckBox();
            chkDropbox = new System.Windows.Forms.CheckBox();
            lblOffsite = new System.Windows.Forms.Label();
            chkWasabi = new System.Windows.Forms.CheckBox();
            chkC2D = new System.Windows.Forms.CheckBox();
            chkMapDrive = new System.Windows.Forms.CheckBox();
            chkGoogleDrive = new System.Windows.Forms.CheckBox();
            shapeContainer1 = new Microsoft.VisualBasic.PowerPacks.ShapeContainer();
            pnltopPanel.SuspendLayout();
            pnlMain.SuspendLayout();
            ecpPurgeRetention.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(txtSesionQuota)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(txtSesionQuotaNuberofBackupsetstokeepOnline)).BeginInit();
            ecpSettings.SuspendLayout();
            pnlProperties.SuspendLayout();
            pnlScheduleOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pBoxSettings)).BeginInit();
            ecpSchedule.SuspendLayout();
            pnlBackupPeriod.SuspendLayout();
            pnlLogonAccount.SuspendLayout();
            pnlLogoffShutdown.SuspendLayout();
            ecpBackupType.SuspendLayout();
            pnlBackuptype.SuspendLayout();
            pnlFullImageBackupSettings.SuspendLayout();
            pnlDrateRelOption.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(txtRollFwdThreshold)).BeginInit();
            pnlChunk.SuspendLayout();
            ecpBackupLocations.SuspendLayout();
            pnlBackupLocations.SuspendLayout();
            SuspendLayout();
            // 
            // pnltopPanel
            // 
            pnltopPanel.BackColor = System.Drawing.Color.FromArgb(1, 116, 199);
            pnltopPanel.Controls.Add(lblHeader);
            pnltopPanel.Controls.Add(lbtnClose);
            pnltopPanel.Location = new System.Drawing.Point(0, 0);
            pnltopPanel.Name = "pnltopPanel";
            pnltopPanel.Size = new System.Drawing.Size(849, 28);
            pnltopPanel.TabIndex = 99;
            pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(pnltopPanel_MouseDown);
            pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(pnltopPanel_MouseMove);
            pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(pnltopPanel_MouseUp);
            // 
            // lblHeader
            // 
            lblHeader.AutoSize = true;
            lblHeader.BackColor = System.Drawing.Color.Transparent;
            lblHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblHeader.ForeColor = System.Drawing.Color.White;
            lblHeader.Location = new System.Drawing.Point(10, 4);
            lblHeader.Name = "lblHeader";
            lblHeader.Size = new System.Drawing.Size(188, 19);
            lblHeader.TabIndex = 88;
            lblHeader.Text = "Remote Backup Scheduler";
            lblHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(lblHeader_MouseDown);
            lblHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(lblHeader_MouseMove);
            lblHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(lblHeader_MouseUp);
            // 
            // lbtnClose
            // 
            lbtnClose.AutoSize = true;
            lbtnClose.BackColor = System.Drawing.Color.Silver;
            lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            lbtnClose.Location = new System.Drawing.Point(822, 6);
            lbtnClose.Name = "lbtnClose";
            lbtnClose.Size = new System.Drawing.Size(19, 16);
            lbtnClose.TabIndex = 86;
            lbtnClose.TabStop = true;
            lbtnClose.Text = "X";
            lbtnClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(lbtnClose_LinkClicked);
            lbtnClose.MouseLeave += new System.EventHandler(lbtnClose_MouseLeave);
            lbtnClose.MouseHover += new System.EventHandler(lbtnClose_MouseHover);
            // 
            // pnlMain
            // 
            pnlMain.BackColor = System.Drawing.Color.White;
            pnlMain.Controls.Add(lblApply);
            pnlMain.Controls.Add(lblSuspendBackupSet);
            pnlMain.Controls.Add(tsSuspendBackupSet);
            pnlMain.Controls.Add(ecpPurgeRetention);
            pnlMain.Controls.Add(ecpSettings);
            pnlMain.Controls.Add(ecpSchedule);
            pnlMain.Controls.Add(ecpBackupType);
            pnlMain.Controls.Add(btnCancel);
            pnlMain.Controls.Add(btnApply);
            pnlMain.Controls.Add(cmbBackupSet);
            pnlMain.Controls.Add(lblBackupSet);
            pnlMain.Controls.Add(ecpBackupLocations);
            pnlMain.Location = new System.Drawing.Point(3, 28);
            pnlMain.Name = "pnlMain";
            pnlMain.Size = new System.Drawing.Size(844, 697);
            pnlMain.TabIndex = 100;
            // 
            // lblApply
            // 
            lblApply.AutoSize = true;
            lblApply.Location = new System.Drawing.Point(627, 11);
            lblApply.Name = "lblApply";
            lblApply.Size = new System.Drawing.Size(33, 13);
            lblApply.TabIndex = 184;
            lblApply.Text = "Apply";
            lblApply.Visible = false;
            // 
            // lblSuspendBackupSet
            // 
            lblSuspendBackupSet.AutoSize = true;
            lblSuspendBackupSet.BackColor = System.Drawing.Color.Transparent;
            lblSuspendBackupSet.Font = new System.Drawing.Font("Calibri", 14F);
            lblSuspendBackupSet.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblSuspendBackupSet.Location = new System.Drawing.Point(431, 16);
            lblSuspendBackupSet.Name = "lblSuspendBackupSet";
            lblSuspendBackupSet.Size = new System.Drawing.Size(76, 23);
            lblSuspendBackupSet.TabIndex = 183;
            lblSuspendBackupSet.Text = "Suspend";
            // 
            // tsSuspendBackupSet
            // 
            tsSuspendBackupSet.Location = new System.Drawing.Point(508, 16);
            tsSuspendBackupSet.Name = "tsSuspendBackupSet";
            tsSuspendBackupSet.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsSuspendBackupSet.OffForeColor = System.Drawing.Color.Gray;
            tsSuspendBackupSet.OffSideScaleImageToFit = true;
            tsSuspendBackupSet.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsSuspendBackupSet.OnForeColor = System.Drawing.Color.Red;
            tsSuspendBackupSet.Size = new System.Drawing.Size(40, 22);
            tsSuspendBackupSet.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
            tsSuspendBackupSet.TabIndex = 162;
            tsSuspendBackupSet.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate(tsSuspendBackupSet_CheckedChanged);
            // 
            // ecpPurgeRetention
            // 
            ecpPurgeRetention.BackColor = System.Drawing.Color.Transparent;
            ecpPurgeRetention.ButtonSize = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.Small;
            ecpPurgeRetention.ButtonStyle = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonStyle.Circle;
            ecpPurgeRetention.Controls.Add(cmbEncryptionMethod);
            ecpPurgeRetention.Controls.Add(tsPurgeIfDeleted);
            ecpPurgeRetention.Controls.Add(lblPurgeIfDeleted);
            ecpPurgeRetention.Controls.Add(tsEncryption);
            ecpPurgeRetention.Controls.Add(lblEncryption);
            ecpPurgeRetention.Controls.Add(rbNumberOfBackupSetstoKeepOnline);
            ecpPurgeRetention.Controls.Add(rbPurgeFilesolderthan);
            ecpPurgeRetention.Controls.Add(lblKLVersioning);
            ecpPurgeRetention.Controls.Add(txtKLVersioning);
            ecpPurgeRetention.Controls.Add(chkNoEncryption);
            ecpPurgeRetention.Controls.Add(txtSessionQuota);
            ecpPurgeRetention.Controls.Add(txtNoOfBackupSetstoKeepOnline);
            ecpPurgeRetention.Controls.Add(lblDays);
            ecpPurgeRetention.Controls.Add(txtPurgeDays);
            ecpPurgeRetention.Controls.Add(chkPurgeFilesolderthan);
            ecpPurgeRetention.Controls.Add(cmbpurge);
            ecpPurgeRetention.Controls.Add(lblSessionQuota);
            ecpPurgeRetention.Controls.Add(txtSesionQuota);
            ecpPurgeRetention.Controls.Add(lblPurge);
            ecpPurgeRetention.Controls.Add(lblCompressionLevel);
            ecpPurgeRetention.Controls.Add(lblFileSelection);
            ecpPurgeRetention.Controls.Add(lblNumberOfBackupSetstoKeepOnline);
            ecpPurgeRetention.Controls.Add(txtSesionQuotaNuberofBackupsetstokeepOnline);
            ecpPurgeRetention.Controls.Add(cmbCompressionLevel);
            ecpPurgeRetention.Controls.Add(cmbFileSelection);
            ecpPurgeRetention.Controls.Add(chkPurgeIfDeleted);
            ecpPurgeRetention.Controls.Add(chkKLVofFilesOnline);
            ecpPurgeRetention.Enabled = false;
            ecpPurgeRetention.ExpandedHeight = 257;
            ecpPurgeRetention.IsExpanded = false;
            ecpPurgeRetention.Location = new System.Drawing.Point(12, 646);
            ecpPurgeRetention.Name = "ecpPurgeRetention";
            ecpPurgeRetention.Size = new System.Drawing.Size(820, 41);
            ecpPurgeRetention.TabIndex = 161;
            ecpPurgeRetention.Text = "Purge && Retention";
            ecpPurgeRetention.UseAnimation = false;
            ecpPurgeRetention.Paint += new System.Windows.Forms.PaintEventHandler(ecpPurgeRetention_Paint);
            // 
            // cmbEncryptionMethod
            // 
            cmbEncryptionMethod.FormattingEnabled = true;
            cmbEncryptionMethod.Location = new System.Drawing.Point(810, 214);
            cmbEncryptionMethod.Name = "cmbEncryptionMethod";
            cmbEncryptionMethod.Size = new System.Drawing.Size(99, 21);
            cmbEncryptionMethod.TabIndex = 183;
            cmbEncryptionMethod.Visible = false;
            // 
            // tsPurgeIfDeleted
            // 
            tsPurgeIfDeleted.Location = new System.Drawing.Point(240, 180);
            tsPurgeIfDeleted.Name = "tsPurgeIfDeleted";
            tsPurgeIfDeleted.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsPurgeIfDeleted.OffSideScaleImageToFit = true;
            tsPurgeIfDeleted.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsPurgeIfDeleted.Size = new System.Drawing.Size(43, 21);
            tsPurgeIfDeleted.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
            tsPurgeIfDeleted.TabIndex = 182;
            tsPurgeIfDeleted.UseAnimation = false;
            tsPurgeIfDeleted.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate(tsPurgeIfDeleted_CheckedChanged);
            // 
            // lblPurgeIfDeleted
            // 
            lblPurgeIfDeleted.AutoSize = true;
            lblPurgeIfDeleted.BackColor = System.Drawing.Color.Transparent;
            lblPurgeIfDeleted.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            lblPurgeIfDeleted.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblPurgeIfDeleted.Location = new System.Drawing.Point(27, 182);
            lblPurgeIfDeleted.Name = "lblPurgeIfDeleted";
            lblPurgeIfDeleted.Size = new System.Drawing.Size(186, 18);
            lblPurgeIfDeleted.TabIndex = 181;
            lblPurgeIfDeleted.Text = "Purge If Deleted / Unmarked";
            // 
            // tsEncryption
            // 
            tsEncryption.Location = new System.Drawing.Point(663, 140);
            tsEncryption.Name = "tsEncryption";
            tsEncryption.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsEncryption.OffSideScaleImageToFit = true;
            tsEncryption.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsEncryption.Size = new System.Drawing.Size(43, 21);
            tsEncryption.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
            tsEncryption.TabIndex = 180;
            tsEncryption.UseAnimation = false;
            tsEncryption.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate(tsEncryption_CheckedChanged);
            // 
            // lblEncryption
            // 
            lblEncryption.BackColor = System.Drawing.Color.Transparent;
            lblEncryption.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            lblEncryption.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblEncryption.Location = new System.Drawing.Point(500, 142);
            lblEncryption.Name = "lblEncryption";
            lblEncryption.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lblEncryption.Size = new System.Drawing.Size(154, 20);
            lblEncryption.TabIndex = 179;
            lblEncryption.Text = "No Encryption";
            // 
            // rbNumberOfBackupSetstoKeepOnline
            // 
            rbNumberOfBackupSetstoKeepOnline.AutoSize = true;
            rbNumberOfBackupSetstoKeepOnline.Font = new System.Drawing.Font("Calibri", 11.25F);
            rbNumberOfBackupSetstoKeepOnline.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            rbNumberOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(11, 141);
            rbNumberOfBackupSetstoKeepOnline.Name = "rbNumberOfBackupSetstoKeepOnline";
            rbNumberOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(261, 22);
            rbNumberOfBackupSetstoKeepOnline.TabIndex = 178;
            rbNumberOfBackupSetstoKeepOnline.Text = "Number of Backupsets to Keep Online";
            rbNumberOfBackupSetstoKeepOnline.UseVisualStyleBackColor = true;
            rbNumberOfBackupSetstoKeepOnline.CheckedChanged += new System.EventHandler(rbNumberOfBackupSetstoKeepOnline_CheckedChanged);
            // 
            // rbPurgeFilesolderthan
            // 
            rbPurgeFilesolderthan.AutoSize = true;
            rbPurgeFilesolderthan.Checked = true;
            rbPurgeFilesolderthan.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            rbPurgeFilesolderthan.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            rbPurgeFilesolderthan.Location = new System.Drawing.Point(11, 100);
            rbPurgeFilesolderthan.Name = "rbPurgeFilesolderthan";
            rbPurgeFilesolderthan.Size = new System.Drawing.Size(161, 22);
            rbPurgeFilesolderthan.TabIndex = 177;
            rbPurgeFilesolderthan.TabStop = true;
            rbPurgeFilesolderthan.Text = "Purge Files older than";
            rbPurgeFilesolderthan.UseVisualStyleBackColor = true;
            rbPurgeFilesolderthan.CheckedChanged += new System.EventHandler(rbPurgeFilesolderthan_CheckedChanged);
            // 
            // lblKLVersioning
            // 
            lblKLVersioning.AutoSize = true;
            lblKLVersioning.BackColor = System.Drawing.Color.Transparent;
            lblKLVersioning.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblKLVersioning.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblKLVersioning.Location = new System.Drawing.Point(92, 249);
            lblKLVersioning.Name = "lblKLVersioning";
            lblKLVersioning.Size = new System.Drawing.Size(107, 16);
            lblKLVersioning.TabIndex = 176;
            lblKLVersioning.Text = "K L Versioning";
            lblKLVersioning.Visible = false;
            // 
            // txtKLVersioning
            // 
            txtKLVersioning.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            txtKLVersioning.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            txtKLVersioning.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtKLVersioning.Location = new System.Drawing.Point(294, 57);
            txtKLVersioning.Name = "txtKLVersioning";
            txtKLVersioning.Size = new System.Drawing.Size(40, 22);
            txtKLVersioning.TabIndex = 165;
            txtKLVersioning.Text = "1";
            txtKLVersioning.Click += new System.EventHandler(txtKLVersioning_Click);
            txtKLVersioning.KeyDown += new System.Windows.Forms.KeyEventHandler(txtKLVersioning_KeyDown);
            txtKLVersioning.KeyPress += new System.Windows.Forms.KeyPressEventHandler(txtKLVersioning_KeyPress);
            // 
            // chkNoEncryption
            // 
            chkNoEncryption.AutoSize = true;
            chkNoEncryption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkNoEncryption.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            chkNoEncryption.Location = new System.Drawing.Point(809, 234);
            chkNoEncryption.Name = "chkNoEncryption";
            chkNoEncryption.Size = new System.Drawing.Size(90, 20);
            chkNoEncryption.TabIndex = 164;
            chkNoEncryption.Text = "Encryption";
            chkNoEncryption.UseVisualStyleBackColor = true;
            chkNoEncryption.Visible = false;
            // 
            // txtSessionQuota
            // 
            txtSessionQuota.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            txtSessionQuota.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtSessionQuota.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtSessionQuota.Location = new System.Drawing.Point(662, 100);
            txtSessionQuota.Name = "txtSessionQuota";
            txtSessionQuota.ReadOnly = true;
            txtSessionQuota.Size = new System.Drawing.Size(82, 22);
            txtSessionQuota.TabIndex = 163;
            txtSessionQuota.Click += new System.EventHandler(txtSessionQuota_Click);
            // 
            // txtNoOfBackupSetstoKeepOnline
            // 
            txtNoOfBackupSetstoKeepOnline.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            txtNoOfBackupSetstoKeepOnline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtNoOfBackupSetstoKeepOnline.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtNoOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(280, 141);
            txtNoOfBackupSetstoKeepOnline.Name = "txtNoOfBackupSetstoKeepOnline";
            txtNoOfBackupSetstoKeepOnline.ReadOnly = true;
            txtNoOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(83, 22);
            txtNoOfBackupSetstoKeepOnline.TabIndex = 167;
            txtNoOfBackupSetstoKeepOnline.Click += new System.EventHandler(txtNoOfBackupSetstoKeepOnline_Click);
            txtNoOfBackupSetstoKeepOnline.KeyDown += new System.Windows.Forms.KeyEventHandler(txtNoOfBackupSetstoKeepOnline_KeyDown);
            txtNoOfBackupSetstoKeepOnline.KeyPress += new System.Windows.Forms.KeyPressEventHandler(txtNoOfBackupSetstoKeepOnline_KeyPress);
            // 
            // lblDays
            // 
            lblDays.AutoSize = true;
            lblDays.BackColor = System.Drawing.Color.Transparent;
            lblDays.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblDays.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblDays.Location = new System.Drawing.Point(256, 102);
            lblDays.Name = "lblDays";
            lblDays.Size = new System.Drawing.Size(37, 18);
            lblDays.TabIndex = 175;
            lblDays.Text = "Days";
            // 
            // txtPurgeDays
            // 
            txtPurgeDays.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            txtPurgeDays.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtPurgeDays.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtPurgeDays.Location = new System.Drawing.Point(196, 99);
            txtPurgeDays.Name = "txtPurgeDays";
            txtPurgeDays.Size = new System.Drawing.Size(40, 22);
            txtPurgeDays.TabIndex = 162;
            txtPurgeDays.Text = "0";
            txtPurgeDays.TextChanged += new System.EventHandler(txtPurgeDays_TextChanged);
            txtPurgeDays.KeyPress += new System.Windows.Forms.KeyPressEventHandler(txtPurgeDays_KeyPress);
            // 
            // chkPurgeFilesolderthan
            // 
            chkPurgeFilesolderthan.AutoSize = true;
            chkPurgeFilesolderthan.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            chkPurgeFilesolderthan.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            chkPurgeFilesolderthan.Location = new System.Drawing.Point(221, 249);
            chkPurgeFilesolderthan.Name = "chkPurgeFilesolderthan";
            chkPurgeFilesolderthan.Size = new System.Drawing.Size(183, 20);
            chkPurgeFilesolderthan.TabIndex = 161;
            chkPurgeFilesolderthan.Text = "Purge Files older than:";
            chkPurgeFilesolderthan.UseVisualStyleBackColor = true;
            chkPurgeFilesolderthan.Visible = false;
            // 
            // cmbpurge
            // 
            cmbpurge.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cmbpurge.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbpurge.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbpurge.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            cmbpurge.FormattingEnabled = true;
            cmbpurge.Items.AddRange(new object[] { "Only Server", "All" });
            cmbpurge.Location = new System.Drawing.Point(148, 216);
            cmbpurge.Name = "cmbpurge";
            cmbpurge.Size = new System.Drawing.Size(99, 24);
            cmbpurge.TabIndex = 168;
            cmbpurge.SelectedIndexChanged += new System.EventHandler(cmbpurge_SelectedIndexChanged);
            cmbpurge.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbpurge_KeyDown);
            cmbpurge.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbpurge_KeyPress);
            // 
            // lblSessionQuota
            // 
            lblSessionQuota.BackColor = System.Drawing.Color.Transparent;
            lblSessionQuota.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblSessionQuota.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblSessionQuota.Location = new System.Drawing.Point(427, 102);
            lblSessionQuota.Name = "lblSessionQuota";
            lblSessionQuota.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lblSessionQuota.Size = new System.Drawing.Size(229, 20);
            lblSessionQuota.TabIndex = 174;
            lblSessionQuota.Text = "Session Quota";
            // 
            // txtSesionQuota
            // 
            txtSesionQuota.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            txtSesionQuota.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtSesionQuota.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtSesionQuota.Location = new System.Drawing.Point(663, 100);
            txtSesionQuota.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            txtSesionQuota.Name = "txtSesionQuota";
            txtSesionQuota.Size = new System.Drawing.Size(99, 22);
            txtSesionQuota.TabIndex = 173;
            txtSesionQuota.ValueChanged += new System.EventHandler(txtSesionQuota_ValueChanged);
            // 
            // lblPurge
            // 
            lblPurge.AutoSize = true;
            lblPurge.BackColor = System.Drawing.Color.Transparent;
            lblPurge.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblPurge.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblPurge.Location = new System.Drawing.Point(27, 219);
            lblPurge.Name = "lblPurge";
            lblPurge.Size = new System.Drawing.Size(114, 18);
            lblPurge.TabIndex = 172;
            lblPurge.Text = "Location to Purge";
            // 
            // lblCompressionLevel
            // 
            lblCompressionLevel.BackColor = System.Drawing.Color.Transparent;
            lblCompressionLevel.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblCompressionLevel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblCompressionLevel.Location = new System.Drawing.Point(421, 182);
            lblCompressionLevel.Name = "lblCompressionLevel";
            lblCompressionLevel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lblCompressionLevel.Size = new System.Drawing.Size(233, 20);
            lblCompressionLevel.TabIndex = 171;
            lblCompressionLevel.Text = "Compression Level";
            // 
            // lblFileSelection
            // 
            lblFileSelection.BackColor = System.Drawing.Color.Transparent;
            lblFileSelection.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblFileSelection.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblFileSelection.Location = new System.Drawing.Point(425, 61);
            lblFileSelection.Name = "lblFileSelection";
            lblFileSelection.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            lblFileSelection.Size = new System.Drawing.Size(229, 20);
            lblFileSelection.TabIndex = 170;
            lblFileSelection.Text = "File Selection Criteria";
            // 
            // lblNumberOfBackupSetstoKeepOnline
            // 
            lblNumberOfBackupSetstoKeepOnline.AutoSize = true;
            lblNumberOfBackupSetstoKeepOnline.BackColor = System.Drawing.Color.Transparent;
            lblNumberOfBackupSetstoKeepOnline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblNumberOfBackupSetstoKeepOnline.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblNumberOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(420, 250);
            lblNumberOfBackupSetstoKeepOnline.Name = "lblNumberOfBackupSetstoKeepOnline";
            lblNumberOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(269, 16);
            lblNumberOfBackupSetstoKeepOnline.TabIndex = 166;
            lblNumberOfBackupSetstoKeepOnline.Text = "Number of Backupsets to Keep Online";
            lblNumberOfBackupSetstoKeepOnline.Visible = false;
            // 
            // txtSesionQuotaNuberofBackupsetstokeepOnline
            // 
            txtSesionQuotaNuberofBackupsetstokeepOnline.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            txtSesionQuotaNuberofBackupsetstokeepOnline.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtSesionQuotaNuberofBackupsetstokeepOnline.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtSesionQuotaNuberofBackupsetstokeepOnline.Location = new System.Drawing.Point(280, 141);
            txtSesionQuotaNuberofBackupsetstokeepOnline.Maximum = new decimal(new int[] { 32765, 0, 0, 0 });
            txtSesionQuotaNuberofBackupsetstokeepOnline.Name = "txtSesionQuotaNuberofBackupsetstokeepOnline";
            txtSesionQuotaNuberofBackupsetstokeepOnline.Size = new System.Drawing.Size(101, 22);
            txtSesionQuotaNuberofBackupsetstokeepOnline.TabIndex = 169;
            txtSesionQuotaNuberofBackupsetstokeepOnline.ValueChanged += new System.EventHandler(txtSesionQuotaNuberofBackupsetstokeepOnline_ValueChanged);
            // 
            // cmbCompressionLevel
            // 
            cmbCompressionLevel.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cmbCompressionLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbCompressionLevel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbCompressionLevel.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            cmbCompressionLevel.FormattingEnabled = true;
            cmbCompressionLevel.Location = new System.Drawing.Point(660, 180);
            cmbCompressionLevel.Name = "cmbCompressionLevel";
            cmbCompressionLevel.Size = new System.Drawing.Size(153, 24);
            cmbCompressionLevel.TabIndex = 160;
            cmbCompressionLevel.SelectedIndexChanged += new System.EventHandler(cmbCompressionLevel_SelectedIndexChanged);
            cmbCompressionLevel.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbCompressionLevel_KeyDown);
            cmbCompressionLevel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbCompressionLevel_KeyPress);
            // 
            // cmbFileSelection
            // 
            cmbFileSelection.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cmbFileSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbFileSelection.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbFileSelection.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            cmbFileSelection.FormattingEnabled = true;
            cmbFileSelection.Items.AddRange(new object[] { "Archive Bit", "Modified Date/Time", "Fast Pick", "MDT - Open" });
            cmbFileSelection.Location = new System.Drawing.Point(660, 59);
            cmbFileSelection.Name = "cmbFileSelection";
            cmbFileSelection.Size = new System.Drawing.Size(153, 24);
            cmbFileSelection.TabIndex = 158;
            cmbFileSelection.SelectedIndexChanged += new System.EventHandler(cmbFileSelection_SelectedIndexChanged);
            cmbFileSelection.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbFileSelection_KeyDown);
            cmbFileSelection.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbFileSelection_KeyPress);
            // 
            // chkPurgeIfDeleted
            // 
            chkPurgeIfDeleted.AutoSize = true;
            chkPurgeIfDeleted.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkPurgeIfDeleted.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            chkPurgeIfDeleted.Location = new System.Drawing.Point(767, 248);
            chkPurgeIfDeleted.Name = "chkPurgeIfDeleted";
            chkPurgeIfDeleted.Size = new System.Drawing.Size(193, 20);
            chkPurgeIfDeleted.TabIndex = 159;
            chkPurgeIfDeleted.Text = "Purge If Deleted /Unmarked";
            chkPurgeIfDeleted.UseVisualStyleBackColor = true;
            chkPurgeIfDeleted.Visible = false;
            // 
            // chkKLVofFilesOnline
            // 
            chkKLVofFilesOnline.AutoSize = true;
            chkKLVofFilesOnline.Checked = true;
            chkKLVofFilesOnline.CheckState = System.Windows.Forms.CheckState.Checked;
            chkKLVofFilesOnline.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            chkKLVofFilesOnline.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            chkKLVofFilesOnline.Location = new System.Drawing.Point(11, 58);
            chkKLVofFilesOnline.Name = "chkKLVofFilesOnline";
            chkKLVofFilesOnline.Size = new System.Drawing.Size(250, 22);
            chkKLVofFilesOnline.TabIndex = 157;
            chkKLVofFilesOnline.Text = "No of Latest Versions to keep online";
            chkKLVofFilesOnline.UseVisualStyleBackColor = true;
            chkKLVofFilesOnline.CheckedChanged += new System.EventHandler(chkKLVofFilesOnline_CheckedChanged);
            chkKLVofFilesOnline.Click += new System.EventHandler(chkKLVofFilesOnline_Click);
            // 
            // ecpSettings
            // 
            ecpSettings.BackColor = System.Drawing.Color.Transparent;
            ecpSettings.ButtonSize = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.Small;
            ecpSettings.ButtonStyle = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonStyle.Circle;
            ecpSettings.Controls.Add(pnlProperties);
            ecpSettings.ExpandedHeight = 256;
            ecpSettings.IsExpanded = false;
            ecpSettings.Location = new System.Drawing.Point(12, 605);
            ecpSettings.Name = "ecpSettings";
            ecpSettings.Size = new System.Drawing.Size(820, 41);
            ecpSettings.TabIndex = 160;
            ecpSettings.Text = "Settings";
            ecpSettings.UseAnimation = false;
            ecpSettings.Paint += new System.Windows.Forms.PaintEventHandler(ecpSettings_Paint);
            // 
            // pnlProperties
            // 
            pnlProperties.Controls.Add(lblPostBatchScript);
            pnlProperties.Controls.Add(lblPreBatchScript);
            pnlProperties.Controls.Add(pnlScheduleOptions);
            pnlProperties.Controls.Add(txtAfterBackup);
            pnlProperties.Controls.Add(cbAfterBackup);
            pnlProperties.Controls.Add(cbBeforeBackup);
            pnlProperties.Controls.Add(chkApplyToAllBackupset);
            pnlProperties.Controls.Add(txtBeforeBackup);
            pnlProperties.Location = new System.Drawing.Point(2, 38);
            pnlProperties.Name = "pnlProperties";
            pnlProperties.Size = new System.Drawing.Size(808, 217);
            pnlProperties.TabIndex = 156;
            // 
            // lblPostBatchScript
            // 
            lblPostBatchScript.AutoSize = true;
            lblPostBatchScript.BackColor = System.Drawing.Color.Transparent;
            lblPostBatchScript.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblPostBatchScript.ForeColor = System.Drawing.SystemColors.ControlText;
            lblPostBatchScript.Location = new System.Drawing.Point(8, 95);
            lblPostBatchScript.Name = "lblPostBatchScript";
            lblPostBatchScript.Size = new System.Drawing.Size(124, 18);
            lblPostBatchScript.TabIndex = 162;
            lblPostBatchScript.Text = "After Backup Script";
            // 
            // lblPreBatchScript
            // 
            lblPreBatchScript.AutoSize = true;
            lblPreBatchScript.BackColor = System.Drawing.Color.Transparent;
            lblPreBatchScript.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblPreBatchScript.ForeColor = System.Drawing.SystemColors.ControlText;
            lblPreBatchScript.Location = new System.Drawing.Point(8, 41);
            lblPreBatchScript.Name = "lblPreBatchScript";
            lblPreBatchScript.Size = new System.Drawing.Size(135, 18);
            lblPreBatchScript.TabIndex = 161;
            lblPreBatchScript.Text = "Before Backup Script";
            // 
            // pnlScheduleOptions
            // 
            pnlScheduleOptions.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            pnlScheduleOptions.Controls.Add(pBoxSettings);
            pnlScheduleOptions.Controls.Add(cbAttemptWindow);
            pnlScheduleOptions.Controls.Add(cbdndsettings);
            pnlScheduleOptions.Controls.Add(cbbackupwindow);
            pnlScheduleOptions.Controls.Add(lblattemptnotes);
            pnlScheduleOptions.Controls.Add(lblterminatewindow);
            pnlScheduleOptions.Controls.Add(cmbBackupWindow);
            pnlScheduleOptions.Controls.Add(cmbAttemptWindow);
            pnlScheduleOptions.Controls.Add(lblTaskStatus);
            pnlScheduleOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            pnlScheduleOptions.ForeColor = System.Drawing.Color.FromArgb(70, 130, 180);
            pnlScheduleOptions.Location = new System.Drawing.Point(2, 135);
            pnlScheduleOptions.Name = "pnlScheduleOptions";
            pnlScheduleOptions.Size = new System.Drawing.Size(804, 82);
            pnlScheduleOptions.TabIndex = 160;
            // 
            // pBoxSettings
            // 
            pBoxSettings.Location = new System.Drawing.Point(316, 56);
            pBoxSettings.Name = "pBoxSettings";
            pBoxSettings.Size = new System.Drawing.Size(42, 28);
            pBoxSettings.TabIndex = 164;
            pBoxSettings.TabStop = false;
            pBoxSettings.Click += new System.EventHandler(pBoxSettings_Click);
            // 
            // cbAttemptWindow
            // 
            cbAttemptWindow.AutoSize = true;
            cbAttemptWindow.Font = new System.Drawing.Font("Calibri", 11.25F);
            cbAttemptWindow.ForeColor = System.Drawing.Color.Black;
            cbAttemptWindow.Location = new System.Drawing.Point(7, 3);
            cbAttemptWindow.Name = "cbAttemptWindow";
            cbAttemptWindow.Size = new System.Drawing.Size(126, 22);
            cbAttemptWindow.TabIndex = 162;
            cbAttemptWindow.Text = "Backup Window";
            cbAttemptWindow.UseVisualStyleBackColor = true;
            cbAttemptWindow.CheckedChanged += new System.EventHandler(cbAttemptWindow_CheckedChanged);
            // 
            // cbdndsettings
            // 
            cbdndsettings.AutoSize = true;
            cbdndsettings.Font = new System.Drawing.Font("Calibri", 11.25F);
            cbdndsettings.ForeColor = System.Drawing.Color.Black;
            cbdndsettings.Location = new System.Drawing.Point(6, 60);
            cbdndsettings.Name = "cbdndsettings";
            cbdndsettings.Size = new System.Drawing.Size(311, 22);
            cbdndsettings.TabIndex = 161;
            cbdndsettings.Text = "DND (Do Not Disturb mode will Pause backup)";
            cbdndsettings.UseVisualStyleBackColor = true;
            cbdndsettings.CheckedChanged += new System.EventHandler(cbdndsettings_CheckedChanged);
            // 
            // cbbackupwindow
            // 
            cbbackupwindow.AutoSize = true;
            cbbackupwindow.Font = new System.Drawing.Font("Calibri", 11.25F);
            cbbackupwindow.ForeColor = System.Drawing.Color.Black;
            cbbackupwindow.Location = new System.Drawing.Point(6, 32);
            cbbackupwindow.Name = "cbbackupwindow";
            cbbackupwindow.Size = new System.Drawing.Size(126, 22);
            cbbackupwindow.TabIndex = 160;
            cbbackupwindow.Text = "Backup Window";
            cbbackupwindow.UseVisualStyleBackColor = true;
            cbbackupwindow.CheckedChanged += new System.EventHandler(cbbackupwindow_CheckedChanged);
            // 
            // lblattemptnotes
            // 
            lblattemptnotes.AutoSize = true;
            lblattemptnotes.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblattemptnotes.ForeColor = System.Drawing.Color.Black;
            lblattemptnotes.Location = new System.Drawing.Point(282, 4);
            lblattemptnotes.Name = "lblattemptnotes";
            lblattemptnotes.Size = new System.Drawing.Size(209, 18);
            lblattemptnotes.TabIndex = 159;
            lblattemptnotes.Text = "(Connection retry set to 23 Hour)";
            // 
            // lblterminatewindow
            // 
            lblterminatewindow.AutoSize = true;
            lblterminatewindow.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblterminatewindow.ForeColor = System.Drawing.Color.Black;
            lblterminatewindow.Location = new System.Drawing.Point(282, 34);
            lblterminatewindow.Name = "lblterminatewindow";
            lblterminatewindow.Size = new System.Drawing.Size(193, 18);
            lblterminatewindow.TabIndex = 158;
            lblterminatewindow.Text = "(Terminate backup in 22 Hour)";
            // 
            // cmbBackupWindow
            // 
            cmbBackupWindow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbBackupWindow.Enabled = false;
            cmbBackupWindow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbBackupWindow.FormattingEnabled = true;
            cmbBackupWindow.Items.AddRange(new object[] { "12 hour" });
            cmbBackupWindow.Location = new System.Drawing.Point(181, 31);
            cmbBackupWindow.Name = "cmbBackupWindow";
            cmbBackupWindow.Size = new System.Drawing.Size(90, 24);
            cmbBackupWindow.TabIndex = 156;
            cmbBackupWindow.SelectedIndexChanged += new System.EventHandler(cmbBackupWindow_SelectedIndexChanged);
            cmbBackupWindow.Click += new System.EventHandler(cmbBackupWindow_Click);
            cmbBackupWindow.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbBackupWindow_KeyDown);
            cmbBackupWindow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbBackupWindow_KeyPress);
            // 
            // cmbAttemptWindow
            // 
            cmbAttemptWindow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbAttemptWindow.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbAttemptWindow.FormattingEnabled = true;
            cmbAttemptWindow.Items.AddRange(new object[] { "12 hour" });
            cmbAttemptWindow.Location = new System.Drawing.Point(180, 0);
            cmbAttemptWindow.Name = "cmbAttemptWindow";
            cmbAttemptWindow.Size = new System.Drawing.Size(90, 24);
            cmbAttemptWindow.TabIndex = 155;
            cmbAttemptWindow.SelectedIndexChanged += new System.EventHandler(cmbAttemptWindow_SelectedIndexChanged);
            cmbAttemptWindow.Click += new System.EventHandler(cmbAttemptWindow_Click);
            cmbAttemptWindow.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbAttemptWindow_KeyDown);
            cmbAttemptWindow.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbAttemptWindow_KeyPress);
            // 
            // lblTaskStatus
            // 
            lblTaskStatus.AutoSize = true;
            lblTaskStatus.BackColor = System.Drawing.Color.Transparent;
            lblTaskStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            lblTaskStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            lblTaskStatus.Location = new System.Drawing.Point(12, 175);
            lblTaskStatus.Name = "lblTaskStatus";
            lblTaskStatus.Size = new System.Drawing.Size(10, 13);
            lblTaskStatus.TabIndex = 135;
            lblTaskStatus.Text = ".";
            lblTaskStatus.Visible = false;
            // 
            // txtAfterBackup
            // 
            txtAfterBackup.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            txtAfterBackup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtAfterBackup.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtAfterBackup.Location = new System.Drawing.Point(146, 82);
            txtAfterBackup.Name = "txtAfterBackup";
            txtAfterBackup.Size = new System.Drawing.Size(660, 50);
            txtAfterBackup.TabIndex = 159;
            txtAfterBackup.Text = "";
            // 
            // cbAfterBackup
            // 
            cbAfterBackup.AutoSize = true;
            cbAfterBackup.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cbAfterBackup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            cbAfterBackup.Font = new System.Drawing.Font("Calibri", 11.25F);
            cbAfterBackup.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            cbAfterBackup.Location = new System.Drawing.Point(325, 4);
            cbAfterBackup.Name = "cbAfterBackup";
            cbAfterBackup.Size = new System.Drawing.Size(111, 23);
            cbAfterBackup.TabIndex = 158;
            cbAfterBackup.Text = "After Backup";
            cbAfterBackup.UseVisualStyleBackColor = false;
            cbAfterBackup.CheckedChanged += new System.EventHandler(cbAfterBackup_CheckedChanged);
            // 
            // cbBeforeBackup
            // 
            cbBeforeBackup.AutoSize = true;
            cbBeforeBackup.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cbBeforeBackup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            cbBeforeBackup.Font = new System.Drawing.Font("Calibri", 11.25F);
            cbBeforeBackup.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            cbBeforeBackup.Location = new System.Drawing.Point(146, 4);
            cbBeforeBackup.Name = "cbBeforeBackup";
            cbBeforeBackup.Size = new System.Drawing.Size(122, 23);
            cbBeforeBackup.TabIndex = 157;
            cbBeforeBackup.Text = "Before Backup";
            cbBeforeBackup.UseVisualStyleBackColor = false;
            cbBeforeBackup.CheckedChanged += new System.EventHandler(cbBeforeBackup_CheckedChanged);
            // 
            // chkApplyToAllBackupset
            // 
            chkApplyToAllBackupset.AutoSize = true;
            chkApplyToAllBackupset.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkApplyToAllBackupset.FlatStyle = System.Windows.Forms.FlatStyle.System;
            chkApplyToAllBackupset.Font = new System.Drawing.Font("Calibri", 11.25F);
            chkApplyToAllBackupset.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            chkApplyToAllBackupset.Location = new System.Drawing.Point(627, 4);
            chkApplyToAllBackupset.Name = "chkApplyToAllBackupset";
            chkApplyToAllBackupset.Size = new System.Drawing.Size(172, 23);
            chkApplyToAllBackupset.TabIndex = 156;
            chkApplyToAllBackupset.Text = "Apply To All Backupset";
            chkApplyToAllBackupset.UseVisualStyleBackColor = false;
            chkApplyToAllBackupset.Visible = false;
            chkApplyToAllBackupset.CheckedChanged += new System.EventHandler(chkApplyToAllBackupset_CheckedChanged);
            // 
            // txtBeforeBackup
            // 
            txtBeforeBackup.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            txtBeforeBackup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtBeforeBackup.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            txtBeforeBackup.Location = new System.Drawing.Point(146, 28);
            txtBeforeBackup.Name = "txtBeforeBackup";
            txtBeforeBackup.Size = new System.Drawing.Size(660, 50);
            txtBeforeBackup.TabIndex = 155;
            txtBeforeBackup.Text = "";
            // 
            // ecpSchedule
            // 
            ecpSchedule.BackColor = System.Drawing.Color.Transparent;
            ecpSchedule.ButtonSize = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.Small;
            ecpSchedule.ButtonStyle = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonStyle.Circle;
            ecpSchedule.Controls.Add(lblTip);
            ecpSchedule.Controls.Add(pnlBackupPeriod);
            ecpSchedule.ExpandedHeight = 254;
            ecpSchedule.IsExpanded = true;
            ecpSchedule.Location = new System.Drawing.Point(12, 349);
            ecpSchedule.Name = "ecpSchedule";
            ecpSchedule.Size = new System.Drawing.Size(820, 254);
            ecpSchedule.TabIndex = 159;
            ecpSchedule.Text = "Schedule";
            ecpSchedule.UseAnimation = false;
            ecpSchedule.Paint += new System.Windows.Forms.PaintEventHandler(ecpSchedule_Paint);
            // 
            // lblTip
            // 
            lblTip.AutoSize = true;
            lblTip.BackColor = System.Drawing.Color.Transparent;
            lblTip.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            lblTip.ForeColor = System.Drawing.SystemColors.ControlText;
            lblTip.Location = new System.Drawing.Point(180, 36);
            lblTip.Name = "lblTip";
            lblTip.Size = new System.Drawing.Size(119, 18);
            lblTip.TabIndex = 138;
            lblTip.Text = "*** REQUIRED ***";
            lblTip.Visible = false;
            // 
            // pnlBackupPeriod
            // 
            pnlBackupPeriod.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            pnlBackupPeriod.Controls.Add(chkUseWindowsTaskScheduler);
            pnlBackupPeriod.Controls.Add(lblAction);
            pnlBackupPeriod.Controls.Add(cmbNETReadyAction);
            pnlBackupPeriod.Controls.Add(rbDaily);
            pnlBackupPeriod.Controls.Add(rbWeekly);
            pnlBackupPeriod.Controls.Add(dtpDate);
            pnlBackupPeriod.Controls.Add(rbMonthly);
            pnlBackupPeriod.Controls.Add(lblDate);
            pnlBackupPeriod.Controls.Add(rbOnceOnly);
            pnlBackupPeriod.Controls.Add(lblStartTime);
            pnlBackupPeriod.Controls.Add(rbNetReady);
            pnlBackupPeriod.Controls.Add(cmbStartTime);
            pnlBackupPeriod.Controls.Add(rbOndemand);
            pnlBackupPeriod.Controls.Add(chkSaturday);
            pnlBackupPeriod.Controls.Add(chkEvery);
            pnlBackupPeriod.Controls.Add(chkThursday);
            pnlBackupPeriod.Controls.Add(ChkFirst);
            pnlBackupPeriod.Controls.Add(chkFriday);
            pnlBackupPeriod.Controls.Add(chkSecond);
            pnlBackupPeriod.Controls.Add(chkWednesday);
            pnlBackupPeriod.Controls.Add(chkThird);
            pnlBackupPeriod.Controls.Add(chkTuesday);
            pnlBackupPeriod.Controls.Add(chkFifth);
            pnlBackupPeriod.Controls.Add(chkMonday);
            pnlBackupPeriod.Controls.Add(chkFourth);
            pnlBackupPeriod.Controls.Add(chkSunday);
            pnlBackupPeriod.Controls.Add(pnlLogonAccount);
            pnlBackupPeriod.Controls.Add(pnlLogoffShutdown);
            pnlBackupPeriod.ForeColor = System.Drawing.Color.FromArgb(70, 130, 180);
            pnlBackupPeriod.Location = new System.Drawing.Point(5, 41);
            pnlBackupPeriod.Name = "pnlBackupPeriod";
            pnlBackupPeriod.Size = new System.Drawing.Size(808, 210);
            pnlBackupPeriod.TabIndex = 137;
            // 
            // chkUseWindowsTaskScheduler
            // 
            chkUseWindowsTaskScheduler.AutoSize = true;
            chkUseWindowsTaskScheduler.Location = new System.Drawing.Point(525, 163);
            chkUseWindowsTaskScheduler.Name = "chkUseWindowsTaskScheduler";
            chkUseWindowsTaskScheduler.Size = new System.Drawing.Size(247, 26);
            chkUseWindowsTaskScheduler.TabIndex = 174;
            chkUseWindowsTaskScheduler.Text = "Use Windows Task Scheduler";
            chkUseWindowsTaskScheduler.UseVisualStyleBackColor = true;
            chkUseWindowsTaskScheduler.Visible = false;
            // 
            // lblAction
            // 
            lblAction.AutoSize = true;
            lblAction.BackColor = System.Drawing.Color.Transparent;
            lblAction.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblAction.ForeColor = System.Drawing.SystemColors.ControlText;
            lblAction.Location = new System.Drawing.Point(4, 189);
            lblAction.Name = "lblAction";
            lblAction.Size = new System.Drawing.Size(47, 18);
            lblAction.TabIndex = 173;
            lblAction.Text = "Action";
            lblAction.Visible = false;
            // 
            // cmbNETReadyAction
            // 
            cmbNETReadyAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbNETReadyAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbNETReadyAction.FormattingEnabled = true;
            cmbNETReadyAction.Items.AddRange(new object[] { "Prompt User", "Auto Begin when Connected" });
            cmbNETReadyAction.Location = new System.Drawing.Point(77, 185);
            cmbNETReadyAction.Name = "cmbNETReadyAction";
            cmbNETReadyAction.Size = new System.Drawing.Size(205, 24);
            cmbNETReadyAction.TabIndex = 172;
            cmbNETReadyAction.Visible = false;
            cmbNETReadyAction.Click += new System.EventHandler(cmbNETReadyAction_Click);
            cmbNETReadyAction.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbNETReadyAction_KeyDown);
            cmbNETReadyAction.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbNETReadyAction_KeyPress);
            // 
            // rbDaily
            // 
            rbDaily.AutoSize = true;
            rbDaily.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            rbDaily.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbDaily.ForeColor = System.Drawing.Color.Black;
            rbDaily.Location = new System.Drawing.Point(6, 13);
            rbDaily.Name = "rbDaily";
            rbDaily.Size = new System.Drawing.Size(57, 22);
            rbDaily.TabIndex = 149;
            rbDaily.Text = "Daily";
            rbDaily.UseVisualStyleBackColor = false;
            rbDaily.CheckedChanged += new System.EventHandler(rbDaily_CheckedChanged);
            // 
            // rbWeekly
            // 
            rbWeekly.AutoSize = true;
            rbWeekly.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            rbWeekly.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbWeekly.ForeColor = System.Drawing.Color.Black;
            rbWeekly.Location = new System.Drawing.Point(6, 42);
            rbWeekly.Name = "rbWeekly";
            rbWeekly.Size = new System.Drawing.Size(72, 22);
            rbWeekly.TabIndex = 150;
            rbWeekly.Text = "Weekly";
            rbWeekly.UseVisualStyleBackColor = false;
            rbWeekly.CheckedChanged += new System.EventHandler(rbWeekly_CheckedChanged);
            // 
            // dtpDate
            // 
            dtpDate.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            dtpDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dtpDate.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            dtpDate.Location = new System.Drawing.Point(161, 185);
            dtpDate.Name = "dtpDate";
            dtpDate.Size = new System.Drawing.Size(87, 22);
            dtpDate.TabIndex = 170;
            dtpDate.Visible = false;
            dtpDate.ValueChanged += new System.EventHandler(dtpDate_ValueChanged);
            // 
            // rbMonthly
            // 
            rbMonthly.AutoSize = true;
            rbMonthly.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            rbMonthly.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbMonthly.ForeColor = System.Drawing.Color.Black;
            rbMonthly.Location = new System.Drawing.Point(6, 71);
            rbMonthly.Name = "rbMonthly";
            rbMonthly.Size = new System.Drawing.Size(78, 22);
            rbMonthly.TabIndex = 151;
            rbMonthly.Text = "Monthly";
            rbMonthly.UseVisualStyleBackColor = false;
            rbMonthly.CheckedChanged += new System.EventHandler(rbMonthly_CheckedChanged);
            // 
            // lblDate
            // 
            lblDate.AutoSize = true;
            lblDate.BackColor = System.Drawing.Color.Transparent;
            lblDate.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblDate.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblDate.Location = new System.Drawing.Point(4, 190);
            lblDate.Name = "lblDate";
            lblDate.Size = new System.Drawing.Size(126, 18);
            lblDate.TabIndex = 171;
            lblDate.Text = "Start Date && Time : ";
            lblDate.Visible = false;
            // 
            // rbOnceOnly
            // 
            rbOnceOnly.AutoSize = true;
            rbOnceOnly.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            rbOnceOnly.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbOnceOnly.ForeColor = System.Drawing.Color.Black;
            rbOnceOnly.Location = new System.Drawing.Point(6, 129);
            rbOnceOnly.Name = "rbOnceOnly";
            rbOnceOnly.Size = new System.Drawing.Size(90, 22);
            rbOnceOnly.TabIndex = 152;
            rbOnceOnly.Text = "Once Only";
            rbOnceOnly.UseVisualStyleBackColor = false;
            rbOnceOnly.CheckedChanged += new System.EventHandler(rbOnceOnly_CheckedChanged);
            rbOnceOnly.MouseHover += new System.EventHandler(rbOnceOnly_MouseHover);
            // 
            // lblStartTime
            // 
            lblStartTime.AutoSize = true;
            lblStartTime.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            lblStartTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblStartTime.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblStartTime.Location = new System.Drawing.Point(117, 16);
            lblStartTime.Name = "lblStartTime";
            lblStartTime.Size = new System.Drawing.Size(91, 16);
            lblStartTime.TabIndex = 169;
            lblStartTime.Text = "Start Time : ";
            lblStartTime.Visible = true;
            // 
            // rbNetReady
            // 
            rbNetReady.AutoSize = true;
            rbNetReady.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            rbNetReady.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbNetReady.ForeColor = System.Drawing.Color.Black;
            rbNetReady.Location = new System.Drawing.Point(6, 100);
            rbNetReady.Name = "rbNetReady";
            rbNetReady.Size = new System.Drawing.Size(90, 22);
            rbNetReady.TabIndex = 154;
            rbNetReady.Text = "Net Ready";
            rbNetReady.UseVisualStyleBackColor = false;
            rbNetReady.CheckedChanged += new System.EventHandler(rbNetReady_CheckedChanged);
            // 
            // cmbStartTime
            // 
            cmbStartTime.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cmbStartTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbStartTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbStartTime.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            cmbStartTime.FormattingEnabled = true;
            cmbStartTime.Location = new System.Drawing.Point(210, 13);
            cmbStartTime.Name = "cmbStartTime";
            cmbStartTime.Size = new System.Drawing.Size(64, 24);
            cmbStartTime.Sorted = true;
            cmbStartTime.TabIndex = 168;
            cmbStartTime.Visible = true;
            cmbStartTime.SelectedIndexChanged += new System.EventHandler(cmbStartTime_SelectedIndexChanged);
            cmbStartTime.Click += new System.EventHandler(cmbStartTime_Click);
            cmbStartTime.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbStartTime_KeyDown);
            cmbStartTime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbStartTime_KeyPress);
            // 
            // rbOndemand
            // 
            rbOndemand.AutoSize = true;
            rbOndemand.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            rbOndemand.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbOndemand.ForeColor = System.Drawing.Color.Black;
            rbOndemand.Location = new System.Drawing.Point(6, 158);
            rbOndemand.Name = "rbOndemand";
            rbOndemand.Size = new System.Drawing.Size(99, 22);
            rbOndemand.TabIndex = 153;
            rbOndemand.Text = "On Demand";
            rbOndemand.UseVisualStyleBackColor = false;
            rbOndemand.CheckedChanged += new System.EventHandler(rbOndemand_CheckedChanged);
            rbOndemand.MouseHover += new System.EventHandler(rbOndemand_MouseHover);
            // 
            // chkSaturday
            // 
            chkSaturday.AutoSize = true;
            chkSaturday.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkSaturday.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkSaturday.ForeColor = System.Drawing.Color.Black;
            chkSaturday.Location = new System.Drawing.Point(408, 187);
            chkSaturday.Name = "chkSaturday";
            chkSaturday.Size = new System.Drawing.Size(81, 22);
            chkSaturday.TabIndex = 167;
            chkSaturday.Text = "Saturday";
            chkSaturday.UseVisualStyleBackColor = false;
            chkSaturday.CheckedChanged += new System.EventHandler(chkSaturday_CheckedChanged);
            // 
            // chkEvery
            // 
            chkEvery.AutoSize = true;
            chkEvery.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkEvery.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkEvery.ForeColor = System.Drawing.Color.Black;
            chkEvery.Location = new System.Drawing.Point(309, 13);
            chkEvery.Name = "chkEvery";
            chkEvery.Size = new System.Drawing.Size(61, 22);
            chkEvery.TabIndex = 155;
            chkEvery.Text = "Every";
            chkEvery.UseVisualStyleBackColor = false;
            chkEvery.CheckedChanged += new System.EventHandler(chkEvery_CheckedChanged);
            // 
            // chkThursday
            // 
            chkThursday.AutoSize = true;
            chkThursday.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkThursday.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkThursday.ForeColor = System.Drawing.Color.Black;
            chkThursday.Location = new System.Drawing.Point(409, 129);
            chkThursday.Name = "chkThursday";
            chkThursday.Size = new System.Drawing.Size(83, 22);
            chkThursday.TabIndex = 165;
            chkThursday.Text = "Thursday";
            chkThursday.UseVisualStyleBackColor = false;
            chkThursday.CheckedChanged += new System.EventHandler(chkThursday_CheckedChanged);
            // 
            // ChkFirst
            // 
            ChkFirst.AutoSize = true;
            ChkFirst.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            ChkFirst.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            ChkFirst.ForeColor = System.Drawing.Color.Black;
            ChkFirst.Location = new System.Drawing.Point(309, 42);
            ChkFirst.Name = "ChkFirst";
            ChkFirst.Size = new System.Drawing.Size(54, 22);
            ChkFirst.TabIndex = 156;
            ChkFirst.Text = "First";
            ChkFirst.UseVisualStyleBackColor = false;
            ChkFirst.CheckedChanged += new System.EventHandler(ChkFirst_CheckedChanged);
            // 
            // chkFriday
            // 
            chkFriday.AutoSize = true;
            chkFriday.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkFriday.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkFriday.ForeColor = System.Drawing.Color.Black;
            chkFriday.Location = new System.Drawing.Point(409, 158);
            chkFriday.Name = "chkFriday";
            chkFriday.Size = new System.Drawing.Size(65, 22);
            chkFriday.TabIndex = 166;
            chkFriday.Text = "Friday";
            chkFriday.UseVisualStyleBackColor = false;
            chkFriday.CheckedChanged += new System.EventHandler(chkFriday_CheckedChanged);
            // 
            // chkSecond
            // 
            chkSecond.AutoSize = true;
            chkSecond.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkSecond.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkSecond.ForeColor = System.Drawing.Color.Black;
            chkSecond.Location = new System.Drawing.Point(309, 71);
            chkSecond.Name = "chkSecond";
            chkSecond.Size = new System.Drawing.Size(72, 22);
            chkSecond.TabIndex = 157;
            chkSecond.Text = "Second";
            chkSecond.UseVisualStyleBackColor = false;
            chkSecond.CheckedChanged += new System.EventHandler(chkSecond_CheckedChanged);
            // 
            // chkWednesday
            // 
            chkWednesday.AutoSize = true;
            chkWednesday.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkWednesday.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkWednesday.ForeColor = System.Drawing.Color.Black;
            chkWednesday.Location = new System.Drawing.Point(409, 100);
            chkWednesday.Name = "chkWednesday";
            chkWednesday.Size = new System.Drawing.Size(99, 22);
            chkWednesday.TabIndex = 164;
            chkWednesday.Text = "Wednesday";
            chkWednesday.UseVisualStyleBackColor = false;
            chkWednesday.CheckedChanged += new System.EventHandler(chkWednesday_CheckedChanged);
            // 
            // chkThird
            // 
            chkThird.AutoSize = true;
            chkThird.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkThird.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkThird.ForeColor = System.Drawing.Color.Black;
            chkThird.Location = new System.Drawing.Point(309, 100);
            chkThird.Name = "chkThird";
            chkThird.Size = new System.Drawing.Size(59, 22);
            chkThird.TabIndex = 158;
            chkThird.Text = "Third";
            chkThird.UseVisualStyleBackColor = false;
            chkThird.CheckedChanged += new System.EventHandler(chkThird_CheckedChanged);
            // 
            // chkTuesday
            // 
            chkTuesday.AutoSize = true;
            chkTuesday.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkTuesday.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkTuesday.ForeColor = System.Drawing.Color.Black;
            chkTuesday.Location = new System.Drawing.Point(409, 71);
            chkTuesday.Name = "chkTuesday";
            chkTuesday.Size = new System.Drawing.Size(77, 22);
            chkTuesday.TabIndex = 163;
            chkTuesday.Text = "Tuesday";
            chkTuesday.UseVisualStyleBackColor = false;
            chkTuesday.CheckedChanged += new System.EventHandler(chkTuesday_CheckedChanged);
            // 
            // chkFifth
            // 
            chkFifth.AutoSize = true;
            chkFifth.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkFifth.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkFifth.ForeColor = System.Drawing.Color.Black;
            chkFifth.Location = new System.Drawing.Point(309, 158);
            chkFifth.Name = "chkFifth";
            chkFifth.Size = new System.Drawing.Size(55, 22);
            chkFifth.TabIndex = 160;
            chkFifth.Text = "Fifth";
            chkFifth.UseVisualStyleBackColor = false;
            chkFifth.CheckedChanged += new System.EventHandler(chkFifth_CheckedChanged);
            // 
            // chkMonday
            // 
            chkMonday.AutoSize = true;
            chkMonday.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkMonday.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkMonday.ForeColor = System.Drawing.Color.Black;
            chkMonday.Location = new System.Drawing.Point(409, 42);
            chkMonday.Name = "chkMonday";
            chkMonday.Size = new System.Drawing.Size(77, 22);
            chkMonday.TabIndex = 162;
            chkMonday.Text = "Monday";
            chkMonday.UseVisualStyleBackColor = false;
            chkMonday.CheckedChanged += new System.EventHandler(chkMonday_CheckedChanged);
            // 
            // chkFourth
            // 
            chkFourth.AutoSize = true;
            chkFourth.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkFourth.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkFourth.ForeColor = System.Drawing.Color.Black;
            chkFourth.Location = new System.Drawing.Point(309, 129);
            chkFourth.Name = "chkFourth";
            chkFourth.Size = new System.Drawing.Size(68, 22);
            chkFourth.TabIndex = 159;
            chkFourth.Text = "Fourth";
            chkFourth.UseVisualStyleBackColor = false;
            chkFourth.CheckedChanged += new System.EventHandler(chkFourth_CheckedChanged);
            // 
            // chkSunday
            // 
            chkSunday.AutoSize = true;
            chkSunday.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            chkSunday.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkSunday.ForeColor = System.Drawing.Color.Black;
            chkSunday.Location = new System.Drawing.Point(409, 13);
            chkSunday.Name = "chkSunday";
            chkSunday.Size = new System.Drawing.Size(72, 22);
            chkSunday.TabIndex = 161;
            chkSunday.Text = "Sunday";
            chkSunday.UseVisualStyleBackColor = false;
            chkSunday.CheckedChanged += new System.EventHandler(chkSunday_CheckedChanged);
            // 
            // pnlLogonAccount
            // 
            pnlLogonAccount.Controls.Add(lblRunTask);
            pnlLogonAccount.Controls.Add(btnTask);
            pnlLogonAccount.Controls.Add(rbLocalSystemAccount);
            pnlLogonAccount.Controls.Add(rbWindowsAccount);
            pnlLogonAccount.Location = new System.Drawing.Point(509, 57);
            pnlLogonAccount.Name = "pnlLogonAccount";
            pnlLogonAccount.Size = new System.Drawing.Size(293, 100);
            pnlLogonAccount.TabIndex = 148;
            // 
            // lblRunTask
            // 
            lblRunTask.AutoSize = true;
            lblRunTask.BackColor = System.Drawing.Color.Transparent;
            lblRunTask.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            lblRunTask.ForeColor = System.Drawing.Color.SteelBlue;
            lblRunTask.Location = new System.Drawing.Point(13, -5);
            lblRunTask.Name = "lblRunTask";
            lblRunTask.Size = new System.Drawing.Size(61, 18);
            lblRunTask.TabIndex = 149;
            lblRunTask.Text = "Run Task";
            // 
            // btnTask
            // 
            btnTask.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            btnTask.FlatAppearance.BorderSize = 2;
            btnTask.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnTask.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnTask.ForeColor = System.Drawing.Color.White;
            btnTask.Location = new System.Drawing.Point(16, 62);
            btnTask.Margin = new System.Windows.Forms.Padding(4);
            btnTask.Name = "btnTask";
            btnTask.Size = new System.Drawing.Size(85, 29);
            btnTask.TabIndex = 155;
            btnTask.Text = "Settings";
            btnTask.UseVisualStyleBackColor = false;
            btnTask.Visible = false;
            btnTask.Click += new System.EventHandler(btnTask_Click);
            btnTask.MouseEnter += new System.EventHandler(btnTask_MouseEnter);
            btnTask.MouseLeave += new System.EventHandler(btnTask_MouseLeave);
            // 
            // rbLocalSystemAccount
            // 
            rbLocalSystemAccount.AutoSize = true;
            rbLocalSystemAccount.Checked = true;
            rbLocalSystemAccount.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbLocalSystemAccount.ForeColor = System.Drawing.Color.Black;
            rbLocalSystemAccount.Location = new System.Drawing.Point(16, 15);
            rbLocalSystemAccount.Name = "rbLocalSystemAccount";
            rbLocalSystemAccount.Size = new System.Drawing.Size(158, 22);
            rbLocalSystemAccount.TabIndex = 145;
            rbLocalSystemAccount.TabStop = true;
            rbLocalSystemAccount.Text = "Local System Account";
            rbLocalSystemAccount.UseVisualStyleBackColor = true;
            rbLocalSystemAccount.CheckedChanged += new System.EventHandler(rbLocalSystemAccount_CheckedChanged);
            // 
            // rbWindowsAccount
            // 
            rbWindowsAccount.AutoSize = true;
            rbWindowsAccount.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbWindowsAccount.ForeColor = System.Drawing.Color.Black;
            rbWindowsAccount.Location = new System.Drawing.Point(16, 37);
            rbWindowsAccount.Name = "rbWindowsAccount";
            rbWindowsAccount.Size = new System.Drawing.Size(137, 22);
            rbWindowsAccount.TabIndex = 146;
            rbWindowsAccount.Text = "Windows Account";
            rbWindowsAccount.UseVisualStyleBackColor = true;
            rbWindowsAccount.CheckedChanged += new System.EventHandler(rbWindowsAccount_CheckedChanged);
            // 
            // pnlLogoffShutdown
            // 
            pnlLogoffShutdown.Controls.Add(cbLogoff);
            pnlLogoffShutdown.Controls.Add(cbShutdown);
            pnlLogoffShutdown.Controls.Add(lblPostBackup);
            pnlLogoffShutdown.Location = new System.Drawing.Point(515, 9);
            pnlLogoffShutdown.Name = "pnlLogoffShutdown";
            pnlLogoffShutdown.Size = new System.Drawing.Size(287, 46);
            pnlLogoffShutdown.TabIndex = 147;
            // 
            // cbLogoff
            // 
            cbLogoff.AutoSize = true;
            cbLogoff.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cbLogoff.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cbLogoff.ForeColor = System.Drawing.Color.Black;
            cbLogoff.Location = new System.Drawing.Point(116, 19);
            cbLogoff.Name = "cbLogoff";
            cbLogoff.Size = new System.Drawing.Size(68, 22);
            cbLogoff.TabIndex = 175;
            cbLogoff.Text = "Log off";
            cbLogoff.UseVisualStyleBackColor = false;
            cbLogoff.CheckedChanged += new System.EventHandler(cbLogoff_CheckedChanged);
            cbLogoff.Click += new System.EventHandler(cbLogoff_Click);
            // 
            // cbShutdown
            // 
            cbShutdown.AutoSize = true;
            cbShutdown.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            cbShutdown.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cbShutdown.ForeColor = System.Drawing.Color.Black;
            cbShutdown.Location = new System.Drawing.Point(10, 19);
            cbShutdown.Name = "cbShutdown";
            cbShutdown.Size = new System.Drawing.Size(93, 22);
            cbShutdown.TabIndex = 174;
            cbShutdown.Text = "Shut down";
            cbShutdown.UseVisualStyleBackColor = false;
            cbShutdown.CheckedChanged += new System.EventHandler(cbShutdown_CheckedChanged);
            cbShutdown.Click += new System.EventHandler(cbShutdown_Click);
            // 
            // lblPostBackup
            // 
            lblPostBackup.AutoSize = true;
            lblPostBackup.BackColor = System.Drawing.Color.Transparent;
            lblPostBackup.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            lblPostBackup.ForeColor = System.Drawing.Color.SteelBlue;
            lblPostBackup.Location = new System.Drawing.Point(7, -4);
            lblPostBackup.Name = "lblPostBackup";
            lblPostBackup.Size = new System.Drawing.Size(82, 18);
            lblPostBackup.TabIndex = 148;
            lblPostBackup.Text = "Post Backup";
            // 
            // ecpBackupType
            // 
            ecpBackupType.BackColor = System.Drawing.Color.Transparent;
            ecpBackupType.ButtonSize = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.None;
            ecpBackupType.ButtonStyle = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonStyle.Circle;
            ecpBackupType.Controls.Add(pnlBackuptype);
            ecpBackupType.ExpandedHeight = 245;
            ecpBackupType.IsExpanded = true;
            ecpBackupType.Location = new System.Drawing.Point(12, 175);
            ecpBackupType.Name = "ecpBackupType";
            ecpBackupType.Size = new System.Drawing.Size(820, 177);
            ecpBackupType.TabIndex = 158;
            ecpBackupType.Text = "Backup Type";
            ecpBackupType.UseAnimation = true;
            ecpBackupType.Paint += new System.Windows.Forms.PaintEventHandler(ecpBackupType_Paint);
            // 
            // pnlBackuptype
            // 
            pnlBackuptype.Controls.Add(tsDifferentialMode);
            pnlBackuptype.Controls.Add(lblDifferentialMode);
            pnlBackuptype.Controls.Add(pnlFullImageBackupSettings);
            pnlBackuptype.Controls.Add(rbDifferential);
            pnlBackuptype.Controls.Add(pnlDrateRelOption);
            pnlBackuptype.Controls.Add(rbIncremental);
            pnlBackuptype.Controls.Add(pnlChunk);
            pnlBackuptype.Controls.Add(rbDrateRel);
            pnlBackuptype.Controls.Add(rbFull);
            pnlBackuptype.Location = new System.Drawing.Point(5, 36);
            pnlBackuptype.Name = "pnlBackuptype";
            pnlBackuptype.Size = new System.Drawing.Size(808, 140);
            pnlBackuptype.TabIndex = 111;
            // 
            // tsDifferentialMode
            // 
            tsDifferentialMode.Location = new System.Drawing.Point(540, 10);
            tsDifferentialMode.Name = "tsDifferentialMode";
            tsDifferentialMode.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsDifferentialMode.OffForeColor = System.Drawing.Color.Gray;
            tsDifferentialMode.OffSideScaleImageToFit = true;
            tsDifferentialMode.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            tsDifferentialMode.OnForeColor = System.Drawing.Color.Red;
            tsDifferentialMode.Size = new System.Drawing.Size(35, 21);
            tsDifferentialMode.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
            tsDifferentialMode.TabIndex = 181;
            tsDifferentialMode.UseAnimation = false;
            tsDifferentialMode.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate(tsDifferentialMode_CheckedChanged);
            tsDifferentialMode.Click += new System.EventHandler(tsDifferentialMode_Click);
            // 
            // lblDifferentialMode
            // 
            lblDifferentialMode.AutoSize = true;
            lblDifferentialMode.BackColor = System.Drawing.Color.Transparent;
            lblDifferentialMode.Font = new System.Drawing.Font("Calibri", 11.25F);
            lblDifferentialMode.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblDifferentialMode.Location = new System.Drawing.Point(610, 10);
            lblDifferentialMode.Name = "lblDifferentialMode";
            lblDifferentialMode.Size = new System.Drawing.Size(117, 18);
            lblDifferentialMode.TabIndex = 180;
            lblDifferentialMode.Text = "Differential Mode";
            // 
            // pnlFullImageBackupSettings
            // 
            pnlFullImageBackupSettings.Controls.Add(lblFIBLocation);
            pnlFullImageBackupSettings.Controls.Add(btnFIBLocation);
            pnlFullImageBackupSettings.Controls.Add(chkVolumelockonbackup);
            pnlFullImageBackupSettings.Controls.Add(chkSkipFreeSpace);
            pnlFullImageBackupSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            pnlFullImageBackupSettings.ForeColor = System.Drawing.Color.Black;
            pnlFullImageBackupSettings.Location = new System.Drawing.Point(3, 104);
            pnlFullImageBackupSettings.Name = "pnlFullImageBackupSettings";
            pnlFullImageBackupSettings.Size = new System.Drawing.Size(801, 34);
            pnlFullImageBackupSettings.TabIndex = 0;
            // 
            // lblFIBLocation
            // 
            lblFIBLocation.AutoSize = true;
            lblFIBLocation.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblFIBLocation.ForeColor = System.Drawing.Color.Black;
            lblFIBLocation.Location = new System.Drawing.Point(412, 6);
            lblFIBLocation.Name = "lblFIBLocation";
            lblFIBLocation.Size = new System.Drawing.Size(146, 18);
            lblFIBLocation.TabIndex = 114;
            lblFIBLocation.Text = "Image Backup Folder : ";
            // 
            // btnFIBLocation
            // 
            btnFIBLocation.BackColor = System.Drawing.Color.Transparent;
            btnFIBLocation.FlatAppearance.BorderSize = 2;
            btnFIBLocation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnFIBLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnFIBLocation.ForeColor = System.Drawing.Color.White;
            btnFIBLocation.Location = new System.Drawing.Point(563, -1);
            btnFIBLocation.Margin = new System.Windows.Forms.Padding(4);
            btnFIBLocation.Name = "btnFIBLocation";
            btnFIBLocation.Size = new System.Drawing.Size(36, 32);
            btnFIBLocation.TabIndex = 2;
            btnFIBLocation.Text = "...";
            btnFIBLocation.UseVisualStyleBackColor = false;
            btnFIBLocation.Visible = false;
            btnFIBLocation.Click += new System.EventHandler(btnImageBackupLocation_Click);
            btnFIBLocation.MouseEnter += new System.EventHandler(btnImageBackupLocation_MouseEnter);
            btnFIBLocation.MouseLeave += new System.EventHandler(btnImageBackupLocation_MouseLeave);
            // 
            // chkVolumelockonbackup
            // 
            chkVolumelockonbackup.AutoSize = true;
            chkVolumelockonbackup.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkVolumelockonbackup.Location = new System.Drawing.Point(169, 6);
            chkVolumelockonbackup.Name = "chkVolumelockonbackup";
            chkVolumelockonbackup.Size = new System.Drawing.Size(169, 22);
            chkVolumelockonbackup.TabIndex = 1;
            chkVolumelockonbackup.Text = "Volume lock on backup";
            chkVolumelockonbackup.UseVisualStyleBackColor = true;
            chkVolumelockonbackup.CheckedChanged += new System.EventHandler(chkVolumelockonbackup_CheckedChanged);
            // 
            // chkSkipFreeSpace
            // 
            chkSkipFreeSpace.AutoSize = true;
            chkSkipFreeSpace.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkSkipFreeSpace.Location = new System.Drawing.Point(3, 6);
            chkSkipFreeSpace.Name = "chkSkipFreeSpace";
            chkSkipFreeSpace.Size = new System.Drawing.Size(120, 22);
            chkSkipFreeSpace.TabIndex = 0;
            chkSkipFreeSpace.Text = "Skip free space";
            chkSkipFreeSpace.UseVisualStyleBackColor = true;
            chkSkipFreeSpace.CheckedChanged += new System.EventHandler(chkSkipFreeSpace_CheckedChanged);
            // 
            // rbDifferential
            // 
            rbDifferential.AutoSize = true;
            rbDifferential.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbDifferential.ForeColor = System.Drawing.Color.Black;
            rbDifferential.Location = new System.Drawing.Point(172, 8);
            rbDifferential.Name = "rbDifferential";
            rbDifferential.Size = new System.Drawing.Size(96, 22);
            rbDifferential.TabIndex = 1;
            rbDifferential.Text = "Differential";
            rbDifferential.UseVisualStyleBackColor = true;
            rbDifferential.CheckedChanged += new System.EventHandler(rbDifferential_CheckedChanged);
            rbDifferential.Click += new System.EventHandler(rbDifferential_Click);
            rbDifferential.MouseHover += new System.EventHandler(rbDifferential_MouseHover);
            // 
            // pnlDrateRelOption
            // 
            pnlDrateRelOption.BackColor = System.Drawing.Color.Transparent;
            pnlDrateRelOption.Controls.Add(lblRollFwdThreshold);
            pnlDrateRelOption.Controls.Add(txtTempPatch);
            pnlDrateRelOption.Controls.Add(txtRollFwd);
            pnlDrateRelOption.Controls.Add(txtRollFwdThreshold);
            pnlDrateRelOption.Controls.Add(rbThresholdSize);
            pnlDrateRelOption.Controls.Add(rbRollFwdThreshold);
            pnlDrateRelOption.Controls.Add(cmbThresholdSize);
            pnlDrateRelOption.ForeColor = System.Drawing.Color.Transparent;
            pnlDrateRelOption.Location = new System.Drawing.Point(3, 69);
            pnlDrateRelOption.Name = "pnlDrateRelOption";
            pnlDrateRelOption.Size = new System.Drawing.Size(802, 31);
            pnlDrateRelOption.TabIndex = 108;
            // 
            // lblRollFwdThreshold
            // 
            lblRollFwdThreshold.AutoSize = true;
            lblRollFwdThreshold.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblRollFwdThreshold.ForeColor = System.Drawing.Color.Black;
            lblRollFwdThreshold.Location = new System.Drawing.Point(0, 7);
            lblRollFwdThreshold.Name = "lblRollFwdThreshold";
            lblRollFwdThreshold.Size = new System.Drawing.Size(163, 18);
            lblRollFwdThreshold.TabIndex = 113;
            lblRollFwdThreshold.Text = "Roll-Forward Threshold : ";
            // 
            // txtTempPatch
            // 
            txtTempPatch.Enabled = false;
            txtTempPatch.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtTempPatch.Location = new System.Drawing.Point(748, 5);
            txtTempPatch.Name = "txtTempPatch";
            txtTempPatch.Size = new System.Drawing.Size(50, 22);
            txtTempPatch.TabIndex = 112;
            txtTempPatch.Visible = false;
            // 
            // txtRollFwd
            // 
            txtRollFwd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            txtRollFwd.Location = new System.Drawing.Point(267, 4);
            txtRollFwd.Name = "txtRollFwd";
            txtRollFwd.ReadOnly = true;
            txtRollFwd.Size = new System.Drawing.Size(69, 22);
            txtRollFwd.TabIndex = 110;
            txtRollFwd.Click += new System.EventHandler(txtRollFwd_Click);
            // 
            // txtRollFwdThreshold
            // 
            txtRollFwdThreshold.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            txtRollFwdThreshold.Location = new System.Drawing.Point(267, 4);
            txtRollFwdThreshold.Maximum = new decimal(new int[] { 365, 0, 0, 0 });
            txtRollFwdThreshold.Name = "txtRollFwdThreshold";
            txtRollFwdThreshold.Size = new System.Drawing.Size(87, 22);
            txtRollFwdThreshold.TabIndex = 111;
            txtRollFwdThreshold.ValueChanged += new System.EventHandler(txtRollFwdThreshold_ValueChanged);
            txtRollFwdThreshold.Click += new System.EventHandler(txtRollFwdThreshold_Click);
            // 
            // rbThresholdSize
            // 
            rbThresholdSize.AutoSize = true;
            rbThresholdSize.BackColor = System.Drawing.Color.White;
            rbThresholdSize.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbThresholdSize.ForeColor = System.Drawing.Color.Black;
            rbThresholdSize.Location = new System.Drawing.Point(412, 5);
            rbThresholdSize.Name = "rbThresholdSize";
            rbThresholdSize.Size = new System.Drawing.Size(120, 22);
            rbThresholdSize.TabIndex = 109;
            rbThresholdSize.Text = "Percentage (%)";
            rbThresholdSize.UseVisualStyleBackColor = false;
            rbThresholdSize.CheckedChanged += new System.EventHandler(rbThresholdSize_CheckedChanged);
            // 
            // rbRollFwdThreshold
            // 
            rbRollFwdThreshold.AutoSize = true;
            rbRollFwdThreshold.BackColor = System.Drawing.Color.White;
            rbRollFwdThreshold.Checked = true;
            rbRollFwdThreshold.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbRollFwdThreshold.ForeColor = System.Drawing.Color.Black;
            rbRollFwdThreshold.Location = new System.Drawing.Point(218, 5);
            rbRollFwdThreshold.Name = "rbRollFwdThreshold";
            rbRollFwdThreshold.Size = new System.Drawing.Size(33, 22);
            rbRollFwdThreshold.TabIndex = 108;
            rbRollFwdThreshold.TabStop = true;
            rbRollFwdThreshold.Text = "#";
            rbRollFwdThreshold.UseVisualStyleBackColor = false;
            rbRollFwdThreshold.CheckedChanged += new System.EventHandler(rbRollFwdThreshold_CheckedChanged);
            // 
            // cmbThresholdSize
            // 
            cmbThresholdSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbThresholdSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            cmbThresholdSize.FormattingEnabled = true;
            cmbThresholdSize.Items.AddRange(new object[] { "25", "50", "75", "100" });
            cmbThresholdSize.Location = new System.Drawing.Point(535, 4);
            cmbThresholdSize.Name = "cmbThresholdSize";
            cmbThresholdSize.Size = new System.Drawing.Size(56, 24);
            cmbThresholdSize.TabIndex = 2;
            cmbThresholdSize.Click += new System.EventHandler(cmbThresholdSize_Click);
            cmbThresholdSize.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbThresholdSize_KeyDown);
            cmbThresholdSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbThresholdSize_KeyPress);
            // 
            // rbIncremental
            // 
            rbIncremental.AutoSize = true;
            rbIncremental.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbIncremental.ForeColor = System.Drawing.Color.Black;
            rbIncremental.Location = new System.Drawing.Point(6, 8);
            rbIncremental.Name = "rbIncremental";
            rbIncremental.Size = new System.Drawing.Size(101, 22);
            rbIncremental.TabIndex = 0;
            rbIncremental.Text = "Incremental";
            rbIncremental.UseVisualStyleBackColor = true;
            rbIncremental.CheckedChanged += new System.EventHandler(rbIncremental_CheckedChanged);
            rbIncremental.Click += new System.EventHandler(rbIncremental_Click);
            // 
            // pnlChunk
            // 
            pnlChunk.BackColor = System.Drawing.Color.Transparent;
            pnlChunk.Controls.Add(lblChunkTo);
            pnlChunk.Controls.Add(txtChkSize);
            pnlChunk.Controls.Add(lblChunkSize);
            pnlChunk.Controls.Add(txtChunkThreshold);
            pnlChunk.Controls.Add(cbSplit);
            pnlChunk.Controls.Add(lblChunkThresholdSize);
            pnlChunk.ForeColor = System.Drawing.Color.Transparent;
            pnlChunk.Location = new System.Drawing.Point(2, 34);
            pnlChunk.Name = "pnlChunk";
            pnlChunk.Size = new System.Drawing.Size(801, 29);
            pnlChunk.TabIndex = 0;
            // 
            // lblChunkTo
            // 
            lblChunkTo.AutoSize = true;
            lblChunkTo.BackColor = System.Drawing.Color.Transparent;
            lblChunkTo.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblChunkTo.ForeColor = System.Drawing.SystemColors.ControlText;
            lblChunkTo.Location = new System.Drawing.Point(376, 6);
            lblChunkTo.Name = "lblChunkTo";
            lblChunkTo.Size = new System.Drawing.Size(21, 18);
            lblChunkTo.TabIndex = 111;
            lblChunkTo.Text = "to";
            // 
            // txtChkSize
            // 
            txtChkSize.Enabled = false;
            txtChkSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtChkSize.Location = new System.Drawing.Point(536, 0);
            txtChkSize.Multiline = true;
            txtChkSize.Name = "txtChkSize";
            txtChkSize.Size = new System.Drawing.Size(50, 25);
            txtChkSize.TabIndex = 108;
            txtChkSize.WordWrap = false;
            txtChkSize.TextChanged += new System.EventHandler(txtChkSize_TextChanged);
            txtChkSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(txtChkSize_KeyPress);
            // 
            // lblChunkSize
            // 
            lblChunkSize.AutoSize = true;
            lblChunkSize.BackColor = System.Drawing.Color.Transparent;
            lblChunkSize.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblChunkSize.ForeColor = System.Drawing.SystemColors.ControlText;
            lblChunkSize.Location = new System.Drawing.Point(413, 6);
            lblChunkSize.Name = "lblChunkSize";
            lblChunkSize.Size = new System.Drawing.Size(89, 18);
            lblChunkSize.TabIndex = 110;
            lblChunkSize.Text = "FileSize (MB)";
            // 
            // txtChunkThreshold
            // 
            txtChunkThreshold.Enabled = false;
            txtChunkThreshold.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtChunkThreshold.Location = new System.Drawing.Point(305, 0);
            txtChunkThreshold.Multiline = true;
            txtChunkThreshold.Name = "txtChunkThreshold";
            txtChunkThreshold.Size = new System.Drawing.Size(50, 25);
            txtChunkThreshold.TabIndex = 1;
            txtChunkThreshold.TextChanged += new System.EventHandler(txtChunkThreshold_TextChanged);
            txtChunkThreshold.KeyPress += new System.Windows.Forms.KeyPressEventHandler(txtChunkThreshold_KeyPress);
            // 
            // cbSplit
            // 
            cbSplit.AutoSize = true;
            cbSplit.BackColor = System.Drawing.Color.White;
            cbSplit.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cbSplit.ForeColor = System.Drawing.Color.Black;
            cbSplit.Location = new System.Drawing.Point(4, 5);
            cbSplit.Name = "cbSplit";
            cbSplit.Size = new System.Drawing.Size(123, 22);
            cbSplit.TabIndex = 0;
            cbSplit.Text = "Split Large Files";
            cbSplit.UseVisualStyleBackColor = false;
            cbSplit.CheckedChanged += new System.EventHandler(cbSplitLargeFiles_CheckedChanged);
            cbSplit.Click += new System.EventHandler(cbSplit_Click);
            // 
            // lblChunkThresholdSize
            // 
            lblChunkThresholdSize.AutoSize = true;
            lblChunkThresholdSize.BackColor = System.Drawing.Color.Transparent;
            lblChunkThresholdSize.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblChunkThresholdSize.ForeColor = System.Drawing.SystemColors.ControlText;
            lblChunkThresholdSize.Location = new System.Drawing.Point(167, 7);
            lblChunkThresholdSize.Name = "lblChunkThresholdSize";
            lblChunkThresholdSize.Size = new System.Drawing.Size(132, 18);
            lblChunkThresholdSize.TabIndex = 107;
            lblChunkThresholdSize.Text = "FileSize Above (MB)";
            // 
            // rbDrateRel
            // 
            rbDrateRel.AutoSize = true;
            rbDrateRel.Checked = true;
            rbDrateRel.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbDrateRel.ForeColor = System.Drawing.Color.Black;
            rbDrateRel.Location = new System.Drawing.Point(414, 8);
            rbDrateRel.Name = "rbDrateRel";
            rbDrateRel.Size = new System.Drawing.Size(87, 22);
            rbDrateRel.TabIndex = 3;
            rbDrateRel.TabStop = true;
            rbDrateRel.Text = "DrateRel";
            rbDrateRel.UseVisualStyleBackColor = true;
            rbDrateRel.CheckedChanged += new System.EventHandler(rbDrateRel_CheckedChanged);
            rbDrateRel.MouseHover += new System.EventHandler(rbDrateRel_MouseHover);
            // 
            // rbFull
            // 
            rbFull.AutoSize = true;
            rbFull.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            rbFull.ForeColor = System.Drawing.Color.Black;
            rbFull.Location = new System.Drawing.Point(309, 8);
            rbFull.Name = "rbFull";
            rbFull.Size = new System.Drawing.Size(49, 22);
            rbFull.TabIndex = 2;
            rbFull.Text = "Full";
            rbFull.UseVisualStyleBackColor = true;
            rbFull.CheckedChanged += new System.EventHandler(rbFull_CheckedChanged);
            rbFull.Click += new System.EventHandler(rbFull_Click);
            // 
            // btnCancel
            // 
            btnCancel.AutoSize = true;
            btnCancel.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            btnCancel.FlatAppearance.BorderSize = 2;
            btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCancel.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnCancel.ForeColor = System.Drawing.Color.White;
            btnCancel.Location = new System.Drawing.Point(751, 14);
            btnCancel.Margin = new System.Windows.Forms.Padding(4);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(81, 33);
            btnCancel.TabIndex = 157;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            btnCancel.MouseEnter += new System.EventHandler(btnCancel_MouseEnter);
            btnCancel.MouseLeave += new System.EventHandler(btnCancel_MouseLeave);
            // 
            // btnApply
            // 
            btnApply.AutoSize = true;
            btnApply.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            btnApply.FlatAppearance.BorderSize = 2;
            btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnApply.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            btnApply.ForeColor = System.Drawing.Color.White;
            btnApply.Location = new System.Drawing.Point(667, 14);
            btnApply.Margin = new System.Windows.Forms.Padding(4);
            btnApply.Name = "btnApply";
            btnApply.Size = new System.Drawing.Size(76, 33);
            btnApply.TabIndex = 156;
            btnApply.Text = "Apply";
            btnApply.UseVisualStyleBackColor = false;
            btnApply.Click += new System.EventHandler(btnApply_Click);
            btnApply.MouseEnter += new System.EventHandler(btnApply_MouseEnter);
            btnApply.MouseLeave += new System.EventHandler(btnApply_MouseLeave);
            // 
            // cmbBackupSet
            // 
            cmbBackupSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbBackupSet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            cmbBackupSet.Font = new System.Drawing.Font("Calibri", 14F, System.Drawing.FontStyle.Bold);
            cmbBackupSet.FormattingEnabled = true;
            cmbBackupSet.Items.AddRange(new object[] { "test", "test 1" });
            cmbBackupSet.Location = new System.Drawing.Point(144, 13);
            cmbBackupSet.Name = "cmbBackupSet";
            cmbBackupSet.Size = new System.Drawing.Size(272, 31);
            cmbBackupSet.TabIndex = 153;
            cmbBackupSet.SelectedIndexChanged += new System.EventHandler(cmbBackupSet_SelectedIndexChanged);
            cmbBackupSet.KeyDown += new System.Windows.Forms.KeyEventHandler(cmbBackupSet_KeyDown);
            cmbBackupSet.KeyPress += new System.Windows.Forms.KeyPressEventHandler(cmbBackupSet_KeyPress);
            // 
            // lblBackupSet
            // 
            lblBackupSet.AutoSize = true;
            lblBackupSet.BackColor = System.Drawing.Color.Transparent;
            lblBackupSet.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblBackupSet.ForeColor = System.Drawing.Color.Navy;
            lblBackupSet.Location = new System.Drawing.Point(17, 11);
            lblBackupSet.Name = "lblBackupSet";
            lblBackupSet.Size = new System.Drawing.Size(122, 29);
            lblBackupSet.TabIndex = 155;
            lblBackupSet.Text = "Backup Set";
            // 
            // ecpBackupLocations
            // 
            ecpBackupLocations.BackColor = System.Drawing.Color.Transparent;
            ecpBackupLocations.ButtonSize = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.None;
            ecpBackupLocations.ButtonStyle = rClient.ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonStyle.Circle;
            ecpBackupLocations.Controls.Add(pnlBackupLocations);
            ecpBackupLocations.ExpandedHeight = 245;
            ecpBackupLocations.IsExpanded = true;
            ecpBackupLocations.Location = new System.Drawing.Point(12, 50);
            ecpBackupLocations.Name = "ecpBackupLocations";
            ecpBackupLocations.Size = new System.Drawing.Size(820, 121);
            ecpBackupLocations.TabIndex = 0;
            ecpBackupLocations.Text = "Backup Locations";
            ecpBackupLocations.UseAnimation = true;
            ecpBackupLocations.Paint += new System.Windows.Forms.PaintEventHandler(ecpBackupLocations_Paint);
            // 
            // pnlBackupLocations
            // 
            pnlBackupLocations.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            pnlBackupLocations.Controls.Add(rjButton1);
            pnlBackupLocations.Controls.Add(cmbServer);
            pnlBackupLocations.Controls.Add(lblCloud);
            pnlBackupLocations.Controls.Add(chkServer);
            pnlBackupLocations.Controls.Add(chkAmazonS3);
            pnlBackupLocations.Controls.Add(lblOnSite);
            pnlBackupLocations.Controls.Add(chkLocal);
            pnlBackupLocations.Controls.Add(chkDropbox);
            pnlBackupLocations.Controls.Add(lblOffsite);
            pnlBackupLocations.Controls.Add(chkWasabi);
            pnlBackupLocations.Controls.Add(chkC2D);
            pnlBackupLocations.Controls.Add(chkMapDrive);
            pnlBackupLocations.Controls.Add(chkGoogleDrive);
            pnlBackupLocations.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            pnlBackupLocations.ForeColor = System.Drawing.Color.FromArgb(70, 130, 180);
            pnlBackupLocations.Location = new System.Drawing.Point(5, 40);
            pnlBackupLocations.Name = "pnlBackupLocations";
            pnlBackupLocations.Size = new System.Drawing.Size(808, 81);
            pnlBackupLocations.TabIndex = 155;
            // 
            // rjButton1
            // 
            rjButton1.BackColor = System.Drawing.Color.FromArgb(1, 116, 199);
            rjButton1.BackgroundColor = System.Drawing.Color.FromArgb(1, 116, 199);
            rjButton1.BorderColor = System.Drawing.Color.PaleVioletRed;
            rjButton1.BorderRadius = 14;
            rjButton1.BorderSize = 0;
            rjButton1.FlatAppearance.BorderSize = 0;
            rjButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            rjButton1.ForeColor = System.Drawing.Color.White;
            rjButton1.Location = new System.Drawing.Point(635, 25);
            rjButton1.Name = "rjButton1";
            rjButton1.Size = new System.Drawing.Size(48, 24);
            rjButton1.TabIndex = 136;
            rjButton1.Text = "rjButton1";
            rjButton1.TextColor = System.Drawing.Color.White;
            rjButton1.UseVisualStyleBackColor = false;
            rjButton1.Visible = false;
            // 
            // cmbServer
            // 
            cmbServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbServer.FormattingEnabled = true;
            cmbServer.Location = new System.Drawing.Point(757, 43);
            cmbServer.Name = "cmbServer";
            cmbServer.Size = new System.Drawing.Size(47, 21);
            cmbServer.TabIndex = 135;
            cmbServer.Visible = false;
            // 
            // lblCloud
            // 
            lblCloud.AutoSize = true;
            lblCloud.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblCloud.ForeColor = System.Drawing.Color.Black;
            lblCloud.Location = new System.Drawing.Point(2, 59);
            lblCloud.Name = "lblCloud";
            lblCloud.Size = new System.Drawing.Size(54, 18);
            lblCloud.TabIndex = 11;
            lblCloud.Text = "Cloud : ";
            // 
            // chkServer
            // 
            chkServer.AutoSize = true;
            chkServer.Checked = true;
            chkServer.CheckState = System.Windows.Forms.CheckState.Checked;
            chkServer.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkServer.ForeColor = System.Drawing.Color.Black;
            chkServer.Location = new System.Drawing.Point(81, 5);
            chkServer.Name = "chkServer";
            chkServer.Size = new System.Drawing.Size(67, 22);
            chkServer.TabIndex = 0;
            chkServer.Text = "Server";
            chkServer.UseVisualStyleBackColor = true;
            chkServer.CheckedChanged += new System.EventHandler(chkServer_CheckedChanged);
            chkServer.Click += new System.EventHandler(chkServer_Click);
            // 
            // chkAmazonS3
            // 
            chkAmazonS3.AutoSize = true;
            chkAmazonS3.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkAmazonS3.ForeColor = System.Drawing.Color.Black;
            chkAmazonS3.Location = new System.Drawing.Point(81, 58);
            chkAmazonS3.Name = "chkAmazonS3";
            chkAmazonS3.Size = new System.Drawing.Size(94, 22);
            chkAmazonS3.TabIndex = 4;
            chkAmazonS3.Text = "Amazon S3";
            chkAmazonS3.UseVisualStyleBackColor = true;
            chkAmazonS3.CheckedChanged += new System.EventHandler(chkAmazonS3_CheckedChanged);
            // 
            // lblOnSite
            // 
            lblOnSite.AutoSize = true;
            lblOnSite.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblOnSite.ForeColor = System.Drawing.Color.Black;
            lblOnSite.Location = new System.Drawing.Point(2, 32);
            lblOnSite.Name = "lblOnSite";
            lblOnSite.Size = new System.Drawing.Size(60, 18);
            lblOnSite.TabIndex = 10;
            lblOnSite.Text = "OnSite : ";
            // 
            // chkLocal
            // 
            chkLocal.AutoSize = true;
            chkLocal.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkLocal.ForeColor = System.Drawing.Color.Black;
            chkLocal.Location = new System.Drawing.Point(81, 31);
            chkLocal.Name = "chkLocal";
            chkLocal.Size = new System.Drawing.Size(58, 22);
            chkLocal.TabIndex = 2;
            chkLocal.Text = "Local";
            chkLocal.UseVisualStyleBackColor = true;
            chkLocal.CheckedChanged += new System.EventHandler(chkLocal_CheckedChanged);
            chkLocal.Click += new System.EventHandler(chkLocal_Click);
            // 
            // chkDropbox
            // 
            chkDropbox.AutoSize = true;
            chkDropbox.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkDropbox.ForeColor = System.Drawing.Color.Black;
            chkDropbox.Location = new System.Drawing.Point(263, 58);
            chkDropbox.Name = "chkDropbox";
            chkDropbox.Size = new System.Drawing.Size(80, 22);
            chkDropbox.TabIndex = 5;
            chkDropbox.Text = "Dropbox";
            chkDropbox.UseVisualStyleBackColor = true;
            chkDropbox.CheckedChanged += new System.EventHandler(chkDropbox_CheckedChanged);
            // 
            // lblOffsite
            // 
            lblOffsite.AutoSize = true;
            lblOffsite.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblOffsite.ForeColor = System.Drawing.Color.Black;
            lblOffsite.Location = new System.Drawing.Point(2, 6);
            lblOffsite.Name = "lblOffsite";
            lblOffsite.Size = new System.Drawing.Size(60, 18);
            lblOffsite.TabIndex = 9;
            lblOffsite.Text = "Offsite : ";
            // 
            // chkWasabi
            // 
            chkWasabi.AutoSize = true;
            chkWasabi.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkWasabi.ForeColor = System.Drawing.Color.Black;
            chkWasabi.Location = new System.Drawing.Point(635, 58);
            chkWasabi.Name = "chkWasabi";
            chkWasabi.Size = new System.Drawing.Size(71, 22);
            chkWasabi.TabIndex = 6;
            chkWasabi.Text = "Wasabi";
            chkWasabi.UseVisualStyleBackColor = true;
            chkWasabi.CheckedChanged += new System.EventHandler(chkWasabi_CheckedChanged);
            // 
            // chkC2D
            // 
            chkC2D.AutoSize = true;
            chkC2D.Checked = true;
            chkC2D.CheckState = System.Windows.Forms.CheckState.Checked;
            chkC2D.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkC2D.ForeColor = System.Drawing.Color.Black;
            chkC2D.Location = new System.Drawing.Point(263, 31);
            chkC2D.Name = "chkC2D";
            chkC2D.Size = new System.Drawing.Size(103, 22);
            chkC2D.TabIndex = 3;
            chkC2D.Text = "Copy to Disk";
            chkC2D.UseVisualStyleBackColor = true;
            chkC2D.CheckedChanged += new System.EventHandler(chkC2D_CheckedChanged);
            chkC2D.Click += new System.EventHandler(chkC2D_Click);
            // 
            // chkMapDrive
            // 
            chkMapDrive.AutoSize = true;
            chkMapDrive.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkMapDrive.ForeColor = System.Drawing.Color.Black;
            chkMapDrive.Location = new System.Drawing.Point(429, 31);
            chkMapDrive.Name = "chkMapDrive";
            chkMapDrive.Size = new System.Drawing.Size(90, 22);
            chkMapDrive.TabIndex = 8;
            chkMapDrive.Text = "Map Drive";
            chkMapDrive.UseVisualStyleBackColor = true;
            chkMapDrive.CheckedChanged += new System.EventHandler(chkMapDrive_CheckedChanged);
            // 
            // chkGoogleDrive
            // 
            chkGoogleDrive.AutoSize = true;
            chkGoogleDrive.Checked = true;
            chkGoogleDrive.CheckState = System.Windows.Forms.CheckState.Checked;
            chkGoogleDrive.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            chkGoogleDrive.ForeColor = System.Drawing.Color.Black;
            chkGoogleDrive.Location = new System.Drawing.Point(429, 58);
            chkGoogleDrive.Name = "chkGoogleDrive";
            chkGoogleDrive.Size = new System.Drawing.Size(107, 22);
            chkGoogleDrive.TabIndex = 7;
            chkGoogleDrive.Text = "Google Drive";
            chkGoogleDrive.UseVisualStyleBackColor = true;
            chkGoogleDrive.CheckedChanged += new System.EventHandler(chkGoogleDrive_CheckedChanged);
            // 
            // shapeContainer1
            // 
            shapeContainer1.Location = new System.Drawing.Point(0, 0);
            shapeContainer1.Margin = new System.Windows.Forms.Padding(0);
            shapeContainer1.Name = "shapeContainer1";
            shapeContainer1.Size = new System.Drawing.Size(547, 660);
            shapeContainer1.TabIndex = 120;
            shapeContainer1.TabStop = false;
            // 
            // frmBackupSchedule
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.FromArgb(1, 116, 199);
            ClientSize = new System.Drawing.Size(850, 728);
            Controls.Add(pnlMain);
            Controls.Add(pnltopPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Name = "frmBackupSchedule";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "frmBackupSchedule";
            Activated += new System.EventHandler(frmBackupSchedule_Activated);
            FormClosed += new System.Windows.Forms.FormClosedEventHandler(frmBackupSchedule_FormClosed);
            Load += new System.EventHandler(frmBackupSchedule_Load);
            pnltopPanel.ResumeLayout(false);
            pnltopPanel.PerformLayout();
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            ecpPurgeRetention.ResumeLayout(false);
            ecpPurgeRetention.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(txtSesionQuota)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(txtSesionQuotaNuberofBackupsetstokeepOnline)).EndInit();
            ecpSettings.ResumeLayout(false);
            ecpSettings.PerformLayout();
            pnlProperties.ResumeLayout(false);
            pnlProperties.PerformLayout();
            pnlScheduleOptions.ResumeLayout(false);
            pnlScheduleOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pBoxSettings)).EndInit();
            ecpSchedule.ResumeLayout(false);
            ecpSchedule.PerformLayout();
            pnlBackupPeriod.ResumeLayout(false);
            pnlBackupPeriod.PerformLayout();
            pnlLogonAccount.ResumeLayout(false);
            pnlLogonAccount.PerformLayout();
            pnlLogoffShutdown.ResumeLayout(false);
            pnlLogoffShutdown.PerformLayout();
            ecpBackupType.ResumeLayout(false);
            ecpBackupType.PerformLayout();
            pnlBackuptype.ResumeLayout(false);
            pnlBackuptype.PerformLayout();
            pnlFullImageBackupSettings.ResumeLayout(false);
            pnlFullImageBackupSettings.PerformLayout();
            pnlDrateRelOption.ResumeLayout(false);
            pnlDrateRelOption.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(txtRollFwdThreshold)).EndInit();
            pnlChunk.ResumeLayout(false);
            pnlChunk.PerformLayout();
            ecpBackupLocations.ResumeLayout(false);
            ecpBackupLocations.PerformLayout();
            pnlBackupLocations.ResumeLayout(false);
            pnlBackupLocations.PerformLayout();
            ResumeLayout(false);
        }
    }
}
