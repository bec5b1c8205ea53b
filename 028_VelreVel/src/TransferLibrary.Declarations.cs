using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using RBSysLibNet82;

namespace VelreVel
{
    // The log priorities the transfer code passes to WriteLogFile as its level.
    public enum eLoggingPriority
    {
        ltWRITETOFILE = 0,
        ltMEDIUM = 1
    }

    // Missing from the first commit: the fields, settings and small members that TransferLibrary's own code
    // (028 and 025) uses and never declares, and the members 014 calls that exist nowhere; written from their callers.
    public partial class TransferLibrary
    {
        // The culture INI and the other INI files the transfer code opens as TransferLibrary.INIFile.
        public class INIFile : global::INIFile
        {
            public INIFile(string INIPath) : base(INIPath) { }
        }

        // WriteLogFile: the level it keeps (LogLevel) and the debug log Transfer.log (ConnectFTP sets it).
        static int intLogLevel;
        static string strLog;

        // "True"/"Trans" (and "Debug"/"Session" in 025) turn on the step-by-step trace lines.
        public string strNpLog = "";

        // The batch rows being uploaded and the patch rows of a batch.
        DataTable objDTtransfer;
        DataTable objDTpatch;

        // Login settings (015 FtpSession and 017 frmEncryptionKey use the same defaults).
        bool gbUseAccount = true;
        bool mbLoginSendVersion = true;
        bool gbForcePassive = true;
        int gFTPTimeout = 60;
        bool bWKey = true;
        string sAccount = "";
        string sLoginRcdID = "";
        string sAltSerialNo = "";
        string strHotsiteURL = "";
        int intConnectAttempt = 0;
        cCryptoSys LibObj = new cCryptoSys();
        DESBytes.clsDESBytes desNEW = new DESBytes.clsDESBytes();
        // 025: AES login (Encrypt) instead of cCryptoSys for the session connection.
        public static bool AdvFTPServer = false;
        // 025: end point of the session connection and whether it is the connection already open.
        public string sSession_URL = "";
        public string sSession_Port = "";
        public bool isExistingFTPConn = false;

        // Backing fields of the properties of TransferLibrary.FtpSession, .BatchAndProperties and 025's .SessionTransfer.
        string sWelcomeMessage = "", sServerURL = "", sPort = "", sProductName = "", sLOGFolder = "", sServerStatus = "";
        string sServerQuotaError = "", sTCServerQuotaError = "", sAttemptWindow = "", sTransferProgress = "";
        string strBatchStatus = "", strTransferStatus = "", strTransferError = "", strServerTransferStatus = "", strOriTransferStatus = "";
        string ST_ServerQuotaErrdisplay = "";
        static bool bIsDropboxTransfer, bIsWasabiTransfer;
        static string sDropbox_AccessKey, sDropbox_SecretKey, sDropbox_RedirectUri, sDropbox_RefreshToken, sDropbox_AccessToken;
        static int iDropbox_ChunkSize, iDropbox_Timeout, iDropbox_RetryCount;
        bool bIsReverseSplit, bIsSqlTempDatabase;
        string sSQLBTempConnString, sActiveSQLTempDBConnString, _sqlTempTableName, _sqlTempDatabaseName;

        // Transfer state.
        string sync_Errormsg = "";
        string sTrans_DBError = "";
        string sFileExt = "";
        string sBuffer = "";
        string ST_FileID = "";
        string ST_SubFolder = "";
        List<string> sListWarning = new List<string>();
        SqlConnection DB_SQL_Connection = new SqlConnection();
        // BCTransfer.ini handshake with velreVel.exe.
        string sTraStat = "", sTraByte = "", sTraErrMsg = "", IsTraCom = "", IsTraStart = "";
        // Samba (UNC) paths: retries of a failed listing.
        bool bsNewSambaDR = false;
        int SambaRetry = 5;
        // Retries and pause (ms) on a locked Access temp catalog.
        const int MDB_RETRY_COUNT = 5;
        const int MDB_DELAY = 1000;

        // Settings 014 sets.
        public string SR_TempDBName = "";
        public string SR_TempDBLocation = "";
        public string SR_TemPath = "";
        public string ST_DRATEREL_TEMPPATH = "";
        public string sCulture = "";
        public string sCulturePath = "";
        public string SQLDBName = "";
        public string sLocalPath = "";
        public string sCloudPath = "";
        public string sC2DPath = "";
        public bool IsRestore = false;
        public Stopwatch swTransDB = new Stopwatch();
        public static string rbAWSAccessKey, rbAWSSecretKey, rbAWSBucketName, rbAWSRegionEndpoint;
        public static string GoogleDriveJasonName, GoogleDriveRootFolderID, FtpUsernName;
        public static bool IsS3Transfer, IsGoogleDriveTransfer, IsOneDriveTransfer, isBMR;

        /// <summary>Starts the upload loop StartTransfer on SR_TransferThread, as TransferBatchProcess starts a batch; false while
        /// an earlier loop still runs. ST_TransferStatus tells how it ended ("Completed", "Disconnected", "Error").</summary>
        public bool TransferProcess()
        {
            if (SR_TransferThread != null && SR_TransferThread.IsAlive)
                return false;
            ST_TransferStatus = "";
            SR_TransferThread = new System.Threading.Thread(StartTransfer);
            SR_TransferThread.IsBackground = true;
            SR_TransferThread.Start();
            return true;
        }

        /// <summary>WriteLogFile as 025 calls it, with the file ID and subfolder of the message.</summary>
        public static void WriteLogFile(string strmessage, int nLevel, int LogType, long lngFileID, string sSubFolder = "")
        {
            WriteLogFile(strmessage, nLevel, LogType);
        }

        // The catalog inserts of an upload on SQL Server: only the _OLD copies have a body.
        private bool InsertPrimaryCatalogforServerTransfer_SQL(string sTransConnectionString, int count)
        {
            return InsertPrimaryCatalogforServerTransfer_SQL_OLD(sTransConnectionString, count);
        }

        private bool InsertPrimaryCatalogforTransBatch_SQL(string sBatchConnString, int intSetID, string sTransConnectionString)
        {
            return InsertPrimaryCatalogforTransBatch_SQL_OLD(sBatchConnString, intSetID, sTransConnectionString);
        }

        /// <summary>SendCommandToServer on 025's Dart.Ftp connection: the reply, or the reply text of the error.</summary>
        private string SendCommandToServer(Dart.Ftp.Ftp ftp, string strCommand)
        {
            try
            {
                return ftp.Send(strCommand).ToString();
            }
            catch (Exception excpError)
            {
                return GetFTPReply(excpError.Message);
            }
        }

        /// <summary>The server to connect to: strFTPURL holds one "host[:port]" or a hot-site list separated by ';'.
        /// bNext moves on to the next one; null after the last.</summary>
        private string CurrentServer(bool bNext)
        {
            if (string.IsNullOrEmpty(strFTPURL))
                return strFTPURL;
            mIPArray = strFTPURL.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            miFailsafeCount = mIPArray.Length;
            if (bNext)
                miFailsafeIX++;
            if (miFailsafeIX < 0 || miFailsafeIX >= miFailsafeCount)
                return null;
            return mIPArray[miFailsafeIX].Trim();
        }

        /// <summary>The connection settings DoLogin uses, from the public ones 014 sets.</summary>
        private void SetFTPParameters()
        {
            strFTPURL = ST_OverrideHS ? serverURL : serverURL + strHotsiteURL;
            strFTPPort = ServerPort;
            sUsername = Username;
            sPassword = Password;
            sAccount = AccountGroup;
            if (Timeout > 0)
                gFTPTimeout = Timeout;
        }

        /// <summary>Writes a transfer database error into the session-info file that goes to the server.</summary>
        private void WriteBackupErrorinSessioninfo(string sError)
        {
            try
            {
                INIFile SessionInfo = new INIFile(AppendBS(MDBPath) + "%session$info.ini");
                SessionInfo.IniWriteValue("Session", "BackupError", sError);
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(WriteBackupErrorinSessioninfo()). Ex -- " + ex.Message, 0, 1);
            }
        }

        /// <summary>days:hours:minutes:seconds (002 calbeZo has the same).</summary>
        private static string FormattedTimeFromMilliSecond(TimeSpan t)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", t.Days, t.Hours, t.Minutes, t.Seconds);
        }

        // Events of 025's Dart.Ftp session connection: they go to the log.
        private void ftp_Progress(object sender, Dart.Ftp.ProgressEventArgs e)
        {
            if (bEnableTrace)
                WriteLogFile("ftp_Progress() --> " + e.RemoteFile + " : " + e.Position + " / " + e.Length, 0, 1);
        }

        private void ftp_Error(object sender, Dart.Ftp.ErrorEventArgs e)
        {
            WriteLogFile("ftp_Error() --> " + e.Exception.Message, 0, 1);
        }

        private void ftp_Connection_StateChanged(object sender, EventArgs e)
        {
            if (strNpLog == "True" || strNpLog == "Trans")
                WriteLogFile("ftp_Connection_StateChanged()", 0, 1);
        }

        private void ftp_ControlConnection_Log(object sender, Dart.Ftp.DataEventArgs e)
        {
            if (bEnableTrace)
                WriteLogFile((e.Sent ? "> " : "< ") + System.Text.Encoding.Default.GetString(e.Buffer).Trim(), 0, 1);
        }

        /// <summary>014: the catalog zip in sTempPath (sFile its name) encrypted in place with the product's method number
        /// (0 and 2..7 = DES, TDES, Blowfish, AES-128/192/256) and the key as the catalog stores it (Preferences.EncryptPW,
        /// encrypted), so that every copy (server, local mirror, cloud) keeps the server's name that garleRix looks for; ""
        /// when it fails.</summary>
        public string BCEncrypt(string sFile, string sTempPath, string sKey, int iEncMethod)
        {
            try
            {
                short hCrypSys = (short)(iEncMethod == 0 ? 0 : iEncMethod - 2);
                string sIn = AppendBS(sTempPath) + Path.GetFileName(sFile), sOut = sIn, sKeyHex = Reg_String2Hex(DecryptString(sKey));
                bool bFileOut = true, bEncrypt = true;
                if (iEncMethod == 1 || iEncMethod < 0 || iEncMethod > 7 || !LibObj.EncryptFile(ref hCrypSys, ref sIn, ref sOut, ref bFileOut, ref sKeyHex, ref bEncrypt))
                    return "";
                return sOut;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(BCEncrypt()). Ex -- " + ex.Message, 0, 1);
                return "";
            }
        }

        public string Reg_String2Hex(string sText)
        {
            return RBCommon.RKey.Reg_String2Hex(sText);
        }

        /// <summary>014: the escrow files (escrow.xNN) in the server root.</summary>
        public List<Files_List> Escrow_GetServerFiles()
        {
            return sync_GetServerFiles("", false, true).FindAll(f => f.Filename.ToLower().StartsWith("escrow.x"));
        }
    }
}
