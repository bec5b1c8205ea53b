/*
 * Drives RBSyncPurge.Start_Sync end to end: each test writes the registry settings and a fresh
 * catalog, starts an FTP server on loopback over a temp storage folder, describes a set's schedule
 * and backup history, runs one sync for the newest set, and compares what is left on the server,
 * in the catalog and in the log. Schedule, Versions and Sql feed data in; ServerFiles and
 * CatalogFiles read both outcomes back sorted by name so they compare as arrays. Every test owns a
 * folder tree under a GUID, removed in Dispose after the server stops.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RBCommon;
using Xunit;

namespace RBSyncPurge.Tests
{
    // RBSyncPurge.Start_Sync as 014's sync timer runs it: the settings in the registry (HKLM, as the installer leaves
    // them), the catalog backup.mdb in the client folder, and the backup server stand-in on loopback.
    public class SyncPurgeTests : IDisposable
    {
        const string Settings = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings";
        /// <summary>
        /// A GUID per instance, and xUnit builds a new instance for each test, so no two tests
        /// share files.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "sp-" + Guid.NewGuid().ToString("N"));
        readonly string storage, client, mdb;
        readonly BackupServer.FtpServer server;

        public SyncPurgeTests()
        {
            storage = Path.Combine(work, "server");
            client = Path.Combine(work, "client");
            Directory.CreateDirectory(storage);
            Directory.CreateDirectory(client);
            // The server's account file holds the login, password and group that the Preferences
            // row below stores encrypted.
            File.WriteAllText(Path.Combine(storage, "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\n");
            // Started with port 0; whatever port it reports through server.Port is written into
            // Preferences as FTPPort.
            server = new BackupServer.FtpServer(storage, 0);
            server.Start();
            // Every test rewrites the shared HKLM settings key, so LocalTransferPath returns to
            // empty here after the mirror test sets it.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
            {
                k.SetValue("ApplicationFolder", client);
                k.SetValue("LogFolder", client);
                k.SetValue("NP_BackupLog", "Backup.log");
                k.SetValue("DBType", "0");
                k.SetValue("LogLevel", "1");
                k.SetValue("LocalTransferPath", "");
                k.Flush();
            }
            // These statics carry over between tests in the same process, so the database type,
            // INI path and purge and selection counters are reset before each run.
            DBConn.DB_Type = 0;
            BackupSetUp_INI_Info.BackupSetUpINI_Path = "";
            Counter.Files_Purged = 0;
            Counter.Files_Selected = 0;
            DESBytes.clsDESBytes des = new DESBytes.clsDESBytes();
            // Login, password, server address and group go into Preferences encrypted with
            // clsDESBytes; the port and TempPath are stored as plain text.
            Func<string, string> enc = s => des.EncryptBYTES(ref s);
            // the catalog as rbClient creates it, with a set and the registration's login
            mdb = ClientCatalog.Create(client);
            // Set 1, named Docs, is the set that every Schedule and Versions row refers to.
            Sql("INSERT INTO [SetNames]([ID], [Name], [PType], [BUType]) VALUES (1, 'Docs', 0, 1)",
                "UPDATE [Preferences] SET [FTPLogin] = '" + enc("alice") + "', [FTPPassword] = '" + enc("s3cret") + "', [ServerURL] = '"
                    + enc("127.0.0.1") + "', [FTPPort] = '" + server.Port + "', [Authentication] = '" + enc("grp1") + "', [TempPath] = '" + client + "'");
        }

        /// <summary>The set's schedule: Permanent, PurgeDays, SetsOnServer, Purge, PurgeDeleted, BackupLocation, KLVersion.</summary>
        void Schedule(string values) => Sql("INSERT INTO [Schedule]([SetNameID], [Permanent], [PurgeDays], [SetsOnServer], [Purge], [PurgeDeleted], [BackupLocation], [KLVersion]) VALUES (1, " + values + ")");

        public void Dispose()
        {
            server.Stop();
            // An IOException while removing the tree is ignored so that cleanup never fails a
            // test.
            try { Directory.Delete(work, true); } catch (IOException) { }
        }

        void Sql(params string[] sql)
        {
            // Each call opens its own connection, and all statements of one call run on it in
            // order.
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + mdb + "; Mode=16"))
            {
                c.Open();
                foreach (string s in sql) new OleDbCommand(s, c).ExecuteNonQuery();
            }
        }

        DataTable Query(string sql)
        {
            DataTable dt = new DataTable();
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + mdb + "; Mode=16"))
                new OleDbDataAdapter(sql, c).Fill(dt);
            return dt;
        }

        // Backup sets S1 (oldest) .. Scount, run daily up to yesterday; each holds one version of the file, on the server too.
        void Versions(int count, string filename = @"C:\data\f.txt")
        {
            // For count 4: n=1 is dated four days ago with extension S1, and n=4 is yesterday with
            // S4, the set the tests pass to Start_Sync.
            for (int n = 1; n <= count; n++)
            {
                // Formatted with the invariant culture and wrapped in # as a Jet date literal, so
                // the SQL reads the same under any locale.
                string ext = "S" + n, date = "#" + DateTime.Now.AddDays(n - count - 1).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "#";
                // One audit row and one catalog row per set, the catalog row named Fn.rbz;
                // PrepSize 4 matches the four bytes of data written to the server file below.
                Sql("INSERT INTO [BackupAudit]([SetNameID], [DateStamp], [Extension], [SubFolder], [Status], [Transferred], [Skipped], [Permanent], [StartTimeStamp]) VALUES (1, " + date + ", '" + ext + "', '" + ext + "', 2, 1, 0, 'False', " + date + ")",
                    "INSERT INTO [Catalog]([SetNameID], [Filename], [Extension], [LPathID], [Storename], [CloudBackupLocation], [PrepSize], [SubFolder], [BackupLocation], [DateStamp], [Patch], [Split], [SplitCount], [Status], [PlugIn]) "
                    + "VALUES (1, '" + filename + "', '" + ext + "', 0, 'F" + n + ".rbz', '', 4, '" + ext + "', '1000', " + date + ", '0', 0, 0, 2, '')");
                // The server keeps each set's files in a subfolder named after its extension,
                // under the login's folder.
                Directory.CreateDirectory(Path.Combine(storage, "alice", ext));
                File.WriteAllText(Path.Combine(storage, "alice", ext, "F" + n + ".rbz"), "data");
            }
        }

        string[] ServerFiles()
        {
            // Only .rbz names are compared, sorted and across all set folders, so a file renamed
            // with a ##DELETE## prefix still shows up.
            return Directory.GetFiles(Path.Combine(storage, "alice"), "*.rbz", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(x => x).ToArray();
        }

        string[] CatalogFiles()
        {
            // Sorted by Storename so the arrays compare in order, F1.rbz before F2.rbz.
            return Query("SELECT [Storename] FROM [Catalog] ORDER BY [Storename]").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        [Fact]
        public void KeepLastTwoVersionsPurgesTheTwoOldest()
        {
            // keep 1 day, then the last 2 versions (KLV)
            Schedule("1, 1, 0, 'Only Server', 0, '1000', 2");
            // S1 and S2 are four and three days old, past the one-day limit, and are the two
            // oldest of four versions, so both go.
            Versions(4);
            Assert.True(new RBSyncPurge().Start_Sync(1, "S4"));
            Assert.Equal(new[] { "F3.rbz", "F4.rbz" }, ServerFiles());
            Assert.Equal(new[] { "F3.rbz", "F4.rbz" }, CatalogFiles());
            // The purge count lands in the NP_BackupLog file inside the log folder set in the
            // constructor.
            Assert.Contains("Purged: 2", File.ReadAllText(Path.Combine(client, "Backup.log")));
        }
   
        [Fact]
        public void PurgeOnAllLocationsAlsoDeletesLocalMirrorCopies()
        {
            string mirror = Path.Combine(work, "mirror");
            // Mirror copies are laid out under LocalTransferPath in one subfolder per set, as the
            // loop below builds them.
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings)) k.SetValue("LocalTransferPath", mirror);
            Schedule("1, 1, 0, 'All', 0, '1100', 2");
            Versions(4);
            // Gives every catalog row the schedule's location value, so the All purge reaches the
            // mirror as well as the server.
            Sql("UPDATE [Catalog] SET [BackupLocation] = '1100', [CloudBackupLocation] = '00000'");
            for (int n = 1; n <= 4; n++)
            {
                Directory.CreateDirectory(Path.Combine(mirror, "S" + n));
                File.WriteAllText(Path.Combine(mirror, "S" + n, "F" + n + ".rbz"), "data");
            }
            Assert.True(new RBSyncPurge().Start_Sync(1, "S4"));
            Assert.Equal(new[] { "F3.rbz", "F4.rbz" }, ServerFiles());
            // The mirror loses the same two oldest versions as the server.
            Assert.Equal(new[] { "F3.rbz", "F4.rbz" }, Directory.GetFiles(mirror, "*.rbz", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(x => x));
        }

        [Fact]
        public void SetsRuleRetainsOneMoreVersionThanKeepLast()
        {
            // keep 1 set, then the last 2 versions: after the two KLV versions the next one still counts for the sets rule
            Schedule("1, 0, 1, 'Only Server', 0, '1000', 2");
            Versions(4);
            Assert.True(new RBSyncPurge().Start_Sync(1, "S4"));
            // Worked through: F4 and F3 are kept as the last two versions, then F2 for the one-set
            // rule, and only F1 goes.
            Assert.Equal(new[] { "F2.rbz", "F3.rbz", "F4.rbz" }, ServerFiles());
            Assert.Equal(new[] { "F2.rbz", "F3.rbz", "F4.rbz" }, CatalogFiles());
            // no set is permanent: the kept versions stay in their own sets
            Assert.Equal(new[] { "S2", "S3", "S4" }, Query("SELECT [Extension] FROM [Catalog] ORDER BY [Storename]").Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        [Fact]
        public void SetsRuleWithoutKeepLastKeepsTheNewestSets()
        {
            // no KLV, keep 2 sets: the two newest backups stay, the two oldest go
            Schedule("0, 0, 2, 'Only Server', 0, '1000', 0");
            Versions(4);
            Assert.True(new RBSyncPurge().Start_Sync(1, "S4"));
            Assert.Equal(new[] { "F3.rbz", "F4.rbz" }, ServerFiles());
            Assert.Equal(new[] { "F3.rbz", "F4.rbz" }, CatalogFiles());
        }

        [Fact]
        public void PurgeIfDeletedRemovesVersionsOfFilesGoneFromDisk()
        {
            // keep 10 sets and 2 versions, purge if deleted; the folder client\data is marked for backup
            Schedule("1, 0, 10, 'Only Server', 1, '1000', 2");
            // Adds client\data to set 1's selection, so the files catalogued under it are checked
            // against the disk.
            Sql("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [Type], [Status]) VALUES (1, '" + client + "', 'data', '2', '2')");
            string data = client + "\\data\\";
            Directory.CreateDirectory(Path.Combine(client, "data"));
            File.WriteAllText(Path.Combine(client, "data", "kept.txt"), "here");
            // S1 backs up gone.txt, which is never created on disk.
            Versions(1, data + "gone.txt");
            // The server file and catalog row become G1.rbz so the next Versions call can write
            // F1.rbz for kept.txt without overwriting it.
            File.Move(Path.Combine(storage, "alice", "S1", "F1.rbz"), Path.Combine(storage, "alice", "S1", "G1.rbz"));
            Sql("UPDATE [Catalog] SET [Storename] = 'G1.rbz'");
            // kept.txt gets its own S1 row and server file F1.rbz, and it exists on disk.
            Versions(1, data + "kept.txt");
            Assert.True(new RBSyncPurge().Start_Sync(1, "S2"));
            // Only G1.rbz, the version of the missing file, is purged from both the catalog and
            // the server.
            Assert.Equal(new[] { "F1.rbz" }, CatalogFiles());
            Assert.Equal(new[] { "F1.rbz" }, ServerFiles());
        }

        [Fact]
        public void PurgeIfDeletedKeepsTheVersionsOfAFileOnDiskWhenTheSelectionCannotBeRead()
        {
            // purge if deleted after a backup S2 that did not copy kept.txt again; the catalog's BackupSet (the selection)
            // cannot be read, and kept.txt is still on disk
            Schedule("1, 0, 10, 'Only Server', 1, '1000', 2");
            Sql("DROP TABLE [BackupSet]");
            Directory.CreateDirectory(Path.Combine(client, "data"));
            File.WriteAllText(Path.Combine(client, "data", "kept.txt"), "here");
            Versions(1, client + "\\data\\kept.txt");
            Assert.True(new RBSyncPurge().Start_Sync(1, "S2"));
            Assert.Equal(new[] { "F1.rbz" }, CatalogFiles());
            Assert.Equal(new[] { "F1.rbz" }, ServerFiles());
        }

        [Fact]
        public void PurgeIfDeletedKeepsAFileOfAMarkedFolderWhoseNameStartsWithAnUnmarkedOne()
        {
            // client\data is unmarked, client\data2 marked; data2\kept.txt is on disk and the backup S2 did not copy it again
            Schedule("1, 0, 10, 'Only Server', 1, '1000', 2");
            // The two rows differ only in name and Status, and client\data is a string prefix of
            // client\data2, so a folder match must stop at a separator for kept.txt to stay.
            Sql("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [Type], [Status]) VALUES (1, '" + client + "', 'data', '2', '1')",
                "INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [Type], [Status]) VALUES (1, '" + client + "', 'data2', '2', '2')");
            Directory.CreateDirectory(Path.Combine(client, "data2"));
            File.WriteAllText(Path.Combine(client, "data2", "kept.txt"), "here");
            Versions(1, client + "\\data2\\kept.txt");
            Assert.True(new RBSyncPurge().Start_Sync(1, "S2"));
            Assert.Equal(new[] { "F1.rbz" }, CatalogFiles());
        }

        [Fact]
        public void RenameModeRenamesOnServerInsteadOfDeleting()
        {
            // RenameInSync in BackupSetUp.ini makes purged server files get a ##DELETE## prefix
            // instead of being deleted.
            File.WriteAllText(Path.Combine(client, "BackupSetUp.ini"), "[NGClient]\r\nRenameInSync=True\r\n");
            Schedule("1, 1, 0, 'Only Server', 0, '1000', 2");
            Versions(3);
            // Three daily sets, one day and two versions kept: only F1 goes, renamed on the server
            // but removed from the catalog.
            Assert.True(new RBSyncPurge().Start_Sync(1, "S3"));
            Assert.Equal(new[] { "##DELETE##F1.rbz", "F2.rbz", "F3.rbz" }, ServerFiles());
            Assert.Equal(new[] { "F2.rbz", "F3.rbz" }, CatalogFiles());
        }

        [Fact]
        public void SplitPartTheServerFailsToRemoveStaysCatalogued()
        {
            // no KLV, keep 2 sets: the oldest version, split in two parts, is purged; in rename mode the second part's
            // ##DELETE## name is already taken on the server, so that part stays there
            File.WriteAllText(Path.Combine(client, "BackupSetUp.ini"), "[NGClient]\r\nRenameInSync=True\r\n");
            Schedule("0, 0, 2, 'Only Server', 0, '1000', 0");
            Versions(3);
            string s1 = Path.Combine(storage, "alice", "S1");
            // F1.rbz itself is removed from S1, so its data exists only as the two parts.
            File.Delete(Path.Combine(s1, "F1.rbz"));
            Sql("UPDATE [Catalog] SET [Split] = True, [SplitCount] = 2 WHERE [Storename] = 'F1.rbz'");
            foreach (string part in new[] { "F1.rbz.001", "F1.rbz.002" })
            {
                // Each Split_Data row is tied to F1's catalog row through CatID, with SplitSize 2
                // matching the two-character part files.
                Sql("INSERT INTO [Split_Data]([CatID], [StoreName], [SplitSize]) SELECT [ID], '" + part + "', 2 FROM [Catalog] WHERE [Storename] = 'F1.rbz'");
                File.WriteAllText(Path.Combine(s1, part), "da");
            }
            // Takes the name the second part would be renamed to, so renaming F1.rbz.002 cannot
            // complete.
            File.WriteAllText(Path.Combine(s1, "##DELETE##F1.rbz.002"), "old");
            Assert.True(new RBSyncPurge().Start_Sync(1, "S3"));
            // The part that failed keeps its own name, and its Split_Data row and F1's catalog row
            // stay, so the part remains traceable.
            Assert.True(File.Exists(Path.Combine(s1, "F1.rbz.002")));
            Assert.Equal(new[] { "F1.rbz.002" }, Query("SELECT [StoreName] FROM [Split_Data]").Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            Assert.Equal(new[] { "F1.rbz", "F2.rbz", "F3.rbz" }, CatalogFiles());
        }

        [Fact]
        public void StatusMessageReportsTheRun()
        {
            // Created holding only the BCComplete section; the run adds its SyncStatus line to
            // this file.
            File.WriteAllText(Path.Combine(client, "BCComplete.ini"), "[BCComplete]\r\n");
            Schedule("1, 1, 0, 'Only Server', 0, '1000', 2");
            Versions(2);
            RBSyncPurge sync = new RBSyncPurge();
            sync.Start_Sync(1, "S2");
            // Status_Message holds the text of the last status, and the same text is written as
            // SyncStatus in BCComplete.ini.
            Assert.Equal("Synchronization Complete...", sync.Status_Message);
            Assert.Contains("SyncStatus=Synchronization Complete...", File.ReadAllText(Path.Combine(client, "BCComplete.ini")));
        }
    }
}
