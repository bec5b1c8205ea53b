/*
 * Records how far a backup session has got and prepares a resumed run, using fields that the rest
 * of the form keeps: the counters (Counter, intTotalFilesTransferred, lngTraTotOrigSize,
 * intErrorCount, lngTraErrOrigSize, lngTraTotPrepSize, objPrepSet), BackupSet_Info and Sch_Prop.
 * Two methods copy those counters as strings into INI files in gsClientPath. Three methods run
 * parameterised UPDATE statements on the BackupAudit and Schedule tables, either through OleDb or
 * through SqlClient. The OleDb paths retry on two lock-related error messages, and for a list of
 * serious messages they store the text in sScan_DBError and pass it to
 * WriteBackupErrorinSessioninfo. ResumeLast reloads schedule data, picks the next subfolder and
 * then sets the bPrepTmr and bTransTmr flags. Each method wraps its work in try/catch and logs
 * failures at LOG0 instead of rethrowing them.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Security;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region Private Methods

        /// <summary>
        /// Writes a snapshot of the session counters into the Session section of
        /// "%session$info.ini" in the client folder. A later call writes the same keys again with
        /// the values current at that moment.
        /// </summary>
        private void Update_BackupAudit_Ini()
        {
            log.WriteLog("Calling Update_BackupAudit_Ini()...", LOG3, SESSION_LOG, "");
            try
            {
                // If building the file object or any later write throws, the remaining keys are
                // skipped and the catch only logs the error.
                INIFile iniSess = new INIFile(AppendBS(this.gsClientPath) + "%session$info.ini");
                iniSess.IniWriteValue("Session", "FilesSelected", Counter.Files_Inserted.ToString());
                iniSess.IniWriteValue("Session", "BytesSelected", Counter.Bytes_Inserted.ToString());
                iniSess.IniWriteValue("Session", "FilesTransferred", intTotalFilesTransferred.ToString());
                iniSess.IniWriteValue("Session", "BytesTransferred", lngTraTotOrigSize.ToString());
                // FilesNotTransferred and BytesNotTransferred come from the error tallies
                // intErrorCount and lngTraErrOrigSize. They are not the difference between the
                // selected and transferred counts.
                iniSess.IniWriteValue("Session", "FilesNotTransferred", intErrorCount.ToString());
                iniSess.IniWriteValue("Session", "BytesNotTransferred", lngTraErrOrigSize.ToString());
                iniSess.IniWriteValue("Session", "FilesPrepared", objPrepSet.FilesPrepared.ToString());
                iniSess.IniWriteValue("Session", "BytesPrepared", objPrepSet.BA_BytesPrepared.ToString());
                // BytesNotPrepared is always written as an empty string, and ExcpCount and
                // WarnCount below are always written as "0", whatever the session produced.
                iniSess.IniWriteValue("Session", "BytesNotPrepared", "");
                // Both Comp keys take lngTraTotPrepSize, so CompBytesTransferred and
                // CompBytesPrepared always hold the same number.
                iniSess.IniWriteValue("Session", "CompBytesTransferred", lngTraTotPrepSize.ToString());
                iniSess.IniWriteValue("Session", "CompBytesPrepared", lngTraTotPrepSize.ToString());
                iniSess.IniWriteValue("Session", "ExcpCount", "0");
                iniSess.IniWriteValue("Session", "WarnCount", "0");
                iniSess.IniWriteValue("Session", "ScanCompleted", IsScanCompleted.ToString());
                iniSess.IniWriteValue("Session", "PrepCompleted", IsPrepCompleted.ToString());

                // Each target key is written only when its path is not empty and its enable flag
                // is set. For a disabled or blank target this method neither writes nor clears
                // that key.
                if (Sch_Prop.Copy2Disk_Path != "" && Sch_Prop.bCopy2Disk)
                {
                    // The value is the path passed through AppendBS, followed by Next_Extension
                    // with every "/" removed. For example, an extension of "ab/12" becomes "ab12".
                    iniSess.IniWriteValue("Session", "Copy-to-DiskTarget", AppendBS(Sch_Prop.Copy2Disk_Path) + BackupSet_Info.Next_Extension.ToString().Replace(("/"), ""));
                }
                if (Sch_Prop.LocalMirror_Path != "" && Sch_Prop.bLocalMirror)
                {
                    iniSess.IniWriteValue("Session", "LocalTarget", AppendBS(Sch_Prop.LocalMirror_Path) + BackupSet_Info.Next_Extension.ToString().Replace(("/"), ""));
                }
                if (Sch_Prop.CloudServices_Path != "" && Sch_Prop.bCloudService)
                {
                    iniSess.IniWriteValue("Session", "CloudTarget", AppendBS(Sch_Prop.CloudServices_Path) + BackupSet_Info.Next_Extension.ToString().Replace(("/"), ""));
                }

            }
            catch (Exception exp)
            {
                log.WriteLog("Error in Update_BackupAudit_Ini(). Err --- " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }


        /// <summary>
        /// Writes the same counters as Update_BackupAudit_Ini, but into BackupProgress.ini. It also
        /// writes the set's ID, name and extension, the caller's record ID and the two backup
        /// locations. It does not write the completion flags or the per-target paths.
        /// </summary>
        private void AppendFileSizetoIni(string sRCDID)
        {
            log.WriteLog("Calling AppendFileSizetoIni()...", LOG3, SESSION_LOG, "");
            try
            {
                INIFile iniProg = new INIFile(AppendBS(this.gsClientPath) + "BackupProgress.ini");
                iniProg.IniWriteValue("Session", "SetID", BackupSet_Info.SetNameID.ToString());
                iniProg.IniWriteValue("Session", "SetName", BackupSet_Info.BackupSetName.ToString());
                // The "/" is stripped the same way as in the session file's target paths, so Ext
                // matches the suffix written there.
                iniProg.IniWriteValue("Session", "Ext", BackupSet_Info.Next_Extension.Replace("/", ""));
                // A null sRCDID makes ToString throw; the catch logs it, and the keys after RcdID
                // are not written.
                iniProg.IniWriteValue("Session", "RcdID", sRCDID.ToString());
                iniProg.IniWriteValue("Session", "FilesSelected", Counter.Files_Inserted.ToString());
                iniProg.IniWriteValue("Session", "BytesSelected", Counter.Bytes_Inserted.ToString());
                iniProg.IniWriteValue("Session", "FilesTransferred", intTotalFilesTransferred.ToString());
                iniProg.IniWriteValue("Session", "BytesTransferred", lngTraTotOrigSize.ToString());
                iniProg.IniWriteValue("Session", "FilesNotTransferred", intErrorCount.ToString());
                iniProg.IniWriteValue("Session", "BytesNotTransferred", lngTraErrOrigSize.ToString());
                iniProg.IniWriteValue("Session", "FilesPrepared", objPrepSet.FilesPrepared.ToString());
                iniProg.IniWriteValue("Session", "BytesPrepared", objPrepSet.BA_BytesPrepared.ToString());
                iniProg.IniWriteValue("Session", "BytesNotPrepared", "");
                iniProg.IniWriteValue("Session", "CompBytesTransferred", lngTraTotPrepSize.ToString());
                iniProg.IniWriteValue("Session", "CompBytesPrepared", lngTraTotPrepSize.ToString());
                iniProg.IniWriteValue("Session", "BLocation", Sch_Prop.BackupLocation.ToString());
                iniProg.IniWriteValue("Session", "CloudBackupLocation", Sch_Prop.CloudBackupLocation.ToString());
                // As in the session file, the exception and warning counts are fixed at "0".
                iniProg.IniWriteValue("Session", "ExcpCount", "0");
                iniProg.IniWriteValue("Session", "WarnCount", "0");

            }
            catch (Exception exp)
            {
                log.WriteLog("Error in AppendFileSizetoIni(). Err --- " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// Sets Status to 4 on the audit rows of the current set and extension through OleDb,
        /// leaving rows whose Status is 6 unchanged. It retries the whole connect-and-update
        /// sequence on two lock-related messages.
        /// </summary>
        private void Scan_Update_BackupAudit_MDB()
        {
            log.WriteLog("Calling Scan_Update_BackupAudit_MDB()...", LOG3, SESSION_LOG, "T");

            // These are separate retry budgets: iCount counts retries after "placed in a state by
            // user" errors, and iCount1 counts retries after "currently locked" errors. They are
            // declared before the label so a goto keeps their values. For example, with
            // MDB_RETRY_COUNT of 3, one kind of error allows three retries, or four attempts in
            // all, and the two budgets add up when both messages occur.
            int iCount = 0;
            int iCount1 = 0;
            // Each goto back to this label starts over with a new connection. The finally and
            // using blocks run as the goto leaves them, so the previous connection is closed
            // first.
            Upd_MDB:
            try
            {
                using (OleDbConnection OdbCon = new OleDbConnection(DBConn.ConnectionString))
                {
                    string strSql = "";
                    strSql = "UPDATE [BackupAudit] SET [Status] = 4 WHERE Extension = @Extension And [SetNameID] = @SetNameID And [Status]  <> 6";
                    // Open sits outside the middle try, so a failure to open reaches only the
                    // outermost catch. That catch retries the "state by user" message but not the
                    // "currently locked" one.
                    OdbCon.Open();
                    try
                    {
                        using (OleDbCommand command = new OleDbCommand(strSql, OdbCon))
                        {
                            // OleDb binds parameters by position, not by name, so these calls must
                            // stay in the order that @Extension and @SetNameID appear in the SQL.
                            // A null Next_Extension is sent as an empty string and then matches
                            // only rows whose Extension is empty.
                            command.Parameters.AddWithValue("@Extension", (object)BackupSet_Info.Next_Extension ?? "");
                            command.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                            try
                            {
                                // The affected-row count is ignored; an update that matches zero
                                // rows is not treated as an error.
                                command.ExecuteNonQuery();
                            }
                            catch (Exception exp)
                            {
                                // Messages are lower-cased before matching, so the checks ignore
                                // case. Once iCount reaches MDB_RETRY_COUNT, the error is logged
                                // to BACKUP_LOG and falls through to the checks below.
                                if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iCount < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iCount = iCount + 1;
                                        goto Upd_MDB;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Scan_Update_BackupAudit_MDB(DB)) - " + exp.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                // Lock errors use their own counter, iCount1, so they do not use
                                // up the "state by user" budget above.
                                if (exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iCount1 < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iCount1 = iCount1 + 1;
                                        goto Upd_MDB;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Scan_Update_BackupAudit_MDB(DB)) - " + exp.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }


                                // This is reached only when no retry was taken. Because "currently
                                // locked" is in this list, a lock error is stored in sScan_DBError
                                // and the session info only after its retries run out. An
                                // exhausted "state by user" error is logged but not stored.
                                if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                      exp.Message.ToString().ToLower().Contains("unspecified error") ||
                                      exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = exp.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Error in Scan_Update_BackupAudit_MDB(). Err. : " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
                            }
                            command.Dispose();
                        }

                    }
                    catch (Exception ex)
                    {
                        // This catch gets exceptions from the try that the inner catch does not
                        // handle, such as those from building the command or adding parameters, or
                        // those thrown by the inner catch's own calls. It applies the same retry
                        // and recording rules.
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iCount < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iCount = iCount + 1;
                                goto Upd_MDB;
                            }
                            else
                            {
                                log.WriteLog("Excp(Scan_Update_BackupAudit_MDB(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iCount1 < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iCount1 = iCount1 + 1;
                                goto Upd_MDB;
                            }
                            else
                            {
                                log.WriteLog("Excp(Scan_Update_BackupAudit_MDB(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                      ex.Message.ToString().ToLower().Contains("unspecified error") ||
                                      ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                        log.WriteLog("Excp(Scan_Update_BackupAudit_MDB(command)). Err. : " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                    }
                    finally
                    {
                        // Close and Dispose run on every exit from the try, including a goto, so
                        // the next attempt never reuses this connection.
                        OdbCon.Close();
                        OdbCon.Dispose();

                    }
                }
            }
            catch (Exception exp)
            {
                // The outermost catch covers constructing and opening the connection. Here only
                // the "state by user" message is retried; a "currently locked" message is stored
                // through the list below without a retry.
                if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                {
                    if (iCount < MDB_RETRY_COUNT)
                    {
                        System.Threading.Thread.Sleep(MDB_DELAY);
                        iCount = iCount + 1;
                        goto Upd_MDB;
                    }
                    else
                    {
                        log.WriteLog("Excp(Scan_Update_BackupAudit_MDB(DB)) - " + exp.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }
                if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                  exp.Message.ToString().ToLower().Contains("unspecified error") ||
                  exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = exp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Error in Scan_Update_BackupAudit_MDB(). Err --- " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// SqlClient counterpart of Scan_Update_BackupAudit_MDB, with the same UPDATE and
        /// parameters but no retry loop. Every failure is only logged at LOG0 to the session log,
        /// and neither sScan_DBError nor the session info is updated.
        /// </summary>
        private void Scan_Update_BackupAudit_SQL()
        {
            log.WriteLog("Calling Scan_Update_BackupAudit_SQL()...", LOG3, SESSION_LOG, "T");
            try
            {
                using (SqlConnection objCon = new SqlConnection(DBConn.ConnectionString))
                {
                    string strSql = "";
                    strSql = "UPDATE [BackupAudit] SET [Status] = 4 WHERE Extension = @Extension And [SetNameID] = @SetNameID And [Status]  <> 6";
                    objCon.Open();
                    try
                    {
                        using (SqlCommand command = new SqlCommand(strSql, objCon))
                        {
                            // SqlClient binds parameters by name, so their order does not matter
                            // here. A null Next_Extension still becomes an empty string, as in the
                            // OleDb version.
                            command.Parameters.AddWithValue("@Extension", (object)BackupSet_Info.Next_Extension ?? "");
                            command.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                            try
                            {
                                command.ExecuteNonQuery();
                            }
                            catch (Exception exp)
                            {
                                log.WriteLog("Error in Scan_Update_BackupAudit_SQL(). Err. : " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
                            }
                            command.Dispose();
                        }

                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(Scan_Update_BackupAudit_SQL(command)). Ex. : " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                    }
                    finally
                    {
                        objCon.Close();
                        objCon.Dispose();

                    }
                }
            }
            catch (Exception exp)
            {
                log.WriteLog("Error in Scan_Update_BackupAudit_SQL(). Err --- " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// Stores sCntCTD and sBackupLocation in the Schedule row of the current set. It uses the
        /// OleDb path with retries when DB_Type is 0 and SqlClient otherwise, and null arguments
        /// are written as empty strings.
        /// </summary>
        private void Update_RunOnce_CTD(string sBackupLocation, string sCntCTD)
        {
            string sQry = "";
            log.WriteLog("Calling Update_RunOnce_CTD()...", LOG3, SESSION_LOG, "");

            try
            {
                sQry = "UPDATE [Schedule] SET [CntCTD] = @CntCTD, [BackupLocation] = @BackupLocation WHERE [SetNameID] = @SetNameID";

                // The query text holds only placeholders, so this log line never shows the values.
                // The same text is logged again at LOG0 with every failure.
                log.WriteLog("Update_RunOnce_CTD() query: " + sQry, LOG3, SESSION_LOG, "");
                // DB_Type 0 selects OleDb. Any other value skips this block and reaches the
                // SqlClient code after it.
                if (DBConn.DB_Type == 0)
                {
                    // The retry budgets are scoped to the OleDb branch and declared before the
                    // label, so a goto keeps their counts. They follow the same limits as in
                    // Scan_Update_BackupAudit_MDB.
                    int iCount = 0;
                    int iCount1 = 0;
                    // Open is inside the using but outside the try below. An Open failure is
                    // therefore not retried; it escapes to the method's outer catch, which only
                    // stores matching messages and logs them.
                    Upd_MDB:
                    using (OleDbConnection objCon = new OleDbConnection(DBConn.ConnectionString))
                    {
                        objCon.Open();
                        try
                        {
                            using (OleDbCommand objCmd = new OleDbCommand(sQry, objCon))
                            {
                                // OleDb matches these parameters by position, so the order CntCTD,
                                // BackupLocation, SetNameID must match the order of the
                                // placeholders in the SET and WHERE clauses.
                                objCmd.Parameters.AddWithValue("@CntCTD", (object)sCntCTD ?? "");
                                objCmd.Parameters.AddWithValue("@BackupLocation", (object)sBackupLocation ?? "");
                                objCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                try
                                {
                                    objCmd.ExecuteNonQuery();
                                }
                                catch (Exception exp)
                                {
                                    // The retry rules are the same as in the audit update: each
                                    // message has its own budget, and the goto closes this
                                    // connection through the using and finally before reopening.
                                    if (exp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iCount < MDB_RETRY_COUNT)
                                        {
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            iCount = iCount + 1;
                                            goto Upd_MDB;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Update_RunOnce_CTD(DB)) - " + exp.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    if (exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iCount1 < MDB_RETRY_COUNT)
                                        {
                                            System.Threading.Thread.Sleep(MDB_DELAY);
                                            iCount1 = iCount1 + 1;
                                            goto Upd_MDB;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Update_RunOnce_CTD(DB)) - " + exp.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    // A "currently locked" error reaches this check only after
                                    // iCount1 is used up. It is then stored in sScan_DBError and
                                    // the session info along with the other listed messages.
                                    if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                       exp.Message.ToString().ToLower().Contains("unspecified error") ||
                                       exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sScan_DBError = exp.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }
                                    log.WriteLog("Update_RunOnce_CTD() query: " + sQry, LOG0, SESSION_LOG, "");
                                    log.WriteLog("Excp(Update_RunOnce_CTD(ExecuteNonQuery)). Err --- " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
                                }
                                objCmd.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            // This catch gets exceptions from building the command or from the
                            // inner catch's own calls, and it repeats the same retry and recording
                            // rules.
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (iCount < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iCount = iCount + 1;
                                    goto Upd_MDB;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Update_RunOnce_CTD(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                if (iCount1 < MDB_RETRY_COUNT)
                                {
                                    System.Threading.Thread.Sleep(MDB_DELAY);
                                    iCount1 = iCount1 + 1;
                                    goto Upd_MDB;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Update_RunOnce_CTD(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                ex.Message.ToString().ToLower().Contains("unspecified error") ||
                                ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sScan_DBError = ex.Message.ToString();
                                WriteBackupErrorinSessioninfo(sScan_DBError);
                            }
                            log.WriteLog("Update_RunOnce_CTD() query: " + sQry, LOG0, SESSION_LOG, "");
                            log.WriteLog("Excp(Update_RunOnce_CTD(command)). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                        }
                        finally
                        {
                            objCon.Close();
                            objCon.Dispose();
                        }
                    }
                    // This return keeps the SqlClient block below from also running after an OleDb
                    // update.
                    return;
                }

                // On the SqlClient path there are no retries, and failures are only logged without
                // touching sScan_DBError.
                try
                {
                    using (SqlConnection objCon = new SqlConnection(DBConn.ConnectionString))
                    {
                        objCon.Open();
                        try
                        {
                            using (SqlCommand objCmd = new SqlCommand(sQry, objCon))
                            {
                                objCmd.Parameters.AddWithValue("@CntCTD", (object)sCntCTD ?? "");
                                objCmd.Parameters.AddWithValue("@BackupLocation", (object)sBackupLocation ?? "");
                                objCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                try
                                {
                                    objCmd.ExecuteNonQuery();

                                }
                                catch (Exception exp)
                                {
                                    log.WriteLog("Error in Update_RunOnce_CTD(). Err. : " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
                                    log.WriteLog("Update_RunOnce_CTD() query: " + sQry, LOG0, SESSION_LOG, "");
                                }
                                objCmd.Dispose();
                            }
                        }

                        catch (Exception ex)
                        {
                            log.WriteLog("Update_RunOnce_CTD() query: " + sQry, LOG0, SESSION_LOG, "");
                            log.WriteLog("Excp(Update_RunOnce_CTD(command)). Ex. : " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                        }
                        finally
                        {
                            objCon.Close();
                            objCon.Dispose();
                        }
                    }
                }
                catch (Exception exSql)
                {
                    log.WriteLog("Update_RunOnce_CTD() query: " + sQry, LOG0, SESSION_LOG, "");
                    log.WriteLog("Error in Update_RunOnce_CTD(). Err --- " + exSql.Message.ToString(), LOG0, SESSION_LOG, "");
                }
            }
            catch (Exception exp)
            {
                // This catch is reached by OleDb connection or Open failures and by anything the
                // inner handlers let escape. Matching messages are still stored, but nothing here
                // retries.
                if (exp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                     exp.Message.ToString().ToLower().Contains("unspecified error") ||
                                     exp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = exp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Update_RunOnce_CTD() query: " + sQry, LOG0, SESSION_LOG, "");
                log.WriteLog("Excp(Update_RunOnce_CTD()). Err --- " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// Prepares state for resuming. It clears Incremental_FirstTime, reloads schedule data and
        /// picks the next subfolder with the lookup that matches the database kind, and only then
        /// sets bPrepTmr and bTransTmr.
        /// </summary>
        private void ResumeLast()
        {
            log.WriteLog("Calling ResumeLast()...", LOG3, SESSION_LOG, "T");
            try
            {
                BackupSet_Info.Incremental_FirstTime = false;
                get_Schedule_Info();
                // IsSQLTempDatabase chooses between the two subfolder lookups, and exactly one of
                // them runs.
                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                {
                    get_Next_SubFolder_For_ResumeLast_SQLTemp();
                }
                else
                {
                    get_Next_SubFolder_For_ResumeLast();
                }
                // These flags are set only if every call above returned without throwing. After an
                // exception they keep their previous values, and the error is only logged.
                bPrepTmr = true;
                bTransTmr = true;
            }
            catch (Exception exp)
            {
                log.WriteLog("Error in ResumeLast(). Err --- " + exp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        #endregion

    }
}
