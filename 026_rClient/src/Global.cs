// rClient's Global: the client's shared state (settings read at start, the current set, plug-in and UI state),
// written from its callers in this part with only the members they use.
using System;
using System.Collections.Generic;
using System.Data;

namespace rClient
{
    /// <summary>
    /// Static fields only: every dialog reads and writes them directly, so a value changed in one
    /// place is seen everywhere.
    /// </summary>
    public class Global
    {
        public enum FileListStatus { SetOff = 0, SetOn = 1 }

        /// <summary>ADO's object state constants, as the SQL Server plug-in code compares them.</summary>
        public class rADOConst
        {
            public const int adStateClosed = 0;
            public const int adStateOpen = 1;
        }

        /// <summary>One plug-in of the Plugins registry key.</summary>
        public class PlugIn
        {
            public string FriendlyName = "";
            public string ClassName = "";
        }

        /// <summary>One OneDrive root folder of a set.</summary>
        public class OneDriveRoot
        {
            public int SetID;
            public string OneDriveRootFolder = "";
        }

        /// <summary>
        /// Registry key the Log Folder dialog writes LogFolder under, taken from RBCommon.
        /// </summary>
        public static string REMOTE_BACKUP_SETTINGS = RBCommon.RKey.REMOTE_BACKUP_SETTINGS;
        public static string REMOTE_BACKUP_EXCHANGE_SERVER = @"Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server";
        /// <summary>
        /// Shown as the About heading, as the title of the connection error box and on the first
        /// line of the printed recovery page.
        /// </summary>
        public static string ProductName = "Remote Backup";
        public static string ApplicationFolder = "";
        public static string ClientDB = "";
        /// <summary>
        /// The Log Folder dialog keeps this ending in a directory separator.
        /// </summary>
        public static string LOGFolder = "";
        public static string strCulture = "English US";
        public static string DLog = "";
        public static int LOG_LEVEL;
        /// <summary>
        /// Compared with enumDBType.enumSQLServer to tell a SQL Server catalog from a local catalog
        /// file.
        /// </summary>
        public static int intDBType;
        public static int ClientEdition = 2;
        public static int RetailVersion;
        public static int intRetail;
        public static int mretail;
        public static int retailflag;
        public static int Powered;
        public static string PoweredTitle = "";
        public static bool IsVista;
        public static bool ServerOS;
        public static string WindowsVersion = "";
        public static string FrmMain_Location = "";
        public static string BkupSetUp_INI_Path = "";

        // the current backup set
        public static int StartupSetID;
        public static string StartupSetName = "";
        public static int SchedulestartupsetID;
        public static int newsetid;
        public static string OldBackupSetName = "";
        public static short BACKUPSET_TYPE;
        public static string BackupSetNameBMR = "";
        public static string BackupSetNameHyperV = "";
        public static string BackupSetNameVMWare = "";
        public static DataTable objdtBackupSet;
        public static DataTable objdtPreferences;
        public static List<CBUSetItem> lstCBUSetItem = new List<CBUSetItem>();
        public static bool IsDirty;
        public static bool bChanged;
        public static bool bSetChangeInProgress;
        public static bool bCBClosing;
        public static bool AutoSelect;
        public static bool ViewUTypes;
        /// <summary>
        /// True only when the current set has at least one wildcard row, as the AutoSelect Filters
        /// dialog sets it on OK.
        /// </summary>
        public static bool GlobalFilters;
        public static bool AlwaysSave;
        public static bool NeedsResume;
        public static bool ResumeFlag;
        public static string NodeChangedText = "";
        public static string ScheduleDetails = "";
        public static DateTime setDate = DateTime.Now;
        public static bool bfrm_NewBackupSet;
        public static bool bfrm_DeleteBackupSet;
        /// <summary>
        /// Set to true by the AutoSelect Filters dialog when its OK saves the list.
        /// </summary>
        public static bool bfrm_AutoSelectFilters;
        public static bool bDeleteBackupSet;
        public static bool bshowtooltip;
        public static bool b_fromAVGBlink;
        public static bool bRMBox;
        public static bool bLoadCustom;
        /// <summary>
        /// True while frmRbclient.lstErrorHandling_Info has entries. Threat Analysis recomputes it
        /// after Mark Fixed removes entries.
        /// </summary>
        public static bool EH_DATA_EXIST;
        public static bool Threat_DATA_EXIST;
        public static int SetControllsCount;
        public static bool NewBackupProgress;
        public static int plugcount;

        // locks and overrides
        public static bool LockOverride;
        public static bool LockMasterOverride;
        public static string mLockUserLevel = "";
        public static string mLoggedInPW = "";
        public static string strLockFeature = "";
        public static string DisableBMR = "";
        public static string DisableCloudService = "";
        public static string DisableHyperv = "";
        public static string DisableSQLDB = "";
        public static string DisableVMBackup = "";
        public static string bDisableCloudService = "";
        public static string OverrideAS = "";
        public static bool OverrideAD;
        public static bool OverrideExch;
        public static bool OverrideSQL;
        public static bool OverrideMySQL;
        public static bool OverridePSQL;
        public static bool OverrideSharePoint;
        public static bool OverrideMode;
        public static bool OverrideSyncMenu;
        public static string OverrideIP = "";
        public static string OverrideValidUser = "";
        public static string OverrideHyperVBackupSet = "";
        public static string OverrideVMwareBackupSet = "";
        public static int OverridePriority;
        public static bool bOverrideEncryptTaskUNPW;
        public static bool bOverrideSVGImages;
        public static bool IsOneDriveFolderOverride;
        public static bool IsOldHyperVBackup;
        public static bool AutoConvert;
        public static bool RequestKey;
        public static bool KeyEscrow;
        public static bool drCheck;
        public static bool pfmenu = true;   // nothing in the product sets it: Change Key / Print Disaster Recovery Info stays offered
        public static bool pfonly;
        public static int SwitchRestore;

        // preferences and options mirrored here
        public static string EncryptMethod = "";
        public static string CompLevel = "";
        public static string strEncryptionMethod = "";
        public static string strEncryptionMethodName = "";
        public static bool bNoEncryption;
        public static bool QuietMode;
        public static bool StealthMode;
        public static bool VerifyEach;
        public static bool DisableAsynch;
        public static bool SkipHidden;
        public static bool SkipReadOnly;
        public static bool SkipSystem;
        public static bool SkipTemporary;
        public static bool RestoreStruct;
        public static string RestoreFolder = "";
        public static string RestoreMethod = "";
        public static double MaxFileSize;
        public static double MaxFileSizeMB;
        public static long BufferSize;
        public static int BitMaxMemoryUsage;
        public static int BitSpeedLevel;
        public static int StoreNameChars;
        public static int DrateRelFolderLimit;
        public static bool DrateRelPathFailure;
        public static bool ReverseSplit;
        public static bool USE_LOCAL_SYSTEM_ACCOUNT;
        public static bool TaskConfigChange;
        public static bool bStopAllrunningtasks;
        public static int iBackupwindow;
        public static int isetwindow;
        public static string sForadurationof = "";
        public static string sRepeatTaskevery = "";
        public static string sStoptaskifitrunslongerthan = "";
        public static string NETReadyName = "";
        public static string FileMoveSourceLocation = "";
        public static string FileMoveDestinationLocation = "";
        public static int FileMoveExceptionCount;
        public static string strVssExposePath = "";

        // connection
        public static int ConnectMethod;
        public static string Modem = "";
        public static string MultiPhones = "";
        public static string ISPEntry = "";
        public static string RasphonePBK = "";
        public static string DUNIpAddress = "";
        public static string DUNIpPrefix = "";
        public static string DUNRedialMinutes = "";
        public static string Firewall = "";
        public static string FWHost = "";
        public static string FWLogin = "";
        public static string FWPass = "";
        public static string FWPort = "";

        // targets
        public static bool LocalMirror;
        /// <summary>
        /// Empty when mirroring is off. The Local Mirror dialog keeps LocalMirror equal to this
        /// path being non-empty.
        /// </summary>
        public static string LocalMirrorPath = "";
        public static bool LocalTransfer;
        public static bool bLocalTransfer;
        public static bool bServerTransfer;
        public static bool bCopy2Disk;
        public static string C2DPath = "";
        public static int AllowLocal;
        public static int cntc2d;
        public static string frmchkc2dval = "";
        public static bool CloudServices;
        public static string CloudServicesPath = "";
        public static bool bCloudServe;
        public static bool bCloudService;
        public static string stCloudBackupLocation = "";
        public static int CLOUD_SELECTED_INDEX;
        public static int intSelectedCloud;
        public static bool Dropbox_L_Attribute;
        public static List<string> lstODFolders = new List<string>();
        public static List<OneDriveRoot> lstOneDriveRootFolders = new List<OneDriveRoot>();

        // plug-ins
        public static List<PlugIn> lstPlugIn = new List<PlugIn>();
        public static string ADPlugName = "";
        public static string SQLPlugName = "";
        public static string SysStatePlugName = "";
        public static bool bADLoaded;
        public static bool bWss2;
        public static string StsadmPath = "";
        public static bool EInclude;
        public static bool EIncludeFromPef;
        public static bool Exch2010;
        public static bool Exch2013;
        public static bool Exch2016;
        public static bool ExchConnected;
        public static string ExchTempFolder = "";
        public static dynamic ADODBConnection;
        public static string SQL_ConnectionString = "";
        public static string SQLDBServer = "";
        public static string SQLDBUsername = "";
        public static string SQLDBPassword = "";
        /// <summary>
        /// The login dialog checks PSQLServer first, so when both flags are true the PostgreSQL
        /// values are used.
        /// </summary>
        public static bool MySQLServer;
        /// <summary>
        /// Replaced on each connect attempt: the old connection is closed and set to null before a
        /// new one is opened, and it stays null when opening fails.
        /// </summary>
        public static MySql.Data.MySqlClient.MySqlConnection MySQLConnection;
        public static string MySQL_ConnectionString = "";
        /// <summary>
        /// Caption of the login dialog when MySQL is the selected server kind.
        /// </summary>
        public static string MySQL_DisplayName = "MySQL Server";
        /// <summary>
        /// These login values are updated only after a successful connection, and they fill the
        /// login dialog on its next Load.
        /// </summary>
        public static string MySQLDBServer = "";
        public static string MySQLDBUsername = "";
        public static string MySQLDBPassword = "";
        /// <summary>
        /// The port as typed; an empty value makes the connection use 3306.
        /// </summary>
        public static string MySQLDBPort = "";
        public static string MySQLDumpExePath = "";
        /// <summary>
        /// Chooses the PostgreSQL side in the login dialog and in Connect; otherwise the MySQL side
        /// is used.
        /// </summary>
        public static bool PSQLServer;
        /// <summary>
        /// Replaced on each connect attempt in the same way as MySQLConnection, and null after a
        /// failed one.
        /// </summary>
        public static Npgsql.NpgsqlConnection PSQLConnection;
        public static string PSQL_ConnectionString = "";
        /// <summary>
        /// Caption of the login dialog when PostgreSQL is the selected server kind.
        /// </summary>
        public static string PSQL_DisplayName = "PostgreSQL Server";
        /// <summary>
        /// These login values are updated only after a successful connection, and they fill the
        /// login dialog on its next Load.
        /// </summary>
        public static string PSQLDBServer = "";
        public static string PSQLDBUsername = "";
        public static string PSQLDBPassword = "";
        /// <summary>
        /// The port as typed; an empty value makes the connection use 5432.
        /// </summary>
        public static string PSQLDBPort = "";
        public static string PSQLRestoreExePath = "";

        // icons of the tree and the list
        public static int[] ixListObjects = new int[6];
        public static int[] ixTreeObjects = new int[6];
        public static int customiconadix;
        public static int customiconadvssix;
        public static int customiconexvssix;
        public static int customiconfibix;
        public static int customiconlistspix;
        public static int customiconmysqlix;
        public static int customiconpsqlix;
        public static int customiconspix;
        public static int customiconsqlix;
        public static int customiconsysix;
        public static int lngFlistSmallInclude;
        public static int lngFlistSmallExclude;
        public static int lngFlistSmallInclPermissions;
        public static int lngFtreeSmallInclude;
        public static int lngFtreeSmallExclude;
        public static int lngFtreeSmallInclPermissions;
    }
}
