// The smallest frmPSQLLogin the main window needs to compile (issue 9 writes the dialog itself): only the members its callers use.
using System.Windows.Forms;

namespace rClient
{
    public class frmPSQLLogin : Form
    {
        /// <summary>Connects the PostgreSQL/MySQL plug-in node (issue 9/11 write the login); no connection yet.</summary>
        public bool Connect(string sServer, string sUser, string sPassword, string sPort, int lngSetID, bool bShowMessage = true)
        {
            return false;
        }
    }
}
