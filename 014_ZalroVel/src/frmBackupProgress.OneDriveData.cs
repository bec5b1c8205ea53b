/*
 * Backs up OneDrive files staged in lstOneDrive_Coll, one file per call. Process_OD_Data takes the
 * first entry at Stage 3 and moves it to Stage 4. It adds the file to lstIncludedFiles, then
 * either runs Process_Data or, for backup type 4, sends it to the reverse-split catalog update or
 * to process_BB_ODFile. process_BB_ODFile fills the shared objBitBkup field and chooses between
 * queueing the file for a VSS copy, a full copy and a patch; a patch is chosen from catalog rows,
 * patch-count or size thresholds and the patch result. It then deletes its temporary copies and
 * sets objBitBkup to null. The helpers work out the cached OneDrive temp and root paths, create a
 * directory chain and count substring matches.
 */
using Delimon.Win32.IO;
using RBSysLibNet82;
using RBSyncPurge;
using ScanLibrary;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using RemoteExchClient;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region "OneDrive"

        /// <summary>
        /// Takes the first OneDrive file at Stage 3 and either sends it through Process_Data
        /// (backup types other than 4) or through reverse split or draterel (type 4). The
        /// in-progress flag is cleared after the try/catch, so it is reset even when no Stage 3
        /// file exists or an exception is logged.
        /// </summary>
        private void Process_OD_Data()
        {
            try
            {
                // Each call handles at most one file, so the caller must call again to work
                // through further Stage 3 entries.
                log.WriteLog("=>OD=> Process_OD_Data()", LOG0, DEBUG_LOG);

                // Find file with Stage = 3
                var ODFile = lstOneDrive_Coll.FirstOrDefault(obj => obj.Stage == 3);

                // FirstOrDefault returns the first Stage 3 entry in collection order, or null when
                // there is none; in that case only a log line is written before the flag is reset.
                if (ODFile != null)
                {
                    // The entry is moved to Stage 4 before any other work, so a later call cannot
                    // pick the same entry again, even if the rest of this call throws.
                    ODFile.Stage = 4;
                    log.WriteLog("=>OD=> POD - " + ODFile.Filepath, LOG0, DEBUG_LOG);
                    // Both timestamps stay at the current UTC time when no file exists at
                    // Filepath.
                    var dtCreationTime = DateTime.UtcNow;
                    var dtModifiedDate = DateTime.UtcNow;
                    var PP_File = AppendBS(ODFile.OneDriveDestpath) + ODFile.Filename;
                    // FileInfo is not qualified here, so it resolves to the Delimon.Win32.IO type,
                    // because System.IO is not imported; other calls in this file name System.IO
                    // explicitly.
                    var PP_FileInfo = new FileInfo(ODFile.Filepath);
                    if (PP_FileInfo.Exists)
                    {
                        // CreationTimeUtc
                        dtCreationTime = PP_FileInfo.CreationTimeUtc;
                        dtCreationTime = dtCreationTime.ToUniversalTime();

                        dtModifiedDate = PP_FileInfo.LastWriteTimeUtc;
                        // Write times earlier than a fixed floor are raised to it. The floor value
                        // is parsed without a DateTimeKind, so ToUniversalTime below treats it as
                        // local time and shifts it by the local offset, whereas a real
                        // LastWriteTimeUtc value already has Kind Utc and comes back unchanged.
                        if (dtModifiedDate < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                            dtModifiedDate = Convert.ToDateTime("01/01/1900 11:59:00 AM");
                        dtModifiedDate = dtModifiedDate.ToUniversalTime();
                    }

                    log.WriteLog("=>OD=> ModifiedDate - " + dtModifiedDate, LOG0, DEBUG_LOG);

                    var isLongPath = false;
                    try
                    {
                        // The long-path flag is set when the string returned by ReplaceSingleQuote
                        // is longer than 255 characters; any exception in this check leaves the
                        // flag false.
                        if (ReplaceSingleQuote(ODFile.Filepath).Length > 255)
                        {
                            log.WriteLog("=>OD=> LongPath - True => " + ODFile.Filepath, LOG0, DEBUG_LOG);
                            isLongPath = true;
                        }
                    }
                    catch
                    {
                    }

                    // Backup type 4 goes through the reverse-split and patch logic below; every
                    // other type is handed to Process_Data.
                    if (BackupSet_Info.BackupType != 4)
                    {
                        // For these types the file is appended without a duplicate check, and
                        // Process_Data runs with the per-batch count forced to 1.
                        lstIncludedFiles.Add(new Included_Files(ODFile.Filepath, PP_FileInfo.Extension, dtModifiedDate,
                            ODFile.FileSize, isLongPath, true, ODFile.OneDriveDestpath, ODFile.OneDriveFileID));
                        iScan_Rec_Per_Batch = 1;
                        Process_Data();
                    }
                    else
                    {
                        // For type 4, a Filepath already in lstIncludedFiles is skipped entirely,
                        // so each path is handled once per list.
                        if (!lstIncludedFiles.Exists(x => x.Filepath == ODFile.Filepath))
                        {
                            lstIncludedFiles.Add(new Included_Files(ODFile.Filepath, PP_FileInfo.Extension,
                                dtModifiedDate, ODFile.FileSize, isLongPath, true, ODFile.OneDriveDestpath,
                                ODFile.OneDriveFileID));

                            log.WriteLog("RS: ReverseSplit(P-OD-D) - " + bReverseSplit, LOG3, SESSION_LOG);

                            var sFile = ODFile.Filepath.ToString();
                            // When bReverseSplit is off, every type 4 file goes straight to
                            // process_BB_ODFile.
                            if (bReverseSplit)
                            {
                                if (IsReverseSplitFile(sFile))
                                {
                                    // A reverse-split file is only marked, and its catalog entry
                                    // is updated with the clamped modified date; no copy or patch
                                    // is made on this path.
                                    ODFile.IsRSplitFile = true;
                                    var dtPatchModDate = dtModifiedDate;
                                    UpdateBBCatalog(sFile, dtPatchModDate, ODFile.OneDriveFileID, ODFile.OneDriveDestpath);

                                    // A new 500 ms timer is created only when lstRSplit_Coll holds
                                    // exactly one entry at this point, so no timer is created here
                                    // when the collection is empty or holds more. A
                                    // System.Timers.Timer repeats by default, so tmrRSplit_Elapsed
                                    // keeps firing until the timer is stopped.
                                    if (lstRSplit_Coll.Count == 1)
                                    {
                                        // Timer:Start
                                        tmrRSplit = new System.Timers.Timer(500); // 500 milliseconds
                                        tmrRSplit.Enabled = true;
                                        tmrRSplit.Elapsed += tmrRSplit_Elapsed;
                                    }
                                }
                                else
                                {
                                    process_BB_ODFile(ODFile);
                                }
                            }
                            else
                            {
                                process_BB_ODFile(ODFile);
                            }
                        }
                    }
                }
                else
                {
                    log.WriteLog("=>OD=> No file exist at STAGE 3(Process_OD_Data).", LOG0, DEBUG_LOG);
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("=>OD => Excp(Process_OD_Data) - " + ex.Message, LOG0, DEBUG_LOG);
            }

            // Reset OD flag
            ONEDRIVE_ProcessOD_IN_PROGRESS = false;
        }

        /// <summary>
        /// ODFile must not be null. vssFile is read only when ODFile.Filepath is empty, and it must
        /// be non-null in that case.
        /// </summary>
        private void process_BB_ODFile(OneDrive_Files ODFile, cFile vssFile = null)
        {
            // DrateRel
            objBitBkup = new DrateRel();
            // objBitBkup, mStat and bIsVSSFile are form fields shared with the Do_* routines, so
            // they are reset at the start of each file.
            mStat = 0;
            bIsVSSFile = false;
            var iDBopStage = 0;

            // OneDrive
            var strOneDriveFile = ODFile.Filepath;
            // ODDestpath is kept on the object because the cleanup at the end deletes that file
            // after a successful run.
            objBitBkup.ODFileID = ODFile.OneDriveFileID;
            objBitBkup.ODDestpath = ODFile.OneDriveDestpath;
            log.WriteLog("OneDriveFileID   - " + ODFile.OneDriveFileID, LOG0, DEBUG_LOG);
            log.WriteLog("OneDriveDestpath - " + ODFile.OneDriveDestpath, LOG0, DEBUG_LOG);

            // iDBopStage records progress through the method; it is logged at each phase and
            // included in the final exception message, so a failure can be traced to its phase.
            iDBopStage = 1;
            log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

            // With no OneDrive path, the file is taken from the VSS record: its original name is
            // used for metadata, and VSSFileName names the copy that gets patched.
            if (string.IsNullOrEmpty(strOneDriveFile))
            {
                strOneDriveFile = vssFile.OriginalName;
                objBitBkup.VSSFile = true;
                objBitBkup.VSSFileName = vssFile.VssOriginalFilename;
            }

            // The FileInfo is built before the try block, so an exception from this constructor
            // does not reach the catch or finally below.
            var fi = new FileInfo(strOneDriveFile);
            try
            {
                log.WriteLog("Calling process_BB_ODFile() - " + fi.FullName, LOG3, SESSION_LOG);

                objBitBkup.FileName = fi.FullName;
                objBitBkup.FileExt = fi.Extension;
                objBitBkup.ModifiedDate = fi.LastWriteTimeUtc;
                // Same floor clamp and UTC conversion as in Process_OD_Data.
                if (objBitBkup.ModifiedDate < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                    objBitBkup.ModifiedDate = Convert.ToDateTime("01/01/1900 11:59:00 AM");
                objBitBkup.ModifiedDate = objBitBkup.ModifiedDate.ToUniversalTime();
                // LPathID 0 means the file is not a long path; it is replaced only in the
                // long-path branch below.
                objBitBkup.LPathID = 0;
                objBitBkup.FileSize = fi.Length;
                objBitBkup.IsUnicodeFile = false;

                log.WriteLog("=>OD=> ModifiedDate - " + objBitBkup.ModifiedDate, LOG0, DEBUG_LOG);

                iDBopStage = 2;
                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                // A file that is not already a VSS copy, is within the long-path limit and is
                // reported by IsVSSFile is queued in the VSS collection and then skipped. The
                // return runs the finally block, so objBitBkup becomes null and the OneDrive temp
                // file is not deleted on this path.
                if (!objBitBkup.VSSFile && objBitBkup.FileName.Length <= Counter.LongPathFile_CharLimit &&
                    IsVSSFile(objBitBkup.FileName))
                {
                    iDBopStage = 3;
                    log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                    var objFile = new cFile();
                    lstVSSFiles.Add(objBitBkup.FileName);

                    // VssTempPath is built from TempPath with one separator before VssTemp, and
                    // the folder is created if it is missing.
                    if (!Preferences.TempPath.EndsWith("\\"))
                        VssTempPath = AppendBS(Preferences.TempPath) + "VssTemp";
                    else
                        VssTempPath = Preferences.TempPath + "VssTemp";
                    if (!System.IO.Directory.Exists(VssTempPath))
                        System.IO.Directory.CreateDirectory(VssTempPath);

                    objFile.OriginalName = objBitBkup.FileName;
                    objFile.OriginalSize = objBitBkup.FileSize;
                    objFile.LongPathID = 0;
                    objFile.LongPathName = "";
                    objFile.SubFolder = "";
                    objFile.FileCount = 1;
                    objFile.VssBackupRequired = true;
                    objFile.VssBackupFinished = false;

                    // The required-file counter is raised before the record is added to the VSS
                    // collection.
                    mcPrepSet.IncrementVssRequiredFileCount();

                    objFile.ErrorNumber = 0;
                    objFile.ModDate = objBitBkup.ModifiedDate;

                    objFile.VssOriginalFilename = AppendBS(VssTempFolder) + FileNameOnly(objBitBkup.FileName);
                    // The backup copy name puts the current mcPrepSet.VSSFileIndex in front of the
                    // bare file name, inside VssTempFolder.
                    objFile.VssBackupFile = AppendBS(VssTempFolder) + mcPrepSet.VSSFileIndex +
                                            FileNameOnly(objBitBkup.FileName);

                    mcPrepSet.AddFileToVSSCollection(objFile);

                    log.WriteLog("[Open File] found - " + objBitBkup.FileName, LOG1, BACKUP_LOG);
                    Counter.VSS_Count++;
                    return;
                }

                iDBopStage = 4;
                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                // Now begin to process file
                // get LongPathID and LongPathFile if any
                if (objBitBkup.FileName.Length > Counter.LongPathFile_CharLimit)
                {
                    var LPathID = new int();
                    var lpFile = "";
                    try
                    {
                        iDBopStage = 5;
                        log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                        // On a first incremental run, lpFile stays empty when it is passed in;
                        // otherwise a unique name from get_UniqueFilename_From_Longpath256 is
                        // passed in.
                        if (!BackupSet_Info.Incremental_FirstTime)
                        {
                            // get unique filename: without datetime
                            lpFile = get_UniqueFilename_From_Longpath256();
                        }

                        process_LongPath_Delimon(objBitBkup.FileName, objBitBkup.FileExt, out LPathID, out lpFile,
                            lpFile);

                        objBitBkup.LPathID = LPathID;
                        objBitBkup.LPFileName = AppendBS(BackupSet_Info.Long_Path) + lpFile;

                        log.WriteLog("LPathID - " + LPathID, LOG3, SESSION_LOG);
                        log.WriteLog("LPFilename - " + lpFile, LOG3, SESSION_LOG);
                    }
                    catch (Exception ex)
                    {
                        // If the long-path step fails, the file is skipped: the return still runs
                        // the finally block, but none of the cleanup steps below run.
                        log.WriteLog("Excp(process_BB_ODFile) - " + ex.Message, LOG0, BACKUP_LOG);
                        return;
                    }
                }

                iDBopStage = 6;
                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                // genstr is used only in the size-threshold branch, to name the patch file.
                var genstr = new GenerateStoreName();
                // On a first incremental run, every file gets the full routine in mode 0, with no
                // catalog lookup.
                if (BackupSet_Info.Incremental_FirstTime)
                {
                    iDBopStage = 7;
                    log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                    // First backup or files added newly, call full routine

                    log.WriteLog("First time backup so do full backup", LOG3, SESSION_LOG);

                    Do_Full_Routine_BB_Delimon(fi, 0);
                }
                else
                {
                    iDBopStage = 8;
                    log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                    // Not first time backup
                    var strSQL1 = "";
                    // Long-path files are matched either through LongPaths256 (folder plus
                    // backslash plus file) or by the Patch file name directly. Single quotes are
                    // doubled inside the literals. DB_Type 0 gets nested parenthesized joins, and
                    // the other types get N-prefixed Unicode literals. ORDER BY CatalogID DESC
                    // with TOP 1 picks the newest catalog row.
                    if (objBitBkup.LPathID > 0)
                    {
                        if (DBConn.DB_Type == 0)
                            strSQL1 =
                                "SELECT Top 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                " FROM (([Patch] P " +
                                " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID) " +
                                " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID) " +
                                " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID + " AND " +
                                "((L.SourceFolder + '\\' + L.SourceFile) = '" +
                                objBitBkup.FileName.Replace("'", "''") + "' OR " + "P.[Filename] = '" +
                                objBitBkup.FileName.Replace("'", "''") + "') AND " + "P.CatalogID > 0) " +
                                " ORDER BY CatalogID DESC";
                        else
                            strSQL1 =
                                "SELECT TOP 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                " FROM [Patch] P " +
                                " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID " +
                                " LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID " +
                                " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID + " AND " +
                                "((L.SourceFolder + '\\' + L.SourceFile) = N'" +
                                objBitBkup.FileName.Replace("'", "''") + "' OR " + "P.[Filename] = N'" +
                                objBitBkup.FileName.Replace("'", "''") + "') AND " + "P.CatalogID > 0) " +
                                " ORDER BY CatalogID DESC";
                    }
                    else
                    {
                        // Short-path files match on the Patch file name only, and additionally
                        // require the catalog row to have Status 2.
                        if (DBConn.DB_Type == 0)
                            strSQL1 = "SELECT TOP 1 * FROM [Patch] P" +
                                      " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.[ID] " +
                                      " WHERE C.[Status] = 2 AND C.SetNameID = " + BackupSet_Info.SetNameID +
                                      " AND P.[Filename] = '" + fi.FullName.Replace("'", "''") +
                                      "' AND P.CatalogID > 0 " + " ORDER BY CatalogID DESC";
                        else
                            strSQL1 = "SELECT TOP 1 * FROM [Patch] P" +
                                      " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.[ID] " +
                                      " WHERE C.[Status] = 2 AND C.SetNameID = " + BackupSet_Info.SetNameID +
                                      " AND P.[Filename] = N'" + fi.FullName.Replace("'", "''") +
                                      "' AND P.CatalogID > 0 " + " ORDER BY CatalogID DESC";
                    }

                    log.WriteLog("QUERY - " + strSQL1, LOG3, SESSION_LOG);

                    var dt1 = new DataTable();
                    // The empty DataTable created above is replaced by whatever get_Data returns.
                    dt1 = RBScanningDAL.get_Data(strSQL1, "Patch");

                    iDBopStage = 9;
                    log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                    // If get_Data returns null, neither branch runs, and dt1.Dispose below throws;
                    // that exception is swallowed by its empty catch.
                    if (dt1 != null)
                    {
                        if (dt1.Rows.Count > 0)
                        {
                            // get its patch file
                            objBitBkup.PatchCount = Convert.ToInt64(dt1.Rows[0]["PatchCount"] != null
                                ? dt1.Rows[0]["PatchCount"]
                                : "0");
                            objBitBkup.CatalogID = Convert.ToInt64(dt1.Rows[0]["CatalogID"] != null
                                ? dt1.Rows[0]["CatalogID"]
                                : "0");
                            objBitBkup.BasePatchName = Convert.ToString(dt1.Rows[0]["BasePatchName"]) != null
                                ? Convert.ToString(dt1.Rows[0]["BasePatchName"])
                                : "";
                        }
                        else
                        {
                            // With no matching row, the file is treated as new and copied in full
                            // with mode 0.
                            iDBopStage = 10;
                            log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                            // File may be added newly
                            log.WriteLog("File may be added newly.", LOG3, SESSION_LOG);
                            log.WriteLog("NEW FILE(File may be added newly) - " + strOneDriveFile, LOG3, BACKUP_LOG);
                            Do_Full_Routine_BB_Delimon(fi, 0);
                        }
                    }

                    try
                    {
                        dt1.Dispose();
                    }
                    catch (Exception)
                    {
                    }

                    iDBopStage = 11;
                    log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                    // A nonzero CatalogID means an earlier backup exists; whether its base file is
                    // still in DRATEREL_TEMPPATH decides between a patch and a full copy.
                    if (objBitBkup.CatalogID != 0)
                    {
                        // Not first time, Continue
                        if (!System.IO.File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                        {
                            // if false, recopy master and re-do the 'Do_Full_Routine_BB()'
                            //    Current file will be backed up as 'full' instead of 'patch',
                            //    otherwise, this current file will not get any infomation and backup status
                            //    after re-copying master file.
                            iDBopStage = 12;
                            log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                            log.WriteLog("Base file not exists, do full backup - " +
                                         AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG);
                            // Before each mode 2 full copy, the current base name is saved in
                            // Last_BasePatchName.
                            objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                            Do_Full_Routine_BB_Delimon(fi, 2);
                        }
                        else
                        {
                            // A PatchThreshold of 0 selects the count-based limit; any other value
                            // selects the size-based comparison further below.
                            if (Sch_Prop.PatchThreshold == 0)
                            {
                                iDBopStage = 13;
                                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                                log.WriteLog("Roll-Forward Threshold enabled.", LOG3, SESSION_LOG);

                                // If PatchNumber == 0, go ahead to generate patch, which would be counted increasingly until limit
                                // is reached, then re-do the original file instead of patch
                                if (Sch_Prop.PatchNumber == 0)
                                {
                                    // If PatchNumber == 0, go ahead to generate patch, which would be counted increasingly until limit
                                    // is reached, then re-do the original file instead of patch
                                    log.WriteLog("Roll-Forward Threshold limit not reached, do patch backup.", LOG3,
                                        SESSION_LOG);
                                    Do_Patch_Routine_BB_Delimon(fi, 1, false);
                                }
                                else if (Sch_Prop.PatchNumber > 0)
                                {
                                    // Count limit example: with PatchNumber 5, a PatchCount of 4
                                    // gives a patch, while a PatchCount of 5 or more gives a full
                                    // copy with mode 2.
                                    iDBopStage = 14;
                                    log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                                    // if PatchNumber > 0, compare and then do it
                                    log.WriteLog("PatchNumber - " + Sch_Prop.PatchNumber, LOG3, SESSION_LOG);
                                    log.WriteLog("PatchCount - " + objBitBkup.PatchCount, LOG3, SESSION_LOG);
                                    if (Sch_Prop.PatchNumber > objBitBkup.PatchCount)
                                    {
                                        // not exceed the limit, create patch
                                        log.WriteLog("Roll-Forward Threshold limit not reached, do patch backup.",
                                            LOG3,
                                            SESSION_LOG);
                                        Do_Patch_Routine_BB_Delimon(fi, 1, false);
                                    }
                                    else
                                    {
                                        // if reach the limitation, re-do the original file(cp /m /a)
                                        log.WriteLog("Roll-Forward Threshold limit is reached, do full backup.", LOG3,
                                            SESSION_LOG);
                                        objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                        Do_Full_Routine_BB_Delimon(fi, 2);
                                    }
                                }

                                // When PatchNumber is negative, neither branch above runs, so no
                                // backup routine is called for the file on this path.
                                iDBopStage = 15;
                                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);
                            }
                            else
                            {
                                iDBopStage = 16;
                                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                                //Compare patch size with base file size
                                log.WriteLog("Threshold size is set, do compare file size.", LOG3, SESSION_LOG);
                                // Both branches build the same name from the full path,
                                // PatchCount, the next subfolder and the file length; the name is
                                // relative to DRATEREL_TEMPPATH.
                                if (objBitBkup.LPathID == 0)
                                    objBitBkup.PatchName =
                                        genstr.GenTargetFileName(fi.FullName, objBitBkup.PatchCount,
                                            BackupSet_Info.Next_SubFolder, fi.Length);
                                else
                                    objBitBkup.PatchName =
                                        genstr.GenTargetFileName(fi.FullName, objBitBkup.PatchCount,
                                            BackupSet_Info.Next_SubFolder, fi.Length);

                                iDBopStage = 17;
                                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                                // Check and create sub folder for temp patch creation if not exist and generate patch
                                if (System.IO.Directory.Exists(DRATEREL_TEMPPATH))
                                {
                                    // Check subfolder
                                    if (!System.IO.Directory.Exists(AppendBS(DRATEREL_TEMPPATH) +
                                                          BackupSet_Info.Next_SubFolder))
                                        System.IO.Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) +
                                                                  BackupSet_Info.Next_SubFolder);

                                    if (System.IO.Directory.Exists(AppendBS(DRATEREL_TEMPPATH) +
                                                         BackupSet_Info.Next_SubFolder))
                                    {
                                        iDBopStage = 18;
                                        log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                                        // setPatchParameters is called before either patch
                                        // generator runs.
                                        setPatchParameters();

                                        try
                                        {
                                            log.WriteLog("Patch creation - START", LOG3, SESSION_LOG);
                                            var iLoop = 0;

                                            var strFilename = "";
                                            // The patch source is the staged long-path copy when
                                            // LPathID is set; otherwise it is the VSS copy, if
                                            // there is one, or the original file.
                                            if (objBitBkup.LPathID == 0)
                                            {
                                                strFilename = fi.FullName;
                                                if (objBitBkup.VSSFile)
                                                    strFilename = objBitBkup.VSSFileName;
                                            }
                                            else
                                            {
                                                strFilename = objBitBkup.LPFileName;
                                            }

                                            log.WriteLog(
                                                "process_BB_ODFile() - BackupSetUp_INI_Info.OverrideDrateRel: " +
                                                BackupSetUp_INI_Info.OverrideDrateRel, LOG3, SESSION_LOG);
                                            // With OverrideDrateRel set, PatchCreateNew is used
                                            // and nothing is polled; otherwise PwgGeneratePatch is
                                            // followed by the status loop below.
                                            if (BackupSetUp_INI_Info.OverrideDrateRel)
                                            {
                                                objBitBkup.PatchResult = PatchCreateNew(
                                                    AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName,
                                                    strFilename,
                                                    AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                            }
                                            else
                                            {
                                                if (objBitBkup.LPathID == 0)
                                                    objBitBkup.PatchResult = PwgGeneratePatch(
                                                        AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName,
                                                        strFilename,
                                                        AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                                else
                                                    objBitBkup.PatchResult = PwgGeneratePatch(
                                                        AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName,
                                                        strFilename,
                                                        AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);

                                                iDBopStage = 19;
                                                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                                                // The loop ends only once PwgGetRunningStatus has
                                                // returned 65535 or more and the patch file is no
                                                // longer in use. While the status is below that, the
                                                // loop sleeps 2 seconds between polls. Once the
                                                // status is reached but the file is still in use, it
                                                // re-checks FileInUse without sleeping.
                                                Thread.Sleep(2000);
                                                mStat = PwgGetRunningStatus();
                                                while (iLoop == 0)
                                                {
                                                    // wait for po file to complete
                                                    log.WriteLog("Creating patch(wait)..." +
                                                                 AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName,
                                                        LOG3, SESSION_LOG);
                                                    if (mStat >= 65535)
                                                    {
                                                        if (!FileInUse(AppendBS(DRATEREL_TEMPPATH) +
                                                                       objBitBkup.PatchName))
                                                            iLoop = 1;
                                                    }
                                                    else
                                                    {
                                                        Thread.Sleep(2000);
                                                        mStat = PwgGetRunningStatus();
                                                    }
                                                }
                                            }

                                            // After a further 2-second wait, FileSize is
                                            // overwritten with the patch file's length.
                                            Thread.Sleep(2000);
                                            objBitBkup.FileSize =
                                                new System.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) +
                                                                       objBitBkup.PatchName).Length;
                                            log.WriteLog("Patch creation - END", LOG3, SESSION_LOG);
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure during patch creation is only logged; the
                                            // existence check below then decides between a patch
                                            // and a full copy.
                                            log.WriteLog("Excp(process_BB_ODFile) - " + ex.Message, LOG3, SESSION_LOG);
                                        }
                                    }
                                }

                                iDBopStage = 20;
                                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                                // Compare Patch file size with base file size
                                if (System.IO.File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                                {
                                    var file_size =
                                        new System.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName)
                                            .Length;
                                    var patch_size =
                                        new System.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName)
                                            .Length;
                                    // Size threshold example: with a 10,000-byte base file and a
                                    // PatchThreshold of 30, reserved_size is 3,000. A 2,500-byte
                                    // patch is kept and used, while a patch of 3,000 bytes or more
                                    // is deleted and the file is copied in full.
                                    var reserved_size = file_size * Sch_Prop.PatchThreshold / 100;
                                    log.WriteLog("Threshold size - " + Sch_Prop.PatchThreshold, LOG3, SESSION_LOG);
                                    log.WriteLog("Patch file size - " + patch_size, LOG3, SESSION_LOG);
                                    log.WriteLog("Base file size - " + file_size, LOG3, SESSION_LOG);
                                    log.WriteLog("Threshold percent size - " + reserved_size, LOG3, SESSION_LOG);

                                    if (patch_size < reserved_size)
                                    {
                                        // if smaller than PATCH_THRESHOLD, continue using this patch
                                        log.WriteLog("Threshold size limit is not reached, do patch backup.", LOG3,
                                            SESSION_LOG);
                                        Do_Patch_Routine_BB_Delimon(fi, 1, true);
                                    }
                                    else
                                    {
                                        // else, remove it and re-do the original file instead of patch
                                        log.WriteLog("Threshold size limit is reached, do full backup.", LOG3,
                                            SESSION_LOG);
                                        try
                                        {
                                            // A failed delete of the oversized patch is ignored,
                                            // and the full copy goes ahead.
                                            System.IO.File.Delete(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                        }
                                        catch
                                        {
                                            // ignored
                                        }

                                        objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                        Do_Full_Routine_BB_Delimon(fi, 2);
                                    }
                                }
                                else
                                {
                                    // Without a patch file, a full copy is made instead.
                                    log.WriteLog("Patch file not exists - " + AppendBS(DRATEREL_TEMPPATH) +
                                                 objBitBkup.PatchName, LOG0, BACKUP_LOG);
                                    objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                    Do_Full_Routine_BB_Delimon(fi, 2);
                                }
                            }
                        }
                    }
                }

                iDBopStage = 21;
                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);

                // IsUnicodeFile is false when set above, so this block runs only if something
                // called in between sets it; any leftover patch is then removed before a mode 2
                // full copy.
                if (objBitBkup.IsUnicodeFile)
                {
                    // when special character included file has same file path with other
                    // and also has no patch data, do full backup on it.

                    // recopy the special char file and mark it as full backup
                    log.WriteLog("Special char file & patch size zero, so force to do full backup.", LOG3, SESSION_LOG);
                    if (System.IO.File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                        System.IO.File.Delete(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);

                    objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                    log.WriteLog("Last_BasePatchName - " + objBitBkup.Last_BasePatchName, LOG3, SESSION_LOG);
                    Do_Full_Routine_BB_Delimon(fi, 2);
                }

                // Remove LongPath file and VSS file;
                if (objBitBkup.LPathID > 0 && !string.IsNullOrEmpty(objBitBkup.LPFileName) &&
                    System.IO.File.Exists(objBitBkup.LPFileName))
                    System.IO.File.Delete(objBitBkup.LPFileName);
                if (objBitBkup.VSSFile && System.IO.File.Exists(objBitBkup.VSSFileName))
                    System.IO.File.Delete(objBitBkup.VSSFileName);

                // Delete OD source file for save some space on OD temp location
                if (!string.IsNullOrEmpty(objBitBkup.ODDestpath) && System.IO.File.Exists(objBitBkup.ODDestpath))
                {
                    // The OneDrive temp copy at ODDestpath is deleted to free space; this happens
                    // only on the path that reaches this point.
                    log.WriteLog("DELE - " + objBitBkup.ODDestpath, LOG3, SESSION_LOG);
                    System.IO.File.Delete(objBitBkup.ODDestpath);
                }

                iDBopStage = 22;
                log.WriteLog("Process BB - Phase - " + iDBopStage, LOG3, DEBUG_LOG);
            }
            catch (Exception ex)
            {
                // Any exception is logged together with the last recorded phase number, and the
                // file is not retried here.
                log.WriteLog("Excp(process_BB_ODFile) - Phase - " + iDBopStage + " :: " + ex.Message, LOG3,
                    SESSION_LOG);
            }
            finally
            {
                // objBitBkup is set to null on every exit, including the early returns, so no code
                // may rely on it after this method returns.
                log.WriteLog("Completed process_BB_ODFile() - " + fi.FullName, LOG3, SESSION_LOG);
                fi = null;
                objBitBkup = null;
            }
        }

        /// <summary>
        /// ONEDRIVE_TEMPPATH and ONEDRIVE_ROOTPATH are worked out only while they are empty; once
        /// set, later calls only log the root path.
        /// </summary>
        private void getOneDriveTemppath(string sFilepath)
        {
            try
            {
                // Lookup order: the ODTemp key of the NGClient section in the setup INI, then
                // Preferences.TempPath; if both are empty, the temp path stays empty and no folder
                // is created.
                if (string.IsNullOrEmpty(ONEDRIVE_TEMPPATH))
                {
                    // Get the temp path from ini of from BMR
                    var strOneDriveIni = AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) +
                                         BackupSetUp_INI_Info.BackupSetUpINI_Name;
                    if (System.IO.File.Exists(strOneDriveIni))
                    {
                        var ODIni = new INIFile(strOneDriveIni);
                        ONEDRIVE_TEMPPATH = ODIni.IniReadValue("NGClient", "ODTemp", "");
                        log.WriteLog("ONEDRIVE_TEMPPATH-1 - " + ONEDRIVE_TEMPPATH, LOG0, DEBUG_LOG);
                    }

                    if (string.IsNullOrEmpty(ONEDRIVE_TEMPPATH))
                    {
                        if (!string.IsNullOrEmpty(Preferences.TempPath))
                            ONEDRIVE_TEMPPATH = AppendBS(Preferences.TempPath);
                        log.WriteLog("ONEDRIVE_TEMPPATH-2 - " + ONEDRIVE_TEMPPATH, LOG0, DEBUG_LOG);
                    }

                    if (!string.IsNullOrEmpty(ONEDRIVE_TEMPPATH))
                    {
                        // The check ignores case, so an INI value of D:\Cache becomes
                        // D:\Cache\ODTemp, while D:\Cache\odtemp is left as it is; the folder is
                        // then created if it is missing.
                        if (ONEDRIVE_TEMPPATH.ToLower().EndsWith("odtemp") == false)
                            ONEDRIVE_TEMPPATH += "\\ODTemp";

                        if (!System.IO.Directory.Exists(ONEDRIVE_TEMPPATH))
                            System.IO.Directory.CreateDirectory(ONEDRIVE_TEMPPATH);
                        log.WriteLog("ONEDRIVE_TEMPPATH-3 - " + ONEDRIVE_TEMPPATH, LOG0, DEBUG_LOG);
                    }
                }

                // The root path is worked out in its own try block, so a failure here does not
                // undo the temp path already set.
                try
                {
                    // The root is the prefix of sFilepath up to and including the first occurrence
                    // of OD_SKIP_DIRECTORY_JUNCTION in the lowercased path. If it is not found,
                    // IndexOf returns -1 and the root becomes the first Length-1 characters, or an
                    // exception is logged when sFilepath is shorter than the constant.
                    if (string.IsNullOrEmpty(ONEDRIVE_ROOTPATH))
                        ONEDRIVE_ROOTPATH =
                            sFilepath.Substring(0,
                                sFilepath.ToLower().IndexOf(OD_SKIP_DIRECTORY_JUNCTION) +
                                OD_SKIP_DIRECTORY_JUNCTION.Length);
                    log.WriteLog("ONEDRIVE_ROOTPATH - " + ONEDRIVE_ROOTPATH, LOG0, DEBUG_LOG);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(getOneDriveTemppath) - " + ex.Message, LOG0, DEBUG_LOG);
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(getOneDriveTemppath) - " + ex.Message, LOG0, DEBUG_LOG);
            }
        }

        /// <summary>
        /// Directory here is the Delimon.Win32.IO type. The method returns true only if the
        /// directory exists after the attempt; any exception is logged and gives false.
        /// </summary>
        private bool check_Directory_Exist(string sDestPath)
        {
            var bResult = false;
            try
            {
                if (!Directory.Exists(sDestPath))
                {
                    var sPath = "";
                    // The path is rebuilt one segment at a time, and each missing level is
                    // created: D:\A\B gives D:\, then D:\A\, then D:\A\B\. Empty segments, such as
                    // those from a trailing backslash, add another backslash to the prefix.
                    foreach (var dir in sDestPath.Split('\\'))
                    {
                        sPath = sPath + dir + "\\";
                        if (!Directory.Exists(sPath))
                            Directory.CreateDirectory(sPath);
                    }
                }

                if (Directory.Exists(sDestPath))
                    bResult = true;
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(check_Directory_Exist) - " + ex.Message, LOG0, DEBUG_LOG);
            }

            return bResult;
        }

        #endregion

        #region "Custom - Functions"

        /// <summary>
        /// Counts non-overlapping matches: for text aaaa and pattern aa the result is 2. Null input
        /// is logged and gives 0.
        /// </summary>
        private int CountOccurrences(string text, string pattern)
        {
            var count = 0;
            var i = 0;
            try
            {
                // Only text is lowercased, so the match ignores case only when the pattern is
                // already lowercase.
                text = text.ToLower();
                while ((i = text.IndexOf(pattern, i)) != -1)
                {
                    i += pattern.Length;
                    count++;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(CountOccurrences) - " + ex.Message, LOG0, DEBUG_LOG);
            }

            return count;
        }

        #endregion
    }
}
