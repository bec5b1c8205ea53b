// frmSqlServerLogin: the login of the SQL Server plug-in node. SQLConnect opens Global.ADODBConnection (ADODB, on the
// SQL Server that Global.SQL_ConnectionString names, which LoadSQLDatabases reads again through OleDb) and keeps the
// login in the set's SetNames row (SQLInstance as it is, SQLUser and SQLPass with the CryptoSys string cipher), as
// Zalrovel and DBModule.LoadSQLParameters read it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace rClient
{
    public class frmSqlServerLogin : Form
    {
        private readonly ComboBox cmbServer = new ComboBox();
        private readonly TextBox txtUser = new TextBox(), txtPassword = new TextBox { UseSystemPasswordChar = true };

        public frmSqlServerLogin()
        {
            Text = "SQL Server";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(300, 130);
            string[] labels = { "Server", "User", "Password" };
            Control[] boxes = { cmbServer, txtUser, txtPassword };
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + i * 28), AutoSize = true });
                boxes[i].SetBounds(90, 10 + i * 28, 200, 20);
                Controls.Add(boxes[i]);
            }
            Button btnOK = new Button { Text = "OK", Location = new Point(130, 95) };
            Button btnCancel = new Button { Text = "Cancel", Location = new Point(215, 95), DialogResult = DialogResult.Cancel };
            btnOK.Click += (s, e) =>
            {
                if (SQLConnect(cmbServer.Text.Trim(), txtUser.Text.Trim(), txtPassword.Text, Global.StartupSetID))
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Load += (s, e) =>
            {
                // the instances installed on this machine
                try { cmbServer.Items.AddRange(new rbInstances.Instances().GetInstances()); } catch (Exception ex) { Logs.WriteLog("Excp(frmSqlServerLogin) " + ex.Message, 0, 0); }
                cmbServer.Text = Global.SQLDBServer;
                txtUser.Text = Global.SQLDBUsername;
                txtPassword.Text = Global.SQLDBPassword;
            };
        }

        /// <summary>Connects to the server and saves the login; on failure the error is logged and (bShowMessage) shown.</summary>
        public bool SQLConnect(string sServer, string sUser, string sPassword, int lngSetID, bool bShowMessage = true)
        {
            try
            {
                if (Global.ADODBConnection != null && Global.ADODBConnection.State == Global.rADOConst.adStateOpen)
                    Global.ADODBConnection.Close();
                Global.ADODBConnection = null;
                Global.SQL_ConnectionString = "Provider=SQLOLEDB;Data Source=" + sServer + ";User ID=" + sUser + ";Password=" + sPassword;
                ADODB.Connection cnn = new ADODB.Connection();
                cnn.Open(Global.SQL_ConnectionString);
                Global.ADODBConnection = cnn;
                Global.SQLDBServer = sServer;
                Global.SQLDBUsername = sUser;
                Global.SQLDBPassword = sPassword;
                DBModule.Execute("UPDATE [SetNames] SET [SQLInstance] = @p0, [SQLUser] = @p1, [SQLPass] = @p2 WHERE [ID] = @p3",
                    sServer, RBCommon.RKey.StringEncrypt(sUser), RBCommon.RKey.StringEncrypt(sPassword), lngSetID);
                return true;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SQLConnect) " + ex.Message, 0, 0);
                if (bShowMessage)
                    MessageBox.Show("Unable to connect to " + sServer + ": " + ex.Message, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
