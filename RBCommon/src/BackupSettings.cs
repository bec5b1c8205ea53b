// The product's shared backup-run state, written from its callers in 014 (ZalroVel) and 024 (RBSyncPurge): the
// catalog connection (DBConn), the set being run (BackupSet_Info), its BackupSetUp.ini settings
// (BackupSetUp_INI_Info), the run counters (Counter) and the Preferences row. The programs fill them; where a
// member is read but never set by them, it holds the value named here.
using System;
using System.Collections.Generic;

/// <summary>
/// Process-wide catalog connection settings held only in static fields, so every caller reads the
/// same values and a later write replaces them for all readers.
/// </summary>
public class DBConn
{
    /// <summary>
    /// Only the values 0 and 2 are declared, so casting DB_Type to this enum gives a named member
    /// only for those two; 1 or any other stored number stays unnamed.
    /// </summary>
    public enum DataType
    {
        E2_MSACCESS = 0,
        E2_SQLITE_OLD = 2
    }

    /// <summary>
    /// Kept as an int rather than a DataType; it starts at 0, which equals E2_MSACCESS, until a
    /// caller sets it.
    /// </summary>
    public static int DB_Type;
    public static string DB_Path = "";
    public static string DB_Server = "";
    public static string DB_User = "";
    public static string DB_Pass = "";
    public static string DB_Name_OLDB = "backup.mdb";
    public static string ConnectionString = "";
    public static string ConnString_TransDB = "";
    public static string ConnString_DBTemp = "";
    public static string ConnString_PrepDB = "";
    public static string Active_TransDB_Name = "";
    public static string DBTempPath = "";
    public static string DBTempName = "";
    public static string DBTemp_CurrentDBName = "";
    /// <summary>
    /// A long, so this running total can pass int's limit of 2,147,483,647 without wrapping.
    /// </summary>
    public static long DBTemp_SumRecordsCount;
    public static int Connection_Timeout;
    public static int Command_Timeout;
    public static bool IsStoredProcedure;
    public static bool IsTransferwithOldClient;
    public static bool OverrideNGTransfer;
    public static string Prep_UKey = "";
    public static string Prep_HKey = "";
    public static string NP_Ext = "";
    public static string SQL_TempDB_ConnString = "";
    public static string SQL_TempDB_DBName = "";
    public static string SQL_TempDB_TableName = "";
    /// <summary>
    /// These counters and per-table and per-database limits all start at 0 until set; nothing in
    /// this class advances or checks them.
    /// </summary>
    public static int SQL_TempDB_DBCounter;
    public static int SQL_TempDB_TableCounter;
    public static int SQL_TempDB_MaxRecordsCountPerTable;
    public static int SQL_TempDB_MaxTablesCountPerDB;

    /// <summary>The SQL Server catalog database: the DBName value of the settings key.</summary>
    public static string DB_Name_SQL
    {
        // Calls ReadSoftwareValue on every access instead of caching, so the next read sees a
        // changed DBName; "" is the last argument passed to that reader.
        get { return RBCommon.RKey.ReadSoftwareValue(RBCommon.RKey.REMOTE_BACKUP_SETTINGS, "DBName", ""); }
    }

    /// <summary>The connection-string tail for Connection_Timeout ("" when none is set).</summary>
    public static string Conn_Timeout
    {
        // Only a positive value produces text: for Connection_Timeout = 30 it yields ";Connect
        // Timeout=30", while 0 (the default) or a negative number yields "". The leading semicolon
        // separates this key from whatever it is appended to.
        get { return Connection_Timeout > 0 ? ";Connect Timeout=" + Connection_Timeout : ""; }
    }
}

/// <summary>
/// Static fields describing the one backup set being run; a process holds one set at a time, so
/// filling in another overwrites these values.
/// </summary>
public class BackupSet_Info
{
    public static int SetNameID;
    public static string BackupSetName = "";
    public static int BackupType;
    public static int PType;
    public static bool AutoSelect;
    public static bool BMR;
    public static bool BackupAudit;
    public static bool Incremental_FirstTime;
    /// <summary>
    /// Stays DateTime.MinValue until assigned, as does DisableFirstFull_ModifiedDate.
    /// </summary>
    public static DateTime FastPickDate;
    public static string Extension = "";
    public static string Next_Extension = "";
    public static string Next_SubFolder = "";
    public static string Prev_SubFolder = "";
    public static string Temp_Folder = "";
    public static string Cache_Folder = "";
    public static string Long_Path = "";
    /// <summary>
    /// Starts at 150 unless a caller sets it, while Long_Path starts empty.
    /// </summary>
    public static int Long_Path_Length = 150;
    public static string PL_Bkup_Type = "";
    public static string PL_Dep_Folder = "";
    public static string SQL_Instance = "";
    public static string SQL_User = "";
    public static string SQL_Pass = "";
    public static string MySQL_EXE_Path = "";
    public static string MySQL_Instance = "";
    public static string MySQL_Port = "";
    public static string MySQL_User = "";
    public static string MySQL_Pass = "";
    public static string PSQL_EXE_Path = "";
    public static string PSQL_Instance = "";
    public static string PSQL_Port = "";
    public static string PSQL_User = "";
    public static string PSQL_Pass = "";
}

/// <summary>
/// Static mirror of the set's ini settings; each number is 0 and each flag false until a caller
/// fills it, except the pause and resume timeouts.
/// </summary>
public class BackupSetUp_INI_Info
{
    public static string BackupSetUpINI_Name = "";
    public static string BackupSetUpINI_Path = "";
    public static int BackupThreshold;
    public static int Cputhreshold;
    public static int Memorythreshold;
    // Seconds a resource threshold must hold before the backup pauses / resumes (BackupSetup.ini's
    // PauseTimeout=60, ResumeTimeout=120).
    public static int Pausetimeout = 60;
    public static int Resumetimeout = 120;
    public static DateTime DisableFirstFull_ModifiedDate;
    public static bool FastScan;
    public static string FilesNotToSnapshotName = "";
    public static string OverrideFilesNotToSnapshotName = "";
    public static bool OverrideFilesNotToSnapshot;
    public static int FreeSpaceThreshold;
    /// <summary>
    /// Held as a separate long beside the int FreeSpaceThreshold, and TempSpaceThreshold_Bytes
    /// likewise; nothing here derives one from the other, so a caller that changes one must set its
    /// partner itself.
    /// </summary>
    public static long FreeSpaceThreshold_Bytes;
    public static int TempSpaceThreshold;
    public static long TempSpaceThreshold_Bytes;
    public static bool IsLockFolderInOtherMachine;
    public static string LockFolderPath = "";
    public static string LockFolderServiceURL = "";
    public static bool IsOneLocation;
    public static bool IsSQLTempDatabase;
    public static bool MultiProcessor;
    public static bool NGSendDB;
    public static bool NGSync;
    public static string NetFtpPingHost = "";
    public static bool IsOneDriveCorporateAccount;
    public static bool IsOneDriveFolderOverride;
    public static bool ONEDRIVE_WRITE_FILE_OVERRIDE;
    public static string ONEDRIVE_USER_ID = "";
    public static string OneDriveAccessToken = "";
    public static string OneDriveClientID = "";
    public static string OneDriveClientSecret = "";
    public static string OneDriveTenantID = "";
    public static int OneDriveDownloadChunkSizeInMB;
    /// <summary>
    /// Created empty at start-up, so callers can add to it without a null check; because it is
    /// static, entries stay from one fill to the next unless a caller clears them.
    /// </summary>
    public static List<string> ODAttributes = new List<string>();
    public static bool OverrideDrateRel;
    public static bool OverridePrep;
    public static bool OverrideSPInsert;
    public static bool OverrideSplit;
    public static string Prep_SqlTempDatabaseName = "";
    public static string Prep_SqlTempTableName = "";
    public static string ST_SqlTempDB_ConnectionString = "";
    public static string ST_SqlTempDatabaseName = "";
    public static string ST_SqlTempTableName = "";
    public static string SQLProviderName = "";
    public static string ScanMod = "";
    public static long SplitSizeBytes;
    public static int ThreadCount;
    public static bool USE_SQLBACKUP_AGENT;
    public static bool UseSP;
    public static string VSSWriterOptions = "";
    public static int PurgeMinutes;
}

/// <summary>
/// Run totals shared through static fields; they start at 0 and nothing here resets them, so a
/// second run in the same process continues from the first run's values unless a caller sets them
/// back to zero.
/// </summary>
public class Counter
{
    public static long Files_Scanned;
    public static long Files_Inserted;
    public static long Files_Inserted_Excp;
    public static long Files_Skipped;
    /// <summary>
    /// A double rather than a long, so the byte total keeps growing without wrapping, though
    /// integers above 2^53 are no longer held exactly.
    /// </summary>
    public static double Bytes_Inserted;
    public static long BMR_Files_Scanned;
    public static long LongPath_Files_Count;
    // A file name longer than this goes to the LongPaths table (the catalog's File column holds 255).
    public static int LongPathFile_CharLimit = 255;
    public static string Scan_Current_Filename = "";
    public static long Scan_ExcpCount;
    public static long VSS_Count;
    public static long VSS_Failed;
    public static long Files_Selected;
    public static long Files_Purged;
    public static long Files_NotPurged;
    public static long Bytes_Purged;
}

/// <summary>
/// Locked is the first member and so has the value 0, the default of any LockStatus field.
/// </summary>
public enum LockStatus
{
    Locked,
    UnLocked
}

/// <summary>
/// Per-process copy of the Preferences row: every string starts as "", every number as 0 and
/// ENC_CHECK_ERR as false until a caller loads it.
/// </summary>
public class Preferences
{
    public static string TempPath = "";
    public static string FIBTempPath = "";
    public static string PatchRefPath = "";
    public static string EncryptPW = "";
    public static int EncryptMethod;
    public static string FtpUserName = "";
    public static string LMFLock = "";
    public static string Locks = "";
    /// <summary>
    /// Starts as Locked, because an unassigned enum field takes the value 0.
    /// </summary>
    public static LockStatus LockStatus;
    public static string gClientDBVersion = "";
    public static int ENC_CHECK;
    public static bool ENC_CHECK_ERR;
}
