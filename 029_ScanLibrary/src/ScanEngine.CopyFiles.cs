/*
 * Copies one file that needs neither encryption nor compression to the enabled file-system
 * destinations, stages a cache copy for the S3, Google Drive and Dropbox uploads, and then records
 * the prepared file in the SQL Server or Access catalog. Copy_No_Enc_Comp_Files reads many
 * ScanEngine fields it does not set, such as the destination flags and paths, lngSetID,
 * sSubFolderforCompress and the database connections. It also changes shared state: the byte
 * totals, the prepared and not-prepared counters on mcPrepSet, and the timer and status flags.
 * Control runs from the copies and uploads to the catalog update or primary-catalog move, then to
 * the counters and the completion check. Any exception that leaves these steps lands in one
 * handler at the end, which sorts it by its message text.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.ServiceProcess;
using System.Security;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

using Microsoft.VisualBasic;
using System.Data.SqlClient;

using Xceed.FileSystem;
using Xceed.Compression;

using DBModule;
using VssLibrary;
using velreVelPlugins;
using static velreVelPlugins.velreVelPlugin;



namespace ScanLibrary
{
	public partial class ScanEngine
	{
        #region COMMON Functions
        #region GENERAL Functions
        /// <summary>
        /// Copies one file that needs neither encryption nor compression to every enabled
        /// destination, then records it in the catalog database. Copies and uploads come first and
        /// the catalog work second, so a file is marked prepared only after its copies exist. Any
        /// exception that escapes ends in the handler at the bottom, which decides between "locked
        /// file", "retry later" and "not prepared".
        /// </summary>
        private void Copy_No_Enc_Comp_Files(cFile CompItem)
        {
            string sOneDriveDownloadFile = "";
            // A download-file name counts only when both the ID and the name are set. When it is
            // non-empty, the catalog updates below write it into FileName and the log lines add
            // sOneDriveDownloadFileIDText.
            if (!string.IsNullOrEmpty(CompItem.OneDriveDownloadFileID) && !string.IsNullOrEmpty(CompItem.OneDriveDownloadFile))
            {
                sOneDriveDownloadFile = CompItem.OneDriveDownloadFile;
            }

            // The same three strNpLog values, Prep, PrepP and True, switch on every [Debug-Prep]
            // and debug status line in this method. The DB, DB-PrepComp and DB-Prep values switch
            // on only the catalog timing lines, so one setting never produces both kinds of
            // logging.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            {
                clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: Begin", 0, 2);
            }

            // Both IDs start as empty strings because every catalog statement below calls Replace
            // on them before writing them into the row, and Replace on a null string would throw.
            // googleDriveFileId is replaced only by the Google Drive upload result further down.
            string googleDriveFileId = "";
            string oneDriveFileId = "";
            // isDrateRel is set to false again just before the primary-catalog insert, and it
            // becomes true only if one of the two insert attempts succeeds. sFileName is the path
            // that is later passed to ResetArchieveBit.
            bool isDrateRel = false;
            string sFileName = string.Empty;

            // Later code calls counter methods on mcPrepSet without checking it, so it must exist
            // before anything else runs.
            if (mcPrepSet == null)
            {
                mcPrepSet = new cPrepSet();
            }

            // One try covers all the copying, uploading, catalog work and counting. If any copy or
            // upload throws, the counters, the completion check and the PrepSubFolder assignment
            // are skipped, and control goes straight to the handler at the bottom of the method.
            try
            {
                // lngFileSizeComp is filled only after the destination and catalog work, either
                // from the current size of the source or, when that cannot be read, from the
                // item's stored sizes, and it is added to all three byte totals. fileSize is used
                // only in log lines, while dblFileSize goes into the catalog as PrepSize.
                long lngFileSizeComp;
                long fileSize;
                double dblFileSize;
                string _filenameonly;
                velreVelPlugin objTransferPlugin;

                bool bolAwsResult;
                velreVelPlugin objGoogleTransferPlugin;

                bool isDropboxResult;
                string sSql;
                string sFname;
                string sExt;
                long lngLpath;
                string sOnlyOrgFile;
                string __arrBasePatchName;
                bool bplugin = false;
                long lngBBCatID;
                string _arrBasePatchName;
                int arrPatchCount;
                int arrPatchStatus;
                EnumerableRowCollection<DataRow> query;
                DataTable patchDT;
                // thisLock and lockTaken are shared by every Monitor.Enter in this method.
                // lockTaken is set to false before each Enter, so the finally blocks call
                // Monitor.Exit only for a lock that the current attempt actually took, even when
                // Enter itself fails.
                object thisLock;
                bool lockTaken;

                // If none of these destinations is enabled, the else branch at the bottom only
                // stages the file into TempPath\Cache and records it as ProcessStage '2'.
                if ((bIsLocalTrans | bIsCloudTrans | bIsC2DTrans | IsS3Transfer | IsGoogleDriveTransfer | IsOneDriveTransfer) || IsDropboxTransfer)
                {

                    // sdestFile feeds only the Destination Location debug line. Every copy below
                    // rebuilds its own target path from the same root and the slash-stripped
                    // subfolder, so changing sdestFile does not change where files go.
                    string sdestFile = string.Empty;
          
                    if (bIsC2DTrans)
                    {
                        // An empty TempPathLocation_C2D skips the folder creation here. The C2D
                        // copy block further down tests the same path again, together with
                        // TempPath, so it is skipped as well and nothing is written into a folder
                        // that was never created.
                        if (TempPathLocation_C2D != "")
                        {
                            // Every "/" is removed, not only the leading one, so "/A/B" becomes
                            // "AB". All destination and cache paths in this method build the
                            // folder name this same way, so the catalog and every target agree.
                            sdestFile = AppendBS(TempPathLocation_C2D) + CompItem.SubFolder.Replace("/", "");
                            // The folder has to exist before the copy, because File.Copy does not
                            // create missing directories and would throw
                            // DirectoryNotFoundException, sending the file to the outer handler.
                            // CreateDirectory also returns without error when the folder already
                            // exists, so the Exists test only saves a call.
                            if (!Directory.Exists(sdestFile))
                            {
                                Directory.CreateDirectory(sdestFile);
                            }
                        }
                    }

                    // Each enabled block below overwrites sdestFile, so the value logged
                    // afterwards is the last one set: Local wins over Cloud, and Cloud wins over
                    // C2D.
                    if (bIsCloudTrans)
                    {
                        // CloudPath is used as an ordinary folder path through Directory and File
                        // calls. It is separate from the S3, Google Drive and Dropbox uploads,
                        // which run later through the plugin and read from the TempPath cache copy
                        // instead.
                        if (CloudPath != "")
                        {
                            sdestFile = AppendBS(CloudPath) + CompItem.SubFolder.Replace("/", "");
                            if (!Directory.Exists(sdestFile))
                            {
                                Directory.CreateDirectory(sdestFile);
                            }
                        }
                    }

                    if (bIsLocalTrans)
                    {
                        if (LocalPath != "")
                        {
                            sdestFile = AppendBS(LocalPath) + CompItem.SubFolder.Replace("/", "");
                            if (!Directory.Exists(sdestFile))
                            {
                                // The local folder is created the same way as the C2D and cloud
                                // folders. If CreateDirectory throws, for example because the
                                // drive is not present, the exception reaches the outer handler
                                // before any copy has been made.
                                Directory.CreateDirectory(sdestFile);
                            }
                        }
                    }

                    // Paths are logged only for destinations that are enabled and have a non-empty
                    // root, the same conditions under which their folders were created above.
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        if (bIsC2DTrans)
                        {
                            if (TempPathLocation_C2D != "")
                            {
                                clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: TempPathLocation_C2D = " + TempPathLocation_C2D.ToString(), 0, 2);
                            }
                        }

                        if (bIsCloudTrans)
                        {
                            if (CloudPath != "")
                            {
                                clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CloudPath = " + CloudPath.ToString(), 0, 2);
                            }
                        }

                        if (bIsLocalTrans)
                        {
                            if (LocalPath != "")
                            {
                                clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: LocalPath = " + LocalPath.ToString(), 0, 2);
                            }
                        }

                        // SubFolder is logged as it is stored on the item, slashes included, so
                        // the log shows both that value and the slash-free Destination Location
                        // built from it.
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.SubFolder = " + CompItem.SubFolder.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: Destination Location = " + sdestFile.ToString(), 0, 2);
                    }

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        // These debug lines call ToString on the item's names. If any of them is
                        // null while debug logging is on, the NullReferenceException reaches the
                        // outer handler and the file is handled there as failed.
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.OriginalName = " + CompItem.OriginalName.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.SubFolder = " + CompItem.SubFolder.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.EncryptedName = " + CompItem.EncryptedName.ToString(), 0, 2);
                    }

                    // fileSize stays 0 when the source cannot be read. The STORED SIZE and COPIED
                    // log lines then show 0 bytes while the copy still goes ahead, and the copy's
                    // own failure, if any, reaches the outer handler.
                    fileSize = 0;

                    try
                    {
                        // FileInfo.Length throws when the path does not exist or is a directory,
                        // and the empty catch keeps that from stopping the copies. For a VSS item
                        // this reads OriginalName, not the snapshot file, so the logged size is
                        // that of the live file.
                        FileInfo fileInfo = new FileInfo(CompItem.OriginalName);
                        fileSize = fileInfo.Length;
                    }
                    catch (Exception ex)
                    {

                    }

                    // Server mode only stages a copy into TempPath\Cache. The upload steps below
                    // are skipped for it, and so is the cache cleanup, so the staged file stays in
                    // place for whatever runs afterwards.
                    if (bIsServerTrans )
                    {
                        #region PBC-Disable-5597 - 5598 to 5602
                        // VssBackupRequired picks the copy source in every destination block: the
                        // live file at OriginalName, or the snapshot restored under
                        // VssOriginalFilename. The target name is always EncryptedName, so both
                        // sources end up under the same stored name.
                        if (!CompItem.VssBackupRequired)
                        {
                            if (!Directory.Exists(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", ""))))
                            {
                                Directory.CreateDirectory(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")));
                            } 

                            // The server copy writes no STORED SIZE or COPIED line, unlike the
                            // C2D, cloud and local copies. If this copy fails, it throws before
                            // any of those destinations is tried.
                            File.Copy(CompItem.OriginalName, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                        }
                        else
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] NEC- CompItem.VssBackupFile = " + CompItem.VssBackupFile.ToString(), 0, 2);
                                clsLog.WriteLog("[Debug-Prep] NEC- CompItem.VssOriginalFilename = " + CompItem.VssOriginalFilename.ToString(), 0, 2);
                            }

                            try
                            {
                                // The VSS snapshot file is renamed back to its original name
                                // before the copy. A failed move, for example when an earlier
                                // destination block has already moved it, is ignored because the
                                // copy that follows reads from VssOriginalFilename.
                                File.Move(CompItem.VssBackupFile, CompItem.VssOriginalFilename);
                            }
                            catch (Exception ex) { }

                            if (!Directory.Exists(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", ""))))
                            {
                                Directory.CreateDirectory(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")));
                            }

                            // The copy reads VssOriginalFilename whether or not the Move above
                            // succeeded. If the snapshot was not moved and no file with that name
                            // already exists, File.Copy throws FileNotFoundException and the outer
                            // handler takes over.
                            File.Copy(CompItem.VssOriginalFilename, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                        }
                        #endregion
                    }

                    // C2D copies need both TempPath and the C2D staging path. The directory for
                    // them was created above only when TempPathLocation_C2D was set.
                    if (bIsC2DTrans && TempPath != "" && TempPathLocation_C2D != "")
                    {
                        #region PBC-Disable-5603 - 5623
                        // Inside this region the non-VSS and VSS copies build the target folder in
                        // two ways, one adding a backslash by hand and one through AppendBS. Both
                        // write the file under EncryptedName.
                        if (!CompItem.VssBackupRequired)
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] NEC - Nonvss - C2D - TargetFile = " + AppendBS(TempPathLocation_C2D) + CompItem.SubFolder.Replace("/", "") + "\\" + CompItem.EncryptedName, 0, 2);
                            }

                            // The last argument overwrites any earlier copy, so running the same
                            // file again replaces the stored copy instead of failing.
                            File.Copy(CompItem.OriginalName, AppendBS(TempPathLocation_C2D) + CompItem.SubFolder.Replace("/", "") + "\\" + CompItem.EncryptedName, true);
                            // Both lines log fileSize, the size read from the source at the start.
                            // For this uncompressed copy the Comp. Size and Orig.Size values are
                            // the same number, for example 2048 and 2048, and both show 0 if that
                            // earlier read failed.
                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog + " - (Comp. Size: " + fileSize + " bytes)", 2, 1);
                            // The COPIED line names only the destination folder, ending in a
                            // backslash, not the stored file name. The EncryptedName of the copy
                            // appears only in the debug TargetFile line.
                            clsLog.WriteLog("COPIED: " + CompItem.FilenameForLog + " to " + AppendBS(TempPathLocation_C2D) + CompItem.SubFolder.Replace("/", "") + "\\" + " - (Orig.Size: " + fileSize + " bytes)", 1, 1);
                        }
                        else
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] NEC - C2D - CompItem.VssBackupFile = " + CompItem.VssBackupFile.ToString(), 0, 2);
                                clsLog.WriteLog("[Debug-Prep] NEC - C2D - CompItem.VssOriginalFilename = " + CompItem.VssOriginalFilename.ToString(), 0, 2);
                            }

                            try
                            {
                                File.Move(CompItem.VssBackupFile, CompItem.VssOriginalFilename);
                            }
                            catch (Exception ex) { }

                            File.Copy(CompItem.VssOriginalFilename, AppendBS(TempPathLocation_C2D) + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog + " - (Comp. Size: " + fileSize + " bytes)", 2, 1);
                            clsLog.WriteLog("COPIED: " + CompItem.FilenameForLog + " to " + AppendBS(TempPathLocation_C2D) + CompItem.SubFolder.Replace("/", "") + "\\" + " - (Orig.Size: " + fileSize + " bytes)", 1, 1);
                        }
                        #endregion
                    }

                    // The cloud-folder copy runs after C2D. If the C2D copy throws, neither the
                    // cloud-folder copy nor the local copy is attempted for this file, so the
                    // order of these blocks decides which destinations can hold a copy after a
                    // failure.
                    if (bIsCloudTrans && CloudPath != "")
                    {
                        #region PBC-Disable-5624 - 5645
                        if (!CompItem.VssBackupRequired)
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] NEC - Nonvss - Cloud - TargetFile = " + AppendBS(CloudPath) + CompItem.SubFolder.Replace("/", "") + "\\" + CompItem.EncryptedName, 0, 2);
                            }

                            File.Copy(CompItem.OriginalName, AppendBS(CloudPath) + CompItem.SubFolder.Replace("/", "") + "\\" + CompItem.EncryptedName, true);
                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog + " - (Comp. Size: " + fileSize + " bytes)", 2, 1);
                            clsLog.WriteLog("COPIED: " + CompItem.FilenameForLog + " to " + AppendBS(CloudPath) + CompItem.SubFolder.Replace("/", "") + "\\" + " - (Orig.Size: " + fileSize + " bytes)", 1, 1);
                        }
                        else
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] NEC - Cloud - CompItem.VssBackupFile = " + CompItem.VssBackupFile.ToString(), 0, 2);
                                clsLog.WriteLog("[Debug-Prep] NEC - Cloud - CompItem.VssOriginalFilename = " + CompItem.VssOriginalFilename.ToString(), 0, 2);
                            }

                            try
                            {
                                File.Move(CompItem.VssBackupFile, CompItem.VssOriginalFilename);
                            }
                            catch (Exception ex) { }

                            File.Copy(CompItem.VssOriginalFilename, AppendBS(CloudPath) + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog + " - (Comp. Size: " + fileSize + " bytes)", 2, 1);
                            clsLog.WriteLog("COPIED: " + CompItem.FilenameForLog + " to " + AppendBS(CloudPath) + CompItem.SubFolder.Replace("/", "") + "\\" + " - (Orig.Size: " + fileSize + " bytes)", 1, 1);
                        }
                        #endregion
                    }

                    // Local is the last file-system destination. If its copy throws, the copies
                    // already written to the server cache, the C2D folder and the cloud folder
                    // stay where they are, because nothing in this method deletes them on failure.
                    if (bIsLocalTrans && LocalPath != "")
                    {
                        #region PBC-Disable-5646 - 5667
                        if (!CompItem.VssBackupRequired)
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] NEC - Nonvss - Local - TargetFile = " + AppendBS(LocalPath) + CompItem.SubFolder.Replace("/", "") + "\\" + CompItem.EncryptedName, 0, 2);
                            }

                            File.Copy(CompItem.OriginalName, AppendBS(LocalPath) + CompItem.SubFolder.Replace("/", "") + "\\" + CompItem.EncryptedName, true);
                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog + " - (Comp. Size: " + fileSize + " bytes)", 2, 1);
                            clsLog.WriteLog("COPIED: " + CompItem.FilenameForLog + " to " + AppendBS(LocalPath) + CompItem.SubFolder.Replace("/", "") + "\\" + " - (Orig.Size: " + fileSize + " bytes)", 1, 1);
                        }
                        else
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] NEC - Local - CompItem.VssBackupFile = " + CompItem.VssBackupFile.ToString(), 0, 2);
                                clsLog.WriteLog("[Debug-Prep] NEC - Local - CompItem.VssOriginalFilename = " + CompItem.VssOriginalFilename.ToString(), 0, 2);
                            }
                            try
                            {
                                File.Move(CompItem.VssBackupFile, CompItem.VssOriginalFilename);
                            }
                            catch (Exception ex) { }

                            File.Copy(CompItem.VssOriginalFilename, AppendBS(LocalPath) + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog + " - (Comp. Size: " + fileSize + " bytes)", 2, 1);
                            clsLog.WriteLog("COPIED: " + CompItem.FilenameForLog + " to " + AppendBS(LocalPath) + CompItem.SubFolder.Replace("/", "") + "\\" + " - (Orig.Size: " + fileSize + " bytes)", 1, 1);
                        }
                        #endregion
                    }

                    // All cloud uploads read the single cache copy made here, so the cache path
                    // must stay identical across the S3, Google Drive and Dropbox calls and the
                    // File.Delete at the end of this block.
                    if (!IsServerTrans)
                    { 
                       #region PBC-Disable-5674 - 5681
                        // _filenameonly is reset here so that it is empty, rather than unassigned,
                        // when no upload service is enabled and the cache copy is skipped.
                        _filenameonly = "";
                        // When none of these four services is on, the cache copy and every upload
                        // are skipped. The File.Delete at the end of this block then has nothing
                        // to remove, and any error it raises is caught there.
                        if (IsS3Transfer || IsGoogleDriveTransfer || IsOneDriveTransfer || IsDropboxTransfer)
                        {
                            if (!CompItem.VssBackupRequired)
                            {
                                if (!Directory.Exists(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", ""))))
                                {
                                    Directory.CreateDirectory(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")));
                                }

                                File.Copy(CompItem.OriginalName, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);

                                // _filenameonly holds the full source path, either the original or
                                // the restored VSS name, and is passed to the plugins as the
                                // source name. Further down it is reassigned to the store name
                                // used in the catalog queries.
                                _filenameonly = CompItem.OriginalName;
                            }
                            else
                            {
                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("[Debug-Prep] NEC- CompItem.VssBackupFile = " + CompItem.VssBackupFile.ToString(), 0, 2);
                                    clsLog.WriteLog("[Debug-Prep] NEC- CompItem.VssOriginalFilename = " + CompItem.VssOriginalFilename.ToString(), 0, 2);
                                }

                                try
                                {
                                    File.Move(CompItem.VssBackupFile, CompItem.VssOriginalFilename);
                                }
                                catch (Exception ex) { }

                                if (!Directory.Exists(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", ""))))
                                {
                                    Directory.CreateDirectory(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")));
                                }

                                File.Copy(CompItem.VssOriginalFilename, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                                // For a VSS item, the uploads receive the restored original name
                                // as the source path, not the live OriginalName.
                                _filenameonly = CompItem.VssOriginalFilename;
                            }
                        }
                        #endregion

                        if (IsS3Transfer)
                        {
                            #region PBC-Disable-5682 - 5688
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("Copy_No_Enc_Comp_Files - S3 Start: " + _filenameonly, 0, 2);
                        }

                            // These settings are static on velreVelPlugin and must be assigned
                            // before the instance is created. They are shared by every plugin
                            // instance, so the Google Drive and Dropbox blocks assign their own
                            // values again.
                            velreVelPlugin.ClientVersion = strVersion;
                            velreVelPlugin.DebugLog = clsLog.strPrepLog;
                            velreVelPlugin.BackupLog = BackupLog;
                            velreVelPlugin.SessionLog = SessionLog;
                            velreVelPlugin.LogLevel = LogLevel;
                            velreVelPlugin.LogSize = clsLog.dblLogSize;
                            velreVelPlugin.rbAWSAccessKey = rbAWSAccessKey;
                            velreVelPlugin.rbAWSSecretKey = rbAWSSecretKey;
                            velreVelPlugin.rbAWSRegionEndpoint = rbAWSRegionEndpoint;
                            velreVelPlugin.rbAWSBucketName = rbAWSBucketName;
                            velreVelPlugin.FtpUsernName = FtpUsernName;
                            // The instance is created only after all static settings are in place,
                            // so it sees the AWS keys, region and bucket assigned just above.
                            objTransferPlugin = new velreVelPlugin();
                            // A failed upload (an exception, or a false result) is passed on to
                            // the outer handler, so the file is not catalogued as prepared.
                            bolAwsResult = false;
                            try
                            {
                                // The call receives EncryptedName, the full path of the cache
                                // copy, the slash-stripped subfolder and the source path, in that
                                // order. Its bool result is the only success signal used, and true
                                // leads to the STORED SIZE and FILE INTEGRITY VERIFIED lines.
                                bolAwsResult = objTransferPlugin.TransferUtilityUploadFileToAwsS3(CompItem.EncryptedName, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, CompItem.SubFolder.Replace("/", ""), _filenameonly);

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("Copy_No_Enc_Comp_Files - S3 Upload Status: " + bolAwsResult.ToString(), 0, 2);
                                }

                                if (bolAwsResult)
                                {
                                    // With a download name, the FILE INTEGRITY VERIFIED line ends
                                    // with sOneDriveDownloadFileIDText, and the STORED SIZE line
                                    // is the same in both branches. The Google Drive and Dropbox
                                    // blocks below split their log lines the same way.
                                    if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                                    {
                                        // S3 and Wasabi go through the same upload call.
                                        // IsWasabiTransfer only changes the destination name
                                        // written to the log.
                                        if (IsWasabiTransfer)
                                        {
                                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Wasabi", 2, 1);
                                            clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Wasabi" + sOneDriveDownloadFileIDText, 1, 1);
                                        }
                                        else
                                        {
                                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Amazon S3", 2, 1);
                                            clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Amazon S3" + sOneDriveDownloadFileIDText, 1, 1);
                                        }
                                    }
                                    else
                                    {
                                        if (IsWasabiTransfer)
                                        {
                                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Wasabi", 2, 1);
                                            clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Wasabi", 1, 1);
                                        }
                                        else
                                        {
                                            clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Amazon S3", 2, 1);
                                            clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Amazon S3", 1, 1);
                                        }
                                    }
                                }
                                else
                                {
                                    throw new IOException("Upload to S3 failed for " + CompItem.EncryptedName);
                                }
                            }
                            catch (Exception ex)
                            {
                                throw;
                            }

                            // The S3 End line is written only after a successful upload, since
                            // every failure has already left the method through the rethrow above.
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("Copy_No_Enc_Comp_Files - S3 End: " + _filenameonly, 0, 2);
                            }
                            #endregion
                        }

                        // Google Drive failures do not stop the method. The empty catch below
                        // swallows any exception from the folder lookup, the folder creation or
                        // the upload, and googleDriveFileId then keeps the empty value it started
                        // with whenever the upload call itself did not return.
                        if (IsGoogleDriveTransfer)
                        {
                            #region PBC-Disable-5714 - 5738
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("Copy_No_Enc_Comp_Files - Google Start: " + _filenameonly, 0, 2);
                            }

                            velreVelPlugin.ClientVersion = strVersion;
                            velreVelPlugin.DebugLog = clsLog.strPrepLog;
                            velreVelPlugin.BackupLog = BackupLog;
                            velreVelPlugin.SessionLog = SessionLog;
                            velreVelPlugin.LogLevel = LogLevel;
                            velreVelPlugin.LogSize = clsLog.dblLogSize;
                            // Only the Google Drive setting is added on top of the shared logging
                            // values. Static settings from an earlier block, such as the AWS keys
                            // when S3 also ran, stay assigned on the class.
                            velreVelPlugin.GoogleDriveJasonName = GoogleDriveJasonName;
                            objGoogleTransferPlugin = new velreVelPlugin();

                            try
                            {
                                string parentFolderID;
                                // This looks the subfolder up under the root folder and creates it
                                // only when no ID comes back, so repeated runs reuse one folder
                                // instead of creating duplicates.
                                parentFolderID = objGoogleTransferPlugin.GoogleDriveCheckFileOrFolderExists(CompItem.SubFolder.Replace("/", ""), true, GoogleDriveRootFolderID);
                                if (string.IsNullOrEmpty(parentFolderID))
                                {
                                    parentFolderID = objGoogleTransferPlugin.GoogleDriveCreateFolder(CompItem.SubFolder.Replace("/", ""), GoogleDriveRootFolderID);
                                }

                                // An empty or null ID means the upload failed. The catalog stores
                                // googleDriveFileId as it is, and it stays "" when Google Drive is
                                // not in use.
                                googleDriveFileId = objGoogleTransferPlugin.UploadFileToGoogleDrive(parentFolderID, CompItem.EncryptedName, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, _filenameonly);

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                {
                                    clsLog.WriteLog("Copy_No_Enc_Comp_Files - Google Upload Status: " + googleDriveFileId.ToString(), 0, 2);
                                }

                                // An empty ID writes no STORED SIZE or FILE INTEGRITY VERIFIED
                                // line. A failed Google Drive upload then shows only in the debug
                                // status line, and the catalog still records the file as prepared
                                // with an empty GoogleDriveFileID.
                                if (!string.IsNullOrEmpty(googleDriveFileId))
                                {
                                    if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                                    {
                                        clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Google Drive", 2, 1);
                                        clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Google Drive" + sOneDriveDownloadFileIDText, 1, 1);
                                    }
                                    else
                                    {
                                        clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Google Drive", 2, 1);
                                        clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Google Drive", 1, 1);
                                    }
                                }
                            }
                            catch (Exception gex)
                            {
                            }

                            // The Google End line is written whether or not the upload succeeded,
                            // because the catch above does not leave the block.
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("Copy_No_Enc_Comp_Files - Google End: " + _filenameonly, 0, 2);
                            }
                            #endregion
                        }

                        if (IsDropboxTransfer)
                        {
                            #region PBC-Disable-5765 - 5788
                            velreVelPlugin.ClientVersion = strVersion;
                            velreVelPlugin.DebugLog = clsLog.strPrepLog;
                            velreVelPlugin.BackupLog = BackupLog;
                            velreVelPlugin.SessionLog = SessionLog;
                            velreVelPlugin.LogLevel = LogLevel;
                            velreVelPlugin.LogSize = clsLog.dblLogSize;
                            velreVelPlugin.Dropbox_AccessKey = Dropbox_AccessKey;
                            velreVelPlugin.Dropbox_SecretKey = Dropbox_SecretKey;
                            velreVelPlugin.Dropbox_RedirectUri = Dropbox_RedirectUri;
                            velreVelPlugin.Dropbox_RefreshToken = Dropbox_RefreshToken;
                            velreVelPlugin.Dropbox_AccessToken = Dropbox_AccessToken;
                            velreVelPlugin.Dropbox_RetryCount = Dropbox_RetryCount;
                            velreVelPlugin.Dropbox_ChunkSize = Dropbox_ChunkSize;
                            // The Dropbox instance is built after the token, retry and chunk
                            // settings are assigned, in the same order the S3 and Google Drive
                            // blocks follow.
                            var objDropboxClass = new velreVelPlugin();

                            isDropboxResult = false;
                            // The task is not awaited. isDropboxResult is true only if the task
                            // had already completed when IsCompleted was read, and that value
                            // controls nothing but the log lines.
                            Task<bool> taskisDropboxResult = objDropboxClass.UploadFileToDropboxAsync(CompItem.SubFolder.Replace("/", ""), AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, _filenameonly);
                            if (taskisDropboxResult.IsCompleted)
                            {
                                isDropboxResult = true;
                            }

                            // When the task has not finished yet, isDropboxResult stays false and
                            // no STORED SIZE or FILE INTEGRITY VERIFIED line is written for
                            // Dropbox, even if the upload succeeds later.
                            if (isDropboxResult)
                            {
                                if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                                {
                                    clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Dropbox", 2, 1);
                                    clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Dropbox" + sOneDriveDownloadFileIDText, 1, 1);
                                }
                                else
                                {
                                    clsLog.WriteLog("STORED SIZE: " + CompItem.FilenameForLog.ToString() + " - (Comp.Size: " + fileSize.ToString() + " Bytes) To Dropbox", 2, 1);
                                    clsLog.WriteLog("FILE INTEGRITY VERIFIED: " + CompItem.FilenameForLog.ToString() + " - (Orig.Size: " + fileSize + " Bytes) To Dropbox", 1, 1);
                                }
                            }
                            #endregion
                        }

                        try
                        {
                            // The shared cache copy is removed after all uploads have been
                            // attempted, whatever their results. A failed delete is ignored, and
                            // the cache file is left behind.
                            File.Delete(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName);
                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    // In multiprocessor mode the method returns here. No catalog update, no byte
                    // or file counters and no completion check run on this path.
                    if (Multiprocessor)
                    {
                        // This return also leaves PrepSubFolder unchanged and never starts the
                        // database stopwatch. The destination copies and uploads made above are
                        // the only result of the call on this path.
                        return;
                    }

                    // The DB log modes time only the catalog section, not the copies or uploads.
                    // swPrepDB.Start resumes from whatever time the stopwatch already holds and
                    // does not reset it.
                    if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                    {
                        clsLog.WriteLog("Calling Copy_No_Enc_Comp_Files() => Begin.", 0, 1);
                        swPrepDB.Start();
                    }

                    // If the source file has disappeared, this throws, the outer handler below
                    // catches it, and nothing is written to the catalog.
                    dblFileSize = new FileInfo(CompItem.OriginalName.ToString()).Length;

                    #region PBC-Disable-5837 - 5905
                    // Errors in this section are checked for three database messages and reported
                    // to session info if one matches. They are then rethrown, so the file still
                    // reaches the outer handler and is dealt with there.
                    try
                    {
                        // From here on _filenameonly is the store name, meaning the file part of
                        // EncryptedName. The catalog rows are matched on SetNameID, SubFolder and
                        // StoreName.
                        _filenameonly = FileNameOnly(CompItem.EncryptedName.ToString());
                        // objNewdt starts as an empty table. In server mode the select is skipped,
                        // so the table stays empty and is only disposed at the end of this
                        // section.
                        DataTable objNewdt = new DataTable();

                        if (!bIsServerTrans)
                        {
                            // The SQL temp table matches on IsScan = 1. The Access tables instead
                            // accept only rows still in ProcessStage '0' or '1', so a row that has
                            // already moved on is not matched a second time.
                            if (IsSQLTempDatabase)
                            {
                                // The row is chosen by lngSetID and sSubFolderforCompress, both
                                // class fields that this method only reads, and by the store name.
                                // Single quotes are doubled before a value is put into a literal,
                                // so a store name it's.txt becomes it''s.txt in the statement.
                                sSql = "Select * from [" + SqlTempTableName + "] Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                            }
                            else if (IsOneLocation)
                            {
                                // The Access statements put no N prefix on string literals.
                                // IsOneLocation chooses the main Catalog table; otherwise the
                                // separate Catalog_Temp table is used, and the same choice is
                                // repeated for every Update and Delete below.
                                sSql = "Select * from [Catalog] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                            }
                            else
                            {
                                sSql = "Select * from [Catalog_Temp] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                            }

                            // The row is read before any change so it can be copied into the
                            // primary catalog, with patch data taken from it, once the new values
                            // are set on the DataTable.
                            objNewdt = GetCatalogTempforInsert(sSql);
                            // sSql is cleared so that the statement chosen below starts fresh.
                            // Every path that reaches the execution step assigns it again.
                            sSql = "";
                        }

                        // Only the open state of the shared sqlDB or oleDB field is checked here.
                        // The SQL Server statement later runs on its own SqlConnection built from
                        // _ConnString, while the Access statement runs on oleDB.
                        if (IsSQLTempDatabase)
                        {
                            if (sqlDB.State != ConnectionState.Open)
                            {
                                Initiate_TempDB_Connection();
                            }
                        }
                        else
                        {
                            if (oleDB.State != ConnectionState.Open)
                            {
                                Initiate_TempDB_Connection();
                            }
                        }

                        // Both command objects are created whichever database is in use. Only the
                        // one that matches IsSQLTempDatabase is given a connection and run.
                        OleDbCommand oleDBCmd = new OleDbCommand();
                        SqlCommand sqlDBCmd = new SqlCommand();


                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - CompItem.OriginalName = " + CompItem.OriginalName.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - CompItem.EncryptedName = " + CompItem.EncryptedName.ToString(), 0, 2);
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files for the Store Name = " + CompItem.EncryptedName.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files for the Store Name updated = " + _filenameonly.ToString(), 0, 2);
                        }

                        // Without server mode a row is finished at ProcessStage '4', Status 2. In
                        // server mode it goes to ProcessStage '2', Status 1, leaving the transfer
                        // step still to run. Only the SQL temp table also sets IsPrep = 1.
                        if (!bIsServerTrans)
                        {
                            // With a download name, FileName is overwritten with it; otherwise the
                            // FileName column keeps its scanned value. The rest of each statement
                            // is the same in both branches.
                            if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                            {
                                if (IsSQLTempDatabase)
                                {
                                    // Numbers are written straight into the text. dblFileSize
                                    // holds a whole byte count, so a 2048-byte file appears as
                                    // PrepSize = 2048, and lngSetID appears as its integer text.
                                    // String values have their single quotes doubled and get the N
                                    // prefix for SQL Server.
                                    sSql = "Update [" + SqlTempTableName + "] Set [FileName] = N'" + sOneDriveDownloadFile.Replace("'", "''") + "', [GoogleDriveFileID] = N'" + googleDriveFileId.Replace("'", "''") + "', [OneDriveFileID] = N'" + oneDriveFileId.Replace("'", "''") + "', [PrepSize] = " + dblFileSize + ", [PrepResult] = 0, [EncryptMethod] = 1, [TrfResult] = 0, [Status] = 2, [IsPrep] = 1, [ProcessStage] = '4'" + " Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else if (IsOneLocation)
                                {
                                    // The Access Update repeats the ProcessStage '0' or '1' filter
                                    // used by the select, so it can change only a row that the
                                    // select could also have read.
                                    sSql = "Update [Catalog] Set [FileName] = '" + sOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else
                                {
                                    sSql = "Update [Catalog_Temp] Set [FileName] = '" + sOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                            }
                            else
                            {
                                if (IsSQLTempDatabase)
                                {
                                    sSql = "Update [" + SqlTempTableName + "] Set [GoogleDriveFileID] = N'" + googleDriveFileId.Replace("'", "''") + "', [OneDriveFileID] = N'" + oneDriveFileId.Replace("'", "''") + "', [PrepSize] = " + dblFileSize + ", [PrepResult] = 0, [EncryptMethod] = 1, [TrfResult] = 0, [Status] = 2, [IsPrep] = 1, [ProcessStage] = '4'" + " Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else if (IsOneLocation)
                                {
                                    sSql = "Update [Catalog] Set GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else
                                {
                                    sSql = "Update [Catalog_Temp] Set GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=2,ProcessStage='4' Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                            }
                        }
                        else
                        {

                            if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                            {
                                if (IsSQLTempDatabase)
                                {
                                    sSql = "Update [" + SqlTempTableName + "] Set [FileName] = N'" + sOneDriveDownloadFile.Replace("'", "''") + "', [GoogleDriveFileID] = N'" + googleDriveFileId.Replace("'", "''") + "', [OneDriveFileID] = N'" + oneDriveFileId.Replace("'", "''") + "', [PrepSize] = " + dblFileSize + ", [PrepResult] = 0, [EncryptMethod] = 1, [TrfResult] = 0, [Status] = 1, [ProcessStage] = '2', [IsPrep] = 1 Where [SetNameID]=" + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else if (IsOneLocation)
                                {
                                    sSql = "Update [Catalog] Set [FileName] = '" + sOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else
                                {
                                    sSql = "Update [Catalog_Temp] Set [FileName] = '" + sOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                            }
                            else
                            {
                                if (IsSQLTempDatabase)
                                {
                                    sSql = "Update [" + SqlTempTableName + "] Set [GoogleDriveFileID] = N'" + googleDriveFileId.Replace("'", "''") + "', [OneDriveFileID] = N'" + oneDriveFileId.Replace("'", "''") + "', [PrepSize] = " + dblFileSize + ", [PrepResult] = 0, [EncryptMethod] = 1, [TrfResult] = 0, [Status] = 1, [ProcessStage] = '2', [IsPrep] = 1 Where [SetNameID]=" + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else if (IsOneLocation)
                                {
                                    sSql = "Update [Catalog] Set GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else
                                {
                                    sSql = "Update [Catalog_Temp] Set GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,EncryptMethod=1,TrfResult=0,Status=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                            }
                        }


                        // Everything in this block is skipped in server mode. Rows prepared there
                        // stay in the temp table, changed only by the Update built above, with no
                        // primary-catalog insert, patch work or archive-bit reset.
                        if (!bIsServerTrans)
                        {
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - CompItem.PluginName = " + CompItem.PluginName, 0, 2);
                                clsLog.WriteLog("[Debug-Prep] - CompItem.OriginalName = " + CompItem.OriginalName.ToString(), 0, 2);
                            }

                            // A plugin-produced source file is deleted once it has been copied,
                            // unless this is a draterel, which still needs the file.
                            if (!string.IsNullOrEmpty(CompItem.PluginName))
                            {
                                try
                                {
                                    // bDrateRel is a class flag, read here and again for the patch
                                    // work. It is separate from the local isDrateRel, which
                                    // records only whether the primary-catalog insert succeeded.
                                    if (bDrateRel == false)
                                    {
                                        if (File.Exists(CompItem.OriginalName.ToString()))
                                        {
                                            // Errors from this delete, such as a file still held
                                            // open, are swallowed and the catalog work goes on.
                                            // Once the file is gone, the size reads further down
                                            // use their fallbacks.
                                            File.Delete(CompItem.OriginalName.ToString());
                                        }
                                    }
                                }
                                catch
                                {

                                }
                            }

                            // These values mirror the Update statement, so the row copied into the
                            // primary catalog already carries the prepared state.
                            if (objNewdt != null && objNewdt.Rows.Count > 0)
                            {
                                try
                                {
                                    // lngBBCatID stays 0 when the column is empty or not a number.
                                    // Convert.ToInt64 on text such as abc throws, the empty catch
                                    // keeps the 0, and the row then gets Status 2.
                                    lngBBCatID = 0;

                                    try
                                    {
                                        if (!string.IsNullOrEmpty(objNewdt.Rows[0]["BBCatID"].ToString()))
                                        {
                                            // ToString on a DBNull value gives an empty string, so
                                            // a null BBCatID is stopped by the IsNullOrEmpty test
                                            // and never reaches the conversion.
                                            lngBBCatID = Convert.ToInt64(objNewdt.Rows[0]["BBCatID"].ToString());
                                        }
                                    }
                                    catch (Exception exc)
                                    {

                                    }

                                    // These writes change only the in-memory row. They reach a
                                    // database only when the table is handed to
                                    // InsertPrimaryCatalogforTransBatch below.
                                    objNewdt.Rows[0]["PrepSize"] = dblFileSize;
                                    objNewdt.Rows[0]["PrepResult"] = 0;
                                    objNewdt.Rows[0]["EncryptMethod"] = 1;
                                    objNewdt.Rows[0]["TrfResult"] = 0;

                                    // A row that has a BBCatID greater than 0 is stored with
                                    // Status 3 instead of 2.
                                    if (lngBBCatID > 0)
                                    {
                                        objNewdt.Rows[0]["Status"] = 3;
                                    }
                                    else
                                    {
                                        objNewdt.Rows[0]["Status"] = 2;
                                    }

                                    // LongPathID is set to 0 in the copied row, while LPathID is
                                    // read further down from the same row to find a long path.
                                    // They are separate columns.
                                    objNewdt.Rows[0]["LongPathID"] = 0;
                                    objNewdt.Rows[0]["ProcessStage"] = "4";
                                    objNewdt.Rows[0]["OneDriveFileID"] = oneDriveFileId;
                                    objNewdt.Rows[0]["GoogleDriveFileID"] = googleDriveFileId;

                                    if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                                    {
                                        // A downloaded file is catalogued under its download name,
                                        // not the name recorded at scan time.
                                        objNewdt.Rows[0]["FileName"] = sOneDriveDownloadFile;
                                    }
                                }
                                catch (Exception innerEx)
                                {
                                    // A missing column makes the row indexer throw
                                    // ArgumentException. This catch logs it, and the method goes
                                    // on with the columns that were already set before the
                                    // failure.
                                    clsLog.WriteLog("[Debug Prep] - EncFinished - Update Datatable(objNewdt) Ex = " + innerEx.ToString(), 0, 1);
                                }
                            }
                            else
                            {
                                clsLog.WriteLog("[Debug Prep] - EncFinished - objNewdt.Rows.Count = 0", 0, 2);
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug Prep] - bDrateRel = " + bDrateRel.ToString(), 0, 2);
                            }
                            // Each local gets a value before the reads below. sOnlyOrgFile keeps
                            // an empty string if BBOrigName cannot be read, and an empty value
                            // allows the archive-bit reset.
                            isDrateRel = false;
                            sFileName = "";
                            sFname = "";
                            sExt = "";
                            lngLpath = 0;
                            sOnlyOrgFile = "";

                            try
                            {
                                // The lines below read Rows[0] without a row check. When objNewdt
                                // is empty they throw, and the catch around this section passes
                                // the failure on to the outer handler, which counts the file as
                                // not prepared.
                                sOnlyOrgFile = objNewdt.Rows[0]["BBOrigName"].ToString();
                            }
                            catch (Exception innerEx)
                            {

                            }

                            sExt = objNewdt.Rows[0]["Extension"].ToString();
                            sFname = objNewdt.Rows[0]["FileName"].ToString();
                            // sFname keeps the scanned FileName for patch matching and for the
                            // patch calls. sFileName may be replaced by the download name or by
                            // the long path, and it is used only for the archive-bit reset.
                            sFileName = objNewdt.Rows[0]["FileName"].ToString();

                            if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                            {
                                sFileName = sOneDriveDownloadFile;
                            }

                            // A non-zero LPathID means the real path is stored in the long-path
                            // table. In that case sFileName is read from there and used for the
                            // archive-bit reset.
                            lngLpath = Convert.ToInt64(objNewdt.Rows[0]["LPathID"].ToString());

                            // The conversion just before this test throws on an empty or
                            // non-numeric LPathID. That ends the catalog section through its
                            // rethrow, and the file is counted as not prepared. Only a value above
                            // 0 switches sFileName to the long path.
                            if (lngLpath > 0)
                            {
                                sFileName = GetFileName_256(lngLpath);
                            }

                            // The insert is attempted once more if it fails. isDrateRel then
                            // means only that the row reached the primary catalog, and it controls
                            // the archive-bit reset, the patch bookkeeping and the temp-row delete.
                            if (InsertPrimaryCatalogforTransBatch(objNewdt, 0))
                            {
                                isDrateRel = true;
                            }
                            else
                            {
                                if (InsertPrimaryCatalogforTransBatch(objNewdt, 0))
                                {
                                    isDrateRel = true;
                                }
                            }

                            // bplugin comes from the catalog row's Plugin column. It is separate
                            // from CompItem.PluginName, which decided the source delete above, and
                            // a failed read sets bplugin to false.
                            if (objNewdt != null && objNewdt.Rows.Count > 0)
                            {
                                try
                                {
                                    if (string.IsNullOrEmpty(objNewdt.Rows[0]["Plugin"].ToString()))
                                    {
                                        bplugin = false;
                                    }
                                    else
                                    {
                                        bplugin = true;
                                    }
                                }
                                catch (Exception innerEx)
                                {
                                    bplugin = false;
                                }
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - bIns = " + isDrateRel.ToString(), 0, 2);
                                clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - filename = " + CompItem.OriginalName.ToString(), 0, 2);
                                clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - sFname = " + sFname.ToString(), 0, 2);
                            }

                            if (isDrateRel)
                            {
                                if (bplugin == false)
                                {
                                    if (string.IsNullOrEmpty(sOnlyOrgFile))
                                    {
                                        // The archive bit is cleared only for plain files: no
                                        // plugin, and no BBOrigName. Clearing it tells the next
                                        // incremental scan that the file is already backed up.
                                        ResetArchieveBit(sFileName);
                                    }
                                }

                                // Patch bookkeeping needs both the class flag bDrateRel and a
                                // successful insert. When either is false, neither InsertPatch nor
                                // UpdatePatch is called.
                                if (bDrateRel == true)
                                {
                                    // objDTpatch is only reported here. Its rows are searched
                                    // further down when the temp database is Access; with SQL
                                    // Server the patch values come from the catalog row instead.
                                    if (objDTpatch != null && objDTpatch.Rows.Count > 0)
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - objDTpatch.Rows.Count = " + objDTpatch.Rows.Count.ToString(), 0, 2);
                                        }
                                    }
                                    else
                                    {
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - objDTpatch.Rows.Count = 0", 3, 2);
                                        }
                                    }

                                    // All four patch values start empty or 0, so a failed read of
                                    // any one of them keeps that default. An empty LastBaseName is
                                    // not INS, so it leads to UpdatePatch rather than InsertPatch.
                                    __arrBasePatchName = "";
                                    _arrBasePatchName = "";
                                    arrPatchCount = 0;
                                    arrPatchStatus = 0;

                                    try
                                    {
                                        // With the SQL temp database the patch fields come from
                                        // the catalog row itself. Otherwise they come from
                                        // objDTpatch, matched on the catalog FileName.
                                        if (IsSQLTempDatabase)
                                        {
                                            if (bDrateRel == true)
                                            {
                                                if (objNewdt != null && objNewdt.Rows.Count > 0)
                                                {
                                                    try
                                                    {
                                                        // Each column is read in its own try, so a missing
                                                        // BasePatchName still lets PatchCount, PatchStatus
                                                        // and LastBaseName be read.
                                                        _arrBasePatchName = Convert.ToString(objNewdt.Rows[0]["BasePatchName"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    try
                                                    {
                                                        // Convert.ToInt32 throws on an empty or non-numeric
                                                        // PatchCount, and the value then stays 0.
                                                        // PatchStatus below is handled the same way.
                                                        arrPatchCount = Convert.ToInt32(objNewdt.Rows[0]["PatchCount"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    try
                                                    {
                                                        arrPatchStatus = Convert.ToInt32(objNewdt.Rows[0]["PatchStatus"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    try
                                                    {
                                                        __arrBasePatchName = Convert.ToString(objNewdt.Rows[0]["LastBaseName"].ToString());
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // If objDTpatch is null, AsEnumerable throws
                                            // ArgumentNullException, the catch at the end logs the
                                            // message, and no patch record is written.
                                            // Field<string> returns null for a DBNull FileName, so
                                            // such rows never match a non-empty sFname.
                                            query = from myRow in objDTpatch.AsEnumerable()
                                                    where myRow.Field<string>("FileName") == sFname
                                                    select myRow;
                                            // This check always passes, because the query is never
                                            // null. CopyToDataTable throws when nothing matches,
                                            // and the catch below only logs it, so patch
                                            // bookkeeping is skipped for that file.
                                            if (query != null)
                                            {
                                                patchDT = query.CopyToDataTable();
                                                if (patchDT != null && patchDT.Rows.Count > 0)
                                                {
                                                    // Only the first matching row is used when several
                                                    // share the FileName. A DBNull in PatchCount or
                                                    // PatchStatus makes Convert.ToInt32 throw, which
                                                    // skips the patch call through the catch below.
                                                    _arrBasePatchName = Convert.ToString(patchDT.Rows[0]["BasePatchName"] ?? "");
                                                    __arrBasePatchName = Convert.ToString(patchDT.Rows[0]["LastBaseName"] ?? "");
                                                    arrPatchCount = Convert.ToInt32(patchDT.Rows[0]["PatchCount"] ?? "0");
                                                    arrPatchStatus = Convert.ToInt32(patchDT.Rows[0]["PatchStatus"] ?? "0");
                                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                                    {
                                                        clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - BasePatchName = " + _arrBasePatchName, 3, 2);
                                                        clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - LastBaseName = " + __arrBasePatchName, 3, 2);
                                                        clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - PatchCount = " + arrPatchCount.ToString(), 3, 2);
                                                        clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() - PatchStatus = " + arrPatchStatus.ToString(), 3, 2);
                                                    }
                                                }
                                            }
                                        }

                                        // The marker "INS" in LastBaseName means no patch record
                                        // exists yet, so one is inserted. Any other value updates
                                        // the existing record.
                                        if (__arrBasePatchName.ToUpper() == "INS")
                                        {
                                            if (InsertPatch(SetID, sFname, sExt, _arrBasePatchName, __arrBasePatchName, arrPatchCount, arrPatchStatus, sFname))
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // Both patch calls pass sFname twice and take SetID as
                                            // the set, while the catalog statements use lngSetID.
                                            UpdatePatch(SetID, sFname, sExt, _arrBasePatchName, __arrBasePatchName, arrPatchCount, arrPatchStatus, sFname);
                                        }
                                    }
                                    catch (Exception inex)
                                    {
                                        // Only the message is logged, not the stack trace. A patch
                                        // failure does not change isDrateRel, so the temp row is
                                        // still deleted below.
                                        clsLog.WriteLog("[Debug Prep] Copy_No_Enc_Comp_Files() exc = " + inex.Message.ToString(), 0, 1);
                                    }
                                }
                            }

                            // Without server mode sSql is replaced by this Delete once the row has
                            // reached the primary catalog, and the row is removed from the temp
                            // table. If the insert failed, the Update built earlier runs instead
                            // and the row stays in the temp table. In server mode the Update is
                            // run instead.
                            if (isDrateRel)
                            {
                                if (IsSQLTempDatabase)
                                {
                                    // Each Delete uses the same WHERE as the matching select and
                                    // Update, so it removes the rows that the select could have
                                    // read and copied.
                                    sSql = "Delete from [" + SqlTempTableName + "] Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else if (IsOneLocation)
                                {
                                    sSql = "Delete from [Catalog] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                                else
                                {
                                    sSql = "Delete from [Catalog_Temp] Where SetNameID=" + lngSetID + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                                }
                            }
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - Update Query = " + sSql.ToString(), 0, 2);
                        }

                        int icc;

                        if (IsSQLTempDatabase)
                        {
                            // The SQL Server statement gets a new connection on each call, and the
                            // using block disposes it even if Open throws. A failing Open is not
                            // caught here; it goes to the catalog section's catch, which rethrows
                            // it.
                            using (SqlConnection sqlconn = new SqlConnection(_ConnString))
                            {
                                sqlconn.Open();
                                sqlDBCmd.Connection = sqlconn;
                                sqlDBCmd.CommandText = sSql;

                                try
                                {
                                    // Every catalog write in this class goes through lockthis, so
                                    // only one thread changes the database at a time. The finally
                                    // block releases the lock even when the command throws.
                                    thisLock = lockthis;
                                    lockTaken = false;
                                    try
                                    {
                                        Monitor.Enter(thisLock, ref lockTaken);
                                        // ExecuteNonQuery returns the number of rows changed. A
                                        // result of 0, meaning the WHERE matched no row, is logged
                                        // only in debug mode and does not count as a failure.
                                        icc = sqlDBCmd.ExecuteNonQuery();

                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files : Update Result = " + icc.ToString(), 0, 2);
                                        }
                                    }

                                    finally
                                    {
                                        if (lockTaken)
                                        {
                                            Monitor.Exit(thisLock);
                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // These three message texts are reported to session info as
                                    // database errors; other errors are only logged. No retry is
                                    // made on the SQL Server path.
                                    if (exc.Message.ToString().ToLower().Contains("system resource exceeded") || exc.Message.ToString().ToLower().Contains("unspecified error") || exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        // sPrep_DBError holds only the latest matching message,
                                        // because each report overwrites it.
                                        sPrep_DBError = exc.Message.ToString();

                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    // The full exception text, stack trace included, is logged
                                    // whether or not the message matched one of the three.
                                    clsLog.WriteLog("[Debug Prep] - Copy_No_Enc_Comp_Files - Update Error = " + exc.ToString(), 0, 1);
                                }

                                sqlconn.Close();
                                sqlconn.Dispose();
                            }
                        }
                        else
                        {
                            // An Access "currently locked" error is retried after MDB_DELAY, up to
                            // MDB_RETRY_COUNT times. With a count of 3 the statement is run at
                            // most 4 times. Any other error, or a lock that persists, is logged
                            // once and the loop ends.
                            int errCount = 0;
                            while (true)
                            {
                                if (oleDB.State != ConnectionState.Open)
                                {
                                    Initiate_TempDB_Connection();
                                }
                                oleDBCmd.Connection = oleDB;
                                oleDBCmd.CommandText = sSql;
                                try
                                {
                                    try
                                    {
                                        thisLock = lockthis;
                                        lockTaken = false;
                                        try
                                        {
                                            Monitor.Enter(thisLock, ref lockTaken);
                                            icc = oleDBCmd.ExecuteNonQuery();

                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files : Update Result = " + icc.ToString(), 0, 2);
                                            }
                                        }

                                        finally
                                        {
                                            if (lockTaken)
                                            {
                                                Monitor.Exit(thisLock);
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // A lock error that persists after the retries is only
                                        // logged here. It does not get the session-info report
                                        // that the other branch makes for known messages.
                                        if (exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (errCount < MDB_RETRY_COUNT)
                                            {
                                                // The sleep runs after the inner finally has
                                                // released lockthis, so other threads can write to
                                                // the database during the wait. The continue then
                                                // passes through the outer finally, which closes
                                                // oleDB before the next pass.
                                                Thread.Sleep(MDB_DELAY);
                                                errCount++;
                                                continue;
                                            }

                                            clsLog.WriteLog("Excp(Copy_No_Enc_Comp_Files(DB)) - " + exc.ToString(), 0, 1);
                                        }
                                        else
                                        {
                                            if (exc.Message.ToString().ToLower().Contains("system resource exceeded") || exc.Message.ToString().ToLower().Contains("unspecified error") || exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sPrep_DBError = exc.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                                            }

                                            clsLog.WriteLog("[Debug Prep] - Copy_No_Enc_Comp_Files - Update Error = " + exc.ToString(), 0, 1);
                                        }
                                    }
                                    // break is reached after success and after every error that is
                                    // not retried. Only the locked-retry path skips it, through
                                    // continue.
                                    break;
                                }
                                finally
                                {
                                    // The connection is closed and disposed on every pass,
                                    // including before a retry. For that reason the top of the
                                    // loop reopens it through Initiate_TempDB_Connection.
                                    oleDB.Close();
                                    oleDB.Dispose();
                                }
                            }
                        }

                        try
                        {
                            // The catch around Dispose checks for the database messages like the
                            // other handlers but rethrows nothing, so a failed Dispose never stops
                            // the method.
                            objNewdt.Dispose();
                        }
                        catch (Exception innerEx)
                        {
                            if (innerEx.Message.ToString().ToLower().Contains("system resource exceeded") || innerEx.Message.ToString().ToLower().Contains("unspecified error") || innerEx.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sPrep_DBError = innerEx.Message.ToString();
                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                        // throw; keeps the original exception and stack trace, so the outer
                        // handler sorts it by its own message.
                        throw;
                    }
                    #endregion

                    if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                    {
                        // The stopwatch is stopped only on this normal path. Its elapsed time is
                        // formatted and logged together with the End line.
                        swPrepDB.Stop();
                        string _time = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                        clsLog.WriteLog("Copy_No_Enc_Comp_Files() => swPrepDB" +
                            " : " + _time.ToString(), 0, 1);
                        clsLog.WriteLog("Copy_No_Enc_Comp_Files() => End.", 0, 1);
                        clsLog.WriteLog(" ", 0, 1);
                    }
                }
                else
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.OriginalName = " + CompItem.OriginalName.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: TempPath = " + TempPath.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.EncryptedName = " + CompItem.EncryptedName.ToString(), 0, 2);
                    }

                    // With no destination enabled, the file is staged into the cache folder the
                    // same way server mode stages it. The cache copy stays there, because this
                    // branch never deletes it.
                    if (!CompItem.VssBackupRequired)
                    {
                        if (!Directory.Exists(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", ""))))
                        {
                            Directory.CreateDirectory(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")));
                        }
                        File.Copy(CompItem.OriginalName, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                    }
                    else
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] NEC- CompItem.VssBackupFile = " + CompItem.VssBackupFile.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] NEC- CompItem.VssOriginalFilename = " + CompItem.VssOriginalFilename.ToString(), 0, 2);
                        }

                        try
                        {
                            File.Move(CompItem.VssBackupFile, CompItem.VssOriginalFilename);
                        }
                        catch (Exception ex) { }

                        if (!Directory.Exists(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", ""))))
                        {
                            Directory.CreateDirectory(AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")));
                        }
                        File.Copy(CompItem.VssOriginalFilename, AppendBS(TempPath) + "Cache\\" + AppendBS(CompItem.SubFolder.Replace("/", "")) + CompItem.EncryptedName, true);
                    }

                    // This throws if the source has gone. The outer handler then counts the file
                    // as not prepared.
                    dblFileSize = new FileInfo(CompItem.OriginalName.ToString()).Length;

                    // Unlike the destination path, this catalog try ends in a catch that does not
                    // rethrow. A database failure here therefore still lets the file be counted as
                    // prepared below.
                    try
                    {
                        if (IsSQLTempDatabase)
                        {
                            if (sqlDB.State != ConnectionState.Open)
                            {
                                Initiate_TempDB_Connection();
                            }
                        }
                        else
                        {
                            if (oleDB.State != ConnectionState.Open)
                            {
                                Initiate_TempDB_Connection();
                            }
                        }

                        OleDbCommand oleDBCmd = new OleDbCommand();
                        SqlCommand sqlDBCmd = new SqlCommand();

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - CompItem.OriginalName = " + CompItem.OriginalName.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - CompItem.EncryptedName = " + CompItem.EncryptedName.ToString(), 0, 2);
                        }

                        _filenameonly = "";
                        // The store name is derived the same way as on the destination path, so
                        // both paths look up the row by the same StoreName value.
                        _filenameonly = FileNameOnly(CompItem.EncryptedName.ToString());

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files for the Store Name = " + CompItem.EncryptedName.ToString(), 0, 2);
                            clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files for the Store Name updated = " + _filenameonly.ToString(), 0, 2);
                        }

                        // This branch sets no TrfResult, unlike the destination path above, and
                        // the row's existing value is kept.
                        if (!string.IsNullOrEmpty(sOneDriveDownloadFile))
                        {
                            // Every variant here sets Status 2 and ProcessStage '2', whichever
                            // database is used, and none deletes the temp row. The Google Drive
                            // and OneDrive IDs written are the empty strings set at the top, since
                            // no upload ran on this path.
                            if (IsSQLTempDatabase)
                            {
                                sSql = "Update [" + SqlTempTableName + "] Set [FileName] = N'" + sOneDriveDownloadFile.Replace("'", "''") + "', [GoogleDriveFileID] = N'" + googleDriveFileId.Replace("'", "''") + "', [OneDriveFileID] = N'" + oneDriveFileId.Replace("'", "''") + "', [PrepSize] = " + dblFileSize + ", [PrepResult] = 0, [Status] = 2, [EncryptMethod] = 1, [ProcessStage] = '2', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                            }
                            else if (IsOneLocation)
                            {
                                sSql = "Update [Catalog] Set [FileName] = '" + sOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,Status=2,EncryptMethod=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                            }
                            else
                            {
                                sSql = "Update [Catalog_Temp] Set [FileName] = '" + sOneDriveDownloadFile.Replace("'", "''") + "', GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,Status=2,EncryptMethod=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                            }
                        }
                        else
                        {
                            if (IsSQLTempDatabase)
                            {
                                sSql = "Update [" + SqlTempTableName + "] Set [GoogleDriveFileID] = N'" + googleDriveFileId.Replace("'", "''") + "', [OneDriveFileID] = N'" + oneDriveFileId.Replace("'", "''") + "', [PrepSize] = " + dblFileSize + ", [PrepResult] = 0, [Status] = 2, [EncryptMethod] = 1, [ProcessStage] = '2', [IsPrep] = 1 Where [SetNameID] = " + lngSetID + " And [SubFolder] = '" + sSubFolderforCompress.Replace("'", "''") + "' And [IsScan] = 1 And [StoreName] = N'" + _filenameonly.Replace("'", "''") + "'";
                            }
                            else if (IsOneLocation)
                            {
                                sSql = "Update [Catalog] Set GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,Status=2,EncryptMethod=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                            }
                            else
                            {
                                sSql = "Update [Catalog_Temp] Set GoogleDriveFileID = '" + googleDriveFileId.Replace("'", "''") + "',OneDriveFileID='" + oneDriveFileId.Replace("'", "''") + "', PrepSize=" + dblFileSize + ",PrepResult=0,Status=2,EncryptMethod=1,ProcessStage='2' Where SetNameID=" + lngSetID + "" + " And SubFolder='" + sSubFolderforCompress.Replace("'", "''") + "'" + " And (ProcessStage='0' OR ProcessStage='1') And StoreName='" + _filenameonly.Replace("'", "''") + "'";
                            }
                        }

                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - Update Query = " + sSql.ToString(), 0, 2);
                        }

                        int iccsql;
                        if (IsSQLTempDatabase)
                        {
                            // Execution works as on the destination path: a fresh SqlConnection
                            // for SQL Server, and for Access a loop that retries lock errors and
                            // closes the connection after every pass.
                            using (SqlConnection sqlconn = new SqlConnection(_ConnString))
                            {
                                sqlconn.Open();
                                sqlDBCmd.Connection = sqlconn;
                                sqlDBCmd.CommandText = sSql;

                                try
                                {
                                    thisLock = lockthis;
                                    lockTaken = false;
                                    try
                                    {
                                        Monitor.Enter(thisLock, ref lockTaken);

                                        iccsql = sqlDBCmd.ExecuteNonQuery();

                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                        {
                                            clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files : Update Result = " + iccsql.ToString(), 0, 2);
                                        }
                                    }

                                    finally
                                    {
                                        if (lockTaken)
                                        {
                                            Monitor.Exit(thisLock);
                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    if (exc.Message.ToString().ToLower().Contains("system resource exceeded") || exc.Message.ToString().ToLower().Contains("unspecified error") || exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sPrep_DBError = exc.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sPrep_DBError);
                                    }
                                    clsLog.WriteLog("[Debug Prep] - Copy_No_Enc_Comp_Files - Update Error = " + exc.ToString(), 0, 1);
                                }
                                sqlconn.Close();
                                sqlconn.Dispose();
                            }
                        }
                        else
                        {
                            int errCount = 0;
                            while (true)
                            {
                                if (oleDB.State != ConnectionState.Open)
                                {
                                    Initiate_TempDB_Connection();
                                }
                                oleDBCmd.Connection = oleDB;
                                oleDBCmd.CommandText = sSql;
                                try
                                {
                                    try
                                    {
                                        thisLock = lockthis;
                                        lockTaken = false;
                                        try
                                        {
                                            Monitor.Enter(thisLock, ref lockTaken);

                                            iccsql = oleDBCmd.ExecuteNonQuery();

                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                                            {
                                                clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files : Update Result = " + iccsql.ToString(), 0, 2);
                                            }
                                        }

                                        finally
                                        {
                                            if (lockTaken)
                                            {
                                                Monitor.Exit(thisLock);
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        if (exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            // errCount rises on each retry, so MDB_RETRY_COUNT
                                            // bounds the loop, and a lock that lasts ends it after
                                            // the last attempt.
                                            if (errCount < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                errCount++;
                                                continue;
                                            }

                                            clsLog.WriteLog("Excp(Copy_No_Enc_Comp_Files(DB)) - " + exc.ToString(), 0, 1);
                                        }
                                        else
                                        {
                                            if (exc.Message.ToString().ToLower().Contains("system resource exceeded") || exc.Message.ToString().ToLower().Contains("unspecified error") || exc.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sPrep_DBError = exc.Message.ToString();
                                                WriteBackupErrorinSessioninfo(sPrep_DBError);
                                            }

                                            clsLog.WriteLog("[Debug Prep] - Copy_No_Enc_Comp_Files - Update Error = " + exc.ToString(), 0, 1);
                                        }
                                    }
                                    break;
                                }
                                finally
                                {
                                    oleDB.Close();
                                    oleDB.Dispose();
                                }
                            }
                        }
                    }
                    catch (Exception ex) 
                    {
                        // Only the three known messages are reported here. Any other error that
                        // reaches this catch, including one thrown by Open, leaves no log line
                        // from this catch, and the method goes on to count the file as prepared.
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sPrep_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sPrep_DBError);
                        }
                    }
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {

                    clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: File Prepared = " + CompItem.OriginalName.ToString(), 0, 2);
                }

                try
                {
                    // When the source can no longer be read, the byte counters fall back to the
                    // compressed size. If that is 0 they use the original size, so progress still
                    // moves forward.
                    lngFileSizeComp = new FileInfo(CompItem.OriginalName.ToString()).Length;
                }
                catch
                {
                    // This fallback is the usual case for a plugin-produced source deleted earlier
                    // in this method, because the size read above then finds no file.
                    if (CompItem.CompressedSize > 0)
                    {
                        lngFileSizeComp = CompItem.CompressedSize;
                    }
                    else
                    {
                        // When OriginalSize is also 0, the totals stay unchanged for this file,
                        // but it is still counted as prepared below.
                        lngFileSizeComp = CompItem.OriginalSize;
                    }

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.OriginalSize = " + CompItem.OriginalSize.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - Copy_No_Enc_Comp_Files: CompItem.CompressedSize = " + CompItem.CompressedSize.ToString(), 0, 2);
                    }
                }

                // These three byte totals move together. Every prepared file must add the same
                // amount to each of them.
                mlngBytesPrepared = mlngBytesPrepared + lngFileSizeComp;
                lngBytesPrepared = lngBytesPrepared + lngFileSizeComp;
                lngCBytesPrepared += lngFileSizeComp;

                // A file downloaded for backup is only a temporary local copy, so it is removed
                // after being prepared. Delimon is used here so that paths longer than the
                // standard Windows limit can still be deleted.
                if (!string.IsNullOrEmpty(CompItem.OneDriveDownloadFileID))
                {
                    // Delete failures are swallowed, and the file still counts as prepared.
                    try
                    {
                        if (Delimon.Win32.IO.File.Exists(CompItem.OriginalName))
                        {
                            Delimon.Win32.IO.File.Delete(CompItem.OriginalName);
                        }
                    }
                    catch (Exception exp)
                    {

                    }
                }

                if (mcPrepSet != null)
                {
                    mcPrepSet.IncrementFilesPrepared();
                }

                // mlngFilesPrepared is a running count separate from the one on mcPrepSet. Its
                // value numbers the File Prepared log line: if it stood at 4, the line shows [5].
                mlngFilesPrepared++;
                clsLog.WriteLog("File Prepared-[CNoENoC] [FileName] = [" + mlngFilesPrepared.ToString() + "] " + CompItem.OriginalName.ToString(), 3, 3);

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - Backup Finished: [FilesPrepared] " + mcPrepSet.FilesPrepared.ToString() + " [BatchFilesProcessed] " + mcPrepSet.BatchFilesProcessed.ToString(), 0, 2);
                }

                // This runs once prepared plus not-prepared files reach the selected count. The
                // prepare and transfer timers are then armed and the scan state is cleared.
                if (mcPrepSet.FilesNotPrepared + mcPrepSet.FilesPrepared >= mlngFilesSelected)
                {
                    // With mlngFilesSelected at 10, nine prepared files and one not prepared add
                    // up to 10, so the block runs. Because the test is >=, it also runs on any
                    // later call once that total has been reached.
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - bTransTmr[Copy_No_Enc_Comp_Files] = true", 0, 2);
                    }

                    bPrepTmr = true;
                    bTransTmr = true;
                    bIsStartScan = false;
                    bIsMdbFileProcess = false;
                    // Only the second assignment remains, so the status left behind is "Ready".
                    PreprationStatus = "Completed";
                    PreprationStatus = "Ready";
                    clsLog.WriteLog("All files prepared.(Copy_No_Enc_Comp_Files)", 3, 2);
                }

                // PrepSubFolder records the subfolder of the last file that got this far. It is
                // set after the completion check, and only when the try finished without an
                // exception.
                PrepSubFolder = CompItem.SubFolder;
            }
            catch (Exception ex)
            {
                // A sharing violation is recorded as a zip exception for the file. The file is not
                // counted as not prepared here.
                if (ex.Message.Contains("The process cannot access the file"))
                {
                    // The item's FileCount is passed with a fixed reason text and the current
                    // time. This branch leaves the catalog row and the counters unchanged.
                    ZipFileException(CompItem.OriginalName.ToString(), CompItem.EncryptedName.ToString(), DateTime.Now, "The file item could not be opened for reading.", CompItem.FileCount);
                }
                else if (ex.Message.Contains("Cannot create a file when that file already exists"))
                {
                    // "Already exists" puts the item back in the queue: it is marked not in
                    // progress, the loaded count is lowered and a worker slot is freed, so it is
                    // picked up again later.
                    clsLog.WriteLog("Retrying compression of Open File: " + CompItem.OriginalName, 3, 2);
                    CompItem.InProgress = false;
                    mcPrepSet.DecrementFilesLoaded();
                    // The guard keeps currThreadCount from going below 0.
                    if (currThreadCount > 0)
                        currThreadCount--;
                }
                else
                {
                    // Only this last branch looks up the audit log and removes the catalog entry.
                    // The sharing-violation and already-exists branches above leave the catalog
                    // row as it is.
                    DataTable arrdt = new DataTable();
                    arrdt = null;
                    string ssql = "";

                    // intDBType 0 is the Access main database and 1 is SQL Server. Any other value
                    // leaves arrdt null, which is treated as "no audit entry".
                    if (intDBType == 0)
                    {
                        // The audit log is searched by the full source path in FileName, within
                        // the set given by SetID, not by the store name used in the catalog.
                        ssql = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And FileName='" + CompItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                    }
                    else if (intDBType == 1)
                    {
                        ssql = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + CompItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                    }

                    if (intDBType == 0)
                    {
                        // The audit lookup uses _ConnString_MainDB, a different connection string
                        // from the _ConnString used for the catalog statements.
                        arrdt = getDataforBatch_OLDB(ssql, "BackupAuditLog", _ConnString_MainDB);
                    }
                    else if (intDBType == 1)
                    {
                        arrdt = getDataforBatch_SQL(ssql, "BackupAuditLog", _ConnString_MainDB);
                    }

                    // An existing audit-log row means this file was already reported. It is then
                    // not counted as not prepared a second time, which keeps the completion check
                    // above from overshooting.
                    if (arrdt == null || arrdt.Rows.Count == 0)
                    {
                        // In multiprocessor mode this handler records no not-prepared count, no
                        // exception record and no skipped bytes, which matches the early return on
                        // the success path.
                        if (!Multiprocessor)
                        {
                               // lngExpCount, mlngFilesNotPrepared and lngSkippedBytes change only
                               // when no audit-log row exists and multiprocessor mode is off.
                               lngExpCount = lngExpCount + 1;

                             clsLog.WriteLog("WARN: " + ex.Message.ToString() + " for File: " + CompItem.OriginalName.ToString(), 0, 1);

                            // The exception record uses the full source path for both path
                            // arguments, together with the class-level Extension value.
                            WriteException(SetID, Extension.ToString(), CompItem.OriginalName.ToString(), CompItem.OriginalName.ToString(), "Error in copying files", 53);

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 7", 0, 2);
                            }

                            // This handler does not repeat the completion check. When the last
                            // file fails, the timers and status are therefore not set on this
                            // call.
                            mcPrepSet.IncrementFilesNotPrepared();


                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - VIII", 0, 2);
                            }

                            mlngFilesNotPrepared++;

                            clsLog.WriteLog("File not prepared-[NOENOC] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + CompItem.OriginalName.ToString(), 0, 4);
                            // Skipped bytes use the original size, because a failed file never
                            // produced a stored copy.
                            lngSkippedBytes = lngSkippedBytes + Convert.ToInt64(CompItem.OriginalSize.ToString());
                        }
                    }

                    // This line is written for every failure that reaches this branch, whether or
                    // not the audit log already listed the file.
                    clsLog.WriteLog("Exception during copying. " + ex.Message + " File:" + CompItem.OriginalName, 0, 2);

                    try
                    {
                        // arrdt is null here when intDBType matched neither database type. The
                        // NullReferenceException from Dispose is then absorbed by the empty catch.
                        arrdt.Dispose();
                    }
                    catch (Exception inEx)
                    {

                    }

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] Copy_No_Enc_Comp: Invoke RemoveCatalogEntry --> [SetID] " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + CompItem.OriginalName.ToString(), 0, 2);
                    }

                    clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[9] for SetID " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + CompItem.OriginalName.ToString(), 3, 2);

                    // The catalog entry is removed by its compressed name, and the item is flagged
                    // complete. This stops a failed file from staying in the queue or being
                    // catalogued as backed up.
                    RemoveCatalogEntry_StoreName(lngSetID, sSubFolderforCompress, CompItem.CompressedName);
                    CompItem.CompressComplete = true;
                }
            }
        }
        #endregion
        #endregion
    }
}
