// Stand-in for the CircularProgressBar WinForms control (class CircularProgressBar, global namespace), only the
// members 014 uses: a round control drawing a track circle and an arc for Value of Maximum, with Text in its middle.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class CircularProgressBar : Control
{
    public enum _ProgressShape { Round, Flat }

    long value, maximum = 100;
    Color lineColor = Color.Silver, progressColor1 = Color.Orange, progressColor2 = Color.Orange;
    _ProgressShape shape;

    public CircularProgressBar()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        Size = new Size(130, 130);
    }

    public long Value { get => value; set { this.value = Math.Max(0, Math.Min(value, maximum)); Invalidate(); } }
    public long Maximum { get => maximum; set { maximum = Math.Max(1, value); if (this.value > maximum) this.value = maximum; Invalidate(); } }
    public Color LineColor { get => lineColor; set { lineColor = value; Invalidate(); } }
    public Color ProgressColor1 { get => progressColor1; set { progressColor1 = value; Invalidate(); } }
    public Color ProgressColor2 { get => progressColor2; set { progressColor2 = value; Invalidate(); } }
    public _ProgressShape ProgressShape { get => shape; set { shape = value; Invalidate(); } }

    protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (Width != Height) Size = new Size(Math.Min(Width, Height), Math.Min(Width, Height));
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        int thick = Math.Max(2, Width / 10);
        var r = new Rectangle(thick / 2 + 1, thick / 2 + 1, Width - thick - 2, Height - thick - 2);
        using (var track = new Pen(lineColor, Math.Max(1, thick / 4)))
            g.DrawEllipse(track, r);
        if (value > 0)
            using (var brush = new LinearGradientBrush(ClientRectangle, progressColor1, progressColor2, LinearGradientMode.ForwardDiagonal))
            using (var pen = new Pen(brush, thick))
            {
                pen.StartCap = pen.EndCap = shape == _ProgressShape.Round ? LineCap.Round : LineCap.Flat;
                g.DrawArc(pen, r, -90, (float)(360.0 * value / maximum));
            }
        TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
    }
}
