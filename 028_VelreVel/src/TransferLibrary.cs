/*
 * Provides the data-access and helper layer of the transfer class. It holds string helpers for
 * Windows and '/'-separated paths and for names carrying a timestamp, a static log writer, and
 * routines for SQL Server and Access. The SQL helpers share one connection field,
 * DB_SQL_Connection, and one transaction field: a caller opens with SQLDB_Open, may begin a
 * transaction, runs commands through the Execute helpers, then commits or rolls back and closes.
 * The insert and delete API methods follow that open-execute-close path on the shared connection,
 * while the update method uses a local connection of its own. Most failures are logged through
 * WriteLogFile and turned into return values (false, -1, "Error", null) instead of being thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using Dart.PowerTCP.Ftp;
using Xceed.Zip;
using Xceed.FileSystem;
using System.Windows.Forms;

namespace VelreVel
{
    public partial class TransferLibrary
    {
        #region "Registry Constants"

        // 64B version
        // Registry constant for the Client Settings Key
        private const String REG_CLIENT_SETTINGS = @"Software\Quantum Tech, Inc.\Remote Backup\Settings";

        /// <summary>
        /// Same settings key as above under the Wow6432Node branch, which is where the registry
        /// shows the keys of 32-bit programs when it is read from a 64-bit process.
        /// </summary>
        private const String REG_CLIENT_SETTINGS_64 = @"SOFTWARE\Wow6432Node\Quantum Tech, Inc.\Remote Backup\Settings";

        #endregion

        #region "Declare Variables"

        /// <summary>
        /// Values for WriteLogFile's LogType argument: BACKUP_LOG sends the line to strBackupLog
        /// and DEBUG_LOG sends it to strLog; any other value writes nothing.
        /// </summary>
        private const int BACKUP_LOG = 0;
        private const int DEBUG_LOG = 1;

        // To avoid calling BACKUPNagent.dll dir library. It contains only Major version directory.
        public static string strBackupLog;
        /// <summary>
        /// WriteLogFile writes nothing while this is null or empty, so it must be set before any
        /// logging is expected; its text is also stamped into every debug-log line.
        /// </summary>
        public static string strVersion;
        public string BackupLogPath;

        //Database type SQL or Access - Client side
        public int DBType; //1-->Access, 2-->SQL

        // SQL DataBase
        public string gSQLConnectionString; // SQL Connection String : System / RunBackup

        #region "SQL Connection Declarations"
        /// <summary>
        /// Set by SQLDB_Begin_Transaction and attached to each command run by
        /// SQLDB_Execute_Non_Query; SQLDB_Commit and SQLDB_RollBack act on whichever transaction it
        /// holds last.
        /// </summary>
        private SqlTransaction mySQLtransaction;

        /// <summary>
        /// Shared result of the insert, update and delete API methods; each resets it to 0 on
        /// entry, so 0 is what they return when their statement never runs.
        /// </summary>
        private int SQLAffectedRows;

        #endregion
        
        // FTP.
        Ftp ftpClnt = new Ftp();
        private Listing lstEntriesNew;
        public string strFTPURL;
        public string strFTPPort;
        private int miFailsafeIX;
        private int miFailsafeCount;
        private String[] mIPArray;
        private string sFTPError;
        public string sUsername;
        public string sPassword;
        private string sFTPDirectory;


        private bool gbSecuredLogin;


        // SR_Transfer Thread
        private Thread BatchThread;

        // Transfer Progress(estimated)
        public int intTransferProgress = 0;

        #endregion

        #region "V3 CR"
        public string serverURL = "";
        public string ServerPort = "21";
        public string Username = "";
        public string Password = "";
        public string AccountGroup = "";
        public string SubFolder = "";
        public string Version = "";
        public int SetID = 0;
        public string TempPathLocation = ""; // Used for Transfer data to TempPathLocation folder. Pass empty string, Executable will run at RBDATA folder of App

        
        private bool bIsSPInsert;

        public string BackupProgressStatus = "";

        

        //Variables for Access
        //Single or multiple FilePath required ';'. CSV
        public string SQLServerName = "";
        public string SQLUserName = "";
        public string SQLPassword = "";
        public string MDBPath = "";
        public string MDBName = "";
        public long FileID = 0;

        public int Throttle = 10; //Default cpu throttle
        public int Timeout = 300; //Default Timeout
        public bool IsC2D = false;
        public bool IsServerBackup = false;
        public bool CatalogTemp = false;
        public bool IsLocalBackup = false;
        public bool IsCloudBackup = false;
        public bool isTransCompleted = false;

        public bool ST_IsDifferential; //Used for Create Differential
        public bool ST_ArchieveBit;

       // long show transfer file status to the user
        public long mlngLogSize = 0;

        // show transfer file status to the user
        static long lngLogSize = 0; 

        // Variables for File Retry
        long mlngFilesTransferred = 0;
        long mlngBytesTransferred = 0;
        long mlngFTPBytesTransferred = 0;
        long mlngFTPFileRetry = 0;
        int mlngFTPQueueLimit = 0;
        string sDBTempConnString;
        long mlngFileRetryCNT = 0;
        int mlngFileRetryAfter = 1;
        long mlngBytesPrepared = 0;
        long mlngFilesNotTransferred = 0;
        long mlngBytesNotTransferred = 0;

        #endregion "V3 CR"

        // Per DrateRel
        private Thread SR_TransferThread;
        public bool bOverrideNGTransfer = false;
        public bool isPrepCompleted = false;
        public bool bDrateRel = false;
        public bool bOverrideHS = false;

        //Optimum Transfer
        public int intPatchMode = -1; //0-->disable , anything other than 0 enable
        public bool bVerifyEach = true;
        public bool bVerifyBaseFileinServer = false;
        public bool bVerifyFileinServer = true;
        public bool bUsePassive = true;

        //Temporarilly added for CR.....
        bool IsFileTransferred = false;
        
        //log file verbose
        bool bEnableTrace = false;

        // Check restart support
        public bool bRestartSupported = true;

        public int intIntegrityMaxRetry = 3;

        // To resolve SQLCommand TimeOut
        private int intCommandTimeOut = 90000;
        //Added for FTP Connection timeout
        private int intConnectionTimeOut = 90000;
        public bool bOverrideTransfer = false;
        public bool bTransferwithOldClient = false;

        // Represents Samba path retry status
        int SambaRetryCNT = 0;
        // Represents Samba path file exist retry status
        int SambaFileRetryCNT = 0;
        INIFile ini_Culture;
        public bool bTestConn = false;

        //Zip Event delegates              
        private ZipFileException zipFileExceptionHandler;
        private ZipComplete zipCompleteHandler;

        //Encrypt Event delegates      
        private EncryptComplete encryptCompleteHandler;
        private EncryptInProgess encryptInProgressHandler;
        private EncryptError encryptErrorHandler;
        //When you are setting the event delegate, set the scope of the event handler

        //Zip Method
        private static ZipProgess zipProgressHandler;


        #region "CrypComp Dll"

        // CrypComp Dll. Encryption Function.
        [System.Runtime.InteropServices.DllImport("Stamin32", EntryPoint = "DxXCrypted", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        public static extern string DxXCrypted(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string Txt, 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string Key, 
            long Offset);

        #endregion
        #region "DBTransfer Functions"
        // Write_Log_File function of BackUpTask.dll
        public static void WriteLogFile(string strmessage, int nLevel = 0, int LogType = DEBUG_LOG)
        {
            // A line is written only if intLogLevel is at least nLevel and strVersion is set. For
            // example, with intLogLevel 0 a call at nLevel 0 writes and a call at nLevel 1 is
            // dropped. Callers in this file pass (message, 0, 1), which means level 0 to the debug
            // log. Every exception, file I/O errors included, is swallowed so logging never
            // interrupts the caller.
            try
            {
                string strMsg;
                string strLogMsg;

                DateTime DT = System.DateTime.Now;

                if (intLogLevel >= nLevel && !String.IsNullOrEmpty(strVersion))
                {
                    // The backup-log line carries only date, time and message; the debug-log line
                    // built next also carries strVersion and the " : T : " marker.
                    strMsg = " " + DT.ToShortDateString() + " " + DT.ToLongTimeString() + " " + strmessage;
                    strLogMsg = DT.ToShortDateString() + " " + DT.ToLongTimeString() + " " + strVersion + " : T : " + strmessage;
                    // The two branches differ only in target path and line format. Each opens its
                    // file in append mode, writes one UTF-8 line, closes it and then passes the
                    // same path to Split_Logfile.
                    if (LogType == BACKUP_LOG)
                    {
                        StreamWriter sw = new StreamWriter(strBackupLog, true, System.Text.Encoding.UTF8);
                        sw.WriteLine(strMsg);
                        sw.Close();
                        Split_Logfile(strBackupLog);
                    }
                    else if (LogType == DEBUG_LOG)
                    {
                        // UTF8 for non-ASCII text
                        StreamWriter sw = new StreamWriter(strLog, true, System.Text.Encoding.UTF8);
                        sw.WriteLine(strLogMsg);
                        sw.Close();
                        Split_Logfile(strLog);
                    }
                    

                }
            }
            catch (Exception caught)
            { }
        }
        /// <summary>
        /// Guarantees a trailing backslash so a file name can be appended directly: "C:\data"
        /// becomes "C:\data\", and a root such as "F:\" is returned as it is. A null argument
        /// throws.
        /// </summary>
        private static string AppendBS(string strA)
        {
            string functionReturnValue;
            if (strA.EndsWith("\\"))
            {
                functionReturnValue = strA;  //For Root Directory i.e: F:\
            }
            else
            {
                functionReturnValue = strA + "\\";
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Converts every forward slash to a backslash, e.g. "dir/sub/f.txt" becomes
        /// "dir\sub\f.txt"; nothing else is normalised.
        /// </summary>
        private static string ReverseFS(string strA)
        {
            return strA.Replace("/", "\\");                       
        }

        /// <summary>
        /// Joins a base path and a subfolder with '/', leaving one separator between them and one
        /// at the end. Example: ("/root", "/sub") gives "/root/", then "sub" with its leading slash
        /// dropped, then "/", for "/root/sub/". An empty sSub gives just "/root/". sSub must not be
        /// null, because the check against "" lets null through to StartsWith.
        /// </summary>
        private static string AppendFS(string strA, string sSub)
        {
            

            string functionReturnValue;
            if (strA.EndsWith("/"))
            {
                functionReturnValue = strA;
            }
            else
            {
                functionReturnValue = strA + "/";
            }

            // A subfolder that already ends in '/' is not given a second one, so ("/root", "sub/")
            // also yields "/root/sub/".
            if (sSub != "")
            {
                if (sSub.StartsWith("/"))
                {
                    functionReturnValue = functionReturnValue + sSub.Substring(1, sSub.Length - 1);
                }
                else
                {
                    functionReturnValue = functionReturnValue + sSub;
                }
                if (!sSub.EndsWith("/"))
                {
                    functionReturnValue = functionReturnValue + "/";
                }
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Returns the text after the last backslash by searching again from just past each hit.
        /// Trace for "C:\dir\a.txt": the search from 1 finds 2, so iStart is 3; from 3 it finds 6,
        /// so iStart is 7; the next search returns -1 and the loop ends, giving "a.txt". The search
        /// starts at index 1, so a backslash at position 0 is never a split point, and input with
        /// no other backslash comes back unchanged.
        /// </summary>
        private static string FileNameOnly(string sIn)
        {
            
            int iPos;
            int iStart = 0;
            string functionReturnValue = "";
            iPos = 1;

            if (sIn.Length > 0)
            {
                while (iPos > 0)
                {
                    // The IndexOf result of -1 both ends the loop and leaves iStart at the last
                    // position found; an empty string skips the loop through the length check
                    // above.
                    iPos = sIn.IndexOf("\\", iPos);
                    if (iPos > 0)
                    {
                        iPos = iPos + 1;
                        iStart = iPos;
                    }
                }
            }
            if (iStart > 0)
            {
                functionReturnValue = sIn.Substring(iStart, sIn.Length - iStart);
            }
            else
            {
                functionReturnValue = sIn;
            }
            return functionReturnValue;

        }


        /// <summary>
        /// Same scan as FileNameOnly with '/' as the separator: for "/dir/sub/f.txt" the search
        /// from 1 finds 4 and then 8, giving "f.txt". A single leading '/' is ignored, so "/f.txt"
        /// is returned whole.
        /// </summary>
        private static string FileNameOnlyFS(string sIn)
        {
            

            int iPos;
            int iStart = 0;
            string functionReturnValue = "";
            iPos = 1;

            if (sIn.Length > 0)
            {
                while (iPos > 0)
                {
                    iPos = sIn.IndexOf("/", iPos);
                    if (iPos > 0)
                    {
                        iPos = iPos + 1;
                        iStart = iPos;
                    }
                }
            }
            if (iStart > 0)
            {
                functionReturnValue = sIn.Substring(iStart, sIn.Length - iStart);
            }
            else
            {
                functionReturnValue = sIn;
            }
            return functionReturnValue;

        }

        /// <summary>
        /// Same scan as FileNameOnly, but it keeps the prefix up to and including the last
        /// backslash: "C:\dir\a.txt" gives "C:\dir\". With no backslash past index 0 the input is
        /// returned unchanged. There is no length guard here, so the input must have at least one
        /// character; IndexOf with start index 1 on an empty string throws.
        /// </summary>
        private static string FilePath(string sIn)
        {
            int iPos;
            int iStart = 0;
            string functionReturnValue = "";
            iPos = 1;
            while (iPos > 0)
            {
                iPos = sIn.IndexOf("\\", iPos);
                if (iPos > 0)
                {
                    iPos = iPos + 1;
                    iStart = iPos;
                }

            }

            if (iStart > 0)
            {
                functionReturnValue = sIn.Substring(0, iStart);
            }
            else
            {
                functionReturnValue = sIn;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Strips the last extension by scanning back to the final dot: "a.tar.gz" gives "a.tar".
        /// The loop stops at index 1, so a dot at position 0 (".hidden") is not treated as an
        /// extension and that name, like one without any dot, is returned unchanged.
        /// </summary>
        private static string OnlyFileName(string sIn)
        {
            

            int iIdx;
            string sBaseName = "";

            sBaseName = sIn;


            string strA = sBaseName;
            for (iIdx = strA.Length - 1; iIdx >= 1; iIdx--)
            {
                if (strA.Substring(iIdx, 1) == ".")
                {
                    sBaseName = strA.Substring(0, iIdx);
                    break; 
                }

            }

            return sBaseName;
        }

        /// <summary>
        /// Scans back to the last '/' and returns the text from index 1 up to it, dropping both the
        /// first character and that slash: for "/dir/sub/f.txt" the last '/' is at 8, so
        /// Substring(1, 7) gives "dir/sub". If the only '/' is at index 0, or there is none, the
        /// result is "".
        /// </summary>
        private static string GetFilePathFS(string strIn)
        {
            int iPos;
            string sBuffer = "";

            for (iPos = strIn.Length - 1; iPos > 0; iPos--)
            {
                if (strIn.Substring(iPos, 1) == "/")
                {
                    sBuffer = strIn.Substring(1, iPos - 1);
                    break;
                }
            }

            return sBuffer;

        }

        /// <summary>
        /// Returns the three characters just before the last dot; a name ending "abc.ntr" yields
        /// "abc". Null or empty input, or a name with no dot, gives "". If fewer than three
        /// characters precede the dot, Substring throws and nothing here catches it.
        /// </summary>
        private static string extFromNewFileName(string sIn)
        {
            int intx;
            string functionReturnValue = "";

            if (sIn != "" && sIn != null)
            {
                intx = sIn.LastIndexOf('.');
                if (intx >= 0)
                {
                    functionReturnValue = sIn.Substring(intx - 3, 3);
                }                
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Reads a 12-digit yyyyMMddHHmm stamp that sits just before the last dot and parses it as
        /// a DateTime. The digits are rebuilt as "yyyy-MM-dd HH:mm" before Convert.ToDateTime is
        /// called. If that parse fails, or the input is null, empty or has no dot, the fixed
        /// fallback value is returned. The Substring calls sit outside the try, so a name with
        /// fewer than 12 characters before the dot throws to the caller.
        /// </summary>
        private static DateTime timeStampfromFilename(string sIn)
        {
            int intx;            
            string sFileBackness ="";
            string sTime ="";
            
            DateTime functionReturnValue = Convert.ToDateTime("1/1/2000 1:00:00 PM");
            
            if (sIn != "" && sIn != null)
            {
                intx = sIn.LastIndexOf('.');
                if (intx >= 0)
                {
                    //collect yyyymmdd part from xxxx.ntr                    
                    sFileBackness = sIn.Substring(intx - 12, 4) + "-" + sIn.Substring(intx - 8, 2) + "-" + sIn.Substring(intx - 6, 2);
                    //collect HHMM part from xxxx.ntr                                        
                    sTime = sIn.Substring(intx - 4, 2) + ":" + sIn.Substring(intx - 2, 2);
                    // Only the parse is guarded; an out-of-range field such as month 13 lands in
                    // the catch and produces the same fallback as a missing stamp.
                    try
                    {
                        functionReturnValue = Convert.ToDateTime(sFileBackness + " " + sTime);
                    }
                    catch (Exception ex)
                    {
                        functionReturnValue = Convert.ToDateTime("1/1/2000 1:00:00 PM");
                    }

                }                
            }


            return functionReturnValue;
        }

        /// <summary>
        /// Static alias over strLog, the debug-log path that WriteLogFile uses for DEBUG_LOG.
        /// </summary>
        private static string LogFile
        {
            get 
            { 
                return strLog;
            } 
            set 
            { 
                strLog = value; 
            } 
        }

        #region "Log Settings"

        /// <summary>
        /// Wraps intLogLevel, the threshold each message's nLevel is checked against in
        /// WriteLogFile. WriteLogFile is static and reads this value, so setting it through any
        /// instance changes it for every instance.
        /// </summary>
        public int LogLevel
        {
            set
            {
                intLogLevel = value;
            }

            get
            {
                return intLogLevel;
            }
        }
        #endregion

        #region Database Transfer Operations

        public bool IsSPInsert
        {
            get{return bIsSPInsert;}
            set{bIsSPInsert = value;}
        }

        /// <summary>
        /// Masks a password in a connection string before it is logged by replacing the exact
        /// "password=&lt;value&gt;;" text that SQLDB_Open and UpdateRecordstoSQLDB build. Example:
        /// "...;uid=u;password=abc;persist..." becomes "...;uid=u;password=****;persist...". Null
        /// or empty arguments return the string untouched, which covers integrated-security
        /// strings.
        /// </summary>
        private static string HidePassword(string strConnection, string strPassword)
        {
            if (String.IsNullOrEmpty(strConnection) || String.IsNullOrEmpty(strPassword))
            {
                return strConnection;
            }
            return strConnection.Replace("password=" + strPassword + ";", "password=****;");
        }

        /// <summary>
        /// Builds gSQLConnectionString and opens the shared DB_SQL_Connection with it. It uses a
        /// SQL login when strUserName is non-empty and Windows integrated security otherwise.
        /// Returns true once the connection is open. A SqlException is logged and gives false;
        /// other exception types pass to the caller. InsertRecordstoSQLDB and DeleteRecordstoSQLDB
        /// pair it with SQLDB_Close after their statement.
        /// </summary>
        private bool SQLDB_Open(string DB_Error_String, string strDBName, string strSerName, string strUserName, string strPassword)
        {

            try
            {
                if (strUserName != "")
                {
                    // A null strUserName also takes this branch, since only "" is tested, and is
                    // then concatenated as empty text.
                    gSQLConnectionString = "Initial Catalog=" + strDBName + ";Data Source=" + strSerName + ";uid=" + strUserName + ";password=" + strPassword + ";persist security info=false;";
                }
                else
                {
                    gSQLConnectionString = "Initial Catalog=" + strDBName + ";Data Source=" + strSerName + ";integrated security=SSPI;persist security info=false;";
                }


                // Verbose tracing throughout this file runs only when strNpLog is exactly "True"
                // or "Trans"; the comparison is case-sensitive.
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("gSQLConnectionString : " + HidePassword(gSQLConnectionString, strPassword), 0, 1);
                }


                // If Connection already open : Close it first.
                if (DB_SQL_Connection.State == System.Data.ConnectionState.Open)
                {
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("State Opened.", 0, 1);
                    }
                    // SqlConnection refuses a new ConnectionString while it is open, so an open
                    // connection is closed first.
                    SQLDB_Close();
                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("State Closed.", 0, 1);
                    }
                }

                DB_SQL_Connection.ConnectionString = gSQLConnectionString;
                // Open Connection
                DB_SQL_Connection.Open();
                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("State Opened.", 0, 1);
                }


                return true;


            }
            catch (SqlException ex)
            {
                int i;
                string strException;
                i = 0;

                strException = "";
                // Gathers every SqlError in the exception, each prefixed with its index, into one
                // text block.
                for (i = 0; i < ex.Errors.Count; i++)
                {
                    strException = strException + "Index #" + i + "\\nSQLException: " + ex.Errors[i].ToString() + "\\n";
                }


                DB_Error_String = strException;

                strException = "Excp(SQLDB_Open()). Ex. : " + ex.Message.ToString();
                WriteLogFile(strException, 0, 1);
                WriteLogFile("SQLDB_Open() --> SQLConnectionString : " + HidePassword(gSQLConnectionString, strPassword), 0, 1);
                return false;
            }
        }

        /// <summary>
        /// Closes and then disposes the shared connection. A failure is logged and not rethrown.
        /// </summary>
        private void SQLDB_Close()
        {
            try
            {
                DB_SQL_Connection.Close();
                DB_SQL_Connection.Dispose();
            }
            catch (Exception ex)
            {
                string strException = "Excp(SQLDB_Close()). Ex. : " + ex.Message.ToString();
                WriteLogFile(strException, 0, 1);
            }
        }


        /// <summary>
        /// Starts a ReadCommitted transaction on the shared connection and keeps it in
        /// mySQLtransaction. The connection must already be open through SQLDB_Open, and
        /// SQLDB_Execute_Non_Query must run after this call for its command to join. A failure is
        /// logged and leaves mySQLtransaction with its previous value.
        /// </summary>
        private void SQLDB_Begin_Transaction()
        {
            try
            {
                //Ideal isolation which is also word for standard SQL and many enterprise transaction tracking needs
                mySQLtransaction = DB_SQL_Connection.BeginTransaction(IsolationLevel.ReadCommitted);
            }
            catch (Exception ex)
            {
                string strException = "Excp(SQLDB_Begin_Transaction()). Ex. : " + ex.Message.ToString();
                WriteLogFile(strException, 0, 1);
            }
        }


        /// <summary>
        /// Commits whatever mySQLtransaction holds; if none was ever begun, the null-reference
        /// exception is caught and logged like any other failure.
        /// </summary>
        private void SQLDB_Commit()
        {
            try
            {
                mySQLtransaction.Commit();
            }
            catch (Exception ex)
            {
                string strException = "Excp(SQLDB_Commit()). Ex. : " + ex.Message.ToString();
                WriteLogFile(strException, 0, 1);
            }
        }


        /// <summary>
        /// Rolls back whatever mySQLtransaction holds, with the same catch-and-log handling as
        /// SQLDB_Commit.
        /// </summary>
        private void SQLDB_RollBack()
        {
            try
            {
                mySQLtransaction.Rollback();
            }
            catch (Exception ex)
            {
                string strException = "Excp(SQLDB_RollBack()). Ex. : " + ex.Message.ToString();
                WriteLogFile(strException, 0, 1);
            }
        }

        /// <summary>
        /// Runs DB_SP_Name as a text command on the shared connection within mySQLtransaction,
        /// adding the first DB_Total_Parameters entries of DB_Param_Array. Returns the affected-row
        /// count, or -1 after a logged SqlException. Other exceptions still propagate, and the
        /// finally block disposes the command in every case. With a count of 0 the array is never
        /// read, so a caller may pass an array of nulls, as InsertRecordstoSQLDB does.
        /// </summary>
        private int SQLDB_Execute_Non_Query(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, System.Data.SqlClient.SqlParameter[] DB_Param_Array)
        {
            int i = 0;
            //global parameter int DB_Total_Parameters
            int iTotalParams = 0;

            SqlCommand objSQLCommand = new SqlCommand();
            objSQLCommand.Connection = DB_SQL_Connection;
            // SqlCommand.CommandTimeout is measured in seconds, so intCommandTimeOut of 90000
            // allows 25 hours.
            objSQLCommand.CommandTimeout = intCommandTimeOut;
            // When a local transaction is pending on the connection, SqlClient rejects a command
            // that does not carry it, so the transaction is assigned even when it may be null.
            objSQLCommand.Transaction = mySQLtransaction;
            //CommandType.Text and CommandType.StoredProcedure
            objSQLCommand.CommandType = CommandType.Text;
            objSQLCommand.CommandText = DB_SP_Name;

            // Load all parameters
            objSQLCommand.Parameters.Clear();
            if (DB_Total_Parameters > 0)
            {
                iTotalParams = 0;

                for (iTotalParams = 0; iTotalParams < DB_Total_Parameters; iTotalParams++)
                {
                    objSQLCommand.Parameters.Add(DB_Param_Array[iTotalParams]);
                }
            }

            try
            {
                // Execute Connection
                i = objSQLCommand.ExecuteNonQuery();
                // On success both this Dispose and the one in finally run; the second call has no
                // further effect.
                objSQLCommand.Dispose();
                DB_Error_String = "";
                return i;
            }
            catch (SqlException ex)
            {
                int iLoop;
                string strException;

                iLoop = 0;
                strException = "";
                for (iLoop = 0; iLoop < ex.Errors.Count; iLoop++)
                {
                    strException = strException + "Index #" + iLoop + "\\nSQLException: " + ex.Errors[iLoop].ToString() + "\\n";
                }

                DB_Error_String = strException;
                i = -1;
                
                strException = "Excp(DB_Execute_Non_Query()). Ex. : " + ex.Message.ToString();
                WriteLogFile(strException, 0, 1);

                return i;
            }
            finally
            {
                objSQLCommand.Dispose();
            }
        }

        
        /// <summary>
        /// Runs a text command and returns the first column of the first row as a string, using the
        /// same parameter loading as SQLDB_Execute_Non_Query. After a SqlException it returns the
        /// literal "Error", which callers must check for. If the query returns no rows,
        /// ExecuteScalar gives null and ToString throws a NullReferenceException that is not caught
        /// here.
        /// </summary>
        private string SQLDB_Execute_Query_Scalar(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, System.Data.SqlClient.SqlParameter[] DB_Param_Array)
        {
            //Create input command object to store query
            System.Data.SqlClient.SqlCommand DB_SQL_Command_Object = new SqlCommand();

            string strNextNo = "";

            try
            {
                int iTotalParams;
                //global parameter int DB_Total_Parameters
                iTotalParams = 0;

                // Set command properties and query
                DB_SQL_Command_Object.Connection = DB_SQL_Connection;
                DB_SQL_Command_Object.CommandTimeout = intCommandTimeOut;
                DB_SQL_Command_Object.CommandType = CommandType.Text;
                DB_SQL_Command_Object.CommandText = DB_SP_Name;

                // Load all parameters                
                if (DB_Total_Parameters > 0)
                {
                    iTotalParams = 0;

                    //SQL Connection Parameter variable is Zero Based.
                    for (iTotalParams = 0; iTotalParams < DB_Total_Parameters; iTotalParams++)
                    {
                        DB_SQL_Command_Object.Parameters.Add(DB_Param_Array[iTotalParams]);
                    }

                }

                // Execute Connection
                strNextNo = DB_SQL_Command_Object.ExecuteScalar().ToString();
                DB_Error_String = "";

                return strNextNo;

            }
            catch (SqlException ex)
            {
                int iLoop;
                string strException;

                iLoop = 0;
                strException = "";
                for (iLoop = 0; iLoop < ex.Errors.Count; iLoop++)
                {
                    strException = strException + "Index #" + iLoop + "\\nSQLException: " + ex.Errors[iLoop].ToString() + "\\n";
                }

                strNextNo = "Error";
                DB_Error_String = strException;

                strException = "Excp(DB_Execute_Query_Scalar()). Ex. : " + ex.Message.ToString();
                WriteLogFile(strException, 0, 1);

                return strNextNo;

            }
            finally
            {
                DB_SQL_Command_Object.Dispose();
            }

        }
        /// <summary>
        /// Same flow as SQLDB_Execute_Non_Query, but mySQLtransaction is not attached and some
        /// errors get their own log message. Returns the number of rows affected, or -1 after a
        /// SqlException.
        /// </summary>
        private int SQLDB_Execute_Non_Query_Delete(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, System.Data.SqlClient.SqlParameter[] DB_Param_Array)
        {
            int i = 0;
            //global parameter int DB_Total_Parameters
            int iTotalParams = 0;

            SqlCommand objSQLCommand = new SqlCommand();
            objSQLCommand.Connection = DB_SQL_Connection;
            objSQLCommand.CommandTimeout = intCommandTimeOut;
            //CommandType.Text and CommandType.StoredProcedure
            objSQLCommand.CommandType = CommandType.Text;
            objSQLCommand.CommandText = DB_SP_Name;

            // Load all parameters
            if (DB_Total_Parameters > 0)
            {
                iTotalParams = 0;

                for (iTotalParams = 0; iTotalParams < DB_Total_Parameters; iTotalParams++)
                {
                    objSQLCommand.Parameters.Add(DB_Param_Array[iTotalParams]);
                }
            }

            // Execute Connection
            try
            {
                i = objSQLCommand.ExecuteNonQuery();
                objSQLCommand.Dispose();
                DB_Error_String = "";
                return i;
            }
            catch (SqlException ex)
            {
                int iLoop;
                string strException;

                iLoop = 0;
                strException = "";
                for (iLoop = 0; iLoop < ex.Errors.Count; iLoop++)
                {
                    strException = strException + "Index #" + iLoop + "\\nSQLException: " + ex.Errors[iLoop].ToString() + "\\n";
                }

                DB_Error_String = strException;
                i = -1;
                // SQL Server error 547 is a constraint conflict, such as a foreign key in other
                // rows that still references the row being deleted; the log then asks for those
                // dependencies to be removed first.
                if (ex.Number == 547)
                {
                    strException = "Excp(DB_Execute_Non_Query_Delete()). Ex. : Cannot delete this record." + System.Environment.NewLine + " First remove dependencies...";
                    WriteLogFile(strException, 0, 1);
                }
                else
                {
                    strException = "Excp(DB_Execute_Non_Query_Delete()). Ex. : " + ex.Message.ToString();
                    WriteLogFile(strException, 0, 1);
                }

                return i;
            }
            finally
            {
                objSQLCommand.Dispose();
            }
        }


        /// <summary>
        /// Unlike the other helpers this sets CommandType.StoredProcedure, so DB_SP_Name must be a
        /// procedure name. Returns an open SqlDataReader, or null after a logged SqlException. The
        /// connection strings built by SQLDB_Open do not enable multiple active result sets, so the
        /// caller must close the reader before the shared connection runs another command.
        /// </summary>
        private SqlDataReader SQLDB_Execute_Query_Reader(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, System.Data.SqlClient.SqlParameter[] DB_Param_Array)
        {


            //Create input command object to store query
            System.Data.SqlClient.SqlCommand DB_SQL_Command_Object = new SqlCommand();

            System.Data.SqlClient.SqlDataReader DB_SQL_DataReader_Object = null;


            try
            {

                int iTotalParams;
                //global parameter int DB_Total_Parameters


                iTotalParams = 0;

                // Set command properties and query
                DB_SQL_Command_Object.Connection = DB_SQL_Connection;
                DB_SQL_Command_Object.CommandTimeout = intCommandTimeOut;
                DB_SQL_Command_Object.CommandType = CommandType.StoredProcedure;
                DB_SQL_Command_Object.CommandText = DB_SP_Name;

                if (DB_Total_Parameters > 0)
                {
                    iTotalParams = 0;

                    //SQL Connection Parameter variable is Zero Based.
                    for (iTotalParams = 0; iTotalParams < DB_Total_Parameters; iTotalParams++)
                    {
                        DB_SQL_Command_Object.Parameters.Add(DB_Param_Array[iTotalParams]);
                    }
                    

                }

                // Execute Reader in Connection
                DB_SQL_DataReader_Object = DB_SQL_Command_Object.ExecuteReader(CommandBehavior.Default);
                DB_Error_String = "";
                return DB_SQL_DataReader_Object;

            }
            catch (SqlException ex)
            {
                int iLoop;
                string strException;

                iLoop = 0;
                strException = "";
                for (iLoop = 0; iLoop < ex.Errors.Count; iLoop++)
                {
                    strException = strException + "Index #" + iLoop + "\\nError: " + ex.Errors[iLoop].ToString() + "\\n";
                }

                DB_SQL_DataReader_Object = null;
                DB_Error_String = strException;

                strException = "Excp(DB_Execute_Query_Reader()). Ex. : " + DB_Error_String.ToString();
                WriteLogFile(strException, 0, 1);

                return DB_SQL_DataReader_Object;
            }
            finally
            {
                DB_SQL_Command_Object.Dispose();
            }


        }
        /// <summary>
        /// Fills a DataSet from a text command through SqlDataAdapter. There is no try block, so
        /// any exception reaches the caller. Fill opens the connection itself if it is closed and
        /// returns it to its prior state afterwards.
        /// </summary>
        private DataSet SQLDB_Execute_Dataset(string DB_SP_Name, int DB_Total_Parameters, string DB_Error_String, System.Data.SqlClient.SqlParameter[] DB_Param_Array)
        {

            //Create input command object to store query
           System.Data.SqlClient.SqlCommand DB_SQL_Command_Object = new SqlCommand();
                        

            int iTotalParams;
            //global parameter int DB_Total_Parameters


            iTotalParams = 0;

            // Set command properties and query
            DB_SQL_Command_Object.Connection = DB_SQL_Connection;
            DB_SQL_Command_Object.CommandTimeout = intCommandTimeOut;
            DB_SQL_Command_Object.CommandType = CommandType.Text;
            DB_SQL_Command_Object.CommandText = DB_SP_Name;

            if (DB_Total_Parameters > 0)
            {
                iTotalParams = 0;

                //SQL Connection Parameter variable is Zero Based.
                for (iTotalParams = 0; iTotalParams < DB_Total_Parameters; iTotalParams++)
                {
                    DB_SQL_Command_Object.Parameters.Add(DB_Param_Array[iTotalParams]);
                }


            }
           
            DB_Error_String = "";


            System.Data.SqlClient.SqlDataAdapter da=new SqlDataAdapter(DB_SQL_Command_Object);
            System.Data.DataSet ds = new DataSet();

            da.Fill(ds);

            return ds;
        }


        #endregion

        #region "API Insert"

        /// <summary>
        /// Api to insert records back to SQL Central DB from API invoke.
        /// </summary>
        /// <param name="strQuery">Query / Strored Procedure</param>
        /// <param name="strDBName">Database Name</param>
        /// <param name="strSerName">Server Name of IP</param>
        /// <param name="strUserName">Login ID</param>
        /// <param name="strPassword">Login Password</param>
        /// <returns>No. of affected rows</returns>

        private int InsertRecordstoSQLDB(string strQuery, string strDBName, string strSerName, string strUserName, string strPassword)
        {
            // Opens the shared connection, runs strQuery as command text with no parameters
            // through SQLDB_Execute_Non_Query, and closes it again. Returns the row count, -1 when
            // the statement fails, or 0 when the connection cannot be opened.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling InsertRecordstoSQLDB().", 0, 1);
            }
            
            SQLAffectedRows = 0;

            try
            {
                //SQLDB_Open() builds the connection string.

                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("InsertRecordstoSQLDB(). --> strQuery : " + strQuery , 0, 1);
                }
                
                if (SQLDB_Open("open", strDBName, strSerName, strUserName, strPassword))
                {
                    //Passing Parameters

                    System.Data.SqlClient.SqlParameter[] dbconn = new SqlParameter[1];

                    // A parameter count of 0 means the one null slot in dbconn is never read.
                    SQLAffectedRows = SQLDB_Execute_Non_Query(strQuery, 0, "", dbconn);

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("InsertRecordstoSQLDB(). --> SQLAffectedRows : " + SQLAffectedRows.ToString(), 0, 1);
                    }
                     
                    SQLDB_Close();
                }
                return SQLAffectedRows;

            }
            catch (Exception ex)
            {
                // Reached when SQLDB_Open or the command throws a non-SQL exception; the value
                // returned is whatever SQLAffectedRows held at that point, normally 0.
                WriteLogFile("Excp(InsertRecordstoSQLDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("InsertRecordstoSQLDB(). --> Query : " + strQuery.ToString(), 0, 1);
                WriteLogFile("InsertRecordstoSQLDB(). --> Server Name : " + strSerName.ToString(), 0, 1);
                WriteLogFile("InsertRecordstoSQLDB(). --> DB Name : " + strDBName.ToString(), 0, 1);
                WriteLogFile("InsertRecordstoSQLDB(). --> User Name : " + strUserName.ToString(), 0, 1);
                WriteLogFile("InsertRecordstoSQLDB(). --> Password : ****", 0, 1);
                return SQLAffectedRows;
            }
        }

        #endregion

        #region "API Update"

        /// <summary>
        /// Api to update records back to SQL Central DB from API invoke.
        /// </summary>
        /// <param name="strQuery">Query / Strored Procedure</param>
        /// <param name="strDBName">Database Name</param>
        /// <param name="strSerName">Server Name of IP</param>
        /// <param name="strUserName">Login ID</param>
        /// <param name="strPassword">Login Password</param>
        /// <returns>No. of affected row.</returns>

        private int UpdateRecordstoSQLDB(string strQuery, string strDBName, string strSerName, string strUserName, string strPassword)
        {
            // Builds the connection string with the same rules as SQLDB_Open, but runs strQuery on
            // a local SqlConnection without mySQLtransaction, so the shared connection stays
            // untouched; gSQLConnectionString is still overwritten. A failing statement is logged
            // inside the command's catch and leaves SQLAffectedRows at 0, so this path returns 0
            // where the insert path would return -1.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling UpdateRecordstoSQLDB().", 0, 1);
            }
            
            SQLAffectedRows = 0;

            try
            {
                if (strUserName != "")
                {
                    gSQLConnectionString = "Initial Catalog=" + strDBName + ";Data Source=" + strSerName + ";uid=" + strUserName + ";password=" + strPassword + ";persist security info=false;";
                }
                else
                {
                    gSQLConnectionString = "Initial Catalog=" + strDBName + ";Data Source=" + strSerName + ";integrated security=SSPI;persist security info=false;";
                }

                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("UpdateRecordstoSQLDB(). --> gSQLConnectionString : " + HidePassword(gSQLConnectionString, strPassword), 0, 1);
                }
                // Local connection, distinct from DB_SQL_Connection, so this update does not close
                // or replace a connection another helper may hold open.
                SqlConnection con = new SqlConnection(gSQLConnectionString);
                
                try
                {
                    string sQuery = strQuery;
                    //Update SQL

                    con.Open();
                    using (SqlCommand commandall = new SqlCommand(sQuery, con))
                    {
                        try
                        {
                            //Passing Parameters
                            SQLAffectedRows = commandall.ExecuteNonQuery();

                            if (strNpLog == "True" || strNpLog == "Trans")
                            {
                                WriteLogFile("UpdateRecordstoSQLDB(). --> SQLAffectedRows : " + SQLAffectedRows.ToString(), 0, 1);
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLogFile("Excp(UpdateRecordstoSQLDB(ExecuteNonQuery)). Ex -- " + ex.Message.ToString(), 0, 1);
                            WriteLogFile("UpdateRecordstoSQLDB(). --> SQL ConnectionString : " + HidePassword(gSQLConnectionString, strPassword), 0, 1);

                            WriteLogFile("UpdateRecordstoSQLDB(). --> Query : " + strQuery.ToString(), 0, 1);
                        }

                        commandall.Dispose();
                    }
                    try
                    {
                        con.Close();
                        con.Dispose();
                    }
                    catch (Exception ex)
                    {
                        WriteLogFile("Excp(UpdateRecordstoSQLDB(con.Close)). Ex -- " + ex.Message.ToString(), 0, 1);
                    }
                }
                finally
                {
                    // This Dispose runs even if Open throws; after the explicit Close and Dispose
                    // above, it has no further effect.
                    if (con != null)
                        ((IDisposable)con).Dispose();
                }


                return SQLAffectedRows;
            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(UpdateRecordstoSQLDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("UpdateRecordstoSQLDB(). --> SQL ConnectionString : " + HidePassword(gSQLConnectionString, strPassword), 0, 1);
                WriteLogFile("UpdateRecordstoSQLDB(). --> Query : " + strQuery.ToString(), 0, 1);
                return SQLAffectedRows;
            }
        }
        #endregion

        #region "API Delete"

        /// <summary>
        /// Api to delete records back to SQL Central DB from API invoke.
        /// </summary>
        /// <param name="strQuery">Query / Strored Procedure</param>
        /// <param name="strDBName">Database Name</param>
        /// <param name="strSerName">Server Name of IP</param>
        /// <param name="strUserName">Login ID</param>
        /// <param name="strPassword">Login Password</param>
        /// <returns>No. of affected rows of SQLCommand Delete</returns>
        private int DeleteRecordstoSQLDB(string strQuery, string strDBName, string strSerName, string strUserName, string strPassword)
        {
            // Opens the shared connection, runs strQuery through SQLDB_Execute_Non_Query_Delete,
            // and closes it. Returns the rows deleted, -1 on a SQL error such as a constraint
            // conflict, or 0 when the connection cannot be opened.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling DeleteRecordstoSQLDB().", 0, 1);
            }
            
            SQLAffectedRows = 0;

            try
            {
                if (SQLDB_Open("open", strDBName, strSerName, strUserName, strPassword))
                {


                    //Passing Parameters

                    System.Data.SqlClient.SqlParameter[] dbconn = new SqlParameter[1];


                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("DeleteRecordstoSQLDB(). --> strQuery : " + strQuery ,0 ,1);
                    }
                    SQLAffectedRows = SQLDB_Execute_Non_Query_Delete(strQuery, 0, "", dbconn);

                    if (strNpLog == "True" || strNpLog == "Trans")
                    {
                        WriteLogFile("DeleteRecordstoSQLDB(). --> SQLAffectedRows : " + SQLAffectedRows.ToString(), 0, 1);
                    }
                    SQLDB_Close();
                }
                return SQLAffectedRows;

            }
            catch (Exception ex)
            {
                WriteLogFile("Excp(DeleteRecordstoSQLDB()). Ex -- " + ex.Message.ToString(), 0, 1);
                WriteLogFile("DeleteRecordstoSQLDB(). --> Query : " + strQuery.ToString(),0 ,1);
                WriteLogFile("DeleteRecordstoSQLDB(). --> DB Name : "+ strDBName.ToString() , 0, 1);
                WriteLogFile("DeleteRecordstoSQLDB(). --> Server Name : " + strSerName.ToString() ,0 ,1);
                WriteLogFile("DeleteRecordstoSQLDB(). --> User Name : "+ strUserName.ToString() , 0, 1);
                WriteLogFile("DeleteRecordstoSQLDB(). --> Password : ****", 0 , 1);
                return SQLAffectedRows;
            }
        }

        #endregion

        #region "V3 Get Data Access"
        /// <summary>
        /// Function to get data from c2d access Database.
        /// </summary>
        /// <param name="strDBPath">Path to find the Access database</param>
        /// <param name="strDBFile">Name of the Access database. With .MDB extension</param>
        /// <param name="sSQL">SQL String</param>
        /// <param name="srcTableName">Table Name</param>
        /// <returns>Returns an dataTable, from client access database</returns>
        private DataTable GetData_MDB(string strDBPath, string strDBFile, string sSQL, string srcTableName)
        {
            // Reads the Access file at AppendBS(strDBPath) + strDBFile through the Jet 4.0 OLE DB
            // provider, fills a DataSet table named srcTableName from sSQL, and returns the first
            // table. Returns null when the file is missing, when the fill fails and creates no
            // table, or on any other exception. Errors are logged, and nothing is thrown to the
            // caller.
            if (strNpLog == "True" || strNpLog == "Trans")
            {
                WriteLogFile("Calling GetData_MDB().", 0 ,1);
            }
            DataTable functionReturnValue = null;

            try
            {
                System.Data.DataSet oDs = new DataSet();
                string dbConn = null;

                dbConn = "Provider=Microsoft.Jet.Oledb.4.0;Data Source=" + AppendBS(strDBPath) + strDBFile + "; Mode=16";

                if (strNpLog == "True" || strNpLog == "Trans")
                {
                    WriteLogFile("GetData_MDB() --> dbConn : " + dbConn.ToString(), 0, 1);
                    WriteLogFile("GetData_MDB() --> sSQL : " + sSQL.ToString(), 0, 1);
                }

                try
                {

                    // Checking for the file first means a missing database is logged by name and
                    // yields null without any provider error.
                    if (File.Exists(AppendBS(strDBPath) + strDBFile))
                    {
                        //You use the OleDbConnection object to connect to a 
                        //data source such as an Access database.
                        System.Data.OleDb.OleDbConnection oConn = new System.Data.OleDb.OleDbConnection();
                        oConn.ConnectionString = dbConn;
                        oConn.Open();
                        //OleDbCommand object is a representation of an SQL command to retrieve
                        System.Data.OleDb.OleDbCommand oCmd = new System.Data.OleDb.OleDbCommand(sSQL, oConn);
                        // Seconds again, as for the SQL commands: 90000 allows 25 hours.
                        oCmd.CommandTimeout = intCommandTimeOut;
                        try
                        {
                            //OleDbDataAdapter retrieves a result set from the database and 
                            //passes it to a table in a DataSet
                            System.Data.OleDb.OleDbDataAdapter oDataAdapter = new System.Data.OleDb.OleDbDataAdapter(oCmd);
                            // The table is filled under the name srcTableName, but the result is
                            // read from index 0; the two are the same table here because the
                            // DataSet is new and filled once.
                            oDataAdapter.Fill(oDs, srcTableName);
                            oDataAdapter.Dispose();
                        }
                        catch (Exception ex)
                        {
                            WriteLogFile("Excp(GetData_MDB(Adapter)). Ex -- " + ex.Message.ToString(), 0, 1);
                        }
                        try
                        {
                            oCmd.Dispose();
                            oConn.Close();
                            oConn.Dispose();
                        }
                        catch (Exception ex)
                        {
                        }

                        try
                        {
                            // If Fill threw, the DataSet has no tables and functionReturnValue
                            // stays null.
                            if ((oDs != null) && (oDs.Tables != null) && (oDs.Tables.Count > 0))
                            {
                                functionReturnValue = oDs.Tables[0];
                            }

                        }
                        catch (Exception ex)
                        {
                            WriteLogFile("Excp(GetData_MDB(ds)). Ex -- " + ex.Message.ToString(), 0, 1);
                            functionReturnValue = null;
                        }
                    }
                    else
                    {
                        WriteLogFile("GetData_MDB(). File doesn't exist. File : " + AppendBS(strDBPath) + strDBFile , 0, 1);
                    }
                }
                catch (Exception ex)
                {
                    WriteLogFile("Excp(GetData_MDB()). Ex -- " + ex.Message.ToString() , 0, 1);
                    WriteLogFile("GetData_MDB(). --> Query : "+ sSQL.ToString() , 0, 1);
                    WriteLogFile("GetData_MDB(). --> Connectionstring : " + dbConn.ToString() , 0 , 1);
                    functionReturnValue = null;

                }
                try
                {
                    oDs.Dispose();
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                functionReturnValue = null;
            }
            return functionReturnValue;
        }
        #endregion
        #endregion
    }
}
