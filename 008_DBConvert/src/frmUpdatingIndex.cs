using System.Drawing;
using System.Windows.Forms;

namespace DBConvert
{
    /// <summary>Wait form shown while the indexes of the new SQL Server database are built.</summary>
    public class frmUpdatingIndex : Form
    {
        public frmUpdatingIndex()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(400, 60);
            BackColor = colors.FORE_COLOR_WHITE;
            Controls.Add(new Label { Text = "Updating index, please wait . . .", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = colors.FONT_LABEL, ForeColor = colors.FORE_COLOR_RGB });
        }
    }
}
