// Stand-in for Microsoft.VisualBasic.PowerPacks (Microsoft.VisualBasic.PowerPacks.Vs.dll): ShapeContainer and LineShape,
// only the members the forms use. The container sits behind the other controls and draws its lines by their coordinates.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
    public abstract class Shape : Component
    {
        Color borderColor = SystemColors.WindowText;
        int borderWidth = 1;
        public ShapeContainer Parent { get; internal set; }
        public string Name { get; set; }
        public Color SelectionColor { get; set; } = SystemColors.Highlight;
        public Color BorderColor { get => borderColor; set { borderColor = value; Changed(); } }
        public int BorderWidth { get => borderWidth; set { borderWidth = value; Changed(); } }
        protected void Changed() => Parent?.Invalidate();
        internal abstract void Draw(Graphics g);
    }

    public class LineShape : Shape
    {
        int x1, y1, x2, y2;
        public int X1 { get => x1; set { x1 = value; Changed(); } }
        public int Y1 { get => y1; set { y1 = value; Changed(); } }
        public int X2 { get => x2; set { x2 = value; Changed(); } }
        public int Y2 { get => y2; set { y2 = value; Changed(); } }

        internal override void Draw(Graphics g)
        {
            // The pen is always solid because this stub has no BorderStyle, while the library's
            // LineShape has one and draws its line with that dash style.
            using (var pen = new Pen(BorderColor, BorderWidth))
                g.DrawLine(pen, X1, Y1, X2, Y2);
        }
    }

    public class ShapeCollection : Collection<Shape>
    {
        readonly ShapeContainer owner;
        internal ShapeCollection(ShapeContainer owner) { this.owner = owner; }
        public void AddRange(Shape[] shapes) { foreach (var s in shapes) Add(s); }
        protected override void InsertItem(int index, Shape item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
            owner.Invalidate();
        }
    }

    public class ShapeContainer : UserControl
    {
        public ShapeContainer()
        {
            Shapes = new ShapeCollection(this);
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        public ShapeCollection Shapes { get; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var s in Shapes) s.Draw(e.Graphics);
        }
    }
}
