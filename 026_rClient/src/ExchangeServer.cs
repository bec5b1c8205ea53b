using System.Windows.Forms;

namespace rClient
{
    /// <summary>
    /// rbClient's Exchange 2010 connection (the "Exchange Server" node and frmExch2010Login): a thin class over
    /// RBExch2010.session, which works through ExchangeMailboxBackup's RemoteExec.
    /// </summary>
    public static class ExchangeServer
    {
        public static RBExch2010.session objExch2010 = new RBExch2010.session();
        public static bool Exch2010Connected;
        public static bool Exch2010ConnectFailed;
        public static string ExchExcludeList = "";

        /// <summary>
        /// Loads the saved server, user and password; false when none is saved.
        /// </summary>
        public static bool LoadExchParams()
        {
            return objExch2010.LoadParams();
        }

        /// <summary>
        /// Connects with the given server, user (domain\user) and password, or with the loaded ones when the server is
        /// empty. bSaveParams keeps them for the next start; bShowError shows a failure (such as a wrong password).
        /// </summary>
        public static bool Exch2010Connect(string sServer = "", string sUser = "", string sPassword = "", bool bSaveParams = false, bool bShowError = false)
        {
            if (sServer == "")
            {
                sServer = objExch2010.ExchServerName;
                sUser = objExch2010.ExchUserName;
                sPassword = objExch2010.ExchPassword;
            }
            Exch2010Connected = objExch2010.Connect(sServer, sUser, sPassword);
            Exch2010ConnectFailed = !Exch2010Connected;
            if (Exch2010Connected && bSaveParams)
                objExch2010.SaveParams();
            if (!Exch2010Connected && bShowError)
                MessageBox.Show(objExch2010.Messages(), "Exchange Server", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return Exch2010Connected;
        }

        /// <summary>
        /// The items below sPath of the sObject node: under "MailBoxes" ("") the mailboxes; a mailbox has none.
        /// </summary>
        public static string[] GetMailboxes(string sObject, string sPath)
        {
            if (!Exch2010Connected || sPath != "")
                return new string[0];
            return objExch2010.GetMailboxes();
        }
    }
}
