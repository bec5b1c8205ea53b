/*
 * Backs up a single file by patching it against a stored base, or by a full copy, and drives the
 * whole decision in one method. The method fills the form-level objBitBkup record from the file's
 * metadata and may queue the file for a VSS pass or stage a long-path copy. On a first-time
 * incremental run it goes straight to a full routine. Otherwise it looks up the newest
 * Patch/Catalog row for the file and chooses between a patch and a full backup, using either a
 * patch-count limit or a patch-size percentage. Temporary copies are deleted at the end, and
 * objBitBkup is cleared in the finally block, so nothing outside this call should rely on it
 * afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;


using System.Data;
using System.Data.SqlClient;
using System.Threading;

using Microsoft.Experimental.IO;




namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region bbDelimon()
        /// <summary>
        /// Takes either a real path or, when sFilepath is null or empty, a queued VSS entry whose
        /// OriginalName becomes the path and whose VssOriginalFilename is recorded as the file to
        /// read. Every return path passes through the finally block, so the completion log line is
        /// always written.
        /// </summary>
        private void process_DrateRel_File_Delimon(string sFilepath, cFile vssFile = null)
        {
            // objBitBkup and mStat are form fields that are rebuilt or reset on each call, so no
            // state from the previous file carries over into this one.
            objBitBkup = new DrateRel();
            mStat = 0;
            bIsVSSFile = false;
            // Phase is a progress marker for logging only. It is written to the debug log at each
            // stage and is included in the catch-all exception message, so a failure can be traced
            // to the last stage reached.
            int Phase = 0;
            Phase = 1;
            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
            // This path expects vssFile to be supplied. Marking VSSFile here also stops the
            // open-file check below from queuing the same file a second time.
            if (string.IsNullOrEmpty(sFilepath))
            {
                sFilepath = vssFile.OriginalName;
                objBitBkup.VSSFile = true;
                objBitBkup.VSSFileName = vssFile.VssOriginalFilename;
            }
            Delimon.Win32.IO.FileInfo fi = new Delimon.Win32.IO.FileInfo(sFilepath);
            try
            {
                log.WriteLog(("Calling process_DrateRel_File_Delimon() - " + fi.FullName), LOG3, SESSION_LOG, "S");
                objBitBkup.FileName = fi.FullName;
                objBitBkup.FileExt = fi.Extension;
                objBitBkup.ModifiedDate = fi.LastWriteTimeUtc;
                // Modification times earlier than a fixed floor value are raised to that floor, so
                // every stored date is at or after it.
                if (objBitBkup.ModifiedDate < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                {
                    objBitBkup.ModifiedDate = Convert.ToDateTime("01/01/1900 11:59:00 AM");
                }
                objBitBkup.ModifiedDate = objBitBkup.ModifiedDate.ToUniversalTime();
                objBitBkup.LPathID = 0;
                objBitBkup.FileSize = fi.Length;
                // IsUnicodeFile starts false. The forced full backup near the end runs only if one
                // of the routines called in between sets it on objBitBkup.
                objBitBkup.IsUnicodeFile = false;
                Phase = 2;
                log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                string sSourceFile = objBitBkup.FileName;
                // The open-file check is skipped for files that are already VSS entries and for
                // paths longer than LongPathFile_CharLimit. Long paths go on to the long-path
                // handling below.
                if (!objBitBkup.VSSFile && sSourceFile.Length <= Counter.LongPathFile_CharLimit)
                {
                    // An open file is only queued here. No patch or full routine runs for it on
                    // this call, and the return still passes through the finally block.
                    if (IsVSSFile(sSourceFile))
                    {
                        Phase = 3;
                        log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                        cFile objVSSFile = new cFile();
                        lstVSSFiles.Add(objBitBkup.FileName);
                        // AppendBS is applied only when TempPath lacks a trailing backslash, so
                        // the folder name is joined with exactly one separator in both branches.
                        if (!(Preferences.TempPath.EndsWith("\\")))
                        {
                            VssTempPath = AppendBS(Preferences.TempPath) + "VssTemp";
                        }
                        else
                        {
                            VssTempPath = Preferences.TempPath + "VssTemp";
                        }
                        if (!(System.IO.Directory.Exists(VssTempPath)))
                        {
                            System.IO.Directory.CreateDirectory(VssTempPath);
                        }
                        objVSSFile.OriginalName = objBitBkup.FileName;
                        objVSSFile.OriginalSize = objBitBkup.FileSize;
                        objVSSFile.LongPathID = 0;
                        objVSSFile.LongPathName = "";
                        objVSSFile.SubFolder = "";
                        objVSSFile.FileCount = 1;
                        objVSSFile.VssBackupRequired = true;
                        objVSSFile.VssBackupFinished = false;
                        // The required-file count is incremented once per queued file, just before
                        // the entry is added to the collection.
                        mcPrepSet.IncrementVssRequiredFileCount();
                        objVSSFile.ErrorNumber = 0;
                        objVSSFile.ModDate = objBitBkup.ModifiedDate;
                        objVSSFile.VssOriginalFilename = AppendBS(VssTempFolder) + FileNameOnly(objBitBkup.FileName);
                        // The backup file name is prefixed with the current VSSFileIndex, so two
                        // open files that share a name stay separate in the temp folder.
                        objVSSFile.VssBackupFile = AppendBS(VssTempFolder) + mcPrepSet.VSSFileIndex.ToString() + FileNameOnly(objBitBkup.FileName);
                        mcPrepSet.AddFileToVSSCollection(objVSSFile);
                        log.WriteLog("[Open File] found - " + objBitBkup.FileName, LOG1, BACKUP_LOG, "S");
                        Counter.VSS_Count++;
                        return;
                    }
                }
                Phase = 4;
                log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                // Paths longer than the character limit are handled through
                // process_LongPath_Delimon, which returns an LPathID and a file name. The name is
                // combined with BackupSet_Info.Long_Path to form LPFileName, which later serves as
                // the patch source and is deleted when the method ends.
                if (objBitBkup.FileName.Length > Counter.LongPathFile_CharLimit)
                {
                    int LPathID;
                    string sLPFilename = "";

                    try
                    {
                        Phase = 5;
                        log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                        // A unique name is generated only on a non-first-time run and is passed as
                        // the last argument. The out parameter then overwrites sLPFilename with
                        // whatever process_LongPath_Delimon returns.
                        if (!(BackupSet_Info.Incremental_FirstTime))
                        {
                            sLPFilename = get_UniqueFilename_From_Longpath256();
                        }
                        process_LongPath_Delimon(objBitBkup.FileName, objBitBkup.FileExt, out LPathID, out sLPFilename, sLPFilename);
                        objBitBkup.LPathID = LPathID;
                        
                        objBitBkup.LPFileName = AppendBS(BackupSet_Info.Long_Path) + sLPFilename;
                        log.WriteLog(("LPathID - " + LPathID.ToString()), LOG3, SESSION_LOG, "S");
                        log.WriteLog(("LPFilename - " + sLPFilename.ToString()), LOG3, SESSION_LOG, "S");
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog(("Excp(Process_DrateRel_File) - " + ex.Message.ToString()), LOG0, BACKUP_LOG, "S");
                        return;
                    }
                }

                Phase = 6;
                log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                GenerateStoreName genStoreName = new GenerateStoreName();
                // With no earlier backup to patch against, the first incremental run always takes
                // the full routine with both extra arguments set to 0.
                if (BackupSet_Info.Incremental_FirstTime)
                {
                    Phase = 7;
                    log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                    log.WriteLog("First time backup so do full backup", LOG3, SESSION_LOG, "S");
                    Do_Full_Routine_BB_Delimon(fi, 0, 0);
                }
                else
                {
                    Phase = 8;
                    log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                    string Sql = "";
                    // Long-path files are matched either through LongPaths256, by rebuilding
                    // SourceFolder + '\' + SourceFile, or by the Patch file name. Ordering by
                    // CatalogID DESC with TOP 1 picks the newest catalog entry. Single quotes are
                    // doubled so the path fits inside the quoted literal.
                    if (objBitBkup.LPathID > 0)
                    {
                        // The two DB_Type branches build the same query. The DB_Type 0 form wraps
                        // the joins in parentheses and uses plain string literals, while the other
                        // form uses LEFT OUTER JOIN and N-prefixed literals.
                        if (DBConn.DB_Type == 0)
                        {
                            Sql = "SELECT Top 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                  " FROM (([Patch] P " +
                                  " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID) " +
                                  " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID) " +
                                  " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID +
                                  " AND ((L.SourceFolder + '\\' + L.SourceFile) = '" + objBitBkup.FileName.Replace("'", "''") + "'" +
                                  " OR P.[Filename] = '" + objBitBkup.FileName.Replace("'", "''") + "') " +
                                  " AND P.CatalogID > 0) " +
                                  " ORDER BY CatalogID DESC";
                        }
                        else
                        {
                            Sql = "SELECT TOP 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                  " FROM [Patch] P " +
                                  " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID " +
                                  " LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID " +
                                  " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID + 
                                  " AND ((L.SourceFolder + '\\' + L.SourceFile) = N'" + objBitBkup.FileName.Replace("'", "''") + "'" +
                                  " OR P.[Filename] = N'" + objBitBkup.FileName.Replace("'", "''") + "') " +
                                  " AND P.CatalogID > 0) " +
                                  " ORDER BY CatalogID DESC";
                        }
                    }
                    else
                    {
                        // For ordinary paths the lookup also requires Catalog Status equal to 2
                        // and compares against fi.FullName directly, with no join to LongPaths256.
                        if (DBConn.DB_Type == 0)
                        {
                            Sql = "SELECT TOP 1 * FROM [Patch] P " +
                                    " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.[ID] " +
                                    " WHERE C.[Status] = " + 2 + " AND C.SetNameID = " + BackupSet_Info.SetNameID +
                                    " AND P.[Filename] = '" + fi.FullName.Replace("'", "''") + "' AND P.CatalogID > 0 " +
                                    " ORDER BY CatalogID DESC";
                        }
                        else
                        {
                            Sql = "SELECT TOP 1 * FROM [Patch] P " +
                                    " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.[ID] " +
                                    " WHERE C.[Status] = " + 2 + " AND C.SetNameID = " + BackupSet_Info.SetNameID +
                                    " AND P.[Filename] = N'" + fi.FullName.Replace("'", "''") + "' AND P.CatalogID > 0 " +
                                    " ORDER BY CatalogID DESC";
                        }
                    }
                    log.WriteLog(("QUERY - " + Sql), LOG3, SESSION_LOG, "S");
                    DataTable dt = new DataTable();
                    dt = RBScanningDAL.get_Data(Sql, "Patch");
                    Phase = 9;
                    log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                    if (dt != null) {
                        // Only the newest row is read. Its PatchCount, CatalogID and BasePatchName
                        // decide everything from here on: which base file is used, how many
                        // patches already exist, and whether the patch branches run at all.
                        if (dt.Rows.Count > 0)
                        {
                            objBitBkup.PatchCount = Convert.ToInt64(dt.Rows[0]["PatchCount"] == null ? "0" : dt.Rows[0]["PatchCount"]);
                            objBitBkup.CatalogID = Convert.ToInt64(dt.Rows[0]["CatalogID"] == null ? "0" : dt.Rows[0]["CatalogID"]);
                            objBitBkup.BasePatchName = Convert.ToString(dt.Rows[0]["BasePatchName"] == null ? "" : dt.Rows[0]["BasePatchName"]);
                        }
                        else
                        {
                            Phase = 10;
                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                            log.WriteLog("File may be added newly.", LOG3, SESSION_LOG, "S");
                            log.WriteLog("NEW FILE(File may be added newly) - " + sFilepath, LOG3, BACKUP_LOG, "S");
                            Do_Full_Routine_BB_Delimon(fi, 0, 0);
                        }
                    }
                    // The empty catch absorbs any failure from Dispose, including the exception
                    // thrown when get_Data returned null, so cleanup never stops the backup.
                    try
                    {
                        dt.Dispose();
                    }
                    catch (Exception)
                    {
                    }

                    Phase = 11;
                    log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                    // The branches below run only when CatalogID is non-zero, meaning a previous
                    // catalog entry was found to patch against.
                    if (objBitBkup.CatalogID != 0)
                    {
                        // Patching needs the base file present in DRATEREL_TEMPPATH. If it is
                        // missing, the file falls back to a full backup, and the old base name is
                        // kept in Last_BasePatchName beforehand, as on every fallback that
                        // follows.
                        if (!File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                        {
                            Phase = 12;
                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                            log.WriteLog("Base file not exists, do full backup - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG, "S");
                            objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                            Do_Full_Routine_BB_Delimon(fi, 2, 0);
                        }
                        else if (Sch_Prop.PatchThreshold == 0)
                        {
                            Phase = 13;
                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                            log.WriteLog("Roll-Forward Threshold enabled.", LOG3, SESSION_LOG, "S");
                            if (Sch_Prop.PatchNumber == 0)
                            {
                                log.WriteLog("Roll-Forward Threshold limit not reached, do patch backup.", LOG3, SESSION_LOG, "S");
                                Do_Patch_Routine_BB_Delimon(fi, 1, false, 0);
                            }
                            else if (Sch_Prop.PatchNumber > 0)
                            {
                                Phase = 14;
                                log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                                log.WriteLog(("PatchNumber - " + Sch_Prop.PatchNumber.ToString()), LOG3, SESSION_LOG, "S");
                                log.WriteLog(("PatchCount - " + objBitBkup.PatchCount.ToString()), LOG3, SESSION_LOG, "S");
                                if (Sch_Prop.PatchNumber > objBitBkup.PatchCount)
                                {
                                    log.WriteLog("Roll-Forward Threshold limit not reached, do patch backup.", LOG3, SESSION_LOG, "S");
                                    Do_Patch_Routine_BB_Delimon(fi, 1, false, 0);
                                }
                                else
                                {
                                    log.WriteLog("Roll-Forward Threshold limit is reached, do full backup.", LOG3, SESSION_LOG, "S");
                                    objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                    Do_Full_Routine_BB_Delimon(fi, 2, 0);
                                }
                            }
                            Phase = 15;
                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                        }
                        else
                        {
                            // A non-zero PatchThreshold selects size mode: a patch is built first,
                            // and its size then decides whether it is kept.
                            Phase = 16;
                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                            log.WriteLog("Threshold size is set, do compare file size.", LOG3, SESSION_LOG, "S");
                            // Both branches call GenTargetFileName with the same arguments (full
                            // path, PatchCount, Next_SubFolder and current length), so the patch
                            // name does not depend on LPathID.
                            if (objBitBkup.LPathID == 0)
                            {
                                objBitBkup.PatchName = genStoreName.GenTargetFileName(fi.FullName,
                                                                        objBitBkup.PatchCount,
                                                                        BackupSet_Info.Next_SubFolder,
                                                                        fi.Length);
                            }
                            else
                            {
                                objBitBkup.PatchName = genStoreName.GenTargetFileName(fi.FullName,
                                                                        objBitBkup.PatchCount,
                                                                        BackupSet_Info.Next_SubFolder,
                                                                        fi.Length);
                            }
                            Phase = 17;
                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                            // The patch is built only when the draterel temp folder exists. The
                            // per-run subfolder is created first because the patch name is placed
                            // inside it.
                            if (Directory.Exists(DRATEREL_TEMPPATH))
                            {
                                if (!Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                                {
                                    Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder);
                                }
                                if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                                {
                                    Phase = 18;
                                    log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                                    // setPatchParameters(0) is called before either patch
                                    // generator runs.
                                    setPatchParameters(0);
                                    try
                                    {
                                        log.WriteLog("Patch creation - START", LOG3, SESSION_LOG, "S");
                                        int found = 0;
                                        string sSourceFileName = "";
                                        // The patch source is the staged long-path copy when
                                        // LPathID is set. Otherwise it is the VSS copy for VSS
                                        // entries, or the original file for everything else.
                                        if (objBitBkup.LPathID == 0)
                                        {
                                            sSourceFileName = fi.FullName;
                                            if (objBitBkup.VSSFile)
                                            {
                                                sSourceFileName = objBitBkup.VSSFileName;
                                            }
                                        }
                                        else
                                        {
                                            sSourceFileName = objBitBkup.LPFileName;
                                        }

                                        log.WriteLog("process_DrateRel_File_Delimon() - BackupSetUp_INI_Info.OverrideDrateRel: " + BackupSetUp_INI_Info.OverrideDrateRel, LOG3, SESSION_LOG, "S");
                                        // With OverrideDrateRel set, PatchCreateNew is called and
                                        // no status polling follows. Otherwise PwgGeneratePatch is
                                        // called, and the loop below waits for it to finish.
                                        if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        {
                                            objBitBkup.PatchResult = PatchCreateNew(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName,
                                                                                    sSourceFileName,
                                                                                    AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                        }
                                        else
                                        {
                                            if (objBitBkup.LPathID == 0)
                                            {
                                                objBitBkup.PatchResult = PwgGeneratePatch(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName,
                                                                                sSourceFileName,
                                                                                AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                            }
                                            else
                                            {
                                                objBitBkup.PatchResult = PwgGeneratePatch(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName,
                                                                                        sSourceFileName,
                                                                                        AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                            }
                                            Phase = 19;
                                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                                            // Polling happens every 2 seconds until
                                            // PwgGetRunningStatus returns 65535 or more. After
                                            // that the loop ends only once FileInUse reports that
                                            // the patch file is free, so the size is never read
                                            // from a patch that is still being written.
                                            Thread.Sleep(2000);
                                            mStat = PwgGetRunningStatus();
                                            while (found == 0)
                                            {
                                                log.WriteLog("Creating patch(wait)..." + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG3, SESSION_LOG, "S");
                                                if (mStat >= 65535)
                                                {
                                                    if (!(FileInUse(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName)))
                                                    {
                                                        found = 1;
                                                    }
                                                }
                                                else
                                                {
                                                    Thread.Sleep(2000);
                                                    mStat = PwgGetRunningStatus();
                                                }
                                            }
                                        }
                                        Thread.Sleep(2000);
                                        // If no patch file was produced, reading Length throws.
                                        // The catch below only logs this, and the File.Exists
                                        // check that follows then routes the file to a full
                                        // backup.
                                        System.IO.FileInfo fPatchTemp = new System.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                        objBitBkup.FileSize = fPatchTemp.Length;
                                        log.WriteLog("Patch creation - END", LOG3, SESSION_LOG, "S");
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog(("Excp(process_DrateRel_File) - " + ex.Message.ToString()), LOG3, SESSION_LOG, "S");
                                    }
                                }
                            }
                            Phase = 20;
                            log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                            // The size test compares the patch with PatchThreshold percent of the
                            // base. For example, a 1,000,000-byte base with threshold 20 gives
                            // 200,000: a 150,000-byte patch is kept as a patch backup, while a
                            // 250,000-byte patch is deleted and a full backup is made instead.
                            if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                            {
                                System.IO.FileInfo fOrigFile = new System.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName);
                                System.IO.FileInfo fPatchTemp = new System.IO.FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                // The multiplication happens before the division, in long
                                // arithmetic, so the percentage is not truncated to zero for small
                                // thresholds.
                                long iTempOrig = fOrigFile.Length * Sch_Prop.PatchThreshold / 100;
                                log.WriteLog(("Threshold size - " + Sch_Prop.PatchThreshold.ToString()), LOG3, SESSION_LOG, "S");
                                log.WriteLog(("Patch file size - " + fPatchTemp.Length.ToString()), LOG3, SESSION_LOG, "S");
                                log.WriteLog(("Base file size - " + fOrigFile.Length.ToString()), LOG3, SESSION_LOG, "S");
                                log.WriteLog(("Threshold percent size - " + iTempOrig.ToString()), LOG3, SESSION_LOG, "S");
                                if (fPatchTemp.Length < iTempOrig)
                                {
                                    log.WriteLog("Threshold size limit is not reached, do patch backup.", LOG3, SESSION_LOG, "S");
                                    Do_Patch_Routine_BB_Delimon(fi, 1, true, 0);
                                }
                                else
                                {
                                    log.WriteLog("Threshold size limit is reached, do full backup.", LOG3, SESSION_LOG, "S");
                                    // The oversized patch is deleted before the full routine runs.
                                    // A failed delete is ignored, so it does not block the full
                                    // backup.
                                    try
                                    {
                                        File.Delete(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                    }
                                    catch
                                    {
                                    }
                                    objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                    Do_Full_Routine_BB_Delimon(fi, 2, 0);
                                }
                            }
                            else
                            {
                                log.WriteLog("Patch file not exists - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, BACKUP_LOG, "S");
                                objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                Do_Full_Routine_BB_Delimon(fi, 2, 0);
                            }
                        }
                    }
                }
                Phase = 21;
                log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                // This runs after whichever routine was chosen above, so a file flagged here can
                // end up with a full backup after a patch routine has already run. Any leftover
                // patch file is removed first.
                if (objBitBkup.IsUnicodeFile)
                {
                    log.WriteLog("Special char file & patch size zero, so force to do full backup.", LOG3, SESSION_LOG, "S");
                    if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                    {
                        File.Delete(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                    }
                    objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                    log.WriteLog(("Last_BasePatchName - " + objBitBkup.Last_BasePatchName), LOG3, SESSION_LOG, "S");
                    Do_Full_Routine_BB_Delimon(fi, 2, 0);
                }

                // Temporary copies are removed last: the staged long-path copy, and the VSS copy
                // for VSS entries. The original file is not touched.
                if (objBitBkup.LPathID > 0 && !string.IsNullOrEmpty(objBitBkup.LPFileName) && File.Exists(objBitBkup.LPFileName))
                {
                    File.Delete(objBitBkup.LPFileName);
                }
                if (objBitBkup.VSSFile && File.Exists(objBitBkup.VSSFileName))
                {
                    File.Delete(objBitBkup.VSSFileName);
                }
                Phase = 22;
                log.WriteLog(("Process BB - Phase - " + Phase), LOG3, DEBUG_LOG, "S");
                return;
            }
            catch (Exception ex)
            {
                // Any failure not caught earlier ends processing for this file. It is logged with
                // the Phase value, and no exception reaches the caller.
                log.WriteLog("Excp(process_DrateRel_File_Delimon) - Phase - " + Phase + " :: " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                return;
            }
            finally
            {
                log.WriteLog(("Completed process_DrateRel_File_Delimon() - " + fi.FullName), LOG3, SESSION_LOG, "S");
                // Clearing objBitBkup here means no later code can see this file's record through
                // the field.
                fi = null;
                objBitBkup = null;
            }
        }
        #endregion
    }
}
