/*
 * Describes one plugin backup item: its set, item and file names, backup types, plugin name and
 * extension, and progress flags. The only constructor takes twelve arguments, so an instance
 * always starts from those values. AddSQLItem later overwrites ten of them in place. Both paths
 * narrow the set ID from long to int and reset BackupStarted to false.
 */
namespace ScanLibrary
{
    /// <summary>
    /// Summary description for cPluginItem.
    /// </summary>
    internal class cPluginItem
    {
        public int SetID { get; set; }
        
        public string ItemName { get; set; }
        
        public string BackupType { get; set; }
        public string DependentFolder { get; set; }
        
        public string PluginName { get; set; }
        
        public string PluginExt { get; set; }
        
        public string FilePath { get; set; }
        
        public string SetName { get; set; }
        
        public string FullBackupStamp { get; set; }
        
        /// <summary>
        ///     BackupStarted
        /// </summary>
        public bool BackupStarted { get; set; }
        
        public bool BackupFinished { get; set; }
        
        public bool BackupSucessful { get; set; }
        
        public string Error { get; set; }
        
        public string IncrementComponent { get; set; }
        
        public string PluginBackupType { get; set; }
        
        public string FileName { get; set; }
        
        public string WriterId { get; set; }
        
        public string LogSN { get; set; }

        /// <summary>
        /// Refills ten fields of an existing item and sets BackupStarted to false. WriterId,
        /// FullBackupStamp, SetName, LogSN, Error, BackupFinished and BackupSucessful keep the
        /// values they already held, so a reused item carries them over.
        /// </summary>
        public void AddSQLItem(long lngSetId, string sItem, string sBkpType, string sDepFolder, string sPluginType, string sPluginExt, string strIncrLst, string sBackupType , string sFilePath, string strFile)
        {
            // In the default unchecked context this cast wraps silently, so 2147483648 becomes
            // -2147483648.
            this.SetID = (int)lngSetId;
            this.ItemName = sItem;
            // Note the mapping: sBkpType goes to BackupType, sBackupType to PluginBackupType and
            // sPluginType to PluginName.
            this.BackupType = sBkpType;
            this.DependentFolder = sDepFolder;
            this.PluginName = sPluginType;
            this.PluginExt = sPluginExt;
            this.FilePath = sFilePath;
            this.IncrementComponent = strIncrLst;
            this.PluginBackupType = sBackupType;
            this.BackupStarted = false;
            this.FileName = strFile;
        }

		public cPluginItem(long lngSetId, string sItem, string sBkpType, string sDepFolder, string sPluginType, string sPluginExt, string strIncrLst, string sBackupType , string sFilePath, string strFile, string strWriterId, string strFullBackupStamp)
		{
            // Same narrowing cast as in AddSQLItem: values above int.MaxValue wrap to negative
            // numbers.
            this.SetID = (int)lngSetId;
            this.ItemName = sItem;
            this.BackupType = sBkpType;
            this.DependentFolder = sDepFolder;
            this.PluginName = sPluginType;
            this.PluginExt = sPluginExt;
            this.FilePath = sFilePath;
            this.IncrementComponent = strIncrLst;
            this.PluginBackupType = sBackupType;
            this.BackupStarted = false;
            this.FileName = strFile;
            this.WriterId = strWriterId;
            this.FullBackupStamp = strFullBackupStamp;
		}

    }
}
