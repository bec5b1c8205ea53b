/*
 * Starts the conversion wizard: sets up Windows Forms visual styles and text rendering, then runs
 * frmDBConvert until it closes.
 */
using System;
using System.Windows.Forms;

namespace DBConvert
{
    static class Program
    {
        /// <summary>RBDBConvert.exe: the conversion wizard, started by rbClient.</summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This has to run before any window is created, otherwise Windows Forms throws an
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmDBConvert());
        }
    }
}
