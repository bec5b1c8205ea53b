using System;
using System.Windows.Forms;

namespace SendDiagnostics
{
    static class Program
    {
        /// <summary>SendDiagnostics.exe: the support pack form, started by rbClient's frmSendDiagLogon.</summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SendDiagnostics());
        }
    }
}
