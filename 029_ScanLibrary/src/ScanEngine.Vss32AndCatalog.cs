/*
 * Prepares open files through a VSS snapshot helper and adds scanned files to the backup catalog.
 * BCVssOpenFilesProcess32 works in two passes that share state through mcPrepSet and
 * rbvssfiles.ini: the first writes the open-file list and running flags, runs rbVssLibrary.exe and
 * marks the snapshot started; a later pass reads the status and sorts each item into failures,
 * which are reported and removed from the temp catalog, or successes queued in arrVssCompItems.
 * InitializeDB must run before AppendCatalog, which counts each file, resolves plugin data, builds
 * a store name and appends it through dbMod. The name builders combine a CRC or file name, a
 * padded count and type codes.
 */
#region Directives
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.Eventing;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using Delimon.Win32.IO;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Xceed.FileSystem;
using Xceed.Compression.Formats;
using Xceed.Zip;
using RemoteExchClient;
using System.Runtime.InteropServices;
using System.Xml.Linq;
#endregion
namespace ScanLibrary
{
    [ComSourceInterfaces(typeof(IScanEngine))]
    public partial class ScanEngine
    {
        #region VSS

        /// <summary>
        /// Which pass runs depends on mcPrepSet.VssOpenFileBackupStarted. While it is false, the
        /// method writes the list, launches the helper, waits for it and sets the flag. With the
        /// flag set, the status decides between cancelling a running snapshot and sorting finished
        /// items. Every exception is caught and logged with the last phase reached, so callers
        /// never see a failure from this method.
        /// </summary>
        public void BCVssOpenFilesProcess32()
        {
            strPrepareProgress = "Scanning Open File.. Please Wait...";
            
            string strIniVal = string.Empty;
            // The same path is handed to GetVssStatus here and later opened again to write the OFA
            // list and the VSSBackup flags before the helper starts.
            strIniVal = AppendBS(sAppFolder) + "rbvssfiles.ini";
            GetVssStatus(strIniVal);

            // strNpLog values Prep, PrepP and True all turn on the detailed debug lines; any other
            // value writes none of them.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess32: Begin", 0, 2);
            }
            // intPhase is raised as work proceeds so the outer catch can report how far the method
            // got, for example "in Phase 31" when the running flag cannot be converted.
            int intPhase = 0;
            try
            {
                
                string strSysPath;
                long lngOpenVSSFileCount;

                try
                {
                    // A missing culture file or path falls back to the English text, and only a
                    // culture other than English US reads the translated string; failures here are
                    // logged and do not stop the scan.
                    ini_Culture = new IniReadWrite(sCulturePath);
                    if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath))
                    {
                        strPrepareProgressDisplay = "Scanning Open File.. Please Wait...";
                    }
                    else if (sCulture != "English US")
                    {
                        strPrepareProgressDisplay = ini_Culture.IniReadValue("frmZalroVel", "strPrepareProgress3", "Scanning Open File.. Please Wait...");
                    }
                    else
                    {
                        strPrepareProgressDisplay = "Scanning Open File.. Please Wait...";
                    }
                }
                catch (Exception ex)
                {
                    clsLog.WriteLog("(BCVssOpenFilesProcess32() - exception: " + ex.Message + " in Culture_Settings", 0, 0);
                }


                // mcPrepSet is created on first use and then kept, so its started and finished
                // flags carry over from the launch pass to the result pass.
                if (mcPrepSet == null)
                {
                    mcPrepSet = new cPrepSet();
                }

                Dictionary<string, cFile> mColOpenFiles = new Dictionary<string, cFile>();
                intPhase = 1;
                // The dictionary created on the line above is discarded and replaced by the list
                // from mcPrepSet; its count decides whether there is anything to snapshot.
                mColOpenFiles = mcPrepSet.VSSOpenFilesList();
                lngOpenVSSFileCount = mColOpenFiles.Count;
               
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess32: Phase-1 Count=" + lngOpenVSSFileCount.ToString(), 0, 2);
                }

                // With no open files nothing is snapshotted; returning here also skips the reset
                // of strPrepareProgress at the end of the method, so the scanning text stays set.
                if (lngOpenVSSFileCount <= 0L)
                {
                    return;
                }

                string[] arrOpenFiles;
                // The array is sized to the open-file count, with at least one slot, and the
                // launch loop fills it from index 0.
                if (lngOpenVSSFileCount > 1)
                {
                    arrOpenFiles = new string[lngOpenVSSFileCount];
                }
                else
                {
                    arrOpenFiles = new string[1];
                }
                
                intPhase = 2;

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess32: Phase-2 mcPrepSet.VssRequiredFileCount=" + mcPrepSet.VssRequiredFileCount.ToString(), 0, 2);
                    clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess32: Phase-2 Count=" + lngOpenVSSFileCount.ToString(), 0, 2);
                }
                
                // Both counts must be positive; otherwise the method falls through to the end
                // without launching the helper or reading results.
                if (mcPrepSet.VssRequiredFileCount > 0L && lngOpenVSSFileCount > 0L)
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess32: Phase-2 mcPrepSet.VssOpenFileBackupStarted=" + mcPrepSet.VssOpenFileBackupStarted.ToString(), 0, 2);
                    }

                    // A started snapshot leads to the result handling; otherwise control goes to
                    // the launch code in the else branch.
                    if (mcPrepSet.VssOpenFileBackupStarted)
                    {
                        intPhase = 3;

                        intPhase = 31;
                        // The value is converted through its text, so only text that reads True or
                        // False passes; anything else throws and is logged as Phase 31.
                        bool bRunning = Convert.ToBoolean(isVssBackupRunning.ToString());
                        clsLog.WriteLog("BCVssOpenFilesProcess32: bRunning = " + bRunning.ToString(), 0, 2);
                        if (bRunning)
                        {
                            intPhase = 4;
                            
                            // A cancel seen while the helper still runs stops it through vssLib,
                            // marks the snapshot finished and counts every required file as a copy
                            // error.
                            if (bCanceled)
                            {
                                vssLib.CancelBackup();
                                mcPrepSet.VssOpenFileBackupFinished = true;
                                mcPrepSet.VssFileCopyErrorCount = mcPrepSet.VssRequiredFileCount;
                            }
                        }
                        else 
                        {
                            intPhase = 5;
                            
                            // isVssBackupSuccess is compared as text with "True"; this branch and
                            // the else below sort the items the same way, and the else also sets
                            // numThreads to 1.
                            if (isVssBackupSuccess == "True")
                            {
                                intPhase = 51;
                                //VSS Backup for open files finished successfully
                                mcPrepSet.VssOpenFileBackupFinished = true;

                                //Update backing files into mColOpenFiles
                                mcPrepSet.UpdateVssOpenFileList(mColOpenFiles);

                                // The loop reads mcPrepSet.mColOpenFiles after
                                // UpdateVssOpenFileList has run, not the local dictionary, so each
                                // item carries the result fields written by that update.
                                foreach (KeyValuePair<string, cFile> pair in mcPrepSet.mColOpenFiles)
                                {
                                    cFile errItem = pair.Value;
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("After Update VSS[1] - : OriginalName = " + errItem.OriginalName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : VssOriginalFilename = " + errItem.VssOriginalFilename, 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : VssBackupFile = " + errItem.VssBackupFile, 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : VssBackupFileIndex = " + errItem.VssBackupFileIndex.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : VssBackupFinished = " + errItem.VssBackupFinished.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : EncryptedName = " + errItem.EncryptedName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : CompressedName = " + errItem.CompressedName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : BackupStatus = " + errItem.BackupStatus.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : EncryptMethod = " + errItem.EncryptMethod.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : FileCount = " + errItem.FileCount.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : PatchType = " + errItem.PatchType.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : CompressComplete = " + errItem.CompressComplete.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : SubFolder = " + errItem.SubFolder.ToString(), 0, 2);
                                    }
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        
                                    {
                                       
                                        clsLog.WriteLog("After Update VSS[1] - : ErrorNumber Test", 0, 2);
                                        clsLog.WriteLog("After Update VSS[1] - : ErrorNumber = " + errItem.ErrorNumber.ToString(), 0, 2);
                                    }
                                    // Items with ErrorNumber 528 take the failure path; every
                                    // other number counts as a success and is queued for
                                    // compression.
                                    if (errItem.ErrorNumber == 528)
                                    {
                                        vssError = vssError + 1L;
                                        // The audit lookup decides whether the failure is
                                        // reported: when BackupAuditLog already has rows for this
                                        // set and file, no exception, count or skipped bytes are
                                        // added, but the temp catalog entry is still removed
                                        // below.
                                        DataTable mCheckDataset = new DataTable();
                                        mCheckDataset = null;
                                        string sCheckExpQuery = "";
                                        if (intDBType == 0)//Access
                                        {
                                            // Single quotes in the name are doubled so the literal
                                            // stays closed, and the SQL form adds N so the name is
                                            // compared as Unicode. An intDBType other than 0 or 1
                                            // leaves the query empty and the table null, which
                                            // counts as not found.
                                            sCheckExpQuery = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And FileName='" + errItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                                        }
                                        else if (intDBType == 1)//Sql
                                        {
                                            sCheckExpQuery = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + errItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                                        }
                                        if (intDBType == 0)
                                        {
                                            mCheckDataset = getDataforBatch_OLDB(sCheckExpQuery, "BackupAuditLog", _ConnString_MainDB);
                                        }
                                        else if (intDBType == 1)
                                        {
                                            mCheckDataset = getDataforBatch_SQL(sCheckExpQuery, "BackupAuditLog", _ConnString_MainDB);
                                        }

                                        if (mCheckDataset == null || mCheckDataset.Rows.Count <= 0)//File is not Prepared
                                        {
                                            // An unreported failure raises the exception count,
                                            // the not-prepared counters in mcPrepSet and here, and
                                            // lngSkippedBytes by the item's original size; a
                                            // 4096-byte file adds 4096.
                                            lngExpCount = lngExpCount + 1L;
                                            clsLog.WriteLog("WARN: " + errItem.ErrorString.ToString() + " for File: " + errItem.OriginalName.ToString(), 0, 1);
                                            WriteException(SetID, Extension.ToString(), errItem.OriginalName.ToString(), errItem.OriginalName.ToString(), errItem.ErrorString.ToString(), 528L);
                                            clsLog.WriteLog("Vss-Failed [Filename][" + vssError.ToString() + "] = " + errItem.OriginalName.ToString(), 0, 9);
                                            if (mcPrepSet != null)
                                            {
                                                mcPrepSet.IncrementFilesNotPrepared();
                                            }
                                            mlngFilesNotPrepared = mlngFilesNotPrepared + 1L;
                                            lngSkippedBytes += Convert.ToInt64(errItem.OriginalSize.ToString());

                                        }
                                        // When the lookup returned null, Dispose throws a
                                        // NullReferenceException, which the empty catch absorbs.
                                        try
                                        {
                                            mCheckDataset.Dispose();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        clsLog.WriteLog("File not prepared-[VSS32-1] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + errItem.OriginalName.ToString(), 0, 4);
                                        clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [SetID :" + SetID.ToString()+ "] ", 3, 2);
                                        clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [sSubFolderforCompress :" + sSubFolderforCompress.ToString() + "] ", 3, 2);
                                        clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [errItem.OriginalName. :" + errItem.OriginalName.ToString() + "] ", 3, 2);
                                        // Removal happens whether or not the failure was reported,
                                        // so a failed open file never stays in the temp catalog to
                                        // be compressed.
                                        RemoveCatalogTempEntry(SetID, sSubFolderforCompress, errItem.OriginalName.ToString(), sActiveTempDBConnString);
                                    }
                                    else//File is Prepared
                                    {
                                        vssSuccess = vssSuccess + 1L;
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("Vss-Success [Filename][" + vssSuccess.ToString() + "] = " + errItem.OriginalName.ToString(), 0, 8);
                                        }
                                        // Only items outside the failure path reach
                                        // arrVssCompItems, which the compression step takes as its
                                        // list of snapshot copies.
                                        arrVssCompItems.Add(errItem);
                                    }
                                }
                            }
                            else 
                            {
                                intPhase = 6;
                                
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Open File] VSS Snapshot Backup Finished.", 0, 2);
                                }
                                // This branch runs when the helper has stopped and the success
                                // text is not True; items are still sorted by ErrorNumber, and
                                // processing drops to a single thread.
                                numThreads = 1;
                                mcPrepSet.VssOpenFileBackupFinished = true;
                                //Update backing files into mColOpenFiles
                                mcPrepSet.UpdateVssOpenFileList(mColOpenFiles);
                                foreach (KeyValuePair<string, cFile> pair in mcPrepSet.mColOpenFiles)
                                {
                                    cFile errItem = pair.Value;
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("After Update VSS[2] - : OriginalName = " + errItem.OriginalName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : VssOriginalFilename = " + errItem.VssOriginalFilename, 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : VssBackupFile = " + errItem.VssBackupFile, 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : VssBackupFileIndex = " + errItem.VssBackupFileIndex.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : VssBackupFinished = " + errItem.VssBackupFinished.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : EncryptedName = " + errItem.EncryptedName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : CompressedName = " + errItem.CompressedName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : BackupStatus = " + errItem.BackupStatus.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : EncryptMethod = " + errItem.EncryptMethod.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : FileCount = " + errItem.FileCount.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : PatchType = " + errItem.PatchType.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : CompressComplete = " + errItem.CompressComplete.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : SubFolder = " + errItem.SubFolder.ToString(), 0, 2);
                                    }
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("After Update VSS[2] - : errItem.ErrorNumber = " + errItem.ErrorNumber.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : errItem.OriginalName = " + errItem.OriginalName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : errItem.CompressedName = " + errItem.CompressedName.ToString(), 0, 2);
                                        clsLog.WriteLog("After Update VSS[2] - : errItem.ModDate = " + errItem.ModDate.ToString(), 0, 2);
                                        if (errItem.ErrorNumber == 528)
                                        {
                                            clsLog.WriteLog("After Update VSS - : errItem.ErrorString = " + errItem.ErrorString.ToString(), 0, 2);
                                        }
                                    }


                                    // Failure handling matches the first branch, except that the
                                    // Vss-Failed line is written before the audit lookup as well
                                    // as after it.
                                    if (errItem.ErrorNumber == 528)
                                    {
                                        vssError = vssError + 1L;
                                        clsLog.WriteLog("Vss-Failed [Filename][" + vssError.ToString() + "] = " + errItem.OriginalName.ToString(), 0, 9);
                                        DataTable mCheckDataset = new DataTable();
                                        mCheckDataset = null;
                                        string sCheckExpQuery = "";
                                        if (intDBType == 0)//Access
                                        {
                                            sCheckExpQuery = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And FileName='" + errItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                                        }
                                        else if (intDBType == 1)//Sql
                                        {
                                            sCheckExpQuery = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + errItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                                        }
                                        if (intDBType == 0)
                                        {
                                            mCheckDataset = getDataforBatch_OLDB(sCheckExpQuery, "BackupAuditLog", _ConnString_MainDB);
                                        }
                                        else if (intDBType == 1)
                                        {
                                            mCheckDataset = getDataforBatch_SQL(sCheckExpQuery, "BackupAuditLog", _ConnString_MainDB);
                                        }
                                        if (mCheckDataset == null || mCheckDataset.Rows.Count <= 0)
                                        {
                                            lngExpCount++;
                                            clsLog.WriteLog("WARN: " + errItem.ErrorString.ToString() + " for File: " + errItem.OriginalName.ToString(), 0, 1);
                                            WriteException(SetID, Extension.ToString(), errItem.OriginalName.ToString(), errItem.OriginalName.ToString(), errItem.ErrorString.ToString(), 528L);
                                            clsLog.WriteLog("Vss-Failed [Filename][" + vssError.ToString() + "] = " + errItem.OriginalName.ToString(), 0, 9);
                                            if (mcPrepSet != null)
                                            {
                                                mcPrepSet.IncrementFilesNotPrepared();
                                            }
                                            mlngFilesNotPrepared = mlngFilesNotPrepared + 1L;
                                            lngSkippedBytes += System.Convert.ToInt64(errItem.OriginalSize.ToString());
                                        }
                                        try
                                        {
                                            mCheckDataset.Dispose();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        clsLog.WriteLog("File not prepared-[VSS32-2] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + errItem.OriginalName.ToString(), 0, 4);
                                        clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [SetID :" + SetID.ToString() + "] ", 3, 2);
                                        clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [sSubFolderforCompress :" + sSubFolderforCompress.ToString() + "] ", 3, 2);
                                        clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [errItem.OriginalName. :" + errItem.OriginalName.ToString() + "] ", 3, 2);
                                        RemoveCatalogTempEntry(SetID, sSubFolderforCompress, errItem.OriginalName.ToString(), sActiveTempDBConnString);
                                    }
                                    else
                                    {
                                        vssSuccess = vssSuccess + 1L;
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("Vss-Success [Filename][" + vssSuccess.ToString() + "] = " + errItem.OriginalName.ToString(), 0, 8);
                                        }
                                        //Add item to collection for Compressing
                                        arrVssCompItems.Add(errItem);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                    // The launch pass starts from an empty arrVssCompItems, discarding anything
                    // queued by an earlier pass.
                    arrVssCompItems = new ArrayList();


                    intPhase = 7;

                    intPhase = 8;
                    // A cancel here sets the error count to the required count, but the code below
                    // still writes the list and starts the helper.
                    if (bCanceled)
                    {
                        mcPrepSet.VssFileCopyErrorCount = mcPrepSet.VssRequiredFileCount;
                    }

                    // The VSS temp folder is created if it is missing; the same folder, with a
                    // trailing backslash, is the helper's only argument.
                    strSysPath = AppendBS(VssTempFolder);
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[DEBUG] BCVssOpenFilesProcess32 - strSysPath= " + strSysPath.ToString(), 0, 2);
                    }
                    if (!System.IO.Directory.Exists(strSysPath))
                    {
                        System.IO.Directory.CreateDirectory(strSysPath);
                    }

                    intPhase = 9;

                    // i counts from 1 so the log lines number files from 1, while the array is
                    // written at i-1.
                    int i = 1;

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[DEBUG] BCVssOpenFilesProcess32 - bOpenFilesBackupInProgress= " + bOpenFilesBackupInProgress.ToString(), 0, 2);
                    }
                    bOpenFilesBackupInProgress = false;
                    if (!bOpenFilesBackupInProgress)
                    {
                        string sList = string.Empty;

                        IniReadWrite ini = new IniReadWrite(strIniVal);
                        // Names are joined with semicolons, so two open files C:\a.txt and
                        // C:\b.txt give "C:\a.txt;C:\b.txt", which is then written as the OFA
                        // section.
                        foreach (KeyValuePair<string, cFile> pair in mColOpenFiles)
                        {
                        	cFile errItem = pair.Value;
                            arrOpenFiles[i-1] = errItem.OriginalName;
                            if (string.IsNullOrEmpty(sList))
                            {
                                sList = errItem.OriginalName.ToString();
                            }
                            else
                            {
                                sList = sList + ";" + errItem.OriginalName.ToString();
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Open File] File added for VSS Snapshot backup - " + Convert.ToString(i) + " - " + errItem.OriginalName, 0, 2);
                            }
                            clsLog.WriteLog("[Open File] File added for VSS Snapshot backup - " + Convert.ToString(i) + " - " + errItem.OriginalName, 1, 1);
                            i++;
                        }

                        ini.WriteSection("OFA", sList);

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Open File] Starting VSS Snapshot backup.", 0, 2);
                            clsLog.WriteLog("[Open File] VSS Snapshot backup [strSysPath] = " + strSysPath.ToString(), 0, 2);
                        }
                        clsLog.WriteLog("[Open File] Starting VSS Snapshot Backup.", 1, 1);
                        
                        bOpenFilesBackupInProgress = true;
                        
                        string strPluginPath = string.Empty;
                        string strArguments = string.Empty;
                        string strCurrentDir = string.Empty;

                        strCurrentDir = AppendBS(VssTempFolder);
                        strPluginPath = AppendBS(sAppFolder) + "rbVssLibrary.exe";
                        
                        // The argument string is a single space followed by the temp folder path.
                        strArguments = " " + strCurrentDir;

                        //Write Flag Ving Ini for process started
                        ini.IniWriteValue("VSSBackup", "BackupRunning", "True");
                        // BackupRunning True and BackupSuccess False are written before the helper
                        // starts, so a status read from this file reports a running, unsuccessful
                        // snapshot until something rewrites the values.
                        ini.IniWriteValue("VSSBackup", "BackupSuccess", "False");


                        Process p = new Process()
                        {
                            StartInfo =
                            {
                                FileName = strPluginPath,
                                Arguments = strArguments,
                                CreateNoWindow = true,
                                WindowStyle = ProcessWindowStyle.Hidden,
                            }
                        };

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Open File] VSS Snapshot backup- Process Begin", 0, 2);
                        }
                        // WaitForExit blocks this call until the helper exits; only then is
                        // VssOpenFileBackupStarted set, so the next call takes the result branch
                        // instead of launching again.
                        p.Start();
                        p.WaitForExit();

                            mcPrepSet.VssOpenFileBackupStarted = true;
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Open File] VSS Snapshot - Process End", 0, 2);
                        }


                    }
                }
                }
            }
            catch (Exception ex)
            {
                // The message carries intPhase, so a failure can be traced to the last step
                // reached before the exception.
                clsLog.WriteLog("(BCVssOpenFilesProcess32() - exception: " + ex.Message + " in Phase " + Convert.ToString(intPhase), 0, 1);
            }
            // This reset runs after normal completion and after a caught exception, but not after
            // the early return for an empty list.
            strPrepareProgress = "";

        }

        #endregion

        /// <summary>
        /// Creates a new modDB on every call and copies the session's key, set ID, encryption
        /// method, extension, version and log into it before reading its open state and global
        /// filters. Every exception is swallowed, so a failure can leave dbMod partly set up and
        /// bDBOpen unchanged, and AppendCatalog uses dbMod afterwards.
        /// </summary>
        public void InitializeDB()
        {
            try
            {
                clsLog.WriteLog("[Debug Prep] - InitializeDB : Start ", 3, 0);
                dbMod = new DBModule.modDB();
                dbMod.SecureKey = strSecureKey;
                dbMod.SetID = lngSetID;
                dbMod.EncryptMethod = intEncryptMethod;
                dbMod.Extension = strExtension;
                dbMod.Version = strVersion;
                dbMod.SessionLog = strSessionLog;
                bDBOpen = dbMod.IsDBOpen;
                // The global filters are loaded last, so if any earlier step throws, globalfilters
                // keeps its previous value.
                globalfilters = dbMod.GetGlobalFilters();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes only when bDBOpen is true and then clears it, so a second call does nothing;
        /// exceptions are swallowed as in InitializeDB.
        /// </summary>
        public void CloseDB()
        {
            try
            {
                if (bDBOpen)
                {
                    dbMod.CloseDB();
                    bDBOpen = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Items are keyed by sItem alone and the first one added is kept; a later call with the
        /// same sItem is ignored even when its plugin type differs. strFullBackupStamp is passed
        /// last to the cPluginItem constructor, after strFile and strWriterId.
        /// </summary>
        public void AddPluginItem(long lngSetid, string sItem, string sBkpType, string sDepFolder, string sPluginType, string sPluginExt, string sIncrList, string sBackupType, string sFilePath, string strFullBackupStamp, string strFile, string strWriterId)
        {
            clsLog.WriteLog("[Debug Prep] - AddPluginItem: Begin", 3, 2);
            if (mColPluginItems == null)
            {
                mColPluginItems = new Dictionary<string, cPluginItem>();
            }
            cPluginItem pluginItem = new cPluginItem((int)lngSetid, sItem, sBkpType, sDepFolder, sPluginType, sPluginExt, sIncrList, sBackupType, sFilePath, strFile, strWriterId, strFullBackupStamp);
            try
            {
                if (!mColPluginItems.ContainsKey(sItem))
                {
                    mColPluginItems.Add(sItem, pluginItem);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns "Full" and leaves sBackupStamp unchanged when no item matches both plugin name
        /// and item name. Every item is checked, so when several match, the last in enumeration
        /// order decides both outputs. A null mColPluginItems throws inside the try, and the catch
        /// also returns "Full".
        /// </summary>
        public string getDependentFolder(string sItem, string sPluginName, ref string sBackupStamp)
        {
            clsLog.WriteLog("[Debug Prep] - getDependentFolder: Begin", 3, 2);
            string strDependentFolder = "Full";
            try
            {
                foreach (KeyValuePair<string, cPluginItem> pair in mColPluginItems)
                {
                    cPluginItem pluginItem = pair.Value;
                    if (pluginItem.PluginName == sPluginName && pluginItem.ItemName == sItem)
                    {
                        strDependentFolder = pluginItem.DependentFolder;
                        sBackupStamp = pluginItem.FullBackupStamp;
                    }
                }
                return strDependentFolder;
            }
            catch
            {
                return strDependentFolder;
            }
        }

        /// <summary>
        /// Counts the file into the selection totals and copies them into dbMod before anything can
        /// fail, so a false return still leaves the file counted. Plugin data and the schedule type
        /// then decide the store name and catalog fields, and only outside schedule type 4 is the
        /// file queued in arrCompItems for compression.
        /// </summary>
        public bool AppendCatalog(string filename, string fullname, DateTime lastwrite, DateTime lastaccess, DateTime created, long size)
        {
            clsLog.WriteLog("[Debug Prep] - AppendCatalog: Begin", 3, 2);
            try
            {
                schFilesToProcess += 1L;
                mlngFilesSelected++;
                mfullsize += size;
                mlngBytesSelected += size;
                mlngFullCount++;
                dbMod.FilesSelected = mlngFilesSelected;
                dbMod.BytesSelected = mlngBytesSelected;
                clsLog.WriteLog("[Debug Prep] - AppendCatalog: schFilesToProcess = " + schFilesToProcess.ToString(), 3, 2);
                clsLog.WriteLog("[Debug Prep] - AppendCatalog: mlngFilesSelected = " + mlngFilesSelected.ToString(), 3, 2);
                clsLog.WriteLog("[Debug Prep] - AppendCatalog: mfullsize = " + mfullsize.ToString(), 3, 2);
                clsLog.WriteLog("[Debug Prep] - AppendCatalog: mlngBytesSelected = " + mlngBytesSelected.ToString(), 3, 2);
                clsLog.WriteLog("[Debug Prep] - AppendCatalog: mlngFullCount = " + mlngFullCount.ToString(), 3, 2);
                // A non-plugin file clears the plugin name and dependent folder, but intLinkType
                // and strBackupStamp keep whatever an earlier plugin file set. For a plugin file,
                // a dependent folder of "Full" gives link type 1 and any other folder gives 2.
                if (!checkPluginExt(fullname))
                {
                    strPluginName = "";
                    strDepFolder = "";
                }
                else
                {
                    dbMod.ExchTempFolder = AppendBS(TempPath) + "Exchange Server";
                    strPluginName = getPluginFromExt(fullname);
                    strDepFolder = getDependentFolder(getPluginItemName(fullname), strPluginName, ref strBackupStamp);
                    if (strDepFolder == "Full")
                    {
                        intLinkType = 1;
                    }
                    else
                    {
                        intLinkType = 2;
                    }
                }

                bool bAppended;
                // With schedule type 4 the entry is written with the patch fields, and the method
                // returns without adding a cFile to arrCompItems.
                if (intschType == 4)
                {
                    // PatchType 1 starts a fresh base: the patch count resets and the real store
                    // name is built. Otherwise the name is built from DrateRelTemp and
                    // strTargetFile.
                    if (PatchType == 1)
                    {
                        PatchCount = 0L;
                        strFullPFolder = "Full";
                        strStorename = StoreNameCreate(fullname, strExtension, schFilesToProcess, intschType, intPatchType, strPluginName, intLinkType, size);
                    }
                    else
                    {
                        strStorename = DummyStoreNameCreate(AppendBS(DrateRelTemp) + strTargetFile, strExtension, schFilesToProcess, intschType, intPatchType, strPluginName, intLinkType, size);
                    }
                    // The patch entry passes strBasePatchName, lngPatchCount, lngBaseRes and
                    // strFullPFolder, which are fields; this method sets only strFullPFolder, and
                    // only when PatchType is 1.
                    bAppended = dbMod.AppendCatalog(fullname, strStorename, "", lastwrite, strPluginName, strDepFolder, strBackupStamp, strBasePatchName, lngPatchCount, lngBaseRes, intPatchType, strTargetFile, strFullPFolder);
                    if (bAppended)
                    {
                        return true;
                    }
                    clsLog.WriteLog("(AppendCatalog error)" + dbMod.LastError, 0, 2);
                    return false;
                }

                // Other schedule types use the real store name with empty patch fields, zero
                // counts and the folder "Full".
                strStorename = StoreNameCreate(fullname, strExtension, schFilesToProcess, intschType, intPatchType, strPluginName, intLinkType, size);
                bAppended = dbMod.AppendCatalog(fullname, strStorename, "", lastwrite, strPluginName, strDepFolder, strBackupStamp, "", 0L, 0L, 0L, "", "Full");
                if (!bAppended)
                {
                    clsLog.WriteLog("(AppendCatalog error)" + dbMod.LastError, 0, 2);
                    return false;
                }
                else
                {
                    // A successful append queues a cFile with BackupStatus 0 and CompressComplete
                    // false; EncryptedName and CompressedName both start as the store name, and
                    // FileCount is the running file number.
                    cFile compItem = new cFile();
                    compItem.OriginalName = fullname;
                    compItem.EncryptedName = strStorename;
                    compItem.CompressedName = strStorename;
                    compItem.OriginalSize = size;
                    compItem.BackupStatus = 0;
                    compItem.EncryptMethod = intEncryptMethod;
                    compItem.FileCount = schFilesToProcess;
                    compItem.PatchType = intPatchType;
                    compItem.CompressComplete = false;
                    arrCompItems.Add(compItem);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The counters raised at the start of the method stay raised when the exception
                // lands here.
                clsLog.WriteLog("Excp(AppendCatalog()): " + ex.Message, 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Builds the base name from the CRC of the full name, a seven-digit count, the
        /// OnlyFileName and FileExtensionOnly parts and ".rbb"; OnlyName drops the strExt folder
        /// prefix. Any exception gives an empty string.
        /// </summary>
        public string GenBaseFileName(string strFileName, string strExt, long lCount, bool OnlyName)
        {
            clsLog.WriteLog("[Debug Prep] - GenBaseFileName: Begin", 3, 2);
            try
            {
                string strCrc = CalculateCRC(strFileName);
                // A CRC of "0" is replaced by the GetFilePath text with every colon and backslash
                // removed, so "C:\Data" would become "CData".
                if (strCrc == "0")
                {
                    strCrc = Strings.Replace(Strings.Replace(GetFilePath(strFileName), ":", "", 1, -1, CompareMethod.Text), "\\", "", 1, -1, CompareMethod.Text);
                }
                // The count is zero-padded to seven digits, so 42 becomes "0000042"; counts above
                // 9999999 print every digit and lengthen the name.
                string strCount = lCount.ToString("0000000");
                string strBaseName;
                if (OnlyName)
                {
                    strBaseName = strCrc + strCount + OnlyFileName(FileNameOnly(strFileName)) + FileExtensionOnly(strFileName) + ".rbb";
                }
                else
                {
                    strBaseName = strExt + "\\" + strCrc + strCount + OnlyFileName(FileNameOnly(strFileName)) + FileExtensionOnly(strFileName) + ".rbb";
                }
                return strBaseName;
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(GenBaseFileName()): " + ex.Message, 0, 1);
                return "";
            }
        }

        /// <summary>
        /// Uses the same layout as the base name with the strExt prefix but ends with "patch", the
        /// patch count and ".rbp", so PatchCount 3 ends the name in "patch3.rbp". It has no try
        /// block, so exceptions reach the caller.
        /// </summary>
        public string GenTargetFileName(string strFileName, long PatchCount, string strExt, long lCount)
        {
            clsLog.WriteLog("[Debug Prep] - GenTargetFileName: Begin", 3, 2);
            string strCrc = CalculateCRC(strFileName);
            if (strCrc == "0")
            {
                strCrc = Strings.Replace(Strings.Replace(GetFilePath(strFileName), ":", "", 1, -1, CompareMethod.Text), "\\", "", 1, -1, CompareMethod.Text);
            }
            string strCount = lCount.ToString("0000000");
            return strExt + "\\" + strCrc + strCount + OnlyFileName(FileNameOnly(strFileName)) + FileExtensionOnly(strFileName) + "patch" + PatchCount.ToString() + ".rbp";
        }

        /// <summary>
        /// Builds an .rbx store name from the original name, the current time, the count and
        /// one-letter type codes. lngSize and LinkType are accepted but do not appear in the name.
        /// </summary>
        public string DummyStoreNameCreate(string strOrigName, string sExt, long lCount, int BackupType, int ResultCode, string PluginType, int LinkType, long lngSize)
        {
            clsLog.WriteLog("[Debug Prep] - DummyStoreNameCreate: Begin", 3, 2);
            string strNamePart;
            string strDateTime;
            string strExt;
            string strZeros;
            string strCount;
            string strPadding;
            // intStoreNameChars caps the length of the name part; zero or less leaves it empty,
            // and then no underscore is added before the timestamp.
            int intStoreChars = intStoreNameChars;
            strZeros = "00000000";
            if (intStoreChars > 0)
            {
                strNamePart = FileNameOnly(strOrigName);
                // When clsgen.ContainsUnicodeCharacter is true, the name first passes through
                // clsgen.ReplacedUnicodeFilename. In both cases it is cut to the limit and spaces
                // become underscores, so with a limit of 8, "my report" becomes "my_repor".
                if (!clsgen.ContainsUnicodeCharacter(strNamePart))
                {
                    if (Strings.Len(strNamePart) > intStoreChars)
                    {
                        strNamePart = Strings.Left(strNamePart, intStoreChars);
                    }
                    strNamePart = Strings.Replace(strNamePart, " ", "_", 1, -1, CompareMethod.Text);
                }
                else
                {
                    strNamePart = clsgen.ReplacedUnicodeFilename(strNamePart);
                    if (Strings.Len(strNamePart) > intStoreChars)
                    {
                        strNamePart = Strings.Left(strNamePart, intStoreChars);
                    }
                    strNamePart = Strings.Replace(strNamePart, " ", "_", 1, -1, CompareMethod.Text);
                }
            }
            else
            {
                strNamePart = "";
            }
            strExt = sExt;

            string strDriveCode;
            string strBackupType;
            string strResultCode;
            string strPluginCode;
            string strFlag;
            DateTime dteNow = DateTime.Now;
            // The hh pattern is the 12-hour clock, so 01:05 and 13:05 on the same day both give
            // "0105".
            strDateTime = Strings.Format(dteNow, "yyyyMMdd") + Strings.Format(dteNow, "hhmm");
            strCount = lCount.ToString("0000000");
            strPadding = "000000000000";
            // Strings.Asc gives the code of the uppercased drive letter, e.g. "c:\x" gives "67"; a path
            // without a drive gives its first character's code.
            strDriveCode = Strings.Asc(strOrigName.ToUpper()).ToString();
            // An empty strOrigName would already have made Strings.Asc throw an ArgumentException,
            // which reaches the catch in AppendCatalog and makes it return false.
            strBackupType = BackupTypeDescription(BackupType);
            strResultCode = "";
            // For DrateRel, ResultCode 0, 1 and 2 give F, B and P; other values leave the code
            // empty. Other backup types use the first letter of their description.
            if (strBackupType == "DrateRel")
            {
                if (ResultCode == 0)
                {
                    strResultCode = "F";
                }
                if (ResultCode == 1)
                {
                    strResultCode = "B";
                }
                if (ResultCode == 2)
                {
                    strResultCode = "P";
                }
            }
            else
            {
                strResultCode = Strings.Left(strBackupType, 1);
            }

            // Exchange Server(VSS) and Exchange Server-Database Level both map to C, and an empty
            // or unlisted plugin name gives N.
            switch (PluginType)
            {
                case "System State":
                    strPluginCode = "S";
                    break;
                case "Active Directory":
                    strPluginCode = "A";
                    break;
                case "SQL Server":
                    strPluginCode = "Q";
                    break;
                case "Exchange Server":
                    strPluginCode = "X";
                    break;
                case "SharePoint":
                    strPluginCode = "P";
                    break;
                case "Exchange Server(VSS)":
                    strPluginCode = "C";
                    break;
                case "Exchange Server-Database Level":
                    strPluginCode = "C";
                    break;
                case "Active Directory(VSS)":
                    strPluginCode = "D";
                    break;
                case "Outlook":
                    strPluginCode = "O";
                    break;
                default:
                    strPluginCode = "N";
                    break;
            }
            // The flag is N on every path through this method.
            strFlag = "N";
            if (strNamePart != "")
            {
                strNamePart += "_";
            }
            // The layout is: name part and underscore, 12-digit timestamp, a dot, twenty zeros,
            // the 7-digit count, drive code, result code, plugin code, flag "N", extension, then
            // ".rbx". For count 42 on drive C, a full DrateRel with no plugin gives "report_" +
            // timestamp + ".00000000000000000000" + "0000042" + "67FNN" + extension + ".rbx".
            return strNamePart + strDateTime + "." + strZeros + strPadding + strCount + strDriveCode + strResultCode + strPluginCode + strFlag + strExt + ".rbx";
        }
    }
}
