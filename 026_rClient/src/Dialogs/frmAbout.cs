// Help - About: the product, its version label (build.dll), the catalog it uses and the registered account.
using System;
using System.Windows.Forms;

namespace rClient
{
    public class frmAbout : rbDialog
    {
        public Label lblProduct;
        public Label lblVersion;
        public Label lblDetails;
        private Button btnOK;

        public frmAbout() : base("About", "lblHeader", "About", 450, 190)
        {
            lblProduct = AddLabel(Global.ProductName, 20, 15);
            lblVersion = AddLabel(build.clVersions.strCurrentVersion, 20, 40);
            // One wrapped label, 410 by 60, holds three lines. The database line shows "MS SQL"
            // when intDBType is the SQL Server value and the catalog path otherwise; the backup
            // server address and the login name from Preferences follow.
            lblDetails = AddLabel(T("About", "lblDatabase", "Database") + ": " + (Global.intDBType == (int)enumDBType.enumSQLServer ? "MS SQL" : DBModule.CatalogPath) + Environment.NewLine +
                T("About", "lblServer", "Backup Server") + ": " + Preferences.ServerURL + Environment.NewLine +
                T("About", "lblUser", "Username") + ": " + Preferences.FTPLogin, 20, 70, 410, 60);
            btnOK = AddButton(T("About", "btnOK", "OK"), 310, 145, (s, e) => Close());
            // Enter closes the dialog through btnOK, whose click only calls Close.
            AcceptButton = btnOK;
        }
    }
}
