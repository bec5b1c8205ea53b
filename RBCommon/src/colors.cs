// The product's UI theme (also called Colors in 001, 002 and 017), written from its callers in 001, 002, 008, 009,
// 014, 017 and 026: colours and fonts from <program folder>\ngcolors.ini [colors], with the defaults 008 writes there.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Builds the UI theme once, in the static constructor, the first time any member of colors is
/// used; after that every field is read-only for the life of the process. Each colour and font size
/// comes from a key in the [colors] section, and the constructor passes the default as text and
/// parses it the same way as a stored value. The mouse-over, mouse-leave and memory colours reuse
/// loaded colours rather than keys of their own. All fonts share one face name except the
/// close-button font.
/// </summary>
public static class colors
{
    public static readonly Color BACK_COLOR_RGB;
    public static readonly Color FORE_COLOR_RGB;
    public static readonly Color PANEL_BACK_COLOR_RGB;
    public static readonly Color BACK_COLOR_PREF_RGB;
    public static readonly Color BACK_COLOR_PREF_ALT_RGB;
    public static readonly Color MEMORY_USAGE_COLOR_RGB;
    public static readonly Color BACK_COLOR_CONTROL_BOX_MOUSEOVER;
    public static readonly Color BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
    public static readonly Color FORE_COLOR_WHITE = Color.White;
    public static readonly Color FORE_COLOR_BLACK = Color.Black;
    public static readonly Color FORE_COLOR_RED = Color.Red;
    public static readonly Color BACK_COLOR_WHITE = Color.White;
    public static readonly Color BACK_COLOR_BLACK = Color.Black;
    public static readonly Color PANEL_BACK_COLOR_WHITE = Color.White;
    public static readonly Color COLOR_MANDATORY_ERROR = Color.Red;
    public static readonly Color COLOR_MANDATORY_NORMAL = Color.Black;

    public static readonly Font FONT_LABEL;
    public static readonly Font FONT_LABEL_NORMAL;
    public static readonly Font FONT_LABEL_Italic;
    public static readonly Font FONT_INPUT_CONTROLS;
    public static readonly Font FONT_LABEL_SCH_BOLD;
    public static readonly Font FONT_LABEL_SCH_NORMAL;
    public static readonly Font FONT_LABEL_SCH_DIFFMODE_BOLD;
    public static readonly Font FONT_LABEL_SCH_DIFFMODE_NORMAL;
    public static readonly Font FONT_TOPBAR;
    public static readonly Font FONT_MENU;
    public static readonly Font FONT_CLOSE_BTN;

    static colors()
    {
        // Resolved from the executable's folder, so the file is the same whatever the current
        // directory is.
        var ini = new INIFile(Path.Combine(Application.StartupPath, "ngcolors.ini"));
        // Convert.ToInt32 throws on text that is not a whole number; inside a static constructor
        // that makes every later use of colors throw TypeInitializationException.
        Func<string, string, int> i = (k, d) => Convert.ToInt32(ini.IniReadValue("colors", k, d));
        // Invariant culture keeps "9.75" as nine and three quarters on every machine; under a
        // culture whose decimal mark is a comma, the dot would be read as a group separator and
        // give 975.
        Func<string, string, float> f = (k, d) => Convert.ToSingle(ini.IniReadValue("colors", k, d), System.Globalization.CultureInfo.InvariantCulture);

        // The four-argument form takes alpha first, and any component outside 0–255 throws
        // ArgumentException; the three-argument forms below are fully opaque.
        BACK_COLOR_RGB = Color.FromArgb(i("intA", "255"), i("intR", "0"), i("intG", "63"), i("intB", "105"));
        FORE_COLOR_RGB = Color.FromArgb(i("intNR", "1"), i("intNG", "116"), i("intNB", "199"));
        PANEL_BACK_COLOR_RGB = Color.FromArgb(i("intLineR", "225"), i("intLineG", "230"), i("intLineB", "234"));
        BACK_COLOR_PREF_RGB = Color.FromArgb(i("intPrefR", "81"), i("intPrefG", "109"), i("intPrefB", "143"));
        BACK_COLOR_PREF_ALT_RGB = Color.FromArgb(i("intPrefAltR", "255"), i("intPrefAltG", "184"), i("intPrefAltB", "0"));
        // Color is a struct, so these three hold copies of values already loaded and follow the
        // ini file only through FORE_COLOR_RGB and BACK_COLOR_RGB.
        MEMORY_USAGE_COLOR_RGB = FORE_COLOR_RGB;
        BACK_COLOR_CONTROL_BOX_MOUSEOVER = FORE_COLOR_RGB;
        BACK_COLOR_CONTROL_BOX_MOUSELEAVE = BACK_COLOR_RGB;

        string name = ini.IniReadValue("colors", "FONT_NAME", "Calibri");
        float size = f("FONT_SIZE", "9.75"), header = f("FONT_SIZE_HEADER", "11.25");
        // These Font objects are shared by every caller, so disposing one would break every
        // control still using it.
        FONT_LABEL = new Font(name, size, FontStyle.Bold);
        FONT_LABEL_NORMAL = new Font(name, size, FontStyle.Regular);
        FONT_LABEL_Italic = new Font(name, size, FontStyle.Italic);
        FONT_INPUT_CONTROLS = new Font(name, size, FontStyle.Regular);
        FONT_LABEL_SCH_BOLD = new Font(name, header, FontStyle.Bold);
        FONT_LABEL_SCH_NORMAL = new Font(name, header, FontStyle.Regular);
        FONT_LABEL_SCH_DIFFMODE_BOLD = new Font(name, size, FontStyle.Bold);
        FONT_LABEL_SCH_DIFFMODE_NORMAL = new Font(name, size, FontStyle.Regular);
        FONT_TOPBAR = new Font(name, f("FONT_SIZE_TOPBAR", "12"), FontStyle.Bold);
        FONT_MENU = new Font(name, f("FONT_SIZE_MENU", "9.75"), FontStyle.Regular);
        FONT_CLOSE_BTN = new Font(ini.IniReadValue("colors", "FONT_NAME_CLOSE", "Lucida Console"), f("FONT_SIZE_CLOSE", "12"), FontStyle.Regular);
    }
}
