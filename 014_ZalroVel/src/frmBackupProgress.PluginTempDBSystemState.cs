/*
 * Builds catalog rows for plugin backups and prepares the system-state archive that feeds one of
 * them. Append_Catalog_BB_Plugins_SQLTDB writes one row per file into a SQL Server temp table, and
 * switches to a new table at set counts of insert attempts. Process_SystemState_Plugin_Files
 * clears old output and calls collect_FilesForZip to run rdll.exe into a working folder. It then
 * zips that folder with Xceed Zip and passes the zip to Process_Plugins_BB or
 * Append_Catalog_SS_Plugin. Append_Catalog_SS_Plugin inserts the zip's row into an OLE DB catalog
 * database, applies the session size quota and retries on two lock messages. Both append methods
 * share Counter.Files_Inserted and Counter.Files_Inserted_Excp, which drive table rollover and
 * store-name numbering, and both return early once sBackupProgressStatus is "CANCEL" or
 * bSessionQuotaLimitReached is set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Threading;
using FileInfo = Delimon.Win32.IO.FileInfo;
using XceedZipLib;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// Inserts one catalog row describing obj_BB_Prop and returns ExecuteNonQuery's count, or 0
        /// when cancelled or when the insert fails. iType picks the LastBaseName value: 0 writes
        /// "INS", 1 writes an empty string, and any other value copies
        /// obj_BB_Prop.Last_BasePatchName. Exceptions are caught inside and do not reach the
        /// caller. Failures while building or running the insert are logged and added to
        /// Files_Inserted_Excp, so the attempt still counts toward the table rollover schedule.
        /// </summary>
        private int Append_Catalog_BB_Plugins_SQLTDB(DrateRel obj_BB_Prop, int iType)
        {
            // Stays 0 on every path that does not reach ExecuteNonQuery, so callers can read 0 as
            // "no row written".
            int iRecAffected = 0;
            
            try
            {
                string sFile = "";

                // The status is upper-cased, so "cancel" in any case stops the insert. Returning
                // here changes neither counter, so the rollover points below do not move for
                // skipped files.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                    return iRecAffected;

                log.WriteLog("Calling Append_Catalog_BB_Plugins_SQLTDB()...",LOG3, SESSION_LOG,"S");

                // Runs on every call, before the DBConn temp-table counters and
                // SQL_TempDB_ConnString are read below.
                SQL_TempDB_ConnectionString();

                // Rollover schedule, keyed on attempts (successes plus failures). The first table
                // is added while both DBConn counters are 0. Further tables come at 500, 1500 and
                // 6500 attempts, giving tables of 500, 1000 and 5000 rows. After that a new table
                // starts every SQL_TempDB_MaxRecordsCountPerTable attempts past 6500; with 20000
                // that is 26500, 46500 and so on. The checks are exact equalities, so each
                // boundary fires once because the sum grows by one per completed attempt. The
                // MaxRecordsCountPerTable > 0 test keeps the modulo from dividing by zero.
                if (DBConn.SQL_TempDB_DBCounter == 0 && DBConn.SQL_TempDB_TableCounter == 0)
                {
                    log.WriteLog("PD = > 1",LOG3, SESSION_LOG, "S");
                    // On the first table there is no earlier table, so only Add_SQL_TempDB_Table
                    // runs; the later branches call Update_BTemp_Table first.
                    Add_SQL_TempDB_Table();

                    // iScan_Rec_Per_Batch is reset at each rollover: 500, then 1000, then 5000,
                    // then the per-table maximum, and 5000 again for every table after that.
                    iScan_Rec_Per_Batch = 500;
                }
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 500)
                {
                    log.WriteLog("PD = > 2", LOG3, SESSION_LOG, "S");
                    // Update_BTemp_Table runs before Add_SQL_TempDB_Table, so the outgoing table
                    // is handled while it is still the current one.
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
                else if (
                        DBConn.SQL_TempDB_MaxRecordsCountPerTable > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 6500 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 6500) % DBConn.SQL_TempDB_MaxRecordsCountPerTable == 0
                    )
                    {
                        log.WriteLog("PD = > 5", LOG3, SESSION_LOG, "S");
                        Update_BTemp_Table(); 
                        Add_SQL_TempDB_Table();
                        iScan_Rec_Per_Batch = 5000;
                    }

                // A fresh connection is opened per row and released in the finally below, so no
                // connection outlives this call.
                using (SqlConnection oConn = new SqlConnection(DBConn.SQL_TempDB_ConnString))
                {
                // The target table name is SQL_TempDB_TableName followed by the current
                // SQL_TempDB_TableCounter, for example "T" and 2 give "T2". It is built after the
                // rollover code above, so the row goes into whatever table that code just made
                // current.
                string CmdText = "INSERT INTO " + DBConn.SQL_TempDB_TableName + DBConn.SQL_TempDB_TableCounter + "(DateStamp, SetNameID, Extension, Attributes, [File], [Filename], LPathID, StoreName, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, ProcessStage, SubFolder, Patch, PatchName, FullPFolder, StoreMethod, DependentFolder, DependentSN, PatchResult, Plugin, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID,  IsScan, IsPrep, IsTrans, BasePatchName, PatchCount, PatchStatus, LastBaseName)"
                + "  VALUES (@DateStamp, @SetNameID, @Extension, @Attributes, @File, @Filename, @LPathID, @StoreName, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @ProcessStage, @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @DependentFolder, @DependentSN, @PatchResult, @Plugin, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID,  @IsScan, @IsPrep, @IsTrans, @BasePatchName, @PatchCount, @PatchStatus, @LastBaseName)";

                    // Open sits outside the inner try blocks; if it throws, the outer catch logs
                    // the error and counts the attempt as an exception.
                    oConn.Open();

                    try
                    {
                        using (SqlCommand sqlCmd = new SqlCommand(CmdText, oConn))
                        {
                            try
                            {

                                // The pattern fixes the field order, and the invariant culture
                                // fixes the "/" and ":" separators and the AM/PM designator.
                                sqlCmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                sqlCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                sqlCmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                sqlCmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());

                                // A positive LPathID selects LPFileName as the path; otherwise
                                // FileName is used and LPathID is stored as 0. The File column
                                // holds an upper-cased copy while Filename keeps the original
                                // case. sFile is reused below for the store name, the
                                // last-write-time update and the split-size check.
                                if (obj_BB_Prop.LPathID > 0)
                                {
                                    sFile = obj_BB_Prop.LPFileName;
                                    sqlCmd.Parameters.AddWithValue("@File", sFile.ToUpper());
                                    sqlCmd.Parameters.AddWithValue("@Filename", sFile);
                                    sqlCmd.Parameters.AddWithValue("@LPathID", obj_BB_Prop.LPathID);
                                }
                                else
                                {
                                    sFile = obj_BB_Prop.FileName.ToString();
                                    sqlCmd.Parameters.AddWithValue("@File", sFile.ToUpper());
                                    sqlCmd.Parameters.AddWithValue("@Filename", sFile.ToString());
                                    sqlCmd.Parameters.AddWithValue("@LPathID", 0);
                                }

                                try
                                {
                                    // Files_Inserted + 1 is the sequence number this row gets if
                                    // the insert succeeds. A failed attempt does not advance
                                    // Files_Inserted, so the next file is given the same number.
                                    GenerateStoreName oSN = new GenerateStoreName();
                                    string sStoreName = oSN.StoreNameCreate(sFile, BackupSet_Info.Next_Extension.ToUpper(), (Counter.Files_Inserted + 1), BackupSet_Info.BackupType, 0, "File");
                                    sqlCmd.Parameters.AddWithValue("@StoreName", sStoreName);
                                    sqlCmd.Parameters.AddWithValue("@OrigSize", obj_BB_Prop.FileSize);
                                    sqlCmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    sqlCmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                    try
                                    {
                                        // A modified date later than dateMax is replaced with the
                                        // current time, both on obj_BB_Prop and, as far as
                                        // possible, on the file itself. A failure to set the file
                                        // time is ignored, and the row still gets the new time.
                                        if (obj_BB_Prop.ModifiedDate > dateMax)
                                        {
                                            obj_BB_Prop.ModifiedDate = DateTime.Now;

                                            try
                                            {
                                                System.IO.File.SetLastWriteTime(sFile, obj_BB_Prop.ModifiedDate);
                                            }
                                            catch (Exception)
                                            {

                                            }
                                        }
                                    }
                                    catch (Exception)
                                    { }

                                    // Written with the same invariant pattern as DateStamp, so
                                    // both columns share one text format whatever the machine's
                                    // culture.
                                    sqlCmd.Parameters.AddWithValue("@ModifiedDate", obj_BB_Prop.ModifiedDate.ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture));
                                    sqlCmd.Parameters.AddWithValue("@ProcessStage", "0");
                                    sqlCmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    sqlCmd.Parameters.AddWithValue("@Patch", obj_BB_Prop.Patch);

                                    // An empty PatchName becomes a single space. The change is
                                    // made on obj_BB_Prop itself, so the caller's object keeps it
                                    // after the call.
                                    if (obj_BB_Prop.PatchName == "")
                                        obj_BB_Prop.PatchName = " ";

                                    sqlCmd.Parameters.AddWithValue("@PatchName", obj_BB_Prop.PatchName);
                                    sqlCmd.Parameters.AddWithValue("@FullPFolder", obj_BB_Prop.FullPFolder);

                                    sqlCmd.Parameters.AddWithValue("@StoreMethod",1);
                                    sqlCmd.Parameters.AddWithValue("@DependentFolder", obj_BB_Prop.DepFolder);

                                    // DependentSN is kept only when DepFolder equals "Full"
                                    // exactly, case included; every other folder value stores an
                                    // empty string.
                                    if(obj_BB_Prop.DepFolder == "Full")
                                        sqlCmd.Parameters.AddWithValue("@DependentSN", obj_BB_Prop.DependentSN);
                                    else
                                        sqlCmd.Parameters.AddWithValue("@DependentSN", "");

                                    sqlCmd.Parameters.AddWithValue("@PatchResult", obj_BB_Prop.PatchResult);
                                    sqlCmd.Parameters.AddWithValue("@Plugin", "SQL Server");

                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        sqlCmd.Parameters.AddWithValue("@DrateRelModule", 1);
                                    else
                                        sqlCmd.Parameters.AddWithValue("@DrateRelModule", 0);

                                    // Split is 1 only when OverrideSplit is on, sFile is
                                    // non-empty, the file exists, and its length is at least
                                    // SplitSizeBytes. For example, with a 100 MB threshold a 200
                                    // MB file gives 1 and a 50 MB file gives 0. FileInfo here is
                                    // the Delimon type from the alias above. Any exception during
                                    // the check is logged and Split falls back to 0, so the row is
                                    // still written.
                                    try
                                    {
                                        if (BackupSetUp_INI_Info.OverrideSplit)
                                        {
                                            if (!(string.IsNullOrEmpty(sFile)))
                                            {
                                                FileInfo fi = new FileInfo(sFile);

                                                if (fi.Exists)
                                                {
                                                    if (fi.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        sqlCmd.Parameters.AddWithValue("@Split", 1);
                                                    else
                                                        sqlCmd.Parameters.AddWithValue("@Split", 0);
                                                }
                                                else
                                                    sqlCmd.Parameters.AddWithValue("@Split", 0);
                                            }
                                            else
                                                sqlCmd.Parameters.AddWithValue("@Split", 0);
                                        }
                                        else
                                            sqlCmd.Parameters.AddWithValue("@Split", 0);
                                    }
                                    catch (Exception ex1)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_BB_Plugins_SQLTDB(Split)) - " + ex1.Message, LOG0, SESSION_LOG, "S");
                                        sqlCmd.Parameters.AddWithValue("@Split", 0);
                                    }
                                    
                                    sqlCmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    sqlCmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    sqlCmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    sqlCmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    sqlCmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                    // The row is written with IsScan set, IsPrep and IsTrans
                                    // clear, and ProcessStage "0".
                                    sqlCmd.Parameters.AddWithValue("@IsScan", 1);
                                    sqlCmd.Parameters.AddWithValue("@IsPrep", 0);
                                    sqlCmd.Parameters.AddWithValue("@IsTrans", 0);
                                    sqlCmd.Parameters.AddWithValue("@BasePatchName", obj_BB_Prop.BasePatchName);
                                    sqlCmd.Parameters.AddWithValue("@PatchCount", obj_BB_Prop.PatchCount);
                                    sqlCmd.Parameters.AddWithValue("@PatchStatus", obj_BB_Prop.PatchStatus);

                                    // iType values outside 0 and 1 fall to the last branch, which
                                    // copies Last_BasePatchName.
                                    if (iType == 0)
                                        sqlCmd.Parameters.AddWithValue("@LastBaseName", "INS");
                                    else if (iType == 1)
                                        sqlCmd.Parameters.AddWithValue("@LastBaseName", "");
                                    else
                                        sqlCmd.Parameters.AddWithValue("@LastBaseName", obj_BB_Prop.Last_BasePatchName);

                                    // The counters are updated only after ExecuteNonQuery returns.
                                    // If it throws, control goes to the catch below, which raises
                                    // Files_Inserted_Excp instead. Either way the attempt sum
                                    // grows by one. Bytes_Inserted adds obj_BB_Prop.FileSize; no
                                    // session-quota check is made on this path.
                                    iRecAffected = sqlCmd.ExecuteNonQuery();
                                       
                                    Counter.Files_Inserted++;
                                    Counter.Bytes_Inserted += obj_BB_Prop.FileSize;

                                    log.WriteLog("FILE SELECTED: " + obj_BB_Prop.FileName + "  -  (Orig.Size: " + obj_BB_Prop.FileSize.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");

                                }
                                catch (Exception tEx)
                                {
                                    // A failure anywhere from the store name through the insert is
                                    // logged with the file name and counted, and the method then
                                    // returns 0.
                                    log.WriteLog("Excp(Append_Catalog_BB_Plugins_SQLTDB) - " + obj_BB_Prop.FileName + " => " + tEx.Message.ToString(), LOG3, SESSION_LOG, "S");
                                    Counter.Files_Inserted_Excp++;
                                }
                                sqlCmd.Dispose();
                            }
                            catch (Exception ex1)
                            {
                                log.WriteLog("Excp(Append_Catalog_BB_Plugins_SQLTDB) - " + ex1.Message.ToString(), LOG3, SESSION_LOG, "S");
                                Counter.Files_Inserted_Excp++;
                            }
                        }
                    }
                    catch (Exception) { }
                    finally
                    {
                        oConn.Close();
                        oConn.Dispose();
                    }                    
                }
             }
             catch (Exception ex)
             {
                log.WriteLog("Excp(Append_Catalog_BB_Plugins_SQLTDB) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                Counter.Files_Inserted_Excp++;
            }
            finally
            {
                // Setting the parameter to null affects only this method's copy of the reference.
                // The caller's object, including the PatchName and ModifiedDate changes above, is
                // unchanged.
                obj_BB_Prop = null;
            }
            
            return iRecAffected;
        }

        /// <summary>
        /// sFilepath is the zip to produce. Its working folder is the same path with everything
        /// from the last "." removed, so "C:\Temp\SS.zip" uses "C:\Temp\SS". With no "." in the
        /// path, sDeleteDir stays empty and the Directory.Exists checks on it return false. The
        /// folder is filled by collect_FilesForZip, zipped, and then removed at the end.
        /// </summary>
        private void Process_SystemState_Plugin_Files(string sFilepath)
        {
            string sDeleteDir = "";
            try
            {
                // Each stage sets two status strings. The Temp one is always English; the other is
                // read from ini_Culture when the culture is not "English US", with the English
                // text as the default.
                StatusMessage_For_PluginBackupTemp = "SystemState backup in progress";
                
                if (RKey.strCulture != "English US")
                    StatusMessage_For_PluginBackup = ini_Culture.IniReadValue("frmZalroVel", "StatusMessage_For_PluginBackup1", "SystemState backup in progress");
                else
                    StatusMessage_For_PluginBackup = "SystemState backup in progress";

                log.WriteLog("Calling Process_SystemState_Plugin_Files() - " + sFilepath, LOG3, SESSION_LOG, "S");

                string sExportDir = AppendBS(BackupSet_Info.Temp_Folder) + @"RBackup\System State";                

                XceedZipLib.xcdError err;
                
                //Parse backup folder path to get dir
                
                try
                {
                    // LastIndexOf finds the final ".", so only the last extension is stripped.
                    if (sFilepath.Contains("."))
                        sDeleteDir = sFilepath.Substring(0, sFilepath.LastIndexOf("."));
                }
                catch(Exception ex1)
                {
                    log.WriteLog("Unable to get directory path - " + sFilepath + " Excp - " + ex1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                }                

                // The old working folder and the old zip are removed before collecting files, so
                // the archive holds only files produced by this run. Each removal failure is
                // logged and processing goes on.
                try
                {
                    if (Directory.Exists(sDeleteDir))
                        Directory.Delete(sDeleteDir, true);
                }
                catch(Exception ex1)
                {
                    log.WriteLog("Unable to delete directory - " + sDeleteDir + " Excp - " + ex1.Message.ToString(), LOG0, BACKUP_LOG, "S");                    
                }

                try
                {
                    if (File.Exists(sFilepath))
                        File.Delete(sFilepath);
                }
                catch (Exception ex1)
                {
                    log.WriteLog("Unable to delete file - " + sFilepath + " Excp - " + ex1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                }

                log.WriteLog("Collecting files to zip..", LOG0, BACKUP_LOG, "S");

                StatusMessage_For_PluginBackupTemp = "Collecting files for SystemState backup";
                if (RKey.strCulture != "English US")
                    StatusMessage_For_PluginBackup = ini_Culture.IniReadValue("frmZalroVel","StatusMessage_For_PluginBackup2","Collecting files for SystemState backup");
                else
                    StatusMessage_For_PluginBackup = "Collecting files for SystemState backup";

                // collect_FilesForZip returns true once rdll.exe has run and exited. If rdll.exe
                // is missing or cannot be started, control takes the failure branch below.
                if (collect_FilesForZip(sDeleteDir))
                {
                    StatusMessage_For_PluginBackupTemp = "Creating zip for SystemState backup";
                    if (RKey.strCulture != "English US")
                    StatusMessage_For_PluginBackup = ini_Culture.IniReadValue("frmZalroVel","StatusMessage_For_PluginBackup3","Creating zip for SystemState backup");
                    else
                    StatusMessage_For_PluginBackup = "Creating zip for SystemState backup";

                    log.WriteLog("Processing zip file..", LOG3, SESSION_LOG, "S");

                    // ProcessSubfolders with FilesToProcess "*" takes every file under BasePath
                    // recursively, with entries stored relative to sDeleteDir, and writes them to
                    // sFilepath. License is called before Zip.
                    XceedZip oXceedZip = new XceedZipLib.XceedZip();
                    oXceedZip.License("YOUR-XCEED-ZIP-LICENSE-KEY");
                    oXceedZip.ProcessSubfolders = true;
                    oXceedZip.BasePath = sDeleteDir;
                    oXceedZip.FilesToProcess = "*";
                    oXceedZip.ZipFilename = sFilepath;

                    err = oXceedZip.Zip();
                    // On xerSuccess a missing zip file is only logged. The plugin fields are still
                    // set and the path is still passed on in both cases.
                    if (err == XceedZipLib.xcdError.xerSuccess)
                    {
                            
                        if (!File.Exists(sFilepath))
                            log.WriteLog("System State Scanning Completed, but the Resulting Zip File was not created.", LOG0, BACKUP_LOG, "S");                   
                        else
                            log.WriteLog("System State Pre-processing Completed.", LOG0, BACKUP_LOG, "S");

                        // Both plugin fields are set to "Full" before the handoff, so the
                        // system-state archive is handled as a full backup.
                        BackupSet_Info.PL_Dep_Folder = "Full";
                        BackupSet_Info.PL_Bkup_Type = "Full";

                        // BackupType 4 sends the zip to Process_Plugins_BB. Every other type
                        // writes its catalog row through Append_Catalog_SS_Plugin with an empty
                        // second argument.
                        if (BackupSet_Info.BackupType == 4)
                            Process_Plugins_BB(sFilepath);
                        else
                            Append_Catalog_SS_Plugin(sFilepath,"");
                    }
                    else
                        log.WriteLog("Error in creating zip files - System State Backup. " + oXceedZip.GetErrorDescription(XceedZipLib.xcdValueType.xvtError, Convert.ToInt32(err)).ToString(), LOG0, BACKUP_LOG, "S");

                }
                else
                {
                    log.WriteLog("System State Backup Failed, Check the SysStateOutput.Log in the Folder for more information.", LOG0, BACKUP_LOG, "S");
                }

                // Reached after both the zip branch and the collection-failure branch. An
                // exception earlier in the method jumps to the catch and skips this cleanup.
                log.WriteLog("Deleting dir - " + sDeleteDir, LOG3, SESSION_LOG, "S");
                if (Directory.Exists(sDeleteDir))
                    Directory.Delete(sDeleteDir, true);
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Process_SystemState_Plugin_Files) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Runs rdll.exe from DBConn.DB_Path with the argument -backup "&lt;folder&gt;" and waits
        /// for it to finish. It returns true once the process exits; the exit code is not read. It
        /// returns false when the executable is absent or the process cannot be started.
        /// </summary>
        private bool collect_FilesForZip(string sFile)
        {
            bool bRet = false;

            string sArgs = "";
            
            try
            {
                log.WriteLog("Calling collect_FilesForZip()", LOG3, SESSION_LOG, "S");

                // A trailing backslash is trimmed because, under standard Windows argument
                // parsing, a backslash right before the closing quote would escape that quote.
                // "C:\Temp\SS\" becomes "C:\Temp\SS", giving  -backup "C:\Temp\SS".
                if (sFile.EndsWith(@"\"))
                    sFile = sFile.Substring(0, sFile.Length - 1);

                sArgs = @" -backup """ + sFile + @"""";

                // When rdll.exe is not at this path, the method returns false without a log line.
                if (File.Exists(AppendBS(DBConn.DB_Path) + @"rdll.exe"))
                {
                    try
                    {

                        // The window is hidden and WaitForExit has no timeout, so this call blocks
                        // for as long as rdll.exe runs.
                        Process oProc = new Process();
                        oProc.EnableRaisingEvents = false;
                        oProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        oProc.StartInfo.FileName = AppendBS(DBConn.DB_Path) + @"rdll.exe";
                        oProc.StartInfo.Arguments = sArgs;
                        oProc.Start();
                        oProc.WaitForExit();
                        oProc.Close();

                        bRet = true;
                    }
                    catch (Exception) { bRet = false; }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(collect_FilesForZip) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }

            return bRet;
        }

        /// <summary>
        /// Writes one Catalog row for the system-state zip at sFile and returns the affected count,
        /// or 0 when skipped or failed. Unlike the SQL temp-table method, it applies the session
        /// size quota and retries on two lock messages. The row has fixed System State values:
        /// DependentFolder and FullPFolder "Full", Patch 0, PatchName " ", and long-path ids 0.
        /// </summary>
        private int Append_Catalog_SS_Plugin(string sFile, string sBBFilename)
        {

            int iRecAffected = 0;
            string CmdText = "";

            try
            {

                log.WriteLog("Calling Append_Catalog_SS_Plugin() - " + sFile, LOG3, SESSION_LOG, "S");

                // Size and last-write time are read before the cancel check, so a missing or
                // unreadable file ends in the outer catch even during cancellation.
                FileInfo oFile = new FileInfo(sFile);

                DateTime d = oFile.LastWriteTimeUtc;
                d = d.ToUniversalTime();

                long l = oFile.Length;

                // Same early exit as the SQL method. Neither counter moves, so the rollover
                // schedule below does not advance.
                if (sBackupProgressStatus.ToUpper() == "CANCEL" || bSessionQuotaLimitReached)
                    return iRecAffected;

                // The catalog database rolls over on the same kind of schedule, counting failures
                // too. A new database is generated on the first call, then at 100, 600, 1600, 6600
                // and 11600 attempts. That gives databases of 100, 500, 1000, 5000 and 5000 rows.
                // After that a new one starts every iTrans_DB_Rec_Count attempts past 11600.
                if (iTrans_DB_Count == 0)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 100)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 600)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 1600)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 6600)
                    gen_Trans_DB();
                else if ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) == 11600)
                    gen_Trans_DB();
                else if (
                        iTrans_DB_Rec_Count > 0 && (Counter.Files_Inserted + Counter.Files_Inserted_Excp) > 11600 && ((Counter.Files_Inserted + Counter.Files_Inserted_Excp) - 11600) % iTrans_DB_Rec_Count == 0
                    )
                {
                    // The iTrans_DB_Rec_Count > 0 test comes first so the modulo never divides by
                    // zero. With a count of 0, no rollover happens past 11600.
                    gen_Trans_DB();
                }


                // OleDbCommand binds parameters by position, not by name, so the AddWithValue
                // calls below follow the VALUES list in the same order. Reordering either list
                // would put values into the wrong columns.
                CmdText = "INSERT INTO [Catalog]([DateStamp], SetNameID, Extension, [File], Attributes, [Filename], StoreName, LongPathID, OrigSize, EncryptMethod,  BackupLocation, ModifiedDate, Plugin, DependentFolder, DependentSN, ProcessStage, LPathID,  SubFolder, Patch, PatchName, FullPFolder, StoreMethod, PatchResult, DrateRelModule, Split, CloudBackupLocation, S3ID, ODID, GDID, DBXID)"
                            + "  VALUES (@DateStamp, @SetNameID, @Extension, @File, @Attributes, @Filename, @StoreName, @LongPathID, @OrigSize, @EncryptMethod,  @BackupLocation, @ModifiedDate, @Plugin, @DependentFolder, @DependentSN, @ProcessStage, @LPathID,  @SubFolder, @Patch, @PatchName, @FullPFolder, @StoreMethod, @PatchResult, @DrateRelModule, @Split, @CloudBackupLocation, @S3ID, @ODID, @GDID, @DBXID)";


                // iTryCnt counts retries for "the database has been placed in a state by user",
                // which jump to TryAgain and open a new connection. iTryCnt2 counts retries for
                // "could not update; currently locked", which jump to TryAgain2. iTryCnt2 is reset
                // each time TryAgain is passed. With MDB_RETRY_COUNT 3, for example, there are at
                // most 3 reconnect retries, each allowing up to 3 lock retries, with MDB_DELAY
                // between them.
                int iTryCnt = 0;
                int iTryCnt2 = 0;
TryAgain:
                iTryCnt2 = 0;
                using (OleDbConnection objConn = new OleDbConnection(DBConn.ConnString_TransDB))
                {
                    objConn.Open();
                    // Each pass through here builds a new OleDbCommand, so parameters from a
                    // failed attempt are not carried into the retry.
                    TryAgain2:
                    try
                    {
                        using (OleDbCommand objCmd = new OleDbCommand(CmdText, objConn))
                        {
                            try
                            {
                                // Rolls to the next subfolder when Files_Inserted is a multiple of
                                // intScanSize. At 0 only intIncCount is raised. At later multiples
                                // IncrementFolder runs first if intIncCount is positive. For
                                // example, with intScanSize 1000 starting from intIncCount 0: at 0
                                // intIncCount becomes 1, and at 1000 the folder increments and
                                // intIncCount becomes 2. This runs before @SubFolder is bound, so
                                // the row gets the new folder.
                                if (intScanSize > 0)
                                {
                                    if ((Counter.Files_Inserted % intScanSize) == 0)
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

                                // DateTime.ToString() with no format uses the current culture,
                                // unlike the invariant pattern in the SQL temp-table method.
                                objCmd.Parameters.AddWithValue("@DateStamp", DateTime.Now.ToString());
                                objCmd.Parameters.AddWithValue("@SetNameID", BackupSet_Info.SetNameID);
                                objCmd.Parameters.AddWithValue("@Extension", BackupSet_Info.Next_Extension);
                                objCmd.Parameters.AddWithValue("@File", sFile.ToUpper());
                                objCmd.Parameters.AddWithValue("@Attributes", Preferences.EncryptPW.ToString());
                                objCmd.Parameters.AddWithValue("@Filename", sFile);

                                try
                                {
                                    GenerateStoreName oSN = new GenerateStoreName();
                                    // Same numbering as the SQL method: Files_Inserted + 1, reused
                                    // after a failed attempt. The store name is tagged "System
                                    // State" instead of "File".
                                    string sStoreName = oSN.StoreNameCreate(sFile, BackupSet_Info.Next_Extension.ToUpper(), (Counter.Files_Inserted + 1), BackupSet_Info.BackupType, 0, "System State");
                                    objCmd.Parameters.AddWithValue("@StoreName", sStoreName);
                                    objCmd.Parameters.AddWithValue("@LongPathID", 0);

                                    objCmd.Parameters.AddWithValue("@OrigSize", oFile.Length);
                                    objCmd.Parameters.AddWithValue("@EncryptMethod", Sch_Prop.EncryptMethod);
                                    objCmd.Parameters.AddWithValue("@BackupLocation", Sch_Prop.BackupLocation);

                                    try
                                    {
                                        // Dates beyond dateMax become the current time; an attempt
                                        // is made to write that time back to the zip, and a
                                        // failure there is ignored.
                                        if (d > dateMax)
                                        {
                                            d = DateTime.Now;

                                            try
                                            {
                                                System.IO.File.SetLastWriteTime(sFile, d);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    { }
                                    // d is written with the current culture's default format,
                                    // matching DateStamp above.
                                    objCmd.Parameters.AddWithValue("@ModifiedDate", d.ToString());

                                    // The plugin row always marks itself as a standalone full
                                    // backup, with no dependent set name.
                                    objCmd.Parameters.AddWithValue("@Plugin", "System State");
                                    objCmd.Parameters.AddWithValue("@DependentFolder", "Full");
                                    objCmd.Parameters.AddWithValue("@DependentSN", "");

                                    objCmd.Parameters.AddWithValue("@ProcessStage", "0");
                                    objCmd.Parameters.AddWithValue("@LPathID", 0);

                                    objCmd.Parameters.AddWithValue("@SubFolder", "/" + BackupSet_Info.Next_SubFolder);
                                    objCmd.Parameters.AddWithValue("@Patch", 0);
                                    objCmd.Parameters.AddWithValue("@PatchName", " ");

                                    objCmd.Parameters.AddWithValue("@FullPFolder", "Full");
                                    objCmd.Parameters.AddWithValue("@StoreMethod", 1);

                                    objCmd.Parameters.AddWithValue("@PatchResult", 0);

                                    if (BackupSetUp_INI_Info.OverrideDrateRel)
                                        objCmd.Parameters.AddWithValue("@DrateRelModule", 1);
                                    else
                                        objCmd.Parameters.AddWithValue("@DrateRelModule", 0);

                                    try
                                    {
                                        if (BackupSetUp_INI_Info.OverrideSplit)
                                        {
                                            if (!(string.IsNullOrEmpty(sFile)))
                                            {
                                                FileInfo fi = new FileInfo(sFile);

                                                if (fi.Exists)
                                                {
                                                    if (fi.Length >= BackupSetUp_INI_Info.SplitSizeBytes)
                                                        objCmd.Parameters.AddWithValue("@Split", 1);
                                                    else
                                                        objCmd.Parameters.AddWithValue("@Split", 0);
                                                }
                                                else
                                                    objCmd.Parameters.AddWithValue("@Split", 0);
                                            }
                                            else
                                                objCmd.Parameters.AddWithValue("@Split", 0);
                                        }
                                        else
                                            objCmd.Parameters.AddWithValue("@Split", 0);
                                    }
                                    catch (Exception ex1)
                                    {
                                        log.WriteLog("Excp(Append_Catalog_SQL_Plugin(Split)) - " + ex1.Message, LOG0, SESSION_LOG, "S");
                                        objCmd.Parameters.AddWithValue("@Split", 0);
                                    }

                                    objCmd.Parameters.AddWithValue("@CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    objCmd.Parameters.AddWithValue("@S3ID", Sch_Prop.S3ID);
                                    objCmd.Parameters.AddWithValue("@ODID", Sch_Prop.ODID);
                                    objCmd.Parameters.AddWithValue("@GDID", Sch_Prop.GDID);
                                    objCmd.Parameters.AddWithValue("@DBXID", Sch_Prop.DBXID);

                                    // SizeLimitSessionQuota is multiplied by 1024 * 1024, so it is
                                    // read as megabytes. The row is inserted only while
                                    // Bytes_Inserted is under the limit and adding l keeps it at
                                    // or below the limit. Example: a quota of 100 is 104,857,600
                                    // bytes; with 90,000,000 already inserted, a 20,000,000-byte
                                    // zip reaches 110,000,000 and is skipped. A skipped file is
                                    // logged to both logs, changes neither counter, and makes the
                                    // method return 0.
                                    if (Sch_Prop.SizeLimitSessionQuota > 0)
                                    {
                                        if (Counter.Bytes_Inserted < (Sch_Prop.SizeLimitSessionQuota * (1024 * 1024)))
                                        {
                                            if ((l + Counter.Bytes_Inserted) <= (Sch_Prop.SizeLimitSessionQuota * (1024 * 1024)))
                                            {
                                                iRecAffected = objCmd.ExecuteNonQuery();

                                                log.WriteLog("FILE SELECTED: " + sFile + "  -  (Orig.Size: " + l.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                                Counter.Files_Inserted++;
                                                Counter.Bytes_Inserted += l;
                                            }
                                            else
                                            {
                                                log.WriteLog("SKIPPED(Session Quota Limt Exceeded) - " + sFile + ", Size - " + SizeSuffix(Convert.ToInt64(l)), LOG0, BACKUP_LOG, "S");
                                                log.WriteLog("SKIPPED(Session Quota Limt Exceeded) - " + sFile + ", Size - " + SizeSuffix(Convert.ToInt64(l)), LOG0, SESSION_LOG, "S");
                                            }                                            
                                        }

                                        // Checked after every quota-limited attempt, inserted or
                                        // not. Once the total reaches SessionQuotaLimit_99Percent,
                                        // the flag makes both append methods return early on later
                                        // calls.
                                        if(Counter.Bytes_Inserted >= SessionQuotaLimit_99Percent)
                                        {
                                            log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, BACKUP_LOG, "S");
                                            log.WriteLog("Session Quota Limit reached 99 percent.", LOG0, SESSION_LOG, "S");
                                            
                                            bSessionQuotaLimitReached = true;
                                        }


                                    }
                                    else
                                    {
                                        // With no quota configured, the insert always runs and the
                                        // counters grow by one file and l bytes.
                                        iRecAffected = objCmd.ExecuteNonQuery();
                                        Counter.Files_Inserted++;
                                        Counter.Bytes_Inserted += l;

                                        log.WriteLog("FILE SELECTED: " + sFile + "  -  (Orig.Size: " + l.ToString("N0") + " Bytes)", LOG2, BACKUP_LOG, "S");
                                    }
                                }
                                catch (Exception ex1)
                                {
                                    // The messages are matched in lower case. The first one
                                    // retries from TryAgain with a new connection. When retries
                                    // run out, the full exception is logged, the second message is
                                    // checked as well, and the attempt is then counted in
                                    // Files_Inserted_Excp.
                                    if (ex1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                    {
                                        if (iTryCnt < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iTryCnt += 1;
                                            goto TryAgain;
                                        }
                                        else
                                            log.WriteLog("Excp(Append_Catalog_SS_Plugin(DB)) - " + ex1.ToString(), LOG0, BACKUP_LOG, "S");
                                    }

                                    // The lock message retries from TryAgain2 after MDB_DELAY. Its
                                    // counter is separate from iTryCnt, so each kind of lock has
                                    // its own limit.
                                    if (ex1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                    {
                                        if (iTryCnt2 < MDB_RETRY_COUNT)
                                        {
                                            Thread.Sleep(MDB_DELAY);
                                            iTryCnt2 += 1;
                                            goto TryAgain2;
                                        }
                                        else
                                            log.WriteLog("Excp(Append_Catalog_SS_Plugin(DB)) - " + ex1.ToString(), LOG0, BACKUP_LOG, "S");
                                    }

                                    // Reached for every exception that is not retried, including
                                    // after retries run out, so each such attempt still advances
                                    // the rollover schedule.
                                    Counter.Files_Inserted_Excp++;

                                    log.WriteLog("Excp(Append_Catalog_SS_Plugin) - " + ex1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                                }
                                objCmd.Dispose();
                            }
                            catch (Exception ex1)
                            {
                                // The same retry rules apply at this level, for exceptions from
                                // the command setup outside the inner handler.
                                if (ex1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                                {
                                    if (iTryCnt < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iTryCnt += 1;
                                        goto TryAgain;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_SS_Plugin(DB)) - " + ex1.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                if (ex1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                                {
                                    if (iTryCnt2 < MDB_RETRY_COUNT)
                                    {
                                        Thread.Sleep(MDB_DELAY);
                                        iTryCnt2 += 1;
                                        goto TryAgain2;
                                    }
                                    else
                                        log.WriteLog("Excp(Append_Catalog_SS_Plugin(DB)) - " + ex1.ToString(), LOG0, BACKUP_LOG, "S");
                                }

                                Counter.Files_Inserted_Excp++;

                                log.WriteLog("Excp(Append_Catalog_SS_Plugin) - " + ex1.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        // At this level only the two lock messages are handled. Other exceptions
                        // end here with no log line and no change to Files_Inserted_Excp.
                        if (ex1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
                        {
                            if (iTryCnt < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iTryCnt += 1;
                                goto TryAgain;
                            }
                            else
                                log.WriteLog("Excp(Append_Catalog_SS_Plugin(DB)) - " + ex1.ToString(), LOG0, BACKUP_LOG, "S");
                        }

                        // When the lock retries run out here, the exception is logged with its
                        // full text and the method goes on to return 0.
                        if (ex1.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            if (iTryCnt2 < MDB_RETRY_COUNT)
                            {
                                Thread.Sleep(MDB_DELAY);
                                iTryCnt2 += 1;
                                goto TryAgain2;
                            }
                            else
                                log.WriteLog("Excp(Append_Catalog_SS_Plugin(DB)) - " + ex1.ToString(), LOG0, BACKUP_LOG, "S");
                        }
                    }
                    finally
                    {
                        objConn.Close();
                        objConn.Dispose();
                    }
                }
            
            }
            catch (Exception ex)
            {
                // Exceptions from reading sFile, from gen_Trans_DB, or from objConn.Open
                // (including a reopen after a TryAgain jump) land here. They are logged once, not
                // retried and not counted.
                log.WriteLog("Excp(Append_Catalog_SS_Plugin) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }

            // ExecuteNonQuery reports one row for a successful insert; every skip, cancel or
            // failure path leaves 0.
            return iRecAffected;
        }

    }
}
