/*
 * Opens the client's main window over a fresh catalog and invokes its private menu handlers by
 * reflection, then checks the files, registry values and programs each one leaves behind. The
 * constructor writes encrypted server, login and key preferences plus one set, shows the window
 * and pumps messages so it finishes loading. A timer answers message boxes by setting their
 * DialogResult. Programs the handlers start are small shell scripts in the catalog folder; each
 * writes its arguments to a file that the test waits for. ClientSettings is built over the folder
 * and disposed with the fixture.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using rClient;
using Xunit;

// The Run, Restore, Delete and log menus of rbClient's main window, over a catalog in a temp folder.
[Collection("rbClient")]
public class MenuTests : IDisposable
{
    const string Settings = ClientSettings.Key;
    readonly string dir = Path.Combine(Path.GetTempPath(), "rbm-" + Guid.NewGuid().ToString("N"));
    readonly ClientSettings settings;
    readonly frmRbclient f;

    public MenuTests()
    {
        Directory.CreateDirectory(dir);
        // Built over the catalog folder with the value names these tests read or change; disposed
        // in Dispose.
        settings = new ClientSettings(dir + "/", "LogFolder", "SwitchRestore", "SwitchDelete", "C2DPath");
        Global.ClientDB = dir + "/";
        Global.intDBType = 0;
        Global.lstCBUSetItem.Clear();
        Global.objdtPreferences = null;
        Global.bCBClosing = false;
        DBModule.CheckTableExists("Preferences");
        DBModule db = new DBModule();
        // Stored encrypted, as the window reads them: a server, the login alice and a key.
        db.update_Data("UPDATE [Preferences] SET [ServerURL] = '" + Crypto.StringEncrypt_DotNet("127.0.0.1") + "', [FTPLogin] = '" + Crypto.StringEncrypt_DotNet("alice") +
            "', [EncryptPW] = '" + Crypto.StringEncrypt_DotNet("key12345") + "'");
        // The only set, so it gets ID 1, the SetID the run request must carry.
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Documents', 0, 0)");
        f = new frmRbclient();
        f.Show();
        // Pumps queued messages so the window's load work finishes before a test clicks anything.
        for (int i = 0; i < 10; i++) Application.DoEvents();
    }

    public void Dispose()
    {
        Global.bCBClosing = true;
        f.Close();
        f.Dispose();
        settings.Dispose();
        try { Directory.Delete(dir, true); } catch { }
    }

    /// <summary>Clicks a menu handler; the message boxes it shows are answered with 'answer'.</summary>
    void Click(string handler, DialogResult answer = DialogResult.OK)
    {
        Timer t = new Timer { Interval = 200 };
        // Setting DialogResult on a modal form closes it and makes ShowDialog return that result;
        // each tick answers every open box, so every box a handler shows gets the same answer.
        t.Tick += (s, e) => { foreach (Form m in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList()) m.DialogResult = answer; };
        t.Start();
        // Handlers are private; the sender passed is the window itself.
        try { f.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty }); }
        finally { t.Stop(); }
    }

    /// <summary>
    /// Empty when the file, section or key is missing, so "" means that field of the request was
    /// never written.
    /// </summary>
    string Request(string key) => new INIFile(Path.Combine(dir, "NGBackuprun.ini")).IniReadValue("NGRunBackup", key, "");

    /// <summary>A program in the catalog folder that writes the arguments it was started with.</summary>
    string FakeExe(string name)
    {
        string exe = Path.Combine(dir, name), args = exe + ".args";
        // The script writes its arguments to name + ".args", so that file appears only once the
        // handler has started the program.
        File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" > '" + args + "'\n");
        // The script needs the execute bit before it can be started.
        Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
        return args;
    }

    static string Wait(string file)
    {
        // Up to 100 polls of 50 ms, five seconds in all; the extra 100 ms lets the script finish
        // writing. If the file never appears, ReadAllText throws.
        for (int i = 0; i < 100 && !File.Exists(file); i++) System.Threading.Thread.Sleep(50);
        System.Threading.Thread.Sleep(100);
        return File.ReadAllText(file).Trim();
    }

    [Fact]
    public void RunNowAndResumeLast_WriteTheRunRequest()
    {
        Click("mnuRunNow_Click");
        // The request names set 1, Documents, BTYPE N and no copy to disk.
        Assert.Equal(new[] { "1", "Documents", "N", "False" }, new[] { "SetID", "SetName", "BTYPE", "C2D" }.Select(Request));
        Click("mnuResumeLast_Click");
        // Resume last writes the same request with BTYPE R.
        Assert.Equal("R", Request("BTYPE"));
    }

    [Fact]
    public void CopyToDisk_ConfirmedPathIsSavedAndTheRequestAsksForIt()
    {
        string target = Path.Combine(dir, "disk");
        Global.C2DPath = target;
        // Yes confirms the saved C2DPath.
        Click("mnuLocal_Click", DialogResult.Yes);
        Assert.Equal(target, new INIFile(Path.Combine(dir, "C2D.ini")).IniReadValue("C2DPATH", "CopyToDiskPath", ""));
        Assert.Equal("True", Request("C2D"));
        Assert.Equal("N", Request("BTYPE"));
    }

    [Fact]
    public void CopyToDisk_SavedPathRejectedThenFolderDialogCancelled_RequestsNothing()
    {
        Global.C2DPath = Path.Combine(dir, "disk");
        // No to the saved path, then Cancel in the folder dialog
        Timer t = new Timer { Interval = 200 };
        t.Tick += (s, e) =>
        {
            foreach (Form m in Application.OpenForms.Cast<Form>().ToList())
                if (m.GetType().Name == "MessageBoxForm") m.DialogResult = DialogResult.No;
                else if (m.GetType().Name == "DialogForm") m.DialogResult = DialogResult.Cancel;
        };
        t.Start();
        try { f.GetType().GetMethod("mnuLocal_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty }); }
        finally { t.Stop(); }
        Assert.False(File.Exists(Path.Combine(dir, "C2D.ini")));
        Assert.Equal("", Request("C2D"));
    }

    [Fact]
    public void CancelLast_RemovesTheSetsTempFilesAndUnfinishedCatalogRows()
    {
        Directory.CreateDirectory(Path.Combine(dir, "TempDB"));
        File.WriteAllText(Path.Combine(dir, "TempDB", "1_files.mdb"), "");
        File.WriteAllText(Path.Combine(dir, "TempDB", "2_files.mdb"), "");
        File.WriteAllText(Path.Combine(dir, "Session.ini"), "");
        DBModule db = new DBModule();
        db.update_Data("INSERT INTO [Catalog]([SetNameID], [File], [Status]) VALUES (1, 'a.txt', 0)");
        db.update_Data("INSERT INTO [Catalog]([SetNameID], [File], [Status]) VALUES (1, 'b.txt', 1)");
        Click("mnuCancelLast_Click");
        Assert.False(File.Exists(Path.Combine(dir, "TempDB", "1_files.mdb")));
        // Only set 1's temp file goes; 2_files.mdb belongs to another set and stays.
        Assert.True(File.Exists(Path.Combine(dir, "TempDB", "2_files.mdb")));
        Assert.False(File.Exists(Path.Combine(dir, "Session.ini")));
        // The unfinished row (Status 0) is removed and the finished one kept.
        Assert.Equal("b.txt", Convert.ToString(db.get_Data("SELECT [File] FROM [Catalog] WHERE [SetNameID] = 1").Rows.Cast<System.Data.DataRow>().Single()[0]));
    }

    [Fact]
    public void SelectiveRestore_SwitchRestore2_StartsPrineRelSelective()
    {
        // SwitchRestore 2 routes the restore menu to PrineRel.exe with the argument SR.
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings)) k.SetValue("SwitchRestore", "2");
        string args = FakeExe("PrineRel.exe");
        Click("mnuSelectiveRestore_Click");
        Assert.Equal("SR", Wait(args));
        // The handler also writes a token to BackupSetUp.ini.
        Assert.NotEqual("", new INIFile(Path.Combine(dir, "BackupSetUp.ini")).IniReadValue("NGClient", "Token", ""));
    }

    [Fact]
    public void DeleteFromServer_StartsRBDeleteInDeleteMode()
    {
        string args = FakeExe("RBDelete.exe");
        Click("mnuDelete_Click");
        Wait(args);
        // The handler records delete mode in SwitchDelete.
        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Settings)) Assert.Equal("True", k.GetValue("SwitchDelete"));
    }

    [Fact]
    public void ClearSessionLog_DeletesTheSessionLogs()
    {
        Directory.CreateDirectory(Global.LOGFolder);
        string log = Path.Combine(Global.LOGFolder, "SessionLog1.txt");
        File.WriteAllText(log, "x");
        Click("mnuClearSLog_Click");
        Assert.False(File.Exists(log));
    }

    /// <summary>Closes the first form of that type once it shows (after 'act' on it); true when one showed.</summary>
    static bool Dismiss(string type, Action run, Action<Form> act = null)
    {
        bool seen = false;
        Timer t = new Timer { Interval = 100 };
        t.Tick += (s, e) =>
        {
            // Matched by type name, since these form types are not referenced here.
            Form d = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == type);
            if (d == null) return;
            // Stopping on the first match makes act or Close run once.
            t.Stop();
            seen = true;
            if (act != null) act(d); else d.Close();
        };
        t.Start();
        // run blocks in the modal form until the timer closes it; finally stops the timer even if
        // no form ever showed.
        try { run(); } finally { t.Stop(); }
        return seen;
    }

    [Fact]
    public void RestartAfterRegistration_StartsTheClientOfTheClientFolder()
    {
        string args = FakeExe("rbClient.exe");
        // Start_RBClient(false) runs the client executable from the client folder with no
        // arguments, hence the empty argument file.
        f.GetType().GetMethod("Start_RBClient", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { false });
        Assert.Equal("", Wait(args));
    }

    [Fact]
    public void Restore_SwitchRestore0_StartsRBRestore_1_OpensCalbeZoInProcess()
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings)) k.SetValue("SwitchRestore", "0");
        string args = FakeExe("RBRestore.exe");
        Click("mnuSelectiveRestore_Click");
        // SwitchRestore 0 starts RBRestore.exe without arguments; 1 opens the restore form in this
        // process instead.
        Assert.Equal("", Wait(args));
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings)) k.SetValue("SwitchRestore", "1");
        Click("mnuSelectiveRestore_Click");
        // Single fails if the in-process form did not open or opened twice.
        Application.OpenForms.Cast<Form>().Single(x => x.GetType().FullName == "CalbeZo.calbeZo").Close();
    }

    [Fact]
    public void DeleteFromServer_OverrideDeleteExe_OpensRbDeleteControlInProcess()
    {
        // OverrideDeleteExe in BackupSetUp.ini swaps the external delete program for an in-process
        // form.
        new INIFile(Path.Combine(dir, "BackupSetUp.ini")).IniWriteValue("NGClient", "OverrideDeleteExe", "true");
        Click("mnuDelete_Click");
        Application.OpenForms.Cast<Form>().Single(x => x.GetType().FullName == "RBDeleteControl.rbDeleteControl").Close();
    }

    [Fact]
    public void ConvertDB_NoSqlInstance_ShowsTheMessage_OneListed_StartsRBDBConvertAndCloses()
    {
        const string names = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
        string args = FakeExe("RBDBConvert.exe");
        object had;
        // The current value is kept in had and restored in finally, deleting it again if it was
        // absent.
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(names)) { had = k.GetValue("MSSQLSERVER"); k.DeleteValue("MSSQLSERVER", false); }
        try
        {
            // With no MSSQLSERVER instance listed, a message form shows and the converter is not
            // started.
            Assert.True(Dismiss("frmmessageBox", () => Click("mnuConvertDB_Click")));
            Assert.False(File.Exists(args));
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(names)) k.SetValue("MSSQLSERVER", "MSSQL15.MSSQLSERVER");
            // once the converter is started the handler ends every other process named rbclient: not while another run has one
            if (Process.GetProcessesByName("rbclient").Length > 0) return;
            Click("mnuConvertDB_Click");
            Assert.Equal("", Wait(args));
            // After starting the converter the handler hides the main window.
            Assert.False(f.Visible);
        }
        finally
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(names)) if (had == null) k.DeleteValue("MSSQLSERVER", false); else k.SetValue("MSSQLSERVER", had);
        }
    }

    [Fact]
    public void SendDiagnostics_LogonFormOk_StartsSendDiagnostics()
    {
        string args = FakeExe("SendDiagnostics.exe");
        // Clicking AcceptButton accepts the logon form, which lets the handler start the program.
        Assert.True(Dismiss("frmSendDiagLogon", () => Click("mnuSendDiagnostics_Click"), d => ((Button)d.AcceptButton).PerformClick()));
        Assert.Equal("", Wait(args));
    }

    [Fact]
    public void Synchronize_StartsManualSyncOfTheMSyncFolderWithItsMode()
    {
        Directory.CreateDirectory(Path.Combine(dir, "MSync"));
        string exe = Path.Combine(dir, "MSync", "RBManualSync.exe");
        // The same script as FakeExe, placed in the MSync subfolder.
        File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" > '" + exe + ".args'\n");
        Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
        Click("mnuRunSynch1_Click");
        // The first sync menu passes its mode, 1.
        Assert.Equal("1", Wait(exe + ".args"));
    }

    [Fact]
    public void LogMenus_OpenTheLatestRestoreLogInNotepad()
    {
        Global.LOGFolder = Path.Combine(dir, "Logs") + "/"; // Mono's start of a program reads a backslash in its arguments as an escape
        Directory.CreateDirectory(Global.LOGFolder);
        File.WriteAllText(Path.Combine(Global.LOGFolder, "RestoreLog.log_1"), "r");
        // With one restore log present, the handler opens that file's full path.
        Assert.Equal(Global.LOGFolder + "RestoreLog.log_1", StandInNotepad.Opened(() => Click("mnuRestoreLog_Click")));
    }

    [Fact]
    public void BackupLogMenu_ShowsALogFoundAfterThreeSessionsWithout()
    {
        Global.LOGFolder = Path.Combine(dir, "Logs") + "/";
        Directory.CreateDirectory(Global.LOGFolder);
        // four sessions of the set, the oldest the only one that left its log
        foreach (string day in new[] { "01", "05", "09", "13" })
            new DBModule().update_Data("INSERT INTO [BackupAudit]([SetNameID], [Extension], [DateStamp]) VALUES (1, '_B', '2026-01-" + day + " 10:00:00')");
        // Only the oldest session's log exists on disk.
        File.WriteAllText(Path.Combine(Global.LOGFolder, "20260101_B1.log"), "x");
        // LoadBackupLogMenus(1) builds the menu for set 1 from its audit rows and the log files
        // present.
        f.GetType().GetMethod("LoadBackupLogMenus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { 1L });
        ToolStripMenuItem logs = (ToolStripMenuItem)f.GetType().GetField("mnuBackupLogs", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(f);
        Assert.True(logs.Enabled);
        // The first item shows that session's timestamp in the current culture's format and
        // carries the log's file name in Tag.
        Assert.Equal(new DateTime(2026, 1, 1, 10, 0, 0).ToString(), logs.DropDownItems[0].Text);
        Assert.Equal("20260101_B1.log", logs.DropDownItems[0].Tag);
        Assert.Equal("More Logs ...", logs.DropDownItems[3].Text);
    }

    [Fact]
    public void CreateEscrow_WritesTheRecoveryTextAndItsEncryptedEscrowFile()
    {
        // Settings KeyEscrow (the engine's flag too) is True unless set otherwise
        Assert.True((bool)f.GetType().GetMethod("CreateEscrow", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { "key12345", 0 }));
        // Recover.clr holds the key as plain text, while escrow.dat must be non-empty and must not
        // contain it.
        Assert.Contains("Encryption Key (ASCII):  key12345", File.ReadAllText(Path.Combine(dir, "Recover.clr")));
        string escrow = File.ReadAllText(Path.Combine(dir, "escrow.dat"));
        Assert.NotEqual("", escrow);
        Assert.DoesNotContain("key12345", escrow);
    }

    [Fact]
    public void ThreatAnalysis_ReadsEveryOpenErrorOfTheSets()
    {
        // the rows Zalrovel's add_ErrorHandling writes; two of one set repeat its SetNames row in the query's join
        foreach (string code in new[] { "E1", "E2" })
            new DBModule().update_Data("INSERT INTO [ErrorHandling]([SetNameID], [DateStamp], [ErrorMsg], [ErrorCode], [Status]) VALUES (1, '2026-01-02 03:04:05', 'Virus found', '" + code + "', 1)");
        // get_ErrorHandling_Info refills the static list from the open errors.
        f.get_ErrorHandling_Info();
        // Sorted, because the order the query returns rows in is not fixed.
        Assert.Equal(new[] { "E1", "E2" }, frmRbclient.lstErrorHandling_Info.Select(i => i.ErrorCode + "").OrderBy(c => c).ToArray());
        // Name comes from the set joined through SetNameID.
        Assert.Equal("Documents", frmRbclient.lstErrorHandling_Info[0].Name);
    }

    [Fact]
    public void About_ShowsTheVersionLabelAndTheRegisteredAccount()
    {
        frmAbout a = new frmAbout();
        // The label shows the build's version string exactly.
        Assert.Equal(build.clVersions.strCurrentVersion, a.lblVersion.Text);
        // The account line shows the decrypted login written in the constructor.
        Assert.Contains("Username: alice", a.lblDetails.Text);
    }
}
