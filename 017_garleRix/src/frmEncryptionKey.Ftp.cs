/*
 * Drives the form's FTP work: logging in with an explicit command sequence, listing remote folders
 * with reconnect and retry, downloading files with a bounded retry loop, and writing a wire trace,
 * plus a few window button handlers. All of these methods share the form's ftpClient, which
 * DoFTPListing_New replaces with a new instance on every call. Errors travel through the shared
 * sFTPError string, which DownloadFile clears and fills and DlFile then shows to the user. DlFile
 * calls DownloadFile and logs in again through DoLogin whenever the connection is down. Because
 * DownloadFile closes the connection when it fails, each retry starts from a fresh login.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices; // for DLLImports
using System.Text;
using System.Linq;
using System.Net.NetworkInformation;
using Dart.PowerTCP.Ftp;

using Microsoft.Win32;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Runtime;


namespace garleRix
{
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {
        #region "FTP-Methods and Functions"

        // Methods and functions for downloading the files from the host machine via FTP
        private bool Login(string strURL, int intPort, string sUser, string sPass, string sAcct, ref bool bOKToRun)
        {
            // Login to FTP Server
            string sFtpReply = null;
            string sFtpCode = null;
            bool bSuccess = false;
            string sCmd = null;
            // bOKToRun starts false and only the SYST check at the end can set it true, so any
            // earlier failure leaves it false.
            bOKToRun = false;
            try
            {
                // The credentials are stored on the client, but the login itself runs on the raw
                // commands below, and each command's reply must carry exactly one expected code.
                ftpClient.Server = strURL;
                ftpClient.ServerPort = intPort;
                ftpClient.Username = sUser;
                ftpClient.Password = sPass;
                ftpClient.Account = sAcct;

                // Added ReInitialize Command (REIN) on 08May2012
                sCmd = "REIN";
                // REIN resets the session, and the sequence goes on only on reply 220, service
                // ready.
                sFtpReply = SendCommandToServer("REIN");
                sFtpCode = getFtpCode(sFtpReply);            
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login() => Command : " + sCmd,0);
                    rbManager.WriteLog("Login() => strFTPReply : " + sFtpReply,0);
                    rbManager.WriteLog("Login() => strFtpCode : " + sFtpCode,0);
                }
                if (sFtpCode != "220")
                {
                    rbManager.WriteLog("Server did not respond Properly, Response: " + sFtpReply, 0);
                    throw new Exception("Server did not respond Properly, Response: " + sFtpReply);
                }

                sCmd = "USER";
                sFtpReply = SendCommandToServer("USER " + sUser);
                sFtpCode = getFtpCode(sFtpReply);
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login() => Command : " + sCmd,0);
                    rbManager.WriteLog("Login() => strFTPReply : " + sFtpReply,0);
                    rbManager.WriteLog("Login() => strFtpCode : " + sFtpCode,0);
                }
                // 331 is the FTP reply that asks for a password after USER.
                if (sFtpCode != "331")
                {
                    rbManager.WriteLog("Server did not respond Properly, Response: " + sFtpReply, 0);
                    throw new Exception("Server did not respond Properly, Response: " + sFtpReply);
                }

                sCmd = "PASS";
                sFtpReply = SendCommandToServer("PASS " + sPass);
                sFtpCode = getFtpCode(sFtpReply);
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login() => Command : " + sCmd,0);
                    rbManager.WriteLog("Login() => strFTPReply : " + sFtpReply,0);
                    rbManager.WriteLog("Login() => strFtpCode : " + sFtpCode,0);
                }
                // After PASS this overload requires 332, the reply that asks for an account,
                // before it sends ACCT; a 230 reply at this point is treated like any other
                // unexpected code.
                if (sFtpCode != "332")
                {
                    rbManager.WriteLog("Server did not respond Properly, Response: " + sFtpReply, 0);
                    throw new Exception("Server did not respond Properly, Response: " + sFtpReply);
                }

                sCmd = "ACCT";
                sFtpReply = SendCommandToServer("ACCT " + sAcct);
                sFtpCode = getFtpCode(sFtpReply);
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login() => Command : " + sCmd,0);
                    rbManager.WriteLog("Login() => strFTPReply : " + sFtpReply,0);
                    rbManager.WriteLog("Login() => strFtpCode : " + sFtpCode,0);
                }
                // 230 means logged in. A 530 gets its own message pointing at the login, password
                // and account group, and every other code gets the generic message.
                if (sFtpCode != "230")
                {
                    if (sFtpCode == "530")
                    {
                        rbManager.WriteLog("Please Check the Login, Password and Account Group. Response: " + sFtpReply, 0);
                        throw new Exception("Please Check the Login, Password and Account Group. Response: " + sFtpReply);
                    }
                    else
                    {
                        rbManager.WriteLog("Server did not respond Properly, Response: " + sFtpReply, 0);
                        throw new Exception("Server did not respond Properly, Response: " + sFtpReply);
                    }
                }
                // From here on the login counts as done: a failure in PWD, SYST or the version
                // check is swallowed by the catch, and the method still returns true.
                bSuccess = true;

                sCmd = "PWD";
                // PWD and SYST go straight through ftpClient.SendCommand, and their replies are
                // only logged, never checked for a code.
                sFtpReply = ftpClient.SendCommand("PWD");
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login() => Command : " + sCmd,0);
                    rbManager.WriteLog("Login() => strFTPReply : " + sFtpReply,0);   
                }

                sCmd = "SYST";
                sFtpReply = ftpClient.SendCommand("SYST");
                if (Manager.bsDRLog)
                {
                    rbManager.WriteLog("Login() => Command : " + sCmd,0);
                    rbManager.WriteLog("Login() => strFTPReply : " + sFtpReply,0);    
                }

                // The SYST reply is split on colons and the second part is read; IndexOf greater
                // than 0 means a colon is present, so the split gives at least two parts and
                // sSplit[1] exists.
                if (sFtpReply != null && sFtpReply != "")
                {
                    if (sFtpReply.IndexOf(':') > 0)
                    {
                        string[] sSplit = sFtpReply.Split(':');
                        if (sSplit.Length > 0)
                        {
                            String sVersion = sSplit[1];
                            char[] chrArr = sVersion.ToCharArray();
                            // bOKToRun becomes true only when that part has at least 26 characters
                            // and the one at index 25 is '0'; shorter text or any other character
                            // leaves it false.
                            if (chrArr.Length >= 26)
                            {
                                if (chrArr[25] == '0')
                                    bOKToRun = true;
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Before bSuccess is set, the error is rethrown as a plain Exception carrying only
                // the message, so the original type and stack trace are lost.
                if (!bSuccess)
                    throw new Exception(e.Message);
            }
            return bSuccess;
        }

        /// <summary>
        /// Runs the same sequence as the overload above but without ACCT and without logging: PASS
        /// must answer 230 directly, the PWD and SYST replies are discarded, and no OK-to-run flag
        /// is produced.
        /// </summary>
        private bool Login(string strURL, int intPort, string sUser, string sPass)
        {
            // Login to FTP Server

            string sFtpReply = null;
            string sFtpCode = null;
            bool bSuccess = false;
            try
            {
                ftpClient.Server = strURL;
                ftpClient.ServerPort = intPort;
                ftpClient.Username = sUser;
                ftpClient.Password = sPass;

                // Added ReInitialize Command (REIN) on 08May2012
                sFtpReply = SendCommandToServer("REIN");
                sFtpCode = getFtpCode(sFtpReply);
                if (sFtpCode != "220")
                {
                    throw new Exception("Server did not respond Properly, Response: " + sFtpReply);
                }

                sFtpReply = SendCommandToServer("USER " + sUser);
                sFtpCode = getFtpCode(sFtpReply);
                if (sFtpCode != "331")
                {
                    throw new Exception("Server did not respond Properly, Response: " + sFtpReply);
                }

                sFtpReply = SendCommandToServer("PASS " + sPass);
                sFtpCode = getFtpCode(sFtpReply);
                if (sFtpCode != "230")
                {
                    throw new Exception("Server did not respond Properly, Response: " + sFtpReply);
                }
                bSuccess = true;

                sFtpReply = ftpClient.SendCommand("PWD");
                sFtpReply = ftpClient.SendCommand("SYST");
            }
            catch (Exception e)
            {
                if (!bSuccess)
                    throw new Exception(e.Message);
            }
            return bSuccess;
        }

        /// <summary>
        /// Returns the three-digit reply code, or null for a null reply. A reply that begins with a
        /// carriage return and line feed has its code read from characters 2 to 4. A reply too short for
        /// Substring throws, is logged and yields null, which then fails every code comparison in
        /// Login.
        /// </summary>
        private string getFtpCode(string sReply)
        {
            string sRetVal = null;
            try
            {
                if (sReply != null)
                {
                    if (sReply.StartsWith("\r"))
                    {
                        sRetVal = sReply.Substring(2, 3);
                    }
                    else
                    {
                        // For a reply such as "331 Password required" this yields "331".
                        sRetVal = sReply.Substring(0, 3);
                    }
                }
            }
            catch (Exception exc)
            {
                rbManager.WriteLog("Error in reading FTP reply string, Reply: " + sReply + ", Error:" + exc.Message, 0);
                sRetVal = null;
            }
            return sRetVal;
        }

        /// <summary>
        /// Lists sListSpec with List(spec, true) on the current connection and returns null on any
        /// failure. bsNewSambaDR is cleared before the call and set only on failure, when sFTPError
        /// also receives the message and the method waits three seconds before returning.
        /// </summary>
        private Listing DoFTPListing(string sListSpec)
        {
            Listing eListing = null;
            rbManager.WriteLog("Calling DoFTPListing(frmEK) - " + sListSpec, 0);
            try
            {
                rbManager.WriteLog("STEP 1", 0);
                System.Windows.Forms.Application.DoEvents();
                bsNewSambaDR = false;
                eListing = ftpClient.List(sListSpec, true);
                // Count is read inside the try, so a null result from List lands in the catch just
                // as an exception would.
                rbManager.WriteLog("STEP 2: " + eListing.Count, 0);
            }
            catch (Exception exc)
            {
                eListing = null;
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(3000);

                bsNewSambaDR = true;
                sFTPError = "Error in listing directory, Error Information: " + exc.Message;
            }
            return eListing;
        }

        // To match webrestorewindow - 15Nov2011
        private Listing DoFTPListing_New(string sListSpec)
        {
            // Every call closes the current connection, builds a new Ftp client and logs in
            // through DoLogin before it lists. The result goes into the shared lstEntriesNew and
            // is also returned.
            rbManager.WriteLog("Calling DoFTPListing_New(frmEK)", 0);
            // bTemp only receives the flag DoLogin writes back, and its value is not used here.
            bool bTemp;
            try
            {
                rbManager.WriteLog("STEP 1 - " + sListSpec, 0);

                System.Windows.Forms.Cursor.Current = Cursors.Default;
                // The root pattern "*.*" is listed with List(spec, false); any other spec is
                // treated as a sub-folder and listed first with List(spec, true).
                if (sListSpec == "*.*")
                {
                    // The "*.*" listing advances SambaRetryCNT on every call; sub-folder listings
                    // raise it only when they fail.
                    SambaRetryCNT++;
                    System.Windows.Forms.Application.DoEvents();

                    // If Close throws, the empty catch also skips new Ftp(), and the old client
                    // object stays in place.
                    try
                    {
                        if (ftpClient.Connected)
                            ftpClient.Close();
                        ftpClient = new Ftp();
                    }
                    catch { }
                    bTemp = false;
                    if (!ftpClient.Connected)
                        DoLogin(false, ref bTemp);
                    System.Windows.Forms.Application.DoEvents();
                    lstEntriesNew = ftpClient.List(sListSpec, false);
                }
                else
                {
                    try
                    {
                        if (ftpClient.Connected)
                            ftpClient.Close();
                        ftpClient = new Ftp();
                    }
                    catch { }
                    bTemp = false;
                    if (!ftpClient.Connected)
                        DoLogin(false, ref bTemp);
                    // Sub-folder Listing with LIST command.
                    lstEntriesNew = ftpClient.List(sListSpec, true);
                    try
                    {
                        // The fallback to List(spec, false) runs only when the first listing came
                        // back null or empty and SambaRetryCNT has not yet passed SambaRetry; an
                        // exception from the fallback leaves lstEntriesNew null.
                        if (lstEntriesNew == null)
                        {
                            if (SambaRetryCNT > SambaRetry) { }
                            else
                            {
                                // Sub-folder Listing with NLST command for Samba.
                                lstEntriesNew = ftpClient.List(sListSpec, false);
                            }
                        }
                        else if (lstEntriesNew.Count == 0)
                        {
                            if (SambaRetryCNT > SambaRetry) { }
                            else
                            {
                                lstEntriesNew = ftpClient.List(sListSpec, false);
                            }
                        }
                    }
                    catch { lstEntriesNew = null; }
                }

                // If lstEntriesNew is null, reading Count throws and control goes to the catch
                // below, so a null listing follows the same retry path as a failed call.
                rbManager.WriteLog("STEP 2: " + lstEntriesNew.Count, 0);
                return lstEntriesNew;
            }
            catch (Exception)
            {
                // While SambaRetryCNT is still within SambaRetry, waits three seconds and lists
                // again, returning that result; otherwise the method returns null.
                lstEntriesNew = null;
                // Sub-folder specs count a failure here; "*.*" already counted on entry, so each
                // retried root call still advances the counter once. Example: with SambaRetry 2
                // and SambaRetryCNT 0, a failing sub-folder raises the count to 1 and 2 with a
                // retry each time, then at 3 returns null after three attempts.
                if (sListSpec != "*.*") SambaRetryCNT++;
                if (SambaRetryCNT > SambaRetry) { } else { System.Threading.Thread.Sleep(3000); return DoFTPListing_New(sListSpec); }
            }
            return lstEntriesNew;
        }

        // To match webrestorewindow - 15Nov2011
        private bool DlFile(string sDownload, string sHostFile, string sSubFolder)
        {
            bool bRetVal = false;
            int idlCnt = 0;
            bool bTemp = false;
            try
            {
                // Loops until DownloadFile succeeds and logs in again first whenever the
                // connection is down. Each failure raises idlCnt, and the loop stops once idlCnt
                // reaches intDownloadRetryCount. Example: with intDownloadRetryCount 3, three
                // failed attempts end the loop; a value of 0 or 1 still allows one attempt.
                while (!bRetVal)
                {
                    if (!ftpClient.Connected)
                        DoLogin(false, ref bTemp);
                    bRetVal = DownloadFile(sDownload, sHostFile,sSubFolder);
                    if (!bRetVal)
                    {
                        ++idlCnt;

                        if (idlCnt >= intDownloadRetryCount)
                        {
                            bRetVal = false;
                            break;
                        }
                    }
                }

                // The message appends sFTPError, filled by DownloadFile on its last failure, to
                // the localized text and the host file name.
                if (!bRetVal)
                {
                    // Modified message on 06May2013 for 'Server Response:'
                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg74", "Error in downloading file, File:") + sHostFile + sFTPError, getcultureText(rbManager.langfile, "DR", "sMsg75", "Error in download"), MessageBoxButtons.OK, MessageBoxIcon.Error); // Modified on 23Aug2012 for 'Server didnt send proper Response'
                }
            }
            catch (Exception e)
            {
                // Modified message on 06May2013 for 'Server Response:'
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg74", "Error in downloading file, File:") + sHostFile + e.Message, getcultureText(rbManager.langfile, "DR", "sMsg75", "Error in download"), MessageBoxButtons.OK, MessageBoxIcon.Error);   // Modified on 23Aug2012 for 'Server didnt send proper Response'
            }

            return bRetVal;
        }

        // To match webrestorewindow
        private bool DownloadFile(string sDownload, string sHostFile, string sSubFolder)
        {
            Int64 lDLFileSize = 0;
            Int64 lDLFileSizeNew = 0;
            Listing eList;
            FileInfo fDLFileInfo;
            string sLocalDLAppend;
            String sDnload = sDownload;
            FtpFile dlfile = null;
            sFTPError = "";
            // This log line is written only when Manager.DevLog is TRUE or SREST, compared without
            // regard to case.
            if (Manager.DevLog.ToUpper() == "TRUE" || Manager.DevLog.ToUpper() == "SREST") rbManager.WriteLog("Calling DownloadFile()...", 3);
            try
            {
                ftpClient.FileType = default(FileType);
                sFTPError = "";
                ftpClient.Restart = true;
                // Builds the remote path. With no sub-folder, or a host file starting with "/",
                // the path is AppendFS(sFTPDirectory, sSubFolder) + sHostFile. When sSubFolder
                // equals sHostFile, only the sub-folder path is fetched, so the name is not
                // appended twice; otherwise the host file follows the sub-folder.
                if (sSubFolder == "")
                    dlfile = ftpClient.Get(Manager.AppendFS(sFTPDirectory, sSubFolder) + sHostFile, sDownload);
                else
                {
                    if (sHostFile.StartsWith("/"))
                        dlfile = ftpClient.Get(Manager.AppendFS(sFTPDirectory, sSubFolder) + sHostFile, sDownload);

                    // Added for auto registration process on 20Jun2012
                    else
                    {
                        if (sSubFolder == sHostFile)
                        {
                            String sFile = Convert.ToString(Manager.AppendFS(sFTPDirectory, sSubFolder));
                            dlfile = ftpClient.Get(sFile, sDownload);
                        }
                        else
                        {
                            String sFile = Convert.ToString(Manager.AppendFS(sFTPDirectory, sSubFolder) + sHostFile);
                            dlfile = ftpClient.Get(sFile, sDownload);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rbManager.WriteLog(ex.Message, 0);
                // Added also in XP on 18Jul2012
                Logout();
                // sFTPError was cleared at the start, so it is empty unless something set it
                // during Get. When it is empty, the exception message and source are used, and the
                // text is also shown through setDisplayText.
                if (sFTPError == "")
                    sFTPError = ex.Message + ", Source: " + ex.Source;
                setDisplayText(sFTPError);
                // Added on 17Jul2012
                rbManager.WriteLog("Error in DownloadFile(), File: " + sHostFile + " Error=" + sFTPError, 0);
                return false;
            }

            // Success is judged only by a file existing at sDownload, which includes a file
            // already there before the call; the returned FtpFile is not inspected.
            if (System.IO.File.Exists(sDownload))
                return true;
            else
                return false;
        }

        // To match webrestorewindow - 15Nov2011
        public bool Logout()
        {
            // If Close throws, the method keeps the message in sFTPError and returns false; a
            // client that is not connected counts as success.
            try
            {
                if (ftpClient.Connected)
                    ftpClient.Close();

                return true;
            }
            catch (Exception ex)
            {
                sFTPError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// While bEnableTrace is on, appends each traced segment to a per-day file named Trace plus
        /// the ddMMyyyy date plus .log in the startup folder, prefixed with SEND: or RECV:
        /// according to its direction.
        /// </summary>
        private void ftpClient_Trace(object sender, SegmentEventArgs e)
        {
            // Any exception while tracing is swallowed, so trace problems do not interrupt the FTP
            // call that raised the event.
            try
            {
                if (bEnableTrace)
                {
                    String sDirPath = Application.StartupPath;
                    FileStream logFile = new FileStream(Manager.AppendBS(sDirPath) + "Trace" + DateTime.Now.ToString("dd-MM-yyyy").Replace("-", "") + ".log", FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    byte[] bServerResp = System.Text.Encoding.ASCII.GetBytes("RECV:");
                    byte[] bClientReq = System.Text.Encoding.ASCII.GetBytes("SEND: ");

                    // Moving Position to the end makes the OpenOrCreate stream append instead of
                    // overwrite.
                    logFile.Position = logFile.Length;

                    // A response is sent back from the server. This snippet of code will put the response in ServerResponse
                    string ServerResponse;
                    // The segment is decoded as UTF-8 but written back as ASCII, one byte per
                    // character, so sLogText.Length equals the byte count written.
                    ServerResponse =
                        System.Text.Encoding.UTF8.GetString(e.Segment.Buffer, e.Segment.Offset,
                                                            e.Segment.Count);

                    // ServerResponse is now holding the response

                    if (String.IsNullOrEmpty(ServerResponse))
                    {
                    }
                    else
                    {
                        int Offset = e.Segment.Offset;
                        int Count = e.Segment.Count;
                        // sBuffer holds the last text written, so a segment identical to the
                        // previous one is skipped even if it went in the other direction.
                        if (sBuffer != ServerResponse)
                        {
                            if (e.Segment.Sent)
                                logFile.Write(bClientReq, 0, bClientReq.Length);
                            else
                                logFile.Write(bServerResp, 0, bServerResp.Length);

                            sBuffer = ServerResponse;
                            string sLogText = ServerResponse;
                            // A sent PASS command is written as "PASS ****" so the password does
                            // not reach the trace file.
                            if (e.Segment.Sent && sLogText.StartsWith("PASS ", StringComparison.OrdinalIgnoreCase))
                                sLogText = "PASS ****" + Environment.NewLine;
                            logFile.Write(System.Text.Encoding.ASCII.GetBytes(sLogText), 0, sLogText.Length);
                        }
                    }
                    logFile.Close();
                }
            }
            catch (Exception exc)
            {

            }
        }

        #endregion

        /// <summary>
        /// Opens restoreagent.chm from the startup folder through the shell only if the file
        /// exists; errors from Process.Start are ignored.
        /// </summary>
        private void lbtnHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (System.IO.File.Exists(Application.StartupPath + "\\restoreagent.chm"))
                {
                    Process.Start(Application.StartupPath + "\\restoreagent.chm");
                }
            }
            catch { }
        }

        /// <summary>
        /// The minimize controls only change WindowState, and both close controls go through
        /// CloseApp.
        /// </summary>
        private void lbtnMinimize_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        private void lbtnClose_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            CloseApp();
        }

        private void btnMinimize_Click(object sender, System.EventArgs e)
        {
            WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            CloseApp();
        }
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            // Works only before the restore has started. It shows the web input group again, hides
            // the other groups and the Back button, and clears the step flags so the flow restarts
            // at the web stage.
            if (!bStarted)
            {
                    grpWebInput.Visible = true;
                    grpRestore.Visible = false;
                    grpInput.Visible = false;
                    btnBack.Visible = false;
                    bWebRestoreInitialStage = true;

                    // Added on 15Nov2011 to match with WebRestoreWindow.
                    bLocalStep1 = false;
                    bLocalFailureStep2 = false;
                    bsNewDR = false;
            }
        }
    }
}
