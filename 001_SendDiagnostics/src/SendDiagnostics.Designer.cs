using System;
using System.Diagnostics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace SendDiagnostics
{
    [DesignerGenerated()]
    public partial class SendDiagnostics : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        [System.Runtime.CompilerServices.AccessedThroughProperty("frPassword")]
        private System.Windows.Forms.GroupBox _frPassword;
        [System.Runtime.CompilerServices.AccessedThroughProperty("cmdCancel")]
        private System.Windows.Forms.Button _cmdCancel;
        [System.Runtime.CompilerServices.AccessedThroughProperty("cmdOK")]
        private System.Windows.Forms.Button _cmdOK;
        [System.Runtime.CompilerServices.AccessedThroughProperty("txtPassword")]
        private System.Windows.Forms.TextBox _txtPassword;
        [System.Runtime.CompilerServices.AccessedThroughProperty("lblPassword")]
        private System.Windows.Forms.Label _lblPassword;
        [System.Runtime.CompilerServices.AccessedThroughProperty("vbAdditonalInformation")]
        private System.Windows.Forms.CheckBox _vbAdditonalInformation;
        [System.Runtime.CompilerServices.AccessedThroughProperty("frTicketID")]
        private System.Windows.Forms.GroupBox _frTicketID;
        [System.Runtime.CompilerServices.AccessedThroughProperty("txtTicketNumber")]
        private System.Windows.Forms.TextBox _txtTicketNumber;
        [System.Runtime.CompilerServices.AccessedThroughProperty("lblexample")]
        private System.Windows.Forms.Label _lblexample;
        [System.Runtime.CompilerServices.AccessedThroughProperty("lblInfo")]
        private System.Windows.Forms.Label _lblInfo;
        [System.Runtime.CompilerServices.AccessedThroughProperty("frSendDiagnostics")]
        private System.Windows.Forms.GroupBox _frSendDiagnostics;
        [System.Runtime.CompilerServices.AccessedThroughProperty("Command1")]
        private System.Windows.Forms.Button _Command1;
        [System.Runtime.CompilerServices.AccessedThroughProperty("frSendFile")]
        private System.Windows.Forms.GroupBox _frSendFile;
        [System.Runtime.CompilerServices.AccessedThroughProperty("cmdBrowse")]
        private System.Windows.Forms.Button _cmdBrowse;
        [System.Runtime.CompilerServices.AccessedThroughProperty("txtFileName")]
        private System.Windows.Forms.TextBox _txtFileName;
        [System.Runtime.CompilerServices.AccessedThroughProperty("cmdSendFile")]
        private System.Windows.Forms.Button _cmdSendFile;
        [System.Runtime.CompilerServices.AccessedThroughProperty("lblwait")]
        private System.Windows.Forms.Label _lblwait;
        [System.Runtime.CompilerServices.AccessedThroughProperty("txtTechnicianName")]
        private System.Windows.Forms.TextBox _txtTechnicianName;
        [System.Runtime.CompilerServices.AccessedThroughProperty("lblTechnician")]
        private System.Windows.Forms.Label _lblTechnician;
        [System.Runtime.CompilerServices.AccessedThroughProperty("pnltopPanel")]
        private System.Windows.Forms.Panel _pnltopPanel;
        [System.Runtime.CompilerServices.AccessedThroughProperty("pnlControls")]
        private System.Windows.Forms.Panel _pnlControls;
        [System.Runtime.CompilerServices.AccessedThroughProperty("lbtnClose")]
        private System.Windows.Forms.LinkLabel _lbtnClose;
        [System.Runtime.CompilerServices.AccessedThroughProperty("lblHeader")]
        private System.Windows.Forms.Label _lblHeader;
        [System.Runtime.CompilerServices.AccessedThroughProperty("btnMinimize")]
        private System.Windows.Forms.Button _btnMinimize;
        [System.Runtime.CompilerServices.AccessedThroughProperty("btnClose")]
        private System.Windows.Forms.Button _btnClose;
        [System.Runtime.CompilerServices.AccessedThroughProperty("pnlMain")]
        private System.Windows.Forms.Panel _pnlMain;

        // Form overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is object)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            frPassword = new System.Windows.Forms.GroupBox();
            cmdCancel = new System.Windows.Forms.Button();
            cmdOK = new System.Windows.Forms.Button();
            txtPassword = new System.Windows.Forms.TextBox();
            lblPassword = new System.Windows.Forms.Label();
            frSendFile = new System.Windows.Forms.GroupBox();
            cmdBrowse = new System.Windows.Forms.Button();
            txtFileName = new System.Windows.Forms.TextBox();
            cmdSendFile = new System.Windows.Forms.Button();
            vbAdditonalInformation = new System.Windows.Forms.CheckBox();
            frTicketID = new System.Windows.Forms.GroupBox();
            lblTechnician = new System.Windows.Forms.Label();
            txtTechnicianName = new System.Windows.Forms.TextBox();
            txtTicketNumber = new System.Windows.Forms.TextBox();
            lblexample = new System.Windows.Forms.Label();
            lblInfo = new System.Windows.Forms.Label();
            frSendDiagnostics = new System.Windows.Forms.GroupBox();
            Command1 = new System.Windows.Forms.Button();
            lblwait = new System.Windows.Forms.Label();
            pnltopPanel = new System.Windows.Forms.Panel();
            pnlControls = new System.Windows.Forms.Panel();
            lbtnClose = new System.Windows.Forms.LinkLabel();
            lblHeader = new System.Windows.Forms.Label();
            btnMinimize = new System.Windows.Forms.Button();
            btnClose = new System.Windows.Forms.Button();
            pnlMain = new System.Windows.Forms.Panel();
            frPassword.SuspendLayout();
            frSendFile.SuspendLayout();
            frTicketID.SuspendLayout();
            frSendDiagnostics.SuspendLayout();
            pnltopPanel.SuspendLayout();
            pnlControls.SuspendLayout();
            pnlMain.SuspendLayout();
            SuspendLayout();
            // 
            // frPassword
            // 
            frPassword.BackColor = System.Drawing.Color.White;
            frPassword.Controls.Add(cmdCancel);
            frPassword.Controls.Add(cmdOK);
            frPassword.Controls.Add(txtPassword);
            frPassword.Controls.Add(lblPassword);
            pnlMain.Controls.Add(frSendFile);
            frPassword.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            frPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            frPassword.Location = new System.Drawing.Point(20, 7);
            frPassword.Name = "frPassword";
            frPassword.Padding = new System.Windows.Forms.Padding(0);
            frPassword.RightToLeft = System.Windows.Forms.RightToLeft.No;
            frPassword.Size = new System.Drawing.Size(305, 257);
            frPassword.TabIndex = 17;
            frPassword.TabStop = false;
            frPassword.Text = "Enter Support Diagnostics Password";
            // 
            // cmdCancel
            // 
            cmdCancel.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            cmdCancel.FlatAppearance.BorderSize = 2;
            cmdCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            cmdCancel.Font = new System.Drawing.Font("Calibri", 9.75f);
            cmdCancel.ForeColor = System.Drawing.Color.White;
            cmdCancel.Location = new System.Drawing.Point(139, 157);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            cmdCancel.Size = new System.Drawing.Size(73, 27);
            cmdCancel.TabIndex = 15;
            cmdCancel.Text = "&Cancel";
            cmdCancel.UseVisualStyleBackColor = false;
            // 
            // cmdOK
            // 
            cmdOK.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
            cmdOK.FlatAppearance.BorderSize = 2;
            cmdOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            cmdOK.Font = new System.Drawing.Font("Calibri", 9.75f);
            cmdOK.ForeColor = System.Drawing.Color.White;
            cmdOK.Location = new System.Drawing.Point(222, 157);
            cmdOK.Name = "cmdOK";
            cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
            cmdOK.Size = new System.Drawing.Size(65, 27);
            cmdOK.TabIndex = 14;
            cmdOK.Text = "&OK";
            cmdOK.UseVisualStyleBackColor = false;
            // 
            // txtPassword
            // 
            txtPassword.AcceptsReturn = true;
            txtPassword.BackColor = System.Drawing.SystemColors.Window;
            txtPassword.Cursor = System.Windows.Forms.Cursors.IBeam;
            txtPassword.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            txtPassword.ForeColor = System.Drawing.SystemColors.WindowText;
            txtPassword.ImeMode = System.Windows.Forms.ImeMode.Disable;
            txtPassword.Location = new System.Drawing.Point(14, 123);
            txtPassword.MaxLength = 0;
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.RightToLeft = System.Windows.Forms.RightToLeft.No;
            txtPassword.Size = new System.Drawing.Size(273, 20);
            txtPassword.TabIndex = 13;
            // 
            // lblPassword
            // 
            lblPassword.BackColor = System.Drawing.Color.White;
            lblPassword.Cursor = System.Windows.Forms.Cursors.Default;
            lblPassword.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            lblPassword.ForeColor = System.Drawing.SystemColors.ControlText;
            lblPassword.Location = new System.Drawing.Point(11, 98);
            lblPassword.Name = "lblPassword";
            lblPassword.RightToLeft = System.Windows.Forms.RightToLeft.No;
            lblPassword.Size = new System.Drawing.Size(233, 17);
            lblPassword.TabIndex = 12;
            lblPassword.Text = "Enter the password provided by Tech Support";
            // 
            // frSendFile
            // 
            frSendFile.BackColor = System.Drawing.Color.White;
            frSendFile.Controls.Add(cmdBrowse);
            frSendFile.Controls.Add(txtFileName);
            frSendFile.Controls.Add(cmdSendFile);
            frSendFile.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            frSendFile.ForeColor = System.Drawing.SystemColors.ControlText;
            frSendFile.Location = new System.Drawing.Point(9, 191);
            frSendFile.Name = "frSendFile";
            frSendFile.Padding = new System.Windows.Forms.Padding(0);
            frSendFile.RightToLeft = System.Windows.Forms.RightToLeft.No;
            frSendFile.Size = new System.Drawing.Size(305, 65);
            frSendFile.TabIndex = 13;
            frSendFile.TabStop = false;
            frSendFile.Text = "Additional Information";
            // 
            // cmdBrowse
            // 
            cmdBrowse.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            cmdBrowse.Cursor = System.Windows.Forms.Cursors.Default;
            cmdBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            cmdBrowse.Font = new System.Drawing.Font("Calibri", 9.75f);
            cmdBrowse.ForeColor = System.Drawing.Color.White;
            cmdBrowse.Location = new System.Drawing.Point(249, 45);
            cmdBrowse.Name = "cmdBrowse";
            cmdBrowse.RightToLeft = System.Windows.Forms.RightToLeft.No;
            cmdBrowse.Size = new System.Drawing.Size(57, 25);
            cmdBrowse.TabIndex = 16;
            cmdBrowse.Text = "Browse";
            cmdBrowse.UseVisualStyleBackColor = false;
            // 
            // txtFileName
            // 
            txtFileName.AcceptsReturn = true;
            txtFileName.BackColor = System.Drawing.SystemColors.Window;
            txtFileName.Cursor = System.Windows.Forms.Cursors.IBeam;
            txtFileName.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            txtFileName.ForeColor = System.Drawing.SystemColors.WindowText;
            txtFileName.Location = new System.Drawing.Point(17, 45);
            txtFileName.MaxLength = 0;
            txtFileName.Name = "txtFileName";
            txtFileName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            txtFileName.Size = new System.Drawing.Size(225, 20);
            txtFileName.TabIndex = 3;
            // 
            // cmdSendFile
            // 
            cmdSendFile.BackColor = System.Drawing.SystemColors.Control;
            cmdSendFile.Cursor = System.Windows.Forms.Cursors.Default;
            cmdSendFile.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            cmdSendFile.ForeColor = System.Drawing.SystemColors.ControlText;
            cmdSendFile.Location = new System.Drawing.Point(33, 53);
            cmdSendFile.Name = "cmdSendFile";
            cmdSendFile.RightToLeft = System.Windows.Forms.RightToLeft.No;
            cmdSendFile.Size = new System.Drawing.Size(65, 25);
            cmdSendFile.TabIndex = 2;
            cmdSendFile.Text = "Send &File";
            cmdSendFile.UseVisualStyleBackColor = false;
            cmdSendFile.Visible = false;
            // 
            // vbAdditonalInformation
            // 
            vbAdditonalInformation.BackColor = System.Drawing.Color.White;
            vbAdditonalInformation.Cursor = System.Windows.Forms.Cursors.Default;
            vbAdditonalInformation.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            vbAdditonalInformation.ForeColor = System.Drawing.SystemColors.ControlText;
            vbAdditonalInformation.Location = new System.Drawing.Point(34, 142);
            vbAdditonalInformation.Name = "vbAdditonalInformation";
            vbAdditonalInformation.RightToLeft = System.Windows.Forms.RightToLeft.No;
            vbAdditonalInformation.Size = new System.Drawing.Size(129, 17);
            vbAdditonalInformation.TabIndex = 16;
            vbAdditonalInformation.Text = "Additonal Information";
            vbAdditonalInformation.UseVisualStyleBackColor = false;
            vbAdditonalInformation.Visible = false;
            // 
            // frTicketID
            // 
            frTicketID.BackColor = System.Drawing.Color.White;
            frTicketID.Controls.Add(lblTechnician);
            frTicketID.Controls.Add(txtTechnicianName);
            frTicketID.Controls.Add(txtTicketNumber);
            frTicketID.Controls.Add(lblexample);
            frTicketID.Controls.Add(lblInfo);
            frTicketID.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            frTicketID.ForeColor = System.Drawing.SystemColors.ControlText;
            frTicketID.Location = new System.Drawing.Point(20, 5);
            frTicketID.Name = "frTicketID";
            frTicketID.Padding = new System.Windows.Forms.Padding(0);
            frTicketID.RightToLeft = System.Windows.Forms.RightToLeft.No;
            frTicketID.Size = new System.Drawing.Size(305, 136);
            frTicketID.TabIndex = 15;
            frTicketID.TabStop = false;
            frTicketID.Text = "Ticket ID";
            // 
            // lblTechnician
            // 
            lblTechnician.BackColor = System.Drawing.Color.White;
            lblTechnician.Cursor = System.Windows.Forms.Cursors.Default;
            lblTechnician.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            lblTechnician.ForeColor = System.Drawing.SystemColors.ControlText;
            lblTechnician.Location = new System.Drawing.Point(175, 105);
            lblTechnician.Name = "lblTechnician";
            lblTechnician.RightToLeft = System.Windows.Forms.RightToLeft.No;
            lblTechnician.Size = new System.Drawing.Size(129, 17);
            lblTechnician.TabIndex = 10;
            lblTechnician.Text = "Technician Name";
            // 
            // txtTechnicianName
            // 
            txtTechnicianName.AcceptsReturn = true;
            txtTechnicianName.BackColor = System.Drawing.SystemColors.Window;
            txtTechnicianName.Cursor = System.Windows.Forms.Cursors.IBeam;
            txtTechnicianName.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            txtTechnicianName.ForeColor = System.Drawing.SystemColors.WindowText;
            txtTechnicianName.Location = new System.Drawing.Point(14, 102);
            txtTechnicianName.MaxLength = 0;
            txtTechnicianName.Name = "txtTechnicianName";
            txtTechnicianName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            txtTechnicianName.Size = new System.Drawing.Size(153, 20);
            txtTechnicianName.TabIndex = 9;
            // 
            // txtTicketNumber
            // 
            txtTicketNumber.AcceptsReturn = true;
            txtTicketNumber.BackColor = System.Drawing.SystemColors.Window;
            txtTicketNumber.Cursor = System.Windows.Forms.Cursors.IBeam;
            txtTicketNumber.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            txtTicketNumber.ForeColor = System.Drawing.SystemColors.WindowText;
            txtTicketNumber.Location = new System.Drawing.Point(14, 69);
            txtTicketNumber.MaxLength = 0;
            txtTicketNumber.Name = "txtTicketNumber";
            txtTicketNumber.RightToLeft = System.Windows.Forms.RightToLeft.No;
            txtTicketNumber.Size = new System.Drawing.Size(153, 20);
            txtTicketNumber.TabIndex = 7;
            // 
            // lblexample
            // 
            lblexample.BackColor = System.Drawing.Color.White;
            lblexample.Cursor = System.Windows.Forms.Cursors.Default;
            lblexample.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            lblexample.ForeColor = System.Drawing.SystemColors.ControlText;
            lblexample.Location = new System.Drawing.Point(175, 72);
            lblexample.Name = "lblexample";
            lblexample.RightToLeft = System.Windows.Forms.RightToLeft.No;
            lblexample.Size = new System.Drawing.Size(129, 17);
            lblexample.TabIndex = 8;
            lblexample.Text = "Example: ADE-328887";
            // 
            // lblInfo
            // 
            lblInfo.BackColor = System.Drawing.Color.White;
            lblInfo.Cursor = System.Windows.Forms.Cursors.Default;
            lblInfo.Font = new System.Drawing.Font("Calibri", 9.75f);
            lblInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            lblInfo.Location = new System.Drawing.Point(11, 19);
            lblInfo.Name = "lblInfo";
            lblInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
            lblInfo.Size = new System.Drawing.Size(289, 46);
            lblInfo.TabIndex = 6;
            lblInfo.Text = "If you have a Ticket ID number, please enter it below. This will help support technicians expedite your case. ";
            // 
            // frSendDiagnostics
            // 
            frSendDiagnostics.BackColor = System.Drawing.Color.White;
            frSendDiagnostics.Controls.Add(Command1);
            frSendDiagnostics.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            frSendDiagnostics.ForeColor = System.Drawing.SystemColors.ControlText;
            frSendDiagnostics.Location = new System.Drawing.Point(20, 229);
            frSendDiagnostics.Name = "frSendDiagnostics";
            frSendDiagnostics.Padding = new System.Windows.Forms.Padding(0);
            frSendDiagnostics.RightToLeft = System.Windows.Forms.RightToLeft.No;
            frSendDiagnostics.Size = new System.Drawing.Size(305, 81);
            frSendDiagnostics.TabIndex = 14;
            frSendDiagnostics.TabStop = false;
            frSendDiagnostics.Text = "Send Diagnostics";
            // 
            // Command1
            // 
            Command1.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            Command1.Cursor = System.Windows.Forms.Cursors.Default;
            Command1.FlatAppearance.BorderSize = 2;
            Command1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            Command1.Font = new System.Drawing.Font("Calibri", 9.75f);
            Command1.ForeColor = System.Drawing.Color.White;
            Command1.Location = new System.Drawing.Point(36, 25);
            Command1.Name = "Command1";
            Command1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            Command1.Size = new System.Drawing.Size(225, 41);
            Command1.TabIndex = 9;
            Command1.Text = "&Send";
            Command1.UseVisualStyleBackColor = false;
            // 
            // lblwait
            // 
            lblwait.BackColor = System.Drawing.Color.White;
            lblwait.Cursor = System.Windows.Forms.Cursors.Default;
            lblwait.Font = new System.Drawing.Font("Arial", 8.0f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            lblwait.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            lblwait.Location = new System.Drawing.Point(90, 237);
            lblwait.Name = "lblwait";
            lblwait.RightToLeft = System.Windows.Forms.RightToLeft.No;
            lblwait.Size = new System.Drawing.Size(193, 17);
            lblwait.TabIndex = 12;
            lblwait.Text = "Please wait..";
            lblwait.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            lblwait.Visible = false;
            // 
            // pnltopPanel
            // 
            pnltopPanel.BackColor = System.Drawing.Color.White;
            pnltopPanel.Controls.Add(pnlControls);
            pnltopPanel.Controls.Add(lblHeader);
            pnltopPanel.Controls.Add(btnMinimize);
            pnltopPanel.Controls.Add(btnClose);
            pnltopPanel.Location = new System.Drawing.Point(0, 0);
            pnltopPanel.Name = "pnltopPanel";
            pnltopPanel.Size = new System.Drawing.Size(346, 39);
            pnltopPanel.TabIndex = 18;
            // 
            // pnlControls
            // 
            pnlControls.Controls.Add(lbtnClose);
            pnlControls.Location = new System.Drawing.Point(264, 9);
            pnlControls.Name = "pnlControls";
            pnlControls.Size = new System.Drawing.Size(78, 18);
            pnlControls.TabIndex = 85;
            // 
            // lbtnClose
            // 
            lbtnClose.AutoSize = true;
            lbtnClose.BackColor = System.Drawing.Color.Silver;
            lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12.0f, System.Drawing.FontStyle.Bold);
            lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            lbtnClose.Location = new System.Drawing.Point(55, 3);
            lbtnClose.Name = "lbtnClose";
            lbtnClose.Size = new System.Drawing.Size(19, 16);
            lbtnClose.TabIndex = 84;
            lbtnClose.TabStop = true;
            lbtnClose.Text = "X";
            // 
            // lblHeader
            // 
            lblHeader.AutoSize = true;
            lblHeader.Font = new System.Drawing.Font("Calibri", 12.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            lblHeader.ForeColor = System.Drawing.Color.FromArgb(0, 148, 255);
            lblHeader.Location = new System.Drawing.Point(11, 9);
            lblHeader.Name = "lblHeader";
            lblHeader.Size = new System.Drawing.Size(123, 19);
            lblHeader.TabIndex = 2;
            lblHeader.Text = "Send Diagnostics";
            // 
            // btnMinimize
            // 
            btnMinimize.BackColor = System.Drawing.Color.FromArgb(0, 148, 255);
            btnMinimize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnMinimize.Font = new System.Drawing.Font("Verdana", 12.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            btnMinimize.ForeColor = System.Drawing.Color.White;
            btnMinimize.Location = new System.Drawing.Point(145, 4);
            btnMinimize.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            btnMinimize.Name = "btnMinimize";
            btnMinimize.Size = new System.Drawing.Size(30, 29);
            btnMinimize.TabIndex = 1;
            btnMinimize.Text = "-";
            btnMinimize.UseVisualStyleBackColor = false;
            btnMinimize.Visible = false;
            // 
            // btnClose
            // 
            btnClose.BackColor = System.Drawing.Color.FromArgb(0, 148, 255);
            btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnClose.Font = new System.Drawing.Font("Lucida Console", 12.0f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Conversions.ToByte(0));
            btnClose.ForeColor = System.Drawing.Color.White;
            btnClose.Location = new System.Drawing.Point(177, 4);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(30, 29);
            btnClose.TabIndex = 0;
            btnClose.Text = "X";
            btnClose.UseVisualStyleBackColor = false;
            btnClose.Visible = false;
            // 
            // pnlMain
            // 
            pnlMain.BackColor = System.Drawing.Color.Transparent;
            pnlMain.Controls.Add(lblwait);
            pnlMain.Controls.Add(frSendDiagnostics);
            pnlMain.Controls.Add(vbAdditonalInformation);
            pnlMain.Controls.Add(frTicketID);
            pnlMain.Controls.Add(frPassword);
            pnlMain.Location = new System.Drawing.Point(2, 39);
            pnlMain.Name = "pnlMain";
            pnlMain.Size = new System.Drawing.Size(342, 277);
            pnlMain.TabIndex = 19;
            // 
            // SendDiagnostics
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 13.0f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(346, 323);
            Controls.Add(pnlMain);
            Controls.Add(pnltopPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Name = "SendDiagnostics";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "SendDiagnostics";
            frPassword.ResumeLayout(false);
            frPassword.PerformLayout();
            frSendFile.ResumeLayout(false);
            frSendFile.PerformLayout();
            frTicketID.ResumeLayout(false);
            frTicketID.PerformLayout();
            frSendDiagnostics.ResumeLayout(false);
            pnltopPanel.ResumeLayout(false);
            pnltopPanel.PerformLayout();
            pnlControls.ResumeLayout(false);
            pnlControls.PerformLayout();
            pnlMain.ResumeLayout(false);
            ResumeLayout(false);
        }

        public virtual System.Windows.Forms.GroupBox frPassword { [DebuggerNonUserCode()] get { return _frPassword; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _frPassword = value; } }

        public virtual System.Windows.Forms.Button cmdCancel { [DebuggerNonUserCode()] get { return _cmdCancel; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                if (_cmdCancel != null)
                {
                    _cmdCancel.MouseLeave -= cmdCancel_MouseLeave;
                    _cmdCancel.MouseEnter -= cmdCancel_MouseEnter;
                    _cmdCancel.Click -= cmdCancel_Click;
                }

                _cmdCancel = value;
                if (_cmdCancel != null)
                {
                    _cmdCancel.MouseLeave += cmdCancel_MouseLeave;
                    _cmdCancel.MouseEnter += cmdCancel_MouseEnter;
                    _cmdCancel.Click += cmdCancel_Click;
                }
            }
        }

        public virtual System.Windows.Forms.Button cmdOK { [DebuggerNonUserCode()] get { return _cmdOK; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                if (_cmdOK != null)
                {
                    _cmdOK.MouseLeave -= cmdOK_MouseLeave;
                    _cmdOK.MouseEnter -= cmdOK_MouseEnter;
                    _cmdOK.Click -= cmdOK_Click;
                }

                _cmdOK = value;
                if (_cmdOK != null)
                {
                    _cmdOK.MouseLeave += cmdOK_MouseLeave;
                    _cmdOK.MouseEnter += cmdOK_MouseEnter;
                    _cmdOK.Click += cmdOK_Click;
                }
            }
        }

        public virtual System.Windows.Forms.TextBox txtPassword { [DebuggerNonUserCode()] get { return _txtPassword; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                System.Windows.Forms.KeyEventHandler eventHandler = txtPassword_KeyDown;
                if (_txtPassword != null)
                {
                    _txtPassword.KeyDown -= eventHandler;
                }

                _txtPassword = value;
                if (_txtPassword != null)
                {
                    _txtPassword.KeyDown += eventHandler;
                }
            }
        }

        public virtual System.Windows.Forms.Label lblPassword { [DebuggerNonUserCode()] get { return _lblPassword; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _lblPassword = value; } }

        public virtual System.Windows.Forms.CheckBox vbAdditonalInformation { [DebuggerNonUserCode()] get { return _vbAdditonalInformation; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                EventHandler eventHandler = vbAdditonalInformation_CheckStateChanged;
                if (_vbAdditonalInformation != null)
                {
                    _vbAdditonalInformation.CheckStateChanged -= eventHandler;
                }

                _vbAdditonalInformation = value;
                if (_vbAdditonalInformation != null)
                {
                    _vbAdditonalInformation.CheckStateChanged += eventHandler;
                }
            }
        }

        public virtual System.Windows.Forms.GroupBox frTicketID { [DebuggerNonUserCode()] get { return _frTicketID; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _frTicketID = value; } }

        public virtual System.Windows.Forms.TextBox txtTicketNumber { [DebuggerNonUserCode()] get { return _txtTicketNumber; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _txtTicketNumber = value; } }

        public virtual System.Windows.Forms.Label lblexample { [DebuggerNonUserCode()] get { return _lblexample; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _lblexample = value; } }

        public virtual System.Windows.Forms.Label lblInfo { [DebuggerNonUserCode()] get { return _lblInfo; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _lblInfo = value; } }

        public virtual System.Windows.Forms.GroupBox frSendDiagnostics { [DebuggerNonUserCode()] get { return _frSendDiagnostics; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _frSendDiagnostics = value; } }

        public virtual System.Windows.Forms.Button Command1 { [DebuggerNonUserCode()] get { return _Command1; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                if (_Command1 != null)
                {
                    _Command1.MouseLeave -= Command1_MouseLeave;
                    _Command1.MouseEnter -= Command1_MouseEnter;
                    _Command1.Click -= Command1_Click;
                }

                _Command1 = value;
                if (_Command1 != null)
                {
                    _Command1.MouseLeave += Command1_MouseLeave;
                    _Command1.MouseEnter += Command1_MouseEnter;
                    _Command1.Click += Command1_Click;
                }
            }
        }

        public virtual System.Windows.Forms.GroupBox frSendFile { [DebuggerNonUserCode()] get { return _frSendFile; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _frSendFile = value; } }

        public virtual System.Windows.Forms.Button cmdBrowse { [DebuggerNonUserCode()] get { return _cmdBrowse; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                EventHandler eventHandler = cmdBrowse_Click;
                if (_cmdBrowse != null)
                {
                    _cmdBrowse.Click -= eventHandler;
                }

                _cmdBrowse = value;
                if (_cmdBrowse != null)
                {
                    _cmdBrowse.Click += eventHandler;
                }
            }
        }

        public virtual System.Windows.Forms.TextBox txtFileName { [DebuggerNonUserCode()] get { return _txtFileName; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _txtFileName = value; } }

        public virtual System.Windows.Forms.Button cmdSendFile { [DebuggerNonUserCode()] get { return _cmdSendFile; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                EventHandler eventHandler = cmdSendFile_Click;
                if (_cmdSendFile != null)
                {
                    _cmdSendFile.Click -= eventHandler;
                }

                _cmdSendFile = value;
                if (_cmdSendFile != null)
                {
                    _cmdSendFile.Click += eventHandler;
                }
            }
        }

        public virtual System.Windows.Forms.Label lblwait { [DebuggerNonUserCode()] get { return _lblwait; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _lblwait = value; } }

        public virtual System.Windows.Forms.TextBox txtTechnicianName { [DebuggerNonUserCode()] get { return _txtTechnicianName; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _txtTechnicianName = value; } }

        public virtual System.Windows.Forms.Label lblTechnician { [DebuggerNonUserCode()] get { return _lblTechnician; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _lblTechnician = value; } }

        private System.Windows.Forms.Panel pnltopPanel { [DebuggerNonUserCode()] get { return _pnltopPanel; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                if (_pnltopPanel != null)
                {
                    _pnltopPanel.MouseMove -= pnltopPanel_MouseMove;
                    _pnltopPanel.MouseUp -= pnltopPanel_MouseUp;
                    _pnltopPanel.MouseDown -= pnltopPanel_MouseDown;
                }

                _pnltopPanel = value;
                if (_pnltopPanel != null)
                {
                    _pnltopPanel.MouseMove += pnltopPanel_MouseMove;
                    _pnltopPanel.MouseUp += pnltopPanel_MouseUp;
                    _pnltopPanel.MouseDown += pnltopPanel_MouseDown;
                }
            }
        }

        private System.Windows.Forms.Panel pnlControls { [DebuggerNonUserCode()] get { return _pnlControls; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _pnlControls = value; } }

        private System.Windows.Forms.LinkLabel lbtnClose { [DebuggerNonUserCode()] get { return _lbtnClose; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                if (_lbtnClose != null)
                {
                    _lbtnClose.MouseLeave -= lbtnClose_MouseLeave;
                    _lbtnClose.MouseHover -= lbtnClose_MouseHover;
                    _lbtnClose.LinkClicked -= lbtnClose_LinkClicked;
                }

                _lbtnClose = value;
                if (_lbtnClose != null)
                {
                    _lbtnClose.MouseLeave += lbtnClose_MouseLeave;
                    _lbtnClose.MouseHover += lbtnClose_MouseHover;
                    _lbtnClose.LinkClicked += lbtnClose_LinkClicked;
                }
            }
        }

        private System.Windows.Forms.Label lblHeader { [DebuggerNonUserCode()] get { return _lblHeader; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set
            {
                if (_lblHeader != null)
                {
                    _lblHeader.MouseUp -= lblHeader_MouseUp;
                    _lblHeader.MouseMove -= lblHeader_MouseMove;
                    _lblHeader.MouseDown -= lblHeader_MouseDown;
                }

                _lblHeader = value;
                if (_lblHeader != null)
                {
                    _lblHeader.MouseUp += lblHeader_MouseUp;
                    _lblHeader.MouseMove += lblHeader_MouseMove;
                    _lblHeader.MouseDown += lblHeader_MouseDown;
                }
            }
        }

        private System.Windows.Forms.Button btnMinimize { [DebuggerNonUserCode()] get { return _btnMinimize; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _btnMinimize = value; } }

        private System.Windows.Forms.Button btnClose { [DebuggerNonUserCode()] get { return _btnClose; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _btnClose = value; } }

        internal virtual System.Windows.Forms.Panel pnlMain { [DebuggerNonUserCode()] get { return _pnlMain; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] [DebuggerNonUserCode()] set { _pnlMain = value; } }
    }
}
