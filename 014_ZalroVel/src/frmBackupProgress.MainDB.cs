/*
 * Runs queries against the main database for the backup form and turns the RSplit rows of one
 * catalog entry into RSplit_Data items. DBConn.DB_Type chooses between OleDb and SqlClient.
 * get_Data_MainDB fills a DataSet and returns its first table, and set_Data_MainDB runs a
 * non-query and returns its ExecuteNonQuery count. get_RS_SplitData builds its list from
 * get_Data_MainDB. Database errors are not rethrown: some are retried after a pause by jumping
 * back to a label, and some known messages are passed to WriteBackupErrorinSessioninfo, while the
 * rest are logged, leaving a null table or a zero count.
 */
using System;
using System.Data.OleDb;
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        #region "Declarations..."


        /// <summary>
        /// Upper bound on retries for each error kind within one call. A counter is compared with
        /// this before it is raised, so 3 allows counters 0, 1 and 2 to retry: three repeats after
        /// the first try, four attempts in all for that kind. The field is static and writable, so
        /// a change affects every instance.
        /// </summary>
        public static int MDB_RETRY_COUNT = 3;
        /// <summary>
        /// Pause in milliseconds passed to Thread.Sleep before each retry. It blocks the calling
        /// thread, so with the defaults one error kind can add up to three seconds of waiting to a
        /// call.
        /// </summary>
        public static int MDB_DELAY = 1000;

        #endregion
        /// <summary>
        /// Returns the first table the query filled, or null when no table was filled, when DB_Type
        /// is neither 0 nor 1, or when reading the result failed. Callers must check for null
        /// rather than catch. srcTableName only names the table inside the DataSet and does not
        /// change which table is returned.
        /// </summary>
        public DataTable get_Data_MainDB(string sQuery, string srcTableName)
        {
            System.Data.DataSet dsTemp = new System.Data.DataSet();
            System.Data.DataTable dtTemp = null;
            // MDB_ReturnCode1 counts restarts after the database-state message and is shared by
            // every catch block below. MDB_ReturnCode2 counts repeats of the command on the
            // already open connection after a lock message.
            int MDB_ReturnCode1 = 0;
            int MDB_ReturnCode2 = 0;
        // Jumping back here opens a new connection, but dsTemp is declared above the label, so the
        // next attempt fills the same DataSet object.
        L0:
            try
            {
                // Logged at LOG3 to the session log on every attempt, so a retried query appears
                // once per try.
                log.WriteLog("Query  " + sQuery, LOG3, SESSION_LOG, "S");

                if (DBConn.DB_Type == 0)
                {
                    OleDbConnection cn = new OleDbConnection();
                    cn.ConnectionString = DBConn.ConnectionString;
                    cn.Open();
                    // Lock retries come back here, keeping the open connection and building a
                    // fresh command for the same query text.
                    L01:
                    OleDbCommand cmd = new OleDbCommand(sQuery, cn);
                    // Zero means no time limit, so a long-running query is never cut off by a
                    // command timeout.
                    cmd.CommandTimeout = 0;
                    try
                    {
                        OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                        da.Fill(dsTemp, srcTableName);
                    }
                    catch (Exception exd)
                    {

                        // Errors are recognised by searching the lowercased message text, so only
                        // these exact phrases lead to a retry.
                        if (exd.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (MDB_ReturnCode1 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                MDB_ReturnCode1 = MDB_ReturnCode1 + 1;
                                // Restarts the whole attempt from L0, where a new connection is
                                // opened.
                                goto L0;
                            }
                            else
                            {
                                // After the limit, the full exception including its stack trace
                                // goes to the backup log, and the checks below still run for the
                                // same error.
                                log.WriteLog("Excp(get_Data_MainDB) - " + exd.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        // Checked independently of the state message. With the defaults, a lock
                        // error is repeated three times, one second apart, and only the fourth
                        // failure falls through to be reported.
                        if (exd.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (MDB_ReturnCode2 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                MDB_ReturnCode2 = MDB_ReturnCode2 + 1;
                                goto L01;
                            }
                            else
                            {
                                log.WriteLog("Excp(get_Data_MainDB) - " + exd.ToString(), LOG0, BACKUP_LOG, "S");
                            }

                        }

                        // Reached after a retry limit is spent or for any other error. The three
                        // listed messages are stored in sScan_DBError and reported through
                        // WriteBackupErrorinSessioninfo without the query. Anything else logs the
                        // query to the backup log and the message to the session log. An exhausted
                        // lock error lands in the first branch too, because its message is in the
                        // list.
                        if( exd.Message.ToString().ToLower().Contains( "system resource exceeded" ) || exd.Message.ToString().ToLower().Contains( "unspecified error" ) || exd.Message.ToString().ToLower().Contains( "could not update; currently locked" ) )
                        {
                            sScan_DBError = exd.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        else
                        {
                            log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                            log.WriteLog("Excp(get_Data_MainDB) - " + exd.Message.ToString(), LOG0, SESSION_LOG, "S");
                        }
                    }
                   
                    cmd.Dispose();
                    cn.Close();
                    cn.Dispose();
                }
                else if (DBConn.DB_Type == 1)
                {
                    // The SQL Server branch has no retry inside its fill handler. Its fill errors
                    // are only classified and logged, and a state message is retried only when it
                    // is raised outside the fill and reaches the outer catch.
                    SqlConnection cn = new SqlConnection();
                    cn.ConnectionString = DBConn.ConnectionString;
                    cn.Open();
                    SqlCommand cmd = new SqlCommand(sQuery, cn);
                    cmd.CommandTimeout = 0;
                    try
                    {
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(dsTemp, srcTableName);
                    }
                    catch (Exception exd)
                    {
                        if (exd.Message.ToString().ToLower().Contains("system resource exceeded") || exd.Message.ToString().ToLower().Contains("unspecified error") || exd.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = exd.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        else
                        {
                            log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                            log.WriteLog("Excp(get_Data_MainDB) - " + exd.Message.ToString(), LOG0, SESSION_LOG, "S");
                        }
                    }
                  
                    cmd.Dispose();
                    cn.Close();
                    cn.Dispose();
                }
            }
            catch (Exception exdMain)
            {
                // Catches failures outside the inner fill handler, such as opening the connection.
                // It shares MDB_ReturnCode1 with the inner handler, so state-message retries
                // across both handlers add up to at most MDB_RETRY_COUNT.
                if (exdMain.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (MDB_ReturnCode1 < MDB_RETRY_COUNT)
                    {
                        Thread.Sleep(MDB_DELAY);
                        MDB_ReturnCode1 = MDB_ReturnCode1 + 1;
                        goto L0;
                    }
                    else
                    {
                        log.WriteLog("Excp(get_Data_MainDB) - " + exdMain.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }

                if (exdMain.Message.ToString().ToLower().Contains("system resource exceeded") || exdMain.Message.ToString().ToLower().Contains("unspecified error") || exdMain.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = exdMain.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                else
                {
                    log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("Excp(get_Data_MainDB) - " + exdMain.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
            }
            try
            {
                // Only the first table is returned, even when a batch query fills several result
                // sets into the DataSet.
                if (dsTemp != null && dsTemp.Tables != null && dsTemp.Tables.Count > 0)
                {
                    dtTemp = dsTemp.Tables[0];
                }
            }
            catch (Exception exdMain)
            {
                // Same handling as the outer catch. A retry from here starts with MDB_ReturnCode1
                // where earlier attempts left it and fills the same DataSet again.
                if (exdMain.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (MDB_ReturnCode1 < MDB_RETRY_COUNT)
                    {
                        Thread.Sleep(MDB_DELAY);
                        MDB_ReturnCode1 = MDB_ReturnCode1 + 1;
                        goto L0;
                    }
                    else
                    {
                        log.WriteLog("Excp(get_Data_MainDB) - " + exdMain.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }

                if (exdMain.Message.ToString().ToLower().Contains("system resource exceeded") || exdMain.Message.ToString().ToLower().Contains("unspecified error") || exdMain.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = exdMain.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                else
                {
                    log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("Excp(get_Data_MainDB) - " + exdMain.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
                // Discards any table reference taken before the failure, so the caller gets null.
                dtTemp = null;
            }
            try
            {
                // dtTemp was already read before this step. A failure here is handled like the
                // others but does not clear dtTemp, so the table is still returned.
                dsTemp.Dispose();
            }
            catch (Exception exdMain)
            {
                if (exdMain.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (MDB_ReturnCode1 < MDB_RETRY_COUNT)
                    {
                        Thread.Sleep(MDB_DELAY);
                        MDB_ReturnCode1 = MDB_ReturnCode1 + 1;
                        goto L0;
                    }
                    else
                    {
                        log.WriteLog("Excp(get_Data_MainDB) - " + exdMain.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }

                if (exdMain.Message.ToString().ToLower().Contains("system resource exceeded") || exdMain.Message.ToString().ToLower().Contains("unspecified error") || exdMain.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = exdMain.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                else
                {
                    log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("Excp(get_Data_MainDB) - " + exdMain.Message.ToString(), LOG0, SESSION_LOG, "S");
                }
            }
            return dtTemp;
        }

        /// <summary>
        /// Returns the count from ExecuteNonQuery, or 0 when every attempt failed, so a zero can
        /// mean either failure or no affected rows. With SqlClient, statements other than INSERT,
        /// UPDATE and DELETE give -1. Any DB_Type other than 0 takes the SqlClient branch here,
        /// unlike get_Data_MainDB, which needs exactly 1.
        /// </summary>
        public int set_Data_MainDB(string sQuery)
        {
            int intReturnValue = 0;
            int MDB_ReturnCode1 = 0;
            // Counts retries after a lock message. Unlike the lock retry in get_Data_MainDB, these
            // restart from L0 with a new connection.
            int MDB_ReturnCode3 = 0;
        L0:
            try
            {
                log.WriteLog("Query - " + sQuery, LOG3, SESSION_LOG, "S");
                if (DBConn.DB_Type == 0)
                {
                    OleDbConnection cn = new OleDbConnection();
                    cn.ConnectionString = DBConn.ConnectionString;
                    cn.Open();
                    OleDbCommand cmd = new OleDbCommand();
                    cmd = new OleDbCommand(sQuery, cn);
                    cmd.CommandTimeout = 0;
                    try
                    {
                        intReturnValue = cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (MDB_ReturnCode1 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                MDB_ReturnCode1 = MDB_ReturnCode1 + 1;
                                // Leaving the catch with goto runs the finally block first, so
                                // this command and connection are closed before L0 opens new ones.
                                goto L0;
                            }
                            else
                            {
                                log.WriteLog("Excp(set_Data_MainDB) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (MDB_ReturnCode3 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                MDB_ReturnCode3 = MDB_ReturnCode3 + 1;
                                goto L0;
                            }
                            else
                            {
                                log.WriteLog("Excp(set_Data_MainDB) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        // With the defaults, a lock error that persists past three retries is
                        // first logged in full above, then reported here as well.
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        else
                        {
                            log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                            // Unlike get_Data_MainDB, both the query and the message go to the
                            // backup log.
                            log.WriteLog("Excp(set_Data_MainDB) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                    }
                    finally
                    {
                        cmd.Dispose();
                        cn.Close();
                        cn.Dispose();
                    }
                }
                else
                {
                    SqlConnection cn = new SqlConnection();
                    cn.ConnectionString = DBConn.ConnectionString;
                    cn.Open();
                    SqlCommand cmd = new SqlCommand();
                    cmd = new SqlCommand(sQuery, cn);
                    cmd.CommandTimeout = 0;

                    try
                    {
                        intReturnValue = cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // This handler only classifies the error. The state and lock messages are
                        // not retried inside it.
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        else
                        {
                            log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                            log.WriteLog("Excp(set_Data_MainDB) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                    }
                    finally
                    {
                        cmd.Dispose();
                        cn.Close();
                        cn.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the execute handler, such as Open. MDB_ReturnCode1 is
                // shared with the inner OleDb handler, and lock messages raised here are reported
                // but not retried.
                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (MDB_ReturnCode1 < MDB_RETRY_COUNT)
                    {
                        Thread.Sleep(MDB_DELAY);
                        MDB_ReturnCode1 = MDB_ReturnCode1 + 1;
                        goto L0;
                    }
                    else
                    {
                        log.WriteLog("Excp(set_Data_MainDB) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                else
                {
                    log.WriteLog("Query  " + sQuery, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("Excp(set_Data_MainDB) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                }
            }
            // Stays 0 if the final attempt failed, since a failed ExecuteNonQuery never assigns
            // it.
            return intReturnValue;
        }

        #region "RS_LINUXBACKUP..."

        /// <summary>
        /// Fills lstRSplit_Data with the RSplit rows of one catalog entry. The list must already
        /// exist. If it is null, each row's Add throws and is only logged.
        /// </summary>
        private void get_RS_SplitData(long lngBBCatID)
        {
            String sqlQuery = "";

            DataTable dtTemp = new DataTable();

            try
            {
                log.WriteLog("RS: get_RS_SplitData() Start", LOG3, SESSION_LOG, "S");

                // The id is a long, so appending it produces a plain numeric literal that needs no
                // quoting.
                sqlQuery = @"SELECT * FROM [RSplit] WHERE BBCatID = " + lngBBCatID;
                // The table name only labels the DataSet table, and get_Data_MainDB returns the
                // first table whatever its name. A null result is handled the same way as an empty
                // one below.
                dtTemp = get_Data_MainDB(sqlQuery, "BBCatalog");

                // The list is cleared before rows are added, so an empty result or a failed query
                // leaves it empty.
                if (lstRSplit_Data != null)
                {
                    lstRSplit_Data.Clear();
                }
                if (dtTemp != null && dtTemp.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtTemp.Rows)
                    {
                        Int64 lngBBCID = 0;

                        string strSplitName = "";
                        Int64 lngRSplitID = 0;
                        try
                        {
                            // A DBNull column falls back to 0 or an empty string. A value that
                            // Convert.ToInt64 cannot parse throws and skips only this row. For
                            // example, a row with a null RSplitID and a set SplitName is still
                            // added, with RSplitID 0.
                            lngBBCID = !dr.IsNull("BBCatID") ? Convert.ToInt64(dr["BBCatID"].ToString()) : 0;

                            strSplitName = !dr.IsNull("SplitName") ? Convert.ToString(dr["SplitName"].ToString()) : "";
                            lngRSplitID = !dr.IsNull("RSplitID") ? Convert.ToInt64(dr["RSplitID"].ToString()) : 0;

                            lstRSplit_Data.Add(new RSplit_Data { BBCatID = lngBBCID, SplitName = strSplitName, RSplitID = lngRSplitID });
                        }
                        catch (Exception exdbc)
                        {
                            // Per-row failures are logged and the loop continues, so the list can
                            // end up with fewer items than the result had rows.
                            log.WriteLog("RS: Excp(get_RS_SplitData) - " + exdbc.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                    }
                }

                if (lstRSplit_Data != null)
                {
                    // The count is the list size after the loop, so skipped rows are visible as a
                    // difference from the query's row count.
                    log.WriteLog("RS: RSplit Count - " + lstRSplit_Data.Count, LOG3, SESSION_LOG, "S");
                }
                else
                {
                    log.WriteLog("RS: lstRSplit_Data value is null", LOG0, SESSION_LOG, "S");
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the row loop. The list is left as cleared or partly
                // filled at that point.
                log.WriteLog("RS: Excp(get_RS_SplitData) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        #endregion
    }
}
