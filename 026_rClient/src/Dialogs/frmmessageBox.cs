// The message Convert Database to SQL shows when no SQL Server instance is found (LoadSQLInstances), instead of
// starting the converter.
using System;
using System.Windows.Forms;

namespace rClient
{
    public class frmmessageBox : rbDialog
    {
        public Label lblMessage;
        private Button btnOK;

        public frmmessageBox() : base("messageBox", "lblHeader", "Convert Database", 450, 150)
        {
            lblMessage = AddLabel(T("messageBox", "lblMessage", "No SQL Server instance was found on this computer. Install SQL Server (or SQL Server Express) and try again."), 20, 15, 400, 60);
            btnOK = AddButton(T("messageBox", "btnOK", "OK"), 310, 105, (s, e) => Close());
            AcceptButton = btnOK;
        }
    }
}
