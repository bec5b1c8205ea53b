/*
 * Looks up rows of the Catalog table for the scan engine: the ID of an entry matched by set, store
 * name and extension, the ID matched by set, file name and extension, and the PatchName of the
 * newest other patched entry for a file. Each lookup branches on intDBType. A value of 0 uses the
 * shared OLE DB connection oleDB_Main and retries on lock errors, and 1 opens a fresh
 * SqlConnection from _ConnString_MainDB and tries once. Most failures are caught and logged
 * through clsLog, and a few recognised message texts are also stored in sPrep_DBError and passed
 * to WriteBackupErrorinSessioninfo, so callers usually get 0 or an empty string instead of an
 * exception. When strNpLog selects DB timing, each call starts and stops the shared swPrepDB
 * stopwatch and logs a duration built by FormattedTimeFromMilliSecond.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Threading;
using System.Diagnostics;
using Delimon.Win32.IO;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Returns the Catalog ID whose SetNameID, Storename and Extension match the arguments. It
        /// returns 0 when no row matches, when the query fails, or when intDBType is neither 0 nor
        /// 1. A missing row shows up as an exception from Rows[0], which is caught and logged like
        /// any other query error, so 0 is the only signal for all of these cases. A null sExtension
        /// is sent as an empty string and so only matches rows whose Extension is empty.
        /// </summary>
        private long GetCatalogID_SPLIT(long intSetNameID, string sStoreName, string sExtension)
        {
            // Starts at 0 and is only overwritten after a row has been read and converted, which
            // makes 0 the fallback result on every failure path.
            long GetCatalogID_SPLITRet = 0;

            // Type 0 is the OLE DB path over the long-lived oleDB_Main connection; the type 1
            // branch further down is the SQL Server path with its own connection per call.
            if (intDBType == 0)
            {
                // Prep, PrepP and True turn on step-by-step debug lines, while DB, DB-PrepComp and
                // DB-Prep turn on timing; since strNpLog is compared for equality, one value
                // enables only one of the two groups.
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                       clsLog.WriteLog("[Debug-Prep] - GetCatalogID_SPLIT() Begin ", 3, 2); 

                }

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetCatalogID_SPLIT() => Begin.", 0, 1);
                    // Stopwatch.Start resumes without resetting, and none of these methods call
                    // Reset, so Elapsed keeps growing across every timed lookup on this instance.
                    swPrepDB.Start();
                }

                string strSql = string.Empty;
                // The command is created once and reused by every retry pass of the loop below,
                // which is why its Parameters collection is cleared before each attempt.
                OleDbCommand oleCmd = new OleDbCommand();

                DataTable data = new DataTable();

                try
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID_SPLIT() - oleDB_Main.State : " + oleDB_Main.State.ToString(), 3, 2);

                    }

                    // Opens the shared connection before the loop; if this fails, the catch below
                    // logs it and the loop still goes on to try the query.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                               clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID_SPLIT() - Invoke-Initiate_MainDB_Connection", 3, 2); 

                        }
                        Initiate_MainDB_Connection();
                    }

                }
                catch (Exception ex)
                {
                    // Only these three message texts are recorded as a session database error; any
                    // other failure is only logged. The test runs on the lower-cased message, so
                    // it ignores case.
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        this.sPrep_DBError = ex.Message.ToString();
                        this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }

                    clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID_SPLIT-Error() - Initiate_MainDB_Connection " + ex.Message.ToString(), 0, 1);
                }

                // Counts retries after lock errors. With MDB_RETRY_COUNT at 3, for example, the
                // query runs at most 4 times, sleeping MDB_DELAY before each repeat.
                int lngReturn = 0;

                // Each pass is one attempt. The break at the end stops the loop after a success or
                // a non-retryable error, and only a lock error with retries left reaches continue.
                while (true)
                {
                    // Checked on every pass because the finally block of the previous attempt
                    // closes and disposes oleDB_Main, so a retry starts with a closed connection.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }
                    try
                    {
                        // The set ID is a long concatenated into the SQL text, while the store
                        // name and extension strings are passed as parameters.
                        strSql = "Select [ID] from [Catalog] Where [SetNameID] = " + intSetNameID + " and [Storename] = ? and [Extension] = ?";

                        oleCmd.Connection = oleDB_Main;
                        oleCmd.CommandText = strSql;
                        oleCmd.CommandTimeout = intCommandTimeOut;
                        // OLE DB binds ? placeholders by position, not by name, so the two
                        // AddWithValue calls must stay in the same order as Storename and
                        // Extension appear in the query.
                        oleCmd.Parameters.Clear();
                        oleCmd.Parameters.AddWithValue("@Storename", sStoreName);
                        oleCmd.Parameters.AddWithValue("@Extension", sExtension ?? string.Empty);

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID_SPLIT() - strSql : " + strSql.ToString(), 3, 2);

                        }

                        try
                        {
                            OleDbDataAdapter adapter = new OleDbDataAdapter(oleCmd);
                            // Fill loads the matching rows into data. If none match, Rows[0] on
                            // the next line throws, and the catch below treats that as a query
                            // error, leaving the result at 0.
                            adapter.Fill(data);
                            // The ID is converted through its string form, so a DBNull or
                            // non-numeric value also throws and is handled like a missing row. If
                            // several rows match, the first one returned is used.
                            GetCatalogID_SPLITRet = System.Convert.ToInt64(data.Rows[0]["ID"].ToString());
                            adapter.Dispose();
                        }
                        catch (Exception ex)
                        {
                            // The lock message is the only condition that is retried. While
                            // retries remain, the thread sleeps MDB_DELAY and moves to the next
                            // pass, and the finally block below still runs before continue takes
                            // effect.
                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (lngReturn < ScanEngine.MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(ScanEngine.MDB_DELAY);
                                    lngReturn = lngReturn + 1;
                                    continue;
                                }
                                else
                                {
                                    // After the last retry, the lock error is only logged, and the
                                    // loop ends at the break with the result still 0.
                                    clsLog.WriteLog("Excp(GetCatalogID_SPLIT(DB)) - " + ex.Message.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    this.sPrep_DBError = ex.Message.ToString();
                                    this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }

                                // The query text is logged with the error; it shows the set ID but
                                // not the bound store name or extension.
                                clsLog.WriteLog("[Debug-Prep] - GetCatalogID_SPLIT() - Select Qry Errror = " + ex.Message.ToString(), 0, 1);
                                clsLog.WriteLog("[Debug-Prep] - GetCatalogID_SPLIT() - Select Qry = " + strSql.ToString(), 0, 1);
                                
                            }

                        }
                        finally
                        {
                            // Runs after every attempt, including the continue of a retry, so the
                            // shared connection is closed and disposed each time and must be
                            // opened again at the top of the loop.
                            oleDB_Main.Close();
                            oleDB_Main.Dispose();

                            try
                            {
                                // Disposal errors are swallowed so that cleanup cannot replace the
                                // query's own outcome.
                                data.Dispose();
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This outer handler covers failures outside Fill, such as setting up the
                        // command or closing the connection in the finally block. It applies the
                        // same lock retry rule and shares the same counter, so retries from both
                        // handlers add up to one limit.
                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (lngReturn < ScanEngine.MDB_RETRY_COUNT) {
                                Thread.Sleep(ScanEngine.MDB_DELAY);
                                lngReturn = lngReturn + 1;
                                continue;
                            } else {
                                clsLog.WriteLog("Excp(GetCatalogID_SPLIT(DB)) - " + ex.Message.ToString(), 0, 1);
                            }
                        }
                        else
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }

                            clsLog.WriteLog("[Debug] GetCatalogID_SPLIT - Qry Error = " + ex.Message.ToString(), 0, 1);
                        }

                    }
                    // Reached after a successful read or once an error has been logged; a lock
                    // retry with attempts left is the only path that skips it.
                    break;
                }

                // Stops the shared stopwatch and logs its running total through
                // FormattedTimeFromMilliSecond, followed by an end marker and a blank separator
                // line.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string strTimeElapsed = this.FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetCatalogID_SPLIT() => swPrepDB : " + strTimeElapsed, 0, 1);
                    clsLog.WriteLog("GetCatalogID_SPLIT() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
            }
            else if (intDBType == 1)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - GetCatalogID_SPLIT() Begin ", 3, 2);
                }

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetCatalogID_SPLIT() => Begin.", 0, 1);
                    swPrepDB.Start();
                }

                string strSql = string.Empty;
                // A new command and connection are built on every call, so no parameters need
                // clearing and no state is shared. This path has no retry loop.
                SqlCommand SqlCmd = new SqlCommand();

                DataTable data = new DataTable();
                // The using block disposes the connection when the method leaves it. Open sits
                // outside the try below, so a failure to connect is not caught in this method and
                // propagates to the caller.
                using (SqlConnection SqlCon = new SqlConnection(this._ConnString_MainDB))
                {
                    SqlCon.Open();

                    try
                    {
                        // On SQL Server, the @Storename and @Extension markers are matched to
                        // parameters by name, unlike the positional ? markers of the OLE DB query.
                        strSql = "Select [ID] from [Catalog] Where [SetNameID] = " + intSetNameID + " and [Storename] = @Storename and [Extension] = @Extension";
                        SqlCmd.Connection = SqlCon;
                        SqlCmd.CommandText = strSql;
                        SqlCmd.CommandTimeout = intCommandTimeOut;
                        SqlCmd.Parameters.AddWithValue("@Storename", sStoreName);
                        SqlCmd.Parameters.AddWithValue("@Extension", sExtension ?? string.Empty);

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID_SPLIT() - strSql : " + strSql.ToString(), 3, 2);

                        }

                        try
                        {
                            SqlDataAdapter adapter = new SqlDataAdapter(SqlCmd);
                            adapter.Fill(data);
                            // As on the OLE DB path, an empty result makes Rows[0] throw, and the
                            // catch below leaves the result at 0.
                            GetCatalogID_SPLITRet = System.Convert.ToInt64(data.Rows[0]["ID"].ToString());
                            adapter.Dispose();
                        }
                        catch (Exception ex)
                        {
                            // Every error here is logged once; only the three recognised messages
                            // are also reported to the session.
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }

                            clsLog.WriteLog("[Debug-Prep] - GetCatalogID_SPLIT() - Select Qry Errror = " + ex.Message.ToString(), 0, 1);
                            clsLog.WriteLog("[Debug-Prep] - GetCatalogID_SPLIT() - Select Qry = " + strSql.ToString(), 0, 1);

                        }
                        finally
                        {
                            // Closes the connection as soon as the read is done; the using block
                            // would otherwise do the same when it exits.
                            SqlCon.Close();
                            SqlCon.Dispose();

                            try
                            {
                                data.Dispose();
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            this.sPrep_DBError = ex.Message.ToString();
                            this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }

                        clsLog.WriteLog("[Debug] GetCatalogID_SPLIT - Qry Error = " + ex.Message.ToString(), 0, 1);

                    }
                }


                // Timing stop and log, as at the end of the OLE DB branch; it runs only when the
                // query path did not throw out of the method.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string strTimeElapsed = this.FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetCatalogID_SPLIT() => swPrepDB : " + strTimeElapsed, 0, 1);
                    clsLog.WriteLog("GetCatalogID_SPLIT() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
            }

            // Reached by both branches and by any other intDBType value, for which no query runs
            // and 0 is returned.
            return GetCatalogID_SPLITRet;
        }



        /// <summary>
        /// Formats a duration as days:hours:minutes:seconds:milliseconds. The argument t is
        /// overwritten: the value shown is the stored ElapsedDays, ElapsedHours, ElapsedMinutes,
        /// ElapsedSeconds and ElapsedMilliSeconds plus swPrepDB.Elapsed. For example, stored fields
        /// of 0, 0, 1, 0 and 0 with the stopwatch at 2.5 seconds give 00:00:01:02:500. D2 pads to
        /// at least two digits but never cuts, so milliseconds can show three.
        /// </summary>
        public string FormattedTimeFromMilliSecond(System.TimeSpan t)
        {
            string AMm = "";
            try
            {
                // The five-part TimeSpan constructor folds overflowing parts upward, so 90 in
                // ElapsedSeconds becomes 1 minute 30 seconds. Only a total outside TimeSpan's
                // range throws, and the catch then returns an empty string.
                t = new TimeSpan(this.ElapsedDays, this.ElapsedHours, this.ElapsedMinutes, this.ElapsedSeconds, this.ElapsedMilliSeconds).Add(this.swPrepDB.Elapsed);
                AMm = String.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}:{4:D2}", t.Days, t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
            }
            catch (Exception ex)
            {
            }
            return AMm;
        }

        //*************************************************************************************
        // To get Catalog record
        //*************************************************************************************
        private long GetCatalogID(long intSetNameID, string sFileName, string sExtension)
        {

            // Works like GetCatalogID_SPLIT but matches on FileName instead of Storename. It
            // returns the ID of the first Catalog row with the given SetNameID, FileName and
            // Extension, or 0 when none matches, the query fails or intDBType is not 0 or 1. Rows
            // are loaded into a DataSet table named Catalog instead of a bare DataTable.
            long GetCatalogIDRet = 0;

            if (intDBType == 0)
            {

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - GetCatalogID() Begin ", 3, 2);

                }


                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetCatalogID() => Begin.", 0, 1);
                    swPrepDB.Start();
                }

                string strSql = string.Empty;
                OleDbCommand oleCmd = new OleDbCommand();

                // Created once, so every retry pass of the loop below fills the same DataSet.
                DataSet ds = new DataSet();
                try
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID() - oleDB_Main.State : " + oleDB_Main.State.ToString(), 3, 2);

                    }

                    // Opens the shared connection before the first attempt; if that throws, the
                    // catch below logs it and the loop tries again.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID() - Invoke-Initiate_MainDB_Connection", 3, 2);

                        }
                        Initiate_MainDB_Connection();
                    }

                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        this.sPrep_DBError = ex.Message.ToString();
                        this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }

                    clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID-Error() - Initiate_MainDB_Connection " + ex.Message.ToString(), 0, 1);
                }

                // Retry counter for lock errors, checked against MDB_RETRY_COUNT in the inner
                // handler.
                int lngReturn = 0;

                while (true)
                {
                    // Reopens the shared connection after the finally block of a previous pass has
                    // closed it.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }
                    try
                    {

                        // Same shape as the store-name query, keyed on FileName. The set ID is
                        // written into the text, and the file name and extension are bound by
                        // position in that order.
                        strSql = "Select [ID], [PatchName] from [Catalog] Where [SetNameID] = " + intSetNameID + " and [FileName] = ? and [Extension] = ?";

                        oleCmd.Connection = oleDB_Main;
                        oleCmd.CommandText = strSql;
                        oleCmd.CommandTimeout = intCommandTimeOut;
                        // Clearing matters on retries: without it, each pass would add two more
                        // positional parameters to the reused command, and the extra values would
                        // not line up with the two ? markers.
                        oleCmd.Parameters.Clear();
                        oleCmd.Parameters.AddWithValue("@FileName", sFileName);
                        oleCmd.Parameters.AddWithValue("@Extension", sExtension ?? string.Empty);

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID() - strSql : " + strSql.ToString(), 3, 2);

                        }

                        try
                        {
                            OleDbDataAdapter adapter = new OleDbDataAdapter(oleCmd);
                            // Fill adds a table named Catalog, which Tables[0] picks up. An empty
                            // table makes Rows[0] throw into the catch below, so the result stays
                            // 0.
                            adapter.Fill(ds, "Catalog");
                            GetCatalogIDRet = System.Convert.ToInt64(ds.Tables[0].Rows[0]["ID"].ToString());
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                // The ID is logged only in the Prep debug modes, and only after it
                                // has been converted.
                                clsLog.WriteLog("[Debug-Prep] - GetCatalogID() - ID = " + ds.Tables[0].Rows[0]["ID"].ToString(), 3, 2);
                            }
                            adapter.Dispose();


                        }

                        catch (Exception ex)
                        {

                            // Lock errors from Fill or the conversion are retried after MDB_DELAY
                            // until the counter reaches MDB_RETRY_COUNT; the finally block runs
                            // before the next pass.
                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (lngReturn < ScanEngine.MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(ScanEngine.MDB_DELAY);
                                    lngReturn = lngReturn + 1;
                                    continue;
                                }
                                else
                                {
                                    // With retries used up, the lock error is logged and the loop
                                    // ends with the result at 0.
                                    clsLog.WriteLog("Excp(GetCatalogID(DB)) - " + ex.Message.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    this.sPrep_DBError = ex.Message.ToString();
                                    this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }

                                // Non-lock errors, including the exception thrown for an empty
                                // result, are logged here without the query text.
                                clsLog.WriteLog("[Debug-Prep] - GetCatalogID() - Select Qry Errror = " + ex.Message.ToString(), 0, 1);
                            }
                        }

                        finally
                        {
                            // Closes and disposes the shared connection after each attempt, which
                            // is why the top of the loop checks its state again.
                            oleDB_Main.Close();
                            oleDB_Main.Dispose();

                            try
                            {
                                ds.Dispose();
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        // Unlike the inner handler, this one does not retry on a lock message. It
                        // logs once, and the loop ends at the break.
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            this.sPrep_DBError = ex.Message.ToString();
                            this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }

                        clsLog.WriteLog("[Debug] GetCatalogID - Qry Error = " + ex.Message.ToString(), 0, 1);
                    }
                    // Ends the loop after a success or a logged error; only the inner lock retry
                    // returns to the top.
                    break;
                }
                // Stops the shared stopwatch and logs its accumulated time and the end marker.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string strTimeElapsed = this.FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetCatalogID() => swPrepDB : " + strTimeElapsed, 0, 1);
                    clsLog.WriteLog("GetCatalogID() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }

            }
            else if (intDBType == 1)
            {
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - GetCatalogID() Begin ", 3, 2);
                }

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetCatalogID() => Begin.", 0, 1);
                    swPrepDB.Start();
                }
                string strSql = string.Empty;
                SqlCommand SqlCmd = new SqlCommand();

                DataSet ds = new DataSet();
                // Here the whole connection block sits inside the try, so a failure to open the
                // connection is caught and logged instead of reaching the caller.
                try
                {
                    strSql = "Select [ID], [PatchName] from [Catalog] Where [SetNameID] = " + intSetNameID + " and [FileName] = @FileName and [Extension] = @Extension";
                    using (SqlConnection SqlCon = new SqlConnection(this._ConnString_MainDB))
                    {
                        SqlCon.Open();

                        SqlCmd.Connection = SqlCon;
                        SqlCmd.CommandText = strSql;
                        SqlCmd.CommandTimeout = intCommandTimeOut;
                        // Each call builds a new command, so the two named parameters are added
                        // once, with no clearing.
                        SqlCmd.Parameters.AddWithValue("@FileName", sFileName);
                        SqlCmd.Parameters.AddWithValue("@Extension", sExtension ?? string.Empty);

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - GetCatalogID() - strSql : " + strSql.ToString(), 3, 2);
                        }

                        try
                        {
                            SqlDataAdapter adapter = new SqlDataAdapter(SqlCmd);
                            // Same rule as the OLE DB path: no matching row makes Rows[0] throw,
                            // and the catch leaves the result at 0.
                            adapter.Fill(ds, "Catalog");
                            GetCatalogIDRet = System.Convert.ToInt64(ds.Tables[0].Rows[0]["ID"].ToString());
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - GetCatalogID() - ID = " + ds.Tables[0].Rows[0]["ID"].ToString(), 3, 2);
                            }
                            adapter.Dispose();
                        }
                        catch (Exception ex)
                        {
                            // Single attempt: the error is reported to the session only for the
                            // three recognised messages, and is always logged.
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }

                            clsLog.WriteLog("[Debug-Prep] - GetCatalogID() - Select Qry Errror = " + ex.Message.ToString(), 0, 1);
                        }
                        finally
                        {
                            // Closes the per-call connection as soon as the read is done; the
                            // using block disposes it again on exit.
                            SqlCon.Close();
                            SqlCon.Dispose();

                            try
                            {
                                ds.Dispose();
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures from opening the connection or preparing the command, which
                    // the inner handler does not cover.
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        this.sPrep_DBError = ex.Message.ToString();
                        this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }

                    clsLog.WriteLog("[Debug] GetCatalogID - Qry Error = " + ex.Message.ToString(), 0, 1);

                }

                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string strTimeElapsed = this.FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetCatalogID() => swPrepDB : " + strTimeElapsed, 0, 1);
                    clsLog.WriteLog("GetCatalogID() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }

            }
            // Either branch's ID, or 0 if no lookup succeeded or intDBType was not 0 or 1.
            return GetCatalogIDRet;
        }


        //*************************************************************************************
        // To get Catalog record
        //*************************************************************************************
        private string GetPatchName(long intSetNameID, string sFileName, string sExtension, long intCatalogID)
        {
            // Returns the PatchName of the newest other Catalog row for the same set and file name
            // whose Patch column is 2, skipping row intCatalogID. Newest means the highest ID,
            // chosen by TOP 1 with ORDER BY ID DESC. It returns an empty string when no such row
            // exists, on failure, or when intDBType is neither 0 nor 1. Unlike the two ID lookups,
            // it reads through a data reader instead of filling a table.
            string GetPatchNameRet = "";

            if (intDBType == 0)
            {
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetPatchName() => Begin.", 0, 1);
                    swPrepDB.Start();
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {

                    clsLog.WriteLog("[Debug-Prep] - GetPatchName_MDB() Begin ", 0, 2);
                     
                }



                // Declared without a value. The catch around ExecuteReader sets it to null so that
                // the checks below can tell a failed query from a result.
                OleDbDataReader oleReader;
                string strSql = string.Empty;

                OleDbCommand oleCmd = new OleDbCommand();

                try
                {

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep Mod] - GetPatchName() - oleDB_Main.State : " + oleDB_Main.State.ToString(), 3, 2);

                    }

                    if (oleDB_Main.State != ConnectionState.Open)
                    {

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug Prep Mod] - GetPatchName() - Invoke-Initiate_MainDB_Connection", 3, 2);

                        }
                        Initiate_MainDB_Connection();
                    }

                }
                catch (Exception ex)
                {
                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        this.sPrep_DBError = ex.Message.ToString();
                        this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                    }
                    clsLog.WriteLog("[Debug Prep Mod] - GetPatchName-Error() - Initiate_MainDB_Connection " + ex.Message.ToString(), 0, 1);
                }

                // Lock retries are counted across the query, the cleanup and the outer handler,
                // against the single limit MDB_RETRY_COUNT.
                int lngReturn = 0;

                while (true)
                {
                    // After a retry, this reopens the connection closed by the finally block of
                    // the previous pass.
                    if (oleDB_Main.State != ConnectionState.Open)
                    {
                        Initiate_MainDB_Connection();
                    }

                    try
                    {

                        // intSetNameID and intCatalogID are longs written into the SQL text, and
                        // the file name is the only parameter, bound to the single ? marker. For
                        // example, set 7, catalog 120 and file name f select the highest-ID row of
                        // set 7 named f with Patch 2, other than row 120.
                        strSql = "SELECT Top 1 [PatchName] FROM [Catalog] " + "WHERE [Patch] = 2 AND " + "SetNameID = " + intSetNameID + " AND [ID] <> " + intCatalogID + " AND [FileName] = ? ORDER BY [ID] DESC ";

                        oleCmd.Connection = oleDB_Main;
                        oleCmd.CommandText = strSql;
                        oleCmd.CommandTimeout = intCommandTimeOut;
                        oleCmd.Parameters.Clear();
                        oleCmd.Parameters.AddWithValue("@FileName", sFileName);

                        try
                        {
                            // A lock error here is retried after MDB_DELAY; any other failure, or
                            // running out of retries, leaves the reader null so that no value is
                            // read.
                            oleReader = oleCmd.ExecuteReader();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (lngReturn < ScanEngine.MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(ScanEngine.MDB_DELAY);
                                    lngReturn = lngReturn + 1;
                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(GetPatchName(DB)) - " + ex.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    this.sPrep_DBError = ex.Message.ToString();
                                    this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }

                                clsLog.WriteLog("[Debug-Prep] - GetPatchName() - Select Qry Errror = " + ex.ToString(), 0, 1);

                            }
                            // Reached for a non-lock error or after the last lock retry; the query
                            // text is logged for diagnosis.
                            oleReader = null;
                            clsLog.WriteLog("[Debug-Prep] - GetPatchName() - strSql = " + strSql, 0, 2);
                        }
                        if (oleReader != null)
                        {
                            if (oleReader.HasRows == true)
                            {
                                // With TOP 1, at most one row comes back, so the loop assigns the
                                // result once.
                                while (oleReader.Read())
                                {
                                    // A DBNull PatchName makes GetString throw. That lands in the
                                    // outer catch below and ends the lookup with the result still
                                    // empty.
                                    GetPatchNameRet = System.Convert.ToString(oleReader.GetString(oleReader.GetOrdinal("PatchName")) ?? "");
                                }
                            }
                        }
                        // Cleanup has its own handler: a lock message here is retried like a query
                        // failure, and anything else is reported only when it matches the
                        // recognised messages, then falls through to break.
                        try
                        {
                            oleReader.Close();
                            oleReader.Dispose();
                            oleCmd.Dispose();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (lngReturn < ScanEngine.MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(ScanEngine.MDB_DELAY);
                                    lngReturn = lngReturn + 1;
                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(GetPatchName(DB)) - " + ex.ToString(), 0, 1);
                                }
                            }

                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }

                        }

                        // Ends the loop after one pass, whatever the result; only the continue
                        // paths above start another.
                        break;
                    }
                    catch (Exception ex)
                    {
                        // The outer handler retries lock errors on the same counter; when retries
                        // are exhausted, it logs and then goes on to the session check and break.
                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (lngReturn < ScanEngine.MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(ScanEngine.MDB_DELAY);
                                lngReturn = lngReturn + 1;
                                continue;
                            }
                            else
                            {
                                clsLog.WriteLog("Excp(GetPatchName(DB)) - " + ex.ToString(), 0, 1);
                            }
                        }

                        // The lock message also matches this check, so an exhausted lock retry is
                        // reported to the session as well as logged.
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            this.sPrep_DBError = ex.Message.ToString();
                            this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }


                        clsLog.WriteLog("[Debug] GetPatchName - Qry Error = " + ex.ToString(), 0, 1);


                        // Any error that is not retried ends the lookup with whatever result had
                        // been read so far.
                        break;
                    }
                    finally
                    {
                        // Runs after each pass, including break and continue, so the shared
                        // connection is closed before the next retry reopens it at the top of the
                        // loop.
                        oleDB_Main.Close();
                        oleDB_Main.Dispose();
                    }

                }

                // Stops the shared stopwatch and logs the accumulated time for this lookup.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string strTimeElapsed = this.FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetPatchName() => swPrepDB : " + strTimeElapsed, 0, 1);
                    clsLog.WriteLog("GetPatchName() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
            }
            else if (intDBType == 1)
            {
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    clsLog.WriteLog("Calling GetPatchName() => Begin.", 0, 1);
                    swPrepDB.Start();
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {

                    clsLog.WriteLog("[Debug-Prep] - GetPatchName_MDB() Begin ", 0, 2);
                     
                }

                // The reader starts unassigned; the catch around ExecuteReader sets it to null so
                // the read below is skipped after a failed query.
                SqlDataReader sqlReader;
                string strSql = string.Empty;

                SqlCommand SqlCmd = new SqlCommand();
                // A connection per call from _ConnString_MainDB. Open is outside the try, so a
                // connection failure propagates to the caller, and this path makes a single
                // attempt with no retry.
                using (SqlConnection SqlCon = new SqlConnection(this._ConnString_MainDB))
                {
                    SqlCon.Open();

                    try
                    {
                        // Same query as the OLE DB path, with the file name bound by the named
                        // parameter @FileName; the set ID and excluded catalog ID are inlined
                        // longs.
                        strSql = "SELECT Top 1 [PatchName] FROM [Catalog] " + "WHERE [Patch] = 2 AND " + "SetNameID = " + intSetNameID + " AND [ID] <> " + intCatalogID + " AND [FileName] = @FileName ORDER BY [ID] DESC ";

                        SqlCmd.Connection = SqlCon;
                        SqlCmd.CommandText = strSql;
                        SqlCmd.CommandTimeout = intCommandTimeOut;
                        SqlCmd.Parameters.AddWithValue("@FileName", sFileName);

                        try
                        {
                            // A failed query is logged with its text, and the session is told only
                            // for the recognised messages.
                            sqlReader = SqlCmd.ExecuteReader();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }

                            sqlReader = null;
                            clsLog.WriteLog("[Debug-Prep] - GetPatchName() - Select Qry Errror = " + ex.ToString(), 0, 1);
                            clsLog.WriteLog("[Debug-Prep] - GetPatchName() - strSql = " + strSql, 0, 2);
                        }
                        // Reads the single row TOP 1 can return; with no row, the result stays an
                        // empty string.
                        if (sqlReader != null)
                        {
                            if (sqlReader.HasRows == true)
                            {
                                while (sqlReader.Read())
                                {
                                    GetPatchNameRet = System.Convert.ToString(sqlReader.GetString(sqlReader.GetOrdinal("PatchName")) ?? "");
                                }
                            }
                        }
                        // Errors from closing the reader or disposing the command are reported to
                        // the session only if they match the recognised messages, and are
                        // otherwise ignored.
                        try
                        {
                            sqlReader.Close();
                            sqlReader.Dispose();
                            SqlCmd.Dispose();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                this.sPrep_DBError = ex.Message.ToString();
                                this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            this.sPrep_DBError = ex.Message.ToString();
                            this.WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }

                        // Logs the full exception, including its stack trace, rather than just the
                        // message.
                        clsLog.WriteLog("[Debug] GetPatchName - Qry Error = " + ex.ToString(), 0, 1);

                    }
                    finally
                    {
                        // Closes the per-call connection after the attempt, whether it succeeded
                        // or not.
                        SqlCon.Close();
                        SqlCon.Dispose();
                    }
                }


                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swPrepDB.Stop();
                    string strTimeElapsed = this.FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                    clsLog.WriteLog("GetPatchName() => swPrepDB : " + strTimeElapsed, 0, 1);
                    clsLog.WriteLog("GetPatchName() => End.", 0, 1);
                    clsLog.WriteLog(" ", 0, 1);
                }
            }
            // The PatchName found by either branch, or an empty string if none was read.
            return GetPatchNameRet;

        }
    }

}
