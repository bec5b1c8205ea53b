using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ZalroVel;

namespace Zalrovel.Tests
{
    /// <summary>
    /// Plug-in jobs of a session beside PluginTests (same work folder and registry, BackupJobTests.Work): the form, in this
    /// process and not shown, set up as frmBackupProgress_Load and Start_Scan set it up.
    /// </summary>
    public class PluginJobsTests : IDisposable
    {
        readonly BackupJobTests env = new BackupJobTests();
        readonly string app, work;
        frmBackupProgress window;

        /// <summary>The form, made when a test first uses it: its timers (preparation, transfer) tick in every message loop after that.</summary>
        frmBackupProgress form => window ?? (window = new frmBackupProgress());

        public PluginJobsTests()
        {
            app = (string)typeof(BackupJobTests).GetField("app", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(env);
            work = Path.GetDirectoryName(app);
        }

        public void Dispose() { window?.Dispose(); env.Dispose(); }

        object Field(string name) => typeof(frmBackupProgress).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        void SetField(string name, object value) => typeof(frmBackupProgress).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, value);
        object Call(string method, params object[] args) => typeof(frmBackupProgress).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args);

        /// <summary>The session's set-up up to its scan (frmBackupProgress_Load, Start_Scan), with the transaction database made.</summary>
        void StartSession(params string[] more)
        {
            SetField("log", new LogWriter());
            BackupSet_Info.SetNameID = 1;
            DBConn.DBTempPath = Path.Combine(app, "TempDB");
            DBConn.DBTempName = "DBTemp.mdb";
            SetField("sTrans_DB_Path", Path.Combine(app, "TempDB", "tempDB.mdb"));
            foreach (string m in new[] { "Initiate_Connection", "get_BackupSet_Info", "get_BackupSetUpINI_Info", "getpreftabdatils", "get_Schedule_Info", "get_Next_SubFolder" }.Concat(more))
                Call(m);
        }

        DataTable Catalog()
        {
            DataTable dt = new DataTable();
            using (OleDbConnection c = new OleDbConnection(DBConn.ConnString_TransDB))
                new OleDbDataAdapter("SELECT [File], [Filename], [OrigSize], [OneDriveDownloadFileID] FROM [Catalog]", c).Fill(dt);
            return dt;
        }

        string Logs() => string.Join("\n", Directory.GetFiles(Path.Combine(work, "logs"), "*", SearchOption.AllDirectories).Select(f => "== " + f + "\n" + File.ReadAllText(f)));

        /// <summary>OneDrive as a source (tmrODrive_Elapsed, DownloadFileFromOneDrive): the set's OneDrive for Business files that the
        /// scan found offline are downloaded through OneDriveCorporateApi from the Graph stand-in's drive of the set's user and
        /// catalogued; a file that the download does not bring whole (here: gone from the drive; a size that differs takes the
        /// same branch) is tried three times, then reported as the code says.</summary>
        [Fact]
        public void OneDriveFilesAreDownloadedAndCatalogued()
        {
            string graph = Path.Combine(work, "graph"), docs = Path.Combine(graph, "users", "alice@contoso.com", "Docs");
            Directory.CreateDirectory(docs);
            File.WriteAllText(Path.Combine(graph, "apps.txt"), "contoso app-1 s3cret\n");
            File.WriteAllText(Path.Combine(docs, "Report.docx"), string.Concat(Enumerable.Repeat("report ", 5000)));
            Environment.SetEnvironmentVariable("GRAPH_DRIVE_ROOT", graph);
            // the set's app as rbClient's OneDrive Options keep it
            rClient.Global.StartupSetID = 1;
            ClientWindow.OneDriveOptions("app-1", "s3cret", "contoso", "alice@contoso.com");
            StartSession("LoadOneDriveParamaters", "gen_Trans_DB");
            // the scan's filter with the files that the enumeration found offline (files on demand: no local data)
            foreach (string f in new[] { "Report.docx", "Gone.xlsx" })
                Call("Filter_Data_Delimon", null, @"C:\Users\alice\OneDrive\Docs\" + f, Path.GetExtension(f), DateTime.UtcNow, DateTime.UtcNow, 35000L, true);
            Assert.True(((IList)Field("lstOneDrive_Coll")).Count == 2, Logs());
            // the scan's end (get_IncludedFiles) starts the OneDrive timer of frmBackupProgress_Load: it connects, takes one file a tick, then ends the scan
            SetField("FILE_SCAN_COMPLETED", true);
            System.Timers.Timer tmr = new System.Timers.Timer(1000);
            System.Timers.ElapsedEventHandler tick = (System.Timers.ElapsedEventHandler)typeof(frmBackupProgress).GetMethod("tmrODrive_Elapsed", BindingFlags.Instance | BindingFlags.NonPublic)
                .CreateDelegate(typeof(System.Timers.ElapsedEventHandler), form);
            object gate = new object();
            bool stopped = false;
            // a tick runs to its first await under the gate: the scan's end (no await) is over once the gate is taken
            tmr.Elapsed += (s, e) => { lock (gate) if (!stopped) tick(s, e); };
            SetField("tmrODrive", tmr);
            tmr.Enabled = true;
            for (int i = 0; i < 600 && !(bool)Field("IsScanCompleted"); i++) System.Threading.Thread.Sleep(100);
            lock (gate) stopped = true;
            tmr.Dispose();
            DataRow row = Catalog().Rows.Cast<DataRow>().SingleOrDefault(r => ((string)r["File"]).EndsWith("Report.docx"));
            Assert.True(row != null && File.ReadAllText((string)row["Filename"]) == File.ReadAllText(Path.Combine(docs, "Report.docx")), Logs());
            Assert.Contains("EXCP(ONEDRIVE DOWNLOAD FAILED) FILE: " + @"C:\Users\alice\OneDrive\Docs\Gone.xlsx", Logs());
        }

        /// <summary>SQL Server dumps (Append_Catalog_SQL_Plugin): once the session passes its files per subfolder (intScanSize) the
        /// subfolder moves on (IncrementFolder), but every catalog row keeps the session's extension, the key of its BackupAudit row.</summary>
        [Fact]
        public void SqlDumpsPastTheFolderSizeKeepTheSessionExtension()
        {
            StartSession("gen_Trans_DB");
            Counter.Files_Inserted = 0;
            Counter.Files_Inserted_Excp = 0;
            SetField("intScanSize", 1);
            string ext = BackupSet_Info.Next_Extension;
            foreach (string db in new[] { "Sales", "Stock" })
            {
                string dump = Path.Combine(work, db + ".rbsql");
                File.WriteAllText(dump, "dump of " + db);
                Call("Append_Catalog_SQL_Plugin", new SQLPlugin { FilePath = dump, FileName = db + ".rbsql", FileExt = ".rbsql", FileSize = 12, ModifiedDate = DateTime.Now, DepFolder = "Full" });
            }
            Assert.NotEqual(ext, BackupSet_Info.Next_SubFolder);
            DataTable dt = new DataTable();
            using (OleDbConnection c = new OleDbConnection(DBConn.ConnString_TransDB))
                new OleDbDataAdapter("SELECT [Extension] FROM [Catalog]", c).Fill(dt);
            Assert.Equal(new[] { ext, ext }, dt.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
        }

        /// <summary>The session's catalog batch (InsertPrimaryCatalogforTransBatch_MDB): a Catalog_Temp row of a file over 2 GB reaches the
        /// Catalog with its sizes.</summary>
        [Fact]
        public void CatalogBatchKeepsAFileOver2GB()
        {
            StartSession("gen_Trans_DB");
            using (OleDbConnection c = new OleDbConnection(DBConn.ConnString_TransDB))
            {
                c.Open();
                new OleDbCommand("INSERT INTO [Catalog_Temp]([DateStamp], [SetNameID], [Extension], [File], [Status], [Filename], [StoreMethod], [StoreName], [OrigSize], [PrepSize], "
                    + "[SubFolder], [FullPFolder], [ModifiedDate], [ProcessStage], [DrateRelModule]) VALUES ('" + DateTime.Now + "', 1, '" + BackupSet_Info.Next_Extension
                    + "', 'C:\\DATA\\BIG.VHD', 2, 'C:\\data\\big.vhd', 1, 'big.rbx', 3000000000, 3000000001, '/" + BackupSet_Info.Next_SubFolder + "', 'Full', '" + DateTime.Now + "', '0', 0)", c).ExecuteNonQuery();
            }
            Assert.True((bool)Call("InsertPrimaryCatalogforTransBatch_MDB", DBConn.ConnString_TransDB), Logs());
            DataRow row = new rClient.DBModule().get_Data("SELECT [OrigSize], [PrepSize] FROM [Catalog] WHERE [StoreName] = 'big.rbx'").Rows.Cast<DataRow>().SingleOrDefault();
            Assert.True(row != null, Logs());
            Assert.Equal(new[] { 3000000000L, 3000000001L }, new[] { Convert.ToInt64(row["OrigSize"]), Convert.ToInt64(row["PrepSize"]) });
        }

        /// <summary>A MySQL database whose dump fails (Process_Other_SQL_Plugins): MySQL's mysqldump, given the password on its command
        /// line, writes its password warning before the error on stderr; the error is logged.</summary>
        [Fact]
        public void FailedMySqlDumpHasItsErrorLogged()
        {
            FailingDump("echo 'mysqldump: [Warning] Using a password on the command line interface can be insecure.' >&2\n");
            Assert.Contains("Unknown database 'crm'", Logs());
        }

        /// <summary>A dump tool that writes more than a pipe holds to stdout and stderr (Process_Other_SQL_Plugins): the dump ends
        /// and its error is logged.</summary>
        [Fact]
        public void DumpToolWithLongOutputEnds()
        {
            FailingDump("head -c 200000 /dev/zero | tr '\\0' x\nhead -c 200000 /dev/zero | tr '\\0' y >&2\necho >&2\n");
            Assert.Contains("Unknown database 'crm'", Logs());
        }

        /// <summary>Process_Other_SQL_Plugins on a MySQL database in a new session, with a mysqldump in the work folder that runs the
        /// given lines, then fails with an unknown database; the call must end within a minute.</summary>
        void FailingDump(string lines)
        {
            StartSession();
            string tool = Path.Combine(work, "mysqldump.exe");
            File.WriteAllText(tool, "#!/bin/sh\n" + lines
                + "echo \"mysqldump: Got error: 1049: Unknown database 'crm' when selecting the database\" >&2\nexit 2\n");
            DbServers.Run("chmod", "+x \"" + tool + "\"");
            BackupSet_Info.MySQL_EXE_Path = tool;
            Assert.True(System.Threading.Tasks.Task.Run(() => Call("Process_Other_SQL_Plugins", Path.Combine(work, "crm.sql"), true)).Wait(60000));
        }

        /// <summary>A program of the project (a stand-in built beside the tests) where its installer puts it, in the client folder.</summary>
        string Installed(string exe)
        {
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(PluginJobsTests).Assembly.Location), exe), Path.Combine(app, exe), true);
            return Path.Combine(app, exe);
        }

        /// <summary>System State (get_Included_Plugins' .rbss branch, Process_SystemState_Plugin_Files): the node ticked in rbClient's
        /// folder tree; Zalrovel.exe, as rbService starts it, has rdll.exe of the client folder collect the state into the item's
        /// folder, zips that folder into the .rbss, sends it and catalogues it as System State.</summary>
        [Fact]
        public void SystemStateTickedInRbClientIsCollectedByRdllZippedSentAndCatalogued()
        {
            Installed("rdll.exe");
            string images = ClientWindow.Images();
            try
            {
                // the plug-in as its installer registers it; its node and item in the window, included and saved
                ClientWindow.Plugin(app, "System State", "rdll", null, null);
                using (rClient.frmRbclient f = ClientWindow.Open())
                {
                    Assert.Equal(new[] { "System State" }, ClientWindow.OpenNode(f, "System State"));
                    ClientWindow.Include(f, "System State");
                    ClientWindow.Close(f);
                }
            }
            finally { if (images != null) Directory.Delete(images, true); }
            string log = (string)typeof(BackupJobTests).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(env, new object[] { new[] { "1", "N" } });
            string rbss = new rClient.DBModule().get_Data("SELECT [Filename] FROM [Catalog] WHERE [Status] = 2 AND [Filename] LIKE '%.rbss' AND [Plugin] = 'System State'").Rows.Cast<DataRow>()
                .Select(r => (string)r["Filename"]).SingleOrDefault();
            Assert.True(rbss != null && rbss.Replace('\\', '/').EndsWith("/System State/System State.rbss"), log);
            Assert.Equal(new rClient.DBModule().get_Data("SELECT [ID] FROM [Catalog] WHERE [Status] = 2").Rows.Count,
                Directory.GetFiles(Path.Combine(work, "server", "alice"), "*.rbx", SearchOption.AllDirectories).Length);
            // the zip holds what rdll.exe collected; its folder is gone
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(rbss))
                Assert.Contains("SOFTWARE.reg", zip.Entries.Select(e => e.FullName));
            Assert.False(Directory.Exists(rbss.Substring(0, rbss.Length - 5)));
        }

        /// <summary>Full image (get_Included_Plugins' .vhd branch, Process_BMR_Files, Backup_BMRFiles): a Full Image set with a volume
        /// ticked in rbClient, its schedule's Server ticked with the chunking the schedule asks for then; Zalrovel.exe, as rbService
        /// starts it, has the imaging tool that Settings\bmrFilePath names (an installer setting) image the volume with the set's
        /// options, then prepares, sends and catalogues the image.</summary>
        [Fact]
        public void FullImageOfAVolumeTickedInRbClientIsImagedSentAndCatalogued()
        {
            // the tool and the product's library it uses
            Installed("RBCommon.dll");
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings"))
                k.SetValue("bmrFilePath", Installed("VolumeImage.exe"));
            string volume = ClientWindow.SaveVolume();
            rClient.frmBackupSchedule s = new rClient.frmBackupSchedule();
            s.Show();
            System.Windows.Forms.Application.DoEvents();
            ClientWindow.Get<System.Windows.Forms.CheckBox>(s, "chkServer").Checked = true;
            // chunking with the compression level it asks for
            ClientWindow.Get<System.Windows.Forms.ComboBox>(s, "cmbCompressionLevel").SelectedIndex = 2;
            ClientWindow.Get<System.Windows.Forms.CheckBox>(s, "cbSplit").Checked = true;
            rClient.Global.IsDirty = true;
            s.GetType().GetMethod("btnApply_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, new object[] { null, EventArgs.Empty });
            s.Dispose();
            // a chunked image is catalogued with the prepared size of the image it wrote, with no five-minute wait for one
            using (System.Diagnostics.Process p = env.Start("2", "N"))
                if (!p.WaitForExit(240000)) p.Kill();
            DataRow row = new rClient.DBModule().get_Data("SELECT [Filename], [StoreName], [SubFolder], [PrepSize] FROM [Catalog] WHERE [Status] = 2 AND [Plugin] = 'Full Image Backup'")
                .Rows.Cast<DataRow>().SingleOrDefault();
            Assert.True(row != null, env.Logs());
            // on the server in the account's session folder, of its prepared size; the image holds the volume and the set's options
            FileInfo sent = new FileInfo(Path.Combine(work, "server", "alice", ((string)row["SubFolder"]).Trim('/'), (string)row["StoreName"]));
            Assert.True(sent.Exists && sent.Length == Convert.ToInt64(row["PrepSize"]), env.Logs());
            Assert.Equal(new[] { "Volume image of " + volume + "\\", "Options=Dynamic mbr Online 1024 false" }, File.ReadLines(((string)row["Filename"]).Replace('\\', '/')).Take(2));
        }
    }
}
