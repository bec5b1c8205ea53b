// The stage drivers and helpers of the backup session that the first commit wires or calls but does not hold, written
// from their callers and from the state the existing stages leave for each other: Start_Scan (started by
// tmrStartScan_Tick), the transfer and sync timers, the database, status and file helpers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress
    {
        #region Scan

        /// <summary>
        /// The scan thread of a fresh run: schedule, first-run check, next subfolder, the set's log header and audit row, the
        /// set's exclusions (its WILDCARDS and type rows, then its Status 1 rows), then the
        /// plugins (with their final update) when the set holds ADDED_PLUGINS rows, else the files. Both end with
        /// IsScanCompleted, and bPrepTmr hands the catalog to tmrPrep_Tick.
        /// </summary>
        private void Start_Scan()
        {
            log.WriteLog("Calling Start_Scan()...", LOG3, SESSION_LOG, "S");
            try
            {
                if (string.IsNullOrEmpty(DBConn.DBTempName)) DBConn.DBTempName = "DBTemp.mdb";
                // a fresh session drops the set's unfinished one, as get_BackupSetUpINI_Info drops the SQL temp databases
                // (Drop_SQLTempDB): its transaction databases go, and Resume Last with them (this session selects their files again)
                foreach (string sOld in Directory.Exists(DBConn.DBTempPath) ? Directory.GetFiles(DBConn.DBTempPath, BackupSet_Info.SetNameID + "_*.mdb") : new string[0])
                {
                    try { File.Delete(sOld); log.WriteLog("DELE(unfinished) - " + Path.GetFileName(sOld), LOG2, SESSION_LOG, "S"); }
                    catch (Exception ex) { log.WriteLog("Excp(Start_Scan) - " + ex.Message, LOG0, SESSION_LOG, "S"); }
                }
                // and the last session's info (a stopped one's too): RCDProcess makes this session's own where there is none
                File.Delete(AppendBS(gsClientPath) + "%session$info.ini");
                get_Schedule_Info();
                get_Next_SubFolder();
                // the session's backup log is named by its date and extension, as rbClient's Backup Logs looks for it, before the
                // session writes to it; the synchronization and a resume of the session write on in it (NP_BackupLog, a name in the log folder)
                string sBackupLog = DateTime.Now.ToString("yyyyMMdd") + BackupSet_Info.Next_Extension + ".log";
                LogWriter.BACKUP_LOG_PATH = AppendBS(RKey.LOGFolder) + sBackupLog;
                SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "NP_BackupLog", sBackupLog);
                check_Incremental_FirstTime();
                log_BackupSet_Info();
                // the session's BackupAudit row, as the plugin and virtual-machine paths write it
                if (bSetAudit == false) set_Backup_Audit();
                BackupAudit.PatchThreshold = Sch_Prop.PatchThreshold;
                BackupAudit.PatchNumber = Sch_Prop.PatchNumber;
                BackupAudit.FileSelection = Sch_Prop.FileSelection;
                UpdateToolStripStatus("Scanning in progress...");
                get_Other_Exclusions();
                get_ExcludedFiles();

                string sRows = "SELECT ID FROM BackupSet WHERE Status = 2 AND SetNameID = " + BackupSet_Info.SetNameID + " AND FilePath ";
                DataTable dt = RBScanningDAL.get_Data(sRows + "= 'ADDED_PLUGINS'", "Plugins");
                bool bPlugins = dt != null && dt.Rows.Count > 0;
                if (bPlugins) get_Included_Plugins();
                // the set's files and folders after its plug-ins (get_IncludedFiles ends the scan, after any OneDrive
                // downloads); a set of plug-ins alone ends with Scan_Final_Update
                dt = bPlugins ? RBScanningDAL.get_Data(sRows + "<> 'ADDED_PLUGINS'", "Include") : null;
                if (!bPlugins || (dt != null && dt.Rows.Count > 0))
                    get_IncludedFiles();
                else
                    Scan_Final_Update();
                bPrepTmr = true;
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Start_Scan) - " + ex.Message, LOG0, SESSION_LOG, "S");
                IsScanCompleted = true;
            }
        }

        /// <summary>The catalog append of one batch of scanned files (they pass through lstFinalList).</summary>
        private void Append_Catalog(List<Included_Files> lstBatch)
        {
            lstFinalList = lstBatch;
            Append_Catalog();
        }

        /// <summary>Every file under an included path (or the path itself when it is a file; a drive as DISKDRIVE\&lt;root&gt;, as
        /// get_InclList_ForLogs reads it), not yet excluded; an excluded folder (Process_Excluded_Files' list, matched as
        /// enum_Files_Delimon matches a file, in '\\' form) and a junction (whose files enum_Files_Delimon skips) are not entered.</summary>
        private List<Included_Files> EnumFiles_Included(string sData)
        {
            if (sData.StartsWith("DISKDRIVE\\")) sData = sData.Substring(10);
            if (File.Exists(sData))
                enum_Files_Delimon(sData, true, true);
            else if (Directory.Exists(sData))
            {
                Stack<string> dirs = new Stack<string>();
                dirs.Push(sData);
                while (dirs.Count > 0 && sBackupProgressStatus.ToUpper() != "CANCEL")
                {
                    string sDir = dirs.Pop();
                    if (lstExcludedFolders.Any(x => sDir.Replace('/', '\\').ToLower().Contains(x.ToLower()))) { log.WriteLog("SKIPPED(Folder excluded) - " + sDir, LOG0, BACKUP_LOG, "S"); continue; }
                    enum_Files_Delimon(sDir, false, true);
                    try
                    {
                        foreach (string d in Directory.GetDirectories(sDir).Where(x => !File.GetAttributes(x).HasFlag(FileAttributes.ReparsePoint)).Reverse()) dirs.Push(d);
                    }
                    catch (Exception ex) { log.WriteLog("SKIPPED(Folder) - " + sDir + " - " + ex.Message, LOG0, BACKUP_LOG, "S"); }
                }
            }
            else
                log.WriteLog("SKIPPED(Not found) - " + sData, LOG0, BACKUP_LOG, "S");
            return lstIncludedFiles;
        }

        /// <summary>Every file under an excluded path, added to lstExcludedFiles.</summary>
        private List<Excluded_Files> EnumFiles_Exclude(string sData)
        {
            if (File.Exists(sData))
                enum_Files_Delimon(sData, true, false);
            else if (Directory.Exists(sData))
                foreach (string d in new[] { sData }.Concat(Directory.GetDirectories(sData, "*", SearchOption.AllDirectories)))
                    enum_Files_Delimon(d, false, false);
            return lstExcludedFiles;
        }

        #endregion

        #region Transfer and sync

        private string sTransferDBName = "";
        private bool bTransferRunning, bResumeConnected;
        private readonly Stopwatch swTransferPoll = Stopwatch.StartNew();

        /// <summary>
        /// The transfer driver: while bTransTmr holds it sends the prepared transaction databases one by one through
        /// VelreVel's upload loop (ST_TempdbNameforTransfer picks the next; a fully prepared one, '2', becomes '4' once
        /// sent) and copies the loop's counters. ST_TempdbNameforTransfer starts CallSyncProcess when nothing is left
        /// after preparation. A disconnect reconnects on the next tick.
        /// </summary>
        private void tmrTransfer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!bTransTmr || !IsTransStart || objTransfer == null || isTransCompleted) return;
                // a running upload loop waits while it reads "Pause" and goes on at "Resume"
                objTransfer.BackupProgressStatus = sBackupProgressStatus;
                if (sBackupProgressStatus.ToLower() == "pause") return;
                objTransfer.isPrepCompleted = IsPrepCompleted;
                if (bTransferRunning)
                {
                    intTotalFilesTransferred = objTransfer.FilesTransferred;
                    lngTraTotOrigSize = objTransfer.BytesTransferred;
                    lngTraTotPrepSize = objTransfer.BytesPrepared;
                    intErrorCount = (int)objTransfer.FilesNotTransferred;
                    if (objTransfer.ST_TransferStatus == "") return;
                    bTransferRunning = false;
                    log.WriteLog("Transfer of " + sTransferDBName + " - " + objTransfer.ST_TransferStatus, LOG3, SESSION_LOG, "T");
                    // a loop that read "Cancel" ended early and marked the databases it left '5' (not sent): that stays
                    if (objTransfer.ST_TransferStatus == "Completed" && ST_PrepStatus == "2" && sBackupProgressStatus.ToUpper() != "CANCEL")
                        Updates_DBTemp("UPDATE [DBNames] SET [Status] = '4' WHERE [DBName] = '" + EscapeDBTempValue(sTransferDBName) + "'");
                }
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    isTransCompleted = true;
                    CallSyncProcess();
                    return;
                }
                // a fresh run can connect (tmrStartScan_Tick) before its scan thread names the session folder
                // (get_Next_SubFolder): it connects again, so that the folder is made and RCDProcess lets preparation begin
                if (!IsResumeLast && !IsDirExist && !string.IsNullOrEmpty(BackupSet_Info.Next_Extension) && swTransferPoll.ElapsedMilliseconds >= 1000)
                {
                    swTransferPoll.Restart();
                    ConnectServerFTP();
                }
                // the list of transaction databases is read at most once a second, once preparation has begun, or is over and so
                // is the scan (th_Main stopped): a Full Image catalogued at its destination (Append_Catalog_BMR) marks preparation
                // over while the scan runs, and ST_TempdbNameforTransfer then took the database its end counts for all sent
                if ((string.IsNullOrEmpty(sPrepTempDBName) && !(IsPrepCompleted && th_Main?.ThreadState == System.Threading.ThreadState.Stopped)) || swTransferPoll.ElapsedMilliseconds < 1000) return;
                swTransferPoll.Restart();
                if (objTransfer.ST_TransferStatus == "Disconnected" && !ConnectServerFTP()) return;
                // a resumed run connects here: tmrStartScan_Tick connects only a fresh run
                if (IsResumeLast && !bResumeConnected && !(bResumeConnected = ConnectServerFTP())) return;
                string sName = ST_TempdbNameforTransfer();
                if (string.IsNullOrEmpty(sName)) return;
                sTransferDBName = sName;
                objTransfer.SR_TempDBLocation = AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder);
                objTransfer.SR_TempDBName = sName;
                objTransfer.ST_DBTempConnString = DBConn.ConnString_DBTemp;
                bTransferRunning = objTransfer.TransferProcess();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(tmrTransfer_Tick) - " + ex.Message, LOG0, SESSION_LOG, "T");
            }
        }

        /// <summary>
        /// The end of the session, once CallSyncProcess enabled it: sync/purge on the server, the final BackupAudit row,
        /// the catalog, logs and session info sent, then the window reports completion (and ends when asked to).
        /// </summary>
        private void tmrSynch_Tick(object sender, EventArgs e)
        {
            tmrSynch.Enabled = false;
            // the end's status and figures stay: CallSyncProcess stops tmr_Progress only when every file was sent
            tmr_Progress.Enabled = false;
            log.WriteLog("Calling tmrSynch_Tick()...", LOG3, SESSION_LOG, "T");
            try
            {
                if (IsServerBackup && sBackupProgressStatus.ToUpper() != "CANCEL" && !bSessionQuotaLimitReached)
                {
                    NSync_Progress = "Started";
                    objRBSyncPurge.Start_Sync(BackupSet_Info.SetNameID, BackupSet_Info.Next_Extension);
                    NSync_Progress = "Completed";
                }
                if (DBConn.DB_Type == 0) Update_BackupAudit_MDB(""); else Update_BackupAudit_SQL("");
                UpdateToolStripStatus("Compressing Catalog...");
                // the transfer stage dropped objTransfer; the catalog send uses it (as tmr_Progress_Tick makes it on first use)
                if (objTransfer == null) ServerTransfer_For_SendDB();
                if (IsCloudBackup && !IsServerBackup) Send_Catalog_Cloud(); else Send_Catalog();
                // the catalog copy, encrypted in place (no zip any more), leaves the temp folder once sent, as Send_Catalog_Cloud's
                // does: a resumed session of the same extension zips its own copy under that name
                if (File.Exists(sEncryptedFilepath)) File.Delete(sEncryptedFilepath);
                ST_TransCompleted = true;
                bool bCancelled = sBackupProgressStatus.ToUpper() == "CANCEL";
                UpdateToolStripStatus(bCancelled ? "Backup cancelled." : "Backup completed.");
                log.WriteLog((bCancelled ? "Backup cancelled - " : "Backup completed - ") + BackupSet_Info.BackupSetName, LOG0, BACKUP_LOG, "T");
                // View Logs (get_Exception_Info) with the count of the session's exceptions
                lnkViewLogs.Text = "Exception(s): " + RBScanningDAL.get_Data("SELECT [ID] FROM [BackupAuditLog] WHERE [SetNameID] = ? AND [Extension] = ?", "BackupAuditLog",
                    BackupSet_Info.SetNameID, BackupSet_Info.Next_Extension.Replace("/", "")).Rows.Count;
                lnkViewLogs.Visible = true;
                // the window's own close path (btnCancel_Click once lblClose reads "Close") ends the process
                lblClose.Text = "Close";
                if (chkCloseBackupFinish.Checked) btnCancel_Click(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(tmrSynch_Tick) - " + ex.Message, LOG0, SESSION_LOG, "T");
            }
        }

        /// <summary>The BackupAudit row of the run at its end.</summary>
        private void UpdateBackupStatus()
        {
            // CallSyncProcess (which then stops tmr_Progress, or tmrSynch_Tick does) comes up to a second after the last progress tick: one more tick
            // brings the window's figures and the BA_ counters to the session's end values before its row is closed (Status 6
            // rows are not written again)
            tmr_Progress_Tick(this, EventArgs.Empty);
            if (DBConn.DB_Type == 0) Update_BackupAudit_MDB(""); else Update_BackupAudit_SQL("");
        }

        /// <summary>Refreshes the session figures and its completion in %session$info.ini before it is sent.</summary>
        private void SessionInfoUpdate()
        {
            try
            {
                INIFile ini = new INIFile(AppendBS(gsClientPath) + "%session$info.ini");
                ini.IniWriteValue("Session", "SetID", BackupSet_Info.SetNameID.ToString());
                ini.IniWriteValue("Session", "SetName", BackupSet_Info.BackupSetName);
                ini.IniWriteValue("Session", "Ext", BackupSet_Info.Next_Extension);
                ini.IniWriteValue("Session", "FilesSelected", Counter.Files_Inserted.ToString());
                ini.IniWriteValue("Session", "BytesSelected", Counter.Bytes_Inserted.ToString());
                ini.IniWriteValue("Session", "FilesTransferred", intTotalFilesTransferred.ToString());
                ini.IniWriteValue("Session", "BytesTransferred", lngTraTotOrigSize.ToString());
                ini.IniWriteValue("Session", "FilesNotTransferred", intErrorCount.ToString());
                ini.IniWriteValue("Session", "BytesNotTransferred", lngTraErrOrigSize.ToString());
                ini.IniWriteValue("Session", "Elapsed", sw1.Elapsed.ToString(@"d\:hh\:mm\:ss"));
                // completed when its row is closed (6), not when cancelled (Resume Last sends the rest)
                ini.IniWriteValue("Session", "Completed", (BA_Status == 6).ToString());
            }
            catch (Exception ex) { log.WriteLog("Excp(SessionInfoUpdate) - " + ex.Message, LOG0, SESSION_LOG, "T"); }
        }

        /// <summary>Stops the run: the stages see "Cancel" and end; plugin helpers are stopped.</summary>
        private void CancelBackup()
        {
            sBackupProgressStatus = "Cancel";
            rbCompress.xzip.BackupStatus = "Cancel";
            FindKillProcess("rbVMBackup");
            UpdateToolStripStatus("Cancelling backup...");
        }

        #endregion

        #region Status

        /// <summary>Shows a status line from any thread.</summary>
        private void UpdateToolStripStatus(string sStatus)
        {
            try
            {
                if (StatuslblBackup.InvokeRequired) StatuslblBackup.BeginInvoke(new Action(() => StatuslblBackup.Text = sStatus));
                else StatuslblBackup.Text = sStatus;
            }
            catch (Exception) { }
        }

        /// <summary>Records a catalog database error of the run in the session info and the log.</summary>
        private void WriteBackupErrorinSessioninfo(string sError)
        {
            log.WriteLog("DB error - " + sError, LOG0, BACKUP_LOG, "S");
            try { new INIFile(AppendBS(gsClientPath) + "%session$info.ini").IniWriteValue("Session", "BackupError", sError); }
            catch (Exception) { }
        }

        /// <summary>Logs a file of a snapshot (VSS) backup that could not be stored, with its code.</summary>
        private void WriteExcp_VSS(string sFilepath, string sError, long lCode)
        {
            log.WriteLog("VSS(" + lCode + ") - " + sFilepath + " - " + sError, LOG0, BACKUP_LOG, "S");
            Append_BackupAuditLog(sFilepath, sError, (int)lCode, 0);
        }

        private void InitializeCounters()
        {
            Counter.Files_Inserted = 0;
            Counter.Files_Inserted_Excp = 0;
            Counter.Files_Scanned = 0;
            Counter.Bytes_Inserted = 0;
            try
            {
                pccpuusage = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                theCurrentProcessCPUCounter = new PerformanceCounter("Process", "% Processor Time", Process.GetCurrentProcess().ProcessName);
                thecurrentprocessmemory = new PerformanceCounter("Process", "Working Set - Private", Process.GetCurrentProcess().ProcessName);
            }
            catch (Exception) { }
        }

        private void GetComputerName() => RKey.ComputerName = Environment.MachineName;

        private void check_64Bit() => RKey.Is64Bit = Environment.Is64BitOperatingSystem;

        /// <summary>The theme colours of the window (ngcolors.ini).</summary>
        private void ControlStyle()
        {
            try
            {
                pnltopPanel.BackColor = colors.BACK_COLOR_RGB;
                lblBackupSetName.ForeColor = colors.FORE_COLOR_RGB;
                lblBackupSet.ForeColor = colors.FORE_COLOR_RGB;
            }
            catch (Exception) { }
        }

        #endregion

        #region Database helpers

        /// <summary>A read on the main catalog (get_Data_MainDB).</summary>
        private DataTable Get_Data(string sQuery) => get_Data_MainDB(sQuery, "Data");

        /// <summary>A write on the main catalog (set_Data_MainDB).</summary>
        private int Set_Data(string sQuery) => set_Data_MainDB(sQuery);

        /// <summary>A read on the SQL Server temp database.</summary>
        private DataTable Get_Data_SQLTemp(string sQuery)
        {
            DataTable dt = new DataTable();
            SQL_TempDB_ConnectionString();
            using (SqlConnection con = new SqlConnection(DBConn.SQL_TempDB_ConnString))
            using (SqlDataAdapter da = new SqlDataAdapter(sQuery, con))
                da.Fill(dt);
            return dt;
        }

        /// <summary>The catalog-shaped tables the SQL temp database works with: BCatalogDflt (template) and BTemp (its tables).</summary>
        private void Add_Dynamic_Table(string sTableName)
        {
            DataTable dt = get_Data_MainDB("SELECT TOP 1 * FROM [" + sTableName + "]", sTableName);
            if (dt != null) return;
            if (sTableName == "BTemp")
                set_Data_MainDB("CREATE TABLE [BTemp]([SNo] BIGINT IDENTITY(1,1) NOT NULL, [DBName] VARCHAR(50), [TableName] VARCHAR(50), [ID_From] BIGINT, [ID_To] BIGINT, [RecordsCount] BIGINT, [RecordsSize] BIGINT, [Status] INT, [SetID] INT, [Extension] VARCHAR(10))");
            else
                set_Data_MainDB("SELECT TOP 0 *, CAST(0 AS INT) AS IsScan, CAST(0 AS INT) AS IsPrep, CAST(0 AS INT) AS IsTrans INTO [" + sTableName + "] FROM [Catalog]");
        }

        /// <summary>Opens (creating as needed) the SQL temp table the scan writes to: DBConn.SQL_TempDB_TableName + counter.</summary>
        private void Add_SQL_TempDB_Table()
        {
            try
            {
                SQL_TempDB_ConnectionString();
                string sTable = DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter;
                using (SqlConnection con = new SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    con.Open();
                    using (SqlCommand cmd = new SqlCommand("IF OBJECT_ID('" + sTable.Replace("'", "''") + "') IS NULL SELECT TOP 0 * INTO [" + sTable + "] FROM [" + DBConn.DB_Name_SQL + "].[dbo].[BCatalogDflt]", con))
                        cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex) { log.WriteLog("Excp(Add_SQL_TempDB_Table) - " + ex.Message, LOG0, SESSION_LOG, "S"); }
        }

        /// <summary>Records the current SQL temp table of the set and its row count in BTemp.</summary>
        private void Update_BTemp_Table()
        {
            try
            {
                string sTable = DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter;
                using (SqlConnection con = new SqlConnection(DBConn.ConnectionString))
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand("UPDATE [BTemp] SET [RecordsCount] = @Records WHERE [SetID] = @SetID AND [DBName] = @DBName AND [TableName] = @TableName; " +
                        "IF @@ROWCOUNT = 0 INSERT INTO [BTemp]([SetID], [Extension], [DBName], [TableName], [RecordsCount], [Status]) VALUES (@SetID, @Extension, @DBName, @TableName, @Records, 0)", con);
                    cmd.Parameters.AddWithValue("@SetID", BackupSet_Info.SetNameID);
                    cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                    cmd.Parameters.AddWithValue("@DBName", DBConn.SQL_TempDB_DBName);
                    cmd.Parameters.AddWithValue("@TableName", sTable);
                    cmd.Parameters.AddWithValue("@Records", Counter.Files_Inserted);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex) { log.WriteLog("Excp(Update_BTemp_Table) - " + ex.Message, LOG0, SESSION_LOG, "S"); }
        }

        private void Clear_BTemp_Data()
        {
            try
            {
                using (SqlConnection con = new SqlConnection(DBConn.ConnectionString))
                {
                    con.Open();
                    SqlCommand cmd = new SqlCommand("DELETE FROM [BTemp] WHERE [SetID] = @SetID", con);
                    cmd.Parameters.AddWithValue("@SetID", BackupSet_Info.SetNameID);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex) { log.WriteLog("Excp(Clear_BTemp_Data) - " + ex.Message, LOG0, SESSION_LOG, "S"); }
        }

        /// <summary>
        /// Hands the next scanned transaction database to preparation. The DBTemp database lists them in DBNames
        /// (Status '0' scanned, '1' in preparation, '2' prepared, '4' sent, '5' cancelled; RecordsCount is set when
        /// the scan closes one; the scan's end sets IsScanCompleted before it writes the last count and drops empty ones,
        /// so a row not yet counted is waited for). The one handed last becomes '2' once the engine has ended its passes on it (PrepTmr, which
        /// a pass sets at its end, and Ready) and its Catalog is empty: the scan's end and a resume arm this again while the engine is still at work.
        /// With none left once the scan is complete, preparation is complete; so too with no list at all (gen_DBTemp
        /// makes it with the first transaction database: a session that selected no file has none).
        /// A resumed run (R) scans nothing: it hands on, uncounted or not, those the last run left at '0', at '1' (its
        /// process stopped during their preparation, or the cancel stopped it) and at '5' (a cancel during their
        /// transfer): the engine prepares what they still hold and the transfer sends their prepared rows.
        /// </summary>
        private bool BatchPrepration(int iSetID, string sExt, string sDBFolder)
        {
            log.WriteLog("BatchPrepration-Invoke Select querying...", LOG3, SESSION_LOG, "P");
            try
            {
                string sDBTemp = AppendBS(DBConn.DBTempPath) + "DBTemp_" + iSetID + "_" + sExt + ".mdb";
                if (string.IsNullOrEmpty(DBConn.ConnString_DBTemp) && File.Exists(sDBTemp))
                    DBConn.ConnString_DBTemp = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + sDBTemp + "; Mode=16";
                if (!string.IsNullOrEmpty(sPrepTempDBName))
                {
                    if (objPrepSet != null && !(objPrepSet.PrepTmr && objPrepSet.PreprationStatus == "Ready")) return false;
                    // a pass moves at most BatchCount rows of its Catalog into Catalog_Temp, and none while Catalog_Temp holds
                    // rows not yet sent (those a resumed database still has): it goes to the engine again until its Catalog is empty
                    DataTable dtLeft = getDataforBatch_OLDB("SELECT TOP 1 [ID] FROM [Catalog]", "Catalog", "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + sDBFolder + sPrepTempDBName + "; Mode=16");
                    if (dtLeft != null && dtLeft.Rows.Count > 0)
                    {
                        if (objPrepSet != null) objPrepSet.PrepTmr = false;
                        return File.Exists(sDBFolder + sPrepTempDBName);
                    }
                    Updates_DBTemp("UPDATE [DBNames] SET [Status] = '2' WHERE [DBName] = '" + EscapeDBTempValue(sPrepTempDBName) + "' AND [Status] = '1'");
                    sPrepTempDBName = "";
                }
                string sqlQuery = "SELECT [DBName], [RecordsCount] FROM [DBNames] WHERE [SetNameID] = " + iSetID + " AND [Extension] = '" + EscapeDBTempValue(sExt) + "' AND [Status] " + (IsResumeLast ? "IN ('0', '1', '5')" : "= '0'") + " ORDER BY [ID]";
                log.WriteLog("BatchPrepration-strQuery = " + sqlQuery, LOG3, SESSION_LOG, "P");
                DataTable dt = string.IsNullOrEmpty(DBConn.ConnString_DBTemp) ? null : Select_DBTemp(sqlQuery);
                if (dt == null || dt.Rows.Count == 0)
                {
                    if (IsScanCompleted) IsPrepCompleted = true;
                    return false;
                }
                if (!IsResumeLast && !(long.TryParse(Convert.ToString(dt.Rows[0]["RecordsCount"]), out long n) && n > 0)) return false;
                string sName = Convert.ToString(dt.Rows[0]["DBName"]);
                Updates_DBTemp("UPDATE [DBNames] SET [Status] = '1' WHERE [DBName] = '" + EscapeDBTempValue(sName) + "'");
                sPrepTempDBName = sName;
                if (objPrepSet != null) objPrepSet.PrepTmr = false;
                return File.Exists(sDBFolder + sName);
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(BatchPrepration) - " + ex.Message, LOG0, SESSION_LOG, "P");
                return false;
            }
        }

        /// <summary>The last base name of each bit-level file for a differential run (BBCatalog.LastBaseName).</summary>
        private void add_LastBaseName()
        {
            if (DBConn.DB_Type == 1)
                Add_Missing_Columns("[BBCatalog]", "LastBaseName", "nVarchar(1000)", "", 0);
            else
                Add_Missing_Columns("[BBCatalog]", "LastBaseName", "Text", "", 0);
        }

        /// <summary>Whether the SQL plugins' auto-refresh key asks to rescan the set's databases of that kind.</summary>
        private void SQLAutoRefresh(int iSetID, string sKind)
        {
            try
            {
                string sValue = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, sKind + "AutoRefresh", "");
                if (sValue == "1") log.WriteLog(sKind + " auto refresh set for set " + iSetID, LOG3, SESSION_LOG, "S");
            }
            catch (Exception) { }
        }

        /// <summary>Today's pause plan of the set: PauseSchedule rows, frequency and week days.</summary>
        private void getbackuppausesettings()
        {
            try
            {
                // rbClient's plan: one row of Frequency > 0 (the standard plan, Status 1 when enabled); rows of Frequency 0 are the dated exceptions
                DataTable dt = RBScanningDAL.get_Data("SELECT * FROM [PauseSchedule] WHERE [SetNameID] = " + BackupSet_Info.SetNameID + " AND [Frequency] > 0 AND [Status] = 1 ORDER BY [ID]", "PauseSchedule");
                if (dt == null || dt.Rows.Count == 0) return;
                schedulepause = dt;
                DataTable ex = RBScanningDAL.get_Data("SELECT * FROM [PauseSchedule] WHERE [SetNameID] = " + BackupSet_Info.SetNameID + " AND [Frequency] = 0 ORDER BY [ID]", "PauseSchedule");
                // the plan methods filter the exceptions on RescheduleDate = 'MM/dd/yyyy' and read Status, Break1, Break2 as bool
                exceptionalpause = new DataTable();
                foreach (string c in new[] { "RescheduleDate", "Break1Pause", "Break1Resume", "Break2Pause", "Break2Resume" }) exceptionalpause.Columns.Add(c);
                foreach (string c in new[] { "Status", "Break1", "Break2" }) exceptionalpause.Columns.Add(c, typeof(bool));
                foreach (DataRow r in ex.Rows)
                    exceptionalpause.Rows.Add(Convert.ToDateTime(r["RescheduleDate"]).ToString("MM/dd/yyyy"), r["Break1Pause"], r["Break1Resume"], r["Break2Pause"], r["Break2Resume"],
                        Convert.ToBoolean(r["Status"]), Convert.ToBoolean(r["Break1"]), Convert.ToBoolean(r["Break2"]));
                ifrequency = Convert.ToInt32(dt.Rows[0]["Frequency"]);
                arrweekdays = Convert.ToString(dt.Rows[0]["Days"]).Split(',').Select(s => s.Trim()).ToArray();
            }
            catch (Exception ex) { log.WriteLog("Excp(getbackuppausesettings) - " + ex.Message, LOG0, SESSION_LOG, "SC"); }
        }

        /// <summary>Pause rows of earlier days that a once-only plan left open are closed.</summary>
        private void Clearpreviousdaypauseinfo()
        {
            try { RBScanningDAL.InsertUpdateQuery("UPDATE [PauseSchedule] SET [Status] = 0 WHERE [SetNameID] = " + BackupSet_Info.SetNameID + " AND [Frequency] = 4 AND [RescheduleDate] < " + (DBConn.DB_Type == 1 ? "CAST(GETDATE() AS DATE)" : "Date()")); }
            catch (Exception ex) { log.WriteLog("Excp(Clearpreviousdaypauseinfo) - " + ex.Message, LOG0, SESSION_LOG, "SC"); }
        }

        /// <summary>A fresh session of the same extension starts with an empty BackupAuditLog.</summary>
        private void ClearBackupBackupAuditLog()
        {
            try { RBScanningDAL.InsertUpdateQuery("DELETE FROM [BackupAuditLog] WHERE [SetNameID] = " + BackupSet_Info.SetNameID + " AND [Extension] = '" + EscapeSqlLiteral(BackupSet_Info.Next_Extension) + "'"); }
            catch (Exception ex) { log.WriteLog("Excp(ClearBackupBackupAuditLog) - " + ex.Message, LOG0, SESSION_LOG, "S"); }
        }

        private static string ReplaceSingleQuote(string s) => s == null ? "" : s.Replace("'", "''");

        #endregion

        #region Files and processes

        /// <summary>True when the file cannot be opened for reading (another program holds it).</summary>
        private bool FileInUse(string sFile)
        {
            try
            {
                using (FileStream fs = new FileStream(sFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) { }
                return false;
            }
            catch (FileNotFoundException) { return false; }
            catch (DirectoryNotFoundException) { return false; }
            catch (IOException) { return true; }
            catch (UnauthorizedAccessException) { return true; }
        }

        /// <summary>An open file that needs a snapshot copy.</summary>
        private bool IsVSSFile(string sFile) => FileInUse(sFile);

        /// <summary>Copies a file for the bit-level backup on its own thread; ThreadStatus reports the end.</summary>
        private void FileCopyThread(string sSource, string sTarget)
        {
            ThreadStatus = "BBStarted";
            Thread th = new Thread(() =>
            {
                try
                {
                    if (IsVSSFile(sSource)) { ThreadStatus = "VSS file"; return; }
                    Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                    File.Copy(sSource, sTarget, true);
                }
                catch (Exception ex) { log.WriteLog("Excp(FileCopyThread) - " + ex.Message, LOG0, BACKUP_LOG, "S"); }
                ThreadStatus = "BBCompleted";
            });
            th.IsBackground = true;
            th.Start();
        }

        /// <summary>Size and free space of the drive holding the path (TotalNumberOfBytes, TotalNumberOfFreeBytes).</summary>
        private void GetFreeSpaceThresholdKernal(string sPath)
        {
            try
            {
                DriveInfo di = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(sPath)));
                TotalNumberOfBytes = (ulong)di.TotalSize;
                TotalNumberOfFreeBytes = (ulong)di.TotalFreeSpace;
            }
            catch (Exception) { TotalNumberOfBytes = 0; TotalNumberOfFreeBytes = 0; }
        }

        // Mono names a program it runs (rbVMBackup.exe...) mono-sgen: VMBackup's ProgramName knows it by the .exe on its command line
        private bool IsProcessOpen(string sName) => ProcessesByName(sName).Any();

        private static IEnumerable<Process> ProcessesByName(string sName) => Process.GetProcesses().Where(p => global::VMBackup.vmwaretasks.ProgramName(p).Equals(sName, StringComparison.OrdinalIgnoreCase));

        private void FindKillProcess(string sName)
        {
            foreach (Process p in ProcessesByName(sName))
                try { p.Kill(); } catch (Exception) { }
        }

        private bool isServiceRunning(string sName)
        {
            try { using (ServiceController sc = new ServiceController(sName)) return sc.Status == ServiceControllerStatus.Running; }
            catch (Exception) { return false; }
        }

        /// <summary>Zips the named log file of DB_Path into &lt;name&gt;.zip beside it.</summary>
        private bool Create_Archive(string sLogFile)
        {
            try
            {
                string sFile = AppendBS(DBConn.DB_Path) + sLogFile;
                string sZip = Path.ChangeExtension(sFile, ".zip");
                if (File.Exists(sZip)) File.Delete(sZip);
                using (ZipArchive za = ZipFile.Open(sZip, ZipArchiveMode.Create))
                    foreach (string f in new[] { LogWriter.BACKUP_LOG_PATH, LogWriter.SESSION_LOG_PATH, LogWriter.SCAN_LOG_PATH }.Where(File.Exists))
                        za.CreateEntryFromFile(f, Path.GetFileName(f));
                return true;
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Create_Archive) - " + ex.Message, LOG0, SESSION_LOG, "SC");
                return false;
            }
        }

        private string INI_GetValue(string sFile, string sSection, string sKey) => new INIFile(sFile).IniReadValue(sSection, sKey, "");

        /// <summary>Clears the archive bit once a file is in the catalog (archive-bit file selection).</summary>
        private void ResetArchieveBit(string sFile)
        {
            try { File.SetAttributes(sFile, File.GetAttributes(sFile) & ~FileAttributes.Archive); }
            catch (Exception) { }
        }

        private void CheckInternetConnection()
        {
            // whether the machine has a network at all (as Windows' connected state), not a look-up of the Graph host
            try { ONEDRIVE_CONNECTED = NetworkInterface.GetIsNetworkAvailable(); }
            catch (Exception) { ONEDRIVE_CONNECTED = false; }
        }

        #endregion

        #region Window

        private Point pDragStart;
        private bool bDragging;

        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e) { bDragging = true; pDragStart = e.Location; }
        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (bDragging) Location = new Point(Location.X + e.X - pDragStart.X, Location.Y + e.Y - pDragStart.Y);
        }
        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e) { bDragging = false; }
        private void lblBackupSet_MouseDown(object sender, MouseEventArgs e) => pnltopPanel_MouseDown(sender, e);
        private void lblBackupSet_MouseMove(object sender, MouseEventArgs e) => pnltopPanel_MouseMove(sender, e);
        private void lblBackupSet_MouseUp(object sender, MouseEventArgs e) => pnltopPanel_MouseUp(sender, e);
        private void lblBackupSetName_MouseDown(object sender, MouseEventArgs e) => pnltopPanel_MouseDown(sender, e);
        private void lblBackupSetName_MouseMove(object sender, MouseEventArgs e) => pnltopPanel_MouseMove(sender, e);
        private void lblBackupSetName_MouseUp(object sender, MouseEventArgs e) => pnltopPanel_MouseUp(sender, e);

        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => btnCancel_Click(sender, e);
        private void lbtnClose_MouseEnter(object sender, EventArgs e) => lbtnClose.LinkColor = Color.Red;
        private void lbtnClose_MouseHover(object sender, EventArgs e) => lbtnClose.LinkColor = Color.Red;
        private void lbtnClose_MouseLeave(object sender, EventArgs e) => lbtnClose.LinkColor = Color.White;
        private void lbtnMinimize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => WindowState = FormWindowState.Minimized;
        private void lbtnMinimize_MouseEnter(object sender, EventArgs e) => lbtnMinimize.LinkColor = Color.Silver;
        private void lbtnMinimize_MouseLeave(object sender, EventArgs e) => lbtnMinimize.LinkColor = Color.White;
        private void btnClose_Click(object sender, EventArgs e) => btnCancel_Click(sender, e);
        private void btnClose_MouseEnter(object sender, EventArgs e) => btnClose.ForeColor = Color.Red;
        private void btnClose_MouseLeave(object sender, EventArgs e) => btnClose.ForeColor = Color.White;

        /// <summary>The exceptions of this session (get_Exception_Info writes them to Exceptions.ini) open in Notepad.</summary>
        private void lnkViewLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) => get_Exception_Info();

        // the prepare and transfer rings do nothing when clicked, like the scan ring (cpScan_Click)
        private void cpPrepare_Click(object sender, EventArgs e) { }
        private void cpTransfer_Click(object sender, EventArgs e) { }

        private void tmrScan_Tick(object sender, EventArgs e)
        {
            tmrScan.Enabled = false;
        }

        /// <summary>When started for a process id (third argument), the session ends if that process goes.</summary>
        private void tmrExeExists_Tick(object sender, EventArgs e)
        {
            if (iProcessID <= 0) return;
            try { Process.GetProcessById(iProcessID); }
            catch (ArgumentException)
            {
                tmrExeExists.Enabled = false;
                log.WriteLog("Calling process " + iProcessID + " ended.", LOG0, SESSION_LOG, "S");
            }
        }

        /// <summary>Pauses the run while the temp folder is below the free-space threshold (unless skipped).</summary>
        private void tmrCheckTempDirectory_Tick(object sender, EventArgs e)
        {
            if (isSkipFreeSpaceThreshold || lngMAXFreeSpaceThreshold <= 0 || string.IsNullOrEmpty(Preferences.TempPath)) return;
            GetFreeSpaceThresholdKernal(Preferences.TempPath);
            IsBackupThresoldExceed = (long)TotalNumberOfFreeBytes < lngMAXFreeSpaceThreshold;
        }

        private void txtAccessToken_TextChanged(object sender, EventArgs e) => RefreshToken = txtRefreshToken.Text;

        private void wbBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e) => txtCurrentUrl.Text = e.Url.ToString();

        #endregion

        #region Bit-level backup, reverse split and plugins

        /// <summary>The catalog row of a bit-level file (the plugin variant holds the shared insert).</summary>
        private int Append_Catalog_BitBkup(DrateRel objBB) => Append_Catalog_BB_Plugins(objBB);

        private int Append_Catalog_BitBkup_SQLTDB(DrateRel objBB, int iType) => Append_Catalog_BB_Plugins_SQLTDB(objBB, iType);

        /// <summary>
        /// Records the file's base and patch state in [Patch] (read back by get_BasePatch_Values): the row of the set
        /// and file is updated, or added when there is none. LastBaseName as Append_Catalog_BB_Plugins_SQLTDB stores
        /// it: "INS" for type 0, empty for 1, else the last base name.
        /// </summary>
        private void set_Patch_Entry(DrateRel objBB, int iType)
        {
            string sLast = iType == 0 ? "INS" : iType == 1 ? "" : objBB.Last_BasePatchName;
            try
            {
                object[] vals = { objBB.CatalogID, objBB.BasePatchName ?? "", objBB.PatchCount, objBB.PatchStatus, sLast ?? "", BackupSet_Info.SetNameID, objBB.FileName ?? "" };
                string sUpd = "UPDATE [Patch] SET [CatalogID] = ?, [BasePatchName] = ?, [PatchCount] = ?, [PatchStatus] = ?, [LastBaseName] = ? WHERE [SetNameID] = ? AND [FileName] = ?";
                string sIns = "INSERT INTO [Patch]([CatalogID], [BasePatchName], [PatchCount], [PatchStatus], [LastBaseName], [SetNameID], [FileName]) VALUES (?, ?, ?, ?, ?, ?, ?)";
                if (Exec_Patch(sUpd, vals) == 0) Exec_Patch(sIns, vals);
            }
            catch (Exception ex) { log.WriteLog("Excp(set_Patch_Entry) - " + ex.Message, LOG0, SESSION_LOG, "S"); }
        }

        private int Exec_Patch(string sQuery, object[] vals)
        {
            using (IDbConnection con = DBConn.DB_Type == 1 ? (IDbConnection)new SqlConnection(DBConn.ConnectionString) : new OleDbConnection(DBConn.ConnectionString))
            using (IDbCommand cmd = con.CreateCommand())
            {
                RBScanningDAL.Bind(cmd, sQuery, vals);
                con.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Patch engine mode: threaded (the caller polls PwgGetRunningStatus) or, with 0, synchronous.</summary>
        private void setPatchParameters(int iThreadMode = 1)
        {
            PwgEnableThreadMode(iThreadMode);
            if (iThreadMode != 0) PwgSetThreadPriority(0);
        }

        /// <summary>Writes the binary patch from the base to the new file and waits for the engine; its result.</summary>
        private long PatchCreateNew(string sBase, string sNew, string sPatch)
        {
            long lRet = PwgGeneratePatch(sBase, sNew, sPatch);
            while ((mStat = PwgGetRunningStatus()) < 65535 && sBackupProgressStatus.ToUpper() != "CANCEL") Thread.Sleep(100);
            return lRet;
        }

        /// <summary>Splits the queued reverse-split files one by one (SplitStatus 0 queued, 2 open file, 4 failed, 5 split).</summary>
        private void CallReverseSplit() => CallReverseSplit_Plugins(null);

        private void CallReverseSplit_Plugins(string sPluginName)
        {
            RS_SplitCompleted = false;
            try
            {
                foreach (RSplit_Collection rc in lstRSplit_Coll.Where(x => x.SplitStatus == 0 && (sPluginName == null || x.PluginName == sPluginName)).ToList())
                {
                    if (sBackupProgressStatus.ToUpper() == "CANCEL") break;
                    if (FileInUse(rc.OrigName)) { rc.SplitStatus = 2; continue; }
                    rc.SplitStatus = 1;
                    try
                    {
                        Process_DrateRel_RS_File(rc.OrigName, rc.BBCatID);
                        rc.SplitStatus = 5;
                    }
                    catch (Exception ex)
                    {
                        rc.SplitStatus = 4;
                        log.WriteLog("RS: Excp(CallReverseSplit) - " + rc.OrigName + " - " + ex.Message, LOG0, BACKUP_LOG, "S");
                    }
                }
            }
            finally
            {
                RS_SplitCompleted = true;
                bRS_Start_SplitRoutine = false;
            }
        }

        /// <summary>The reverse-split timer of plugin files: the same sending routine as for files.</summary>
        private void tmrRSplit_Plugins_Elapsed(object source, System.Timers.ElapsedEventArgs e) => tmrRSplit_Elapsed(source, e);

        private void ConnectToOneDrive() => ConnectToOneDrive_OLD();

        /// <summary>Connects the Exchange 2010 mailbox session with its saved parameters.</summary>
        private bool Exch2010Connect(bool bShowError, bool bReconnect)
        {
            try
            {
                if (objrbExch2010 == null || bReconnect) objrbExch2010 = new RBExch2010.session();
                Exch2010Connected = objrbExch2010.LoadParams() && objrbExch2010.Connect(objrbExch2010.ExchServerName, objrbExch2010.ExchUserName, objrbExch2010.ExchPassword);
                ExchLastInstance = DateTime.Now;
                if (!Exch2010Connected && bShowError) log.WriteLog("Exchange connect failed - " + objrbExch2010.sessionerror(), LOG0, BACKUP_LOG, "S");
            }
            catch (Exception ex)
            {
                Exch2010Connected = false;
                log.WriteLog("Excp(Exch2010Connect) - " + ex.Message, LOG0, BACKUP_LOG, "S");
            }
            return Exch2010Connected;
        }

        /// <summary>An install-from-media copy of the Active Directory database into sFilepath (ntdsutil).</summary>
        private bool ADBackup(string sMachine, string sFilepath)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("ntdsutil.exe", "\"ac i ntds\" \"ifm\" \"create full \"\"" + sFilepath.TrimEnd('\\') + "\"\"\" q q");
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                using (Process p = Process.Start(psi))
                {
                    p.WaitForExit();
                    log.WriteLog("AD backup of " + sMachine + " exit code " + p.ExitCode, LOG3, SESSION_LOG, "S");
                    return p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(ADBackup) - " + ex.Message, LOG0, BACKUP_LOG, "S");
                return false;
            }
        }

        /// <summary>
        /// Open files (lstVSSFiles) are copied with shared read into the VssTemp folder; each copy is handed back in
        /// lstVSSCompletedFiles to be prepared in place of the original.
        /// </summary>
        private void BCVssOpenFilesProcess64()
        {
            if (string.IsNullOrEmpty(VssTempFolder)) VssTempFolder = VssTempPath;
            Directory.CreateDirectory(VssTempFolder);
            foreach (string sFile in lstVSSFiles.ToList())
            {
                try
                {
                    string sCopy = AppendBS(VssTempFolder) + FileNameOnly(sFile);
                    using (FileStream src = new FileStream(sFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (FileStream dst = File.Create(sCopy))
                        src.CopyTo(dst);
                    cFile objFile = new cFile();
                    objFile.OriginalName = sFile;
                    objFile.OriginalSize = new FileInfo(sFile).Length;
                    objFile.VssOriginalFilename = sCopy;
                    lstVSSCompletedFiles.Add(objFile);
                }
                catch (Exception ex) { WriteExcp_VSS(sFile, ex.Message, 401L); }
            }
        }

        private void BCVssOpenFilesProcess32() => BCVssOpenFilesProcess64();

        /// <summary>Hyper-V catalog rows go through the same virtual-machine catalog code as VMware's.</summary>
        private void Append_Catalog_Hyperv_Plugin_MainDB(string sFilepath, string sExt, long lFileSize, DateTime dtModified, DateTime dtCreated, string sTempStoreName, string sInstanceName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
            => Append_Catalog_VMWare_Plugin_MainDB(sFilepath, sExt, lFileSize, dtModified, dtCreated, sTempStoreName, sInstanceName, sPluginType, sDependentFolder, sDependentSN);

        private void Append_Catalog_Hyperv_Plugin_MainDB_SQLTDB(string sFilepath, string sExt, long lFileSize, DateTime dtModified, DateTime dtCreated, string sTempStoreName, string sInstanceName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
            => Append_Catalog_VMWare_Plugin_MainDB_SQLTDB(sFilepath, sExt, lFileSize, dtModified, dtCreated, sTempStoreName, sInstanceName, sPluginType, sDependentFolder, sDependentSN);

        private void Append_Catalog_Hyperv_Plugin_TempDB_SQLTDB(string sFile, string sFilePath, long lFileSize, DateTime dtModified, DateTime dtCreated, string sInstanceName)
            => Append_Catalog_Hyperv_Plugin_TempDB(sFile, sFilePath, lFileSize, dtModified, dtCreated, sInstanceName);

        #endregion
    }
}
