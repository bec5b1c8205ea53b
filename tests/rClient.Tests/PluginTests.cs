/*
 * Drives the client's main window through the plug-in nodes of its folder tree, against database
 * servers from the DbServers fixture, a catalog in a per-test temp folder and HKLM registry keys.
 * The constructor resets the static Global state, points the catalog at the temp folder, seeds
 * encrypted Preferences and adds one set. Plugin registers a plug-in and records its detection
 * value. A test then opens the window, may save a login, opens a node and includes an item, and
 * reads the ADDED_PLUGINS rows back. Dispose removes every key and value the tests created, closes
 * static connections and deletes the temp folders.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using rClient;
using Xunit;

// The plug-in nodes of rbClient's folder tree as LoadPlugins adds them: opening a node lists what it holds, including
// an item and saving writes its BackupSet row (FilePath ADDED_PLUGINS, the plug-in's extension).
[Collection("rbClient")]
public class PluginTests : IDisposable, IClassFixture<DbServers>
{
    /// <summary>
    /// Prefix of the service keys under HKLM. Dispose deletes the two service subkeys under it that
    /// the detection keys of these tests create.
    /// </summary>
    const string Services = ClientWindow.Services;
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own folder and catalog,
    /// named from a fresh GUID.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "rbp-" + Guid.NewGuid().ToString("N"));
    readonly DbServers servers;
    readonly string images;
    readonly ClientSettings settings;
    /// <summary>
    /// Key path and value name of each detection value the tests wrote. Dispose deletes only the
    /// value, so the key and any other values under it stay.
    /// </summary>
    readonly System.Collections.Generic.List<string[]> detected = new System.Collections.Generic.List<string[]>();

    public PluginTests(DbServers servers)
    {
        this.servers = servers;
        // Dispose deletes this folder only when it is not null.
        images = ClientWindow.Images();
        Directory.CreateDirectory(dir);
        // Disposed first in Dispose, before the registry and folders are cleaned.
        settings = new ClientSettings(dir + "/", "LogFolder");
        // Clears plug-in registrations an earlier test may have left behind. With false, a missing
        // tree does not throw.
        Registry.LocalMachine.DeleteSubKeyTree(ClientWindow.Plugins, false);
        // Global fields are static and outlive each test instance, so every field a test can
        // change is reset here. ClientDB ends in a slash because file names are appended to it.
        Global.ClientDB = dir + "/";
        Global.intDBType = 0;
        Global.lstCBUSetItem.Clear();
        Global.StartupSetID = 0;
        Global.IsDirty = false;
        Global.bCBClosing = false;
        Global.bSetChangeInProgress = false;
        Global.PSQLConnection = null;
        Global.MySQLConnection = null;
        Global.ADODBConnection = null;
        frmRegistration.WM_Registration = false;
        // The table must exist before the UPDATE below can change its single row.
        DBModule.CheckTableExists("Preferences");
        DBModule db = new DBModule();
        // The server, login and key are stored through Crypto.StringEncrypt_DotNet. TempPath is
        // stored as plain text.
        db.update_Data("UPDATE [Preferences] SET [ServerURL] = '" + Crypto.StringEncrypt_DotNet("127.0.0.1") + "', [FTPLogin] = '" + Crypto.StringEncrypt_DotNet("alice") +
            "', [EncryptPW] = '" + Crypto.StringEncrypt_DotNet("key12345") + "', [TempPath] = '" + dir + "/Temp'");
        // The one set of the fresh catalog. Every ADDED_PLUGINS row read later therefore belongs
        // to it.
        db.update_Data("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES ('Databases', 0, 0)");
    }

    public void Dispose()
    {
        settings.Dispose();
        Registry.LocalMachine.DeleteSubKeyTree(ClientWindow.Plugins, false);
        // These two service keys come from the detectKey arguments of the PostgreSQL and MySQL
        // tests.
        foreach (string s in new[] { "postgresql-x64-15", "MySQL80" }) Registry.LocalMachine.DeleteSubKeyTree(Services + s, false);
        foreach (string[] v in detected)
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(v[0], true)) k?.DeleteValue(v[1], false);
        // Plug-in nodes leave these static connections open. Closing them keeps them from carrying
        // into the next test.
        Global.PSQLConnection?.Close();
        Global.MySQLConnection?.Close();
        Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", null);
        // Cleanup failures, such as a file still held open, are swallowed so they cannot fail a
        // test that passed.
        if (images != null) try { Directory.Delete(images, true); } catch { }
        try { Directory.Delete(dir, true); } catch { }
    }

    static T Get<T>(object o, string name) => ClientWindow.Get<T>(o, name);

    /// <summary>
    /// When detectKey is null the plug-in is registered with no registry gate. Otherwise the pair
    /// is recorded so that Dispose deletes the value.
    /// </summary>
    void Plugin(string friendly, string cls, string detectKey, string detectValue, string dll = null)
    {
        ClientWindow.Plugin(dir, friendly, cls, detectKey, detectValue, dll);
        if (detectKey != null) detected.Add(new[] { detectKey, detectValue });
    }

    /// <summary>Selects the plug-in node and returns the listed names.</summary>
    string[] OpenNode(frmRbclient f, string node, Action<Form> onDialog = null)
    {
        string[] listed = ClientWindow.OpenNode(f, node, onDialog);
        // When the node lists nothing, the failure message carries the text of rClient.log from
        // the test folder, which shows why.
        Assert.True(listed != null, string.Join("\n", Directory.GetFiles(dir, "rClient.log").Select(File.ReadAllText)));
        return listed;
    }

    /// <summary>Includes the listed item, saves the set, closes the window and returns the set's plug-in rows.</summary>
    DataRow[] Include(frmRbclient f, string item)
    {
        ClientWindow.Include(f, item);
        ClientWindow.Close(f);
        // The filter takes no set ID. This is enough because the constructor created exactly one
        // set.
        return new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [FilePath] = 'ADDED_PLUGINS'").Rows.Cast<DataRow>().ToArray();
    }

    static frmRbclient Open() => ClientWindow.Open();

    /// <summary>
    /// The UPDATE has no WHERE, so every SetNames row gets the login, and only one row exists. For
    /// the prefix "PSQL" it writes the columns PSQLInstance, PSQLPort, PSQLUser and PSQLPass. User
    /// and password go through RBCommon.RKey.StringEncrypt, not the Crypto cipher used for
    /// Preferences.
    /// </summary>
    void SavedLogin(string prefix, int port, string user, string pass)
    {
        // as frmPSQLLogin keeps it: server and port as they are, the login with the CryptoSys string cipher
        new DBModule().update_Data("UPDATE [SetNames] SET [" + prefix + "Instance] = '127.0.0.1', [" + prefix + "Port] = '" + port +
            "', [" + prefix + "User] = '" + RBCommon.RKey.StringEncrypt(user) + "', [" + prefix + "Pass] = '" + RBCommon.RKey.StringEncrypt(pass) + "'");
    }

    [Fact]
    public void PostgreSQL_ListsUserDatabases_IncludeWritesPgsqlRow()
    {
        // The server must be running before the window connects while the node opens.
        servers.StartPostgres();
        // its DLL is the Npgsql.dll the build ships
        Plugin("PostgreSQL Server", "npgsql", Services + "postgresql-x64-15", "DisplayName", "Npgsql");
        using (frmRbclient f = Open())
        {
            SavedLogin("PSQL", DbServers.PgPort, "postgres", "pgpw");
            string[] listed = OpenNode(f, "PostgreSQL Server");
            // Only the user database is expected. The server's own databases are left out of the
            // list.
            Assert.Equal(new[] { "sales" }, listed);
            DataRow row = Assert.Single(Include(f, "sales"));
            Assert.Equal(".pgsql", row["FileExt"]);
            // Backslashes are turned into slashes, so the check holds whichever separator the
            // saved path uses.
            Assert.EndsWith("PostgreSQL Server/sales.pgsql", Convert.ToString(row["FileName"]).Replace('\\', '/'));
            // Convert.ToInt32 makes the check independent of the column's stored numeric type.
            Assert.Equal(2, Convert.ToInt32(row["Status"]));
        }
    }

    [Fact]
    public void PostgreSQL_WrongPassword_ShowsTheMessageAndListsNothing()
    {
        servers.StartPostgres();
        Plugin("PostgreSQL Server", "npgsql", Services + "postgresql-x64-15", "DisplayName");
        using (frmRbclient f = Open())
        {
            SavedLogin("PSQL", DbServers.PgPort, "postgres", "wrong");
            bool message = false, login = false;
            // Every dialog shown while the node opens passes through here. The flags are OR-ed, so
            // one message box and one login dialog are enough, in any order.
            string[] listed = OpenNode(f, "PostgreSQL Server", d => { message |= !(d is frmPSQLLogin); login |= d is frmPSQLLogin; });
            Assert.True(message);
            Assert.True(login);
            Assert.Empty(listed);
            // A failed login leaves no PostgreSQL connection behind.
            Assert.Null(Global.PSQLConnection);
            // Nothing was included here, so Include, which closes the window, is not called. The
            // window is closed directly with bCBClosing set first.
            Global.bCBClosing = true;
            f.Close();
        }
    }

    [Fact]
    public void MySQL_ListsUserDatabases_IncludeWritesMysqlRow()
    {
        // MariaDB answers the MySQL plug-in.
        servers.StartMariaDb();
        Plugin("MySQL Server", "mysqlbackup", Services + "MySQL80", "DisplayName");
        using (frmRbclient f = Open())
        {
            SavedLogin("MySQL", DbServers.MyPort, "rb", "mypw");
            string[] listed = OpenNode(f, "MySQL Server");
            // Contains, not Equal, because other user databases may exist on the server. The two
            // system schemas must not be listed.
            Assert.Contains("shop", listed);
            Assert.DoesNotContain("mysql", listed);
            Assert.DoesNotContain("information_schema", listed);
            DataRow row = Assert.Single(Include(f, "shop"));
            Assert.Equal(".mysql", row["FileExt"]);
            Assert.EndsWith("MySQL Server/shop.mysql", Convert.ToString(row["FileName"]).Replace('\\', '/'));
        }
    }

    [Fact]
    public void SqlServer_LoginDialogConnects_ListsTheStandInsDatabases()
    {
        // The variable names the folder whose files the SQL Server plug-in lists as databases.
        Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.Combine(dir, "sqlserver"));
        // a database of the stand-in's server is one SQLite file in its folder
        Directory.CreateDirectory(Path.Combine(dir, "sqlserver"));
        // An empty file is enough. The listed name is the file name without ".mdf".
        File.WriteAllText(Path.Combine(dir, "sqlserver", "Payroll.mdf"), "");
        Plugin("SQL Server", "SQLBackupAgent", @"SOFTWARE\Microsoft\Microsoft SQL Server", "InstalledInstances");
        using (frmRbclient f = Open())
        {
            // The login dialog is filled with server ".", a user and a password before it is
            // confirmed.
            string[] listed = OpenNode(f, "SQL Server", d => ClientWindow.Login(d, "cmbServer", ".", "txtUser", "sa", "txtPassword", "pw"));
            Assert.Equal(new[] { "Payroll" }, listed);
            DataRow row = Assert.Single(Include(f, "Payroll"));
            Assert.Equal(".rbsql", row["FileExt"]);
        }
        // After the window has closed, the saved SQL parameters for set 1 load again, and the
        // password typed in the dialog is the one read back.
        Assert.True(DBModule.LoadSQLParameters(1));
        Assert.Equal("pw", Global.SQLDBPassword);
    }

    /// <summary>A virtual-machine set (New Backup Set's type 1 VMware, 2 Hyper-V): its machines listed when it opens; a ticked one saved.</summary>
    DataRow VmSet(int type, string machine, string save)
    {
        // SaveMachine returns the machines listed when the set opened. Exactly the one given must
        // appear before it is ticked and saved through the handler named in save.
        Assert.Equal(new[] { machine }, ClientWindow.SaveMachine(type, machine, save));
        // Assert.Single fails on zero rows and on more than one.
        return Assert.Single(new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [FilePath] = 'ADDED_PLUGINS'").Rows.Cast<DataRow>());
    }

    [Fact]
    public void HyperV_ListsTheHostsMachines_TickedOneSavedAsVhdx()
    {
        // the stand-in's Hyper-V host: a machine folder with its configuration
        string store = Path.Combine(dir, "hyperv");
        Directory.CreateDirectory(Path.Combine(store, "vm1"));
        // The listed name comes from the Name line, so the machine shows as "Web01", not as its
        // folder name "vm1".
        File.WriteAllText(Path.Combine(store, "vm1", "vm1.vmcx"), "Name=Web01\nDisks=" + Path.Combine(store, "vm1") + "\n");
        // Set only after the files exist. The finally below clears it even when an assertion
        // fails.
        Environment.SetEnvironmentVariable("HYPERV_VM_STORE", store);
        try
        {
            DataRow row = VmSet(2, "Web01", "SaveBackupSet_HyperV");
            Assert.Equal("Web01", row["FileName"]);
            Assert.Equal(".vhdx", row["FileExt"]);
            Assert.Equal(2, Convert.ToInt32(row["Status"]));
        }
        finally { Environment.SetEnvironmentVariable("HYPERV_VM_STORE", null); }
    }

    [Fact]
    public void VMware_ListsVMInstancesIni_TickedOneSavedAsVmx()
    {
        // VMInstances.ini as rbVMBackup.exe I writes it
        File.WriteAllText(Path.Combine(dir, "VMInstances.ini"), "[Instances]\nWindows 7@&#&@/vms/Win7/Win7.vmx\n[VM]\nIsVM=True\n");
        // the list shows each machine by its .vmx path
        DataRow row = VmSet(1, "/vms/Win7/Win7.vmx", "SaveBackupSet_VMWare");
        // A line of the Instances section holds a display name, a separator and a .vmx path. The
        // saved item is the path.
        Assert.Equal("/vms/Win7/Win7.vmx", row["FileName"]);
        Assert.Equal(".vmx", row["FileExt"]);
    }

    [Fact]
    public void Exchange_LoginDialogConnects_MailboxesListed_IncludeWritesRbexagRow()
    {
        // the PowerShell stand-in's Exchange organisation: server "tmp", one database with two mailboxes
        string store = Path.Combine(dir, "exchange");
        // One folder per mailbox under server "tmp" and database DB01, each with an Inbox.
        foreach (string m in new[] { "Alice", "Bob" }) Directory.CreateDirectory(Path.Combine(store, "Servers", "tmp", "DB01", m, "Inbox"));
        // An account=password line. The login below must match it for the connection to succeed.
        File.WriteAllText(Path.Combine(store, "Accounts.txt"), "corp.local\\admin=Secret1\n");
        Environment.SetEnvironmentVariable("EXCHANGE_STORE", store);
        Plugin("Exchange Server", "RBS ExchangeBackup", @"SOFTWARE\Microsoft\ExchangeServer\v14\Setup", "Services");
        // Both flags are static, so the state of an earlier test is cleared before connecting.
        ExchangeServer.Exch2010Connected = ExchangeServer.Exch2010ConnectFailed = false;
        try
        {
            using (frmRbclient f = Open())
            {
                // the login dialog: the user's entries, then OK
                OpenNode(f, "Exchange Server", d => ClientWindow.Login(d, "txtServer", "tmp", "txtUser", "corp.local\\admin", "txtPassword", "Secret1"));
                Assert.True(ExchangeServer.Exch2010Connected);
                LogicNP.FolderViewControl.FolderView tree = Get<LogicNP.FolderViewControl.FolderView>(f, "folderView1");
                // Selects the first child of the Exchange node. DoEvents lets the selection
                // handler fill the file list before it is read.
                tree.SelectedNode = (LogicNP.FolderViewControl.FOVTreeNode)tree.Nodes.Cast<LogicNP.FolderViewControl.FOVTreeNode>().First(x => x.Text == "Exchange Server").Nodes[0];
                Application.DoEvents();
                // Sorted, so the check does not depend on the order in which mailboxes are listed.
                Assert.Equal(new[] { "Alice", "Bob" }, Get<LogicNP.FileViewControl.FileView>(f, "filevw").Items.Cast<LogicNP.FileViewControl.ListItem>().Select(i => i.Text).OrderBy(x => x).ToArray());
                DataRow row = Assert.Single(Include(f, "Bob"));
                Assert.Equal(".rbexag", row["FileExt"]);
                Assert.EndsWith("MailBoxes/Bob", Convert.ToString(row["FileName"]).Replace('\\', '/'));
            }
            // Runs after the window has closed: the Exchange parameters saved from the login load
            // again.
            Assert.True(ExchangeServer.LoadExchParams());
        }
        finally
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", null);
            ExchangeServer.Exch2010Connected = false;
        }
    }

    [Fact]
    public void FullImage_ListsThisMachinesDisksAndVolumes_TickedOneSavedAsVhd()
    {
        // the disks in the tree, a disk's volumes in the list when it is clicked
        string volume = ClientWindow.SaveVolume();
        DataRow row = Assert.Single(new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [FilePath] = 'ADDED_PLUGINS'").Rows.Cast<DataRow>());
        // the item is named after the drive's letter ("C:.vhd", as Zalrovel's Backup_BMRFiles images it; a mount point is given
        // one), not its volume label
        Assert.Matches("^[C-Z]:$", volume);
        Assert.Equal(volume + ".vhd", row["FileName"]);
        Assert.Equal(".vhd", row["FileExt"]);
    }

    [Fact]
    public void SystemStateAlwaysShown_SharePointWhenStsadmFound_ActiveDirectoryNotOnThisHost_IncludedNodesWriteRows()
    {
        // Neither plug-in has a detection key, so only their own checks decide whether they
        // appear.
        Plugin("System State", "rdll", null, null);
        Plugin("Active Directory", "addll", null, null);
        // SharePoint 2007 as its setup registers it: stsadm.exe in <Location>\BIN
        const string wss = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0";
        Plugin("SharePoint", "SharePointBackup", wss, "SharePoint");
        // The plug-in looks for BIN\stsadm.exe under this Location. The value is recorded below so
        // Dispose deletes it.
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(wss)) k.SetValue("Location", Path.Combine(dir, "wss"));
        detected.Add(new[] { wss, "Location" });
        Directory.CreateDirectory(Path.Combine(dir, "wss", "BIN"));
        // An empty file is enough, because only its presence is checked.
        File.WriteAllText(Path.Combine(dir, "wss", "BIN", "stsadm.exe"), "");
        using (frmRbclient f = Open())
        {
            LogicNP.FolderViewControl.FolderView tree = Get<LogicNP.FolderViewControl.FolderView>(f, "folderView1");
            string[] nodes = tree.Nodes.Cast<LogicNP.FolderViewControl.FOVTreeNode>().Select(n => n.Text).ToArray();
            Assert.DoesNotContain("Active Directory", nodes); // its gate (Windows version, WMI server feature) finds none here
            // The private mFocus field is set to 1 through reflection before the include handler
            // is invoked for each node.
            f.GetType().GetField("mFocus", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, 1);
            foreach (string node in new[] { "System State", "SharePoint" })
            {
                // Single throws when the node is absent, so this also proves that SharePoint was
                // shown.
                tree.SelectedNode = tree.Nodes.Cast<LogicNP.FolderViewControl.FOVTreeNode>().Single(n => n.Text == node);
                Application.DoEvents();
                f.GetType().GetMethod("ToolStripbtnIncludeSelectedItems_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty });
            }
            // A single save writes the rows for both included nodes.
            f.GetType().GetMethod("ToolStripbtnSave_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty });
            Global.bCBClosing = true;
            f.Close();
        }
        // Ordered by extension, ".rbsp" (SharePoint) comes first and ".rbss" (System State)
        // second, so rows[1] is the System State row.
        DataRow[] rows = new DBModule().get_Data("SELECT * FROM [BackupSet] WHERE [FilePath] = 'ADDED_PLUGINS' ORDER BY [FileExt]").Rows.Cast<DataRow>().ToArray();
        Assert.Equal(new[] { ".rbsp", ".rbss" }, rows.Select(r => Convert.ToString(r["FileExt"])));
        Assert.EndsWith("System State.rbss", Convert.ToString(rows[1]["FileName"]).Replace('\\', '/'));
    }
}
