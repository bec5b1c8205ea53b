// PrineRel.exe has no entry point in the first commit. rbClient (frmRbclient.RunAndRestoreMenus.cs, SwitchRestore 2) starts it with
// "RA" for the Restore All wizard (NGRestore) and "SR" for the selective restore window (calbeZo).
using System;
using System.Windows.Forms;

namespace PrineRel
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0 && args[0].ToUpperInvariant() == "RA")
                Application.Run(new NGRestore());
            else
                Application.Run(new CalbeZo.calbeZo());
        }
    }
}
