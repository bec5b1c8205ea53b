using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using BackupServer;
using Ionic.Zip;
using Mono.Data.Sqlite;
using RBSysLibNet82;
using Xunit;

namespace garleRix.Tests
{
    // The wizard garleRix.exe runs as the user starts it (its own Main, arguments DR or a folder), on the display the
    // tests run under, with a registry of its own (MONO_REGISTRY_PATH), the backup server stand-in on loopback and the
    // SQL Server stand-in's databases in sqlserver/. It runs from app/ (its libraries found through MONO_PATH), so that
    // ServerConfig.ini beside it and RBRestore.exe one folder up are the test's. xdotool clicks and types into it; its
    // handlers do the rest.
    public class WizardTests : IDisposable
    {
        static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(WizardTests).Assembly.CodeBase).LocalPath);
        const string Key = "CatKey";
        readonly string root = Path.Combine(Path.GetTempPath(), "grx-" + Guid.NewGuid().ToString("N"));
        readonly string clientDB, storage;
        FtpServer server;
        Process wizard;

        public WizardTests()
        {
            clientDB = Path.Combine(root, "client");
            storage = Path.Combine(root, "server");
            Directory.CreateDirectory(clientDB);
            Directory.CreateDirectory(storage);
            // the temp folder the tests choose in Advanced (ServerParam); the wizard's default C:\Temp\DR\ is a Windows path
            Directory.CreateDirectory(Path.Combine(root, "tmp"));
            // the wizard's fixed C:\RestoreAgent and C:\Temp\ConfigDB.ini: under Mono, in C:/ of its working folder
            Directory.CreateDirectory(Path.Combine(root, "C:", "RestoreAgent"));
            Directory.CreateDirectory(Path.Combine(root, "C:", "Temp"));
            string settings = Path.Combine(root, "reg", "LocalMachine", "software", "quantum tech, inc.", "remote backup", "settings");
            Directory.CreateDirectory(settings);
            File.WriteAllText(Path.Combine(settings, "values.xml"), "<values><value name=\"ClientDB\" type=\"string\">" + clientDB + "/</value>"
                + "<value name=\"LogFolder\" type=\"string\">" + clientDB + "/</value><value name=\"Culture\" type=\"string\">English US</value>"
                + "<value name=\"PType\" type=\"string\">2</value></values>");
        }

        public void Dispose()
        {
            if (wizard != null && !wizard.HasExited) wizard.Kill();
            if (server != null) server.Stop();
            Process.Start("rm", "-rf '" + root + "'").WaitForExit();   // Mono's Directory.Delete trips on the "C:\\..." names
        }

        // A catalog as the backup writes it (014 Compress_File, 028 BCEncrypt): backup.mdb (the catalog database, its set
        // name in SetNames) zipped with the key as the client stores it (padded with chr 219 to its method's length) as
        // the password, then the zip encrypted with the catalog's method (2, DES) and that key. Its files are marked for
        // restore (Catalog.Restore = 1).
        static void WriteCatalog(string file, string setName, DateTime time, string entry = "backup.mdb")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string db = file + ".mdb", zip = file + ".zip";
            using (SqliteConnection con = new SqliteConnection("Data Source=" + db))
            using (SqliteCommand cmd = new SqliteCommand("CREATE TABLE Catalog (ID INTEGER, [Restore] INTEGER); INSERT INTO Catalog VALUES (1, 1);"
                + "CREATE TABLE SetNames (SetName TEXT, RStatus INTEGER); INSERT INTO SetNames VALUES (@set, 1);", con))
            {
                cmd.Parameters.AddWithValue("@set", setName);
                con.Open();
                cmd.ExecuteNonQuery();
            }
            SqliteConnection.ClearAllPools();
            string stored = Key + new string((char)219, 8 - Key.Length);
            using (ZipFile z = new ZipFile { Password = stored })
            {
                z.AddFile(db, "").FileName = entry;
                z.Save(zip);
            }
            File.Delete(db);
            short method = 0;
            bool fileOut = true, encrypt = true;
            string hex = RBCommon.RKey.String2Hex(stored);
            Assert.True(new cCryptoSys().EncryptFile(ref method, ref zip, ref file, ref fileOut, ref hex, ref encrypt));
            File.Delete(zip);
            File.SetLastWriteTime(file, time);
        }

        static string Query(string db, string sql)
        {
            using (SqliteConnection con = new SqliteConnection("Data Source=" + db))
            using (SqliteCommand cmd = new SqliteCommand(sql, con))
            {
                con.Open();
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }

        // Flags: the account code the server gives after SYST; the wizard runs only when its 26th character is 0
        void StartServer(string flags = "00000000000000000000000000", bool catalogs = true)
        {
            File.WriteAllText(Path.Combine(storage, "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\nStatus=Active\nFlags=" + flags + "\n");
            Directory.CreateDirectory(Path.Combine(storage, "alice", "001"));
            File.WriteAllText(Path.Combine(storage, "alice", "001", "F1.x01"), "a store file");
            if (catalogs)
            {
                WriteCatalog(Path.Combine(storage, "alice", "001", "backup!mdb{1}(B).001"), "old catalog", DateTime.Now.AddDays(-2));
                WriteCatalog(Path.Combine(storage, "alice", "002", "backup!mdb{2}(B).002"), "new catalog", DateTime.Now.AddHours(-1));
            }
            server = new FtpServer(storage, 0);
            server.Start();
        }

        static string Xdo(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return s.Trim();
            }
        }

        static string WaitWindow(string name, int seconds = 60)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(500))
            {
                string[] ids = Windows(name, true);
                if (ids.Length > 0) return ids[0];
            }
            return null;
        }

        // a program the wizard starts: a script that writes its arguments to the returned file
        string FakeProgram(string exe)
        {
            string marker = Path.Combine(root, Path.GetFileNameWithoutExtension(exe) + ".args");
            File.WriteAllText(exe, "#!/bin/sh\nprintf '%s\\n' \"$*\" > '" + marker + "'\n");
            Process.Start("chmod", "+x '" + exe + "'").WaitForExit();
            return marker;
        }

        string StartWizard(string arg, string title)
        {
            string app = Path.Combine(root, "app");
            Directory.CreateDirectory(app);
            File.Copy(Path.Combine(Bin, "garleRix.exe"), Path.Combine(app, "garleRix.exe"), true);
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(app, "garleRix.exe") + "\"" + (arg == null ? "" : " \"" + arg + "\"")) { UseShellExecute = false, WorkingDirectory = root };
            psi.EnvironmentVariables["MONO_PATH"] = Bin;
            psi.EnvironmentVariables["RB_SQLSERVER_DIR"] = Path.Combine(root, "sqlserver");
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "reg");
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            wizard = Process.Start(psi);
            string win = WaitWindow(title);
            Assert.NotNull(win);
            Thread.Sleep(1500);
            return win;
        }

        // x, y: the point in the borderless window (pnlMain at 1,40; the groups at 18,14 in it)
        static void Click(string win, int x, int y)
        {
            Xdo("mousemove --window " + win + " " + x + " " + y + " click 1");
            Thread.Sleep(500);
        }

        static void TypeAt(string win, int x, int y, string text)
        {
            Click(win, x, y);
            Xdo("type --delay 30 \"" + text + "\"");
            Thread.Sleep(500);
        }

        // stage 1: "I know my ..." and Next; stage 2 in DR: the server details of gbFTP (at 29,112 in the window)
        string LoginStage(string password)
        {
            string win = StartWizard("DR", "Disaster Recovery");
            Click(win, 215, 268);
            Click(win, 621, 418);
            Thread.Sleep(1500);
            TypeAt(win, 225, 149, "127.0.0.1");
            TypeAt(win, 225, 182, server.Port.ToString());
            TypeAt(win, 225, 216, "alice");
            TypeAt(win, 225, 250, password);
            TypeAt(win, 225, 287, "grp1");
            TypeAt(win, 225, 323, Key);
            Click(win, 65, 358);
            SetTempInAdvanced(win);
            return win;
        }

        // Advanced (at 229,358 in both gbFTP and grpInput) opens ServerParam; its temp folder box is at 130,45, OK at 194,140
        static void SetTempInAdvanced(string win)
        {
            Click(win, 229, 358);
            string adv = WaitWindow("Advanced", 20);
            Assert.NotNull(adv);
            Thread.Sleep(1500);
            Click(adv, 240, 55);
            Xdo("key End");
            Xdo("key --repeat 30 BackSpace");
            Xdo("type --delay 30 tmp/");
            Thread.Sleep(500);
            Click(adv, 231, 151);
            Thread.Sleep(1000);
        }

        // every control is an X window named by its text: a window title is looked for among the top-level windows
        static string[] Windows(string name, bool topLevel = false)
        {
            return Xdo("search --onlyvisible " + (topLevel ? "--maxdepth 1 " : "") + "--name \"^" + name + "$\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Waits for a message box titled <paramref name="title"/> (not the wizard's own window), then presses
        /// its OK or Yes button, and those of the boxes that follow, until the wizard ends; true when the box came.</summary>
        bool AnswerUntilExit(string win, string title, int seconds = 120)
        {
            bool seen = false;
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end && !wizard.HasExited; Thread.Sleep(1000))
            {
                seen = seen || Array.Exists(Windows(title, true), id => id != win);
                if (seen)
                    foreach (string id in Windows("(OK|Yes)")) Click(id, 10, 8);
            }
            return seen;
        }

        [Fact]
        public void DrRecoversTheNewestCatalogFromTheServerAndStartsTheClient()
        {
            StartServer();
            string marker = FakeProgram(Path.Combine(clientDB, "rbClient.exe"));
            string win = LoginStage("s3cret");
            Click(win, 621, 418);
            Assert.True(wizard.WaitForExit(120000));
            Assert.Equal("new catalog", Query(Path.Combine(clientDB, "backup.mdb"), "SELECT SetName FROM SetNames"));
            Assert.Contains("Status=True", File.ReadAllText(Path.Combine(clientDB, "TaskSch.ini")));
            Thread.Sleep(1000);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void DrWithAWrongPasswordReportsNoConnectionAndStops()
        {
            StartServer();
            string win = LoginStage("wrong");
            Click(win, 621, 418);
            Assert.True(AnswerUntilExit(win, "No Connection"));
            Assert.Equal(1, wizard.ExitCode);
            Assert.False(File.Exists(Path.Combine(clientDB, "backup.mdb")));
        }

        [Fact]
        public void DrOnAServerWithoutACatalogReportsThatItFoundNone()
        {
            StartServer(catalogs: false);
            string win = LoginStage("s3cret");
            Click(win, 621, 418);
            Assert.True(AnswerUntilExit(win, "Error", 60));
            Assert.Contains("Unable to get latest folder", File.ReadAllText(Path.Combine(clientDB, "Disaster.log")));
            Assert.False(File.Exists(Path.Combine(clientDB, "backup.mdb")));
        }

        [Fact]
        public void DrOnAnAccountNotAllowedToRecoverIsRefused()
        {
            StartServer("00000000000000000000000001");
            string win = LoginStage("s3cret");
            Click(win, 621, 418);
            Assert.True(AnswerUntilExit(win, "Not Authorized"));
            Assert.False(File.Exists(Path.Combine(clientDB, "backup.mdb")));
        }

        [Fact]
        public void LocalFolderRestoreWritesConfigDbAndResetsTheNewestCatalog()
        {
            string folder = Path.Combine(root, "local");
            WriteCatalog(Path.Combine(folder, "001", "backup!mdb{1}(B).001"), "old catalog", DateTime.Now.AddDays(-2));
            WriteCatalog(Path.Combine(folder, "002", "backup!mdb{2}(B).002"), "new catalog", DateTime.Now.AddHours(-1));
            string restore = FakeProgram(Path.Combine(root, "RBRestore.exe"));
            string win = LocalStage(folder);
            Click(win, 621, 418);
            Assert.True(AnswerUntilExit(win, "Restore"));
            Assert.True(wizard.HasExited);
            string config = File.ReadAllText(Path.Combine(root, "C:", "Temp", "ConfigDB.ini"));
            Assert.Contains("DBType=0", config);
            Assert.Contains("RType=Ser", config);
            string db = Path.Combine(root, Value(config, "DBPath").Replace('\\', '/'));
            Assert.Equal("new catalog", Query(db, "SELECT SetName FROM SetNames"));
            Assert.Equal("0", Query(db, "SELECT [Restore] FROM Catalog"));
            Assert.Equal("0", Query(db, "SELECT RStatus FROM SetNames"));
            RestoreStartedWithConfigDb(restore);
        }

        // RBRestore.exe, one folder above the wizard, gets the path of ConfigDB.ini (C:\Temp\ConfigDB.ini) as its one
        // argument; Mono splits Process.Start's argument string as a shell would, which eats a backslash
        static void RestoreStartedWithConfigDb(string marker)
        {
            Thread.Sleep(1000);
            Assert.Matches(@"^C:\\?Temp[\\/]ConfigDB\.ini$", File.ReadAllText(marker).Trim());
        }

        static string Value(string ini, string key)
        {
            return ini.Split(new[] { key + "=" }, StringSplitOptions.None)[1].Split('\n')[0].Trim();
        }

        // stage 1: "I know my ..." and Next; stage 2 from a folder: the key in grpInput, ASCII, the temp folder in Advanced
        string LocalStage(string folder)
        {
            string win = StartWizard(folder, "Restore");
            Click(win, 215, 268);
            Click(win, 621, 418);
            TypeAt(win, 139, 220, Key);
            Click(win, 45, 248);
            SetTempInAdvanced(win);
            return win;
        }

        // SQL Server chosen (rbSQL clicked on its text at 458,87: the bold Access overlaps its circle): the instance list
        // shows the stand-in's instance as the registry names it, and the catalog, a SQL Server backup zipped under its
        // temp name as the backup does, is restored into RBBACKUP on that server
        [Fact]
        public void LocalFolderSqlServerCatalogIsRestoredIntoTheServer()
        {
            SeedSqlInstance();
            string folder = Path.Combine(root, "local");
            WriteCatalog(Path.Combine(folder, "001", "backup!mdf{1}(B).001"), "old catalog", DateTime.Now.AddDays(-2), "001@backup!mdf{1}(B).rbb");
            WriteCatalog(Path.Combine(folder, "002", "backup!mdf{1}(B).002"), "new catalog", DateTime.Now.AddHours(-1), "002@backup!mdf{1}(B).rbb");
            string win = LocalStage(folder);
            Click(win, 458, 87);
            Click(win, 621, 418);
            Assert.True(AnswerUntilExit(win, "Restore"));
            string config = File.ReadAllText(Path.Combine(root, "C:", "Temp", "ConfigDB.ini"));
            Assert.Contains("DBType=1", config);
            Assert.Equal(Environment.MachineName, Value(config, "DBServer"));
            string db = Path.Combine(root, "sqlserver", "RBBACKUP.mdf");
            Assert.Equal("new catalog", Query(db, "SELECT SetName FROM SetNames"));
            Assert.Equal("0", Query(db, "SELECT [Restore] FROM Catalog"));
        }

        // the default instance as SQL Server setup names it in the registry
        void SeedSqlInstance()
        {
            string instances = Path.Combine(root, "reg", "LocalMachine", "software", "microsoft", "microsoft sql server", "instance names", "sql");
            Directory.CreateDirectory(instances);
            File.WriteAllText(Path.Combine(instances, "values.xml"), "<values><value name=\"MSSQLSERVER\" type=\"string\">MSSQL.1</value></values>");
        }

        // DR with SQL Server (offered as the client's settings have PType 2): the newest SQL Server catalog on the server
        // goes into RBBACKUP, the client's settings are switched to it and the client starts
        [Fact]
        public void DrRestoresTheNewestSqlServerCatalogAndSwitchesTheClient()
        {
            SeedSqlInstance();
            StartServer();
            WriteCatalog(Path.Combine(storage, "alice", "001", "backup!mdf{1}(B).001"), "old sql catalog", DateTime.Now.AddDays(-2), "001@backup!mdf{1}(B).rbb");
            WriteCatalog(Path.Combine(storage, "alice", "002", "backup!mdf{1}(B).002"), "new sql catalog", DateTime.Now.AddHours(-1), "002@backup!mdf{1}(B).rbb");
            string marker = FakeProgram(Path.Combine(clientDB, "rbClient.exe"));
            string win = LoginStage("s3cret");
            Click(win, 458, 87);
            Click(win, 621, 418);
            Assert.True(wizard.WaitForExit(120000));
            Assert.Equal("new sql catalog", Query(Path.Combine(root, "sqlserver", "RBBACKUP.mdf"), "SELECT SetName FROM SetNames"));
            var settings = XDocument.Load(Path.Combine(root, "reg", "LocalMachine", "software", "quantum tech, inc.", "remote backup", "settings", "values.xml"))
                .Root.Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
            Assert.Equal("1", settings["DBType"]);
            Assert.Equal("RBBACKUP", settings["DBName"]);
            Thread.Sleep(1000);
            Assert.True(File.Exists(marker));
        }

        // ServerConfig.ini beside the wizard makes it the web restore: the server and port come from it, not from the user
        [Fact]
        public void WebRestoreTakesTheServerFromServerConfigAndHandsOverToRBRestore()
        {
            StartServer();
            Directory.CreateDirectory(Path.Combine(root, "app"));
            File.WriteAllText(Path.Combine(root, "app", "ServerConfig.ini"), "[Server]\r\nServer=127.0.0.1\r\nPort=" + server.Port + "\r\n");
            string restore = FakeProgram(Path.Combine(root, "RBRestore.exe"));
            string win = StartWizard(null, "Web Restore");
            Click(win, 215, 268);
            Click(win, 621, 418);
            Thread.Sleep(1500);
            TypeAt(win, 225, 216, "alice");
            TypeAt(win, 225, 250, "s3cret");
            TypeAt(win, 225, 287, "grp1");
            TypeAt(win, 225, 323, Key);
            Click(win, 65, 358);
            SetTempInAdvanced(win);
            Click(win, 621, 418);
            Assert.True(AnswerUntilExit(win, "Restore"));
            string config = File.ReadAllText(Path.Combine(root, "C:", "Temp", "ConfigDB.ini"));
            Assert.Contains("RType=Web", config);
            Assert.Equal("new catalog", Query(Path.Combine(root, Value(config, "DBPath").Replace('\\', '/')), "SELECT SetName FROM SetNames"));
            RestoreStartedWithConfigDb(restore);
        }

        // a patch catalog names its base in %session$info.ini, read as the Windows profile API reads it
        [Fact]
        public void ReadBaseInfoNamesTheBaseOfAPatchCatalog()
        {
            string session = Path.Combine(root, "%session$info.ini");
            File.WriteAllText(session, "[Session]\r\nPatchMDB=True\r\nBaseMDB=001/backup!mdb{1}(B).001\r\n");
            using (frmEncryptionKey form = new frmEncryptionKey())
            {
                Assert.Equal("001/backup!mdb{1}(B).001", form.ReadBaseInfo(session));
                File.WriteAllText(session, "[Session]\r\nPatchMDB=False\r\nBaseMDB=001/backup!mdb{1}(B).001\r\n");
                Assert.Null(form.ReadBaseInfo(session));
            }
        }

        [Fact]
        public void GetLatestFolderTakesTheFolderOfTheNewestCatalog()
        {
            string folder = Path.Combine(root, "local");
            WriteCatalog(Path.Combine(folder, "001", "backup!mdb{1}(B).001"), "old", DateTime.Now.AddHours(-1));
            WriteCatalog(Path.Combine(folder, "002", "backup!mdb{2}(B).002"), "older", DateTime.Now.AddDays(-3));
            File.WriteAllText(Path.Combine(folder, "002", "backup!mdb{2}(B).zip"), "not a catalog of 002");
            using (frmEncryptionKey form = new frmEncryptionKey())
            {
                object[] args = { folder, null };
                object latest = typeof(frmEncryptionKey).GetMethod("GetLatestFolder", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
                Assert.Equal(Path.Combine(folder, "001"), latest);
                Assert.Equal(Path.Combine(folder, "001", "backup!mdb{1}(B).001"), args[1]);
            }
        }

        // the schema upgrade on a SQL Server catalog (the stand-in's RBBACKUP.mdf) creates LongPaths256 and the added columns
        [Fact]
        public void CreateLongPaths256AddsTheTableAndColumnsOnSqlServer()
        {
            string db = Path.Combine(root, "sqlserver", "RBBACKUP.mdf");
            Directory.CreateDirectory(Path.GetDirectoryName(db));
            Query(db, "CREATE TABLE [Catalog]([ID] INTEGER); CREATE TABLE [Schedule]([ID] INTEGER)");
            SqliteConnection.ClearAllPools();
            Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.GetDirectoryName(db));
            try
            {
                Restore.UIControls.Manager.DBType = 1;
                Restore.UIControls.Manager.DBServer = "(local)";
                Restore.UIControls.Manager.DBName = "RBBACKUP";
                Restore.UIControls.Manager.DBUser = Restore.UIControls.Manager.DBPass = "";
                new rbRestore().CreateLongPaths256();
            }
            finally
            {
                Restore.UIControls.Manager.DBType = 0;
                Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", null);
            }
            // the wizard's rbRestore keeps its connection open, so the file is read in its WAL mode
            Assert.Equal("1", Query(db + ";Journal Mode=Wal", "SELECT COUNT(*) FROM sqlite_master WHERE name = 'LongPaths256'"));
            Assert.Equal("0", Query(db + ";Journal Mode=Wal", "SELECT COUNT([LPathID]) + COUNT([PartialPurge]) + COUNT([BackupLocation]) FROM [Catalog]"));
            Assert.Equal("0", Query(db + ";Journal Mode=Wal", "SELECT COUNT([BackupLocation]) + COUNT([Purge]) FROM [Schedule]"));
        }
    }
}
