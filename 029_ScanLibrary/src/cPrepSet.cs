/*
 * Tracks one prep batch: counters for files loaded, prepared and not prepared, counters for
 * snapshot copies, and a dictionary of open files keyed by OriginalName. Files enter the
 * dictionary through AddFileToVSSCollection. VSSOpenFilesList returns the entries still waiting
 * for a copy. UpdateVssOpenFileList marks each file it receives as finished, checks its copy on
 * disk and updates the counters. CheckVSSCollection then returns a finished entry once and removes
 * it. The dictionaries hold references, so a change to a cFile through any of them is visible in
 * mColOpenFiles.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ScanLibrary
{
    public class cPrepSet
    {
        public long LoadedCount
        {
            get { return mlngLoadedCount; }
            set { mlngLoadedCount = value; }
        }
        
        public long BatchFilesProcessed
        {
            get { return mlngBatchFilesProcessed; }
            set { mlngBatchFilesProcessed = value; }
        }
        
        public long FilesPrepared
        {
            get { return mlngFilesPrepared; }
            set { mlngFilesPrepared = value; }
        }
        public long FilesNotPrepared
        {
            get { return mlngFilesNotPrepared; }
            set { mlngFilesNotPrepared = value; }
        }
        
        public long VssRequiredFileCount
        {
            get { return m_lngVssRequiredFileCount; }
            set { m_lngVssRequiredFileCount = value; }
        }
        
        public long VssFileCopyDoneCount
        {
            get { return m_lngVssCopyDoneCount; }
            set { m_lngVssCopyDoneCount = value; }
        }
        
        public long VssFileCopyErrorCount
        {
            get { return m_lngVssCopyErrorCount; }
            set { m_lngVssCopyErrorCount = value; }
        }
        
        public bool VssOpenFileBackupStarted
        {
            get { return m_bOpenFileBackupStarted; }
            set { m_bOpenFileBackupStarted = value; }
        }
        
        public bool VssOpenFileBackupFinished
        {
            get { return m_bOpenFileBackupFinished; }
            set { m_bOpenFileBackupFinished = value; }
        }

        public long VssFileProcessCount
        {
            get { return m_lngVssFileProcessCount; }
            set { m_lngVssFileProcessCount = value; }
        }

        /// <summary>
        /// Never goes below zero: at 0 a call does nothing.
        /// </summary>
        public void DecrementVssFileProcessCount()
        {
            if (m_lngVssFileProcessCount > 0)
            { m_lngVssFileProcessCount--; }
        }

        /// <summary>
        /// One call raises three counters together, so VssRequiredFileCount, VssFileProcessCount
        /// and VSSFileIndex move in step unless one is assigned directly. For example, three calls
        /// starting from 0 leave all three at 3.
        /// </summary>
        public void IncrementVssRequiredFileCount()
        {
            m_lngVssRequiredFileCount++;
            m_lngVssFileProcessCount++;
            m_lngVSSFileIndex++;
        }

        public void IncrementVssFileCopyDoneCount()
        {
            m_lngVssCopyDoneCount++;
        }
        
        public void IncrementVssFileCopyErrorCount()
        {
            m_lngVssCopyErrorCount++;
        }

        public long VSSFileIndex
        {
            get { return m_lngVSSFileIndex; }
            set { m_lngVSSFileIndex = value; }
        }

        

        /// <summary>
        /// This method and IncrementFilesPrepared both raise BatchFilesProcessed. It therefore
        /// equals FilesPrepared plus FilesNotPrepared as long as none of the three is assigned
        /// directly.
        /// </summary>
        public void IncrementFilesNotPrepared()
        {
            mlngFilesNotPrepared++;
            mlngBatchFilesProcessed++;
        }

        public void IncrementFilesPrepared()
        {
            mlngFilesPrepared++;
            mlngBatchFilesProcessed++;
        }

        public void IncrementFilesLoaded()
        {
            mlngLoadedCount++;
        }

        /// <summary>
        /// Floors at zero, like DecrementVssFileProcessCount.
        /// </summary>
        public void DecrementFilesLoaded()
        {
            if (mlngLoadedCount > 0)
            { mlngLoadedCount--; }
        }

        /// <summary>
        /// Registers a file under its OriginalName. A duplicate name is ignored and the object
        /// registered first is kept. A null OriginalName makes the dictionary throw; that exception
        /// is logged to the backup log at level 0 and the file is not added.
        /// </summary>
        public void AddFileToVSSCollection(cFile fitem)
        {
            try
            {
                if (mColOpenFiles.Count > 0)
                 {
                   if( !mColOpenFiles.ContainsKey(fitem.OriginalName))
                    {
                        mColOpenFiles.Add(fitem.OriginalName, fitem);
                    }
                }
                else 
                {
                    mColOpenFiles.Add(fitem.OriginalName, fitem);
                }
            }
            catch (Exception Ex)
            {
                clsLog.WriteLog("Error in AddFileToVSSCollection(), excp: " + Ex.Message, 0, 1);
            }
        }

        public void ResetVssCollection() 
        {
            mColOpenFiles.Clear();
        }

        /// <summary>
        /// Returns the stored entry only when its VssBackupFinished is true, and removes it at the
        /// same time, so a second call for the same name returns null. The method also returns null
        /// when the dictionary is empty, the name is absent, the copy is unfinished, or an
        /// exception was logged.
        /// </summary>
        public cFile CheckVSSCollection(cFile cfileitem)
        {
            try
            {
                cFile fRetryFile = new cFile();
                if (mColOpenFiles.Count > 0)
                {
                    // TryGetValue overwrites the placeholder cFile, setting it to null when the
                    // name is not found.
                    if (mColOpenFiles.TryGetValue(cfileitem.OriginalName, out fRetryFile))
                    {
                        if (fRetryFile.VssBackupFinished)
                        {
                           mColOpenFiles.Remove(cfileitem.OriginalName);
                           return fRetryFile;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null; 
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception Ex)
            {
                clsLog.WriteLog("Error in CheckVssCollection(), excp: " + Ex.Message, 0, 1);
                return null;
            }
        }

        /// <summary>
        /// Builds a new dictionary of the entries still waiting for a copy: VssBackupRequired true,
        /// VssBackupFinished false and PrepFinished false. An entry that fails any one of these
        /// tests is left out. The method returns an empty dictionary when nothing qualifies, and
        /// null only after a logged exception.
        /// </summary>
        public Dictionary<string, cFile> VSSOpenFilesList()
        {
            try
            {
                Dictionary<string, cFile> vssfilelist = new Dictionary<string, cFile>();
                if (mColOpenFiles.Count > 0)
                {
                    
                    foreach (KeyValuePair<string,cFile> retryItem in mColOpenFiles)
                    {
                        cFile cFileItem = new cFile();
                        cFileItem = retryItem.Value;
                        if (!cFileItem.PrepFinished && cFileItem.VssBackupRequired && !cFileItem.VssBackupFinished)
                        {
                            vssfilelist.Add(cFileItem.OriginalName, cFileItem);
                        }
                    }
                }
                return vssfilelist;
            }
            catch (Exception Ex)
            {
                clsLog.WriteLog("Error in VSSOpenFilesList(), excp: " + Ex.Message, 0, 1);
                return null;
            }
        }

        /// <summary>
        /// For each file given, marks the copy finished, clears InProgress and CompressComplete,
        /// lowers VssFileProcessCount and judges the copy on disk. Example: three files whose
        /// copies are 10 bytes, 0 bytes and missing give one done and two errors. FilesNotPrepared
        /// and BatchFilesProcessed each rise by two, and VssFileProcessCount falls by three but not
        /// below zero.
        /// </summary>
        public void UpdateVssOpenFileList(Dictionary<string, cFile> vssOpenFiles)
        {
            try
            {
                cFile cFileItem = new cFile();
                foreach (KeyValuePair<string, cFile> retryItem in vssOpenFiles)
                {
                    cFileItem = retryItem.Value;
                    // Set before the checks, so every processed file, failed or not, drops out of
                    // VSSOpenFilesList and becomes returnable by CheckVSSCollection.
                    cFileItem.VssBackupFinished = true;
                    cFileItem.InProgress = false;
                    cFileItem.CompressComplete = false;

                    DecrementVssFileProcessCount();

                    // A null VssBackupFile is logged as empty and treated as a missing copy.
                    clsLog.WriteLog("[UpdateVssOpenFileList]: cFileItem.VssBackupFile = " + cFileItem.VssBackupFile, 3, 2);
                    // These trace lines go to the scan log (type 2) at level 3, so they are
                    // written only when intLogLevel is at least 3.
                    clsLog.WriteLog("[UpdateVssOpenFileList]: cFileItem.VssOriginalFilename = " + cFileItem.VssOriginalFilename, 3, 2);

                    if (System.IO.File.Exists(cFileItem.VssBackupFile))
                    {
                        FileInfo oVssFile = new FileInfo(cFileItem.VssBackupFile);
                        long lngFileSize = oVssFile.Length;
                        clsLog.WriteLog("[UpdateVssOpenFileList]: cFileItem.VssBackupFile[Size] = " + lngFileSize.ToString(), 3, 2);
                        // A zero-length copy counts as a failure, the same as a missing one.
                        if (lngFileSize > 0)
                        {
                            clsLog.WriteLog("[UpdateVssOpenFileList]-[Success]: cFileItem.VssBackupFile = " + cFileItem.VssBackupFile.ToString() + " [Success]", 3, 2);
                            IncrementVssFileCopyDoneCount();
                        }
                        else
                        {
                            clsLog.WriteLog("[UpdateVssOpenFileList]-[Failed]: cFileItem.VssBackupFile = " + cFileItem.VssBackupFile.ToString() + " [Failed]", 3, 2);
                            IncrementVssFileCopyErrorCount();
                            // constants.LANRERO_PREPARED is 4. Together with PrepFinished and
                            // error 528, it ends this file's prep as not prepared.
                            cFileItem.BackupStatus = constants.LANRERO_PREPARED;
                            IncrementFilesNotPrepared();
                            cFileItem.PrepFinished = true;
                            cFileItem.ErrorNumber = 528;
                            cFileItem.ErrorString = "VSS Open File Backup Failed";
                        }
                    }
                    else
                    {
                        clsLog.WriteLog("[UpdateVssOpenFileList]-[Failed]: cFileItem.VssBackupFile = " + cFileItem.VssBackupFile + " [Failed]", 3, 2);
                        IncrementVssFileCopyErrorCount();
                        cFileItem.BackupStatus = constants.LANRERO_PREPARED;
                        IncrementFilesNotPrepared();
                        cFileItem.PrepFinished = true;
                        cFileItem.ErrorNumber = 528;
                        cFileItem.ErrorString = "VSS Open File Backup Failed";
                    }
                }
            }
            catch (Exception Ex)
            {
                // An exception stops the loop: files already handled keep their changes, and the
                // remaining files are untouched.
                clsLog.WriteLog("Error in UpdateVssOpenFileList(), excp: " + Ex.Message, 0, 1);
            }


        }

        #region Parameters

        private long m_lngVssRequiredFileCount;
        private long m_lngVssFileProcessCount;
        private long m_lngVssCopyDoneCount;
        private long m_lngVssCopyErrorCount;
        private bool m_bOpenFileBackupStarted;
        private bool m_bOpenFileBackupFinished;
        private bool m_bVssVariablesReset;
        private long m_lngVSSFileIndex;

        private long mlngFilesPrepared;
        private long mlngFilesNotPrepared;
        private long mlngLoadedCount;
        private long mlngBatchFilesProcessed;

        /// <summary>
        /// Public, so code outside this class can add or remove entries directly, bypassing the
        /// duplicate check in AddFileToVSSCollection.
        /// </summary>
        public Dictionary<string, cFile> mColOpenFiles = new Dictionary<string, cFile>();

        #endregion

    }
}
