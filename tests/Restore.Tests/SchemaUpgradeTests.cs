/*
 * Runs two calbeZo catalog routines against a SQL Server instance at (local), reached with
 * integrated security, with RB_SQLSERVER_DIR pointing into the setup's temp folder. Each test
 * creates an RBBACKUP database holding only the tables the routine reads, points the window at it
 * through Manager or its private connection fields, calls the routine and checks the result with
 * SqlClient. CREATE DATABASE fails if RBBACKUP already exists on that server. Dispose clears the
 * variable and sets Manager.DBType back to 0, since these tests change it.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using CalbeZo;
using Restore.UIControls;
using Xunit;

namespace Restore.Tests
{
    /// <summary>calbeZo.CreateLongPaths256 and PopulateRestore_forSQLDB on a SQL Server catalog (the stand-in's databases in a temp folder).</summary>
    public class SchemaUpgradeTests : IDisposable
    {
        readonly RestoreSetup setup = new RestoreSetup();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", null);
            Manager.DBType = 0;
            setup.Dispose();
        }

        [Fact]
        public void CreateLongPaths256_adds_the_table_and_columns_on_sql_server()
        {
            Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.Combine(setup.Root, "sqlserver"));
            using (var c = new SqlConnection("Server=(local);Integrated security=SSPI;database=master"))
            {
                c.Open();
                new SqlCommand("CREATE DATABASE RBBACKUP", c).ExecuteNonQuery();
                c.ChangeDatabase("RBBACKUP");
                // Both tables hold only an ID column, so every other column the queries below read
                // has to come from CreateLongPaths256.
                new SqlCommand("CREATE TABLE [Catalog]([ID] [bigint] NULL); CREATE TABLE [Schedule]([ID] [int] NULL)", c).ExecuteNonQuery();
            }
            using (var window = new calbeZo())
            {
                // Set after the window is built and read when CreateLongPaths256 runs, which makes
                // the routine work on the SQL Server catalog.
                Manager.DBType = 1;
                Manager.DBServer = "(local)";
                Manager.DBName = "RBBACKUP";
                window.CreateLongPaths256();
            }
            using (var c = new SqlConnection("Server=(local);Integrated security=SSPI;database=RBBACKUP"))
            {
                c.Open();
                // A missing table or column makes ExecuteReader throw SqlException, so running
                // every query is the assertion; each reader is disposed at once.
                foreach (string q in new[] { "SELECT [LPathID], [SourceFolder], [SourceFile], [DestFolder], [DestFile] FROM [LongPaths256]",
                    "SELECT [LPathID], [PartialPurge], [BackupLocation] FROM [Catalog]", "SELECT [BackupLocation], [Purge] FROM [Schedule]" })
                    new SqlCommand(q, c).ExecuteReader().Dispose();
            }
        }

        [Fact]
        public void A_patch_whose_full_backup_is_named_in_LongPaths_takes_that_name_for_the_base_store_file_on_sql_server()
        {
            Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.Combine(setup.Root, "sqlserver"));
            // The full backup's name is 300 'd's under C:\, too long for the 255-character
            // Filename column.
            string cs = "Server=(local);Integrated security=SSPI;database=RBBACKUP", longName = "C:\\" + new string('d', 300) + ".txt";
            using (var c = new SqlConnection("Server=(local);Integrated security=SSPI;database=master"))
            {
                c.Open();
                new SqlCommand("CREATE DATABASE RBBACKUP", c).ExecuteNonQuery();
                c.ChangeDatabase("RBBACKUP");
                // the full backup (Patch 1, store method 0) of a file kept by its long path (path ID 7) only, with no Filename
                foreach (string q in new[] { "CREATE TABLE [Catalog]([ID] [bigint], [DateStamp] [datetime], [SetNameID] [int], [Extension] [varchar](5), [Filename] [nvarchar](255), [LPathID] [bigint], [Attributes] [nvarchar](255), " +
                    "[StoreMethod] [int], [StoreName] [nvarchar](255), [EncryptMethod] [int], [SubFolder] [varchar](15), [OrigSize] [bigint], [PrepSize] [bigint], [Patch] [bigint])", "CREATE VIEW FullCatalog AS SELECT * FROM [Catalog]",
                    "INSERT INTO [Catalog] VALUES (1, '2026-12-06', 1, 'x01', NULL, 7, '32', 0, NULL, 7, '/set1', 10, 10, 1)", "CREATE TABLE [LongPaths]([PathID] [bigint], [LongPath] [nvarchar](max))" })
                    new SqlCommand(q, c).ExecuteNonQuery();
                var lp = new SqlCommand("INSERT INTO [LongPaths] VALUES (7, @LongPath)", c);
                lp.Parameters.AddWithValue("@LongPath", longName);
                lp.ExecuteNonQuery();
            }
            using (var window = new calbeZo())
            {
                // the window's own SqlClient stand-in type, opened on the catalog as InitiateConnection opens it
                FieldInfo conn = window.GetType().GetField("sqlConn", BindingFlags.Instance | BindingFlags.NonPublic);
                // Creates the field's declared connection type with the connection string;
                // _ConnString is set to the same string.
                conn.SetValue(window, Activator.CreateInstance(conn.FieldType, cs));
                window.GetType().GetField("_ConnString", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, cs);
                // The patch of DEEP.TXT whose path ID 7 matches the full backup row inserted
                // above.
                var patch = new cRestore(2, "", "x01", "/set1", 1, new DateTime(2026, 12, 7), "32", "", 1, "P2.x01", 7, "", "DEEP.TXT", 10, 10, 2, "", false, "", 7, "1000");
                var info = (cRestore)RestoreSetup.Call(window, "PopulateRestore_forSQLDB", patch);
                // The base store name is the long path from LongPaths with the ".x01" extension
                // added.
                Assert.Equal(longName + ".x01", info.BaseStoreName);
            }
        }
    }
}
