/*
 * Logs in to an FTP server when no usable connection exists, then empties the shared transferQueue
 * one item at a time, each item naming a row of RBObj.objDTtransfer by its dtID. For each row it
 * builds the staged file path, the temp and main catalog connection strings and the remote folder,
 * waits while BackupProgressStatus is "Pause" and stops on "Cancel". It then compares the size
 * GetFileSize reports with the row's PrepSize. On a match it marks the row as stage "4", writes
 * the catalog entry to an Access or SQL Server catalog, resets the archive bit, deletes the staged
 * file, records patch data and clears the temp catalog entry. State passes between items through
 * RBObj members (ST_SubFolder, ST_FileID, IsFileTransferred) and through locals declared before
 * the loop, and the login block must succeed before the queue is touched. MaskConnectionPassword
 * hides pwd values before connection strings reach the log.
 */
using Dart.Ftp;
using Dart.PowerTCP.Ftp;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        /// <summary>
        /// Returns early without touching the queue when the connect reply is not 220, USER or PASS
        /// are refused, or the connection is down after login. Otherwise it runs until the queue is
        /// empty or a Cancel status breaks the loop. An existing connection is reused only when
        /// RBObj.isExistingFTPConn is set and ftp.Connected is true.
        /// </summary>
        public static async Task StartTransferNew(TransferLibrary RBObj, Dart.PowerTCP.Ftp.FtpConnection ftp)
        {
            // Holds the count from ST_GetTransDetailsCNT, compared with the remaining queue length
            // in the session throttle check below.
            int iCount = 0;

            // These locals are declared outside the queue loop, so each item overwrites them; a
            // value an item does not assign keeps what the previous item left.
            string sDestFileName = "";
            string sSourcePath = "";

            string sorgFilePath = "";
            string sTfrSubFolder = "";
            int intFileID = 0;

            long lngOrigSize = 0;
            long lngTraPrepSize = 0;

            string processStage = "";

            string sFilePathforDrateRel = "";
            string sExtension = "";

            // True only when the effective process stage is "5". At NextIteration it decides
            // whether a long-path record is deleted for a file that was not transferred.
            bool bPRunFilesBool = false;
            bool WisPlugin = false;
            string sPluginName = "";

            string strDBTempConnString = string.Empty;
            string strTransConnStr = string.Empty;

            long iNgPathID = 0;

            // The four patch values below are assigned only when ST_DrateRel and IsSQLTempDatabase
            // are both set, and each read swallows its own error, so a missing column leaves the
            // previous item's value in place.
            string strBasePatchName = "";
            int PatchCount = 0;
            int PatchStatus = 0;
            string LastBaseName = "";

            // Connection diagnostics are written in "True", "Trans" and "Debug" modes; "Session"
            // is not in this list, unlike the checks further down.
            if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Debug")
            {
                WriteLogFile("StartTransfer() => isExistingFTPConn : " + RBObj.isExistingFTPConn.ToString(), 0, 1, 0);
                WriteLogFile("StartTransfer() => ftp.Connected : " + ftp.Connected.ToString(), 0, 1, 0);

                WriteLogFile("StartTransfer() --> sSession_URL : " + RBObj.sSession_URL, 0, 1, 0);
                WriteLogFile("StartTransfer() --> sSession_Port : " + RBObj.sSession_Port, 0, 1, 0);
            }

            // Login runs when either the reuse flag is off or the socket is not connected;
            // otherwise control goes straight to the connected check and the queue.
            if (!RBObj.isExistingFTPConn || !ftp.Connected)
            {
                // The user string joins the trimmed user name, "$V." and strVersion; for user
                // "abc" and version "5" it becomes "abc$V.5". A non-blank alternate serial is put
                // in front with "$$$", and a non-blank login record id is added in brackets,
                // giving "abc$V.5[7]" for id "7". The serial check trims the value, but the
                // untrimmed value is what gets prefixed.
                string UserWithAccNo = RBObj.sUsername.Trim() + "$V." + TransferLibrary.strVersion;
                if (RBObj.ST_AltSerialNo.Trim() != "")
                {
                    UserWithAccNo = RBObj.ST_AltSerialNo + "$$$" + UserWithAccNo;
                }

                if (RBObj.ST_LoginRcdID.Trim() != "")
                {
                    UserWithAccNo = UserWithAccNo + "[" + RBObj.ST_LoginRcdID.Trim() + "]";
                }

                // Password
                string PasswordWithKey = RBObj.sPassword.Trim();

                // This status text stays in place if the connect reply is not 220; it is cleared
                // only on a 220 reply.
                RBObj.ST_ServerStatus = "Connecting to server...";

                // A port that cannot be converted, such as "abc", throws inside the try and the
                // catch falls back to 21.
                int iPort = 21;
                try
                {
                    iPort = Convert.ToInt32(RBObj.sSession_Port);
                }
                catch
                {
                    iPort = 21;
                }

                // The endpoint is stored on the session first, and the connect call below reads
                // its host name back from it.
                ftp.Session.RemoteEndPoint = new Dart.Ftp.IPEndPoint(RBObj.sSession_URL, iPort);

                if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                    WriteLogFile("StartTransfer() => Session connect begin...", 0, 1, 0);

                // Connect to FTP Server
                FtpReply rplyConnect = ftp.Connect(ftp.Session.RemoteEndPoint.HostNameOrAddress);

                // check if connection is established.
                if (rplyConnect.Code == 220)
                {
                    string Reply = rplyConnect.Text;
                    RBObj.ST_ServerStatus = "";

                    // Random.Next(99999) gives 0 to 99998, and "D5" pads it to five digits, so 42
                    // becomes "00042". The "00000" default stays only if that block throws.
                    string sBufferTimeString = "00000";
                    //BufferTimeString
                    try
                    {

                        Random rndBuffer = new Random();
                        sBufferTimeString = rndBuffer.Next(99999).ToString("D5");
                        rndBuffer = null;
                    }
                    catch (Exception ex)
                    {
                    }

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                    {
                        WriteLogFile(" ", 0, 1, 0);
                        WriteLogFile("StartTransfer() --> Step 1", 0, 1, 0);
                    }

                    // Converting back to int drops leading zeros, so "00042" becomes 42 and "42"
                    // is the text used as the key and appended after the separators.
                    int iBufferTime = Convert.ToInt32(sBufferTimeString);

                    string strUser = "";
                    string strPass = "";

                    // AdvFTPServer chooses between the class's Encrypt and LibObj.stringEncrypt,
                    // both keyed with the same buffer number. Only in the Encrypt branch does the
                    // password also get the separator and buffer number appended.
                    if (TransferLibrary.AdvFTPServer)
                    {
                        strUser = Encrypt(UserWithAccNo, Convert.ToString(iBufferTime));
                        strPass = Encrypt(PasswordWithKey, Convert.ToString(iBufferTime)) + "$$@$$" + iBufferTime.ToString();
                    }
                    else
                    {
                        strUser = RBObj.LibObj.stringEncrypt(UserWithAccNo, Convert.ToString(iBufferTime));
                        strPass = RBObj.LibObj.stringEncrypt(PasswordWithKey, Convert.ToString(iBufferTime));
                    }

                    // The user string gets "x" plus the separator and buffer number in both
                    // branches, so the server receives the key with the user name whichever
                    // encryption was used.
                    strUser = strUser + "x$$@$$" + iBufferTime.ToString();
                    FtpReply resp;

                    string strCurCmd = "REIN";
                    string retMessage = "";

                    // REIN goes first and its reply code is read but not acted on. The USER reply
                    // is checked next, and only a non-null reply with code 400 or higher stops the
                    // login.
                    resp = RBObj.SendCommandToServer(ftp, "REIN");
                    retMessage = RBObj.getFtpCode(resp);

                    strCurCmd = "USER";
                    resp = RBObj.SendCommandToServer(ftp, "USER " + strUser);
                    retMessage = RBObj.getFtpCode(resp);

                    // A refused USER logs the reply, logs out the session and returns, leaving
                    // every queued item in place for a later run.
                    if (resp != null && resp.Code >= 400)
                    {
                        WriteLogFile("StartTransfer() --> " + strCurCmd + " rejected: " + retMessage, 0, 1, 0);
                        RBObj.Session_Logout(ftp);
                        return;
                    }

                    strCurCmd = "PASS";
                    resp = RBObj.SendCommandToServer(ftp, "PASS " + strPass);
                    retMessage = RBObj.getFtpCode(resp);

                    // PASS is handled the same way as USER: a code of 400 or higher logs out and
                    // returns before any queue work.
                    if (resp != null && resp.Code >= 400)
                    {
                        WriteLogFile("StartTransfer() --> " + strCurCmd + " rejected: " + retMessage, 0, 1, 0);
                        RBObj.Session_Logout(ftp);
                        return;
                    }

                    // The ACCT reply is read but not checked, and the PWD and SYST replies are
                    // discarded, so failures there do not stop the login.
                    strCurCmd = "ACCT";
                    resp = RBObj.SendCommandToServer(ftp, "ACCT " + RBObj.sAccount);
                    retMessage = RBObj.getFtpCode(resp);

                    resp = RBObj.SendCommandToServer(ftp, "PWD");

                    resp = RBObj.SendCommandToServer(ftp, "SYST");

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                    {
                        WriteLogFile("StartTransfer() --> ST_SubFolder : " + RBObj.ST_SubFolder, 0, 1, 0);
                        WriteLogFile("StartTransfer() --> sTfrSubFolder : " + sTfrSubFolder, 0, 1, 0);
                    }

                    // At this point sTfrSubFolder still holds its empty initial value, so a
                    // non-empty ST_SubFolder is reset to empty and DoMakeDirectory is called with
                    // an empty name. Each row's own folder is applied later inside the loop.
                    if (RBObj.ST_SubFolder != sTfrSubFolder)
                    {
                        RBObj.ST_SubFolder = sTfrSubFolder;
                        RBObj.DoMakeDirectory(sTfrSubFolder);
                    }

                    sBufferTimeString = null;

                }
                else
                {
                    // A non-220 connect reply ends the call here without a logout, and the queue
                    // is left untouched.
                    WriteLogFile("StartTransfer() --> Initial connection failed!", 0, 1, 0);
                    return;
                }

            }

            // Covers both the reused connection and the fresh login. If the link is down the
            // method returns with the queue intact and the status back to "Connecting to
            // server...".
            if (!ftp.Connected)
            {
                WriteLogFile("StartTransfer(.) => ftp.Connected is disconnected : return", 0, 1, 0);
                RBObj.ST_ServerStatus = "Connecting to server...";
                return;
            }

            // Each dequeued item is handled entirely before the next one is dequeued. Its dtID is
            // the row index into objDTtransfer, so the table must not be reordered while items are
            // queued.
            while (transferQueue.TryDequeue(out TransferQueueItem currentOperation))
            {
                try
                {

                    // The throttle applies only when the memory override is off, other items
                    // remain and fewer of them remain than NumberOfConcurrentSessions. For
                    // example, with 4 sessions, 2 items left and a count of 3, the session is
                    // logged out, the current item goes back to the tail of the queue and the
                    // method returns.
                    if (!RBObj.bOverrideMemoryThreshold)
                    {
                        if (transferQueue.Count > 0)
                        {
                            if (transferQueue.Count < RBObj.NumberOfConcurrentSessions)
                            {
                                iCount = RBObj.ST_GetTransDetailsCNT();
                                if (iCount > transferQueue.Count)
                                {
                                    RBObj.Session_Logout(ftp);

                                    if (!ftp.Connected)
                                    {
                                        transferQueue.Enqueue(currentOperation);
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    // Every row read below uses this index.
                    int i = currentOperation.dtID;

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                        WriteLogFile("StartTransfer() --> Step 4", 0, 1, 0);

                    // This check only writes a log line and does not skip the item. The row reads
                    // below still run, and an exception from them reaches the catch at the end of
                    // the loop, which logs it and moves to the next item.
                    if (RBObj.objDTtransfer == null || RBObj.objDTtransfer.Rows[i] == null)
                    {
                        if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                            WriteLogFile("StartTransfer() --> (1)goto Next File. Because datatable is null or record count is 0.", 0, 1, 0);
                    }

                    // This first path has no subfolder; it is rebuilt with the subfolder a few
                    // lines below, and that second value is the one used.
                    sSourcePath = TransferLibrary.AppendBS(RBObj.SR_TemPath) + RBObj.objDTtransfer.Rows[i]["StoreName"].ToString();

                    // ID, OrigSize and PrepSize must convert to numbers; an empty value throws and
                    // the item is dropped through the outer catch rather than re-queued.
                    intFileID = Convert.ToInt32(RBObj.objDTtransfer.Rows[i]["ID"].ToString());
                    lngOrigSize = Convert.ToInt64(RBObj.objDTtransfer.Rows[i]["OrigSize"].ToString());
                    lngTraPrepSize = Convert.ToInt64(RBObj.objDTtransfer.Rows[i]["PrepSize"].ToString());

                    sorgFilePath = Convert.ToString(RBObj.objDTtransfer.Rows[i]["Filename"].ToString());

                    string sBBOrigName = "";

                    // A non-empty BBOrigName later stops ResetArchieveBit from being called for
                    // this file.
                    if (string.IsNullOrEmpty(RBObj.objDTtransfer.Rows[i]["BBOrigName"].ToString()))
                    {
                        sBBOrigName = "";
                    }
                    else
                    {
                        sBBOrigName = Convert.ToString(RBObj.objDTtransfer.Rows[i]["BBOrigName"].ToString());
                    }

                    long lngBBCatID = 0;

                    // An empty BBCatID becomes 0. A value above 0 later makes a transferred row's
                    // Status 3 instead of 2.
                    if (string.IsNullOrEmpty(RBObj.objDTtransfer.Rows[i]["BBCatID"].ToString()))
                    {
                        lngBBCatID = 0;
                    }
                    else
                    {
                        lngBBCatID = Convert.ToInt64(RBObj.objDTtransfer.Rows[i]["BBCatID"].ToString());
                    }

                    processStage = Convert.ToString(RBObj.objDTtransfer.Rows[i]["ProcessStage"].ToString());

                    iNgPathID = Convert.ToInt64(RBObj.objDTtransfer.Rows[i]["LPathID"].ToString());

                    sFilePathforDrateRel = Convert.ToString(RBObj.objDTtransfer.Rows[i]["Filename"].ToString());
                    sExtension = Convert.ToString(RBObj.objDTtransfer.Rows[i]["Extension"].ToString());

                    sTfrSubFolder = Convert.ToString(RBObj.objDTtransfer.Rows[i]["SubFolder"].ToString());
                    // Every slash is removed, not only leading or trailing ones, so "/Set1/"
                    // becomes "Set1" and "a/b" becomes "ab".
                    sTfrSubFolder = sTfrSubFolder.Replace("/", "");

                    sDestFileName = RBObj.objDTtransfer.Rows[i]["StoreName"].ToString();
                    // The staged source file is expected at the temp path, then the subfolder,
                    // then the store name. The remote name is the bare store name.
                    sSourcePath = TransferLibrary.AppendBS(RBObj.SR_TemPath) + TransferLibrary.AppendBS(sTfrSubFolder) + RBObj.objDTtransfer.Rows[i]["StoreName"].ToString();

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                    {
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> sBBOrigName: " + sBBOrigName, 0, 1, 0);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> lngBBCatID: " + lngBBCatID, 0, 1, 0);
                    }

                    // "MST" mode sends these lines to the per-file overload of WriteLogFile, keyed
                    // by file id and subfolder.
                    if (RBObj.strNpLog == "MST")
                    {
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Before transfer.", 0, 1, intFileID, sTfrSubFolder);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> sSourcePath: " + sSourcePath, 0, 1, intFileID, sTfrSubFolder);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> sorgFilePath: " + sorgFilePath, 0, 1, intFileID, sTfrSubFolder);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> lngTraOrigSize: " + lngOrigSize, 0, 1, intFileID, sTfrSubFolder);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> lngTraPrepSize: " + lngTraPrepSize, 0, 1, intFileID, sTfrSubFolder);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> objDTtransfer.Rows.Count: " + RBObj.objDTtransfer.Rows.Count, 0, 1, intFileID, sTfrSubFolder);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> currentOperation.dtID: " + currentOperation.dtID, 0, 1, intFileID, sTfrSubFolder);
                    }

                    try
                    {
                        // Both OneDrive fields are reset for every item first, so a failed read in
                        // the empty catch leaves them cleared rather than holding the previous
                        // file's id.
                        RBObj.sOneDriveDownloadFileID = "";
                        RBObj.IsOneDriveDownloadFile = false;

                        if (string.IsNullOrEmpty(RBObj.objDTtransfer.Rows[i]["OneDriveDownloadFileID"].ToString()))
                        {
                            RBObj.sOneDriveDownloadFileID = "";
                        }
                        else
                        {
                            RBObj.sOneDriveDownloadFileID = Convert.ToString(RBObj.objDTtransfer.Rows[i]["OneDriveDownloadFileID"].ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                        TransferLibrary.WriteLogFile("StartTransfer() --> Step 5", 0, 1, 0);

                    // Patch columns are read here only for an SQL temp database. Each read has its
                    // own try so that one missing column does not block the others.
                    if (RBObj.ST_DrateRel)
                    {
                        if (RBObj.IsSQLTempDatabase)
                        {
                            try
                            {
                                strBasePatchName = Convert.ToString(RBObj.objDTtransfer.Rows[i]["BasePatchName"].ToString());
                            }
                            catch
                            {
                            }

                            try
                            {
                                PatchCount = Convert.ToInt32(RBObj.objDTtransfer.Rows[i]["PatchCount"].ToString());
                            }
                            catch
                            {

                            }

                            try
                            {
                                PatchStatus = Convert.ToInt32(RBObj.objDTtransfer.Rows[i]["PatchStatus"].ToString());
                            }
                            catch
                            {

                            }

                            try
                            {
                                LastBaseName = Convert.ToString(RBObj.objDTtransfer.Rows[i]["LastBaseName"].ToString());
                            }
                            catch
                            {

                            }
                        }
                    }


                    // The plugin flag and name both come from the same Plugin column and are read
                    // again after the pause point below.
                    try
                    {
                        if (string.IsNullOrEmpty(RBObj.objDTtransfer.Rows[i]["Plugin"].ToString()))
                        {
                            WisPlugin = false;
                        }
                        else
                        {
                            WisPlugin = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        WisPlugin = false;
                    }

                    try
                    {
                        if (string.IsNullOrEmpty(RBObj.objDTtransfer.Rows[i]["Plugin"].ToString()))
                        {
                            sPluginName = "";
                        }
                        else
                        {
                            sPluginName = RBObj.objDTtransfer.Rows[i]["Plugin"].ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        sPluginName = "";
                    }

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                        WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 6", 0, 1, 0);

                    // The temp connection string uses integrated security unless both SQL user
                    // name and password are set. Conn_Timeout is appended with no separator of its
                    // own.
                    if (RBObj.IsSQLTempDatabase)
                    {
                        strDBTempConnString = "Server=" + RBObj.SQLServerName + ";Integrated security=SSPI;database=" + RBObj.SqlTempDatabaseName + RBObj.Conn_Timeout;

                        if (!string.IsNullOrEmpty(RBObj.SQLUserName) && !string.IsNullOrEmpty(RBObj.SQLPassword))
                            strDBTempConnString = "Server=" + RBObj.SQLServerName + ";database=" + RBObj.SqlTempDatabaseName + ";uid=" + RBObj.SQLUserName + ";pwd=" + RBObj.SQLPassword + ";Trusted_Connection=False" + RBObj.Conn_Timeout;

                        // The active temp string is recorded only in the SQL branch; the Jet
                        // branch leaves ActiveSQLTempDBConnString as it was.
                        RBObj.ActiveSQLTempDBConnString = strDBTempConnString;

                    }
                    else
                    {
                        strDBTempConnString = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + TransferLibrary.AppendBS(RBObj.SR_TempDBLocation) + RBObj.SR_TempDBName + "; Mode=16";
                    }

                    // DBType 0 selects an Access catalog file at MDBPath; any other value selects
                    // the RBBACKUP database on SQLServerName, with the same credential rule as
                    // above.
                    if (RBObj.DBType == 0)
                    {
                        strTransConnStr = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + TransferLibrary.AppendBS(RBObj.MDBPath) + RBObj.MDBName + "; Mode=16";
                    }
                    else
                    {
                        strTransConnStr = "Server=" + RBObj.SQLServerName + ";Integrated security=SSPI;database=RBBACKUP" + RBObj.Conn_Timeout;

                        if (!string.IsNullOrEmpty(RBObj.SQLUserName) && !string.IsNullOrEmpty(RBObj.SQLPassword))
                            strTransConnStr = "Server=" + RBObj.SQLServerName + ";database=RBBACKUP;uid=" + RBObj.SQLUserName + ";pwd=" + RBObj.SQLPassword + ";Trusted_Connection=False" + RBObj.Conn_Timeout;
                    }

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                    {
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + "). --> DBType : " + RBObj.DBType, 0, 1, 0);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + "). --> IsSQLTempDatabase : " + RBObj.IsSQLTempDatabase.ToString(), 0, 1, 0);
                        // The string goes through MaskConnectionPassword before logging so a pwd
                        // value never reaches the log text.
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + "). --> sTransConnStr : " + MaskConnectionPassword(strTransConnStr), 0, 1, 0);
                    }


                    // With an SQL temp database this stores the main catalog string, not
                    // strDBTempConnString, and that is the string the Cancel path passes to
                    // UpdateDBTemp_SQL.
                    if (RBObj.IsSQLTempDatabase) RBObj.SQLBTempConnString = strTransConnStr;

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                        WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 7", 0, 1, 0);

                    // This method only ever sets this flag to true.
                    RBObj.bSessionTransferinProgress = true;

                // Re-entered repeatedly while the status is "Pause"; each pass resets
                // IsFileTransferred and logs again.
                ContinuePause:

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                    {
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + "). --> 3.1", 0, 1, 0);
                    }

                    RBObj.IsFileTransferred = false;

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                        WriteLogFile("StartTransfer(" + intFileID.ToString() + "). --> BackupProgressStatus : " + RBObj.BackupProgressStatus.ToString(), 0, 1, 0);

                    // Cancel clears the data table, updates the temp database, sets "Completed"
                    // only if that update succeeds, and breaks out of the queue loop. The
                    // remaining items stay queued.
                    if (RBObj.BackupProgressStatus == "Cancel")
                    {
                        RBObj.objDTtransfer = null;

                        if (RBObj.IsSQLTempDatabase)
                        {
                            if (RBObj.UpdateDBTemp_SQL(RBObj.SQLBTempConnString, true))
                            {
                                RBObj.ST_TransferStatus = "Completed";
                            }
                        }
                        else
                        {
                            if (RBObj.UpdateDBTemp_MDB(RBObj.ST_DBTempConnString, true))
                            {
                                RBObj.ST_TransferStatus = "Completed";
                            }
                        }

                        break;
                    }

                    // Pause jumps straight back to the label with no delay, so the status is
                    // checked again and again until it changes.
                    if (RBObj.BackupProgressStatus == "Pause")
                    {
                        goto ContinuePause;
                    }

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                    {
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + "). --> 4.1", 0, 1, 0);
                    }


                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                        WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 8", 0, 1, 0);

                    // The OneDrive flag becomes true only for a non-empty id; the reset earlier in
                    // the item covers the empty case.
                    if (!string.IsNullOrEmpty(RBObj.sOneDriveDownloadFileID))
                        RBObj.IsOneDriveDownloadFile = true;

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                    {
                        WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> sOneDriveDownloadFileID: " + RBObj.sOneDriveDownloadFileID, 0, 1, 0);
                        WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> IsOneDriveDownloadFile: " + RBObj.IsOneDriveDownloadFile.ToString(), 0, 1, 0);
                    }

                    // Stage, file name and extension are read again after the pause point, so this
                    // file's later steps use these values.
                    processStage = Convert.ToString(RBObj.objDTtransfer.Rows[i]["ProcessStage"].ToString());
                    sFilePathforDrateRel = Convert.ToString(RBObj.objDTtransfer.Rows[i]["Filename"].ToString());
                    sExtension = Convert.ToString(RBObj.objDTtransfer.Rows[i]["Extension"].ToString());

                    //Plugin Check
                    try
                    {
                        if (string.IsNullOrEmpty(RBObj.objDTtransfer.Rows[i]["Plugin"].ToString()))
                        {
                            WisPlugin = false;
                        }
                        else
                        {
                            WisPlugin = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        WisPlugin = false;
                    }

                    try
                    {
                        if (string.IsNullOrEmpty(RBObj.objDTtransfer.Rows[i]["Plugin"].ToString()))
                        {
                            sPluginName = "";
                        }
                        else
                        {
                            sPluginName = RBObj.objDTtransfer.Rows[i]["Plugin"].ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        sPluginName = "";
                    }

                    // A positive LPathID means the full original path is fetched from the
                    // long-path store (Access or SQL by DBType) and replaces the Filename value.
                    iNgPathID = Convert.ToInt64(RBObj.objDTtransfer.Rows[i]["LPathID"].ToString());

                    if (iNgPathID > 0)
                    {
                        if (RBObj.DBType == 0)
                        {
                            sorgFilePath = RBObj.ST_GetFileName_256_MDB(strTransConnStr, iNgPathID);
                        }
                        else
                        {
                            sorgFilePath = RBObj.ST_GetFileName_256_SQL(iNgPathID);
                        }

                    }

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                    {
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 9", 0, 1, 0);
                        TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Before split", 0, 1, 0);
                    }

                    string strCompFileName = "";
                    string sProcessStage = "";

                    // The override forces stage "5" whatever the row says, which also makes
                    // bPRunFilesBool true.
                    if (RBObj.ST_OverrideNGTransfer)
                        processStage = "5";

                    if (processStage == "5")
                        bPRunFilesBool = true;
                    else
                        bPRunFilesBool = false;

                    // Split rows jump straight to NextSplit, skipping the existence check, size
                    // check, catalog writes and cleanup in this method.
                    if (Convert.ToBoolean(RBObj.objDTtransfer.Rows[i]["Split"]))
                        goto NextSplit;

                    if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                        WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 10", 0, 1, 0);

                    // If the staged file is missing, only Step 20 is logged and control falls to
                    // NextIteration with IsFileTransferred still false.
                    if (File.Exists(sSourcePath))
                    {
                        if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                            WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 11", 0, 1, 0);

                        // File ids accumulate across items as a comma-separated list, for example
                        // "12" and then "12,15".
                        if (string.IsNullOrEmpty(RBObj.ST_FileID))
                            RBObj.ST_FileID = intFileID.ToString();
                        else
                            RBObj.ST_FileID = RBObj.ST_FileID + "," + intFileID.ToString();

                        // The remote folder is created only when the subfolder differs from the
                        // previous item's, so consecutive files in one folder make a single
                        // DoMakeDirectory call.
                        if (RBObj.ST_SubFolder != sTfrSubFolder)
                        {
                            RBObj.ST_SubFolder = sTfrSubFolder;
                            RBObj.DoMakeDirectory(sTfrSubFolder);
                        }

                        // The progress label is taken from the culture INI file for any culture
                        // other than "English US", with "Transferring" as the fallback text.
                        RBObj.ini_Culture = new INIFile(RBObj.sCulturePath);
                        if (RBObj.ini_Culture == null || string.IsNullOrEmpty(RBObj.sCulturePath))
                            RBObj.sTransferProgress = "Transferring (" + TransferLibrary.FileSize(lngOrigSize) + ")";
                        else
                        {
                            if (RBObj.sCulture != "English US")
                                RBObj.sTransferProgress = RBObj.sTransferProgress = RBObj.ini_Culture.IniReadValue("frmZalroVel", "sTransferProgress2", "Transferring") + " (" + TransferLibrary.FileSize(lngOrigSize) + ")";
                            else
                                RBObj.sTransferProgress = "Transferring (" + TransferLibrary.FileSize(lngOrigSize) + ")";
                        }
                        try
                        {
                            // Any BCTransfer.ini next to the catalog is deleted for each item, and
                            // a failure to delete is ignored.
                            File.Delete(TransferLibrary.AppendBS(RBObj.MDBPath) + "BCTransfer.ini");
                        }
                        catch
                        { }


                        if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                            WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 12", 0, 1, 0);

                        // When the connection has dropped, the size check is skipped and control
                        // goes to NextIteration with the file counted as not transferred.
                        if (ftp.Connected)
                        {
                            // GetFileSize runs on the thread pool and receives nothing from this
                            // method, so its result depends on state outside these locals.
                            long lngFSize = await Task.Run(GetFileSize);

                            WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> lngFSize: " + lngFSize + "; " + lngTraPrepSize, 0, 1, 0);

                            // Success needs an exact match with the prepared size: a PrepSize of
                            // 1048576 and a reported 1048576 passes, while 1048575 does not.
                            if (lngTraPrepSize == lngFSize)
                            {
                                if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans")
                                    WriteLogFile("StartTransfer(" + intFileID.ToString() + "). ---> Size matched", 0, 1, 0);

                                RBObj.IsFileTransferred = true;
                                // Stage "4" marks the row as transferred; Status 3 is used for
                                // rows with a BBCatID above 0, otherwise 2.
                                RBObj.objDTtransfer.Rows[i]["ProcessStage"] = "4";

                                if (lngBBCatID > 0)
                                    RBObj.objDTtransfer.Rows[i]["Status"] = 3;
                                else
                                    RBObj.objDTtransfer.Rows[i]["Status"] = 2;

                                // The cloud file ids are copied from the class members
                                // GoogleDriveFileID and OneDriveFileID as they stand now, not from
                                // this row.
                                RBObj.objDTtransfer.Rows[i]["GoogleDriveFileID"] = GoogleDriveFileID;
                                RBObj.objDTtransfer.Rows[i]["OneDriveFileID"] = OneDriveFileID;

                                WriteLogFile("STORED as : " + TransferLibrary.AppendBS(sTfrSubFolder) + sDestFileName.ToString()
                                + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 3, 1, 0);
                                WriteLogFile("TRANSFERRED : " + sSourcePath.ToString() + " - (Orig.Size: "
                                + lngOrigSize.ToString() + " Bytes)", 3, 1, 0);

                                WriteLogFile("STORED SIZE: " + sorgFilePath.ToString()
                                + " - (Comp.Size: " + lngTraPrepSize.ToString() + " Bytes)", 2, 0, 0);

                                if (RBObj.IsOneDriveDownloadFile)
                                    WriteLogFile("FILE INTEGRITY VERIFIED: " + sorgFilePath.ToString() + " - (Orig.Size: "
                                + lngOrigSize.ToString() + " Bytes)" + RBObj.sOneDriveDownloadFileText, 1, 0, 0);
                                else
                                    WriteLogFile("FILE INTEGRITY VERIFIED: " + sorgFilePath.ToString() + " - (Orig.Size: "
                                + lngOrigSize.ToString() + " Bytes)", 1, 0, 0);

                                WriteLogFile("Trans.Size : " + lngFSize.ToString(), 3, 1, 0);

                                WriteLogFile("File Transferred - [F.ID] = " + intFileID.ToString() + " - [FileName] = " + sorgFilePath + "[" + RBObj.mlngFilesTransferred.ToString() + "]" + " - [Size] = " + lngOrigSize.ToString() + " - [P.Stage] = " + processStage.ToString(), 3, 1, 0);
                            }
                            else
                            {
                                // A size mismatch is only logged. There is no retry in this
                                // method, and the row and staged file are left as they are.
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> failed: " + lngFSize, 0, 1, 0);
                                goto NextIteration;
                            }


                        }


                        goto NextIteration;

                    }
                    else
                    {
                        if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                            WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 20", 0, 1, 0);


                    }


                // Reached after a size match, a mismatch, a missing file or a dropped connection;
                // IsFileTransferred tells these cases apart.
                NextIteration:

                    if (iNgPathID > 0)
                    {
                        if (!RBObj.IsFileTransferred)
                        {
                            if (bPRunFilesBool)
                            {
                                if (RBObj.DBType == 0)
                                {
                                    RBObj.DeleteLongPath256_MDB(strTransConnStr, iNgPathID);
                                }
                                else
                                {
                                    RBObj.DeleteLongPath256_SQL(iNgPathID);
                                }
                            }
                        }
                    }

                    // Catalog writes happen only for a verified transfer, in the Access or SQL
                    // catalog chosen by DBType.
                    if (RBObj.IsFileTransferred)
                    {
                        if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                            WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 16", 0, 1, 0);

                        if (RBObj.DBType == 0)
                        {
                            // If the Access insert fails, nothing else runs for this file: the
                            // staged file is kept and no patch or temp catalog update is made.
                            // This branch does not call IncrementFilesTransferred, unlike the SQL
                            // branch.
                            if (RBObj.InsertPrimaryCatalogforServerTransfer_MDB(strTransConnStr, i))
                            {
                                if (string.IsNullOrEmpty(sSourcePath))
                                {

                                }
                                else
                                {
                                    // The archive bit is reset on the original file only when it
                                    // is not a plugin file and has no BBOrigName.
                                    if (RBObj.IsFileTransferred)
                                    {
                                        if (WisPlugin == false)
                                        {
                                            if (!string.IsNullOrEmpty(sBBOrigName))
                                            {
                                            }
                                            else
                                            {
                                                RBObj.ResetArchieveBit(sorgFilePath);
                                            }

                                        }
                                    }
                                }

                                // The staged copy is deleted only after the catalog insert
                                // succeeded; a delete failure is logged with the path and not
                                // rethrown.
                                try
                                {
                                    if (File.Exists(sSourcePath))
                                    {
                                        File.Delete(sSourcePath);

                                    }
                                }
                                catch (Exception ex)
                                {
                                    TransferLibrary.WriteLogFile("Excp(StartTransfer(File.Exists)). Ex -- " + ex.Message.ToString(), 0, 1, 0);
                                    TransferLibrary.WriteLogFile("StartTransfer(" + intFileID.ToString() + "). -- sSourcePath : " + sSourcePath.ToString(), 0, 1, 0);
                                }

                                // Patch records are written only with ST_DrateRel set and for any
                                // plugin name other than "Exchange Server".
                                if (RBObj.ST_DrateRel)
                                {
                                    if (sPluginName != "Exchange Server")
                                    {
                                        string strBasePatchName_SQL = "";
                                        string LastBaseName_SQL = "";
                                        int PatchCount_SQL = 0;
                                        int PatchStatus_SQL = 0;

                                        // The Access branch always looks the file up in objDTpatch
                                        // by comparing IDs as strings, and uses the first matching
                                        // row.
                                        EnumerableRowCollection<DataRow> productRows = RBObj.objDTpatch.AsEnumerable().Where(r => r["ID"].ToString() == intFileID.ToString());

                                        if (productRows != null && productRows.Any())
                                        {

                                            //Create the filtered table as a DataTable
                                            DataTable FilteredProducttable = productRows.CopyToDataTable();

                                            if (FilteredProducttable != null && FilteredProducttable.Rows.Count > 0)
                                            {
                                                // A DBNull value converts to an empty string here,
                                                // and null integer columns become 0.
                                                strBasePatchName_SQL = Convert.ToString(FilteredProducttable.Rows[0]["BasePatchName"] ?? "");
                                                LastBaseName_SQL = Convert.ToString(FilteredProducttable.Rows[0]["LastBaseName"] ?? "");
                                                PatchCount_SQL = FilteredProducttable.Rows[0]["PatchCount"] is DBNull ? 0 : Convert.ToInt32(FilteredProducttable.Rows[0]["PatchCount"]);
                                                PatchStatus_SQL = FilteredProducttable.Rows[0]["PatchStatus"] is DBNull ? 0 : Convert.ToInt32(FilteredProducttable.Rows[0]["PatchStatus"]);

                                            }

                                            FilteredProducttable = null;
                                        }

                                        // A LastBaseName of "INS" in any case, such as "ins",
                                        // inserts a patch row; anything else, including empty,
                                        // updates an existing one keyed by the file name.
                                        if (LastBaseName_SQL.ToUpper() == "INS")
                                        {
                                            if (RBObj.InsertPatch_MDB(strTransConnStr,
                                            RBObj.SetID, sFilePathforDrateRel, sExtension,
                                            strBasePatchName_SQL,
                                            LastBaseName_SQL,
                                            PatchCount_SQL, PatchStatus_SQL))
                                            {

                                            }
                                        }
                                        else
                                        {
                                            if (RBObj.UpdatePatch_MDB(strTransConnStr,
                                            RBObj.SetID, sFilePathforDrateRel, sExtension,
                                            strBasePatchName_SQL,
                                            LastBaseName_SQL,
                                            PatchCount_SQL, PatchStatus_SQL, sFilePathforDrateRel))
                                            {

                                            }
                                        }

                                        strBasePatchName_SQL = null;
                                        LastBaseName_SQL = null;
                                        productRows = null;

                                    }

                                }

                                // This condition is true whenever SR_TempDBName is non-empty, even
                                // if the file is missing, and then the temp catalog entry for this
                                // id is cleared.
                                if (File.Exists(TransferLibrary.AppendBS(RBObj.SR_TempDBLocation) + RBObj.SR_TempDBName) || !string.IsNullOrEmpty(RBObj.SR_TempDBName))
                                {
                                    RBObj.ClearCatalogTempforServerTransfer_MDB(strDBTempConnString, intFileID, true, false, 0);
                                }
                            }
                        }
                        else
                        {
                            if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                            {
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 17", 0, 1, 0);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> sTransConnStr : " + MaskConnectionPassword(strTransConnStr), 0, 1, 0);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> i : " + i.ToString(), 0, 1, 0);
                            }
                            if (RBObj.strNpLog == "MST")
                            {
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Before MainDB Insert.", 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 17", 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> sTransConnStr : " + MaskConnectionPassword(strTransConnStr), 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> i : " + i.ToString(), 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> objDTtransfer.Rows.Count : " + RBObj.objDTtransfer.Rows.Count.ToString(), 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer (" + intFileID.ToString() + ") --> FileName : " + RBObj.objDTtransfer.Rows[i]["Filename"].ToString(), 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer (" + intFileID.ToString() + ") --> File : " + RBObj.objDTtransfer.Rows[i]["File"].ToString(), 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> sorgFilePath: " + sorgFilePath, 0, 1, intFileID, sTfrSubFolder);
                                WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> lngTraPrepSize: " + lngTraPrepSize.ToString(), 0, 1, intFileID, sTfrSubFolder);
                            }


                            // For long-path rows the SQL branch puts back the row's Filename in
                            // place of the path fetched earlier, before the catalog insert.
                            if (iNgPathID > 0)
                            {
                                sorgFilePath = RBObj.objDTtransfer.Rows[i]["Filename"].ToString();
                            }

                            // The SQL insert receives the row index plus id, store name, path,
                            // subfolder and prepared size. Only on success does the
                            // transferred-files counter grow by both sizes.
                            if (RBObj.InsertPrimaryCatalogforServerTransfer_SQL(strTransConnStr, i, intFileID, sDestFileName, sorgFilePath, sTfrSubFolder, lngTraPrepSize.ToString()))
                            {
                                RBObj.IncrementFilesTransferred(lngOrigSize, lngTraPrepSize);

                                if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                                    WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 18", 0, 1, 0);

                                if (string.IsNullOrEmpty(sSourcePath))
                                {

                                }
                                else
                                {
                                    if (RBObj.IsFileTransferred)
                                    {
                                        if (WisPlugin == false)
                                        {
                                            if (!string.IsNullOrEmpty(sBBOrigName))
                                            {

                                            }
                                            else
                                            {
                                                RBObj.ResetArchieveBit(sorgFilePath);
                                            }

                                        }
                                    }
                                }

                                try
                                {

                                    // As in the Access branch, the staged copy is removed only
                                    // after a successful catalog insert.
                                    if (File.Exists(sSourcePath))
                                    {
                                        File.Delete(sSourcePath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    TransferLibrary.WriteLogFile("Excp(StartTransfer(File.Exists)). Ex -- " + ex.Message.ToString(), 0, 1, 0);
                                    TransferLibrary.WriteLogFile("StartTransfer(). -- sSourcePath : " + sSourcePath.ToString(), 0, 1, 0);
                                }

                                //Patch logs - Start here
                                if (RBObj.ST_DrateRel)
                                {
                                    if (sPluginName != "Exchange Server")
                                    {
                                        string strBasePatchName_SQL = "";
                                        string LastBaseName_SQL = "";
                                        int PatchCount_SQL = 0;
                                        int PatchStatus_SQL = 0;

                                        // With an SQL temp database the patch values are the ones
                                        // read from the row before the pause point, or earlier
                                        // items' values if those reads failed. Otherwise they come
                                        // from objDTpatch.
                                        if (RBObj.IsSQLTempDatabase)
                                        {
                                            strBasePatchName_SQL = strBasePatchName;
                                            PatchCount_SQL = PatchCount;
                                            PatchStatus_SQL = PatchStatus;
                                            LastBaseName_SQL = LastBaseName;
                                        }
                                        else
                                        {

                                            EnumerableRowCollection<DataRow> productRows = RBObj.objDTpatch.AsEnumerable().Where(r => r["ID"].ToString() == intFileID.ToString());

                                            if (productRows != null && productRows.Any())
                                            {

                                                //Create the filtered table as a DataTable
                                                DataTable FilteredProducttable = productRows.CopyToDataTable();

                                                if (FilteredProducttable != null && FilteredProducttable.Rows.Count > 0)
                                                {


                                                    strBasePatchName_SQL = Convert.ToString(FilteredProducttable.Rows[0]["BasePatchName"] ?? "");
                                                    LastBaseName_SQL = Convert.ToString(FilteredProducttable.Rows[0]["LastBaseName"] ?? "");
                                                    PatchCount_SQL = FilteredProducttable.Rows[0]["PatchCount"] is DBNull ? 0 : Convert.ToInt32(FilteredProducttable.Rows[0]["PatchCount"]);
                                                    PatchStatus_SQL = FilteredProducttable.Rows[0]["PatchStatus"] is DBNull ? 0 : Convert.ToInt32(FilteredProducttable.Rows[0]["PatchStatus"]);

                                                }

                                                FilteredProducttable = null;
                                            }

                                            productRows = null;
                                        }

                                        // The same "INS" rule picks insert or update.
                                        // UpdatePatch_SQL takes no connection string, unlike
                                        // InsertPatch_SQL.
                                        if (LastBaseName_SQL.ToUpper() == "INS")
                                        {
                                            if (RBObj.InsertPatch_SQL(strTransConnStr,
                                            RBObj.SetID, sFilePathforDrateRel,
                                            sExtension, strBasePatchName_SQL,
                                            LastBaseName_SQL, PatchCount_SQL,
                                            PatchStatus_SQL))
                                            {

                                            }
                                        }
                                        else
                                        {
                                            if (RBObj.UpdatePatch_SQL(
                                            RBObj.SetID, sFilePathforDrateRel,
                                            sExtension, strBasePatchName_SQL,
                                            LastBaseName_SQL, PatchCount_SQL,
                                            PatchStatus_SQL, sFilePathforDrateRel))
                                            {

                                            }
                                        }

                                        strBasePatchName_SQL = null;
                                        LastBaseName_SQL = null;
                                    }

                                }
                                //Patch logs - End here

                                if (File.Exists(TransferLibrary.AppendBS(RBObj.SR_TempDBLocation) + RBObj.SR_TempDBName) || !string.IsNullOrEmpty(RBObj.SR_TempDBName))
                                {
                                    // The SQL catalog branch still clears the temp entry through
                                    // the Access-named method, using the temp connection string
                                    // built earlier.
                                    RBObj.ClearCatalogTempforServerTransfer_MDB(strDBTempConnString, intFileID, true, false, 0);
                                }

                                if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                                {
                                    WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> intFileID : " + intFileID, 0, 1, 0);
                                    WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 19", 0, 1, 0);
                                }

                            }
                            else
                            {

                                // A failed SQL insert logs Step 17.1 only; the staged file, row
                                // and temp entry are left in place.
                                if (RBObj.strNpLog == "True" || RBObj.strNpLog == "Trans" || RBObj.strNpLog == "Session")
                                    WriteLogFile("StartTransfer(" + intFileID.ToString() + ") --> Step 17.1", 0, 1, 0);

                            }
                        }



                    }

                // Reached by split rows and at the end of every other path for this item.
                NextSplit:

                    strCompFileName = null;
                    sProcessStage = null;


                }
                catch (Exception ex)
                {
                    // Any exception in an item is logged with its message only. The item is not
                    // re-queued and the loop moves on to the next one.
                    TransferLibrary.WriteLogFile(string.Format("StartTransferNew error: {0}", ex.Message), 0, 1, 0);
                }
            }

            // Written after the queue empties or after a Cancel break, but not after the early
            // returns above.
            TransferLibrary.WriteLogFile("StartTransferNew finished (queue empty).", 0, 1, 0);

        }

        /// <summary>
        /// Replaces each "pwd=" value up to the next semicolon, in any case, so
        /// "uid=u;pwd=xyz;Trusted_Connection=False" becomes
        /// "uid=u;pwd=****;Trusted_Connection=False". Null or empty input is returned unchanged.
        /// </summary>
        private static string MaskConnectionPassword(string connString)
        {
            if (string.IsNullOrEmpty(connString))
                return connString;

            return Regex.Replace(connString, "pwd=[^;]*", "pwd=****", RegexOptions.IgnoreCase);
        }

    }

}
