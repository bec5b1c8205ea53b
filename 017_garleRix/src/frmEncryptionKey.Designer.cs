// The wizard's designer code, missing from the first commit (no .Designer.cs, no .resx): the controls that
// frmEncryptionKey declares, placed as SetLocation's "English US" case sets them (the others inferred from their
// neighbours), and the handlers wired. The captions come from Loadculture.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;

namespace garleRix
{
    public partial class frmEncryptionKey
    {
        private static T Put<T>(Control parent, T c, int x, int y, int w, int h) where T : Control
        {
            if ((c is Label && !(c is LinkLabel)) || c is RadioButton || c is CheckBox) c.AutoSize = true;
            c.Bounds = new Rectangle(x, y, w, h);
            parent.Controls.Add(c);
            return c;
        }

        private void InitializeComponent()
        {
            components = new Container();
            fldrBrowserDlg = new FolderBrowserDialog();
            ftpClient = new Ftp();
            ftpClient.Trace += ftpClient_Trace;
            SuspendLayout();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(760, 444);
            Text = "Restore Agent";

            // edge lines and title bar
            pnlTop = Put(this, new Panel(), 0, 0, 761, 1);
            pnlBottom = Put(this, new Panel(), 0, 443, 761, 1);
            pnlLeftPanel = Put(this, new Panel(), 0, -3, 1, 446);
            pnlRightPanel = Put(this, new Panel(), 759, -9, 1, 453);
            pnltopPanel = Put(this, new Panel(), 0, 1, 760, 39);
            lblHeader = Put(pnltopPanel, new Label(), 11, 9, 300, 20);
            pnlControls = Put(pnltopPanel, new Panel(), 679, 9, 78, 23);
            lbtnHelp = Put(pnlControls, new LinkLabel { Text = "?", TextAlign = ContentAlignment.MiddleCenter }, 0, 0, 26, 23);
            lbtnMinimize = Put(pnlControls, new LinkLabel { Text = "-", TextAlign = ContentAlignment.MiddleCenter }, 26, 0, 26, 23);
            lbtnClose = Put(pnlControls, new LinkLabel { Text = "X", TextAlign = ContentAlignment.MiddleCenter }, 52, 0, 26, 23);
            btnMinimize = Put(pnltopPanel, new Button { Text = "-", FlatStyle = FlatStyle.Flat, Visible = false }, 620, 9, 26, 23);
            btnClose = Put(pnltopPanel, new Button { Text = "X", FlatStyle = FlatStyle.Flat, Visible = false }, 648, 9, 26, 23);

            pnlMain = Put(this, new Panel(), 1, 40, 758, 403);
            grpWebInput = Put(pnlMain, new GroupBox(), 18, 14, 724, 344);
            grpRestore = Put(pnlMain, new GroupBox(), 18, 14, 724, 344);
            grpProgress = Put(pnlMain, new GroupBox(), 18, 14, 724, 344);
            btnBack = Put(pnlMain, new Button(), 18, 365, 75, 26);
            btnNext = Put(pnlMain, new Button(), 583, 366, 75, 25);
            btnCancel = Put(pnlMain, new Button(), 667, 366, 75, 25);

            // stage 1: how the key is given
            rdBtnKeyFile = Put(grpWebInput, new RadioButton(), 188, 102, 300, 17);
            lblKeyFileLocation = Put(grpWebInput, new Label(), 204, 130, 200, 13);
            txtWebKeyLocation = Put(grpWebInput, new TextBox(), 207, 150, 195, 20);
            btnWebBrowseKey = Put(grpWebInput, new Button(), 408, 150, 129, 22);
            rdManualBtn = Put(grpWebInput, new RadioButton(), 188, 206, 300, 17);

            // stage 2: catalog database, server or local folder, SQL Server
            gbDB = Put(grpRestore, new GroupBox(), 10, 10, 704, 42);
            lblDB = Put(gbDB, new Label(), 261, 16, 60, 13);
            rbAccess = Put(gbDB, new RadioButton(), 331, 15, 60, 17);
            rbSQL = Put(gbDB, new RadioButton(), 397, 15, 60, 17);
            lblClientSQLVersion = Put(gbDB, new Label(), 470, 16, 200, 13);

            gbFTP = Put(grpRestore, new GroupBox(), 10, 58, 276, 276);
            lblFTPURL = Put(gbFTP, new Label(), 48, 30, 70, 13);
            txtFTPURL = Put(gbFTP, new TextBox(), 126, 27, 140, 20);
            lblFTPPort = Put(gbFTP, new Label(), 45, 63, 70, 13);
            txtFTPPort = Put(gbFTP, new TextBox(), 126, 60, 140, 20);
            lblUser = Put(gbFTP, new Label(), 80, 96, 40, 13);
            txtFTPUser = Put(gbFTP, new TextBox(), 126, 94, 140, 20);
            lblPassword = Put(gbFTP, new Label(), 57, 131, 60, 13);
            txtFTPPassword = Put(gbFTP, new TextBox { PasswordChar = '*' }, 126, 128, 140, 20);
            lblFTPAccountGroup = Put(gbFTP, new Label(), 75, 168, 40, 13);
            txtFTPAccountGroup = Put(gbFTP, new TextBox(), 126, 165, 140, 20);
            lblKey = Put(gbFTP, new Label(), 28, 204, 90, 13);
            txtKey = Put(gbFTP, new TextBox(), 126, 201, 140, 20);
            txtEKey = Put(gbFTP, new TextBox { PasswordChar = '*' }, 126, 201, 140, 20);
            chkAscii = Put(gbFTP, new CheckBox { Visible = false }, 31, 238, 100, 17);
            rbAsciiFormat = Put(gbFTP, new RadioButton(), 31, 238, 55, 17);
            rbHexFormat = Put(gbFTP, new RadioButton(), 93, 238, 55, 17);
            btnAdvanced = Put(gbFTP, new Button(), 155, 234, 91, 25);

            // local restore: takes gbFTP's place
            grpInput = Put(grpRestore, new GroupBox(), 10, 58, 276, 276);
            lblRoot = Put(grpInput, new Label(), 10, 25, 200, 13);
            txtRoot = Put(grpInput, new TextBox(), 10, 43, 220, 20);
            btnBrowseRoot = Put(grpInput, new Button { Text = "..." }, 236, 42, 30, 22);
            lblEncryptionKey = Put(grpInput, new Label(), 10, 80, 200, 13);
            txtEncryptionKey = Put(grpInput, new TextBox(), 10, 98, 256, 20);
            txtEnKey = Put(grpInput, new TextBox { PasswordChar = '*' }, 10, 98, 256, 20);
            rbAscii = Put(grpInput, new RadioButton(), 10, 128, 100, 17);
            rbHex = Put(grpInput, new RadioButton(), 130, 128, 100, 17);
            chkText = Put(grpInput, new CheckBox { Visible = false }, 10, 128, 100, 17);
            lblTemp = Put(grpInput, new Label { Visible = false }, 10, 160, 200, 13);
            txtTemp = Put(grpInput, new TextBox { Visible = false }, 10, 178, 220, 20);
            btnBrowseTemp = Put(grpInput, new Button { Text = "...", Visible = false }, 236, 177, 30, 22);
            lblEncryptMethod = Put(grpInput, new Label { Visible = false }, 10, 160, 200, 13);
            cmbEncrytMethod = Put(grpInput, new ComboBox { Visible = false }, 10, 178, 220, 21);
            btnKeyFile = Put(grpInput, new Button { Visible = false }, 10, 234, 91, 25);
            btnLocalAdvanced = Put(grpInput, new Button(), 155, 234, 91, 25);

            gbSQL = Put(grpRestore, new GroupBox(), 294, 58, 420, 276);
            lblSQLServerName = Put(gbSQL, new Label(), 45, 29, 60, 13);
            cmbListofInstances = Put(gbSQL, new ComboBox(), 111, 26, 290, 21);
            txtSQLServerName = new TextBox();
            rbUseWindowsAuthendication = Put(gbSQL, new RadioButton(), 111, 60, 150, 17);
            rbUseSQLAuthendication = Put(gbSQL, new RadioButton(), 273, 60, 140, 17);
            lblSQLUsername = Put(gbSQL, new Label(), 34, 96, 70, 13);
            txtSQLUsername = Put(gbSQL, new TextBox(), 111, 93, 290, 20);
            lblSQLPassword = Put(gbSQL, new Label(), 38, 132, 70, 13);
            txtSQLPassword = Put(gbSQL, new TextBox { PasswordChar = '*' }, 111, 129, 290, 20);
            lblSQLDatabase = Put(gbSQL, new Label(), 40, 168, 70, 13);
            txtSQLDatabase = Put(gbSQL, new TextBox(), 111, 165, 290, 20);
            lblSQLDataFilePath = Put(gbSQL, new Label(), 18, 203, 90, 13);
            txtSQLDataFilePath = Put(gbSQL, new TextBox(), 111, 200, 290, 20);
            lblSQLVersion = Put(gbSQL, new Label(), 18, 232, 390, 13);
            lblSQLInfo = Put(gbSQL, new Label { Visible = false }, 18, 250, 390, 13);
            lblReason = Put(grpProgress, new Label { Visible = false }, 10, 205, 700, 60);
            lblReason.AutoSize = false;
            lblReason.Size = new Size(700, 60);

            lblProgress = Put(grpProgress, new Label(), 7, 149, 700, 13);
            prgDisaster = Put(grpProgress, new ProgressBar(), 10, 173, 704, 23);

            // handlers
            Load += frmEncryptionKey_Load;
            pnltopPanel.MouseDown += pnltopPanel_MouseDown; pnltopPanel.MouseMove += pnltopPanel_MouseMove; pnltopPanel.MouseUp += pnltopPanel_MouseUp;
            lblHeader.MouseDown += lblHeader_MouseDown; lblHeader.MouseMove += lblHeader_MouseMove; lblHeader.MouseUp += lblHeader_MouseUp;
            lbtnHelp.LinkClicked += lbtnHelp_LinkClicked; lbtnHelp.MouseHover += lbtnHelp_MouseHover; lbtnHelp.MouseLeave += lbtnHelp_MouseLeave;
            lbtnMinimize.LinkClicked += lbtnMinimize_LinkClicked; lbtnMinimize.MouseHover += lbtnMinimize_MouseHover; lbtnMinimize.MouseLeave += lbtnMinimize_MouseLeave;
            lbtnClose.LinkClicked += lbtnClose_LinkClicked; lbtnClose.MouseHover += lbtnClose_MouseHover; lbtnClose.MouseLeave += lbtnClose_MouseLeave;
            btnMinimize.Click += btnMinimize_Click;
            btnClose.Click += btnClose_Click;
            btnBack.Click += btnBack_Click; btnBack.MouseEnter += btnBack_MouseEnter; btnBack.MouseLeave += btnBack_MouseLeave;
            btnNext.Click += btnNext_Click; btnNext.MouseEnter += btnNext_MouseEnter; btnNext.MouseLeave += btnNext_MouseLeave;
            btnCancel.Click += btnCancel_Click; btnCancel.MouseEnter += btnCancel_MouseEnter; btnCancel.MouseLeave += btnCancel_MouseLeave;
            btnWebBrowseKey.Click += btnWebBrowseKey_Click; btnWebBrowseKey.MouseEnter += btnWebBrowseKey_MouseEnter; btnWebBrowseKey.MouseLeave += btnWebBrowseKey_MouseLeave;
            btnAdvanced.Click += btnAdvanced_Click; btnAdvanced.MouseEnter += btnAdvanced_MouseEnter; btnAdvanced.MouseLeave += btnAdvanced_MouseLeave;
            btnLocalAdvanced.Click += btnLocalAdvanced_Click;
            btnBrowseRoot.Click += btnBrowseRoot_Click;
            btnBrowseTemp.Click += btnBrowseTemp_Click;
            btnKeyFile.Click += btnKeyFile_Click;
            rdBtnKeyFile.CheckedChanged += rdBtnKeyFile_CheckedChanged;
            rdManualBtn.CheckedChanged += rdManualBtn_CheckedChanged;
            rbAccess.CheckedChanged += rbAccess_CheckedChanged;
            rbSQL.CheckedChanged += rbSQL_CheckedChanged;
            rbAsciiFormat.CheckedChanged += rbAsciiFormat_CheckedChanged;
            rbHexFormat.CheckedChanged += rbHexFormat_CheckedChanged;
            rbAscii.CheckedChanged += rbAscii_CheckedChanged;
            rbHex.CheckedChanged += rbHex_CheckedChanged;
            rbUseWindowsAuthendication.CheckedChanged += rbUseWindowsAuthendication_CheckedChanged;
            rbUseSQLAuthendication.CheckedChanged += rbUseSQLAuthendication_CheckedChanged;
            cmbListofInstances.SelectedIndexChanged += cmbListofInstances_SelectedIndexChanged;
            ResumeLayout(false);
        }
    }
}
