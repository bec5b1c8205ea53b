/*
 * Keeps a backup catalog database up to date and builds the queries a restore reads from, against
 * either a Jet file over OLE DB or SQL Server, as Manager.DBType selects. InitiateConnection fills
 * the shared _ConnString from Manager's settings and opens a long-lived connection into oleDB or
 * sqlConn. Most other methods open a short connection of their own from that string, so the string
 * must be set first, either by InitiateConnection or through ConnectionString. The add_* methods
 * and UpdateColumns read one Catalog row, look for a column by name and run ALTER TABLE when it is
 * missing. RestoreQuery and RestoreQuery_SQL drop and recreate a chain of saved queries or views
 * built on FullCatalog, then compose one final SELECT and return its open reader to the caller.
 * Database errors are mostly written with Manager.WriteLog and swallowed instead of thrown.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Data.Sql;
using System.Threading;
using Dart.PowerTCP.Ftp;
using System.Security.Cryptography;
using System.Globalization;

namespace garleRix
{
    /// <summary>
    /// Holds one database target at a time: the connection string in _ConnString, the Jet file path
    /// in _DBPath and the last connection InitiateConnection opened, in oleDB or sqlConn. Which
    /// dialect each method speaks is decided on every call from Manager.DBType, not from anything
    /// stored here.
    /// </summary>
    public class rbRestore
    {
        /// <summary>
        /// Set by InitiateConnection when Manager.DBType is SQL Server; each call of
        /// InitiateConnection replaces it with a newly opened connection. The SQL Server query
        /// methods below build their own connections from _ConnString instead.
        /// </summary>
        SqlConnection sqlConn;
        /// <summary>
        /// The Jet connection opened by InitiateConnection. RestoreQuery runs every one of its
        /// commands on it, and the OleDbDataReader it returns reads from it, so this connection has
        /// to stay open until the caller has finished with that reader.
        /// </summary>
        OleDbConnection oleDB;
        /// <summary>
        /// Starts at 0 and is not assigned anywhere else in this class, so every intDBType == 0
        /// test below takes its Jet branch, with #...# date literals, Mid(...) location tests and
        /// First(...) aggregates, whatever Manager.DBType holds.
        /// </summary>
        private int intDBType = 0;
        /// <summary>
        /// These four are copied from Manager by InitiateConnection on the SQL Server path and
        /// spliced into _ConnString; sDBPass is also the text that gets masked with **** when the
        /// connection string is logged.
        /// </summary>
        private string sDBDatabase = null;
        private string sDBServer = null;
        private string sDBUser = null;
        private string sDBPass = null;

        /// <summary>
        /// Win32 INI-file calls from kernel32 in their Unicode forms. GetPrivateProfileString
        /// copies the value of lpKeyName in section lpAppName of file lpFilename into
        /// lpReturnString, up to nSize characters, falling back to lpDefault when the key is
        /// missing, and returns the number of characters copied. WritePrivateProfileString writes
        /// the key, creating the section or file when needed.
        /// </summary>
        [DllImport("KERNEL32.DLL", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnString, int nSize, string lpFilename);
        [DllImport("KERNEL32.DLL", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFilename);

        /// <summary>
        /// Brings the Catalog table up to a newer column set in one step: when DependentFolder is
        /// missing it adds DependentFolder, DependentSN, ProcessStage and Delete together, so the
        /// presence of that one column stands for all four. A table that already has
        /// DependentFolder but lacks one of the other three is left as it is. Any error, including
        /// GetDetails throwing on a failed read, ends in the catch below with a log line and
        /// nothing is rethrown.
        /// </summary>
        private void UpdateColumns()
        {
            DataTable dtTable = new DataTable();
            string sColumn = "";
            int intflag = 0;
            try
            {
                Manager.WriteLog("CALLING UpdateColumns()...");
                // GetDetails calls InitiateConnection itself, so _ConnString is refreshed from
                // Manager before the probe and this method needs nothing set beforehand.
                dtTable = GetDetails("Catalog");

                if (dtTable != null)
                {
                    Manager.WriteLog("step 1");
                    sColumn = CheckColumnExists(dtTable, "DependentFolder");
                    intflag = 0;
                    if (sColumn == null)
                    {
                        Manager.WriteLog("step 2");
                        // Value is "" for all four calls, so no DEFAULT clause is added and
                        // existing rows hold NULL in the new columns. AddFieldsWithDefault
                        // brackets the field name, which lets the reserved word Delete be used as
                        // a column name here. One column type for each dialect is passed, Jet
                        // first and SQL Server second.
                        intflag = AddFieldsWithDefault("Catalog", "DependentFolder", "Text(255)", "Varchar(255)", "");
                        intflag = AddFieldsWithDefault("Catalog", "DependentSN", "Text(255)", "Varchar(255)", "");
                        intflag = AddFieldsWithDefault("Catalog", "ProcessStage", "Text(1)", "Varchar(1)", "");
                        intflag = AddFieldsWithDefault("Catalog", "Delete", "YesNo", "bit", "");
                        Manager.WriteLog("step 3");
                    }
                }
            }
            catch (Exception Ex)
            {
                Manager.WriteLog("Excp(UpdateColumns) - " + Ex.Message.ToString());
            }
        }
        
        /// <summary>
        /// Reads the first row of TableName, mainly for its column list: the returned table carries
        /// every column name even when the source table has no rows, which is all CheckColumnExists
        /// needs, and Top 1 keeps the read small. InitiateConnection runs first on every call, so
        /// _ConnString is rebuilt from Manager and a shared connection is opened as a side effect.
        /// A failed open or fill is logged by the inner catch and leaves the DataSet without
        /// tables.
        /// </summary>
        private DataTable GetDetails(string TableName)
        {
            InitiateConnection();
            string queryString = "";
            DataSet myDataSet = new DataSet();
            try
            {
                // The name goes inside square brackets so a table name with spaces or a reserved
                // word still parses, in Jet SQL and in T-SQL alike.
                queryString = "Select Top 1 * From [" + TableName + "]";
                Manager.WriteLog("CALLING GetDetails()...");
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        // Each call gets its own connection, opened here and disposed at the end
                        // of the using block, separate from the oleDB field that
                        // InitiateConnection has just opened.
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(queryString, myConnection);
                            myConnection.Open();
                            OleDbDataAdapter myAdapter = new OleDbDataAdapter();
                            myAdapter.SelectCommand = myCommand;
                            myAdapter.Fill(myDataSet);
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(GetDetails) - " + Ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(queryString, myConnection);
                            // CommandTimeout 0 lets the command run with no time limit; every SQL
                            // Server command in this class sets it the same way.
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            SqlDataAdapter myAdapter = new SqlDataAdapter();
                            myAdapter.SelectCommand = myCommand;
                            myAdapter.Fill(myDataSet);
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(GetDetails) - " + Ex.Message.ToString());
                    }
                }
            }
            catch (Exception Ex)
            {
                Manager.WriteLog("Excp(GetDetails) - " + Ex.Message.ToString());
            }
            // This line is outside every try: when neither branch filled the DataSet, for example
            // because Manager.DBType matches neither value or the fill failed, indexing table 0 of
            // the empty collection throws out of this method to the caller.
            return myDataSet.Tables[0];
        }

        /// <summary>
        /// Returns "" when dTable has a column named exactly colName and null when it does not or
        /// when anything throws, so callers test the result for null. The match uses the ordinal,
        /// case-sensitive string ==, so "fileindex" does not match a column named FileIndex. The
        /// loop keeps scanning after a match; only iFound decides the result, and an empty table
        /// still works because only its columns are read.
        /// </summary>
        private string CheckColumnExists(DataTable dTable, string colName)
        {
            string colValue = "";
            int iFound = 0;
            try
            {
                if (dTable.Rows.Count >= 0)
                {
                    foreach (DataColumn dcColumn in dTable.Columns)
                    {
                        if (dcColumn.ColumnName == colName)
                        {
                            colValue = "";
                            iFound = 1;
                        }
                    }
                }
                if (iFound == 0)
                {
                    colValue = null;
                }

            }
            catch (Exception Ex)
            {
                colValue = null;
            }
            return colValue;
        }
        /// <summary>
        /// Builds an ALTER TABLE ... ADD statement. When Value is not empty, DEFAULT is added with
        /// Value spliced in as it is given; an empty Value adds no DEFAULT.
        /// </summary>
        private int AddFieldsWithDefault(string TableName, string FieldName, string MDBType, string SQLType, string Value)
        {
            // rVal stays 0 on every path, since the outer catch also sets 0, so callers always get
            // 0 back and learn about a failure only from the log.
            int rVal = 0;
            // InitiateConnection runs on every use, refreshing _ConnString from Manager and
            // opening a new shared connection before the ALTER itself runs on its own short-lived
            // connection below.
            InitiateConnection();
            string intQuery = "";
            string mdbQuery = "";
            try
            {
                // Worked example: TableName Catalog, FieldName ProcessStage, SQLType Varchar(1)
                // and Value "" give ALTER TABLE [Catalog] ADD [ProcessStage] Varchar(1). A Value
                // of 0 would append DEFAULT 0 with no quotes around it, so a text default has to
                // arrive with its own quotes already in place.
                intQuery = "ALTER TABLE [" + TableName + "] ADD [" + FieldName + "] " + SQLType + (string.IsNullOrEmpty(Value) ? "" : " DEFAULT " + Value);
                mdbQuery = "ALTER TABLE [" + TableName + "] ADD [" + FieldName + "] " + MDBType + (string.IsNullOrEmpty(Value) ? "" : " DEFAULT " + Value);
                Manager.WriteLog("CALLING AddFieldsWithDefault() - " + intQuery);
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(intQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + Ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(intQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + Ex.Message.ToString());
                    }
                }
            }
            catch (Exception Ex)
            {
                Manager.WriteLog("Excp(AddFieldsWithDefault) - " + Ex.Message.ToString());
                rVal = 0;
            }
            return rVal;
        }

        /// <summary>
        /// Builds _ConnString from Manager's settings and opens one connection of the matching kind
        /// into oleDB or sqlConn. For Jet it only copies Manager.DBPath into _DBPath; the Jet
        /// string is built further down and only while _ConnString is still null, so a Jet string
        /// set earlier, by a previous call or through ConnectionString, is kept even if DBPath
        /// changes later. For SQL Server the string is rebuilt on every call. Errors are logged at
        /// two levels and never thrown, so a caller cannot tell from the call whether a connection
        /// opened.
        /// </summary>
        public void InitiateConnection()
        {
            try
            {
                Manager.DevLog = "True";
                Manager.WriteLog("CALLING InitiateConnection(Ctrl)...");
                try
                {
                    Manager.WriteLog("DBType - " + Manager.DBType.ToString());
                    if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                    {
                        _DBPath = Manager.DBPath.ToString();
                    }
                    else
                    {
                        Manager.WriteLog("DBServer - " + Manager.DBServer.ToString());
                        Manager.WriteLog("DBName - " + Manager.DBName.ToString());
                        sDBServer = Manager.DBServer.ToString();
                        sDBDatabase = Manager.DBName.ToString();
                        sDBUser = Manager.DBUser.ToString();
                        sDBPass = Manager.DBPass.ToString();

                        // Connect Timeout=0 makes SqlClient wait for the server with no time
                        // limit, and MultipleActiveResultSets=true lets one connection carry more
                        // than one open reader at a time.
                        _ConnString = "Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;Connect Timeout=0;";
                        // An empty or null DBUser selects Windows authentication (SSPI); anything
                        // else selects a SQL login with DBUser and DBPass. Example: DBServer S1,
                        // DBName Cat and an empty DBUser give Data Source=S1;Initial
                        // Catalog=Cat;Integrated
                        // Security=SSPI;MultipleActiveResultSets=true;Connect Timeout=0;.
                        if (sDBUser == null || sDBUser == "")
                            _ConnString = "Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";Integrated Security=SSPI;MultipleActiveResultSets=true;Connect Timeout=0;";
                        else
                            _ConnString = "Data Source=" + sDBServer + ";Initial Catalog=" + sDBDatabase + ";User ID=" + sDBUser + ";Password=" + sDBPass + ";MultipleActiveResultSets=true;Connect Timeout=0;";
                    }
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error in InitiateConnection() - " + ex.Message.ToString());
                }
                // Manager.DBPath.ToString() runs here on both paths and outside the inner try; if
                // DBPath is null the exception goes to the outer catch, and the rest of the
                // method, including the open, is skipped.
                Manager.WriteLog("DBPath - " + Manager.DBPath.ToString());
                if (_ConnString == null)
                {
                    // Jet fallback used while no connection string exists yet: a null path is
                    // replaced by a fixed default file, and the string uses the Jet 4.0 OLE DB
                    // provider with the default Admin user.
                    if (this._DBPath == null)
                        this._DBPath = "C:\\Program Files\\Remote Backup\\backup.mdb";
                    // intDBType is always 0 here, so this branch runs whenever _ConnString is
                    // still null at this point, including on the SQL Server path if the SQL string
                    // was not built above because of an exception.
                    if (intDBType == 0)
                        _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + this._DBPath;
                }

                // When a password is set, every occurrence of its text in the logged string is
                // replaced by ****; with no password the string is logged unchanged.
                Manager.WriteLog("InitiateConnection() _ConnString - " + (string.IsNullOrEmpty(sDBPass) ? _ConnString.ToString() : _ConnString.Replace(sDBPass, "****")));
                // Each call creates and opens a fresh connection for the current Manager.DBType
                // and stores it in the field; RestoreQuery relies on oleDB being open from this
                // step.
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    oleDB = new OleDbConnection(_ConnString);
                    oleDB.Open();
                    Manager.WriteLog("oleDB opened.");
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    sqlConn = new SqlConnection(_ConnString);
                    sqlConn.Open();
                    Manager.WriteLog("sqlConn opened.");
                }
            }
            catch (Exception e)
            {
                Manager.WriteLog("Error in InitiateConnection() - " + e.Message);
            }
        }

        /// <summary>
        /// Jet-only helper that returns a newly opened OleDbConnection, or null when anything
        /// fails. It builds the Jet string with the default path only while _ConnString is null and
        /// otherwise uses _ConnString as it is, ignoring Manager.DBType. The caller owns the
        /// returned connection and has to close it.
        /// </summary>
        private OleDbConnection getConnection()
        {
            try
            {
                if (_ConnString == null)
                {
                    if (this._DBPath == null)
                        this._DBPath = "C:\\Program Files\\Remote Backup\\backup.mdb";
                    _ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;User ID=Admin;Data Source=" + this._DBPath;
                }
                OleDbConnection dbConn = new OleDbConnection(_ConnString);
                dbConn.Open();
                return dbConn;
            }
            catch (System.Exception e)
            {
                Manager.WriteLog("Error in establishing connection to the database " + e.Message);
                return null;
            }
        }
        private long lngFileIndexCatID = 0;
        /// <summary>
        /// Plain access to _DBPath. A value set here is read by the Jet fallbacks only while
        /// _ConnString is null, and InitiateConnection overwrites it from Manager.DBPath whenever
        /// Manager.DBType is Access.
        /// </summary>
        public string DBPath
        {
            get
            {
                return _DBPath;
            }
            set
            {
                _DBPath = value;
            }
        }
        /// <summary>
        /// Direct access to the string that every query method here reads. Setting it lets
        /// get_Data, Update_Data, set_Data and the add_* methods run without InitiateConnection. A
        /// Jet string set here survives later InitiateConnection calls, while on the SQL Server
        /// path InitiateConnection replaces it with the string it builds from Manager. Changing it
        /// does not reopen oleDB or sqlConn.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return _ConnString;
            }
            set
            {
                _ConnString = value;
            }
        }

        /// <summary>
        /// Adds a numeric FileIndex column to Catalog when it is missing, then sets every existing
        /// row to 0. The probe goes through get_Data, which does not call InitiateConnection, so
        /// _ConnString must already be set. FileIndex is the position that RestoreQuery and
        /// RestoreQuery_SQL add 2 to when they cut the file-name part out of OrigName for masks
        /// that contain a dot.
        /// </summary>
        public void add_FileIndex()
        {
            DataTable dtTable = new DataTable();
            string sColumn = "";
            try
            {
                string strSQL = "SELECT Top 1 * FROM [Catalog]";
                dtTable = get_Data(strSQL);
                if (dtTable != null)
                {
                    sColumn = CheckColumnExists(dtTable, "FileIndex");
                    if (sColumn == null)
                    {
                        // The four-argument AddFieldsWithDefault puts FieldName into the statement
                        // without brackets and adds no DEFAULT: this call gives ALTER TABLE
                        // [Catalog] ADD FileIndex Int as the SQL Server statement.
                        AddFieldsWithDefault("Catalog", "FileIndex", "Number", "Int");
                        try
                        {
                            // UpdateFieldsWithDefault has no WHERE clause, so every row in Catalog
                            // gets the value, here written as the quoted literal '0'. A failure
                            // inside it is logged there, so this catch sees only what escapes that
                            // method.
                            UpdateFieldsWithDefault("Catalog", "FileIndex", "0");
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
        /// <summary>
        /// Same probe, add and fill sequence as add_FileIndex for a FileVersion text column,
        /// nvarchar(50) on SQL Server. Existing rows are then set to an empty string, so they hold
        /// '' rather than NULL.
        /// </summary>
        public void add_FileVersion()
        {
            DataTable dtTable = new DataTable();
            string sColumn = "";
            try
            {
                string strSQL = "SELECT Top 1 * FROM [Catalog]";
                dtTable = get_Data(strSQL);
                if (dtTable != null)
                {
                    sColumn = CheckColumnExists(dtTable, "FileVersion");
                    if (sColumn == null)
                    {

                        AddFieldsWithDefault("Catalog", "FileVersion", "Text", "nvarchar(50)");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "FileVersion", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_FileVersion) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column FileVersion added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_FileVersion) - " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same sequence for ProcessStage, one character wide on SQL Server, filled with ''.
        /// UpdateColumns also adds this column, but only when DependentFolder is missing; whichever
        /// of the two runs second finds the column present here or has its ALTER logged as an error
        /// there.
        /// </summary>
        public void add_ProcessStage()
        {
            DataTable dtTable = new DataTable();
            string sColumn = "";
            try
            {
                string strSQL = "SELECT Top 1 * FROM [Catalog]";
                dtTable = get_Data(strSQL);
                if (dtTable != null)
                {
                    sColumn = CheckColumnExists(dtTable, "ProcessStage");
                    if (sColumn == null)
                    {
                        AddFieldsWithDefault("Catalog", "ProcessStage", "Text", "Varchar(1)");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "ProcessStage", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_ProcessStage) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column ProcessStage added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_ProcessStage) - " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Same sequence for the Delete flag column, a bit on SQL Server. The name is passed with
        /// brackets because the four-argument AddFieldsWithDefault does not add them, and DELETE is
        /// a reserved word in both Jet SQL and T-SQL.
        /// </summary>
        public void add_Delete()
        {
            DataTable dtTable = new DataTable();
            string sColumn = "";
            try
            {
                string strSQL = "SELECT Top 1 * FROM [Catalog]";
                dtTable = get_Data(strSQL);
                if (dtTable != null)
                {
                    sColumn = CheckColumnExists(dtTable, "[Delete]");
                    if (sColumn == null)
                    {
                        AddFieldsWithDefault("Catalog", "[Delete]", "Yes/No", "Bit");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "[Delete]", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_Delete) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column Delete added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_Delete) - " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same sequence for a BackupLocation text column, filling existing rows with '1000'. The
        /// restore queries read this text one character per place, position 1 for Server, 2 for
        /// Local and 3 for Cloud, each matching when that character is '1'; so rows filled here
        /// match the Server filter and neither Local nor Cloud.
        /// </summary>
        public void add_BackupLocation()
        {
            DataTable dtTable = new DataTable();
            string sColumn = "";
            try
            {
                string strSQL = "SELECT Top 1 * FROM [Catalog]";
                dtTable = get_Data(strSQL);
                if (dtTable != null)
                {
                    sColumn = CheckColumnExists(dtTable, "BackupLocation");
                    if (sColumn == null)
                    {

                        AddFieldsWithDefault("Catalog", "BackupLocation", "Text", "nvarchar(50)");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "BackupLocation", "1000");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_BackupLocation) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column BackupLocation added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_BackupLocation) - " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Same sequence for a one-character PartialPurge column filled with ''. CreateLongPaths256
        /// adds the same column to Catalog, so whichever runs second finds it present here or has
        /// its ALTER error swallowed there.
        /// </summary>
        public void add_PartialPurge()
        {
            DataTable dtTable = new DataTable();
            string sColumn = "";
            try
            {
                string strSQL = "SELECT Top 1 * FROM [Catalog]";
                dtTable = get_Data(strSQL);
                if (dtTable != null)
                {
                    sColumn = CheckColumnExists(dtTable, "PartialPurge");
                    if (sColumn == null)
                    {
                        AddFieldsWithDefault("Catalog", "PartialPurge", "Text", "nvarchar(1)");
                        try
                        {
                            UpdateFieldsWithDefault("Catalog", "PartialPurge", "");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_PartialPurge) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column PartialPurge added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_FileVersion) - " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs sQuery as a non-query on a fresh connection of the kind Manager.DBType names and
        /// discards the affected-row count; failures are only logged. set_Data returns that count
        /// when it matters. The whole query text goes to the log before it runs, so any value
        /// spliced into it is logged too.
        /// </summary>
        public void Update_Data(string sQuery)
        {
            Manager.WriteLog("CALLING Update_Data()...");
            try
            {
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in Update_Data() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in Update_Data() - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in Update_Data() - " + ex.Message.ToString());
            }
            finally
            { }
        }
        /// <summary>
        /// Runs sQuery and returns its first result table. Unlike GetDetails it does not call
        /// InitiateConnection, so _ConnString must already be set. On failure the error is logged,
        /// the DataSet stays empty and indexing table 0 below throws out of the method; the finally
        /// block does nothing, so callers rely on their own try. Example: the Restore All count
        /// query comes back as one row with columns CNT and OrigSize.
        /// </summary>
        public DataTable get_Data(string sQuery)
        {
            Manager.WriteLog("CALLING get_Data()...");
            DataSet myDataSet = new DataSet();
            DataTable DT = new DataTable();
            try
            {
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            OleDbDataAdapter myAdapter = new OleDbDataAdapter();
                            myAdapter.SelectCommand = myCommand;
                            myAdapter.Fill(myDataSet);
                            myConnection.Close();
                            myAdapter = null;
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in get_Data() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            SqlDataAdapter myAdapter = new SqlDataAdapter();
                            myAdapter.SelectCommand = myCommand;
                            myAdapter.Fill(myDataSet);
                            myConnection.Close();
                            myAdapter = null;
                            myCommand = null;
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
            finally
            { }
            return myDataSet.Tables[0];
        }
        /// <summary>
        /// Returns the affected-row count from ExecuteNonQuery with -1 mapped to 1. ADO.NET reports
        /// -1 for statements that affect no rows, such as CREATE or ALTER, so a successful DDL
        /// statement returns 1, an UPDATE touching 3 rows returns 3, and a failure or an UPDATE
        /// matching nothing returns 0.
        /// </summary>
        private int set_Data(string sQuery)
        {
            Manager.WriteLog("CALLING set_Data()...");
            int dat = 0;
            try
            {
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            // The count is stored only when ExecuteNonQuery returns; an exception
                            // leaves dat at 0 and is logged by the catch below.
                            dat = myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in set_Data() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            dat = myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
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
            finally
            { }
            if (dat == -1)
                dat = 1;
            return dat;
        }

        /// <summary>
        /// Overload used by the add_* methods: no DEFAULT clause and no brackets around FieldName,
        /// so a reserved or spaced name has to arrive already bracketed. It returns the
        /// ExecuteNonQuery result, which ADO.NET gives as -1 for ALTER TABLE, or 0 when the inner
        /// try logs an error. It does not call InitiateConnection, so _ConnString must already be
        /// set.
        /// </summary>
        private int AddFieldsWithDefault(string TableName, string FieldName, string MDBType, string SQLType)
        {
            int rVal = 0;
            string intQuery = "";
            string mdbQuery = "";
            try
            {
                // Worked example: ("Catalog", "[Delete]", "Yes/No", "Bit") gives ALTER TABLE
                // [Catalog] ADD [Delete] Bit as the SQL Server statement.
                intQuery = "ALTER TABLE [" + TableName + "] ADD " + FieldName + " " + SQLType;
                mdbQuery = "ALTER TABLE [" + TableName + "] ADD " + FieldName + " " + MDBType;
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(intQuery, myConnection);
                            myConnection.Open();
                            rVal = myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + Ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(intQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            rVal = myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + Ex.Message.ToString());
                    }
                }
            }
            catch (Exception Ex)
            {
                // Reached only for errors outside both inner tries, since each of them catches
                // everything itself; then any non-empty message sets the result to 1 and an empty
                // one to 0.
                Manager.WriteLog("Excp(AddFieldsWithDefault) - " + Ex.Message.ToString());
                if (Ex.Message == "")
                {
                    rVal = 0;
                }
                else
                {
                    rVal = 1;
                }
            }
            return rVal;
        }
        /// <summary>
        /// Sets FieldName to Value in every row of TableName, always as a quoted string literal:
        /// ("Catalog", "FileIndex", "0") gives UPDATE [Catalog] SET [FileIndex] = '0'. FieldName is
        /// bracketed here, unlike in the four-argument AddFieldsWithDefault. It returns the
        /// affected-row count, or 0 when anything fails; the outer catch is empty, so an error
        /// outside the inner tries leaves no log line.
        /// </summary>
        private int UpdateFieldsWithDefault(string TableName, string FieldName, string Value)
        {
            int rVal = 0;
            string intQuery = "";
            try
            {
                intQuery = "UPDATE [" + TableName + "] SET [" + FieldName + "] = '" + Value + "'";
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(intQuery, myConnection);
                            myConnection.Open();
                            rVal = myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(UpdateFieldsWithDefault) - " + Ex.Message.ToString());
                    }
                    finally
                    { }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(intQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            rVal = myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Manager.WriteLog("Excp(UpdateFieldsWithDefault) - " + Ex.Message.ToString());
                    }
                    finally
                    { }
                }
            }
            catch (Exception Ex)
            { }
            return rVal;
        }
        /// <summary>
        /// Creates the LongPaths256 table, adds LPathID, PartialPurge and BackupLocation to Catalog
        /// and BackupLocation and Purge to Schedule, using each dialect's own DDL. Each statement
        /// sits in its own try with an empty catch, so one that fails because the object already
        /// exists does not stop the rest, and the method can be run again on a database that has
        /// some of these objects. InitiateConnection runs only when _ConnString is empty; a string
        /// already set is used as it is, while Manager.DBType picks the DDL.
        /// </summary>
        public void CreateLongPaths256()
        {
            string sQuery = "";
            Manager.WriteLog("calling CreateLongPaths256()...");
            try
            {
                if (string.IsNullOrEmpty(_ConnString))
                    InitiateConnection();

                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        // LPathID is the key that Catalog.LPathID refers to; the four MEMO columns
                        // hold the source and destination folder and file parts of a path.
                        // FullCatalog in RestoreQuery right-joins this table on LPathID and
                        // rebuilds OrigName from SourceFolder and SourceFile.
                        sQuery = "CREATE TABLE [LongPaths256]([LPathID] AUTOINCREMENT NOT NULL PRIMARY KEY ,[SourceFolder] MEMO NOT NULL ,[SourceFile] MEMO NOT NULL ,[DestFolder] MEMO NOT NULL ,[DestFile] MEMO NOT NULL)";
                        Manager.WriteLog("QUERY(1) - " + sQuery);
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        // The Jet statements use ADD COLUMN; the T-SQL statements further down
                        // write plain ADD, since T-SQL does not accept the COLUMN keyword in ALTER
                        // TABLE.
                        sQuery = "ALTER TABLE [Catalog] ADD COLUMN [LPathID] LONG";
                        Manager.WriteLog("QUERY(2) - " + sQuery);
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        // Catalog gets PartialPurge and BackupLocation here too, so
                        // add_PartialPurge and add_BackupLocation find those columns present when
                        // this method has run first, and skip their own ALTER and fill.
                        sQuery = "ALTER TABLE [Schedule] ADD COLUMN [BackupLocation] TEXT(255)";
                        Manager.WriteLog("QUERY(3) - " + sQuery);
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        sQuery = "ALTER TABLE [Schedule] ADD COLUMN [Purge] TEXT(100)";
                        Manager.WriteLog("QUERY(4) - " + sQuery);
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        sQuery = "ALTER TABLE [Catalog] ADD COLUMN [PartialPurge] TEXT(1)";
                        Manager.WriteLog("QUERY(5) - " + sQuery);
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        sQuery = "ALTER TABLE [Catalog] ADD COLUMN [BackupLocation] TEXT(255)";
                        Manager.WriteLog("QUERY(6) - " + sQuery);
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    try
                    {
                        // The same steps in T-SQL: IDENTITY gives the key, nvarchar(max) holds the
                        // long path parts.
                        sQuery = "CREATE TABLE [LongPaths256]([LPathID] bigint IDENTITY(1,1) NOT NULL ,[SourceFolder] nvarchar(max) NOT NULL ,[SourceFile] nvarchar(max) NOT NULL ,[DestFolder] nvarchar(max) NOT NULL ,[DestFile] nvarchar(max) NOT NULL ,PRIMARY KEY ([LPathID]))";
                        Manager.WriteLog("QUERY(1) - " + sQuery);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        // bigint matches the bigint IDENTITY key of LongPaths256, so
                        // Catalog.LPathID can hold any key that table produces.
                        sQuery = "ALTER TABLE [Catalog] ADD [LPathID] bigint";
                        Manager.WriteLog("QUERY(2) - " + sQuery);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        sQuery = "ALTER TABLE [Schedule] ADD [BackupLocation] nvarchar(255)";
                        Manager.WriteLog("QUERY(3) - " + sQuery);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        sQuery = "ALTER TABLE [Schedule] ADD [Purge] nvarchar(100)";
                        Manager.WriteLog("QUERY(4) - " + sQuery);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        sQuery = "ALTER TABLE [Catalog] ADD [PartialPurge] nvarchar(1)";
                        Manager.WriteLog("QUERY(5) - " + sQuery);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                    try
                    {
                        sQuery = "ALTER TABLE [Catalog] ADD [BackupLocation] nvarchar(255)";
                        Manager.WriteLog("QUERY(6) - " + sQuery);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    { }
                }
            }
            catch (Exception ex)
            { }
        }
        /// <summary>
        /// Drops the named view or saved query by prefixing DROP VIEW to the name, on a new
        /// connection of the kind Manager.DBType names. The name goes in without brackets. Every
        /// error is swallowed without a log line, so dropping a name that does not exist does
        /// nothing visible; the restore methods call it before each CREATE so the CREATE does not
        /// fail on a name that is already taken.
        /// </summary>
        private void DeleteQuery(string sQuery)
        {
            try
            {
                Manager.WriteLog("CALLING DeleteQuery()...");

                sQuery = "DROP VIEW " + sQuery;
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == (int)Manager.rbDBType.MSAccess)
                {
                    try
                    {
                        using (OleDbConnection myConnection = new OleDbConnection(_ConnString))
                        {
                            OleDbCommand myCommand = new OleDbCommand(sQuery, myConnection);
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;

                        }
                    }
                    catch (Exception Ex)
                    {
                    }
                }
                else if (Manager.DBType == (int)Manager.rbDBType.SQLServer)
                {
                    SqlCommand objCommand = new SqlCommand();
                    try
                    {
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(sQuery, myConnection);
                            myCommand.CommandTimeout = 0;
                            myConnection.Open();
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception Ex)
                    {
                    }
                }
            }
            catch (Exception Ex)
            {
            }
        }
        /// <summary>
        /// Public field behind the DBPath property; InitiateConnection fills it from Manager.DBPath
        /// on the Jet path, and the Jet fallbacks replace a null value with a fixed default file.
        /// </summary>
        public string _DBPath = null;
        private string _sPatchRefPath = null;
        private string _sRefPath = null;
        private bool bResumeRestore = false;
        /// <summary>
        /// Jet version of the restore query. On the oleDB connection it rebuilds a chain of saved
        /// queries: FullCatalog (Catalog with SetNames and LongPaths256), FullCatalogBySet,
        /// qryGetLatestBySet, qryGetLatest and, for latest-only restores, FullCatalogLatest or
        /// FullCatalogLatestBySet. Then it runs one SELECT over the chosen one, filtered by set,
        /// date window, backup location and file masks. InitiateConnection must have opened oleDB
        /// first. It returns an open OleDbDataReader on that shared connection, or null when the
        /// final query fails.
        /// </summary>
        public OleDbDataReader RestoreQuery(long lngSetID, bool bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {
            Manager.WriteLog("CALLING RestoreQuery()...");
            int intVariantSet;
            string strSQL = null;
            string strStatusWhere = null;
            string strExtention = null;
            string strMask = null;
            string strSQL2 = null;
            string Q = null;
            string d1 = null;
            // One OleDbCommand is reused for every statement below, with only its CommandText
            // changing; its Connection is the shared oleDB, not one of the short connections that
            // DeleteQuery and get_Data open.
            OleDbCommand dbSQLCommand = new OleDbCommand();
            OleDbDataReader sdrReader = null;
            string strSQLWhere = null;
            string strSQLSets = null;
            string strWhere = " WHERE";
            string highChar = null;
            string[] arrMask;
            string filemask = null;
            // Dates are written with the en-US culture, month before day, whatever the machine's
            // own culture is, so the text inside the #...# literals has one fixed layout.
            CultureInfo culture = new CultureInfo("en-US");
            // In a Restore All run, batches after the first skip every DROP and CREATE below and
            // keep reading the objects the first batch made. The text must be exactly "Batch 1"
            // for this test to treat it as the first batch.
            if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
            {
                //skip this step if Restore All and not the first batch
            }
            else
            {
                //create Full Catalog
                dbSQLCommand.Connection = oleDB;
                try
                {
                    DeleteQuery("FullCatalog"); //delete previous views
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }
                try
                {
                    // OrigName: in Jet, + with a Null operand gives Null, so when the right join
                    // finds no LongPaths256 row the concatenation is Null and IIf falls back to
                    // Catalog.Filename; otherwise OrigName is SourceFolder followed directly by
                    // SourceFile, with nothing added between them. The RIGHT JOIN keeps every
                    // Catalog row, and the INNER JOIN with SetNames drops rows whose SetNameID has
                    // no matching set.
                    strSQL = "SELECT [Catalog].ID, [Catalog].DateStamp, [Catalog].SetNameID, [Catalog].Extension, [Catalog].[File], [Catalog].[Restore], [Catalog].[Delete], [Catalog].Status, [Catalog].Attributes, [Catalog].Filename, [Catalog].StoreMethod, [Catalog].StoreName, [Catalog].LongPathID, [Catalog].OrigSize, [Catalog].PrepSize, [Catalog].TrfResult, [Catalog].PrepResult, [Catalog].Patch, [Catalog].FullPFolder, IIf(IsNull(LongPaths256.[SourceFolder]+''+LongPaths256.[SourceFile]),[Filename],LongPaths256.[SourceFolder]+''+LongPaths256.[SourceFile]) AS OrigName, SetNames.Name AS SetName, [Catalog].SubFolder, [Catalog].EncryptMethod, [Catalog].Plugin, [Catalog].ModifiedDate, [Catalog].PatchName, [Catalog].DependentFolder, [Catalog].BackupLocation, [Catalog].LPathID, [Catalog].FileIndex, LongPaths256.[SourceFolder] AS [SourceFolder], LongPaths256.[SourceFile] AS [SourceFile] FROM SetNames INNER JOIN (LongPaths256 RIGHT JOIN [Catalog] ON LongPaths256.LPathID = [Catalog].LPathID) ON SetNames.ID = [Catalog].SetNameID";
                    // CREATE PROC in Jet stores the SELECT as a saved query that later statements
                    // read from by name, just like a view.
                    dbSQLCommand.CommandText = "CREATE PROC FullCatalog AS " + strSQL;
                    Manager.WriteLog("QUERY 0 - " + dbSQLCommand.CommandText);
                    // Reopens oleDB when it is not in the Open state; a null oleDB makes this line
                    // throw into the catch below, and the saved query is not created.
                    if (dbSQLCommand.Connection.State != ConnectionState.Open)
                        dbSQLCommand.Connection.Open();
                    dbSQLCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }
            }
            // Mask "-1" returns at once: rows already flagged for restore (Restore = -1, Jet's
            // True) with Status 2 are read straight from FullCatalog, with no set, date, location
            // or batch filter. The reader, or null on failure, goes back to the caller.
            if (sMask == "-1")
            {
                try
                {
                    dbSQLCommand.Connection = oleDB;
                    dbSQLCommand.CommandText = "SELECT * FROM FullCatalog WHERE Restore=-1 AND [Status] = 2";
                    Manager.WriteLog("QUERY 1 - " + dbSQLCommand.CommandText);
                    if (dbSQLCommand.Connection.State != ConnectionState.Open)
                        dbSQLCommand.Connection.Open();
                    sdrReader = dbSQLCommand.ExecuteReader();
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }
                return sdrReader;
            }
            else
            {
                dbSQLCommand.Connection = oleDB;
                if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                {
                    //skip this step if Restore All and not the first batch
                }
                else
                {
                    try
                    {
                        DeleteQuery("qryGetLatestBySet"); //delete previous views
                        DeleteQuery("qryGetLatest"); //delete previous views
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error - " + ex.Message.ToString());
                    }
                }
                try
                {
                    // highChar holds the name of the saved query that the following steps drop,
                    // create and finally select from.
                    highChar = "FullCatalogBySet";
                    if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                    {
                        //skip this step if Restore All and not the first batch
                    }
                    else
                    {
                        DeleteQuery(highChar); //delete previous views

                        try
                        {

                            // An unfiltered FullCatalogBySet: FullCatalog joined with SetNames
                            // again, so SetName comes from this join. qryGetLatestBySet, created
                            // next, groups it by OrigName.
                            strSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation , FullCatalog.[Delete], FullCatalog.FileIndex, FullCatalog.[SourceFolder] AS [SourceFolder], FullCatalog.[SourceFile] AS [SourceFile] ";
                            strSQL += "FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID ";
                            dbSQLCommand.CommandText = "CREATE PROC FullCatalogBySet AS " + strSQL;
                            Manager.WriteLog("QUERY 2 - " + dbSQLCommand.CommandText);
                            if (dbSQLCommand.Connection.State != ConnectionState.Open)
                                dbSQLCommand.Connection.Open();
                            dbSQLCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Error - " + ex.Message.ToString());
                        }
                        try
                        {
                            // For each OrigName it takes the newest DateStamp and the highest ID,
                            // each maximum computed on its own, so the two can come from different
                            // rows. FullCatalogLatestBySet later joins back on this ID.
                            dbSQLCommand.CommandText = "CREATE PROC qryGetLatestBySet AS SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, Max(FullCatalogBySet.ID) AS ID From FullCatalogBySet GROUP BY FullCatalogBySet.OrigName;";
                            Manager.WriteLog("QUERY 3 - " + dbSQLCommand.CommandText);
                            if (dbSQLCommand.Connection.State != ConnectionState.Open)
                                dbSQLCommand.Connection.Open();
                            dbSQLCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Error - " + ex.Message.ToString());
                        }
                    }
                    // qryGetLatest's WHERE is built from strWhere, which starts as " WHERE" and
                    // becomes " AND" once a condition is in. Example: Before Date with location
                    // Local gives ... FROM FullCatalog WHERE FullCatalog.DateStamp <= #from# AND
                    // Mid(FullCatalog.BackupLocation,2,1)='1'  GROUP BY FullCatalog.OrigName. The
                    // text is built on every call but executed only on the first batch.
                    strSQL2 = "CREATE PROC qryGetLatest AS SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID FROM FullCatalog ";
                    if (!bAllDate)
                    {
                        if (sDateSearch == "Before Date")
                        {
                            // intDBType is always 0, so the Jet form with # around the date is the
                            // one used.
                            if (intDBType == 0)
                                strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                            else if (intDBType == 1)
                                strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                            strWhere = " AND";
                        }
                        else
                        {
                            // DateTime.ToString() never returns null, so this test always passes
                            // and every search other than "Before Date" gets the lower bound
                            // DateStamp >= dtFrom. "Between Dates" then adds dtTo as an upper
                            // bound, "On Date" adds one a day later, and any other text leaves
                            // only the lower bound.
                            if (dtFrom.ToString() != null)
                            {
                                if (intDBType == 0)
                                    strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                else if (intDBType == 1)
                                    strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                strWhere = " AND";
                            }
                            if (sDateSearch == "Between Dates")
                            {
                                if (dtTo.ToString() != null)
                                {
                                    if (intDBType == 0)
                                        strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    else if (intDBType == 1)
                                        strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                }
                            }
                            else if (sDateSearch == "On Date")
                            {
                                // On Date: dtTo is replaced by dtFrom plus one day, so with dtFrom
                                // at midnight the window spans that whole day and, both bounds
                                // being inclusive, also the next midnight itself.
                                dtTo = dtFrom.AddDays(1);
                                if (intDBType == 0)
                                    strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                else if (intDBType == 1)
                                    strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                strWhere = " AND";
                            }
                        }
                    }
                    // BackupLocation is read one character per place, with '1' meaning present:
                    // character 1 is Server, 2 is Local and 3 is Cloud. Example: a stored value
                    // 110 matches Server and Local but not Cloud. Any other sBackupLocation text
                    // adds no test, yet strWhere still becomes " AND".
                    if (sBackupLocation != null)
                    {
                        if (intDBType == 0)
                        {
                            if (sBackupLocation == "Local")
                            {
                                strSQL2 = strSQL2 + strWhere + " Mid(FullCatalog.BackupLocation,2,1)='1' ";
                            }
                            else if (sBackupLocation == "Cloud")
                            {
                                strSQL2 = strSQL2 + strWhere + " Mid(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if (sBackupLocation == "Server")
                            {
                                strSQL2 = strSQL2 + strWhere + " Mid(FullCatalog.BackupLocation,1,1)='1' ";
                            }
                        }
                        strWhere = " AND";
                    }
                    strSQL2 += " GROUP BY FullCatalog.OrigName";
                    if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                    {
                        //skip this step if Restore All and not the first batch
                    }
                    else
                    {
                        try
                        {
                            dbSQLCommand.CommandText = strSQL2;
                            Manager.WriteLog("QUERY 4 - " + dbSQLCommand.CommandText);
                            if (dbSQLCommand.Connection.State != ConnectionState.Open)
                                dbSQLCommand.Connection.Open();
                            dbSQLCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Error - " + ex.Message.ToString());
                        }
                    }
                    // Latest-only restore: the final SELECT reads one row per OrigName from a
                    // saved query built here, and the date and location filters live inside that
                    // saved query, so strSQLWhere stays null on this path.
                    if (bLatestOnly)
                    {
                        // With no set chosen, FullCatalogLatest is built over every set; with a
                        // set, FullCatalogBySet is rebuilt for that set alone and
                        // FullCatalogLatestBySet picks from it.
                        if (lngSetID == 0)
                        { //scheduled file or with old restore script
                            highChar = "FullCatalogLatest";
                            if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                            {
                                //skip this step if Restore All and not the first batch
                            }
                            else
                            {
                                DeleteQuery(highChar); //delete previous views
                            }
                            if (intDBType == 0)
                            {
                                // Joining on qryGetLatest.ID keeps only the row with the highest
                                // ID per OrigName inside qryGetLatest's date and location window;
                                // that leaves one row per name, so each First(...) simply returns
                                // that row's value. Status 2 is required again here.
                                strSQL = "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                strSQL += "First(FullCatalog.ID) AS ID, First(FullCatalog.SetNameID) AS SetNameID, First(FullCatalog.Extension) AS Extension, ";
                                strSQL += "First(FullCatalog.File) AS File, First(FullCatalog.Restore) AS Restore, First(FullCatalog.OrigSize) AS OrigSize, First(FullCatalog.Status) AS Status, ";
                                strSQL += "First(FullCatalog.PrepSize) AS PrepSize, First(FullCatalog.Attributes) AS Attributes, First(FullCatalog.Filename) AS Filename, ";
                                strSQL += "First(FullCatalog.StoreMethod) AS StoreMethod, First(FullCatalog.StoreName) AS StoreName, ";
                                strSQL += "First(FullCatalog.LPathID) AS LPathID, First(FullCatalog.SetName) AS SetName, First(FullCatalog.SubFolder) AS SubFolder, First(FullCatalog.FullPFolder) AS FullPFolder, ";
                                strSQL += "First(FullCatalog.Plugin) AS Plugin, First(FullCatalog.PatchName) AS PatchName, First(FullCatalog.DependentFolder) as DependentFolder, First(FullCatalog.Patch) AS Patch, First(FullCatalog.EncryptMethod) AS EncryptMethod ";
                                strSQL += ", First(FullCatalog.[Delete]) AS [Delete], First(FullCatalog.[FileIndex]) AS [FileIndex], ";
                                strSQL += "First(FullCatalog.[SourceFolder]) AS [SourceFolder], First(FullCatalog.[SourceFile]) AS [SourceFile] ";
                                strSQL += "FROM FullCatalog INNER JOIN qryGetLatest ON ";
                                strSQL += "qryGetLatest.ID = FullCatalog.ID WHERE FullCatalog.Status = 2 ";
                            }
                            // The date and location tests are applied again on top of those
                            // already in qryGetLatest. Each fragment starts with AND because the
                            // WHERE above already holds Status = 2; with no date filter the else
                            // branch still adds the location test.
                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    strSQL = strSQL + "AND FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        strSQL = strSQL + "AND FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                    }
                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {
                                            strSQL = strSQL + "AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        dtTo = dtFrom.AddDays(1);
                                        strSQL = strSQL + "AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    }
                                }
                                if (sBackupLocation != null)
                                {
                                    if (intDBType == 0)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            strSQL += "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            strSQL += "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            strSQL += "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (sBackupLocation != null)
                                {
                                    if (intDBType == 0)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            strSQL += "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            strSQL += "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            strSQL += "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }
                                }
                            }
                            // Newest ID first, then newest DateStamp; the ORDER BY is stored
                            // inside the saved query.
                            strSQL += "GROUP BY FullCatalog.OrigName ORDER BY First(FullCatalog.ID) DESC, First(FullCatalog.DateStamp) DESC;";
                            if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                            {
                                //skip this step if Restore All and not the first batch
                            }
                            else
                            {
                                // Created only on the first batch; DeleteQuery above has already
                                // cleared the name.
                                dbSQLCommand.CommandText = "CREATE PROC " + highChar + " AS " + strSQL ?? "";
                                Manager.WriteLog("QUERY 5 - " + dbSQLCommand.CommandText);
                                if (dbSQLCommand.Connection.State != ConnectionState.Open)
                                    dbSQLCommand.Connection.Open();
                                try
                                {
                                    dbSQLCommand.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Manager.WriteLog("Error - " + ex.Message.ToString());
                                }
                            }
                        }
                        else
                        {
                            // A set was chosen: FullCatalogBySet is dropped again and recreated
                            // limited to lngSetID plus the date and location window, so later
                            // steps that read FullCatalogBySet see only that set's rows.
                            highChar = "FullCatalogBySet";
                            if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                            {
                                //skip this step if Restore All and not the first batch
                            }
                            else
                            {
                                DeleteQuery(highChar); //delete previous views
                            }

                            strSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation , FullCatalog.[Delete] AS [Delete], FullCatalog.FileIndex, FullCatalog.[SourceFolder], FullCatalog.[SourceFile] FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID;";
                            // Q is the SELECT without its trailing ';', so a WHERE can follow it.
                            // d1 is declared null and never assigned, so the SetNameID form is the
                            // one used: with lngSetID 7 the text ends ... ON SetNames.ID =
                            // FullCatalog.SetNameID WHERE FullCatalog.SetNameID = 7.
                            Q = strSQL.Substring(0, strSQL.IndexOf(';'));
                            if (d1 != null)
                                strSQL = Q + " WHERE FullCatalog.Extension " + d1 ?? "";
                            else
                                strSQL = Q + " WHERE FullCatalog.SetNameID = " + lngSetID ?? "";

                            // Here each fragment starts with a space, because the text above ends
                            // with the set number and no trailing space.
                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    strSQL = strSQL + " AND FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        strSQL = strSQL + " AND FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                    }
                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {
                                            strSQL = strSQL + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        dtTo = dtFrom.AddDays(1);
                                        strSQL = strSQL + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    }
                                }
                            }
                            if (sBackupLocation != null)
                            {
                                if (intDBType == 0)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        strSQL += " AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        strSQL += " AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        strSQL += " AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                            }

                            if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                            {
                                //skip this step if Restore All and not the first batch
                            }
                            else
                            {
                                dbSQLCommand.CommandText = "CREATE PROC " + highChar + " AS " + strSQL ?? "";
                                Manager.WriteLog("QUERY 6 - " + dbSQLCommand.CommandText);
                                if (dbSQLCommand.Connection.State != ConnectionState.Open)
                                    dbSQLCommand.Connection.Open();
                                try
                                {
                                    dbSQLCommand.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Manager.WriteLog("Error - " + ex.Message.ToString());
                                }
                            }
                            // FullCatalogLatestBySet keeps the rows of the set-limited
                            // FullCatalogBySet whose ID is the highest ID per OrigName from
                            // qryGetLatestBySet, with Status 2, one row per name, ordered by
                            // newest DateStamp.
                            highChar = "FullCatalogLatestBySet";
                            if (intDBType == 0)
                            {
                                strSQL = "SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, ";
                                strSQL += "First(FullCatalogBySet.ID) AS ID, First(FullCatalogBySet.SetNameID) AS SetNameID, ";
                                strSQL += "First(FullCatalogBySet.Extension) AS Extension, First(FullCatalogBySet.OrigSize) AS OrigSize, First(FullCatalogBySet.File) AS File, ";
                                strSQL += "First(FullCatalogBySet.PrepSize) AS PrepSize, First(FullCatalogBySet.Restore) AS Restore, First(FullCatalogBySet.Status) AS Status, ";
                                strSQL += "First(FullCatalogBySet.Attributes) AS Attributes, First(FullCatalogBySet.Filename) AS Filename, ";
                                strSQL += "First(FullCatalogBySet.StoreMethod) AS StoreMethod, First(FullCatalogBySet.StoreName) AS StoreName, ";
                                strSQL += "First(FullCatalogBySet.LPathID) AS LPathID, First(FullCatalogBySet.SetName) AS SetName, First(FullCatalogBySet.FullPFolder) AS FullPFolder, ";
                                strSQL += "First(FullCatalogBySet.Plugin) AS Plugin, First(FullCatalogBySet.PatchName) AS PatchName, First(FullCatalogBySet.DependentFolder) as DependentFolder, First(FullCatalogBySet.Patch) AS Patch, First(FullCatalogBySet.SubFolder) AS SubFolder, First(FullCatalogBySet.EncryptMethod) AS EncryptMethod ";
                                strSQL += ", First(FullCatalogBySet.[Delete]) AS [Delete], First(FullCatalogBySet.[FileIndex]) AS [FileIndex], ";
                                strSQL += "First(FullCatalogBySet.[SourceFolder]) As [SourceFolder], First(FullCatalogBySet.[SourceFile]) As [SourceFile] ";
                                strSQL += "From FullCatalogBySet INNER JOIN qryGetLatestBySet ON FullCatalogBySet.ID = qryGetLatestBySet.ID WHERE FullCatalogBySet.Status = 2 ";
                            }
                            strSQL += "GROUP BY FullCatalogBySet.OrigName ORDER BY First(FullCatalogBySet.DateStamp) DESC;";
                            highChar = "FullCatalogLatestBySet";
                            if (Manager.IsRestoreAll && Manager.SelectedBatch != "Batch 1")
                            {
                                //skip this step if Restore All and not the first batch
                            }
                            else
                            {
                                DeleteQuery(highChar); //delete previous views

                                dbSQLCommand.CommandText = "CREATE PROC " + highChar + " AS " + strSQL ?? "";
                                Manager.WriteLog("QUERY 7 - " + dbSQLCommand.CommandText);
                                if (dbSQLCommand.Connection.State != ConnectionState.Open)
                                    dbSQLCommand.Connection.Open();
                                try
                                {
                                    dbSQLCommand.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Manager.WriteLog("Error - " + ex.Message.ToString());
                                }
                            }
                        }
                    }
                    else
                    { //noraml restore
                        // Normal restore reads FullCatalog directly, and the date and location
                        // tests are collected in strSQLWhere as " AND ..." fragments appended
                        // after the main WHERE. Example for Between Dates: " AND
                        // FullCatalog.DateStamp >= #from#  AND FullCatalog.DateStamp <= #to# ".
                        highChar = "FullCatalog";
                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                strSQLWhere = " AND FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                            }
                            else
                            {
                                if (dtFrom.ToString() != null)
                                {
                                    strSQLWhere = " AND FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                }
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        strSQLWhere = strSQLWhere + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    dtTo = dtFrom.AddDays(1);
                                    strSQLWhere = strSQLWhere + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                }
                            }
                        }
                        // When only the location is set, strSQLWhere is still null, and += on null
                        // yields just the fragment, because C# string concatenation treats null as
                        // empty.
                        if (sBackupLocation != null)
                        {
                            if (intDBType == 0)
                            {
                                if (sBackupLocation == "Local")
                                {
                                    strSQLWhere += " And Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                }
                                else if (sBackupLocation == "Cloud")
                                {
                                    strSQLWhere += " And Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                }
                                else if (sBackupLocation == "Server")
                                {
                                    strSQLWhere += " And Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                }
                            }
                            strWhere = " AND";
                        }
                    }
                    // strSQLSets restricts the rows to one set only when lngSetID is not 0.
                    // strExtention is never assigned in this method, so the extension clause in
                    // strSQL2 is never built.
                    if (lngSetID != 0)
                        strSQLSets = "(" + highChar + ".SetNameID = " + lngSetID + ")";
                    else
                        strSQLSets = null;
                    if (strExtention != null)
                        strSQL2 = "(" + highChar + ".Extension " + strExtention + ")";

                    // Each ';'-separated mask becomes one parenthesized LIKE test, and the tests
                    // are joined with OR. Single quotes are doubled first so the mask stays inside
                    // its '...' literal. Empty parts, *.* and * add nothing, so a mask made only
                    // of those leaves strMask null and no name filter at all.
                    arrMask = sMask.Split(';');
                    for (int i = 0; i < arrMask.Length; i++)
                    {
                        strSQL = "";
                        filemask = arrMask[i];
                        filemask = filemask.Replace("'", "''");
                        if ((filemask == "") || (filemask == "*.*") || (filemask == "*"))
                        {
                        }
                        else
                        {
                            // Masks containing *: every * becomes the LIKE wildcard %. Without a
                            // dot the pattern is widened to %...% and tried against OrigName,
                            // SourceFolder and SourceFile; example: *backup gives %backup%, the
                            // trailing % being added. With a dot the pattern is matched against
                            // the file-name part of OrigName and against SourceFile; example:
                            // *.doc gives %.doc.
                            if (filemask.IndexOf('*') >= 0)
                            {
                                strSQL = filemask.Trim().Replace("*", "%");
                                if (strMask != null)
                                    strMask += " OR ";
                                if (!strSQL.Contains("."))
                                {
                                    if (!strSQL.StartsWith("%"))
                                        strSQL = "%" + strSQL;
                                    if (!strSQL.EndsWith("%"))
                                        strSQL = strSQL + "%";
                                    strMask = strMask + " ((" + highChar + ".OrigName Like '" + strSQL + "')  OR (" + highChar + ".[SourceFolder] Like '" + strSQL + "')  OR (" + highChar + ".[SourceFile] Like '" + strSQL + "')) ";
                                }
                                else
                                {
                                    if (!strSQL.Contains("%"))
                                    {
                                        strSQL = "%" + strSQL;
                                        strSQL = strSQL.Replace(".", "%.");
                                    }
                                    // MID with two arguments returns the rest of the string, so
                                    // with FileIndex 10 the test reads OrigName from its 12th
                                    // character to the end.
                                    strMask = strMask + " (((MID(" + highChar + ".OrigName, " + highChar + ".FileIndex + 2)) Like '" + strSQL + "')  OR (" + highChar + ".[SourceFile] Like '" + strSQL + "')) ";
                                }
                            }
                            else
                            {//filemask with no matching pattern
                                // Masks without *: strSQL was cleared at the top of the loop, so
                                // it is always refilled from the trimmed mask. Without a dot,
                                // report becomes %report% and may match anywhere in the three name
                                // columns; with a dot, a.txt becomes %a.txt and then %a%.txt,
                                // every dot getting a % before it, and is tested against the
                                // file-name part and SourceFile.
                                if (string.IsNullOrEmpty(strSQL))
                                    strSQL = filemask.Trim();
                                if (strMask != null)
                                    strMask += " OR ";
                                if (!strSQL.Contains("."))
                                {
                                    if (!strSQL.StartsWith("%"))
                                        strSQL = "%" + strSQL;
                                    if (!strSQL.EndsWith("%"))
                                        strSQL = strSQL + "%";
                                    strMask = strMask + " ((" + highChar + ".OrigName Like '" + strSQL + "')  OR (" + highChar + ".[SourceFolder] Like '" + strSQL + "')  OR (" + highChar + ".[SourceFile] Like '" + strSQL + "')) ";
                                }
                                else
                                {
                                    if (!strSQL.Contains("%"))
                                    {
                                        strSQL = "%" + strSQL;
                                        strSQL = strSQL.Replace(".", "%.");
                                    }
                                    strMask = strMask + " (((MID(" + highChar + ".OrigName, " + highChar + ".FileIndex + 2)) Like '" + strSQL + "')  OR (" + highChar + ".[SourceFile] Like '" + strSQL + "')) ";
                                }
                            }
                        }
                    }
                    // With masks *.doc;*.xls the result is ( ( ... Like '%.doc') OR ( ... Like
                    // '%.xls')), one term when it is ANDed with the status and set tests below.
                    if (strMask != null)
                        strMask = "(" + strMask + ")";
                    // Only restorable entries are read: Status 2 and a non-null Filename. Both
                    // forms of the final query AND this term in.
                    strStatusWhere = "(" + highChar + ".Status = 2) AND (" + highChar + ".Filename IS NOT NULL)";
                    // First batch of a Restore All that is not resuming: one UPDATE sets Restore =
                    // -1 on every Catalog row matched by the same filter the final SELECT uses,
                    // and the final SELECT and later batches add Restore = -1 to their own filter.
                    // A resumed run keeps the flags already in the table.
                    if (Manager.IsRestoreAll && !Manager.IsResumeRestoreAll)
                    {
                        //Lets update all the relevant records as RESTORE = TRUE
                        if (Manager.SelectedBatch.Replace("Batch ", "") == "1")
                        {
                            string sNewSQL = "";
                            if (lngSetID == 0)
                            {
                                sNewSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                                sNewSQL = sNewSQL + highChar + ".[ID] from " + highChar;
                                if ((sMask == "") || (sMask == "*.*") || (sMask == "*"))
                                    sNewSQL = sNewSQL + " WHERE " + strStatusWhere;
                                else
                                    sNewSQL = sNewSQL + " WHERE (" + strMask + " AND " + strStatusWhere + ")";
                                if (strSQLWhere != null)
                                    sNewSQL += strSQLWhere;
                                sNewSQL += ")";
                            }
                            else
                            {
                                sNewSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                                sNewSQL = sNewSQL + highChar + ".[ID] from " + highChar + " WHERE (";
                                if (strSQLSets != null)
                                    sNewSQL += strSQLSets;
                                if (strExtention != null)
                                    sNewSQL = sNewSQL + " AND " + strSQL2;
                                if (strMask != null)
                                    sNewSQL = sNewSQL + " AND " + strMask;
                                sNewSQL = sNewSQL + " AND " + strStatusWhere;
                                if (strSQLWhere != null)
                                    sNewSQL += strSQLWhere;
                                sNewSQL += "))";
                            }
                            if (!string.IsNullOrEmpty(sNewSQL))
                            {
                                if (dbSQLCommand.Connection.State != ConnectionState.Open)
                                    dbSQLCommand.Connection.Open();
                                try
                                {
                                    dbSQLCommand.CommandText = sNewSQL;
                                    dbSQLCommand.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    Manager.WriteLog("Error - " + ex.Message.ToString());
                                }
                            }
                            Manager.WriteLog("sNewSQL - " + sNewSQL);
                        }
                    }
                    // On the first batch, the count and byte sum of all Catalog rows flagged
                    // Restore = -1, including rows flagged before this run, go into
                    // Manager.raFilesSelected and raBytesSelected after a two-second pause. If the
                    // sum comes back NULL, for example with no flagged rows, Convert.ToInt64 of ""
                    // throws and the empty catch leaves the Manager values unchanged.
                    if (Manager.IsRestoreAll)
                    {
                        if (Manager.SelectedBatch.Replace("Batch ", "") == "1")
                        {
                            //do manual count to find total size and count
                            string sCountSQL = "";
                            System.Threading.Thread.Sleep(2000);
                            try
                            {
                                sCountSQL = "Select count(*) As CNT, Sum(OrigSize) As [OrigSize] from [Catalog] Where [Restore] = -1";
                                DataTable dtCount = new DataTable();
                                dtCount = get_Data(sCountSQL);
                                if (dtCount != null)
                                {
                                    if (dtCount.Rows.Count > 0)
                                    {
                                        Manager.raBytesSelected = Convert.ToInt64(dtCount.Rows[0]["OrigSize"].ToString());
                                        Manager.raFilesSelected = Convert.ToInt64(dtCount.Rows[0]["CNT"].ToString());
                                        Manager.WriteLog("Manager.raFilesSelected : " + Manager.raFilesSelected.ToString());
                                        Manager.WriteLog("Manager.raBytesSelected : " + Manager.raBytesSelected.ToString());
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    // Final SELECT with no set chosen. TOP n is added in batch mode when BatchSize
                    // in the Login section of the INI file at Manager.iniConfigDBpath is not
                    // empty, and the value goes in as text. Example: BatchSize 500 gives SELECT
                    // TOP 500 FullCatalog.* from FullCatalog WHERE (mask AND status), followed by
                    // any strSQLWhere fragments.
                    if (lngSetID == 0)
                    { //scheduled file or with old restore script
                        strSQL = "SELECT ";
                        if (Manager.IsBatch)
                        {
                            IniFile ini = new IniFile(Manager.iniConfigDBpath);
                            string sBatchSize = "";
                            sBatchSize = ini.IniReadValue("Login", "BatchSize");
                            if (!string.IsNullOrEmpty(sBatchSize))
                            {
                                strSQL = strSQL + "TOP " + sBatchSize + " ";
                            }
                        }
                        strSQL = strSQL + highChar + ".* from " + highChar;

                        if ((sMask == "") || (sMask == "*.*") || (sMask == "*"))
                            strSQL = strSQL + " WHERE " + strStatusWhere;
                        else
                            strSQL = strSQL + " WHERE (" + strMask + " AND " + strStatusWhere + ")";
                        if (strSQLWhere != null)
                            strSQL += strSQLWhere;
                    }
                    else
                    {
                        // With a set chosen, everything goes inside one WHERE ( ... ) group that
                        // opens with the SetNameID test, always present here because lngSetID is
                        // not 0, so each following part can start with AND; strSQLWhere lands
                        // inside the closing parenthesis.
                        strSQL = "SELECT ";
                        if (Manager.IsBatch)
                        {
                            IniFile ini = new IniFile(Manager.iniConfigDBpath);
                            string sBatchSize = "";
                            sBatchSize = ini.IniReadValue("Login", "BatchSize");
                            if (!string.IsNullOrEmpty(sBatchSize))
                            {
                                strSQL = strSQL + "TOP " + sBatchSize + " ";
                            }
                        }
                        strSQL = strSQL + highChar + ".* from " + highChar + " WHERE (";
                        if (strSQLSets != null)
                            strSQL += strSQLSets;
                        if (strExtention != null)
                            strSQL = strSQL + " AND " + strSQL2;
                        if (strMask != null)
                            strSQL = strSQL + " AND " + strMask;
                        strSQL = strSQL + " AND " + strStatusWhere;
                        if (strSQLWhere != null)
                            strSQL += strSQLWhere;
                        strSQL += ") ";
                    }
                    // Batch paging by ID, with batches counted from the highest ID down. For batch
                    // n above 1 the same query without its TOP runs in ID DESC order, and the loop
                    // stops at row BatchSize × (n − 1); that row's ID becomes the bound, and the
                    // final query keeps only smaller IDs. Example: BatchSize 100 and Batch 3 stop
                    // at the 200th row; if its ID is 5120, the batch reads TOP 100 with ID < 5120,
                    // rows 201 to 300.
                    if (Manager.IsBatch)
                    {
                        if (!string.IsNullOrEmpty(Manager.SelectedBatch))
                        {

                            IniFile ini = new IniFile(Manager.iniConfigDBpath);
                            string sBatchSize = "";
                            sBatchSize = ini.IniReadValue("Login", "BatchSize");
                            double intBatchMax = 0;
                            if (Manager.SelectedBatch.Replace("Batch ", "") == "1")
                            {
                                intBatchMax = 0;
                            }
                            else
                            {
                                string sCountSQL = strSQL;
                                // Removes the TOP n prefix, so the counting query walks every
                                // matching row. It is taken before the Restore = -1 term is added,
                                // so the rows it steps through are not limited by that flag.
                                sCountSQL = sCountSQL.Replace("TOP " + sBatchSize, "");
                                sCountSQL = sCountSQL + " ORDER BY " + highChar + ".ID DESC";

                                DataTable dtCount = new DataTable();
                                dtCount = get_Data(sCountSQL);
                                if (dtCount != null)
                                {
                                    if (dtCount.Rows.Count > 0)
                                    {
                                        double dblCount = 0;
                                        for (int k = 0; k < dtCount.Rows.Count; k++)
                                        {
                                            dblCount = dblCount + 1;
                                            // With fewer rows than the stop count, the loop ends
                                            // normally and the bound is the last row's ID. An
                                            // empty or non-numeric BatchSize makes Convert.ToInt64
                                            // throw here; the outer catch logs it and null is
                                            // returned.
                                            intBatchMax = Convert.ToInt64(dtCount.Rows[k]["ID"].ToString());
                                            if (dblCount == (Convert.ToInt64(sBatchSize) * (Convert.ToInt64(Manager.SelectedBatch.Replace("Batch ", "")) - 1)))
                                            {
                                                dblCount = 0;
                                                break;
                                            }

                                        }
                                    }
                                }
                                dtCount = null;
                            }

                            // Restore All adds the flag set by the first batch's UPDATE; the term
                            // lands after the closing parenthesis in the set form or after
                            // strSQLWhere in the no-set form, joined by AND in both.
                            if (Manager.IsRestoreAll)
                            {
                                strSQL = strSQL + " AND " + highChar + ".[Restore] = -1";
                            }
                            if (intBatchMax > 0)
                            {
                                if (!string.IsNullOrEmpty(sBatchSize))
                                {
                                    strSQL = strSQL + " AND (" + highChar + ".ID < " + intBatchMax.ToString() + ")";
                                }
                            }
                            strSQL = strSQL + " ORDER BY " + highChar + ".ID DESC";
                        }
                    }
                    else
                    {
                        // Without batching, Restore All still orders by ID DESC as the batches do,
                        // while any other restore is sorted by OrigName.
                        if (Manager.IsRestoreAll)
                        {
                            strSQL = strSQL + " AND " + highChar + ".[Restore] = -1";
                        }
                        if (Manager.IsRestoreAll)
                            strSQL = strSQL + " ORDER BY " + highChar + ".ID DESC";
                        else
                            strSQL = strSQL + " ORDER BY " + highChar + ".OrigName ";
                    }
                    // The reader runs on oleDB and keeps it busy; a failure here is logged, and
                    // null is returned rather than thrown.
                    dbSQLCommand.CommandText = strSQL;
                    Manager.WriteLog("QUERY 8 - " + dbSQLCommand.CommandText);
                    if (dbSQLCommand.Connection.State != ConnectionState.Open)
                        dbSQLCommand.Connection.Open();
                    try
                    {
                        sdrReader = dbSQLCommand.ExecuteReader();
                    }
                    catch (Exception ex)
                    {
                        sdrReader = null;
                        Manager.WriteLog("Error - " + ex.Message.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error in RestoreQuery() - " + ex.Message);
                }
                return sdrReader;
            }
        }

        /// <summary>
        /// SQL Server version of RestoreQuery with the same parameters and filters, building views
        /// with CREATE VIEW and T-SQL forms such as Substring and Min/Max in place of Jet's Mid and
        /// First. Each statement runs on its own short connection from _ConnString. Unlike the Jet
        /// version it rebuilds the views on every call with no batch-1 check, and it alters
        /// FullCatalog in place, so that view must already exist. Its flag filters test [Restore] =
        /// 1.
        /// </summary>
        public SqlDataReader RestoreQuery_SQL(long lngSetID, bool bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {
            Manager.WriteLog("CALLING RestoreQuery_SQL()...");
            int intVariantSet;
            string strSQL = null;
            string strStatusWhere = null;
            string strExtention = null;
            string strMask = null;
            string strSQL2 = null;
            string Q = null;
            string d1 = null;
            SqlDataReader sdrReader = null;
            string strSQLWhere = null;
            string strSQLSets = null;
            string strWhere = " WHERE";
            string highChar = null;
            string[] arrMask;
            string filemask = null;
            int intQueryMode = 0;
            CultureInfo culture = new CultureInfo("en-US");
            try
            {
                // OrigName comes from LongPaths256 only when Catalog.LPathID > 0 and the long-path
                // row's Extension and SetNameID agree with the catalog row; then it is
                // SourceFolder, one backslash (the C# "\\") and SourceFile, so Dir and f.txt give
                // Dir\f.txt. Otherwise Filename is used. LongPath is always the empty string.
                string sSQL = "ALTER VIEW FullCatalog AS SELECT Catalog.[ID], Catalog.DateStamp, Catalog.SetNameID, Catalog.Extension, Catalog.[File], Catalog.[Restore], Catalog.[Status], Catalog.Attributes, Catalog.[Filename], Catalog.StoreMethod, Catalog.StoreName, Catalog.LongPathID, Catalog.OrigSize, Catalog.PrepSize, Catalog.TrfResult, Catalog.PrepResult, Catalog.Patch, Catalog.FullPFolder, '' AS LongPath, CASE WHEN Catalog.LPathID > 0 AND Catalog.Extension = L.Extension AND Catalog.SetNameID = L.SetNameID THEN (L.SourceFolder + '\\' + L.SourceFile) ELSE Catalog.Filename END AS OrigName, Catalog.SubFolder, Catalog.EncryptMethod, Catalog.Plugin, Catalog.ModifiedDate, Catalog.PatchName, Catalog.DependentFolder, Catalog.BackupLocation, Catalog.LPathID, Catalog.[Delete], Catalog.[FileIndex], SetNames.[Name] AS SetName FROM SetNames INNER JOIN (LongPaths256 L RIGHT JOIN [Catalog] ON L.LPathID = Catalog.LPathID) ON SetNames.ID = Catalog.SetNameID ";
                Manager.WriteLog("Query - " + sSQL);
                // A failed ALTER, for example when FullCatalog does not exist, is logged, and the
                // method carries on with whatever FullCatalog currently holds.
                using (SqlConnection myConnection = new SqlConnection(_ConnString))
                {
                    SqlCommand myCommand = new SqlCommand(sSQL, myConnection);
                    myConnection.Open();
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();
                    myCommand = null;
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in QUERY 1 - " + ex.Message.ToString());
            }
            // Mask "-1" returns the rows already flagged with Restore = 1 and Status 2 from the
            // altered FullCatalog, with no set, date, location or batch filter.
            if (sMask == "-1")
            {
                strSQL = "SELECT * FROM [FullCatalog]  WHERE [Restore]=1  AND [Status]=2";
                Manager.WriteLog("QUERY 1 - " + strSQL);
                SqlConnection myConnection = null;
                try
                {
                    // This connection is not disposed, because the returned reader still needs it
                    // open. Closing the reader closes it.
                    myConnection = new SqlConnection(_ConnString);
                    SqlCommand myCommand = new SqlCommand(strSQL, myConnection);
                    myConnection.Open();
                    myCommand.CommandTimeout = 0;
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    sdrReader = myReader;
                }
                catch (Exception ex)
                {
                    if (myConnection != null)
                        myConnection.Close();
                    Manager.WriteLog("Error in QUERY 1 - " + ex.Message.ToString());
                }
                return sdrReader;
            }
            else
            {
                // Views are dropped before the CREATE VIEW statements below, because CREATE VIEW
                // fails on a name that already exists; DeleteQuery hides the errors for names that
                // are absent.
                try
                {
                    DeleteQuery("qryGetLatestBySet"); //delete previous views
                    DeleteQuery("qryGetLatest"); //delete previous views
                }
                catch (Exception ex)
                {
                }
                try
                {
                    highChar = "FullCatalogBySet";
                    DeleteQuery(highChar); //delete previous views
                    try
                    {
                        // This FullCatalogBySet has no SourceFolder or SourceFile columns, since
                        // the T-SQL FullCatalog does not expose them; the mask tests below use
                        // OrigName alone.
                        strSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation , FullCatalog.[Delete], FullCatalog.FileIndex ";
                        strSQL += "FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID ";
                        Manager.WriteLog("QUERY 2 - CREATE VIEW  FullCatalogBySet AS " + strSQL);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand("CREATE VIEW  FullCatalogBySet AS " + strSQL, myConnection);
                            myConnection.Open();
                            myCommand.CommandTimeout = 0;
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in QUERY 2 - " + ex.Message.ToString());
                    }
                    try
                    {
                        strSQL = "CREATE VIEW qryGetLatestBySet AS SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, Max(FullCatalogBySet.[ID]) AS [ID] From FullCatalogBySet GROUP BY FullCatalogBySet.OrigName";
                        Manager.WriteLog("QUERY 3 - " + strSQL);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(strSQL, myConnection);
                            myConnection.Open();
                            myCommand.CommandTimeout = 0;
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in QUERY 3 - " + ex.Message.ToString());
                    }
                    try
                    {
                        // The T-SQL qryGetLatest follows the same WHERE/AND chain as the Jet one,
                        // with dates in quotes and Substring(...,n,1) for the location characters,
                        // and it is recreated on every call.
                        strSQL2 = "CREATE VIEW qryGetLatest AS SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID FROM FullCatalog ";
                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                                strWhere = " AND";
                            }
                            else
                            {
                                if (dtFrom.ToString() != null)
                                {
                                    strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                    strWhere = " AND";
                                }
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    dtTo = dtFrom.AddDays(1);
                                    strSQL2 = strSQL2 + strWhere + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    strWhere = " AND";
                                }
                            }
                        }
                        if (sBackupLocation != null)
                        {
                            if (sBackupLocation == "Local")
                            {
                                strSQL2 = strSQL2 + strWhere + " Substring(FullCatalog.BackupLocation,2,1)='1' ";
                            }
                            else if (sBackupLocation == "Cloud")
                            {
                                strSQL2 = strSQL2 + strWhere + " Substring(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if (sBackupLocation == "Server")
                            {
                                strSQL2 = strSQL2 + strWhere + " Substring(FullCatalog.BackupLocation,1,1)='1' ";
                            }
                            strWhere = " AND";
                        }
                        strSQL2 += " GROUP BY FullCatalog.OrigName";
                        Manager.WriteLog("QUERY 4 - " + strSQL2);
                        using (SqlConnection myConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand myCommand = new SqlCommand(strSQL2, myConnection);
                            myConnection.Open();
                            myCommand.CommandTimeout = 0;
                            myCommand.ExecuteNonQuery();
                            myConnection.Close();
                            myCommand = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in QUERY 4 - " + ex.Message.ToString());
                    }
                    if (bLatestOnly)
                    {
                        Manager.WriteLog("Loading Most Recent files...");
                        // No set chosen: FullCatalogLatest keeps the row matching qryGetLatest's
                        // highest ID per OrigName with Status 2. The join leaves one row per name,
                        // so the Min and Max aggregates, which replace Jet's First, each return
                        // that row's value.
                        if (lngSetID == 0)
                        {//    scheduled file or with old restore script here
                            Manager.WriteLog("Filter by SetID - " + lngSetID);
                            try
                            {
                                highChar = "FullCatalogLatest";
                                DeleteQuery(highChar); //delete previous views

                                strSQL = "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                strSQL += "Max(FullCatalog.ID) AS ID, Min(FullCatalog.SetNameID) AS SetNameID, Min(FullCatalog.Extension) AS Extension, ";
                                strSQL += "Min(FullCatalog.[File]) AS [File], FullCatalog.[Restore] AS [Restore], Min(FullCatalog.OrigSize) AS OrigSize, Min(FullCatalog.Status) AS Status, ";
                                strSQL += "Min(FullCatalog.PrepSize) AS PrepSize, Min(FullCatalog.Attributes) AS Attributes, Min(FullCatalog.Filename) AS Filename, ";
                                strSQL += "Min(FullCatalog.StoreMethod) AS StoreMethod, Min(FullCatalog.StoreName) AS StoreName, ";
                                strSQL += "Min(FullCatalog.LPathID) AS LPathID, Min(FullCatalog.SetName) AS SetName, Min(FullCatalog.SubFolder) AS SubFolder, Min(FullCatalog.FullPFolder) AS FullPFolder, ";
                                strSQL += "Min(FullCatalog.Plugin) AS Plugin, Min(FullCatalog.PatchName) AS PatchName, Min(FullCatalog.DependentFolder) as DependentFolder, Min(FullCatalog.Patch) AS Patch, Min(FullCatalog.EncryptMethod) AS EncryptMethod ";
                                strSQL += ", Max(FullCatalog.FileIndex) AS FileIndex ";
                                strSQL += "FROM FullCatalog INNER JOIN qryGetLatest ON ";
                                strSQL += "qryGetLatest.ID = FullCatalog.ID WHERE FullCatalog.Status = 2 ";
                                if (!bAllDate)
                                {
                                    if (sDateSearch == "Before Date")
                                    {
                                        strSQL = strSQL + "AND FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                                    }
                                    else
                                    {
                                        if (dtFrom.ToString() != null)
                                        {
                                            strSQL = strSQL + "AND FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                        }
                                        if (sDateSearch == "Between Dates")
                                        {
                                            if (dtTo.ToString() != null)
                                            {
                                                strSQL = strSQL + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                            }
                                        }
                                        else if (sDateSearch == "On Date")
                                        {
                                            dtTo = dtFrom.AddDays(1);
                                            strSQL = strSQL + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                        }
                                    }
                                    if (sBackupLocation != null)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            strSQL += "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            strSQL += "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            strSQL += "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }
                                }
                                else
                                {
                                    if (sBackupLocation != null)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            strSQL += "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            strSQL += "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            strSQL += "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }
                                }
                                // [Restore] is grouped rather than aggregated, and T-SQL requires
                                // every non-aggregated column in the select list to appear in
                                // GROUP BY.
                                strSQL += "GROUP BY FullCatalog.OrigName, FullCatalog.[Restore]";
                                Manager.WriteLog("QUERY 5 - CREATE VIEW " + highChar + " AS " + strSQL);

                                using (SqlConnection myConnection = new SqlConnection(_ConnString))
                                {
                                    SqlCommand myCommand = new SqlCommand("CREATE VIEW " + highChar + " AS " + strSQL, myConnection);
                                    myConnection.Open();
                                    myCommand.CommandTimeout = 0;
                                    myCommand.ExecuteNonQuery();
                                    myConnection.Close();
                                    myCommand = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error in QUERY 5 - " + ex.Message.ToString());
                            }
                        }
                        else
                        {
                            // With a set chosen, FullCatalogBySet is recreated for lngSetID and
                            // the date and location window, as in the Jet version; d1 stays null,
                            // so the SetNameID form is used.
                            highChar = "FullCatalogBySet";
                            DeleteQuery(highChar); //delete previous views
                            strSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation , FullCatalog.FileIndex FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID;";
                            Q = strSQL.Substring(0, strSQL.IndexOf(';'));
                            if (d1 != null)
                            {
                                strSQL = Q + " WHERE FullCatalog.Extension " + d1 ?? "";
                            }
                            else
                            {
                                strSQL = Q + " WHERE FullCatalog.SetNameID = " + lngSetID ?? "";
                            }
                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    strSQL = strSQL + " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        strSQL = strSQL + " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                    }
                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {
                                            strSQL = strSQL + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        dtTo = dtFrom.AddDays(1);
                                        strSQL = strSQL + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    }
                                }
                            }
                            if (sBackupLocation != null)
                            {
                                // intQueryMode stays 0, so the first Substring(...) form is the
                                // one that gets appended here.
                                if (intQueryMode == 0)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        strSQL += " AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        strSQL += " AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        strSQL += " AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                                else if (intQueryMode == 1)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        strSQL += " AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        strSQL += " AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        strSQL += " AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                            }
                            try
                            {
                                Manager.WriteLog("QUERY 6 - CREATE VIEW " + highChar + " AS " + strSQL);
                                using (SqlConnection myConnection = new SqlConnection(_ConnString))
                                {
                                    SqlCommand myCommand = new SqlCommand("CREATE VIEW " + highChar + " AS " + strSQL, myConnection);
                                    myConnection.Open();
                                    myCommand.CommandTimeout = 0;
                                    myCommand.ExecuteNonQuery();
                                    myConnection.Close();
                                    myCommand = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error in QUERY 6 - " + ex.Message.ToString());
                            }
                            highChar = "FullCatalogLatestBySet";
                            DeleteQuery(highChar); //delete previous views
                            // Unlike the Jet version, FullCatalogLatestBySet picks rows through an
                            // IN subquery on the highest ID per OrigName within FullCatalogBySet
                            // itself, without qryGetLatestBySet, and keeps Status 2. There is no
                            // ORDER BY inside the view, since T-SQL does not allow one in a view
                            // without TOP.
                            strSQL = "SELECT FullCatalogBySet.OrigName, FullCatalogBySet.DateStamp, FullCatalogBySet.ID, FullCatalogBySet.SetNameID, FullCatalogBySet.Extension, FullCatalogBySet.OrigSize, FullCatalogBySet.[File], FullCatalogBySet.PrepSize, FullCatalogBySet.[Restore], FullCatalogBySet.[Status], FullCatalogBySet.Attributes, FullCatalogBySet.[Filename], FullCatalogBySet.StoreMethod, FullCatalogBySet.StoreName, FullCatalogBySet.LPathID, FullCatalogBySet.SetName, FullCatalogBySet.FullPFolder, FullCatalogBySet.Plugin, FullCatalogBySet.PatchName, FullCatalogBySet.DependentFolder, FullCatalogBySet.Patch, FullCatalogBySet.SubFolder, FullCatalogBySet.EncryptMethod, FullCatalogBySet.FileIndex FROM FullCatalogBySet WHERE FullCatalogBySet.[Status] = 2 AND FullCatalogBySet.[ID] IN (SELECT Max([ID]) FROM FullCatalogBySet GROUP BY OrigName) ";
                            try
                            {
                                Manager.WriteLog("QUERY 7 - CREATE VIEW " + highChar + " AS " + strSQL);
                                using (SqlConnection myConnection = new SqlConnection(_ConnString))
                                {
                                    SqlCommand myCommand = new SqlCommand("CREATE VIEW " + highChar + " AS " + strSQL, myConnection);
                                    myConnection.Open();
                                    myCommand.CommandTimeout = 0;
                                    myCommand.ExecuteNonQuery();
                                    myConnection.Close();
                                    myCommand = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error in QUERY 7 - " + ex.Message.ToString());
                            }
                        }
                    }
                    else
                    { //noraml restore
                        // Date and location fragments go into strSQLWhere in the same way as in
                        // the Jet version, with quoted dates and Substring.
                        highChar = "FullCatalog";
                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                strSQLWhere = " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                            }
                            else
                            {
                                if (dtFrom.ToString() != null)
                                {
                                    strSQLWhere = " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                }
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        strSQLWhere = strSQLWhere + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    dtTo = dtFrom.AddDays(1);
                                    strSQLWhere = strSQLWhere + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                }
                            }
                        }
                        if (sBackupLocation != null)
                        {
                            if (sBackupLocation == "Local")
                            {
                                strSQLWhere += " And Substring(FullCatalog.BackupLocation,2,1)='1' ";
                            }
                            else if (sBackupLocation == "Cloud")
                            {
                                strSQLWhere += " And Substring(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if (sBackupLocation == "Server")
                            {
                                strSQLWhere += " And Substring(FullCatalog.BackupLocation,1,1)='1' ";
                            }
                            strWhere = " AND";
                        }
                    }
                    if (lngSetID != 0)
                        strSQLSets = "(" + highChar + ".SetNameID = " + lngSetID + ")";
                    else
                        strSQLSets = null;
                    if (strExtention != null)
                        strSQL2 = "(" + highChar + ".Extension " + strExtention + ")";

                    // Mask handling matches the Jet version, except that only OrigName is tested,
                    // and a mask with neither * nor a dot is matched as %mask% built from the
                    // untrimmed mask text rather than from strSQL.
                    arrMask = sMask.Split(';');
                    for (int i = 0; i < arrMask.Length; i++)
                    {
                        strSQL = "";
                        filemask = arrMask[i];
                        filemask = filemask.Replace("'", "''");
                        if ((filemask == "") || (filemask == "*.*") || (filemask == "*"))
                        {
                        }
                        else
                        {
                            if (filemask.IndexOf('*') >= 0)
                            {
                                strSQL = filemask.Trim().Replace("*", "%");
                                if (strMask != null)
                                    strMask += " OR ";

                                if (!strSQL.Contains("."))
                                {
                                    if (!strSQL.StartsWith("%"))
                                        strSQL = "%" + strSQL;
                                    if (!strSQL.EndsWith("%"))
                                        strSQL = strSQL + "%";
                                    strMask = strMask + " (" + highChar + ".OrigName Like '" + strSQL + "')";
                                }
                                else
                                {
                                    if (!strSQL.Contains("%"))
                                    {
                                        strSQL = "%" + strSQL;
                                        strSQL = strSQL.Replace(".", "%.");
                                    }
                                    // SUBSTRING needs a length: len(OrigName) - FileIndex is one
                                    // more than the characters left, and T-SQL stops at the end of
                                    // the string. Example: an OrigName of 20 characters with
                                    // FileIndex 8 reads characters 10 through 20.
                                    strMask = strMask + " ((SUBSTRING(" + highChar + ".OrigName, " + highChar + ".FileIndex + 2, len(" + highChar + ".OrigName) - " + highChar + ".FileIndex)) Like '" + strSQL + "') ";
                                }
                            }
                            else
                            {//filemask with no matching pattern
                                if (string.IsNullOrEmpty(strSQL))
                                    strSQL = filemask.Trim();
                                if (strMask != null)
                                    strMask += " OR ";
                                if (!strSQL.Contains("."))
                                {
                                    if (!strSQL.StartsWith("%"))
                                        strSQL = "%" + strSQL;
                                    if (!strSQL.EndsWith("%"))
                                        strSQL = strSQL + "%";
                                    strMask = strMask + " (" + highChar + ".OrigName Like '" + "%" + filemask + "%')";
                                }
                                else
                                {
                                    if (!strSQL.Contains("%"))
                                    {
                                        strSQL = "%" + strSQL;
                                        strSQL = strSQL.Replace(".", "%.");
                                    }
                                    strMask = strMask + " ((SUBSTRING(" + highChar + ".OrigName, " + highChar + ".FileIndex + 2, len(" + highChar + ".OrigName) - " + highChar + ".FileIndex)) Like '" + strSQL + "') ";
                                }
                            }
                        }
                    }
                    if (strMask != null)
                        strMask = "(" + strMask + ")";
                    strStatusWhere = "(" + highChar + ".Status = 2) AND (" + highChar + ".Filename IS NOT NULL)";
                    // Same first-batch flagging UPDATE as in the Jet version, setting Restore =
                    // -1, here run on its own short connection; a failure is logged and the method
                    // goes on.
                    if (Manager.IsRestoreAll && !Manager.IsResumeRestoreAll)
                    {
                        //Lets update all the relevant records as RESTORE = TRUE
                        if (Manager.SelectedBatch.Replace("Batch ", "") == "1")
                        {
                            string sNewSQL = "";
                            if (lngSetID == 0)
                            {
                                sNewSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                                sNewSQL = sNewSQL + highChar + ".[ID] from " + highChar;
                                if ((sMask == "") || (sMask == "*.*") || (sMask == "*"))
                                    sNewSQL = sNewSQL + " WHERE " + strStatusWhere;
                                else
                                    sNewSQL = sNewSQL + " WHERE (" + strMask + " AND " + strStatusWhere + ")";
                                if (strSQLWhere != null)
                                    sNewSQL += strSQLWhere;
                                sNewSQL += ")";

                            }
                            else
                            {
                                sNewSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                                sNewSQL = sNewSQL + highChar + ".[ID] from " + highChar + " WHERE (";
                                if (strSQLSets != null)
                                    sNewSQL += strSQLSets;
                                if (strExtention != null)
                                    sNewSQL = sNewSQL + " AND " + strSQL2;
                                if (strMask != null)
                                    sNewSQL = sNewSQL + " AND " + strMask;
                                sNewSQL = sNewSQL + " AND " + strStatusWhere;
                                if (strSQLWhere != null)
                                    sNewSQL += strSQLWhere;
                                sNewSQL += "))";
                            }
                            if (!string.IsNullOrEmpty(sNewSQL))
                            {
                                try
                                {
                                    using (SqlConnection myConnection = new SqlConnection(_ConnString))
                                    {
                                        SqlCommand myCommand = new SqlCommand(sNewSQL, myConnection);
                                        myConnection.Open();
                                        myCommand.CommandTimeout = 0;
                                        myCommand.ExecuteNonQuery();
                                        myConnection.Close();
                                        myCommand = null;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Manager.WriteLog("Error - " + ex.Message.ToString());
                                }
                            }
                            Manager.WriteLog("sNewSQL - " + sNewSQL);
                        }
                    }
                    if (Manager.IsRestoreAll)
                    {
                        if (Manager.SelectedBatch.Replace("Batch ", "") == "1")
                        {
                            //do manual count to find total size and count
                            string sCountSQL = "";
                            // Same two-second pause and count as in the Jet version, but this
                            // count selects the rows whose Restore value is 1.
                            System.Threading.Thread.Sleep(2000);
                            try
                            {
                                sCountSQL = "Select count(*) As CNT, Sum(OrigSize) As [OrigSize] from [Catalog] Where [Restore] = 1";
                                DataTable dtCount = new DataTable();
                                dtCount = get_Data(sCountSQL);
                                if (dtCount != null)
                                {
                                    if (dtCount.Rows.Count > 0)
                                    {
                                        Manager.raBytesSelected = Convert.ToInt64(dtCount.Rows[0]["OrigSize"].ToString());
                                        Manager.raFilesSelected = Convert.ToInt64(dtCount.Rows[0]["CNT"].ToString());
                                        Manager.WriteLog("Manager.raFilesSelected : " + Manager.raFilesSelected.ToString());
                                        Manager.WriteLog("Manager.raBytesSelected : " + Manager.raBytesSelected.ToString());
                                    }
                                }
                            }
                            catch { }

                        }
                    }

                    // The final SELECT is composed exactly as in the Jet version: TOP n from the
                    // INI BatchSize in batch mode, then either the no-set WHERE (mask AND status)
                    // form or the set form opening with the SetNameID test.
                    if (lngSetID == 0)
                    {//scheduled file or with old restore script
                        strSQL = "SELECT ";
                        if (Manager.IsBatch)
                        {
                            IniFile ini = new IniFile(Manager.iniConfigDBpath);
                            string sBatchSize = "";
                            sBatchSize = ini.IniReadValue("Login", "BatchSize");
                            if (!string.IsNullOrEmpty(sBatchSize))
                            {
                                strSQL = strSQL + "TOP " + sBatchSize + " ";
                            }
                        }
                        strSQL = strSQL + highChar + ".* from " + highChar;

                        if ((sMask == "") || (sMask == "*.*") || (sMask == "*"))
                            strSQL = strSQL + " WHERE " + strStatusWhere;
                        else
                            strSQL = strSQL + " WHERE (" + strMask + " AND " + strStatusWhere + ")";
                        if (strSQLWhere != null)
                            strSQL += strSQLWhere;
                    }
                    else
                    {
                        strSQL = "SELECT ";
                        if (Manager.IsBatch)
                        {
                            IniFile ini = new IniFile(Manager.iniConfigDBpath);
                            string sBatchSize = "";
                            sBatchSize = ini.IniReadValue("Login", "BatchSize");
                            if (!string.IsNullOrEmpty(sBatchSize))
                            {
                                strSQL = strSQL + "TOP " + sBatchSize + " ";
                            }
                        }
                        strSQL = strSQL + highChar + ".* from " + highChar + " WHERE (";
                        if (strSQLSets != null)
                            strSQL += strSQLSets;
                        if (strExtention != null)
                            strSQL = strSQL + " AND " + strSQL2;
                        if (strMask != null)
                            strSQL = strSQL + " AND " + strMask;
                        strSQL = strSQL + " AND " + strStatusWhere;
                        if (strSQLWhere != null)
                            strSQL += strSQLWhere;
                        strSQL += ") ";
                    }
                    // Batch paging follows the Jet version step for step: the bound is the ID of
                    // row BatchSize × (batch − 1) in ID DESC order, and the batch keeps only
                    // smaller IDs.
                    if (Manager.IsBatch)
                    {
                        if (!string.IsNullOrEmpty(Manager.SelectedBatch))
                        {

                            IniFile ini = new IniFile(Manager.iniConfigDBpath);
                            string sBatchSize = "";
                            sBatchSize = ini.IniReadValue("Login", "BatchSize");
                            double intBatchMax = 0;
                            if (Manager.SelectedBatch.Replace("Batch ", "") == "1")
                            {
                                intBatchMax = 0;
                            }
                            else
                            {
                                string sCountSQL = strSQL;
                                sCountSQL = sCountSQL.Replace("TOP " + sBatchSize, "");
                                sCountSQL = sCountSQL + " ORDER BY " + highChar + ".ID DESC";

                                DataTable dtCount = new DataTable();
                                dtCount = get_Data(sCountSQL);
                                if (dtCount != null)
                                {
                                    if (dtCount.Rows.Count > 0)
                                    {
                                        double dblCount = 0;
                                        for (int k = 0; k < dtCount.Rows.Count; k++)
                                        {
                                            dblCount = dblCount + 1;
                                            intBatchMax = Convert.ToInt64(dtCount.Rows[k]["ID"].ToString());
                                            if (dblCount == (Convert.ToInt64(sBatchSize) * (Convert.ToInt64(Manager.SelectedBatch.Replace("Batch ", "")) - 1)))
                                            {
                                                dblCount = 0;
                                                break;
                                            }
                                        }
                                    }
                                }
                                dtCount = null;
                            }

                            if (Manager.IsRestoreAll)
                            {
                                strSQL = strSQL + " AND " + highChar + ".[Restore] = 1";
                            }
                            if (intBatchMax > 0)
                            {
                                if (!string.IsNullOrEmpty(sBatchSize))
                                {
                                    strSQL = strSQL + " AND (" + highChar + ".ID < " + intBatchMax.ToString() + ")";
                                }
                            }
                            strSQL = strSQL + " ORDER BY " + highChar + ".ID DESC";
                        }
                    }
                    else
                    {
                        if (Manager.IsRestoreAll)
                        {
                            strSQL = strSQL + " AND " + highChar + ".[Restore] = 1";
                        }
                        if (Manager.IsRestoreAll)
                            strSQL = strSQL + " ORDER BY " + highChar + ".ID DESC";
                        else
                            strSQL = strSQL + " ORDER BY " + highChar + ".OrigName ";
                    }
                    try
                    {
                        // A failure leaves sdrReader null, so the caller must check it before
                        // reading and must close a returned reader to release its connection.
                        Manager.WriteLog("QUERY 8 - " + strSQL);
                        // This connection is left open for the returned reader, and closing
                        // that reader closes it.
                        SqlConnection myConnection = new SqlConnection(_ConnString);
                        SqlCommand myCommand = new SqlCommand(strSQL, myConnection);
                        myCommand.CommandTimeout = 0;
                        myConnection.Open();
                        sdrReader = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in QUERY 8 - " + ex.Message.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error in RestoreQuery_SQL() - " + ex.Message);
                }
            }
            return sdrReader;
        }
        /// <summary>
        /// The one connection string that every query method here reads, set by InitiateConnection,
        /// by the Jet fallbacks or through ConnectionString. Changing it does not reconnect
        /// anything: oleDB and sqlConn keep the connection they were opened with.
        /// </summary>
        private string _ConnString = null;
        private static bool bDevLog = false;
        private string _sRoot = null;
        private string _sTemp = null;
        private bool bLocalRestore = false;
        /// <summary>
        /// These tables are static, so one copy is shared by every rbRestore instance and by every
        /// thread that uses one.
        /// </summary>
        private static DataTable dsLongPaths = new DataTable();
        private static DataTable dsVMs = new DataTable();
        private static DataTable dsLPaths256 = new DataTable();
        private static DataTable dsTempPath = new DataTable();
        private int intFleCNT = 0;
        private static string strFleName = "";
        private static string strFName;
        private bool bLoadCustom = false;
        private string sMsg1;
        private string sMsg2 = "";
        public delegate void IdleDelegate();
    }
}
