/*
 * Sets up the backup progress window and starts the backup scan worker. The constructor reads the
 * registry, the computer name, the Xceed licence keys, the memory size and an optional OneDrive
 * token from the exe config. The Load handler then reads the set ID and resume flag from the
 * command line, prepares paths, logs and the catalog schema, and reads the set, INI and pause
 * settings, then enables the timers. On its first tick, tmrStartScan starts ResumeLast or
 * Start_Scan on th_Main. Later ticks update the status labels, and closing the form kills every
 * rbsTransfer process and exits. The remaining fields are shared state for the other parts of this
 * partial class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Data;
using System.Threading;
using System.Management;
using System.Configuration;
using System.Drawing;
using RBSysLibNet82;
using VelreVel;
using RBSyncPurge;
using RBExch2010;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using ScanLibrary;
using System.ServiceProcess;
using Microsoft.Win32;
using BelraRix;
using Xceed.FileSystem;
using Xceed.Zip;
using velreVelPlugins;
using GetDirectorySize;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        #region Global Variables

        List<ErrorHandling_Info> lstErrorHandling_Info = new List<ErrorHandling_Info>();

        List<string> lstFilesSelected = new List<string>();

        List<RSplit_Collection> lstRSplit_Coll = new List<RSplit_Collection>();
        List<RSplit_Data> lstRSplit_Data = new List<RSplit_Data>();
        List<BBCatalog_Files> lstBBCatalogFiles = new List<BBCatalog_Files>();

        Stopwatch myStopWatch = new Stopwatch();
        Stopwatch PauseTimeoutCounter = new Stopwatch();
        Stopwatch ResumeTimeoutCounter1 = new Stopwatch();
        Stopwatch ResumeTimeoutCounter2 = new Stopwatch();
        Stopwatch ResumeTimeoutCounter3 = new Stopwatch();
        private Dictionary<string, int> sls = new Dictionary<string, int>();
        private velreVelPlugin objGDrive = new velreVelPlugin();
        private velreVelPlugin objAWS3 = new velreVelPlugin();
        private velreVelPlugin objDropbox = new velreVelPlugin();
        /// <summary>
        /// Pause and resume times for the two daily pause windows; LoadPauseSettings fills them by
        /// ref during Load, and an empty break1 or break2 means that window is not logged.
        /// </summary>
        string break1 = string.Empty;
        string resume1 = string.Empty;
        string break2 = string.Empty;
        string resume2 = string.Empty;
        string weeks = string.Empty;
        string periods = string.Empty;
        DataTable onceonlyData = new DataTable();
        DataTable exceptionalpause = new DataTable();
        string[] arrweekdays = new string[7];
        char[] chrweeks = new char[7];
        char[] chrperiods = new char[6];
        int[] arrperiods = new int[6];
        List<string> lpAllDirs = new List<string>();
        public string rbSplitThreshold = "";
        public string rbChunckSize = "";
        //Dropox Global Varaibles
        public int Dropbox_ChunkSize = 50 * 1024 * 1024;
        public int Dropbox_RetryCount = 5;

        RBSyncPurge.RBSyncPurge objRBSyncPurge = new RBSyncPurge.RBSyncPurge();
        System.DateTime dateMax = System.DateTime.Parse("01/01/2108");
        private List<cFile> lstVSSCompletedFiles = new List<cFile>();
        private cPrepSet mcPrepSet = new cPrepSet();
        private string isVssBackupRunning = string.Empty;
        private string isVssBackupSuccess = string.Empty;
        private List<string> lstVSSFiles = new List<string>();
        private DataTable dtPlugins = new DataTable();
        private DataTable dtRetryPlugins = new DataTable();
        private ToolTip toolTip1 = new ToolTip();
        private string sT_TempDBName = "";
        private string ST_PrepStatus = "0";

        #endregion Global Variables

        #region Initialization Functions

        /// <summary>
        /// Load_Registry and GetComputerName run before InitializeComponent, so they must not touch
        /// designer controls. Both Xceed licensers are set here, before the Load handler configures
        /// rbCompress.xzip.
        /// </summary>
        public frmBackupProgress()
        {
            Load_Registry();
            GetComputerName();
            InitializeComponent();            
            Xceed.FileSystem.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";
            Xceed.Zip.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";
            InitializeCounters();
            // Reads total physical memory once per form instance; the value is kept in
            // physicalmemory for later use.
            physicalmemory = GetTotalMemoryInBytes();
            SetPropertiesForStylesTabSwitches();
            //OneDrive Token
            try
            {
                // If the config file cannot be opened or has no OneDriveApiRefreshToken entry, the
                // empty catch leaves RefreshToken unchanged. The Load handler reads the token
                // again and overrides it.
                _configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                RefreshToken = _configuration.AppSettings.Settings["OneDriveApiRefreshToken"].Value;
            }
            catch { }
        }

        /// <summary>
        /// Runs the whole start-up sequence in a fixed order: command line, connection, schema,
        /// settings, pause schedule, and only then the timers that start the worker. Any exception
        /// jumps to the outer catch, which logs it and skips every later step, including enabling
        /// the timers.
        /// </summary>
        private void frmBackupProgress_Load(System.Object sender, System.EventArgs e)
        {
            try
            {
                // bfrmload stays true for the whole load and is reset only at the end of the
                // success path; on an exception it remains true.
                bfrmload = true;
                this.lblProgress.ForeColor = ColorTranslator.FromHtml("#008000");

                Loadlanguagesettings();
                
                BackupProgressToolTip();

                // The compressor's culture follows RKey.strCulture, and any culture other than
                // "English US" makes it load its custom language resources.
                rbCompress.xzip.ApplicationPath = DBConn.DB_Path;
                rbCompress.xzip.Culture = RKey.strCulture;
                if (RKey.strCulture != "English US")
                    rbCompress.xzip.LoadCustomLan = true;

                // Exactly one of the two progress bar and label pairs is shown, chosen by
                // bNewHorProgress.
                if (bNewHorProgress == true)
                {
                    this.newProgressBar.Visible = true;
                    this.lblProgressVal.Visible = true;

                    this.newProgressBar1.Visible = false;
                    this.lblProgressVal1.Visible = false;
                }
                else
                {
                    this.newProgressBar.Visible = false;
                    this.lblProgressVal.Visible = false;

                    this.newProgressBar1.Visible = true;
                    this.lblProgressVal1.Visible = true;
                }

                // Each icon and image is applied only if its file exists under DB_Path; otherwise
                // the designer's default stays in place.
                if (File.Exists(DBConn.DB_Path + "/RBIcon.ico")) {
                    this.Icon = new Icon(DBConn.DB_Path + "/RBIcon.ico");
                }
                if (File.Exists(DBConn.DB_Path + "/images/cancel.jpg")) {
                    this.btnCancel.BackgroundImage = System.Drawing.Image.FromFile(DBConn.DB_Path + "/images/cancel.jpg");
                }
                if (File.Exists(DBConn.DB_Path + "/images/pause.jpg")) {
                    this.btnPause.BackgroundImage = System.Drawing.Image.FromFile(DBConn.DB_Path + "/images/pause.jpg");
                }

                // The previous scan log is deleted before the new LogWriter is created, so each
                // session starts with a fresh log; a delete failure is ignored.
                try { if (File.Exists(LogWriter.SCAN_LOG_PATH)) File.Delete(LogWriter.SCAN_LOG_PATH); }
                catch { }

                log = new LogWriter();

                // Missing INI name or path falls back to BackupSetUp.ini in DB_Path, so later
                // reads of BackupSetUp_INI_Info always have a path to combine.
                if (string.IsNullOrEmpty(BackupSetUp_INI_Info.BackupSetUpINI_Name))
                {
                    BackupSetUp_INI_Info.BackupSetUpINI_Name = "BackupSetUp.ini";
                }
                if (string.IsNullOrEmpty(BackupSetUp_INI_Info.BackupSetUpINI_Path))
                {
                    BackupSetUp_INI_Info.BackupSetUpINI_Path = DBConn.DB_Path;
                }
                if (string.IsNullOrEmpty(RBScanFailed))
                {
                    RBScanFailed = AppendBS(DBConn.DB_Path) + "RBScanFailed.txt";
                }
                // The failed-scan list from any earlier run is removed on every load.
                if (File.Exists(RBScanFailed)) File.Delete(RBScanFailed);

                log.WriteLog("Initialize Scanning()...", LOG3, SESSION_LOG, "S");

                // The transfer database path is built once, from DB_Path, sTrans_DB_Folder
                // (default "TempDB") and tempDB.mdb, and is kept if already set. DBTempPath is
                // always reset to that folder.
                if (string.IsNullOrEmpty(sTrans_DB_Path))
                {
                    sTrans_DB_Path = AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder) + "tempDB.mdb";
                }
                DBConn.DBTempPath = AppendBS(DBConn.DB_Path) + sTrans_DB_Folder;

                btnPause.Visible = bPauseMode;

                // Element 0 of GetCommandLineArgs is the program itself, so c[1] is the set ID,
                // c[2] the mode and c[3] an optional process ID. For "12 R 4500", Length is 4,
                // SetNameID is 12, both resume flags become true and iProcessID is 4500. For "12
                // N", Length is 3 and iProcessID keeps its value.
                String[] c = System.Environment.GetCommandLineArgs();
                lengthcmdArgs = c.Length;

                if (lengthcmdArgs >= 3)
                {
                    try
                    {
                        // The "R" check runs before c[1] is parsed, so a non-numeric set ID still
                        // leaves the resume flags true while the catch falls back to BakupSetID.
                        if (Convert.ToString(c[2]) == "R")
                        {
                            IsResumeLast = true;
                            IsScanCompleted = true;
                        }

                        BackupSet_Info.SetNameID = Convert.ToInt32(c[1]);

                        if (lengthcmdArgs > 3)
                        {
                            iProcessID = Convert.ToInt32(c[3]);
                        }
                    }
                    catch
                    {
                        BackupSet_Info.SetNameID = BakupSetID;
                    }
                }
                else
                {
                    // With fewer than three arguments the process ends with exit code 1; the Exit,
                    // ExitThread and Close calls after it are separate fallbacks, each in its own
                    // empty catch.
                    BackupSet_Info.SetNameID = BakupSetID;
                    try { System.Environment.Exit(1); }
                    catch { }
                    try { System.Windows.Forms.Application.ExitThread(); }
                    catch { }
                    try { System.Windows.Forms.Application.Exit(); }
                    catch { }
                    try { this.Close(); }
                    catch { }
                }
                log.WriteLog("BackupProgress Load() SetNameID: " + BackupSet_Info.SetNameID, LOG0, SESSION_LOG, "S");
                log.WriteLog("BackupProgress Load() ProcessID: " + iProcessID, LOG0, SESSION_LOG, "S");
                log.WriteLog("BackupProgress Load() IsResumeLast: " + IsResumeLast.ToString(), LOG0, SESSION_LOG, "S");
                log.WriteLog("BackupProgress Load() IsScanCompleted: " + IsScanCompleted.ToString(), LOG0, SESSION_LOG, "S");

                ControlStyle();

                try
                {
                    DateTime sesT = System.DateTime.Now;
                    // The session start is built by hand as month/day/year with two-digit month
                    // and day and a four-digit year. The time part uses a 12-hour clock and the
                    // current culture's AM/PM designator.
                    dtSessionStart = sesT.Month.ToString("00") + "/" + sesT.Day.ToString("00") + "/" + sesT.Year.ToString("0000") + " " + sesT.ToString("hh:mm:ss tt");
                }
                catch (Exception) { }

                // On resume, bPrepTmr is switched off and the elapsed time of the stopped session
                // is restored from BackupProgress.ini.
                if (IsResumeLast)
                {
                    bPrepTmr = false;

                    try
                    {
                        if (File.Exists(AppendBS(DBConn.DB_Path) + "BackupProgress.ini"))
                        {
                            INIFile objBPIni = new INIFile(AppendBS(DBConn.DB_Path) + "BackupProgress.ini");

                            string last_ElapsedTime = objBPIni.IniReadValue("Session", "Elapsed");
                            log.WriteLog("Last Backup Stopped Time : " + last_ElapsedTime, LOG0, SESSION_LOG, "S");

                            if (!string.IsNullOrEmpty(last_ElapsedTime))
                            {
                                // Elapsed is stored as days:hours:minutes:seconds; "1:02:03:04"
                                // gives 1 day, 2 hours, 3 minutes and 4 seconds. With fewer than
                                // four parts the counters are left untouched, and a non-numeric
                                // part throws into the empty catch.
                                string[] spTimer = last_ElapsedTime.Split(':');
                                if (spTimer != null && spTimer.Length > 3)
                                {
                                    ElapsedDays = Convert.ToInt32(spTimer[0].ToString());
                                    ElapsedHours = Convert.ToInt32(spTimer[1].ToString());
                                    ElapsedMinutes = Convert.ToInt32(spTimer[2].ToString());
                                    ElapsedSeconds = Convert.ToInt32(spTimer[3].ToString());
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }

                sw1.Start();

                // The connection must exist before the process stages, stored procedures and set
                // info are read, because each of these uses the database.
                Initiate_Connection();
                add_ProcessStage();

                // For DB_Type 1 the stored procedures are dropped and re-created on every load, so
                // their definitions match this build.
                if (DBConn.DB_Type == 1)
                {
                    drop_StoredProcedure();
                    add_StoredProcedure();
                }

                get_BackupSet_Info();
                GetScheduleInfoSplit();
                get_BackupSetUpINI_Info();

                try
                {
                    // Missing catalog columns are added with the type names of the active
                    // database: BigInt, Int and nVarchar for DB_Type 1, Number and Text otherwise.
                    // The same catch covers both Add_Dynamic_Tables calls, so a failure here skips
                    // the RSplit table.
                    Add_Dynamic_Tables("BBCatalog");

                    if (DBConn.DB_Type == 1)
                    {
                        //Defaults
                        Add_Missing_Columns("[CATALOG]", "BBCatID", "BigInt", "NIL", 0);
                        Add_Missing_Columns("[BCatalogDflt]", "BBCatID", "BigInt", "NIL", 0);
                        Add_Missing_Columns("[BCatalogDflt]", "DBXID", "Int", "NIL", 0);
                        Add_Missing_Columns("[BCatalogDflt]", "BBOrigName", "nVarchar(1000)", "", 0);
                        Add_Missing_Columns("[BCatalogDflt]", "OneDriveDownloadFileID", "nVarchar(200)", "", 0);
                    }
                    else
                    {
                        //Defaults
                        Add_Missing_Columns("[CATALOG]", "BBCatID", "Number", "NIL", 0);
                        Add_Missing_Columns("[CATALOG]", "DBXID", "Number", "NIL", 0);
                        Add_Missing_Columns("[CATALOG]", "OneDriveDownloadFileID", "Text", "", 0);
                    }
                    Add_Dynamic_Tables("RSplit");
                }
                catch { }

                CheckInitialFIBExcludeOST();
                RenameFilesNotToSnapshot();

                //FullImage / VMWare / HyperV / Apps / Image / OnDemand
                //Disable SQL temp database for these backup sets
                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                {
                    // Names are compared in lower case, so "Hyper-V" and "HYPERV" both switch the
                    // SQL temp database off, as do PType 1, 2 and 3.
                    if ((BackupSet_Info.BackupSetName.ToLower() == "full image backup")
                        || (BackupSet_Info.BackupSetName.ToLower() == "vmware")
                        || (BackupSet_Info.BackupSetName.ToLower() == "vmbackup")
                        || (BackupSet_Info.BackupSetName.ToLower() == "hyper-v")
                        || (BackupSet_Info.BackupSetName.ToLower() == "hyperv"))
                    {
                        BackupSetUp_INI_Info.IsSQLTempDatabase = false;
                    }

                    if ((BackupSet_Info.PType == 3)//Apps
                        || (BackupSet_Info.PType == 2)//Image
                        || (BackupSet_Info.PType == 1))//Ondemand
                    {
                        BackupSetUp_INI_Info.IsSQLTempDatabase = false;
                    }
                }

                // With OverridePrep set, a fresh run writes DisPrep True to the registry. A
                // resumed run writes DisPrep False and clears the override for this session.
                if (BackupSetUp_INI_Info.OverridePrep == true)
                {
                    if (IsResumeLast == true)
                    {
                        SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "DisPrep", "False");
                        BackupSetUp_INI_Info.OverridePrep = false;
                    }
                    else
                    {
                        SetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "DisPrep", "True");
                    }
                }

                getpreftabdatils();
                get_ErrorHandling_Info();
                Clear_RSplit_DB_Folder();
                Update_BBCatalog();

                // Transfer details are loaded only when bMillion is false.
                if (bMillion == false)
                {
                    LoadTransferDetails();
                }

                getBackupauditdtls(BackupSet_Info.SetNameID);

                this.lblBackupSetName.Text = BackupSet_Info.BackupSetName;

                // Counters are reset to zero on screen before any scan data arrives.
                lblFileSelected.Text = "0";
                lblBytesSelected.Text = "0.0 bytes";

                lblFileTransferred.Text = "0";
                lblBytesTransferred.Text = "0.0 bytes";

                lblFilePrepared.Text = "0";
                lblBytesPrepared.Text = "0.0 bytes";

                #region OneDrive Token

                try
                {
                    // The OneDrive timer fires every 1000 ms once enabled, but is created disabled
                    // here. Being a System.Timers.Timer, its Elapsed handler runs on a thread-pool
                    // thread, not the UI thread.
                    tmrODrive = new System.Timers.Timer(1000);
                    tmrODrive.Enabled = false;
                    tmrODrive.Elapsed += new System.Timers.ElapsedEventHandler(tmrODrive_Elapsed);

                    _configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    RefreshToken = _configuration.AppSettings.Settings["OneDriveApiRefreshToken"].Value;

                    // The config value read just before is replaced by an empty token, so only
                    // RefTokenOD from the setup INI is used; without that INI file the token stays
                    // empty.
                    RefreshToken = "";
                    string strPath = AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) + BackupSetUp_INI_Info.BackupSetUpINI_Name;
                    if (File.Exists(strPath))
                    {
                        INIFile oBI = new INIFile(strPath);
                        RefreshToken = oBI.IniReadValue("NGClient", "RefTokenOD", "");
                        OD_SKIP_DIRECTORY_JUNCTION = oBI.IniReadValue("NGClient", "ODSkipDJ", "");
                        ONEDRIVE_ROOTFOLDER_NAME = oBI.IniReadValue("NGClient", "ODFolderName", "");
                        ONEDRIVE_ROOTFOLDER_BUSINESS = oBI.IniReadValue("NGClient", "ODRootFolder", "");
                    }

                    txtRefreshToken.Text = RefreshToken;
                    // Only whether a token exists is logged, never its text.
                    log.WriteLog("=> RefreshToken - " + (string.IsNullOrEmpty(RefreshToken) ? "not set" : "set"), LOG0, DEBUG_LOG, "S");
                }
                catch (Exception ex)
                {
                    log.WriteLog("Error(RefreshToken) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                }
                // These defaults are applied outside the try, so they hold even when reading the
                // INI failed.
                if (string.IsNullOrEmpty(OD_SKIP_DIRECTORY_JUNCTION))
                {
                    OD_SKIP_DIRECTORY_JUNCTION = "\\onedrive";
                }
                if (string.IsNullOrEmpty(ONEDRIVE_ROOTFOLDER_NAME))
                {
                    ONEDRIVE_ROOTFOLDER_NAME = "\\onedrive\\";
                }
                log.WriteLog("=> OD_SKIP_DIRECTORY_JUNCTION - " + OD_SKIP_DIRECTORY_JUNCTION, LOG0, DEBUG_LOG, "S");
                log.WriteLog("=> ONEDRIVE_ROOTFOLDER_NAME - " + ONEDRIVE_ROOTFOLDER_NAME, LOG0, DEBUG_LOG, "S");

                // The form is repainted before LoadOneDriveParamaters runs.
                this.Refresh();
                LoadOneDriveParamaters();

                #endregion

                // Controls are disabled before the timers start; tmrStartScan's first tick then
                // launches the worker thread.
                EnableControls(false);

                this.tmrStartScan.Enabled = true;
                this.tmr_Progress.Enabled = true;
                this.tmrExeExists.Enabled = true;

                objPrepSet.OverrideSplit = BackupSetUp_INI_Info.OverrideSplit;

                check_64Bit();

                // Only a fresh run clears the earlier pause info and audit log; a resumed run
                // keeps them so it can continue from them.
                if (IsResumeLast == false)
                {
                    Clearpreviousdaypauseinfo();
                    ClearBackupBackupAuditLog();
                }

                getbackuppausesettings();
                // The 3L argument is passed as given. break1, resume1, break2 and resume2 come
                // back by ref and are only logged below when the pause time is non-empty.
                LoadPauseSettings(3L, ref break1, ref resume1, ref break2, ref resume2);

                // The auto refresh runs once for each of the three database kinds: rbsql, mysql
                // and pgsql.
                SQLAutoRefresh(BackupSet_Info.SetNameID, "rbsql");
                SQLAutoRefresh(BackupSet_Info.SetNameID, "mysql");
                SQLAutoRefresh(BackupSet_Info.SetNameID, "pgsql");
                if (!string.IsNullOrEmpty(break1))
                {
                    log.WriteLog("Backup is scheduled to pause at  - " + break1 + " in first interval ", LOG0, SESSION_LOG, "SC");
                    log.WriteLog("Backup is scheduled to resume at - " + resume1 + " in first interval ", LOG0, SESSION_LOG, "SC");
                }
                if (!string.IsNullOrEmpty(break2))
                {
                    log.WriteLog("Backup is scheduled to pause at  - " + break2 + " in second interval ", LOG0, SESSION_LOG, "SC");
                    log.WriteLog("Backup is scheduled to resume at - " + resume2 + " in second interval ", LOG0, SESSION_LOG, "SC");
                }

                lblproductCpu.Text = RKey.ProductName;
                lblproductMem.Text = RKey.ProductName;

                Hidesourcemonitor();
                ToogleThreshold_ON_SceenAlignment();

                bfrmload = false;
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(frmBackupProgress_Load) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        DataTable dtSQLInstance = new DataTable();
        DataSet dsBackupSet = new DataSet();
        Stopwatch sw = new Stopwatch();

        Schedule Sch_Prop = new Schedule();
        private List<OneDrive_Files> lstOneDrive_Coll = new List<OneDrive_Files>();

        BackupSet_Info setName = new BackupSet_Info();

        List<Included_Files> lstIncludedFiles = new List<Included_Files>();
        List<Included_Files> lstLongPathFiles = new List<Included_Files>();
        List<Excluded_Files> lstExcludedFiles = new List<Excluded_Files>();
        List<Included_Files> lstModifiedDate = new List<Included_Files>();
        List<Included_Files> lstFinalList = new List<Included_Files>();
        List<Included_Files> lstMainArray = new List<Included_Files>();
        List<OneDrive_Files> mCol = new List<OneDrive_Files>();

        List<string> lstExcludedFolders = new List<string>();

        List<string> lstFileInclusions = new List<string>();
        List<string> lstFileExclusions = new List<string>();
        List<string> lstWILDCARD_FILE = new List<string>();
        List<string> lstWILDCARD_FOLDER = new List<string>();
        List<string> lstWILDCARD_VIRTUAL = new List<string>();

        RBScanningDAL RBS_DAL = new RBScanningDAL();

        private string sTemp = "";
        private string sQuery = "";

        private BMR_Info BMR_Prop = new BMR_Info();

        public string strThreadStatus = "BBReady";
        private string strPrepareProgress = string.Empty;
        /// <summary>
        /// Defaults to 3.
        /// </summary>
        private int numThreads = 3;

        private string gen_Name_Temp = "";
        private string gen_Name_Server = "";
        string sEncryptedFilepath = "";
        string sPatchKey = "";
        #endregion Initialization Functions

        #region Timers       
        /// <summary>
        /// Earlier start handler. It sets the transfer interval if needed, starts one worker thread
        /// for resume or a new scan, and disables the timer. It has no retry path.
        /// </summary>
        private void tmrStartScan_Tick_Old(object sender, System.EventArgs e)
        {
            log.WriteLog("Calling tmrStartScan_Tick()...", LOG3, SESSION_LOG, "S");

            if (BackupSet_Info.SetNameID > 0)
            {
                if (IsTransStart)
                {
                    bTransTmr = true;
                    this.tmrTransfer.Interval = Convert.ToInt32(sTransferInterval);
                }

                sw1.Start();

                if (IsResumeLast)
                {
                    th_Main = new Thread(delegate () { ResumeLast(); });
                }
                else
                {
                    th_Main = new Thread(delegate () { Start_Scan(); });
                }

                th_Main.Start();
                this.tmrStartScan.Enabled = false;
            }
        }

        /// <summary>
        /// The first tick starts the worker thread and marks bIsScanStarted. Later ticks only
        /// update status text: at once on resume, otherwise once ConnectServerFTP returns true.
        /// While that returns false the timer is re-enabled, so the connection is tried again on
        /// each tick. Any exception is swallowed.
        /// </summary>
        private void tmrStartScan_Tick(object sender, EventArgs e)
        {
            try
            {
                log.WriteLog("Calling tmrStartScan_Tick()...", LOG3, SESSION_LOG, "S");

                if (BackupSet_Info.SetNameID > 0)
                {
                    log.WriteLog("tmrStartScan_Tick() --> bIsScanStarted : " + bIsScanStarted.ToString(), LOG3, SESSION_LOG, "");
                    log.WriteLog("tmrStartScan_Tick() --> IsResumeLast : " + IsResumeLast.ToString(), LOG3, SESSION_LOG, "");
                    log.WriteLog("tmrStartScan_Tick() --> IsTransStart : " + IsTransStart.ToString(), LOG3, SESSION_LOG, "");

                    if (!bIsScanStarted)
                    {
                        // The timer is stopped while the thread is created, so a tick cannot start
                        // a second worker; it is re-enabled afterwards to reach the status branch.
                        this.tmrStartScan.Enabled = false;

                        if (IsResumeLast)
                        {
                            // bSetAudit is raised only for resumed runs, before ResumeLast starts.
                            bSetAudit = true;
                            th_Main = new Thread(delegate () { ResumeLast(); });

                            th_Main.Start();
                        }
                        else
                        {
                            th_Main = new Thread(delegate () { Start_Scan(); });

                            th_Main.Start();
                        }
                        this.tmrStartScan.Enabled = true;
                        bIsScanStarted = true;
                    }
                    else
                    {
                        log.WriteLog("tmrStartScan_Tick() --> Ftp connected : True", LOG3, SESSION_LOG, "");
                        this.tmrStartScan.Enabled = false;

                        if (IsResumeLast)
                        {
                            log.WriteLog("tmrStartScan_Tick() --> Step 1", LOG3, SESSION_LOG, "");
                            log.WriteLog("tmrStartScan_Tick() --> IsTransStart. : " + IsTransStart.ToString(), LOG3, SESSION_LOG, "");

                            // When transfer is on, bTransTmr is raised and the transfer timer gets
                            // its interval from sTransferInterval.
                            if (IsTransStart)
                            {
                                bTransTmr = true;
                                this.tmrTransfer.Interval = Convert.ToInt32(sTransferInterval);
                            }

                            // A stopped worker thread means the scan has finished, so the label
                            // moves on to preparation; otherwise scanning is still running.
                            if (th_Main.ThreadState == System.Threading.ThreadState.Stopped)
                            {
                                // In each culture branch the localized text comes from the culture
                                // INI, with the English text as the default when the key is
                                // missing.
                                if (RKey.strCulture != "English US")
                                {
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + ".";
                                }
                                else
                                {
                                    StatuslblBackup.Text = "Preparation in progress.";
                                }
                            }
                            else
                            {
                                if (RKey.strCulture != "English US")
                                {
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + ".";
                                }
                                else
                                {
                                    StatuslblBackup.Text = "Scanning in progress.";
                                }
                            }
                            if (RKey.strCulture != "English US")
                            {
                                lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt3", "Please wait while backup is processing") + "...";
                            }
                            else
                            {
                                lblProgress.Text = "Please wait while backup is processing...";
                            }

                            this.tmrStartScan.Enabled = false;
                        }
                        else if (ConnectServerFTP())
                        {
                            log.WriteLog("tmrStartScan_Tick() --> Step 2", LOG3, SESSION_LOG, "");
                            log.WriteLog("tmrStartScan_Tick() --> IsTransStart.. : " + IsTransStart.ToString(), LOG3, SESSION_LOG, "");

                            if (IsTransStart)
                            {
                                bTransTmr = true;
                                this.tmrTransfer.Interval = Convert.ToInt32(sTransferInterval);
                            }

                            if (th_Main.ThreadState == System.Threading.ThreadState.Stopped)
                            {
                                if (RKey.strCulture != "English US")
                                {
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup4", "Preparation in progress") + ".";
                                }
                                else
                                {
                                    StatuslblBackup.Text = "Preparation in progress.";
                                }
                            }
                            else
                            {
                                if (RKey.strCulture != "English US")
                                {
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup6", "Scanning in progress") + ".";
                                }
                                else
                                {
                                    StatuslblBackup.Text = "Scanning in progress.";
                                }
                            }

                            if (RKey.strCulture != "English US")
                            {
                                lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt3", "Please wait while backup is processing") + "...";
                            }
                            else
                            {
                                lblProgress.Text = "Please wait while backup is processing...";
                            }

                            this.tmrStartScan.Enabled = false;
                            this.tmrStartScan.Enabled = false;
                        }
                        else
                        {
                            this.tmrStartScan.Enabled = true;
                        }
                    }
                }
            }
            catch { }
        }

        #endregion Timers

        #region Closing

        /// <summary>
        /// Every process named rbsTransfer on the machine is killed, then the application exits.
        /// The try wraps the whole loop, so one failed Kill skips the remaining processes.
        /// </summary>
        private void frmBackupProgress_FormClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            try
            {
                System.Diagnostics.Process[] localByName = System.Diagnostics.Process.GetProcessesByName("rbsTransfer");
                foreach (System.Diagnostics.Process p in localByName)
                { p.Kill(); }
            }
            catch (System.Exception)
            { }

            System.Windows.Forms.Application.Exit();
        }

        Stopwatch swThreshold = new Stopwatch();
        

        #endregion Closing

        #region Plugin Based

        string sScan_DBError = "";
        
        #region IncDiff Temp Fix

        //Exchange Based Backup 
        private string REMOTE_BACKUP_EXCHANGE_SERVER = @"Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server";
        /// <summary>
        /// The settings paths for plain and VSS Exchange backups differ only by the "(VSS)" suffix.
        /// </summary>
        private string REMOTE_BACKUP_EXCHANGE_SERVER_VSS = @"Quantum Tech, Inc.\Remote Backup\Plugins\Exchange Server(VSS)";
        private string ExchExcludeList = "";
        /// <summary>
        /// Extension used to recognise Exchange backup files, alongside .vhdx for Hyper-V, .vmx for
        /// VMWare and .rbexvss for Exchange VSS below.
        /// </summary>
        private string sExchFileExt = ".rbexag";
        private string sExchFileName = "";
        private DataTable stExch = new DataTable();
        private DataView dvExch = new DataView();
        private FileSystemWatcher ExchBackupWatcher = new FileSystemWatcher();
        string strFileStatus = string.Empty;
        string strExchBackupStatus = string.Empty;
        //Hyper-V Based Backup 
        private DataTable dtHyperv = new DataTable();
        private DataView dvHyperv = new DataView();
        private string sHypervFileExt = ".vhdx";
        private string sHypervFileName = "";
        //VMWare Based Backup
        private DataTable dtVMWare = new DataTable();
        private DataView dvVMWare = new DataView();
        private string sVMWareFileExt = ".vmx";
        private string sVMWareFileName = "";
        //Exchange VSS Based Backup 
        private string sExchVssFileExt = ".rbexvss";
        private string sExchVssFileName = "";
        private DataTable dtExchVss = new DataTable();
        private DataView dvExchVss = new DataView();
        private DateTime dtFilesScanned = System.DateTime.Now;
        private DateTime dtGCCalled = System.DateTime.Now;
        #endregion IncDiff Temp Fix

        #endregion

        #region Initiate Scan_Db

        Stopwatch swScanDB = new Stopwatch();
        Stopwatch swPrepDB = new Stopwatch();
        Stopwatch swCompDB = new Stopwatch();
        Stopwatch swTransDB = new Stopwatch();
        private string SplitProgress = "";
        private string SplitTemp = "";

        #endregion Initiate Scan_Db

        #region R Split Encrypt/Compress

        string storenameCatalog_Temp = string.Empty;
        public string RSplitThreadStatus = "Ready";
        string CompPassword = "";
        string strcomment = "";
        string ChunkSize = string.Empty;
        
        private string RS_Percent = "";
        private string RS_HostedFullName = "";
        private string RS_CurrentFileBytesProcessed = "";
        private string RS_CurrentFileBytesTotal = "";

        #endregion R Split Encrypt/Compress

        #region Function Calls

        Stopwatch sw1 = new Stopwatch();

        DrateRel objBitBkup = new DrateRel();
        GetDirectorySize.GetDirectorySize objDirSize = new GetDirectorySize.GetDirectorySize();

        private string sOP_DB_Timeout = "60";
        /// <summary>
        /// Batch sizes: 100 records per scan batch, and 40000 records per transfer database.
        /// </summary>
        private int iScan_Rec_Per_Batch = 100;
        private int iTrans_DB_Rec_Count = 40000;
        private string sTrans_DB_Path = "";
        /// <summary>
        /// The folder name under DB_Path that the Load handler combines into sTrans_DB_Path and
        /// DBConn.DBTempPath.
        /// </summary>
        private string sTrans_DB_Folder = "TempDB";

        private ArrayList arrWildCards = new ArrayList();
        private string sFileInclusions = "";
        private string sFileExclusions = "";
        private string sWILDCARD_FILE = "";
        private string sWILDCARD_FOLDER = "";
        private string sWILDCARD_VIRTUAL = "";
        private ScanLibrary.ScanEngine objPrepSet = new ScanLibrary.ScanEngine();

        private string sTempDBName = "";
        private string sPrepTempDBName = "";
        private long intBatchCount = 10000;
        private bool bTransBatchCompleted = true;
        private string sBatchConnStringMDB = "";
        private Int64 intTotalDBFiles = -1;

        #endregion Function Calls

        #region Transfer

        TransferLibrary objTransfer = new TransferLibrary();
        System.Data.DataTable objFTPDetails = new System.Data.DataTable();
        System.Data.DataTable objDTtransfer = new System.Data.DataTable();

        private string sTransferSelection = "1000";//1000-files
        private string sTransferInterval = "60";//seconds
        private string sThrottle = "26214400";//26214400Bytes, 25mb Break in DWord
        private string sTimeout = "30000";// milliseconds 30 Seconds

        string gsVersion = "11.15.000";
        bool IsTransStart = true;

        string sAltSerialNo = "";
        string sLoginRcdID = "";

        string sSourcePath = "";
        string sDestFileName = "";
        string gsClientPath = "";
        string gsTemPath = "";
        string gsLevel = "0";

        string sorgFilePath = "";
        string sTfrSubFolder = "";

        string gsSQLServerName = "";
        string gsSQLDBName = "";
        string gsSQLUserName = "";
        string gsSQLPassword = "";

        string sC2DPath = "";
        string sCloudPath = "";
        string sLocalPath = "";

        string strTableName = "[Catalog]";
        string strNpLog = "";
        string sOverrideHS = "";
        string sBackupProgressStatus = "";

        /// <summary>
        /// The passive FTP flags are kept as "True"/"False" strings next to the bool UsePassive
        /// below.
        /// </summary>
        String bUsePassive = "True";
        String bForcePassive = "False";

        bool UsePassive = true;

        string BA_Plugins = "";
        #region New Localisation Code
        private string strCultureLoc = string.Empty;
        private string gTemp = string.Empty;
        String StatusMessage_For_PluginBackupTemp = "";
        String NewStatusMessagetemp = "";
        #endregion
        #endregion Transfer

        #region One Drive API

        //One Drive
        private String ONEDRIVE_TEMPPATH = "";
        private String ONEDRIVE_ROOTPATH = "";
        private String ONEDRIVE_ROOTPATH_BUSINESS = "";
        private String ONEDRIVE_ROOTFOLDER_BUSINESS = "";
        private String ONEDRIVE_ROOTFOLDER_NAME = "";
        private String ONEDRIVE_FILE_ID = "";
        private String ONEDRIVE_APPLICATION_ID = "YOUR_ONEDRIVE_APPLICATION_ID";
        private string OD_Log = @"E:\devuser\ZalroVel\ZalroVel\ZalroVel\bin\Release\OD.txt";
        private string OD_ATTRIBUTES = "";

        #endregion One Drive API
    }
}
