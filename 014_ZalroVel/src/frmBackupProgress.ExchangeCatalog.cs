/*
 * Writes one catalog row per Exchange backup file, either into the OleDb transaction database or
 * into a numbered SQL Server temp table. It also watches the backup output folder and merges
 * BackupSet plugin entries into dtPlugins. The two insert methods share form state. The cancel and
 * quota flags stop them early, the sum of Counter.Files_Inserted and Counter.Files_Inserted_Excp
 * decides when a new database or table is started, and intScanSize with intIncCount decides when
 * the backup subfolder advances. Each successful insert adds one to Counter.Files_Inserted and the
 * file size to Counter.Bytes_Inserted, and the next call reads these for its rollover and
 * store-name numbering. GetExchangeBackupStatus starts a FileSystemWatcher and two one-second
 * timers whose Elapsed events run on thread-pool threads.
 */
namespace ZalroVel
{
    #region USING DIRECTIVES

    using Microsoft.VisualBasic.CompilerServices;
    using RBSyncPurge;
    using RemoteExchClient;
    using ScanLibrary;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceProcess;
    using System.Threading;
    using System.Timers;
    using System.Windows.Forms;
    using ThreadingTasks = System.Threading.Tasks;

    #endregion

    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Binds the Exchange file's values and the current backup-set, schedule and INI settings
        /// into one INSERT on the [Catalog] table of the OleDb transaction database, retrying on
        /// two lock messages. It returns without writing when the status is CANCEL in any letter
        /// case or the session quota is reached. Failures are logged and not rethrown, so the
        /// caller can tell that a row was written only from Counter.Files_Inserted rising by one.
        /// </summary>
        private void Append_Catalog_ExchangeServer_Plugin(string sExchFile, string sExchFilePath,
            long lnlExchFileSize, 
            DateTime dtExchModifiedDate, DateTime dtExchCreatedDate, string sExchUniCodeFileName)
        {
            try
            {
                // ToUpper makes the cancel check case-insensitive, so "cancel" or "Cancel" also
                // stops the call before gen_Trans_DB or any insert runs.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }

                log.WriteLog("Calling Append_Catalog_ExchangeServer_Plugin()...", LOG3, SESSION_LOG,"S");

                // An iTrans_DB_Count of zero makes gen_Trans_DB run before the insert whatever the
                // counters are; otherwise it runs only at the thresholds below.
                if (iTrans_DB_Count == 0)
                {
                    gen_Trans_DB();
                }
                else
                {
                    // The running total counts both successful and exception rows. The thresholds
                    // 100, 600, 1600, 6600 and 11600 give spans of 100, 500, 1000, 5000 and 5000
                    // rows. The check runs before the insert, so at a total of 100 gen_Trans_DB is
                    // called before the 101st row is written.
                    if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 100)
                    {
                        gen_Trans_DB();
                    }
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 600)
                    {
                        gen_Trans_DB();
                    }
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1600)
                    {
                        gen_Trans_DB();
                    }
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6600)
                    {
                        gen_Trans_DB();
                    }
                    else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 11600)
                    {
                        gen_Trans_DB();
                    }
                    else if (iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 11600 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 11600) % iTrans_DB_Rec_Count == 0)
                    {
                        // Past 11600 the period is iTrans_DB_Rec_Count: with 20000 this fires at
                        // totals of 31600, 51600 and so on. The > 0 test keeps a zero setting from
                        // causing a modulo by zero.
                        gen_Trans_DB();
                    }
                }

                string c;
                // OleDb binds parameters by position, not by name, so the AddWithValue calls below
                // must follow this VALUES list exactly, and each branch must add each parameter
                // exactly once.
                c = "INSERT INTO [Catalog]([DateStamp], SetNameID, Extension, [File], Attributes, " +
                                "[Filename], StoreName, LongPathID, OrigSize, EncryptMethod, " +
                                "BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, " +
                                "ProcessStage, LPathID, " +
                                "SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, " +
                                "DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, ExchFileName) " +
                                " VALUES ("
                                + "@DateStamp, @SetNameID, @Extension, @File, @Attributes,"
                                + "@Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod, "
                                + "@BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, "
                                + "@ProcessStage, @LPathID, "
                                + "@SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult,"
                                + "@DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, @ExchFileName)";

                // The two lock messages have separate budgets, and each may be retried
                // MDB_RETRY_COUNT times. With a count of 3 a call can therefore sleep up to six
                // times and make up to seven attempts.
                int iMDB_RetryCount_DBLock = 0;
                int iMDB_RetryCount_CurLock = 0;
                bool bRetry = true;

                // Each pass opens a new connection, creates a new command and rebuilds every
                // parameter. A catch sets bRetry only after sleeping, so the loop ends on success,
                // on any unrecognised error, or when the matching budget is spent.
                while (bRetry)
                {
                    bRetry = false;
                    using (OleDbConnection _OleDbCon = new OleDbConnection(DBConn.ConnString_TransDB))
                    {
                        // Open sits outside the try blocks that examine lock messages. A failure
                        // here skips the retry logic, is logged by the outermost catch and ends
                        // the call.
                        _OleDbCon.Open();
                        try
                        {
                            using (OleDbCommand _OleDbCom = new OleDbCommand(c, _OleDbCon))
                            {
                                try
                                {
                                    // Subfolder rollover looks at Counter.Files_Inserted alone,
                                    // not the exception count. With intScanSize 1000 and
                                    // intIncCount starting at 0: at 0 intIncCount becomes 1 with
                                    // no folder change, and at 1000 IncrementFolder runs and
                                    // intIncCount becomes 2, as again at 2000. A value of 0 or
                                    // less turns this off and avoids a modulo by zero. The block
                                    // runs again on each retry pass, because Files_Inserted
                                    // changes only after a successful insert.
                                    if (intScanSize > 0)
                                    {
                                        if (Counter.Files_Inserted % intScanSize == 0)
                                        {
                                            if (Counter.Files_Inserted != 0)
                                            {
                                                if (intIncCount > 0)
                                                {
                                                    // This runs before @SubFolder is bound, so the row
                                                    // records whatever Next_SubFolder holds after
                                                    // IncrementFolder returns.
                                                    IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(),LOG0, SESSION_LOG,"S");
                                                }
                                                intIncCount = intIncCount + 1;
                                            }
                                            else
                                            {
                                                intIncCount = intIncCount + 1;
                                            }
                                        }
                                    }

                                    // DateTime.ToString() with no format uses the current
                                    // culture's general pattern, so the stored text of both dates
                                    // depends on the machine's regional settings.
                                    _OleDbCom.Parameters.AddWithValue("@DateStamp", dtExchCreatedDate.ToString());
                                    _OleDbCom.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    _OleDbCom.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    _OleDbCom.Parameters.AddWithValue("@File", sExchFile);
                                    _OleDbCom.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                    _OleDbCom.Parameters.AddWithValue("@Filename", sExchFilePath);

                                    // The catch just below this try classifies lock errors from
                                    // ExecuteNonQuery for retry. The two outer catches see only
                                    // failures in earlier steps: creating the command, the
                                    // subfolder block or the first six parameters.
                                    try
                                    {
                                        rbsBMR.GenerateStoreName _GenerateStoreName = new rbsBMR.GenerateStoreName();
                                        // Files_Inserted + 1 is the ordinal of the row about to be
                                        // written, and the same value is copied to
                                        // ScanEngine.FileCount below.
                                        string sStoreName = Convert.ToString(_GenerateStoreName.StoreNameCreate(sExchFilePath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1,
                                                                                        BackupSet_Info.BackupType, 0, "Exchange Server"));

                                        // These are static fields on ScanEngine, shared by the
                                        // whole process, so they keep this file's values until
                                        // they are next assigned.
                                        ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "Exchange Server";
                                        ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                        ScanLibrary.ScanEngine.SplgnType = 0;// isMandatory
                                        ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;

                                        _OleDbCom.Parameters.AddWithValue("@StoreName", sStoreName);
                                        // Fixed values for every Exchange row: LongPathID and
                                        // LPathID 0, DependentFolder and FullPFolder "Full",
                                        // DependentSN empty, ProcessStage "0", Patch and
                                        // PatchResult 0, PatchName a single space, StoreMethod 1.
                                        _OleDbCom.Parameters.AddWithValue("@LongPathID", 0);
                                        _OleDbCom.Parameters.AddWithValue("@OrigSize", lnlExchFileSize);
                                        _OleDbCom.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                        _OleDbCom.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                        _OleDbCom.Parameters.AddWithValue("@ModifiedDate", dtExchModifiedDate.ToString());
                                        _OleDbCom.Parameters.AddWithValue("@Plugin", "Exchange Server");
                                        _OleDbCom.Parameters.AddWithValue("@DependentFolder", "Full");
                                        _OleDbCom.Parameters.AddWithValue("@DependentSN", "");
                                        _OleDbCom.Parameters.AddWithValue("@ProcessStage", "0");

                                        _OleDbCom.Parameters.AddWithValue("@LPathID", 0);
                                        // A slash is put in front, so a Next_SubFolder of 3 is
                                        // stored as "/3".
                                        _OleDbCom.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                        _OleDbCom.Parameters.AddWithValue("@Patch", 0);
                                        _OleDbCom.Parameters.AddWithValue("@PatchName", " ");
                                        _OleDbCom.Parameters.AddWithValue("@FullPFolder", "Full");
                                        _OleDbCom.Parameters.AddWithValue("@StoreMethod", 1);
                                        _OleDbCom.Parameters.AddWithValue("@PatchResult", 0);

                                        // DrateRelModule is 1 only when the INI override flag is
                                        // true, otherwise 0.
                                        if (BackupSetUp_INI_Info.OverrideDrateRel == true)
                                        {
                                            _OleDbCom.Parameters.AddWithValue("@DrateRelModule", 1);
                                        }
                                        else
                                        {
                                            _OleDbCom.Parameters.AddWithValue("@DrateRelModule", 0);
                                        }

                                        // find if the value is overwrite
                                        try
                                        {
                                            // Split is 1 only when OverrideSplit is on, the path
                                            // is non-empty, the file exists and its length on disk
                                            // is at least SplitSizeBytes. Every other branch, the
                                            // catch included, binds 0, so exactly one @Split is
                                            // added and the positional order holds. With
                                            // SplitSizeBytes at 104857600, a file of exactly that
                                            // size gets 1 and one byte smaller gets 0.
                                            if (BackupSetUp_INI_Info.OverrideSplit)
                                            {
                                                if (!(String.IsNullOrEmpty(sExchFilePath)))
                                                {
                                                    // The size comes from the file on disk, not from
                                                    // lnlExchFileSize, so the split decision and the
                                                    // stored OrigSize can differ if the file changed
                                                    // after it was scanned.
                                                    Delimon.Win32.IO.FileInfo fInfo = new Delimon.Win32.IO.FileInfo(sExchFilePath);
                                                    if (fInfo.Exists)
                                                    {
                                                        if ((fInfo.Length) >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        {
                                                            _OleDbCom.Parameters.AddWithValue("@Split", 1);
                                                        }
                                                        else
                                                        {
                                                            _OleDbCom.Parameters.AddWithValue("@Split", 0);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        _OleDbCom.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                                else
                                                {       
                                                    _OleDbCom.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                _OleDbCom.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed size check is logged to the session log and
                                            // treated as not split; the insert still goes ahead.
                                            log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(Split)) - " + ex.Message, LOG0, SESSION_LOG,"S");
                                            _OleDbCom.Parameters.AddWithValue("@Split", 0);
                                        }
                                        
                                        // The cloud location and the four target IDs are copied
                                        // from Sch_Prop unchanged.
                                        _OleDbCom.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                        _OleDbCom.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                        _OleDbCom.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                        _OleDbCom.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                        _OleDbCom.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                        _OleDbCom.Parameters.AddWithValue("@ExchFileName", sExchUniCodeFileName);

                                        // The counters rise only after ExecuteNonQuery returns. A
                                        // failed or retried insert leaves Files_Inserted,
                                        // Bytes_Inserted and the next store-name ordinal as they
                                        // were.
                                        _OleDbCom.ExecuteNonQuery();
                                        Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                        Counter.Bytes_Inserted = Counter.Bytes_Inserted + lnlExchFileSize;
                                        log.WriteLog("FILE SELECTED: " + sExchFilePath
                                                                + "  -  (Orig.Size: " + lnlExchFileSize.ToString("N0") + " Bytes)", LOG2, 
                                                                    BACKUP_LOG, "S");
                                    }
                                    catch (Exception ex)
                                    {
                                        // Lock errors are recognised only by lower-cased message
                                        // text, so a provider that words them differently falls
                                        // through to the plain log line with no retry. The
                                        // database-state text is checked first, and the
                                        // current-lock check runs only when no retry has been
                                        // scheduled yet.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iMDB_RetryCount_DBLock < MDB_RETRY_COUNT)
                                            {
                                                // Thread.Sleep blocks the calling thread for
                                                // MDB_DELAY. If this runs on the form's UI thread,
                                                // the window does not repaint in the meantime.
                                                Thread.Sleep(MDB_DELAY);
                                                iMDB_RetryCount_DBLock++;
                                                bRetry = true;
                                            }
                                            else
                                            {
                                                // Once the budget is spent, the full exception and
                                                // its stack trace go to the backup log. Because
                                                // bRetry stays false, the short message line below
                                                // is written as well.
                                                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG,"S");
                                            }
                                        }
                                        if (!bRetry && ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iMDB_RetryCount_CurLock < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iMDB_RetryCount_CurLock++;
                                                bRetry = true;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG,"S");
                                            }
                                        }
                                        // Any error that is not being retried leaves bRetry false,
                                        // so the loop ends after the finally and the row is not
                                        // written.
                                        if (!bRetry)
                                        {
                                            log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin) - " + ex.Message.ToString(),LOG0, BACKUP_LOG,"S");
                                        }
                                    }
                                    _OleDbCom.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    // Same classification as the inner catch, applied to failures
                                    // before the store-name step, such as the subfolder block or
                                    // binding the first six parameters.
                                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iMDB_RetryCount_DBLock < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iMDB_RetryCount_DBLock++;
                                            bRetry = true;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG,"S");
                                        }
                                    }
                                    if (!bRetry && ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iMDB_RetryCount_CurLock < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iMDB_RetryCount_CurLock++;
                                            bRetry = true;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG,"S");
                                        }
                                    }
                                    if (!bRetry)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin) - " + ex.Message.ToString(),LOG0, BACKUP_LOG,"S");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Reached when creating the command fails. Unlike the two inner
                            // catches it has no final log line, so a message matching neither lock
                            // text is not logged here.
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (iMDB_RetryCount_DBLock < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    iMDB_RetryCount_DBLock++;
                                    bRetry = true;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG,"S");
                                }
                            }
                            if (!bRetry && ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (iMDB_RetryCount_CurLock < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    iMDB_RetryCount_CurLock++;
                                    bRetry = true;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG,"S");
                                }
                            }
                        }
                        finally
                        {
                            // The finally runs on every pass, retries included, so each attempt
                            // closes its connection before the next opens one. The using block
                            // disposes it again.
                            _OleDbCon.Close();
                            _OleDbCon.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the retry loop, such as in gen_Trans_DB or while opening the
                // connection, end here, and the row is not written.
                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin) - " + ex.Message.ToString(), LOG0, BACKUP_LOG,"S");
            }
        }

        /// <summary>
        /// Writes the same catalog columns plus IsScan, IsPrep and IsTrans into the current
        /// numbered SQL Server temp table, starting a new table at growing intervals. There is no
        /// lock retry. Failures are caught and not rethrown, and the row is skipped.
        /// </summary>
        private void Append_Catalog_ExchangeServer_Plugin_SQLTDB(string sExchFile, string sExchFilePath,
            long lnlExchFileSize,
            DateTime dtExchModifiedDate, DateTime dtExchCreatedDate, string sExchUniCodeFileName)
        {
            try
            {
                // Same early exit as the OleDb method: a CANCEL status in any letter case, or a
                // reached quota, returns before any table work.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }

                log.WriteLog("Calling Append_Catalog_ExchangeServer_Plugin_SQLTDB()...", LOG3, SESSION_LOG,"S");

                // Called on every insert, before the DBConn counters and the connection string
                // below are read.
                SQL_TempDB_ConnectionString();

                // Both DBConn counters at zero is treated as the start: one table is added, and
                // the batch size is set to the first table's span of 500 rows.
                if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)
                {
                    log.WriteLog("PD = > 1", LOG3, SESSION_LOG,"S");
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 500;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 500)
                {
                    // At totals of 500, 1500 and 6500, Update_BTemp_Table is called, a new table
                    // is added, and iScan_Rec_Per_Batch becomes 1000, 5000 and then
                    // SQL_TempDB_MaxRecordsCountPerTable. These match the row spans between
                    // thresholds: 500, 1000, 5000, then the configured maximum.
                    log.WriteLog("PD = > 2", LOG3, SESSION_LOG,"S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 1000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1500)
                {
                    log.WriteLog("PD = > 3", LOG3, SESSION_LOG,"S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 5000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6500)
                {
                    log.WriteLog("PD = > 4", LOG3, SESSION_LOG,"S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
                }
                else if (DBConn.SQL_TempDB_MaxRecordsCountPerTable > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 6500 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 6500) % DBConn.SQL_TempDB_MaxRecordsCountPerTable == 0)
                {
                    // Past 6500, each further SQL_TempDB_MaxRecordsCountPerTable rows start a new
                    // table: with 10000 this happens at 16500, 26500 and so on.
                    // iScan_Rec_Per_Batch keeps the value set at 6500. The > 0 test keeps a zero
                    // setting from causing a modulo by zero.
                    log.WriteLog("PD = > 7", LOG3, SESSION_LOG,"S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                }

                string c;
                // A table name cannot be a SQL parameter, so it is concatenated from
                // SQL_TempDB_TableName and SQL_TempDB_TableCounter. It is built after the rollover
                // above, so if that step advanced the counter, this row goes to the new table.
                c = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + " " +
                                "([DateStamp], SetNameID, Extension, [File], Attributes, " +
                                "[Filename], StoreName, LongPathID, OrigSize, EncryptMethod, " +
                                "BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, " +
                                "ProcessStage, LPathID, " +
                                "SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, " +
                                "DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, ExchFileName, " +
                                "IsScan, IsPrep, IsTrans) " +
                                " VALUES ("
                                + "@DateStamp, @SetNameID, @Extension, @File, @Attributes, "
                                + "@Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod, "
                                + "@BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, "
                                + "@ProcessStage, @LPathID, "
                                + "@SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult,"
                                + "@DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, @ExchFileName, "
                                + "@IsScan, @IsPrep, @IsTrans)";

                // Open is outside the inner try, so a connection failure goes straight to the
                // outer catch and the row is skipped.
                using (SqlConnection _SqlCon = new SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    _SqlCon.Open();
                    try
                    {
                        using (SqlCommand _SqlCom = new SqlCommand(c, _SqlCon))
                        {
                            try
                            {
                                // Same subfolder rollover as the OleDb method, sharing intIncCount
                                // and Counter.Files_Inserted, so the folder advances at the same
                                // file counts whichever method does the insert.
                                if (intScanSize > 0)
                                {
                                    if (Counter.Files_Inserted % intScanSize == 0)
                                    {
                                        if (Counter.Files_Inserted != 0)
                                        {
                                            if (intIncCount > 0)
                                            {
                                                IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG,"S");
                                            }
                                            intIncCount = intIncCount + 1;
                                        }
                                        else
                                        {
                                            intIncCount = intIncCount + 1;
                                        }
                                    }
                                }

                                // SqlClient binds parameters by name, so the order of these calls
                                // does not matter here, but each name must match a placeholder in
                                // the statement.
                                _SqlCom.Parameters.AddWithValue("@DateStamp", dtExchCreatedDate.ToString());
                                _SqlCom.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                _SqlCom.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                _SqlCom.Parameters.AddWithValue("@File", sExchFile);
                                _SqlCom.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                _SqlCom.Parameters.AddWithValue("@Filename", sExchFilePath);

                                try
                                {
                                    // Same store-name ordinal and ScanEngine static settings as
                                    // the OleDb path, using Files_Inserted + 1 for the row about
                                    // to be written.
                                    rbsBMR.GenerateStoreName _GenerateStoreName = new rbsBMR.GenerateStoreName();
                                    string sStoreName = Convert.ToString(_GenerateStoreName.StoreNameCreate(sExchFilePath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1,
                                                                                    BackupSet_Info.BackupType, 0, "Exchange Server"));

                                    ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                    ScanLibrary.ScanEngine.sBit_Backuptype = "Exchange Server";
                                    ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                    ScanLibrary.ScanEngine.SplgnType = 0;// isMandatory
                                    ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;

                                    _SqlCom.Parameters.AddWithValue("@StoreName", sStoreName);
                                    _SqlCom.Parameters.AddWithValue("@LongPathID", 0);
                                    _SqlCom.Parameters.AddWithValue("@OrigSize", lnlExchFileSize);
                                    _SqlCom.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    _SqlCom.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                    _SqlCom.Parameters.AddWithValue("@ModifiedDate", dtExchModifiedDate.ToString());
                                    _SqlCom.Parameters.AddWithValue("@Plugin", "Exchange Server");
                                    _SqlCom.Parameters.AddWithValue("@DependentFolder", "Full");
                                    _SqlCom.Parameters.AddWithValue("@DependentSN", "");
                                    _SqlCom.Parameters.AddWithValue("@ProcessStage", "0");

                                    _SqlCom.Parameters.AddWithValue("@LPathID", 0);
                                    _SqlCom.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    _SqlCom.Parameters.AddWithValue("@Patch", 0);
                                    _SqlCom.Parameters.AddWithValue("@PatchName", " ");
                                    _SqlCom.Parameters.AddWithValue("@FullPFolder", "Full");
                                    _SqlCom.Parameters.AddWithValue("@StoreMethod", 1);
                                    _SqlCom.Parameters.AddWithValue("@PatchResult", 0);

                                    if (BackupSetUp_INI_Info.OverrideDrateRel == true)
                                    {
                                        _SqlCom.Parameters.AddWithValue("@DrateRelModule", 1);
                                    }
                                    else
                                    {
                                        _SqlCom.Parameters.AddWithValue("@DrateRelModule", 0);
                                    }

                                    // find if the value is overwrite
                                    try
                                    {
                                        // Same split rule as the OleDb method: 1 only with
                                        // OverrideSplit on and an existing file whose length on
                                        // disk is at least SplitSizeBytes, otherwise 0, including
                                        // when the check throws.
                                        if (BackupSetUp_INI_Info.OverrideSplit)
                                        {
                                            if (!(String.IsNullOrEmpty(sExchFilePath)))
                                            {
                                                Delimon.Win32.IO.FileInfo fInfo = new Delimon.Win32.IO.FileInfo(sExchFilePath);
                                                if (fInfo.Exists)
                                                {
                                                    if ((fInfo.Length) >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                    {
                                                        _SqlCom.Parameters.AddWithValue("@Split", 1);
                                                    }
                                                    else
                                                    {
                                                        _SqlCom.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                                else
                                                {
                                                    _SqlCom.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                _SqlCom.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        else
                                        {
                                            _SqlCom.Parameters.AddWithValue("@Split", 0);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin_SQLTDB(Split)) - " + ex.Message, LOG0, SESSION_LOG,"S");
                                        _SqlCom.Parameters.AddWithValue("@Split", 0);
                                    }

                                    _SqlCom.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    _SqlCom.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    _SqlCom.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    _SqlCom.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    _SqlCom.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                    _SqlCom.Parameters.AddWithValue("@ExchFileName", sExchUniCodeFileName);
                                    // These three columns are the only ones beyond the OleDb
                                    // insert. Each row starts with IsScan set and the other two
                                    // cleared.
                                    _SqlCom.Parameters.AddWithValue("@IsScan",1);
                                    _SqlCom.Parameters.AddWithValue("@IsPrep",0);
                                    _SqlCom.Parameters.AddWithValue("@IsTrans",0);

                                    // As in the OleDb path, the counters rise only after the
                                    // insert succeeds, and the next call's table rollover and
                                    // store-name ordinal depend on them.
                                    _SqlCom.ExecuteNonQuery();
                                    Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                    Counter.Bytes_Inserted = Counter.Bytes_Inserted + lnlExchFileSize;
                                    log.WriteLog("FILE SELECTED: " + sExchFilePath
                                                            + "  -  (Orig.Size: " + lnlExchFileSize.ToString("N0") + " Bytes)", LOG2, 
                                                                BACKUP_LOG, "S");
                                }
                                catch (Exception ex)
                                {
                                    // Insert failures go only to the session log at LOG3, not to
                                    // the backup log, and are not retried, so the row is skipped
                                    // and the counters stay unchanged.
                                    log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin_SQLTDB) - " + ex.Message.ToString(),LOG3, SESSION_LOG,"S");
                                }
                                _SqlCom.Dispose();
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin_SQLTDB) - " + ex.Message.ToString(),LOG3, SESSION_LOG,"S");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Runs after every call that opened the connection; the using block
                        // disposes the connection again.
                        _SqlCon.Close();
                        _SqlCon.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures in the setup steps, such as SQL_TempDB_ConnectionString, the
                // table rollover or opening the connection.
                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG,"S");
            }
        }

        /// <summary>
        /// Points ExchBackupWatcher at the folder of the given backup file and starts two timers.
        /// Watcher events set strFileStatus through OnChanged, and the timers call OnWatcherStatus
        /// and OnStatusCheck once a second. Nothing waits, so the method returns as soon as
        /// monitoring is set up.
        /// </summary>
        private void GetExchangeBackupStatus(string sExFileName)
        {

            try
            {
                log.WriteLog("Calling GetExchangeBackupStatus()", LOG3, SESSION_LOG, "S");

                // Trim removes surrounding spaces, which the Path methods below would otherwise
                // keep as part of the extension or directory.
                string sFileName = sExFileName.Trim();
                string ext = System.IO.Path.GetExtension(sFileName);
                String name = System.IO.Path.GetFileName(sFileName);
                String nameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(sFileName);
                String root = Path.GetPathRoot(sFileName);
                String dir = Path.GetDirectoryName(sFileName);

                // The watcher covers the whole directory, not the single file. For
                // D:\Bak\store.edb the path is D:\Bak, and with the filter below every .edb file
                // there or in a subfolder raises events.
                ExchBackupWatcher.Path = dir;

                ExchBackupWatcher.IncludeSubdirectories = true;
                // The filter also includes last-access time and security changes, so these changes
                // to matching files raise Changed too and overwrite strFileStatus.
                ExchBackupWatcher.NotifyFilter = NotifyFilters.FileName
                                    | NotifyFilters.DirectoryName
                                    | NotifyFilters.Attributes
                                    | NotifyFilters.Size
                                    | NotifyFilters.LastWrite
                                    | NotifyFilters.LastAccess
                                    | NotifyFilters.CreationTime
                                    | NotifyFilters.Security;
                // A file with no extension gives the filter "*", which matches every file.
                ExchBackupWatcher.Filter = "*" + ext;
                // Changed, Created and Deleted all go to OnChanged, so strFileStatus holds the
                // type of whichever event came last.
                ExchBackupWatcher.Changed += new FileSystemEventHandler(OnChanged);
                ExchBackupWatcher.Created += new FileSystemEventHandler(OnChanged);
                ExchBackupWatcher.Deleted += new FileSystemEventHandler(OnChanged);
                // Handlers are attached with +=, so each further call of this method on the same
                // watcher adds another copy of each one.
                ExchBackupWatcher.Renamed += new RenamedEventHandler(OnRenamed);

                // Begin watching.
                ExchBackupWatcher.EnableRaisingEvents = true;
                // System.Timers.Timer raises Elapsed on a thread-pool thread, not the form's UI
                // thread, so form controls used in OnWatcherStatus or OnStatusCheck need Invoke.
                StatusCheckWatcherTimer = new System.Timers.Timer(1000);
                StatusCheckWatcherTimer.Elapsed += new ElapsedEventHandler(OnWatcherStatus);
                StatusCheckWatcherTimer.Start();

                // A new timer object is assigned on each call; a timer from an earlier call is not
                // stopped here.
                StatusCheckTimer = new System.Timers.Timer(1000);

                //   Hook up the Elapsed event for the timer. Tell the
                //   Timer to start firing events.
                StatusCheckTimer.Elapsed += new ElapsedEventHandler(OnStatusCheck);
                StatusCheckTimer.Start();
            }
            catch (Exception ex)
            {
                // A setup failure is logged to the backup log. A watcher or timer already started
                // before the failure keeps running.
                log.WriteLog("Excp(GetExchangeBackupStatus()) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG,"S");
            }
        }

        /// <summary>
        /// Appends every BackupSet row for an added Exchange plugin file to dtPlugins. Rows whose
        /// mailbox file is not yet in the catalog at process stage 4 come first, and matched rows
        /// follow. Files are matched on the part of the path after the Exchange Server\MailBoxes
        /// folder, ignoring case. Errors are logged and leave dtPlugins with the rows added so far.
        /// </summary>
        private void AddExchangeFilestoBackupSet()
        {
            try
            {
                log.WriteLog("Calling AddExchangeFilestoBackupSet()", LOG3, SESSION_LOG,"S");
                log.WriteLog("AddExchangeFilestoBackupSet() => dtPlugins.Rows.Count : " + dtPlugins.Rows.Count.ToString(), LOG3, SESSION_LOG,"S");
                DataTable dtCatlog = new DataTable();
                DataTable dtPluginClone = new DataTable();
                // Clone copies only the column layout of dtPlugins, so rows held in dtPluginClone
                // can later be added back to dtPlugins by position.
                dtPluginClone = dtPlugins.Clone();

                // Returns each distinct catalog File for this set's Exchange rows with Status 2
                // and ProcessStage '4'; only these count as found below.
                string sCatlo = "SELECT DISTINCT [File] from [Catalog] Where [Status] = 2 AND [ProcessStage] = '4' AND [Plugin] = 'Exchange Server' AND SetNameID = " + BackupSet_Info.SetNameID;
                dtCatlog = RBScanningDAL.get_Data(sCatlo, "Catalog");

                log.WriteLog("AddExchangeFilestoBackupSet() => sCatlo : " + sCatlo.ToString(), LOG3, SESSION_LOG, "S");

                DataTable dtBacSet = new DataTable();
                // Selects this set's plugin entries with Status 2, FilePath 'ADDED_PLUGINS' and
                // FileExt '.rbexag'. These five columns must line up with the columns of
                // dtPlugins, because rows are copied across by ItemArray position.
                string sBacSet = "SELECT ID, FilePath, FileName, FileExt, Type FROM BackupSet WHERE Status = 2 AND SetNameID = " +
                          BackupSet_Info.SetNameID +
                          " AND FilePath = 'ADDED_PLUGINS' AND FileExt = '.rbexag' " +
                          "ORDER BY FilePath, FileName, Type";
                dtBacSet = RBScanningDAL.get_Data(sBacSet, "BackupSet");

                log.WriteLog("AddExchangeFilestoBackupSet() => sBacSet : " + sBacSet.ToString(), LOG3, SESSION_LOG, "S");

                if (dtBacSet != null && dtBacSet.Rows.Count > 0)
                {
                    log.WriteLog("AddExchangeFilestoBackupSet() => dtBacSet.Rows.Count : " + dtBacSet.Rows.Count.ToString(), LOG3, SESSION_LOG, "S");
                    for (int k = 0; k < dtBacSet.Rows.Count; k++)
                    {
                        bool IsFoundInCatalog = false;
                        string strBacSetFileName = dtBacSet.Rows[k]["FileName"].ToString();
                        string strBSetFileName = "";

                        // Example: C:\Data\Exchange Server\MailBoxes\box1.pst gives the key
                        // box1.pst. A name without the separator gives one piece and an empty key.
                        // With several occurrences, only the text between the first and second is
                        // kept.
                        String[] split = strBacSetFileName.Split(new String[] { "\\Exchange Server\\MailBoxes\\" }, StringSplitOptions.None);
                        if (split != null)
                        {
                            if (split.Length != 0)
                            {
                                if(split.Length == 1)
                                {
                                    strBSetFileName = "";
                                }
                                else
                                {
                                    strBSetFileName = split[1].ToString();
                                }                                    
                            }
                        }

                        log.WriteLog("AddExchangeFilestoBackupSet() => sBacSetFileName : " + strBacSetFileName.ToString(), LOG3, SESSION_LOG, "S");
                        log.WriteLog("AddExchangeFilestoBackupSet() => sBSFileName : " + strBSetFileName.ToString(), LOG3, SESSION_LOG, "S");

                        // An empty key is never compared, so that row counts as not found and goes
                        // straight to dtPlugins.
                        if (!string.IsNullOrEmpty(strBSetFileName))
                        {
                            // The scan does not stop at a match. The outcome is the same because a
                            // match only ever sets the flag to true, and every catalog row is
                            // still logged.
                            for (int i = 0; i < dtCatlog.Rows.Count; i++)
                            {
                                string strCatFileName = dtCatlog.Rows[i]["File"].ToString();
                                string strCatFileName1 = "";
                                // This separator has no leading backslash, unlike the BackupSet
                                // one, but a catalog path ending in \Exchange
                                // Server\MailBoxes\box1.pst still gives box1.pst, so both keys
                                // line up.
                                string[] splitA = strCatFileName.Split(new String[] { "Exchange Server\\MailBoxes\\" }, StringSplitOptions.None);
                                if (splitA != null)
                                {
                                    if(splitA.Length != 0)
                                    {
                                        if(splitA.Length == 1)
                                        {
                                            strCatFileName1 = "";
                                        }
                                        else
                                        {
                                            strCatFileName1 = splitA[1].ToString();
                                        }                                            
                                    }                                        
                                }

                                log.WriteLog("AddExchangeFilestoBackupSet() => sCatloFileName : " + strCatFileName.ToString(), LOG3, SESSION_LOG, "S");
                                log.WriteLog("AddExchangeFilestoBackupSet() => sCatFileName : " + strCatFileName1.ToString(), LOG3, SESSION_LOG, "S");

                                // Both keys are lower-cased, so BOX1.PST and box1.pst match.
                                if (strBSetFileName.ToLower() == strCatFileName1.ToLower())
                                {
                                    IsFoundInCatalog = true;
                                }
                            }
                        }

                        // Unmatched rows go into dtPlugins at once, in BackupSet order. Matched
                        // ones wait in dtPluginClone and are appended after the loop. dtPlugins
                        // thus ends with unmatched entries before matched ones, after any rows it
                        // already held.
                        if(IsFoundInCatalog == false)
                        {
                            dtPlugins.Rows.Add(dtBacSet.Rows[k].ItemArray);
                        }
                        else
                        {
                            dtPluginClone.Rows.Add(dtBacSet.Rows[k].ItemArray);
                        }                            
                    }
                }
                else
                {
                    log.WriteLog("AddExchangeFilestoBackupSet() => dtBacSet.Rows.Count : 0", LOG3, SESSION_LOG, "S");
                }

                if (dtPluginClone != null && dtPluginClone.Rows.Count > 0)
                {
                    log.WriteLog("AddExchangeFilestoBackupSet() => dtPluginClone.Rows.Count : " + dtPluginClone.Rows.Count.ToString(), LOG3, SESSION_LOG, "S");
                    for (int m = 0; m < dtPluginClone.Rows.Count; m++)
                    {
                        // This second pass puts the matched rows after all unmatched ones, so the
                        // comparison decides order only: no BackupSet row is dropped.
                        dtPlugins.Rows.Add(dtPluginClone.Rows[m].ItemArray);
                        string strBacSetFileName = dtPluginClone.Rows[m]["FileName"].ToString();
                        log.WriteLog("sBacSetFileName : " + strBacSetFileName.ToString(), LOG3, BACKUP_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("AddExchangeFilestoBackupSet() => dtPlugins.Rows.Count : 0", LOG3, SESSION_LOG, "S");
                }

                // This block only logs each file name now in dtPlugins, including rows it held
                // before this call.
                if (dtPlugins != null && dtPlugins.Rows.Count > 0)
                {
                    log.WriteLog("AddExchangeFilestoBackupSet() => dtPlugins.Rows.Count : " + dtPlugins.Rows.Count.ToString(), LOG3, SESSION_LOG, "S");
                    for (int k = 0; k < dtPlugins.Rows.Count; k++)
                    {
                        string strBacSetFileName = dtPlugins.Rows[k]["FileName"].ToString();
                        log.WriteLog("sBacSetFileName : " + strBacSetFileName.ToString(), LOG3, SESSION_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("AddExchangeFilestoBackupSet() => dtPlugins.Rows.Count : 0", LOG3, SESSION_LOG, "S");
                }
            }
            catch (Exception ex)
            {
                // A failure part way through leaves in dtPlugins any rows already added, and they
                // are not rolled back.
                log.WriteLog("Excp(AddExchangeFilestoBackupSet()) - Ex : " + ex.Message.ToString(),LOG0, SESSION_LOG,"S");
            }

        }

        // Define the event handlers.
        public void OnChanged(object source, FileSystemEventArgs e)
        {
            // Keeps only the latest change type as text, such as Created, Changed or Deleted; each
            // event overwrites the last.
            strFileStatus = e.ChangeType.ToString();
        }

        /// <summary>
        /// Renames reach this handler, but it leaves strFileStatus unchanged, so a rename is not
        /// recorded.
        /// </summary>
        public void OnRenamed(object source, RenamedEventArgs e)
        {
        }
    }


}
