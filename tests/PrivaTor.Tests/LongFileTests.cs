/*
 * Runs Genral, LongFiles and DBModule against a catalog backup.mdb in a per-run temp folder, which
 * the static constructor also writes into the registry settings as ClientDB with DBType 0. All
 * tests share that folder and database, so each uses its own folder names and its own SetNameID
 * and Extension values to keep their rows apart. Sql and Folder are the fixtures that feed rows
 * and files in.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using PrivaTor;
using Xunit;

namespace PrivaTor.Tests
{
    /// <summary>011's jobs on a catalog (backup.mdb) in a temp ClientDB folder, through the Jet stand-in.</summary>
    public class LongFileTests
    {
        /// <summary>
        /// Static, so one folder serves every test in the class; the GUID keeps this run apart from
        /// earlier or parallel ones.
        /// </summary>
        static readonly string ClientDB = Path.Combine(Path.GetTempPath(), "PrivaTorTests_" + Guid.NewGuid().ToString("N"));

        static LongFileTests()
        {
            // this AppDomain's HKLM lives in a temp folder (Mono reads MONO_REGISTRY_PATH once, on first use)
            string keep = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(ClientDB, "registry"));
            // Opening any key forces that first read while the variable points at the temp folder;
            // restoring it on the next line leaves the registry location already fixed.
            Registry.LocalMachine.OpenSubKey("SOFTWARE")?.Close();
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", keep);
            using (var k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings"))
            {
                k.SetValue("DBType", "0");
                k.SetValue("ClientDB", ClientDB);
            }
            // Creates backup.mdb in ClientDB; Sql and the tests' own connections open that file.
            ClientCatalog.Create(ClientDB);
        }

        static int Sql(params string[] statements)
        {
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(ClientDB, "backup.mdb")))
            {
                db.Open();
                // Returns the sum of the affected-row counts, e.g. one INSERT plus an UPDATE
                // touching 3 rows gives 4.
                return statements.Sum(s => new OleDbCommand(s, db).ExecuteNonQuery());
            }
        }

        static string Folder(string name, params string[] files)
        {
            string dir = Path.Combine(ClientDB, name);
            Directory.CreateDirectory(dir);
            // Each file's text is its own name, so reading a copy shows which source file it came
            // from.
            foreach (var f in files) File.WriteAllText(Path.Combine(dir, f), f);
            return dir;
        }

        [Fact]
        public void GetLongFileName_copies_the_first_file_not_in_the_catalog_under_a_short_name()
        {
            string src = Folder("src1", "a.txt", "VeryLongReport.docx"), temp = Path.Combine(ClientDB, "temp1");
            // a.txt is catalogued for set 1 with x01, which leaves VeryLongReport.docx as the
            // first file in src1 that the catalog lacks.
            Sql("INSERT INTO [Catalog] ([SetNameID], [Extension], [Filename]) VALUES (1, 'x01', '" + Path.Combine(src, "a.txt") + "')");
            // With 8 as the last argument the copy's base name is cut to 8 characters and the
            // extension kept: VeryLongReport.docx becomes VeryLong.docx.
            var result = new Genral().GetLongFileName(src, "x01", 1, temp, 8);
            Assert.Equal(Path.Combine(src, "VeryLongReport.docx"), result[0]);
            Assert.Equal("VeryLongReport.docx", File.ReadAllText(Path.Combine(temp, "VeryLong.docx")));
        }

        [Fact]
        public void GetLongFileName_copies_a_long_name_without_an_extension_under_a_short_name()
        {
            string src = Folder("src3", "a.txt", "VeryLongReport"), temp = Path.Combine(ClientDB, "temp3");
            Sql("INSERT INTO [Catalog] ([SetNameID], [Extension], [Filename]) VALUES (3, 'x02', '" + Path.Combine(src, "a.txt") + "')");
            var result = new Genral().GetLongFileName(src, "x02", 3, temp, 8);
            Assert.Equal(Path.Combine(src, "VeryLongReport"), result[0]);
            // With no extension the 8-character cut gives VeryLong and nothing is appended.
            Assert.Equal("VeryLongReport", File.ReadAllText(Path.Combine(temp, "VeryLong")));
        }

        [Fact]
        public void GetLongFileName_copies_nothing_for_a_set_without_catalog_rows()
        {
            string src = Folder("src2", "b.txt"), temp = Path.Combine(ClientDB, "temp2");
            // Set 99 has no catalog rows: slot 0 is empty and the temp folder is never created.
            Assert.Equal("", new Genral().GetLongFileName(src, "x01", 99, temp, 8)[0]);
            Assert.False(Directory.Exists(temp));
        }

        [Fact]
        public void GetLongFileName_gives_the_copy_path_in_slot_1_or_empty_when_nothing_is_copied()
        {
            string src = Folder("src5", "a.txt", "b.txt"), temp = Path.Combine(ClientDB, "temp5");
            Sql("INSERT INTO [Catalog] ([SetNameID], [Extension], [Filename]) VALUES (5, 'x04', '" + Path.Combine(src, "a.txt") + "')");
            // b.txt is short enough to need no cut, so slot 1 holds temp5 joined with b.txt.
            Assert.Equal(Path.Combine(temp, "b.txt"), new Genral().GetLongFileName(src, "x04", 5, temp, 8)[1]);
            Sql("INSERT INTO [Catalog] ([SetNameID], [Extension], [Filename]) VALUES (5, 'x04', '" + Path.Combine(src, "b.txt") + "')");
            // Once b.txt is catalogued too, every file in src5 is in the catalog, so nothing is
            // copied and slot 1 is empty.
            Assert.Equal("", new Genral().GetLongFileName(src, "x04", 5, temp, 8)[1]);
        }

        [Fact]
        public void GetLongFileName_copies_a_short_name_taken_in_the_temp_folder_under_a_numbered_name()
        {
            // temp7 already holds a b.txt, so the copy goes to b(1).txt rather than over it.
            string src = Folder("src7", "a.txt", "b.txt"), temp = Folder("temp7", "b.txt");
            Sql("INSERT INTO [Catalog] ([SetNameID], [Extension], [Filename]) VALUES (7, 'x06', '" + Path.Combine(src, "a.txt") + "')");
            Assert.Equal(Path.Combine(temp, "b(1).txt"), new Genral().GetLongFileName(src, "x06", 7, temp, 8)[1]);
        }

        [Fact]
        public void GetFilesfromDB_closes_the_connection_that_Initialize_opened()
        {
            var g = new Genral();
            g.Initialize();
            // Takes the private field db by reflection to hold the connection Initialize opened;
            // set 6 with x05 has no rows.
            var db = (IDbConnection)typeof(Genral).GetField("db", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g);
            g.GetFilesfromDB(ClientDB, "x05", 6);
            Assert.Equal(ConnectionState.Closed, db.State);
        }

        [Fact]
        public void GetAll256FilesfromDir_records_each_path_over_255_characters_once()
        {
            // Folder names of 200 and 40 characters plus a 64-character file name push the f
            // file's full path past 255 characters, while short.txt stays below.
            string deep = Path.Combine(Folder("scan", "short.txt"), new string('d', 200), new string('e', 40));
            Directory.CreateDirectory(deep);
            File.WriteAllText(Path.Combine(deep, new string('f', 60) + ".txt"), "");
            // Two runs over the same folder with the same set and extension: the second must
            // neither list nor store the path again.
            for (int run = 0; run < 2; run++)
            {
                var lf = new LongFiles { DbType = 0, MDBPath = ClientDB, MDBName = "backup.mdb", lngSetID = 4, Ext = "x03" };
                lf.GetAll256FilesfromDir(Path.Combine(ClientDB, "scan"));
                // The scan runs on BackupThread; Join waits for it before LFStatus and the result
                // list are read.
                lf.BackupThread.Join();
                Assert.Equal("Completed", lf.LFStatus);
                Assert.Equal(new[] { Path.Combine(deep, new string('f', 60) + ".txt") }, lf.GetAll256Files());
            }
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(ClientDB, "backup.mdb")))
            {
                db.Open();
                var cmd = new OleDbCommand("SELECT COUNT(*) FROM [LongPaths256] WHERE SetNameID = 4 AND Extension = 'x03' AND SourceFolder = ?", db);
                // The stored SourceFolder is the deep folder with a trailing separator; a count of
                // 1 after two runs shows no duplicate row.
                cmd.Parameters.AddWithValue("@f", deep + Path.DirectorySeparatorChar);
                Assert.Equal(1, cmd.ExecuteScalar());
            }
        }

        [Fact]
        public void GetData_SQL_closes_the_connection_after_a_query_that_fails()
        {
            // a SQL Server database without the LongPaths256 table, through the SQL Server stand-in
            var db = new DBModule();
            // master has no LongPaths256 table, so the query fails and GetData_SQL returns null
            // rather than throwing.
            Assert.Null(db.GetData_SQL("Select * from [LongPaths256] Where SetNameID = 1", "(local)", "", "", "master"));
            Assert.Equal(ConnectionState.Closed, db.DB_SQL_Connection.State);
        }
    }
}
