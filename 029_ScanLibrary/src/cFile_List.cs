/*
 * Carries a flat set of per-file values as auto-properties, filled either one by one or in a
 * single call through the 23-argument constructor. The property names match those of cFile for the
 * fields they share. Unlike cFile, a default-constructed instance leaves LongPathName and
 * ProcessStage null rather than empty.
 */
namespace ScanLibrary
{
    public class cFile_List
    {
        /// <summary>
        /// Leaves every property at its default: null strings, false flags and zero numbers.
        /// </summary>
        public cFile_List()
        {

        }
        
        /// <summary>
        /// The arguments are positional and eleven of them are strings. Swapping two string
        /// arguments therefore compiles without error and silently stores the wrong value.
        /// </summary>
        public cFile_List(string sOriginalName, string sProcessStage, bool bIsOnlyEncryption, string sBBOrigName, string sFilenameForLog, bool bSplit,
    long lngCatID, string sEncryptedName, string sCompressedName, long lngOriginalSize, int iBackupStatus, int iEncryptMethod, long lngFileCount, int iPatchType,
    bool bCompressComplete, string sSubFolder, double dblLongPathID, string sLongPathName, string sPluginName, string sOneDriveDownloadFileID, string sOneDriveDownloadFile,
    double dblCompressesdBytes, bool bCompAndEncStatus)
        {
            OriginalName = sOriginalName;
            ProcessStage = sProcessStage;
            IsOnlyEncryption = bIsOnlyEncryption;
            BBOrigName = sBBOrigName;
            FilenameForLog = sFilenameForLog;
            Split = bSplit;
            CatID = lngCatID;
            EncryptedName = sEncryptedName;
            CompressedName = sCompressedName;
            OriginalSize = lngOriginalSize;
            BackupStatus = iBackupStatus;
            EncryptMethod = iEncryptMethod;
            FileCount = lngFileCount;
            PatchType = iPatchType;
            CompressComplete = bCompressComplete;
            SubFolder = sSubFolder;
            LongPathID = dblLongPathID;
            LongPathName = sLongPathName;
            PluginName = sPluginName;
            OneDriveDownloadFileID = sOneDriveDownloadFileID;
            OneDriveDownloadFile = sOneDriveDownloadFile;
            // CompressesdBytes and CompAndEncStatus have no counterpart in cFile.
            CompressesdBytes = dblCompressesdBytes;
            CompAndEncStatus = bCompAndEncStatus;
        }
        public string OriginalName { get; set; }
        public string ProcessStage { get; set; }
        public bool IsOnlyEncryption { get; set; }
        public string BBOrigName { get; set; }
        public string FilenameForLog { get; set; }
        public bool Split { get; set; }
        public long CatID { get; set; }
        public string EncryptedName { get; set; }
        public string CompressedName { get; set; }
        public long OriginalSize { get; set; }
        public int BackupStatus { get; set; }
        public int EncryptMethod { get; set; }
        public long FileCount { get; set; }
        public int PatchType { get; set; }
        public bool CompressComplete { get; set; }
        public string SubFolder { get; set; }
        /// <summary>
        /// A double, matching cFile.LongPathID.
        /// </summary>
        public double LongPathID { get; set; }
        public string LongPathName { get; set; }
        public string PluginName { get; set; }
        public string OneDriveDownloadFileID { get; set; }
        public string OneDriveDownloadFile { get; set; }
        public double CompressesdBytes { get; set; }
        public bool CompAndEncStatus { get; set; }
    }
}
