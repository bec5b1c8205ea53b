using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;
using Xunit;
using ZalroVel;

namespace Zalrovel.Tests
{
    /// <summary>
    /// The session's other targets and window controls: the catalog, registry and server of BackupJobTests, the set's
    /// BackupLocation (server, local mirror, cloud, copy to disk) pointed elsewhere, then Zalrovel.exe or the form's handlers.
    /// </summary>
    public class TargetTests : IDisposable
    {
        internal readonly BackupJobTests env = new BackupJobTests();
        internal readonly string app, work;

        public TargetTests()
        {
            app = Field<string>("app");
            work = Path.GetDirectoryName(app);
        }

        public void Dispose() { env.Dispose(); }

        internal T Field<T>(string name) => (T)typeof(BackupJobTests).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(env);
        internal object Env(string method, params object[] args) => typeof(BackupJobTests).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).Invoke(env, args);
        internal void Sql(params string[] sql) => Env("Sql", Path.Combine(app, "backup.mdb"), sql);
        internal string Run() => (string)Env("Run", new object[] { new[] { "1", "N" } });

        internal static void Setting(string name, string value)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings")) k.SetValue(name, value);
        }

        internal static string[] Stored(string dir) => Directory.Exists(dir) ? Directory.GetFiles(dir, "*.rbx", SearchOption.AllDirectories) : new string[0];

        [Fact]
        public void LocalFolderTargetGetsTheStoreFiles()
        {
            // Options > Local Mirror, then the schedule's Local box (server off)
            string local = Path.Combine(work, "mirror");
            rClient.Global.ClientDB = app + "/";
            rClient.frmLocalLocations f = new rClient.frmLocalLocations("LocalMirrorOption");
            f.chkLocalMirror.Checked = true;
            f.txtLocalPath.Text = local;
            Ok(f);
            Sql("UPDATE [Schedule] SET [BackupLocation] = '0100'");
            string log = Run();
            Assert.True(Stored(local).Length == 3, log + "\n" + string.Join("\n", Directory.GetFiles(work, "*", SearchOption.AllDirectories)));
            // the catalog copy is there under its server name, where garleRix's recovery from a folder looks for it
            string copy = null;
            using (garleRix.frmEncryptionKey dr = new garleRix.frmEncryptionKey())
                Assert.Equal(Path.Combine(local, "001"), dr.GetLatestFolder_Access(local, ref copy));
        }

        [Fact]
        public void CopyToDiskWritesToTheC2DPath()
        {
            // rbClient's Copy to Disk leaves C2D.ini in the catalog folder: this run goes to the C2D path, not the server
            string c2d = Path.Combine(work, "disk");
            Directory.CreateDirectory(c2d);
            Setting("C2DPath", c2d);
            File.WriteAllText(Path.Combine(app, "C2D.ini"), "");
            string log = Run();
            Assert.True(Stored(c2d).Length == 3, log + "\n" + string.Join("\n", Directory.GetFiles(work, "*", SearchOption.AllDirectories)));
            Assert.Empty(Stored(Path.Combine(Field<string>("storage"), "alice")));
            Assert.False(File.Exists(Path.Combine(app, "C2D.ini")));
        }

        internal static readonly BindingFlags Own = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        internal static object Get(frmBackupProgress f, string name) => typeof(frmBackupProgress).GetField(name, Own).GetValue(f);
        internal static void Set(frmBackupProgress f, string name, object value) => typeof(frmBackupProgress).GetField(name, Own).SetValue(f, value);
        internal static void Handler(frmBackupProgress f, string name) => typeof(frmBackupProgress).GetMethod(name, Own).Invoke(f, new object[] { f, EventArgs.Empty });

        /// <summary>The window (in this process, not shown) in the transfer stage: an upload loop of VelreVel is running.</summary>
        internal static frmBackupProgress Transferring()
        {
            RBCommon.RKey.strCulture = "English US";
            frmBackupProgress f = new frmBackupProgress();
            Set(f, "log", new LogWriter());
            foreach (string flag in new[] { "bTransTmr", "IsTransStart", "bTransferRunning" }) Set(f, flag, true);
            return f;
        }

        /// <summary>Runs the handler while the user answers Yes to its question ("Do you want to cancel the backup?").</summary>
        internal static void AnswerYes(frmBackupProgress f, string handler)
        {
            Timer yes = new Timer { Interval = 200 };
            yes.Tick += (s, e) => { foreach (Form d in Application.OpenForms.Cast<Form>().Where(d => d != f).ToList()) d.DialogResult = DialogResult.Yes; };
            yes.Start();
            Handler(f, handler);
            yes.Stop();
        }

        [Fact]
        public void PauseHoldsTheTransferUntilResume()
        {
            frmBackupProgress f = Transferring();
            VelreVel.TransferLibrary t = (VelreVel.TransferLibrary)Get(f, "objTransfer");
            Handler(f, "btnPause_Click");
            Handler(f, "tmrTransfer_Tick");
            // the upload loop stays on its row while it reads "Pause"
            Assert.Equal("Pause", t.BackupProgressStatus);
            Assert.Equal("Resume", ((Label)Get(f, "lblPause")).Text);
            Handler(f, "tmrPrep_Tick");
            Assert.True(((ScanLibrary.ScanEngine)Get(f, "objPrepSet")).PausePrepration);
            Handler(f, "btnPause_Click");
            Handler(f, "tmrTransfer_Tick");
            Assert.Equal("Resume", t.BackupProgressStatus);
            Assert.Equal("Pause", ((Label)Get(f, "lblPause")).Text);
            // preparation goes on too
            Handler(f, "tmrPrep_Tick");
            Assert.False(((ScanLibrary.ScanEngine)Get(f, "objPrepSet")).PausePrepration);
        }

        [Fact]
        public void PauseCancelViewLogsAndThresholdPanelLieInsideTheWindow()
        {
            // the window's own layout methods size it (Load ends in Hidesourcemonitor; the Resource Monitor switch shows the panel)
            frmBackupProgress f = Transferring();
            Func<string, Control> c = name => (Control)Get(f, name);
            // each lies on pnlMain, which lies on the form
            Func<Control, Rectangle> onForm = k => new Rectangle(k.Left + k.Parent.Left, k.Top + k.Parent.Top, k.Width, k.Height);
            typeof(frmBackupProgress).GetMethod("Hidesourcemonitor", Own).Invoke(f, null);
            foreach (string name in new[] { "btnPause", "btnCancel", "lnkViewLogs", "PlainAndSimpleStyleToggleSwitch" })
                Assert.True(f.ClientRectangle.Contains(onForm(c(name))), name + " " + onForm(c(name)) + " outside " + f.ClientRectangle);
            ((JCS.ToggleSwitch)c("PlainAndSimpleStyleToggleSwitch")).Checked = true;
            Assert.True(f.ClientRectangle.Contains(onForm(c("pnlresourcemonitor"))), onForm(c("pnlresourcemonitor")) + " outside " + f.ClientRectangle);
            // the session clock, in English under "English US"
            Handler(f, "tmr_Progress_Tick");
            Assert.StartsWith("Elapsed: 00:00:00:", c("StatuslblTime").Text);
        }

        [Fact]
        public void CancelEndsTheTransferStage()
        {
            frmBackupProgress f = Transferring();
            AnswerYes(f, "btnCancel_Click");
            Assert.Equal("Cancel", Get(f, "sBackupProgressStatus"));
            Assert.False(((Button)Get(f, "btnCancel")).Enabled);
            Handler(f, "tmrTransfer_Tick");
            Assert.Equal("Cancel", ((VelreVel.TransferLibrary)Get(f, "objTransfer")).BackupProgressStatus);
            // the upload loop ends once it reads "Cancel": the next tick ends the transfer stage
            Set(f, "bTransferRunning", false);
            Handler(f, "tmrTransfer_Tick");
            Assert.True((bool)Get(f, "isTransCompleted"));
        }

        [Fact]
        public void PauseWindowThatStartsDuringTheSessionPausesIt()
        {
            // rbClient's daily plan: pause a minute ago, resume in two minutes
            DateTime now = DateTime.Now;
            Sql("INSERT INTO [PauseSchedule]([SetNameID], [RescheduleDate], [Frequency], [Days], [Break1], [Break1Pause], [Break1Resume], [Break2], [Status]) VALUES (1, #" +
                now.ToString("MM/dd/yyyy") + "#, 1, '', 1, #" + now.AddMinutes(-1).ToString("MM/dd/yyyy HH:mm:ss") + "#, #" + now.AddMinutes(2).ToString("MM/dd/yyyy HH:mm:ss") + "#, 0, 1)");
            frmBackupProgress f = Transferring();
            BackupSet_Info.SetNameID = 1;
            typeof(frmBackupProgress).GetMethod("Initiate_Connection", Own).Invoke(f, null);
            typeof(frmBackupProgress).GetMethod("getbackuppausesettings", Own).Invoke(f, null);
            object[] args = { 3L, "", "", "", "" };
            typeof(frmBackupProgress).GetMethod("LoadPauseSettings", Own).Invoke(f, args);
            Assert.Equal(now.AddMinutes(-1).ToString("HH:mm:ss"), args[1]);
            Set(f, "break1", args[1]);
            Set(f, "resume1", args[2]);
            Handler(f, "tmr_Progress_Tick");
            Assert.Equal("Pause", Get(f, "sBackupProgressStatus"));
            // the window ends: the session goes on
            Set(f, "resume1", DateTime.Now.AddSeconds(-1).ToString("HH:mm:ss"));
            Handler(f, "tmr_Progress_Tick");
            Assert.Equal("Resume", Get(f, "sBackupProgressStatus"));
        }

        [Fact]
        public void CpuThresholdBelowTheLoadPausesTheSession()
        {
            frmBackupProgress f = Transferring();
            bool busy = true;
            new System.Threading.Thread(() => { while (busy) { } }) { IsBackground = true }.Start();
            try
            {
                BackupSetUp_INI_Info.Cputhreshold = 1;
                BackupSetUp_INI_Info.Pausetimeout = 0;
                for (int i = 0; i < 5 && (string)Get(f, "sBackupProgressStatus") != "Pause"; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    Handler(f, "tmr_Progress_Tick");
                }
                Assert.Equal("Pause", Get(f, "sBackupProgressStatus"));
                Assert.Contains("threshold", ((Label)Get(f, "lblProgress")).Text);
                // the busiest processes, from WMI's process class (the WMI stand-in)
                Assert.Contains(((Label)Get(f, "lblProc1")).Text.Split('#')[0], Process.GetProcesses().Select(p => p.ProcessName));
                Assert.Matches(@"^\d{2,}%$", ((Label)Get(f, "lblCpu1")).Text);
            }
            finally { busy = false; BackupSetUp_INI_Info.Cputhreshold = 0; BackupSetUp_INI_Info.Pausetimeout = 60; }
        }

        /// <summary>
        /// The set's cloud target as rbClient sets it up: the schedule's box for the cloud opens Cloud Backup Options
        /// (frmCloudLocations) with the boxes filled in, which writes the set's CloudDrive row and marks the cloud in the
        /// location flags the schedule saves, its server box off.
        /// </summary>
        void CloudSet(rClient.CLOUD_TYPE cloud, params string[] boxes)
        {
            rClient.Global.ClientDB = app + "/";
            rClient.Global.intDBType = 0;
            rClient.Global.StartupSetID = 1;
            rClient.Global.CLOUD_SELECTED_INDEX = (int)cloud;
            rClient.Global.stCloudBackupLocation = new string('0', 30);
            rClient.frmCloudLocations f = new rClient.frmCloudLocations();
            TextBox[] text = { f.txtAccessKey, f.txtSecretKey, f.txtBucketName, f.txtRegion };
            for (int i = 0; i < boxes.Length; i++) text[i].Text = boxes[i];
            Ok(f);
            Sql("UPDATE [Schedule] SET [BackupLocation] = '0000', [CloudBackupLocation] = '" + rClient.Global.stCloudBackupLocation + "'");
        }

        /// <summary>Shows rbClient's dialog as its menu does and clicks its OK once it shows.</summary>
        static void Ok(Form f)
        {
            Timer ok = new Timer { Interval = 50 };
            ok.Tick += (o, e) => { if (f.Visible) { ok.Stop(); ((Button)f.AcceptButton).PerformClick(); } };
            ok.Start();
            f.ShowDialog();
        }

        /// <summary>s3rver (npm @20minutes/s3rver, tests/velreVelPlugins.Tests/s3server.js) on a free loopback port with one bucket.</summary>
        static Process S3rver(string dir, out string url)
        {
            Process node = Process.Start(new ProcessStartInfo("node", "s3server.js \"" + dir + "\" rb-bucket")
                { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true });
            url = "http://127.0.0.1:" + node.StandardOutput.ReadLine().Split(' ').Last();
            return node;
        }

        [Theory]
        [InlineData(rClient.CLOUD_TYPE.AWS_S3)]
        [InlineData(rClient.CLOUD_TYPE.WASABI)] // an S3-compatible endpoint
        public void S3TargetGetsTheObjectsInTheBucket(rClient.CLOUD_TYPE cloud)
        {
            string dir = Path.Combine(work, "s3");
            Directory.CreateDirectory(dir);
            Process node = S3rver(dir, out string url);
            try
            {
                CloudSet(cloud, "S3RVER", "S3RVER", "rb-bucket", url);
                string log = Run();
                // s3rver keeps an object <key> as the file <key>._S3rver_object
                string[] objects = Directory.GetFiles(Path.Combine(dir, "rb-bucket"), "*._S3rver_object", SearchOption.AllDirectories).Select(o => Path.GetFileName(o)).ToArray();
                Assert.True(objects.Count(o => o.Contains(".rbx")) == 3, log + "\n" + string.Join("\n", objects));
                Assert.Contains("backup!mdb{1}(B).001._S3rver_object", objects);
            }
            finally { node.Kill(); node.WaitForExit(5000); }
        }

        [Fact]
        public void S3WithAWrongSecretKeyLogsTheServiceError()
        {
            string dir = Path.Combine(work, "s3");
            Directory.CreateDirectory(dir);
            Process node = S3rver(dir, out string url);
            try
            {
                // S3, then Wasabi, then S3 again with a wrong secret: the session uses the S3 account chosen last
                CloudSet(rClient.CLOUD_TYPE.AWS_S3, "S3RVER", "S3RVER", "rb-bucket", url);
                CloudSet(rClient.CLOUD_TYPE.WASABI, "S3RVER", "S3RVER", "rb-bucket", url);
                CloudSet(rClient.CLOUD_TYPE.AWS_S3, "S3RVER", "not-the-secret", "rb-bucket", url);
                string log = Run();
                Assert.True(log.Contains("SignatureDoesNotMatch"), log);
                // each store file is prepared and refused (the session did not end before preparing them)
                Assert.True(System.Text.RegularExpressions.Regex.Matches(log, @"Upload to S3 failed for \S+\.rbx").Count == 3, log);
                // the engine's encError has no handler in Zalrovel: it is not raised
                Assert.DoesNotContain("Exception in EncError", log);
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "rb-bucket"), "*._S3rver_object", SearchOption.AllDirectories));
            }
            finally { node.Kill(); node.WaitForExit(5000); }
        }

        [Fact]
        public void GoogleDriveTargetGetsTheFilesInTheRootFolder()
        {
            string drive = Path.Combine(work, "gdrive");
            Directory.CreateDirectory(Path.Combine(drive, "RB"));
            Environment.SetEnvironmentVariable("GOOGLE_DRIVE_ROOT", drive);
            CloudSet(rClient.CLOUD_TYPE.GOOGLE_DRIVE, "client", "secret", "RB", "ya29.test");
            // the dialog keeps the token beside the program (here: the test runner's), where Zalrovel.exe (here: beside the tests) reads it
            string tokens = Path.Combine(Application.StartupPath, "Json"), engine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Json");
            if (tokens != engine) { if (Directory.Exists(engine)) Directory.Delete(engine, true); Directory.Move(tokens, engine); }
            try
            {
                string log = Run();
                Assert.True(Stored(Path.Combine(drive, "RB")).Length == 3, log + "\n" + string.Join("\n", Directory.GetFiles(drive, "*", SearchOption.AllDirectories)));
            }
            finally { Directory.Delete(engine, true); }
        }

        [Fact]
        public void DropboxTargetGetsTheFilesInTheApp()
        {
            string root = Path.Combine(work, "dropbox");
            Environment.SetEnvironmentVariable("DROPBOX_ROOT", root);
            CloudSet(rClient.CLOUD_TYPE.DROPBOX, "appkey", "appsecret", "access", "refresh");
            string log = Run();
            Assert.True(Stored(root).Length == 3, log + "\n" + (Directory.Exists(root) ? string.Join("\n", Directory.GetFiles(root, "*", SearchOption.AllDirectories)) : ""));
        }
    }
}
