// The product's own restore engine library Restore.UIControls is missing from the first commit; these are its restore
// record cRestore, the events NGRestoreUI raises and the small types 002_CalbeZo names, written from 002's calls.
using System;

namespace Restore.UIControls
{
    public enum LogConstants { INFO = 0, DEBUG = 4 }

    /// <summary>
    /// Same numbering as the enumDatabase constants, so casting a DBType to int gives MSACCESS (0)
    /// or SQLSERVER (1).
    /// </summary>
    public enum DBType { MSAccess = 0, SQLServer = 1 }

    public enum DBFileType { FileTypeAccess = 0, FileTypeSQL = 1 }

    /// <summary>Catalog engine numbers compared with the int Manager.DBType.</summary>
    public static class enumDatabase
    {
        public const int MSACCESS = 0;
        public const int SQLSERVER = 1;
    }

    public static class CultureText
    {
        /// <summary>
        /// A static field rather than a const, so it can be changed at run time and every reader
        /// sees the new text.
        /// </summary>
        public static string s_Loadingwait = "Loading, please wait...";
    }

    /// <summary>Named by a using alias in 002 only.</summary>
    public static class ClsSQL { }

    public delegate void RestoreEventHandler(object sender, EventArgs e);
    public delegate void RestoreDoneEventHandler(object sender, EventArgs e);
    /// <summary>
    /// The file-done and check events share FileIDEventArgs, so a handler for either gets a record
    /// ID and a checked flag.
    /// </summary>
    public delegate void FileRestoreDoneEventHandler(object sender, FileIDEventArgs e);
    public delegate void FileInfoEventHandler(object sender, FileEventArgs e);
    public delegate void SearchEventHandler(object sender, SelectInfoEventArgs e);
    public delegate void CheckEventHandler(object sender, FileIDEventArgs e);

    public class FileIDEventArgs : EventArgs
    {
        public long FileID;
        public bool Checked;
        public FileIDEventArgs(long fileID, bool bChecked) { FileID = fileID; Checked = bChecked; }
    }

    public class FileEventArgs : EventArgs
    {
        /// <summary>
        /// Holds a single cRestore record, not a collection, despite the field name.
        /// </summary>
        public cRestore RestoreList;
        public FileEventArgs(cRestore restore) { RestoreList = restore; }
    }

    public class SelectInfoEventArgs : EventArgs
    {
        public string BackupSet = "";
        /// <summary>
        /// A null backup set becomes an empty string, so BackupSet is never null after this
        /// constructor runs.
        /// </summary>
        public SelectInfoEventArgs(string backupSet) { BackupSet = backupSet ?? ""; }
    }

    /// <summary>One catalog file to restore: where its store file is and what it was.</summary>
    public class cRestore
    {
        public long RcdID, SNID, PatchType, LPathID;
        public string FileName = "", Ext = "", SubFolder = "", Attrib = "", FullName = "", StoreName = "", PlugIn = "", File = "";
        /// <summary>
        /// PatchName and BasePatchName have no initializer, unlike the strings around them, so they
        /// stay null unless the full constructor sets them.
        /// </summary>
        public string PatchName, BasePatchName, BackupLocation = "", FullPFolder = "", DependentFolder = "";
        public string SQLInstance = "", SQLUser = "", SQLPass = "";
        public DateTime DateStamp;
        public int StoreMethod, EncryptMethod, HasFullInformation;
        public double OrigSize, PrepSize;
        /// <summary>
        /// bPathID and HasDependentFile are set by neither constructor nor AddBaseInfo, so they
        /// stay false until a caller assigns them.
        /// </summary>
        public bool bPatchExists, bPathID, bBaseExists, HasDependentFile;

        // the file this one depends on (the base of a patch), set by AddBaseInfo
        public long BaseRcdID, BaseSNID;
        /// <summary>
        /// These stay null, and the Base numbers stay zero, until AddBaseInfo runs, so code reading
        /// a record without base info must allow for null.
        /// </summary>
        public string BaseFileName, BaseExt, BaseSubFolder, BaseAttrib, BaseFullName, BaseStoreName;
        public DateTime BaseDateStamp;
        public int BaseStoreMethod, BaseEncryptMethod;
        public double BaseOrigSize, BasePrepSize;

        // restore result
        public bool Restored, Failed;
        public string RestoredTo = "", Error = "";

        /// <summary>
        /// Leaves the strings at their initializers (empty, or null where there is none), the
        /// numbers at zero and DateStamp at DateTime.MinValue.
        /// </summary>
        public cRestore() { }

        /// <summary>
        /// Fills the record's own fields from one catalog row. The Base fields, SQLInstance,
        /// SQLUser, SQLPass, the folder fields and the restore result keep their defaults here.
        /// </summary>
        public cRestore(long rcdID, string fileName, string ext, string subFolder, long snID, DateTime dateStamp, string attrib, string fullName,
            int storeMethod, string storeName, int encryptMethod, string plugIn, string file, double origSize, double prepSize, long patchType,
            string patchName, bool patchExists, string basePatchName, long lPathID, string backupLocation)
        {
            RcdID = rcdID; FileName = fileName; Ext = ext; SubFolder = subFolder; SNID = snID; DateStamp = dateStamp; Attrib = attrib;
            FullName = fullName; StoreMethod = storeMethod; StoreName = storeName; EncryptMethod = encryptMethod; PlugIn = plugIn; File = file;
            OrigSize = origSize; PrepSize = prepSize; PatchType = patchType; PatchName = patchName; bPatchExists = patchExists;
            BasePatchName = basePatchName; LPathID = lPathID; BackupLocation = backupLocation;
        }

        /// <summary>
        /// Overwrites every Base field on each call, so a second call replaces the first base
        /// rather than adding to it. It touches none of the record's own fields except bBaseExists.
        /// </summary>
        public void AddBaseInfo(long rcdID, string fileName, string ext, string subFolder, long snID, DateTime dateStamp, string attrib, string fullName,
            int storeMethod, string storeName, int encryptMethod, double origSize, double prepSize, bool baseExists)
        {
            BaseRcdID = rcdID; BaseFileName = fileName; BaseExt = ext; BaseSubFolder = subFolder; BaseSNID = snID; BaseDateStamp = dateStamp;
            BaseAttrib = attrib; BaseFullName = fullName; BaseStoreMethod = storeMethod; BaseStoreName = storeName; BaseEncryptMethod = encryptMethod;
            BaseOrigSize = origSize; BasePrepSize = prepSize; bBaseExists = baseExists;
        }
    }
}
