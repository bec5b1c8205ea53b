using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZalroVel;

namespace Zalrovel.Tests
{
    /// <summary>
    /// A session's other runs and controls (incremental, resume, unreadable file, quotas, cancel, close, resource
    /// monitor, view logs): the catalog, registry and server of BackupJobTests through TargetTests' helpers.
    /// </summary>
    public class SessionJobsTests : IDisposable
    {
        readonly TargetTests t = new TargetTests();
        readonly string data, alice;

        public SessionJobsTests()
        {
            data = t.Field<string>("data");
            alice = Path.Combine(t.Field<string>("storage"), "alice");
        }

        public void Dispose() { t.Dispose(); }

        static object Call(frmBackupProgress f, string method) => typeof(frmBackupProgress).GetMethod(method, TargetTests.Own).Invoke(f, null);

        /// <summary>The window in the transfer stage of session 001 of set 1 (its BackupAudit row written, as Start_Scan does).</summary>
        frmBackupProgress InSession()
        {
            frmBackupProgress f = TargetTests.Transferring();
            BackupSet_Info.SetNameID = 1;
            BackupSet_Info.BackupSetName = "Documents";
            BackupSet_Info.Next_Extension = "001";
            TargetTests.Set(f, "gsClientPath", t.app + "/");
            Call(f, "Initiate_Connection");
            Call(f, "set_Backup_Audit");
            return f;
        }

        DataTable Query(string sql) => (DataTable)t.Env("Query", Path.Combine(t.app, "backup.mdb"), sql);

        [Fact]
        public void IncrementalRunSendsOnlyTheChangedFile()
        {
            // an incremental set, file by file (FileSelection 1): the first run is full
            t.Sql("UPDATE [SetNames] SET [BUType] = 1");
            t.Run();
            File.AppendAllText(Path.Combine(data, "file2.txt"), "changed\n");
            File.SetLastWriteTime(Path.Combine(data, "file2.txt"), DateTime.Now.AddMinutes(1));
            string log = t.Run();
            Assert.Equal(3, TargetTests.Stored(Path.Combine(alice, "001")).Length);
            Assert.True(TargetTests.Stored(Path.Combine(alice, "002")).Length == 1, log);
            DataTable cat = Query("SELECT [Filename] FROM [Catalog] WHERE [Extension] = '002'");
            Assert.Equal("file2.txt", Path.GetFileName(Convert.ToString(cat.Rows.Cast<DataRow>().Single()["Filename"]).Replace('\\', '/')));
        }

        [Fact]
        public void RunWithNothingChangedEndsAndSendsTheCatalogCopy()
        {
            // the second run selects no file (nothing changed): no transaction database, so no DBTemp list of them
            t.Run();
            string log = t.Run();
            Assert.True(File.Exists(Path.Combine(alice, "002", "backup!mdb{1}(B).002")), log);
            // each session ended: its own session info (record ID, in its audit row too) in its folder, completed and not taken
            // for a failed one by the next; none left in the account's root
            Assert.False(File.Exists(Path.Combine(alice, "%session$info.ini")), log);
            foreach (int n in new[] { 1, 2 })
                Assert.Matches("(?s)^(?!.*Exception=)(?=.*Completed=True).*RcdID=" + n + "\\b", File.ReadAllText(Path.Combine(alice, "00" + n, "%session$info.ini")));
            Assert.Equal(new[] { 1, 2 }, Query("SELECT [HostRcdID] FROM [BackupAudit] ORDER BY [Extension]").Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])));
        }

        [Fact]
        public void SessionQuotaStopsTheScanWhenFilled()
        {
            // a quota of 1 MB and three files of 520,000 bytes: two of them fill 99% of it, and the scan stops there
            foreach (string f in new[] { "file1.txt", "file2.txt", "file3.txt" }) File.WriteAllBytes(Path.Combine(data, f), new byte[520000]);
            t.Sql("UPDATE [Schedule] SET [SizeLimit] = 1");
            string log = t.Run();
            Assert.True(TargetTests.Stored(alice).Length == 2, log);
            Assert.Contains("Backup completed - Session quota limit reached.", log);
        }

        /// <summary>Session 001 ended while it connects for its transfer (the server takes the connection but never answers), after its
        /// scan; then the server answers again (the caller stops it).</summary>
        BackupServer.FtpServer StoppedSession()
        {
            BackupServer.FtpServer server = t.Field<BackupServer.FtpServer>("server");
            int port = server.Port;
            server.Stop();
            TcpListener mute = new TcpListener(IPAddress.Loopback, port);
            mute.Start();
            using (Process p = t.env.Start("1", "N"))
            {
                for (int i = 0; i < 60 && !t.env.Logs().Contains("SCAN: Identified 3 files"); i++) System.Threading.Thread.Sleep(1000);
                System.Threading.Thread.Sleep(2000);
                p.Kill();
                p.WaitForExit();
            }
            mute.Stop();
            Assert.Empty(TargetTests.Stored(alice));
            server = new BackupServer.FtpServer(t.Field<string>("storage"), port);
            server.Start();
            return server;
        }

        [Fact]
        public void ResumeSendsWhatTheStoppedSessionScanned()
        {
            BackupServer.FtpServer server = StoppedSession();
            try
            {
                // a resumed run does not close its window at the end (only a fresh scheduled run ticks "close when finished")
                using (Process p = t.env.Start("1", "R"))
                {
                    for (int i = 0; i < 120 && !t.env.Logs().Contains("Backup completed - Documents"); i++) System.Threading.Thread.Sleep(1000);
                    p.Kill();
                    p.WaitForExit();
                }
                string log = t.env.Logs();
                Assert.True(TargetTests.Stored(Path.Combine(alice, "001")).Length == 3, log);
                Assert.False(Directory.Exists(Path.Combine(alice, "002")));
                // the resumed run writes on in the session's backup log, the synchronization too
                Assert.Contains("FILE INTEGRITY VERIFIED: " + Path.Combine(data, "file1.txt"), log);
                Assert.Contains("Backup completed - Documents", log);
                Assert.Equal(6, Convert.ToInt32(Query("SELECT [Status] FROM [BackupAudit] WHERE [SetNameID] = 1 AND [Extension] = '001'").Rows[0]["Status"]));
            }
            finally { server.Stop(); }
        }

        [Fact]
        public void NewSessionAfterAStoppedOneLeavesNothingToResume()
        {
            BackupServer.FtpServer server = StoppedSession();
            try
            {
                // the next session (002) sends the stopped one's files; a Resume Last after it would send them again
                string log = t.Run();
                Assert.True(TargetTests.Stored(Path.Combine(alice, "002")).Length == 3, log);
                Assert.Equal(0, rClient.DBModule.ResumeSet(1, false));
            }
            finally { server.Stop(); }
        }

        static string Xdo(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return s.Trim().Split('\n')[0];
            }
        }

        [Fact]
        public void ResumeAfterACancelSendsAndCataloguesWhatTheCancelledSessionHadNotSent()
        {
            // enough files that the session is still sending when its window's Cancel is clicked and answered Yes
            for (int i = 0; i < 300; i++) File.WriteAllText(Path.Combine(data, "more" + i + ".txt"), string.Concat(Enumerable.Repeat("more " + i + "\n", 300)));
            string session = Path.Combine(alice, "001"), done = "Backup completed - Documents";
            using (Process p = t.env.Start("1", "N"))
            {
                for (int i = 0; i < 600 && TargetTests.Stored(session).Length < 20; i++) System.Threading.Thread.Sleep(100);
                Xdo("mousemove --window " + Xdo("search --onlyvisible --pid " + p.Id + " --name ^Backup.Progress$") + " 582 313 click 1");
                string yes = "";
                for (int i = 0; i < 50 && yes == ""; i++) { System.Threading.Thread.Sleep(200); yes = Xdo("search --onlyvisible --name ^Yes$"); }
                Xdo("mousemove --window " + yes + " 5 5 click 1");
                // a fresh run ticks "close when finished": the cancelled session's window ends the process
                if (!p.WaitForExit(180000)) p.Kill();
            }
            Assert.InRange(TargetTests.Stored(session).Length, 1, 302);
            using (Process p = t.env.Start("1", "R"))
            {
                for (int i = 0; i < 120 && !t.env.Logs().Contains(done); i++) System.Threading.Thread.Sleep(1000);
                p.Kill();
                p.WaitForExit();
            }
            string log = t.env.Logs();
            // every file once on the server and in the catalog, and the resumed session's catalog copy sent
            Assert.True(TargetTests.Stored(session).Length == 303, log);
            DataTable cat = Query("SELECT [Filename] FROM [Catalog] WHERE [SetNameID] = 1 AND [Status] = 2");
            Assert.Equal(303, cat.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["Filename"])).Distinct().Count());
            Assert.Equal(303, cat.Rows.Count);
            Assert.DoesNotContain("Excp(Compress_File)", log);
            // the cancelled session's log tells it; the resume closes the session's audit row with what was sent, and with the
            // session's record ID that the server gave its session info (the account's first)
            Assert.Contains("Backup cancelled - Documents", log);
            Assert.Equal(new[] { 6, 303, 1 }, Query("SELECT [Status], [Transferred], [HostRcdID] FROM [BackupAudit] WHERE [SetNameID] = 1 AND [Extension] = '001'").Rows[0].ItemArray.Select(Convert.ToInt32));
            // the resumed session's end replaces what the cancelled one's end had sent into the folder: whole logs, a completed
            // session info with its counts, and a catalog copy (decrypted with the key by garleRix's recovery) that holds every file's row
            using (System.IO.Compression.ZipArchive z = System.IO.Compression.ZipFile.OpenRead(Path.Combine(session, "logs.zip")))
                foreach (System.IO.Compression.ZipArchiveEntry e in z.Entries) using (Stream s = e.Open()) s.CopyTo(Stream.Null);
            Assert.Matches("(?s)^(?!.*Elapsed=.*Elapsed=)(?=.*Completed=True).*FilesTransferred=303\\b", File.ReadAllText(Path.Combine(session, "%session$info.ini")));
            string key = BackupJobTests.Key, temp = Path.Combine(t.work, "dr");
            Directory.CreateDirectory(temp);
            using (garleRix.frmEncryptionKey dr = new garleRix.frmEncryptionKey())
            {
                string mdb = dr.DoDisaster_Access(temp + "/", "alice", key, true, 0, "90", false, "127.0.0.1", t.Field<BackupServer.FtpServer>("server").Port.ToString(), "alice", "s3cret", "grp1", key);
                Assert.Equal(303, ((DataTable)t.Env("Query", mdb, "SELECT [ID] FROM [Catalog] WHERE [SetNameID] = 1 AND [Status] = 2")).Rows.Count);
            }
        }

        /// <summary>A session of set 1 on the given day (its clock moved there); file2 changed first when asked.</summary>
        string RunOn(string day, bool change = false)
        {
            if (change) File.AppendAllText(Path.Combine(data, "file2.txt"), "changed on " + day + "\n");
            t.env.Clock = day + " 10:00:00";
            return t.Run();
        }

        [Fact]
        public void RestoreSearchesByDateAndLatestVersionAcrossTheNewYear()
        {
            RunOn("2026-12-30");
            string log = RunOn("2027-01-02", true);
            Assert.True(TargetTests.Stored(Path.Combine(alice, "002")).Length == 1, log);
            DateTime first = new DateTime(2026, 12, 30), second = new DateTime(2027, 1, 2);
            string[] session1 = { "file1.txt 001", "file2.txt 001", "file3.txt 001" };
            InRestoreWindow(search =>
            {
                Assert.Equal(new[] { "file1.txt 001", "file2.txt 002", "file3.txt 001" }, search("All", true, first, first));
                Assert.Equal(new[] { "file2.txt 002" }, search("On", false, second, second));
                Assert.Equal(session1, search("Before", false, new DateTime(2027, 1, 1), first));
                Assert.Equal(session1, search("Before", true, new DateTime(2027, 1, 1), first));
                Assert.Equal(new[] { "file2.txt 002" }, search("After", false, new DateTime(2026, 12, 31), first));
                Assert.Equal(session1, search("Between", false, first.AddDays(-1), first));
            });
        }

        /// <summary>The delete window as rbClient's Options > Delete opens it: "Latest versions only" lists each file's newest version.</summary>
        [Fact]
        public void DeleteWindowListsTheLatestVersionsAcrossTheNewYear()
        {
            RunOn("2026-12-30");
            string log = RunOn("2027-01-02", true);
            Assert.True(TargetTests.Stored(Path.Combine(alice, "002")).Length == 1, log);
            using (RBDeleteControl.rbDeleteControl window = new RBDeleteControl.rbDeleteControl())
            {
                window.Show();
                Application.DoEvents();
                Delete.UIControls.RestoreUI ui = (Delete.UIControls.RestoreUI)typeof(RBDeleteControl.rbDeleteControl).GetField("RBrestoreUI", TargetTests.Own).GetValue(window);
                ((CheckBox)typeof(Delete.UIControls.RestoreUI).GetField("chkLatest", TargetTests.Own).GetValue(ui)).Checked = true;
                ((Button)typeof(Delete.UIControls.RestoreUI).GetField("btnSearch", TargetTests.Own).GetValue(ui)).PerformClick();
                Assert.Equal(new[] { "file1.txt 001", "file2.txt 002", "file3.txt 001" }, ui.cRestoreList.Select(r => Path.GetFileName(r.FileName.Replace('\\', '/')) + " " + r.Ext).OrderBy(r => r));
            }
        }

        /// <summary>The restore window as rbClient opens it; search(date, latest only, from, to) lists the versions it finds as "file session"
        /// once the window's search has finished.</summary>
        static void InRestoreWindow(Action<Func<string, bool, DateTime, DateTime, string[]>> use)
        {
            Restore.UIControls.Manager.RUN_Via_SourceCode = true;
            using (CalbeZo.calbeZo window = new CalbeZo.calbeZo())
            {
                Restore.UIControls.NGRestoreUI ui = (Restore.UIControls.NGRestoreUI)typeof(CalbeZo.calbeZo).GetField("NGrestoreUI", TargetTests.Own).GetValue(window);
                Func<string, object> c = name => typeof(Restore.UIControls.NGRestoreUI).GetField(name, TargetTests.Own).GetValue(ui);
                window.Show();
                Pump(() => Restore.UIControls.Manager.ENH_Status == "" && Restore.UIControls.Manager.ENH_SubStatus == "");
                use((date, latest, from, to) =>
                {
                    ((ComboBox)c("cmbDate")).SelectedItem = date;
                    ((CheckBox)c("chkLatest")).Checked = latest;
                    ((DateTimePicker)c("dtpFrom")).Value = from;
                    ((DateTimePicker)c("dtpTo")).Value = to;
                    ((Button)c("btnSearch")).PerformClick();
                    Pump(() => Restore.UIControls.Manager.ENH_SubStatus == "" && ui.cRestoreList.Count > 0);
                    return ui.cRestoreList.Select(r => Path.GetFileName(r.FileName.Replace('\\', '/')) + " " + r.Ext).OrderBy(r => r).ToArray();
                });
            }
        }

        [Theory]
        [InlineData("rbPurgeFilesolderthan", "txtPurgeDays", "3")]
        [InlineData("rbNumberOfBackupSetstoKeepOnline", "txtNoOfBackupSetstoKeepOnline", "2")]
        public void PurgeAcrossTheNewYearPurgesTheOldestSessionOnly(string rule, string box, string value)
        {
            // Backup Schedule > Purge & Retention: Purge Files older than 3 days, or keep 2 backup sets online
            rClient.frmBackupSchedule schedule = new rClient.frmBackupSchedule();
            schedule.Show();
            Application.DoEvents();
            ((RadioButton)typeof(rClient.frmBackupSchedule).GetField(rule, TargetTests.Own).GetValue(schedule)).Checked = true;
            ((TextBox)typeof(rClient.frmBackupSchedule).GetField(box, TargetTests.Own).GetValue(schedule)).Text = value;
            rClient.Global.IsDirty = true;
            typeof(rClient.frmBackupSchedule).GetMethod("btnApply_Click", TargetTests.Own).Invoke(schedule, new object[] { null, EventArgs.Empty });
            schedule.Dispose();
            RunOn("2026-12-29");
            RunOn("2026-12-31", true);
            // the third session's synchronization: the first is 4 days old and the third set back
            string log = RunOn("2027-01-02", true);
            Assert.True(TargetTests.Stored(Path.Combine(alice, "003")).Length == 1, log);
            Assert.Equal(new[] { "002", "003" }, Query("SELECT [Extension] FROM [Catalog] ORDER BY [Extension]").Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
            Assert.Empty(TargetTests.Stored(Path.Combine(alice, "001")));
            Assert.Single(TargetTests.Stored(Path.Combine(alice, "002")));
        }

        [Fact]
        public void SqlServerClientSendsItsCatalogCopyAndDrRecoversIt()
        {
            string sql = Path.Combine(t.work, "sqlserver"), instances = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
            Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", sql);
            try
            {
                // the default instance as SQL Server setup names it; RBDBConvert's page 1 finds backup.mdb, page 2 (Windows login) converts
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(instances)) k.SetValue("MSSQLSERVER", "MSSQL.1");
                using (DBConvert.frmDBConvert w = new DBConvert.frmDBConvert())
                {
                    w.Show();
                    MethodInfo next = typeof(DBConvert.frmDBConvert).GetMethod("btnNext_Click", TargetTests.Own);
                    next.Invoke(w, new object[] { w, EventArgs.Empty });
                    next.Invoke(w, new object[] { w, EventArgs.Empty });
                    Assert.True(((Button)typeof(DBConvert.frmDBConvert).GetField("btnFinish", TargetTests.Own).GetValue(w)).Enabled);
                    w.Close();
                }
                // Mono writes the key's values (DBType 1, DBServer, DBName) to disk some seconds later: Zalrovel.exe reads the disk
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings", true)) k.Flush();
                string log = t.Run();
                Assert.True(File.Exists(Path.Combine(alice, "001", "backup!mdf{1}(B).001")), log);
                // the converted client's restore window finds the session's files by their day (SQL Server keeps the text the engine
                // writes as dates) and finishes its search
                InRestoreWindow(search => Assert.Equal(new[] { "file1.txt 001", "file2.txt 001", "file3.txt 001" }, search("On", false, DateTime.Today, DateTime.Today)));
                // the client's database is lost: garleRix's disaster recovery with SQL Server, as its wizard calls it with its boxes
                File.Move(Path.Combine(sql, "RBBACKUP.mdf"), Path.Combine(t.work, "lost.mdf"));
                string temp = Path.Combine(t.work, "dr");
                Directory.CreateDirectory(temp);
                string key = BackupJobTests.Key;
                using (garleRix.frmEncryptionKey dr = new garleRix.frmEncryptionKey())
                    Assert.NotEqual("Error", dr.DoDisaster_SQL(temp + "/", "alice", key, true, 0, "90", false, "127.0.0.1", t.Field<BackupServer.FtpServer>("server").Port.ToString(),
                        "alice", "s3cret", "grp1", Environment.MachineName, "RBBACKUP", "", "", "", key));
                using (System.Data.SqlClient.SqlConnection c = new System.Data.SqlClient.SqlConnection("Server=" + Environment.MachineName + ";Integrated security=SSPI;database=RBBACKUP"))
                {
                    c.Open();
                    Assert.Equal("Documents", new System.Data.SqlClient.SqlCommand("SELECT [Name] FROM [SetNames]", c).ExecuteScalar());
                    Assert.Equal(3, Convert.ToInt32(new System.Data.SqlClient.SqlCommand("SELECT COUNT(*) FROM [Catalog] WHERE [Status] = 2", c).ExecuteScalar()));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", null);
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(instances)) k.DeleteValue("MSSQLSERVER", false);
            }
        }

        static void Pump(Func<bool> until)
        {
            for (DateTime end = DateTime.Now.AddSeconds(60); !until(); System.Threading.Thread.Sleep(10))
            {
                Assert.True(DateTime.Now < end, "restore window: " + Restore.UIControls.Manager.ENH_Status + " / " + Restore.UIControls.Manager.ENH_SubStatus);
                Application.DoEvents();
            }
        }

        [Fact]
        public void FileThatCannotBeReadIsLoggedAsFailedAndTheSessionGoesOn()
        {
            // the engine runs without root's right to read any file: a mode-000 file cannot be read
            string locked = Path.Combine(data, "file2.txt");
            Process.Start("chmod", "000 \"" + locked + "\"").WaitForExit();
            t.env.Launcher = "setpriv";
            t.env.LauncherArgs = "--bounding-set=-dac_override,-dac_read_search mono ";
            string log = t.Run();
            Assert.True(TargetTests.Stored(alice).Length == 2, log);
            Assert.True(File.Exists(Path.Combine(alice, "001", "backup!mdb{1}(B).001")), log);
            Assert.Contains("File in locked status and cannot be backed up. Filename: " + locked, log);
            // changed and still unreadable (the first session's audit log names it already), with file3 changed too: the
            // next session counts it as not prepared again, so its preparation ends and file3 is sent
            foreach (string f in new[] { locked, Path.Combine(data, "file3.txt") })
            {
                File.AppendAllText(f, "changed\n");
                File.SetLastWriteTime(f, DateTime.Now.AddMinutes(1));
            }
            log = t.Run();
            Assert.True(TargetTests.Stored(Path.Combine(alice, "002")).Length == 1, log);
            Assert.Equal(1, Query("SELECT [ID] FROM [BackupAuditLog] WHERE [SetNameID] = 1 AND [Extension] = '002' AND [ExcepCode] = 527").Rows.Count);
        }

        [Theory]
        [InlineData("TrialExpired", "334 Trial Expired.")]
        [InlineData("QuotaExceeded", "536 Quota Exceeded.")]
        public void ServerTrialOrQuotaReplyStopsTheRun(string status, string reply)
        {
            File.WriteAllText(Path.Combine(t.Field<string>("storage"), "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\nStatus=" + status + "\n");
            // the server refuses the login with its reply: no file is taken; the session's end, which tries the
            // catalog, logs and escrow again every 30 seconds, is not waited for
            using (Process p = t.env.Start("1", "N"))
            {
                for (int i = 0; i < 90 && !t.env.Logs().Contains(reply); i++) System.Threading.Thread.Sleep(1000);
                p.Kill();
                p.WaitForExit();
            }
            string log = t.env.Logs();
            Assert.Contains(reply, log);
            Assert.Empty(TargetTests.Stored(alice));
            Assert.False(File.Exists(Path.Combine(alice, "001", "backup!mdb{1}(B).001")));
        }
    
        [Fact]
        public void CancelEndsTheSessionWithItsStatusWritten()
        {
            frmBackupProgress f = InSession();
            TargetTests.Set(f, "IsScanCompleted", true);
            TargetTests.AnswerYes(f, "btnCancel_Click");
            // the upload loop reads "Cancel" and ends; the next tick ends the transfer and hands the session to its end
            TargetTests.Handler(f, "tmrTransfer_Tick");
            TargetTests.Set(f, "bTransferRunning", false);
            TargetTests.Handler(f, "tmrTransfer_Tick");
            Assert.True(((Timer)TargetTests.Get(f, "tmrSynch")).Enabled);
            // a cancelled session is unfinished (scanned): Resume Last closes its row
            Assert.Equal(4, Convert.ToInt32(Query("SELECT [Status] FROM [BackupAudit] WHERE [SetNameID] = 1 AND [Extension] = '001'").Rows[0]["Status"]));
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings"))
                Assert.Equal("True", k.GetValue("BCComplete"));
        }

        [Fact]
        public void SessionEndWritesItsLastCountsAndShowsViewLogs()
        {
            t.Sql("INSERT INTO [BackupAuditLog]([DateStamp], [SetNameID], [Extension], [Filename], [Exception], [ExcepCode]) VALUES (Now(), 1, '001', 'C:\\data\\file2.txt', 'Access denied', 527)");
            frmBackupProgress f = InSession();
            TargetTests.Set(f, "objPrepSet", new ScanLibrary.ScanEngine());
            TargetTests.Set(f, "IsServerBackup", true);
            TargetTests.Set(f, "IsScanCompleted", true);
            // the upload loop's last counts came after the progress timer's last tick: the transfer ends the session
            TargetTests.Set(f, "intTotalFilesTransferred", 3L);
            Call(f, "CallSyncProcess");
            TargetTests.Handler(f, "tmrSynch_Tick");
            Assert.Equal(3, Convert.ToInt32(Query("SELECT [Transferred] FROM [BackupAudit] WHERE [SetNameID] = 1 AND [Extension] = '001'").Rows[0]["Transferred"]));
            LinkLabel viewLogs = (LinkLabel)TargetTests.Get(f, "lnkViewLogs");
            // its own visibility: taken off the window, which is not shown here
            viewLogs.Parent.Controls.Remove(viewLogs);
            Assert.True(viewLogs.Visible);
            Assert.Equal("Exception(s): 1", viewLogs.Text);
        }

        [Fact]
        public void ClosingTheWindowEndsTheTransferHelpers()
        {
            // FormClosing ends the rbsTransfer helper programs of the machine, then the application
            string helper = Path.Combine(t.work, "rbsTransfer");
            File.Copy("/bin/sleep", helper);
            Process p = Process.Start(helper, "60");
            try
            {
                frmBackupProgress f = InSession();
                typeof(frmBackupProgress).GetMethod("frmBackupProgress_FormClosing", TargetTests.Own).Invoke(f, new object[] { f, new FormClosingEventArgs(CloseReason.UserClosing, false) });
                Assert.True(p.WaitForExit(5000));
                // this test process goes on: the quit that Application.Exit posted is taken from the queue
                Application.DoEvents();
            }
            finally { if (!p.HasExited) p.Kill(); }
        }

        [Fact]
        public void ResourceMonitorRunsThePreAndPostScriptsOfTheSet()
        {
            // Resource-pre/post-<set>.bat in the catalog folder, run when a threshold pauses the session and when it resumes it
            string marks = Path.Combine(t.work, "marks.txt");
            foreach (string stage in new[] { "pre", "post" })
            {
                string bat = Path.Combine(t.app, "Resource-" + stage + "-Documents.bat");
                File.WriteAllText(bat, "#!/bin/sh\necho " + stage + " >> \"" + marks + "\"\n");
                Process.Start("chmod", "+x \"" + bat + "\"").WaitForExit();
            }
            frmBackupProgress f = InSession();
            bool busy = true;
            new System.Threading.Thread(() => { while (busy) { } }) { IsBackground = true }.Start();
            try
            {
                BackupSetUp_INI_Info.Cputhreshold = 1;
                BackupSetUp_INI_Info.Pausetimeout = 0;
                BackupSetUp_INI_Info.Resumetimeout = 0;
                for (int i = 0; i < 5 && (string)TargetTests.Get(f, "sBackupProgressStatus") != "Pause"; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    TargetTests.Handler(f, "tmr_Progress_Tick");
                }
                Assert.Equal("pre", File.ReadAllText(marks).Trim());
                // the load falls below the threshold: the session resumes after the post script
                busy = false;
                BackupSetUp_INI_Info.Cputhreshold = 100;
                System.Threading.Thread.Sleep(1000);
                TargetTests.Handler(f, "tmr_Progress_Tick");
                Assert.Equal("Resume", TargetTests.Get(f, "sBackupProgressStatus"));
                Assert.Equal(new[] { "pre", "post" }, File.ReadAllLines(marks));
            }
            finally { busy = false; BackupSetUp_INI_Info.Cputhreshold = 0; BackupSetUp_INI_Info.Pausetimeout = 60; }
        }

        [Fact]
        public void ViewLogsOpensTheSessionExceptionsInNotepad()
        {
            t.Sql("INSERT INTO [BackupAuditLog]([DateStamp], [SetNameID], [Extension], [Filename], [Exception], [ExcepCode]) VALUES (Now(), 1, '001', 'C:\\data\\file2.txt', 'Access denied', 527)");
            frmBackupProgress f = InSession();
            string opened = StandInNotepad.Opened(() => typeof(frmBackupProgress).GetMethod("lnkViewLogs_LinkClicked", TargetTests.Own).Invoke(f, new object[] { f, new LinkLabelLinkClickedEventArgs(null) }));
            string ini = Path.Combine(t.app, "Exceptions.ini");
            Assert.Equal(ini, opened.Replace('\\', '/').Replace("//", "/"));
            Assert.Equal("527", new INIFile(ini).IniReadValue("Excp1", "Error Code", ""));
            Assert.Equal("Access denied", new INIFile(ini).IniReadValue("Excp1", "Message", ""));
        }
    }
}
