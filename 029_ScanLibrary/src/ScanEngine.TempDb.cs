/*
 * Reads and writes the scan engine's temporary and main databases: it fetches catalog rows,
 * resolves long paths by ID, loads split data, runs write statements on the temp database, copies
 * split rows into the main database, and masks passwords before they are logged. Each method
 * chooses SqlClient or Jet/OLE DB by checking IsSQLTempDatabase or intDBType. The methods share
 * several pieces of state: the strNpLog trace settings, the swPrepDB stopwatch, the shared
 * oleDB_Main connection, the lockthis lock, and sPrep_DBError with WriteBackupErrorinSessioninfo.
 * The OLE DB paths retry lock and "state by user" errors with MDB_DELAY pauses, up to
 * MDB_RETRY_COUNT times. Many failures are caught and logged, so callers get an empty table, null,
 * zero or false instead of an exception.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Xceed.Zip;
using Xceed.FileSystem;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        #region Methods
        /// <summary>
        /// Runs strSql against the temp database under the table name Catalog_Temp and returns the
        /// filled table. The SQL path uses the stored sActiveSQLTempDBConnString. The Jet path
        /// builds a connection string from DBPath_MDB and DBName_MDB, stores it in
        /// sActiveTempDBConnString and passes it to getDataforBatch_OLDB. If the fetch throws, the
        /// caller gets the empty DataTable created at the start, not null.
        /// </summary>
        private DataTable GetCatalogTempforInsert(string strSql)
        {
            // "Prep", "PrepP" and "True" in strNpLog turn on step tracing, and "DB", "DB-PrepComp"
            // and "DB-Prep" turn on timing through swPrepDB. The two sets don't overlap, so a
            // given setting enables at most one kind of logging.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug-Prep] - GetCatalogTempforInsert() Begin ", 0, 2);
            }
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                clsLog.WriteLog("Calling GetCatalogTempforInsert() => Begin.", 0, 1);
                // Stopwatch.Start resumes without resetting and nothing here resets swPrepDB. The
                // elapsed time logged at the end is therefore a running total over every timed
                // call, not the time of this call alone.
                swPrepDB.Start();
            }
            var strTempDBConnString = string.Empty;
            DataTable getCatalogData = new DataTable();
            try
            {
                if (IsSQLTempDatabase)
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        // Only the SQL connection string is passed through MaskConnectionPassword
                        // before logging; the Jet string built below is logged exactly as built.
                        clsLog.WriteLog("[Debug-Prep] - GetCatalogTempforInsert - sActiveSQLTempDBConnString = " + MaskConnectionPassword(sActiveSQLTempDBConnString.ToString()), 0, 2);
                    }
                }
                else
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - GetCatalogTempforInsert: Initiate_TempDB_Connection-Begin", 0, 2);
                    }
                    // If building this string throws, strTempDBConnString keeps its empty value.
                    // The fetch below still runs with it, and that failure is handled by the
                    // second catch.
                    strTempDBConnString = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(DBPath_MDB) + DBName_MDB + "; Mode=16";
                    sActiveTempDBConnString = strTempDBConnString;
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - GetCatalogTempforInsert - sBatchConnStringMDB = " + strTempDBConnString.ToString(), 0, 2);
                    }
                }
            }
            catch (Exception exConn)
            {
                // These three lowercased message fragments mark the errors that are stored in
                // sPrep_DBError and passed to WriteBackupErrorinSessioninfo; any other error is
                // only logged. The same test is repeated throughout this class.
                if (exConn.Message.ToString().ToLower().Contains("system resource exceeded") || exConn.Message.ToString().ToLower().Contains("unspecified error") || exConn.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = exConn.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("[Debug] GetCatalogTempforInsert() - Qry Ex = " + exConn.ToString(), 0, 1);
            }

            // The fetch sits in its own try so that a failure while preparing the connection
            // string above does not stop the query from being attempted.
            try
            {
                if (IsSQLTempDatabase)
                {
                    getCatalogData = getDataforBatch_SQL(strSql, "Catalog_Temp", sActiveSQLTempDBConnString);
                }
                else
                {
                    getCatalogData = getDataforBatch_OLDB(strSql, "Catalog_Temp", strTempDBConnString);
                }
            }
            catch (Exception exSql)
            {
                if (exSql.Message.ToString().ToLower().Contains("system resource exceeded") || exSql.Message.ToString().ToLower().Contains("unspecified error") || exSql.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = exSql.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("[Debug] GetCatalogTempforInsert() - Qry Ex. = " + exSql.ToString(), 0, 1);
            }

            // Stops the timer and writes the elapsed total and an end marker, followed by a blank
            // line that separates this call's entries from the next call's.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                swPrepDB.Stop();
                var _strSwTime = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                clsLog.WriteLog("GetCatalogTempforInsert() => swPrepDB : " + _strSwTime, 0, 1);
                clsLog.WriteLog("GetCatalogTempforInsert() => End.", 0, 1);
                clsLog.WriteLog(" ", 0, 1);
            }
            return getCatalogData;
        }

        /// <summary>
        /// Looks up the row with the given LPathID in LongPaths256 and returns
        /// AppendBS(SourceFolder) followed by SourceFile. intDBType 0 uses the shared oleDB_Main
        /// connection with a retry loop for lock errors, and 1 opens its own SqlConnection without
        /// retries. Any other intDBType runs neither lookup, so both parts stay empty. When no row
        /// matches, both parts are also empty.
        /// </summary>
        private string GetFileName_256(Int64 iLongPathID)
        {
            var sPath = "";
            var sName = "";
            if (intDBType == 0)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - GetFileName_256() Begin ", 0, 2);
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetFileName_256() => Begin.", 0, 1);
                    swPrepDB.Start();
                }
                OleDbDataReader reader;
                var strSql = string.Empty;
                OleDbCommand command = new OleDbCommand();
                try
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - GetFileName_256() - oleDB_Main.State : " + oleDB_Main.State.ToString(), 3, 2);
                    }
                    // Opens the shared connection up front only if it isn't open yet. A failure
                    // here is logged, and the loop below checks the state again before its first
                    // query.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - GetFileName_256() - Invoke-Initiate_MainDB_Connection", 3, 2);
                        }
                        Initiate_MainDB_Connection();
                    }
                }
                catch (Exception exDBC)
                {
                    if (exDBC.Message.ToString().ToLower().Contains("system resource exceeded") || exDBC.Message.ToString().ToLower().Contains("unspecified error") || exDBC.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = exDBC.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug Prep Mod] - GetFileName_256-Error() - Initiate_MainDB_Connection " + exDBC.Message.ToString(), 0, 1);
                }
                var cnt = 0;
                // Each pass runs the query once. A "currently locked" error sleeps MDB_DELAY and
                // continues, up to MDB_RETRY_COUNT extra passes; with a count of 3, the query runs
                // at most four times. Every other outcome reaches a break.
                while (true)
                {
                    // The finally block closes and disposes oleDB_Main after every pass, including
                    // one that ends in continue. A retry therefore always arrives here with a
                    // closed connection and calls Initiate_MainDB_Connection again.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();

                    }
                    try
                    {
                        // LPathID is an Int64, so the value placed in the WHERE clause is a plain
                        // number formatted by ToString.
                        strSql = "SELECT SourceFolder, SourceFile FROM [LongPaths256] WHERE LPathID = " + iLongPathID.ToString();
                        command.Connection = oleDB_Main;
                        command.CommandText = strSql;
                        command.CommandTimeout = intCommandTimeOut;
                        try
                        {
                            reader = command.ExecuteReader();
                        }
                        catch (Exception exOLEExecReader)
                        {
                            // Only the lock message triggers a retry; other errors go straight to
                            // logging and leave reader null.
                            if (exOLEExecReader.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (cnt < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    cnt++;
                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("[Debug-Prep] - GetFileName_256(DB) - Select Qry Errror = " + exOLEExecReader.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                if (exOLEExecReader.Message.ToString().ToLower().Contains("system resource exceeded") || exOLEExecReader.Message.ToString().ToLower().Contains("unspecified error") || exOLEExecReader.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sPrep_DBError = exOLEExecReader.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }
                            }
                            // A null reader makes the read step below skip, so after an error that
                            // is not retried, or once retries run out, the path parts stay empty.
                            reader = null;
                            clsLog.WriteLog("[Debug-Prep] - GetFileName_256() - Select Qry Errror = " + exOLEExecReader.ToString(), 0, 1);
                            clsLog.WriteLog("[Debug-Prep] - GetFileName_256() - strSql = " + strSql, 0, 2);
                        }
                        // The loop overwrites sPath and sName on each row, so if several rows
                        // share an LPathID, the last one returned is used.
                        if (reader != null && reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                sPath = Convert.ToString(reader.GetString(reader.GetOrdinal("SourceFolder")) ?? "");
                                sName = Convert.ToString(reader.GetString(reader.GetOrdinal("SourceFile")) ?? "");
                            }
                        }
                        // Cleanup errors are caught here so that the break below is reached once a
                        // query attempt has finished, whatever its result.
                        try
                        {
                            reader.Close();
                            reader.Dispose();
                            command.Dispose();
                        }
                        catch (Exception exOLEClose)
                        {
                            if (exOLEClose.Message.ToString().ToLower().Contains("system resource exceeded") || exOLEClose.Message.ToString().ToLower().Contains("unspecified error") || exOLEClose.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = exOLEClose.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                        }
                        // Ends the loop after one finished attempt, whether or not a row was
                        // found.
                        break;
                    }
                    catch (Exception exDBOLE)
                    {
                        if (exDBOLE.Message.ToString().ToLower().Contains("system resource exceeded") || exDBOLE.Message.ToString().ToLower().Contains("unspecified error") || exDBOLE.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = exDBOLE.Message.ToString();
                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                        clsLog.WriteLog("[Debug] GetFileName_256 - Qry Error = " + exDBOLE.ToString(), 0, 1);
                        break;
                    }
                    finally
                    {
                        // Because this runs after every pass, the method returns with oleDB_Main
                        // closed and disposed. Any later user of the shared connection has to
                        // reopen it, as the state checks in this class do.
                        oleDB_Main.Close();
                        oleDB_Main.Dispose();
                    }
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    var _strSwTime = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetFileName_256() => swPrepDB : " + _strSwTime, 0, 1);
                    clsLog.WriteLog("GetFileName_256() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
            }
            else if (intDBType == 1)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - GetFileName_256() Begin ", 0, 2);
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetFileName_256() => Begin.", 0, 1);
                    swPrepDB.Start();
                }
                SqlDataReader reader;
                var strSql = string.Empty;
                SqlCommand command = new SqlCommand();
                // This local SqlConnection hides the oleDB_Main field inside the block, so the
                // shared OLE DB connection is not touched. Open sits outside the try, so a
                // connection failure here propagates to the caller.
                using (SqlConnection oleDB_Main = new SqlConnection(_ConnString_MainDB))
                {
                    oleDB_Main.Open();
                    try
                    {
                        strSql = "SELECT SourceFolder, SourceFile FROM [LongPaths256] WHERE LPathID = " + iLongPathID.ToString();
                        command.Connection = oleDB_Main;
                        command.CommandText = strSql;
                        command.CommandTimeout = intCommandTimeOut;
                        try
                        {
                            reader = command.ExecuteReader();
                        }
                        catch (Exception exSQLExecReader)
                        {
                            if (exSQLExecReader.Message.ToString().ToLower().Contains("system resource exceeded") || exSQLExecReader.Message.ToString().ToLower().Contains("unspecified error") || exSQLExecReader.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = exSQLExecReader.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            reader = null;
                            clsLog.WriteLog("[Debug-Prep] - GetFileName_256() - Select Qry Errror = " + exSQLExecReader.ToString(), 0, 1);
                            clsLog.WriteLog("[Debug-Prep] - GetFileName_256() - strSql = " + strSql, 0, 2);
                        }
                        // The last-row-wins rule is the same as in the OLE DB branch. Since this
                        // branch has no retry, a failed query leaves both parts empty.
                        if (reader != null && reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                sPath = Convert.ToString(reader.GetString(reader.GetOrdinal("SourceFolder")) ?? "");
                                sName = Convert.ToString(reader.GetString(reader.GetOrdinal("SourceFile")) ?? "");
                            }
                        }
                        try
                        {
                            reader.Close();
                            reader.Dispose();
                            command.Dispose();
                        }
                        catch (Exception exSQLClose)
                        {
                            if (exSQLClose.Message.ToString().ToLower().Contains("system resource exceeded") || exSQLClose.Message.ToString().ToLower().Contains("unspecified error") || exSQLClose.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = exSQLClose.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                        }
                    }
                    catch (Exception exLP)
                    {
                        if (exLP.Message.ToString().ToLower().Contains("system resource exceeded") || exLP.Message.ToString().ToLower().Contains("unspecified error") || exLP.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = exLP.Message.ToString();
                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                        clsLog.WriteLog("[Debug] GetFileName_256 - Qry Error = " + exLP.ToString(), 0, 1);
                    }
                    finally
                    {
                        oleDB_Main.Close();
                        oleDB_Main.Dispose();
                    }
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    var _strSwTime = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetFileName_256() => swPrepDB : " + _strSwTime, 0, 1);
                    clsLog.WriteLog("GetFileName_256() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
            }
            // Joins the folder and file name. When no row was read, the result is AppendBS of an
            // empty string.
            return AppendBS(sPath) + sName;
        }
        /// <summary>
        /// Fills a DataSet with sQuery under tblName and returns its first table, or null when
        /// nothing was filled. The SQL branch tries once and discards a Fill error. The OLE DB
        /// branch retries "the database has been placed in a state by user" errors by opening a new
        /// connection, and retries lock errors on the same connection, each kind with its own
        /// counter.
        /// </summary>
        private DataTable GetSplitData(string sConnString, string sQuery, string tblName)
        {
            var ds = new DataSet();
            DataTable returnTable = null;
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                clsLog.WriteLog("Calling GetSplitData() => Begin.", 0, 1);
                swPrepDB.Start();
            }
            try
            {
                if (IsSQLTempDatabase)
                {
                    using (var _sqlConnection = new SqlConnection(sConnString))
                    {
                        var _sqlCommand = new SqlCommand(sQuery, _sqlConnection);
                        _sqlConnection.Open();
                        var _tableAdapter = new SqlDataAdapter(_sqlCommand);
                        try
                        {
                            // Fill errors are discarded here, so what ds holds afterwards decides
                            // the result below.
                            _tableAdapter.Fill(ds, tblName);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            _tableAdapter.Dispose();
                            _sqlConnection.Close();
                            _sqlConnection.Dispose();
                        }
                    }
                }
                else
                {
                    // cnt counts "state by user" retries across the whole call, and each of these
                    // retries opens a new connection through this outer loop. cnt1 counts lock
                    // retries and is reset to zero for every new connection. For example, with
                    // MDB_RETRY_COUNT 2 there can be two reconnections, and up to two lock retries
                    // after each one.
                    var cnt = 0;
                    while (true)
                    {
                        var cnt1 = 0;
                        var retryConnection = false;
                        try
                        {
                            using (var _OleDbConnection = new OleDbConnection(sConnString))
                            {
                                _OleDbConnection.Open();
                                while (true)
                                {
                                    // The finally below closes and disposes the connection after
                                    // every Fill attempt. A lock retry therefore finds it closed
                                    // here, reassigns sConnString and reopens it before filling
                                    // again.
                                    if (_OleDbConnection.State != ConnectionState.Open)
                                    {
                                        _OleDbConnection.ConnectionString = sConnString;
                                        _OleDbConnection.Open();
                                    }
                                    using (var _tableAdapter = new OleDbDataAdapter(new OleDbCommand(sQuery, _OleDbConnection)))
                                    {
                                        try
                                        {
                                            _tableAdapter.Fill(ds, tblName);

                                        }
                                        catch (Exception exOLEData1)
                                        {
                                            // A "state by user" error sets retryConnection and
                                            // leaves the inner loop. The using block then ends,
                                            // and the outer loop starts again with a fresh
                                            // connection.
                                            if (exOLEData1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                            {
                                                if (cnt < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    cnt++;
                                                    retryConnection = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    clsLog.WriteLog("Excp(GetSplitData(DB)) => Ex -", 0, 1);
                                                }
                                            }
                                            // A "state by user" error that has used up its retries
                                            // also falls through to this check and on to the else
                                            // branch. A lock error within its limit continues the
                                            // inner loop, after the finally has closed the
                                            // connection.
                                            if (exOLEData1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                if (cnt1 < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    cnt1++;
                                                    continue;
                                                }
                                                else
                                                {
                                                    clsLog.WriteLog("Excp(GetSplitData(DB)) => Ex -", 0, 1);
                                                }
                                            }
                                            else
                                            {
                                                // Errors other than the three known messages are
                                                // logged with fixed text and without the exception
                                                // details. The known messages are not logged in this
                                                // branch at all.
                                                if (!exOLEData1.Message.ToString().ToLower().Contains("system resource exceeded") && !exOLEData1.Message.ToString().ToLower().Contains("unspecified error") && !exOLEData1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    clsLog.WriteLog("Excp(GetSplitData()) => Ex -", 0, 1);
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            _tableAdapter.Dispose();
                                            _OleDbConnection.Close();
                                            _OleDbConnection.Dispose();
                                        }
                                    }
                                    // Reached after a successful Fill or an error that used up its
                                    // retries; either way the inner loop ends.
                                    break;
                                }
                            }
                            // Only the "state by user" case sets retryConnection. It restarts the
                            // outer loop, which resets cnt1 and retryConnection.
                            if (retryConnection)
                            {
                                continue;
                            }
                            break;
                        }
                        catch (Exception exOLEData2)
                        {
                            // Exceptions raised while opening the connection land here. "state by
                            // user" errors retry with a new connection and share the cnt counter
                            // with the inner case; any other error ends the loop.
                            if (exOLEData2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (cnt < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    cnt++;
                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(GetSplitData(DB)) => Ex -", 0, 1);
                                }
                            }
                            else
                            {
                                if (!exOLEData2.Message.ToString().ToLower().Contains("system resource exceeded") && !exOLEData2.Message.ToString().ToLower().Contains("unspecified error") && !exOLEData2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    clsLog.WriteLog("Excp(GetSplitData()) => Ex -", 0, 1);
                                }
                            }
                            break;
                        }
                    }
                }
                try
                {
                    // When Fill succeeded, Tables[0] is the table named tblName; otherwise
                    // returnTable stays null.
                    if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
                    {
                        returnTable = ds.Tables[0];
                    }
                }
                catch (Exception)
                {
                    returnTable = null;
                }
                // Errors while disposing the DataSet are ignored so that they cannot change the
                // value returned.
                try { ds.Dispose(); } catch (Exception)
                {
                }
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    var _strSwTime = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetSplitData() => swPrepDB : " + _strSwTime, 0, 1);
                    clsLog.WriteLog("GetSplitData() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
                return returnTable;
            }
            catch (Exception)
            {
                // Any exception that escapes the retry logic stops the timer and returns whatever
                // returnTable holds at that point, which is null unless the table had already been
                // picked.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    var _strSwTime = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetSplitData() => swPrepDB : " + _strSwTime, 0, 1);
                    clsLog.WriteLog("GetSplitData() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
                return returnTable;
            }
        }

        /// <summary>
        /// Runs Query as a non-query against xzip.TempDBConnectionString and returns the affected
        /// row count, or 0 when execution fails. Execution is serialized on lockthis. The SQL path
        /// tries once, and the OLE DB path uses the same two-counter retry scheme as GetSplitData.
        /// </summary>
        private int Exec_Crudoperation_Tempdb(string Query)
        {
            int recordCount = 0;
            if (IsSQLTempDatabase)
            {
                try
                {
                    using (SqlConnection con = new SqlConnection(xzip.TempDBConnectionString))
                    {
                        con.Open();
                        using (SqlCommand cmd = new SqlCommand(Query, con))
                        {
                            // The lock covers only ExecuteNonQuery and Close. Callers can open
                            // connections in parallel, but their statements run one at a time with
                            // the other locked writes in this class.
                            lock (lockthis)
                            {
                                recordCount = cmd.ExecuteNonQuery();
                                con.Close();
                            }
                        }
                    }
                }
                catch (Exception exSQLExec)
                {
                    clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) SQL=> Ex : " + exSQLExec.Message, 0, 2);
                    clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) SQL=> Query : " + Query, 0, 2);
                    // The connection string is masked only in this SQL branch; the OLE DB branch
                    // below logs it unmasked.
                    clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) SQL=> sBatchConnStringMDB : " + MaskConnectionPassword(xzip.TempDBConnectionString), 0, 2);
                }
            }
            else
            {
                // This local variable hides the sActiveTempDBConnString field, so the method
                // neither reads nor changes the value that GetCatalogTempforInsert stores there.
                var sActiveTempDBConnString = xzip.TempDBConnectionString;
                var cnt = 0;
                while (true)
                {
                    var cnt1 = 0;
                    var retryConnection = false;
                    try
                    {
                        using (OleDbConnection OleDb_SqLctdb_Batch = new OleDbConnection(sActiveTempDBConnString))
                        {
                            OleDb_SqLctdb_Batch.Open();
                            while (true)
                            {
                                // Close runs only after a successful ExecuteNonQuery, so after a
                                // lock error the connection may still be open. It is reopened only
                                // when it is not.
                                if (OleDb_SqLctdb_Batch.State != ConnectionState.Open)
                                {
                                    OleDb_SqLctdb_Batch.Open();
                                }
                                try
                                {
                                    using (OleDbCommand cmd = new OleDbCommand(Query, OleDb_SqLctdb_Batch))
                                    {
                                        lock (lockthis)
                                        {
                                            recordCount = cmd.ExecuteNonQuery();
                                            // Closing inside the lock means that on success the
                                            // connection is already closed when break leaves the
                                            // inner loop; the using block then disposes it.
                                            OleDb_SqLctdb_Batch.Close();
                                        }
                                    }
                                    break;
                                }
                                catch (Exception exOLECMD)
                                {

                                    // "state by user" errors leave the inner loop and reconnect
                                    // through the outer loop, counted in cnt. Lock errors retry in
                                    // place, counted in cnt1. Once a counter reaches
                                    // MDB_RETRY_COUNT, the error, query and connection string are
                                    // logged and recordCount stays 0.
                                    if (exOLECMD.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (cnt < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            cnt++;
                                            retryConnection = true;
                                            break;
                                        }
                                        else
                                        {
                                            clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb(DB)) => Ex : " + exOLECMD.Message, 0, 2);
                                        }
                                    }
                                    if (exOLECMD.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (cnt1 < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            cnt1++;
                                            continue;
                                        }
                                        else
                                        {
                                            clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb(DB)) => Ex : " + exOLECMD.Message, 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) => Ex : " + exOLECMD.Message, 0, 2);
                                    }

                                    clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) => Query : " + Query, 0, 2);
                                    clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) => sBatchConnStringMDB : " + sActiveTempDBConnString, 0, 2);
                                    break;
                                }
                            }
                        }
                        // retryConnection restarts the outer loop, which resets cnt1 and opens a
                        // new connection. Otherwise the break at the end of the outer loop
                        // finishes the work.
                        if (retryConnection)
                        {
                            continue;
                        }
                    }
                    catch (Exception exOLEOuter)
                    {

                        // Errors raised while opening are retried only for the "state by user"
                        // case. That case shares cnt with the inner one, so reconnections from
                        // both places together stay within MDB_RETRY_COUNT.
                        if (exOLEOuter.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (cnt < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                cnt++;
                                continue;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb(DB)) => Ex : " + exOLEOuter.Message, 0, 2);
                            }
                        }
                        else
                        {
                            clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) => Ex : " + exOLEOuter.Message, 0, 2);
                        }

                        clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) => Query : " + Query, 0, 2);
                        clsLog.WriteLog("Excp(Exec_Crudoperation_Tempdb()) => sBatchConnStringMDB : " + sActiveTempDBConnString, 0, 2);
                    }
                    break;
                }
            }
            return recordCount;
        }

        /// <summary>
        /// Copies row number count of objDT into SPLIT_DATA in the main database, taking CatID from
        /// xzip.catid rather than from the row. Every value is passed as a string through
        /// Convert.ToString, so DBNull cells become empty strings. An out-of-range count or a
        /// missing column throws inside the try blocks and is logged, and retval keeps its value.
        /// </summary>
        private bool InsertPrimarySplitforTransBatch(DataTable objDT, int count)
        {

            bool retval = false;

            if (intDBType == 0)
            {
                try
                {
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }
                }
                catch (Exception exOLECon)
                {
                    clsLog.WriteLog("Excp(InsertPrimarySplitforTransBatch()) Initiate_MainDB_Connection Ex: " + exOLECon.Message.ToString(), 0, 2);
                }
                var cnt = 0;
                while (true)
                {

                    // The finally below closes and disposes oleDB_Main after each attempt. A retry
                    // therefore reaches this check with a closed connection and reopens it before
                    // building the next command.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }
                    try
                    {

                        var strSql = string.Empty;
                        var objDBCommand = new System.Data.OleDb.OleDbCommand();

                        // OLE DB binds ? markers by position and ignores parameter names, so the
                        // AddWithValue calls must stay in the same order as the column list.
                        strSql = "INSERT INTO [SPLIT_DATA] (CatID,SplitName,StoreName,SplitSize,SplitType,CreatedDate,GoogleDriveFileID,OneDriveFileID) VALUES (?,?,?,?,?,?,?,?)";
                        objDBCommand.Parameters.AddWithValue("@CatID", Convert.ToString((object)xzip.catid));
                        objDBCommand.Parameters.AddWithValue("@SplitName", Convert.ToString(objDT.Rows[count]["SplitName"]));
                        objDBCommand.Parameters.AddWithValue("@StoreName", Convert.ToString(objDT.Rows[count]["StoreName"]));
                        objDBCommand.Parameters.AddWithValue("@SplitSize", Convert.ToString(objDT.Rows[count]["SplitSize"]));
                        objDBCommand.Parameters.AddWithValue("@SplitType", Convert.ToString(objDT.Rows[count]["SplitType"]));
                        objDBCommand.Parameters.AddWithValue("@CreatedDate", Convert.ToString(objDT.Rows[count]["CreatedDate"]));
                        objDBCommand.Parameters.AddWithValue("@GoogleDriveFileID", Convert.ToString(objDT.Rows[count]["GoogleDriveFileID"]));
                        objDBCommand.Parameters.AddWithValue("@OneDriveFileID", Convert.ToString(objDT.Rows[count]["OneDriveFileID"]));

                        objDBCommand.Connection = oleDB_Main;
                        objDBCommand.CommandText = strSql;
                        // A CommandTimeout of 0 means the insert waits without a time limit.
                        objDBCommand.CommandTimeout = 0;
                        try
                        {
                            // This uses the same lockthis lock as Exec_Crudoperation_Tempdb, so
                            // these inserts never run at the same time as those temp database
                            // writes.
                            lock (lockthis)
                            {
                                if (objDBCommand.ExecuteNonQuery() > 0)
                                {
                                    retval = true;
                                }
                                else
                                {
                                    retval = false;
                                }
                                objDBCommand.Dispose();
                            }
                        }
                        catch (Exception exOLECMD)
                        {
                            // Lock errors sleep MDB_DELAY and retry up to MDB_RETRY_COUNT times.
                            // The continue runs the finally first, so the connection is closed and
                            // the loop top reopens it. Other errors are logged and the loop ends
                            // with retval false.
                            if (exOLECMD.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (cnt < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    cnt++;
                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(InsertPrimarySplitforTransBatch(DB)) ExecuteNonQuery Ex: " + exOLECMD.Message.ToString(), 0, 2);
                                }
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(InsertPrimarySplitforTransBatch()) ExecuteNonQuery Ex: " + exOLECMD.Message.ToString(), 0, 2);
                            }
                        }
                        finally
                        {
                            oleDB_Main.Close();
                            oleDB_Main.Dispose();
                        }
                    }
                    catch (Exception exOLEConn)
                    {
                        // This catch handles failures before execution, such as a bad row index or
                        // column name. It shares the cnt counter with the inner lock retry.
                        if (exOLEConn.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (cnt < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                cnt++;
                                continue;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(InsertPrimarySplitforTransBatch()) Qry Ex: " + exOLEConn.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            clsLog.WriteLog("Excp(InsertPrimarySplitforTransBatch()) Qry Ex: " + exOLEConn.ToString(), 0, 1);
                        }
                    }
                    break;
                }
            }
            else if (intDBType == 1)
            {
                try
                {
                    var strSql = string.Empty;
                    // SqlClient binds parameters by name, so this statement uses @-named markers
                    // that match the SqlParameter names below.
                    strSql = "INSERT INTO [SPLIT_DATA] (CatID,SplitName,StoreName,SplitSize,SplitType,CreatedDate,GoogleDriveFileID,OneDriveFileID) VALUES (@CatID,@SplitName,@StoreName,@SplitSize,@SplitType,@CreatedDate,@GoogleDriveFileID,@OneDriveFileID)";
                    var sqlParams = new[]
                    {
                        new SqlParameter("@CatID", Convert.ToString((object)xzip.catid)),
                        new SqlParameter("@SplitName", Convert.ToString(objDT.Rows[count]["SplitName"])),
                        new SqlParameter("@StoreName", Convert.ToString(objDT.Rows[count]["StoreName"])),
                        new SqlParameter("@SplitSize", Convert.ToString(objDT.Rows[count]["SplitSize"])),
                        new SqlParameter("@SplitType", Convert.ToString(objDT.Rows[count]["SplitType"])),
                        new SqlParameter("@CreatedDate", Convert.ToString(objDT.Rows[count]["CreatedDate"])),
                        new SqlParameter("@GoogleDriveFileID", Convert.ToString(objDT.Rows[count]["GoogleDriveFileID"])),
                        new SqlParameter("@OneDriveFileID", Convert.ToString(objDT.Rows[count]["OneDriveFileID"]))
                    };
                    // A separate connection is built from _ConnString_MainDB here, so this branch
                    // does not depend on or close the shared oleDB_Main.
                    using (var sCon = new SqlConnection(_ConnString_MainDB))
                    {
                        sCon.Open();
                        try
                        {

                            var objCommand = new SqlCommand(strSql, sCon);
                            objCommand.CommandType = System.Data.CommandType.Text;
                            objCommand.CommandTimeout = 0;
                            objCommand.Parameters.AddRange(sqlParams);
                            lock (lockthis)
                            {
                                if (objCommand.ExecuteNonQuery() > 0)
                                {
                                    retval = true;
                                }
                                else
                                {
                                    retval = true;
                                }
                                objCommand.Dispose();
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            sCon.Close();
                            sCon.Dispose();
                        }
                    }
                }
                catch (Exception exSQLConn)
                {
                    clsLog.WriteLog("Excp(InsertPrimarySplitforTransBatchSQL()) Qry Ex: " + exSQLConn.ToString(), 0, 1);
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns the connection string with any password replaced by asterisks, for use in log
        /// lines. SqlConnectionStringBuilder also rewrites keywords into its own form; for example,
        /// "Server=db;Password=x" comes back as "Data Source=db;Password=*****". Null or empty
        /// input is returned unchanged. A string the builder rejects, such as an OLE DB string with
        /// a Provider keyword, yields an empty string instead of the input.
        /// </summary>
        private static string MaskConnectionPassword(string connString)
        {
            if (string.IsNullOrEmpty(connString))
            {
                return connString;
            }
            try
            {
                var builder = new SqlConnectionStringBuilder(connString);
                // A string with no password is rebuilt as is, so the result may still differ from
                // the input in keyword names and order.
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "*****";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
