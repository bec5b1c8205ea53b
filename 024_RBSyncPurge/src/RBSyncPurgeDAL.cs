using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace RBSyncPurge
{
    // Missing from the first commit: RBSyncPurge's access to the catalog (Access through OleDb or SQL Server through
    // SqlClient, by DBConn.DB_Type, on DBConn.ConnectionString), written from its callers.
    public static class RBSyncPurgeDAL
    {
        static DbConnection Open()
        {
            DbConnection con = DBConn.DB_Type == Constants.SQLServer ? (DbConnection)new SqlConnection(DBConn.ConnectionString) : new OleDbConnection(DBConn.ConnectionString);
            con.Open();
            return con;
        }

        static DbCommand Command(DbConnection con, string sql)
        {
            DbCommand cmd = con.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandTimeout = 0;
            return cmd;
        }

        /// <summary>The rows of the query as table sTable.</summary>
        public static DataTable get_Data(string sql, string sTable)
        {
            DataTable dt = new DataTable(sTable);
            using (DbConnection con = Open())
            using (DbDataReader rdr = Command(con, sql).ExecuteReader())
                dt.Load(rdr);
            return dt;
        }

        /// <summary>Runs an INSERT, UPDATE, DELETE or DDL statement; the rows it touched.</summary>
        public static int Insert_Update_Delete_Record(string sql)
        {
            using (DbConnection con = Open())
                return Command(con, sql).ExecuteNonQuery();
        }

        public static int delete_Entry(string sql)
        {
            return Insert_Update_Delete_Record(sql);
        }

        /// <summary>The first value of a SELECT COUNT(*) (0 for none).</summary>
        public static int get_Count(string sql)
        {
            using (DbConnection con = Open())
            {
                object o = Command(con, sql).ExecuteScalar();
                return o == null || o == DBNull.Value ? 0 : Convert.ToInt32(o);
            }
        }

        /// <summary>The files of a query over Catalog (Filename, LPFilename).</summary>
        public static List<Files_List> get_List(string sql)
        {
            List<Files_List> list = new List<Files_List>();
            foreach (DataRow r in get_Data(sql, "Catalog").Rows)
                list.Add(new Files_List(Text(r, "Filename"), Text(r, "LPFilename")));
            return list;
        }

        /// <summary>The versions of a query over Catalog, read as RBSyncPurge's stored-procedure readers read them.</summary>
        public static List<File_Versions> get_FileVersions(string sql)
        {
            List<File_Versions> list = new List<File_Versions>();
            foreach (DataRow r in get_Data(sql, "Catalog").Rows)
            {
                DateTime dt = DateTime.MinValue;
                if (Text(r, "DateStamp") != "") dt = Convert.ToDateTime(r["DateStamp"]).ToUniversalTime();
                list.Add(new File_Versions(Number(r, "CatID"), Text(r, "Filename"), Text(r, "Extension"), Number(r, "LPathID"), Text(r, "LPFilename"),
                    Text(r, "Storename"), Number(r, "PrepSize"), Text(r, "SubFolder"), Text(r, "BackupLocation"), dt, Text(r, "Patch"), Text(r, "PatchName"),
                    Text(r, "FullPFolder"), Text(r, "BasePatchName"), Text(r, "DependentFolder"), Text(r, "Split") != "" && Convert.ToBoolean(r["Split"]),
                    Number(r, "SplitCount"), Text(r, "CloudBackupLocation"), (int)Number(r, "S3ID"), (int)Number(r, "GDID"), (int)Number(r, "ODID"),
                    (int)Number(r, "DBXID"), Text(r, "GoogleDriveFileID"), Text(r, "OneDriveFileID")));
            }
            return list;
        }

        // A column the query did not select, or a NULL, reads as "" / 0.
        static string Text(DataRow r, string col)
        {
            return r.Table.Columns.Contains(col) && r[col] != DBNull.Value ? Convert.ToString(r[col]) : "";
        }

        static long Number(DataRow r, string col)
        {
            string s = Text(r, col);
            return s == "" ? 0 : Convert.ToInt64(r[col]);
        }
    }
}
