/*
 * Writes catalog rows for MySQL and PostgreSQL backup files into a SQL Server database reached
 * through DBConn.SQL_TempDB_ConnString. It also runs the included-file list through the catalog
 * routines and creates missing tables and columns in the main database. Both append methods take
 * the same path: stop on cancel or quota, call SQL_TempDB_ConnectionString to prepare DBConn, and
 * roll over to a new numbered temp table when the running insert total reaches a threshold, then
 * open a fresh SqlConnection and run one parameterized INSERT. They share the form's Counter
 * totals, iScan_Rec_Per_Batch and BackupSet_Info, and each successful insert raises
 * Counter.Files_Inserted, which later calls use for the next rollover and store-name number. The
 * table helpers probe with SELECT TOP 1 through get_Data_MainDB and change the schema through
 * set_Data_MainDB.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;

using System.Linq;

using System.Management;

using System.Security.Principal;
using System.ServiceModel;
using System.Windows.Forms;
using VelreVel;
using FileMode = System.IO.FileMode;
using FileShare = System.IO.FileShare;
using Delimon.Win32.IO;



namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region Append Methods
        #region Append_Catalog_Other_SQL_Plugins_SQLTDB
        /// <summary>
        /// Writes one catalog row for a MySQL or PostgreSQL plugin file into the current temp
        /// table, with IsMySQL choosing only the plugin labels. Nothing is returned: success shows
        /// only as a rise in Counter.Files_Inserted and Counter.Bytes_Inserted. A failed insert is
        /// logged and leaves every counter, including Files_Inserted_Excp, unchanged.
        /// </summary>
        private void Append_Catalog_Other_SQL_Plugins_SQLTDB(SQLPlugin objSQLPlugin, bool IsMySQL)
        {
            try
            {
                // A cancelled session or a reached quota returns before any connection, rollover
                // or counter change. The status test goes through ToUpper, so "cancel" in any
                // casing also stops.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }
                log.WriteLog("Calling Append_Catalog_Other_SQL_Plugins_SQLTDB()...", LOG3, SESSION_LOG, "S");
                //Check DBTemp Locking, also create dbtemp (if not exists), 
                //get filename with full path for DBTemp and set connection string in DBConn
                SQL_TempDB_ConnectionString();

                // Decides whether to close the current temp table and open a new one before this
                // insert, counting successes plus failures. Each iScan_Rec_Per_Batch set here
                // equals the rows the new table takes before the next rollover. The first table
                // takes 500, the second 1000 (totals 500 to 1499) and the third 5000 (1500 to
                // 6499); from 6500 on, each table takes SQL_TempDB_MaxRecordsCountPerTable. With
                // that maximum at 10000, later rollovers fall at totals 16500, 26500 and so on.
                if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)         // First time adding
                {
                    log.WriteLog("PD = > 1", LOG3, SESSION_LOG, "S");
                    // On the first call there is no earlier table, so only Add_SQL_TempDB_Table
                    // runs, without Update_BTemp_Table.
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 500;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 500)
                {
                    log.WriteLog("PD = > 2", LOG3, SESSION_LOG, "S");
                    // Every rollover uses this order, Update_BTemp_Table first and then
                    // Add_SQL_TempDB_Table, and the INSERT below targets the table name and
                    // counter as they stand after both calls.
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 1000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1500)
                {
                    log.WriteLog("PD = > 3", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 5000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6500)
                {
                    log.WriteLog("PD = > 4", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    // From here on the batch size follows the configured per-table maximum instead
                    // of a fixed step.
                    iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
                }
                else if (DBConn.SQL_TempDB_MaxRecordsCountPerTable > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 6500 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 6500) % DBConn.SQL_TempDB_MaxRecordsCountPerTable == 0)
                {
                    // The MaxRecordsCountPerTable > 0 test comes first, so the modulo never
                    // divides by zero; with a maximum of 0, no rollover happens after 6500.
                    log.WriteLog("PD = > 5", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                }

                // The target table is the DBConn base name followed by the numeric counter; a base
                // name T with counter 3 gives table T3. All row values go in as parameters, so
                // only the table name is concatenated.
                string sInsertQuery = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter +
                                 " ([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID,  OrigSize, EncryptMethod, " +
                                 " BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID, " +
                                 " SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, " +
                                 " IsScan, IsPrep, IsTrans) " +
                                 " VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID,  @OrigSize, @EncryptMethod, " +
                                 " @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID, " +
                                 " @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, " +
                                 " @IsScan, @IsPrep, @IsTrans)";

                // A new connection is opened for each row, using the connection string that
                // SQL_TempDB_ConnectionString just set.
                using (var conn = new SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    conn.Open();
                    try
                    {
                        using (SqlCommand sqlComd = new SqlCommand(sInsertQuery, conn))
                        {
                            try
                            {
                                // Advances the backup subfolder every intScanSize successful
                                // inserts, before this row's parameters are built, so the row
                                // already gets the new Next_SubFolder. At Files_Inserted 0 only
                                // intIncCount is raised; at a later multiple the folder moves only
                                // if intIncCount is above 0. With intScanSize 1000 and intIncCount
                                // starting at 0, the call at count 0 raises it to 1, and counts
                                // 1000, 2000 and so on each move to the next folder. Failed rows
                                // are not part of this count.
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
                                // Dates are stored as text in this fixed pattern. The invariant
                                // culture fixes "/", ":" and the AM/PM designator "tt", so the
                                // text does not depend on the machine's culture.
                                sqlComd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));                         // C1
                                sqlComd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);                                               // C2
                                sqlComd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);                                          // C3
                                // The File column holds the path upper-cased, while Filename keeps
                                // its original casing.
                                sqlComd.Parameters.AddWithValue("@File", objSQLPlugin.FilePath.ToUpper());                                              // C4
                                sqlComd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());                                      // C5
                                sqlComd.Parameters.AddWithValue("@Filename", objSQLPlugin.FilePath);                                                   // C6

                                // Store-name creation, parameter building and the insert share
                                // this try, so a failure in any step skips the insert and both
                                // counter updates and is only logged.
                                try
                                {
                                    GenerateStoreName objStoreName = new GenerateStoreName();
                                    // The store name is built for row number Files_Inserted + 1,
                                    // the position this row takes if the insert succeeds. The last
                                    // argument is "MySQL Server" for both plugin kinds.
                                    string sStoreName = objStoreName.StoreNameCreate(objSQLPlugin.FilePath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "MySQL Server");

                                    // These ScanLibrary.ScanEngine values are assigned after
                                    // StoreNameCreate has run and repeat the extension, backup
                                    // type and row number passed to it. sBit_Backuptype is the
                                    // only one that depends on IsMySQL.
                                    ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                    if (IsMySQL)
                                    {
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "MySQL";
                                    }
                                    else
                                    {
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "PostgreSQL";
                                    }
                                    ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                    ScanLibrary.ScanEngine.SplgnType = 0;
                                    ScanLibrary.ScanEngine.FileCount = (Counter.Files_Inserted + 1);

                                    sqlComd.Parameters.AddWithValue("@StoreName", sStoreName);                                                         // C7
                                    // LongPathID and LPathID are both fixed at 0 for plugin rows,
                                    // while the bit-backup method can store a nonzero LPathID.
                                    sqlComd.Parameters.AddWithValue("@LongPathID", 0);                                                                 // C8
                                    sqlComd.Parameters.AddWithValue("@OrigSize", objSQLPlugin.FileSize);                                         // C9
                                    sqlComd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);                              // C10
                                    sqlComd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);                            // C11

                                    try
                                    {
                                        // A modified date later than dateMax is replaced with the
                                        // current time, and the file's last write time on disk is
                                        // set to match. If the file update fails, the new date is
                                        // still stored in the row. Errors in this block are
                                        // swallowed, so they never stop the insert.
                                        if (objSQLPlugin.ModifiedDate > dateMax)
                                        {
                                            objSQLPlugin.ModifiedDate = DateTime.Now;
                                            try
                                            {
                                                System.IO.File.SetLastWriteTime(objSQLPlugin.FilePath, objSQLPlugin.ModifiedDate);
                                            }
                                            catch (Exception excp)
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception excp)
                                    {
                                    }
                                    // Stored in the same invariant text pattern as DateStamp, so
                                    // both date columns read alike.
                                    sqlComd.Parameters.AddWithValue("@ModifiedDate", objSQLPlugin.ModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));         // C12
                                    if (IsMySQL)
                                    {
                                        sqlComd.Parameters.AddWithValue("@Plugin", "MySQL");                                 // C13
                                    }
                                    else
                                    {
                                        sqlComd.Parameters.AddWithValue("@Plugin", "PostgreSQL");                                 // C13
                                    }
                                    // Plugin rows always record a full, standalone store.
                                    // DependentFolder and DependentSN are empty, Patch and
                                    // PatchResult are 0, PatchName is a single space and
                                    // FullPFolder is "Full".
                                    sqlComd.Parameters.AddWithValue("@DependentFolder", "");                                               // C14
                                    sqlComd.Parameters.AddWithValue("@DependentSN", "");                                                   // C15
                                    sqlComd.Parameters.AddWithValue("@ProcessStage", "0");                 // C16
                                    sqlComd.Parameters.AddWithValue("@LPathID", 0);                                                        // C17

                                    // SubFolder is stored with a leading "/" in front of
                                    // Next_SubFolder, which may have just been advanced above.
                                    sqlComd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);                    // C18
                                    sqlComd.Parameters.AddWithValue("@Patch", 0);                                                          // C19
                                    sqlComd.Parameters.AddWithValue("@PatchName", " ");                                                    // C20
                                    sqlComd.Parameters.AddWithValue("@FullPFolder", "Full");                                               // C21
                                    sqlComd.Parameters.AddWithValue("@StoreMethod", 1);                                                    // C22
                                    sqlComd.Parameters.AddWithValue("@PatchResult", 0);                                                    // C23
                                    // DrateRelModule is 1 or 0 straight from
                                    // BackupSetUp_INI_Info.OverrideDrateRel, the same rule the
                                    // bit-backup method uses.
                                    if (BackupSetUp_INI_Info.OverrideDrateRel)                                                            // C24
                                    {
                                        sqlComd.Parameters.AddWithValue("@DrateRelModule", 1);
                                    }
                                    else
                                    {
                                        sqlComd.Parameters.AddWithValue("@DrateRelModule", 0);
                                    }
                                    try
                                    {
                                        // Split is 1 only when OverrideSplit is on, the path is
                                        // not empty, the file exists and its length reaches
                                        // SplitSizeBytes. With SplitSizeBytes at 1,000,000, a file
                                        // of exactly 1,000,000 bytes gives 1 and one of 999,999
                                        // gives 0. Every other case, including an exception, gives
                                        // 0, so the parameter is still supplied.
                                        if (BackupSetUp_INI_Info.OverrideSplit)
                                        {
                                            if(!string.IsNullOrEmpty(objSQLPlugin.FilePath))
                                            {
                                                // The length is read from the file on disk through
                                                // the Delimon FileInfo, not from
                                                // objSQLPlugin.FileSize, which is what OrigSize
                                                // stores.
                                                Delimon.Win32.IO.FileInfo fInfo = new Delimon.Win32.IO.FileInfo(objSQLPlugin.FilePath);
                                                if (fInfo.Exists)
                                                {
                                                    if (fInfo.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        sqlComd.Parameters.AddWithValue("@Split", 1);
                                                    else
                                                        sqlComd.Parameters.AddWithValue("@Split", 0);
                                                }
                                                else
                                                {
                                                    sqlComd.Parameters.AddWithValue("@Split", 0);
                                                }
                                            }else{
                                                sqlComd.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        else
                                        {
                                            sqlComd.Parameters.AddWithValue("@Split", 0);
                                        }
                                    }
                                    catch (System.Exception excp)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_Other_SQL_Plugins_SQLTDB(Split)) - " + excp.Message, LOG0, SESSION_LOG, "S");
                                        sqlComd.Parameters.AddWithValue("@Split", 0);
                                    }

                                    sqlComd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);                  // C28
                                    sqlComd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);                                                // C29
                                    sqlComd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);                                                // C30
                                    sqlComd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);                                                // C31
                                    sqlComd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);                                              // C32

                                    // Each new row starts with only IsScan set, ProcessStage "0",
                                    // and IsPrep and IsTrans cleared.
                                    sqlComd.Parameters.AddWithValue("@IsScan", 1);                                                         // C33
                                    sqlComd.Parameters.AddWithValue("@IsPrep", 0);                                                         // C34
                                    sqlComd.Parameters.AddWithValue("@IsTrans", 0);                                                        // C35
                                    // Counters move only after ExecuteNonQuery returns, so a row
                                    // that fails to insert leaves Files_Inserted and
                                    // Bytes_Inserted as they were. The next call then reuses the
                                    // same store-name number.
                                    sqlComd.ExecuteNonQuery();

                                    Counter.Files_Inserted++;
                                    Counter.Bytes_Inserted += objSQLPlugin.FileSize;

                                    log.WriteLog("FILE SELECTED: " + objSQLPlugin.FilePath + "  -  (Orig.Size: " + objSQLPlugin.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                }
                                catch (Exception ex)
                                {
                                    log.WriteLog("Excp(Append_Catalog_Other_SQL_Plugins_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                }
                                sqlComd.Dispose();
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(Append_Catalog_Other_SQL_Plugins_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                }
            }
            catch (Exception excp)
            {
                // This catch logs failures from connection setup, rollover or opening the
                // connection. Unlike the bit-backup method, it does not raise Files_Inserted_Excp.
                log.WriteLog("Excp(Append_Catalog_Other_SQL_Plugins_SQLTDB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }
        #endregion Append_Catalog_Other_SQL_Plugins_SQLTDB

        #region Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB
        /// <summary>
        /// Writes one bit-backup catalog row for a MySQL or PostgreSQL file into the current temp
        /// table. It returns the rows affected by the insert: normally 1, and 0 when the session is
        /// cancelled, the quota is reached or any step fails. Every failure raises
        /// Counter.Files_Inserted_Excp, so the rollover total still moves past a bad row. iType
        /// only picks the LastBaseName value.
        /// </summary>
        private int Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB(DrateRel obj_BB_Prop, int iType)
        {
            int iFilesInserted = 0;
            try
            {
                // Returns 0 before any work and without touching the counters.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return iFilesInserted;
                }

                log.WriteLog("Calling Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB()...", LOG3, SESSION_LOG, "S");
                string sFilepath = "";
                //Check DBTemp Locking, also create dbtemp (if not exists), 
                //get filename with full path for DBTemp and set connection string in DBConn
                SQL_TempDB_ConnectionString();

                // Same rollover rule as the plugin method. Because failures here count through
                // Files_Inserted_Excp, a row that fails still moves the total toward the next
                // threshold.
                if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)         // First time adding
                {
                    log.WriteLog("PD = > 1", LOG3, SESSION_LOG, "S");
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 500;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 500)
                {
                    log.WriteLog("PD = > 2", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 1000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1500)
                {
                    log.WriteLog("PD = > 3", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = 5000;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6500)
                {
                    log.WriteLog("PD = > 4", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                    iScan_Rec_Per_Batch = DBConn.SQL_TempDB_MaxRecordsCountPerTable;
                }
                else if (DBConn.SQL_TempDB_MaxRecordsCountPerTable > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 6500 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 6500) % DBConn.SQL_TempDB_MaxRecordsCountPerTable == 0)
                {
                    log.WriteLog("PD = > 5", LOG3, SESSION_LOG, "S");
                    Update_BTemp_Table();
                    Add_SQL_TempDB_Table();
                }


                using (var conn = new SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                    // Compared with the plugin insert, this adds BasePatchName, PatchCount,
                    // PatchStatus and LastBaseName. This method never advances the subfolder
                    // through intScanSize.
                    string sInsertQuery = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter +
                                         "(DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName,  OrigSize, EncryptMethod, Plugin, " +
                                         " BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, PatchName, FullPFolder, StoreMethod, " +
                                         " DependentFolder, DependentSN, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, " +
                                         " IsScan, IsPrep, IsTrans, BasePatchName, PatchCount, PatchStatus, LastBaseName) " +
                                         " VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName,  @OrigSize, @EncryptMethod, @Plugin, " +
                                         " @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, " +
                                         " @DependentFolder, @DependentSN, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, " +
                                         " @IsScan, @IsPrep, @IsTrans, @BasePatchName, @PatchCount, @PatchStatus, @LastBaseName)";

                    conn.Open();
                    try
                    {
                        using (SqlCommand sqlComd = new SqlCommand(sInsertQuery, conn))
                        {
                            try
                            {
                                sqlComd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));                         // C1
                                sqlComd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);                                               // C2
                                sqlComd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);                                            // C3
                                sqlComd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());                                      // C5

                                // A positive LPathID means the path comes from LPFileName and that
                                // id is stored; otherwise FileName is used and LPathID is 0. The
                                // chosen path also feeds the store name, the plugin check and the
                                // last-write-time update below.
                                if (obj_BB_Prop.LPathID > 0)
                                {
                                    sFilepath = obj_BB_Prop.LPFileName;
                                    sqlComd.Parameters.AddWithValue("@File", sFilepath.ToUpper());                                          // C4
                                    sqlComd.Parameters.AddWithValue("@Filename", sFilepath);                                                           // C6
                                    sqlComd.Parameters.AddWithValue("@LPathID", obj_BB_Prop.LPathID);                          // C8
                                }
                                else
                                {
                                    sFilepath = obj_BB_Prop.FileName.ToString();
                                    sqlComd.Parameters.AddWithValue("@File", sFilepath.ToUpper());                                          // C4
                                    sqlComd.Parameters.AddWithValue("@Filename", sFilepath.ToString());                                                // C6
                                    sqlComd.Parameters.AddWithValue("@LPathID", 0);                                                                    // C8
                                }

                                try
                                {
                                    GenerateStoreName objStoreName = new GenerateStoreName();

                                    // Uses the same numbering as the plugin method, Files_Inserted
                                    // + 1, but passes "File" as the last argument.
                                    string sStoreName = objStoreName.StoreNameCreate(sFilepath, BackupSet_Info.Next_Extension.ToUpper(), Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "File");

                                    sqlComd.Parameters.AddWithValue("@StoreName", sStoreName);                                                         // C7
                                    sqlComd.Parameters.AddWithValue("@OrigSize", obj_BB_Prop.FileSize);                                         // C9
                                    sqlComd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);                              // C10
                                    log.WriteLog("Path.GetExtension(sFilepath) - " + sFilepath, LOG3, SESSION_LOG, "S");
                                    // The plugin label comes from the file extension, compared in
                                    // lower case: "data.MYSQL" gives MySQL, while any other
                                    // extension, or none, gives PostgreSQL.
                                    if (System.IO.Path.GetExtension(sFilepath).ToLower() == ".mysql")
                                    {
                                        sqlComd.Parameters.AddWithValue("@Plugin", "MySQL");
                                    }
                                    else
                                    {
                                        sqlComd.Parameters.AddWithValue("@Plugin", "PostgreSQL");
                                    }
                                    sqlComd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);                            // C11
                                    try
                                    {
                                        // Same dateMax rule as the plugin method, but the last
                                        // write time is set on sFilepath, the path chosen above.
                                        if (obj_BB_Prop.ModifiedDate > dateMax)
                                        {
                                            obj_BB_Prop.ModifiedDate = DateTime.Now;
                                            try
                                            {
                                                System.IO.File.SetLastWriteTime(sFilepath, obj_BB_Prop.ModifiedDate);
                                            }
                                            catch (Exception excp)
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception excp)
                                    {
                                    }
                                    sqlComd.Parameters.AddWithValue("@ModifiedDate", obj_BB_Prop.ModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture)); // C12
                                    sqlComd.Parameters.AddWithValue("@ProcessStage", "0");                                                 // C16

                                    sqlComd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);                    // C18
                                    // Patch, PatchName, FullPFolder and PatchResult come from
                                    // obj_BB_Prop here instead of the fixed values the plugin
                                    // method writes. DependentFolder and DependentSN stay empty.
                                    sqlComd.Parameters.AddWithValue("@Patch", obj_BB_Prop.Patch);                                                          // C19
                                    // An empty PatchName is replaced by a single space on the
                                    // passed object itself, matching the " " the plugin method
                                    // writes. A null PatchName is not replaced.
                                    if (obj_BB_Prop.PatchName == "")
                                    {
                                        obj_BB_Prop.PatchName = " ";
                                    }
                                    sqlComd.Parameters.AddWithValue("@PatchName", obj_BB_Prop.PatchName);                                                  // C20
                                    sqlComd.Parameters.AddWithValue("@FullPFolder", obj_BB_Prop.FullPFolder);                                              // C21
                                    sqlComd.Parameters.AddWithValue("@StoreMethod", 1);                                                    // C22
                                    sqlComd.Parameters.AddWithValue("@DependentFolder", "");                                               // C23
                                    sqlComd.Parameters.AddWithValue("@DependentSN", "");                                                   // C24
                                    sqlComd.Parameters.AddWithValue("@PatchResult", obj_BB_Prop.PatchResult);                                         // C25
                                    if (BackupSetUp_INI_Info.OverrideDrateRel)                                                            // C26
                                    {
                                        sqlComd.Parameters.AddWithValue("@DrateRelModule", 1);
                                    }
                                    else
                                    {
                                        sqlComd.Parameters.AddWithValue("@DrateRelModule", 0);
                                    }
                                    // Split is always 0 here; no size check against SplitSizeBytes
                                    // is made for bit-backup rows.
                                    sqlComd.Parameters.AddWithValue("@Split", 0);                                                          // C27

                                    sqlComd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);                 // C28
                                    sqlComd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);                                               // C29
                                    sqlComd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);                                               // C30
                                    sqlComd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);                                               // C31
                                    sqlComd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);                                             // C32

                                    sqlComd.Parameters.AddWithValue("@IsScan", 1);                                                         // C33
                                    sqlComd.Parameters.AddWithValue("@IsPrep", 0);                                                         // C34
                                    sqlComd.Parameters.AddWithValue("@IsTrans", 0);                                                        // C35
                                    sqlComd.Parameters.AddWithValue("@BasePatchName", obj_BB_Prop.BasePatchName);

                                    sqlComd.Parameters.AddWithValue("@PatchCount", obj_BB_Prop.PatchCount);

                                    sqlComd.Parameters.AddWithValue("@PatchStatus", obj_BB_Prop.PatchStatus);

                                    // iType 0 stores "INS" and iType 1 stores an empty string. Any
                                    // other value stores obj_BB_Prop.Last_BasePatchName, so iType
                                    // 2 with Last_BasePatchName B stores B.
                                    if (iType == 0)
                                        sqlComd.Parameters.AddWithValue("@LastBaseName", "INS");
                                    else if (iType == 1)
                                        sqlComd.Parameters.AddWithValue("@LastBaseName", "");
                                    else
                                        sqlComd.Parameters.AddWithValue("@LastBaseName", obj_BB_Prop.Last_BasePatchName);

                                    // The rows-affected count becomes the return value. The
                                    // counters below change only when this call returns without an
                                    // exception.
                                    iFilesInserted = sqlComd.ExecuteNonQuery();

                                    Counter.Files_Inserted++;
                                    Counter.Bytes_Inserted += obj_BB_Prop.FileSize;

                                    log.WriteLog("FILE SELECTED: " + obj_BB_Prop.FileName + "  -  (Orig.Size: " + obj_BB_Prop.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                }
                                catch (Exception ex)
                                {
                                    log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB) - " + obj_BB_Prop.FileName + " => " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                    // A failed row still counts toward the rollover total through
                                    // Files_Inserted_Excp, while Files_Inserted and Bytes_Inserted
                                    // stay as they were.
                                    Counter.Files_Inserted_Excp++;
                                }

                                sqlComd.Dispose();
                            }
                            catch (Exception ex)
                            {
                                log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                                Counter.Files_Inserted_Excp++;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
                // Failures before the command exists, such as in rollover or opening the
                // connection, are counted as one failed row too.
                Counter.Files_Inserted_Excp++;
            }
            finally
            {
                // Setting the parameter to null clears only this method's parameter; it does not
                // change what the caller holds.
                obj_BB_Prop = null;
            }
            return iFilesInserted;
        }
        #endregion Append_Catalog_BitBkup_Other_SQL_Plugins_SQLTDB
        #endregion Append Methods

        #region Processing Methods
        /// <summary>
        /// Sends every included file that is not also in the excluded list through one of two
        /// catalog paths, then clears the included list. Paths match exclusions only by exact,
        /// case-sensitive string equality, so C:\A.txt and c:\a.txt count as different files.
        /// </summary>
        private void Process_Data_BB()
        {
            try
            {
                log.WriteLog("Calling Process_Data_BB()...", LOG3, SESSION_LOG, "S");
                // Each included file is checked against the whole excluded list, so the work grows
                // with the product of the two list sizes.
                List<Included_Files> lstTempIncFiles = lstIncludedFiles.Where(x => !lstExcludedFiles.Any(y => y.Filepath == x.Filepath)).ToList();

                // If every included path is excluded, the filtered list is empty and
                // lstIncludedFiles keeps its entries, because the clears sit inside this block.
                if (lstTempIncFiles.Count > 0)
                {
                    for (int i = 0; i < lstTempIncFiles.Count; i++)
                    {
                        log.WriteLog("RS: ReverseSplit - " + bReverseSplit, LOG3, SESSION_LOG, "S");
                        string sFilepath = lstTempIncFiles[i].Filepath.ToString();
                        if (bReverseSplit)
                        {
                            // With reverse split on, files that IsReverseSplitFile accepts are
                            // only catalogued through UpdateBBCatalog, using the modified date
                            // from the included list. All other files go through
                            // process_DrateRel_File_Delimon.
                            if (IsReverseSplitFile(sFilepath))
                            {
                                // The modified date comes from the included-list entry, not from
                                // the file on disk.
                                DateTime ModifiedDate = lstTempIncFiles[i].ModifiedDate;

                                UpdateBBCatalog(sFilepath, ModifiedDate, "", "");
                            }
                            else
                            {
                                process_DrateRel_File_Delimon(sFilepath, null);
                            }
                        }
                        else
                        {
                            process_DrateRel_File_Delimon(sFilepath, null);
                        }
                    }
                    // Clearing happens only after the loop finishes. An exception on any file
                    // jumps to the catch, leaving the remaining files unprocessed and both lists
                    // uncleared. lstExcludedFiles is not cleared here.
                    lstTempIncFiles.Clear();
                    lstIncludedFiles.Clear();
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(Process_Data_BB) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }
        #endregion Processing Methods

        #region Dynamic Table Functions
        /// <summary>
        /// Creates BBCatalog or RSplit in the main database when a probe finds no such table. A
        /// null DataTable from get_Data_MainDB is taken to mean the table is missing. A non-null
        /// result, even one with no rows, leaves the table alone.
        /// </summary>
        private void Add_Dynamic_Tables(string sTableName)
        {
            DataTable dt = new DataTable();
            try
            {
                log.WriteLog("Calling Add_Dynamic_Tables()..." + sTableName, LOG3, SESSION_LOG, "S");
                // The name is bracketed so it is read as an identifier, and TOP 1 keeps the probe
                // to at most one row.
                string TableFormat = "SELECT TOP 1 * FROM [" + sTableName + "]";
                dt = get_Data_MainDB(TableFormat, sTableName);
                if (dt == null)
                {
                    string sQuery = "";
                    // DB_Type 1 gets SQL Server DDL with IDENTITY keys under dbo; any other value
                    // gets DDL with Autoincrement, Memo and Number types. Both branches define the
                    // same column names for each table.
                    if (DBConn.DB_Type == 1)
                    {
                        // Only the names BBCatalog and RSplit build a query. Any other name leaves
                        // sQuery empty, and that empty string is still passed to set_Data_MainDB.
                        if (sTableName == "BBCatalog")
                        {
                            sQuery = "CREATE TABLE [dbo].[BBCatalog](" +
                                    "[BBCatID] [BIGINT] IDENTITY(1,1) NOT NULL," +
                                    "[DateStamp] [datetime] NULL," +
                                    "[FileName] nvarchar(1000) NULL," +
                                    "[SetNameID] [int] NULL," +
                                    "[FileCount] [int] NULL," +
                                    "[FileSize] [BIGINT] NULL," +
                                    "[Status] [int] NULL," +
                                    " PRIMARY KEY (BBCatID)) " +
                                    "ON [PRIMARY]";
                        }
                        else if (sTableName == "RSplit")
                        {
                            sQuery = "CREATE TABLE [dbo].[RSplit](" +
                                     "[RSplitID] [BIGINT] IDENTITY(1,1) NOT NULL," +
                                     "[BBCatID] [BIGINT] NULL," +
                                     "[SplitName] nvarchar(1000) NULL," +
                                     "[SplitSize] [int] NULL," +
                                     "[Status] [int] NULL," +
                                     " PRIMARY KEY (RSplitID)) " +
                                     "ON [PRIMARY]";
                            // bRsplit_CreatedNow is set only on the DB_Type 1 path and as soon as
                            // the query text is built, before set_Data_MainDB runs, so it does not
                            // reflect whether the create succeeds.
                            bRsplit_CreatedNow = true;
                        }
                    }
                    else
                    {
                        if (sTableName == "BBCatalog")
                        {
                            sQuery = "CREATE TABLE [BBCatalog](" +
                                     "[BBCatID] Autoincrement," +
                                     "[DateStamp] DateTime," +
                                     "[FileName] Memo," +
                                     "[SetNameID] Number," +
                                     "[FileCount] Number," +
                                     "[FileSize] Number," +
                                     "[Status] Number)";
                        }
                        else if (sTableName == "RSplit")
                        {
                            sQuery = "CREATE TABLE [RSplit](" +
                                    "[RSplitID] Autoincrement," +
                                    "[BBCatID] Number," +
                                    "[SplitName] Memo," +
                                    "[SplitSize] Number," +
                                    "[Status] Number)";
                        }
                    }

                    // The success message is written only when set_Data_MainDB returns a positive
                    // value; otherwise nothing is logged.
                    if (set_Data_MainDB(sQuery) > 0)
                    {
                        log.WriteLog(sTableName + "Table added sucessfully.", LOG0, SESSION_LOG, "S");
                    }
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(Add_Dynamic_Table) - " + excp.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Add column if not exist
        /// </summary>
        /// <param name="sTable">table name</param>
        /// <param name="sColName">column name</param>
        /// <param name="sColType">sql column definition</param>
        /// <param name="sDefValue">update default value for each table as pass parameter. default value 0</param>
        private void Add_Missing_Columns(string sTable, string sColName, string sColType, string sDefValue, int iDefValue)
        {
            // Adds a column only when a SELECT TOP 1 probe returns a table whose schema lacks it.
            // It then fills every existing row with a default through an UPDATE with no WHERE
            // clause. A null probe result is logged as a failure and nothing is altered.
            DataTable dt = new DataTable();
            try
            {
                // Unlike Add_Dynamic_Tables, the table name is not bracketed here, so it must be
                // passed in a form the database accepts as it stands.
                string sSQL = "SELECT TOP 1 * FROM " + sTable;
                dt = get_Data_MainDB(sSQL, sTable);
                if (dt != null)
                {
                    // CheckColumnExists strips square brackets, so sColName may be passed as
                    // [Name] and still match the plain column name in the schema.
                    if (CheckColumnExists(dt, sColName) == false)
                    {
                        string cmdText = "";
                            cmdText = "ALTER TABLE " + sTable + " ADD " + sColName + " " + sColType;
                            set_Data_MainDB(cmdText);
                            // NIL in sDefValue selects the integer iDefValue; any other sDefValue
                            // text is placed into the SQL as it stands, so a text default must
                            // carry its own quotes. With table T, column C, sDefValue NIL and
                            // iDefValue 0, the statement is UPDATE T SET C = 0; with sDefValue 'N'
                            // it is UPDATE T SET C = 'N'.
                            if (sDefValue == "NIL")
                            {
                                cmdText = "UPDATE " + sTable + " SET " + sColName + " = " + iDefValue;
                            }
                            else
                            {
                                cmdText = "UPDATE " + sTable + " SET " + sColName + " = " + sDefValue;
                            }
                            // Success is judged by the UPDATE's result only; the ALTER's return
                            // value is not checked.
                            if (set_Data_MainDB(cmdText) > 0)
                            {
                                log.WriteLog(sColName + " column added sucessfully in " + sTable, LOG3, SESSION_LOG, "S");
                            }
                            else
                            {
                                log.WriteLog("Unable to add " + sColName + " column in " + sTable, LOG3, SESSION_LOG, "S");
                            }
                    }
                }
                else
                {
                    log.WriteLog("Unable to add " + sColName + " column in " + sTable, LOG3, SESSION_LOG, "S");
                }
            }
            catch (Exception excp)
            {
                log.WriteLog("Excp(Add_Missing_Columns) - " + excp.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            dt = null;
        }

        // check if column exists or not
        public bool CheckColumnExists(DataTable dTable, string colName)
        {
            // Returns true when any column name equals colName after square brackets are removed.
            // The comparison is case-sensitive: "[Split]" matches a column named Split, but
            // "split" does not. Rows.Count is never negative, so the check runs even when the
            // probe returned no rows. A null table raises an exception that is swallowed, giving
            // false.
            bool retValue = false;
            try
            {
                if (dTable.Rows.Count >= (0))
                {
                    colName = colName.Replace("[", "").Replace("]", "");
                    foreach (DataColumn dColumn in dTable.Columns)
                    {
                        if (dColumn.ColumnName == colName)
                        {
                            retValue = true;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
            }
            return retValue;
        }
        #endregion Dynamic Table Functions
    }
}
