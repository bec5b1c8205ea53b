/*
 * Adds one catalog row for each full-image backup file to a temporary SQL table, then moves the
 * backup form's progress totals forward. Append_Catalog_BMR_SQLTDB, part of the frmBackupProgress
 * form, works through these steps in order. It picks the destination from the schedule flags and
 * writes Sch_Prop.BackupLocation as it goes, maps over-long source paths, and rotates the target
 * subfolder every intScanSize inserts. It then reads the image type from the BMR INI file and
 * measures the source and prepared sizes. For VHDX it renames the stored ".vhd" image on disk
 * before binding the 32 insert parameters. Counter, the BA_ totals, objPrepSet and objTransfer
 * change only after the insert succeeds. A first failure before the insert jumps back to
 * Retry_Insert and reruns every step from there on a new connection.
 */
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using System.Management;
using System.IO;
using System;
using System.Globalization;
using System.Drawing;
using RBCommon;
using ZalroVel;
using rbsBMR;
using ScanLibrary;
using VelreVel;
using System.ServiceProcess;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// sDependentFolder and sDependentSN go into the row unchanged, as empty strings by
        /// default. sExt reaches only the long-path mapping. The incoming lFileSize is overwritten
        /// with the volume total before it is stored, so the caller's value never reaches the row.
        /// </summary>
        private void Append_Catalog_BMR_SQLTDB(string sFilepath, string sExt, long lFileSize, string sStoreName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "")
        {
            // iStage labels log lines. Below 7 the row is not yet inserted, so a first failure
            // there is retried.
            Int32 iStage = 0;
            // Counts failures for the current file: 0 means the next failure may be retried, 1
            // means the retry is already used. It is cleared after a successful insert and after a
            // failure is counted.
            Int32 iExcpStage = 0;
            try
            {
                log.WriteLog("Calling(Append_Catalog_BMR_SQLTDB) FileName : " + sFilepath.ToString(), LOG3, SESSION_LOG);
                // Runs before any connection is built; each pass at Retry_Insert reads
                // DBConn.SQL_TempDB_ConnString.
                SQL_TempDB_ConnectionString();
                // Only this entry check updates the status strip. The later cancel checks at
                // stages 1 and 6 return silently, with the finally block still closing the
                // connection.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    UpdateToolStripStatus("Cancelling backup...");
                    return;
                }

                // Only the table name, base name plus counter, is concatenated into the text.
                // Every value goes in as a parameter, and each of the 32 columns listed here needs
                // a matching AddWithValue below or the insert fails. The text is built once and
                // reused by every retry pass.
                string szNewFileNameSuffix = @"INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + " " +
                    @"(DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod, " +
                    @" BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN, " +
                    @" [Status], PrepSize, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, " +
                    @" IsScan, IsPrep, IsTrans) " +
                    @" VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod, " +
                    @" @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, " +
                    @" @Status, @PrepSize, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, " +
                    @" @IsScan, @IsPrep, @IsTrans)";

            // Target of the retry goto. Each pass builds a new connection and command, so
            // parameters bound in a failed pass are gone and all are added again.
            Retry_Insert:
                using (System.Data.SqlClient.SqlConnection SQLCon = new System.Data.SqlClient.SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    // Open sits outside the inner try blocks. A failed open, first pass or retry,
                    // goes to the outermost catch, where it is logged but neither retried nor
                    // counted in Files_Inserted_Excp.
                    SQLCon.Open();
                    try
                    {
                        try
                        {
                            using (System.Data.SqlClient.SqlCommand SQLScnd = new System.Data.SqlClient.SqlCommand(szNewFileNameSuffix, SQLCon))
                            {
                                try
                                {
                                    // Defaults for paths of 255 characters or fewer; only the
                                    // long-path mapping changes them.
                                    Int32 iPatForSysFile = 0;
                                    string strPatForSysFile = "";
                                    iStage = 1;
                                    log.WriteLog("AppCat - Phase - " + iStage + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");
                                    if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                    {
                                        return;
                                    }

                                    // Each pass, first or retry, waits two seconds before doing
                                    // any work.
                                    Thread.Sleep(2000);

                                    string sDestDir = "";

                                    // The first match wins: cloud, then local mirror, then
                                    // Copy2Disk. The code written into Sch_Prop.BackupLocation is
                                    // shared state and also goes into the row as @BackupLocation.
                                    // sDestDir is where the stored image is looked up when sizing
                                    // and renaming.
                                    if (Sch_Prop.bCloudService)
                                    {
                                        Sch_Prop.BackupLocation = "0010";
                                        sDestDir = Sch_Prop.CloudServices_Path;
                                    }
                                    else if (Sch_Prop.bLocalMirror)
                                    {
                                        Sch_Prop.BackupLocation = "0100";
                                        sDestDir = Sch_Prop.LocalMirror_Path;
                                    }
                                    else if (Sch_Prop.bCopy2Disk)
                                    {
                                        Sch_Prop.BackupLocation = "1001";
                                        sDestDir = Sch_Prop.Copy2Disk_Path;
                                    }
                                    else
                                    {
                                        //IMPORTANT: Final destination for backup image will be set as Copy2Disk_Path when no particular (Copy2Disk, LocalMirror or Cloud) option selected by user via wizard so that any automated BMR can be performed by use of any BMR Cloud Provider or traditional method
                                        Sch_Prop.BackupLocation = "1001";
                                        sDestDir = Sch_Prop.Copy2Disk_Path;
                                    }

                                    bool bLpathPresent = false;
                                    // The limit is strict: a 255-character path stays as given,
                                    // and a 256-character one is mapped.
                                    if (sFilepath.Length > 255)
                                    {
                                        bLpathPresent = true;
                                    }

                                    if (bLpathPresent)
                                    {
                                        iStage = 2;
                                        log.WriteLog("AppCat - Phase - " + iStage, LOG3, DEBUG_LOG, "S");
                                        // Yields an id for @LPathID and a name that, joined to
                                        // BackupSet_Info.Long_Path, replaces sFilepath from stage
                                        // 4 on. From then on the size lookup, the split test and
                                        // the log lines all use the mapped path.
                                        process_LongPath_Delimon(sFilepath, sExt, out iPatForSysFile, out strPatForSysFile);
                                        log.WriteLog("LPathID - " + iPatForSysFile.ToString(), LOG3, SESSION_LOG, "S");
                                        log.WriteLog("sFName - " + strPatForSysFile.ToString(), LOG3, SESSION_LOG, "S");
                                    }

                                    iStage = 3;
                                    log.WriteLog("AppCat - Phase - " + iStage, LOG3, DEBUG_LOG, "S");
                                    //Increment Folder maintenance related code
                                    if ((intScanSize > 0) && (Counter.Files_Inserted % intScanSize == 0))
                                    {
                                        if (Counter.Files_Inserted != 0)
                                        {
                                            // If intIncCount is still 0 here, the first nonzero
                                            // multiple only bumps it, and rotation starts at the
                                            // next multiple.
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

                                    // Ftype is re-read on every call. If the INI file is missing,
                                    // the value left from an earlier call stays in BMR_INIFType
                                    // and drives every VHDX choice below.
                                    if (File.Exists(BMR_Prop.BMR_INIPath))
                                    {
                                        INIFile bmr_ini = new INIFile(BMR_Prop.BMR_INIPath);
                                        BMR_Prop.BMR_INIFType = bmr_ini.IniReadValue("BMR", "Ftype");
                                    }
                                    else
                                    {
                                        log.WriteLog("File not exists - " + BMR_Prop.BMR_INIPath, LOG0, BACKUP_LOG);
                                    }

                                    iStage = 4;
                                    log.WriteLog("AppCat - Phase - " + iStage, LOG3, DEBUG_LOG, "S");
                                    // The invariant culture fixes "/" and "tt", so the stored
                                    // text does not depend on the machine locale.
                                    SQLScnd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    SQLScnd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                    SQLScnd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                    SQLScnd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                                    if (bLpathPresent)
                                    {
                                        // From here sFilepath holds the mapped long path, not the
                                        // caller's path.
                                        sFilepath = AppendBS(BackupSet_Info.Long_Path) + strPatForSysFile;
                                        if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                        {
                                            // Only a trailing extension is changed, ordinal and
                                            // case-sensitive. @File is uppercased first so ".VHD"
                                            // matches, while @Filename changes only lowercase
                                            // ".vhd". Folder names are left as they are.
                                            SQLScnd.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                            SQLScnd.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
                                        }
                                        else
                                        {
                                            // Without VHDX, @File is the uppercased path and
                                            // @Filename is the path as given.
                                            SQLScnd.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                            SQLScnd.Parameters.AddWithValue("@Filename", sFilepath);
                                        }
                                        SQLScnd.Parameters.AddWithValue("@LPathID", iPatForSysFile);
                                    }
                                    else
                                    {
                                        if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                        {
                                            SQLScnd.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                            SQLScnd.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
                                        }
                                        else
                                        {
                                            SQLScnd.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                            SQLScnd.Parameters.AddWithValue("@Filename", sFilepath.ToString());
                                        }
                                        SQLScnd.Parameters.AddWithValue("@LPathID", 0);
                                    }

                                    // dRetry allows a single delayed retry of the size lookup.
                                    Int32 dRetry = 0;
                                    Int64 lPreparedSize = 0;
                                    // Runs at most twice. A success breaks at once, a first
                                    // failure waits and tries again, and a second failure falls
                                    // back to volume figures and breaks.
                                    while (true)
                                    {
                                        try
                                        {
                                            // The helper gets the path uppercased, with every
                                            // ".VHD" removed wherever it occurs, and the size is
                                            // then read from TotalNumberOfBytes. For example,
                                            // "D:\Images\Disk0.vhd" is passed as
                                            // "D:\IMAGES\DISK0".
                                            GetFreeSpaceThresholdKernal(sFilepath.ToUpper().Replace(".VHD", ""));
                                            lFileSize = (long)TotalNumberOfBytes;
                                            log.WriteLog("(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => Selected Size: " + lFileSize.ToString(), LOG0, SESSION_LOG, "S");
                                            // The prepared size is the length of the stored image
                                            // at the destination plus Next_SubFolder plus
                                            // sStoreName. It is read here, before the stage 5
                                            // rename, while the file still has its ".vhd" name.
                                            string sAppendCat_BMR_Filepath = AppendBS(sDestDir) + AppendBS(BackupSet_Info.Next_SubFolder) + sStoreName;
                                            log.WriteLog("(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => Filepath: " + sAppendCat_BMR_Filepath.ToString(), LOG0, SESSION_LOG, "S");
                                            Delimon.Win32.IO.FileInfo nFileInfo = new Delimon.Win32.IO.FileInfo(sAppendCat_BMR_Filepath);
                                            lPreparedSize = nFileInfo.Length;
                                            log.WriteLog("(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => Prepared Size: " + lPreparedSize.ToString(), LOG0, SESSION_LOG, "S");
                                            break;
                                        }
                                        catch (Exception excp)
                                        {
                                            if (dRetry == 0)
                                            {
                                                dRetry = dRetry + 1;
                                                // 300000 ms is a five-minute wait; DoEvents then
                                                // processes the form's pending messages before the
                                                // second try.
                                                Thread.Sleep(300000);
                                                Application.DoEvents();
                                            }
                                            else
                                            {
                                                // Fallback after a second failure: the prepared size
                                                // becomes the whole volume size, or the used space
                                                // for "Dynamic". A total of 500 GB with 380 GB free
                                                // gives 120 GB. If the helper throws again here, the
                                                // exception leaves the loop and reaches the command
                                                // block's outer handler.
                                                GetFreeSpaceThresholdKernal(sFilepath.ToUpper().Replace(".VHD", ""));
                                                lFileSize = (long)TotalNumberOfBytes;
                                                lPreparedSize = lFileSize;
                                                if (BMR_Prop.Image_Bkup_Type == "Dynamic")
                                                {
                                                    lPreparedSize = (long)(TotalNumberOfBytes - TotalNumberOfFreeBytes);
                                                }
                                                log.WriteLog("(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => Selected Size(W): " + lFileSize.ToString(), LOG0, SESSION_LOG, "S");
                                                log.WriteLog("(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => Prepared Size(W): " + lPreparedSize.ToString(), LOG0, SESSION_LOG, "S");
                                                log.WriteLog("Excp(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                                break;
                                            }
                                        }
                                    }

                                    // Stage 5 onward has its own handler with the same retry rule.
                                    // A failure after the rename but before the insert still has
                                    // iStage below 7, so it is retried.
                                    try
                                    {
                                        iStage = 5;
                                        log.WriteLog("AppCat - Phase - " + iStage + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");

                                        Int32 iMoveRetry = 0;

                                        // For VHDX, both the row's store name and the file on disk
                                        // get an "x" appended, so they stay in step. Names not
                                        // ending in lowercase ".vhd" are left as they are.
                                        if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                        {
                                            SQLScnd.Parameters.AddWithValue("@StoreName", sStoreName.EndsWith(".vhd", StringComparison.Ordinal) ? sStoreName + "x" : sStoreName);
                                            string sBMRImageFNamePath = AppendBS(sDestDir) + AppendBS(BackupSet_Info.Next_SubFolder) + sStoreName;
                                            while (true)
                                            {
                                                try
                                                {
                                                    // Allows up to three attempts. iMoveRetry reaches 1
                                                    // and then 2 across two five-minute waits. The third
                                                    // failure is logged to the backup log, and the
                                                    // insert goes ahead anyway with the ".vhdx" store
                                                    // name.
                                                    Delimon.Win32.IO.File.Move(sBMRImageFNamePath, sBMRImageFNamePath.EndsWith(".vhd", StringComparison.Ordinal) ? sBMRImageFNamePath + "x" : sBMRImageFNamePath);
                                                    break;
                                                }
                                                catch (Exception excp)
                                                {
                                                    if (iMoveRetry < 2)
                                                    {
                                                        iMoveRetry = iMoveRetry + 1;
                                                        log.WriteLog("Append_Catalog_BMR_SQLTDB - Phase - " + iStage + " :: " + sFilepath + " => Move Retry: " + iMoveRetry.ToString(), LOG0, SESSION_LOG, "S");
                                                        Thread.Sleep(300000);
                                                        Application.DoEvents();
                                                    }
                                                    else
                                                    {
                                                        log.WriteLog("Excp(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without VHDX, the store name is kept and nothing on
                                            // disk is renamed.
                                            SQLScnd.Parameters.AddWithValue("@StoreName", sStoreName);
                                        }

                                        // This is the volume total from stage 4 or its fallback,
                                        // not the caller's lFileSize.
                                        SQLScnd.Parameters.AddWithValue("@OrigSize", lFileSize);
                                        SQLScnd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                        SQLScnd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                        // Same invariant-culture format as @DateStamp but taken
                                        // later, so the two can differ by the time spent sizing
                                        // and renaming, which is minutes when a retry wait occurs.
                                        SQLScnd.Parameters.AddWithValue("@ModifiedDate", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                        SQLScnd.Parameters.AddWithValue("@ProcessStage", "4");
                                        // A Next_SubFolder of "X" is stored as "/X".
                                        SQLScnd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                        SQLScnd.Parameters.AddWithValue("@Patch", 0);
                                        SQLScnd.Parameters.AddWithValue("@FullPFolder", "Full");
                                        SQLScnd.Parameters.AddWithValue("@StoreMethod", 1);
                                        SQLScnd.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                        SQLScnd.Parameters.AddWithValue("@DependentSN", sDependentSN);
                                        SQLScnd.Parameters.AddWithValue("@Status", 2);
                                        SQLScnd.Parameters.AddWithValue("@PrepSize", lPreparedSize);
                                        SQLScnd.Parameters.AddWithValue("@Plugin", "Full Image Backup");

                                        // Mirrors OverrideDrateRel as 1 or 0.
                                        if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        {
                                            SQLScnd.Parameters.AddWithValue("@DrateRelModule", 1);
                                        }
                                        else
                                        {
                                            SQLScnd.Parameters.AddWithValue("@DrateRelModule", 0);
                                        }

                                        try
                                        {
                                            // @Split is 1 only when OverrideSplit is on, sFilepath
                                            // is non-empty, the file exists and its length is at
                                            // least SplitSizeBytes, so a file of exactly
                                            // SplitSizeBytes gets 1. Every other case gives 0,
                                            // including an exception while checking. For long
                                            // paths, sFilepath here is the mapped path.
                                            if (BackupSetUp_INI_Info.OverrideSplit)
                                            {
                                                if (!string.IsNullOrEmpty(sFilepath))
                                                {
                                                    Delimon.Win32.IO.FileInfo TS_FileInfo = new Delimon.Win32.IO.FileInfo(sFilepath);
                                                    if (TS_FileInfo.Exists)
                                                    {
                                                        if (TS_FileInfo.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        {
                                                            SQLScnd.Parameters.AddWithValue("@Split", 1);
                                                        }
                                                        else
                                                        {
                                                            SQLScnd.Parameters.AddWithValue("@Split", 0);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        SQLScnd.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                                else
                                                {
                                                    SQLScnd.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }
                                            else
                                            {
                                                SQLScnd.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        catch (Exception excp)
                                        {
                                            // A split-check failure is logged to the session log
                                            // only and does not touch the retry count.
                                            log.WriteLog("Excp(Append_Catalog_BMR_SQLTDB(Split)) - " + excp.Message, LOG0, SESSION_LOG, "S");
                                            SQLScnd.Parameters.AddWithValue("@Split", 0);
                                        }

                                        SQLScnd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                        SQLScnd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                        SQLScnd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                        SQLScnd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                        SQLScnd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                        // Fixed flags for every row written here.
                                        SQLScnd.Parameters.AddWithValue("@IsScan", 1);
                                        SQLScnd.Parameters.AddWithValue("@IsPrep", 1);
                                        SQLScnd.Parameters.AddWithValue("@IsTrans", 0);

                                        iStage = 6;
                                        log.WriteLog("AppCat - Phase - " + iStage, LOG3, DEBUG_LOG, "S");
                                        // Last cancel check before the insert. For VHDX the image
                                        // has already been renamed by this point, so returning
                                        // leaves the ".vhdx" file with no row.
                                        if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                        {
                                            return;
                                        }

                                        // iReturn is only logged; a row count of zero is not
                                        // treated as a failure.
                                        int iReturn = SQLScnd.ExecuteNonQuery();

                                        // From here iStage is 7, so a later failure is never
                                        // retried and the row is not inserted twice.
                                        iStage = 7;
                                        log.WriteLog("AppCat - Phase - " + iStage + " iReturn: " + iReturn, LOG3, DEBUG_LOG, "S");

                                        // Because iExcpStage is cleared here, a failure after a
                                        // successful insert takes the first-failure branch. It is
                                        // only noted in the debug log, waits five seconds, and is
                                        // neither retried nor counted.
                                        iExcpStage = 0;
                                        // The logged name follows the VHDX rename: a lowercase
                                        // ".vhd" ending gets an "x".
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

                                        // Counters change only after a successful insert, and
                                        // Files_Inserted feeds the stage 3 rotation test on the
                                        // next call.
                                        Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                        Counter.Bytes_Inserted = Counter.Bytes_Inserted + lFileSize;
                                        // Set after every successful insert: bResetQLimit and
                                        // IsPrepCompleted become true, and IsBatchCompleted
                                        // becomes false.
                                        bResetQLimit = true;
                                        IsBatchCompleted = false;
                                        IsPrepCompleted = true;

                                        Thread.Sleep(2000);
                                        // The progress objects are created on first use and then
                                        // keep their totals across calls.
                                        if (objPrepSet == null)
                                        {
                                            objPrepSet = new ScanEngine();
                                        }

                                        objPrepSet.FilesPrepared = Counter.Files_Inserted;
                                        // BA_BytesPrepared gets the original-size total, while
                                        // BA_CBytesPrepared below gets the prepared-size total.
                                        objPrepSet.BA_BytesPrepared = System.Convert.ToInt64(Counter.Bytes_Inserted);

                                        if (objTransfer == null)
                                        {
                                            objTransfer = new TransferLibrary();
                                        }

                                        // File and original-byte counts are copied from Counter,
                                        // while prepared bytes accumulate lPreparedSize. Starting
                                        // from zero, two images of 100 GB with 40 GB prepared each
                                        // give lngTraTotOrigSize 200 GB and lngTraTotPrepSize 80
                                        // GB.
                                        intTotalFilesTransferred = Counter.Files_Inserted;
                                        lngTraTotOrigSize = System.Convert.ToInt64(Counter.Bytes_Inserted);
                                        lngTraTotPrepSize += System.Convert.ToInt64(lPreparedSize);

                                        objTransfer.FilesTransferred = intTotalFilesTransferred;
                                        objTransfer.BytesTransferred = lngTraTotOrigSize;
                                        objTransfer.BytesPrepared = lngTraTotPrepSize;

                                        objPrepSet.BA_CBytesPrepared = lngTraTotPrepSize;

                                        // BA_Skipped picks up failures counted on earlier calls.
                                        BA_Skipped = Counter.Files_Inserted_Excp;
                                        BA_Selected = Counter.Files_Inserted;
                                        // BA_Prepared is read back from objPrepSet.FilesPrepared,
                                        // which was just set to Files_Inserted, so BA_Selected,
                                        // BA_Prepared and BA_Transferred all equal the insert
                                        // count.
                                        BA_Prepared = System.Convert.ToInt64(objPrepSet.FilesPrepared);
                                        BA_Transferred = System.Convert.ToInt64(intTotalFilesTransferred);
                                        // Byte totals add per file: prepared and transferred bytes
                                        // use lPreparedSize, while selected bytes use the volume
                                        // total.
                                        BA_PreparedBytes += lPreparedSize;
                                        BA_TransferredBytes += lPreparedSize;
                                        BA_SelectedBytes += lFileSize;

                                        // Used only in the COPIED log line.
                                        string szDestinationFolder = AppendBS(sDestDir) + AppendBS(BackupSet_Info.Next_SubFolder);

                                        // LOG_LEVEL 1, 2 or 3 picks the level of the COPIED line;
                                        // any other value writes none.
                                        if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                        {
                                            if (RKey.LOG_LEVEL == 1)
                                            {
                                                log.WriteLog("COPIED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + " to " + szDestinationFolder + "  -  (Image.Size: " + lPreparedSize.ToString("N0") + " Bytes)", LOG1, BACKUP_LOG, "S");
                                            }
                                            else if (RKey.LOG_LEVEL == 2)
                                            {
                                                log.WriteLog("COPIED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + " to " + szDestinationFolder + "  -  (Image.Size: " + lPreparedSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                            }
                                            else if (RKey.LOG_LEVEL == 3)
                                            {
                                                log.WriteLog("COPIED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + " to " + szDestinationFolder + "  -  (Image.Size: " + lPreparedSize.ToString("N0") + " Bytes)", LOG3, BACKUP_LOG, "S");
                                            }
                                        }
                                        else
                                        {
                                            if (RKey.LOG_LEVEL == 1)
                                            {
                                                log.WriteLog("COPIED: " + sFilepath + " to " + szDestinationFolder + "  -  (Image.Size: " + lPreparedSize.ToString("N0") + " Bytes)", LOG1, BACKUP_LOG, "S");
                                            }
                                            else if (RKey.LOG_LEVEL == 2)
                                            {
                                                log.WriteLog("COPIED: " + sFilepath + " to " + szDestinationFolder + "  -  (Image.Size: " + lPreparedSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                            }
                                            else if (RKey.LOG_LEVEL == 3)
                                            {
                                                log.WriteLog("COPIED: " + sFilepath + " to " + szDestinationFolder + "  -  (Image.Size: " + lPreparedSize.ToString("N0") + " Bytes)", LOG3, BACKUP_LOG, "S");
                                            }
                                        }
                                    }
                                    catch (Exception excp)
                                    {
                                        // A first failure before the insert is retried once on a
                                        // new connection after a five-second pause; a second one
                                        // is logged and counted as an exception. After the insert
                                        // (iStage 7) the row stays and nothing is retried.
                                        if (iExcpStage == 0)
                                        {
                                            iExcpStage = iExcpStage + 1;
                                            log.WriteLog("Retry File - " + sFilepath + " => " + excp.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                            Thread.Sleep(5000);
                                            // The goto leaves the using blocks, so the command is
                                            // disposed and the finally closes the connection
                                            // before Retry_Insert opens a new one. iExcpStage
                                            // stays 1 across the jump, so the next failure takes
                                            // the counted branch.
                                            if (iStage < 7) goto Retry_Insert;
                                        }
                                        else
                                        {
                                            // In the counted branch the file goes into
                                            // Files_Inserted_Excp, which shows up as BA_Skipped on
                                            // the next successful insert, and iExcpStage goes back
                                            // to 0.
                                            log.WriteLog("Excp(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                            Counter.Files_Inserted_Excp = Counter.Files_Inserted_Excp + 1;
                                            iExcpStage = 0;
                                        }
                                    }

                                }
                                catch (Exception excp)
                                {
                                    // Handles failures in stages 1 to 4 with the same one-retry
                                    // rule: path mapping, folder rotation, the INI read, sizing
                                    // and parameter binding. Without a jump, control falls through
                                    // to the stage 7 log line.
                                    if (iExcpStage == 0)
                                    {
                                        iExcpStage = iExcpStage + 1;
                                        log.WriteLog("Retry File - " + sFilepath + " => " + excp.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                        Thread.Sleep(5000);
                                        if (iStage < 7) goto Retry_Insert;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + sFilepath + " => " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                        Counter.Files_Inserted_Excp = Counter.Files_Inserted_Excp + 1;
                                        iExcpStage = 0;
                                    }
                                }
                                SQLScnd.Dispose();

                                // Reached after a success, a counted failure, or a first failure
                                // at stage 7. A cancel return or a retry jump skips it, so this
                                // log line can appear even when no row was written.
                                iStage = 7;
                                log.WriteLog("AppCat - Phase - " + iStage, LOG3, DEBUG_LOG, "S");
                            }
                        }
                        catch (Exception excp)
                        {
                            // Catches what escapes the command block, such as an exception thrown
                            // inside a handler. It logs at LOG3 to the session log and counts
                            // nothing.
                            log.WriteLog("Excp(Append_Catalog_BMR_SQLTDB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
                        }
                    }
                    finally
                    {
                        // Runs on every exit from the connection block, including cancel returns
                        // and the retry jump.
                        SQLCon.Close();
                        SQLCon.Dispose();
                    }
                }
            }
            catch (Exception excp)
            {
                // Reached when the connection-string setup or the open fails, among others. The
                // file is then neither retried nor counted in Files_Inserted_Excp.
                log.WriteLog("Excp(Append_Catalog_BMR_SQLTDB) - Phase - " + iStage + " :: " + excp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
    }
}
