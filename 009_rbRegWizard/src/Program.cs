using System;
using System.Windows.Forms;

namespace rbRegWizard
{
    /// <summary>
    /// Starts the wizard with Form1, not with frmAdvSettings.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // SetCompatibleTextRenderingDefault must be called before any window is created,
            // otherwise it throws.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
