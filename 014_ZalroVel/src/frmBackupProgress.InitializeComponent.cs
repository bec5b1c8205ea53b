/*
 * Builds the backup progress window's controls, layout and event wiring, and releases its
 * components on disposal; the timers are created inside the components container, so disposing
 * that container is what releases them.
 */
namespace ZalroVel
{
    partial class frmBackupProgress
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is null until InitializeComponent has run, and is only touched on an
            // explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs on every path, including when components is null.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmBackupProgress));
            this.lblFileSelected = new System.Windows.Forms.Label();
            this.lblFilePrepared = new System.Windows.Forms.Label();
            this.lblFileTransferred = new System.Windows.Forms.Label();
            this.lblBytesPrepared = new System.Windows.Forms.Label();
            this.lblBytesSelected = new System.Windows.Forms.Label();
            this.lblBytesTransferred = new System.Windows.Forms.Label();
            this.lblLine1 = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblProgress = new System.Windows.Forms.Label();
            this.pnlProgress = new System.Windows.Forms.Panel();
            this.pgBarTransferred = new System.Windows.Forms.ProgressBar();
            this.pgBarPrepared = new System.Windows.Forms.ProgressBar();
            this.pgBarScanning = new System.Windows.Forms.ProgressBar();
            this.lblFileTransferredPerct = new System.Windows.Forms.Label();
            this.lblFilePreparedPerct = new System.Windows.Forms.Label();
            this.lblFileSelectedPerct = new System.Windows.Forms.Label();
            this.lblLine3 = new System.Windows.Forms.Label();
            this.chkCloseBackupFinish = new System.Windows.Forms.CheckBox();
            this.lnkViewLogs = new System.Windows.Forms.LinkLabel();
            this.tmr_Progress = new System.Windows.Forms.Timer(this.components);
            this.tmrStartScan = new System.Windows.Forms.Timer(this.components);
            this.tmrPrep = new System.Windows.Forms.Timer(this.components);
            this.tmrTransfer = new System.Windows.Forms.Timer(this.components);
            this.tmrSynch = new System.Windows.Forms.Timer(this.components);
            this.tmrExeExists = new System.Windows.Forms.Timer(this.components);
            this.tmrCheckTempDirectory = new System.Windows.Forms.Timer(this.components);
            this.pnlMain = new System.Windows.Forms.Panel();
            this.PlainAndSimpleStyleToggleSwitch = new JCS.ToggleSwitch();
            this.lbltemp2 = new System.Windows.Forms.Label();
            this.lbltemptext = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlresourcemonitor = new System.Windows.Forms.Panel();
            this.toogleswitchmem = new JCS.ToggleSwitch();
            this.lbltemppercent2 = new System.Windows.Forms.Label();
            this.lbltemppercent = new System.Windows.Forms.Label();
            this.btnememoryset = new System.Windows.Forms.Button();
            this.btnCPUSet = new System.Windows.Forms.Button();
            this.pboverallproductcpu = new System.Windows.Forms.ProgressBar();
            this.tblpnlmemorylst = new System.Windows.Forms.TableLayoutPanel();
            this.lblMem3 = new System.Windows.Forms.Label();
            this.lblCpu3 = new System.Windows.Forms.Label();
            this.lblMem1 = new System.Windows.Forms.Label();
            this.lblCpu2 = new System.Windows.Forms.Label();
            this.lblprocHeader = new System.Windows.Forms.Label();
            this.lblCpuheader = new System.Windows.Forms.Label();
            this.lblmemoryheader = new System.Windows.Forms.Label();
            this.lblMem2 = new System.Windows.Forms.Label();
            this.lblCpu1 = new System.Windows.Forms.Label();
            this.lblProc1 = new System.Windows.Forms.Label();
            this.lblProc2 = new System.Windows.Forms.Label();
            this.lblProc3 = new System.Windows.Forms.Label();
            this.lblpercentmemory = new System.Windows.Forms.Label();
            this.lblproductMem = new System.Windows.Forms.Label();
            this.lblproductCpu = new System.Windows.Forms.Label();
            this.lblproductmemorypercent = new System.Windows.Forms.Label();
            this.pbproductmemory = new System.Windows.Forms.ProgressBar();
            this.lblproductcpupercent = new System.Windows.Forms.Label();
            this.lblPercentCpu = new System.Windows.Forms.Label();
            this.lbloverallmem = new System.Windows.Forms.Label();
            this.lbloverallcpu = new System.Windows.Forms.Label();
            this.lbloverallmemorypercent = new System.Windows.Forms.Label();
            this.pboverallmemory = new System.Windows.Forms.ProgressBar();
            this.lbloverallcpupercent = new System.Windows.Forms.Label();
            this.pboverallcpu = new System.Windows.Forms.ProgressBar();
            this.lblmemmoryusage = new System.Windows.Forms.Label();
            this.lblcpuusage = new System.Windows.Forms.Label();
            this.lblcputres = new System.Windows.Forms.Label();
            this.togggleswitchcpu = new JCS.ToggleSwitch();
            this.lblMemtres = new System.Windows.Forms.Label();
            this.SliderCpu = new ColorSlider.ColorSlider();
            this.Slidermemory = new ColorSlider.ColorSlider();
            this.lblProgressVal1 = new TransparentLabel();
            this.newProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblTransferred = new System.Windows.Forms.Label();
            this.lblPrepared = new System.Windows.Forms.Label();
            this.lblSelected = new System.Windows.Forms.Label();
            this.cpTransfer = new CircularProgressBar();
            this.cpPrepare = new CircularProgressBar();
            this.cpScan = new CircularProgressBar();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnPause = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblFinalProgress = new System.Windows.Forms.Label();
            this.lblProgressVal = new TransparentLabel();
            this.lblClose = new System.Windows.Forms.Label();
            this.lblPause = new System.Windows.Forms.Label();
            this.pnltopPanel = new System.Windows.Forms.Panel();
            this.lbtnMinimize = new System.Windows.Forms.LinkLabel();
            this.lbtnClose = new System.Windows.Forms.LinkLabel();
            this.lblBackupSet = new System.Windows.Forms.Label();
            this.lblBackupSetName = new System.Windows.Forms.Label();
            this.StatuslblTime = new System.Windows.Forms.Label();
            this.StatuslblBackup = new System.Windows.Forms.Label();
            this.newProgressBar = new NewProgressBar();
            this.lblresmon = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.tmrScan = new System.Windows.Forms.Timer(this.components);
            this.pnlOneDrive = new System.Windows.Forms.Panel();
            this.cbUseProxy = new System.Windows.Forms.CheckBox();
            this.txtAccessTokenValidTill = new System.Windows.Forms.TextBox();
            this.txtAccessToken = new System.Windows.Forms.TextBox();
            this.txtCurrentUrl = new System.Windows.Forms.TextBox();
            this.txtRefreshToken = new System.Windows.Forms.TextBox();
            this.txtAuthorizationCode = new System.Windows.Forms.TextBox();
            this.wbBrowser = new System.Windows.Forms.WebBrowser();
            this.pnlProgress.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlresourcemonitor.SuspendLayout();
            this.tblpnlmemorylst.SuspendLayout();
            this.pnltopPanel.SuspendLayout();
            this.pnlOneDrive.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblFileSelected
            // 
            this.lblFileSelected.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblFileSelected.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(102)))), ((int)(((byte)(0)))));
            this.lblFileSelected.Location = new System.Drawing.Point(5, 1);
            this.lblFileSelected.Name = "lblFileSelected";
            this.lblFileSelected.Size = new System.Drawing.Size(91, 23);
            this.lblFileSelected.TabIndex = 4;
            this.lblFileSelected.Text = "0";
            this.lblFileSelected.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFilePrepared
            // 
            this.lblFilePrepared.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblFilePrepared.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(102)))), ((int)(((byte)(0)))));
            this.lblFilePrepared.Location = new System.Drawing.Point(5, 24);
            this.lblFilePrepared.Name = "lblFilePrepared";
            this.lblFilePrepared.Size = new System.Drawing.Size(91, 23);
            this.lblFilePrepared.TabIndex = 5;
            this.lblFilePrepared.Text = "0";
            this.lblFilePrepared.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblFileTransferred
            // 
            this.lblFileTransferred.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblFileTransferred.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(102)))), ((int)(((byte)(0)))));
            this.lblFileTransferred.Location = new System.Drawing.Point(5, 47);
            this.lblFileTransferred.Name = "lblFileTransferred";
            this.lblFileTransferred.Size = new System.Drawing.Size(91, 23);
            this.lblFileTransferred.TabIndex = 6;
            this.lblFileTransferred.Text = "0";
            this.lblFileTransferred.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBytesPrepared
            // 
            this.lblBytesPrepared.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblBytesPrepared.Location = new System.Drawing.Point(99, 24);
            this.lblBytesPrepared.Name = "lblBytesPrepared";
            this.lblBytesPrepared.Size = new System.Drawing.Size(84, 23);
            this.lblBytesPrepared.TabIndex = 9;
            this.lblBytesPrepared.Text = "0.0 bytes";
            this.lblBytesPrepared.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBytesSelected
            // 
            this.lblBytesSelected.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblBytesSelected.Location = new System.Drawing.Point(99, 1);
            this.lblBytesSelected.Name = "lblBytesSelected";
            this.lblBytesSelected.Size = new System.Drawing.Size(84, 23);
            this.lblBytesSelected.TabIndex = 8;
            this.lblBytesSelected.Text = "0.0 bytes";
            this.lblBytesSelected.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBytesTransferred
            // 
            this.lblBytesTransferred.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblBytesTransferred.Location = new System.Drawing.Point(99, 47);
            this.lblBytesTransferred.Name = "lblBytesTransferred";
            this.lblBytesTransferred.Size = new System.Drawing.Size(84, 23);
            this.lblBytesTransferred.TabIndex = 10;
            this.lblBytesTransferred.Text = "0.0 bytes";
            this.lblBytesTransferred.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblLine1
            // 
            this.lblLine1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblLine1.Location = new System.Drawing.Point(10, 59);
            this.lblLine1.Name = "lblLine1";
            this.lblLine1.Size = new System.Drawing.Size(622, 2);
            this.lblLine1.TabIndex = 3;
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.progressBar.Location = new System.Drawing.Point(86, 67);
            this.progressBar.MarqueeAnimationSpeed = 50;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(96, 23);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabIndex = 5;
            // 
            // lblProgress
            // 
            this.lblProgress.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProgress.Location = new System.Drawing.Point(11, 268);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(619, 23);
            this.lblProgress.TabIndex = 4;
            this.lblProgress.Text = "Please wait while backup is processing...";
            this.lblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlProgress
            // 
            this.pnlProgress.BackColor = System.Drawing.SystemColors.Menu;
            this.pnlProgress.Controls.Add(this.pgBarTransferred);
            this.pnlProgress.Controls.Add(this.pgBarPrepared);
            this.pnlProgress.Controls.Add(this.pgBarScanning);
            this.pnlProgress.Controls.Add(this.lblFileTransferredPerct);
            this.pnlProgress.Controls.Add(this.lblFilePreparedPerct);
            this.pnlProgress.Controls.Add(this.lblFileSelectedPerct);
            this.pnlProgress.Controls.Add(this.lblFilePrepared);
            this.pnlProgress.Controls.Add(this.lblFileSelected);
            this.pnlProgress.Controls.Add(this.progressBar);
            this.pnlProgress.Controls.Add(this.lblFileTransferred);
            this.pnlProgress.Controls.Add(this.lblBytesPrepared);
            this.pnlProgress.Controls.Add(this.lblBytesSelected);
            this.pnlProgress.Controls.Add(this.lblBytesTransferred);
            this.pnlProgress.Location = new System.Drawing.Point(647, 64);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(299, 79);
            this.pnlProgress.TabIndex = 7;
            // 
            // pgBarTransferred
            // 
            this.pgBarTransferred.Location = new System.Drawing.Point(250, 50);
            this.pgBarTransferred.Name = "pgBarTransferred";
            this.pgBarTransferred.Size = new System.Drawing.Size(46, 17);
            this.pgBarTransferred.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pgBarTransferred.TabIndex = 17;
            // 
            // pgBarPrepared
            // 
            this.pgBarPrepared.Location = new System.Drawing.Point(250, 27);
            this.pgBarPrepared.Name = "pgBarPrepared";
            this.pgBarPrepared.Size = new System.Drawing.Size(46, 17);
            this.pgBarPrepared.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pgBarPrepared.TabIndex = 16;
            // 
            // pgBarScanning
            // 
            this.pgBarScanning.Location = new System.Drawing.Point(250, 3);
            this.pgBarScanning.Name = "pgBarScanning";
            this.pgBarScanning.Size = new System.Drawing.Size(46, 18);
            this.pgBarScanning.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pgBarScanning.TabIndex = 15;
            // 
            // lblFileTransferredPerct
            // 
            this.lblFileTransferredPerct.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblFileTransferredPerct.Location = new System.Drawing.Point(188, 47);
            this.lblFileTransferredPerct.Name = "lblFileTransferredPerct";
            this.lblFileTransferredPerct.Size = new System.Drawing.Size(84, 23);
            this.lblFileTransferredPerct.TabIndex = 14;
            this.lblFileTransferredPerct.Text = "0%";
            this.lblFileTransferredPerct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblFilePreparedPerct
            // 
            this.lblFilePreparedPerct.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblFilePreparedPerct.Location = new System.Drawing.Point(188, 24);
            this.lblFilePreparedPerct.Name = "lblFilePreparedPerct";
            this.lblFilePreparedPerct.Size = new System.Drawing.Size(84, 23);
            this.lblFilePreparedPerct.TabIndex = 13;
            this.lblFilePreparedPerct.Text = "0%";
            this.lblFilePreparedPerct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblFileSelectedPerct
            // 
            this.lblFileSelectedPerct.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblFileSelectedPerct.Location = new System.Drawing.Point(188, 1);
            this.lblFileSelectedPerct.Name = "lblFileSelectedPerct";
            this.lblFileSelectedPerct.Size = new System.Drawing.Size(84, 23);
            this.lblFileSelectedPerct.TabIndex = 12;
            this.lblFileSelectedPerct.Text = "0%";
            this.lblFileSelectedPerct.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblLine3
            // 
            this.lblLine3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblLine3.Location = new System.Drawing.Point(10, 528);
            this.lblLine3.Name = "lblLine3";
            this.lblLine3.Size = new System.Drawing.Size(622, 2);
            this.lblLine3.TabIndex = 0;
            // 
            // chkCloseBackupFinish
            // 
            this.chkCloseBackupFinish.AutoSize = true;
            this.chkCloseBackupFinish.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.chkCloseBackupFinish.Location = new System.Drawing.Point(9, 536);
            this.chkCloseBackupFinish.Name = "chkCloseBackupFinish";
            this.chkCloseBackupFinish.Size = new System.Drawing.Size(177, 19);
            this.chkCloseBackupFinish.TabIndex = 11;
            this.chkCloseBackupFinish.Text = "Close when backup finishes";
            this.chkCloseBackupFinish.UseVisualStyleBackColor = true;
            // 
            // lnkViewLogs
            // 
            this.lnkViewLogs.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lnkViewLogs.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lnkViewLogs.LinkColor = System.Drawing.Color.Red;
            this.lnkViewLogs.Location = new System.Drawing.Point(11, 336);
            this.lnkViewLogs.Name = "lnkViewLogs";
            this.lnkViewLogs.Size = new System.Drawing.Size(168, 20);
            this.lnkViewLogs.TabIndex = 13;
            this.lnkViewLogs.TabStop = true;
            this.lnkViewLogs.Text = "Exception(s): 1000";
            this.lnkViewLogs.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkViewLogs.Visible = false;
            this.lnkViewLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkViewLogs_LinkClicked);
            // 
            // tmr_Progress
            // 
            this.tmr_Progress.Interval = 1000;
            this.tmr_Progress.Tick += new System.EventHandler(this.tmr_Progress_Tick);
            // 
            // tmrStartScan
            // 
            this.tmrStartScan.Interval = 1;
            this.tmrStartScan.Tick += new System.EventHandler(this.tmrStartScan_Tick);
            // 
            // tmrPrep
            // 
            this.tmrPrep.Enabled = true;
            this.tmrPrep.Interval = 1000;
            this.tmrPrep.Tick += new System.EventHandler(this.tmrPrep_Tick);
            // 
            // tmrTransfer
            // 
            this.tmrTransfer.Enabled = true;
            this.tmrTransfer.Interval = 60;
            this.tmrTransfer.Tick += new System.EventHandler(this.tmrTransfer_Tick);
            // 
            // tmrSynch
            // 
            this.tmrSynch.Interval = 1000;
            this.tmrSynch.Tick += new System.EventHandler(this.tmrSynch_Tick);
            // 
            // tmrExeExists
            // 
            this.tmrExeExists.Interval = 60;
            this.tmrExeExists.Tick += new System.EventHandler(this.tmrExeExists_Tick);
            // 
            // tmrCheckTempDirectory
            // 
            this.tmrCheckTempDirectory.Interval = 5000;
            this.tmrCheckTempDirectory.Tick += new System.EventHandler(this.tmrCheckTempDirectory_Tick);
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.PlainAndSimpleStyleToggleSwitch);
            this.pnlMain.Controls.Add(this.lbltemp2);
            this.pnlMain.Controls.Add(this.lbltemptext);
            this.pnlMain.Controls.Add(this.label1);
            this.pnlMain.Controls.Add(this.pnlresourcemonitor);
            this.pnlMain.Controls.Add(this.lblProgressVal1);
            this.pnlMain.Controls.Add(this.newProgressBar1);
            this.pnlMain.Controls.Add(this.pnlProgress);
            this.pnlMain.Controls.Add(this.lblTransferred);
            this.pnlMain.Controls.Add(this.lblPrepared);
            this.pnlMain.Controls.Add(this.lblSelected);
            this.pnlMain.Controls.Add(this.cpTransfer);
            this.pnlMain.Controls.Add(this.cpPrepare);
            this.pnlMain.Controls.Add(this.cpScan);
            this.pnlMain.Controls.Add(this.btnClose);
            this.pnlMain.Controls.Add(this.btnPause);
            this.pnlMain.Controls.Add(this.btnCancel);
            this.pnlMain.Controls.Add(this.lblFinalProgress);
            this.pnlMain.Controls.Add(this.lblProgressVal);
            this.pnlMain.Controls.Add(this.lblClose);
            this.pnlMain.Controls.Add(this.lblPause);
            this.pnlMain.Controls.Add(this.pnltopPanel);
            this.pnlMain.Controls.Add(this.StatuslblTime);
            this.pnlMain.Controls.Add(this.lblProgress);
            this.pnlMain.Controls.Add(this.StatuslblBackup);
            this.pnlMain.Controls.Add(this.lnkViewLogs);
            this.pnlMain.Controls.Add(this.chkCloseBackupFinish);
            this.pnlMain.Controls.Add(this.lblLine1);
            this.pnlMain.Controls.Add(this.lblLine3);
            this.pnlMain.Controls.Add(this.newProgressBar);
            this.pnlMain.Controls.Add(this.lblresmon);
            this.pnlMain.Location = new System.Drawing.Point(4, 4);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(642, 588);
            this.pnlMain.TabIndex = 14;
            this.pnlMain.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlMain_Paint);
            // 
            // PlainAndSimpleStyleToggleSwitch
            // 
            this.PlainAndSimpleStyleToggleSwitch.BackColor = System.Drawing.Color.Transparent;
            this.PlainAndSimpleStyleToggleSwitch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PlainAndSimpleStyleToggleSwitch.Location = new System.Drawing.Point(590, 343);
            this.PlainAndSimpleStyleToggleSwitch.Name = "PlainAndSimpleStyleToggleSwitch";
            this.PlainAndSimpleStyleToggleSwitch.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PlainAndSimpleStyleToggleSwitch.OffText = "Off";
            this.PlainAndSimpleStyleToggleSwitch.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PlainAndSimpleStyleToggleSwitch.Size = new System.Drawing.Size(40, 20);
            this.PlainAndSimpleStyleToggleSwitch.TabIndex = 136;
            this.PlainAndSimpleStyleToggleSwitch.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate(this.PlainAndSimpleStyleToggleSwitch_CheckedChanged);
            this.PlainAndSimpleStyleToggleSwitch.MouseLeave += new System.EventHandler(this.PlainAndSimpleStyleToggleSwitch_MouseLeave);
            // 
            // lbltemp2
            // 
            this.lbltemp2.AutoSize = true;
            this.lbltemp2.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lbltemp2.ForeColor = System.Drawing.Color.DarkOrange;
            this.lbltemp2.Location = new System.Drawing.Point(326, 338);
            this.lbltemp2.Name = "lbltemp2";
            this.lbltemp2.Size = new System.Drawing.Size(91, 18);
            this.lbltemp2.TabIndex = 135;
            this.lbltemp2.Tag = "Reset";
            this.lbltemp2.Text = "HiddenField1";
            this.lbltemp2.Visible = false;
            // 
            // lbltemptext
            // 
            this.lbltemptext.AutoSize = true;
            this.lbltemptext.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lbltemptext.ForeColor = System.Drawing.Color.Red;
            this.lbltemptext.Location = new System.Drawing.Point(228, 348);
            this.lbltemptext.Name = "lbltemptext";
            this.lbltemptext.Size = new System.Drawing.Size(91, 18);
            this.lbltemptext.TabIndex = 134;
            this.lbltemptext.Tag = "Reset";
            this.lbltemptext.Text = "HiddenField2";
            this.lbltemptext.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.DarkOrange;
            this.label1.Location = new System.Drawing.Point(166, 336);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 18);
            this.label1.TabIndex = 133;
            this.label1.Text = "Selected";
            this.label1.Visible = false;
            // 
            // pnlresourcemonitor
            // 
            this.pnlresourcemonitor.Controls.Add(this.toogleswitchmem);
            this.pnlresourcemonitor.Controls.Add(this.lbltemppercent2);
            this.pnlresourcemonitor.Controls.Add(this.lbltemppercent);
            this.pnlresourcemonitor.Controls.Add(this.btnememoryset);
            this.pnlresourcemonitor.Controls.Add(this.btnCPUSet);
            this.pnlresourcemonitor.Controls.Add(this.pboverallproductcpu);
            this.pnlresourcemonitor.Controls.Add(this.tblpnlmemorylst);
            this.pnlresourcemonitor.Controls.Add(this.lblpercentmemory);
            this.pnlresourcemonitor.Controls.Add(this.lblproductMem);
            this.pnlresourcemonitor.Controls.Add(this.lblproductCpu);
            this.pnlresourcemonitor.Controls.Add(this.lblproductmemorypercent);
            this.pnlresourcemonitor.Controls.Add(this.pbproductmemory);
            this.pnlresourcemonitor.Controls.Add(this.lblproductcpupercent);
            this.pnlresourcemonitor.Controls.Add(this.lblPercentCpu);
            this.pnlresourcemonitor.Controls.Add(this.lbloverallmem);
            this.pnlresourcemonitor.Controls.Add(this.lbloverallcpu);
            this.pnlresourcemonitor.Controls.Add(this.lbloverallmemorypercent);
            this.pnlresourcemonitor.Controls.Add(this.pboverallmemory);
            this.pnlresourcemonitor.Controls.Add(this.lbloverallcpupercent);
            this.pnlresourcemonitor.Controls.Add(this.pboverallcpu);
            this.pnlresourcemonitor.Controls.Add(this.lblmemmoryusage);
            this.pnlresourcemonitor.Controls.Add(this.lblcpuusage);
            this.pnlresourcemonitor.Controls.Add(this.lblcputres);
            this.pnlresourcemonitor.Controls.Add(this.togggleswitchcpu);
            this.pnlresourcemonitor.Controls.Add(this.lblMemtres);
            this.pnlresourcemonitor.Controls.Add(this.SliderCpu);
            this.pnlresourcemonitor.Controls.Add(this.Slidermemory);
            this.pnlresourcemonitor.Location = new System.Drawing.Point(3, 369);
            this.pnlresourcemonitor.Name = "pnlresourcemonitor";
            this.pnlresourcemonitor.Size = new System.Drawing.Size(639, 156);
            this.pnlresourcemonitor.TabIndex = 132;
            // 
            // toogleswitchmem
            // 
            this.toogleswitchmem.BackColor = System.Drawing.Color.Transparent;
            this.toogleswitchmem.Cursor = System.Windows.Forms.Cursors.Hand;
            this.toogleswitchmem.Location = new System.Drawing.Point(587, 22);
            this.toogleswitchmem.Name = "toogleswitchmem";
            this.toogleswitchmem.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toogleswitchmem.OffText = "Off";
            this.toogleswitchmem.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toogleswitchmem.Size = new System.Drawing.Size(40, 20);
            this.toogleswitchmem.TabIndex = 157;
            this.toogleswitchmem.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate(this.toogleswitchmem_CheckedChanged);
            // 
            // lbltemppercent2
            // 
            this.lbltemppercent2.AutoSize = true;
            this.lbltemppercent2.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbltemppercent2.Location = new System.Drawing.Point(489, -33);
            this.lbltemppercent2.Name = "lbltemppercent2";
            this.lbltemppercent2.Size = new System.Drawing.Size(21, 15);
            this.lbltemppercent2.TabIndex = 151;
            this.lbltemppercent2.Text = "80";
            this.lbltemppercent2.Visible = false;
            // 
            // lbltemppercent
            // 
            this.lbltemppercent.AutoSize = true;
            this.lbltemppercent.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbltemppercent.Location = new System.Drawing.Point(130, -33);
            this.lbltemppercent.Name = "lbltemppercent";
            this.lbltemppercent.Size = new System.Drawing.Size(21, 15);
            this.lbltemppercent.TabIndex = 150;
            this.lbltemppercent.Text = "80";
            this.lbltemppercent.Visible = false;
            // 
            // btnememoryset
            // 
            this.btnememoryset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnememoryset.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.btnememoryset.Location = new System.Drawing.Point(528, -35);
            this.btnememoryset.Name = "btnememoryset";
            this.btnememoryset.Size = new System.Drawing.Size(74, 22);
            this.btnememoryset.TabIndex = 149;
            this.btnememoryset.Text = "Reset";
            this.btnememoryset.UseVisualStyleBackColor = true;
            this.btnememoryset.Click += new System.EventHandler(this.button2_Click);
            this.btnememoryset.MouseEnter += new System.EventHandler(this.btnememoryset_MouseEnter);
            this.btnememoryset.MouseLeave += new System.EventHandler(this.btnememoryset_MouseLeave);
            // 
            // btnCPUSet
            // 
            this.btnCPUSet.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCPUSet.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCPUSet.Location = new System.Drawing.Point(170, -35);
            this.btnCPUSet.Name = "btnCPUSet";
            this.btnCPUSet.Size = new System.Drawing.Size(74, 22);
            this.btnCPUSet.TabIndex = 148;
            this.btnCPUSet.Text = "Reset";
            this.btnCPUSet.UseVisualStyleBackColor = true;
            this.btnCPUSet.Click += new System.EventHandler(this.button1_Click);
            this.btnCPUSet.MouseEnter += new System.EventHandler(this.btnCPUSet_MouseEnter);
            this.btnCPUSet.MouseLeave += new System.EventHandler(this.btnCPUSet_MouseLeave);
            // 
            // pboverallproductcpu
            // 
            this.pboverallproductcpu.Location = new System.Drawing.Point(10, 138);
            this.pboverallproductcpu.Name = "pboverallproductcpu";
            this.pboverallproductcpu.Size = new System.Drawing.Size(233, 12);
            this.pboverallproductcpu.TabIndex = 143;
            // 
            // tblpnlmemorylst
            // 
            this.tblpnlmemorylst.ColumnCount = 3;
            this.tblpnlmemorylst.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblpnlmemorylst.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 128F));
            this.tblpnlmemorylst.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblpnlmemorylst.Controls.Add(this.lblMem3, 0, 3);
            this.tblpnlmemorylst.Controls.Add(this.lblCpu3, 0, 3);
            this.tblpnlmemorylst.Controls.Add(this.lblMem1, 2, 1);
            this.tblpnlmemorylst.Controls.Add(this.lblCpu2, 1, 2);
            this.tblpnlmemorylst.Controls.Add(this.lblprocHeader, 0, 0);
            this.tblpnlmemorylst.Controls.Add(this.lblCpuheader, 1, 0);
            this.tblpnlmemorylst.Controls.Add(this.lblmemoryheader, 2, 0);
            this.tblpnlmemorylst.Controls.Add(this.lblMem2, 2, 2);
            this.tblpnlmemorylst.Controls.Add(this.lblCpu1, 1, 1);
            this.tblpnlmemorylst.Controls.Add(this.lblProc1, 0, 1);
            this.tblpnlmemorylst.Controls.Add(this.lblProc2, 0, 2);
            this.tblpnlmemorylst.Controls.Add(this.lblProc3, 0, 3);
            this.tblpnlmemorylst.Cursor = System.Windows.Forms.Cursors.Default;
            this.tblpnlmemorylst.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.tblpnlmemorylst.ForeColor = System.Drawing.Color.Red;
            this.tblpnlmemorylst.Location = new System.Drawing.Point(7, 156);
            this.tblpnlmemorylst.Name = "tblpnlmemorylst";
            this.tblpnlmemorylst.RowCount = 4;
            this.tblpnlmemorylst.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tblpnlmemorylst.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tblpnlmemorylst.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tblpnlmemorylst.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 21F));
            this.tblpnlmemorylst.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tblpnlmemorylst.Size = new System.Drawing.Size(620, 113);
            this.tblpnlmemorylst.TabIndex = 131;
            this.tblpnlmemorylst.Visible = false;
            // 
            // lblMem3
            // 
            this.lblMem3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMem3.AutoSize = true;
            this.lblMem3.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblMem3.Location = new System.Drawing.Point(377, 82);
            this.lblMem3.Name = "lblMem3";
            this.lblMem3.Size = new System.Drawing.Size(240, 31);
            this.lblMem3.TabIndex = 135;
            this.lblMem3.Text = "667,7878 K";
            this.lblMem3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCpu3
            // 
            this.lblCpu3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCpu3.AutoSize = true;
            this.lblCpu3.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblCpu3.Location = new System.Drawing.Point(249, 82);
            this.lblCpu3.Name = "lblCpu3";
            this.lblCpu3.Size = new System.Drawing.Size(122, 31);
            this.lblCpu3.TabIndex = 134;
            this.lblCpu3.Text = "90 %";
            this.lblCpu3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMem1
            // 
            this.lblMem1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMem1.AutoSize = true;
            this.lblMem1.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblMem1.Location = new System.Drawing.Point(377, 28);
            this.lblMem1.Name = "lblMem1";
            this.lblMem1.Size = new System.Drawing.Size(240, 28);
            this.lblMem1.TabIndex = 131;
            this.lblMem1.Text = "567,698 K";
            this.lblMem1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCpu2
            // 
            this.lblCpu2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCpu2.AutoSize = true;
            this.lblCpu2.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblCpu2.Location = new System.Drawing.Point(249, 56);
            this.lblCpu2.Name = "lblCpu2";
            this.lblCpu2.Size = new System.Drawing.Size(122, 26);
            this.lblCpu2.TabIndex = 131;
            this.lblCpu2.Text = "55 %";
            this.lblCpu2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblprocHeader
            // 
            this.lblprocHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblprocHeader.AutoSize = true;
            this.lblprocHeader.BackColor = System.Drawing.SystemColors.Control;
            this.lblprocHeader.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblprocHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblprocHeader.Location = new System.Drawing.Point(3, 0);
            this.lblprocHeader.Name = "lblprocHeader";
            this.lblprocHeader.Size = new System.Drawing.Size(240, 28);
            this.lblprocHeader.TabIndex = 126;
            this.lblprocHeader.Text = "Process Name";
            this.lblprocHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblprocHeader.Click += new System.EventHandler(this.lblprocessname_Click);
            // 
            // lblCpuheader
            // 
            this.lblCpuheader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCpuheader.AutoSize = true;
            this.lblCpuheader.BackColor = System.Drawing.SystemColors.Control;
            this.lblCpuheader.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblCpuheader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCpuheader.Location = new System.Drawing.Point(249, 0);
            this.lblCpuheader.Name = "lblCpuheader";
            this.lblCpuheader.Size = new System.Drawing.Size(122, 28);
            this.lblCpuheader.TabIndex = 127;
            this.lblCpuheader.Text = "CPU";
            this.lblCpuheader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblmemoryheader
            // 
            this.lblmemoryheader.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblmemoryheader.AutoSize = true;
            this.lblmemoryheader.BackColor = System.Drawing.SystemColors.Control;
            this.lblmemoryheader.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblmemoryheader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblmemoryheader.Location = new System.Drawing.Point(377, 0);
            this.lblmemoryheader.Name = "lblmemoryheader";
            this.lblmemoryheader.Size = new System.Drawing.Size(240, 28);
            this.lblmemoryheader.TabIndex = 128;
            this.lblmemoryheader.Text = "Memory";
            this.lblmemoryheader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMem2
            // 
            this.lblMem2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMem2.AutoSize = true;
            this.lblMem2.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblMem2.Location = new System.Drawing.Point(377, 56);
            this.lblMem2.Name = "lblMem2";
            this.lblMem2.Size = new System.Drawing.Size(240, 26);
            this.lblMem2.TabIndex = 132;
            this.lblMem2.Text = "667,698 K";
            this.lblMem2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCpu1
            // 
            this.lblCpu1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCpu1.AutoSize = true;
            this.lblCpu1.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblCpu1.Location = new System.Drawing.Point(249, 28);
            this.lblCpu1.Name = "lblCpu1";
            this.lblCpu1.Size = new System.Drawing.Size(122, 28);
            this.lblCpu1.TabIndex = 130;
            this.lblCpu1.Text = "50 %";
            this.lblCpu1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProc1
            // 
            this.lblProc1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProc1.AutoSize = true;
            this.lblProc1.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblProc1.Location = new System.Drawing.Point(3, 28);
            this.lblProc1.Name = "lblProc1";
            this.lblProc1.Size = new System.Drawing.Size(240, 28);
            this.lblProc1.TabIndex = 131;
            this.lblProc1.Text = "SQL Server *32.exe";
            this.lblProc1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProc2
            // 
            this.lblProc2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProc2.AutoSize = true;
            this.lblProc2.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblProc2.Location = new System.Drawing.Point(3, 56);
            this.lblProc2.Name = "lblProc2";
            this.lblProc2.Size = new System.Drawing.Size(240, 26);
            this.lblProc2.TabIndex = 129;
            this.lblProc2.Text = "Chrome.exe";
            this.lblProc2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblProc3
            // 
            this.lblProc3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProc3.AutoSize = true;
            this.lblProc3.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblProc3.Location = new System.Drawing.Point(3, 82);
            this.lblProc3.Name = "lblProc3";
            this.lblProc3.Size = new System.Drawing.Size(240, 31);
            this.lblProc3.TabIndex = 133;
            this.lblProc3.Text = "Zalrovel.exe";
            this.lblProc3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblpercentmemory
            // 
            this.lblpercentmemory.AutoSize = true;
            this.lblpercentmemory.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblpercentmemory.Location = new System.Drawing.Point(337, -33);
            this.lblpercentmemory.Name = "lblpercentmemory";
            this.lblpercentmemory.Size = new System.Drawing.Size(131, 15);
            this.lblpercentmemory.TabIndex = 146;
            this.lblpercentmemory.Text = "Memory Threshold (%)";
            // 
            // lblproductMem
            // 
            this.lblproductMem.AutoSize = true;
            this.lblproductMem.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblproductMem.Location = new System.Drawing.Point(337, 117);
            this.lblproductMem.Name = "lblproductMem";
            this.lblproductMem.Size = new System.Drawing.Size(77, 15);
            this.lblproductMem.TabIndex = 142;
            this.lblproductMem.Text = "Tetra Backup";
            // 
            // lblproductCpu
            // 
            this.lblproductCpu.AutoSize = true;
            this.lblproductCpu.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblproductCpu.Location = new System.Drawing.Point(8, 117);
            this.lblproductCpu.Name = "lblproductCpu";
            this.lblproductCpu.Size = new System.Drawing.Size(77, 15);
            this.lblproductCpu.TabIndex = 141;
            this.lblproductCpu.Text = "Tetra Backup";
            // 
            // lblproductmemorypercent
            // 
            this.lblproductmemorypercent.AutoSize = true;
            this.lblproductmemorypercent.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblproductmemorypercent.Location = new System.Drawing.Point(599, 135);
            this.lblproductmemorypercent.Name = "lblproductmemorypercent";
            this.lblproductmemorypercent.Size = new System.Drawing.Size(30, 15);
            this.lblproductmemorypercent.TabIndex = 140;
            this.lblproductmemorypercent.Text = "32%";
            // 
            // pbproductmemory
            // 
            this.pbproductmemory.Location = new System.Drawing.Point(340, 138);
            this.pbproductmemory.Name = "pbproductmemory";
            this.pbproductmemory.Size = new System.Drawing.Size(233, 12);
            this.pbproductmemory.TabIndex = 139;
            // 
            // lblproductcpupercent
            // 
            this.lblproductcpupercent.AutoSize = true;
            this.lblproductcpupercent.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblproductcpupercent.Location = new System.Drawing.Point(276, 135);
            this.lblproductcpupercent.Name = "lblproductcpupercent";
            this.lblproductcpupercent.Size = new System.Drawing.Size(37, 15);
            this.lblproductcpupercent.TabIndex = 138;
            this.lblproductcpupercent.Text = "100%";
            // 
            // lblPercentCpu
            // 
            this.lblPercentCpu.AutoSize = true;
            this.lblPercentCpu.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPercentCpu.Location = new System.Drawing.Point(7, -33);
            this.lblPercentCpu.Name = "lblPercentCpu";
            this.lblPercentCpu.Size = new System.Drawing.Size(106, 15);
            this.lblPercentCpu.TabIndex = 144;
            this.lblPercentCpu.Text = "CPU Threshold (%)";
            // 
            // lbloverallmem
            // 
            this.lbloverallmem.AutoSize = true;
            this.lbloverallmem.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lbloverallmem.Location = new System.Drawing.Point(337, 76);
            this.lbloverallmem.Name = "lbloverallmem";
            this.lbloverallmem.Size = new System.Drawing.Size(48, 15);
            this.lbloverallmem.TabIndex = 136;
            this.lbloverallmem.Text = "Overall";
            // 
            // lbloverallcpu
            // 
            this.lbloverallcpu.AutoSize = true;
            this.lbloverallcpu.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lbloverallcpu.Location = new System.Drawing.Point(8, 76);
            this.lbloverallcpu.Name = "lbloverallcpu";
            this.lbloverallcpu.Size = new System.Drawing.Size(48, 15);
            this.lbloverallcpu.TabIndex = 135;
            this.lbloverallcpu.Text = "Overall";
            // 
            // lbloverallmemorypercent
            // 
            this.lbloverallmemorypercent.AutoSize = true;
            this.lbloverallmemorypercent.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lbloverallmemorypercent.Location = new System.Drawing.Point(599, 94);
            this.lbloverallmemorypercent.Name = "lbloverallmemorypercent";
            this.lbloverallmemorypercent.Size = new System.Drawing.Size(30, 15);
            this.lbloverallmemorypercent.TabIndex = 134;
            this.lbloverallmemorypercent.Text = "32%";
            // 
            // pboverallmemory
            // 
            this.pboverallmemory.Location = new System.Drawing.Point(340, 97);
            this.pboverallmemory.Name = "pboverallmemory";
            this.pboverallmemory.Size = new System.Drawing.Size(233, 12);
            this.pboverallmemory.TabIndex = 133;
            // 
            // lbloverallcpupercent
            // 
            this.lbloverallcpupercent.AutoSize = true;
            this.lbloverallcpupercent.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lbloverallcpupercent.Location = new System.Drawing.Point(276, 94);
            this.lbloverallcpupercent.Name = "lbloverallcpupercent";
            this.lbloverallcpupercent.Size = new System.Drawing.Size(37, 15);
            this.lbloverallcpupercent.TabIndex = 132;
            this.lbloverallcpupercent.Text = "100%";
            // 
            // pboverallcpu
            // 
            this.pboverallcpu.Location = new System.Drawing.Point(11, 97);
            this.pboverallcpu.Name = "pboverallcpu";
            this.pboverallcpu.Size = new System.Drawing.Size(233, 12);
            this.pboverallcpu.TabIndex = 128;
            // 
            // lblmemmoryusage
            // 
            this.lblmemmoryusage.AutoSize = true;
            this.lblmemmoryusage.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblmemmoryusage.Location = new System.Drawing.Point(337, 3);
            this.lblmemmoryusage.Name = "lblmemmoryusage";
            this.lblmemmoryusage.Size = new System.Drawing.Size(129, 18);
            this.lblmemmoryusage.TabIndex = 127;
            this.lblmemmoryusage.Text = "Memory Utilization";
            // 
            // lblcpuusage
            // 
            this.lblcpuusage.AutoSize = true;
            this.lblcpuusage.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblcpuusage.Location = new System.Drawing.Point(7, 3);
            this.lblcpuusage.Name = "lblcpuusage";
            this.lblcpuusage.Size = new System.Drawing.Size(102, 18);
            this.lblcpuusage.TabIndex = 126;
            this.lblcpuusage.Text = "CPU Utilization";
            // 
            // lblcputres
            // 
            this.lblcputres.AutoSize = true;
            this.lblcputres.Enabled = false;
            this.lblcputres.Font = new System.Drawing.Font("Calibri", 9.5F);
            this.lblcputres.ForeColor = System.Drawing.Color.Black;
            this.lblcputres.Location = new System.Drawing.Point(8, 27);
            this.lblcputres.Name = "lblcputres";
            this.lblcputres.Size = new System.Drawing.Size(104, 15);
            this.lblcputres.TabIndex = 153;
            this.lblcputres.Text = "Cpu threshold (%)";
            // 
            // togggleswitchcpu
            // 
            this.togggleswitchcpu.BackColor = System.Drawing.Color.Transparent;
            this.togggleswitchcpu.Cursor = System.Windows.Forms.Cursors.Hand;
            this.togggleswitchcpu.Location = new System.Drawing.Point(204, 22);
            this.togggleswitchcpu.Name = "togggleswitchcpu";
            this.togggleswitchcpu.OffFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.togggleswitchcpu.OffText = "Off";
            this.togggleswitchcpu.OnFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.togggleswitchcpu.Size = new System.Drawing.Size(40, 20);
            this.togggleswitchcpu.TabIndex = 154;
            this.togggleswitchcpu.CheckedChanged += new JCS.ToggleSwitch.CheckedChangedDelegate(this.togggleswitchcpu_CheckedChanged);
            // 
            // lblMemtres
            // 
            this.lblMemtres.AutoSize = true;
            this.lblMemtres.Enabled = false;
            this.lblMemtres.Font = new System.Drawing.Font("Calibri", 9.5F);
            this.lblMemtres.ForeColor = System.Drawing.Color.Black;
            this.lblMemtres.Location = new System.Drawing.Point(337, 27);
            this.lblMemtres.Name = "lblMemtres";
            this.lblMemtres.Size = new System.Drawing.Size(128, 15);
            this.lblMemtres.TabIndex = 156;
            this.lblMemtres.Text = "Memory threshold (%)";
            // 
            // SliderCpu
            // 
            this.SliderCpu.BackColor = System.Drawing.Color.Transparent;
            this.SliderCpu.BarPenColorBottom = System.Drawing.Color.Black;
            this.SliderCpu.BarPenColorTop = System.Drawing.Color.Black;
            this.SliderCpu.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.SliderCpu.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SliderCpu.ElapsedInnerColor = System.Drawing.Color.Black;
            this.SliderCpu.ElapsedPenColorBottom = System.Drawing.Color.Black;
            this.SliderCpu.ElapsedPenColorTop = System.Drawing.Color.Black;
            this.SliderCpu.Font = new System.Drawing.Font("Calibri", 7F);
            this.SliderCpu.ForeColor = System.Drawing.Color.Red;
            this.SliderCpu.LargeChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SliderCpu.Location = new System.Drawing.Point(7, 26);
            this.SliderCpu.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.SliderCpu.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.SliderCpu.MouseWheelBarPartitions = 1;
            this.SliderCpu.Name = "SliderCpu";
            this.SliderCpu.Padding = 5;
            this.SliderCpu.ScaleDivisions = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.SliderCpu.ScaleSubDivisions = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.SliderCpu.ShowDivisionsText = true;
            this.SliderCpu.ShowSmallScale = false;
            this.SliderCpu.Size = new System.Drawing.Size(243, 48);
            this.SliderCpu.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SliderCpu.TabIndex = 152;
            this.SliderCpu.Text = "colorSlider1";
            this.SliderCpu.ThumbInnerColor = System.Drawing.Color.Black;
            this.SliderCpu.ThumbOuterColor = System.Drawing.Color.Black;
            this.SliderCpu.ThumbPenColor = System.Drawing.Color.Black;
            this.SliderCpu.ThumbRoundRectSize = new System.Drawing.Size(4, 4);
            this.SliderCpu.ThumbSize = new System.Drawing.Size(8, 8);
            this.SliderCpu.TickAdd = 0F;
            this.SliderCpu.TickColor = System.Drawing.Color.Red;
            this.SliderCpu.TickDivide = 0F;
            this.SliderCpu.TickStyle = System.Windows.Forms.TickStyle.BottomRight;
            this.SliderCpu.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.SliderCpu.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider1_Scroll);
            // 
            // Slidermemory
            // 
            this.Slidermemory.BackColor = System.Drawing.Color.White;
            this.Slidermemory.BarInnerColor = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(77)))), ((int)(((byte)(90)))));
            this.Slidermemory.BarPenColorBottom = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(77)))), ((int)(((byte)(90)))));
            this.Slidermemory.BarPenColorTop = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(77)))), ((int)(((byte)(90)))));
            this.Slidermemory.BorderRoundRectSize = new System.Drawing.Size(8, 8);
            this.Slidermemory.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Slidermemory.ElapsedInnerColor = System.Drawing.Color.Black;
            this.Slidermemory.ElapsedPenColorBottom = System.Drawing.Color.Black;
            this.Slidermemory.ElapsedPenColorTop = System.Drawing.Color.Black;
            this.Slidermemory.Font = new System.Drawing.Font("Calibri", 7F);
            this.Slidermemory.ForeColor = System.Drawing.Color.Red;
            this.Slidermemory.LargeChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Slidermemory.Location = new System.Drawing.Point(336, 26);
            this.Slidermemory.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.Slidermemory.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.Slidermemory.MouseWheelBarPartitions = 1;
            this.Slidermemory.Name = "Slidermemory";
            this.Slidermemory.Padding = 5;
            this.Slidermemory.ScaleDivisions = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.Slidermemory.ScaleSubDivisions = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.Slidermemory.ShowDivisionsText = true;
            this.Slidermemory.ShowSmallScale = false;
            this.Slidermemory.Size = new System.Drawing.Size(243, 48);
            this.Slidermemory.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Slidermemory.TabIndex = 155;
            this.Slidermemory.Text = "colorSlider2";
            this.Slidermemory.ThumbInnerColor = System.Drawing.Color.Black;
            this.Slidermemory.ThumbOuterColor = System.Drawing.Color.Black;
            this.Slidermemory.ThumbPenColor = System.Drawing.Color.Black;
            this.Slidermemory.ThumbRoundRectSize = new System.Drawing.Size(4, 4);
            this.Slidermemory.ThumbSize = new System.Drawing.Size(8, 8);
            this.Slidermemory.TickAdd = 0F;
            this.Slidermemory.TickColor = System.Drawing.Color.Red;
            this.Slidermemory.TickDivide = 0F;
            this.Slidermemory.TickStyle = System.Windows.Forms.TickStyle.BottomRight;
            this.Slidermemory.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.Slidermemory.Scroll += new System.Windows.Forms.ScrollEventHandler(this.colorSlider2_Scroll);
            // 
            // lblProgressVal1
            // 
            this.lblProgressVal1.AutoSize = true;
            this.lblProgressVal1.BackColor = System.Drawing.Color.Transparent;
            this.lblProgressVal1.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblProgressVal1.ForeColor = System.Drawing.Color.White;
            this.lblProgressVal1.Location = new System.Drawing.Point(240, 299);
            this.lblProgressVal1.Name = "lblProgressVal1";
            this.lblProgressVal1.Size = new System.Drawing.Size(98, 18);
            this.lblProgressVal1.TabIndex = 128;
            this.lblProgressVal1.Text = "0% Completed";
            // 
            // newProgressBar1
            // 
            this.newProgressBar1.BackColor = System.Drawing.Color.Gray;
            this.newProgressBar1.Location = new System.Drawing.Point(14, 293);
            this.newProgressBar1.Name = "newProgressBar1";
            this.newProgressBar1.Size = new System.Drawing.Size(543, 32);
            this.newProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.newProgressBar1.TabIndex = 127;
            // 
            // lblTransferred
            // 
            this.lblTransferred.AutoSize = true;
            this.lblTransferred.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblTransferred.Location = new System.Drawing.Point(495, 244);
            this.lblTransferred.Name = "lblTransferred";
            this.lblTransferred.Size = new System.Drawing.Size(79, 18);
            this.lblTransferred.TabIndex = 125;
            this.lblTransferred.Text = "Transferred";
            // 
            // lblPrepared
            // 
            this.lblPrepared.AutoSize = true;
            this.lblPrepared.Font = new System.Drawing.Font("Calibri", 9.5F, System.Drawing.FontStyle.Bold);
            this.lblPrepared.Location = new System.Drawing.Point(289, 244);
            this.lblPrepared.Name = "lblPrepared";
            this.lblPrepared.Size = new System.Drawing.Size(58, 15);
            this.lblPrepared.TabIndex = 124;
            this.lblPrepared.Text = "Prepared";
            // 
            // lblSelected
            // 
            this.lblSelected.AutoSize = true;
            this.lblSelected.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblSelected.Location = new System.Drawing.Point(77, 244);
            this.lblSelected.Name = "lblSelected";
            this.lblSelected.Size = new System.Drawing.Size(62, 18);
            this.lblSelected.TabIndex = 123;
            this.lblSelected.Text = "Selected";
            // 
            // cpTransfer
            // 
            this.cpTransfer.Font = new System.Drawing.Font("Segoe UI", 15F);
            this.cpTransfer.ForeColor = System.Drawing.Color.DimGray;
            this.cpTransfer.LineColor = System.Drawing.Color.Silver;
            this.cpTransfer.Location = new System.Drawing.Point(439, 65);
            this.cpTransfer.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.cpTransfer.Maximum = ((long)(100));
            this.cpTransfer.MinimumSize = new System.Drawing.Size(100, 100);
            this.cpTransfer.Name = "cpTransfer";
            this.cpTransfer.ProgressColor1 = System.Drawing.Color.Orange;
            this.cpTransfer.ProgressColor2 = System.Drawing.Color.Orange;
            this.cpTransfer.ProgressShape = CircularProgressBar._ProgressShape.Flat;
            this.cpTransfer.Size = new System.Drawing.Size(190, 190);
            this.cpTransfer.TabIndex = 122;
            this.cpTransfer.Value = ((long)(0));
            this.cpTransfer.Click += new System.EventHandler(this.cpTransfer_Click);
            // 
            // cpPrepare
            // 
            this.cpPrepare.Font = new System.Drawing.Font("Segoe UI", 15F);
            this.cpPrepare.ForeColor = System.Drawing.Color.DimGray;
            this.cpPrepare.LineColor = System.Drawing.Color.Silver;
            this.cpPrepare.Location = new System.Drawing.Point(226, 65);
            this.cpPrepare.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.cpPrepare.Maximum = ((long)(100));
            this.cpPrepare.MinimumSize = new System.Drawing.Size(100, 100);
            this.cpPrepare.Name = "cpPrepare";
            this.cpPrepare.ProgressColor1 = System.Drawing.Color.Orange;
            this.cpPrepare.ProgressColor2 = System.Drawing.Color.Orange;
            this.cpPrepare.ProgressShape = CircularProgressBar._ProgressShape.Flat;
            this.cpPrepare.Size = new System.Drawing.Size(190, 190);
            this.cpPrepare.TabIndex = 121;
            this.cpPrepare.Value = ((long)(0));
            this.cpPrepare.Click += new System.EventHandler(this.cpPrepare_Click);
            // 
            // cpScan
            // 
            this.cpScan.Font = new System.Drawing.Font("Segoe UI", 15F);
            this.cpScan.ForeColor = System.Drawing.Color.DimGray;
            this.cpScan.LineColor = System.Drawing.Color.Silver;
            this.cpScan.Location = new System.Drawing.Point(13, 65);
            this.cpScan.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.cpScan.Maximum = ((long)(100));
            this.cpScan.MinimumSize = new System.Drawing.Size(100, 100);
            this.cpScan.Name = "cpScan";
            this.cpScan.ProgressColor1 = System.Drawing.Color.Orange;
            this.cpScan.ProgressColor2 = System.Drawing.Color.Orange;
            this.cpScan.ProgressShape = CircularProgressBar._ProgressShape.Flat;
            this.cpScan.Size = new System.Drawing.Size(190, 190);
            this.cpScan.TabIndex = 120;
            this.cpScan.Value = ((long)(0));
            this.cpScan.Click += new System.EventHandler(this.cpScan_Click);
            // 
            // btnClose
            // 
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.Location = new System.Drawing.Point(562, 293);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(68, 32);
            this.btnClose.TabIndex = 115;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Visible = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            this.btnClose.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
            this.btnClose.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
            // 
            // btnPause
            // 
            this.btnPause.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPause.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.btnPause.Location = new System.Drawing.Point(598, 293);
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(32, 32);
            this.btnPause.TabIndex = 118;
            this.btnPause.UseVisualStyleBackColor = false;
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.btnCancel.Location = new System.Drawing.Point(562, 293);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(32, 32);
            this.btnCancel.TabIndex = 119;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblFinalProgress
            // 
            this.lblFinalProgress.AutoSize = true;
            this.lblFinalProgress.BackColor = System.Drawing.Color.Orange;
            this.lblFinalProgress.Location = new System.Drawing.Point(367, 303);
            this.lblFinalProgress.Name = "lblFinalProgress";
            this.lblFinalProgress.Size = new System.Drawing.Size(35, 13);
            this.lblFinalProgress.TabIndex = 117;
            this.lblFinalProgress.Text = "label2";
            this.lblFinalProgress.Visible = false;
            // 
            // lblProgressVal
            // 
            this.lblProgressVal.AutoSize = true;
            this.lblProgressVal.BackColor = System.Drawing.Color.Transparent;
            this.lblProgressVal.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.lblProgressVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(63)))), ((int)(((byte)(105)))));
            this.lblProgressVal.Location = new System.Drawing.Point(240, 299);
            this.lblProgressVal.Name = "lblProgressVal";
            this.lblProgressVal.Size = new System.Drawing.Size(98, 18);
            this.lblProgressVal.TabIndex = 116;
            this.lblProgressVal.Text = "0% Completed";
            // 
            // lblClose
            // 
            this.lblClose.AutoSize = true;
            this.lblClose.Location = new System.Drawing.Point(595, 329);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(10, 13);
            this.lblClose.TabIndex = 114;
            this.lblClose.Text = ".";
            this.lblClose.Visible = false;
            // 
            // lblPause
            // 
            this.lblPause.AutoSize = true;
            this.lblPause.Location = new System.Drawing.Point(595, 343);
            this.lblPause.Name = "lblPause";
            this.lblPause.Size = new System.Drawing.Size(37, 13);
            this.lblPause.TabIndex = 113;
            this.lblPause.Text = "Pause";
            this.lblPause.Visible = false;
            // 
            // pnltopPanel
            // 
            this.pnltopPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnltopPanel.Controls.Add(this.lbtnMinimize);
            this.pnltopPanel.Controls.Add(this.lbtnClose);
            this.pnltopPanel.Controls.Add(this.lblBackupSet);
            this.pnltopPanel.Controls.Add(this.lblBackupSetName);
            this.pnltopPanel.Location = new System.Drawing.Point(1, 0);
            this.pnltopPanel.Name = "pnltopPanel";
            this.pnltopPanel.Size = new System.Drawing.Size(641, 59);
            this.pnltopPanel.TabIndex = 106;
            this.pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseDown);
            this.pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseMove);
            this.pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseUp);
            // 
            // lbtnMinimize
            // 
            this.lbtnMinimize.AutoSize = true;
            this.lbtnMinimize.BackColor = System.Drawing.Color.Silver;
            this.lbtnMinimize.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnMinimize.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnMinimize.Location = new System.Drawing.Point(589, 21);
            this.lbtnMinimize.Name = "lbtnMinimize";
            this.lbtnMinimize.Size = new System.Drawing.Size(19, 16);
            this.lbtnMinimize.TabIndex = 88;
            this.lbtnMinimize.TabStop = true;
            this.lbtnMinimize.Text = "-";
            this.lbtnMinimize.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnMinimize_LinkClicked);
            this.lbtnMinimize.MouseEnter += new System.EventHandler(this.lbtnMinimize_MouseEnter);
            this.lbtnMinimize.MouseLeave += new System.EventHandler(this.lbtnMinimize_MouseLeave);
            // 
            // lbtnClose
            // 
            this.lbtnClose.AutoSize = true;
            this.lbtnClose.BackColor = System.Drawing.Color.Silver;
            this.lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnClose.Location = new System.Drawing.Point(612, 21);
            this.lbtnClose.Name = "lbtnClose";
            this.lbtnClose.Size = new System.Drawing.Size(19, 16);
            this.lbtnClose.TabIndex = 87;
            this.lbtnClose.TabStop = true;
            this.lbtnClose.Text = "X";
            this.lbtnClose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbtnClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnClose_LinkClicked);
            this.lbtnClose.MouseEnter += new System.EventHandler(this.lbtnClose_MouseEnter);
            this.lbtnClose.MouseLeave += new System.EventHandler(this.lbtnClose_MouseLeave);
            this.lbtnClose.MouseHover += new System.EventHandler(this.lbtnClose_MouseHover);
            // 
            // lblBackupSet
            // 
            this.lblBackupSet.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBackupSet.Location = new System.Drawing.Point(14, 9);
            this.lblBackupSet.Name = "lblBackupSet";
            this.lblBackupSet.Size = new System.Drawing.Size(83, 16);
            this.lblBackupSet.TabIndex = 1;
            this.lblBackupSet.Text = "Backup Set";
            this.lblBackupSet.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblBackupSet_MouseDown);
            this.lblBackupSet.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblBackupSet_MouseMove);
            this.lblBackupSet.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblBackupSet_MouseUp);
            // 
            // lblBackupSetName
            // 
            this.lblBackupSetName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBackupSetName.Location = new System.Drawing.Point(14, 29);
            this.lblBackupSetName.Name = "lblBackupSetName";
            this.lblBackupSetName.Size = new System.Drawing.Size(465, 23);
            this.lblBackupSetName.TabIndex = 2;
            this.lblBackupSetName.Text = "Default";
            this.lblBackupSetName.UseMnemonic = false;
            this.lblBackupSetName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblBackupSetName_MouseDown);
            this.lblBackupSetName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblBackupSetName_MouseMove);
            this.lblBackupSetName.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblBackupSetName_MouseUp);
            // 
            // StatuslblTime
            // 
            this.StatuslblTime.AutoSize = true;
            this.StatuslblTime.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.StatuslblTime.Location = new System.Drawing.Point(510, 563);
            this.StatuslblTime.Name = "StatuslblTime";
            this.StatuslblTime.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.StatuslblTime.Size = new System.Drawing.Size(125, 15);
            this.StatuslblTime.TabIndex = 105;
            this.StatuslblTime.Text = "förfluten: 00:00:00:24";
            // 
            // StatuslblBackup
            // 
            this.StatuslblBackup.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.StatuslblBackup.Location = new System.Drawing.Point(7, 563);
            this.StatuslblBackup.Name = "StatuslblBackup";
            this.StatuslblBackup.Size = new System.Drawing.Size(453, 20);
            this.StatuslblBackup.TabIndex = 104;
            this.StatuslblBackup.Text = "Scanning in progress";
            this.StatuslblBackup.UseMnemonic = false;
            // 
            // newProgressBar
            // 
            this.newProgressBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.newProgressBar.Location = new System.Drawing.Point(14, 293);
            this.newProgressBar.Margin = new System.Windows.Forms.Padding(1);
            this.newProgressBar.Name = "newProgressBar";
            this.newProgressBar.Size = new System.Drawing.Size(543, 32);
            this.newProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.newProgressBar.TabIndex = 126;
            // 
            // lblresmon
            // 
            this.lblresmon.AutoSize = true;
            this.lblresmon.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblresmon.Location = new System.Drawing.Point(471, 342);
            this.lblresmon.Name = "lblresmon";
            this.lblresmon.Size = new System.Drawing.Size(105, 15);
            this.lblresmon.TabIndex = 137;
            this.lblresmon.Text = "Resource Monitor";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.label10.Location = new System.Drawing.Point(197, 83);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(62, 15);
            this.label10.TabIndex = 135;
            this.label10.Text = "867,698 K";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.label9.Location = new System.Drawing.Point(197, 83);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(33, 15);
            this.label9.TabIndex = 134;
            this.label9.Text = "80 %";
            // 
            // tmrScan
            // 
            this.tmrScan.Enabled = true;
            this.tmrScan.Interval = 400;
            this.tmrScan.Tick += new System.EventHandler(this.tmrScan_Tick);
            // 
            // pnlOneDrive
            // 
            this.pnlOneDrive.Controls.Add(this.cbUseProxy);
            this.pnlOneDrive.Controls.Add(this.txtAccessTokenValidTill);
            this.pnlOneDrive.Controls.Add(this.txtAccessToken);
            this.pnlOneDrive.Controls.Add(this.txtCurrentUrl);
            this.pnlOneDrive.Controls.Add(this.txtRefreshToken);
            this.pnlOneDrive.Controls.Add(this.txtAuthorizationCode);
            this.pnlOneDrive.Controls.Add(this.wbBrowser);
            this.pnlOneDrive.Location = new System.Drawing.Point(12, 12);
            this.pnlOneDrive.Name = "pnlOneDrive";
            this.pnlOneDrive.Size = new System.Drawing.Size(511, 427);
            this.pnlOneDrive.TabIndex = 16;
            this.pnlOneDrive.Visible = false;
            // 
            // cbUseProxy
            // 
            this.cbUseProxy.AutoSize = true;
            this.cbUseProxy.Location = new System.Drawing.Point(284, 47);
            this.cbUseProxy.Name = "cbUseProxy";
            this.cbUseProxy.Size = new System.Drawing.Size(41, 17);
            this.cbUseProxy.TabIndex = 114;
            this.cbUseProxy.Text = "UP";
            this.cbUseProxy.UseVisualStyleBackColor = true;
            this.cbUseProxy.Visible = false;
            // 
            // txtAccessTokenValidTill
            // 
            this.txtAccessTokenValidTill.Location = new System.Drawing.Point(259, 45);
            this.txtAccessTokenValidTill.Name = "txtAccessTokenValidTill";
            this.txtAccessTokenValidTill.Size = new System.Drawing.Size(19, 20);
            this.txtAccessTokenValidTill.TabIndex = 113;
            this.txtAccessTokenValidTill.Visible = false;
            // 
            // txtAccessToken
            // 
            this.txtAccessToken.Location = new System.Drawing.Point(234, 45);
            this.txtAccessToken.Name = "txtAccessToken";
            this.txtAccessToken.Size = new System.Drawing.Size(19, 20);
            this.txtAccessToken.TabIndex = 112;
            this.txtAccessToken.Visible = false;
            this.txtAccessToken.TextChanged += new System.EventHandler(this.txtAccessToken_TextChanged);
            // 
            // txtCurrentUrl
            // 
            this.txtCurrentUrl.Location = new System.Drawing.Point(158, 45);
            this.txtCurrentUrl.Name = "txtCurrentUrl";
            this.txtCurrentUrl.Size = new System.Drawing.Size(19, 20);
            this.txtCurrentUrl.TabIndex = 109;
            this.txtCurrentUrl.Visible = false;
            // 
            // txtRefreshToken
            // 
            this.txtRefreshToken.Location = new System.Drawing.Point(209, 45);
            this.txtRefreshToken.Name = "txtRefreshToken";
            this.txtRefreshToken.Size = new System.Drawing.Size(19, 20);
            this.txtRefreshToken.TabIndex = 111;
            this.txtRefreshToken.Visible = false;
            // 
            // txtAuthorizationCode
            // 
            this.txtAuthorizationCode.Location = new System.Drawing.Point(184, 45);
            this.txtAuthorizationCode.Name = "txtAuthorizationCode";
            this.txtAuthorizationCode.Size = new System.Drawing.Size(19, 20);
            this.txtAuthorizationCode.TabIndex = 110;
            this.txtAuthorizationCode.Visible = false;
            // 
            // wbBrowser
            // 
            this.wbBrowser.Location = new System.Drawing.Point(109, 126);
            this.wbBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbBrowser.Name = "wbBrowser";
            this.wbBrowser.Size = new System.Drawing.Size(250, 250);
            this.wbBrowser.TabIndex = 0;
            this.wbBrowser.Visible = false;
            this.wbBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.wbBrowser_Navigated);
            // 
            // frmBackupProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(650, 595);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.pnlOneDrive);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "frmBackupProgress";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Backup Progress";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmBackupProgress_FormClosing);
            this.Load += new System.EventHandler(this.frmBackupProgress_Load);
            this.pnlProgress.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlresourcemonitor.ResumeLayout(false);
            this.pnlresourcemonitor.PerformLayout();
            this.tblpnlmemorylst.ResumeLayout(false);
            this.tblpnlmemorylst.PerformLayout();
            this.pnltopPanel.ResumeLayout(false);
            this.pnltopPanel.PerformLayout();
            this.pnlOneDrive.ResumeLayout(false);
            this.pnlOneDrive.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
