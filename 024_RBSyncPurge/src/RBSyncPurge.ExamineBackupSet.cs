/*
 * Walks the backup runs recorded for one backup set, decides which runs fall outside retention,
 * and hands their catalog files on for purging. get_BackupAudit_Info_Log loads the set's
 * BackupAudit rows, oldest first, into the dtBackupAuditInfo field and logs a summary.
 * examine_BackupSet then walks that same table, so it must run afterwards. A marked run goes to
 * get_Files_List when KLV is on, otherwise through purge_Ext, and get_Files_List looks up each
 * file's versions with get_File_Versions_Info. The loops share the sw1 stopwatch, the
 * MAX_Limit_Exceeded flag and BackupProgressStatus, so a time limit or cancel hit in the file loop
 * also stops the run loop.
 */
namespace RBSyncPurge
{
    using System;
    using VelreVel;

    public partial class RBSyncPurge
    {
        /// <summary>
        /// Loads every BackupAudit row for the current SetNameID, ordered by DateStamp ascending,
        /// into dtBackupAuditInfo, which examine_BackupSet later walks. It also writes a per-run
        /// trace and a retention summary to the backup log. Nothing is returned; the only output is
        /// the shared field and the log.
        /// </summary>
        private void get_BackupAudit_Info_Log()
        {
            // Holds the SetNameID for which the SCAN header was last written. Starting at 0 makes
            // the header appear on the first row; after that the value matches for the rest of the
            // loop, so the header is written once per call. With a SetNameID of 0 the header is
            // never written.
            int iSetNameIDCntrl = 0;

            // The holders below keep the last non-empty value seen, so a row whose column is
            // DBNull or empty reuses the previous row's value in the log lines.
            string sVal = "";
            string sPD = "";
            string sPE = "";
            string sSFN = "";
            string sST = "";

            try
            {
                log.WriteLog("calling get_BackupAudit_Info_Log()...", LOG3, DEBUG_LOG, "SP");
                string strSQL = "";

                // Both branches build identical query text, so DB_Type does not change what is
                // selected here. SetNameID is an int and is concatenated straight into the SQL.
                // Ascending DateStamp puts the oldest run at row 0, which is the end
                // examine_BackupSet counts from.
                if (DBConn.DB_Type == 0)
                    strSQL = @" SELECT [DateStamp], [Extension], [SubFolder], [Status], [Transferred], "
                           + @" [Skipped], [Permanent], [StartTimeStamp] "
                           + " FROM [BackupAudit] "
                           + " WHERE SetNameID = " + BackupSet_Info.SetNameID
                           + " ORDER BY [DateStamp] ASC";
                else
                    strSQL = @" SELECT [DateStamp], [Extension], [SubFolder], [Status], [Transferred], "
                           + @" [Skipped], [Permanent], [StartTimeStamp] "
                           + " FROM [BackupAudit] "
                           + " WHERE SetNameID = " + BackupSet_Info.SetNameID
                           + " ORDER BY [DateStamp] ASC";

                log.WriteLog("QUERY     : " + strSQL, LOG3, DEBUG_LOG, "SP");
                // The table is kept in a field rather than returned; examine_BackupSet and
                // get_Files_List both read its Rows.Count for progress text.
                dtBackupAuditInfo = RBSyncPurgeDAL.get_Data(strSQL, "dtBackupAuditInfo");
                if (dtBackupAuditInfo != null)
                {
                    if (dtBackupAuditInfo.Rows.Count > 0)
                    {
                        for (int iCntr = 0; iCntr < dtBackupAuditInfo.Rows.Count; iCntr++)
                        {
                            // DateStamp, Extension and SubFolder land in sSFN, sST and sPE
                            // respectively. A DBNull becomes an empty string, which leaves the
                            // previous row's value in place.
                            sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["DateStamp"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["DateStamp"]));
                            if (!string.IsNullOrEmpty(sVal)) sSFN = sVal;

                            sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Extension"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Extension"]));
                            if (!string.IsNullOrEmpty(sVal)) sST = sVal;

                            sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["SubFolder"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["SubFolder"]));
                            if (!string.IsNullOrEmpty(sVal)) sPE = sVal;

                            // True only on the first row of a call, because the control value is
                            // set to SetNameID right away and SetNameID does not change inside the
                            // loop.
                            if (iSetNameIDCntrl != BackupSet_Info.SetNameID)
                            {
                                iSetNameIDCntrl = BackupSet_Info.SetNameID;
                                log.WriteLog("SCAN: " + SetName + " Stored: " + sSFN + " Ext: " + sST + " in: " + sPE, LOG2, BACKUP_LOG, "SP");
                                if (KLV_Enabled)
                                {
                                    log.WriteLog(@"PERMANENT: " + SetName + " is set to Keep the last " + Purge_KLV_Versions_To_Keep + " version of files permanently online. ", LOG1, BACKUP_LOG, "SP");
                                }
                            }

                            // sPD takes the Extension of any row whose Permanent column reads
                            // "true" in any letter case. It is never cleared, so every later row
                            // in the loop is also logged with that Perm value.
                            sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Permanent"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Permanent"]));
                            if (!string.IsNullOrEmpty(sVal))
                            {
                                if (sVal.ToLower() == "true")
                                {
                                    sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Extension"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Extension"]));
                                    if (!string.IsNullOrEmpty(sVal)) sPD = sVal;
                                    log.WriteLog("PERMANENT SET IS: " + sPD, LOG1, BACKUP_LOG, "SP");
                                }
                            }

                            if (sPD != "")
                                log.WriteLog("EXAMINE: Backup Date: " + sSFN + " EXT: " + sST + " Perm: " + sPD, LOG2, BACKUP_LOG, "SP");
                            else
                                log.WriteLog("EXAMINE: Backup Date: " + sSFN + " Key: " + sST, LOG2, BACKUP_LOG, "SP");
                        }

                        // Rows.Count is the number of recorded runs. SyncMethod 0 words the
                        // retention as a run count, and any other value words it in days.
                        log.WriteLog("# of Sets To Synchronize: " + dtBackupAuditInfo.Rows.Count, LOG1, BACKUP_LOG, "SP");
                        if (SyncMethod == 0)
                        {
                            log.WriteLog("SYNCHRONIZE: " + SetName + " (BackupSet) has run a total of: " + dtBackupAuditInfo.Rows.Count
                                + " times(s). Retention: Data from the last " + Purge_Sets_To_Keep + " backup(s) are stored online.", LOG1, BACKUP_LOG, "SP");
                            if (Purge_If_Deleted)
                                log.WriteLog("PURGEINFO: Files which have been deleted or deselected will be removed from permanent storage after "
                                    + Purge_Sets_To_Keep + " backups.", LOG1, BACKUP_LOG, "SP");
                        }
                        else
                        {
                            log.WriteLog("SYNCHRONIZE: " + SetName + " (BackupSet) has run a total of: " + dtBackupAuditInfo.Rows.Count
                                + " time(s). Retention: " + Purge_Days_To_Keep + " days. ", LOG1, BACKUP_LOG, "SP");
                            if (Purge_If_Deleted)
                                log.WriteLog("PURGEINFO: Files which have been deleted or deselected will be removed from permanent storage after "
                                    + Purge_Days_To_Keep + " days.", LOG1, BACKUP_LOG, "SP");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. dtBackupAuditInfo keeps whatever was assigned before the
                // failure, and examine_BackupSet still runs on it.
                log.WriteLog("Excp(get_BackupAudit_Info_Log) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SP");
            }
        }

        /// <summary>
        /// Walks dtBackupAuditInfo from the oldest run, decides for each run whether it is kept or
        /// marked, and sends each marked run's Extension on for purging. It reads the table without
        /// a null check, so it relies on get_BackupAudit_Info_Log having filled it. A null table
        /// throws and ends in the outer catch.
        /// </summary>
        private void examine_BackupSet()
        {
            try
            {
                string sPurgeExt = "";
                string sTransferred = "";
                string sPermanent = "";
                string sSFN = "";
                string sST = "";
                string sPE = "";
                string sVal = "";

                // Reset at the top of each iteration so a mark never carries over from one run to
                // the next.
                bool bMarkedSetForPurging = false;

                log.WriteLog("calling examine_BackupSet()...", LOG3, DEBUG_LOG, "SP");

                log.WriteLog("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++", LOG0, DEBUG_LOG, "SP");
                log.WriteLog("BackupSet version(s) count  : " + dtBackupAuditInfo.Rows.Count, LOG0, DEBUG_LOG, "SP");
                if (KLV_Enabled)
                    log.WriteLog("KLV(s) to keep online       : " + Purge_KLV_Versions_To_Keep, LOG0, DEBUG_LOG, "SP");

                // With KLV on, a KLVersions value of 0 on the shared RKey is raised to 1 before
                // any purging starts.
                if (RKey.KLVersions == 0 && KLV_Enabled)
                    RKey.KLVersions = 1;

                // Only the log wording depends on Purge_Days_To_Keep here; the retention rule
                // actually applied is chosen by SyncMethod below.
                if (Purge_Days_To_Keep > 0)
                    if (Purge_Days_To_Keep > 1)
                        log.WriteLog("Purge files older than      : " + Purge_Days_To_Keep + " day(s)", LOG0, DEBUG_LOG, "SP");
                    else
                        log.WriteLog("Purge files older than      : " + Purge_Days_To_Keep + " day", LOG0, DEBUG_LOG, "SP");
                else
                    log.WriteLog("BackupSet(s) to keep online : " + Purge_Sets_To_Keep, LOG0, DEBUG_LOG, "SP");

                log.WriteLog("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++", LOG0, DEBUG_LOG, "SP");

                // A non-positive retention for the active method ends the call before any run is
                // examined. SyncMethod values other than 0 and 1 skip both checks and later take
                // the days test.
                if (SyncMethod == 0)
                {
                    if (Purge_Sets_To_Keep <= 0) return;
                }
                else if (SyncMethod == 1)
                {
                    if (Purge_Days_To_Keep <= 0) return;
                }

                // iCounter is the 1-based position of the run counted from the oldest end. It is
                // copied into iBackupSetCounter for the status messages built here and in
                // get_Files_List.
                int iCounter = 0;
                int jCntr = dtBackupAuditInfo.Rows.Count;

                for (int iCntr = 0; iCntr < jCntr; iCntr++)
                {
                    // Cancel is matched case-insensitively and checked before each run. The break
                    // leaves the remaining runs unexamined.
                    if (!string.IsNullOrEmpty(BackupProgressStatus))
                    {
                        if (BackupProgressStatus.ToUpper() == "CANCEL")
                        {
                            break;
                        }
                    }

                    iCounter++;
                    iBackupSetCounter = iCounter;

                    bMarkedSetForPurging = false;

                    log.WriteLog("BEGIN     : Set(s) Loop(" + iCounter + ") : (#" + iCounter + " of " + dtBackupAuditInfo.Rows.Count + ")", LOG0, DEBUG_LOG, "SP");

                    // An empty Extension keeps the previous row's value, so such a run is treated
                    // as if it had the prior run's Extension.
                    sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Extension"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Extension"]));
                    if (!string.IsNullOrEmpty(sVal)) sPurgeExt = sVal;

                    sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["SubFolder"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["SubFolder"]));
                    if (!string.IsNullOrEmpty(sVal)) sPE = sVal;

                    // A DBNull Transferred reads as "0". The value is used only in the
                    // PURGEVERSION log line.
                    sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Transferred"] == DBNull.Value ? "0" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["Transferred"]));
                    if (!string.IsNullOrEmpty(sVal)) sTransferred = sVal;

                    // sPermanent comes from the newest row, which is the last one given the
                    // ascending order. If that row's Permanent reads true, its Extension becomes
                    // sPermanent. The newest row skips this block and keeps the value set on
                    // earlier iterations, so when the newest run is permanent it compares equal
                    // below and is not purged. In a one-row table sPermanent stays empty.
                    int iRcnt = dtBackupAuditInfo.Rows.Count - 1;
                    if (iCntr != iRcnt)
                    {
                        sVal = Convert.ToString(dtBackupAuditInfo.Rows[iRcnt]["Permanent"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iRcnt]["Permanent"]));
                        if (!string.IsNullOrEmpty(sVal))
                        {
                            if (sVal.ToLower() == "true")
                            {
                                sVal = Convert.ToString(dtBackupAuditInfo.Rows[iRcnt]["Extension"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iRcnt]["Extension"]));
                                if (!string.IsNullOrEmpty(sVal))
                                {
                                    sPermanent = sVal;
                                }
                            }
                        }
                    }

                    // With KLV off, every examined run's Extension is collected here whether it is
                    // later retained or marked. Retained runs are also added to
                    // Purged_Extns_BackupAudit_Non_KLV below.
                    if (!KLV_Enabled)
                        Purged_Extns_BackupAudit.Add(sPurgeExt);

                    sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["DateStamp"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["DateStamp"]));
                    if (!string.IsNullOrEmpty(sVal)) sSFN = sVal;

                    // Kept in a field so get_Files_List can repeat the run's date in its per-file
                    // status text.
                    sBackupDateDisplay = sSFN;

                    sVal = Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["StartTimeStamp"] == DBNull.Value ? "" : Convert.ToString(dtBackupAuditInfo.Rows[iCntr]["StartTimeStamp"]));
                    if (!string.IsNullOrEmpty(sVal)) sST = sVal;

                    // If StartTimeStamp cannot be parsed, dt1 stays at UtcNow while dt2 is local
                    // Now. days then becomes the local UTC offset rounded to whole days, which is
                    // 0 for offsets up to 12 hours, and the run is retained under any positive day
                    // limit. An empty StartTimeStamp reuses the previous row's value.
                    DateTime dt1 = DateTime.UtcNow;
                    DateTime dt2 = DateTime.Now;
                    int days = 0;

                    try
                    {
                        dt1 = Convert.ToDateTime(sST);
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(examine_BackupSet) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                    }

                    try
                    {
                        // Convert.ToInt32 rounds to the nearest whole day, with ties going to the
                        // even number. For example, 2.4 days gives 2, 2.6 gives 3 and 2.5 gives 2.
                        days = Convert.ToInt32((dt2 - dt1).TotalDays);
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(examine_BackupSet) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                    }
                    
                    log.WriteLog("SCAN      : " + SetName
                            + " : STORED : (" + sST + ") Ext(" + sPurgeExt + ") in : " + sPE, LOG0, DEBUG_LOG, "SP");

                    // PermExt is overwritten on every run, so after the loop it holds the value
                    // from the last run examined.
                    PermExt = sPermanent;
                    if (!string.IsNullOrEmpty(sPermanent))
                    {
                        log.WriteLog("EXAMINE   : BackupDate(" + sSFN + ") : Ext(" + sPurgeExt + ") : PERM(" + sPermanent + ")", LOG0, DEBUG_LOG, "SP");
                    }
                    else
                    {
                        log.WriteLog("EXAMINE   : BackupDate(" + sSFN + ") : KEY(" + sPurgeExt + ")", LOG0, DEBUG_LOG, "SP");
                    }

                    // Any culture other than "English US" builds the status line from the sSync1
                    // and sSync2 texts. The English branch uses the same layout with fixed words.
                    if (RKey.strCulture != "English US")
                    {
                        string sMsg = sSync1 + ": " + sBackupDateDisplay + " (#" + iBackupSetCounter + " " + sSync2 + " " + dtBackupAuditInfo.Rows.Count + ")";
                        Update_Status_Message(sMsg);
                    }
                    else
                    {
                        sVal = "Synchronizing: " + sBackupDateDisplay + " (#" + iBackupSetCounter + " of " + dtBackupAuditInfo.Rows.Count + ")";
                        Update_Status_Message(sVal);
                    }

                    log.WriteLog(sVal, LOG2, DEBUG_LOG, "SP");

                    // Runs are counted from the oldest. With 5 runs and Purge_Sets_To_Keep 2, runs
                    // 1 and 2 satisfy 2 >= iCounter and are retained, while runs 3 to 5 are
                    // marked.
                    if (SyncMethod == 0)
                    {
                        if (Purge_Sets_To_Keep >= iCounter)
                        {
                            log.WriteLog("RETAINED  : BackupSet(s) criteria met", LOG0, DEBUG_LOG, "SP");
                            Purged_Extns_BackupAudit_Non_KLV.Add(sPurgeExt);
                        }
                        else
                            bMarkedSetForPurging = true;
                    }
                    else
                    {
                        // Days mode retains a run younger than the limit. With Purge_Days_To_Keep
                        // 7, a run 6 days old is retained and a run 7 days old is marked.
                        if (Purge_Days_To_Keep > days)
                        {
                            log.WriteLog("RETAINED  : Days(s) criteria met", LOG0, DEBUG_LOG, "SP");
                            Purged_Extns_BackupAudit_Non_KLV.Add(sPurgeExt);
                        }
                        else
                            bMarkedSetForPurging = true;
                    }

                    // The permanent run overrides either retention test and is never marked.
                    if (sPermanent == sPurgeExt)
                    {
                        log.WriteLog("PERMANENT folder for " + SetName + ". Synchronizing not required. PERM: " + sPermanent, LOG1, BACKUP_LOG, "SP");
                        bMarkedSetForPurging = false;
                    }

                    if (bMarkedSetForPurging)
                    {
                        if (sPermanent != sPurgeExt)
                        {
                            log.WriteLog("PURGEVERSION: Code: " + sPurgeExt + " Saved: " + sSFN + " ... " + sTransferred + " file(s) originally stored.", LOG1, BACKUP_LOG, "SP");
                            log.WriteLog("PurgeSet: " + SetName + ", CODE: " + sPurgeExt + " PERM: " + sPermanent, LOG2, BACKUP_LOG, "SP");
                        }
                        
                        log.WriteLog("PURGE EXT : " + sPurgeExt, LOG0, DEBUG_LOG, "SP");
                    }

                    log.WriteLog("END       : Set(s) Loop(" + iCounter + ")", LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++", LOG0, DEBUG_LOG, "SP");

                    // Marked runs take different routes. With KLV on, get_Files_List handles the
                    // Extension file by file; otherwise purge_Ext chooses the route by BUType.
                    if (bMarkedSetForPurging)
                    {
                        if (KLV_Enabled)
                        {
                            get_Files_List(sPurgeExt);
                        }
                        else
                        {
                            purge_Ext(sPurgeExt);
                        }

                        log.WriteLog("----------------------------------------------------------------------------", LOG0, DEBUG_LOG, "SP");
                    }

                    // A PurgeMinutes value of 0 or less disables the limit. The check runs after
                    // each run, so a run already started finishes first. get_Files_List can also
                    // set MAX_Limit_Exceeded partway through a run, and the test below then stops
                    // this loop as well.
                    if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                    {
                        TimeSpan ts = sw1.Elapsed;

                        if (BackupSetUp_INI_Info.PurgeMinutes <= ts.TotalMinutes)
                        {
                            log.WriteLog("PurgeMinutes limit reached.(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
                            MAX_Limit_Exceeded = true;
                            break;
                        }
                    }

                    if (MAX_Limit_Exceeded)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop for all remaining runs. It is written only to the
                // debug log.
                log.WriteLog("Excp(examine_BackupSet) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Routes one marked run's Extension. BUType 4 goes through the per-file lookup in
        /// get_Files_List. Any other type passes the Extension to get_File_Versions_Info_Non_KLV
        /// with an empty file name and false.
        /// </summary>
        private void purge_Ext(string sPurgeExt)
        {
            try
            {
                log.WriteLog("calling purge_Ext()... Start", LOG3, DEBUG_LOG, "SP");

                if (BUType != 4)
                {
                    get_File_Versions_Info_Non_KLV("", sPurgeExt, false);
                }
                else
                {
                    get_Files_List(sPurgeExt);
                }

                log.WriteLog("calling purge_Ext()... End", LOG3, DEBUG_LOG, "SP");
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(purge_Ext) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Lists the distinct files stored under one Extension for the current set and runs
        /// get_File_Versions_Info on each, keeping the list in the lstFiles field. Cancel and the
        /// purge time limit are honoured between files.
        /// </summary>
        private void get_Files_List(string sPurgeExt)
        {
            string sMsg = "";

            try
            {
                log.WriteLog("calling get_Files_List()...", LOG3, DEBUG_LOG, "SP");
                string strSQL = "";

                // Stays 0, so HAVING COUNT(*) > 0 keeps every file group. In days mode the filter
                // keeps catalog rows whose DateStamp lies at least one day boundary before today.
                int iNoOfVersionsToKeep = 0;

                // With DB_Type 1 and stored procedures enabled, the selection goes to
                // get_Files_List_Stored_Procedure instead. Its last argument is 0 for run-count
                // mode and 1 for any other SyncMethod.
                if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                {
                    if (SyncMethod == 0)
                        lstFiles = get_Files_List_Stored_Procedure(BackupSet_Info.SetNameID, sPurgeExt, 0);
                    else
                        lstFiles = get_Files_List_Stored_Procedure(BackupSet_Info.SetNameID, sPurgeExt, 1);
                }
                else
                {
                    // Single quotes are doubled so the Extension can sit inside a quoted SQL
                    // literal. A null Extension stays null and concatenates as empty text.
                    string sSafeExt = sPurgeExt == null ? null : sPurgeExt.Replace("'", "''");

                    // Run-count mode selects Status 2 catalog rows of this Extension, grouped per
                    // file, with the full long path when a LongPaths256 row matches.
                    // SKIP_ALL_PLUGIN_FILES is appended as a further WHERE condition.
                    if (SyncMethod == 0)
                    {
                        strSQL = @" SELECT C.[Filename], (L.[SourceFolder] + '\' + L.[SourceFile]) AS LPFilename "
                               + " FROM [Catalog] C "
                               + " LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID "
                               + " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.Extension = '" + sSafeExt
                               + "' AND " + SKIP_ALL_PLUGIN_FILES
                               + @" GROUP BY C.[FILENAME], (L.[SourceFolder] + '\' + L.[SourceFile]) "
                               + " HAVING COUNT(*) > " + iNoOfVersionsToKeep;
                    }
                    else
                    {
                        // Days mode adds a day-age filter. DB_Type 0 gets the DATEDIFF("d", ...,
                        // DATE()) form, and other types get the DATEDIFF(DAY, ..., GETDATE())
                        // form.
                        if (DBConn.DB_Type == 0)
                            strSQL = @" SELECT C.[Filename], (L.[SourceFolder] + '\' + L.[SourceFile]) AS LPFilename "
                                   + " FROM [Catalog] C "
                                   + " LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID "
                                   + @" WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.Extension = '" + sSafeExt
                                   + "' AND " + SKIP_ALL_PLUGIN_FILES
                                   + " AND DATEDIFF(\"d\", [DateStamp], DATE()) > " + iNoOfVersionsToKeep
                                   + @" GROUP BY C.[FILENAME], (L.[SourceFolder] + '\' + L.[SourceFile])";

                        else
                            strSQL = @" SELECT C.[Filename], (L.[SourceFolder] + '\' + L.[SourceFile]) AS LPFilename "
                                   + " FROM [Catalog] C "
                                   + " LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID "
                                   + " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.Extension = '" + sSafeExt
                                   + "' AND " + SKIP_ALL_PLUGIN_FILES
                                   + " AND DATEDIFF(DAY, [DateStamp], GETDATE()) > " + iNoOfVersionsToKeep
                                   + @" GROUP BY C.[FILENAME], (L.[SourceFolder] + '\' + L.[SourceFile])";
                    }

                    log.WriteLog("QUERY     :" + strSQL, LOG3, DEBUG_LOG, "SP");
                    lstFiles = RBSyncPurgeDAL.get_List(strSQL);
                }

                // A null list is skipped without logging. lCntr is the 1-based file position shown
                // in the status and debug lines.
                if (lstFiles != null)
                {
                    log.WriteLog("COUNT     : " + lstFiles.Count, LOG3, DEBUG_LOG, "SP");

                    long lCntr = 1;
                    if (lstFiles.Count > 0)
                    {
                        foreach (Files_List flLst in lstFiles)
                        {
                            log.WriteLog("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^", LOG0, DEBUG_LOG, "SP");
                            log.WriteLog("PURGING   : BEGIN File(s) Loop(" + lCntr + ") : (#" + lCntr + " of " + lstFiles.Count + ")", LOG0, DEBUG_LOG, "SP");

                            // The status line repeats the run position from iBackupSetCounter and
                            // adds this file's position among lstFiles.Count.
                            if (RKey.strCulture != "English US")
                            {
                                string sMsg1 = sSync1 + ": " + sBackupDateDisplay + " (#" + iBackupSetCounter + " " + sSync2 + " " + dtBackupAuditInfo.Rows.Count + ") (" + lCntr + " " + sSync2 + " " + lstFiles.Count + " " + sSync3 + ")";
                                Update_Status_Message(sMsg1);
                            }
                            else
                            {
                                sMsg = sMsg = "Synchronizing: " + sBackupDateDisplay + " (#" + iBackupSetCounter + " of " + dtBackupAuditInfo.Rows.Count + ") (" + lCntr + " of " + lstFiles.Count + " File(s))";
                                Update_Status_Message(sMsg);
                            }

                            log.WriteLog(sMsg, LOG2, DEBUG_LOG, "SP");

                            try
                            {
                                // Cancel and the time limit are checked before each file, and
                                // break leaves the foreach. MAX_Limit_Exceeded stays set, so
                                // examine_BackupSet stops its run loop once this call returns.
                                if (!string.IsNullOrEmpty(BackupProgressStatus))
                                {
                                    if (BackupProgressStatus.ToUpper() == "CANCEL")
                                    {
                                        break;
                                    }
                                }

                                if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                                {
                                    TimeSpan ts = sw1.Elapsed;

                                    log.WriteLog("Purge Minutes(" + BackupSetUp_INI_Info.PurgeMinutes + ")", LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("Timer Minutes(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");

                                    if (BackupSetUp_INI_Info.PurgeMinutes <= ts.TotalMinutes)
                                    {
                                        log.WriteLog("PurgeMinutes limit reached.(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
                                        MAX_Limit_Exceeded = true;
                                        break;
                                    }
                                }

                                if (MAX_Limit_Exceeded)
                                {
                                    break;
                                }

                                // LPFilename is filled only when a LongPaths256 row matched;
                                // otherwise Filename is the lookup key.
                                if (!string.IsNullOrEmpty(flLst.LPFilename))
                                    get_File_Versions_Info(flLst.LPFilename, false);
                                else
                                    get_File_Versions_Info(flLst.Filename, false);

                            }
                            catch (Exception ex)
                            {
                                // A failure on one file is logged, and the loop moves on to the
                                // next file.
                                log.WriteLog("Excp(get_Files_List) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                            }

                            log.WriteLog("PURGING   : END File(s) Loop(" + lCntr + ")", LOG0, DEBUG_LOG, "SP");

                            lCntr++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_Files_List) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Loads every Status 2 catalog version of one file for the current set into the
        /// lstFileVersions field, newest catalog ID first. It then hands control to the KLV or
        /// non-KLV examination. With KLV on, bPurgeAllVersions chooses purge_All_Versions instead
        /// of examine_File; get_Files_List passes false.
        /// </summary>
        private void get_File_Versions_Info(string sFilename, bool bPurgeAllVersions = false)
        {
            try
            {
                log.WriteLog("calling get_File_Versions_Info()..." + sFilename, LOG3, DEBUG_LOG, "SP");

                string strSQL = "";
                string sPD1 = "";
                string sSFN1 = "";

                // Directory and file name are split for the long-path lookup. If the split throws,
                // both parts stay empty.
                try
                {
                    sPD1 = Delimon.Win32.IO.Path.GetDirectoryName(sFilename);
                    sSFN1 = Delimon.Win32.IO.Path.GetFileName(sFilename);
                }
                catch
                {
                }

                // Names longer than 255 characters are matched through LongPaths256 by folder and
                // file, while shorter names match Catalog.Filename directly. In the
                // stored-procedure call, the final argument tells the procedure which form was
                // sent.
                if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                {
                    if (sFilename.Length > 255)
                    {
                        lstFileVersions = get_FileVersions_Stored_Procedure(BackupSet_Info.SetNameID, "", sSFN1, sPD1, 1);
                    }
                    else
                    {
                        lstFileVersions = get_FileVersions_Stored_Procedure(BackupSet_Info.SetNameID, sFilename, "", "", 0);
                    }
                }
                else
                {
                    // Quotes are doubled before the length test below, so a 254-character name
                    // containing two apostrophes measures 256 and takes the long-path query. A
                    // null name gets past this catch but fails on Length and ends in the outer
                    // catch.
                    try
                    {
                        sFilename = sFilename.Replace("'", "''");
                    }
                    catch
                    {
                    }

                    // DB_Type 0 nests the joins in parentheses. The other types use N'' literals
                    // so that names compare as Unicode text.
                    if (DBConn.DB_Type == 0)
                    {
                        if (sFilename.Length > 255)
                        {
                            sPD1 = sPD1.Replace("'", "''");
                            sSFN1 = sSFN1.Replace("'", "''");

                            // The Patch join adds the patch columns when a patch row exists for
                            // the catalog entry. ORDER BY ID DESC puts the newest catalog entry
                            // first in lstFileVersions.
                            strSQL = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, "
                                   + @"(L.[SourceFolder] + '\' + L.[SourceFile]) AS LPFilename, "
                                   + @"C.[Storename], C.[CloudBackupLocation], C.[S3ID], "
                                   + @"C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID],  C.PrepSize, "
                                   + @"C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], "
                                   + @"[BasePatchName], [DependentFolder], C.[Split], C.[SplitCount] "
                                   + @" FROM (([Catalog] C "
                                   + @" LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID) "
                                   + " LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID]) "
                                   + " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0 "
                                   + " AND (L.SourceFolder = '" + sPD1 + "' AND L.SourceFile = '" + sSFN1 + "') "
                                   + " AND " + SKIP_ALL_PLUGIN_FILES
                                   + " ORDER BY C.[ID] DESC";
                        }
                        else
                        {
                            strSQL = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, "
                                   + @"'' AS LPFilename, "
                                   + @"C.[Storename], C.[CloudBackupLocation], C.[S3ID], "
                                   + @"C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID],  C.PrepSize, "
                                   + @"C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], "
                                   + @"[BasePatchName], [DependentFolder], C.[Split], C.[SplitCount] "
                                   + @" FROM ([Catalog] C "
                                   + " LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID]) "
                                   + " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0 "
                                   + " AND (C.[Filename] = '" + sFilename + "')"
                                   + " AND " + SKIP_ALL_PLUGIN_FILES
                                   + " ORDER BY C.[ID] DESC";
                        }
                    }
                    else
                    {
                        if (sFilename.Length > 255)
                        {
                            sPD1 = sPD1.Replace("'", "''");
                            sSFN1 = sSFN1.Replace("'", "''");

                            strSQL = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, "
                                   + @"(L.SourceFolder + '\' + L.SourceFile) AS LPFilename, "
                                   + @"C.Storename, C.[CloudBackupLocation], C.[S3ID], "
                                   + @"C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID],  C.PrepSize, "
                                   + @"C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], "
                                   + @"[BasePatchName], [DependentFolder],C.[Split],C.[SplitCount] "
                                   + @" FROM [Catalog] C "
                                   + " LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID "
                                   + " LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID] "
                                   + " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0 "
                                   + " AND (L.SourceFolder = N'" + sPD1 + "' AND L.SourceFile = N'" + sSFN1 + "') "
                                   + " AND " + SKIP_ALL_PLUGIN_FILES
                                   + " ORDER BY C.[ID] DESC";
                        }
                        else
                        {
                            strSQL = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, "
                                   + @"'' AS LPFilename, "
                                   + @"C.Storename, C.[CloudBackupLocation], C.[S3ID], "
                                   + @"C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID],  C.PrepSize, "
                                   + @"C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], "
                                   + @"[BasePatchName], [DependentFolder],C.[Split],C.[SplitCount] "
                                   + @" FROM [Catalog] C "
                                   + " LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID] "
                                   + " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0 "
                                   + " AND (C.[Filename] = N'" + sFilename + "')"
                                   + " AND " + SKIP_ALL_PLUGIN_FILES 
                                   + " ORDER BY C.[ID] DESC";
                        }
                    }

                    log.WriteLog("QUERY     : " + strSQL, LOG3, DEBUG_LOG, "SP");
                    lstFileVersions = RBSyncPurgeDAL.get_FileVersions(strSQL);
                }

                // lstFileVersions is stored on the instance before the follow-up calls, which take
                // no arguments. With KLV off, only BUType 4 gets an examination here; purge_Ext
                // sends the other types to get_File_Versions_Info_Non_KLV instead.
                if (lstFileVersions != null)
                {
                    log.WriteLog("FILENAME  : "+ sFilename, LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("VERSION(s): " + lstFileVersions.Count, LOG0, DEBUG_LOG, "SP");

                    if (lstFileVersions.Count > 0)
                    {
                        if (!KLV_Enabled)
                        {
                            if (BUType == 4)
                            {
                                examine_File_Non_KLV_BB();
                            }
                        }
                        else
                        {
                            if (!bPurgeAllVersions) examine_File();
                            else
                                purge_All_Versions();
                        }
                    }
                    else
                        log.WriteLog("File version count is zero", LOG0, DEBUG_LOG, "SP");
                }
                else
                    log.WriteLog("No file versions found", LOG0, DEBUG_LOG, "SP");
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_File_Versions_Info) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        } // get_File_Versions_Info
    }
}
