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
    const string Settings = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings";
    readonly string dir = Path.Combine(Path.GetTempPath(), "rbs-" + Guid.NewGuid().ToString("N"));
    readonly object[] saved;
    readonly int setId;
    static readonly string[] Names = { "ClientDB", "ApplicationFolder", "DBType", "Culture", "LOGFolder" };

    public ScheduleTests()
    {
        Directory.CreateDirectory(dir);
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
        {
            saved = Names.Select(n => k.GetValue(n)).ToArray();
            k.SetValue("ClientDB", dir + "/");
            k.SetValue("ApplicationFolder", dir + "/");
            k.SetValue("DBType", "0");
            k.SetValue("Culture", "English US");
            k.DeleteValue("LOGFolder", false);
        }
        Environment.SetEnvironmentVariable("TASKSCHEDULER_FOLDER", Path.Combine(dir, "Tasks"));
        Common.ReadAllRegistry();
        Global.ClientDB = dir + "/";
        Global.ApplicationFolder = dir + "/";
        Global.intDBType = 0;
        Global.IsDirty = false;
        DBModule.CheckTableExists("Preferences");
        DBModule db = new DBModule();
        db.update_Data("UPDATE [Preferences] SET [ServerURL] = '" + Crypto.StringEncrypt_DotNet("127.0.0.1") + "', [FTPLogin] = '" + Crypto.StringEncrypt_DotNet("alice") +
            "', [FTPPassword] = '" + Crypto.StringEncrypt_DotNet("secret") + "', [EncryptPW] = '" + Crypto.StringEncrypt_DotNet("key12345") + "', [TempPath] = '" + dir + "', [FIBTempPath] = '" + dir + "', [PatchRefPath] = '" + dir + "'");
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Documents', 0, 0)");
        setId = Convert.ToInt32(db.get_Scalar("SELECT [ID] FROM [SetNames] WHERE [Name] = 'Documents'"));
        DBModule.LoadPreferences();
        Global.StartupSetID = setId;
        Global.SchedulestartupsetID = setId;
    }

    public void Dispose()
    {
        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose();
        Environment.SetEnvironmentVariable("TASKSCHEDULER_FOLDER", null);
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
            for (int i = 0; i < Names.Length; i++)
                if (saved[i] == null) k.DeleteValue(Names[i], false); else k.SetValue(Names[i], saved[i]);
        try { Directory.Delete(dir, true); } catch { }
    }

    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

    static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    static T Open<T>() where T : Form, new()
    {
        T f = new T();
        f.Show();
        for (int i = 0; i < 5; i++) Application.DoEvents();
        return f;
    }

    /// <summary>Runs a handler; the message boxes it shows are closed and their texts returned.</summary>
    static List<string> Answering(System.Action act)
    {
        var texts = new List<string>();
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                texts.Add(Convert.ToString(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f)));
                f.Close();
            }
        };
        timer.Start();
        try { act(); } finally { timer.Stop(); }
        return texts;
    }

    DataTable Rows(string columns, string table) => new DBModule().get_Data("SELECT " + columns + " FROM [" + table + "] WHERE [SetNameID] = " + setId);

    [Fact]
    public void Schedule_WeeklyApply_WritesScheduleRowAndTaskRunningTheSet()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Get<RadioButton>(f, "rbWeekly").Checked = true;
        foreach (string day in new[] { "chkSunday", "chkMonday", "chkTuesday", "chkWednesday", "chkThursday", "chkFriday", "chkSaturday" })
            Get<CheckBox>(f, day).Checked = day == "chkMonday";
        Get<CheckBox>(f, "chkServer").Checked = true;
        Global.IsDirty = true;
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));

        DataTable dt = Rows("[Frequency], [Mon]", "Schedule");
        Assert.Equal(1, dt.Rows.Count);
        Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["Frequency"]));
        Assert.True((bool)dt.Rows[0]["Mon"]);
        using (TaskService ts = new TaskService())
        {
            Task t = ts.GetTask("rb-Documents");
            ExecAction run = (ExecAction)t.Definition.Actions[0];
            Assert.Equal(Path.Combine(dir, "rbClient.exe"), run.Path.Replace("//", "/"));
            Assert.Equal("run Documents", run.Arguments);
            Assert.Equal(DaysOfTheWeek.Monday, ((WeeklyTrigger)t.Definition.Triggers.Single()).DaysOfWeek);
        }
    }

    [Fact]
    public void Schedule_SplitWithoutThreshold_IsRefused()
    {
        frmBackupSchedule f = Open<frmBackupSchedule>();
        Answering(() => Get<CheckBox>(f, "cbSplit").Checked = true);
        Get<TextBox>(f, "txtChunkThreshold").Text = "";
        Global.IsDirty = true;
        List<string> shown = Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));

        Assert.Contains("Threshold Size should not be blank!", shown);
        Assert.Equal(0, Rows("[ID]", "Schedule").Rows.Count);
    }

    [Fact]
    public void Pause_DailyBreakApplyAndExceptionDate_WritePauseScheduleRows()
    {
        frmPauseBackupSettings f = Open<frmPauseBackupSettings>();
        Get<RadioButton>(f, "rbDaily").Checked = true;
        Get<CheckBox>(f, "chkBreak11").Checked = true;
        Get<ComboBox>(f, "cmbBrk11Pause").SelectedItem = "09:00";
        Get<ComboBox>(f, "cmbBrk11Resume").SelectedItem = "17:00";
        Get<CheckBox>(f, "cbdndsettings").Checked = true;
        Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty));
        Get<DateTimePicker>(f, "dtpPauseDay").Value = DateTime.Today.AddDays(1);
        Get<Label>(f, "lblMultilingualtext").Text = "Add";
        Answering(() => Call(f, "btnAdditems_Click_1", null, EventArgs.Empty));

        DataRow[] rows = Rows("[Frequency], [Break1], [Break1Pause], [RescheduleDate]", "PauseSchedule").Select("", "Frequency DESC");
        Assert.Equal(2, rows.Length);
        Assert.Equal(1, Convert.ToInt32(rows[0]["Frequency"]));
        Assert.True((bool)rows[0]["Break1"]);
        Assert.Equal(0, Convert.ToInt32(rows[1]["Frequency"]));
        Assert.Equal(DateTime.Today.AddDays(1), Convert.ToDateTime(rows[1]["RescheduleDate"]).Date);
    }

    [Fact]
    public void Preferences_ApplyLockAndExclusions_ReopenShowsThem()
    {
        frmpreferences f = Open<frmpreferences>();
        Get<CheckBox>(f, "chklockrunnow").Checked = true;
        Get<RichTextBox>(f, "rchTxtWildcardFileExclusions").Text = "*.tmp";
        foreach (var v in new[] { ("txtAccountGroup", "group1"), ("txtCommandPort", "21"), ("txtBandWidth", "0"), ("txtStoreNameChars", "20") })
            Get<TextBox>(f, v.Item1).Text = v.Item2;
        Assert.Contains(Answering(() => Call(f, "btnApply_Click", null, EventArgs.Empty)), t => t.StartsWith("Preferences Saved"));
        f.Dispose();

        frmpreferences g = Open<frmpreferences>();
        Assert.True(Get<CheckBox>(g, "chklockrunnow").Checked);
        Assert.Equal("*.tmp", Get<RichTextBox>(g, "rchTxtWildcardFileExclusions").Text);
    }

    [Fact]
    public void Preferences_LockCode_PutsBoxesAtTheirPositions()
    {
        frmpreferences f = Open<frmpreferences>();
        CheckBox[] boxes = Get<CheckBox[]>(f, "chkboxarrays");
        foreach (CheckBox c in boxes) c.Checked = false;
        boxes[8].Checked = true;   // run now: position 9 (ClientLockDownArea.cRunNow)
        boxes[19].Checked = true;  // cloud services: position 29
        boxes[0].Enabled = false;  // not offered: 2

        string code = (string)Call(f, "GetLockCode");
        Assert.Equal('2', code[0]);
        Assert.Equal('1', code[ClientLockDownArea.cRunNow - 1]);
        Assert.Equal('1', code[28]);
        Assert.Equal(2, code.Count(ch => ch == '1'));
    }
}
