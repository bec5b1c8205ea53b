/*
 * Drives the client's dialogs by calling their private button handlers through reflection, against
 * a fresh catalog in a unique temp folder. It then checks what they write to the catalog, the
 * registry and the shared Global and Preferences state. The constructor saves the Settings
 * registry values the tests touch, points ClientDB at the folder, resets Global statics and adds
 * one set named Documents. Dispose restores those values, deleting any that were absent, and
 * removes the folder. A UI timer closes and counts every message box the handlers raise, so tests
 * assert on the count instead of blocking. Modal shows a form with ShowDialog and fires its
 * handler from a timer once the form is visible.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BackupServer;
using Microsoft.Win32;
using rClient;
using Xunit;

// The dialogs rbClient's menus open, driven through their own handlers as the main window opens them, over a
// catalog in a temp folder (the Settings ClientDB points there).
[Collection("rbClient")]
public class DialogTests : IDisposable
{
    /// <summary>
    /// The client's Settings key under HKEY_LOCAL_MACHINE; the code under test reads ClientDB from
    /// it.
    /// </summary>
    const string Settings = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings";
    /// <summary>
    /// Every value saved before a test and put back after, since handlers write several of them
    /// (the key pair, LogFolder) and the constructor writes ClientDB.
    /// </summary>
    static readonly string[] Names = { "ClientDB", "LogFolder", "LocalTransferPath", "NP_UKey", "NP_HKey", "C2DPath", "Culture" };
    /// <summary>
    /// A GUID gives each instance its own catalog; the trailing slash is needed because paths are
    /// built by appending names, as dir + "mirror" does.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "rbd-" + Guid.NewGuid().ToString("N")) + "/";
    readonly object[] saved;
    /// <summary>
    /// A Windows Forms timer ticks on the UI thread while a modal dialog or message box pumps
    /// messages, so it can close boxes shown during a handler call.
    /// </summary>
    readonly Timer dismiss = new Timer { Interval = 100 };
    int messages;

    public DialogTests()
    {
        Directory.CreateDirectory(dir);
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
        {
            // A null entry means the value was absent; Dispose then deletes it instead of writing
            // null.
            saved = Names.Select(n => k.GetValue(n)).ToArray();
            k.SetValue("ClientDB", dir);
        }
        // Global fields are static and outlive a test, so each is reset here; the shared
        // collection makes these tests run one at a time.
        Global.ClientDB = dir;
        Global.intDBType = 0;
        Global.lstCBUSetItem.Clear();
        Global.IsDirty = false;
        frmRegistration.WM_Registration = false;
        DBModule.CheckTableExists("Preferences"); // the new catalog
        new DBModule().update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Documents', 0, 0)");
        // The set just inserted becomes the startup set that the set dialogs rename and delete.
        Global.StartupSetID = DBModule.StartupSet(0);
        Global.StartupSetName = "Documents";
        // a message box the handlers show is answered (OK) and counted
        dismiss.Tick += (s, e) =>
        {
            // ToList copies the open forms first, because closing one changes
            // Application.OpenForms during enumeration; forms deriving from rbDialog are skipped
            // even if their type name matches.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox") && !(f is rbDialog)).ToList()) { messages++; f.Close(); }
        };
        dismiss.Start();
    }

    public void Dispose()
    {
        dismiss.Stop();
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
            for (int i = 0; i < Names.Length; i++)
                if (saved[i] == null) k.DeleteValue(Names[i], false); else k.SetValue(Names[i], saved[i]);
        // A failed delete, such as a file still held open, is ignored so it cannot fail the test.
        try { Directory.Delete(dir, true); } catch { }
    }

    /// <summary>
    /// Handlers are private, so the lookup uses NonPublic; if no type in the chain has the handler,
    /// t becomes null and the lookup throws. The sender passed is null.
    /// </summary>
    static void Click(Form f, string handler = "btnOK_Click")
    {
        Type t = f.GetType();
        while (t.GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic) == null) t = t.BaseType; // a dialog's own or its base's
        t.GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { null, EventArgs.Empty });
    }

    /// <summary>ShowDialog as the main window opens the form; once it shows, the handler runs (and closes it).</summary>
    static void Modal(Form f, string handler = "btnOK_Click")
    {
        // Stopping the timer before the click makes the handler run once; ShowDialog returns only
        // if that handler closes the form.
        Timer t = new Timer { Interval = 50 };
        t.Tick += (s, e) => { if (f.Visible) { t.Stop(); Click(f, handler); } };
        t.Start();
        f.ShowDialog();
    }

    static DataTable Rows(string sql) => new DBModule().get_Data(sql);

    /// <summary>The backup server stand-in with the README's account (alice, secret, group1), started on a free port.</summary>
    FtpServer Server()
    {
        string storage = Path.Combine(dir, "server");
        Directory.CreateDirectory(storage);
        // One active account; the wrong-password and wrong-group attempts below are refused
        // against it.
        File.WriteAllText(Path.Combine(storage, "accounts.ini"), "[alice]\nPassword=secret\nAccount=group1\nStatus=Active\n");
        // Port 0 lets the server take a free port, read back through server.Port.
        FtpServer server = new FtpServer(storage, 0);
        server.Start();
        return server;
    }

    [Fact]
    public void EncryptionKey_StoresTheRegistrationOnlyAfterTheServerTakesTheLogin()
    {
        FtpServer server = Server();
        try
        {
            frmRegistration.BACKUP_SERVER_URL = "127.0.0.1:" + server.Port;
            frmRegistration.USERNAME = "alice";
            frmRegistration.PASSWORD = "wrong";
            frmRegistration.AUTHENTICATION = "";
            // A fresh form for each attempt, with both private key boxes set to the same text so
            // the confirmation matches.
            Func<frmEncryptionKey> form = () =>
            {
                frmEncryptionKey k = new frmEncryptionKey();
                foreach (string name in new[] { "txtEncryptionKey", "txtConfirmKey" })
                    ((TextBox)typeof(frmEncryptionKey).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(k)).Text = "k3y";
                return k;
            };
            frmEncryptionKey f = form();
            Modal(f);
            // The refused login raises exactly one message box.
            Assert.Equal(1, messages);
            Assert.Equal(DialogResult.Retry, f.DialogResult); // back to the registration form
            DBModule.LoadPreferences();
            Assert.Equal("DEMO", rClient.Preferences.EncryptPW); // the gate stays closed

            // The second attempt uses the right password, so the registration is stored.
            frmRegistration.PASSWORD = "secret";
            Modal(form());
            DBModule.LoadPreferences();
            // the new catalog's method (AES-128, 16 characters): the key padded as Preferences pads it
            string key = "k3y" + new string((char)219, 13);
            Assert.Equal(key, rClient.Preferences.EncryptPW);
            Assert.Equal(("127.0.0.1", "alice", "secret", server.Port.ToString()), (rClient.Preferences.ServerURL, rClient.Preferences.FTPLogin, rClient.Preferences.FTPPassword, rClient.Preferences.FTPPort));
            Assert.NotEqual("alice", Rows("SELECT [FTPLogin] FROM [Preferences]").Rows[0][0]); // stored encrypted
            // the engine's key pair in the Settings key, as Zalrovel decrypts it
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Settings))
                Assert.Equal((key, RBCommon.RKey.String2Hex(key)), (new DESBytes.clsDESBytes().DecryptBYTES((string)k.GetValue("NP_UKey")), new DESBytes.clsDESBytes().DecryptBYTES((string)k.GetValue("NP_HKey"))));
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void RegistrationGate_SendsTheAccountGroup_AnotherIsRefused_PreferencesShowIt()
    {
        FtpServer server = Server();
        frmRbclient main = new frmRbclient();
        // Invokes the private CheckAndEncryptNewDatabase with both flags false, which opens the
        // registration form and then the key form.
        Action gate = () => typeof(frmRbclient).GetMethod("CheckAndEncryptNewDatabase", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { false, false });
        // the registration form and then the key form, as the gate opens them: their boxes typed, then Register and OK
        Func<Form, string, TextBox> box = (f, name) => (TextBox)f.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
        // Captured by the timer's lambda, so changing it before the second gate run changes what
        // is typed.
        string group = "group2";
        Timer typing = new Timer { Interval = 100 };
        typing.Tick += (s, e) =>
        {
            // Tag marks a form as typed, so each form is filled and submitted once although the
            // timer keeps ticking while it stays open.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Tag == null && (f is frmRegistration || f is frmEncryptionKey)).ToList())
            {
                f.Tag = "typed";
                var texts = f is frmRegistration ? new[] { ("txtBackupServerURL", "127.0.0.1:" + server.Port), ("txtUsername", "alice"), ("txtPassword", "secret"), ("txtConfirmPassword", "secret"), ("txtAccountGroup", group) }
                    : new[] { ("txtEncryptionKey", "k3y"), ("txtConfirmKey", "k3y") };
                foreach (var t in texts) box(f, t.Item1).Text = t.Item2;
                // BeginInvoke queues the click on the form's message loop, so the handler runs
                // after this tick returns rather than inside it.
                f.BeginInvoke((Action)(() => Click(f, f is frmRegistration ? "btnRegister_Click" : "btnOK_Click")));
            }
        };
        typing.Start();
        try
        {
            gate();
            Assert.Equal(1, messages);   // the server's 530
            // The refused registration leaves the key at DEMO.
            Assert.Equal("DEMO", rClient.Preferences.EncryptPW);
            group = "group1";
            gate();   // the client started again
            // Still one message: the second registration succeeds without one.
            Assert.Equal(1, messages);
            Assert.Equal("group1", rClient.Preferences.Authentication);
            using (frmpreferences p = new frmpreferences())
            {
                // Show raises Load, which fills the boxes from the stored preferences.
                p.Show();
                Assert.Equal("group1", box(p, "txtAccountGroup").Text);
            }
        }
        finally
        {
            typing.Stop();
            server.Stop();
            main.Dispose();
        }
    }

    [Fact]
    public void NewRenameDeleteSet_EmptyNameRefused()
    {
        frmNewBackupset n = new frmNewBackupset();
        // An empty name is refused with a message and no set is created.
        Click(n);
        Assert.Equal(1, messages);
        n.txtSetName.Text = "Work";
        Click(n);
        Assert.True(Global.bfrm_NewBackupSet);
        Assert.Equal("Work", Global.StartupSetName);
        Assert.Equal(Global.StartupSetID, Convert.ToInt32(Rows("SELECT [ID] FROM [SetNames] WHERE [Name] = 'Work'").Rows[0][0]));

        frmEditBackupset r = new frmEditBackupset();
        Assert.Equal("Work", r.txtSetName.Text);
        r.txtSetName.Text = "DOCUMENTS"; // taken: Jet compares names without case
        Click(r);
        r.txtSetName.Text = "Work 2";
        Click(r);
        // Two messages in all: the empty name and the taken name.
        Assert.Equal(2, messages);
        Assert.Equal("Work 2", Rows("SELECT [Name] FROM [SetNames] WHERE [ID] = " + Global.StartupSetID).Rows[0][0]);

        // A file row in the set, so deletion must remove the set's files as well.
        new DBModule().update_Data("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName]) VALUES (" + Global.StartupSetID + ", 'c:\\', 'a.txt')");
        Global.OldBackupSetName = "Work 2";
        Click(new frmDeleteBackupSet());
        Assert.True(Global.bfrm_DeleteBackupSet);
        Assert.Equal(0, Rows("SELECT * FROM [SetNames] WHERE [Name] = 'Work 2'").Rows.Count);
        Assert.Equal(0, Rows("SELECT * FROM [BackupSet]").Rows.Count);
        // Only Documents remains.
        Assert.Equal(1, Rows("SELECT * FROM [SetNames]").Rows.Count);
    }

    [Fact]
    public void Logon_WrongPasswordRefused_LockPasswordAccepted()
    {
        // The override password is stored encrypted, as the logon form reads it.
        new DBModule().update_Data("UPDATE [Preferences] SET [OverridePW] = '" + Crypto.StringEncrypt_DotNet("lockpw") + "'");
        frmLogon f = new frmLogon();
        f.txtPassword.Text = "guess";
        Click(f);
        // A wrong password leaves the logged-in password empty.
        Assert.Equal("", Global.mLoggedInPW);
        Assert.Equal(1, messages);
        f.txtPassword.Text = "lockpw";
        Click(f);
        Assert.Equal("lockpw", Global.mLoggedInPW);
        // Reset because mLoggedInPW is static and other tests expect nobody logged in.
        Global.mLoggedInPW = "";
    }

    [Fact]
    public void LocalMirrorCloudAndOneDrive_SavedAndReadBack()
    {
        frmLocalLocations l = new frmLocalLocations("LocalMirrorOption");
        l.chkLocalMirror.Checked = true;
        l.txtLocalPath.Text = dir + "mirror";
        Click(l);
        // OK creates the mirror folder, and a new form for the same option shows the saved path.
        Assert.True(Directory.Exists(dir + "mirror"));
        Assert.Equal(dir + "mirror", new frmLocalLocations("LocalMirrorOption").txtLocalPath.Text);

        frmBackupLocations c = new frmBackupLocations("CloudBackupOption");
        c.cmbCloud.SelectedIndex = 2; // Wasabi
        c.txtAccessKey.Text = "AK";
        c.txtSecretKey.Text = "SK";
        c.txtBucketName.Text = "bucket";
        Click(c);
        // The access key is not stored as typed.
        Assert.NotEqual("AK", Rows("SELECT [AccessKey] FROM [CloudDrive]").Rows[0][0]);
        // the engine's code for an S3-compatible account
        Assert.Equal(5, Convert.ToInt32(Rows("SELECT [CloudType] FROM [CloudDrive]").Rows[0][0]));
        // A reopened form with the same selection reads the values back decrypted.
        c = new frmBackupLocations("CloudBackupOption");
        c.cmbCloud.SelectedIndex = 2;
        Assert.Equal(("AK", "SK", "bucket"), (c.txtAccessKey.Text, c.txtSecretKey.Text, c.txtBucketName.Text));

        frmOneDrive o = new frmOneDrive("OneDriveOption");
        o.txtValues[0].Text = "client";
        Click(o);
        Assert.Equal("client", new frmOneDrive("OneDriveOption").txtValues[0].Text);
    }

    [Fact]
    public void CloudOptions_TheSchedulesGoogleDriveBoxSignsInGoogleDrive()
    {
        Global.CLOUD_SELECTED_INDEX = (int)CLOUD_TYPE.GOOGLE_DRIVE;
        // Thirty '0' characters; after OK the asserted prefix shows the second one set to '1'.
        Global.stCloudBackupLocation = new string('0', 30);
        frmCloudLocations c = new frmCloudLocations();
        Assert.Equal("Google Drive", c.cmbCloud.Text);
        c.txtAccessKey.Text = "client";
        c.txtSecretKey.Text = "secret";
        c.txtBucketName.Text = "RB";
        // For this cloud type the region box carries the token text that must end up in the token
        // store.
        c.txtRegion.Text = "ya29.token";
        Modal(c);
        DataRow r = Rows("SELECT * FROM [CloudDrive]").Rows[0];
        Assert.Equal((2, "RB"), (Convert.ToInt32(r["CloudType"]), r["RootFolder"]));
        // the engine reads the signed-in token from Google's store <program>/Json/<CloudID>_token.json
        string token = Path.Combine(Application.StartupPath, "Json", r["CloudID"] + "_token.json");
        // The token path is a folder holding one file, and that file must contain the token.
        Assert.Contains("ya29.token", File.ReadAllText(Directory.GetFiles(token).Single()));
        // Deleted because it lies under the program folder, outside the temp catalog.
        Directory.Delete(token, true);
        Assert.StartsWith("01000", Global.stCloudBackupLocation);
    }

    [Fact]
    public void AutoSelectFiltersAndUserTypes_WrittenToTheSet()
    {
        frmAutoSelectFilters f = new frmAutoSelectFilters();
        f.txtFilter.Text = "*.tmp";
        // Adds the pattern to the list, then OK saves it.
        Click(f, "btnAdd_Click");
        Click(f);
        Assert.True(Global.GlobalFilters && Global.bfrm_AutoSelectFilters);
        // An uppercase extension still matches "*.tmp".
        Assert.True(Common.CheckGlobalFilters(dir + "x.TMP"));

        dlgAddTypes t = new dlgAddTypes(); // one instance, shown again, as the main window's
        t.txtFileName.Text = "Office";
        t.txtExtension.Text = ".doc .xls";
        Modal(t);
        Assert.Equal(".doc .xls", CBUSet.UserTypeData("Office"));
        // Edit mode on the same instance replaces the type's extensions; Single proves no second
        // row was added.
        t.bEditMode = true;
        t.txtExtension.Text = ".doc";
        Modal(t);
        Assert.Equal(".doc", Rows("SELECT [FileExt] FROM [BackupSet] WHERE [FilePath] = 'USER_TYPE'").Rows.Cast<DataRow>().Single()[0]);
    }

    [Fact]
    public void ModDateLogFolderThreatsAndPrint()
    {
        Directory.CreateDirectory(dir + "d/s");
        File.WriteAllText(dir + "d/s/f.txt", "x");
        frmModDate m = new frmModDate { sPath = dir + "d" };
        m.dtpDate.Value = new DateTime(2020, 5, 6, 7, 8, 9);
        Click(m);
        // The file sits one folder below sPath, so the date is applied to subfolders too.
        Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), File.GetLastWriteTime(dir + "d/s/f.txt"));

        frmViewLogFolder v = new frmViewLogFolder();
        v.txtLogFolder.Text = dir + "logs";
        Click(v);
        // The log folder goes to the registry, not the catalog.
        Assert.Equal(dir + "logs", rKey.GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "LogFolder"));

        // The table is created here; one open error (Status 1) is added and mirrored in the static
        // list the threats form shows.
        new DBModule().update_Data("CREATE TABLE [ErrorHandling]([ID] Autoincrement,[DateStamp] DateTime,[SetNameID] Number,[ErrorCode] Text(255),[ErrorMsg] Memo,[Status] Number)");
        new DBModule().update_Data("INSERT INTO [ErrorHandling]([SetNameID], [ErrorCode], [ErrorMsg], [Status]) VALUES (" + Global.StartupSetID + ", 'E1', 'Virus found', 1)");
        frmRbclient.lstErrorHandling_Info.Clear();
        frmRbclient.lstErrorHandling_Info.Add(new ErrorHandling_Info(Convert.ToInt64(Rows("SELECT [ID] FROM [ErrorHandling]").Rows[0][0]), DateTime.Now, Global.StartupSetID, "Documents", "Virus found", "E1", 1));
        frmThreats th = new frmThreats();
        th.lvwThreats.Items[0].Checked = true;
        // Marking the checked threat fixed sets its Status to 0 and removes it from the static
        // list.
        Click(th, "btnFixed_Click");
        Assert.Equal(0L, Convert.ToInt64(Rows("SELECT [Status] FROM [ErrorHandling]").Rows[0][0]));
        Assert.Empty(frmRbclient.lstErrorHandling_Info);

        PrintFormInformation.UserName = "alice";
        PrintFormInformation.EncryptionKeyHex = "6B6579";
        // InformationText must include the hex key set on PrintFormInformation.
        Assert.Contains("6B6579", new frmPrintform().InformationText());
    }

    [Fact]
    public void Dialogs_OpenInTheMiddleOfTheScreen()
    {
        frmAbout a = new frmAbout(); // shown as the Help menu shows it, without an owner
        System.Drawing.Point at = System.Drawing.Point.Empty;
        Timer t = new Timer { Interval = 50 };
        // The location is read on the first tick the form is visible, then the form closes, which
        // ends ShowDialog.
        t.Tick += (s, e) => { if (a.Visible) { t.Stop(); at = a.Location; a.Close(); } };
        t.Start();
        a.ShowDialog();
        System.Drawing.Rectangle screen = Screen.PrimaryScreen.WorkingArea;
        // The form's centre must be within two pixels of the working area's centre, allowing for
        // integer halving.
        Assert.InRange(at.X + a.Width / 2 - (screen.Left + screen.Width / 2), -2, 2);
        Assert.InRange(at.Y + a.Height / 2 - (screen.Top + screen.Height / 2), -2, 2);
    }
}
