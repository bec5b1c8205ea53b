/*
 * Tests drive the client's main form and its database module against a fresh catalog in a temp
 * folder. The constructor builds a data folder holding a.txt and sub/b.txt, points Global.ClientDB
 * at the temp folder and resets the static Global state that the forms read. Dispose removes the
 * folder. Reflection helpers reach non-public handlers and fields, and Registered seeds a
 * Preferences row and two sets. WinForms timers answer dialogs from inside the message loop while
 * a blocking call runs, and the xUnit collection keeps these tests from running in parallel on the
 * shared statics.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using rClient;
using Xunit;

// rbClient's main window as its Load joins it, over a catalog in a temp folder (the Settings ClientDB points there).
[Collection("rbClient")]
public class rClientTests : IDisposable
{
    /// <summary>
    /// The GUID in "N" format (32 hex digits) gives each test instance its own catalog folder, so
    /// no test reads rows another one wrote.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "rbc-" + Guid.NewGuid().ToString("N"));
    readonly string data;
    // the data folder as the folder view gives it, with "\" like the real control (C:\...)
    string win => data.Replace('/', '\\');
    /// <summary>
    /// Built over the same temp folder with a trailing "/" and disposed before the folder is
    /// deleted.
    /// </summary>
    readonly ClientSettings settings;

    /// <summary>
    /// Global's fields are static and outlive a test, so each one the forms read is set back here.
    /// Clearing lstCBUSetItem keeps one test's include or exclude marks out of the next test.
    /// </summary>
    public rClientTests()
    {
        data = Path.Combine(dir, "data");
        Directory.CreateDirectory(Path.Combine(data, "sub"));
        File.WriteAllText(Path.Combine(data, "a.txt"), "a");
        File.WriteAllText(Path.Combine(data, "sub", "b.txt"), "b");
        settings = new ClientSettings(dir + "/", "LogFolder");
        Global.ClientDB = dir + "/";
        Global.intDBType = 0;
        Global.lstCBUSetItem.Clear();
        Global.StartupSetID = 0;
        Global.IsDirty = false;
        Global.LockOverride = false;
        Global.objdtPreferences = null;
        frmRegistration.WM_Registration = false;
        Global.bCBClosing = false;
        Global.bSetChangeInProgress = false;
    }

    public void Dispose()
    {
        settings.Dispose();
        // A failed delete, such as a file still held open, is swallowed so cleanup never fails a
        // test.
        try { Directory.Delete(dir, true); } catch { }
    }

    /// <summary>
    /// Looks the method up by name on the runtime type, public or not. An overloaded name throws
    /// AmbiguousMatchException and a wrong name ends in a NullReferenceException. An exception
    /// inside the handler arrives wrapped in TargetInvocationException.
    /// </summary>
    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

    /// <summary>
    /// Reads a field, not a property, and casts it to T; a control reached this way must be held in
    /// a field of that name.
    /// </summary>
    static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    static void Set(object o, string name, object value) =>
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

    /// <summary>A registered client: its Preferences row as registration leaves it, and two backup sets.</summary>
    void Registered(string lockFeature = "")
    {
        DBModule.CheckTableExists("Preferences"); // creates the catalog the installer ships
        DBModule db = new DBModule();
        // Values are stored encrypted, as the client keeps them. HowHeard carries lockFeature, a
        // string of flags in which position n is flag n: "010000001" sets flags 2 and 9.
        db.update_Data("UPDATE [Preferences] SET [ServerURL] = '" + Crypto.StringEncrypt_DotNet("127.0.0.1") + "', [FTPLogin] = '" + Crypto.StringEncrypt_DotNet("alice") +
            "', [FTPPassword] = '" + Crypto.StringEncrypt_DotNet("secret") + "', [EncryptPW] = '" + Crypto.StringEncrypt_DotNet("key12345") + "', [HowHeard] = '" + lockFeature + "'");
        // Tests rely on Documents getting ID 1 and Photos ID 2, in insert order. Only Photos has
        // AutoSelect on.
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Documents', 0, 0)");
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Photos', 0, 1)");
    }

    /// <summary>
    /// Pumps messages ten times with 20 ms sleeps, about 200 ms, so Load and anything it queues run
    /// before the asserts. It waits for no particular condition.
    /// </summary>
    static frmRbclient Open()
    {
        frmRbclient f = new frmRbclient();
        f.Show();
        for (int i = 0; i < 10; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        return f;
    }

    /// <summary>
    /// Selecting the data node and pumping once fills the file view. First throws if a.txt is not
    /// listed.
    /// </summary>
    LogicNP.FileViewControl.ListItem ShowFolder(frmRbclient f)
    {
        LogicNP.FolderViewControl.FolderView tree = Get<LogicNP.FolderViewControl.FolderView>(f, "folderView1");
        Assert.True(tree.SelectNode(data, false));
        Application.DoEvents();
        LogicNP.FileViewControl.FileView list = Get<LogicNP.FileViewControl.FileView>(f, "filevw");
        return list.Items.Cast<LogicNP.FileViewControl.ListItem>().First(i => i.Text == "a.txt");
    }

    [Fact]
    public void FirstStart_DemoRecordWithoutServer_OpensRegistration()
    {
        Form shown = null;
        // A WinForms timer ticks only while messages are pumped. If the call below shows
        // registration as a dialog, a tick inside that dialog's loop is what finds the form and
        // closes it.
        Timer t = new Timer { Interval = 200 };
        t.Tick += (s, e) => { shown = Application.OpenForms.OfType<frmRegistration>().FirstOrDefault(); if (shown != null) { t.Stop(); shown.Close(); } };
        t.Start();
        frmRbclient f = new frmRbclient();
        Common.ReadAllRegistry();
        Assert.False(File.Exists(Path.Combine(dir, "backup.mdb")));
        Call(f, "CheckAndEncryptNewDatabase", false, false);
        Assert.NotNull(shown);
        Assert.True(frmRegistration.WM_Registration);
        // EncryptPW "DEMO" in the first row is what a fresh catalog holds.
        Assert.Equal("DEMO", Global.objdtPreferences.Rows[0]["EncryptPW"]);
        f.Dispose();
    }

    [Fact]
    public void Registered_MainWindowShowsSetsTreeAndFileList()
    {
        Registered();
        using (frmRbclient f = Open())
        {
            ComboBox sets = Get<ComboBox>(f, "cmbbackupset");
            // One entry for each SetNames row seeded by Registered, with Documents selected first.
            Assert.Equal(2, sets.Items.Count);
            Assert.Equal("Documents", sets.Text);
            Assert.Equal("Computer", Get<LogicNP.FolderViewControl.FolderView>(f, "folderView1").Nodes[0].Text);
            Assert.NotNull(ShowFolder(f));
            f.Close();
        }
    }

    [Fact]
    public void IncludeExcludeClear_SaveWritesRows_RestartShowsSelection()
    {
        Registered();
        using (frmRbclient f = Open())
        {
            LogicNP.FileViewControl.ListItem item = ShowFolder(f);
            item.Selected = true;
            // Tests set mFocus to 2 before acting on the file list's selection and to 1 before
            // acting on the tree's node.
            Set(f, "mFocus", 2);
            Call(f, "ToolStripbtnIncludeSelectedItems_Click", f, EventArgs.Empty);
            // Statuses as read here are include 2, exclude 1 and clear 0. The last argument is 1
            // for a file and 2 for a folder, which is why "sub" is read with extension "" and 2.
            Assert.Equal(2, CBUSet.CurrentStatus(win, "a.txt", ".txt", 1));
            Call(f, "ToolStripbtnExclude_Click", f, EventArgs.Empty);
            Assert.Equal(1, CBUSet.CurrentStatus(win, "a.txt", ".txt", 1));
            Call(f, "ToolStripbtnClear_Click", f, EventArgs.Empty);
            Assert.Equal(0, CBUSet.CurrentStatus(win, "a.txt", ".txt", 1));
            // a.txt is included again so the save below has a Status 2 row to write.
            Call(f, "ToolStripbtnIncludeSelectedItems_Click", f, EventArgs.Empty);
            // the folder excluded in the tree
            Assert.True(Get<LogicNP.FolderViewControl.FolderView>(f, "folderView1").SelectNode(Path.Combine(data, "sub"), false));
            Application.DoEvents();
            Set(f, "mFocus", 1);
            Call(f, "ToolStripbtnExclude_Click", f, EventArgs.Empty);
            Assert.Equal(1, CBUSet.CurrentStatus(win, "sub", "", 2));
            // the folder's mark passes to the files below it
            Assert.Equal(1, CBUSet.ParentStatus(win + "\\sub", "b.txt", ".txt", 1));
            // Writes the in-memory selection to BackupSet rows of the current set, ID 1
            // (Documents).
            Call(f, "ToolStripbtnSave_Click", f, EventArgs.Empty);
            Global.bCBClosing = true;
            f.Close();
        }
        DataTable rows = new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [SetNameID] = 1");
        Assert.Contains(rows.Rows.Cast<DataRow>(), r => Convert.ToString(r["FileName"]) == "a.txt" && Convert.ToInt32(r["Status"]) == 2);
        // Emptying the list forces the second start to read the selection back from the catalog
        // instead of reusing memory.
        Global.lstCBUSetItem.Clear();
        Global.bCBClosing = false;
        using (frmRbclient f = Open())
        {
            Assert.Equal(2, CBUSet.CurrentStatus(win, "a.txt", ".txt", 1));
            Assert.Equal(1, CBUSet.CurrentStatus(win, "sub", "", 2));
            f.Close();
        }
    }

    /// <summary>A set chosen in the set combo, which has the focus first (Mono raises no MouseClick on it).</summary>
    static ComboBox Choose(frmRbclient f, int setId)
    {
        ComboBox sets = Get<ComboBox>(f, "cmbbackupset");
        sets.Focus();
        // SelectedValue is the set's ID, so 2 chooses Photos.
        sets.SelectedValue = setId;
        Application.DoEvents();
        return sets;
    }

    [Fact]
    public void SwitchSet_LoadsItsSelectionAndAutoSelect()
    {
        Registered();
        using (frmRbclient f = Open())
        {
            // Switching sets copies the set's ID, name and AutoSelect into the statics: Photos
            // gives 2, "Photos" and true.
            ComboBox sets = Choose(f, 2);
            Assert.Equal(2, Global.StartupSetID);
            Assert.Equal("Photos", Global.StartupSetName);
            Assert.True(CBUSet.AutoSelect);
            sets.SelectedValue = 1;
            Application.DoEvents();
            Assert.Equal(1, Global.StartupSetID);
            Assert.False(CBUSet.AutoSelect);
            // Stores AutoSelect on the current set's row as well as in memory. Splitting at '.'
            // lets a scalar read back as "1.0" still compare as "1".
            Call(f, "ApplyAutoSelect", true);
            Assert.True(CBUSet.AutoSelect);
            Assert.Equal("1", new DBModule().get_Scalar("SELECT [AutoSelect] FROM [SetNames] WHERE [ID] = 1").Split('.')[0]);
            Global.bCBClosing = true;
            f.Close();
        }
    }

    [Fact]
    public void Restart_OpensTheSetLastUsed()
    {
        Registered();
        using (frmRbclient f = Open())
        {
            Choose(f, 2);
            Global.bCBClosing = true;
            f.Close();
        }
        // Clearing the static makes the second start take its set from what the first run stored,
        // here Photos.
        Global.StartupSetID = 0;
        Global.bCBClosing = false;
        using (frmRbclient f = Open())
        {
            Assert.Equal("Photos", Get<ComboBox>(f, "cmbbackupset").Text);
            Assert.True(CBUSet.AutoSelect);
            Global.bCBClosing = true;
            f.Close();
        }
    }

    [Fact]
    public void DeleteSet_ShowsTheNextSetWithItsOwnSelection()
    {
        Registered();
        using (frmRbclient f = Open())
        {
            ShowFolder(f).Selected = true;
            Set(f, "mFocus", 2);
            Call(f, "ToolStripbtnIncludeSelectedItems_Click", f, EventArgs.Empty);
            ComboBox sets = Choose(f, 2);
            // Photos has no rows, so a.txt, included in Documents just before, shows 0 there.
            Assert.Equal(0, CBUSet.CurrentStatus(win, "a.txt", ".txt", 1));
            Global.OldBackupSetName = "Photos";
            // The delete dialog is never shown; its OK handler removes the set named in
            // OldBackupSetName.
            Call(new frmDeleteBackupSet(), "btnOK_Click", null, EventArgs.Empty);
            Application.DoEvents();
            Assert.Equal("Documents", sets.Text);
            // After falling back to Documents, the form reloads that set's own include for a.txt.
            Assert.Equal(2, CBUSet.CurrentStatus(win, "a.txt", ".txt", 1));
            Global.bCBClosing = true;
            f.Close();
        }
    }

    /// <summary>New Backup Set as the toolbar opens it; onShown runs once it shows (and closes it).</summary>
    static void NewSet(frmRbclient f, Action<frmNewBackupset> onShown)
    {
        // Polls every 100 ms for a visible New Backup Set window. The timer stops before onShown,
        // so it runs once per call.
        Timer t = new Timer { Interval = 100 };
        t.Tick += (s, e) =>
        {
            frmNewBackupset d = Application.OpenForms.OfType<frmNewBackupset>().FirstOrDefault(x => x.Visible);
            if (d != null) { t.Stop(); onShown(d); }
        };
        t.Start();
        Call(f, "ToolStripbtnNewSet_Click", f, EventArgs.Empty);
        Application.DoEvents();
    }

    [Fact]
    public void NewSet_OfEachType_OpensInItsView_KeysReachTheWindowAfterward()
    {
        Registered();
        using (frmRbclient f = Open())
        {
            TreeView tree = Get<TreeView>(f, "folderView1");
            tree.Focus();
            NewSet(f, d => d.Close());
            // Cancelling the dialog leaves the keyboard focus on the control that had it.
            Assert.True(tree.Focused);
            string[] names = { "VMware", "Hyper-V", "Full Image Backup" };
            for (int type = 1; type <= 3; type++)
            {
                // cmbType indexes 1 to 3 choose the set type. For example, type 2 must yield a set
                // named "Hyper-V" with BACKUPSET_TYPE 2 and dTree shown.
                NewSet(f, d => { d.cmbType.SelectedIndex = type; ((Button)d.AcceptButton).PerformClick(); });
                Assert.Equal(names[type - 1], Get<ComboBox>(f, "cmbbackupset").Text);
                Assert.Equal(type, Global.BACKUPSET_TYPE);
                Assert.True(Get<TreeView>(f, "dTree").Visible);
            }
            Global.bCBClosing = true;
            f.Close();
        }
    }

    [Fact]
    public void CaptionStatusAndLocks_FollowPreferences()
    {
        // flag 2 locks the file selection (include, exclude, clear), flag 9 Run Now
        Registered("010000001");
        using (frmRbclient f = Open())
        {
            // The header shows the login decrypted from the seeded row.
            Assert.Contains("alice", Get<Label>(f, "lblHeader").Text);
            Assert.Equal("Ready", Get<ToolStripStatusLabel>(f, "tlstrpStatusMessage").Text);
            // Flag 2 disables include while Schedule stays enabled, as the next asserts check.
            Assert.False(Get<ToolStripButton>(f, "ToolStripbtnInclude").Enabled);
            Assert.False(Get<ToolStripMenuItem>(f, "mnuRunNow").Enabled);
            Assert.True(Get<ToolStripMenuItem>(f, "mnuSchedule").Enabled);
            Assert.True(Get<ToolStripMenuItem>(f, "mnuChangeKey").Available);   // Print Disaster Recovery Info
            Global.bCBClosing = true;
            f.Close();
        }
    }

    [Fact]
    public void FastPickSchedule_IncludingAFolderAsksItsModificationDate()
    {
        Registered();
        DateTime when = new DateTime(2021, 3, 4, 5, 6, 7);
        // The date dialog gets the fixed date, and its OK is posted with BeginInvoke so it runs
        // from the dialog's own loop after answer returns. Every other dialog is answered No
        // through DialogResult, which closes a modal form.
        Action<Form> answer = d => { if (d is frmModDate m) { m.dtpDate.Value = when; m.BeginInvoke((Action)(() => Call(m, "btnOK_Click", m, EventArgs.Empty))); } else d.DialogResult = DialogResult.No; };
        using (frmRbclient f = Open())
        {
            // the schedule dialog saves Fast Pick: its first Apply adds the set's row, the next writes the file selection
            Environment.SetEnvironmentVariable("TASKSCHEDULER_FOLDER", Path.Combine(dir, "Tasks"));
            // The schedule dialog works on the set named by SchedulestartupsetID, here the current
            // one.
            Global.SchedulestartupsetID = Global.StartupSetID;
            for (int i = 0; i < 2; i++)
                using (frmBackupSchedule s = new frmBackupSchedule())
                {
                    s.Show();
                    // Index 2 of the file selection combo is the Fast Pick choice that the comment
                    // above describes.
                    Answering(() => Get<ComboBox>(s, "cmbFileSelection").SelectedIndex = 2, answer);
                    // Apply is given a pending change to save.
                    Global.IsDirty = true;
                    Answering(() => Call(s, "btnApply_Click", null, EventArgs.Empty), answer);
                }
            Environment.SetEnvironmentVariable("TASKSCHEDULER_FOLDER", null);
            ShowFolder(f);
            Get<LogicNP.FileViewControl.FileView>(f, "filevw").GetItemFromName("sub").Selected = true;
            Set(f, "mFocus", 2);
            Answering(() => Call(f, "ToolStripbtnIncludeSelectedItems_Click", f, EventArgs.Empty), answer);   // No: the date is given by hand
            // The date typed into the dialog ends up as the last write time of b.txt, the file
            // inside the included folder.
            Assert.Equal(when, File.GetLastWriteTime(Path.Combine(data, "sub", "b.txt")));
            Global.bCBClosing = true;
            f.Close();
        }
    }

    /// <summary>Runs act; each modal dialog it shows goes to answer, once.</summary>
    static void Answering(Action act, Action<Form> answer)
    {
        // seen keeps a dialog that stays open across several ticks from being answered twice.
        // ToList takes a snapshot because answer may close forms while OpenForms is being walked.
        var seen = new System.Collections.Generic.List<Form>();
        Timer t = new Timer { Interval = 200 };
        t.Tick += (s, e) => { foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible && !seen.Contains(x)).ToList()) { seen.Add(d); answer(d); } };
        t.Start();
        // The timer stops even when act throws, so it cannot answer dialogs of a later step.
        try { act(); } finally { t.Stop(); }
    }

    [Fact]
    public void RunArgument_WritesTheRunNowRequestWithoutAWindow()
    {
        Registered();
        // rbClient.exe as the scheduled task starts it, with Settings of its own (a registry store in the temp folder)
        string store = Path.Combine(dir, "reg", "LocalMachine", "software", "quantum tech, inc.", "remote backup", "settings");
        Directory.CreateDirectory(store);
        // ClientDB and DBType point the child process at this test's catalog.
        File.WriteAllText(Path.Combine(store, "values.xml"), "<values><value name=\"ClientDB\" type=\"string\">" + dir + "/</value><value name=\"DBType\" type=\"string\">0</value></values>");
        // The assembly's CodeBase URI is turned into a file path for mono, followed by the
        // arguments "run Photos".
        var psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + new Uri(typeof(frmRbclient).Assembly.CodeBase).LocalPath + "\" run Photos") { UseShellExecute = false };
        psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "reg");
        using (var p = System.Diagnostics.Process.Start(psi))
        {
            Assert.True(p.WaitForExit(60000));
            // Waits up to 60 s. On a non-zero exit code, the client's log, if one exists, becomes
            // the failure message.
            Assert.True(p.ExitCode == 0, File.Exists(Path.Combine(dir, "rClient.log")) ? File.ReadAllText(Path.Combine(dir, "rClient.log")) : "no log");
        }
        INIFile ini = new INIFile(Path.Combine(dir, "NGBackuprun.ini"));
        // The run request names the set by ID: Photos is 2, with BTYPE "N".
        Assert.Equal("2", ini.IniReadValue("NGRunBackup", "SetID", ""));
        Assert.Equal("N", ini.IniReadValue("NGRunBackup", "BTYPE", ""));
    }

    [Fact]
    public void DBModule_NewCatalogHasTheFirstPreferencesRow()
    {
        Assert.True(DBModule.CheckTableExists("BackupSet"));
        Assert.False(DBModule.CheckTableExists("NoSuchTable"));
        DBModule.LoadPreferences();
        Assert.Equal("DEMO", rClient.Preferences.EncryptPW);
        Assert.Equal("", rClient.Preferences.ServerURL);
        // what an install gives: the engine's method and temp folder, its TempDB templates beside the catalog
        Assert.Equal((5, Path.Combine(dir, "Temp")), (rClient.Preferences.EncryptMethod, rClient.Preferences.TempPath));
        Assert.True(File.Exists(Path.Combine(dir, "TempDB", "tempDB.mdb")) && File.Exists(Path.Combine(dir, "TempDB", "DBTemp.mdb")));
    }

    [Fact]
    public void DBModule_AddFieldsAddsAMissingColumnOnce()
    {
        Assert.False(DBModule.CheckColumnExists("SetNames", "Comment"));
        // Takes two type spellings of the column and returns true only when it adds it. The second
        // call finds the column and returns false.
        Assert.True(DBModule.AddFields("SetNames", "Comment", "Text(255)", "Varchar(255)"));
        Assert.True(DBModule.CheckColumnExists("SetNames", "Comment"));
        Assert.False(DBModule.AddFields("SetNames", "Comment", "Text(255)", "Varchar(255)"));
    }

    [Fact]
    public void DBModule_LoadPreferencesDecryptsTheStoredLogin()
    {
        Registered();
        DBModule.LoadPreferences();
        Assert.Equal("127.0.0.1", rClient.Preferences.ServerURL);
        Assert.Equal("alice", rClient.Preferences.FTPLogin);
    }

    // a catalog's S3 and web-storage keys, each moved to the current scheme in its own columns
    [Fact]
    public void UpdateDotNetEncryption_KeepsWebStorageKeysInTheirColumns()
    {
        Registered();
        // The keys are written in plain text, and ENC_CHECK 1 makes UpdateDotNetEncryption convert
        // them.
        new DBModule().update_Data("UPDATE [Preferences] SET [S3_AccessKey] = 's3key', [WS_AccessKey] = 'wskey', [WS_SecretKey] = 'wssecret'");
        rClient.Preferences.ENC_CHECK = 1;
        using (frmRbclient f = new frmRbclient())
            Call(f, "UpdateDotNetEncryption");
        DataRow row = new DBModule().get_Data("SELECT [S3_AccessKey], [WS_AccessKey], [WS_SecretKey] FROM [Preferences]").Rows[0];
        // Each column is compared with the encryption of its own value, so keys swapped between
        // columns would fail.
        Assert.Equal(new[] { "s3key", "wskey", "wssecret" }.Select(Crypto.StringEncrypt_DotNet), row.ItemArray.Select(Convert.ToString));
    }

    [Fact]
    public void DBModule_SaveSetUpdatesAndDeletesRows()
    {
        Registered();
        // Puts a.txt into lstCBUSetItem with status 2, which SaveSet writes as one row of set 1.
        CBUSet.BUItemLoad(0, data, "a.txt", ".txt", 1, 2);
        DBModule.SaveSet(1, 0, false);
        DataTable rows = new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [SetNameID] = 1");
        Assert.Single(rows.Rows);
        // Setting the status to 0 makes the next save delete that row, and the save leaves IsDirty
        // false.
        Global.lstCBUSetItem[0].Status = 0;
        DBModule.SaveSet(1, 0, false);
        Assert.Empty(new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [SetNameID] = 1").Rows);
        Assert.False(Global.IsDirty);
    }

    [Fact]
    public void Registration_NotOpenedWhenTheDemoRecordHasAServer()
    {
        // Only ServerURL is set, so EncryptPW stays "DEMO". Unlike the first test, the check
        // returns false and registration stays closed.
        DBModule.CheckTableExists("Preferences");
        new DBModule().update_Data("UPDATE [Preferences] SET [ServerURL] = '" + Crypto.StringEncrypt_DotNet("127.0.0.1") + "'");
        using (frmRbclient f = new frmRbclient())
        {
            Assert.False((bool)Call(f, "CheckAndEncryptNewDatabase", false, false));
            Assert.False(frmRegistration.WM_Registration);
        }
    }
}
