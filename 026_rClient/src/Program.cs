// rbClient.exe: the client's main window; the scheduled task's "run <set>" asks for a backup of that set the way
// Run Now does, without a window.
using System;
using System.Windows.Forms;

namespace rClient
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length >= 2 && args[0].Equals("run", StringComparison.OrdinalIgnoreCase))
            {
                using (frmRbclient f = new frmRbclient())
                    return f.RunSet(string.Join(" ", args, 1, args.Length - 1)) ? 0 : 1;
            }
            Application.Run(new frmRbclient());
            return 0;
        }
    }
}
