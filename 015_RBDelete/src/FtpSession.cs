/*
 * Deletes a queue of remote files over several parallel FTP connections. AddToSessionQueue either
 * reuses the connections cached in Global.Ftpsessions or opens NumberOfConcurrentSessions new
 * ones. Each new connection logs in with a login name and password encrypted under a fresh random
 * key. It then starts one StartDelete worker per connection; the workers drain the shared
 * deleteQueue, mark each item's list entry as deleted and count progress in static totals. Lost
 * connections are rebuilt by ReConnectFTP, which repeats the same login handshake from the
 * settings kept in Global, while HandleExcp maps error messages to abort-and-reconnect recovery.
 */
using Microsoft.VisualBasic;
using RBSysLibNet82;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RBDelete
{
    /// <summary>
    /// Holds the connection settings and the deletion queue for one batch. All worker tasks started
    /// by AddToSessionQueue share this instance's fields, while the counters and TransferStatus are
    /// static and shared by every instance.
    /// </summary>
    public class FtpSession
    {
        public string strFTPURL = null;
        public string strFTPPort = null;

        int miFailsafeIX = 0;
        int miFailsafeCount = 0;
        private int gFTPTimeout = 60;
        string sFTPError = null;
        private bool gbForcePassive = true;
        public string sUsername = null;

        string sFTPDirectory = "/";
        bool mbLoginSendVersion = true;
        public string serverURL = null;
        public string ServerPort = null;
        public string Username = null;
        public string Password = null;
        public string AccountGroup = null;
        public string SubFolder = null;
        public string Version = null;
        public string strVersion;
        string[] mIPArray;
        int intRestoreConnCNT = 0;
        /// <summary>
        /// Items to delete, filled by the caller before AddToSessionQueue runs; TryDequeue hands
        /// each item to exactly one worker, whichever connection it runs on.
        /// </summary>
        public ConcurrentQueue<FtpDownload> deleteQueue = new ConcurrentQueue<FtpDownload>();
        /// <summary>
        /// Used for credential encryption when the server's greeting does not carry the "$v15"
        /// marker.
        /// </summary>
        cCryptoSys LibObj = new cCryptoSys();

        /// <summary>
        /// Static progress counters: TotalFilesSelected is the queue size at the start of a batch,
        /// and TotalFilesTransferred counts successful deletions across all workers and all
        /// instances.
        /// </summary>
        public static long TotalFilesSelected;
        public static long TotalFilesTransferred;
        static List<Dart.Ftp.ListEntry> ftpList = new List<Dart.Ftp.ListEntry>();
        /// <summary>
        /// Number of connections and worker tasks created when no cached sessions exist; cached
        /// sessions are reused at whatever size they already have.
        /// </summary>
        public static int NumberOfConcurrentSessions { get; set; } = 10;

        /// <summary>
        /// Sends one raw command on the given connection and returns the response text, or null
        /// when Send throws. The exception text is reduced with GetFTPReply only for the log, so
        /// callers see a failure just as a null reply. The command is logged first, but anything
        /// after "PASS " is replaced with asterisks so the password does not reach the log.
        /// </summary>
        string SendCommandToServer(Dart.Ftp.Ftp ftpNewClient, string strCommand)
        {
            Manager.WriteLog("Calling SendCommandToServer().");
            Manager.WriteLog("SendCommandToServer() => strCommand : " + (strCommand != null && strCommand.StartsWith("PASS ") ? "PASS ****" : strCommand));
            Dart.Ftp.Response dartResponse = null;
            string strFTPError = null;
            try
            {
                dartResponse = ftpNewClient.Send(strCommand);
            }
            catch (Exception ex)
            {
                strFTPError = GetFTPReply(ex.Message.ToString());
                Manager.WriteLog("Excp(SendCommandToServer()). Reply: " + strFTPError + ", Ex : " + ex.Message);
            }
            return dartResponse != null ? dartResponse.ToString() : null;
        }
        /// <summary>
        /// Per-instance connection settings read while building sessions; ReConnectFTP overwrites
        /// sThrottle, sHost, sPort, sUName, sPassword and sAccount with the values held in Global.
        /// </summary>
        public string sThrottle = "";
        public string sHost = "";
        public string sPort = "";
        public string sUName = "";
        public string sPassword = "";
        public string sAccount = "";
        public string remotePath = "";
        public string str_MC_URL = null;
        public string str_MC_Port = null;

        /// <summary>
        /// Extracts the three-character reply code from a raw reply string. A reply beginning with
        /// a carriage return is taken to start with a two-character line break, so "\r\n230 Logged
        /// in" yields "230", while "331 Need password" yields "331". Null yields null, and a reply
        /// too short for Substring throws inside the try and also yields null.
        /// </summary>
        private string getFtpCode(string sReply)
        {
            string strFtpCode = null;
            try
            {
                Manager.WriteLog("Calling getFtpCode().");
                if (sReply != null)
                {
                    if (sReply.StartsWith("\r"))
                    {
                        strFtpCode = sReply.Substring(2, 3);
                    }
                    else
                    {
                        strFtpCode = sReply.Substring(0, 3);
                    }
                }
                Manager.WriteLog("getFtpCode() => strCode : " + strFtpCode);
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(getFtpCode()). Reply: " + sReply + ", Ex : " + ex.Message);
                strFtpCode = null;
            }
            return strFtpCode;
        }
        /// <summary>
        /// Pulls the server reply text out of an exception message by splitting on colons. Only a
        /// message with exactly two colons gives a result: "Error: Response: 550 Not found" returns
        /// "550 Not found". Any other count, or a null message (Split throws and is caught),
        /// returns null.
        /// </summary>
        private string GetFTPReply(string strCommand)
        {
            Manager.WriteLog("GetFTPReply(). --> strCommand : " + strCommand);
            string strReturn = null;
            try
            {
                string[] sMessageSplit = strCommand.Split(':');
                if (sMessageSplit != null && sMessageSplit.Length != 0)
                {
                    if (sMessageSplit.Length == 3)
                    {
                        strReturn = sMessageSplit[2].ToString().Trim();
                    }
                }
            }
            catch (Exception)
            {
                strReturn = null;
            }

            return strReturn;
        }
        /// <summary>
        /// Runs the whole deletion batch: snapshot the queue size, obtain connections, then block
        /// until every worker has emptied the queue. Nothing in the body is awaited, so it runs
        /// synchronously on the caller's thread despite the async modifier. Every exception is
        /// logged rather than passed to the caller.
        /// </summary>
        public async void AddToSessionQueue()
        {
            try
            {
                // Taken once, before any worker starts, so it reflects the queue as it stands at
                // the start of the batch.
                TotalFilesSelected = deleteQueue.Count;
                Manager.WriteLog("TotalFilesSelected => " + TotalFilesSelected);

                // Array sized from NumberOfConcurrentSessions; a slot whose connection or login
                // fails stays null.
                Dart.Ftp.Ftp[] sessions = new Dart.Ftp.Ftp[NumberOfConcurrentSessions];

                try
                {
                    // Cached connections from an earlier batch are reused as they are; StartDelete
                    // only works on a session whose Connected flag is true when its worker starts.
                    if (Global.Ftpsessions != null && Global.Ftpsessions.Length != 0)
                    {
                        sessions = Global.Ftpsessions;
                        Global.ReuseFTPConnection = true;
                    }
                    else
                    {
                        Global.ReuseFTPConnection = false;
                        int i = 0;
                        // Each pass builds and logs in one connection. A failure in one pass is
                        // logged and the loop moves on to the next slot, so the batch proceeds
                        // with however many connections succeeded.
                        while (i < NumberOfConcurrentSessions)
                        {
                            try
                            {
                                Dart.Ftp.Ftp ftp = new Dart.Ftp.Ftp();

                                int throttle;
                                try
                                {
                                    // sThrottle becomes the connection's MaxRate; an empty or
                                    // non-numeric value falls back to 0.
                                    throttle = Convert.ToInt32(sThrottle);
                                }
                                catch
                                {
                                    throttle = 0;
                                }

                                ftp.Session.MaxRate = throttle;
                                sHost = str_MC_URL;
                                sPort = str_MC_Port;

                                // The endpoint comes from Preferences.ServerURL and
                                // Preferences.FTPPort. A port that does not parse as an integer
                                // falls back to 21, the standard FTP control port.
                                sHost = Preferences.ServerURL;
                                sPort = Preferences.FTPPort;

                                int port;
                                try
                                {
                                    port = Convert.ToInt32(sPort);
                                }
                                catch
                                {
                                    port = 21;
                                }

                                ftp.Session.RemoteEndPoint = new Dart.Ftp.IPEndPoint(sHost, port);

                                ftp.Session.Username = sUName;
                                ftp.Session.Password = sPassword;
                                ftp.Session.Account = sAccount;

                                try
                                {
                                    // Published to Global.THROTTLE so that ReConnectFTP can
                                    // rebuild a connection with the same rate.
                                    Global.THROTTLE = throttle.ToString();
                                }
                                catch
                                {
                                }

                                Dart.Ftp.Response dartResponse = null;
                                string welcomMess = null;
                                string strFTPReply = null;
                                string strFtpCode = null;
                                string sCommand = null;
                                string sFinalPassword = "";
                                string sEncryptedName = null;
                                string sEncryptedPass = null;

                                if (ftp.Connected == false)
                                {
                                    // Global.VER is set so ReConnectFTP can build the same
                                    // versioned login name. The name has the form user + "$V." +
                                    // version, so "user1" with version "v15" gives "user1$V.v15".
                                    Global.VER = strVersion;
                                    string sFinalLogin = sUName.Trim() + "$V." + strVersion;
                                    string ST_AltSerialNo = "";
                                    string ST_LoginRcdID = "";

                                    if (ST_AltSerialNo.Trim() != "")
                                    {
                                        sFinalLogin = ST_AltSerialNo + "$$$" + sFinalLogin;
                                    }

                                    if (ST_LoginRcdID.Trim() != "")
                                    {
                                        sFinalLogin = sFinalLogin + "[" + ST_LoginRcdID.Trim() + "]";
                                    }

                                    sFinalPassword = sPassword.Trim();

                                    // A half-second pause before each connect spaces out the
                                    // connections opened by this loop.
                                    Thread.Sleep(500);

                                    dartResponse = ftp.Connect(ftp.Session.RemoteEndPoint.HostNameOrAddress);
                                    // Only a 220 greeting leads to login; any other code is logged
                                    // and the slot stays empty.
                                    if (dartResponse.Code == 220)
                                    {
                                        welcomMess = dartResponse.Text;

                                        try
                                        {
                                            // The greeting is scanned for version markers, and
                                            // "$v15" switches Global.AdvFtpServer on, which
                                            // selects AES encryption below. This file only ever
                                            // sets that flag to true. Once any connection sees the
                                            // marker, every later login in the process uses AES.
                                            if (welcomMess.Contains("$v14"))
                                                welcomMess = welcomMess.Replace("$v14", "");
                                        }
                                        catch
                                        {

                                        }

                                        try
                                        {
                                            if (welcomMess.Contains("$v15"))
                                            {
                                                Global.AdvFtpServer = true;
                                                welcomMess = welcomMess.Replace("$v15", "");
                                            }
                                        }
                                        catch
                                        {

                                        }

                                        // A fresh key is drawn for each login. rand.Next(99999)
                                        // returns 0 to 99998, which is formatted to five digits
                                        // and parsed back: 42 becomes "00042" and then the key 42,
                                        // whose string form "42" is both the encryption password
                                        // and the suffix sent to the server. "00000" remains if
                                        // drawing fails.
                                        string number = "00000";

                                        try
                                        {
                                            Random rand = new Random();


                                            int x = rand.Next(99999);

                                            number = x.ToString("D5");
                                        }
                                        catch (Exception ex)
                                        {

                                        }

                                        long orgEncrypKey = Convert.ToInt32(number);

                                        // On an advanced server, both name and password go through
                                        // Encrypt and the password also carries the "$$@$$" + key
                                        // suffix; otherwise cCryptoSys.stringEncrypt is used and
                                        // the password carries no key.
                                        if (Global.AdvFtpServer == true)
                                        {
                                            sEncryptedName = Encrypt(sFinalLogin, Convert.ToString(orgEncrypKey));
                                            sEncryptedPass = Encrypt(sFinalPassword, Convert.ToString(orgEncrypKey)) + "$$@$$" + orgEncrypKey.ToString();
                                        }
                                        else
                                        {
                                            sEncryptedName = LibObj.stringEncrypt(sFinalLogin, Convert.ToString(orgEncrypKey));
                                            sEncryptedPass = LibObj.stringEncrypt(sFinalPassword, Convert.ToString(orgEncrypKey));
                                        }

                                        // The key is appended to the name in every case, so with
                                        // key 42 the name ends in "x$$@$$42".
                                        sEncryptedName = sEncryptedName + "x$$@$$" + orgEncrypKey.ToString();


                                        sCommand = "USER";

                                        // Login goes out as raw USER, PASS and ACCT commands
                                        // through SendCommandToServer, so the server receives the
                                        // encrypted forms. Reply codes are parsed for the log, but
                                        // no code stops the sequence.
                                        strFTPReply = SendCommandToServer(ftp, "USER " + sEncryptedName);

                                        strFtpCode = getFtpCode(strFTPReply);

                                        sCommand = "PASS";

                                        strFTPReply = SendCommandToServer(ftp, "PASS " + sEncryptedPass);

                                        strFtpCode = getFtpCode(strFTPReply);

                                        sCommand = "ACCT";
                                        strFTPReply = SendCommandToServer(ftp, "ACCT " + sAccount);
                                        strFtpCode = getFtpCode(strFTPReply);

                                        // PWD and SYST follow the login, and their replies are
                                        // discarded.
                                        strFTPReply = SendCommandToServer(ftp, "PWD");
                                        strFTPReply = SendCommandToServer(ftp, "SYST");

                                        // Only a connection still open after the handshake is
                                        // stored. Global.Ftpsessions is reassigned after every
                                        // success, so later batches find the same array.
                                        if (ftp.Connected)
                                        {
                                            sessions[i] = ftp;
                                            Global.Ftpsessions = sessions;
                                        }
                                    }
                                    else
                                    {
                                        Manager.WriteLog("Ftp-Connection failed, Response code - " + dartResponse.Code, 0);
                                    }
                                }

                                dartResponse = null;
                                welcomMess = null;
                                strFTPReply = null;
                                strFtpCode = null;
                                sCommand = null;
                                sEncryptedName = null;
                                sEncryptedPass = null;
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Excp(AddToSessionQueue(1)) => ex : " + ex.Message.ToString(), 0);
                            }

                            i = checked(i + 1);
                        }
                    }

                    // The same root path is passed to every worker; in StartDelete, each item's
                    // own SubFolder and RemotePath form the actual target.
                    remotePath = "/";

                    try
                    {
                        Manager.WriteLog("Global.ReuseFTPConnection => " + Global.ReuseFTPConnection.ToString(), 0);

                        // One worker task is started per slot, all sharing deleteQueue. Wait
                        // blocks until every worker returns, and any worker failure arrives here
                        // wrapped in an AggregateException, which is logged.
                        var downloads = Task.WhenAll(sessions.Select(session => StartDelete(session, deleteQueue, remotePath)));
                        downloads.Wait();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(AddToSessionQueue(2)) => ex : " + ex.Message.ToString(), 0);
                    }
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Excp(AddToSessionQueue(1)) => ex : " + ex.Message.ToString(), 0);
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(AddToSessionQueue(3)) => ex : " + ex.Message.ToString(), 0);
            }
        }

        /// <summary>
        /// Worker loop for one connection: it repeatedly dequeues an item, makes sure the
        /// connection is open, deletes the remote file and records the outcome on the item. iPhase
        /// only labels log lines (1 started, 2 deleting, 3 deleted, 4 not connected at start, 5
        /// done). When TryDequeue loses a race to another worker, this worker just loops and checks
        /// the queue again.
        /// </summary>
        private Task StartDelete(Dart.Ftp.Ftp ftp, ConcurrentQueue<FtpDownload> deleteQueue, string remotePath)
        {
            int iRetryCount = 0;
            int iPhase = 0;

            return Task.Run(
                () =>
                {
                    try
                    {
                        Manager.WriteLog("StartDelete()... => " + deleteQueue.Count);

                        iPhase = 1;
                        // A session that is not connected when the worker starts deletes nothing,
                        // and the other workers take up its share of the queue.
                        if (ftp.Connected)
                        {
                            while (!deleteQueue.IsEmpty)
                            {
                                FtpDownload dataTransfer;
                                if (deleteQueue.TryDequeue(out dataTransfer))
                                {

                                    // Retries are counted per item. iRetryCount is shared by the
                                    // transport and login retry branches, so an item gets at most
                                    // four retries in total.
                                    dataTransfer.iRetry = 0;
                                    iRetryCount = 0;

                                    lock (dataTransfer.lngCatID.ToString())
                                    {

                                        int iConnectTries = 0;
                                        // Up to four connect attempts (iConnectTries 0 through 3)
                                        // are made, each after a one-second pause. Their failures
                                        // are swallowed, and the retry loop below deals with a
                                        // connection that is still closed.
                                        while (!ftp.Connected && iConnectTries++ < 4) // Reconnection loop...
                                        {
                                            Manager.WriteLog("SD- Connecting to server..");

                                            try
                                            {

                                                System.Threading.Thread.Sleep(1000);
                                                var Resp = ftp.Connect(ftp.Session.RemoteEndPoint.HostNameOrAddress);
                                            }
                                            catch
                                            {

                                            }

                                        }
                                    // Each pass tries the delete once. The loop ends through the
                                    // break after an attempt or the break after error handling;
                                    // continue starts a retry.
                                    while (true) // Retry loop...
                                    {
                                        try
                                        {
                                                if (ftp.Connected)
                                                {
                                                    iPhase = 2;

                                                    Manager.WriteLog("RemotePath => " + dataTransfer.RemotePath);
                                                    Manager.WriteLog("SubFolder => " + Manager.AppendFS("/",dataTransfer.SubFolder) + dataTransfer.RemotePath);

                                                    // The target is the item's SubFolder joined with "/"
                                                    // by Manager.AppendFS, followed by RemotePath. The
                                                    // response is not inspected, so an exception is the
                                                    // only failure signal and reaching the next line
                                                    // counts as success.
                                                    var ftpResp = ftp.Delete(Manager.AppendFS("/", dataTransfer.SubFolder) + dataTransfer.RemotePath); 

                                                    iPhase = 3;
                                                    dataTransfer.lstItem.DELETED_FROM_SERVER = true;
                                                    dataTransfer.lstItem.DELETE_FAILED = false;
                                                    Manager.WriteLog("DELETED : (Server) : " + dataTransfer.lstItem.OrigName, 0);

                                                    // Static, so deletions from all workers add into one
                                                    // total.
                                                    TotalFilesTransferred += 1;
                                                    TransferStatus = "Running";

                                                }
                                                else
                                                {
                                                    Manager.WriteLog("ftp not connected", 0);
                                                    // If the connection is still closed, one more
                                                    // connect is tried. Only a 220 greeting leads to the
                                                    // delete; otherwise the item is left unmarked and
                                                    // the loop exits through the break below.
                                                    var ftpResp1 = ftp.Connect(ftp.Session.RemoteEndPoint.HostNameOrAddress);

                                                    if (ftpResp1.Code == 220)
                                                    {
                                                        var ftpResp = ftp.Delete(Manager.AppendFS("/", dataTransfer.SubFolder) + dataTransfer.RemotePath);

                                                        iPhase = 3;
                                                        dataTransfer.lstItem.DELETED_FROM_SERVER = true;
                                                        dataTransfer.lstItem.DELETE_FAILED = false;
                                                        Manager.WriteLog("DELETED : (Server) : " + dataTransfer.lstItem.OrigName, 0);

                                                        TotalFilesTransferred += 1;
                                                        TransferStatus = "Running";
                                                    }
                                                    else
                                                        Manager.WriteLog("ftpResp.Code => " + ftpResp1.Code, 0);
                                                }

                                            break;
                                        }
                                        catch (Exception ex)
                                            {
                                                try
                                                {
                                                    // A 550 "File does not exist" reply counts as a
                                                    // successful deletion, since the file is absent from
                                                    // the server either way.
                                                    if (ex.Message.ToString().Contains("550 File does not exist"))
                                                    {
                                                        iPhase = 3;
                                                        dataTransfer.lstItem.DELETED_FROM_SERVER = true;
                                                        dataTransfer.lstItem.DELETE_FAILED = false;
                                                        Manager.WriteLog("DELETED : (Server) : " + dataTransfer.lstItem.OrigName, 0);

                                                        TotalFilesTransferred += 1;
                                                        TransferStatus = "Running";
                                                    }
                                                    else
                                                    {
                                                        // Messages that point to a broken transport, and any
                                                        // "211 " reply, are retried on the same connection
                                                        // after one second, up to four times.
                                                        if (ex.Message.ToString().ToLower().Contains("data from the transport connection") == true
                                                            || ex.Message.ToString().ToLower().Contains("data to the transport connection") == true
                                                            || ex.Message.ToString().ToLower().Contains("connection attempt failed") == true
                                                            || ex.Message.ToString().ToLower().Contains("failed to respond") == true
                                                              || ex.Message.ToString().ToLower().Contains("socket closed before finding") == true
                                                            ||
                                                            ex.Message.ToString().Contains("211 ") // === Connection Retry...
                                                            )
                                                        {
                                                            if (iRetryCount < 4)
                                                            {
                                                                System.Threading.Thread.Sleep(1000);
                                                                iRetryCount += 1;
                                                                continue;
                                                            }
                                                        }
                                                        else if (ex.Message.ToString().ToLower().Contains("530 please login"))
                                                        {
                                                            // A "530 please login" reply means the session lost
                                                            // its login, so ReConnectFTP repeats the full
                                                            // handshake before a retry two seconds later.
                                                            if (iRetryCount < 4)
                                                            {
                                                                ReConnectFTP(ftp);
                                                                System.Threading.Thread.Sleep(2000);
                                                                iRetryCount += 1;
                                                                continue;
                                                            }
                                                        }

                                                        // For any other error, or once retries run out,
                                                        // DELETED_FROM_SERVER and DELETE_FAILED are left as
                                                        // they were, and the failure is logged with the
                                                        // phase and the innermost message available.
                                                        Manager.WriteLog("FAILED(DELETE) : (Server) : " + dataTransfer.lstItem.OrigName, 0);
                                                        if (ex.InnerException != null)
                                                            Manager.WriteLog("Excp(StartDelete(P-" + iPhase + ")) => i-ex : " + ex.InnerException.Message.ToString(), 0);
                                                        else
                                                            Manager.WriteLog("Excp(StartDelete(P-" + iPhase + ")) => ex : " + ex.Message.ToString(), 0);
                                                    }
                                                }
                                                catch
                                                {
                                                    // If classifying the exception itself throws, the
                                                    // item is logged as failed in the same way.
                                                    Manager.WriteLog("FAILED(DELETE) : (Server) : " + dataTransfer.lstItem.OrigName, 0);
                                                    if (ex.InnerException != null)
                                                        Manager.WriteLog("Excp(StartDelete(P-" + iPhase + ")) => i-ex : " + ex.InnerException.Message.ToString(), 0);
                                                    else
                                                        Manager.WriteLog("Excp(StartDelete(P-" + iPhase + ")) => ex : " + ex.Message.ToString(), 0);
                                                }
                                                break;

                                        }
                                        }
                                        // Incremented once per dequeued item whatever its outcome,
                                        // so Global.DeQueueCount tracks items handled rather than
                                        // items deleted.
                                        Global.DeQueueCount += 1;

                                    }

                                   
                                }
                            }
                        }
                        else
                        {
                            iPhase = 4;
                        }

                        iPhase = 5;
                    }
                    catch (Exception ex)
                    {
                        // An exception that escapes the per-item handling closes this worker's
                        // connection if it is open and ends the worker; items still queued remain
                        // for the other workers.
                        if (ftp.Connected)
                            ftp.Close();
                        Manager.WriteLog("Excp(StartDelete(P-" + iPhase + ")) => ex : " + ex.Message.ToString(), 0);
                    }
                });
        }


        /// <summary>
        /// Shared by all instances; every worker sets it to "Running" after each deletion.
        /// </summary>
        static public string TransferStatus = "";
        /// <summary>
        /// Classifies an FTP exception by its message text and runs the matching recovery on the
        /// connection. Informational replies that arrive as exceptions (213, 332, 215, 350, 150 and
        /// similar) are ignored, and "Request: PASV" just resends PASV. Connection-loss and login
        /// errors trigger a full reset and return "Retry", while file-access and 550 errors reset
        /// the connection without asking for a retry. Every other message is only logged, and every
        /// path except the reset path returns "".
        /// </summary>
        private string HandleExcp(Dart.Ftp.Ftp ftp, Exception ex, string sMethod, string sCatID = "")
        {
            string sRetReturn = "";
            try
            {
                try
                {
                    Manager.WriteLog("Excp(HandleExcp)(" + sMethod + ")", 3);

                    Manager.WriteLog("Msg=> " + ex.Message.ToString());

                    if (ex.Message.Contains("213 ") || ex.Message.Contains("332 Requires ACCT")
                        || ex.Message.Contains("Entering Passive Mode") || ex.Message.Contains("215 Welcome to")
                        || ex.Message.Contains("350 Restarting at") || ex.Message.Contains("230 Endpoint")
                        || ex.Message.Contains("is current directory") || ex.Message.Contains("Switching to BINARY mode")
                        || ex.Message.ToString().Contains("150 Opening Binary mode data connection"))
                    {
                    }
                    else if (ex.Message.ToString().Contains("Request: PASV"))
                    {
                        var ftpResponse = ftp.Send("PASV");
                    }
                    else if (ex.Message.ToString().Contains("Control connection unexpectedly closed")
                        || ex.Message.ToString().Contains("No connection could be made because the target machine actively refused")
                        || ex.Message.ToString().Contains("An established connection was aborted")
                        || ex.Message.ToString().Contains("an existing connection was forcibly closed by the remote host")
                        || ex.Message.ToString().Contains("A connection attempt failed")
                        || ex.Message.ToString().Contains("Send failed at the Socket Level.  The Socket may have been closed abruptly or timed out.")
                        || ex.Message.Contains("530 Please login with Endpoint and PASS")
                        || ex.Message.Contains("530 Login incorrect")
                        || ex.Message.Contains("Unable to read data")
                        || ex.Message.Contains("Unable to write data")
                        || ex.Message.Contains("A request to send or receive data was disallowed")
                         || ex.Message.Contains("Object reference not set to an instance of an object")
                        || ex.Message.Contains("425 No data port configured, use PORT or PASV")
                        || ex.Message.Contains("Socket closed before finding specified delimiter(s)") || ex.Message.Contains("425 Can't build data connection"))
                    {
                        // The reset runs in this order: PASV, a two-second pause, Abort,
                        // AbortData, ReConnectFTP, then another pause. Each step's own failure is
                        // swallowed so the later steps still run.
                        try
                        {
                            try
                            {
                                var ftpResponse0 = ftp.Send("PASV");
                            }
                            catch
                            {
                            }

                            Thread.Sleep(2000);

                            try
                            {
                                ftp.Abort();
                            }
                            catch
                            {
                            }
                            try
                            {
                                ftp.AbortData();
                            }
                            catch
                            {
                            }

                            ReConnectFTP(ftp);

                            Thread.Sleep(2000);
                        }
                        catch (Exception ex1)
                        {
                            Manager.WriteLog("Excp(HandleExcp-1): " + ex1.Message.ToString(), 0);
                        }
                        // "Retry" is the only non-empty return value, and it is set even if the
                        // reset itself failed.
                        sRetReturn = "Retry";
                    }
                    else if (ex.Message.Contains("The process cannot access the file")
                        || ex.Message.ToString().Contains("550 Could not find a part of the path")
                        || ex.Message.ToString().Contains("550 File does not exist") || ex.Message.ToString().Contains("Could not open file"))
                    {
                        // File-access errors get the same abort and reconnect, followed by a
                        // five-second wait and a PASV, but the caller is not asked to retry.
                        try
                        {
                            ftp.Abort();
                        }
                        catch
                        {
                        }
                        try
                        {
                            ftp.AbortData();
                        }
                        catch
                        {
                        }

                        ReConnectFTP(ftp);
                        Thread.Sleep(5000);
                        try
                        {
                            var ftpResponse = ftp.Send("PASV");
                        }
                        catch
                        {
                        }
                        // Lets the Windows Forms message loop process pending messages before the
                        // method returns.
                        System.Windows.Forms.Application.DoEvents();
                    }
                    else
                        Manager.WriteLog("Excp(HandleExcp) => " + ex.Message.ToString(), 0);
                }
                catch (Exception ex2)
                {
                    Manager.WriteLog("Excp(HandleExcp-2) => " + ex2.Message.ToString(), 0);
                }
            }
            finally
            {
            }

            return sRetReturn;
        }
        
        /// <summary>
        /// Rebuilds and logs in an existing connection object using the settings held in Global
        /// (THROTTLE, PORT, HOST, USER, PASS, ACCT, VER), copying them into this instance's fields
        /// as well. The handshake matches the one in AddToSessionQueue, and the RCF-n log lines
        /// mark its progress. Any failure is logged together with user, host, port and account, and
        /// the connection is left in whatever state the failure reached.
        /// </summary>
        private void ReConnectFTP(Dart.Ftp.Ftp ftp)
        {
            try
            {
                Manager.WriteLog("RCF-1");

                sThrottle = Global.THROTTLE;

                int throttle;
                try
                {
                    // As in AddToSessionQueue, a non-numeric throttle becomes 0 and a non-numeric
                    // port becomes 21.
                    throttle = Convert.ToInt32(sThrottle);
                }
                catch
                {
                    throttle = 0;
                }

                ftp.Session.MaxRate = throttle;
                sHost = str_MC_URL;
                sPort = str_MC_Port;


                sPort = Global.PORT;

                int port;
                try
                {
                    port = Convert.ToInt32(sPort);
                }
                catch
                {
                    port = 21;
                }

                sHost = Global.HOST;

                ftp.Session.RemoteEndPoint = new Dart.Ftp.IPEndPoint(sHost, port);
                Manager.WriteLog("RCF-2");

                sUName = Global.USER;
                sPassword = Global.PASS;
                sAccount = Global.ACCT;
                strVersion = Global.VER;

                ftp.Session.Username = sUName;
                ftp.Session.Password = sPassword;
                ftp.Session.Account = sAccount;

                // Thirty-second limits (30000 ms) for commands and for socket sends and receives
                // make a stalled server fail the call instead of holding the worker. In this file
                // they are set only on reconnect, not when sessions are first created.
                ftp.Timeout = 30000;
                ftp.Connection.SocketOption.SendTimeout = 30000;
                ftp.Connection.SocketOption.ReceiveTimeout = 30000;

                Dart.Ftp.Response dartResponse = null;
                string welcomMess = null;
                string strFTPReply = null;
                string strFtpCode = null;
                string sCommand = null;
                string sFinalLogin = null;
                string sFinalPassword = "";
                string sEncryptedName = null;
                string sEncryptedPass = null;

                Manager.WriteLog("RCF-3");




                Manager.WriteLog("RCF-3.1");

                // An empty version defaults to "v14", so the login name becomes, for example,
                // "user1$V.v14".
                if (string.IsNullOrEmpty(strVersion)) strVersion = "v14";

                Manager.WriteLog("RCF-3.2");

                sFinalLogin = sUName.Trim() + "$V." + strVersion;

                Manager.WriteLog("RCF-3.3");
                string ST_AltSerialNo = "";
                string ST_LoginRcdID = "";

                Manager.WriteLog("RCF-3.4");
                if (ST_AltSerialNo.Trim() != "")
                {
                    sFinalLogin = ST_AltSerialNo + "$$$" + sFinalLogin;
                }

                Manager.WriteLog("RCF-3.2");
                if (ST_LoginRcdID.Trim() != "")
                {
                    sFinalLogin = sFinalLogin + "[" + ST_LoginRcdID.Trim() + "]";
                }
                sFinalPassword = sPassword.Trim();

                Manager.WriteLog("RCF-4");
                // Only a 220 greeting continues to the login below.
                dartResponse = ftp.Connect(ftp.Session.RemoteEndPoint.HostNameOrAddress);
                Manager.WriteLog("RCF-5");
                if (dartResponse.Code == 220)
                {
                    welcomMess = dartResponse.Text;

                    try
                    {
                        if (welcomMess.Contains("$v14"))
                            welcomMess = welcomMess.Replace("$v14", "");
                    }
                    catch
                    {

                    }

                    try
                    {
                        // As at first login, a "$v15" greeting turns on Global.AdvFtpServer for
                        // this and every later login.
                        if (welcomMess.Contains("$v15"))
                        {
                            Global.AdvFtpServer = true;

                            welcomMess = welcomMess.Replace("$v15", "");
                        }
                    }
                    catch
                    {

                    }

                    Manager.WriteLog("RCF-6");

                    string number = "00000";

                    try
                    {
                        Random rand = new Random();


                        // Key generation matches AddToSessionQueue: a five-digit draw parsed back
                        // to a number, so "00042" becomes the key 42.
                        int x = rand.Next(99999);

                        number = x.ToString("D5");
                    }
                    catch (Exception)
                    {

                    }


                    long orgEncrypKey = Convert.ToInt32(number);
                    Manager.WriteLog("RCF-7");
                    // Same encryption choice as at first login; the AES password carries the
                    // "$$@$$" + key suffix.
                    if (Global.AdvFtpServer == true)
                    {
                        sEncryptedName = Encrypt(sFinalLogin, Convert.ToString(orgEncrypKey));
                        sEncryptedPass = Encrypt(sFinalPassword, Convert.ToString(orgEncrypKey)) + "$$@$$" + orgEncrypKey.ToString();
                    }
                    else
                    {
                        sEncryptedName = LibObj.stringEncrypt(sFinalLogin, Convert.ToString(orgEncrypKey));
                        sEncryptedPass = LibObj.stringEncrypt(sFinalPassword, Convert.ToString(orgEncrypKey));
                    }

                    // The key is appended to the name for both encryption paths.
                    sEncryptedName = sEncryptedName + "x$$@$$" + orgEncrypKey.ToString();


                    sCommand = "USER";
                    // Raw USER, PASS and ACCT commands, followed by PWD and SYST; reply codes are
                    // only logged and never stop the sequence.
                    strFTPReply = SendCommandToServer(ftp, "USER " + sEncryptedName);
                    strFtpCode = getFtpCode(strFTPReply);

                    sCommand = "PASS";
                    strFTPReply = SendCommandToServer(ftp, "PASS " + sEncryptedPass);
                    strFtpCode = getFtpCode(strFTPReply);

                    sCommand = "ACCT";
                    strFTPReply = SendCommandToServer(ftp, "ACCT " + sAccount);
                    strFtpCode = getFtpCode(strFTPReply);

                    strFTPReply = SendCommandToServer(ftp, "PWD");
                    strFTPReply = SendCommandToServer(ftp, "SYST");

                    Manager.WriteLog("RCF-8");

                    if (ftp.Connected)
                    {
                    }
                }
                else
                {
                    // A non-220 greeting is logged, and the method returns without attempting a
                    // login.
                    Manager.WriteLog("Ftp-Connection failed, Response code - " + dartResponse.Code, 0);
                }


                Manager.WriteLog("RCF-10");


            }
            catch (Exception ex)
            {
                Manager.WriteLog("RCF=>" + Global.USER + "; " + Global.HOST + "; " + Global.PORT + "; " + Global.ACCT, 0);

                Manager.WriteLog("Excp(ReConnectFTP): " + ex.Message.ToString(), 0);
            }
        }

        /// <summary>
        /// Encrypts plainText with AES and returns Base64 text. Key and IV both come from password
        /// through PBKDF2 (Rfc2898DeriveBytes, 10000 iterations) over a fixed salt, so the same
        /// password and text always give the same output. Any failure returns an empty string.
        /// </summary>
        public static string Encrypt(string plainText, string password)
        {
            try
            {
                byte[] salt = Encoding.UTF8.GetBytes("mysalt123456789");

                // Aes.Create uses CBC mode with PKCS7 padding by default.
                using (Aes aes = Aes.Create())
                {
                    using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
                    {
                        // Successive GetBytes calls continue the same derived stream: the first 32
                        // bytes form a 256-bit key and the next 16 form the IV, so the IV never
                        // repeats the key bytes.
                        aes.Key = pbkdf2.GetBytes(32);
                        aes.IV = pbkdf2.GetBytes(16);

                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                            {
                                // StreamWriter writes the text as UTF-8. Disposing the writer and
                                // then the CryptoStream flushes the final padded block, which is
                                // why ms.ToArray is read only after both using blocks close.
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
            catch (Exception)
            {
                return "";
            }
        }
    }
}
