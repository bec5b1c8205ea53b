// rClient's own ExpandCollapsePanel: a panel with a header button that folds it to the header's height or opens it
// to ExpandedHeight; only the members frmBackupSchedule uses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace rClient.ExpandCollapsePanel
{
    public class ExpandCollapseButton : Button
    {
        public enum ExpandButtonSize { None, Small, Normal, Large }
        public enum ExpandButtonStyle { Classic, Circle, MagicArrow }
    }

    public class ExpandCollapsePanel : Panel
    {
        /// <summary>
        /// Serves both as the header button's height and as the panel's whole height while
        /// collapsed.
        /// </summary>
        private const int HeaderHeight = 26;
        private readonly ExpandCollapseButton btnExpand = new ExpandCollapseButton();
        /// <summary>
        /// The panel starts expanded, so setting ExpandedHeight at design time resizes the panel at
        /// once.
        /// </summary>
        private bool isExpanded = true;
        private int expandedHeight;

        public ExpandCollapsePanel()
        {
            btnExpand.Dock = DockStyle.Top;
            btnExpand.Height = HeaderHeight;
            btnExpand.TextAlign = ContentAlignment.MiddleLeft;
            btnExpand.FlatStyle = FlatStyle.Flat;
            btnExpand.FlatAppearance.BorderSize = 0;
            // The click goes through the IsExpanded property rather than the field, so the height
            // change and the ExpandCollapse event both happen.
            btnExpand.Click += (s, e) => IsExpanded = !IsExpanded;
            Controls.Add(btnExpand);
        }

        public override string Text { get => btnExpand.Text; set { btnExpand.Text = value; base.Text = value; } }
        public ExpandCollapseButton.ExpandButtonSize ButtonSize { get; set; } = ExpandCollapseButton.ExpandButtonSize.Normal;
        public ExpandCollapseButton.ExpandButtonStyle ButtonStyle { get; set; }
        public bool UseAnimation { get; set; }

        public int ExpandedHeight
        {
            get => expandedHeight;
            // While collapsed, the value is only stored and takes effect the next time the panel
            // expands.
            set { expandedHeight = value; if (isExpanded) Height = value; }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Setting the same state again returns early, so no resize happens and no event is
                // raised.
                if (isExpanded == value) return;
                isExpanded = value;
                // If ExpandedHeight was never set (0), expanding keeps the current Height, which
                // after a collapse is 26, so the panel stays header-sized. With ExpandedHeight
                // 200, expanding gives 200 and collapsing gives 26.
                Height = value ? (expandedHeight > 0 ? expandedHeight : Height) : HeaderHeight;
                // The event is raised after Height has changed, so handlers see the new size.
                ExpandCollapse?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ExpandCollapse;
    }
}
