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
        readonly frmBackupProgress form = new frmBackupProgress();

        public PluginJobsTests()
        {
            app = (string)typeof(BackupJobTests).GetField("app", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(env);
            work = Path.GetDirectoryName(app);
        }

        public void Dispose() { form.Dispose(); env.Dispose(); }

        object Field(string name) => typeof(frmBackupProgress).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        void SetField(string name, object value) => typeof(frmBackupProgress).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, value);
        object Call(string method, params object[] args) => typeof(frmBackupProgress).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args);

        void Sql(params string[] sql)
        {
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + Path.Combine(app, "backup.mdb") + "; Mode=16"))
            {
                c.Open();
                foreach (string s in sql) new OleDbCommand(s, c).ExecuteNonQuery();
            }
        }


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

        /// <summary>Writes a small program (a shell script) that stands in for a Windows host tool: it records its arguments in
        /// &lt;path&gt;.args, then runs the commands given.</summary>
        static void Tool(string path, string commands)
        {
            File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + path + ".args'\n" + commands + "\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        void AddPlugin(string name, string ext) => Sql("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status]) VALUES (1, 'ADDED_PLUGINS', '" + name + "', '" + ext + "', 5, 2)");

        /// <summary>System State (get_Included_Plugins' .rbss branch, Process_SystemState_Plugin_Files): rdll.exe in the client folder
        /// collects the state into the item's folder ("-backup &lt;folder&gt;"), the folder is zipped into the .rbss and catalogued.</summary>
        [Fact]
        public void SystemStateIsCollectedByRdllZippedAndCatalogued()
        {
            string rbss = Path.Combine(app, "Temp", "SystemState", "System State.rbss"), folder = rbss.Substring(0, rbss.Length - 5);
            Tool(Path.Combine(app, "rdll.exe"), "mkdir -p \"$2\" && echo hive > \"$2/SYSTEM\"");
            StartSession();
            AddPlugin(rbss, ".rbss");
            Call("get_Included_Plugins");
            Assert.True(File.Exists(Path.Combine(app, "rdll.exe.args")), Logs());
            Assert.Equal("-backup\n" + folder + "\n", File.ReadAllText(Path.Combine(app, "rdll.exe.args")));
            Assert.True(Catalog().Rows.Cast<DataRow>().Any(r => (string)r["Filename"] == rbss), Logs());
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(rbss))
                Assert.Equal("SYSTEM", zip.Entries.Single().FullName);
            Assert.False(Directory.Exists(folder));
        }

        /// <summary>Full image (get_Included_Plugins' .vhd branch, Process_BMR_Files, Backup_BMRFiles): the imaging tool that
        /// Settings\bmrFilePath names images the volume into the local mirror's session folder, reports success in its .ini beside
        /// it, and the image is catalogued for transfer; the volume's size comes from the drive list (update_BMR_Mode).</summary>
        [Fact]
        public void FullImageRunsTheImagingToolAndIsCatalogued()
        {
            string tool = Path.Combine(app, "imaging.exe"), mirror = Path.Combine(work, "mirror"), drive = DriveInfo.GetDrives().First(d => d.IsReady && d.DriveType == DriveType.Fixed).Name.TrimEnd('\\');
            Tool(tool, "t=$(printf '%s' \"$2\" | tr '\\\\' /)\nmkdir -p \"$(dirname \"$t\")\" && echo image > \"$t\"\n" +
                "printf '[BMR]\\nStatus=Backup operation finished successfully!\\nProgress=100.00%%\\nFtype=VHD\\n' > '" + Path.ChangeExtension(tool, ".ini") + "'");
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings"))
            {
                k.SetValue("bmrFilePath", tool);
                k.SetValue("LocalTransferPath", mirror);
            }
            Sql("UPDATE [Schedule] SET [BackupLocation] = '0100'");
            // rbClient's BackupSetUp.ini in the client folder, as frmBackupProgress_Load finds it
            File.WriteAllText(Path.Combine(app, "BackupSetUp.ini"), "[NGClient]\n");
            BackupSetUp_INI_Info.BackupSetUpINI_Name = "BackupSetUp.ini";
            BackupSetUp_INI_Info.BackupSetUpINI_Path = DBConn.DB_Path;
            Call("Load_Registry");
            StartSession();
            AddPlugin(drive + ".vhd", ".vhd");
            Call("get_Included_Plugins");
            Assert.True(File.Exists(tool + ".args"), Logs());
            string[] args = File.ReadAllLines(tool + ".args");
            Assert.Equal(drive + "\\", args[0]);
            Assert.StartsWith(mirror + "\\" + BackupSet_Info.Next_SubFolder + "\\" + drive, args[1]);
            // the space mode as the schedule dialog saved it (its free-space box unticked: Fixed), the other BMR settings their defaults
            Assert.Equal(new[] { "Fixed", "mbr", "Online", "1024", "false" }, args.Skip(2));
            DataTable dt = new DataTable();
            using (OleDbConnection c = new OleDbConnection(DBConn.ConnString_TransDB))
                new OleDbDataAdapter("SELECT [Filename], [StoreName], [PrepSize] FROM [Catalog_Temp] WHERE [Plugin] = 'Full Image Backup'", c).Fill(dt);
            Assert.True(dt.Rows.Count == 1 && args[1].EndsWith((string)dt.Rows[0]["StoreName"]) && Convert.ToInt64(dt.Rows[0]["PrepSize"]) == 6, Logs());
            Assert.Contains("Calling(calc_BMR_DriveSize) - " + new DriveInfo(drive).TotalSize / 1048576 + " MB", Logs());
        }
    }
}
