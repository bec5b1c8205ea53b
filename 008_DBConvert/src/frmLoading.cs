using System.Drawing;
using System.Windows.Forms;

namespace DBConvert
{
    /// <summary>Wait form shown while the dates of the Access catalog are updated before the conversion.</summary>
    public class frmLoading : Form
    {
        public frmLoading()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(400, 60);
            BackColor = colors.FORE_COLOR_WHITE;
            Controls.Add(new Label { Text = "Loading, please wait . . .", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = colors.FONT_LABEL, ForeColor = colors.FORE_COLOR_RGB });
        }
    }
}
