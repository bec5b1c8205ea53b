using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Zalrovel.Tests
{
    /// <summary>
    /// A file backup of one set by Zalrovel.exe (its Main and frmBackupProgress, under Xvfb), with the catalog in a
    /// temp folder (Data stand-in) and the backup server stand-in on a free loopback port.
    /// </summary>
    public class BackupJobTests : IDisposable
    {
        static readonly string Work = Path.Combine(Path.GetTempPath(), "Zalrovel_" + Guid.NewGuid().ToString("N"));
        readonly string app = Path.Combine(Work, "app"), data = Path.Combine(Work, "data"), storage = Path.Combine(Work, "server"), logs = Path.Combine(Work, "logs");
        readonly BackupServer.FtpServer server;

        static BackupJobTests()
        {
            // HKLM of this process and of Zalrovel.exe lives in the work folder (Mono's machine registry store)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "reg"));
        }

        public BackupJobTests()
        {
            foreach (string d in new[] { app, data, storage, logs, Path.Combine(Work, "temp") }) Directory.CreateDirectory(d);
            // Mono keeps the Settings key of this process open across tests: its folder must stand when the next test writes it
            Directory.CreateDirectory(Path.Combine(Work, "reg", "LocalMachine", "software", "quantum tech, inc.", "remote backup", "settings"));
            File.WriteAllText(Path.Combine(storage, "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\nStatus=Active\n");
            server = new BackupServer.FtpServer(storage, 0);
            server.Start();
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings"))
            {
                k.SetValue("ApplicationFolder", app + "/");
                k.SetValue("ClientDB", app + "/");
                k.SetValue("DBType", "0");
                k.SetValue("Culture", "English US");
                k.SetValue("LogFolder", logs);
                k.SetValue("LogLevel", "3");
                k.SetValue("NGScheduleBackup", "True");
            }
            DESBytes.clsDESBytes des = new DESBytes.clsDESBytes();
            Func<string, string> enc = s => des.EncryptBYTES(ref s);
            // the catalog and the TempDB templates as rbClient creates them (its DBModule), then a set as its dialogs save it:
            // the folder included as the client's folder tree gives it ("\tmp\...\data")
            ClientCatalog.Create(app);
            new rClient.DBModule().update_Data("INSERT INTO [SetNames]([Name], [AutoSelect], [BUType], [PType]) VALUES ('Documents', 0, 3, 0)");
            rClient.Global.lstCBUSetItem.Clear();
            rClient.CBUSet.ChangeStatus(Work.Replace('/', '\\'), "data", "", 2, 2, 0, true);
            rClient.DBModule.SaveSet(1, 3, false);
            Sql(Path.Combine(app, "backup.mdb"),
                "INSERT INTO [Schedule]([SetNameID], [BackupLocation], [CompLevel], [EncryptMethod], [FileSelection], [PatchMode], [Permanent], [SizeLimit], [StoreMethod], [Split]) " +
                    "VALUES (1, '1000', 6, 7, 1, 0, 0, 0, 0, 0)",
                "UPDATE [Preferences] SET [FTPLogin] = '" + enc("alice") + "', [FTPPassword] = '" + enc("s3cret") + "', [ServerURL] = '" + enc("127.0.0.1") + "', [FTPPort] = '" + server.Port +
                    "', [Authentication] = '" + enc("grp1") + "', [TempPath] = '" + Path.Combine(Work, "temp") + "', [PatchRefPath] = '" + Path.Combine(Work, "temp") +
                    "', [EncryptPW] = '" + enc("0123456789abcdef0123456789abcdef") + "', [EncryptMethod] = 7, [HowHeard] = ''");
            for (int i = 1; i <= 3; i++) File.WriteAllText(Path.Combine(data, "file" + i + ".txt"), string.Concat(Enumerable.Repeat("line " + i + "\n", 200 * i)));
        }

        public void Dispose()
        {
            server.Stop();
            if (Environment.GetEnvironmentVariable("KEEP") == null) try { Directory.Delete(Work, true); } catch (IOException) { }
        }

        static void Sql(string mdb, params string[] sql)
        {
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + mdb + "; Mode=16"))
            {
                c.Open();
                foreach (string s in sql) new OleDbCommand(s, c).ExecuteNonQuery();
            }
        }

        static DataTable Query(string mdb, string sql)
        {
            DataTable dt = new DataTable();
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + mdb + "; Mode=16"))
                new OleDbDataAdapter(sql, c).Fill(dt);
            return dt;
        }

        /// <summary>Runs out/Zalrovel.exe with the arguments, as rbService starts it; the session log on failure.</summary>
        string Run(params string[] args)
        {
            using (Process p = Start(args))
                if (!p.WaitForExit(180000)) { p.Kill(); }
            return Logs();
        }

        /// <summary>The program that runs Zalrovel.exe and its arguments before it: mono, or setpriv running mono without root's file-read override.</summary>
        internal string Launcher = "mono", LauncherArgs = "";

        /// <summary>Starts out/Zalrovel.exe with the arguments (the caller waits for it or ends it).</summary>
        internal Process Start(params string[] args)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(BackupJobTests).Assembly.Location), "Zalrovel.exe");
            ProcessStartInfo psi = new ProcessStartInfo(Launcher, LauncherArgs + "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Work, "reg");
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        /// <summary>The session's logs.</summary>
        internal string Logs()
        {
            return string.Join("\n", Directory.GetFiles(logs, "*", SearchOption.AllDirectories).Select(f => "== " + f + "\n" + File.ReadAllText(f)));
        }

        [Fact]
        public void FileBackupScansPreparesSendsAndCatalogs()
        {
            string log = Run("1", "N");
            string[] sent = Directory.Exists(Path.Combine(storage, "alice")) ? Directory.GetFiles(Path.Combine(storage, "alice"), "*.rbx", SearchOption.AllDirectories) : new string[0];
            DataTable cat = Query(Path.Combine(app, "backup.mdb"), "SELECT [Filename], [StoreName], [ProcessStage] FROM [Catalog] WHERE [SetNameID] = 1");
            DataTable audit = Query(Path.Combine(app, "backup.mdb"), "SELECT [Status], [Selected], [Transferred] FROM [BackupAudit] WHERE [SetNameID] = 1");
            Assert.True(sent.Length == 3, log);
            // the session's end sends the catalog copy, the logs and the session info into the session folder
            Assert.True(new[] { "backup!mdb{1}(B).001", "logs.zip", "%session$info.ini" }.All(f => File.Exists(Path.Combine(storage, "alice", "001", f))), log);
            Assert.Equal(1, audit.Rows.Count);
            Assert.Equal(6, Convert.ToInt32(audit.Rows[0]["Status"]));
            Assert.Equal(3, Convert.ToInt32(audit.Rows[0]["Selected"]));
            // the files reach the catalog once VelreVel counts them as sent
            Assert.True(cat.Rows.Count == 3, log);
            Assert.Equal(3, Convert.ToInt32(audit.Rows[0]["Transferred"]));
        }
    }
}
