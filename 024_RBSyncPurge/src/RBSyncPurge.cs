/*
 * Runs one synchronization and purge pass for a backup set and then cleans up leftovers.
 * Start_Sync clears its flags, loads registry and culture text, and builds the connection string.
 * It then reads schedule settings, cloud drive entries and audit records into shared fields,
 * purges, and logs the counters. The flags that get_Schedule_Info sets (KLV_Enabled,
 * Purge_If_Deleted, BUType, purge location) decide which later steps run, so it must run before
 * them. Database steps use a stored procedure when DB_Type is 1 and IsStoredProcedure is set, and
 * inline SQL otherwise. Most methods catch and log their own exceptions, so one failing step does
 * not stop the steps after it.
 */
using System;
using Microsoft.Win32;
using System.Data;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using velreVelPlugins;
using VelreVel;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        #region Methods..

        /// <summary>
        /// Procedure Used to Get Orphan Entries in Patch based on (SetNameID, CatalogID)
        /// </summary>
        /// <param name="iSetID">int | SetNameID</param>
        public void Get_Orphan_Patch_Info(int iSetID)
        {
            log.WriteLog("Calling Get_Orphan_Patch_Info()", LOG3, DEBUG_LOG, "SP");
            DataTable dtPatch = new DataTable();
            try
            {
                //Get Orphan Patch's (Which Not Available In Catalog)..
                if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                {
                    // This path runs only for SQL Server with stored procedures enabled. Either
                    // branch must return a table with BasePatchName and CatalogID columns, because
                    // the loop below reads them by name.
                    dtPatch = Get_Orphan_Patch_Info_Stored_Procedure(iSetID);
                }
                else
                {
                    // Keeps only this set's Patch rows whose CatalogID matches no Catalog ID in
                    // the same set. For example, set 5 with Patch CatalogIDs 10 and 11 and Catalog
                    // IDs {10} returns only the row with 11.
                    string sSQL = "SELECT [BasePatchName], [CatalogID] FROM [Patch] WHERE [SetNameID] = "
                             + iSetID + " AND [CatalogID] NOT IN (SELECT [ID] FROM [Catalog] WHERE [SetNameID] = "
                             + iSetID + ")";
                    dtPatch = RBSyncPurgeDAL.get_Data(sSQL, "dtPatchInfo");
                }

                // A null or empty result skips the loop, so no cache file or Patch row is deleted.
                if (dtPatch != null)
                {
                    if (dtPatch.Rows.Count > 0)
                    {
                        log.WriteLog("Get_Orphan_Patch_Info() Count: " + dtPatch.Rows.Count, LOG3, DEBUG_LOG, "SP");
                        for (int i = 0; i < dtPatch.Rows.Count; i++)
                        {
                            // A NULL name becomes "" and a NULL CatalogID becomes 0. The guards
                            // below then skip only the matching action for that row: the file
                            // delete or the row delete can still run on its own.
                            string sBasePatchName = dtPatch.Rows[i]["BasePatchName"] == DBNull.Value ? "" : Convert.ToString(dtPatch.Rows[i]["BasePatchName"]);
                            long lngCatID = dtPatch.Rows[i]["CatalogID"] == DBNull.Value ? 0 : Convert.ToInt64(dtPatch.Rows[i]["CatalogID"]);

                            //Delete BackupPacth Cache File
                            if (!string.IsNullOrEmpty(sBasePatchName)) DeleteBBCacheFile(sBasePatchName);

                            //Delete Patch Orphan Entries..
                            if (lngCatID > 0) Delete_Patch_Orphan_Records(lngCatID);
                        }
                    }
                }

                // The inner try absorbs any exception from Dispose, including the one raised when
                // dtPatch is null, so it never reaches the outer handler.
                try { dtPatch.Dispose(); }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                // An exception from either query path or from a row conversion ends the loop, so
                // the remaining orphan rows are left for a later run. It is logged to the backup
                // log, not the debug log.
                log.WriteLog("Excp(Get_Orphan_Patch_Info) - Ex: " + ex.Message.ToString(), LOG3, BACKUP_LOG, "S");
            }

            dtPatch = null;
        }

        /// <summary>
        /// Function used to Delete Orphan Patch Records from Patch Table based on the CatalogID.
        /// </summary>
        /// <param name="lngCatID">CatalogID to Match</param>
        /// <returns></returns>
        private bool Delete_Patch_Orphan_Records(long lngCatID)
        {
            // iAffected stays 0 when the ID is not positive or when the delete throws, so the
            // method returns false in both cases.
            int iAffected = 0;
            string sSQL = "";
            try
            {
                if (lngCatID > 0)
                {
                    if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                    {
                        iAffected = Delete_Patch_Orphan_Records_Stored_Procedure(lngCatID);
                    }
                    else
                    {
                        // Deletes every Patch row with this CatalogID without filtering on
                        // SetNameID. Get_Orphan_Patch_Info passes only IDs already found to be
                        // orphaned.
                        sSQL = " DELETE FROM [Patch] WHERE [CatalogID] = " + lngCatID;
                        log.WriteLog("QUERY     : " + sSQL, LOG3, DEBUG_LOG, "SP");
                        iAffected = RBSyncPurgeDAL.delete_Entry(sSQL);
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Delete_Patch_Orphan_Records) - Ex: " + ex.Message, LOG0, DEBUG_LOG, "SP");
            }

            // Any nonzero count returns true. Get_Orphan_Patch_Info ignores this result.
            if (iAffected == 0) return false;
            return true;
        }

        /// <summary>
        /// Function used to Delete Patch Orphan Cache Files (ex: FilePatch Report Files - MAX_BackupPatch_DB_ID_*.rbp)
        /// </summary>
        /// <param name="sBasePatchName">Base patch file name to Delete</param>
        public void DeleteBBCacheFile(string sBasePatchName)
        {
            log.WriteLog("Calling DeleteBBCacheFile() BasePatchName: " + sBasePatchName, LOG3, DEBUG_LOG, "SP");
            string sBBCacheFile = "", sFIDBCacheFile = "";
            try
            {
                //Delete BackupPacth Cache File for Server
                sBBCacheFile = AppendBS(Preferences.PatchRefPath) + sBasePatchName;
                // The same base name is looked up under two folders, PatchRefPath and FIBTempPath,
                // each joined through AppendBS. For example, name N gives PatchRefPath joined with
                // N and FIBTempPath joined with N.
                log.WriteLog("DeleteBBCacheFile() BBCacheFile: " + sBBCacheFile, LOG3, DEBUG_LOG, "SP");
                
                // Checking existence first means a missing cache file is simply skipped rather
                // than treated as an error.
                if (File.Exists(sBBCacheFile))
                {
                    File.Delete(sBBCacheFile);
                    log.WriteLog("Deleted BBCacheFile: " + sBBCacheFile, LOG0, DEBUG_LOG, "SP");
                }


                //Delete BackupPacth Cache File for FIBTemp
                sFIDBCacheFile = AppendBS(Preferences.FIBTempPath) + sBasePatchName;
                log.WriteLog("DeleteBBCacheFile() FIBCacheBBFile: " + sFIDBCacheFile, LOG3, DEBUG_LOG, "SP");

                // Both deletes share one try block, so if the first delete throws, the FIBTemp
                // copy is not attempted on this call.
                if (File.Exists(sFIDBCacheFile))
                {
                    File.Delete(sFIDBCacheFile);
                    log.WriteLog("Deleted FIBCacheBBFile: " + sFIDBCacheFile, LOG0, DEBUG_LOG, "SP");
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(DeleteBBCacheFile()) - Ex : " + ex.Message.ToString(), 0, 0, "SP");
                log.WriteLog("Excp(DeleteBBCacheFile()) - BasePatchName : " + sBasePatchName.ToString(), 0, 0, "SP");
            }
        }

        /// <summary>
        /// Procedure to Invoke the Purge Procedure..
        /// </summary>
        public bool Start_Sync(int lngSetNameID, string sExt)
        {
            try
            {
                // Both flags are fields that persist on the instance. They are cleared here so the
                // previous run's values cannot leak into this run's limit message or return value.
                MAX_Limit_Exceeded = false;
                SyncPurge_Completed = false;
                Load_Registry();

                // The culture file path joins DB_Path, a Culture folder and the culture name with
                // an .ini extension. The sSync strings below are read from the frmZalroVel section
                // of that file.
                ini_Culture = new INIFile(AppendBS(DBConn.DB_Path) + AppendBS("Culture") + RKey.strCulture + ".ini");

                sSync1 = ini_Culture.IniReadValue("frmZalroVel", "Sync1", "Synchronizing");
                sSync2 = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup10", "of");
                sSync3 = ini_Culture.IniReadValue("frmZalroVel", "Sync3", "Files");

                // The debug log file is deleted before the new LogWriter is created, so each run's
                // debug log starts empty.
                if (File.Exists(LogWriter.DEBUG_LOG_PATH)) File.Delete(LogWriter.DEBUG_LOG_PATH);
                log = new LogWriter();

                log.WriteLog("WELCOME", LOG3, DEBUG_LOG, "SP");

                // Initiate_Connection fills DBConn.ConnectionString, and every query that follows
                // depends on it, so it runs before them.
                Initiate_Connection();
                get_PurgeMinutes();

                log.WriteLog("calling Start_Sync()...", LOG3, DEBUG_LOG, "SP");
                log.WriteLog("-- Synchronization Started ( Date/Time: " + DateTime.Now.ToString() + " ) --", LOG0, BACKUP_LOG, "");
                //**************************************************************************

                BackupSet_Info.SetNameID = lngSetNameID;
                // BackupSet_Info, assigned here and just above, is read by get_Schedule_Info,
                // get_gDrive_Info, Update_Catalog_Plugin and get_BackupAudit_Info. It must
                // therefore be set before those calls.
                BackupSet_Info.Extension = sExt;

                log.WriteLog("SetNameID - " + BackupSet_Info.SetNameID + "; Extension - " + BackupSet_Info.Extension, 0, 0, "SP");
                
                //Get Schedule Information..
                get_Schedule_Info();
                
                //Proc for SQLSERVER..
                if (DBConn.DB_Type == 1) Add_Procudures();
                GetPreferenceDetails();

                // Cloud drive entries for the set are cached in gDriveList. A later call for the
                // same set returns without querying.
                get_gDrive_Info(BackupSet_Info.SetNameID);
                // Replaces NULL Plugin values with empty strings for this set before the audit
                // records are read and examined.
                Update_Catalog_Plugin();

                // The sw1 stopwatch is reset and started only when a time limit is configured.
                // Elapsed time counts from here, so the setup work above is not counted against
                // the limit.
                if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                {
                    log.WriteLog("Purge Minutes: " + BackupSetUp_INI_Info.PurgeMinutes + " Minute(s).", LOG0, DEBUG_LOG, "SP");
                    sw1.Reset();
                    sw1.Start();
                }
                if (RKey.MaxSyncTransactions > 0) log.WriteLog("Max Sync Transactions: " + RKey.MaxSyncTransactions + " Transaction(s).", LOG0, DEBUG_LOG, "SP");

                //************************************************************************************
                
                // Get BackupAudit Records Information for Later Processing
                get_BackupAudit_Info_Log();
                // get_BackupAudit_Info reads the set's audit rows newest first and passes them to
                // examine_BackupSet only when there is at least one row.
                get_BackupAudit_Info();
                
                //******************************************************
                //          Purge Files @ FTP Server
                //******************************************************
                try
                {
                    // The FTP directory is removed only when at least one file was purged, at
                    // least one purged extension was recorded, and IsRenameInSync is false. Its
                    // errors are logged here so the pass continues.
                    if (Counter.Files_Purged > 0 && Purged_Extns.Count > 0)
                    {
                        if (!IsRenameInSync) Remove_FTP_Directory();
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Start_Sync) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                }
                //******************************************************

                //Delete the empty records from backupaudit table
                try
                {
                    // Empty audit entries are removed only for sets without KLV. Any exception in
                    // this step is swallowed without logging.
                    if (!KLV_Enabled)
                    {
                        log.WriteLog("***************************************************************************", LOG0, DEBUG_LOG, "SP");
                        Remove_BackupAudit_Entry_Non_KLV();
                        log.WriteLog("***************************************************************************", LOG0, DEBUG_LOG, "SP");
                    }
                }
                catch (Exception) { }

                //Get File To Purge If File Has Been Deleted..
                if (Purge_If_Deleted == true) get_Files_For_Purge_If_Deleted();
                
                //*******************************************************************************************************************
                log.WriteLog("***************************************************************************", LOG0, DEBUG_LOG, "SP");
                log.WriteLog("SELECTED  : " + Counter.Files_Selected, LOG0, DEBUG_LOG, "SP");
                log.WriteLog("PURGED    : " + Counter.Files_Purged, LOG0, DEBUG_LOG, "SP");

                // The backup log summary reports Files_Selected as the retained count, next to
                // Files_Purged.
                log.WriteLog("SYNCH: " + sBackupDateDisplay + " - Purged: " + Counter.Files_Purged + ", Retained: " + Counter.Files_Selected, LOG1, BACKUP_LOG, "SP");
                
                if (Counter.Files_NotPurged > 0) log.WriteLog("NOT-PURGED: " + Counter.Files_NotPurged, LOG0, DEBUG_LOG, "SP");
                log.WriteLog("***************************************************************************", LOG0, DEBUG_LOG, "SP");

                try
                {
                    // When both limits are configured, the combined text is logged, because this
                    // code does not record which limit was hit. For example, PurgeMinutes 30 and
                    // MaxSyncTransactions 0 logs "Max Synch Time reached (30 minutes)". If the
                    // flag is set but neither limit is positive, no limit message is written.
                    if (MAX_Limit_Exceeded)
                    {
                        if (BackupSetUp_INI_Info.PurgeMinutes > 0 && RKey.MaxSyncTransactions > 0)
                        {
                            log.WriteLog("Max Synch Time reached (" + BackupSetUp_INI_Info.PurgeMinutes + " minutes) (or) Max Synch Transactions reached (" + RKey.MaxSyncTransactions + " transactions)", LOG0, BACKUP_LOG, "");
                            log.WriteLog("Max Synch Time reached (" + BackupSetUp_INI_Info.PurgeMinutes + " minutes) (or) Max Synch Transactions reached (" + RKey.MaxSyncTransactions + " transactions)", LOG0, DEBUG_LOG, "SP");
                            log.WriteLog("Max Synch Time reached (or) Max Synch Transactions reached so synchronization stoppped.", LOG0, DEBUG_LOG, "SP");
                            Update_Status_Message("Max Synch Time reached (" + BackupSetUp_INI_Info.PurgeMinutes + " minutes) (or) Max Synch Transactions reached (" + RKey.MaxSyncTransactions + " transactions)");
                        }
                        else if (BackupSetUp_INI_Info.PurgeMinutes > 0)
                        {
                            log.WriteLog("Max Synch Time reached (" + BackupSetUp_INI_Info.PurgeMinutes + " minutes)", LOG0, BACKUP_LOG, "");
                            log.WriteLog("Max Synch Time reached (" + BackupSetUp_INI_Info.PurgeMinutes + " minutes)", LOG0, DEBUG_LOG, "SP");
                            log.WriteLog("Max Synch Time reached so synchronization stoppped.", LOG0, DEBUG_LOG, "SP");
                            Update_Status_Message("Max Synch Time reached (" + BackupSetUp_INI_Info.PurgeMinutes + " minutes)");
                        }
                        else if (RKey.MaxSyncTransactions > 0)
                        {
                            log.WriteLog("Max Synch Transactions reached (" + RKey.MaxSyncTransactions + " transactions)", LOG0, BACKUP_LOG, "");
                            log.WriteLog("Max Synch Transactions reached (" + RKey.MaxSyncTransactions + " transactions)", LOG0, DEBUG_LOG, "SP");
                            log.WriteLog("Max Synch Transactions reached so synchronization stoppped.", LOG0, DEBUG_LOG, "SP");
                            Update_Status_Message("Max Synch Transactions reached (" + RKey.MaxSyncTransactions + " transactions)");
                        }
                    }
                }
                catch (Exception) { }

                // For any culture other than "English US", the completion text comes from the
                // culture file, with the English text as the third argument. English US uses the
                // literal directly.
                if (RKey.strCulture != "English US") Update_Status_Message(ini_Culture.IniReadValue("frmZalroVel", "Sync2", "Synchronization Complete..."));
                else Update_Status_Message("Synchronization Complete...");

                log.WriteLog(Counter.Files_Purged + " file(s) purged successfully.", LOG0, DEBUG_LOG, "SP");
                log.WriteLog("-- Synchronization Complete ( Date/Time: " + DateTime.Now.ToString() + " ) --", LOG0, BACKUP_LOG, "");
                // Stopped only when it was started above under the same condition.
                if (BackupSetUp_INI_Info.PurgeMinutes > 0)  sw1.Stop();

                //Get Orphan File Versions Data..
                get_Orphan_File_Versions_Info();
                // Delete Orphan Patch's if Patch Entry in Patch Table Found Orphan and Physical Patch File Exists..
                if (BUType == 4) Get_Orphan_Patch_Info(BackupSet_Info.SetNameID);

                // Set only when every step above returns without throwing out of this method. Most
                // steps catch and log their own errors, so this can be true even when some purge
                // work failed. It is cleared at the start of each run, and the field itself is returned.
                SyncPurge_Completed = true;
            }
            catch (Exception ex)
            {
                // An exception escaping any step skips the assignment of SyncPurge_Completed, so
                // the method returns false. This error goes to the session log.
                log.WriteLog("Excp(Start_Sync) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SP");
            }

            return SyncPurge_Completed;
        }

        /// <summary>
        /// Builds the database connection string
        /// </summary>
        void Initiate_Connection()
        {
            try
            {
                // DB_Type 0 builds a Jet OLE DB connection to the file named by DB_Name_OLDB under
                // DB_Path. Any DB_Type other than 0 or 1 leaves ConnectionString unchanged.
                if (DBConn.DB_Type == 0)
                {
                    DBConn.ConnectionString = "Provider=Microsoft.Jet.Oledb.4.0; " + "Data Source=" + AppendBS(DBConn.DB_Path) + DBConn.DB_Name_OLDB + "; Mode=16";
                }
                else if (DBConn.DB_Type == 1)
                {
                    // SQL Server defaults to Windows integrated security. That string is replaced
                    // by a SQL login string when both DB_User and DB_Pass are non-empty.
                    // Conn_Timeout is appended directly after the database name, so any separator
                    // it needs must be part of its value.
                    DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";Integrated security=SSPI" + ";database=" + DBConn.DB_Name_SQL + DBConn.Conn_Timeout;
                    if (!string.IsNullOrEmpty(DBConn.DB_User) && !string.IsNullOrEmpty(DBConn.DB_Pass))
                        DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";database=" + DBConn.DB_Name_SQL + ";uid=" + DBConn.DB_User +
                            ";pwd=" + DBConn.DB_Pass + ";Trusted_Connection=False" + DBConn.Conn_Timeout;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(Initiate_Connection) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Loads a set's CloudDrive rows into gDriveList as gDrive_Info entries. It returns early
        /// when the list already holds any entry for the set, so the table is queried at most once
        /// per set while the list keeps its entries.
        /// </summary>
        void get_gDrive_Info(int iSetNameID)
        {
            try
            {
                string sSQL = "SELECT CloudID, CloudType, SetID, AccessKey, SecretKey, BucketName, [Status], [Region], [RootFolder], [VersionNo], [Dropbox_RedirectUri], [Dropbox_RefreshToken], [Dropbox_AccessToken] FROM CloudDrive WHERE [SetID] = " + iSetNameID;

                if (gDriveList.Count > 0)
                {
                    if (gDriveList.Count(item => item.SetID == iSetNameID) > 0) return;
                }

                DataTable dt = RBSyncPurgeDAL.get_Data(sSQL, "CloudDrive");

                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        int iCloudID = 0, iCloudType = 0, iSetID = 0;
                        string AccessKey = "", SecretKey = "", BucketName = "";
                        int Status = 0;
                        string Region = "", RootFolder = "", VersionNo = "", sDropbox_RedirectUri = "", sDropbox_RefreshToken = "",
                            sDropbox_AccessToken = "";

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // NULL columns become 0 or an empty string before decryption, so every
                            // gDrive_Info is built with non-null values.
                            iCloudID = Convert.ToInt32(dt.Rows[i]["CloudID"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[i]["CloudID"]));
                            iCloudType = Convert.ToInt32(dt.Rows[i]["CloudType"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[i]["CloudType"]));
                            iSetID = Convert.ToInt32(dt.Rows[i]["SetID"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[i]["SetID"]));

                            AccessKey = Convert.ToString(dt.Rows[i]["AccessKey"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["AccessKey"]));
                            SecretKey = Convert.ToString(dt.Rows[i]["SecretKey"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["SecretKey"]));
                            BucketName = Convert.ToString(dt.Rows[i]["BucketName"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["BucketName"]));
                            Status = Convert.ToInt32(dt.Rows[i]["Status"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[i]["Status"]));
                            Region = Convert.ToString(dt.Rows[i]["Region"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["Region"]));
                            RootFolder = Convert.ToString(dt.Rows[i]["RootFolder"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["RootFolder"]));
                            VersionNo = Convert.ToString(dt.Rows[i]["VersionNo"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["VersionNo"]));
                            sDropbox_RedirectUri = Convert.ToString(dt.Rows[i]["Dropbox_RedirectUri"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["Dropbox_RedirectUri"]));
                            sDropbox_RefreshToken = Convert.ToString(dt.Rows[i]["Dropbox_RefreshToken"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["Dropbox_RefreshToken"]));
                            sDropbox_AccessToken = Convert.ToString(dt.Rows[i]["Dropbox_AccessToken"] == DBNull.Value ? "" : Convert.ToString(dt.Rows[i]["Dropbox_AccessToken"]));

                            //Code to decrypt access-key, secret-key & bucket-name...
                            AccessKey = Crypto.StringCheckAndDecrypt(AccessKey);
                            // AccessKey, SecretKey, BucketName, Region and both Dropbox tokens go
                            // through StringCheckAndDecrypt. RootFolder, VersionNo and the
                            // redirect URI are stored as read.
                            SecretKey = Crypto.StringCheckAndDecrypt(SecretKey);
                            BucketName = Crypto.StringCheckAndDecrypt(BucketName);
                            Region = Crypto.StringCheckAndDecrypt(Region);
                            sDropbox_AccessToken = Crypto.StringCheckAndDecrypt(sDropbox_AccessToken);
                            sDropbox_RefreshToken = Crypto.StringCheckAndDecrypt(sDropbox_RefreshToken);

                            // Entries are deduplicated by CloudID, so if two rows share an ID, the
                            // first row's values are kept.
                            if (gDriveList.Count(item => item.CloudID == iCloudID) == 0)
                                gDriveList.Add(new gDrive_Info(iCloudID, iCloudType, iSetID, AccessKey, SecretKey, BucketName, 
                                    Status, Region, RootFolder, VersionNo, sDropbox_RedirectUri, sDropbox_RefreshToken, sDropbox_AccessToken));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries added before an exception stay in gDriveList. Only the message is
                // logged, to the backup log.
                log.WriteLog(ex.Message, LOG0, BACKUP_LOG, "SP");
            }
        }
        
        /// <summary>
        /// Function which has been Used to Get Schedule Information
        /// </summary>
        void get_Schedule_Info()
        {
            // Is_OnlyServer is set true before the query, so it stays true when no schedule row is
            // found. The other flags are reset only inside the row branch, so with no row they
            // keep their previous values.
            Is_OnlyServer = true;
            DataTable dt_Schedule_Info = new DataTable();
            string sValue = "";
            int i = 0;

            try
            {
                log.WriteLog("calling get_Schedule_Info()...", LOG3, DEBUG_LOG, "SP");

                string s1 = " SELECT [Name] AS SetName, PType, [Permanent], PurgeDays, SetsOnServer, Purge, PurgeDeleted, BackupLocation, BUType, KLVersion" +
                                "   FROM [Schedule] " +
                                " INNER JOIN SetNames ON Schedule.SetNameID = SetNames.ID " +
                                " WHERE SetNames.ID = " + BackupSet_Info.SetNameID;

                log.WriteLog("QUERY     : " + s1, LOG3, DEBUG_LOG, "SP");

                dt_Schedule_Info = RBSyncPurgeDAL.get_Data(s1, "dtSchedule_Info");

                if (dt_Schedule_Info != null)
                {
                    if (dt_Schedule_Info.Rows.Count > 0)
                    {
                        //Intialization..
                        KLV_Enabled = false;
                        // These defaults are applied only when a row exists, and only the first
                        // row is read.
                        Purge_If_Deleted = false;
                        SyncMethod = 1;
                        Purge_Location = 1;             // 1 - Only Server, 2 - All
                        Purge_KLV_Versions_To_Keep = 0;
                        Purge_Sets_To_Keep = 0;        // If Sync Method is BackupSets
                        Purge_Days_To_Keep = 0;
                        BUType = 1;    // Default Backup..

                        sValue = Convert.ToString(dt_Schedule_Info.Rows[0]["SetName"] == DBNull.Value ? "" : Convert.ToString(dt_Schedule_Info.Rows[0]["SetName"]));
                        if (!string.IsNullOrEmpty(sValue)) SetName = sValue;

                        try
                        {
                            // A NULL PType becomes "0" and so 0. A non-numeric value throws, the
                            // throw is swallowed, and PType keeps its previous value.
                            sValue = Convert.ToString(dt_Schedule_Info.Rows[0]["PType"] == DBNull.Value ? "0" : Convert.ToString(dt_Schedule_Info.Rows[0]["PType"]));
                            if (!string.IsNullOrEmpty(sValue)) PType = Convert.ToInt32(sValue);
                        }
                        catch (Exception) { }

                        // Only Permanent equal to 1 enables KLV. Any other value, or NULL, leaves
                        // it false.
                        i = Convert.ToInt32(dt_Schedule_Info.Rows[0]["Permanent"] == DBNull.Value ? 0 : Convert.ToInt32(dt_Schedule_Info.Rows[0]["Permanent"]));
                        if (i == 1) KLV_Enabled = true;

                        if (KLV_Enabled)
                        {
                            // KLVersion is read only when KLV is enabled. NULL or an unconvertible
                            // value becomes 0.
                            try { i = Convert.ToInt32(dt_Schedule_Info.Rows[0]["KLVersion"] == DBNull.Value ? 0 : Convert.ToInt32(dt_Schedule_Info.Rows[0]["KLVersion"])); }
                            catch { i = 0; }
                            Purge_KLV_Versions_To_Keep = i;

                            log.WriteLog("KLVersion : " + Purge_KLV_Versions_To_Keep, LOG3, DEBUG_LOG, "SP");

                            // A zero count is raised to 1, so at least one version is kept. For
                            // example, a NULL KLVersion becomes 0 and then 1.
                            if (Purge_KLV_Versions_To_Keep == 0) Purge_KLV_Versions_To_Keep = 1;
                        }

                        // PurgeDays 0 selects the backup-set method (SyncMethod 0) with
                        // SetsOnServer as the count to keep. Any other value keeps SyncMethod 1
                        // with that many days. For example, PurgeDays 0 and SetsOnServer 3 keeps 3
                        // sets; PurgeDays 14 keeps 14 days and leaves Purge_Sets_To_Keep at 0.
                        i = Convert.ToInt32(dt_Schedule_Info.Rows[0]["PurgeDays"] == DBNull.Value ? 0 : Convert.ToInt32(dt_Schedule_Info.Rows[0]["PurgeDays"]));
                        if (i == 0)
                        {
                            SyncMethod = 0;
                            i = Convert.ToInt32(dt_Schedule_Info.Rows[0]["SetsOnServer"] == DBNull.Value ? 0 : Convert.ToInt32(dt_Schedule_Info.Rows[0]["SetsOnServer"]));
                            Purge_Sets_To_Keep = i;
                        }
                        else Purge_Days_To_Keep = i;

                        // A NULL Purge value is treated as "Only Server". The comparison ignores
                        // case, and any other non-empty text, such as "All", selects location 2.
                        // An empty string keeps location 1.
                        sValue = Convert.ToString(dt_Schedule_Info.Rows[0]["Purge"] == DBNull.Value ? "Only Server" : Convert.ToString(dt_Schedule_Info.Rows[0]["Purge"]));

                        if (!string.IsNullOrEmpty(sValue))
                        {
                            if (sValue.ToLower() == "Only Server".ToLower())
                            {
                                Is_OnlyServer = true;
                                Purge_Location = 1;
                            }
                            else
                            {
                                Is_OnlyServer = false;
                                Purge_Location = 2;
                            }
                        }

                        // A set named "Full Image Backup" (any case) or PType 3 forces location 2,
                        // whatever the Purge column says. These checks run after the Purge column
                        // is read.
                        if (SetName.ToLower() == "Full Image Backup".ToLower()) { Is_OnlyServer = false; Purge_Location = 2; }

                        if (PType == 3) { Is_OnlyServer = false; Purge_Location = 2; }
                        
                        i = Convert.ToInt32(dt_Schedule_Info.Rows[0]["PurgeDeleted"] == DBNull.Value ? 0 : Convert.ToInt32(dt_Schedule_Info.Rows[0]["PurgeDeleted"]));
                        if (i == 1) Purge_If_Deleted = true;

                        // A BUType of 0 or NULL keeps the default of 1. BUType 4 later triggers
                        // orphan patch cleanup in Start_Sync.
                        i = Convert.ToInt32(dt_Schedule_Info.Rows[0]["BUType"] == DBNull.Value ? 0 : Convert.ToInt32(dt_Schedule_Info.Rows[0]["BUType"]));
                        if (i != 0) BUType = i;
                    }
                }

                //*******************************************************************************
                try
                {
                    log.WriteLog("***************************************************************************", LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("BackupSet        : " + SetName, LOG3, DEBUG_LOG, "SP");
                    log.WriteLog("KLV Enabled      : " + KLV_Enabled.ToString(), LOG3, DEBUG_LOG, "SP");
                    log.WriteLog("Purge If Deleted : " + Purge_If_Deleted.ToString(), LOG3, DEBUG_LOG, "SP");

                    if (SyncMethod == 0) log.WriteLog("Sync Method      : BackupSets", LOG3, DEBUG_LOG, "SP");
                    else log.WriteLog("Sync Method      : Days", LOG3, DEBUG_LOG, "SP");

                    if (Is_OnlyServer) log.WriteLog("Purge Location   : Only Server", LOG3, DEBUG_LOG, "SP");
                    else log.WriteLog("Purge Location   : All", LOG3, DEBUG_LOG, "SP");

                    // The Sch_Prop paths are only logged here; this method does not set them.
                    log.WriteLog("LocalMirror Path : " + Sch_Prop.LocalMirror_Path.ToString(), LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("CloudService Path: " + Sch_Prop.CloudServices_Path.ToString(), LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("Copy-to-Disk Path: " + Sch_Prop.Copy2Disk_Path.ToString(), LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("***************************************************************************", LOG0, DEBUG_LOG, "SP");

                    // The table is disposed inside this logging try, so an exception while logging
                    // skips the Dispose.
                    dt_Schedule_Info.Dispose();
                }
                catch (Exception ex) { log.WriteLog("Excp(get_Schedule_Info) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP"); }

            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_Schedule_Info) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }

            dt_Schedule_Info = null;
        }

        /// <summary>
        /// Procedure used to Update Catalog Plugin Entries which are Not found in Catalog (Have Plugin as NULL)
        /// This entries were created partially by Server shutdown or In-Sufficient Hail Additions..
        /// </summary>
        private void Update_Catalog_Plugin()
        {
            int i = 0;
            string sSQL = "";

            try
            {
                log.WriteLog("calling Update_Catalog_Plugin()...", LOG0, DEBUG_LOG, "SP");
                log.WriteLog("BackupSet_Info.SetNameID: " + BackupSet_Info.SetNameID, LOG0, DEBUG_LOG, "SP");

                // The stored procedure result is assigned but not logged. Only the inline path
                // logs the row count.
                if (DBConn.DB_Type == 1 && DBConn.IsStoredProcedure)
                {
                    i = Update_Catalog_Plugin_Stored_Procedure(BackupSet_Info.SetNameID);
                }
                else
                {
                    // Both database types run the same statement: NULL Plugin values for this set
                    // become empty strings.
                    if (DBConn.DB_Type == 0) sSQL = " UPDATE [CATALOG] SET [Plugin] = '' WHERE [Plugin] IS NULL AND [SetNameID] = " + BackupSet_Info.SetNameID;
                    else sSQL = " UPDATE [CATALOG] SET [Plugin] = '' WHERE [Plugin] IS NULL AND [SetNameID] = " + BackupSet_Info.SetNameID;
                    
                    log.WriteLog("QUERY     : " + sSQL, LOG3, DEBUG_LOG, "SP");

                    // delete_Entry runs this UPDATE, and its result is logged as the affected row
                    // count when positive.
                    i = RBSyncPurgeDAL.delete_Entry(sSQL);

                    if (i > 0)
                    {
                        log.WriteLog("Update_Catalog_Plugin() Rows Affected: " + i.ToString(), LOG0, DEBUG_LOG, "SP");
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Update_Catalog_Plugin) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Function which has been Used to Get BackupAudit Information
        /// </summary>
        void get_BackupAudit_Info()
        {
            try
            {
                log.WriteLog("calling get_BackupAudit_Info()...", LOG3, DEBUG_LOG, "SP");

                string sSQL = "";
                // Both branches build the same query. Rows come back newest DateStamp first, and
                // examine_BackupSet sees them in that order.
                if (DBConn.DB_Type == 0) sSQL = " SELECT [DateStamp], [Extension], [SubFolder], [Status], [Transferred], " +
                                " [Skipped], [Permanent], [StartTimeStamp] " +
                                " FROM [BackupAudit] " +
                                " WHERE SetNameID = " + BackupSet_Info.SetNameID + " ORDER BY [DateStamp] DESC";
                else sSQL = " SELECT [DateStamp], [Extension], [SubFolder], [Status], [Transferred], " +
                                " [Skipped], [Permanent], [StartTimeStamp] " +
                                " FROM [BackupAudit] " +
                                " WHERE SetNameID = " + BackupSet_Info.SetNameID + " ORDER BY [DateStamp] DESC";

                log.WriteLog("QUERY     : " + sSQL, LOG3, DEBUG_LOG, "SP");

                // The result goes into the dtBackupAuditInfo field rather than a local variable,
                // so examine_BackupSet reads it from there. It is not disposed in this method.
                dtBackupAuditInfo = RBSyncPurgeDAL.get_Data(sSQL, "dtBackupAuditInfo");

                if (dtBackupAuditInfo != null)
                {
                    if (dtBackupAuditInfo.Rows.Count > 0)
                    {
                        examine_BackupSet();
                    }
                }
            }
            catch (Exception ex)
            {
                // If the query or examine_BackupSet throws, the error is logged and Start_Sync
                // continues with the counters as they stand.
                log.WriteLog("Excp(get_BackupAudit_Info) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        #endregion
    }
}
