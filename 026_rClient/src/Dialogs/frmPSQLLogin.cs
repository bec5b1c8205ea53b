// frmPSQLLogin: the login of the PostgreSQL and MySQL plug-in nodes (Global.PSQLServer or Global.MySQLServer names
// the server). Connect opens Global.PSQLConnection or Global.MySQLConnection (Npgsql, MySql.Data) and keeps the login
// in the set's SetNames row (PSQL*/MySQL* columns: server and port as they are, user and password with the CryptoSys
// string cipher, as Zalrovel reads them).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace rClient
{
    public class frmPSQLLogin : Form
    {
        /// <summary>
        /// Four fields laid out in rows 28 pixels apart; the password box masks what is typed.
        /// </summary>
        private readonly TextBox txtServer = new TextBox(), txtPort = new TextBox(), txtUser = new TextBox(), txtPassword = new TextBox { UseSystemPasswordChar = true };

        public frmPSQLLogin()
        {
            Text = "Login";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(300, 160);
            string[] labels = { "Server", "Port", "User", "Password" };
            TextBox[] boxes = { txtServer, txtPort, txtUser, txtPassword };
            for (int i = 0; i < boxes.Length; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, 13 + i * 28), AutoSize = true });
                boxes[i].SetBounds(90, 10 + i * 28, 200, 20);
                Controls.Add(boxes[i]);
            }
            Button btnOK = new Button { Text = "OK", Location = new Point(130, 125) };
            Button btnCancel = new Button { Text = "Cancel", Location = new Point(215, 125), DialogResult = DialogResult.Cancel };
            btnOK.Click += (s, e) =>
            {
                // The login is saved for the current set, and the dialog stays open when Connect
                // returns false.
                if (Connect(txtServer.Text.Trim(), txtUser.Text.Trim(), txtPassword.Text, txtPort.Text.Trim(), Global.StartupSetID))
                    DialogResult = DialogResult.OK;
            };
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Load += (s, e) =>
            {
                // The boxes are filled on Load rather than in the constructor, so
                // Global.PSQLServer must be set before the form is shown. It picks the caption and
                // the stored values of one server kind.
                Text = Global.PSQLServer ? Global.PSQL_DisplayName : Global.MySQL_DisplayName;
                txtServer.Text = Global.PSQLServer ? Global.PSQLDBServer : Global.MySQLDBServer;
                txtPort.Text = Global.PSQLServer ? Global.PSQLDBPort : Global.MySQLDBPort;
                txtUser.Text = Global.PSQLServer ? Global.PSQLDBUsername : Global.MySQLDBUsername;
                txtPassword.Text = Global.PSQLServer ? Global.PSQLDBPassword : Global.MySQLDBPassword;
            };
        }

        /// <summary>
        /// Opens the connection to the server of the selected node and saves the login for the set; on failure the
        /// connection is dropped, the error logged and (bShowMessage) shown.
        /// </summary>
        public bool Connect(string sServer, string sUser, string sPassword, string sPort, int lngSetID, bool bShowMessage = true)
        {
            // The prefix also names the SetNames columns written below, for example PSQLInstance,
            // PSQLPort, PSQLUser and PSQLPass.
            string prefix = Global.PSQLServer ? "PSQL" : "MySQL";
            try
            {
                if (Global.PSQLServer)
                {
                    // Any earlier connection is closed and cleared first, so after a failed
                    // attempt the global connection is null rather than the old one.
                    Global.PSQLConnection?.Close();
                    Global.PSQLConnection = null;
                    // An empty port means 5432, and the connection goes to the postgres database.
                    // A non-numeric port makes int.Parse throw, which lands in the catch and
                    // returns false.
                    Global.PSQL_ConnectionString = new Npgsql.NpgsqlConnectionStringBuilder { Host = sServer, Port = sPort == "" ? 5432 : int.Parse(sPort), Username = sUser, Password = sPassword, Database = "postgres" }.ConnectionString;
                    Npgsql.NpgsqlConnection cnn = new Npgsql.NpgsqlConnection(Global.PSQL_ConnectionString);
                    cnn.Open();
                    Global.PSQLConnection = cnn;
                    // The Global login values change only after Open succeeds, so a failed attempt
                    // keeps the previous ones for the next Load.
                    Global.PSQLDBServer = sServer; Global.PSQLDBPort = sPort; Global.PSQLDBUsername = sUser; Global.PSQLDBPassword = sPassword;
                }
                else
                {
                    Global.MySQLConnection?.Close();
                    Global.MySQLConnection = null;
                    // The same steps for MySQL, with default port 3306 and SSL mode None.
                    // uint.Parse also rejects a negative port.
                    Global.MySQL_ConnectionString = new MySql.Data.MySqlClient.MySqlConnectionStringBuilder { Server = sServer, Port = sPort == "" ? 3306u : uint.Parse(sPort), UserID = sUser, Password = sPassword, SslMode = MySql.Data.MySqlClient.MySqlSslMode.None }.ConnectionString;
                    MySql.Data.MySqlClient.MySqlConnection cnn = new MySql.Data.MySqlClient.MySqlConnection(Global.MySQL_ConnectionString);
                    cnn.Open();
                    Global.MySQLConnection = cnn;
                    Global.MySQLDBServer = sServer; Global.MySQLDBPort = sPort; Global.MySQLDBUsername = sUser; Global.MySQLDBPassword = sPassword;
                }
                // The login is written only when SetNames has the prefix's columns. The port is
                // stored as typed, empty when the default was used, and user and password pass
                // through RKey.StringEncrypt first.
                if (DBModule.CheckColumnExists("SetNames", prefix + "Instance"))
                    DBModule.Execute("UPDATE [SetNames] SET [" + prefix + "Instance] = @p0, [" + prefix + "Port] = @p1, [" + prefix + "User] = @p2, [" + prefix + "Pass] = @p3 WHERE [ID] = @p4",
                        sServer, sPort, RBCommon.RKey.StringEncrypt(sUser), RBCommon.RKey.StringEncrypt(sPassword), lngSetID);
                return true;
            }
            catch (Exception ex)
            {
                // Every failure is logged. The message box appears only when bShowMessage is true,
                // so it can be suppressed.
                Logs.WriteLog("Excp(frmPSQLLogin.Connect) " + prefix + ": " + ex.Message, 0, 0);
                if (bShowMessage)
                    MessageBox.Show("Unable to connect to " + sServer + ": " + ex.Message, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
