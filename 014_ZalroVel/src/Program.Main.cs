// The entry point of Zalrovel.exe <SetNameID> <N or R> [<ProcessID>]; frmBackupProgress_Load reads the arguments.
using System;
using System.Windows.Forms;

namespace ZalroVel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmBackupProgress());
        }
    }
}
