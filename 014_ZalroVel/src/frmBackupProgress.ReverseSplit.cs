/*
 * Selects files for the reverse-split path, registers them in the BBCatalog table and drives the
 * processing of their chunks from a timer. IsReverseSplitFile filters candidate paths by length,
 * non-ASCII characters and size bounds. UpdateBBCatalog resets or inserts the file's BBCatalog
 * row, queues an RSplit_Collection entry in the shared lstRSplit_Coll list and starts the
 * CallReverseSplit thread once. tmrRSplit_Elapsed polls lstRSplit_Coll and starts Process_RS_Data
 * for one SplitStatus 5 entry at a time, guarded by bRSplit_BB_InProgerss. Once every entry is
 * finished and the file scan has completed, it runs the VSS pass, the temp-count and audit updates
 * and the scan summary. Process_RS_Data handles the chunks of one file in up to two passes, then
 * clears its RSplit rows, marks its catalog row and sets the entry's SplitStatus to 6 or 7.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using BelraRix;
using RBSysLibNet82;
using RemoteExchClient;
using ScanLibrary;
using VssLibrary;
using Xceed.Zip;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Returns true only when all of these hold: reverse split is enabled, the path is at most
        /// 255 characters, its UTF-8 form is pure ASCII, the file exists, OverrideSplit is set, and
        /// the size lies between the megabyte threshold and MaxFileSplitSize. A MaxFileSplitSize of
        /// zero means no upper bound. Every rejected case yields false.
        /// </summary>
        bool IsReverseSplitFile(string sFilepath)
        {
            bool bRS = false;

            try
            {
                if (bReverseSplit)
                {
                    log.WriteLog("RS: Calling IsReverseSplitFile()  " + sFilepath, LOG3, SESSION_LOG, "S");
                    
                    // Over-long paths are rejected before any file-system call, and only the
                    // length is logged, not the path.
                    if(sFilepath.Length > 255)
                    {
                        log.WriteLog("RS: Longpath file - " + sFilepath.Length, LOG3, SESSION_LOG, "S");
                        bRS = false; 
                    }

                    //Check UniCode characters
                    else if (HasUnicodeChar(sFilepath))
                    {
                        log.WriteLog("RS: Has Unicode chars - " + sFilepath, LOG3, SESSION_LOG, "S");
                        bRS = false;
                    }
                    else if (Delimon.Win32.IO.File.Exists(sFilepath))
                    {
                        Delimon.Win32.IO.FileInfo f = null;
                        log.WriteLog("RS: SplitSizeBytes - " + BackupSetUp_INI_Info.SplitSizeBytes, LOG3, SESSION_LOG, "S");

                        f = new Delimon.Win32.IO.FileInfo(sFilepath);
                        // A MaxFileSplitSize of zero means there is no upper limit, so only the
                        // lower threshold applies. Example: rbSplitThreshold "100" gives 100 *
                        // 1024 * 1024 = 104857600 bytes, so a 150 MB file qualifies when
                        // OverrideSplit is set.
                        if (RKey.MaxFileSplitSize == 0)
                        {
                            long sThreshold = 0;
                            try
                            {
                                // rbSplitThreshold is in megabytes. If it cannot be converted, the
                                // exception is swallowed and the threshold stays 0, so every
                                // existing file passes the size test.
                                sThreshold = Convert.ToInt64(rbSplitThreshold) * 1024 * 1024;
                            }
                            catch { }

                            // Without OverrideSplit the file is never selected, whatever its size.
                            if (BackupSetUp_INI_Info.OverrideSplit)
                                if (f.Length >= sThreshold)
                                {
                                    bRS = true;
                                    log.WriteLog("RS: f.Length - " + f.Length, LOG3, SESSION_LOG, "S");
                                    log.WriteLog("RS: MaxFileSplitSize - " + RKey.MaxFileSplitSize, LOG3, SESSION_LOG, "S");
                                }
                        }
                        else if (f.Length <= RKey.MaxFileSplitSize)
                        {
                            // This is the same threshold test, applied only when the file is no
                            // larger than MaxFileSplitSize. Example: with a limit of 2147483648
                            // bytes and a 100 MB threshold, a 500 MB file is selected, while a 3
                            // GB file goes to the else branch below.
                            long sThreshold = 0;
                            try
                            {
                                sThreshold = Convert.ToInt64(rbSplitThreshold) * 1024 * 1024;
                            }
                            catch { }

                            if (BackupSetUp_INI_Info.OverrideSplit)
                                if (f.Length >= sThreshold)
                                {
                                    bRS = true;
                                    log.WriteLog("RS: f.Length - " + f.Length, LOG3, SESSION_LOG, "S");
                                    log.WriteLog("RS: MaxFileSplitSize - " + RKey.MaxFileSplitSize, LOG3, SESSION_LOG, "S");
                                }
                        }
                        else
                        {
                            // Files above MaxFileSplitSize are excluded, and both sizes are logged
                            // for diagnosis.
                            bRS = false;
                            log.WriteLog("RS: f.Length - " + f.Length, LOG3, SESSION_LOG, "S");
                            log.WriteLog("RS: MaxFileSplitSize - " + RKey.MaxFileSplitSize, LOG3, SESSION_LOG, "S");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged to the backup log, and the method returns whatever bRS
                // held at that point.
                log.WriteLog("RS: Excp(IsReverseSplitFile) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }

            log.WriteLog("RS: Check ReverseSplitFile - " + bRS.ToString(), LOG3, SESSION_LOG, "S");
            return bRS;
        }

        /// <summary>
        /// Encodes the string as UTF-8 and decodes those bytes as ASCII. Every byte above 127
        /// decodes to '?', so any non-ASCII character makes the result contain '?'. Example: "é"
        /// becomes the bytes C3 A9, which decode to "??", giving true. A literal '?' in the input
        /// also gives true, and an exception, such as from null input, gives false.
        /// </summary>
        bool HasUnicodeChar(string input)
        {
            try
            {
                byte[] ascStr = Encoding.UTF8.GetBytes(input);
                string rstr = Encoding.ASCII.GetString(ascStr);

                if (rstr.Contains("?"))
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Timer handler that advances the reverse-split work one step per tick. It checks whether
        /// all queued files are finished and, if so, runs the end-of-scan work. Otherwise it starts
        /// Process_RS_Data for the next entry whose SplitStatus is 5.
        /// </summary>
        void tmrRSplit_Elapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                log.WriteLog("RS: RSplit_BB_InProgerss - " + bRSplit_BB_InProgerss.ToString(), LOG3, SESSION_LOG, "S");
                log.WriteLog("RS: RSplit_BB_Completed  - " + bRSplit_BB_Completed.ToString(), LOG3, SESSION_LOG, "S");
                log.WriteLog("RS: lstRSplit_Coll.Count - " + lstRSplit_Coll.Count, LOG3, SESSION_LOG, "S");

                // Completion is judged only while no Process_RS_Data run is active, so an entry
                // that is mid-processing is never counted.
                if (bRSplit_BB_InProgerss == false)
                {
                    // Statuses above 5 (both 6 and 7 are set by Process_RS_Data) count as
                    // succeeded, 4 counts as failed and anything below 4 counts as pending. An
                    // entry at 5 falls into none of these, so it keeps the sum below Count and
                    // blocks completion. An empty list gives 0 + 0 == 0 and counts as finished.
                    int iSuccCount = lstRSplit_Coll.Count(item => item.SplitStatus > 5);
                    int iFailCount = lstRSplit_Coll.Count(item => item.SplitStatus == 4);
                    int iInPCount = lstRSplit_Coll.Count(item => item.SplitStatus <4);

                    // Example: with 3 entries at statuses 6, 7 and 4, the counts are 2 succeeded,
                    // 1 failed and 0 pending, so the sum 3 equals Count and completion is
                    // considered.
                    if (iInPCount == 0 && iSuccCount + iFailCount == lstRSplit_Coll.Count)
                    {
                        log.WriteLog("RS: iSuccCount - " + iSuccCount, LOG3, SESSION_LOG, "S");
                        log.WriteLog("RS: iFailCount - " + iFailCount, LOG3, SESSION_LOG, "S");

                        // Completion also needs FILE_SCAN_COMPLETED. Until that flag is set, this
                        // check repeats on later ticks.
                        if (FILE_SCAN_COMPLETED)
                        {
                            bRSplit_BB_Completed = true;
                        }
                        else
                        {
                            log.WriteLog("RS: FILE_SCAN_COMPLETED   - " + FILE_SCAN_COMPLETED.ToString(), LOG0, DEBUG_LOG, "S");
                        }
                    }
                    else
                    {
                        if (iInPCount > 0)
                        {
                            log.WriteLog("RS: iInPCount - " + iInPCount, LOG3, SESSION_LOG, "S");
                        }
                    }
                }

                // The end-of-scan block runs on the tick that sets bRSplit_BB_Completed. Disabling
                // the timer first stops further scheduled ticks, and this method never re-enables
                // it.
                if (bRSplit_BB_Completed == true)
                {
                    log.WriteLog("RS: RSplit_BB_Completed - " + bRSplit_BB_Completed.ToString(), LOG0, SESSION_LOG, "S");

                    tmrRSplit.Enabled = false;
                    Thread.Sleep(2000);

                    // Files in lstVSSFiles go through the 32-bit or 64-bit VSS routine that
                    // matches RKey.Is64Bit. A failure there is only logged, and the remaining
                    // steps still run.
                    if (lstVSSFiles != null && lstVSSFiles.Count > 0)
                    {
                        log.WriteLog("RS() VSS Files Count - " + lstVSSFiles.Count, LOG3, SESSION_LOG, "S");

                        if (RKey.Is64Bit)
                        {
                            log.WriteLog("VSS - 64Bit OS", LOG3, SESSION_LOG, "S");
                        }
                        else
                        {
                            log.WriteLog("VSS - 32Bit OS", LOG3, SESSION_LOG, "S"); 
                        }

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
                        catch (System.Exception ex)
                        {
                            log.WriteLog("Excp(VSS process) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                        }

                        log.WriteLog("RS() VSS Completed Files Count - " + lstVSSCompletedFiles.Count, LOG3, SESSION_LOG, "S");

                        // Each file in lstVSSCompletedFiles is then passed to
                        // process_DrateRel_File_Delimon with an empty parent directory string.
                        if (lstVSSCompletedFiles.Count > 0)
                        {
                            foreach (cFile file in lstVSSCompletedFiles)
                            {
                                string sSrcparentDir = "";
                                process_DrateRel_File_Delimon(sSrcparentDir, file);
                            }
                        }
                    }

                    // While ONEDRIVE_IN_PROGRESS is true, the count, audit and summary steps below
                    // are skipped, and this method does not re-enable the timer to retry them.
                    if (ONEDRIVE_IN_PROGRESS == false)
                    {
                        log.WriteLog("RS: ONEDRIVE_IN_PROGRESS - " + ONEDRIVE_IN_PROGRESS.ToString(), LOG3, SESSION_LOG, "S");

                        // IsScanCompleted is set before the count updates, so the check below is
                        // true unless those calls change it.
                        IsScanCompleted = true;

                        // The SQL temp-database mode refreshes its table with Update_BTemp_Table.
                        // Otherwise the counts are recomputed first and the zero-count records are
                        // checked after, in that order.
                        if(BackupSetUp_INI_Info.IsSQLTempDatabase)
                        {
                            Update_BTemp_Table();
                        }
                        else
                        {
                            log.WriteLog("Calling UpdateCount_DBTemp() from tmrRSplit_Elapsed()", LOG3, SESSION_LOG, "S");
                            UpdateCount_DBTemp();
                            Check_ZeroCountRecords_DBTemp();
                        }

                        if (IsScanCompleted)
                        {
                            // DB_Type 0 selects the MDB/OleDb path throughout this file, and other
                            // values use SqlClient. On the SQL side, temp data is cleared before
                            // the audit update, and any error from clearing is ignored.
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
                        
                        // Only the separator line depends on Files_Inserted. The two "Identified"
                        // lines after it are written in every case, and the session copy also
                        // shows Files_Scanned, for example "Identified 12(40) files to Transfer."
                        if (Counter.Files_Inserted > 0)
                        {
                            log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");

                        }
                            log.WriteLog("SCAN: Identified " + Counter.Files_Inserted.ToString() + " files to Transfer.", LOG0, BACKUP_LOG, "S");

                            log.WriteLog("SCAN: Identified " + Counter.Files_Inserted.ToString() + "(" + Counter.Files_Scanned.ToString() + ") files to Transfer.", LOG0, SESSION_LOG, "S");

                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                        log.WriteLog("Skipped files Count    : " + Counter.Files_Skipped.ToString(), LOG2, BACKUP_LOG, "S");
                        log.WriteLog("LongPath files Count   : " + Counter.LongPath_Files_Count.ToString(), LOG2, BACKUP_LOG, "S");
                        // The VSS count is logged only when it is nonzero, and the failed count is
                        // logged only within that case.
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
                            log.WriteLog("File Exceptions Count  : " + Counter.Files_Inserted_Excp.ToString(), LOG2, BACKUP_LOG, "S");
                        log.WriteLog("------------------------------------------------------------------------------------------", LOG2, BACKUP_LOG, "S");
                    }
                }

                // At most one Process_RS_Data thread runs at a time. The in-progress flag is set
                // before the thread starts, so later ticks skip this block until Process_RS_Data
                // clears it on one of its handled outcomes. Nothing new starts once completion has
                // been reached.
                if (bRSplit_BB_InProgerss == false && bRSplit_BB_Completed == false)
                {
                    int iCount1 = lstRSplit_Coll.Count(item => item.SplitStatus == 5);

                    if (iCount1 > 0)
                    {
                        bRSplit_BB_InProgerss = true;
                        // Each run handles a single entry, so any further SplitStatus 5 entries
                        // wait for later ticks. RS_Thread is the same field that UpdateBBCatalog
                        // assigns, so it holds whichever thread was started last.
                        RS_Thread = new Thread(() => Process_RS_Data());
                        RS_Thread.IsBackground = true;
                        RS_Thread.Start();
                    }
                    else
                    {
                        log.WriteLog("RS: SplitStatus = 5 data not found  ", LOG0, DEBUG_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("RS: RSplit_BB_InProgerss - " + bRSplit_BB_InProgerss.ToString(), LOG0, DEBUG_LOG, "S");
                    log.WriteLog("RS: RSplit_BB_Completed  - " + bRSplit_BB_Completed.ToString(), LOG0, DEBUG_LOG, "S");
                }
            }
            catch (System.Exception ex)
            {
                log.WriteLog("RS: Excp(tmrRSplit_Elapsed) => Ex : " + ex.Message, LOG0, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Registers a file for reverse split. A BBCatalog row for the current set and filename in
        /// Status 2 is reset to Status 0 with FileSize 0; otherwise a new Status 0 row is inserted.
        /// The row's BBCatID then goes into lstRSplit_Coll with SplitStatus 0 and the ODFileID and
        /// ODTempFilepath arguments. Failures are logged and never rethrown.
        /// </summary>
        void UpdateBBCatalog(string sFilepath, DateTime dtModifiedDate, string sODFileID= "", string sODTempFilepath ="")
        {
            string sBBQuery = "";
            bool bBB = false;
            long lBBCatID = 0;
            try
            {
                log.WriteLog("RS: Calling UpdateBBCatalog()...", LOG3, SESSION_LOG, "S");    
                
                if(string.IsNullOrEmpty(dtModifiedDate.ToString()))
                    {
                        try
                        {
                            dtModifiedDate = DateTime.UtcNow.ToUniversalTime();
                        }
                        catch { }
                }

                // The filename goes into this SELECT as a literal with its single quotes doubled,
                // so a'b.txt becomes 'a''b.txt'. SQL Server gets an N prefix so non-ASCII
                // characters survive, while DB_Type 0 uses a plain literal.
                if (DBConn.DB_Type == 0)
                {
                    sBBQuery = "SELECT BBCatID FROM BBCatalog WHERE [Status] = 2 AND SetNameID = " + BackupSet_Info.SetNameID + " AND [Filename] = '" + sFilepath.Replace("'", "''") + "'";
                }
                else
                {
                    sBBQuery = "SELECT BBCatID FROM BBCatalog WHERE [Status] = 2 AND SetNameID = " + BackupSet_Info.SetNameID + " AND [Filename] = N'" + sFilepath.Replace("'", "''") + "'";
                }

                log.WriteLog("RS: Query  " + sBBQuery, LOG3, SESSION_LOG, "S");

                DataTable dt = get_Data_MainDB(sBBQuery, "BBCatalog");
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        // A NULL BBCatID reads as 0, which the code below treats as not found.
                        lBBCatID = Convert.ToInt64(dt.Rows[0]["BBCatID"] == System.DBNull.Value ? 0 : Convert.ToInt64(dt.Rows[0]["BBCatID"]));
                        if (lBBCatID > 0)
                        {
                            sBBQuery = "UPDATE BBCatalog SET [Status] = 0, [FileSize] = 0 WHERE BBCatID = " + lBBCatID;
                            log.WriteLog("RS: BBQuery  " + sBBQuery, LOG3, SESSION_LOG, "S");

                            // bBB becomes true only when the UPDATE affects a row. If it affects
                            // none, the code falls through to the INSERT below even though a row
                            // was found.
                            int retCount = set_Data_MainDB(sBBQuery);
                            if (retCount > 0)
                            {
                                bBB = true;
                                log.WriteLog("RS: BBCatID - " + lBBCatID + "; Filename - " + sFilepath + "; Updated Successfully.", LOG0, SESSION_LOG, "S");
                            }
                        }
                        else
                        {
                            // A row whose id is zero or NULL is logged and then handled like a
                            // missing row, through the INSERT.
                            log.WriteLog("RS: BBCatID - " + lBBCatID + "; Filename - " + sFilepath + "; BBCatID is zero.", LOG0, SESSION_LOG, "S");
                        }
                    }
                    else
                    {
                        log.WriteLog("RS: File not exist in BBcatalog, Filename - " + sFilepath, LOG0, SESSION_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("RS: File not exist in BBcatalog, Filename - " + sFilepath, LOG0, SESSION_LOG, "S");
                }

                // This point is reached when no Status 2 row was found, or when the update changed
                // nothing. The INSERT is parameterized, so the path needs no quote doubling here.
                if (bBB == false)
                {
                    sBBQuery = "INSERT INTO [BBCATALOG] ([FileName], [SetNameID], [Status])  VALUES(@FileName, @SetNameID, @Status);";
                    log.WriteLog("RS: sBBQuery  " + sBBQuery, LOG3, SESSION_LOG, "S");

                    if (DBConn.DB_Type == 0)
                    {
                        // There are two separate retry budgets, each allowing up to
                        // MDB_RETRY_COUNT tries with an MDB_DELAY sleep between them. The first
                        // covers "placed in a state by user" errors and reopens the connection
                        // through the outer loop. The second covers locked-record errors and
                        // reruns the command on the same open connection.
                        int iMDB_RETRY_COUNT = 0;
                        int iMDB_RETRY_COUNT2 = 0;
                        bool bReconnect = true;

                        while (bReconnect)
                        {
                            bReconnect = false;

                            // Each reconnect builds a new OleDbConnection, and the finally block
                            // closes it before the outer loop decides whether to try again.
                            using (OleDbConnection DB_conn = new OleDbConnection(DBConn.ConnectionString))
                            {
                                try
                                {
                                    DB_conn.Open();

                                    bool bRetryCommand = true;
                                    while (bRetryCommand)
                                    {
                                        bRetryCommand = false;

                                        using (OleDbCommand command = new OleDbCommand(sBBQuery, DB_conn))
                                        {
                                            try
                                            {

                                                // OleDb binds parameters by position, not by name,
                                                // so these calls must stay in the same order as the
                                                // VALUES list.
                                                command.Parameters.AddWithValue("@FileName", sFilepath);
                                                command.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                                command.Parameters.AddWithValue("@Status", 0);

                                                int retCount = command.ExecuteNonQuery();
                                                if (retCount > 0)
                                                {
                                                    bBB = true;
                                                    log.WriteLog("RS: BBCatalog table updated.", LOG3, SESSION_LOG, "S");
                                                }
                                                else
                                                {
                                                    log.WriteLog("RS: BBCatalog table not updated.", LOG3, SESSION_LOG, "S");
                                                }
                                            }
                                            catch (System.Exception exp1)
                                            {
                                                // break leaves the command loop with bReconnect set.
                                                // The connection is then closed, and the outer while
                                                // opens a new one.
                                                if(exp1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                { 
                                                    if (iMDB_RETRY_COUNT < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iMDB_RETRY_COUNT++;
                                                        bReconnect = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(UpdateBBCatalog) - " + exp1.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }
                                                // continue restarts the inner while with a new
                                                // OleDbCommand on the same open connection.
                                                if (exp1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    if (iMDB_RETRY_COUNT2 < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iMDB_RETRY_COUNT2++;
                                                        bRetryCommand = true;
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(UpdateBBCatalog) - " + exp1.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }
                                                // This is reached only when no retry was taken.
                                                // These messages are stored in sScan_DBError and
                                                // written to the session info in addition to the
                                                // usual log lines.
                                                if (exp1.Message.ToString().ToLower().Contains("system resource exceeded") || exp1.Message.ToString().ToLower().Contains("unspecified error") || exp1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    sScan_DBError = exp1.Message.ToString();
                                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                                }
                                                

                                                log.WriteLog("Query - " + sBBQuery, LOG0, BACKUP_LOG, "S");
                                                log.WriteLog("RS: Excp(UpdateBBCatalog) - " + exp1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception exp1)
                                {
                                    // Failures while opening the connection, or outside the
                                    // command's own handler, use the reconnect budget. continue
                                    // jumps to the outer while after the finally block has closed
                                    // the connection.
                                    if (exp1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iMDB_RETRY_COUNT < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iMDB_RETRY_COUNT++;
                                            bReconnect = true;
                                            continue;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(UpdateBBCatalog) - " + exp1.ToString(), LOG0, BACKUP_LOG, "S");
                                        }                                    
                                    }
                                    if (exp1.Message.ToString().ToLower().Contains("system resource exceeded") || exp1.Message.ToString().ToLower().Contains("unspecified error") || exp1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sScan_DBError = exp1.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }
                                    log.WriteLog("Query - " + sBBQuery, LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("RS: Excp(UpdateBBCatalog) - " + exp1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                finally
                                {
                                    DB_conn.Close(); 
                                    DB_conn.Dispose();
                                }
                            }
                        }
                    }
                    else
                    {
                        // SQL Server inserts have no retry. Any failure is logged once, and bBB
                        // stays false.
                        using (SqlConnection DB_conn = new SqlConnection(DBConn.ConnectionString))
                        {
                            try
                            {
                                DB_conn.Open();

                                using (SqlCommand command = new SqlCommand(sBBQuery, DB_conn))
                                {
                                    try
                                    {
                                        command.Parameters.AddWithValue("@FileName", sFilepath);
                                        command.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                        command.Parameters.AddWithValue("@Status", 0);

                                        int retCount = command.ExecuteNonQuery();
                                        if (retCount > 0)
                                        {
                                            bBB = true;
                                            log.WriteLog("RS: BBCatalog table updated.", LOG3, SESSION_LOG, "S");
                                        }
                                        else
                                        {
                                            log.WriteLog("RS: BBCatalog table not updated.", LOG3, SESSION_LOG, "S");
                                        }
                                    }  
                                    catch (System.Exception exp)
                                    {
                                        log.WriteLog("Query - " + sBBQuery, LOG0, BACKUP_LOG, "S");
                                        log.WriteLog("RS: Excp(UpdateBBCatalog) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");

                                    }
                                    command.Dispose();
                                }
                            }
                            
                            catch (System.Exception exp1)
                            {
                                log.WriteLog("Query - " + sBBQuery, LOG0, BACKUP_LOG, "S");
                                log.WriteLog("RS: Excp(UpdateBBCatalog) - " + exp1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            finally
                            {
                                DB_conn.Close();
                                DB_conn.Dispose();
                            }
                        }
                    }
                }

                // This is reached only after the row was reset or inserted. A freshly inserted row
                // still has lBBCatID 0, so its id is read back by set, filename and Status 0.
                if (bBB == true)
                {
                    if (lBBCatID == 0)
                    {
                        if (DBConn.DB_Type == 0)
                        {
                            sBBQuery = "SELECT BBCatID FROM BBCatalog WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND [Filename] = '" + sFilepath.Replace("'", "''") + "' AND [Status] = 0";
                        }
                        else
                        {
                            sBBQuery = "SELECT BBCatID FROM BBCatalog WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND [Filename] = N'" + sFilepath.Replace("'", "''") + "' AND [Status] = 0";
                        }
                        log.WriteLog("RS: Query - " + sBBQuery, LOG3, SESSION_LOG, "S");
                        dt = get_Data_MainDB(sBBQuery, "BBCatalog");
                        if (dt != null)
                        {
                            if (dt.Rows.Count > 0)
                            {
                                lBBCatID = Convert.ToInt64(dt.Rows[0]["BBCatID"] == System.DBNull.Value ? 0 : Convert.ToInt64(dt.Rows[0]["BBCatID"]));
                            }
                        }
                    }

                    // If the id cannot be read back, no entry is queued. The thread start below
                    // still depends only on the list count.
                    if (lBBCatID > 0)
                    {
                        log.WriteLog("RS: lstRSplit_Coll.Count(B) - " + lstRSplit_Coll.Count, LOG3, SESSION_LOG, "S");

                        // New entries start at SplitStatus 0, which tmrRSplit_Elapsed counts as
                        // pending because it is below 4.
                        lstRSplit_Coll.Add(
                            new RSplit_Collection
                            {
                                BBCatID = lBBCatID,
                                OrigName = sFilepath,
                                SplitStatus = 0,
                                ModifiedDate = dtModifiedDate,
                                ODFileID = sODFileID,
                                ODTempFilepath = sODTempFilepath
                            }
                        );

                        log.WriteLog("RSplit file included. - " + sFilepath, LOG0, BACKUP_LOG, "S");
                        log.WriteLog("RSplit file included. - " + "[" + lBBCatID + "] " + "- " + sFilepath, LOG3, SESSION_LOG, "S");
                        log.WriteLog("RS: lstRSplit_Coll.Count(A) - " + lstRSplit_Coll.Count, LOG3, SESSION_LOG, "S");
                    }

                    // bRS_Start_SplitRoutine makes CallReverseSplit start only once, and this
                    // method never clears it, so later files only add to lstRSplit_Coll.
                    if (lstRSplit_Coll.Count > 0 && bRS_Start_SplitRoutine == false)
                    {
                        bRS_Start_SplitRoutine = true;
                        RS_Thread = new Thread(() => CallReverseSplit());
                        RS_Thread.IsBackground = true;
                        RS_Thread.Start();
                    }

                }
            }
            catch (System.Exception ex)
            {
                // Any unexpected error is logged to the backup log and is not rethrown.
                log.WriteLog("RS: Excp(UpdateBBCatalog) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Worker that tmrRSplit_Elapsed starts for one lstRSplit_Coll entry at SplitStatus 5. It
        /// processes each chunk in lstRSplit_Data and retries failed chunks once. On full success
        /// it deletes the file's RSplit rows, sets its BBCatalog row to Status 1 and sets the entry
        /// to SplitStatus 6; otherwise the entry gets 7. Each handled outcome clears
        /// bRSplit_BB_InProgerss so the timer can start the next entry.
        /// </summary>
        void Process_RS_Data()
        {
            long lBBCatID = 0;
            string lSplitLogInfo = "";
            bool bSecondTry = false;

            try
            {
                // Only the first entry at SplitStatus 5 is taken. If there is none, the flag is
                // cleared and the method ends.
                RSplit_Collection rsColl = lstRSplit_Coll.Select(x => x)
                                .Where(x => x.SplitStatus == 5).FirstOrDefault();

                if (rsColl != null)
                {
                    // get_RS_SplitData is called with this entry's BBCatID before lstRSplit_Data
                    // is read below.
                    get_RS_SplitData(rsColl.BBCatID);
                    lSplitLogInfo = "RS: BBCatID(" + rsColl.BBCatID + ") => ";
                    log.WriteLog("RS: Process_RS_Data() Start - " + rsColl.BBCatID, LOG3, SESSION_LOG, "S");

                    try
                    {
                        // A file named by ODTempFilepath is deleted before the chunks are
                        // processed, and any failure to delete it is ignored.
                        if (!String.IsNullOrEmpty(rsColl.ODTempFilepath))
                        { 
                            if (Delimon.Win32.IO.File.Exists(rsColl.ODTempFilepath))
                            {
                                log.WriteLog("RS: DELE - " + rsColl.ODTempFilepath, LOG0, DEBUG_LOG, "S");
                                Delimon.Win32.IO.File.Delete(rsColl.ODTempFilepath);
                            }
                        }
                    }
                    catch { }

                    if (lstRSplit_Data.Count > 0)
                    {
                        log.WriteLog(lSplitLogInfo + "Chunks Count - " + lstRSplit_Data.Count, LOG3, SESSION_LOG, "S");

                        //Update filecount in BBCatalog
                        string sBBQuery = "UPDATE BBCatalog SET [FileCount] = " + lstRSplit_Data.Count + " WHERE BBCatID = " + rsColl.BBCatID;

                        // FileCount is first set to the chunk count. If that UPDATE changes no
                        // row, the chunks are skipped, and the check below marks the entry 7
                        // unless every chunk already had Status 5.
                        if (set_Data_MainDB(sBBQuery) > 0)
                        {

                            // The loop makes at most two passes. The first pass sends each chunk
                            // not yet at Status 5; the second retries only those still short of 5,
                            // and the loop then ends either way. Example: with 4 chunks and 3 done
                            // after pass one, pass two retries the remaining one, and if it fails
                            // again it is logged and the entry ends at 7.
                            while (true)
                            {
                                foreach (var item in lstRSplit_Data)
                                {
                                    try
                                    {
                                        if (item.Status != 5)
                                        {
                                            lBBCatID = item.BBCatID;
                                            log.WriteLog(lSplitLogInfo + "RSplitID - " + item.RSplitID, LOG3, SESSION_LOG, "S");
                                            log.WriteLog(lSplitLogInfo + "SplitName - " + item.SplitName, LOG3, SESSION_LOG, "S");

                                            // item.Status is read again after this call, so a 5 at
                                            // that point is taken as success.
                                            Process_DrateRel_RS_File(item.SplitName, rsColl.BBCatID);

                                            log.WriteLog(lSplitLogInfo + "SplitID(" + item.RSplitID + ") => Status - " + item.Status, LOG3, SESSION_LOG, "S");

                                            // A chunk's file is deleted only once the chunk has
                                            // reached Status 5. A failed chunk is set to 2 and
                                            // kept for the second pass.
                                            if (item.Status == 5)
                                            {
                                                if (Delimon.Win32.IO.File.Exists(item.SplitName))
                                                    Delimon.Win32.IO.File.Delete(item.SplitName);
                                            }
                                            else
                                            {
                                                log.WriteLog(lSplitLogInfo + "SplitID(" + item.RSplitID + ") => Failed - " + item.SplitName, LOG3, SESSION_LOG, "S");
                                                item.Status = 2;
                                            }
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        log.WriteLog("RS: Excp(Process_RS_Data) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }

                                // If every chunk is at Status 5, the loop ends right away without
                                // a second pass.
                                if (lstRSplit_Data.Count == lstRSplit_Data.Count(item => item.Status == 5))
                                {
                                    break;
                                }
                                else
                                {
                                    if (bSecondTry == true)
                                    {
                                        foreach (var item in lstRSplit_Data)
                                        {
                                            if (item.Status != 5)
                                                log.WriteLog(lSplitLogInfo + "Failed => SplitID(" + item.RSplitID + ") => " + item.SplitName, LOG0, SESSION_LOG, "S");
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        bSecondTry = true;
                                    }
                                }
                                
                            }

                        }
                        else
                        {
                            log.WriteLog("RS: BBCatID - " + lBBCatID + "; Unable to update FileCount.", LOG0, SESSION_LOG, "S");
                        }

                        log.WriteLog(lSplitLogInfo + "BBStatus - " + "(" + lstRSplit_Data.Count + " - " + lstRSplit_Data.Count(item => item.Status == 5) + ")", LOG3, SESSION_LOG, "S");

                        // Success requires every chunk to be at Status 5. The RSplit rows deleted
                        // are those for lBBCatID, which is the BBCatID of the last chunk handled
                        // in the loop.
                        if (lstRSplit_Data.Count == lstRSplit_Data.Count(item => item.Status == 5))
                        {
                            sBBQuery = "DELETE FROM RSplit WHERE BBCatID = " + lBBCatID;

                            if (set_Data_MainDB(sBBQuery) > 0)
                            {
                                log.WriteLog(lSplitLogInfo + "RSplit records deleted.", LOG3, SESSION_LOG, "S");
                                
                                // The final FileCount comes from rsColl.SplitCount, replacing the
                                // chunk count written earlier. SplitStatus 6 is set even if this
                                // UPDATE changes no row.
                                sBBQuery = "UPDATE [BBCatalog] SET [Status] = 1, [FileCount] = " + rsColl.SplitCount + " WHERE BBCatID = " + lBBCatID;

                                if (set_Data_MainDB(sBBQuery) > 0)
                                {
                                    log.WriteLog(lSplitLogInfo + "BBCatalog Status updated.", LOG3, SESSION_LOG, "S");
                                }

                                rsColl.SplitStatus = 6;
                                log.WriteLog("RS: SplitStatus(6) Count - " + lstRSplit_Coll.Count(item => item.SplitStatus == 6), LOG3, SESSION_LOG, "S");

                            }
                            else
                            {
                                log.WriteLog(lSplitLogInfo + "Unable to RSplit records.", LOG0, SESSION_LOG, "S");
                                // If no RSplit row was deleted, the entry ends at 7, which
                                // tmrRSplit_Elapsed still counts among the finished statuses above
                                // 5.
                                rsColl.SplitStatus = 7;
                            }

                            // The flag is cleared after the delete attempt, whichever way it went.
                            bRSplit_BB_InProgerss = false;
                        }
                        else
                        {
                            log.WriteLog(lSplitLogInfo + "Draterel failed.", LOG0, SESSION_LOG, "S");
                            rsColl.SplitStatus = 7;
                            bRSplit_BB_InProgerss = false;
                        }
                    }
                    else
                    {
                        log.WriteLog(lSplitLogInfo + "No chunk data found.", LOG0, SESSION_LOG, "S");
                        rsColl.SplitStatus = 7;
                        bRSplit_BB_InProgerss = false;
                    }
                }
                else
                {
                    log.WriteLog("RS: No data in lstRSplit_Coll @Status 5", LOG0, SESSION_LOG, "S");
                    bRSplit_BB_InProgerss = false;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions outside the per-chunk handler are logged here. This path leaves
                // bRSplit_BB_InProgerss and the entry's SplitStatus as they were.
                log.WriteLog("RS: Excp(Process_RS_Data) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
    }

}
