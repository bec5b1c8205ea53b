/*
 * Holds the settings and running state of a backup scan-and-prepare engine. This covers include
 * and exclude filters, attribute, date and size filters, destination flags for local, server,
 * cloud and C2D targets, database connections, counters, timers and events. Nearly every member is
 * a plain get/set wrapper over a backing field, so an instance is configured by assigning
 * properties. The constructor creates the filter lists and empty list strings, and the Add methods
 * extend each list and its pipe-joined string together. The destination flags and most of the
 * cloud settings are static, so one value is shared by every ScanEngine in the process, while
 * ResetBatch zeroes the batch counters on the stored cPrepSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Timers;
using Xceed.Zip;

using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;

using System.Runtime.InteropServices;
using System.Data.SqlClient;

using System.Xml.Serialization;


using Xceed.FileSystem;

using Delimon.Win32.IO;
using System.Diagnostics;

using System.Linq;

using VssLibrary;




using System.Threading;

using System.Collections.Concurrent;




namespace ScanLibrary
{
    // [ComSourceInterfaces(typeof(IScanEngine))] stands once, on ScanEngine.Vss32AndCatalog.cs
    

    public partial class ScanEngine
    {
        #region Events and delegates




        /// <summary>
        /// Field-like events are null until a handler is attached, so any code raising
        /// FileSelectedEvent, FileExceptionEvent or SelectedFileEvent has to check for null first.
        /// </summary>
        public event FileSelected FileSelectedEvent;

        public event FileException FileExceptionEvent;

        public event SelectedFile SelectedFileEvent;

        #endregion

        #region private members
        /// <summary>
        /// Starts as an empty string, so BackupAuditExtension never returns null unless a caller
        /// assigns null.
        /// </summary>
        private string sBackupAuditExtension = string.Empty;

        /// <summary>
        /// Defaults to 0 until BackupSetNameID is assigned.
        /// </summary>
        private int iBackupSetNameID;

        public int BackupSetNameID
        {
            get { return iBackupSetNameID; }
            set { iBackupSetNameID = value; }
        }

        public string BackupAuditExtension
        {
            get { return sBackupAuditExtension; }
            set { sBackupAuditExtension = value; }
        }

        #endregion

        #region decla
        /// <summary>
        /// generates unique ID to each prepared files in multithreaded execution for transfer name
        /// </summary>
        private long lngMultiFilePreparedCount;

        /// <summary>
        /// computes size of each files that are prepared in batch(multithreaded)
        /// </summary>
        private long lngMultiBytesPrepared;


        /// <summary>
        /// computes compress size of each files that are prepared in batch(multithreaded)
        /// </summary>
        private long lngMultiCBytesPrepared;

        /// <summary>
        /// queue to add file information to be used in preparation
        /// </summary>
        private ConcurrentQueue<StructCompressEncrypt> preparationQueue;
        #endregion

        #region parallel activities
        /// <summary>
        /// decides whether preparation should be executed using multithreading strategy
        /// </summary>
        private bool bParallelPreparation;
        /// <summary>
        /// Plain flag with no side effects; setting it starts no threads by itself.
        /// </summary>
        public bool ParallelPreparation
        {
            get { return bParallelPreparation; }
            set { bParallelPreparation = value; }
        }

        /// <summary>
        /// to hold number of multiple thread to be used in executions
        /// </summary>
        private int iParallelThreadCount;
        /// <summary>
        /// No range check is made: 0 or a negative count is stored exactly as given.
        /// </summary>
        public int ParallelThreadCount
        {
            get { return iParallelThreadCount; }
            set { iParallelThreadCount = value; }
        }
        # endregion

        /// <summary>
        /// Static, so one timer reference is shared by every instance; it is declared but not
        /// created here, so it stays null until assigned.
        /// </summary>
        private static System.Timers.Timer Split_timer;
        /// <summary>
        /// Instance field with no accessor; it stays 0 until code in this class assigns it.
        /// </summary>
        private long originalFileSize;

        /// <summary>
        /// Static SplitProgress reads the splitprogress field and is shared process-wide. The
        /// instance property Splitprogress at the end of the class differs only in letter case and
        /// holds a separate value in sSplitprogress, so writing one never changes the other.
        /// </summary>
        public static string SplitProgress
        {
            get { return splitprogress; }
            set { splitprogress = value; }
        }
        /// <summary>
        /// Defaults to false, so paths are not preserved unless PreservePath is set to true.
        /// </summary>
        private bool bpreservepath = false;
        public bool PreservePath 
        {
            get { return bpreservepath; }
            set { bpreservepath = value; }
        }
        #region Cloud Variables-S3

        #region Cloud Variables-Dropbox

        //S3 and Dropbox variables
        private string strsplitsize = String.Empty;
        /// <summary>
        /// Stored as text with no parsing or validation here, so an empty or non-numeric value is
        /// accepted as given.
        /// </summary>
        public string strSplitSize
        {
            get { return strsplitsize; }
            set { strsplitsize = value; }
        }
        /// <summary>
        /// Cloud, local and C2D destination folders all start as empty strings, not null.
        /// </summary>
        private string cloudDestinationFolder = String.Empty;
        public string CloudDestinationFolder
        {
            get { return cloudDestinationFolder; }
            set { cloudDestinationFolder = value; }
        }

        private string localDestinationFolder = String.Empty;
        public string LocalDestinationFolder
        {
            get { return localDestinationFolder; }
            set { localDestinationFolder = value; }
        }
       
        private string c2dDestinationFolder = String.Empty;
        public string C2dDestinationFolder
        {
            get { return c2dDestinationFolder; }
            set { c2dDestinationFolder = value; }
        }

        //Destination variables
        private static bool bIsDropboxTransfer = false;
        /// <summary>
        /// Static flag: setting it through any instance or through the type changes it for all
        /// engines at once.
        /// </summary>
        public static bool IsDropboxTransfer
        {
            get { return bIsDropboxTransfer; }
            set { bIsDropboxTransfer = value; }
        }

        /// <summary>
        /// The Dropbox credential properties are static, so every engine in the process reads and
        /// writes the same value.
        /// </summary>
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

        /// <summary>
        /// No validation is done, so a chunk size of 0 or less is stored unchanged.
        /// </summary>
        public static  int Dropbox_ChunkSize
        {
            get { return iDropbox_ChunkSize; }
            set { iDropbox_ChunkSize = value; }
        }

        /// <summary>
        /// Stored as given. The unit is not fixed by anything in this class.
        /// </summary>
        public static int Dropbox_Timeout
        {
            get { return iDropbox_Timeout; }
            set { iDropbox_Timeout = value; }
        }

        /// <summary>
        /// A retry count of 0 or less is stored unchanged.
        /// </summary>
        public static int Dropbox_RetryCount
        {
            get { return iDropbox_RetryCount; }
            set { iDropbox_RetryCount = value; }
        }

        #endregion Cloud Variables-Dropbox

        #region S3
        //Destination variables
        private static bool bIsWasabiTransfer = false;
        /// <summary>
        /// The Wasabi, S3, Dropbox, Google Drive and OneDrive flags are independent statics.
        /// Nothing here stops more than one of them from being true at the same time.
        /// </summary>
        public static bool IsWasabiTransfer
        {
            get { return bIsWasabiTransfer; }
            set { bIsWasabiTransfer = value; }
        }

        private static bool bIsS3Transfer = false;
        public static bool IsS3Transfer
        {
            get { return bIsS3Transfer; }
            set { bIsS3Transfer = value; }
          }

        /// <summary>
        /// The region endpoint is kept as a plain string with no check against known regions.
        /// </summary>
        public static string rbAWSRegionEndpoint
        {
            get { return sAWSRegionEndpoint; }
            set { sAWSRegionEndpoint = value; }
        }

        public static string rbAWSAccessKey
        {
            get { return sAWSAccessKey; }
            set { sAWSAccessKey = value; }
        }
        public static string rbAWSSecretKey
        {
            get { return sAWSSecretKey; }
            set { sAWSSecretKey = value; }
        }
        public static string rbAWSBucketName
        {
            get { return sAWSBucketName; }
            set { sAWSBucketName = value; }
        }
        #endregion  S3

        #region Ftp
        //FTP Username
        public static string FtpUsernName
        {
            // Static and shared by all instances, like the other cloud settings.
            get { return sFtpUsernName; }
            set { sFtpUsernName = value; }
        }
        #endregion Ftp
        #endregion Cloud Variables-S3
        #region Cloud Variables--Google Drive Variables

        //Cloud Media types
        private static bool bIsGoogleDriveTransfer = false;
        /// <summary>
        /// Static flag and false by default, like the other cloud transfer flags.
        /// </summary>
        public static bool IsGoogleDriveTransfer
        {
            get { return bIsGoogleDriveTransfer; }
            set { bIsGoogleDriveTransfer = value; }
        }
        /// <summary>
        /// Has no initializer, so it is null until assigned, unlike most string fields here, which
        /// start as String.Empty.
        /// </summary>
        private static string sGoogleDriveJasonName;
        public static string GoogleDriveJasonName
        {
            get { return sGoogleDriveJasonName; }
            set { sGoogleDriveJasonName = value; }
        }
        /// <summary>
        /// Also null until assigned, so callers must handle null before using it.
        /// </summary>
        private static string sGoogleDriveRootFolderID;
        public static string GoogleDriveRootFolderID
        {
            get { return sGoogleDriveRootFolderID; }
            set { sGoogleDriveRootFolderID = value; }
        }

        #endregion Cloud Variables--Google Drive Variables
        #region Cloud Variables--OneDrive Variables
        private static bool bIsOneDriveTransfer = false;
        /// <summary>
        /// Static, shared across instances, and false until set.
        /// </summary>
        public static bool IsOneDriveTransfer
        {
            get { return bIsOneDriveTransfer; }
            set { bIsOneDriveTransfer = value; }
        }
        #endregion Cloud Variables--OneDrive Variables
        #region
        //Culture
        private IniReadWrite ini_Culture;
        /// <summary>
        /// The culture path and culture name both start empty. Nothing here reads the culture INI
        /// file.
        /// </summary>
        private string sculturepath = string.Empty;
        public string sCulturePath
        {
            get { return sculturepath; }
            set { sculturepath = value; }
        }
        private string sculture = string.Empty;
        public string sCulture
        {
            get { return sculture; }
            set { sculture = value; }
        }
        #endregion

        #region
        /// <summary>
        /// The five filter ArrayLists are only created in the constructor, so they are never null
        /// on a constructed engine.
        /// </summary>
        private ArrayList m_sFinalInclude;
        private ArrayList m_sFinalExclude;
        private ArrayList m_sASExclude;
        private ArrayList m_sASInclude;
        private ArrayList m_sFinalIncludeFiles;
        /// <summary>
        /// Size limits can only be written, through MaxFileSize and MinFileSize, and both stay 0
        /// until assigned.
        /// </summary>
        private long m_MaxFileSize;
        private long m_MinFileSize;
        /// <summary>
        /// Date limits default to DateTime.MinValue and can only be written, through MinDate and
        /// MaxDate.
        /// </summary>
        private DateTime m_MinDate;
        private DateTime m_MaxDate;
        /// <summary>
        /// Holds the include items joined with "|". AddToIncludeList keeps it in step with
        /// m_sFinalInclude.
        /// </summary>
        private string m_sIncludeList;
        private string m_sExcludeList;
        private string m_sASIncludeList;
        private string m_sASExcludeList;
        private bool m_bSkipReadOnly;
        private bool m_bSkipSystem;
        private bool m_bSkipTemp;
        /// <summary>
        /// Reparse-point files are skipped by default. The read-only, system, temp and hidden skips
        /// default to false.
        /// </summary>
        private bool m_bSkipReparsePointFiles = true;
        private bool m_bSkipHidden;
        private bool m_bDateFilter;
        private bool m_bSizeFilter;
        /// <summary>
        /// Subfolders are included by default unless IncludeSubFolder is set to false.
        /// </summary>
        private bool m_bIncludeSubFolder = true;
        /// <summary>
        /// Static, so one compression timer reference is shared by all instances.
        /// </summary>
        private static System.Timers.Timer compTimer;
        private xzip czip;
        private String TempPath;
        private String DrateRelRefPath;
        private String TempPath_C2D;
        #endregion

        #region sqlitedb
        /// <summary>
        /// The OleDb and SqlClient connections are created unopened with no connection string. A
        /// connection string must be assigned before any of them can be opened.
        /// </summary>
        public System.Data.OleDb.OleDbConnection oleDB = new System.Data.OleDb.OleDbConnection();
        public System.Data.OleDb.OleDbConnection oleDB_Main = new System.Data.OleDb.OleDbConnection();
        public System.Data.SqlClient.SqlConnection sqlDB_Main = new System.Data.SqlClient.SqlConnection();
        /// <summary>
        /// A fragment meant to be appended to a SqlClient connection string. In SqlClient a timeout
        /// of 0 means waiting for a connection without limit.
        /// </summary>
        private string Conn_Timeout = ";Connection Timeout=0";
        public System.Data.SqlClient.SqlConnection sqlDB = new System.Data.SqlClient.SqlConnection();
        #endregion


        #region Catlog Path
        /// <summary>
        /// Catalog-path state with no accessor here; it stays false until assigned inside the
        /// class.
        /// </summary>
        private bool bCatalogTemp;
        private string sPrepSubFolder;
        #endregion
        private string Temp_C2D;
        private string VssTempFolder;
        #region - "local variables - begin "

        /// <summary>
        /// Defaults to 0. No property exposes it.
        /// </summary>
        private int FileSelectionMethod;
        public string strNpLog = string.Empty;

        /// <summary>
        /// Exposed through SetFirstBackupOverride, which has both a getter and a setter despite its
        /// name.
        /// </summary>
        private bool FirstBackupOverride;

        //Selecting files criteria
        private DateTime m_fastpickdate ;

        /// <summary>
        /// The SQL temp table and database names start empty rather than null.
        /// </summary>
        private string _sqlTempTableName = String.Empty;
        public string SqlTempTableName
        {
            get { return _sqlTempTableName; }
            set { _sqlTempTableName = value; }
        }

        private string _sqlTempDatabaseName = String.Empty;
        public string SqlTempDatabaseName
        {
            get { return _sqlTempDatabaseName; }
            set { _sqlTempDatabaseName = value; }
        }
        /// <summary>
        /// False by default, so the SQL temp database is not used until IsSQLTempDatabase is set.
        /// </summary>
        private bool bIsSqlTempDatabase = false;
        public bool IsSQLTempDatabase
        {
            get { return bIsSqlTempDatabase; }
            set { bIsSqlTempDatabase = value; }
        }
        /// <summary>
        /// Has no initializer, so it is null until assigned. The similarly named
        /// sActiveTempDBConnString below is a separate value.
        /// </summary>
        private string sActiveSQLTempDBConnString;
        public string ActiveSQLTempDBConnString
        {
            get { return sActiveSQLTempDBConnString; }
            set { sActiveSQLTempDBConnString = value; }
        }

        /// <summary>
        /// These database settings are public fields, so callers can change them directly with no
        /// property logic in between.
        /// </summary>
        public string _DBPath; //db location
        public string _ConnString; //conn string
        public int intDBType;  //DB type
        public string _DBFullPath;
        public string _ConnString_MainDB;
        private string sDBDatabase; //sql database name
        private string sDBServer;
        private string sDBUser;
        private string sDBPass;
        /// <summary>
        /// Skipped, prepared and compressed byte totals are exposed through the BA_ properties.
        /// Their setters let a caller reset them to 0 between runs.
        /// </summary>
        private long lngSkippedBytes;
        private long lngBytesPrepared;
        private long lngCBytesPrepared;
        /// <summary>
        /// Count of files not prepared. It starts at 0 and is exposed through FilesNotPrepared.
        /// </summary>
        private long mlngFilesNotPrepared;
        private bool bIsServerTrans;
        /// <summary>
        /// Exposed as PausePrepration. Setting it only stores the flag and has no other effect
        /// here.
        /// </summary>
        private bool bIsPausePrepration;
        /// <summary>
        /// Command and connection timeouts default to 0 until the properties are set.
        /// </summary>
        private int intCommandTimeOut;
        private int intConnectionTimeOut;
        private bool bIsOneLocation;
        private bool bIsLocalTrans;
        private bool bIsCloudTrans;
        private bool bIsC2DTrans;
        private bool bIsSPInsert;
        /// <summary>
        /// One of three separate parallelism counts on this class, along with iParallelThreadCount
        /// and numThreads. None of them is derived from another.
        /// </summary>
        private int intNoofparallelProcess;
        private bool bMultiprocessor;

        private string strLogPath = string.Empty;
        private string strLocalPath = string.Empty;
        private string strCloudPath = string.Empty;

        /// <summary>
        /// Both getter and setter work on the backing field with no conversion or check.
        /// </summary>
        public long BA_SkippedBytes
        {
            get { return lngSkippedBytes; }
            set { lngSkippedBytes = value; }
        }
        public long BA_BytesPrepared
        {
            get { return lngBytesPrepared; }
            set { lngBytesPrepared = value; }
        }
        public long BA_CBytesPrepared
        {
            get { return lngCBytesPrepared; }
            set { lngCBytesPrepared = value; }
        }
        public long FilesNotPrepared
        {
            get { return mlngFilesNotPrepared; }
            set { mlngFilesNotPrepared = value; }
        }
        public string ClientLogPath
        {
            get { return strLogPath; }
            set { strLogPath = value; }
        }
        public string LocalPath
        {
            get { return strLocalPath; }
            set { strLocalPath = value; }
        }
        public string CloudPath
        {
            get { return strCloudPath; }
            set { strCloudPath = value; }
        }
        /// <summary>
        /// The transfer-kind flags below are independent booleans. Nothing here enforces that only
        /// one destination kind is active.
        /// </summary>
        public bool IsServerTrans
        {
            get { return bIsServerTrans; }
            set { bIsServerTrans = value; }
        }
        public bool PausePrepration
        {
            get { return bIsPausePrepration; }
            set { bIsPausePrepration = value; }
        }
        public int CommandTimeOut
        {
            get { return intCommandTimeOut; }
            set { intCommandTimeOut = value; }
        }
        public int ConnectionTimeOut
        {
            get { return intConnectionTimeOut; }
            set { intConnectionTimeOut = value; }
        }
        public bool IsOneLocation
        {
            get { return bIsOneLocation; }
            set { bIsOneLocation = value; }
        }
        public bool IsLocalTrans
        {
            get { return bIsLocalTrans; }
            set { bIsLocalTrans = value; }
        }
        public bool IsCloudTrans
        {
            get { return bIsCloudTrans; }
            set { bIsCloudTrans = value; }
        }
        public bool IsC2DTrans
        {
            get { return bIsC2DTrans; }
            set { bIsC2DTrans = value; }
        }
        /// <summary>
        /// Plain flag with no side effects in its setter.
        /// </summary>
        public bool IsSPInsert
        {
            get { return bIsSPInsert; }
            set { bIsSPInsert = value; }
        }
        public int NoofparallelProcess
        {
            get { return intNoofparallelProcess; }
            set { intNoofparallelProcess = value; }
        }
        public bool Multiprocessor
        {
            get { return bMultiprocessor; }
            set { bMultiprocessor = value; }
        }

        //exception list,exception list for vss
        public System.Collections.ArrayList aLstException;
        /// <summary>
        /// Neither exception list is created in the constructor, so both stay null until assigned.
        /// </summary>
        public System.Collections.ArrayList aLstVSSzipException;

        //flags
        private bool bIsOnlyC2D;
        /// <summary>
        /// The "Only" flags are independent of the IsLocalTrans and IsCloudTrans flags above, so a
        /// caller must keep the two groups consistent.
        /// </summary>
        private bool bIsOnlyLocal;
        private bool bIsOnlyCloud;
        private bool bIsOnlyServer;
        /// <summary>
        /// Exposed through IsDriveMissing near the end of the class.
        /// </summary>
        private bool bIsDriveMissing;
        /// <summary>
        /// No accessor is given, so only code inside this class can set it.
        /// </summary>
        private bool driveCheckFailed;

        public bool IsOnlyC2D
        {
            get { return bIsOnlyC2D; }
            set { bIsOnlyC2D = value; }
        }
        public bool IsOnlyLocal
        {
            get { return bIsOnlyLocal; }
            set { bIsOnlyLocal = value; }
        }
        public bool IsOnlyCloud
        {
            get { return bIsOnlyCloud; }
            set { bIsOnlyCloud = value; }
        }
        public bool IsOnlyServer
        {
            get { return bIsOnlyServer; }
            set { bIsOnlyServer = value; }
        }

        #endregion - "local variables - end "

        #region events
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body.
        /// </summary>
        private Xceed.Zip.ZipEvents events = new Xceed.Zip.ZipEvents();
        public event CZipProgess compressprogress;
        public event CZipFileException compressexception;
        public event CZipComplete compressfinished;
        public event CEncryptComplete encComplete;
        public event CEncryptError encError;
        public event CEncryptProgress encProgress;
        public event SelectedFileInfo FInfo;
        public event ScanningFolderEvent FScan;
        public event FileExcpEvent FException;
        /// <summary>
        /// Starts with an empty anonymous handler, so the event is never null and can be raised
        /// without a null check. The parameterless delegate {} form fits any signature that has no
        /// out parameters.
        /// </summary>
        public event ZipProgess zipprogressevent = new ZipProgess(delegate { });
        #endregion
        #region variables
        /// <summary>
        /// No range check is made, and it stays 0 until CompressionLevel is set.
        /// </summary>
        private int iCompressionLevel;
        /// <summary>
        /// The total and transferred chunk counts start at 0 and are only changed through their
        /// properties.
        /// </summary>
        private int iTotalChunckCount;
        private int iTotalChunckTransferCount;
        private int iBBCatIDStatus;
        /// <summary>
        /// Declared as a long despite its i prefix, matching the long BBCatID property.
        /// </summary>
        private long iBBCatID;
        private string sBBOrigName = string.Empty;
        private string sBBExtension = string.Empty;
        /// <summary>
        /// Public field that starts true.
        /// </summary>
        public bool isCompletedBatch = true;

        public int CompressionLevel
        {
            get { return iCompressionLevel; }
            set { iCompressionLevel = value; }
        }
        public int TotalChunckCount
        {
            get { return iTotalChunckCount; }
            set { iTotalChunckCount = value; }
        }
        public int TotalChunckTransferCount
        {
            get { return iTotalChunckTransferCount; }
            set { iTotalChunckTransferCount = value; }
        }
        public int BBCatIDStatus
        {
            get { return iBBCatIDStatus; }
            set { iBBCatIDStatus = value; }
        }
        public long BBCatID
        {
            get { return iBBCatID; }
            set { iBBCatID = value; }
        }
        public string BBOrigName
        {
            get { return sBBOrigName; }
            set { sBBOrigName = value; }
        }
        public string BBExtension
        {
            get { return sBBExtension; }
            set { sBBExtension = value; }
        }
        #endregion

        #region encryption variables
        //LOCAL VARIABLES
        private bool overridesplit;
        /// <summary>
        /// Defaults to false until OverrideSplit is set.
        /// </summary>
        public bool OverrideSplit
        {
            get { return overridesplit; }
            set { overridesplit = value; }
        }

        /// <summary>
        /// Adds the item to the list and to the joined string. Duplicates are not checked, so
        /// adding "C:\Data" twice leaves it in the list twice and gives "C:\Data|C:\Data".
        /// </summary>
        public void AddToIncludeList(String includeItem)
        {
            m_sFinalInclude.Add(includeItem);
            // The separator is added only when the string is non-empty. From empty, "C:\Data"
            // gives "C:\Data", and then "D:\Docs" gives "C:\Data|D:\Docs". If the string were
            // null, the first add would yield "|C:\Data".
            m_sIncludeList += (m_sIncludeList == string.Empty ? includeItem : "|" + includeItem);
        }

        /// <summary>
        /// Adds only to m_sFinalIncludeFiles. Unlike the other Add methods, it builds no joined
        /// string.
        /// </summary>
        public void AddToIncludeFilesList(String includeItem)
        {
            m_sFinalIncludeFiles.Add(includeItem);
        }

        /// <summary>
        /// Writes a debug log line, then follows the same list-plus-joined-string pattern as
        /// AddToIncludeList. It does not check for duplicates either.
        /// </summary>
        public void AddToExcludeList(String excludeItem)
        {
            clsLog.WriteLog("[Debug Prep] - AddToExcludeList: Begin", 3, (int)COMMON_ENUMS.LOG_LEVEL.LOG_DEBUG);
            m_sFinalExclude.Add(excludeItem);
            m_sExcludeList += (m_sExcludeList == string.Empty ? excludeItem : "|" + excludeItem);
        }

        /// <summary>
        /// Appends to the aggressive-scan exclusion list and its "|"-joined string, using the same
        /// empty-string check for the separator.
        /// </summary>
        public void AddtoASExclude(String asExclude)
        {
            clsLog.WriteLog("[Debug Prep] - AddtoASExclude: Begin", 3, (int)COMMON_ENUMS.LOG_LEVEL.LOG_DEBUG);
            m_sASExclude.Add(asExclude);
            m_sASExcludeList += (m_sASExcludeList == string.Empty ? asExclude : "|" + asExclude);
        }

        #endregion

        //misc variables
        private bool bIsResumeLast;
        /// <summary>
        /// Defaults to false until IsResumeLast is set.
        /// </summary>
        public bool IsResumeLast
        {
            get { return bIsResumeLast; }
            set { bIsResumeLast = value; }
        }
        /// <summary>
        /// Public counter starting at 0, so any caller may change it.
        /// </summary>
        public long tmrCallCount = 0;
        /// <summary>
        /// Kept as doubles, and the constructor resets both to 0.
        /// </summary>
        public double vssError;
        public double vssSuccess;
        /// <summary>
        /// Exposed as ExpCount and WarnCount, with setters that allow resetting.
        /// </summary>
        private long lngExpCount;
        private long lngWarnCount;
       
        public long ExpCount { get { return lngExpCount; } set { lngExpCount = value; } }
        public long WarnCount { get { return lngWarnCount; } set { lngWarnCount = value; } }

        /// <summary>
        /// Has no initializer, so it is null until assigned. The setter stores the value with no
        /// check.
        /// </summary>
        private string sActiveTempDBConnString;
        public string ActiveTempDBConnString
        {
            get { return sActiveTempDBConnString; }
            set
            {
                sActiveTempDBConnString = value;
            }
        }

        /// <summary>
        /// A single Random instance is created for each engine and seeded by the default
        /// constructor.
        /// </summary>
        private Random ParallelRandom = new Random();
        /// <summary>
        /// Has no access modifier, so it is private, and it is null until assigned.
        /// </summary>
        ArrayList LocalDrives;

        /// <summary>
        /// P/Invoke into Stamin32.DLL. The DLL is loaded on the first call, so if it cannot be
        /// found the error (DllNotFoundException) appears at that call, not when the class loads.
        /// </summary>
        [DllImport("Stamin32.DLL", EntryPoint = "DxCRC16CStr")]
        public static extern long DxCRC16CStr(string Lin);

        /// <summary>
        /// Also bound to Stamin32.DLL. The string return value is marshalled under the default
        /// P/Invoke rules.
        /// </summary>
        [DllImport("Stamin32.DLL", EntryPoint = "DxHexStr")]
        public static extern string DxHexStr(long valu, long Flags);


        #region Constructors

        /// <summary>
        /// CONSTRUCTOR: Parameterless constructor
        /// </summary>
        public ScanEngine()
        {
                #region
                // Creating every list here means the Add methods and the list properties never
                // meet a null list.
                m_sFinalInclude = new ArrayList();
                m_sFinalExclude = new ArrayList();
                m_sASExclude = new ArrayList();
                m_sASInclude = new ArrayList();
                m_sFinalIncludeFiles = new ArrayList();
                globalfilters = new ArrayList();
                // The joined strings must start empty, not null, because the Add methods use the
                // empty check to decide whether to add a "|".
                m_sIncludeList = String.Empty;
                m_sExcludeList = string.Empty;
                m_sASIncludeList = string.Empty;
                m_sASExcludeList = string.Empty;
                #endregion
                // Sets the static licence key on the Xceed licenser each time an engine is
                // constructed. The setting is process-wide.
                Xceed.FileSystem.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";

                // Replaces the field initializer value of 3 for numThreads, because field
                // initializers run before this body.
                numThreads = GetNumThreads();    

                //get drive
                LoadDrives();
                // lngCount already starts at 0 from its initializer. Setting it here keeps a fresh
                // engine at 0 before any prepare loop runs.
                lngCount = 0; //Initializing 

                // Resets both VSS counters to 0 for a new engine.
                vssError = 0;  //Initializing
                vssSuccess = 0; //Initializing
          }

        #endregion

        #region Public Properties
              
        /// <summary>
        /// Canceled only stores the flag. Any code that polls it must read it again to notice a
        /// cancel.
        /// </summary>
        private bool bCanceled; //gets or sets a value stating whether cancelled
        public bool Canceled
        {
            get { return bCanceled; }
            set { bCanceled = value; }
        }

        /// <summary>
        /// Neither bDBOpen nor bProcessing has an accessor here, so only code inside this class can
        /// change them.
        /// </summary>
        private bool bDBOpen; //gets or sets a value stating whether db opened

        private bool bProcessing; //gets or sets a value stating whether backup is in progress
        /// <summary>
        /// Defaults to 0 until QueueLimit is set.
        /// </summary>
        private long mlngQueueLimit;
     
        public long QueueLimit
        {
            get { return mlngQueueLimit; }
            set { mlngQueueLimit = value; }
        }

        /// <summary>
        /// Has no accessor here and defaults to false.
        /// </summary>
        private bool bEnableVSS;    //gets or sets a value stating whether to enable VSS
        
        /// <summary>
        /// The backup-mode numbers are 1 for incremental, 2 for differential, 3 for full and 4 for
        /// patch. Stored mode values must use these numbers, not the order in which the constants
        /// are declared.
        /// </summary>
        private const int BACKUP_FULL = 3;     //sets the Backup Mode to Full 
        private const int BACKUP_INCREMENTAL = 1; //sets the Backup Mode to Incremental
        private const int BACKUP_DIFFERENTIAL = 2; //sets the Backup Mode to Differential
        private const int BACKUP_PATCH = 4; //sets backup mode as patch
        
        /// <summary>
        /// Both VSS client references are public and null until assigned. is64Bit defaults to
        /// false.
        /// </summary>
        public VssLibrary.Session vssLib;
        public RemoteExchClient. VssClient vssLib64;
        public bool is64Bit;    //gets a value indicating whether the OS is 64 bit or not
       
        /// <summary>
        /// Returns the live list, not a copy. Items added straight to it skip m_sIncludeList, so
        /// the joined string and the list can drift apart.
        /// </summary>
        public ArrayList FinalIncludeList { get { return m_sFinalInclude; } } //gets a list of items that are to be scanned
        /// <summary>
        /// Reads and writes VssTempFolder directly.
        /// </summary>
        public string VssTempPath { get { return VssTempFolder; } set { VssTempFolder = value; } }
        /// <summary>
        /// Also returns the live list, so the same drift against m_sExcludeList applies.
        /// </summary>
        public ArrayList FinalExcludeList { get { return m_sFinalExclude; } } //gets a list of items that are to be excluded
        /// <summary>
        /// Live aggressive-scan lists. ASIncludeList also exposes m_sASInclude, which has no Add
        /// method here.
        /// </summary>
        public ArrayList ASExcludeList { get { return m_sASExclude; } } //gets a list of items that are fall under aggressive scan exclusion list
        public ArrayList ASIncludeList { get { return m_sASInclude; } } //gets a list of items that are fall under aggressive scan inclusion list
        
        /// <summary>
        /// Wraps strBackupLog, which is declared in the database region and is null until set.
        /// </summary>
        public string BackupLog { get { return strBackupLog; } set { strBackupLog = value; } }

        /// <summary>
        /// Null until PrepFiles is assigned. PrepBatch and the two timer flags default to 0 and
        /// false.
        /// </summary>
        private DataTable dtPrepFiles;
        private int iPrepBatch;
        private bool bPrepTmr;
        private bool bTransTmr;
        public DataTable PrepFiles { get { return dtPrepFiles; } set { dtPrepFiles = value; } }
        public int PrepBatch { get { return iPrepBatch; } set { iPrepBatch = value; } }
        public bool PrepTmr { get { return bPrepTmr; } set { bPrepTmr = value; } }
        public bool TransTmr { get { return bTransTmr; } set { bTransTmr = value; } }

        private bool bIsMdbFileProcess;
        /// <summary>
        /// Plain flag that defaults to false.
        /// </summary>
        public bool IsMdbFileProcess { get { return bIsMdbFileProcess; } set { bIsMdbFileProcess = value; } }

        private string strSessionLog;
        private string strPreLog;
        private int intLogLevel;
        private string strVersion;
        /// <summary>
        /// Created in the constructor, but no property exposes it.
        /// </summary>
        private ArrayList globalfilters;

        public string Version { get { return strVersion; } set { strVersion = value; } }
        public int LogLevel { get { return intLogLevel; } set { intLogLevel = value; } }
        public string SessionLog { get { return strSessionLog; } set { strSessionLog = value; } }
        public string PrepLog { get { return strPreLog; } set { strPreLog = value; } }

        /// <summary>
        /// Despite the Set prefix, this is an ordinary read/write property over
        /// FirstBackupOverride.
        /// </summary>
        public bool SetFirstBackupOverride
        {
            get { return FirstBackupOverride; }
            set { FirstBackupOverride = value; }
        }

        //Advanced media filters
        public bool IncludeSubFolder { get { return m_bIncludeSubFolder; } set { m_bIncludeSubFolder = value; } }
        /// <summary>
        /// The date and size filters are off by default. The MinDate/MaxDate and
        /// MinFileSize/MaxFileSize limits only matter once these filters are enabled by their
        /// callers.
        /// </summary>
        public bool IncludeDateFilter { get { return m_bDateFilter; } set { m_bDateFilter = value; } }
        public bool IncludeSizeFilter { get { return m_bSizeFilter; } set { m_bSizeFilter = value; } }
        public bool ExcludeTempFiles { get { return m_bSkipTemp; } set { m_bSkipTemp = value; } }
        public bool ExcludeReadOnlyFiles { get { return m_bSkipReadOnly; } set { m_bSkipReadOnly = value; } }
        public bool ExcludeSystemFiles { get { return m_bSkipSystem; } set { m_bSkipSystem = value; } }
        public bool ExcludeHiddenFiles { get { return m_bSkipHidden; } set { m_bSkipHidden = value; } }
        /// <summary>
        /// Reads and writes m_bSkipReparsePointFiles, which starts true.
        /// </summary>
        public bool ExcludeReparsePointFiles { get { return m_bSkipReparsePointFiles; } set { m_bSkipReparsePointFiles = value; } }


        /// <summary>
        /// Write-only: no getter exists, so the limit cannot be read back through this property.
        /// </summary>
        public long MaxFileSize { set { m_MaxFileSize = value; } }
        public long MinFileSize { set { m_MinFileSize = value; } }

        private bool bIsOnlyEncryptionEnabled;
        public bool IsOnlyEncryptionEnabled
        {
            get { return bIsOnlyEncryptionEnabled; }
            set { bIsOnlyEncryptionEnabled = value; }
        }
        
        /// <summary>
        /// Write-only like the size limits. An unset date stays DateTime.MinValue.
        /// </summary>
        public DateTime MaxDate { set { m_MaxDate = value; } }
        public DateTime MinDate { set { m_MinDate = value; } }

        /// <summary>
        /// Defaults to DateTime.MinValue until assigned.
        /// </summary>
        public DateTime SetFastPickDate
        {
            get { return m_fastpickdate; }
            set { m_fastpickdate = value; }
        }

        /// <summary>
        /// Adds one to the batch transfer count, and ResetBatch sets it back to 0.
        /// </summary>
        public void IncrementBatchFilesTransfered() { mlngBatchFilesTransfered++; }
        /// <summary>
        /// Recreates mcPrepSet if it has become null, then zeroes three counters. For example,
        /// BatchFilesProcessed 40 and LoadedCount 40 both become 0.
        /// </summary>
        public void ResetBatch() {
            if (mcPrepSet == null) { mcPrepSet = new cPrepSet(); }
            mlngBatchFilesTransfered = 0;   //Reset the Batch i.e. Back to Zero
            mcPrepSet.BatchFilesProcessed = 0; //Reset the Batch i.e, Back to Zero
            mcPrepSet.LoadedCount = 0;
        }

        /// <summary>
        /// Declared after its first use in IncrementBatchFilesTransfered, which C# allows for
        /// fields.
        /// </summary>
        private long mlngBatchFilesTransfered;
        #endregion

        #region Constants
        /// <summary>
        /// Log kind identifiers used as plain integers.
        /// </summary>
        private const int SESSION_LOG = 0;
        private const int BACKUP_LOG = 1;
        private const int DEBUG_LOG = 2;
        private const int FILE_PREPARED_LOG = 3;
        private const int FILE_NOTPREPARED_LOG = 4;
        private const int FILE_NOTTRANSFERED_LOG = 7;
        private const int FILE_PREPARED_VSS_LOG = 8;
        private const int FILE_NOTPREPARED_VSS_LOG = 9;


        #endregion

        #region misc vars
        /// <summary>
        /// Failed count and size are kept as doubles and only change through their setters.
        /// </summary>
        private double transFailedCount;
        /// <summary>
        /// failed files count
        /// </summary>
        public double TransFailedCount
        {
            get { return transFailedCount; }
            set { transFailedCount = value; }
        }
        private double transFailedSize;
        /// <summary>
        /// failed files size
        /// </summary>
        public double TransFailedSize
        {
            get { return transFailedSize; }
            set { transFailedSize = value; }
        }
        #endregion


        /// <summary>
        /// These selection and preparation totals have no accessors here and start at 0.
        /// </summary>
        private long mlngFilesSelected;
        private long mfullsize;
        private long mlngBytesSelected;
        private long mlngFullCount;
        private bool bOpenFilesBackupInProgress = false;
        private long mlngBytesPrepared;
        private long mlngNumOfPatches;
        private long mlngThresholdSize;

        /// <summary>
        /// A double despite its lng prefix.
        /// </summary>
        private double lngFileMaxSize;
        /// <summary>
        /// The public item lists are null until assigned, because the constructor does not create
        /// them.
        /// </summary>
        public ArrayList arrCompItems;
        public ArrayList arrVssCompItems;
        public ArrayList arrNotCompItems;
        private ArrayList arrLongCompItems;

        /// <summary>
        /// Starts at 0 and has no accessor.
        /// </summary>
        private int currThreadCount;

        /// <summary>
        /// Null until assigned. iSNo and reCnt are public counters starting at 0.
        /// </summary>
        public Xceed.FileSystem.AbstractFile[] absFiles;
        public long iSNo;
        public long reCnt;
        private bool bIsStartScan;
        private double Total_OrgSize;
        /// <summary>
        /// Has no accessor and starts at 0.
        /// </summary>
        private long lngSetID;

        #region - SCAN AND PREPARE
        #region private global vars - scan and prepare

        private string strDBError;
        private string strExtension;
        private string strSecureKey;
        private string mUnsecurekey;
        private string strHexKey;


        //vars to enable log for full or incremental file selection
        private int intEncryptMethod;
        private string strStorename;
        private string strPluginName;
        private string strDepFolder;
        private string strBackupStamp;
        private string strTargetFile;
        private string strComment;

        /// <summary>
        /// Public field that defaults to 0.
        /// </summary>
        public int intPatchMode;

        //Patch variables
        private string strBasePatchName;
        /// <summary>
        /// The patch counters and results start at 0, and the patch names start null.
        /// </summary>
        private long lngPatchCount;
        private long lngBaseRes;
        private long lngPatchResult;
        private string strPatchName;
        private string strFullPFolder;

        /// <summary>
        /// The schedule, link and store-name settings all default to 0 and have no accessors here.
        /// </summary>
        private long lngschFilesToProcess;
        private int intschType;
        private int intLinkType;
        private int intStoreNameChars;

        private int intPatchType;
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool bIsDifferential;


        //status vars
        private bool bisEncProgress;
        /// <summary>
        /// Reads and writes bisEncProgress with no side effects.
        /// </summary>
        public bool IsEncProgress
        {
            get { return bisEncProgress; }
            set { bisEncProgress = value; }
        }

        /// <summary>
        /// Public field that is also wrapped by the IsScanCompleted property, so both read and
        /// write the same value.
        /// </summary>
        public bool bIsScanCompleted;
        /// <summary>
        /// A Flag to showing the BMR to the client
        /// </summary>
        private static bool isbmr = false;
        /// <summary>
        /// Static, so the flag is shared by all engines, and it defaults to false.
        /// </summary>
        public static bool ISBMR
        {
            get { return isbmr; }
            set { isbmr = value; }
        }
        public bool gFbF;
        /// <summary>
        /// A Flag to showing the VSS Mode
        /// </summary>
        public bool isVSSProcess = false;

        /// <summary>
        /// The threshold is a long and the temp space is a double. Neither setter checks its range.
        /// </summary>
        private long lngbackupthreshold;
        private double lngtempspace;

        public long BackupThreshold
        {
            get { return lngbackupthreshold; }
            set { lngbackupthreshold = value; }
        }
        public double TempSpaces
        {
            get { return lngtempspace; }
            set { lngtempspace = value; }
        }

        /// <summary>
        /// Both thread references are null until threads are created and assigned.
        /// </summary>
        private Thread PreprationThread; //A thread
        private Thread compThread;
        #endregion

        #region PREPARE PROCEDURE
        /// <summary>
        /// To set global extension 
        /// </summary>
        public static string SFext
        {
            // Static, so the extension is shared by all instances.
            get { return SfileExtension; }
            set { SfileExtension = value; }
        }

        /// <summary>
        /// set global split size
        /// </summary>
        public static string ChunkSize
        {
            // A static string. It is separate from the instance strSplitSize and the int
            // Dropbox_ChunkSize, and none of them is derived from another.
            get { return chunksize; }
            set { chunksize = value; }
        }
        /// <summary>
        /// To set the status to Archived AfterBackuped
        /// </summary>
        public bool bArchieveBit = false;
        /// <summary>
        /// bArchieveBit and bDrateRel are public flags that default to false. DestCount defaults to
        /// 0.
        /// </summary>
        public bool bDrateRel = false;
        public int DestCount;

        /// <summary>
        /// backup type
        /// </summary>
        public static string sBit_Backuptype
        {
            // The static setter only stores the value and validates nothing.
            get { return sDrateRelType; }
            set
            {
                sDrateRelType = value;
            }
        }
        /// <summary>
        /// Prepare loop counter
        /// </summary>
        private long lngCount = 0;

        /// <summary>
        /// return ture if scan completed in normal prepare
        /// </summary>
        public bool IsScanCompleted { get { return bIsScanCompleted; } set { bIsScanCompleted = value; } }

        #endregion

        #region "SCAN/PREPARE - FILE PREPARATION SELECTION - BEGIN"
        /// <summary>
        /// Static int, shared process-wide.
        /// </summary>
        public static int SplgnType
        {
            get { return sPluginType; }
            set
            {
                sPluginType = value;
            }
        }
        /// <summary>
        /// to set the backup type
        /// </summary>
        public static int SBackup_Type
        {
            // Static, so setting the backup type for one engine sets it for all of them.
            get { return sBackuptype; }
            set
            {
                sBackuptype = value;
            }
        }

        /// <summary>
        /// Loop count 
        /// </summary>
        public static long FileCount
        {
            // Static loop count, shared by every instance.
            get { return fcount; }
            set
            {
                fcount = value;
            }
        }

        //original file size vars
        public Dictionary<string, long> FileList = new Dictionary<string, long>();

        #endregion "SCAN/PREPARE - FILE PREPARATION SELECTION - END"

        #endregion

        #region compression
        /// <summary>
        /// VSS Compression completion depends on these
        /// </summary>
        public long tmrTickValue = 2000;
        #endregion

        #region - DATABASE UPDATES - BEGIN

        /// <summary>
        /// Backing field for BackupLog, and null until set.
        /// </summary>
        private string strBackupLog;

        /// <summary>
        /// Starts empty, so an empty Err_in_Del_DB means no deletion error has been recorded.
        /// </summary>
        private string sErr_in_Del_DB = "";
        /// <summary>
        /// Gets or sets error message for deletion
        /// </summary>
        public string Err_in_Del_DB { get { return sErr_in_Del_DB; } set { sErr_in_Del_DB = value; } }

        /// <summary>
        /// A private object kept for lock statements. Because it is private, no outside code can
        /// take the same lock.
        /// </summary>
        private object lockthis = new object();

        /// <summary>
        /// Each engine creates its own General helper when it is built.
        /// </summary>
        private General clsgen = new General();

        #endregion - DATABASE UPDATES - END


        #region - PREPARATION - BEGIN

        /// <summary>
        /// Wraps bIsDriveMissing with a plain getter and setter.
        /// </summary>
        public bool IsDriveMissing { get { return bIsDriveMissing; } set { bIsDriveMissing = value; } }

        /// <summary>
        /// The elapsed-time parts start at 0 and have no accessors.
        /// </summary>
        private int ElapsedDays;
        private int ElapsedHours;
        private int ElapsedMinutes;
        private int ElapsedSeconds;
        private int ElapsedMilliSeconds;

        #endregion - PREPARATION - END

        #region - MULTITHREADING - BEGIN

        /// <summary>
        /// The initial 3 is replaced by GetNumThreads in the constructor.
        /// </summary>
        private int numThreads = 3;


        /// <summary>
        /// Defaults to 1 and has no accessor.
        /// </summary>
        private int ThreadsPerCore = 1;

        #endregion - MULTITHREADING - END

        #region - PRIVATE VARIABLES - BEGIN
        /// <summary>
        /// These VSS states are strings, not booleans, and start empty.
        /// </summary>
        private string isVssBackupRunning = string.Empty;
        private string isVssBackupSuccess = string.Empty;

        /// <summary>
        /// Null until VssLog is assigned.
        /// </summary>
        private string strVssLog;
        /// <summary>
        /// gets or sets the VSS log file path
        /// </summary>
        public string VssLog { get { return strVssLog; } set { strVssLog = value; } }

        #endregion - PRIVATE VARIABLES - END

        #region - PREPARATION STATUS/PROGRESS VARIABLES - BEGIN

        /// <summary>
        /// stores cprepset for persistent access
        /// </summary>
        private cPrepSet mcPrepSet = new cPrepSet();

        /// <summary>
        /// minimum batch size
        /// </summary>
        public long BATCH_FILES = 25;

        //To get folder for the subfolder alone to compressed
        private string sSubFolderforCompress = "";

        /// <summary>
        /// stores draterel temp path as passed from inserted plugin processes
        /// </summary>
        public string DRATEREL_TEMPPATH = "";

        /// <summary>
        /// contains report on warnings raised during preparation
        /// </summary>
        private List<string> sListWarning = new List<string>();

        #region indexing status

        /// <summary>
        /// The scan method and prep type both start as empty strings.
        /// </summary>
        private string strNewScanMethod = string.Empty;

        private string strPrepType = string.Empty;

        /// <summary>
        /// refers more than one process is running
        /// </summary>
        private string sMPStatus = "";

        /// <summary>
        /// stores temporary files which are transfered already for more processor flag is set
        /// </summary>
        private List<string> slstMPProcessedFiles = new List<string>();

        /// <summary>
        /// stores temporary files which are transfered already for more processor flag is set
        /// </summary>
        private List<string> slstMPProcessingFiles = new List<string>();


        #endregion

        /// <summary>
        /// hold the status of preparation in progress
        /// </summary>
        public string bPreprationStatus = "Ready";
        /// <summary>
        /// Backed by the public string field bPreprationStatus, which starts as "Ready" and can
        /// also be written directly, bypassing this property.
        /// </summary>
        public string PreprationStatus
        {
            get { return bPreprationStatus; }
            set { bPreprationStatus = value; }
        }
        /// <summary>
        /// holds what is preparation going on
        /// </summary>
        public string sActive_TransDB_Name = "";
        /// <summary>
        /// Backed by a public field that starts empty, so it can be changed either way.
        /// </summary>
        public string Active_TransDB_Name
        {
            get { return sActive_TransDB_Name; }
            set { sActive_TransDB_Name = value; }
        }

        private string sPrep_DBError = "";
        /// <summary>
        /// Starts empty, so an empty value means no database error has been recorded.
        /// </summary>
        public string Prep_DBError
        {
            get { return sPrep_DBError; }
            set { sPrep_DBError = value; }
        }

        /// <summary>
        /// Public field that starts empty.
        /// </summary>
        public string strFileNameNotPrep = string.Empty;


        /// <summary>
        /// status display strip
        /// </summary>
        private string strPrepareProgressDisplay = String.Empty;
        /// <summary>
        /// Plain wrapper over a field that starts empty.
        /// </summary>
        public string PrepareProgressDisplay
        {
            get { return strPrepareProgressDisplay; }
            set { strPrepareProgressDisplay = value; }
        }

        /// <summary>
        /// contains database path
        /// </summary>
        private string sdbPath_MDB = String.Empty;
        /// <summary>
        /// The MDB path and name both start empty, not null.
        /// </summary>
        public string DBPath_MDB
        {
            get { return sdbPath_MDB; }
            set { sdbPath_MDB = value; }
        }

        /// <summary>
        /// contains database name
        /// </summary>
        private string sdbName_MDB = string.Empty;
        public string DBName_MDB
        {
            get { return sdbName_MDB; }
            set { sdbName_MDB = value; }
        }

        /// <summary>
        /// Instance of db mod
        /// </summary>
        private DBModule.modDB dbMod;

        /// <summary>
        /// batch count
        /// </summary>
        private long iBatchCount = 1000;
        /// <summary>
        /// Defaults to 1000 until BatchCount is assigned.
        /// </summary>
        public long BatchCount
        {
            get { return iBatchCount; }
            set { iBatchCount = value; }
        }

        /// <summary>
        /// holds the progress of selection
        /// </summary>
        private string sBackupProgressStatus = "";
        /// <summary>
        /// Starts empty and has no side effects.
        /// </summary>
        public string BackupProgressStatus
        {
            get { return sBackupProgressStatus; }
            set { sBackupProgressStatus = value; }
        }

        private string strAppFolder = string.Empty;
        /// <summary>
        /// The application folder, NP log path and progress strings all start empty.
        /// </summary>
        public string sAppFolder
        {
            get { return strAppFolder; }
            set { strAppFolder = value; }
        }

        private string inNPLog = string.Empty;
        public string sNPLog
        {
            get { return inNPLog; }
            set { inNPLog = value; }
        }

        private int inLogLevel;
        /// <summary>
        /// Defaults to 0 until iLogLevel is set.
        /// </summary>
        public int iLogLevel
        {
            get { return inLogLevel; }
            set { inLogLevel = value; }
        }

        private string strPrepareProgress = string.Empty;
        public string PrepareProgress
        {
            get { return strPrepareProgress; }
            set { strPrepareProgress = value; }
        }

        private string sSplitprogress = string.Empty;
        /// <summary>
        /// The instance Splitprogress reads sSplitprogress, which is separate from the static
        /// SplitProgress.
        /// </summary>
        public string Splitprogress
        {
            get { return sSplitprogress; }
            set { sSplitprogress = value; }
        }

        /// <summary>
        /// hold report on number of new files prepared
        /// </summary>
        private long mlngFilesPrepared;

        /// <summary>
        /// dictionary for plugin item for protection
        /// </summary>
        private Dictionary<string, cPluginItem> mColPluginItems;

        /// <summary>
        /// Both stopwatches are created stopped and at zero, so they measure nothing until they are
        /// started.
        /// </summary>
        public Stopwatch swPrepDB = new Stopwatch();
        public Stopwatch swCompDB = new Stopwatch();

        /// <summary>
        /// Starts as an empty DataTable with no columns.
        /// </summary>
        private DataTable objDTpatch = new DataTable();

        #endregion

        #region file process state
        /// <summary>
        /// Starts at -1, a value separate from 0 and from any count that begins at 0.
        /// </summary>
        private int IntFileProcess = -1;
        #endregion

        #region Zip file variables
        /// <summary>
        /// Deflated is the default compression method for zip work in this class.
        /// </summary>
        private Xceed.Compression.CompressionMethod CompMethod = Xceed.Compression.CompressionMethod.Deflated;
        /// <summary>
        /// Both encryption methods are held here. These fields alone do not choose which one is
        /// used.
        /// </summary>
        private Xceed.Zip.EncryptionMethod encmethod = Xceed.Zip.EncryptionMethod.Compatible;
        private Xceed.Zip.EncryptionMethod encMethod_Aes = Xceed.Zip.EncryptionMethod.WinZipAes;

        #endregion
    }
}
