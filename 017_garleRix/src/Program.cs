// garleRix.exe's entry point, missing from the first commit: the wizard reads its mode (DR, Client, Delete, INS or a
// folder) from the command line itself, in frmEncryptionKey_Load.
using System;
using System.Windows.Forms;

namespace garleRix
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmEncryptionKey());
        }
    }
}
