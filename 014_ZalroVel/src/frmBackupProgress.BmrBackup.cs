/*
 * Creates a full disk image for one drive by running the external BMR imaging tool, then records
 * the resulting image in the backup catalog. Backup_BMRFiles chooses a base folder from the
 * schedule properties, or a temporary staging folder when the image must be split or sent to
 * several destinations. It loads the image type, mode and partitioning for the backup set, builds
 * a store name and runs the imaging tool, repeating the run while the status check reports a
 * retry. Once the imaging INI reports completion, the image goes through the reverse-split path,
 * the split/multi-destination catalog path or the direct catalog path. Results travel through
 * shared form and static state (BMR_Prop, ScanEngine, the RS_* flags), and cancellation is checked
 * through sBackupProgressStatus at several points.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using System.IO;

using System.IO.Compression;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        #region "BMR_Code"
        /// <summary>
        /// Images the drive named by sFilename, which is expected in the form "C:.vhd", and
        /// catalogs the result. Errors are logged rather than thrown, and the method simply returns
        /// on cancel, on a failure to create a folder or on an empty store name.
        /// </summary>
        private void Backup_BMRFiles(string sFilename)
        {
            // Captured once so that the base folder, the destination folder and the catalog branch
            // at the end all use the same split decision.
            bool bBackupSetUpSplit = BackupSetUp_INI_Info.OverrideSplit;

            bmrRetry = 0;
            try
            {
                log.WriteLog("Calling(Backup_BMRFiles) sFilename: " + sFilename, LOG0, SESSION_LOG, "S");
                log.WriteLog("Calling(Backup_BMRFiles) BMRDestination Count: " + BMRDestinationCount, LOG0, SESSION_LOG, "S");
                // The case-insensitive check on "CANCEL" stops the run before the registry or any
                // folders are touched.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    UpdateToolStripStatus("Cancelling backup...");
                    return;
                }

                try
                {
                    // To Reset BMR Status for Backup Monitor - 07-08-2020
                    SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BMRStatus", "Ready");
                    RKey.BMR_STATUS = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BMRStatus", "");
                }
                catch (Exception exThread) { log.WriteLog("Excp - " + exThread.Message.ToString(), LOG0, DEBUG_LOG, "S"); }

                log.WriteLog("BBF 1 - " + BackupSet_Info.Next_SubFolder, LOG0, DEBUG_LOG, "S");

                string sBasePath = "";
                // The checks run in order, so cloud wins over local mirror and local mirror wins
                // over copy-to-disk. If none of the three is set, the base path stays empty.
                if (Sch_Prop.bCloudService) { sBasePath = Sch_Prop.CloudServices_Path; }
                else if (Sch_Prop.bLocalMirror) { sBasePath = Sch_Prop.LocalMirror_Path; }
                else if (Sch_Prop.bCopy2Disk) { sBasePath = Sch_Prop.Copy2Disk_Path; }
                try
                {
                    // With a split or more than one destination, the image is staged under the
                    // temp path's FullImageBackup folder instead of the schedule target. The
                    // catalog routines then handle copying it onward.
                    if (bBackupSetUpSplit || BMRDestinationCount > 1)
                    {
                        sBasePath = AppendBS(Preferences.TempPath) + "FullImageBackup";
                    }
                }
                catch (IOException exio)
                {
                    log.WriteLog("Unable to create destination directory - " + sBasePath, LOG0, SESSION_LOG, "");
                    log.WriteLog("Excp(Backup_BMRFiles) [SPLIT]- " + exio.Message.ToString(), LOG0, SESSION_LOG, "");
                }
                if (!Delimon.Win32.IO.Directory.Exists(sBasePath))
                {
                    Delimon.Win32.IO.Directory.CreateDirectory(sBasePath);
                }
                log.WriteLog("BBF 2", LOG0, DEBUG_LOG, "S");

                // Turns the drive token into a file-name prefix, so "C:.vhd" becomes "C_".
                string sMachineNameDrive = sFilename.Replace(":.vhd", "_");
                string destPath = "";
                // Staged images go straight into the temp folder. Direct images go into the backup
                // set's next subfolder under the base path.
                if (bBackupSetUpSplit || BMRDestinationCount > 1) { destPath = sBasePath; }
                else { destPath = AppendBS(sBasePath) + BackupSet_Info.Next_SubFolder; }
                try
                {
                    // If the destination cannot be created, the failure goes to the backup log and
                    // the method returns before any imaging is attempted.
                    if (!System.IO.Directory.Exists(destPath))
                    {
                        System.IO.Directory.CreateDirectory(destPath);
                    }
                }
                catch (Exception exCreate)
                {
                    log.WriteLog("Excp - " + exCreate.Message.ToString(), LOG0, DEBUG_LOG, "S");
                    log.WriteLog("Unable to create destination directory - " + destPath, LOG0, BACKUP_LOG, "");
                    return;
                }

                log.WriteLog("BBF 3", LOG0, DEBUG_LOG, "S");
                System.Data.DataTable dtImage = new System.Data.DataTable();
                // Reads the image settings for this backup set from the BMR database. SetNameID is
                // concatenated into the SQL text.
                dtImage = RBScanningDAL.get_Data("SELECT ImageType, Partitioning, ImageMode FROM Schedule WHERE SetNameID = " + BackupSet_Info.SetNameID, "BMR");
                // When no row is returned, BMR_Prop keeps whatever values it already held. When a
                // row has an empty column, the defaults are Dynamic, Online and mbr.
                if (dtImage != null && dtImage.Rows.Count > 0)
                {
                    log.WriteLog("BBF 4", LOG0, DEBUG_LOG, "S");
                    if (!string.IsNullOrEmpty(Convert.ToString(dtImage.Rows[0]["ImageType"]))) { BMR_Prop.Image_Bkup_Type = Convert.ToString(dtImage.Rows[0]["ImageType"]); }
                    else { BMR_Prop.Image_Bkup_Type = "Dynamic"; }

                    if (!string.IsNullOrEmpty(Convert.ToString(dtImage.Rows[0]["ImageMode"]))) { BMR_Prop.Image_Bkup_Mode = Convert.ToString(dtImage.Rows[0]["ImageMode"]); }
                    else { BMR_Prop.Image_Bkup_Mode = "Online"; }

                    if (!string.IsNullOrEmpty(Convert.ToString(dtImage.Rows[0]["Partitioning"]))) { BMR_Prop.Image_Partitioning = Convert.ToString(dtImage.Rows[0]["Partitioning"]); }
                    else { BMR_Prop.Image_Partitioning = "mbr"; }
                }
                log.WriteLog("BMR_Image_Bkup_Mode - " + BMR_Prop.Image_Bkup_Mode, LOG0, DEBUG_LOG, "S");
                log.WriteLog("BMR_Image_Bkup_Type - " + BMR_Prop.Image_Bkup_Type, LOG0, DEBUG_LOG, "S");

                // Update Image Type for forceEMR Image File extension VHDX - 16-12-2020 - START
                if (BMR_Prop.Image_ForceVHDX.ToLower() == "true")
                {
                    log.WriteLog("BMR_Prop.Image_ForceVHDX - True", LOG0, DEBUG_LOG, "S");
                    if (BMR_Prop.Image_Bkup_Type.ToLower() == "dynamic")
                    {
                        BMR_Prop.Image_Bkup_Type = "dynamicx";
                    }
                    else if (BMR_Prop.Image_Bkup_Type.ToLower() == "fixed")
                    {
                        BMR_Prop.Image_Bkup_Type = "fixedx";
                    }
                    else
                    {
                        BMR_Prop.Image_Bkup_Type = "dynamicx";
                    }
                }
                else
                {
                    log.WriteLog("BMR_Prop.Image_ForceVHDX - False", LOG0, DEBUG_LOG, "S");
                }
                // Update Image Type for forceEMR Image File extension VHDX - 16-12-2020 - END

                try { dtImage.Dispose(); }
                catch (Exception) { }
                log.WriteLog("BBF 5", LOG0, DEBUG_LOG, "S");
                // Stays 0 when no disk query is returned or when the lookup throws, and 0 is then
                // passed on as the drive size in the store name and the catalog.
                Int64 i64_BMRDriveSize = 0;
                string backupQuery = "";
                try
                {
                    // Get Selected Disk where BMR Backup generating
                    backupQuery = update_BMR_Mode(sFilename);

                    log.WriteLog("BBF 6 - " + backupQuery, LOG0, DEBUG_LOG, "S");
                    if (!string.IsNullOrEmpty(backupQuery))
                    {
                        i64_BMRDriveSize = calc_BMR_DriveSize(backupQuery);
                    }
                    else
                    {
                        log.WriteLog("Unable to get disk size.", LOG0, BACKUP_LOG, "");
                    }
                }
                catch (Exception exbackup) { log.WriteLog("Excp - " + exbackup.Message.ToString(), LOG0, DEBUG_LOG, "S"); }

                log.WriteLog("BBF 7 - " + i64_BMRDriveSize, LOG0, DEBUG_LOG, "S");

                string storeNameBMR = "";
                try
                {
                    GenerateStoreName gsname = new GenerateStoreName();
                    // The store name is built from the extension, the next file number
                    // (Files_Inserted + 1), the backup type, the "BMR" tag and the drive size.
                    storeNameBMR = gsname.StoreNameCreate_BMR(AppendBS(destPath) + sMachineNameDrive, BackupSet_Info.Next_Extension.ToUpper(),
                        Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "BMR", i64_BMRDriveSize);

                    // These static ScanEngine fields copy the same values passed to
                    // StoreNameCreate_BMR, so any later scan-engine work uses matching settings.
                    ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                    ScanLibrary.ScanEngine.sBit_Backuptype = "BMR";
                    ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                    ScanLibrary.ScanEngine.SplgnType = 0;
                    ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;

                    // An empty store name ends the method here, before any image is written.
                    if (string.IsNullOrEmpty(storeNameBMR))
                    {
                        log.WriteLog("Unable to create storename.", LOG0, DEBUG_LOG, ""); return;
                    }
                    else
                    {
                        // Adds the drive prefix, so a returned name such as "X.vhd" becomes
                        // "C_X.vhd".
                        storeNameBMR = sFilename.Replace(":.vhd", "_") + storeNameBMR;
                        // A full backup (type 4) under reverse split uses a fixed name such as
                        // "C_FullImageBackup.vhd". Any old file with that name is deleted, and a
                        // failed delete is ignored.
                        if (BackupSet_Info.BackupType == 4 && bReverseSplit)
                        {
                            storeNameBMR = sFilename.Replace(":.vhd", "_") + "FullImageBackup.vhd";
                        }
                        try
                        {
                            if (System.IO.File.Exists(AppendBS(destPath) + storeNameBMR)) { System.IO.File.Delete(AppendBS(destPath) + storeNameBMR); }
                        }
                        catch { }
                    }
                }
                catch (Exception exstore)
                {
                    log.WriteLog("Excp - " + exstore.Message.ToString(), LOG0, DEBUG_LOG, "S");
                }

                log.WriteLog("BBF 8 - " + storeNameBMR, LOG0, DEBUG_LOG, "S");
                // The source volume for the tool is the drive root, so "C:.vhd" becomes "C:\".
                BMR_Prop.BMR_SourceVolume = sFilename.Replace(".vhd", @"\");
                BMR_Prop.BMR_Bkup_Filepath = AppendBS(destPath) + storeNameBMR;
                // The imaging tool's path comes from the registry. An empty string is passed on
                // as-is if the key is missing.
                BMR_Prop.BMR_Exepath = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "bmrFilePath", "");

                log.WriteLog("BMR_Exepath - " + BMR_Prop.BMR_Exepath, LOG0, DEBUG_LOG, "S");
                log.WriteLog("BMR_SourceVolume - " + BMR_Prop.BMR_SourceVolume, LOG0, DEBUG_LOG, "S");
                log.WriteLog("BMR_Bkup_Filepath - " + BMR_Prop.BMR_Bkup_Filepath, LOG0, DEBUG_LOG, "S");
                log.WriteLog("BMR_Image_Bkup_Type(1) - " + BMR_Prop.Image_Bkup_Type, LOG0, DEBUG_LOG, "S");
                log.WriteLog("BMR_Image_Bkup_Mode(1) - " + BMR_Prop.Image_Bkup_Mode, LOG0, DEBUG_LOG, "S");
                log.WriteLog("BMR_Image_Partitioning - " + BMR_Prop.Image_Partitioning, LOG0, DEBUG_LOG, "S");
                log.WriteLog("BMR_Image_VSS_Retry - " + BMR_Prop.Image_Retry + " Minutes", LOG0, SESSION_LOG, "S");

                if (sBackupProgressStatus.ToUpper() == "CANCEL") { return; }
                log.WriteLog("BBF 9 - " + BMR_Prop.BMR_Bkup_Filepath, LOG0, DEBUG_LOG, "S");

                // Loads the imaging INI's Status and Progress values from before this run. The
                // completion check after the loop compares BMR_INIProgress.
                if (System.IO.File.Exists(BMR_Prop.BMR_INIPath))
                {
                    INIFile MyIni_BMR = new INIFile(BMR_Prop.BMR_INIPath);
                    BMR_Prop.BMR_INIStatus = MyIni_BMR.IniReadValue("BMR", "Status");
                    BMR_Prop.BMR_INIProgress = MyIni_BMR.IniReadValue("BMR", "Progress");
                }
                else { log.WriteLog("File not exists - " + BMR_Prop.BMR_INIPath, LOG0, BACKUP_LOG, ""); }
                log.WriteLog("BBF 10", LOG0, DEBUG_LOG, "S");
                rbsBMR.BMRAction bmrAction = new rbsBMR.BMRAction(); ;
                // Runs the imaging tool, waits 2 seconds and checks the last backup status. Only a
                // status of "retry" (case-insensitive) repeats the run, so any other status ends
                // the loop, and nothing here caps the number of retries.
                while (true)
                {
                    string retVal = Convert.ToString(bmrAction.BackupProcess(BMR_Prop.BMR_Exepath,
                            BMR_Prop.BMR_SourceVolume, BMR_Prop.BMR_Bkup_Filepath, BMR_Prop.Image_Bkup_Type, BMR_Prop.Image_Partitioning, BMR_Prop.Image_Bkup_Mode, BMR_Prop.Image_Badblocklimit, BMR_Prop.Image_VerboseLog));
                    log.WriteLog("ReturnCode - " + retVal, LOG0, DEBUG_LOG, "S");

                    System.Threading.Thread.Sleep(2000); Check_BMR_LastBackup_Status(BMR_Prop.BMR_Bkup_Filepath);
                    if (check_BMR_BackupStatus("").ToLower() == "retry")
                    {
                        // A retry interval of zero or less becomes 5 minutes, giving 5 × 60000 =
                        // 300000 ms. A value that is not numeric throws, and the outer catch
                        // handles it.
                        if (Convert.ToInt32(BMR_Prop.Image_Retry) <= 0) { BMR_Prop.Image_Retry = "5"; }
                        log.WriteLog("BMR_Image_VSS_Retry in minutes - " + BMR_Prop.Image_Retry, LOG0, SESSION_LOG, "S");
                        //Try after <m> Minutes -- Default 5 Minutes
                        int waitTimeout = Convert.ToInt32(BMR_Prop.Image_Retry) * 60000;
                        log.WriteLog("BMR_Image_VSS_Retry in milliseconds  - " + waitTimeout, LOG0, SESSION_LOG, "S");
                        // The sleep blocks the calling thread for the whole interval. The DoEvents
                        // calls on either side only pump pending UI messages before and after the
                        // wait.
                        Application.DoEvents(); System.Threading.Thread.Sleep(waitTimeout); Application.DoEvents();
                    }
                    else { break; }
                }

                log.WriteLog("BBF 11", LOG0, DEBUG_LOG, "S");
                // This is an exact string match. Any other Progress text, such as "99.50%" or a
                // value without the percent sign, skips cataloging entirely.
                if (BMR_Prop.BMR_INIProgress == "100.00%")
                {
                    log.WriteLog("BBF 12", LOG0, DEBUG_LOG, "S");
                    if (!System.IO.File.Exists(BMR_Prop.BMR_Bkup_Filepath))
                    {
                        log.WriteLog("File not exists - " + BMR_Prop.BMR_Bkup_Filepath, LOG0, BACKUP_LOG, "");
                    }
                    else
                    {
                        if (sBackupProgressStatus.ToUpper() == "CANCEL") { return; }
                        try
                        {
                            INIFile MyIni_BMR = new INIFile(AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) + BackupSetUp_INI_Info.BackupSetUpINI_Name);
                            // Clears LastBackupLocation in the backup setup INI. Any error is
                            // ignored.
                            MyIni_BMR.IniWriteValue("BMRCheck", "LastBackupLocation", "");
                        }
                        catch (Exception)
                        { }

                        log.WriteLog("BBF 13", LOG0, DEBUG_LOG, "S");
                        // The image's extension, such as ".vhd", is passed to the catalog
                        // routines.
                        string FileExt = new System.IO.FileInfo(BMR_Prop.BMR_Bkup_Filepath).Extension.ToString();

                        bool bIsSplitFile = false;
                        if (bReverseSplit)
                        {
                            try
                            {
                                System.IO.FileInfo fo = new System.IO.FileInfo(BMR_Prop.BMR_Bkup_Filepath);
                                if (fo.Exists)
                                {
                                    if (fo.Length >= BackupSetUp_INI_Info.SplitSizeBytes) { bIsSplitFile = true; }
                                    else { bIsSplitFile = false; }
                                }
                                else
                                { bIsSplitFile = false; }
                            }
                            catch { bIsSplitFile = false; }
                        }
                        else { bIsSplitFile = false; }
                        bIsSplitFile = true;
                        log.WriteLog("Backup_BMRFiles() => bReverseSplit : " + bReverseSplit.ToString(), LOG3, SESSION_LOG);
                        log.WriteLog("Backup_BMRFiles() => BackupSet_Info.BackupType : " + BackupSet_Info.BackupType.ToString(), LOG3, SESSION_LOG);
                        log.WriteLog("Backup_BMRFiles() => BMR_Prop.BMR_Bkup_Filepath : " + BMR_Prop.BMR_Bkup_Filepath.ToString(), LOG3, SESSION_LOG);
                        log.WriteLog("Backup_BMRFiles() => bIsSplitFile : " + bIsSplitFile.ToString(), LOG3, SESSION_LOG);

                        // A reverse-split full backup hands the image to the plugin catalog
                        // routine and then waits for the split to finish.
                        if ((BackupSet_Info.BackupType == 4 && bReverseSplit) && (bIsSplitFile))
                        {
                            string BMRFile = BMR_Prop.BMR_Bkup_Filepath;
                            FileInfo filex = new FileInfo(BMRFile);
                            if (filex.Exists)
                            {
                                // Resets the reverse-split flags before UpdateBBCatalog_Plugins.
                                // The wait below depends on RS_SplitCompleted starting out false.
                                RS_ScanCompleted = true;
                                RS_SplitCompleted = false;
                                bRS_Start_SplitRoutine = false;
                                bRSplit_BB_Completed = false;
                                System.DateTime dtLastModified = filex.LastWriteTime;
                                UpdateBBCatalog_Plugins(BMRFile, dtLastModified, "Full Image Backup", "");
                                log.WriteLog("Backup_BMRFiles() => RS_SplitCompleted : " + RS_SplitCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                // Polls every 500 ms until RS_SplitCompleted becomes true. This
                                // method never sets that flag, so it has to be set elsewhere, or
                                // the loop never ends.
                                while (!RS_SplitCompleted)
                                {
                                    Application.DoEvents(); System.Threading.Thread.Sleep(500); Application.DoEvents();
                                    log.WriteLog("Backup_BMRFiles() => RS_SplitCompleted : " + RS_SplitCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                }

                                try { if (System.IO.File.Exists(BMRFile)) { log.WriteLog("Backup_BMRFiles() => Delete Path : " + BMRFile.ToString(), LOG3, SESSION_LOG, "S"); } }
                                catch { }

                                // When split parts exist, the method logs their counts by status
                                // (5 completed, 4 failed, 2 VSS) and starts a 500 ms timer whose
                                // handler processes the parts.
                                if (lstRSplit_Coll.Count > 0)
                                {
                                    RS_ScanCompleted = true;
                                    RS_IsPlugin = true;
                                    log.WriteLog("RS: RS_ScanCompleted - " + RS_ScanCompleted.ToString(), LOG3, SESSION_LOG, "S");
                                    log.WriteLog("RS: RSplit FileCount - " + lstRSplit_Coll.Count, LOG3, SESSION_LOG, "S");
                                    int iCount = 0;
                                    iCount = lstRSplit_Coll.Count(item => item.SplitStatus == 5);
                                    log.WriteLog("RS: Split Completed  - " + iCount, LOG3, SESSION_LOG, "S");
                                    iCount = lstRSplit_Coll.Count(item => item.SplitStatus == 4);
                                    if (iCount > 0) { log.WriteLog("RS: Split Failed     - " + iCount, LOG3, SESSION_LOG, "S"); }
                                    iCount = lstRSplit_Coll.Count(item => item.SplitStatus == 2);
                                    if (iCount > 0) { log.WriteLog("RS: Split VSS Count  - " + iCount, LOG3, SESSION_LOG, "S"); }

                                    tmrRSplit_Plugins = new System.Timers.Timer(500);
                                    tmrRSplit_Plugins.Enabled = true;
                                    tmrRSplit_Plugins.Elapsed += new System.Timers.ElapsedEventHandler(tmrRSplit_Plugins_Elapsed);
                                }

                                Application.DoEvents(); System.Threading.Thread.Sleep(600); Application.DoEvents();
                                // Waits while bRSplit_BB_InProgerss is true, pumping messages
                                // every 500 ms. The timer is then stopped, about 1.5 seconds of
                                // pumping lets pending work drain, and the scan and plugin flags
                                // are cleared for the next run.
                                while (bRSplit_BB_InProgerss)
                                {
                                    Application.DoEvents();
                                    System.Threading.Thread.Sleep(500);
                                    Application.DoEvents();
                                }
                                if (tmrRSplit_Plugins != null) { tmrRSplit_Plugins.Enabled = false; }
                                Application.DoEvents(); System.Threading.Thread.Sleep(500);
                                Application.DoEvents(); System.Threading.Thread.Sleep(500);
                                Application.DoEvents(); System.Threading.Thread.Sleep(500);
                                Application.DoEvents();
                                RS_ScanCompleted = false;
                                IsScanCompleted = false;
                                RS_IsPlugin = false;
                            }
                        }
                        else if (bBackupSetUpSplit || BMRDestinationCount > 1)
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(BMR_Prop.BMR_Bkup_Filepath);
                            if (fi.Exists)
                            {
                                int iSplitType = 0;

                                // These static flags tell the transfer and scan libraries that the
                                // file is a BMR image. ISVHD makes the compressor skip the file.
                                VelreVel.TransferLibrary.isBMR = true;
                                ScanLibrary.ScanEngine.ISBMR = true;
                                // Skip compression for BMR image Backup files
                                rbCompress.xzip.ISVHD = true;

                                // A split is requested only when setup splitting is on and the
                                // file is at least SplitSizeBytes. For example, a 10 GB image with
                                // a 4 GB limit gives 1, and a 3 GB image gives 0.
                                if (bBackupSetUpSplit)
                                {
                                    if (fi.Length >= BackupSetUp_INI_Info.SplitSizeBytes) { iSplitType = 1; }
                                    else { iSplitType = 0; }
                                }
                                else
                                { iSplitType = 0; }
                                // With the SQL temp database option, the split catalog entry goes
                                // to the temp table, and Update_BTemp_Table then applies it.
                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    Append_Catalog_BMR_Split_SQLTDB(sFilename, BMR_Prop.BMR_Bkup_Filepath, FileExt, i64_BMRDriveSize, storeNameBMR, "BMR", "Full", "", iSplitType);
                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    Append_Catalog_BMR_Split(sFilename, BMR_Prop.BMR_Bkup_Filepath, FileExt, i64_BMRDriveSize, storeNameBMR, "BMR", "Full", "", iSplitType);
                                }
                            }
                        }
                        else
                        {
                            // A direct image is cataloged without a file path, using the drive
                            // token, extension, size and store name. The SQL temp database variant
                            // is also followed by Update_BTemp_Table.
                            if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                            {
                                Append_Catalog_BMR_SQLTDB(sFilename, FileExt, i64_BMRDriveSize, storeNameBMR, "BMR", "Full", "");
                                Update_BTemp_Table();
                            }
                            else
                            {
                                Append_Catalog_BMR(sFilename, FileExt, i64_BMRDriveSize, storeNameBMR, "BMR", "Full", "");
                            }
                        }
                    }
                }
            }
            catch (Exception exbmr) { log.WriteLog("Excp(Backup_BMRFiles) - " + exbmr.Message.ToString(), LOG0, BACKUP_LOG, ""); }
        }
        #endregion
    }
}
