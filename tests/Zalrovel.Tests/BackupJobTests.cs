using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Zalrovel.Tests
{
    /// <summary>
    /// A file backup of one set by Zalrovel.exe (its Main and frmBackupProgress, under Xvfb), with the catalog that rbClient's
    /// code writes in a temp folder (Data stand-in) and the backup server stand-in on a free loopback port.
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
            // the catalog and the TempDB templates as rbClient creates them (its DBModule); the registration and the key as its key
            // form stores them (Preferences, NP_UKey/NP_HKey); a set, its folder ("\tmp\...\data", as the client's folder tree
            // gives it) and its schedule (server, modified date) as its dialogs save them
            ClientCatalog.Create(app);
            Environment.SetEnvironmentVariable("TASKSCHEDULER_FOLDER", Path.Combine(Work, "Tasks"));
            rClient.Common.ReadAllRegistry();
            rClient.DBModule.LoadPreferences();
            rClient.frmRegistration.BACKUP_SERVER_URL = "127.0.0.1:" + server.Port;
            rClient.frmRegistration.USERNAME = "alice";
            rClient.frmRegistration.PASSWORD = "s3cret";
            rClient.frmRegistration.AUTHENTICATION = "";
            rClient.frmEncryptionKey key = new rClient.frmEncryptionKey();
            foreach (string box in new[] { "txtEncryptionKey", "txtConfirmKey" }) Get<TextBox>(key, box).Text = Key;
            Call(key, "btnOK_Click", null, EventArgs.Empty);
            rClient.frmNewBackupset set = new rClient.frmNewBackupset();
            set.txtSetName.Text = "Documents";
            Call(set, "btnOK_Click", null, EventArgs.Empty);
            Include("data");
            // excluded in the folder tree's file list: a file and a sub-folder of the included folder
            rClient.DBModule.LoadGlobalArray(1);
            rClient.CBUSet.ChangeStatus(data.Replace('/', '\\'), "skip.txt", ".txt", 3, 1, 2, true);
            rClient.CBUSet.ChangeStatus(data.Replace('/', '\\'), "old", "", 2, 1, 2, true);
            rClient.DBModule.SaveSet(1, rClient.DBModule.GetCBUType(1), false);
            rClient.frmBackupSchedule schedule = new rClient.frmBackupSchedule();
            schedule.Show();
            Application.DoEvents();
            Get<CheckBox>(schedule, "chkServer").Checked = true;
            Get<ComboBox>(schedule, "cmbFileSelection").SelectedIndex = 1;   // Modified Date/Time
            rClient.Global.IsDirty = true;
            Call(schedule, "btnApply_Click", null, EventArgs.Empty);
            schedule.Dispose();
            for (int i = 1; i <= 3; i++) File.WriteAllText(Path.Combine(data, "file" + i + ".txt"), string.Concat(Enumerable.Repeat("line " + i + "\n", 200 * i)));
            Directory.CreateDirectory(Path.Combine(data, "old"));
            foreach (string f in new[] { "skip.txt", "old/file4.txt" }) File.WriteAllText(Path.Combine(data, f), "not to send");
        }

        internal const string Key = "k3y-of-alice";

        static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        static void Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

        /// <summary>A folder of the work folder included in the set as the folder tree's Include saves it.</summary>
        internal static void Include(string folder)
        {
            rClient.DBModule.LoadGlobalArray(1);
            rClient.CBUSet.ChangeStatus(Work.Replace('/', '\\'), folder, "", 2, 2, 0, true);
            rClient.DBModule.SaveSet(1, rClient.DBModule.GetCBUType(1), false);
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

        /// <summary>When set ("yyyy-MM-dd HH:mm:ss"), the time the session starts at: its clock is moved there (libfaketime, Debian's faketime).</summary>
        internal string Clock;

        /// <summary>Starts out/Zalrovel.exe with the arguments (the caller waits for it or ends it).</summary>
        internal Process Start(params string[] args)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(BackupJobTests).Assembly.Location), "Zalrovel.exe");
            ProcessStartInfo psi = new ProcessStartInfo(Launcher, LauncherArgs + "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Work, "reg");
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (Clock != null)
            {
                // where Debian's faketime package puts it: /usr/lib/<this machine's multiarch name>/faketime
                psi.EnvironmentVariables["LD_PRELOAD"] = Directory.GetDirectories("/usr/lib").Select(d => Path.Combine(d, "faketime", "libfaketime.so.1")).First(File.Exists);
                psi.EnvironmentVariables["FAKETIME"] = "@" + Clock;
                psi.EnvironmentVariables["NO_FAKE_STAT"] = "1";   // the files keep their own times
            }
            return Process.Start(psi);
        }

        /// <summary>The session's logs.</summary>
        internal string Logs()
        {
            return string.Join("\n", Directory.GetFiles(logs, "*", SearchOption.AllDirectories).Select(f => "== " + f + "\n" + File.ReadAllText(f)));
        }

        static string[] Stored(string dir) => Directory.Exists(dir) ? Directory.GetFiles(dir, "*.rbx") : new string[0];

        /// <summary>The key step as the registration gate opens it (rbClient's main window behind it), then the first session.</summary>
        [Fact]
        public void FirstSessionAfterTheKeyStepSendsTheEscrowFile()
        {
            using (rClient.frmRbclient main = new rClient.frmRbclient())
            {
                main.Show();
                rClient.frmEncryptionKey key = new rClient.frmEncryptionKey();
                foreach (string box in new[] { "txtEncryptionKey", "txtConfirmKey" }) Get<TextBox>(key, box).Text = Key;
                Call(key, "btnOK_Click", null, EventArgs.Empty);
            }
            string log = Run("1", "N");
            Assert.True(File.Exists(Path.Combine(storage, "alice", "escrow.x01")), log);
            Assert.DoesNotContain("Unable to create Escrow file", log);
        }

        /// <summary>Run Now of a set of two folders (the catalog, registration, key and schedule as rbClient writes them), then
        /// again after one file changed.</summary>
        [Fact]
        public void FileBackupScansPreparesSendsAndCatalogs()
        {
            Directory.CreateDirectory(Path.Combine(Work, "more"));
            File.WriteAllText(Path.Combine(Work, "more", "notes.txt"), "notes");
            Include("more");
            string log = Run("1", "N"), mdb = Path.Combine(app, "backup.mdb"), session = Path.Combine(storage, "alice", "001");
            DataTable audit = Query(mdb, "SELECT [Status], [Selected], [Transferred] FROM [BackupAudit] WHERE [SetNameID] = 1");
            Assert.True(Stored(session).Length == 4, log);
            // the session's end sends the catalog copy, the logs and the session info into the session folder
            Assert.True(new[] { "backup!mdb{1}(B).001", "logs.zip", "%session$info.ini" }.All(f => File.Exists(Path.Combine(session, f))), log);
            Assert.Equal(new[] { 6, 4, 4 }, audit.Rows[0].ItemArray.Select(Convert.ToInt32));
            // the files reach the catalog once VelreVel counts them as sent
            Assert.Equal(4, Query(mdb, "SELECT [ID] FROM [Catalog] WHERE [SetNameID] = 1 AND [Status] = 2").Rows.Count);
            // the catalog copy is encrypted with the key of the key step, fitted to the catalog's method (AES-128) as Preferences fits it
            short aes128 = 3;
            string copy = Path.Combine(session, "backup!mdb{1}(B).001"), zip = Path.Combine(Work, "copy.zip"), hex = RBCommon.RKey.String2Hex(Key.PadRight(16, (char)219));
            bool toFile = true, decrypt = false;
            Assert.True(new RBSysLibNet82.cCryptoSys().EncryptFile(ref aes128, ref copy, ref zip, ref toFile, ref hex, ref decrypt));
            Assert.Equal("PK", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(zip), 0, 2));

            File.AppendAllText(Path.Combine(data, "file2.txt"), "changed\n");
            log = Run("1", "N");
            Assert.True(Stored(Path.Combine(storage, "alice", "002")).Length == 1, log);
            Assert.Equal(new[] { 6, 1, 1 }, Query(mdb, "SELECT [Status], [Selected], [Transferred] FROM [BackupAudit] WHERE [Extension] = '002'").Rows[0].ItemArray.Select(Convert.ToInt32));
        }

        /// <summary>After a session, rbClient's window (its set loaded) lists the session under Backup Logs and opens its backup log,
        /// and Session Log the session log, in notepad.exe.</summary>
        [Fact]
        public void LogMenusOpenTheSessionsBackupLogAndTheSessionLog()
        {
            string log = Run("1", "N");
            using (rClient.frmRbclient main = new rClient.frmRbclient())
            {
                main.Show();
                Application.DoEvents();
                string opened = StandInNotepad.Opened(() => Call(main, "mnubackupLog1_Click_1", main, EventArgs.Empty));
                Assert.True(opened == Path.Combine(logs, DateTime.Now.ToString("yyyyMMdd") + "001.log") && File.ReadAllText(opened).Contains("Backup completed"), opened + "\n" + log);
                Assert.Equal(Path.Combine(logs, "SessionLog.txt"), StandInNotepad.Opened(() => Call(main, "mnuSessionLog_Click", main, EventArgs.Empty)));
            }
        }
    }
}
