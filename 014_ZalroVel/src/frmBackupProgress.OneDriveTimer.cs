/*
 * Drives OneDrive downloads from a timer tick. On each tick the handler does one of four things:
 * it stops on cancel, starts the next pending item from lstOneDrive_Coll, finishes the scan once
 * every item counts as downloaded or failed, or retries the connection. Items move through integer
 * Stage values, and counts recomputed from those stages decide which branch runs. While
 * ONEDRIVE_FILE_IN_PROGRESS is set, a tick starts nothing, so files go one at a time. On
 * completion the temp-table counts are updated, the backup audit is written for the MDB or SQL
 * database type, and a scan summary is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Runtime.Serialization.Formatters.Binary;
using System.Management;
using System.Timers;
using File = System.IO.File;

using BelraRix;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region OneDrive
        /// <summary>
        /// Handler for the tmrODrive timer's Elapsed event. Being async void, it hands control back
        /// at the first await, so the timer is not held up while a download runs;
        /// ONEDRIVE_FILE_IN_PROGRESS is what keeps later ticks from starting another file
        /// meanwhile.
        /// </summary>
        private async void tmrODrive_Elapsed(object source, ElapsedEventArgs e)
        {
            try
            {
                // A cancel request is checked first on every tick, so it takes effect before any
                // count or download. The comparison ignores case, so "cancel" or "Cancel" also
                // stop the timer.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    log.WriteLog("=>OD=> Cancelling backup...", LOG0, DEBUG_LOG, "S");
                    UpdateToolStripStatus("Cancelling backup...");

                    // Disabling the timer stops further ticks; no item's Stage is changed on
                    // cancel.
                    tmrODrive.Enabled = false;
                    return;
                }

                if (ONEDRIVE_CONNECTED == true)
                {
                    // While a file is in progress the tick does nothing else, which keeps
                    // downloads to one file at a time.
                    if (ONEDRIVE_FILE_IN_PROGRESS == false)
                    {
                        // Counts are recomputed from the Stage values on each tick rather than
                        // kept incrementally: stage 2 is counted as failed and stage 6 or higher
                        // as downloaded. For example, 10 items with 7 at stage 6, 2 at stage 2 and
                        // 1 at stage 3 give 10 selected, 7 downloaded, 2 failed and 1 at stage 3.
                        ONEDRIVE_SELECTED_COUNT = lstOneDrive_Coll.Count;
                        ONEDRIVE_FAILED_COUNT = lstOneDrive_Coll.Where(x => x.Stage == 2).Count();
                        ONEDRIVE_DOWNLOADED_COUNT = lstOneDrive_Coll.Where(x => x.Stage >= 6).Count();
                        ONEDRIVE_STAGE_3_COUNT = lstOneDrive_Coll.Where(x => x.Stage == 3).Count();
                        ONEDRIVE_RSplitFile_COUNT = lstOneDrive_Coll.Where(x => x.IsRSplitFile == true).Count();

                        log.WriteLog("=>OD=> lstOneDrive_Coll(tmrOD) - " + lstOneDrive_Coll.Count, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("=>OD=> ONEDRIVE_SELECTED_COUNT   - " + ONEDRIVE_SELECTED_COUNT, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("=>OD=> ONEDRIVE_DOWNLOADED_COUNT - " + ONEDRIVE_DOWNLOADED_COUNT, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("=>OD=> ONEDRIVE_FAILED_COUNT     - " + ONEDRIVE_FAILED_COUNT, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("=>OD=> ONEDRIVE_STAGE_3_COUNT   - " + ONEDRIVE_STAGE_3_COUNT, LOG0, DEBUG_LOG, "S");

                        // Pending stage-0 items take priority over the completion check, so the
                        // scan cannot be finished while any are left.
                        if (lstOneDrive_Coll.Where(x => x.Stage == 0).Count() > 0)
                        {
                            log.WriteLog("=>OD=> Phase-1", LOG0, DEBUG_LOG, "S");

                            ONEDRIVE_IN_PROGRESS = true;

                            // Takes the first stage-0 item in list order; only one file is started
                            // per tick.
                            OneDrive_Files OD_File = lstOneDrive_Coll.Where(x => x.Stage == 0).FirstOrDefault();
                            if (OD_File != null)
                            {
                                log.WriteLog("=>OD=> Phase-2", LOG0, DEBUG_LOG, "S");

                                // The flag is set before the await so that ticks arriving during
                                // the download see it and skip.
                                ONEDRIVE_FILE_IN_PROGRESS = true;
                                await DownloadFileFromOneDrive(OD_File);
                            }
                        }
                        else if (ONEDRIVE_SELECTED_COUNT == (ONEDRIVE_DOWNLOADED_COUNT + ONEDRIVE_FAILED_COUNT))
                        {
                            // Reached when no item is at stage 0 and selected equals downloaded
                            // plus failed. With the example above this is 10 against 9, so it is
                            // not reached until the stage-3 item moves on. Completion also waits
                            // for FILE_SCAN_COMPLETED, so the timer keeps ticking until that is
                            // true.
                            log.WriteLog("=>OD=> FILE_SCAN_COMPLETED(tmr) - " + FILE_SCAN_COMPLETED, LOG0, DEBUG_LOG, "S");

                            if (FILE_SCAN_COMPLETED == true)
                            {
                                tmrODrive.Enabled = false;
                                ONEDRIVE_IN_PROGRESS = false;

                                // Items flagged IsRSplitFile hold back the completion work here:
                                // the timer is already stopped, but IsScanCompleted is not set
                                // while any such item exists.
                                if (ONEDRIVE_RSplitFile_COUNT == 0)
                                {
                                    IsScanCompleted = true;

                                    log.WriteLog("=>OD=> IsScanCompleted     - " + IsScanCompleted, LOG0, DEBUG_LOG, "S");

                                    // With the SQL temp database the BTemp table is updated;
                                    // otherwise the DBTemp counts are refreshed and then
                                    // zero-count records are checked, in that order.
                                    if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                    {
                                        Update_BTemp_Table();
                                    }
                                    else
                                    {
                                        log.WriteLog("Calling UpdateCount_DBTemp() from tmrODrive_Elapsed()", LOG3, SESSION_LOG, "S");
                                        UpdateCount_DBTemp();

                                        Check_ZeroCountRecords_DBTemp();
                                    }

                                    // The audit update runs only if IsScanCompleted is still true
                                    // after the temp-table calls above.
                                    if (IsScanCompleted == true)
                                    {
                                        if (DBConn.DB_Type == (int)DBTYPE.MDB)
                                        {
                                            Scan_Update_BackupAudit_MDB();
                                        }
                                        else
                                        {
                                            // A failure while clearing BTemp data is swallowed so
                                            // that the SQL audit update below still runs.
                                            try
                                            {
                                                if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                                {
                                                    Clear_BTemp_Data();
                                                }
                                            }
                                            catch { }

                                            Scan_Update_BackupAudit_SQL();
                                        }
                                    }

                                    // The leading separator is written only when files were
                                    // inserted; the session-log line also carries the scanned
                                    // count in parentheses.
                                    if (Counter.Files_Inserted > 0)
                                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("SCAN: Identified " + Counter.Files_Inserted + " files to Transfer.", LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("SCAN: Identified " + Counter.Files_Inserted + "(" + Counter.Files_Scanned + ") files to Transfer.", LOG0, SESSION_LOG, "S");
                                    log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("Skipped files Count    : " + Counter.Files_Skipped, LOG2, BACKUP_LOG, "S");
                                    log.WriteLog("LongPath files Count   : " + Counter.LongPath_Files_Count, LOG2, BACKUP_LOG, "S");

                                    // VSS lines appear only when VSS was used, and the failed line
                                    // only when that count is above zero.
                                    if (Counter.VSS_Count > 0)
                                    {
                                        log.WriteLog("VSS files Count        : " + Counter.VSS_Count, LOG2, BACKUP_LOG, "S");

                                        if (Counter.VSS_Failed > 0)
                                            log.WriteLog("VSS failed Count       : " + Counter.VSS_Failed, LOG2, BACKUP_LOG, "S");
                                    }

                                    log.WriteLog("Excluded Files Count   : " + lstExcludedFiles.Count, LOG2, BACKUP_LOG, "S");
                                    log.WriteLog("Files Exclusions Count : " + lstFileExclusions.Count, LOG2, BACKUP_LOG, "S");

                                    if (Counter.Files_Inserted_Excp > 0)
                                        log.WriteLog("File Exceptions Count  : " + Counter.Files_Inserted_Excp, LOG2, BACKUP_LOG, "S");

                                    log.WriteLog("------------------------------------------------------------------------------------------", LOG2, BACKUP_LOG, "S");
                                }
                            }
                        }
                        else
                        {
                            // Reached when nothing is at stage 0 but some items are neither
                            // downloaded nor failed. Only stage-1 items are put back to 0, so the
                            // next tick picks them up again; items at other stages, such as 3, are
                            // logged but left as they are. In the example, the stage-3 item is
                            // logged and kept.
                            List<OneDrive_Files> lstDDrive = lstOneDrive_Coll.Where(x => x.Stage != 6).ToList();

                            if (lstDDrive != null)
                            {
                                foreach (OneDrive_Files Item in lstDDrive)
                                {
                                    log.WriteLog("=>OD=> Reset => [" + Item.Stage + "] - " + Item.Filepath, LOG0, DEBUG_LOG, "S");

                                    if (Item.Stage == 1)
                                        Item.Stage = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When not connected, an AADSTS70000 authentication error is handled as final,
                    // while any other state leads to reconnect attempts.
                    if (Error_Codes.OD_AUTH_ERROR_AADSTS70000 == true)
                    {
                        try
                        {
                            // The timer is stopped first, so this branch runs on a single tick.
                            tmrODrive.Enabled = false;

                            log.WriteLog("=> OneDrive not connected - Error: AADSTS70000", LOG0, SESSION_LOG, "S");

                            // Every item at stage 0, 1 or 2 is set to stage 2 and so counted as
                            // failed; items at stage 3 or above keep their stage. Recomputing the
                            // counts afterwards lets the same completion check as the connected
                            // branch decide whether to finish.
                            foreach (OneDrive_Files Item in lstOneDrive_Coll.Where(x => x.Stage < 3))
                            {
                                Item.Stage = 2;
                            }

                            ONEDRIVE_SELECTED_COUNT = lstOneDrive_Coll.Count;
                            ONEDRIVE_FAILED_COUNT = lstOneDrive_Coll.Where(x => x.Stage == 2).Count();
                            ONEDRIVE_DOWNLOADED_COUNT = lstOneDrive_Coll.Where(x => x.Stage >= 6).Count();
                            ONEDRIVE_STAGE_3_COUNT = lstOneDrive_Coll.Where(x => x.Stage == 3).Count();
                            ONEDRIVE_RSplitFile_COUNT = lstOneDrive_Coll.Where(x => x.IsRSplitFile == true).Count();

                            // The completion steps below repeat those of the connected branch; any
                            // exception in them ends in the empty catch of this block and is not
                            // logged.
                            if (ONEDRIVE_SELECTED_COUNT == (ONEDRIVE_DOWNLOADED_COUNT + ONEDRIVE_FAILED_COUNT))
                            {
                                log.WriteLog("=>OD=> FILE_SCAN_COMPLETED(tmr) - " + FILE_SCAN_COMPLETED, LOG0, DEBUG_LOG, "S");

                                if (FILE_SCAN_COMPLETED == true)
                                {
                                    tmrODrive.Enabled = false;
                                    ONEDRIVE_IN_PROGRESS = false;

                                    if (ONEDRIVE_RSplitFile_COUNT == 0)
                                    {
                                        IsScanCompleted = true;

                                        log.WriteLog("=>OD=> IsScanCompleted     - " + IsScanCompleted, LOG0, DEBUG_LOG, "S");

                                        if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                        {
                                            Update_BTemp_Table();
                                        }
                                        else
                                        {
                                            log.WriteLog("Calling UpdateCount_DBTemp() from tmrODrive_Elapsed()", LOG3, SESSION_LOG, "S");
                                            UpdateCount_DBTemp();
                                            Check_ZeroCountRecords_DBTemp();
                                        }

                                        if (IsScanCompleted == true)
                                        {
                                            if (DBConn.DB_Type == (int)DBTYPE.MDB)
                                            {
                                                Scan_Update_BackupAudit_MDB();
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                                    {
                                                        Clear_BTemp_Data();
                                                    }
                                                }
                                                catch { }
                                                Scan_Update_BackupAudit_SQL();
                                            }
                                        }

                                        if (Counter.Files_Inserted > 0)
                                            log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                                        log.WriteLog("SCAN: Identified " + Counter.Files_Inserted + " files to Transfer.", LOG0, BACKUP_LOG, "S");
                                        log.WriteLog("SCAN: Identified " + Counter.Files_Inserted + "(" + Counter.Files_Scanned + ") files to Transfer.", LOG0, SESSION_LOG, "S");
                                        log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                                        log.WriteLog("Skipped files Count    : " + Counter.Files_Skipped, LOG2, BACKUP_LOG, "S");
                                        log.WriteLog("LongPath files Count   : " + Counter.LongPath_Files_Count, LOG2, BACKUP_LOG, "S");

                                        if (Counter.VSS_Count > 0)
                                        {
                                            log.WriteLog("VSS files Count        : " + Counter.VSS_Count, LOG2, BACKUP_LOG, "S");

                                            if (Counter.VSS_Failed > 0)
                                                log.WriteLog("VSS failed Count       : " + Counter.VSS_Failed, LOG2, BACKUP_LOG, "S");
                                        }

                                        log.WriteLog("Excluded Files Count   : " + lstExcludedFiles.Count, LOG2, BACKUP_LOG, "S");
                                        log.WriteLog("Files Exclusions Count : " + lstFileExclusions.Count, LOG2, BACKUP_LOG, "S");

                                        if (Counter.Files_Inserted_Excp > 0)
                                            log.WriteLog("File Exceptions Count  : " + Counter.Files_Inserted_Excp, LOG2, BACKUP_LOG, "S");

                                        log.WriteLog("------------------------------------------------------------------------------------------", LOG2, BACKUP_LOG, "S");
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // OD_Minute_Counter paces reconnects. The first unconnected tick (counter
                        // 1) connects at once, and ticks 2 to 49 only wait. At 50 the counter
                        // drops to 2 before connecting again, so later attempts come every 48
                        // ticks.
                        OD_Minute_Counter++;
                        if (OD_Minute_Counter == 1)
                        {
                            ConnectToOneDrive();
                        }

                        if (OD_Minute_Counter >= 50)
                        {
                            OD_Minute_Counter = 2;

                            log.WriteLog("=> OneDrive not connected", LOG0, DEBUG_LOG, "S");

                            ConnectToOneDrive();
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                // Any other exception, including one from the awaited download, is logged to the
                // debug log and ends the tick; the timer's enabled state is not changed here.
                log.WriteLog("Excp(tmrODrive_Elapsed) - " + excp.Message.ToString(), LOG0, DEBUG_LOG, "S");
            }
        }

        #endregion
    }
}
