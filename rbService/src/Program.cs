// rbService.exe, the product's own run-request watcher, written from its callers: rbClient's Run Now, Resume Last and
// Copy to Disk write [NGRunBackup] SetID, SetName, BTYPE (N or R) and C2D into <ClientDB>\NGBackuprun.ini and wait until
// SetID is empty again. This polls that file, clears the request and starts <ApplicationFolder>\Zalrovel.exe <SetID> <BTYPE>
// (Copy to Disk needs no argument: Zalrovel reads the C2D.ini that rbClient writes beside the catalog).
// "/reg" is what rbClient's CallReg passes at every start to register the background service; under Mono there is no
// service to register (the watcher is started with `bash run.sh rbService.exe`), so it ends at once.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RBCommon;

namespace RBService
{
    public static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0 && args[0].ToLower() == "/reg") return;
            RKey r = new RKey();
            for (; ; )
            {
                try
                {
                    string app = r.GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ApplicationFolder", AppDomain.CurrentDomain.BaseDirectory);
                    string sArgs = TakeRequest(Path.Combine(r.GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ClientDB", app), "NGBackuprun.ini"));
                    // Mono runs a managed .exe given to Process.Start itself
                    if (sArgs != null) Process.Start(new ProcessStartInfo(Path.Combine(app, "Zalrovel.exe"), sArgs) { UseShellExecute = false });
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("rbService: " + ex.Message);
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>The engine's arguments "SetID BTYPE" of the request in the INI, which is then cleared (the file and an
        /// empty [NGRunBackup] stay, as rbClient's timer expects); null while there is none.</summary>
        public static string TakeRequest(string iniPath)
        {
            // rbClient writes the request one value at a time (each a rewrite of the file): it is taken once the file
            // has been still for a second, so that no write of rbClient's lands after the clearing
            if (!File.Exists(iniPath) || File.GetLastWriteTimeUtc(iniPath) > DateTime.UtcNow.AddSeconds(-1)) return null;
            INIFile ini = new INIFile(iniPath);
            string setID = ini.IniReadValue("NGRunBackup", "SetID", "");
            string bType = ini.IniReadValue("NGRunBackup", "BTYPE", "");
            if (setID == "" || bType == "") return null;
            ini.WriteSection("NGRunBackup", "");
            return setID + " " + bType;
        }
    }
}
