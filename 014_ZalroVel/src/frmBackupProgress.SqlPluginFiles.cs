using System;
using System.Data;
using System.IO;
using System.Net.Security;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Experimental.IO;
using VssLibrary;
using Xceed.Zip;
using Xceed.FileSystem;
using Xceed.Compression;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using ScanLibrary;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Only the file name part of sFilepath is used, because the path is rebuilt under the temp
        /// folder before anything else. Every failure is logged and ends the method early, so it
        /// has no result for callers to check; the outcome shows up in the catalog, the audit log
        /// and the Counter fields.
        /// </summary>
        private void Process_SQL_Plugin_Files(string sFilepath)
        {

            // The agent object is given the open ADO connection only after a provider succeeds,
            // and it is used only on the agent route.
            SQLBackupAgent.SQLBackup zsql_bkup = new SQLBackupAgent.SQLBackup();

            // This object carries all per-database state through both routes: path, name, backup
            // type, dependency folder, full-backup stamp, size and time. The catalog and
            // process_BB_Plugins calls read those values from it.
            SQLPlugin objSQLPlugin = new SQLPlugin();

            // These start empty or false and are filled through the out parameters of
            // get_Plugin_Backup_Type. For SD_Full sets and forced fulls, strFullBackupStamp stays
            // empty.
            string sDependentFolder = "";
            string strFullBackupStamp = "";
            string strRetStamp = "";
            string str_Stamp = "";
            bool bFirstFull = false;


            ADODB.Connection ADO_Conn;
            try
            {
                log.WriteLog("Caling Process_SQL_Plugin_Files()...", LOG3, SESSION_LOG, "S");
                log.WriteLog("IsSQLTempDatabase(Process_SQL_Plugin_Files) - " + BackupSetUp_INI_Info.IsSQLTempDatabase, LOG3, SESSION_LOG, "S");

                // Every database file is placed in the "SQL Server" folder under
                // Preferences.TempPath, whatever directory the caller passed. Later size and time
                // reads on the agent route use this rebuilt path.
                sFilepath = AppendBS(Preferences.TempPath) + AppendBS(@"SQL Server") + Path.GetFileName(sFilepath);
                
                objSQLPlugin.FilePath = sFilepath;

                // FileName ends up as the database name given to every backup call. For example,
                // "Sales.bak" gives FileExt ".bak", and the Replace below leaves "Sales".
                objSQLPlugin.FileName = Path.GetFileName(objSQLPlugin.FilePath);
                objSQLPlugin.FileExt = new FileInfo(objSQLPlugin.FilePath).Extension.ToString();

                objSQLPlugin.FileName = objSQLPlugin.FileName.Replace(objSQLPlugin.FileExt, "");
                // FirstFull is false unless get_Plugin_Backup_Type reports otherwise on the
                // non-SD_Full path.
                objSQLPlugin.FirstFull = bFirstFull;

                ADO_Conn = new ADODB.Connection();

                // Counter for the provider fallback: "0" tries SQLOLEDB.1, "1" matches no named
                // branch and falls to the final else (SQLNCLI), "2" tries SQLNCLI10 and "3" tries
                // SQLNCLI11. The catch below steps through 0, 1, 2, 3 in that order.
                string sSQLProvider = "0";
                string connString = "";
                string masterconnString = "";
                string ssql = "";

                try
                {
                    // With no instance configured, the method returns before any connection is
                    // made, and nothing is counted or catalogued.
                    if (String.IsNullOrEmpty(BackupSet_Info.SQL_Instance))
                    {
                        log.WriteLog("SQL Instance ", LOG0, BACKUP_LOG, "S");
                        return;
                    }
                    // Each pass builds one connection string and tries to open it; a successful
                    // Open leaves the loop. When the "3" attempt fails, the catch breaks out and
                    // the method goes on with a connection that is not open.
                    while (true)
                    {
                        // A configured provider name takes priority over the built-in list.
                        // Because the counter still advances in the catch, this same string is
                        // tried up to four times before the loop gives up.
                        if (!String.IsNullOrEmpty(BackupSetUp_INI_Info.SQLProviderName))
                        {
                            log.WriteLog("SQL Provider Name - " + BackupSetUp_INI_Info.SQLProviderName, LOG0, SESSION_LOG, "S");
                            connString = "Provider=" + BackupSetUp_INI_Info.SQLProviderName + ";" + "Data Source=" + BackupSet_Info.SQL_Instance + ";" + "Initial Catalog=master;Integrated Security=SSPI;Persist Security Info=False;";
                            // SQL authentication is used only when both user and password are
                            // non-empty; otherwise the string keeps integrated security (SSPI).
                            if (!String.IsNullOrEmpty(BackupSet_Info.SQL_User) && !String.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                            {
                                connString = "Provider=" + BackupSetUp_INI_Info.SQLProviderName + ";" + "Data Source=" + BackupSet_Info.SQL_Instance + ";" + "User ID=" + BackupSet_Info.SQL_User + ";" + "Password=" + BackupSet_Info.SQL_Pass + ";" + "Initial Catalog=master;";
                            }
                        }

                        else if (sSQLProvider == "0")
                        {
                            // First built-in attempt, used while the counter is still "0".
                            connString = "Provider=SQLOLEDB.1;" + "Data Source=" + BackupSet_Info.SQL_Instance + ";" + "Initial Catalog=master;Integrated Security=SSPI;Persist Security Info=False;";
                            if (!String.IsNullOrEmpty(BackupSet_Info.SQL_User) && !String.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                            {
                                connString = "Provider=SQLOLEDB.1;" + "Data Source=" + BackupSet_Info.SQL_Instance + ";" + "User ID=" + BackupSet_Info.SQL_User + ";" + "Password=" + BackupSet_Info.SQL_Pass + ";" + "Initial Catalog=master;";
                            }
                        }
                        else
                            if (sSQLProvider == "2")
                            {
                                // Third attempt, after SQLOLEDB.1 and SQLNCLI have both failed.
                                connString = "Provider=SQLNCLI10;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;Trusted_Connection=yes;";
                                if (!String.IsNullOrEmpty(BackupSet_Info.SQL_User) && !String.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                {
                                    connString = "Provider=SQLNCLI10;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;" + "User Id=" + BackupSet_Info.SQL_User + ";" + "password=" + BackupSet_Info.SQL_Pass + ";";
                                }
                            }
                            else
                                if (sSQLProvider == "3")
                                {
                                    // Fourth and last attempt; if it fails, the catch breaks out
                                    // of the loop.
                                    connString = "Provider=SQLNCLI11;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;Trusted_Connection=yes;";
                                    if (!String.IsNullOrEmpty(BackupSet_Info.SQL_User) && !String.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                    {
                                        connString = "Provider=SQLNCLI11;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;" + "User Id=" + BackupSet_Info.SQL_User + ";" + "password=" + BackupSet_Info.SQL_Pass + ";";
                                    }
                                }
                                else
                                {
                                    // Reached when the counter is "1" and no provider name is
                                    // configured, giving the second attempt with SQLNCLI.
                                    connString = "Provider=SQLNCLI;Server=" + BackupSet_Info.SQL_Instance + ";Integrated security=SSPI;database=master;";
                                    if (!String.IsNullOrEmpty(BackupSet_Info.SQL_User) && !String.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                    {
                                        connString = "Provider=SQLNCLI;Server=" + BackupSet_Info.SQL_Instance + ";database=master;" + "User Id=" + BackupSet_Info.SQL_User + ";" + "password=" + BackupSet_Info.SQL_Pass + ";";
                                    }
                                }

                        // Every occurrence of the password text is replaced with "****" before
                        // logging; with no password the string is logged as built.
                        log.WriteLog("SQL-Conn - " + (String.IsNullOrEmpty(BackupSet_Info.SQL_Pass) ? connString : connString.Replace(BackupSet_Info.SQL_Pass, "****")), LOG0, SESSION_LOG, "S");

                        log.WriteLog("SQL-Timeout - " + RKey.SQL_Timeout, LOG0, SESSION_LOG, "S");
                        try
                        {
                            ADO_Conn.ConnectionString = connString;
                            // The same RKey.SQL_Timeout value bounds both connecting and each
                            // command run on this connection.
                            ADO_Conn.ConnectionTimeout = RKey.SQL_Timeout;
                            ADO_Conn.CommandTimeout = RKey.SQL_Timeout;
                            ADO_Conn.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
                            // Credentials come from the connection string, so the user and
                            // password arguments are empty.
                            ADO_Conn.Open("", "", "", -1);
                            // The agent gets the connection only after Open succeeds, and break
                            // then ends the provider loop.
                            zsql_bkup.ADO_SQLConnection = ADO_Conn;
                            break;
                        }
                        catch
                        {
                            // A failed Open moves to the next provider in the order
                            // "0"→"1"→"2"→"3". After "3", break exits with the connection left
                            // closed.
                            if (sSQLProvider == "0")
                                sSQLProvider = "1";
                            else
                                if (sSQLProvider == "1")
                                    sSQLProvider = "2";
                                else
                                    if (sSQLProvider == "2")
                                        sSQLProvider = "3";
                                    else
                                        break;
                        }
                    }

                }
                catch (Exception Excp)
                {
                    // Anything thrown outside the inner open attempt stops work on this database.
                    // It raises the scan exception count and writes audit code 957 against the
                    // rebuilt path.
                    Counter.Scan_ExcpCount++;
                    Append_BackupAuditLog(sFilepath, "Error in Backing up SQL Database", 957, 0);
                    log.WriteLog("Excp(Process_SQL_Plugin_Files) (1) - " + Excp.Message, LOG0, BACKUP_LOG, "S");
                    return;
                }

                // The INI is re-read on each call, so the agent-route choice can change between
                // databases in one run.
                String BackupSetUpINI_Fullpath = AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) + BackupSetUp_INI_Info.BackupSetUpINI_Name;
                INIFile objINI;
                try
                {
                    if (File.Exists(BackupSetUpINI_Fullpath))
                    {
                        objINI = new INIFile(BackupSetUpINI_Fullpath);
                        // The flag is reset only when the INI file exists. If the file is missing,
                        // the shared field keeps whatever value an earlier call left, including
                        // true set by a simple-recovery database.
                        BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT = false;
                        sTemp = objINI.IniReadValue("NGClient", "UseSQLBackupAgent");
                        // Convert.ToBoolean accepts "True" or "False" in any case. Any other text
                        // throws into the empty catch, leaving the flag false from the reset
                        // above.
                        if (!String.IsNullOrEmpty(sTemp)) BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT = Convert.ToBoolean(sTemp);
                    }
                }
                catch { }
                log.WriteLog("USE_SQLBACKUP_AGENT : " + BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT, LOG0, SESSION_LOG, "S");

                // Only the recovery-model check below can set this to true.
                objSQLPlugin.SIMPLE_RECOVERY_MODE = false;

                // Cleared here and recomputed from the last backup file name after the backup type
                // is decided.
                SQL_LAST_BACKUP_TYPE = "";
                // The recovery model is queried only when the INI did not already choose the agent
                // route. This block is also the only place masterconnString is built, and the
                // query route, which runs only when this block ran, reuses it as ssql.
                if (BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT == false)
                {
                    try
                    {
                        // Unlike the ADO string above, this string has no Provider part, and
                        // Connection Timeout=0 lets the connection wait without a limit.
                        // Integrated security is used unless both user and password are set.
                        masterconnString = "Data Source = " + BackupSet_Info.SQL_Instance + "; Initial Catalog = master; Integrated Security=SSPI;Connection Timeout=0;";
                        if (!string.IsNullOrEmpty(BackupSet_Info.SQL_User) && !string.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                        {
                            masterconnString = "Data Source = " + BackupSet_Info.SQL_Instance + "; Initial Catalog = master; Connection Timeout=0; User ID = " + BackupSet_Info.SQL_User + "; Password = " + BackupSet_Info.SQL_Pass;
                        }
                        log.WriteLog("SQLConn : " + (string.IsNullOrEmpty(BackupSet_Info.SQL_Pass) ? masterconnString : masterconnString.Replace(BackupSet_Info.SQL_Pass, "****")), LOG0, SESSION_LOG, "S");
                        // get_RecoveryMode returns the model name as text. "simple" in any case,
                        // or an empty result, switches this database to the agent route.
                        strRetStamp = objSQLPlugin.get_RecoveryMode(objSQLPlugin.FileName, masterconnString);
                        if (!string.IsNullOrEmpty(strRetStamp))
                        {
                            if (strRetStamp.ToLower() == "simple")
                            {
                                log.WriteLog("Database in simple recovery mode.", LOG0, SESSION_LOG, "S");
                                objSQLPlugin.SIMPLE_RECOVERY_MODE = true;
                                // This writes the shared INI-info field, not only this database's
                                // state, and the later route choice and shrink check read it.
                                BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT = true;
                            }
                            else
                            {
                                log.WriteLog("Recovery Mode : " + strRetStamp, LOG0, SESSION_LOG, "S");
                            }
                        }
                        else
                        {
                            // An empty answer is treated like the simple model, so the agent route
                            // is used.
                            log.WriteLog("Recovery Mode is empty." + strRetStamp, LOG0, SESSION_LOG, "S");
                            objSQLPlugin.SIMPLE_RECOVERY_MODE = true;
                            BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT = true;
                        }
                    }
                    catch (Exception Excp)
                    {
                        // If the recovery query throws, both flags stay false and the query route
                        // is used.
                        log.WriteLog("Excp(SQL-RM) - " + Excp.Message, LOG0, SESSION_LOG, "S");
                    }
                }

                try
                {
                    // SD_Full sets skip the dependency lookup entirely and always take a full
                    // backup with an empty stamp.
                    if (BackupSet_Info.BackupType == BackupType.SD_Full)
                    {
                        objSQLPlugin.DepFolder = "Full";
                        objSQLPlugin.PluginBkupType = "Full";
                        objSQLPlugin.FullBackupStamp = strFullBackupStamp;
                        objSQLPlugin.SQLBackupType = 0;
                    }
                    else
                    {
                        log.WriteLog("Caling get_Plugin_Backup_Type(1)...", LOG3, SESSION_LOG, "S");
                        // get_Plugin_Backup_Type returns the type text ("Full", "Differential" or
                        // other) and, through out parameters, the dependency folder, the stamp of
                        // the base full and the first-full flag.
                        objSQLPlugin.PluginBkupType = get_Plugin_Backup_Type(objSQLPlugin.FilePath, out sDependentFolder, out strFullBackupStamp, out bFirstFull);
                        objSQLPlugin.DepFolder = sDependentFolder;
                        objSQLPlugin.FullBackupStamp = strFullBackupStamp;
                        objSQLPlugin.FirstFull = bFirstFull;
                    }

                    // The registry flags override whatever the dependency lookup returned. Either
                    // disabling differentials or forcing a full gives SQLBackupType 0.
                    if (!RKey.SQL_AllowDifferential || RKey.SQL_ForceFull)
                    {
                        if (!RKey.SQL_AllowDifferential)
                        {
                            log.WriteLog("Full Backup Routine(AllowDifferential - False)", LOG0, SESSION_LOG, "S");
                        }
                        if (RKey.SQL_ForceFull)
                        {
                            log.WriteLog("Full Backup Routine(ForceFull - True)", LOG0, SESSION_LOG, "S");
                        }
                        objSQLPlugin.DepFolder = "Full";
                        objSQLPlugin.PluginBkupType = "Full";
                        // The stamp kept here can be one the lookup returned for an earlier full,
                        // even though a full is now taken.
                        objSQLPlugin.FullBackupStamp = strFullBackupStamp;
                        objSQLPlugin.SQLBackupType = 0;
                    }
                    else if (objSQLPlugin.PluginBkupType == "Full")
                    {
                        // SQLBackupType 0 means full and 1 means differential everywhere below,
                        // including the index into the agent's backup-type enum.
                        objSQLPlugin.DepFolder = "Full";
                        objSQLPlugin.PluginBkupType = "Full";
                        objSQLPlugin.SQLBackupType = 0;
                    }
                    else if ((objSQLPlugin.PluginBkupType == "Differential"))
                    {
                        // A differential must be compared against the stamp of its base full.
                        // Without one it becomes a full: for example, type "Differential" with an
                        // empty stamp ends as DepFolder "Full" and SQLBackupType 0.
                        if (!string.IsNullOrEmpty(strFullBackupStamp))
                        {
                            log.WriteLog("Differential Backup Routine(FullBackupStamp(1) - (" + strFullBackupStamp + ")", LOG0, SESSION_LOG, "S");
                            objSQLPlugin.SQLBackupType = 1;
                        }
                        else
                        {
                            log.WriteLog("Checkpoint log sequence not found for the sql database, Perform full backup", LOG0, SESSION_LOG, "S");
                            objSQLPlugin.SQLBackupType = 0;
                            objSQLPlugin.DepFolder = "Full";
                            objSQLPlugin.PluginBkupType = "Full";
                        }
                    }
                    else
                    {
                        // Any type text other than "Full" or "Differential" becomes a differential
                        // (1) while PluginBkupType keeps that text. As a result, the
                        // "Differential" retry checks in the agent loop do not apply to it.
                        log.WriteLog("Differential Backup Routine", LOG0, SESSION_LOG, "S");
                        objSQLPlugin.SQLBackupType = 1;
                    }
                }
                catch (Exception Excp)
                {
                    // Same handling as the connection stage: scan exception count, audit code 957,
                    // and no backup for this database.
                    Counter.Scan_ExcpCount++;
                    Append_BackupAuditLog(sFilepath, "Error in Backing up SQL Database", 957, 0);
                    log.WriteLog("Excp(Process_SQL_Plugin_Files) (2) - " + Excp.Message, LOG0, BACKUP_LOG, "S");
                    return;
                }

                if (objSQLPlugin.SQLBackupType != 0)
                {
                    // get_BasePatch_Values fills objBitBkup's CatalogID and BasePatchName for this
                    // path, and the check below reads them.
                    get_BasePatch_Values(sFilepath);
                    // A differential needs the base file it was made against. If the catalog knows
                    // a base but the file is gone from DRATEREL_TEMPPATH, a full is taken instead
                    // and the old base name is kept in Last_BasePatchName.
                    if (objBitBkup.CatalogID != 0 && !string.IsNullOrEmpty(objBitBkup.BasePatchName) && !File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                    {
                        // The missing base name is logged to the backup log, so the switch to a
                        // full can be traced later.
                        log.WriteLog("Base file not exists, do full backup - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG, "S");
                        objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                        objSQLPlugin.SQLBackupType = 0;
                        objSQLPlugin.DepFolder = "Full";
                        objSQLPlugin.PluginBkupType = "Full";
                    }
                }

                // SQL_LAST_BACKUP_TYPE holds what get_LastBackup_Filename returns for this path,
                // and the query route compares it with ".rbsqlx", the extension of the archive
                // that route produces.
                SQL_LAST_BACKUP_TYPE = get_LastBackup_Filename(objSQLPlugin.FilePath);
                log.WriteLog("SQL_LAST_BACKUP_TYPE - " + SQL_LAST_BACKUP_TYPE, LOG0, SESSION_LOG, "S");
                if (BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT == false && objSQLPlugin.SIMPLE_RECOVERY_MODE == false)
                {
                    // On the query route, a differential is allowed only when the last backup was
                    // that route's ".rbsqlx" archive. Any other value, including an empty one,
                    // forces a full, so a differential is never based on an agent-made full.
                    if (SQL_LAST_BACKUP_TYPE != ".rbsqlx")
                    {
                        log.WriteLog("Last backup was done using SqlBackupAgent.dll, so do full backup - " + objSQLPlugin.FileName, LOG0, BACKUP_LOG, "S");
                        objSQLPlugin.SQLBackupType = 0;
                        objSQLPlugin.DepFolder = "Full";
                        objSQLPlugin.PluginBkupType = "Full";
                    }
                }

                // Agent route, taken when the INI asked for it or the recovery model was simple or
                // unknown.
                if (BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT || objSQLPlugin.SIMPLE_RECOVERY_MODE)
                {
                    // This loop runs at most twice. Every continue comes from a "Differential"
                    // attempt and switches it to "Full", and no full attempt loops again.
                    while (true)
                    {
                        log.WriteLog("Performing Backup - Database: " + objSQLPlugin.FileName, LOG3, SESSION_LOG, "S");
                        log.WriteLog("SQL - Filepath : " + objSQLPlugin.FilePath, LOG3, SESSION_LOG, "S");
                        log.WriteLog("SQL - step 1 - " + objSQLPlugin.SQLBackupType, LOG3, SESSION_LOG, "S");

                        try
                        {
                            // Stale output from an earlier run is removed first, so the existence
                            // and size checks below see only this run's file.
                            if (File.Exists(objSQLPlugin.FilePath))
                            {
                                File.Delete(objSQLPlugin.FilePath);
                            }
                        }
                        catch { }

                        // SQLBackupType is used as a position in the list Enum.GetValues returns
                        // for SQLBackupAgent.BackupTypes, which is ordered by numeric value. 0
                        // picks the first entry and 1 the second.
                        if ((zsql_bkup.BackupDatabase(objSQLPlugin.FileName, objSQLPlugin.FilePath, (SQLBackupAgent.BackupTypes)Enum.GetValues(typeof(SQLBackupAgent.BackupTypes)).GetValue(objSQLPlugin.SQLBackupType))))
                        {
                            log.WriteLog("Verifying SQL Server Backup. Database: " + objSQLPlugin.FileName, LOG1, BACKUP_LOG, "S");
                            // A failed verification of a full is only logged and the full is still
                            // catalogued. A failed verification of a differential is thrown away
                            // and retried as a full.
                            if (zsql_bkup.VerifyBackup(objSQLPlugin.FilePath) == false)
                            {
                                log.WriteLog("SQL Server Backup Verfication Failed. Database: " + objSQLPlugin.FileName + " The Backup may still be Successful", LOG0, BACKUP_LOG, "S");
                                if (objSQLPlugin.PluginBkupType == "Differential")
                                {
                                    log.WriteLog("Retry full backup", LOG3, SESSION_LOG, "S");
                                    // The retry clears the stamp, deletes the partial file and
                                    // sets type 0 before continue, so the next pass runs a clean
                                    // full.
                                    objSQLPlugin.FullBackupStamp = "";
                                    objSQLPlugin.DepFolder = "Full";
                                    objSQLPlugin.PluginBkupType = "Full";

                                    try
                                    {
                                        if (File.Exists(objSQLPlugin.FilePath))
                                        {
                                            File.Delete(objSQLPlugin.FilePath);
                                        }
                                    }
                                    catch { }
                                    objSQLPlugin.SQLBackupType = 0;
                                    continue;
                                }
                            }
                            else
                            {
                                log.WriteLog("SQL - step 2 - Successfully verified.", LOG3, SESSION_LOG, "S");
                                // These two reads are only logged; the comparison below reads the
                                // last-full LSN again.
                                strRetStamp = zsql_bkup.GetBackupFileProperty(objSQLPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkLastFullBackupLSN);
                                log.WriteLog("sbkLastFullBackupLSN(1) - " + strRetStamp, LOG3, SESSION_LOG, "S");
                                str_Stamp = zsql_bkup.GetBackupFileProperty(objSQLPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkCheckPointLSN);
                                log.WriteLog("sbkCheckPointLSN(1) - " + str_Stamp, LOG3, SESSION_LOG, "S");

                                if (objSQLPlugin.PluginBkupType == "Differential")
                                {
                                    strRetStamp = zsql_bkup.GetBackupFileProperty(objSQLPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkLastFullBackupLSN);
                                    log.WriteLog("strRetStamp(1) - " + strRetStamp, LOG3, SESSION_LOG, "S");
                                    log.WriteLog("strFullBackupStamp(1) - " + strFullBackupStamp, LOG3, SESSION_LOG, "S");

                                    // The last-full LSN recorded in the new differential must
                                    // equal the stamp get_Plugin_Backup_Type returned. A mismatch
                                    // means the differential depends on a different full than the
                                    // catalog's, so it is discarded and a full is taken.
                                    if (strRetStamp != strFullBackupStamp)
                                    {
                                        log.WriteLog("Differential integrity of the database failed, Perform full backup", LOG0, BACKUP_LOG, "S");
                                        objSQLPlugin.FullBackupStamp = "";
                                        objSQLPlugin.DepFolder = "Full";
                                        objSQLPlugin.PluginBkupType = "Full";

                                        try
                                        {
                                            if (File.Exists(objSQLPlugin.FilePath))
                                            {
                                                File.Delete(objSQLPlugin.FilePath);
                                            }
                                        }
                                        catch { }
                                        objSQLPlugin.SQLBackupType = 0;
                                        continue;
                                    }
                                    else
                                    {
                                        log.WriteLog("SQL - step 2.1 ", LOG3, SESSION_LOG, "S");
                                        // A differential stores no stamp of its own; only fulls
                                        // set the stamp that later differentials are checked
                                        // against.
                                        objSQLPlugin.FullBackupStamp = "";
                                    }
                                }
                                else
                                {
                                    log.WriteLog("SQL - step 2.2 ", LOG3, SESSION_LOG, "S");
                                    // A full records its checkpoint LSN as the stamp for later
                                    // differentials. If the file property is empty, the LSN is
                                    // read over the ADO connection instead.
                                    objSQLPlugin.FullBackupStamp = zsql_bkup.GetBackupFileProperty(objSQLPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkCheckPointLSN);
                                    if (string.IsNullOrEmpty(objSQLPlugin.FullBackupStamp))
                                    {
                                        objSQLPlugin.FullBackupStamp = get_CheckPointLSN(ADO_Conn, objSQLPlugin.FileName);
                                        log.WriteLog("FullBackupStamp(N) - " + objSQLPlugin.FullBackupStamp, LOG3, SESSION_LOG, "S");
                                    }
                                }
                            }

                            log.WriteLog("SQL - step 3 - " + objSQLPlugin.FilePath, LOG3, SESSION_LOG, "S");
                            log.WriteLog("FullBackupStamp(1) - " + objSQLPlugin.FullBackupStamp, LOG3, SESSION_LOG, "S");
                            log.WriteLog("PluginBkupType(1) - " + objSQLPlugin.PluginBkupType, LOG3, SESSION_LOG, "S");

                            // On this route sFilepath and FilePath are the same file, so size and
                            // time describe the backup just written.
                            objSQLPlugin.FileSize = new System.IO.FileInfo(sFilepath).Length;
                            objSQLPlugin.ModifiedDate = System.IO.File.GetLastWriteTimeUtc(sFilepath);

                            // For backup set type 4 the result goes to process_BB_Plugins instead
                            // of the catalog.
                            if (BackupSet_Info.BackupType != 4)
                            {
                                // When LimitExceeded_Filters returns true, nothing is catalogued.
                                // The connection is closed here because the return skips the close
                                // at the end of the method.
                                if (LimitExceeded_Filters(sFilepath, objSQLPlugin.FileSize))
                                {
                                    try
                                    {
                                        // 1 is adStateOpen in ADO's ObjectStateEnum, so Close is
                                        // called only on an open connection.
                                        if (ADO_Conn.State == 1)
                                        {
                                            ADO_Conn.Close();
                                        }
                                    }
                                    catch (Exception Excp)
                                    {
                                        log.WriteLog("Excp(Process_SQL_Plugin_Files)(ADO_Conn.Close) - " + Excp.Message, LOG0, SESSION_LOG, "S");
                                    }
                                    return;
                                }

                                // The temp-database variant writes the catalog row differently and
                                // also updates the BTemp table.
                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    Append_Catalog_SQL_Plugin_SQLTDB(objSQLPlugin);
                                    Update_BTemp_Table();
                                }
                                else
                                {
                                    Append_Catalog_SQL_Plugin(objSQLPlugin);
                                }
                                // The transaction log is shrunk only after a full, and only when
                                // RKey.SQL_ShrinkDB is set. Failures are logged and do not undo
                                // the catalogued backup.
                                if (objSQLPlugin.DepFolder == "Full")
                                {
                                    try
                                    {
                                        if (RKey.SQL_ShrinkDB)
                                        {
                                            log.WriteLog("Purge SQL-Transaction logs(Start) - DBName - " + Path.GetFileNameWithoutExtension(sFilepath), LOG0, SESSION_LOG, "S");
                                            ShrinkDBCL.ShrinkDBClassLibrary objloglib = new ShrinkDBCL.ShrinkDBClassLibrary();
                                            StatuslblBackup.Text = "Purging SQL TransactionLog...";
                                            objloglib.ShrinkLog(BackupSet_Info.SQL_Instance, Path.GetFileNameWithoutExtension(sFilepath), BackupSet_Info.SQL_User, BackupSet_Info.SQL_Pass, "no");
                                            // Blocks this thread for 3000 ms after the shrink
                                            // call, before the end of the shrink is logged.
                                            System.Threading.Thread.Sleep(3000);
                                            log.WriteLog("Purge SQL-Transaction logs(End) - DBName - " + Path.GetFileNameWithoutExtension(sFilepath), LOG0, SESSION_LOG, "S");
                                        }
                                        else
                                        {
                                            log.WriteLog("ShrinkDB Status - " + RKey.SQL_ShrinkDB, LOG0, SESSION_LOG, "S");
                                        }
                                    }
                                    catch (Exception Excp)
                                    {
                                        log.WriteLog("Excp(Process_SQL_Plugin_Files)(PurgeLogs) - " + Excp.Message, LOG0, SESSION_LOG, "S");
                                    }
                                }
                            }
                            else
                            {
                                // The third argument is true for a full (type 0) and false for a
                                // differential. The dependency folder and stamp are passed along
                                // unchanged.
                                if (objSQLPlugin.SQLBackupType == 0)
                                {
                                    process_BB_Plugins(sFilepath, objSQLPlugin.DepFolder, true, objSQLPlugin.FirstFull, objSQLPlugin.FullBackupStamp);
                                }
                                else
                                {
                                    process_BB_Plugins(sFilepath, objSQLPlugin.DepFolder, false, objSQLPlugin.FirstFull, objSQLPlugin.FullBackupStamp);
                                }
                            }
                            // A catalogued or handed-off backup ends the retry loop.
                            break;
                        }
                        else
                        {
                            // BackupDatabase returned false. A differential gets one retry as a
                            // full, and a failed full is final.
                            log.WriteLog("SQL - step 4 ", LOG3, SESSION_LOG, "S");
                            if (objSQLPlugin.PluginBkupType == "Differential")
                            {
                                // The agent's error text is read into str_Stamp only for logging
                                // before the full retry.
                                str_Stamp = zsql_bkup.GetErrors(true);
                                log.WriteLog("SQL Server Backup Failed. Database: " + objSQLPlugin.FileName + ", Reason: " + str_Stamp, LOG0, BACKUP_LOG, "S");
                                log.WriteLog("Retry full backup", LOG3, SESSION_LOG, "S");
                                objSQLPlugin.FullBackupStamp = "";
                                objSQLPlugin.DepFolder = "Full";
                                objSQLPlugin.PluginBkupType = "Full";

                                try
                                {
                                    if (File.Exists(objSQLPlugin.FilePath))
                                    {
                                        File.Delete(objSQLPlugin.FilePath);
                                    }
                                }
                                catch { }
                                objSQLPlugin.SQLBackupType = 0;
                                continue;
                            }

                            // A failed full counts in Files_Inserted_Excp, and nothing is
                            // catalogued for this database.
                            log.WriteLog("SQL - step 5 ", LOG3, SESSION_LOG, "S");
                            str_Stamp = zsql_bkup.GetErrors(true);
                            Counter.Files_Inserted_Excp++;
                            log.WriteLog("SQL Server Backup Failed. Database: " + objSQLPlugin.FileName + ", Reason: " + str_Stamp, LOG0, BACKUP_LOG, "S");
                            break;
                        }
                    }
                }
                else
                {
                    // Query route: every backup call below runs against the master connection
                    // string built during the recovery-model check.
                    ssql = masterconnString;
                    log.WriteLog("Performing Backup(Q) - Database: " + objSQLPlugin.FileName, LOG0, SESSION_LOG, "S");
                    try
                    {
                        // The parent temp folder is created first, since the per-database
                        // subfolder is made inside it.
                        if (!Directory.Exists(Path.GetDirectoryName(objSQLPlugin.FilePath)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(objSQLPlugin.FilePath));
                        }
                    }
                    catch { }
                    int icount = 0;
                    // Output moves into a subfolder named after the file, with an "F-" prefix even
                    // for differentials. For example, "C:\Temp\SQL Server\Sales.bak" becomes
                    // "C:\Temp\SQL Server\Sales\F-Sales.bak".
                    objSQLPlugin.FilePath = Path.GetDirectoryName(objSQLPlugin.FilePath) + @"\" + Path.GetFileNameWithoutExtension(objSQLPlugin.FilePath) + @"\F-" + Path.GetFileName(objSQLPlugin.FilePath);
                    // One pass normally runs. Continue repeats it for a missing full file or after
                    // a differential is switched to a full.
                    while (true)
                    {
                        log.WriteLog("Filepath : " + objSQLPlugin.FilePath, LOG0, SESSION_LOG, "S");
                        try
                        {
                            // The subfolder is created through the Delimon long-path API, and any
                            // failure is ignored here and shows up later as a missing output file.
                            if (!Delimon.Win32.IO.Directory.Exists(Path.GetDirectoryName(objSQLPlugin.FilePath)))
                            {
                                Delimon.Win32.IO.Directory.CreateDirectory(Path.GetDirectoryName(objSQLPlugin.FilePath));
                            }
                        }
                        catch { }

                        try
                        {
                            if (File.Exists(objSQLPlugin.FilePath))
                            {
                                log.WriteLog("DELE(PSP) : " + objSQLPlugin.FilePath, LOG0, SESSION_LOG, "S");
                                // An earlier file is deleted, so the File.Exists checks below
                                // reflect only this attempt.
                                File.Delete(objSQLPlugin.FilePath);
                            }
                        }
                        catch { }

                        // Before a differential, the catalog must hold a successfully transferred
                        // (TrfResult 0) full for this set whose Filename contains the file name
                        // plus "x". For example, Sales.rbsql gives the pattern %Sales.rbsqlx%.
                        // Apostrophes are doubled so the name stays inside the SQL string literal.
                        if (objSQLPlugin.SQLBackupType != 0)
                        {
                            string sQry = "SELECT [ID] FROM [Catalog]  WHERE [Filename] LIKE '%"
                                            + Path.GetFileName(sFilepath).Replace("'", "''") + "x%' AND DependentFolder='Full' AND  " +
                                            "SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0  ORDER BY [ID] Desc;";
                            log.WriteLog("sQry - " + sQry, LOG3, BACKUP_LOG, "S");
                            // A null table, no rows or a null ID all leave _iLcatID at 0, which
                            // forces a full.
                            DataTable objTempDT = RBScanningDAL.get_Data(sQry, "dtFirstTime");
                            long _iLcatID = 0;
                            if (objTempDT != null)
                            {
                                if (objTempDT.Rows.Count > 0)
                                {
                                    _iLcatID = Convert.ToInt32(objTempDT.Rows[0]["ID"] == DBNull.Value ? 0 : Convert.ToInt32(objTempDT.Rows[0]["ID"]));
                                }
                            }

                            if (_iLcatID == 0)
                            {
                                // With no catalogued full to depend on, the type is switched to
                                // full on this same pass, before the backup runs.
                                log.WriteLog("First time backup(using query) so do full backup - " + objSQLPlugin.FileName, LOG0, BACKUP_LOG, "S");
                                objSQLPlugin.SQLBackupType = 0;
                                objSQLPlugin.DepFolder = "Full";
                                objSQLPlugin.PluginBkupType = "Full";
                            }
                        }
                        strRetStamp = "";
                        log.WriteLog("SQL BackupType  : " + objSQLPlugin.SQLBackupType, LOG0, SESSION_LOG, "S");
                        log.WriteLog("SQL DependentSN : " + objSQLPlugin.FullBackupStamp, LOG0, SESSION_LOG, "S");

                        // Full branch; it sets the stamp that later differentials compare against.
                        if (objSQLPlugin.SQLBackupType == 0)
                        {
                            // FullBackup reports success with the exact text "success". Any other
                            // text, or an empty result, is only logged, and the file check below
                            // decides whether to retry.
                            strRetStamp = objSQLPlugin.FullBackup(objSQLPlugin.FileName, objSQLPlugin.FilePath, ssql);
                            if (!String.IsNullOrEmpty(strRetStamp))
                            {
                                if (strRetStamp == "success")
                                {
                                    if (File.Exists(objSQLPlugin.FilePath))
                                    {
                                        log.WriteLog("Full backup completed - " + objSQLPlugin.FilePath, LOG0, BACKUP_LOG, "S");
                                        try
                                        {
                                            // The LSN retries reuse icount. If the LSN read needed
                                            // retries, icount can already be 2 here, leaving no
                                            // retries for the missing-file check below.
                                            icount = 0;
                                            while (true)
                                            {
                                                // The checkpoint LSN is read up to three times
                                                // (icount 0, 1, 2) with no delay. A non-empty value
                                                // becomes the stamp, and size and time are then
                                                // taken from the new file.
                                                strRetStamp = objSQLPlugin.get_CheckPointLSN(objSQLPlugin.FileName, ssql);
                                                log.WriteLog("CheckPointLSN - " + strRetStamp, LOG0, SESSION_LOG, "S");

                                                if (!string.IsNullOrEmpty(strRetStamp))
                                                {
                                                    objSQLPlugin.FullBackupStamp = strRetStamp;

                                                    objSQLPlugin.FileSize = new System.IO.FileInfo(objSQLPlugin.FilePath).Length;
                                                    objSQLPlugin.ModifiedDate = System.IO.File.GetLastWriteTimeUtc(objSQLPlugin.FilePath);
                                                    log.WriteLog("=> FileName(1) - " + objSQLPlugin.FileName, LOG3, SESSION_LOG, "S");
                                                    log.WriteLog("=> FilePath(1) - " + objSQLPlugin.FilePath, LOG3, SESSION_LOG, "S");
                                                    break;
                                                }
                                                else
                                                {
                                                    if (icount >= 2)
                                                    {
                                                        log.WriteLog("LSN Verify failed - " + strRetStamp, LOG0, BACKUP_LOG, "S");
                                                        // After three empty reads, the full keeps an
                                                        // unchanged stamp and is still catalogued if its
                                                        // file exists.
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        icount = icount + 1;
                                                        log.WriteLog("RETRY(" + icount + ") - " + objSQLPlugin.FileName, LOG0, BACKUP_LOG, "S");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            log.WriteLog("LSN(Excp) - " + strRetStamp, LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                }
                                else
                                {
                                    log.WriteLog("sValue - " + strRetStamp, LOG0, SESSION_LOG, "S");
                                }
                            }
                            else
                            {
                                log.WriteLog("sValue - " + strRetStamp, LOG0, SESSION_LOG, "S");
                            }

                            // A missing full file retries the whole full while icount is below 2,
                            // so there are at most three attempts when no LSN retries happened.
                            if (!File.Exists(objSQLPlugin.FilePath))
                            {
                                if (icount < 2)
                                {
                                    icount = icount + 1;
                                    log.WriteLog("RETRY(" + icount + ") - " + objSQLPlugin.FilePath, LOG0, BACKUP_LOG, "S");
                                    continue;
                                }
                                else
                                {
                                    log.WriteLog("Full backup failed - " + objSQLPlugin.TLogPath, LOG0, BACKUP_LOG, "S");
                                }
                            }
                        }
                        else
                        {
                            // Differential branch: up to three attempts, counted in the shared
                            // icount, each followed by a file existence check.
                            while (true)
                            {
                                // DifferentialBackup uses the same "success" convention as
                                // FullBackup.
                                strRetStamp = objSQLPlugin.DifferentialBackup(objSQLPlugin.FileName, objSQLPlugin.FilePath, ssql);
                                if (!String.IsNullOrEmpty(strRetStamp))
                                {
                                    if (strRetStamp == "success")
                                    {
                                        if (File.Exists(objSQLPlugin.FilePath))
                                        {
                                            log.WriteLog("Differential backup completed - " + objSQLPlugin.FilePath, LOG0, BACKUP_LOG, "S");
                                            // get_DB_Bkup_LSN returns the LSN that this
                                            // differential is based on. It must equal the stamp
                                            // from get_Plugin_Backup_Type, otherwise the chain
                                            // does not match the catalog.
                                            strRetStamp = objSQLPlugin.get_DB_Bkup_LSN(objSQLPlugin.FileName, ssql);
                                            log.WriteLog("strRetStamp(2) - " + strRetStamp, LOG3, SESSION_LOG, "S");
                                            log.WriteLog("strFullBackupStamp(2) - " + objSQLPlugin.FullBackupStamp, LOG3, SESSION_LOG, "S");

                                            if (strRetStamp != objSQLPlugin.FullBackupStamp)
                                            {
                                                log.WriteLog("Differential integrity of the database failed, Perform full backup", LOG0, BACKUP_LOG, "S");
                                                // On a mismatch, the differential file is deleted
                                                // and the type becomes full. The break leaves the
                                                // inner loop, and the type-0 check below restarts
                                                // the outer pass as a full.
                                                objSQLPlugin.FullBackupStamp = "";
                                                objSQLPlugin.DepFolder = "Full";
                                                objSQLPlugin.PluginBkupType = "Full";

                                                try
                                                {
                                                    if (File.Exists(objSQLPlugin.FilePath))
                                                    {
                                                        File.Delete(objSQLPlugin.FilePath);
                                                    }
                                                }
                                                catch { }

                                                objSQLPlugin.SQLBackupType = 0;
                                                break;
                                            }

                                            // Size and time are recorded only for a differential
                                            // that passed the LSN check.
                                            objSQLPlugin.FileSize = new System.IO.FileInfo(objSQLPlugin.FilePath).Length;
                                            objSQLPlugin.ModifiedDate = System.IO.File.GetLastWriteTimeUtc(objSQLPlugin.FilePath);
                                            log.WriteLog("=> FileName(2) - " + objSQLPlugin.FileName, LOG3, SESSION_LOG, "S");
                                            log.WriteLog("=> FilePath(2) - " + objSQLPlugin.FilePath, LOG3, SESSION_LOG, "S");

                                        }
                                        else
                                        {
                                            log.WriteLog("Differential backup failed - " + objSQLPlugin.FilePath, LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                }
                                else
                                {
                                    log.WriteLog("sValue - " + strRetStamp, LOG3, BACKUP_LOG, "S");
                                }

                                // An existing file ends the attempts; otherwise icount allows up
                                // to three tries in total.
                                if (File.Exists(objSQLPlugin.FilePath))
                                {
                                    break;
                                }
                                else
                                {
                                    if (icount >= 2)
                                    {
                                        log.WriteLog("Differential backup failed - " + objSQLPlugin.TLogPath, LOG0, BACKUP_LOG, "S");
                                        break;
                                    }
                                    else
                                    {
                                        icount = icount + 1;
                                        log.WriteLog("RETRY(" + icount + ") - " + objSQLPlugin.FilePath, LOG0, BACKUP_LOG, "S");
                                    }
                                }
                            }

                            // Type 0 here can only come from the LSN mismatch, so the outer loop
                            // runs again and takes the full branch.
                            if (objSQLPlugin.SQLBackupType == 0)
                            {
                                continue;
                            }
                        }
                        // Normal exit after one full or differential pass.
                        break;
                    }

                    // Read before the log step moves FilePath to the archive: as in the agent
                    // path, a backup whose output never appeared is not catalogued.
                    bool bBackupMade = File.Exists(objSQLPlugin.FilePath);
                    // icount is reset so the transaction log backup gets its own three attempts.
                    icount = 0;
                    while (true)
                    {
                        // The log file name shows the backup type, for example "F-Sales.TRN" after
                        // a full and "D-Sales.TRN" after a differential.
                        if (objSQLPlugin.SQLBackupType == 0)
                        {
                            objSQLPlugin.TLogName = "F-" + Path.GetFileNameWithoutExtension(objSQLPlugin.FileName) + ".TRN";
                        }
                        else
                        {
                            objSQLPlugin.TLogName = "D-" + Path.GetFileNameWithoutExtension(objSQLPlugin.FileName) + ".TRN";
                        }

                        // The log is written next to the backup file in the per-database folder,
                        // for example "C:\Temp\SQL Server\Sales\F-Sales.TRN".
                        objSQLPlugin.TLogPath = Path.GetDirectoryName(objSQLPlugin.FilePath) + @"\" + objSQLPlugin.TLogName;
                        log.WriteLog("TLogPath - " + objSQLPlugin.TLogPath, LOG3, BACKUP_LOG, "S");
                        strRetStamp = objSQLPlugin.TransactionLogBackup(objSQLPlugin.FileName, objSQLPlugin.TLogPath, ssql);

                        if (!String.IsNullOrEmpty(strRetStamp))
                        {
                            if (strRetStamp == "success")
                            {
                                if (File.Exists(objSQLPlugin.TLogPath))
                                {
                                    log.WriteLog("TransactionLog backup completed - " + objSQLPlugin.TLogPath, LOG3, BACKUP_LOG, "S");
                                    // Add_Archive_DB_TLog archives the per-database folder as
                                    // FileName + ".rbsqlx". On success, ZipPath and FilePath point
                                    // to that archive one level up, for example "C:\Temp\SQL
                                    // Server\Sales.rbsqlx", so the catalog records the archive.
                                    if (Add_Archive_DB_TLog(Path.GetDirectoryName(objSQLPlugin.FilePath), objSQLPlugin.FileName + ".rbsqlx"))
                                    {
                                        string _dDir = Path.GetDirectoryName(objSQLPlugin.FilePath);
                                        objSQLPlugin.ZipPath = Path.GetDirectoryName(_dDir) + @"\" + objSQLPlugin.FileName + ".rbsqlx";
                                        objSQLPlugin.FilePath = objSQLPlugin.ZipPath;
                                    }
                                }
                            }
                            else
                            {
                                log.WriteLog("sValue - " + strRetStamp, LOG3, BACKUP_LOG, "S");
                            }
                        }
                        else
                        {
                            log.WriteLog("sValue - " + strRetStamp, LOG3, BACKUP_LOG, "S");
                        }
                        // The loop ends once the log file exists, or after three attempts. The
                        // archive step runs only when a log backup succeeded.
                        if (File.Exists(objSQLPlugin.TLogPath))
                        {
                            break;
                        }
                        else
                        {
                            if (icount >= 2)
                            {
                                log.WriteLog("TransactionLog backup failed - " + objSQLPlugin.TLogPath, LOG0, BACKUP_LOG, "S");
                                break;
                            }
                            else
                            {
                                icount = icount + 1;
                                log.WriteLog("RETRY(" + icount + ") - " + objSQLPlugin.TLogPath, LOG0, BACKUP_LOG, "S");
                            }
                        }
                    }

                    // A missing archive is only logged; cataloguing below depends on bBackupMade,
                    // not on the archive.
                    if (!File.Exists(objSQLPlugin.ZipPath))
                    {
                        log.WriteLog("=> Zip File not exist - " + objSQLPlugin.ZipPath, LOG0, BACKUP_LOG, "S");
                    }

                    // When no backup file was produced, the database counts as a failed insert and
                    // is neither catalogued nor passed to process_BB_Plugins.
                    if (!bBackupMade)
                    {
                        Counter.Files_Inserted_Excp++;
                    }
                    else if (BackupSet_Info.BackupType != 4)
                    {
                        // Unlike the agent route, a filtered-out result does not return early, so
                        // the connection still gets closed below.
                        if (!LimitExceeded_Filters(sFilepath, objSQLPlugin.FileSize))
                        {
                            // Same catalog call as on the agent route, now with FilePath pointing
                            // to the archive when archiving succeeded.
                            if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                            {
                                Append_Catalog_SQL_Plugin_SQLTDB(objSQLPlugin);
                                Update_BTemp_Table();
                            }
                            else
                            {
                                Append_Catalog_SQL_Plugin(objSQLPlugin);
                            }

                            if (objSQLPlugin.DepFolder == "Full")
                            {
                                try
                                {
                                    if (BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT && RKey.SQL_ShrinkDB)
                                    {
                                        log.WriteLog("Purge SQL-Transaction logs(Start) - DBName - " + Path.GetFileNameWithoutExtension(sFilepath), LOG0, SESSION_LOG, "S");
                                        ShrinkDBCL.ShrinkDBClassLibrary objloglib = new ShrinkDBCL.ShrinkDBClassLibrary();
                                        StatuslblBackup.Text = "Purging SQL TransactionLog...";
                                        objloglib.ShrinkLog(BackupSet_Info.SQL_Instance, Path.GetFileNameWithoutExtension(sFilepath), BackupSet_Info.SQL_User, BackupSet_Info.SQL_Pass, "no");
                                        System.Threading.Thread.Sleep(3000);
                                        log.WriteLog("Purge SQL-Transaction logs(End) - DBName - " + Path.GetFileNameWithoutExtension(sFilepath), LOG0, SESSION_LOG, "S");
                                    }
                                    else
                                    {
                                        log.WriteLog("ShrinkDB Status - " + RKey.SQL_ShrinkDB, LOG0, SESSION_LOG, "S");
                                    }
                                }
                                catch (Exception Excp)
                                {
                                    log.WriteLog("Excp(Process_SQL_Plugin_Files)(PurgeLogs) - " + Excp.Message, LOG0, SESSION_LOG, "S");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Backup set type 4: the full or differential result goes to
                        // process_BB_Plugins with the same arguments as on the agent route.
                        if (objSQLPlugin.SQLBackupType == 0)
                        {
                            process_BB_Plugins(sFilepath, objSQLPlugin.DepFolder, true, objSQLPlugin.FirstFull, objSQLPlugin.FullBackupStamp);
                        }
                        else
                        {
                            process_BB_Plugins(sFilepath, objSQLPlugin.DepFolder, false, objSQLPlugin.FirstFull, objSQLPlugin.FullBackupStamp);
                        }
                    }

                }

                // Final close for every path that reaches here. State 1 (adStateOpen) skips a
                // connection that never opened because every provider failed.
                try
                {
                    if (ADO_Conn.State == 1)
                    {
                        ADO_Conn.Close();
                    }
                }
                catch (Exception Excp)
                {
                    log.WriteLog("Excp(Process_SQL_Plugin_Files)(ADO_Conn.Close) - " + Excp.Message, LOG0, SESSION_LOG, "S");
                }

            }
            catch (Exception Excp)
            {
                // Anything thrown during the backup stages ends here, with the same scan exception
                // count and audit code 957 as the earlier stages.
                Counter.Scan_ExcpCount++;
                Append_BackupAuditLog(sFilepath, "Error in Backing up SQL Database", 957, 0);
                log.WriteLog("Excp(Process_SQL_Plugin_Files) (3) - " + Excp.Message, LOG0, BACKUP_LOG, "S");
            }
        }
    }
}
