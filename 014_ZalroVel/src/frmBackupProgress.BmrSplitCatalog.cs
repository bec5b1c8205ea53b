/*
 * Adds one row to the Catalog table of the transaction database over OleDb for a file of a
 * full-image backup. The row is filled from the caller's arguments, from shared backup-set state
 * in BackupSet_Info, Preferences, Sch_Prop and BMR_Prop, and from sizes measured on disk. Control
 * passes through numbered phases kept in iPhase: long-path handling, subfolder rollover, reading
 * the image type from the BMR INI file, binding parameters, measuring sizes, then the insert and
 * the counter updates. Failures are retried in layers: a quick retry on the same connection,
 * bounded retries on a locked record, and bounded reconnects when the database reports a state set
 * by another user. sBackupProgressStatus is checked for a cancel before any work, at the start of
 * each attempt and just before the insert.
 */
using System;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Xceed.Utils.Archive;
using Xceed.Zip;
using Delimon.Win32.IO;
using Delimon.Win32.IO.Util;
using ScanLibrary;
using rbCompress;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using Microsoft.VisualBasic.FileIO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using RemoteExchClient;
using RBExch2010;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// Writes at most one Catalog row for the image file at sFilepath and returns nothing;
        /// every error is logged and, where handled, counted rather than thrown. The lFileSize
        /// argument is overwritten by the size measured for sFilename before it is stored, so the
        /// value passed in never reaches the row. sStoreName names the prepared file under the
        /// FullImageBackup folder and is stored after renaming. sDependentFolder, sDependentSN and
        /// iSplit are stored as given. The sPluginType argument is not read here.
        /// </summary>
        private void Append_Catalog_BMR_Split(string sFilename, string sFilepath, string sExt, long lFileSize, string sStoreName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "", int iSplit = 0)
        {
            // iPhase holds the last phase reached. The logs report it, and the retry handlers
            // compare it with 7 to tell a failure before the insert from one after it.
            int iPhase = 0;
            // iRetry is declared once per call, outside every loop, so it keeps its value across
            // retry passes and reconnects. A value of 0 means no unhandled failure has been seen
            // yet.
            int iRetry = 0;
            try
            {
                // Calling ToString on a null sFilepath or sFilename throws here, and the outer
                // catch logs that before any connection is opened.
                this.log.WriteLog("Calling(Append_Catalog_BMR_Split) sFilepath : " + sFilepath.ToString(), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "");
                this.log.WriteLog("Calling(Append_Catalog_BMR_Split) sFilename : " + sFilename.ToString(), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "");
                // The cancel status is compared upper-cased, so "cancel" and "Cancel" also match.
                // On a cancel only the status strip changes and no row is written.
                if (this.sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    this.UpdateToolStripStatus("Cancelling backup...");
                }
                else
                {
                    bool bLongPath = false;
                    // The INSERT names 29 columns. OleDb binds parameters by position, not by
                    // name, so the AddWithValue calls below must stay in exactly this column
                    // order. Adding or moving a column means moving its AddWithValue to match, or
                    // values land in the wrong fields. The square brackets quote the Catalog,
                    // File, Filename and Status names.
                    string cmdText = "INSERT INTO [Catalog](DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod, \r\n                                              BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN, \r\n                                              [Status], PrepSize, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID) \r\n                                              VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod, \r\n                                              @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, \r\n                                              @Status, @PrepSize, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID) ";
                    // Both counters span every pass and every reconnect in this call, and each is
                    // bounded by MDB_RETRY_COUNT. This keeps the loops finite even when the
                    // database stays locked or keeps reporting its state.
                    int iDbStateRetry = 0;
                    int iLockRetry = 0;
                    // Each turn of this outer loop opens a fresh connection. Only the
                    // database-state handlers set bReconnect, and they break out of the inner loop
                    // so that the finally closes the old connection before a new one is opened.
                    bool bReconnect = true;
                    while (bReconnect)
                    {
                        bReconnect = false;
                        // If Open throws, control goes straight to the outermost catch. An open
                        // failure is therefore logged once and not retried.
                        using (OleDbConnection oleDbConnection = new OleDbConnection(DBConn.ConnString_TransDB))
                        {
                            oleDbConnection.Open();
                            // bRetryPass is true only when a handler continues the inner loop to
                            // try again on the same open connection. The finally reads it, and the
                            // top of each pass resets it.
                            bool bRetryPass = false;
                            // Each turn is one attempt. The loop ends by the break at its bottom
                            // after a pass that asked for no retry, by a reconnect break, or by a
                            // return on cancel.
                            while (true)
                            {
                                bRetryPass = false;
                                try
                                {
                                    try
                                    {
                                        // A new command is built on every pass, so a retry starts
                                        // with an empty parameter list. Reusing one command would
                                        // append a second set of 29 parameters.
                                        using (OleDbCommand oleDbCommand = new OleDbCommand(cmdText, oleDbConnection))
                                        {
                                            try
                                            {
                                                int iLPathID = 0;
                                                string sFName = "";
                                                iPhase = 1;
                                                this.log.WriteLog("AppCat - Phase - " + iPhase.ToString() + "; File - " + sFilepath, frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                // A cancel seen here returns before anything is
                                                // written. The finally still runs and closes the
                                                // connection.
                                                if (this.sBackupProgressStatus.ToUpper() == "CANCEL")
                                                {
                                                    return;
                                                }
                                                // Every pass, retry passes included, waits two
                                                // seconds here before doing any work, so each retry
                                                // adds at least this delay.
                                                Thread.Sleep(2000);
                                                // A split or multi-destination image is written to
                                                // the FullImageBackup folder under the temp path,
                                                // with no subfolder.
                                                string sPrepPath = AppendBS(Preferences.TempPath) + "FullImageBackup";
                                                // Only paths longer than 255 characters take the
                                                // long-path route. A 300-character path sets
                                                // bLongPath, while a path of exactly 255 does not.
                                                // The flag is declared outside the loops and is
                                                // never cleared, so once set it stays set for later
                                                // passes in this call.
                                                if (sFilepath.Length > 255)
                                                {
                                                    bLongPath = true;
                                                }
                                                if (bLongPath)
                                                {
                                                    iPhase = 2;
                                                    this.log.WriteLog("AppCat - Phase - " + iPhase.ToString(), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                    // process_LongPath_Delimon hands back an id and a
                                                    // short name through its out parameters. The id is
                                                    // stored in LPathID and the name is joined to
                                                    // BackupSet_Info.Long_Path to form the stored path.
                                                    this.process_LongPath_Delimon(sFilepath, sExt, out iLPathID, out sFName, "");
                                                    this.log.WriteLog("LPathID - " + iLPathID.ToString(), frmBackupProgress.LOG3, frmBackupProgress.SESSION_LOG, "S");
                                                    this.log.WriteLog("sFName - " + sFName.ToString(), frmBackupProgress.LOG3, frmBackupProgress.SESSION_LOG, "S");
                                                }
                                                iPhase = 3;
                                                this.log.WriteLog("AppCat - Phase - " + iPhase.ToString(), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                // This rolls the backup subfolder over every
                                                // intScanSize inserted files. With intScanSize 100,
                                                // a count of 0 only moves intIncCount from 0 to 1.
                                                // At a count of 100, intIncCount is above 0, so
                                                // IncrementFolder runs and intIncCount becomes 2. A
                                                // count of 150 skips the block, and an intScanSize
                                                // of 0 turns rollover off.
                                                if (this.intScanSize > 0 && Counter.Files_Inserted % this.intScanSize == 0)
                                                {
                                                    if (Counter.Files_Inserted != 0)
                                                    {
                                                        if (this.intIncCount > 0)
                                                        {
                                                            // The value logged next and later written to
                                                            // @SubFolder is read from
                                                            // BackupSet_Info.Next_SubFolder after this call.
                                                            this.IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                                            this.log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "S");
                                                        }
                                                        this.intIncCount++;
                                                    }
                                                    else
                                                    {
                                                        this.intIncCount++;
                                                    }
                                                }
                                                // When the INI file is missing, BMR_INIFType keeps
                                                // whatever value it held before. That value picks
                                                // the VHDX naming below, both here and in the later
                                                // log lines.
                                                if (System.IO.File.Exists(this.BMR_Prop.BMR_INIPath))
                                                {
                                                    INIFile iniFile = new INIFile(this.BMR_Prop.BMR_INIPath);
                                                    this.BMR_Prop.BMR_INIFType = iniFile.IniReadValue("BMR", "Ftype");
                                                }
                                                else
                                                {
                                                    this.log.WriteLog("File not exists - " + this.BMR_Prop.BMR_INIPath, frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "");
                                                }
                                                iPhase = 4;
                                                this.log.WriteLog("AppCat - Phase - " + iPhase.ToString(), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                // DateStamp and ModifiedDate are stored as text in
                                                // the current culture's date format, not as date
                                                // values.
                                                oleDbCommand.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                                oleDbCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                                oleDbCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                                oleDbCommand.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                                if (bLongPath)
                                                {
                                                    // From here on sFilepath holds the rebuilt long-path
                                                    // form. The VHDX renaming, the stored paths and the
                                                    // later log lines all use this form, not the path
                                                    // the caller passed.
                                                    sFilepath = AppendBS(BackupSet_Info.Long_Path) + sFName;
                                                    if (this.BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                                    {
                                                        // File is upper-cased first, so a trailing ".VHD"
                                                        // becomes ".VHDX". Filename keeps its case and only
                                                        // a trailing lowercase ".vhd" is changed. For example,
                                                        // "D:\Img\disk.vhd" gives File "D:\IMG\DISK.VHDX"
                                                        // and Filename "D:\Img\disk.vhdx". Folder names are
                                                        // left as they are.
                                                        oleDbCommand.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                                        oleDbCommand.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
                                                    }
                                                    else
                                                    {
                                                        // Outside VHDX mode File is the path upper-cased and
                                                        // Filename is the path unchanged, so the two differ
                                                        // only by case.
                                                        oleDbCommand.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                                        oleDbCommand.Parameters.AddWithValue("@Filename", sFilepath);
                                                    }
                                                    oleDbCommand.Parameters.AddWithValue("@LPathID", iLPathID);
                                                }
                                                else
                                                {
                                                    // The same VHDX renaming as on the long-path branch,
                                                    // applied to the caller's path as given.
                                                    if (this.BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                                    {
                                                        oleDbCommand.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                                        oleDbCommand.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
                                                    }
                                                    else
                                                    {
                                                        oleDbCommand.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                                        oleDbCommand.Parameters.AddWithValue("@Filename", sFilepath.ToString());
                                                    }
                                                    // An LPathID of 0 marks a row whose path is stored
                                                    // in full, with no long-path entry behind it.
                                                    oleDbCommand.Parameters.AddWithValue("@LPathID", 0);
                                                }
                                                // iSizeRetry allows one long wait before the sizes
                                                // fall back to volume figures. lPrepSize starts at 0
                                                // but is always set on either exit from the loop
                                                // below.
                                                int iSizeRetry = 0;
                                                long lPrepSize = 0L;
                                                while (true)
                                                {
                                                    try
                                                    {
                                                        // The name is upper-cased and every ".VHD" is
                                                        // removed before the call, so "disk1.vhd" becomes
                                                        // "DISK1". The results are read back through
                                                        // TotalNumberOfBytes, and in the fallback also
                                                        // TotalNumberOfFreeBytes, so this call must come
                                                        // before those reads.
                                                        this.GetFreeSpaceThresholdKernal(sFilename.ToUpper().Replace(".VHD", ""));
                                                        lFileSize = (long)this.TotalNumberOfBytes;
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "(Append_Catalog_BMR_Split) - Phase - ",
                                                            iPhase.ToString(),
                                                            " :: ",
                                                            sFilename,
                                                            " => Selected Size: ",
                                                            lFileSize.ToString()
                                                        }), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "S");
                                                        // The prepared file is looked for as
                                                        // TempPath\FullImageBackup\ plus sStoreName. This
                                                        // uses the name before the .rbx renaming at phase 5,
                                                        // so that renaming must stay after this lookup.
                                                        string sPreparedFile = AppendBS(sPrepPath) + sStoreName;
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "(Append_Catalog_BMR_Split) - Phase - ",
                                                            iPhase.ToString(),
                                                            " :: ",
                                                            sFilepath,
                                                            " => Filepath: ",
                                                            sPreparedFile.ToString()
                                                        }), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "S");
                                                        Delimon.Win32.IO.FileInfo fileInfo = new Delimon.Win32.IO.FileInfo(sPreparedFile);
                                                        // PrepSize is the length on disk of the prepared
                                                        // file. If the file cannot be opened or measured,
                                                        // the exception leads to the wait or to the fallback
                                                        // below.
                                                        lPrepSize = fileInfo.Length;
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "(Append_Catalog_BMR_Split) - Phase - ",
                                                            iPhase.ToString(),
                                                            " :: ",
                                                            sFilepath,
                                                            " => Prepared Size: ",
                                                            lPrepSize.ToString()
                                                        }), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "S");
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // On the first failure the method waits 300000 ms,
                                                        // which is five minutes, then pumps the form's
                                                        // message queue once and measures again from the
                                                        // start.
                                                        if (iSizeRetry == 0)
                                                        {
                                                            iSizeRetry++;
                                                            Thread.Sleep(300000);
                                                            Application.DoEvents();
                                                            continue;
                                                        }
                                                        // On the second failure the sizes come from the
                                                        // volume totals. For example, a total of
                                                        // 500,000,000,000 bytes with 200,000,000,000 free
                                                        // gives a PrepSize of 300,000,000,000 when
                                                        // Image_Bkup_Type is "Dynamic"; otherwise PrepSize
                                                        // equals the total. If this call also throws, the
                                                        // exception goes to the catch around the whole
                                                        // attempt.
                                                        this.GetFreeSpaceThresholdKernal(sFilename.ToUpper().Replace(".VHD", ""));
                                                        lFileSize = (long)this.TotalNumberOfBytes;
                                                        lPrepSize = lFileSize;
                                                        if (this.BMR_Prop.Image_Bkup_Type == "Dynamic")
                                                        {
                                                            lPrepSize = (long)(this.TotalNumberOfBytes - this.TotalNumberOfFreeBytes);
                                                        }
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "(Append_Catalog_BMR_Split) - Phase - ",
                                                            iPhase.ToString(),
                                                            " :: ",
                                                            sFilename,
                                                            " => Selected Size(W): ",
                                                            lFileSize.ToString()
                                                        }), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "S");
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "(Append_Catalog_BMR_Split) - Phase - ",
                                                            iPhase.ToString(),
                                                            " :: ",
                                                            sFilename,
                                                            " => Prepared Size(W): ",
                                                            lPrepSize.ToString()
                                                        }), frmBackupProgress.LOG0, frmBackupProgress.SESSION_LOG, "S");
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "Excp(Append_Catalog_BMR_Split) - Phase - ",
                                                            iPhase.ToString(),
                                                            " :: ",
                                                            sFilename,
                                                            " => ",
                                                            ex.Message.ToString()
                                                        }), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                                        // The measuring error is logged but not rethrown, so
                                                        // the insert goes ahead with the fallback sizes.
                                                        break;
                                                    }
                                                }
                                                try
                                                {
                                                    iPhase = 5;
                                                    this.log.WriteLog("AppCat - Phase - " + iPhase.ToString() + "; File - " + sFilepath, frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                    // Replace is case-sensitive and changes every
                                                    // lowercase ".vhd". "img.vhd" becomes "img.rbx",
                                                    // while "IMG.VHD" is stored unchanged.
                                                    sStoreName = sStoreName.Replace(".vhd", ".rbx");
                                                    // The StoreName through DBXID parameters continue
                                                    // the column order of the INSERT and must stay in
                                                    // that sequence.
                                                    oleDbCommand.Parameters.AddWithValue("@StoreName", sStoreName);
                                                    oleDbCommand.Parameters.AddWithValue("@OrigSize", lFileSize);
                                                    oleDbCommand.Parameters.AddWithValue("@EncryptMethod", this.Sch_Prop.EncryptMethod);
                                                    oleDbCommand.Parameters.AddWithValue("@BackupLocation", this.Sch_Prop.BackupLocation);
                                                    oleDbCommand.Parameters.AddWithValue("@ModifiedDate", DateTime.Now.ToString());
                                                    // ProcessStage, Patch, FullPFolder, StoreMethod,
                                                    // Status and Plugin take the same fixed values in
                                                    // every row this method writes. Only the caller's
                                                    // arguments and the shared settings vary between
                                                    // rows.
                                                    oleDbCommand.Parameters.AddWithValue("@ProcessStage", "0");
                                                    // SubFolder is the current Next_SubFolder with a
                                                    // leading "/" added, read after any rollover done at
                                                    // phase 3.
                                                    oleDbCommand.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                                    oleDbCommand.Parameters.AddWithValue("@Patch", 0);
                                                    oleDbCommand.Parameters.AddWithValue("@FullPFolder", "Full");
                                                    oleDbCommand.Parameters.AddWithValue("@StoreMethod", 1);
                                                    oleDbCommand.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                                    oleDbCommand.Parameters.AddWithValue("@DependentSN", sDependentSN);
                                                    oleDbCommand.Parameters.AddWithValue("@Status", 2);
                                                    oleDbCommand.Parameters.AddWithValue("@PrepSize", lPrepSize);
                                                    oleDbCommand.Parameters.AddWithValue("@Plugin", "Full Image Backup");
                                                    // The OverrideDrateRel setting decides the
                                                    // DrateRelModule flag.
                                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                                    {
                                                        oleDbCommand.Parameters.AddWithValue("@DrateRelModule", 1);
                                                    }
                                                    else
                                                    {
                                                        oleDbCommand.Parameters.AddWithValue("@DrateRelModule", 0);
                                                    }
                                                    // Split is stored exactly as the caller passed it,
                                                    // and callers that leave it out get 0.
                                                    oleDbCommand.Parameters.AddWithValue("@Split", iSplit);
                                                    oleDbCommand.Parameters.AddWithValue("@CloudBackupLocation", this.Sch_Prop.CloudBackupLocation);
                                                    oleDbCommand.Parameters.AddWithValue("@S3ID", this.Sch_Prop.S3ID);
                                                    oleDbCommand.Parameters.AddWithValue("@ODID", this.Sch_Prop.ODID);
                                                    oleDbCommand.Parameters.AddWithValue("@GDID", this.Sch_Prop.GDID);
                                                    oleDbCommand.Parameters.AddWithValue("@DBXID", this.Sch_Prop.DBXID);
                                                    iPhase = 6;
                                                    this.log.WriteLog("AppCat - Phase - " + iPhase.ToString(), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                    // This is the last cancel check. Once it passes, the
                                                    // row is written even if a cancel arrives during the
                                                    // insert.
                                                    if (this.sBackupProgressStatus.ToUpper() == "CANCEL")
                                                    {
                                                        return;
                                                    }
                                                    // ExecuteNonQuery returns the number of rows
                                                    // affected, which is only logged. A failure here
                                                    // arrives in the catch below with iPhase still at 6.
                                                    int iResult = oleDbCommand.ExecuteNonQuery();
                                                    iPhase = 7;
                                                    this.log.WriteLog("Append_Catalog_BMR_Split() Result: " + iResult.ToString(), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                    // A successful insert clears the first-failure
                                                    // marker, so a later failure in this call is only
                                                    // logged and waited on (phase 7: no second row).
                                                    iRetry = 0;
                                                    // With VHDX the logged path gets an "x" after a
                                                    // trailing lowercase ".vhd", matching the stored
                                                    // Filename. The Dynamic and fixed branches log the
                                                    // same text. N0 formats the size with group
                                                    // separators, so 1234567 prints as "1,234,567" under
                                                    // an en-US culture.
                                                    if (this.BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                                    {
                                                        if (this.BMR_Prop.Image_Bkup_Type == "Dynamic")
                                                        {
                                                            this.log.WriteLog(string.Concat(new string[]
                                                            {
                                                                "FILE SELECTED: ",
                                                                (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath),
                                                                "  -  (Image.Size: ",
                                                                lFileSize.ToString("N0"),
                                                                " Bytes)"
                                                            }), frmBackupProgress.LOG2, frmBackupProgress.BACKUP_LOG, "S");
                                                        }
                                                        else
                                                        {
                                                            this.log.WriteLog(string.Concat(new string[]
                                                            {
                                                                "FILE SELECTED: ",
                                                                (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath),
                                                                "  -  (Image.Size: ",
                                                                lFileSize.ToString("N0"),
                                                                " Bytes)"
                                                            }), frmBackupProgress.LOG2, frmBackupProgress.BACKUP_LOG, "S");
                                                        }
                                                    }
                                                    else if (this.BMR_Prop.Image_Bkup_Type == "Dynamic")
                                                    {
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "FILE SELECTED: ",
                                                            sFilepath,
                                                            "  -  (Image.Size: ",
                                                            lFileSize.ToString("N0"),
                                                            " Bytes)"
                                                        }), frmBackupProgress.LOG2, frmBackupProgress.BACKUP_LOG, "S");
                                                    }
                                                    else
                                                    {
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "FILE SELECTED: ",
                                                            sFilepath,
                                                            "  -  (Image.Size: ",
                                                            lFileSize.ToString("N0"),
                                                            " Bytes)"
                                                        }), frmBackupProgress.LOG2, frmBackupProgress.BACKUP_LOG, "S");
                                                    }
                                                    // The counters advance only after a successful
                                                    // insert. Files_Inserted drives the rollover test at
                                                    // phase 3 of the next call, so one row is counted
                                                    // exactly once.
                                                    Counter.Files_Inserted++;
                                                    Counter.Bytes_Inserted += lFileSize;
                                                    this.log.WriteLog("Counter.Files_Inserted " + Counter.Files_Inserted.ToString(), frmBackupProgress.LOG0, frmBackupProgress.DEBUG_LOG, "S");
                                                    this.log.WriteLog("Counter.Bytes_Inserted " + Counter.Bytes_Inserted.ToString(), frmBackupProgress.LOG0, frmBackupProgress.DEBUG_LOG, "S");
                                                    // These flags are set after each inserted row, for
                                                    // other code of the form to read.
                                                    this.bResetQLimit = true;
                                                    this.IsBatchCompleted = false;
                                                    Thread.Sleep(2000);
                                                    // objPrepSet is created only if it is still null and
                                                    // is kept for later calls.
                                                    if (this.objPrepSet == null)
                                                    {
                                                        this.objPrepSet = new ScanEngine();
                                                    }
                                                }
                                                catch (Exception ex2)
                                                {
                                                    // The first failure is logged as a retry and waited out
                                                    // for five seconds. Before the insert (phase 7) it is
                                                    // retried once on the same connection; after it the row
                                                    // stays and nothing is retried. The state and lock
                                                    // checks run only when iRetry is already set.
                                                    if (iRetry == 0)
                                                    {
                                                        iRetry++;
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "Retry File - ",
                                                            sFilepath,
                                                            " => ",
                                                            ex2.Message.ToString()
                                                        }), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                        Thread.Sleep(5000);
                                                        if (iPhase < 7)
                                                        {
                                                            bRetryPass = true;
                                                            continue;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Errors are told apart by lower-cased message text,
                                                        // so these checks match only the database engine's
                                                        // English wording. A state error ends the inner loop
                                                        // with a break, the finally closes the connection,
                                                        // and the outer loop opens a new one after
                                                        // MDB_DELAY.
                                                        if (ex2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                        {
                                                            if (iDbStateRetry < frmBackupProgress.MDB_RETRY_COUNT)
                                                            {
                                                                Thread.Sleep(frmBackupProgress.MDB_DELAY);
                                                                iDbStateRetry++;
                                                                bReconnect = true;
                                                                break;
                                                            }
                                                            this.log.WriteLog("Excp(Append_Catalog_BMR_Split(DB)) - " + ex2.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                                        }
                                                        if (ex2.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                        {
                                                            // A locked record is retried on the same connection
                                                            // after MDB_DELAY, and the finally leaves the
                                                            // connection open because bRetryPass is true. Once
                                                            // the limit is reached, the error falls through to
                                                            // the general logging.
                                                            if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
                                                            {
                                                                Thread.Sleep(frmBackupProgress.MDB_DELAY);
                                                                iLockRetry++;
                                                                bRetryPass = true;
                                                                continue;
                                                            }
                                                            this.log.WriteLog("Excp(Append_Catalog_BMR_Split(DB)) - " + ex2.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                                        }
                                                        // Any other error, or one past its retry limit, is
                                                        // logged and counted in Files_Inserted_Excp. iRetry
                                                        // is reset, the pass runs on to the break at the
                                                        // bottom of the loop, and no further attempt is made
                                                        // in this call.
                                                        this.log.WriteLog(string.Concat(new string[]
                                                        {
                                                            "Excp(Append_Catalog_BMR_Split) - Phase - ",
                                                            iPhase.ToString(),
                                                            " :: ",
                                                            sFilepath,
                                                            " => ",
                                                            ex2.Message.ToString()
                                                        }), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                                        Counter.Files_Inserted_Excp++;
                                                        iRetry = 0;
                                                    }
                                                }
                                            }
                                            catch (Exception ex5)
                                            {
                                                // This catch takes failures from phases 1 to 4, from
                                                // the size fallback, and from the inner handler
                                                // itself. It shares iRetry and both retry counters
                                                // with the inner handler, so a failure counts
                                                // against the same limits wherever it is caught.
                                                if (iRetry == 0)
                                                {
                                                    iRetry++;
                                                    this.log.WriteLog("Retry File - " + sFilepath + " => " + ex5.Message.ToString(), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                                    Thread.Sleep(5000);
                                                    if (iPhase < 7)
                                                    {
                                                        bRetryPass = true;
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // As in the inner handler, a state error reconnects
                                                    // and a lock error retries on the open connection,
                                                    // each up to MDB_RETRY_COUNT times across the whole
                                                    // call.
                                                    if (ex5.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                                    {
                                                        if (iDbStateRetry < frmBackupProgress.MDB_RETRY_COUNT)
                                                        {
                                                            Thread.Sleep(frmBackupProgress.MDB_DELAY);
                                                            iDbStateRetry++;
                                                            bReconnect = true;
                                                            break;
                                                        }
                                                        this.log.WriteLog("Excp(Append_Catalog_BMR_Split(DB)) - " + ex5.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                                    }
                                                    if (ex5.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                    {
                                                        if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
                                                        {
                                                            Thread.Sleep(frmBackupProgress.MDB_DELAY);
                                                            iLockRetry++;
                                                            bRetryPass = true;
                                                            continue;
                                                        }
                                                        this.log.WriteLog("Excp(Append_Catalog_BMR_Split(DB)) - " + ex5.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                                    }
                                                    // When no retry is taken, the failure is logged with
                                                    // its phase and counted, and iRetry is reset before
                                                    // control falls out to the end of the pass.
                                                    this.log.WriteLog("Excp(Append_Catalog_BMR_Split) - Phase - " + iPhase.ToString() + " :: " + sFilepath + " => " + ex5.Message.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                                    Counter.Files_Inserted_Excp++;
                                                    iRetry = 0;
                                                }
                                            }
                                            // Control reaches here after a successful insert or
                                            // after a handled failure that asked for no retry.
                                            // Phase 7 is logged in both cases.
                                            oleDbCommand.Dispose();
                                            iPhase = 7;
                                            this.log.WriteLog("AppCat - Phase - " + iPhase.ToString(), frmBackupProgress.LOG3, frmBackupProgress.DEBUG_LOG, "S");
                                        }
                                    }
                                    catch (Exception ex3)
                                    {
                                        // This catch covers failures in building the command and
                                        // anything that escapes the handlers above. It has no
                                        // quick first retry: only the state and lock checks can
                                        // lead to another attempt.
                                        if (ex3.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                        {
                                            if (iDbStateRetry < frmBackupProgress.MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(frmBackupProgress.MDB_DELAY);
                                                iDbStateRetry++;
                                                bReconnect = true;
                                                break;
                                            }
                                            this.log.WriteLog("Excp(Append_Catalog_BMR_Split(DB)) - " + ex3.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                        }
                                        if (ex3.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                        {
                                            if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
                                            {
                                                Thread.Sleep(frmBackupProgress.MDB_DELAY);
                                                iLockRetry++;
                                                bRetryPass = true;
                                                continue;
                                            }
                                            this.log.WriteLog("Excp(Append_Catalog_BMR_Split(DB)) - " + ex3.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                        }
                                        // Every failure that reaches this point is logged but not
                                        // counted in Files_Inserted_Excp, and the break below then
                                        // ends the inner loop.
                                        this.log.WriteLog("Error(Append_Catalog_BMR_Split) - " + ex3.Message.ToString(), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
                                    }
                                    // Every pass that did not continue or break for a retry ends
                                    // the inner loop here. The finally then closes the connection
                                    // and, with bReconnect false, the outer loop ends as well.
                                    break;
                                }
                                finally
                                {
                                    // A finally runs on every exit from the try, whether by break,
                                    // continue, return or exception. The connection is closed on
                                    // each exit except a retry pass, which reuses it. The using
                                    // block then disposes it again.
                                    if (!bRetryPass)
                                    {
                                        oleDbConnection.Close();
                                        oleDbConnection.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex4)
            {
                // This catches failures of the early log lines, of Open, and of the handlers' own
                // logging. It logs under the Append_Catalog_BMR tag with the last phase reached,
                // and the method returns without writing a row unless the insert had already run.
                this.log.WriteLog(string.Concat(new string[]
                {
                    "Excp(Append_Catalog_BMR) - Phase - ",
                    iPhase.ToString(),
                    " :: ",
                    ex4.Message.ToString()
                }), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
            }
        }
    }
}
