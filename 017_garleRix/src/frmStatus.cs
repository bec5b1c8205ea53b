// The status window shown while the SQL Server catalog is restored, missing from the first commit.
using System.Drawing;
using System.Windows.Forms;

namespace garleRix
{
    public class frmStatus : Form
    {
        public frmStatus()
        {
            Label lblStatus = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "Restoring the catalog database, please wait..." };
            Controls.Add(lblStatus);
            Text = "Restore Agent";
            ClientSize = new Size(320, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
