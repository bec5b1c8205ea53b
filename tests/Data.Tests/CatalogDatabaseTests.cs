/*
 * Exercises the SQL the client's parts send, on the real providers: Jet through OleDb on empty
 * .mdb files, and SQL Server through SqlClient on databases made fresh for each test. Some
 * statements are pulled from the parts' source files by SqlOf, so a change there is run here;
 * others are fixed strings. Each test opens its own connection, runs DDL, inserts rows, and checks
 * queries, saved queries, procedures, backup and restore, and the exceptions bad statements raise.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Data.Tests
{
    /// <summary>The catalog database as the parts reach it: Jet through OleDb, SQL Server through SqlClient.</summary>
    public class CatalogDatabaseTests
    {
        /// <summary>
        /// One folder per test run, shared by every test in the class; each test uses its own file
        /// name in it.
        /// </summary>
        static readonly string Work = Path.Combine(Path.GetTempPath(), "DataTests_" + Guid.NewGuid().ToString("N"));

        static CatalogDatabaseTests() { Directory.CreateDirectory(Work); }   // SQL Server databases: sqlserver/ beside this assembly

        /// <summary>The SQL a part's source sends: the string literals (joined by +) assigned to 'variable', read from the first commit.</summary>
        static string[] SqlOf(string file, string variable, string start)
        {
            // Walks up from the test binaries to the first folder holding 026_rClient, the root
            // that the file argument is relative to.
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "026_rClient"))) dir = dir.Parent;
            // lit matches one C# string literal: an optional @, then characters that are neither
            // quote nor backslash, backslash escapes or doubled quotes, up to the closing quote.
            string code = File.ReadAllText(Path.Combine(dir.FullName, file)), lit = @"(@?)""((?:[^""\\]|\\.|"""")*)""";
            // variable is used as a regex, so Query[589] matches Query5, Query8 or Query9, and
            // cmdTexta? matches cmdText or cmdTexta. Only assignments made wholly of literals
            // joined by optional + up to the ; match, so one with a variable in it is skipped.
            // Verbatim literals get doubled quotes halved, others go through Regex.Unescape, and
            // the pieces are concatenated: "CREATE TABLE " + "[X] (...)" gives CREATE TABLE [X]
            // (...). Only statements starting with start are kept.
            return Regex.Matches(code, @"\b" + variable + @"\s*=\s*((?:" + lit + @"\s*\+?\s*)+);").Cast<Match>()
                .Select(m => string.Concat(Regex.Matches(m.Groups[1].Value, lit).Cast<Match>()
                    .Select(l => l.Groups[1].Value == "@" ? l.Groups[2].Value.Replace("\"\"", "\"") : Regex.Unescape(l.Groups[2].Value))))
                .Where(q => q.StartsWith(start)).ToArray();
        }

        /// <summary>
        /// Connects to master on the local server, drops the named database if present, creates it
        /// empty and switches to it; the caller disposes the connection.
        /// </summary>
        static SqlConnection Server(string db)
        {
            var c = new SqlConnection("Data Source=(local);Initial Catalog=master;Integrated Security=SSPI;");
            c.Open();
            new SqlCommand("IF EXISTS (SELECT * FROM MASTER.DBO.SYSDATABASES WHERE [NAME] = '" + db + "') DROP DATABASE [" + db + "] CREATE DATABASE [" + db + "]", c).ExecuteNonQuery();
            c.ChangeDatabase(db);
            return c;
        }

        [Fact]
        public void Jet_catalog_ddl_and_dml_round_trip()
        {
            string mdb = Path.Combine(Work, "backup.mdb");
            File.WriteAllBytes(mdb, new byte[0]);
            // The path goes in with backslashes and upper-cased apart from the file name, with a
            // database password and a Mode value, and an empty file stands as the database.
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb.Replace('/', '\\').ToUpperInvariant().Replace("BACKUP.MDB", "Backup.mdb") + ";Jet OLEDB:Database Password=x;Mode=16"))
            {
                // The Access-dialect CREATE TABLEs are the cmdTexta literals containing
                // Autoincrement, a case-sensitive test; the ALTER must come after the Catalog
                // table it changes.
                db.Open();
                // 026 createtable (Access), 017 rbRestore, and the Catalog/LongPaths tables 011 reads
                foreach (var ddl in SqlOf("026_rClient/src/frmRbclient.cs", "cmdTexta", "CREATE TABLE").Where(s => s.Contains("Autoincrement")).Concat(new[] {
                    "CREATE TABLE [Catalog]([ID] COUNTER PRIMARY KEY, [DateStamp] DateTime, [SetNameID] LONG, [Extension] Text(5), [File] Memo, [Filename] Memo, [LongPathID] LONG, [Restore] Yes/No, [Status] LONG)",
                    "CREATE TABLE [LongPaths]([PathID] AUTOINCREMENT NOT NULL PRIMARY KEY, [LongPath] MEMO)",
                    "ALTER TABLE [Catalog] ADD COLUMN [PartialPurge] TEXT(1)" }))
                    new OleDbCommand(ddl, db).ExecuteNonQuery();

                // OleDb binds ? by position, so the same name @p on every parameter does not
                // matter; the order of the values follows the column list.
                var ins = new OleDbCommand("INSERT INTO [Catalog] ([DateStamp], [SetNameID], [Extension], [Filename], [LongPathID], [Restore], [Status]) VALUES (?, ?, ?, ?, ?, ?, 2)", db);
                // Row one has no long path and Restore true; row two points at LongPaths row 1
                // with Restore false.
                foreach (var row in new[] { new object[] { DateTime.Now, 1, "x01", "/d/a.txt", DBNull.Value, true }, new object[] { DateTime.Now, 1, "x01", "/d/LongNa~1.txt", 1, false } })
                {
                    ins.Parameters.Clear();
                    foreach (var v in row) ins.Parameters.AddWithValue("@p", v);
                    Assert.Equal(1, ins.ExecuteNonQuery());
                }
                // The first LongPaths row, numbered 1, which the second Catalog row refers to; the
                // apostrophe is doubled inside the literal.
                new OleDbCommand("INSERT INTO [LongPaths] ([LongPath]) VALUES ('/d/LongName''s file.txt')", db).ExecuteNonQuery();

                // 011 Genral.GetFilesfromDB
                var cmd = new OleDbCommand("Select LPath.LongPath, Cat.File, Cat.Filename, Cat.LongPathID FROM [Catalog] Cat LEFT JOIN [LongPaths] LPath On Cat.LongPathID = LPath.PathID Where ((Cat.SetNameID) = 1) And ((Cat.Extension) = ?)", db);
                cmd.Parameters.AddWithValue("@Extension", "x01");
                var dt = new DataTable();
                new OleDbDataAdapter { SelectCommand = cmd }.Fill(dt);
                // Rows come back in insert order: the first has no LongPaths match, so DBNull
                // gives an empty string, and the second gives the joined long name.
                Assert.Equal(new[] { "", "/d/LongName's file.txt" }, dt.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
                // A Jet LONG column comes back as Int32.
                Assert.Equal(typeof(int), dt.Rows[1]["LongPathID"].GetType());

                // Jet saved query (CREATE PROC ... AS SELECT), True as -1, #date# literals and First()
                new OleDbCommand("CREATE PROC FullCatalog AS SELECT C.ID, C.DateStamp, C.[Restore], C.Status, IIf(IsNull(L.LongPath), C.Filename, L.LongPath) AS OrigName FROM [Catalog] C LEFT JOIN LongPaths L ON C.LongPathID = L.PathID", db).ExecuteNonQuery();
                // Only row one has Restore -1 (True) and status 2, and both rows date from today,
                // so the group holds one row whose OrigName is its Filename because it has no long
                // path. The #date# literal is formatted with en-US culture.
                var sel = new OleDbCommand("SELECT First(OrigName) AS OrigName, Count(*) AS N FROM FullCatalog WHERE Restore=-1 AND [Status] = 2 AND DateStamp >= #" + DateTime.Today.AddDays(-1).ToString(new System.Globalization.CultureInfo("en-US")) + "# GROUP BY Status", db);
                using (var r = sel.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal("/d/a.txt", r.GetString(0));
                    Assert.Equal(1, r["N"]);
                }
                // The True and False keywords together match both rows, giving 2.
                Assert.Equal(2, (int)new OleDbCommand("SELECT COUNT(*) FROM [Catalog] WHERE [Restore] = True OR [Restore] = False", db).ExecuteScalar());
            }
        }

        [Fact]
        public void Jet_command_builder_updates_the_rows_an_adapter_filled()
        {
            // 002 Update_FileIndex_MDB: the builder derives the UPDATE from the SELECT
            string mdb = Path.Combine(Work, "builder.mdb");
            File.WriteAllBytes(mdb, new byte[0]);
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
            {
                db.Open();
                new OleDbCommand("CREATE TABLE [Catalog]([ID] AUTOINCREMENT PRIMARY KEY, [Filename] MEMO, [FileIndex] LONG)", db).ExecuteNonQuery();
                new OleDbCommand("INSERT INTO [Catalog] ([Filename]) VALUES ('C:\\Data\\report.txt')", db).ExecuteNonQuery();
                var adapter = new OleDbDataAdapter("SELECT [ID], [Filename], [FileIndex] FROM [Catalog]", db);
                var ds = new DataSet();
                adapter.Fill(ds, "Catlog");
                // The string "7" is converted to the column's integer type when assigned.
                ds.Tables[0].Rows[0]["FileIndex"] = "7";
                // The builder derives the UPDATE from the SELECT and the ID key, quoting names
                // with the spaced bracket prefix and suffix given here.
                var builder = new OleDbCommandBuilder(adapter) { QuotePrefix = " [", QuoteSuffix = "] " };
                adapter.UpdateCommand = builder.GetUpdateCommand();
                // Update sends the one changed row and reports 1.
                Assert.Equal(1, adapter.Update(ds, "Catlog"));
                // The stored value reads back as the integer 7.
                Assert.Equal(7, new OleDbCommand("SELECT FileIndex FROM [Catalog]", db).ExecuteScalar());
            }
        }

        [Fact]
        public void TSql_ddl_of_026_createtable_and_024_procedures_then_a_procedure_call()
        {
            using (var c = Server("RBBACKUP_SP"))
            {
                // 008 DBConvert's Catalog, LongPaths256 and Patch, then 026 createtable (SQL Server)
                foreach (var ddl in SqlOf("008_DBConvert/src/frmDBConvert.cs", "Query[589]", "CREATE TABLE")
                    .Concat(SqlOf("026_rClient/src/frmRbclient.cs", "cmdTexta?", "CREATE TABLE").Where(q => q.Contains("IDENTITY"))))
                    new SqlCommand(ddl, c).ExecuteNonQuery();
                // Catalog gets the EncCheck column before the procedures are created.
                new SqlCommand("ALTER TABLE [Catalog] ADD EncCheck int", c).ExecuteNonQuery();

                // 024 Add_Procudures: DROP (fails on a first install), then CREATE
                var procs = SqlOf("024_RBSyncPurge/src/RBSyncPurge.ProcedureSetup.cs", "sQuery", "CREATE PROCEDURE");
                // At least ten CREATE PROCEDURE literals must be found in the source.
                Assert.True(procs.Length >= 10);
                // No procedure exists yet, so DROP throws, as it does on a first install before
                // the CREATE runs.
                Assert.Throws<SqlException>(() => new SqlCommand("DROP PROCEDURE [dbo].[Delete_Catalog_Records]", c).ExecuteNonQuery());
                foreach (var p in procs) new SqlCommand(p, c).ExecuteNonQuery();
                var exists = new SqlCommand("IF EXISTS (SELECT * FROM sysobjects WHERE type = 'P' AND name = @spName) BEGIN SELECT 1 END ELSE BEGIN SELECT 0 END", c);
                exists.Parameters.AddWithValue("@spName", "Get_Count_Split_Data");
                // The existence check returns 1 for a created procedure and 0 otherwise.
                Assert.Equal(1, Convert.ToInt16(exists.ExecuteScalar()));

                // Every row is in set 3 with status 2 and a DateStamp two days back.
                var ins = new SqlCommand("INSERT INTO [Catalog] ([SetNameID], [Filename], [Storename], [Extension], [Status], [PlugIn], [DateStamp]) VALUES (3, @f, @s, @e, 2, '', @d)", c);
                // Two versions of a.txt under x01 and x02, and b.txt under x02.
                foreach (var row in new[] { new[] { "/d/a.txt", "a1", "x01" }, new[] { "/d/a.txt", "a2", "x02" }, new[] { "/d/b.txt", "b1", "x02" } })
                {
                    ins.Parameters.Clear();
                    ins.Parameters.AddWithValue("@f", row[0]); ins.Parameters.AddWithValue("@s", row[1]); ins.Parameters.AddWithValue("@e", row[2]); ins.Parameters.AddWithValue("@d", DateTime.Now.AddDays(-2));
                    Assert.Equal(1, ins.ExecuteNonQuery());
                }

                // RBSyncPurge: iType other than 0 deletes every row of the set with the extension
                var del = new SqlCommand("Delete_Catalog_Records", c) { CommandType = CommandType.StoredProcedure };
                del.Parameters.AddWithValue("@lngCatID", 0); del.Parameters.AddWithValue("@sStorename", "");
                // iType 1 with extension x02 and set 3 removes the a2 and b1 rows; SetNameID goes
                // in as the string "3".
                del.Parameters.AddWithValue("@sExt", "x02"); del.Parameters.AddWithValue("@SetNameID", "3"); del.Parameters.AddWithValue("@iType", 1);
                var count = new SqlParameter("@affectedcount", SqlDbType.Int) { Direction = ParameterDirection.Output };
                del.Parameters.Add(count);
                // ExecuteNonQuery gives -1 here, so the deleted count is read from the
                // @affectedcount output, which is 2.
                Assert.Equal(-1, del.ExecuteNonQuery());
                Assert.Equal(2, Convert.ToInt32(del.Parameters["@affectedcount"].Value));

                var versions = new SqlCommand("get_File_Versions_Info", c) { CommandType = CommandType.StoredProcedure };
                // Versions of /d/a.txt in set 3: only a1 survived the delete, so exactly one row
                // comes back.
                versions.Parameters.AddWithValue("@SetnameID", 3); versions.Parameters.AddWithValue("@sFilename", "/d/a.txt");
                versions.Parameters.AddWithValue("@sFile", ""); versions.Parameters.AddWithValue("@sFolder", "");
                using (var r = versions.ExecuteReader())
                {
                    Assert.True(r.Read());
                    Assert.Equal("a1", r["Storename"]);
                    Assert.False(r.Read());
                }
                // The one remaining row is dated two days back, so its DATEDIFF in days is 2 and
                // it counts.
                Assert.Equal(1, new SqlCommand("SELECT COUNT(*) FROM [Catalog] C WHERE DATEDIFF(DAY, [DateStamp], GETDATE()) > 0", c).ExecuteScalar());
            }
        }

        [Fact]
        public void Backup_then_restore_database_gives_the_rows_back()
        {
            string bak = Path.Combine(Work, "RBBACKUP.bak");
            using (var c = Server("RBBACKUP_BR"))
            {
                new SqlCommand("CREATE TABLE [dbo].[SetNames]([ID] [int] IDENTITY(1,1) NOT NULL, [Name] nvarchar(255) NULL, PRIMARY KEY (ID)) ON [PRIMARY]", c).ExecuteNonQuery();
                new SqlCommand("INSERT INTO [SetNames] ([Name]) VALUES (N'Documents'); INSERT INTO [SetNames] ([Name]) VALUES (N'Mail')", c).ExecuteNonQuery();
                // 014 frmBackupProgress.CloudAndPatch.cs: the path is bound as a parameter
                var backup = new SqlCommand("BACKUP DATABASE RBBACKUP_BR TO DISK = @DiskPath", c);
                // The disk path is bound as a parameter, with backslashes.
                backup.Parameters.AddWithValue("@DiskPath", bak.Replace('/', '\\'));
                backup.ExecuteNonQuery();
                // Both rows are deleted after the backup, so only the restore can bring them back.
                Assert.Equal(2, new SqlCommand("DELETE FROM [SetNames]", c).ExecuteNonQuery());
                // Restoring needs the database out of use, so this connection moves to master
                // first.
                c.ChangeDatabase("master");
                // Here the path is a literal, unlike in the BACKUP.
                new SqlCommand("RESTORE DATABASE [RBBACKUP_BR] FROM DISK = N'" + bak + "' WITH REPLACE", c).ExecuteNonQuery();
                c.ChangeDatabase("RBBACKUP_BR");
                Assert.Equal(2, new SqlCommand("SELECT COUNT(*) FROM [dbo].[SetNames]", c).ExecuteScalar());
                // 014 CheckDatabaseExists / DropDatabase
                c.ChangeDatabase("master");
                var check = new SqlCommand("SELECT * FROM master.dbo.sysdatabases WHERE [name] = @name", c);
                check.Parameters.AddWithValue("@name", "RBBACKUP_BR");
                using (var r = check.ExecuteReader()) Assert.True(r.HasRows);
                // SINGLE_USER WITH ROLLBACK IMMEDIATE ends other sessions still on the database,
                // so the DROP is not blocked.
                new SqlCommand("ALTER DATABASE \"RBBACKUP_BR\" SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE \"RBBACKUP_BR\"", c).ExecuteNonQuery();
                // The same query, run again, finds no row.
                using (var r = check.ExecuteReader()) Assert.False(r.HasRows);
            }
        }

        [Fact]
        public void A_bad_statement_throws_the_provider_exception()
        {
            string mdb = Path.Combine(Work, "bad.mdb");
            File.WriteAllBytes(mdb, new byte[0]);
            using (var db = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
            {
                db.Open();
                // A misspelt keyword fails when the statement is executed.
                Assert.Throws<OleDbException>(() => new OleDbCommand("SELEC * FROM [Catalog]", db).ExecuteNonQuery());
            }
            // Opening a file that does not exist throws, while the empty files above open.
            Assert.Throws<OleDbException>(() => new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(Work, "missing.mdb")).Open());
            using (var c = Server("RBBACKUP_ERR"))
            {
                var e = Assert.Throws<SqlException>(() => new SqlCommand("SELECT TOP 1 * FROM [dbo].[NoSuchTable]", c).ExecuteReader());
                // 208 is SQL Server's invalid object name error, carried as the exception's Number
                // with one entry in Errors.
                Assert.Equal(208, e.Number);
                Assert.Equal(1, e.Errors.Count);
            }
            // A missing database fails at Open with 4060, the cannot-open-database error.
            Assert.Equal(4060, Assert.Throws<SqlException>(() => new SqlConnection("Server=.;Database=NoSuchDb;Integrated Security=SSPI").Open()).Number);
        }
    }
}
