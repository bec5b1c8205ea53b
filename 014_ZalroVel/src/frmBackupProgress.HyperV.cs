/*
 * Exports one Hyper-V instance through rbHypervLib.hyperv into a folder named by the current tick
 * count, waits for the export while keeping the form responsive, and then records each exported
 * file in the backup catalog. Process_Hyperv picks the export folder. It writes straight into the
 * destination when encryption is on and exactly one of cloud, local mirror or copy-to-disk is
 * chosen with no server; otherwise it uses the temp Hyperv folder. It polls the export status
 * about once a second, honours cancellation from the form, the session quota and a
 * HyperVCancelled.ini marker, and mirrors the status into Instances.ini. On completion each file
 * goes through the reverse split path or one of the catalog append methods, such as
 * Append_Catalog_Hyperv_Plugin_TempDB, which inserts one Catalog row into the transaction database
 * and retries on lock errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.ServiceModel;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Resources;
using Microsoft.Win32;
using System.Management;
using System.ServiceProcess;
using RemoteExchClient;
using EventLog = System.Diagnostics.EventLog;
using Timer = System.Timers.Timer;
using LongPathFile = Delimon.Win32.IO.File;
using LongPathFileInfo = Delimon.Win32.IO.FileInfo;
using LongPathDirectory = Delimon.Win32.IO.Directory;
using LongPathDirectoryInfo = Delimon.Win32.IO.DirectoryInfo;
using LongPathDriveInfo = Delimon.Win32.IO.DriveInfo;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region STAMINA : Integration

        /// <summary>
        /// Runs one instance export from start to finish on the UI thread: it prepares the export
        /// folder, starts the snapshot, polls until the status leaves running or ready, and then
        /// catalogues the exported files. It returns early when the session is cancelled or the
        /// quota is reached. Any exception is logged to BACKUP_LOG and is not rethrown to the
        /// caller.
        /// </summary>
        private void Process_Hyperv(string sInstanceName)
        {
            // Local object whose HVStatus and HVError properties carry the export state between
            // CreateSnapShot, GetHVStatus, the polling loop and the outcome branches below.
            rbHypervLib.hyperv oHyperv = new rbHypervLib.hyperv();
            log.WriteLog("", LOG0, BACKUP_LOG, "S");

            // Thread.Sleep blocks the UI thread, so each pause sits between Application.DoEvents
            // calls that process pending window messages. This pattern recurs throughout the
            // method; here it gives about one second of settling time before work starts.
            Application.DoEvents();
            Thread.Sleep(500);
            Application.DoEvents();
            Thread.Sleep(500);
            Application.DoEvents();

            bool bIsSplitFile = false;
            string sDBPath = "";
            string spath = "";
            bool bIsEncrypt = false;
            // iMethod counts the chosen destinations only when encryption is on. A server
            // destination adds 2, so any server selection pushes the count past 1. Example: cloud
            // alone gives 1, cloud plus local mirror gives 2, and server alone gives 2.
            int iMethod = 0;
            if (Sch_Prop.EncryptMethod == 1) //Encryption on
            {
                if (Sch_Prop.bCloudService)
                {
                    iMethod += 1;
                }
                if (Sch_Prop.bLocalMirror)
                {
                    iMethod += 1;
                }
                if (Sch_Prop.bCopy2Disk)
                {
                    iMethod += 1;
                }
                if (Sch_Prop.bServer)
                {
                    iMethod += 2;
                }
            }

            string spathName = "";
            string stmpName = "";
            // The tick count of the current time names the export folder. It is reused later in
            // the encrypted catalog path and is passed to UpdateBBCatalog_Plugins, so it ties the
            // catalog entries to this run's folder.
            stmpName = DateTime.Now.Ticks.ToString();

            log.WriteLog("Processing Hyperv. " + sInstanceName, LOG0, BACKUP_LOG, "S");
            // This setting later chooses between the SQLTDB and non-SQLTDB catalog methods for
            // every exported file.
            log.WriteLog("IsSQLTempDatabase(Process_Hyperv) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");


            // Only when exactly one non-server destination is chosen and encryption is on is the
            // export written straight into that destination under Next_SubFolder and marked for
            // the encrypted catalog path. Because iMethod is 1, only one of the three flags can be
            // set, so the else-if order does not change which path is picked.
            if (iMethod == 1 && Sch_Prop.EncryptMethod == 1)
            {
                if (Sch_Prop.bCloudService)
                {
                    spathName = Sch_Prop.CloudServices_Path;
                }
                else if (Sch_Prop.bLocalMirror)
                {
                    spathName = Sch_Prop.LocalMirror_Path;
                }
                else if (Sch_Prop.bCopy2Disk)
                {
                    spathName = Sch_Prop.Copy2Disk_Path;
                }

                spath = AppendBS(spathName) + AppendBS(BackupSet_Info.Next_SubFolder) + stmpName;
                bIsEncrypt = true;
            }
            else
            {
                // In every other case the export goes under TempPath\Hyperv\<ticks>, and its files
                // are catalogued through the reverse split path or the non-encrypted temp-DB
                // methods.
                spath = AppendBS(Preferences.TempPath) + AppendBS("Hyperv") + AppendBS(stmpName);
                bIsEncrypt = false;
            }
            // sDBPath is the folder that holds the Instances.ini status file and the
            // HyperVCancelled.ini marker used below.
            sDBPath = DBConn.DB_Path;

            try
            {
                // Directory.Delete without the recursive flag throws on a folder that is not
                // empty. In that case the empty catch keeps the existing folder, and
                // CreateDirectory is skipped because the folder already exists.
                if (System.IO.Directory.Exists(spath))
                {
                    System.IO.Directory.Delete(spath);
                }
                if (!System.IO.Directory.Exists(spath))
                {
                    System.IO.Directory.CreateDirectory(spath);
                }
            }
            catch { }
            try
            {
                if (oHyperv == null) { oHyperv = new rbHypervLib.hyperv(); }

                // Cancel and quota are checked before any audit or transaction database work, so a
                // cancelled session never starts an export.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }

                // The audit is set up once per session, and gen_Trans_DB is called before the
                // export starts. intSPrepCount is the running count of instances attempted and
                // appears in the progress text as "n of HypervFileCount".
                if (bSetAudit == false) { set_Backup_Audit(); }
                gen_Trans_DB();
                intSPrepCount = intSPrepCount + 1;
                // Starts exporting sInstanceName into spath. GetHVStatus is then called once,
                // after about two seconds of pumped waiting, before the polling loop begins.
                oHyperv.CreateSnapShot(sInstanceName, spath);

                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
                oHyperv.GetHVStatus();



                // An Instances.ini left over from an earlier run is removed here, and the loop
                // below writes it again on every pass.
                if (File.Exists(sDBPath + "\\Instances.ini")) { File.Delete(sDBPath + "\\Instances.ini"); }

                log.WriteLog("Processing Hyperv Items (" + intSPrepCount.ToString() + " of " + HypervFileCount.ToString() + ")... Please Wait", LOG0, BACKUP_LOG, "S");
                // Polls about once a second while HVStatus, compared case-insensitively, is
                // running or ready. The loop does not call GetHVStatus again, so it ends only when
                // the HVStatus property on oHyperv changes.
                while (oHyperv.HVStatus.ToLower() == "running" || oHyperv.HVStatus.ToLower() == "ready")
                {
                    // For any culture other than English US, the label text is read from
                    // ini_Culture, with the English text as the default value.
                    if (RKey.strCulture != "English US")
                    StatuslblBackup.Text = this.ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup12", "Processing Hyperv.") + " " + sInstanceName;
                    else
                    StatuslblBackup.Text = "Processing Hyperv. " + sInstanceName;

                    Application.DoEvents();
                    Thread.Sleep(500);
                    Application.DoEvents();
                    // A user cancel or a reached quota asks oHyperv to cancel and returns at once.
                    // No files are catalogued and the status is not reset.
                    if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                    {
                        oHyperv.PS_CancelBackup();
                        if (RKey.strCulture != "English US")
                        StatuslblBackup.Text = this.ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup13", "Cancelling Hyperv backup.");
                        else
                        StatuslblBackup.Text = "Cancelling Hyperv backup.";

                        log.WriteLog("Cancelling Hyperv backup.", LOG0, BACKUP_LOG, "S");
                        return;
                    }
                    else
                    {
                        // A HyperVCancelled.ini marker in the database folder also cancels the
                        // export, but unlike a user cancel it does not return. The marker is
                        // deleted and polling continues until the status leaves running or ready.
                        if (File.Exists(sDBPath + "\\HyperVCancelled.ini"))
                        {
                            log.WriteLog("Cancelling Hyperv backup.", LOG0, BACKUP_LOG, "S");
                            oHyperv.PS_CancelBackup();

                            if (RKey.strCulture != "English US")
                            StatuslblBackup.Text = this.ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup");
                            else
                            StatuslblBackup.Text = "Cancelling backup";

                            if (File.Exists(sDBPath + "\\HyperVCancelled.ini")) { File.Delete(sDBPath + "\\HyperVCancelled.ini"); }
                        }
                    }

                    // Writes the current status to Instances.ini on each pass, so the file always
                    // holds the latest polled value.
                    INIFile iniHypervInst = new INIFile(sDBPath + "\\Instances.ini");
                    iniHypervInst.IniWriteValue("Hyperv", "BackupStatus", oHyperv.HVStatus.ToString());

                    // Each pass ends by setting the label back to the progress text, so any cancel
                    // message set above shows only until this point.
                    if (RKey.strCulture != "English US")
                    StatuslblBackup.Text = this.ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup14", "Processing Hyperv Items") + " (" + intSPrepCount.ToString() + " " + this.ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup10", "of") + HypervFileCount.ToString() + ")... " + this.ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup11", "Please Wait");
                    else
                    StatuslblBackup.Text = "Processing Hyperv Items (" + intSPrepCount.ToString() + " of " + HypervFileCount.ToString() + ")... Please Wait";
                }

                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
                // After the loop, status values are compared with exact case. A "completed" or
                // "error" in any other case therefore falls to the last branch and is only logged.
                if (oHyperv.HVStatus == "Completed")
                {
                    log.WriteLog("The Hyperv exported successfully!", LOG0, BACKUP_LOG, "S");
                    log.WriteLog("InstanceName - " + sInstanceName, LOG0, BACKUP_LOG, "S");
                    // HypervDonePrepare counts instances exported successfully, while
                    // intSPrepCount counts every attempt.
                    HypervDonePrepare = HypervDonePrepare + 1;

                    // Every file under the export folder, including those in subfolders, is
                    // catalogued as its own record.
                    string[] instsvhdfiles = Directory.GetFiles(spath, "*.*", SearchOption.AllDirectories);
                    Application.DoEvents();
                    Thread.Sleep(500);
                    Application.DoEvents();
                    if (instsvhdfiles != null && instsvhdfiles.Length > 0)
                    {
                        foreach (string sFName in instsvhdfiles)
                        {
                            // Cancel is checked for each file. Returning here leaves the remaining
                            // files without catalog records.
                            if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                            {
                                return;
                            }
                            
                            // The size and both timestamps are read here and passed to every
                            // catalog branch. hypervFilePath holds the extension, such as ".vhdx"
                            // for disk.vhdx, not a path, and is the second argument of the main-DB
                            // append methods.
                            System.DateTime dthypervModifiedDate = System.IO.File.GetLastWriteTime(sFName);
                            System.DateTime dthypervCreatedDate = System.IO.File.GetCreationTime(sFName);
                            long hypervFileSize = new System.IO.FileInfo(sFName).Length;
                            string hypervFilePath = new System.IO.FileInfo(sFName).Extension.ToString();

                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();
                            if (bReverseSplit)
                            {
                                try
                                {
                                    FileInfo fSplitChk = new FileInfo(sFName);
                                    if (fSplitChk.Exists)
                                    {
                                        if (fSplitChk.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                        {
                                            bIsSplitFile = true;
                                        }
                                        else
                                        {
                                            bIsSplitFile = false;
                                        }
                                    }
                                    else
                                    {
                                        bIsSplitFile = false;
                                    }
                                }
                                catch
                                {
                                    bIsSplitFile = false;
                                }
                            }
                            else
                            {
                                bIsSplitFile = false;
                            }

                            bIsSplitFile = true;

                            log.WriteLog("Process_Hyperv() => bReverseSplit : " + bReverseSplit.ToString(), LOG3, SESSION_LOG, "");
                            log.WriteLog("Process_Hyperv() => BackupSet_Info.BackupType : " + BackupSet_Info.BackupType.ToString(), LOG3, SESSION_LOG, "");
                            log.WriteLog("Process_Hyperv() => sFName : " + sFName, LOG3, SESSION_LOG, "");
                            log.WriteLog("Process_Hyperv() => bIsSplitFile : " + bIsSplitFile.ToString(), LOG3, SESSION_LOG, "");

                            /////// Reverse Split Process
                            if (BackupSet_Info.BackupType == 4 && bReverseSplit && bIsSplitFile)
                            {
                                // Reverse split path, taken for backup type 4 when bReverseSplit
                                // is set. It is tested before bIsEncrypt, so it takes priority
                                // over both catalog paths.
                                string svolPaths = sFName;
                                FileInfo fSplitInfo;

                                fSplitInfo = new FileInfo(svolPaths);
                                if (fSplitInfo.Exists)
                                {
                                    // The flags shared with the reverse split routine are reset
                                    // before UpdateBBCatalog_Plugins, so the wait below starts
                                    // from an incomplete state.
                                    RS_ScanCompleted = true;
                                    RS_SplitCompleted = false;
                                    bRS_Start_SplitRoutine = false;
                                    bRSplit_BB_Completed = false;
                                    DateTime dtSplitFileModifiedDt = fSplitInfo.LastWriteTime;
                                    UpdateBBCatalog_Plugins(svolPaths, dtSplitFileModifiedDt, "Hyperv", stmpName);
                                    log.WriteLog("Process_Hyperv() => RS_SplitCompleted : " + RS_SplitCompleted.ToString(), LOG3, SESSION_LOG, "S");

                                    // Blocks, with messages pumped, until RS_SplitCompleted
                                    // becomes true. Nothing else ends this loop, and cancellation
                                    // is not checked inside it.
                                    while (RS_SplitCompleted == false)
                                    {
                                        Application.DoEvents();
                                        Thread.Sleep(500);
                                        Application.DoEvents();
                                        log.WriteLog("Process_Hyperv() => RS_SplitCompleted : " + RS_SplitCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                    }

                                    try
                                    {
                                        // The exported file is deleted once splitting is done; a
                                        // failed delete is ignored.
                                        if (File.Exists(svolPaths))
                                        {
                                            File.Delete(svolPaths);
                                        }
                                    }
                                    catch { }


                                    // When split entries exist, their counts by SplitStatus are
                                    // logged: 5 as completed, 4 as failed and 2 as VSS, following
                                    // the log text. Failed and VSS counts are logged only when
                                    // they are above zero.
                                    if (lstRSplit_Coll.Count > 0)
                                    {
                                        RS_ScanCompleted = true;
                                        RS_IsPlugin = true;

                                        log.WriteLog("RS: RS_ScanCompleted - " + RS_ScanCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                        log.WriteLog("RS: RSplit FileCount - " + lstRSplit_Coll.Count(), LOG3, SESSION_LOG, "S");

                                        int splitCount = 0;
                                        splitCount = lstRSplit_Coll.Count(item => item.SplitStatus == 5);
                                        log.WriteLog("RS: Split Completed  - " + splitCount, LOG3, SESSION_LOG, "S");
                                        splitCount = lstRSplit_Coll.Count(item => item.SplitStatus == 4);
                                        if (splitCount > 0) { log.WriteLog("RS: Split Failed     - " + splitCount, LOG3, SESSION_LOG, "S"); }
                                        splitCount = lstRSplit_Coll.Count(item => item.SplitStatus == 2);
                                        if (splitCount > 0) { log.WriteLog("RS: Split VSS Count  - " + splitCount, LOG3, SESSION_LOG, "S"); }

                                        // System.Timers.Timer raises Elapsed on a thread pool
                                        // thread, so tmrRSplit_Plugins_Elapsed runs every 500 ms
                                        // alongside this method's pumped waits.
                                        tmrRSplit_Plugins = new System.Timers.Timer(500);
                                        tmrRSplit_Plugins.Enabled = true;
                                        tmrRSplit_Plugins.Elapsed += new System.Timers.ElapsedEventHandler(tmrRSplit_Plugins_Elapsed);
                                    }

                                    Application.DoEvents();
                                    Thread.Sleep(600);
                                    Application.DoEvents();

                                    // Waits while bRSplit_BB_InProgerss stays true, then disables
                                    // the timer and pauses about one and a half seconds more.
                                    while (bRSplit_BB_InProgerss)
                                    {
                                        Application.DoEvents();
                                        Thread.Sleep(500);
                                        Application.DoEvents();
                                    }

                                    tmrRSplit_Plugins.Enabled = false;
                                    Application.DoEvents();
                                    Thread.Sleep(500);
                                    Application.DoEvents();
                                    Thread.Sleep(500);
                                    Application.DoEvents();
                                    Thread.Sleep(500);
                                    Application.DoEvents();


                                    // These are cleared so the next file's split starts from a
                                    // fresh scan state. RS_IsPlugin was set only when split
                                    // entries existed.
                                    RS_ScanCompleted = false;
                                    IsScanCompleted = false;
                                    RS_IsPlugin = false;
                                }
                            }
                            else if (bIsEncrypt)
                            {
                                // Takes the file's path relative to spath. The catalog then
                                // records the file as if it sat under TempPath\Hyperv\<ticks>, and
                                // sCompressEncryptPath is <ticks> followed by the relative path.
                                string svolPaths = sFName.Replace(AppendBS(spath), "");
                                string sCompressEncryptPath = "";
                                sCompressEncryptPath = AppendBS(stmpName) + svolPaths;

                                svolPaths = AppendBS(Preferences.TempPath) + AppendBS("Hyperv") + AppendBS(stmpName) + svolPaths;

                                // With the SQL temp database option, the SQLTDB variant runs and
                                // Update_BTemp_Table follows each insert. Otherwise the other
                                // variant runs on its own.
                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    Append_Catalog_Hyperv_Plugin_MainDB_SQLTDB(svolPaths, hypervFilePath, hypervFileSize, dthypervModifiedDate, dthypervCreatedDate, sCompressEncryptPath, sInstanceName, "", "", "");

                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    Append_Catalog_Hyperv_Plugin_MainDB(svolPaths, hypervFilePath, hypervFileSize, dthypervModifiedDate, dthypervCreatedDate, sCompressEncryptPath, sInstanceName, "", "", "");
                                }
                            }
                            else
                            {
                                // Non-encrypted files pass the export folder and the full file
                                // path; the temp-DB method stores that full path as Filename.
                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    Append_Catalog_Hyperv_Plugin_TempDB_SQLTDB(spath, sFName, hypervFileSize, dthypervModifiedDate, dthypervCreatedDate, sInstanceName);

                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    Append_Catalog_Hyperv_Plugin_TempDB(spath, sFName, hypervFileSize, dthypervModifiedDate, dthypervCreatedDate, sInstanceName);
                                }
                            }
                        }
                    }
                }
                else if (oHyperv.HVStatus == "Error")
                {
                    log.WriteLog("Error in Hyperv backup.", LOG0, BACKUP_LOG, "S");
                    log.WriteLog("InstanceName - " + sInstanceName, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("Error - " + oHyperv.HVError, LOG0, BACKUP_LOG, "S");
                    // An export error adds to both the Hyper-V and the scan exception totals, and
                    // no files are catalogued.
                    IncrementHypervExcpCount = IncrementHypervExcpCount + 1;
                    Counter.Scan_ExcpCount += 1;
                }
                else
                {
                    // Any other final status is only logged; the instance is counted neither as
                    // done nor as an error.
                    log.WriteLog("BackupStatus - " + oHyperv.HVStatus.ToString(), LOG0, BACKUP_LOG, "S");
                }
                /////// Reset Export State
                oHyperv.HVStatus = "Ready";
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Process_Hyperv()) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Inserts one Catalog row for an exported Hyper-V file into the transaction database,
        /// using sHypervFilePath as the full file path. Files_Inserted and Bytes_Inserted rise only
        /// after a successful insert, and no exception reaches the caller.
        /// </summary>
        private void Append_Catalog_Hyperv_Plugin_TempDB(string sHypervFile, string sHypervFilePath, long lnlHypervFileSize, DateTime dtHypervModifiedDate, DateTime dtHypervCreatedDate, string sInstanceName)
        {
            try
            {
                // Returns without inserting when the session is cancelled or the quota has been
                // reached.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }

                log.WriteLog("Calling Append_Catalog_Hyperv_Plugin_TempDB()...", LOG3, SESSION_LOG, "S");

                // The transaction database is regenerated when the combined total of inserted and
                // failed files reaches 100, 600, 1600, 6600 or 11600. After that it happens
                // every iTrans_DB_Rec_Count files past 11600. For example, with
                // iTrans_DB_Rec_Count = 5000 that is 16600, 21600 and so on.
                if (iTrans_DB_Count == 0)
                {
                    // A zero iTrans_DB_Count triggers generation first, before any of the
                    // threshold tests below are checked.
                    gen_Trans_DB();
                }
                else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 100)
                {
                    gen_Trans_DB();
                }
                else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 600)
                {
                    gen_Trans_DB();
                }
                else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 1600)
                {
                    gen_Trans_DB();
                }
                else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 6600)
                {
                    gen_Trans_DB();
                }
                else if (Counter.Files_Inserted + Counter.Files_Inserted_Excp == 11600)
                {
                    gen_Trans_DB();
                }
                else if (iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 11600 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 11600) % iTrans_DB_Rec_Count == 0)
                {
                    gen_Trans_DB();
                }

                // OleDb binds these @ names by position, so the AddWithValue calls below must
                // follow the column list order exactly.
                string sSQLQ = "";
                sSQLQ = "INSERT INTO [Catalog]" +
                         "([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod, " +
                         " BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID, " +
                         " SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID) " +
                         " VALUES " +
                         "(@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod, " +
                         " @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID, " +
                         " @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";

                // There are two separate retry budgets: retryCount for the "placed in a state by
                // user" error and retrycount2 for the "currently locked" error. Each allows
                // MDB_RETRY_COUNT retries with an MDB_DELAY sleep before each one. They are
                // declared before the label, so goto retry keeps their values and the retries stay
                // bounded.
                int retryCount = 0;
                int retrycount2 = 0;
                {
                // goto retry jumps out of the using blocks, which disposes the command and the
                // connection. Each retry therefore opens a new connection and rebuilds every
                // parameter.
                retry:
                    using (OleDbConnection cn = new OleDbConnection(DBConn.ConnString_TransDB))
                    {
                        // Open sits outside the try below, so a failure to open is not retried. It
                        // reaches the method's outer catch and is logged to SESSION_LOG.
                        cn.Open();
                        try
                        {
                            using (OleDbCommand cmd = new OleDbCommand(sSQLQ, cn))
                            {
                                try
                                {
                                    // Moves to a new subfolder every intScanSize inserted files.
                                    // Example with intScanSize 1000 and intIncCount starting at 0:
                                    // at Files_Inserted 0, intIncCount goes to 1 with no change;
                                    // at 1000, intIncCount is 1, so IncrementFolder advances
                                    // Next_SubFolder and intIncCount becomes 2.
                                    if (intScanSize > 0)
                                    {
                                        if ((Counter.Files_Inserted % intScanSize) == 0)
                                        {
                                            if (Counter.Files_Inserted != 0)
                                            {
                                                if (intIncCount > 0)
                                                {
                                                    IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                                }
                                                intIncCount = intIncCount + 1;
                                            }
                                            else
                                            {
                                                intIncCount = intIncCount + 1;
                                            }
                                        }
                                    }

                                    // @DateStamp takes the creation time, @File the instance name
                                    // and @Filename the full file path. The dates are stored as
                                    // strings formatted by the current culture.
                                    cmd.Parameters.AddWithValue("@DateStamp", dtHypervCreatedDate.ToString());
                                    cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    cmd.Parameters.AddWithValue("@File", sInstanceName);
                                    cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                    cmd.Parameters.AddWithValue("@Filename", sHypervFilePath);

                                    try
                                    {
                                        GenerateStoreName objFileIDStinfo = new GenerateStoreName();
                                        // StoreNameCreate is given the next sequence number,
                                        // Files_Inserted + 1, along with the Exchange Server
                                        // plugin type and label. The same values are copied into
                                        // the static ScanLibrary.ScanEngine fields.
                                        string sFileIDStoreAppend = objFileIDStinfo.StoreNameCreate(sHypervFilePath, BackupSet_Info.Next_Extension.ToUpper(), (Counter.Files_Inserted + 1), BackupSet_Info.BackupType, (int)Global_Library.PlugIn_Type.Exchange_Server, "Exchange Server");

                                        ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "Exchange Server";
                                        ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                        ScanLibrary.ScanEngine.SplgnType = (int)Global_Library.PlugIn_Type.Exchange_Server;
                                        ScanLibrary.ScanEngine.FileCount = (Counter.Files_Inserted + 1);

                                        cmd.Parameters.AddWithValue("@StoreName", sFileIDStoreAppend);
                                        cmd.Parameters.AddWithValue("@LongPathID", 0);
                                        cmd.Parameters.AddWithValue("@OrigSize", lnlHypervFileSize);
                                        cmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                        cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                        cmd.Parameters.AddWithValue("@ModifiedDate", dtHypervModifiedDate.ToString());
                                        // These fixed values mark the row as a full Hyper-V plugin
                                        // record with stage 0 and no patch. @SubFolder is
                                        // Next_SubFolder with a leading slash.
                                        cmd.Parameters.AddWithValue("@Plugin", "Hyperv");
                                        cmd.Parameters.AddWithValue("@DependentFolder", "Full");
                                        cmd.Parameters.AddWithValue("@DependentSN", "");
                                        cmd.Parameters.AddWithValue("@ProcessStage", "0");
                                        cmd.Parameters.AddWithValue("@LPathID", 0);
                                        cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                        cmd.Parameters.AddWithValue("@Patch", 0);
                                        cmd.Parameters.AddWithValue("@PatchName", " ");
                                        cmd.Parameters.AddWithValue("@FullPFolder", "Full");
                                        cmd.Parameters.AddWithValue("@StoreMethod", 1);
                                        cmd.Parameters.AddWithValue("@PatchResult", 0);
                                        // @DrateRelModule is 1 only when OverrideDrateRel is set.
                                        if (BackupSetUp_INI_Info.OverrideDrateRel) { cmd.Parameters.AddWithValue("@DrateRelModule", 1); }
                                        else { cmd.Parameters.AddWithValue("@DrateRelModule", 0); }

                                        // Exactly one @Split value is added in every branch,
                                        // between @DrateRelModule and @CloudBackupLocation, so
                                        // that the positional binding stays aligned.
                                        try
                                        {
                                            // @Split is 1 when OverrideSplit is on and the file,
                                            // read through the long-path FileInfo, is at least
                                            // SplitSizeBytes. Example: with SplitSizeBytes
                                            // 1,000,000, a 1,500,000-byte file gives 1 and a
                                            // 900,000-byte file gives 0.
                                            if (BackupSetUp_INI_Info.OverrideSplit)
                                            {
                                                if (!String.IsNullOrEmpty(sHypervFilePath))
                                                {
                                                    Delimon.Win32.IO.FileInfo file = new Delimon.Win32.IO.FileInfo(sHypervFilePath);
                                                    if (file.Exists)
                                                    {
                                                        if (file.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        {
                                                            cmd.Parameters.AddWithValue("@Split", 1);
                                                        }
                                                        else
                                                        {
                                                            cmd.Parameters.AddWithValue("@Split", 0);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    cmd.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                cmd.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            cmd.Parameters.AddWithValue("@Split", 0);
                                        }


                                        // The cloud location and provider IDs are taken from the
                                        // schedule properties.
                                        cmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                        cmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                        cmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                        cmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                        cmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                        cmd.ExecuteNonQuery();

                                        // The counters advance only after ExecuteNonQuery
                                        // succeeds, so a failed row does not use up a store-name
                                        // sequence number.
                                        Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                        Counter.Bytes_Inserted = Counter.Bytes_Inserted + lnlHypervFileSize;
                                        log.WriteLog("FILE SELECTED: " + sHypervFilePath + "  -  (Orig.Size: " + lnlHypervFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                    }
                                    catch (Exception ex5)
                                    {
                                        // Lock errors are recognised by the lower-cased message
                                        // text and retried after MDB_DELAY. Once the budget is
                                        // spent, the full exception is logged. Any other error is
                                        // logged once, and the row is skipped without rethrowing.
                                        if (ex5.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (retryCount < MDB_RETRY_COUNT)
                                            {
                                                System.Threading.Thread.Sleep(MDB_DELAY);
                                                retryCount++;
                                                goto retry;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + ex5.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        if (ex5.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (retrycount2 < MDB_RETRY_COUNT)
                                            {
                                                System.Threading.Thread.Sleep(MDB_DELAY);
                                                retrycount2++;
                                                goto retry;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + ex5.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }

                                        log.WriteLog("Excp(Append_Catalog_Hyperv_Plugin_TempDB()) - " + ex5.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                    cmd.Dispose();
                                }
                                catch (Exception ex4)
                                {
                                    // Catches errors raised before the inner try, for example from
                                    // IncrementFolder or the first parameter adds. The same text
                                    // matching and retry budgets apply.
                                    if (ex4.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (retryCount < MDB_RETRY_COUNT)
                                        {
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            retryCount++;
                                            goto retry;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + ex4.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    if (ex4.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (retrycount2 < MDB_RETRY_COUNT)
                                        {
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            retrycount2++;
                                            goto retry;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + ex4.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    log.WriteLog("Excp(Append_Catalog_Hyperv_Plugin_TempDB()) - " + ex4.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches errors from creating the command and applies the same retry
                            // rules. An error that matches neither lock text is not logged at this
                            // level.
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (retryCount < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    retryCount++;
                                    goto retry;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (retrycount2 < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    retrycount2++;
                                    goto retry;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }
                        }
                        finally
                        {
                            cn.Close();
                            cn.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors that escape the retry structure, including a failed Open, are logged at
                // LOG3 to the session log rather than the backup log.
                log.WriteLog("Excp(Append_Catalog_Hyperv_Plugin_TempDB()) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        #endregion
    }
}
