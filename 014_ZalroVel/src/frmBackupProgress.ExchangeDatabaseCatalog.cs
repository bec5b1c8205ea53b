/*
 * Records one Exchange database-level file as a catalog row for the current backup set, either in
 * a transaction database reached through OLE DB or in a rotating SQL Server temp table. It also
 * zips an Active Directory backup and catalogs the zip. Both catalog methods follow the same path:
 * stop on cancel or a reached quota, roll over to a new database or table at set record counts,
 * advance the sub-folder every intScanSize files, build the parameters, insert, and only then
 * raise Counter.Files_Inserted and Counter.Bytes_Inserted. Errors are never rethrown. Resource,
 * unspecified and lock messages go to sScan_DBError and session info, and only the OLE DB method
 * retries.
 */
using System;
using System.Globalization;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// Writes the row to the database named by DBConn.ConnString_TransDB. The open, build and
        /// insert steps sit inside a while(true) loop so that two recognised error messages can
        /// retry through continue. Every other outcome leaves the loop through a break or through
        /// the outer catch. Nothing is returned, so the caller sees success only as
        /// Counter.Files_Inserted growing by one.
        /// </summary>
        private void Append_Catalog_ExchangeServer_DatabaseLevel_Plugin(string sExchVssFilePath, long lngFileSize, string sDepFolder, string sFullBackupStamp, System.DateTime dtModifiedDate, System.DateTime dtCreatedDate)
        {
            var objSQLPlugin = new SQLPlugin();
            try
            {
                // The status test is case-insensitive through ToUpper. A cancel or a reached
                // session quota returns before any database work, so neither counter moves.
                if ((sBackupProgressStatus.ToUpper() == "CANCEL") ||
                    (bSessionQuotaLimitReached == true))
                    return;

                log.WriteLog("Calling Append_Catalog_ExchangeServer_Plugin()...", LOG3, SESSION_LOG, "S");

                #region "TransDBCreation"

                // Picks when gen_Trans_DB starts a new transaction database. It runs when none
                // exists yet, then at combined counts of 100, 600, 1600, 6600 and 11600, then
                // every iTrans_DB_Rec_Count records past 11600. The databases therefore hold 100,
                // 500, 1000, 5000 and 5000 rows, then iTrans_DB_Rec_Count each. With
                // iTrans_DB_Rec_Count 5000, later rollovers happen at 16600, 21600 and so on. The
                // count includes Files_Inserted_Excp, so files counted as exceptions still move
                // the rollover forward. The iTrans_DB_Rec_Count > 0 guard keeps the last modulo
                // from dividing by zero.
                if (iTrans_DB_Count == 0)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 100)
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
                    gen_Trans_DB();
                }
                #endregion

                // Thirty columns and thirty parameters. OLE DB binds parameters by position rather
                // than by name, so the AddWithValue calls below must stay in the same order as
                // this VALUES list.
                string strQuery = @"INSERT INTO [Catalog]([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID,  SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID)  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID,  @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";


                // There are two independent retry budgets, one per recognised error message. They
                // are shared by all three catch levels and start at zero on each call, so one call
                // can sleep at most twice MDB_RETRY_COUNT times.
                int iMDBRetryCounter = 0;
                int iMDBLockRetryCounter = 0;
                while (true)
                {
                    // A fresh connection is opened on every pass of the loop, so a retry
                    // reconnects instead of reusing a connection that just failed.
                    using (System.Data.OleDb.OleDbConnection dbConnection = new System.Data.OleDb.OleDbConnection(DBConn.ConnString_TransDB))
                    {

                        // Open sits before the try that holds the retry catches. A failure to open
                        // therefore goes straight to the method's outer catch, with no retry.
                        dbConnection.Open();

                        try
                        {
                            // The command and its parameter list are rebuilt on each pass, so
                            // values added during a failed attempt are not carried into the retry.
                            using (System.Data.OleDb.OleDbCommand dbCommand = new System.Data.OleDb.OleDbCommand(strQuery, dbConnection))
                            {
                                try
                                {
                                    #region Increment Folder
                                    // The intScanSize > 0 guard keeps the modulo from dividing by
                                    // zero. The first multiple reached only advances intIncCount;
                                    // IncrementFolder runs on later multiples once intIncCount is
                                    // above 0. With intScanSize 1000 and intIncCount starting at
                                    // 0, the count goes to 1 at 0 files; at 1000 files the folder
                                    // is incremented and the count goes to 2. This block runs
                                    // before Next_SubFolder is read for @SubFolder,
                                    // so any change IncrementFolder makes applies to this record.
                                    if (intScanSize > 0 && Counter.Files_Inserted % intScanSize == 0)
                                    {
                                        if (Counter.Files_Inserted != 0)
                                        {
                                            if (intIncCount > 0)
                                            {
                                                IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                            }
                                            intIncCount++;
                                        }
                                        else
                                        {
                                            intIncCount++;
                                        }
                                    }
                                    #endregion

                                    // The date is passed as text from ToString(), so its layout
                                    // follows the current culture.
                                    dbCommand.Parameters.AddWithValue("@DateStamp", dtCreatedDate.ToString());
                                    dbCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    dbCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    // @File stores the path upper-cased, while @Filename keeps it
                                    // exactly as passed in.
                                    dbCommand.Parameters.AddWithValue("@File", sExchVssFilePath.ToUpper());
                                    
                                    dbCommand.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());     //Attributes is populated with password only valid for encryption
                                    dbCommand.Parameters.AddWithValue("@Filename", sExchVssFilePath);

                                    try
                                    {
                                        var objGenerateStoreName = new GenerateStoreName();
                                        // The store name is built with Counter.Files_Inserted + 1,
                                        // the ordinal this row will have once inserted. After 41
                                        // successful inserts, both StoreNameCreate and
                                        // ScanEngine.FileCount receive 42.
                                        var Storename = objGenerateStoreName.StoreNameCreate(sExchVssFilePath, BackupSet_Info.Next_Extension.ToUpper(), (Counter.Files_Inserted + 1), BackupSet_Info.BackupType, 0, "Exchange Server-Database Level");

                                        // These static ScanEngine fields are set before the
                                        // insert, so they change even when ExecuteNonQuery later
                                        // fails.
                                        ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "Exchange Server-Database Level";
                                        ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                        ScanLibrary.ScanEngine.SplgnType = 0; //For Differential/Incremental only;
                                        ScanLibrary.ScanEngine.FileCount = (Counter.Files_Inserted + 1);

                                        dbCommand.Parameters.AddWithValue("@StoreName", Storename);
                                        dbCommand.Parameters.AddWithValue("@LongPathID", 0);
                                        dbCommand.Parameters.AddWithValue("@OrigSize", lngFileSize);
                                        dbCommand.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                        dbCommand.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                        try
                                        {                                           
                                            // A modified date later than dateMax is replaced with
                                            // the current time. The file's last write time is then
                                            // set to match, as a best effort; a failure there is
                                            // swallowed and the replaced date is still stored.
                                            if (dtModifiedDate > dateMax)
                                            {
                                                dtModifiedDate = System.DateTime.Now;

                                                try
                                                {
                                                    System.IO.File.SetLastWriteTime(sExchVssFilePath, dtModifiedDate);
                                                }
                                                catch { }
                                            }
                                        }
                                        catch (Exception ex) { }

                                        // The stored text uses the current culture's date layout,
                                        // the same as @DateStamp.
                                        dbCommand.Parameters.AddWithValue("@ModifiedDate", dtModifiedDate.ToString());

                                        dbCommand.Parameters.AddWithValue("@Plugin", "Exchange Server-Database Level");
                                        dbCommand.Parameters.AddWithValue("@DependentFolder", sDepFolder);

                                        // A null stamp becomes an empty string, so the value
                                        // passed to @DependentSN is always a string.
                                        if (string.IsNullOrEmpty(sFullBackupStamp))
                                        {
                                            sFullBackupStamp = "";
                                        }
                                        // The comparison is exact and case-sensitive. The stamp is
                                        // stored only when sDepFolder equals "Full"; "full" or any
                                        // other value stores an empty string.
                                        if (sDepFolder == "Full")
                                        {
                                            dbCommand.Parameters.AddWithValue("@DependentSN", sFullBackupStamp); //in differential/incremental dependent SN will not be blank
                                        }
                                        else
                                        {
                                            dbCommand.Parameters.AddWithValue("@DependentSN", "");              // in full backup dependent SN will be blank
                                        }

                                        // The fields from here to @PatchResult get fixed values
                                        // that do not depend on the file or settings.
                                        dbCommand.Parameters.AddWithValue("@ProcessStage", "0");
                                        dbCommand.Parameters.AddWithValue("@LPathID", 0);
                                        dbCommand.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                        dbCommand.Parameters.AddWithValue("@Patch", 0);
                                        dbCommand.Parameters.AddWithValue("@PatchName", " ");
                                        dbCommand.Parameters.AddWithValue("@FullPFolder", "Full");
                                        dbCommand.Parameters.AddWithValue("@StoreMethod", 1);
                                        dbCommand.Parameters.AddWithValue("@PatchResult", 0);

                                        // @DrateRelModule becomes 1 or 0 from the OverrideDrateRel
                                        // flag.
                                        if (BackupSetUp_INI_Info.OverrideDrateRel == true)
                                            dbCommand.Parameters.AddWithValue("@DrateRelModule", 1);
                                        else
                                            dbCommand.Parameters.AddWithValue("@DrateRelModule", 0);

                                        try
                                        {
                                            // @Split becomes 1 only when OverrideSplit is on, the
                                            // path is non-empty, the file exists and its on-disk
                                            // length is at least SplitSizeBytes. With
                                            // SplitSizeBytes at 4 GiB, a 5 GiB file gives 1 and a
                                            // 3 GiB file gives 0. This reads the live file length,
                                            // not lngFileSize.
                                            if (BackupSetUp_INI_Info.OverrideSplit == true)
                                            {
                                                if (!string.IsNullOrEmpty(sExchVssFilePath))
                                                {
                                                    var fileinfo = new Delimon.Win32.IO.FileInfo(sExchVssFilePath);
                                                    if (fileinfo.Exists)
                                                    {
                                                        if (fileinfo.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        {
                                                            dbCommand.Parameters.AddWithValue("@Split", 1);
                                                        }
                                                        else
                                                        {
                                                            dbCommand.Parameters.AddWithValue("@Split", 0);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    dbCommand.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                                dbCommand.Parameters.AddWithValue("@Split", 0);
                                        }
                                        catch (Exception ex)
                                        {
                                            // If reading the file info throws, the failure is
                                            // logged to the session log and @Split falls back to
                                            // 0.
                                            log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(Split)) - " + ex.Message, LOG0, SESSION_LOG, "S");
                                            dbCommand.Parameters.AddWithValue("@Split", 0);
                                        }

                                        dbCommand.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                        dbCommand.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                        dbCommand.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                        dbCommand.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                        dbCommand.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                        // The counters move only after the insert succeeds.
                                        // Bytes_Inserted grows by the caller's lngFileSize, not by
                                        // the length read for the split test.
                                        dbCommand.ExecuteNonQuery();
                                        Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                        Counter.Bytes_Inserted = Counter.Bytes_Inserted + lngFileSize;

                                        log.WriteLog("FILE SELECTED: " + sExchVssFilePath + "  -  (Orig.Size: " + lngFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                    }
                                    #region "catch"
                                    catch (Exception ex)
                                    {
                                        // A match here sleeps MDB_DELAY and continues the while
                                        // loop. The continue still runs the using disposals and
                                        // the connection's finally before the next pass. Once the
                                        // budget is used up, the full exception is logged and the
                                        // code falls through to the checks below.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iMDBRetryCounter < MDB_RETRY_COUNT)
                                            {
                                                System.Threading.Thread.Sleep(MDB_DELAY);
                                                iMDBRetryCounter = iMDBRetryCounter + 1;
                                                continue;
                                            }

                                            log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }

                                        // Lock errors get the same sleep-and-retry treatment on
                                        // their own counter. After the budget runs out, the
                                        // message also matches the check below, so it is written
                                        // to session info.
                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iMDBLockRetryCounter < MDB_RETRY_COUNT)
                                            {
                                                System.Threading.Thread.Sleep(MDB_DELAY);
                                                iMDBLockRetryCounter = iMDBLockRetryCounter + 1;
                                                continue;
                                            }

                                            log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                        // Only these three message kinds are copied into
                                        // sScan_DBError and passed to
                                        // WriteBackupErrorinSessioninfo. Every error reaching this
                                        // point is still logged.
                                        if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                            (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                            (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                                        {
                                            sScan_DBError = ex.Message.ToString();
                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }

                                        log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                    #endregion

                                    // Explicit disposal before the using block ends. The using
                                    // statement disposes the command again on exit.
                                    dbCommand.Dispose();
                                }
                                #region "Catch"
                                catch (Exception ex)
                                {
                                    // Catches failures in the steps before the inner try: the
                                    // folder increment and the first six parameters. It applies
                                    // the same retry budgets and reporting as the inner catch.
                                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iMDBRetryCounter < MDB_RETRY_COUNT)
                                        {
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            iMDBRetryCounter = iMDBRetryCounter + 1;
                                            continue;
                                        }

                                        log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }

                                    if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iMDBLockRetryCounter < MDB_RETRY_COUNT)
                                        {
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            iMDBLockRetryCounter = iMDBLockRetryCounter + 1;
                                            continue;
                                        }

                                        log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                    if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                                  (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                                  (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                                    {
                                        sScan_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }

                                    log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                #endregion
                            }

                            // Reached after success or after any error that was not retried at the
                            // command level. It leaves the while loop, and the finally still
                            // closes the connection.
                            break;
                        }
                        #region "Catch"
                        catch (Exception ex)
                        {
                            // Catches failures in creating the command. Retries use the same
                            // counters. Unlike the inner levels, an error that is not retried here
                            // is recorded in session info when it matches, but is not written to
                            // the backup log.
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (iMDBRetryCounter < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iMDBRetryCounter = iMDBRetryCounter + 1;
                                    continue;
                                }

                                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }

                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (iMDBLockRetryCounter < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iMDBLockRetryCounter = iMDBLockRetryCounter + 1;
                                    continue;
                                }

                                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                  (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                  (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                            {
                                sScan_DBError = ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(sScan_DBError);
                            }
                        }
                        #endregion
                        finally
                        {
                            // This runs on every pass, including passes ended by continue, so each
                            // retry starts with the previous connection closed.
                            dbConnection.Close();
                            dbConnection.Dispose();
                        }
                    }

                    // Reached when the connection-level catch falls through without continuing,
                    // which ends the loop.
                    break;
                }
            }
            #region "Catch"
            catch (Exception ex)
            {

                // Catches anything thrown outside the retry levels, such as a failed Open or a
                // failed gen_Trans_DB. It records the error once, without retrying.
                if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                    (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                    (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }

                log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
            #endregion
        }

        /// <summary>
        /// Writes the same catalog row into a SQL Server temp database table whose name is built
        /// from counters. The row adds three extra flag columns. There is no retry loop: each call
        /// makes one attempt, and failures are only recorded and logged.
        /// </summary>
        private void Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB(string sExchVssFilePath, long lngFileSize, string sDepFolder, string sFullBackupStamp, System.DateTime dtModifiedDate, System.DateTime dtCreatedDate)
        {
            var objSQLPlugin = new SQLPlugin();
            try
            {
                if ((sBackupProgressStatus.ToUpper() == "CANCEL") ||
                    (bSessionQuotaLimitReached == true))
                    return;

                log.WriteLog("Calling Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB()...", LOG3, SESSION_LOG, "S");

                // Called on every row, before the rollover checks and before
                // DBConn.SQL_TempDB_ConnString is read to open the connection.
                SQL_TempDB_ConnectionString();

                #region "TempDBCreation"

                // Both counters at zero means no temp table exists yet, so the first one is added.
                // At combined counts of 500, 1500 and 6500, Update_BTemp_Table runs on the current
                // table before a new one is added. The tables then hold 500, 1000 and 5000 rows,
                // and each iScan_Rec_Per_Batch value matches the size of the table just started.
                // Past 6500 a new table starts every SQL_TempDB_MaxRecordsCountPerTable rows; with
                // 10000 that is at 16500, 26500 and so on. The > 0 guard prevents a zero divisor.
                if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)
                {
                    // The "PD" markers in the session log show which rollover branch ran; 7 marks
                    // the repeating branch.
                    log.WriteLog("PD = > 1", LOG3, SESSION_LOG, "S");
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 500;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 500)
                {
                    log.WriteLog("PD = > 2", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 1000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1500)
                {
                    log.WriteLog("PD = > 3", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 5000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6500)
                {
                    log.WriteLog("PD = > 4", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
                }                
                else if (DBConn.SQL_TempDB_MaxRecordsCountPerTable > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 6500 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 6500) % DBConn.SQL_TempDB_MaxRecordsCountPerTable == 0)
                {
                    // In the repeating branch, iScan_Rec_Per_Batch keeps the value set at 6500.
                    log.WriteLog("PD = > 7", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                }
                #endregion

                // The target is built from the counters read after any rollover above, so the row
                // lands in the table just created. With DBName D, DBCounter 1, TableName T and
                // TableCounter 3, the insert goes into D1.dbo.T3. SqlClient binds parameters by
                // name, so their order below does not affect binding.
                string strQuery = @"INSERT INTO " + DBConn.SQL_TempDB_DBName + DBConn.SQL_TempDB_DBCounter + @".dbo." + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + @"([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID,  SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID,  IsScan, IsPrep, IsTrans)  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID,  @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID,  @IsScan, @IsPrep, @IsTrans)";


                using (System.Data.SqlClient.SqlConnection dbConnection = new System.Data.SqlClient.SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    // Open sits outside the inner try, so a failure to connect is handled only by
                    // the method's outer catch.
                    dbConnection.Open();
                    try
                    {
                        using (System.Data.SqlClient.SqlCommand dbCommand = new System.Data.SqlClient.SqlCommand(strQuery, dbConnection))
                        {

                            try
                            {
                                #region Increment Folder
                                // Same sub-folder advance as in the OLE DB method. It runs before
                                // Next_SubFolder is read for @SubFolder.
                                if (intScanSize > 0 && Counter.Files_Inserted % intScanSize == 0)
                                {
                                    if (Counter.Files_Inserted != 0)
                                    {
                                        if (intIncCount > 0)
                                        {
                                            IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                            log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                        }
                                        intIncCount++;
                                    }
                                    else
                                    {
                                        intIncCount++;
                                    }
                                }
                                #endregion

                                dbCommand.Parameters.AddWithValue("@DateStamp", dtCreatedDate.ToString());
                                dbCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                dbCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                dbCommand.Parameters.AddWithValue("@File", sExchVssFilePath.ToUpper());
                                
                                dbCommand.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());     //Attributes is populated with password only valid for encryption
                                dbCommand.Parameters.AddWithValue("@Filename", sExchVssFilePath);

                                try
                                {
                                    var objGenerateStoreName = new GenerateStoreName();
                                    // The store name and ScanEngine.FileCount both use the ordinal
                                    // this row will have, Counter.Files_Inserted + 1.
                                    var Storename = objGenerateStoreName.StoreNameCreate(sExchVssFilePath, BackupSet_Info.Next_Extension.ToUpper(), (Counter.Files_Inserted + 1), BackupSet_Info.BackupType, 0, "Exchange Server-Database Level");

                                    ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                    ScanLibrary.ScanEngine.sBit_Backuptype = "Exchange Server-Database Level";
                                    ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                    ScanLibrary.ScanEngine.SplgnType = 0; //For Differential/Incremental only;
                                    ScanLibrary.ScanEngine.FileCount = (Counter.Files_Inserted + 1);                                   

                                    dbCommand.Parameters.AddWithValue("@StoreName", Storename);
                                    dbCommand.Parameters.AddWithValue("@LongPathID", 0);
                                    dbCommand.Parameters.AddWithValue("@OrigSize", lngFileSize);
                                    dbCommand.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    dbCommand.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                    try
                                    {
                                        // The same dateMax replacement applies: dates past it
                                        // become the current time, and the file's write time is
                                        // reset as a best effort.
                                        if (dtModifiedDate > dateMax)
                                        {
                                            dtModifiedDate = System.DateTime.Now;

                                            try
                                            {
                                                System.IO.File.SetLastWriteTime(sExchVssFilePath, dtModifiedDate);
                                            }
                                            catch { }
                                        }
                                    }
                                    catch (Exception ex) { }

                                    // Unlike the Access method, this uses a fixed pattern: month
                                    // first, then a 12-hour time with AM/PM, with the invariant
                                    // culture's separators and designator. @DateStamp still uses
                                    // plain ToString().
                                    dbCommand.Parameters.AddWithValue("@ModifiedDate", dtModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    dbCommand.Parameters.AddWithValue("@Plugin", "Exchange Server-Database Level");
                                    dbCommand.Parameters.AddWithValue("@DependentFolder", sDepFolder);

                                    if (string.IsNullOrEmpty(sFullBackupStamp))
                                    {
                                        sFullBackupStamp = "";
                                    }
                                    // The stamp is stored only when sDepFolder is exactly "Full";
                                    // otherwise an empty string is stored.
                                    if (sDepFolder == "Full")
                                    {
                                        dbCommand.Parameters.AddWithValue("@DependentSN", sFullBackupStamp); //in differential/incremental dependent SN will not be blank
                                    }
                                    else
                                    {
                                        dbCommand.Parameters.AddWithValue("@DependentSN", "");              // in full backup dependent SN will be blank
                                    }

                                    dbCommand.Parameters.AddWithValue("@ProcessStage", "0");
                                    dbCommand.Parameters.AddWithValue("@LPathID", 0);
                                    dbCommand.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    dbCommand.Parameters.AddWithValue("@Patch", 0);
                                    dbCommand.Parameters.AddWithValue("@PatchName", " ");
                                    dbCommand.Parameters.AddWithValue("@FullPFolder", "Full");
                                    dbCommand.Parameters.AddWithValue("@StoreMethod", 1);
                                    dbCommand.Parameters.AddWithValue("@PatchResult", 0);

                                    if (BackupSetUp_INI_Info.OverrideDrateRel == true)
                                        dbCommand.Parameters.AddWithValue("@DrateRelModule", 1);
                                    else
                                        dbCommand.Parameters.AddWithValue("@DrateRelModule", 0);

                                    try
                                    {
                                        // Same split rule: 1 only for an existing file whose
                                        // current length is at least SplitSizeBytes while
                                        // OverrideSplit is on.
                                        if (BackupSetUp_INI_Info.OverrideSplit == true)
                                        {
                                            if (!string.IsNullOrEmpty(sExchVssFilePath))
                                            {
                                                var fileinfo = new Delimon.Win32.IO.FileInfo(sExchVssFilePath);
                                                if (fileinfo.Exists)
                                                {
                                                    if (fileinfo.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                    {
                                                        dbCommand.Parameters.AddWithValue("@Split", 1);
                                                    }
                                                    else
                                                    {
                                                        dbCommand.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                dbCommand.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        else
                                            dbCommand.Parameters.AddWithValue("@Split", 0);
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB(Split)) - " + ex.Message, LOG0, SESSION_LOG, "S");
                                        dbCommand.Parameters.AddWithValue("@Split", 0);
                                    }

                                    dbCommand.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    dbCommand.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    dbCommand.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    dbCommand.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    dbCommand.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                    // Every new row gets IsScan 1, IsPrep 0 and IsTrans 0. The
                                    // Access table has no such columns.
                                    dbCommand.Parameters.AddWithValue("@IsScan", 1);
                                    dbCommand.Parameters.AddWithValue("@IsPrep", 0);
                                    dbCommand.Parameters.AddWithValue("@IsTrans", 0);


                                    // As in the OLE DB method, the counters rise only after a
                                    // successful insert. Bytes_Inserted adds lngFileSize.
                                    dbCommand.ExecuteNonQuery();
                                    Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                    Counter.Bytes_Inserted = Counter.Bytes_Inserted + lngFileSize;

                                    log.WriteLog("FILE SELECTED: " + sExchVssFilePath + "  -  (Orig.Size: " + lngFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                }
                                catch (Exception ex)
                                {
                                    // There is no retry for lock messages here. Matching errors
                                    // are recorded once, and all errors are logged at LOG3 to the
                                    // session log rather than the backup log.
                                    if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                        (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                        (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                                    {
                                        sScan_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }

                                    log.WriteLog("Excp(Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }

                                dbCommand.Dispose();
                            }
                            catch (Exception ex)
                            {
                                // Catches failures in the folder increment and the first
                                // parameters, with the same recording as the inner catch.
                                if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                              (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                              (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }

                                log.WriteLog("Excp(Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures in creating the command. Matching messages are
                        // recorded, but nothing is written to the log at this level.
                        if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                        (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                        (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                    }
                    finally
                    {
                        // Runs whether the insert succeeded or failed, before the using block
                        // disposes the connection again.
                        dbConnection.Close();
                        dbConnection.Dispose();
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches anything thrown outside the connection block, for example from
                // SQL_TempDB_ConnectionString, the rollover calls or Open.
                if ((ex.Message.ToString().ToLower().Contains("system resource exceeded")) ||
                                    (ex.Message.ToString().ToLower().Contains("unspecified error")) ||
                                    (ex.Message.ToString().ToLower().Contains("could not update; currently locked")))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }

                log.WriteLog("Excp(Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Runs ADBackup for this machine into the Active Directory temp folder, zips that folder
        /// to sFilepath, removes the folder and passes the zip to Append_Catalog_File_by_File.
        /// When ADBackup returns false or zipping fails, nothing is cataloged. Exceptions are
        /// logged, not thrown.
        /// </summary>
        private void Process_ActiveDirectory_Files(string sFilepath)
        {
            // The local machine name is the target passed to ADBackup.
            var machinename = System.Environment.MachineName;
            try
            {
                log.WriteLog("AD" + " - step 1", LOG0, SESSION_LOG, "");

                // The export folder lies under the backup set's Temp_Folder.
                String adFolder = AppendBS(BackupSet_Info.Temp_Folder) + "RBackup\\Active Directory";

                if (ADBackup(machinename, adFolder))
                {
                    log.WriteLog("AD" + " - step 2", LOG0, SESSION_LOG, "");
                    XceedZipLib.xcdError zipResult;
                    var zip = new XceedZipLib.XceedZip();
                    // Every file in adFolder and its subfolders is zipped. Entry paths are
                    // relative to adFolder because BasePath is set to it.
                    zip.ProcessSubfolders = true;
                    zip.BasePath = adFolder;
                    zip.FilesToProcess = "*";
                    zip.ZipFilename = sFilepath;
                    zip.License("YOUR-XCEED-ZIP-LICENSE-KEY");
                    zipResult = zip.Zip();

                    if (zipResult == XceedZipLib.xcdError.xcdNoError)
                    {
                        log.WriteLog("AD" + " - step 3", LOG0, SESSION_LOG, "");
                        // The export folder is deleted only after a successful zip. When zipping
                        // fails, the folder is left in place.
                        if (System.IO.Directory.Exists(adFolder))
                            System.IO.Directory.Delete(adFolder, true);

                        // Both plugin fields are set to "Full" before the catalog call and remain
                        // set afterward.
                        BackupSet_Info.PL_Dep_Folder = "Full";
                        BackupSet_Info.PL_Bkup_Type = "Full";
                        // The date, size and extension are read from the zip just written, not
                        // from the exported folder.
                        System.DateTime dtModifiedDate = System.IO.File.GetLastWriteTime(sFilepath);
                        long lngFileSize = new System.IO.FileInfo(sFilepath).Length;
                        string sExtension = new System.IO.FileInfo(sFilepath).Extension.ToString();
                        Append_Catalog_File_by_File(sFilepath, sExtension, lngFileSize, dtModifiedDate, "Active Directory", "", "");
                    }
                    else
                    {
                        log.WriteLog("AD" + " - step 4", LOG0, SESSION_LOG, "");
                        // The error text comes from the zip library's description of the returned
                        // xcdError code.
                        log.WriteLog(@"Error in creating zip files - Active Directory Backup. " + zip.GetErrorDescription(XceedZipLib.xcdValueType.xvtError, Convert.ToInt32(zipResult)).ToString(), LOG0, SESSION_LOG, "");
                        return;
                    }
                }
                else
                {
                    log.WriteLog("AD" + " - step 5", LOG0, SESSION_LOG, "");                 
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(Process_ActiveDirectory_Files) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        private bool Process_VMBackup_Files(string sFile)
        {
            bool retVM = false;
            try
            {
                if (BackupSet_Info.BackupSetName.ToLower() == "vmware")
                {

                }

                return retVM;
            }
            catch (Exception ex)
            {
            }

            return retVM;
        }
    }
}
