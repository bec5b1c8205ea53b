/*
 * Runs the per-file preparation stage of a scan in parallel and provides the destination-path,
 * compression-level and AES-encryption helpers it relies on. MultiProcessor and
 * MultiProcessor_Xceed fan out over a snapshot of arrCompItems. On each iteration, ParallelProcess
 * or ParallelProcess_Xceed claims the next item through the shared IntFileProcess counter and
 * deduplicates it by original name under oMPListLock. It then either copies the file or compresses
 * it, updating the item's flags and the shared progress counters. ParallelCompressAndEncrypt looks
 * a file up in lstcFile_List, compresses it with BCCompress, and passes the result to Encrypt. The
 * two getDestination methods both recompute DestCount, which the drive check in the parallel
 * workers reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xceed.FileSystem;
using Xceed.Zip;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        #region MultiProcessor
        /// <summary>
        /// Guards both slstMPProcessingFiles and slstMPProcessedFiles, so the check-then-add on
        /// each list is atomic across the parallel workers.
        /// </summary>
        private readonly object oMPListLock = new object();

        /// <summary>
        /// Handles one preparation slot on a Parallel.ForEach thread. It takes its work item from
        /// the shared counter, not from the loop element, aborts the whole run if the single local
        /// destination drive is gone, and otherwise prepares the item unless the run is paused or
        /// the item was already claimed. sMPStatus ends as Completed or Error, except on the early
        /// duplicate return, which leaves it at Running.
        /// </summary>
        private void ParallelProcess()
        {
            try
            {
                // Interlocked.Increment hands every concurrent caller a distinct value, so two
                // threads never read the same arrCompItems slot; the returned value is the index
                // used below.
                int iFileIndex = Interlocked.Increment(ref IntFileProcess);

                sMPStatus = "Running";

                if (strNpLog == "Prep" | strNpLog == "PrepP" | strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - ParallelProcess: sBackupProgressStatus --> " + sBackupProgressStatus.ToString(), 0, 2);
                }

                // The drive check applies only when DestCount says there is at most one
                // destination and no server transfer. DestCount is the value left by the last
                // getDestinationPath or getDestinationPathOnlyCompression call. With several
                // destinations, files are staged in the temp cache instead.
                if (DestCount <= 1 && !this.bIsServerTrans)
                {
                    if (this.bIsLocalTrans)
                    {
                        // GetPathRoot reduces the destination to its root; for example, a
                        // LocalPath of D:\Backups\Daily becomes D:\, and only the existence of
                        // that root is tested.
                        string lPath = System.IO.Path.GetPathRoot(AppendBS(this.LocalPath));
                        if (!Directory.Exists(lPath))
                        {
                            this.bIsDriveMissing = true;
                            // Setting Cancel here is seen by the status test just below, so this
                            // same call skips the item and sets bTransTmr. Later calls also stop
                            // at that test.
                            sBackupProgressStatus = "Cancel";
                            clsLog.WriteLog("WARN: Destination drive [" + lPath + "] for " + this.LocalPath.ToString() + " not found or inaccessible ", 0, 1);
                        }
                    }
                    else if (this.bIsCloudTrans)
                    {
                        string lPath = System.IO.Path.GetPathRoot(AppendBS(this.CloudPath));
                        if (!Directory.Exists(lPath))
                        {
                            this.bIsDriveMissing = true;
                            sBackupProgressStatus = "Cancel";
                            clsLog.WriteLog("WARN: Destination drive [" + lPath + "] for " + this.CloudPath.ToString() + " not found or inaccessible ", 0, 1);
                        }
                    }
                    else if (this.bIsC2DTrans)
                    {
                        string lPath = System.IO.Path.GetPathRoot(AppendBS(this.TempPathLocation_C2D));
                        if (!Directory.Exists(lPath))
                        {
                            this.bIsDriveMissing = true;
                            sBackupProgressStatus = "Cancel";
                            clsLog.WriteLog("WARN: Destination drive [" + lPath + "] for " + this.TempPathLocation_C2D.ToString() + " not found or inaccessible ", 0, 1);
                        }
                    }
                    
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("ParallelProcess() --> sBackupProgressStatus : " + this.sBackupProgressStatus, 0, 2);
                    clsLog.WriteLog("ParallelProcess() --> bIsPausePrepration : " + this.bIsPausePrepration.ToString(), 0, 2);
                }

                // A cancelled run prepares nothing. A paused run, from either the status string or
                // bIsPausePrepration, also skips the item, but this slot's index has already been
                // consumed by the increment above.
                if (this.sBackupProgressStatus != "Cancel")
                {
                    if (!(this.sBackupProgressStatus == "Pause" || this.bIsPausePrepration))
                    {
                        ScanLibrary.cFile currItem = new ScanLibrary.cFile();
                        // The cFile built on the line before is replaced at once by the shared
                        // item at the claimed index, so changes below alter the item in
                        // arrCompItems itself.
                        currItem = (ScanLibrary.cFile)(arrCompItems[iFileIndex]);
                        System.Threading.Thread.Sleep(10);

                        // The first thread to register an original name does the work. A second
                        // item with the same OriginalName returns here without touching flags,
                        // counters or the processed list.
                        lock (oMPListLock)
                        {
                            if (!slstMPProcessingFiles.Exists(element => element == currItem.OriginalName.ToString()))
                            {

                                slstMPProcessingFiles.Add(currItem.OriginalName.ToString());
                            }
                            else
                            {
                                // already processed
                                return;
                            }
                        }
                        // An item whose compression finished from a VSS snapshot has its snapshot
                        // copy removed. A failed delete is only logged, so one locked file does
                        // not stop preparation of the rest.
                        if (currItem.CompressionCompleted && currItem.VssBackupRequired && currItem.VssBackupFinished)
                        {
                            try
                            {
                                clsLog.WriteLog("[DELETING VSS FILE] " + currItem.VssOriginalFilename, 0, 0);
                                if (File.Exists(currItem.VssOriginalFilename))
                                {
                                    File.Delete(currItem.VssOriginalFilename);
                                }
                            }
                            catch (Exception ex)
                            {
                                clsLog.WriteLog("[DEBUG] Error in vss file deletion, excp: " + ex.Message, 0, 1);
                            }
                        }

                        // An item is prepared only once. It is skipped if it is already marked
                        // InProgress or CompressComplete, or if it needs a VSS snapshot that has
                        // not finished yet.
                        if ((currItem.InProgress == false) && !currItem.CompressComplete)
                        {
                            if (!currItem.VssBackupRequired || currItem.VssBackupFinished)
                            {
                                currItem.InProgress = true;
                                currItem.CompressionCompleted = false;
                                // sSubFolderforCompress is a single instance field shared by all
                                // workers, so it holds the subfolder of whichever item set it
                                // last.
                                sSubFolderforCompress = currItem.SubFolder.ToString();
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - currItem.EncryptMethod = " + currItem.EncryptMethod.ToString(), 0, 2);
                                }

                                clsLog.WriteLog("PREPARE    : " + currItem.OriginalName.ToString(), 2, 1);
                                // Only EncryptMethod 1 leads to real work in this variant, a plain
                                // copy through Copy_No_Enc_Comp_Files. Other methods are marked
                                // InProgress and counted but not compressed here.
                                if (currItem.EncryptMethod == 1)
                                {
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                    {
                                        clsLog.WriteLog("[Debug-Prep] - Invoke Copy_No_Enc_Comp_Files()", 0, 2);
                                    }
                                    Copy_No_Enc_Comp_Files(currItem);
                                }
                                currThreadCount++;
                                // Progress is reported only when a preparation set object exists;
                                // the file counters move only for items that actually entered
                                // preparation.
                                if (mcPrepSet != null)
                                    mcPrepSet.IncrementFilesLoaded();
                            }
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - ParallelProcess: IntFileProcess --> " + IntFileProcess.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - ParallelProcess: currItem.OriginalSize --> " + currItem.OriginalSize.ToString(), 0, 2);
                        }

                        // The name is recorded as processed whether or not this call prepared it.
                        // For example, an item already InProgress still lands in
                        // slstMPProcessedFiles, and the existence check keeps the list free of
                        // duplicates.
                        lock (oMPListLock)
                        {
                            if (!slstMPProcessedFiles.Exists(element => element == currItem.OriginalName.ToString()))
                            {
                                slstMPProcessedFiles.Add(currItem.OriginalName.ToString());
                            }
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - ParallelProcess: currItem.OriginalName --> " + currItem.OriginalName.ToString() + " (" + currItem.OriginalSize.ToString() + ")", 0, 2);
                        }
                    }
                }
                else
                {
                    // On cancel, this flag is raised instead of preparing the item.
                    bTransTmr = true;
                }

                sMPStatus = "Completed";
            }
            catch (Exception ex)
            {
               // Any exception, such as an invalid cast of the arrCompItems entry or a failed
               // lookup, is logged and turns the status to Error for this call only. The loop in
               // MultiProcessor keeps running.
               sMPStatus = "Error";
                clsLog.WriteLog("Excp(ParallelProcess) => Ex : " + ex.Message.ToString(), 0, 2);
            }
        }

        /// <summary>
        /// Follows the same claim, drive-check, dedupe and VSS steps as ParallelProcess, but
        /// compresses every eligible item through CompressFiles_New whatever its EncryptMethod. It
        /// does not sleep before taking the lock and does not write to slstMPProcessedFiles.
        /// </summary>
        private void ParallelProcess_Xceed()
        {
            try
            {
                int iFileIndex = Interlocked.Increment(ref IntFileProcess);

                sMPStatus = "Running";

                if (strNpLog == "Prep" | strNpLog == "PrepP" | strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - ParallelProcess_Xceed: sBackupProgressStatus --> " + sBackupProgressStatus.ToString(), 0, 2);
                }

                if (DestCount <= 1 && !this.bIsServerTrans)
                {
                    if (this.bIsLocalTrans)
                    {
                        string lPath = System.IO.Path.GetPathRoot(AppendBS(this.LocalPath));
                        if (!Directory.Exists(lPath))
                        {
                            this.bIsDriveMissing = true;
                            sBackupProgressStatus = "Cancel";
                            clsLog.WriteLog("WARN: Destination drive [" + lPath + "] for " + this.LocalPath.ToString() + " not found or inaccessible ", 0, 1);
                        }
                    }
                    else if (this.bIsCloudTrans)
                    {
                        string lPath = System.IO.Path.GetPathRoot(AppendBS(this.CloudPath));
                        if (!Directory.Exists(lPath))
                        {
                            this.bIsDriveMissing = true;
                            sBackupProgressStatus = "Cancel";
                            clsLog.WriteLog("WARN: Destination drive [" + lPath + "] for " + this.CloudPath.ToString() + " not found or inaccessible ", 0, 1);
                        }
                    }
					else if (this.bIsC2DTrans)
                    {
                        string lPath = System.IO.Path.GetPathRoot(AppendBS(this.TempPathLocation_C2D));
                        if (!Directory.Exists(lPath))
                        {
                            this.bIsDriveMissing = true;
                            sBackupProgressStatus = "Cancel";
                            clsLog.WriteLog("WARN: Destination drive [" + lPath + "] for " + this.TempPathLocation_C2D.ToString() + " not found or inaccessible ", 0, 1);
                        }
                    }
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("ParallelProcess_Xceed() --> sBackupProgressStatus : " + this.sBackupProgressStatus, 0, 2);
                    clsLog.WriteLog("ParallelProcess_Xceed() --> bIsPausePrepration : " + this.bIsPausePrepration.ToString(), 0, 2);
                }

                if (this.sBackupProgressStatus != "Cancel")
                {
                    if (!(this.sBackupProgressStatus == "Pause" || this.bIsPausePrepration))
                    {
                        ScanLibrary.cFile currItem = new ScanLibrary.cFile();
                        currItem = (ScanLibrary.cFile)(arrCompItems[iFileIndex]);

                        lock (oMPListLock)
                        {
                            if (!slstMPProcessingFiles.Exists(element => element == currItem.OriginalName.ToString()))
                            {

                                slstMPProcessingFiles.Add(currItem.OriginalName.ToString());
                            }
                            else
                            {
                                // already processed
                                return;
                            }
                        }

                        if (currItem.CompressionCompleted && currItem.VssBackupRequired && currItem.VssBackupFinished)
                        {
                            try
                            {
                                clsLog.WriteLog("[DELETING VSS FILE] " + currItem.VssOriginalFilename, 0, 0);
                                if (File.Exists(currItem.VssOriginalFilename))
                                {
                                    File.Delete(currItem.VssOriginalFilename);
                                }
                            }
                            catch (Exception ex)
                            {
                                clsLog.WriteLog("[DEBUG] Error in vss file deletion, excp: " + ex.Message, 0, 1);
                            }
                        }

                        if ((currItem.InProgress == false) && !currItem.CompressComplete)
                        {
                            if (!currItem.VssBackupRequired || currItem.VssBackupFinished)
                            {
                                currItem.InProgress = true;
                                currItem.CompressionCompleted = false;
                                sSubFolderforCompress = currItem.SubFolder.ToString();
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] - currItem.EncryptMethod = " + currItem.EncryptMethod.ToString(), 0, 2);
                                }

                                clsLog.WriteLog("PREPARE    : " + currItem.OriginalName.ToString(), 2, 1);

                                // The compression error is caught at item level, so the thread
                                // count and loaded-file progress still advance for an item whose
                                // compression threw. InProgress stays true, which keeps it from
                                // being retried in this run.
                                try
                                {
                                    CompressFiles_New(currItem);
                                }
                                catch (Exception ex)
                                {
                                    clsLog.WriteLog("[Debug-Prep] - ParallelProcess_Xceed - Error CompressFiles_New : " + ex.Message.ToString(), 0, 1);
                                }
                                currThreadCount++;
                                if (mcPrepSet != null)
                                    mcPrepSet.IncrementFilesLoaded();
                            }
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - ParallelProcess_Xceed: IntFileProcess --> " + IntFileProcess.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - ParallelProcess_Xceed: currItem.OriginalSize --> " + currItem.OriginalSize.ToString(), 0, 2);
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - ParallelProcess_Xceed: currItem.OriginalName --> " + currItem.OriginalName.ToString() + " (" + currItem.OriginalSize.ToString() + ")", 0, 2);
                        }
                    }
                }
                else
                {
                    bTransTmr = true;
                }

                sMPStatus = "Completed";
            }
            catch (Exception ex)
            {
                sMPStatus = "Error";
                clsLog.WriteLog("Excp(ParallelProcess_Xceed) => Ex : " + ex.Message.ToString(), 0, 2);
            }
        }

        /// <summary>
        /// Runs ParallelProcess once per element of a snapshot of arrCompItems, letting the runtime
        /// choose the degree of parallelism. The loop variable is ignored, because each call picks
        /// its own item from IntFileProcess.
        /// </summary>
        private void MultiProcessor()
        {
            try
            {
                // ToArray fixes the iteration count at the current item count. WaitWhilePaused
                // runs before each call so that a paused run holds threads here rather than inside
                // the item work.
                Parallel.ForEach(arrCompItems.ToArray(), sFile =>
                {
                    WaitWhilePaused();
                    ParallelProcess();

                });
            }
            catch (Exception ex)
            {
                // Exceptions that escape iterations reach this catch wrapped in an
                // AggregateException, so the logged message is the aggregate's summary, not each
                // inner error.
                clsLog.WriteLog("Excp(MultiProcessor) => Ex : " + ex.Message.ToString(), 0, 2);
            }
        }

        /// <summary>
        /// Same fan-out as MultiProcessor, but each iteration runs the compression-based
        /// ParallelProcess_Xceed.
        /// </summary>
        private void MultiProcessor_Xceed()
        {
            try
            {
                Parallel.ForEach(arrCompItems.ToArray(), sFile =>
                {
                    WaitWhilePaused();
                    ParallelProcess_Xceed();

                });
            }
            catch (Exception ex)
            {
                clsLog.WriteLog("Excp(MultiProcessor_Xceed) => Ex : " + ex.Message.ToString(), 0, 2);
            }
        }

        /// <summary>
        /// Computes where a compress-only output goes and, as a side effect, resets and recomputes
        /// DestCount. Its path logic matches getDestinationPath, so for the same subfolder both
        /// return the same folder.
        /// </summary>
        private string getDestinationPathOnlyCompression(string SubFolder)
        {
            DestCount = 0;
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("getDestinationPathOnlyCompression - Begin", 2, 2);
            }
            string dPath = "";
            try
            {
                // Server and any cloud-service transfer each weigh 2, so either alone already
                // forces the shared cache. Local, C2D and cloud-folder destinations weigh 1 each,
                // and when several are set, the last one assigned wins dPath.
                if (this.bIsServerTrans)
                {
                    DestCount += 2;
                }
                if (IsS3Transfer || IsGoogleDriveTransfer || IsOneDriveTransfer || IsDropboxTransfer)
                {
                    DestCount += 2;
                }
                if (this.bIsLocalTrans)
                {
                    DestCount++;
                    dPath = LocalPath;
                }
                if (this.bIsC2DTrans)
                {
                    DestCount++;
                    dPath = TempPathLocation_C2D;
                }
                if (this.bIsCloudTrans)
                {
                    DestCount++;
                    dPath = CloudPath;
                }
                // A result above 1 means the output must be fanned out, so it is staged under
                // TempPath\Cache. For example, local plus C2D gives 2, giving TempPath\Cache\Sub.
                // Local alone gives 1, giving LocalPath\Sub.
                if (DestCount > 1)
                {
                    dPath = AppendBS(TempPath) + "Cache";
                    if (!string.IsNullOrEmpty(SubFolder))
                    {
                        dPath = AppendBS(dPath) + SubFolder;
                    }
                }
                else if (!string.IsNullOrEmpty(SubFolder))
                {
                    dPath = AppendBS(dPath) + SubFolder;
                }
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("getDestinationPathOnlyCompression - DestCount = " + DestCount.ToString(), 2, 2);
                    clsLog.WriteLog("getDestinationPathOnlyCompression - Destination Location = " + dPath.ToString(), 2, 2);
                }
                return dPath;
            }
            catch (Exception exc)
            {
                clsLog.WriteLog("Error in getDestinationPathOnlyCompression(), excp = " + exc.Message, 0, 2);
                return dPath;
            }
        }

        /// <summary>
        /// Compresses and optionally encrypts one file named by its EncryptedName in lstcFile_List.
        /// It reads the file's settings and picks a compression target, temp or final, depending on
        /// EncryptMethod. After BCCompress succeeds, Encrypt moves the result into the destination
        /// or cache folder, and the stored compressed size and success flag are updated.
        /// </summary>
        private void ParallelCompressAndEncrypt(string sFileName)
        {
            string strOriginalFileName = "";
            string destinationFileName = "";
            bool OnlyEncryption = false;
            int enMethod;
            string strCompressedName = "";
            bool bSplit;
            int PatchType_Dynamic;
            long lngFileCount;
            string sDPath = "";
            string sEncryptedName;
            string sSubFolder = "";
            long OriginalSize = 0;
            string strCache = "";
            try
            {
                clsLog.WriteLog("ParallelCompressAndEncrypt() Filename: " + sFileName, 3, 2);
                // FindIndex returns -1 when no entry has this EncryptedName. The indexer on the
                // next line then throws ArgumentOutOfRangeException, which the outer catch logs
                // and the method returns with nothing done.
                int fileNameIndex = lstcFile_List.FindIndex(item => item.EncryptedName == sFileName);
                clsLog.WriteLog("ParallelCompressAndEncrypt() index: " + fileNameIndex, 3, 2);
                strOriginalFileName = lstcFile_List[fileNameIndex].OriginalName;
                clsLog.WriteLog("ParallelCompressAndEncrypt() sourcefilename: " + strOriginalFileName, 3, 2);
                OnlyEncryption = lstcFile_List[fileNameIndex].IsOnlyEncryption;
                clsLog.WriteLog("ParallelCompressAndEncrypt() IsOnlyEncryption: " + OnlyEncryption.ToString(), 3, 2);
                enMethod = lstcFile_List[fileNameIndex].EncryptMethod;
                clsLog.WriteLog("ParallelCompressAndEncrypt() EncryptMethod: " + enMethod, 3, 2);
                PatchType_Dynamic = lstcFile_List[fileNameIndex].PatchType;
                clsLog.WriteLog("ParallelCompressAndEncrypt() PatchType: " + PatchType_Dynamic, 3, 2);
                strCompressedName = lstcFile_List[fileNameIndex].CompressedName;
                clsLog.WriteLog("ParallelCompressAndEncrypt() CompressedName: " + strCompressedName, 3, 2);
                bSplit = lstcFile_List[fileNameIndex].Split;
                clsLog.WriteLog("ParallelCompressAndEncrypt() bSplit: " + bSplit.ToString(), 3, 2);
                lngFileCount = lstcFile_List[fileNameIndex].FileCount;
                clsLog.WriteLog("ParallelCompressAndEncrypt() lngFileCount: " + lngFileCount, 3, 2);
                sSubFolder = lstcFile_List[fileNameIndex].SubFolder;
                clsLog.WriteLog("ParallelCompressAndEncrypt() sSubFolder: " + sSubFolder, 3, 2);
                // This writes the shared sSubFolderforCompress field, the same one the parallel
                // workers overwrite.
                sSubFolderforCompress = sSubFolder.ToString();
                OriginalSize = lstcFile_List[fileNameIndex].OriginalSize;
                clsLog.WriteLog("ParallelCompressAndEncrypt() OriginalSize: " + OriginalSize, 3, 2);

                // Slashes are stripped rather than converted, so a SubFolder of a/b becomes the
                // single folder name ab under each enabled destination.
                if (IsC2DTrans)
                {
                    C2dDestinationFolder = AppendBS(TempPathLocation_C2D) + sSubFolder.Replace("/", "");
                    clsLog.WriteLog("ParallelCompressAndEncrypt() C2dDestinationFolder: " + C2dDestinationFolder, 3, 2);
                }
                if (bIsLocalTrans)
                {
                    LocalDestinationFolder = AppendBS(LocalPath) + sSubFolder.Replace("/", "");
                    clsLog.WriteLog("ParallelCompressAndEncrypt() LocalDestinationFolder: " + LocalDestinationFolder, 3, 2);
                }
                if (bIsCloudTrans)
                {
                    CloudDestinationFolder = AppendBS(CloudPath) + sSubFolder.Replace("/", "");
                    clsLog.WriteLog("ParallelCompressAndEncrypt() CloudDestinationFolder: " + CloudDestinationFolder, 3, 2);
                }
                // Method 10 means compression without encryption, so BCCompress writes straight
                // into the final or cache folder, which is created first if it is missing. Other
                // methods compress into TempPath and leave the final placement to Encrypt.
                if (enMethod == 10)
                {
                    string destPath = getDestinationPathOnlyCompression(sSubFolder.Replace("/", ""));
                    if (!System.IO.Directory.Exists(destPath))
                    {
                        System.IO.Directory.CreateDirectory(destPath);
                    }
                    if (!bSplit)
                    {
                        destinationFileName = AppendBS(destPath) + strCompressedName;
                    }
                }
                else
                {
                    // For split output, destinationFileName stays empty. sDPath is always empty,
                    // and both are passed on to BCCompress as they are.
                    if (!bSplit)
                    {
                        destinationFileName = AppendBS(TempPath) + strCompressedName;
                    }
                }
                clsLog.WriteLog("ParallelCompressAndEncrypt() DestCount: " + DestCount, 3, 2);
                clsLog.WriteLog("ParallelCompressAndEncrypt() compfilename: " + destinationFileName, 3, 2);
                if (BCCompress(lstcFile_List, strOriginalFileName, destinationFileName, OnlyEncryption, enMethod, PatchType_Dynamic, strCompressedName, bSplit, lngFileCount, sDPath))
                {
                    // Calling getDestinationPath recomputes DestCount again. For method 10 it
                    // yields the same folder as above, so sEncryptedName equals
                    // destinationFileName.
                    strCache = getDestinationPath(sSubFolder.Replace("/", ""));
                    if (!System.IO.Directory.Exists(strCache))
                    {
                        System.IO.Directory.CreateDirectory(strCache);
                    }
                    clsLog.WriteLog("ParallelCompressAndEncrypt() strCache: " + strCache, 3, 2);
                    sEncryptedName = AppendBS(strCache) + strCompressedName;
                    clsLog.WriteLog("ParallelCompressAndEncrypt() sEncryptedEname: " + sEncryptedName, 3, 2);
                    // Encrypt returns false when an output was produced. For method 10 it always
                    // returns false without touching files, so the compressed file already at
                    // sEncryptedName is measured and marked done. Methods other than 9 and 10
                    // return true, and no size or status is recorded.
                    if (!Encrypt(destinationFileName, sEncryptedName, "", enMethod))
                    {
                        if (File.Exists(sEncryptedName))
                        {
                            FileInfo fInfo = new FileInfo(sEncryptedName);

                            lstcFile_List[fileNameIndex].CompressesdBytes = fInfo.Length;
                            lstcFile_List[fileNameIndex].CompAndEncStatus = true;
                        }
                        try
                        {
                            // The case-insensitive comparison stops the method-10 path from
                            // deleting its own final file. For method 9, the plain compressed temp
                            // copy is removed once the AES archive exists, and any delete error is
                            // ignored.
                            if (File.Exists(destinationFileName) && !string.Equals(destinationFileName, sEncryptedName, StringComparison.OrdinalIgnoreCase))
                            {
                                File.Delete(destinationFileName);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    clsLog.WriteLog("Compress Failed: " + strOriginalFileName, 0, 1);
                }
            }
            catch (Exception exc)
            {
                clsLog.WriteLog("Excp(ParallelCompressAndEncrypt()) Ex: " + exc.Message, 0, 2);
            }
        }

        /// <summary>
        /// Returns the folder that receives the finished, possibly encrypted, file, and recomputes
        /// DestCount as a side effect. It uses the same weighting and cache rule as
        /// getDestinationPathOnlyCompression but without the debug logging.
        /// </summary>
        private string getDestinationPath(string SubFolder)
        {
            string dPath = "";
            DestCount = 0;
            try
            {
                if (this.bIsServerTrans)
                {
                    DestCount += 2;
                }
                if (IsS3Transfer || IsGoogleDriveTransfer || IsOneDriveTransfer || IsDropboxTransfer)
                {
                    DestCount += 2;
                }
                if (this.bIsLocalTrans)
                {
                    DestCount++;
                    dPath = LocalPath;
                }
                if (this.bIsC2DTrans)
                {
                    DestCount++;
                    dPath = TempPathLocation_C2D;
                }
                if (this.bIsCloudTrans)
                {
                    DestCount++;
                    dPath = CloudPath;
                }
                
                // For example, with bIsServerTrans alone, DestCount is 2, so the result is
                // TempPath\Cache or TempPath\Cache\SubFolder. A lone cloud-folder destination
                // gives CloudPath\SubFolder.
                if (DestCount > 1)
                {
                    dPath = AppendBS(TempPath) + "Cache";
                    if (!string.IsNullOrEmpty(SubFolder))
                    {
                        dPath = AppendBS(dPath) + SubFolder;
                    }
                }
                else if (!string.IsNullOrEmpty(SubFolder))
                {
                    dPath = AppendBS(dPath) + SubFolder;
                }

                return dPath;
            }
            catch (Exception exc)
            {
                clsLog.WriteLog("Error in getDestinationPath(), excp = " + exc.Message, 0, 2);
                return dPath;
            }
        }

        /// <summary>
        /// Maps the numeric CompressionLevel setting to the Xceed enum: 2 gives Highest, 1 gives
        /// Normal, 0 gives Lowest, and any other value, such as 5 or -1, falls back to Normal.
        /// </summary>
        private Xceed.Compression.CompressionLevel GetCompressionLevel()
        {
            Xceed.Compression.CompressionLevel enumCompLevel = Xceed.Compression.CompressionLevel.Highest;
            try
            {
                if (CompressionLevel == 2)
                {
                    enumCompLevel = Xceed.Compression.CompressionLevel.Highest;
                }
                else if (CompressionLevel == 1)
                {
                    enumCompLevel = Xceed.Compression.CompressionLevel.Normal;
                }
                else if (CompressionLevel == 0)
                {
                    enumCompLevel = Xceed.Compression.CompressionLevel.Lowest;
                }
                else
                    enumCompLevel = Xceed.Compression.CompressionLevel.Normal;
            }
            catch
            {

            }
            return enumCompLevel;
        }

        /// <summary>
        /// Dispatches on the encryption method and returns false when the destination file was
        /// produced, true when it was not. Method 9 builds an AES zip, method 10 reports success
        /// without doing anything because compression already wrote the final file, and every other
        /// method returns true. Exceptions are swallowed, leaving the value set before the throw.
        /// </summary>
        public bool Encrypt(string sourcefilename, string destfilename, string orginalFileName, long lngEncryptionMethod)
        {
            bool bRes = true;
            try
            {
                switch (lngEncryptionMethod)
                {
                    case 9:
                        bRes = Encrypt_Xceed_Aes(sourcefilename, destfilename, orginalFileName);
                        break;
                    case 10:
                        bRes = false;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {

            }

            return bRes;
        }

        /// <summary>
        /// Wraps the source file in a new WinZip-AES 256-bit zip at destfilename using UnsecureKey
        /// as the password. Following Encrypt's convention, it returns false when the archive file
        /// exists afterwards and true on failure or on any exception.
        /// </summary>
        public bool Encrypt_Xceed_Aes(string sourcefilename, string destfilename, string orginalFileName)
        {
            try
            {
                if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
                {
                    clsLog.WriteLog("Encrypt_Xceed_Aes : sourcefilename = " + sourcefilename, 2, 2);
                    clsLog.WriteLog("Encrypt_Xceed_Aes : destfilename = " + destfilename, 2, 2);
                    clsLog.WriteLog("Encrypt_Xceed_Aes : orginalFileName = " + orginalFileName, 2, 2);
                }
                AbstractFile destDiskFile = new DiskFile(destfilename);
                // An existing file at the target is deleted first, so the archive is built from an
                // empty file rather than from whatever was there before.
                if (destDiskFile.Exists)
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
                    {
                        clsLog.WriteLog("Encrypt_Xceed_Aes : File {" + destfilename + "} Found before Encrypt", 2, 2);
                    }
                    destDiskFile.Delete();
                }
                ZipArchive mZipArchive = new ZipArchive(destDiskFile);
                // These defaults apply to every entry added to this archive afterwards, so they
                // must be set before the copy below.
                mZipArchive.DefaultEncryptionMethod = EncryptionMethod.WinZipAes;
                mZipArchive.DefaultEncryptionStrength = 256;
                mZipArchive.DefaultEncryptionPassword = UnsecureKey;
                if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
                {
                    clsLog.WriteLog("Encrypt_Xceed_Aes : DefaultEncryptionMethod = " + encMethod_Aes.ToString(), 2, 2);
                    // The password itself is never written to the log, only a mask.
                    clsLog.WriteLog("Encrypt_Xceed_Aes : DefaultEncryptionPassword = ********", 2, 2);
                }
                // AutoBatchUpdate defers the archive write until the using block is disposed, so
                // the zip is committed in one pass after the copy, with the overwrite flag
                // replacing any same-named entry.
                using (new AutoBatchUpdate(mZipArchive))
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
                    {
                        clsLog.WriteLog("Encrypt_Xceed_Aes : Added Source File {" + sourcefilename + "}", 2, 2);
                    }
                    new DiskFile(sourcefilename).CopyTo(mZipArchive, true);
                }

                // Success is judged only by the archive file existing on disk; its contents are
                // not checked.
                if (destDiskFile.Exists)
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
                    {
                        clsLog.WriteLog("Encrypt_Xceed_Aes : Encrption completed for File {" + destfilename + "}", 2, 2);
                    }
                    return false;
                }
                else
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepC" || strNpLog == "True")
                    {
                        clsLog.WriteLog("Encrypt_Xceed_Aes : Encrption failed for File {" + destfilename + "}", 2, 2);
                    }
                    return true;
                }
            }
            catch (Exception exc)
            {
                // When the Multiprocessor setting is on, the exception is not logged, and the
                // caller sees only the true result.
                if (!Multiprocessor)
                {
                    clsLog.WriteLog("Error in Encrypt_Xceed_Aes(), excp = " + exc.Message, 0, 2);
                }
                return true;
            }
        }

        #endregion
    }
}
