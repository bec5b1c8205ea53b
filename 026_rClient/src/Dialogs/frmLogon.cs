// The client lock's password, asked before Preferences, Cloud Backup Options and Print Recovery Information: the
// override password of the Preferences, or the account's password. A right one is left in Global.mLoggedInPW (the
// callers' only sign of success); a wrong one is refused and leaves it empty.
using System;
using System.Windows.Forms;

namespace rClient
{
    public class frmLogon : rbDialog
    {
        public TextBox txtPassword;
        private Button btnOK;
        private Button btnCancel;

        public frmLogon() : base("Logon", "lblHeader", "Logon", 400, 140)
        {
            Global.mLoggedInPW = string.Empty;
            AddLabel(T("Logon", "lblPassword", "Enter the password"), 20, 15, 350);
            txtPassword = AddText(23, 40, 345, true);
            AddOKCancel("Logon", btnOK_Click, out btnOK, out btnCancel);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DBModule.LoadPreferences();
            string sPassword = txtPassword.Text;
            if (sPassword != "" && (sPassword == Preferences.OverridePW || sPassword == Preferences.UserPassword))
            {
                Global.mLoggedInPW = sPassword;
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            Global.mLoggedInPW = string.Empty;
            Logs.WriteLog("Logon: wrong password", 0, 0);
            Message(T("Logon", "strMSG1", "The password is not correct."));
            txtPassword.Text = "";
            txtPassword.Focus();
        }
    }
}
