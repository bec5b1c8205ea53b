/*
 * Keeps the DBNames table of the temporary OLE DB database in step with the backup. It writes the
 * number of files inserted since the last update into the current database's row, reads rows back,
 * runs caller-supplied update queries, and deletes rows whose RecordsCount is zero along with the
 * matching file under DBConn.DBTempPath. UpdateCount_DBTemp and Check_ZeroCountRecords_DBTemp
 * build their SQL from shared state (Counter, DBConn, BackupSet_Info, BackupSetUp_INI_Info) and
 * pass reads and deletes to Select_DBTemp and DeleteRecord_DBTemp. Select_DBTemp_Prep reads the
 * separate prep database instead. Each query runs on a connection opened for it, and two error
 * messages are treated as transient, each retried up to MDB_RETRY_COUNT times with an MDB_DELAY
 * pause. Errors whose text mentions resources, an unspecified error or a lock are copied to
 * sScan_DBError and written to session info, and the catch blocks log and carry on rather than
 * rethrowing.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Threading;
using System.Resources;
using System.Linq;
using System.ServiceProcess;
using System.Management;


namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        #region"DB Processing" 
       /***********************************************************************************************************************
         * Function Name : UpdateCount_DBTemp 
         * Description : Updating RecordsCount in DBName file
         * *********************************************************************************************************************/
        private void UpdateCount_DBTemp()
        {
            // Declared ahead of the Retry label, so each jump back to Retry assigns a fresh
            // connection and command to the same variables.
            System.Data.OleDb.OleDbConnection odb;
            System.Data.OleDb.OleDbCommand odcm;
            // iRetry counts full restarts from Retry, and iRetry1 counts reruns of only the
            // command from Retry1. Both are set once per call and never reset, so across all the
            // catch blocks each kind of retry happens at most MDB_RETRY_COUNT times per call.
            int iRetry = 0;
            int iRetry1 = 0;

        // A jump to this label repeats everything: the SQL-database check, opening the connection,
        // computing the count and building the query.
        Retry:
            try
            {
                // Return if we are dealing with a SQL database...
                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                    return;

                log.WriteLog("Calling UpdateCount_DBTemp()..", LOG2, SESSION_LOG, "S");
                // This connection is closed and disposed in the finally that follows Retry1. If
                // Open throws, control goes to the outer catch, where the state-by-user message
                // can restart from Retry.
                odb = new System.Data.OleDb.OleDbConnection(DBConn.ConnString_DBTemp);
                odb.Open();
                long lngTmpCount = 0;
                string sTempQuerry = "";

                log.WriteLog("Calling UpdateCount_DBTemp().. Counter.Files_Inserted: " + Counter.Files_Inserted.ToString(), LOG2, SESSION_LOG, "S");
                log.WriteLog("Calling UpdateCount_DBTemp().. DBConn.DBTemp_SumRecordsCount: " + DBConn.DBTemp_SumRecordsCount.ToString(), LOG2, SESSION_LOG, "S");

                // DBTemp_SumRecordsCount holds Files_Inserted as of the last successful update, so
                // the difference is the number of files inserted since then. For example, 1500
                // inserted with a stored sum of 1200 gives 300, and with a stored sum of 0 the
                // count is the full 1500. If the stored sum exceeds Files_Inserted the count is
                // negative, and the branches that test for a count above zero treat it like zero.
                if (DBConn.DBTemp_SumRecordsCount == 0)
                {
                    lngTmpCount = Counter.Files_Inserted;
                }
                else
                {
                    lngTmpCount = Counter.Files_Inserted - DBConn.DBTemp_SumRecordsCount;
                }

                log.WriteLog("Calling UpdateCount_DBTemp().. lngCount: " + lngTmpCount.ToString(), LOG2, SESSION_LOG, "S");

                // The override flag is read once here, so every branch below sees the same value
                // for this call.
                bool tempOverrideSplit = BackupSetUp_INI_Info.OverrideSplit;
                // The name and extension go inside quoted SQL literals and have their quotes
                // doubled. SetNameID and the counts are concatenated without quotes.
                string sDBNameValue = EscapeDBTempValue(DBConn.DBTemp_CurrentDBName);
                string sExtensionValue = EscapeDBTempValue(BackupSet_Info.Next_Extension);
                
                
                // Three cases choose the query. The first is SD_Full with bReverseSplit and BMR.
                // The second is SD_Full with bReverseSplit but not BMR. The last covers every
                // other backup. All of them match the row on DBName, SetNameID and Extension.
                if ((BackupSet_Info.BackupType == BackupType.SD_Full) && (bReverseSplit) && (BackupSet_Info.BMR))
                {
                    // A positive count overwrites the row. Otherwise the extra RecordsCount = 0
                    // filter leaves a row that already holds a count untouched. For example, a
                    // count of 0 against a stored 250 matches no row.
                    if (lngTmpCount > 0)
                        sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + " WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                    else
                        sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + " WHERE RecordsCount = 0 AND DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                }
                else if ((BackupSet_Info.BackupType == BackupType.SD_Full) && (bReverseSplit))
                {
                    // For PType 1 or 2, the new count is added to the row's stored RecordsCount
                    // instead of replacing it. For example, a stored 400 plus a count of 100
                    // writes 500.
                    if ((BackupSet_Info.PType == 2) || (BackupSet_Info.PType == 1))
                    {
                        // Get the record count(via SELECT query) since this is a split diff case and then update the query below...
                        long lngRecCount = 0;
                        // This starts as the delta alone. If the SELECT fails, returns null or
                        // finds no row, the delta alone is what gets written.
                        lngRecCount = lngTmpCount;
                        DataTable dtDBName_Records_Select;
                        String temp_sQuery = "";
                        try
                        {
                            log.WriteLog("Calling Check_ZeroCountRecords_DBTemp(1)..", LOG3, SESSION_LOG, "S");
                            temp_sQuery = "SELECT [ID], [DBName], [RecordsCount] FROM [DBNames] WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                            log.WriteLog("UpdateCount_DBTemp() => sQuery : " + temp_sQuery, LOG0, BACKUP_LOG, "S");
                            // Select_DBTemp opens its own second connection to the same database
                            // while odb is still open.
                            dtDBName_Records_Select = Select_DBTemp(temp_sQuery);
                            if ((dtDBName_Records_Select != null) && (dtDBName_Records_Select.Rows.Count > 0))
                            {
                                // Get the RecordsCount...
                                try
                                {
                                    // Only the first matching row is read. A RecordsCount that
                                    // can't be converted is ignored, so lngRecCount keeps just the
                                    // delta.
                                    lngRecCount = lngRecCount + Convert.ToInt64(dtDBName_Records_Select.Rows[0]["RecordsCount"].ToString());
                                }
                                catch { }
                            }
                        }
                        catch { /* eat it */ }

                        // The same zero rule as the first case applies: a sum of zero or less only
                        // rewrites a row whose RecordsCount is already 0.
                        if (lngRecCount > 0)
                            sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngRecCount + " WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                        else
                            sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngRecCount + " WHERE RecordsCount = 0 AND DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                    }
                    else
                    {
                        // Outside PType 1 and 2, BMR with OverrideSplit writes only the count. BMR
                        // without it also sets [Status] to 2. Without BMR only the count is
                        // written.
                        if ((BackupSet_Info.BMR) && (tempOverrideSplit))
                            sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + " WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                        else if (BackupSet_Info.BMR)
                            sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + ", [Status] = 2 WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                        else
                            sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + " WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                    }
                }
                else
                {
                    // This is the same three-way choice as the non-PType branch above, applied to
                    // every backup that isn't SD_Full with bReverseSplit.
                    if ((BackupSet_Info.BMR) && (tempOverrideSplit))
                        sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + " WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                    else if (BackupSet_Info.BMR)
                        sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + ", [Status] = 2 WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                    else
                        sTempQuerry = "UPDATE [DBNames] SET RecordsCount = " + lngTmpCount + " WHERE DBName = '" + sDBNameValue + "' AND SetNameID = " + BackupSet_Info.SetNameID + " AND Extension = '" + sExtensionValue + "'";
                }

            // A jump to this label rebuilds the command from the same sTempQuerry; the count and
            // the query are not recomputed.
            Retry1:
                try
                {
                    log.WriteLog("Calling UpdateCount_DBTemp() query = " + sTempQuerry.ToString(), LOG3, SESSION_LOG, "S");
                    try
                    {
                        odcm = new System.Data.OleDb.OleDbCommand(sTempQuerry, odb);
                        try
                        {
                            // With no current database name the update is skipped and the stored
                            // sum is not advanced. The next call's delta then still includes these
                            // files.
                            if (!string.IsNullOrEmpty(DBConn.DBTemp_CurrentDBName))
                            {
                                odcm.ExecuteNonQuery();
                                log.WriteLog("DBName Updated - (" + DBConn.DBTemp_CurrentDBName + ", " + lngTmpCount + ")", LOG2, SESSION_LOG, "S");
                                // The baseline advances only after ExecuteNonQuery returns, so a
                                // failed update leaves the files to be counted again by the next
                                // call.
                                DBConn.DBTemp_SumRecordsCount = Counter.Files_Inserted;
                            }
                        }
                        catch (Exception e)
                        {
                            // A state-by-user message restarts from Retry, which reopens the
                            // connection and rebuilds the query. Once iRetry reaches
                            // MDB_RETRY_COUNT, the full exception is logged and the checks below
                            // still run.
                            if (e.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (iRetry < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iRetry = iRetry + 1;
                                    goto Retry;
                                }
                                else
                                {
                                    log.WriteLog("Excp(UpdateCount_DBTemp(DB)) - " + e.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }

                            // A lock message retries only the command. Once the retries run out,
                            // the lock text also matches the check below, so it is recorded in
                            // session info as well as logged.
                            if (e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (iRetry1 < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iRetry1 = iRetry1 + 1;
                                    goto Retry1;
                                }
                                else
                                {
                                    log.WriteLog("Excp(UpdateCount_DBTemp(DB)) - " + e.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }

                            // Only these three message texts are stored in sScan_DBError and
                            // passed to WriteBackupErrorinSessioninfo; any other error is only
                            // logged.
                            if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sScan_DBError = e.Message;
                                WriteBackupErrorinSessioninfo(sScan_DBError);
                            }

                            log.WriteLog("Excp(UpdateCount_DBTemp) => " + e.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                        // This runs after a successful update or after a handled failure, but not
                        // after a jump to a retry label.
                        odcm.Dispose();
                    }
                    catch (Exception myE1)
                    {
                        // This catch handles failures outside ExecuteNonQuery, such as building
                        // the command. It applies the same tests and shares the same retry
                        // counters.
                        if (myE1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry = iRetry + 1;
                                goto Retry;
                            }
                            else
                            {
                                log.WriteLog("Excp(UpdateCount_DBTemp(DB)) - " + myE1.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (myE1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry1 < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry1 = iRetry1 + 1;
                                goto Retry1;
                            }
                            else
                            {
                                log.WriteLog("Excp(UpdateCount_DBTemp(DB)) - " + myE1.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (myE1.Message.ToString().ToLower().Contains("system resource exceeded") || myE1.Message.ToString().ToLower().Contains("unspecified error") || myE1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = myE1.Message;
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }

                        log.WriteLog("Excp(UpdateCount_DBTemp(command)) => " + myE1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }
                finally
                {
                    // Close the odb connection
                    odb.Close();
                    // Close the odb connection			
                    odb.Dispose();
                }
            }
            catch (Exception myE)
            {
                // The outermost catch covers opening the connection and building the query. It has
                // no Retry1 path, so a lock message here is only recorded and logged.
                if (myE.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetry < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iRetry = iRetry + 1;
                        goto Retry;
                    }
                    else
                    {
                        log.WriteLog("Excp(UpdateCount_DBTemp(DB)) - " + myE.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }

                if (myE.Message.ToString().ToLower().Contains("system resource exceeded") || myE.Message.ToString().ToLower().Contains("unspecified error") || myE.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = myE.Message;
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }

                log.WriteLog("Excp(UpdateCount_DBTemp) => " + myE.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        } //--Update Count #End

        /***********************************************************************************************************************
         * Function Name : EscapeDBTempValue
         * Description : Doubles the single quotes of a value placed in a DB query
         * *********************************************************************************************************************/
        private static string EscapeDBTempValue(object value)
        {
            // Convert.ToString turns null into an empty string, so the result is never null. For
            // example, x'y becomes x''y, which Jet SQL reads back as x'y inside a quoted literal.
            return Convert.ToString(value).Replace("'", "''");
        }

        /***********************************************************************************************************************
         * Function Name : Select_DBTemp
         * Description : Select Query DB
         * *********************************************************************************************************************/
        private DataTable Select_DBTemp(String query)
        {
            // The DataSet is created before the Retry label, so every attempt, including a
            // restart, fills this same instance.
            DataSet ds = new DataSet();
            DataTable dtGetData = null;
            System.Data.OleDb.OleDbCommand odCommand = null;
            System.Data.OleDb.OleDbDataAdapter odDataAdapter = null;

            // These follow the same scheme as UpdateCount_DBTemp: iRetry counts restarts that
            // reopen the connection, and iRetry1 counts refills on the open connection.
            int iRetry = 0;
            int iRetry1 = 0;

        Retry:
            try
            {
                log.WriteLog("Calling Select_DBTemp()..", LOG3, SESSION_LOG, "P");
                log.WriteLog("Calling Select_DBTemp()..DBConn.ConnString_DBTemp = " + DBConn.ConnString_DBTemp.ToString(), LOG3, SESSION_LOG, "P");
                log.WriteLog("Calling Select_DBTemp()..query = " + query.ToString(), LOG3, SESSION_LOG, "P");
                // When a jump to Retry leaves this using block, the connection is disposed first,
                // and a new one is created on re-entry.
                using (System.Data.OleDb.OleDbConnection odb = new System.Data.OleDb.OleDbConnection(DBConn.ConnString_DBTemp))
                {
                    // A newly constructed connection isn't open yet, so this check always leads to
                    // Open here.
                    if (odb.State != System.Data.ConnectionState.Open)
                    {
                        odb.Open();
                    }
                // This label sits inside the using block, and the try below has no finally, so a
                // jump here keeps the same open connection and builds a new command and adapter.
                retry1:
                    odCommand = new System.Data.OleDb.OleDbCommand(query, odb);
                    odDataAdapter = new System.Data.OleDb.OleDbDataAdapter(odCommand);
                    try
                    {
                        // Fill loads the query result into ds as its first table. A SELECT that
                        // matches no row still yields a table with zero rows.
                        odDataAdapter.Fill(ds);
                    }
                    catch(Exception e1)
                    {
                        if (e1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry = iRetry + 1;
                                goto Retry;
                            }
                            else
                            {
                                log.WriteLog("Excp(Select_DBTemp(DB)) - " + e1.ToString(), LOG0, BACKUP_LOG, "P");
                            }
                        }
                        // Lock messages retry the Fill on the same connection. The other messages
                        // are recorded or logged, and execution then falls through with whatever
                        // ds holds.
                        if (e1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry1 < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry1 = iRetry1 + 1;
                                goto retry1;
                            }
                            else
                            {
                                log.WriteLog("Excp(Select_DBTemp(DB)) - " + e1.ToString(), LOG0, BACKUP_LOG, "P");
                            }
                        }
                        if (e1.Message.ToString().ToLower().Contains("system resource exceeded") || e1.Message.ToString().ToLower().Contains("unspecified error") || e1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = e1.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(Select_DBTemp) - 1 : " + e1.Message.ToString(), LOG0, SESSION_LOG, "P");
                    }

                    // These run after Fill whether it succeeded or was handled, because the catch
                    // above leaves the block only by a retry jump.
                    odCommand.Dispose();
                    odDataAdapter.Dispose();

                    odb.Close();
                    odb.Dispose();
                }

                try
                {
                    // Only the first table is returned. If Fill failed without a retry and
                    // produced no table, dtGetData stays null.
                    if ((ds != null) && (ds.Tables != null) && (ds.Tables.Count > 0))
                    {
                        dtGetData = ds.Tables[0];
                    }
                }
                catch (Exception myE2)
                {
                    // Failures while reading the table get the same message tests. A state-by-user
                    // match still restarts the whole read from Retry.
                    if (myE2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        if (iRetry < MDB_RETRY_COUNT)
                        {
                            System.Threading.Thread.Sleep(MDB_DELAY);
                            iRetry = iRetry + 1;
                            goto Retry;
                        }
                        else
                        {
                            log.WriteLog("Excp(Select_DBTemp(DB)) - " + myE2.ToString(), LOG0, BACKUP_LOG, "P");
                        }
                    }

                    if (myE2.Message.ToString().ToLower().Contains("system resource exceeded") || myE2.Message.ToString().ToLower().Contains("unspecified error") || myE2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sScan_DBError = myE2.Message.ToString();
                        WriteBackupErrorinSessioninfo(sScan_DBError);
                    }
                    log.WriteLog("Excp(GetData_MDB(ds)). Ex -- " + myE2.Message.ToString(), LOG0, SESSION_LOG, "P");
                    // Callers treat null as a failed read. Both UpdateCount_DBTemp and
                    // Check_ZeroCountRecords_DBTemp check for null before using rows.
                    dtGetData = null;
                }

                try
                {
                    // ds is disposed before its first table is returned; the caller receives that
                    // DataTable object.
                    ds.Dispose();
                }
                catch (Exception myE3)
                {
                    if (myE3.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        if (iRetry < MDB_RETRY_COUNT)
                        {
                            System.Threading.Thread.Sleep(MDB_DELAY);
                            iRetry = iRetry + 1;
                            goto Retry;
                        }
                        else
                        {
                            log.WriteLog("Excp(Select_DBTemp(DB)) - " + myE3.ToString(), LOG0, BACKUP_LOG, "P");
                        }
                    }

                    if (myE3.Message.ToString().ToLower().Contains("system resource exceeded") || myE3.Message.ToString().ToLower().Contains("unspecified error") || myE3.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sScan_DBError = myE3.Message.ToString();
                        WriteBackupErrorinSessioninfo(sScan_DBError);
                    }
                }

                // The result is a table, possibly with zero rows, on success, or null when no
                // table was produced.
                return dtGetData;
            }
            catch (Exception myE4)
            {
                // This outer catch covers creating or opening the connection and the logging
                // before it. It can restart from Retry but, unlike the Fill catch, has no
                // lock-retry path.
                if (myE4.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetry < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iRetry = iRetry + 1;
                        goto Retry;
                    }
                    else
                    {
                        log.WriteLog("Excp(Select_DBTemp(DB)) - " + myE4.ToString(), LOG0, BACKUP_LOG, "P");
                    }
                }

                if (myE4.Message.ToString().ToLower().Contains("system resource exceeded") || myE4.Message.ToString().ToLower().Contains("unspecified error") || myE4.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = myE4.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(Select_DBTemp) - 2 : " + myE4.Message.ToString(), LOG0, SESSION_LOG, "P");
                // On an unrecovered outer failure, the result is whatever was set before the
                // error, which is null unless the table had already been taken.
                return dtGetData;
            }
        }//---- Select Query #End

        /***********************************************************************************************************************
         * Function Name : Updates_DBTemp
         * Description : Update Query DB
         * *********************************************************************************************************************/
        private void Updates_DBTemp(String query)
        {
            // iRetry counts restarts that reopen the connection, and iRetry1 counts reruns of the
            // command on the same connection.
            int iRetry = 0;
            int iRetry1 = 0;
            // A jump from the catch blocks back to retry1 leaves the try, so the finally runs
            // first. The flag is set before that jump so the finally leaves the connection open
            // for the rerun. Once set it stays true, and the connection is then closed only when
            // the using block disposes it.
            bool bRetryCmd = false;

        Retry:
            try
            {
                log.WriteLog("Calling Updates_DBTemp()..", LOG3, SESSION_LOG, "P");
                using (System.Data.OleDb.OleDbConnection odb = new System.Data.OleDb.OleDbConnection(DBConn.ConnString_DBTemp))
                {
                    // If Open throws, the outermost catch handles it, and the state-by-user
                    // message can restart from Retry with a new connection.
                    odb.Open();
                retry1:
                    try
                    {
                        using (System.Data.OleDb.OleDbCommand myCmd = new System.Data.OleDb.OleDbCommand(query, odb))
                        {
                            try
                            {
                                // The number of affected rows is not checked. An UPDATE that
                                // matches nothing counts as success and is not logged.
                                myCmd.ExecuteNonQuery();
                            }
                            catch (Exception myE2)
                            {
                                // A state-by-user failure on the command restarts from Retry.
                                // Leaving the using block disposes this connection, and a new one
                                // is opened.
                                if (myE2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iRetry < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iRetry = iRetry + 1;
                                        goto Retry;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Updates_DBTemp(DB)) - " + myE2.ToString(), LOG0, BACKUP_LOG, "P");
                                    }
                                }

                                if (myE2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iRetry1 < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iRetry1 = iRetry1 + 1;
                                        bRetryCmd = true;
                                        goto retry1;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Updates_DBTemp(DB)) - " + myE2.ToString(), LOG0, BACKUP_LOG, "P");
                                    }
                                }

                                // As elsewhere, these messages are recorded for the session only
                                // once no retry is taken. A lock message gets here only after its
                                // retries are used up.
                                if (myE2.Message.ToString().ToLower().Contains("system resource exceeded") || myE2.Message.ToString().ToLower().Contains("unspecified error") || myE2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = myE2.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Excp(Updates_DBTemp) => " + myE2.Message.ToString(), LOG0, BACKUP_LOG, "P");
                            }
                        }
                    }
                    catch (Exception myE1)
                    {
                        // This catch handles failures outside ExecuteNonQuery, such as
                        // constructing the command, with the same tests and shared counters.
                        if (myE1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry = iRetry + 1;
                                goto Retry;
                            }
                            else
                            {
                                log.WriteLog("Excp(Updates_DBTemp(DB)) - " + myE1.ToString(), LOG0, BACKUP_LOG, "P");
                            }
                        }

                        if (myE1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry1 < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry1 = iRetry1 + 1;
                                bRetryCmd = true;
                                goto retry1;
                            }
                            else
                            {
                                log.WriteLog("Excp(Updates_DBTemp(DB)) - " + myE1.ToString(), LOG0, BACKUP_LOG, "P");
                            }
                        }

                        if (myE1.Message.ToString().ToLower().Contains("system resource exceeded") || myE1.Message.ToString().ToLower().Contains("unspecified error") || myE1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = myE1.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(Updates_DBTemp(command)) => " + myE1.Message.ToString(), LOG0, BACKUP_LOG, "P");
                    }
                    finally
                    {
                        // On a normal finish, or a failure with no retry pending, the connection
                        // is closed here, before the using block disposes it again.
                        if (!bRetryCmd)
                        {
                            odb.Close();
                            odb.Dispose();
                        }
                    }
                }
            }
            catch (Exception myE)
            {
                // The outermost catch handles a failed Open or errors from the handlers above. It
                // restarts only on the state-by-user message and never reruns just the command.
                if (myE.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetry < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iRetry = iRetry + 1;
                        goto Retry;
                    }
                    else
                    {
                        log.WriteLog("Excp(Updates_DBTemp(DB)) - " + myE.ToString(), LOG0, BACKUP_LOG, "P");
                    }
                }

                if (myE.Message.ToString().ToLower().Contains("system resource exceeded") || myE.Message.ToString().ToLower().Contains("unspecified error") || myE.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = myE.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(Updates_DBTemp) => " + myE.Message.ToString(), LOG0, BACKUP_LOG, "P");
            }
        } //--Update Query #End

        /***********************************************************************************************************************
         * Function Name : Select_DBTemp_Prep
         * Description : Select Query Prep DB
         * *********************************************************************************************************************/
        private DataTable Select_DBTemp_Prep(String query)
        {
            // This mirrors Select_DBTemp but reads the prep database. It creates one DataSet per
            // call, and every retry fills that same DataSet.
            DataSet ds = new DataSet();
            DataTable dtGetData = null;
            System.Data.OleDb.OleDbCommand odCommand;
            System.Data.OleDb.OleDbDataAdapter odDataAdapter;

            int iRetry = 0;
            int iRetry1 = 0;

        Retry:
            try
            {
                log.WriteLog("Calling Select_DBTemp_Prep()..", LOG3, SESSION_LOG, "");
                // This uses DBConn.ConnString_PrepDB instead of the DBTemp connection string. The
                // log calls here pass an empty final argument where the other methods pass "P" or
                // "S".
                using (System.Data.OleDb.OleDbConnection odb = new System.Data.OleDb.OleDbConnection(DBConn.ConnString_PrepDB))
                {
                    odb.Open();
                // A jump to this label stays inside the using block, so a lock retry refills on
                // the same open connection with a new command and adapter.
                retry1:
                    odCommand = new System.Data.OleDb.OleDbCommand(query, odb);
                    odDataAdapter = new System.Data.OleDb.OleDbDataAdapter(odCommand);
                    try
                    {
                        odDataAdapter.Fill(ds);
                    }
                    catch(Exception e1)
                    {
                        if (e1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry = iRetry + 1;
                                goto Retry;
                            }
                            else
                            {
                                log.WriteLog("Excp(Select_DBTemp_Prep(DB)) - " + e1.ToString(), LOG0, BACKUP_LOG, "");
                            }
                        }

                        // Lock messages retry the Fill up to MDB_RETRY_COUNT times. After that the
                        // failure is logged, and the caller gets null unless a table was already
                        // filled.
                        if (e1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry1 < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry1 = iRetry1 + 1;
                                goto retry1;
                            }
                            else
                            {
                                log.WriteLog("Excp(Select_DBTemp_Prep) - " + e1.ToString(), LOG0, BACKUP_LOG, "");
                            }
                        }

                        if (e1.Message.ToString().ToLower().Contains("system resource exceeded") || e1.Message.ToString().ToLower().Contains("unspecified error") || e1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = e1.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(Select_DBTemp_Prep) - " + e1.Message.ToString(), LOG0, SESSION_LOG, "");
                    }

                    odCommand.Dispose();
                    odDataAdapter.Dispose();

                    odb.Close();
                    odb.Dispose();
                }

                try
                {
                    // Only the first table of the result is returned, and null is returned when
                    // there is none.
                    if ((ds != null) && (ds.Tables != null) && (ds.Tables.Count > 0))
                    {
                        dtGetData = ds.Tables[0];
                    }
                }
                catch (Exception e2)
                {
                    if (e2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                    {
                        if (iRetry < MDB_RETRY_COUNT)
                        {
                            System.Threading.Thread.Sleep(MDB_DELAY);
                            iRetry = iRetry + 1;
                            goto Retry;
                        }
                        else
                        {
                            log.WriteLog("Excp(Select_DBTemp_Prep(DB)) - " + e2.ToString(), LOG0, BACKUP_LOG, "");
                        }
                    }

                    if (e2.Message.ToString().ToLower().Contains("system resource exceeded") || e2.Message.ToString().ToLower().Contains("unspecified error") || e2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sScan_DBError = e2.Message.ToString();
                        WriteBackupErrorinSessioninfo(sScan_DBError);
                    }
                    log.WriteLog("Excp(Select_DBTemp_Prep(dsData)). Ex -- " + e2.Message.ToString(), LOG0, SESSION_LOG, "");
                    dtGetData = null;
                }

                try
                {
                    ds.Dispose();
                }
                catch (Exception myE3)
                {
                    // Unlike Select_DBTemp, a failure while disposing ds here never triggers a
                    // retry; a matching message is only recorded.
                    if (myE3.Message.ToString().ToLower().Contains("system resource exceeded") || myE3.Message.ToString().ToLower().Contains("unspecified error") || myE3.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sScan_DBError = myE3.Message.ToString();
                        WriteBackupErrorinSessioninfo(sScan_DBError);
                    }
                }
                // The result is a table, possibly empty, or null on failure. The caller must check
                // for null before reading rows.
                return dtGetData;
            }
            catch (Exception myE4)
            {
                if (myE4.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetry < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iRetry = iRetry + 1;
                        goto Retry;
                    }
                    else
                    {
                        log.WriteLog("Excp(Select_DBTemp_Prep(DB)) - " + myE4.ToString(), LOG0, BACKUP_LOG, "");
                    }
                }

                if (myE4.Message.ToString().ToLower().Contains("system resource exceeded") || myE4.Message.ToString().ToLower().Contains("unspecified error") || myE4.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = myE4.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(Select_DBTemp_Prep) - " + myE4.Message.ToString(), LOG0, SESSION_LOG, "");
                return dtGetData;
            }
        } //--Select Query #End

        /***********************************************************************************************************************
         * Function Name : Check_ZeroCountRecords_DBTemp 
         * Description : Deleting unwanted records in DBName file
         * *********************************************************************************************************************/
        private void Check_ZeroCountRecords_DBTemp()
        {
            DataTable dtDBName_Records_Select;
            string sQuery = "";
            try
            {
                log.WriteLog("Calling Check_ZeroCountRecords_DBTemp(2)..", LOG3, SESSION_LOG, "S");
                // The query selects zero-count rows for every set and extension, not only the
                // current set's rows.
                sQuery = "SELECT [ID], [DBName] FROM [DBNames] WHERE RecordsCount = 0";
                dtDBName_Records_Select = Select_DBTemp(sQuery);
                // A null result means the SELECT failed. Nothing is deleted, and the failure was
                // already logged inside Select_DBTemp.
                if (dtDBName_Records_Select != null)
                {
                    int iRec = 0;
                    string sDBName = "";
                    if (dtDBName_Records_Select.Rows.Count > 0)
                    {
                        for (int iCnt = 0; iCnt < dtDBName_Records_Select.Rows.Count; iCnt++)
                        {
                            try
                            {
                                // A DBNull ID becomes 0 and the row is skipped. An ID above 32767
                                // makes the Int16 conversion throw, and the per-row catch then
                                // logs that row and continues with the next one.
                                iRec = Convert.ToInt16(dtDBName_Records_Select.Rows[iCnt]["ID"] == DBNull.Value ? 0 : Convert.ToInt16(dtDBName_Records_Select.Rows[iCnt]["ID"]));
                                iRec = Convert.ToInt16(iRec);
                                sDBName = Convert.ToString(dtDBName_Records_Select.Rows[iCnt]["DBName"] == DBNull.Value ? "" : Convert.ToString(dtDBName_Records_Select.Rows[iCnt]["DBName"]));
                                // Both the ID and the name must be present, because the DELETE
                                // matches on both and the name is also used as the file name to
                                // remove.
                                if ((iRec > 0) && (!string.IsNullOrEmpty(sDBName)))
                                {
                                    // Matching on the name and the ID together removes only this
                                    // row, even if another row has the same DBName.
                                    sQuery = "DELETE FROM [DBNames] WHERE [DBName] = '" + EscapeDBTempValue(sDBName) + "' AND [ID] = " + iRec;
                                    // DeleteRecord_DBTemp opens its own connection for each row,
                                    // so N zero-count rows cost N separate connections.
                                    DeleteRecord_DBTemp(sQuery, sDBName);
                                }
                            }
                            catch(Exception e2)
                            {
                                // A failure on one row is logged here and the loop moves on, so
                                // one bad row doesn't stop the remaining deletions.
                                if (e2.Message.ToString().ToLower().Contains("system resource exceeded") || e2.Message.ToString().ToLower().Contains("unspecified error") || e2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = e2.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Excp(Check_ZeroCountRecords_DBTemp) - " + e2.Message.ToString(), LOG0, SESSION_LOG, "S");
                            }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // This catch covers only failures outside the per-row loop body, such as a null
                // result being read or an exception thrown by the SELECT call itself.
                if (e1.Message.ToString().ToLower().Contains("system resource exceeded") || e1.Message.ToString().ToLower().Contains("unspecified error") || e1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = e1.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(Check_ZeroCountRecords_DBTemp) - " + e1.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }//---- Check Zero Count Records #End

        /***********************************************************************************************************************
         * Function Name : DeleteRecord_DBTemp
         * Description : Delete Query DB
         * *********************************************************************************************************************/
        private void DeleteRecord_DBTemp(String query, string sDBName)
        {
            // These follow the same retry scheme as Updates_DBTemp. bRetryCmd keeps the finally
            // from closing the connection when a lock error jumps back to retry1.
            int iRetry = 0;
            int iRetry1 = 0;
            bool bRetryCmd = false;

        Retry:
            try
            {
                log.WriteLog("Calling DeleteRecord_DBTemp()..", LOG3, SESSION_LOG, "S");
                using (System.Data.OleDb.OleDbConnection odb = new System.Data.OleDb.OleDbConnection(DBConn.ConnString_DBTemp))
                {
                    // If Open throws, the outermost catch handles it, and only the state-by-user
                    // message restarts from Retry.
                    odb.Open();
                retry1:
                    try
                    {
                        using (System.Data.OleDb.OleDbCommand oleAdapCmd = new System.Data.OleDb.OleDbCommand(query, odb))
                        {
                            log.WriteLog("Query - " + query, LOG3, SESSION_LOG, "S");
                            // The file is deleted only when the DELETE removed at least one row. A
                            // row already gone leaves any file in place.
                            if (oleAdapCmd.ExecuteNonQuery() > 0)
                            {
                                // The path is DBConn.DBTempPath passed through AppendBS with
                                // sDBName appended, and a missing file is skipped without error.
                                if ((File.Exists(AppendBS(DBConn.DBTempPath) + sDBName)))
                                {
                                    // If File.Delete throws, for example because the file is in
                                    // use, the row is already deleted. The catch below then logs
                                    // the error and applies the same message tests.
                                    File.Delete(AppendBS(DBConn.DBTempPath) + sDBName);
                                }
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        if (e1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry = iRetry + 1;
                                goto Retry;
                            }
                            else
                            {
                                log.WriteLog("Excp(DeleteRecord_DBTemp) - " + e1.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        // A lock retry reruns the same DELETE on the same connection. If an
                        // earlier attempt had in fact removed the row, the rerun affects 0 rows
                        // and the file is kept.
                        if (e1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry1 < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetry1 = iRetry1 + 1;
                                bRetryCmd = true;
                                goto retry1;
                            }
                            else
                            {
                                log.WriteLog("Excp(DeleteRecord_DBTemp) - " + e1.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (e1.Message.ToString().ToLower().Contains("system resource exceeded") || e1.Message.ToString().ToLower().Contains("unspecified error") || e1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = e1.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(DeleteRecord_DBTemp) => " + e1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                    finally
                    {
                        // Once a lock retry has set bRetryCmd, this close is skipped for the rest
                        // of the call, and the using block disposes the connection instead.
                        if (!bRetryCmd)
                        {
                            odb.Close();
                            odb.Dispose();
                        }

                    }
                }
            }
            catch (Exception myE)
            {
                // The outermost catch restarts from Retry only on the state-by-user message. Every
                // other failure is logged, and a matching message is recorded for the session.
                if (myE.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iRetry < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iRetry = iRetry + 1;
                        goto Retry;
                    }
                    else
                    {
                        log.WriteLog("Excp(DeleteRecord_DBTemp) - " + myE.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }

                if (myE.Message.ToString().ToLower().Contains("system resource exceeded") || myE.Message.ToString().ToLower().Contains("unspecified error") || myE.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = myE.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(DeleteRecord_DBTemp) => " + myE.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }//--Delete Record #End
        #endregion


    }
}
