/*
 * Drives the backup preparation stage from a form timer, updates one file's processing stage in
 * the catalog, and loads transfer settings from the registry. Each preparation tick refreshes the
 * ScanEngine kept in objPrepSet from schedule, INI and status fields. Once bPrepTmr and
 * isFBChecked both hold, the tick configures the engine fully, asks BatchPrepration for a batch
 * database and starts the engine's preparation thread. The form fields bPrepTmr, IsPrepCompleted
 * and sBackupProgressStatus carry the handshake from one tick to the next. LoadTransferDetails
 * fills gsLevel and sC2DPath, which the tick reads.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using DESBytes;
using System.Data.OleDb;
using ScanLibrary;
using System.Data.Odbc;
using System.Management;
using RBSyncPurge;
using System.Runtime.InteropServices;
using System.Threading;

using VelreVel;
using BelraRix;
using rbsBMR;

using RBSysLibNet82;
using System.Security.Principal;
using System.Security.Cryptography;
using velreVelPlugins;
using System.Runtime.CompilerServices;
using RemoteExchClient;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Runs on each tick of the preparation timer and returns nothing, so every result is left
        /// in form fields. An exception that escapes the inner handlers lands in the outer catch,
        /// which sets bPrepTmr to true so that the next tick repeats the full configuration rather
        /// than leaving preparation stalled.
        /// </summary>
        private void tmrPrep_Tick(object sender, EventArgs e) {
			try {
                log.WriteLog("tmrPrep_Tick() bPrepTmr : " + bPrepTmr.ToString(), LOG3, SESSION_LOG, "P");

                // Both flags are read from the registry on every tick, so a change takes effect on
                // the next tick. The comparisons below are exact and case-sensitive: only "False"
                // for DisPrep lets preparation run, and only "True" for DisTrans clears the
                // transfer timer flag.
                string str_DisPrep = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DisPrep", "False");
                log.WriteLog("tmrPrep_Tick() bDisPrep : " + str_DisPrep.ToString(), LOG3, SESSION_LOG, "P");

                string str_DisTrans = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DisTrans", "False");
                log.WriteLog("tmrPrep_Tick() bDisTrans : " + str_DisTrans.ToString(), LOG3, SESSION_LOG, "P");

                // Only the exact value "Cancel" is passed on to the compressor here. The
                // preparation branch further down compares in upper case, so "CANCEL" ends
                // preparation but is not forwarded at this point.
                if (sBackupProgressStatus == "Cancel")
                {
                    //If Backup Compression cancel from admin console, stop the compression process
                    rbCompress.xzip.BackupStatus = "Cancel";
                }
                // The engine is created on the first tick and reused on every later one, so any
                // setting written to it persists across ticks until it is overwritten.
                if (objPrepSet == null)
                {
                    objPrepSet = new ScanEngine();
                }

                // This only lowers bTransTmr; nothing in this method sets it back to true.
                if (str_DisTrans == "True")
                {
                    bTransTmr = false;
                }

                // These settings are rewritten on every tick, so changes to the schedule, the
                // progress status or the threshold state reach the engine while it runs. If one
                // assignment throws, the error is logged and the rest of the tick still runs, but
                // the assignments after the failing one are skipped for that tick.
                try
                {
                    objPrepSet.CompressionLevel = Sch_Prop.CompressionLevel;
                    objPrepSet.IsOneLocation = IsOneLocation;
                    objPrepSet.IsSPInsert = BackupSetUp_INI_Info.OverrideSPInsert;
                    objPrepSet.IsServerTrans = Sch_Prop.bServer;
                    objPrepSet.IsLocalTrans = Sch_Prop.bLocalMirror;
                    objPrepSet.IsCloudTrans = Sch_Prop.bCloudService;
                    objPrepSet.IsC2DTrans = Sch_Prop.bCopy2Disk;
                    objPrepSet.BackupProgressStatus = sBackupProgressStatus;

                    // An empty status, or "Resume" after a pause, means running. A threshold breach
                    // pauses the engine by sending "Pause" instead. Otherwise only "pause" (any case)
                    // sets PausePrepration, and other values are passed through without changing it.
                    if (sBackupProgressStatus == "" || sBackupProgressStatus == "Resume")
                    {
                        if (IsBackupThresoldExceed == true)
                        {
                            log.WriteLog("Backup Preparation Status 1 : " + IsBackupThresoldExceed.ToString(), LOG3, SESSION_LOG, "P");
                            //Backup threshold exceeded, pause the compression process
                            objPrepSet.PausePrepration = true;
                            objPrepSet.BackupProgressStatus = "Pause";
                        }
                        else
                        {
                            log.WriteLog("Backup Preparation Status 2 : " + IsBackupThresoldExceed.ToString(), LOG3, SESSION_LOG, "P");
                            //Continue the compression process
                            objPrepSet.PausePrepration = false;
                            objPrepSet.BackupProgressStatus = sBackupProgressStatus;
                        }
                    }
                    else
                    {
                        log.WriteLog("Backup Preparation Status 3 : " + IsBackupThresoldExceed.ToString(), LOG3, SESSION_LOG, "P");
                        //If Backup progress status is not empty
                        if (sBackupProgressStatus.ToLower() == "pause")
                        {
                            objPrepSet.PausePrepration = true;
                        }

                        objPrepSet.BackupProgressStatus = sBackupProgressStatus;
                    }

                    // gsLevel comes from LoadTransferDetails, which turns an empty value into "0".
                    // A non-numeric value throws here, and sNPLog, BatchCount, TempSpaces and
                    // IsResumeLast are then not refreshed on this tick.
                    objPrepSet.iLogLevel = Convert.ToInt32(gsLevel);

                    objPrepSet.sNPLog = strNpLog;
                    // BatchCount is reset to the queue limit on every tick. The resumed-run branch
                    // further down may lower it just before the thread is started.
                    objPrepSet.BatchCount = (long)RKey.QueueLimit;
                    objPrepSet.TempSpaces = BackupSetUp_INI_Info.TempSpaceThreshold_Bytes;
                    objPrepSet.IsResumeLast = IsResumeLast;
                }
                catch (Exception excp)
                {
                    log.WriteLog("tmrPrep_Tick() Object Initialization : " + excp.Message.ToString(), LOG0, SESSION_LOG, "P");
                }
                
                log.WriteLog("tmrPrep_Tick() objPrepSet.PrepTmr = " + objPrepSet.PrepTmr.ToString(), LOG3, SESSION_LOG, "P");

                // bPrepTmr works as a latch. Once true, it stays true until the configuration
                // block clears it. While false, it copies the engine's own PrepTmr, which lets the
                // engine ask for a new batch. An error reading the property is ignored and leaves
                // the flag unchanged.
                try
                {
                    if (!bPrepTmr)
                        bPrepTmr = objPrepSet.PrepTmr;
                }
                catch (Exception exp) { }


                log.WriteLog("tmrPrep_Tick() bPrepTmr = " + bPrepTmr.ToString(), LOG3, SESSION_LOG, "P");
                // With DisPrep set to anything other than "False", the tick only refreshes the
                // engine settings above and never starts preparation.
                if (str_DisPrep == "False") {
					// A cancel marks preparation as finished without configuring or starting
					// anything new on this tick.
					if (sBackupProgressStatus.ToUpper() == "CANCEL")
                    {
						log.WriteLog("tmrPrep_Tick() IsPrepCompleted-True : Backup Canceled by User", LOG3, SESSION_LOG, "P");
						IsPrepCompleted = true;
					}
					else if(PluginBackup.HOLD_PREP == false)
                    {
                            // This is reached only while PluginBackup.HOLD_PREP is false. While it
                            // is true, the tick changes no flag and preparation simply waits. A
                            // missing drive turns the run into a cancel.
                            if (objPrepSet.IsDriveMissing == false)
                            {
                                // A resumed run has no failed-backup check to wait for. Setting
                                // isFBChecked to true and isFailedBackup to false lets the
                                // configuration block below run on this same tick.
                                if (IsResumeLast == true)
                                {
                                    isFBChecked = true;
                                    isFailedBackup = false;
                                }

                                // The full configuration runs only when both flags are true.
                                // Clearing bPrepTmr first makes it run once per request. The flag
                                // is raised again when BatchPrepration fails, when the scan has
                                // only started, or when the tick throws, so a later tick can
                                // retry.
                                if (bPrepTmr == true && isFBChecked == true) 
                                {
                                    log.WriteLog("tmrPrep_Tick() Assign Initalization to objPrepSet ", LOG3, SESSION_LOG, "P");
                                    bPrepTmr = false;
                                    objPrepSet.BackupLog = LogWriter.BACKUP_LOG_PATH;
                                    objPrepSet.SessionLog = LogWriter.SESSION_LOG_PATH;
                                    objPrepSet.LogLevel = RKey.LOG_LEVEL;
                                    objPrepSet.Version = RKey.SVERSION;
                                    objPrepSet.QueueLimit = (long)RKey.QueueLimit;
                                    objPrepSet.StoreNameChars = RKey.StoreNameChars;
                                    objPrepSet.SetID = BackupSet_Info.SetNameID;
                                    objPrepSet.Extension = BackupSet_Info.Next_Extension;
                                    objPrepSet.SecureKey = Preferences.EncryptPW;
                                    // EncryptMethod is copied from the schedule and then remapped
                                    // just below. The parallel-process check later on still reads
                                    // the schedule value, not the remapped one.
                                    objPrepSet.EncryptMethod = Sch_Prop.EncryptMethod;
                                    //256AES type
                                    try
                                    {
                                        // Schedule methods 5, 6 and 7 are all handed to the engine
                                        // as 9, and any other value passes through unchanged. For
                                        // example, 7 becomes 9 while 10 stays 10.
                                        if (Sch_Prop.EncryptMethod == 7 || Sch_Prop.EncryptMethod == 6 || Sch_Prop.EncryptMethod == 5)
                                        {
                                            objPrepSet.EncryptMethod = 9;
                                        }
                                    }
                                    catch (Exception ex) { }

                                    objPrepSet.schType = BackupSet_Info.BackupType;
                                    objPrepSet.TempPathLocation = Preferences.TempPath;
                                    objPrepSet.DrateRelTemp = Preferences.PatchRefPath;

                                    //tmp extension in Prep
                                    objPrepSet.VssTempPath = Preferences.TempPath + "\\VssTemp";

                                    // Both copy-to-disk paths get a trailing backslash through
                                    // AppendBS. When copy to disk is off, only
                                    // TempPathLocation_C2D is cleared, and TempLocation_C2D keeps
                                    // whatever value it already held.
                                    if (IsC2D == true)
                                    {
                                        objPrepSet.TempPathLocation_C2D = AppendBS(sC2DPath);
                                        objPrepSet.TempLocation_C2D = AppendBS(sC2DPath);
                                    }
                                    else
                                        objPrepSet.TempPathLocation_C2D = "";

                                    // Only BackupType 2 marks the run as differential. The same
                                    // rule is applied again after BatchPrepration succeeds.
                                    if (BackupSet_Info.BackupType == 2)
                                        objPrepSet.IsDifferential = true;
                                    else
                                        objPrepSet.IsDifferential = false;

                                    // The two stored key byte arrays are decrypted with
                                    // clsDESBytes and handed to the engine. Only their lengths are
                                    // written to the log. A failure is logged, and the engine
                                    // keeps its previous key values.
                                    DESBytes.clsDESBytes objDES = new DESBytes.clsDESBytes();
                                    string str_NP_UKey = "";
                                    string str_NP_HKey = "";
                                    try {
                                        log.WriteLog("tmrPrep_Tick() [DBConn.Prep_UKey]1 length = " + DBConn.Prep_UKey.Length.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() [DBConn.Prep_HKey]1 length = " + DBConn.Prep_HKey.Length.ToString(), LOG3, SESSION_LOG, "P");
                                        str_NP_UKey = objDES.DecryptBYTES(DBConn.Prep_UKey);
                                        str_NP_HKey = objDES.DecryptBYTES(DBConn.Prep_HKey);
                                        objPrepSet.UnsecureKey = str_NP_UKey;
                                        objPrepSet.HexKey = str_NP_HKey;
                                        log.WriteLog("tmrPrep_Tick() [str_NP_UKey]1 length = " + str_NP_UKey.Length.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() [str_NP_HKey]1 length = " + str_NP_HKey.Length.ToString(), LOG3, SESSION_LOG, "P");
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("tmrPrep_Tick() DecryptString Error1 : " + ex.Message.ToString(), LOG0, SESSION_LOG, "P");
                                    }
                                    // The patch threshold, patch count and file selection come
                                    // from BackupAudit. The first-backup override is looked up by
                                    // getBackupauditdtls for the current set ID.
                                    objPrepSet.ThresholdSize = BackupAudit.PatchThreshold;
                                    objPrepSet.NumOfPatches = (BackupAudit.PatchNumber);
                                    objPrepSet.SetFirstBackupOverride = getBackupauditdtls(BackupSet_Info.SetNameID);
                                    objPrepSet.FileSelection = BackupAudit.FileSelection;
                                    objPrepSet.PrepBatch = intScanSize;
                                    objPrepSet.CatalogTemp = bCatalogTemp;

                                    //for getting Local Cached DB Path
                                    if (string.IsNullOrEmpty(sTempDBName)) {
                                        // The local cache database name is built once and then
                                        // kept across ticks. For example, SetNameID 12 and
                                        // Next_Extension 3 give "DBTemp_12_3.mdb". If that file is
                                        // not in DBConn.DBTempPath, the literal "devtest" is used
                                        // as the name instead.
                                        sTempDBName = "DBTemp_" + BackupSet_Info.SetNameID.ToString() + "_" + BackupSet_Info.Next_Extension + ".mdb";
                                        //checking temp db in temp location
                                        if (!System.IO.File.Exists(AppendBS(DBConn.DBTempPath) + sTempDBName))
                                            sTempDBName = "devtest";
                                    }

                                    log.WriteLog("tmrPrep_Tick() Calling BatchPreparation ", LOG3, SESSION_LOG, "P");

                                    // This branch needs an empty sTempDBName on a run that is not
                                    // a resume. If the scan has completed, preparation is marked
                                    // finished. If the scan has only started, bPrepTmr is raised
                                    // so that a later tick tries again.
                                    if (string.IsNullOrEmpty(sTempDBName) && IsResumeLast == false)
                                    {
                                        log.WriteLog("tmrPrep_Tick() sTempDBName= " + sTempDBName.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() IsResumeLast= " + IsResumeLast.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() IsScanCompleted= " + IsScanCompleted.ToString(), LOG3, SESSION_LOG, "P");
                                        if (IsScanCompleted)
                                        {
                                            log.WriteLog("tmrPrep_Tick() IsPrepCompleted-True : TempDB Not Found", LOG3, SESSION_LOG, "P");
                                            IsPrepCompleted = true;
                                        }
                                        else if (bIsScanStarted)
                                        {
                                            bPrepTmr = true;
                                        }
                                    }
                                    else if (BatchPrepration(BackupSet_Info.SetNameID, BackupSet_Info.Next_Extension, AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder)) == true)
                                    {
                                        // BatchPrepration has returned true for this set,
                                        // extension and transfer database folder. The engine is
                                        // now pointed at that folder and at sPrepTempDBName, which
                                        // also becomes its active transfer database name a few
                                        // lines below.
                                        objPrepSet.IsSQLTempDatabase = BackupSetUp_INI_Info.IsSQLTempDatabase;
                                        objPrepSet.SqlTempDatabaseName = BackupSetUp_INI_Info.Prep_SqlTempDatabaseName;
                                        objPrepSet.SqlTempTableName = BackupSetUp_INI_Info.Prep_SqlTempTableName;

                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton Status : True", LOG3, SESSION_LOG, "P");
                                        objPrepSet.DBPath_MDB = AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder);
                                        objPrepSet.DBName_MDB = sPrepTempDBName;
                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : objPrepSet.DBPath_MDB = " + objPrepSet.DBPath_MDB.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : objPrepSet.DBName_MDB = " + objPrepSet.DBName_MDB.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : IsResumeLast = " + IsResumeLast.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : tmrTransfer.Enabled = " + tmrTransfer.Enabled.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : tmrTransfer.Interval = " + tmrTransfer.Interval.ToString(), LOG3, SESSION_LOG, "P");


                                        // On a resumed run, the first prepared batch is capped at
                                        // 100 entries, and isPrep_Resume records that this has
                                        // happened. Later batches go back to the queue limit. For
                                        // example, with a queue limit of 500, the first resumed
                                        // batch is 100 and every batch after it is 500.
                                        if (IsResumeLast == true)
                                        {
                                            if (isPrep_Resume == false)
                                            {
                                                objPrepSet.BatchCount = 100;
                                                isPrep_Resume = true;
                                            }
                                            else
                                            {
                                                objPrepSet.BatchCount = (long)RKey.QueueLimit;
                                            }
                                        }
                                        else
                                        {
                                            objPrepSet.BatchCount = (long)RKey.QueueLimit;
                                        }
                                        objPrepSet.Active_TransDB_Name = sPrepTempDBName;
                                        objPrepSet.IsScanCompleted = IsScanCompleted;
                                        objPrepSet.sCulturePath = strCultureLoc;
                                        objPrepSet.sCulture = RKey.strCulture;

                                        //If Backup Audit Not Set and if it is not server, then get the details
                                        if (bSetAudit == false && Sch_Prop.bServer == false)
                                            set_Backup_Audit();

                                        // Backup type 2 selects differential and type 4 sets
                                        // DrateRel. Every other type clears both.
                                        if (BackupSet_Info.BackupType == 2)
                                            objPrepSet.IsDifferential = true;
                                        else
                                            objPrepSet.IsDifferential = false;

                                        if (BackupSet_Info.BackupType == 4)
                                            objPrepSet.DrateRel = true;
                                        else
                                            objPrepSet.DrateRel = false;


                                        // FileSelection 0 in the schedule turns ArchieveBit on,
                                        // and any other value turns it off.
                                        if (Sch_Prop.FileSelection == 0)
                                            objPrepSet.ArchieveBit = true;
                                        else
                                            objPrepSet.ArchieveBit = false;
                                        
                                        objPrepSet.PatchMode = Sch_Prop.PatchMode;
                                        objPrepSet.DRATEREL_TEMPPATH = DRATEREL_TEMPPATH;

                                        // bResetQLimit is raised here, but nothing in this method
                                        // reads it.
                                        bResetQLimit = true;
                                        // The keys are decrypted a second time, right before the
                                        // thread can start, and they overwrite the values set
                                        // earlier. A failure is logged and leaves those earlier
                                        // values in place.
                                        DESBytes.clsDESBytes objDES1 = new DESBytes.clsDESBytes();
                                        string str_NP_UKey1 = "";
                                        string str_NP_HKey1 = "";

                                        try
                                        {
                                            log.WriteLog("tmrPrep_Tick() [DBConn.Prep_UKey] length = " + DBConn.Prep_UKey.Length.ToString(), LOG3, SESSION_LOG, "P");
                                            log.WriteLog("tmrPrep_Tick() [DBConn.Prep_HKey] length = " + DBConn.Prep_HKey.Length.ToString(), LOG3, SESSION_LOG, "P");
                                            {
                                                str_NP_UKey1 = objDES1.DecryptBYTES(DBConn.Prep_UKey);
                                                str_NP_HKey1 = objDES1.DecryptBYTES(DBConn.Prep_HKey);
                                                objPrepSet.UnsecureKey = str_NP_UKey1;
                                                objPrepSet.HexKey = str_NP_HKey1;
                                                log.WriteLog("tmrPrep_Tick() [str_NP_UKey] length = " + str_NP_UKey1.Length.ToString(), LOG3, SESSION_LOG, "P");
                                                log.WriteLog("tmrPrep_Tick() [str_NP_HKey] length = " + str_NP_HKey1.Length.ToString(), LOG3, SESSION_LOG, "P");

                                            }
                                        }
                                        catch (Exception exp)
                                        {
                                            log.WriteLog("tmrPrep_Tick() DecryptString Error : " + exp.InnerException.ToString(), LOG0, SESSION_LOG, "P");
                                        }

                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : objPrepSet.Active_TransDB_Name = " + objPrepSet.Active_TransDB_Name.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : objPrepSet.IsScanCompleted = " + objPrepSet.IsScanCompleted.ToString(), LOG3, SESSION_LOG, "P");
                                        log.WriteLog("tmrPrep_Tick() BatchPreparaton : objPrepSet.PreprationStatus = " + objPrepSet.PreprationStatus.ToString(), LOG3, SESSION_LOG, "P");

                                        //disable index while prep for incr firsttime, smart and diff

                                        if (DBConn.DB_Type == 1 && bDisableIndex == false)
                                        {
                                            // This applies only to database type 1, the type for
                                            // which LoadTransferDetails loads server connection
                                            // settings, and only while bDisableIndex is false. The
                                            // catalog index is disabled for resumed runs,
                                            // BackupType 3, FileSelection 0 or 2, and a first
                                            // incremental. Otherwise the index is rebuilt only
                                            // when Check_CatalogIndexON returns 1.
                                            if (IsResumeLast || BackupSet_Info.BackupType == 3 || Sch_Prop.FileSelection == 0 || Sch_Prop.FileSelection == 2 || BackupSet_Info.Incremental_FirstTime)
                                            {
                                                Disable_CatalogIndex();
                                            }
                                            else if (Check_CatalogIndexON() == 1)
                                            {
                                                Rebuild_CatalogIndex();
                                            }
                                        }

                                        // The thread count starts from the INI value. Only
                                        // schedule EncryptMethod 7 or 10 keeps it; every other
                                        // method sets it to 0. A schedule value of 7 qualifies
                                        // here even though the engine received 9 for it.
                                        objPrepSet.NoofparallelProcess = BackupSetUp_INI_Info.ThreadCount;
                                        objPrepSet.Multiprocessor = BackupSetUp_INI_Info.MultiProcessor;
                                        
                                        if (Sch_Prop.EncryptMethod == 7 || Sch_Prop.EncryptMethod == 10)
                                        {
                                            //Call the NPEngine Compression with the no.of parallelProcess
                                            objPrepSet.NoofparallelProcess = BackupSetUp_INI_Info.ThreadCount;
                                            if (BackupSetUp_INI_Info.ThreadCount == 1)
                                            {
                                                objPrepSet.Multiprocessor = false;
                                            }
                                            else
                                            {
                                                objPrepSet.Multiprocessor = false;
                                            }
                                        }
                                        else
                                        {
                                            objPrepSet.NoofparallelProcess = 0;
                                            objPrepSet.Multiprocessor = false;
                                        }

                                        // The database stopwatches are handed to the engine only
                                        // when the log mode is exactly "DB" or "DB-Scan".
                                        if (strNpLog == "DB" || strNpLog == "DB-Scan")
                                        {
                                            objPrepSet.swPrepDB = swPrepDB;
                                            objPrepSet.swCompDB = swCompDB;
                                            
                                        }

                                        // Any of the four cloud-service transfers overrides the
                                        // choices above with no parallel processes, whatever the
                                        // encryption method.
                                        if (IsS3Transfer || IsGoogleDriveTransfer || IsOneDriveTransfer || IsDropboxTransfer)
                                        {
                                            objPrepSet.NoofparallelProcess = 0;
                                            objPrepSet.Multiprocessor = false;
                                        }


                                        // The thread is started only when the engine reports
                                        // "Ready". In every case this tick then clears bPrepTmr,
                                        // so a request that was not ready waits until the engine's
                                        // PrepTmr raises the flag again at the start of a later
                                        // tick.
                                        if (objPrepSet.PreprationStatus == "Ready") {
                                            log.WriteLog("tmrPrep_Tick() Invoke StartPreparationThread", LOG3, SESSION_LOG, "P");
                                            try
                                            {
                                                objPrepSet.StartPreprationThread();
                                            }
                                            catch (Exception exepp) {
                                                log.WriteLog("tmrPrep_Tick() Invoke StartPreparationThread Error : " + exepp.InnerException.ToString(), LOG0, SESSION_LOG, "P");
                                            }
                                        }

						                bPrepTmr = false;
					                }
					                else {
						                // A failed batch preparation raises bPrepTmr, so the next
						                // tick repeats the whole configuration, including the key
						                // decryption.
						                log.WriteLog("tmrPrep_Tick() BatchPreparaton Status : False", LOG3, SESSION_LOG, "P");
						                log.WriteLog("tmrPrep_Tick-Check bPrepTmr =True - 5", LOG3, SESSION_LOG, "P");
						                bPrepTmr = true;
					                }
				                }
				                else {
					                // This is reached when bPrepTmr or isFBChecked is false. No
					                // configuration happens, and only the case below can end
					                // preparation.
					                log.WriteLog("tmrPrep_Tick-False Check [IsScanCompleted] = " + IsScanCompleted.ToString(), LOG3, SESSION_LOG, "P");
					                log.WriteLog("tmrPrep_Tick-False Check [Counter.Files_Inserted] = " + Counter.Files_Inserted.ToString(), LOG3, SESSION_LOG, "P");
					                log.WriteLog("tmrPrep_Tick-False Check [IsPrepCompleted] = " + IsPrepCompleted.ToString(), LOG3, SESSION_LOG, "P");
					                // A completed scan that inserted no files leaves nothing to
					                // prepare, so preparation is marked done. A resumed run scans nothing (its
					                // IsScanCompleted is set at its start, its count by ResumeLast's thread, which
					                // this tick may come before): BatchPrepration ends its preparation.
					                if (IsScanCompleted && Counter.Files_Inserted == 0 && !IsResumeLast) {
						                IsPrepCompleted = true;
					                }
				                }
                            }
                            else
                            {
                                // A missing drive turns the run into a cancel. On the next tick
                                // that status is passed to the compressor and takes the cancel
                                // branch above.
                                sBackupProgressStatus = "Cancel";
                                IsPrepCompleted = true;
                            }
                    }
                
				}
			} catch (Exception excp) {
				log.WriteLog("tmrPrep_Tick-Check bPrepTmr =True - 6", LOG0, SESSION_LOG, "P");
				bPrepTmr = true;
			}
		}

        /// <summary>
        /// Sets ProcessStage for the catalog rows matched by store name, file name and extension,
        /// using OLE DB. Two error messages are retried, each with its own counter: the code sleeps
        /// MDB_DELAY and jumps back to retryQry, which opens a new connection. For example, with
        /// MDB_RETRY_COUNT 3, each kind can wait three times, which allows at most seven attempts
        /// in total.
        /// </summary>
        private void UpdateProcessStage_OLDB(string sStoreName, string sFilepath, string sExtension, string sValue)
        {
            int icount = 0;
            int iLCount = 0;
            // A goto back to this label leaves the using blocks, so the command and connection are
            // disposed before the next attempt opens a fresh connection.
            retryQry:
            try
            {
                using (OleDbConnection objOleDbConnection = new OleDbConnection(DBConn.ConnectionString))
                {
					// OLE DB binds "?" placeholders by position, not by name, so the AddWithValue
					// calls must stay in the order ProcessStage, StoreName, Filename, Extension.
					String sQuery = "UPDATE [Catalog] SET ProcessStage  = ? WHERE StoreName = ? And [Filename] = ? And [Extension] = ?";
					objOleDbConnection.Open();
                    try
                    {
                        using (var myOleDbCommand = new OleDbCommand(sQuery, objOleDbConnection))
                        {
                            myOleDbCommand.Parameters.AddWithValue("@ProcessStage", sValue);
                            myOleDbCommand.Parameters.AddWithValue("@StoreName", sStoreName);
                            myOleDbCommand.Parameters.AddWithValue("@Filename", sFilepath);
                            myOleDbCommand.Parameters.AddWithValue("@Extension", sExtension);
                            try
                            {
                                myOleDbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                // Errors are matched on the lowercased message text. A message
                                // worded differently skips every retry and is only logged.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (icount < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        icount += 1;
                                        goto retryQry;
                                    }
                                    else
                                        log.WriteLog("Excp(UpdateProcessStage_OLDB(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                // A lock error retries on its own counter. Once that counter is
                                // used up, the error is written to the backup log, then recorded
                                // in sScan_DBError and reported through
                                // WriteBackupErrorinSessioninfo.
                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iLCount < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iLCount += 1;
                                        goto retryQry;
                                    }
                                    else
                                        log.WriteLog("Excp(UpdateProcessStage_OLDB(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                // Only resource, unspecified and lock messages are recorded as a
                                // scan database error. Every failure that does not retry is also
                                // written to the session log.
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Error in UpdateProcessStage_OLDB(ExecuteNonQuery). Err. : " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                            }
                            myOleDbCommand.Dispose();
                        }
                    }
                    catch (Exception excp)
                    {
                        // Errors thrown while building or disposing the command are handled the
                        // same way as execution errors, sharing the same two counters across all
                        // three handlers.
                        if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (icount < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                icount += 1;
                                goto retryQry;
                            }
                            else
                                log.WriteLog("Excp(UpdateProcessStage_OLDB(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                        if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iLCount < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iLCount += 1;
                                goto retryQry;
                            }
                            else
                                log.WriteLog("Excp(UpdateProcessStage_OLDB(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                        if (excp.Message.ToString().ToLower().Contains("system resource exceeded") || excp.Message.ToString().ToLower().Contains("unspecified error") || excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = excp.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(UpdateProcessStage_OLDB(command)). Err. : " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
                    }
                    finally
                    {
                        objOleDbConnection.Close();
                        objOleDbConnection.Dispose();
                    }
                }
            }
            catch (Exception excp)
            {
                // Failures while opening the connection land here. Only the "placed in a state by
                // user" message is retried at this level; a lock message is recorded and logged
                // without a retry.
                if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (icount < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        icount += 1;
                        goto retryQry;
                    }
                    else
                        log.WriteLog("Excp(UpdateProcessStage_OLDB(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                }
                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") || excp.Message.ToString().ToLower().Contains("unspecified error") || excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = excp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(UpdateProcessStage_OLDB()). Err. : " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// Runs the same update through SqlClient with named parameters. Every failure is only
        /// written to the session log, with no retry and nothing stored in sScan_DBError.
        /// </summary>
        private void UpdateProcessStage_SQL(string sStoreName, string sFilepath, string sExtension, string sValue)
        {
            try
            {
                using (SqlConnection myODBCConnection = new SqlConnection(DBConn.ConnectionString))
                {
					String sQuery = "UPDATE [Catalog] SET ProcessStage  = @ProcessStage WHERE StoreName = @StoreName And [Filename] = @Filename And [Extension] = @Extension";
					myODBCConnection.Open();
                    try
                    {
                        using (var myOdbcCommand = new SqlCommand(sQuery, myODBCConnection))
                        {
                            myOdbcCommand.Parameters.AddWithValue("@ProcessStage", sValue);
                            myOdbcCommand.Parameters.AddWithValue("@StoreName", sStoreName);
                            myOdbcCommand.Parameters.AddWithValue("@Filename", sFilepath);
                            myOdbcCommand.Parameters.AddWithValue("@Extension", sExtension);
                            try
                            {
                                myOdbcCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(UpdateProcessStage_SQL(ExecuteNonQuery)). Err -- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                            }
                            myOdbcCommand.Dispose();
                        }
                    }
                    catch (Exception excp)
                    {
                        log.WriteLog("Excp(UpdateProcessStage_SQL(command)). Err -- " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
                    }
                    finally
                    {
                        myODBCConnection.Close();
                        myODBCConnection.Dispose();
                    }
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(UpdateProcessStage_SQL()). Err -- " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// Loads transfer, database and connection settings from the registry into form fields.
        /// Each key has its own try block and fallback value, so one unreadable key does not stop
        /// the others. A failure outside those blocks, such as a non-numeric Timeout, reaches the
        /// outer catch, which logs it and skips every setting read after that point.
        /// </summary>
        private void LoadTransferDetails()
        {
            try
            {
                // The cache path is fixed here and is not read from the registry.
                gsTemPath = "C:\\Temp\\RBackup\\" + "\\Cache";
                try
                {
                    gsClientPath = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "ClientDB", "");
                }
                catch (Exception ex)
                {
                    gsClientPath = "";
                }

                // If GetFTPDetails throws, the outer catch ends the method here, and the log level
                // and all later settings are not loaded.
                objFTPDetails = objTransfer.GetFTPDetails();

                try
                {
                    gsLevel = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LogLevel", "0");
                }
                catch (Exception ex)
                {
                    gsLevel = "";
                }
                // An empty LogLevel, including the one set after a read failure, becomes "0", so
                // the preparation tick's Convert.ToInt32 receives a number.
                if (gsLevel == "")
                {
                    gsLevel = "0";
                }

                // Server name, database name, user and password are loaded only for database type
                // 1. For other types, these fields keep their earlier values.
                if (DBConn.DB_Type == 1)
                {
                    //Get the ODBC connection parameters
                    try
                    {
                        gsSQLServerName = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBServer", "");
                    }
                    catch (Exception ex)
                    {
                        gsSQLServerName = "";
                    }

                    try
                    {
                        gsSQLDBName = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBName", "");
                    }
                    catch (Exception ex)
                    {
                        gsSQLDBName = "";
                    }

                    try
                    {
                        gsSQLUserName = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBUser", "");
                    }
                    catch (Exception ex)
                    {
                        gsSQLUserName = "";
                    }

                    try
                    {
                        gsSQLPassword = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBPass", "");
                    }
                    catch (Exception ex)
                    {
                        gsSQLPassword = "";
                    }
                }
                
                //Get the File Selection(do not filter) - default (1000)
                //Get the Timeout (in seconds).
                //Convert it to millisecs before actual use.
                
                        try
                        {
                            sTransferSelection =  GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "TransferSelection", "1000");
                }
                catch (Exception ex)
                {
                    sTransferSelection = "1000";
                }
                        try
                        {
                            sThrottle = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "BufferSize", "8388608");
                }
                catch (Exception ex)
                {
                    sThrottle = "8388608";
                }
                // The override is read after the buffer size. "true" in any letter case then
                // replaces the buffer size with "0".
                string strOverride = "false";
                try
                {
                    strOverride = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "OverrideBufferSize", "false");
                }
                catch(Exception ex){
                    strOverride = "false";
                }
                if (strOverride.ToLower() == "true") {
                    sThrottle = "0";
                }
                        try
                        {
                            sTimeout = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "Timeout", "30");
                        }
                        catch (Exception ex)
                        {
                            sTimeout = "30";
                        }

                        // A timeout below 15 or above 6000 is replaced with 60 seconds. The value
                        // is kept in seconds in sOP_DB_Timeout and converted to milliseconds in
                        // sTimeout. For example, "30" gives "30" and "30000", while "10" or "7000"
                        // give "60" and "60000".
                        if (Convert.ToInt32(sTimeout) < 15 || Convert.ToInt32(sTimeout) > 6000)
                        {
                            sTimeout = "60";
                        }

                            sOP_DB_Timeout = sTimeout;
                            sTimeout = Convert.ToString((Convert.ToInt32(sTimeout) * 1000));
                        try 
                        {
                            bUsePassive = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "UsePassive", "True");
                        }
                        catch(Exception ex)
                        {
                            bUsePassive = "True";
                        }

                        try { 
                        bForcePassive = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "ForcePassive", "False");
                        }
                        catch(Exception ex)
                        {
                            bForcePassive = "False";
                        }

                        // UsePassive is only ever set to true here. With both flags false, it
                        // keeps whatever value it held before.
                        if (bUsePassive.ToLower() == "true")
                        {
                            UsePassive = true;
                        }

                    // ForcePassive also rewrites bUsePassive to "True", so the string and the
                    // boolean agree afterward.
                    if(bForcePassive.ToLower() == "true")
                    {
                            UsePassive = true;
                            bUsePassive = "True";
                        }



                        try
                        {
                            // The transfer interval is kept as a string, with no range check,
                            // defaulting to "60".
                            sTransferInterval = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "TransferInterval", "60");
                }
                catch (Exception ex)
                {
                    sTransferInterval = "60";
                }
                        try
                        {
                            // This copy-to-disk path is the one the preparation tick passes
                            // through AppendBS when IsC2D is set.
                            sC2DPath = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "C2DPath", "");
                        }
                        catch(Exception ex)
                        {
                            sC2DPath = "";
                        }

                        try
                        {
                            sCloudPath = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "CSPath", "");
                        }
                        catch (Exception ex)
                        {
                            sCloudPath = "";
                        }

                        try
                        {
                            sLocalPath = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LocalTransferPath", "");
                        }
                        catch (Exception ex)
                        {
                            sLocalPath = "";
                        }

                        try
                        {
                            sAltSerialNo = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "AltSer", "");
                        }
                        catch (Exception ex)
                        {
                            sAltSerialNo = "";
                        }

                try
                {
                    // The remaining keys fall back to empty strings when the read throws.
                    sOverrideHS = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "OverrideHS", "");
                }
                catch (Exception ex)
                {
                    sOverrideHS = "";
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(LoadTransferDetails()). Err --- " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }
    }
}
