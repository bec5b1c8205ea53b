// frmExch2010Login: the login of the Exchange Server plug-in node: server, user (domain\user) and password, connected
// and saved through ExchangeServer.Exch2010Connect (a failure shows the session's message).
using System.Drawing;
using System.Windows.Forms;

namespace rClient
{
    public class frmExch2010Login : Form
    {
        /// <summary>
        /// Only the server and user are filled in when the form loads. The password box starts
        /// empty and masks what is typed.
        /// </summary>
        private readonly TextBox txtServer = new TextBox(), txtUser = new TextBox(), txtPassword = new TextBox { UseSystemPasswordChar = true };

        public frmExch2010Login()
        {
            Text = "Exchange Server";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(300, 130);
            string[] labels = { "Server", "User", "Password" };
            TextBox[] boxes = { txtServer, txtUser, txtPassword };
            // One label and one box per row, 28 pixels apart, so the boxes sit at y 10, 38 and 66.
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + i * 28), AutoSize = true });
                boxes[i].SetBounds(90, 10 + i * 28, 200, 20);
                Controls.Add(boxes[i]);
            }
            Button btnOK = new Button { Text = "OK", Location = new Point(130, 95) };
            // Cancel closes the dialog through its DialogResult without trying to connect.
            Button btnCancel = new Button { Text = "Cancel", Location = new Point(215, 95), DialogResult = DialogResult.Cancel };
            btnOK.Click += (s, e) =>
            {
                // The dialog closes with OK only when Exch2010Connect returns true; otherwise it
                // stays open so the values can be corrected. The password is passed untrimmed,
                // unlike the server and user.
                if (ExchangeServer.Exch2010Connect(txtServer.Text.Trim(), txtUser.Text.Trim(), txtPassword.Text, true, true))
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Load += (s, e) =>
            {
                // The stored Exchange parameters are loaded first, so objExch2010 holds them
                // before its server and user names are copied into the boxes.
                ExchangeServer.LoadExchParams();
                txtServer.Text = ExchangeServer.objExch2010.ExchServerName;
                txtUser.Text = ExchangeServer.objExch2010.ExchUserName;
            };
        }
    }
}
