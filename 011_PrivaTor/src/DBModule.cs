/*
 * Runs SQL Server work over one shared SqlConnection and Jet OLE DB work over short-lived
 * connections to a database file. Most failures are written to the log through objGen rather than
 * thrown, and come back as 0, -1, null or "Error". The low-level SQL steps act on
 * DB_SQL_Connection and mySQLtransaction and must run in order: SQLDB_Open, then optionally
 * SQLDB_Begin_Transaction, then an executor, then SQLDB_Commit or SQLDB_RollBack, then
 * SQLDB_Close. The one-shot wrappers run that sequence themselves for a single query text. The OLE
 * DB methods build their own connection from a folder and file name and need no earlier call.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace PrivaTor {
    public class DBModule {
        private const string REG_CLIENT_SETTINGS = @"Software\Quantum Tech, Inc.\Remote Backup\Settings";
        private const string REG_CLIENT_SETTINGS_64 = @"SOFTWARE\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Settings";

        /// <summary>
        /// Keeps the last string SQLDB_Open built, including the password when a user name was
        /// given; it stays set after the connection closes.
        /// </summary>
        public string gSQLConnectionString;
        /// <summary>
        /// Every SQLDB_* method and SQL wrapper uses this one connection, and opening again closes
        /// it first, so each instance has at most one live SQL Server session.
        /// </summary>
        public SqlConnection DB_SQL_Connection;
        /// <summary>
        /// This is null until SQLDB_Begin_Transaction succeeds, and only SQLDB_Execute_Non_Query
        /// attaches it to its command.
        /// </summary>
        private SqlTransaction mySQLtransaction;
        /// <summary>
        /// This is the shared result slot of the one-shot SQL wrappers; each wrapper resets it to 0
        /// before opening, so a failed open returns 0.
        /// </summary>
        private int SQLAffectedRows;
        /// <summary>
        /// Every logged message goes through WriteLog on this instance; it also supplies AppendBS
        /// for the OLE DB file paths.
        /// </summary>
        private Genral objGen;

        /// <summary>
        /// The connection starts with no connection string, so SQLDB_Open must run before anything
        /// else uses DB_SQL_Connection.
        /// </summary>
        public DBModule() {
            DB_SQL_Connection = new SqlConnection();
            SQLAffectedRows = 0;
            objGen = new Genral();
        }

        /// <summary>
        /// Builds a connection string, closes the shared connection if it is open, then opens it
        /// with the new string. It returns true on success, or false after logging a SqlException;
        /// other exceptions, such as ArgumentException for a malformed string, reach the caller.
        /// </summary>
        public bool SQLDB_Open(string DB_Error_String, string strDBName, string strSerName, string strUserName, string strPassword) {
            string DB_Error_String2 = default;
            bool result;
            try {
                // A non-empty user name adds uid and password to the connection string and leaves
                // out integrated security, since SqlClient uses Windows authentication whenever
                // it is set.
                if (Operators.CompareString(strUserName, "", false) != 0) {

                    gSQLConnectionString = "Initial Catalog=" + strDBName
                        + ";Data Source=" + strSerName
                        + ";uid=" + strUserName
                        + ";password=" + strPassword
                        + ";persist security info=false;";
                }
                else {

                    // For strDBName "Sales" and strSerName "srv" this yields "Initial
                    // Catalog=Sales;Data Source=srv;integrated security=SSPI;persist security
                    // info=false;".
                    gSQLConnectionString = "Initial Catalog=" + strDBName
                        + ";Data Source=" + strSerName
                        + @";integrated security=SSPI;persist security info=false;";
                }
                // SqlConnection refuses a new ConnectionString while it is open, so the old
                // session has to be closed before the string is reassigned.
                if (DB_SQL_Connection.State == ConnectionState.Open) {
                    SQLDB_Close();
                }
                DB_SQL_Connection.ConnectionString = gSQLConnectionString;
                DB_SQL_Connection.Open();
                result = true;
            }
            catch (SqlException ex) {
                // SetProjectError exposes the exception through the Visual Basic Err object until
                // ClearProjectError runs at the end of the handler; the same pair brackets every
                // catch in this class.
                ProjectData.SetProjectError(ex);
                SqlException ex2 = ex;
                DB_Error_String2 = "";
                // Joins every SqlError into one string, so two errors give "Index #0\nError:
                // ...\nIndex #1\nError: ...\n". The @ prefix keeps each \n as a backslash and a
                // letter rather than a line break.
                for (int iLoop = 0; iLoop <= ex2.Errors.Count - 1; iLoop = checked(iLoop + 1)) {
                    DB_Error_String2 = DB_Error_String2
                        + "Index #"
                        + Conversions.ToString(iLoop) + @"\nError: "
                        + ex2.Errors[iLoop].ToString() + @"\n";
                }

                DB_Error_String = DB_Error_String2;
                objGen.WriteLog("Error on DB_Open(). Err. : " + ex2.Message.ToString());
                result = false;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Close on a connection that is already closed does nothing, so the wrappers and
        /// GetData_SQL's catch can call this without checking State.
        /// </summary>
        public void SQLDB_Close() {
            try {
                DB_SQL_Connection.Close();
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error on SQLDB_Close(). Err. : " + ex.Message.ToString());
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// The shared connection must already be open. If BeginTransaction throws, the field keeps
        /// its previous value and the failure is only logged.
        /// </summary>
        public void SQLDB_Begin_Transaction() {
            try {
                mySQLtransaction = DB_SQL_Connection.BeginTransaction(IsolationLevel.ReadCommitted);
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error on SQLDB_Begin_Transaction(). Err. : " + ex.Message.ToString());
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Calling Commit before SQLDB_Begin_Transaction, or twice on the same transaction, throws
        /// inside the try, and the caller gets no signal beyond the log entry.
        /// </summary>
        public void SQLDB_Commit() {
            try {
                mySQLtransaction.Commit();
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error on SQLDB_Commit(). Err. : " + ex.Message.ToString());
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Undoes what SQLDB_Execute_Non_Query ran since SQLDB_Begin_Transaction; like Commit, it
        /// reports failure only to the log.
        /// </summary>
        public void SQLDB_RollBack() {
            try {
                mySQLtransaction.Rollback();
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error on SQLDB_RollBack(). Err. : " + ex.Message.ToString());
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Runs DB_SP_Name as SQL text, not as a procedure name, with the first DB_Total_Parameters
        /// entries of DB_Param_Array. It returns the affected-row count, or -1 after a
        /// SqlException. Its command carries mySQLtransaction, which makes it the executor to use
        /// inside a transaction.
        /// </summary>
        public int SQLDB_Execute_Non_Query(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, SqlParameter[] DB_Param_Array) {
            var sqlcomm = new SqlCommand();
            int iTotalParams = 0;
            int iAffectedRows = 0;
            sqlcomm.Connection = DB_SQL_Connection;
            // CommandTimeout is in seconds; a statement that runs past 15 raises a SqlException
            // timeout, which the catch turns into -1.
            sqlcomm.CommandTimeout = 15;
            sqlcomm.Transaction = mySQLtransaction;
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = DB_SP_Name;
            sqlcomm.Parameters.Clear();
            // Only the counted entries are added, so the wrappers pass 0 with a one-element array
            // of null and nothing in it is read. A count larger than the array throws
            // IndexOutOfRangeException before the try is reached.
            if (DB_Total_Parameters > 0) {
                for (iTotalParams = 0; iTotalParams <= DB_Total_Parameters - 1; iTotalParams = checked(iTotalParams + 1)) {
                    sqlcomm.Parameters.Add(DB_Param_Array[iTotalParams]);
                }
            }
            int result;
            try {
                // ExecuteNonQuery itself returns -1 for statements that report no row count, so a
                // -1 from this method does not by itself mean failure.
                iAffectedRows = sqlcomm.ExecuteNonQuery();
                sqlcomm.Dispose();
                DB_Error_String = "";
                result = iAffectedRows;
                return result;
            }
            catch (SqlException ex) {
                ProjectData.SetProjectError(ex);
                SqlException ex2 = ex;
                string strException = "";
                for (int iLoop = 0; iLoop <= ex2.Errors.Count - 1; iLoop = checked(iLoop + 1)) {
                    strException = strException
                        + "Index #"
                        + Conversions.ToString(iLoop)
                        + @"\nError: "
                        + ex2.Errors[iLoop].ToString() + @"\n";
                }
                DB_Error_String = strException;
                iAffectedRows = -1;
                objGen.WriteLog("Error on DB_Execute_Non_Query(). Err. : " + ex2.Message.ToString());
                result = iAffectedRows;
                ProjectData.ClearProjectError();
                return result;
            }
            finally {
                sqlcomm.Dispose();
            }
        }

        /// <summary>
        /// Returns "Error" on a SqlException. A real value of "Error" cannot be told apart from a
        /// failure. An empty result makes ExecuteScalar return null, which is returned as an
        /// empty string.
        /// </summary>
        public string SQLDB_Execute_Query_Scalar(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, SqlParameter[] DB_Param_Array) {
            var sqlcomm = new SqlCommand();
            string strValue = "";
            string result;
            try {
                int iTotalParams = 0;
                // This command carries no Transaction, and SqlClient rejects a command on a
                // connection with a pending local transaction unless it carries that transaction.
                // Call this only outside Begin/Commit.
                sqlcomm.Connection = DB_SQL_Connection;
                sqlcomm.CommandTimeout = 15;
                sqlcomm.CommandType = CommandType.Text;
                sqlcomm.CommandText = DB_SP_Name;
                if (DB_Total_Parameters > 0) {
                    for (iTotalParams = 0; iTotalParams <= DB_Total_Parameters - 1; iTotalParams = checked(iTotalParams + 1)) {
                        sqlcomm.Parameters.Add(DB_Param_Array[iTotalParams]);
                    }
                }
                // ExecuteScalar reads only the first column of the first row. Convert.ToString
                // also turns a DBNull in that cell into an empty string.
                strValue = Convert.ToString(sqlcomm.ExecuteScalar());
                DB_Error_String = "";
                result = strValue;
            }
            catch (SqlException ex) {
                ProjectData.SetProjectError(ex);
                SqlException ex2 = ex;
                string strException = "";
                for (int iLoop = 0; iLoop <= ex2.Errors.Count - 1; iLoop = checked(iLoop + 1)) {
                    strException = strException
                        + "Index #"
                        + Conversions.ToString(iLoop)
                        + @"\nError: "
                        + ex2.Errors[iLoop].ToString() + @"\n";
                }
                strValue = "Error";
                DB_Error_String = strException;
                objGen.WriteLog("Error on DB_Execute_Query_Scalar(). Err. : " + ex2.Message.ToString());
                result = strValue;
                ProjectData.ClearProjectError();
            }
            finally {
                sqlcomm.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Follows the same flow as SQLDB_Execute_Non_Query, with no transaction attached, and
        /// returns -1 on a SqlException; only the log text on failure differs.
        /// </summary>
        public int SQLDB_Execute_Non_Query_Delete(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, SqlParameter[] DB_Param_Array) {
            var sqlComm = new SqlCommand();
            int iTotalParams = 0;
            int iAffectedRows = 0;
            sqlComm.Connection = DB_SQL_Connection;
            sqlComm.CommandTimeout = 15;
            sqlComm.CommandType = CommandType.Text;
            sqlComm.CommandText = DB_SP_Name;
            if (DB_Total_Parameters > 0) {
                for (iTotalParams = 0; iTotalParams <= DB_Total_Parameters - 1; iTotalParams = checked(iTotalParams + 1)) {
                    sqlComm.Parameters.Add(DB_Param_Array[iTotalParams]);
                }
            }
            int result;
            try {
                iAffectedRows = sqlComm.ExecuteNonQuery();
                sqlComm.Dispose();
                DB_Error_String = "";
                result = iAffectedRows;
                return result;
            }
            catch (SqlException ex) {
                ProjectData.SetProjectError(ex);
                SqlException ex2 = ex;
                string strException = "";
                for (int iLoop = 0; iLoop <= ex2.Errors.Count - 1; iLoop = checked(iLoop + 1)) {
                    strException = strException
                        + "Index #"
                        + Conversions.ToString(iLoop)
                        + @"\nError: "
                        + ex2.Errors[iLoop].ToString() + @"\n";
                }
                DB_Error_String = strException;
                iAffectedRows = -1;
                // Server error number 547 is logged with a fixed message about removing
                // dependencies, and any other number logs the server's message.
                if (ex2.Number == 547) {
                    objGen.WriteLog("Error on DB_Execute_Non_Query_Delete(). Err. : Cannot delete this record." 
                        + Environment.NewLine + " First remove dependencies...");
                }
                else {
                    objGen.WriteLog("Error on DB_Execute_Non_Query_Delete(). Err. : " + ex2.Message.ToString());
                }
                result = iAffectedRows;
                ProjectData.ClearProjectError();
                return result;
            }
            finally {
                sqlComm.Dispose();
            }
        }

        /// <summary>
        /// Unlike the other executors, this runs DB_SP_Name as a stored procedure name. It returns
        /// an open SqlDataReader, or null after a SqlException. CommandBehavior.Default leaves the
        /// connection open when the reader closes, and the reader must be closed before the shared
        /// connection runs another command.
        /// </summary>
        public SqlDataReader SQLDB_Execute_Query_Reader(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, SqlParameter[] DB_Param_Array) {
            var sqlComm = new SqlCommand();
            SqlDataReader sqlDataReader = null;
            SqlDataReader result;
            try {
                int iTotalParams = 0;
                sqlComm.Connection = DB_SQL_Connection;
                sqlComm.CommandTimeout = 15;
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.CommandText = DB_SP_Name;
                if (DB_Total_Parameters > 0) {
                    for (iTotalParams = 0; iTotalParams <= DB_Total_Parameters - 1; iTotalParams = checked(iTotalParams + 1)) {
                        sqlComm.Parameters.Add(DB_Param_Array[iTotalParams]);
                    }
                }
                sqlDataReader = sqlComm.ExecuteReader(CommandBehavior.Default);
                DB_Error_String = "";
                result = sqlDataReader;
            }
            catch (SqlException ex) {
                ProjectData.SetProjectError(ex);
                SqlException ex2 = ex;
                string strException = "";
                for (int iLoop = 0; iLoop <= ex2.Errors.Count - 1; iLoop = checked(iLoop + 1)) {
                    strException = strException
                        + "Index #"
                        + Conversions.ToString(iLoop)
                        + @"\nError: "
                        + ex2.Errors[iLoop].ToString() + @"\n";
                }
                sqlDataReader = null;
                DB_Error_String = strException;
                // Logs the joined per-error text rather than ex.Message, unlike the other
                // executors.
                objGen.WriteLog("Error on DB_Execute_Query_Reader(). Err. : " + Conversions.ToString(DB_Error_String.ToString()));
                result = sqlDataReader;
                ProjectData.ClearProjectError();
            }
            finally {
                sqlComm.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Runs DB_SP_Name as SQL text and returns each result set as a table in a new DataSet.
        /// There is no catch here, so any exception from Fill goes straight to the caller.
        /// </summary>
        public DataSet SQLDB_Execute_Dataset(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, SqlParameter[] DB_Param_Array) {
            var sqlcomm = new SqlCommand();
            int iTotalParams = 0;
            sqlcomm.Connection = DB_SQL_Connection;
            sqlcomm.CommandTimeout = 15;
            sqlcomm.CommandType = CommandType.Text;
            sqlcomm.CommandText = DB_SP_Name;
            if (DB_Total_Parameters > 0) {
                for (iTotalParams = 0; iTotalParams <= DB_Total_Parameters - 1; iTotalParams = checked(iTotalParams + 1)) {
                    sqlcomm.Parameters.Add(DB_Param_Array[iTotalParams]);
                }
            }
            DB_Error_String = "";
            var sqlDataAdapter = new SqlDataAdapter(sqlcomm);
            var dataSet = new DataSet();
            // Fill takes the connection as it finds it: an open connection stays open, and a
            // closed one is opened for the query and closed again.
            sqlDataAdapter.Fill(dataSet);

            return dataSet;
        }

        /// <summary>
        /// Opens the shared connection with the given credentials, runs strQuery through
        /// SQLDB_Execute_Non_Query, and closes it. It returns 0 when the open fails or throws, -1
        /// on a SqlException from the statement, and otherwise the affected-row count.
        /// </summary>
        public int InsertRecordstoSQLDB(string strQuery, string strDBName, string strSerName, string strUserName, string strPassword) {
            SQLAffectedRows = 0;
            int result;
            try {
                if (SQLDB_Open("open", strDBName, strSerName, strUserName, strPassword)) {
                    // The one-element array is never read, because the count passed is 0.
                    SqlParameter[] DB_Param_Array = new SqlParameter[1];
                    SQLAffectedRows = SQLDB_Execute_Non_Query(strQuery, 0, "", DB_Param_Array);
                    SQLDB_Close();
                }
                result = SQLAffectedRows;
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error in InsertRecordstoSQLDB(). Err. : " + ex.Message.ToString());
                result = SQLAffectedRows;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Opens a Jet 4.0 OLE DB connection to file strDBName in folder strDBPath, logs sQuery and
        /// runs it, then returns the affected-row count. A failed open and a failed statement both
        /// return 0, the same value as a statement that matched no rows.
        /// </summary>
        public int InsertRecordstoOLEDB(string sQuery, string strDBPath, string strDBName) {
            int iAffectedRows = 0;
            string value = null;
            iAffectedRows = 0;
            int result;
            try {
                // The file name is appended directly to what objGen.AppendBS returns, with nothing
                // in between.
                value = "Provider=Microsoft.Jet.Oledb.4.0;Data Source=" + objGen.AppendBS(strDBPath) + strDBName;
                // The using blocks dispose the command and the connection on every path out,
                // including the returns inside the inner try and catch.
                using (OleDbConnection oleDbConnection = new OleDbConnection(value)) {
                    string strQuery = sQuery;
                    objGen.WriteLog("query : " + Conversions.ToString(strQuery));
                    oleDbConnection.Open();
                    using (var oleDbCommand = new OleDbCommand(strQuery, oleDbConnection)) {
                        try {
                            iAffectedRows = oleDbCommand.ExecuteNonQuery();
                            result = iAffectedRows;
                            return result;
                        }
                        catch (Exception ex) {
                            ProjectData.SetProjectError(ex);
                            objGen.WriteLog("Error in InsertRecordstoOLEDB(). Err. : " + Conversions.ToString(ex.Message.ToString()));
                            result = iAffectedRows;
                            ProjectData.ClearProjectError();
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error in InsertRecordstoOLEDB(). Err. : " + Conversions.ToString(ex.Message.ToString()));
                result = iAffectedRows;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Fills a DataSet from sSQL against the Jet file and returns its first table. It returns
        /// null when the query yields no table or when anything throws, and logs the error in that
        /// case.
        /// </summary>
        public DataTable GetData_MDB(string strDBPath, string strDBFile, string sSQL) {

            DataTable result = null;
            try {
                OleDbConnection oleDbConnection = null;
                OleDbCommand oleDbCommand = null;
                OleDbDataAdapter oleDbDataAdapter = null;
                string value = null;

                var dataSet = new DataSet();
                value = null;

                value = "Provider=Microsoft.Jet.Oledb.4.0;Data Source="
                    + objGen.AppendBS(strDBPath)
                    + strDBFile;
                oleDbConnection = new OleDbConnection(value);
                oleDbCommand = new OleDbCommand();
                oleDbCommand = new OleDbCommand(sSQL, oleDbConnection);
                oleDbDataAdapter = new OleDbDataAdapter();
                oleDbDataAdapter.SelectCommand = oleDbCommand;
                // The connection is still closed at this point, so Fill opens it for the query and
                // closes it afterward.
                oleDbDataAdapter.Fill(dataSet);
                if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count > 0) {
                    result = dataSet.Tables[0];
                }

            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex2 = ex;
                result = null;
                objGen.WriteLog("Error on GetData_MDB : " + Conversions.ToString(ex2.Message.ToString()));
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Returns null when the open fails, because the empty DataSet has no tables. SQL errors
        /// from SQLDB_Execute_Dataset land in the catch below, which closes the shared connection
        /// too.
        /// </summary>
        public DataTable GetData_SQL(string sSQL, string sServerName, string sUserName, string sPassword, string sDBName) {
            DataTable result = null;
            try {
                var dataSet = new DataSet();

                if (SQLDB_Open("open", sDBName, sServerName, sUserName, sPassword)) {
                    SqlParameter[] DB_Param_Array = new SqlParameter[1];
                    dataSet = SQLDB_Execute_Dataset(sSQL, 0, "", DB_Param_Array);
                    SQLDB_Close();
                }
                // Only Tables[0] is returned, so any further result sets from a batch are dropped.
                if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count > 0) {
                    result = dataSet.Tables[0];
                }
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex2 = ex;
                result = null;
                objGen.WriteLog("Error on GetData_SQL : " + Conversions.ToString(ex2.Message.ToString()));
                SQLDB_Close();
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Runs the same open, execute and close sequence and returns the same values as
        /// InsertRecordstoSQLDB, but logs the query text before running it.
        /// </summary>
        public int UpdateRecordstoSQLDB(string strQuery, string strDBName, string strSerName, string strUserName, string strPassword) {
            string DB_Error_String = "";
            SQLAffectedRows = 0;
            int result;
            try {
                if (SQLDB_Open("open", strDBName, strSerName, strUserName, strPassword)) {
                    objGen.WriteLog("strQuery : " + strQuery);
                    SqlParameter[] DB_Param_Array = new SqlParameter[1];
                    SQLAffectedRows = SQLDB_Execute_Non_Query(strQuery, 0, DB_Error_String, DB_Param_Array);
                    SQLDB_Close();
                }
                result = SQLAffectedRows;
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error in UpdateRecordstoSQLDB(). Err. : " + ex.Message.ToString());
                result = SQLAffectedRows;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Runs the statement through SQLDB_Execute_Non_Query_Delete, so server error 547 gets the
        /// dependency message in the log. It returns 0 on a failed open, -1 on a SqlException and
        /// otherwise the row count; its own catch writes nothing to the log.
        /// </summary>
        public int DeleteRecordstoSQLDB(string strQuery, string strDBName, string strSerName, string strUserName, string strPassword) {
            SQLAffectedRows = 0;
            int result;
            try {
                if (SQLDB_Open("open", strDBName, strSerName, strUserName, strPassword)) {
                    SqlParameter[] DB_Param_Array = new SqlParameter[1];
                    SQLAffectedRows = SQLDB_Execute_Non_Query_Delete(strQuery, 0, "", DB_Param_Array);
                    SQLDB_Close();
                }
                result = SQLAffectedRows;
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                result = SQLAffectedRows;
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Sets ProcessStage to sValue on the [Catalog] rows whose SetNameID and ID match, in the
        /// Jet file, and returns the affected-row count. It returns 0 on any failure.
        /// </summary>
        public int UpdatePreparedFiles_OLDB(long ID, long SetNameID, string sValue, string strDBPath, string strDBName) {
            int iAffectedRows = 0;
            string value = null;
            iAffectedRows = 0;
            int result;
            try {
                value = "Provider=Microsoft.Jet.Oledb.4.0;Data Source=" + objGen.AppendBS(strDBPath) + strDBName;
                using (var oleDbConnection = new OleDbConnection(value)) {
                    // For SetNameID 7 and ID 42 the pieces join to "UPDATE [Catalog] SET
                    // ProcessStage  = ? WHERE SetNameID = 7 And [ID] = 42". The two numbers go in
                    // as text, while sValue is bound to the ? placeholder.
                    string[] queryParts = new string[5];
                    queryParts[0] = "UPDATE [Catalog] SET ProcessStage  = ?";
                    queryParts[1] = " WHERE SetNameID = ";
                    queryParts[2] = Conversions.ToString(SetNameID);
                    queryParts[3] = " And [ID] = ";
                    queryParts[4] = Conversions.ToString(ID);
                    string strQuery = string.Concat(queryParts);

                    objGen.WriteLog("query : " + Conversions.ToString(strQuery));
                    oleDbConnection.Open();

                    var oleDbCommand = new OleDbCommand(strQuery, oleDbConnection);
                    // OleDb binds parameters by position, not by name, so this single parameter
                    // fills the only ?. A null sValue becomes an empty string, so the column is
                    // set to '' rather than NULL.
                    oleDbCommand.Parameters.AddWithValue("@ProcessStage", sValue ?? "");
                    try {
                        iAffectedRows = oleDbCommand.ExecuteNonQuery();
                        result = iAffectedRows;
                        return result;
                    }
                    catch (Exception ex) {
                        ProjectData.SetProjectError(ex);
                        objGen.WriteLog("Error in UpdatePreparedFiles_OLDB(). Err. : "
                            + Conversions.ToString(ex.Message.ToString()));
                        result = iAffectedRows;
                        ProjectData.ClearProjectError();
                        return result;
                    }
                    finally {
                        // Disposes the command on both return paths; the enclosing using then
                        // disposes the connection.
                        if (oleDbCommand != null) {
                            ((IDisposable)oleDbCommand).Dispose();
                        }
                    }
                }
            }
            catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                objGen.WriteLog("Error in UpdatePreparedFiles_OLDB(). Err. : "
                    + Conversions.ToString(ex.Message.ToString()));
                result = iAffectedRows;
                ProjectData.ClearProjectError();
            }
            return result;
        }
    }
}
