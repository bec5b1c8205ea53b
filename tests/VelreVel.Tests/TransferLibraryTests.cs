/*
 * Exercises TransferLibrary end to end against an in-process BackupServer.FtpServer, giving each
 * test its own temp folder with a server storage side and a client side. The constructor writes
 * the account file and starts the server, and Dispose stops it and removes the folder. Single-call
 * tests connect and check login, upload, resume, server-side verify/rename/list/delete and the
 * session-info round trip. The Batch helper builds a batch database and cached files, starts
 * TransferProcess, whose loop keeps running after the call returns, and polls ST_TransferStatus;
 * optional setup and during hooks let a test change settings or act while the loop runs. Outcomes
 * are read back from server storage, Transfer.log and the Access databases through Jet OLE DB.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using VelreVel;
using Xunit;

namespace VelreVel.Tests
{
    // TransferLibrary as 014 drives it (frmBackupProgress.RCDProcess.cs), against the backup server stand-in on a
    // free loopback port.
    public class TransferLibraryTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per instance; xUnit builds a new class instance for every test, so
        /// no two tests share files or a server.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), "vv-" + Guid.NewGuid().ToString("N"));
        readonly string storage, client;
        readonly BackupServer.FtpServer server;

        public TransferLibraryTests()
        {
            storage = Path.Combine(work, "server");
            client = Path.Combine(work, "client");
            Directory.CreateDirectory(storage);
            Directory.CreateDirectory(client);
            // The account file goes in before the server starts; tests that rewrite it later with
            // another Status see the new value at their next login, which the trial-expired tests
            // rely on.
            SetAccount("Active");
            // Port 0 lets the server take any free port, and NewTransfer reads the chosen number
            // back from server.Port.
            server = new BackupServer.FtpServer(storage, 0);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
            // An IOException from a file still held open is swallowed so cleanup never fails a
            // test; the folder is then left in temp.
            try { Directory.Delete(work, true); } catch (IOException) { }
        }

        void SetAccount(string status)
        {
            // One account whose password and group match NewTransfer's defaults; only Status
            // varies between tests.
            File.WriteAllText(Path.Combine(storage, "accounts.ini"), "[alice]\nPassword=s3cret\nAccount=grp1\nStatus=" + status + "\n");
        }

        /// <summary>
        /// Returns an empty string until Transfer.log exists, so Contains checks on it fail or keep
        /// polling instead of throwing.
        /// </summary>
        string Log { get { return File.Exists(Path.Combine(client, "Transfer.log")) ? File.ReadAllText(Path.Combine(client, "Transfer.log")) : ""; } }

        TransferLibrary NewTransfer(string password = "s3cret")
        {
            // ST_LOGFolder is the client folder so Transfer.log lands where Log reads it; MDBPath
            // plus MDBName name the client catalog, client\backup.mdb, that the batch tests query.
            return new TransferLibrary
            {
                serverURL = "127.0.0.1",
                ServerPort = server.Port.ToString(),
                Username = "alice",
                Password = password,
                AccountGroup = "grp1",
                Version = "14.0",
                MDBPath = client + "\\",
                MDBName = "backup.mdb",
                ST_LOGFolder = client,
                Throttle = 0,
                ST_LogSize = 10000000,
                Timeout = 30,
                strNpLog = "True",
            };
        }

        /// <summary>
        /// Writes the text into the client folder and returns the full path, used as the local
        /// source of an upload.
        /// </summary>
        string Put(string name, string text)
        {
            string f = Path.Combine(client, name);
            File.WriteAllText(f, text);
            return f;
        }

        [Fact]
        public void ConnectFTPLogsInAndUploadsIntoAccountFolder()
        {
            TransferLibrary t = NewTransfer();
            Assert.True(t.ConnectFTP());
            // An active account leaves the quota error empty; compare the 334 text set for an
            // expired trial.
            Assert.Equal("", t.ST_ServerQuotaError);
            Assert.True(t.DoMakeDirectory("set1"));
            Assert.True(t.TC_TransferFiletoServer(Put("a.dat", "hello"), "set1", "a.dat", 0, 30, "a.dat", 5));
            // The upload lands under the account's own folder in server storage, below the set
            // folder made just before.
            Assert.Equal("hello", File.ReadAllText(Path.Combine(storage, "alice", "set1", "a.dat")));
            Assert.True(t.TC_VerifyFileinServer("set1", "a.dat", 5));
        }

        [Fact]
        public void WrongPasswordIsRefusedWith530()
        {
            TransferLibrary t = NewTransfer("wrong");
            t.ConnectFTP();
            // The refusal shows in the log; ConnectFTP's return value is checked separately in
            // RefusedLoginIsNotReportedAsConnected.
            Assert.Contains("Response : 530 Login incorrect.", Log);
            Assert.False(t.TC_TransferFiletoServer(Put("a.dat", "x"), "", "a.dat", 0, 30, "a.dat", 1));
            // No account folder is created on the server after the refused login.
            Assert.False(Directory.Exists(Path.Combine(storage, "alice")));
        }

        [Fact]
        public void TrialExpiredLoginReports334()
        {
            SetAccount("TrialExpired");
            TransferLibrary t = NewTransfer();
            t.ConnectFTP();
            // An expired trial is reported through both quota error properties with the same text.
            Assert.Equal("334 Trial Expired.", t.ST_ServerQuotaError);
            Assert.Equal("334 Trial Expired.", t.TC_ServerQuotaError);
        }

        [Fact]
        public void RefusedLoginIsNotReportedAsConnected()
        {
            Assert.False(NewTransfer("wrong").ConnectFTP());
            SetAccount("TrialExpired");
            // Right password, but Status TrialExpired still makes ConnectFTP return false.
            Assert.False(NewTransfer().ConnectFTP());
        }

        [Fact]
        public void LoopThatCannotConnectEndsDisconnected()
        {
            // no server to connect to: ConnectHSFTP gives up at once
            TransferLibrary t = NewTransfer();
            t.serverURL = "";
            // TransferProcess returns true even with nothing to reach; the outcome is only known
            // after the loop logs its end marker, polled here for up to 30 seconds.
            Assert.True(t.TransferProcess());
            Stopwatch sw = Stopwatch.StartNew();
            while (!Log.Contains("StartTransfer(). --> End") && sw.Elapsed.TotalSeconds < 30) Thread.Sleep(100);
            Assert.Equal("Disconnected", t.ST_TransferStatus);
        }

        [Fact]
        public void LoginTokenStaysOutOfTheLog()
        {
            // The token sits in BackupSetUp.ini in the client folder; with ST_WKey set, login
            // picks it up, and the log must show only the masked name, never the token.
            Put("BackupSetUp.ini", "[NGClient]\r\nToken=tok4711\r\n");
            TransferLibrary t = NewTransfer();
            t.ST_WKey = true;
            Assert.True(t.ConnectFTP());
            Assert.DoesNotContain("tok4711", Log);
            Assert.Contains("sEncryptedName : ********", Log);
        }
   
        [Fact]
        public void UploadResumesAfterPartialRemoteFile()
        {
            // 200000 bytes from a fixed seed, so every run uses the same data.
            byte[] all = new byte[200000];
            new Random(2).NextBytes(all);
            string local = Path.Combine(client, "big.dat");
            File.WriteAllBytes(local, all);
            TransferLibrary t = NewTransfer();
            Assert.True(t.ConnectFTP());
            // what a dropped upload left on the server
            Directory.CreateDirectory(Path.Combine(storage, "alice", "set1"));
            // The server already holds the first 70000 bytes, so 130000 bytes are missing when the
            // upload starts.
            File.WriteAllBytes(Path.Combine(storage, "alice", "set1", "big.dat"), all.Take(70000).ToArray());
            // The last argument is the full expected size; the next assertion demands the server
            // file equal all 200000 local bytes.
            Assert.True(t.TC_TransferFiletoServer(local, "set1", "big.dat", 0, 30, local, all.Length));
            Assert.Equal(all, File.ReadAllBytes(Path.Combine(storage, "alice", "set1", "big.dat")));
        }

        [Fact]
        public void SyncVerifyRenameListAndDeleteOnServer()
        {
            string folder = Path.Combine(storage, "alice", "set1");
            Directory.CreateDirectory(folder);
            // Sizes 5 and 2 bytes are what the verify calls and the listing below are checked
            // against.
            File.WriteAllText(Path.Combine(folder, "f1.dat"), "12345");
            File.WriteAllText(Path.Combine(folder, "f2.dat"), "ab");
            TransferLibrary t = NewTransfer();
            Assert.True(t.ConnectFTP());
            Assert.True(t.sync_VerifyFileinServer("set1", "f1.dat", 5));
            // A name that does not exist in the set folder is reported as not verified.
            Assert.False(t.sync_VerifyFileinServer("set1", "nope.dat", 5));
            Assert.True(t.sync_RenameFileinServer("set1", "f2.dat", "old_f2.dat"));
            List<Files_List> files = t.sync_GetServerFiles("set1", true, true);
            // Entries are turned into name:size strings and sorted, so the listing order does not
            // matter; the renamed file shows under its new name.
            Assert.Equal(new[] { "f1.dat:5", "old_f2.dat:2" }, files.Select(f => f.Filename + ":" + f.FileSize).OrderBy(x => x));
            Assert.True(t.sync_DeleteFileinServer("set1", "f1.dat"));
            Assert.False(File.Exists(Path.Combine(folder, "f1.dat")));
        }

        [Fact]
        public void SessionInfoFileGoesToServerAndBack()
        {
            string ini = Put("%session$info.ini", "[Session]\r\nRcdID=42\r\n");
            TransferLibrary t = NewTransfer();
            Assert.True(t.ConnectFTP());
            // Nothing is on the server yet, so the check is false until SendSessionInfo runs.
            Assert.False(t.CheckSessionInfo("%session$info.ini"));
            Assert.True(t.SendSessionInfo(ini, "%session$info.ini"));
            Assert.True(t.CheckSessionInfo("%session$info.ini"));
            // Downloads the server copy into temp.ini; the content check proves the round trip
            // kept the file intact.
            Assert.True(t.DownloadSessionInfo("%session$info.ini", Path.Combine(client, "temp.ini")));
            Assert.Contains("RcdID=42", File.ReadAllText(Path.Combine(client, "temp.ini")));
        }

        static void Sql(string mdb, params string[] sql)
        {
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + mdb + "; Mode=16"))
            {
                c.Open();
                // Each statement runs in order on one connection and its row count is discarded.
                foreach (string s in sql) new OleDbCommand(s, c).ExecuteNonQuery();
            }
        }

        static DataTable Query(string mdb, string sql)
        {
            DataTable dt = new DataTable();
            using (OleDbConnection c = new OleDbConnection("Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + mdb + "; Mode=16"))
                new OleDbDataAdapter(sql, c).Fill(dt);
            return dt;
        }

        // 014 RCDProcess: the prepared files of a batch wait in the cache folder, listed in the batch database's
        // Catalog_Temp; TransferProcess uploads them and moves their rows into the catalog. Rows 1..rows, files only
        // for the rows in prepared; during runs while the upload loop does.
        Action<TransferLibrary> during;
        // runs once the batch and its files are in place, before the connection
        Action<TransferLibrary> setup;

        /// <summary>
        /// For Batch(2, 1, 2): rows 1 and 2 are inserted and both files written, S1.rbz with 10
        /// bytes and S2.rbz with 20, each row's PrepSize equal to its file length (10 and 20) and
        /// OrigSize twice that.
        /// </summary>
        TransferLibrary Batch(int rows, params int[] prepared)
        {
            string dbFolder = Path.Combine(work, "db"), cache = Path.Combine(work, "cache");
            Directory.CreateDirectory(Path.Combine(cache, "set1"));
            Directory.CreateDirectory(dbFolder);
            string batch = Path.Combine(dbFolder, "Batch1.mdb");
            // the catalog as rbClient creates it, the batch database a copy of its TempDB template (014 gen_Trans_DB)
            ClientCatalog.Create(client);
            File.Copy(Path.Combine(client, "TempDB", "tempDB.mdb"), batch);
            for (int i = 1; i <= rows; i++)
            {
                // File length i*10 matches the PrepSize i*10 written into the row, which the
                // integrity test deliberately breaks.
                if (prepared.Contains(i)) File.WriteAllText(Path.Combine(cache, "set1", "S" + i + ".rbz"), new string('x', i * 10));
                Sql(batch, "INSERT INTO [Catalog_Temp]([DateStamp], [SetNameID], [Extension], [File], [Status], [Filename], [StoreName], [OrigSize], [PrepSize], [SubFolder], [LPathID], [ProcessStage], [Plugin], [PatchName]) "
                    + "VALUES (#12/01/2026 10:00:00#, 1, 'set1', 'f" + i + ".txt', 0, 'C:\\data\\f" + i + ".txt', 'S" + i + ".rbz', " + (i * 20) + ", " + (i * 10) + ", 'set1', 0, '2', '', '')");
            }
            TransferLibrary t = NewTransfer();
            t.SetID = 1;
            t.SR_TempDBLocation = dbFolder;
            t.SR_TempDBName = "Batch1.mdb";
            t.SR_TemPath = cache;
            // Runs after the files exist, so a setup may overwrite a cached file as well as change
            // retry and verify settings.
            if (setup != null) setup(t);
            // 10 bytes a second while during runs: S2 takes two seconds
            if (during != null) t.Throttle = 10;
            Assert.True(t.ConnectFTP());
            Assert.True(t.TransferProcess());
            // The hook runs on the test thread while the upload loop works in the background.
            if (during != null) during(t);
            Stopwatch sw = Stopwatch.StartNew();
            while (t.ST_TransferStatus != "Completed" && t.ST_TransferStatus != "Error" && sw.Elapsed.TotalSeconds < 60) Thread.Sleep(100);
            Assert.Equal("Completed", t.ST_TransferStatus);
            return t;
        }

        [Fact]
        public void TransferProcessUploadsBatchAndCatalogsIt()
        {
            // the window's Pause reaches the loop while S2 is sent, its Resume once S2 is catalogued
            during = t =>
            {
                Stopwatch sw = Stopwatch.StartNew();
                while (!File.Exists(Path.Combine(storage, "alice", "set1", "S2.rbz")) && sw.Elapsed.TotalSeconds < 30) Thread.Sleep(10);
                t.BackupProgressStatus = "Pause";
                while (Query(Path.Combine(client, "backup.mdb"), "SELECT [ID] FROM [Catalog]").Rows.Count < 2 && sw.Elapsed.TotalSeconds < 30) Thread.Sleep(100);
                t.BackupProgressStatus = "Resume";
            };
            TransferLibrary t = Batch(2, 1, 2);
            Assert.Equal(new string('x', 20), File.ReadAllText(Path.Combine(storage, "alice", "set1", "S2.rbz")));
            DataTable cat = Query(Path.Combine(client, "backup.mdb"), "SELECT [StoreName], [Status], [ProcessStage] FROM [Catalog] ORDER BY [StoreName]");
            // Each catalogued row ends with Status 2 and ProcessStage 4, whatever the Pause did in
            // between.
            Assert.Equal(new[] { "S1.rbz 2 4", "S2.rbz 2 4" }, cat.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[2]));
            // Successful rows leave Catalog_Temp empty and their cached files are removed.
            Assert.Equal(0, Query(Path.Combine(work, "db", "Batch1.mdb"), "SELECT * FROM [Catalog_Temp]").Rows.Count);
            Assert.False(File.Exists(Path.Combine(work, "cache", "set1", "S1.rbz")));
            Assert.Equal(2, t.FilesTransferred);
            Assert.Equal(0, Query(Path.Combine(client, "backup.mdb"), "SELECT * FROM [BackupAuditLog]").Rows.Count);
        }

        [Fact]
        public void BatchFileMissingFromCacheIsLoggedNotCatalogued()
        {
            // Only row 2 gets a file; row 1 has no file in the cache folder.
            TransferLibrary t = Batch(2, 2);
            Assert.False(File.Exists(Path.Combine(storage, "alice", "set1", "S1.rbz")));
            Assert.Equal(new object[] { "S2.rbz" }, Query(Path.Combine(client, "backup.mdb"), "SELECT [StoreName] FROM [Catalog]").Rows.Cast<DataRow>().Select(r => r[0]));
            DataRow ex = Query(Path.Combine(client, "backup.mdb"), "SELECT [Filename], [Exception], [ExcepCode] FROM [BackupAuditLog]").Rows.Cast<DataRow>().Single();
            // The missing file is recorded under its original path with code 404 and is never
            // uploaded; only the other row is counted as transferred.
            Assert.Equal(@"C:\data\f1.txt FILE NOT EXIST IN TEMP LOCATION. 404", ex[0] + " " + ex[1] + " " + ex[2]);
            Assert.Equal(1, t.FilesTransferred);
        }

        [Fact]
        public void UploadThatKeepsFailingIsNotCatalogued()
        {
            // a folder where the store file should go: every upload of it fails
            Directory.CreateDirectory(Path.Combine(storage, "alice", "set1", "S1.rbz"));
            // Two tries with no wait between them and server verification switched off.
            setup = t =>
            {
                t.FTPFileRetry = 2;
                t.FTPFileRetryAfter = 0;
                t.ST_VerifyFileinServer = false;
            };
            TransferLibrary tl = Batch(1, 1);
            Assert.Equal(0, Query(Path.Combine(client, "backup.mdb"), "SELECT [StoreName] FROM [Catalog]").Rows.Count);
            // A failed upload keeps its cached file and adds no catalog row.
            Assert.True(File.Exists(Path.Combine(work, "cache", "set1", "S1.rbz")));
            Assert.Equal(0, tl.FilesTransferred);
        }

        [Fact]
        public void PauseWhileAnUploadFailsRecordsThatFileOnly()
        {
            // a folder where S2 should go: its uploads fail; the window's Pause reaches the loop while they are tried
            Directory.CreateDirectory(Path.Combine(storage, "alice", "set1", "S2.rbz"));
            string mdb = Path.Combine(client, "backup.mdb");
            // A one-second wait between the two tries gives the during hook time to pause while S2
            // is still being tried.
            setup = t =>
            {
                t.ST_OverrideNGTransfer = true;
                t.bOverrideTransfer = true;
                t.ST_IntegrityMaxRetry = 0;
                t.FTPFileRetry = 2;
                t.FTPFileRetryAfter = 1;
            };
            during = t =>
            {
                Stopwatch sw = Stopwatch.StartNew();
                while (!Log.Contains(@"for File = C:\data\f2.txt") && sw.Elapsed.TotalSeconds < 30) Thread.Sleep(10);
                t.BackupProgressStatus = "Pause";
                while (Query(mdb, "SELECT * FROM [BackupAuditLog]").Rows.Count == 0 && sw.Elapsed.TotalSeconds < 30) Thread.Sleep(100);
                t.BackupProgressStatus = "Resume";
            };
            TransferLibrary tl = Batch(2, 1, 2);
            Assert.Equal(new object[] { "S1.rbz" }, Query(mdb, "SELECT [StoreName] FROM [Catalog]").Rows.Cast<DataRow>().Select(r => r[0]));
            DataRow ex = Query(mdb, "SELECT [Filename], [ExcepCode] FROM [BackupAuditLog]").Rows.Cast<DataRow>().Single();
            // Only S2's row is recorded, with code 604; S1 before it was catalogued normally
            // despite the Pause.
            Assert.Equal(@"C:\data\f2.txt 604", ex[0] + " " + ex[1]);
            Assert.Equal(1, tl.FilesTransferred);
        }

        [Fact]
        public void HelperThatCannotStartLeavesTheFileNotTransferred()
        {
            // a stage-5 row without OverrideTransfer goes to the velreVel.exe helper, which is not here
            setup = t =>
            {
                // bOverrideTransfer stays unset, unlike the other stage tests.
                t.ST_OverrideNGTransfer = true;
                t.ST_VerifyFileinServer = false;
            };
            // Batch still requires Completed, so a helper that cannot start does not end the loop
            // with Error; the file is simply not counted.
            TransferLibrary tl = Batch(1, 1);
            Assert.Equal(0, Query(Path.Combine(client, "backup.mdb"), "SELECT [StoreName] FROM [Catalog]").Rows.Count);
            Assert.Equal(0, tl.FilesTransferred);
        }

        [Fact]
        public void IntegrityRetryOfASizeThatNeverMatchesEnds()
        {
            // the prepared file is 15 bytes, its row says 10: the server size never matches
            setup = t =>
            {
                // Overwrites the 10-byte S1.rbz written by Batch with 15 bytes, while its row
                // keeps PrepSize 10.
                File.WriteAllText(Path.Combine(work, "cache", "set1", "S1.rbz"), new string('y', 15));
                t.ST_OverrideNGTransfer = true;
                t.bOverrideTransfer = true;
                t.ST_IntegrityMaxRetry = 0;
                t.FTPFileRetry = 2;
                t.FTPFileRetryAfter = 0;
            };
            TransferLibrary tl = Batch(1, 1);
            Assert.Equal(0, Query(Path.Combine(client, "backup.mdb"), "SELECT [StoreName] FROM [Catalog]").Rows.Count);
            DataRow ex = Query(Path.Combine(client, "backup.mdb"), "SELECT [Exception], [ExcepCode] FROM [BackupAuditLog]").Rows.Cast<DataRow>().Single();
            // The 2 out of 2 in the message follows FTPFileRetry = 2 from the setup.
            Assert.Equal("FILE NOT TRANSFERRED. Maximum retry count reached (2 out of 2) 604", ex[0] + " " + ex[1]);
            // After the size checks fail, no S1.rbz is left in the set folder on the server.
            Assert.False(File.Exists(Path.Combine(storage, "alice", "set1", "S1.rbz")));
            Assert.Equal(0, tl.FilesTransferred);
        }
    }
}
