// The session state fields that the first commit's pieces read and write but no piece declares, typed from their uses.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Threading;
using BelraRix;

namespace ZalroVel
{
    public partial class frmBackupProgress
    {
        // stage flags and threads
        Thread th_Main;
        /// <summary>
        /// Both thread fields start as null, so a null check tells whether that thread has been
        /// created in this session.
        /// </summary>
        Thread RS_Thread;
        /// <summary>
        /// These flags start false, the default for bool fields, so each stage reads as not started
        /// and not completed until code sets it.
        /// </summary>
        bool IsScanCompleted, isTransCompleted, IsPrepCompleted, IsResumeLast, IsBatchCompleted, ST_TransCompleted;
        bool bPrepTmr, bTransTmr, binitialcheck, blongchecks, bfrmload, bruntime, resume, ClearOnce, bonceonly_1, bonceonly_2;
        /// <summary>
        /// bPauseMode is the only flag in this group that starts true. Every other bool on these
        /// lines starts false.
        /// </summary>
        bool bIsScanStarted, bRBScanFailed, bMillion, bMDBC2D, bSQLC2D, bNewHorProgress, bPauseMode = true, bResetQLimit, bDisableIndex;
        bool IsDirExist, isSkipFreeSpaceThreshold, isFBChecked, isFailedBackup, isPrep_Resume, isSendSessionInfo, IsBackupThresoldExceed;
        bool FILE_SCAN_COMPLETED, DB_OPERATIONS_IN_PROGRESS, IsOneLocation, IsPluginBackup, bLocalTransfer, bCloudServices, showresmon;
        bool IsS3Transfer, IsGoogleDriveTransfer, IsDropboxTransfer, IsOneDriveTransfer, IsWasabiTransfer;
        bool IsSQLPluginFileExists, IsMySQLPluginFileExists, IsPSQLPluginFileExists, RetryPluginBackup, RetryExchPluginBackup;
        bool RS_ScanCompleted, RS_SplitCompleted, RS_IsPlugin, bRS_Start_SplitRoutine, bRSplit_BB_InProgerss, bRSplit_BB_Completed, bRsplit_CreatedNow;
        /// <summary>
        /// is64BitOperatingSystem is read once, when the form object is built.
        /// Environment.Is64BitOperatingSystem reports the operating system, not the bitness of this
        /// process, so a 32-bit process on 64-bit Windows still sees true.
        /// </summary>
        bool bSC_DB_Backup, bSC_DB_Comp, bSC_DB_Enc, bSC_DB_Trans, bIsVSSFile, is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
        bool Exch2010Connected, bExchSuccessBackup, bExchConnectError, bExchShareExistError, bExchTempShareError;
        bool ONEDRIVE_CONNECTED, ONEDRIVE_IN_PROGRESS, ONEDRIVE_FILE_IN_PROGRESS, ONEDRIVE_ProcessOD_IN_PROGRESS;
        /// <summary>
        /// ThreadStatus has no logic of its own. Getting or setting it reads or writes
        /// strThreadStatus, so code that uses either name sees the same value.
        /// </summary>
        string ThreadStatus { get => strThreadStatus; set => strThreadStatus = value; }
        /// <summary>
        /// These strings start empty rather than null, so they can be concatenated, compared or
        /// measured before anything assigns them, with no null check.
        /// </summary>
        string NewStatusMessage = "", StatusMessage_For_PluginBackup = "", NSync_Progress = "", NGSendCatalog_Progress = "";
        string RBScanFailed = "", VssTempPath = "", VssTempFolder = "", FIB_TEMPPATH = "", sVHDLocation = "", sBackupLocation = "", sourcefilename = "";
        string PRE_BACKUP_BATCH_FILE = "", ResourcePRE_BACKUP_BATCH_FILE = "", ResourcePOST_BACKUP_BATCH_FILE = "", SQL_LAST_BACKUP_TYPE = "";
        string strIsScheduleBackup = "", strIsBackupWindow = "", strAutoUpdate = "", strSessionStart = "", strUpdateInfo = "", dtSessionStart = "";
        string strWindowsUserName = "", RefreshToken = "";
        // counters
        int intIncCount, intScanSize, iTrans_DB_Count, xcount, intRCDID, intSPrepCount, intScanWarningCount, intErrorCount, intExceptionCount, intUFile;
        int ExchFileCount, ExchDonePrepare, ExchVssFileCount, ExchVssDonePrepare, VMWareFileCount, VMWareDonePrepare, HypervFileCount, HypervDonePrepare;
        int IncrementExchExcpCount, IncrementExchVssExcpCount, IncrementHypervExcpCount, IncrementVMWareExcpCount, BMRDestinationCount, bmrRetry;
        int intWatcherCNT, intWatcherTimerCNT, intMaxTSThresholdTimeOut, sExchDelayTime, ifrequency, iProcessID, lengthcmdArgs, intBBCatID, OD_Minute_Counter;
        int ONEDRIVE_SELECTED_COUNT, ONEDRIVE_FAILED_COUNT, ONEDRIVE_DOWNLOADED_COUNT, ONEDRIVE_STAGE_3_COUNT, ONEDRIVE_RSplitFile_COUNT;
        /// <summary>
        /// LOG1 starts at 1. The other counters on this line start at 0 like every other numeric
        /// field here.
        /// </summary>
        int ElapsedDays, ElapsedHours, ElapsedMinutes, ElapsedSeconds, ElapsedMilliSeconds, iEncryptionMethod, complevel, BA_ExchBackupType, LOG1 = 1;
        long mStat, lngCount, intTotalFilesTransferred, lngTraTotOrigSize, lngTraTotPrepSize, lngTraErrOrigSize, PreBatchFileSize;
        double SessionQuotaLimit_99Percent;
        long lngMAXFreeSpaceThreshold, lngMAXMDBFileSize, lngEncryptMethod;
        /// <summary>
        /// These are unsigned, so they cannot hold a negative byte count. In an unchecked context,
        /// subtracting a larger value from a smaller one wraps around to a very large number.
        /// </summary>
        ulong TotalNumberOfBytes, TotalNumberOfFreeBytes;
        double physicalmemory;
        // BackupAudit row of this session
        double BA_SelectedBytes;
        long BA_Selected, BA_Prepared, BA_PreparedBytes, BA_Transferred, BA_TransferredBytes, BA_Skipped, BA_SkippedBytes;
        long BA_NotStored, BA_NotStoredBytes, BA_Warnings;
        int BA_Status, BA_HostRcdID;
        bool BA_Permanent;
        DateTime ExchLastInstance;
        /// <summary>
        /// The array is static and readonly, so all instances share one copy. The suffixes run
        /// upward from bytes, so index 0 is bytes and index 8 is YB.
        /// </summary>
        static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
        /// <summary>
        /// The list is created together with the form, so code can add to it without checking it
        /// for null first.
        /// </summary>
        List<string> lstIncSQLPFiles = new List<string>();
        /// <summary>
        /// The DataTable starts with no columns and no rows. dvexceptionalpause stays null until a
        /// view is assigned to it.
        /// </summary>
        DataTable schedulepause = new DataTable();
        DataView dvexceptionalpause;
        INIFile ini_Culture;
        VssLibrary.Session vssLib;
        RemoteExchClient.VssClient vssLib64;
        RBExch2010.session objrbExch2010;
        OneDriveCorporateApi ObjOneDriveCorporateApi;
        OneDriveGraphApi OneDriveApi;
        Configuration _configuration;
        /// <summary>
        /// These are System.Timers.Timer. Their Elapsed handlers run on thread-pool threads, not on
        /// the UI thread, so a handler that touches form controls has to marshal back to the UI
        /// thread.
        /// </summary>
        System.Timers.Timer tmrODrive, tmrRSplit, tmrRSplit_Plugins, StatusCheckTimer, StatusCheckWatcherTimer;
        PerformanceCounter pccpuusage, thecurrentprocessmemory, theCurrentProcessCPUCounter;
        int Dropbox_Timeout = 30000;
        int BakupSetID;
    }
}
