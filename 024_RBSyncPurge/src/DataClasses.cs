/*
 * Plain holders for catalog, cloud-account and schedule rows, with no logic of their own. Each
 * constructor copies its arguments one-for-one onto same-named settable properties without
 * validation, so nulls and any numbers pass through unchanged. A property left out of a
 * constructor keeps its default until a caller sets it: Remarks, Purged and every Schedule path.
 * gDrive_Info.ID is the only computed member and always returns the current CloudID.
 */
using System;

namespace RBSyncPurge
{
    // Missing from the first commit: the rows RBSyncPurge reads from the catalog, written from their callers.

    /// <summary>One version (Catalog row) of a file.</summary>
    public class File_Versions
    {
        public long CatID { get; set; }
        public string Filename { get; set; }
        public string Extension { get; set; }
        public long LPathID { get; set; }
        public string LPFilename { get; set; }
        public string Storename { get; set; }
        public long PrepSize { get; set; }
        public string Subfolder { get; set; }
        public string BackupLocation { get; set; }
        public DateTime DateStamp { get; set; }
        public string Patch { get; set; }
        public string PatchName { get; set; }
        public string FullPFolder { get; set; }
        public string BasePatchName { get; set; }
        public string DependentFolder { get; set; }
        /// <summary>
        /// Nothing in this class ties Splitcount to Bsplit, so a row can carry a count while Bsplit
        /// is false.
        /// </summary>
        public bool Bsplit { get; set; }
        public long Splitcount { get; set; }
        public string CloudBackupLocation { get; set; }
        public int S3ID { get; set; }
        public int GDID { get; set; }
        public int ODID { get; set; }
        public int DBXID { get; set; }
        public string GoogleDriveFileID { get; set; }
        public string OneDriveFileID { get; set; }
        public string Remarks { get; set; }

        /// <summary>
        /// Arguments are bound by position only. catID, lPathID and prepSize are all long, so
        /// passing them in the wrong order still compiles and silently stores the values in the
        /// wrong properties. Remarks is not a parameter, so it stays null after construction.
        /// </summary>
        public File_Versions(long catID, string filename, string extension, long lPathID, string lPFilename, string storename, long prepSize,
            string subfolder, string backupLocation, DateTime dateStamp, string patch, string patchName, string fullPFolder, string basePatchName,
            string dependentFolder, bool bsplit, long splitcount, string cloudBackupLocation, int s3ID, int gDID, int oDID, int dBXID,
            string googleDriveFileID, string oneDriveFileID)
        {
            CatID = catID; Filename = filename; Extension = extension; LPathID = lPathID; LPFilename = lPFilename; Storename = storename;
            PrepSize = prepSize; Subfolder = subfolder; BackupLocation = backupLocation; DateStamp = dateStamp; Patch = patch; PatchName = patchName;
            FullPFolder = fullPFolder; BasePatchName = basePatchName; DependentFolder = dependentFolder; Bsplit = bsplit; Splitcount = splitcount;
            CloudBackupLocation = cloudBackupLocation; S3ID = s3ID; GDID = gDID; ODID = oDID; DBXID = dBXID;
            GoogleDriveFileID = googleDriveFileID; OneDriveFileID = oneDriveFileID;
        }
    }

    /// <summary>A file of a backup set: its name and its long-path name.</summary>
    public class Files_List
    {
        public string Filename { get; set; }
        public string LPFilename { get; set; }

        /// <summary>
        /// No checks are made here, so either name may be null or empty.
        /// </summary>
        public Files_List(string filename, string lPFilename)
        {
            Filename = filename;
            LPFilename = lPFilename;
        }
    }

    /// <summary>A version that is kept (not purged).</summary>
    public class Perm_Versions
    {
        public long CatID { get; set; }
        public string Storename { get; set; }
        public string Filename { get; set; }
        /// <summary>Set once the kept version has been renamed (update_PermFiles).</summary>
        public bool Purged { get; set; }

        /// <summary>
        /// Purged is not a parameter, so every new instance starts with Purged false until a caller
        /// sets it.
        /// </summary>
        public Perm_Versions(long catID, string storename, string filename)
        {
            CatID = catID;
            Storename = storename;
            Filename = filename;
        }
    }

    /// <summary>Declared for a list that nothing fills.</summary>
    public class Files_Collection
    {
    }

    /// <summary>One CloudDrive row: the cloud account a backup set sends to.</summary>
    public class gDrive_Info
    {
        public int CloudID { get; set; }
        /// <summary>The CloudID under the name RBSyncPurge.ExamineFileNonKLVBB.cs reads it.</summary>
        public int ID { get { return CloudID; } }
        public int CloudType { get; set; }
        public int SetID { get; set; }
        public string AccessKey { get; set; }
        public string SecretKey { get; set; }
        public string BucketName { get; set; }
        public int Status { get; set; }
        public string Region { get; set; }
        public string RootFolder { get; set; }
        public string VersionNo { get; set; }
        public string Dropbox_RedirectUri { get; set; }
        public string Dropbox_RefreshToken { get; set; }
        public string Dropbox_AccessToken { get; set; }

        /// <summary>
        /// The string parameters accessKey, secretKey and bucketName sit next to each other, as do
        /// the ints cloudID, cloudType and setID. Swapping two of either group compiles without
        /// error and stores the values under the wrong properties.
        /// </summary>
        public gDrive_Info(int cloudID, int cloudType, int setID, string accessKey, string secretKey, string bucketName, int status, string region,
            string rootFolder, string versionNo, string dropbox_RedirectUri, string dropbox_RefreshToken, string dropbox_AccessToken)
        {
            CloudID = cloudID; CloudType = cloudType; SetID = setID; AccessKey = accessKey; SecretKey = secretKey; BucketName = bucketName;
            Status = status; Region = region; RootFolder = rootFolder; VersionNo = versionNo; Dropbox_RedirectUri = dropbox_RedirectUri;
            Dropbox_RefreshToken = dropbox_RefreshToken; Dropbox_AccessToken = dropbox_AccessToken;
        }
    }

    /// <summary>The other places a backup set is copied to (Schedule row).</summary>
    public class Schedule
    {
        public string LocalMirror_Path { get; set; }
        public string CloudServices_Path { get; set; }
        public string Copy2Disk_Path { get; set; }
    }
}
