// The smallest frmSqlServerLogin the main window needs to compile (issue 9 writes the dialog itself): only the members its callers use.
using System.Windows.Forms;

namespace rClient
{
    public class frmSqlServerLogin : Form
    {
        /// <summary>Connects the SQL Server plug-in node (issue 9/11 write the login); no connection yet.</summary>
        public bool SQLConnect(string sServer, string sUser, string sPassword, int lngSetID, bool bShowMessage = true)
        {
            return false;
        }
    }
}
