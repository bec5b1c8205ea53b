/*
 * Holds the per-file state used while a file is prepared: its names (original, encrypted,
 * compressed, patch), sizes, and flags for the snapshot copy, compression, patching and prep. It
 * also holds error details. cPrepSet keys its open-file dictionary on OriginalName, and it reads
 * VssBackupRequired, VssBackupFinished and PrepFinished to pick the files still awaiting a
 * snapshot copy. After a copy attempt, cPrepSet writes the finish, progress and compression flags,
 * and on failure it also writes the status, prep flag and error fields. Almost every property is a
 * plain get/set over a private field declared at the end of the class, so a value read back is
 * exactly the value last assigned.
 */
using System;

namespace ScanLibrary
{
    public class cFile
    {
        private string sLongPathName = string.Empty;
        /// <summary>
        /// Holds DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime ModDate
            {
            get { return modifieddate; }
            set { modifieddate = value; }
        }
        /// <summary>
        /// cPrepSet.VSSOpenFilesList lists a file only while this is true, VssBackupFinished is
        /// false and PrepFinished is false.
        /// </summary>
        public bool VssBackupRequired
        {
            get { return bVssBackupRequired; }
            set { bVssBackupRequired = value; }
        }
        
        public bool VssBackupStarted
        {
            get { return bVssBackupStarted; }
            set { bVssBackupStarted = true; }
        }
        
        /// <summary>
        /// CheckVSSCollection hands a file back, and drops it from the open-file dictionary, only
        /// once this is true. UpdateVssOpenFileList sets it for every file it processes, whether
        /// the copy worked or not.
        /// </summary>
        public bool VssBackupFinished
        {
            get { return bVssBackupFinished; }
            set { bVssBackupFinished = value; }
        }
        
        /// <summary>
        /// Path of the snapshot copy. UpdateVssOpenFileList counts the copy as done only if this
        /// file exists and is longer than zero bytes.
        /// </summary>
        public string VssBackupFile
        {
            get { return sVssBackupFile; }
            set { sVssBackupFile = value; }
        }
        
        public long VssBackupFileIndex
        {
            get { return lngVssBackupFileIndex; }
            set { lngVssBackupFileIndex = value; }
        }
        
        public string VssOriginalFilename
        {            get { return sVssOriginalFilename; }
            set { sVssOriginalFilename = value; }
        }
        
        public bool VssPatchAttempted
        {
            get { return bVssPatchAttempted; }
            set { bVssPatchAttempted = value; }
        }
        public string SubFolder
        {
            get { return sSubFolder; }
            set { sSubFolder = value; }
        }
        
        /// <summary>
        /// UpdateVssOpenFileList sets this to false for each file it processes.
        /// </summary>
        public bool InProgress
        {
            get { return mInProgress; }
            set { mInProgress = value; }
        }
        
        /// <summary>
        /// An auto-property that is separate from CompressComplete: setting one never changes the
        /// other.
        /// </summary>
        public bool CompressionCompleted { get; set; }
        
        /// <summary>
        /// UpdateVssOpenFileList resets this to false after each snapshot copy attempt, whatever
        /// the outcome.
        /// </summary>
        public bool CompressComplete
        {
            get { return mCompressComplete; }
            set { mCompressComplete = value; }
        }
        /// <summary>
        /// Used as the key of cPrepSet's open-file dictionary. There it must be non-null, and the
        /// first file registered under a name wins, so names should be unique within a batch.
        /// </summary>
        public string OriginalName
        {
            get { return mOriginalName; }
            set { mOriginalName = value; }
        }
        
        public long OriginalSize
        {
            get { return mOriginalSize; }
            set { mOriginalSize = value; }
        }
        
        public string EncryptedName
        {
            get { return mEncryptedName; }
            set { mEncryptedName = value; }
        }
        
        public string CompressedName
        {
            get { return mCompressedName; }
            set { mCompressedName = value; }
        }
        
        /// <summary>
        /// When a snapshot copy fails, cPrepSet sets this to constants.LANRERO_PREPARED.
        /// </summary>
        public int BackupStatus
        {
            get { return mBackupStatus; }
            set { mBackupStatus = value; }
        }
        
        public long CompressedSize
        {
            get { return mCompressedSize; }
            set { mCompressedSize = value; }
        }
        
        /// <summary>
        /// A failed snapshot copy sets this to true, and that also keeps the file out of the result
        /// of VSSOpenFilesList.
        /// </summary>
        public bool PrepFinished
        {
            get { return mPrepFinished; }
            set { mPrepFinished = value; }
        }
        
        /// <summary>
        /// Set to 528, alongside ErrorString, when a snapshot copy is missing or empty. Otherwise
        /// it stays 0 until another caller writes it.
        /// </summary>
        public long ErrorNumber
        {
            get { return mErrorNumber; }
            set { mErrorNumber = value; }
        }
        
        public string ErrorString
        {
            get { return mErrorString; }
            set { mErrorString = value; }
        }
        
        public int EncryptMethod
        {
            get { return mEncryptMethod; }
            set { mEncryptMethod = value; }
        }
        
        public long FileCount
        {
            get { return mFileCount; }
            set { mFileCount = value; }
        }
        
        public int PatchType
        {
            get { return mPatchType; }
            set { mPatchType = value; }
        }
        
        public int PatchResult
        {
            get { return mPatchResult; }
            set { mPatchResult = value; }
        }
        public string PluginName
        
        {
            get { return mPluginName; }
            set { mPluginName = value; }
        }
        public string DependentFolder
        
        {
            get { return mDependentFolder; }
            set { mDependentFolder = value; }
        }
        
        public string PatchName
        {
            get { return mPatchName; }
            set { mPatchName = value; }
        }
        
        public string TempPFile
        {
            get { return mTempPFile; }
            set { mTempPFile = value; }
        }
        
        public string BasePatchName
        {
            get { return mBasePatchName; }
            set { mBasePatchName = value; }
        }
        
        public long PatchCount
        {
            get { return mPatchCount; }
            set { mPatchCount = value; }
        }
        
        /// <summary>
        /// Stored as a double, so whole-number IDs above 2^53 lose precision.
        /// </summary>
        public double LongPathID
        {
            get { return iLongPathID; }
            set { iLongPathID = value; }
        }
        /// <summary>
        /// Starts as an empty string, as do EMessage and ProcessStage. The other string properties
        /// start as null.
        /// </summary>
        public string LongPathName
        {
            get { return sLongPathName; }
            set { sLongPathName = value; }
        }
        
        public int ErrorCode
        {
            get { return iErrorCode; }
            set { iErrorCode = value; }
        }
        
        public string EMessage
        {
            get { return sEMessage; }
            set { sEMessage = value; }
        }
        
        public string ProcessStage
        {
            get { return strProcessStage; }
            set { strProcessStage = value; }
        }
        
        public long CatID
        {
            get { return catid; }
            set { catid = value; }
        }
        
        public bool Split
        {
            get { return split; }
            set { split = value; }
        }
        
        public bool IsOnlyEncryption
        {
            get { return bIsOnlyEncryption; }
            set { bIsOnlyEncryption = value; }
        }
        
        public string BBOrigName
        {
            get { return sBBOrigName; }
            set { sBBOrigName = value; }
        }
        
        public string FilenameForLog
        {
            get { return sFilenameForLog; }
            set { sFilenameForLog = value; }
        }
        
        public string OneDriveDownloadFileID
        {
            get { return sOneDriveDownloadFileID; }
            set { sOneDriveDownloadFileID = value; }
        }
        
        public string OneDriveDownloadFile
        {
            get { return sOneDriveDownloadFile; }
            set { sOneDriveDownloadFile = value; }
        }

        /// <summary>
        /// Sets nothing, so every field keeps its declared initial value: null, empty string,
        /// false, 0 or DateTime.MinValue.
        /// </summary>
        public cFile()
        {
        }
             
        private DateTime modifieddate;
        private bool bVssBackupRequired;
        private bool bVssBackupStarted;
        private bool bVssBackupFinished;
        private string sVssBackupFile;
        private long lngVssBackupFileIndex;
        private string sVssOriginalFilename;
        private bool bVssPatchAttempted;

        // local variable(s) to hold property value(s)
        private string sSubFolder;
         
        // local variable(s) to hold property value(s)
        private string mOriginalName;
        private long mOriginalSize;
        private string mEncryptedName;
        private string mCompressedName;
         
        // local variable(s) to hold property value(s)
        private int mBackupStatus;
         
        // local variable(s) to hold property value(s)
        private long mCompressedSize;
         
        // local variable(s) to hold property value(s)
        private bool mPrepFinished;
         
        // local variable(s) to hold property value(s)
        private long mErrorNumber;
         
        // local variable(s) to hold property value(s)
        private string mErrorString;
         
        // local variable(s) to hold property value(s)
        private int mEncryptMethod;
         
        // local variable(s) to hold property value(s)
        private long mFileCount;
         
        // local variable(s) to hold property value(s)
        private int mPatchType;
         
        // local variable(s) to hold property value(s)
        private int mPatchResult;
         
        private string mPluginName;
        private string mDependentFolder;
         
        // local variable(s) to hold property value(s)
        private string mPatchName;
         
        // local variable(s) to hold property value(s)
        private string mTempPFile;
         
        // local variable(s) to hold property value(s)
        private string mBasePatchName;
         
        // local variable(s) to hold property value(s)
        private long mPatchCount;
        private bool mCompressComplete;
        private bool mInProgress;
        private double iLongPathID;
        // local variable(s) to hold property value(s)
        private int iErrorCode;
        private string sEMessage = string.Empty;
        private string strProcessStage = string.Empty;
        private long catid;
        private bool split;
        private bool bIsOnlyEncryption;
        private string sBBOrigName;
        private string sFilenameForLog;
        private string sOneDriveDownloadFileID;
        private string sOneDriveDownloadFile;
    }
}
