using System;
using System.Data.SqlClient;
using System.IO;
using CalbeZo;
using Restore.UIControls;
using Xunit;

namespace Restore.Tests
{
    /// <summary>calbeZo.CreateLongPaths256 on a SQL Server catalog (the stand-in's databases in a temp folder).</summary>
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
                new SqlCommand("CREATE TABLE [Catalog]([ID] [bigint] NULL); CREATE TABLE [Schedule]([ID] [int] NULL)", c).ExecuteNonQuery();
            }
            using (var window = new calbeZo())
            {
                Manager.DBType = 1;
                Manager.DBServer = "(local)";
                Manager.DBName = "RBBACKUP";
                window.CreateLongPaths256();
            }
            using (var c = new SqlConnection("Server=(local);Integrated security=SSPI;database=RBBACKUP"))
            {
                c.Open();
                foreach (string q in new[] { "SELECT [LPathID], [SourceFolder], [SourceFile], [DestFolder], [DestFile] FROM [LongPaths256]",
                    "SELECT [LPathID], [PartialPurge], [BackupLocation] FROM [Catalog]", "SELECT [BackupLocation], [Purge] FROM [Schedule]" })
                    new SqlCommand(q, c).ExecuteReader().Dispose();
            }
        }
    }
}
