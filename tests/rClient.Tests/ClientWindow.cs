using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using rClient;

// PostgreSQL (initdb/pg_ctl) and MariaDB (mariadb-install-db/mariadbd) of Debian, started once on loopback ports.
public class DbServers : IDisposable
{
    public const int PgPort = 55432, MyPort = 53306;
    public readonly string Root = Path.Combine(Path.GetTempPath(), "rbdb-" + Guid.NewGuid().ToString("N"));
    readonly bool root = Environment.UserName == "root";
    bool pg, my;

    public static void Run(string exe, string args)
    {
        using (Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
        {
            string err = p.StandardError.ReadToEnd() + p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception(exe + " " + args + ": " + err);
        }
    }

    /// <summary>A program of PostgreSQL's bin folder.</summary>
    public static string PgTool(string tool) => File.Exists("/usr/local/bin/" + tool) ? "/usr/local/bin/" + tool : Directory.GetFiles("/usr/lib/postgresql", tool, SearchOption.AllDirectories).First();

    // initdb and pg_ctl refuse root: run them as postgres
    void Pg(string tool, string args)
    {
        if (root) Run("runuser", "-u postgres -- " + PgTool(tool) + " " + args); else Run(PgTool(tool), args);
    }

    public void StartPostgres()
    {
        if (pg) return;
        string d = Path.Combine(Root, "pg");
        Directory.CreateDirectory(d);
        File.WriteAllText(Path.Combine(d, "pw"), "pgpw\n");
        if (root) Run("chown", "-R postgres \"" + Root + "\"");
        Pg("initdb", "-D \"" + d + "/data\" -A scram-sha-256 -U postgres --pwfile=\"" + d + "/pw\"");
        Pg("pg_ctl", "-D \"" + d + "/data\" -o \"-p " + PgPort + " -k " + d + " -c listen_addresses=127.0.0.1\" -l \"" + d + "/log\" -w start");
        pg = true;
        using (var c = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=" + PgPort + ";Username=postgres;Password=pgpw;Database=postgres"))
        {
            c.Open();
            new Npgsql.NpgsqlCommand("CREATE DATABASE sales", c).ExecuteNonQuery();
        }
    }

    public void StartMariaDb()
    {
        if (my) return;
        string d = Path.Combine(Root, "my");
        Directory.CreateDirectory(d);
        string user = root ? "--user=root" : "";
        Run("mariadb-install-db", "--no-defaults --datadir=\"" + d + "/data\" " + user + " --auth-root-authentication-method=socket");
        Process.Start(new ProcessStartInfo("mariadbd", "--no-defaults --datadir=\"" + d + "/data\" --port=" + MyPort + " --bind-address=127.0.0.1 --socket=\"" + d + "/sock\" --pid-file=\"" + d + "/pid\" " + user) { UseShellExecute = false, RedirectStandardError = true }).Dispose();
        my = true;
        for (int i = 0; i < 100 && !File.Exists(d + "/sock"); i++) System.Threading.Thread.Sleep(100);
        MySql("CREATE USER 'rb'@'127.0.0.1' IDENTIFIED BY 'mypw'; GRANT ALL ON *.* TO 'rb'@'127.0.0.1'; CREATE DATABASE shop;");
    }

    /// <summary>Statements run by MariaDB's root over its socket.</summary>
    public void MySql(string sql) => Run("mariadb", "--socket=\"" + Path.Combine(Root, "my", "sock") + "\" -u root -e \"" + sql + "\"");

    public void Dispose()
    {
        try { if (pg) Pg("pg_ctl", "-D \"" + Path.Combine(Root, "pg", "data") + "\" -m fast -w stop"); } catch { }
        try { if (my) Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(Root, "my", "pid")).Trim())).Kill(); } catch { }
        System.Threading.Thread.Sleep(500);
        try { Directory.Delete(Root, true); } catch { }
    }
}

/// <summary>
/// rbClient's main window in a test's process, used as its user uses it: the plug-ins an installer registers, the window
/// opened, a plug-in node selected (its dialogs answered), listed items included and the set saved.
/// </summary>
public static class ClientWindow
{
    public const string Plugins = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Plugins\", Services = @"SYSTEM\CurrentControlSet\Services\";

    public static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    /// <summary>The plug-in icons rbClient loads from &lt;its folder&gt;\images (here the runner's folder), as its build ships
    /// them; the folder when it was made here (to be removed), else null.</summary>
    public static string Images()
    {
        string images = Path.Combine(Application.StartupPath, "images");
        bool made = !Directory.Exists(images);
        Directory.CreateDirectory(images);
        string repo = Path.GetDirectoryName(new Uri(typeof(ClientWindow).Assembly.CodeBase).LocalPath);
        while (repo != null && !Directory.Exists(Path.Combine(repo, "out", "images"))) repo = Path.GetDirectoryName(repo);
        foreach (string ico in Directory.GetFiles(Path.Combine(repo ?? Directory.GetCurrentDirectory(), "out", "images"), "*.ico"))
            if (!File.Exists(Path.Combine(images, Path.GetFileName(ico))))
                File.Copy(ico, Path.Combine(images, Path.GetFileName(ico)));
        return made ? images : null;
    }

    /// <summary>A plug-in as its installer registers it (Plugins key, its DLL in the client folder, under its own name's
    /// case) and the value its server's installer leaves, which the node detects.</summary>
    public static void Plugin(string clientDB, string friendly, string cls, string detectKey, string detectValue, string dll = null)
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Plugins + friendly))
        {
            k.SetValue("ClassName", cls);
            k.SetValue("FriendlyName", friendly);
        }
        File.WriteAllText(Path.Combine(clientDB, (dll ?? cls) + ".dll"), "");
        if (detectKey != null)
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(detectKey))
                k.SetValue(detectValue, "installed");
    }

    public static frmRbclient Open()
    {
        Global.bCBClosing = false;
        frmRbclient f = new frmRbclient();
        f.Show();
        for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        return f;
    }

    /// <summary>Selects the plug-in node (each dialog or message it raises goes to onDialog, then closes) and returns the
    /// listed names; null when the window shows no such node.</summary>
    public static string[] OpenNode(frmRbclient f, string node, Action<Form> onDialog = null)
    {
        LogicNP.FolderViewControl.FolderView tree = Get<LogicNP.FolderViewControl.FolderView>(f, "folderView1");
        LogicNP.FolderViewControl.FOVTreeNode n = tree.Nodes.Cast<LogicNP.FolderViewControl.FOVTreeNode>().FirstOrDefault(x => x.Text == node && x.IsCustom());
        if (n == null) return null;
        Timer t = new Timer { Interval = 200 };
        t.Tick += (s, e) =>
        {
            foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x != f && x.Modal).ToList())
            {
                onDialog?.Invoke(d);
                d.Close();
            }
        };
        t.Start();
        tree.SelectedNode = n;
        t.Stop();
        Application.DoEvents();
        return Get<LogicNP.FileViewControl.FileView>(f, "filevw").Items.Cast<LogicNP.FileViewControl.ListItem>().Select(i => i.Text).ToArray();
    }

    /// <summary>A login dialog's boxes (field name, text) filled, then its OK.</summary>
    public static void Login(Form d, params string[] fieldsAndValues)
    {
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
            Get<Control>(d, fieldsAndValues[i]).Text = fieldsAndValues[i + 1];
        ((Button)d.AcceptButton).PerformClick();
    }

    /// <summary>Includes the listed items (Include on the selection) and saves the set.</summary>
    public static void Include(frmRbclient f, params string[] items)
    {
        LogicNP.FileViewControl.FileView list = Get<LogicNP.FileViewControl.FileView>(f, "filevw");
        foreach (string item in items) list.GetItemFromName(item).Selected = true;
        f.GetType().GetField("mFocus", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, 2);
        f.GetType().GetMethod("ToolStripbtnIncludeSelectedItems_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty });
        f.GetType().GetMethod("ToolStripbtnSave_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty });
    }

    /// <summary>New Backup Set as the toolbar opens it: a set of the type (Backup Set Type: 1 VMware, 2 Hyper-V, 3 full
    /// image) under its fixed name, which the window then shows.</summary>
    public static void NewSet(frmRbclient f, int type)
    {
        Timer t = new Timer { Interval = 100 };
        t.Tick += (s, e) =>
        {
            frmNewBackupset d = Application.OpenForms.OfType<frmNewBackupset>().FirstOrDefault(x => x.Visible);
            if (d == null) return;
            t.Stop();
            d.cmbType.SelectedIndex = type;
            ((Button)d.AcceptButton).PerformClick();
        };
        t.Start();
        f.GetType().GetMethod("ToolStripbtnNewSet_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty });
        for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
    }

    /// <summary>A new virtual-machine set (type 1 VMware, 2 Hyper-V): the machine its list shows ticked and saved by the set's
    /// save (SaveBackupSet_VMWare, _HyperV); the names listed.</summary>
    public static string[] SaveMachine(int type, string machine, string save)
    {
        using (frmRbclient f = Open())
        {
            NewSet(f, type);
            LogicNP.FileViewControl.FileView list = Get<LogicNP.FileViewControl.FileView>(f, "filevw");
            string[] listed = list.Items.Cast<LogicNP.FileViewControl.ListItem>().Select(i => i.Text).ToArray();
            LogicNP.FileViewControl.ListItem item = list.GetItemFromName(machine);
            if (item != null) item.Checked = true;
            f.GetType().GetMethod(save).Invoke(f, null);
            Close(f);
            return listed;
        }
    }

    /// <summary>A new Full Image set (New Backup Set's type 3): the first disk of its tree clicked, the first volume its list shows
    /// ticked and saved (SaveBackupSet_BMR); the volume's name.</summary>
    public static string SaveVolume()
    {
        using (frmRbclient f = Open())
        {
            NewSet(f, 3);
            TreeNode disk = Get<TreeView>(f, "dTree").Nodes[0];
            f.GetType().GetMethod("dTree_NodeMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, new TreeNodeMouseClickEventArgs(disk, MouseButtons.Left, 1, 0, 0) });
            LogicNP.FileViewControl.ListItem item = Get<LogicNP.FileViewControl.FileView>(f, "filevw").GetListItem(1);
            item.Checked = true;
            f.SaveBackupSet_BMR();
            Close(f);
            return item.Text;
        }
    }

    /// <summary>Backup Schedule of the current set: Offsite Server ticked, File Selection Modified Date/Time (Mono sets no
    /// archive bit), then Apply.</summary>
    public static void Schedule()
    {
        frmBackupSchedule s = new frmBackupSchedule();
        s.Show();
        Application.DoEvents();
        Get<CheckBox>(s, "chkServer").Checked = true;
        Get<ComboBox>(s, "cmbFileSelection").SelectedIndex = 1;
        Global.IsDirty = true;
        s.GetType().GetMethod("btnApply_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s, new object[] { null, EventArgs.Empty });
        s.Dispose();
    }

    /// <summary>Backupset &gt; OneDrive Options of the current set: client ID, secret, tenant and user given, then OK.</summary>
    public static void OneDriveOptions(params string[] values)
    {
        frmOneDrive od = new frmOneDrive("OneDriveOption");
        for (int i = 0; i < values.Length; i++) od.txtValues[i].Text = values[i];
        typeof(frmOneDrive).GetMethod("btnOK_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(od, new object[] { null, EventArgs.Empty });
    }

    public static void Close(frmRbclient f)
    {
        Global.bCBClosing = true;
        f.Close();
    }
}
