/*
 * Adds one catalog row for a full-image backup file to a SQL temp-database table, and also holds a
 * helper that trims a trailing backslash and a reader for a VM backup status stored in an INI
 * file. Append_Catalog_BMR_Split_SQLTDB builds a parameterized INSERT and checks
 * sBackupProgressStatus for a cancel at several points. It may roll the subfolder over, reads the
 * image type from the BMR INI file and takes sizes from GetFreeSpaceThresholdKernal and the
 * prepared file, then inserts and advances the shared Counter totals. A failure is retried once,
 * either by jumping back to open a new connection or by re-running the command, and a second
 * failure is logged and counted. GetVMStatus turns the INI value, or whether the rbVMBackup
 * process is running, into a status string.
 */
using System;
using System.Globalization;
using System.Timers;
using System.Threading;
using System.IO;
using ScanLibrary;
using VssLibrary;
using dp = Delimon.Win32.IO;
using System.Windows.Forms;
using System.ServiceProcess;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        private void Append_Catalog_BMR_Split_SQLTDB(string sFilename, string sFilepath, string sExt, Int64 lFileSize, string sStoreName, string sPluginType = "", string sDependentFolder = "", string sDependentSN = "", int iSplit = 0)
        {
            // Records how far the method got, for the phase logs. The retry paths jump back only
            // while it is below 6, which is the value set just before the insert runs.
            int iPhase = 0;
            // Declared outside the Retry_Insert label, so it keeps its value across the jump back.
            // This is what limits the method to one retry: a second failure finds it at 1 and is
            // logged and counted instead.
            int retryCount = 0;

            try
            {
                // A null sFilepath or sFilename throws here and ends in the outermost catch, so no
                // row is written.
                log.WriteLog("Calling(Append_Catalog_BMR_Split_SQLTDB) sFilepath : " + sFilepath.ToString(), LOG0, SESSION_LOG, "");
                log.WriteLog("Calling(Append_Catalog_BMR_Split_SQLTDB) sFilename : " + sFilename.ToString(), LOG0, SESSION_LOG, "");

                // Runs before DBConn.SQL_TempDB_ConnString is read at the connection below.
                SQL_TempDB_ConnectionString();

                // The comparison ignores case. Returning here, before any connection is opened,
                // leaves the counters unchanged.
                if (sBackupProgressStatus.ToUpper().Equals("CANCEL"))
                {
                    UpdateToolStripStatus("Cancelling backup...");
                    return;
                }

                // Set when the path is longer than 255 characters. The row then stores a path
                // rebuilt from the long-path lookup together with its LPathID.
                System.Boolean blnFileIsCorrupt = false;

                // The target table name joins DBConn.SQL_TempDB_TableName and
                // DBConn.SQL_TempDB_TableCounter. Each of the 32 columns has a matching parameter
                // added further down, so adding or removing a column means changing both places.
                string Backup_SQL = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + "(DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod, " + 
                    " BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, FullPFolder, StoreMethod, DependentFolder, DependentSN, " + 
                    " [Status], PrepSize, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID, " + 
                    " IsScan, IsPrep, IsTrans) " + 
                    " VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod, " + 
                    " @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, " + 
                    " @Status, @PrepSize, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID, " + 
                    " @IsScan, @IsPrep, @IsTrans)";

            // A goto to this label leaves the using blocks, which closes and disposes the previous
            // connection and command. blnFileIsCorrupt, iPhase, retryCount and the reassigned
            // sFilepath and sStoreName keep their values.
            Retry_Insert:
                using (System.Data.SqlClient.SqlConnection dbConn = new System.Data.SqlClient.SqlConnection(DBConn.SQL_TempDB_ConnString))
                {

                    // An exception from Open is outside the inner try blocks, so it reaches the
                    // outermost catch and is logged without a retry.
                    dbConn.Open();
                    try
                    {
                        using (System.Data.SqlClient.SqlCommand cmdBkup = new System.Data.SqlClient.SqlCommand(Backup_SQL, dbConn))
                        {
                            try
                            {
                                int lngLPathID = 0;
                                string sFName = "";

                                iPhase = 1;
                                log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");
                                // Returning here still disposes the command and connection through
                                // the using blocks and the finally below.
                                if (sBackupProgressStatus.ToUpper().Equals("CANCEL"))
                                    return;

                                System.Threading.Thread.Sleep(2000);

                                // A split or multi-destination image is written to the
                                // FullImageBackup folder under the temp path, with no subfolder.
                                string tmpTargetPath = AppendBS(Preferences.TempPath) + "FullImageBackup";

                                // For example, a 300-character path sets the flag, while one of
                                // exactly 255 characters does not.
                                if (sFilepath.Length > 255)
                                {
                                    blnFileIsCorrupt = true;
                                }

                                if (blnFileIsCorrupt)
                                {
                                    iPhase = 2;
                                    log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                                    // Returns the id and file name through its out parameters.
                                    // Both are used when @File, @Filename and @LPathID are set.
                                    process_LongPath_Delimon(sFilepath, sExt, out lngLPathID, out sFName, "");
                                    log.WriteLog("LPathID - " + lngLPathID.ToString(), LOG3, SESSION_LOG, "S");
                                    log.WriteLog("sFName - " + sFName.ToString(), LOG3, SESSION_LOG, "S");
                                }
                                iPhase = 3;
                                log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");

                                // Subfolder rollover happens every intScanSize inserted rows. With
                                // intScanSize = 500, at 0 rows only intIncCount becomes 1. At 500
                                // and 1000, IncrementFolder runs because intIncCount is already
                                // above 0. The intScanSize > 0 guard keeps the modulo from
                                // dividing by zero. This step must run before Next_SubFolder is
                                // read for the @SubFolder value.
                                if (intScanSize > 0)
                                {
                                    if (Counter.Files_Inserted % intScanSize == 0)
                                    {
                                        if (Counter.Files_Inserted != 0)
                                        {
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
                                }
                                // Refreshes BMR_Prop.BMR_INIFType from the Ftype key in the BMR
                                // section on every call. If the file is missing, only a log line
                                // is written and the value from an earlier call stays in use.
                                if (System.IO.File.Exists(BMR_Prop.BMR_INIPath))
                                {
                                    INIFile ini = new INIFile(BMR_Prop.BMR_INIPath);
                                    BMR_Prop.BMR_INIFType = ini.IniReadValue("BMR", "Ftype");
                                }
                                else
                                {
                                    log.WriteLog("File not exists - " + BMR_Prop.BMR_INIPath, LOG0, BACKUP_LOG, "");
                                }
                                iPhase = 4;
                                log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                                // Formatted with the invariant culture as month/day/year and a
                                // 12-hour time with AM/PM, so the stored text does not depend on
                                // the machine's locale.
                                cmdBkup.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                cmdBkup.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                cmdBkup.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                // The @Attributes column receives Preferences.EncryptPW as text.
                                cmdBkup.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                                if (blnFileIsCorrupt)
                                {
                                    // From here on sFilepath holds the long-path form, made by
                                    // joining BackupSet_Info.Long_Path and sFName. The later log
                                    // lines and the retry paths use this form.
                                    sFilepath = (AppendBS(BackupSet_Info.Long_Path) + sFName);

                                    // For VHDX images, @File changes a trailing upper-case ".VHD"
                                    // and @Filename a trailing lowercase ".vhd", because @File is
                                    // stored upper-cased and @Filename in its original case.
                                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                    {
                                        cmdBkup.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                        cmdBkup.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
                                    }
                                    else 
                                    {
                                        cmdBkup.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                        cmdBkup.Parameters.AddWithValue("@Filename", sFilepath); 
                                    }
                                    // Stores the id returned by the long-path lookup. Ordinary
                                    // paths store 0.
                                    cmdBkup.Parameters.AddWithValue("@LPathID", lngLPathID);
                                }
                                else
                                {
					        		if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
					        		{
					        		    // Example: C:\IMG\DISK.vhd gives @File C:\IMG\DISK.VHDX
					        		    // and @Filename C:\IMG\DISK.vhdx. For DISK.Vhd only @File
					        		    // gains the X, because the @Filename check is
					        		    // case-sensitive.
					        		    cmdBkup.Parameters.AddWithValue("@File", sFilepath.ToUpper().EndsWith(".VHD", StringComparison.Ordinal) ? sFilepath.ToUpper() + "X" : sFilepath.ToUpper());
                                        cmdBkup.Parameters.AddWithValue("@Filename", sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath);
					        		}
					        		else
                                    {
                                        cmdBkup.Parameters.AddWithValue("@File", sFilepath.ToUpper());
                                        cmdBkup.Parameters.AddWithValue("@Filename", sFilepath.ToString());
                                    }
                                    cmdBkup.Parameters.AddWithValue("@LPathID", 0);
                                }

								// Counts failed tries at reading the size, so the loop below runs
								// at most twice.
								int intRetryCount = 0;
                                long prepSize = 0;

                                // The first try reads sizes from the volume and the prepared file.
                                // If it fails, the loop waits 300000 ms (five minutes) and tries
                                // again. A second failure falls back to volume figures only.
                                while (true)
				        		{
				        			try
				        			{
										// The argument is the upper-cased file name with ".VHD"
										// removed, so C.vhd becomes C.
										GetFreeSpaceThresholdKernal(sFilename.ToUpper().Replace(".VHD", ""));

										// TotalNumberOfBytes is read only after
										// GetFreeSpaceThresholdKernal has run, and it replaces the
										// caller's lFileSize.
										lFileSize = (long)this.TotalNumberOfBytes;

										log.WriteLog("(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilename + " => Selected Size: " + lFileSize.ToString(), LOG0, SESSION_LOG, "S");

										// Points at the prepared image inside the FullImageBackup
										// folder under the temp path, named by sStoreName.
										string sNewStoreName = (AppendBS(tmpTargetPath) + sStoreName);

										log.WriteLog("(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilepath + " => Filepath: " + sNewStoreName.ToString(), LOG0, SESSION_LOG, "S");
                                        
                                        dp.FileInfo objDelimon = new dp.FileInfo(sNewStoreName);

				        			    // The prepared size is the real length of that file. If
				        			    // opening it or reading its length throws, the catch below
				        			    // takes over.
				        			    prepSize = objDelimon.Length;

                                        log.WriteLog("(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilepath + " => Prepared Size: " + prepSize, LOG0, SESSION_LOG, "S");

                                        break;
                                    }
				        			catch (Exception ex)
				        			{
				        				if (intRetryCount == 0)
				        				{
				        					intRetryCount = intRetryCount + 1;
				        					
				        					// Blocks this thread for five minutes.
				        					// Application.DoEvents then handles pending window
				        					// messages before the second try.
				        					System.Threading.Thread.Sleep(300000);
				        					Application.DoEvents();
				        					
				        					continue;
				        				}
				        				else
				        				{
				        					GetFreeSpaceThresholdKernal(sFilename.ToUpper().Replace(".VHD", ""));

                                            lFileSize = (long)this.TotalNumberOfBytes;

                                            // The fallback sets prepared size equal to total
                                            // bytes. For a Dynamic image it is total minus free,
                                            // so 500 GB total with 200 GB free gives 300 GB.
                                            prepSize = lFileSize;

                                            if(BMR_Prop.Image_Bkup_Type == "Dynamic")
                                                prepSize = (long)(this.TotalNumberOfBytes - this.TotalNumberOfFreeBytes);

                                            log.WriteLog("(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilename + " => Selected Size(W): " + lFileSize.ToString(), LOG0, SESSION_LOG, "S");
				        					log.WriteLog("(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilename + " => Prepared Size(W): " + prepSize, LOG0, SESSION_LOG, "S");
                                            log.WriteLog("Excp(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilename + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                            
                                            // The exception is logged but not rethrown, so the row
                                            // is still inserted with these fallback sizes.
                                            break;
				        				}
				        			}
				        		}
                                
                                try
                                {

                                    iPhase = 5;
                                    log.WriteLog("AppCat - Phase - " + iPhase + "; File - " + sFilepath, LOG3, DEBUG_LOG, "S");

                                    // Replaces every lowercase ".vhd" with ".rbx", so DISK.vhd
                                    // becomes DISK.rbx. An upper-case .VHD is left unchanged.
                                    sStoreName = sStoreName.Replace(".vhd", ".rbx");

                                    cmdBkup.Parameters.AddWithValue("@StoreName", sStoreName);
                                    cmdBkup.Parameters.AddWithValue("@OrigSize", lFileSize);
                                    cmdBkup.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    cmdBkup.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);
                                    cmdBkup.Parameters.AddWithValue("@ModifiedDate", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    cmdBkup.Parameters.AddWithValue("@ProcessStage", "0");
                                    // Adds a leading slash, so a subfolder value of 12 is stored
                                    // as /12. The rollover above runs before this value is read.
                                    cmdBkup.Parameters.AddWithValue("@SubFolder","/" + BackupSet_Info.Next_SubFolder);
                                    cmdBkup.Parameters.AddWithValue("@Patch", 0);
                                    cmdBkup.Parameters.AddWithValue("@FullPFolder", "Full");
                                    cmdBkup.Parameters.AddWithValue("@StoreMethod", 1);
                                    cmdBkup.Parameters.AddWithValue("@DependentFolder", sDependentFolder);
                                    cmdBkup.Parameters.AddWithValue("@DependentSN", sDependentSN);
                                    cmdBkup.Parameters.AddWithValue("@Status", 2);
                                    cmdBkup.Parameters.AddWithValue("@PrepSize", prepSize);
                                    cmdBkup.Parameters.AddWithValue("@Plugin", "Full Image Backup");
                                    
                                    // The boolean setting is stored as 1 or 0.
                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        cmdBkup.Parameters.AddWithValue("@DrateRelModule", 1);
                                    else
                                        cmdBkup.Parameters.AddWithValue("@DrateRelModule", 0);
                                    
                                    cmdBkup.Parameters.AddWithValue("@Split", iSplit);
                                    cmdBkup.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    cmdBkup.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    cmdBkup.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    cmdBkup.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    cmdBkup.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);
                                    // These three flags are written as constants: 1, 0 and 0.
                                    cmdBkup.Parameters.AddWithValue("@IsScan", 1);
                                    cmdBkup.Parameters.AddWithValue("@IsPrep", 0);
                                    cmdBkup.Parameters.AddWithValue("@IsTrans", 0);
                                    iPhase = 6;
                                    log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                                    // This is the last cancel check. Returning here writes no row
                                    // and leaves the counters untouched.
                                    if (sBackupProgressStatus.ToUpper().Equals("CANCEL"))
                                        return;

                                    int intseqno;
                                    try
                                    {
                                        // intseqno receives the affected-row count from
                                        // ExecuteNonQuery, which is only logged.
                                        intseqno = cmdBkup.ExecuteNonQuery();
                                    }
                                    catch (Exception exRetry)
                                    {
                                        // Re-runs the same command once after 5 s on the same
                                        // connection. Setting retryCount to 1 means that if this
                                        // second run also throws, the catch below logs and counts
                                        // it instead of jumping back.
                                        retryCount = 1;
                                        log.WriteLog("Retry File - " + sFilepath + " => " + exRetry.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                        System.Threading.Thread.Sleep(5000);
                                        intseqno = cmdBkup.ExecuteNonQuery();
                                    }

                                    log.WriteLog("Append_Catalog_BMR_Split_SQLTDB() Result: " + intseqno.ToString(), LOG3, DEBUG_LOG, "S");

                                        // Resetting after a successful insert leaves the next
                                        // retry decision in this call starting from zero.
                                        retryCount = 0;

                                    // The logged path uses the same lowercase .vhd to .vhdx
                                    // mapping as @Filename, so the log matches the stored name.
                                    if (BMR_Prop.BMR_INIFType.ToUpper() == "VHDX")
                                    {
                                        if (BMR_Prop.Image_Bkup_Type == "Dynamic")
                                            log.WriteLog("FILE SELECTED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                        else
                                            log.WriteLog("FILE SELECTED: " + (sFilepath.EndsWith(".vhd", StringComparison.Ordinal) ? sFilepath + "x" : sFilepath) + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                    }
                                    else
                                    {
                                        if (BMR_Prop.Image_Bkup_Type == "Dynamic")
                                            log.WriteLog("FILE SELECTED: " + sFilepath + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                        else
                                            log.WriteLog("FILE SELECTED: " + sFilepath + "  -  (Image.Size: " + lFileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                    }


                                    // The counters advance only after a successful insert. The new
                                    // Files_Inserted value decides the subfolder rollover on the
                                    // next call.
                                    Counter.Files_Inserted = Counter.Files_Inserted + 1;
                                    Counter.Bytes_Inserted = Counter.Bytes_Inserted + lFileSize;

                                    log.WriteLog("Counter.Files_Inserted " + Counter.Files_Inserted.ToString(), LOG0, DEBUG_LOG, "S");
                                    log.WriteLog("Counter.Bytes_Inserted " + Counter.Bytes_Inserted.ToString(), LOG0, DEBUG_LOG, "S");

                                    // Shared flags that are set on each successful insert, for use
                                    // elsewhere in the class.
                                    bResetQLimit = true;
                                    IsBatchCompleted = false;
                                    
                                    System.Threading.Thread.Sleep(2000);
                                    // The ScanEngine is created once, the first time any row is
                                    // inserted, and reused afterwards.
                                    if (objPrepSet == null)
                                    {
                                        objPrepSet = new ScanEngine();
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Insert failures are logged and not rethrown. A failed insert
                                    // has already been retried once. A first failure in the early
                                    // phases (before 6) logs a retry note, waits 5 s and retries
                                    // on a new connection; one after the insert only waits.
                                    if (retryCount == 0)
                                    {
                                        retryCount = retryCount + 1;

                                        log.WriteLog("Retry File - " + sFilepath + " => " + e.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                        System.Threading.Thread.Sleep(5000);
                                        if (iPhase < 6) goto Retry_Insert;
                                    }
                                    else
                                    { 
                                        log.WriteLog("Excp(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilepath + " => " + e.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                        Counter.Files_Inserted_Excp = Counter.Files_Inserted_Excp + 1;
                                        retryCount = 0;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // This catch handles exceptions from phases 1 to 5 that occur
                                // outside the inner try, such as from the long-path lookup or the
                                // INI read. It follows the same one-retry rule as the catch above.
                                if (retryCount == 0)
                                {
                                    retryCount = retryCount + 1;

                                    log.WriteLog("Retry File - " + sFilepath + " => " + ex.Message.ToString(), LOG3, DEBUG_LOG, "S");
                                        System.Threading.Thread.Sleep(5000);
                                        if (iPhase < 6) goto Retry_Insert;
                                }
                                else
                                {
                                    log.WriteLog("Excp(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + sFilepath + " => " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                    Counter.Files_Inserted_Excp = Counter.Files_Inserted_Excp + 1;
                                    retryCount = 0;
                                }
                            }
                            // The command is disposed here and again when its using block ends.
                            // Phase 7 is logged after every handled outcome, but not after the
                            // early returns.
                            cmdBkup.Dispose();
                            iPhase = 7;
                            log.WriteLog("AppCat - Phase - " + iPhase, LOG3, DEBUG_LOG, "S");
                        }
                    }
                    catch (Exception Ex)
                    {
                        // Catches anything that the command block lets through, with no retry. The
                        // finally then closes the connection.
                        log.WriteLog("Excp(Append_Catalog_BMR_Split_SQLTDB) - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                    }
                    finally
                    {
                        // Also runs when a return or goto leaves the try, so every retry starts on
                        // a new connection.
                        dbConn.Close();
                        dbConn.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Outermost catch, reached for example by a failing Open or a null argument at the
                // first log call.
                log.WriteLog("Excp(Append_Catalog_BMR_Split_SQLTDB) - Phase - " + iPhase + " :: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Removes one trailing backslash only. C:\Data\ becomes C:\Data, and a path ending in two
        /// backslashes keeps one of them. An empty string is returned unchanged, and null throws.
        /// </summary>
        public string RemoveBS(string s)
        {
            if (s.EndsWith(@"\"))
            {
                s = s.Substring(0, s.Length - 1);
            }
            return s;
        }

        /// <summary>
        /// Reads BackupStatus from the VM section of VMInstances.ini under DBConn.DB_Path.
        /// "Started" becomes "Running". "Running" and "Completed" are returned as they are, and
        /// other non-empty values are logged and returned. A missing file counts as "Running".
        /// After an exception, the result is "Running" if rbVMBackup is open and "Error" if not.
        /// </summary>
        private string GetVMStatus()
        {
            string sPath = "";

            sPath = DBConn.DB_Path;
            string sBackupStatus = "";

            try
            {
                if (File.Exists(sPath + "\\VMInstances.ini"))
                {
                    INIFile c = new INIFile(sPath + "\\VMInstances.ini");
                    sBackupStatus = c.IniReadValue("VM", "BackupStatus");

                    if (string.IsNullOrEmpty(sBackupStatus))
                    {
                        // An empty value becomes "Running" only while a process named rbVMBackup
                        // is open. Otherwise the empty string is returned.
                        if (sBackupStatus != null && sBackupStatus == "")
                        {
                            if (IsProcessOpen("rbVMBackup"))
                            {
                                sBackupStatus = "Running";
                            }
                        }
                        else
                        {
                            // Reached only when the value is null. ToString then throws, the catch
                            // logs it, and null is returned.
                            try
                            {
                                log.WriteLog("GetVMStatus() => sBackupStatus : " + sBackupStatus.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            catch (Exception e)
                            {
                                log.WriteLog("Excp(GetVMStatus(.)) => Ex : " + e.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                    }
                    else if (sBackupStatus == "Running")
                    {
                    }
                    else if (sBackupStatus == "Started")
                    {
                        sBackupStatus = "Running";
                    }
                    else if (sBackupStatus == "Completed")
                    {
                        //Do nothing
                    }
                    else
                    {
                        log.WriteLog("GetVMStatus() => sBackupStatus : " + sBackupStatus.ToString(), LOG0, BACKUP_LOG, "S");
                    }

                    return sBackupStatus;
                }
                else
                {
                    log.WriteLog("GetVMStatus() => AppFolder : " + sPath.ToString(), LOG0, BACKUP_LOG, "S");
                    log.WriteLog("GetVMStatus() => VMInstances.ini is not exist.", LOG0, BACKUP_LOG, "S");

                    // With no INI file present, the caller is told the backup is still running.
                    return "Running";
                }
            }
            catch (Exception ex)
            {
                // An exception while reading counts as "Running" whenever rbVMBackup is open, so
                // "Error" is returned only when the process is not found.
                if (!IsProcessOpen("rbVMBackup"))
                {
                    log.WriteLog("Excp(GetVMStatus()) => Ex : " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                    return "Error";
                }
                else
                {
                    log.WriteLog("GetVMStatus() => AppFolder : " + sPath.ToString(), LOG0, BACKUP_LOG, "S");
                    log.WriteLog("GetVMStatus() => rbVMBackup.exe is exist.", LOG0, BACKUP_LOG, "S");

                    return "Running";
                }
            }
        }
    }
}
