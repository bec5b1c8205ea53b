/*
 * Hands one prepared cFile to a newly built xzip compressor and records the outcome on the item
 * and on the engine's counters. The method copies the transfer mode, paths, keys, log settings and
 * cloud credentials from engine fields onto the xzip instance and its static fields. It then picks
 * a destination from the encryption method and the split flag, and calls ProcessZip. Progress,
 * errors and completion come back through the six xzip events wired before setup. A false result
 * or a file-exists error releases the item and a thread slot; other setup errors go through the
 * audit-log check and the catalog cleanup.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Delimon.Win32.IO;
using Xceed.FileSystem;
using Xceed.Zip;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// CompressFiles_New
        /// 
        /// Compress Prepped files in the most recent version of the common BGUI dll
        /// 
        /// </summary>
        private void CompressFiles_New(cFile CompItem)
        {
            // Check it we're doing a prep and compress for NP only
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
            { clsLog.WriteLog("[Debug-Prep] - CompressFiles_New: Begin", 0, 2); }

            // Errors thrown during setup, such as from File.Move or Directory.CreateDirectory,
            // reach the outer catch at the end. Errors from the call to ProcessZip are caught by
            // the nested tries further down and never reach it.
            try
            {
                bool bret = false;
                // The prep set is created on first use because both failure paths below call
                // DecrementFilesLoaded or IncrementFilesNotPrepared on it.
                if (mcPrepSet == null)
                {
                    mcPrepSet = new cPrepSet();
                }

                //Initialize rbCompress.dll and its methods
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    // The debug lines here and throughout are written only when strNpLog is
                    // "Prep", "PrepP" or "True"; other values, including the "DB" family, skip
                    // them.
                    clsLog.WriteLog("[Debug-Prep] - Initialize rbCompress.dll and its methods", 0, 2);
                    clsLog.WriteLog("[Debug-Prep] - IsC2DTrans" + bIsC2DTrans.ToString(), 0, 2);
                    clsLog.WriteLog("[Debug-Prep] - IsLocalTrans" + bIsLocalTrans.ToString(), 0, 2);
                    clsLog.WriteLog("[Debug-Prep] - IsCloudTrans" + bIsCloudTrans.ToString(), 0, 2);
                    clsLog.WriteLog("[Debug-Prep] - IsServerTrans" + bIsServerTrans.ToString(), 0, 2);
                }


                // A fresh xzip is built on every call, so transfer flags left unset below keep
                // whatever default a new xzip has rather than values from a previous file.
                czip = new xzip();

                // Handlers are attached before ProcessZip runs so that progress, file exceptions,
                // completion and the encryption events raised during that call reach this engine.
                czip.zipprogressevent += new xzip.ZipProgess(ZipProgressEvent);
                czip.zipfileexception += new xzip.ZipFileException(ZipFileException);
                czip.zipfinished += new xzip.ZipComplete(ZipFinished);
                czip.encProgress += new xzip.EncryptInProgess(EncInProgress);
                czip.encError += new xzip.EncryptError(EncError);
                czip.encComplete += new xzip.EncryptComplete(EncFinished);

                // The swCompDB object is handed over only for the three "DB" modes; in every other
                // mode czip.swCompDB keeps its default.
                if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
                {
                    czip.swCompDB = swCompDB;
                }

                // Transfer mode
                if (bIsC2DTrans)
                {
                    // Every '/' is stripped from the subfolder before it is appended, so a
                    // SubFolder of "a/b" contributes "ab" to the path. The same stripping is used
                    // for the local, cloud and czip.SubFolder values below.
                    czip.TempPathLocation_C2D = AppendBS(TempPathLocation_C2D) + CompItem.SubFolder.Replace("/", "");
                    czip.IsC2DTrans = true;
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - IsC2DTrans=True", 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - TempPathLocation_C2D = " + TempPathLocation_C2D.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - CompItem.SubFolder = " + CompItem.SubFolder.ToString(), 0, 2);
                    }
                }
                // The C2D, local and cloud blocks are independent ifs, so more than one transfer
                // target can be configured on the same xzip.
                if (bIsLocalTrans)
                {
                    czip.LocalPath = AppendBS(LocalPath) + CompItem.SubFolder.Replace("/", "");
                    czip.IsLocalTrans = true;
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - IsLocalTrans=True", 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - LocalPath = " + LocalPath.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - CompItem.SubFolder = " + CompItem.SubFolder.ToString(), 0, 2);
                    }
                }

                if (bIsCloudTrans)
                {
                    czip.CloudPath = AppendBS(CloudPath) + CompItem.SubFolder.Replace("/", "");
                    czip.IsCloudTrans = true;
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - IsCloudTrans=True", 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - CloudPath = " + CloudPath.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - CompItem.SubFolder = " + CompItem.SubFolder.ToString(), 0, 2);
                    }
                }

                // Unlike the three flags above, IsServerTrans is copied whether it is true or
                // false.
                czip.IsServerTrans = bIsServerTrans;


                czip.SubFolder = CompItem.SubFolder.Replace("/", "");
                czip.IsMultiProcessor = Multiprocessor;
                czip.IsOneLocation = IsOneLocation;

                czip.OneDriveDownloadFileID = CompItem.OneDriveDownloadFileID;
                czip.OneDriveDownloadFile = CompItem.OneDriveDownloadFile;



                // The unstripped subfolder, slashes included, is kept in the engine field
                // PrepSubFolder.
                PrepSubFolder = CompItem.SubFolder;
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - CompItem.VssBackupRequired = " + CompItem.VssBackupRequired.ToString(), 0, 2);
                }

                // For an open file the snapshot copy is first moved to VssOriginalFilename and
                // that path is compressed. If the move throws, the outer catch handles it and
                // ProcessZip is never called.
                if (!CompItem.VssBackupRequired)
                {
                    czip.Source = CompItem.OriginalName;
                }
                else
                {
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - CompItem.VssBackupFile = " + CompItem.VssBackupFile.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - CompItem.VssOriginalFilename = " + CompItem.VssOriginalFilename.ToString(), 0, 2);
                        clsLog.WriteLog("[Debug-Prep] - CompItem.CompressedName = " + CompItem.CompressedName.ToString(), 0, 2);
                    }
                    System.IO.File.Move(CompItem.VssBackupFile, CompItem.VssOriginalFilename);
                    czip.Source = CompItem.VssOriginalFilename;
                }

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    clsLog.WriteLog("[Debug-Prep] - intEncryptMethod = " + intEncryptMethod.ToString(), 0, 2);
                    clsLog.WriteLog("[Debug-Prep] - CompItem.FileCount = " + CompItem.FileCount.ToString(), 0, 2);
                }
                czip.FileCount = CompItem.FileCount;

                // strDBName stays "" unless the item is split. Any exception while deriving it is
                // swallowed, and the name is left as it was.
                string strDBName = "";
                try
                {
                    if (CompItem.Split)
                    {
                        if (IsSQLTempDatabase)
                        {
                            strDBName = SqlTempDatabaseName;
                        }
                        else
                        {
                            // The transaction database name loses its last extension, so
                            // "Trans.mdb" becomes "Trans". A name with no '.' makes LastIndexOf
                            // return -1, and Substring then throws; the empty catch leaves
                            // strDBName as "".
                            strDBName = sActive_TransDB_Name.Substring(0, sActive_TransDB_Name.LastIndexOf('.'));
                        }
                    }
                }
                catch (Exception) { }

                // Encryption method 10 places unsplit output in the folder returned by
                // getDestinationPathOnlyCompression, creating it if missing. Other methods place
                // unsplit output directly under TempPath.
                if (intEncryptMethod == 10)
                {   // prep for prep and compress on
                    string strDest = getDestinationPathOnlyCompression(CompItem.SubFolder.Replace("/", ""));
                    if (!System.IO.Directory.Exists(strDest))
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[Debug-Prep] - Create Destination Location = " + strDest.ToString(), 0, 2);
                        }
                        System.IO.Directory.CreateDirectory(strDest);
                    }
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] - Compression TempPath = " + strDest.ToString(), 0, 2);
                    }

                    if (CompItem.Split)
                    {
                        // Split output goes to a per-database, per-category folder under TempPath
                        // and "split". With strDBName "Trans" and CatID 7, the folder name is
                        // "Trans-7", and CompressedName is appended after it. SplitTemp points at
                        // that same folder without the file name.
                        string strFolderName = strDBName + "-" + CompItem.CatID.ToString();
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("DESTINATION FILE NAME[1]  = " + strFolderName, 2, 2);
                        }
                        // In this split case strDest has still been created above, but the
                        // destination is built from TempPath rather than from strDest.
                        czip.Destination = AppendBS(TempPath) + AppendBS("split") + AppendBS(strFolderName) + CompItem.CompressedName;
                        czip.SplitTemp = AppendBS(TempPath) + AppendBS("split") + AppendBS(strFolderName);
                        clsLog.WriteLog("DESTINATION FILE NAME  = " + czip.Destination.ToString(), 0, 0);
                    }
                    else
                    {
                        czip.Destination = AppendBS(strDest) + CompItem.CompressedName;
                        clsLog.WriteLog("[Debug-Prep] - CompressFileNew [3] = " + czip.Destination, 0, 2);
                    }
                }
                else
                {
                    if (CompItem.Split)
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("DESTINATION FILE NAME[1]  = " + sActive_TransDB_Name.ToString(), 0, 2);
                        }
                        string strFolderName = strDBName + "-" + CompItem.CatID.ToString();
                        czip.Destination = AppendBS(TempPath) + AppendBS("split") + AppendBS(strFolderName) + CompItem.CompressedName;
                        czip.SplitTemp = AppendBS(TempPath) + AppendBS("split") + AppendBS(strFolderName);
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("DESTINATION FILE NAME  = " + czip.Destination.ToString(), 0, 2);
                        }
                    }
                    else
                    {
                        // With no split and a method other than 10, the archive is written
                        // straight into TempPath under CompressedName.
                        czip.Destination = AppendBS(TempPath) + CompItem.CompressedName;
                    }
                }


                // The password and hex key are passed as they stand. The debug block further down
                // logs only whether each is empty, never their values.
                czip.CompPassword = mUnsecurekey;
                czip.StrHexKey = strHexKey;
                czip.TempPathLocation = TempPathLocation;


                czip.intCompressionLevel = 1;
                // Only the value set second, CompressionLevel, remains on czip when ProcessZip
                // runs.
                czip.intCompressionLevel = CompressionLevel;
                czip.EncryptBytes = CompItem.OriginalSize;
                czip.EncryptMethod = intEncryptMethod;
                // Split items are stored without their folder path, while unsplit items keep it.
                if (CompItem.Split)
                {
                    czip.PreservePath = false;
                }
                else
                {
                    czip.PreservePath = true;
                }

                czip.BackupLog = strBackupLog;
                czip.SessionLog = strSessionLog;
                czip.ClientLogPath = strLogPath;
                czip.ClientVersion = strVersion;
                czip.NPLog = strNpLog; //Set to indicate when we're doing a Prep & Compress NP only Process
                czip.LogLevel = intLogLevel;
                czip.LogSize = clsLog.dblLogSize;
                czip.IsDrateRel = bDrateRel;
                czip.IsDifferential = bIsDifferential;

                // Only PatchType 2 gets an archive comment, built from strExtension and the
                // compressed name. Every other type gets an empty comment.
                if (CompItem.PatchType == 2)
                {
                    czip.Comment = AppendBS(strExtension) + CompItem.CompressedName;
                }
                else
                {
                    czip.Comment = "";
                }

                czip.LPathId = (long)CompItem.LongPathID;
                czip.LPathName = CompItem.LongPathName;

                // An item counts as a plugin backup exactly when its PluginName is neither null
                // nor empty.
                if (String.IsNullOrEmpty(CompItem.PluginName))
                {
                    czip.IsPluginBackup = false;
                }
                else
                {
                    czip.IsPluginBackup = true;
                }

                czip.ProcessStage = CompItem.ProcessStage;
                czip.IsOnlyEncryption = CompItem.IsOnlyEncryption;
                czip.BBOrigName = CompItem.BBOrigName;
                czip.FilenameForLog = CompItem.FilenameForLog;

                // These values are assigned through the xzip type rather than czip, so they are
                // static and shared by every xzip instance. They hold whatever the most recent
                // call assigned.
                xzip.catid = CompItem.CatID;
                xzip.bSplit = CompItem.Split;


                xzip.IsDropboxTransfer = IsDropboxTransfer;


                xzip.Dropbox_AccessKey = Dropbox_AccessKey;
                xzip.Dropbox_SecretKey = Dropbox_SecretKey;
                xzip.Dropbox_RedirectUri = Dropbox_RedirectUri;
                xzip.Dropbox_RefreshToken = Dropbox_RefreshToken;
                xzip.Dropbox_AccessToken = Dropbox_AccessToken;
                xzip.Dropbox_RetryCount = Dropbox_RetryCount;
                xzip.Dropbox_ChunkSize = Dropbox_ChunkSize;

                // Wasabi Transfer Details
                xzip.IsWasabiTransfer = IsWasabiTransfer;

                // S3 Transfer Details
                xzip.IsS3Transfer = IsS3Transfer;
                // The S3 credentials are copied regardless of IsS3Transfer, as are the Dropbox
                // settings above regardless of IsDropboxTransfer.
                xzip.rbAWSAccessKey = rbAWSAccessKey;
                xzip.rbAWSSecretKey = rbAWSSecretKey;
                xzip.rbAWSRegionEndpoint = rbAWSRegionEndpoint;
                xzip.rbAWSBucketName = rbAWSBucketName;

                // FTP Transfer details

                xzip.FtpUsernName = FtpUsernName;

                //GoogleDrive Transfer details
                xzip.IsGoogleDriveTransfer = IsGoogleDriveTransfer;
                // The Google Drive settings are likewise copied whatever IsGoogleDriveTransfer
                // holds.
                xzip.GoogleDriveJasonName = GoogleDriveJasonName;
                xzip.GoogleDriveRootFolderID = GoogleDriveRootFolderID;


                //OneDrive Transfer details 
                xzip.IsOneDriveTransfer = IsOneDriveTransfer;


                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                {
                    // These two lines log the item's original and compressed names, not the full
                    // czip.Source and czip.Destination paths built above.
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.Source - " + CompItem.OriginalName.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.Destination - " + CompItem.CompressedName.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.TempPath - " + TempPath.ToString(), 0, 2);
                    // Secrets are masked here: "(none)" for a null or empty value, "****"
                    // otherwise.
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.CompPassword - " + (String.IsNullOrEmpty(mUnsecurekey) ? "(none)" : "****"), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.StrHexKey - " + (String.IsNullOrEmpty(strHexKey) ? "(none)" : "****"), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.TempPathLocation - " + TempPathLocation.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.EncryptMethod - " + intEncryptMethod.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.ClientLogPath - " + strLogPath.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.NPLog - " + strNpLog.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.LogLevel - " + intLogLevel.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.LogSize - " + clsLog.dblLogSize.ToString(), 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: CompItem.PluginName - " + CompItem.PluginName, 0, 2);
                    clsLog.WriteLog("[DEBUG] CompressFile-New: czip.IsPluginBackup - " + czip.IsPluginBackup.ToString(), 0, 2);
                }

                // The outer try only logs. Anything thrown by the failure handling below, such as
                // from DecrementFilesLoaded, is written to the log and does not reach the setup
                // catch.
                try
                {
                    try
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[DEBUG] compression File-New   Invokce czip.ProcessZip()", 0, 2);
                        }
                        // ProcessZip reports success as its bool result. An exception from it is
                        // turned into false, so both kinds of failure take the same path below.
                        bret = czip.ProcessZip();
                    }
                    catch (Exception e)
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[DEBUG] compression File-New   Error in czip.ProcessZip() : " + e.Message.ToString(), 0, 1);
                        }
                        bret = false;
                    }
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[DEBUG] compression File-New   bret= " + bret.ToString(), 0, 2);
                    }

                    // On failure the item is marked as not in progress, the loaded-file count is
                    // reduced, and one thread slot is given back. The thread count never goes
                    // below zero.
                    if (!bret)
                    {
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                        {
                            clsLog.WriteLog("[DEBUG] Retrying compression of Open File-New: " + CompItem.OriginalName, 0, 2);
                        }
                        CompItem.InProgress = false;
                        mcPrepSet.DecrementFilesLoaded();
                        if (currThreadCount > 0)
                        {
                            currThreadCount--;
                        }
                    }
                }
                catch (Exception e)
                {
                    clsLog.WriteLog("[Debug-Prep] - CompressFiles_New: bret [Error]--> " + e.Message.ToString(), 0, 1);
                }
            }
            catch (Exception ex)
            {
                // An error whose message contains this text, such as one the File.Move above can
                // raise when the target name already exists, gets the same release steps as a
                // false ProcessZip result. It is not counted as an exception.
                if (ex.Message.Contains("Cannot create a file when that file already exists"))
                {
                    clsLog.WriteLog("Retrying compression of Open File: " + CompItem.OriginalName, 3, 2);
                    CompItem.InProgress = false;
                    mcPrepSet.DecrementFilesLoaded();
                    if (currThreadCount > 0)
                    {
                        currThreadCount--;
                    }
                }
                else
                {
                    // Any other setup error is handled below. The audit log is searched for this
                    // file in the current set, and the file is counted as not prepared only when
                    // no audit row is found.
                    DataTable dtAudit = new DataTable();
                    dtAudit = null;
                    string strSQL = "";
                    if (intDBType == 0)
                    {
                        // Single quotes in the file name are doubled so the name stays one SQL
                        // string literal; "O'Neil" becomes 'O''Neil'. The intDBType 1 query adds
                        // the N prefix for a Unicode literal.
                        strSQL = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And FileName='" + CompItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                    }
                    else if (intDBType == 1)
                    {
                        strSQL = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + SetID + " And [FileName] = N'" + CompItem.OriginalName.Replace("'", "''") + "'  ORDER BY [ID]";
                    }

                    // Only intDBType 0 and 1 run a query. For any other value dtAudit stays null,
                    // which the check below treats the same as no rows.
                    if (intDBType == 0)
                    {
                        dtAudit = getDataforBatch_OLDB(strSQL, "BackupAuditLog", _ConnString_MainDB);
                    }
                    else if (intDBType == 1)
                    {
                        dtAudit = getDataforBatch_SQL(strSQL, "BackupAuditLog", _ConnString_MainDB);
                    }

                    if (dtAudit == null || dtAudit.Rows.Count <= 0)
                    {
                        // The failure is counted and reported only when the engine is not
                        // multiprocessor. In multiprocessor mode these counters and the
                        // WriteException call are skipped.
                        if (!Multiprocessor)
                        {
                            lngExpCount++;
                            clsLog.WriteLog("WARN: " + ex.Message.ToString() + " for File: " + CompItem.OriginalName.ToString(), 0, 1);
                            WriteException(SetID, Extension.ToString(), CompItem.OriginalName.ToString(), CompItem.OriginalName.ToString(), "Exception during preparation.", 528L);
                            clsLog.WriteLog("Exception during compression.[CFNew] " + ex.Message + " File:" + CompItem.OriginalName, 3, 2);
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 6", 0, 2);
                            }
                            mcPrepSet.IncrementFilesNotPrepared();
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                            {
                                clsLog.WriteLog("[Debug-Prep] - mlngFilesNotPrepared+1 - VII", 0, 2);
                            }
                            // mlngFilesNotPrepared is raised alongside the prep set's own count,
                            // and the new total is written into the log line that follows.
                            mlngFilesNotPrepared++;
                            clsLog.WriteLog("File not prepared-[Comp] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + CompItem.OriginalName.ToString(), 0, 4);
                            // The file's original size is added to the skipped bytes by converting
                            // it to text and then parsing it back as a 64-bit integer.
                            lngSkippedBytes += Convert.ToInt64(CompItem.OriginalSize.ToString());
                        }
                    }

                    try
                    {
                        // Dispose is wrapped so that a null table, left when no query ran, cannot
                        // throw out of this catch block.
                        dtAudit.Dispose();
                    }
                    catch (Exception) { }

                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True")
                    {
                        clsLog.WriteLog("[Debug-Prep] EncError: Invoke CompressFile_New --> [SetID] " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + CompItem.OriginalName.ToString(), 0, 2);
                    }
                    clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[7] for SetID " + lngSetID.ToString() + " [SubFolder] " + sSubFolderforCompress.ToString() + " [FileName] " + CompItem.OriginalName.ToString(), 3, 2);
                    // The catalog entry is removed by compressed name, using the engine fields
                    // lngSetID and sSubFolderforCompress rather than the item's own subfolder.
                    RemoveCatalogEntry_StoreName(lngSetID, sSubFolderforCompress, CompItem.CompressedName);

                    // The compressexception event fires only when the item is neither VSS-required
                    // nor VSS-finished. The try swallows any failure, including having no handler
                    // attached.
                    if (!CompItem.VssBackupRequired && !CompItem.VssBackupFinished)
                    {
                        clsLog.WriteLog("[DEBUG] Not an open file, so increment files not prepared.", 3, 2);
                        try
                        {
                            compressexception.Invoke(CompItem.OriginalName, CompItem.CompressedName, CompItem.ModDate.ToString(), ex.Message);
                        }
                        catch (Exception) { }
                    }
                    // On this path the item is marked complete even though it was not compressed.
                    // The file-exists branch above leaves it incomplete.
                    CompItem.CompressComplete = true;
                }
            }
        }
    }
}
