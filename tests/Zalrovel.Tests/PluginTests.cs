using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ZalroVel;

// BackupJobTests and these tests share one work folder and registry (BackupJobTests.Work): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalrovel.Tests
{
    /// <summary>
    /// The plug-in jobs of a session, set up as a user sets them up: the plug-ins and their servers as their installers leave
    /// them, the items and logins chosen in rbClient's window (in this process), then Zalrovel.exe backs the set up to the
    /// backup server stand-in. BackupJobTests' catalog (as rbClient creates it) and set 1 with its data folder.
    /// </summary>
    public class PluginTests : IDisposable, IClassFixture<DbServers>
    {
        readonly BackupJobTests env = new BackupJobTests();
        readonly DbServers servers;
        readonly string app, work, images;

        public PluginTests(DbServers servers)
        {
            this.servers = servers;
            images = ClientWindow.Images();
            app = Field<string>(env, "app");
            work = Path.GetDirectoryName(app);
            // Mono keeps the plug-in keys that an earlier test wrote open: their folders must stand when a test writes them
            foreach (string k in new[] { "exchange server", "exchange server(vss)" })
                Directory.CreateDirectory(Path.Combine(work, "reg", "LocalMachine", "software", "quantum tech, inc.", "remote backup", "plugins", k));
        }

        public void Dispose()
        {
            env.Dispose();
            if (images != null) try { Directory.Delete(images, true); } catch { }
        }

        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(o);
        static object Call(object form, string method, params object[] args)
            => typeof(frmBackupProgress).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(form, args);

        void Sql(params string[] sql)
        {
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + Path.Combine(app, "backup.mdb") + "; Mode=16"))
            {
                c.Open();
                foreach (string s in sql) new OleDbCommand(s, c).ExecuteNonQuery();
            }
        }

        /// <summary>Adds the plug-in row to set 1 (for a plug-in no node of this host shows) and runs the session's scan part for it
        /// in this process (the form not shown): the rows the plug-in put in the session's transaction database.</summary>
        DataTable RunPlugin(string name, string ext)
        {
            Sql("DELETE FROM [BackupSet]", "INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status]) VALUES (1, 'ADDED_PLUGINS', '" + name + "', '" + ext + "', 5, 2)");
            frmBackupProgress form = new frmBackupProgress();
            typeof(frmBackupProgress).GetField("log", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, new LogWriter());
            BackupSet_Info.SetNameID = 1;
            DBConn.DBTempPath = Path.Combine(app, "TempDB");
            DBConn.DBTempName = "DBTemp.mdb";
            typeof(frmBackupProgress).GetField("sTrans_DB_Path", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, Path.Combine(app, "TempDB", "tempDB.mdb"));
            foreach (string m in new[] { "Initiate_Connection", "get_BackupSet_Info", "get_BackupSetUpINI_Info", "getpreftabdatils", "get_Schedule_Info", "get_Next_SubFolder", "get_Included_Plugins" })
                Call(form, m);
            DataTable dt = new DataTable();
            if (!string.IsNullOrEmpty(DBConn.ConnString_TransDB))
                using (OleDbConnection c = new OleDbConnection(DBConn.ConnString_TransDB))
                    new OleDbDataAdapter("SELECT [File], [Filename], [StoreName], [Plugin], [OrigSize] FROM [Catalog]", c).Fill(dt);
            form.Dispose();
            return dt;
        }

        string Logs() => string.Join("\n", Directory.GetFiles(Path.Combine(work, "logs"), "*", SearchOption.AllDirectories).Concat(Directory.GetFiles(app, "*.log"))
            .Select(f => "== " + f + "\n" + File.ReadAllText(f)));

        /// <summary>Zalrovel.exe for the set, as rbService starts it: the set's Catalog rows (Status 2) and the session's log.</summary>
        DataRow[] Run(int set, out string log)
        {
            log = (string)typeof(BackupJobTests).GetMethod("Run", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(env, new object[] { new[] { set.ToString(), "N" } });
            return new rClient.DBModule().get_Data("SELECT [Filename], [Plugin], [OrigSize], [DependentFolder] FROM [Catalog] WHERE [Status] = 2 AND [SetNameID] = " + set).Rows.Cast<DataRow>().ToArray();
        }

        /// <summary>The store files the server keeps for the account.</summary>
        string[] Stored() => Directory.GetFiles(Path.Combine(work, "server", "alice"), "*.rbx", SearchOption.AllDirectories);

        /// <summary>A set of the type made in the window with its machine ticked and saved, and its schedule saved in Backup Schedule.</summary>
        void VmSet(int type, string machine, string save)
        {
            Assert.Contains(machine, ClientWindow.SaveMachine(type, machine, save));
            ClientWindow.Schedule();
        }

        /// <summary>The Done-when of the plug-ins: two PostgreSQL and two MySQL databases (dumps), two SQL Server databases (.bak),
        /// two Exchange mailboxes, each node's login given in its dialog, and a OneDrive file of the folder that the OneDrive
        /// Options name (downloaded through Graph), all in set 1 beside its data folder: one session sends and catalogues them.</summary>
        [Fact]
        public void DatabasesMailboxesAndAOneDriveFileChosenInRbClientAreSentAndCatalogued()
        {
            servers.StartPostgres();
            using (var c = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Port=" + DbServers.PgPort + ";Username=postgres;Password=pgpw;Database=sales"))
            {
                c.Open();
                new Npgsql.NpgsqlCommand("CREATE DATABASE hr; CREATE TABLE orders (id int, item text); INSERT INTO orders VALUES (1, 'pen')", c).ExecuteNonQuery();
            }
            servers.StartMariaDb();
            servers.MySql("CREATE DATABASE crm; CREATE TABLE shop.items (id int, name varchar(20)); INSERT INTO shop.items VALUES (1, 'pen')");
            // the installers' registrations: the dump tools beside each service's program, SQL Server and Exchange found
            string tools = Path.Combine(work, "tools");
            Directory.CreateDirectory(tools);
            DbServers.Run("ln", "-s " + DbServers.PgTool("pg_dump") + " \"" + Path.Combine(tools, "pg_dump.exe") + "\"");
            DbServers.Run("ln", "-s /usr/bin/mysqldump \"" + Path.Combine(tools, "mysqldump.exe") + "\"");
            ClientWindow.Plugin(app, "PostgreSQL Server", "npgsql", ClientWindow.Services + "postgresql-x64-15", "DisplayName", "Npgsql");
            ClientWindow.Plugin(app, "MySQL Server", "mysqlbackup", ClientWindow.Services + "MySQL80", "DisplayName");
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ClientWindow.Services + "postgresql-x64-15"))
                k.SetValue("ImagePath", "\"" + tools + "/pg_ctl.exe\" runservice -N \"postgresql-x64-15\"");
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(ClientWindow.Services + "MySQL80"))
                k.SetValue("ImagePath", "\"" + tools + "/mysqld.exe\" --defaults-file=my.ini MySQL80");
            ClientWindow.Plugin(app, "SQL Server", "SQLBackupAgent", @"SOFTWARE\Microsoft\Microsoft SQL Server", "InstalledInstances");
            ClientWindow.Plugin(app, "Exchange Server", "RBS ExchangeBackup", @"SOFTWARE\Microsoft\ExchangeServer\v14\Setup", "Services");
            // the SQL Server stand-in's databases
            Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.Combine(work, "sqlserver"));
            using (System.Data.SqlClient.SqlConnection c = new System.Data.SqlClient.SqlConnection("Server=(local);Integrated security=SSPI;database=master"))
            {
                c.Open();
                new System.Data.SqlClient.SqlCommand("CREATE DATABASE Payroll; CREATE DATABASE Stock", c).ExecuteNonQuery();
                c.ChangeDatabase("Payroll");
                new System.Data.SqlClient.SqlCommand("CREATE TABLE Pay (ID int, Item nvarchar(50)); INSERT INTO Pay VALUES (1, N'pen')", c).ExecuteNonQuery();
            }
            // the Exchange organisation (server "tmp": its share \\tmp\ExchTemp is /tmp/ExchTemp under MONO_IOMAP)
            string exch = Path.Combine(work, "exch");
            foreach (string m in new[] { "Carol", "Dave" })
            {
                Directory.CreateDirectory(Path.Combine(exch, "Servers", "tmp", "DB01", m, "Inbox"));
                File.WriteAllText(Path.Combine(exch, "Servers", "tmp", "DB01", m, "Inbox", "1.eml"), "mail of " + m);
            }
            File.WriteAllText(Path.Combine(exch, "Accounts.txt"), "corp.local\\admin=Secret1\n");
            Directory.CreateDirectory("/tmp/ExchTemp");
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", exch);
            // OneDrive for Business: the app, the user's drive, the signed-in folder with the file online only
            string graph = Path.Combine(work, "graph"), onedrive = Path.Combine(work, "home", "OneDrive - Contoso");
            Directory.CreateDirectory(Path.Combine(graph, "users", "alice@contoso.com", "Docs"));
            File.WriteAllText(Path.Combine(graph, "apps.txt"), "contoso app-1 s3cret\n");
            File.WriteAllText(Path.Combine(graph, "users", "alice@contoso.com", "Docs", "Report.docx"), string.Concat(Enumerable.Repeat("report ", 5000)));
            Directory.CreateDirectory(Path.Combine(onedrive, "Docs"));
            File.WriteAllText(Path.Combine(onedrive, "Docs", "Report.docx"), "");
            Environment.SetEnvironmentVariable("GRAPH_DRIVE_ROOT", graph);
            Environment.SetEnvironmentVariable("OneDriveCommercial", onedrive);
            // the attribute value this system gives such a file (Mono reports no 0x400000): README
            File.WriteAllText(Path.Combine(app, "BackupSetUp.ini"), "[NGClient]\nODAttributes=128\n");
            try
            {
                // the OneDrive folder included as the folder tree gives it
                rClient.CBUSet.ChangeStatus(Path.GetDirectoryName(onedrive).Replace('/', '\\'), "OneDrive - Contoso", "", 2, 2, 0, true);
                rClient.DBModule.SaveSet(1, rClient.DBModule.GetCBUType(1), false);
                using (rClient.frmRbclient f = ClientWindow.Open())
                {
                    Assert.Equal(new[] { "hr", "sales" }, ClientWindow.OpenNode(f, "PostgreSQL Server", d => { if (d is rClient.frmPSQLLogin) ClientWindow.Login(d, "txtServer", "localhost", "txtPort", DbServers.PgPort.ToString(), "txtUser", "postgres", "txtPassword", "pgpw"); }).OrderBy(n => n));
                    ClientWindow.Include(f, "sales", "hr");
                    ClientWindow.OpenNode(f, "MySQL Server", d => { if (d is rClient.frmPSQLLogin) ClientWindow.Login(d, "txtServer", "localhost", "txtPort", DbServers.MyPort.ToString(), "txtUser", "rb", "txtPassword", "mypw"); });
                    ClientWindow.Include(f, "shop", "crm");
                    ClientWindow.OpenNode(f, "SQL Server", d => { if (d is rClient.frmSqlServerLogin) ClientWindow.Login(d, "cmbServer", ".", "txtUser", "sa", "txtPassword", "pw"); });
                    ClientWindow.Include(f, "Payroll", "Stock");
                    ClientWindow.OpenNode(f, "Exchange Server", d => ClientWindow.Login(d, "txtServer", "tmp", "txtUser", "corp.local\\admin", "txtPassword", "Secret1"));
                    LogicNP.FolderViewControl.FolderView tree = ClientWindow.Get<LogicNP.FolderViewControl.FolderView>(f, "folderView1");
                    tree.SelectedNode = (LogicNP.FolderViewControl.FOVTreeNode)tree.Nodes.Cast<LogicNP.FolderViewControl.FOVTreeNode>().First(x => x.Text == "Exchange Server").Nodes[0];
                    System.Windows.Forms.Application.DoEvents();
                    ClientWindow.Include(f, "Carol", "Dave");
                    ClientWindow.OneDriveOptions("app-1", "s3cret", "contoso", "alice@contoso.com");
                    ClientWindow.Close(f);
                }
                DataRow[] cat = Run(1, out string log);
                foreach (string plugin in new[] { "PostgreSQL", "MySQL", "SQL Server", "Exchange Server" })
                    Assert.True(cat.Count(r => Convert.ToString(r["Plugin"]) == plugin) == 2, plugin + "\n" + log);
                Assert.True(cat.Any(r => ((string)r["Filename"]).EndsWith("Docs/Report.docx")) && log.Contains("=> OneDrive => DOWNLOADED"), log);
                Assert.Equal(cat.Length, Stored().Length);
                // the dumps: a tar archive of pg_dump, mysqldump's statements, a .bak with its log (.rbsqlx) that restores
                Func<string, string> dump = plugin => File.ReadAllText((string)cat.First(r => (string)r["Plugin"] == plugin && ((string)r["Filename"]).Contains(plugin == "PostgreSQL" ? "sales" : "shop"))["Filename"]);
                Assert.Contains("1\tpen", dump("PostgreSQL"));
                Assert.Contains("INSERT INTO `items` VALUES", dump("MySQL"));
                string bak = Path.Combine(work, "F-Payroll.bak");
                DataRow payroll = cat.First(r => ((string)r["Filename"]).EndsWith("Payroll.rbsqlx"));
                using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead((string)payroll["Filename"]))
                using (Stream z = zip.Entries.Single(e => e.Name == "F-Payroll.rbsql").Open()) using (Stream b = File.Create(bak)) z.CopyTo(b);
                // catalogued with the size of the database backup it holds
                Assert.True(new FileInfo(bak).Length == Convert.ToInt64(payroll["OrigSize"]), log);
                using (System.Data.SqlClient.SqlConnection c = new System.Data.SqlClient.SqlConnection("Server=(local);Integrated security=SSPI;database=master"))
                {
                    c.Open();
                    new System.Data.SqlClient.SqlCommand("RESTORE DATABASE Payroll2 FROM DISK = '" + bak + "'", c).ExecuteNonQuery();
                    c.ChangeDatabase("Payroll2");
                    Assert.Equal("pen", new System.Data.SqlClient.SqlCommand("SELECT Item FROM Pay WHERE ID = 1", c).ExecuteScalar());
                }
                // the next session finds the full backup's stamp and takes a differential on it
                cat = Run(1, out log);
                Assert.True(cat.Any(r => ((string)r["Filename"]).EndsWith("Payroll.rbsqlx") && (string)r["DependentFolder"] != "Full"), log);
                // the administrator's UseSQLBackupAgent (README): the agent's verified full, then its differential on that full's LSN
                File.AppendAllText(Path.Combine(app, "BackupSetUp.ini"), "UseSQLBackupAgent=True\n");
                Run(1, out log);
                cat = Run(1, out log);
                Assert.True(cat.Any(r => ((string)r["Filename"]).EndsWith("Payroll.rbsql") && (string)r["DependentFolder"] != "Full") && !log.Contains("Verfication Failed"), log);
            }
            finally
            {
                foreach (string v in new[] { "RB_SQLSERVER_DIR", "EXCHANGE_STORE", "GRAPH_DRIVE_ROOT", "OneDriveCommercial" }) Environment.SetEnvironmentVariable(v, null);
            }
        }

        /// <summary>Hyper-V (Process_Hyperv): the machine of the PowerShell stand-in, ticked in a Hyper-V set, is exported, sent and catalogued.</summary>
        [Fact]
        public void HypervMachineOfAHypervSetIsExportedSentAndCatalogued()
        {
            string store = Path.Combine(work, "hv"), disks = Path.Combine(work, "VM1-disks"), id = Guid.NewGuid().ToString().ToUpper();
            Directory.CreateDirectory(Path.Combine(store, id));
            Directory.CreateDirectory(disks);
            File.WriteAllText(Path.Combine(store, id, id + ".vmcx"), "Name=VM1\nDisks=" + disks);
            File.WriteAllText(Path.Combine(disks, "vm1.vhdx"), "disk data");
            Environment.SetEnvironmentVariable("HYPERV_VM_STORE", store);
            VmSet(2, "VM1", "SaveBackupSet_HyperV");
            DataRow[] cat = Run(2, out string log);
            Assert.True(cat.Any(r => (string)r["Plugin"] == "Hyperv" && ((string)r["Filename"]).EndsWith("vm1.vhdx")), log);
            Assert.Equal(cat.Length, Stored().Length);
        }

        /// <summary>VMware (Process_VMware): rbVMBackup.exe I lists the running machine of the VMware stand-in, it is ticked in a
        /// VMware set; while rbClient runs, rbVMBackup "&lt;vmx&gt;$$$&lt;folder&gt;" clones it (a small machine: done before the
        /// engine's first look) and the clone is sent and catalogued.</summary>
        [Fact]
        public void VMwareMachineOfAVMwareSetIsClonedWhileTheClientRuns()
        {
            string vms = Path.Combine(work, "vms"), bin = Path.GetDirectoryName(new Uri(typeof(PluginTests).Assembly.CodeBase).LocalPath), vmx = Path.Combine(vms, "Win7", "Win7.vmx");
            Directory.CreateDirectory(Path.GetDirectoryName(vmx));
            File.WriteAllText(vmx, ".encoding = \"UTF-8\"\ndisplayName = \"Windows 7\"\nrunning = \"TRUE\"\n");
            File.WriteAllText(Path.Combine(vms, "Win7", "Win7.vmdk"), "disk data");
            File.Copy(Path.Combine(bin, "rbVMBackup.exe"), Path.Combine(app, "rbVMBackup.exe"));
            Environment.SetEnvironmentVariable("VMWARE_VM_FOLDER", vms);
            Environment.SetEnvironmentVariable("MONO_PATH", bin);
            DbServers.Run("mono", "\"" + Path.Combine(app, "rbVMBackup.exe") + "\" I");
            VmSet(1, vmx, "SaveBackupSet_VMWare");
            // the running client (rbVMBackup cancels once no rbClient runs)
            System.Diagnostics.Process rbclient = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(bin, "rbClient.exe") + "\"") { UseShellExecute = false });
            try
            {
                DataRow[] cat = Run(2, out string log);
                Assert.True(cat.Any(r => (string)r["Plugin"] == "VMBackup" && ((string)r["Filename"]).EndsWith("Win7.vmdk")), log);
                Assert.Equal(cat.Length, Stored().Length);
            }
            finally { rbclient.Kill(); rbclient.Dispose(); }
        }

        /// <summary>Exchange database level (Process_ExchangeServer_DatabaseLevel): the 64-bit VSS client backs up the Exchange writer
        /// that the VSS stand-in holds, and its files, zipped into the .rbexvss, are catalogued.</summary>
        [Fact]
        public void ExchangeDatabaseIsBackedUpThroughVssAndCatalogued()
        {
            string writer = "{76fe1ac4-15f7-4bcd-987e-8e1acb462fb7}", db = Path.Combine(work, "vss", writer, "Mailbox Database");
            Directory.CreateDirectory(db);
            File.WriteAllText(Path.Combine(db, "Mailbox Database.edb"), "database pages");
            File.WriteAllText(Path.Combine(db, "E00.log"), "log records");
            Environment.SetEnvironmentVariable("VSS_WRITERS", Path.Combine(work, "vss"));
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server(VSS)"))
                k.SetValue("WriterID", writer);
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server"))
                k.SetValue("64Bit", "True");
            DataTable cat = RunPlugin("C:\\Exchange Server(VSS)\\ExchangeDB.rbexvss", ".rbexvss");
            DataRow row = cat.Rows.Cast<DataRow>().FirstOrDefault(r => ((string)r["Filename"]).EndsWith("ExchangeDB.rbexvss"));
            Assert.True(row != null, Logs());
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead((string)row["Filename"]))
                Assert.Equal(new[] { "E00.log", "Mailbox Database.edb" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
        }

        /// <summary>Exchange database level with no Exchange Server plug-in key (no VSS client started): the item is counted as an error.</summary>
        [Fact]
        public void ExchangeDatabaseWithoutItsPluginKeyCountsAnError()
        {
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server", false);
            long errors = Counter.Scan_ExcpCount;
            DBConn.ConnString_TransDB = ""; // a new session's: no transaction database (the item catalogues nothing)
            RunPlugin("C:\\Exchange Server(VSS)\\ExchangeDB.rbexvss", ".rbexvss");
            Assert.True(Counter.Scan_ExcpCount == errors + 1, Logs());
        }
    }
}
