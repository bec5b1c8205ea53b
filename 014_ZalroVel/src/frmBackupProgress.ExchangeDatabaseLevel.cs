/*
 * Runs the database-level Exchange backup for the progress form and supports it with status
 * polling. Process_ExchangeServer_DatabaseLevel asks getPluginBackupType for Full or Differential.
 * That method consults IsForceFull, the catalog and registry thresholds. It then drives one of two
 * VSS client objects while pumping UI messages, zips the client's working folder and appends the
 * zip to the catalog. OnWatcherStatus and OnStatusCheck are timer handlers sharing intWatcherCNT,
 * intWatcherTimerCNT, strFileStatus and strExchBackupStatus. The first counts ticks and forces a
 * Completed state after enough of them. The second reacts to Completed by reading a status INI
 * file and switching the timers and the file watcher on or off.
 */
using Microsoft.Experimental.IO;
using Microsoft.Win32;
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using Xceed.Zip;
using VssLibrary;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Timer handler that turns the shared status fields into timer and watcher settings.
        /// Completed can come from the idle counter reaching 30 here, or from OnWatcherStatus after
        /// 300 ticks. Otherwise a pending strFileStatus, if any, replaces the current status. Only
        /// a Completed status leads to reading the status INI file, whose Mailbox/Status value
        /// decides whether polling goes on or stops.
        /// </summary>
        private void OnStatusCheck(Object source, ElapsedEventArgs e)
        {
            try
            {
                // Thirty ticks counted without a newly delivered status are treated as completion.
                // The watcher timer stops, and both counters and the pending status are cleared.
                // Clearing strFileStatus here keeps the next block from overwriting the Completed
                // value on this tick.
                if (Convert.ToInt32(intWatcherCNT) >= 30)
                {
                    strExchBackupStatus = "Completed";
                    StatusCheckWatcherTimer.Enabled = false;
                    strFileStatus = "";
                    intWatcherCNT = 0;
                    intWatcherTimerCNT = 0;
                }
                // A status delivered through strFileStatus is consumed once: it becomes the
                // current status, is cleared, and restarts the idle count. This way the 30-tick
                // limit is measured from the last delivered status.
                if (!string.IsNullOrEmpty(strFileStatus))
                {
                    strExchBackupStatus = strFileStatus;
                    strFileStatus = "";
                    intWatcherCNT = 0;
                }

                // Clearing strExchBackupStatus first means one Completed status causes a single
                // INI read; a later tick reads the file again only after the status is set to
                // Completed anew.
                if (strExchBackupStatus == "Completed")
                {
                    strExchBackupStatus = "";
                    string sStatus = "";
                    INIFile pIni = null;

                    // The status INI file is taken from the database folder when DBConn.DB_Path is
                    // set, otherwise from the folder of the executable.
                    pIni = new INIFile(string.IsNullOrEmpty(DBConn.DB_Path) ? AppendBS(Application.StartupPath) + "PSMailboxBackupStatus.ini" : AppendBS(DBConn.DB_Path) + "PSMailboxBackupStatus.ini");
                    if (pIni.path != null)
                    {
                        sStatus = pIni.IniReadValue("Mailbox", "Status", "");
                        // InProgress or Queued keeps polling alive by re-enabling the watcher
                        // timer, which the 30-tick branch above may just have turned off, and the
                        // file watcher's events.
                        if (sStatus == "InProgress" || sStatus == "Queued")
                        {
                            StatusCheckWatcherTimer.Enabled = true;
                            ExchBackupWatcher.EnableRaisingEvents = true;
                        }
                        else if (sStatus == "Completed")
                        {
                            // Completed and Failed both switch off all three: the watcher timer,
                            // the file watcher and the status-check timer; any other value leaves
                            // them as they are.
                            StatusCheckWatcherTimer.Enabled = false;
                            ExchBackupWatcher.EnableRaisingEvents = false;
                            StatusCheckTimer.Enabled = false;
                        }
                        else if (sStatus == "Failed")
                        {
                            StatusCheckTimer.Enabled = false;
                            StatusCheckWatcherTimer.Enabled = false;
                            ExchBackupWatcher.EnableRaisingEvents = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so nothing escapes the timer callback; the
                // timers keep whatever state they had reached.
                log.WriteLog("Excp(OnStatusCheck()) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Tick handler advancing both counters. intWatcherCNT is the idle count OnStatusCheck
        /// compares with 30 and resets when a status is delivered. intWatcherTimerCNT is not reset
        /// by a delivered status, so 300 ticks in total force completion even while statuses keep
        /// arriving.
        /// </summary>
        private void OnWatcherStatus(Object source, ElapsedEventArgs e)
        {
            intWatcherCNT += 1;
            intWatcherTimerCNT++;
            // Setting intWatcherCNT to 30 as well sends the next OnStatusCheck tick through its
            // 30-tick branch, so the forced completion uses the same reset path. Example: with a
            // status arriving every 20 ticks the idle count never reaches 30, yet on tick 300 this
            // branch fires.
            if (Convert.ToInt32(intWatcherTimerCNT) >= 300)
            {
                intWatcherTimerCNT = 0;
                intWatcherCNT = 30;
                strExchBackupStatus = "Completed";
                StatusCheckWatcherTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Returns the ForceFull flag of the current backup set's Schedule row; it returns false
        /// when no row is found or the query throws.
        /// </summary>
        private bool IsForceFull()
        {
            bool bForceFull = false;
            DataTable table = new DataTable();

            try
            {
                log.WriteLog("Calling IsForceFull()...", LOG3, SESSION_LOG, "S");
                // SetNameID is concatenated into the SQL text, and only the first matching row is
                // read.
                table = RBScanningDAL.get_Data("SELECT Top 1 [ForceFull] FROM [Schedule] WHERE [SetNameID] = " + BackupSet_Info.SetNameID, "ForceFull");
                if (table != null && table.Rows.Count > 0)
                {
                    bForceFull = Convert.ToBoolean(((table.Rows[0]["ForceFull"] ?? "False")));
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged, but only messages pointing to exhausted resources, an
                // unspecified error or a lock are also recorded as the session's database error.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") ||
                    ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Excp(IsForceFull()) - Ex : " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
            // Disposal is guarded on its own so a failure there passes through the same
            // database-error check and cannot change the returned flag.
            try
            {
                table.Dispose();
            }
            catch (Exception ex)
            {
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") ||
                    ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
            }
            table = null;
            return bForceFull;
        }

        /// <summary>
        /// Decides whether the Exchange database backup should be Full or Differential and returns
        /// that word. The ref strSubfolder starts as Full. For a differential it becomes the
        /// SubFolder of the newest successful full catalog entry, and strFullBackupStamp receives
        /// that entry's DependentSN. Every forced-full path returns before those assignments,
        /// leaving strSubfolder as Full and strFullBackupStamp as the caller passed it.
        /// </summary>
        private string getPluginBackupType(string strItem, long lngSetId, string strExt, ref string strSubfolder, ref string strFullBackupStamp)
        {
            string sDepFolder = "";
            string sSql = "";
            DataTable ds;

            string strDepFolder = "";
            string strDependentSN = "";
            long lngFullSize = 0;
            long lngFullID = 0;
            // Defaults used when the registry is not read or a value is missing: differentials
            // allowed, nothing forced, and zero thresholds, which switch off the count and
            // percentage checks below.
            string sAllowDiff = "True";
            string sForceFull = "False";
            int iMaxDiffCount = 0;
            int iCurrCount = 0;
            int iDiffPerct = 0;
            long lngDiffSize = 0;

            try
            {
                // Registry settings are read only for the rbexvss extension. Each value sits in
                // its own try, so an unreadable value keeps its default without skipping the
                // others.
                if (strExt == "rbexvss")
                {
                    RegistryKey regkey5 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server(VSS)", true);
                    if (regkey5 == null)
                    {
                        regkey5 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server(VSS)", true);
                    }
                    try { if (regkey5 != null) { sAllowDiff = Convert.ToString(regkey5.GetValue("AllowDifferential", "True")); } }
                    catch { }
                    try { if (regkey5 != null) { sForceFull = Convert.ToString(regkey5.GetValue("ForceFull", "False")); } }
                    catch { }
                    // DiffMaxCount and DiffPerct supply the count and percentage thresholds that
                    // are checked after the catalog lookup.
                    try { if (regkey5 != null) { iMaxDiffCount = Convert.ToInt32(regkey5.GetValue("DiffMaxCount", "0")); } }
                    catch { }
                    try { if (regkey5 != null) { iCurrCount = Convert.ToInt32(regkey5.GetValue("DiffCount", "0")); } }
                    catch { }
                    try { if (regkey5 != null) { iDiffPerct = Convert.ToInt32(regkey5.GetValue("DiffPerct", "0")); } }
                    catch { }
                    // The DiffSize read here is only a fallback; the percentage check replaces it
                    // when its catalog query returns a row.
                    try { if (regkey5 != null) { lngDiffSize = Convert.ToInt64(regkey5.GetValue("DiffSize", "0")); } }
                    catch { }
                }

                sDepFolder = "Full";
                strSubfolder = "Full";

                // A ForceFull flag in the schedule table overrides whatever the registry said.
                if (IsForceFull())
                {
                    sAllowDiff = "false";
                    sForceFull = "true";
                }

                // Lower-casing lets values such as FALSE or True match; either condition returns
                // Full before any catalog query is made.
                if (sAllowDiff.ToLower() == "false" || sForceFull.ToLower() == "true")
                {
                    return sDepFolder;
                }

                // Finds the newest successful full backup of the Exchange database for this set.
                // The two query forms differ only in whether TrfResult is compared with a number
                // (DB_Type 0) or with a quoted string.
                if (DBConn.DB_Type == 0)
                    sSql = "SELECT ID, SubFolder, DependentSN, OrigSize FROM [Catalog] WHERE Filename LIKE '%ExchangeDB.rbexvss' AND DependentFolder = 'Full' AND SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 " + "ORDER BY DateStamp Desc";
                else
                    sSql = "SELECT ID, SubFolder, DependentSN, OrigSize FROM [Catalog] WHERE Filename LIKE '%ExchangeDB.rbexvss' AND DependentFolder = 'Full' AND SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = '0' " + "ORDER BY DateStamp Desc";
                ds = new DataTable();
                ds = RBScanningDAL.get_Data(sSql, "PluginExch");
                // Only the first row, the most recent by DateStamp, is used; null columns keep
                // their defaults, so a row without an ID leaves lngFullID at 0 and skips the
                // threshold checks.
                if (ds != null && ds.Rows.Count > 0)
                {
                    if (ds.Rows[0]["SubFolder"] != System.DBNull.Value)
                        strDepFolder = Convert.ToString(ds.Rows[0]["SubFolder"]);

                    if (ds.Rows[0]["DependentSN"] != System.DBNull.Value)
                        strDependentSN = Convert.ToString(ds.Rows[0]["DependentSN"]);

                    if (ds.Rows[0]["OrigSize"] != System.DBNull.Value)
                        lngFullSize = Convert.ToInt64(ds.Rows[0]["OrigSize"]);

                    if (ds.Rows[0]["ID"] != System.DBNull.Value)
                        lngFullID = Convert.ToInt64(ds.Rows[0]["ID"]);
                }

                // The thresholds are checked only when a full backup was found; with no row,
                // strDepFolder stays empty and the method falls through to Full.
                if (lngFullID > 0)
                {
                    // Count threshold: counts successful differential entries catalogued after the
                    // full one (ID greater than the full's ID) and forces Full once that count
                    // reaches DiffMaxCount. Example: DiffMaxCount 5 with five such entries returns
                    // Full; with four the method goes on.
                    if (iMaxDiffCount > 0)
                    {
                        if (DBConn.DB_Type == 0)
                            sSql = "SELECT Count(ID) as NoOfDiffs FROM [Catalog] WHERE Filename LIKE '%ExchangeDB.rbexvss' AND DependentFolder <> 'Full' AND SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 AND ID > " + lngFullID.ToString();
                        else
                            sSql = "SELECT Count(ID) as NoOfDiffs FROM [Catalog] WHERE Filename LIKE '%ExchangeDB.rbexvss' AND DependentFolder <> 'Full' AND SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = '0' AND ID > '" + lngFullID.ToString() + "'";
                        DataTable dsTmp = new DataTable();
                        dsTmp = RBScanningDAL.get_Data(sSql, "ExchDiffBack");
                        if (dsTmp != null && dsTmp.Rows.Count > 0)
                        {
                            // A null count is treated as 0.
                            if (Convert.ToInt32((dsTmp.Rows[0]["NoofDiffs"] == System.DBNull.Value ? 0 : Convert.ToInt32(dsTmp.Rows[0]["NoofDiffs"]))) >= iMaxDiffCount)
                            {
                                try
                                {
                                    // AllowDifferential is written under the SQL Server plugin
                                    // key: False when the count limit is reached, True in the else
                                    // branch; registry errors are ignored.
                                    RegistryKey regkey4 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    if (regkey4 == null)
                                    {
                                        regkey4 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    }
                                    if (regkey4 != null)
                                    { regkey4.SetValue("AllowDifferential", "False"); }
                                }
                                catch { }
                                log.WriteLog("Number of differential backups has reached the threshold limit = " + iMaxDiffCount + ". Force full backup.", LOG0, BACKUP_LOG, "S");
                                return sDepFolder;
                            }
                            else
                            {
                                try
                                {
                                    RegistryKey regkey3 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    if (regkey3 == null)
                                    {
                                        regkey3 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    }
                                    if (regkey3 != null)
                                    { regkey3.SetValue("AllowDifferential", "True"); }
                                }
                                catch { }
                            }
                        }
                    }
                    //change enable and disable  --PERCENTAGE
                    if (iDiffPerct > 0)
                    {
                        // Uses OrigSize from the first row of the grouped result for later
                        // differential entries as the differential size. When no row comes back,
                        // the registry DiffSize stays in effect.
                        if (DBConn.DB_Type == 0)
                            sSql = "SELECT Max(ID) AS MaxID, OrigSize FROM [Catalog] WHERE Filename LIKE '%ExchangeDB.rbexvss' AND DependentFolder <> 'Full' " +
                                "AND SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0 and ID > " + lngFullID.ToString() + " GROUP BY OrigSize";
                        else
                            sSql = "SELECT Max(ID) AS MaxID, OrigSize FROM [Catalog] WHERE Filename LIKE '%ExchangeDB.rbexvss' AND DependentFolder <> 'Full' " +
                                "AND SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = '0' and ID > '" + lngFullID.ToString() + "' GROUP BY OrigSize";
                        DataTable dsTmp = new DataTable();
                        dsTmp = RBScanningDAL.get_Data(sSql, "ExchDiffPerct");
                        if (dsTmp != null && dsTmp.Rows.Count > 0)
                        {
                            lngDiffSize = Convert.ToInt64(dsTmp.Rows[0]["OrigSize"] == System.DBNull.Value ? 0 : Convert.ToInt64(dsTmp.Rows[0]["OrigSize"]));
                        }
                        // All three values must be positive; a zero full size would otherwise
                        // divide by zero below.
                        if (iDiffPerct > 0 && lngFullSize > 0 && lngDiffSize > 0)
                        {
                            // The left side is the differential size as a whole-number percentage
                            // of the full size, computed with integer division. Example: full 1000
                            // and differential 300 give 700 * 100 / 1000 = 70 and 100 - 70 = 30,
                            // so a DiffPerct of 25 forces Full while 40 lets the differential
                            // proceed.
                            if ((100 - ((lngFullSize - lngDiffSize) * 100 / lngFullSize)) >= iDiffPerct)
                            {
                                try
                                {
                                    RegistryKey regkey2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    if (regkey2 == null)
                                    {
                                        regkey2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    }
                                    if (regkey2 != null)
                                    { regkey2.SetValue("AllowDifferential", "False"); }
                                }
                                catch { }
                                log.WriteLog("Differential size has reached the threshold percentage = " + iDiffPerct + ". Force full backup.", LOG0, BACKUP_LOG, "S");
                                return sDepFolder;
                            }
                            else
                            {
                                try
                                {
                                    RegistryKey regkey2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    if (regkey2 == null)
                                    {
                                        regkey2 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\SQL Server", true);
                                    }
                                    if (regkey2 != null)
                                    { regkey2.SetValue("AllowDifferential", "True"); }
                                }
                                catch { }
                            }
                        }
                    }
                }

                // Differential is chosen only when the newest full entry has a non-empty
                // SubFolder. That folder and its DependentSN are handed back through the ref
                // parameters.
                if (strDepFolder != "")
                {
                    strSubfolder = strDepFolder;
                    sDepFolder = "Differential";
                    strFullBackupStamp = strDependentSN;
                }
            }
            catch (Exception ex)
            {
                // On an exception the parameters and current ref values are logged, and the type
                // decided so far is returned, which is Full unless the final assignment already
                // ran.
                log.WriteLog("Excp(getPluginBackupType()) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("getPluginBackupType() => strItem : " + strItem.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("getPluginBackupType() => lngSetId : " + lngSetId.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("getPluginBackupType() => strExt : " + strExt.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("getPluginBackupType() => sDepFolder : " + strSubfolder.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("getPluginBackupType() => strFullBackupStamp : " + strFullBackupStamp.ToString(), LOG0, BACKUP_LOG, "S");
            }

            return sDepFolder;
        }

        /// <summary>
        /// Backs up the Exchange database-level item. It clears old output, chooses Full or
        /// Differential, runs a VSS client while pumping UI messages and watching for cancel, zips
        /// the client's working folder and appends the zip to the catalog. The while loop runs
        /// once, or a second time when a differential fails its differential check and is retried
        /// as Full. Failures raise IncrementExchVssExcpCount and Counter.Scan_ExcpCount rather than
        /// throwing.
        /// </summary>
        private void Process_ExchangeServer_DatabaseLevel(string sFilepath)
        {
            try
            {
                // Logs the IsSQLTempDatabase setting, which later picks the catalog append method.
                log.WriteLog("IsSQLTempDatabase(Process_ExchangeServer_DatabaseLevel) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
                // A cancel requested before the work starts returns without touching any file.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    return;
                }
                //Exchange Server(VSS)\ExchangeDB.rbexvss => ExchangeDB.rbexvss
                string[] sSplitFilePath = sFilepath.Split(new string[] { "\\Exchange Server(VSS)\\" }, StringSplitOptions.None);
                // Split never returns null and yields a single element when the marker is absent,
                // in which case the default name is used. When the marker appears more than once,
                // only the text between the first and second occurrence is taken.
                if (sSplitFilePath != null && sSplitFilePath.Length > 0)
                {
                    if (sSplitFilePath.Length == 1)
                    {
                        sExchFileName = "ExchangeDB.rbexvss";
                    }
                    else
                    {
                        sExchFileName = sSplitFilePath[1].ToString();
                    }
                }
                // The incoming path is replaced: the zip is written under the temp folder's
                // Exchange Server(VSS) subfolder with the name derived above.
                sFilepath = AppendBS(Preferences.TempPath) + AppendBS("Exchange Server(VSS)") + sExchFileName;
                string sExt = "rbexvss";
                string sItem = "ExchangeDB";
                string sActualItem = "Exchange Server-Database Level";
                string sComp = "";
                string strWriterID = "";
                string strBackupType = "";
                string strSubfolder = "";
                string strFullBackupStamp = "";
                bool bCallClient64 = false;

                try
                {
                    // A zip left behind under the default ExchangeDB name is removed first; a
                    // failure to delete it is ignored.
                    if (File.Exists(AppendBS(Preferences.TempPath) + AppendBS("Exchange Server(VSS)") + sItem + "." + sExt))
                    {
                        File.Delete(AppendBS(Preferences.TempPath) + AppendBS("Exchange Server(VSS)") + sItem + "." + sExt);
                    }
                }
                catch { }

                // Holds the result code of the zip call; the code below treats 0 as success.
                XceedZipLib.xcdError IncrExchVssExcpCount;

                // IncrComponent and WriterID from the Exchange Server(VSS) plugin key are passed
                // to the VSS client; a missing key or value leaves them empty.
                RegistryKey regkey3 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server(VSS)", true);
                if (regkey3 == null)
                {
                    regkey3 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server(VSS)", true);
                }
                try { if (regkey3 != null) { sComp = Convert.ToString(regkey3.GetValue("IncrComponent", "")); } }
                catch { }
                try { if (regkey3 != null) { strWriterID = Convert.ToString(regkey3.GetValue("WriterID", "")); } }
                catch { }
                // Working folder the VSS client writes into and that is zipped afterwards.
                string strTempFolder = AppendBS(Preferences.TempPath) + AppendBS("Exchange Server(VSS)") + AppendBS("Exch");

                // Second cancel check, made before getPluginBackupType queries the catalog.
                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                {
                    return;
                }
                // The backup type is decided once here; inside the loop only a failed differential
                // check changes it.
                strBackupType = getPluginBackupType(sItem, BackupSet_Info.SetNameID, sExt, ref strSubfolder, ref strFullBackupStamp);

                while (true)
                {
                    try //delete the files
                    {
                        // Each pass starts from an empty working folder, so files from an earlier
                        // run or a failed pass are not zipped along with this one; errors are
                        // ignored.
                        string[] filePaths = Directory.GetFiles(strTempFolder, "*.*", SearchOption.AllDirectories);
                        if (filePaths != null && filePaths.Length > 0)
                        {
                            foreach (string fileName in filePaths)
                            {
                                File.Delete(fileName);
                            }
                        }
                    }
                    catch { }

                    try { Directory.Delete(strTempFolder, true); }
                    catch { }

                    // On a retry after a failed differential this also turns the subfolder taken
                    // from the earlier full entry back into Full.
                    if (strBackupType == "Full")
                        strSubfolder = "Full"; //only for full backup, so set the initial folder name

                    // The Exchange Server key is looked up in the native registry view first, then
                    // under Wow6432Node; without it neither client is started on this pass.
                    RegistryKey regkey4 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server", true);
                    if (regkey4 == null)
                    {
                        regkey4 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Plugins\\Exchange Server", true);
                    }
                    //Extra exchTmp folder is created to mount Exchange DB while backup.
                    string exchTempPath = "";
                    if (!(Preferences.TempPath.EndsWith("\\")))
                    {
                        exchTempPath = AppendBS(Preferences.TempPath) + "VSS";
                    }
                    else
                    {
                        exchTempPath = Preferences.TempPath + "VSS";
                    }
                    if (!(Directory.Exists(exchTempPath)))
                    {
                        Directory.CreateDirectory(exchTempPath);
                    }
                    if (regkey4 != null)
                    {
                        // The 64Bit registry value, or a running Exchange Backup Agent service,
                        // selects the RemoteExchClient client in vssLib64; otherwise the Session
                        // object in vssLib is used. bCallClient64 records that choice for the
                        // result handling after the wait.
                        RKey.Is64Bit = Convert.ToBoolean(regkey4.GetValue("64Bit", "False"));
                        if ((RKey.Is64Bit == true) || (isServiceRunning("Exchange Backup Agent")))
                        {
                            bCallClient64 = true;
                            // The client objects are fields created on first use and kept.
                            // PerformBackup is skipped when the kept object already reports
                            // BackupSuccess, so its earlier result and stamp are used again.
                            if (vssLib64 == null)
                            {
                                vssLib64 = new RemoteExchClient.VssClient();
                            }
                            if (vssLib64.BackupSuccess == false)
                            {
                                vssLib64.PerformBackup(strTempFolder, strBackupType, strWriterID, exchTempPath, sComp, strFullBackupStamp);
                            }
                            // DoEvents around the sleeps keeps the form processing messages while
                            // this thread blocks; a two-second pause precedes the first check of
                            // isBackupRunning.
                            Application.DoEvents();
                            Thread.Sleep(2000);
                            Application.DoEvents();
                            // Polls every half second until the client stops running. A cancel
                            // stops the client, logs it and leaves the method without zipping or
                            // clearing the working folder; the next pass clears it at its start.
                            // Otherwise the status label is refreshed, using the culture INI text
                            // unless the culture is English US.
                            while (vssLib64.isBackupRunning)
                            {
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();
                                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                {
                                    vssLib64.CancelBackup();
                                    log.WriteLog(sActualItem + " backup did not complete successfully because backup was cancelled.", LOG0, BACKUP_LOG, "S");
                                    return;
                                }
                                if (RKey.strCulture != "English US")
                                {
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup18", "Processing") + " " + sActualItem;
                                }
                                else
                                {
                                    StatuslblBackup.Text = "Processing " + sActualItem;
                                }
                            }
                        }
                        else
                        {
                            bCallClient64 = false;
                            // Same start, wait and cancel flow as the branch above, using the
                            // Session client instead.
                            if (vssLib == null)
                            {
                                vssLib = new Session();
                            }
                            if (vssLib.BackupSuccess == false)
                            {
                                vssLib.PerformBackup(strTempFolder, strBackupType, strWriterID, exchTempPath, sComp, strFullBackupStamp);
                            }
                            Application.DoEvents();
                            Thread.Sleep(2000);
                            Application.DoEvents();
                            while (vssLib.isBackupRunning)
                            {
                                Application.DoEvents();
                                Thread.Sleep(500);
                                Application.DoEvents();
                                if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                {
                                    vssLib.CancelBackup();
                                    log.WriteLog(sActualItem + " backup did not complete successfully because backup was cancelled.", LOG0, BACKUP_LOG, "S");
                                    return;
                                }

                                if (RKey.strCulture != "English US")
                                    StatuslblBackup.Text = ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup18", "Processing") + " " + sActualItem;
                                else
                                    StatuslblBackup.Text = "Processing " + sActualItem;
                            }
                        }
                    }

                    // Result handling for the RemoteExchClient client. On failure the log says
                    // whether only the integrity check failed. A failed differential check on a
                    // non-full backup retries the pass as Full; any other failure counts one
                    // exception, clears the working folder and ends the loop.
                    if (bCallClient64)
                    {
                        if (vssLib64.BackupSuccess == false)
                        {
                            if (vssLib64.IntegrityCheckFailed)
                                log.WriteLog("Backup succeeded, but integrity check failed. Error: " + vssLib64.GetSessionError() + " in VSS plugin backup", LOG0, BACKUP_LOG, "S");
                            else
                                log.WriteLog("Error(" + vssLib64.GetSessionError() + ") in VSS plugin backup", LOG0, BACKUP_LOG, "S");

                            // Example: a Differential whose differential check fails sets
                            // strBackupType to Full and continues; on the second pass the type is
                            // full, so another failure ends in the counting branch instead of
                            // looping again.
                            if ((strBackupType.ToLower() != "full") && (vssLib64.DifferentialCheckFailed))
                            {
                                log.WriteLog("Retry full backup...", LOG0, BACKUP_LOG, "S");
                                strBackupType = "Full";
                                continue; // Loop back to the start of the "while (true)"
                            }
                            else
                            {
                                IncrementExchVssExcpCount++;
                                Counter.Scan_ExcpCount++;
                                try //delete the files
                                {
                                    string[] filePaths1 = Directory.GetFiles(strTempFolder, "*.*", SearchOption.AllDirectories);
                                    if (filePaths1 != null && filePaths1.Length > 0)
                                    {
                                        foreach (string fileName in filePaths1)
                                        {
                                            File.Delete(fileName);
                                        }
                                    }
                                }
                                catch { }
                                try { Directory.Delete(strTempFolder, true); }
                                catch { }

                                break;
                            }
                        }

                        //the backup succeeded
                        strFullBackupStamp = vssLib64.FullBackupStamp;

                        //Create Zip here
                        if (Directory.Exists(strTempFolder))
                        {
                            // After success, the client's FullBackupStamp replaces the one from
                            // getPluginBackupType before it reaches the catalog. The working
                            // folder is zipped with its subfolders into sFilepath, and the
                            // preferences temp path serves as the zip library's temp folder.
                            StatusMessage_For_PluginBackup = "Creating zip for " + sActualItem + " backup";
                            log.WriteLog("Processing zip file..", LOG3, SESSION_LOG, "S");
                            XceedZipLib.XceedZip xceedZiplib = new XceedZipLib.XceedZip();
                            xceedZiplib.License("YOUR-XCEED-LICENSE-KEY");
                            xceedZiplib.ProcessSubfolders = true;
                            xceedZiplib.BasePath = strTempFolder;
                            xceedZiplib.FilesToProcess = "*";

                            xceedZiplib.ZipFilename = sFilepath;
                            xceedZiplib.TempFolder = Preferences.TempPath;

                            IncrExchVssExcpCount = xceedZiplib.Zip();
                            // A zero result with no file on disk still counts as an exception.
                            // With the file present, the item counts as prepared and its times and
                            // length are read. Unless LimitExceeded_Filters returns true, it is
                            // then appended to the catalog.
                            if (Convert.ToInt32(IncrExchVssExcpCount) == 0)
                            {
                                if (File.Exists(sFilepath) == false)
                                {
                                    log.WriteLog(sActualItem + " Scanning Completed, but the Resulting Zip File was not created.", LOG0, BACKUP_LOG, "S");
                                    IncrementExchVssExcpCount++;
                                    Counter.Scan_ExcpCount++;
                                }
                                else
                                {
                                    log.WriteLog(sActualItem + " Pre-processing Completed.", LOG0, BACKUP_LOG, "S");
                                    Application.DoEvents();

                                    ExchVssDonePrepare += 1;

                                    var LastWriteTime = File.GetLastWriteTime(sFilepath);
                                    var CreationTime = File.GetCreationTime(sFilepath);
                                    long lngFilelength = new System.IO.FileInfo(sFilepath).Length;
                                    string strExt = new System.IO.FileInfo(sFilepath).Extension.ToString();

                                    if (LimitExceeded_Filters(sFilepath, lngFilelength) == false)
                                    {

                                        // IsSQLTempDatabase picks which append method records the
                                        // zip together with its subfolder, full-backup stamp and
                                        // file times.
                                        if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                        {
                                            Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB(sFilepath, lngFilelength, strSubfolder, strFullBackupStamp,
                                                                                    LastWriteTime, CreationTime);
                                        }
                                        else
                                        {
                                            Append_Catalog_ExchangeServer_DatabaseLevel_Plugin(sFilepath, lngFilelength, strSubfolder, strFullBackupStamp,
                                                                                    LastWriteTime, CreationTime);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A non-zero zip result counts one exception and logs the
                                // library's description of that code.
                                IncrementExchVssExcpCount++;
                                Counter.Scan_ExcpCount++;
                                log.WriteLog("Error in creating zip files - " + sActualItem + " Backup. "
                                + xceedZiplib.GetErrorDescription(XceedZipLib.xcdValueType.xvtError, Convert.ToInt32(IncrExchVssExcpCount)).ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        // The working folder is removed whether or not the zip succeeded; the zip
                        // itself stays at sFilepath.
                        try //delete the files
                        {
                            string[] filePaths1 = Directory.GetFiles(strTempFolder, "*.*", SearchOption.AllDirectories);
                            if (filePaths1 != null && filePaths1.Length > 0)
                            {
                                foreach (string fileName in filePaths1)
                                {
                                    File.Delete(fileName);
                                }
                            }
                        }
                        catch { }
                        try { Directory.Delete(strTempFolder, true); }
                        catch { }
                    }
                    // with no Exchange Server key no client was started: the item fails as a failed backup does
                    else if (vssLib == null || vssLib.BackupSuccess == false)
                    {
                        // vssLib is null when no Session was ever created; the null-conditional
                        // call then adds an empty error text to the log. Without a client no
                        // differential check is reported, so no retry happens.
                        if (vssLib != null && vssLib.IntegrityCheckFailed)
                            log.WriteLog("Backup succeeded, but integrity check failed. Error: " + vssLib.GetSessionError() + " in VSS plugin backup", LOG0, BACKUP_LOG, "S");
                        else
                            log.WriteLog("Error(" + vssLib?.GetSessionError() + ") in VSS plugin backup", LOG0, BACKUP_LOG, "S");

                        // As in the RemoteExchClient branch, only a non-full backup whose
                        // differential check failed is retried as Full.
                        if ((strBackupType.ToLower() != "full") && (vssLib != null && vssLib.DifferentialCheckFailed))
                        {
                            log.WriteLog("Retry full backup...", LOG0, BACKUP_LOG, "S");
                            strBackupType = "Full";
                            continue; // Loop back to the start of the "while (true)"
                        }
                        else
                        {
                            IncrementExchVssExcpCount++;
                            Counter.Scan_ExcpCount++;
                            try //delete the files
                            {
                                string[] filePaths1 = Directory.GetFiles(strTempFolder, "*.*", SearchOption.AllDirectories);
                                if (filePaths1 != null && filePaths1.Length > 0)
                                {
                                    foreach (string fileName in filePaths1)
                                    {
                                        File.Delete(fileName);
                                    }
                                }
                            }
                            catch { }
                            try { Directory.Delete(strTempFolder, true); }
                            catch { }

                            break;
                        }
                    }
                    else
                    {
                        //the backup succeeded
                        strFullBackupStamp = vssLib.FullBackupStamp;

                        //Create Zip here
                        if (Directory.Exists(strTempFolder))
                        {
                            // Same zip and catalog steps as the RemoteExchClient branch, except
                            // that no temp folder is set on the zip library here.
                            StatusMessage_For_PluginBackup = "Creating zip for " + sActualItem + " backup";
                            log.WriteLog("Processing zip file..", LOG3, SESSION_LOG, "S");
                            XceedZipLib.XceedZip xceedZiplib = new XceedZipLib.XceedZip();
                            xceedZiplib.License("YOUR-XCEED-LICENSE-KEY");
                            xceedZiplib.ProcessSubfolders = true;
                            xceedZiplib.BasePath = strTempFolder;
                            xceedZiplib.FilesToProcess = "*";

                            xceedZiplib.ZipFilename = sFilepath;

                            IncrExchVssExcpCount = xceedZiplib.Zip();
                            if (Convert.ToInt32(IncrExchVssExcpCount) == 0)
                            {
                                if (File.Exists(sFilepath) == false)
                                {
                                    log.WriteLog(sActualItem + " Scanning Completed, but the Resulting Zip File was not created.", LOG0, BACKUP_LOG, "S");
                                    IncrementExchVssExcpCount++;
                                    Counter.Scan_ExcpCount++;
                                }
                                else
                                {
                                    log.WriteLog(sActualItem + " Pre-processing Completed.", LOG0, BACKUP_LOG, "S");
                                    Application.DoEvents();

                                    ExchVssDonePrepare += 1;

                                    var LastWriteTime = File.GetLastWriteTime(sFilepath);
                                    var CreationTime = File.GetCreationTime(sFilepath);
                                    long lngFilelength = new System.IO.FileInfo(sFilepath).Length;
                                    string strExt = new System.IO.FileInfo(sFilepath).Extension.ToString();

                                    if (LimitExceeded_Filters(sFilepath, lngFilelength) == false)
                                    {

                                        if (BackupSetUp_INI_Info.IsSQLTempDatabase == true)
                                        {
                                            Append_Catalog_ExchangeServer_DatabaseLevel_Plugin_SQLTDB(sFilepath, lngFilelength, strSubfolder, strFullBackupStamp,
                                                                                    LastWriteTime, CreationTime);
                                        }
                                        else
                                        {
                                            Append_Catalog_ExchangeServer_DatabaseLevel_Plugin(sFilepath, lngFilelength, strSubfolder, strFullBackupStamp,
                                                                                    LastWriteTime, CreationTime);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                IncrementExchVssExcpCount++;
                                Counter.Scan_ExcpCount++;
                                log.WriteLog("Error in creating zip files - " + sActualItem + " Backup. "
                                + xceedZiplib.GetErrorDescription(XceedZipLib.xcdValueType.xvtError, Convert.ToInt32(IncrExchVssExcpCount)).ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        // The working folder is removed after the zip attempt here as well.
                        try //delete the files
                        {
                            string[] filePaths1 = Directory.GetFiles(strTempFolder, "*.*", SearchOption.AllDirectories);
                            if (filePaths1 != null && filePaths1.Length > 0)
                            {
                                foreach (string fileName in filePaths1)
                                {
                                    File.Delete(fileName);
                                }
                            }
                        }
                        catch { }
                        try { Directory.Delete(strTempFolder, true); }
                        catch { }
                    }
                    // Reached after either success branch; the loop repeats only through the
                    // continue statements above.
                    break;
                } // End of the "while (true)"

            }
            catch (Exception ex)
            {
                // Any exception ends the item with just a log entry; the exception counters are
                // not raised on this path.
                log.WriteLog("Excp(Process_ExchangeServer_Mailboxes()) - Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
    }
}
