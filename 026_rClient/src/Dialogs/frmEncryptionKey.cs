// The client's encryption key form, opened after frmRegistration (Register) and by CheckAndEncryptNewDatabase: the
// key that encrypts the backed-up files, entered twice. OK logs in to the backup server with the registration's
// server, username and password (the product login: USER/PASS encrypted with the key of the welcome banner, then
// ACCT); only an accepted login stores the registration and the key in Preferences (and the key in the Settings as
// Preferences saves it), so the registration gate stays closed until the server takes the account. A refused login
// closes the form: the registration form comes back.
using System;
using System.Linq;
using System.Windows.Forms;
using Dart.PowerTCP.Ftp;

namespace rClient
{
    public class frmEncryptionKey : rbDialog
    {
        private TextBox txtEncryptionKey;
        private TextBox txtConfirmKey;
        private Button btnOK;
        private Button btnCancel;

        public frmEncryptionKey() : base("keyform", "lblKeyHeader", "Encryption Key", 550, 260)
        {
            AddLabel(T("keyform", "lblKeyMsg", "Enter the encryption key for your backed up files. Keep it safe: your files cannot be restored without it."), 28, 12, 480, 40);
            AddLabel(T("keyform", "lblKey", "Encryption Key"), 86, 60, 339);
            txtEncryptionKey = AddText(89, 82, 353, true);
            AddLabel(T("keyform", "lblConfirmKey", "Confirm Encryption Key"), 86, 118, 339);
            txtConfirmKey = AddText(89, 140, 353, true);
            AddOKCancel("keyform", btnOK_Click, out btnOK, out btnCancel);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string sKey = txtEncryptionKey.Text.Trim();
            if (sKey == "")
            {
                Message(T("keyform", "KeyEmpty", "Please enter an encryption key."));
                return;
            }
            if (sKey.Contains(" "))
            {
                Message(T("keyform", "KeySpace", "You can not have a space in the encryption key. Please enter a valid key."));
                return;
            }
            if (sKey != txtConfirmKey.Text.Trim())
            {
                Message(T("keyform", "KeyMatch", "The encryption keys entered do not match. Please confirm your key."));
                return;
            }
            sKey = Common.FitKey(sKey, Preferences.EncryptMethod);
            if (sKey == null)
            {
                Message(T("keyform", "KeyLength", "The encryption key is too long for the encryption method. Please enter a shorter key."));
                return;
            }
            // the registration's values: plain from frmRegistration, stored (encrypted) ones from CheckAndEncryptNewDatabase
            string sURL = Crypto.StringCheckAndDecrypt(frmRegistration.BACKUP_SERVER_URL ?? "").Trim();
            string sUser = Crypto.StringCheckAndDecrypt(frmRegistration.USERNAME ?? "").Trim();
            string sPassword = Crypto.StringCheckAndDecrypt(frmRegistration.PASSWORD ?? "").Trim();
            string sAccount = Crypto.StringCheckAndDecrypt(frmRegistration.AUTHENTICATION ?? "").Trim();
            string sPort = Preferences.FTPPort;
            int c = sURL.LastIndexOf(':');
            if (c > 0 && int.TryParse(sURL.Substring(c + 1), out int iPort))
            {
                sPort = iPort.ToString();
                sURL = sURL.Substring(0, c);
            }
            if (!int.TryParse(sPort, out int port) || port <= 0) port = 21;

            Cursor = Cursors.WaitCursor;
            string sError = ServerLogin(sURL, port, sUser, sPassword, sAccount);
            Cursor = Cursors.Default;
            if (sError != "")
            {
                Logs.WriteLog("frmEncryptionKey login failed: " + sError, 0, 0);
                Message(T("keyform", "LoginFailed", "The Backup Server did not accept the registration") + ":" + Environment.NewLine + sError);
                // back to the registration form to correct it: the registration gate starts the client again
                DialogResult = DialogResult.Retry;
                Close();
                return;
            }
            DBModule.Execute("UPDATE [Preferences] SET [ServerURL] = @p0, [FTPURL] = @p0, [FTPPort] = @p1, [UserLogin] = @p2, [FTPLogin] = @p2, [UserPassword] = @p3, [FTPPassword] = @p3, [Authentication] = @p4, [EncryptPW] = @p5",
                Common.EncryptAndCheck(sURL), port.ToString(), Common.EncryptAndCheck(sUser), Common.EncryptAndCheck(sPassword), Common.EncryptAndCheck(sAccount), Common.EncryptAndCheck(sKey));
            DBModule.LoadPreferences();
            Common.SaveRegValues(false);
            // the new key's escrow file, as the registration gate writes it for a key it makes (CreateEscrow); the engine sends it
            Application.OpenForms.OfType<frmRbclient>().FirstOrDefault()?.CreateEscrow(sKey);
            Global.RequestKey = false;
            Logs.WriteLog("Registration saved for " + sUser + " at " + sURL + ":" + port, 0, 0);
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>The product login to the backup server; "" when it is accepted, else the server's reply or the error.</summary>
        public static string ServerLogin(string sServer, int iPort, string sUser, string sPassword, string sAccount)
        {
            Ftp ftp = new Ftp();
            try
            {
                ftp.Timeout = 30;
                Response r = ftp.RawConnect(sServer, iPort);
                if (r.Code != 220) return r.ToString().Trim();
                string sLogin = sUser, sPass = sPassword;
                int k = r.Text.LastIndexOf("\u00ff\u00ff");
                if (k >= 0)
                {
                    // the banner carries the session key times 13 after two 0xFF characters
                    string sKey = (Convert.ToInt64(r.Text.Substring(k + 2).Trim()) / 13).ToString();
                    RBSysLibNet82.cCryptoSys crypto = new RBSysLibNet82.cCryptoSys();
                    sLogin = crypto.stringEncrypt(sUser + "$V." + Application.ProductVersion, sKey);
                    sPass = crypto.stringEncrypt(sPassword, sKey);
                }
                ftp.SendCommand("USER " + sLogin);
                string sReply = ftp.SendCommand("PASS " + sPass);
                if (sReply.StartsWith("332")) sReply = ftp.SendCommand("ACCT " + sAccount);
                return sReply.StartsWith("230") ? "" : sReply.Trim();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                try { ftp.Close(); } catch (Exception) { }
            }
        }

        /// <summary>Cancel or X: as frmRegistration's, the client closes when the registration gate opened the form.</summary>
        protected override void lbtnClose_LinkClicked()
        {
            if (MessageBox.Show(T("keyform", "CancelMsg", "Are you sure you want to cancel registration ?"), Global.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            base.lbtnClose_LinkClicked();
            if (frmRegistration.WM_Registration)
            {
                Application.ExitThread();
                Environment.Exit(0);
            }
        }
    }
}
