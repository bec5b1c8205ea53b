/*
 * Backs up one Exchange mailbox through an RBExch2010.session plugin object and then records the
 * files it produced in the backup catalogue. Process_ExchangeServer_Mailboxes takes the mailbox
 * name from the text after "\Exchange Server\MailBoxes\" and prepares a temp folder. It connects
 * to the plugin or reuses its session, starts a backup unless the database already holds a
 * matching request, and polls the plugin until it stops. Progress is read from
 * PSMailboxStatus.ini, which is deleted before each pass and again at the end. Form-level state
 * carries between calls: objrbExch2010, Exch2010Connected, the one-shot error flags and the item
 * counters. HasUnicodeFile decides at the start whether the plugin must write into a digits-only
 * folder name instead of the mailbox name.
 */
namespace ZalroVel
{
    using RBExch2010;
    using BelraRix;
    using RBSyncPurge;
    using rbsBMR;
    using velreVelPlugins;
    using ScanLibrary;
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using VssLibrary;

    public partial class frmBackupProgress : Form
    {
        #region Processing_Exchange_Plugin_MailBoxes

        /// <summary>
        /// Reports its result only through bExchSuccessBackup. It overwrites sFilepath inside the
        /// loop with the local temp path for the mailbox. It returns early on cancel, on reaching
        /// the session quota, or on any connection or share failure.
        /// </summary>
        private void Process_ExchangeServer_Mailboxes(string sFilepath)
        {
            // Cleared first so that any early return leaves the caller seeing a failure; only the
            // cataloguing step below sets it to true.
            bExchSuccessBackup = false;

            try
            {
                // Counts started backups that did not succeed. The first three failures retry; the
                // fourth failure gives up at the intExchBackupRetry >= 4 check.
                int intExchBackupRetry = 0;
                bool bIsExchBackupStarted = false;
                // Counts passes in which the plugin never reported a running backup. It also gates
                // the 401 exception record, which is written only once this count has reached 3.
                int intExchConnectRetry = 0;
                log.WriteLog("", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Calling Process_ExchangeServer_Mailboxes()", LOG2, BACKUP_LOG, "S");
                log.WriteLog("IsSQLTempDatabase(Process_ExchangeServer_Mailboxes) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
                // Together with sRequestID, this carries the request of a discarded session into
                // the next pass, so that the new session can remove that request before starting
                // again.
                bool bIsExchRetryRequest = false;
                Guid sRequestID = new Guid();

                bool bExchUnicode = false;
                string sFolName = "";
                // Computed once, before the loop, so every retry of a non-ASCII mailbox reuses the
                // same temp folder name; the tick count is all digits, so the name is plain ASCII.
                sFolName = DateTime.Now.Ticks.ToString();
                if (HasUnicodeFile(sFilepath))
                    bExchUnicode = true;
                log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => bExchUnicode : " + bExchUnicode.ToString(), LOG2, BACKUP_LOG, "S");

                log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => sFilepath : " + sFilepath.ToString(), LOG2, BACKUP_LOG, "S");

                // Forces a fresh plugin session when the whole plugin backup is being retried.
                if (RetryPluginBackup)
                {
                    objrbExch2010 = null;
                }

                // The loop ends by break on success, after the last failed retry, or when there is
                // no mailbox name or no connection. It restarts by continue when a backup never
                // started. Any return leaves the method at once, so the status-file cleanup after
                // the try block runs only after a break or a caught exception.
                while (true)
                {
                    // The status file lives in DB_Path when that is set, otherwise beside the
                    // executable. It is removed here so that a percentage left by an earlier
                    // mailbox is not shown for this one.
                    string sFileStatus = (string.IsNullOrEmpty(DBConn.DB_Path) ? AppendBS(Application.StartupPath) + "PSMailboxStatus.ini" : AppendBS(DBConn.DB_Path) + "PSMailboxStatus.ini");

                    try
                    {
                        if (Delimon.Win32.IO.File.Exists(sFileStatus))
                            Delimon.Win32.IO.File.Delete(sFileStatus);
                    }
                    catch { ; }

                    bIsExchBackupStarted = false;
                    // DoEvents on both sides of the one-second sleep lets the form handle pending
                    // messages during the pause.
                    Application.DoEvents();
                    Thread.Sleep(1000);
                    Application.DoEvents();

                    // ExchLastInstance is set only when a session is created, so this age is
                    // measured from session creation, not from the last use.
                    DateTime dtPrevBackupInstance = ExchLastInstance;
                    DateTime dtCurrBackupInstance = DateTime.Now;
                    TimeSpan timeDiff = dtCurrBackupInstance.Subtract(dtPrevBackupInstance);
                    // A session 240 minutes (four hours) old or older is dropped and rebuilt just
                    // below.
                    if (timeDiff.TotalMinutes >= 240)
                    {
                        objrbExch2010 = null;
                    }

                    // A null session always leads to a new, unconnected one, so Exch2010Connected
                    // is cleared to make the connection block below run.
                    if (objrbExch2010 == null)
                    {
                        Exch2010Connected = false;
                        objrbExch2010 = new RBExch2010.session();
                        ExchLastInstance = DateTime.Now;
                    }

                    //Exit the loop if Cancelled
                    if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                    {
                        return;
                    }

                    // Example: "D:\Data\Exchange Server\MailBoxes\Sales" splits into two parts and
                    // sExchFileName becomes "Sales". A path without the marker gives one part and
                    // an empty name, which skips the backup and counts the path in intUFile.
                    string[] sExchFileList = sFilepath.Split(new[] { "\\Exchange Server\\MailBoxes\\" }, System.StringSplitOptions.None);
                    if (sExchFileList != null)
                    {
                        if (sExchFileList.Length > 0)
                        {
                            if (sExchFileList.Length == 1)
                            {
                                sExchFileName = "";
                            }
                            else
                            {
                                sExchFileName = sExchFileList[1].ToString();
                            }
                        }
                    }

                    log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 1", LOG2, BACKUP_LOG, "S");

                    // From here on, sFilepath holds the local temp location, and that value is
                    // what the exception records, the database lookup and the folder deletions
                    // use.
                    sFilepath = AppendBS(Preferences.TempPath) + AppendBS("Exchange Server") + AppendBS("MailBoxes") + sExchFileName;

                    #region Create Temp folder

                    // Earlier contents are removed and an empty folder is recreated; failures in
                    // either step are ignored.
                    if (!string.IsNullOrEmpty(sExchFileName))
                    {
                        try
                        {
                            if (Directory.Exists(sFilepath))
                            {
                                Directory.Delete(sFilepath, true);
                            }
                        }
                        catch { ; }

                        try
                        {
                            if (!Directory.Exists(sFilepath))
                            {
                                Directory.CreateDirectory(sFilepath);
                            }
                        }
                        catch { ; }
                    }

                    #endregion

                    log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 2", LOG2, BACKUP_LOG, "S");

                    #region Exchange 2010 Connection

                    // Connection is attempted only when not already connected, so a reused session
                    // skips this block.
                    if (!Exch2010Connected)
                    {
                        //Exit the loop if Cancelled
                        if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                        {
                            return;
                        }

                        // On failure the method returns at once; the mailbox is not retried within
                        // this call.
                        if (!Exch2010Connect(false, false))
                        {
                            //Catch connect error.....
                            if (!bExchConnectError)
                            {
                                // bExchConnectError makes this log line and the EXC1001 record
                                // appear only once, until a later successful connection clears it.
                                // The exception record and both counters change only when
                                // RetryExchPluginBackup is set.
                                bExchConnectError = true;
                                log.WriteLog("Connection to ExchangePlugin Failed, please make sure you can connect to the Exchange Server before starting the backup", LOG0, BACKUP_LOG, "S");

                                string sExchStrMessage = "EXC1001 - Connection to ExchangePlugin Failed. Please make sure you can connect to the Exchange Server before starting the backup";
                                if (RetryExchPluginBackup)
                                {
                                    // The exception is recorded against sFilepath, which is
                                    // already the local temp path at this point.
                                    WriteExcp_VSS(sFilepath, sExchStrMessage, 1001L);
                                    IncrementExchExcpCount++;
                                    Counter.Scan_ExcpCount++;
                                }
                            } // \\ not connected error /////////////
                            return;
                        } // \\ exchange not connected /////////////////////////
                        else
                        {
                            // Exchange 2010 is connected
                            bExchConnectError = false;

                            // Pass the log paths to the Exchange Plugin dll from Backup
                            objrbExch2010.BackupLog = LogWriter.BACKUP_LOG_PATH;
                            Application.DoEvents();
                            objrbExch2010.SessionLog = LogWriter.SESSION_LOG_PATH;
                            Application.DoEvents();

                            // Check are we able to create the Share we require on the Exchange Server
                            if (!objrbExch2010.OverrideTempShare())
                            {
                                // When OverrideTempShare returns true, the share check is skipped
                                // entirely. Otherwise a failed CheckTempShare ends the method with
                                // the EXC1002 record, logged once through bExchTempShareError.
                                if (!objrbExch2010.CheckTempShare())
                                {

                                    Application.DoEvents();
                                    if (!bExchTempShareError)
                                    {
                                        log.WriteLog("Error: Could not create Shared location for Exchange.", LOG0, BACKUP_LOG, "S");
                                        bExchTempShareError = true;

                                        string sExchStrMessage = "EXC1002 - Could not create Shared location for Exchange.";
                                        if (RetryExchPluginBackup)
                                        {
                                            WriteExcp_VSS(sFilepath, sExchStrMessage, 1002L);
                                            IncrementExchExcpCount++;
                                            Counter.Scan_ExcpCount++;
                                        }
                                    } // \\ error writing log /////////////
                                    return;
                                } // \\ error connecting to share /////////////
                                else
                                {
                                    bExchTempShareError = false;
                                }
                            } // \\ overrideTempShare /////////////
                        }
                    } // \\ exchange not connected /////////////////////////

                    #endregion // \\ Exchange 2010 Connection //

                    // With a known server name, the \\server\ExchTemp share must exist; with an
                    // empty name this check is skipped. A missing share ends the method, and
                    // EXC1003 is logged once until a later check succeeds.
                    if (!string.IsNullOrEmpty(objrbExch2010.ExchServerName))
                    {
                        if (!objrbExch2010.isShareExist(@"\\" + objrbExch2010.ExchServerName + @"\ExchTemp"))
                        {
                            if (!bExchShareExistError)
                            {
                                log.WriteLog("Exchange Temp Share path not available.", LOG0, BACKUP_LOG, "S");
                                log.WriteLog("TempPathShare : \\\\" + objrbExch2010.ExchServerName.ToString() + "\\" + "ExchTemp", LOG0, BACKUP_LOG, "S");
                                bExchShareExistError = true;

                                string sExchStrMessage = "EXC1003 - Exchange Temp Share path not available.";
                                if (RetryExchPluginBackup)
                                {
                                    WriteExcp_VSS(sFilepath, sExchStrMessage, 1003L);
                                    IncrementExchExcpCount++;
                                    Counter.Scan_ExcpCount++;
                                }
                            }

                            return;
                        }
                        else
                        {
                            bExchShareExistError = false;
                        }

                    }

                    log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 3", LOG2, BACKUP_LOG, "S");

                    //Exit the loop if Cancelled
                    if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                    {
                        return;
                    }

                    // Runs for reused sessions as well, so the log paths and the backup set ID are
                    // set again on every pass before any backup starts.
                    if (Exch2010Connected)
                    {
                        // Pass the log paths to the Exchange Plugin dll from Backup
                        objrbExch2010.BackupLog = LogWriter.BACKUP_LOG_PATH;
                        Application.DoEvents();
                        objrbExch2010.SessionLog = LogWriter.SESSION_LOG_PATH;
                        Application.DoEvents();
                        objrbExch2010.SetID = BackupSet_Info.SetNameID;
                        Application.DoEvents();

                        // An empty mailbox name means there is nothing to back up. The else branch
                        // counts it in intUFile, which lowers the total shown in the progress
                        // text, and the loop then ends at the final else.
                        if (sExchFileName != "")
                        {
                            #region Delete Old Files

                            log.WriteLog("Deleting Exchange Temp files: " + sFilepath, LOG2, BACKUP_LOG, "S");

                            try
                            {
                                // Removes the temp folder made above. If it still exists
                                // afterwards, leftover .rbexag files beneath it are deleted one by
                                // one so they do not mix with this run's output.
                                if (Delimon.Win32.IO.Directory.Exists(sFilepath))
                                {
                                    Delimon.Win32.IO.Directory.Delete(sFilepath);

                                }
                            }
                            catch { ; }

                            try
                            {
                                if (Delimon.Win32.IO.Directory.Exists(sFilepath))
                                {
                                    string[] files = Directory.GetFiles(sFilepath, "*" + ".rbexag", System.IO.SearchOption.AllDirectories);
                                    if (files != null && files.Length > 0)
                                    {
                                        foreach (string s in files)
                                        {
                                            Delimon.Win32.IO.File.Delete(s);

                                        }
                                    }
                                }
                            }
                            catch { ; }

                            #endregion

                            #region Remove Backup Request
                            // On a retry pass, the request saved from the discarded session is
                            // removed through the new session before a new backup is requested;
                            // failures are ignored.
                            if (bIsExchRetryRequest)
                            {
                                try
                                {
                                    if (sRequestID.ToString() != "00000000-0000-0000-0000-000000000000")
                                    {
                                        objrbExch2010.RemoveBackupRequest(sRequestID);
                                        log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => sRequestID : " + sRequestID.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                catch { ; }
                            }
                            #endregion

                            log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 4", LOG2, BACKUP_LOG, "S");

                            #region Check for Existing backup requests in database

                            string sSQL = "";

                            // The two queries differ only in the N prefix on the file-name
                            // literal, which is used when DB_Type is not 0 so that the name is
                            // sent as a national-character string. The value goes through
                            // ReplaceSingleQuote before it is placed between quotes.
                            if (DBConn.DB_Type == 0)
                            {
                                sSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.Status = 1 AND Backupset.SetNameID = " + BackupSet_Info.SetNameID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + ReplaceSingleQuote(sFilepath) + "'";
                            }
                            else
                            {
                                sSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.Status = 1 AND Backupset.SetNameID = " + BackupSet_Info.SetNameID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = N'" + ReplaceSingleQuote(sFilepath) + "'";
                            }

                            #endregion

                            log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 5", LOG2, BACKUP_LOG, "S");

                            // A row with Status 1 for this set, FileExt .rbexag and this temp path
                            // means a request already exists. In that case StartBackup is skipped
                            // and the code below only waits on the plugin.
                            stExch = RBScanningDAL.get_Data(sSQL, "Plugins");

                            // A null result and an empty table are treated the same: both start a
                            // new backup.
                            if (stExch == null || stExch.Rows.Count <= 0)
                            {
                                log.WriteLog("Mailbox backup started: " + sFilepath, LOG2, BACKUP_LOG, "S");

                                #region Start Backup

                                // For an ASCII name, the plugin writes into the folder named after
                                // the mailbox. Otherwise it writes into the tick-named folder,
                                // which is emptied and recreated first, while the plugin still
                                // receives the real mailbox name.
                                if (!bExchUnicode)
                                {
                                    objrbExch2010.StartBackup(sExchFileName, AppendBS(Preferences.TempPath) + AppendBS("Exchange Server") + AppendBS("MailBoxes") + sExchFileName);
                                }
                                else
                                {
                                    string strFold = AppendBS(Preferences.TempPath) + AppendBS("Exchange Server") + AppendBS("MailBoxes") + sFolName;
                                    log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => strFold : " + strFold.ToString(), LOG2, BACKUP_LOG, "S");
                                    log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => sExchFileName : " + sExchFileName.ToString(), LOG2, BACKUP_LOG, "S");

                                    try
                                    {
                                        if (Directory.Exists(strFold))
                                        {
                                            Directory.Delete(strFold, true);
                                        }
                                    }
                                    catch { ; }

                                    try
                                    {
                                        if (!Directory.Exists(strFold))
                                        {
                                            Directory.CreateDirectory(strFold);
                                        }
                                    }
                                    catch { ; }

                                    objrbExch2010.StartBackup(sExchFileName, strFold);

                                }

                                #endregion

                                Application.DoEvents();
                                intSPrepCount++;
                                // sExchDelayTime is in seconds; for example, 5 gives a 5000 ms
                                // pause after starting the backup and before polling begins.
                                if (sExchDelayTime > 0)
                                {
                                    log.WriteLog("Waiting=" + sExchDelayTime.ToString(), LOG0, BACKUP_LOG, "S");
                                    Thread.Sleep(sExchDelayTime * 1000);
                                }
                            }

                            log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 6", LOG2, BACKUP_LOG, "S");

                            // Cultures other than "English US" take each phrase from ini_Culture,
                            // falling back to the English default given in each call.
                            if (RKey.strCulture != "English US")
                            {
                                // Example: with ExchFileCount 10, intUFile 2 and ExchDonePrepare
                                // 3, the label reads "Processing Exchange Items (4 of 8)... Please
                                // Wait".
                                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup16", "Processing Exchange Items") + " (" + (ExchDonePrepare + 1).ToString() + " " + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup10", "of") + (ExchFileCount - intUFile).ToString() + ")... " + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup11", "Please Wait");
                            }
                            else
                                StatuslblBackup.Text = "Processing Exchange Items (" + (ExchDonePrepare + 1).ToString() + " of " + (ExchFileCount - intUFile).ToString() + ")... Please Wait";
                        }
                        else
                        {
                            intUFile++;
                        }

                    } // \\ exchange 2010 connected /////////////////////////

                    log.WriteLog("Processing Exchange Items (" + (ExchDonePrepare + 1).ToString() + " of " + (ExchFileCount - intUFile).ToString() + ")... Please Wait", LOG0, BACKUP_LOG, "S");

                    // Exit the loop If Cancelled
                    if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                    {
                        return;
                    }

                    // Process Backup File
                    log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 7", LOG2, BACKUP_LOG, "S");
                    log.WriteLog("Processing MailBoxes\\" + sExchFileName, LOG2, BACKUP_LOG, "S");

                    // Polling happens only with a live connection and a mailbox name; any other
                    // case ends the loop at the final else.
                    if (Exch2010Connected && sExchFileName != "")
                    {
                        INIFile objIniMailboxStatus = null;
                        // Same path as sFileStatus above; while the backup runs, the plugin's
                        // progress is read from the Mailbox section of this file.
                        objIniMailboxStatus = new INIFile(string.IsNullOrEmpty(DBConn.DB_Path) ? AppendBS(Application.StartupPath) + "PSMailboxStatus.ini" : AppendBS(DBConn.DB_Path) + "PSMailboxStatus.ini");

                        // Polled about every half second. bIsExchBackupStarted becomes true as
                        // soon as the plugin reports a running backup once.
                        while (objrbExch2010.isBackupRunning())
                        {
                            #region Backup Started

                            bIsExchBackupStarted = true;
                            // Exit the loop If Cancelled
                            if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                            {
                                return;
                            }

                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();

                            // The percentage is shown only when the status file yields a value.
                            // Read failures are ignored, and the label then shows the mailbox name
                            // alone.
                            string sPercentComplete = "";
                            try
                            {
                                if (objIniMailboxStatus.path != null)
                                {
                                    sPercentComplete = objIniMailboxStatus.IniReadValue("Mailbox", "PercentComplete", "");
                                }
                            }
                            catch { ; }

                            string sPercentCompleteinMessage = "";
                            if (!string.IsNullOrEmpty(sPercentComplete))
                            {
                                if (RKey.strCulture != "English US")
                                {
                                    sPercentCompleteinMessage = " (" + sPercentComplete + "% " + ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt9", "Completed") + ")";
                                }
                                else
                                    sPercentCompleteinMessage = " (" + sPercentComplete + "% Completed)";
                            }

                            if (RKey.strCulture != "English US")
                            {
                                StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup17", "Processing MailBoxes") + "\\" + sExchFileName + sPercentCompleteinMessage;
                            }
                            else
                                StatuslblBackup.Text = "Processing MailBoxes\\" + sExchFileName + sPercentCompleteinMessage;

                            // A reported error clears the plugin's flag, marks the connection as
                            // lost and leaves the polling loop; the success check below then
                            // decides whether to retry.
                            if (objrbExch2010.hasBackupErrors)
                            {
                                Application.DoEvents();
                                string sError = "";
                                if (objrbExch2010.sessionerror() != "")
                                {
                                    Application.DoEvents();
                                    sError = objrbExch2010.sessionerror();
                                    Application.DoEvents();

                                    log.WriteLog("Error in Exchange Backup, " + sError, LOG0, BACKUP_LOG, "S");
                                }
                                else
                                    log.WriteLog("Error in Exchange Backup.", LOG0, BACKUP_LOG, "S");

                                // The 401 record is written only when RetryExchPluginBackup is set
                                // and at least three not-started passes have already happened. The
                                // error text is empty when the plugin returned none.
                                if (RetryExchPluginBackup && intExchConnectRetry >= 3)
                                {
                                    WriteExcp_VSS(sFilepath, sError, 401L);
                                    IncrementExchExcpCount++;
                                    Counter.Scan_ExcpCount++;
                                }
                                objrbExch2010.hasBackupErrors = false;
                                Application.DoEvents();

                                Exch2010Connected = false;
                                break;
                            }

                            #endregion
                        }

                        // Example: three passes that never see a running backup set
                        // intExchConnectRetry to 1, 2 and 3 and retry each time. On the fourth it
                        // reaches 4, no retry happens, and the code goes on to isBackupSuccess.
                        if (!bIsExchBackupStarted)
                        {
                            intExchConnectRetry += 1;
                            if (intExchConnectRetry < 4)
                            {
                                #region Retry
                                log.WriteLog("Backup is not started. Retrying (" + intExchConnectRetry.ToString() + ") MailBoxes\\" + sExchFileName, LOG0, BACKUP_LOG, "S");

                                // Six 500 ms sleeps give a pause of about three seconds, with
                                // messages handled between them.
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();

                                if (RetryExchPluginBackup)
                                {
                                    // Each retry subtracts one from Counter.Scan_ExcpCount when
                                    // RetryExchPluginBackup is set.
                                    Counter.Scan_ExcpCount--;
                                }

                                try
                                {
                                    // The request ID is saved before the session is dropped so
                                    // that the next pass can remove that request; if reading it
                                    // fails, the previous value stays.
                                    sRequestID = objrbExch2010.sRequestID;
                                }
                                catch { ; }

                                // Dropping the session makes the next pass build a new one and
                                // reconnect.
                                objrbExch2010 = null;

                                bIsExchRetryRequest = true;

                                log.WriteLog("intExchBackupRetry : " + intExchConnectRetry.ToString(), LOG3, BACKUP_LOG, "S");
                                continue;
                                #endregion
                            }
                        }

                        Application.DoEvents();
                        Thread.Sleep(500);
                        Application.DoEvents();

                        if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                        {
                            return;
                        } // End of Section: Backup Started

                        if (objrbExch2010.isBackupSuccess())
                        {
                            Application.DoEvents();
                            ExchDonePrepare++;

                            log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 8", LOG2, BACKUP_LOG, "S");

                            // Files are searched in the folder the plugin wrote to: the tick-named
                            // folder for non-ASCII names, the mailbox-named folder otherwise.
                            string sFileName = "";
                            if (bExchUnicode)
                            {
                                sFileName = AppendBS(Preferences.TempPath) + AppendBS("Exchange Server") + AppendBS("MailBoxes") + sFolName;
                                log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => sFileName : " + sFileName.ToString(), LOG2, BACKUP_LOG, "S");
                            }
                            else
                            {
                                sFileName = AppendBS(Preferences.TempPath) + AppendBS("Exchange Server") + AppendBS("MailBoxes") + sExchFileName;
                            }

                            string[] files = null;

                            log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => sFileName : " + sFileName, LOG3, BACKUP_LOG, "S");

                            #region Scan for files to upload

                            try
                            {
                                if (Delimon.Win32.IO.Directory.Exists(sFileName))
                                {
                                    // Record maibox/mailbox store backup in catalogue file.

                                    string sFileSecurityPath = System.IO.Path.Combine(Application.StartupPath, "BackupSetUp.ini");
                                    // OverrideExchSecurity in BackupSetUp.ini decides which files
                                    // are catalogued. A missing or empty value counts as "True"
                                    // and selects .pst files; any other value selects .rbexag
                                    // files. An exception in this block leaves files null, so
                                    // nothing is catalogued.
                                    string sOverRideSecurity = "True";
                                    INIFile ini = new INIFile(sFileSecurityPath);
                                    sOverRideSecurity = ini.IniReadValue("NGClient", "OverrideExchSecurity");
                                    if (sOverRideSecurity == "")
                                    {
                                        sOverRideSecurity = "True";
                                    }
                                    if (sOverRideSecurity.ToLower() == "true")
                                    {
                                        files = Directory.GetFiles(sFileName, "*" + ".pst", System.IO.SearchOption.AllDirectories);
                                    }
                                    else
                                    {
                                        files = Directory.GetFiles(sFileName, "*" + ".rbexag", System.IO.SearchOption.AllDirectories);
                                    }
                                } // Local Folder Collection End
                            }
                            catch { ; }

                            #endregion

                            log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => Debug 9", LOG2, BACKUP_LOG, "S");

                            #region Store Status

                            try
                            {
                                if (files != null && files.Length > 0)
                                {
                                    foreach (string fSrcFile in files)
                                    {
                                        //Exit the loop if Cancelled
                                        if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                                        {
                                            return;
                                        }

                                        DateTime LWtime = File.GetLastWriteTime(fSrcFile);
                                        DateTime CTtime = File.GetCreationTime(fSrcFile);

                                        System.IO.FileInfo pstFI = new System.IO.FileInfo(fSrcFile);
                                        long FSize = pstFI.Length;
                                        string sPstExtn = pstFI.Extension.ToString();

                                        // For non-ASCII names, the catalogue gets an extra path
                                        // built from the real mailbox name plus the file's name,
                                        // while fSrcFile still points into the tick-named folder.
                                        // ASCII names pass an empty string instead.
                                        if (bExchUnicode)
                                        {
                                            string stmpExchFileName = AppendBS(Preferences.TempPath) + AppendBS("Exchange Server") + AppendBS("MailBoxes") + AppendBS(sExchFileName) + FileNameOnly(fSrcFile);
                                            log.WriteLog("Calling Process_ExchangeServer_Mailboxes() => stmpExchFileName : " + stmpExchFileName.ToString(), LOG2, BACKUP_LOG, "S");

                                            // IsSQLTempDatabase picks the SQLTDB variant. Both
                                            // variants receive the relative "Exchange
                                            // Server\MailBoxes\<name>" path, the file, its size,
                                            // and its last-write and creation times.
                                            if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                            {
                                                Append_Catalog_ExchangeServer_Plugin_SQLTDB(
                                                                        AppendBS("Exchange Server") + AppendBS("MailBoxes") + sExchFileName,
                                                                        fSrcFile,
                                                                        FSize,
                                                                        LWtime,
                                                                        CTtime,
                                                                        stmpExchFileName);
                                            }
                                            else
                                            {
                                                Append_Catalog_ExchangeServer_Plugin(
                                                                        AppendBS("Exchange Server") + AppendBS("MailBoxes") + sExchFileName,
                                                                        fSrcFile,
                                                                        FSize,
                                                                        LWtime,
                                                                        CTtime,
                                                                        stmpExchFileName);
                                            }
                                        }
                                        else
                                        {
                                            if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                            {
                                                Append_Catalog_ExchangeServer_Plugin_SQLTDB(
                                                                        AppendBS("Exchange Server") + AppendBS("MailBoxes") + sExchFileName,
                                                                        fSrcFile,
                                                                        FSize,
                                                                        LWtime,
                                                                        CTtime,
                                                                        "");
                                            }
                                            else
                                            {
                                                Append_Catalog_ExchangeServer_Plugin(
                                                                        AppendBS("Exchange Server") + AppendBS("MailBoxes") + sExchFileName,
                                                                        fSrcFile,
                                                                        FSize,
                                                                        LWtime,
                                                                        CTtime,
                                                                        "");
                                            }

                                        }
                                        // Set for each catalogued file, so the caller sees true
                                        // only if at least one file was recorded. An exception
                                        // ends the loop, the remaining files are skipped and the
                                        // flag is cleared.
                                        bExchSuccessBackup = true;
                                    } // \\ Backup file found /////////////
                                } // \\ for each exchange plugin backup file found /////////////
                            }
                            catch (Exception ex)
                            {
                                bExchSuccessBackup = false;
                                log.WriteLog("Excp(Process_ExchangeServer_Mailboxes() Catalog) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }

                            #endregion

                            // Success ends the loop whether or not any file was catalogued;
                            // bExchSuccessBackup tells the caller which.
                            break; // \\ Backup success /////////////
                        }
                        else
                        {
                            // backup not success

                            // Retry Process for 3 times if Backup fails

                            intExchBackupRetry += 1;
                            // Example: failures set intExchBackupRetry to 1, 2 and 3, each retried
                            // after a pause of about three seconds. The fourth failure logs the
                            // mailbox as not backed up and leaves the loop with bExchSuccessBackup
                            // still false.
                            if (intExchBackupRetry >= 4)
                            {
                                log.WriteLog("Unable to backup the mailbox - MailBoxes\\" + sExchFileName, LOG0, BACKUP_LOG, "S");
                                break;
                            }

                            log.WriteLog("Retrying (" + intExchBackupRetry.ToString() + ") MailBoxes\\" + sExchFileName, LOG0, BACKUP_LOG, "S");

                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();
                            Thread.Sleep(500);
                            Application.DoEvents();

                            if (RetryExchPluginBackup)
                            {
                                Counter.Scan_ExcpCount--;
                            }

                            try
                            {
                                sRequestID = objrbExch2010.sRequestID;
                            }
                            catch { ; }

                            // As in the not-started branch, the next pass creates a new session,
                            // reconnects, and removes the saved request before starting again.
                            objrbExch2010 = null;

                            bIsExchRetryRequest = true;
                        } // \\ backup not success /////////////
                    } // \\ exchange plugin service connected /////////////
                    else
                    {
                        break;
                    }
                } // \\ infinite while loop /////////////

                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                // An unexpected exception is logged here, and the code after this block still
                // deletes both status files.
                log.WriteLog("Excp(Process_ExchangeServer_Mailboxes()) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }

            // Delete the ini file after completion of each backup request 
            // or
            // Delete the ini file when program hangs
            string sFileStatusDone = string.Empty;
            // Removes PSMailboxStatus.ini and then PSMailboxBackupStatus.ini, using the same
            // DB_Path-or-startup-folder rule as above; errors are ignored.
            sFileStatusDone = (string.IsNullOrEmpty(DBConn.DB_Path) ? AppendBS(Application.StartupPath) + "PSMailboxStatus.ini" : AppendBS(DBConn.DB_Path) + "PSMailboxStatus.ini");

            try
            {
                if (Delimon.Win32.IO.File.Exists(sFileStatusDone))
                    Delimon.Win32.IO.File.Delete(sFileStatusDone);
            }
            catch { ; }


            string sFileNotStarted = string.Empty;
            sFileNotStarted = (string.IsNullOrEmpty(DBConn.DB_Path) ? AppendBS(Application.StartupPath) + "PSMailboxBackupStatus.ini" : AppendBS(DBConn.DB_Path) + "PSMailboxBackupStatus.ini");

            try
            {
                if (Delimon.Win32.IO.File.Exists(sFileNotStarted))
                    Delimon.Win32.IO.File.Delete(sFileNotStarted);
            }
            catch { ; }
        }

        /// <summary>
        /// Opens the file for reading with FileShare.None and closes it straight away. Any
        /// IOException returns true, including a missing file, since FileNotFoundException derives
        /// from IOException. Other exception types, such as access denied, are not caught here.
        /// </summary>
        protected virtual bool IsFileLocked(string sfile)
        {
            FileStream stream = null;

            try
            {
                FileInfo file = new FileInfo(sfile);
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Used at the start of the backup to choose between the mailbox-named folder and the
        /// tick-named folder.
        /// </summary>
        public bool HasUnicodeFile(string input)
        {
            try
            {
                // Decoding UTF-8 bytes as ASCII turns every byte above 127 into '?'. For example,
                // in "Büro" the 'ü' becomes two such bytes, so the result contains '?' and the
                // method returns true, while "Sales" returns false. An input that already contains
                // '?' also returns true.
                var encodedString = System.Text.ASCIIEncoding.ASCII.GetString(System.Text.Encoding.UTF8.GetBytes(input));
                if (encodedString.Contains("?"))
                {
                    return true;

                }
                else
                { return false; }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
