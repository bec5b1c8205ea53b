using System.Windows.Forms;

namespace DBConvert
{
    public partial class frmDBConvert
    {
        // The theme file that colors reads; the constructor writes its defaults when it is missing.
        static readonly INIFile NGColorsini = new INIFile(AppendBS(Application.StartupPath) + "ngcolors.ini");
    }
}
