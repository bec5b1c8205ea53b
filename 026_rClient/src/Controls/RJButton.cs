// The own rounded button RBSConfig.RJButton: a flat Button with a background, border and text colour; only the
// members frmBackupSchedule sets.
using System.Drawing;
using System.Windows.Forms;

namespace RBSConfig
{
    public class RJButton : Button
    {
        private int borderSize;
        private Color borderColor = Color.PaleVioletRed;

        public RJButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
        }

        public int BorderRadius { get; set; }
        public int BorderSize { get => borderSize; set { borderSize = value; FlatAppearance.BorderSize = value; } }
        public Color BorderColor { get => borderColor; set { borderColor = value; FlatAppearance.BorderColor = value; } }
        public Color BackgroundColor { get => BackColor; set => BackColor = value; }
        public Color TextColor { get => ForeColor; set => ForeColor = value; }
    }
}
