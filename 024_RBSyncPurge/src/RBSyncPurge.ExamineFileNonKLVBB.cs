/*
 * Walks lstFileVersions in stored order, decides for each version whether it is kept or purged,
 * and removes a purged version's copies from the server, other locations and cloud stores as its
 * flag strings direct. The decision comes from the SyncMethod rule with its audit-list exclusion
 * and BUType 4 base-file guard, and the .rbsql latches can then override it; the
 * MaxSyncTransactions and PurgeMinutes limits can stop the walk before that. Deletion goes through
 * objFtp.Sync_FTP or Purge_File_In_Other_Locations, after which Remove_Split_Data_Entry and
 * Remove_Catalog_Entry delete or rewrite the records. Kept split versions whose piece count
 * disagrees with Split_Data go through the same deletion. Results build up in Counter,
 * Purged_Extns and MAX_Limit_Exceeded.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Security.Cryptography;
using static RBSyncPurge.RBSyncPurge;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        /// <summary>
        /// Applies the count or days retention rule to lstFileVersions. Base files that later
        /// patches depend on are kept, and purged copies are deleted from the server, other
        /// locations and cloud stores. The catalogue and Split_Data records are removed or
        /// rewritten, and Counter records the files and bytes purged.
        /// </summary>
        private void examine_File_Non_KLV_BB()
        {
            // These latches live for the whole call, so only the first qualifying .rbsql base and
            // patch entries are protected.
            bool LatestBaseFileExist = false;
            // One entry can set at most one of the two latches, because its DependentFolder either
            // equals "full" or does not, so two different .rbsql entries are needed before both
            // are set. Both are locals, so each new call of this method starts with neither latch
            // set and protects its own first matches again.
            bool LatestMissingPatchFileExist = false;
            try
            {
                log.WriteLog("calling examine_File_Non_KLV_BB()...", LOG0, DEBUG_LOG, "SP");

                // iVersionCount is raised after the cancel test and before the version's try
                // block, so it is one-based and also counts versions that later fail. Its value
                // feeds the "B" remark, so the third version walked that is kept as a base file
                // gets the remark "B3".
                int iVersionCount = 0;
                // patchcount holds the number of patch entries counted since the last base file
                // was kept. It is raised only under BUType 4, lowered when a purged entry matches
                // Patch_CatID, and set back to 0 whenever a base file is retained, so the
                // base-file guard looks only at patches met after the previous kept base.
                int patchcount = 0;
                // Patch_CatID is a class field and is reset per call so a patch from an earlier
                // run cannot affect the decrement at 357.
                Patch_CatID = 0;
                // iCatID is assigned at the top of each version's try and is the key for the
                // Split_Data queries, the Patch_CatID comparison, Remove_Split_Data_Entry and
                // Remove_Catalog_Entry, so every record touched for a version is found through
                // this one value.
                long iCatID;
                // IsPurge carries the final keep-or-purge decision. Only the SyncMethod 0 and 1
                // branches set it true, so any other SyncMethod value keeps every version, and the
                // .rbsql latches can only set it back to false.
                bool IsPurge = false;
                // Is_Delete_Local and Is_Delete_Server are changed only through the ref arguments
                // of Purge_File_In_Other_Locations and decide whether positions 1 and 2 of the
                // rewritten BackupLocation are cleared. Is_Remove decides whether
                // Remove_Catalog_Entry deletes the record outright or rewrites its flag strings.
                bool Is_Delete_Local = false, Is_Delete_Server = false, Is_Delete_Other_Locations = false, Is_Remove = false;
                // NewBackupLocation stays empty until one of the rewrite blocks builds it from
                // BackupLocation, and it is the server flag string that Remove_Catalog_Entry
                // receives for the version.
                string NewBackupLocation = "";
                // The five cloud delete flags are filled by Purge_File_In_Other_Locations through
                // ref, and each one that comes back true clears its position in the rewritten
                // CloudBackupLocation.
                bool Is_Delete_Cloud_AWS = false, Is_Delete_Cloud_GDrive = false, Is_Delete_Cloud_OneDrive = false, Is_Delete_Cloud_Dropbox = false, Is_Delete_Cloud_FTP = false;
                // CloudBackupLocation is reloaded from each version's record near the top of its
                // iteration, and NewCloudBackupLocation is the rewritten cloud flag string that
                // goes to Remove_Catalog_Entry, falling back to the original when no rewrite ran.
                string CloudBackupLocation = "";
                string NewCloudBackupLocation = "";
                // The list is walked in its stored order. The base-file guard and the .rbsql
                // latches depend on that order, because they act on what has already been seen.
                // Each version is wrapped in its own try, so one failure skips only that version.
                for (int i = 0; i < lstFileVersions.Count; i++)
                {
                    // IsFTPDelete becomes true only when BackupLocation is empty or flags a server
                    // copy. True sends each deletion through Sync_FTP first; false sends it down
                    // the local route, where only Purge_File_In_Other_Locations deletes anything.
                    bool IsFTPDelete = false;
                    // A cancel request is honoured only between versions. A version already being
                    // deleted is finished first.
                    if (!string.IsNullOrEmpty(BackupProgressStatus))
                    {
                        // The test upper-cases the status first, so "cancel" or "Cancel" also
                        // stops the walk, while any other non-empty status is ignored and the
                        // version is examined normally.
                        if (BackupProgressStatus.ToUpper() == "CANCEL")
                        {
                            // Unlike the two limit breaks further down, a cancel does not set
                            // MAX_Limit_Exceeded, and the version at position i is neither counted
                            // in iVersionCount nor examined at all.
                            break;
                        }
                    }
                    iVersionCount++;
                    try
                    {
                        // Each field of the version record is copied into a local once. The record
                        // itself is still written later for Remarks and read again for Storename
                        // and CloudBackupLocation, so it must stay at index i for the whole
                        // iteration.
                        iCatID = lstFileVersions[i].CatID;
                        string Storename = lstFileVersions[i].Storename;
                        string sSubfolder = lstFileVersions[i].Subfolder;
                        // filesize is the version's PrepSize. It is the amount Bytes_Purged grows
                        // by, and it is passed to Sync_FTP for split pieces too, in place of each
                        // piece's own SplitSize.
                        Int64 filesize = lstFileVersions[i].PrepSize;
                        long LPathID = lstFileVersions[i].LPathID;
                        string BackupLocation = lstFileVersions[i].BackupLocation;
                        // Patch, PatchName and FullPFolder together tell a patch entry from a base
                        // file: a patch has Patch other than "0", a non-blank PatchName and a
                        // folder other than "full", while a base has Patch "1", a blank PatchName
                        // and the folder "full". Entries matching neither are ordinary versions.
                        // Where these are tested, a null value throws and the outer catch skips
                        // the version.
                        string Patch = lstFileVersions[i].Patch;
                        string PatchName = lstFileVersions[i].PatchName;
                        string FullPFolder = lstFileVersions[i].FullPFolder;
                        // BasePatchName is written to the detailed log only; no decision in this
                        // method reads it.
                        string BasePatchName = lstFileVersions[i].BasePatchName;
                        // bSplit selects the per-piece path, where each Split_Data row for the
                        // CatID is deleted on its own. iSplitcount is the stored piece count that
                        // the keep branch compares with the live row count to find incomplete
                        // split sets.
                        bool bSplit = lstFileVersions[i].Bsplit;
                        Int64 iSplitcount = lstFileVersions[i].Splitcount;

                        try
                        {
                            // These are class-level fields, so they are cleared for every version.
                            // Without this reset, credentials and file IDs from the previous
                            // version would be used for this one when its cloud flags are off or
                            // its lookup fails.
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
                            // Each character of CloudBackupLocation is a flag where "1" marks a
                            // stored copy. The credential loading below and the delete-flag test
                            // further down both read this same string, so both depend on its
                            // length.
                            CloudBackupLocation = lstFileVersions[i].CloudBackupLocation;
                            // These IDs select the matching gDriveList entries for the credential
                            // lookups below, which use S3ID, GDID and DBXID.
                            int S3ID = lstFileVersions[i].S3ID;
                            int ODID = lstFileVersions[i].ODID;
                            int GDID = lstFileVersions[i].GDID;
                            int DBXID = lstFileVersions[i].DBXID;
                            // The whole-file cloud IDs are taken from the version record here. The
                            // split paths replace them with each piece's IDs from Split_Data, when
                            // any transfer flag is set, before that piece is deleted.
                            OneDriveFileID = lstFileVersions[i].OneDriveFileID;
                            GoogleDriveFileID = lstFileVersions[i].GoogleDriveFileID;
                            if (!string.IsNullOrEmpty(CloudBackupLocation))
                            {
                                // Position 0 or position 3 set to "1" selects the S3 credentials.
                                // Every Substring here needs CloudBackupLocation to be at least
                                // five characters long. A shorter string throws into the empty
                                // catch below and leaves the remaining transfer flags false.
                                if (CloudBackupLocation.Substring(0, 1) == "1" || CloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    // The transfer flag is set before the lookup, so it stays true
                                    // even when the lookup below throws and the credential fields
                                    // are left empty.
                                    IsS3Transfer = true;
                                    // FirstOrDefault returns null when no gDriveList entry has
                                    // this ID. The property read then throws into the empty catch,
                                    // which leaves the credential fields empty and skips the
                                    // transfer checks that follow.
                                    gDrive_Info AWS_Cred_gDriveList = gDriveList.FirstOrDefault(r => r.ID == S3ID);
                                    rbAWSAccessKey = AWS_Cred_gDriveList.AccessKey;
                                    rbAWSSecretKey = AWS_Cred_gDriveList.SecretKey;
                                    rbAWSBucketName = AWS_Cred_gDriveList.BucketName;
                                    rbAWSRegionEndpoint = AWS_Cred_gDriveList.Region;
                                    FtpUsernName = FtpUsernName;
                                }
                                if (CloudBackupLocation.Substring(1, 1) == "1")
                                {
                                    // GoogleDriveJasonName is built from the ID alone, so GDID 7
                                    // gives "7_token.json". It is assigned after the RootFolder
                                    // read, so a failed lookup leaves the flag true and the name
                                    // empty.
                                    IsGoogleDriveTransfer = true;
                                    gDrive_Info Goog_Cred_gDriveList = gDriveList.FirstOrDefault(r => r.ID == GDID);
                                    GoogleDriveRootFolderID = Goog_Cred_gDriveList.RootFolder;
                                    GoogleDriveJasonName = GDID + "_token.json";
                                }
                                if (CloudBackupLocation.Substring(2, 1) == "1")
                                {
                                    // OneDrive needs no credential lookup here: the transfer flag
                                    // and the OneDriveFileID taken from the record above are all
                                    // this block provides for it.
                                    IsOneDriveTransfer = true;
                                }
                                if (CloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    // Position 4 selects the Dropbox entry, and its five
                                    // credential fields are copied from the gDriveList entry whose
                                    // ID equals DBXID.
                                    IsDropboxTransfer = true;
                                    gDrive_Info Drop_Cred_gDriveList = gDriveList.FirstOrDefault(r => r.ID == DBXID);
                                    Dropbox_AccessKey = Drop_Cred_gDriveList.AccessKey;
                                    Dropbox_SecretKey = Drop_Cred_gDriveList.SecretKey;
                                    Dropbox_RedirectUri = Drop_Cred_gDriveList.Dropbox_RedirectUri;
                                    Dropbox_AccessToken = Drop_Cred_gDriveList.Dropbox_AccessToken;
                                    Dropbox_RefreshToken = Drop_Cred_gDriveList.Dropbox_RefreshToken;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // BackupDate is the version's DateStamp. It is used for the age in days
                        // and appears in the detailed log.
                        DateTime BackupDate = lstFileVersions[i].DateStamp;

                        // DateNow is read again for every version, so in a long run later versions
                        // are measured against a later clock than earlier ones.
                        DateTime DateNow = DateTime.Now;

                        int DaysDifference = 0;
                        // IsPurge is reset for each version, so only this version's rules decide
                        // it.
                        IsPurge = false;
                        string FileVersion = "";
                        // An LPathID of 0 means the catalogue name is used. Otherwise the
                        // long-path name is used. The chosen name drives the extension test and
                        // the audit-list lookup.
                        if (LPathID == 0)
                            FileVersion = lstFileVersions[i].Filename;
                        else
                            FileVersion = lstFileVersions[i].LPFilename;

                        try
                        {
                            // Convert.ToInt32 on a double rounds to the nearest integer, with
                            // halves going to the even number, so 2.5 days gives 2 and 3.5 gives
                            // 4. If this throws, DaysDifference stays 0, and under SyncMethod 1
                            // the version is then kept whenever Purge_Days_To_Keep is above 0.
                            DaysDifference = Convert.ToInt32((DateNow - BackupDate).TotalDays);
                        }
                        catch (Exception exp)
                        {
                            log.WriteLog("Excp(examine_File_Non_KLV_BB) - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                        }

                        ///////// New code - Required for multiplelocation /////////////
                        string DependentFolder = lstFileVersions[i].DependentFolder;
                        // The extension from the chosen name decides whether the .rbsql latch
                        // below applies.
                        string FileExt = FileExtOnly(FileVersion);
                        if (!string.IsNullOrEmpty(BackupLocation))
                        {
                            // BackupLocation is read as a flag string with at least four
                            // positions. A "1" at position 0 or 3 means a server copy exists and
                            // is deleted through FTP, and an empty or null string also takes the
                            // FTP route. A non-empty string shorter than four characters throws,
                            // and the outer catch then skips this version.
                            if (BackupLocation.Substring(0, 1) == "1" || BackupLocation.Substring(3, 1) == "1")
                            {
                                IsFTPDelete = true;
                            }
                        }
                        else
                        {
                            IsFTPDelete = true;
                        }
                        // These resets are needed because the flags are declared outside the loop,
                        // and the ref call made for the previous version may have set them to
                        // true.
                        Is_Delete_Local = false;
                        Is_Delete_Server = false;
                        Is_Delete_Other_Locations = false;
                        // Is_Remove starts true, so the record is deleted unless a location
                        // rewrite below turns it into an update.
                        Is_Remove = true;
                        // Reset so a string rewritten for an earlier version cannot be passed to
                        // Remove_Catalog_Entry for this one.
                        NewBackupLocation = "";
                        if (!string.IsNullOrEmpty(BackupLocation))
                        {
                            // A "1" at position 1 or 2 marks copies kept outside the server. Those
                            // copies are deleted by Purge_File_In_Other_Locations, and the
                            // catalogue record may then be updated instead of removed.
                            if (BackupLocation.Substring(1, 1) == "1" || BackupLocation.Substring(2, 1) == "1")
                            {
                                Is_Delete_Other_Locations = true;
                            }
                        }
                        // Cleared for the same reason as the server flags above: a true left over
                        // from the previous version's ref call would clear a cloud position this
                        // version never deleted.
                        Is_Delete_Cloud_FTP = false;
                        Is_Delete_Cloud_AWS = false;
                        Is_Delete_Cloud_Dropbox = false;
                        Is_Delete_Cloud_GDrive = false;
                        Is_Delete_Cloud_OneDrive = false;
                        // Reset so the previous version's rewrite cannot be saved for this one;
                        // the fallback before each catalogue call relies on this being empty when
                        // no cloud rewrite ran.
                        NewCloudBackupLocation = "";
                        if (!string.IsNullOrEmpty(CloudBackupLocation))
                        {
                            // Any cloud flag set means the record may still point at other copies,
                            // so the other-location path is taken. This needs CloudBackupLocation
                            // to be at least five characters long. A shorter non-empty string
                            // throws here, and the outer catch then skips the version.
                            if (CloudBackupLocation.Substring(0, 1) == "1" || CloudBackupLocation.Substring(1, 1) == "1" || CloudBackupLocation.Substring(2, 1) == "1" || CloudBackupLocation.Substring(3, 1) == "1" || CloudBackupLocation.Substring(4, 1) == "1")
                            {
                                Is_Delete_Other_Locations = true;
                            }
                        }

                        try
                        {
                            // Per-version detail is written only when NPLogs is "rbsync". Any
                            // failure while building these lines is ignored so it cannot stop the
                            // purge.
                            if (RKey.NPLogs.ToLower() == "rbsync")
                            {
                                // i is zero-based while iVersionCount is one-based, so at i = 2
                                // the log shows "VersionCount: 2" and a base file kept there gets
                                // the remark "B3". A null field ends the detailed logging early
                                // through the empty catch below.
                                log.WriteLog("VersionCount: " + i.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("CatalogID: " + iCatID.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("Filename: " + FileVersion, LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("Storename: " + Storename, LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("PrepSize: " + filesize.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("LPathID: " + LPathID.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("BackupLoction: " + BackupLocation.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("Patch: " + Patch.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("PatchName: " + PatchName.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("FullPFolder: " + FullPFolder.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("BasePatchName: " + BasePatchName.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("BackupDate: " + BackupDate.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("DateNow: " + DateNow.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("DaysDifference: " + DaysDifference.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("BackupSetsToKeep: " + Purge_Sets_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("PurgeDays: " + Purge_Days_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("KLVVersions: " + Purge_KLV_Versions_To_Keep.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("FileExtension: " + FileExt.ToString(), LOG0, DEBUG_LOG, "SP");
                                log.WriteLog("DependentFolder: " + DependentFolder.ToString(), LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        catch (Exception) { }
                        /////////////////////////////////////////////////////////////////
                        if (BUType == 4) // inc Recursive file scan backup only
                        {
                            // Under BUType 4, a patch entry has a Patch other than "0", a
                            // non-blank PatchName and a folder that is not "full". Each one raises
                            // the count that protects the next base file met in the list.
                            if (Patch != "0" && PatchName.Trim() != "" && FullPFolder.ToLower() != "full")
                            {
                                // Only the last patch seen is remembered, so the decrement at 357
                                // tracks that entry alone.
                                Patch_CatID = iCatID;
                                patchcount++;
                            }
                            // Written for every version under BUType 4, so the running P-Count
                            // shows how many counted patches stand in front of the next base file
                            // in the list.
                            log.WriteLog("Patch     : " + Patch + "; PatchName : " + PatchName.Trim() + "; FullPFolder : " + FullPFolder + "; P-Count : " + patchcount, LOG0, DEBUG_LOG, "SP");
                        }
                        // Remarks is cleared before the rule runs, so a version that is neither
                        // retained by a rule nor purged, such as one matched in the audit list,
                        // ends with an empty remark.
                        lstFileVersions[i].Remarks = "";
                        // Purge_Sets_To_Keep is only logged in this method, so under SyncMethod 0
                        // no count or age limit is applied here; the decision rests on the audit
                        // list and the base-file guard alone.
                        if (SyncMethod == 0)
                        {
                            // Versions whose lowercase name is already in the audit list are
                            // neither purged nor retained as a base. IsPurge stays false, so they
                            // fall to the keep branch.
                            bool Is_purimf = Purged_Extns_BackupAudit_Non_KLV.Exists(delegate (string purgingfile) { return purgingfile == FileVersion.ToLower(); });
                            if (!Is_purimf)
                            {
                                // patchcount is raised only when BUType is 4, so outside BUType 4
                                // this base-file guard never holds and every version not in the
                                // audit list is purged. Under BUType 4, a full base file seen
                                // after one or more patch entries is retained, and the count
                                // restarts at 0 so the next base needs its own patches to be kept.
                                if (Patch == "1" && PatchName.Trim() == "" && FullPFolder.ToLower() == "full" && patchcount > 0)
                                {
                                    // The remark uses the one-based walk position, so the fourth
                                    // version examined, if kept as a base, gets "B4".
                                    lstFileVersions[i].Remarks = "B" + iVersionCount;

                                    log.WriteLog("STORENAME : " + lstFileVersions[i].Storename, LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("RETAINED  : " + sSubfolder + " : BaseFile, Dependent patch file(s) exist", LOG0, DEBUG_LOG, "SP");
                                    patchcount = 0;
                                }
                                else IsPurge = true;
                            }
                        }
                        else if (SyncMethod == 1) // check based on days
                        {
                            // The same audit-list exclusion applies under the days rule. The
                            // comparison is against the lowercased file name, so the list entries
                            // must be lowercase to match.
                            bool Is_purimf = Purged_Extns_BackupAudit_Non_KLV.Exists(delegate (string purgingfile) { return purgingfile == FileVersion.ToLower(); });
                            if (!Is_purimf)
                            {
                                // Retained while the rounded age is strictly below the limit. With
                                // Purge_Days_To_Keep = 30, an age of 29.4 days rounds to 29 and is
                                // kept, while 29.6 rounds to 30 and is purged. A backup dated in
                                // the future gives a negative difference and is kept.
                                if (Purge_Days_To_Keep > DaysDifference)
                                {
                                    log.WriteLog("DE - 1", LOG3, DEBUG_LOG, "SP");
                                    // With an age of 12 days the remark becomes "D12". A
                                    // future-dated backup that is kept gives a negative age, so
                                    // its remark reads like "D-2".
                                    lstFileVersions[i].Remarks = "D" + DaysDifference;
                                    log.WriteLog("STORENAME : " + lstFileVersions[i].Storename, LOG0, DEBUG_LOG, "SP");
                                    log.WriteLog("RETAINED  : " + sSubfolder + " : Days(s) criteria met(" + lstFileVersions[i].Remarks + ")", LOG0, DEBUG_LOG, "SP");
                                }
                                else
                                {
                                    // Under BUType 4, a base file past the day limit is still
                                    // retained while dependent patches counted before it exist.
                                    if (BUType == 4)
                                    {
                                        if (Patch == "1" && PatchName.Trim() == "" && FullPFolder.ToLower() == "full" && patchcount > 0)
                                        {
                                            // Same remark and reset as in the SyncMethod 0 guard:
                                            // the base file survives past the day limit only
                                            // because a counted patch stands in front of it.
                                            lstFileVersions[i].Remarks = "B" + iVersionCount;

                                            log.WriteLog("STORENAME : " + lstFileVersions[i].Storename, LOG0, DEBUG_LOG, "SP");
                                            log.WriteLog("RETAINED  : " + sSubfolder + " : BaseFile, Dependent patch file(s) exist", LOG0, DEBUG_LOG, "SP");
                                            patchcount = 0;
                                        }
                                        else IsPurge = true;
                                    }
                                    else IsPurge = true;
                                }
                            }
                        }
                        // The limits are checked after the keep or purge decision but before any
                        // deletion, so the version under examination is left untouched. The break
                        // ends the whole loop, not just this version. The transaction limit is
                        // compared for equality with Files_Selected, so it stops only when that
                        // count equals the limit exactly.
                        if (RKey.MaxSyncTransactions > 0)
                        {
                            if (Counter.Files_Selected == RKey.MaxSyncTransactions)
                            {
                                log.WriteLog("MaxSyncTransactions limit reached." + "(" + RKey.MaxSyncTransactions + ")", LOG0, DEBUG_LOG, "SP");
                                // This method only ever sets MAX_Limit_Exceeded to true; it is
                                // never set back to false here.
                                MAX_Limit_Exceeded = true;
                                break;
                            }
                        }
                        if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                        {
                            TimeSpan ts = sw1.Elapsed;
                            // sw1 is read here as the elapsed time of the run. With PurgeMinutes =
                            // 10, the loop stops at the first version examined once 10 minutes
                            // have passed. A value of 0 or below disables this limit.
                            if (BackupSetUp_INI_Info.PurgeMinutes <= ts.TotalMinutes)
                            {
                                // The logged value is the elapsed time in minutes with its
                                // fraction, for example 10.25, and not the configured
                                // PurgeMinutes.
                                log.WriteLog("PurgeMinutes limit reached." + "(" + ts.TotalMinutes + ")", LOG0, DEBUG_LOG, "SP");
                                MAX_Limit_Exceeded = true;
                                break;
                            }
                        }
                        // For .rbsql versions outside BUType 3, this check runs after the
                        // retention rule and overrides it. The first entry in list order with
                        // DependentFolder "full" and the first without it are both kept, whatever
                        // the days or base-file rules decided. Each latch is set once per call, so
                        // every later match follows the normal rules.
                        if (FileExt.ToLower() == "rbsql")
                        {
                            if (BUType != 3)
                            {
                                if (!LatestBaseFileExist)
                                {
                                    if (DependentFolder.ToLower() == "full")
                                    {
                                        // A version kept only by a latch leaves Remarks as the
                                        // rule set it, usually empty for a version the rule would
                                        // have purged, because "P" is written only after IsPurge
                                        // is confirmed.
                                        IsPurge = false;
                                        LatestBaseFileExist = true;
                                        log.WriteLog("Recent Base File : " + FileVersion + " SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                                if (!LatestMissingPatchFileExist)
                                {
                                    if (DependentFolder.ToLower() != "full")
                                    {
                                        // The patch latch applies to any .rbsql entry whose
                                        // DependentFolder is not "full", whatever its Patch,
                                        // PatchName or FullPFolder values say.
                                        IsPurge = false;
                                        LatestMissingPatchFileExist = true;
                                        log.WriteLog("Recent Patch File : " + FileVersion + " SubFolder: " + sSubfolder, LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                            }
                        }
                        // The flag setup that follows repeats the earlier computation from the
                        // same BackupLocation and CloudBackupLocation, so it yields the same route
                        // and location flags for the purge.
                        if (IsPurge)
                        {
                            if (!string.IsNullOrEmpty(BackupLocation))
                            {
                                if (BackupLocation.Substring(0, 1) == "1" || BackupLocation.Substring(3, 1) == "1")
                                {
                                    IsFTPDelete = true;
                                }
                            }
                            else
                            {
                                IsFTPDelete = true;
                            }
                            Is_Delete_Local = false;
                            Is_Delete_Server = false;
                            Is_Delete_Other_Locations = false;
                            Is_Remove = true;
                            NewBackupLocation = "";
                            if (!string.IsNullOrEmpty(BackupLocation))
                            {
                                if (BackupLocation.Substring(1, 1) == "1" || BackupLocation.Substring(2, 1) == "1")
                                {
                                    Is_Delete_Other_Locations = true;
                                }
                            }
                            Is_Delete_Cloud_FTP = false;
                            Is_Delete_Cloud_AWS = false;
                            Is_Delete_Cloud_Dropbox = false;
                            Is_Delete_Cloud_GDrive = false;
                            Is_Delete_Cloud_OneDrive = false;
                            NewCloudBackupLocation = "";
                            if (!string.IsNullOrEmpty(CloudBackupLocation))
                            {
                                if (CloudBackupLocation.Substring(0, 1) == "1" || CloudBackupLocation.Substring(1, 1) == "1" || CloudBackupLocation.Substring(2, 1) == "1" || CloudBackupLocation.Substring(3, 1) == "1" || CloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    Is_Delete_Other_Locations = true;
                                }
                            }

                            // Remarks codes used here are: "" for no decision, "B" plus the list
                            // position for a base kept for its patches, "D" plus the age in days
                            // for a version kept by the days rule, and "P" for purged.
                            lstFileVersions[i].Remarks = "P";
                            // Slashes are stripped before the subfolder is used for logging, for
                            // server and location deletes and as the Purged_Extns key. The same
                            // folder therefore always gives one key.
                            sSubfolder = sSubfolder.Replace("/", "");
                            // The log shows the subfolder after slash removal, so "a/b" appears as
                            // "ab", matching the key later stored in Purged_Extns.
                            log.WriteLog("PURGE FILE: Ext(" + sSubfolder + "); ID(" + iCatID + "); SN(" + Storename + ")", LOG0, DEBUG_LOG, "SP");

                            // Patch_CatID holds only the most recent patch entry counted at 219.
                            // The count drops only when that exact entry is purged, so purging an
                            // earlier patch leaves patchcount as it was.
                            if (Patch_CatID == iCatID)
                            {
                                // Patch_CatID is assigned earlier in this same iteration for a
                                // patch entry, so a patch that is itself purged matches here and
                                // cancels its own increment. Under SyncMethod 1 with a 30-day
                                // limit, a 5-day-old patch is kept and leaves patchcount at 1, so
                                // an older base after it is retained, while a 40-day-old patch is
                                // purged and its count is taken back.
                                patchcount--;
                                log.WriteLog("Purging patch file here so decrement count here. Count - " + patchcount, LOG3, DEBUG_LOG, "SP");
                            }
                            try
                            {
                                // The FTP client is created once and reused for the rest of the
                                // run.
                                if (objFtp == null)
                                    objFtp = new FTPClient();

                                // Split versions are purged piece by piece from Split_Data, and
                                // the catalogue changes only after the last piece; a non-split
                                // version goes straight to one Sync_FTP or one location call.
                                if (bSplit)
                                {
                                    log.WriteLog("Calling Sync_FTP() : SF - " + sSubfolder + " : SN - " + Storename, LOG0, DEBUG_LOG, "SP");
                                    Int64 splitpurgecount = 0;
                                    string splitfilename = "";
                                    Int64 ibytes = 0;
                                    string SqlSplit1 = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + iCatID;
                                    DataTable dt_Split = new DataTable();
                                    // The stored procedure is used only for DB_Type 1 with stored
                                    // procedures enabled. Otherwise a query built from the numeric
                                    // CatID is run.
                                    if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                    {
                                        dt_Split = Get_Data_Split_Data_Stored_Procedure(iCatID);
                                    }
                                    else
                                    {
                                        log.WriteLog("[examine_File] Split : QUERY " + SqlSplit1, LOG3, DEBUG_LOG, "SP");
                                        dt_Split = RBSyncPurgeDAL.get_Data(SqlSplit1, "Split_Data");
                                    }
                                    // With no Split_Data rows, a purged split version deletes
                                    // nothing and its catalogue record stays, so it is examined
                                    // again in a later run.
                                    if (dt_Split != null && dt_Split.Rows.Count > 0)
                                    {
                                        for (int iCount = 0; iCount < dt_Split.Rows.Count; iCount++)
                                        {
                                            // A SplitSize that cannot be converted to a long, such
                                            // as a database null, throws out of the piece loop to
                                            // the catch around the purge; pieces already handled
                                            // stay deleted and the catalogue call after the loop
                                            // is not reached.
                                            splitfilename = dt_Split.Rows[iCount]["StoreName"].ToString();
                                            ibytes = Convert.ToInt64(dt_Split.Rows[iCount]["SplitSize"]);
                                            try
                                            {
                                                // File IDs are overwritten from each piece's row so
                                                // the cloud deletes address that piece and not the
                                                // whole file.
                                                if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer)
                                                {
                                                    GoogleDriveFileID = dt_Split.Rows[iCount]["GoogleDriveFileID"].ToString();
                                                    OneDriveFileID = dt_Split.Rows[iCount]["OneDriveFileID"].ToString();
                                                }
                                            }
                                            catch (Exception) { }
                                            // The route is chosen per version from BackupLocation.
                                            // The server route removes the piece's row after a
                                            // successful FTP delete.
                                            if (IsFTPDelete)
                                            {
                                                log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + splitfilename, LOG0, DEBUG_LOG, "SP");
                                                // Each piece is passed the whole version's PrepSize,
                                                // not its own size, together with the run's rename
                                                // settings.
                                                if (objFtp.Sync_FTP(sSubfolder, splitfilename, filesize, false, IsRenameInSync, SyncRenamePrefix))
                                                {
                                                    log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                    // Is_OnlyServer is a class-level switch read for
                                                    // every piece; when it is set,
                                                    // Purge_File_In_Other_Locations is not called here
                                                    // and only the server flags are cleared.
                                                    if (!Is_OnlyServer)
                                                    {
                                                        if (!string.IsNullOrEmpty(BackupLocation))
                                                        {
                                                            log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            if (Is_Delete_Other_Locations)
                                                            {
                                                                // Within a split set, Is_Remove, NewBackupLocation
                                                                // and NewCloudBackupLocation are overwritten by each
                                                                // piece. The catalogue call after the loop therefore
                                                                // uses the values from the last piece that reached
                                                                // this point. The Is_Delete_* ref flags are reset
                                                                // only once per entry, so they carry across pieces.
                                                                Is_Remove = Purge_File_In_Other_Locations(BackupLocation, sSubfolder, splitfilename, ref Is_Delete_Local, ref Is_Delete_Server, FileVersion, CloudBackupLocation, ref Is_Delete_Cloud_AWS, ref Is_Delete_Cloud_GDrive, ref Is_Delete_Cloud_OneDrive, ref Is_Delete_Cloud_Dropbox, ref Is_Delete_Cloud_FTP);
                                                                if (!Is_Remove)
                                                                {
                                                                    log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    // BackupLocation already passed the Substring tests
                                                                    // at positions 0 to 3, so indexes 0 to 3 exist here,
                                                                    // and any characters past position 3 are copied into
                                                                    // the new string unchanged.
                                                                    char[] backup_location_arr = BackupLocation.ToCharArray();
                                                                    backup_location_arr[0] = '0';
                                                                    if (Is_Delete_Local)
                                                                        backup_location_arr[1] = '0';
                                                                    // When other copies remain, the record is kept and
                                                                    // its flag string rewritten instead of deleted.
                                                                    // Positions 0 and 3 are always cleared because the
                                                                    // server copy is gone, while 1 and 2 are cleared
                                                                    // only if Purge_File_In_Other_Locations reported
                                                                    // that copy deleted through the ref flags. For
                                                                    // example, "1110" with only Is_Delete_Local set
                                                                    // becomes "0010".
                                                                    if (Is_Delete_Server)
                                                                        backup_location_arr[2] = '0';
                                                                    backup_location_arr[3] = '0';
                                                                    NewBackupLocation = new string(backup_location_arr);
                                                                    Is_Remove = false;
                                                                    log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                                    log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + CloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    // The cloud flag positions cleared here are 0 AWS, 1
                                                                    // Google Drive, 2 OneDrive, 3 Dropbox and 4 FTP,
                                                                    // following the ref flags set by
                                                                    // Purge_File_In_Other_Locations. For example,
                                                                    // "11000" with only Is_Delete_Cloud_AWS set becomes
                                                                    // "01000". A version with no cloud location stored
                                                                    // ("") keeps it as it is.
                                                                    if (!string.IsNullOrEmpty(CloudBackupLocation))
                                                                    {
                                                                        // CloudBackupLocation passed the five-position test
                                                                        // earlier, so indexes 0 to 4 exist, and any further
                                                                        // characters are carried over unchanged.
                                                                        char[] backup_location_arr1 = CloudBackupLocation.ToCharArray();
                                                                        if (Is_Delete_Cloud_AWS)
                                                                            backup_location_arr1[0] = '0';
                                                                        if (Is_Delete_Cloud_GDrive)
                                                                            backup_location_arr1[1] = '0';
                                                                        if (Is_Delete_Cloud_OneDrive)
                                                                            backup_location_arr1[2] = '0';
                                                                        if (Is_Delete_Cloud_Dropbox)
                                                                            backup_location_arr1[3] = '0';
                                                                        if (Is_Delete_Cloud_FTP)
                                                                            backup_location_arr1[4] = '0';
                                                                        NewCloudBackupLocation = new string(backup_location_arr1);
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
                                                    else
                                                    {
                                                        // With Is_OnlyServer set, only the server flags are
                                                        // cleared and nothing is deleted elsewhere. The
                                                        // record is then updated, not removed, so copies
                                                        // marked at positions 1 and 2 remain listed. For
                                                        // example, "1100" becomes "0100".
                                                        if (Is_Delete_Other_Locations)
                                                        {
                                                            // On this branch the cloud string is not rewritten,
                                                            // so the catalogue call after the loop falls back to
                                                            // the original cloud flags.
                                                            log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                            char[] backup_location_arr = BackupLocation.ToCharArray();
                                                            backup_location_arr[0] = '0';
                                                            backup_location_arr[3] = '0';
                                                            NewBackupLocation = new string(backup_location_arr);
                                                            Is_Remove = false;
                                                            log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                                    // continue moves to the next piece, not the next
                                                    // version, so the remaining pieces are still
                                                    // attempted even though this one's row stays and the
                                                    // catalogue record will not change.
                                                    continue;
                                                }
                                                // The Split_Data row is removed only when Sync_FTP
                                                // succeeded. Only a successful row removal counts
                                                // toward the all-pieces test below.
                                                if (Remove_Split_Data_Entry(iCatID, splitfilename))
                                                    splitpurgecount++;
                                            }
                                            else   //////local deletion
                                            {
                                                // The local route is reached only when
                                                // BackupLocation is non-empty and neither position 0
                                                // nor 3 holds "1", since either of those selects the
                                                // server route.
                                                log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + splitfilename, LOG0, DEBUG_LOG, "SP");
                                                log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                if (!Is_OnlyServer)
                                                {
                                                    if (!string.IsNullOrEmpty(BackupLocation))
                                                    {
                                                        log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        if (Is_Delete_Other_Locations)
                                                        {
                                                            // No server delete runs on this route, so
                                                            // Purge_File_In_Other_Locations is the only deletion
                                                            // for the piece, and its result decides Is_Remove.
                                                            Is_Remove = Purge_File_In_Other_Locations(BackupLocation, sSubfolder, splitfilename, ref Is_Delete_Local, ref Is_Delete_Server, FileVersion, CloudBackupLocation, ref Is_Delete_Cloud_AWS, ref Is_Delete_Cloud_GDrive, ref Is_Delete_Cloud_OneDrive, ref Is_Delete_Cloud_Dropbox, ref Is_Delete_Cloud_FTP);
                                                            if (!Is_Remove)
                                                            {
                                                                log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                // Positions 0 and 3 cannot be "1" on this route,
                                                                // because either would have selected the server
                                                                // route, so clearing them here does not remove a
                                                                // server flag.
                                                                char[] backup_location_arr = BackupLocation.ToCharArray();
                                                                backup_location_arr[0] = '0';
                                                                if (Is_Delete_Local)
                                                                    backup_location_arr[1] = '0';
                                                                if (Is_Delete_Server)
                                                                    backup_location_arr[2] = '0';
                                                                backup_location_arr[3] = '0';
                                                                NewBackupLocation = new string(backup_location_arr);
                                                                Is_Remove = false;
                                                                log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                                log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + CloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                if (!string.IsNullOrEmpty(CloudBackupLocation))
                                                                {
                                                                    char[] backup_location_arr1 = CloudBackupLocation.ToCharArray();
                                                                    if (Is_Delete_Cloud_AWS)
                                                                        backup_location_arr1[0] = '0';
                                                                    if (Is_Delete_Cloud_GDrive)
                                                                        backup_location_arr1[1] = '0';
                                                                    if (Is_Delete_Cloud_OneDrive)
                                                                        backup_location_arr1[2] = '0';
                                                                    if (Is_Delete_Cloud_Dropbox)
                                                                        backup_location_arr1[3] = '0';
                                                                    if (Is_Delete_Cloud_FTP)
                                                                        backup_location_arr1[4] = '0';
                                                                    NewCloudBackupLocation = new string(backup_location_arr1);
                                                                }
                                                                log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                            }
                                                            // On the local path a piece's row is removed only
                                                            // when the other-location purge ran. With
                                                            // Is_OnlyServer set or an empty BackupLocation,
                                                            // splitpurgecount stays short, so the catalogue
                                                            // record is left unchanged.
                                                            if (Remove_Split_Data_Entry(iCatID, splitfilename))
                                                                splitpurgecount++;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                    }
                                                }
                                            }
                                        }
                                        // The catalogue record is touched only when every
                                        // Split_Data row for this CatID was removed in this pass.
                                        // If any piece is left, its rows stay and the record stays
                                        // unchanged, so a later run sees the same split set again.
                                        // Files_Purged goes up once per catalogue entry, and
                                        // Bytes_Purged adds PrepSize, not the sum of SplitSize.
                                        if (splitpurgecount == dt_Split.Rows.Count)
                                        {
                                            // Falling back to the original cloud flags keeps cloud
                                            // copies recorded when no cloud rewrite happened.
                                            // Without it, an empty cloud string would be written
                                            // to the catalogue.
                                            if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                            {
                                                NewCloudBackupLocation = CloudBackupLocation;
                                            }
                                            // When Is_Remove is true the record is deleted.
                                            // Otherwise it is rewritten with the new server and
                                            // cloud flag strings, so other copies stay listed.
                                            if (Remove_Catalog_Entry(iCatID, Storename, LPathID, sSubfolder, NewBackupLocation, Is_Remove, NewCloudBackupLocation))
                                            {
                                                // The message reflects Is_Remove as the last handled
                                                // piece left it, which is also the value
                                                // Remove_Catalog_Entry received.
                                                if (Is_Remove)
                                                    log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                else
                                                    log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                // Subfolders already recorded are not added again,
                                                // so Purged_Extns holds each subfolder at most once.
                                                bool isactual = Purged_Extns.Exists(delegate (string path) { return path == sSubfolder; });
                                                if (!isactual)
                                                    Purged_Extns.Add(sSubfolder);

                                                Counter.Files_Purged++;
                                                Counter.Bytes_Purged += filesize;
                                            }
                                            else
                                            {
                                                // In this case every Split_Data row is already
                                                // removed while the catalogue record remains, and a
                                                // later run finds no rows for it, so neither split
                                                // path changes that record.
                                                log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                            }
                                        }
                                    }
                                }
                                else   //non split
                                {
                                    if (IsFTPDelete)
                                    {
                                        log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + Storename, LOG0, DEBUG_LOG, "SP");
                                        // For non-split files the counters go up as soon as the
                                        // server delete succeeds, before the catalogue is changed.
                                        // A catalogue failure below therefore still counts the
                                        // file as purged.
                                        if (objFtp.Sync_FTP(sSubfolder, Storename, filesize, false, IsRenameInSync, SyncRenamePrefix))
                                        {
                                            Counter.Files_Purged++;
                                            Counter.Bytes_Purged += filesize;

                                            log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                            if (!Is_OnlyServer)
                                            {
                                                if (!string.IsNullOrEmpty(BackupLocation))
                                                {
                                                    log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                    if (Is_Delete_Other_Locations)
                                                    {
                                                        log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        if (Is_Delete_Other_Locations)
                                                        {
                                                            // The non-split call passes Storename, so the whole
                                                            // stored file is deleted from the other locations
                                                            // and cloud stores in a single call.
                                                            Is_Remove = Purge_File_In_Other_Locations(BackupLocation, sSubfolder, Storename, ref Is_Delete_Local, ref Is_Delete_Server, FileVersion, CloudBackupLocation, ref Is_Delete_Cloud_AWS, ref Is_Delete_Cloud_GDrive, ref Is_Delete_Cloud_OneDrive, ref Is_Delete_Cloud_Dropbox, ref Is_Delete_Cloud_FTP);
                                                            if (!Is_Remove)
                                                            {
                                                                log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                char[] backup_location_arr = BackupLocation.ToCharArray();
                                                                backup_location_arr[0] = '0';
                                                                if (Is_Delete_Local)
                                                                    backup_location_arr[1] = '0';
                                                                if (Is_Delete_Server)
                                                                    backup_location_arr[2] = '0';
                                                                backup_location_arr[3] = '0';
                                                                NewBackupLocation = new string(backup_location_arr);
                                                                Is_Remove = false;
                                                                log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                                log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + CloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                if (!string.IsNullOrEmpty(CloudBackupLocation))
                                                                {
                                                                    char[] backup_location_arr1 = CloudBackupLocation.ToCharArray();
                                                                    if (Is_Delete_Cloud_AWS)
                                                                        backup_location_arr1[0] = '0';
                                                                    if (Is_Delete_Cloud_GDrive)
                                                                        backup_location_arr1[1] = '0';
                                                                    if (Is_Delete_Cloud_OneDrive)
                                                                        backup_location_arr1[2] = '0';
                                                                    if (Is_Delete_Cloud_Dropbox)
                                                                        backup_location_arr1[3] = '0';
                                                                    if (Is_Delete_Cloud_FTP)
                                                                        backup_location_arr1[4] = '0';
                                                                    NewCloudBackupLocation = new string(backup_location_arr1);
                                                                }
                                                                log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                            }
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
                                                // With Is_OnlyServer set and other copies flagged,
                                                // the server positions are cleared and the record is
                                                // updated; with no other copies flagged, Is_Remove
                                                // stays true and the record is deleted.
                                                if (Is_Delete_Other_Locations)
                                                {
                                                    log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                    char[] backup_location_arr = BackupLocation.ToCharArray();
                                                    backup_location_arr[0] = '0';
                                                    backup_location_arr[3] = '0';
                                                    NewBackupLocation = new string(backup_location_arr);
                                                    Is_Remove = false;
                                                    log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                }
                                            }
                                            // On the Is_OnlyServer branch no cloud rewrite runs,
                                            // so this copies the original cloud flags unchanged
                                            // into the catalogue call.
                                            if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                            {
                                                NewCloudBackupLocation = CloudBackupLocation;
                                            }
                                            // When no other copies are flagged, Is_Remove still
                                            // holds the true it was given for this version and
                                            // NewBackupLocation is empty, so the record is
                                            // deleted.
                                            if (Remove_Catalog_Entry(iCatID, Storename, LPathID, sSubfolder, NewBackupLocation, Is_Remove, NewCloudBackupLocation))
                                            {
                                                if (Is_Remove)
                                                    log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                else
                                                    log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                bool isactual = Purged_Extns.Exists(delegate (string path) { return path == sSubfolder; });
                                                if (!isactual)
                                                    Purged_Extns.Add(sSubfolder);
                                            }
                                            else
                                            {
                                                log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                            }
                                        }
                                        else
                                        {
                                            // A failed server delete raises no counter and leaves
                                            // the catalogue as it is, so the version is examined
                                            // again on a later run.
                                            log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                        }
                                    }
                                    else   //////local deletion
                                    {
                                        // This route is reached only when BackupLocation is
                                        // non-empty and neither position 0 nor 3 holds "1", since
                                        // an empty string or a server flag selects the server
                                        // route.
                                        log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + Storename, LOG0, DEBUG_LOG, "SP");
                                        // On the local path the counters go up before any deletion
                                        // is attempted, so a version is counted even when nothing
                                        // is removed or the catalogue call fails.
                                        Counter.Files_Purged++;
                                        Counter.Bytes_Purged += filesize;
                                        log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                        // With Is_OnlyServer set on this route, nothing is deleted
                                        // and the catalogue is not changed; only the counters
                                        // above record the version.
                                        if (!Is_OnlyServer)
                                        {
                                            // The catalogue is changed here only when
                                            // BackupLocation is non-empty and other-location
                                            // copies are flagged. Otherwise the record is left as
                                            // it was.
                                            if (!string.IsNullOrEmpty(BackupLocation))
                                            {
                                                log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                if (Is_Delete_Other_Locations)
                                                {
                                                    // As on the server route, the return value becomes
                                                    // Is_Remove: true deletes the record, false leads to
                                                    // the rewrite of both flag strings below.
                                                    Is_Remove = Purge_File_In_Other_Locations(BackupLocation, sSubfolder, Storename, ref Is_Delete_Local, ref Is_Delete_Server, FileVersion, CloudBackupLocation, ref Is_Delete_Cloud_AWS, ref Is_Delete_Cloud_GDrive, ref Is_Delete_Cloud_OneDrive, ref Is_Delete_Cloud_Dropbox, ref Is_Delete_Cloud_FTP);
                                                    if (!Is_Remove)
                                                    {
                                                        log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        char[] backup_location_arr = BackupLocation.ToCharArray();
                                                        backup_location_arr[0] = '0';
                                                        if (Is_Delete_Local)
                                                            backup_location_arr[1] = '0';
                                                        if (Is_Delete_Server)
                                                            backup_location_arr[2] = '0';
                                                        backup_location_arr[3] = '0';
                                                        NewBackupLocation = new string(backup_location_arr);
                                                        Is_Remove = false;
                                                        log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                        log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + CloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                        if (!string.IsNullOrEmpty(CloudBackupLocation))
                                                        {
                                                            char[] backup_location_arr1 = CloudBackupLocation.ToCharArray();
                                                            if (Is_Delete_Cloud_AWS)
                                                                backup_location_arr1[0] = '0';
                                                            if (Is_Delete_Cloud_GDrive)
                                                                backup_location_arr1[1] = '0';
                                                            if (Is_Delete_Cloud_OneDrive)
                                                                backup_location_arr1[2] = '0';
                                                            if (Is_Delete_Cloud_Dropbox)
                                                                backup_location_arr1[3] = '0';
                                                            if (Is_Delete_Cloud_FTP)
                                                                backup_location_arr1[4] = '0';
                                                            NewCloudBackupLocation = new string(backup_location_arr1);
                                                        }
                                                        log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                    }
                                                    if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                                    {
                                                        NewCloudBackupLocation = CloudBackupLocation;
                                                    }
                                                    if (Remove_Catalog_Entry(iCatID, Storename, LPathID, sSubfolder, NewBackupLocation, Is_Remove, NewCloudBackupLocation))
                                                    {
                                                        if (Is_Remove)
                                                            log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                        else
                                                            log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                        bool isactual = Purged_Extns.Exists(delegate (string path) { return path == sSubfolder; });
                                                        if (!isactual)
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
                                                log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                            }
                                        }
                                    }
                                }
                                // This entry is written after all purge steps for the version have
                                // finished, and only when none of them threw.
                                log.WriteLog("Calling Sync_FTP() : SF - " + sSubfolder + " : SN - " + Storename, LOG0, DEBUG_LOG, "SP");
                            }
                            catch (Exception exp)
                            {
                                // An exception here ends the purge of this version only; deletions
                                // and Split_Data removals done before it are not undone.
                                log.WriteLog("Excp(examine_File_Non_KLV_BB) - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        else
                        {
                            // This branch handles versions that are kept. For a split version
                            // whose stored piece count differs from its Split_Data row count, the
                            // pieces are still deleted and, if all rows go, the record too. This
                            // cleans up incomplete split sets regardless of the retention result.
                            if (bSplit)
                            {
                                // Only split versions with a positive stored piece count are
                                // checked. The route and location flags used below are those
                                // computed near the top of this iteration, because the purge
                                // branch's recomputation did not run.
                                if (iSplitcount > 0)
                                {
                                    Int64 iSplitcount_rec = 0;
                                    string query = "";
                                    if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                    {
                                        // The stored procedure path is used under the same DB_Type
                                        // 1 and IsStoredProcedure condition as the Split_Data
                                        // reads, and it returns the row count directly.
                                        iSplitcount_rec = Get_Count_Split_Data_Stored_Procedure(iCatID);
                                    }
                                    else
                                    {
                                        query = "Select COUNT(*) from [Split_Data] Where [CatID]=" + iCatID;
                                        iSplitcount_rec = RBSyncPurgeDAL.get_Count(query);
                                    }
                                    // A zero row count is left alone, because there are no pieces
                                    // to reconcile.
                                    if (iSplitcount_rec > 0)
                                    {
                                        // Equal counts mean the split set is complete and the
                                        // version is simply kept.
                                        if (iSplitcount != iSplitcount_rec)
                                        {
                                            // The orphan cleanup repeats the purge branch piece
                                            // for piece; it runs for a version the rule kept and
                                            // leaves that version's Remarks as they were.
                                            log.WriteLog("Calling examine_File Remove Orphan Records Split ", LOG3, DEBUG_LOG, "SP");
                                            // On the stored procedure path query is still empty,
                                            // so this line logs only its prefix.
                                            log.WriteLog("[examine_File Remove Orphan Records Split ]" + query, LOG3, DEBUG_LOG, "SP");
                                            Int64 splitpurgecount1 = 0;
                                            string splitfilename = "";
                                            Int64 ibytes = 0;
                                            string SqlSplit1 = "Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID]=" + iCatID;
                                            DataTable dt_Split = new DataTable();
                                            if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                                            {
                                                dt_Split = Get_Data_Split_Data_Stored_Procedure(iCatID);
                                            }
                                            else
                                            {
                                                dt_Split = RBSyncPurgeDAL.get_Data(SqlSplit1, "Split_Data");
                                            }
                                            if (dt_Split != null && dt_Split.Rows.Count > 0)
                                            {
                                                for (int iCount = 0; iCount < dt_Split.Rows.Count; iCount++)
                                                {
                                                    splitfilename = dt_Split.Rows[iCount]["StoreName"].ToString();
                                                    // There is no inner try around this conversion, so a
                                                    // database null here throws to the per-version
                                                    // catch, leaving pieces already handled deleted.
                                                    ibytes = Convert.ToInt64(dt_Split.Rows[iCount]["SplitSize"]);
                                                    try
                                                    {
                                                        if (IsS3Transfer || IsOneDriveTransfer || IsGoogleDriveTransfer || IsDropboxTransfer)
                                                        {
                                                            GoogleDriveFileID = dt_Split.Rows[iCount]["GoogleDriveFileID"].ToString();
                                                            OneDriveFileID = dt_Split.Rows[iCount]["OneDriveFileID"].ToString();
                                                        }
                                                    }
                                                    catch (Exception) { }
                                                    if (IsFTPDelete)
                                                    {
                                                        log.WriteLog("Server Backup : SF - " + sSubfolder + " : SN - " + splitfilename, LOG0, DEBUG_LOG, "SP");
                                                        // As in the purge branch, each piece gets the
                                                        // version's PrepSize, and a failed delete keeps its
                                                        // Split_Data row through the continue below.
                                                        if (objFtp.Sync_FTP(sSubfolder, splitfilename, filesize, false, IsRenameInSync, SyncRenamePrefix))
                                                        {
                                                            log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                            if (!Is_OnlyServer)
                                                            {
                                                                if (!string.IsNullOrEmpty(BackupLocation))
                                                                {
                                                                    log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    if (Is_Delete_Other_Locations)
                                                                    {
                                                                        Is_Remove = Purge_File_In_Other_Locations(BackupLocation, sSubfolder, splitfilename, ref Is_Delete_Local, ref Is_Delete_Server, FileVersion, CloudBackupLocation, ref Is_Delete_Cloud_AWS, ref Is_Delete_Cloud_GDrive, ref Is_Delete_Cloud_OneDrive, ref Is_Delete_Cloud_Dropbox, ref Is_Delete_Cloud_FTP);
                                                                        if (!Is_Remove)
                                                                        {
                                                                            log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                            char[] backup_location_arr = BackupLocation.ToCharArray();
                                                                            backup_location_arr[0] = '0';
                                                                            if (Is_Delete_Local)
                                                                                backup_location_arr[1] = '0';
                                                                            if (Is_Delete_Server)
                                                                                backup_location_arr[2] = '0';
                                                                            backup_location_arr[3] = '0';
                                                                            NewBackupLocation = new string(backup_location_arr);
                                                                            Is_Remove = false;
                                                                            log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                                            log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + CloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                            if (!string.IsNullOrEmpty(CloudBackupLocation))
                                                                            {
                                                                                char[] backup_location_arr1 = CloudBackupLocation.ToCharArray();
                                                                                if (Is_Delete_Cloud_AWS)
                                                                                    backup_location_arr1[0] = '0';
                                                                                if (Is_Delete_Cloud_GDrive)
                                                                                    backup_location_arr1[1] = '0';
                                                                                if (Is_Delete_Cloud_OneDrive)
                                                                                    backup_location_arr1[2] = '0';
                                                                                if (Is_Delete_Cloud_Dropbox)
                                                                                    backup_location_arr1[3] = '0';
                                                                                if (Is_Delete_Cloud_FTP)
                                                                                    backup_location_arr1[4] = '0';
                                                                                NewCloudBackupLocation = new string(backup_location_arr1);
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
                                                            else
                                                            {
                                                                if (Is_Delete_Other_Locations)
                                                                {
                                                                    log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                    char[] backup_location_arr = BackupLocation.ToCharArray();
                                                                    backup_location_arr[0] = '0';
                                                                    backup_location_arr[3] = '0';
                                                                    NewBackupLocation = new string(backup_location_arr);
                                                                    Is_Remove = false;
                                                                    log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            log.WriteLog("Unable to Purge file in Server", LOG3, DEBUG_LOG, "SP");
                                                            // Skips only this piece, so its row stays and
                                                            // splitpurgecount1 cannot reach the row count, which
                                                            // leaves the catalogue record unchanged for this
                                                            // run.
                                                            continue;
                                                        }
                                                        if (Remove_Split_Data_Entry(iCatID, splitfilename))
                                                            splitpurgecount1++;
                                                    }
                                                    else   //////local deletion
                                                    {
                                                        // As in the purge branch, the local route does no
                                                        // server delete and depends on
                                                        // Purge_File_In_Other_Locations running for the row
                                                        // to be removed.
                                                        log.WriteLog("Local Backup : SF - " + sSubfolder + " : SN - " + splitfilename, LOG0, DEBUG_LOG, "SP");
                                                        log.WriteLog("Checking backup were run on multiple location: Is_OnlyServer - " + Is_OnlyServer.ToString(), LOG0, DEBUG_LOG, "SP");
                                                        if (!Is_OnlyServer)
                                                        {
                                                            if (!string.IsNullOrEmpty(BackupLocation))
                                                            {
                                                                log.WriteLog("Checking backup were run on multiple location: BackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                if (Is_Delete_Other_Locations)
                                                                {
                                                                    Is_Remove = Purge_File_In_Other_Locations(BackupLocation, sSubfolder, splitfilename, ref Is_Delete_Local, ref Is_Delete_Server, FileVersion, CloudBackupLocation, ref Is_Delete_Cloud_AWS, ref Is_Delete_Cloud_GDrive, ref Is_Delete_Cloud_OneDrive, ref Is_Delete_Cloud_Dropbox, ref Is_Delete_Cloud_FTP);
                                                                    if (!Is_Remove)
                                                                    {
                                                                        log.WriteLog("Checking backup were run on multiple location: OldBackupLocation - " + BackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                        char[] backup_location_arr = BackupLocation.ToCharArray();
                                                                        backup_location_arr[0] = '0';
                                                                        if (Is_Delete_Local)
                                                                            backup_location_arr[1] = '0';
                                                                        if (Is_Delete_Server)
                                                                            backup_location_arr[2] = '0';
                                                                        backup_location_arr[3] = '0';
                                                                        NewBackupLocation = new string(backup_location_arr);
                                                                        Is_Remove = false;
                                                                        log.WriteLog("Checking backup were run on multiple location: NewBackupLocation - " + NewBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                                        log.WriteLog("Checking backup were run on multiple location: OldCloudBackupLocation - " + CloudBackupLocation, LOG0, DEBUG_LOG, "SP");
                                                                        if (!string.IsNullOrEmpty(CloudBackupLocation))
                                                                        {
                                                                            char[] backup_location_arr1 = CloudBackupLocation.ToCharArray();
                                                                            if (Is_Delete_Cloud_AWS)
                                                                                backup_location_arr1[0] = '0';
                                                                            if (Is_Delete_Cloud_GDrive)
                                                                                backup_location_arr1[1] = '0';
                                                                            if (Is_Delete_Cloud_OneDrive)
                                                                                backup_location_arr1[2] = '0';
                                                                            if (Is_Delete_Cloud_Dropbox)
                                                                                backup_location_arr1[3] = '0';
                                                                            if (Is_Delete_Cloud_FTP)
                                                                                backup_location_arr1[4] = '0';
                                                                            NewCloudBackupLocation = new string(backup_location_arr1);
                                                                        }
                                                                        log.WriteLog("Checking backup were run on multiple location: NewCloudBackupLocation - " + NewCloudBackupLocation, LOG0, DEBUG_LOG, "SP");

                                                                    }
                                                                    if (Remove_Split_Data_Entry(iCatID, splitfilename))
                                                                        splitpurgecount1++;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                log.WriteLog("BackupLocation value is empty", LOG3, DEBUG_LOG, "SP");
                                                            }
                                                        }
                                                    }
                                                }

                                                // The record changes only when every orphan piece
                                                // row was removed. Otherwise the remaining rows are
                                                // reconciled again on a later run.
                                                if (splitpurgecount1 == dt_Split.Rows.Count)
                                                {
                                                    if (string.IsNullOrEmpty(NewCloudBackupLocation))
                                                    {
                                                        NewCloudBackupLocation = CloudBackupLocation;
                                                    }
                                                    // Is_Remove and NewBackupLocation here come from the
                                                    // pieces just handled, so a version the rule kept
                                                    // can have its catalogue record deleted outright
                                                    // when no other copies are flagged.
                                                    if (Remove_Catalog_Entry(iCatID, Storename, LPathID, sSubfolder, NewBackupLocation, Is_Remove, NewCloudBackupLocation))
                                                    {
                                                        if (Is_Remove)
                                                            log.WriteLog("Catalog entry removed successfully", LOG3, DEBUG_LOG, "SP");
                                                        else
                                                            log.WriteLog("Catalog entry updated successfully", LOG3, DEBUG_LOG, "SP");
                                                        bool isactual = Purged_Extns.Exists(delegate (string path) { return path == sSubfolder; });
                                                        if (!isactual)
                                                            Purged_Extns.Add(sSubfolder);

                                                        // An orphan cleanup is counted in Files_Purged and
                                                        // Bytes_Purged like a purge, with the version's full
                                                        // PrepSize.
                                                        Counter.Files_Purged++;
                                                        Counter.Bytes_Purged += filesize;
                                                    }
                                                    else
                                                    {
                                                        // As on the purge path, the Split_Data rows are
                                                        // already gone at this point while the catalogue
                                                        // record stays.
                                                        log.WriteLog("Unable to remove Catalog entry", LOG3, DEBUG_LOG, "SP");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A base file kept under any rule restarts the patch count. Patches
                            // counted before it then do not also keep an older base file further
                            // down the list.
                            if (Patch == "1" && PatchName.Trim() == "" && FullPFolder.ToLower() == "full")
                            {
                                log.WriteLog("Basefile retained so reset patch count here", LOG3, DEBUG_LOG, "SP");
                                patchcount = 0;
                            }
                        }

                    }
                    catch (Exception exp)
                    {
                        // A failure inside a version is logged and the walk moves on to i + 1;
                        // changes already made to patchcount, Patch_CatID, the counters and any
                        // deleted copies stay as they are.
                        log.WriteLog("Excp(examine_File_Non_KLV_BB) - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                    }
                }
                // This runs after the loop also when it ended by cancel or by a limit, but not
                // when an exception reaches the outer catch.
                lstPermVersions.Clear();
            }
            catch (Exception exp)
            {
                // Only failures outside the per-version try reach here, for example when
                // lstFileVersions itself cannot be read.
                log.WriteLog("Excp(examine_File_Non_KLV_BB) - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }
    }
}
