// Stand-in for Microsoft.VisualBasic.Compatibility.VB6.Support (Microsoft.VisualBasic.Compatibility.dll, absent in Mono):
// twips to pixels at the screen's resolution and VB6 Format, handed on to System.Drawing and Microsoft.VisualBasic.Strings.
using System;
using System.Drawing;

namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public static class Support
    {
        const double TwipsPerInch = 1440d;

        static float Dpi(bool x)
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                return x ? g.DpiX : g.DpiY;
        }

        public static double TwipsToPixelsX(double X) => X * Dpi(true) / TwipsPerInch;

        public static double TwipsToPixelsY(double Y) => Y * Dpi(false) / TwipsPerInch;

        /// <summary>VB6 Format: a numeric string ("&amp;h1A" too) is formatted as its number.</summary>
        public static string Format(object Expression, string Style = "")
        {
            if (Expression is string s && Information.IsNumeric(s))
                Expression = CompilerServices.Conversions.ToDouble(s);
            return Strings.Format(Expression, Style);
        }
    }
}
