using System;

namespace ZalroVel
{
    public partial class frmBackupProgress
    {
        /// <summary>
        /// Once a second from tmr_Progress_Tick: the scheduled pause windows of the day (break1/resume1, break2/resume2 from
        /// LoadPauseSettings; checklongruns loads the next day's before midnight) and the resource monitor (PerfomanceMonitor)
        /// while a CPU/memory threshold is set or its panel is shown.
        /// </summary>
        private void CheckPauseWindows()
        {
            checklongruns();
            string sNow = DateTime.Now.ToString("HH:mm:ss");
            PauseWindow(ref bonceonly_1, break1, resume1, sNow);
            PauseWindow(ref bonceonly_2, break2, resume2, sNow);
            if (BackupSetUp_INI_Info.Cputhreshold > 0 || BackupSetUp_INI_Info.Memorythreshold > 0 || showresmon) PerfomanceMonitor();
        }

        /// <summary>Pauses the run when the clock enters [sBreak, sResume) and resumes it when it leaves; bPaused marks a pause of this window.</summary>
        private void PauseWindow(ref bool bPaused, string sBreak, string sResume, string sNow)
        {
            if (string.IsNullOrEmpty(sBreak) || string.IsNullOrEmpty(sResume)) return;
            bool bInside = string.CompareOrdinal(sNow, sBreak) >= 0 && string.CompareOrdinal(sNow, sResume) < 0;
            if (bInside && !bPaused && sBackupProgressStatus != "Pause")
            {
                bPaused = true;
                log.WriteLog("Backup paused by the pause schedule (" + sBreak + " - " + sResume + ").", LOG0, SESSION_LOG, "SC");
                PauseBackup("Pause");
            }
            else if (!bInside && bPaused)
            {
                bPaused = false;
                log.WriteLog("Backup resumed by the pause schedule (" + sResume + ").", LOG0, SESSION_LOG, "SC");
                PauseBackup("Resume");
            }
        }
    }
}
