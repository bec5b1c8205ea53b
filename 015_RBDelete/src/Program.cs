// RBDelete.exe's entry point, missing from the first commit: rbClient starts it with no arguments.
using System;
using System.Windows.Forms;

namespace RBDelete
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmRBDelete());
        }
    }
}
