/*
 * Finds catalog entries of the current backup set whose source file is gone or no longer selected,
 * and removes their stored copies before dropping their catalog rows.
 * get_Files_For_Purge_If_Deleted loads candidate names, tests each with check_If_File_Deleted and
 * then check_If_File_Unmarked, and hands eligible names to get_File_Versions_Info.
 * purge_All_Versions walks lstFileVersions, sets the instance's cloud credential fields for each
 * version from gDriveList, and calls the DeleteFileFrom* helpers, which copy those fields into
 * static properties of velreVelPlugins.velreVelPlugin before calling it. The loops share
 * BackupProgressStatus, sw1 and MAX_Limit_Exceeded, so a cancel or time-out in one loop also ends
 * the loops that enclose or follow it. check_Eligible applies the keep-versions, keep-sets and
 * keep-days rules to a version count.
 */
using System;
using System.Linq;
using System.Data;
using Delimon.Win32.IO;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        #region methods

        /// <summary>
        /// Builds the candidate list into the shared lstFiles field and checks each entry against
        /// the file system and the backup selection. Every failure is logged and swallowed, so
        /// callers get no error signal. An exception thrown while building the list leaves lstFiles
        /// as it was before the call.
        /// </summary>
        private void get_Files_For_Purge_If_Deleted()
        {
            try
            {
                log.WriteLog("calling get_Files_For_Purge_If_Deleted()...", LOG3, DEBUG_LOG, "SP");

                String Query = "";

                // On SQL Server with stored procedures turned on, the list comes from the stored
                // procedure and the SQL text below is not built.
                if (DBConn.DB_Type == (int)eSQLType.eSQLServer && DBConn.IsStoredProcedure) {
                    lstFiles = get_Files_For_Purge_If_Deleted_Stored_Procedure(BackupSet_Info.SetNameID, BackupSet_Info.Extension);
                }
                else {

                    // Both branches build the same text. It selects status-2 rows of this set
                    // whose FILENAME has no status-2 row carrying the set's extension, and
                    // SKIP_ALL_PLUGIN_FILES filters out plugin entries. GROUP BY removes duplicate
                    // name and long-path pairs, and the LEFT JOIN leaves LPFilename null when no
                    // Longpaths256 row matches. Single quotes in the extension are doubled to keep
                    // the literal valid, so it's becomes it''s. A null extension compares against
                    // an empty string.
                    if (DBConn.DB_Type == 0)
                        Query = " SELECT C.[Filename], (L.[SourceFolder] + '\\' + L.[SourceFile]) AS LPFilename " +
                               " FROM [Catalog] C " +
                               " LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID " +
                               " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[FILENAME] NOT IN " +
                               "(SELECT SC.[FILENAME] FROM [CATALOG] SC " +
                               " WHERE (SC.[Status] = 2) AND SC.SetNameID = " + BackupSet_Info.SetNameID + " AND SC.[EXTENSION] = '" + (BackupSet_Info.Extension ?? "").Replace("'", "''") + "') AND " +
                               SKIP_ALL_PLUGIN_FILES +
                               " GROUP BY C.[FILENAME], (L.[SourceFolder] + '\\' + L.[SourceFile])";
                    else
                        Query = " SELECT C.[Filename], (L.[SourceFolder] + '\\' + L.[SourceFile]) AS LPFilename " +
                               " FROM [Catalog] C " +
                               " LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID " +
                               " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[FILENAME] NOT IN " +
                               "(SELECT SC.[FILENAME] FROM [CATALOG] SC " +
                               " WHERE (SC.[Status] = 2) AND SC.SetNameID = " + BackupSet_Info.SetNameID + " AND SC.[EXTENSION] = '" + (BackupSet_Info.Extension ?? "").Replace("'", "''") + "') AND " +
                               SKIP_ALL_PLUGIN_FILES +
                               " GROUP BY C.[FILENAME], (L.[SourceFolder] + '\\' + L.[SourceFile])";

                    // The full query is written to the debug log before it runs.
                    log.WriteLog("QUERY     :" + Query, LOG3, DEBUG_LOG, "SP");
                    // In this branch the list comes from RBSyncPurgeDAL.get_List, which runs the
                    // SQL text built above.
                    lstFiles = RBSyncPurgeDAL.get_List(Query);
                }

                // A null list ends the method quietly, and an empty list only logs its count of 0.
                if (lstFiles != null) {
                    log.WriteLog("COUNT     : " + lstFiles.Count, LOG3, DEBUG_LOG, "SP");
                    if (lstFiles.Count > 0) {
                        foreach (Files_List flLst in lstFiles) {

                            // Cancel is matched case-insensitively, because ToUpper makes "cancel"
                            // and "Cancel" stop the loop as well.
                            if (!String.IsNullOrEmpty(this.BackupProgressStatus)) {
                                if (this.BackupProgressStatus.ToUpper() == "CANCEL") {
                                    break;
                                }
                            }

                            //check whether total time limit reached
                            if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                            {
                                // The limit applies only when PurgeMinutes is above zero, and it
                                // is checked against the stopwatch sw1 for the whole run. With
                                // PurgeMinutes 30, an elapsed 29.9 minutes continues and 30.0
                                // stops. The flag it sets stays set, so the outer loops stop too.
                                TimeSpan ts = sw1.Elapsed;
                                if (BackupSetUp_INI_Info.PurgeMinutes <= ts.TotalMinutes)
                                {
                                    log.WriteLog("PurgeMinutes limit reached.(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
                                    MAX_Limit_Exceeded = true;
                                    break;
                                }
                            }

                            // The flag may already be set by an earlier loop or by
                            // check_If_File_Unmarked in a previous iteration. That call breaks
                            // only its own row loop, and this line then ends the file loop.
                            if (MAX_Limit_Exceeded)
                                break;

                            // The inner try keeps one bad file from ending the loop. Its error is
                            // logged and the next file is processed.
                            try {

                                string sFileName = "";
                                bool bIsEligible = false;
                                // The joined long path is preferred, because Filename alone may
                                // not hold the full path when a Longpaths256 row exists.
                                if (!string.IsNullOrEmpty(flLst.LPFilename))
                                    sFileName = flLst.LPFilename; //long path name
                                else
                                    sFileName = flLst.Filename; //filename

                                log.WriteLog("PIfD-NAME :" + sFileName, LOG3, DEBUG_LOG, "SP");
                                // The existence test runs first. The selection check, which
                                // queries the database, runs only for files that still exist, and
                                // a missing file is eligible whatever its selection state.
                                if (check_If_File_Deleted(sFileName)) {
                                    log.WriteLog("File is deleted/renamed", LOG3, DEBUG_LOG, "SP");
                                    bIsEligible = true;
                                }
                                else if (check_If_File_Unmarked(sFileName)) {
                                    log.WriteLog("File is unmarked/excluded", LOG3, DEBUG_LOG, "SP");
                                    bIsEligible = true;
                                }

                                // Nothing is deleted here. An eligible name is passed to
                                // get_File_Versions_Info with true as its second argument, and a
                                // file that fails both tests is skipped.
                                if (bIsEligible)
                                    get_File_Versions_Info(sFileName, true);
                            }
                            catch (Exception ex) {
                                log.WriteLog("Excp(get_Files_For_Purge_If_Deleted) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                log.WriteLog("Excp(get_Files_For_Purge_If_Deleted) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Returns true only when File.Exists reports the path missing. If the check throws, the
        /// result stays false, so an unreadable path counts as present and the file is not purged
        /// for being deleted.
        /// </summary>
        private bool check_If_File_Deleted(string sFilepath)
        {
            bool bDeleted = false;

            try
            {
                log.WriteLog("calling check_If_File_Deleted()...", LOG3, DEBUG_LOG, "SP");
                // An empty or null path reaches File.Exists unchanged; any exception it throws
                // goes to the catch below.
                if (!File.Exists(sFilepath))
                    bDeleted = true;
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(check_If_File_Deleted) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
            return bDeleted;
        }

        /// <summary>
        /// Starts from "unmarked", so a file matched by no row or an empty table returns true and
        /// leaves the file eligible. An exception outside the inner try blocks returns false, so the
        /// file is kept rather than purged. Otherwise only a matching row can set the result to false.
        /// </summary>
        private bool check_If_File_Unmarked(string sFilepath)
        {
            // Only a matching type-2 or type-3 row with status 2 can turn this to false. A
            // status-1 match keeps it true, and so does any other status.
            bool bUnmarked = true;

            try
            {
                log.WriteLog("calling check_If_File_Unmarked()...", LOG3, DEBUG_LOG, "SP");
                DataTable dtBSInfo = new DataTable();

                // The four special FilePath markers are excluded, so only real file and folder
                // rows are compared. The ORDER BY sets which row is seen first, and because the
                // loop stops at the first match with status 1 or 2, that row decides the result.
                string Query = "SELECT [ID], [FilePath], [FileName], [FileExt], [Type], [Status] " +
                               "FROM BackupSet " +
                               "WHERE SetNameID = " + BackupSet_Info.SetNameID + 
                               " AND [FilePath] <> 'USER_TYPE' " +
                               "AND [FilePath] <> 'ADDED_PLUGINS' " +
                               "AND [FilePath] <> 'HKEY_CLASSES_ROOT' " +
                               "AND [FilePath] <> 'WILDCARDS' " +
                               " ORDER BY [FilePath], [FileName], [Type]";

                log.WriteLog("QUERY     :" + Query, LOG3, DEBUG_LOG, "SP");
                // The second argument names the returned table "Marked".
                dtBSInfo = RBSyncPurgeDAL.get_Data(Query, "Marked");
                // Rows.Count is read before the null test below, so a null table throws here and
                // is caught by the outer handler, which returns false.
                log.WriteLog("Marked Count - " + dtBSInfo.Rows.Count, LOG3, DEBUG_LOG, "SP");

                if (dtBSInfo != null)
                {
                    if (dtBSInfo.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtBSInfo.Rows.Count; i++)
                        {
                            // A cancel or time-limit break here exits with bUnmarked still true,
                            // since every earlier break comes from a decided match. An interrupted
                            // scan therefore reports the file as unmarked.
                            if (!string.IsNullOrEmpty(this.BackupProgressStatus))
                            {
                                if (this.BackupProgressStatus.ToUpper() == "CANCEL")
                                {
                                    break;
                                }
                            }

                            //check whether total time limit reached
                            if (BackupSetUp_INI_Info.PurgeMinutes > 0) {
                                TimeSpan ts = sw1.Elapsed;
                                if (BackupSetUp_INI_Info.PurgeMinutes <= ts.TotalMinutes) {
                                    log.WriteLog("PurgeMinutes limit reached.(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
                                    MAX_Limit_Exceeded = true;
                                    break;
                                }
                            }

                            if (MAX_Limit_Exceeded)
                                break;
                            
                            // DBNull columns become empty strings, so the comparisons below see ""
                            // rather than throwing on a null value.
                            String sFilePath = Convert.ToString(dtBSInfo.Rows[i]["FilePath"] == DBNull.Value ? "" : Convert.ToString(dtBSInfo.Rows[i]["FilePath"]));
                            String sFileName = Convert.ToString(dtBSInfo.Rows[i]["FileName"] == DBNull.Value ? "" : Convert.ToString(dtBSInfo.Rows[i]["FileName"]));

                            String sType = Convert.ToString(dtBSInfo.Rows[i]["Type"] == DBNull.Value ? "" : Convert.ToString(dtBSInfo.Rows[i]["Type"]));
                            String sStatus = Convert.ToString(dtBSInfo.Rows[i]["Status"] == DBNull.Value ? "" : Convert.ToString(dtBSInfo.Rows[i]["Status"]));
                            
                            // Type is compared as text, so only the exact strings "3" and "2" are
                            // handled; rows of any other type are passed over.
                            log.WriteLog("sType - " + sType, LOG3, DEBUG_LOG, "SP");
                            // Type "3" rows name a single file. AppendBS(FilePath) joined with
                            // FileName must equal the candidate path exactly, and C# string == is
                            // ordinal and case-sensitive.
                            if (sType == "3") {
                                try {
                                    String sBS_Filepath = AppendBS(sFilePath) + sFileName;
                                    log.WriteLog("sBS_Filepath - " + sBS_Filepath, LOG3, DEBUG_LOG, "SP");
                                    log.WriteLog("sFilepath - " + sFilepath, LOG3, DEBUG_LOG, "SP");

                                    if (sBS_Filepath == sFilepath)
                                    {
                                        // Status "1" means excluded and "2" means included. A
                                        // matching row with any other status is ignored and the
                                        // scan goes on.
                                        if (sStatus == "1")
                                        {
                                            log.WriteLog("File is unmarked(excluded) - " + sFilepath, LOG3, DEBUG_LOG, "SP");
                                            bUnmarked = true;
                                            break;
                                        }
                                        else if (sStatus == "2")
                                        {
                                            log.WriteLog("File is marked(included) - " + sFilepath, LOG3, DEBUG_LOG, "SP");
                                            bUnmarked = false;
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An error on one row is logged and the loop moves to the next
                                    // row.
                                    log.WriteLog("Excp(check_If_File_Unmarked) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                                }
                            }
                            else if (sType == "2")//folder
                            {
                                // compare folder path
                                try
                                {
                                    String sBS_Folder = AppendBS(sFilePath) + sFileName;
                                    // The parent folder is everything before the last backslash,
                                    // so C:\Data\Sub\a.txt gives C:\Data\Sub. A path with no
                                    // backslash makes LastIndexOf return -1, Substring throws, and
                                    // the inner catch skips that row.
                                    String sF_Folder = sFilepath.Substring(0, sFilepath.LastIndexOf("\\"));
                                    log.WriteLog("sBS_Folder - " + sBS_Folder, LOG3, DEBUG_LOG, "SP");
                                    log.WriteLog("sF_Folder - " + sF_Folder, LOG3, DEBUG_LOG, "SP");

                                    // The match is a substring test on whole folder names, not a
                                    // prefix test. A stored "C:\Data" matches "C:\Data" and
                                    // "C:\Data\Sub", but not "C:\Data2".
                                    if (sBS_Folder.Length <= sF_Folder.Length && (sF_Folder + "\\").Contains(sBS_Folder.TrimEnd('\\') + "\\"))
                                    {
                                        // This is reached only when the folder rule covers the
                                        // file's parent folder.
                                        log.WriteLog("Case - 1", LOG3, DEBUG_LOG, "SP");
                                        if (sStatus == "1")
                                        {
                                            log.WriteLog("Folder is unmarked(excluded) - " + sFilepath, LOG3, DEBUG_LOG, "SP");
                                            bUnmarked = true;
                                            break;
                                        }
                                        else if (sStatus == "2")
                                        {
                                            log.WriteLog("Folder is marked(included) - " + sFilepath, LOG3, DEBUG_LOG, "SP");
                                            bUnmarked = false;
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failed folder comparison is logged and the loop moves to
                                    // the next row.
                                    log.WriteLog("Excp(check_If_File_Unmarked) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(check_If_File_Unmarked) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                // A failed query or a null table sets the result to false, so the file counts as
                // still selected and is not purged through this check.
                bUnmarked = false;
            }
            return bUnmarked;
        }

        /// <summary>
        /// Purges every entry in lstFileVersions. Split versions are removed piece by piece through
        /// Split_Data, and unsplit versions as one stored file. The order for each item is cloud
        /// deletes, then the FTP server, then other locations, then catalog or split-data rows.
        /// Cloud results are ignored, while a failed server purge leaves the catalog row in place.
        /// </summary>
        private void purge_All_Versions()
        {
            try
            {
                log.WriteLog("calling purge_All_Versions()...", LOG3, DEBUG_LOG, "SP");

                int iRecordCount = 0;
                // Patch_CatID is a shared field and is reset to 0 before the loop.
                Patch_CatID = 0;
                
                for (int i = 0; i < lstFileVersions.Count; i++)
                {
                    iRecordCount++;

                    if (!string.IsNullOrEmpty(this.BackupProgressStatus))
                    {
                        if (this.BackupProgressStatus.ToUpper() == "CANCEL")
                        {
                            break;
                        }
                    }

                    //check whether total time limit reached
                    if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                    {
                        TimeSpan ts = sw1.Elapsed;
                        if (BackupSetUp_INI_Info.PurgeMinutes <= ts.TotalMinutes)
                        {
                            log.WriteLog("PurgeMinutes limit reached.(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
                            MAX_Limit_Exceeded = true;
                            break;
                        }
                    }

                    if (MAX_Limit_Exceeded)
                        break;

                    try
                    {
                        // Every credential field and transfer flag is cleared for each version, so
                        // a version with no cloud target cannot reuse the previous version's S3,
                        // Google Drive or Dropbox settings.
                        rbAWSAccessKey = "";
                        rbAWSSecretKey = "";
                        rbAWSBucketName = "";
                        rbAWSRegionEndpoint = "";

                        GoogleDriveRootFolderID = "";
                        GoogleDriveJasonName = "";
  
                        OneDriveFileID = "";
                        GoogleDriveFileID = "";

                        Dropbox_AccessKey = "";
                        Dropbox_SecretKey = "";
                        Dropbox_RedirectUri = "";
                        Dropbox_AccessToken = "";
                        Dropbox_RefreshToken = "";

                        IsS3Transfer = false;
                        IsGoogleDriveTransfer = false;
                        IsOneDriveTransfer = false;
                        IsDropboxTransfer = false;

                        // CloudBackupLocation is read as position flags. A '1' at index 0 or 3
                        // selects S3, index 1 Google Drive, index 2 OneDrive and index 4 Dropbox.
                        // For "01001", Google Drive and Dropbox are selected. A string shorter
                        // than five characters makes Substring throw, and the empty catch keeps
                        // the flags set up to that point.
                        String CloudBackupLocation = lstFileVersions[i].CloudBackupLocation;
                        int iS3ID = lstFileVersions[i].S3ID;
                        int iODID = lstFileVersions[i].ODID;
                        int iGDID = lstFileVersions[i].GDID;
                        int iDBXID = lstFileVersions[i].DBXID;
                        OneDriveFileID = lstFileVersions[i].OneDriveFileID;
                        GoogleDriveFileID = lstFileVersions[i].GoogleDriveFileID;
                        
                        if (!String.IsNullOrEmpty(CloudBackupLocation))
                        {
                            //S3
                            if (CloudBackupLocation.Substring(0, 1) == "1" || CloudBackupLocation.Substring(3, 1) == "1")
                            {
                                IsS3Transfer      = true;
                                // gDriveList is searched by CloudID. If no entry matches, objgD is
                                // null and the next line throws, so the empty catch leaves
                                // IsS3Transfer true with the credentials still blank.
                                gDrive_Info objgD = gDriveList.FirstOrDefault(obj => obj.CloudID == iS3ID);
                                rbAWSAccessKey    = objgD.AccessKey;
                                rbAWSSecretKey    = objgD.SecretKey;
                                rbAWSBucketName   = objgD.BucketName;
                                rbAWSRegionEndpoint = objgD.Region;
                                FtpUsernName = FtpUsernName;
                            }

                            //GD
                            if (CloudBackupLocation.Substring(1, 1) == "1")
                            {
                                IsGoogleDriveTransfer       = true;
                                gDrive_Info objgD           = gDriveList.FirstOrDefault(obj => obj.CloudID == iGDID);
                                GoogleDriveRootFolderID     = objgD.RootFolder;
                                // The token file name is built from the cloud ID, so ID 7 gives
                                // "7_token.json". DeleteFileFromGoogleDrive passes it to the
                                // plugin.
                                GoogleDriveJasonName = iGDID + "_token.json";
                            }

                            //OD
                            if (CloudBackupLocation.Substring(2, 1) == "1")
                            {
                                // This flag is set without loading any credentials. Here it only
                                // counts toward the any-cloud test further down.
                                IsOneDriveTransfer = true;
                            }

                            //DBX
                            if (CloudBackupLocation.Substring(4, 1) == "1")
                            {
                                // Dropbox uses its own CloudID, iDBXID. Its keys, redirect URI and
                                // both tokens are copied for DeleteFileFromDropbox to hand on to
                                // the plugin.
                                IsDropboxTransfer = true;
                                gDrive_Info objgD = gDriveList.FirstOrDefault(obj => obj.CloudID == iDBXID);
                                Dropbox_AccessKey = objgD.AccessKey;
                                Dropbox_SecretKey = objgD.SecretKey;
                                Dropbox_RedirectUri = objgD.Dropbox_RedirectUri;
                                Dropbox_AccessToken = objgD.Dropbox_AccessToken;
                                Dropbox_RefreshToken = objgD.Dropbox_RefreshToken;
                            }
                        }
                    }
                    catch (Exception)
                    {
                       
                    }

                    // Split versions are stored as several pieces, listed in Split_Data under the
                    // version's CatID. Each piece is purged on its own.
                    if (lstFileVersions[i].Bsplit)
                    {
                        try
                        {
                            string sStoreName = "";
                            long lngSplitSize = 0;
                            long lngCatID = lstFileVersions[i].CatID;
                            string sSubFolder = lstFileVersions[i].Subfolder;
                            long split_count = 0;
                            string sLocation = lstFileVersions[i].BackupLocation;
                            long iLPathid = lstFileVersions[i].LPathID;
                            
                            string sStorename = lstFileVersions[i].Storename;
                            string sFilename = "";
                            // LPathID 0 means no long-path row exists, so the plain Filename is
                            // used as the cloud-side original name.
                            if (iLPathid == 0)
                                sFilename = lstFileVersions[i].Filename;
                            else
                                sFilename = lstFileVersions[i].LPFilename;

                            // The query text is built even when the stored-procedure path is
                            // taken, but it is only run in the else branch. CatID is a long, so it
                            // is placed directly into the text.
                            String Query = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + lngCatID;
                            DataTable objSD = new DataTable();
                            if (DBConn.DB_Type == (int)eSQLType.eSQLServer && DBConn.IsStoredProcedure) {
                                objSD = Get_Data_Split_Data_Stored_Procedure(lngCatID);
                            }
                            else
                            {
                                log.WriteLog("[examine_File] Split : QUERY " + Query, LOG3, DEBUG_LOG, "SP");
                                objSD = RBSyncPurgeDAL.get_Data(Query, "Split_Data");
                            }
                            
                            // A null or empty Split_Data result skips the whole piece loop and the
                            // catalog step, so the version stays in the catalog.
                            if (objSD != null && objSD.Rows.Count > 0)
                            {
                                for (int j = 0; j < objSD.Rows.Count; j++)
                                {
                                    // SplitSize goes through Convert.ToInt64, so a DBNull or
                                    // non-numeric value throws. The outer catch then abandons this
                                    // version's remaining pieces.
                                    sStoreName = objSD.Rows[j]["StoreName"].ToString();
                                    lngSplitSize = Convert.ToInt64(objSD.Rows[j]["SplitSize"]);

                                    try
                                    {
                                        //we need not connect to Cloud if check box is unchecked
                                        if ((IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer))
                                        {
                                            // Each piece has its own Google Drive and OneDrive
                                            // IDs, so the shared GoogleDriveFileID set earlier
                                            // from the version is overwritten here.
                                            GoogleDriveFileID = objSD.Rows[j]["GoogleDriveFileID"].ToString();
                                            OneDriveFileID = objSD.Rows[j]["OneDriveFileID"].ToString();

                                            if (IsS3Transfer) {
                                                bool bSuccess = DeleteFileFromAWSS3(sStoreName, sSubFolder, sFilename);
                                            }

                                            if (IsGoogleDriveTransfer)
                                            {
                                                bool bSuccess = DeleteFileFromGoogleDrive(GoogleDriveFileID, "", sStoreName, sFilename);
                                            }

                                            //Dropbox
                                            if (IsDropboxTransfer)
                                            {
                                                bool bSuccess = DeleteFileFromDropbox(sStoreName, sSubFolder, sFilename);
                                            }
                                        }
                                    }
                                    catch (Exception exCloud)
                                    {
                                    }

                                    log.WriteLog("STORENAME : " + lstFileVersions[i].Storename, LOG0, DEBUG_LOG, "SP");
                                    // Slashes are removed from the subfolder, so "/abc/" becomes
                                    // "abc". Repeating this for every piece leaves the value
                                    // unchanged after the first piece.
                                    sSubFolder = sSubFolder.Replace("/", "");
                                    log.WriteLog("PURGE FILE: Ext(" + sSubFolder + "); ID(" + lngCatID + "); SN(" + sStoreName + ")", LOG0, DEBUG_LOG, "SP");

                                    try
                                    {
                                        // One FTPClient is created on first use and then reused
                                        // for every later piece and version.
                                        if (objFtp == null)
                                            objFtp = new FTPClient();

                                        // Only a successful server purge leads to the
                                        // other-location purge and removal of the piece's
                                        // Split_Data row, and only then does split_count grow.
                                        if (objFtp.Sync_FTP(sSubFolder, sStoreName, lngSplitSize, false, IsRenameInSync, SyncRenamePrefix))
                                        {
                                            if (!Is_OnlyServer)
                                            {
                                                // An empty location or "1000" skips
                                                // Purge_File_In_Other_Locations and only logs a
                                                // message.
                                                if (!string.IsNullOrEmpty(sLocation) && sLocation != "1000")//local/network/both
                                                {
                                                    Purge_File_In_Other_Locations(sLocation, sSubFolder, sStoreName);
                                                }
                                                else
                                                    log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                            }
                                            
                                            Remove_Split_Data_Entry(lngCatID, sStoreName);
                                            split_count++;
                                        }
                                        else
                                            log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                    }
                                    catch (Exception ex) {
                                        log.WriteLog("Excp(purge_All_Versions) 1- " + ex.Message, LOG0, DEBUG_LOG, "SP");
                                    }
                                    // split_count increases only for pieces purged from the
                                    // server. The catalog step below therefore runs only when
                                    // every piece was purged.
                                }

                                // The version is counted as selected only in this case, so for
                                // split files Files_Selected counts versions whose pieces were all
                                // purged.
                                if (split_count == (objSD.Rows.Count))
                                {
                                    Counter.Files_Selected++;
                                    // The catalog row is removed only after every piece is gone.
                                    // Files_Purged grows only when the removal succeeds.
                                    if (Remove_Catalog_Entry(lngCatID, sStorename, iLPathid, sSubFolder, "1000", true, "000000000000000000000000000000"))
                                    {
                                        Counter.Files_Purged++;
                                        log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                    }
                                    else
                                        log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.WriteLog("Excp(purge_All_Versions) 2- " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                        }
                    }
                    else 
                    {   
                        //there is no split, special case for differential

                        try
                        {
                            long lngCatID = lstFileVersions[i].CatID;
                            string sStorename = lstFileVersions[i].Storename;
                            string sSubFolder = lstFileVersions[i].Subfolder;
                            long lngPrepsize = lstFileVersions[i].PrepSize;
                            long iLongPathID = lstFileVersions[i].LPathID;
                            string sLocation = lstFileVersions[i].BackupLocation;
                            string sPatch = lstFileVersions[i].Patch;
                            string sPatchName = lstFileVersions[i].PatchName;
                            string s1 = lstFileVersions[i].FullPFolder;
                            string s2 = lstFileVersions[i].BasePatchName;
                            string sFilename = "";
                            // As in the split branch, LPathID 0 selects Filename and any other
                            // value selects LPFilename.
                            if (iLongPathID == 0)
                                sFilename = lstFileVersions[i].Filename;
                            else
                                sFilename = lstFileVersions[i].LPFilename;

                            log.WriteLog("FILENAME  : " + sFilename, LOG0, DEBUG_LOG, "SP");
                            log.WriteLog("STORENAME : " + lstFileVersions[i].Storename, LOG0, DEBUG_LOG, "SP");
                            // Slashes are removed from the subfolder before logging and before the
                            // FTP call, so "/abc/" becomes "abc".
                            sSubFolder = sSubFolder.Replace("/", "");
                            log.WriteLog("PURGE FILE: Ext(" + sSubFolder + "); ID(" + lngCatID + "); SN(" + sStorename + ")", LOG0, DEBUG_LOG, "SP");

                            try
                            {
                                try
                                {
                                    //we need not connect to Cloud if check box is unchecked
                                    if ((IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer))
                                    {
                                        if (IsS3Transfer)
                                        {
                                            bool bSuccess = DeleteFileFromAWSS3(sStorename, sSubFolder, sFilename);
                                        }

                                        if (IsGoogleDriveTransfer)
                                        {
                                            // GoogleDriveFileID here is the value copied from the
                                            // version before the cloud block, not a per-piece ID.
                                            bool bSuccess = DeleteFileFromGoogleDrive(GoogleDriveFileID, "", sStorename, sFilename);
                                        }

                                        //Dropbox
                                        if (IsDropboxTransfer)
                                        {
                                            bool bSuccess = DeleteFileFromDropbox(sStorename, sSubFolder, sFilename);
                                        }
                                    }
                                }
                                catch (Exception exCloud)
                                {
                                }
                                
                                // Unlike the split branch, the version is counted as selected
                                // before the server purge is tried. A failed purge still counts
                                // toward Files_Selected, but not toward Files_Purged.
                                Counter.Files_Selected++;
                                if (objFtp == null)
                                    objFtp = new FTPClient();

                                // PrepSize takes the place of SplitSize as the size passed to
                                // Sync_FTP.
                                if (objFtp.Sync_FTP(sSubFolder, sStorename, lngPrepsize, false, IsRenameInSync, SyncRenamePrefix))
                                {
                                    if (!Is_OnlyServer)
                                    {
                                        if (!string.IsNullOrEmpty(sLocation) && sLocation != "1000") //local/network/both
                                        {
                                            Purge_File_In_Other_Locations(sLocation, sSubFolder, sStorename);
                                        }
                                        else
                                            log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                    }

                                    // The catalog row is removed only after the server purge
                                    // succeeds and any other-location purge has run.
                                    if (Remove_Catalog_Entry(lngCatID, sStorename, iLongPathID, sSubFolder, "1000", true, "000000000000000000000000000000"))
                                    {
                                        Counter.Files_Purged++;
                                        log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                    }
                                    else
                                        log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                }
                                else
                                    log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                            }
                            catch (Exception ex) {
                                log.WriteLog("Excp(purge_All_Versions) 1- " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        catch (Exception ex) {
                            log.WriteLog("Excp(purge_All_Versions) 2- " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                        }
                    }
                }
            }
            catch (Exception ex) {
                // An exception that escapes the per-version handlers, such as a null
                // lstFileVersions, ends the whole loop; the versions already purged stay purged.
                log.WriteLog("Excp(purge_All_Versions) 3- " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Returns whether a version count passes the keep rules. When KLV is on, the kept versions
        /// are subtracted first, and the remainder is compared with the rule chosen by SyncMethod.
        /// Any SyncMethod other than 0 or 1, or a keep value of 0, passes. Any exception returns
        /// false.
        /// </summary>
        private bool check_Eligible(long lngCount, bool bFile = false)
        {
            long ldbBackupAuditInfoCount = 0;
            bool bEligible = true;

            try
            {
                log.WriteLog("calling check_Eligible()...", LOG3, DEBUG_LOG, "SP");

                // The row count is not used in any later test. A null dtBackupAuditInfo still
                // throws here, and the catch then returns false.
                ldbBackupAuditInfoCount = dtBackupAuditInfo.Rows.Count;

                if (KLV_Enabled) /* If KLV is enabled, lngCount should be > KLV. else no need to purge */
                {
                    // With Purge_KLV_Versions_To_Keep 3, a count of 2 fails, and a count of 5
                    // passes with 2 left for the next test.
                    if (Purge_KLV_Versions_To_Keep > lngCount)
                    {
                        log.WriteLog("KLV Versions criteria not met", LOG0, DEBUG_LOG, "SP");
                        bEligible = false;
                        return bEligible;
                    }
                    else
                        lngCount = lngCount - Purge_KLV_Versions_To_Keep;
                }
                
                if (SyncMethod == 0)
                {
                    // Eligibility fails when the keep value is positive and smaller than the
                    // remaining count. With Purge_Sets_To_Keep 4, a count of 2 passes and a count
                    // of 10 fails.
                    if (Purge_Sets_To_Keep > 0 && Purge_Sets_To_Keep < lngCount)
                    {
                        log.WriteLog("BackupSets to keep online criteria not met", LOG0, DEBUG_LOG, "SP");
                        bEligible = false;
                        return bEligible;
                    } 
                }
                else if (SyncMethod == 1)
                {
                    // The days rule uses the same comparison against the same count. With
                    // Purge_Days_To_Keep 7, a count of 7 passes and a count of 8 fails.
                    if (Purge_Days_To_Keep > 0 && Purge_Days_To_Keep < lngCount)
                    {
                        log.WriteLog("Days to keep online criteria not met", LOG0, DEBUG_LOG, "SP");
                        bEligible = false;
                        return bEligible;
                    }
                }
                
            }
            catch (Exception ex) {
                log.WriteLog("Excp(process_SyncPurge) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                bEligible = false;
                return bEligible;
            }

            return bEligible;
        }

        /// <summary>
        /// Copies logging settings and Dropbox credentials into the plugin's static properties,
        /// then creates an instance and asks it to delete the file. The call is made only after all
        /// the assignments, so it sees the credentials that purge_All_Versions loaded for this
        /// version. Any failure is logged and returns false.
        /// </summary>
        private bool DeleteFileFromDropbox(string filename, string subfolder, string originalfilename)
        {
            bool bDeleted = false;
            
            try
            {
                velreVelPlugins.velreVelPlugin.ClientVersion = RKey.SVERSION;
                velreVelPlugins.velreVelPlugin.DebugLog = LogWriter.DEBUG_LOG_PATH;
                velreVelPlugins.velreVelPlugin.BackupLog = LogWriter.BACKUP_LOG_PATH;
                velreVelPlugins.velreVelPlugin.SessionLog = LogWriter.SESSION_LOG_PATH;
                velreVelPlugins.velreVelPlugin.LogLevel = RKey.LOG_LEVEL;
                velreVelPlugins.velreVelPlugin.LogSize = RKey.LOG_SIZE;

                velreVelPlugins.velreVelPlugin.Dropbox_AccessKey = Dropbox_AccessKey;
                velreVelPlugins.velreVelPlugin.Dropbox_SecretKey = Dropbox_SecretKey;
                velreVelPlugins.velreVelPlugin.Dropbox_RedirectUri = Dropbox_RedirectUri;
                velreVelPlugins.velreVelPlugin.Dropbox_RefreshToken = Dropbox_RefreshToken;
                velreVelPlugins.velreVelPlugin.Dropbox_AccessToken = Dropbox_AccessToken;
                // Retry count and chunk size come from fields that purge_All_Versions does not
                // reset, unlike the key and token fields above.
                velreVelPlugins.velreVelPlugin.Dropbox_RetryCount = Dropbox_RetryCount;
                velreVelPlugins.velreVelPlugin.Dropbox_ChunkSize = Dropbox_ChunkSize;

                velreVelPlugins.velreVelPlugin objLib = new velreVelPlugins.velreVelPlugin();
                
                try {
                    // The inner catch logs a plugin failure. The outer catch also covers failures
                    // while the static properties are being assigned.
                    bDeleted = objLib.DeleteFileFromDropbox(filename, subfolder, originalfilename);
                }
                catch (Exception ex) {
                    log.WriteLog("Excp(DeleteFileFromAWSS) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");                    
                }
            }
            catch (Exception ex) {
                log.WriteLog("Excp(DeleteFileFromDropbox) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
            
            return bDeleted;
        }

        /// <summary>
        /// Copies logging settings and S3 credentials into the plugin's static properties, then
        /// deletes through a new instance. The assignments sit outside the try, so an exception
        /// there reaches the caller; purge_All_Versions catches it in its cloud block.
        /// </summary>
        private bool DeleteFileFromAWSS3(string filename, string subfolder, string originalfilename)
        {
            bool bDeleted = false;

            velreVelPlugins.velreVelPlugin.ClientVersion = RKey.SVERSION;
            velreVelPlugins.velreVelPlugin.DebugLog = LogWriter.DEBUG_LOG_PATH;
            velreVelPlugins.velreVelPlugin.BackupLog = LogWriter.BACKUP_LOG_PATH;
            velreVelPlugins.velreVelPlugin.SessionLog = LogWriter.SESSION_LOG_PATH;
            velreVelPlugins.velreVelPlugin.LogLevel = RKey.LOG_LEVEL;
            velreVelPlugins.velreVelPlugin.LogSize = RKey.LOG_SIZE;

            velreVelPlugins.velreVelPlugin.rbAWSAccessKey = this.rbAWSAccessKey;
            velreVelPlugins.velreVelPlugin.rbAWSSecretKey = this.rbAWSSecretKey;
            velreVelPlugins.velreVelPlugin.rbAWSRegionEndpoint = this.rbAWSRegionEndpoint;
            velreVelPlugins.velreVelPlugin.rbAWSBucketName = this.rbAWSBucketName;
            
            // The plugin also receives the shared FtpUsernName value along with the S3 settings.
            velreVelPlugins.velreVelPlugin.FtpUsernName = FtpUsernName;

            velreVelPlugins.velreVelPlugin objLib = new velreVelPlugins.velreVelPlugin();
            try {
                // A false return and a logged exception look the same to the caller.
                bDeleted = objLib.DeleteFileFromAwsS3(filename, subfolder, originalfilename);
            }
            catch (Exception ex) {
                log.WriteLog("Excp(DeleteFileFromAWSS) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }

            return bDeleted;
        }
                
        /// <summary>
        /// Sets the plugin's logging properties and the token file name, then deletes by file ID
        /// through a new instance. Only the ID, path, stored name and original name are passed as
        /// arguments. Callers in this file pass an empty FilePath.
        /// </summary>
        private bool DeleteFileFromGoogleDrive(String FileID, String FilePath, string FileName, string originalFilename)
        {
            bool bDeleted = false;

            velreVelPlugins.velreVelPlugin.ClientVersion = RKey.SVERSION;
            velreVelPlugins.velreVelPlugin.DebugLog = LogWriter.DEBUG_LOG_PATH;
            velreVelPlugins.velreVelPlugin.BackupLog = LogWriter.BACKUP_LOG_PATH;
            velreVelPlugins.velreVelPlugin.SessionLog = LogWriter.SESSION_LOG_PATH;
            velreVelPlugins.velreVelPlugin.LogLevel = RKey.LOG_LEVEL;
            velreVelPlugins.velreVelPlugin.LogSize = RKey.LOG_SIZE;

            // GoogleDriveJasonName is the per-version token file name built in purge_All_Versions.
            velreVelPlugins.velreVelPlugin.GoogleDriveJasonName = this.GoogleDriveJasonName;

            velreVelPlugins.velreVelPlugin objLib = new velreVelPlugins.velreVelPlugin();

            try
            {
                // Exceptions from the plugin call are logged and turned into a false return. The
                // property assignments above sit outside this try, so their exceptions reach the
                // caller.
                bDeleted = objLib.DeleteFileFromGoogleDrive(FileID, FilePath, FileName, originalFilename);
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(DeleteFileFromGoogleDrive) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
            
            return bDeleted;
        }

        #endregion methods
    }
}
