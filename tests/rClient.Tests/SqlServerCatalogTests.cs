/*
 * Converts a client catalog holding two backup sets to SQL Server by driving the conversion wizard
 * through reflection, then restarts the main window and checks that it lists the same sets and can
 * add a new one there. The constructor points Global and the registry at a fresh temp folder,
 * registers a default instance name, and clears the static state that the main window reads at
 * load. Dispose puts back the instance value, the database type and the environment variable, and
 * removes what the test created. Sets() is the shared probe: it opens the main window, pumps
 * messages so Load fills the set combo, and reads the combo's item texts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using rClient;
using Xunit;

// rbClient after RBDBConvert: the catalog converted by the wizard's own code into the SQL Server stand-in (its databases
// in a temp folder), the client started again on the settings the wizard writes.
[Collection("rbClient")]
public class SqlServerCatalogTests : IDisposable
{
    /// <summary>
    /// Registry key under HKLM whose MSSQLSERVER value the constructor sets, so that an instance is
    /// found; the earlier value is kept in instance and restored in Dispose.
    /// </summary>
    const string InstanceNames = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
    readonly string dir = Path.Combine(Path.GetTempPath(), "rbs-" + Guid.NewGuid().ToString("N"));
    readonly ClientSettings settings;
    readonly object instance;
    /// <summary>
    /// Captured when the test object is built: it is true only when no colour settings file exists
    /// yet, so Dispose deletes only a file created during the test and keeps one that was already
    /// there.
    /// </summary>
    readonly bool newColors = !File.Exists(Path.Combine(Application.StartupPath, "ngcolors.ini"));

    public SqlServerCatalogTests()
    {
        Directory.CreateDirectory(dir);
        // The converter's databases go under the temp folder through this variable; Dispose clears
        // it so that later tests in the collection do not see it.
        Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.Combine(dir, "sqlserver"));
        settings = new ClientSettings(dir + "/", "LogFolder", "DBName", "DBServer", "DBUser", "DBPass");
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(InstanceNames))
        {
            // GetValue gives null when the value is absent, and Dispose then deletes the value
            // instead of restoring it.
            instance = k.GetValue("MSSQLSERVER");
            k.SetValue("MSSQLSERVER", "MSSQL.1");
        }
        Global.ClientDB = dir + "/";
        // Type 0 is the local catalog; after the wizard the test asserts that it has become 1.
        Global.intDBType = 0;
        Global.lstCBUSetItem.Clear();
        Global.StartupSetID = 0;
        Global.objdtPreferences = null;
        Global.bCBClosing = false;
        frmRegistration.WM_Registration = false;
    }

    public void Dispose()
    {
        settings.Dispose();
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(InstanceNames))
            if (instance == null) k.DeleteValue("MSSQLSERVER", false); else k.SetValue("MSSQLSERVER", instance);
        Global.intDBType = 0;
        Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", null);
        if (newColors) File.Delete(Path.Combine(Application.StartupPath, "ngcolors.ini"));
        // Any failure to delete the folder is swallowed, so teardown itself never fails the test.
        try { Directory.Delete(dir, true); } catch { }
    }

    /// <summary>Starts the main window, returns the sets its combo lists and closes it.</summary>
    static string[] Sets()
    {
        // Cleared before the window opens and set again just before Close, the same pattern used
        // around every main window in these tests.
        Global.bCBClosing = false;
        using (frmRbclient f = new frmRbclient())
        {
            f.Show();
            // Ten passes of the message loop let the Load handlers fill the combo before it is
            // read.
            for (int i = 0; i < 10; i++) Application.DoEvents();
            // The set combo is read through reflection; if the field is renamed, GetField returns
            // null and the test throws here.
            ComboBox sets = (ComboBox)typeof(frmRbclient).GetField("cmbbackupset", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(f);
            string[] names = sets.Items.Cast<object>().Select(i => sets.GetItemText(i)).ToArray();
            Global.bCBClosing = true;
            f.Close();
            return names;
        }
    }

    [Fact]
    public void AfterConvert_ClientStartsOnSqlServer_ShowsTheSameSets()
    {
        // Creates the local catalog in the temp folder when it is missing, so the statements below
        // have tables to write to.
        DBModule.CheckTableExists("Preferences");
        DBModule db = new DBModule();
        // Login fields are stored encrypted, so each value goes through the same encryption that
        // the client reverses when it loads.
        db.update_Data("UPDATE [Preferences] SET [ServerURL] = '" + Crypto.StringEncrypt_DotNet("127.0.0.1") + "', [FTPLogin] = '" + Crypto.StringEncrypt_DotNet("alice") +
            "', [EncryptPW] = '" + Crypto.StringEncrypt_DotNet("key12345") + "'");
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Documents', 0, 0)");
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Photos', 0, 1)");
        string[] local = Sets();
        // Baseline read from the local catalog; SQL Server must return this same list after
        // conversion.
        Assert.Equal(new[] { "Documents", "Photos" }, local);

        // the wizard: page 1 finds backup.mdb, page 2 (the instance, Windows login) converts
        using (DBConvert.frmDBConvert w = new DBConvert.frmDBConvert())
        {
            w.Show();
            MethodInfo next = typeof(DBConvert.frmDBConvert).GetMethod("btnNext_Click", BindingFlags.Instance | BindingFlags.NonPublic);
            next.Invoke(w, new object[] { w, EventArgs.Empty });
            next.Invoke(w, new object[] { w, EventArgs.Empty });
            Func<string, Control> get = n => (Control)typeof(DBConvert.frmDBConvert).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w);
            // An enabled Finish button signals a successful conversion; on failure, the error and
            // progress labels become the assertion message.
            Assert.True(get("btnFinish").Enabled, get("lblError").Text + get("lblProgress").Text);
            w.Close();
        }
        // the local catalog is put aside: what the client shows now comes from SQL Server
        File.Move(Path.Combine(dir, "backup.mdb"), Path.Combine(dir, "backup.mdb.old"));

        // With the local file renamed, a match can only come from SQL Server, and intDBType 1
        // confirms the client switched.
        Assert.Equal(local, Sets());
        Assert.Equal(1, Global.intDBType);

        // Backupset > New on SQL Server, whose SetNames.ID RBDBConvert makes a plain int
        frmNewBackupset n = new frmNewBackupset();
        n.txtSetName.Text = "Music";
        // The OK handler runs with a null sender. Music is expected between the existing names, so
        // the list comes back ordered by name rather than by insertion.
        typeof(frmNewBackupset).GetMethod("btnOK_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(n, new object[] { null, EventArgs.Empty });
        Assert.Equal(new[] { "Documents", "Music", "Photos" }, Sets());
    }
}
