// ScanEngine's own members missing from the first commit: the compression dispatcher that StartPreparation calls
// (ScanEngine.StartPreparation.cs) and the multiprocessor zip-exception record that ZipFileException calls (ScanEngine.ZipEvents.cs).
using System;
using System.Collections;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Runs the queued items of this pass: items whose catalog method is 1 (no compression, no encryption)
        /// are copied (ParallelProcess), the others go through rbCompress (ParallelProcess_Xceed). With
        /// Multiprocessor on, the items run in parallel (MultiProcessor / MultiProcessor_Xceed); otherwise one
        /// after another. Each pass walks arrCompItems from its start.
        /// </summary>
        private void BCCompress_New()
        {
            IntFileProcess = -1;
            slstMPProcessingFiles.Clear();
            slstMPProcessedFiles.Clear();
            if (Multiprocessor)
            {
                bool bCopyOnly = true;
                foreach (cFile item in arrCompItems.ToArray())
                {
                    if (item.EncryptMethod != 1) bCopyOnly = false;
                }
                if (bCopyOnly) MultiProcessor(); else MultiProcessor_Xceed();
                return;
            }
            foreach (cFile item in arrCompItems.ToArray())
            {
                WaitWhilePaused();
                if (item.EncryptMethod == 1) ParallelProcess(); else ParallelProcess_Xceed();
            }
        }

        /// <summary>A paused session (the window's Pause, a pause window, a threshold) holds the pass here: an item
        /// that ParallelProcess meets while paused is passed over and would stay unprepared.</summary>
        private void WaitWhilePaused()
        {
            while ((sBackupProgressStatus == "Pause" || bIsPausePrepration) && sBackupProgressStatus != "Cancel") System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// In multiprocessor mode a file that could not be zipped is not handled on the spot: it is kept in
        /// aLstVSSzipException (file, store name, modified date, message, item number) for the run to deal with.
        /// </summary>
        private void VSSZipException(string fname, string compname, DateTime moddate, string ExcepMessage, long fcount)
        {
            lock (lockthis)
            {
                if (aLstVSSzipException == null) aLstVSSzipException = new ArrayList();
                aLstVSSzipException.Add(new object[] { fname, compname, moddate, ExcepMessage, fcount });
            }
            clsLog.WriteLog("Zip exception [" + fcount.ToString() + "] " + fname + ": " + ExcepMessage, 0, 2);
        }
    }
}
