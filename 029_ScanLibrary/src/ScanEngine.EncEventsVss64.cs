/*
 * Handles per-file encryption progress and failure events and runs a two-stage open-file snapshot
 * backup for the scan engine. EncInProgress builds progress text and raises encProgress. EncError
 * first checks the audit log for an existing row for the file; if there is none it records the
 * failure and raises the not-prepared counters. In every case it then removes the file's catalog
 * entry and raises encError. BCVssOpenFilesProcess64 starts a snapshot backup of the open-files
 * list when VssOpenFileBackupStarted is false; on a later call with that flag set, it polls
 * vssLib64 and sorts each open file into failures or arrVssCompItems. The methods share mcPrepSet,
 * vssLib64, strPrepareProgress and the file counters.
 */
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ScanLibrary
{
    public partial class ScanEngine
    {
        /// <summary>
        /// Sets two progress strings and passes the file name and size on to encProgress.
        /// strPrepareProgressDisplay may be localized, but strPrepareProgress is always fixed
        /// English text. The outer catch swallows any exception without logging it, including one
        /// from a null filename or a null encProgress, so the caller never sees a failure here.
        /// </summary>
        private void EncInProgress(string filename, string storename, long size)
        {
            try
            {
                // When intEncryptMethod is 10 the culture block is skipped, and
                // strPrepareProgressDisplay keeps whatever value an earlier call left in it.
                if (intEncryptMethod != 10)
                {
                    try
                    {
                        // A new IniReadWrite is built from sCulturePath on every call. The fixed
                        // English text is used when its path is null, when sCulturePath is empty,
                        // or when sCulture is "English US".
                        ini_Culture = new IniReadWrite(sCulturePath);
                        if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath)) {
                            strPrepareProgressDisplay = "Encrypting (" + FileSize(size) + ") Please Wait...";
                        }
                        else {
                            if (sCulture != "English US") {
                                // The localized text is the strPrepareProgress1 value, then the
                                // formatted size in parentheses, then the strPrepareProgress2
                                // value, all read from the frmZalroVel section.
                                strPrepareProgressDisplay = ini_Culture.IniReadValue("frmZalroVel", "strPrepareProgress1", "Encrypting") + " (" + FileSize(size) + ") " + ini_Culture.IniReadValue("frmZalroVel", "strPrepareProgress2", "Please Wait...");
                            }
                            else{
                                strPrepareProgressDisplay = "Encrypting (" + FileSize(size) + ") Please Wait...";
                            }
                        }
                    }
                    catch (Exception ex) {
                        // A culture failure is only logged. The method still goes on to the debug
                        // logging, the English progress text and the event.
                        clsLog.WriteLog("[EncInProgress] Culture_Settings" + ex.Message, 0, 0);
                    }
                }

                clsLog.WriteLog("[Debug Prep] - EncInProgress: Begin", 3, 2);
                clsLog.WriteLog("[Debug Prep] - EncInProgress: filename = " + filename.ToString(), 3, 2);
                clsLog.WriteLog("[Debug Prep] - EncInProgress: size = " + size.ToString(), 3, 2);

                // This string ignores culture. Code that reads strPrepareProgress always gets the
                // English form, even when strPrepareProgressDisplay was localized.
                strPrepareProgress = "Encrypting (" + FileSize(size) + ") Please Wait...";

                clsLog.WriteLog("[Debug Prep] - strPrepareProgress = " + strPrepareProgress, 3, 2);

                // The size is sent as its decimal text, so a size of 1048576 reaches subscribers
                // as "1048576". The storename parameter is not passed on.
                encProgress.Invoke(filename, size.ToString());
            }
            catch (Exception)
            {

            }
        }
        
        /// <summary>
        /// Handles the failure of one file's encryption. It clears the progress text and records
        /// the failure once per set and file name, using the audit log to avoid a second record. It
        /// then removes the catalog entry by store name, raises encError and lowers
        /// currThreadCount. In Multiprocessor mode it returns right after clearing the progress
        /// text and does none of that work. The bsplit and bretry arguments are not read.
        /// </summary>
        private void EncError(string filename, string storename, string excpmessage, DateTime moddate, bool bsplit = false, bool bretry = false)
        {
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                clsLog.WriteLog("Calling EncError() => Begin.", 0, 1);
                // Timing runs only when strNpLog is one of the three DB modes, and the same test
                // at the end stops it and writes the elapsed time to the log.
                swPrepDB.Start();
            }

            // Cleared before the Multiprocessor test, so the progress text is empty even on the
            // early return.
            strPrepareProgress = "";

            try
            {
                if (Multiprocessor)
                {
                    // This return sits inside the try, so the timing block after the catch does
                    // not run on this path.
                    return;
                }

                DataTable errdt = new DataTable();
                // errdt starts as null. If intDBType is neither 0 nor 1, no query runs and the
                // file is treated as having no audit row.
                errdt = null;

                string sQry = "";
                // Single quotes in the file name are doubled so the literal stays valid; for
                // example O'Brien.doc becomes 'O''Brien.doc'. The intDBType 1 form adds an N
                // prefix so the name is compared as a Unicode literal.
                if ((intDBType == 0))
                {
                    sQry = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + this.SetID + " And FileName='" + filename.Replace("'", "''") + "'  ORDER BY [ID]";
                }
                else if ((intDBType == 1))
                {
                    sQry = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + this.SetID + " And [FileName] = N'" + filename.Replace("'", "''") + "'  ORDER BY [ID]";
                }

                if ((intDBType == 0)){
                    // The OLE DB reader is used for intDBType 0 and the SQL reader for intDBType
                    // 1; both read from _ConnString_MainDB.
                    errdt = getDataforBatch_OLDB(sQry, "BackupAuditLog", _ConnString_MainDB);
                }
                else if ((intDBType == 1)){
                    errdt = getDataforBatch_SQL(sQry, "BackupAuditLog", _ConnString_MainDB);
                }

                // An existing audit row for this set and file means the failure is already
                // recorded, so the exception write and the counters are skipped. They run only
                // when no row comes back, for example when the table has 0 matching rows.
                if (errdt == null || errdt.Rows.Count <= 0){
                        lngExpCount += 1;
                        // The stored exception always carries the fixed text and code shown here.
                        // excpmessage itself goes only to the log line below and to the encError
                        // event.
                        WriteException(this.SetID, this.Extension.ToString(), filename.ToString(),filename.ToString(), "Encryption process failed", 666);
                        clsLog.WriteLog("Exception during Encryption. Filename: " + filename + " ExcpMessage:" + excpmessage, 0, 1); 
                        if(mcPrepSet != null){
                            if (strNpLog == "Prep" || strNpLog== "PrepP" || strNpLog == "True"){
                                clsLog.WriteLog ("[Debug-Prep] - mcPrepSet.IncrementFilesNotPrepared - 5", 0, 2);
                            }
                            // mcPrepSet's count rises only when mcPrepSet exists, but
                            // mlngFilesNotPrepared rises either way. The two counts can therefore
                            // drift apart.
                            mcPrepSet.IncrementFilesNotPrepared();
                        }

                        if (strNpLog == "Prep" || strNpLog== "PrepP" || strNpLog == "True"){
                            clsLog.WriteLog ("[Debug-Prep] - mlngFilesNotPrepared+1 - VI", 0, 2);
                        }
                        mlngFilesNotPrepared += 1;
                        clsLog.WriteLog("File not prepared-[EncError] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + filename.ToString() + "", 0, 4);
                }
                try{
                    // When errdt is null, Dispose throws a NullReferenceException, and the empty
                    // catch absorbs it so the catalog removal still happens.
                    errdt.Dispose();
                }
                catch (Exception){
                }

                if (strNpLog == "Prep" || strNpLog== "PrepP" || strNpLog == "True"){
                    clsLog.WriteLog("[Debug-Prep] EncError: Invoke RemoveCatalogEntry --> [SetID] " + this.lngSetID.ToString() + " [SubFolder] " + this.sSubFolderforCompress.ToString() + " [FileName] " + filename.ToString() + "", 0, 2);
                }
                clsLog.WriteLog("[Debug-Prep] Invoke RemoveCatalogEntry[6] for SetID " + this.lngSetID.ToString() + " [SubFolder] " + this.sSubFolderforCompress.ToString() + " [FileName] " + filename.ToString() + "", 3, 2);
                // Removal is keyed on storename, while the audit lookup used filename. It runs
                // whether or not an audit row was found.
                RemoveCatalogEntry_StoreName(this.lngSetID, this.sSubFolderforCompress, storename);

                if (strNpLog == "Prep" || strNpLog== "PrepP" || strNpLog == "True"){
                    // This debug line and the completion test below read mcPrepSet without a null
                    // check. If it is null, control jumps to the catch, and encError is not raised
                    // and currThreadCount is not lowered.
                    clsLog.WriteLog("[Debug-Prep] - EncError: [FilesNOTPrepared] " + mcPrepSet.FilesNotPrepared.ToString() + " [BatchFilesProcessed] " + mcPrepSet.BatchFilesProcessed.ToString() , 0, 2);
                }
                //'send along the storename so that RBS can recover gracefully
                encError?.Invoke(filename, storename, moddate.ToString(), excpmessage);

                // This test only writes a log line. For example, with 10 files selected, 7
                // prepared and 3 not prepared, 7 + 3 >= 10 logs completion once bProcessing is
                // false.
                if (((bProcessing == false))
                && ((mcPrepSet.FilesNotPrepared + mcPrepSet.FilesPrepared) >= mlngFilesSelected))
                {
                    clsLog.WriteLog("All files prepared.(EncError)", 0, 2);                    
                }

                // The guard keeps this decrement from taking currThreadCount below zero. An
                // exception earlier in the try skips the decrement.
                if (currThreadCount > 0)
                    currThreadCount--;
            }            
            catch (Exception ex)
            {
                // The exception is logged, and the timing block below still runs. The
                // Multiprocessor return is the only path that skips it.
                clsLog.WriteLog("Exception in EncError. Excp: " + ex.Message, 0, 1);
            }

            // This test is the same one used to start the timer, so every logged stop matches a
            // start made in this call.
            if (strNpLog == "DB" || strNpLog == "DB-PrepComp" || strNpLog == "DB-Prep")
            {
                swPrepDB.Stop();
                string strsw = FormattedTimeFromMilliSecond(swPrepDB.Elapsed);
                clsLog.WriteLog("EncError() => swPrepDB : " + strsw, 0, 1);
                clsLog.WriteLog("EncError() => End.", 0, 1);
                clsLog.WriteLog(" ", 0, 1);
            }

        }

        //Volume Backup VSS 64 Bit
        //To Backup Open Files
        public void BCVssOpenFilesProcess64()
        {

            // Has two stages, chosen by mcPrepSet.VssOpenFileBackupStarted. With the flag false it
            // fills an array with the open files' paths and starts a full snapshot backup into
            // VssTempFolder. With the flag true it checks vssLib64: if the backup is still running
            // it only handles cancellation; once stopped it marks the backup finished and sorts
            // every open file. Failures are counted and removed from the temp catalog, and
            // successes are queued in arrVssCompItems.
            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess64: Begin", 0, 2);
            }

            // pcheck records how far the method got, using the values 1 to 9 plus 31 and 51. The
            // catch writes it to the log, so the log shows the last step reached before an
            // exception.
            int pcheck = 0;
            // When the open-files list is empty the method returns early, skipping the reset at
            // the end, so this text stays set after that return.
            strPrepareProgress = "Scanning Open File.. Please Wait...";

            try
            {
                try
                {
                    ini_Culture = new IniReadWrite(sCulturePath);

                    if (ini_Culture.path == null || string.IsNullOrEmpty(sCulturePath)) {
                        strPrepareProgressDisplay = "Scanning Open File.. Please Wait...";
                    }
                    else {
                        if (sCulture != "English US") {
                            strPrepareProgressDisplay = ini_Culture.IniReadValue("frmZalroVel", "strPrepareProgress3", "Scanning Open File.. Please Wait...");
                        }
                        else {
                            strPrepareProgressDisplay = "Scanning Open File.. Please Wait...";
                        }                     
                    }
                }
                catch (Exception ex) {
                    clsLog.WriteLog("(BCVssOpenFilesProcess64() - Culture_Settings: " + ex.Message, 0, 0);
                }

                string[] arrfpath;
                int chk, cnt = 0;
                Dictionary<String, cFile> openFilesList;
                string strSysPath;
                
                // mcPrepSet is created if missing because every later step reads it or writes to
                // it.
                if (mcPrepSet == null)
                    mcPrepSet = new cPrepSet();

                openFilesList = new Dictionary<string, cFile>();
                pcheck = 1;
                // The empty dictionary made just above is replaced at once by the list mcPrepSet
                // returns, and only that list's count and entries are used.
                openFilesList = mcPrepSet.VSSOpenFilesList();
                cnt = openFilesList.Count;

                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                    clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess64: Phase-1 Count=" + cnt.ToString(), 0, 2);
                }
                if (cnt <= 0)
                    return;//If no files then exit

                // cnt is at least 1 here, so both branches give one slot per open file; for
                // example, 3 files give 3 slots and 1 file gives 1.
                if (cnt > 1) {
                    arrfpath = new string[cnt]; //Must Redim array to the number of open files.
                }
                else {
                    arrfpath = new string[1]; //Must Redim array to 1
                }

                pcheck = 2;
                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                    clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess64: Phase-2 mcPrepSet.VssRequiredFileCount=" + mcPrepSet.VssRequiredFileCount.ToString(), 0, 2);
                    clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess64: Phase-2 Count=" + cnt.ToString(), 0, 2);
                }
                
                // Nothing happens unless mcPrepSet reports at least one required file. The
                // open-files count alone does not start the backup.
                if (mcPrepSet.VssRequiredFileCount > 0 && cnt > 0){
                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True"){
                        clsLog.WriteLog("[Debug Prep] - BCVssOpenFilesProcess64: Phase-2 mcPrepSet.VssOpenFileBackupStarted=" + mcPrepSet.VssOpenFileBackupStarted.ToString(), 0, 2);
                    }
                    // true means a backup was started on an earlier call, so this call polls it;
                    // false means this call starts it.
                    if(mcPrepSet.VssOpenFileBackupStarted){
                        pcheck = 3;
                        if (vssLib64 != null )
                        {
                            pcheck = 31;
                            // While the client reports the backup as running, only cancellation is
                            // handled. The file results are read on a later call, after it stops.
                            bool bRunning = vssLib64.isBackupRunning;

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                clsLog.WriteLog("BCVssOpenFilesProcess64: bRunning = " + bRunning.ToString(), 0, 2);
                            }

                            if (bRunning == true)
                            {
                                pcheck = 4;
                                // A cancel while the backup runs ends it and counts every required
                                // file as a copy error. For example, 5 required files set
                                // VssFileCopyErrorCount to 5.
                                if (bCanceled == true)
                                {
                                    vssLib64.CancelBackup();
                                    mcPrepSet.VssOpenFileBackupFinished = true;
                                    mcPrepSet.VssFileCopyErrorCount = mcPrepSet.VssRequiredFileCount;
                                }
                            }
                            else
                            {
                                pcheck = 5;
                                // When the backup has stopped without success, the files are still
                                // walked one by one. Each item's own ErrorNumber decides its fate,
                                // so some files can still be queued as successes.
                                if (vssLib64.BackupSuccess != true)
                                {
                                    pcheck = 51;
                                    mcPrepSet.VssOpenFileBackupFinished = true;
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                        clsLog.WriteLog("VSS Open Files backup failed. Error: " + vssLib64.GetSessionError() +  " in BCVssOpenFilesProcess", 0, 2);
                                    }

                                    // After this update the loop reads mcPrepSet.mColOpenFiles
                                    // rather than openFilesList, so each file's result comes from
                                    // that collection.
                                    mcPrepSet.UpdateVssOpenFileList(openFilesList);
                                    foreach (KeyValuePair<String, cFile> p in mcPrepSet.mColOpenFiles)
                                    {
                                        cFile errItem = p.Value;
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                            clsLog.WriteLog("After Update VSS - : OriginalName = " + errItem.OriginalName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssOriginalFilename = " + errItem.VssOriginalFilename, 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssBackupFile = " + errItem.VssBackupFile, 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssBackupFileIndex = " + errItem.VssBackupFileIndex.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssBackupFinished = " + errItem.VssBackupFinished.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : EncryptedName = " + errItem.EncryptedName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : CompressedName = " + errItem.CompressedName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : BackupStatus = " + errItem.BackupStatus.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : EncryptMethod = " + errItem.EncryptMethod.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : FileCount = " + errItem.FileCount.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : PatchType = " + errItem.PatchType.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : CompressComplete = " + errItem.CompressComplete.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : SubFolder = " + errItem.SubFolder.ToString(), 0, 2);
                                        }
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                            clsLog.WriteLog("After Update VSS - : ErrorNumber Test" , 0, 2);
                                            clsLog.WriteLog("After Update VSS - : ErrorNumber = " + errItem.ErrorNumber.ToString(), 0, 2);
                                        }
                                        // Only ErrorNumber 528 is treated as a failure. Any other
                                        // value, including 0, counts as a success and the item is
                                        // queued for the next stage.
                                        if (errItem.ErrorNumber == 528)
                                        {
                                            vssError++;
                                            
                                            DataTable errdt = new DataTable();
                                            errdt = null;
                                            string sQry = "";
                                            if ((intDBType == 0)) {
                                                sQry = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + this.SetID + " And FileName='" + (errItem.OriginalName.Replace("'", "''")) + "'  ORDER BY [ID]";
                                            }
                                            else if ((intDBType == 1)){
                                                sQry = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + this.SetID + " And [FileName] = N'" + (errItem.OriginalName.Replace("'", "''")) + "'  ORDER BY [ID]";
                                            }

                                            if ((intDBType == 0)){
                                                errdt = getDataforBatch_OLDB(sQry, "BackupAuditLog", _ConnString_MainDB);
                                            }
                                            else if ((intDBType == 1)){
                                                errdt = getDataforBatch_SQL(sQry, "BackupAuditLog", _ConnString_MainDB);
                                            }

                                            // As in EncError, an existing audit row means the
                                            // failure is already recorded, so the exception and
                                            // counters are skipped.
                                            if (errdt == null || errdt.Rows.Count <= 0)
                                            {
                                                lngExpCount += 1;
                                                clsLog.WriteLog("WARN: " + errItem.ErrorString.ToString() + " for File: " + errItem.OriginalName.ToString(), 0, 1); 
                                                WriteException(this.SetID, this.Extension.ToString(), errItem.OriginalName.ToString(), errItem.OriginalName.ToString(), errItem.ErrorString.ToString(), 528);
                                                clsLog.WriteLog("Vss-Failed [Filename][" + vssError.ToString() + "] = " + errItem.OriginalName.ToString() + "", 0, 9);

                                                if(mcPrepSet != null){
                                                    mcPrepSet.IncrementFilesNotPrepared();
                                                }
                                                mlngFilesNotPrepared += 1;
                                                // OriginalSize is turned into text and parsed back
                                                // as a 64-bit number. For example, a 2048-byte file
                                                // adds 2048 to lngSkippedBytes.
                                                lngSkippedBytes += Convert.ToInt64(errItem.OriginalSize.ToString());
                                            }

                                            try
                                            {
                                                errdt.Dispose();
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            // This log line and the temp catalog removal below run
                                            // for every failed item, even one that already had an
                                            // audit row.
                                            clsLog.WriteLog("File not prepared-[VSS64-1] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + errItem.OriginalName.ToString() + "", 0, 4);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [SetID :" + this.SetID.ToString() + "] ", 3, 2);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [sSubFolderforCompress :" + this.sSubFolderforCompress.ToString() + "] ", 3, 2);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [errItem.OriginalName. :" + errItem.OriginalName.ToString() + "] ", 3, 2);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [sActiveTempDBConnString :" + this.sActiveTempDBConnString.ToString() + "] ", 3, 2);

                                            RemoveCatalogTempEntry(this.SetID, this.sSubFolderforCompress, errItem.OriginalName.ToString(), this.sActiveTempDBConnString);
                                        }
                                        else
                                        {
                                            vssSuccess++;
                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                                clsLog.WriteLog("Vss-Success [Filename][" + vssSuccess.ToString() + "] = " + errItem.OriginalName.ToString() + "", 0, 8);
                                            }
                                            // Items queued here are the files whose snapshot
                                            // copies are passed on. The list was made new when
                                            // this backup was started.
                                            arrVssCompItems.Add(errItem);
                                        }
                                    }
                                }
                                else
                                {
                                    pcheck = 6;
                                    if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                        clsLog.WriteLog("[Open File] VSS Snapshot Backup Finished.", 0, 2);
                                    }
                                    // On a successful finish numThreads is set to 1. The failure
                                    // branch above does not change it.
                                    numThreads = 1;
                                    mcPrepSet.VssOpenFileBackupFinished = true;
                                    mcPrepSet.UpdateVssOpenFileList(openFilesList);
                                    foreach (KeyValuePair<String, cFile> w in mcPrepSet.mColOpenFiles)
                                    {
                                        cFile errItem = w.Value;
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                            clsLog.WriteLog("After Update VSS - : OriginalName = " + errItem.OriginalName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssOriginalFilename = " + errItem.VssOriginalFilename, 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssBackupFile = " + errItem.VssBackupFile, 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssBackupFileIndex = " + errItem.VssBackupFileIndex.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : VssBackupFinished = " + errItem.VssBackupFinished.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : EncryptedName = " + errItem.EncryptedName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : CompressedName = " + errItem.CompressedName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : OriginalSize = " + errItem.OriginalSize.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : BackupStatus = " + errItem.BackupStatus.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : EncryptMethod = " + errItem.EncryptMethod.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : FileCount = " + errItem.FileCount.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : PatchType = " + errItem.PatchType.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : CompressComplete = " + errItem.CompressComplete.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : SubFolder = " + errItem.SubFolder.ToString(), 0, 2);
                                        }
                                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                            clsLog.WriteLog("After Update VSS - : errItem.ErrorNumber = " + errItem.ErrorNumber.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : errItem.OriginalName = " + errItem.OriginalName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : errItem.CompressedName = " + errItem.CompressedName.ToString(), 0, 2);
                                            clsLog.WriteLog("After Update VSS - : errItem.ModDate = " + errItem.ModDate.ToString(), 0, 2);
                                        }

                                        // This failure handling matches the failure branch above,
                                        // and the only difference is the VSS64-2 log tag.
                                        if (errItem.ErrorNumber == 528)
                                        {
                                            vssError++;
                                            DataTable errdt = new DataTable();
                                            errdt = null;
                                            string sQry = "";
                                            if ((intDBType == 0)){
                                                sQry = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + this.SetID + " And FileName='" + (errItem.OriginalName.Replace("'", "''")) + "'  ORDER BY [ID]";
                                            }else if ((intDBType == 1)){
                                                sQry = "SELECT * FROM [BackupAuditLog] WHERE [SetNameID] = " + this.SetID + " And [FileName] = N'" + (errItem.OriginalName.Replace("'", "''")) + "'  ORDER BY [ID]";
                                            }

                                            if ((intDBType == 0)) {
                                                errdt = getDataforBatch_OLDB(sQry, "BackupAuditLog", _ConnString_MainDB);
                                            }
                                            else if ((intDBType == 1)) {
                                                errdt = getDataforBatch_SQL(sQry, "BackupAuditLog", _ConnString_MainDB);
                                            }

                                            if (errdt == null || errdt.Rows.Count <= 0)
                                            {
                                                lngExpCount += 1;
                                                clsLog.WriteLog("WARN: " + errItem.ErrorString.ToString() + " for File: " + errItem.OriginalName.ToString(), 0, 1);
                                                WriteException(this.SetID, this.Extension.ToString(), errItem.OriginalName.ToString(), errItem.OriginalName.ToString(), errItem.ErrorString.ToString(), 528);
                                                clsLog.WriteLog("Vss-Failed [Filename][" + vssError.ToString() + "] = " + errItem.OriginalName.ToString() + "", 0, 9);
                                                
                                                if(mcPrepSet != null){
                                                    mcPrepSet.IncrementFilesNotPrepared();
                                                }
                                                mlngFilesNotPrepared += 1;
                                                lngSkippedBytes += Convert.ToInt64(errItem.OriginalSize.ToString());
                                            }

                                            try
                                            {
                                                errdt.Dispose();
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            clsLog.WriteLog("File not prepared-[VSS64-2] [Filename] = [" + mlngFilesNotPrepared.ToString() + "] " + errItem.OriginalName.ToString() + "", 0, 4);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [SetID :" + this.SetID.ToString() + "] ", 3, 2);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [sSubFolderforCompress :" + this.sSubFolderforCompress.ToString() + "] ", 3, 2);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [errItem.OriginalName. :" + errItem.OriginalName.ToString() + "] ", 3, 2);
                                            clsLog.WriteLog("File not prepared-RemoveCatalogTempEntry = [sActiveTempDBConnString :" + this.sActiveTempDBConnString.ToString() + "] ", 3, 2);

                                            RemoveCatalogTempEntry(this.SetID, this.sSubFolderforCompress, errItem.OriginalName.ToString(), this.sActiveTempDBConnString);

                                        }
                                        else
                                        {
                                            vssSuccess++;
                                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                                clsLog.WriteLog("Vss-Success [Filename][" + vssSuccess.ToString() + "] = " + errItem.OriginalName.ToString(), 0, 8);
                                            }
                                            arrVssCompItems.Add(errItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // A new list drops any items queued by an earlier backup, so each backup
                        // run starts with an empty list.
                        arrVssCompItems = new ArrayList();
                        pcheck = 7;

                        // An existing client is reused; a new one is made only when none exists.
                        if (vssLib64 == null ) {
                            vssLib64 = new RemoteExchClient.VssClient();
                        }

                        pcheck = 8;
                        // Cancelling here marks every required file as a copy error. The method
                        // does not return, so the steps below still run.
                        if (bCanceled == true){
                            vssLib64.CancelBackup();
                            mcPrepSet.VssFileCopyErrorCount = mcPrepSet.VssRequiredFileCount;
                        }

                        // The folder built from VssTempFolder is created if it is missing. It is
                        // passed as both the first and the third argument to the backup call.
                        strSysPath = AppendBS(VssTempFolder);
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                            clsLog.WriteLog("[DEBUG] BCVssOpenFilesProcess64 - strSysPath= " + strSysPath.ToString(), 0, 2);
                        }
                        if (Directory.Exists(strSysPath) == false) {
                            Directory.CreateDirectory(strSysPath);
                        }

                        pcheck = 9;

                        chk = 1;
                        if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                            clsLog.WriteLog("[DEBUG] BCVssOpenFilesProcess64 - bOpenFilesBackupInProgress= " + bOpenFilesBackupInProgress.ToString(), 0, 2);
                        }

                        // The flag is cleared just before the test, so the block below runs every
                        // time control gets this far.
                        bOpenFilesBackupInProgress = false;
                        if (bOpenFilesBackupInProgress == false)
                        {
                            foreach (KeyValuePair<String, cFile> kvp in openFilesList)
                            {
                                cFile errItem = kvp.Value;
                                // chk starts at 1, so chk - 1 fills slots 0 to cnt - 1 in the
                                // dictionary's enumeration order; three files fill slots 0, 1 and
                                // 2.
                                arrfpath[chk - 1] = errItem.OriginalName;

                                if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                    clsLog.WriteLog("[Open File] File added for VSS Snapshot backup - " + Convert.ToString(chk) + " - " + errItem.OriginalName, 0, 2);
                                }
                                clsLog.WriteLog("[Open File] File added for VSS Snapshot backup - " + Convert.ToString(chk) + " - " + errItem.OriginalName, 1, 1);
                                chk++;
                            }

                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                clsLog.WriteLog("[Open File] Starting VSS Snapshot backup.", 0, 2);
                                clsLog.WriteLog("[Open File] VSS Snapshot backup [strSysPath] = " + strSysPath.ToString(), 0, 2);
                            }
                            clsLog.WriteLog("[Open File] Starting VSS Snapshot Backup.", 1, 1);
                            bOpenFilesBackupInProgress = true;
                            // The started flag is set only after this call returns. If the call
                            // throws, the flag stays false and the next call tries to start the
                            // backup again.
                            vssLib64.PerformVSSVolumeBackup(strSysPath, "Full", strSysPath, arrfpath);
                            mcPrepSet.VssOpenFileBackupStarted = true;
                            if (strNpLog == "Prep" || strNpLog == "PrepP" || strNpLog == "True") {
                                clsLog.WriteLog("[Open File] VSS Snapshot backup-Test1", 0, 2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The logged phase shows the last step reached. For example, 31 means the failure
                // came after the client check and before the running or stopped branch set 4 or 5.
                clsLog.WriteLog("(BCVssOpenFilesProcess64() - exception: " + ex.Message + " in Phase " +  Convert.ToString(pcheck), 0, 1);
            }
            // The progress text is cleared after the catch, so it is reset even after an
            // exception. Only the early return for an empty list skips this reset.
            strPrepareProgress = "";
        }
    }
}
