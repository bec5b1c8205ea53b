/*
 * Handles SQL Server plugin backup files during scanning: it picks a full or differential backup,
 * writes a Catalog row for each selected file into the transaction database, and prepares DrateRel
 * patch processing. get_Plugin_Backup_Type looks up the latest successful Full catalog row for the
 * file name in the current set. It then applies either a differential-count limit or a
 * size-percentage limit and stores the result as AllowDifferential, both in the registry and in
 * RKey. Append_Catalog_SQL_Plugin inserts one row per file, advances the shared Counter totals and
 * rolls the backup subfolder, and these totals drive its own transaction-database regeneration
 * points and store-name numbering. process_BB_Plugins fills the form field objBitBkup from the
 * file and the caller's flags, then calls Do_BasePatch_Conversion with mode 0, 2 or 1, clearing
 * the field again when it finishes.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Data.OleDb;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region "Get Backup Type"
        ///<summary
        ///Function     : get_Plugin_Backup_Type
        ///Description  : To check Differential or full
        ///</summary>
        private string get_Plugin_Backup_Type(string sFilepath, out string sFolder, out string sDependentSN, out bool bFirstTime)
        {
            // Holds the OrigSize of the most recent differential found in percentage mode; it
            // stays 0 when no differential follows the full, which makes the computed percentage
            // 0.
            double dblUbSize = 0;
            // These defaults are what the caller gets when no full row exists or when the lookup
            // throws early; the catch below does not reset the out values, so a later failure
            // returns whatever was assigned before it.
            string sBType = "Full";
            sFolder = "Full";
            sDependentSN = "";
            bFirstTime = false;
            try
            {
                log.WriteLog("Caling get_Plugin_Backup_Type()...", LOG3, SESSION_LOG,"S");
                log.WriteLog("get_Plugin_Backup_Type() => sFilepath: " + sFilepath, LOG3, SESSION_LOG, "S");
                log.WriteLog("get_Plugin_Backup_Type() => sFolder: " + sFolder, LOG3, SESSION_LOG, "S");
                log.WriteLog("get_Plugin_Backup_Type() => sDependentSN: " + sDependentSN, LOG3, SESSION_LOG, "S");
                log.WriteLog("get_Plugin_Backup_Type() => bFirstTime: " + bFirstTime.ToString(), LOG3, SESSION_LOG, "S");

                // Builds a FileInfo from the path, so a malformed path throws here and lands in
                // the catch with the defaults above.
                string sExt = new FileInfo(sFilepath).Extension.ToString();

                ////Get SubFolder
                string sqry = "SELECT [ID], [SubFolder], DependentSN, OrigSize FROM [Catalog] " +
                    " WHERE [Filename] LIKE '%" + Path.GetFileName(sFilepath).Replace("'", "''") + "' AND DependentFolder='Full' AND " +
                    " SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 " +
                    " ORDER BY [ID] Desc;";

                // Without the SQL backup agent the pattern gains a trailing %, so it matches the
                // name anywhere in the stored Filename rather than only at its end; for example
                // '%db.bak' matches "C:\x\db.bak" but not "C:\x\db.bak.1", while '%db.bak%'
                // matches both.
                if (!BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT)
                    sqry = "SELECT [ID], [SubFolder], DependentSN, OrigSize FROM [Catalog] " +
                    " WHERE [Filename] LIKE '%" + Path.GetFileName(sFilepath).Replace("'", "''") + "%' AND DependentFolder='Full' AND " +
                    " SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 " +
                    " ORDER BY [ID] Desc;";

                log.WriteLog("sQry - " + sqry, LOG3, SESSION_LOG,"S");
                // get_Data may hand back null, which the next check treats the same as an empty
                // result.
                DataTable dtDependentSN = RBScanningDAL.get_Data(sqry, "dtDependentSN");

                // intID stays 0 when there is no row or the ID is DBNull, and that is what routes
                // control to the first-time branch below.
                string sDepFolder = ""; double dblUB = 0; Int64 intID = 0;
                if (dtDependentSN != null && dtDependentSN.Rows.Count > 0)
                {
                    // Only the first row is read, which is the highest ID because of ORDER BY [ID]
                    // Desc, i.e. the latest successful full backup of this file in the set.
                    sDepFolder = Convert.ToString(dtDependentSN.Rows[0]["SubFolder"] == System.DBNull.Value ? "" : Convert.ToString(dtDependentSN.Rows[0]["SubFolder"]));
                    sDependentSN = Convert.ToString(dtDependentSN.Rows[0]["DependentSN"] == System.DBNull.Value ? "" : Convert.ToString(dtDependentSN.Rows[0]["DependentSN"]));
                    dblUB = Convert.ToDouble(dtDependentSN.Rows[0]["OrigSize"] == System.DBNull.Value ? 0 : Convert.ToDouble(dtDependentSN.Rows[0]["OrigSize"]));
                    intID = Convert.ToInt32(dtDependentSN.Rows[0]["ID"] == System.DBNull.Value ? 0 : Convert.ToInt32(dtDependentSN.Rows[0]["ID"]));
                }


                // A positive intID means a prior full exists, so one of the two threshold rules
                // may decide whether another differential is allowed.
                if (intID > 0)
                {
                    log.WriteLog("SQL_DiffMaxCount - " + RKey.SQL_DiffMaxCount, LOG3, DEBUG_LOG,"S");
                    log.WriteLog("SQL_DiffPerct    - " + RKey.SQL_DiffPerct, LOG3, DEBUG_LOG,"S");
                    // The count rule wins: the percentage rule is consulted only when
                    // SQL_DiffMaxCount is zero or negative, and if both are non-positive
                    // AllowDifferential is left untouched.
                    if (RKey.SQL_DiffMaxCount > 0)
                    {
                        // Counts successful non-full rows created after the latest full (ID
                        // greater than intID), i.e. the differentials that depend on it.
                        sqry = "SELECT Count([ID]) as NoOfDiffs FROM [Catalog] " +
                            " WHERE [Filename] LIKE '%" + Path.GetFileName(sFilepath).Replace("'", "''") + "' AND DependentFolder <> 'Full' AND " +
                            " SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 AND [ID] > " + intID;

                        if (!BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT)
                            sqry = "SELECT Count([ID]) as NoOfDiffs FROM [Catalog] " +
                            " WHERE [Filename] LIKE '%" + Path.GetFileName(sFilepath).Replace("'", "''") + "%' AND DependentFolder <> 'Full' AND " +
                            " SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 AND [ID] > " + intID;
                        log.WriteLog("sQry - " + sqry, LOG3, SESSION_LOG,"S");
                        DataTable dtNoOfDiff = RBScanningDAL.get_Data(sqry, "dtNoOfDiFF");
                        if (dtNoOfDiff != null && dtNoOfDiff.Rows.Count > 0)
                        {
                            Int32 intNoOfDiff = Convert.ToInt32(dtNoOfDiff.Rows[0]["NoOfDiffs"] == System.DBNull.Value ? 0 : Convert.ToInt32(dtNoOfDiff.Rows[0]["NoOfDiffs"]));

                            // Example: with SQL_DiffMaxCount 5, five differentials since the full
                            // force a full backup, and four allow another differential; the
                            // registry value and RKey.SQL_AllowDifferential are always set
                            // together.
                            if (intNoOfDiff >= RKey.SQL_DiffMaxCount)
                            {
                                SetRegKeyValue(RKey.REMOTE_BACKUP_SQL_SERVER, "AllowDifferential", "False");
                                RKey.SQL_AllowDifferential = false;
                                log.WriteLog("Number of differential backups has reached the threshold limit(" + RKey.SQL_DiffMaxCount + "). Force full backup.", LOG1, BACKUP_LOG,"S");
                            }
                            else
                            {
                                SetRegKeyValue(RKey.REMOTE_BACKUP_SQL_SERVER, "AllowDifferential", "True");
                                log.WriteLog("Number of differential backups has not reached the threshold limit(" + RKey.SQL_DiffMaxCount + "). Do differential backup.", LOG1, BACKUP_LOG,"S");
                                RKey.SQL_AllowDifferential = true;
                            }
                        }
                    }
                    else if (RKey.SQL_DiffPerct > 0)
                    {
                        // Grouping by OrigSize and sorting on Max([ID]) descending puts the size
                        // of the newest differential after the full in the first row.
                        sqry = "SELECT Max([ID]), OrigSize FROM [Catalog] " +
                            " WHERE [Filename] LIKE '%" + Path.GetFileName(sFilepath).Replace("'", "''") + "' AND DependentFolder <> 'Full' AND " +
                            " SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 AND [ID] > " + intID + " GROUP BY OrigSize " +
                            " ORDER BY Max([ID]) DESC; ";

                        if (!BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT)						
							sqry = "SELECT Max([ID]), OrigSize FROM [Catalog] " +
                            " WHERE [Filename] LIKE '%" + Path.GetFileName(sFilepath).Replace("'", "''") + "%' AND DependentFolder <> 'Full' AND " +
                            " SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 AND [ID] > " + intID + " GROUP BY OrigSize " +
                            " ORDER BY Max([ID]) DESC; ";
                        log.WriteLog("sQry - " + sqry, LOG3, SESSION_LOG,"S");
                        DataTable dtNoOfDiff = RBScanningDAL.get_Data(sqry, "dtNoOfDiFF");
                        if (dtNoOfDiff != null && dtNoOfDiff.Rows.Count > 0)
                        {
                            // A DBNull size counts as 0, which keeps the percentage below any
                            // positive threshold.
                            dblUbSize = Convert.ToDouble(dtNoOfDiff.Rows[0]["OrigSize"] == System.DBNull.Value ? 0 : Convert.ToDouble(dtNoOfDiff.Rows[0]["OrigSize"]));
                        }
                        log.WriteLog("dblDiffSize    - " + dblUbSize, LOG3, DEBUG_LOG,"S");
                        log.WriteLog("dblOrigSize    - " + dblUB, LOG3, DEBUG_LOG,"S");
                        // The dblUB > 0 guard avoids dividing by zero when the full row has no
                        // usable OrigSize; in that case AllowDifferential is not changed.
                        if (RKey.SQL_DiffPerct > 0 && dblUB > 0)
                        {
                            // Reduces to dblUbSize / dblUB * 100; for example, a full of 1000
                            // bytes and a latest differential of 300 bytes give 100 -
                            // (700/1000)*100 = 30, which forces a full when SQL_DiffPerct is 25
                            // and allows a differential when it is 40.
                            double intCurrentPerct = 100 - ((dblUB - dblUbSize) / dblUB) * 100;
                            log.WriteLog("intCurrentPerct- " + intCurrentPerct, LOG3, DEBUG_LOG,"S");
                            if (intCurrentPerct >= RKey.SQL_DiffPerct)
                            {
                                SetRegKeyValue(RKey.REMOTE_BACKUP_SQL_SERVER, "AllowDifferential", "False");
                                RKey.SQL_AllowDifferential = false;
                                log.WriteLog("Differential size has reached the threshold percentage(" + RKey.SQL_DiffPerct + "%). Force full backup.", LOG1, BACKUP_LOG,"S");
                            }
                            else
                            {
                                SetRegKeyValue(RKey.REMOTE_BACKUP_SQL_SERVER, "AllowDifferential", "True");
                                RKey.SQL_AllowDifferential = true;
                                log.WriteLog("Differential size has not reached the threshold percentage(" + RKey.SQL_DiffPerct + "%). Do differential backup.", LOG1, BACKUP_LOG,"S");
                            }
                        }

                    }
                    // The returned type and folder depend only on the full row having a non-empty
                    // SubFolder, not on the threshold decision above; that decision reaches
                    // callers only through RKey.SQL_AllowDifferential and the registry.
                    if (sDepFolder != "")
                    {
                        sFolder = sDepFolder;
                        sBType = "Differential";
                    }
                }
                else
                {
                    // No previous full row was found, so the caller is told through bFirstTime
                    // while sBType and sFolder keep "Full".
                    log.WriteLog("First time backup. Do Full Backup(SQLPlugin).", LOG0, SESSION_LOG,"S");
                    log.WriteLog("First time backup. Do Full Backup(SQLPlugin).", LOG0, BACKUP_LOG,"S");
                    bFirstTime = true;
                }
            }
            catch (Exception excp)
            {
                // Only these three database message texts are saved to sScan_DBError and the
                // session info; any other failure is just logged and the method still returns
                // sBType.
                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") || excp.Message.ToString().ToLower().Contains("unspecified error") || excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = excp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(get_Plugin_Backup_Type) - " + excp.Message.ToString(), LOG3, SESSION_LOG,"S");
            }
            return sBType;
        }
        #endregion "Get Backup Type"

        #region "Append Catalog"
        ///<summary
        ///Function     : Append_Catalog_SQL_Plugin
        ///Description  : To insert into catalog table
        ///</summary>
        private void Append_Catalog_SQL_Plugin(SQLPlugin objSQLPlugin)
        {
            try
            {
                // A cancelled session or a reached quota skips the whole insert, so no row is
                // written and none of the counters move.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                    return;
                log.WriteLog("Calling Append_Catalog_SQL_Plugin()...", LOG3, SESSION_LOG,"S");

                // The transaction database is generated on the first call, then when the inserted
                // count (including failed ones) reaches 100, 600, 1600, 6600 or 11600, and after
                // that every iTrans_DB_Rec_Count files past 11600. For example, with
                // iTrans_DB_Rec_Count 400 that is 12000, 12400, and so on.
                if (iTrans_DB_Count == 0)//FIRST TIME: WHEN GENERATING THE TRANSDB NO NEED TO DELAY THE SCANNING PART)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 100)//INSERTED RECORDS 100 INTO TRANSDB
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 600)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1600)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6600)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 11600)
                    gen_Trans_DB();
                else if (iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 11600 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 11600) % iTrans_DB_Rec_Count == 0)
                    gen_Trans_DB();


                ////OleDbCommand object
                string sQry = "INSERT INTO [Catalog]([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod, " +
                    " BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID, " +
                    " SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID) " +
                    " VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod, " +
                    " @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID, " +
                    " @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";

                // Two independent counters, each capped by MDB_RETRY_COUNT, so "placed in a state"
                // errors and "currently locked" errors each get their own full set of retries.
                int iRetryCount = 0;
                int iLockErrorCount = 0;
            // Both labels mark the same spot; either goto leaves the using blocks, which disposes
            // the command and the connection, and then opens a fresh connection and rebuilds every
            // parameter from scratch.
            LB_Retry:
            Retry:
                using (OleDbConnection oleDBTransConn = new OleDbConnection(DBConn.ConnString_TransDB))//OleDB or ODBC Connection
                {
                    // Open sits outside the inner try, so a failure to open reaches only the
                    // outermost catch and is logged without any retry.
                    oleDBTransConn.Open();//Opens Connection

                    try
                    {
                        using (OleDbCommand myCommand = new OleDbCommand(sQry, oleDBTransConn))//OleDB
                        {
                            // Rolls the subfolder each time Files_Inserted reaches a multiple of
                            // intScanSize; with intScanSize 500, the call at 0 only sets
                            // intIncCount to 1, and the calls at 500 and 1000 each call
                            // IncrementFolder and bump intIncCount.
                            if ((intScanSize > 0) && ((Counter.Files_Inserted % intScanSize) == 0))
                            {
                                if (Counter.Files_Inserted != 0)
                                {
                                    if (intIncCount > 0)
                                    {
                                        ////SubFolder incrementation
                                        IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                            log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG,"S");
                                        }
                                    intIncCount = intIncCount + 1;
                                }
                                else
                                {
                                    intIncCount = intIncCount + 1;
                                }
                            }
                            // Parameters are added in the same order as the VALUES placeholders
                            // because OleDb binds them by position, not by name; reordering either
                            // list would shift values into the wrong columns.
                            myCommand.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                            myCommand.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                            myCommand.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                            // [File] stores the upper-cased path while [Filename] keeps the
                            // original case, which is the column the LIKE lookups in
                            // get_Plugin_Backup_Type search.
                            myCommand.Parameters.AddWithValue("@File", objSQLPlugin.FilePath.ToUpper());
                            myCommand.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                            myCommand.Parameters.AddWithValue("@Filename", objSQLPlugin.FilePath);

                            try
                            {
                                GenerateStoreName objGSN = new GenerateStoreName();
                                // The store name is numbered with Files_Inserted + 1, the count
                                // this row will have once the insert succeeds, so every successful
                                // insert advances the numbering.
                                string sStorename = objGSN.StoreNameCreate(objSQLPlugin.FilePath, BackupSet_Info.Next_Extension.ToUpper(), (Counter.Files_Inserted + 1), BackupSet_Info.BackupType, 0, "SQL Server");
                                // The static ScanEngine fields receive the same extension, type,
                                // plugin type and file number that were just passed to
                                // StoreNameCreate.
                                ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                ScanLibrary.ScanEngine.sBit_Backuptype = "SQL Server";
                                ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                ScanLibrary.ScanEngine.SplgnType = 0;
                                ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;

                                myCommand.Parameters.AddWithValue("@StoreName", sStorename);

                                myCommand.Parameters.AddWithValue("@LongPathID", 0);
                                myCommand.Parameters.AddWithValue("@OrigSize", objSQLPlugin.FileSize);
                                myCommand.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                myCommand.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                try
                                {
                                    // Modified dates later than dateMax are replaced with the
                                    // current time, and the file's last-write time is set to
                                    // match; if setting the file time fails, the catalog still
                                    // records the current time.
                                    if (objSQLPlugin.ModifiedDate > dateMax)
                                    {
                                        objSQLPlugin.ModifiedDate = DateTime.Now;
                                        try
                                        {
                                            File.SetLastWriteTime(objSQLPlugin.FilePath, objSQLPlugin.ModifiedDate);
                                        }
                                        catch (Exception ex) { }
                                    }
                                }
                                catch (Exception ex) { }
                                myCommand.Parameters.AddWithValue("@ModifiedDate", objSQLPlugin.ModifiedDate.ToString());
                                myCommand.Parameters.AddWithValue("@Plugin", "SQL Server");
                                myCommand.Parameters.AddWithValue("@DependentFolder", objSQLPlugin.DepFolder);
                                // Normalises a null stamp to empty so the DependentSN parameter
                                // never carries null.
                                if (string.IsNullOrEmpty(objSQLPlugin.FullBackupStamp))
                                {
                                    objSQLPlugin.FullBackupStamp = "";
                                }
                                // Only full-backup rows record the full-backup stamp as
                                // DependentSN; differential rows get an empty value.
                                if (objSQLPlugin.DepFolder == "Full")
                                    myCommand.Parameters.AddWithValue("@DependentSN", objSQLPlugin.FullBackupStamp);
                                else
                                    myCommand.Parameters.AddWithValue("@DependentSN", "");
                                myCommand.Parameters.AddWithValue("@ProcessStage", "0");
                                myCommand.Parameters.AddWithValue("@LPathID", 0);
                                // SubFolder is stored with a leading slash in front of the current
                                // Next_SubFolder, which may have just been incremented above.
                                myCommand.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                myCommand.Parameters.AddWithValue("@Patch", 0);
                                myCommand.Parameters.AddWithValue("@PatchName", " ");
                                myCommand.Parameters.AddWithValue("@FullPFolder", "Full");

                                myCommand.Parameters.AddWithValue("@StoreMethod", 1);
                                myCommand.Parameters.AddWithValue("@PatchResult", 0);

                                // Stores 1 or 0 depending on the OverrideDrateRel setting from the
                                // INI.
                                if (BackupSetUp_INI_Info.OverrideDrateRel)
                                    myCommand.Parameters.AddWithValue("@DrateRelModule", 1);
                                else
                                    myCommand.Parameters.AddWithValue("@DrateRelModule", 0);

                                try
                                {
                                    // Split is 1 only when OverrideSplit is on, the path is
                                    // non-empty, the file exists and its length is at least
                                    // SplitSizeBytes; for example, with a 1 GB limit a 2 GB file
                                    // gets 1 and a 500 MB file gets 0.
                                    if (BackupSetUp_INI_Info.OverrideSplit)
                                    {
                                        if (!string.IsNullOrEmpty(objSQLPlugin.FilePath))
                                        {
                                            Delimon.Win32.IO.FileInfo fSplit = new Delimon.Win32.IO.FileInfo(objSQLPlugin.FilePath);
                                            if (fSplit.Exists)
                                            {
                                                if (fSplit.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                    myCommand.Parameters.AddWithValue("@Split", 1);
                                                else
                                                    myCommand.Parameters.AddWithValue("@Split", 0);
                                            }
                                            else
                                                myCommand.Parameters.AddWithValue("@Split", 0);
                                        }
                                        else
                                            myCommand.Parameters.AddWithValue("@Split", 0);
                                    }
                                    else
                                        myCommand.Parameters.AddWithValue("@Split", 0);
                                }
                                catch (Exception ex) {
                                    // Even when the size check throws, @Split is still added as 0
                                    // so the parameter count keeps matching the placeholders.
                                    log.WriteLog("Excp(Append_Catalog_SQL_Plugin(Split)) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
                                    myCommand.Parameters.AddWithValue("@Split", 0); }

                                //CloudBackupLocation, S3ID, ODID, GDID, DBXID
                                myCommand.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                myCommand.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                myCommand.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                myCommand.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                myCommand.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                // The counters below are updated only after the insert succeeds,
                                // so a failed insert leaves Files_Inserted, Bytes_Inserted and the
                                // store-name numbering unchanged.
                                myCommand.ExecuteNonQuery();

                                // Files_Inserted feeds the transaction-database regeneration
                                // points at the top of this method, the subfolder rollover and the
                                // next store-name number.
                                Counter.Files_Inserted++;
                                Counter.Bytes_Inserted += objSQLPlugin.FileSize;
                                log.WriteLog("FILE SELECTED: " + objSQLPlugin.FilePath + "  -  (Orig.Size: " + objSQLPlugin.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG,"S");
                            }
                            catch (Exception excpInsert)
                            {
                                // Errors are recognised by case-insensitive message text; after
                                // MDB_RETRY_COUNT sleeps of MDB_DELAY the full exception is logged
                                // and control falls through to the generic log line below as well.
                                if (excpInsert.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iRetryCount < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iRetryCount = iRetryCount + 1;
                                        goto LB_Retry;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + excpInsert.ToString(), LOG0, BACKUP_LOG,"S");
                                }
                                // A locked table gets its own retry budget; each retry sleeps
                                // MDB_DELAY and reopens the connection through the label.
                                if (excpInsert.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iLockErrorCount < MDB_RETRY_COUNT)
                                    {
                                        System.Threading.Thread.Sleep(MDB_DELAY);
                                        iLockErrorCount = iLockErrorCount + 1;
                                        goto Retry;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + excpInsert.ToString(), LOG0, BACKUP_LOG,"S");
                                }
                                // Once retries are used up, the file is dropped after logging;
                                // this method does not touch Files_Inserted_Excp.
                                log.WriteLog("Excp(Append_Catalog_SQL_Plugin) - " + excpInsert.Message.ToString(), LOG0, BACKUP_LOG,"S");
                            }
                            myCommand.Dispose();

                        }//using statement
                    }
                    catch (Exception excp)
                    {
                        // Covers failures outside the insert's own catch, such as building the
                        // command or the subfolder increment, with the same message-based retry
                        // rules and shared counters.
                        if (excp.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iRetryCount < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iRetryCount = iRetryCount + 1;
                                goto LB_Retry;
                            }
                            else
                                log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG,"S");
                        }
                        if (excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iLockErrorCount < MDB_RETRY_COUNT)
                            {
                                System.Threading.Thread.Sleep(MDB_DELAY);
                                iLockErrorCount = iLockErrorCount + 1;
                                goto Retry;
                            }
                            else
                                log.WriteLog("Excp(Append_Catalog_SQL_Plugin(DB)) - " + excp.ToString(), LOG0, BACKUP_LOG,"S");
                        }
                        log.WriteLog("Excp(Append_Catalog_SQL_Plugin) - " + excp.Message.ToString(), LOG0, BACKUP_LOG,"S");
                    }
                    finally
                    {
                        // The finally block also runs when a goto jumps out of the try, so the
                        // connection is closed before each retry opens a new one.
                        oleDBTransConn.Close();
                        oleDBTransConn.Dispose();
                    }
                }//Disposes the connection object.
            }
            catch (Exception excp)
            {
                // Reached mainly when opening the transaction database fails, and the file is then
                // skipped after logging.
                log.WriteLog("Excp(Append_Catalog_SQL_Plugin) - " + excp.Message.ToString(), LOG0, BACKUP_LOG,"S");
            }
        }
        #endregion "Append Catalog"
        #region "DrateRel"
        /// <summary>
        /// bFirstFull selects the first-full conversion, bSQLFull a repeat full, and otherwise an
        /// existing Patch row for the file is looked up; sDepFolder and sDependentSN are copied
        /// onto the DrateRel object.
        /// </summary>
        private void process_BB_Plugins(string sFilepath, string sDepFolder, bool bSQLFull = false, bool bFirstFull = false, string sDependentSN = "")
        {
            Delimon.Win32.IO.FileInfo filepath = new Delimon.Win32.IO.FileInfo(sFilepath);

            // objBitBkup is a form field that is filled here, used while Do_BasePatch_Conversion
            // runs, and cleared in the finally block, so it holds data only for the duration of
            // this call.
            objBitBkup = new DrateRel();

            mStat = 0;

            try
            {
                log.WriteLog("process_BB_Plugins()... - " + sFilepath, LOG3, SESSION_LOG,"S");
                log.WriteLog("IsSQLTempDatabase(process_BB_Plugins) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG,"S");

                // FullName and Extension come from the Delimon FileInfo built from the given path.
                objBitBkup.FileName = filepath.FullName;
                objBitBkup.FileExt = filepath.Extension;
                objBitBkup.ModifiedDate = filepath.LastWriteTimeUtc; ////Confirmed the UTC Date.
                //To rectify date problem
                objBitBkup.ModifiedDate = objBitBkup.ModifiedDate.ToUniversalTime();
                objBitBkup.LPathID = 0;// This objBitBkup.LPathID is assigned within a function which will cause the drive error, hence assigning this value.
                objBitBkup.DepFolder = sDepFolder;
                // A null dependent stamp is normalised to empty before it is stored on the object.
                if (string.IsNullOrEmpty(sDependentSN))
                {
                    sDependentSN = "";
                }
                objBitBkup.DependentSN = sDependentSN;

                // Last_BasePatchName starts empty on every call and is filled only when the stored
                // base file is found missing below.
                objBitBkup.Last_BasePatchName = "";

                GenerateStoreName objGSN = new GenerateStoreName();

                // Mode selection: a first full uses conversion mode 0, a later SQL full uses mode
                // 2, and anything else depends on the Patch lookup.
                if (bFirstFull)
                {
                    Do_BasePatch_Conversion(filepath, bSQLFull, 0);
                }
                else if (bSQLFull)
                {
                    Do_BasePatch_Conversion(filepath, bSQLFull, 2);
                }
                else
                {
                    // Differential path: the base patch recorded for this file decides whether a
                    // patch can be built against it.
                    log.WriteLog("Phase 2", LOG3, SESSION_LOG, "S");
                    //Check the Patch exists...
                    string sqry = "";
                    if ((objBitBkup.LPathID) > 0)
                    {
                        if (DBConn.DB_Type == 0)
                        {
                            sqry="SELECT Top 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                        " FROM (([Patch] P " +
                        " LEFT JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID) " +
                        " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID) " +
                        " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((L.SourceFolder + '\\' + L.SourceFile) = '" + objBitBkup.FileName.Replace("'", "''") + "' OR P.[Filename] = '" + objBitBkup.FileName.Replace("'", "''") + "') AND P.CatalogID > 0) " +
                        " ORDER BY CatalogID DESC";
                        }
                        else
                        {
                            sqry = "SELECT TOP 1 P.SetNameID, P.CatalogID, P.[FileName], P.BasePatchName, P.PatchCount, P.PatchStatus " +
                        " FROM [Patch] P " +
                        " LEFT OUTER JOIN [Catalog] C ON C.[FileName] = P.[FileName] AND P.CatalogID = C.ID " +
                        " LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.Extension = C.Extension AND C.LPathID = L.LPathID " +
                        " WHERE (C.SetNameID = " + BackupSet_Info.SetNameID + " AND ((L.SourceFolder + '\\' + L.SourceFile) = N'" + objBitBkup.FileName.Replace("'", "''") + "' OR P.[Filename] = N'" + objBitBkup.FileName.Replace("'", "''") + "') AND P.CatalogID > 0) " +
                        " ORDER BY CatalogID DESC";
                        }
                    }
                    else
                    {
                        // DB_Type 0 uses a plain quoted literal, while the other database type
                        // prefixes N to pass the file name as a Unicode literal.
                        if (DBConn.DB_Type == 0)
                        {
                            sqry = "SELECT TOP 1 * FROM [Patch] WHERE CatalogID > 0 " +
                            " AND SetNameID = " + BackupSet_Info.SetNameID + " AND CatalogID > 0 " +
                            " AND [FileName] = '" + filepath.FullName.Replace("'", "''") + "' ORDER BY CatalogID DESC";
                        }
                        else
                        {
                            sqry = "SELECT TOP 1 * FROM [Patch] WHERE CatalogID > 0 " +
                            " AND SetNameID = " + BackupSet_Info.SetNameID + " AND CatalogID > 0 " +
                            " AND [FileName] = N'" + filepath.FullName.Replace("'", "''") + "' ORDER BY CatalogID DESC";
                        }
                    }
                    log.WriteLog("QUERY - " + sqry, LOG3, SESSION_LOG,"S");
                    System.Data.DataTable dtPatch = new System.Data.DataTable();
                    // The query returns at most the newest Patch row for this exact path in the
                    // set, ordered by CatalogID descending; the DataTable created on the previous
                    // line is replaced by this result.
                    dtPatch = RBScanningDAL.get_Data(sqry, "Patch");
                    if (dtPatch != null && dtPatch.Rows.Count > 0)
                    {
                        // PatchCount, CatalogID and BasePatchName from that row are copied onto
                        // objBitBkup.
                        objBitBkup.PatchCount = Convert.ToInt64(dtPatch.Rows[0]["PatchCount"] ?? "0");
                        objBitBkup.CatalogID = Convert.ToInt64(dtPatch.Rows[0]["CatalogID"] ?? "0");
                        objBitBkup.BasePatchName = Convert.ToString(dtPatch.Rows[0]["BasePatchName"] ?? "");
                    }
                    try
                    {
                        dtPatch.Dispose();
                    }
                    catch (Exception excpDisp)
                    {
                        // A failure to dispose the table is recorded only for the three database
                        // messages and does not stop processing.
                        if (excpDisp.Message.ToString().ToLower().Contains("system resource exceeded") || excpDisp.Message.ToString().ToLower().Contains("unspecified error") || excpDisp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = excpDisp.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                    }

                    // Without a matching Patch row CatalogID stays at its initial value, no
                    // conversion is called, and the method simply returns; bSQLFull is always
                    // false on this path.
                    if (objBitBkup.CatalogID != 0 && !bSQLFull)
                    {
                        // The base patch must still exist in DRATEREL_TEMPPATH; if it is missing,
                        // its name is kept in Last_BasePatchName and a full conversion with mode 2
                        // is done instead of a mode 1 patch.
                        if (!File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                        {
                            log.WriteLog("Base file not exists, do full backup - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG,"S");
                            objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                            Do_BasePatch_Conversion(filepath, true, 2);
                        }
                        else
                            Do_BasePatch_Conversion(filepath, bSQLFull, 1);
                    }
                }
                return;
            }
            catch (Exception excp)
            {
                // Same error handling as the other methods: only the three database messages are
                // saved to the session info, and every failure is logged.
                if (excp.Message.ToString().ToLower().Contains("system resource exceeded") || excp.Message.ToString().ToLower().Contains("unspecified error") || excp.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = excp.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(process_BB_Plugins) - " + excp.Message.ToString(), LOG3, SESSION_LOG,"S");
            }
            finally
            {
                // Clears the references in every case, including errors, so objBitBkup is null
                // once the method returns.
                filepath = null;
                objBitBkup = null;
            }
        }
        #endregion
    }
}
