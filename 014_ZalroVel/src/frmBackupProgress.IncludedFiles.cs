/*
 * Runs the scan phase of a backup: it reads the included entries of the current backup set,
 * expands them into file lists, drops entries whose path matches an excluded file, and writes what
 * remains to catalog storage. There are two storage paths. One uses SQL temp database tables
 * (Add_SQL_TempDB_Table, Append_Catalog_Multicore, Update_BTemp_Table); the other uses a chain of
 * numbered .mdb transaction databases that gen_Trans_DB copies from a template. Process_Data
 * flushes the shared lstIncludedFiles in batches once it reaches iScan_Rec_Per_Batch, and that
 * threshold grows as more databases or tables are created. After scanning, get_IncludedFiles
 * either hands off to the split or OneDrive timers, or finalizes counts, the audit and the summary
 * log. Any state cancellation is seen through sBackupProgressStatus equal to "CANCEL", compared
 * case-insensitively.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Timers;

using System.Threading;
using System.Diagnostics;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using System.Management;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Logger shared by every method in this file. It must be assigned before any of them runs,
        /// because even the catch blocks call WriteLog on it.
        /// </summary>
        protected LogWriter log;

        #region get_IncludedFiles

        /// <summary>
        /// Top-level scan step. It queries the included rows, expands and filters them, writes them
        /// to the catalog, retries files listed in the RBScanFailed file, and then either starts a
        /// timer for pending split or OneDrive work or finalizes counts and the audit. Every
        /// exception is caught and logged, so a failure partway through leaves the later flags such
        /// as FILE_SCAN_COMPLETED unset.
        /// </summary>
        private void get_IncludedFiles()
        {
            try
            {
                log.WriteLog("Process Included files...", LOG2, SESSION_LOG, "S");
                DataTable dt = new DataTable();
                
                // Takes only Status 2 rows of the current set and leaves out the pseudo-path rows
                // USER_TYPE, ADDED_PLUGINS, HKEY_CLASSES_ROOT and WILDCARDS. SetNameID is
                // concatenated into the SQL text as is. The ORDER BY makes rows under the same
                // folder arrive together.
                string qry = "SELECT ID, FilePath, FileName, FileExt, Type FROM BackupSet WHERE Status = 2 AND SetNameID = " + BackupSet_Info.SetNameID + " AND FilePath <> 'USER_TYPE' AND FilePath <> 'ADDED_PLUGINS' AND FilePath <> 'HKEY_CLASSES_ROOT'"
                    + " AND FilePath <> 'WILDCARDS'  ORDER BY FilePath, FileName, Type";
                log.WriteLog("Query - " + qry, LOG3, SESSION_LOG, "S");
                log.WriteLog("AutoSelect - " + BackupSet_Info.AutoSelect.ToString(), LOG0, SESSION_LOG, "S");
                if (BackupSet_Info.AutoSelect)
                {
                    // Only logged; the OverrideAS value itself is acted on further down, once the
                    // row count is known.
                    log.WriteLog("OverrideAS - " + RKey.OverrideAS.ToString(), LOG0, SESSION_LOG, "S");
                }
                {
                    // The surrounding braces form a plain block that always runs; the query is
                    // executed whether AutoSelect is on or off.
                    dt = RBScanningDAL.get_Data(qry, "Include");
                }
                // lpAllDirs is reset before any expansion, so nothing from a previous run carries
                // over into this one.
                lpAllDirs.Clear();
                // A null result skips all include processing and goes straight to the failed-files
                // check.
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        log.WriteLog("Included files - " + dt.Rows.Count.ToString(), LOG2, SESSION_LOG, "S");

                        if (BackupSet_Info.AutoSelect)
                        {
                            // Auto-selected inclusions are honoured only when they are not
                            // overridden and at least one exists. In that case drive info is
                            // gathered and SkipASInclusions is set. Otherwise AutoSelect is
                            // switched off on BackupSet_Info for the rest of the run.
                            if (!RKey.OverrideAS && lstFileInclusions.Count > 0)
                            {
                                get_Drives_Info();
                                SkipASInclusions = true;
                            }
                            else
                            {
                                BackupSet_Info.AutoSelect = false;
                            }
                        }

                        // Process_Included_Files assigns to lstIncludedFiles itself and then
                        // returns that same field, so this assignment keeps the list it built.
                        lstIncludedFiles = Process_Included_Files(dt);
                        log.WriteLog("=>OD=> lstIncludedFiles(gIF1) - " + lstIncludedFiles.Count, LOG0, DEBUG_LOG, "S");

                        // Backup type 4 does not write included files here; it is handled by the
                        // VSS/split block below.
                        if (sBackupProgressStatus.ToUpper() != "CANCEL" && BackupSet_Info.BackupType != 4)
                        {
                            //  Remove exclusions from Included record set
                       var lstFilter = lstIncludedFiles.Where(x => !lstExcludedFiles.Any(y => x.Filepath == y.Filepath)).ToList();
                            // Drops every included entry whose Filepath equals an excluded entry's
                            // Filepath using ordinal string equality. For example, C:\a\x.txt is
                            // removed by an exclusion of C:\a\x.txt, but not by one of C:\A\x.txt.
                            // The check compares each included entry against the whole exclusion
                            // list.
                            lstIncludedFiles = lstFilter;

                            if (lstFilter.Count > 0)
                            {
                                // The catalog methods get their own copy, so the Clear calls
                                // below, which empty lstFilter, do not empty the list they were
                                // handed.
                                List<Included_Files> lstBkp = new List<Included_Files>();
                                lstBkp.AddRange(lstFilter);


                                // With the SQL temp database, a table is added, filled and then
                                // updated. Otherwise a fresh .mdb transaction database is
                                // generated first and the catalog is appended into it.
                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    Add_SQL_TempDB_Table();
                                    Append_Catalog_Multicore(lstBkp);
                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    gen_Trans_DB();
                                    Append_Catalog(lstBkp);
                                }

                                // lstIncludedFiles was set to this same list object at the
                                // assignment above, so both Clear calls empty one list.
                                lstFilter.Clear();
                                lstIncludedFiles.Clear();
                            }

                            lstFinalList.Clear();
                            
                        }
                    }
                    else if (BackupSet_Info.AutoSelect && !RKey.OverrideAS)
                    {
                        // The query returned no rows, but auto-select is active and not
                        // overridden. lstIncludedFiles is not rebuilt by Process_Included_Files
                        // here; whatever it holds at this point is filtered and written, just as
                        // in the branch above.
                        if (lstFileInclusions.Count > 0) { get_Drives_Info(); }

                        if (BackupSet_Info.BackupType != 4)
                        {   
                            //  Remove exclusions from Included record set
                            var lstFilter = lstIncludedFiles.Where(x => !lstExcludedFiles.Any(y => x.Filepath == y.Filepath)).ToList();
                            lstIncludedFiles = lstFilter;

                            if (lstFilter.Count > 0)
                            {
                                List<Included_Files> lstBkp = new List<Included_Files>();
                                lstBkp.AddRange(lstFilter);

                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    Add_SQL_TempDB_Table();
                                    Append_Catalog_Multicore(lstBkp);
                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    gen_Trans_DB();
                                    Append_Catalog(lstBkp);
                                }

                                lstFilter.Clear();
                                lstIncludedFiles.Clear();
                            }

                            lstFinalList.Clear();
                        }
                    }

                    // For backup type 4, open files are processed through VSS only while no split
                    // items are queued. The 64- or 32-bit routine is chosen from RKey.Is64Bit, and
                    // each completed VSS file is then processed individually.
                    if (BackupSet_Info.BackupType == 4)
                    {
                        if (lstRSplit_Coll.Count == 0 || lstRSplit_Coll == null)
                        {
                            if (lstVSSFiles.Count > 0)
                            {
                                log.WriteLog("VSS Files Count - " + lstVSSFiles.Count, LOG3, SESSION_LOG, "S");
                                if (RKey.Is64Bit)
                                {
                                    log.WriteLog("VSS - 64Bit OS", LOG3, SESSION_LOG, "S");
                                }
                                else
                                {
                                    log.WriteLog("VSS - 32Bit OS", LOG3, SESSION_LOG, "S");
                                }

                                // A failing VSS run is only logged, so files that did complete
                                // before the exception are still processed below and the scan goes
                                // on.
                                try 
                                {
                                    if (RKey.Is64Bit)
                                    {
                                        BCVssOpenFilesProcess64();
                                    }
                                    else
                                    {
                                        BCVssOpenFilesProcess32();
                                    }
                                }
                                catch (Exception excp)
                                {
                                    log.WriteLog("Excp(VSS process) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }


                                log.WriteLog("VSS Completed Files Count - " + lstVSSCompletedFiles.Count, LOG3, SESSION_LOG, "S");

                                if (lstVSSCompletedFiles.Count > 0)
                                {
                                    foreach (cFile item in lstVSSCompletedFiles)
                                    {
                                        // The first argument is passed as an empty string for
                                        // every completed VSS file.
                                        process_DrateRel_File_Delimon("", item);
                                    }
                                }
                            }
                        }
                    }
                }
                // Files listed in the RBScanFailed file are collected into lstFinalList, as the
                // logged count shows. They are then appended through the parameterless catalog
                // overloads, the same ones Process_Data calls after filling lstFinalList.
                if (File.Exists(RBScanFailed))
                {
                    log.WriteLog("RBScanFailed.txt file exists.", LOG0, SESSION_LOG, "S");
                    get_Failed_Files_Collection();

                    log.WriteLog("Files_Inserted count - " + Counter.Files_Inserted, LOG0, SESSION_LOG, "S");
                    log.WriteLog("RBScanFailed count - " + lstFinalList.Count, LOG0, SESSION_LOG, "S");

                    if (lstFinalList.Count > 0)
                    {
                        if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                        {
                            Add_SQL_TempDB_Table();
                            // The flag is raised before the append, so the catalog step runs with
                            // it already set for these retried files.
                            bRBScanFailed = true;
                            Append_Catalog_Multicore();
                            Update_BTemp_Table();
                        }
                        else
                        {
                            gen_Trans_DB();
                            bRBScanFailed = true;
                            Append_Catalog();
                        }
                    }
                }


                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    log.WriteLog("Backup cancelled.", LOG0, BACKUP_LOG, "S");
                    // Cancellation does not stop the code below; FILE_SCAN_COMPLETED is still set
                    // afterwards.
                    CancelBackup();
                }

                //Session Quota Limit Reached
                if (bSessionQuotaLimitReached)
                {
                    log.WriteLog("Backup completed - Session quota limit reached.", LOG0, BACKUP_LOG, "S");
                }

                // Marks the scan as finished even after a cancel or a quota stop. It is set before
                // the method decides between the timer hand-off and the direct finalization.
                FILE_SCAN_COMPLETED = true;
                log.WriteLog("=>OD=> FILE_SCAN_COMPLETED(gIF) - " + FILE_SCAN_COMPLETED.ToString(), LOG0, DEBUG_LOG, "S");

                // When split items exist for type 4, the split status counts are logged and the
                // split timer is started. The method then returns early, skipping both the
                // OneDrive check and the count and audit finalization below.
                if (BackupSet_Info.BackupType == 4 && lstRSplit_Coll.Count > 0)
                {
                    RS_ScanCompleted = true;
                    log.WriteLog("RS: RS_ScanCompleted - " + RS_ScanCompleted.ToString(), LOG3, SESSION_LOG, "S");
                    log.WriteLog("RS: RSplit FileCount - " + lstRSplit_Coll.Count, LOG3, SESSION_LOG, "S");
                    int cnt = 0;
                    // Each count matches one SplitStatus value, labelled in the log as completed
                    // (5), failed (4) and VSS (2). The failed and VSS lines are written only when
                    // their count is above zero.
                    cnt = lstRSplit_Coll.Count(item => item.SplitStatus == 5);
                    log.WriteLog("RS: Split Completed  - " + cnt, LOG3, SESSION_LOG, "S");

                    cnt = 0;
                    cnt = lstRSplit_Coll.Count(item => item.SplitStatus == 4);
                    if (cnt > 0)
                    {
                        log.WriteLog("RS: Split Failed     - " + cnt, LOG3, SESSION_LOG, "S");
                    }
                    cnt = 0;
                    cnt = lstRSplit_Coll.Count(item => item.SplitStatus == 2);
                    if (cnt > 0)
                    {
                        log.WriteLog("RS: Split VSS Count  - " + cnt, LOG3, SESSION_LOG, "S");
                    }

                    try
                    {
                        // A new 500 ms timer is made only when the current one is not enabled. If
                        // tmrRSplit is null, reading Enabled throws, and the catch builds the
                        // timer instead. A System.Timers.Timer raises Elapsed on a thread-pool
                        // thread, so tmrRSplit_Elapsed runs off the UI thread.
                        if (!tmrRSplit.Enabled) { tmrRSplit = new System.Timers.Timer(500); tmrRSplit.Enabled = true; tmrRSplit.Elapsed += new ElapsedEventHandler(tmrRSplit_Elapsed); }
                    }
                    catch { tmrRSplit = new System.Timers.Timer(500); tmrRSplit.Enabled = true; tmrRSplit.Elapsed += new ElapsedEventHandler(tmrRSplit_Elapsed); }

                    return;
                }

                // Pending OneDrive items leave IsScanCompleted false and enable tmrODrive instead
                // of finalizing here.
                if (lstOneDrive_Coll.Count > 0)
                {
                    log.WriteLog("=>OD=> OneDrive file(s) in progress(gIF) - " + lstOneDrive_Coll.Count, LOG0, DEBUG_LOG, "S");
                    log.WriteLog("=>OD=> tmrODrive Enabled - True(gIF)", LOG3, SESSION_LOG, "S");
                    tmrODrive.Enabled = true;
                }
                else
                {
                    log.WriteLog("=>OD=> No OneDrive file exist(gIF)", LOG0, DEBUG_LOG, "S");
                    // Set just before the check further down, so that check is always true in this
                    // branch.
                    IsScanCompleted = true;
                    log.WriteLog("IsScanCompleted(gIF) - " + IsScanCompleted.ToString(), LOG0, DEBUG_LOG, "S");
                    // The SQL temp path only updates its table. The .mdb path refreshes the
                    // per-database counts and then checks for records with a zero count.
                    if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                    {
                        Update_BTemp_Table();
                    }
                    else
                    {
                        log.WriteLog("Calling UpdateCount_DBTemp() from get_IncludedFiles()", LOG3, SESSION_LOG, "S");
                        UpdateCount_DBTemp();
                        
                        Check_ZeroCountRecords_DBTemp();
                    }

                    

                    if (IsScanCompleted)
                    {
                        // DB_Type 0 updates the audit through the MDB routine. For any other type,
                        // the temp table data is cleared first; a failure there is swallowed so
                        // the SQL audit update still runs.
                        if (DBConn.DB_Type == 0)
                        {
                            Scan_Update_BackupAudit_MDB();
                        }
                        else
                        {
                            try
                            {
                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    Clear_BTemp_Data();
                                }
                            }
                            catch { }

                            Scan_Update_BackupAudit_SQL();
                        }
                    }

                    // The backup log gets the plain count, and the session log also shows the
                    // scanned total. For example, 120 inserted out of 4000 scanned is logged as
                    // "SCAN: Identified 120(4000) files to Transfer.", with the leading separator
                    // written only when the inserted count is above zero.
                    if (Counter.Files_Inserted > 0) { log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S"); }
                    log.WriteLog("SCAN: Identified " + Counter.Files_Inserted.ToString() + " files to Transfer.", LOG0, BACKUP_LOG, "S");
                    log.WriteLog("SCAN: Identified " + Counter.Files_Inserted.ToString() + "(" + Counter.Files_Scanned.ToString() + ") files to Transfer.", LOG0, SESSION_LOG, "S");
                    log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");

                    log.WriteLog("Skipped files Count    : " + Counter.Files_Skipped.ToString(), LOG2, BACKUP_LOG, "S");
                    log.WriteLog("LongPath files Count   : " + Counter.LongPath_Files_Count.ToString(), LOG2, BACKUP_LOG, "S");
                    // The failed VSS line is written only inside the VSS block, so it never
                    // appears when the VSS count is zero.
                    if (Counter.VSS_Count > 0)
                    {
                        log.WriteLog("VSS files Count        : " + Counter.VSS_Count.ToString(), LOG2, BACKUP_LOG, "S");
                        if (Counter.VSS_Failed > 0)
                        {
                            log.WriteLog("VSS failed Count       : " + Counter.VSS_Failed.ToString(), LOG2, BACKUP_LOG, "S");
                        }
                    }
                    log.WriteLog("Excluded Files Count   : " + lstExcludedFiles.Count.ToString(), LOG2, BACKUP_LOG, "S");
                    log.WriteLog("Files Exclusions Count : " + lstFileExclusions.Count.ToString(), LOG2, BACKUP_LOG, "S");
                    if (Counter.Files_Inserted_Excp > 0)
                    {
                        log.WriteLog("File Exceptions Count  : " + Counter.Files_Inserted_Excp.ToString(), LOG2, BACKUP_LOG, "S");
                    }
                    log.WriteLog("------------------------------------------------------------------------------------------", LOG2, BACKUP_LOG, "S");
                    
                    // If the query returned null, Dispose throws a NullReferenceException, which
                    // the empty catch absorbs.
                    try { dt.Dispose(); }
                    catch (Exception) { ;}
                    dt = null;
                }
            }
            catch (Exception excp)
            {
                // Only the message is logged; the caller gets no signal that the scan stopped
                // early.
                log.WriteLog("Excp(get_IncludedFiles) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Expands each included row into file entries through EnumFiles_Included. Each call's
        /// result replaces lstIncludedFiles, and the field's value after the last row is returned.
        /// lstMainArray is cleared first, so no entries from an earlier call remain in it.
        /// </summary>
        private List<Included_Files> Process_Included_Files(DataTable dtSource)
        {
            string sData = "";
            lstMainArray.Clear();
            try
            {
                log.WriteLog("Calling Process_Included_Files()...", LOG3, SESSION_LOG, "S");

                log.WriteLog("Scanning in progress...", LOG3, SESSION_LOG, "S");
                for (int iLoop = 0; iLoop < dtSource.Rows.Count; iLoop++)
                {

                    try
                    {
                        // The cancel check is made per row. After a cancel the loop keeps
                        // iterating but does no more work, and the list built so far is still
                        // returned.
                        if (Convert.ToString(dtSource.Rows[iLoop]["FilePath"]) != "ADDED_PLUGINS" && sBackupProgressStatus.ToUpper() != "CANCEL")
                        {

                            // The search spec is AppendBS applied to FilePath, joined to FileName,
                            // exactly as stored in the row.
                            sData = AppendBS(Convert.ToString(dtSource.Rows[iLoop]["FilePath"])) + Convert.ToString(dtSource.Rows[iLoop]["FileName"]);

                            log.WriteLog("Process_Included_Files - " + sData, LOG0, SESSION_LOG, "S");

                            lstIncludedFiles = EnumFiles_Included(sData);

                            
                        }
                    }
                    catch { ;}
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(Process_Included_Files) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            // Returned even after an outer exception, so the caller always gets the field's
            // current list.
            return lstIncludedFiles;
        }

        /// <summary>
        /// Sorts the exclusion rows into three kinds. ADDED_PLUGINS rows whose FileName ends in
        /// .rbsql in any case (for example "Orders.RBSQL", but not "notes.txt") become excluded
        /// files. Type 2 rows become folder paths in lstExcludedFolders. Any other row is expanded
        /// by EnumFiles_Exclude, whose returned list becomes lstExcludedFiles. A row that throws,
        /// for example a non-numeric Type, is skipped silently.
        /// </summary>
        private List<Excluded_Files> Process_Excluded_Files(DataTable dtSource)
        {
            string sData = "";

            try
            {
                log.WriteLog("Calling(Process_Excluded_Files)...", LOG0, SESSION_LOG, "");

                for (int iLoop = 0; iLoop < dtSource.Rows.Count; iLoop++)
                {
                    try
                    {
                        if (Convert.ToString(dtSource.Rows[iLoop]["FilePath"]) == "ADDED_PLUGINS")
                        {
                            sData = Convert.ToString(dtSource.Rows[iLoop]["FileName"]);

                            if (sData.ToLower().EndsWith(".rbsql"))
                            {
                                lstExcludedFiles.Add(new Excluded_Files(sData, ".rbsql", false));
                            }
                        }
                        else if (Convert.ToInt16(dtSource.Rows[iLoop]["Type"]) == 2)
                        {
                            // The folder path is built with an explicit backslash, so FilePath
                            // "D:\Temp" with FileName "Cache" gives "D:\Temp\Cache".
                            lstExcludedFolders.Add(Convert.ToString(dtSource.Rows[iLoop]["FilePath"]) + "\\" + Convert.ToString(dtSource.Rows[iLoop]["FileName"]));
                        }
                        else
                        {
                            sData = AppendBS(Convert.ToString(dtSource.Rows[iLoop]["FilePath"])) + Convert.ToString(dtSource.Rows[iLoop]["FileName"]);

                            log.WriteLog("Calling(EnumFiles_Exclude) - " + sData, LOG0, SESSION_LOG, "");
                            lstExcludedFiles = EnumFiles_Exclude(sData);
                        }
                    }
                    catch { ;}
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(Process_Excluded_Files) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            return lstExcludedFiles;
        }

        /// <summary>
        /// Flushes lstIncludedFiles to the catalog once it holds at least iScan_Rec_Per_Batch
        /// entries. It then raises that threshold according to how many transaction databases or
        /// SQL temp tables already exist, so early flushes are small and later ones are large.
        /// DB_OPERATIONS_IN_PROGRESS is true while a flush runs.
        /// </summary>
        private void Process_Data()
        {
            try
            {
                // No flushing after a cancel or a quota stop; pending entries stay in
                // lstIncludedFiles.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }

                // For backup types 1 and 2 outside the first incremental run, when no storage has
                // been created yet, the threshold drops to 1. This makes the very first call flush
                // immediately and create the first database or table.
                if (BackupSet_Info.BackupType == 1 || BackupSet_Info.BackupType == 2)
                {
                    if (!BackupSet_Info.Incremental_FirstTime)
                    {
                        if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                        {
                            if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0) { iScan_Rec_Per_Batch = 1; }
                        }
                        else
                        {
                            if (iTrans_DB_Count == 0) { iScan_Rec_Per_Batch = 1; }
                        }
                    }
                }

                log.WriteLog("=>OD=> iScan_Rec_Per_Batch - " + iScan_Rec_Per_Batch, LOG0, DEBUG_LOG, "S");
                log.WriteLog("=>OD=> iTrans_DB_Count - " + iTrans_DB_Count, LOG0, DEBUG_LOG, "S");

                // The threshold is compared before exclusions are removed, so the number actually
                // written can be below it.
                if (lstIncludedFiles.Count >= iScan_Rec_Per_Batch)
                {
                    DB_OPERATIONS_IN_PROGRESS = true;

                    //  Remove exclusions from Included record set
                   var lstFilter = lstIncludedFiles.Where(x => !lstExcludedFiles.Any(y => x.Filepath == y.Filepath)).ToList();
                    lstIncludedFiles = lstFilter;

                    if (lstFilter.Count > 0)
                    {
                        log.WriteLog("SQLTDB = > lstFilter - " + lstFilter.Count.ToString(), LOG3, SESSION_LOG, "S");
                        log.WriteLog("SQLTDB = > IsSQLTempDatabase - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
                        log.WriteLog("SQLTDB = > iScan_Rec_Per_Batch - " + iScan_Rec_Per_Batch.ToString(), LOG3, SESSION_LOG, "S");

                        bool bAppended = false;
                        // Types 1 and 2 outside the first incremental run copy the batch into
                        // lstFinalList and use the parameterless appenders. Every other case
                        // passes a copied list directly; bAppended marks which path ran.
                        if (BackupSet_Info.BackupType == 1 || BackupSet_Info.BackupType == 2)
                        {
                            if (!BackupSet_Info.Incremental_FirstTime)
                            {
                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    // The next threshold is keyed on the database and table
                                    // counter pair: (0,0) gives 500, (1,1) gives 1000, (1,2) gives
                                    // 5000, and any other pair gives
                                    // SQL_TempDB_MaxRecordsCountPerTable.
                                    if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)
                                    {
                                        log.WriteLog("SQLTDB = > 1", LOG3, SESSION_LOG, "S");
                                        Add_SQL_TempDB_Table();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog_Multicore();
                                        Update_BTemp_Table();
                                        iScan_Rec_Per_Batch = 500;
                                    }
                                    else if (DBConn.SQL_TempDB_DBCounter == 1 && DBConn.SQL_TempDB_TableCounter == 1)
                                    {
                                        log.WriteLog("SQLTDB = > 2", LOG3, SESSION_LOG, "S");
                                        Add_SQL_TempDB_Table();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog_Multicore();
                                        Update_BTemp_Table();
                                        iScan_Rec_Per_Batch = 1000;
                                    }
                                    else if (DBConn.SQL_TempDB_DBCounter == 1 && DBConn.SQL_TempDB_TableCounter == 2)
                                    {
                                        log.WriteLog("SQLTDB = > 3", LOG3, SESSION_LOG, "S");
                                        Add_SQL_TempDB_Table();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog_Multicore();
                                        Update_BTemp_Table();
                                        iScan_Rec_Per_Batch = 5000;
                                    }
                                    else
                                    {
                                        log.WriteLog("SQLTDB = > 4", LOG3, SESSION_LOG, "S");
                                        Add_SQL_TempDB_Table();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog_Multicore();
                                        Update_BTemp_Table();
                                        iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
                                    }
                                }
                                else
                                {
                                    // The count is read before gen_Trans_DB increments it, and
                                    // each flush creates a new .mdb. Trace: count 0 flushes into
                                    // _backup_1 with threshold 100; count 1 into _backup_2 with
                                    // 600; then 1600, 6600, 11600 and 40000. From count 6 onward
                                    // the threshold stays unchanged.
                                    if (iTrans_DB_Count == 0)
                                    {
                                        gen_Trans_DB();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog();
                                        iScan_Rec_Per_Batch = 100;
                                    }
                                    else if (iTrans_DB_Count == 1)
                                    {
                                        gen_Trans_DB();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog();
                                        iScan_Rec_Per_Batch = 600;
                                    }
                                    else if (iTrans_DB_Count == 2)
                                    {
                                        gen_Trans_DB();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog();
                                        iScan_Rec_Per_Batch = 1600;
                                    }
                                    else if (iTrans_DB_Count == 3)
                                    {
                                        gen_Trans_DB();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog();
                                        iScan_Rec_Per_Batch = 6600;
                                    }
                                    else if (iTrans_DB_Count == 4)
                                    {
                                        gen_Trans_DB();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog();
                                        iScan_Rec_Per_Batch = 11600;
                                    }
                                    else if (iTrans_DB_Count == 5)
                                    {
                                        gen_Trans_DB();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog();
                                        iScan_Rec_Per_Batch = 40000;
                                    }
                                    else
                                    {
                                        // Past six databases the threshold is left as it is, 40000
                                        // from the previous step.
                                        gen_Trans_DB();
                                        lstFinalList.AddRange(lstFilter);
                                        Append_Catalog();
                                    }
                                }
                                
                                bAppended = true;
                            }
                        }
                        if (!bAppended)
                        {
                            log.WriteLog("Process_Data(1) Multicore Enabled - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG0, SESSION_LOG, "S");
                            if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                            {
                                log.WriteLog("SQLTDB = > SQL_TempDB_DBCounter    - " + DBConn.SQL_TempDB_DBCounter.ToString(), LOG3, SESSION_LOG, "S");
                                log.WriteLog("SQLTDB = > SQL_TempDB_TableCounter - " + DBConn.SQL_TempDB_TableCounter.ToString(), LOG3, SESSION_LOG, "S");


                                if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)
                                {
                                    log.WriteLog("SQLTDB = > 1", LOG3, SESSION_LOG, "S");
                                    Add_SQL_TempDB_Table();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog_Multicore(tmpFL);
                                    Update_BTemp_Table();
                                    iScan_Rec_Per_Batch = 500;
                                }
                                else if (DBConn.SQL_TempDB_DBCounter == 1 && DBConn.SQL_TempDB_TableCounter == 1)
                                {
                                    log.WriteLog("SQLTDB = > 2", LOG3, SESSION_LOG, "S");
                                    Add_SQL_TempDB_Table();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog_Multicore(tmpFL);
                                    Update_BTemp_Table();
                                    iScan_Rec_Per_Batch = 1000;
                                }
                                else if (DBConn.SQL_TempDB_DBCounter == 1 && DBConn.SQL_TempDB_TableCounter == 2)
                                {
                                    log.WriteLog("SQLTDB = > 3", LOG3, SESSION_LOG, "S");
                                    Add_SQL_TempDB_Table();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog_Multicore(tmpFL);
                                    Update_BTemp_Table();
                                    iScan_Rec_Per_Batch = 5000;
                                }
                                else
                                {
                                    log.WriteLog("SQLTDB = > 4", LOG3, SESSION_LOG, "S");
                                    Add_SQL_TempDB_Table();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog_Multicore(tmpFL);
                                    Update_BTemp_Table();
                                    iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
                                }
                            }
                            else
                            {
                                // This path's thresholds go 1000, 5000, 40000 and then stay at
                                // 40000 for every later .mdb.
                                if (iTrans_DB_Count == 0)
                                {
                                    gen_Trans_DB();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog(tmpFL);
                                    iScan_Rec_Per_Batch = 1000;
                                }
                                else if (iTrans_DB_Count == 1)
                                {
                                    gen_Trans_DB();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog(tmpFL);
                                    iScan_Rec_Per_Batch = 5000;
                                }
                                else if (iTrans_DB_Count == 2)
                                {
                                    gen_Trans_DB();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog(tmpFL);
                                    iScan_Rec_Per_Batch = 40000;
                                }
                                else
                                {
                                    gen_Trans_DB();
                                    List<Included_Files> tmpFL = new List<Included_Files>();
                                    tmpFL.AddRange(lstFilter);
                                    Append_Catalog(tmpFL);
                                    iScan_Rec_Per_Batch = 40000;
                                }
                            }
                        }
                        // lstIncludedFiles was set to this same list object above, so both calls
                        // empty it; entries below the threshold are never cleared here.
                        lstFilter.Clear();
                        lstIncludedFiles.Clear();
                    }
                    // lstFinalList is cleared after every flush attempt, including when filtering
                    // left nothing to write.
                    lstFinalList.Clear();
                }
                // Reached only without an exception. An exception after the flag was raised leaves
                // DB_OPERATIONS_IN_PROGRESS true.
                DB_OPERATIONS_IN_PROGRESS = false;
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(Process_Data) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// gen_Trans_DB : Generates the next transaction database file from the template database.
        /// </summary>
        private void gen_Trans_DB()
        {
            string sDBName = "";
            try
            {
                // With the SQL temp database it does nothing, not even the counter increment.
                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                {
                    return;
                }
                else
                {
                    // The counter is incremented first, so file numbering starts at 1. The first
                    // call initializes the tracking store via gen_DBTemp, and later calls refresh
                    // counts via UpdateCount_DBTemp before the next file is made.
                    iTrans_DB_Count += 1;
                    if (iTrans_DB_Count == 1)
                    {
                        gen_DBTemp();
                    }
                    else
                    {
                        log.WriteLog("Calling UpdateCount_DBTemp() from gen_Trans_DB()", LOG3, SESSION_LOG, "S");
                        UpdateCount_DBTemp();
                    }

                    // For example, SetNameID 12, Next_Extension 3 and the third database give
                    // "12_3_backup_3.mdb".
                    sDBName = $"{BackupSet_Info.SetNameID}_{BackupSet_Info.Next_Extension}_backup_{iTrans_DB_Count.ToString()}.mdb";
                    

                    log.WriteLog("Reset Trans_DB : " + sDBName + ", Count - " + (Counter.Files_Inserted + Counter.Files_Inserted_Excp).ToString() + "(" + Counter.Files_Scanned.ToString() + ")", LOG2, SESSION_LOG, "S");

                    try
                    {
                        log.WriteLog("sTrans_DB_Folder - " + sTrans_DB_Folder, LOG3, SESSION_LOG, "S");
                        log.WriteLog("sDBName - " + sDBName, LOG3, SESSION_LOG, "S");

                        // A leftover file with the same name is deleted first, because File.Copy
                        // without the overwrite flag throws when the destination already exists.
                        if (File.Exists(AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder) + sDBName))
                        {
                            log.WriteLog("DELE(gTDB) - " + sDBName, LOG3, SESSION_LOG, "S");
                            File.Delete(AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder) + sDBName);
                        }
                    }
                    catch (Exception excp)
                    {
                        log.WriteLog("Excp 2.1 - " + excp.ToString(), LOG3, SESSION_LOG, "S");
                    }

                    try
                    {
                        log.WriteLog("sTrans_DB_Path - " + sTrans_DB_Path, LOG3, SESSION_LOG, "S");

                        // A missing template is only logged. The copy below then throws and is
                        // caught, and the existence check afterwards takes the failure branch.
                        if (!File.Exists(sTrans_DB_Path))
                        {
                            log.WriteLog("Transaction DB file not exists - " + sTrans_DB_Path, LOG3, SESSION_LOG, "S");
                        }

                        File.Copy(sTrans_DB_Path, AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder) + sDBName);
                    }
                    catch (Exception excp)
                    {
                        log.WriteLog("Excp 2.2 - " + excp.ToString(), LOG3, SESSION_LOG, "S");
                    }

                    // Success is judged by the target file existing. The connection string uses
                    // the Jet OLE DB provider with Mode=16, which is share-deny-none, and the new
                    // file is registered through Append_DBTemp.
                    if (File.Exists(AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder) + sDBName))
                    {
                        DBConn.ConnString_TransDB = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" +
                            AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder) + sDBName + "; Mode=16";

                        DBConn.Active_TransDB_Name = sDBName;
                        Append_DBTemp(sDBName);
                    }
                    else
                    {
                        // On failure the connection string and the active name are emptied, but
                        // iTrans_DB_Count stays incremented, so the next call moves on to the
                        // following number.
                        log.WriteLog("Transaction DB file not exists - " + sTrans_DB_Path, LOG3, SESSION_LOG, "S");
                        DBConn.ConnString_TransDB = "";
                        DBConn.Active_TransDB_Name = "";
                    }
                }
            }
            catch (Exception excp)
            {
                // Any unexpected exception also empties the connection string and the active name,
                // so no later step can keep using a half-made database.
                log.WriteLog("Excp(gen_Trans_DB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
                DBConn.ConnString_TransDB = "";
                DBConn.Active_TransDB_Name = "";
            }
        }

        #endregion
    }
}
