// Stand-in for the VSS writers that RemoteExchClient.VssClient and VssLibrary.Session back up (linked into both).
// Windows Volume Shadow Copy does not exist here: the writers are a folder, VSS_WRITERS (default vss/ beside the
// program), with one folder a writer, named by its writer id, holding the files of the writer's components as they
// stand on the volume (an Exchange writer: its databases and logs). A full backup copies them all into the target
// folder and gives a new backup stamp; another type copies the files written since the stamp of the full backup
// it rests on, and fails its differential check when the stamp is not one the writer gave.
using System;
using System.IO;

namespace VssStandIn
{
    /// <summary>What RemoteExchClient.VssClient and VssLibrary.Session share: the session's state and the writer backup.</summary>
    public class WriterSession
    {
        protected string sError = "";
        public bool BackupSuccess { get; protected set; }
        public bool isBackupRunning { get; protected set; }
        public bool IntegrityCheckFailed { get; protected set; }
        public bool DifferentialCheckFailed { get; protected set; }
        public string FullBackupStamp { get; protected set; } = "";

        /// <summary>A VSS writer backup of writer strWriterID into strTempFolder.</summary>
        public void PerformBackup(string strTempFolder, string strBackupType, string strWriterID, string strExchTempPath, string sComp, string strFullBackupStamp)
        {
            isBackupRunning = true;
            bool bDiffFailed;
            string sStamp;
            try { Writers.Backup(strTempFolder, strBackupType, strWriterID, strFullBackupStamp, out sStamp, out bDiffFailed, out sError); }
            catch (Exception ex) { sStamp = strFullBackupStamp; bDiffFailed = false; sError = ex.Message; }
            FullBackupStamp = sStamp;
            DifferentialCheckFailed = bDiffFailed;
            BackupSuccess = sError == "";
            isBackupRunning = false;
        }

        public string GetSessionError() => sError;
    }

    internal static class Writers
    {
        // Copies writer strWriterID's files into strTargetFolder; sError is empty on success.
        internal static void Backup(string strTargetFolder, string strBackupType, string strWriterID, string strFullBackupStamp,
            out string sFullBackupStamp, out bool bDifferentialCheckFailed, out string sError)
        {
            string root = Environment.GetEnvironmentVariable("VSS_WRITERS");
            string writer = Path.Combine(string.IsNullOrEmpty(root) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vss") : root, strWriterID ?? "");
            sFullBackupStamp = strFullBackupStamp;
            bDifferentialCheckFailed = false;
            sError = "";
            long since = 0;
            if (string.IsNullOrEmpty(strWriterID) || !Directory.Exists(writer))
            {
                sError = "Writer " + strWriterID + " not found";
                return;
            }
            if (string.Equals(strBackupType, "Full", StringComparison.OrdinalIgnoreCase))
                sFullBackupStamp = DateTime.UtcNow.Ticks.ToString();
            else if (!long.TryParse(strFullBackupStamp, out since))
            {
                bDifferentialCheckFailed = true;
                sError = "No full backup of writer " + strWriterID + " for a " + strBackupType + " backup";
                return;
            }
            strTargetFolder = strTargetFolder.Replace('\\', Path.DirectorySeparatorChar);   // the caller's Windows path
            foreach (string f in Directory.GetFiles(writer, "*", SearchOption.AllDirectories))
            {
                if (File.GetLastWriteTimeUtc(f).Ticks <= since) continue;
                string dest = Path.Combine(strTargetFolder, f.Substring(writer.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(f, dest, true);
            }
        }
    }
}
