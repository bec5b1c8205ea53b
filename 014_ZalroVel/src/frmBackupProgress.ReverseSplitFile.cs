/*
 * Handles one file in a base-plus-patch backup scheme and formats sizes and split progress for the
 * backup progress form. Process_DrateRel_RS_File keeps the file's details on the shared objBitBkup
 * field and queries the catalog for the newest recorded patch of that file. It then calls the
 * full-copy routine or the patch routine, using a patch-count limit or a patch-to-base size ratio
 * to choose. The patch engine's status is kept in the shared mStat field, and both objBitBkup and
 * the source file handle are cleared when the method ends. FileSize turns a byte count into a
 * readable unit string, and OnSplitTimedEvent is a timer callback that reads RSplitThreadStatus to
 * update the split progress text.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using GetDirectorySize;
using VelreVel;
using System.Management;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region DrateRel_Section
        /// <summary>
        /// Process_DrateRel_RS_File
        /// </summary>
        private void Process_DrateRel_RS_File(string sFilepath, long lngBBCatID)
        {
            // objBitBkup is a form-level field that holds the file being processed for the whole
            // call, so it is replaced here and set to null in the finally block; mStat and
            // bIsVSSFile are reset so values from the previous file do not carry over.
            objBitBkup = new DrateRel();
            mStat = 0;
            bIsVSSFile = false;

            // iTempFlag is a phase marker: each step stores a number in it, and the outer catch
            // logs that number, so a logged failure shows which step was running.
            int iTempFlag = 0;

            Delimon.Win32.IO.FileInfo sourceFile = null;

            try
            {
                iTempFlag = 1;
                log.WriteLog("RS: Phase(BBRS) - " + iTempFlag + " => Filepath - " + sFilepath, LOG3, DEBUG_LOG);
                // The Delimon.Win32.IO types are used for existence and metadata, while later
                // steps that touch the temp folder use System.IO directly.
                if (Delimon.Win32.IO.File.Exists(sFilepath) == true)
                {
                    sourceFile = new Delimon.Win32.IO.FileInfo(sFilepath);
                }
                else
                    log.WriteLog("RS: File not exist - " + sFilepath, LOG0, SESSION_LOG);
            }
            catch (Exception ex) { log.WriteLog("RS: Excp(Process_DrateRel_RS_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG); }

            try
            {
                log.WriteLog("RS: Calling Process_DrateRel_RS_File() - " + sourceFile.FullName, LOG3, SESSION_LOG);
                log.WriteLog("RS: lngBBCatID - " + lngBBCatID, LOG3, DEBUG_LOG);

                objBitBkup.FileName = sourceFile.FullName;
                objBitBkup.FileExt = sourceFile.Extension;
                objBitBkup.ModifiedDate = sourceFile.LastWriteTimeUtc;
                objBitBkup.IsRSFile = true;

                objBitBkup.BBCatID = lngBBCatID;

                // Modified dates earlier than 1 January 1900, 11:59 AM are raised to that value
                // before the UTC conversion below.
                if (objBitBkup.ModifiedDate < Convert.ToDateTime("01/01/1900 11:59:00 AM"))
                {
                    objBitBkup.ModifiedDate = Convert.ToDateTime("01/01/1900 11:59:00 AM");
                }

                objBitBkup.ModifiedDate = objBitBkup.ModifiedDate.ToUniversalTime();

                // LPathID starts at 0 and is only changed in the long-path branch just below, so
                // the patch-lookup branch later in this method runs with LPathID still 0.
                objBitBkup.LPathID = 0;

                objBitBkup.FileSize = sourceFile.Length;

                objBitBkup.IsUnicodeFile = false;

                iTempFlag = 4;
                log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                // Paths longer than Counter.LongPathFile_CharLimit go through the long-path
                // handler, which returns an LPathID and the name of the file it produced under
                // BackupSet_Info.Long_Path.
                if (objBitBkup.FileName.Length > Counter.LongPathFile_CharLimit)
                {
                    int lngLPathID = 0;
                    string strCompressFile = "";
                    try
                    {
                        iTempFlag = 5;
                        log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                        // On a backup set's first incremental run no unique name is made
                        // beforehand, so an empty string is passed as the suggested name;
                        // otherwise get_UniqueFilename_From_Longpath256 supplies it.
                        if (!BackupSet_Info.Incremental_FirstTime)
                            strCompressFile = get_UniqueFilename_From_Longpath256();
                        process_LongPath_Delimon(objBitBkup.FileName, objBitBkup.FileExt, out lngLPathID, out strCompressFile, strCompressFile);
                        objBitBkup.LPathID = lngLPathID;
                        objBitBkup.LPFileName = AppendBS(BackupSet_Info.Long_Path) + strCompressFile;

                        log.WriteLog("RS: LPathID - " + lngLPathID.ToString(), LOG3, SESSION_LOG);
                        log.WriteLog("RS: LPFilename - " + strCompressFile.ToString(), LOG3, SESSION_LOG);
                        // The long-path branch ends the method here after recording LPathID and
                        // LPFileName, on success or on an exception, without calling the full or
                        // patch routine; the finally block still runs and clears objBitBkup.
                        return;
                    }
                    catch (Exception ex) { log.WriteLog("RS: Excp(Process_DrateRel_RS_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG); return; }
                }
                else
                {
                    iTempFlag = 6;
                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                    GenerateStoreName objGenename = new GenerateStoreName();
                    // On the first incremental run of the set there is no stored base to patch
                    // against, so a full copy is taken with mode 0, the same mode used later for
                    // files with no catalog record.
                    if (BackupSet_Info.Incremental_FirstTime)
                    {
                        iTempFlag = 7;
                        log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);
                        log.WriteLog("RS: First time backup so do full backup", LOG3, SESSION_LOG);
                        Do_Full_Routine_BB_Delimon(sourceFile, 0, lngBBCatID);
                    }
                    else
                    {
                        iTempFlag = 8;
                        log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                        // Each query returns at most one row: the Patch record with the highest
                        // CatalogID for this file in the current backup set whose Catalog entry
                        // has Status 2. DB_Type 0 uses nested parenthesised LEFT JOINs and plain
                        // string literals, while other database types use LEFT OUTER JOIN and
                        // N-prefixed Unicode literals. Single quotes in the path are doubled so
                        // they can sit inside the SQL literal.
                        string strQuery = "";
                        if (objBitBkup.LPathID > 0)
                        {
                            if (DBConn.DB_Type == 0)
                                strQuery = "SELECT Top 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                           " FROM (([Patch] P " +
                                           " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID) " +
                                           " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID) " +
                                           " WHERE (C.[Status] = 2) AND (C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((L.SourceFolder + '\\' + L.SourceFile) = '" + objBitBkup.FileName.Replace("'", "''") + "' OR P.[Filename] = '" + objBitBkup.FileName.Replace("'", "''") + "') AND P.CatalogID > 0) " +
                                           " ORDER BY CatalogID DESC";
                            else
                                strQuery = "SELECT TOP 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                                           " FROM [Patch] P " +
                                           " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID " +
                                           " LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID " +
                                           " WHERE (C.[Status] = 2) AND (C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((L.SourceFolder + '\\' + L.SourceFile) = N'" + objBitBkup.FileName.Replace("'", "''") + "' OR P.[Filename] = N'" + objBitBkup.FileName.Replace("'", "''") + "') AND P.CatalogID > 0) " +
                                           " ORDER BY CatalogID DESC";
                        }
                        else
                        {
                            if (DBConn.DB_Type == 0)
                                strQuery = "SELECT TOP 1 *" +
                                       " FROM [Patch] P" +
                                       " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.[ID] " +
                                       " WHERE C.[Status] = 2 AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND P.[Filename] = '" + sourceFile.FullName.Replace("'", "''") + "' AND P.CatalogID > 0 " +
                                       " ORDER BY CatalogID DESC";
                            else
                                strQuery = "SELECT TOP 1 *" +
                                       " FROM [Patch] P" +
                                       " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.[ID] " +
                                       " WHERE C.[Status] = 2 AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND P.[Filename] = N'" + sourceFile.FullName.Replace("'", "''") + "' AND P.CatalogID > 0 " +
                                       " ORDER BY CatalogID DESC";
                        }

                        log.WriteLog("RS: QUERY - " + strQuery, LOG3, SESSION_LOG);

                        DataTable objDTBB = new DataTable();
                        // RBScanningDAL.get_Data runs the query and returns the rows as a
                        // DataTable named "Patch".
                        objDTBB = RBScanningDAL.get_Data(strQuery, "Patch");

                        iTempFlag = 9;
                        log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                        if (objDTBB != null)
                        {
                            if (objDTBB.Rows.Count > 0)
                            {
                                // PatchCount, CatalogID and BasePatchName from the newest patch
                                // row drive every decision below. A nonzero CatalogID means a
                                // stored base exists to patch against.
                                objBitBkup.PatchCount = Convert.ToInt64(objDTBB.Rows[0]["PatchCount"] ?? "0");
                                objBitBkup.CatalogID = Convert.ToInt64(objDTBB.Rows[0]["CatalogID"] ?? "0");
                                objBitBkup.BasePatchName = Convert.ToString(objDTBB.Rows[0]["BasePatchName"] ?? "");
                            }
                            else
                            {
                                iTempFlag = 10;
                                log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                log.WriteLog("RS: File may be added newly.", LOG3, SESSION_LOG);
                                log.WriteLog("RS: NEW FILE(File may be added newly) - " + sFilepath, LOG3, SESSION_LOG);
                                // No matching row means the file has no usable catalog record in
                                // this set, so it is copied in full with mode 0.
                                Do_Full_Routine_BB_Delimon(sourceFile, 0, lngBBCatID);
                            }
                        }
                        // Dispose is wrapped so that a missing table or a failure while disposing
                        // cannot end the method.
                        try { objDTBB.Dispose(); }
                        catch (Exception) { }

                        iTempFlag = 11;
                        log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                        // This branch runs only when a previous catalog entry was found. Files
                        // that were just copied in full above leave CatalogID unchanged and skip
                        // it.
                        if (objBitBkup.CatalogID != 0)
                        {
                            // A patch can only be built against the base file kept in
                            // DRATEREL_TEMPPATH. If that file is gone, the old base name is saved
                            // in Last_BasePatchName and a full copy with mode 2 starts a new base.
                            if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName) == false)
                            {
                                iTempFlag = 12;
                                log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);
                                log.WriteLog("RS: Base file not exists, do full backup - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG);

                                objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                Do_Full_Routine_BB_Delimon(sourceFile, 2, lngBBCatID);
                            }
                            else
                            {
                                // A PatchThreshold of 0 selects the count-based rule, and any
                                // other value selects the size-based rule below. Every rule that
                                // starts a new base sets Last_BasePatchName before calling the
                                // full routine with mode 2.
                                if (Sch_Prop.PatchThreshold == 0)
                                {
                                    iTempFlag = 13;
                                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                    log.WriteLog("RS: Roll-Forward Threshold enabled.", LOG3, SESSION_LOG);

                                    // A PatchNumber of 0 means no count limit, so a patch is
                                    // always taken. A negative PatchNumber matches neither branch,
                                    // and no backup routine is called.
                                    if (Sch_Prop.PatchNumber == 0)
                                    {
                                        log.WriteLog("RS: Roll-Forward Threshold limit not reached, do patch backup.", LOG3, SESSION_LOG);
                                        Do_Patch_Routine_BB_Delimon(sourceFile, 1, false, lngBBCatID);
                                    }
                                    else if (Sch_Prop.PatchNumber > 0)
                                    {
                                        iTempFlag = 14;
                                        log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                        log.WriteLog("RS: PatchNumber - " + Sch_Prop.PatchNumber.ToString(), LOG3, DEBUG_LOG);
                                        log.WriteLog("RS: PatchCount - " + objBitBkup.PatchCount.ToString(), LOG3, DEBUG_LOG);
                                        // Example: with PatchNumber 5, a stored PatchCount of 4
                                        // gives a patch and a PatchCount of 5 gives a full copy
                                        // that starts a new base.
                                        if (Sch_Prop.PatchNumber > objBitBkup.PatchCount)
                                        {
                                            log.WriteLog("RS: Roll-Forward Threshold limit not reached, do patch backup.", LOG3, SESSION_LOG);
                                            Do_Patch_Routine_BB_Delimon(sourceFile, 1, false, lngBBCatID);
                                        }
                                        else
                                        {
                                            log.WriteLog("RS: Roll-Forward Threshold limit is reached, do full backup.", LOG3, SESSION_LOG);
                                            objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                            Do_Full_Routine_BB_Delimon(sourceFile, 2, lngBBCatID);
                                        }
                                    }

                                    iTempFlag = 15;
                                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);
                                }
                                else
                                {
                                    iTempFlag = 16;
                                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                    // In size-based mode the patch is built first in the temp
                                    // folder, and then its size is compared with the base to
                                    // decide whether to keep it.
                                    log.WriteLog("RS: Threshold size is set, do compare file size.", LOG3, SESSION_LOG);

                                    if (objBitBkup.LPathID == 0)
                                    {
                                        // The patch name is made from the source path, the current
                                        // PatchCount, the next subfolder of the set and the file's
                                        // length, so it lands inside BackupSet_Info.Next_SubFolder
                                        // under DRATEREL_TEMPPATH.
                                        objBitBkup.PatchName = objGenename.GenTargetFileName(sourceFile.FullName, (objBitBkup.PatchCount), BackupSet_Info.Next_SubFolder, sourceFile.Length);
                                    }
                                    else
                                    {
                                        objBitBkup.PatchName = objGenename.GenTargetFileName(sourceFile.FullName, (objBitBkup.PatchCount), BackupSet_Info.Next_SubFolder, sourceFile.Length);
                                    }

                                    iTempFlag = 17;
                                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                    // The subfolder is created if missing and then checked again.
                                    // If either check fails, no patch is built, and the existence
                                    // check after this block logs the missing patch file.
                                    if (Directory.Exists(DRATEREL_TEMPPATH) == true)
                                    {
                                        if (!Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                                        {
                                            Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder);
                                        }

                                        if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_SubFolder))
                                        {
                                            iTempFlag = 18;
                                            log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                            // Patch parameters are set before the engine is
                                            // called. The argument 0 is passed as it stands.
                                            setPatchParameters(0);

                                            try
                                            {
                                                log.WriteLog("RS: Patch creation - START", LOG3, DEBUG_LOG);

                                                int loopthru = 0;
                                                string newSourceFile = "";

                                                // The patch input is the live file, the VSS snapshot
                                                // copy when objBitBkup.VSSFile is set, or the
                                                // long-path copy when LPathID is nonzero.
                                                if (objBitBkup.LPathID == 0)
                                                {
                                                    newSourceFile = sourceFile.FullName;
                                                    if (objBitBkup.VSSFile == true)
                                                        newSourceFile = objBitBkup.VSSFileName;
                                                }
                                                else
                                                {
                                                    newSourceFile = objBitBkup.LPFileName;
                                                }

                                                log.WriteLog("RS: Process_DrateRel_RS_File() - BackupSetUp_INI_Info.OverrideDrateRel: " + BackupSetUp_INI_Info.OverrideDrateRel.ToString(), LOG3, DEBUG_LOG);
                                                // With OverrideDrateRel, PatchCreateNew is followed
                                                // by no status polling. Only the PwgGeneratePatch
                                                // path waits on PwgGetRunningStatus.
                                                if (BackupSetUp_INI_Info.OverrideDrateRel)
                                                {
                                                    objBitBkup.PatchResult = PatchCreateNew(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, newSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                                }
                                                else
                                                {
                                                    // Both calls pass the same arguments: the base file
                                                    // in the temp folder, the chosen input, and the
                                                    // target patch path.
                                                    if (objBitBkup.LPathID == 0)
                                                    {
                                                        objBitBkup.PatchResult = PwgGeneratePatch(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, newSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                                    }
                                                    else
                                                    {
                                                        objBitBkup.PatchResult = PwgGeneratePatch(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, newSourceFile, AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);
                                                    }


                                                    iTempFlag = 19;
                                                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                                    // The first status read happens after a 2-second
                                                    // pause, and later reads are also 2 seconds apart.
                                                    System.Threading.Thread.Sleep(2000);

                                                    mStat = PwgGetRunningStatus();

                                                    // The wait ends only when the status is at least
                                                    // 65535 and the patch file is no longer in use. Once
                                                    // the status reaches 65535 it is not read again, and
                                                    // the loop keeps checking FileInUse until the file
                                                    // is released.
                                                    while (loopthru == 0)
                                                    {
                                                        log.WriteLog("RS: Creating patch(wait)..." + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG3, DEBUG_LOG);

                                                        if (mStat >= 65535)
                                                        {
                                                            if (!FileInUse(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                                                                loopthru = 1;
                                                        }
                                                        else
                                                        {
                                                            System.Threading.Thread.Sleep(2000);
                                                            mStat = PwgGetRunningStatus();
                                                        }
                                                    }
                                                }

                                                // After a further 2-second pause, FileSize is
                                                // replaced with the patch size, so the size stored
                                                // for this file is the patch size rather than the
                                                // source size.
                                                System.Threading.Thread.Sleep(2000);

                                                objBitBkup.FileSize = new FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName).Length;

                                                log.WriteLog("RS: Patch creation - END", LOG3, DEBUG_LOG);
                                            }
                                            catch (Exception ex) { log.WriteLog("RS: Excp(Process_DrateRel_RS_File) - " + ex.Message.ToString(), LOG0, BACKUP_LOG); }
                                        }
                                    }

                                    iTempFlag = 20;
                                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                                    if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                                    {
                                        long base_size = 0, patch_size = 0, perpatch_size = 0;

                                        base_size = new FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName).Length;
                                        patch_size = new FileInfo(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName).Length;
                                        // The threshold is a percentage of the base size. The
                                        // multiplication happens before the integer division by
                                        // 100: a threshold of 30 and a base of 1,000,000 bytes
                                        // give a limit of 300,000 bytes.
                                        perpatch_size = (((Sch_Prop.PatchThreshold * base_size) / 100));

                                        log.WriteLog("RS: Threshold size - " + Sch_Prop.PatchThreshold.ToString(), LOG3, DEBUG_LOG);
                                        log.WriteLog("RS: Patch file size - " + patch_size.ToString(), LOG3, DEBUG_LOG);
                                        log.WriteLog("RS: Base file size - " + base_size.ToString(), LOG3, DEBUG_LOG);
                                        log.WriteLog("RS: Threshold percent size - " + perpatch_size.ToString(), LOG3, SESSION_LOG);

                                        // The comparison is strict. With a 300,000-byte limit, a
                                        // 250,000-byte patch is kept, while a 300,000-byte patch
                                        // is deleted and the file is copied in full with mode 2.
                                        // The patch call passes true here, unlike the count-based
                                        // calls, after the patch has already been built in this
                                        // branch.
                                        if (patch_size < perpatch_size)
                                        {
                                            log.WriteLog("RS: Threshold size limit is not reached, do patch backup.", LOG3, SESSION_LOG);
                                            Do_Patch_Routine_BB_Delimon(sourceFile, 1, true, lngBBCatID);
                                        }
                                        else
                                        {
                                            log.WriteLog("RS: Threshold size limit is reached, do full backup.", LOG3, SESSION_LOG);
                                            // A failed delete of the oversized patch is ignored,
                                            // so the full copy still goes ahead.
                                            try { File.Delete(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName); } catch { }
                                            objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                            Do_Full_Routine_BB_Delimon(sourceFile, 2, lngBBCatID);
                                        }
                                    }
                                    else
                                    {
                                        // If no patch file was produced, only a log entry is
                                        // written, and neither backup routine runs for this file.
                                        log.WriteLog("RS: Patch file not exists - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName, LOG0, BACKUP_LOG);
                                    }
                                }
                            }
                        }
                    }

                    iTempFlag = 21;
                    log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);

                    // IsUnicodeFile was set to false earlier in this call, so this block runs only
                    // if a routine called above sets it to true on objBitBkup. In that case any
                    // patch is removed and a full copy with mode 2 replaces it.
                    if (objBitBkup.IsUnicodeFile == true)
                    {
                        log.WriteLog("RS: Special char file & patch size zero, so force to do full backup.", LOG3, SESSION_LOG);

                        if (File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName))
                            File.Delete(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.PatchName);

                        objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                        log.WriteLog("RS: Last_BasePatchName - " + objBitBkup.Last_BasePatchName, LOG3, DEBUG_LOG);

                        Do_Full_Routine_BB_Delimon(sourceFile, 2, lngBBCatID);
                    }

                    // A long-path copy made for this file is removed once processing is done; it
                    // is only deleted when LPathID is set and the file still exists.
                    if (objBitBkup.LPathID > 0 && String.IsNullOrEmpty(objBitBkup.LPFileName) == false && File.Exists(objBitBkup.LPFileName) == true)
                        File.Delete(objBitBkup.LPFileName);
                }

                iTempFlag = 22;
                log.WriteLog("RS: Phase(BBRS) - " + iTempFlag, LOG3, DEBUG_LOG);
            }
            catch (Exception ex) { log.WriteLog("RS: Excp(Process_DrateRel_RS_File) - Phase - " + iTempFlag + " :: " + ex.Message.ToString(), LOG0, BACKUP_LOG); }
            finally
            {
                log.WriteLog("RS: Completed Process_DrateRel_RS_File() - " + (sourceFile != null ? sourceFile.FullName : sFilepath), LOG3, DEBUG_LOG);

                // The finally block runs on every exit, including the early return in the
                // long-path branch. After it, objBitBkup is null for any other member that reads
                // it.
                sourceFile = null;
                objBitBkup = null;
            }
        }
        #endregion

        /// <summary>
        /// Divides by 1024 while the rounded quotient is above zero, with at most four divisions,
        /// and prints the last nonzero quotient to two decimals with its unit. If an exception
        /// occurs, the plain "&lt;value&gt; Bytes" string set at the start is returned.
        /// </summary>
        private static string FileSize(double dblSize)
        {
            double dblBStoKB = 1024;
            int ctr = 0;
            double prevValue = dblSize;
            double tmpValue = dblSize;
            long tmpValue2 = 0;
            string strRetVal = dblSize.ToString() + " Bytes";

            try
            {
                // Convert.ToInt64 rounds to the nearest whole number, with halves going to the
                // even number, so anything from 513 to 1023 bytes still counts as one step. 600
                // bytes gives 0.586 → 1, so the result is "0.59 KB". 512 bytes gives 0.5 → 0, so
                // the result is "512.00 Bytes".
                tmpValue = dblSize / dblBStoKB;
                tmpValue2 = Convert.ToInt64(tmpValue);
                while (tmpValue2 > 0)
                {
                    prevValue = tmpValue;
                    ctr = ctr + 1;
                    // The loop stops after four divisions, so TB is the largest unit; 1024^5 bytes
                    // is shown as "1,024.00 TB".
                    if (ctr == 4) break;
                    tmpValue = prevValue / dblBStoKB;
                    tmpValue2 = Convert.ToInt64(tmpValue);
                }

                // ctr counts successful divisions: 1536 bytes gives one division (1.5), and the
                // next quotient rounds to 0, so the result is "1.50 KB". The "N2" format adds
                // group separators and follows the current culture.
                if (ctr == 0) strRetVal = dblSize.ToString("N2") + " Bytes";
                else if (ctr == 1) strRetVal = prevValue.ToString("N2") + " KB";
                else if (ctr == 2) strRetVal = prevValue.ToString("N2") + " MB";
                else if (ctr == 3) strRetVal = prevValue.ToString("N2") + " GB";
                else if (ctr == 4) strRetVal = prevValue.ToString("N2") + " TB";
                else strRetVal = tmpValue.ToString("N2") + " Bytes";
            }
            catch (Exception)
            {
            }
            return strRetVal;
        }

        #region Thread

        /// <summary>
        /// Timer Elapsed handler for file splitting. It only reads and writes shared status
        /// strings, and any exception is logged together with the current lngCount.
        /// </summary>
        private void OnSplitTimedEvent(object source, ElapsedEventArgs e)
        {
            try
            {
                // RSplitThreadStatus is compared as an exact string. Values other than "Running"
                // and "Error" leave everything unchanged.
                if (RSplitThreadStatus == "Running")
                {
                    try
                    {
                        SplitProgress = "Spliting File " + this.sourcefilename;
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (RSplitThreadStatus == "Error")
                {
                    // An "Error" status is turned back to "Ready" on the next timer tick, and
                    // SplitProgress is left unchanged.
                    RSplitThreadStatus = "Ready";
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(BCCompress(lngCount)) => Ex : " + ex.Message, LOG0, SESSION_LOG);
                log.WriteLog("Excp(BCCompress(lngCount)-1) => Splitcount : " + this.lngCount.ToString(), LOG0, SESSION_LOG);
            }
        }

        #endregion

    }
}
