/*
 * Runs one purge pass over the file versions of a single backup set, held in lstFileVersions, and
 * shows progress against the set and file counts. For each version it reads the positional
 * backup-location and cloud-location flag strings and loads the matching cloud credentials into
 * shared instance fields. It then decides purgability from SyncMethod, age and the rbsql hold-back
 * rule, and removes the stored copies. Removal keeps a fixed order: the server copy through
 * Sync_FTP, then other locations through Purge_File_In_Other_Locations, then Split_Data rows, then
 * Remove_Catalog_Entry, and each later step runs only when the earlier ones allow it. Results
 * leave through each version's Remarks, the Counter totals, Purged_Extns and MAX_Limit_Exceeded.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Data;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
      
        /// <summary>
        /// Walks every stored version in lstFileVersions and decides whether each may be purged. A
        /// version is first judged by sync mode and age, then held back if it is the first full or
        /// the first non-full rbsql file seen. A purgable version is removed from the server or
        /// local store, then from the other flagged locations, and its catalog row is deleted or
        /// rewritten. Each version runs in its own try block, so one failing version is logged and
        /// the loop goes on to the next. A cancel request, or the transaction or time limit, ends
        /// the loop early.
        /// </summary>
        private void examine_File_Non_KLV()
        {
            bool bBaseFound = false;
            // Rebuilt from scratch on every pass, so it always describes the version about to be
            // examined. The same text goes to the status display and to the log at LOG2.
            String sProgress = "";
            // iCount goes up before the cancel check. When a cancel stops the loop, the last
            // progress text shown therefore already names a version that was never examined.
            Int64 iCount = 0;
            // These two flags span the whole loop, not one version. Only the first full rbsql file
            // and the first non-full rbsql file met in list order are kept. Which files count as
            // "recent" therefore depends on the order of lstFileVersions.
            Boolean bRecentBaseFileFound = false;
            Boolean bRecentPatchFileFound = false;

            // Any exception that escapes the per-version try is logged here. In that case the
            // lstPermVersions.Clear() further down is skipped.
            try
            {
                log.WriteLog("calling examine_File_Non_KLV()...", LOG0, DEBUG_LOG , "SP");               

                // iCounter goes up only for versions that pass the cancel check, so for those
                // versions it equals iCount. Its value reaches Remarks only for a moment, because
                // the age branch overwrites it at once with the age in days.
                int iCounter = 0;
                int iCounter1 = 0;
                // Patch_CatID is reset on every call even though nothing below reads it.
                Patch_CatID = 0;
                int iTotalFSize = 0;
                int iPurgeFMinutes = 0;
                int iPurgableFileSize1 = 0;
                int iPurgableFileSize2 = 0;
                
                // The flags and location strings declared here live outside the loop. Each version
                // resets them before use, so no value leaks from one version into the next.
                bool bHasPurgedfile = true;
                // Holds the result of the latest Remove_Catalog_Entry call. It is read only right
                // after that call, to choose between the success log lines and the failure line.
                bool bUpdateSuccess = false;

                // Carries the result of Purge_File_In_Other_Locations into Remove_Catalog_Entry.
                // After the catalog call, true gives the "removed" log line and false gives the
                // "updated" one.
                Boolean bPFileFound_onOther_Locations = false;
                // These two are filled through ref by Purge_File_In_Other_Locations. They decide
                // whether positions 1 and 2 of the backup-location string are cleared to '0' in
                // the rewrite.
                Boolean bPFileFound_onOther_NASLocation = false;
                Boolean bPFileFound_onOther_AWSLocation = false;                
                // While this is false, Purge_File_In_Other_Locations is never called for the
                // version and no location string is rewritten, so sBackupLocationNew stays empty
                // for the catalog call.
                Boolean bFileFound_onOther_CloudLocations = false;
                // Stays "" unless a rewrite builds a new flag string. It is passed to
                // Remove_Catalog_Entry even when empty, and unlike the cloud string it is never
                // given the old value as a fallback.
                string sBackupLocationNew = "";
                // Filled by a cloud-flag rewrite. When no rewrite ran, it is set to the original
                // cloudbackuplocation just before each Remove_Catalog_Entry call.
                string sCloudBackupLocationNew = "";

                // When the cloud string is rewritten, these flags clear positions in a fixed
                // order: Google Drive position 0, OneDrive 1, AWS 2, Dropbox 3 and FTP 4. Each one
                // is set through ref by Purge_File_In_Other_Locations.
                Boolean sIsFileFoundGoogleCCloudLocations = false;
                Boolean sIsFileFoundOnedriveCloudLocations = false;
                Boolean sIsFileFoundAWSCloudLocations = false;
                Boolean sIsFileFoundDrobBoxCloudLocations = false;
                Boolean sIsFileFoundFTPCloudLocations = false;

                // The loop bound is read on every pass, so the list must not change size while the
                // loop runs.
                for (int j = 0; j < lstFileVersions.Count; j++)
                {
                    // Declared inside the loop, so it starts false for each version and becomes
                    // true only through the backup-location checks below.
                    Boolean IsMainFile = false;
                    // iCount is the 1-based position shown in the progress text, for example "(3
                    // of 10 File(s))".
                    iCount++;

                    // Every culture except "English US" builds its progress text from the
                    // sSync1/2/3 strings. English US uses the fixed wording below.
                    if (RKey.strCulture != "English US")
                    {
                        // sSync2 stands where the English text has "of" in both counts, and sSync3
                        // stands where it has "File(s)", so both languages share one layout.
                        sProgress = sSync1 + ": " + sBackupDateDisplay + " (#" + iBackupSetCounter + " " + sSync2 + " " + dtBackupAuditInfo.Rows.Count + ") (" + iCount + " " + sSync2 + " " + lstFileVersions.Count + " " + sSync3 + ")";
                        Update_Status_Message(sProgress);
                    }
                    else
                    {
                        // Here "#2 of 5" would mean iBackupSetCounter 2 against five rows in
                        // dtBackupAuditInfo, and "(3 of 10 File(s))" would mean the third of ten
                        // versions in lstFileVersions.
                        sProgress = "Synchronizing: " + sBackupDateDisplay + " (#" + iBackupSetCounter + " of " + dtBackupAuditInfo.Rows.Count + ") (" + iCount + " of " + lstFileVersions.Count + " File(s))";
                        Update_Status_Message(sProgress);
                    }

                    // Written for every version reached, including one that the cancel check just
                    // below then stops.
                    log.WriteLog(sProgress, LOG2, DEBUG_LOG, "SP");                    

                    // Cancel is checked before any work on this version, so a version already in
                    // progress is always finished. The comparison ignores case.
                    if (!string.IsNullOrEmpty(BackupProgressStatus) && BackupProgressStatus.ToUpper() == "CANCEL")
                    {
                        // Versions after this point are never visited, so their Remarks keep
                        // whatever they held before this call. Only visited versions have Remarks
                        // reset.
                        break;
                    }

                    iCounter = iCounter + 1;                    

                    try
                    {
                        // The version's fields are copied into locals once. Later changes, such as
                        // removing "/" from sSubfolder, touch only the local copy and not
                        // lstFileVersions[j].Subfolder.
                        Int64 iCatalogID = lstFileVersions[j].CatID;
                        string strStorename = lstFileVersions[j].Storename;
                        string sSubfolder = lstFileVersions[j].Subfolder;
                        Int64 iPrepSize = lstFileVersions[j].PrepSize;
                        Int64 iLPathID = lstFileVersions[j].LPathID;
                        string sBackupLocation = lstFileVersions[j].BackupLocation;
                        // sPatch, sPatchName, sFullPFolder and sBasePatchName are read only by the
                        // detail log below. No purge decision in this method uses them.
                        string sPatch = lstFileVersions[j].Patch;
                        string sPatchName = lstFileVersions[j].PatchName;
                        string sFullPFolder = lstFileVersions[j].FullPFolder;
                        string sBasePatchName = lstFileVersions[j].BasePatchName;
                        // bSplit picks the per-part path in both the purge branch and the retained
                        // branch. iSplitCount is read only in the retained branch, where it is
                        // compared with the Split_Data row count.
                        Boolean bSplit = lstFileVersions[j].Bsplit;
                        Int64 iSplitCount = lstFileVersions[j].Splitcount;
                        // Starts as "" and is assigned inside the credential block. If that block
                        // throws before the assignment, every later cloud check treats the version
                        // as having no cloud location.
                        string cloudbackuplocation = "";
                        DateTime dtBackupDate;
                        DateTime dtDateTimeNow;
                        int iDaysDifference1;
                        Boolean IsPurgable = false;
                        string sFilename;
                        string sIsDependentFile;
                        string sFileExt1;

                        // The cloud credentials are cleared for every version first, so a version
                        // that has no cloud location never inherits the previous version's keys.
                        // An exception in this block is swallowed. The version then goes on with
                        // whatever credentials were set before the failure.
                        try
                        {

                            // All AWS fields are emptied here. Only the S3 branch below fills them
                            // again, from the gDriveList entry whose CloudID matches the version's
                            // S3ID.
                            rbAWSAccessKey = "";
                            rbAWSSecretKey = "";
                            rbAWSBucketName = "";
                            rbAWSRegionEndpoint = "";

                            // Google Drive and OneDrive values are cleared too. The two file IDs
                            // are reloaded from the version just below, so none carry over from
                            // the previous version.
                            GoogleDriveRootFolderID = "";
                            GoogleDriveJasonName = "";
                            OneDriveFileID = "";
                            GoogleDriveFileID = "";

                            // Dropbox values are emptied the same way. They are filled again only
                            // when position 4 of the cloud string is '1' and a matching entry
                            // exists.
                            Dropbox_AccessKey = "";
                            Dropbox_SecretKey = "";
                            Dropbox_RedirectUri = "";
                            Dropbox_AccessToken = "";
                            Dropbox_RefreshToken = "";


                            // These four transfer flags are instance fields. The Split_Data loops
                            // later read them to decide whether each part's own Drive and OneDrive
                            // IDs replace the version-level ones.
                            IsS3Transfer = false;
                            IsGoogleDriveTransfer = false;
                            IsOneDriveTransfer = false;
                            IsDropboxTransfer = false;

                            // iS3ID, iGDID and iDBXID each select one gDriveList entry by CloudID
                            // in the branches below.
                            cloudbackuplocation = lstFileVersions[j].CloudBackupLocation;
                            int iS3ID = lstFileVersions[j].S3ID;
                            int iODID = lstFileVersions[j].ODID;
                            int iGDID = lstFileVersions[j].GDID;
                            int iDBXID = lstFileVersions[j].DBXID;
                            // These version-level file IDs are set even when no cloud flag is on.
                            // Split parts may later replace them row by row.
                            OneDriveFileID = lstFileVersions[j].OneDriveFileID;
                            GoogleDriveFileID = lstFileVersions[j].GoogleDriveFileID;
                            
                            // cloudbackuplocation is a string of '0'/'1' flags read by position.
                            // Position 0 or 3 means S3, 1 means Google Drive, 2 means OneDrive and
                            // 4 means Dropbox. A string shorter than five characters throws inside
                            // this try, so the cloud setup for that version stops partway.
                            if (!string.IsNullOrEmpty(cloudbackuplocation))
                            {
                                // Substring throws when a position is past the end of the string.
                                // A four-character string passes positions 0 to 3 but fails at
                                // position 4, after any S3, Google Drive and OneDrive setup has
                                // already run.
                                if (cloudbackuplocation.Substring(0, 1) == "1" || cloudbackuplocation.Substring(3, 1) == "1")
                                {
                                    // IsS3Transfer is set before the lookup. It stays true even
                                    // when the lookup then throws and the AWS fields stay empty.
                                    IsS3Transfer = true;
                                    // FirstOrDefault returns null when no entry matches iS3ID.
                                    // Reading AccessKey then throws and is swallowed by the catch
                                    // below.
                                    var gDCloud = gDriveList.FirstOrDefault(x => x.CloudID == iS3ID);
                                    rbAWSAccessKey = gDCloud.AccessKey;
                                    rbAWSSecretKey = gDCloud.SecretKey;
                                    rbAWSBucketName = gDCloud.BucketName;
                                    rbAWSRegionEndpoint = gDCloud.Region;
                                    FtpUsernName = FtpUsernName;
                                }
                                // Runs only when the S3 branch above did not throw, because an
                                // exception there leaves the whole try.
                                if (cloudbackuplocation.Substring(1, 1) == "1")
                                {
                                    IsGoogleDriveTransfer = true;
                                    var gDCloud = gDriveList.FirstOrDefault(x => x.CloudID == iGDID);
                                    // Only RootFolder is taken from the entry. The Drive file ID
                                    // comes from the version itself.
                                    GoogleDriveRootFolderID = gDCloud.RootFolder;
                                    // The Google Drive token file name is built from the cloud ID.
                                    // For example, GDID 7 gives "7_token.json".
                                    GoogleDriveJasonName = iGDID + "_token.json";
                                }

                                // OneDrive gets no credential lookup here. Only the transfer flag
                                // is set, and its file ID was already taken from the version.
                                if (cloudbackuplocation.Substring(2, 1) == "1")
                                {
                                    IsOneDriveTransfer = true;
                                }
                                if (cloudbackuplocation.Substring(4, 1) == "1")
                                {
                                    IsDropboxTransfer = true;

                                    // If no entry has a CloudID equal to iDBXID, reading AccessKey
                                    // throws. The Dropbox fields then stay empty while
                                    // IsDropboxTransfer stays true.
                                    var gDCloud = gDriveList.FirstOrDefault(x => x.CloudID == iDBXID);
                                    Dropbox_AccessKey = gDCloud.AccessKey;
                                    Dropbox_SecretKey = gDCloud.SecretKey;
                                    Dropbox_RedirectUri = gDCloud.Dropbox_RedirectUri;
                                    Dropbox_AccessToken = gDCloud.Dropbox_AccessToken;
                                    Dropbox_RefreshToken = gDCloud.Dropbox_RefreshToken;

                                }
                            }
                        }
                        catch (Exception exp)
                        {
                        }
                        // The age used for the day criterion comes from local time, so Now and
                        // DateStamp are assumed to be in the same time zone.
                        dtBackupDate = lstFileVersions[j].DateStamp;
                        dtDateTimeNow = System.DateTime.Now;
                        iDaysDifference1 = 0;
                        IsPurgable = false;
                        sFilename = "";
                        
                        // sFilename feeds the extension test, the detail log and
                        // Purge_File_In_Other_Locations. The server delete never uses it, because
                        // Sync_FTP is given the store name.
                        if (iLPathID == 0)
                            sFilename = lstFileVersions[j].Filename;                        
                        else
                            sFilename = lstFileVersions[j].LPFilename;

                        try
                        {
                            // TotalDays is rounded to the nearest whole day, with midpoints
                            // rounding to even. For example, 2.6 days gives 3. If the conversion
                            // fails, the age stays 0, and under SyncMethod 1 the version then
                            // counts as newer than any positive day limit.
                            iDaysDifference1 = Convert.ToInt32((dtDateTimeNow - dtBackupDate).TotalDays);
                        }
                        catch (Exception excp1)
                        {                            
                            log.WriteLog("Excp(examine_BackupSet) - " + excp1.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                        }

                        // DependentFolder drives the full-or-patch test for rbsql files. A null
                        // value there makes ToLower throw, and the per-version catch then logs the
                        // error and moves on to the next version.
                        sIsDependentFile = lstFileVersions[j].DependentFolder;
                        // The result is compared with "rbsql", ignoring case. The rbsql hold-back
                        // therefore applies only when FileExtOnly returns exactly those letters,
                        // with nothing else around them.
                        sFileExt1 = FileExtOnly(sFilename);                        

                        // This is a main (server) file when backup-location flag 0 or 3 is set, or
                        // when no backup location is recorded at all. An empty location therefore
                        // always counts as a main file.
                        if (!string.IsNullOrEmpty(sBackupLocation))
                        {
                            // A non-empty string shorter than four characters makes Substring
                            // throw here. That ends the version in the per-version catch before
                            // any purge decision is made.
                            if (sBackupLocation.Substring(0, 1) == "1" || sBackupLocation.Substring(3, 1) == "1")
                            {
                                IsMainFile = true;
                            }
                        }
                        else
                        {
                            IsMainFile = true;
                        }

                        bPFileFound_onOther_NASLocation = false;
                        bPFileFound_onOther_AWSLocation = false;
                        bFileFound_onOther_CloudLocations = false;
                        // bPFileFound_onOther_Locations starts true. It becomes false only where
                        // the code below rewrites the location strings. Remove_Catalog_Entry
                        // receives this flag along with the rewritten strings.
                        bPFileFound_onOther_Locations = true;
                        sBackupLocationNew = "";
                        if (!string.IsNullOrEmpty(sBackupLocation))
                        {
                            // In sBackupLocation, positions 1 and 2 are the other locations. Later
                            // code clears them from the NAS and AWS results of
                            // Purge_File_In_Other_Locations.
                            if (sBackupLocation.Substring(1, 1) == "1" || sBackupLocation.Substring(2, 1) == "1")
                            {
                                bFileFound_onOther_CloudLocations = true;
                            }
                        }

                        sIsFileFoundGoogleCCloudLocations = false;
                        sIsFileFoundOnedriveCloudLocations = false;
                        sIsFileFoundAWSCloudLocations = false;
                        sIsFileFoundDrobBoxCloudLocations = false;
                        sIsFileFoundFTPCloudLocations = false;
                        sCloudBackupLocationNew = "";
                        // The five checks short-circuit at the first '1'. So a four-character
                        // string such as "0010" passes, but "0000" reaches position 4, throws, and
                        // the per-version catch ends that version.
                        if (!string.IsNullOrEmpty(cloudbackuplocation))
                        {                            
                            // Any cloud flag that is set marks the file as present elsewhere. This
                            // makes Purge_File_In_Other_Locations run after the main delete.
                            if (cloudbackuplocation.Substring(0, 1) == "1" || cloudbackuplocation.Substring(1, 1) == "1" || cloudbackuplocation.Substring(2, 1) == "1" || cloudbackuplocation.Substring(3, 1) == "1" || cloudbackuplocation.Substring(4, 1) == "1")
                            {                                
                                bFileFound_onOther_CloudLocations = true;
                            }
                        }


                        try
                        {
                            // The detailed per-version dump is written only when NPLogs is
                            // "rbsync", in any case. A null field would throw here, but the empty
                            // catch discards the error, so logging never stops the purge.
                            if (RKey.NPLogs.ToLower() == "rbsync")
                            {
                                // j is the 0-based list index, one less than the iCount shown in
                                // the progress text.
                                log.WriteLog("VersionCount: " + j.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("CatalogID: " + iCatalogID.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("Filename: " + sFilename, LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("Storename: " + strStorename, LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("PrepSize: " + iPrepSize.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("LPathID: " + iLPathID.ToString(), LOG0, DEBUG_LOG, "SP");

                                log.WriteLog("BackupLoction: " + sBackupLocation.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("Patch: " + sPatch.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("PatchName: " + sPatchName.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("FullPFolder: " + sFullPFolder.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("BasePatchName: " + sBasePatchName.ToString(), LOG0, DEBUG_LOG, "SP");
                                
                                log.WriteLog("BackupDate: " + dtBackupDate.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("DateNow: " + dtDateTimeNow.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("DaysDifference: " + iDaysDifference1.ToString(), LOG0, DEBUG_LOG, "SP");
                                // The retention settings are logged with every version. The
                                // decision below reads only Purge_Days_To_Keep.
                                log.WriteLog("BackupSetsToKeep: " + Purge_Sets_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("PurgeDays: " + Purge_Days_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("KLVVersions: " + Purge_KLV_Versions_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("FileExtension: " + sFileExt1.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("DependentFolder: " + sIsDependentFile.ToString(), LOG0, DEBUG_LOG, "SP");
                            }
                            
                        }
                        catch (Exception exp)
                        {
                        }

                        // Remarks is cleared first, so it records only this run's decision:
                        // "D<days>" when the version is kept by age, "P" when it is purged.
                        lstFileVersions[j].Remarks = "";

                        // With SyncMethod 0 every version may be purged, and age is ignored. With
                        // SyncMethod 1 a version is kept while it is younger than
                        // Purge_Days_To_Keep. For example, a limit of 30 with an age of 29 keeps
                        // it, and an age of 30 allows the purge. Any other SyncMethod leaves
                        // IsPurgable false.
                        if (SyncMethod == 0)                                                       
                        {                           
                            IsPurgable = true;

                        }                            
                        else if (SyncMethod == 1)
                        {
                            if (Purge_Days_To_Keep > iDaysDifference1)
                            {
                                // Written at LOG3 each time the age rule keeps a version.
                                log.WriteLog("DE - 1", LOG3, DEBUG_LOG, "SP");

                                // The first value written to Remarks is at once replaced by the
                                // age in days.
                                lstFileVersions[j].Remarks = "D" + iCounter;
                                lstFileVersions[j].Remarks = "D" + iDaysDifference1;

                                // The RETAINED line carries the Remarks value, for example "D12"
                                // for a version twelve days old.
                                log.WriteLog("STORENAME : "+lstFileVersions[j].Storename, LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("RETAINED  : " + sSubfolder + " : " + "Days(s) criteria met(" + lstFileVersions[j].Remarks + ")", LOG0, DEBUG_LOG, "SP");                                
                            }
                            else
                            {
                                // An age equal to or above the limit makes the version purgable. A
                                // DateStamp in the future gives a negative age, which even a limit
                                // of 0 still keeps, because 0 > -1.
                                IsPurgable = true;
                            }
                        }

                        // The limit checks run after the decision but before any deletion, so the
                        // version that hits a limit is left untouched. Files_Selected is compared
                        // with ==, so a count that is already past the limit does not stop the
                        // loop. A limit of 0 turns the check off.
                        if (RKey.MaxSyncTransactions > 0)
                        {
                            // For example, with a limit of 100 the loop stops when Files_Selected
                            // is exactly 100. This method reads Files_Selected but never changes
                            // it.
                            if (Counter.Files_Selected == RKey.MaxSyncTransactions)
                            {
                                log.WriteLog("MaxSyncTransactions limit reached.(" + RKey.MaxSyncTransactions + ")", LOG0, DEBUG_LOG, "SP");
                                // MAX_Limit_Exceeded is set before the break, so the caller can
                                // tell a limit stop from a normal end. A cancel break does not set
                                // it.
                                MAX_Limit_Exceeded = true;
                                break;
                            }
                        }
                        if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                        {

                            // sw1 is a stopwatch owned outside this method. The minutes counted
                            // here therefore cover the whole run so far, not just this version.
                            TimeSpan t = sw1.Elapsed;
                            // For example, with PurgeMinutes set to 30, the loop stops at the
                            // first check where sw1 shows 30.0 minutes or more. The check runs
                            // once per version, so one slow version can run past the limit before
                            // it is noticed.
                            if (BackupSetUp_INI_Info.PurgeMinutes <= t.TotalMinutes)
                            {

                                log.WriteLog("PurgeMinutes limit reached.(" + t.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
                                // Both limits set the same flag. A caller reading
                                // MAX_Limit_Exceeded cannot tell whether the time limit or the
                                // transaction limit was hit.
                                MAX_Limit_Exceeded = true;
                                break;
                            }
                        }
                        // For rbsql database backups, unless BUType is 3, the first full file and
                        // the first non-full file met are kept. This keeps the newest restorable
                        // base and patch in place whatever the age rule said. The extension check
                        // ignores case.
                        if(sFileExt1.ToLower()=="rbsql" )
                        {
                            // With BUType 3, no rbsql version is held back, and the SyncMethod
                            // decision alone stands.
                            if (BUType != 3)
                            {
                                // The first full file reached takes this slot even when the age
                                // rule had already kept it. A file kept by age can therefore use
                                // up the hold-back, and no older full file is protected.
                                if (!bRecentBaseFileFound)
                                {
                                    // A file counts as "full" when DependentFolder equals "full",
                                    // ignoring case. Any other value, including an empty one,
                                    // counts as a patch.
                                    if (sIsDependentFile.ToLower() == "full")
                                    {
                                        // The hold-back does not change Remarks. Remarks stays ""
                                        // after a purgable decision, or keeps "D<days>" from the
                                        // age rule.
                                        IsPurgable = false;
                                        bRecentBaseFileFound = true;

                                        log.WriteLog("Recent Base File : " + sFilename + " SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                                // Both checks run on the same version, but one file can fill only
                                // one slot, because it is either "full" or not.
                                if (!bRecentPatchFileFound)
                                {
                                    if (sIsDependentFile.ToLower() != "full")
                                    {
                                        // From here on, every later non-full rbsql file is left to
                                        // the age rule alone.
                                        IsPurgable = false;
                                        bRecentPatchFileFound = true;

                                        log.WriteLog("Recent Patch File : " + sFilename + " SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                            }
                        }

                        // Deletion starts only here. Everything above this point only decides and
                        // logs.
                        if (IsPurgable)
                        {

                            // The same location flags computed earlier are worked out again here,
                            // before the purge.
                            if (!string.IsNullOrEmpty(sBackupLocation))
                            {
                                if (sBackupLocation.Substring(0, 1) == "1" || sBackupLocation.Substring(3, 1) == "1")
                                    IsMainFile = true;
                            }
                            else
                                IsMainFile = true;
                            bPFileFound_onOther_NASLocation = false;
                            bPFileFound_onOther_AWSLocation = false;
                            bFileFound_onOther_CloudLocations = false;
                            bPFileFound_onOther_Locations = true;
                            sBackupLocationNew = "";

                            if (!string.IsNullOrEmpty(sBackupLocation))
                            {
                                if (sBackupLocation.Substring(1, 1) == "1" || sBackupLocation.Substring(2, 1) == "1")
                                    bFileFound_onOther_CloudLocations = true;
                            }

                            sIsFileFoundGoogleCCloudLocations = false;
                            sIsFileFoundOnedriveCloudLocations = false;
                            sIsFileFoundAWSCloudLocations = false;
                            sIsFileFoundDrobBoxCloudLocations = false;
                            sIsFileFoundFTPCloudLocations = false;
                            sCloudBackupLocationNew = "";

                            if (!string.IsNullOrEmpty(cloudbackuplocation))
                            {
                                if (cloudbackuplocation.Substring(0, 1) == "1" || cloudbackuplocation.Substring(1, 1) == "1" || cloudbackuplocation.Substring(2, 1) == "1" || cloudbackuplocation.Substring(3, 1) == "1" || cloudbackuplocation.Substring(4, 1) == "1")
                                {                                
                                    bFileFound_onOther_CloudLocations = true;
                                }
                            }

                            // Remarks reads "P" as soon as the purge starts, even if a deletion
                            // below then fails.
                            lstFileVersions[j].Remarks = "P";
                            // Every "/" is taken out of the subfolder before it is used. The
                            // cleaned name is used for the FTP delete, the catalog update and the
                            // Purged_Extns list.
                            sSubfolder = sSubfolder.Replace("/", "");
                            log.WriteLog("PURGE FILE: Ext(" + sSubfolder + "); ID(" + iCatalogID + "); SN("+ strStorename +")", LOG0, DEBUG_LOG, "SP");
                            try
                            {
                                // One FTP client is created lazily and then reused for all
                                // versions in the run.
                                if (objFtp == null)
                                    objFtp = new FTPClient();

                                // A split file is stored as several parts listed in Split_Data
                                // under its CatID. Each part is deleted on its own, and the
                                // catalog entry is removed only when every part's Split_Data row
                                // was removed.
                                if (bSplit)
                                {
                                    log.WriteLog("Calling Sync_FTP() : SF - " + sSubfolder + " : SN - " + strStorename, LOG0, DEBUG_LOG, "SP");

                                    // iCounter3 counts the Split_Data rows removed for this
                                    // version. After the loop it is compared with the number of
                                    // rows fetched.
                                    Int64 iCounter3 = 0;
                                    string sSplitStorename="";
                                    Int64 sSplitSize = 0;                           
                            
                                    // The query returns one row per stored part of this version,
                                    // matched on CatID.
                                    string SQL1 = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + iCatalogID;

                                    DataTable dataSplit = new DataTable();
                                    // Type-1 databases set to use stored procedures read the parts
                                    // through a procedure. Otherwise the query text built above is
                                    // used.
                                    if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                    {
                                        // Both paths must return the same four columns, because
                                        // the loop reads StoreName, SplitSize, GoogleDriveFileID
                                        // and OneDriveFileID by name.
                                        dataSplit = Get_Data_Split_Data_Stored_Procedure(iCatalogID);
                                    }
                                    else
                                    {
                                        log.WriteLog("[examine_File] Split : QUERY " + SQL1, LOG3, DEBUG_LOG, "SP");
                                        dataSplit =  RBSyncPurgeDAL.get_Data(SQL1, "Split_Data");
                                    }
                                    // A null table or zero rows skips both the loop and the
                                    // catalog step. A split version with no listed parts therefore
                                    // keeps its catalog entry.
                                    if (dataSplit != null && dataSplit.Rows.Count > 0)
                                    {
                                        for (int h = 0; h < dataSplit.Rows.Count; h++)
                                        {
                                            // Each part is deleted and tracked by its own
                                            // StoreName. The version's strStorename is used only
                                            // in the final catalog call.
                                            sSplitStorename = dataSplit.Rows[h]["StoreName"].ToString();
                                            // Convert.ToInt64 throws on a DBNull SplitSize. That
                                            // ends this version in the catch, after any earlier
                                            // parts were already handled.
                                            sSplitSize = Convert.ToInt64(dataSplit.Rows[h]["SplitSize"]);
                                            
                                            try
                                            {
                                                // For cloud transfers, each part carries its own
                                                // Drive and OneDrive file IDs. These overwrite the
                                                // version-level IDs set earlier.
                                                if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer|| IsDropboxTransfer)
                                                {
                                                    // DBNull.ToString returns "". A part with no stored
                                                    // ID therefore clears the version-level ID rather
                                                    // than keeping it.
                                                    GoogleDriveFileID = dataSplit.Rows[h]["GoogleDriveFileID"].ToString();
                                                    OneDriveFileID = dataSplit.Rows[h]["OneDriveFileID"].ToString();
                                                }
                                            }
                                            catch (Exception exp)
                                            {

                                            }


                                            // IsMainFile was settled before the loop, so every
                                            // part of one version takes the same server or local
                                            // path.
                                            if (IsMainFile)
                                            {
                                                log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + sSplitStorename, LOG0, DEBUG_LOG, "SP");
                                                // Sync_FTP deletes this part from the server. The
                                                // other locations are cleaned only when that delete
                                                // succeeds.
                                                if (objFtp.Sync_FTP(sSubfolder, sSplitStorename, iPrepSize, false, IsRenameInSync, SyncRenamePrefix))
                                                {
                                                    log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                    if (!Is_OnlyServer)
                                                    {
                                                        if (!string.IsNullOrEmpty(sBackupLocation))
                                                        {
                                                            log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            if (bFileFound_onOther_CloudLocations)
                                                            {
                                                                // The NAS/AWS and cloud found-flags are passed by
                                                                // ref. Purge_File_In_Other_Locations sets them, and
                                                                // they pick which location flags are cleared below.
                                                                bPFileFound_onOther_Locations = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStorename, ref bPFileFound_onOther_NASLocation, ref bPFileFound_onOther_AWSLocation, sFilename, cloudbackuplocation, ref sIsFileFoundGoogleCCloudLocations, ref sIsFileFoundOnedriveCloudLocations, ref sIsFileFoundAWSCloudLocations, ref sIsFileFoundDrobBoxCloudLocations, ref sIsFileFoundFTPCloudLocations);
                                                                // Only a false result rewrites the strings. A true
                                                                // result leaves sBackupLocationNew empty and the
                                                                // flag true for the catalog call.
                                                                if (!bPFileFound_onOther_Locations)
                                                                {
                                                                    log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    // Flags 0 and 3 of the backup location are always
                                                                    // cleared. Flags 1 and 2 are cleared only where the
                                                                    // other-location purge reports the file was found.
                                                                    // For example, "1110" with only NAS found becomes
                                                                    // "0010".
                                                                    char[] c = sBackupLocation.ToCharArray();
                                                                    c[0] = '0';
                                                                    if (bPFileFound_onOther_NASLocation)
                                                                        c[1] = '0';
                                                                    if (bPFileFound_onOther_AWSLocation)
                                                                        c[2] = '0';
                                                                    c[3] = '0';
                                                                    sBackupLocationNew = new string(c);
                                                                    // With several parts, each call overwrites the
                                                                    // found-flags and this result. The values the
                                                                    // catalog step sees therefore come from the last
                                                                    // part handled.
                                                                    bPFileFound_onOther_Locations = false;
                                                                    log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                    log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + cloudbackuplocation, LOG0, DEBUG_LOG, "SP");

                                                                    // Each cloud flag is cleared only where that store
                                                                    // reported the file. For example, "10101" with
                                                                    // Google and Dropbox found becomes "00100". A
                                                                    // version with no cloud location stored ("")
                                                                    // keeps it as it is.
                                                                    if (!string.IsNullOrEmpty(cloudbackuplocation))
                                                                    {
                                                                        char[] chrFinalupdCloudBackupLocation = cloudbackuplocation.ToCharArray();
                                                                        if (sIsFileFoundGoogleCCloudLocations)
                                                                            chrFinalupdCloudBackupLocation[0] = '0';
                                                                        if (sIsFileFoundOnedriveCloudLocations)
                                                                            chrFinalupdCloudBackupLocation[1] = '0';
                                                                        if (sIsFileFoundAWSCloudLocations)
                                                                            chrFinalupdCloudBackupLocation[2] = '0';
                                                                        if (sIsFileFoundDrobBoxCloudLocations)
                                                                            chrFinalupdCloudBackupLocation[3] = '0';
                                                                        if (sIsFileFoundFTPCloudLocations)
                                                                            chrFinalupdCloudBackupLocation[4] = '0';
                                                                        sCloudBackupLocationNew = new string(chrFinalupdCloudBackupLocation);
                                                                    }
                                                                    log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sCloudBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // When the backup location is empty but the server
                                                            // delete succeeded, the part's Split_Data row is
                                                            // still removed below, with no location rewrite.
                                                            log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");                                                            
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // In server-only mode, other locations are not
                                                        // purged. Only the server flags 0 and 3 are cleared,
                                                        // and the catalog is updated rather than the row
                                                        // removed.
                                                        if (bFileFound_onOther_CloudLocations)
                                                        {
                                                            log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            // Only positions 0 and 3 change. Positions 1 and 2
                                                            // keep their stored values, because no other
                                                            // location was touched in server-only mode.
                                                            char[] c = sBackupLocation.ToCharArray();
                                                            c[0] = '0';                                                             
                                                            c[3] = '0';
                                                            sBackupLocationNew = new string(c);
                                                            bPFileFound_onOther_Locations = false;
                                                            log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");                                                            
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                                    // continue moves to the next part, not the next
                                                    // version. The skipped part leaves iCounter3 one
                                                    // short, so the catalog step after the loop does not
                                                    // run.
                                                    continue;
                                                }
                                                // The Split_Data row is removed only when the server
                                                // delete succeeded. iCounter3 counts rows removed.
                                                if (Remove_Split_Data_Entry(iCatalogID, sSplitStorename))
                                                    iCounter3++;
                                            }
                                            else
                                            {

                                                // For a local (non-main) file there is no server
                                                // delete. A part's Split_Data row is removed only
                                                // when other locations exist, the mode is not
                                                // server-only and a backup location is recorded.
                                                // Without that, the counter stays short and the
                                                // catalog entry is kept.
                                                log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + sSplitStorename, LOG0, DEBUG_LOG, "SP");
                                                log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                if (!Is_OnlyServer)
                                                {
                                                    if (!string.IsNullOrEmpty(sBackupLocation))
                                                    {
                                                        log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        if (bFileFound_onOther_CloudLocations)
                                                        {
                                                            // For a local part this call is the only deletion,
                                                            // because there is no server step before it.
                                                            bPFileFound_onOther_Locations = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStorename, ref bPFileFound_onOther_NASLocation, ref bPFileFound_onOther_AWSLocation, sFilename, cloudbackuplocation, ref sIsFileFoundGoogleCCloudLocations, ref sIsFileFoundOnedriveCloudLocations, ref sIsFileFoundAWSCloudLocations, ref sIsFileFoundDrobBoxCloudLocations, ref sIsFileFoundFTPCloudLocations);
                                                            if (!bPFileFound_onOther_Locations)
                                                            {
                                                                log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                char[] c = sBackupLocation.ToCharArray();
                                                                c[0] = '0';
                                                                if (bPFileFound_onOther_NASLocation)
                                                                    c[1] = '0';
                                                                if (bPFileFound_onOther_AWSLocation)
                                                                    c[2] = '0';
                                                                c[3] = '0';
                                                                sBackupLocationNew = new string(c);
                                                                bPFileFound_onOther_Locations = false;
                                                                log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + cloudbackuplocation, LOG0, DEBUG_LOG, "SP");

                                                                if (!string.IsNullOrEmpty(cloudbackuplocation))
                                                                {
                                                                    char[] chrFinalupdCloudBackupLocation = cloudbackuplocation.ToCharArray();
                                                                    if (sIsFileFoundGoogleCCloudLocations)
                                                                        chrFinalupdCloudBackupLocation[0] = '0';
                                                                    if (sIsFileFoundOnedriveCloudLocations)
                                                                        chrFinalupdCloudBackupLocation[1] = '0';
                                                                    if (sIsFileFoundAWSCloudLocations)
                                                                        chrFinalupdCloudBackupLocation[2] = '0';
                                                                    if (sIsFileFoundDrobBoxCloudLocations)
                                                                        chrFinalupdCloudBackupLocation[3] = '0';
                                                                    if (sIsFileFoundFTPCloudLocations)
                                                                        chrFinalupdCloudBackupLocation[4] = '0';
                                                                    sCloudBackupLocationNew = new string(chrFinalupdCloudBackupLocation);
                                                                }
                                                                log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sCloudBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                            }
                                                            // This removal follows the call whatever it
                                                            // returned. A part's row is removed once
                                                            // Purge_File_In_Other_Locations has run for it.
                                                            if (Remove_Split_Data_Entry(iCatalogID, sSplitStorename))
                                                                iCounter3++;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Nothing is removed for this part, so the count
                                                        // falls short and the catalog entry stays.
                                                        log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                    }
                                                }
                                            }
                                        }
                                        // The catalog entry is touched only when every part row
                                        // was removed. Missing even one leaves the entry, and any
                                        // remaining parts, for a later run.
                                        if (iCounter3 == dataSplit.Rows.Count)
                                        {
                                            // When no cloud flag was changed, the original cloud
                                            // string is passed through so the catalog keeps it.
                                            if (string.IsNullOrEmpty(sCloudBackupLocationNew))
                                            {
                                                sCloudBackupLocationNew = cloudbackuplocation;
                                            }
                                            // The version's own strStorename and the cleaned
                                            // sSubfolder go to the catalog call, together with the
                                            // last rewritten location strings.
                                            bUpdateSuccess = Remove_Catalog_Entry(iCatalogID, strStorename, iLPathID, sSubfolder, sBackupLocationNew, bPFileFound_onOther_Locations, sCloudBackupLocationNew);
                                            if (bUpdateSuccess)
                                            {
                                                if (bPFileFound_onOther_Locations)
                                                    log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                else
                                                    log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");

                                                // Each purged subfolder is recorded once in
                                                // Purged_Extns.
                                                if (!Purged_Extns.Exists(element => element == sSubfolder.ToString()))
                                                    Purged_Extns.Add(sSubfolder);

                                                // The purge counters for split files go up only
                                                // after the catalog update succeeds. They count the
                                                // whole version, using its PrepSize.
                                                Counter.Files_Purged += 1;
                                                Counter.Bytes_Purged += iPrepSize; ;
                                            }
                                            else
                                            {
                                                log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                            }
                                        } 
                                    }
                                }
                                else
                                {
                                    log.WriteLog("Calling Sync_FTP() : SF - " + sSubfolder + " : SN - " + strStorename, LOG0, DEBUG_LOG, "SP");


                                    // A non-split main file is deleted from the server first. The
                                    // catalog is updated only when that delete succeeds.
                                    if (IsMainFile)
                                    {
                                        log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + strStorename, LOG0, DEBUG_LOG, "SP");
                                        // The whole file is sent in one Sync_FTP call using the
                                        // version's store name. A false result skips every later
                                        // step for this version, including the counters.
                                        if (objFtp.Sync_FTP(sSubfolder, strStorename, iPrepSize, false, IsRenameInSync, SyncRenamePrefix))
                                        {
                                            // Non-split files are counted as purged once the
                                            // server delete succeeds, before and whatever the
                                            // outcome of the catalog update.
                                            Counter.Files_Purged += 1;
                                            Counter.Bytes_Purged += iPrepSize; ;

                                            log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                            if (!Is_OnlyServer)
                                            {
                                                if (!string.IsNullOrEmpty(sBackupLocation))
                                                {
                                                    log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                  
                                                    if (bFileFound_onOther_CloudLocations)
                                                    {
                                                        bPFileFound_onOther_Locations = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, strStorename, ref bPFileFound_onOther_NASLocation, ref bPFileFound_onOther_AWSLocation, sFilename, cloudbackuplocation, ref sIsFileFoundGoogleCCloudLocations, ref sIsFileFoundOnedriveCloudLocations, ref sIsFileFoundAWSCloudLocations, ref sIsFileFoundDrobBoxCloudLocations, ref sIsFileFoundFTPCloudLocations);
                                                        // Same rewrite as for split parts: positions 0 and 3
                                                        // are always cleared, and positions 1 and 2 only
                                                        // where NAS or AWS reported the file.
                                                        if (!bPFileFound_onOther_Locations)
                                                        {
                                                            log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            char[] c = sBackupLocation.ToCharArray();
                                                            c[0] = '0';
                                                            if (bPFileFound_onOther_NASLocation)
                                                                c[1] = '0';
                                                            if (bPFileFound_onOther_AWSLocation)
                                                                c[2] = '0';
                                                            c[3] = '0';
                                                            sBackupLocationNew = new string(c);
                                                            bPFileFound_onOther_Locations = false;
                                                            log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                            log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + cloudbackuplocation, LOG0, DEBUG_LOG, "SP");
                                                            if (!string.IsNullOrEmpty(cloudbackuplocation))
                                                            {
                                                                char[] chrFinalupdCloudBackupLocation = cloudbackuplocation.ToCharArray();
                                                                if (sIsFileFoundGoogleCCloudLocations)
                                                                    chrFinalupdCloudBackupLocation[0] = '0';
                                                                if (sIsFileFoundOnedriveCloudLocations)
                                                                    chrFinalupdCloudBackupLocation[1] = '0';
                                                                if (sIsFileFoundAWSCloudLocations)
                                                                    chrFinalupdCloudBackupLocation[2] = '0';
                                                                if (sIsFileFoundDrobBoxCloudLocations)
                                                                    chrFinalupdCloudBackupLocation[3] = '0';
                                                                if (sIsFileFoundFTPCloudLocations)
                                                                    chrFinalupdCloudBackupLocation[4] = '0';
                                                                sCloudBackupLocationNew = new string(chrFinalupdCloudBackupLocation);
                                                            }
                                                            log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sCloudBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                }
                                            }
                                            else
                                            {

                                                // In server-only mode with another location flagged,
                                                // only the server flags are cleared and the flag
                                                // becomes false. With nothing else flagged, the
                                                // catalog call gets an empty location string and a
                                                // true flag.
                                                if (bFileFound_onOther_CloudLocations)
                                                {
                                                    log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                    char[] c = sBackupLocation.ToCharArray();
                                                    c[0] = '0';
                                                    c[3] = '0';
                                                    sBackupLocationNew = new string(c);
                                                    bPFileFound_onOther_Locations = false;
                                                    log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                }
                                            }

                                            // When no cloud flag was cleared, the original cloud
                                            // string is written back unchanged.
                                            if (string.IsNullOrEmpty(sCloudBackupLocationNew))
                                            {
                                                sCloudBackupLocationNew = cloudbackuplocation;
                                            }

                                            // Runs after every successful server delete, whether
                                            // or not any other location was handled.
                                            bUpdateSuccess = Remove_Catalog_Entry(iCatalogID, strStorename, iLPathID, sSubfolder, sBackupLocationNew, bPFileFound_onOther_Locations, sCloudBackupLocationNew);
                                            if (bUpdateSuccess)
                                            {
                                                if (bPFileFound_onOther_Locations)
                                                    log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                else
                                                    log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");

                                                if (!Purged_Extns.Exists(element => element == sSubfolder.ToString()))
                                                    Purged_Extns.Add(sSubfolder);
                                            }
                                            else
                                            {
                                                log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                            }
                                        }
                                        else
                                        {
                                            log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                        }
                                    } 
                                    else
                                    {
                                        log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + strStorename, LOG0, DEBUG_LOG, "SP");

                                        // A local non-split file is counted as purged before any
                                        // location is checked. The catalog is updated only inside
                                        // the other-locations branch below.
                                        Counter.Files_Purged += 1;
                                        Counter.Bytes_Purged += iPrepSize; ;

                                        log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                        // In server-only mode, or when no other location is
                                        // flagged, a local non-split file gets no deletion and no
                                        // catalog change, yet it stays counted above.
                                        if (!Is_OnlyServer)
                                        {
                                            if (!string.IsNullOrEmpty(sBackupLocation))
                                            {
                                                log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                if (bFileFound_onOther_CloudLocations)
                                                {
                                                    bPFileFound_onOther_Locations = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, strStorename, ref bPFileFound_onOther_NASLocation, ref bPFileFound_onOther_AWSLocation, sFilename, cloudbackuplocation, ref sIsFileFoundGoogleCCloudLocations, ref sIsFileFoundOnedriveCloudLocations, ref sIsFileFoundAWSCloudLocations, ref sIsFileFoundDrobBoxCloudLocations, ref sIsFileFoundFTPCloudLocations);
                                                    if (!bPFileFound_onOther_Locations)
                                                    {
                                                        log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        char[] c = sBackupLocation.ToCharArray();
                                                        c[0] = '0';
                                                        if (bPFileFound_onOther_NASLocation)
                                                            c[1] = '0';
                                                        if (bPFileFound_onOther_AWSLocation)
                                                            c[2] = '0';
                                                        c[3] = '0';
                                                        sBackupLocationNew = new string(c);
                                                        bPFileFound_onOther_Locations = false;
                                                        log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                        log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + cloudbackuplocation, LOG0, DEBUG_LOG, "SP");
                                                        if (!string.IsNullOrEmpty(cloudbackuplocation))
                                                        {
                                                            char[] chrFinalupdCloudBackupLocation = cloudbackuplocation.ToCharArray();
                                                            if (sIsFileFoundGoogleCCloudLocations)
                                                                chrFinalupdCloudBackupLocation[0] = '0';
                                                            if (sIsFileFoundOnedriveCloudLocations)
                                                                chrFinalupdCloudBackupLocation[1] = '0';
                                                            if (sIsFileFoundAWSCloudLocations)
                                                                chrFinalupdCloudBackupLocation[2] = '0';
                                                            if (sIsFileFoundDrobBoxCloudLocations)
                                                                chrFinalupdCloudBackupLocation[3] = '0';
                                                            if (sIsFileFoundFTPCloudLocations)
                                                                chrFinalupdCloudBackupLocation[4] = '0';
                                                            sCloudBackupLocationNew = new string(chrFinalupdCloudBackupLocation);
                                                        }
                                                        log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sCloudBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                    }
                                                    // This fallback sits inside the other-locations
                                                    // branch, so it applies only after
                                                    // Purge_File_In_Other_Locations has run.
                                                    if (string.IsNullOrEmpty(sCloudBackupLocationNew))
                                                    {
                                                        sCloudBackupLocationNew = cloudbackuplocation;
                                                    }
                                                    bUpdateSuccess = Remove_Catalog_Entry(iCatalogID, strStorename, iLPathID, sSubfolder, sBackupLocationNew, bPFileFound_onOther_Locations, sCloudBackupLocationNew);
                                                    if (bUpdateSuccess)
                                                    {
                                                        if (bPFileFound_onOther_Locations)
                                                            log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                        else
                                                            log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");

                                                        if (!Purged_Extns.Exists(element => element == sSubfolder.ToString()))
                                                            Purged_Extns.Add(sSubfolder);
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The version keeps its catalog entry unchanged
                                                // here, although the purge counters already include
                                                // it.
                                                log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                            }

                                        }

                                    }
                                }
                            }
                            catch (Exception exp)
                            {
                                // A failure here ends the purge of this version only. The loop
                                // goes on to the next version.
                                log.WriteLog("Excp(examine_File_Non_KLV) - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        else
                        {
                            // For a split version that is not purgable, Split_Data rows are
                            // checked against the stored split count. When the two differ, all of
                            // the version's parts are deleted even though the version itself was
                            // retained.
                            if (bSplit)
                            {
                                // A SplitCount of 0 leaves the Split_Data rows alone, even when
                                // some exist.
                                if (iSplitCount > 0)
                                {
                                    // Here iCounter3 holds the number of Split_Data rows still
                                    // present for the version, not a count of removed rows.
                                    Int64 iCounter3 =0;
                                    string SQL1 = "";

                                    if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                    {
                                        // Both paths return a single number. The procedure path
                                        // builds no query text.
                                        iCounter3 =Get_Count_Split_Data_Stored_Procedure(iCatalogID);
                                    }
                                    else
                                    {
                                        SQL1 = "Select COUNT(*) from [Split_Data] Where [CatID]=" + iCatalogID;
                                        iCounter3 = RBSyncPurgeDAL.get_Count(SQL1);
                                    }
                                    // A count of 0 skips the cleanup. So do a non-split version
                                    // and a SplitCount of 0.
                                    if (iCounter3 > 0)
                                    {
                                        // For example, a SplitCount of 4 with 3 rows left runs the
                                        // cleanup, while 4 with 4 leaves the version alone.
                                        if (iSplitCount != iCounter3)
                                        {
                                            log.WriteLog("Calling examine_File Remove Orphan Records Split ", LOG3, DEBUG_LOG, "SP");
                                            // In the stored-procedure path SQL1 is still empty, so
                                            // this line logs no query.
                                            log.WriteLog("[examine_File Remove Orphan Records Split ]"+SQL1, LOG3, DEBUG_LOG, "SP");

                                            // iCounter4 counts the rows removed in this cleanup.
                                            // It must reach the fetched row count before the
                                            // catalog step runs.
                                            Int64 iCounter4 = 0;
                                            string sSplitStorename = "";
                                            Int64 sSplitSize = 0;

                                            string SQL2 = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + iCatalogID;

                                            DataTable dataSplitOrp = new DataTable();
                                            if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                            {
                                                dataSplitOrp = Get_Data_Split_Data_Stored_Procedure(iCatalogID);
                                            }
                                            else
                                            {
                                                dataSplitOrp= RBSyncPurgeDAL.get_Data(SQL2, "Split_Data");
                                            }
                                            // The rows are fetched again rather than reused from
                                            // the count, because the loop needs each part's store
                                            // name and IDs, which the count query does not return.
                                            if (dataSplitOrp != null && dataSplitOrp.Rows.Count > 0)
                                            {
                                                for (int h = 0; h < dataSplitOrp.Rows.Count; h++)
                                                {
                                                    sSplitStorename = dataSplitOrp.Rows[h]["StoreName"].ToString();
                                                    sSplitSize = Convert.ToInt64(dataSplitOrp.Rows[h]["SplitSize"]);

                                                    try
                                                    {
                                                        if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer)
                                                        {
                                                            GoogleDriveFileID = dataSplitOrp.Rows[h]["GoogleDriveFileID"].ToString();
                                                            OneDriveFileID = dataSplitOrp.Rows[h]["OneDriveFileID"].ToString();
                                                        }
                                                    }
                                                    catch (Exception exp)
                                                    {

                                                    }


                                                    if (IsMainFile)
                                                    {
                                                        log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + sSplitStorename, LOG0, DEBUG_LOG, "SP");
                                                        // A retained version's parts are deleted here just
                                                        // as in the purge path, with the same server-first
                                                        // order and the same Split_Data bookkeeping.
                                                        if (objFtp.Sync_FTP(sSubfolder, sSplitStorename, iPrepSize, false, IsRenameInSync, SyncRenamePrefix))
                                                        {
                                                            log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                            if (!Is_OnlyServer)
                                                            {
                                                                if (!string.IsNullOrEmpty(sBackupLocation))
                                                                {
                                                                    log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    if (bFileFound_onOther_CloudLocations)
                                                                    {
                                                                        // This uses the version's found-flags, so the parts
                                                                        // of a retained version update the same location
                                                                        // strings that a purge would.
                                                                        bPFileFound_onOther_Locations = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStorename, ref bPFileFound_onOther_NASLocation, ref bPFileFound_onOther_AWSLocation, sFilename, cloudbackuplocation, ref sIsFileFoundGoogleCCloudLocations, ref sIsFileFoundOnedriveCloudLocations, ref sIsFileFoundAWSCloudLocations, ref sIsFileFoundDrobBoxCloudLocations, ref sIsFileFoundFTPCloudLocations);
                                                                        if (!bPFileFound_onOther_Locations)
                                                                        {
                                                                            log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                            char[] c = sBackupLocation.ToCharArray();
                                                                            c[0] = '0';
                                                                            if (bPFileFound_onOther_NASLocation)
                                                                                c[1] = '0';
                                                                            if (bPFileFound_onOther_AWSLocation)
                                                                                c[2] = '0';
                                                                            c[3] = '0';
                                                                            sBackupLocationNew = new string(c);
                                                                            bPFileFound_onOther_Locations = false;
                                                                            log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                            log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + cloudbackuplocation, LOG0, DEBUG_LOG, "SP");

                                                                            if (!string.IsNullOrEmpty(cloudbackuplocation))
                                                                            {
                                                                                char[] chrFinalupdCloudBackupLocation = cloudbackuplocation.ToCharArray();
                                                                                if (sIsFileFoundGoogleCCloudLocations)
                                                                                    chrFinalupdCloudBackupLocation[0] = '0';
                                                                                if (sIsFileFoundOnedriveCloudLocations)
                                                                                    chrFinalupdCloudBackupLocation[1] = '0';
                                                                                if (sIsFileFoundAWSCloudLocations)
                                                                                    chrFinalupdCloudBackupLocation[2] = '0';
                                                                                if (sIsFileFoundDrobBoxCloudLocations)
                                                                                    chrFinalupdCloudBackupLocation[3] = '0';
                                                                                if (sIsFileFoundFTPCloudLocations)
                                                                                    chrFinalupdCloudBackupLocation[4] = '0';
                                                                                sCloudBackupLocationNew = new string(chrFinalupdCloudBackupLocation);
                                                                            }
                                                                            log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sCloudBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                        }
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                                }
                                                            }
                                                            else
                                                            {

                                                                if (bFileFound_onOther_CloudLocations)
                                                                {
                                                                    log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    char[] c = sBackupLocation.ToCharArray();
                                                                    c[0] = '0';
                                                                    c[3] = '0';
                                                                    sBackupLocationNew = new string(c);
                                                                    bPFileFound_onOther_Locations = false;
                                                                    log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                }
                                                            }

                                                        }
                                                        else
                                                        {
                                                            log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                                            // As in the purge path, a failed server delete skips
                                                            // only this part's row removal. iCounter4 then falls
                                                            // short, and the catalog entry stays.
                                                            continue;
                                                        }
                                                        // The row is removed whatever
                                                        // Purge_File_In_Other_Locations returned, as long as
                                                        // the server delete succeeded.
                                                        if (Remove_Split_Data_Entry(iCatalogID, sSplitStorename))
                                                            iCounter4++;
                                                    }
                                                    else
                                                    {

                                                        log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + sSplitStorename, LOG0, DEBUG_LOG, "SP");
                                                        log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                        if (!Is_OnlyServer)
                                                        {
                                                            if (!string.IsNullOrEmpty(sBackupLocation))
                                                            {
                                                                log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                if (bFileFound_onOther_CloudLocations)
                                                                {
                                                                    bPFileFound_onOther_Locations = Purge_File_In_Other_Locations(sBackupLocation, sSubfolder, sSplitStorename, ref bPFileFound_onOther_NASLocation, ref bPFileFound_onOther_AWSLocation, sFilename, cloudbackuplocation, ref sIsFileFoundGoogleCCloudLocations, ref sIsFileFoundOnedriveCloudLocations, ref sIsFileFoundAWSCloudLocations, ref sIsFileFoundDrobBoxCloudLocations, ref sIsFileFoundFTPCloudLocations);
                                                                    if (!bPFileFound_onOther_Locations)
                                                                    {
                                                                        log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + sBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                        char[] c = sBackupLocation.ToCharArray();
                                                                        c[0] = '0';
                                                                        if (bPFileFound_onOther_NASLocation)
                                                                            c[1] = '0';
                                                                        if (bPFileFound_onOther_AWSLocation)
                                                                            c[2] = '0';
                                                                        c[3] = '0';
                                                                        sBackupLocationNew = new string(c);
                                                                        bPFileFound_onOther_Locations = false;
                                                                        log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + sBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                        log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + cloudbackuplocation, LOG0, DEBUG_LOG, "SP");

                                                                        if (!string.IsNullOrEmpty(cloudbackuplocation))
                                                                        {
                                                                            char[] chrFinalupdCloudBackupLocation = cloudbackuplocation.ToCharArray();
                                                                            if (sIsFileFoundGoogleCCloudLocations)
                                                                                chrFinalupdCloudBackupLocation[0] = '0';
                                                                            if (sIsFileFoundOnedriveCloudLocations)
                                                                                chrFinalupdCloudBackupLocation[1] = '0';
                                                                            if (sIsFileFoundAWSCloudLocations)
                                                                                chrFinalupdCloudBackupLocation[2] = '0';
                                                                            if (sIsFileFoundDrobBoxCloudLocations)
                                                                                chrFinalupdCloudBackupLocation[3] = '0';
                                                                            if (sIsFileFoundFTPCloudLocations)
                                                                                chrFinalupdCloudBackupLocation[4] = '0';
                                                                            sCloudBackupLocationNew = new string(chrFinalupdCloudBackupLocation);
                                                                        }
                                                                        log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + sCloudBackupLocationNew, LOG0, DEBUG_LOG, "SP");
                                                                    }
                                                                    if (Remove_Split_Data_Entry(iCatalogID, sSplitStorename))
                                                                        iCounter4++;
                                                                }

                                                            }
                                                            else
                                                            {
                                                                log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                            }
                                                        }
                                                    }
                                                }
                                                // The catalog entry is removed or updated only when
                                                // every part row was removed, the same rule as for
                                                // purgable split files.
                                                if (iCounter4 == dataSplitOrp.Rows.Count)
                                                {
                                                    // When no rewrite ran for any part, the stored cloud
                                                    // string passes through unchanged.
                                                    if (string.IsNullOrEmpty(sCloudBackupLocationNew))
                                                    {
                                                        sCloudBackupLocationNew = cloudbackuplocation;
                                                    }
                                                    // Reached only when every leftover part row was
                                                    // removed. The catalog entry for this retained
                                                    // version is then removed or rewritten just like a
                                                    // purged one.
                                                    bUpdateSuccess = Remove_Catalog_Entry(iCatalogID, strStorename, iLPathID, sSubfolder, sBackupLocationNew, bPFileFound_onOther_Locations, sCloudBackupLocationNew);
                                                    if (bUpdateSuccess)
                                                    {
                                                        if (bPFileFound_onOther_Locations)
                                                            log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                        else
                                                            log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");

                                                        if (!Purged_Extns.Exists(element => element == sSubfolder.ToString()))
                                                            Purged_Extns.Add(sSubfolder);

                                                        // The purge counters count this retained version as
                                                        // purged and add its whole PrepSize.
                                                        Counter.Files_Purged += 1;
                                                        Counter.Bytes_Purged += iPrepSize; ;
                                                    }
                                                    else
                                                        log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                                }                                                
                                            }
                                        }
                                    }
                                }
                            }
                        } 
                    }
                    catch (Exception e)
                    {
                        // Catches anything thrown while examining this version, such as a
                        // too-short flag string or a null field. It logs the error at LOG0, and
                        // the loop goes on with the next index.
                        log.WriteLog("Excp(examine_File_Non_KLV) - " + e.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                    }
                }
                // lstPermVersions is cleared after the loop, including after a cancel or limit
                // break.
                lstPermVersions.Clear();
            }
            catch (Exception e)
            {
                // Reached only by an exception outside the per-version try, such as one raised
                // while building the progress text. Any versions not yet visited are then skipped.
                log.WriteLog("Excp(examine_File_Non_KLV) - " + e.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }

        }
    }
}
