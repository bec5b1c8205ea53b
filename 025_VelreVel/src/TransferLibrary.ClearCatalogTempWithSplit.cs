/*
 * Deletes one temporary catalogue row after a server transfer, or marks it as processed, and first
 * removes its Split rows when asked; the work runs over a SqlClient or an OleDb connection, chosen
 * by IsSQLTempDatabase. When bRetryInte is set, the row is deleted and sTransferProgress gets its
 * text from the culture INI file. Otherwise bTransferwithOldClient is set and the row's
 * ProcessStage is updated to '5'. Errors are sorted by their lowercased message text: lock and
 * deadlock messages retry the command after a sleep, and a state message restarts the whole
 * attempt through the outer loop. A few other messages are copied to sTrans_DBError and passed to
 * WriteBackupErrorinSessioninfo.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;


using System.Xml.Serialization;
using Dart.Ftp;
using T = System.Threading.Tasks;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Returns true when the outer try completes, which includes cases where the delete or
        /// update failed inside its own catch and was only logged. Returns false when an exception
        /// reaches the outer catch and no state retry is taken, for example a failing Open. bSplit
        /// and catID matter only when bRetryInte is true, and a catID of zero or less skips the
        /// Split deletion.
        /// </summary>
        private bool ClearCatalogTempforServerTransfer_MDB(string sConnString, int intFileID, bool bRetryInte, bool bSplit = false, long catID = 0)
        {
            // Timing mode starts the shared swTransDB here, before the retry loop. Both exit paths
            // stop it, and a restart through continue does not start it again, so the logged time
            // includes every retry sleep.
            if (strNpLog == "DB" || strNpLog == "DB-Trans")
            {
                WriteLogFile("Calling ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") => Begin.", 0, 0, 0, "");
                swTransDB.Start();
            }
            // Trace mode logs the call here; later trace lines add the query text and the affected
            // row counts.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ").", 0, 1, 0, "");
            }

            // sQuery is declared outside the loop so that the outer catch can log the last query
            // built. If the failure came before any query was assigned, it logs an empty query.
            string sQuery = "", sQuerySplit = "";
            // Both counters sit outside the outer loop, so their limit of MDB_RETRY_COUNT holds
            // for the whole call and not for each pass. In the OleDb branch, iLockRetry is shared
            // by the Split delete and the main query. If the Split delete used two lock retries,
            // the main query has MDB_RETRY_COUNT minus two left.
            int iStateRetry = 0;
            int iLockRetry = 0;

            // The loop repeats only through the continue in the outer catch. Each new pass builds
            // a new connection and runs the Split delete again before the main query.
            while (true)
            {
                try
                {
                    if (IsSQLTempDatabase)
                    {
                        using (SqlConnection con = new SqlConnection(sConnString))
                        {
                            // Delete path: the row is removed, and its Split rows go first when a
                            // split is involved.
                            if (bRetryInte)
                            {
                                if (bSplit)
                                {
                                    if (catID > 0)
                                    {
                                        #region "Edit Split Table"

                                        // catID is a long, so the text added to the query is only
                                        // its digits and sign.
                                        sQuerySplit = "Delete from [Split] Where [CatID] = " + catID;

                                        // The Split delete opens the connection and closes it
                                        // again below, so the main query has to open it a second
                                        // time.
                                        con.Open();
                                        // The SqlClient Split delete has no retry loop. Any error
                                        // is logged, and the method goes on to the main query in
                                        // every case.
                                        try
                                        {
                                            using (SqlCommand cmd = new SqlCommand(sQuerySplit, con))
                                            {
                                                // lock(this) serializes the command and its log line
                                                // with any other code that locks the same
                                                // TransferLibrary instance. The timeout comes from
                                                // intCommandTimeOut.
                                                lock (this)
                                                {
                                                    cmd.CommandTimeout = intCommandTimeOut;
                                                    // iReturn is the affected row count. Zero means
                                                    // catID had no Split rows, and it is not treated as
                                                    // an error.
                                                    int iReturn = cmd.ExecuteNonQuery();

                                                    #region "Replog"
                                                    if (strNpLog == "True" || strNpLog == "Trans")
                                                    {
                                                        WriteLogFile("ClearSplitTempforServerTransfer_MDB(" + intFileID.ToString() + ") --> query Results: iReturn : " + iReturn, 0, 1, 0, "");
                                                    }
                                                    #endregion
                                                }
                                                cmd.Dispose();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // These three messages are stored in sTrans_DBError
                                            // and written to the session info. Any other message
                                            // is only logged.
                                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sTrans_DBError = ex.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sTrans_DBError);
                                            }
                                            WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(ExecuteNonQuery)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                        }

                                        // Close runs in its own try so that a close failure is
                                        // logged and does not keep the main query from running.
                                        try
                                        {
                                            con.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sTrans_DBError = ex.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sTrans_DBError);
                                            }
                                            WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                        }

                                        #endregion
                                    }
                                }


                                // The table name comes from SqlTempTableName, and intFileID is an
                                // int written into the text as a number.
                                sQuery = "Delete from [" + SqlTempTableName + "] Where [ID] = " + intFileID;
                                // A new INIFile is created on every call. If its path is null or
                                // sCulturePath is empty, the English default text is used.
                                ini_Culture = new INIFile(sCulturePath);
                                if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath))
                                    sTransferProgress = "Catalogue update..." + "";
                                else
                                {
                                    // Any culture other than "English US" reads key
                                    // sTransferProgress1 from section frmZalroVel, with the
                                    // English text as the fallback.
                                    if (sCulture != "English US")
                                        sTransferProgress = ini_Culture.IniReadValue("frmZalroVel", "sTransferProgress1", "Catalogue update...");
                                    else
                                        sTransferProgress = "Catalogue update..." + "";
                                }
                            }
                            else
                            {
                                // Old-client path: the shared flag is set and the row stays in the
                                // table, with its ProcessStage set to '5' instead.
                                bTransferwithOldClient = true;
                                sQuery = "Update  [" + SqlTempTableName + "] Set [ProcessStage] = '5' Where [ID] = " + intFileID.ToString();
                            }
                            #region "Replog"
                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") --> query : " + sQuery, 0, 1, 0, "");
                                WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") --> intFileID : " + intFileID.ToString(), 0, 1, 0, "");
                            }
                            #endregion


                            // Open sits outside the inner try, so a failure here goes to the outer
                            // catch. There it is logged and the method returns false, unless the
                            // message is the state message and retries remain.
                            con.Open();

                            // The deadlock counter starts again on each pass of the outer loop.
                            int iDeadlockoccour = 0;
                            while (true)
                            {
                                try
                                {
                                    // A new command is built for each attempt, so a retry runs the
                                    // same text again on the same open connection.
                                    using (SqlCommand cmd = new SqlCommand(sQuery, con))
                                    {
                                        lock (this)
                                        {
                                            cmd.CommandTimeout = intCommandTimeOut;
                                            int iReturn = cmd.ExecuteNonQuery();

                                            #region "Replog"
                                            if (strNpLog == "True" || strNpLog == "Trans")
                                            {
                                                WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> query Results: iReturn : " + iReturn, 0, 1, 0, "");
                                            }
                                            #endregion
                                        }
                                        cmd.Dispose();
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // In this branch the three recorded messages are not retried;
                                    // after recording, control falls through to the logging and
                                    // the break.
                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sTrans_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sTrans_DBError);
                                    }
                                    else if (ex.Message.ToString().ToLower().Contains("was deadlocked on lock resources with another process"))
                                    {
                                        // Trace: the first deadlock sets the counter to 1 and
                                        // waits 5000 ms, and the second sets it to 2 and waits
                                        // again. The third deadlock fails the 2 < 2 test, so it is
                                        // recorded. That makes at most three attempts and 10
                                        // seconds of waiting.
                                        if (iDeadlockoccour < 2)
                                        {
                                            iDeadlockoccour = iDeadlockoccour + 1;
                                            T.Task.Delay(5000).Wait();
                                            continue;
                                        }
                                        else
                                        {
                                            sTrans_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sTrans_DBError);
                                        }
                                    }
                                    // After logging, the break leaves the retry loop, and the
                                    // method still closes the connection and returns true.
                                    WriteLogFile("Query(ClearCatalogTempforServerTransfer_MDB(ExecuteNonQuery)) - " + sQuery, 0, 1, 0, "");
                                    WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB(ExecuteNonQuery)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                    break;
                                }
                            }
                            // Close and Dispose failures are sorted with the same message test and
                            // logged; they do not change the result.
                            try
                            {
                                con.Close();
                                con.Dispose();
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sTrans_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sTrans_DBError);
                                }
                                WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                            }
                        }

                    }
                    else
                    {
                        // OleDb path: it uses the fixed table [Catalog_Temp], binds the row ID as
                        // a parameter and adds lock and state retries.
                        using (OleDbConnection con = new OleDbConnection(sConnString))
                        {
                            if (bRetryInte)
                            {
                                if (bSplit)
                                {
                                    if (catID > 0)
                                    {
                                        #region "Edit Split Table"

                                        // This is the same Split delete as in the SqlClient
                                        // branch, but here it runs inside a retry loop.
                                        sQuerySplit = "Delete from [Split] Where [CatID] = " + catID;
                                        // This Open is not guarded by the loop's try, so its
                                        // exception goes straight to the outer catch, where a
                                        // state message can restart the pass.
                                        con.Open();
                                        while (true)
                                        {
                                            try
                                            {
                                                using (OleDbCommand cmd = new OleDbCommand(sQuerySplit, con))
                                                {
                                                    lock (this)
                                                    {
                                                        cmd.CommandTimeout = intCommandTimeOut;
                                                        int iReturn = cmd.ExecuteNonQuery();

                                                        #region "Replog"
                                                        if (strNpLog == "True" || strNpLog == "Trans")
                                                        {
                                                            WriteLogFile("ClearSplitTempforServerTransfer_MDB(" + intFileID.ToString() + ") --> query Results: iReturn : " + iReturn, 0, 1, 0, "");
                                                        }
                                                        #endregion
                                                    }
                                                    cmd.Dispose();
                                                }
                                                break;
                                            }
                                            catch (Exception ex)
                                            {
                                                // While iStateRetry is below MDB_RETRY_COUNT, the
                                                // rethrow leaves the using block and disposes the
                                                // connection. The outer catch then sleeps MDB_DELAY,
                                                // counts the retry and restarts the whole pass. Once
                                                // the count is used up, the message is logged and
                                                // control drops to the generic log and break.
                                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                {
                                                    if (iStateRetry < MDB_RETRY_COUNT)
                                                    {
                                                        throw;
                                                    }
                                                    else
                                                    {
                                                        WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(DB)).. Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                                    }
                                                }
                                                else if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    // A lock message sleeps MDB_DELAY and runs the same
                                                    // command again on the open connection. The count
                                                    // comes from the per-call budget that the main query
                                                    // shares.
                                                    if (iLockRetry < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iLockRetry++;
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(DB)).. Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                                    }
                                                }
                                                else if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    // The message is recorded for the session info
                                                    // before the generic log line.
                                                    sTrans_DBError = ex.Message.ToString();
                                                    WriteBackupErrorinSessioninfo(sTrans_DBError);
                                                }
                                                // Any error that is not retried ends the loop, and
                                                // the main query still runs afterwards.
                                                WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(ExecuteNonQuery)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                                break;
                                            }
                                        }
                                        // Closing here means the main query below has to open the
                                        // connection again.
                                        try
                                        {
                                            con.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sTrans_DBError = ex.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sTrans_DBError);
                                            }
                                            WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                        }

                                        #endregion
                                    }
                                }
                                // OleDb binds parameters by position, so the single "?" receives
                                // the one value added to the command.
                                sQuery = "Delete from [Catalog_Temp] Where [ID] = ?";

                                // The progress text follows the same culture rules as the
                                // SqlClient branch.
                                ini_Culture = new INIFile(sCulturePath);
                                if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath))
                                    sTransferProgress = "Catalogue update..." + "";
                                else
                                {
                                    if (sCulture != "English US")
                                        sTransferProgress = ini_Culture.IniReadValue("frmZalroVel", "sTransferProgress1", "Catalogue update...");
                                    else
                                        sTransferProgress = "Catalogue update..." + "";
                                }
                            }
                            else
                            {
                                bTransferwithOldClient = true;
                                // In this branch the row is marked in place and not deleted, just
                                // as in the SqlClient branch.
                                sQuery = "Update [Catalog_Temp] Set [ProcessStage] = '5' Where [ID] = ?";
                            }

                            #region "Replog"
                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") --> query : " + sQuery, 0, 1, 0, "");
                                WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") --> intFileID : " + intFileID.ToString(), 0, 1, 0, "");
                            }
                            #endregion

                            // An open failure is passed on to the outer catch, which handles the
                            // state retry, logs the cause and returns false.
                            try
                            {
                                con.Open();
                            }
                            catch { throw; }
                            // Unlike the SqlClient branch, this counter can also be reset by a
                            // lock retry, as shown below.
                            int iDeadlockoccour = 0;
                            while (true)
                            {
                                try
                                {
                                    using (OleDbCommand cmd = new OleDbCommand(sQuery, con))
                                    {
                                        // intFileID is bound as an Int32. The parameter is added
                                        // again on each attempt because each attempt builds a new
                                        // command.
                                        cmd.Parameters.AddWithValue("?", Convert.ToInt32(intFileID));
                                        lock (this)
                                        {
                                            cmd.CommandTimeout = intCommandTimeOut;
                                            // This runs under the same instance lock as the Split
                                            // delete, with the same timeout.
                                            int iReturn = cmd.ExecuteNonQuery();

                                            #region "Replog"
                                            if (strNpLog == "True" || strNpLog == "Trans")
                                            {
                                                WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> query Results: iReturn : " + iReturn, 0, 1, 0, "");
                                            }
                                            #endregion
                                        }
                                        cmd.Dispose();
                                    }
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    // This handles a state message the same way as the Split
                                    // delete: a rethrow while retries remain, and a log entry once
                                    // they are used up.
                                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iStateRetry < MDB_RETRY_COUNT)
                                        {
                                            throw;
                                        }
                                        else
                                        {
                                            WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(DB)).. Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                        }
                                    }
                                    else if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        // A lock retry sets the deadlock counter back to zero. So
                                        // after two deadlocks, a lock error and a retry, two more
                                        // deadlock retries are allowed before the error is
                                        // recorded.
                                        if (iLockRetry < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iLockRetry++;
                                            iDeadlockoccour = 0;
                                            continue;
                                        }
                                        else
                                        {
                                            WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(DB)).. Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                        }
                                    }
                                    else if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        // The message is stored in sTrans_DBError and written to
                                        // the session info.
                                        sTrans_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sTrans_DBError);
                                    }
                                    else if (ex.Message.ToString().ToLower().Contains("was deadlocked on lock resources with another process"))
                                    {
                                        // The deadlock rule matches the SqlClient branch: at most
                                        // two waits of 5000 ms, after which the error is recorded.
                                        if (iDeadlockoccour < 2)
                                        {
                                            iDeadlockoccour = iDeadlockoccour + 1;
                                            T.Task.Delay(5000).Wait();
                                            continue;
                                        }
                                        else
                                        {
                                            sTrans_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sTrans_DBError);
                                        }
                                    }
                                    // Every error that is not retried ends here. The method still
                                    // reaches the success path and returns true.
                                    WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB(ExecuteNonQuery)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                                    break;
                                }
                            }
                            // The connection is closed and disposed here; the using block would
                            // also dispose it, and any failure is only logged.
                            try
                            {
                                con.Close();
                                con.Dispose();
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sTrans_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sTrans_DBError);
                                }
                                WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                            }
                        }
                    }

                    // Success path: the progress text is cleared, and in timing mode the stopwatch
                    // is stopped and the elapsed time is logged through
                    // FormattedTimeFromMilliSecond.
                    sTransferProgress = "";
                    if (strNpLog == "DB" || strNpLog == "DB-Trans")
                    {
                        swTransDB.Stop();

                        string sTransTime = FormattedTimeFromMilliSecond(swTransDB.Elapsed);

                        WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") => swTransDB : " + sTransTime, 0, 0, 0, "");
                        WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") => End.", 0, 0, 0, "");
                        WriteLogFile(" ", 0, 0, 0, "");
                    }
                    // The result is true whenever this point is reached, even if the command's own
                    // catch logged a failure.
                    return true;
                }
                catch (Exception ex)
                {
                    // The outer catch handles exceptions from constructors, Open, the INI reading
                    // and the rethrown state messages.
                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        // With MDB_RETRY_COUNT set to N, up to N restarts are made, each after
                        // MDB_DELAY. When the count is used up, the inner catch stops rethrowing,
                        // so a later state error reaching this catch comes from an Open and ends
                        // in false.
                        if (iStateRetry < MDB_RETRY_COUNT)
                        {
                            Thread.Sleep(MDB_DELAY);
                            iStateRetry++;
                            continue;
                        }
                        else
                        {
                            WriteLogFile("Excp(ClearSplitTempforServerTransfer_MDB(DB)).. Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                        }
                    }
                    else if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        // The three recorded messages are copied to sTrans_DBError and the session
                        // info before the method gives up.
                        sTrans_DBError = ex.Message.ToString();
                        WriteBackupErrorinSessioninfo(sTrans_DBError);
                    }
                    // The error and the last query built are both logged, so a failure can be
                    // traced back to the statement that was being prepared.
                    WriteLogFile("Excp(ClearCatalogTempforServerTransfer_MDB()). Ex -- " + ex.Message.ToString(), 0, 1, 0, "");
                    WriteLogFile("ClearCatalogTempforServerTransfer_MDB() --> query : " + sQuery, 0, 1, 0, "");

                    // This repeats the cleanup of the success path so that the progress text and
                    // the timing log stay the same on failure.
                    sTransferProgress = "";
                    if (strNpLog == "DB" || strNpLog == "DB-Trans")
                    {
                        swTransDB.Stop();

                        string sTransTime = FormattedTimeFromMilliSecond(swTransDB.Elapsed);

                        WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") => swTransDB : " + sTransTime, 0, 0, 0, "");
                        WriteLogFile("ClearCatalogTempforServerTransfer_MDB(" + intFileID.ToString() + ") => End.", 0, 0, 0, "");
                        WriteLogFile(" ", 0, 0, 0, "");
                    }
                    // False means the pass was abandoned before the command loop could finish, and
                    // nothing is retried after this.
                    return false;

                }
            }
        }
    }
}
