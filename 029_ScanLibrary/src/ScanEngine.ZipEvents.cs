/*
 * Handles the two outcomes reported for each file during compression, and removes catalog rows for
 * files that will not be stored. ZipFinished marks the archive complete, passes the byte counts to
 * compressfinished and flags a VSS item's copy as finished. ZipFileException reads the failure
 * message and takes one of two courses: it queues a locked local file for a VSS retry, or it
 * records the file as not prepared and drops its catalog entry. Both methods find their cFile in
 * the shared arrCompItems list by a one-based fcount. The VssBackupFinished flag that ZipFinished
 * sets is what lets ZipFileException treat a second failure of the same file as already backed up
 * instead of queuing it again. RemoveCatalogEntry_NOFILES deletes a file's scan rows from the SQL
 * Server temp table or from the OLE DB catalog, and retries on two lock-related OLE DB errors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using System.Threading;
using Delimon.Win32.IO;
namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Failure callback for the file at one-based position fcount in arrCompItems. The item is
        /// marked CompressComplete before any branching. Every path inside the try ends by removing
        /// the catalog entry by compname, except two: the Multiprocessor hand-off and the path that
        /// queues a file for VSS. The outer catch also ends with that removal.
        /// </summary>
        private void ZipFileException(string fname, string compname, DateTime moddate, string ExcepMessage, long fcount)
        {
            // Debug-prep tracing is on when strNpLog is Prep, PrepP or True. The same three-way
            // test guards every extra trace line in this document.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug Prep] - ZipFileException: Begin", 0, 2);
                clsLog.WriteLog("[Debug Prep] - ZipFileException: filename = " + fname.ToString(), 0, 2);
                clsLog.WriteLog("[Debug Prep] - ZipFileException: fcount = " + fcount.ToString(), 0, 2);
                clsLog.WriteLog("[Debug Prep] - ZipFileException: arrCompItems.Count = " + arrCompItems.Count.ToString(), 0, 2);
            }

            try
            {
                // Only in the DB timing modes, the engine's swCompDB is replaced by czip's, so
                // compression timing is read from what czip recorded.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    swCompDB = czip.swCompDB;
                }
                // mcPrepSet is created on demand here, so the counter calls further down in this
                // try always find an object.
                if (mcPrepSet == null)
                {
                    mcPrepSet = new cPrepSet();
                }

                cFile fitem = new cFile();
                // fcount is one-based, so fcount 1 reads arrCompItems[0]. An fcount of 0, or one
                // above Count, throws here and lands in the outer catch, which takes the generic
                // 503 path.
                fitem = (cFile)arrCompItems[Convert.ToInt32(fcount) - 1];
                fitem.CompressComplete = true;

                // With Multiprocessor set, all handling goes to VSSZipException. Returning here
                // also skips the currThreadCount decrement at the end of this try block.
                if (Multiprocessor)
                {
                    VSSZipException(fname, compname, moddate, ExcepMessage, fcount);
                    return;
                }

                // The lower-cased test for this phrase separates locked files, which may be
                // retried through VSS, from every other failure handled in the final else branch.
                if (ExcepMessage.ToLower().Contains("could not be opened for reading"))
                {
                    // A VSS retry is attempted only for a local file with bEnableVSS on. Otherwise
                    // the lock is final, and the else branch reports it as error 527.
                    if (isFileLocal(fname) && bEnableVSS)
                    {
                        // Set only when this file has already been through a VSS copy. It makes
                        // the queuing step after this try skip the file, so the file is not added
                        // to the VSS collection twice.
                        bool blnAlreadyBackedUp = false;
                        try
                        {
                            // The VSS copy exists and ZipFinished has already marked it finished,
                            // so the file has been through one VSS round. Instead of queuing it
                            // again, the audit log decides whether it gets reported.
                            if (System.IO.File.Exists(fitem.VssBackupFile) && fitem.VssBackupFinished)
                            {
                                DataTable dtbl = new DataTable();
                                dtbl = null;

                                string strSql = "";
                                // intDBType 0 builds an OLE DB query; 1 builds a SQL Server query
                                // with an N prefix for a Unicode literal. Single quotes in the
                                // path are doubled, so a name like it's.txt stays inside the
                                // literal. Any other intDBType leaves the query empty and dtbl
                                // null, which is then treated as no rows.
                                if (intDBType == 0)
                                {
                                    strSql = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And FileName='" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                                }
                                else if (intDBType == 1)
                                {
                                    strSql = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                                }

                                if (intDBType == 0)
                                {
                                    dtbl = getDataforBatch_OLDB(strSql, "BackupAuditLog", _ConnString_MainDB);
                                }
                                else if (intDBType == 1)
                                {
                                    dtbl = getDataforBatch_SQL(strSql, "BackupAuditLog", _ConnString_MainDB);
                                }

                                // No audit row for this set and path means nothing of the file was
                                // recorded. It is then reported as error 503, counted as not
                                // prepared in both counters, and its OriginalSize is added to
                                // lngSkippedBytes. When rows exist, only the catalog entry is
                                // removed below.
                                if (dtbl == null || dtbl.Rows.Count <= 0)
                                {
                                    clsLog.WriteLog("(503) File cannot be accessed. Filename: " + fname, 0, 1);
                                    lngExpCount++;
                                    WriteException(SetID, Extension.ToString(), fname.ToString(), fname.ToString(), "File cannot be accessed", 503);
                                    if (mcPrepSet != null)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 1 ", 0, 2);
                                        }
                                        mcPrepSet.IncrementFilesNotPrepared();
                                    }
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - II", 0, 2);
                                    }
                                    mlngFilesNotPrepared++;
                                    // OriginalSize is converted through its string form, so any
                                    // numeric size type adds into lngSkippedBytes.
                                    lngSkippedBytes += Convert.ToInt64(fitem.OriginalSize.ToString());
                                }


                                // Multiprocessor was already tested above, so this log line is
                                // written whether or not the audit query found rows.
                                if (!Multiprocessor)
                                {
                                    clsLog.WriteLog("File not prepared-[ZipExcep-1] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + fname.ToString(), 0, 4);
                                }
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] ZipFileException[1]: Invoke RemoveCatalogEntry --> [SetID] " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 0, 2);
                                }
                                clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[1] for SetID " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 3, 2);
                                // The catalog row is removed by compname, the stored name, not by
                                // fname.
                                RemoveCatalogEntry_StoreName(lngSetID, sSubFolderforCompress, compname);
                                blnAlreadyBackedUp = true;
                            }
                            else
                            {
                                // No finished VSS copy exists. A leftover file named
                                // CompressedName in the VSS temp folder is deleted before the file
                                // is queued. If the file is still there after Delete returns, its
                                // attributes are set to Normal and the delete is repeated. An
                                // exception from any of these calls is swallowed by the empty
                                // catch, and the file is queued anyway.
                                if (System.IO.File.Exists(AppendBS(VssTempFolder) + fitem.CompressedName))
                                {
                                    System.IO.File.Delete(AppendBS(VssTempFolder) + fitem.CompressedName);
                                    if (System.IO.File.Exists(AppendBS(VssTempFolder) + fitem.CompressedName))
                                    {
                                        System.IO.File.SetAttributes(AppendBS(VssTempFolder) + fitem.CompressedName, System.IO.FileAttributes.Normal);
                                        System.IO.File.Delete(AppendBS(VssTempFolder) + fitem.CompressedName);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Queues the file for a VSS attempt. The prep set counts one more VSS file
                        // and one fewer loaded file.
                        if (!blnAlreadyBackedUp)
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug Prep] - Add files to VSS. FileName = " + fitem.OriginalName, 0, 2);
                                clsLog.WriteLog("Vss [Filename] = " + fname.ToString(), 0, 8);
                            }
                            // PrepFinished and VssBackupFinished are cleared, so the item must go
                            // through prep again, and ZipFinished must set the finish flag anew
                            // for this copy.
                            fitem.VssBackupRequired = true;
                            fitem.PrepFinished = false;
                            fitem.VssBackupFinished = false;
                            mcPrepSet.IncrementVssRequiredFileCount();
                            mcPrepSet.DecrementFilesLoaded();
                            // The earlier error number is cleared, and ModDate is taken from this
                            // callback's moddate, so the requeued item carries that date.
                            fitem.ErrorNumber = 0;
                            fitem.ModDate = moddate;

                            fitem.VssOriginalFilename = AppendBS(VssTempFolder) + FileNameOnly(fitem.OriginalName);

                            clsLog.WriteLog("[Open File] File added for VSS backup. Filename: " + fname.ToString(), 1, 1);
                            clsLog.WriteLog("[Open File] File added for VSS backup. VssBackupFile[mcPrepSet.VSSFileIndex]: " + mcPrepSet.VSSFileIndex.ToString(), 3, 2);
                            // VssOriginalFilename holds only the bare name inside VssTempFolder.
                            // VssBackupFile places mcPrepSet.VSSFileIndex directly before that
                            // name, so index 3 and a.docx give 3a.docx in the temp folder. The
                            // index used is kept in VssBackupFileIndex.
                            fitem.VssBackupFile = AppendBS(VssTempFolder) + mcPrepSet.VSSFileIndex + FileNameOnly(fitem.OriginalName);
                            fitem.VssBackupFileIndex = mcPrepSet.VSSFileIndex;
                            clsLog.WriteLog("[Open File] File added for VSS backup. VssBackupFile[fitem.VssBackupFileIndex]: " + fitem.VssBackupFileIndex.ToString(), 3, 2);
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Open File] File added for VSS backup. Filename Actual Location: " + fitem.OriginalName, 0, 2);
                                clsLog.WriteLog("[Open File] File added for VSS backup. Filename VSS Location: " + fitem.VssOriginalFilename, 0, 2);
                                clsLog.WriteLog("[Open File] File added for VSS backup. Filename Backup Location: " + fitem.VssBackupFileIndex, 0, 2);

                            }

                            // The item is added to the prep set's VSS collection only after all
                            // its VSS fields are filled in. No catalog entry is removed on this
                            // path, so the file stays in the catalog for the retry.
                            mcPrepSet.AddFileToVSSCollection(fitem);
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("File Added to collection", 0, 2);
                            }
                        }
                    }
                    else
                    {
                        // A locked file that cannot be retried through VSS. It is reported only if
                        // the audit log has no row for this path with the current Extension, so a
                        // file already recorded under that extension is not reported again.
                        DataTable dtbls = new DataTable();
                        dtbls = null;
                        string strSqls = "";
                        if (intDBType == 0)
                        {
                            strSqls = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And FileName='" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                        }
                        else if (intDBType == 1)
                        {
                            strSqls = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                        }
                        if (intDBType == 0)
                        {
                            dtbls = getDataforBatch_OLDB(strSqls, "BackupAuditLog", _ConnString_MainDB);
                        }
                        else if (intDBType == 1)
                        {
                            dtbls = getDataforBatch_SQL(strSqls, "BackupAuditLog", _ConnString_MainDB);
                        }

                        // Select filters the fetched rows on the engine's Extension value, not on
                        // the file's own extension. A null table counts the same as no match.
                        if (dtbls == null || dtbls.Select("[Extension] = '" + Extension + "'").Length == 0)
                        {
                            lngExpCount++;
                            try
                            {
                                // The 527 reason is chosen in order: a non-local path first, then
                                // disabled VSS, and otherwise the exception message goes to the
                                // log. Failures while writing the exception record are ignored, so
                                // the counters below still run.
                                if (!isFileLocal(fname))
                                {
                                    clsLog.WriteLog("(527) File in locked status and cannot be backed up. Filename: " + fname + " Reason: File not on local drive(s).", 0, 1);
                                    WriteException(SetID, Extension.ToString(), fname.ToString(), fname.ToString(), "File in locked status and cannot be backed up. Reason: File not on local drive(s).", 527);
                                }
                                else if (bEnableVSS == false)
                                {
                                    clsLog.WriteLog("(527) File in locked status and cannot be backed up. Filename: " + fname + " Reason: VSS support Disabled", 0, 1);
                                    WriteException(SetID, Extension.ToString(), fname.ToString(), fname.ToString(), "File in locked status and cannot be backed up. Reason: VSS support Disabled", 527);
                                }
                                else
                                {
                                    clsLog.WriteLog("(527) File in locked status and cannot be backed up. Filename: " + fname + " Reason: " + ExcepMessage.ToString(), 0, 1);
                                    // In this case the exception record carries only "Reason:
                                    // Failed."; ExcepMessage appears only in the log line above.
                                    WriteException(SetID, Extension.ToString(), fname.ToString(), fname.ToString(), "Reason: Failed.", 527);
                                }
                            }
                            catch (Exception)
                            {

                            }

                            if (mcPrepSet != null)
                            {
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 2", 0, 2);
                                }
                                mcPrepSet.IncrementFilesNotPrepared();
                            }
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - III", 0, 2);
                            }
                            mlngFilesNotPrepared++;
                            clsLog.WriteLog("File not prepared-[ZipExcep-2] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + fitem.OriginalName.ToString(), 0, 4);
                            lngSkippedBytes += Convert.ToInt64(fitem.OriginalSize.ToString());
                        }
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] ZipFileException[2]: Invoke RemoveCatalogEntry --> [SetID] " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 0, 2);
                        }
                        clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[2] for SetID " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 3, 2);
                        // Runs whether or not the file was reported above.
                        RemoveCatalogEntry_StoreName(lngSetID, sSubFolderforCompress, compname);
                    }
                }
                else
                {
                    // Handles all other failures. "No File Exception" for a path that File.Exists
                    // no longer finds is treated as a vanished file or folder. The same message
                    // for a file that is still present falls through to the audit-log branch like
                    // any other error.
                    bool blnFileExists = false;
                    if (ExcepMessage.ToString() == "No File Exception")
                    {
                        if (System.IO.File.Exists(fname))
                        {
                            blnFileExists = true;
                        }
                        else
                        {
                            blnFileExists = false;
                        }
                    }

                    if (ExcepMessage.ToString() == "No File Exception" && !blnFileExists)
                    {
                        try
                        {
                            // File.Exists returns false for a directory, so GetAttributes shows
                            // whether the path is a folder. For a path that no longer exists,
                            // GetAttributes throws and the empty catch moves on.
                            if ((System.IO.File.GetAttributes(fname) & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                            {
                                clsLog.WriteLog("PREP WARN-5: This is directory not file " + fname.ToString(), 0, 0);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // sListWarning holds each warned path once. A path reported several times
                        // raises lngWarnCount and writes the WARN lines only the first time.
                        if (!sListWarning.Exists(x => x == fname))
                        {
                            lngWarnCount++;
                            clsLog.WriteLog("PREP WARN-5: Either this File/Folder cannot be accessed, or has been deleted. " + fname.ToString(), 0, 0);
                            clsLog.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + fname.ToString(), 0, 1);
                            sListWarning.Add(fname.ToString());
                            if (mcPrepSet != null)
                            {
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 3", 0, 2);
                                    clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - IV", 0, 2);
                                    clsLog.WriteLog("[Debug-Prep] - strFileNameNotPrep = " + strFileNameNotPrep.ToString(), 0, 2);
                                    clsLog.WriteLog("[Debug-Prep] - fname = " + fname.ToString(), 0, 2);
                                }
                                // strFileNameNotPrep remembers the last path counted, so
                                // consecutive reports for the same path count it only once. For
                                // reports A, A, one count is made; for A, B, A, A is counted
                                // twice, because B resets the remembered name.
                                if (strFileNameNotPrep.ToString() != fname.ToString())
                                {
                                    clsLog.WriteLog("[Debug-Prep] - Increment file not prepared object-3", 3, 2);
                                    mcPrepSet.IncrementFilesNotPrepared();
                                    strFileNameNotPrep = fname.ToString();
                                    mlngFilesNotPrepared++;
                                    clsLog.WriteLog("File not prepared-[ZipExcep-3] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + fitem.OriginalName.ToString(), 0, 4);
                                    lngSkippedBytes += Convert.ToInt64(fitem.OriginalSize.ToString());
                                }
                            }
                            else
                            {
                                // This path counts without the prep set and without the repeat
                                // check on strFileNameNotPrep.
                                clsLog.WriteLog("[Debug-Prep] - Increment file not prepared variables-3", 3, 2);
                                strFileNameNotPrep = fname.ToString();
                                mlngFilesNotPrepared++;
                                lngSkippedBytes += Convert.ToInt64(fitem.OriginalSize.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Any other failure, including "No File Exception" for a file that still
                        // exists, is reported as 503 with a permission and encryption hint. The
                        // exception is when the audit log already holds this path with the current
                        // Extension.
                        DataTable dtbl = new DataTable();
                        dtbl = null;
                        bool blnCatGo = false;
                        string strSql2 = "";
                        if (intDBType == 0)
                        {
                            strSql2 = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And FileName='" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                        }
                        else if (intDBType == 1)
                        {
                            strSql2 = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                        }
                        if (intDBType == 0)
                        {
                            dtbl = getDataforBatch_OLDB(strSql2, "BackupAuditLog", _ConnString_MainDB);
                        }
                        else if (intDBType == 1)
                        {
                            dtbl = getDataforBatch_SQL(strSql2, "BackupAuditLog", _ConnString_MainDB);
                        }

                        if (dtbl == null || dtbl.Select("[Extension] = '" + Extension + "'").Length == 0)
                        {
                            blnCatGo = true;
                        }
                        if (blnCatGo)
                        {
                            lngExpCount++;
                            clsLog.WriteLog("Exception during compression[ZipExcep-1]. Filename: " + fname + " ExcpMessage: " + ExcepMessage, 0, 0);
                            // The first log line keeps the raw ExcepMessage. The second line and
                            // WriteException carry only the hint.
                            clsLog.WriteLog("Error while processing filename: " + fname + ", ExcpMessage: Adjust file permission and/or encryption property and retry backup.", 0, 1);
                            WriteException(SetID, Extension.ToString(), fname.ToString(), fname.ToString(), "Adjust file permission and/or encryption property and retry backup.", 503);
                            if (mcPrepSet != null)
                            {

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 3", 0, 2);
                                    clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - IV", 0, 2);
                                    clsLog.WriteLog("[Debug-Prep] - strFileNameNotPrep = " + strFileNameNotPrep.ToString(), 0, 2);
                                    clsLog.WriteLog("[Debug-Prep] - fname = " + fname.ToString(), 0, 2);
                                }
                                // Same one-time counting by strFileNameNotPrep as in the
                                // vanished-file branch.
                                if (strFileNameNotPrep.ToString() != fname.ToString())
                                {
                                    clsLog.WriteLog("[Debug-Prep] - Increment file not prepared object-3", 3, 2);
                                    mcPrepSet.IncrementFilesNotPrepared();
                                    strFileNameNotPrep = fname.ToString();
                                    mlngFilesNotPrepared++;
                                    clsLog.WriteLog("File not prepared-[ZipExcep-3] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + fitem.OriginalName.ToString(), 0, 4);
                                    lngSkippedBytes += Convert.ToInt64(fitem.OriginalSize.ToString());
                                }
                            }
                            else
                            {

                                clsLog.WriteLog("[Debug-Prep] - Increment file not prepared variables-3", 3, 2);
                                strFileNameNotPrep = fname.ToString();
                                mlngFilesNotPrepared++;
                                lngSkippedBytes += Convert.ToInt64(fitem.OriginalSize.ToString());
                            }
                        }
                    }
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] ZipFileException[3]: Invoke RemoveCatalogEntry --> [SetID] " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 0, 2);
                    }
                    clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[3] for SetID " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 3, 2);
                    // Every non-locked failure ends with the catalog entry removed by compname,
                    // whether or not it was reported.
                    RemoveCatalogEntry_StoreName(lngSetID, sSubFolderforCompress, compname);
                }

                try
                {
                    // Reached on the locked and other-failure paths, but not after the
                    // Multiprocessor return or from the outer catch. The guard stops the count at
                    // zero.
                    if (currThreadCount > 0)
                    {
                        currThreadCount--;
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                // Any exception above, such as one from a bad fcount, repeats the audit-log test.
                // Unlike the branches above, this path neither checks strFileNameNotPrep nor adds
                // to lngSkippedBytes, since fitem is not in scope here.
                DataTable dtbl = new DataTable();
                dtbl = null;
                string strSql = "";
                if (intDBType == 0)
                {
                    strSql = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And FileName='" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                }
                else if (intDBType == 1)
                {
                    strSql = "SELECT * FROM [" + "BackupAuditLog" + "] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + fname.Replace("'", "''") + "'  ORDER BY [ID]";
                }

                if (intDBType == 0)
                {
                    dtbl = getDataforBatch_OLDB(strSql, "BackupAuditLog", _ConnString_MainDB);
                }
                else if (intDBType == 1)
                {
                    dtbl = getDataforBatch_SQL(strSql, "BackupAuditLog", _ConnString_MainDB);
                }

                if (dtbl == null || dtbl.Select("[Extension] = '" + Extension + "'").Length == 0)
                {
                    lngExpCount++;
                    clsLog.WriteLog("Exception during compression[ZipExcep-2]. Filename: " + fname + " ExcpMessage: " + ExcepMessage, 0, 0);
                    clsLog.WriteLog("Error while processing filename: " + fname + ", ExcpMessage: Adjust file permission and/or encryption property and retry backup.", 0, 1);
                    WriteException(SetID, Extension.ToString(), fname.ToString(), fname.ToString(), "Adjust file permission and/or encryption property and retry backup.", 503);
                    // The exception that reached this catch is logged after the 503 report, and
                    // only when that report is made.
                    clsLog.WriteLog("Exception in ZipFileException. Excp: " + ex.Message, 0, 1);
                    if (mcPrepSet != null)
                    {

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 4", 0, 2);
                        }
                        mcPrepSet.IncrementFilesNotPrepared();
                    }
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - V", 0, 2);
                    }
                    mlngFilesNotPrepared++;
                    clsLog.WriteLog("File not prepared-[ZipExcep-4] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + fname.ToString(), 0, 4);
                }
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] ZipException[4]: Invoke RemoveCatalogEntry --> [SetID] " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 0, 2);
                }
                clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[4] for SetID " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + fname.ToString(), 3, 2);
                // The catalog entry is removed by compname whether or not the file was reported.
                RemoveCatalogEntry_StoreName(lngSetID, sSubFolderforCompress, compname);
            }


        }

        /// <summary>
        /// Success callback for one file. fcount is the same one-based position in arrCompItems
        /// that ZipFileException uses, and logfilename is only logged.
        /// </summary>
        private void ZipFinished(string fname, long processedbytes, long totalbytes, long fcount, string logfilename)
        {
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug Prep] - ZipFinished: Begin", 0, 2);
                clsLog.WriteLog("[Debug Prep] - ZipFinished: filename = " + fname.ToString(), 0, 2);
                clsLog.WriteLog("[Debug Prep] - ZipFinished: fcount = " + fcount.ToString(), 0, 2);
                clsLog.WriteLog("[Debug Prep] - ZipFinished: arrCompItems.Count = " + arrCompItems.Count.ToString(), 0, 2);
            }
            try
            {
                clsLog.WriteLog("COMPRESSED : " + logfilename, 2, 1);
                try
                {
                    // xzip is marked complete with totalbytes before compressfinished runs. An
                    // exception from any of these three lines is only logged and does not stop the
                    // VSS flag update below.
                    xzip.Lngsplitbytes = totalbytes;
                    xzip.Zipcomplete = true;
                    compressfinished(fname, processedbytes.ToString(), totalbytes.ToString());
                }
                catch (Exception)
                {
                    clsLog.WriteLog("compressfinished...", 3, 2);
                }

                cFile fitem = new cFile();
                // The Count check stops a read from an empty list. An fcount above Count still
                // throws and ends in the catch below, which logs fcount beside Count.
                if (arrCompItems.Count > 0)
                {
                    fitem = (cFile)arrCompItems[Convert.ToInt32(fcount) - 1];
                    // Only items queued by ZipFileException for VSS get VssBackupFinished set.
                    // That flag, together with an existing VssBackupFile, is what ZipFileException
                    // later treats as already backed up.
                    if (fitem.VssBackupRequired)
                    {
                        fitem.VssBackupFinished = true;
                    }
                }
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("[Debug] ZipFinished: filename = " + fname.ToString(), 0, 1);
                clsLog.WriteLog("[Debug] ZipFinished: fcount = " + fcount.ToString(), 0, 1);
                clsLog.WriteLog("[Debug] ZipFinished: arrCompItems.Count = " + arrCompItems.Count.ToString(), 0, 1);
                clsLog.WriteLog("Exception in ZipFinished. Excp: " + ex.Message, 0, 1);
            }
        }

        /// <summary>
        /// Deletes the scan rows of set lSetID whose StoreName or Filename equals sFileName. Errors
        /// are caught and logged. The messages "system resource exceeded", "unspecified error" and
        /// "could not update; currently locked" are also written to the session info through
        /// WriteBackupErrorinSessioninfo.
        /// </summary>
        private void RemoveCatalogEntry_NOFILES(long lSetID, string sFileName)
        {
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_NOFILES - Begin", 0, 2);
            }
            // In the DB timing modes swPrepDB measures this call. Start resumes rather than
            // resets, so the time logged at the end includes earlier runs unless the stopwatch is
            // reset between calls.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                clsLog.WriteLog("Calling RemoveCatalogEntry_NOFILES() => Begin.", 0, 1);
                swPrepDB.Start();
            }
            string sQry = string.Empty;
            try
            {
                int mlCnt = 0;
                SqlCommand Sqlcmd;


                // IsSQLTempDatabase selects SQL Server and the SqlTempTableName table, limited to
                // rows with IsScan = 1; otherwise an OLE DB catalog table is used. The shared
                // sqlDB is reopened if needed, but the delete itself runs on a new connection
                // built from _ConnString.
                if (IsSQLTempDatabase)
                {
                    if (sqlDB.State != ConnectionState.Open) { Initiate_TempDB_Connection(); }
                    Sqlcmd = new SqlCommand();
                    // With SqlClient, the named @FileName may appear twice in the text and is
                    // bound by the single parameter added below.
                    sQry = "Delete From [" + SqlTempTableName + "] Where [SetNameID] = " + lSetID + " And [IsScan] = 1 And (StoreName=@FileName OR Filename=@FileName)";
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_NOFILES - Delete Query = " + sQry.ToString(), 0, 2);
                    }
                    using (SqlConnection sqlConnection = new SqlConnection(_ConnString))
                    {
                        sqlConnection.Open();
                        Sqlcmd.Connection = sqlConnection;
                        Sqlcmd.CommandText = sQry;
                        Sqlcmd.Parameters.AddWithValue("@FileName", sFileName);
                        try
                        {
                            // lockthis serialises the delete with other code holding the same
                            // lock. The SQL Server path makes one attempt and has no retry.
                            lock (lockthis)
                            {
                                // mlCnt receives the number of rows deleted, which is only written
                                // to the debug log.
                                mlCnt = Sqlcmd.ExecuteNonQuery();
                                Sqlcmd.Dispose();
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_NOFILES : Qry Result = " + mlCnt.ToString(), 0, 2);
                                }
                            }
                        }
                        catch (Exception dbe)
                        {
                            // The three messages listed are stored in sPrep_DBError and passed to
                            // WriteBackupErrorinSessioninfo. Every error is logged.
                            if (dbe.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                dbe.Message.ToString().ToLower().Contains("unspecified error") ||
                                dbe.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = dbe.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                            clsLog.WriteLog("Excp(RemoveCatalogEntry_NOFILES(1)) Ex: " + dbe.ToString(), 0, 1);
                        }
                        finally
                        {
                            sqlConnection.Close();
                            // Dispose the connection
                            sqlConnection.Dispose();
                        }
                    }
                }
                else
                {
                    // mlCnt1 counts retries for "the database has been placed in a state by user",
                    // and mlCnt2 counts retries for "could not update; currently locked". Each is
                    // capped at MDB_RETRY_COUNT with a sleep of MDB_DELAY between tries, so one
                    // error kind cannot use up the other's retries. The outer loop reconnects; the
                    // inner loop repeats the delete.
                    int mlCnt1 = 0, mlCnt2 = 0;
                    while (true)
                    {
                        bool blnRetryConnect = false;
                        try
                        {
                            // Both loop levels reopen oleDB when it is not open. This matters
                            // because the finally below closes and disposes it after every
                            // attempt.
                            if (oleDB.State != ConnectionState.Open) { Initiate_TempDB_Connection(); }
                            while (true)
                            {
                                if (oleDB.State != ConnectionState.Open)
                                {
                                    Initiate_TempDB_Connection();
                                }

                                OleDbCommand oleDBcmd = new OleDbCommand();

                                // IsOneLocation picks the Catalog table, otherwise Catalog_Temp.
                                // Only rows still at ProcessStage '0' or '1' are deleted.
                                if (IsOneLocation)
                                {
                                    sQry = "Delete From [Catalog] Where SetNameID=" + lSetID + " And (ProcessStage='0' OR ProcessStage='1') And (StoreName=? OR Filename=?)";
                                }
                                else
                                {
                                    sQry = "Delete From [Catalog_Temp] Where SetNameID=" + lSetID + " And (ProcessStage='0' OR ProcessStage='1') And (StoreName=? OR Filename=?)";
                                }
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_NOFILES - Delete Query = " + sQry.ToString(), 0, 2);
                                }
                                try
                                {
                                    try
                                    {
                                        oleDBcmd.Connection = oleDB;
                                        oleDBcmd.CommandText = sQry;
                                        // OLE DB binds ? markers by position, not by name. The
                                        // value is therefore added twice in marker order, first
                                        // for StoreName and then for Filename.
                                        oleDBcmd.Parameters.AddWithValue("@StoreName", sFileName);
                                        oleDBcmd.Parameters.AddWithValue("@FileName", sFileName);
                                        lock (lockthis)
                                        {
                                            mlCnt = oleDBcmd.ExecuteNonQuery();
                                            oleDBcmd.Dispose();
                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_NOFILES : Qry Result = " + mlCnt.ToString(), 0, 2);
                                            }
                                        }
                                    }
                                    catch (Exception dbe)
                                    {
                                        // A database state error within its retry budget sleeps,
                                        // sets blnRetryConnect and leaves the inner loop, so the
                                        // outer loop reconnects. Past the budget it is logged, and
                                        // the tests below still run, ending in the general log
                                        // line.
                                        if (dbe.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (mlCnt1 < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                mlCnt1++;
                                                blnRetryConnect = true;
                                                break;
                                            }
                                            else
                                            {
                                                clsLog.WriteLog("Excp(RemoveCatalogEntry_NOFILES(DB)) - " + dbe.Message.ToString(), 0, 1);
                                            }
                                        }

                                        // A record lock within budget sleeps and retries the
                                        // delete in the inner loop; the finally closes oleDB
                                        // first, and the State check at the loop top reopens it.
                                        // If MDB_RETRY_COUNT were 3, a fourth lock error would
                                        // only be logged and the loop would end.
                                        if (dbe.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (mlCnt2 < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                mlCnt2++;
                                                continue;
                                            }
                                            else
                                            {
                                                clsLog.WriteLog("Excp(RemoveCatalogEntry_NOFILES(DB)) - " + dbe.Message.ToString(), 0, 1);
                                            }
                                        }
                                        else
                                        {
                                            if (dbe.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                dbe.Message.ToString().ToLower().Contains("unspecified error") ||
                                                dbe.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sPrep_DBError = dbe.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                                            }
                                            clsLog.WriteLog("Excp(RemoveCatalogEntry_NOFILES(3)) Ex: " + dbe.ToString(), 0, 1);
                                        }
                                    }
                                    // Reached after a success or after a logged error, and ends
                                    // the inner loop. Only the continue above repeats it.
                                    break;
                                }
                                finally
                                {
                                    // Runs after each attempt, including before the continue and
                                    // break above, so oleDB is closed and disposed between tries.
                                    oleDB.Close();
                                    // Dispose the connection
                                    oleDB.Dispose();
                                }
                            }
                            // Only the state-error retry sets blnRetryConnect and restarts the
                            // outer loop. Any other outcome ends both loops.
                            if (blnRetryConnect)
                            {
                                continue;
                            }
                            break;
                        }
                        catch (Exception dbe)
                        {
                            // Errors thrown outside the inner catch land here, such as those from
                            // the reconnect calls or from the inner finally. The state error
                            // retries against the same mlCnt1 budget as the inner handler. Any
                            // other error is logged and ends the loop, and a matching one of the
                            // three messages also goes to the session info.
                            if (dbe.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (mlCnt1 < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    mlCnt1++;
                                    continue;
                                }
                                else
                                {
                                    clsLog.WriteLog("Excp(RemoveCatalogEntry_NOFILES(DB)) - " + dbe.Message.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                if (dbe.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                    dbe.Message.ToString().ToLower().Contains("unspecified error") ||
                                    dbe.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sPrep_DBError = dbe.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                                }
                                clsLog.WriteLog("Excp(RemoveCatalogEntry_NOFILES(3)) Ex: " + dbe.ToString(), 0, 1);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors from the SQL Server setup, such as opening the new connection,
                // and anything the inner handlers let through.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                    ex.Message.ToString().ToLower().Contains("unspecified error") ||
                    ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sPrep_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sPrep_DBError);
                }
                clsLog.WriteLog("[Debug-Prep] RemoveCatalogEntry_NOFILES - Error = " + ex.ToString(), 0, 1);
            }
            // Logs the elapsed time formatted by FormattedTimeFromMilliSecond and closes the
            // DB-mode trace with a blank line.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                swPrepDB.Stop();
                String strPrepDBStopWatchTimeTaken = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                clsLog.WriteLog("RemoveCatalogEntry_NOFILES() => swPrepDB : " + strPrepDBStopWatchTimeTaken, 0, 1);
                clsLog.WriteLog("RemoveCatalogEntry_NOFILES() => End.", 0, 1);
                clsLog.WriteLog(" ", 0, 1);
            }
        }
    }
}
