/*
 * Uploads local files to an FTP server through the shared ftpClnt client and recovers from failed
 * or incomplete uploads by reconnecting, appending, retrying or handing the job to a separate
 * helper program. RetryIntegrityFailedFileswithOldClient_Old uploads, then compares the size the
 * server reports with the expected size. On a mismatch it writes the job into BCTransfer.ini under
 * MDBPath, starts the helper unless that file already reports it running, and polls the file's
 * Transfer section until the helper writes a final status. CopyofTransferFiletoServer makes one
 * Put and sorts failures by exception message. CopyofRetryTransferFiletoServer repeats the Put
 * through RetryTransferFiletoServer while the shared mlngFileRetryCNT stays below FTPFileRetry.
 * All three read and change the same instance state: the connection, the retry counter, the
 * strNpLog logging switch and FTPBytesTransferred.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Xceed.Zip;
using Xceed.FileSystem;
using Xceed.Compression;
using System.Threading;
using System.Linq;
using Dart.PowerTCP.Ftp;
using System.Security.Cryptography.X509Certificates;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Uploads sFile, then compares the size VerifyServer reports with lngTraPrepSize. Matching
        /// sizes return true. On a mismatch it deletes the remote copy, writes the job to
        /// BCTransfer.ini for the helper program, and polls that file. The result follows the
        /// helper's final status. A cancelled backup or an exhausted retry count returns false
        /// before any upload.
        /// </summary>
        private bool RetryIntegrityFailedFileswithOldClient_Old(string sFile, string sSubFolder, string sDestFileName,
                                int Throttle, int Timeout, string sOrgFilename, long lngTraPrepSize)
        {
            // This line is logged whatever strNpLog holds. The copy of the same message further
            // down is gated by strNpLog, so every attempt leaves at least one entry in the log.
            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient().", 0, 1);

            bool retryResult = true;
            try
            {
                // The cancel check runs before anything else. A cancelled backup therefore leaves
                // mlngFileRetryCNT and mlngFTPFileRetry unchanged, skips the FTPFileRetryAfter
                // sleep, and never touches the connection.
                if (BackupProgressStatus == "Cancel")
                { return false; }

                // A positive intIntegrityMaxRetry replaces the limit. Otherwise the shared counter
                // is reset, so this call counts as attempt 1 against whatever mlngFTPFileRetry
                // holds. Example: with a limit of 3, calls 1 to 3 log "n out of 3", and call 4
                // logs "3 out of 3" and returns false.
                if (intIntegrityMaxRetry > 0)
                {
                    mlngFTPFileRetry = intIntegrityMaxRetry;
                }
                else
                {
                    mlngFileRetryCNT = 0;
                }
                
                // mlngFileRetryCNT is also raised by CopyofRetryTransferFiletoServer and by nested
                // calls from this method's catch block. The count tested below can therefore
                // include attempts made there whenever intIntegrityMaxRetry is positive and no
                // reset happens.
                mlngFileRetryCNT++;

                // FTPFileRetryAfter is in seconds. For example, 5 blocks the calling thread for
                // 5000 ms, and this happens on every call, the first one included.
                if (FTPFileRetryAfter > 0)
                {
                    System.Threading.Thread.Sleep((FTPFileRetryAfter * 1000));
                }
               
                // After the increment the counter is at least 1 unless it was below zero
                // beforehand, which the decrements in the catch block can cause. The limit check
                // is skipped only in that case.
                if (mlngFileRetryCNT > 0)
                {
                    // A limit of zero or below stops every call that has a positive counter. For
                    // example, with mlngFTPFileRetry = 0 and the counter at 1, the test 1 > 0
                    // holds and the call returns false without uploading.
                    if (mlngFileRetryCNT > mlngFTPFileRetry)
                    {
                        // On an overrun the message prints the limit in both places instead of the
                        // counter, so the log reads "n out of n" however far the counter has gone
                        // past the limit.
                        WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry +
                                                        "  for File = " + sOrgFilename.ToString(), 3, 1);
                        return false;
                    }
                    else
                    {
                        WriteLogFile("Retry Transfer: " + mlngFileRetryCNT +
                                     " out of " + mlngFTPFileRetry +
                                     "  for File = " + sOrgFilename.ToString(), 3, 1);
                    }
                }

                // strNpLog works as the switch for verbose logging throughout this file. Only the
                // exact strings "True" and "Trans" turn on the detailed lines, and the comparison
                // is case-sensitive.
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient().", 0, 1);
                }

                // Connected is read only once. If the connection drops after this check, the Put
                // below throws and control goes to the outer catch, not to the reconnect branch
                // further down.
                if (ftpClnt.Connected)
                {
                    try
                    {
                        // Each call subscribes the handlers again. C# events keep duplicate
                        // subscriptions, so a handler runs once for every time it has been added.
                        // Subscription failures are swallowed so the upload still proceeds.
                        ftpClnt.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(ftpClient_Progress);
                        ftpClnt.Trace += new Dart.PowerTCP.Ftp.SegmentEventHandler(ftpClnt_Trace);
                        ftpClnt.ConnectedChanged += new EventHandler(ftpClnt_ConnectedChanged);
                    }
                    catch(Exception) { }
                    
                    if (strNpLog == "True" || strNpLog == "Trans") { WriteLogFile("Ftp connected.", 0, 1); }

                    // DoCheckRestart is called only when verbose logging is on, and its result is
                    // only written to the log. Nothing in this branch uses it to decide the
                    // Restart setting.
                    if (strNpLog == "True" || strNpLog == "Trans") 
                    { WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Restart Supported : " + DoCheckRestart().ToString(), 0, 1); }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient step 1.", 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> sFile : " + sFile, 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> sSubFolder : " + sSubFolder, 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> sDestFileName : " + sDestFileName, 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> bUsePassive : " + bUsePassive.ToString(), 0, 1);
                    }

                    // Restart is set to true on every attempt, whatever the restart check above
                    // reported.
                    ftpClnt.Restart = true;

                    // A zero or negative Throttle leaves MaxTransferRate at whatever an earlier
                    // call set. ftpClnt is shared, so a limit set by one upload carries over to
                    // the next.
                    if (Throttle > 0) 
                    { ftpClnt.MaxTransferRate = Throttle; }

                    // The upload target is the directory built by AppendFS(sFTPDirectory,
                    // sSubFolder), then sDestFileName, then sFileExt. The size check and the
                    // delete below use the same directory and name without sFileExt.
                    ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);

                    long lngTraXSize = 0;

                    // VerifyServer receives the remote path and 0. Its return value is used only
                    // in the plain inequality below, and no particular value of it is handled
                    // separately.
                    lngTraXSize = VerifyServer((AppendFS(sFTPDirectory, sSubFolder) + sDestFileName), 0);

                    // Any size difference, larger or smaller, starts the handoff. A match returns
                    // true without waiting for the helper.
                    if (lngTraXSize != lngTraPrepSize)
                    {
                        // The numbered "Step" lines trace progress through the handoff and are
                        // written whatever strNpLog holds. A log that stops at a given step shows
                        // which stage was reached.
                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 1", 0, 1);
                        
                        // Delete errors are ignored so the handoff still happens when the copy
                        // cannot be removed. If the connection has dropped, one reconnect is tried
                        // before the delete.
                        try
                        {
                            if (ftpClnt.Connected)
                            {
                                ftpClnt.Delete((AppendFS(sFTPDirectory, sSubFolder) + sDestFileName));
                            }
                            else
                            {
                                if (ConnectHSFTP()) { ftpClnt.Delete((AppendFS(sFTPDirectory, sSubFolder) + sDestFileName)); }
                            }
                        }
                        catch (Exception) { }

                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 2", 0, 1);
                        
                        // The pauses in this handoff are fixed: 1 s before writing, 3 s before
                        // reading IsStarted, 2 s before polling, then 1 s per poll.
                        System.Threading.Thread.Sleep(1000);

                        // The Backup section carries everything the helper needs for the job. The
                        // key named "extension" receives sSubFolder, and "filesize" receives
                        // lngTraPrepSize.
                        TransferLibrary.INIFile INIFile;
                        // The ini path is AppendBS(MDBPath) followed by BCTransfer.ini. The
                        // cleanup and the fallback start of the helper below use the same MDBPath
                        // base, so moving the file means changing every one of these paths.
                        INIFile = new TransferLibrary.INIFile((AppendBS(MDBPath) + "BCTransfer.ini"));
                        // Each value is converted with ToString before it is written. A null
                        // reference in any of these fields throws here, before the helper is
                        // started, and the exception goes to the outer catch.
                        INIFile.IniWriteValue("Backup", "ftpurl", strFTPURL.ToString());
                        INIFile.IniWriteValue("Backup", "port", strFTPPort.ToString());
                        INIFile.IniWriteValue("Backup", "username", sUsername.ToString());
                        INIFile.IniWriteValue("Backup", "password", sPassword.ToString());

                        INIFile.IniWriteValue("Backup", "accountgroup", sAccount.ToString());

                        // "filename" holds the local path passed as sFile, and "storename" holds
                        // the remote name without sFileExt.
                        INIFile.IniWriteValue("Backup", "filename", sFile.ToString());
                        INIFile.IniWriteValue("Backup", "extension", sSubFolder.ToString());
                        INIFile.IniWriteValue("Backup", "storename", sDestFileName.ToString());
                        INIFile.IniWriteValue("Backup", "filesize", lngTraPrepSize.ToString());
                        INIFile.IniWriteValue("Backup", "rcdid", ST_LoginRcdID.ToString());

                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 3", 0, 1);

                        System.Threading.Thread.Sleep(3000);

                        // IsTraStart is an instance field and not a local. The value read here
                        // stays visible to other members of TransferLibrary after this method
                        // returns.
                        IsTraStart = INIFile.IniReadValue("Transfer", "IsStarted");

                        // The helper is started only when the Transfer section does not already
                        // say IsStarted = "True". This avoids a second instance while the file
                        // reports one running. The 3 s pause above comes before this read.
                        if (IsTraStart != "True")
                        {
                            try
                            {
                                // The helper is started without waiting for it to exit, and its
                                // handle is not kept. From here on the only link to it is the ini
                                // file polled below.
                                System.Diagnostics.Process.Start(@"velreVel.exe", "");
                            }
                            catch (Exception ex)
                            {
                                // Only this exact message text makes it retry from MDBPath. Any
                                // other start failure is rethrown, so polling does not begin.
                                if (ex.Message.ToString() == "The system cannot find the file specified")
                                {
                                    // A failure of this second start is not caught locally. It
                                    // leaves through the outer catch, and polling does not begin.
                                    string sBasePath = AppendBS(MDBPath) + "velreVel.exe";
                                    System.Diagnostics.Process.Start(sBasePath, "");
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        
                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 4", 0, 1);

                        System.Threading.Thread.Sleep(2000);

                        // The loop repeats, with a 1 s sleep per pass, until IsTransferCompleted is
                        // "True" and TransferStatus is "Error" or "Completed". Any other combination,
                        // including empty values before the helper writes anything, keeps it
                        // waiting.
                        do 
                        {
                            // All four Transfer values are read fresh on each pass. They are
                            // instance fields, so the values from the last pass stay readable
                            // after the loop ends.
                            IsTraCom = INIFile.IniReadValue("Transfer", "IsTransferCompleted");
                            sTraStat = INIFile.IniReadValue("Transfer", "TransferStatus");
                            sTraByte = INIFile.IniReadValue("Transfer", "TransferredBytes");
                            sTraErrMsg = INIFile.IniReadValue("Transfer", "ErrorMsg");
                            
                            if (!string.IsNullOrEmpty(sTraStat))
                            {
                                // Only the status text "Connecting to Server" changes
                                // ST_ServerStatus. Every other status, including "Completed" and
                                // "Error", leaves ST_ServerStatus as it was.
                                if (sTraStat == "Connecting to Server")
                                { ST_ServerStatus = "Connecting to server..."; }
                            }

                            if (!string.IsNullOrEmpty(sTraByte))
                            {
                                // A TransferredBytes value that does not parse is ignored, and
                                // FTPBytesTransferred keeps its last good value.
                                try { FTPBytesTransferred = Convert.ToInt64(sTraByte); }
                                catch { }
                            }

                            // The sleep comes before the exit test. A helper that has already
                            // written its final status still costs one more second before the loop
                            // ends.
                            System.Threading.Thread.Sleep(1000);

                            // The exit test depends only on the two ini values read above.
                            // BackupProgressStatus is not read inside this loop, so a cancel
                            // request does not end the wait.
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> IsTraCom : " + IsTraCom.ToString(), 0, 1);
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraStat : " + sTraStat.ToString(), 0, 1);
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraByte : " + sTraByte.ToString(), 0, 1);
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraErrMsg : " + sTraErrMsg.ToString(), 0, 1);
                        } while (!(IsTraCom == "True" && (sTraStat == "Error" || sTraStat == "Completed")));

                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 5", 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> Do While End.", 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraStat : " + sTraStat.ToString(), 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> IsTraCom : " + IsTraCom.ToString(), 0, 1);

                        // Only "Completed" and "Error" produce a result here. Any other status
                        // skips both branches and returns false, as the transfer is unconfirmed.
                        if (sTraStat == "Completed")
                        {
                            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 6", 0, 1);
                            
                            // Deleting the file also drops its Transfer section, so a later
                            // handoff cannot read this run's status. A failed delete is ignored.
                            if (System.IO.File.Exists(AppendBS(MDBPath) + "BCTransfer.ini"))
                            {
                                try 
                                {
                                    System.IO.File.Delete(AppendBS(MDBPath) + "BCTransfer.ini");
                                }
                                catch { }
                            }
                            
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> Transfer completed.", 0, 1);
                            
                            return true;
                        }
                        else if (sTraStat == "Error")
                        {
                            // The Error branch also deletes BCTransfer.ini. After this the
                            // helper's ErrorMsg is kept only in the log line written below.
                            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 7", 0, 1);

                            if (System.IO.File.Exists(AppendBS(MDBPath) + "BCTransfer.ini"))
                            {
                                try
                                {
                                    System.IO.File.Delete(AppendBS(MDBPath) + "BCTransfer.ini");
                                }
                                catch { }
                            }
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Re-try failed.", 0, 1);
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient(). Err : " + sTraErrMsg.ToString(), 0, 1);
                            
                            return false;
                        }

                        return false;
                    }
                    else
                    {
                        // On this path BCTransfer.ini is neither written nor deleted, so any file
                        // left by an earlier handoff stays as it was.
                        return true;
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient step 2.", 0, 1);
                    }
                }
                else
                {
                    // This reconnects once through ConnectHSFTP, then runs the same upload, size
                    // check and handoff as the connected branch. Here the outcome is stored in
                    // retryResult instead of being returned at once.
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Ftp is disconnected.", 3, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Trying to reconnect ftp.", 3, 1);

                    // ConnectHSFTP is tried once. A false result ends the call with retryResult
                    // false, with no upload, size check or handoff, and without going through the
                    // catch block.
                    if (ConnectHSFTP())
                    {
                        try
                        {
                            ftpClnt.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(ftpClient_Progress);
                            ftpClnt.Trace += new Dart.PowerTCP.Ftp.SegmentEventHandler(ftpClnt_Trace);
                            ftpClnt.ConnectedChanged += new EventHandler(ftpClnt_ConnectedChanged);
                        }
                        catch (Exception) { }

                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Ftp is re-connected.", 0, 1);
                            // This branch logs bRestartSupported directly, while the connected
                            // branch logs the result of DoCheckRestart().
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Restart Supported : " + bRestartSupported.ToString(), 0, 1);
                        }

                        ftpClnt.Restart = true;

                        if (Throttle > 0) { ftpClnt.MaxTransferRate = Throttle; }

                        // The upload path includes sFileExt and the size check path does not, the
                        // same as in the connected branch.
                        ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);

                        long lngTraXSize = 0;
                        lngTraXSize = VerifyServer((AppendFS(sFTPDirectory, sSubFolder) + sDestFileName), 0);

                        if (lngTraXSize != lngTraPrepSize)
                        {
                            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 1.", 0, 1);

                            try
                            {
                                if (ftpClnt.Connected)
                                {
                                    ftpClnt.Delete((AppendFS(sFTPDirectory, sSubFolder) + sDestFileName));
                                }
                                else
                                {
                                    if (ConnectHSFTP()) { ftpClnt.Delete((AppendFS(sFTPDirectory, sSubFolder) + sDestFileName)); }
                                }
                            }
                            catch (Exception) { }

                            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 2.", 0, 1);

                            System.Threading.Thread.Sleep(1000);

                            TransferLibrary.INIFile INIFile;
                            // These Backup keys and this ini location match the connected branch.
                            // If the keys the helper reads change, both copies have to be updated
                            // together.
                            INIFile = new TransferLibrary.INIFile((AppendBS(MDBPath) + "BCTransfer.ini"));
                            INIFile.IniWriteValue("Backup", "ftpurl", strFTPURL.ToString());
                            INIFile.IniWriteValue("Backup", "port", strFTPPort.ToString());
                            INIFile.IniWriteValue("Backup", "username", sUsername.ToString());
                            INIFile.IniWriteValue("Backup", "password", sPassword.ToString());

                            INIFile.IniWriteValue("Backup", "accountgroup", sAccount.ToString());

                            INIFile.IniWriteValue("Backup", "filename", sFile.ToString());
                            INIFile.IniWriteValue("Backup", "extension", sSubFolder.ToString());
                            INIFile.IniWriteValue("Backup", "storename", sDestFileName.ToString());
                            INIFile.IniWriteValue("Backup", "filesize", lngTraPrepSize.ToString());
                            INIFile.IniWriteValue("Backup", "rcdid", ST_LoginRcdID.ToString());
                            
                            // Here the 3 s pause comes before the Step 3 log line, the reverse of
                            // the connected branch. The delay before IsStarted is read is the same
                            // in both branches.
                            System.Threading.Thread.Sleep(3000);

                            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 3.", 0, 1);

                            IsTraStart = INIFile.IniReadValue("Transfer", "IsStarted");
                            if (IsTraStart != "True")
                            {
                                try
                                {
                                    System.Diagnostics.Process.Start(@"velreVel.exe", "");
                                }
                                catch (Exception ex)
                                {
                                    if (ex.Message.ToString() == "The system cannot find the file specified")
                                    {
                                        string sBasePath = AppendBS(MDBPath) + "velreVel.exe";
                                        System.Diagnostics.Process.Start(sBasePath, "");
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                            // As in the connected branch, the helper gets 2 s after it is started
                            // before the first poll of the Transfer section.
                            System.Threading.Thread.Sleep(2000);

                            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 4.", 0, 1);

                            do 
                            {
                                IsTraCom = INIFile.IniReadValue("Transfer", "IsTransferCompleted");
                                sTraStat = INIFile.IniReadValue("Transfer", "TransferStatus");
                                sTraByte = INIFile.IniReadValue("Transfer", "TransferredBytes");
                                sTraErrMsg = INIFile.IniReadValue("Transfer", "ErrorMsg");

                                if (!string.IsNullOrEmpty(sTraStat))
                                {
                                    if (sTraStat == "Connecting to Server")
                                    { ST_ServerStatus = "Connecting to server..."; }
                                }

                                if (!string.IsNullOrEmpty(sTraByte))
                                {
                                    try { FTPBytesTransferred = Convert.ToInt64(sTraByte); }
                                    catch { }
                                }
                                
                                System.Threading.Thread.Sleep(1000);

                                WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> IsTraCom : " + IsTraCom.ToString(), 0, 1);
                                WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraStat : " + sTraStat.ToString(), 0, 1);
                                WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraByte : " + sTraByte.ToString(), 0, 1);
                                WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraErrMsg : " + sTraErrMsg.ToString(), 0, 1);
                            } while (!(IsTraCom == "True" && (sTraStat == "Error" || sTraStat == "Completed")));

                            WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 5.", 0, 1);
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> Do While End.", 0, 1);
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> sTraStat : " + sTraStat.ToString(), 0, 1);
                            WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> IsTraCom : " + IsTraCom.ToString(), 0, 1);

                            if (sTraStat == "Completed")
                            {
                                WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 6.", 0, 1);

                                if (System.IO.File.Exists(AppendBS(MDBPath) + "BCTransfer.ini"))
                                {
                                    try
                                    {
                                        System.IO.File.Delete(AppendBS(MDBPath) + "BCTransfer.ini");
                                    }
                                    catch { }
                                }

                                WriteLogFile("RetryIntegrityFailedFileswithOldClient. " + "--> Transfer completed.", 0, 1);
                                // retryResult is only recorded here. The method goes on to the
                                // final return after the else branches, without any further step.
                                retryResult = true;
                            }
                            else if (sTraStat == "Error")
                            {
                                WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 7.", 0, 1);

                                if (System.IO.File.Exists(AppendBS(MDBPath) + "BCTransfer.ini"))
                                {
                                    try
                                    {
                                        System.IO.File.Delete(AppendBS(MDBPath) + "BCTransfer.ini");
                                    }
                                    catch { }
                                }

                                WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Re-try failed.", 0, 1);
                                WriteLogFile("RetryIntegrityFailedFileswithOldClient(). Err : " + sTraErrMsg.ToString(), 0, 1);
                                retryResult = false;
                            }
                            else
                            {
                                retryResult = false;
                            }
                        }
                        else
                        {
                            // Matching sizes leave BCTransfer.ini untouched in this branch as
                            // well, and the helper is not started.
                            retryResult = true;
                        }                                              
                    }
                    else
                    {
                        // No upload was attempted on this path, so the log names the local file
                        // rather than a remote path.
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "--> Re-try failed.", 0, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient(). " + "File : " + sFile.ToString(), 0, 1);
                        retryResult = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The cancel check comes first so a cancelled backup never goes into another
                // attempt.
                if (BackupProgressStatus == "Cancel")
                { return false; }
                
                // The limit here is FTPFileRetry, while the check at the top of the method uses
                // mlngFTPFileRetry. The nested call runs before the error is classified, so the
                // counter changes below apply after that call has returned.
                if (mlngFileRetryCNT < FTPFileRetry)
                {
                    // The nested call goes to RetryIntegrityFailedFileswithOldClient with the same
                    // arguments. Its result becomes this call's result whatever the message checks
                    // below go on to do.
                    retryResult = RetryIntegrityFailedFileswithOldClient(sFile, sSubFolder, sDestFileName,
                                                            Throttle, Timeout, sOrgFilename, lngTraPrepSize);

                    // Errors are matched by substring of the message. Data-connection and
                    // dropped-connection messages take one back off the shared counter, so they do
                    // not use up an attempt. The three connection-loss messages also log out.
                    if (ex.Message.ToString().Contains("150 Opening Binary mode data connection"))
                    {
                        // Example: the counter is 1 when the error happens, the nested call raises
                        // it to 2, and this line brings it back to 1. The nested attempt is then
                        // not counted against the limit.
                        mlngFileRetryCNT--;
                    }
                    else if (ex.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        mlngFileRetryCNT--;
                        // Logout runs only after the nested call has returned, so that call runs
                        // before the logout takes effect.
                        Logout();
                    }
                    else if (ex.Message.ToString().Contains("A connection attempt failed"))
                    {
                        mlngFileRetryCNT--;
                        Logout();
                    }
                    else if (ex.Message.ToString().Contains("An existing connection was forcibly closed"))
                    {
                        mlngFileRetryCNT--;
                        Logout();
                    }
                    else if (ex.Message.ToString().Contains("Request: PASV"))
                    {
                        // For a PASV request failure, PASV is sent again on the existing control
                        // connection instead of logging out.
                        ftpClnt.SendCommand("PASV");
                        // In this branch PASV is sent before the decrement, so if SendCommand
                        // throws, the counter keeps its value and the exception leaves the method.
                        mlngFileRetryCNT--;
                    }
                    else
                    {
                        // Errors that match none of the messages are only logged. The counter
                        // stays where the nested call left it.
                        if (mlngFileRetryCNT > 0)
                        {
                            if (mlngFileRetryCNT > mlngFTPFileRetry)
                            {
                                WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry +
                                            "  for File = " + sOrgFilename.ToString(), 3, 0);
                            }
                            else
                            {
                                WriteLogFile("Retry Transfer: " + mlngFileRetryCNT +
                                            " out of " + mlngFTPFileRetry +
                                            "  for File = " + sOrgFilename.ToString(), 3, 0);
                            }
                        }
                    }
                }
                else
                {
                    // The retry limit has been reached, so the result is false. Errors are
                    // classified as above. Unmatched errors are logged with the full exception
                    // only when the counter is above zero.
                    retryResult = false;

                    // No nested call runs on this path, so the decrements only lower the counter
                    // for later calls. Example: with FTPFileRetry = 3 and the counter at 3, a "150
                    // Opening Binary mode data connection" error leaves 2, so the next call's
                    // increment brings it back to 3.
                    if (ex.Message.ToString().Contains("150 Opening Binary mode data connection"))
                    {
                        mlngFileRetryCNT--;
                    }
                    else if (ex.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        mlngFileRetryCNT--;
                        Logout();
                    }
                    else if (ex.Message.ToString().Contains("A connection attempt failed"))
                    {
                        mlngFileRetryCNT--;
                        Logout();
                    }
                    else if (ex.Message.ToString().Contains("An existing connection was forcibly closed"))
                    {
                        mlngFileRetryCNT--;
                        Logout();
                    }
                    else if (ex.Message.ToString().Contains("Request: PASV"))
                    {
                        mlngFileRetryCNT--;
                        // Here the counter is lowered before PASV is sent. An exception from
                        // SendCommand is not caught and leaves the method.
                        ftpClnt.SendCommand("PASV");
                    }
                    else
                    {
                        if (mlngFileRetryCNT > 0)
                        {
                            if (mlngFileRetryCNT > mlngFTPFileRetry)
                            {
                                WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry +
                                            "  for File = " + sOrgFilename.ToString(), 0, 0);
                            }
                            else
                            {
                                WriteLogFile("Retry Transfer: " + mlngFileRetryCNT + " out of " + mlngFTPFileRetry +
                                            "  for File = " + sOrgFilename.ToString(), 0, 0);
                            }
                            // Only this limit-reached path writes the full exception, which
                            // includes its stack trace, and only when the counter is above zero.
                            WriteLogFile("FILE NOT TRANSFERRED. FILE NAME = " + sOrgFilename.ToString() + " REASON: " + ex.ToString(), 0, 0);
                        }
                    }
                }
            }

            return retryResult;
        }


        /// <summary>
        /// A single Put to AppendBS(sSubFolder) + sDestFileName with no size check. It returns true
        /// as soon as Put returns without throwing. Failures are sorted by message text into append
        /// retries, RetryTransferFiletoServer, or false.
        /// </summary>
        private bool CopyofTransferFiletoServer(string sFile, string sSubFolder, string sDestFileName,
                                int Throttle, int Timeout, string sOrgFilename)
        {
            // The log lines in this method carry the name TransferFiletoServer, not this method's
            // own name, so its entries cannot be told apart from that method's by text alone.
            if (strNpLog == "True" || strNpLog == "Trans") { WriteLogFile("Calling TransferFiletoServer().", 0, 1); }

            try
            {
                // These subscriptions are outside the main try and run before the connection
                // check, on every call, including calls that end in an early false.
                ftpClnt.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(ftpClient_Progress);
                ftpClnt.Trace += new Dart.PowerTCP.Ftp.SegmentEventHandler(ftpClnt_Trace);
                ftpClnt.ConnectedChanged += new EventHandler(ftpClnt_ConnectedChanged);
            }
            catch (Exception) { }

            try
            {
                // Any exception in this branch, from the property settings or from Put, goes to
                // the outer catch, which sorts it by message text.
                if (ftpClnt.Connected)
                {
                    if (strNpLog == "True" || strNpLog == "Trans") { WriteLogFile("Ftp connected.", 0, 1); }

                    if (strNpLog == "True" || strNpLog == "Trans") 
                    {
                        WriteLogFile("TransferFiletoServer step 1.", 0, 1);
                        WriteLogFile("TransferFiletoServer(). " + "--> sFile : " + sFile, 0, 1);
                        WriteLogFile("TransferFiletoServer(). " + "--> sSubFolder : " + sSubFolder, 0, 1);
                        WriteLogFile("TransferFiletoServer(). " + "--> sDestFileName : " + sDestFileName, 0, 1);
                    }
                                        
                    // Throttle and Timeout are applied only when positive. Zero or a negative
                    // value leaves whatever the client already has.
                    if (Throttle > 0) { ftpClnt.MaxTransferRate = Throttle; }
                    if (Timeout > 0) { ftpClnt.Timeout = Timeout; }

                    // Passive is set from bUsePassive on every call, so a change to that field
                    // takes effect on the next upload.
                    ftpClnt.Passive = bUsePassive;

                    // ftpClnt keeps StoreType between calls, and the recovery paths below leave it
                    // at FtpAppend. Every Put in this method therefore sets the mode first.
                    ftpClnt.StoreType = Dart.PowerTCP.Ftp.StoreType.FtpPut;
                    // The remote path here is AppendBS(sSubFolder) + sDestFileName. Unlike the
                    // integrity retry method, it has no sFTPDirectory prefix and no sFileExt.
                    ftpClnt.Put(sFile, AppendBS(sSubFolder) + sDestFileName);
                    
                    if (strNpLog == "True" || strNpLog == "Trans") { WriteLogFile("TransferFiletoServer step 2.", 0, 1); }
                    
                    return true;
                }
                else
                {
                    WriteLogFile("TransferFiletoServer(). " + "--> Ftp is disconnected.", 0, 1);
                    WriteLogFile("TransferFiletoServer(). " + "--> Trying to reconnect ftp.", 0, 1);

                    // The reconnect path has its own try. A failed Put after reconnecting returns
                    // false directly and never reaches the message sorting in the outer catch.
                    if (ConnectHSFTP())
                    {
                        WriteLogFile("TransferFiletoServer(). " + "--> Ftp is re-connected.", 0, 1);
                        try
                        {
                            if (Throttle > 0) { ftpClnt.MaxTransferRate = Throttle; }
                            if (Timeout > 0) { ftpClnt.Timeout = Timeout; }

                            ftpClnt.Passive = bUsePassive;
                            ftpClnt.StoreType = Dart.PowerTCP.Ftp.StoreType.FtpPut;
                            ftpClnt.Put(sFile, AppendBS(sSubFolder) + sDestFileName);
                            return true;
                        }
                        catch (Exception consftpClntPut)
                        { 
                            WriteLogFile("Excp(TransferFiletoServer()).. Ex -- " + consftpClntPut.Message.ToString(), 0, 1);
                            WriteLogFile("TransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                    else
                    {
                        WriteLogFile("TransferFiletoServer(). " + "--> Re-try failed.", 0, 1);
                        WriteLogFile("TransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                        return false;
                    }
                }
            }
            catch (Exception excp)
            {
                // Done before the message checks, so every recovery path below starts its progress
                // count from zero.
                FTPBytesTransferred = 0; //Reset ftp transferred byte to 0.
                WriteLogFile("Excp(TransferFiletoServer()). Ex -- " + excp.Message.ToString(), 0, 1);
                
                WriteLogFile("TransferFiletoServer(). " + "--> sFile : " + sFile, 0, 1);
                WriteLogFile("TransferFiletoServer(). " + "--> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("TransferFiletoServer(). " + "--> sDestFileName : " + sDestFileName, 0, 1);
                WriteLogFile("TransferFiletoServer(). " + "--> Th.e : " + Throttle, 0, 1);
                WriteLogFile("TransferFiletoServer(). " + "--> T.ot : " + Timeout, 0, 1);

                // These two socket failures are matched against the whole message, so any change
                // in wording sends them to the later branches.
                if (excp.Message.ToString() == "Send failed at the Socket Level.  The Socket may have been closed abruptly or timed out." ||
                    excp.Message.ToString() == "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")
                {   
                    // DisConnectFTP runs only when Connected is true. The test below reads
                    // Connected again after that call, so which branch follows depends on the
                    // state DisConnectFTP leaves behind.
                    if  (ftpClnt.Connected) { DisConnectFTP(); }
                    
                    // If the session is still connected, the append runs on it. Otherwise one
                    // reconnect is tried first and the whole file is sent again with a plain Put.
                    if (ftpClnt.Connected) 
                    {
                        WriteLogFile("TransferFiletoServer(). " + "--> ftpClnt.Connected = True", 0, 1);
                        
                        try
                        {
                            ftpClnt.StoreType = Dart.PowerTCP.Ftp.StoreType.FtpAppend;
                            // This append has its own try. A second failure returns false instead
                            // of starting another round of recovery.
                            ftpClnt.Put(sFile, AppendBS(sSubFolder) + sDestFileName);
                            return true;
                        }
                        catch (Exception excpFtpAppend)
                        {
                            WriteLogFile("Excp(TransferFiletoServer()). Ex -- " + excpFtpAppend.Message.ToString(), 0, 1);
                            WriteLogFile("TransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                    else
                    {
                        WriteLogFile("TransferFiletoServer(). " + "--> Ftp is disconnected.", 0, 1);
                        WriteLogFile("TransferFiletoServer(). " + "--> Trying to reconnect ftp.", 0, 1);
                        
                        // A failed reconnect and a failed Put after it both return false. Neither
                        // changes mlngFileRetryCNT, which this method never touches.
                        if (ConnectHSFTP())
                        {
                            WriteLogFile("TransferFiletoServer(). " + "--> Ftp is re-connected.", 0, 1);
                            
                            try
                            {
                                ftpClnt.StoreType = Dart.PowerTCP.Ftp.StoreType.FtpPut;
                                ftpClnt.Put(sFile, AppendBS(sSubFolder) + sDestFileName);
                                return true;
                            }
                            catch (Exception excpFtpAppend)
                            {
                                WriteLogFile("Excp(TransferFiletoServer()). Ex -- " + excpFtpAppend.Message.ToString(), 0, 1);
                                WriteLogFile("TransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                                return false;
                            }

                        }
                        else
                        {
                            WriteLogFile("TransferFiletoServer(). " + "--> Re-try failed.", 0, 1);
                            WriteLogFile("TransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                }
                else if (excp.Message.ToString().Replace(".", "").Trim() == "Operation in progress")
                {
                    // The test above removes every full stop and trims, so "Operation in progress"
                    // matches with or without a trailing dot. The comparison is still
                    // case-sensitive.
                    try
                    {
                        // The append runs on the current connection with no Connected check and no
                        // reconnect first.
                        ftpClnt.StoreType = Dart.PowerTCP.Ftp.StoreType.FtpAppend;
                        WriteLogFile("TransferFiletoServer(). Retry the file again. Filename : " + sFile.ToString(), 0, 1);
                        ftpClnt.Put(sFile, AppendBS(sSubFolder) + sDestFileName);
                        return true;
                    }
                    catch (Exception execpFtpPut)
                    {
                        WriteLogFile("Excp(TransferFiletoServer()). Ex -- " + execpFtpPut.Message.ToString(), 0, 1);
                        WriteLogFile("TransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                        return false;
                    }
                }
                else if (excp.Message.ToString().ToLower().Trim() == "control connection unexpectedly closed" ||
                        excp.Message.ToString().Replace(".", "").Trim() == "An existing connection was forcibly closed by the remote host")
                {
                    // The two messages are matched differently: the first is lowercased and
                    // trimmed, the second has its full stops removed and is trimmed. Both go to
                    // RetryTransferFiletoServer, whose result becomes this method's result, with
                    // extra log lines when it is false.
                    if (RetryTransferFiletoServer(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename))
                    {
                        return true;
                    }
                    else
                    {
                        WriteLogFile("TransferFiletoServer(). " + "--> Re-try failed.", 0, 1);
                        WriteLogFile("TransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                        return false;
                    }
                }
                else
                { return false; }

            } //-- Catch End
        }


        /// <summary>
        /// Each call raises the shared mlngFileRetryCNT, and this method never resets it, so the
        /// limit applies across calls until something else resets the counter. Example: with
        /// FTPFileRetry = 3, a failure at count 1 or 2 calls RetryTransferFiletoServer, and a
        /// failure at count 3 returns false.
        /// </summary>
        private bool CopyofRetryTransferFiletoServer(string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename)
        {
            // Handlers are subscribed on every call, before the counter changes, and that includes
            // nested retries started from the catch block below.
            try
            {
                ftpClnt.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(ftpClient_Progress);
                ftpClnt.Trace += new Dart.PowerTCP.Ftp.SegmentEventHandler(ftpClnt_Trace);
                ftpClnt.ConnectedChanged += new EventHandler(ftpClnt_ConnectedChanged);
            }
            catch (Exception)
            {
            }
           
            // retryResult stays true whenever the Put in either branch returns without throwing.
            // Only a failed reconnect or the catch block sets it to false.
            bool retryResult = true;
            try
            {                
                // The increment happens inside the try but before any network call, so an attempt
                // that fails on its first connection step still counts.
                mlngFileRetryCNT++;
                
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryTransferFiletoServer().", 0, 1);
                }

                if (ftpClnt.Connected)
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connected.", 0, 1);
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryTransferFiletoServer step 1.", 0, 1);

                        WriteLogFile("RetryTransferFiletoServer(). " + "--> sFile : " + sFile, 0, 1);
                        WriteLogFile("RetryTransferFiletoServer(). " + "--> sSubFolder : " + sSubFolder, 0, 1);
                        WriteLogFile("RetryTransferFiletoServer(). " + "--> sDestFileName : " + sDestFileName, 0, 1);
                    }

                    if (Throttle > 0) { ftpClnt.MaxTransferRate = Throttle; }
                    if (Timeout > 0) { ftpClnt.Timeout = Timeout; }

                    // Passive mode is set from bUsePassive before every Put, because a reconnect
                    // may have produced a client with a different setting.
                    ftpClnt.Passive = bUsePassive;
                    ftpClnt.StoreType = Dart.PowerTCP.Ftp.StoreType.FtpPut;
                    ftpClnt.Put(sFile, AppendBS(sSubFolder) + sDestFileName);
                    
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryTransferFiletoServer step 2.", 0, 1);
                    }
                }
                else
                {
                    WriteLogFile("RetryTransferFiletoServer(). " + "--> Ftp is disconnected.", 0, 1);
                    WriteLogFile("RetryTransferFiletoServer(). " + "--> Trying to reconnect ftp.", 0, 1);

                    // A false result from ConnectHSFTP returns false without going through the
                    // catch. A failed reconnect therefore does not start another retry, while an
                    // exception does.
                    if (ConnectHSFTP())
                    {
                        WriteLogFile("RetryTransferFiletoServer(). " + "--> Ftp is re-connected.", 0, 1);
                                                
                        if (Throttle > 0) { ftpClnt.MaxTransferRate = Throttle; }
                        if (Timeout > 0) { ftpClnt.Timeout = Timeout; }

                        ftpClnt.Passive = bUsePassive;
                        ftpClnt.StoreType = Dart.PowerTCP.Ftp.StoreType.FtpPut;
                        ftpClnt.Put(sFile, AppendBS(sSubFolder) + sDestFileName);
                    }
                    else
                    {
                        WriteLogFile("RetryTransferFiletoServer(). " + "--> Re-try failed.", 0, 1);
                        WriteLogFile("RetryTransferFiletoServer(). " + "File : " + sFile.ToString(), 0, 1);
                        retryResult = false;
                    }
                }
            }
            catch (Exception)
            {
                // The comparison is strict. If the counter started at 0, a limit of 1 makes the
                // first failure return false at once: 1 < 1 does not hold.
                if (mlngFileRetryCNT < FTPFileRetry)
                {
                    // The exception itself is discarded. The retry runs for every error type, and
                    // nothing about the failure is logged in this method.
                    retryResult = RetryTransferFiletoServer(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename);
                }
                else
                {
                    retryResult = false;
                }
            }

            return retryResult;
        }//-- End
    }
}
