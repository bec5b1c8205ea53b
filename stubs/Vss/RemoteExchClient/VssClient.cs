// Stand-in for RemoteExchClient.VssClient, the 64-bit VSS client of 014 and 029. Windows VSS does not exist here:
// a volume "snapshot" of open files copies each file as it is into the target folder, named as 029 looks for it
// (its 1-based place in the list, then its file name: ScanEngine.ZipEvents.cs VssBackupFile); a writer backup copies the
// writer's files (stubs/Vss/Writers.cs).
using System;
using System.IO;

namespace RemoteExchClient
{
    public class VssClient : VssStandIn.WriterSession
    {
        private bool bCancel;

        /// <summary>Copies the files in arrFiles into strTargetFolder as &lt;n&gt;&lt;file name&gt;, n counting from 1.</summary>
        public void PerformVSSVolumeBackup(string strSysPath, string strBackupType, string strTargetFolder, string[] arrFiles)
        {
            isBackupRunning = true;
            BackupSuccess = true;
            sError = "";
            try
            {
                strTargetFolder = strTargetFolder.Replace('\\', Path.DirectorySeparatorChar);   // the caller's Windows path
                Directory.CreateDirectory(strTargetFolder);
                for (int i = 0; i < arrFiles.Length; i++)
                {
                    string f = arrFiles[i];
                    if (bCancel) { BackupSuccess = false; sError = "Backup cancelled"; break; }
                    if (string.IsNullOrEmpty(f)) continue;
                    try { File.Copy(f, Path.Combine(strTargetFolder, (i + 1) + Path.GetFileName(f)), true); }
                    catch (Exception ex) { BackupSuccess = false; sError = ex.Message; }
                }
            }
            finally { isBackupRunning = false; }
        }

        public void CancelBackup() { bCancel = true; }
    }
}
