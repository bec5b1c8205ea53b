using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Data;

using System.Net;

using System.Data.OleDb;

using System.Security.Cryptography;

using Xceed.FileSystem;
using Xceed.Zip;
using Xceed.Compression;

using velreVelPlugins;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Common;


namespace VelreVel
{
    public partial class TransferLibrary
    {
        public bool Session_TransferFiletoServer(Dart.Ftp.Ftp ftp, int intFileID, string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename, long lngTraPrepSize, long mlngFileRetryCNT)
        {
            bool status = true;
            long lngLocalFileSize = 0;
            long lngFtpFileSize = 0;
            Dart.Ftp.Response ldpResponse = null;

            long iRetryCNT = 0;
            string sFileInfo = "Session_TransferFiletoServer(" + intFileID.ToString() + ") => " + sDestFileName + "; ";


            while (true)
            {

                if (strNpLog == "True" | strNpLog == "Trans")
                {
                    WriteLogFile("Calling Session_TransferFiletoServer().", 0, 1);
                    WriteLogFile("Session_TransferFiletoServer(" + intFileID.ToString() + "). --> lngTraPrepSize : " + lngTraPrepSize.ToString(), 0, 1);
                }

                if (BackupProgressStatus == "Cancel")
                {
                    status = false;
                    break;
                }

                // ---------- Fixed for TLS1.1 TLS1.2 Support ---------- //                            
                try
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }
                catch { }

                try
                {
                    ftp.Progress += new EventHandler<Dart.Ftp.ProgressEventArgs>(ftp_Progress);
                    ftp.Error += new System.EventHandler<Dart.Ftp.ErrorEventArgs>(ftp_Error);
                    ftp.Connection.StateChanged += new System.EventHandler(ftp_Connection_StateChanged);
                    ftp.Connection.Log += new System.EventHandler<Dart.Ftp.DataEventArgs>(ftp_ControlConnection_Log);

                }
                catch (Exception)
                {
                }


                try
                {
                    if (strNpLog == "True" | strNpLog == "Trans")
                    {
                        WriteLogFile("Session_TransferFiletoServer(" + intFileID.ToString() + "). --> ftp.Connected : " + ftp.Connected.ToString(), 0, 1, intFileID, sSubFolder);
                    }

                    if (ftp.Connected)
                    {
                        // check if restart supported
                        try
                        {
                            if ((ftp.Features.Size && ftp.Features.Restart))
                            {
                                status = true;
                            }
                            else
                            {
                                status = false;
                            }
                        }
                        catch (Exception)
                        {
                            status = false;
                        }
                        if (strNpLog == "True" | strNpLog == "Trans")
                        {
                            WriteLogFile("Session_TransferFiletoServer() => Restart Supported: " + status.ToString(), 0, 1);
                        }

                        if (strNpLog == "True" | strNpLog == "Trans" | strNpLog == "MST")
                        {
                            WriteLogFile("Ftp connected.", 0, 1);
                            WriteLogFile("Session_TransferFiletoServer step 1.", 0, 1);

                            WriteLogFile("Session_TransferFiletoServer(" + intFileID.ToString() + "). --> sFile : " + sFile, 0, 1);
                            WriteLogFile("Session_TransferFiletoServer(" + intFileID.ToString() + "). --> sSubFolder : " + sSubFolder, 0, 1);
                            WriteLogFile("Session_TransferFiletoServer(" + intFileID.ToString() + "). --> sDestFileName : " + sDestFileName, 0, 1);
                            WriteLogFile("Session_TransferFiletoServer(" + intFileID.ToString() + "). --> bUsePassive : " + bUsePassive.ToString(), 0, 1);
                        }

                        // ---------- Check transferred file size ---------- //
                        FileInfo lsFileInfo = new FileInfo(sFile);
                        lngLocalFileSize = lsFileInfo.Exists == false ? 0 : lsFileInfo.Length;

                        if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " --> lngLocalFileSize: " + lngLocalFileSize, 0, 1);

                        try
                        {
                            lngFtpFileSize = ftp.GetSize(AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);
                            if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " --> lngFtpFileSize(1): " + lngFtpFileSize, 0, 1);
                        }
                        catch (Exception ex)
                        {
                            if (iRetryCNT < 2)
                            {
                                iRetryCNT = iRetryCNT + 1;
                                ftp = ExcpHandler(ftp, ex, intFileID, "STFS-B", sSubFolder);
                                if (ftp != null)
                                {
                                    WriteLogFile(sFileInfo + " --> RETRY(B)=> " + lngLocalFileSize, 0, 1);
                                    continue;
                                }
                            }
                        }

                        if (lngFtpFileSize == 0)
                        {
                            try
                            {
                                ldpResponse = ftp.Send("SIZE " + AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);
                                if (ldpResponse != null)
                                {
                                    if (ldpResponse.Code == 213)
                                    {
                                        lngFtpFileSize = Convert.ToInt64(ldpResponse.Text);
                                        if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " --> lngFtpFileSize(2): " + lngFtpFileSize, 0, 1);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                if (iRetryCNT < 2)
                                {
                                    iRetryCNT = iRetryCNT + 1;
                                    ftp = ExcpHandler(ftp, ex, intFileID, "STFS-C", sSubFolder);
                                    if (ftp != null)
                                    {
                                        WriteLogFile(sFileInfo + " --> RETRY(C)=> " + lngLocalFileSize, 0, 1);
                                        continue;
                                    }
                                }
                            }
                        }
                        if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile("Session_TransferFiletoServer(" + intFileID.ToString() + ") => lngFtpFileSize: " + lngFtpFileSize + "; " + lngLocalFileSize, 0, 1);

                        // ---------- Resume ---------- //
                        if (lngFtpFileSize > 0)
                        {
                            try
                            {
                                if (lngFtpFileSize > lngLocalFileSize)
                                {
                                    ftp.Delete(AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);
                                    DelaySeconds(1);
                                    if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " DELE --> ftp.Put(2) ", 0, 1);
                                    ftp.Put(sFile, AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName, Dart.Ftp.Synchronize.Off);
                                    return true;
                                }
                                else if ((lngFtpFileSize > 0) && (lngFtpFileSize == lngLocalFileSize))
                                {
                                    if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " --> Size matched(" + lngFtpFileSize + "-" + lngLocalFileSize + ")", 0, 1);

                                    return true;
                                }
                                else
                                {
                                    if (lngLocalFileSize < 5242880)  // < 5 MB
                                    {
                                        ftp.Delete(AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);
                                        DelaySeconds(1);
                                        if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " DELE --> ftp.Put(2.1) ", 0, 1);
                                        ftp.Put(sFile, AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName, Dart.Ftp.Synchronize.Off);
                                        return true;
                                    }
                                    using (System.IO.FileStream stream = new System.IO.FileStream(sFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                                    {
                                        stream.Position = lngFtpFileSize;
                                        if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " --> Append ", 0, 1);
                                        ftp.Put(stream, AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName, lngFtpFileSize);
                                    }
                                    try
                                    {
                                        if (iRetryCNT < 2)
                                        {
                                            iRetryCNT = iRetryCNT + 1;
                                            DelaySeconds(2);
                                            WriteLogFile(sFileInfo + " Check  Append ", 0, 1);
                                            WriteLogFile(sFileInfo + " --> RETRY(CA)=> " + lngLocalFileSize + "; " + iRetryCNT, 0, 1);
                                            continue;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (iRetryCNT < 2)
                                        {
                                            iRetryCNT = iRetryCNT + 1;
                                            DelaySeconds(2);

                                            ftp = ExcpHandler(ftp, ex, intFileID, "STFS-AppendSize", sSubFolder);
                                            if (ftp != null)
                                            {

                                                WriteLogFile(sFileInfo + " --> RETRY(AS)=> " + lngLocalFileSize, 0, 1);
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    return true;
                                }
                            }
                            catch (Exception ex)
                            {
                                if (iRetryCNT < 2)
                                {
                                    iRetryCNT = iRetryCNT + 1;
                                    ftp = ExcpHandler(ftp, ex, intFileID, "STFS-E", sSubFolder);
                                    if (ftp != null)
                                    {
                                        WriteLogFile(sFileInfo + " --> RETRY(E)=> " + lngLocalFileSize, 0, 1);
                                        continue;
                                    }
                                }
                                else
                                {
                                    status = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (strNpLog == "True" | strNpLog == "Trans") WriteLogFile(sFileInfo + " --> ftp.Put(3) ", 0, 1);


                            ftp.Put(sFile, AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName, Dart.Ftp.Synchronize.Off);
                            return true;
                        }
                        if (strNpLog == "True" | strNpLog == "Trans")
                        {
                            WriteLogFile(sFileInfo + " step 2.", 0, 1);
                        }

                        status = true;

                    }
                    else
                    {
                        status = false;
                    }


                }
                catch (Exception ex)
                {
                    if (iRetryCNT < 2)
                    {
                        iRetryCNT = iRetryCNT + 1;
                        ftp = ExcpHandler(ftp, ex, intFileID, "STFS-F", sSubFolder);
                        if (ftp != null)
                        {
                            WriteLogFile(sFileInfo + " --> RETRY(F)=> " + lngLocalFileSize, 0, 1);
                            continue;
                        }
                    }
                    status = false;
                }
                break;
            }
            return status;

        }


        private async Task<long> Session_TransferFiletoServerNew(Dart.Ftp.Ftp ftp, int intFileID, string sFile, string sSubFolder, string sDestFileName, int Throttle, int Timeout, string sOrgFilename, long lngTraPrepSize, long mlngFileRetryCNT)
        {
            long lngSize = 0;
            long attempt = 0;
            string sFileInfo = $"Session_TransferFiletoServer({intFileID}) => {sDestFileName};";
            if (strNpLog == "True" | strNpLog == "Trans")
            {
                WriteLogFile($"{sFileInfo} --> lngTraPrepSize : {lngTraPrepSize}", 0, 1);
            }

            // Configure TLS settings and event handlers
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
            catch { }
            try
            {
                ftp.Progress += new EventHandler<Dart.Ftp.ProgressEventArgs>(ftp_Progress);
                ftp.Error += new System.EventHandler<Dart.Ftp.ErrorEventArgs>(ftp_Error);
                ftp.Connection.StateChanged += new System.EventHandler(ftp_Connection_StateChanged);
                ftp.Connection.Log += new System.EventHandler<Dart.Ftp.DataEventArgs>(ftp_ControlConnection_Log);

            }
            catch
            {
            }
            // Run the file upload operation in a separate task
            return await Task.Run(() =>
            {
                Dart.Ftp.CopyResult result = ftp.Put(sFile, AppendFS(sFTPDirectory, sSubFolder) + sDestFileName, Dart.Ftp.Synchronize.Off);
                while (result.Status == (Dart.Ftp.CopyStatus)3)
                {
                    Thread.Sleep(200);
                }
                return result.Length;
            });
        }


#if REPEAT_OF_028 // repeats of 028 TransferLibrary.FtpSession.cs Send_SessionInfoFile/_Old (PowerTCP API of ftpClnt): that copy builds
        private bool Send_SessionInfoFile(string strSourceFile, string strFileName)
        {
            CallGC();

            bool status = false;

            if (strNpLog == "True" | strNpLog == "Trans")
            {
                WriteLogFile("Calling Send_SessionInfoFile().", 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strSourceFile : " + strSourceFile, 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);
            }

            try
            {
                if (ftpClnt.Connected)
                {
                    ftpClnt.Put(strSourceFile, strFileName, Dart.Ftp.Synchronize.Off);
                    status = true;
                }
                else
                {
                    if (strNpLog == "True" | strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connection failed.", 0, 1);
                    }
                    status = false;
                }
                return status;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool Send_SessionInfoFile_Old(string strSourceFile, string strFileName)
        {
            CallGC();

            if (strNpLog == "True" | strNpLog == "Trans")
            {
                WriteLogFile("Calling Send_SessionInfoFile().", 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strSourceFile : " + strSourceFile, 0, 1);
                WriteLogFile("Send_SessionInfoFile(). --> strFileName : " + strFileName, 0, 1);
            }


            bool status = false;

            try
            {
                if (ftpClnt.Connected)
                {
                    ftpClnt.Put(strSourceFile, strFileName, Dart.Ftp.Synchronize.Off);
                    status = true;
                }
                else
                {
                    if (strNpLog == "True" | strNpLog == "Trans")
                    {
                        WriteLogFile("Ftp connection failed.", 0, 1);
                    }
                    status = false;
                }
                return status;
            }
            catch (Exception ex)
            {

                if (((ex.Message.ToString().Trim() == "530 Please login with Endpoint and PASS.")
                                    || (ex.Message.ToString().ToLower().Trim() == "an existing connection was forcibly closed by the remote host")
                                    || (ex.Message.ToString().ToLower().Trim() == "control connection unexpectedly closed")
                                    || (ex.Message.ToString() == "Send failed at the Socket Level.  The Socket may have been closed abruptly or timed out.")
                                    || (ex.Message.ToString() == "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")))
                {
                    if (ftpClnt.Connected)
                    {
                        DisConnectFTP();
                    }

                    if (ftpClnt.Connected == true)
                    {
                        WriteLogFile("Send_SessionInfoFile(). --> ftpClnt.Connected = True", 0, 1);

                        try
                        {
                            ftpClnt.Put(strSourceFile, strFileName, Dart.Ftp.Synchronize.Off);
                            return true;
                        }
                        catch (Exception ex1)
                        {
                            WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + ex1.Message.ToString(), 0, 1);
                            WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                    else
                    {
                        WriteLogFile("Send_SessionInfoFile(). --> Ftp is disconnected.", 0, 1);
                        WriteLogFile("Send_SessionInfoFile(). --> Trying to reconnect ftp.", 0, 1);

                        if (ConnectHSFTP())
                        {
                            WriteLogFile("Send_SessionInfoFile(). --> Ftp is re-connected.", 0, 1);
                            try
                            {
                                ftpClnt.Put(strSourceFile, strFileName, Dart.Ftp.Synchronize.Off);
                                return true;
                            }
                            catch (Exception ex1)
                            {
                                WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + ex1.Message.ToString(), 0, 1);
                                WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                                return false;
                            }
                        }
                        else
                        {
                            WriteLogFile("Send_SessionInfoFile(). --> Re-try failed.", 0, 1);
                            WriteLogFile("Send_SessionInfoFile(). File : " + strSourceFile.ToString(), 0, 1);
                            return false;
                        }
                    }
                }
                else
                {
                    if (ex.Message.ToString().Replace(".", "").Trim() != "Operation in progress")
                    {
                        WriteLogFile("Excp(Send_SessionInfoFile()). Ex -- " + ex.Message.ToString(), 0, 1);
                    }
                    return false;
                }
            }
        }
#endif

        #region Common
        private Dart.Ftp.Ftp ExcpHandler(Dart.Ftp.Ftp ftp, Exception ex, long lngFileID, string sMethod, string sSubFolder = "")
        {
            bool T = false;
            try
            {
                try
                {
                    if (ex == null) return ftp;
                    if (ex.Message == null) return ftp;
                }
                catch { }

                WriteLogFile("ExcpHandler(" + lngFileID.ToString() + ") - " + sMethod + " => " + ex.Message.ToString(), 4, 1);

                if (ex.Message.ToString().Contains("Request: PASV"))
                {
                    // Reset the FTP connection to passive mode
                    try
                    {
                        Dart.Ftp.Response Response = ftp.Send("PASV");
                    }
                    catch { }
                }

                else if (!(ex.Message.ToString().ToLower().Contains("a request to send or receive data was disallowed")
                            || ex.Message.Contains("Socket closed before finding specified delimiter(s)")
                            || ex.Message.ToString().ToLower().Contains("unable to read data from the transport connection")
                            || ex.Message.ToString().ToLower().Contains("unable to read data to the transport connection")
                            || ex.Message.ToString().ToLower().Contains("unable to write data from the transport connection")
                            || ex.Message.ToString().ToLower().Contains("unable to write data to the transport connection")
                            || ex.Message.Contains("Control connection unexpectedly closed")
                            || ex.Message.Contains("An established connection was aborted")
                            || ex.Message.Contains("an existing connection was forcibly closed by the remote host")
                            || ex.Message.Contains("A connection attempt failed")
                            || ex.Message.Contains("Send failed at the Socket Level.  The Socket may have been closed abruptly or timed out.")
                            || ex.Message.Contains("530 Please login with Endpoint and PASS")
                            || ex.Message.Contains("530 Login incorrect")
                            || ex.Message.Contains("A request to send or receive data was disallowed")
                            || ex.Message.Contains("Socket closed before finding specified delimiter")
                            || ex.Message.Contains("425 No data port configured, use PORT or PASV")
                            || ex.Message.Contains("seek backward to overwrite data that previously existed")
                        )
                    || ex.Message.Contains("425 Can't build data connection")
                    )
                {
                    try { ftp.Abort(); } catch { }
                    try { ftp.AbortData(); } catch { }
                    try { if (ftp.Connected) ftp.Close(); } catch { }
                    ftp = Reconnect_FTP(ftp, lngFileID);

                    DelaySeconds(2);
                }
                else if (!(ex.Message.ToString().Contains("213 ")
                            || ex.Message.ToString().Contains("550 ")
                            || ex.Message.ToString().Contains("150 Opening Binary mode data connection")
                            || ex.Message.Contains("332 Requires ACCT")
                            || ex.Message.Contains("Entering Passive Mode")
                            || ex.Message.Contains("215 Welcome to")
                            || ex.Message.Contains("350 Restarting at")
                            || ex.Message.Contains("230 Endpoint")
                            || ex.Message.Contains("is current directory")
                            || ex.Message.Contains("Switching to BINARY mode")
                        )
                    || ex.Message.ToString().ToLower().Contains("object reference not set to an instance of an object")
                   )
                {

                    if (ex.Message.ToString().Contains("Could not find a part of the path") || ex.Message.Contains("The process cannot access the file"))
                    {
                        try { ftp.Abort(); } catch { }
                        try { ftp.AbortData(); } catch { }
                        try { if (ftp.Connected) ftp.Close(); } catch { }
                        try
                        {
                            DelaySeconds(5);
                            ftp = Reconnect_FTP(ftp, lngFileID);
                            DelaySeconds(5);
                        }
                        catch { }
                        try
                        {
                            if (ex.Message.ToString().Contains("Could not find a part of the path"))
                            {
                                if (!string.IsNullOrEmpty(sSubFolder)) DoMakeDirectory(sSubFolder);
                            }
                        }
                        catch { }
                    }

                    T = true;
                }
                else
                {
                    // Abort the data transfer
                    try { ftp.Abort(); } catch { }
                    try { ftp.AbortData(); } catch { }
                    try { if (ftp.Connected) ftp.Close(); } catch { }
                    try
                    {
                        ftp = Reconnect_FTP(ftp, lngFileID);
                    }
                    catch { }
                }
            }
            catch (Exception ex2)
            {
                WriteLogFile("Excp(ExcpHandler(" + lngFileID.ToString() + ")) - " + sMethod + " - Ex=> " + ex2.Message.ToString(), 0, 1);
                WriteLogFile("(" + lngFileID.ToString() + ") => Method: " + sMethod.ToString(), 0, 1);
                WriteLogFile("(" + lngFileID.ToString() + ") => SubFolder: " + sSubFolder.ToString(), 0, 1);
                ftp = null;
            }
            return ftp;
        }



        private Dart.Ftp.Ftp Reconnect_FTP(Dart.Ftp.Ftp ftp, long lngFileID)
        {
            try
            {
                Dart.Ftp.Response ftpResponse = null;
                string sFtpCode = null;
                string res = null;
                string resetCommand = null;
                string resPass = null;
                string SUserPassTo = "";
                string SPassTo = "";
                long lngcipher;

                if (strNpLog == "True" | strNpLog == "Trans" | strNpLog == "Debug") WriteLogFile("Reconnect_FTP(" + lngFileID + ")...", 0, 1);
                // ---------------
                while (ftp == null || ftp.Connected == false)
                {
                    if (strNpLog == "True" | strNpLog == "Trans" | strNpLog == "Debug") WriteLogFile("Reconnect_FTP(" + lngFileID + ") => isExistingFTPConn : " + isExistingFTPConn.ToString(), 0, 1);

                    SUserPassTo = sUsername.Trim() + "$V." + strVersion;
                    if (ST_AltSerialNo.Trim() != "") { SUserPassTo = ST_AltSerialNo + "$$$" + SUserPassTo; }

                    if (ST_LoginRcdID.Trim() != "") { SUserPassTo = SUserPassTo + "[" + ST_LoginRcdID.Trim() + "]"; }
                    SPassTo = sPassword.Trim();

                    this.ST_ServerStatus = "Connecting to server...";

                    int Portvalue;
                    try
                    {
                        Portvalue = Convert.ToInt32(this.sSession_Port);
                    }
                    catch
                    {
                        Portvalue = 21;
                    }
                    ftp.Session.RemoteEndPoint = new Dart.Ftp.IPEndPoint(this.sSession_URL, Portvalue);


                    if (strNpLog == "True" | strNpLog == "Trans" | strNpLog == "Session") WriteLogFile("Reconnect_FTP(" + lngFileID + ") => Session connect begin...", 0, 1);

                    ftpResponse = ftp.Connect(ftp.Session.RemoteEndPoint.HostNameOrAddress);

                    if (ftpResponse.Code == 220)
                    {
                        string strResp = ftpResponse.Text;
                        this.ST_ServerStatus = "";

                        int intSeed = 00000;
                        try
                        {
                            Random randomSeed = new Random();
                            intSeed = randomSeed.Next(99999);
                            intSeed = Int32.Parse(intSeed.ToString("D5"));
                        }
                        catch (Exception) { }
                        if (strNpLog == "True" | strNpLog == "Trans" | strNpLog == "Session")
                        {
                            WriteLogFile(" ", 0, 1);
                            WriteLogFile("Reconnect_FTP() --> Step 1", 0, 1);
                        }
                        lngcipher = Convert.ToInt32(intSeed);

                        if (AdvFTPServer)
                        {
                            resetCommand = Encrypt(SUserPassTo, Convert.ToString(lngcipher));
                            resPass = Encrypt(SPassTo, Convert.ToString(lngcipher)) + "$$@$$" + lngcipher.ToString();
                        }
                        else
                        {
                            resetCommand = LibObj.stringEncrypt(SUserPassTo, Convert.ToString(lngcipher));
                            resPass = LibObj.stringEncrypt(SPassTo, Convert.ToString(lngcipher));
                        }
                        resetCommand = resetCommand + "x" + "$$@$$" + lngcipher.ToString();

                        sFtpCode = "REIN";
                        res = SendCommandToServer(ftp, "REIN");
                        sFtpCode = getFtpCode(res);

                        sFtpCode = "USER";
                        res = SendCommandToServer(ftp, "USER " + resetCommand);
                        sFtpCode = getFtpCode(res);

                        sFtpCode = "PASS";
                        res = SendCommandToServer(ftp, "PASS " + resPass);
                        sFtpCode = getFtpCode(res);

                        sFtpCode = "ACCT";
                        res = SendCommandToServer(ftp, "ACCT " + sAccount);
                        sFtpCode = getFtpCode(res);

                        res = SendCommandToServer(ftp, "PWD");

                        res = SendCommandToServer(ftp, "SYST");
                        if (strNpLog == "True" | strNpLog == "Trans" | strNpLog == "Session") WriteLogFile("Reconnect_FTP(" + lngFileID + ") => Session connect end.", 0, 1);

                        break;
                    }
                    if (strNpLog == "True" | strNpLog == "Trans" | strNpLog == "Debug") WriteLogFile("Retry(Reconnect_FTP(" + lngFileID + "))...", 0, 1);
                    DelaySeconds(2);
                }
                // ---------------
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(Reconnect_FTP) - " + ex.Message.ToString(), 0, 1);
            }
            return ftp;
        }
        #endregion

        #region DelaySeconds
        private void DelaySeconds(double sec)
        {
            try
            {
                DateTime start_time = DateTime.Now;
                // Cal time
                DateTime end_time = DateTime.Now.AddSeconds(sec);
                while (start_time < end_time)
                {
                    start_time = DateTime.Now;
                }
            }
            catch { }
        }
        #endregion

        #region Sync
        public bool sync_RenameFileinServer(string sSubFolder, string sFileName, string sDestFileName)
        {
            this.sync_Errormsg = "";

            if (strNpLog == "True" | strNpLog == "Trans")
            {
                WriteLogFile("Calling sync_RenameFileinServer().", 0, 1);
                WriteLogFile("sync_RenameFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_RenameFileinServer(). --> sFileName : " + sFileName, 0, 1);
            }

            try
            {
                if (ftpClnt.Connected)
                {
                    ftpClnt.Rename(AppendFS(this.sFTPDirectory, sSubFolder) + sFileName, AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);
                    return true;
                }

                else if (ConnectHSFTP())
                {
                    ftpClnt.Rename(AppendFS(this.sFTPDirectory, sSubFolder) + sFileName, AppendFS(this.sFTPDirectory, sSubFolder) + sDestFileName);
                    return true;
                }
                sync_Errormsg = "Unable to connect ftp server.";
                return false;
            }
            catch (Exception ex)
            {
                string sEx = ex.Message;
                this.sync_Errormsg = sEx;
                WriteLogFile("Excp(sync_RenameFileinServer()). -- Ex : " + sEx, 0, 1);
                WriteLogFile("sync_RenameFileinServer(). --> sSubFolder : " + sSubFolder, 0, 1);
                WriteLogFile("sync_RenameFileinServer(). --> sFileName : " + sFileName, 0, 1);
                WriteLogFile("sync_RenameFileinServer(). --> sFileName : " + sDestFileName, 0, 1);
                return false;
            }
        }
        #endregion

        #region Encryption
        public static string Encrypt(string plainText, string password)
        {
            // Create Aes object
            try
            {
                byte[] salt = System.Text.Encoding.UTF8.GetBytes("mysalt123456789");
                using (Aes aes = Aes.Create())
                {
                    using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
                    {
                        aes.Key = pbkdf2.GetBytes(32);
                        aes.IV = pbkdf2.GetBytes(16);

                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                            {
                                using (StreamWriter sw = new StreamWriter(cs))
                                {
                                    sw.Write(plainText);
                                }
                            }

                            return Convert.ToBase64String(ms.ToArray());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLogFile("eX=> " + ex.Message.ToString(), 0, 1);
                return "";
            }
        }
        #endregion
        #region Properties
        public static bool IsDropboxTransfer
        {
            get { return bIsDropboxTransfer; }
            set { bIsDropboxTransfer = value; }
        }

        public static string Dropbox_AccessKey
        {
            get { return sDropbox_AccessKey; }
            set { sDropbox_AccessKey = value; }
        }

        public static string Dropbox_SecretKey
        {
            get { return sDropbox_SecretKey; }
            set { sDropbox_SecretKey = value; }
        }

        public static string Dropbox_RedirectUri
        {
            get { return sDropbox_RedirectUri; }
            set { sDropbox_RedirectUri = value; }
        }

        public static string Dropbox_RefreshToken
        {
            get { return sDropbox_RefreshToken; }
            set { sDropbox_RefreshToken = value; }
        }

        public static string Dropbox_AccessToken
        {
            get { return sDropbox_AccessToken; }
            set { sDropbox_AccessToken = value; }
        }

        public static int Dropbox_ChunkSize
        {
            get { return iDropbox_ChunkSize; }
            set { iDropbox_ChunkSize = value; }
        }

        public static int Dropbox_Timeout
        {
            get { return iDropbox_Timeout; }
            set { iDropbox_Timeout = value; }
        }

        public static int Dropbox_RetryCount
        {
            get { return iDropbox_RetryCount; }
            set { iDropbox_RetryCount = value; }
        }
        public bool IsReverseSplit
        {
            get { return bIsReverseSplit; }
            set { bIsReverseSplit = value; }
        }

        public string SQLBTempConnString
        {
            get { return sSQLBTempConnString; }
            set { sSQLBTempConnString = value; }
        }

        public string ActiveSQLTempDBConnString
        {
            get { return sActiveSQLTempDBConnString; }
            set { sActiveSQLTempDBConnString = value; }
        }

        public string SqlTempTableName
        {
            get { return _sqlTempTableName; }
            set { _sqlTempTableName = value; }
        }

        public string SqlTempDatabaseName
        {
            get { return _sqlTempDatabaseName; }
            set { _sqlTempDatabaseName = value; }
        }

        public bool IsSQLTempDatabase
        {
            get { return bIsSqlTempDatabase; }
            set { bIsSqlTempDatabase = value; }
        }

        public static bool IsWasabiTransfer
        {
            get { return bIsWasabiTransfer; }
            set { bIsWasabiTransfer = value; }
        }

        #endregion
    }
}
