namespace DBConvert
{
    partial class frmDBConvert
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pnltopPanel = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lbtnClose = new System.Windows.Forms.LinkLabel();
            this.pnlBody = new System.Windows.Forms.Panel();
            this.lblError = new System.Windows.Forms.Label();
            this.txtDataFilePath = new System.Windows.Forms.TextBox();
            this.lblDataFilePath = new System.Windows.Forms.Label();
            this.lblHeading = new System.Windows.Forms.Label();
            this.gbDBConvert = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.pnlDestination = new System.Windows.Forms.Panel();
            this.txtRowsPerBatch = new System.Windows.Forms.TextBox();
            this.lblRowsPerBatch = new System.Windows.Forms.Label();
            this.cmbServerName = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtDatabase = new System.Windows.Forms.TextBox();
            this.lblDatabase = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.rbUseSQLAuthentication = new System.Windows.Forms.RadioButton();
            this.rbUseWindowsAuthentication = new System.Windows.Forms.RadioButton();
            this.lblServer = new System.Windows.Forms.Label();
            this.pnlSource = new System.Windows.Forms.Panel();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblData = new System.Windows.Forms.Label();
            this.txtFilename = new System.Windows.Forms.TextBox();
            this.lblFileName = new System.Windows.Forms.Label();
            this.pnlProgress = new System.Windows.Forms.Panel();
            this.pbrpanel = new System.Windows.Forms.Panel();
            this.lblpbr = new System.Windows.Forms.Label();
            this.lblConversionProgress = new System.Windows.Forms.Label();
            this.lblProgress = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.btnFinish = new System.Windows.Forms.Button();
            this.lblSubHeading = new System.Windows.Forms.Label();
            this.pnltopPanel.SuspendLayout();
            this.pnlBody.SuspendLayout();
            this.gbDBConvert.SuspendLayout();
            this.pnlDestination.SuspendLayout();
            this.pnlSource.SuspendLayout();
            this.pnlProgress.SuspendLayout();
            this.pbrpanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnltopPanel
            // 
            this.pnltopPanel.BackColor = System.Drawing.Color.White;
            this.pnltopPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnltopPanel.Controls.Add(this.lblHeader);
            this.pnltopPanel.Controls.Add(this.lbtnClose);
            this.pnltopPanel.Location = new System.Drawing.Point(1, 0);
            this.pnltopPanel.Name = "pnltopPanel";
            this.pnltopPanel.Size = new System.Drawing.Size(519, 29);
            this.pnltopPanel.TabIndex = 99;
            this.pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseDown);
            this.pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseMove);
            this.pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseUp);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            this.lblHeader.Location = new System.Drawing.Point(8, 4);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(267, 19);
            this.lblHeader.TabIndex = 88;
            this.lblHeader.Text = "RBackup Database Conversion Wizard";
            this.lblHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseDown);
            this.lblHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseMove);
            this.lblHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseUp);
            // 
            // lbtnClose
            // 
            this.lbtnClose.AutoSize = true;
            this.lbtnClose.BackColor = System.Drawing.Color.Silver;
            this.lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnClose.Location = new System.Drawing.Point(497, 6);
            this.lbtnClose.Name = "lbtnClose";
            this.lbtnClose.Size = new System.Drawing.Size(19, 16);
            this.lbtnClose.TabIndex = 86;
            this.lbtnClose.TabStop = true;
            this.lbtnClose.Text = "X";
            this.lbtnClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnClose_LinkClicked);
            this.lbtnClose.MouseLeave += new System.EventHandler(this.lbtnClose_MouseLeave);
            this.lbtnClose.MouseHover += new System.EventHandler(this.lbtnClose_MouseHover);
            // 
            // pnlBody
            // 
            this.pnlBody.BackColor = System.Drawing.Color.White;
            this.pnlBody.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlBody.Controls.Add(this.lblError);
            this.pnlBody.Controls.Add(this.txtDataFilePath);
            this.pnlBody.Controls.Add(this.lblDataFilePath);
            this.pnlBody.Controls.Add(this.lblHeading);
            this.pnlBody.Controls.Add(this.gbDBConvert);
            this.pnlBody.Controls.Add(this.pnlProgress);
            this.pnlBody.Controls.Add(this.lblSubHeading);
            this.pnlBody.Location = new System.Drawing.Point(2, 29);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(517, 370);
            this.pnlBody.TabIndex = 100;
            // 
            // lblError
            // 
            this.lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(32, 300);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(448, 47);
            this.lblError.TabIndex = 23;
            this.lblError.Text = "label1";
            this.lblError.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtDataFilePath
            // 
            this.txtDataFilePath.Location = new System.Drawing.Point(344, 8);
            this.txtDataFilePath.Name = "txtDataFilePath";
            this.txtDataFilePath.Size = new System.Drawing.Size(111, 20);
            this.txtDataFilePath.TabIndex = 25;
            this.txtDataFilePath.Visible = false;
            // 
            // lblDataFilePath
            // 
            this.lblDataFilePath.AutoSize = true;
            this.lblDataFilePath.Location = new System.Drawing.Point(261, 11);
            this.lblDataFilePath.Name = "lblDataFilePath";
            this.lblDataFilePath.Size = new System.Drawing.Size(77, 13);
            this.lblDataFilePath.TabIndex = 24;
            this.lblDataFilePath.Text = "DataFile Path :";
            this.lblDataFilePath.Visible = false;
            // 
            // lblHeading
            // 
            this.lblHeading.AutoSize = true;
            this.lblHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeading.Location = new System.Drawing.Point(19, 14);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.Size = new System.Drawing.Size(229, 13);
            this.lblHeading.TabIndex = 20;
            this.lblHeading.Text = "MS SQL Server Connection Parameters";
            // 
            // gbDBConvert
            // 
            this.gbDBConvert.BackColor = System.Drawing.Color.White;
            this.gbDBConvert.Controls.Add(this.btnCancel);
            this.gbDBConvert.Controls.Add(this.lblDataSource);
            this.gbDBConvert.Controls.Add(this.btnBack);
            this.gbDBConvert.Controls.Add(this.btnNext);
            this.gbDBConvert.Controls.Add(this.pnlDestination);
            this.gbDBConvert.Controls.Add(this.pnlSource);
            this.gbDBConvert.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.gbDBConvert.Location = new System.Drawing.Point(16, 30);
            this.gbDBConvert.Name = "gbDBConvert";
            this.gbDBConvert.Size = new System.Drawing.Size(486, 324);
            this.gbDBConvert.TabIndex = 19;
            this.gbDBConvert.TabStop = false;
            this.gbDBConvert.UseCompatibleTextRendering = true;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.FlatAppearance.BorderSize = 2;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(316, 237);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(108, 28);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Megszünteti";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseEnter += new System.EventHandler(this.btnCancel_MouseEnter);
            this.btnCancel.MouseLeave += new System.EventHandler(this.btnCancel_MouseLeave);
            // 
            // lblDataSource
            // 
            this.lblDataSource.AutoSize = true;
            this.lblDataSource.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDataSource.Location = new System.Drawing.Point(119, 14);
            this.lblDataSource.Name = "lblDataSource";
            this.lblDataSource.Size = new System.Drawing.Size(128, 13);
            this.lblDataSource.TabIndex = 1;
            this.lblDataSource.Text = "Microsoft SQL Server";
            this.lblDataSource.Visible = false;
            // 
            // btnBack
            // 
            this.btnBack.BackColor = System.Drawing.SystemColors.Control;
            this.btnBack.FlatAppearance.BorderSize = 2;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Location = new System.Drawing.Point(88, 236);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(108, 28);
            this.btnBack.TabIndex = 4;
            this.btnBack.Text = "<< Tillbaka";
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            this.btnBack.MouseEnter += new System.EventHandler(this.btnBack_MouseEnter);
            this.btnBack.MouseLeave += new System.EventHandler(this.btnBack_MouseLeave);
            // 
            // btnNext
            // 
            this.btnNext.BackColor = System.Drawing.SystemColors.Control;
            this.btnNext.FlatAppearance.BorderSize = 2;
            this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.Location = new System.Drawing.Point(202, 236);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(108, 28);
            this.btnNext.TabIndex = 3;
            this.btnNext.Text = "Il prossimo >>";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            this.btnNext.MouseEnter += new System.EventHandler(this.btnNext_MouseEnter);
            this.btnNext.MouseLeave += new System.EventHandler(this.btnNext_MouseLeave);
            // 
            // pnlDestination
            // 
            this.pnlDestination.BackColor = System.Drawing.Color.White;
            this.pnlDestination.Controls.Add(this.txtRowsPerBatch);
            this.pnlDestination.Controls.Add(this.lblRowsPerBatch);
            this.pnlDestination.Controls.Add(this.cmbServerName);
            this.pnlDestination.Controls.Add(this.label2);
            this.pnlDestination.Controls.Add(this.txtDatabase);
            this.pnlDestination.Controls.Add(this.lblDatabase);
            this.pnlDestination.Controls.Add(this.txtPassword);
            this.pnlDestination.Controls.Add(this.lblPassword);
            this.pnlDestination.Controls.Add(this.txtUsername);
            this.pnlDestination.Controls.Add(this.lblUsername);
            this.pnlDestination.Controls.Add(this.rbUseSQLAuthentication);
            this.pnlDestination.Controls.Add(this.rbUseWindowsAuthentication);
            this.pnlDestination.Controls.Add(this.lblServer);
            this.pnlDestination.Location = new System.Drawing.Point(6, 29);
            this.pnlDestination.Name = "pnlDestination";
            this.pnlDestination.Size = new System.Drawing.Size(474, 202);
            this.pnlDestination.TabIndex = 0;
            // 
            // txtRowsPerBatch
            // 
            this.txtRowsPerBatch.Enabled = false;
            this.txtRowsPerBatch.Location = new System.Drawing.Point(143, 145);
            this.txtRowsPerBatch.Name = "txtRowsPerBatch";
            this.txtRowsPerBatch.Size = new System.Drawing.Size(271, 20);
            this.txtRowsPerBatch.TabIndex = 15;
            this.txtRowsPerBatch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtRowsPerBatch_KeyPress);
            // 
            // lblRowsPerBatch
            // 
            this.lblRowsPerBatch.AutoSize = true;
            this.lblRowsPerBatch.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRowsPerBatch.Location = new System.Drawing.Point(52, 145);
            this.lblRowsPerBatch.Name = "lblRowsPerBatch";
            this.lblRowsPerBatch.Size = new System.Drawing.Size(83, 15);
            this.lblRowsPerBatch.TabIndex = 14;
            this.lblRowsPerBatch.Text = "sorok / tétel :";
            // 
            // cmbServerName
            // 
            this.cmbServerName.FormattingEnabled = true;
            this.cmbServerName.Location = new System.Drawing.Point(144, 13);
            this.cmbServerName.Name = "cmbServerName";
            this.cmbServerName.Size = new System.Drawing.Size(271, 21);
            this.cmbServerName.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(0, 13);
            this.label2.TabIndex = 12;
            this.label2.Visible = false;
            // 
            // txtDatabase
            // 
            this.txtDatabase.Enabled = false;
            this.txtDatabase.Location = new System.Drawing.Point(143, 119);
            this.txtDatabase.Name = "txtDatabase";
            this.txtDatabase.Size = new System.Drawing.Size(271, 20);
            this.txtDatabase.TabIndex = 9;
            // 
            // lblDatabase
            // 
            this.lblDatabase.AutoSize = true;
            this.lblDatabase.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabase.Location = new System.Drawing.Point(71, 122);
            this.lblDatabase.Name = "lblDatabase";
            this.lblDatabase.Size = new System.Drawing.Size(64, 15);
            this.lblDatabase.TabIndex = 8;
            this.lblDatabase.Text = "adatbázis :";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(143, 90);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(271, 20);
            this.txtPassword.TabIndex = 7;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPassword.Location = new System.Drawing.Point(90, 90);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(45, 15);
            this.lblPassword.TabIndex = 6;
            this.lblPassword.Text = "Jelszó :";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(143, 63);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(271, 20);
            this.txtUsername.TabIndex = 5;
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUsername.Location = new System.Drawing.Point(39, 65);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(96, 15);
            this.lblUsername.TabIndex = 4;
            this.lblUsername.Text = "Felhasználónév :";
            // 
            // rbUseSQLAuthentication
            // 
            this.rbUseSQLAuthentication.AutoSize = true;
            this.rbUseSQLAuthentication.Location = new System.Drawing.Point(306, 40);
            this.rbUseSQLAuthentication.Name = "rbUseSQLAuthentication";
            this.rbUseSQLAuthentication.Size = new System.Drawing.Size(133, 17);
            this.rbUseSQLAuthentication.TabIndex = 2;
            this.rbUseSQLAuthentication.TabStop = true;
            this.rbUseSQLAuthentication.Text = "l'autenticazione di SQL";
            this.rbUseSQLAuthentication.UseVisualStyleBackColor = true;
            this.rbUseSQLAuthentication.CheckedChanged += new System.EventHandler(this.rbUseSQLAuthentication_CheckedChanged);
            // 
            // rbUseWindowsAuthentication
            // 
            this.rbUseWindowsAuthentication.AutoSize = true;
            this.rbUseWindowsAuthentication.Checked = true;
            this.rbUseWindowsAuthentication.Location = new System.Drawing.Point(144, 40);
            this.rbUseWindowsAuthentication.Name = "rbUseWindowsAuthentication";
            this.rbUseWindowsAuthentication.Size = new System.Drawing.Size(150, 17);
            this.rbUseWindowsAuthentication.TabIndex = 1;
            this.rbUseWindowsAuthentication.TabStop = true;
            this.rbUseWindowsAuthentication.Text = "Windows-Authentifizierung";
            this.rbUseWindowsAuthentication.UseVisualStyleBackColor = true;
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblServer.Location = new System.Drawing.Point(58, 15);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(77, 15);
            this.lblServer.TabIndex = 0;
            this.lblServer.Text = "SQL Bíróság :";
            // 
            // pnlSource
            // 
            this.pnlSource.BackColor = System.Drawing.Color.White;
            this.pnlSource.Controls.Add(this.btnBrowse);
            this.pnlSource.Controls.Add(this.lblData);
            this.pnlSource.Controls.Add(this.txtFilename);
            this.pnlSource.Controls.Add(this.lblFileName);
            this.pnlSource.Location = new System.Drawing.Point(10, 29);
            this.pnlSource.Name = "pnlSource";
            this.pnlSource.Size = new System.Drawing.Size(429, 202);
            this.pnlSource.TabIndex = 2;
            // 
            // btnBrowse
            // 
            this.btnBrowse.FlatAppearance.BorderSize = 2;
            this.btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBrowse.Location = new System.Drawing.Point(338, 106);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 28);
            this.btnBrowse.TabIndex = 13;
            this.btnBrowse.Text = "Browse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.MouseEnter += new System.EventHandler(this.btnBrowse_MouseEnter);
            this.btnBrowse.MouseLeave += new System.EventHandler(this.btnBrowse_MouseLeave);
            // 
            // lblData
            // 
            this.lblData.AutoSize = true;
            this.lblData.Location = new System.Drawing.Point(8, 8);
            this.lblData.Name = "lblData";
            this.lblData.Size = new System.Drawing.Size(278, 13);
            this.lblData.TabIndex = 12;
            this.lblData.Text = "To connect, Select a source, Microsoft Access Database";
            this.lblData.Visible = false;
            // 
            // txtFilename
            // 
            this.txtFilename.Location = new System.Drawing.Point(11, 78);
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.Size = new System.Drawing.Size(350, 20);
            this.txtFilename.TabIndex = 3;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(8, 53);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(99, 13);
            this.lblFileName.TabIndex = 0;
            this.lblFileName.Text = "Nombre del archivo";
            // 
            // pnlProgress
            // 
            this.pnlProgress.BackColor = System.Drawing.Color.White;
            this.pnlProgress.Controls.Add(this.pbrpanel);
            this.pnlProgress.Controls.Add(this.lblConversionProgress);
            this.pnlProgress.Controls.Add(this.lblProgress);
            this.pnlProgress.Controls.Add(this.pbProgress);
            this.pnlProgress.Controls.Add(this.btnFinish);
            this.pnlProgress.Location = new System.Drawing.Point(11, 34);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(494, 327);
            this.pnlProgress.TabIndex = 22;
            // 
            // pbrpanel
            // 
            this.pbrpanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbrpanel.Controls.Add(this.lblpbr);
            this.pbrpanel.Location = new System.Drawing.Point(24, 144);
            this.pbrpanel.Name = "pbrpanel";
            this.pbrpanel.Size = new System.Drawing.Size(450, 20);
            this.pbrpanel.TabIndex = 16;
            // 
            // lblpbr
            // 
            this.lblpbr.BackColor = System.Drawing.Color.FromArgb(1, 116, 199);
            this.lblpbr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblpbr.Location = new System.Drawing.Point(2, 2);
            this.lblpbr.Name = "lblpbr";
            this.lblpbr.Size = new System.Drawing.Size(0, 14);
            this.lblpbr.TabIndex = 1;
            // 
            // lblConversionProgress
            // 
            this.lblConversionProgress.AutoSize = true;
            this.lblConversionProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConversionProgress.Location = new System.Drawing.Point(161, 73);
            this.lblConversionProgress.Name = "lblConversionProgress";
            this.lblConversionProgress.Size = new System.Drawing.Size(160, 13);
            this.lblConversionProgress.TabIndex = 3;
            this.lblConversionProgress.Text = "Conversion in progress . . .";
            // 
            // lblProgress
            // 
            this.lblProgress.Location = new System.Drawing.Point(21, 116);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(414, 13);
            this.lblProgress.TabIndex = 1;
            this.lblProgress.Text = "Conversion in progress  . . .";
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(24, 144);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(411, 23);
            this.pbProgress.TabIndex = 0;
            // 
            // btnFinish
            // 
            this.btnFinish.Enabled = false;
            this.btnFinish.FlatAppearance.BorderSize = 2;
            this.btnFinish.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFinish.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFinish.Location = new System.Drawing.Point(400, 230);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(75, 28);
            this.btnFinish.TabIndex = 2;
            this.btnFinish.Text = "Terminar";
            this.btnFinish.UseVisualStyleBackColor = true;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            this.btnFinish.MouseEnter += new System.EventHandler(this.btnFinish_MouseEnter);
            this.btnFinish.MouseLeave += new System.EventHandler(this.btnFinish_MouseLeave);
            // 
            // lblSubHeading
            // 
            this.lblSubHeading.AutoSize = true;
            this.lblSubHeading.Location = new System.Drawing.Point(12, 57);
            this.lblSubHeading.Name = "lblSubHeading";
            this.lblSubHeading.Size = new System.Drawing.Size(211, 13);
            this.lblSubHeading.TabIndex = 21;
            this.lblSubHeading.Text = "To where do you want to copy the data to?";
            this.lblSubHeading.Visible = false;
            // 
            // frmDBConvert
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(1, 116, 199);
            this.ClientSize = new System.Drawing.Size(521, 401);
            this.Controls.Add(this.pnlBody);
            this.Controls.Add(this.pnltopPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmDBConvert";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RBackup Database Conversion Wizard";
            this.Load += new System.EventHandler(this.frmDBConvert_Load);
            this.pnltopPanel.ResumeLayout(false);
            this.pnltopPanel.PerformLayout();
            this.pnlBody.ResumeLayout(false);
            this.pnlBody.PerformLayout();
            this.gbDBConvert.ResumeLayout(false);
            this.gbDBConvert.PerformLayout();
            this.pnlDestination.ResumeLayout(false);
            this.pnlDestination.PerformLayout();
            this.pnlSource.ResumeLayout(false);
            this.pnlSource.PerformLayout();
            this.pnlProgress.ResumeLayout(false);
            this.pnlProgress.PerformLayout();
            this.pbrpanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnltopPanel;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.LinkLabel lbtnClose;
        private System.Windows.Forms.Panel pnlBody;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.TextBox txtDataFilePath;
        private System.Windows.Forms.Label lblDataFilePath;
        private System.Windows.Forms.Label lblHeading;
        private System.Windows.Forms.GroupBox gbDBConvert;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblDataSource;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Panel pnlDestination;
        private System.Windows.Forms.TextBox txtRowsPerBatch;
        private System.Windows.Forms.Label lblRowsPerBatch;
        private System.Windows.Forms.ComboBox cmbServerName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtDatabase;
        private System.Windows.Forms.Label lblDatabase;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.RadioButton rbUseSQLAuthentication;
        private System.Windows.Forms.RadioButton rbUseWindowsAuthentication;
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.Panel pnlSource;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblData;
        private System.Windows.Forms.TextBox txtFilename;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Panel pnlProgress;
        public System.Windows.Forms.Panel pbrpanel;
        public System.Windows.Forms.Label lblpbr;
        private System.Windows.Forms.Label lblConversionProgress;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Button btnFinish;
        private System.Windows.Forms.Label lblSubHeading;
    }
}
