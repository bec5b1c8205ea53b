/*
 * Uploads one prepared file to the FTP server through the shared ftpClnt client, and keeps trying
 * when the upload fails or the uploaded size is wrong. TransferFiletoServer makes the first Put
 * and, when it throws, hands over to RetryTransferFiletoServer, which recurses from its catch
 * block. RetryIntegrityFailedFiles repeats the upload until VerifyServer reports lngTraPrepSize.
 * RetryIntegrityFailedFileswithOldClient instead writes the job into BCTransfer.ini, starts
 * velreVel.exe and polls that file until the process ends. The two recursive retry methods share
 * the counter field mlngFileRetryCNT, stop at FTPFileRetry, and sleep FTPFileRetryAfter seconds
 * before each try. The three upload methods return false when they find BackupProgressStatus set
 * to Cancel, while the helper path writes the cancel into the INI file and stops polling.
 */
using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.Windows.Forms;
using Xceed.Zip;
using Xceed.FileSystem;
using Dart.PowerTCP.Ftp;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Data.SqlClient;
using System.Windows.Forms.VisualStyles;
using System.Threading;

using System.IO.Compression;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Makes the first upload attempt for one file and returns true once Put finishes without
        /// an exception. A disconnected client gets one reconnect through ConnectHSFTP. A failure
        /// in that reconnect branch returns false and never enters the retry chain; only an
        /// exception from the connected branch reaches the outer catch and
        /// RetryTransferFiletoServer.
        /// </summary>
        private bool TransferFiletoServer(string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename, long lngTraPrepSize)
        {

            // Diagnostic lines are gated on strNpLog being exactly "True" or "Trans". The
            // comparison is case-sensitive, so a value such as "true" turns them off. Lines
            // written outside such checks, like the reconnect messages further down, are written
            // whatever strNpLog holds.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling TransferFiletoServer().", (int)eLoggingPriority.ltMEDIUM, 1);
                WriteLogFile("TransferFiletoServer(). --> Restart Supported : " + bRestartSupported, (int)eLoggingPriority.ltMEDIUM, 1);
            }
            // A cancel requested before the upload starts returns false at once, before any
            // handler is attached or the connection is touched.
            if (BackupProgressStatus == "Cancel")
            {
                return false;
            }
            try
            {
                // Progress, Trace and ConnectedChanged are wired to this class's handlers before
                // Put, so events raised during the transfer reach them. An exception while
                // attaching is ignored and the upload still goes ahead.
                ftpClnt.Progress += new FtpProgressEventHandler(ftpClient_Progress);
                ftpClnt.Trace += new SegmentEventHandler(ftpClnt_Trace);
                ftpClnt.ConnectedChanged += ftpClnt_ConnectedChanged;
            }
            catch (Exception exp)
            { }

            try
            {
                // Connected is checked before the upload. An open session is used as it is, while
                // a closed one takes the reconnect branch below.
                if (ftpClnt.Connected)
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connected.", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("TransferFiletoServer step 1.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). --> sFile : " + sFile, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). --> sSubFolder : " + sSubFolder, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). --> sDestFileName : " + sDestFileName, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). --> bUsePassive : " + bUsePassive, (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                    // Restart is set on every attempt, but the rate limit is set only when
                    // Throttle is positive. A Throttle of 0 or less leaves MaxTransferRate as it
                    // already stands on the shared client, which may be a value set by an earlier
                    // call.
                    ftpClnt.Restart = true;
                    if (Throttle > 0)
                    {
                        ftpClnt.MaxTransferRate = Throttle;
                    }
                    // The remote path is AppendFS of sFTPDirectory and sSubFolder, followed by
                    // sDestFileName and then sFileExt. Any exception from Put goes to the outer
                    // catch, which decides whether to enter the retry chain.
                    ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("TransferFiletoServer step 2.", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                    // Reaching this line means Put returned without throwing. No size check is
                    // made in this method.
                    return true;
                }
                else
                {
                    // These two lines are written whatever strNpLog holds, unlike the gated
                    // diagnostics above.
                    WriteLogFile("TransferFiletoServer(). --> Ftp is disconnected.", (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("TransferFiletoServer(). --> Trying to reconnect ftp.", (int)eLoggingPriority.ltMEDIUM, 1);
                    // A failed reconnect returns false at once, with no pause and no retry.
                    if (ConnectHSFTP() == true)
                    {
                        WriteLogFile("TransferFiletoServer(). --> Ftp is re-connected.", (int)eLoggingPriority.ltMEDIUM, 1);
                        // This inner try catches a failure of the upload after a reconnect, so
                        // such a failure logs and returns false instead of reaching the outer
                        // catch and its retry.
                        try
                        {
                            ftpClnt.Restart = true;
                            if (Throttle > 0)
                            {
                                ftpClnt.MaxTransferRate = Throttle;
                            }
                            ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);
                            return true;
                        }
                        catch (Exception Ex)
                        {
                            WriteLogFile("Excp(TransferFiletoServer()).. Ex -- " + Ex.Message.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                            WriteLogFile("TransferFiletoServer(). File : " + sFile.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                            return false;
                        }
                    }
                    else
                    {
                        WriteLogFile("TransferFiletoServer(). --> Re-try failed.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). File : " + sFile.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text decides the follow-up. A message containing the 150
                // data-connection reply skips the whole classification but still falls through to
                // the retry below. For the other messages, a PASV request text sends PASV on the
                // control connection, and the two connection-failure texts call Logout.
                if (!ex.Message.ToString().Contains("150 Opening Binary mode data connection"))
                {
                    if (ex.Message.ToString().Contains("Request: PASV"))
                    {
                        // SendCommand runs inside the catch block, so an exception it throws
                        // leaves this method and never reaches the retry call.
                        ftpClnt.SendCommand("PASV");
                    }
                    else if (ex.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        Logout();
                    }
                    else if (ex.Message.ToString().Contains("A connection attempt failed"))
                    {
                        Logout();
                    }
                    else
                   if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Excp(TransferFiletoServer()). Ex -- " + ex.Message.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). --> sFile : " + sFile, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). --> sSubFolder : " + sSubFolder, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). --> sDestFileName : " + sDestFileName, (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                }
                // Cancellation is checked again after the failure. Every other outcome, including
                // the 150 case, goes to RetryTransferFiletoServer, and its result becomes this
                // method's result.
                if (BackupProgressStatus == "Cancel")
                {
                    return false;
                }
                else
                {
                    // lngTraPrepSize is not passed on. The retry chain only repeats the upload and
                    // does not compare sizes.
                    if (RetryTransferFiletoServer(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename) == true)
                    { return true; }
                    else
                    {
                        WriteLogFile("TransferFiletoServer(). --> Re-try failed.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("TransferFiletoServer(). File : " + sFile.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the upload for one file, counting attempts in the field mlngFileRetryCNT and
        /// recursing from its catch block. It stops when Put succeeds, the count reaches
        /// FTPFileRetry, a reconnect fails or the backup is cancelled. Because the counter is a
        /// field, it carries over between calls and between nested calls, and this method never
        /// sets it back to zero. Example with FTPFileRetry 3 and a count of 0 on entry: three
        /// entries raise it to 1, 2 and 3. If Put throws each time, the third entry fails the test
        /// 3 &lt; 3, and false goes back up the chain.
        /// </summary>
        private bool RetryTransferFiletoServer(string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename)
        {
            // Cancel is checked on entry, so a cancel between nested attempts ends the chain with
            // false before the counter is raised.
            if (BackupProgressStatus == "Cancel")
            {
                return false;
            }
            // Stays true unless the retry limit is reached in the catch block, a nested attempt
            // fails, or the reconnect in the else branch below fails.
            bool bSuccessfulComplete = true;
            try
            {
                // The count is raised before the pause and before the attempt, so the first call
                // from TransferFiletoServer logs as attempt 1.
                mlngFileRetryCNT = mlngFileRetryCNT + 1;
                // FTPFileRetryAfter is in seconds; a value of 5 gives Thread.Sleep(5000). The wait
                // blocks the calling thread and is not cut short by a cancel, which is seen only
                // at the next check.
                if (FTPFileRetryAfter > 0)
                {
                    Thread.Sleep(FTPFileRetryAfter * 1000);
                }
                // The log shows the count against mlngFTPFileRetry, capped at the limit. With
                // mlngFTPFileRetry 3 and a count of 5, the line reads 3 out of 3. The stop test in
                // the catch block uses FTPFileRetry, a different field, so the two numbers need
                // not agree.
                if (mlngFileRetryCNT > 0)
                {
                    if (mlngFileRetryCNT > mlngFTPFileRetry)
                    {
                        WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry + "  for File = "
                            + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 1);
                    }
                    else
                    {
                        WriteLogFile("Retry Transfer: " + mlngFileRetryCNT + " out of " + mlngFTPFileRetry + "  for File = "
                            + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 1);
                    }
                }
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryTransferFiletoServer().", (int)eLoggingPriority.ltMEDIUM, 1);
                }
                // This branch mirrors the connected path of TransferFiletoServer. A successful Put
                // leaves bSuccessfulComplete true.
                if (ftpClnt.Connected)
                {
                    try
                    {
                        // Handlers are attached again on each attempt, and exceptions from
                        // attaching are ignored.
                        ftpClnt.Progress += new FtpProgressEventHandler(ftpClient_Progress);
                        ftpClnt.Trace += new SegmentEventHandler(ftpClnt_Trace);
                        ftpClnt.ConnectedChanged += ftpClnt_ConnectedChanged;
                    }
                    catch (Exception exp)
                    { }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connected.", (int)eLoggingPriority.ltMEDIUM, 1);
                        // DoCheckRestart is called only to build this log line, and only when
                        // strNpLog enables logging.
                        WriteLogFile("RetryTransferFiletoServer(). --> Restart Supported : " + DoCheckRestart(), (int)eLoggingPriority.ltMEDIUM, 1);
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryTransferFiletoServer step 1.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryTransferFiletoServer(). --> sFile : " + sFile, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryTransferFiletoServer(). --> sSubFolder : " + sSubFolder, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryTransferFiletoServer(). --> sDestFileName : " + sDestFileName, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryTransferFiletoServer(). --> bUsePassive : " + bUsePassive, (int)eLoggingPriority.ltMEDIUM, 1);

                    }
                    // The upload uses the same settings as the first attempt: Restart is on, and
                    // MaxTransferRate is set only for a positive Throttle.
                    ftpClnt.Restart = true;
                    if (Throttle > 0)
                    {
                        ftpClnt.MaxTransferRate = Throttle;
                    }
                    // An exception here goes to the outer catch of this method, which decides
                    // whether to recurse.
                    ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryTransferFiletoServer step 2.", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                }
                else
                {

                    WriteLogFile("RetryTransferFiletoServer(). --> Ftp is disconnected.", (int)eLoggingPriority.ltWRITETOFILE, 1);
                    WriteLogFile("RetryTransferFiletoServer(). --> Trying to reconnect ftp.", (int)eLoggingPriority.ltWRITETOFILE, 1);
                    // Only a failed ConnectHSFTP sets the result to false here, and no further
                    // retry follows. An exception from the Put below goes to the catch block like
                    // any other failure.
                    if (ConnectHSFTP() == true)
                    {
                        try
                        {
                            ftpClnt.Progress += new FtpProgressEventHandler(ftpClient_Progress);
                            ftpClnt.Trace += new SegmentEventHandler(ftpClnt_Trace);
                            ftpClnt.ConnectedChanged += ftpClnt_ConnectedChanged;
                        }
                        catch (Exception exp)
                        { }
                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("RetryTransferFiletoServer(). --> Ftp is re-connected.", (int)eLoggingPriority.ltMEDIUM, 1);
                            // Here the logged restart flag is the field bRestartSupported, not a
                            // fresh DoCheckRestart call as in the connected branch.
                            WriteLogFile("RetryTransferFiletoServer(). --> Restart Supported : " + bRestartSupported, (int)eLoggingPriority.ltMEDIUM, 1);
                        }
                        ftpClnt.Restart = true;
                        if (Throttle > 0)
                        {
                            ftpClnt.MaxTransferRate = Throttle;
                        }
                        ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);
                    }
                    else
                    {
                        WriteLogFile("RetryTransferFiletoServer(). --> Re-try failed.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryTransferFiletoServer(). File : " + sFile.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                        bSuccessfulComplete = false;
                    }
                }
            }
            catch (Exception exp)
            {
                // A cancel seen after a failure returns false without touching the counter.
                if (BackupProgressStatus == "Cancel")
                {
                    return false;
                }
                // The recursion stops when mlngFileRetryCNT is no longer below FTPFileRetry.
                // Example with FTPFileRetry 3: counts 1 and 2 recurse, and at 3 the else branch
                // sets the result to false.
                if (mlngFileRetryCNT < FTPFileRetry)
                {
                    // The nested attempt runs before the counter is adjusted below. Its result
                    // becomes the result of this call.
                    bSuccessfulComplete = RetryTransferFiletoServer(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename);
                    // The message checks are case-sensitive substring tests, and only the first
                    // match acts. Each connection-type message gives back one count after the
                    // nested attempt returns. For example, a Control connection unexpectedly
                    // closed failure at counts 1, 2 and 3 unwinds to 2, 1 and 0 as the calls
                    // return. A chain of other errors would leave the field at 3.
                    if (exp.Message.ToString().Contains("150 Opening Binary mode data connection"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                    }
                    else if (exp.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        // Logout comes after the nested attempt, so it runs only once the retry
                        // chain below this call has finished.
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("A connection attempt failed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("An existing connection was forcibly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("Request: PASV"))
                    {
                        // In this branch PASV is sent before the count is given back. An exception
                        // from SendCommand therefore leaves the catch with the count unchanged and
                        // propagates to the caller.
                        ftpClnt.SendCommand("PASV");
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                    }
                    else if (mlngFileRetryCNT > 0)
                    {

                        if (mlngFileRetryCNT > mlngFTPFileRetry)
                        {
                            WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry + "  for File = "
                                + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 0);
                        }
                        else
                        {
                            WriteLogFile("Retry Transfer: " + mlngFileRetryCNT + " out of " + mlngFTPFileRetry + "  for File = "
                                + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 0);
                        }
                    }
                }
                else
                {
                    // At the limit the result is false whatever the message. The same message
                    // rules still give back one count and call Logout or send PASV.
                    bSuccessfulComplete = false;
                    if (exp.Message.ToString().Contains("150 Opening Binary mode data connection"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                    }
                    else if (exp.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("A connection attempt failed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("An existing connection was forcibly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("Request: PASV"))
                    {
                        // Here the count is given back before PASV is sent, the reverse of the
                        // order in the branch above.
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        ftpClnt.SendCommand("PASV");
                    }
                    else if (mlngFileRetryCNT > 0)
                    {
                        // At the limit the attempt line is logged at ltMEDIUM rather than
                        // ltWRITETOFILE.
                        if (mlngFileRetryCNT > mlngFTPFileRetry)
                        {
                            WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry + "  for File = "
                                + sOrgFilename.ToString(), (int)eLoggingPriority.ltMEDIUM, 0);
                        }
                        else
                        {
                            WriteLogFile("Retry Transfer: " + mlngFileRetryCNT + " out of " + mlngFTPFileRetry + "  for File = "
                                + sOrgFilename.ToString(), (int)eLoggingPriority.ltMEDIUM, 0);
                        }
                    }
                }
            }
            // Returns true only when Put finished without an exception, either in this call or in
            // the nested call whose result was adopted.
            return bSuccessfulComplete;
        }

        /// <summary>
        /// Uploads the file again and compares the server size with lngTraPrepSize, repeating until
        /// they match or the retry count reaches FTPFileRetry. The counters are the same fields that
        /// RetryTransferFiletoServer uses.
        /// </summary>
        private bool RetryIntegrityFailedFiles(string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename, long lngTraPrepSize)
        {
            // Starts true, so a matching size after Put returns true. A size mismatch, a failed
            // reconnect or an exception at the retry limit replaces it.
            bool bSuccessfulComplete = true;
            try
            {
                // Cancel is tested inside the try, so a cancel ends this attempt, and every nested
                // one, with false.
                if (BackupProgressStatus == "Cancel")
                {
                    return false;
                }
                // A positive intIntegrityMaxRetry replaces mlngFTPFileRetry for the rest of the
                // run. The retry count goes on from the caller's value (StartTransfer sets it to 0
                // for each file), so nested attempts count against the limit.
                if (intIntegrityMaxRetry > 0)
                {
                    mlngFTPFileRetry = intIntegrityMaxRetry;
                }
                // The count is raised before the limit is tested in the branches below. The entry
                // that brings it to FTPFileRetry therefore still uploads and checks the size once
                // more before stopping.
                mlngFileRetryCNT = mlngFileRetryCNT + 1;
                if (FTPFileRetryAfter > 0)
                {
                    Thread.Sleep(FTPFileRetryAfter * 1000);
                }
                // The log line is capped the same way as in RetryTransferFiletoServer. When
                // intIntegrityMaxRetry is positive it reports against that value, while the stop
                // test still uses FTPFileRetry.
                if (mlngFileRetryCNT > 0)
                {
                    if (mlngFileRetryCNT > mlngFTPFileRetry)
                    {
                        WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry + "  for File = "
                                            + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 1);
                    }
                    else
                    {
                        WriteLogFile("Retry Transfer: " + mlngFileRetryCNT + " out of " + mlngFTPFileRetry + "  for File = "
                            + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 1);
                    }
                }
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryIntegrityFailedFiles().", (int)eLoggingPriority.ltMEDIUM, 1);
                }
                // In the connected branch the method attaches handlers, uploads, and then compares
                // the server size with lngTraPrepSize.
                if (ftpClnt.Connected)
                {
                    try
                    {
                        ftpClnt.Progress += new FtpProgressEventHandler(ftpClient_Progress);
                        ftpClnt.Trace += new SegmentEventHandler(ftpClnt_Trace);
                        ftpClnt.ConnectedChanged += ftpClnt_ConnectedChanged;
                    }
                    catch (Exception exp)
                    {

                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connected.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFiles(). --> Restart Supported : " + DoCheckRestart(), (int)eLoggingPriority.ltMEDIUM, 1);
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryIntegrityFailedFiles step 1.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFiles(). --> sFile : " + sFile, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFiles(). --> sSubFolder : " + sSubFolder, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFiles(). --> sDestFileName : " + sDestFileName, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFiles(). --> bUsePassive : " + bUsePassive, (int)eLoggingPriority.ltMEDIUM, 1);

                    }
                    // Restart and MaxTransferRate are set before Put, as in the other upload
                    // paths.
                    ftpClnt.Restart = true;
                    if (Throttle > 0)
                    {
                        ftpClnt.MaxTransferRate = Throttle;
                    }
                    // An exception from Put skips the size check and goes to the catch block at
                    // the end, which may recurse.
                    ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);

                    long lngserverFileSize = 0;
                    // VerifyServer gets the path without sFileExt, while Put above wrote to the
                    // path with sFileExt appended. Its second argument is 0 here, but
                    // lngTraPrepSize in RetryIntegrityFailedFileswithOldClient.
                    lngserverFileSize = VerifyServer(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName, 0);
                    // A match keeps the result true. Example with lngTraPrepSize 1000: a server
                    // size of 1000 returns true, 1200 deletes the remote file and then retries,
                    // and 800 retries without deleting.
                    if (lngserverFileSize != lngTraPrepSize)
                    {

                        // Only a server copy larger than expected is removed before the next
                        // attempt; a smaller one stays in place for the next Put with Restart on.
                        // Delete failures are ignored, and a failed reconnect skips the delete.
                        if (lngserverFileSize > lngTraPrepSize)
                        {
                            try
                            {
                                if (ftpClnt.Connected)
                                {
                                    ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName);
                                }
                                else
                                {
                                    if (ConnectHSFTP() == true)
                                    {
                                        ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName);
                                    }
                                }
                            }
                            catch (Exception e) { }
                        }
                        // A size mismatch re-enters with the same arguments while the count is
                        // below FTPFileRetry. Each entry sleeps FTPFileRetryAfter seconds and adds
                        // one to mlngFileRetryCNT; the nested result becomes this call's result.
                        bSuccessfulComplete = mlngFileRetryCNT < FTPFileRetry && RetryIntegrityFailedFiles(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename, lngTraPrepSize);
                    }

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryIntegrityFailedFiles step 2.", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                }
                else
                {
                    // The disconnected branch reconnects, then runs the same upload, size check,
                    // delete and re-entry as the connected branch.
                    WriteLogFile("RetryIntegrityFailedFiles(). --> Ftp is disconnected.", (int)eLoggingPriority.ltWRITETOFILE, 1);
                    WriteLogFile("RetryIntegrityFailedFiles(). --> Trying to reconnect ftp.", (int)eLoggingPriority.ltWRITETOFILE, 1);
                    // When ConnectHSFTP fails, the result is false and nothing re-enters, whatever
                    // the count.
                    if (ConnectHSFTP() == true)
                    {
                        try
                        {
                            ftpClnt.Progress += new FtpProgressEventHandler(ftpClient_Progress);
                            ftpClnt.Trace += new SegmentEventHandler(ftpClnt_Trace);
                            ftpClnt.ConnectedChanged += ftpClnt_ConnectedChanged;
                        }
                        catch (Exception exp)
                        { }

                        if (strNpLog == "True" || strNpLog == "Trans")
                        {
                            WriteLogFile("RetryIntegrityFailedFiles(). --> Ftp is re-connected.", (int)eLoggingPriority.ltMEDIUM, 1);
                            WriteLogFile("RetryIntegrityFailedFiles(). --> Restart Supported : " + bRestartSupported, (int)eLoggingPriority.ltMEDIUM, 1);
                        }
                        ftpClnt.Restart = true;
                        if (Throttle > 0)
                        {
                            ftpClnt.MaxTransferRate = Throttle;
                        }
                        ftpClnt.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName + sFileExt);

                        long lngserverFileSize = 0;
                        lngserverFileSize = VerifyServer(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName, 0);
                        if (lngserverFileSize != lngTraPrepSize)
                        {
                            if (lngserverFileSize > lngTraPrepSize)
                            {
                                try
                                {
                                    if (ftpClnt.Connected)
                                    {
                                        ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName);
                                    }
                                    else
                                    {
                                        if (ConnectHSFTP() == true)
                                        {
                                            ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName);
                                        }
                                    }
                                }
                                catch (Exception e) { }
                            }
                            // This uses the same short-circuit: once the count is not below
                            // FTPFileRetry, the result is false and no further entry happens.
                            bSuccessfulComplete = mlngFileRetryCNT < FTPFileRetry && RetryIntegrityFailedFiles(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename, lngTraPrepSize);
                        }
                    }
                    else
                    {
                        WriteLogFile("RetryIntegrityFailedFiles(). --> Re-try failed.", (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFiles(). File : " + sFile.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                        bSuccessfulComplete = false;
                    }
                }
            }
            catch (Exception exp)
            {
                // A cancel after an exception returns false at once, with the count as it stands.
                if (BackupProgressStatus == "Cancel")
                {
                    return false;
                }
                // This follows the same rule as RetryTransferFiletoServer: the nested attempt runs
                // first, its result becomes this call's result, and connection messages then give
                // back one count.
                if (mlngFileRetryCNT < FTPFileRetry)
                {
                    bSuccessfulComplete = RetryIntegrityFailedFiles(sFile, sSubFolder, sDestFileName, Throttle, Timeout, sOrgFilename, lngTraPrepSize);
                    if (exp.Message.ToString().Contains("150 Opening Binary mode data connection"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                    }
                    else if (exp.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("A connection attempt failed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("An existing connection was forcibly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("Request: PASV"))
                    {
                        ftpClnt.SendCommand("PASV");
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                    }
                    else if (mlngFileRetryCNT > 0)
                    {
                        if (mlngFileRetryCNT > mlngFTPFileRetry)
                        {
                            WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry + "  for File = "
                    + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 0);
                        }
                        else
                        {
                            WriteLogFile("Retry Transfer: " + mlngFileRetryCNT + " out of " + mlngFTPFileRetry + "  for File = "
                   + sOrgFilename.ToString(), (int)eLoggingPriority.ltWRITETOFILE, 0);
                        }
                    }
                }
                else
                {
                    // At the limit the result is false. The message rules still adjust the count
                    // and call Logout or send PASV.
                    bSuccessfulComplete = false;
                    if (exp.Message.ToString().Contains("150 Opening Binary mode data connection"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                    }
                    else if (exp.Message.ToString().Contains("Control connection unexpectedly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("A connection attempt failed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("An existing connection was forcibly closed"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        Logout();
                    }
                    else if (exp.Message.ToString().Contains("Request: PASV"))
                    {
                        mlngFileRetryCNT = mlngFileRetryCNT - 1;
                        ftpClnt.SendCommand("PASV");
                    }
                    else if (mlngFileRetryCNT > 0)
                    {
                        if (mlngFileRetryCNT > mlngFTPFileRetry)
                        {
                            WriteLogFile("Retry Transfer: " + mlngFTPFileRetry + " out of " + mlngFTPFileRetry + "  for File = "
                                + sOrgFilename.ToString(), (int)eLoggingPriority.ltMEDIUM, 0);
                        }
                        else
                        {
                            WriteLogFile("Retry Transfer: " + mlngFileRetryCNT + " out of " + mlngFTPFileRetry + "  for File = "
                                + sOrgFilename.ToString(), (int)eLoggingPriority.ltMEDIUM, 0);
                        }
                        // This not-transferred line is written only for a message matching none of
                        // the connection texts, and only when the count is positive. It carries
                        // the full exception text from exp.ToString().
                        WriteLogFile("FILE NOT TRANSFERRED. FILE NAME = " + sOrgFilename.ToString() + " REASON: " + exp.ToString(), (int)eLoggingPriority.ltMEDIUM, 0);

                    }
                }
            }
            // Returns true only when a size check matched lngTraPrepSize, either in this call or
            // in an adopted nested call.
            return bSuccessfulComplete;
        }

        /// <summary>
        /// Hands the upload to velreVel.exe through BCTransfer.ini in MDBPath, then polls that
        /// file and the process until the helper exits or the backup is cancelled. The shown steps
        /// run in this order: delete the remote copy, close the session, write the INI, start the
        /// helper if needed, poll, then report.
        /// </summary>
        private bool RetryIntegrityFailedFileswithOldClient(string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout,
            string sOrgFilename, long lngTraPrepSize)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient().", (int)eLoggingPriority.ltMEDIUM, 1);
            }
            // Every path below returns or assigns its own value, so this starting value never
            // decides the result.
            bool bSuccessfulComplete = true;
            try
            {


                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). --> sFile : " + sFile, (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). --> sSubFolder : " + sSubFolder, (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). --> sDestFileName : " + sDestFileName, (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). --> bUsePassive : " + bUsePassive, (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 1", (int)eLoggingPriority.ltMEDIUM, 1);
                }

                try
                {
                    // The remote copy is removed first, on the open connection or after a fresh
                    // ConnectHSFTP. A failed reconnect skips the delete, and any exception from
                    // either step is ignored.
                    if (ftpClnt.Connected)
                    {
                        ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName);
                    }
                    else
                    {
                        if (ConnectHSFTP() == true)
                        {
                            ftpClnt.Delete(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName);
                        }
                    }

                }
                catch (Exception e)
                { }
                try
                {
                    // The session is closed before the helper runs, and exceptions from Close are
                    // ignored. A one-second pause follows before the INI file is written.
                    ftpClnt.Close();
                }
                catch (Exception e)
                { }
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 2", (int)eLoggingPriority.ltMEDIUM, 1);
                }
                Thread.Sleep(1000);

                // Every value goes to the Backup section of BCTransfer.ini under MDBPath;
                // sSubFolder is stored under the key extension and lngTraPrepSize under filesize.
                // The polling loop below reads results from the Transfer section of the same file.
                TransferLibrary.INIFile rbftpINI = new TransferLibrary.INIFile(AppendBS(MDBPath) + "BCTransfer.ini");
                rbftpINI.IniWriteValue("Backup", "ftpurl", ST_ServerURL.ToString());
                rbftpINI.IniWriteValue("Backup", "port", ST_Port.ToString());
                rbftpINI.IniWriteValue("Backup", "username", sUsername.ToString());
                rbftpINI.IniWriteValue("Backup", "password", sPassword.ToString());
                rbftpINI.IniWriteValue("Backup", "accountgroup", sAccount.ToString());
                rbftpINI.IniWriteValue("Backup", "filename", sFile.ToString());
                rbftpINI.IniWriteValue("Backup", "extension", sSubFolder.ToString());
                rbftpINI.IniWriteValue("Backup", "storename", sDestFileName.ToString());
                rbftpINI.IniWriteValue("Backup", "filesize", lngTraPrepSize.ToString());
                rbftpINI.IniWriteValue("Backup", "rcdid", ST_LoginRcdID.ToString());
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 3", (int)eLoggingPriority.ltMEDIUM, 1);
                }
                // After a three-second wait, IsStarted in the Transfer section is read. Only the
                // exact value True skips starting the process; anything else, such as an empty
                // string, starts it.
                Thread.Sleep(3000);
                IsTraStart = rbftpINI.IniReadValue("Transfer", "IsStarted");
                if (IsTraStart != "True")
                {
                    try
                    {
                        // The process is started through the shell with a window. On OS major
                        // version 6 or later it uses the runas verb, which asks for elevation.
                        // FileName has no folder, so this first try relies on the shell's own
                        // search.
                        ProcessStartInfo procInfo = new ProcessStartInfo();
                        procInfo.FileName = "velreVel.exe";
                        procInfo.CreateNoWindow = false;
                        procInfo.UseShellExecute = true;
                        if (System.Environment.OSVersion.Version.Major >= 6)
                        {
                            procInfo.Verb = "runas";
                        }
                        var proc1 = new System.Diagnostics.Process
                        {
                            StartInfo = procInfo
                        };
                        // Start is not awaited. The method moves on and tracks the process by name
                        // in the loop below.
                        proc1.Start();
                    }
                    catch (Exception ex)
                    {
                        // Only a message that exactly equals this text triggers the second start.
                        // Any other start failure is rethrown, so polling does not begin.
                        if (ex.Message.ToString() == "The system cannot find the file specified")
                        {
                            // The second attempt repeats the same settings, with only
                            // WorkingDirectory added.
                            ProcessStartInfo procInfo = new ProcessStartInfo();
                            procInfo.FileName = "velreVel.exe";
                            // With UseShellExecute true, WorkingDirectory is where the shell looks
                            // for the executable, so this attempt finds velreVel.exe in MDBPath.
                            procInfo.WorkingDirectory = MDBPath;
                            procInfo.CreateNoWindow = false;
                            procInfo.UseShellExecute = true;
                            if (System.Environment.OSVersion.Version.Major >= 6)
                            {
                                procInfo.Verb = "runas";
                            }
                            var proc1 = new System.Diagnostics.Process
                            {
                                StartInfo = procInfo
                            };
                            proc1.Start();
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 4", (int)eLoggingPriority.ltMEDIUM, 1);
                }
                // A four-second wait comes before the first poll.
                Thread.Sleep(4000);

                // Each pass reads the four Transfer values into class fields, updates
                // ST_ServerStatus and FTPBytesTransferred, waits one second, and then checks for
                // cancel and for the process. The fields keep the last values read after the
                // method returns.
                bool bGo = true;
                while (bGo)
                {
                    IsTraCom = rbftpINI.IniReadValue("Transfer", "IsTransferCompleted");
                    sTraStat = rbftpINI.IniReadValue("Transfer", "TransferStatus");
                    sTraByte = rbftpINI.IniReadValue("Transfer", "TransferredBytes");
                    sTraErrMsg = rbftpINI.IniReadValue("Transfer", "ErrorMsg");
                    // An empty status leaves ST_ServerStatus unchanged. Only the exact text
                    // Connecting to Server sets it to a message, and any other non-empty status
                    // clears it.
                    if (!string.IsNullOrEmpty(sTraStat))
                    {
                        if (sTraStat == "Connecting to Server")
                        {
                            ST_ServerStatus = "Connecting to server...";
                        }
                        else
                        {
                            ST_ServerStatus = "";
                        }
                    }

                    // A byte count that Convert.ToInt64 cannot parse is skipped, so
                    // FTPBytesTransferred keeps its previous value. A value of 4096 sets it to
                    // 4096.
                    if (!string.IsNullOrEmpty(sTraByte))
                    {
                        try { FTPBytesTransferred = Convert.ToInt64(sTraByte); }
                        catch { }
                    }
                    Thread.Sleep(1000);
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> IsTraCom : " + IsTraCom, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> sTraStat : " + sTraStat, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> sTraByte : " + sTraByte, (int)eLoggingPriority.ltMEDIUM, 1);
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> sTraErrMsg : " + sTraErrMsg, (int)eLoggingPriority.ltMEDIUM, 1);
                    }

                    // On cancel, IsCancelled True is written to the Backup section and the loop
                    // ends. The method then goes on to the status checks and the size check below
                    // rather than returning at once.
                    if (BackupProgressStatus == "Cancel")
                    {
                        rbftpINI.IniWriteValue("Backup", "IsCancelled", "True");
                        break;
                    }
                    // The loop has no time limit. It ends only when the "velrevel" process is no
                    // longer found or the backup is cancelled.
                    bGo = IsProcessOpen("velrevel");
                    if (bGo == false)
                    {
                        break;
                    }
                }

                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 5", (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> Do While End.", (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> sTraStat : " + sTraStat, (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> IsTraCom : " + IsTraCom, (int)eLoggingPriority.ltMEDIUM, 1);
                }

                // The last status read in the loop picks the outcome: Completed returns true and
                // Error returns false. Each first deletes BCTransfer.ini, ignoring delete
                // failures.
                if (sTraStat == "Completed")
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 6", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                    if (System.IO.File.Exists(AppendBS(MDBPath) + "BCTransfer.ini"))
                    {
                        try { System.IO.File.Delete(AppendBS(MDBPath) + "BCTransfer.ini"); }
                        catch { }
                    }
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("RetryIntegrityFailedFileswithOldClient. --> Transfer completed.", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                    return true;
                }
                else if (sTraStat == "Error")
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 7", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                    if (System.IO.File.Exists(AppendBS(MDBPath) + "BCTransfer.ini"))
                    {
                        try { System.IO.File.Delete(AppendBS(MDBPath) + "BCTransfer.ini"); }
                        catch { }
                    }
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). --> Re-try failed.", (int)eLoggingPriority.ltMEDIUM, 1);
                    WriteLogFile("RetryIntegrityFailedFileswithOldClient(). Err : " + sTraErrMsg, (int)eLoggingPriority.ltMEDIUM, 1);
                    return false;
                }
                else if (sTraStat == "" || sTraStat == "Running")
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("Calling RetryIntegrityFailedFileswithOldClient(). Step 8", (int)eLoggingPriority.ltMEDIUM, 1);
                    }
                }
                // A reconnect is tried and only its success is logged. VerifyServer then runs
                // whether or not ConnectHSFTP succeeded.
                if (ConnectHSFTP() == true)
                {
                    WriteLogFile("Ftp is connected!", (int)eLoggingPriority.ltMEDIUM, 1);
                }
                // On this path the method returns whether the server size matches lngTraPrepSize.
                bSuccessfulComplete = VerifyServer(AppendFS(sFTPDirectory, sSubFolder) + sDestFileName, lngTraPrepSize) == lngTraPrepSize;

            }
            catch (Exception exp)
            {
                // Any exception is logged and returns false.
                bSuccessfulComplete = false;
                WriteLogFile("Excp(RetryIntegrityFailedFileswithOldClient). Ex : " + exp.Message.ToString(), (int)eLoggingPriority.ltMEDIUM, 1);
                if (BackupProgressStatus == "Cancel")
                {
                    return false;
                }
            }
            return bSuccessfulComplete;
        }
    }
};
