/*
 * Writes each entry of lstFinalList as a row into a temporary SQL Server catalog table, using
 * either a parameterized INSERT or a stored procedure chosen by BackupSetUp_INI_Info.UseSP. One
 * connection is opened for the whole run, and a new command is built for each entry with its store
 * name, size, split flag, cloud IDs and scan flags. Shared counters (Counter.Files_Inserted,
 * Counter.Bytes_Inserted) drive subfolder rollover, session-quota cutoffs and store-name
 * numbering. The loop stops early on cancellation or once the quota flag is set, retries a failing
 * entry once, and then sends it to a failed collection or the audit log. MaskConnectionPassword
 * hides the password before the connection string is logged.
 */
using RBCommon;
using RBSyncPurge;
using VelreVel;
using System;
using System.Globalization;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Works only on the form's fields, not on arguments. It reads lstFinalList,
        /// BackupSet_Info, Sch_Prop and the INI settings, and updates Counter, intIncCount,
        /// bSessionQuotaLimitReached and the OneDrive collection as it goes. Exceptions are caught
        /// and logged here rather than passed to the caller, so a caller learns about failures only
        /// from the counters and the failed collection.
        /// </summary>
        private void Append_Catalog_Multicore()
        {
            // iPhase records the last step reached for the current entry, from 1 to 7. It is
            // written into the exception logs so the step where an entry failed can be located.
            int iPhase = 0;
            try
            {
                // Counts failures of the current entry: at 0 the next failure earns one retry, and
                // at 1 the next failure is final. It is reset to 0 after each success or final
                // failure, so every entry gets its own single retry.
                Int32 loop_Failed = 0;
                // Holds the path of the current entry once its parameters are set, so the error
                // branch can log and audit under it.
                string strFile = "";

                log.WriteLog("Calling(Append_Catalog_Multicore)", LOG3, SESSION_LOG, "S");
                // The stopwatch and the begin/end markers in the backup log run only when strNpLog
                // is exactly "DB" or "DB-Scan"; the same test at the end stops the stopwatch.
                if (strNpLog == "DB" || strNpLog == "DB-Scan")
                {
                    log.WriteLog("Calling Append_Catalog_Multicore() => Begin.", LOG0, BACKUP_LOG, "S");
                    swScanDB.Start();
                }

                // The column list and the @ names must match the AddWithValue calls below, because
                // a text command binds parameters by name and any one left unset makes the insert
                // fail. The table name is the configured name followed by its counter.
                string SQLInsertQry_TempDB = " INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter
                        + " (DateStamp, SetNameID, Extension, Attributes, [File], "
                        + "[Filename], LPathID, StoreName, OrigSize, EncryptMethod, "
                        + " BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, "
                        + "StoreMethod, DependentFolder, DependentSN, [Split], DrateRelModule, CloudBackupLocation, "
                        + "S3ID, ODID, GDID, DBXID, "
                        + " IsScan, IsPrep, IsTrans, OneDriveDownloadFileID) "
                        + "VALUES "
                        + "(@DateStamp, @SetNameID, @Extension, @Attributes, @File, "
                        + "@Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod,  "
                        + "@BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, "
                        + "@StoreMethod, @DependentFolder, @DependentSN, @Split, @DrateRelModule, @CloudBackupLocation, "
                        + "@S3ID, @ODID, @GDID, @DBXID, "
                        + " @IsScan, @IsPrep, @IsTrans, @OneDriveDownloadFileID)";
                log.WriteLog("ACM-QRY : " + SQLInsertQry_TempDB, LOG3, SESSION_LOG, "S");

                // DBConn.SQL_TempDB_ConnString is read right after this call, for logging and for
                // the connection, so this call has to come first.
                SQL_TempDB_ConnectionString();
                log.WriteLog("ACM-CONN : " + MaskConnectionPassword(DBConn.SQL_TempDB_ConnString), LOG3, SESSION_LOG, "S");

                // A single connection serves all entries. It is closed in the finally block below,
                // and the using statement disposes it again, which SqlConnection tolerates.
                using (SqlConnection conn = new SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    conn.Open();
                    try
                    {
                        // With UseSP, the INSERT text is replaced by the stored procedure name
                        // once, before the loop, so every command below is created with that name.
                        if (BackupSetUp_INI_Info.UseSP)
                        {
                            SQLInsertQry_TempDB = "SQL_TEMPDB_INSERT_SP";
                        }

                        // The retry branches decrement count, which makes this for loop revisit
                        // the same entry on its next pass.
                        for (int count = 0; count < lstFinalList.Count; count++)
                        {
                            // A fresh command is built for every entry and every retry, so
                            // parameters from an earlier attempt never pile up on the new one.
                            using (SqlCommand cmd = new SqlCommand(SQLInsertQry_TempDB, conn))
                            {
                                try
                                {
                                    if (BackupSetUp_INI_Info.UseSP)
                                    {
                                        log.WriteLog("UseSP - " + BackupSetUp_INI_Info.UseSP.ToString(), LOG0, SESSION_LOG, "S");

                                        cmd.CommandType = CommandType.StoredProcedure;
                                        // The procedure receives the target as a three-part name:
                                        // database name plus its counter, then ".dbo.", then table
                                        // name plus its counter.
                                        cmd.Parameters.AddWithValue("@Tablename", DBConn.SQL_TempDB_DBName + DBConn.SQL_TempDB_DBCounter
                                                + ".dbo." + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter);
                                    }

                                    string filepaths = "";
                                    Int32 LongPathID = 0;
                                    string filename = "";

                                    iPhase = 1;
                                    log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + lstFinalList[count].Filepath, LOG3, DEBUG_LOG, "S");

                                    // Checked before each entry. A status of CANCEL in any letter
                                    // case, or the quota flag set while handling an earlier entry,
                                    // ends the loop; rows already inserted stay in the table.
                                    if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                                    {
                                        break;
                                    }

                                    // A long path is registered through process_LongPath_Delimon,
                                    // which returns an ID and a short file name. For ordinary
                                    // entries LongPathID stays 0 and filename stays empty.
                                    if (lstFinalList[count].LongPath)
                                    {
                                        iPhase = 2;
                                        log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");

                                        process_LongPath_Delimon(lstFinalList[count].Filepath, lstFinalList[count].Extension, out LongPathID, out filename, "");

                                        log.WriteLog("LPathID - " + LongPathID.ToString(), LOG3, SESSION_LOG, "S");
                                        log.WriteLog("sFName - " + filename.ToString(), LOG3, SESSION_LOG, "S");
                                    }


                                    iPhase = 3;
                                    log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");

                                    // Rolls the subfolder over every intScanSize inserted files.
                                    // With intScanSize 500: at 0 inserted, only intIncCount is
                                    // raised. At 500, 1000 and so on, IncrementFolder advances
                                    // Next_SubFolder when intIncCount is already above 0, and then
                                    // intIncCount is raised. An intScanSize of 0 or less turns
                                    // rollover off.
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

                                    iPhase = 4;
                                    log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");

                                    // Dates are sent as text in "MM/dd/yyyy h:mm:ss tt" form, e.g.
                                    // "03/06/2021 4:05:09 PM", the same under every culture.
                                    cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                    // For a long path, the catalogued path is built from
                                    // BackupSet_Info.Long_Path and the short name rather than from
                                    // the original path. Non-OneDrive entries store @File
                                    // upper-cased and @Filename in its original case, so
                                    // "C:\Data\a.txt" gives "C:\DATA\A.TXT" and "C:\Data\a.txt".
                                    // OneDrive entries keep @File as it is and put
                                    // OneDriveDestpath in @Filename.
                                    if (lstFinalList[count].LongPath)
                                    {
                                        filepaths = AppendBS(BackupSet_Info.Long_Path) + filename;
                                        if (lstFinalList[count].IsOneDriveFile)
                                        {
                                            cmd.Parameters.AddWithValue("@File", filepaths.ToString());
                                            cmd.Parameters.AddWithValue("@Filename", lstFinalList[count].OneDriveDestpath.ToString());
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@File", filepaths.ToUpper());
                                            cmd.Parameters.AddWithValue("@Filename", filepaths.ToString());
                                        }
                                        cmd.Parameters.AddWithValue("@LPathID", LongPathID);
                                    }
                                    else
                                    {
                                        filepaths = lstFinalList[count].Filepath.ToString();
                                        if (lstFinalList[count].IsOneDriveFile)
                                        {
                                            cmd.Parameters.AddWithValue("@File", filepaths.ToString());
                                            cmd.Parameters.AddWithValue("@Filename", lstFinalList[count].OneDriveDestpath.ToString());
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@File", filepaths.ToUpper());
                                            cmd.Parameters.AddWithValue("@Filename", filepaths.ToString());
                                        }
                                        // Ordinary entries send 0, the same value LongPathID holds
                                        // when no long-path record was made.
                                        cmd.Parameters.AddWithValue("@LPathID", 0);
                                    }
                                    strFile = filepaths;

                                    try
                                    {
                                        iPhase = 5;
                                        log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + filepaths, LOG3, DEBUG_LOG, "S");

                                        // The store name uses Files_Inserted + 1, the sequence
                                        // number this entry takes if its insert succeeds, together
                                        // with the upper-cased extension and the backup type.
                                        GenerateStoreName generateStoreName = new GenerateStoreName();
                                        string strStoreName = generateStoreName.StoreNameCreate(filepaths, BackupSet_Info.Next_Extension.ToUpper(),
                                                        Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "File");

                                        // 06-03-2021 : For Validating Syncfiles with Storename
                                        ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                        // These static ScanEngine fields mirror the arguments just
                                        // passed to StoreNameCreate, so they describe the current
                                        // entry only until the next iteration overwrites them.
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "File";
                                        ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                        ScanLibrary.ScanEngine.SplgnType = 0;
                                        ScanLibrary.ScanEngine.FileCount = (Counter.Files_Inserted + 1);

                                        cmd.Parameters.AddWithValue("@StoreName", strStoreName);
                                        cmd.Parameters.AddWithValue("@OrigSize", lstFinalList[count].FileSize);
                                        cmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                        cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                        try
                                        {
                                            // An entry whose modified date is later than dateMax
                                            // gets the current time instead, and the file on disk
                                            // is set to that time as well. Failures of either step
                                            // are ignored, so the catalog still receives the
                                            // replaced date.
                                            if (lstFinalList[count].ModifiedDate > dateMax)
                                            {
                                                lstFinalList[count].ModifiedDate = DateTime.Now;
                                                try
                                                {
                                                    File.SetLastWriteTime(filepaths, lstFinalList[count].ModifiedDate);
                                                }
                                                catch (Exception) { }
                                            }
                                        }
                                        catch (Exception) { }

                                        // Uses the same invariant-culture text form as @DateStamp,
                                        // so both columns read the same on any machine culture.
                                        cmd.Parameters.AddWithValue("@ModifiedDate", lstFinalList[count].ModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                        // ProcessStage 0, Patch 0, FullPFolder "Full", StoreMethod
                                        // 1 and empty dependency fields are fixed for every row
                                        // this method writes.
                                        cmd.Parameters.AddWithValue("@ProcessStage", "0");
                                        // Next_SubFolder is read after the rollover step above, so
                                        // an entry at a rollover boundary is written with the new
                                        // folder, prefixed by "/".
                                        cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                        cmd.Parameters.AddWithValue("@Patch", 0);
                                        cmd.Parameters.AddWithValue("@FullPFolder", "Full");
                                        cmd.Parameters.AddWithValue("@StoreMethod", 1);
                                        cmd.Parameters.AddWithValue("@DependentFolder", "");
                                        cmd.Parameters.AddWithValue("@DependentSN", "");

                                        try
                                        {
                                            // @Split is 1 only when OverrideSplit is on and the
                                            // file exists with a length at or above
                                            // SplitSizeBytes. With SplitSizeBytes at 1,048,576, a
                                            // file of 1,048,576 bytes gets 1 and one of 1,048,575
                                            // bytes gets 0. Every other case, including an
                                            // exception while reading the file, sends 0, so the
                                            // parameter is always present.
                                            if (BackupSetUp_INI_Info.OverrideSplit)
                                            {
                                                if (!string.IsNullOrEmpty(filepaths))
                                                {
                                                    Delimon.Win32.IO.FileInfo fnfo = new Delimon.Win32.IO.FileInfo(filepaths);
                                                    if (fnfo.Exists)
                                                    {
                                                        if (fnfo.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        {
                                                            cmd.Parameters.AddWithValue("@Split", 1);
                                                        }
                                                        else
                                                        {
                                                            cmd.Parameters.AddWithValue("@Split", 0);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        cmd.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                                else
                                                {
                                                    cmd.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                cmd.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            log.WriteLog("Excp(Append_Catalog_Multicore(Split)) - " + ex.Message, LOG0, SESSION_LOG, "S");
                                            cmd.Parameters.AddWithValue("@Split", 0);
                                        }

                                        if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        {
                                            cmd.Parameters.AddWithValue("@DrateRelModule", 1);
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@DrateRelModule", 0);
                                        }

                                        // The cloud location and provider IDs come from Sch_Prop
                                        // and are the same for every row of the run.
                                        cmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                        cmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                        cmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                        cmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                        cmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                        cmd.Parameters.AddWithValue("@IsScan", 1);
                                        cmd.Parameters.AddWithValue("@IsPrep", 0);
                                        cmd.Parameters.AddWithValue("@IsTrans", 0);
                                        cmd.Parameters.AddWithValue("@OneDriveDownloadFileID", lstFinalList[count].OneDriveFileID);

                                        iPhase = 6;
                                        log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");

                                        // The session quota applies only when a quota is set and
                                        // at least one file is already inserted, so the first
                                        // entry is inserted whatever its size.
                                        // SizeLimitSessionQuota is multiplied by 1024 * 1024, so a
                                        // quota of 10 gives a limit of 10,485,760 bytes.
                                        if (Counter.Files_Inserted > 0 && Sch_Prop.SizeLimitSessionQuota > 0)
                                        {
                                            // An entry is inserted only if its size plus
                                            // Bytes_Inserted stays within the limit. With a limit
                                            // of 10,485,760 bytes and 9,000,000 bytes already
                                            // inserted, a 2,000,000-byte file reaches 11,000,000
                                            // and is skipped. Skipping does not stop the loop, so
                                            // smaller later files can still fit.
                                            if (Counter.Bytes_Inserted < Sch_Prop.SizeLimitSessionQuota * 1024 * 1024)
                                            {
                                                if (lstFinalList[count].FileSize + Counter.Bytes_Inserted <= Sch_Prop.SizeLimitSessionQuota * 1024 * 1024)
                                                {
                                                    // Counters change only after ExecuteNonQuery
                                                    // returns, so a failed insert leaves Files_Inserted
                                                    // and Bytes_Inserted as they were for the retry.
                                                    cmd.ExecuteNonQuery();
                                                    loop_Failed = 0;
                                                    log.WriteLog("FILE SELECTED: " + lstFinalList[count].Filepath + "  -  (Orig.Size: " + lstFinalList[count].FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                                    Counter.Files_Inserted++;
                                                    Counter.Bytes_Inserted = Counter.Bytes_Inserted + lstFinalList[count].FileSize;

                                                    if (lstFinalList[count].IsOneDriveFile)
                                                    {
                                                        // Only the first OneDrive record that matches the
                                                        // file ID, the path and stage 5 moves to stage 6; if
                                                        // nothing matches, the collection is left unchanged.
                                                        OneDrive_Files _item = lstOneDrive_Coll.FirstOrDefault(x => x.ModuleName.Contains(lstFinalList[count].OneDriveFileID) 
                                                                && x.SecondaryName == lstFinalList[count].Filepath && x.Stage == 5);
                                                        if (_item != null)
                                                        {                   
                                                            _item.Stage = 6;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    log.WriteLog("SKIPPED(Session Quota Limt Exceeded) - " + lstFinalList[count].Filepath +
                                                            ", Size - " + SizeSuffix(Convert.ToInt64(lstFinalList[count].FileSize)), LOG0, BACKUP_LOG, "S");
                                                    //deleteLongpathID
                                                    if (lstFinalList[count].LongPath && LongPathID > 0)
                                                    {
                                                        Delete_LongPath_Entry(LongPathID);
                                                    }
                                                }
                                            }

                                            // Checked after every entry while the quota applies,
                                            // whether the entry was inserted or skipped. Once
                                            // Bytes_Inserted reaches SessionQuotaLimit_99Percent,
                                            // the flag makes the check at the top of the loop stop
                                            // before the next entry.
                                            if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                                            {
                                                log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                                bSessionQuotaLimitReached = true;
                                            }
                                        }
                                        else
                                        {
                                            // With no quota in force, the insert runs
                                            // unconditionally, followed by the same counter and
                                            // OneDrive updates as on the quota path.
                                            cmd.ExecuteNonQuery();
                                            loop_Failed = 0;
                                            log.WriteLog("FILE SELECTED: " + lstFinalList[count].Filepath + "  -  (Orig.Size: " + lstFinalList[count].FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                            Counter.Files_Inserted++;
                                            Counter.Bytes_Inserted = Counter.Bytes_Inserted + lstFinalList[count].FileSize;

                                            if (lstFinalList[count].IsOneDriveFile)
                                            {
                                                OneDrive_Files _item = lstOneDrive_Coll.FirstOrDefault(x => x.ModuleName.Contains(lstFinalList[count].OneDriveFileID) 
                                                        && x.SecondaryName == lstFinalList[count].Filepath && x.Stage == 5);
                                                if (_item != null)
                                                {
                                                    _item.Stage = 6;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception excp0)
                                    {
                                        // On the first failure of an entry while bRBScanFailed is
                                        // false, the error is logged at debug level and count is
                                        // stepped back, so the loop retries the entry at once,
                                        // without a pause.
                                        if (loop_Failed == 0 && !bRBScanFailed)
                                        {
                                            loop_Failed++;
                                            if (!string.IsNullOrEmpty(filepaths))
                                            {
                                                log.WriteLog("Retry File - " + filepaths + " => " + excp0.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                            }
                                            count = count - 1;
                                        }
                                        else
                                        {
                                            // On a final failure without bRBScanFailed, the path
                                            // goes to add_To_FailedCollection. With bRBScanFailed,
                                            // a file that no longer exists counts as a scan
                                            // warning, and one that still exists is logged.
                                            if (!bRBScanFailed)
                                            {
                                                add_To_FailedCollection(lstFinalList[count].Filepath);
                                            }
                                            else
                                            {
                                                if (!File.Exists(lstFinalList[count].Filepath))
                                                {
                                                    log.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + lstFinalList[count].Filepath.ToString(), LOG0, BACKUP_LOG, "S");
                                                    intScanWarningCount++;
                                                }
                                                else
                                                {
                                                    // Only messages containing either of these texts are
                                                    // written to the backup audit log with code 956 and
                                                    // counted in Scan_ExcpCount; other messages are only
                                                    // logged.
                                                    string sexcept1 = "Could not find file", sexcept2 = "The path is not of a legal form";
                                                    if (!string.IsNullOrEmpty(strFile))
                                                    {
                                                        log.WriteLog("Excp(Append_Catalog_Multicore(N)) - " + strFile + " => " + excp0.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }

                                                    if (excp0.Message.ToString().Contains(sexcept1) || excp0.Message.ToString().Contains(sexcept2))
                                                    {
                                                        if (!string.IsNullOrEmpty(strFile))
                                                        {
                                                            string strError = sexcept1 + " or " + sexcept2;
                                                            Append_BackupAuditLog(strFile, strError, 956, 0);
                                                            Counter.Scan_ExcpCount++;
                                                        }
                                                    }

                                                    if (!bRBScanFailed)
                                                    {
                                                        Counter.Files_Inserted_Excp++;
                                                    }
                                                }
                                            }
                                            // Reset so that the next entry again gets one retry.
                                            loop_Failed = 0;
                                        }
                                    }
                                }
                                catch (Exception excp1)
                                {
                                    // Failures outside the insert block, such as in the cancel
                                    // check, long-path handling or parameter setup, also get one
                                    // retry, but after a 5-second pause. Unlike the inner retry,
                                    // this one does not look at bRBScanFailed.
                                    if (loop_Failed == 0)
                                    {
                                        loop_Failed++;
                                        log.WriteLog("Retry File - " + lstFinalList[count].Filepath + " => " + excp1.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                        Thread.Sleep(5000);
                                        count = count - 1;
                                    }
                                    else
                                    {
                                        // On the second failure, the entry is either queued in the
                                        // failed collection or logged with its phase and counted
                                        // in Files_Inserted_Excp.
                                        if (!bRBScanFailed)
                                        {
                                            add_To_FailedCollection(lstFinalList[count].Filepath);
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_Multicore) - Phase - " + iPhase + " :: " + lstFinalList[count].Filepath + " => " + excp1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                            Counter.Files_Inserted_Excp++;
                                        }
                                        loop_Failed = 0;
                                    }
                                }

                                // The using block disposes the command as well; this earlier call
                                // leaves that second disposal with nothing to do.
                                cmd.Dispose();

                                iPhase = 7;
                                log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                            }
                        }
                    }
                    catch (Exception excp0)
                    {
                        // An exception that escapes the loop ends processing of all remaining
                        // entries. It is logged with the last phase reached, and the finally block
                        // still closes the connection.
                        log.WriteLog("Excp(Append_Catalog_Multicore) - Phase - " + iPhase + " :: " + excp0.Message.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                }

                if (strNpLog == "DB" || strNpLog == "DB-Scan")
                {
                    // Stops the stopwatch that was started at the top under the same condition,
                    // and logs the elapsed time as formatted by FormattedTimeFromMilliSecond_DB.
                    swScanDB.Stop();
                    string completedTime_scandb = FormattedTimeFromMilliSecond_DB(swScanDB.Elapsed);

                    log.WriteLog("Append_Catalog_Multicore() => swScanDB : " + completedTime_scandb, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("Append_Catalog_Multicore() => End.", LOG0, BACKUP_LOG, "S");
                    log.WriteLog(" ", LOG0, BACKUP_LOG, "S");
                }
            }
            catch (System.Exception Excp)
            {
                // Catches failures outside the loop's own handler, such as building the connection
                // string, opening the connection or the timing code.
                log.WriteLog("Excp(Append_Catalog_Multicore) - Phase - " + iPhase + " :: " + Excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Parses the connection string with SqlConnectionStringBuilder, replaces a non-empty
        /// password with "****" and returns the rebuilt string, whose keyword spelling and order
        /// may differ from the input. Null is treated as an empty string. A string that cannot be
        /// parsed yields "(unavailable)", so its raw text is not returned for logging.
        /// </summary>
        private static string MaskConnectionPassword(string connectionString)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString ?? "");
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "****";
                }
                return builder.ConnectionString;
            }
            catch (Exception)
            {
                return "(unavailable)";
            }
        }
    }
}
