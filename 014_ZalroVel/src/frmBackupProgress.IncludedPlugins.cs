/*
 * Backs up the files that plugins have added to the current backup set, and handles a single base
 * copy or a BMR image. get_Included_Plugins reads the set's pending 'ADDED_PLUGINS' rows and sends
 * each one, by extension, to its handler. Rows whose Exchange mailbox backup fails are gathered
 * into dtRetryPlugins and get one more pass. Every loop and handler checks the shared
 * sBackupProgressStatus field, so a pause or cancel set from outside takes effect between rows.
 * Process_Plugins_BB copies a file to the temp area under a generated base name, records it in the
 * catalog and patch tables, then removes the source. Process_BMR_Files clears the BMR INI progress
 * before running the BMR backup.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using FileInfo = Delimon.Win32.IO.FileInfo;
using FileAttributes = System.IO.FileAttributes;

#region rb Namespaces

using Object = System.Object;

#endregion rb Namespaces

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region private methods...

        /// <summary>
        /// Makes a base copy of sFilepath for patching. It first looks up the newest earlier
        /// catalog row for the same file in this set, so a repeat run can be told apart from a
        /// first one. It then copies the file under a generated base name into the temp folder,
        /// records the catalog and patch entries, and deletes the source file.
        /// </summary>
        private void Process_Plugins_BB(string sFilepath)
        {
            // Empty until GenBaseFileName succeeds; the patch entry is only written when this ends
            // up non-empty.
            string sBaseFileName = "";
            // Holds the highest CatalogID already recorded for this file. It stays 0 when there is
            // no earlier row or the lookup fails, and 0 selects the first-time patch status
            // further down.
            Int64 count = 0;

            // Base patch name of that newest earlier row, passed on so the new entry can refer
            // back to it.
            string last_Base_Patchname = "";

            try
            {
                log.WriteLog("Calling Process_SystemState_DrateRel() - " + sFilepath, LOG3, SESSION_LOG, "S");

                GenerateStoreName gsname = new GenerateStoreName();

                FileInfo fInfo = new FileInfo(sFilepath);
                try
                {
                    string query = "";
                    // DB_Type 0 builds a plain string literal; any other type prefixes it with N
                    // so non-ASCII paths compare as Unicode. In both cases single quotes in the
                    // path are doubled, so a path like C:\a'b becomes 'C:\a''b'.
                    if (DBConn.DB_Type == 0)
                    {
                        // TOP 1 with ORDER BY CatalogID DESC returns only the newest matching
                        // catalog row for this set and file.
                        query = "SELECT TOP 1 * FROM [Patch] WHERE CatalogID > 0 AND SetNameID = " + BackupSet_Info.SetNameID + " " +
                            "AND CatalogID > 0 AND [FileName] = '" + fInfo.FullName.Replace("'", "''") + "' ORDER BY CatalogID DESC";
                    }
                    else
                    {
                        query = "SELECT TOP 1 * FROM [Patch] WHERE CatalogID > 0 AND SetNameID = " + BackupSet_Info.SetNameID + " " +
                            "AND CatalogID > 0 AND [FileName] = N'" + fInfo.FullName.Replace("'", "''") + "' ORDER BY CatalogID DESC";
                    }
                    log.WriteLog("QUERY - " + query, LOG3, SESSION_LOG, "S");
                    DataTable dt = new DataTable();
                    dt = RBScanningDAL.get_Data(query, "Patch");
                    if (dt != null)
                    {
                        // With no matching row, count and last_Base_Patchname keep their initial
                        // values and the file is handled as new.
                        if (dt.Rows.Count > 0)
                        {
                            count = Convert.ToInt64(dt.Rows[0]["CatalogID"] ?? "0");
                            last_Base_Patchname = Convert.ToString(dt.Rows[0]["BasePatchName"] ?? "");
                        }
                    }
                    try
                    {
                        dt.Dispose();
                    }
                    catch (Exception exx)
                    {
                        // The same three message checks appear in every catch block of this file.
                        // Only errors whose text contains one of these phrases are stored in
                        // sScan_DBError and reported to the session info. Any other error here is
                        // ignored.
                        if (exx.Message.ToString().ToLower().Contains("system resource exceeded") || exx.Message.ToString().ToLower().Contains("unspecified error") || exx.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = exx.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failed lookup is only logged; the copy below still runs and treats the
                    // file as having no earlier catalog row.
                    log.WriteLog(e.Message.ToString() ?? "", LOG0, BACKUP_LOG, "S");
                }
                try
                {
                    // The name comes from the file's full path, the set's next extension and the
                    // file length. It is also the path of the copy relative to DRATEREL_TEMPPATH.
                    sBaseFileName = gsname.GenBaseFileName(fInfo.FullName, BackupSet_Info.Next_Extension, fInfo.Length, false);
                    // Each folder is created only if missing and then checked again, so the copy
                    // is tried only when the folder really exists.
                    if (Directory.Exists(DRATEREL_TEMPPATH) == false)
                        Directory.CreateDirectory(DRATEREL_TEMPPATH);
                    if (Directory.Exists(DRATEREL_TEMPPATH))
                    {
                        if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_Extension) == false)
                            Directory.CreateDirectory(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_Extension);
                        if (Directory.Exists(AppendBS(DRATEREL_TEMPPATH) + BackupSet_Info.Next_Extension))
                        {
                            // The final true overwrites a leftover copy with the same name. The
                            // one-second sleep gives the copy time to show up before the existence
                            // check below.
                            Delimon.Win32.IO.File.Copy(fInfo.FullName, AppendBS(DRATEREL_TEMPPATH) + sBaseFileName, true);
                            Thread.Sleep(1000);
                        }
                    }
                    // Polls once a second until the copied base file can be seen; the method does
                    // not go on to the catalog step before then.
                    while (File.Exists(AppendBS(DRATEREL_TEMPPATH) + sBaseFileName) == false)
                    {
                        log.WriteLog("Copying base(wait)..." + AppendBS(DRATEREL_TEMPPATH) + sBaseFileName, LOG3, SESSION_LOG, "S");
                        Thread.Sleep(1000);
                    }
                    // The patch entry is written only when Append_Catalog_SS_Plugin reports a
                    // positive result for this file and base name.
                    if (Append_Catalog_SS_Plugin(sFilepath, sBaseFileName) > 0 && string.IsNullOrEmpty(sBaseFileName) == false)
                    {
                        // The new record starts with no patches (PatchCount 0, PatchStatus 0), no
                        // LP path, and the base name just created.
                        objBitBkup = new DrateRel();
                        objBitBkup.FileName = sFilepath;
                        objBitBkup.LPathID = 0;
                        objBitBkup.LPFileName = "";
                        objBitBkup.BasePatchName = sBaseFileName;
                        objBitBkup.PatchCount = 0;
                        objBitBkup.PatchStatus = 0;
                        objBitBkup.Last_BasePatchName = last_Base_Patchname;

                        // count above 0 means the file already had a catalog row in this set.
                        if (count > 0)
                        {
                            set_Patch_Entry(objBitBkup, 2); //Send as incomplete and later call BaseComplete...
                        }
                        else
                        {
                            set_Patch_Entry(objBitBkup, 0);
                        }
                    }

                    // The source is deleted whether or not a catalog entry was written. A failed
                    // delete is logged and does not stop the method.
                    try
                    {
                        if (File.Exists(sFilepath))
                        {
                            File.Delete(sFilepath);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }

                        log.WriteLog("Unable to delete file - " + sFilepath + " Excp - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                    }
                }
                catch (Exception e)
                {
                    if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                    {
                        sScan_DBError = e.Message.ToString();
                        WriteBackupErrorinSessioninfo(sScan_DBError);
                    }
                    log.WriteLog("Excp(Process_SystemState_DrateRel) - " + e.Message.ToString(), LOG3, SESSION_LOG, "S");
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(Process_SystemState_DrateRel) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }


        /// <summary>
        /// Loads this set's plugin rows and backs them up one by one, dispatching on FileExt. When
        /// the first pass leaves rows in dtRetryPlugins, the outer while loop runs a second pass
        /// over only those rows. It always stops after that second pass. At the end, a cancel
        /// status calls CancelBackup and a reached session quota is logged.
        /// </summary>
        private void get_Included_Plugins()
        {
            try
            {
                // Only rows with Status 2 in FilePath 'ADDED_PLUGINS' with one of the listed
                // extensions are read. '.rbexag' is excluded here, so the Exchange mailbox branch
                // below only sees such rows when they reach dtPlugins some other way. The order is
                // by FilePath, FileName, then Type.
                string query = "SELECT ID, FilePath, FileName, FileExt, Type FROM BackupSet WHERE Status = 2 AND SetNameID = " + BackupSet_Info.SetNameID + " AND FilePath = 'ADDED_PLUGINS' " +
                    "AND FileExt <> '.rbexag' AND (FileExt = '.rbsql' OR FileExt = '.rbss' OR FileExt = '.vhd' OR FileExt = '.vmx' OR FileExt = '.vhdx' OR FileExt = '.rbexvss' " +
                " OR FileExt = '.mysql' OR FileExt = '.tar' OR FileExt = '.psql' OR FileExt = '.pgsql')  ORDER BY FilePath, FileName, Type";
                dtPlugins = RBScanningDAL.get_Data(query, "Plugins");
                log.WriteLog("get_Included_Plugins(Query) - " + query, LOG3, SESSION_LOG, "S");
                if (dtPlugins != null)
                {
                    if (dtPlugins.Rows.Count > 0)
                        log.WriteLog("Plugins Count - " + dtPlugins.Rows.Count, LOG3, SESSION_LOG, "S");
                }

                // Clone copies only the columns, so rows imported for retry get the same schema as
                // the plugin table.
                dtRetryPlugins = dtPlugins.Clone();
                AddExchangeFilestoBackupSet();

                if (dtPlugins != null)
                {
                    if (dtPlugins.Rows.Count > 0)
                    {
                        log.WriteLog("Process Included plug-in files...", LOG3, SESSION_LOG, "S");
                        log.WriteLog("IsSQLTempDatabase(get_Included_Plugins) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
                        try
                        {
                            // False marks the first pass. It is set to true only when a retry pass
                            // is started, and that is what ends the while loop afterwards.
                            RetryPluginBackup = false;

                            while (true)
                            {
                                string basename = "";
                                ExchLastInstance = DateTime.Now;
                                //Actual backup...
                                for (int i = 0; i < dtPlugins.Rows.Count; i++)
                                {
                                    // While paused, stepping i back cancels the loop's i++, so the
                                    // same row is checked again without being processed.
                                    if (sBackupProgressStatus.ToLower() == "pause")
                                    {
                                        i = i - 1;
                                    }
                                    else
                                    {
                                        // Setting i to the row count ends the for loop at once, so
                                        // no more rows are processed in this pass.
                                        if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                        {
                                            i = dtPlugins.Rows.Count;
                                        }
                                        else
                                        {
                                            if (Convert.ToString(dtPlugins.Rows[i]["FilePath"]) == "ADDED_PLUGINS")
                                            {
                                                basename = Convert.ToString(dtPlugins.Rows[i]["FileName"]);
                                                // '.rbss' (System State) is a separate if, not
                                                // part of the chain below.
                                                if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".rbss")
                                                {
                                                    IsPluginBackup = true;
                                                    Process_SystemState_Plugin_Files(basename);
                                                }
                                                // The SQL-type branches set PluginBackup.HOLD_PREP
                                                // for the whole time the handler runs. There is a 4
                                                // s pause before the handler and 3 s after it, and
                                                // the flag is cleared only when the handler returns
                                                // normally.
                                                if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".rbsql")
                                                {
                                                    IsSQLPluginFileExists = true;
                                                    PluginBackup.HOLD_PREP = true;
                                                    Thread.Sleep(4000);
                                                    Process_SQL_Plugin_Files(basename);
                                                    Thread.Sleep(3000);
                                                    PluginBackup.HOLD_PREP = false;
                                                }
                                                else if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".tar" || Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".psql" || Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".pgsql")
                                                {
                                                    IsPSQLPluginFileExists = true;
                                                    PluginBackup.HOLD_PREP = true;
                                                    Thread.Sleep(4000);
                                                    Process_Other_SQL_Plugins(basename, false);
                                                    Thread.Sleep(3000);
                                                    PluginBackup.HOLD_PREP = false;
                                                }
                                                else if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".mysql")
                                                {
                                                    log.WriteLog("Start(InclPlug(mysql))", LOG0, SESSION_LOG, "S");
                                                    IsMySQLPluginFileExists = true;
                                                    PluginBackup.HOLD_PREP = true;
                                                    Thread.Sleep(4000);
                                                    Process_Other_SQL_Plugins(basename, true);
                                                    Thread.Sleep(3000);
                                                    PluginBackup.HOLD_PREP = false;

                                                    log.WriteLog("End(InclPlug(mysql))", LOG0, SESSION_LOG, "S");
                                                }
                                                else if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".vhd")
                                                {
                                                    // Each '.vhd' row adds one to the scanned BMR count
                                                    // before Process_BMR_Files is called.
                                                    Thread.Sleep(3000);
                                                    Counter.BMR_Files_Scanned += 1;
                                                    Process_BMR_Files(basename);
                                                }
                                                else if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".rbexag")
                                                {
                                                    // The view counts all '.rbexag' rows in the current
                                                    // dtPlugins. The count is kept only on the first
                                                    // pass, so during a retry ExchFileCount still holds
                                                    // the original total and not the smaller retry
                                                    // count.
                                                    dvExch = new DataView(dtPlugins);
                                                    dvExch.RowFilter = "FileExt='.rbexag'";
                                                    if (RetryPluginBackup == false)
                                                    {
                                                        ExchFileCount = dvExch.Count;
                                                    }
                                                    Process_ExchangeServer_Mailboxes(basename);
                                                    try
                                                    {
                                                        // When the mailbox backup did not succeed, the loop
                                                        // finds the row at position i by counting with j and
                                                        // copies it into dtRetryPlugins. Only that single
                                                        // row is added, and only once.
                                                        if (bExchSuccessBackup == false)
                                                        {
                                                            int j = 0;
                                                            foreach (DataRow drRetryPlugins in dtPlugins.Rows)
                                                            {
                                                                if (j == i)
                                                                {
                                                                    log.WriteLog("bExchSuccessBackup - " + bExchSuccessBackup, LOG3, BACKUP_LOG, "S");
                                                                    log.WriteLog("drRetryPlugins.ItemArray[0].ToString() - " + drRetryPlugins.ItemArray[0].ToString(), LOG3, BACKUP_LOG, "S");
                                                                    log.WriteLog("dtPlugins.Rows[i]['ID'].ToString() - " + i.ToString() + " - " + dtPlugins.Rows[i]["ID"], LOG3, BACKUP_LOG, "S");
                                                                    dtRetryPlugins.ImportRow(drRetryPlugins);
                                                                    log.WriteLog("dtRetryPlugins.Rows.Count.ToString() - " + dtRetryPlugins.Rows.Count.ToString(), LOG3, BACKUP_LOG, "S");
                                                                }
                                                                j++;
                                                            }
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                                        {
                                                            sScan_DBError = ex.Message.ToString();
                                                            WriteBackupErrorinSessioninfo(sScan_DBError);
                                                        }
                                                        log.WriteLog("Excp(get_Included_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                                    }
                                                }
                                                else if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".vmx")
                                                {
                                                    // Each row of this type recounts the matching rows
                                                    // in the current table before its handler runs. The
                                                    // same pattern is used for '.vhdx' and '.rbexvss'
                                                    // below.
                                                    dvVMWare = new DataView(dtPlugins);
                                                    dvVMWare.RowFilter = "FileExt='.vmx'";
                                                    VMWareFileCount = dvVMWare.Count;
                                                    Process_VMware(basename);
                                                }
                                                else if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".vhdx")
                                                {
                                                    dvHyperv = new DataView(dtPlugins);
                                                    dvHyperv.RowFilter = "FileExt='.vhdx'";
                                                    HypervFileCount = dvHyperv.Count;
                                                    Process_Hyperv(basename);
                                                }
                                                else if (Convert.ToString(dtPlugins.Rows[i]["FileExt"]) == ".rbexvss")
                                                {
                                                    dvExchVss = new DataView(dtPlugins);
                                                    dvExchVss.RowFilter = "FileExt='.rbexvss'";
                                                    ExchVssFileCount = dvExchVss.Count;
                                                    Process_ExchangeServer_DatabaseLevel(basename);
                                                }
                                            }
                                        }
                                    }
                                }
                                // After the first pass, any collected rows become the new
                                // dtPlugins and the retry flags are set. Example: 5 rows where 2
                                // mailbox rows fail gives a second pass over just those 2. With
                                // nothing collected, or after the second pass, the loop ends.
                                if (RetryPluginBackup == false)
                                {
                                    if (dtRetryPlugins != null)
                                    {
                                        if (dtRetryPlugins.Rows.Count > 0)
                                        {
                                            dtPlugins = dtRetryPlugins.Copy();
                                            // A fresh empty table takes the place of the retry
                                            // list. Because RetryPluginBackup is now true, no more
                                            // rows are collected into a further pass.
                                            dtRetryPlugins = null;
                                            dtRetryPlugins = new DataTable();
                                            log.WriteLog("dtPlugins.Rows.Count.ToString() - " + dtPlugins.Rows.Count.ToString(), LOG3, BACKUP_LOG, "S");
                                            RetryPluginBackup = true;
                                            RetryExchPluginBackup = true;
                                            log.WriteLog("Retrying failed mailboxes...", LOG0, BACKUP_LOG, "S");
                                        }
                                        else
                                            break;
                                    }
                                    else
                                        break;
                                }
                                else
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                            {
                                sScan_DBError = e.Message.ToString();
                                WriteBackupErrorinSessioninfo(sScan_DBError);
                            }
                            log.WriteLog("Excp(get_Included_Plugins) - " + e.Message.ToString(), LOG3, SESSION_LOG, "S");
                        }
                    }
                }

                // Checked even when there were no plugin rows, so a cancel requested earlier is
                // still finished here.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    log.WriteLog("Backup cancelled.", LOG0, BACKUP_LOG, "S");
                    CancelBackup();
                }
                // Only logged here; the flag is set elsewhere and does not change the flow of this
                // method.
                if (bSessionQuotaLimitReached == true)
                {
                    log.WriteLog("Backup completed - Session quota limit reached.", LOG0, BACKUP_LOG, "S");
                }
            }
            catch (Exception e)
            {
                if (e.Message.ToString().ToLower().Contains("system resource exceeded") || e.Message.ToString().ToLower().Contains("unspecified error") || e.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = e.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }

                log.WriteLog("Excp(get_Included_Plugins) - " + e.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }


        /// <summary>
        /// Backs up one BMR image file. It returns early if the backup has been cancelled, and
        /// records the audit entry if that has not been done yet. It clears the BMR INI status and
        /// progress, both in the file and in the BMR_Info object, then marks the run as Full.
        /// Finally it prepares either the SQL temp table or the transaction database before calling
        /// Backup_BMRFiles.
        /// </summary>
        private void Process_BMR_Files(string sFilepath)
        {
            // The object is local, so the INI path and the cleared status values belong to this
            // call only.
            BMR_Info BMR_Info = new BMR_Info();
            try
            {
                log.WriteLog("Calling(Process_BMR_Files) - " + sFilepath, LOG3, SESSION_LOG, "S");

                // Checked before any audit or INI change, so a cancelled run leaves the BMR INI as
                // it was.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    return;
                }
                if (bSetAudit == false)
                {
                    //A new entry will also be inserted in SESSIONAUDIT table...
                    set_Backup_Audit();
                }

                // With no INI file only a message is logged, and the backup still goes ahead.
                if (File.Exists(BMR_Info.BMR_INIPath))
                {
                    log.WriteLog("PBF 1 ", LOG0, DEBUG_LOG, "S");
                    INIFile BASEINI = new INIFile(BMR_Info.BMR_INIPath);
                    BASEINI.IniWriteValue("BMR", "Status", "");
                    BASEINI.IniWriteValue("BMR", "Progress", "");
                    BMR_Info.BMR_INIStatus = "";
                    BMR_Info.BMR_INIProgress = "";
                    log.WriteLog("PBF 2 ", LOG0, DEBUG_LOG, "S");
                }
                else
                {
                    log.WriteLog("File not exists - " + BMR_Info.BMR_INIPath, LOG0, BACKUP_LOG, "");
                }
                log.WriteLog("PBF 3 ", LOG0, DEBUG_LOG, "S");
                // Both the folder and the backup type are set to "Full" every time, so BMR images
                // are not backed up as differential or incremental here.
                BackupSet_Info.PL_Dep_Folder = "Full";
                BackupSet_Info.PL_Bkup_Type = "Full";
                // IsSQLTempDatabase decides which working store is prepared. Backup_BMRFiles is
                // called with the same path in both branches, always after that store is ready.
                if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                {
                    Add_SQL_TempDB_Table();
                    Backup_BMRFiles(sFilepath);
                }
                else
                {
                    gen_Trans_DB();
                    Backup_BMRFiles(sFilepath);
                }
            }
            catch (Exception e)
            {
                // Any failure is only logged, so the plugin loop in get_Included_Plugins goes on
                // to the next row.
                log.WriteLog("Error(Process_BMR_Plugin_Files) - " + e.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
        #endregion
    }
}
