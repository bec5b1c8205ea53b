/*
 * Prepares and reports one backup session. RCDProcess copies the backup set, schedule, database
 * and cached FTP settings onto a shared objTransfer, creates the local %session$info.ini when it
 * is missing, then connects over FTP to sync that file with the server. If the server reports an
 * earlier session to recover, its copy is downloaded, filled with counters from BackupProgress.ini
 * or the local BackupAudit row, and sent back; otherwise the local session file is uploaded and,
 * while intRCDID is 0, the server copy is pulled back to learn RcdID. Audit rows are written by
 * Update_BackupAudit_MDB when DBConn.DB_Type is 0 and by Update_BackupAudit_SQL for any other
 * type; both set BA_Status from the form's completion flags and run either a caller's UPDATE or
 * one built from the BA_* fields. Form fields such as isFBChecked, isFailedBackup, intRCDID and
 * IsScanCompleted carry state from one call to the next, and tmr_Progress is held off during the
 * FTP exchange.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Runs in two phases. The first configures objTransfer and writes the session file, and
        /// its failures are discarded. The second runs only if the session file exists: it talks to
        /// the server and updates BackupAudit. Every exception that reaches the outer catch is
        /// logged and re-enables tmr_Progress, so the timer is not left off.
        /// </summary>
        private void RCDProcess()
        {
            log.WriteLog("Calling RCDProcess()...", LOG3, SESSION_LOG, "");

            try
            {
                // The empty catch below swallows any exception in configuration or session-file
                // writing, so the properties assigned before the failing line stay set and the
                // rest stay as they were. Execution then goes on to the FTP phase regardless.
                try
                {
                    // objTransfer is created once and kept on the form. Every property below is
                    // reassigned on each call, except the ones set inside conditional blocks,
                    // which keep their earlier values when their condition is false.
                    if (objTransfer == null)
                    {
                        objTransfer = new VelreVel.TransferLibrary();
                    }
                    // Slashes are stripped from the extension, so "ab/12/" becomes "ab12". When
                    // Next_Extension is null, SubFolder is not touched and keeps whatever an
                    // earlier call set.
                    if (BackupSet_Info.Next_Extension != null)
                    {
                        objTransfer.SubFolder = BackupSet_Info.Next_Extension.Replace(@"/", @"");
                    }

                    // Database type, set id and the paths of the local mdb and the temporary
                    // transfer database are copied straight from the form's connection and
                    // backup-set state.
                    objTransfer.DBType = DBConn.DB_Type;
                    objTransfer.SetID = BackupSet_Info.SetNameID;
                    objTransfer.MDBPath = AppendBS(gsClientPath);
                    objTransfer.MDBName = @"backup.mdb";
                    objTransfer.SR_TempDBLocation = AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder);
                    objTransfer.SR_TempDBName = sT_TempDBName;
                    objTransfer.ST_DBTempConnString = DBConn.ConnString_DBTemp;
                    // The three SQL temp-database properties are set only when the ini flag is
                    // true. When it is false they are not cleared, so a reused objTransfer keeps
                    // the earlier values, IsSQLTempDatabase included.
                    if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                    {
                        objTransfer.IsSQLTempDatabase = BackupSetUp_INI_Info.IsSQLTempDatabase;
                        objTransfer.SqlTempDatabaseName = BackupSetUp_INI_Info.ST_SqlTempDatabaseName;
                        objTransfer.SqlTempTableName = BackupSetUp_INI_Info.ST_SqlTempTableName;
                    }

                    // Each destination's flag and path are copied as a pair from the schedule. The
                    // path is assigned even when its flag is false.
                    objTransfer.IsC2D = Sch_Prop.bCopy2Disk;
                    objTransfer.sC2DPath = sC2DPath;
                    objTransfer.IsCloudBackup = Sch_Prop.bCloudService;
                    objTransfer.sCloudPath = sCloudPath;
                    objTransfer.IsLocalBackup = Sch_Prop.bLocalMirror;
                    objTransfer.sLocalPath = sLocalPath;

                    objTransfer.IsServerBackup = Sch_Prop.bServer;
                    objTransfer.CatalogTemp = bCatalogTemp;

                    // DB_Type 1 is the only type that passes SQL Server login values to the
                    // transfer object. Further down, type 0 is handled as the mdb case and every
                    // other type as SQL.
                    if (DBConn.DB_Type == 1)
                    {
                        objTransfer.SQLServerName = gsSQLServerName;
                        objTransfer.SQLDBName = gsSQLDBName;
                        objTransfer.SQLUserName = gsSQLUserName;
                        objTransfer.SQLPassword = gsSQLPassword;
                    }
                    // FTP details are fetched once and cached in objFTPDetails. Only the first row
                    // is read. Every field except FTPPort goes through objTransfer.DecryptString
                    // before use, and gsTemPath gets a Cache\ subfolder appended to the row's
                    // TempPath.
                    if (objFTPDetails == null)
                    {
                        objFTPDetails = objTransfer.GetFTPDetails();
                    }
                    if (objFTPDetails != null && objFTPDetails.Rows.Count > 0)
                    {
                        objTransfer.serverURL = objTransfer.DecryptString(objFTPDetails.Rows[0]["ServerURL"].ToString());
                        objTransfer.ServerPort = objFTPDetails.Rows[0]["FTPPort"].ToString();
                        objTransfer.Username = objTransfer.DecryptString(objFTPDetails.Rows[0]["FTPLogin"].ToString());
                        objTransfer.Password = objTransfer.DecryptString(objFTPDetails.Rows[0]["FTPPassword"].ToString());
                        objTransfer.AccountGroup = objTransfer.DecryptString(objFTPDetails.Rows[0]["Authentication"].ToString());
                        gsTemPath = AppendBS(objFTPDetails.Rows[0]["TempPath"].ToString()) + @"Cache\";
                    }

                    // Convert.ToInt32 on a non-numeric string throws FormatException. This is
                    // caught by the silent catch of this phase, so none of the later properties,
                    // and no session file, would be set on that call. A null string yields 0.
                    objTransfer.LogLevel = Convert.ToInt32(gsLevel);
                    objTransfer.Version = RKey.SVERSION.ToString();
                    objTransfer.TempPathLocation = AppendBS(Preferences.TempPath) + @"Cache\";
                    objTransfer.SR_TemPath = AppendBS(Preferences.TempPath) + @"Cache\";
                    // Only the exact string "2" marks preparation as complete. Any other value,
                    // including null or " 2", gives false.
                    if (ST_PrepStatus == @"2")
                    {
                        objTransfer.isPrepCompleted = true;
                    }
                    else
                    {
                        objTransfer.isPrepCompleted = false;
                    }
                    objTransfer.FTPQueueLimit = RKey.QueueLimit;
                    // Type 2 is differential and type 4 is a draterel. Any other type sets both
                    // flags to false.
                    if (BackupSet_Info.BackupType == 2)
                    {
                        objTransfer.ST_IsDifferential = true;
                    }
                    else
                    {
                        objTransfer.ST_IsDifferential = false;
                    }
                    // Timeout has no fallback: a value that does not convert aborts the rest of
                    // this phase in the same way as LogLevel.
                    objTransfer.Timeout = Convert.ToInt32(sTimeout);
                    // Throttle is capped at 8388608. For example, "10000000" becomes 8388608 and
                    // "500000" stays 500000. An empty or non-numeric string, or one beyond the int
                    // range, throws and also lands on 8388608. A null string converts to 0 and is
                    // passed through as 0, and so are negative numbers.
                    try
                    {
                        if (Convert.ToInt32(sThrottle) > 8388608)
                        {
                            objTransfer.Throttle = 8388608;
                        }
                        else
                        {
                            objTransfer.Throttle = Convert.ToInt32(sThrottle);
                        }
                    }
                    catch (Exception)
                    {
                        objTransfer.Throttle = 8388608;
                    }

                    objTransfer.bUsePassive = UsePassive;

                    // Both the mdb and SQL connection-string fields get the same
                    // DBConn.ConnectionString; which one applies depends on DB_Type.
                    sConnString_AccessDB = DBConn.ConnectionString;
                    sConnString_SQLDB = DBConn.ConnectionString;

                    objTransfer.ST_LoginRcdID = Convert.ToString(sLoginRcdID);
                    objTransfer.ST_AltSerialNo = Convert.ToString(sAltSerialNo);

                    // Comparison ignores case and surrounding spaces. " TRUE " gives true; "yes",
                    // an empty string or null gives false.
                    if (string.IsNullOrEmpty(sOverrideHS))
                    {
                        objTransfer.bOverrideHS = false;
                    }
                    else
                    {
                        if (sOverrideHS.ToLower().Trim() == "true")
                        {
                            objTransfer.bOverrideHS = true;
                        }
                        else
                        {
                            objTransfer.bOverrideHS = false;
                        }
                    }

                    if (BackupSet_Info.BackupType == 4)
                    {
                        objTransfer.ST_DrateRel = true;
                    }
                    else
                    {
                        objTransfer.ST_DrateRel = false;
                    }

                    // FileSelection 0 turns on the archive-bit mode; any other selection value
                    // turns it off.
                    if (Sch_Prop.FileSelection == 0)
                    {
                        objTransfer.ST_ArchieveBit = true;
                    }
                    else
                    {
                        objTransfer.ST_ArchieveBit = false;
                    }

                    objTransfer.ST_PatchMode = Sch_Prop.PatchMode;

                    objTransfer.ST_VerifyEach = bVerifyEach;
                    objTransfer.ST_VerifyBaseFileinServer = bVerifyBaseFileinServer;
                    objTransfer.ST_VerifyFileinServer = bVerifyFileinServer;

                    objTransfer.ST_LOGFolder = RKey.LOGFolder;
                    objTransfer.FTPFileRetry = intFTPFileRetry;
                    objTransfer.ST_EnableTrace = bTraceLog;
                    objTransfer.bOverrideTransfer = bOverrideTransfer;
                    objTransfer.FTPFileRetryAfter = intFTPFileRetryTimeout;
                    objTransfer.ST_IntegrityMaxRetry = intIntegrityMaxRetry;
                    objTransfer.sCulturePath = strCultureLoc;
                    objTransfer.sCulture = RKey.strCulture;
                    // bNewExt is passed as the string "1" or an empty string, not as a boolean.
                    if (bNewExt)
                    {
                        objTransfer.ST_FileExt = @"1";
                    }
                    else
                    {
                        objTransfer.ST_FileExt = @"";
                    }

                    objTransfer.ST_DRATEREL_TEMPPATH = DRATEREL_TEMPPATH;
                    // BackupLogPath is only overwritten when the log writer has a path, so an
                    // empty path leaves the earlier value in place.
                    if (!string.IsNullOrEmpty(LogWriter.BACKUP_LOG_PATH))
                    {
                        objTransfer.BackupLogPath = LogWriter.BACKUP_LOG_PATH;
                    }

                    objTransfer.IsSPInsert = BackupSetUp_INI_Info.OverrideSPInsert;
                    objTransfer.ST_LogSize = RKey.LOG_SIZE;
                    objTransfer.ST_ProductName = RKey.ProductName.ToString().Trim();
                    objTransfer.ST_OverrideNGTransfer = DBConn.OverrideNGTransfer;
                    objTransfer.ST_OverrideNGTransfer = DBConn.OverrideNGTransfer;
                    objTransfer.IsSPInsert = BackupSetUp_INI_Info.OverrideSPInsert;
                    objTransfer.strNpLog = strNpLog;
                    objTransfer.ST_LogSize = RKey.LOG_SIZE;

                    // The session file is written only if it does not exist, so a file left by an
                    // earlier call or by the run a resume goes on with is reused unchanged, including
                    // its SessionStart (a fresh run's Start_Scan drops the last run's).
                    if (!File.Exists(AppendBS(gsClientPath) + @"%session$info.ini"))
                    {
                        string strRcdID = "";
                        // Every value is written under the Session section. Completed starts as
                        // False, Status as 3 and ConnCount as 1; later steps and the server side
                        // read these keys.
                        INIFile ExchConfigFile = new INIFile(AppendBS(gsClientPath) + @"%session$info.ini");
                        ExchConfigFile.IniWriteValue("Session", "Version", RKey.SVERSION.ToString());
                        ExchConfigFile.IniWriteValue("Session", "OFAStatus", "NotAvailable");
                        ExchConfigFile.IniWriteValue("Session", "AutoUpdate", strAutoUpdate.ToString());
                        ExchConfigFile.IniWriteValue("Session", "UpdateInfo", strUpdateInfo.ToString());
                        ExchConfigFile.IniWriteValue("Session", "ConnCount", "1");
                        ExchConfigFile.IniWriteValue("Session", "Completed", "False");
                        ExchConfigFile.IniWriteValue("Session", "SetID", BackupSet_Info.SetNameID.ToString());
                        ExchConfigFile.IniWriteValue("Session", "SetName", BackupSet_Info.BackupSetName.ToString());
                        // Ext uses the same slash-stripped form as SubFolder, or empty when
                        // Next_Extension is null. The recovery branch below compares this Ext with
                        // the one in BackupProgress.ini.
                        ExchConfigFile.IniWriteValue("Session", "Ext", (BackupSet_Info.Next_Extension ?? @"").Replace(@"/", @""));
                        ExchConfigFile.IniWriteValue("Session", "Status", "3");
                        ExchConfigFile.IniWriteValue("Session", "BackupType", BackupSet_Info.BackupType.ToString());
                        ExchConfigFile.IniWriteValue("Session", "Window", Sch_Prop.Window.ToString());

                        // SessionStart and ServerTime are both seeded from strSessionStart when
                        // the file is first created.
                        ExchConfigFile.IniWriteValue("Session", "SessionStart", strSessionStart.ToString());
                        ExchConfigFile.IniWriteValue("Session", "ServerTime", strSessionStart.ToString());

                        // strRcdID takes the login record id set above. When that id is empty, no
                        // RcdID key is written, and the upload and download below are what supply
                        // one.
                        if (!string.IsNullOrEmpty(objTransfer.ST_LoginRcdID))
                        {
                            strRcdID = objTransfer.ST_LoginRcdID;
                        }
                        Update_BackupAudit_Ini();
                        // AvgBps starts at 0 and PatchMDB at False for a newly created session
                        // file.
                        ExchConfigFile.IniWriteValue("Session", "AvgBps", "0");
                        ExchConfigFile.IniWriteValue("Session", "WindowsVersion", RKey.OSInfo.ToString());
                        ExchConfigFile.IniWriteValue("Session", "DBType", DBConn.DB_Type.ToString());
                        // SQLVersion is written only for DB_Type 1 and only when a version string
                        // is known; otherwise the key is absent.
                        if (DBConn.DB_Type == 1 && !string.IsNullOrEmpty(RKey.gSQLVersion))
                        {
                            ExchConfigFile.IniWriteValue("Session", "SQLVersion", RKey.gSQLVersion.ToString());
                        }
                        ExchConfigFile.IniWriteValue("Session", "PatchMDB", "False");

                        ExchConfigFile.IniWriteValue("Session", "BLocation", Sch_Prop.BackupLocation.ToString());
                        ExchConfigFile.IniWriteValue("Session", "CloudBackupLocation", Sch_Prop.CloudBackupLocation.ToString());
                        if (!string.IsNullOrEmpty(strRcdID))
                        {
                            ExchConfigFile.IniWriteValue("Session", "RcdID", strRcdID.ToString());
                        }
                    }
                }
                catch
                {
                }

                // The FTP phase needs the session file. If the phase above failed before creating
                // it, and none existed, the method skips straight to re-enabling the timer and the
                // optional log shrink.
                if (System.IO.File.Exists(AppendBS(gsClientPath) + @"%session$info.ini"))
                {
                    // The progress timer is paused while the FTP exchange and audit updates run.
                    // It is re-enabled after this block on the normal path and in the outer catch
                    // when an exception escapes.
                    tmr_Progress.Enabled = false;
                    if (objTransfer.ConnectFTP())
                    {
                        log.WriteLog("RCDProcess() --> ConnectFTP : true", LOG3, SESSION_LOG, "");
                        // Resume Last skips the server check and treats the session as not failed,
                        // so the normal upload path below runs.
                        if (IsResumeLast)
                        {
                            isFBChecked = true;
                            isFailedBackup = false;
                        }
                        // isFBChecked stays true after the first check, so later calls skip
                        // CheckSessionInfo and reuse the earlier isFailedBackup value.
                        if (!isFBChecked)
                        {
                            if (objTransfer.CheckSessionInfo(@"%session$info.ini"))
                            {
                                isFBChecked = true;
                                isFailedBackup = true;
                            }
                            else
                            {
                                isFBChecked = true;
                                isFailedBackup = false;
                            }
                        }

                        if (isFailedBackup)
                        {
                            // The server copy is pulled into temp.ini. If the download fails,
                            // isFailedBackup stays true, the normal branch below is skipped, and
                            // because isFBChecked is already true the next call retries recovery
                            // instead of checking again.
                            if (objTransfer.DownloadSessionInfo(@"%session$info.ini", AppendBS(gsClientPath) + @"temp.ini"))
                            {
                                var strRcdID = "";
                                var strPrevExt = "";
                                var strCurExt = "";
                                INIFile tempFile = new INIFile(AppendBS(gsClientPath) + @"temp.ini");
                                strRcdID = tempFile.IniReadValue("Session", "RcdID");
                                var valfromINI = tempFile.IniReadValue("Session", "Ext");

                                strCurExt = valfromINI;

                                // The recovered copy is reset to Completed False and given an
                                // Exception note before it is sent back.
                                tempFile.IniWriteValue("Session", "Completed", "False");
                                tempFile.IniWriteValue("Session", "Exception", "Session.Info updated upon recovery");

                                // copy the client's previous BackupProgress.ini counters to the temp ini
                                if (File.Exists(AppendBS(gsClientPath) + @"BackupProgress.ini"))
                                {
                                    INIFile BPFile = new INIFile(AppendBS(gsClientPath) + @"BackupProgress.ini");
                                    valfromINI = BPFile.IniReadValue("Session", "Ext");
                                    strPrevExt = valfromINI;

                                    // Counters are copied only when BackupProgress.ini has the
                                    // same Ext as the server copy. With a different Ext nothing is
                                    // copied, no audit update is made, and temp.ini is uploaded
                                    // with the counters it was downloaded with.
                                    if (strPrevExt == strCurExt)
                                    {
                                        var strFS = "";
                                        var StrBS = "";
                                        var StrFT = "";
                                        var StrBT = "";
                                        var StrFNT = "";
                                        var StrBNT = "";
                                        var StrFP = "";
                                        var StrBP = "";
                                        var StrBNP = "";
                                        var StrCBT = "";
                                        var StrCBNP = "";
                                        var StrExcp = "";
                                        var StrWarn = "";
                                        valfromINI = BPFile.IniReadValue("Session", "FilesSelected");
                                        strFS = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "BytesSelected");
                                        StrBS = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "FilesTransferred");
                                        StrFT = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "BytesTransferred");
                                        StrBT = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "FilesNotTransferred");
                                        StrFNT = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "BytesNotTransferred");
                                        StrBNT = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "FilesPrepared");
                                        StrFP = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "BytesPrepared");
                                        StrBP = valfromINI;
                                        valfromINI = BPFile.IniReadValue("Session", "BytesNotPrepared");
                                        StrBNP = valfromINI;

                                        valfromINI = BPFile.IniReadValue("Session", "CompBytesTransferred");
                                        StrCBT = valfromINI;

                                        valfromINI = BPFile.IniReadValue("Session", "CompBytesPrepared");
                                        StrCBNP = valfromINI;

                                        valfromINI = BPFile.IniReadValue("Session", "ExcpCount");
                                        StrExcp = valfromINI;

                                        valfromINI = BPFile.IniReadValue("Session", "WarnCount");
                                        StrWarn = valfromINI;


                                        // All thirteen values are written to temp.ini as raw text
                                        // before any check, so the uploaded copy carries them even
                                        // when the numeric check below fails and the audit row is
                                        // left alone.
                                        tempFile.IniWriteValue("Session", "FilesSelected", strFS);
                                        tempFile.IniWriteValue("Session", "BytesSelected", StrBS);
                                        tempFile.IniWriteValue("Session", "FilesTransferred", StrFT);
                                        tempFile.IniWriteValue("Session", "BytesTransferred", StrBT);
                                        tempFile.IniWriteValue("Session", "FilesNotTransferred", StrFNT);
                                        tempFile.IniWriteValue("Session", "BytesNotTransferred", StrBNT);
                                        tempFile.IniWriteValue("Session", "FilesPrepared", StrFP);
                                        tempFile.IniWriteValue("Session", "BytesPrepared", StrBP);
                                        tempFile.IniWriteValue("Session", "BytesNotPrepared", StrBNP);

                                        tempFile.IniWriteValue("Session", "CompBytesTransferred", StrCBT);

                                        tempFile.IniWriteValue("Session", "CompBytesPrepared", StrCBNP);

                                        tempFile.IniWriteValue("Session", "ExcpCount", StrExcp);

                                        tempFile.IniWriteValue("Session", "WarnCount", StrWarn);



                                        // All eight counters used in the UPDATE must parse as
                                        // long; && stops at the first failure. ExcpCount,
                                        // WarnCount, BytesNotPrepared and the two Comp values are
                                        // not checked and are not part of the query. For example,
                                        // " 42" passes as "42", while "1,000" fails and only a log
                                        // line is written.
                                        string nFT, nFP, nFS, nBS, nBP, nBT, nBNT, nFNT;
                                        if (TryFormatCounter(StrFT, out nFT) && TryFormatCounter(StrFP, out nFP) &&
                                            TryFormatCounter(strFS, out nFS) && TryFormatCounter(StrBS, out nBS) &&
                                            TryFormatCounter(StrBP, out nBP) && TryFormatCounter(StrBT, out nBT) &&
                                            TryFormatCounter(StrBNT, out nBNT) && TryFormatCounter(StrFNT, out nFNT))
                                        {
                                            string strExc = "";
                                            // Status 7 is set on rows whose Extension matches the
                                            // previous run's, leaving rows already at Status 6
                                            // unchanged. Because this branch needs strPrevExt to
                                            // equal strCurExt, it targets the recovered session's
                                            // rows. The row match is on Extension alone, with no
                                            // SetNameID condition.
                                            strExc = "UPDATE [BackupAudit] SET [Status]  = 7, Transferred = " + nFT + ", Prepared = " + nFP + ", Selected = " + nFS +
                                                                       ", SelectedBytes = " + nBS + ", PreparedBytes = " + nBP + ", TransferredBytes = " + nBT + ", NotStoredBytes = " + nBNT + ", NotStored = " + nFNT + " WHERE Extension = '" +
                                                                       EscapeSqlLiteral(strPrevExt) + "' And [Status] <> 6";      // overwrite the BackupAudit status only if it is not archived on the server
                                            // Passing a non-empty query makes the update method
                                            // run it instead of its built UPDATE. It still
                                            // recomputes BA_Status first, and on Resume Last sets
                                            // IsScanCompleted, even though this query does not use
                                            // them.
                                            if (DBConn.DB_Type == 0)
                                            {
                                                Update_BackupAudit_MDB(strExc);
                                            }
                                            else
                                            {
                                                Update_BackupAudit_SQL(strExc);
                                            }
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(RCDProcess(BackupProgress.ini)). Err --- counter values are not numeric", LOG0, SESSION_LOG, "");
                                        }

                                    }
                                }
                                else
                                {
                                    // With no BackupProgress.ini, counters come from the first
                                    // local BackupAudit row for the current Ext. Skipped feeds
                                    // ExcpCount, SkippedBytes feeds BytesNotPrepared and Warnings
                                    // feeds WarnCount. The Comp keys are not written here, and
                                    // this branch makes no Status 7 update.
                                    DataTable dtAudit = new DataTable();
                                    try
                                    {
                                        dtAudit = RBScanningDAL.get_Data("SELECT * FROM [BackupAudit] WHERE [Extension]='" + EscapeSqlLiteral(strCurExt) + "'", "BackupAudit");

                                        if (dtAudit != null)
                                        {
                                            if (dtAudit.Rows.Count > 0)
                                            {
                                                var strFS = "";
                                                var StrBS = "";
                                                var StrFT = "";
                                                var StrBT = "";
                                                var StrFNT = "";
                                                var StrBNT = "";
                                                var StrFP = "";
                                                var StrBP = "";
                                                var StrBNP = "";
                                                var StrExcp = "";
                                                var StrWarn = "";
                                                strFS = dtAudit.Rows[0]["Selected"].ToString();
                                                StrBS = dtAudit.Rows[0]["SelectedBytes"].ToString();
                                                StrFP = dtAudit.Rows[0]["Prepared"].ToString();
                                                StrBP = dtAudit.Rows[0]["PreparedBytes"].ToString();
                                                StrFT = dtAudit.Rows[0]["Transferred"].ToString();
                                                StrBT = dtAudit.Rows[0]["TransferredBytes"].ToString();
                                                StrFNT = dtAudit.Rows[0]["NotStored"].ToString();
                                                StrBNT = dtAudit.Rows[0]["NotStoredBytes"].ToString();
                                                StrExcp = dtAudit.Rows[0]["Skipped"].ToString();
                                                StrBNP = dtAudit.Rows[0]["SkippedBytes"].ToString();
                                                StrWarn = dtAudit.Rows[0]["Warnings"].ToString();
                                                tempFile.IniWriteValue("Session", "FilesSelected", strFS);
                                                tempFile.IniWriteValue("Session", "BytesSelected", StrBS);
                                                tempFile.IniWriteValue("Session", "FilesTransferred", StrFT);
                                                tempFile.IniWriteValue("Session", "BytesTransferred", StrBT);
                                                tempFile.IniWriteValue("Session", "FilesNotTransferred", StrFNT);
                                                tempFile.IniWriteValue("Session", "BytesNotTransferred", StrBNT);
                                                tempFile.IniWriteValue("Session", "FilesPrepared", StrFP);
                                                tempFile.IniWriteValue("Session", "BytesPrepared", StrBP);
                                                tempFile.IniWriteValue("Session", "BytesNotPrepared", StrBNP);
                                                tempFile.IniWriteValue("Session", "ExcpCount", StrExcp);
                                                tempFile.IniWriteValue("Session", "WarnCount", StrWarn);
                                            }
                                        }
                                        // If get_Data returned null, Dispose throws
                                        // NullReferenceException, and the empty catch absorbs it.
                                        try
                                        {
                                            dtAudit.Dispose();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure while reading the audit row only logs;
                                        // temp.ini is still uploaded below with whatever values
                                        // were written to it.
                                        log.WriteLog("Excp(RCDProcess(iniNew)). ex --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                                    }
                                }

                                // The recovered file goes to the current Ext's folder on the
                                // server, not to the root name used in the normal path. On success
                                // the FTP link is dropped and reopened, temp.ini is deleted, and
                                // isFailedBackup is cleared, so the normal upload below also runs
                                // in the same call. On failure temp.ini stays on disk and the
                                // normal path is skipped.
                                if (objTransfer.SendSessionInfo(AppendBS(gsClientPath) + @"temp.ini", AppendBS(strCurExt) + @"%session$info.ini"))
                                {
                                    objTransfer.DisConnectFTP();
                                    objTransfer.ConnectFTP();

                                    try
                                    {
                                        if (File.Exists(AppendBS(gsClientPath) + @"temp.ini"))
                                        {
                                            File.Delete(AppendBS(gsClientPath) + @"temp.ini");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(RCDProcess(SendSessionInfo)). exxx --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                                    }
                                    isFailedBackup = false;
                                }
                            }
                        }
                        // This runs without a failed session, after a successful recovery upload,
                        // or on Resume Last. The local session file is uploaded to the root name,
                        // and the audit row is updated whether or not that upload succeeded.
                        if (!isFailedBackup)
                        {
                            INIFile ExchConfigFile = new INIFile(AppendBS(gsClientPath) + @"%session$info.ini");
                            if (objTransfer.SendSessionInfo(AppendBS(gsClientPath) + @"%session$info.ini", @"%session$info.ini"))
                            {
                                log.WriteLog("RCDProcess() --> SendSessionInfo : true", LOG3, SESSION_LOG, "");
                                // The RcdID round trip happens only while intRCDID is 0. The
                                // downloaded copy overwrites the local session file, and RcdID is
                                // read from it.
                                if (intRCDID == 0)
                                {
                                    if (objTransfer.DownloadSessionInfo(@"%session$info.ini", AppendBS(gsClientPath) + @"%session$info.ini"))
                                    {
                                        log.WriteLog("RCDProcess() --> DownloadSessionInfo : true", LOG3, SESSION_LOG, "");
                                        string strCli = "";
                                        strCli = ExchConfigFile.IniReadValue("Session", "RcdID");

                                        // Convert.ToInt32 on a non-numeric RcdID throws. That is
                                        // caught by the outer catch, which logs and re-enables the
                                        // timer, so the audit update below is skipped on that
                                        // call. A valid value is written back normalised; for
                                        // example "0042" is stored as 42.
                                        if (!string.IsNullOrEmpty(strCli))
                                        {
                                            intRCDID = Convert.ToInt32(strCli);
                                            sLoginRcdID = strCli;
                                            BA_HostRcdID = intRCDID;
                                            log.WriteLog("RCDProcess() --> intRCDID : " + intRCDID.ToString(), LOG3, SESSION_LOG, "");
                                            ExchConfigFile.IniWriteValue("Session", "RcdID", intRCDID.ToString());
                                        }
                                    }
                                }
                            }
                            // An empty query makes the update method build its standard UPDATE
                            // from the BA_* fields, with BA_HostRcdID now holding any RcdID
                            // learned above.
                            Update_BackupAudit_Ini();
                            if (DBConn.DB_Type == 0)
                            {
                                Update_BackupAudit_MDB("");
                            }
                            else
                            {
                                Update_BackupAudit_SQL("");
                            }
                        }
                    }
                    else
                    {
                        // A failed connection is only logged: no session sync and no audit update
                        // happen on this call.
                        log.WriteLog("RCDProcess() --> ConnectFTP : false", LOG3, SESSION_LOG, "");
                    }
                }
                tmr_Progress.Enabled = true;
                try
                {
                    // The log shrink applies only to non-mdb databases once scanning has
                    // completed. Its errors are logged here and do not reach the outer catch.
                    if (IsScanCompleted && DBConn.DB_Type != 0)
                    {
                        ShrinkLog(DBConn.DB_Server, DBConn.DB_Name_SQL, DBConn.DB_User, DBConn.DB_Pass);
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(RCDProcess()). Err1 --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(RCDProcess()). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                tmr_Progress.Enabled = true;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// ab'c becomes ab''c. Null gives an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Parses with invariant culture into a long and returns its invariant text form. Leading
        /// or trailing spaces and a sign are accepted, so "+7" gives "7" and "-3" gives "-3".
        /// Grouping separators, decimals, null, or a value beyond the long range such as
        /// 9223372036854775808 return false, with counter set to null.
        /// </summary>
        private static bool TryFormatCounter(string value, out string counter)
        {
            long number;
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                counter = number.ToString(CultureInfo.InvariantCulture);
                return true;
            }
            counter = null;
            return false;
        }

        #region "Update BackupAudit"

        /// <summary>
        /// BA_Status is chosen first: 6 when the transfer completed and the status text is not
        /// cancel, otherwise 4 once the scan has completed, otherwise 1. Resume Last sets
        /// IsScanCompleted to true on the form, so it stays true after this call. If
        /// isTransCompleted is true and sBackupProgressStatus is null, ToUpper throws, and only the
        /// outer catch logs it.
        /// </summary>
        private void Update_BackupAudit_MDB(string sQuery)
        {
            log.WriteLog("Calling Update_BackupAudit_MDB()...", LOG3, SESSION_LOG, "");
            try
            {
                if (IsResumeLast)
                {
                    IsScanCompleted = true;
                }
                // a cancelled run has not finished (Resume Last sends the rest): it keeps an unfinished run's status, which
                // the resume's update closes (a Status 6 row is not written again)
                if (isTransCompleted && sBackupProgressStatus.ToUpper() != "CANCEL")
                {
                    BA_Status = 6;
                }
                else
                {
                    if (IsScanCompleted)
                    {
                        BA_Status = 4;
                    }
                    else
                    {
                        BA_Status = 1;
                    }
                }
                // There are two separate retry counters, one for each mdb lock message, so each
                // message allows up to MDB_RETRY_COUNT retries. If the two messages alternate, a
                // count of 3 allows up to 7 executions in total.
                var iRetry = 0;

                var iRetry1 = 0;
            // goto rtry leaves the using block, which disposes the current connection, then
            // re-enters it with a new connection and rebuilds the same query.
            rtry:

                using (var Conn = new System.Data.OleDb.OleDbConnection(DBConn.ConnectionString))
                {
                    // A caller-supplied query is run verbatim; an empty string selects the
                    // standard UPDATE.
                    var strQuery = "";
                    if (sQuery != "")
                    {
                        strQuery = sQuery;
                    }
                    else
                    {
                        // The Plugins column is written only when BA_Plugins has text, so an empty
                        // value leaves the stored Plugins unchanged. Both forms match on the
                        // current Extension and SetNameID and never change a row already at Status
                        // 6. BA_Permanent is a bool concatenated directly, giving the text True or
                        // False.
                        if (string.IsNullOrEmpty(BA_Plugins))
                        {
                            strQuery = "UPDATE [BackupAudit] SET [Status]  = " + BA_Status + ", Transferred = " + BA_Transferred + ", Skipped = " + BA_Skipped +
                                                       ", Prepared = " + BA_Prepared + ", Warnings = " + BA_Warnings + ", NotStored = " + BA_NotStored +
                                                       ", Permanent = " + BA_Permanent + ", Selected = " + BA_Selected +
                                                       ", SelectedBytes = " + BA_SelectedBytes + ", PreparedBytes = " + BA_PreparedBytes + ", TransferredBytes = " + BA_TransferredBytes +
                                                       ", SkippedBytes = " + BA_SkippedBytes + ", NotStoredBytes = " + BA_NotStoredBytes + ", HostRcdID = " + BA_HostRcdID +
                                                       ", ExchBackupType = " + BA_ExchBackupType + " WHERE Extension = '" + EscapeSqlLiteral(BackupSet_Info.Next_Extension) + "' And [SetNameID] = " + BackupSet_Info.SetNameID +
                                                       " And [Status]  <> 6";

                        }
                        else
                        {
                            strQuery = "UPDATE [BackupAudit] SET [Status]  = " + BA_Status + ", Transferred = " + BA_Transferred + ", Skipped = " + BA_Skipped +
                                                       ", Prepared = " + BA_Prepared + ", Warnings = " + BA_Warnings + ", NotStored = " + BA_NotStored +
                                                       ", Permanent = " + BA_Permanent + ", Selected = " + BA_Selected +
                                                       ", SelectedBytes = " + BA_SelectedBytes + ", PreparedBytes = " + BA_PreparedBytes + ", TransferredBytes = " + BA_TransferredBytes +
                                                       ", SkippedBytes = " + BA_SkippedBytes + ", NotStoredBytes = " + BA_NotStoredBytes + ", HostRcdID = " + BA_HostRcdID +
                                                       ", Plugins = '" + EscapeSqlLiteral(BA_Plugins) + "', ExchBackupType = " + BA_ExchBackupType + " WHERE Extension = '" + EscapeSqlLiteral(BackupSet_Info.Next_Extension) + "' And [SetNameID] = " + BackupSet_Info.SetNameID +
                                                       " And [Status]  <> 6";
                        }
                    }
                    // Open is outside the retrying try, so a failure to open goes to the outer
                    // catch and is not retried.
                    Conn.Open();

                    #region "Retry case for mdb multi user issues"

                    // The inner catch handles failures from ExecuteNonQuery. The outer catch
                    // applies the same rules to exceptions thrown while creating or running the
                    // command outside that inner block. Both share the retry counters.
                    try
                    {
                        using (var Const = new System.Data.OleDb.OleDbCommand(strQuery, Conn))
                        {
                            try
                            {
                                Const.ExecuteNonQuery();
                            }
                            catch (Exception excp)
                            {
                                // Messages are matched in lower case by substring. Once retries
                                // run out, the error is written to BACKUP_LOG and control falls
                                // through to the checks below.
                                if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iRetry < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iRetry++;
                                        goto rtry;
                                    }
                                    else
                                    {
                                        //Retry exceeded limit, so exit
                                        log.WriteLog("Excp(Update_BackupAudit_MDB(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }

                                // After its retries run out, this lock message also matches the
                                // list below, so it is recorded in the session file as a scan
                                // database error.
                                if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iRetry1 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iRetry1++;
                                        goto rtry;
                                    }
                                    else
                                    {
                                        //Retry exceeded limit, so exit
                                        log.WriteLog("Excp(Update_BackupAudit_MDB(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                // Only these three message texts are copied to sScan_DBError and
                                // the session file. Other errors, including the exhausted
                                // state-by-user case, are only logged.
                                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                                                            excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = excp.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Excp(Update_BackupAudit_MDB(ExecuteNonQuery)). Err --- " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
                            }
                            Const.Dispose();
                        }
                    }
                    catch (Exception excp)
                    {
                        // This repeats the retry rules of the inner catch for errors raised
                        // outside ExecuteNonQuery. The counters are shared, so retries from both
                        // catches together stay within the same limit for each message.
                        if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iRetry++;
                                goto rtry;
                            }
                            else
                            {
                                //Retry exceeded limit, so exit
                                log.WriteLog("Excp(Update_BackupAudit_MDB(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry1 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iRetry1++;
                                goto rtry;
                            }
                            else
                            {
                                //Retry exceeded limit, so exit
                                log.WriteLog("Excp(Update_BackupAudit_MDB(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }

                        if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                                                            excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = excp.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }

                        log.WriteLog("Excp(Update_BackupAudit_MDB(command)). Err --- " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
                    }
                    finally
                    {
                        // The finally block also runs when goto rtry leaves the try, so each
                        // attempt's connection is closed before the next one opens.
                        Conn.Close();
                        Conn.Dispose();
                    }

                    #endregion
                }
            }
            catch (Exception excp)
            {
                // This catch handles errors from status selection, query building or Open. Here
                // the same three messages are recorded, but nothing is retried.
                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                                                            excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = excp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }

                log.WriteLog("Excp(Update_BackupAudit_MDB()). Err --- " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// Uses the same status rules, query shape and Status 6 guard as the mdb version. It has no
        /// retry loop: a failed statement is checked against the three messages, recorded if
        /// matched, and logged.
        /// </summary>
        private void Update_BackupAudit_SQL(string sQuery)
        {
            log.WriteLog("Calling Update_BackupAudit_SQL()...", LOG3, SESSION_LOG, @"T");
            try
            {
                if (IsResumeLast)
                {
                    IsScanCompleted = true;
                }
                if (isTransCompleted && sBackupProgressStatus.ToUpper() != "CANCEL")
                {
                    BA_Status = 6;
                }
                else
                {
                    if (IsScanCompleted)
                    {
                        BA_Status = 4;
                    }
                    else
                    {
                        BA_Status = 1;
                    }
                }
                // Permanent is sent as 1 or 0 here, while the mdb version concatenates the bool as
                // True or False.
                var strPermanent = @"";
                if (BA_Permanent)
                {
                    strPermanent = @"1";
                }
                else
                {
                    strPermanent = @"0";
                }
                // Uses the same DBConn.ConnectionString as the mdb path; callers choose between
                // the two methods by DB_Type.
                using (var Conn = new System.Data.SqlClient.SqlConnection(DBConn.ConnectionString))
                {
                    var strQuery = "";
                    if (sQuery != "")
                    {
                        strQuery = sQuery;
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(BA_Plugins))
                        {
                            strQuery = "UPDATE [BackupAudit] SET [Status]  = " + BA_Status + ", Transferred = " + BA_Transferred + ", Skipped = " + BA_Skipped +
                                                       ", Prepared = " + BA_Prepared + ", Warnings = " + BA_Warnings + ", NotStored = " + BA_NotStored +
                                                       ", Permanent = " + strPermanent + ", Selected = " + BA_Selected +
                                                       ", SelectedBytes = " + BA_SelectedBytes + ", PreparedBytes = " + BA_PreparedBytes + ", TransferredBytes = " + BA_TransferredBytes +
                                                       ", SkippedBytes = " + BA_SkippedBytes + ", NotStoredBytes = " + BA_NotStoredBytes + ", HostRcdID = " + BA_HostRcdID +
                                                       ", ExchBackupType = " + BA_ExchBackupType + " WHERE Extension = '" + EscapeSqlLiteral(BackupSet_Info.Next_Extension) + "' And [SetNameID] = " + BackupSet_Info.SetNameID +
                                                       " And [Status]  <> 6";
                        }
                        else
                        {
                            strQuery = "UPDATE [BackupAudit] SET [Status]  = " + BA_Status + ", Transferred = " + BA_Transferred + ", Skipped = " + BA_Skipped +
                                                       ", Prepared = " + BA_Prepared + ", Warnings = " + BA_Warnings + ", NotStored = " + BA_NotStored +
                                                       ", Permanent = " + strPermanent + ", Selected = " + BA_Selected +
                                                       ", SelectedBytes = " + BA_SelectedBytes + ", PreparedBytes = " + BA_PreparedBytes + ", TransferredBytes = " + BA_TransferredBytes +
                                                       ", SkippedBytes = " + BA_SkippedBytes + ", NotStoredBytes = " + BA_NotStoredBytes + ", HostRcdID = " + BA_HostRcdID +
                                                       ", Plugins = '" + EscapeSqlLiteral(BA_Plugins) + "', ExchBackupType = " + BA_ExchBackupType + " WHERE Extension = '" + EscapeSqlLiteral(BackupSet_Info.Next_Extension) + "' And [SetNameID] = " + BackupSet_Info.SetNameID +
                                                       " And [Status]  <> 6";
                        }
                    }
                    // As in the mdb version, an Open failure skips the inner handlers and is
                    // caught by the outer catch.
                    Conn.Open();
                    try
                    {
                        using (var Const = new System.Data.SqlClient.SqlCommand(strQuery, Conn))
                        {
                            try
                            {
                                Const.ExecuteNonQuery();
                            }
                            catch (Exception excp)
                            {
                                // These are the same three message texts as in the mdb version;
                                // any other SQL Server error is only logged.
                                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                                                            excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = excp.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }

                                log.WriteLog("Excp(Update_BackupAudit_SQL(ExecuteNonQuery)). Err. : " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
                            }
                            Const.Dispose();
                        }
                    }
                    catch (Exception excp)
                    {
                        // This catch handles errors from creating the command outside the
                        // ExecuteNonQuery try, using the same recording rules.
                        if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                                                            excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = excp.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }

                        log.WriteLog("Excp(Update_BackupAudit_SQL(command)). Err. : " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
                    }
                    finally
                    {
                        // Closes the connection on success and on failure; the statement is not
                        // attempted again.
                        Conn.Close();
                        Conn.Dispose();
                    }
                }
            }
            catch (Exception excp)
            {
                // This catch handles errors from status selection, query building or Open, and
                // applies the same message check before logging.
                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") ||
                                                                            excp.Message.ToString().ToLower().Contains("unspecified error") ||
                                                                            excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = excp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(Update_BackupAudit_SQL()). Err --- " + excp.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }


        #endregion
    }
}
