// The registration wizard that Program.Main starts (missing from the first commit), written in the style of rbClient's
// frmRegistration: server URL, user and password are checked by a login at the backup server (the login 028 sends);
// on success the catalog's Preferences and the Settings key get what the client and the backup engine read.
using System;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using RBSysLibNet82;

namespace rbRegWizard
{
    public class Form1 : Form
    {
        private Panel pnltopPanel;
        private Label lblHeader;
        private LinkLabel lbtnClose;
        private Panel pnlMain;
        private Label lblServerURL;
        private TextBox txtServerURL;
        private Label lblUsername;
        private TextBox txtUsername;
        private Label lblPassword;
        private TextBox txtPassword;
        private Button cmdAdvanced;
        private Button cmdRegister;
        private Button cmdCancel;
        /// <summary>frmAdvSettings hides itself on OK and Cancel, so the one instance is shown again.</summary>
        private frmAdvSettings frmAdv = null;

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                Common.ReadAllRegistry();
                RBCommon.RKey r = new RBCommon.RKey();
                // Settings-key values are read before any control is styled or any login can run;
                // missing values default to "True" for passive mode and "30" for the timeout, and
                // Login later uses both.
                Global.AO_UsePassive = r.GetRegKeyValue(RBCommon.RKey.REMOTE_BACKUP_SETTINGS, "UsePassive", "True").ToLower() == "true";
                Global.AO_Timeout = r.GetRegKeyValue(RBCommon.RKey.REMOTE_BACKUP_SETTINGS, "Timeout", "30");
                ControlStyle();

                // Filling the URL box fires txtField_TextChanged, but the user and password boxes
                // are still empty, so Register stays disabled.
                DBModule.LoadPreferences();
                if (!string.IsNullOrEmpty(rClient.Preferences.ServerURL))
                    txtServerURL.Text = rClient.Preferences.ServerURL;
                cmdRegister.Enabled = false;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Form1_Load() " + ex.Message, 0, 0);
            }
        }

        protected void ControlStyle()
        {
            pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;
            lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
            lblHeader.Font = colors.FONT_TOPBAR;
            lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
            lbtnClose.Font = colors.FONT_CLOSE_BTN;
            this.BackColor = colors.FORE_COLOR_RGB;
        }

        /// <summary>Register is enabled only when every box holds non-whitespace text (frmRegistration's rule).</summary>
        private void txtField_TextChanged(object sender, EventArgs e)
        {
            cmdRegister.Enabled = txtServerURL.Text.Trim() != "" && txtUsername.Text.Trim() != "" && txtPassword.Text.Trim() != "";
        }

        private void cmdAdvanced_Click(object sender, EventArgs e)
        {
            // The one dialog is created on first use and shown again on later clicks.
            if (frmAdv == null)
                frmAdv = new frmAdvSettings();
            frmAdv.ShowDialog(this);
        }

        private void cmdRegister_Click(object sender, EventArgs e)
        {
            // The URL is split at its last colon, so "host:2121" gives host "host" and port
            // "2121". With no colon, or a colon only at index 0, the whole text is the host and
            // the port is "21".
            string sURL = txtServerURL.Text.Trim(), sHost = sURL, sPort = "21";
            int i = sURL.LastIndexOf(':');
            if (i > 0)
            {
                sHost = sURL.Substring(0, i);
                sPort = sURL.Substring(i + 1);
            }

            // Login turns failures into reply text instead of throwing, so a bad port or an
            // unreachable host ends up in the message below.
            string sReply = Login(sHost, sPort, txtUsername.Text.Trim(), txtPassword.Text.Trim());
            Logs.WriteLog("Registration login: " + sReply, 0, 0);
            // Only a reply starting with the 230 code counts as success; any other reply is shown,
            // and nothing is saved.
            if (!sReply.StartsWith("230"))
            {
                MessageBox.Show("Registration failed: " + sReply, lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                SaveRegistration(sHost, sPort, txtUsername.Text.Trim(), txtPassword.Text.Trim());
                // Setting DialogResult to OK before closing lets the caller tell a completed
                // registration from Cancel or X.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("cmdRegister_Click() " + ex.Message, 0, 0);
                MessageBox.Show("Registration failed: " + ex.Message, lblHeader.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// The backup server login as 028's ConnectToServer/Login send it: the key is the number after the banner's two
        /// 0xFF characters divided by 13; the account reply (230 logged in, else 334/530/531/536/538) is returned.
        /// </summary>
        private string Login(string sHost, string sPort, string sUser, string sPass)
        {
            // A new client is made for each attempt and is closed in the finally block, whatever
            // the outcome.
            Dart.PowerTCP.Ftp.Ftp ftp = new Dart.PowerTCP.Ftp.Ftp();
            try
            {
                ftp.Passive = Global.AO_UsePassive;
                // The timeout is applied only when it parses as a positive integer; otherwise the
                // component keeps its own default.
                if (int.TryParse(Global.AO_Timeout, out int t) && t > 0) ftp.Timeout = t;
                string sWWW = ftp.RawConnect(sHost, Convert.ToInt32(sPort)).Text;
                int pos = sWWW.LastIndexOf("\u00ff\u00ff");
                // The key is the text after the last pair of 0xFF characters, divided by 13 with
                // integer division. A banner ending in " 1300" gives "100", and so does " 1305".
                string sKey = (Convert.ToInt64(sWWW.Substring(pos + 2).Trim()) / 13).ToString();
                cCryptoSys lib = new cCryptoSys();
                // REIN resets the session, then USER, PASS and ACCT go in that order. USER carries
                // the encrypted name plus "$V." and the version, followed by the plain key; only
                // the ACCT reply is returned.
                ftp.SendCommand("REIN");
                ftp.SendCommand("USER " + lib.stringEncrypt(sUser + "$V." + RBCommon.RKey.SVERSION, sKey) + "x$$@$$" + sKey);
                ftp.SendCommand("PASS " + lib.stringEncrypt(sPass, sKey));
                return ftp.SendCommand("ACCT " + rClient.Preferences.Authentication);
            }
            catch (Exception ex)
            {
                int r = ex.Message.IndexOf("Response: ");
                // The text after "Response: " is kept, so "... Response: 530 Not logged in"
                // becomes "530 Not logged in" and the 230 check in cmdRegister_Click can read the
                // code.
                return r >= 0 ? ex.Message.Substring(r + 10).Trim() : ex.Message;
            }
            finally
            {
                ftp.Close();
            }
        }

        /// <summary>
        /// What the client reads after registration: Preferences server, login and password (encrypted as rbClient
        /// stores them; the engine's FTP login and port too) with EncryptPW AUTOMATIC in place of DEMO, and the
        /// Advanced settings in the Settings key.
        /// </summary>
        private void SaveRegistration(string sHost, string sPort, string sUser, string sPass)
        {
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DBModule.CatalogPath))
            using (OleDbCommand cmd = new OleDbCommand("UPDATE [Preferences] SET [ServerURL] = ?, [UserLogin] = ?, [UserPassword] = ?, [FTPLogin] = ?, [FTPPassword] = ?, [FTPPort] = ?, [EncryptPW] = ?", c))
            {
                // OleDb parameters are positional, so their order must match the ? marks. The
                // host, user, password, user and password are encrypted; the port and "AUTOMATIC"
                // are stored as plain text.
                foreach (string s in new[] { sHost, sUser, sPass, sUser, sPass })
                    cmd.Parameters.AddWithValue("?", Crypto.StringEncrypt_DotNet(s));
                cmd.Parameters.AddWithValue("?", sPort);
                cmd.Parameters.AddWithValue("?", "AUTOMATIC");
                c.Open();
                cmd.ExecuteNonQuery();
            }
            // This runs only after the catalog update succeeds. A database exception skips it and
            // reaches cmdRegister_Click.
            RBCommon.RKey r = new RBCommon.RKey();
            r.SetRegKeyValue(RBCommon.RKey.REMOTE_BACKUP_SETTINGS, "UsePassive", Global.AO_UsePassive ? "True" : "False");
            r.SetRegKeyValue(RBCommon.RKey.REMOTE_BACKUP_SETTINGS, "Timeout", Global.AO_Timeout);
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Closes without setting DialogResult to OK, so nothing is saved.
            Close();
        }

        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The form has no border: the top panel with its "X" link takes the place of the title
        /// bar. Register starts disabled until all three boxes hold text.
        /// </summary>
        private void InitializeComponent()
        {
            pnltopPanel = new Panel { Location = new Point(0, 0), Size = new Size(450, 30) };
            lblHeader = new Label { AutoSize = true, Location = new Point(10, 5), Text = "Remote Backup - Registration Wizard" };
            lbtnClose = new LinkLabel { AutoSize = true, Location = new Point(425, 6), Text = "X", LinkBehavior = LinkBehavior.NeverUnderline };
            lbtnClose.LinkClicked += lbtnClose_LinkClicked;
            pnltopPanel.Controls.Add(lblHeader);
            pnltopPanel.Controls.Add(lbtnClose);

            pnlMain = new Panel { BackColor = Color.White, Location = new Point(2, 30), Size = new Size(446, 238) };
            lblServerURL = new Label { Location = new Point(40, 15), Size = new Size(360, 18), Text = "Backup Server URL" };
            txtServerURL = new TextBox { Location = new Point(40, 35), Size = new Size(360, 20), TabIndex = 0 };
            lblUsername = new Label { Location = new Point(40, 65), Size = new Size(360, 18), Text = "Username" };
            txtUsername = new TextBox { Location = new Point(40, 85), Size = new Size(360, 20), TabIndex = 1 };
            lblPassword = new Label { Location = new Point(40, 115), Size = new Size(360, 18), Text = "Password" };
            txtPassword = new TextBox { Location = new Point(40, 135), Size = new Size(360, 20), TabIndex = 2, UseSystemPasswordChar = true };
            cmdAdvanced = new Button { FlatStyle = FlatStyle.Flat, Location = new Point(40, 185), Size = new Size(110, 28), TabIndex = 3, Text = "&Advanced..." };
            cmdRegister = new Button { FlatStyle = FlatStyle.Flat, Location = new Point(170, 185), Size = new Size(110, 28), TabIndex = 4, Text = "&Register", Enabled = false };
            cmdCancel = new Button { FlatStyle = FlatStyle.Flat, Location = new Point(290, 185), Size = new Size(110, 28), TabIndex = 5, Text = "&Cancel" };
            txtServerURL.TextChanged += txtField_TextChanged;
            txtUsername.TextChanged += txtField_TextChanged;
            txtPassword.TextChanged += txtField_TextChanged;
            cmdAdvanced.Click += cmdAdvanced_Click;
            cmdRegister.Click += cmdRegister_Click;
            cmdCancel.Click += cmdCancel_Click;
            pnlMain.Controls.AddRange(new Control[] { lblServerURL, txtServerURL, lblUsername, txtUsername, lblPassword, txtPassword, cmdAdvanced, cmdRegister, cmdCancel });

            ClientSize = new Size(450, 270);
            Controls.Add(pnlMain);
            Controls.Add(pnltopPanel);
            FormBorderStyle = FormBorderStyle.None;
            Name = "Form1";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Remote Backup - Registration Wizard";
            Load += Form1_Load;
        }
    }
}
