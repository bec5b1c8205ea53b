// Stand-in for VssLibrary.Session, the 32-bit VSS writer backup session of 014 and 029. Windows VSS (writers,
// shadow copies) does not exist here: a writer backup fails with that error; a cancel ends a running session.
using System;

namespace VssLibrary
{
    public class Session
    {
        private string sError = "";
        public bool BackupSuccess { get; private set; }
        public bool isBackupRunning { get; private set; }
        public bool IntegrityCheckFailed { get; private set; }
        public bool DifferentialCheckFailed { get; private set; }
        public string FullBackupStamp { get; private set; } = "";

        /// <summary>A VSS writer backup of writer strWriterID into strTempFolder: there are no VSS writers here.</summary>
        public void PerformBackup(string strTempFolder, string strBackupType, string strWriterID, string strExchTempPath, string sComp, string strFullBackupStamp)
        {
            BackupSuccess = false;
            sError = "Volume Shadow Copy Service is not available: writer " + strWriterID + " not found";
        }

        public void CancelBackup()
        {
            if (isBackupRunning) sError = "Backup cancelled";
            isBackupRunning = false;
        }

        public string GetSessionError() => sError;
    }
}
