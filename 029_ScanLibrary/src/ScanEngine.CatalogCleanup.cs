/*
 * Deletes catalog rows through OLE DB, and in one case through SQL Server, as part of the engine's
 * database housekeeping. Every delete runs inside the shared lockthis monitor, so it is serialized
 * with any other code that locks the same object. The OLE DB paths recognise two error messages: a
 * database placed in a state by another user, and a record that is currently locked. For either
 * one they sleep MDB_DELAY and jump back to DB_Label to build a new connection, with a separate
 * counter for each kind capped at MDB_RETRY_COUNT. Resource-exhaustion and unspecified errors are
 * copied into sPrep_DBError and passed to WriteBackupErrorinSessioninfo; none of the methods
 * rethrows, so failures end as clsLog entries.
 */
using DBModule;
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;


namespace ScanLibrary
{
    public partial class ScanEngine
    {
        #region DB
        /// <summary>
        /// Deletes every Catalog row whose ID appears as a CatID in Catalog_Temp. Returns true once
        /// the using block finishes, including when the delete itself threw and the inner catch
        /// handled it, even after retries ran out. False comes only from exceptions caught by the
        /// outer catch, such as a failed Open or a connection string the OleDbConnection
        /// constructor rejects.
        /// </summary>
        private bool ClearCatalogforPerpBatch_MDB(string sConnString)
        {
            bool result;

            // Both counters sit above DB_Label, so they keep counting across jumps. With
            // MDB_RETRY_COUNT at 3, for example, one call can make up to three in-use retries and
            // three lock retries, each after its own MDB_DELAY sleep.
            int iRetry_CntforDBinUse = 0;
            int iRetry_CntforLockIssues = 0;

        // Jump target for every retry, so each pass builds a fresh connection. Leaving the inner
        // finally and the using block by goto still runs them, so the previous connection is
        // closed and disposed before the next one is created.
        DB_Label:
            try
            {
                using (OleDbConnection DBConn = new OleDbConnection(sConnString))
                {
                    string sSqlQuery = "";

                    // A single statement with a subquery: when Catalog_Temp is empty, nothing is
                    // deleted and the method still returns true.
                    sSqlQuery = "Delete from [Catalog] Where [ID] in (Select [CatID] from [Catalog_Temp])";

                    DBConn.Open();

                // The lock-conflict retry starts over at DB_Label with a new connection object.
                // It is reopened only if it is no longer open.
                Open_Label:
                    if (DBConn.State != ConnectionState.Open)
                    {
                        DBConn.Open();
                    }

                    try
                    {
                        using (OleDbCommand cmd = new OleDbCommand(sSqlQuery, DBConn))
                        {
                            // The lock covers only the execution, not the Open, so a slow connect
                            // does not block other threads. When the statement throws, the lock is
                            // released before the catch sleeps for a retry.
                            lock (lockthis)
                            {
                                cmd.ExecuteNonQuery();
                                cmd.Dispose();
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // Matching is on the lower-cased message text, so an error worded any
                        // other way skips the retry and goes to the generic handling. Once the
                        // in-use retries are used up, the message is logged here and, because it
                        // does not match the lock check below, is logged again by that check's
                        // else branch.
                        if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry_CntforDBinUse < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iRetry_CntforDBinUse = iRetry_CntforDBinUse + 1;
                                goto DB_Label;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(ClearCatalogforPerpBatch_MDB(DB)) - " + exp.Message.ToString(), 0, 1);
                            }
                        }

                        // A lock error takes this branch rather than the else, so this handler
                        // retries it or logs it but never copies it into sPrep_DBError.
                        if (exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry_CntforLockIssues < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iRetry_CntforLockIssues = iRetry_CntforLockIssues + 1;
                                goto DB_Label;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(ClearCatalogforPerpBatch_MDB(DB)) - " + exp.Message.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            // Only these error texts are passed on to the session info.
                            // sPrep_DBError keeps the latest such message and
                            // WriteBackupErrorinSessioninfo receives it; every other error is only
                            // logged.
                            if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                        exp.Message.ToString().ToLower().Contains("unspecified error") ||
                        exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = exp.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("Error in ClearCatalogforPerpBatch_MDB(). Err --- " + exp.Message.ToString(), 0, 1);
                        }
                    }
                    finally
                    {
                        // Runs on normal exit, after a handled error and on every goto retry, so
                        // no retry leaves the previous connection open.
                        DBConn.Close();
                        DBConn.Dispose();
                    }
                }
                // Also reached after any handled inner failure, so true means the delete was
                // attempted without an unhandled exception, not that any rows were removed.
                result = true;
            }
            catch (Exception exp)
            {
                // Handles exceptions raised outside the inner try, mainly from creating or opening
                // the connection. Only the in-use message is retried here. A lock message that
                // reaches this point is not retried; it falls to the else branch, where it is
                // recorded in sPrep_DBError.
                if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetry_CntforDBinUse < MDB_RETRY_COUNT)
                    {
                        Thread.Sleep(MDB_DELAY);
                        iRetry_CntforDBinUse = iRetry_CntforDBinUse + 1;
                        goto DB_Label;
                    }
                    else
                    {
                        clsLog.WriteLog("Excp(ClearCatalogforPerpBatch_MDB(DB)) - " + exp.Message.ToString(), 0, 1);
                    }
                }
                else
                {
                    if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                exp.Message.ToString().ToLower().Contains("unspecified error") ||
                exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = exp.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("Error in ClearCatalogforPerpBatch_MDB(). Err --- " + exp.Message.ToString(), 0, 1);
                }
                // Also the result when the in-use retries are exhausted at this level.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Deletes the Catalog rows for one set, subfolder and store whose ProcessStage is '0' or
        /// '1', leaving rows at later stages in place. It returns nothing: the affected row count
        /// is only logged, and errors only reach clsLog and the session info. It has an extra try
        /// around the connection block compared with ClearCatalogforPerpBatch_MDB.
        /// </summary>
        private void RemoveTransactionCatalogEntry(long lSetID, string sSubFolder, string sStoreName, string sconnString)
        {
            int iRet = 0;
            string sSql = string.Empty;

            // lSetID is a long, so concatenation can only add digits; 42 gives "SetNameID=42".
            // SubFolder and StoreName go through the two ? placeholders, which OLE DB fills by
            // position, so the parameters must be added in the same order as the placeholders
            // appear.
            sSql = "Delete From [Catalog] Where SetNameID=" + lSetID + " And SubFolder=? And (ProcessStage='0' OR ProcessStage='1') And [StoreName]=?";

            // Declared before DB_Label so the counts persist across retry jumps and limit each
            // kind of retry to MDB_RETRY_COUNT per call.
            int iRetry_CntforDBinUse = 0;
            int iRetry_CntforLockIssues = 0;

        DB_Label:

            try
            {
                // This middle try catches exceptions from creating or opening the connection. The
                // outermost catch is reached only when one of the handlers below throws in turn.
                try
                {
                    using (OleDbConnection oConn = new OleDbConnection(sconnString))
                    {
                        oConn.Open();

                    Open_Label:
                        if (oConn.State != ConnectionState.Open)
                        {
                            oConn.Open();
                        }

                        OleDbCommand oCmd = new OleDbCommand(sSql, oConn);
                        // A null subfolder is sent as an empty string, so the statement compares
                        // against '' rather than receiving a null parameter; the store name is
                        // passed as given.
                        oCmd.Parameters.AddWithValue("@SubFolder", sSubFolder ?? string.Empty);
                        oCmd.Parameters.AddWithValue("@StoreName", sStoreName);
                        try
                        {
                            lock (lockthis)
                            {
                                // iRet is the number of rows deleted. Zero only means no row
                                // matched at stage 0 or 1 and is not treated as an error.
                                iRet = oCmd.ExecuteNonQuery();

                                // The row count is logged only when strNpLog is exactly "Prep",
                                // "PrepP" or "True".
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("RemoveTransactionCatalogEntry. Return: " + iRet, 0, 2);
                                }

                                oCmd.Dispose();
                            }
                        }
                        catch (Exception exp)
                        {
                            // Retries on the in-use message from DB_Label. When the retries are
                            // used up, the message is logged here and then, failing the lock check
                            // below, logged a second time with the (1) tag.
                            if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (iRetry_CntforDBinUse < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iRetry_CntforDBinUse = iRetry_CntforDBinUse + 1;
                                    goto DB_Label;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(RemoveTransactionCatalogEntry(DB)) - " + exp.Message.ToString(), 0, 1);
                                }
                            }

                            // A record lock is a shorter conflict, so the method retries at
                            // DB_Label with a new connection. Because the finally runs on the way
                            // out, the old connection has been closed by the time it gets there.
                            if (exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (iRetry_CntforLockIssues < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iRetry_CntforLockIssues = iRetry_CntforLockIssues + 1;
                                    goto DB_Label;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(RemoveTransactionCatalogEntry(DB)) - " + exp.Message.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                // The (1) tag tells log entries from this statement-level handler
                                // apart from the connection-level handlers, which both use (2).
                                if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                exp.Message.ToString().ToLower().Contains("unspecified error") ||
                                exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sPrep_DBError = exp.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }
                                clsLog.WriteLog("Excp(RemoveTransactionCatalogEntry(1)) Ex: " + exp.Message.ToString(), 0, 1);
                            }
                        }
                        finally
                        {
                            oConn.Close();
                            oConn.Dispose();
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Exceptions from constructing or opening the connection land here. In-use
                    // errors retry from DB_Label; all others, lock errors included, are logged
                    // once at this level without a retry.
                    if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        if (iRetry_CntforDBinUse < MDB_RETRY_COUNT)
                        {
                            System.Threading.Thread.Sleep(MDB_DELAY);
                            iRetry_CntforDBinUse = iRetry_CntforDBinUse + 1;
                            goto DB_Label;
                        }
                        else
                        {
                            clsLog.WriteLog("Excp(RemoveTransactionCatalogEntry(DB)) - " + exp.Message.ToString(), 0, 1);
                        }
                    }
                    else
                    {
                        if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                    exp.Message.ToString().ToLower().Contains("unspecified error") ||
                    exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = exp.Message.ToString();
                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                        clsLog.WriteLog("Excp(RemoveTransactionCatalogEntry(2)) Ex: " + exp.Message.ToString(), 0, 1);
                    }
                }
            }
            catch (Exception exp)
            {
                // Last-resort handler for exceptions thrown by the middle handler itself. It
                // applies the same in-use retry and the same (2) log tag, so its entries look like
                // the middle handler's.
                if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetry_CntforDBinUse < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iRetry_CntforDBinUse = iRetry_CntforDBinUse + 1;
                        goto DB_Label;
                    }
                    else
                    {
                        clsLog.WriteLog("Excp(RemoveTransactionCatalogEntry(DB)) - " + exp.Message.ToString(), 0, 1);
                    }
                }
                else
                {
                    if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                exp.Message.ToString().ToLower().Contains("unspecified error") ||
                exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sPrep_DBError = exp.Message.ToString();
                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("Excp(RemoveTransactionCatalogEntry(2)) Ex: " + exp.Message.ToString(), 0, 1);
                }
            }
        }

        /// <summary>
        /// Deletes one file's pending entry for a set and subfolder. The target depends on two
        /// flags checked in order: the SQL Server temp table when IsSQLTempDatabase is set,
        /// otherwise Catalog when IsOneLocation is set, otherwise Catalog_Temp. Only the OLE DB
        /// targets get the retry loop.
        /// </summary>
        private void RemoveCatalogTempEntry(long lSetID, string sSubFolder, string sFileName, string sconnString)
        {
            string sSql = string.Empty;

            if (IsSQLTempDatabase)
            {
                // The SQL Server statement uses named @ parameters and filters on IsScan = 1
                // instead of ProcessStage. The table name is taken from SqlTempTableName and
                // placed inside the brackets.
                sSql = "Delete From [" + SqlTempTableName + "] Where [SetNameID] = " + lSetID + " And [SubFolder] = @SubFolder And [IsScan] = 1 And [Filename] = @Filename";
            }
            else if (IsOneLocation)
            {
                // Both OLE DB statements use positional ? placeholders, subfolder first and
                // filename second, matching the AddWithValue order below. The stage filter keeps
                // rows past stage 1.
                sSql = "Delete From [Catalog] Where SetNameID=" + lSetID + " And SubFolder=? And (ProcessStage='0' OR ProcessStage='1') And Filename=?";
            }
            else
            {
                sSql = "Delete From [Catalog_Temp] Where SetNameID=" + lSetID + " And SubFolder=? And (ProcessStage='0' OR ProcessStage='1') And Filename=?";
            }
            try
            {
                // Declared above the if, while DB_Label sits inside the else, so the counts
                // survive every jump. The SQL Server branch never uses them.
                int iRetry_CntforDBinUse1 = 0;
                int iRetry_CntforLockIssues1 = 0;

                if (IsSQLTempDatabase)
                {
                    // Connects with sActiveSQLTempDBConnString. The sconnString argument is used
                    // only on the OLE DB paths.
                    using (SqlConnection oConn = new SqlConnection(sActiveSQLTempDBConnString))
                    {
                        SqlCommand oCmd = new SqlCommand(sSql, oConn);
                        oCmd.Parameters.AddWithValue("@SubFolder", sSubFolder ?? string.Empty);
                        oCmd.Parameters.AddWithValue("@Filename", sFileName);

                        // Open sits outside the inner try, so a failure to connect skips that
                        // finally and is caught by the outermost handler tagged (4); the using
                        // still disposes the connection.
                        oConn.Open();

                        try
                        {
                            lock (lockthis)
                            {
                                oCmd.ExecuteNonQuery();
                                oCmd.Dispose();
                            }
                        }
                        catch (Exception exp)
                        {
                            // The SQL Server path has no retry. Any failure of the delete is
                            // logged once with the (1) tag, and only the listed messages are also
                            // recorded in sPrep_DBError.
                            if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                exp.Message.ToString().ToLower().Contains("unspecified error") ||
                                exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = exp.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("Excp(RemoveCatalogTempEntry(1)) Ex: " + exp.Message.ToString(), 0, 1);
                        }
                        finally
                        {
                            oConn.Close();
                            oConn.Dispose();
                        }
                    }
                }
                else
                {
                // Retry target for the OLE DB path only. Each jump builds a new connection, and
                // the finally below has already closed the old one on the way out.
                DB_Label:
                    try
                    {
                        using (OleDbConnection oConn = new OleDbConnection(sconnString))
                        {
                            oConn.Open();

                        Open_Label:
                            if (oConn.State != ConnectionState.Open)
                            {
                                oConn.Open();
                            }

                            // The parameters must stay in this order, subfolder then filename, to
                            // match the placeholders in either OLE DB statement, because names are
                            // ignored when binding.
                            OleDbCommand oCmd = new OleDbCommand(sSql, oConn);
                            oCmd.Parameters.AddWithValue("@SubFolder", sSubFolder ?? string.Empty);
                            oCmd.Parameters.AddWithValue("@Filename", sFileName);

                            try
                            {
                                lock (lockthis)
                                {
                                    oCmd.ExecuteNonQuery();
                                    oCmd.Dispose();
                                }
                            }
                            catch (Exception exp)
                            {
                                // Retries on the in-use message. Once the retries are used up, the
                                // message is logged here and then logged again by the else branch
                                // below with the (2) tag, because it does not match the lock
                                // check.
                                if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iRetry_CntforDBinUse1 < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iRetry_CntforDBinUse1 = iRetry_CntforDBinUse1 + 1;
                                        goto DB_Label;
                                    }
                                    else
                                    {
                                        clsLog.WriteLog("Excp(RemoveCatalogTempEntry(DB)) - " + exp.Message.ToString(), 0, 1);
                                    }
                                }

                                // This retries from DB_Label on a new connection after MDB_DELAY.
                                // The finally has already closed the old connection on the way
                                // out of the try.
                                if (exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iRetry_CntforLockIssues1 < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iRetry_CntforLockIssues1 = iRetry_CntforLockIssues1 + 1;
                                        goto DB_Label;
                                    }
                                    else
                                    {
                                        clsLog.WriteLog("Excp(RemoveCatalogTempEntry(DB)) - " + exp.Message.ToString(), 0, 1);
                                    }
                                }
                                else
                                {
                                    // Reached for every message other than a lock error. Only the
                                    // listed resource or unspecified texts go to the session info;
                                    // the rest are just logged.
                                    if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                exp.Message.ToString().ToLower().Contains("unspecified error") ||
                                exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sPrep_DBError = exp.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    clsLog.WriteLog("Excp(RemoveCatalogTempEntry(2)) Ex: " + exp.Message.ToString(), 0, 1);
                                }
                            }
                            finally
                            {
                                oConn.Close();
                                oConn.Dispose();
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // Catches failures to create or open the OLE DB connection. In-use errors
                        // retry from DB_Label; other errors are logged with the (3) tag and are
                        // not retried.
                        if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry_CntforDBinUse1 < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry_CntforDBinUse1 = iRetry_CntforDBinUse1 + 1;
                                goto DB_Label;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(RemoveCatalogTempEntry(DB)) - " + exp.Message.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                        exp.Message.ToString().ToLower().Contains("unspecified error") ||
                        exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = exp.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("Excp(RemoveCatalogTempEntry(3)) Ex: " + exp.Message.ToString(), 0, 1);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Outermost handler. It is reached when the SQL Server connection fails to open
                // and when an inner handler throws. It never retries, so it only logs with the (4)
                // tag and records the listed messages.
                if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                exp.Message.ToString().ToLower().Contains("unspecified error") ||
                exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = exp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("Excp(RemoveCatalogTempEntry(4)) Ex: " + exp.Message.ToString(), 0, 1);
            }
        }
        #endregion

    }
}
