/*
 * Two private backup helpers for the backup progress form, working through COM objects, the form's
 * log and its catalog routines. Process_SQL_Plugin_Files_Old connects to the configured SQL Server
 * instance and optionally shrinks the database log. It then chooses a full or differential backup,
 * runs and verifies it, and falls back to a full backup when a differential cannot be trusted.
 * Finally it hands the result to the catalog or to process_BB_Plugins. get_CheckPointLSN and
 * get_LastBackup_Filename read state from SQL Server and from the catalog, and Add_Archive_DB_TLog
 * zips a folder with the Xceed library.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region "Plugins"

                #region "Archive DB TLog"
                /// <summary>
                /// Zips every file under sSource, including subfolders, into sZipName, flattening
                /// paths. It returns true only when Zip reports no error and the zip file then
                /// exists on disk. Any exception is logged and yields false. Example: sSource
                /// "C:\Data\Logs" and sZipName "tlog.zip" give "C:\Data\tlog.zip". With a trailing
                /// backslash, "C:\Data\Logs\", Path.GetDirectoryName returns "C:\Data\Logs", so the
                /// zip is written inside the source folder.
                /// </summary>
                private bool Add_Archive_DB_TLog(string sSource, string sZipName)
                {
                    // Stays false on every path except the single branch where the zip was
                    // confirmed on disk.
                    bool bRecordAdded = false;
                    
                    try
                    {
                        //Zipping the database directories
                        XceedZipLib.XceedZip obj_xceedZip = new XceedZipLib.XceedZip();
                        XceedZipLib.xcdError xceedError;

                        obj_xceedZip.License("YOUR-XCEED-LICENSE-KEY");
                        // Clears any self-extractor messages and buttons left on the component and
                        // sets self-extractor overwrite behaviour before the archive is
                        // configured.
                        obj_xceedZip.SfxClearMessages();
                        obj_xceedZip.SfxClearButtons();
                        obj_xceedZip.SfxExistingFileBehavior = XceedZipLib.xcdSfxExistingFileBehavior.xseOverwrite;
                        obj_xceedZip.ProcessSubfolders = true;

                        // The archive sits beside sSource in its parent directory, not inside it,
                        // unless sSource ends with a separator.
                        obj_xceedZip.ZipFilename = Path.GetDirectoryName(sSource) + "\\" + sZipName;
                        obj_xceedZip.BasePath = sSource;
                        obj_xceedZip.FilesToProcess = "*";
                        // With PreservePaths off, files from nested folders are stored without
                        // their folder names. Two files with the same name in different subfolders
                        // therefore share one entry name.
                        obj_xceedZip.PreservePaths = false;

                        log.WriteLog("sSource - " + sSource, LOG0, SESSION_LOG, "S");
                        xceedError = obj_xceedZip.Zip();

                        if (xceedError == XceedZipLib.xcdError.xerNoError)
                        {
                            // A success code alone is not trusted; the file's presence is checked
                            // as well before reporting success.
                            if (!File.Exists(obj_xceedZip.ZipFilename))
                            {
                                log.WriteLog("Zip failed - " + obj_xceedZip.ZipFilename, LOG0, SESSION_LOG , "S");
                                log.WriteLog("Add_Archive_DB_TLog() Completed, but the Resulting Zip File was not created.", LOG0, SESSION_LOG, "SC");
                            }
                            else
                            {
                                    log.WriteLog("Zip completed - " + obj_xceedZip.ZipFilename, LOG0, SESSION_LOG, "S");

                                    bRecordAdded = true;
                                    log.WriteLog("Add_Archive_DB_TLog() Completed.", LOG0, SESSION_LOG, "SC");
                            }
                            
                        }
                        else
                        {
                            log.WriteLog("Zip failed - " + obj_xceedZip.ZipFilename, LOG0, SESSION_LOG, "S");
                            // The numeric error code is turned into the component's own
                            // description text for the log.
                            log.WriteLog("Error in Add_Archive_DB_TLog()." +  obj_xceedZip.GetErrorDescription(XceedZipLib.xcdValueType.xvtError, Convert.ToInt32(xceedError)).ToString(), LOG0, SESSION_LOG, "SC");
                        }
                    }
                    catch (Exception exp)
                    {
                        // Exceptions from the COM component end up here and the method returns
                        // false, the same result as a reported zip error.
                        log.WriteLog("Zip failed" , LOG0, SESSION_LOG, "S");
                        log.WriteLog("Excp(Add_Archive_DB_TLog) - " + exp.Message.ToString(), LOG0, SESSION_LOG, "S");
                    }

                    return bRecordAdded;
                }
                #endregion "Archive DB TLog"
                #region "Process_SQL_Plugin_Files_Old"
                /// <summary>
                /// Backs up one SQL Server database named by the file name of sFilepath. The data
                /// passes through six stages: connect, optional log shrink, choose the backup type,
                /// check the differential base file, run the backup and verify it, then catalog and
                /// close. Failures in the connect stage and the type stage count a scan exception,
                /// write an audit entry and stop the method. A shrink failure is only logged.
                /// </summary>
                private void Process_SQL_Plugin_Files_Old(string sFilepath)
                {
                    // Creates the backup agent and the ADO objects below through COM by CLSID
                    // rather than by a managed constructor.
                    SQLBackupAgent.SQLBackup objSQLBkup = (SQLBackupAgent.SQLBackup)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("7E32AD71-E758-455D-8956-E7DB781F624A")));
                    SQLPlugin sqlPlugin = new SQLPlugin();

                    string sFolder = "";
                    string sStamp = "";
                    string sFullBackupStamp = "";
                    string sError = "";
                    // Stays false unless get_Plugin_Backup_Type sets it. Its value is copied into
                    // sqlPlugin.FirstFull both before and after that call.
                    bool bFirstFull = false;
                    

                    try
                    {
                        log.WriteLog("Caling Process_SQL_Plugin_Files()...", LOG3, SESSION_LOG, "S");
                        log.WriteLog("IsSQLTempDatabase(Process_SQL_Plugin_Files) - " + BackupSetUp_INI_Info.IsSQLTempDatabase.ToString(), LOG3, SESSION_LOG, "S");
                        
                        // The incoming path is replaced. Only its file name is kept and placed
                        // under Preferences.TempPath in a "SQL Server" subfolder, and the backup
                        // file is written and read at this new path.
                        sFilepath = AppendBS(Preferences.TempPath ) + AppendBS("SQL Server") + Path.GetFileName(sFilepath);
                        sqlPlugin.FilePath = sFilepath;
                        sqlPlugin.FileName = Path.GetFileName(sqlPlugin.FilePath);
                        sqlPlugin.FileExt = new FileInfo(sqlPlugin.FilePath).Extension.ToString();
                        // Replace removes every occurrence of the extension text, not just the
                        // trailing one: "Sales.bak" becomes "Sales", and "my.bak.db.bak" becomes
                        // "my.db". The result is used as the database name for the backup and the
                        // LSN query.
                        sqlPlugin.FileName = sqlPlugin.FileName.Replace(sqlPlugin.FileExt, "");
                        sqlPlugin.FirstFull = bFirstFull;

                        ADODB.Connection ADO_Conn = (ADODB.Connection)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00000514-0000-0010-8000-00AA006D2EA4")));
                        // Tracks which built-in provider to try next. It starts at "0" and moves
                        // one step on each failed Open in the catch below.
                        string strProvider = "0";
                        string strConn = "";

                        try
                        {
                            // Without an instance name nothing is attempted. The return happens
                            // inside the outer try, so no audit entry or exception count is
                            // recorded.
                            if (string.IsNullOrEmpty(BackupSet_Info.SQL_Instance))
                            {
                                log.WriteLog("SQL Instance ", LOG0, BACKUP_LOG, "S");
                                return;
                            }

                            // Tries providers in turn until one connection opens. The order is
                            // SQLOLEDB.1 for "0", SQLNCLI for "1" (the final else), SQLNCLI10 for
                            // "2" and SQLNCLI11 for "3". After "3" fails the loop exits with the
                            // connection not open, and processing continues.
                            while (true)
                            {
                                // A configured provider name takes precedence and builds the same
                                // string on every pass. strProvider still advances in the catch,
                                // so that string is tried up to four times.
                                if (!string.IsNullOrEmpty(BackupSetUp_INI_Info.SQLProviderName))
                                {
                                    log.WriteLog("SQL Provider Name - " + BackupSetUp_INI_Info.SQLProviderName, LOG0, SESSION_LOG, "S");

                                   strConn = "Provider=" + BackupSetUp_INI_Info.SQLProviderName + ";Data Source=" + BackupSet_Info.SQL_Instance + ";Initial Catalog=master;Integrated Security=SSPI;Persist Security Info=False;";
                                   // SQL authentication replaces integrated security only when
                                   // both a user and a password are set; a user with an empty
                                   // password still uses SSPI.
                                   if (!string.IsNullOrEmpty(BackupSet_Info.SQL_User) && !string.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                       strConn = "Provider=" + BackupSetUp_INI_Info.SQLProviderName + ";Data Source=" + BackupSet_Info.SQL_Instance + ";User ID=" + BackupSet_Info.SQL_User + ";Password=" + BackupSet_Info.SQL_Pass + ";Initial Catalog=master;";
                                }
                                else
                                {
                                    if (strProvider == "0")
                                    {
                                        strConn = "Provider=SQLOLEDB.1;Data Source=" + BackupSet_Info.SQL_Instance + ";Initial Catalog=master;Integrated Security=SSPI;Persist Security Info=False;";
                                        if (!string.IsNullOrEmpty(BackupSet_Info.SQL_User) && !string.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                            strConn = "Provider=SQLOLEDB.1;Data Source=" + BackupSet_Info.SQL_Instance + ";User ID=" + BackupSet_Info.SQL_User + ";Password=" + BackupSet_Info.SQL_Pass + ";Initial Catalog=master;";
                                    }
                                    else if (strProvider == "2")
                                    {
                                        strConn = "Provider=SQLNCLI10;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;Trusted_Connection=yes;";
                                        if (!string.IsNullOrEmpty(BackupSet_Info.SQL_User) && !string.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                            strConn = "Provider=SQLNCLI10;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;User Id=" + BackupSet_Info.SQL_User + ";password=" + BackupSet_Info.SQL_Pass + ";";
                                    }
                                    else if (strProvider == "3")
                                    {
                                        strConn = "Provider=SQLNCLI11;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;Trusted_Connection=yes;";
                                        if (!string.IsNullOrEmpty(BackupSet_Info.SQL_User) && !string.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                            strConn = "Provider=SQLNCLI11;Server=" + BackupSet_Info.SQL_Instance + ";Database=master;User Id=" + BackupSet_Info.SQL_User + ";password=" + BackupSet_Info.SQL_Pass + ";";
                                    }
                                    else
                                    {
                                        strConn = "Provider=SQLNCLI;Server=" + BackupSet_Info.SQL_Instance + ";Integrated security=SSPI;database=master;";
                                        if (!string.IsNullOrEmpty(BackupSet_Info.SQL_User) && !string.IsNullOrEmpty(BackupSet_Info.SQL_Pass))
                                            strConn = "Provider=SQLNCLI;Server=" + BackupSet_Info.SQL_Instance + ";database=master;User Id=" + BackupSet_Info.SQL_User + ";password=" + BackupSet_Info.SQL_Pass + ";";
                                    }
                                }
                                
                                // Masks the password in the logged string by replacing its text
                                // with asterisks; when no password is set, the string is logged as
                                // is.
                                log.WriteLog("SQL-Conn - " + (string.IsNullOrEmpty(BackupSet_Info.SQL_Pass) ? strConn : strConn.Replace(BackupSet_Info.SQL_Pass, "********")), LOG0, SESSION_LOG, "S");
                                log.WriteLog("SQL-Timeout - " + RKey.SQL_Timeout, LOG0, SESSION_LOG, "S");

                                try
                                {
                                    ADO_Conn.ConnectionString = strConn;
                                    // The same registry timeout applies to both connecting and
                                    // running commands on this connection.
                                    ADO_Conn.ConnectionTimeout = RKey.SQL_Timeout;
                                    ADO_Conn.CommandTimeout = RKey.SQL_Timeout;
                                    ADO_Conn.CursorLocation = ADODB.CursorLocationEnum.adUseClient;
                                    ADO_Conn.Open("", "", "", -1);
                                    // The agent only receives the connection after Open succeeds;
                                    // on the fall-through after four failures it is never assigned
                                    // here.
                                    objSQLBkup.ADO_SQLConnection = ADO_Conn;
                                    break;
                                }
                                catch 
                                {
                                    // A bare catch drops the exception text, so provider failures
                                    // are not logged individually; only the last connection string
                                    // attempted appears in the log.
                                    if (strProvider == "0")
                                    {
                                        strProvider = "1";
                                        continue;
                                    }
                                    else if (strProvider == "1")
                                    {
                                        strProvider = "2";
                                        continue;
                                    }
                                    else if (strProvider == "2")
                                    {
                                        strProvider = "3";
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }

                                }
                            }

                        }
                        catch (Exception exp)
                        {
                            // This catch is reached only by exceptions outside the per-provider
                            // try, such as reading the settings or building strings.
                            Counter.Scan_ExcpCount++;
                            Append_BackupAuditLog(sFilepath, "Error in Backing up SQL Database", 957, 0.00);
                            log.WriteLog("Excp(Process_SQL_Plugin_Files) (1) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            return;
                        }

                        try
                        {
                            // Shrinking runs before the backup, so the log purge happens ahead of
                            // the backup and its size measurement. The fixed three-second sleep
                            // then holds this thread before continuing.
                            if (RKey.SQL_ShrinkDB)
                            {
                                log.WriteLog("Purge SQL-Transaction logs(Start) - DBName - " + Path.GetFileNameWithoutExtension(sFilepath), LOG0, SESSION_LOG, "S");

                                ShrinkDBCL.ShrinkDBClassLibrary objShrinkDBCL = new ShrinkDBCL.ShrinkDBClassLibrary();
                                StatuslblBackup.Text = "Purging SQL TransactionLog...";
                            
                                objShrinkDBCL.ShrinkLog(BackupSet_Info.SQL_Instance, Path.GetFileNameWithoutExtension(sFilepath), BackupSet_Info.SQL_User, BackupSet_Info.SQL_Pass, "no");
                                Thread.Sleep(3000);

                                log.WriteLog("Purge SQL-Transaction logs(End) - DBName - " + Path.GetFileNameWithoutExtension(sFilepath), LOG0, SESSION_LOG, "S");

                            }
                            else
                            {
                                log.WriteLog("ShrinkDB Status - " + RKey.SQL_ShrinkDB.ToString(), LOG0, SESSION_LOG, "S");
                            }
                            
                        }
                        catch(Exception exp)
                        {
                            // A shrink failure is logged only, and the backup proceeds with the
                            // log unchanged.
                            log.WriteLog("Excp(Process_SQL_Plugin_Files)(PurgeLogs) - " + exp.Message.ToString(), LOG0, SESSION_LOG, "S");
                        }

                        #region "Get Plugin Type"
                        try
                        {
                            // SD_Full forces a full backup without asking get_Plugin_Backup_Type.
                            // In that branch sFullBackupStamp is still the empty string it started
                            // with.
                            if (BackupSet_Info.BackupType == BackupType.SD_Full)
                            {
                                sqlPlugin.DepFolder = "Full";
                                sqlPlugin.PluginBkupType = "Full";
                                sqlPlugin.FullBackupStamp = sFullBackupStamp;
                                sqlPlugin.SQLBackupType = 0; //FULL
                            }
                            else
                            {

                                log.WriteLog("Caling get_Plugin_Backup_Type(2)...", LOG3, SESSION_LOG, "S");
                                // Returns the plugin backup type and fills the dependency folder,
                                // the last full-backup stamp and the first-full flag through the
                                // out parameters. The local sFullBackupStamp is kept for the
                                // comparison after the backup.
                                sqlPlugin.PluginBkupType = get_Plugin_Backup_Type(sqlPlugin.FilePath, out sFolder, out sFullBackupStamp, out bFirstFull);
                                
                                sqlPlugin.DepFolder = sFolder;
                                sqlPlugin.FullBackupStamp = sFullBackupStamp;
                                sqlPlugin.FirstFull = bFirstFull;

                            }


                            // Settings override everything chosen above. Differentials disallowed
                            // or ForceFull set make this a full backup whatever
                            // get_Plugin_Backup_Type returned.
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
                                sqlPlugin.DepFolder = "Full";
                                sqlPlugin.PluginBkupType = "Full";
                                sqlPlugin.FullBackupStamp = sFullBackupStamp;
                                sqlPlugin.SQLBackupType = 0; //FULL
                            }
                            else if (sqlPlugin.PluginBkupType == "Full")
                            {
                                sqlPlugin.DepFolder = "Full";
                                sqlPlugin.PluginBkupType = "Full";
                                sqlPlugin.SQLBackupType = 0; //FULL
                            }
                            else if (sqlPlugin.PluginBkupType == "Differential")
                            {
                                // A differential needs a known full-backup stamp. With none, it is
                                // downgraded to Full here and the folder and type are set to
                                // match.
                                if (!string.IsNullOrEmpty(sFullBackupStamp))
                                {
                                    //DIFF
                                    log.WriteLog("Differential Backup Routine(FullBackupStamp(2) - (" + sFullBackupStamp + ")", LOG0, SESSION_LOG, "S");
                                    sqlPlugin.SQLBackupType = 1;  //DIFF
                                }
                                else
                                {
                                    //FULL
                                    log.WriteLog("Checkpoint log sequence not found for the sql database, Perform full backup", LOG0, SESSION_LOG, "S");
                                    sqlPlugin.SQLBackupType = 0;  //FULL
                                    sqlPlugin.DepFolder = "Full";
                                    sqlPlugin.PluginBkupType = "Full";
                                }
                            }
                            else
                            {
                                // Any type other than "Full" or "Differential" is run as a
                                // differential with SQLBackupType 1, while PluginBkupType keeps
                                // its value.
                                log.WriteLog("Differential Backup Routine", LOG0, SESSION_LOG, "S");
                                sqlPlugin.SQLBackupType = 1;  //DIFF
                            }
                        }
                        catch (Exception exp)
                        {
                            Counter.Scan_ExcpCount++;
                            Append_BackupAuditLog(sFilepath, "Error in Backing up SQL Database", 957, 0.00);
                            log.WriteLog("Excp(Process_SQL_Plugin_Files) (2) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            return;
                        }
                        #endregion "Get Plugin Type"

                        // The base-file check applies only to differentials; full backups skip
                        // get_BasePatch_Values entirely.
                        if (sqlPlugin.SQLBackupType != 0)
                        {
                            get_BasePatch_Values(sFilepath);

                            // A differential depends on the base file named in the catalog. If a
                            // base name is known for a non-zero CatalogID but the file is gone
                            // from DRATEREL_TEMPPATH, the backup is turned into a Full. The
                            // missing name is kept in Last_BasePatchName.
                            if (objBitBkup.CatalogID != 0 && !string.IsNullOrEmpty(objBitBkup.BasePatchName) && !File.Exists(AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName))
                            {
                                log.WriteLog("Base file not exists, do full backup - " + AppendBS(DRATEREL_TEMPPATH) + objBitBkup.BasePatchName, LOG0, BACKUP_LOG, "S");
                                objBitBkup.Last_BasePatchName = objBitBkup.BasePatchName;
                                sqlPlugin.SQLBackupType = 0;  //FULL
                                sqlPlugin.DepFolder = "Full";
                                sqlPlugin.PluginBkupType = "Full";
                            }
                        }


                        // Runs the backup, retrying at most once. Each retry path first switches
                        // PluginBkupType to "Full", and every pass made as "Full" ends in a break,
                        // so the loop runs at most twice.
                        while (true)
                        {
                            log.WriteLog("Performing Backup - Database: " + sqlPlugin.FileName, LOG3, SESSION_LOG, "S");
                            log.WriteLog("SQL - step 1 - " + sqlPlugin.SQLBackupType, LOG3, SESSION_LOG, "S");
                            //remove any existing sql file
                            try
                            {
                                // Deletes any backup file left from an earlier run or a failed
                                // pass before writing a new one; deletion errors are ignored.
                                if (File.Exists(sqlPlugin.FilePath))
                                    File.Delete(sqlPlugin.FilePath);
                            }
                            catch { }

                            // SQLBackupType is used as an index into the declared values of
                            // BackupTypes. 0 selects the first declared value and 1 the second,
                            // which the code treats as full and differential.
                            if (objSQLBkup.BackupDatabase(sqlPlugin.FileName, sqlPlugin.FilePath, (SQLBackupAgent.BackupTypes)Enum.GetValues(typeof(SQLBackupAgent.BackupTypes)).GetValue(sqlPlugin.SQLBackupType)))
                            {
                                log.WriteLog("Verifying SQL Server Backup. Database: " + sqlPlugin.FileName, LOG1, BACKUP_LOG, "S");

                                // A failed verification triggers a retry only for differentials. A
                                // full backup that fails verification still goes on to the catalog
                                // step below without a stamp being read.
                                if (!objSQLBkup.VerifyBackup(sqlPlugin.FilePath))
                                {
                                    log.WriteLog("SQL Server Backup Verfication Failed. Database: " + sqlPlugin.FileName + " The Backup may still be Successful", LOG0, BACKUP_LOG, "S");
                                    if (sqlPlugin.PluginBkupType == "Differential")
                                    {
                                        log.WriteLog("Retry full backup", LOG3, SESSION_LOG, "S");
                                        sqlPlugin.FullBackupStamp = "";
                                        sqlPlugin.DepFolder = "Full";
                                        sqlPlugin.PluginBkupType = "Full";
                                        

                                        //remove any existing sql file
                                        try
                                        {
                                            if (File.Exists(sqlPlugin.FilePath))
                                                File.Delete(sqlPlugin.FilePath);
                                        }
                                        catch { }

                                        sqlPlugin.SQLBackupType = 0;//FULL
                                        continue;
                                    }
                                }
                                else
                                {
                                    log.WriteLog("SQL - step 2 - Successfully verified.", LOG3, SESSION_LOG, "S");

                                    log.WriteLog("sbkLastFullBackupLSN(2) - " + objSQLBkup.GetBackupFileProperty(sqlPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkLastFullBackupLSN), LOG3, SESSION_LOG, "S");//LSN of last full backup, used for only Diff
                                    log.WriteLog("sbkCheckPointLSN(2) - " + objSQLBkup.GetBackupFileProperty(sqlPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkCheckPointLSN), LOG3, SESSION_LOG, "S"); //LSN of either FULL or DIFF

                                    if (sqlPlugin.PluginBkupType == "Differential")
                                    {
                                        sStamp = objSQLBkup.GetBackupFileProperty(sqlPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkLastFullBackupLSN);//LSN of last full backup, used for only Diff
                                        log.WriteLog("strRetStamp(3) - " + sStamp, LOG3, SESSION_LOG, "S");
                                        log.WriteLog("strFullBackupStamp(3) - " + sFullBackupStamp, LOG3, SESSION_LOG, "S");

                                        // Compares the backup's last-full LSN with the stamp from
                                        // get_Plugin_Backup_Type (the local, not sqlPlugin's). A
                                        // mismatch means the differential was taken against a
                                        // different full backup, so a full backup is taken
                                        // instead.
                                        if (sStamp != sFullBackupStamp)
                                        {
                                            //DIFF, previous full is not same
                                            log.WriteLog("Differential integrity of the database failed, Perform full backup", LOG0, BACKUP_LOG, "S");
                                            sqlPlugin.FullBackupStamp = "";
                                            sqlPlugin.DepFolder = "Full";
                                            sqlPlugin.PluginBkupType = "Full";
                                            

                                            //remove any existing sql file
                                            try
                                            {
                                                if (File.Exists(sqlPlugin.FilePath))
                                                    File.Delete(sqlPlugin.FilePath);
                                            }
                                            catch { }

                                            sqlPlugin.SQLBackupType = 0;//FULL
                                            continue;
                                        }
                                        else
                                        {
                                            log.WriteLog("SQL - step 2.1 ", LOG3, SESSION_LOG, "S");
                                            // A verified differential stores no stamp of its own;
                                            // only full backups carry FullBackupStamp forward.
                                            sqlPlugin.FullBackupStamp = "";
                                        }
                                    }
                                    else
                                    {
                                        log.WriteLog("SQL - step 2.2 ", LOG3, SESSION_LOG, "S");
                                        // A full backup records its checkpoint LSN as the stamp
                                        // that later differentials are compared against.
                                        sqlPlugin.FullBackupStamp = objSQLBkup.GetBackupFileProperty(sqlPlugin.FilePath, SQLBackupAgent.BackupFileProperties.sbkCheckPointLSN); //LSN of either FULL or DIFF
                                        
                                        if (string.IsNullOrEmpty(sqlPlugin.FullBackupStamp))
                                        {
                                            // When the file property is empty, the stamp is read
                                            // from the server instead. get_CheckPointLSN closes
                                            // the connection passed to it, so ADO_Conn is no
                                            // longer open after this call.
                                            sqlPlugin.FullBackupStamp = get_CheckPointLSN(ADO_Conn, sqlPlugin.FileName);
                                            log.WriteLog("FullBackupStamp(N) - " + sqlPlugin.FullBackupStamp, LOG3, SESSION_LOG, "S");
                                        }

                                    }
                                }

                                log.WriteLog("SQL - step 3 - " + sqlPlugin.FilePath, LOG3, SESSION_LOG, "S");
                                log.WriteLog("FullBackupStamp(2) - " + sqlPlugin.FullBackupStamp, LOG3, SESSION_LOG, "S");
                                log.WriteLog("PluginBkupType(2) - " + sqlPlugin.PluginBkupType, LOG3, SESSION_LOG, "S");

                                
                                // sFilepath and sqlPlugin.FilePath hold the same path here, so
                                // size and time describe the backup file just written.
                                sqlPlugin.FileSize = new FileInfo(sFilepath).Length;
                                sqlPlugin.ModifiedDate = File.GetLastWriteTimeUtc(sFilepath);



                                // Backup type 4 bypasses the catalog and filters; the file goes to
                                // process_BB_Plugins, with the third argument true for a full
                                // backup and false for a differential.
                                if (BackupSet_Info.BackupType != 4)
                                {
                                    // When LimitExceeded_Filters returns true, the empty block
                                    // means the backup is neither cataloged nor passed on.
                                    if (LimitExceeded_Filters(sFilepath, sqlPlugin.FileSize))
                                    { }
                                    else if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                    {
                                        Append_Catalog_SQL_Plugin_SQLTDB(sqlPlugin);
                                        Update_BTemp_Table();
                                    }
                                    else
                                    { 
                                        Append_Catalog_SQL_Plugin(sqlPlugin); 
                                    }
                                }
                                else
                                {
                                    if (sqlPlugin.SQLBackupType == 0)
                                    {
                                        process_BB_Plugins(sFilepath, sqlPlugin.DepFolder, true, sqlPlugin.FirstFull, sqlPlugin.FullBackupStamp);
                                    }
                                    else
                                    {
                                        process_BB_Plugins(sFilepath, sqlPlugin.DepFolder, false, sqlPlugin.FirstFull, sqlPlugin.FullBackupStamp);
                                    }
                                }
                                break;
                            }
                            else
                            {
                                // BackupDatabase returned false. A differential is switched to
                                // Full and the loop repeats without continue, while a full failure
                                // is counted and ends the loop.
                                log.WriteLog("SQL - step 4 ", LOG3, SESSION_LOG, "S");

                                if (sqlPlugin.PluginBkupType == "Differential")
                                {
                                    sError = objSQLBkup.GetErrors(true);
                                    log.WriteLog("SQL Server Backup Failed. Database: " + sqlPlugin.FileName + ", Reason: " + sError, LOG0, BACKUP_LOG, "S");
                                    
                                    log.WriteLog("Retry full backup", LOG3, SESSION_LOG, "S");
                                    sqlPlugin.FullBackupStamp = "";
                                    sqlPlugin.DepFolder = "Full";
                                    sqlPlugin.PluginBkupType = "Full";

                                    //remove any existing sql file
                                    try
                                    {
                                        if (File.Exists(sqlPlugin.FilePath))
                                            File.Delete(sqlPlugin.FilePath);
                                    }
                                    catch { }

                                    sqlPlugin.SQLBackupType = 0;//FULL
                                }
                                else
                                {
                                    log.WriteLog("SQL - step 5 ", LOG3, SESSION_LOG, "S");

                                    // GetErrors supplies the reason text for the log; the failure
                                    // is counted in Files_Inserted_Excp rather than
                                    // Scan_ExcpCount.
                                    sError = objSQLBkup.GetErrors(true);
                                    Counter.Files_Inserted_Excp++;
                                    log.WriteLog("SQL Server Backup Failed. Database: " + sqlPlugin.FileName + ", Reason: " + sError, LOG0, BACKUP_LOG, "S");
                                    break;
                                }
                            }
                        }

                        try
                        {
                            // State 1 is ADO's open state; the connection is closed only if it is
                            // still open, which it is not after get_CheckPointLSN has run.
                            if (ADO_Conn.State == 1)
                                ADO_Conn.Close();
                        }
                        catch (Exception exp)
                        {
                            log.WriteLog("Excp(Process_SQL_Plugin_Files)(ADO_Conn.Close) - " + exp.Message.ToString(), LOG0, SESSION_LOG, "S");
                        }
                    }
                    catch (Exception exp)
                    {
                        // Any exception not handled by the inner blocks lands here, including ones
                        // thrown during the backup loop or cataloging, and is recorded the same
                        // way as the earlier stage failures.
                        Counter.Scan_ExcpCount++;
                        Append_BackupAuditLog(sFilepath, "Error in Backing up SQL Database", 957, 0.00);
                        log.WriteLog("Excp(Process_SQL_Plugin_Files) (3) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                }


                /// <summary>
                /// Returns differential_base_lsn as text for the database named sFilename, taken
                /// from the first matching row of sys.master_files. It returns "" when there are no
                /// rows or on any error. It closes both the recordset and the connection it was
                /// given on success.
                /// </summary>
                private string get_CheckPointLSN(ADODB.Connection ADO_Con, string sFilename)
                {
                    // Single quotes in the name are doubled so the name stays a literal: O'Neil
                    // becomes 'O''Neil'. The query excludes database IDs 1 and 2 and file ID 2.
                    string sQry = "SELECT mf.differential_base_lsn AS CP_LSN FROM sys.master_files mf JOIN sys.databases d on mf.database_id = d.database_id " +
                                  " WHERE mf.database_id not in ('1','2') AND mf.file_id <> '2' AND d.[name] = '" + (sFilename ?? "").Replace("'", "''") + "'";

                    string sCP_LSN = "";

                    try
                    {
                        log.WriteLog("sQry - " + sQry, LOG3, SESSION_LOG, "S");
                        
                        ADODB.Recordset objADO_Rs = (ADODB.Recordset)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00000535-0000-0010-8000-00AA006D2EA4")));
                        objADO_Rs.Open(sQry, ADO_Con, ADODB.CursorTypeEnum.adOpenKeyset, ADODB.LockTypeEnum.adLockOptimistic, -1);

                        // Reads at most one row; both the success path and the catch break out
                        // after the first row.
                        while (!objADO_Rs.EOF)
                        {

                            try
                            {
                                sCP_LSN = objADO_Rs.Fields["CP_LSN"].Value.ToString();
                                break;
                            }
                            catch
                            {
                                break;
                            }
                        }
                        objADO_Rs.Close();
                        // Closing the caller's connection here means the caller cannot run further
                        // commands on it without reopening.
                        ADO_Con.Close();
                    }
                    catch (Exception exp)
                    {
                        log.WriteLog("Excp(get_CheckPointLSN) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");
                    }
                    // A null column value becomes "" through ToString, the same result as no row
                    // at all.
                    return sCP_LSN;
                }


                /// <summary>
                /// Finds the newest catalog row for this file's name under the 'Full' dependent
                /// folder in the current set with TrfResult 0. It returns only an extension:
                /// ".rbsqlx" if that row's file name ends with it, ".rbsql" for any other name, and
                /// "" when no row is found or the query throws.
                /// </summary>
                private string get_LastBackup_Filename(string sFilepath)
                {
                    string sFilename = "";

                    try
                    {
                        // LIKE '%name%' matches any catalog file name containing this name, so
                        // "Sales" also matches "Sales2"; ORDER BY ID descending makes row 0 the
                        // newest match.
                        string sQry = "SELECT [ID], [Filename] FROM [Catalog]  WHERE [Filename] LIKE '%" + (Path.GetFileName(sFilepath) ?? "").Replace("'", "''") + "%' AND DependentFolder='Full' AND  SetNameID = " + BackupSet_Info.SetNameID + " AND TrfResult = 0  ORDER BY [ID] Desc;";
                        log.WriteLog("sQry - " + sQry, LOG3, SESSION_LOG, "S");

                        DataTable dtCat = RBScanningDAL.get_Data(sQry, "dtLastBackup");

                        long ID = 0;
                        if (dtCat != null && dtCat.Rows.Count > 0)
                        {
                            // DBNull values become "" and 0, and ID is read only to be logged.
                            sFilename = Convert.ToString(dtCat.Rows[0]["Filename"] == DBNull.Value ? "" : Convert.ToString(dtCat.Rows[0]["Filename"]));
                            ID = Convert.ToInt32(dtCat.Rows[0]["ID"] == DBNull.Value ? 0 : Convert.ToInt32(dtCat.Rows[0]["ID"]));
                            log.WriteLog("get_LastBackup_Filename() - [" + ID + "]=>" + sFilename, LOG0, SESSION_LOG, "S");
                        }
                    }
                    catch (Exception exp)
                    {
                        log.WriteLog("Excp(get_LastBackup_Filename) - " + exp.Message.ToString(), LOG0, BACKUP_LOG, "S");

                    }
                    // Example: "Sales_20.rbsqlx" yields ".rbsqlx", while "Sales_20.rbsql" or any
                    // other non-empty name yields ".rbsql".
                    if (!string.IsNullOrEmpty(sFilename))
                    {
                        if (sFilename.EndsWith(".rbsqlx"))
                            sFilename = ".rbsqlx";
                        else
                            sFilename = ".rbsql";
                    }
                    return sFilename;
                }


                #endregion "Process_SQL_Plugin_Files_Old"

        #endregion

    }
}
