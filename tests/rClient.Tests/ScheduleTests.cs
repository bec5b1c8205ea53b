/*
 * Drives the client's Schedule, Pause and Preferences dialogs in this process through their own
 * event handlers, each test starting from a fresh catalog in a unique temp folder. The constructor
 * points the Settings registry values and the Global fields at that folder, seeds Preferences with
 * encrypted server, login and key values, and adds one set named Documents that the dialogs open
 * on. Private handlers and fields are reached by reflection. A WinForms Timer, which ticks inside
 * a modal dialog's message loop, answers or closes the dialogs a handler raises. Results are read
 * back from the catalog tables, the registry and the scheduled tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using rClient;
using Xunit;

// rbClient's Schedule, Pause (do-not-disturb) and Preferences dialogs through their own handlers, over a catalog in a
// temp folder; scheduled tasks land in the Task Scheduler stand-in's folder (TASKSCHEDULER_FOLDER).
[Collection("rbClient")]
public class ScheduleTests : IDisposable
{
    /// <summary>
    /// A unique folder per test instance keeps catalogs, tasks and key files from leaking between
    /// tests.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "rbs-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Holds the registry values it replaced; Dispose hands them back.
    /// </summary>
    readonly ClientSettings settings;
    /// <summary>
    /// The ID of the Documents row in SetNames, used by Rows and as the startup set.
    /// </summary>
    readonly int setId;
    /// <summary>
    /// Captured before any test runs, because one test sets LockMasterOverride to false and the
    /// field is static.
    /// </summary>
    readonly bool lockMasterOverride = Global.LockMasterOverride;

    public ScheduleTests()
    {
        Directory.CreateDirectory(dir);
        // Besides the folder values, these names are deleted from the Settings key, so values left
        // on the machine cannot change what the dialogs load or save.
        settings = new ClientSettings(dir + "/", new[] { "LogFolder", "C2DPath", "EncryptionChange", "LocalTransferPath", "CS", "CSPath", "SkipHidden", "SkipReadOnly", "SkipSystem", "SkipTemporary",
            "StealthMode", "QuietMode", "StoreNameChars", "DrateRelFolderLimit", "BufferSize", "Priority", "BitMaxMemoryUsage", "BitSpeedLevel", "MaxFileSizeLimit" });
        Environment.SetEnvironmentVariable("TASKSCHEDULER_FOLDER", Path.Combine(dir, "Tasks"));
        // The Global assignments below come after this read, so they take precedence over anything
        // it sets for these fields.
        Common.ReadAllRegistry();
        Global.ClientDB = dir + "/";
        Global.ApplicationFolder = dir + "/";
        Global.intDBType = 0;
        Global.IsDirty = false;
        Global.C2DPath = "";
        Global.stCloudBackupLocation = "";
        // This is the same call ClientCatalog.Create makes to build the catalog; it also leaves
        // the TempDB templates that RunMenu_FollowsTheAppliedScheduleAndAnUnfinishedSession
        // copies.
        DBModule.CheckTableExists("Preferences");
        DBModule db = new DBModule();
        // Each value goes through Crypto.StringEncrypt_DotNet, so the client reads them as it
        // reads its own saved values; later tests expect the login and password back in plain
        // form.
        db.update_Data("UPDATE [Preferences] SET [ServerURL] = '" + Crypto.StringEncrypt_DotNet("127.0.0.1") + "', [FTPLogin] = '" + Crypto.StringEncrypt_DotNet("alice") +
            "', [FTPPassword] = '" + Crypto.StringEncrypt_DotNet("secret") +
            "', [UserLogin] = '" + Crypto.StringEncrypt_DotNet("alice") + "', [UserPassword] = '" + Crypto.StringEncrypt_DotNet("secret") + "', [EncryptPW] = '" + Crypto.StringEncrypt_DotNet("key12345") + "', [TempPath] = '" + dir + "', [PatchRefPath] = '" + dir + "'");
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Documents', 0, 0)");
        // The new row's ID is read back by name rather than assumed.
        setId = Convert.ToInt32(db.get_Scalar("SELECT [ID] FROM [SetNames] WHERE [Name] = 'Documents'"));
        // Loaded after the updates above so the client's in-memory preferences hold the seeded
        // values.
        DBModule.LoadPreferences();
        Global.StartupSetID = setId;
        // Both startup IDs name the set, so the main window and the Schedule dialog each open on
        // Documents.
        Global.SchedulestartupsetID = setId;
    }

    public void Dispose()
    {
        // Copied to an array first because disposing a form removes it from OpenForms while the
        // loop runs.
        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
        Environment.SetEnvironmentVariable("TASKSCHEDULER_FOLDER", null);
        Global.LockMasterOverride = lockMasterOverride;
        settings.Dispose();
        try { Directory.Delete(dir, true); } catch { }
    }

    /// <summary>
    /// Looks up by name only, public or not, so private handlers such as btnApply_Click can be
    /// called with a null sender.
    /// </summary>
    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

    static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    /// <summary>
    /// Show runs Load, and the DoEvents passes let the messages it queued be handled before the
    /// test touches the controls.
    /// </summary>
    static T Open<T>() where T : Form, new()
    {
        T f = new T();
        f.Show();
        for (int i = 0; i < 5; i++) Application.DoEvents();
        return f;
    }

    /// <summary>Runs a handler; the dialogs it shows go to answer (true: answered), the others are closed and their texts returned.</summary>
    static List<string> Answering(System.Action act, Func<Form, bool> answer = null)
    {
        // The forms already open are recorded so the timer never closes them, and each new modal
        // is handled once. When act shows no dialog, the timer never ticks in a modal loop and the
        // list comes back empty.
        var texts = new List<string>();
        var timer = new Timer { Interval = 200 };
        var seen = new List<Form>(Application.OpenForms.Cast<Form>());
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !seen.Contains(f)).ToList())
            {
                seen.Add(f);
                // An answerer that returns true has closed the dialog itself, for example by
                // setting its DialogResult, so its text is not recorded.
                if (answer != null && answer(f)) continue;
                // Forms without msgbox_text give null here, which Convert.ToString turns into an
                // empty string.
                texts.Add(Convert.ToString(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f)));
                f.Close();
            }
        };
        timer.Start();
        // Stopped in finally so an exception from act does not leave the timer firing during later
        // tests.
        try { act(); } finally { timer.Stop(); }
        return texts;
    }

    /// <summary>Runs an opener; the dialog of type T it shows modally is handed to inside, then closed.</summary>
    static void Within<T>(System.Action open, Action<T> inside) where T : Form
    {
        // seen counts the ticks that find a visible T; only the second one hands it over, so
        // inside never runs during the first tick.
        bool done = false;
        int seen = 0;
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            T d = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
            // Once done is set, later ticks return here, so inside runs at most once.
            if (d == null || done || ++seen < 2) return;   // a tick after it shows: its Load is over
            done = true;
            timer.Stop();
            try { inside(d); } finally { d.Close(); }
        };
        timer.Start();
        try { open(); } finally { timer.Stop(); }
        // Fails when open returned without T ever being handed over, which would otherwise pass
        // silently.
        Assert.True(done, typeof(T).Name + " was not shown");
    }

    /// <summary>A user's click on a box: it toggles, then its Click handlers run.</summary>
    static void Click(Control c) => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });

    /// <summary>Clicks the dialog's OK (its AcceptButton).</summary>
    static bool Ok(Form d)
    {
        ((Button)d.AcceptButton).PerformClick();
        // Returning true lets Ok end an answerer's && chain and mark the dialog as answered.
        return true;
    }

    /// <summary>
    /// Only rows of the Documents set are returned; columns and table are pasted into the SQL as
    /// given.
    /// </summary>
    DataTable Rows(string columns, string table) => new DBModule().get_Data("SELECT " + columns + " FROM [" + table + "] WHERE [SetNameID] = " + setId);

    [Fact]
    public void Schedule_WeeklyApply_WritesScheduleRowAndTaskRunningTheSet()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        // Only Monday stays ticked, which the task's weekly trigger must mirror.
        Get<RadioButton>(f, "rbWeekly").Checked = true;
        foreach (string day in new[] { "chkSunday", "chkMonday", "chkTuesday", "chkWednesday", "chkThursday", "chkFriday", "chkSaturday" })
            Get<CheckBox>(f, day).Checked = day == "chkMonday";
        Get<CheckBox>(f, "chkServer").Checked = true;
        Get<ComboBox>(f, "cmbFileSelection").SelectedIndex = 1;   // Modified Date/Time
        // Each Apply in these tests is preceded by marking the dialog's state dirty.
        Global.IsDirty = true;
        // Any message Apply raises is closed, and its text is not checked.
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));

        DataTable dt = Rows("[Frequency], [Mon], [FileSelection]", "Schedule");
        Assert.Equal(1, dt.Rows.Count);
        Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["Frequency"]));
        Assert.True((bool)dt.Rows[0]["Mon"]);
        Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["FileSelection"]));   // the first Apply inserts the row
        using (TaskService ts = new TaskService())
        {
            Task t = ts.GetTask("rb-Documents");
            ExecAction run = (ExecAction)t.Definition.Actions[0];
            // Collapses a doubled separator so the task's path compares with Path.Combine's
            // result.
            Assert.Equal(Path.Combine(dir, "rbClient.exe"), run.Path.Replace("//", "/"));
            // The task runs the client with "run" and the set's name.
            Assert.Equal("run Documents", run.Arguments);
            Assert.Equal(DaysOfTheWeek.Monday, ((WeeklyTrigger)t.Definition.Triggers.Single()).DaysOfWeek);
        }
    }

    // an attempt window set on a schedule that already stands is saved with the next Apply
    [Fact]
    public void Schedule_AttemptWindowChangedOnAStandingSchedule_IsSaved()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Get<CheckBox>(f, "chkServer").Checked = true;
        Global.IsDirty = true;
        // This first Apply creates the schedule, so the next one updates a row that already
        // exists.
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
        Get<CheckBox>(f, "cbAttemptWindow").Checked = true;
        Get<ComboBox>(f, "cmbAttemptWindow").SelectedIndex = 20;   // 3 hours
        Global.IsDirty = true;
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
        // Index 20 of the attempt window list is stored as a Window of 3.
        Assert.Equal(3, Convert.ToInt32(Rows("[Window]", "Schedule").Rows[0][0]));
    }

    /// <summary>The Schedule menu's dialog, shown modeless over the main window.</summary>
    static frmBackupSchedule OpenSchedule(frmRbclient main)
    {
        // A null sender and empty args stand in for the menu click.
        Call(main, "mnuSchedule_Click", null, EventArgs.Empty);
        for (int i = 0; i < 5; i++) Application.DoEvents();
        // Last visible is taken because an earlier, hidden Schedule dialog can still be in
        // OpenForms when the menu is used again.
        return Application.OpenForms.OfType<frmBackupSchedule>().Last(x => x.Visible);
    }

    /// <summary>The main window on the set, and the Schedule menu's dialog (still open) after the set's first schedule (Server) is applied.</summary>
    frmRbclient ServerScheduleApplied(out frmBackupSchedule f)
    {
        frmRbclient main = Open<frmRbclient>();
        main.LoadBackupSet(setId);
        // The local d exists because an out parameter cannot be captured by the lambda below.
        frmBackupSchedule d = f = OpenSchedule(main);
        Get<CheckBox>(f, "chkServer").Checked = true;
        Global.IsDirty = true;
        Answering(() => Call(d, "btnApply_Click", null, EventArgs.Empty));
        return main;
    }

    // Backup Now is offered for a set with a schedule only: not for a new set made after a scheduled one, nor once
    // rbService has taken the scheduled set's request
    [Fact]
    public void RunNow_OnlyForASetWithASchedule()
    {
        frmRbclient main = ServerScheduleApplied(out frmBackupSchedule f);
        // With the schedule already applied, the same handler closes the dialog.
        Call(f, "btnApply_Click", null, EventArgs.Empty);   // now its Close
        Call(main, "mnuRunNow_Click", null, EventArgs.Empty);
        // Waits just over a second before the request file is taken.
        System.Threading.Thread.Sleep(1100);
        // The request written by Backup Now is the set's ID followed by " N".
        Assert.Equal(setId + " N", RBService.Program.TakeRequest(Path.Combine(dir, "NGBackuprun.ini")));
        // The initializer sets Text on the dialog's existing txtSetName, then OK creates the
        // Photos set, which becomes the current one.
        Call(new frmNewBackupset { txtSetName = { Text = "Photos" } }, "btnOK_Click", null, EventArgs.Empty);
        for (int i = 0; i < 5; i++) Application.DoEvents();
        // The main timer's handler refreshes the menus for the now-current Photos set, which has
        // no schedule.
        Call(main, "tmrMain_Tick", null, EventArgs.Empty);
        ToolStripMenuItem runNow = Get<ToolStripMenuItem>(main, "mnuRunNow");
        Assert.Equal("Backup Now - Photos", runNow.Text);
        Assert.False(runNow.Enabled);
    }

    // within one run of the window: Backup Now once the set's first schedule is applied (the dialog still open), Resume
    // Last once a session of the set is left unfinished (its transaction database stays in TempDB)
    [Fact]
    public void RunMenu_FollowsTheAppliedScheduleAndAnUnfinishedSession()
    {
        frmRbclient main = ServerScheduleApplied(out _);
        for (int i = 0; i < 5; i++) Application.DoEvents();
        Assert.True(Get<ToolStripMenuItem>(main, "mnuRunNow").Enabled);
        Assert.False(Get<ToolStripMenuItem>(main, "mnuResumeLast").Enabled);
        // A copy of the empty template named after the set's ID with _001 is what the menu treats
        // as an unfinished session.
        File.Copy(Path.Combine(dir, "TempDB", "tempDB.mdb"), Path.Combine(dir, "TempDB", setId + "_001.mdb"));
        // The refresh comes from the main timer's handler, called directly instead of waiting for
        // the timer.
        Call(main, "tmrMain_Tick", null, EventArgs.Empty);
        Assert.True(Get<ToolStripMenuItem>(main, "mnuResumeLast").Enabled);
    }

    [Fact]
    public void Menu_ScheduleOpensTheSetsDialog_DailyApplyCloseLeavesMainUsable_ReopenShowsIt()
    {
        // The dialog shown here is itself new and modal, so Ok clicks its OK and a local mirror
        // path is saved before the window opens.
        Answering(() => new frmLocalLocations("Menu") { chkLocalMirror = { Checked = true }, txtLocalPath = { Text = Path.Combine(dir, "mirror") } }.ShowDialog(), Ok);
        frmRbclient main = Open<frmRbclient>();
        main.LoadBackupSet(setId);
        Assert.False(Get<ToolStripMenuItem>(main, "mnuRunNow").Enabled);   // the set has no schedule yet
        frmBackupSchedule f = OpenSchedule(main);
        Assert.Equal("Documents", Get<ComboBox>(f, "cmbBackupSet").Text);
        Assert.False(Get<CheckBox>(f, "chkGoogleDrive").Checked);
        Get<RadioButton>(f, "rbDaily").Checked = true;
        Assert.True(Get<ComboBox>(f, "cmbStartTime").Visible);
        Get<ComboBox>(f, "cmbStartTime").SelectedItem = "22:30";
        Get<CheckBox>(f, "chkServer").Checked = true;
        Get<CheckBox>(f, "chkLocal").Checked = true;
        // Ticking the split box raises a message, which is closed unanswered.
        Answering(() => Get<CheckBox>(f, "cbSplit").Checked = true);
        Get<TextBox>(f, "txtChunkThreshold").Text = "900";
        Global.IsDirty = true;
        // The dialog stays open after this Apply, which is why the next call closes it.
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
        Call(f, "btnApply_Click", null, EventArgs.Empty);   // now its Close
        Assert.False(f.Visible);
        Assert.True(main.Enabled);
        for (int i = 0; i < 5; i++) Application.DoEvents();
        Assert.True(Get<ToolStripMenuItem>(main, "mnuRunNow").Enabled);   // the main window has the set's new schedule

        DataRow r = Rows("[Frequency], [BackupLocation], [EncryptMethod]", "Schedule").Rows[0];
        Assert.Equal(0, Convert.ToInt32(r["Frequency"]));
        Assert.Equal(5, Convert.ToInt32(r["EncryptMethod"]));   // the key's method (Preferences), as the engine encrypts the set's files
        // Each character of BackupLocation marks one place: server, local, the cloud services
        // folder, then copy to disk; "1100" is server and local.
        Assert.Equal("1100", r["BackupLocation"]);
        using (TaskService ts = new TaskService())
        {
            DailyTrigger t = (DailyTrigger)ts.GetTask("rb-Documents").Definition.Triggers.Single();
            Assert.Equal(new TimeSpan(22, 30, 0), t.StartBoundary.TimeOfDay);
        }
        // Clearing the mirror path and reading the registry again repeats a client start, so the
        // reopened dialog reflects what was saved.
        Global.LocalMirrorPath = "";
        Common.ReadAllRegistry();   // as the client starts
        main.LoadBackupSet(setId);
        f = OpenSchedule(main);
        Assert.True(Get<RadioButton>(f, "rbDaily").Checked);
        Assert.True(Get<CheckBox>(f, "chkServer").Checked);
        Assert.True(Get<CheckBox>(f, "chkLocal").Checked);
        Assert.False(Get<CheckBox>(f, "chkGoogleDrive").Checked);
        Assert.True(Get<CheckBox>(f, "cbSplit").Checked);
        Assert.Equal("900", Get<TextBox>(f, "txtChunkThreshold").Text);
        Assert.Equal("22:30", Get<ComboBox>(f, "cmbStartTime").Text);
        // Cancel hides the dialog again.
        Call(f, "btnCancel_Click", null, EventArgs.Empty);
        Assert.False(f.Visible);
    }

    [Fact]
    public void Schedule_OnceToCopyToDisk_ConfirmedInMsgBoxCheck_WithCompressionEncryptionRetention()
    {
        // A copy-to-disk path is set before the dialog opens.
        Global.C2DPath = Path.Combine(dir, "c2d");
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Get<RadioButton>(f, "rbOnceOnly").Checked = true;
        Get<DateTimePicker>(f, "dtpDate").Value = DateTime.Today.AddDays(1);
        // Assigning DialogResult to a modal form closes it, and the comparison only makes the
        // answerer return true for the MsgBoxCheck.
        Answering(() => Click(Get<CheckBox>(f, "chkC2D")), d => d is MsgBoxCheck && (d.DialogResult = DialogResult.Yes) == DialogResult.Yes);
        Get<ComboBox>(f, "cmbCompressionLevel").SelectedValue = 9;
        Get<JCS.ToggleSwitch>(f, "tsEncryption").Checked = true;
        Get<RadioButton>(f, "rbNumberOfBackupSetstoKeepOnline").Checked = true;
        Get<TextBox>(f, "txtNoOfBackupSetstoKeepOnline").Text = "5";
        Global.IsDirty = true;
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));

        DataRow r = Rows("*", "Schedule").Rows[0];
        Assert.Equal(3, Convert.ToInt32(r["Frequency"]));
        // Only the fourth place, copy to disk, is marked.
        Assert.Equal("0001", r["BackupLocation"]);
        Assert.Equal(9, Convert.ToInt32(r["CompLevel"]));
        // With encryption switched on here the row holds 10, unlike the 5 taken from Preferences
        // in the daily test.
        Assert.Equal(10, Convert.ToInt32(r["EncryptMethod"]));
        Assert.Equal(5, Convert.ToInt32(r["SetsOnServer"]));
        using (TaskService ts = new TaskService())
            Assert.Equal(DateTime.Today.AddDays(1), ((TimeTrigger)ts.GetTask("rb-Documents").Definition.Triggers.Single()).StartBoundary.Date);
    }

    [Fact]
    public void Schedule_MonthlyToAmazonS3_AfterLockLogonAndCloudOptions()
    {
        // A lock password in Preferences makes ticking a cloud box ask for a logon first.
        new DBModule().update_Data("UPDATE [Preferences] SET [OverridePW] = '" + Crypto.StringEncrypt_DotNet("lockpw") + "'");
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Get<RadioButton>(f, "rbMonthly").Checked = true;
        foreach (string box in new[] { "chkEvery", "ChkFirst", "chkSecond", "chkThird", "chkFourth", "chkFifth", "chkSunday", "chkMonday", "chkTuesday", "chkWednesday", "chkThursday", "chkFriday", "chkSaturday" })
            Get<CheckBox>(f, box).Checked = box == "ChkFirst" || box == "chkFriday";
        // The logon dialog gets the lock password and the cloud options dialog its keys and
        // bucket; any other dialog returns false and is closed and recorded.
        Answering(() => Click(Get<CheckBox>(f, "chkAmazonS3")), d =>
        {
            if (d is frmLogon l) l.txtPassword.Text = "lockpw";
            else if (d is frmCloudLocations c) { c.txtAccessKey.Text = "AK"; c.txtSecretKey.Text = "SK"; c.txtBucketName.Text = "bucket"; }
            else return false;
            return Ok(d);
        });
        Assert.True(Get<CheckBox>(f, "chkAmazonS3").Checked);
        Global.IsDirty = true;
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));

        // The first character of CloudBackupLocation is the flag checked here; it turns to 0 after
        // the box is cleared below.
        Assert.StartsWith("1", Convert.ToString(Rows("[CloudBackupLocation]", "Schedule").Rows[0][0]));
        // Saving the options leaves one CloudDrive row of type 1 for the set.
        Assert.Equal(1, new DBModule().get_Data("SELECT * FROM [CloudDrive] WHERE [SetID] = " + setId + " AND [CloudType] = 1").Rows.Count);
        using (TaskService ts = new TaskService())
        {
            MonthlyDOWTrigger t = (MonthlyDOWTrigger)ts.GetTask("rb-Documents").Definition.Triggers.Single();
            Assert.Equal(WhichWeek.FirstWeek, t.WeeksOfMonth);
            Assert.Equal(DaysOfTheWeek.Friday, t.DaysOfWeek);
        }
        // unticked, its Cloud Backup Options cancelled: the box stays off and the set no longer goes to S3
        Answering(() => Click(Get<CheckBox>(f, "chkAmazonS3")));
        Assert.False(Get<CheckBox>(f, "chkAmazonS3").Checked);
        Global.IsDirty = true;
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
        Assert.StartsWith("0", Convert.ToString(Rows("[CloudBackupLocation]", "Schedule").Rows[0][0]));
    }

    // the schedule of a Hyper-V set offers neither incremental nor differential
    [Fact]
    public void Schedule_HyperVSet_OffersNoIncrementalOrDifferential()
    {
        frmNewBackupset n = new frmNewBackupset();
        // Index 2 of the type list is Hyper-V, which OK makes the current set's type.
        n.cmbType.SelectedIndex = 2;   // Hyper-V
        Call(n, "btnOK_Click", null, EventArgs.Empty);
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Assert.Equal(2, Global.BACKUPSET_TYPE);
        Assert.False(Get<RadioButton>(f, "rbIncremental").Enabled);
        Assert.False(Get<RadioButton>(f, "rbDifferential").Enabled);
    }

    [Fact]
    public void Schedule_MapDriveBox_SavesTheMappedDriveFolderAsTheCloudServicesPlace()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Get<CheckBox>(f, "chkServer").Checked = true;
        // The assignment compares the new text with "", which dir never equals, so the chain goes
        // on to Ok for the cloud options dialog only.
        Answering(() => Click(Get<CheckBox>(f, "chkMapDrive")), d => d is frmCloudLocations c && (c.txtAccessKey.Text = dir) != "" && Ok(d));
        Assert.True(Get<CheckBox>(f, "chkMapDrive").Checked);
        Global.IsDirty = true;
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));

        // BackupLocation's third place is the engine's cloud services folder (Settings CSPath); no cloud account is marked
        DataRow r = Rows("[BackupLocation], [CloudBackupLocation]", "Schedule").Rows[0];
        // "1010" marks the server and the third place; all thirty cloud account flags stay 0.
        Assert.Equal(("1010", new string('0', 30)), (r[0], r[1]));
        // The folder given in the dialog is written to the Settings key as CSPath.
        Assert.Equal(dir, Registry.LocalMachine.OpenSubKey(ClientSettings.Key).GetValue("CSPath"));
    }

    [Fact]
    public void Schedule_PastOnceDateAndNoTarget_AreRefused()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Get<RadioButton>(f, "rbOnceOnly").Checked = true;
        Get<DateTimePicker>(f, "dtpDate").Value = DateTime.Today.AddDays(-1);
        Global.IsDirty = true;
        // Yesterday's date is refused with this message and nothing is saved.
        Assert.Contains("Date should be greater than or equal to current date.", Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty)));
        Assert.Equal(0, Rows("[ID]", "Schedule").Rows.Count);

        CheckBox server = Get<CheckBox>(f, "chkServer");
        server.Checked = true;
        // The click unticks the server box and its handler asks a question; answering No leaves
        // the box ticked.
        Answering(() => Click(server), d => d.GetType().Name == "MessageBoxForm" && (d.DialogResult = DialogResult.No) == DialogResult.No);
        Assert.True(server.Checked);
    }

    // a threshold the schedule row cannot hold (digits only, past its range): the save stops and says so
    [Fact]
    public void Schedule_SaveThatFails_IsReported()
    {
        // 3000000000 passes a digits-only check but is above Int32.MaxValue, 2147483647.
        Assert.NotEmpty(ApplySplitSchedule("3000000000"));
        Assert.Equal(0, Rows("[ID]", "Schedule").Rows.Count);
    }

    // a server schedule split at the given chunk threshold, applied: the messages it showed
    List<string> ApplySplitSchedule(string threshold)
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Get<CheckBox>(f, "chkServer").Checked = true;
        Answering(() => Get<CheckBox>(f, "cbSplit").Checked = true);
        Get<TextBox>(f, "txtChunkThreshold").Text = threshold;
        // A chunk size is given too, so the threshold is the only value that can make the save
        // fail.
        Get<TextBox>(f, "txtChkSize").Text = "250";
        Global.IsDirty = true;
        return Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
    }

    [Fact]
    public void Schedule_KeepOnlineBoxClearedByItsMessage_TakesTheNextKey()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        TextBox t = Get<TextBox>(f, "txtNoOfBackupSetstoKeepOnline");
        t.Text = "";
        KeyPressEventArgs key = new KeyPressEventArgs('5');
        // An empty box with a digit typed raises no message and leaves the key unhandled, so the
        // digit is accepted.
        Assert.Empty(Answering(() => Call(f, "txtNoOfBackupSetstoKeepOnline_KeyPress", t, key)));
        Assert.False(key.Handled);
    }

    [Fact]
    public void Schedule_SplitWithoutThreshold_IsRefused()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        // Ticking split can raise a message, which is closed here so the threshold can be blanked.
        Answering(() => Get<CheckBox>(f, "cbSplit").Checked = true);
        Get<TextBox>(f, "txtChunkThreshold").Text = "";
        Global.IsDirty = true;
        List<string> shown = Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));

        Assert.Contains("Threshold Size should not be blank!", shown);
        Assert.Equal(0, Rows("[ID]", "Schedule").Rows.Count);
    }

    // an image set going to the server unsplit: Apply asks to split it before it saves
    [Fact]
    public void Schedule_ImageSetToServerUnsplit_ApplyAsksToSplit()
    {
        frmNewBackupset n = new frmNewBackupset();
        // Index 3 is the Full Image type, made the current set's type by OK.
        n.cmbType.SelectedIndex = 3;   // Full Image Backup
        Call(n, "btnOK_Click", null, EventArgs.Empty);
        frmBackupSchedule f = Open<frmBackupSchedule>();
        // Both boxes are set inside Answering because their handlers can raise messages.
        Answering(() => { Get<CheckBox>(f, "chkServer").Checked = true; Get<CheckBox>(f, "cbSplit").Checked = false; });
        Global.IsDirty = true;
        Assert.Contains("Full Image Backup file needs to be chunked for online transfer", Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty)));
        // The whole Schedule table is checked, not only the Documents rows, because the image set
        // is the current one.
        Assert.Empty(new DBModule().get_Data("SELECT [ID] FROM [Schedule]").Rows);
    }

    // a chunk threshold the split checks cannot read (pasted with a thousands separator) stops Apply: no task, no schedule row
    [Fact]
    public void Schedule_SplitWithUnreadableThreshold_IsRefused()
    {
        // The comma makes the threshold unreadable even though the digits alone would be in range.
        Assert.NotEmpty(ApplySplitSchedule("1,000"));

        Assert.Equal(0, Rows("[ID]", "Schedule").Rows.Count);
        using (TaskService ts = new TaskService())
            Assert.Null(ts.GetTask("rb-Documents"));
    }

    [Fact]
    public void Pause_FromScheduleDialog_DailyBreakAndExceptionDate_WritePauseScheduleRows()
    {
        frmBackupSchedule s = Open<frmBackupSchedule>();
        // Clicking the do-not-disturb box in Schedule opens the pause dialog modally, and the
        // steps below run inside its loop.
        Within<frmPauseBackupSettings>(() => Click(Get<CheckBox>(s, "cbdndsettings")), f =>
        {
            Get<RadioButton>(f, "rbDaily").Checked = true;
            Get<CheckBox>(f, "chkBreak11").Checked = true;
            Get<ComboBox>(f, "cmbBrk11Pause").SelectedItem = "09:00";
            Get<ComboBox>(f, "cmbBrk11Resume").SelectedItem = "17:00";
            Get<CheckBox>(f, "cbdndsettings").Checked = true;
            Assert.Equal("Attempt Window", Get<Label>(f, "lblAttemptWindow").Text);   // the culture file's default
            // This Apply saves the daily break from 09:00 to 17:00.
            Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
            Get<RadioButton>(f, "rbWeekly").Checked = true;
            Assert.True(Get<Button>(f, "btnApply").Visible);   // another frequency: Save again
            Get<RadioButton>(f, "rbDaily").Checked = true;
            Get<DateTimePicker>(f, "dtpPauseDay").Value = DateTime.Today.AddDays(1);
            Get<Label>(f, "lblMultilingualtext").Text = "Add";
            Answering(() => Call(f, "btnAdditems_Click_1", null, EventArgs.Empty));
            // The exception date added for tomorrow shows as one grid row.
            Assert.Equal(1, Get<DataGridView>(f, "dgvPause").Rows.Count);
        });

        // Sorting by Frequency descending puts the break row, Frequency 1, before the dated row,
        // Frequency 0.
        DataRow[] rows = Rows("[Frequency], [Break1], [Break1Pause], [RescheduleDate]", "PauseSchedule").Select("", "Frequency DESC");
        Assert.Equal(2, rows.Length);
        Assert.Equal(1, Convert.ToInt32(rows[0]["Frequency"]));
        Assert.True((bool)rows[0]["Break1"]);
        Assert.Equal(0, Convert.ToInt32(rows[1]["Frequency"]));
        Assert.Equal(DateTime.Today.AddDays(1), Convert.ToDateTime(rows[1]["RescheduleDate"]).Date);
    }

    [Fact]
    public void Preferences_ApplyLockExclusionsAndAdvanced_ReadBackAfterRestartAndByTheEngine()
    {
        frmpreferences f = Open<frmpreferences>();
        Assert.Equal("Backup Server URL", Get<Label>(f, "lblBackupServerURL").Text);   // the culture file's default
        Get<CheckBox>(f, "chklockrunnow").Checked = true;
        Get<RichTextBox>(f, "rchTxtWildcardFileExclusions").Text = "*.tmp";
        Get<RichTextBox>(f, "rchtxtWildcardFolderExclusions").Text = "Cache";
        Get<CheckBox>(f, "chkHidden").Checked = true;
        // These four fields are filled before every Preferences Apply here that expects
        // Preferences Saved.
        foreach (var v in new[] { ("txtAccountGroup", "group1"), ("txtCommandPort", "21"), ("txtBandWidth", "0"), ("txtStoreNameChars", "20") })
            Get<TextBox>(f, v.Item1).Text = v.Item2;
        // The messages are collected so the saved confirmation can be found among them.
        Assert.Contains(Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty)), t => t.StartsWith("Preferences Saved"));
        f.Dispose();

        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(ClientSettings.Key))   // as the engine reads them
        {
            // The engine reads these two values from the Settings key, stored as strings.
            Assert.Equal("True", k.GetValue("SkipHidden"));
            Assert.Equal("20", k.GetValue("StoreNameChars"));
        }
        // The folder mask is stored as a WILDCARDS row, with "Cache" wrapped as "?Cache?".
        Assert.Equal(1, new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [FilePath] = 'WILDCARDS' AND [FileName] = '?Cache?'").Rows.Count);
        // Reset first, so a true read back below can only come from the registry.
        Global.SkipHidden = false;
        Common.ReadAllRegistry();   // as the client starts
        DBModule.LoadPreferences();
        // Applying preferences leaves the seeded account password as it was.
        Assert.Equal("secret", rClient.Preferences.UserPassword);   // the account logon stays
        frmpreferences g = Open<frmpreferences>();
        Assert.True(Get<CheckBox>(g, "chklockrunnow").Checked);
        Assert.Equal("*.tmp", Get<RichTextBox>(g, "rchTxtWildcardFileExclusions").Text);
        // The reopened dialog shows the folder mask in its stored, wrapped form.
        Assert.Equal("?Cache?", Get<RichTextBox>(g, "rchtxtWildcardFolderExclusions").Text);
        Assert.True(Get<CheckBox>(g, "chkHidden").Checked);
        Assert.Equal("20", Get<TextBox>(g, "txtStoreNameChars").Text);
    }

    [Fact]
    public void Preferences_ApplyWithAVMwareSetCurrent_LeavesTheFilesSetsMasks()
    {
        // OK on the filters dialog saves *.doc as a file mask of the Documents set.
        frmAutoSelectFilters a = new frmAutoSelectFilters();
        a.lstFilters.Items.Add("*.doc");
        Call(a, "btnOK_Click", null, EventArgs.Empty);
        frmNewBackupset n = new frmNewBackupset();
        // Making a VMware set current checks that Apply writes the masks to Documents, the set the
        // exclusions tab shows.
        n.cmbType.SelectedIndex = 1;   // VMware: the exclusions tab does not list it
        Call(n, "btnOK_Click", null, EventArgs.Empty);
        frmpreferences f = Open<frmpreferences>();
        Assert.Equal("*.doc", Get<RichTextBox>(f, "rchTxtWildcardFileExclusions").Text);   // the masks of the set the tab names
        foreach (var v in new[] { ("txtAccountGroup", "group1"), ("txtCommandPort", "21"), ("txtBandWidth", "0"), ("txtStoreNameChars", "20") })
            Get<TextBox>(f, v.Item1).Text = v.Item2;
        Assert.Contains(Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty)), t => t.StartsWith("Preferences Saved"));
        // Exactly one BackupSet row remains for Documents, still *.doc, so Apply neither dropped
        // nor duplicated it.
        Assert.Equal("*.doc", Rows("[FileName]", "BackupSet").Rows.Cast<DataRow>().Single()[0]);
    }

    // the masks Preferences saved stay when the main window, opened on the set after, saves its selection in the schedule's Apply
    [Fact]
    public void Preferences_ExclusionMasks_StayAfterTheSchedulesApply()
    {
        frmpreferences f = Open<frmpreferences>();
        Get<RichTextBox>(f, "rchTxtWildcardFileExclusions").Text = "*.tmp";
        Get<RichTextBox>(f, "rchtxtWildcardFolderExclusions").Text = "cache";
        foreach (var v in new[] { ("txtAccountGroup", "group1"), ("txtCommandPort", "21"), ("txtBandWidth", "0"), ("txtStoreNameChars", "20") })
            Get<TextBox>(f, v.Item1).Text = v.Item2;
        Assert.Contains(Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty)), t => t.StartsWith("Preferences Saved"));
        f.Dispose();

        // Opening the main window on the set and applying its first schedule also saves the
        // window's selection.
        ServerScheduleApplied(out _);
        DataTable masks = new DBModule().get_Data("SELECT [FileName] FROM [BackupSet] WHERE [SetNameID] = " + setId + " AND [FilePath] = 'WILDCARDS' ORDER BY [FileName]");
        // Both masks survive, the folder mask in its "?cache?" form.
        Assert.Equal(new[] { "*.tmp", "?cache?" }, masks.Rows.Cast<DataRow>().Select(r => (string)r[0]));
    }

    [Fact]
    public void Preferences_CreateSupportPack_OpensSendDiagnostics()
    {
        // An empty file with the sender's name is enough for the support pack to open its logon
        // dialog.
        File.WriteAllText(Path.Combine(dir, "SendDiagnostics.exe"), "");   // the installed sender
        Open<frmRbclient>();
        frmpreferences f = Open<frmpreferences>();
        // Nothing is done inside: the test only needs frmSendDiagLogon to show.
        Within<frmSendDiagLogon>(() => Call(f, "btncreatesupportpack_Click", null, EventArgs.Empty), d => { });
    }

    [Fact]
    public void Menu_PreferencesAfterLockLogon_ConnectionPathAndGeneratedKeyWithKeyFile_ReopenShowsThem()
    {
        new DBModule().update_Data("UPDATE [Preferences] SET [OverridePW] = '" + Crypto.StringEncrypt_DotNet("lockpw") + "'");
        string keyDir = Path.Combine(dir, "keyfile"), temp = Path.Combine(dir, "tmp2"), key = null;
        Directory.CreateDirectory(keyDir);
        Directory.CreateDirectory(temp);
        Global.LockMasterOverride = false;
        frmRbclient main = Open<frmRbclient>();
        // Any dialog other than the logon returns true and is left to the answerers running
        // inside; the logon gets the lock password and OK.
        Func<Form, bool> logon = d => !(d is frmLogon l) || (l.txtPassword.Text = "lockpw") != null && Ok(d);   // the rest: the inner answerers
        // The menu handler runs inside Answering, so the logon is answered before the Preferences
        // dialog it opens reaches Within.
        Within<frmpreferences>(() => Answering(() => Call(main, "mnuPreferences_Click", null, EventArgs.Empty), logon), f =>
        {
            Get<TextBox>(f, "txtBackupServerURL").Text = "backup.example.net";
            Get<TextBox>(f, "txttempfilepath").Text = temp;
            foreach (var v in new[] { ("txtAccountGroup", "group1"), ("txtCommandPort", "21"), ("txtBandWidth", "0"), ("txtStoreNameChars", "20") })
                Get<TextBox>(f, v.Item1).Text = v.Item2;
            // Encryption method 7, whose generated key is 32 characters long.
            Get<ComboBox>(f, "cmbencryptmethod").SelectedValue = "7";
            Func<Form, bool> yes = d => d.GetType().Name == "MessageBoxForm" && (d.DialogResult = DialogResult.Yes) == DialogResult.Yes;
            Answering(() => Call(f, "btnGenerateKey_Click", null, EventArgs.Empty), yes);
            key = Get<TextBox>(f, "txtEncryptAscii").Text;
            Assert.Equal(32, key.Length);
            // the key changed: the key file is offered (Yes) and written to the folder chosen
            Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty), d =>
            {
                // The folder browser is reached through its owner field; its path is set and OK is
                // returned so the key file goes to keyDir.
                if (d.GetType().Name == "DialogForm" && d.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(d) is FolderBrowserDialog b)
                {
                    b.SelectedPath = keyDir;
                    d.DialogResult = DialogResult.OK;
                    return true;
                }
                // Only the Key File question is answered Yes; other messages are closed and
                // recorded.
                return Convert.ToString(d.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(d)).Contains("Key File?") && yes(d);
            });
        });

        // The key file written to the chosen folder is recovery.dat.
        Assert.True(File.Exists(Path.Combine(keyDir, "recovery.dat")));
        frmpreferences g = Open<frmpreferences>();
        Assert.Equal("backup.example.net", Get<TextBox>(g, "txtBackupServerURL").Text);
        Assert.Equal(temp, Get<TextBox>(g, "txttempfilepath").Text);
        // The reopened dialog shows the server, temp path and generated key that were saved.
        Assert.Equal(key, Get<TextBox>(g, "txtEncryptAscii").Text);
    }

    [Fact]
    public void Preferences_Apply_KeepsTheFirstAndLastName()
    {
        // The names are loaded into memory before the dialog opens, so Apply starts from them.
        new DBModule().update_Data("UPDATE [Preferences] SET [Firstname] = 'John', [Lastname] = 'Smith'");
        DBModule.LoadPreferences();
        frmpreferences f = Open<frmpreferences>();
        foreach (var v in new[] { ("txtAccountGroup", "group1"), ("txtCommandPort", "21"), ("txtBandWidth", "0"), ("txtStoreNameChars", "20") })
            Get<TextBox>(f, v.Item1).Text = v.Item2;
        Assert.Contains(Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty)), t => t.StartsWith("Preferences Saved"));
        DataRow row = new DBModule().get_Data("SELECT [Firstname], [Lastname] FROM [Preferences]").Rows[0];
        // Apply must leave both name columns unchanged.
        Assert.Equal(new[] { "John", "Smith" }, new[] { Convert.ToString(row[0]), Convert.ToString(row[1]) });
    }

    [Fact]
    public void Preferences_FirstKey_OffersTheKeyFile_EscrowHoldsTheSavedKeyAndLogin()
    {
        // An empty key makes the key typed below the first one, which brings the Key File
        // question.
        new DBModule().update_Data("UPDATE [Preferences] SET [EncryptPW] = ''");
        DBModule.LoadPreferences();
        // The main window is opened because the key file comes from it.
        Open<frmRbclient>();   // the key file is the main window's (CreateEscrow)
        frmpreferences f = Open<frmpreferences>();
        foreach (var v in new[] { ("txtAccountGroup", "group1"), ("txtCommandPort", "21"), ("txtBandWidth", "0"), ("txtStoreNameChars", "20") })
            Get<TextBox>(f, v.Item1).Text = v.Item2;
        Get<TextBox>(f, "txtEncryptAscii").Text = "firstkey12345678";
        List<string> texts = Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
        Assert.Contains(texts, t => t.Contains("Would you like to create an emergency Key File containing this key?"));
        // Recover.clr, in the set's folder, holds the new key and the seeded login.
        string recovery = File.ReadAllText(Path.Combine(dir, "Recover.clr"));
        Assert.Contains("Encryption Key (ASCII):  firstkey12345678", recovery);
        Assert.Contains("Username:  alice", recovery);
    }

    [Fact]
    public void Preferences_BlowfishKeyLengthCancelled_KeepsTheKey()
    {
        frmpreferences f = Open<frmpreferences>();
        // Blowfish, method 4, which asks for a key length after Yes.
        Get<ComboBox>(f, "cmbencryptmethod").SelectedValue = "4";
        Get<TextBox>(f, "txtEncryptAscii").Text = "key12345";
        // Yes to the key generation, the key length prompt cancelled
        Func<Form, bool> yes = d => d.GetType().Name == "MessageBoxForm" && (d.DialogResult = DialogResult.Yes) == DialogResult.Yes;
        // Only the Yes message is answered; the length prompt is closed unanswered, which cancels
        // it.
        Answering(() => Call(f, "btnGenerateKey_Click", null, EventArgs.Empty), yes);
        Assert.Equal("key12345", Get<TextBox>(f, "txtEncryptAscii").Text);
    }

    [Fact]
    public void Preferences_LockCode_PutsBoxesAtTheirPositions()
    {
        frmpreferences f = Open<frmpreferences>();
        // chkboxarrays is read straight from the form; the mapping to code positions is checked
        // below.
        CheckBox[] boxes = Get<CheckBox[]>(f, "chkboxarrays");
        foreach (CheckBox c in boxes) c.Checked = false;
        boxes[8].Checked = true;   // run now: position 9 (ClientLockDownArea.cRunNow)
        boxes[19].Checked = true;  // cloud services: position 29
        // A disabled box is written as 2, not 0, whatever its tick.
        boxes[0].Enabled = false;  // not offered: 2

        // GetLockCode returns one character per position, so code[n - 1] is position n.
        string code = (string)Call(f, "GetLockCode");
        Assert.Equal('2', code[0]);
        // Box 8 lands at position 9, which is ClientLockDownArea.cRunNow.
        Assert.Equal('1', code[ClientLockDownArea.cRunNow - 1]);
        Assert.Equal('1', code[28]);
        // Only the two ticked boxes give a 1; every other position is 0 or 2.
        Assert.Equal(2, code.Count(ch => ch == '1'));
    }
}
