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
        // the engine's store names take the drive from the path (the text before its ':'): the files sit under a "C:" folder
        readonly string app = Path.Combine(Work, "app"), data = Path.Combine(Work, "C:", "data"), storage = Path.Combine(Work, "server"), logs = Path.Combine(Work, "logs");
        readonly BackupServer.FtpServer server;

        static BackupJobTests()
        {
            // HKLM of this process and of Zalrovel.exe lives in the work folder (Mono's machine registry store)
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "reg"));
        }

        const string CatalogColumns = "[DateStamp] DateTime, [SetNameID] LONG, [Extension] Text(10), [File] Memo, [Restore] LONG, [Status] LONG, " +
            "[Attributes] Text(50), [Filename] Memo, [StoreMethod] LONG, [StoreName] Memo, [LongPathID] LONG, [OrigSize] Double, [PrepSize] Double, " +
            "[PrepResult] LONG, [TrfResult] LONG, [EncryptMethod] LONG, [SubFolder] Text(255), [Patch] LONG, [PatchName] Memo, [FullPFolder] Memo, " +
            "[Plugin] Text(255), [BackupLocation] Memo, [DependentFolder] Memo, [DependentSN] Memo, [ModifiedDate] DateTime, [PatchResult] LONG, " +
            "[LPathID] LONG, [PartialPurge] Text(1), [ProcessStage] Text(5), [Split] LONG, [DrateRelModule] LONG, [CloudBackupLocation] Memo, " +
            "[S3ID] Text(50), [ODID] Text(50), [GDID] Text(50), [DBXID] Text(50), [OneDriveFileID] Memo, [GoogleDriveFileID] Memo, [ExchFileName] Memo, " +
            "[BBOrigName] Memo, [BBCatID] LONG, [OneDriveDownloadFileID] Memo, [HyperVCatID] LONG, [SplitCount] LONG, [BasePatchName] Memo, [FileIndex] LONG, [FileVersion] Text(50)";

        public BackupJobTests()
        {
            foreach (string d in new[] { app, data, storage, logs, Path.Combine(app, "TempDB"), Path.Combine(Work, "temp") }) Directory.CreateDirectory(d);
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
            Sql(Path.Combine(app, "backup.mdb"),
                "CREATE TABLE [SetNames]([ID] LONG, [Name] Text(50), [AutoSelect] LONG, [BUType] LONG, [PType] LONG, [SQLInstance] Text(50), [SQLUser] Text(50), [SQLPass] Text(50), " +
                    "[MySQLInstance] Text(50), [MySQLUser] Text(50), [MySQLPass] Text(50), [MySQLPort] Text(10), [PSQLInstance] Text(50), [PSQLUser] Text(50), [PSQLPass] Text(50), [PSQLPort] Text(10))",
                "CREATE TABLE [Schedule]([SetNameID] LONG, [BackupLocation] Text(10), [CloudBackupLocation] Text(40), [CntCTD] Text(10), [CompLevel] LONG, [EncryptMethod] LONG, [FileSelection] LONG, " +
                    "[PatchMode] LONG, [PatchNumber] LONG, [PatchThreshold] LONG, [Permanent] LONG, [Shutdown] LONG, [SizeLimit] LONG, [StoreMethod] LONG, [Window] LONG, [BackupWindow] LONG, " +
                    "[ChunkSize] LONG, [ThresholdSize] LONG, [Split] Text(10), [BUType] LONG)",
                "CREATE TABLE [BackupSet]([ID] COUNTER PRIMARY KEY, [SetNameID] LONG, [FilePath] Memo, [FileName] Memo, [FileExt] Text(10), [Type] LONG, [Status] LONG)",
                "CREATE TABLE [BackupAudit]([ID] COUNTER PRIMARY KEY, [SetNameID] LONG, [DateStamp] DateTime, [StartTimeStamp] DateTime, [Extension] Text(10), [SubFolder] Text(10), [Attributes] Text(50), " +
                    "[Status] LONG, [Selected] LONG, [SelectedBytes] Double, [Prepared] LONG, [PreparedBytes] Double, [Transferred] LONG, [TransferredBytes] Double, [Skipped] LONG, " +
                    "[SkippedBytes] Double, [NotStored] LONG, [NotStoredBytes] Double, [Warnings] LONG, [HostRcdID] LONG, [Permanent] LONG, [Plugins] Memo, [ExchBackupType] LONG)",
                "CREATE TABLE [BackupAuditLog]([ID] COUNTER PRIMARY KEY, [DateStamp] DateTime, [SetNameID] LONG, [Extension] Text(10), [File] Memo, [Filename] Memo, [Exception] Memo, [ExcepCode] LONG)",
                "CREATE TABLE [Catalog]([ID] COUNTER PRIMARY KEY, " + CatalogColumns + ")",
                "CREATE TABLE [Patch]([ID] COUNTER PRIMARY KEY, [SetNameID] LONG, [CatalogID] LONG, [FileName] Memo, [BasePatchName] Memo, [PatchCount] LONG, [PatchStatus] LONG, [LastBaseName] Memo)",
                "CREATE TABLE [LongPaths256]([LPathID] LONG, [SetNameID] LONG, [Extension] Text(10), [SourceFolder] Memo, [SourceFile] Memo)",
                "CREATE TABLE [Preferences]([FTPLogin] Text(255), [FTPPassword] Text(255), [ServerURL] Text(255), [FTPPort] Text(10), [Authentication] Text(255), [TempPath] Text(255), " +
                    "[PatchRefPath] Text(255), [FIBTempPath] Text(255), [EncryptPW] Text(255), [EncryptMethod] LONG, [HowHeard] Text(255), [LMFLock] Text(255))",
                "CREATE TABLE [ErrorHandling]([ID] COUNTER PRIMARY KEY, [DateStamp] DateTime, [SetNameID] LONG, [ErrorMsg] Memo, [ErrorCode] Text(20), [Status] LONG)",
                "CREATE TABLE [CloudDrive]([CloudID] LONG, [CloudType] LONG, [SetID] LONG, [Status] LONG)",
                "CREATE TABLE [PauseSchedule]([ID] COUNTER PRIMARY KEY, [SetNameID] LONG, [RescheduleDate] DateTime, [Frequency] LONG, [Days] Text(100), [Break1] LONG, [Break1Pause] DateTime, " +
                    "[Break1Resume] DateTime, [Break2] LONG, [Break2Pause] DateTime, [Break2Resume] DateTime, [Status] LONG)",
                "INSERT INTO [SetNames]([ID], [Name], [AutoSelect], [BUType], [PType]) VALUES (1, 'Documents', 0, 3, 0)",
                "INSERT INTO [Schedule]([SetNameID], [BackupLocation], [CompLevel], [EncryptMethod], [FileSelection], [PatchMode], [Permanent], [SizeLimit], [StoreMethod], [Split], [BUType]) " +
                    "VALUES (1, '1000', 6, 7, 1, 0, 0, 0, 0, 'false', 3)",
                "INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status]) VALUES (1, '" + Path.GetDirectoryName(data) + "', 'data', '', 2, 2)",
                "INSERT INTO [Preferences]([FTPLogin], [FTPPassword], [ServerURL], [FTPPort], [Authentication], [TempPath], [PatchRefPath], [EncryptPW], [EncryptMethod], [HowHeard]) VALUES ('" +
                    enc("alice") + "', '" + enc("s3cret") + "', '" + enc("127.0.0.1") + "', '" + server.Port + "', '" + enc("grp1") + "', '" + Path.Combine(Work, "temp") + "', '" +
                    Path.Combine(Work, "temp") + "', '" + enc("0123456789abcdef0123456789abcdef") + "', 7, '')");
            // the installer's templates: a transaction database and the list of them (DBTemp)
            Sql(Path.Combine(app, "TempDB", "tempDB.mdb"),
                "CREATE TABLE [Catalog]([ID] COUNTER PRIMARY KEY, " + CatalogColumns + ")",
                "CREATE TABLE [Catalog_Temp]([ID] COUNTER PRIMARY KEY, [CatID] LONG, " + CatalogColumns + ")",
                "CREATE TABLE [BackupAuditLog]([ID] COUNTER PRIMARY KEY, [SetNameID] LONG, [Extension] Text(10), [FileName] Memo, [StoreName] Memo, [ErrorMsg] Memo, [ErrorCode] LONG, [DateStamp] DateTime)",
                "CREATE TABLE [Patch]([ID] COUNTER PRIMARY KEY, [SetNameID] LONG, [CatalogID] LONG, [FileName] Memo, [BasePatchName] Memo, [PatchCount] LONG, [PatchStatus] LONG)",
                "CREATE TABLE [SPLIT_DATA]([ID] COUNTER PRIMARY KEY, [CatID] LONG, [SplitName] Memo, [StoreName] Memo, [SplitSize] Double, [SplitType] LONG, [CreatedDate] DateTime, [GoogleDriveFileID] Memo, [OneDriveFileID] Memo)",
                "CREATE TABLE [LongPaths]([PathID] COUNTER PRIMARY KEY, [LongPath] Memo)");
            Sql(Path.Combine(app, "TempDB", "DBTemp.mdb"),
                "CREATE TABLE [DBNames]([ID] COUNTER PRIMARY KEY, [DBName] Text(255), [DateStamp] DateTime, [SetNameID] LONG, [Extension] Text(10), [RecordsCount] LONG, [Status] Text(2))");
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
