/*
 * Finds the MySQL and PostgreSQL dump executables and adds one row per dump file to the [Catalog]
 * table of the current transaction database. The executable search tries a path saved in
 * BackupSetUp.ini, then Windows service entries in the registry, then a fixed install path. The
 * result is saved back to the INI file and BackupSet_Info only when that file exists on disk. Both
 * catalog methods share the form's Counter, BackupSet_Info and Sch_Prop state: gen_Trans_DB may
 * start a new transaction database at set running totals, then one OleDb INSERT runs, retrying on
 * lock messages and raising the Counter totals only after it succeeds.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;



namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        #region "Other SQL Server Code..."
        /// <summary>
        /// IsMySQL true looks for mysqldump.exe and false looks for pg_dump.exe. Nothing is
        /// returned: the result goes to BackupSet_Info.MySQL_EXE_Path or PSQL_EXE_Path and to the
        /// INI file. Neither is touched when the final candidate is missing on disk, so a caller
        /// must not assume the field changed after this call.
        /// </summary>
        private void getEXEPath_OtherSQL(bool IsMySQL)
        {
            try
            {
                log.WriteLog("getEXEPath_OtherSQL - " + IsMySQL.ToString(), LOG3, DEBUG_LOG, "S");
                // sTemp carries the candidate path through every stage. An empty value at any
                // stage means nothing has been found yet and moves the search on to the next
                // source.
                string sTemp = "";

                // The INI file sits beside the running executable, and both the read at the start
                // and the write at the end use section NGClient, so a path saved by one run is the
                // first candidate on the next run.
                INIFile objBackupSetUP_INIfile = new INIFile(Path.Combine(Application.StartupPath, "BackupSetUp.ini"));
                
                if (IsMySQL)
                {
                    try
                    {
                        // The saved value is the full path written at the end of this method. Only
                        // its folder is kept and mysqldump.exe is appended again, so a saved path
                        // to any file in that folder still leads to the dump tool. A saved path
                        // that no longer exists is dropped, and the registry search runs instead.
                        sTemp = objBackupSetUP_INIfile.IniReadValue("NGClient", "MySQLExePath", "");
                        if (!string.IsNullOrEmpty(sTemp) && Delimon.Win32.IO.File.Exists(sTemp))
                        {
                            sTemp = AppendBS(Path.GetDirectoryName(sTemp)) + "mysqldump.exe";
                        }
                        else
                        {
                            sTemp = "";
                        }
                        log.WriteLog("sTemp(1) - " + sTemp, LOG3, DEBUG_LOG, "S");

                        // Read from Registry...
                        if (string.IsNullOrEmpty(sTemp))
                        {
                            // Service keys are probed in the order MYSQL80, MYSQL56, MYSQL57, and
                            // the first non-empty ImagePath wins. When several of these services
                            // are registered, the MYSQL80 entry is therefore preferred.
                            sTemp = ReadRegistry(Microsoft.Win32.Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Services\\MYSQL80", "ImagePath", "");
                            log.WriteLog("sTemp(2) - " + sTemp, LOG3, DEBUG_LOG, "S");
                            if (string.IsNullOrEmpty(sTemp))
                            {
                                sTemp = ReadRegistry(Microsoft.Win32.Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Services\\MYSQL56", "ImagePath", "");
                            }
                            if (string.IsNullOrEmpty(sTemp))
                            {
                                sTemp = ReadRegistry(Microsoft.Win32.Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Services\\MYSQL57", "ImagePath", "");
                            }
                            log.WriteLog("sTemp(3) - " + sTemp, LOG3, DEBUG_LOG, "S");

                            // Without any registry hit, the fixed MySQL Server 8.0 path is used.
                            // Whether that file exists is checked only at the end, before anything
                            // is saved.
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                // ImagePath holds the quoted server executable followed by its
                                // arguments. Substring(1, IndexOf("--") - 3) drops the opening
                                // quote, the closing quote and the one space before the arguments.
                                // For "C:\b\m.exe" --x, the "--" sits at index 13, so Substring(1,
                                // 10) yields C:\b\m.exe, whose folder C:\b then gets mysqldump.exe
                                // appended.
                                if (sTemp.Contains("--"))
                                {
                                    sTemp = sTemp.Substring(1, sTemp.IndexOf("--")-3);
                                }
                                sTemp = AppendBS(Path.GetDirectoryName(sTemp)) + "mysqldump.exe";
                            }
                            else
                                sTemp = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\mysqldump.exe";
                        }

                        log.WriteLog("sTemp(4) - " + sTemp, LOG3, DEBUG_LOG, "S");
                    }
                    catch
                    {
                        sTemp = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\mysqldump.exe";
                    }

                    // This is a final guard, so the existence check below always tests a concrete
                    // path.
                    if (string.IsNullOrEmpty(sTemp))
                    {
                        sTemp = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\mysqldump.exe";
                    }

                    // Only a path that exists is saved. If even the default is missing, the INI
                    // entry and BackupSet_Info.MySQL_EXE_Path keep whatever values they held
                    // before this call.
                    if (Delimon.Win32.IO.File.Exists(sTemp))
                    {
                        objBackupSetUP_INIfile.IniWriteValue("NGClient", "MySQLExePath", sTemp);
                        BackupSet_Info.MySQL_EXE_Path = sTemp;
                    }
                }
                else
                {
                    try
                    {
                        // This follows the same scheme as the MySQL branch, using INI key
                        // PSQLExePath and appending pg_dump.exe to the saved path's folder.
                        sTemp = objBackupSetUP_INIfile.IniReadValue("NGClient", "PSQLExePath", "");
                        if (!string.IsNullOrEmpty(sTemp) && Delimon.Win32.IO.File.Exists(sTemp))
                        {
                            sTemp = AppendBS(Path.GetDirectoryName(sTemp)) + "pg_dump.exe";
                        }
                        else
                        {
                            sTemp = "";
                        }
                        log.WriteLog("sTemp(1) - " + sTemp, LOG3, DEBUG_LOG, "S");

                        // Read from Registry...
                        if (string.IsNullOrEmpty(sTemp))
                        {
                            // Instead of fixed key names, every subkey under Services is scanned,
                            // and the first one whose lower-cased name starts with postgresql is
                            // used. Registry enumeration order decides the winner when several
                            // match. A failure anywhere in this block, including a missing
                            // Services key, lands in the catch below and yields the default path.
                            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services");
                            string[] keys = rk.GetSubKeyNames();
                            foreach (string sServiceKey in keys)
                            {
                                if (sServiceKey.ToLower().StartsWith("postgresql"))
                                {
                                    // RegistryKey.GetValue returns null when the key has no
                                    // ImagePath value. ToString on that null then throws, and the
                                    // catch below supplies the default path.
                                    sTemp = rk.OpenSubKey(sServiceKey).GetValue("ImagePath").ToString();

                                    if (!string.IsNullOrEmpty(sTemp))
                                    {
                                        // Here the arguments start at runservice, and the same
                                        // arithmetic strips both quotes and the space. For
                                        // "C:\p\bin\pg_ctl.exe" runservice -N x, runservice is at
                                        // index 22, so Substring(1, 19) yields
                                        // C:\p\bin\pg_ctl.exe, and pg_dump.exe is appended to its
                                        // folder C:\p\bin.
                                        if (sTemp.Contains("runservice"))
                                        {
                                            sTemp = sTemp.Substring(1, sTemp.IndexOf("runservice") - 3);
                                        }
                                        sTemp = AppendBS(Path.GetDirectoryName(sTemp)) + "pg_dump.exe";
                                        // The break stops the scan at the first matching service
                                        // on either branch, so later postgresql keys are never
                                        // examined.
                                        break;
                                    }
                                    else
                                    {
                                        // An empty ImagePath takes the fixed PostgreSQL 11 path
                                        // instead of moving on to the next matching service key.
                                        sTemp = @"C:\Program Files\PostgreSQL\11\bin\pg_dump.exe";
                                        break;
                                    }
                                }
                            }
                            log.WriteLog("sTemp(2) - " + sTemp, LOG3, DEBUG_LOG, "S");

                        }
                    }
                    catch (Exception ex)
                    {
                        sTemp = @"C:\Program Files\PostgreSQL\11\bin\pg_dump.exe";
                    }

                    // This is reached when no service name starts with postgresql, because sTemp
                    // is still empty after the loop.
                    if (string.IsNullOrEmpty(sTemp))
                    {
                        sTemp = @"C:\Program Files\PostgreSQL\11\bin\pg_dump.exe";
                    }

                    // As in the MySQL branch, only an existing file is saved to PSQLExePath and
                    // BackupSet_Info.PSQL_EXE_Path. Otherwise both keep their earlier values.
                    if (Delimon.Win32.IO.File.Exists(sTemp))
                    {
                        objBackupSetUP_INIfile.IniWriteValue("NGClient", "PSQLExePath", sTemp);
                        BackupSet_Info.PSQL_EXE_Path = sTemp;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the inner lookups reach here, such as opening or writing
                // the INI file. They are logged, and the method returns with the path fields as
                // they were.
                log.WriteLog("Excp(getEXEPath_OtherSQL) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }

        /// <summary>
        /// Adds one catalog row for a dump file described by objSQLPlugin; IsMySQL selects the
        /// Plugin column and the ScanEngine backup type. Nothing is returned, and a failed insert
        /// is only logged without adding to Counter.Files_Inserted_Excp, so failures here do not
        /// move the running total used for the transaction database thresholds.
        /// </summary>
        private void Append_Catalog_Other_SQL_Plugins(SQLPlugin objSQLPlugin, bool IsMySQL)
        {
            // j and k count retries for the two lock messages separately. They are declared above
            // the retry label, so they keep their values across jumps and cap each kind at
            // MDB_RETRY_COUNT retries. In all, that allows up to twice MDB_RETRY_COUNT fresh
            // connections for one file.
            int j = 0;
            int k = 0;
            string sSQLString;

            try
            {
                // This is checked once, on entry, and ToUpper makes the match case-insensitive. A
                // cancel or a quota stop that arrives while the retries below are running does not
                // interrupt them.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return;
                }
                log.WriteLog("Calling Append_Catalog_OTHER_SQL_Plugin()...", LOG3, SESSION_LOG, "S");

                // A new transaction database is generated when none exists yet. It is generated
                // again at running totals (inserted plus failed) of 100, 600, 1600, 6600 and
                // 11600, gaps of 100, 500, 1000, 5000 and 5000. After that it comes every
                // iTrans_DB_Rec_Count files past 11600; with iTrans_DB_Rec_Count 5000 that is
                // 16600, 21600 and so on. The test runs before this row is inserted, so the total
                // counts earlier files only.
                if (iTrans_DB_Count == 0)
                {
                    gen_Trans_DB();          //it will overcome intscan size<100 for transaction database generation
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 100)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 600)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1600)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6600)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 11600)
                {
                    gen_Trans_DB();
                }
                else if (iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 11600 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 11600) % iTrans_DB_Rec_Count == 0)
                {
                    // It will generate transaction database for with 100 records but
                    // but if the last file does not meet IF condition
                    // to overcome that situation following condition is added
                    gen_Trans_DB();
                }

                // OleDb binds parameters by position, not by name, so the AddWithValue calls below
                // must follow this column list exactly. Adding or moving a column means placing
                // its AddWithValue call at the same position.
                sSQLString = "INSERT INTO [Catalog]([DateStamp], SetNameID, Extension, [File], Attributes, [Filename]," +
                       " StoreName, LongPathID, OrigSize, EncryptMethod, " +
                       " BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID, " +
                       " SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID) " +
                       " VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, " +
                       " @StoreName, @LongPathID, @OrigSize, @EncryptMethod, " +
                       " @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID, " +
                       " @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";

                // Each goto to this label leaves the using blocks, which disposes the command and
                // the connection and runs the finally. Control then returns here to open a fresh
                // connection and rebuild every parameter. gen_Trans_DB and the SQL text sit above
                // the label, so a retry does not repeat them.
                retryMDBExec0:
                using (OleDbConnection cn = new OleDbConnection(DBConn.ConnString_TransDB))
                {
                    // Open sits outside the try below, so a failure to open the transaction
                    // database is never retried. It goes straight to the outermost catch, is only
                    // logged, and the file gets no catalog row.
                    cn.Open();
                    try
                    {
                        using (OleDbCommand cmd = new OleDbCommand(sSQLString, cn))
                        {
                            try
                            {
                                // Job Monitor Folders...
                                if (intScanSize > 0 && Counter.Files_Inserted % intScanSize == 0)
                                {
                                    if (Counter.Files_Inserted != 0)
                                    {
                                        // Folder creation...
                                        if (intIncCount > 0)
                                        {
                                            IncrementFolder(BackupSet_Info.Next_SubFolder, true);
                                            log.WriteLog("Reset SubFolder - " + BackupSet_Info.Next_SubFolder.ToString(), LOG0, SESSION_LOG, "S");
                                        }

                                        intIncCount += 1;
                                    }
                                    else
                                    {
                                        intIncCount += 1;
                                    }
                                }

                                // DateStamp, and later ModifiedDate, are stored as text from
                                // DateTime.ToString, so their format follows the current culture.
                                cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                // File holds the path upper-cased, while Filename holds the same
                                // path exactly as given.
                                cmd.Parameters.AddWithValue("@File", objSQLPlugin.FilePath.ToUpper());
                                // Attributes is filled from Preferences.EncryptPW converted to
                                // text.
                                cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                cmd.Parameters.AddWithValue("@Filename", objSQLPlugin.FilePath);

                                try
                                {
                                    GenerateStoreName objStoreName = new GenerateStoreName();
                                    // Files_Inserted + 1 is the next one-based file number,
                                    // because Files_Inserted rises only after this row's insert
                                    // succeeds. A retried insert therefore asks for the same
                                    // number again. The last argument is "MySQL Server" for both
                                    // engines.
                                    var rt = objStoreName.StoreNameCreate(objSQLPlugin.FilePath, BackupSet_Info.Next_Extension.ToUpper(),
                                                                                                    Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "MySQL Server");
                                    // These static ScanEngine fields are set after StoreNameCreate
                                    // has run, so they describe this file for whatever reads them
                                    // later. FileCount uses the same one-based number passed
                                    // above.
                                    ScanLibrary.ScanEngine.SFext = BackupSet_Info.Next_Extension.ToUpper();
                                    if (IsMySQL)
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "MySQL";
                                    else
                                        ScanLibrary.ScanEngine.sBit_Backuptype = "PostgreSQL";
                                    ScanLibrary.ScanEngine.SBackup_Type = BackupSet_Info.BackupType;
                                    ScanLibrary.ScanEngine.SplgnType = 0;
                                    ScanLibrary.ScanEngine.FileCount = Counter.Files_Inserted + 1;

                                    cmd.Parameters.AddWithValue("@StoreName", rt);

                                    // LongPathID and LPathID are fixed at 0 here. Rows from this
                                    // method never take the LPathID branch used by
                                    // Append_Catalog_BitBkup_Other_SQL_Plugins.
                                    cmd.Parameters.AddWithValue("@LongPathID", 0);
                                    cmd.Parameters.AddWithValue("@OrigSize", objSQLPlugin.FileSize);
                                    cmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                    // Temporary STS Patch...
                                    try
                                    {
                                        // A modified date later than dateMax is replaced by the
                                        // current time, both in the row and on the file itself. A
                                        // failure to set the file time is swallowed, so the row is
                                        // still written with the new date.
                                        if (objSQLPlugin.ModifiedDate > dateMax)
                                        {
                                            objSQLPlugin.ModifiedDate = DateTime.Now;
                                            try
                                            {
                                                File.SetLastWriteTime(objSQLPlugin.FilePath, objSQLPlugin.ModifiedDate);
                                            }
                                            catch (Exception ex)
                                            { }
                                        }
                                    }
                                    catch (Exception ex)
                                    { }

                                    cmd.Parameters.AddWithValue("@ModifiedDate", objSQLPlugin.ModifiedDate.ToString());
                                    if (IsMySQL)
                                        cmd.Parameters.AddWithValue("@Plugin", "MySQL");
                                    else
                                        cmd.Parameters.AddWithValue("@Plugin", "PostgreSQL");
                                    // Rows from this method carry fixed values: DependentFolder
                                    // and DependentSN are empty, Patch and PatchResult are 0,
                                    // PatchName is a single space, FullPFolder is "Full" and
                                    // StoreMethod is 1. ProcessStage is passed as the text "0".
                                    cmd.Parameters.AddWithValue("@DependentFolder", "");
                                    cmd.Parameters.AddWithValue("@DependentSN", "");
                                    cmd.Parameters.AddWithValue("@ProcessStage", "0");
                                    cmd.Parameters.AddWithValue("@LPathID", 0);
                                    // Next_SubFolder is read after the folder step above, so this
                                    // row records the folder in effect for this file, with a
                                    // leading slash added.
                                    cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    cmd.Parameters.AddWithValue("@Patch", 0);
                                    cmd.Parameters.AddWithValue("@PatchName", " ");
                                    cmd.Parameters.AddWithValue("@FullPFolder", "Full");
                                    cmd.Parameters.AddWithValue("@StoreMethod", 1);
                                    cmd.Parameters.AddWithValue("@PatchResult", 0);

                                    // DrateRelModule is 1 or 0 from the INI override flag alone
                                    // and does not depend on the file.
                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        cmd.Parameters.AddWithValue("@DrateRelModule", 1);
                                    else
                                        cmd.Parameters.AddWithValue("@DrateRelModule", 0);

                                    try
                                    {
                                        // Split is 1 only when the split override is on and the
                                        // file on disk is at least SplitSizeBytes long. With
                                        // SplitSizeBytes 104857600, a 157286400-byte dump gets 1
                                        // and a 52428800-byte dump gets 0. An empty path, the
                                        // override turned off, or an exception while reading the
                                        // size each give 0.
                                        if (BackupSetUp_INI_Info.OverrideSplit)
                                        {
                                            if (!string.IsNullOrEmpty(objSQLPlugin.FilePath))
                                            {
                                                Delimon.Win32.IO.FileInfo fif = new Delimon.Win32.IO.FileInfo(objSQLPlugin.FilePath);
                                                if (fif.Exists)
                                                {
                                                    if (fif.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                    {
                                                        cmd.Parameters.AddWithValue("@Split", 1);
                                                    }
                                                    else
                                                    {
                                                        cmd.Parameters.AddWithValue("@Split", 0);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                cmd.Parameters.AddWithValue("@Split", 0);
                                            }
                                        }
                                        else
                                        {
                                            cmd.Parameters.AddWithValue("@Split", 0);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_ExchangeServer_Plugin(Split)) - " + ex.Message, LOG0, SESSION_LOG, "S");
                                        cmd.Parameters.AddWithValue("@Split", 0);
                                    }

                                    cmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    cmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    cmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    cmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    cmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                    // The counters move only after ExecuteNonQuery returns. A
                                    // failed or retried insert leaves Files_Inserted and
                                    // Bytes_Inserted unchanged, and later threshold and folder
                                    // checks see the same total.
                                    cmd.ExecuteNonQuery();
                                    Counter.Files_Inserted += 1;
                                    Counter.Bytes_Inserted += objSQLPlugin.FileSize;
                                    log.WriteLog("FILE SELECTED: " + objSQLPlugin.FilePath + "  -  (Orig.Size: " + objSQLPlugin.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                }
                                catch (Exception ex)
                                {
                                    // The lowered message text decides the handling, and all three
                                    // catch levels use the same rules. A "placed in a state by
                                    // user" message retries through j, and a "currently locked"
                                    // message retries through k, each after sleeping MDB_DELAY.
                                    // The goto leaves this handler, so the checks below run only
                                    // once the retries are used up or the message matches neither.
                                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (j < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            j += 1;
                                            goto retryMDBExec0;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (k < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            k += 1;
                                            goto retryMDBExec0;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    // A "currently locked" message reaches this check only after
                                    // its k retries are spent. Together with resource-exceeded and
                                    // unspecified errors, it is kept in sScan_DBError and written
                                    // to the session info. Every other error is only logged.
                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sScan_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }
                                    log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                cmd.Dispose();
                            }
                            catch (Exception ex)
                            {
                                // Catches failures thrown before the inner try, such as the folder
                                // step or the first six parameters, using the same message
                                // matching and retries as above.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (j < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        j += 1;
                                        goto retryMDBExec0;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (k < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        k += 1;
                                        goto retryMDBExec0;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Outermost handler for anything escaping the command block, with the same
                        // retry rules. Unlike the inner handlers, it writes no final log line for
                        // errors that are not retried.
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (j < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                j += 1;
                                goto retryMDBExec0;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (k < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                k += 1;
                                goto retryMDBExec0;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                    }
                    finally
                    {
                        // The finally also runs when a goto leaves for a retry, so each attempt
                        // closes its connection before the next Open.
                        cn.Close();
                        cn.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches what the handlers above do not cover, such as a gen_Trans_DB or cn.Open
                // failure. It logs at LOG3 to the session log, and the file gets no catalog row.
                log.WriteLog("Excp(Append_Catalog_OTHER_SQL_Plugin) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }

        }

        /// <summary>
        /// Adds one catalog row for a dump file described by a DrateRel entry. It returns
        /// ExecuteNonQuery's row count: 1 on success, and 0 when cancelled, stopped by the quota,
        /// or failed. Failed inserts add to Files_Inserted_Excp, which feeds the transaction
        /// database thresholds.
        /// </summary>
        private int Append_Catalog_BitBkup_Other_SQL_Plugins(DrateRel obj_BB_Prop)
        {
            // sTemp is the row count returned to the caller. It stays 0 unless ExecuteNonQuery
            // completes.
            int sTemp = 0;
            
            try
            {
                // The retry counters are declared before the retry label, so each kind of retry
                // keeps its count across jumps.
                int j = 0;
                int k = 0;
                // s is the path that fills File and Filename, feeds StoreNameCreate and the
                // last-write-time update, and decides the Plugin column.
                string sSQLString, s = "";

                // A cancelled session or a reached quota returns 0 before any database work,
                // without touching Files_Inserted_Excp.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                {
                    return sTemp;
                }

                log.WriteLog("Calling Append_Catalog_BitBkup_Other_SQL_Plugins()...", LOG3, SESSION_LOG, "S");

                // These are the same thresholds as in the method above. Because this method adds
                // failed inserts to Files_Inserted_Excp, a failure still advances the running
                // total toward 100, 600 and the later marks.
                if (iTrans_DB_Count == 0)
                {
                    gen_Trans_DB();          //it will overcome intscan size<100 for transaction database generation
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 100)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 600)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1600)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6600)
                {
                    gen_Trans_DB();
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 11600)
                {
                    gen_Trans_DB();
                }
                else if (iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 11600 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 11600) % iTrans_DB_Rec_Count == 0)
                {
                    // It will generate transaction database for with 100 records but
                    // but if the last file does not meet IF condition
                    // to overcome that situation following condition is added
                    gen_Trans_DB();
                }

                // The column order differs from the other INSERT: Attributes comes before File,
                // and Plugin comes before BackupLocation. The AddWithValue calls below follow this
                // order, because OleDb binds by position.
                sSQLString = "INSERT INTO [Catalog](DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod, Plugin, " +
                                " BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, PatchName, FullPFolder, StoreMethod, DependentFolder, DependentSN, PatchResult, " +
                                "DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID) " +
                                " VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod, @Plugin, " +
                                " @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, @PatchResult, " +
                                "@DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";

                // An Open failure happens before the try below, so it skips the retries and lands
                // in the outermost catch, which counts the file as failed.
                retryMDBExec0:
                using (OleDbConnection cn = new OleDbConnection(DBConn.ConnString_TransDB))
                {
                    cn.Open();
                    try
                    {
                        using (OleDbCommand cmd = new OleDbCommand(sSQLString, cn))
                        {
                            try
                            {
                                cmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                cmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                cmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                cmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                                // A positive LPathID selects LPFileName as the path and stores
                                // that LPathID. Otherwise FileName is used and LPathID is stored
                                // as 0. For example, an entry with LPathID 7 writes LPFileName
                                // upper-cased to File and 7 to LPathID.
                                if (obj_BB_Prop.LPathID > 0)
                                {
                                    s = obj_BB_Prop.LPFileName;
                                    cmd.Parameters.AddWithValue("@File", s.ToUpper());
                                    cmd.Parameters.AddWithValue("@Filename", s);
                                    cmd.Parameters.AddWithValue("@LPathID", obj_BB_Prop.LPathID);
                                }
                                else
                                {
                                    s = obj_BB_Prop.FileName.ToString();
                                    cmd.Parameters.AddWithValue("@File", s.ToUpper());
                                    cmd.Parameters.AddWithValue("@Filename", s.ToString());
                                    cmd.Parameters.AddWithValue("@LPathID", 0);
                                }

                                try
                                {
                                    GenerateStoreName objStoreName = new GenerateStoreName();
                                    // The store name uses the "File" label and the same one-based
                                    // Files_Inserted + 1 as the other method. The ScanEngine
                                    // static fields are not set in this method.
                                    var rt = objStoreName.StoreNameCreate(s, BackupSet_Info.Next_Extension.ToUpper(),
                                                                            Counter.Files_Inserted + 1, BackupSet_Info.BackupType, 0, "File");

                                    cmd.Parameters.AddWithValue("@StoreName", rt);

                                    cmd.Parameters.AddWithValue("@OrigSize", obj_BB_Prop.FileSize);
                                    cmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    log.WriteLog("Path.GetExtension(sFilepath) - " + s, LOG3, SESSION_LOG, "S");

                                    // The engine is inferred only from the extension of s,
                                    // compared in lower case. backup.MYSQL is tagged MySQL, while
                                    // backup.sql, or a path with no extension at all, is tagged
                                    // PostgreSQL.
                                    if (Path.GetExtension(s).ToLower() == ".mysql")
                                    {
                                        cmd.Parameters.AddWithValue("@Plugin", "MySQL");
                                    }
                                    else
                                    {
                                        cmd.Parameters.AddWithValue("@Plugin", "PostgreSQL");
                                    }

                                    cmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                    // Temporary STS Patch...
                                    try
                                    {
                                        // The same dateMax rule applies here, but the file time is
                                        // set on s, which is LPFileName whenever LPathID is
                                        // positive.
                                        if (obj_BB_Prop.ModifiedDate > dateMax)
                                        {
                                            obj_BB_Prop.ModifiedDate = DateTime.Now;
                                            try
                                            {
                                                File.SetLastWriteTime(s, obj_BB_Prop.ModifiedDate);
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }

                                    cmd.Parameters.AddWithValue("@ModifiedDate", obj_BB_Prop.ModifiedDate.ToString());
                                    cmd.Parameters.AddWithValue("@ProcessStage", "0");
                                    cmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    // Patch, PatchName, FullPFolder and PatchResult come from the
                                    // DrateRel entry, instead of the fixed values the other method
                                    // writes.
                                    cmd.Parameters.AddWithValue("@Patch", obj_BB_Prop.Patch);
                                    // An empty PatchName is stored as a single space, matching the
                                    // fixed value of the other method. The entry object itself is
                                    // changed, and the caller can see that change.
                                    if (obj_BB_Prop.PatchName == "")
                                    {
                                        obj_BB_Prop.PatchName = " ";
                                    }
                                    cmd.Parameters.AddWithValue("@PatchName", obj_BB_Prop.PatchName);
                                    cmd.Parameters.AddWithValue("@FullPFolder", obj_BB_Prop.FullPFolder);
                                    cmd.Parameters.AddWithValue("@StoreMethod", 1);
                                    cmd.Parameters.AddWithValue("@DependentFolder", "");
                                    cmd.Parameters.AddWithValue("@DependentSN", "");
                                    cmd.Parameters.AddWithValue("@PatchResult", obj_BB_Prop.PatchResult);

                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        cmd.Parameters.AddWithValue("@DrateRelModule", 1);
                                    else
                                        cmd.Parameters.AddWithValue("@DrateRelModule", 0);

                                    // Split is 0 for every row here; the file-size split test of
                                    // the other method is not applied.
                                    cmd.Parameters.AddWithValue("@Split", 0);
                                    cmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    cmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    cmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    cmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    cmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                    sTemp = cmd.ExecuteNonQuery();
                                    Counter.Files_Inserted += 1;
                                    Counter.Bytes_Inserted += obj_BB_Prop.FileSize;
                                    log.WriteLog("FILE SELECTED: " + obj_BB_Prop.FileName + "  -  (Orig.Size: " + obj_BB_Prop.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                }
                                catch (Exception ex)
                                {
                                    // The retry matching is the same as in the method above. A
                                    // file is added to Files_Inserted_Excp only when a handler
                                    // finishes without jumping back, so a retried attempt is never
                                    // counted twice.
                                    if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (j < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            j += 1;
                                            goto retryMDBExec0;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (k < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            k += 1;
                                            goto retryMDBExec0;
                                        }
                                        else
                                        {
                                            log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                        }
                                    }
                                    if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        sScan_DBError = ex.Message.ToString();
                                        WriteBackupErrorinSessioninfo(sScan_DBError);
                                    }
                                    log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins) - " + obj_BB_Prop.FileName + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    Counter.Files_Inserted_Excp++;
                                }
                                cmd.Dispose();
                            }
                            catch (Exception ex)
                            {
                                // Errors thrown before the inner try, for example calling ToString
                                // on a null FileName, also count as a failed file once no retry
                                // applies.
                                if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (j < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        j += 1;
                                        goto retryMDBExec0;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (k < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        k += 1;
                                        goto retryMDBExec0;
                                    }
                                    else
                                    {
                                        log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                                    }
                                }
                                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    sScan_DBError = ex.Message.ToString();
                                    WriteBackupErrorinSessioninfo(sScan_DBError);
                                }
                                log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                Counter.Files_Inserted_Excp++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Unlike the two inner handlers, this one neither adds to
                        // Files_Inserted_Excp nor logs errors that are not retried.
                        if (ex.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (j < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                j += 1;
                                goto retryMDBExec0;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (k < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                k += 1;
                                goto retryMDBExec0;
                            }
                            else
                            {
                                log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins(DB)) - " + ex.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                        if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                    }
                    finally
                    {
                        // The connection is closed here on every exit path, including each goto
                        // that starts a retry.
                        cn.Close();
                        cn.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches a gen_Trans_DB or cn.Open failure, or anything else that escapes the
                // handlers above. It logs the error to the backup log and counts the file in
                // Files_Inserted_Excp.
                log.WriteLog("Excp(Append_Catalog_BitBkup_Other_SQL_Plugins) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                Counter.Files_Inserted_Excp++;
            }
            finally
            {
                // DrateRel must be a reference type for this null assignment to compile, so
                // clearing the parameter drops only this method's reference. The caller's object
                // keeps its changed PatchName and ModifiedDate.
                obj_BB_Prop = null;
            }

            return sTemp;
        }

        #endregion
    }
}
