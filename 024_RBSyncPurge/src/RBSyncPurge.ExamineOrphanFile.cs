/*
 * Removes each listed backup version from the server, local and cloud locations, then deletes its
 * catalog row or rewrites the row's location flags. Separately, it renames the newest permanent
 * versions and loads path and encryption-check preferences. examine_Orphan_File reads each
 * lstFileVersions entry and loads that entry's cloud credentials and file IDs into shared instance
 * fields. It removes the server copy through a shared FTP client, the other copies through
 * Purge_File_In_Other_Locations, and finally calls Remove_Catalog_Entry with rebuilt flag strings.
 * Split versions repeat the removal for every Split_Data row before the catalog step.
 * update_PermFiles and GetPreferenceDetails never touch lstFileVersions; they work only on
 * lstPermVersions and the Preferences table.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using valbeZa;
using Delimon.Win32.IO;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        /// <summary>
        /// Walks lstFileVersions and removes each orphaned version from the server through FTP, and
        /// from local and cloud locations through Purge_File_In_Other_Locations. It then deletes
        /// the catalog row, or rewrites its location flags. Split versions are processed part by
        /// part from Split_Data. A failure in one version is logged, and the loop moves on to the
        /// next.
        /// </summary>
        private void examine_Orphan_File()
        {
            // Nothing is returned. The outcome shows up only as log lines, the status message,
            // each entry's Remarks, and the Sync_FTP, Split_Data and catalog calls. A caller
            // cannot tell from the call itself how many versions were removed or how many failed.
            try
            {
                log.WriteLog("Calling examine_Orphan_File()...", LOG0,DEBUG_LOG,"SP");

                // vCount counts the versions visited, including any that fail later. P_Count and
                // Patch_CatID track the patch version last seen for BUType 4.
                int vCount = 0;
                // P_Count is local and starts at zero on each call, but Patch_CatID is an instance
                // field. It is zeroed here so that a catalog ID left over from an earlier call
                // cannot match an entry in this walk and trigger the patch decrement in the purge
                // block.
                int P_Count = 0;
                Patch_CatID = 0;
                // These values are declared outside the loop, so they would carry over between
                // versions. Every version resets them before its removal steps, so nothing set for
                // one version reaches the next version's removal or flag rewrite.
                bool purgeFile = false;
                bool sAnyIssue = false;
                bool sloc = false;
                bool isLocCld = false;
                // NewBackupLocation stays empty unless Purge_File_In_Other_Locations returns
                // false. When it stays empty, Remove_Catalog_Entry receives an empty string for
                // it.
                string NewBackupLocation = "";

                // These five flags are passed by ref to Purge_File_In_Other_Locations, which may
                // set them. They are read only when the cloud flag string is rewritten, and each
                // decides whether one position of that string is cleared to '0'.
                bool flg_IsLocalTransfer = false;
                bool flg_IsServerTransfer = false;
                bool flg_IsGoogleDriveTransfer = false;
                bool flg_IsOneDriveTransfer = false;
                bool flg_IsDropboxTransfer = false;

                // Declared outside the credential try because the location checks and the
                // cloud-flag rewrite further down read it after that try has ended.
                string sCloudBackupLocation = "";
                // It starts empty for every version. Before each catalog call, an empty value is
                // replaced by the unchanged sCloudBackupLocation. The catalog step therefore gets
                // an empty cloud string only when the stored one was already empty or null.
                string NewCloudBackupLocation = "";

                // With a null list the null-conditional yields a null count, and comparing null
                // with 0 is false. A null or empty lstFileVersions therefore skips the loop, and
                // only the entry log line is written.
                if (this.lstFileVersions?.Count > 0)
                {
                    // The list is never shortened during the walk. Only each entry's Remarks field
                    // is written, so index i always refers to the same entry it did when the loop
                    // began.
                    for (int i = 0; i < this.lstFileVersions.Count; i++)
                    {
                        // Declared inside the loop, so it starts false for every version. It
                        // becomes true only from BackupLocation, and it alone chooses between the
                        // Sync_FTP path and the path that never contacts the server.
                        bool sServerProblem = false;
                        // Cancellation is checked only between versions. A version already in
                        // progress always finishes its removals before the loop stops.
                        if (!string.IsNullOrEmpty(BackupProgressStatus) && BackupProgressStatus.ToUpper() == "CANCEL")
                        {
                            // Breaking out leaves all later entries untouched: their Remarks are
                            // not set, their files are not removed and their catalog rows stay as
                            // stored.
                            break;
                        }
                        vCount++;
                        // Anything thrown from here until the purge block starts is logged by the
                        // catch at the end of the loop body. The loop then continues with the next
                        // index.
                        try
                        {
                            // Every entry field is copied into a local once. sFolder is later
                            // reassigned without slashes, but that changes only the local; the
                            // entry's own Subfolder keeps its slashes.
                            bool b_split = this.lstFileVersions[i].Bsplit;
                            long sID = this.lstFileVersions[i].CatID;
                            string sStorename = this.lstFileVersions[i].Storename;
                            string sFolder = this.lstFileVersions[i].Subfolder;
                            long pSize = this.lstFileVersions[i].PrepSize;
                            long lPathID = this.lstFileVersions[i].LPathID;
                            // Only positions 0 to 3 of BackupLocation are ever tested or rewritten
                            // in this method. Positions 0 and 3 mean the server path, and
                            // positions 1 and 2 mean other copies exist.
                            string BackupLocation = this.lstFileVersions[i].BackupLocation;
                            string Patch = this.lstFileVersions[i].Patch;
                            string PatchName = this.lstFileVersions[i].PatchName;
                            string FullPFolder = this.lstFileVersions[i].FullPFolder;
                            string BasePatchName = this.lstFileVersions[i].BasePatchName;

                            try
                            {
                                // All per-cloud credentials and transfer flags are reset for every
                                // version. This keeps one entry's cloud settings from being reused
                                // for the next entry when its flags are off.
                                this.rbAWSAccessKey = "";
                                this.rbAWSSecretKey = "";
                                this.rbAWSBucketName = "";
                                this.rbAWSRegionEndpoint = "";
                                this.GoogleDriveRootFolderID = "";
                                this.GoogleDriveJasonName = "";
                                this.OneDriveFileID = "";
                                this.GoogleDriveFileID = "";
                                this.Dropbox_AccessKey = "";
                                this.Dropbox_SecretKey = "";
                                this.Dropbox_RedirectUri = "";
                                this.Dropbox_AccessToken = "";
                                this.Dropbox_RefreshToken = "";
                                IsS3Transfer = false;
                                IsGoogleDriveTransfer = false;
                                IsOneDriveTransfer = false;
                                IsDropboxTransfer = false;

                                sCloudBackupLocation = this.lstFileVersions[i].CloudBackupLocation;

                                int AWSCloudID= this.lstFileVersions[i].S3ID;
                                int ODCloudid = this.lstFileVersions[i].ODID;
                                int GDCloudid = this.lstFileVersions[i].GDID;
                                int DBXCloudid = this.lstFileVersions[i].DBXID;

                                // The entry-level file IDs are loaded before the flag string is
                                // parsed, so they are already set even if the parsing below
                                // throws. Split parts may overwrite them later with their own IDs.
                                this.OneDriveFileID = this.lstFileVersions[i].OneDriveFileID;
                                this.GoogleDriveFileID = this.lstFileVersions[i].GoogleDriveFileID;

                                // The cloud location string is a row of '0'/'1' flags. Position 0
                                // or 3 selects S3, 1 selects Google Drive, 2 selects OneDrive and
                                // 4 selects Dropbox. Substring(4, 1) throws on strings shorter
                                // than five characters. The empty catch below then keeps whatever
                                // flags and credentials were set before the throw, and processing
                                // of this version carries on.
                                if (!string.IsNullOrEmpty(sCloudBackupLocation))
                                {
                                    //this is for s3
                                    if (sCloudBackupLocation.Substring(0, 1) == "1" ||
                                        sCloudBackupLocation.Substring(3, 1) == "1")
                                    {
                                        // The transfer flag is set before the lookup. If the
                                        // lookup or a field read throws, the empty catch below
                                        // leaves IsS3Transfer true while the four AWS fields keep
                                        // the empty values set above. Positions 0 and 3 share one
                                        // OR test, so credentials load once even when both are
                                        // '1'.
                                        this.IsS3Transfer = true;
                                        //get cloud details
                                        gDrive_Info CldValues = gDriveList.FirstOrDefault(obj => obj.CloudID == AWSCloudID);
                                        this.rbAWSAccessKey = CldValues.AccessKey;
                                        this.rbAWSSecretKey = CldValues.SecretKey;
                                        this.rbAWSBucketName = CldValues.BucketName;
                                        this.rbAWSRegionEndpoint = CldValues.Region;
                                        FtpUsernName = RBSyncPurge.FtpUsernName;
                                    }
                                    //this is for GDrive
                                    if (sCloudBackupLocation.Substring(1, 1) == "1")
                                    {
                                        // This test does not depend on the S3 test above. One flag
                                        // string can enable several services, and each service
                                        // block looks up its own gDriveList entry by its own cloud
                                        // ID.
                                        IsGoogleDriveTransfer = true;
                                        gDrive_Info CldValues = gDriveList.FirstOrDefault(obj => obj.CloudID == GDCloudid);
                                        this.GoogleDriveRootFolderID = CldValues.RootFolder;
                                        // The token file name is built from the cloud id alone.
                                        // For example, GDCloudid 7 gives "7_token.json".
                                        this.GoogleDriveJasonName = GDCloudid + "_token.json";

                                    }
                                    //this is for OneDrive
                                    if (sCloudBackupLocation.Substring(2, 1) == "1")
                                    {
                                        // OneDrive loads no credentials here. Only the flag is
                                        // set, and the cloud step works with the OneDriveFileID
                                        // read from the entry above or later replaced by a split
                                        // part's ID.
                                        IsOneDriveTransfer = true;
                                    }
                                    //this is for Dropbox
                                    if (sCloudBackupLocation.Substring(4, 1) == "1")
                                    {
                                        // Both the key pair and the three Dropbox token and
                                        // redirect values come from the same gDriveList record,
                                        // chosen by DBXCloudid. As with S3, the flag is set before
                                        // the lookup.
                                        IsDropboxTransfer = true;
                                        gDrive_Info CldValues = gDriveList.FirstOrDefault(obj => obj.CloudID == DBXCloudid);
                                        this.Dropbox_AccessKey = CldValues.AccessKey;
                                        this.Dropbox_SecretKey = CldValues.SecretKey;
                                        this.Dropbox_RedirectUri = CldValues.Dropbox_RedirectUri;
                                        this.Dropbox_AccessToken = CldValues.Dropbox_AccessToken;
                                        this.Dropbox_RefreshToken = CldValues.Dropbox_RefreshToken;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                              
                            }
                           
                          
                            
                            long splitCount = this.lstFileVersions[i].Splitcount;

                            // In BackupLocation, position 0 or 3 set to "1" sends this version
                            // down the server-removal path. An empty or null BackupLocation does
                            // the same. Substring(3, 1) throws on strings shorter than four
                            // characters, and the outer per-version catch then logs and skips the
                            // entry.
                            if (!string.IsNullOrEmpty(BackupLocation))
                            {
                                if (BackupLocation.Substring(0, 1) == "1" || BackupLocation.Substring(3, 1) == "1")
                                {
                                    sServerProblem = true;
                                }
                            }
                            else
                            {
                                sServerProblem = true;
                            }
                            // These per-version values are reset here and then reset again at the
                            // start of the purge block. The removal code relies on the second
                            // reset.
                            sAnyIssue = false;
                            sloc = false;

                            isLocCld = false;
                            purgeFile = true;
                            NewBackupLocation = "";

                            flg_IsLocalTransfer = false;
                            flg_IsServerTransfer = false;
                            flg_IsDropboxTransfer = false;
                            flg_IsGoogleDriveTransfer = false;
                            flg_IsOneDriveTransfer = false;

                            NewCloudBackupLocation = "";

                            // isLocCld marks versions that also have a local copy (BackupLocation
                            // position 1 or 2) or any cloud copy. Only those versions are passed
                            // to Purge_File_In_Other_Locations.
                            if (!string.IsNullOrEmpty(sCloudBackupLocation))
                            {
                                // One '1' among the first five positions is enough. The OR stops
                                // at the first match, so a string shorter than five characters
                                // throws only when every earlier position tested is not '1'. That
                                // throw goes to the per-version catch, and the version is skipped
                                // before any removal.
                                if (sCloudBackupLocation.Substring(0, 1) == "1" ||
                                    sCloudBackupLocation.Substring(1, 1) == "1" ||
                                    sCloudBackupLocation.Substring(2, 1) == "1" ||
                                    sCloudBackupLocation.Substring(3, 1) == "1" ||
                                    sCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    isLocCld = true;
                                }
                            }

                            //Patch Check
                            if (!string.IsNullOrEmpty(BackupLocation))
                            {
                                // Positions 1 and 2 of BackupLocation mark local copies. Either
                                // one sends the version into Purge_File_In_Other_Locations even
                                // when no cloud flag is set.
                                if (BackupLocation.Substring(1, 1) == "1" || BackupLocation.Substring(2, 1) == "1")
                                {
                                    isLocCld = true;
                                }
                            }

                            string FileName = null;
                            // A zero LPathID means the plain Filename is used. Any other value
                            // means LPFilename is used for status, logging and the extension.
                            if (lPathID == 0)
                                FileName = this.lstFileVersions[i].Filename;
                            else
                                FileName = this.lstFileVersions[i].LPFilename;
                             
                            // The status message is updated before any removal is tried, so the
                            // displayed file name can belong to a version whose removals later
                            // fail.
                            this.Update_Status_Message("Clearing Orphaned File: " + FileName);
                            log.WriteLog("Clearing Orphaned File: " + FileName, LOG3, DEBUG_LOG, "SP");
                            
                            // DependentFolder is read here only for the diagnostic dump below.
                            string DependentFolder = this.lstFileVersions[i].DependentFolder;
                            // FileExtOnly catches its own exceptions and returns an empty string
                            // when they occur, so a name it cannot parse leaves fileExt as ""
                            // instead of ending the version.
                            string fileExt = FileExtOnly(FileName);
                            try
                            {
                                // The detailed dump runs only when NPLogs equals "rbsync",
                                // ignoring case. Any exception here, including a null field, is
                                // swallowed so that logging cannot stop the purge.
                                if(RKey.NPLogs.ToLower() == "rbsync")
                                {
                                    // i is the zero-based list index, not vCount, so the first
                                    // version logs "VersionCount: 0".
                                    log.WriteLog("VersionCount: " + i.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("CatalogID: " + sID.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("Filename: " + FileName, LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("Storename: " + sStorename, LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("SubFolder: " + sFolder, LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("PrepSize: " + pSize.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("LPathID: " + lPathID.ToString(), LOG0, DEBUG_LOG, "SP");
                                    // Each ToString call here throws when its field is null. The
                                    // empty catch then cuts the dump short, so the lines already
                                    // written stay in the log and the rest are missing.
                                    log.WriteLog("BackupLoction: " + BackupLocation.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("Patch: " + Patch.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("PatchName: " + PatchName.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("FullPFolder: " + FullPFolder.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("BasePatchName: " + BasePatchName.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("BackupSetsToKeep: " + Purge_Sets_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("PurgeDays: " + Purge_Days_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("KLVVersions: " + Purge_KLV_Versions_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("FileExtension: " + fileExt.ToString(), LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("DependentFolder: " + DependentFolder.ToString(), LOG0, DEBUG_LOG, "SP");
                                }
                                
                            }
                            catch (Exception ex)
                            {
                            }

                            // For BUType 4, a version counts as a patch when Patch is not "0",
                            // PatchName is not blank and FullPFolder is not "full". Patch_CatID
                            // then records the most recent such entry.
                            if (BUType == 4)
                            {
                                // If Patch is "0", the OR stops there and PatchName and
                                // FullPFolder are never read. Otherwise a null PatchName or
                                // FullPFolder throws into the per-version catch before any
                                // removal. Patch is compared as plain text, so "00" counts as a
                                // patch, and FullPFolder is lower-cased first, so "FULL" counts as
                                // full.
                                if (Patch != "0" && PatchName.Trim() != "" && FullPFolder.ToLower() != "full")
                                {
                                    Patch_CatID = sID;
                                    // P_Count rises once for each patch version seen here. It
                                    // falls again in the purge block for the same version, so the
                                    // logged count covers patches seen but not yet purged in this
                                    // walk.
                                    P_Count++;
                                }
                                // This line is written for every BUType 4 version, patch or not,
                                // and shows the trimmed PatchName next to the running P_Count.
                                log.WriteLog("Patch     : " + Patch + "; PatchName : " + PatchName.Trim() + "; FullPFolder : " + FullPFolder + "; P-Count : " + P_Count, LOG0, DEBUG_LOG, "SP");
                            }

                            // purgeFile is set to true and Is_OnlyServer to false on every
                            // version. Because of this, the purge block and the "not only server"
                            // branches below are entered for each entry.
                            purgeFile = true;
                            RBSyncPurge.Is_OnlyServer = false;

                            if (purgeFile)
                            {

                                // These flags are computed again with the same rules as above, so
                                // they start from a clean state before any removal is attempted.
                                if (!string.IsNullOrEmpty(BackupLocation))
                                {
                                    if (BackupLocation.Substring(0, 1) == "1" || BackupLocation.Substring(3, 1) == "1")
                                    {
                                        sServerProblem = true;
                                    }
                                }
                                else
                                {
                                    sServerProblem = true;
                                }
                                sAnyIssue = false;
                                sloc = false;

                                isLocCld = false;
                                purgeFile = true;
                                NewBackupLocation = "";

                                // Here the two checks run in the opposite order from the first
                                // pass. The result is the same, because each check can only set
                                // isLocCld to true and never back to false.
                                if (!string.IsNullOrEmpty(BackupLocation))
                                {
                                    if (BackupLocation.Substring(1, 1) == "1" || BackupLocation.Substring(2, 1) == "1")
                                    {
                                        isLocCld = true;
                                    }
                                }

                                flg_IsLocalTransfer = false;
                                flg_IsServerTransfer = false;
                                flg_IsDropboxTransfer = false;
                                flg_IsGoogleDriveTransfer = false;
                                flg_IsOneDriveTransfer = false;

                                NewCloudBackupLocation = "";

                                if (!string.IsNullOrEmpty(sCloudBackupLocation))
                                {
                                    if (sCloudBackupLocation.Substring(0, 1) == "1" ||
                                        sCloudBackupLocation.Substring(1, 1) == "1" ||
                                        sCloudBackupLocation.Substring(2, 1) == "1" ||
                                        sCloudBackupLocation.Substring(3, 1) == "1" ||
                                        sCloudBackupLocation.Substring(4, 1) == "1")
                                    {
                                        isLocCld = true;
                                    }
                                }

                                //Store Data into lstFileVersions
                                this.lstFileVersions[i].Remarks = "P";
                                // All slashes are stripped from the subfolder before it is used as
                                // the server folder. For example, "/abc/" becomes "abc".
                                sFolder = sFolder.Replace("/", "");
                                // The value printed as Ext is the slash-stripped sFolder. The same
                                // value is passed as the folder argument to Sync_FTP,
                                // Purge_File_In_Other_Locations and Remove_Catalog_Entry.
                                log.WriteLog("PURGE FILE: Ext(" + sFolder + "); ID(" + sID + "); SN(" + sStorename + ")", LOG0, DEBUG_LOG, "SP");

                                // Patch_CatID equals sID only when this same iteration has just
                                // counted it as a patch. The increment above and this decrement
                                // therefore cancel out for a patch version that is being purged.
                                if (Patch_CatID == sID)
                                {
                                    P_Count--;
                                    log.WriteLog("Purging patch file here so decrement count here. Count - " + P_Count, LOG3, DEBUG_LOG, "SP");
                                }

                                // Everything from here to the end of the purge block shares one
                                // catch, which logs the error and moves on to the next version. A
                                // throw after a removal call but before Remove_Catalog_Entry
                                // leaves that version's catalog row as it was stored.
                                try
                                {
                                    // A single FTP client is created lazily and reused for every
                                    // version and every part.
                                    if(objFtp == null)
                                        objFtp = new FTPClient();

                                    log.WriteLog("Calling Sync_FTP() : SF - " + sFolder + " : SN - " + sStorename, LOG0, DEBUG_LOG, "SP");
                                    // The choice rests on BackupLocation alone. The cloud flags
                                    // never send a version down this path; they only matter once
                                    // Purge_File_In_Other_Locations is reached.
                                    if (sServerProblem) //Server Backup
                                    {
                                        log.WriteLog("Server Backup : SF - " + sFolder + " : SN - " + sStorename, LOG0, DEBUG_LOG, "SP");
                                        if (b_split)
                                        {
                                            // splitBackedup counts parts whose Split_Data row was
                                            // removed. After the part loop it is compared with the
                                            // number of rows read, so the catalog step runs only
                                            // after a complete pass.
                                            long splitBackedup = 0;
                                            string split_Storename = "";
                                            long split_Size = 0;
                                            // sID is a long read from the catalog list, so the
                                            // number is concatenated straight into the query text.
                                            string query = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + sID;
                                            // dt_split starts as an empty table. Whichever loader
                                            // runs next may replace it with null, and the null
                                            // check below then skips the part loop and the catalog
                                            // step.
                                            DataTable dt_split = new DataTable();
                                            try
                                            {
                                                // The DB_Type 1 stored-procedure setup reads the
                                                // part rows through the procedure. Every other setup
                                                // runs the plain query.
                                                if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                                {
                                                    // The stored-procedure route takes sID directly, so
                                                    // no query text is built into the call or logged on
                                                    // this branch.
                                                    dt_split = Get_Data_Split_Data_Stored_Procedure(sID);
                                                }
                                                else
                                                {
                                                    log.WriteLog("[examine_Orphan_File] Split QUERY: " + query, LOG3, DEBUG_LOG, "SP");
                                                    // get_Data receives the query text and a table name.
                                                    // Only the Rows of its result are used below.
                                                    dt_split = RBSyncPurgeDAL.get_Data(query, "Split_Data");
                                                }
                                                // When Split_Data has no rows for this CatID,
                                                // nothing is synced or removed. The catalog row
                                                // stays as it is, even though the entry is marked as
                                                // split.
                                                if (dt_split != null && dt_split.Rows.Count > 0)
                                                {
                                                    log.WriteLog("[examine_Orphan_File] DATA FOUND QUERY: " + dt_split.Rows.Count.ToString(), LOG3, DEBUG_LOG, "SP");
                                                    // Parts are processed in the order the rows come
                                                    // back. The query requests no order, so a maintainer
                                                    // should not assume part order.
                                                    for (int j = 0; j < dt_split.Rows.Count; j++)
                                                    {
                                                        // A DBNull StoreName becomes an empty string through
                                                        // ToString, and that empty name is then passed to
                                                        // Sync_FTP and Remove_Split_Data_Entry.
                                                        split_Storename = dt_split.Rows[j]["StoreName"].ToString();
                                                        // Convert.ToInt64 throws on a DBNull SplitSize. The
                                                        // empty catch after this loop then ends the part
                                                        // loop for this version without logging. Parts
                                                        // removed before that point stay removed, and the
                                                        // catalog step is skipped.
                                                        split_Size = Convert.ToInt64(dt_split.Rows[j]["SplitSize"]);
                                                        log.WriteLog("[examine_Orphan_File] split_Storename: " + split_Storename, LOG3, DEBUG_LOG, "SP");
                                                        log.WriteLog("[examine_Orphan_File] Split_Size: " + split_Size, LOG3, DEBUG_LOG, "SP");

                                                        // On the server path, a part is handled only after
                                                        // Sync_FTP succeeds for it. A part that fails here
                                                        // is neither removed from Split_Data nor counted.
                                                        if (objFtp.Sync_FTP(sFolder, split_Storename, split_Size, false, IsRenameInSync, SyncRenamePrefix))
                                                        {
                                                            try
                                                            {
                                                               
                                                                // Each part carries its own cloud file IDs. These
                                                                // replace the entry-level IDs loaded earlier, so the
                                                                // cloud removal targets this part. If no cloud
                                                                // transfer is flagged, the entry-level IDs stay in
                                                                // place.
                                                                if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer)
                                                                {
                                                                    // ToString turns a DBNull ID into an empty string. A
                                                                    // part stored without a cloud ID therefore clears
                                                                    // the file ID field instead of keeping the
                                                                    // entry-level value.
                                                                    this.GoogleDriveFileID = dt_split.Rows[j]["GoogleDriveFileID"].ToString();
                                                                    this.OneDriveFileID = dt_split.Rows[j]["OneDriveFileID"].ToString();
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                              
                                                            }

                                                            log.WriteLog("Start Synch(Split 1)", LOG3, DEBUG_LOG, "SP");
                                                            log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + RBSyncPurge.Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                            if (!RBSyncPurge.Is_OnlyServer)
                                                            {
                                                                // An empty BackupLocation also sends a version down
                                                                // this path. In that case no other locations are
                                                                // purged, and the part still goes on to
                                                                // Remove_Split_Data_Entry.
                                                                if (!string.IsNullOrEmpty(BackupLocation))
                                                                {
                                                                    log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    // isLocCld is false when only server or unknown
                                                                    // flags are set. The part then skips other
                                                                    // locations, NewBackupLocation stays empty, and the
                                                                    // part moves straight to Split_Data removal.
                                                                    if (isLocCld)
                                                                    {
                                                                        // sloc, sAnyIssue and the five transfer flags are
                                                                        // reset only once per version, not between parts. A
                                                                        // value set while handling one part is therefore
                                                                        // still present when a later part's flag strings are
                                                                        // rebuilt.
                                                                        purgeFile = Purge_File_In_Other_Locations(BackupLocation, sFolder, split_Storename, ref sloc, ref sAnyIssue, FileName, sCloudBackupLocation, ref flg_IsLocalTransfer, ref flg_IsServerTransfer, ref flg_IsGoogleDriveTransfer, ref flg_IsOneDriveTransfer, ref flg_IsDropboxTransfer);
                                                                        // A true return leaves NewBackupLocation as whatever
                                                                        // an earlier part produced, or empty if no part
                                                                        // returned false.
                                                                        if (!purgeFile)
                                                                        {
                                                                            log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                            // This rewrites the location flags so the catalog
                                                                            // row keeps only the copies that remain. Position 0
                                                                            // and position 3 are always cleared, because this
                                                                            // branch has just removed the server copy. Position
                                                                            // 1 is cleared only when sloc came back true, and
                                                                            // position 2 only when sAnyIssue came back true. For
                                                                            // example, "1110" with sloc true and sAnyIssue false
                                                                            // becomes "0010".
                                                                            char[] result = BackupLocation.ToCharArray();
                                                                            result[0] = '0';
                                                                            if (sloc)
                                                                                result[1] = '0';
                                                                            if (sAnyIssue)
                                                                                result[2] = '0';
                                                                            result[3] = '0';

                                                                            // Every part that returns false rebuilds
                                                                            // NewBackupLocation from the original
                                                                            // BackupLocation. The string that finally reaches
                                                                            // Remove_Catalog_Entry is the one built for the last
                                                                            // such part, using the sloc and sAnyIssue values
                                                                            // current at that moment.
                                                                            NewBackupLocation = new string(result);
                                                                            purgeFile = false;
                                                                            log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                            log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                            // Each cloud flag position is cleared only when
                                                                            // Purge_File_In_Other_Locations reported that
                                                                            // transfer through its ref flag. The positions here
                                                                            // are local = 0, server = 1, Google Drive = 2,
                                                                            // OneDrive = 3 and Dropbox = 4. This is not the same
                                                                            // position-to-service mapping used when the
                                                                            // credentials were loaded above. A version with no
                                                                            // cloud location stored ("") keeps it as it is.
                                                                            if (!string.IsNullOrEmpty(sCloudBackupLocation))
                                                                            {
                                                                                char[] result_1 = sCloudBackupLocation.ToCharArray();
                                                                                if (flg_IsLocalTransfer)
                                                                                    result_1[0] = '0';
                                                                                if (flg_IsServerTransfer)
                                                                                    result_1[1] = '0';
                                                                                if (flg_IsGoogleDriveTransfer)
                                                                                    result_1[2] = '0';
                                                                                if (flg_IsOneDriveTransfer)
                                                                                    result_1[3] = '0';
                                                                                if (flg_IsDropboxTransfer)
                                                                                    result_1[4] = '0';

                                                                                NewCloudBackupLocation = new string(result_1);
                                                                            }
                                                                            log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                                }
                                                            }

                                                            // The Split_Data row is removed even when the
                                                            // removal in other locations reported false. Only
                                                            // the Remove_Split_Data_Entry result decides whether
                                                            // this part counts toward the total.
                                                            if (Remove_Split_Data_Entry(sID, split_Storename))
                                                            {
                                                                splitBackedup++;
                                                            }
                                                        }
                                                    }
                                                    // The catalog entry is touched only when every part
                                                    // row was both synced and removed from Split_Data.
                                                    // With three parts and only two removed,
                                                    // splitBackedup is 2, the row stays as it is, and
                                                    // the remaining part rows are left for a later run.
                                                    if (splitBackedup == dt_split.Rows.Count)
                                                    {
                                                        // When nothing rewrote the cloud flags, the original
                                                        // string is passed on unchanged. This avoids writing
                                                        // an empty value over the stored cloud locations.
                                                        if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                                        {
                                                            NewCloudBackupLocation = sCloudBackupLocation;
                                                        }
                                                        // purgeFile is forced to true here, whatever
                                                        // Purge_File_In_Other_Locations returned.
                                                        // Remove_Catalog_Entry therefore always gets true,
                                                        // while the rewritten NewBackupLocation and
                                                        // NewCloudBackupLocation still travel with it. The
                                                        // "updated" log branch below is reached only if this
                                                        // assignment changes.
                                                        purgeFile = true;
                                                        if (Remove_Catalog_Entry(sID, sStorename, lPathID, sFolder, NewBackupLocation, purgeFile, NewCloudBackupLocation))
                                                        {
                                                            if (purgeFile)
                                                                log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                            else
                                                                log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                        }
                                                        else
                                                        {
                                                            // When this call fails, the Split_Data rows for the
                                                            // version are already gone, while the catalog row
                                                            // and its flag strings stay as stored.
                                                            log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when at least one part failed Sync_FTP,
                                                        // Remove_Split_Data_Entry, or both. Parts that
                                                        // succeeded are already gone from Split_Data, so a
                                                        // later run reads fewer rows for this CatID.
                                                        log.WriteLog("[examine_File] Split Synch unsucesssfull", LOG3, DEBUG_LOG, "SP");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                        else
                                        {
                                            // If the server sync fails, nothing else is touched
                                            // for this version. Other locations and the catalog
                                            // row stay as they are.
                                            if (objFtp.Sync_FTP(sFolder, sStorename, pSize, false, IsRenameInSync, SyncRenamePrefix))
                                            {
                                                log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + RBSyncPurge.Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                if (!RBSyncPurge.Is_OnlyServer)
                                                {
                                                    // This version reached the server path either
                                                    // through a server flag or through an empty
                                                    // BackupLocation. Only a non-empty string can also
                                                    // list other locations, so the empty case only logs
                                                    // and then goes on to the catalog step.
                                                    if (!string.IsNullOrEmpty(BackupLocation))
                                                    {
                                                        log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        if (isLocCld)
                                                        {
                                                            purgeFile = Purge_File_In_Other_Locations(BackupLocation, sFolder, sStorename, ref sloc, ref sAnyIssue, FileName, sCloudBackupLocation, ref flg_IsLocalTransfer, ref flg_IsServerTransfer, ref flg_IsGoogleDriveTransfer, ref flg_IsOneDriveTransfer, ref flg_IsDropboxTransfer);
                                                            if (!purgeFile)
                                                            {
                                                                log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                // The same rewrite rules apply as on the split path.
                                                                // For example, "1100" with sloc false and sAnyIssue
                                                                // false becomes "0100": positions 0 and 3 are
                                                                // cleared, and the local flag at position 1 stays.
                                                                char[] result = BackupLocation.ToCharArray();
                                                                result[0] = '0';
                                                                if (sloc)
                                                                    result[1] = '0';
                                                                if (sAnyIssue)
                                                                    result[2] = '0';
                                                                result[3] = '0';

                                                                // Only one store name is handled for a single file,
                                                                // so NewBackupLocation is built at most once for
                                                                // this version.
                                                                NewBackupLocation = new string(result);
                                                                purgeFile = false;
                                                                log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                if (!string.IsNullOrEmpty(sCloudBackupLocation))
                                                                {
                                                                    // Positions whose flag was not reported keep their
                                                                    // digit. For example, "11001" with only
                                                                    // flg_IsDropboxTransfer reported becomes "11000".
                                                                    char[] result_1 = sCloudBackupLocation.ToCharArray();
                                                                    if (flg_IsLocalTransfer)
                                                                        result_1[0] = '0';
                                                                    if (flg_IsServerTransfer)
                                                                        result_1[1] = '0';
                                                                    if (flg_IsGoogleDriveTransfer)
                                                                        result_1[2] = '0';
                                                                    if (flg_IsOneDriveTransfer)
                                                                        result_1[3] = '0';
                                                                    if (flg_IsDropboxTransfer)
                                                                        result_1[4] = '0';

                                                                    NewCloudBackupLocation = new string(result_1);
                                                                }
                                                                log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                    }
                                                }
                                                // When nothing rewrote the cloud flags, the stored
                                                // string is passed on unchanged.
                                                if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                                {
                                                    NewCloudBackupLocation = sCloudBackupLocation;
                                                }

                                                purgeFile = true;

                                                // The catalog call gets the entry's sStorename and
                                                // the slash-stripped sFolder, the same pair given to
                                                // Sync_FTP above. It also gets lPathID, which the
                                                // earlier file-name choice used.
                                                if (Remove_Catalog_Entry(sID, sStorename, lPathID, sFolder, NewBackupLocation, purgeFile, NewCloudBackupLocation))
                                                {
                                                    if (purgeFile)
                                                        log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                    else
                                                        log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                }
                                                else
                                                {
                                                    // A failed catalog call leaves the catalog row and
                                                    // both location strings as stored, even though
                                                    // Sync_FTP and the other-location step have already
                                                    // run for this version.
                                                    log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                                }
                                            }
                                            else
                                            {
                                                // Nothing is rewritten here, so the stored
                                                // BackupLocation still carries its server flags and
                                                // the catalog row is unchanged.
                                                log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The non-server path never calls Sync_FTP. Part rows are
                                        // removed only when a local or cloud copy is flagged and
                                        // BackupLocation is not empty. Otherwise the entry and its
                                        // parts are left in place.
                                        if (b_split)
                                        {
                                            long splitBackedup = 0;
                                            string split_Storename = "";
                                            long split_Size = 0;
                                            string query = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + sID;
                                            DataTable dt_split = new DataTable();
                                            try
                                            {
                                                if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                                {
                                                    dt_split = Get_Data_Split_Data_Stored_Procedure(sID);
                                                }
                                                else
                                                {
                                                    log.WriteLog("[examine_File] Split : QUERY " + query, LOG3, DEBUG_LOG, "SP");
                                                    dt_split = RBSyncPurgeDAL.get_Data(query, "Split_Data");
                                                }
                                                // As on the server path, having no Split_Data rows
                                                // leaves the catalog row untouched.
                                                if (dt_split != null && dt_split.Rows.Count > 0)
                                                {
                                                    if (!RBSyncPurge.Is_OnlyServer)
                                                    {
                                                        if (!string.IsNullOrEmpty(BackupLocation))
                                                        {
                                                            if (isLocCld)
                                                            {
                                                                // Unlike the server path, no Sync_FTP result gates a
                                                                // part here. Every part row goes to
                                                                // Purge_File_In_Other_Locations and then to
                                                                // Remove_Split_Data_Entry.
                                                                for (int j = 0; j < dt_split.Rows.Count; j++)
                                                                {
                                                                    split_Storename = dt_split.Rows[j]["StoreName"].ToString();
                                                                    // Convert.ToInt64 still runs on this path. A DBNull
                                                                    // SplitSize therefore throws, and the empty catch
                                                                    // ends the part loop for this version, leaving
                                                                    // earlier parts removed and the catalog row
                                                                    // untouched.
                                                                    split_Size = Convert.ToInt64(dt_split.Rows[j]["SplitSize"]);
                                                                    try
                                                                    {
                                                                        // The part's IDs are copied before the call below,
                                                                        // so Purge_File_In_Other_Locations sees this part's
                                                                        // values in GoogleDriveFileID and OneDriveFileID
                                                                        // whenever any cloud transfer is flagged.
                                                                        if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer)
                                                                        {
                                                                            this.GoogleDriveFileID = dt_split.Rows[j]["GoogleDriveFileID"].ToString();
                                                                            this.OneDriveFileID = dt_split.Rows[j]["OneDriveFileID"].ToString();
                                                                        }
                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                    }

                                                                    // This line prints the entry's sStorename, not
                                                                    // split_Storename, so every part of one version logs
                                                                    // the same name.
                                                                    log.WriteLog("Local Backup : SF - " + sFolder + " : SN - " + sStorename, LOG0, DEBUG_LOG, "SP");
                                                                    log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + RBSyncPurge.Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                                    log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");

                                                                    // The part's own store name is passed here. sloc,
                                                                    // sAnyIssue and the transfer flags keep building up
                                                                    // across parts, exactly as on the server path.
                                                                    purgeFile = Purge_File_In_Other_Locations(BackupLocation, sFolder, split_Storename, ref sloc, ref sAnyIssue, FileName, sCloudBackupLocation, ref flg_IsLocalTransfer, ref flg_IsServerTransfer, ref flg_IsGoogleDriveTransfer, ref flg_IsOneDriveTransfer, ref flg_IsDropboxTransfer);
                                                                    if (!purgeFile)
                                                                    {
                                                                        log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                        char[] result = BackupLocation.ToCharArray();
                                                                        result[0] = '0';
                                                                        if (sloc)
                                                                            result[1] = '0';
                                                                        if (sAnyIssue)
                                                                            result[2] = '0';
                                                                        result[3] = '0';

                                                                        NewBackupLocation = new string(result);
                                                                        purgeFile = false;

                                                                        log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                        log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                        if (!string.IsNullOrEmpty(sCloudBackupLocation))
                                                                        {
                                                                            char[] result_1 = sCloudBackupLocation.ToCharArray();
                                                                            if (flg_IsLocalTransfer)
                                                                                result_1[0] = '0';
                                                                            if (flg_IsServerTransfer)
                                                                                result_1[1] = '0';
                                                                            if (flg_IsGoogleDriveTransfer)
                                                                                result_1[2] = '0';
                                                                            if (flg_IsOneDriveTransfer)
                                                                                result_1[3] = '0';
                                                                            if (flg_IsDropboxTransfer)
                                                                                result_1[4] = '0';

                                                                            NewCloudBackupLocation = new string(result_1);
                                                                        }
                                                                        log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    }

                                                                    // Removal from Split_Data runs for every part,
                                                                    // whatever the other-location call returned. Only
                                                                    // its own result decides whether the part counts
                                                                    // toward splitBackedup.
                                                                    if (Remove_Split_Data_Entry(sID, split_Storename))
                                                                    {
                                                                        splitBackedup++;
                                                                    }
                                                                }
                                                                // As on the server path, the catalog row is handled
                                                                // only when every part row was removed.
                                                                if (splitBackedup == dt_split.Rows.Count)
                                                                {
                                                                    if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                                                    {
                                                                        NewCloudBackupLocation = sCloudBackupLocation;
                                                                    }
                                                                    purgeFile = true;
                                                                    if (Remove_Catalog_Entry(sID, sStorename, lPathID, sFolder, NewBackupLocation, purgeFile, NewCloudBackupLocation))
                                                                    {
                                                                        if (purgeFile)
                                                                            log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                                        else
                                                                            log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                                    }
                                                                    else
                                                                    {
                                                                        log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                        else
                                        {
                                            log.WriteLog("Local Backup : SF - " + sFolder + " : SN - " + sStorename, LOG0, DEBUG_LOG, "SP");
                                            log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + RBSyncPurge.Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                            // isLocCld and sCloudBackupLocation are logged here
                                            // because, for a single file off the server, they
                                            // decide whether anything below happens at all.
                                            log.WriteLog("Checking backup were run on multiple location: isLocCld - " + isLocCld.ToString(), LOG0, DEBUG_LOG, "SP");
                                            log.WriteLog("Checking backup were run on multiple location: sCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");


                                            // For a single file that is not on the server, the
                                            // catalog row is touched only inside the isLocCld
                                            // branch. Versions with no local or cloud flag keep
                                            // their row.
                                            if (!RBSyncPurge.Is_OnlyServer)
                                            {
                                                if (!string.IsNullOrEmpty(BackupLocation))
                                                {
                                                    log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                    if (isLocCld)
                                                    {
                                                        // There are no parts here, so the entry's own
                                                        // sStorename is passed, and this one call is the
                                                        // only removal attempt for the version.
                                                        purgeFile = Purge_File_In_Other_Locations(BackupLocation, sFolder, sStorename, ref sloc, ref sAnyIssue, FileName, sCloudBackupLocation, ref flg_IsLocalTransfer, ref flg_IsServerTransfer, ref flg_IsGoogleDriveTransfer, ref flg_IsOneDriveTransfer, ref  flg_IsDropboxTransfer);
                                                        if (!purgeFile)
                                                        {
                                                            log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            char[] result = BackupLocation.ToCharArray();
                                                            // On this path neither position 0 nor position 3
                                                            // holds '1', because a '1' in either would have
                                                            // chosen the server path. Clearing them turns any
                                                            // other character there into '0'.
                                                            result[0] = '0';
                                                            if (sloc)
                                                                result[1] = '0';
                                                            if (sAnyIssue)
                                                                result[2] = '0';
                                                            result[3] = '0';

                                                            NewBackupLocation = new string(result);
                                                            purgeFile = false;

                                                            log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + sCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            if (!string.IsNullOrEmpty(sCloudBackupLocation))
                                                            {
                                                                char[] result_1 = sCloudBackupLocation.ToCharArray();
                                                                if (flg_IsLocalTransfer)
                                                                    result_1[0] = '0';
                                                                if (flg_IsServerTransfer)
                                                                    result_1[1] = '0';
                                                                if (flg_IsGoogleDriveTransfer)
                                                                    result_1[2] = '0';
                                                                if (flg_IsOneDriveTransfer)
                                                                    result_1[3] = '0';
                                                                if (flg_IsDropboxTransfer)
                                                                    result_1[4] = '0';

                                                                NewCloudBackupLocation = new string(result_1);
                                                            }
                                                            log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        }

                                                        if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                                        {
                                                            NewCloudBackupLocation = sCloudBackupLocation;
                                                        }
                                                        // true is always passed here, so
                                                        // Remove_Catalog_Entry receives the rewritten
                                                        // location strings together with purgeFile set to
                                                        // true.
                                                        purgeFile = true;
                                                        if (Remove_Catalog_Entry(sID, sStorename, lPathID, sFolder, NewBackupLocation, purgeFile, NewCloudBackupLocation))
                                                        {
                                                            if (purgeFile)
                                                                log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                            else
                                                                log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                        }
                                                        else
                                                        {
                                                            log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A throw here ends only the current version, after some
                                    // removals may already have happened. Later versions still
                                    // run.
                                    log.WriteLog("Excp(examine_Orphan_File) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches failures that happen before the purge block starts, such as
                            // a BackupLocation too short for Substring or a null PatchName with a
                            // non-"0" Patch. The walk continues with the next version.
                            log.WriteLog("Excp(examine_Orphan_File) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a throw outside the per-version try lands here, for example from the first
                // log call. It ends the walk for every remaining version.
                log.WriteLog("Excp(examine_Orphan_File) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Returns the extension without its dot, for example "txt" for "report.txt". It returns ""
        /// for null, empty or extension-less names, and also when GetExtension throws.
        /// </summary>
        public string FileExtOnly(string sFilePath)
        {
            string sExt = "";
            try
            {
                if (!string.IsNullOrEmpty(sFilePath))
                {
                    // Replace removes every '.' in the text returned by GetExtension, not only the
                    // leading one.
                    sExt = Delimon.Win32.IO.Path.GetExtension(sFilePath).Replace(".", ""); //slices the extension along with "." and then replaced "."
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(FileExtOnly()) - Ex : " + ex.Message.ToString(), 0, 0, "SP");
                // sFilePath cannot be null when this line is reached, because null input skips the
                // try body.
                log.WriteLog("FileExtOnly() => sFilePath : " + sFilePath.ToString(), 0, 0, "SP");
            }
            // sExt is returned even after an exception, so a caller cannot tell a failure apart
            // from a name that has no extension.
            return sExt;
        }

        /// <summary>
        /// Walks lstPermVersions from the last entry backwards and renames up to
        /// Purge_KLV_Versions_To_Keep entries with PermExt. With 5 entries and a keep count of 2,
        /// only indexes 4 and 3 are visited.
        /// </summary>
        void update_PermFiles()
        {
            try
            {
                // A null lstPermVersions throws at this point, and the catch at the end logs it.
                // lstFileVersions, by contrast, is null-checked before use.
                if (this.lstPermVersions.Count > 0)
                {
                    // These locals are reused for every entry and are filled only when a rename is
                    // actually attempted.
                    long catID = 0;
                    int keepCount = 0;
                    string storename = "";
                    string filename = "";
                    log.WriteLog("lstPermVersions.Count - " + this.lstPermVersions.Count, LOG0,DEBUG_LOG,"SP");
                    // Walking from the end means the last entries in the list are the ones
                    // considered. Which versions those are depends on the order in which the list
                    // was filled.
                    for (int i = (this.lstPermVersions.Count - 1); i >= 0; --i)
                    {
                        // keepCount also counts entries that are already Purged or that were not
                        // renamed, so they use up the quota as well. A keep count of 0 stops
                        // before the first entry. A negative keep count never matches, and the
                        // whole list is visited without any renaming.
                        if (keepCount == Purge_KLV_Versions_To_Keep)
                        {
                            break;
                        }
                        log.WriteLog("perm - " + i, LOG0, DEBUG_LOG, "SP");
                        log.WriteLog("Purged - " + this.lstPermVersions[i].Purged, LOG0, DEBUG_LOG, "SP");
                        if (!this.lstPermVersions[i].Purged)
                        {
                            // Renaming needs KLV enabled and a positive keep count. Otherwise the
                            // loop only logs.
                            if (KLV_Enabled && Purge_KLV_Versions_To_Keep > 0)
                            {
                                catID = this.lstPermVersions[i].CatID;
                                storename = this.lstPermVersions[i].Storename;
                                // Rename_Catalog_Entry receives the catalog ID, store name,
                                // PermExt and file name. Its bool result is the only thing that
                                // marks the entry as Purged.
                                filename = this.lstPermVersions[i].Filename;
                                // Purged is set only when the rename succeeds, so a later call can
                                // retry the entries that failed.
                                if (Rename_Catalog_Entry(catID, storename, PermExt, filename)) this.lstPermVersions[i].Purged = true;
                            }
                        }
                        keepCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception in the middle of the walk leaves the entries renamed so far marked
                // Purged and the remaining entries unchanged.
                log.WriteLog("Error(update_PermFiles) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Loads the path and encryption-check preferences from the first Preferences row only. If
        /// there are no rows, all existing values are left untouched.
        /// </summary>
        public void GetPreferenceDetails()
        {
            // dtPrefs starts as an empty table, so the Dispose call below has an object to work on
            // unless get_Data returns null.
            DataTable dtPrefs = new DataTable();
            try
            {
                // All columns are selected and each one is looked up by name below, so extra
                // columns in Preferences are ignored.
                string PrefSql = "SELECT * FROM Preferences";
                dtPrefs = RBSyncPurgeDAL.get_Data(PrefSql, "dtPreference");
                // A null table skips all preference loading but still reaches the Dispose step
                // below.
                if (dtPrefs != null)
                {
                    if (dtPrefs.Rows.Count > 0)
                    {
                        // Each column is read in its own try, so a missing column leaves that
                        // preference with its previous value while the others still load.
                        try { Preferences.TempPath = Convert.ToString(dtPrefs.Rows[0]["TempPath"]); } catch { }

                        // Unlike TempPath, the two paths below get the "DrateRel" suffix and a
                        // fallback value. TempPath is kept exactly as read, so an empty value
                        // stays empty.
                        try { Preferences.PatchRefPath = Convert.ToString(dtPrefs.Rows[0]["PatchRefPath"]); } catch { }
                        // A stored path becomes AppendBS(path) + "DrateRel". An empty or null
                        // value falls back to C:\Temp\DrateRel.
                        if (!string.IsNullOrEmpty(Preferences.PatchRefPath)) Preferences.PatchRefPath = AppendBS(Preferences.PatchRefPath) + "DrateRel";
                        else Preferences.PatchRefPath = @"C:\Temp\DrateRel";

                        // FIBTempPath follows the same suffix and fallback rules as PatchRefPath,
                        // so when both are empty they point to the same folder.
                        try { Preferences.FIBTempPath = Convert.ToString(dtPrefs.Rows[0]["FIBTempPath"]); } catch { }
                        if (!string.IsNullOrEmpty(Preferences.FIBTempPath)) Preferences.FIBTempPath = AppendBS(Preferences.FIBTempPath) + "DrateRel";
                        else Preferences.FIBTempPath = @"C:\Temp\DrateRel";

                        try
                        {
                            // Both values are reset before parsing, so a failed parse leaves
                            // ENC_CHECK at 0 with ENC_CHECK_ERR set. Before this block,
                            // ENC_CHECK_ERR is never set.
                            Preferences.ENC_CHECK_ERR = false;
                            Preferences.ENC_CHECK = 0;
                            // A DBNull EncCheck is treated as "0". Text that is not an Int16, such
                            // as "abc" or "40000", throws and takes the catch below.
                            string sENCCheck = ((dtPrefs.Rows[0]["EncCheck"] != DBNull.Value) ? Convert.ToString(dtPrefs.Rows[0]["EncCheck"]) : "0");
                            // An empty string from Convert.ToString leaves ENC_CHECK at the 0 set
                            // above, with no error flag. For example, "5" gives 5.
                            if (!string.IsNullOrEmpty(sENCCheck)) Preferences.ENC_CHECK = Convert.ToInt16(sENCCheck);
                        }
                        catch (Exception)
                        {
                            Preferences.ENC_CHECK_ERR = true;
                        }
                    }
                }
                try
                {
                    // If get_Data returned null, Dispose throws here and the inner catch logs it,
                    // so the EncCheck line below is still written.
                    dtPrefs.Dispose();
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(GetPreferenceDetails()) - 1 Ex : " + ex.Message.ToString(), 0, 0, "SP");
                }
                // This line is reached only when the query step did not throw. When get_Data
                // throws, the outer catch runs instead and no EncCheck value is logged.
                log.WriteLog("EncCheck - " + Preferences.ENC_CHECK, 0, 0, "SP");
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(GetPreferenceDetails()) - 2 Ex : " + ex.Message.ToString(), 0, 0, "SP");
            }
            dtPrefs = null;
        }



        //End of Class - RBSyncPurge
    }
}
