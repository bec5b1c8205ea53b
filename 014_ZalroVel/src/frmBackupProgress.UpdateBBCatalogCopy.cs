/*
 * Brings the BBCatalog table up to date during a backup and hands files to the split stage.
 * Update_BBCatalog puts Status 2 on every catalog row of BackupSet_Info.SetNameID.
 * UpdateBBCatalog_Plugins then turns one such row, matched by the file's mapped name, back to
 * Status 0, or inserts a fresh Status 0 row if none was reset. It then appends the row's BBCatID
 * to lstRSplit_Coll and launches CallReverseSplit_Plugins on a background thread while
 * bRS_Start_SplitRoutine is false. With DBConn.DB_Type 0 the statements go through OleDb with
 * sleep-and-retry on two lock messages, and otherwise through SqlClient once;
 * getAvailableDriveLetters returns a free drive letter and ReadGSplitError copies an error file
 * into the session log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Management;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress
    {
        #region "BackupProgress Thread and related functions"

        /// <summary>
        /// Gives every row of the current set Status 2 and reports failures only through the log.
        /// On the OleDb path each pass of the while loop builds and opens its own connection. A
        /// failure whose message holds one of two lock texts waits MDB_DELAY and continues, which
        /// reopens the connection. The two counters are shared by all catch levels, so each kind of
        /// message is retried at most MDB_RETRY_COUNT times per call: if the count were 3, a
        /// lasting lock means 4 attempts and 3 waits.
        /// </summary>
        private void Update_BBCatalog()
        {
            try
            {
                // DB_Type 0 means OleDb with retries; any other value means SqlClient with one
                // attempt.
                if (DBConn.DB_Type == 0)
                {
                    // Kept outside the loop so the counts persist across reconnects; iRetry is for
                    // 'placed in a state by user' and iDBRetry is for 'currently locked'.
                    int iRetry = 0;
                    int iDBRetry = 0;
                    // A pass ends the loop on success or on any failure that is not retried; only
                    // a continue in a catch block begins another pass.
                    while (true)
                    {
                        try
                        {
                            using (var objConn = new OleDbConnection(DBConn.ConnectionString))
                            {
                                // An Open failure bypasses the inner blocks and lands in the
                                // outermost catch, which retries only the 'placed in a state by
                                // user' text.
                                objConn.Open();
                                string query = "";

                                try
                                {
                                    try
                                    {
                                        // The set id is joined into the statement text, and every
                                        // row of that set is changed whatever its present Status.
                                        query = "Update [BBCatalog] Set [Status] = 2 Where [SetNameID] = " + BackupSet_Info.SetNameID + "";

                                        using (var objCmd = new OleDbCommand(query, objConn))
                                        {
                                            try
                                            {
                                                // The number of rows affected is not checked, so a
                                                // set with no catalog rows still ends the loop as a
                                                // success.
                                                objCmd.ExecuteNonQuery();
                                            }
                                            catch (Exception ex)
                                            {
                                                // The message is lower-cased and searched for fixed
                                                // provider texts; an error phrased otherwise is
                                                // logged but never retried.
                                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                {
                                                    // Within the budget the code waits, counts and
                                                    // continues the outer while; leaving the using
                                                    // blocks disposes the command and connection, so the
                                                    // next pass reconnects. Past the budget the full
                                                    // exception goes to BACKUP_LOG and handling falls
                                                    // through to the checks below.
                                                    if (iRetry < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iRetry += 1;
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(Update_BBCatalog) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }

                                                // Locks held elsewhere are counted separately, so
                                                // the two kinds of retry do not eat into each
                                                // other's budget.
                                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    if (iDBRetry < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iDBRetry += 1;
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(Update_BBCatalog) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }

                                                // Reached only by failures that are not retried.
                                                // These three texts are also saved in sScan_DBError
                                                // and sent to WriteBackupErrorinSessioninfo, so the
                                                // session info records them; 'currently locked'
                                                // arrives here only after its retries are used up.
                                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    sScan_DBError = ex.Message.ToString();
                                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                                }

                                                // Any failure that gets this far is written with its
                                                // query to SESSION_LOG, and the break at the end of
                                                // the loop then finishes the method.
                                                log.WriteLog("Excp(Update_BBCatalog()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                                log.WriteLog("Excp(Update_BBCatalog()) - query : " + query.ToString(), LOG0, SESSION_LOG, "S");
                                            }
                                            objCmd.Dispose();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Handles failures in creating the command around the
                                        // execute call, applying the same retry and reporting
                                        // rules and the same shared counters as the catch above.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iRetry < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iRetry += 1;
                                                continue;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Update_BBCatalog) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }

                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iDBRetry < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iDBRetry += 1;
                                                continue;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Update_BBCatalog) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }

                                        // As for execution failures, these three texts are stored
                                        // in sScan_DBError and passed to the session info.
                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sScan_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }

                                        log.WriteLog("Excp(Update_BBCatalog()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                        log.WriteLog("Excp(Update_BBCatalog()) - query : " + query.ToString(), LOG0, SESSION_LOG, "S");
                                    }
                                }
                                finally
                                {
                                    // The finally runs before a continue from any catch takes
                                    // effect, so each retry begins with a newly opened connection.
                                    objConn.Close();
                                    objConn.Dispose();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached when the connection cannot be built or opened; here only
                            // 'placed in a state by user' is retried, while 'currently locked' is
                            // not.
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (iRetry < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    iRetry += 1;
                                    continue;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Update_BBCatalog) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }

                            // 'currently locked' is still passed to the session info at this
                            // level, but it gets no retry.
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sScan_DBError = ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(sScan_DBError);
                            }

                            log.WriteLog("Excp(Update_BBCatalog()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                        }
                        // Reached after success or after a logged failure that was not retried;
                        // retried failures bypass it with continue.
                        break;
                    }
                }
                else
                {
                    // The SqlClient path runs once, with no retry and no sScan_DBError reporting,
                    // and failures are only logged.
                    try
                    {
                        using (var myConn = new SqlConnection(DBConn.ConnectionString))
                        {
                            myConn.Open();
                            string query = "";

                            try
                            {
                                query = "Update [BBCatalog] Set [Status] = 2 Where [SetNameID] = " + BackupSet_Info.SetNameID + "";

                                using (var myCmd = new SqlCommand(query, myConn))
                                {
                                    // Errors from running the statement stop here, so the next
                                    // catch sees only failures in creating the command.
                                    try { myCmd.ExecuteNonQuery(); }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Update_BBCatalog()) => " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                    }
                                    myCmd.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(Update_BBCatalog()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                log.WriteLog("Excp(Update_BBCatalog()) - query : " + query.ToString(), LOG0, SESSION_LOG, "S");
                            }
                            finally
                            {
                                myConn.Close();
                                myConn.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Handles failures while creating or opening the SqlConnection.
                        log.WriteLog("Excp(Update_BBCatalog()) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                    }
                }
            }
            catch (Exception ex)
            { log.WriteLog("Excp(Update_BBCatalog()) - " + ex.Message.ToString()); }
        }

        /// <summary>
        /// Gives back one upper-case drive letter that no present drive occupies, taken from a
        /// fixed preference order: Q to V, K to P, W to Z, A, B, then C to J. For example, with C:,
        /// D: and Q: mounted, c, d and q are removed, r comes first, and "R" is returned. When all
        /// letters are taken the list ends up empty and "Q" is returned anyway, though Q is in use.
        /// </summary>
        public string getAvailableDriveLetters()
        {
            // Returned when the list has no letter left.
            string DriveFree = "Q";
            List<char> alphabetList = new List<char>
            {
                'q', 'r', 's', 't', 'u', 'v', 
                'k', 'l', 'm', 'n', 'o', 'p', 
                'w', 'x', 'y','z', 'a', 'b',
                'c', 'd', 'e', 'f', 'g', 'h', 
                'i', 'j'
            };

            try
            {
                //make all available drive letters in lower case, basic 
                //charaters.. just to compare with the list above.
                DriveInfo[] allDrives = DriveInfo.GetDrives();

                //removing those chars which already present and gives valid drive..
                for (int i = 0; i < allDrives.Length; i++)
                {
                    // A DriveInfo.Name such as "C:\" starts with the letter, so its lowered first
                    // character matches an entry; Remove has no effect once that letter is already
                    // gone.
                    alphabetList.Remove(allDrives[i].Name.ToLower()[0]);
                }
            }
            catch (Exception ex)
            {
                // On an enumeration failure, the letters removed up to that point stay removed and
                // the remaining list is used unchanged.
                log.WriteLog("Excp(getAvailableDriveLetters()) => Ex : " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }

            try
            {
                //return with Upper case..
                if (alphabetList != null)
                {
                    if (alphabetList.Count > 0)
                    {
                        // Entry 0 is the most preferred free letter, since removals leave the
                        // remaining entries in their first order.
                        DriveFree = alphabetList[0].ToString().ToUpper();
                    }
                }
            }
            catch (Exception) { }

            return DriveFree;
        }

        /// <summary>
        /// Writes each line of a text file, in order, as its own entry in SESSION_LOG. A missing
        /// file returns silently, and any read error is logged together with the file name instead
        /// of thrown.
        /// </summary>
        private void ReadGSplitError(string sErrFileName)
        {
            try
            {
                if (!File.Exists(sErrFileName))
                {
                    return;
                }
                string line;

                using (StreamReader sr = new StreamReader(sErrFileName))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        log.WriteLog(line.ToString(), LOG0, SESSION_LOG, "S");
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(ReadGSplitError()) => Ex : " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                log.WriteLog("Excp(ReadGSplitError()) => sErrFileName : " + sErrFileName, LOG0, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Enters one plugin output file in BBCatalog and queues it for the reverse split. The path
        /// is mapped to its catalog name, and a Status 2 row of the current set with that name is
        /// reused by setting Status 0 and FileSize 0; when none is reset, a new Status 0 row is
        /// inserted. On success the row's BBCatID and the original path go into lstRSplit_Coll, and
        /// CallReverseSplit_Plugins is started if the split routine has not been started yet.
        /// Errors are logged, not thrown.
        /// </summary>
        private void UpdateBBCatalog_Plugins(String sFilepath, DateTime dtModifiedDate, String sPluginName, string sHVFolder)
        {
            string squery = "";
            // Becomes true once a row for this file has been reset or inserted, and it controls
            // the queueing at the end.
            bool bIsExists = false;
            // Remains 0 after an insert, which causes a second lookup to fetch the new id.
            long lBBCatalogID = 0;

            try
            {
                log.WriteLog("RS: Calling UpdateBBCatalog_Plugins()...", LOG3, SESSION_LOG, "S");
                if (string.IsNullOrEmpty(dtModifiedDate.ToString()))
                {
                    try
                    {
                        dtModifiedDate = DateTime.UtcNow.ToUniversalTime();
                    }
                    catch { }
                }

                string s_Filename = "";
                s_Filename = sFilepath;
                // Names are matched exactly, including case; any other plugin leaves sFilepath as
                // it is.
                if (sPluginName == "Full Image Backup")
                {
                    // Each call refreshes the shared BMR_Prop.BMR_INIFType from the INI's Ftype.
                    // Without the INI file the earlier value remains; if that value is null,
                    // ToUpper below throws and the outer catch logs it, so the file is not
                    // catalogued.
                    if (File.Exists(BMR_Prop.BMR_INIPath))
                    {
                        INIFile cnfg = new INIFile(BMR_Prop.BMR_INIPath);
                        BMR_Prop.BMR_INIFType = cnfg.IniReadValue("BMR", "Ftype");
                    }
                    else
                    {
                        log.WriteLog("File not exists - " + BMR_Prop.BMR_INIPath, LOG0, BACKUP_LOG, "");
                    }

                    // Upper-casing the INI value first lets 'vhdx' match in any letter case.
                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                    {
                        // Only a trailing, case-sensitive ".vhd" extension is changed, so
                        // "D:\img\disk.vhd" becomes "D:\img\disk.vhdx".
                        s_Filename = sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath;
                    }
                }
                else if (sPluginName == "Hyperv" || sPluginName == "VMBackup")
                {
                    // Every occurrence of sHVFolder is removed, not only a leading one, and then
                    // doubled backslashes are collapsed. For instance, folder "D:\HV" with path
                    // "D:\HV\vm1\disk.vhdx" yields "\vm1\disk.vhdx". A null or empty sHVFolder
                    // makes Replace throw, and the outer catch logs it.
                    s_Filename = s_Filename.Replace(sHVFolder, "").Replace(@"\\", @"\");
                }

                //check the current BBCatalogID entry with status '2'
                squery = "SELECT BBCatID FROM BBCatalog WHERE [Status] = 2 AND SetNameID = " + BackupSet_Info.SetNameID + " AND [Filename] = '" + s_Filename.Replace("'", "''") + "'";
                log.WriteLog("RS: Query  " + squery, LOG3, SESSION_LOG, "S");
                // Single quotes in the name are doubled to fit inside the SQL literal, and a null
                // DataTable from get_Data_MainDB is treated like an empty result.
                DataTable dt = get_Data_MainDB(squery, "BBCatalog");
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        // A DBNull id turns into 0; with more than one match only the first
                        // returned row counts.
                        lBBCatalogID = Convert.ToInt64(dt.Rows[0]["BBCatID"] == DBNull.Value ? 0 : Convert.ToInt64(dt.Rows[0]["BBCatID"]));
                        if (lBBCatalogID > 0)
                        {
                            // The existing row is reused instead of adding a duplicate. Success
                            // needs a positive affected-row count from set_Data_MainDB; otherwise
                            // the insert below still runs.
                            squery = "UPDATE BBCatalog SET [Status] = 0, [FileSize] = 0 WHERE BBCatID = " + lBBCatalogID;
                            log.WriteLog("RS: BBQuery  " + squery, LOG3, SESSION_LOG, "S");
                            if (set_Data_MainDB(squery) > 0)
                            {
                                bIsExists = true;
                                log.WriteLog("RS: BBCatID - " + lBBCatalogID + "; Filename - " + s_Filename + "; Updated Successfully.", LOG0, SESSION_LOG, "S");
                            }
                        }
                        else
                        {
                            // A zero id is only logged, and control falls through to the insert.
                            log.WriteLog("RS: BBCatID - " + lBBCatalogID + "; Filename - " + s_Filename + "; BBCatID is zero.", LOG0, SESSION_LOG, "S");
                        }
                    }
                    else
                    {
                        log.WriteLog("RS: File not exist in BBcatalog, Filename - " + s_Filename, LOG0, SESSION_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("RS: File not exist in BBcatalog, Filename - " + s_Filename, LOG0, SESSION_LOG, "S");
                }

                // Reached when no Status 2 row matched, its id was zero, or resetting it changed
                // nothing.
                if (!bIsExists)
                {
                    // Unlike the lookups, the insert uses parameters; FileSize is not among its
                    // columns.
                    squery = "INSERT INTO [BBCATALOG] ([DateStamp], [FileName], [SetNameID], [Status])  VALUES(@DateStamp, @FileName, @SetNameID, @Status);";
                    log.WriteLog("RS: sBBQuery  " + squery, LOG3, SESSION_LOG, "S");

                    if (DBConn.DB_Type == 0)
                    {
                        // As in Update_BBCatalog, iRetry tracks 'placed in a state by user' and
                        // iDBRetry tracks 'currently locked'; bReconnect asks the outer loop for a
                        // new connection.
                        int iRetry = 0, iDBRetry = 0;
                        bool bReconnect = false;
                        // The outer loop makes one pass per connection and repeats only when
                        // bReconnect is set or when Open fails with the state message.
                        while (true)
                        {
                            bReconnect = false;
                            using (var oConn = new OleDbConnection(DBConn.ConnectionString))
                            {
                                try
                                {
                                    oConn.Open();
                                    // The inner loop makes one pass per command over the same open
                                    // connection; lock retries continue it, and every other path
                                    // leaves it.
                                    while (true)
                                    {
                                        using (var oCmd = new OleDbCommand(squery, oConn))
                                        {
                                            try
                                            {
                                                // OleDb matches parameters by position rather than
                                                // by name, so these calls must follow the order of
                                                // the VALUES list. The date goes in as text in the
                                                // current culture's format, unlike the SqlClient
                                                // branch.
                                                oCmd.Parameters.AddWithValue("@DateStamp", dtModifiedDate.ToString());
                                                oCmd.Parameters.AddWithValue("@FileName", s_Filename);
                                                oCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                                Delimon.Win32.IO.FileInfo info = new Delimon.Win32.IO.FileInfo(s_Filename);
                                                oCmd.Parameters.AddWithValue("@Status", 0);
                                                // A positive row count means success; zero is only
                                                // logged, bIsExists stays false, and nothing is
                                                // queued.
                                                if (oCmd.ExecuteNonQuery() > 0)
                                                {
                                                    bIsExists = true;
                                                    log.WriteLog("RS: BBCatalog table updated.", LOG3, SESSION_LOG, "S");
                                                }
                                                else
                                                {
                                                    log.WriteLog("RS: BBCatalog table not updated.", LOG3, SESSION_LOG, "S");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // The state message calls for a new connection, so
                                                // bReconnect is set and the inner loop is left; the
                                                // finally then closes this connection and the outer
                                                // loop opens another.
                                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                {
                                                    if (iRetry < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iRetry += 1;
                                                        bReconnect = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(UpdateBBCatalog_Plugins) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }

                                                // A lock is retried on the open connection by
                                                // continuing the inner loop, which creates a new
                                                // command and adds the parameters again.
                                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    if (iDBRetry < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iDBRetry += 1;
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(UpdateBBCatalog_Plugins) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }

                                                // Once retries are spent, or for any other message,
                                                // these three texts are stored in sScan_DBError and
                                                // sent to the session info.
                                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    sScan_DBError = ex.Message.ToString();
                                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                                }

                                                // Each failure that is not retried is logged with
                                                // the statement to BACKUP_LOG, and then the inner
                                                // loop breaks.
                                                log.WriteLog("Query - " + squery, LOG0, BACKUP_LOG, "S");
                                                log.WriteLog("RS: Excp(UpdateBBCatalog_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                            oCmd.Dispose();
                                        }
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Reached when Open fails; only the state message is retried,
                                    // by continuing the outer loop once the finally has closed the
                                    // connection.
                                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iRetry < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iRetry += 1;
                                            continue;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(UpdateBBCatalog_Plugins) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }

                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sScan_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }

                                    log.WriteLog("Query - " + squery, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("RS: Excp(UpdateBBCatalog_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                finally
                                {
                                    oConn.Close();
                                    oConn.Dispose();
                                }
                            }
                            // bReconnect is cleared at the start of each pass, so only the
                            // state-message path inside the inner loop repeats the outer loop.
                            if (!bReconnect)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // SqlClient gets a single attempt without retries, and failures are only
                        // logged.
                        using (var sConn = new SqlConnection(DBConn.ConnectionString))
                        {
                            try
                            {
                                sConn.Open();
                                using (var sCmd = new SqlCommand(squery, sConn))
                                {
                                    try
                                    {
                                        // The date is formatted in the invariant culture, month
                                        // first, on a 12-hour clock with an AM/PM marker, so it
                                        // produces the same text whatever the machine's culture.
                                        sCmd.Parameters.AddWithValue("@DateStamp", dtModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                        sCmd.Parameters.AddWithValue("@FileName", s_Filename);
                                        sCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                        Delimon.Win32.IO.FileInfo info = new Delimon.Win32.IO.FileInfo(s_Filename);
                                        sCmd.Parameters.AddWithValue("@Status", 0);
                                        if (sCmd.ExecuteNonQuery() > 0)
                                        {
                                            bIsExists = true;
                                            log.WriteLog("RS: BBCatalog table updated.", LOG3, SESSION_LOG, "S");
                                        }
                                        else
                                        {
                                            log.WriteLog("RS: BBCatalog table not updated.", LOG3, SESSION_LOG, "S");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Query - " + squery, LOG0, BACKUP_LOG, "S");
                                        log.WriteLog("RS: Excp(UpdateBBCatalog_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                    sCmd.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Query - " + squery, LOG0, BACKUP_LOG, "S");
                                log.WriteLog("RS: Excp(UpdateBBCatalog_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            finally
                            {
                                sConn.Close();
                                sConn.Dispose();
                            }
                        }
                    }
                }
                // Queueing happens only when a row was reset or inserted.
                if (bIsExists)
                {
                    // After an insert the new id is unknown, so it is fetched by set, name and
                    // Status 0; with several matches the first returned row is taken.
                    if (lBBCatalogID == 0)
                    {
                        squery = "SELECT BBCatID FROM BBCatalog WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND [Filename] = '" + s_Filename.Replace("'", "''") + "' AND [Status] = 0";
                        log.WriteLog("RS: Query - " + squery, LOG3, SESSION_LOG, "S");
                        dt = get_Data_MainDB(squery, "BBCatalog");

                        if (dt != null)
                        {
                            if (dt.Rows.Count > 0)
                            {
                                lBBCatalogID = Convert.ToInt64(dt.Rows[0]["BBCatID"] == DBNull.Value ? 0 : Convert.ToInt64(dt.Rows[0]["BBCatID"]));
                            }
                        }
                    }

                    // If the fetch finds nothing, this file is skipped, but the thread start below
                    // may still run for items queued by earlier calls.
                    if (lBBCatalogID > 0)
                    {
                        // OrigName holds the unmapped sFilepath, whereas the catalog row stores
                        // the mapped name.
                        lstRSplit_Coll.Add(new RSplit_Collection()
                        {
                            BBCatID = lBBCatalogID,
                            OrigName = sFilepath,
                            SplitStatus = 0,
                            ModifiedDate = dtModifiedDate,
                            PluginName = sPluginName
                        });

                        log.WriteLog("RSplit file included. - " + sFilepath, LOG0, BACKUP_LOG, "S");
                    }

                    // The split thread starts only while the flag is false, so later calls just
                    // add to lstRSplit_Coll. The lambda captures sPluginName from the call that
                    // starts the thread, and as a background thread it does not keep the process
                    // running.
                    if (lstRSplit_Coll.Count > 0 && !bRS_Start_SplitRoutine)
                    {
                        bRS_Start_SplitRoutine = true;
                        RS_Thread = new Thread(() => CallReverseSplit_Plugins(sPluginName));
                        RS_Thread.IsBackground = true;
                        RS_Thread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception not handled earlier, including those from the lookups, the INI
                // read or the thread start, ends up logged here, and the method returns.
                log.WriteLog("RS: Excp(UpdateBBCatalog_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
        #endregion
    }
}
