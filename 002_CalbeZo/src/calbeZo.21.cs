using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Data.OleDb;
using System.Data.SqlClient;

using Microsoft.Win32;

using Restore.UIControls;

namespace CalbeZo
{
    public partial class calbeZo : Form
    {
        #region " Functions "

        private void getBackupSetNameWhileResume()
        {
            // The DataSet starts empty. If neither provider branch runs, it has no tables, and the
            // selection step below throws into its own catch.
            DataSet sDataSet = new DataSet();
            string sSetName = "";
            try
            {
                Manager.WriteLog("CALLING getBackupSetNameWhileResume()...");
                // The connection string is built only when it is empty. Later calls reuse the same
                // one.
                if (string.IsNullOrEmpty(_ConnString))
                {
                    InitiateConnection();
                }
                // Both -1 and 1 are accepted because Access stores a true Yes/No value as -1,
                // while a SQL Server bit stores it as 1.
                string sQuery = "SELECT Distinct(SetName) FROM FullCatalog WHERE [Restore] = -1 OR [Restore]=1";

                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(sQuery, connect);
                            // A CommandTimeout of 0 makes the command wait without limit, so a
                            // large catalog does not hit the default timeout.
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            OleDbDataAdapter Adapter = new OleDbDataAdapter();
                            Adapter.SelectCommand = cmd;
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            SqlDataAdapter Adapter = new SqlDataAdapter();
                            Adapter.SelectCommand = cmd;
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
            }
            try
            {
                if (sDataSet != null)
                {
                    // Indexing Tables[0] throws when the query failed and the DataSet holds no
                    // tables; the catch below logs that. A set is selected only when exactly one
                    // distinct set name is marked for restore. With zero or several, the current
                    // selection stays as it is.
                    if (sDataSet.Tables[0].Rows.Count == 1)
                    {
                        // Convert.ToString turns DBNull into an empty string, so the empty check
                        // below also covers a null set name.
                        sSetName = Convert.ToString(sDataSet.Tables[0].Rows[0]["SetName"] ?? "");
                        if (!string.IsNullOrEmpty(sSetName))
                        {
                            this.NGrestoreUI.setBackupSet(sSetName);
                        }
                    }
                }
                // Each provider branch opens and closes its own connection, so no connection stays
                // open after this method returns.
                sDataSet = null;
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
            }
        }
        private void update_FileIndex()
        {
            DataTable sDataTable = new DataTable();
            string sQuery = "";
            string sFileName = "";

            // These values are reset for each row, so a row that fails part-way cannot reuse the
            // previous row's ID or position.
            int ID = 0;
            int nLastIndexOf = 0;
            try
            {
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    // The LongPaths256 join is a RIGHT JOIN, so catalog rows without a long-path
                    // row come back with nulls. Adding strings with + turns the whole result null,
                    // and IIf then falls back to Catalog.Filename.
                    sQuery = "SELECT C.[ID], IIf(IsNull(L.[SourceFolder] + '\\' + L.[SourceFile]), C.[Filename], L.[SourceFolder] + '\\' + L.[SourceFile]) AS [Filename] " +
                            "From SetNames INNER JOIN (LongPaths256 L RIGHT JOIN [Catalog] C ON L.LPathID = C.LPathID) ON SetNames.ID = C.SetNameID " +
                            "Where C.FileIndex = 0 OR C.FileIndex Is Null ";
                }
                else
                {
                    // On SQL Server the long path is used only when LPathID is positive and the
                    // long-path row matches on extension and set. Otherwise the catalog's own
                    // Filename is used.
                    sQuery = "Select Catalog.[ID], CASE WHEN Catalog.LPathID > 0 AND Catalog.Extension = L.Extension AND Catalog.SetNameID = L.SetNameID THEN (L.SourceFolder + '\\' + L.SourceFile) ELSE Catalog.Filename END AS [FileName] " +
                             "From SetNames INNER JOIN (LongPaths256 L RIGHT JOIN [Catalog] ON L.LPathID = Catalog.LPathID) ON SetNames.ID = Catalog.SetNameID " +
                             "Where Catalog.FileIndex = 0 OR Catalog.FileIndex Is Null ";
                }
                // get_Data returns null when the query produced no table. In that case nothing is
                // updated.
                sDataTable = get_Data(sQuery);
                if (sDataTable != null)
                {
                    if (sDataTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < sDataTable.Rows.Count; i++)
                        {
                            sFileName = "";
                            ID = 0;
                            nLastIndexOf = 0;
                            try
                            {
                                sFileName = Convert.ToString(sDataTable.Rows[i]["FileName"]);
                                if (!string.IsNullOrEmpty(sFileName))
                                {
                                    if (sFileName.Contains("\\"))
                                    {
                                        // FileIndex is the zero-based position of the last
                                        // backslash, which is where the folder part ends. For
                                        // example, "C:\Data\a.txt" gives 7.
                                        nLastIndexOf = sFileName.LastIndexOf("\\");
                                    }
                                    // A DBNull ID becomes 0, which makes the check below skip the
                                    // row.
                                    ID = Convert.ToInt32((sDataTable.Rows[i]["ID"] == DBNull.Value ? 0 : Convert.ToInt32(sDataTable.Rows[i]["ID"])));
                                    // A row is updated only when it has a positive ID and a
                                    // backslash after position 0. Other rows keep FileIndex 0 or
                                    // null, so the next run selects them again.
                                    if (ID > 0 && nLastIndexOf > 0)
                                    {
                                        // Each row is written by its own statement on a new
                                        // connection. A failure stops only that row, because the
                                        // surrounding catch logs it and the loop goes on.
                                        string uQuery = "UPDATE [CATALOG] SET FileIndex = " + nLastIndexOf + " WHERE [ID] = " + ID + "";
                                        set_Data(uQuery);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
            }
        }
        private void add_FileIndex()
        {
            DataTable sDataTable = new DataTable();
            string Exists = "";
            try
            {
                // Only the column schema of this result is used. The DataTable still gets its
                // columns when the table is empty, so the check works on an empty catalog.
                string sQuery = "SELECT Top 1 * FROM [Catalog]";
                sDataTable = get_Data(sQuery);
                if (sDataTable != null)
                {
                    Exists = this.CheckColumnExists(sDataTable, "FileIndex");
                    // CheckColumnExists returns null when the column is missing. The column is
                    // added only in that case, so repeat calls do not alter the table.
                    if (Exists == null)
                    {
                        int opStatus = this.AddFieldsWithDefault("Catalog", "FileIndex", "Number", "Int");
                        try
                        {
                            // Existing rows are set to 0 so that update_FileIndex, which selects
                            // FileIndex 0 or null, picks them up. The value is sent as a quoted
                            // string, and the database converts it to the integer column.
                            opStatus = this.UpdateFieldsWithDefault("Catalog", "FileIndex", "0");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column FileIndex added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
            }
        }
        private string CheckColumnExists(DataTable dTable, string colName)
        {
            // The method returns "Exists" when the column is present and null otherwise. Callers
            // test for null, not for the text.
            string colNames = null;
            int nRepeat = 0;
            try
            {
                if (dTable.Rows.Count >= 0)
                {
                    foreach (DataColumn dc in dTable.Columns)
                    {
                        // The name comparison is ordinal and case-sensitive, so a column named
                        // "fileindex" does not count as a match.
                        if (dc.ColumnName == colName)
                        {
                            colNames = "Exists";
                            nRepeat = 1;
                        }
                    }
                }
                if (nRepeat == 0)
                {
                    colNames = null;
                }
            }
            catch (Exception)
            {
                // When the table cannot be read, the column is reported as missing.
                colNames = null;
            }
            return colNames;
        }
        /// <summary>
        /// Both a type name for Access and one for SQL Server are passed in. The column is added
        /// without a default value, so UpdateFieldsWithDefault fills the existing rows afterward.
        /// </summary>
        private int AddFieldsWithDefault(string TableName, string FieldName, string MDBType, string SQLType)
        {
            int rowsAffected = 0;
            string query = "";
            try
            {
                // The table name is bracketed and the field name is not. FieldName therefore has
                // to be a plain identifier without spaces.
                query = "ALTER TABLE [" + TableName + "] ADD " + FieldName + " " + SQLType;
                string MdbQuery = "ALTER TABLE [" + TableName + "] ADD " + FieldName + " " + MDBType;
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(query, connect);
                            connect.Open();
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(query, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(AddFieldsWithDefault) - " + ex.Message.ToString());
                // When the outer catch runs, the result is 1 for any exception with a message and
                // 0 only for an empty message.
                if (ex.Message == "")
                    rowsAffected = 0;
                else
                    rowsAffected = 1;
            }
            return rowsAffected;
        }
        private int UpdateFieldsWithDefault(string TableName, string FieldName, string Value)
        {
            int rowsAffected = 0;
            string query = "";
            try
            {

                // Every row of the table is updated, because the statement has no WHERE clause.
                query = "UPDATE [" + TableName + "] SET [" + FieldName + "] = '" + Value + "'";

                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(query, connect);
                            connect.Open();
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(UpdateFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(query, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(UpdateFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception) { }
            // The result is 0 whenever a statement fails, because the inner catches log the error
            // and leave rowsAffected at 0.
            return rowsAffected;
        }
        /// <summary>
        /// Every query is written to the log before it runs, which helps match a logged error to
        /// its statement.
        /// </summary>
        private DataTable get_Data(string sQuery)
        {
            Manager.WriteLog("CALLING get_Data()...");
            DataSet sDataSet = new DataSet();
            DataTable sDataTable = new DataTable();
            try
            {
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(sQuery, connect);
                            connect.Open();
                            OleDbDataAdapter Adapter = new OleDbDataAdapter();
                            Adapter.SelectCommand = cmd;
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            Adapter = null;
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in get_Data() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            SqlDataAdapter Adapter = new SqlDataAdapter();
                            Adapter.SelectCommand = cmd;
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            Adapter = null;
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in get_Data() - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in get_Data() - " + ex.Message.ToString());
            }
            // Null means the query failed or DBType was neither Access nor SQL Server. An empty
            // table means the query ran and matched nothing.
            if (sDataSet != null && sDataSet.Tables.Count > 0)
            {
                return sDataSet.Tables[0];
            }
            else
                return null;
        }
        /// <summary>
        /// Each write opens a new connection, so calling this in a loop costs one connection per
        /// row.
        /// </summary>
        private int set_Data(string sQuery)
        {
            Manager.WriteLog("CALLING set_Data()...");
            int res = 0;
            try
            {
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(sQuery, connect);
                            connect.Open();
                            res = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in set_Data() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            res = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in set_Data() - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in set_Data() - " + ex.Message.ToString());
            }
            // ExecuteNonQuery returns -1 for statements that report no row count. That value is
            // mapped to 1, so 0 is left to mean no rows changed or an error.
            if (res == -1)
            {
                res = 1;
            }
            return res;
        }
        #endregion
    }
}
