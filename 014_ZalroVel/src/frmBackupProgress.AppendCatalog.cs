/*
 * Adds the files chosen for a backup run to the catalog database and records audit rows for files
 * that cannot be catalogued. Append_Catalog walks lstFinalList in order and inserts one [Catalog]
 * row per file over an OleDb connection. It enforces an optional per-session size quota and moves
 * to a new sub-folder each time the inserted-file count reaches a multiple of intScanSize. It
 * updates the shared Counter totals and stage flags on OneDrive items. Failed inserts get one
 * immediate retry. Known database lock or state errors are retried with delays, and may reopen the
 * connection while keeping the current list position. Append_BackupAuditLog writes one
 * [BackupAuditLog] row through OleDb or SqlClient, depending on DBConn.DB_Type, and also adds to
 * Counter, which Append_Catalog offsets when it calls it.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Threading;
using System.IO;
using Delimon.Win32.IO;
using Delimon.Win32.IO.Statistics;
using System.Linq;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region Append_Catalog
        /// <summary>
        /// Catalogs every entry of lstFinalList from index 0 upward. It stops early on cancel or
        /// when the session quota reaches 99 percent. Counter.Files_Inserted and
        /// Counter.Bytes_Inserted are read and written here and carry over between calls, so the
        /// quota check and the sub-folder rollover depend on what earlier work already inserted.
        /// </summary>
        private void Append_Catalog()
        {
            // Phase marker, set to 1 through 7 as each item moves through the loop. It is declared
            // outside the try so every catch, including the outermost, can report which phase
            // failed.
            int tries = 0;
            try
            {
                // Per-item retry flag: 0 means the current item has not yet used its one immediate
                // retry. It is reset to 0 after a successful insert or after a failure has been
                // finally handled.
                int retries = 0;
                string sCurrentFile = "";
                log.WriteLog("Calling(Append_Catalog)", LOG3, SESSION_LOG, "S");

                // Timing is collected only in the "DB" and "DB-Scan" log modes. The same check at
                // the end stops swScanDB and logs the elapsed time.
                if (strNpLog == "DB" || strNpLog == "DB-Scan")
                {
                    log.WriteLog("Calling Append_Catalog() => Begin.", LOG0, BACKUP_LOG, "S");
                    swScanDB.Start();
                }

                // OleDb binds parameters by position, not by name, so the AddWithValue calls below
                // must follow exactly this column order. Moving or dropping one call shifts every
                // later value into the wrong column.
                String sURLCat = "INSERT INTO [Catalog](DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN, Split, DrateRelModule, CloudBackupLocation, S3ID, ODID, GDID, DBXID, OneDriveDownloadFileID)  VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, @Split, @DrateRelModule, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, @OneDriveDownloadFileID)";
                // Both retry budgets count for the whole call, not per file. After MDB_RETRY_COUNT
                // delayed retries of one kind, later errors of that kind are no longer retried.
                int iMDbCnt = 0;
                int iMDbLclCnt = 0;
                // Declared outside the connection loop, so a reconnect resumes at the same list
                // position instead of starting over.
                int count = 0; // read lstFinalList files from 0 index
                // Each pass opens one connection. The loop ends through the break at the bottom,
                // unless a reconnect path uses continue to open a new connection.
                while (true)
                {
                    using (OleDbConnection oleSqlConn = new OleDbConnection(DBConn.ConnString_TransDB))
                    {
                        // Open sits outside the try that follows, so a failure to open goes
                        // straight to the outermost catch and ends the whole method.
                        oleSqlConn.Open();

                        try
                        {
                            // Set only when a "placed in a state by user" error needs a fresh
                            // connection. It is re-created as false with each new connection.
                            bool bReconnect = false;
                            while (count < lstFinalList.Count)
                            {
                                // A new command is built for every attempt, so each retry, whether
                                // through count - 1 or continue, starts with an empty parameter
                                // list. Re-adding parameters to the same command would break the
                                // positional order.
                                using (OleDbCommand oSCommand = new OleDbCommand(sURLCat, oleSqlConn))
                                {
                                    try
                                    {
                                        string sData = "";
                                        int iLPathID = 0;
                                        string sFName = "";

                                        tries = 1;
                                        log.WriteLog("AppCat - Phase - " + tries + "; File - " + lstFinalList[count].Filepath, LOG3, DEBUG_LOG, "S");

                                        // This break leaves only the inner while. count is not
                                        // advanced, the remaining items are not catalogued, and
                                        // the method ends through the break after the finally.
                                        // bSessionQuotaLimitReached is set further down, so it
                                        // stops the run at the start of the next item.
                                        if (this.sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached) { break; } // BREAK OUT OF THE WHILE

                                        if (lstFinalList[count].LongPath)
                                        {
                                            tries = 2;
                                            log.WriteLog("AppCat - Phase - " + tries, LOG3, DEBUG_LOG, "S");

                                            // Fills iLPathID and sFName for long paths. sFName
                                            // forms the stored file name, iLPathID goes into
                                            // @LPathID, and iLPathID is also used to delete the
                                            // long-path entry if the quota skips this file.
                                            process_LongPath_Delimon(lstFinalList[count].Filepath, lstFinalList[count].Extension, out iLPathID, out sFName, "");

                                            log.WriteLog("LPathID - " + iLPathID.ToString(), LOG3, SESSION_LOG, "S");
                                            log.WriteLog("sFName - " + sFName.ToString(), LOG3, SESSION_LOG, "S");
                                        }

                                        tries = 3;
                                        log.WriteLog("AppCat - Phase - " + tries, LOG3, DEBUG_LOG, "S");

                                        // RESET Sub-Folder if DB limit reached
                                        if (intScanSize > 0 && Counter.Files_Inserted % intScanSize == 0)
                                        {
                                            // Rolls the sub-folder over each time a full block of
                                            // intScanSize files has been inserted. For example,
                                            // with intScanSize 1000 and intIncCount 0, the check
                                            // at 0 inserts only raises intIncCount to 1. At 1000
                                            // inserts intIncCount is above 0, so IncrementFolder
                                            // runs before the 1001st row is added. The check runs
                                            // at the start of each item, before its insert.
                                            if (Counter.Files_Inserted != 0)
                                            {
                                                if (intIncCount > 0)
                                                {
                                                    IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                    log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                                }
                                                intIncCount += 1;
                                            }
                                            else
                                            {
                                                intIncCount += 1;
                                            }
                                        }


                                        tries = 4;
                                        log.WriteLog("AppCat - Phase - " + tries, LOG3, DEBUG_LOG, "S");

                                        // The timestamp is stored as text in the machine's current
                                        // culture format.
                                        oSCommand.Parameters.AddWithValue("@DateStamp", System.DateTime.Now.ToString());
                                        oSCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                        oSCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                        oSCommand.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                        // For long paths, the stored name is the long-path folder
                                        // plus the name returned by process_LongPath_Delimon, not
                                        // the original path.
                                        if (lstFinalList[count].LongPath)
                                        {
                                            // Build Longpath Filename differently
                                            sData = AppendBS(BackupSet_Info.Long_Path) + sFName;

                                            // OneDrive rows keep the path unchanged in File and
                                            // put OneDriveDestpath in Filename. Other rows store
                                            // the uppercased path in File and the path in its
                                            // original case in Filename.
                                            if (lstFinalList[count].IsOneDriveFile)
                                            {
                                                oSCommand.Parameters.AddWithValue("@File", sData.ToString());
                                                oSCommand.Parameters.AddWithValue("@Filename", lstFinalList[count].OneDriveDestpath.ToString());
                                            }
                                            else
                                            {
                                                oSCommand.Parameters.AddWithValue("@File", sData.ToUpper());
                                                oSCommand.Parameters.AddWithValue("@Filename", sData.ToString());
                                            }

                                            oSCommand.Parameters.AddWithValue("@LPathID", iLPathID);
                                        }
                                        else
                                        {
                                            // Short paths are stored as listed, with LPathID 0 to
                                            // show that no long-path record is linked.
                                            sData = lstFinalList[count].Filepath.ToString();

                                            if (lstFinalList[count].IsOneDriveFile)
                                            {
                                                oSCommand.Parameters.AddWithValue("@File", sData.ToString());
                                                oSCommand.Parameters.AddWithValue("@Filename", lstFinalList[count].OneDriveDestpath.ToString());
                                            }
                                            else
                                            {
                                                oSCommand.Parameters.AddWithValue("@File", sData.ToUpper());
                                                oSCommand.Parameters.AddWithValue("@Filename", sData.ToString());
                                            }

                                            oSCommand.Parameters.AddWithValue("@LPathID", 0);
                                        }

                                        // sCurrentFile lives outside the loops so the catch can log and
                                        // audit the path being inserted.
                                        sCurrentFile = sData;

                                        try
                                        {
                                            tries = 5;
                                            log.WriteLog("AppCat - Phase - " + tries + "; File - " + sData, LOG3, DEBUG_LOG, "S");

                                            // The sequence number is Files_Inserted + 1, which is
                                            // the position this file takes if its insert succeeds.
                                            // After 41 inserts it is 42. A skipped or failed file
                                            // leaves the count unchanged, so the next file
                                            // receives the same number.
                                            GenerateStoreName lclStore = new GenerateStoreName();
                                            string StoreDataDet = lclStore.StoreNameCreate(sData, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "File"); //Bit_BackupType = "File"

                                            // These static ScanEngine fields repeat the same
                                            // arguments just passed to StoreNameCreate. They are
                                            // shared state, overwritten for every item.
                                            ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                            ScanLibrary.ScanEngine.sBit_Backuptype = "File";
                                            ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                            ScanLibrary.ScanEngine.SplgnType = 0;
                                            ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;

                                            oSCommand.Parameters.AddWithValue("@StoreName", StoreDataDet);
                                            // OrigSize comes from the list entry, while the Split
                                            // decision below reads the length from disk.
                                            oSCommand.Parameters.AddWithValue("@OrigSize", lstFinalList[count].FileSize); // Orig Size
                                            oSCommand.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                            oSCommand.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                            try
                                            {
                                                // A modified date later than dateMax is replaced
                                                // with the current time, both in the list entry and
                                                // in the file's last-write time on disk. Any failure
                                                // to set the time on disk is ignored, so the row
                                                // still gets the replaced date.
                                                if (lstFinalList[count].ModifiedDate > dateMax)
                                                {
                                                    lstFinalList[count].ModifiedDate = DateTime.Now;

                                                    try
                                                    {
                                                        System.IO.File.SetLastWriteTime(sData, lstFinalList[count].ModifiedDate);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }

                                            // Stored as text in the current culture, like
                                            // DateStamp.
                                            oSCommand.Parameters.AddWithValue("@ModifiedDate", lstFinalList[count].ModifiedDate.ToString());
                                            // Every row starts as a full backup entry at stage 0,
                                            // with Patch 0, StoreMethod 1 and no dependent folder
                                            // or set.
                                            oSCommand.Parameters.AddWithValue("@ProcessStage", "0");
                                            // Uses Next_SubFolder after any rollover above,
                                            // prefixed with "/".
                                            oSCommand.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                            oSCommand.Parameters.AddWithValue("@Patch", 0);
                                            oSCommand.Parameters.AddWithValue("@FullPFolder", "Full");
                                            oSCommand.Parameters.AddWithValue("@StoreMethod", 1);
                                            oSCommand.Parameters.AddWithValue("@DependentFolder", "");
                                            oSCommand.Parameters.AddWithValue("@DependentSN", "");

                                            // Split Setting
                                            try
                                            {
                                                // Split is 1 only when the override is on, the path
                                                // is non-empty, the file exists, and its length on
                                                // disk is at least SplitSizeBytes. For example, a
                                                // 150 MB file with a 100 MB threshold gets 1. A
                                                // missing file or a 99 MB file gets 0.
                                                if (BackupSetUp_INI_Info.OverrideSplit)
                                                {
                                                    if (!string.IsNullOrEmpty(sData))
                                                    {
                                                        Delimon.Win32.IO.FileInfo f = new Delimon.Win32.IO.FileInfo(sData);

                                                        if (f.Exists)
                                                        {
                                                            if (f.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                            {
                                                                oSCommand.Parameters.AddWithValue("@Split", 1);
                                                            }
                                                            else
                                                            {
                                                                oSCommand.Parameters.AddWithValue("@Split", 0);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            oSCommand.Parameters.AddWithValue("@Split", 0);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        oSCommand.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                                else
                                                {
                                                    oSCommand.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            catch (Exception exxSplit)
                                            {
                                                log.WriteLog("Excp(Append_Catalog(Split)) - " + exxSplit.Message, LOG0, SESSION_LOG, "S");
                                                oSCommand.Parameters.AddWithValue("@Split", 0);
                                            }

                                            // Mark the DrateRel Supported Files
                                            if (BackupSetUp_INI_Info.OverrideDrateRel)
                                            {
                                                // The DrateRel flag comes from the backup set-up
                                                // settings and is the same for every row in the run,
                                                // not decided per file.
                                                oSCommand.Parameters.AddWithValue("@DrateRelModule", 1);
                                            }
                                            else
                                            {
                                                oSCommand.Parameters.AddWithValue("@DrateRelModule", 0);
                                            }

                                            oSCommand.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                            oSCommand.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                            oSCommand.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                            oSCommand.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                            oSCommand.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                            oSCommand.Parameters.AddWithValue("@OneDriveDownloadFileID", lstFinalList[count].OneDriveFileID);



                                            tries = 6;
                                            log.WriteLog("AppCat - Phase - " + tries, LOG3, DEBUG_LOG, "S");

                                            // The quota applies only when a limit is set and at
                                            // least one file is already counted, so the first file
                                            // of a fresh run is always inserted.
                                            // SizeLimitSessionQuota is in megabytes and is
                                            // converted to bytes by multiplying by 1024 twice.
                                            if (Counter.Files_Inserted > 0 && Sch_Prop.SizeLimitSessionQuota > 0) // Check if SessionQuota is enabled and previous session continuation..
                                            {
                                                // When the bytes already inserted reach the limit,
                                                // the file is neither inserted nor logged as
                                                // skipped. Only the 99 percent check below then
                                                // runs.
                                                if (Counter.Bytes_Inserted < Sch_Prop.SizeLimitSessionQuota * 1024 * 1024)
                                                {
                                                    // For example, a 500 MB quota is 524,288,000 bytes.
                                                    // With 520,000,000 bytes inserted, a 5,000,000-byte
                                                    // file brings the total to 525,000,000, so it is
                                                    // skipped. A 4,000,000-byte file fits and is
                                                    // inserted.
                                                    if ((lstFinalList[count].FileSize + Counter.Bytes_Inserted) <= Sch_Prop.SizeLimitSessionQuota * 1024 * 1024)
                                                    {
                                                        // Success clears the retry flag, so the next file
                                                        // gets its own immediate retry.
                                                        oSCommand.ExecuteNonQuery();
                                                        retries = 0;

                                                        log.WriteLog("FILE SELECTED: " + lstFinalList[count].Filepath + "  -  (Orig.Size: " + lstFinalList[count].FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                                        Counter.Files_Inserted += 1;
                                                        Counter.Bytes_Inserted += lstFinalList[count].FileSize;

                                                        if (lstFinalList[count].IsOneDriveFile)
                                                        {
                                                            // Only the first OneDrive item with a matching
                                                            // Filepath is moved to stage 6. A file with no match
                                                            // changes nothing.
                                                            var od = lstOneDrive_Coll.FirstOrDefault(x => x.Filepath == lstFinalList[count].Filepath.ToString());
                                                            if (od != null)
                                                            {
                                                                od.Stage = 6;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("SKIPPED(Session Quota Limt Exceeded) - " + lstFinalList[count].Filepath + ", Size - " + SizeSuffix(Convert.ToInt64(lstFinalList[count].FileSize)), LOG0, BACKUP_LOG, "S");

                                                        // Removes the long-path record that
                                                        // process_LongPath_Delimon created for this file, so
                                                        // no record is left behind for a file that was not
                                                        // catalogued.
                                                        if (lstFinalList[count].LongPath && iLPathID > 0)
                                                        {
                                                            Delete_LongPath_Entry(iLPathID);
                                                        }
                                                    }
                                                }

                                                // Sets the flag after the current file is handled.
                                                // The check at the top of the loop then stops the
                                                // run before the next file.
                                                if (Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                                                {
                                                    log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                                    bSessionQuotaLimitReached = true; // BREAK OUT OF THE WHILE
                                                }
                                            }
                                            else
                                            {
                                                // Used when no quota is set or nothing has been
                                                // inserted yet. Inserts and counting run without any
                                                // size check.
                                                oSCommand.ExecuteNonQuery();
                                                retries = 0;

                                                log.WriteLog("FILE SELECTED: " + lstFinalList[count].Filepath + "  -  (Orig.Size: " + lstFinalList[count].FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                                Counter.Files_Inserted += 1;
                                                Counter.Bytes_Inserted += lstFinalList[count].FileSize;

                                                if (lstFinalList[count].IsOneDriveFile)
                                                {
                                                    var od = lstOneDrive_Coll.FirstOrDefault(x => x.Filepath == lstFinalList[count].Filepath.ToString());
                                                    if (od != null)
                                                    {
                                                        od.Stage = 6;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // First failure of an item, when no rollback scan has
                                            // failed. count - 1 cancels the count + 1 at the end
                                            // of the iteration, so the same item is rebuilt and
                                            // tried once more, with no delay.
                                            if (retries == 0 && !bRBScanFailed)
                                            {
                                                retries = retries + 1;
                                                if (!string.IsNullOrEmpty(sData))
                                                {
                                                    log.WriteLog("Retry File - " + sData + " => " + ex.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                                }
                                                count = count - 1;
                                            }
                                            else
                                            {
                                                // This error needs a new connection. break leaves
                                                // the item loop before count is advanced, and the
                                                // reconnect check below then reopens the connection
                                                // and tries the same item again.
                                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                {
                                                    if (iMDbCnt < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iMDbCnt = iMDbCnt + 1;
                                                        // Cannot retry with current connection object, need to recreate conn. object.
                                                        bReconnect = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(Append_Catalog(N)(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }

                                                // A locked-record error is retried on the same
                                                // connection. continue skips the count + 1 at the
                                                // end of the iteration, so the same item is rebuilt
                                                // with a new command after MDB_DELAY.
                                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    if (iMDbLclCnt < MDB_RETRY_COUNT)
                                                    {
                                                        Thread.Sleep(MDB_DELAY);
                                                        iMDbLclCnt += 1;
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(Append_Catalog(N)(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }

                                                // This also catches a lock error whose retries are
                                                // used up. Such errors are recorded through
                                                // WriteBackupErrorinSessioninfo and sScan_DBError,
                                                // and the file is not added to the failed
                                                // collection.
                                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                {
                                                    sScan_DBError = ex.Message.ToString();

                                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                                }
                                                else
                                                {
                                                    // Any other error: the file goes to the failed
                                                    // collection, unless a rollback scan has failed. In
                                                    // that case a missing file counts as a scan warning,
                                                    // and anything else is logged against the current
                                                    // file.
                                                    if (!bRBScanFailed)
                                                    {
                                                        add_To_FailedCollection(lstFinalList[count].Filepath);
                                                    }
                                                    else if (System.IO.File.Exists(lstFinalList[count].Filepath) == false)
                                                    {
                                                        log.WriteLog("WARN: Either this File/Folder cannot be accessed, or has been deleted. " + lstFinalList[count].Filepath.ToString(), LOG0, BACKUP_LOG, "S");
                                                        intScanWarningCount += 1;
                                                    }
                                                    else
                                                    {
                                                        // Only these two message texts lead to an audit row.
                                                        // Other exceptions for existing files are only
                                                        // logged.
                                                        string sExMsg = "Could not find file";
                                                        string sExMsgT = @"The path is not of a legal form";

                                                        if (!string.IsNullOrEmpty(sCurrentFile))
                                                        {
                                                            log.WriteLog("Excp(Append_Catalog(N)) - " + sCurrentFile + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                                        }

                                                        if (ex.Message.ToString().Contains(sExMsg) || ex.Message.ToString().Contains(sExMsgT))
                                                        {
                                                            if (!string.IsNullOrEmpty(sCurrentFile))
                                                            {
                                                                string ExMsg = sExMsg + " or " + sExMsgT;

                                                                // The audit row uses code 956 and size 0, so
                                                                // Bytes_Inserted is unchanged. Append_BackupAuditLog
                                                                // increases Files_Inserted when the set is not BMR,
                                                                // and the next line takes that back.
                                                                Append_BackupAuditLog(sCurrentFile, ExMsg, 956, 0);
                                                                Counter.Scan_ExcpCount += 1;
                                                                Counter.Files_Inserted -= 1; // Misintepreted as success by Append_BackupAuditLog
                                                            }
                                                        }

                                                        if (!bRBScanFailed)
                                                        {
                                                            Counter.Files_Inserted_Excp += 1;
                                                        }
                                                    }

                                                    // The failure is final for this item. The flag is
                                                    // cleared so the next item gets its own retry.
                                                    retries = 0;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex) // Exception in general loop
                                    {
                                        // Catches failures outside the insert block, such as
                                        // long-path processing, the sub-folder rollover or
                                        // building the path parameters. Unlike the inner retry,
                                        // this one waits 5 seconds and does not check
                                        // bRBScanFailed.
                                        if (retries == 0)
                                        {
                                            retries = retries + 1;
                                            log.WriteLog("Retry File - " + lstFinalList[count].Filepath + " => " + ex.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                            Thread.Sleep(5000);
                                            count = count - 1;
                                        }
                                        else
                                        {
                                            // Same handling as the inner catch: a new connection
                                            // for the state error, and a delayed retry on the same
                                            // connection for the lock error.
                                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                            {
                                                if (iMDbCnt < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    iMDbCnt = iMDbCnt + 1;
                                                    // Cannot retry with current connection object, need to recreate conn. object.
                                                    bReconnect = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    log.WriteLog("Excp(Append_Catalog(N)(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                }
                                            }

                                            if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                if (iMDbLclCnt < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    iMDbLclCnt += 1;
                                                    continue;
                                                }
                                                else
                                                {
                                                    log.WriteLog("Excp(Append_Catalog(N)(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                                }
                                            }

                                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                sScan_DBError = ex.Message.ToString();

                                                WriteBackupErrorinSessioninfo(sScan_DBError);
                                            }
                                            else
                                            {
                                                // If no rollback scan has failed, the file goes to
                                                // the failed collection. Otherwise the error is
                                                // logged with its phase and counted in
                                                // Files_Inserted_Excp.
                                                if (!bRBScanFailed)
                                                {
                                                    add_To_FailedCollection(lstFinalList[count].Filepath);
                                                }
                                                else
                                                {
                                                    log.WriteLog("Excp(Append_Catalog) - Phase - " + tries + " :: " + lstFinalList[count].Filepath + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                                    Counter.Files_Inserted_Excp += 1;
                                                }

                                                retries = 0;
                                            }
                                        }
                                    }

                                    // The using block also disposes the command. Any break or
                                    // continue above leaves the using block before this line.
                                    oSCommand.Dispose();

                                    tries = 7;
                                    log.WriteLog("AppCat - Phase - " + tries, LOG3, DEBUG_LOG, "S");
                                }
                                // Reached only when no break or continue happened above, so every
                                // retry path stays on the same item.
                                count = count + 1;
                            }

                            // continue runs the finally first, closing this connection before the
                            // outer loop opens a new one.
                            if (bReconnect)
                            {
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Handles exceptions that escaped the per-item handlers. For the state
                            // error, the connection is reopened after MDB_DELAY and the run
                            // resumes at the current count, within the shared iMDbCnt budget.
                            if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                            {
                                if (iMDbCnt < MDB_RETRY_COUNT)
                                {
                                    Thread.Sleep(MDB_DELAY);
                                    iMDbCnt = iMDbCnt + 1;
                                    continue;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Append_Catalog(N)(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                            }

                            // Any other error ends the run after it is recorded. The break below
                            // leaves the loop with the remaining items not catalogued.
                            if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sScan_DBError = ex.Message.ToString();

                                WriteBackupErrorinSessioninfo(sScan_DBError);
                            }

                            log.WriteLog("Excp(Append_Catalog) - Phase - " + tries + " :: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                        finally
                        {
                            // Runs on every exit from the try, including the continue paths that
                            // reopen the connection.
                            oleSqlConn.Close();
                            oleSqlConn.Dispose();
                        }
                        // Normal end: reached after the list is done, after a cancel or quota
                        // stop, or after an unrecovered connection-level error.
                        break; // Safe exit
                    }
                }

                // Ends the timing started at the top, using the same log-mode check.
                if (strNpLog == "DB" || strNpLog == "DB-Scan")
                {
                    swScanDB.Stop();
                    string sTime = FormattedTimeFromMilliSecond_DB(swScanDB.Elapsed);
                    log.WriteLog("Append_Catalog() => swScanDB : " + sTime, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("Append_Catalog() => End.", LOG0, BACKUP_LOG, "S");
                    log.WriteLog(" ", LOG0, BACKUP_LOG, "S");
                }
            }
            catch (Exception ex)
            {
                // Catches failures to open the connection and anything else that escapes. The
                // method then returns with the phase logged, and the items not yet catalogued stay
                // out of the catalog.
                log.WriteLog("Excp(Append_Catalog) - Phase - " + tries + " :: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
        #endregion

        #region Append_BackupAuditLog
        /// <summary>
        /// Writes one audit row for a file and its exception text and code. When the set is not
        /// BMR, it also adds one file and dFSize bytes to Counter. Append_Catalog passes size 0 and
        /// subtracts the file again afterwards.
        /// </summary>
        private void Append_BackupAuditLog(string sFilename, string sException, int iExcepCode, double dFSize)
        {
            try
            {
                log.WriteLog("Calling Append_BackupAuditLog()...", LOG3, SESSION_LOG, "S");

                // Retry budgets for this call only, separate from those in Append_Catalog.
                int iMDbCnt = 0;
                int iMDbLclCnt = 0;
                // The OleDb branch binds these parameters by position, so the AddWithValue order
                // must match this column list.
                String sURLCat = "INSERT INTO [BackupAuditLog](DateStamp, SetNameID, [Extension], [File], [Filename], [Exception], ExcepCode)  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Filename, @Exception, @ExcepCode)";

                log.WriteLog("QUERY - " + sURLCat, LOG3, SESSION_LOG, "S");

                sFilename = sFilename.Replace("'", "''"); // Handle SQL Single quote in string data

                // DB_Type 0 uses OleDb with delayed retries. Any other value uses SqlClient, makes
                // one attempt and has no retry.
                if (DBConn.DB_Type == 0)
                {
                    // Each pass opens a new connection. A continue in either catch retries the
                    // whole insert on a fresh connection, and the break at the end stops after one
                    // pass.
                    while (true)
                    {
                        // Uses DBConn.ConnectionString, not the ConnString_TransDB connection that
                        // Append_Catalog uses.
                        using (OleDbConnection oleSqlConn = new OleDbConnection(DBConn.ConnectionString))
                        {
                            oleSqlConn.Open();

                            try
                            {
                                using (OleDbCommand oSCommand = new OleDbCommand(sURLCat, oleSqlConn))
                                {
                                    try
                                    {
                                        // Current-culture text, while the SqlClient branch formats
                                        // the date in a fixed invariant pattern.
                                        oSCommand.Parameters.AddWithValue("@DateStamp", System.DateTime.Now.ToString());
                                        oSCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                        oSCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                        // Same convention as the catalog: uppercased name in File,
                                        // original case in Filename.
                                        oSCommand.Parameters.AddWithValue("@File", sFilename.ToUpper());
                                        oSCommand.Parameters.AddWithValue("@Filename", sFilename.ToString());
                                        oSCommand.Parameters.AddWithValue("@Exception", sException);
                                        oSCommand.Parameters.AddWithValue("@ExcepCode", iExcepCode);
                                        oSCommand.ExecuteNonQuery();

                                        // Counted only after ExecuteNonQuery succeeds, so a failed
                                        // audit insert leaves Counter unchanged.
                                        if (!BackupSet_Info.BMR)
                                        {
                                            Counter.Files_Inserted += 1;
                                            Counter.Bytes_Inserted += dFSize;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The continue here restarts the outer while, which runs
                                        // the finally to close this connection and then opens a
                                        // new one, after MDB_DELAY.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iMDbCnt < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iMDbCnt = iMDbCnt + 1;
                                                continue;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_BackupAuditLog(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }

                                        // Lock errors get their own budget, also retried on a new
                                        // connection.
                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iMDbLclCnt < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iMDbLclCnt += 1;
                                                continue;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_BackupAuditLog(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }

                                        // As in Append_Catalog, a lock error whose retries are
                                        // used up falls into this branch and is recorded as the
                                        // scan database error.
                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            sScan_DBError = ex.Message.ToString();

                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                        }

                                        // Reached only when no retry was taken, so each final
                                        // failure is logged once to the backup log.
                                        log.WriteLog("Excp(Append_BackupAuditLog) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    }

                                    oSCommand.Dispose();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Catches failures outside the parameter and insert block, such as
                                // creating the command, with the same retry rules and shared
                                // budgets.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iMDbCnt < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iMDbCnt = iMDbCnt + 1;
                                        continue;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_BackupAuditLog(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }

                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iMDbLclCnt < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iMDbLclCnt += 1;
                                        continue;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_BackupAuditLog(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }

                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();

                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }

                                log.WriteLog("Excp(Append_BackupAuditLog) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            finally
                            {
                                oleSqlConn.Close();
                                oleSqlConn.Dispose();
                            }
                        }
                        // Leaves the retry loop after the first pass that did not continue.
                        break;
                    }
                }
                else
                {
                    // Opened outside the try, so a failure to open is caught only by the method's
                    // outermost catch.
                    using (SqlConnection sqlConn = new SqlConnection(DBConn.ConnectionString))
                    {
                        sqlConn.Open();

                        try
                        {
                            using (SqlCommand msSCommand = new SqlCommand(sURLCat, sqlConn))
                            {
                                try
                                {
                                    // Month/day/year with a 12-hour clock and an AM/PM designator,
                                    // fixed by the invariant culture so the text does not depend
                                    // on the machine's regional settings.
                                    msSCommand.Parameters.AddWithValue("@DateStamp", System.DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    msSCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    msSCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    msSCommand.Parameters.AddWithValue("@File", sFilename.ToUpper());
                                    msSCommand.Parameters.AddWithValue("@Filename", sFilename.ToString());
                                    msSCommand.Parameters.AddWithValue("@Exception", sException);
                                    msSCommand.Parameters.AddWithValue("@ExcepCode", iExcepCode);
                                    msSCommand.ExecuteNonQuery();

                                    if (!BackupSet_Info.BMR)
                                    {
                                        Counter.Files_Inserted += 1;
                                        Counter.Bytes_Inserted += dFSize;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // In this branch, insert failures go only to the session log,
                                    // at LOG3, and are not retried or recorded as a scan database
                                    // error.
                                    log.WriteLog("Excp(Append_BackupAuditLog) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }

                                msSCommand.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        finally
                        {
                            // Runs whether or not the insert succeeded.
                            sqlConn.Close();
                            sqlConn.Dispose();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures to open the connection and any other unexpected error. The
                // method then returns without writing the row or changing Counter.
                log.WriteLog("Excp(Append_BackupAuditLog) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }
        #endregion


    }
}
