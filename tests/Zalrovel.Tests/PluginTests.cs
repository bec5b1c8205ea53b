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
    /// The plug-in jobs of a session: the set holds one ADDED_PLUGINS row, the form (in this process, not shown) is set up as
    /// frmBackupProgress_Load and Start_Scan set it up, then its own get_Included_Plugins dispatches the row; the plug-in's
    /// files land in the session's transaction database (Catalog) with the plug-in's name.
    /// </summary>
    public class PluginTests : IDisposable
    {
        readonly BackupJobTests env = new BackupJobTests();
        readonly string app, work;

        public PluginTests()
        {
            app = Field<string>(env, "app");
            work = Path.GetDirectoryName(app);
            // Mono keeps the plug-in keys that an earlier test wrote open: their folders must stand when a test writes them
            foreach (string k in new[] { "exchange server", "exchange server(vss)" })
                Directory.CreateDirectory(Path.Combine(work, "reg", "LocalMachine", "software", "quantum tech, inc.", "remote backup", "plugins", k));
        }

        public void Dispose() { env.Dispose(); }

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

        /// <summary>Adds the plug-in row to set 1 and runs the session's scan part for it: the rows the plug-in put in the catalog.</summary>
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

        /// <summary>Hyper-V (Process_Hyperv): the machine that the PowerShell stand-in holds is exported and its disk catalogued.</summary>
        [Fact]
        public void HypervMachineIsExportedAndCatalogued()
        {
            string store = Path.Combine(work, "hv"), disks = Path.Combine(work, "VM1-disks"), id = Guid.NewGuid().ToString().ToUpper();
            Directory.CreateDirectory(Path.Combine(store, id));
            Directory.CreateDirectory(disks);
            File.WriteAllText(Path.Combine(store, id, id + ".vmcx"), "Name=VM1\nDisks=" + disks);
            File.WriteAllText(Path.Combine(disks, "vm1.vhdx"), "disk data");
            Environment.SetEnvironmentVariable("HYPERV_VM_STORE", store);
            DataTable cat = RunPlugin("VM1", ".vhdx");
            Assert.True(cat.Rows.Cast<DataRow>().Any(r => (string)r["Plugin"] == "Hyperv" && ((string)r["Filename"]).EndsWith("vm1.vhdx") && File.Exists((string)r["Filename"])), Logs());
        }

        /// <summary>VMware (Process_VMware): rbVMBackup.exe "&lt;vmx&gt;$$$&lt;folder&gt;" clones the machine that the VMware stand-in holds,
        /// VMInstances.ini reports it done, and the clone's files are catalogued.</summary>
        [Fact]
        public void VMwareMachineIsClonedAndCatalogued()
        {
            string vms = Path.Combine(work, "vms"), bin = Path.GetDirectoryName(new Uri(typeof(PluginTests).Assembly.CodeBase).LocalPath), vmx = Path.Combine(vms, "Win7", "Win7.vmx");
            Directory.CreateDirectory(Path.GetDirectoryName(vmx));
            File.WriteAllText(vmx, ".encoding = \"UTF-8\"\ndisplayName = \"Windows 7\"\nmemsize = \"2048\"\n");
            // a disk of a real machine's size: its copy outlasts rbVMBackup's first status look (100 ms), as a real clone does
            using (FileStream disk = File.Create(Path.Combine(vms, "Win7", "Win7.vmdk"))) disk.SetLength(512L << 20);
            File.Copy(Path.Combine(bin, "rbVMBackup.exe"), Path.Combine(app, "rbVMBackup.exe"));
            Environment.SetEnvironmentVariable("VMWARE_VM_FOLDER", vms);
            Environment.SetEnvironmentVariable("MONO_PATH", bin);
            // rbVMBackup cancels the clone once no rbclient process runs: stand in for the running client
            File.Copy("/bin/sleep", Path.Combine(work, "rbclient"));
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(work, "rbclient")).WaitForExit();
            using (System.Diagnostics.Process rbclient = System.Diagnostics.Process.Start(Path.Combine(work, "rbclient"), "300"))
                try
                {
                    DataTable cat = RunPlugin(vmx, ".vmx");
                    Assert.True(cat.Rows.Cast<DataRow>().Any(r => (string)r["Plugin"] == "VMBackup" && ((string)r["Filename"]).EndsWith("Win7.vmdk") && File.Exists((string)r["Filename"])), Logs());
                }
                finally { rbclient.Kill(); }
        }

        /// <summary>Exchange mailboxes (Process_ExchangeServer_Mailboxes): RBExch2010.session, with the connection saved in the
        /// Exchange plug-in settings, exports the mailbox of the PowerShell stand-in's organisation and the .pst is catalogued.</summary>
        [Fact]
        public void ExchangeMailboxIsExportedAndCatalogued()
        {
            string store = Path.Combine(work, "exch");
            Directory.CreateDirectory(Path.Combine(store, "Servers", "tmp", "DB01", "Alice", "Inbox"));
            File.WriteAllText(Path.Combine(store, "Servers", "tmp", "DB01", "Alice", "Inbox", "1.eml"), "mail of Alice");
            File.WriteAllText(Path.Combine(store, "Accounts.txt"), "corp.local\\admin=Secret1\n");
            // the server "tmp": its share \\tmp\ExchTemp is /tmp/ExchTemp under MONO_IOMAP
            Directory.CreateDirectory("/tmp/ExchTemp");
            Environment.SetEnvironmentVariable("EXCHANGE_STORE", store);
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server"))
            {
                k.SetValue("ExchServer", "tmp");
                k.SetValue("ExchUser", "corp.local\\admin");
                k.SetValue("ExchPassword", RBCommon.RKey.StringEncrypt("Secret1"));
            }
            DataTable cat = RunPlugin("C:\\Exchange Server\\MailBoxes\\Alice", ".rbexag");
            Assert.True(cat.Rows.Cast<DataRow>().Any(r => (string)r["Plugin"] == "Exchange Server" && ((string)r["Filename"]).EndsWith("Alice.pst")), Logs());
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

        /// <summary>SQL Server (Process_SQL_Plugin_Files): the database of the SQL Server stand-in is backed up through SQLBackupAgent
        /// to a .rbsql (a .bak) in the temp folder, catalogued, and the .bak restores with its rows.</summary>
        [Fact]
        public void SqlServerDatabaseIsBackedUpToABakThatRestores()
        {
            Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.Combine(work, "sqlserver"));
            using (System.Data.SqlClient.SqlConnection c = new System.Data.SqlClient.SqlConnection("Server=(local);Integrated security=SSPI;database=master"))
            {
                c.Open();
                new System.Data.SqlClient.SqlCommand("CREATE DATABASE SALES", c).ExecuteNonQuery();
                c.ChangeDatabase("SALES");
                new System.Data.SqlClient.SqlCommand("CREATE TABLE Orders (ID int, Item nvarchar(50)); INSERT INTO Orders VALUES (1, N'pen')", c).ExecuteNonQuery();
            }
            Sql("UPDATE [SetNames] SET [SQLInstance] = '(local)', [SQLUser] = '', [SQLPass] = ''");
            DataTable cat = RunPlugin("SALES.rbsql", ".rbsql");
            DataRow row = cat.Rows.Cast<DataRow>().FirstOrDefault(r => (string)r["Plugin"] == "SQL Server");
            Assert.True(row != null && File.Exists((string)row["Filename"]), Logs());
            // a full recovery model database: the full backup and its log travel zipped together (.rbsqlx)
            string bak = Path.Combine(work, "F-SALES.bak");
            using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead((string)row["Filename"]))
                using (Stream z = zip.Entries.Single(e => e.Name == "F-SALES.rbsql").Open()) using (Stream f = File.Create(bak)) z.CopyTo(f);
            using (System.Data.SqlClient.SqlConnection c = new System.Data.SqlClient.SqlConnection("Server=(local);Integrated security=SSPI;database=master"))
            {
                c.Open();
                new System.Data.SqlClient.SqlCommand("RESTORE DATABASE SALES2 FROM DISK = '" + bak + "'", c).ExecuteNonQuery();
                c.ChangeDatabase("SALES2");
                Assert.Equal("pen", new System.Data.SqlClient.SqlCommand("SELECT Item FROM Orders WHERE ID = 1", c).ExecuteScalar());
            }
        }

        // the database plug-ins: Debian's servers, started here on a free loopback port in temp folders

        static int FreePort()
        {
            System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Runs a program (as user when given, through runuser) to its end; its output when it fails.</summary>
        static void Exec(string user, string exe, string args)
        {
            System.Diagnostics.ProcessStartInfo psi = user == null ? new System.Diagnostics.ProcessStartInfo(exe, args) : new System.Diagnostics.ProcessStartInfo("runuser", "-u " + user + " -- " + exe + " " + args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = psi.RedirectStandardError = true;
            using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
            {
                System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000) && p.ExitCode == 0, exe + " " + args + "\n" + output + err.Result);
            }
        }

        /// <summary>The dump tool's folder as the Windows service's ImagePath names it (the code takes mysqldump.exe / pg_dump.exe beside it).</summary>
        string ToolFolder(string service, string imagePath, string tool, string target)
        {
            string dir = Path.Combine(work, "tools");
            Directory.CreateDirectory(dir);
            Exec(null, "ln", "-s " + target + " \"" + Path.Combine(dir, tool) + "\"");
            using (Microsoft.Win32.RegistryKey k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + service))
                k.SetValue("ImagePath", string.Format(imagePath, dir));
            return dir;
        }

        static string Enc(string s) => new RBSysLibNet82.cCryptoSys().stringEncrypt(s, "DECRYPTION_KEY_PLACEHOLDER");

        /// <summary>MySQL (Process_Other_SQL_Plugins): mysqldump dumps the database that the test made on MariaDB into the set's .mysql file.</summary>
        [Fact]
        public void MySqlDatabaseIsDumpedAndCatalogued()
        {
            string data = Path.Combine(work, "mysql"), port = FreePort().ToString(), dump = Path.Combine(app, "Temp", "MySQL", "shop.mysql");
            Exec(null, "mariadb-install-db", "--no-defaults --datadir=" + data + " --user=root --auth-root-authentication-method=normal");
            System.Diagnostics.Process server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mariadbd", "--no-defaults --datadir=" + data + " --user=root --port=" + port +
                " --bind-address=127.0.0.1 --skip-name-resolve --socket=" + Path.Combine(data, "sock") + " --pid-file=" + Path.Combine(data, "pid")) { UseShellExecute = false, RedirectStandardError = true });
            try
            {
                for (int i = 0; i < 60 && !File.Exists(Path.Combine(data, "sock")); i++) System.Threading.Thread.Sleep(500);
                Exec(null, "mariadb", "-h127.0.0.1 -P" + port + " -uroot -e \"CREATE DATABASE shop; CREATE TABLE shop.items (id int, name varchar(20)); INSERT INTO shop.items VALUES (1, 'pen'); " +
                    "CREATE USER 'rb'@'127.0.0.1' IDENTIFIED BY 'Secret1'; GRANT ALL ON *.* TO 'rb'@'127.0.0.1'\"");
                Environment.SetEnvironmentVariable("MYSQL_TCP_PORT", port);
                ToolFolder("MYSQL80", "\"{0}/mysqld.exe\" --defaults-file=my.ini MySQL80", "mysqldump.exe", "/usr/bin/mysqldump");
                Directory.CreateDirectory(Path.GetDirectoryName(dump));
                Sql("UPDATE [SetNames] SET [MySQLInstance] = '127.0.0.1', [MySQLUser] = '" + Enc("rb") + "', [MySQLPass] = '" + Enc("Secret1") + "', [MySQLPort] = '" + port + "'");
                DataTable cat = RunPlugin(dump, ".mysql");
                Assert.True(cat.Rows.Cast<DataRow>().Any(r => (string)r["Plugin"] == "MySQL" && (string)r["Filename"] == dump), Logs());
                Assert.Contains("INSERT INTO `items` VALUES", File.ReadAllText(dump));
            }
            finally { server.Kill(); server.WaitForExit(); }
        }

        /// <summary>PostgreSQL (Process_Other_SQL_Plugins): pg_dump dumps the database that the test made into a tar archive, the set's .pgsql file.</summary>
        [Fact]
        public void PostgreSqlDatabaseIsDumpedAndCatalogued()
        {
            string bin = Directory.GetDirectories("/usr/lib/postgresql").OrderBy(d => d).Last() + "/bin", port = FreePort().ToString(), dump = Path.Combine(app, "Temp", "PostgreSQL", "shop.pgsql");
            // PostgreSQL runs as a user that is not root: its cluster sits in a folder of its own
            string pg = Path.Combine(Path.GetTempPath(), "pg_" + Guid.NewGuid().ToString("N")), user = Environment.UserName == "root" ? "postgres" : null;
            Directory.CreateDirectory(pg);
            File.WriteAllText(Path.Combine(pg, "pw"), "Secret1");
            if (user != null) Exec(null, "chown", "-R " + user + " " + pg);
            Exec(user, bin + "/initdb", "-D " + pg + "/data -U rb --auth=md5 --pwfile=" + pg + "/pw");
            Exec(user, bin + "/pg_ctl", "-D " + pg + "/data -l " + pg + "/log -w start -o \"-p " + port + " -k " + pg + " -c listen_addresses=127.0.0.1\"");
            try
            {
                Environment.SetEnvironmentVariable("PGPASSWORD", "Secret1");
                Exec(null, bin + "/createdb", "-h 127.0.0.1 -p " + port + " -U rb shop");
                Exec(null, bin + "/psql", "-h 127.0.0.1 -p " + port + " -U rb -d shop -c \"CREATE TABLE items (id int, name text); INSERT INTO items VALUES (1, 'pen')\"");
                Environment.SetEnvironmentVariable("PGPASSWORD", null);
                ToolFolder("postgresql-x64-15", "\"{0}/pg_ctl.exe\" runservice -N \"postgresql-x64-15\"", "pg_dump.exe", bin + "/pg_dump");
                Directory.CreateDirectory(Path.GetDirectoryName(dump));
                Sql("UPDATE [SetNames] SET [PSQLInstance] = '127.0.0.1', [PSQLUser] = '" + Enc("rb") + "', [PSQLPass] = '" + Enc("Secret1") + "', [PSQLPort] = '" + port + "'");
                DataTable cat = RunPlugin(dump, ".pgsql");
                Assert.True(cat.Rows.Cast<DataRow>().Any(r => (string)r["Plugin"] == "PostgreSQL" && (string)r["Filename"] == dump), Logs());
                // a tar archive (-F t) holding the table's rows
                Assert.Contains("1\tpen", File.ReadAllText(dump));
            }
            finally
            {
                Exec(user, bin + "/pg_ctl", "-D " + pg + "/data -m immediate stop");
                Directory.Delete(pg, true);
            }
        }
    }
}
