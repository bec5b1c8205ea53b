/*
 * Uploads each queued file over one FTP connection and retries until the size returned by the
 * transfer matches the expected size or the retry budget runs out. ProcessTransferQueue drains the
 * concurrent queue one transfer at a time and hands each attempt to
 * Session_TransferFiletoServerNew. Size mismatches are marked in
 * Backup_FilesSentToTransactionDB_ObjDT. A failure on one file is logged and the loop moves on to
 * the next file, calling ResetProgress between files while more items remain queued.
 */
using Dart.Ftp;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Loops until TryDequeue finds the queue empty, and every transfer is sent with the same
        /// remotePath as its destination.
        /// </summary>
        private async Task ProcessTransferQueue(Ftp ftp, ConcurrentQueue<FtpTransfer> transferQueue, string remotePath)
        {
            FtpTransfer transfer;
            while (transferQueue.TryDequeue(out transfer))
            {
                try
                {
                    // Validate source file
                    if (!File.Exists(transfer.SourcePath))
                    {
                        // A missing source file gets no upload attempt, and none of its backup
                        // rows are marked.
                        Log.Warning("FtpUploadSkipped INTERFILEID:{INTERFILEID}, File:{FileName}, Message:Source file does not exist.",
                                      transfer.IntFileID, transfer.FileName);
                        if (transferQueue.Count > 0) ResetProgress(); // Clean up before skipping
                        continue;
                    }

                    // These values are copied into locals so the lambda captures them, and every
                    // attempt repeats the same call.
                    int intFileID = transfer.IntFileID;
                    string sSourcePath = transfer.SourcePath;
                    string sTfrSubFolder = ftpSetting_RBJsolution.TransferSubFolderOnServer;
                    string sDestFileName = remotePath;
                    string sorgFilePath = transfer.sorgFilePath;
                    long lngTraPrepSize = transfer.FileSize;
                    string sFilePathforDrateRel = sorgFilePath;

                    // call the delegate once per attempt to transfer the file
                    Func<Task<long>> func = () => Session_TransferFiletoServerNew(ftp, intFileID, sSourcePath, sTfrSubFolder, sDestFileName, 0, 0, sorgFilePath, lngTraPrepSize, 1);

                    bool uploadSuccess = false;
                    int retryCount = 0;
                    // ftpCountOfNumberOfRetries is a field, so each file resets this shared
                    // budget. A budget of zero or less means no attempt is made, and the file goes
                    // straight to the failure log.
                    ftpCountOfNumberOfRetries = ftpSetting_RBJsolution.Retry_Transfer_Count; // Assuming this sets max retries

                    // --- Retry Loop ---
                    while (!uploadSuccess && ftpCountOfNumberOfRetries > 0)
                    {
                        try
                        {
                            Log.Information("FtpUploadAttempt INTERFILEID:{INTERFILEID}, Filename:{Filename}, Attempt:{Attempt}, Size:{Size}",
                                            transfer.IntFileID, transfer.FileName, retryCount + 1, transfer.FileSize);

                            // The returned size is the only sign of success checked here. A
                            // negative expected size (for example -1) skips the comparison, so any
                            // returned size is accepted.
                            long lFile_Size = await func();

                            // in case the size does not match then reattempt the transfer again
                            if (lngTraPrepSize > -1 && lFile_Size != lngTraPrepSize)
                            {
                                // A size mismatch retries at once with no delay, but raising
                                // retryCount lengthens any later exception delay.
                                retryCount++;
                                Log.Information("FtpRety Failed INTERFILEID:{INTERFILEID}, Filename:{Filename}, Attempts:{Attempts}, REMOTE:{Remote}", intFileID, GetFileName(sDestFileName), (ftpCountOfNumberOfRetries - 1), sDestFileName);
                                // Every backup row whose FileName equals the original file path is
                                // tagged, and rows are tagged again on each mismatch.
                                foreach (DataRow row in Backup_FilesSentToTransactionDB_ObjDT.AsEnumerable().Where(myRow => myRow.Field<string>("FileName") == sFilePathforDrateRel))
                                {
                                    row["ext_del_desbackup"] = "FTPRETRY";
                                }
                                ftpCountOfNumberOfRetries--;
                                continue;
                            }

                            Log.Information("FtpUploadSuccess INTERFILEID:{INTERFILEID}, Filename:{Filename}, FinalSize:{FileSize} (vs {Size})",
                                            transfer.IntFileID, transfer.FileName, lFile_Size, transfer.FileSize);
                            uploadSuccess = true;
                        }
                        catch (Exception ex)
                        {
                            // Example with a budget of 3: a throw leaves 2 attempts and waits 5 s,
                            // a mismatch leaves 1 attempt, and a second throw leaves 0, which ends
                            // the loop.
                            retryCount++;
                            ftpCountOfNumberOfRetries--;
                            Log.Error(ex, "FtpUploadFailure INTERFILEID:{INTERFILEID}, Filename:{Filename}, Attempt:{Attempt}, RetriesLeft:{RetriesLeft}, Message:{Message}",
                                         transfer.IntFileID, transfer.FileName, retryCount, ftpCountOfNumberOfRetries, ex.Message);

                            if (ftpCountOfNumberOfRetries > 0)
                            {
                                // The delay grows linearly with the attempts so far (5000 ms times
                                // retryCount) and is skipped after the last attempt.
                                await Task.Delay(5000 * retryCount);
                            }
                        }
                    } // --- End Retry Loop ---

                    // --- Failure Path (After Retries Exhausted) ---
                    if (!uploadSuccess)
                    {
                        // The file is only logged here and is not requeued.
                        Log.Error("FtpUploadMaxRetriesReached INTERFILEID:{INTERFILEID}, Filename:{Filename}", transfer.IntFileID, transfer.FileName);
                    }
                    // --- End Failure Path ---
                }
                // --- Outer Catch (Unexpected Error) ---
                catch (Exception ex)
                {
                    // Errors outside the retry loop end this file only, and the outer loop goes on
                    // to the next transfer.
                    Log.Error(ex, "FtpUploadFatalError INTERFILEID:{INTERFILEID}, Filename:{Filename}", transfer.IntFileID, transfer.FileName);
                }
                // --- End Outer Catch ---
                finally
                {
                    // --- Inter-File Cleanup Decision ---
                    if (transferQueue.Count > 0) // Are there more files to process?
                    {
                        // The finally block also runs after the continue in the missing-file
                        // branch.
                        ResetProgress(); // ONLY reset if more files are waiting
                    }
                    // --- End Inter-File Cleanup Decision ---
                }
            } // --- End while loop ---
        }
    }
}
