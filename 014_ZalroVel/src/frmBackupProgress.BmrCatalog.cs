/*
 * Records each bare-metal image file as one row in the Catalog_Temp table of the transaction
 * database, and closes the scan with count updates, an audit update and a summary.
 * Append_Catalog_BMR first picks the backup target and its location code. It then maps paths over
 * 255 characters to a long-path id and moves to the next subfolder when the scan-size step is
 * reached. Next it measures the original and prepared sizes, renames .vhd images to .vhdx when the
 * BMR INI asks for VHDX, inserts the row and adds the result to the shared counters and progress
 * objects. Database-state and lock errors are retried through goto labels, with either a new
 * connection or the same one. Scan_Final_Update runs once the scan is over and logs the totals
 * that Append_Catalog_BMR has built up in Counter.
 */
using System;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// This function will update BackupProgess DBTemp;
        /// </summary>
        private void Append_Catalog_BMR(string sFilepath, string sExt, long lFileSize, string sStoreName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
        {
            // iFS records the phase reached so far, and every exception log shows it. A value of 7
            // or more means the INSERT has already run, and the first-failure handlers then stop
            // jumping back to RETRY1, so the same row cannot be inserted twice.
            int iFS = 0;
            // iRetry is declared outside both retry labels, so it keeps its value when the code
            // reconnects. A value of 0 means there has been no failure since the last success, and
            // 1 means the next failure takes the lock checks and is counted.
            int iRetry = 0;
            try
            {
                log.WriteLog("Calling(Append_Catalog_BMR) FileName : " + sFilepath.ToString(), LOG3, SESSION_LOG);

                // This cancel check runs before any database work. ToUpper makes it match any
                // casing of "cancel".
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    UpdateToolStripStatus("Cancelling backup...");
                    return;
                }
                Boolean bLongPath = false;
                // The OleDb provider binds parameters by position, not by name. The AddWithValue
                // calls below must therefore follow exactly the order of this VALUES list, which
                // has 29 entries from @DateStamp to @DBXID. Inserting or moving a column means
                // moving its AddWithValue call to the same place.
                string sCmd = "INSERT INTO [Catalog_Temp](DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName,"
                        + "OrigSize, EncryptMethod, "
                        + " BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN, "
                        + " [Status], PrepSize, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID) "
                        + " VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName,"
                        + " @OrigSize, @EncryptMethod, "
                        + " @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, "
                        + " @Status, @PrepSize, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID) ";

                // Both counters are declared before RETRY1, so a jump back does not reset them.
                // Each one limits its kind of retry to MDB_RETRY_COUNT for the whole call, counted
                // across all the catch blocks that share it.
                int iRetry_MDB = 0;
                int iRetry_Lock = 0;
            // A jump to RETRY1 leaves the using block, which disposes the current connection, and
            // then builds and opens a new one.
            RETRY1:
                using (OleDbConnection MyOleCon = new OleDbConnection(DBConn.ConnString_TransDB))
                {
                    log.WriteLog("Calling(Append_Catalog_BMR) - opening TransDB connection", LOG3, SESSION_LOG);
                    // A failure to open is not retried. It goes to the outermost catch and ends
                    // the call.
                    MyOleCon.Open();
                    int iLockAtTry = 0;
                    // A jump to RETRY2 keeps the open connection but builds a new command with an
                    // empty parameter list. Every parameter is then added again from the start, so
                    // the positional order stays intact.
                    RETRY2:
                    try
                    {
                        // This snapshot lets the finally block tell a lock retry, which raised
                        // iRetry_Lock, from any other way out of the try.
                        iLockAtTry = iRetry_Lock;
                        using (OleDbCommand MyCmdInsert = new OleDbCommand(sCmd, MyOleCon))
                        {
                            try
                            {
                                int iLPathID = 0;
                                string sFName = "";
                                iFS = 1;
                                log.WriteLog("AppCat - Phase - " + iFS + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");
                                // This is checked again here because a jump back from a long retry
                                // wait also comes through this point.
                                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                {
                                    return;
                                }
                                // The pause runs on every attempt, including each retry through
                                // RETRY1 or RETRY2.
                                Thread.Sleep(2000);
                                string strBackupPath = "";
                                // The flags are checked in order: cloud first, then local mirror,
                                // then copy to disk. If none is set, the copy-to-disk code and
                                // path are used. The code is written into the shared
                                // Sch_Prop.BackupLocation, which later fills @BackupLocation.
                                // strBackupPath is used to find the stored image file.
                                if (Sch_Prop.bCloudService)//Cloud
                                {
                                    Sch_Prop.BackupLocation = "0010";
                                    strBackupPath = Sch_Prop.CloudServices_Path;
                                }
                                else if (Sch_Prop.bLocalMirror)//LocaMirror
                                {
                                    Sch_Prop.BackupLocation = "0100";
                                    strBackupPath = Sch_Prop.LocalMirror_Path;
                                }
                                else if (Sch_Prop.bCopy2Disk)//Copy2Disk
                                {
                                    Sch_Prop.BackupLocation = "1001";
                                    strBackupPath = Sch_Prop.Copy2Disk_Path;
                                }
                                else
                                {
                                    Sch_Prop.BackupLocation = "1001";
                                    strBackupPath = Sch_Prop.Copy2Disk_Path;
                                }

                                // For example, a 300-character path sets bLongPath. Because
                                // bLongPath is declared before the retry labels, it stays true on
                                // later attempts of the same call.
                                if (sFilepath.Length > 255)
                                {
                                    bLongPath = true;
                                }

                                if (bLongPath)
                                {
                                    iFS = 2;
                                    log.WriteLog("AppCat - Phase - " + iFS, LOG3, DEBUG_LOG, "S");
                                    // This yields the id stored in @LPathID and a short file name
                                    // that replaces the full path further down.
                                    process_LongPath_Delimon(sFilepath, sExt, out iLPathID, out sFName);

                                    log.WriteLog("LPathID - " + iLPathID.ToString(), LOG3, SESSION_LOG, "S");
                                    log.WriteLog("sFName - " + sFName.ToString(), LOG3, SESSION_LOG, "S");
                                }
                                iFS = 3;
                                log.WriteLog("AppCat - Phase - " + iFS, LOG3, DEBUG_LOG, "S");
                                //Start - Increment folder number - when scan size limit reached
                                if (intScanSize > 0)
                                {
                                    if (Counter.Files_Inserted % intScanSize == 0)
                                    {
                                        if (Counter.Files_Inserted != 0)
                                        {
                                            if (intIncCount > 0)
                                            {
                                                IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                            }
                                            intIncCount = intIncCount + 1;
                                        }
                                        else
                                        {
                                            intIncCount = intIncCount + 1;
                                        }
                                    }
                                }

                                // The INI file is read on every call. If the file is missing,
                                // BMR_INIFType keeps whatever value it already held, and all the
                                // VHDX checks below use that value.
                                if (File.Exists(BMR_Prop.BMR_INIPath))
                                {
                                    INIFile fileINI_File = new INIFile(BMR_Prop.BMR_INIPath);
                                    BMR_Prop.BMR_INIFType = fileINI_File.IniReadValue("BMR", "Ftype");
                                }
                                else
                                {
                                    log.WriteLog("File not exists - " + BMR_Prop.BMR_INIPath, LOG0, BACKUP_LOG);
                                }

                                iFS = 4;
                                log.WriteLog("AppCat - Phase - " + iFS, LOG3, DEBUG_LOG, "S");
                                // DateTime.Now.ToString() uses the current culture's format, and
                                // @ModifiedDate below is built the same way.
                                MyCmdInsert.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                MyCmdInsert.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                MyCmdInsert.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                MyCmdInsert.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                if (bLongPath)
                                {
                                    // sFilepath is reassigned here, so the size lookup, the split
                                    // check and the logs all see Long_Path joined with the short
                                    // name. The caller's path is no longer used, and the new value
                                    // stays in place if the code jumps back to a retry label.
                                    sFilepath = AppendBS(BackupSet_Info.Long_Path) + sFName;

                                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                    {
                                        // @File is upper-cased first, so ".VHD" matches whatever
                                        // case the path had. @Filename is checked
                                        // case-sensitively, so only lowercase ".vhd" becomes
                                        // ".vhdx". Both change only a trailing extension, not
                                        // folder names.
                                        MyCmdInsert.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                        MyCmdInsert.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
                                    }
                                    else
                                    {
                                        MyCmdInsert.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                        MyCmdInsert.Parameters.AddWithValue("@Filename", sFilepath);
                                    }

                                    MyCmdInsert.Parameters.AddWithValue("@LPathID", iLPathID);
                                }
                                else
                                {
                                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                    {
                                        MyCmdInsert.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                        MyCmdInsert.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
                                    }
                                    else
                                    {
                                        MyCmdInsert.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                        MyCmdInsert.Parameters.AddWithValue("@Filename", sFilepath.ToString());
                                    }
                                    // Rows for paths of 255 characters or fewer store 0 as
                                    // LPathID.
                                    MyCmdInsert.Parameters.AddWithValue("@LPathID", 0);
                                }

                                // iRetry1 allows one retry of the size lookup. If the lookup never
                                // succeeds and no fallback is reached, lPrepSize stays 0.
                                int iRetry1 = 0;
                                Int64 lPrepSize = 0;
                            Retry11:
                                try
                                {
                                    // Replace removes every ".VHD" in the upper-cased path, not
                                    // only a trailing one. For example, "C:\IMAGES\DISK1.VHD"
                                    // becomes "C:\IMAGES\DISK1" before the call.
                                    GetFreeSpaceThresholdKernal(sFilepath.ToUpper().Replace(".VHD",""));
                                    // The lFileSize that the caller passed is overwritten with
                                    // TotalNumberOfBytes, read after the call above. From here on
                                    // it fills @OrigSize and the byte counters.
                                    lFileSize = (Int64)TotalNumberOfBytes;

                                    log.WriteLog("(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => Selected Size: " + lFileSize.ToString(), LOG0, SESSION_LOG, "S");

                                    // The stored image is located by joining strBackupPath,
                                    // Next_SubFolder and sStoreName with AppendBS. Its length is
                                    // used as the prepared size.
                                    string sFilepath_New = AppendBS(strBackupPath) + AppendBS(BackupSet_Info.Next_SubFolder) + sStoreName;
                                    log.WriteLog("(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => Filepath: " + sFilepath_New.ToString(), LOG0, SESSION_LOG, "S");

                                    Delimon.Win32.IO.FileInfo ofileP = new Delimon.Win32.IO.FileInfo(sFilepath_New);
                                    lPrepSize = ofileP.Length;
                                    log.WriteLog("(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => Prepared Size: " + lPrepSize.ToString(), LOG0, SESSION_LOG, "S");
                                }
                                catch(Exception eMDBError)
                                {
                                    // The first failure waits 300000 ms (five minutes) and calls
                                    // Application.DoEvents once, then repeats the whole size
                                    // lookup.
                                    if (iRetry1 == 0)
                                    {
                                        iRetry1 = iRetry1 + 1;
                                        Thread.Sleep(300000);
                                        Application.DoEvents();
                                        goto Retry11;
                                    }
                                    // Later failures are matched on the lower-cased exception
                                    // message. A database-state message jumps to RETRY1 for a new
                                    // connection, and a lock message jumps to RETRY2 to keep the
                                    // current one.
                                    if (eMDBError.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iRetry_MDB < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iRetry_MDB = iRetry_MDB + 1;
                                            goto RETRY1;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + eMDBError.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    if (eMDBError.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iRetry_Lock < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iRetry_Lock = iRetry_Lock + 1;
                                            goto RETRY2;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + eMDBError.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    // If no retry jump is taken, the sizes are worked out from the
                                    // same call instead. For a "Dynamic" image the prepared size
                                    // is used space. For example, 500,000,000,000 total bytes and
                                    // 320,000,000,000 free bytes give 180,000,000,000. Any other
                                    // image type stores the full size.
                                    GetFreeSpaceThresholdKernal(sFilepath.ToUpper().Replace(".VHD", ""));
                                    lFileSize = (Int64)TotalNumberOfBytes;
                                    lPrepSize = lFileSize;
                                    if (BMR_Prop.Image_Bkup_Type == "Dynamic")
                                    {
                                        lPrepSize = (Int64)(TotalNumberOfBytes - TotalNumberOfFreeBytes);
                                    }
                                    log.WriteLog("(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => Selected Size(W): " + lFileSize.ToString(), LOG0, SESSION_LOG, "S");
                                    log.WriteLog("(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => Prepared Size(W): " + lPrepSize.ToString(), LOG0, SESSION_LOG, "S");
                                    log.WriteLog("Excp(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => " + eMDBError.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                try
                                {
                                    iFS = 5;
                                    log.WriteLog("AppCat - Phase - " + iFS + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");
                                    // iRetry2 counts retries of the rename below.
                                    int iRetry2 = 0;
                                    // For VHDX, the stored file is renamed from its .vhd name to
                                    // the .vhdx name, and @StoreName is set to match. Only a
                                    // trailing lowercase ".vhd" is changed, not the folders of the
                                    // path.
                                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                    {
                                        MyCmdInsert.Parameters.AddWithValue("@StoreName", sStoreName.EndsWith(".vhd", StringComparison.Ordinal) ? sStoreName + "x" : sStoreName);
                                        string sVHDX = AppendBS(strBackupPath) + AppendBS(BackupSet_Info.Next_SubFolder) + sStoreName;
                                        Retry2:
                                        try
                                        {
                                            // A name that does not end in lowercase ".vhd" is
                                            // moved to itself.
                                            Delimon.Win32.IO.File.Move(sVHDX, sVHDX.EndsWith(".vhd", StringComparison.Ordinal) ? sVHDX + "x" : sVHDX);
                                        }
                                        catch (Exception eMove)
                                        {
                                            // With iRetry2 checked against 2, the rename is tried
                                            // at most three times, with a five-minute wait before
                                            // each retry.
                                            if (iRetry2 < 2)
                                            {
                                                iRetry2 = iRetry2 + 1;
                                                log.WriteLog("Append_Catalog_BMR - Phase - " + iFS + " :: " + sFilepath + " => Move Retry: " + iRetry2, LOG0, SESSION_LOG, "S");
                                                Thread.Sleep(300000);
                                                Application.DoEvents();
                                                goto Retry2;
                                            }
                                            if (eMove.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                            {
                                                if (iRetry_MDB < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    iRetry_MDB = iRetry_MDB + 1;
                                                    goto RETRY1;
                                                }
                                                else
                                                {
                                                    log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + eMove.ToString(), LOG0, BACKUP_LOG, "S");
                                                }
                                            }
                                            if (eMove.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                            {
                                                if (iRetry_Lock < MDB_RETRY_COUNT)
                                                {
                                                    Thread.Sleep(MDB_DELAY);
                                                    iRetry_Lock = iRetry_Lock + 1;
                                                    goto RETRY2;
                                                }
                                                else
                                                {
                                                    log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + eMove.ToString(), LOG0, BACKUP_LOG, "S");
                                                }
                                            }
                                            // After a rename failure that is not retried, the
                                            // error is only logged. The row is still inserted with
                                            // the .vhdx StoreName added above.
                                            log.WriteLog("Excp(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => " + eMove.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    else
                                    {
                                        MyCmdInsert.Parameters.AddWithValue("@StoreName", sStoreName);
                                    }
                                    // OrigSize is the size measured above, not the size the caller
                                    // passed.
                                    MyCmdInsert.Parameters.AddWithValue("@OrigSize", lFileSize);
                                    MyCmdInsert.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    MyCmdInsert.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                    MyCmdInsert.Parameters.AddWithValue("@ModifiedDate", DateTime.Now.ToString());
                                    // ProcessStage, Patch, FullPFolder, StoreMethod, Status and
                                    // Plugin are fixed values for every row this method writes.
                                    MyCmdInsert.Parameters.AddWithValue("@ProcessStage", "4");
                                    // SubFolder is stored with a leading "/", so a subfolder named
                                    // X is stored as "/X".
                                    MyCmdInsert.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    MyCmdInsert.Parameters.AddWithValue("@Patch", 0);
                                    MyCmdInsert.Parameters.AddWithValue("@FullPFolder", "Full");
                                    MyCmdInsert.Parameters.AddWithValue("@StoreMethod", 1);
                                    MyCmdInsert.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                    MyCmdInsert.Parameters.AddWithValue("@DependentSN", sDependentSN);
                                    MyCmdInsert.Parameters.AddWithValue("@Status", 2);//BMR - Transfer 
                                    // PrepSize is either the measured length of the stored file or
                                    // the fallback estimate from the size catch.
                                    MyCmdInsert.Parameters.AddWithValue("@PrepSize", lPrepSize);

                                    MyCmdInsert.Parameters.AddWithValue("@Plugin", "Full Image Backup");
                                    // DrateRelModule and Split take their values from the backup
                                    // setup INI overrides, not from the schedule.
                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                    {
                                        MyCmdInsert.Parameters.AddWithValue("@DrateRelModule", 1);
                                    }
                                    else
                                    {
                                        MyCmdInsert.Parameters.AddWithValue("@DrateRelModule", 0);
                                    }
                                    #region Split
                                    // Split is 1 only when the override is on and the file at
                                    // sFilepath exists and is at least SplitSizeBytes long. For
                                    // example, with SplitSizeBytes 4,294,967,296, a
                                    // 10,000,000,000-byte file gets 1 and a 1,000,000-byte file
                                    // gets 0. Every other case gets 0.
                                    try
                                    {
                                        if (BackupSetUp_INI_Info.OverrideSplit)
                                        {
                                            if (!string.IsNullOrEmpty(sFilepath))
                                            {
                                                Delimon.Win32.IO.FileInfo ofile = new Delimon.Win32.IO.FileInfo(sFilepath);
                                                if (ofile.Exists)
                                                {
                                                    if (ofile.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                    {
                                                        MyCmdInsert.Parameters.AddWithValue("@Split", 1);
                                                    }
                                                    else
                                                    {
                                                        MyCmdInsert.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                                else
                                                {
                                                    MyCmdInsert.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                MyCmdInsert.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        else
                                        {
                                            MyCmdInsert.Parameters.AddWithValue("@Split", 0);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        // Besides the two retry jumps, this catch always adds
                                        // @Split as 0, so the positional parameter list stays
                                        // complete.
                                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iRetry_MDB < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iRetry_MDB = iRetry_MDB + 1;
                                                goto RETRY1;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iRetry_Lock < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iRetry_Lock = iRetry_Lock + 1;
                                                goto RETRY2;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        log.WriteLog("Excp(Append_Catalog_BMR(Split)) - " + ex.Message, LOG0, SESSION_LOG, "S");
                                        MyCmdInsert.Parameters.AddWithValue("@Split", 0);
                                    }
                                    #endregion
                                    MyCmdInsert.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    MyCmdInsert.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    MyCmdInsert.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    MyCmdInsert.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    MyCmdInsert.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                    iFS = 6;
                                    log.WriteLog("AppCat - Phase - " + iFS, LOG3, DEBUG_LOG, "S");
                                    // This is the last cancel check before the insert. Returning
                                    // here leaves the using blocks and the finally block without
                                    // writing a row or changing any counter.
                                    if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                    {
                                        return;
                                    }
                                    // iReturn, the number of rows affected, is only logged.
                                    // Nothing checks it.
                                    int iReturn = MyCmdInsert.ExecuteNonQuery();
                                    // From here on iFS is 7, so a later failure does not reconnect
                                    // and insert the row again.
                                    iFS = 7;
                                    log.WriteLog("AppCat - Phase - " + iFS + " iReturn: " + iReturn, LOG3, DEBUG_LOG, "S");

                                    // Clearing iRetry after a successful insert means a later
                                    // failure in this call is treated as a first failure again.
                                    iRetry = 0;
                                    // For VHDX the logged name ends in .vhdx when the source path
                                    // ends in lowercase ".vhd". The Dynamic and non-Dynamic
                                    // branches write the same line.
                                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                    {
                                        if (BMR_Prop.Image_Bkup_Type == "Dynamic")
                                        {
                                            log.WriteLog("FILE SELECTED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                        }
                                        else
                                        {
                                            log.WriteLog("FILE SELECTED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                        }

                                    }
                                    else
                                    {
                                        if (BMR_Prop.Image_Bkup_Type == "Dynamic")
                                        {
                                            log.WriteLog("FILE SELECTED: " + sFilepath + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");

                                        }
                                        else
                                        {
                                            log.WriteLog("FILE SELECTED: " + sFilepath + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                        }
                                    }

                                    // Files_Inserted is the count that the scan-size check tests
                                    // with the modulo on the next call, so it must go up only
                                    // after a row is written.
                                    Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                    Counter.Bytes_Inserted = Counter.Bytes_Inserted + lFileSize;

                                    // These flags are set after each successful insert, which
                                    // marks preparation as done for this file and the batch as
                                    // still open.
                                    bResetQLimit = true;
                                    IsBatchCompleted = false;
                                    IsPrepCompleted = true;
                                    Thread.Sleep(2000);
                                    // The progress objects are created if they do not exist yet.
                                    // Their file and byte totals are then overwritten with the
                                    // running counters.
                                    if (objPrepSet == null)
                                    {
                                        objPrepSet = new ScanLibrary.ScanEngine();
                                    }
                                    objPrepSet.FilesPrepared = System.Convert.ToInt64(Counter.Files_Inserted);
                                    objPrepSet.BA_BytesPrepared = System.Convert.ToInt64(Counter.Bytes_Inserted);
                                    if (objTransfer == null)
                                    {
                                        objTransfer = new VelreVel.TransferLibrary();
                                    }
                                    intTotalFilesTransferred = Counter.Files_Inserted;
                                    lngTraTotOrigSize = System.Convert.ToInt64(Counter.Bytes_Inserted);
                                    // The prepared total adds up across calls while the original
                                    // totals are copied from Counter. For example, prepared sizes
                                    // of 2,000,000,000 and then 3,000,000,000 give 5,000,000,000.
                                    lngTraTotPrepSize = lngTraTotPrepSize + System.Convert.ToInt64(lPrepSize);
                                    objTransfer.FilesTransferred = intTotalFilesTransferred;
                                    objTransfer.BytesTransferred = lngTraTotOrigSize;
                                    objTransfer.BytesPrepared = lngTraTotPrepSize;
                                    objPrepSet.BA_CBytesPrepared = lngTraTotPrepSize;
                                    // Skipped and selected counts are copied from Counter, while
                                    // the byte totals grow by this file's sizes.
                                    BA_Skipped = Counter.Files_Inserted_Excp;
                                    BA_Selected = Counter.Files_Inserted;
                                    BA_Prepared = System.Convert.ToInt64(objPrepSet.FilesPrepared);
                                    BA_Transferred = System.Convert.ToInt64(intTotalFilesTransferred);
                                    BA_PreparedBytes = BA_PreparedBytes + lPrepSize;
                                    BA_TransferredBytes = BA_TransferredBytes + lPrepSize;
                                    BA_SelectedBytes = BA_SelectedBytes + lFileSize;

                                    // This folder path is used only in the COPIED log line.
                                    string sImageFilePath = AppendBS(strBackupPath) + AppendBS(BackupSet_Info.Next_SubFolder);
                                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                    {
                                        // The COPIED line is written only when LOG_LEVEL is 1, 2
                                        // or 3, each at its matching log level. Any other
                                        // LOG_LEVEL writes no COPIED line.
                                        if (RKey.LOG_LEVEL == 1)
                                        {
                                            log.WriteLog("COPIED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + " to " + sImageFilePath + "  -  (Image.Size: " + lPrepSize.ToString("N0") + " Bytes)", LOG1, BACKUP_LOG, "S");
                                        }
                                        else if (RKey.LOG_LEVEL == 2)
                                        {
                                            log.WriteLog("COPIED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + " to " + sImageFilePath + "  -  (Image.Size: " + lPrepSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                        }
                                        else if (RKey.LOG_LEVEL == 3)
                                        {
                                            log.WriteLog("COPIED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + " to " + sImageFilePath + "  -  (Image.Size: " + lPrepSize.ToString("N0") + " Bytes)", LOG3, BACKUP_LOG, "S");
                                        }
                                    }
                                    else
                                    {
                                        if (RKey.LOG_LEVEL == 1)
                                        {
                                            log.WriteLog("COPIED: " + sFilepath + " to " + sImageFilePath + "  -  (Image.Size: " + lPrepSize.ToString("N0") + " Bytes)", LOG1, BACKUP_LOG, "S");
                                        }
                                        else if (RKey.LOG_LEVEL == 2)
                                        {
                                            log.WriteLog("COPIED: " + sFilepath + " to " + sImageFilePath + "  -  (Image.Size: " + lPrepSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                        }
                                        else if (RKey.LOG_LEVEL == 3)
                                        {
                                            log.WriteLog("COPIED: " + sFilepath + " to " + sImageFilePath + "  -  (Image.Size: " + lPrepSize.ToString("N0") + " Bytes)", LOG3, BACKUP_LOG, "S");
                                        }
                                    }
                                }
                                catch (Exception er1)
                                {
                                    // The first failure of a call is only logged at debug level,
                                    // followed by a 5 second pause. Before the insert (iFS 7) it
                                    // is retried once on a new connection; after it the row stays
                                    // and nothing is retried. iRetry stays at 1, so the next failure
                                    // in this call takes the lock checks and the exception count.
                                    if (iRetry == 0)
                                    {
                                        iRetry = iRetry + 1;
                                        log.WriteLog("Retry File - " + sFilepath + " => " + er1.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                        Thread.Sleep(5000);
                                        if (iFS < 7) goto RETRY1;
                                    }
                                    else
                                    {
                                        if (er1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iRetry_MDB < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iRetry_MDB = iRetry_MDB + 1;
                                                goto RETRY1;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + er1.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        if (er1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iRetry_Lock < MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(MDB_DELAY);
                                                iRetry_Lock = iRetry_Lock + 1;
                                                goto RETRY2;
                                            }
                                            else
                                            {
                                                log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + er1.ToString(), LOG0, BACKUP_LOG, "S");
                                            }
                                        }
                                        log.WriteLog("Excp(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => " + er1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                        Counter.Files_Inserted_Excp = Counter.Files_Inserted_Excp + 1;
                                        iRetry = 0;
                                    }
                                }
                                // The phase is set to 7 whether or not the inner try succeeded.
                                MyCmdInsert.Dispose();
                                iFS = 7;
                                log.WriteLog("AppCat - Phase - " + iFS, LOG3, DEBUG_LOG, "S");
                            }
                            catch (Exception iEx)
                            {
                                // This catches failures from the steps before the inner try, such
                                // as long-path mapping, the INI read, IncrementFolder or the first
                                // parameters. It uses the same first-failure and lock rules as the
                                // inner catch.
                                if (iRetry == 0)
                                {
                                    iRetry = iRetry + 1;
                                    log.WriteLog("Retry File - " + sFilepath + " => " + iEx.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                    Thread.Sleep(5000);
                                    // When iFS is already 7 or more, the first failure is only
                                    // logged and the call goes on without reconnecting.
                                    if (iFS < 7) goto RETRY1;
                                }
                                else
                                {
                                    if (iEx.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iRetry_MDB < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iRetry_MDB = iRetry_MDB + 1;
                                            goto RETRY1;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + iEx.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    if (iEx.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iRetry_Lock < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iRetry_Lock = iRetry_Lock + 1;
                                            goto RETRY2;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + iEx.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    log.WriteLog("Excp(Append_Catalog_BMR) - Phase - " + iFS + " :: " + sFilepath + " => " + iEx.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    // Each failure that is not retried adds one to
                                    // Files_Inserted_Excp and clears iRetry.
                                    Counter.Files_Inserted_Excp = Counter.Files_Inserted_Excp + 1;
                                    iRetry = 0;
                                }
                            }
                        }
                    }
                    catch (Exception eDBError)
                    {
                        // This catches failures raised outside the command's inner handlers, for
                        // example when the command is built. Apart from the two retry jumps, such
                        // failures are logged only to the session log at LOG3 and are not counted
                        // as file exceptions.
                        if (eDBError.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetry_MDB < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iRetry_MDB = iRetry_MDB + 1;
                                goto RETRY1;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + eDBError.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (eDBError.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iRetry_Lock < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iRetry_Lock = iRetry_Lock + 1;
                                goto RETRY2;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_BMR(DB)) - " + eDBError.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        log.WriteLog("Error(Append_Catalog_BMR) - " + eDBError.Message.ToString(), LOG3, SESSION_LOG, "S");
                    }
                    finally
                    {
                        // Close and Dispose here end the connection before any jump to RETRY1
                        // opens a new one. A RETRY2 jump raises iRetry_Lock first, so the
                        // connection is kept open for the retried insert.
                        if (iRetry_Lock == iLockAtTry)
                        {
                            MyOleCon.Close();
                            MyOleCon.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures that reach this point, such as a failed Open, end the call with no
                // retry. The phase reached is logged.
                log.WriteLog("Excp(Append_Catalog_BMR) - Phase - " + iFS + " :: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// This method finalizes the scan: re-queues failed files, updates counts and the backup audit, and logs the scan summary.
        /// </summary>
        private void Scan_Final_Update()
        {
            try
            {
                log.WriteLog("Calling(Scan_Final_Update)...", LOG3, SESSION_LOG, "S");
                // This block runs only for backup sets that are not BMR and only when the
                // RBScanFailed file exists. It reloads the failed files into lstFinalList. If any
                // are found, it regenerates the transaction database and runs Append_Catalog with
                // bRBScanFailed set.
                if ((!BackupSet_Info.BMR) && (System.IO.File.Exists(RBScanFailed)))
                {
                    log.WriteLog("RBScanFailed.txt file exists.", LOG0, SESSION_LOG, "S");
                    get_Failed_Files_Collection();
                    log.WriteLog("Files_Inserted count - " + Counter.Files_Inserted, LOG0, SESSION_LOG, "S");
                    log.WriteLog("RBScanFailed count - " + lstFinalList.Count, LOG0, SESSION_LOG, "S");
                    if (lstFinalList.Count > 0)
                    {
                        gen_Trans_DB();
                        bRBScanFailed = true;
                        Append_Catalog();
                    }
                }
                // Cancelling does not return here. The count updates, the audit update and the
                // summary below still run.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    log.WriteLog("Backup cancelled.", LOG0, BACKUP_LOG, "S");
                    CancelBackup();
                }

                if (bSessionQuotaLimitReached)
                {
                    log.WriteLog("Backup completed - Session quota limit reached.", LOG0, BACKUP_LOG, "S");
                }

                // The flag is set before the two count updates. The audit update below runs unless
                // one of them clears the flag again.
                IsScanCompleted = true;


                log.WriteLog("Calling UpdateCount_DBTemp() from Scan_Final_Update()", LOG3, SESSION_LOG, "S");
                // Counts are updated first, then zero-count records are checked, and only after
                // that is the audit written from the result.
                UpdateCount_DBTemp();

                Check_ZeroCountRecords_DBTemp();

                //Update final status on backup audit
                if (IsScanCompleted)
                {
                    // A DB_Type of 0 selects the MDB audit update, and any other value selects the
                    // SQL one.
                    if (DBConn.DB_Type == 0)
                    {
                        Scan_Update_BackupAudit_MDB();
                    }
                    else
                    {
                        Scan_Update_BackupAudit_SQL();
                    }
                }

                // The top separator is written only when at least one file was inserted. The
                // closing separator is always written.
                if (Counter.Files_Inserted > 0)
                {
                    log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                }
                log.WriteLog("SCAN: Identified " + Counter.Files_Inserted + " files to Transfer.", LOG0, BACKUP_LOG, "S");
                // The session log also shows the scanned count in parentheses. For example, 40
                // inserted out of 120 scanned is logged as "40(120)".
                log.WriteLog("SCAN: Identified " + Counter.Files_Inserted + "(" + Counter.Files_Scanned + ") files to Transfer.", LOG0, SESSION_LOG, "S");
                log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Skipped files Count    : " + Counter.Files_Skipped, LOG2, BACKUP_LOG, "S");
                log.WriteLog("LongPath files Count   : " + Counter.LongPath_Files_Count, LOG2, BACKUP_LOG, "S");

                // VSS lines appear only when VSS files were counted, and the failed line appears
                // only when at least one of them failed.
                if (Counter.VSS_Count > 0)
                {
                    log.WriteLog("VSS files Count        : " + Counter.VSS_Count, LOG2, BACKUP_LOG, "S");
                    if (Counter.VSS_Failed > 0)
                    {
                        log.WriteLog("VSS failed Count       : " + Counter.VSS_Failed, LOG2, BACKUP_LOG, "S");
                    }
                }
                log.WriteLog("Excluded Files Count   : " + lstExcludedFiles.Count, LOG2, BACKUP_LOG, "S");
                log.WriteLog("Files Exclusions Count : " + lstFileExclusions.Count, LOG2, BACKUP_LOG, "S");
                // The exception count line is left out when no file raised an exception.
                if (Counter.Files_Inserted_Excp > 0)
                {
                    log.WriteLog("File Exceptions Count  : " + Counter.Files_Inserted_Excp, LOG2, BACKUP_LOG, "S");
                }
                log.WriteLog("------------------------------------------------------------------------------------------", LOG2, BACKUP_LOG, "S");
            }
            catch (Exception eRootEx)
            {
                // Any failure skips the rest of the method, including the audit update and the
                // summary, and is only logged.
                log.WriteLog("Excp(Scan_Final_Update) - " + eRootEx.Message.ToString(), LOG0, BACKUP_LOG, "");
            }
        }
    }

}
