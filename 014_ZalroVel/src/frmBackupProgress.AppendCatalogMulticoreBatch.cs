/*
 * Writes each file of a scan batch as one row into a numbered temp catalog table in SQL Server. It
 * opens one connection for the whole batch and builds a fresh SqlCommand for each file. For each
 * file it resolves long paths to an ID and a short name, may roll the backup subfolder over,
 * generates a store name, and sets the split flag from the file's size on disk. It then inserts
 * the row, subject to a per-session byte quota. The shared Counter totals drive both the
 * store-name sequence number and the quota check, and they advance only after a successful insert.
 * A failed file is retried once by stepping the loop index back; after that it goes to the failed
 * collection or the exception counters.
 */
using Delimon.Win32.IO;
using Microsoft.Experimental.IO;
using Microsoft.VisualBasic.FileIO;
using ScanLibrary;
using System.Windows.Forms;
using System;
using System.Globalization;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using ThreadStart = System.Threading.ThreadStart;
using Timer = System.Windows.Forms.Timer;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Takes the batch and returns nothing: results show up only as inserted rows, log lines,
        /// the shared counters, bSessionQuotaLimitReached and OneDrive stage changes. Exceptions
        /// are caught at the file, loop and method levels, so one bad file does not end the
        /// caller's work.
        /// </summary>
        private void Append_Catalog_Multicore(List<Included_Files> lstBatch)
        {
            // Records the last step reached for the current file, so the loop-level and
            // method-level catch blocks can report roughly where a failure happened.
            int iPhase = 0;
            // Keeps the last catalog path that was built. The inner exception handler uses it for
            // its log and audit entry; while it is still empty, that handler writes no audit line.
            string sMultiFilename = "";
            try
            {
                // One retry flag serves the whole loop: 0 means the current file has not been
                // retried yet. It is set to 1 on the first failure and set back to 0 after a
                // successful insert or after the file is finally given up. This lets each file get
                // at most one retry from each handler.
                int iRetry = 0;
                log.WriteLog("Calling(Append_Catalog_MulticoreB)", LOG3, SESSION_LOG, "S");

                // Timing only runs when strNpLog is DB or DB-Scan, and the matching Stop sits
                // after the connection block. Stopwatch.Start continues from the current Elapsed
                // value rather than resetting it.
                if (strNpLog == "DB" || strNpLog == "DB-Scan")
                {
                    log.WriteLog("Calling Append_Catalog_MulticoreB(List<Included_Files> lstBatch) => Begin.", LOG0, BACKUP_LOG);
                    swScanDB.Start();
                }

                // The column list and the 30 parameter names are in the same order. The target
                // table name is the base name joined with its counter. The values are bound per
                // file further down, and the same names are used when the stored procedure runs
                // instead.
                string sQuery = " INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + " (DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod, " +
                                " BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN, [Split], DrateRelModule, CloudBackupLocation, S3ID, ODID, GDID, DBXID, " +
                                " IsScan, IsPrep, IsTrans, OneDriveDownloadFileID) VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod, " +
                                " @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, @Split, @DrateRelModule, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, " +
                                " @IsScan, @IsPrep, @IsTrans, @OneDriveDownloadFileID)";

                // Logs the full statement text at LOG3 together with the database name and counter
                // it will run against.
                log.WriteLog("ACM-QRY : " + sQuery, LOG3, SESSION_LOG);
                SQL_TempDB_ConnectionString();
                log.WriteLog("ACM-CONN : " + DBConn.SQL_TempDB_DBName + DBConn.SQL_TempDB_DBCounter, LOG3, SESSION_LOG);
                // A single open connection serves every command in the batch. The finally block
                // closes it even when the loop ends with an exception.
                using (SqlConnection sqlCon = new SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    sqlCon.Open();
                    try
                    {
                        for (int count = 0; count < lstBatch.Count; count++)
                        {
                            // Checked before each file, so cancellation, or a quota flag set while
                            // handling the previous file, stops the batch. The remaining files are
                            // left unprocessed. ToUpper makes the CANCEL test ignore case.
                            if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached == true)
                                break;

                            // Once UseSP is set, sQuery is replaced with the procedure name for
                            // this file and every later one, and the INSERT text is no longer
                            // sent.
                            if (BackupSetUp_INI_Info.UseSP)
                                sQuery = "SQL_TEMPDB_INSERT_SP";

                            using (SqlCommand cmd = new SqlCommand(sQuery, sqlCon))
                            {
                                try
                                {
                                    if (BackupSetUp_INI_Info.UseSP)
                                    {
                                        log.WriteLog("UseSP - " + BackupSetUp_INI_Info.UseSP.ToString(), LOG0, SESSION_LOG);
                                        cmd.CommandType = CommandType.StoredProcedure;
                                        // The procedure is given the fully qualified target as
                                        // database plus counter, then .dbo., then table plus
                                        // counter. For example, with database TmpDB, counter 3,
                                        // table Cat and counter 7 this becomes TmpDB3.dbo.Cat7.
                                        cmd.Parameters.AddWithValue("@Tablename", DBConn.SQL_TempDB_DBName + DBConn.SQL_TempDB_DBCounter + ".dbo." + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter);
                                    }

                                    // These are reset for every file. iLongPathID stays 0 for
                                    // ordinary paths, and it decides both the @LPathID value and
                                    // whether a skipped file's long-path entry is deleted.
                                    string sFilename = "";
                                    int iLongPathID = 0;
                                    string sFName = "";

                                    iPhase = 1;
                                    log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + lstBatch[count].Filepath, LOG3, DEBUG_LOG);
                                    // For long paths, process_LongPath_Delimon yields an ID and a
                                    // name. The catalog path then becomes BackupSet_Info.Long_Path
                                    // joined with that name instead of the source path.
                                    if (lstBatch[count].LongPath)
                                    {
                                        iPhase = 2;
                                        log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG);
                                        process_LongPath_Delimon(lstBatch[count].Filepath, lstBatch[count].Extension, out iLongPathID, out sFName);
                                        log.WriteLog("LPathID - " + iLongPathID.ToString(), LOG3, SESSION_LOG);
                                        log.WriteLog("sFName - " + sFName.ToString(), LOG3, SESSION_LOG);
                                    }

                                    iPhase = 3;
                                    log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG);
                                    // Subfolder rollover fires when intScanSize is positive and
                                    // the inserted-file count is a multiple of it. With
                                    // intScanSize 1000 and intIncCount starting at 0, the check at
                                    // 0 files only raises intIncCount to 1. At 1000 files
                                    // intIncCount is positive, so IncrementFolder runs before
                                    // intIncCount becomes 2.
                                    if (intScanSize > 0 && (Counter.Files_Inserted % intScanSize == 0))
                                    {
                                        if (Counter.Files_Inserted != 0)
                                        {
                                            if (intIncCount > 0)
                                            {
                                                IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG);
                                            }
                                            intIncCount++;
                                        }
                                        else
                                            intIncCount++;
                                    }

                                    iPhase = 4;
                                    log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG);
                                    // Dates are sent as text in a fixed invariant-culture
                                    // month/day/year format with a 12-hour clock and AM/PM. The
                                    // machine's regional settings therefore do not change the
                                    // stored string.
                                    cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    // The Attributes column is filled from Preferences.EncryptPW
                                    // converted to text, not from the file's attributes.
                                    cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                    // Local files store an upper-cased @File and an original-case
                                    // @Filename. OneDrive files keep @File as built and put their
                                    // OneDrive destination path in @Filename. Both long and short
                                    // paths follow this same rule.
                                    if (lstBatch[count].LongPath)
                                    {
                                        sFilename = AppendBS(BackupSet_Info.Long_Path) + sFName;
                                        if (lstBatch[count].IsOneDriveFile)
                                        {
                                            cmd.Parameters.AddWithValue("@File", sFilename.ToString());
                                            cmd.Parameters.AddWithValue("@Filename", lstBatch[count].OneDriveDestpath.ToString());
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@File", sFilename.ToUpper());
                                            cmd.Parameters.AddWithValue("@Filename", sFilename.ToString());
                                        }
                                        cmd.Parameters.AddWithValue("@LPathID", iLongPathID);
                                    }
                                    else
                                    {
                                        sFilename = lstBatch[count].Filepath.ToString();
                                        if (lstBatch[count].IsOneDriveFile)
                                        {
                                            cmd.Parameters.AddWithValue("@File", sFilename.ToString());
                                            cmd.Parameters.AddWithValue("@Filename", lstBatch[count].OneDriveDestpath.ToString());
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@File", sFilename.ToUpper());
                                            cmd.Parameters.AddWithValue("@Filename", sFilename.ToString());
                                        }
                                        // Zero in LPathID marks a row whose path is stored
                                        // directly rather than through a long-path entry.
                                        cmd.Parameters.AddWithValue("@LPathID", 0);
                                    }
                                    // Copied before the store-name step, so the inner exception
                                    // handler can still name this file if anything below throws.
                                    sMultiFilename = sFilename;
                                    try
                                    {
                                        iPhase = 5;
                                        log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + sFilename, LOG3, DEBUG_LOG);
                                        // The store name is derived from the catalog path, the
                                        // upper-cased extension and the next sequence number,
                                        // Files_Inserted + 1. The same values are copied into the
                                        // ScanEngine statics. Because the count rises only after a
                                        // successful insert, a skipped or failed file's number is
                                        // reused by the next file.
                                        GenerateStoreName genStoreName = new GenerateStoreName();
                                        string sStoreName = genStoreName.StoreNameCreate(sFilename, BackupSet_Info.Next_Extension.ToUpper(), (Counter.Files_Inserted + 1), BackupSet_Info.BackupType, 0, "File");
                                        ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                        ScanEngine.sBit_Backuptype = "File";
                                        ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                        ScanEngine.SplgnType = 0;
                                        ScanEngine.FileCount = (Counter.Files_Inserted + 1);

                                        cmd.Parameters.AddWithValue("@StoreName", sStoreName);

                                        iPhase = 6;
                                        log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG);
                                        // OrigSize comes from the batch entry's FileSize, which is
                                        // also the value the quota arithmetic adds.
                                        cmd.Parameters.AddWithValue("@OrigSize", lstBatch[count].FileSize);

                                        cmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                        cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                        try
                                        {
                                            // A modified date later than dateMax is replaced with
                                            // the current time. The file's last write time is then
                                            // set to match, with any error swallowed so the row is
                                            // still written. The change is made on the batch entry
                                            // itself, so a retry sees the new value. For long
                                            // paths the call uses the catalog path built above.
                                            if (lstBatch[count].ModifiedDate > dateMax)
                                            {
                                                try
                                                {
                                                    lstBatch[count].ModifiedDate = DateTime.Now;
                                                    System.IO.File.SetLastWriteTime(sFilename, lstBatch[count].ModifiedDate);
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        cmd.Parameters.AddWithValue("@ModifiedDate", lstBatch[count].ModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                        cmd.Parameters.AddWithValue("@ProcessStage", "0");
                                        cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                        cmd.Parameters.AddWithValue("@Patch", 0);
                                        cmd.Parameters.AddWithValue("@FullPFolder", "Full");
                                        cmd.Parameters.AddWithValue("@StoreMethod", 1);
                                        cmd.Parameters.AddWithValue("@DependentFolder", "");
                                        cmd.Parameters.AddWithValue("@DependentSN", "");

                                        // The split flag is 1 only when OverrideSplit is on and
                                        // the length read now from disk, not the batch FileSize,
                                        // is at least SplitSizeBytes. With a split size of
                                        // 104,857,600 bytes, a 150,000,000-byte file gets 1 and a
                                        // 50,000,000-byte file gets 0. Any exception while
                                        // checking falls back to 0.
                                        try
                                        {
                                            if (BackupSetUp_INI_Info.OverrideSplit)
                                            {
                                                if (!string.IsNullOrEmpty(sFilename))
                                                {
                                                    Delimon.Win32.IO.FileInfo DeliFileInfo = new Delimon.Win32.IO.FileInfo(sFilename);
                                                    if (DeliFileInfo.Exists)
                                                    {
                                                        if (DeliFileInfo.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        {
                                                            cmd.Parameters.AddWithValue("@Split", 1);
                                                        }
                                                        else
                                                        {
                                                            cmd.Parameters.AddWithValue("@Split", 0);
                                                        }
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
                                            log.WriteLog("Excp(Append_Catalog_MulticoreB(Split)) - " + ex.Message, LOG0, SESSION_LOG);
                                            cmd.Parameters.AddWithValue("@Split", 0);
                                        }

                                        iPhase = 7;
                                        log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG);
                                        // @DrateRelModule is the OverrideDrateRel setting
                                        // written as 1 or 0.
                                        if (BackupSetUp_INI_Info.OverrideDrateRel)
                                            cmd.Parameters.AddWithValue("@DrateRelModule", 1);
                                        else
                                            cmd.Parameters.AddWithValue("@DrateRelModule", 0);
                                        // The cloud location and the four provider IDs are copied
                                        // unchanged from the schedule properties for every row.
                                        cmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);

                                        cmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                        cmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                        cmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                        cmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                        // The row is recorded as scanned only: IsScan 1, IsPrep 0
                                        // and IsTrans 0, alongside ProcessStage "0" above.
                                        cmd.Parameters.AddWithValue("@IsScan", 1);
                                        cmd.Parameters.AddWithValue("@IsPrep", 0);
                                        cmd.Parameters.AddWithValue("@IsTrans", 0);
                                        cmd.Parameters.AddWithValue("@OneDriveDownloadFileID", lstBatch[count].OneDriveFileID);

                                        // The quota applies only when a positive quota is set and
                                        // at least one file is already inserted, so the first file
                                        // is always inserted whatever its size. The quota is in
                                        // megabytes. With a quota of 500, the limit is 524,288,000
                                        // bytes. If 500,000,000 bytes are already inserted, a
                                        // 30,000,000-byte file would bring the total to
                                        // 530,000,000 and is skipped, while a 20,000,000-byte file
                                        // fits.
                                        if (Counter.Files_Inserted > 0 && Sch_Prop.SizeLimitSessionQuota > 0)
                                        {
                                            if (Counter.Bytes_Inserted < (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                                            {
                                                if (lstBatch[count].FileSize + Counter.Bytes_Inserted <= (Sch_Prop.SizeLimitSessionQuota * 1024 * 1024))
                                                {
                                                    cmd.ExecuteNonQuery();
                                                    iRetry = 0;
                                                    log.WriteLog("FILE SELECTED: " + lstBatch[count].Filepath + "  -  (Orig.Size: " + lstBatch[count].FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG);
                                                    Counter.Files_Inserted++;
                                                    Counter.Bytes_Inserted += lstBatch[count].FileSize;
                                                    // After a successful insert, the first OneDrive item
                                                    // whose DestFileName equals this file's destination
                                                    // path is moved to stage 6. If nothing matches, the
                                                    // collection is left unchanged.
                                                    if (lstBatch[count].IsOneDriveFile)
                                                    {
                                                        /*Adjust the stage to 6 for OneDrive files*/
                                                        OneDrive_Files oneDrive_File = lstOneDrive_Coll.FirstOrDefault(item_ => item_.DestFileName == lstBatch[count].OneDriveDestpath.ToString());
                                                        if (oneDrive_File != null)
                                                        {
                                                            oneDrive_File.Stage = 6;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    log.WriteLog("SKIPPED(Session Quota Limt Exceeded) - " + lstBatch[count].Filepath + ", Size - " + SizeSuffix(Convert.ToInt64(lstBatch[count].FileSize)), LOG0, BACKUP_LOG);
                                                    // A skipped long-path file passes the ID produced
                                                    // earlier for it to Delete_LongPath_Entry. Ordinary
                                                    // paths and ID 0 skip this call.
                                                    if (lstBatch[count].LongPath && iLongPathID > 0)
                                                        Delete_LongPath_Entry(iLongPathID);
                                                }
                                            }
                                            // Checked after every quota-gated file, including
                                            // skipped ones. Setting the flag makes the check at
                                            // the top of the loop end the batch before the next
                                            // file.
                                            if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                                            {
                                                log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG);
                                                bSessionQuotaLimitReached = true;
                                            }
                                        }
                                        else
                                        {
                                            // With no quota set, or before the first insert, the
                                            // row is written with no size check, and the counters
                                            // advance just as in the quota branch.
                                            cmd.ExecuteNonQuery();
                                            iRetry = 0;
                                            log.WriteLog("FILE SELECTED: " + lstBatch[count].Filepath + "  -  (Orig.Size: " + lstBatch[count].FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG);
                                            Counter.Files_Inserted++;
                                            Counter.Bytes_Inserted += lstBatch[count].FileSize;
                                            if (lstBatch[count].IsOneDriveFile)
                                            {
                                                /*Adjust the stage to 6 for OneDrive files*/
                                                OneDrive_Files oneDrive_File = lstOneDrive_Coll.FirstOrDefault(item_ => item_.DestFileName == lstBatch[count].OneDriveDestpath.ToString());
                                                if (oneDrive_File != null)
                                                {
                                                    oneDrive_File.Stage = 6;
                                                }
                                            }
                                        }
                                        iPhase = 8;
                                        log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG);
                                    }
                                    catch (Exception ex)
                                    {
                                        // This handler covers the steps from the store name
                                        // through the insert. The first failure retries the same
                                        // file at once, but only while bRBScanFailed is false.
                                        // Otherwise the file is added to the failed collection,
                                        // or, when bRBScanFailed is true, it is classified as
                                        // missing or as an exception.
                                        if (iRetry == 0 && bRBScanFailed == false)
                                        {
                                            iRetry++;
                                            if (!string.IsNullOrEmpty(sFilename))
                                                log.WriteLog("Retry File - " + sFilename + " => " + ex.Message.ToString(), LOG3, DEBUG_LOG);
                                            // Stepping the index back, combined with the loop's
                                            // own increment, processes the same entry again. It
                                            // builds a new SqlCommand, so the parameters are bound
                                            // from scratch.
                                            count--;
                                        }
                                        else
                                        {
                                            if (bRBScanFailed == false)
                                            {
                                                add_To_FailedCollection(lstBatch[count].Filepath);
                                            }
                                            else
                                            {
                                                // When bRBScanFailed is true and the source file is
                                                // gone, only a warning is logged and counted; no
                                                // audit entry is written.
                                                if (System.IO.File.Exists(lstBatch[count].Filepath) == false)
                                                {
                                                    log.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + lstBatch[count].Filepath.ToString(), LOG0, BACKUP_LOG);
                                                    intScanWarningCount++;
                                                }
                                                else
                                                {
                                                    string sValue = "Could not find file";
                                                    string sValue1 = "The path is not of a legal form";
                                                    if (!string.IsNullOrEmpty(sMultiFilename))
                                                        log.WriteLog("Excp(Append_Catalog_MulticoreB) - " + sMultiFilename + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG);
                                                    // Only these two message texts produce an audit
                                                    // entry with code 956 and raise Scan_ExcpCount. Any
                                                    // other error is logged only.
                                                    if (ex.Message.ToString().Contains(sValue) || ex.Message.ToString().Contains(sValue1))
                                                    {
                                                        if (!string.IsNullOrEmpty(sMultiFilename))
                                                        {
                                                            string sMessage = sValue + " or " + sValue1;
                                                            Append_BackupAuditLog(sMultiFilename, sMessage, 956, 0);
                                                            Counter.Scan_ExcpCount++;
                                                        }
                                                    }

                                                    if (bRBScanFailed == false)
                                                    {
                                                        Counter.Files_Inserted_Excp++;
                                                    }
                                                }
                                            }
                                            // Clearing the flag gives the next file its own retry.
                                            iRetry = 0;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // This handler covers earlier steps such as the long-path
                                    // lookup, the rollover and the first parameter bindings. It
                                    // retries once after a five-second pause whatever
                                    // bRBScanFailed is, then either adds the file to the failed
                                    // collection or logs it and counts it as an exception.
                                    if (iRetry == 0)
                                    {
                                        iRetry++;
                                        log.WriteLog("Retry File - " + lstBatch[count].Filepath + " => " + ex.Message.ToString(), LOG3, DEBUG_LOG);
                                        Thread.Sleep(5000);
                                        count--;
                                    }
                                    else
                                    {
                                        if (bRBScanFailed == false)
                                            add_To_FailedCollection(lstBatch[count].Filepath);
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_MulticoreB) - " + lstBatch[count].Filepath + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG);
                                            Counter.Files_Inserted_Excp++;
                                        }
                                        iRetry = 0;
                                    }
                                }
                                cmd.Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception that gets past the per-file handlers ends the loop for the
                        // rest of the batch. It is logged with the last phase reached.
                        log.WriteLog("Excp(Append_Catalog_MulticoreB) - Phase - " + iPhase + " :: " + ex.Message.ToString(), LOG0, BACKUP_LOG);
                    }
                    finally
                    {
                        sqlCon.Close();
                        sqlCon.Dispose();
                    }
                }

                if (strNpLog == "DB" || strNpLog == "DB-Scan")
                {
                    // Stops the accumulated timer and logs its elapsed time, formatted by
                    // FormattedTimeFromMilliSecond_DB, with an end marker and a blank separator
                    // line.
                    swScanDB.Stop();
                    string sTime_Catalog_Inserter = FormattedTimeFromMilliSecond_DB(swScanDB.Elapsed);
                    log.WriteLog("Append_Catalog_MulticoreB => swScanDB : " + sTime_Catalog_Inserter, LOG0, BACKUP_LOG);
                    log.WriteLog("Append_Catalog_MulticoreB => End.", LOG0, BACKUP_LOG);
                    log.WriteLog(" ", LOG0, BACKUP_LOG);
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the loop, such as building the connection or opening
                // it. They are logged with whatever phase was last recorded.
                log.WriteLog("Excp(Append_Catalog_MulticoreB) - Phase - " + iPhase + " :: " + ex.Message.ToString(), LOG0, BACKUP_LOG);
            }
        }
    }
}
