using System;
using System.Windows.Forms;

namespace rbVMBackup
{
	static class Program
	{
		// rbVMBackup.exe I | A | C | "<vmx>$$$<folder>": VMBackup_Load reads the argument.
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new VMBackup());
			// ends the clone thread as .NET ends background threads (Mono would abort it, and its catch would write Error)
			Environment.Exit(0);
		}
	}
}
