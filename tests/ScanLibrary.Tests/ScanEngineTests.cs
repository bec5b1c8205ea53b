/*
 * Runs ScanEngine's preparation pass end to end. Prepare writes the settings key, creates the
 * client catalog, copies the transaction database template to Trans\Trans.mdb, queues the given
 * files in its Catalog table, configures an engine and polls until the pass reports ready. Tests
 * then open the store files the pass wrote with cCryptoSys and DotNetZip, compare them with the
 * sources, and read backup.mdb and Trans.mdb through Jet to see which rows moved, stayed or were
 * logged. All tests share one GUID-named work folder per run, each in its own subfolder. Tests
 * that set ScanEngine's static transfer fields put them back in finally blocks, because every
 * engine reads them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Ionic.Zip;
using Microsoft.Win32;
using RBSysLibNet82;
using ScanLibrary;
using Xunit;

namespace ScanLibrary.Tests
{
    /// <summary>Preparation of a backup batch as 014 drives it, with the catalog in a temp folder (Data stand-in).</summary>
    public class ScanEngineTests : IClassFixture<ScanEngineTests.WorkFolder>
    {
        /// <summary>
        /// Built once for the class through IClassFixture and disposed after its last test; setting
        /// KEEP leaves the work folder for inspection, and an IOException from a file still in use
        /// is ignored.
        /// </summary>
        public sealed class WorkFolder : IDisposable
        {
            public void Dispose() { try { if (Environment.GetEnvironmentVariable("KEEP") == null) Directory.Delete(Work, true); } catch (IOException) { } }
        }

        /// <summary>
        /// Static, so every test and the registry redirect use the same folder.
        /// </summary>
        static readonly string Work = Path.Combine(Path.GetTempPath(), "ScanLibraryTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The key every engine gets; Restore decrypts with the same string.
        /// </summary>
        const string HexKey = "000102030405060708090A0B0C0D0E0F101112131415161718191A1B1C1D1E1F";

        static ScanEngineTests()
        {
            // HKLM of these tests lives in the work folder: Mono's machine store is fixed when HKLM is first opened
            string before = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "reg"));
            // Creating SOFTWARE is that first open; the variable is then set back so that nothing
            // else in the process sees it.
            Registry.LocalMachine.CreateSubKey("SOFTWARE").Dispose();
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", before);
        }

        /// <summary>
        /// Inserts one scanned-file row into a table of the given database, Catalog by default. OLE
        /// DB binds the ten parameters by position, so their order must match the question marks;
        /// the names are ignored. File and Filename both get the full path, and LPathID is 0.
        /// encryptMethod becomes the row's EncryptMethod; the pass writes the engine's own method
        /// over it, which is why the first test reads 4 after queuing 0.
        /// </summary>
        static void AddScanned(string mdb, string file, string storeName, int encryptMethod, int split = 0, string fullPFolder = "Full", string patchName = "", string table = "Catalog", bool noSize = false)
        {
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
            {
                db.Open();
                var cmd = new OleDbCommand("INSERT INTO [" + table + "] ([DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], " +
                    "[StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], [PatchName], [FullPFolder], [Plugin], [BackupLocation], " +
                    "[DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [ProcessStage], [Split], [DrateRelModule], [BBCatID], [OneDriveDownloadFileID]) " +
                    "VALUES (?, 1, 'x01', ?, 0, 0, '32', ?, 0, ?, 0, ?, 0, 0, 0, ?, 'x01', 0, ?, ?, '', '', '', '', ?, 0, 0, '0', ?, 0, 0, '')", db);
                cmd.Parameters.AddWithValue("@d", DateTime.Now);
                cmd.Parameters.AddWithValue("@f", file);
                cmd.Parameters.AddWithValue("@n", file);
                cmd.Parameters.AddWithValue("@s", storeName);
                // OrigSize is the file's length, 10 for a file that does not exist, or null when
                // noSize asks for it.
                cmd.Parameters.AddWithValue("@o", noSize ? (object)DBNull.Value : (double)(File.Exists(file) ? new FileInfo(file).Length : 10));
                cmd.Parameters.AddWithValue("@e", encryptMethod);
                cmd.Parameters.AddWithValue("@p", patchName);
                cmd.Parameters.AddWithValue("@pf", fullPFolder);
                cmd.Parameters.AddWithValue("@m", DateTime.Now);
                cmd.Parameters.AddWithValue("@sp", split);
                cmd.ExecuteNonQuery();
            }
        }

        static DataTable Query(string mdb, string sql)
        {
            var dt = new DataTable();
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
                new OleDbDataAdapter(sql, db).Fill(dt);
            return dt;
        }

        /// <summary>A set with the files named, run through StartPreprationThread as 014's tmrPrep_Tick starts it.</summary>
        static ScanEngine Prepare(string dir, int encryptMethod, int catalogMethod, bool local, string[] files, Action<ScanEngine, string> setup = null)
        {
            // The settings key, the catalog and Trans.mdb are built fresh under dir, so each test
            // needs a directory not used before; File.Copy below throws if Trans.mdb already
            // exists.
            string app = Path.Combine(dir, "app"), trans = Path.Combine(app, "Trans");
            Directory.CreateDirectory(Path.Combine(dir, "logs"));
            using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings"))
            {
                k.SetValue("ClientDB", app);
                k.SetValue("DBType", "0");
                k.SetValue("LogFolder", Path.Combine(dir, "logs"));
                k.SetValue("LocalTransferPath", Path.Combine(dir, "local"));
            }
            // the catalog as rbClient creates it; the batch's transaction database a copy of its template, as 014's gen_Trans_DB makes it
            ClientCatalog.Create(app);
            Directory.CreateDirectory(trans);
            File.Copy(Path.Combine(app, "TempDB", "tempDB.mdb"), Path.Combine(trans, "Trans.mdb"));
            int n = 0;
            // Store names are numbered in the order of files: store1.rbx, store2.rbx and so on.
            foreach (var f in files) AddScanned(Path.Combine(trans, "Trans.mdb"), f, "store" + (++n) + ".rbx", catalogMethod);

            var engine = new ScanEngine();
            engine.BackupLog = Path.Combine(dir, "logs", "backup.log");
            engine.SessionLog = Path.Combine(dir, "logs", "session.log");
            engine.LogLevel = 3;
            engine.iLogLevel = 3;
            engine.sNPLog = "";
            engine.Version = "8.0";
            engine.SetID = 1;
            engine.Extension = "x01";
            engine.EncryptMethod = encryptMethod;
            engine.UnsecureKey = "secret passphrase";
            engine.HexKey = HexKey;
            engine.CompressionLevel = 6;
            engine.TempPathLocation = Path.Combine(dir, "temp");
            engine.TempPathLocation_C2D = "";
            engine.VssTempPath = Path.Combine(dir, "temp", "VssTemp");
            engine.IsServerTrans = false;
            // With local on, stores go under LocalTransferPath\x01 and not the temp folder, as the
            // local tests read them.
            engine.IsLocalTrans = local;
            // Kept with a trailing separator.
            engine.DBPath_MDB = trans + Path.DirectorySeparatorChar;
            engine.DBName_MDB = "Trans.mdb";
            engine.Active_TransDB_Name = "Trans.mdb";
            engine.BatchCount = 100;
            engine.QueueLimit = 100;
            engine.IsScanCompleted = true;
            engine.StoreNameChars = 6;
            // Runs after every field is set and the files are queued, but before the thread
            // starts, so a test can change the engine, Trans.mdb or backup.mdb before the pass.
            setup?.Invoke(engine, Path.Combine(trans, "Trans.mdb"));
            Directory.CreateDirectory(engine.TempPathLocation);
            engine.StartPreprationThread();
            // Polls up to 600 times at 100 ms, 60 seconds in all; when the time runs out it
            // returns anyway, and the assertions see whatever the pass reached.
            for (int i = 0; i < 600 && !(engine.PrepTmr && engine.PreprationStatus == "Ready"); i++) Thread.Sleep(100);
            return engine;
        }

        /// <summary>
        /// Turns backslashes into the platform's separator, for the paths the engine builds with
        /// '\'.
        /// </summary>
        static string Local(string p) => p.Replace('\\', Path.DirectorySeparatorChar);

        /// <summary>What restore does with a store file: decrypt it with the cCryptoSys cipher of the method (2 Blowfish for 4;
        /// -1 for none), then unzip its one entry (with the password for method 9).</summary>
        static byte[] Restore(string store, short cipher, string password = null)
        {
            // Without a cipher the store is itself the zip.
            string zip = store;
            if (cipher >= 0)
            {
                // Decrypts into store + ".zip" beside the store; encrypt false selects decryption.
                string inp = store, outp = store + ".zip", key = HexKey;
                bool fileOut = true, encrypt = false;
                Assert.True(new cCryptoSys().EncryptFile(ref cipher, ref inp, ref outp, ref fileOut, ref key, ref encrypt));
                zip = outp;
            }
            using (var z = ZipFile.Read(Local(zip)))
            using (var ms = new MemoryStream())
            {
                // Single fails the test unless the archive holds exactly one entry.
                var e = z.Entries.Single();
                if (password != null) e.ExtractWithPassword(ms, password); else e.Extract(ms);
                return ms.ToArray();
            }
        }

        [Fact]
        public void Prepare_batch_writes_store_files_that_restore_to_the_originals()
        {
            string dir = Path.Combine(Work, "job");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt"), b = Path.Combine(dir, "src", "b.bin"), gone = Path.Combine(dir, "src", "gone.txt");
            File.WriteAllText(a, string.Concat(Enumerable.Repeat("quarterly report line\r\n", 200)));
            File.WriteAllBytes(b, Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray());

            // gone.txt is never created, so its row names a file that no longer exists.
            var engine = Prepare(dir, 4, 0, false, new[] { a, b, gone });

            Assert.Equal(2, engine.FilesPrepared);
            Assert.Equal(0, engine.FilesNotPrepared);
            Assert.Equal(1, engine.WarnCount);   // the file that vanished after the scan is skipped with a warning
            Assert.False(File.Exists(Path.Combine(dir, "temp", "store3.rbx")));
            // The Blowfish layer makes the raw store unreadable as a zip.
            Assert.ThrowsAny<Exception>(() => ZipFile.Read(Path.Combine(dir, "temp", "store1.rbx")).Dispose());   // not readable without the key
            Assert.Equal(File.ReadAllBytes(a), Restore(Path.Combine(dir, "temp", "store1.rbx"), 2));
            Assert.Equal(File.ReadAllBytes(b), Restore(Path.Combine(dir, "temp", "store2.rbx"), 2));
            // the rows move from the temp catalog to the main one, marked prepared (stage 4) with the store size
            var rows = Query(Path.Combine(dir, "app", "backup.mdb"), "SELECT [StoreName], [ProcessStage], [EncryptMethod], [PrepSize] FROM [Catalog] ORDER BY [StoreName]");
            // Each row is "name|stage|method|size", with PrepSize equal to the store file's length
            // on disk.
            Assert.Equal(new[] { "store1.rbx|4|4|" + new FileInfo(Path.Combine(dir, "temp", "store1.rbx")).Length, "store2.rbx|4|4|" + new FileInfo(Path.Combine(dir, "temp", "store2.rbx")).Length },
                rows.Rows.Cast<DataRow>().Select(r => r["StoreName"] + "|" + r["ProcessStage"] + "|" + r["EncryptMethod"] + "|" + r["PrepSize"]).ToArray());
            // An empty Catalog_Temp means every prepared row has left the transaction database.
            Assert.Equal(0, Query(Path.Combine(dir, "app", "Trans", "Trans.mdb"), "SELECT * FROM [Catalog_Temp]").Rows.Count);
        }

        [Fact]
        public void File_whose_encryption_fails_is_not_prepared_and_leaves_the_catalog()
        {
            string dir = Path.Combine(Work, "fail");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, "x");

            // Triple-DES (method 3) takes a 16- or 24-byte key: the 32-byte key makes the cipher fail
            var engine = Prepare(dir, 3, 0, false, new[] { a });

            // The failed file counts as not prepared, and no store file or Catalog row is left.
            Assert.Equal(0, engine.FilesPrepared);
            Assert.Equal(1, engine.FilesNotPrepared);
            Assert.False(File.Exists(Path.Combine(dir, "temp", "store1.rbx")));
            Assert.Equal(0, Query(Path.Combine(dir, "app", "backup.mdb"), "SELECT * FROM [Catalog]").Rows.Count);
            // The failure is recorded in BackupAuditLog; the code is compared as text.
            Assert.Equal("666", Query(Path.Combine(dir, "app", "backup.mdb"), "SELECT [ExcepCode] FROM [BackupAuditLog]").Rows[0][0].ToString());
        }

        [Fact]
        public void Audit_row_carries_todays_date_under_a_day_first_culture()
        {
            string dir = Path.Combine(Work, "culture");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, "x");

            // the encryption fails (see above), so the file gets an audit row; the machine writes dates day first
            var before = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            // DefaultThreadCurrentCulture applies to threads created afterwards, which includes
            // the preparation thread started inside Prepare.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Prepare(dir, 3, 0, false, new[] { a }); }
            finally { System.Globalization.CultureInfo.DefaultThreadCurrentCulture = before; }

            var stamp = Query(Path.Combine(dir, "app", "backup.mdb"), "SELECT [DateStamp] FROM [BackupAuditLog]").Rows[0][0];
            // IsType checks that the row holds a date, not text, and .Date that its day is today.
            Assert.Equal(DateTime.Today, Assert.IsType<DateTime>(stamp).Date);
        }

        [Fact]
        public void Paused_preparation_waits_and_prepares_every_file_once_resumed()
        {
            string dir = Path.Combine(Work, "pause");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string[] files = Enumerable.Range(1, 3).Select(i => Path.Combine(dir, "src", "f" + i + ".txt")).ToArray();
            foreach (string f in files) File.WriteAllText(f, f);

            // the window's Pause reaches the engine before the pass; its Resume a second later
            var engine = Prepare(dir, 4, 0, false, files, (e, mdb) =>
            {
                e.BackupProgressStatus = "Pause";
                e.PausePrepration = true;
                new Thread(() => { Thread.Sleep(1000); e.PausePrepration = false; e.BackupProgressStatus = "Resume"; }).Start();
            });

            // All three files are prepared after the resume, each once, as the three Catalog rows
            // show.
            Assert.Equal(3, engine.FilesPrepared);
            Assert.Equal(3, Query(Path.Combine(dir, "app", "backup.mdb"), "SELECT * FROM [Catalog]").Rows.Count);
        }

        [Fact]
        public void Aes_store_opens_only_with_the_key()
        {
            string dir = Path.Combine(Work, "aes");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, "payroll figures");

            // Method 9 uses no cCryptoSys layer: the store is a password-protected zip, hence
            // cipher -1 below.
            Prepare(dir, 9, 0, false, new[] { a });

            string store = Path.Combine(dir, "temp", "store1.rbx");
            Assert.Equal(File.ReadAllBytes(a), Restore(store, -1, "secret passphrase"));
            // The wrong password makes extraction throw.
            Assert.ThrowsAny<Exception>(() => Restore(store, -1, "wrong"));
        }

        [Fact]
        public void Compression_only_goes_to_the_local_target_and_method_1_is_copied_as_is()
        {
            string dir = Path.Combine(Work, "plain");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, string.Concat(Enumerable.Repeat("abc", 1000)));

            // Method 10 with local on: the store lands under local\x01.
            Prepare(dir, 10, 0, true, new[] { a });
            string store = Path.Combine(dir, "local", "x01", "store1.rbx");
            // The source is 3000 bytes ("abc" 1000 times), so a smaller store shows it was
            // compressed.
            Assert.True(new FileInfo(store).Length < 3000);
            Assert.Equal(File.ReadAllBytes(a), Restore(store, -1));

            string dir2 = Path.Combine(Work, "copy");
            Directory.CreateDirectory(Path.Combine(dir2, "src"));
            string b = Path.Combine(dir2, "src", "b.txt");
            File.WriteAllText(b, "as it is");
            // Method 1 in engine and catalog: the store is the source copied byte for byte.
            Prepare(dir2, 1, 1, true, new[] { b });
            Assert.Equal("as it is", File.ReadAllText(Path.Combine(dir2, "local", "x01", "store1.rbx")));
        }

        [Fact]
        public void Copied_file_whose_S3_upload_fails_is_not_prepared()
        {
            string dir = Path.Combine(Work, "s3fail");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, "for the bucket");
            // an S3 endpoint on loopback that refuses the key, as S3 answers an unknown access key
            var s3 = new TcpListener(IPAddress.Loopback, 0);
            s3.Start();
            new Thread(() =>
            {
                byte[] body = System.Text.Encoding.ASCII.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>InvalidAccessKeyId</Code><Message>The AWS Access Key Id you provided does not exist in our records.</Message></Error>");
                try
                {
                    // Serves each connection in turn until s3.Stop makes AcceptTcpClient throw,
                    // which ends the thread.
                    while (true)
                        using (TcpClient c = s3.AcceptTcpClient())
                        using (NetworkStream n = c.GetStream())
                        {
                            var head = new System.Text.StringBuilder();
                            // Reads one byte at a time until the blank line that ends the headers,
                            // or until the stream ends; the request body is never read.
                            for (int b; !head.ToString().EndsWith("\r\n\r\n") && (b = n.ReadByte()) >= 0; ) head.Append((char)b);
                            // Each reply is a 403 with the S3-style error XML and Connection:
                            // close, whatever the request was.
                            byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Type: application/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                            n.Write(reply, 0, reply.Length);
                            n.Write(body, 0, body.Length);
                        }
                }
                catch (Exception) { }   // the listener stopped
            }) { IsBackground = true }.Start();
            ScanEngine engine;
            try
            {
                engine = Prepare(dir, 1, 1, false, new[] { a }, (e, mdb) =>
                {
                    // The static fields are set inside the setup callback and reset in the finally
                    // block, even when Prepare throws.
                    ScanEngine.IsS3Transfer = true;
                    ScanEngine.rbAWSRegionEndpoint = "http://127.0.0.1:" + ((IPEndPoint)s3.LocalEndpoint).Port;
                    ScanEngine.rbAWSAccessKey = "unknown";
                    ScanEngine.rbAWSSecretKey = "secret";
                    ScanEngine.rbAWSBucketName = "rb-bucket";
                    ScanEngine.FtpUsernName = "user";
                });
            }
            finally { ScanEngine.IsS3Transfer = false; s3.Stop(); }

            // Nothing is prepared and no Catalog row is written.
            Assert.Equal(0, engine.FilesPrepared);
            Assert.Equal(1, engine.FilesNotPrepared);
            Assert.Equal(0, Query(Path.Combine(dir, "app", "backup.mdb"), "SELECT * FROM [Catalog]").Rows.Count);
        }

        [Theory]
        [InlineData(1, 1)]   // copied as is
        [InlineData(4, 0)]   // compressed and encrypted
        public void File_whose_catalog_insert_fails_stays_in_the_temp_catalog(int encryptMethod, int catalogMethod)
        {
            string dir = Path.Combine(Work, "noinsert" + encryptMethod);
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, "kept");

            // the main catalog has no Catalog table: the row cannot reach it
            Prepare(dir, encryptMethod, catalogMethod, true, new[] { a }, (e, mdb) =>
            {
                // Dropping Catalog from backup.mdb before the pass leaves the prepared row nowhere
                // to go.
                using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(dir, "app", "backup.mdb")))
                {
                    db.Open();
                    new OleDbCommand("DROP TABLE [Catalog]", db).ExecuteNonQuery();
                }
            });

            // The row is still in Catalog_Temp after the pass, with its store name.
            Assert.Equal(new[] { "store1.rbx" }, Query(Path.Combine(dir, "app", "Trans", "Trans.mdb"), "SELECT [StoreName] FROM [Catalog_Temp]").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray());
        }

        [Theory]
        [InlineData(1, 1)]   // copied as is
        [InlineData(4, 0)]   // compressed and encrypted
        public void File_whose_queued_row_has_no_path_id_is_not_prepared(int encryptMethod, int catalogMethod)
        {
            string dir = Path.Combine(Work, "nopathid" + encryptMethod);
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, "queued");

            // a row already queued in Catalog_Temp without an LPathID: it cannot be copied to the main catalog
            var engine = Prepare(dir, encryptMethod, catalogMethod, true, new string[0], (e, mdb) =>
            {
                AddScanned(mdb, a, "store1.rbx", catalogMethod, table: "Catalog_Temp");
                using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
                {
                    db.Open();
                    new OleDbCommand("UPDATE [Catalog_Temp] SET [LPathID] = NULL", db).ExecuteNonQuery();
                }
            });

            Assert.Equal(0, engine.FilesPrepared);
            Assert.Equal(1, engine.FilesNotPrepared);
            // No bytes are counted for the rejected row.
            Assert.Equal(0, engine.BA_CBytesPrepared);
        }

        [Fact]
        public void Google_Drive_transfer_uploads_the_store_and_records_its_file_id()
        {
            string dir = Path.Combine(Work, "gdrive");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            Directory.CreateDirectory(Path.Combine(dir, "drive", "RB"));
            string a = Path.Combine(dir, "src", "a.txt");
            File.WriteAllText(a, "to the cloud");
            // the Drive stand-in's folder, and the signed-in token rbClient keeps under <program>\Json\<name>
            Environment.SetEnvironmentVariable("GOOGLE_DRIVE_ROOT", Path.Combine(dir, "drive"));
            // A folder under the test binaries' base directory, named after GoogleDriveJasonName.
            string tokens = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Json", "scan_token.json");
            Directory.CreateDirectory(tokens);
            // The file name is the one Google's FileDataStore uses for a TokenResponse stored
            // under the key "user".
            File.WriteAllText(Path.Combine(tokens, "Google.Apis.Auth.OAuth2.Responses.TokenResponse-user"), "{\"access_token\":\"ya29.test\"}");
            try
            {
                Prepare(dir, 4, 0, false, new[] { a }, (e, mdb) =>
                {
                    ScanEngine.IsGoogleDriveTransfer = true;
                    ScanEngine.GoogleDriveJasonName = "scan_token.json";
                    ScanEngine.GoogleDriveRootFolderID = "RB";
                });
            }
            finally { ScanEngine.IsGoogleDriveTransfer = false; Directory.Delete(tokens, true); }

            // The uploaded bytes must match the store file left in temp.
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "temp", "store1.rbx")), File.ReadAllBytes(Path.Combine(dir, "drive", "RB", "x01", "store1.rbx")));
            // The Drive file ID is written to the Catalog row.
            Assert.NotEqual("", Query(Path.Combine(dir, "app", "backup.mdb"), "SELECT [GoogleDriveFileID] FROM [Catalog]").Rows[0][0].ToString());
        }

        [Fact]
        public void Split_item_goes_to_its_own_split_folder()
        {
            string dir = Path.Combine(Work, "split");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "big.dat");
            File.WriteAllBytes(a, new byte[20000]);

            // With OverrideSplit on, a row queued with Split 1 is prepared into the split folder.
            var engine = Prepare(dir, 4, 0, false, new string[0], (e, mdb) => { e.OverrideSplit = true; AddScanned(mdb, a, "store1.rbx", 0, split: 1); });

            // <TempPath>\split\<temp db name>-<catalog id>\<store name>
            Assert.Equal(new byte[20000], Restore(Path.Combine(dir, "temp", "split", "Trans-1", "store1.rbx"), 2));
            Assert.Equal(1, engine.FilesPrepared);
        }

        [Fact]
        public void DrateRel_patch_is_stored_from_the_patch_folder_with_its_comment()
        {
            string dir = Path.Combine(Work, "patch");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            Directory.CreateDirectory(Path.Combine(dir, "ref", "DrateRel"));
            string a = Path.Combine(dir, "src", "db.dat"), patch = Path.Combine(dir, "ref", "DrateRel", "db.rbp");
            File.WriteAllText(a, "base");
            File.WriteAllText(patch, "patch bytes");

            Prepare(dir, 10, 0, true, new string[0], (e, mdb) =>
            {
                // schType 4 together with DrateRelTemp makes the pass read the patch from
                // ref\DrateRel, named by the row's PatchName db.rbp; the Patch row in backup.mdb
                // points at that file.
                e.schType = 4;
                e.NumOfPatches = 5;
                e.DrateRelTemp = Path.Combine(dir, "ref");
                AddScanned(mdb, a, "store1.rbx", 0, fullPFolder: "x00", patchName: "db.rbp");
                using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(dir, "app", "backup.mdb")))
                {
                    db.Open();
                    var cmd = new OleDbCommand("INSERT INTO [Patch] ([SetNameID], [CatalogID], [FileName], [BasePatchName], [PatchCount], [PatchStatus]) VALUES (1, 7, ?, 'db.rbb', 1, 0)", db);
                    cmd.Parameters.AddWithValue("@f", patch);
                    cmd.ExecuteNonQuery();
                }
            });

            string store = Path.Combine(dir, "local", "x01", "store1.rbx");
            // The store holds the patch's bytes, not the source's "base".
            Assert.Equal("patch bytes", System.Text.Encoding.ASCII.GetString(Restore(store, -1)));
            using (var z = ZipFile.Read(store))
                Assert.Equal("x01\\store1.rbx", z.Comment);   // a patch (type 2) carries <extension>\<store name>
        }

        [Fact]
        public void Store_names_carry_name_date_crc_size_count_disk_and_type_codes()
        {
            // StoreNameChars 9 keeps the first 9 characters of the name: "quarterly report.docx"
            // gives "quarterly_".
            var engine = new ScanEngine { StoreNameChars = 9 };
            string full = engine.StoreNameCreate(@"C:\docs\quarterly report.docx", "x01", 42, 3, 0, "", 0, 1536);
            // The size 1536 appears padded to twelve digits as 000000001536.
            Assert.Matches(@"^quarterly_\d{12}\.[0-9A-F]{8}000000001536000004267FNNx01\.rbx$", full);
            // DrateRel: the result code gives the type (2 = P); SQL Server plugin Q; dependent link D; no name part
            engine.StoreNameChars = 0;
            // With StoreNameChars 0 the name part is left out; the size 10 appears as
            // 000000000010.
            Assert.Matches(@"^\d{12}\.[0-9A-F]{8}000000000010000000768PQDx02\.rbx$", engine.StoreNameCreate(@"D:\a.mdf", "x02", 7, 4, 2, "SQL Server", 2, 10));
            // Base names take the extension folder, eight hex digits, the ID 42 padded to 0000042,
            // and the name with its dot removed, "reportdocx".
            Assert.Matches(@"^x01\\[0-9A-F]{8}0000042reportdocx\.rbb$", engine.GenBaseFileName(@"C:\docs\report.docx", "x01", 42, false));
        }

        [Fact]
        public void Open_file_without_a_snapshot_copy_fails_and_the_next_entries_are_still_finished()
        {
            string copy = Path.Combine(Work, "vsscopy", "b.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.WriteAllText(copy, "copied");
            var noCopy = new cFile { OriginalName = "a.txt" };   // the snapshot copy path was never set
            var copied = new cFile { OriginalName = "b.txt", VssOriginalFilename = "b.txt", VssBackupFile = copy };
            var set = new cPrepSet();

            // Both entries are handled in one call: the one with no snapshot copy fails, and the
            // one after it is still finished.
            set.UpdateVssOpenFileList(new Dictionary<string, cFile> { { "a.txt", noCopy }, { "b.txt", copied } });

            // The failed entry gets error 528 and is still marked finished, so nothing waits on
            // it.
            Assert.Equal(528, noCopy.ErrorNumber);
            Assert.True(noCopy.PrepFinished);
            Assert.True(copied.VssBackupFinished);
            Assert.Equal(1, set.VssFileCopyErrorCount);
            Assert.Equal(1, set.VssFileCopyDoneCount);
            Assert.Equal(1, set.FilesNotPrepared);
        }

        [Fact]
        public void Block_backup_catalog_update_that_changes_no_row_is_not_taken_as_done()
        {
            string dir = Path.Combine(Work, "bbcat");
            string mdb = ClientCatalog.Create(Path.Combine(dir, "app"));
            string file = Path.Combine(dir, "big.dat");
            File.WriteAllText(file, "chunks");
            // A bare engine on a Jet connection string; the private UpdateToBBCatalog is reached
            // by reflection.
            var engine = new ScanEngine { intDBType = 0, _ConnString_MainDB = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb };
            var update = typeof(ScanEngine).GetMethod("UpdateToBBCatalog", BindingFlags.Instance | BindingFlags.NonPublic);
            // The same arguments each time, for block catalog ID 7.
            Func<bool> lastChunk = () => (bool)update.Invoke(engine, new object[] { 7L, 3, 3, file, "x01", true, false, false });

            // no catalog row carries the block ID: the write failed, so the archive bit must stay
            Assert.False(lastChunk());

            // Queues one row and gives it BBCatID 7, so the second call has a row to update.
            AddScanned(mdb, file, "store1.rbx", 4);
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
            {
                db.Open();
                new OleDbCommand("UPDATE [Catalog] SET [BBCatID] = 7, [Status] = 3", db).ExecuteNonQuery();
            }
            Assert.True(lastChunk());
            // The successful update sets the row's Status from 3 to 2.
            Assert.Equal("2", Query(mdb, "SELECT [Status] FROM [Catalog]").Rows[0][0].ToString());
        }

        [Fact]
        public void Queued_row_without_an_original_size_does_not_stop_the_rows_after_it()
        {
            string dir = Path.Combine(Work, "nosize");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            string a = Path.Combine(dir, "src", "a.txt"), b = Path.Combine(dir, "src", "b.txt");
            File.WriteAllText(a, "first");
            File.WriteAllText(b, "second");

            // two rows already queued in Catalog_Temp, the first one with a null OrigSize
            var engine = Prepare(dir, 4, 0, false, new string[0], (e, mdb) =>
            {
                // Both rows go straight into Catalog_Temp; the first has a null OrigSize.
                AddScanned(mdb, a, "store1.rbx", 0, table: "Catalog_Temp", noSize: true);
                AddScanned(mdb, b, "store2.rbx", 0, table: "Catalog_Temp");
            });

            // Both rows are prepared, so the null size did not stop the row after it.
            Assert.Equal(2, engine.FilesPrepared);
            Assert.Equal(File.ReadAllBytes(b), Restore(Path.Combine(dir, "temp", "store2.rbx"), 2));
        }
    }
}
