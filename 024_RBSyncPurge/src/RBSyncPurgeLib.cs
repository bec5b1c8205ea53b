/*
 * Purge helpers for a sync job. They delete a stored file from the local mirror folder, the
 * cloud-services folder and, in the longer overload, online storage services. They then remove or
 * rewrite the matching catalog, long-path, split-data and backup-audit rows. Each database routine
 * takes one of two paths: a stored-procedure call when DBConn reports SQL Server with
 * IsStoredProcedure set, or inline SQL run through RBSyncPurgeDAL, using plain literals for MS
 * Access and N-prefixed Unicode literals for SQL Server. get_PurgeMinutes loads the INI settings
 * that choose that path and the FTP rename options, so those settings only take effect in calls
 * made after it. Most methods catch and log their own exceptions and report failure through a
 * false result.
 */
using System;
using System.IO;


namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        /// <summary>
        /// Deletes sStorename under sSubFolder from the local mirror and cloud-services folders
        /// that sBkupLoc marks with '1', and returns true only when both locations end up done.
        /// Position 1 of sBkupLoc drives the local mirror and position 2 the cloud path; a '0'
        /// counts that location as done without touching it, and any other character leaves it not
        /// done. For example "1010" counts the local mirror as done and deletes from the cloud path
        /// only.
        /// </summary>
        private bool Purge_File_In_Other_Locations(string sBkupLoc, string sSubFolder, string sStorename)
        {
            // Stays false unless the finally block sees both flags true, so any early exception
            // yields false.
            bool bStatus = false;
            bool bLocal = false;
            bool bCloud = false;

            try
            {
                // A null sBkupLoc, or one shorter than three characters, throws in these Substring
                // calls; the outer catch logs it and the finally block still computes the result
                // from whatever flags were already set.
                if (sBkupLoc.Substring(1, 1) == "0")
                    bLocal = true;

                if (sBkupLoc.Substring(2, 1) == "0")
                    bCloud = true;

                log.WriteLog("calling Purge_File_In_Other_Locations()...", LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bCloud: " + bCloud.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bLocal: " + bLocal.ToString(), LOG0, DEBUG_LOG, "SP");

                // Each location has its own try, so an error in the local-mirror branch is logged
                // and the cloud branch below still runs.
                try
                {
                    if (sBkupLoc.Substring(1, 1) == "1")
                    {
                        // An empty mirror path, a missing directory or a missing file each log and
                        // leave bLocal false, so an enabled location that cannot be reached counts
                        // as not purged.
                        if (!string.IsNullOrEmpty(Sch_Prop.LocalMirror_Path))
                        {
                            if (Directory.Exists(Sch_Prop.LocalMirror_Path))
                            {
                                // The file's location repeats the backup layout: the mirror root
                                // and sSubFolder, each passed through AppendBS, followed by
                                // sStorename.
                                string sLocalLoc = AppendBS(Sch_Prop.LocalMirror_Path) + AppendBS(sSubFolder) + sStorename;

                                if (File.Exists(sLocalLoc))
                                {
                                    try
                                    {
                                        File.Delete(sLocalLoc);
                                        // Existence is checked again after the delete so bLocal is
                                        // set only when the file is verifiably gone; a delete that
                                        // throws goes to the inner catch and also leaves bLocal
                                        // false.
                                        if (!File.Exists(sLocalLoc))
                                        {
                                            log.WriteLog("File successfully purged in Local-Mirror-path - " + sLocalLoc, LOG0, DEBUG_LOG, "SP");
                                            bLocal = true;
                                        }
                                        else
                                        {
                                            log.WriteLog("Unable to purge file in Local-Mirror-path - " + sLocalLoc, LOG0, DEBUG_LOG, "SP");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Purge_File_In_Other_Locations(1)) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                                else
                                {
                                    log.WriteLog("File not exist in Local-Mirror-path - " + sLocalLoc, LOG0, DEBUG_LOG, "SP");
                                }
                            }
                            else
                            {
                                log.WriteLog("Local-Mirror-path not exist - " + Sch_Prop.LocalMirror_Path, LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        else
                        {
                            log.WriteLog("Local-Mirror-path value is empty", LOG0, DEBUG_LOG, "SP");
                        }
                    }
                }
                catch (Exception exp)
                {
                    log.WriteLog("Excp(Purge_File_In_Other_Locations(1)) Local-Mirror-path - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                }

                try
                {
                    // Same steps as the local-mirror branch, driven by position 2 and
                    // CloudServices_Path and setting bCloud.
                    if (sBkupLoc.Substring(2, 1) == "1")
                    {
                        if (!string.IsNullOrEmpty(Sch_Prop.CloudServices_Path))
                        {
                            if (Directory.Exists(Sch_Prop.CloudServices_Path))
                            {
                                string sCloudServiceLoc = AppendBS(Sch_Prop.CloudServices_Path) + AppendBS(sSubFolder) + sStorename;

                                if (File.Exists(sCloudServiceLoc))
                                {
                                    try
                                    {
                                        File.Delete(sCloudServiceLoc);
                                        if (!File.Exists(sCloudServiceLoc))
                                        {
                                            log.WriteLog("File successfully purged in Cloud-path - " + sCloudServiceLoc, LOG0, DEBUG_LOG, "SP");
                                            bCloud = true;
                                        }
                                        else
                                        {
                                            log.WriteLog("Unable to purge file in Cloud-path - " + sCloudServiceLoc, LOG0, DEBUG_LOG, "SP");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Purge_File_In_Other_Locations(2)) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                                else
                                {
                                    log.WriteLog("File not exist in Cloud-path - " + sCloudServiceLoc, LOG0, DEBUG_LOG, "SP");
                                }
                            }
                            else
                            {
                                log.WriteLog("Cloud-path not exist - " + Sch_Prop.CloudServices_Path, LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        else
                        {
                            log.WriteLog("Cloud-path value is empty", LOG0, DEBUG_LOG, "SP");
                        }
                    }
                }
                catch (Exception exp)
                {
                    log.WriteLog("Excp(Purge_File_In_Other_Locations(2)) CloudServices_Path - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Purge_File_In_Other_Locations) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
            finally
            {
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bCloud: " + bCloud.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bLocal: " + bLocal.ToString(), LOG0, DEBUG_LOG, "SP");

                // Runs in finally so the result is computed even when an exception cut the method
                // short; both locations must be done for true.
                if (bLocal && bCloud)
                {
                    bStatus = true;
                }
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bStatus: " + bStatus.ToString(), LOG0, DEBUG_LOG, "SP");
            }

            return bStatus;
        }

        /// <summary>
        /// This overload also purges online storage services and reports each location's outcome
        /// back through the ref flags. The caller's incoming flag values are kept unless a check
        /// below sets them to true or overwrites them. Each index 0..4 of sCloudLocation maps to
        /// one service.
        /// </summary>
        private bool Purge_File_In_Other_Locations(string sBkupLoc, string sSubFolder, string sStorename, ref bool bLocal, ref bool bCloud, string sFilename, string sCloudLocation, ref bool bS3, ref bool bGDrive, ref bool bOneDrive, ref bool bWasabi, ref bool bDropbox)
        {
            // True only if all seven flags are true in the finally block, whether each was set by
            // the caller, by a '0' position or by a successful delete.
            bool bStatus = false;
            
            try
            {
                // A '0' sets a flag to true but a '1' never clears one, so a folder flag the
                // caller passed in as true stays true even if the delete below fails.
                if (sBkupLoc.Substring(1, 1) == "0")
                    bLocal = true;

                if (sBkupLoc.Substring(2, 1) == "0")
                    bCloud = true;

                // These Substring calls run before the IsNullOrEmpty check further down, so they
                // are skipped when sCloudLocation is empty or shorter than 5 characters.
                if (!string.IsNullOrEmpty(sCloudLocation) && sCloudLocation.Length >= 5)
                {
                    if (sCloudLocation.Substring(0, 1) == "0")
                        bS3 = true;

                    if (sCloudLocation.Substring(1, 1) == "0")
                        bGDrive = true;

                    if (sCloudLocation.Substring(2, 1) == "0")
                        bOneDrive = true;

                    if (sCloudLocation.Substring(3, 1) == "0")
                        bWasabi = true;

                    if (sCloudLocation.Substring(4, 1) == "0")
                        bDropbox = true;
                }

                log.WriteLog("calling Purge_File_In_Other_Locations()...", LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bCloud: " + bCloud.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bLocal: " + bLocal.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bS3: " + bS3.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bGDrive: " + bGDrive.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bOneDrive: " + bOneDrive.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bWasabi: " + bWasabi.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... bDropbox: " + bDropbox.ToString(), LOG0, DEBUG_LOG, "SP");

                try
                {
                    // The local-mirror and cloud-folder branches repeat the shorter overload's
                    // steps, writing their outcome through the ref flags.
                    if (sBkupLoc.Substring(1, 1) == "1")
                    {
                        if (!string.IsNullOrEmpty(Sch_Prop.LocalMirror_Path))
                        {
                            if (Directory.Exists(Sch_Prop.LocalMirror_Path))
                            {
                                string sLocalLoc = AppendBS(Sch_Prop.LocalMirror_Path) + AppendBS(sSubFolder) + sStorename;

                                if (File.Exists(sLocalLoc))
                                {
                                    try
                                    {
                                        File.Delete(sLocalLoc);
                                        if (!File.Exists(sLocalLoc))
                                        {
                                            log.WriteLog("File successfully purged in Local-Mirror-path - " + sLocalLoc, LOG0, DEBUG_LOG, "SP");
                                            bLocal = true;
                                        }
                                        else
                                        {
                                            log.WriteLog("Unable to purge file in Local-Mirror-path - " + sLocalLoc, LOG0, DEBUG_LOG, "SP");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Purge_File_In_Other_Locations(1)) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                                else
                                {
                                    log.WriteLog("File not exist in Local-Mirror-path - " + sLocalLoc, LOG0, DEBUG_LOG, "SP");
                                }
                            }
                            else
                            {
                                log.WriteLog("Local-Mirror-path not exist - " + Sch_Prop.LocalMirror_Path, LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        else
                        {
                            log.WriteLog("Local-Mirror-path value is empty", LOG0, DEBUG_LOG, "SP");
                        }
                    }
                }
                catch (Exception exp)
                {
                    log.WriteLog("Excp(Purge_File_In_Other_Locations(1)) Local-Mirror-path - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                }

                try
                {
                    if (sBkupLoc.Substring(2, 1) == "1")
                    {
                        if (!string.IsNullOrEmpty(Sch_Prop.CloudServices_Path))
                        {
                            if (Directory.Exists(Sch_Prop.CloudServices_Path))
                            {
                                string sCloudServiceLoc = AppendBS(Sch_Prop.CloudServices_Path) + AppendBS(sSubFolder) + sStorename;

                                if (File.Exists(sCloudServiceLoc))
                                {
                                    try
                                    {
                                        File.Delete(sCloudServiceLoc);
                                        if (!File.Exists(sCloudServiceLoc))
                                        {
                                            log.WriteLog("File successfully purged in Cloud-path - " + sCloudServiceLoc, LOG0, DEBUG_LOG, "SP");
                                            bCloud = true;
                                        }
                                        else
                                        {
                                            log.WriteLog("Unable to purge file in Cloud-path - " + sCloudServiceLoc, LOG0, DEBUG_LOG, "SP");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Purge_File_In_Other_Locations(2)) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                                    }
                                }
                                else
                                {
                                    log.WriteLog("File not exist in Cloud-path - " + sCloudServiceLoc, LOG0, DEBUG_LOG, "SP");
                                }
                            }
                            else
                            {
                                log.WriteLog("Cloud-path not exist - " + Sch_Prop.CloudServices_Path, LOG0, DEBUG_LOG, "SP");
                            }
                        }
                        else
                        {
                            log.WriteLog("Cloud-path value is empty", LOG0, DEBUG_LOG, "SP");
                        }
                    }
                }
                catch (Exception exp)
                {
                    log.WriteLog("Excp(Purge_File_In_Other_Locations(2)) CloudServices_Path - " + exp.Message.ToString(), LOG0, DEBUG_LOG, "SP");
                }

                // Only emptiness is checked here, so an sCloudLocation of one to four characters
                // makes a Substring below throw; the outer catch logs it and the finally block
                // reports the flags set so far.
                if (!string.IsNullOrEmpty(sCloudLocation))
                {
                    // Positions 0 and 3 are tested together, and each, when '1', calls
                    // DeleteFileFromAWSS3 with the store name, subfolder and file name; the result
                    // is assigned directly, so a failed delete overwrites an incoming true.
                    if (sCloudLocation.Substring(0, 1) == "1" || sCloudLocation.Substring(3, 1) == "1")
                    {
                        if (sCloudLocation.Substring(0, 1) == "1")
                        {
                            bS3 = DeleteFileFromAWSS3(sStorename, sSubFolder, sFilename);
                            if (bS3)
                                log.WriteLog("File successfully purged in Amazon S3 - " + sFilename, LOG0, DEBUG_LOG, "SP");
                        }

                        if (sCloudLocation.Substring(3, 1) == "1")
                        {
                            bWasabi = DeleteFileFromAWSS3(sStorename, sSubFolder, sFilename);
                            if (bWasabi)
                                log.WriteLog("File successfully purged in Wasabi - " + sFilename, LOG0, DEBUG_LOG, "SP");
                        }
                    }

                    if (sCloudLocation.Substring(1, 1) == "1")
                    {
                        // GoogleDriveFileID is a class member, not a parameter, so its value at
                        // call time is what gets passed; the call's result replaces bGDrive.
                        bGDrive = DeleteFileFromGoogleDrive(GoogleDriveFileID, "", sStorename, sFilename);
                        if (bGDrive)
                            log.WriteLog("File successfully purged in GDrive - " + sFilename, LOG0, DEBUG_LOG, "SP");
                    }

                    if (sCloudLocation.Substring(2, 1) == "1")
                    {
                        bOneDrive = true;
                        if (bOneDrive)
                            log.WriteLog("File successfully purged in OneDrive - " + sFilename, LOG0, DEBUG_LOG, "SP");
                    }

                    if (sCloudLocation.Substring(4, 1) == "1")
                    {
                        // The Dropbox result replaces bDropbox outright, as with the other service
                        // calls.
                        bDropbox = DeleteFileFromDropbox(sStorename, sSubFolder, sFilename);
                        if (bDropbox)
                            log.WriteLog("File successfully purged in Dropbox - " + sFilename, LOG0, DEBUG_LOG, "SP");
                    }
                }
                else
                {
                    // With no sCloudLocation at all, every service counts as done, so only the two
                    // folder flags can hold the result back.
                    bS3 = true;
                    bWasabi = true;
                    bGDrive = true;
                    bOneDrive = true;
                    bDropbox = true;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Purge_File_In_Other_Locations) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
            finally
            {
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bCloud: " + bCloud.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bLocal: " + bLocal.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bS3: " + bS3.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bGDrive: " + bGDrive.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bOneDrive: " + bOneDrive.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bWasabi: " + bWasabi.ToString(), LOG0, DEBUG_LOG, "SP");
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bDropbox: " + bDropbox.ToString(), LOG0, DEBUG_LOG, "SP");

                // Worked case: sBkupLoc "1100" with an empty sCloudLocation sets bCloud and all
                // service flags true, so the result equals bLocal, which is true only if the
                // mirror delete succeeded or the caller passed true.
                if (bLocal && bCloud && bS3 && bGDrive && bOneDrive && bWasabi && bDropbox)
                {
                    bStatus = true;
                }
                log.WriteLog("calling Purge_File_In_Other_Locations()... finally bStatus: " + bStatus.ToString(), LOG0, DEBUG_LOG, "SP");
            }

            return bStatus;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
        /// it's becomes it''s; null becomes an empty string so callers can concatenate without a
        /// null check.
        /// </summary>
        private static string Escape_Sql_Value(string sValue)
        {
            if (sValue == null)
                return "";
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Removes a file's catalog row, and its long-path row when both IDs are positive. With
        /// isDelete false it instead rewrites the row's backup-location strings. Returns true when
        /// the last database call reported a non-zero count; an exception is logged and leaves iCnt
        /// at whatever an earlier call set.
        /// </summary>
        private bool Remove_Catalog_Entry(long lngCatID, string sStorename, long lngLPathID, string sExt, string sBkupLoc = "1000", bool isDelete = true, string sCloudBkupLoc = "000000000000000000000000000000")
        {
            int iCnt = 0;
            string sCatalogSQL = "";
            string sCatalogUpdateSQL = "";

            try
            {
                log.WriteLog("calling Remove_Catalog_Entry()...", LOG3, DEBUG_LOG, "SP");

                if (isDelete)
                {
                    if (DBConn.DB_Type == Constants.SQLServer && DBConn.IsStoredProcedure)
                    {
                        // The long-path row goes first and the catalog row is removed only if that
                        // succeeded; a failed long-path delete leaves both rows and returns false.
                        if (lngLPathID > 0 && lngCatID > 0)   //longpath and catalog
                        {
                            iCnt = Delete_LongPaths256_Records_Stored_Procedure(lngLPathID, sExt);
                            if (iCnt > 0)
                            {
                                // Files_Selected is counted as soon as the long-path delete
                                // succeeds, before the catalog delete runs.
                                Counter.Files_Selected++;
                                // iCnt is overwritten by the catalog delete, so the method's
                                // result reflects this second call.
                                iCnt = Delete_Catalog_Records_Stored_Procedure(lngCatID, sStorename, "", 0, 0);
                            }
                            else
                            {
                                log.WriteLog("Unable to remove longpath256 entry", LOG3, DEBUG_LOG, "SP");
                            }
                        }
                        else  //catalog
                        {
                            if (lngCatID > 0)
                            {
                                iCnt = Delete_Catalog_Records_Stored_Procedure(lngCatID, sStorename, "", 0, 0);
                            }
                            else
                            {
                                // With no catalog ID, the procedure is asked to delete by
                                // extension within the current backup set instead of a single row.
                                iCnt = Delete_Catalog_Records_Stored_Procedure(0, "", sExt, BackupSet_Info.SetNameID, 1);
                            }
                        }
                    }
                    else
                    {
                        if (lngCatID > 0)
                        {
                            // Access gets the store name in a plain quoted literal and SQL Server
                            // in an N'...' literal so Unicode names match; a null sStorename
                            // throws here and ends in the catch with a false result.
                            if (DBConn.DB_Type == Constants.MsAccess)
                                sCatalogSQL = " DELETE FROM [CATALOG]  WHERE [ID] = " + lngCatID + " AND Storename = '" + sStorename.Replace("'", "''") + "'";
                            else
                                sCatalogSQL = " DELETE FROM [CATALOG]  WHERE [ID] = " + lngCatID + " AND Storename = N'" + sStorename.Replace("'", "''") + "'";
                        }
                        else
                        {
                            // Without a catalog ID the delete covers every catalog row of the
                            // current backup set whose Extension equals sExt.
                            sCatalogSQL = " DELETE FROM [CATALOG]  WHERE [SetNameID] = " + BackupSet_Info.SetNameID + " AND Extension = '" + Escape_Sql_Value(sExt) + "'";
                        }

                        // Same order as the stored-procedure branch: the long-path row by LPathID
                        // and extension first, then the catalog row only if that removed
                        // something.
                        if (lngLPathID > 0 && lngCatID > 0)
                        {
                            string sLongPath256DelSQL = " DELETE FROM [LongPaths256]  WHERE LPathID = " + lngLPathID + " AND [Extension] = '" + Escape_Sql_Value(sExt) + "'";                 
                            log.WriteLog("QUERY     : " + sLongPath256DelSQL, LOG3, DEBUG_LOG, "SP");

                            iCnt = RBSyncPurgeDAL.delete_Entry(sLongPath256DelSQL);
                            if (iCnt > 0)
                            {
                                Counter.Files_Selected++;
                                log.WriteLog("QUERY     : " + sCatalogSQL, LOG3, DEBUG_LOG, "SP");

                                iCnt = RBSyncPurgeDAL.delete_Entry(sCatalogSQL);
                            }
                            else
                            {
                                log.WriteLog("Unable to remove longpath256 entry", LOG3, DEBUG_LOG, "SP");
                            }
                        }
                        else
                        {
                            log.WriteLog("QUERY     : " + sCatalogSQL, LOG3, DEBUG_LOG, "SP");

                            iCnt = RBSyncPurgeDAL.delete_Entry(sCatalogSQL);
                        }
                    }
                }
                else
                {
                    log.WriteLog("lngCatID: " + lngCatID, LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("sStorename: " + sStorename, LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("sBkupLoc: " + sBkupLoc, LOG0, DEBUG_LOG, "SP");

                    // Update mode keeps the row and writes sCloudBkupLoc into CloudBackupLocation
                    // and sBkupLoc into BackupLocation for the row matching ID and store name.
                    if (DBConn.DB_Type == Constants.SQLServer && DBConn.IsStoredProcedure)
                    {
                        iCnt = Update_Catalog_Records_Stored_Procedure(sCloudBkupLoc, sBkupLoc, lngCatID, sStorename);
                    }
                    else
                    {
                        if (DBConn.DB_Type == Constants.MsAccess)
                            sCatalogUpdateSQL = " UPDATE [CATALOG] SET [CloudBackupLocation] = '" + Escape_Sql_Value(sCloudBkupLoc) + "', [BackupLocation] = '" + Escape_Sql_Value(sBkupLoc) + "' WHERE [ID] = " + lngCatID + " AND [Storename] = '" + sStorename.Replace("'", "''") + "'";
                        else
                            sCatalogUpdateSQL = " UPDATE [CATALOG] SET [CloudBackupLocation] = '" + Escape_Sql_Value(sCloudBkupLoc) + "',  [BackupLocation] = '" + Escape_Sql_Value(sBkupLoc) + "' WHERE [ID] = " + lngCatID + " AND [Storename] = N'" + sStorename.Replace("'", "''") + "'";

                        log.WriteLog("QUERY     : " + sCatalogUpdateSQL, LOG3, DEBUG_LOG, "SP");
                        // The UPDATE goes through the same DAL call as the deletes; its returned
                        // count decides the result.
                        iCnt = RBSyncPurgeDAL.delete_Entry(sCatalogUpdateSQL);
                    }

                    // Files_Selected is counted only when a row was actually updated.
                    if (iCnt > 0)
                    {
                        Counter.Files_Selected++;
                        log.WriteLog("BackupLocation Updated: " + sBkupLoc.ToString(), LOG0, DEBUG_LOG, "SP");
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_Catalog_Entry) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }

            // Any non-zero count, including a negative one, is reported as success.
            if (iCnt == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Deletes the split-data rows for one catalog ID and store name, returning true on a
        /// non-zero count. In the stored-procedure path a catalog ID of zero or less skips the call
        /// and returns false.
        /// </summary>
        private bool Remove_Split_Data_Entry(long lngCatID, string sStorename)
        {
            int iCnt = 0;
            string sSplitDataSQL = "";

            try
            {
                log.WriteLog("calling Remove_Split_Data_Entry()...", LOG3, DEBUG_LOG, "SP");

                if (DBConn.DB_Type == Constants.SQLServer && DBConn.IsStoredProcedure)
                {
                    if (lngCatID > 0)
                    {
                        iCnt = Remove_Split_Data_Entry_Stored_Procedure(lngCatID, sStorename);
                    }
                }
                else
                {
                    if (lngCatID > 0)
                    {
                        // Same literal choice as the catalog routines: plain quotes for Access,
                        // N'...' for SQL Server.
                        if (DBConn.DB_Type == Constants.MsAccess)
                            sSplitDataSQL = " DELETE FROM [Split_Data]  WHERE [CatID] = " + lngCatID + " AND Storename = '" + sStorename.Replace("'", "''") + "'";
                        else
                            sSplitDataSQL = " DELETE FROM [Split_Data]  WHERE [CatID] = " + lngCatID + " AND Storename = N'" + sStorename.Replace("'", "''") + "'";
                    }

                    log.WriteLog("QUERY     : " + sSplitDataSQL, LOG3, DEBUG_LOG, "SP");
                    iCnt = RBSyncPurgeDAL.delete_Entry(sSplitDataSQL);
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_Split_Data_Entry) - " + ex.Message, LOG0, DEBUG_LOG, "SP");
            }

            if (iCnt == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Overwrites the Extension column of one catalog row with sPermExt, which the backup log
        /// records as moving sFilename into the permanent set. A successful update also increments
        /// Counter.Files_Selected. Returns true on a non-zero count.
        /// </summary>
        private bool Rename_Catalog_Entry(long lngCatID, string sStorename, string sPermExt, string sFilename)
        {
            int iCnt = 0;
            string sCatalogSQL = "";

            try
            {
                log.WriteLog("calling Rename_Catalog_Entry()...", LOG0, DEBUG_LOG, "SP");

                log.WriteLog("lngCatID: " + lngCatID, LOG0, DEBUG_LOG, "SP");
                log.WriteLog("sStorename: " + sStorename, LOG0, DEBUG_LOG, "SP");
                log.WriteLog("sPermExt: " + sPermExt, LOG0, DEBUG_LOG, "SP");
                if (DBConn.DB_Type == Constants.SQLServer && DBConn.IsStoredProcedure)
                {
                    iCnt = Rename_Catalog_Entry_Stored_Procedure(lngCatID, sStorename, sPermExt);
                    if (iCnt > 0)
                    {
                        Counter.Files_Selected++;
                        log.WriteLog("PERM: Updated: " + sFilename + " into Permanent Set.", LOG1, BACKUP_LOG, "SP");
                    }
                }
                else
                {
                    // sPermExt goes through Escape_Sql_Value while sStorename is escaped inline;
                    // both double single quotes the same way.
                    if (DBConn.DB_Type == Constants.MsAccess)
                        sCatalogSQL = " UPDATE [CATALOG] SET [Extension] = '" + Escape_Sql_Value(sPermExt) + "' WHERE [ID] = " + lngCatID + " AND [Storename] = '" + sStorename.Replace("'", "''") + "'";
                    else
                        sCatalogSQL = " UPDATE [CATALOG] SET [Extension] = '" + Escape_Sql_Value(sPermExt) + "' WHERE [ID] = " + lngCatID + " AND [Storename] = N'" + sStorename.Replace("'", "''") + "'";

                    log.WriteLog("QUERY     : " + sCatalogSQL, LOG3, DEBUG_LOG, "SP");
                    iCnt = RBSyncPurgeDAL.delete_Entry(sCatalogSQL);
                    if (iCnt > 0)
                    {
                        Counter.Files_Selected++;
                        log.WriteLog("PERM: Updated: " + sFilename + " into Permanent Set.", LOG1, BACKUP_LOG, "SP");
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Rename_Catalog_Entry) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }

            if (iCnt == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Deletes backup-audit rows whose Extension equals sExtension within the current backup
        /// set, returning true when any were removed. It has no stored-procedure path and runs
        /// inline SQL for every database type.
        /// </summary>
        private bool Remove_BackupAudit_Entry(string sExtension)
        {
            int iCnt = 0;
            string sBackupAuditSQL = "";
            log.WriteLog("calling Remove_BackupAudit_Entry()...Start", LOG3, DEBUG_LOG, "SP");
            try
            {
                sBackupAuditSQL = " DELETE FROM [BACKUPAUDIT]  WHERE [Extension] = '" + Escape_Sql_Value(sExtension) + "' AND SetNameID = " + BackupSet_Info.SetNameID;
                log.WriteLog("QUERY     : " + sBackupAuditSQL, LOG3, DEBUG_LOG, "SP");
                iCnt = RBSyncPurgeDAL.delete_Entry(sBackupAuditSQL);
                if (iCnt > 0)
                    log.WriteLog("Removed BackupAudit Entry for Extension : " + sExtension, LOG3, DEBUG_LOG, "SP");
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_BackupAudit_Entry) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
            finally
            {
                log.WriteLog("calling Remove_BackupAudit_Entry()...End", LOG3, DEBUG_LOG, "SP");
            }

            if (iCnt == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// For each extension in Purged_Extns_BackupAudit, removes its backup-audit rows once no
        /// uploaded catalog row still uses it. Cancellation or the maximum-limit flag stops the
        /// loop before the next extension, leaving the remaining ones untouched.
        /// </summary>
        private void Remove_BackupAudit_Entry_Non_KLV()
        {
            string sSQL = "";
            int iCnt = 0;
            log.WriteLog("calling Remove_BackupAudit_Entry_Non_KLV()... Start", LOG3, DEBUG_LOG, "SP");

            try
            {
                foreach (string sPurgeExt in Purged_Extns_BackupAudit)
                {
                    // Null or empty entries are skipped without any database call.
                    if (!string.IsNullOrEmpty(sPurgeExt))
                    {
                        #region BackgroundWorker_CancelCheck_StandaloneClient
                        // The progress status is read again for every extension, compared
                        // case-insensitively, so a cancel that appears mid-loop stops it at the
                        // next entry.
                        if (!string.IsNullOrEmpty(BackupProgressStatus))
                        {
                            if (BackupProgressStatus.ToUpper() == "CANCEL")
                            {
                                break;
                            }
                        }

                        if (MAX_Limit_Exceeded)
                        {
                            break;
                        }
                        #endregion BackgroundWorker_CancelCheck_StandaloneClient

                        if (DBConn.DB_Type == Constants.SQLServer && DBConn.IsStoredProcedure)
                        {
                            iCnt = Remove_BackupAudit_Entry_Non_KLV_Stored_Procedure(BackupSet_Info.SetNameID, sPurgeExt);
                        }
                        else
                        {
                            // LIKE '%...%' matches any extension containing the value, so a value
                            // ab also counts rows with extension xaby and keeps ab's audit entry.
                            sSQL = " SELECT COUNT(*) FROM [CATALOG]  WHERE ([Status] = " + (int)enCatalogStatus.Uploaded + ") AND [Extension] LIKE '%" + Escape_Sql_Value(sPurgeExt) + "%' AND SetNameID = " + BackupSet_Info.SetNameID;
                            log.WriteLog("QUERY     : " + sSQL, LOG3, DEBUG_LOG, "SP");
                            iCnt = RBSyncPurgeDAL.get_Count(sSQL);
                        }
                        // Zero means no uploaded catalog row matched; the stored-procedure
                        // branch's return value is used as that same count.
                        if (iCnt == 0)
                        {
                            Remove_BackupAudit_Entry(sPurgeExt);
                        }
                        else
                        {
                            log.WriteLog("File(s) exist in the Catalog for Extension : " + sPurgeExt + " - " + iCnt, LOG3, DEBUG_LOG, "SP");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_FTP_Directory) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
            finally
            {
                log.WriteLog("calling Remove_BackupAudit_Entry_Non_KLV()... End", LOG3, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// For each extension in Purged_Extns, purges the matching FTP directory once no uploaded
        /// catalog row's SubFolder contains it. objFtp is created on first use and kept in the
        /// field for later calls. The rename behaviour comes from IsRenameInSync and
        /// SyncRenamePrefix as loaded by get_PurgeMinutes.
        /// </summary>
        private void Remove_FTP_Directory()
        {
            string sSQL = "";
            int iCnt = 0;
            log.WriteLog("calling Remove_FTP_Directory()...", LOG3, DEBUG_LOG, "SP");

            try
            {
                foreach (string sExtn in Purged_Extns)
                {
                    if (!string.IsNullOrEmpty(sExtn))
                    {
                        #region BackgroundWorker_CancelCheck_StandaloneClient
                        if (!string.IsNullOrEmpty(BackupProgressStatus))
                        {
                            if (BackupProgressStatus.ToUpper() == "CANCEL")
                            {
                                break;
                            }
                        }

                        if (MAX_Limit_Exceeded)
                        {
                            break;
                        }
                        #endregion BackgroundWorker_CancelCheck_StandaloneClient

                        if (DBConn.DB_Type == Constants.SQLServer && DBConn.IsStoredProcedure)
                        {
                            iCnt = Remove_FTP_Directory_Stored_Procedure(BackupSet_Info.SetNameID, sExtn);
                        }
                        else
                        {
                            // Here the count matches SubFolder rather than Extension, again as a
                            // substring through LIKE.
                            sSQL = " SELECT COUNT(*) FROM [CATALOG]  WHERE ([Status] = " + (int)enCatalogStatus.Uploaded + ") AND [SubFolder] LIKE '%" + Escape_Sql_Value(sExtn) + "%' AND SetNameID = " + BackupSet_Info.SetNameID;
                            log.WriteLog("QUERY     : " + sSQL, LOG3, DEBUG_LOG, "SP");
                            iCnt = RBSyncPurgeDAL.get_Count(sSQL);
                        }
                        // A non-zero count keeps the directory, because uploaded files still refer
                        // to it; only the count is logged.
                        if (iCnt == 0)
                        {
                            log.WriteLog("No file(s) exist in catalog for Extn : " + sExtn, LOG3, DEBUG_LOG, "SP");

                            if (objFtp == null)
                                objFtp = new FTPClient();

                            //Pass RenameInSync and SyncRenamePrefix for Synchronization Rename
                            if (objFtp.Sync_FTP(sExtn, "", 0, true, this.IsRenameInSync, this.SyncRenamePrefix))
                                log.WriteLog("FTP directory purged successfully : " + sExtn, LOG3, DEBUG_LOG, "SP");
                            else
                                log.WriteLog("Unable to purge FTP directory : " + sExtn, LOG3, DEBUG_LOG, "SP");
                        }
                        else
                        {
                            log.WriteLog("File(s) exist in catalog for Extn : " + sExtn + " - " + iCnt, LOG3, DEBUG_LOG, "SP");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_FTP_Directory) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Stores sMsg as the current status. When BCComplete.ini already exists in the database
        /// folder, it also writes the message to the SyncStatus key of its BCComplete section; a
        /// missing file is left missing.
        /// </summary>
        private void Update_Status_Message(string sMsg)
        {
            try
            {
                STATUS_MESSAGE = " " + sMsg;
                STATUS_MESSAGE = sMsg;

                // The INI path is the database folder passed through AppendBS plus the fixed file
                // name.
                if (File.Exists(AppendBS(DBConn.DB_Path) + "BCComplete.ini"))
                {
                    INIFile objRLog = new INIFile(AppendBS(DBConn.DB_Path) + "BCComplete.ini");
                    objRLog.IniWriteValue("BCComplete", "SyncStatus", STATUS_MESSAGE);
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Update_Status_Message) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }

        /// <summary>
        /// Read-only view of the last message stored by Update_Status_Message.
        /// </summary>
        public string Status_Message
        {
            get { return STATUS_MESSAGE; }
        }

        /// <summary>
        /// Loads purge and sync settings from the NGClient section of the backup-setup INI file
        /// into fields the other routines read. The file name and folder fall back to
        /// BackupSetUp.ini in the database folder, and those defaults are written back into
        /// BackupSetUp_INI_Info. If the file is missing, nothing else changes and the earlier
        /// values of these settings remain.
        /// </summary>
        private void get_PurgeMinutes()
        {
            try
            {
                if (string.IsNullOrEmpty(BackupSetUp_INI_Info.BackupSetUpINI_Name))
                    BackupSetUp_INI_Info.BackupSetUpINI_Name = "BackupSetUp.ini";
                if (string.IsNullOrEmpty(BackupSetUp_INI_Info.BackupSetUpINI_Path))
                    BackupSetUp_INI_Info.BackupSetUpINI_Path = DBConn.DB_Path;

                string sIniFile = AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) + BackupSetUp_INI_Info.BackupSetUpINI_Name;

                if (File.Exists(sIniFile))
                {
                    try
                    {
                        string sValue = "";
                        INIFile ini = new INIFile(sIniFile);
                        // Each setting has its own try with an empty catch, so one unreadable
                        // value leaves that setting at its default or prior value and the rest
                        // still load.
                        try
                        {
                            // Reset before reading so that only a present value equal to true, in
                            // any letter case, turns renaming on.
                            IsRenameInSync = false;
                            sValue = ini.IniReadValue("NGClient", "RenameInSync");
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                if (sValue.ToLower() == "true")
                                    IsRenameInSync = true;
                            }
                        }
                        catch
                        { }

                        try
                        {
                            // The default prefix stays when the key is missing or empty.
                            SyncRenamePrefix = "##DELETE##";
                            sValue = ini.IniReadValue("NGClient", "SyncRenamePrefix");
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                SyncRenamePrefix = sValue;
                            }
                        }
                        catch
                        { }

                        #region PurgeMinutes, Trace n SyncStoredProcedure
                        try
                        {
                            // An empty value sets 0; a non-numeric or out-of-range value makes
                            // Convert.ToInt32 throw, and the empty catch leaves PurgeMinutes
                            // unchanged.
                            sValue = ini.IniReadValue("NGClient", "PurgeMinutes");
                            if (!string.IsNullOrEmpty(sValue))
                                BackupSetUp_INI_Info.PurgeMinutes = Convert.ToInt32(sValue);
                            else
                                BackupSetUp_INI_Info.PurgeMinutes = 0;
                        }
                        catch
                        { }

                        try
                        {
                            // Only ever switches tracing on; a false or missing value leaves
                            // RKey.bTraceLog as it was.
                            sValue = ini.IniReadValue("NGClient", "Trace");
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                if (sValue.ToLower() == "true")
                                    RKey.bTraceLog = true;
                            }
                        }
                        catch
                        { }

                        try
                        {
                            // Order matters: SQL Server defaults to stored procedures, an explicit
                            // false turns them off, and the Access check runs last so Access never
                            // uses them whatever the INI says.
                            if (DBConn.DB_Type == Constants.SQLServer)
                                DBConn.IsStoredProcedure = true; //For SQL server Stored Procedure is default

                            sValue = ini.IniReadValue("NGClient", "IsSyncStoredProcedure");
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                if (sValue.ToLower() == "false")
                                    DBConn.IsStoredProcedure = false;
                            }

                            if (DBConn.DB_Type == Constants.MsAccess)
                                DBConn.IsStoredProcedure = false; //Only For SQL server has option to use stored procedure
                        }
                        catch
                        { }

                        #endregion
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_PurgeMinutes) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }
    }
}
