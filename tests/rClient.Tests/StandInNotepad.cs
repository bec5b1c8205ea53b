using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>The project's notepad.exe (stubs/Notepad, built beside the tests) as the programs start it: Mono's Process.Start
/// finds it in the working folder, which run.sh makes the programs' folder.</summary>
public static class StandInNotepad
{
    /// <summary>Runs 'open' in the tests' folder; the file the stand-in started by it was given (its command line), then ends it.</summary>
    public static string Opened(Action open)
    {
        string cwd = Environment.CurrentDirectory;
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        try { open(); } finally { Environment.CurrentDirectory = cwd; }
        string me = "PPid:\t" + Process.GetCurrentProcess().Id;
        for (int i = 0; i < 100; i++, System.Threading.Thread.Sleep(100))
            foreach (string proc in Directory.GetDirectories("/proc"))
                try
                {
                    // mono notepad.exe <file>, a child of this process
                    string[] cmd = File.ReadAllText(proc + "/cmdline").TrimEnd('\0').Split('\0');
                    if (cmd.Length < 2 || cmd[1] != "notepad.exe" || !File.ReadAllLines(proc + "/status").Contains(me)) continue;
                    Process.GetProcessById(int.Parse(Path.GetFileName(proc))).Kill();
                    return string.Join(" ", cmd.Skip(2));
                }
                catch (IOException) { }
        return null;
    }
}
