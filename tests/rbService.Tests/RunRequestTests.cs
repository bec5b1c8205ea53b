/*
 * Tests how rbService turns an NGBackuprun.ini request into arguments for the backup engine, first
 * by calling TakeRequest directly and then by running rbService.exe under Mono. Request writes the
 * NGRunBackup section. A request older than a few seconds is returned as "SetID BTYPE" and its
 * SetID is cleared, while a just-written request is left alone. The static constructor sets
 * MONO_REGISTRY_PATH before any registry use, and the started service inherits it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace rbService.Tests
{
    public class RunRequestTests
    {
        /// <summary>
        /// Static, so all tests and the started service share one work folder, which also holds the
        /// registry.
        /// </summary>
        static readonly string Work = Path.Combine(Path.GetTempPath(), "rbService_" + Guid.NewGuid().ToString("N"));

        static RunRequestTests()
        {
            // HKLM of this process and of the rbService.exe it starts lives in the work folder
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "reg"));
        }

        static INIFile Request(string dir, string setID, string bType)
        {
            Directory.CreateDirectory(dir);
            INIFile ini = new INIFile(Path.Combine(dir, "NGBackuprun.ini"));
            ini.IniWriteValue("NGRunBackup", "SetID", setID);
            ini.IniWriteValue("NGRunBackup", "SetName", "Docs");
            ini.IniWriteValue("NGRunBackup", "BTYPE", bType);
            return ini;
        }

        [Fact]
        public void RequestBecomesEngineArgumentsAndIsCleared()
        {
            INIFile ini = Request(Path.Combine(Work, "take"), "5", "R");
            // Backdating the file by five seconds makes it count as finished. Without this,
            // TakeRequest treats it as still being written, as the next test shows.
            File.SetLastWriteTimeUtc(ini.path, DateTime.UtcNow.AddSeconds(-5));
            Assert.Equal("5 R", RBService.Program.TakeRequest(ini.path));
            // The file stays in place and only SetID is emptied, so the next poll does not pick up
            // the same request again.
            Assert.True(File.Exists(ini.path));
            Assert.Equal("", ini.IniReadValue("NGRunBackup", "SetID", ""));
        }

        [Fact]
        public void RequestStillBeingWrittenIsLeftForTheNextPoll()
        {
            INIFile ini = Request(Path.Combine(Work, "fresh"), "5", "N");
            Assert.Null(RBService.Program.TakeRequest(ini.path));
            Assert.Equal("5", ini.IniReadValue("NGRunBackup", "SetID", ""));
        }

        [Fact]
        public void WatcherStartsZalrovelFromTheApplicationFolder()
        {
            string app = Path.Combine(Work, "app"), db = Path.Combine(Work, "db");
            Directory.CreateDirectory(app);
            // The settings key is created in the registry under the work folder and tells the
            // service where the engine and the request file are.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings"))
            {
                k.SetValue("ApplicationFolder", app + "/");
                k.SetValue("ClientDB", db + "/");
            }
            // the engine is a script that records its arguments
            string engine = Path.Combine(app, "Zalrovel.exe"), got = Path.Combine(app, "args.txt");
            // A shell script named Zalrovel.exe writes all its arguments to args.txt, and chmod
            // makes it executable so the service can start it.
            File.WriteAllText(engine, "#!/bin/sh\necho \"$@\" > \"" + got + "\"\n");
            Process.Start("chmod", "+x \"" + engine + "\"").WaitForExit();
            INIFile ini = Request(db, "7", "N");
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rbService.exe") + "\"") { UseShellExecute = false };
            using (Process p = Process.Start(psi))
            {
                try
                {
                    // Waits up to 20 seconds, in 100 ms steps, for the engine to run. The finally
                    // kills the service, which would otherwise keep polling.
                    for (int i = 0; i < 200 && !File.Exists(got); i++) System.Threading.Thread.Sleep(100);
                }
                finally { if (!p.HasExited) p.Kill(); }
            }
            // Trim drops the newline that echo appends, leaving the SetID and BTYPE from the
            // request.
            Assert.Equal("7 N", File.ReadAllText(got).Trim());
            Assert.Equal("", ini.IniReadValue("NGRunBackup", "SetID", ""));
        }
    }
}
