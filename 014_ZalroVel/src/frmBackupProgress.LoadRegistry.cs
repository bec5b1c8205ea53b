/*
 * Reads the client's settings from registry values under the settings, version and SQL Server
 * keys. Each text value becomes a typed setting, stored in shared static holders such as RKey,
 * DBConn, LogWriter, BackupSet_Info and Sch_Prop, or in fields of this form. Load_Registry runs
 * top to bottom, and later steps depend on earlier ones. The database path must be settled before
 * the temp, cache and log paths built from it, and the backup log path before the resume log name.
 * Missing or unparsable values fall back to fixed defaults, often through the three TryParse
 * helpers at the end. Any other exception silently ends the load at the failing step.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Delimon.Win32.IO;
using System.IO;
using rbCompress;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;
using System.Timers;
using Timer = System.Windows.Forms.Timer;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region Global variables/Constructor
        /// <summary>
        /// Must run before anything reads these shared settings. Many booleans use a three-way
        /// check: empty, "false" or "true", ignoring case. Any other text leaves the field at
        /// whatever value it already held.
        /// </summary>
        private void Load_Registry()
        {
            // One catch wraps the whole load. An exception at any step skips every read after it,
            // leaves those settings at their prior values, and is not reported.
            try
            {
                // The database folder is the first non-empty value of ApplicationFolder, ClientDB
                // and the executable's startup folder. After these three steps it is normally set.
                DBConn.DB_Path = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "ApplicationFolder", ""); // Use ApplicationFolder Instead of ClientDB In New Version
                if (String.IsNullOrEmpty(DBConn.DB_Path)) { DBConn.DB_Path = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "ClientDB", ""); }
                if (String.IsNullOrEmpty(DBConn.DB_Path)) { DBConn.DB_Path = Application.StartupPath; }

                // Only the text true, in any casing, turns ServerOS on; any other text turns it
                // off.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "ServerOS", "False");
                if (sTemp.ToLower() == "true") { RKey.ServerOS = true; }
                else { RKey.ServerOS = false; }

                RKey.ProductName = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "ProductName", "QuadaVio");
                RKey.strCulture = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "Culture", "English US");
                if (String.IsNullOrEmpty(RKey.strCulture)) { RKey.strCulture = "English US"; }
                // GetProductName runs only after ProductName and Culture have been read into RKey.
                GetProductName();

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "WriteEventLogs", "True");
                if (sTemp.ToLower() == "true") { RKey.bWriteEventLog = true; }
                else { RKey.bWriteEventLog = false; }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "KeyEscrow", "True");
                if (sTemp.ToLower() == "true") { RKey.gCreateRecovery = true; }
                else { RKey.gCreateRecovery = false; }
                // This runs after WriteEventLogs is read and after the product name is known,
                // since the event source is named by it. If creating the source fails, event
                // logging is switched off whatever the setting says.
                if (!rbEventsLog.EventLog.CreateEventSource(RKey.ProductName)) { RKey.bWriteEventLog = false; }

                // If the path is empty, Temp_Folder, Cache_Folder and LOG_PATH keep whatever they
                // held before.
                if (!String.IsNullOrEmpty(DBConn.DB_Path))
                {
                    // The temp folder is the first three characters of the database path plus
                    // Temp, so D:\Apps\Client gives D:\Temp. A path shorter than three characters
                    // makes Substring throw, which ends the load through the outer catch.
                    BackupSet_Info.Temp_Folder = DBConn.DB_Path.Substring(0, 3) + "Temp"; // Temp Folder Not Defined - 10-04-2014
                    BackupSet_Info.Cache_Folder = AppendBS(BackupSet_Info.Temp_Folder) + "Cache";
                    LogWriter.LOG_PATH = AppendBS(DBConn.DB_Path) + "\\RBScanLog.Log";
                }
                // LOGFolder falls back to the database folder. So the empty-LOGFolder branch
                // further down is taken only when the database path is empty too.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LogFolder", "");
                RKey.LOGFolder = sTemp;
                if (string.IsNullOrEmpty(RKey.LOGFolder))
                {
                    RKey.LOGFolder = DBConn.DB_Path;
                }

                // Long_Path and DRATEREL_TEMPPATH sit under the temp folder when it is known, and
                // otherwise under a fixed C:\Temp folder.
                if (!String.IsNullOrEmpty(BackupSet_Info.Temp_Folder)) { BackupSet_Info.Long_Path = AppendBS(BackupSet_Info.Temp_Folder) + "LongFileName"; }
                else { BackupSet_Info.Long_Path = @"C:\Temp\LongFileName"; }

                // Long_Path_Length must fit in a short. Text that is not a number, or lies outside
                // -32768 to 32767, gives 150.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LFPathLength", "150");

                if (!String.IsNullOrEmpty(sTemp)) { BackupSet_Info.Long_Path_Length = ToInt16Or(sTemp, 150); }
                else { BackupSet_Info.Long_Path_Length = 150; }

                if (!String.IsNullOrEmpty(BackupSet_Info.Temp_Folder)) { DRATEREL_TEMPPATH = AppendBS(BackupSet_Info.Temp_Folder) + "DrateRel"; }
                else { DRATEREL_TEMPPATH = @"C:\Temp\DrateRel"; }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "NP_BackupLog", "");
                // a name in the log folder, as the synchronization and a resume take it
                LogWriter.BACKUP_LOG_PATH = String.IsNullOrEmpty(sTemp) ? "" : AppendBS(RKey.LOGFolder) + sTemp;
                // Each of the five log paths is filled only if it is still empty. A path set
                // before this call, or the NP_BackupLog name above, is kept. The folder is
                // LOGFolder, or the database folder when LOGFolder is empty.
                if (string.IsNullOrEmpty(RKey.LOGFolder))
                {
                    if (String.IsNullOrEmpty(LogWriter.BACKUP_LOG_PATH)) { LogWriter.BACKUP_LOG_PATH = AppendBS(DBConn.DB_Path) + "BackupLog.log"; }
                    if (String.IsNullOrEmpty(LogWriter.SESSION_LOG_PATH)) { LogWriter.SESSION_LOG_PATH = AppendBS(DBConn.DB_Path) + "SessionLog.txt"; }
                    if (String.IsNullOrEmpty(LogWriter.DEBUG_LOG_PATH)) { LogWriter.DEBUG_LOG_PATH = AppendBS(DBConn.DB_Path) + "SessionLog.txt"; }
                    if (String.IsNullOrEmpty(LogWriter.SCAN_LOG_PATH)) { LogWriter.SCAN_LOG_PATH = AppendBS(DBConn.DB_Path) + "rbScan.log"; }
                    if (String.IsNullOrEmpty(LogWriter.TEMPCHECK_LOG_PATH)) { LogWriter.TEMPCHECK_LOG_PATH = AppendBS(DBConn.DB_Path) + "TempCheck.log"; }
                }
                else
                {
                    if (String.IsNullOrEmpty(LogWriter.BACKUP_LOG_PATH)) { LogWriter.BACKUP_LOG_PATH = AppendBS(RKey.LOGFolder) + "BackupLog.log"; }
                    if (String.IsNullOrEmpty(LogWriter.SESSION_LOG_PATH)) { LogWriter.SESSION_LOG_PATH = AppendBS(RKey.LOGFolder) + "SessionLog.txt"; }
                    if (String.IsNullOrEmpty(LogWriter.DEBUG_LOG_PATH)) { LogWriter.DEBUG_LOG_PATH = AppendBS(RKey.LOGFolder) + "SessionLog.txt"; }
                    if (String.IsNullOrEmpty(LogWriter.SCAN_LOG_PATH)) { LogWriter.SCAN_LOG_PATH = AppendBS(RKey.LOGFolder) + "rbScan.log"; }
                    if (String.IsNullOrEmpty(LogWriter.TEMPCHECK_LOG_PATH)) { LogWriter.TEMPCHECK_LOG_PATH = AppendBS(RKey.LOGFolder) + "TempCheck.log"; }
                }

                // The RKey.NPLog flag turns on for true or scan, ignoring case and surrounding
                // spaces; otherwise it keeps its previous value. The raw text is stored separately
                // just below.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "NPLog", "False");
                if (!String.IsNullOrEmpty(sTemp))
                {
                    if (sTemp.ToLower().Trim() == "true" || sTemp.ToLower().Trim() == "scan") { RKey.NPLog = true; }
                }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "NPLog", "False");
                if (!String.IsNullOrEmpty(sTemp)) { RKey.NPLogs = sTemp; }
                strNpLog = sTemp;

                // EnableVSS, like the other ToUpper checks, can only set its flag to true. Any
                // other value leaves the prior value.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "EnableVSS", "False");
                if (sTemp.ToUpper() == "TRUE") { RKey.EnableVSS = true; }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "OSInfo", "");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.OSInfo = Convert.ToString(sTemp); }


                // MaxFileSizeLimit is given in megabytes and stored in bytes, so 5 becomes 5 *
                // 1024 * 1024 = 5242880. It is reset to 0 first, so non-numeric text (caught
                // below) leaves 0. Zero and negative values are kept unscaled.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "MaxFileSizeLimit", "0");
                if (!string.IsNullOrEmpty(sTemp))
                {
                    try
                    {
                        RKey.MaxFileSizeLimit = 0;
                        RKey.MaxFileSizeLimit = Convert.ToInt64(sTemp);
                        if (RKey.MaxFileSizeLimit > 0)
                        {
                            RKey.MaxFileSizeLimit = (RKey.MaxFileSizeLimit * 1024) * 1024;
                        }

                    }
                    catch { }
                }

                // Priority, like the other ToInt16Or reads, keeps its default for text that is not
                // a whole number in short range.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "Priority", "0");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_Priority = ToInt16Or(sTemp, 0); }

                // Read only after the log paths are settled. With no NP_BackupLog value, a backup
                // log of D:\Logs\BackupLog.log gives the name BackupLog.log.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "NP_BackupLog", "");
                // a resume writes on in this backup log (get_Schedule_Info); without NP_BackupLog it is the one set above
                RKey.PreBackupLog = String.IsNullOrEmpty(sTemp) ? System.IO.Path.GetFileName(LogWriter.BACKUP_LOG_PATH) : sTemp;

                RKey.gSQLVersion = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SQLServerVersion", "");

                // BitMaxMemoryUsage and BitSpeedLevel keep 16 and 4 when the text does not parse
                // as a short.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "BitMaxMemoryUsage", "16");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_MemoryLimit = ToInt16Or(sTemp, 16); }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "BitSpeedLevel", "4");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_SpeedLevel = ToInt16Or(sTemp, 4); }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "OverrideInclude", "False");
                if (sTemp.ToUpper() == "TRUE") { RKey.OVERRIDE_INCLUDE = true; }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "MDBFullPatch", "");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_MDBFullPatch = Convert.ToString(sTemp); }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "MDBPatchThreshold", "100");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_MDBPatchThreshold = ToInt16Or(sTemp, 100); }
                // MDBLastPatchSize and MDBBaseCompSize are parsed as long, unlike the short-ranged
                // values around them.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "MDBLastPatchSize", "0");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_MDBLastPatchSize = ToInt64Or(sTemp, 0); }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "MDBBaseCompSize", "0");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_MDBBaseCompSize = ToInt64Or(sTemp, 0); }
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "EncryptionChange", "False");
                // Only "True" or "False" with any casing is accepted. Any other text gives false.
                if (!string.IsNullOrEmpty(sTemp)) { RKey.Bit_EncryptionChange = ToBooleanOr(sTemp, false); }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SyncAlways", "False");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.gSyncAlways = ToBooleanOr(sTemp, false); }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SkipSync", "False");
                if (!string.IsNullOrEmpty(sTemp)) { RKey.SkipSync = ToBooleanOr(sTemp, false); }

                // SetWindow and NGScheduleBackup are kept as raw text in form fields, not
                // converted to booleans.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SetWindow", "False");
                if (!string.IsNullOrEmpty(sTemp)) { strIsBackupWindow = Convert.ToString(sTemp); }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "NGScheduleBackup", "False");
                if (!string.IsNullOrEmpty(sTemp)) { strIsScheduleBackup = Convert.ToString(sTemp); }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "Trace", "False");
                if (!string.IsNullOrEmpty(sTemp)) { bTraceLog = ToBooleanOr(sTemp, false); }
                
                // DB_Type changes only for exactly 1; any other value leaves it as it was.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBType", "0");
                if (sTemp == "1") { DBConn.DB_Type = 1; }
                DBConn.DB_Server = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBServer", "");
                DBConn.DB_User = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBUser", "");
                DBConn.DB_Pass = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DBPass", "");
                // The connection string uses integrated Windows authentication with DB_Server and
                // DB_Name_SQL. The DB_User and DB_Pass values read above are not part of it.
                DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";Integrated security=SSPI;database=" + DBConn.DB_Name_SQL;

                try
                {
                    DBConn.Prep_UKey = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "NP_UKey", "");
                    DBConn.Prep_HKey = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "NP_HKey", "");
                    try
                    {
                        // EnKey.ini in the database folder is read only when either registry key
                        // is missing. The file is deleted whenever it exists, whether it was read
                        // or not. Errors in this file handling are swallowed.
                        if (System.IO.File.Exists(AppendBS(DBConn.DB_Path) + "EnKey.ini"))
                        {
                            if (String.IsNullOrEmpty(DBConn.Prep_UKey) || String.IsNullOrEmpty(DBConn.Prep_HKey))
                            {
                                INIFile rbClientDB = new INIFile(AppendBS(DBConn.DB_Path) + "EnKey.ini");
                                DBConn.Prep_UKey = rbClientDB.IniReadValue("EnKey", "NP_UKey");
                                DBConn.Prep_HKey = rbClientDB.IniReadValue("EnKey", "NP_HKey");
                            }
                            System.IO.File.Delete(AppendBS(DBConn.DB_Path) + "EnKey.ini");
                        }
                    }
                    catch (Exception)
                    { }

                    // CompPassword takes the user key from the registry or, failing that, from the
                    // key file.
                    CompPassword = DBConn.Prep_UKey;
                }
                catch (Exception)
                { }
                // The client version comes from the version key rather than the settings key, with
                // a fixed fallback. It is also copied into gsVersion.
                RKey.SVERSION = GetRegKeyValue(RKey.QUADAVIO_VERSION, "client", "11.16.3"); // Always Get Current Version From the Registry Update On 07-05-2011
                gsVersion = RKey.SVERSION;
                Sch_Prop.LocalMirror_Path = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LocalTransferPath", "");

                Sch_Prop.CloudServices_Path = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "CSPath", "");
                Sch_Prop.Copy2Disk_Path = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "C2DPath", "");
                #region <------------- Subfolder Count Limit ------------- >
                // ** Reading Subfolder Count Limit from Registry
                try
                {
                    // Zero and empty text give 6000, and so does non-numeric text, since Convert
                    // throws and the catch below applies. A value of 2500 gives 2500.
                    sTemp = "";
                    sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SubfolderLimit", "0");
                    RKey.SubfolderLimit = 6000;
                    if (!string.IsNullOrEmpty(sTemp) && sTemp != "0")
                    {
                        RKey.SubfolderLimit = Convert.ToInt32(sTemp);
                    }
                }
                catch
                {
                    RKey.SubfolderLimit = 6000;
                }

                try
                {
                    sTemp = "";
                    // Same pattern as SubfolderLimit, with 10000 as the default.
                    sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DrateRelFolderLimit", "0");
                    RKey.DrateRelFolderLimit = 10000;
                    if (!string.IsNullOrEmpty(sTemp) && sTemp != "0")
                    {
                        RKey.DrateRelFolderLimit = Convert.ToInt32(sTemp);
                    }
                }
                catch
                {
                    RKey.DrateRelFolderLimit = 10000;
                }

                #endregion

                #region <------------- Log Roll Enable ------------- >
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LogLevel", "0");
                if (string.IsNullOrEmpty(sTemp)) { RKey.LOG_LEVEL = 0; }
                else { RKey.LOG_LEVEL = ToInt16Or(sTemp, 0); }

                // LogSize is in megabytes with a floor of 50. A value of 100 gives 100 * 1024 *
                // 1024 = 104857600 bytes. A value of 20, or empty or non-numeric text, gives
                // 52428800, which is 50 MB.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LogSize", "0");
                if (!string.IsNullOrEmpty(sTemp))
                {
                    int iValue;
                    if (Int32.TryParse(sTemp, out iValue))
                    {
                        if (iValue >= 50)
                            RKey.LOG_SIZE = iValue * 1024 * 1024;
                        else
                            RKey.LOG_SIZE = 52428800;
                    }
                    else
                    {
                        RKey.LOG_SIZE = 52428800;
                    }
                }
                else
                {
                    RKey.LOG_SIZE = 52428800;
                }
                #endregion

                // QueueLimit defaults to 1000. A value of 40000 is above the short range and also
                // gives 1000.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "QueueLimit", "");
                if (string.IsNullOrEmpty(sTemp)) { RKey.QueueLimit = 1000; }
                else { RKey.QueueLimit = ToInt16Or(sTemp, 1000); }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "StoreNameChars", "");
                if (string.IsNullOrEmpty(sTemp)) { RKey.StoreNameChars = 0; }
                else { RKey.StoreNameChars = ToInt16Or(sTemp, 0); }
                // The parsed value is pushed into the compression library's static
                // Nstorenamechars, so the compression code sees the same value as RKey.
                rbCompress.xzip.Nstorenamechars = RKey.StoreNameChars;

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "DisableFirstFull", "");
                if (string.IsNullOrEmpty(sTemp)) { RKey.DisableFirstFull = false; }
                else if (sTemp.ToLower() == "false") { RKey.DisableFirstFull = false; }
                else if (sTemp.ToLower() == "true") { RKey.DisableFirstFull = true; }
                // A missing PType, or one that Convert cannot parse, gives ClientEdition 2.
                try
                {
                    sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "PType", "");
                    if (!string.IsNullOrEmpty(sTemp))
                    {
                        RKey.ClientEdition = Convert.ToInt32(sTemp);
                    }
                    else { RKey.ClientEdition = 2; }
                }
                catch (Exception)
                {
                    RKey.ClientEdition = 2;
                }
                #region <------------- Override Anti Virus Property Equal to True or False ------------- >
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "OverrideAS", "");
                if (string.IsNullOrEmpty(sTemp)) { RKey.OverrideAS = false; }
                else if (sTemp.ToLower() == "false") { RKey.OverrideAS = false; }
                else if (sTemp.ToLower() == "true") { RKey.OverrideAS = true; }
                #endregion

                #region <------------- Skip File/folder Property Equal to True or False ------------- >
                // Each Skip flag is reset to false first, so only true in any casing turns it on.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SkipTemporary", "");
                RKey.SkipTemporary = false;
                if (sTemp.ToLower() == "true") { RKey.SkipTemporary = true; }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SkipHidden", "");
                RKey.SkipHidden = false;
                if (sTemp.ToLower() == "true") { RKey.SkipHidden = true; }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SkipReadOnly", "");
                RKey.SkipReadOnly = false;
                if (sTemp.ToLower() == "true") { RKey.SkipReadOnly = true; }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "SkipSystem", "");
                RKey.SkipSystem = false;
                if (sTemp.ToLower() == "true") { RKey.SkipSystem = true; }
                #endregion

                // An empty IncPartialCheck means true; unrecognised text leaves the prior value.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "IncPartialCheck", "");
                if (string.IsNullOrEmpty(sTemp)) { RKey.IncPartialCheck = true; }
                else if (sTemp.ToLower() == "false") { RKey.IncPartialCheck = false; }
                else if (sTemp.ToLower() == "true") { RKey.IncPartialCheck = true; }

                #region <-------------- FreeSpaceThreshold------------->
                // FreeSpaceThreshold is in megabytes, and the 1024L factors keep the multiply in
                // long, so 10 gives 10485760 bytes. Empty, zero or non-numeric text sets the
                // threshold to 0 and sets isSkipFreeSpaceThreshold. A non-zero value leaves that
                // flag untouched.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "FreeSpaceThreshold", "");
                if (string.IsNullOrEmpty(sTemp))
                {
                    lngMAXFreeSpaceThreshold = 0;
                    isSkipFreeSpaceThreshold = true;
                }
                else
                {
                    int iValue;
                    if (Int32.TryParse(sTemp, out iValue))
                    {
                        if (iValue != 0)
                        {
                            lngMAXFreeSpaceThreshold = iValue * 1024L * 1024L;
                        }
                        else
                        {
                            lngMAXFreeSpaceThreshold = 0;
                            isSkipFreeSpaceThreshold = true;
                        }
                    }
                    else
                    {
                        lngMAXFreeSpaceThreshold = 0;
                        isSkipFreeSpaceThreshold = true;
                    }
                }
                #endregion

                #region <-------------- VerifyEach------------->
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "VerifyEach", "");
                if (string.IsNullOrEmpty(sTemp)) { bVerifyEach = false; }
                else if (sTemp.ToLower() == "false") { bVerifyEach = false; }
                else if (sTemp.ToLower() == "true") { bVerifyEach = true; }
                #endregion
                #region <-------------- PauseMode------------->
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "PauseMode", "");
                if (string.IsNullOrEmpty(sTemp)) { bPauseMode = false; }
                else if (sTemp.ToLower() == "false") { bPauseMode = false; }
                else if (sTemp.ToLower() == "true") { bPauseMode = true; }
                #endregion
                #region <-------------- VerifyBaseFileinServer------------->
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "VerifyBaseFileinServer", "");
                if (string.IsNullOrEmpty(sTemp)) { bVerifyBaseFileinServer = false; }
                else if (sTemp.ToLower() == "false") { bVerifyBaseFileinServer = false; }
                else if (sTemp.ToLower() == "true") { bVerifyBaseFileinServer = true; }
                #endregion
                #region <-------------- VerifyFileinServer------------->
                // VerifyFileinServer, CS and LocalTransfer default to true when empty. VerifyEach,
                // PauseMode and VerifyBaseFileinServer default to false.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "VerifyFileinServer", "");
                if (string.IsNullOrEmpty(sTemp)) { bVerifyFileinServer = true; }
                else if (sTemp.ToLower() == "false") { bVerifyFileinServer = false; }
                else if (sTemp.ToLower() == "true") { bVerifyFileinServer = true; }
                #endregion
                #region <-------------- AutoUpdate------------->
                // AutoUpdate is kept as text, and is False when empty.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "AutoUpdate", "");
                if (string.IsNullOrEmpty(sTemp)) { strAutoUpdate = "False"; }
                else { strAutoUpdate = sTemp; }
                #endregion
                #region <---------------Updates.Info------------->
                // UpdateInfo falls back to a fixed address when empty.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_VERSION, "UpdateInfo", ""); // This distinct from the Settings key, because we don't want the updates info location to be changed without changing the client version
                if (!string.IsNullOrEmpty(sTemp)) { strUpdateInfo = sTemp; }
                else { strUpdateInfo = "http://updates.example/upgrades/_rbs900.txt"; }
                #endregion
                #region <-------------- CloudServices Property Equal to True or False ------------- >
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "CS", "");
                if (string.IsNullOrEmpty(sTemp)) { bCloudServices = true; }
                else if (sTemp.ToLower() == "false") { bCloudServices = false; }
                else if (sTemp.ToLower() == "true") { bCloudServices = true; }
                #endregion
                #region <-------------- LocalTransfer Property Equal to True or False ------------- >
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "LocalTransfer", "");
                if (string.IsNullOrEmpty(sTemp)) { bLocalTransfer = true; }
                else if (sTemp.ToLower() == "false") { bLocalTransfer = false; }
                else if (sTemp.ToLower() == "true") { bLocalTransfer = true; }
                #endregion
                #region <--------- Horizontal Progress bar XP Issue -------->
                // Horizontal progress bar was crashing on XP System. so we keep the progress bar as old one
                if (RKey.OSInfo.ToLower().Contains("windows xp")) { bNewHorProgress = false; }
                // This is read after the XP check, so an OverrideHProgress of true turns the new
                // bar on even on XP. An empty value turns it off on every system.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SETTINGS, "OverrideHProgress", "");
                if (string.IsNullOrEmpty(sTemp)) { bNewHorProgress = false; }
                else if (sTemp.ToLower() == "false") { bNewHorProgress = false; }
                else if (sTemp.ToLower() == "true") { bNewHorProgress = true; }
                #endregion

                // The session start is the local time when the settings load, formatted with the
                // current culture's default date and time pattern.
                DateTime oTimeStart = DateTime.Now;
                strSessionStart = oTimeStart.ToString(); // Setting Current System Time as Session Start Time: 13-12-2017

                // SQL Server settings come from their own key. Timeout stays 0 when it is empty or
                // not an Int32.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "Timeout", "");
                RKey.SQL_Timeout = 0;
                int iResult;

                if (!string.IsNullOrEmpty(sTemp))
                {
                    if (Int32.TryParse(sTemp, out iResult))
                    {
                        RKey.SQL_Timeout = iResult;
                    }
                }

                if (RKey.SQL_Timeout == 0) { RKey.SQL_Timeout = 0; }

                // AllowDifferential starts true, and only the text false turns it off. ForceFull,
                // EnableThreshold and ShrinkDB start false, and only true turns them on.
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "AllowDifferential", "");
                RKey.SQL_AllowDifferential = true;
                if (!string.IsNullOrEmpty(sTemp))
                {
                    if (sTemp.ToLower() == "false") { RKey.SQL_AllowDifferential = false; }
                }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "ForceFull", "");
                RKey.SQL_ForceFull = false;
                if (!string.IsNullOrEmpty(sTemp))
                {
                    if (sTemp.ToLower() == "true") { RKey.SQL_ForceFull = true; }
                }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "EnableThreshold", "");
                RKey.SQL_EnableThreshold = false;
                if (!string.IsNullOrEmpty(sTemp))
                {
                    if (sTemp.ToLower() == "true") { RKey.SQL_EnableThreshold = true; }
                }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "DiffMaxCount", "");
                RKey.SQL_DiffMaxCount = 0;
                if (!string.IsNullOrEmpty(sTemp))
                {
                    // The three diff counters keep 0 when the text does not parse.
                    RKey.SQL_DiffMaxCount = ToInt16Or(sTemp, 0);
                }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "DiffCount", "");
                RKey.SQL_DiffCount = 0;
                if (!string.IsNullOrEmpty(sTemp))
                {
                    RKey.SQL_DiffCount = ToInt16Or(sTemp, 0);
                }

                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "DiffPerct", "");
                RKey.SQL_DiffPerct = 0;
                if (!string.IsNullOrEmpty(sTemp))
                {
                    RKey.SQL_DiffPerct = ToInt16Or(sTemp, 0);
                }

                #region <---------- SQL Backup ShrinkDB Property Equal to True or False ------------ >
                sTemp = GetRegKeyValue(RKey.QUADAVIO_SQL_SERVER, "ShrinkDB", "");
                RKey.SQL_ShrinkDB = false;
                if (!string.IsNullOrEmpty(sTemp))
                {
                    if (sTemp.ToLower() == "true") { RKey.SQL_ShrinkDB = true; }
                }
                #endregion
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Int16.TryParse accepts surrounding whitespace and a sign, using the current culture.
        /// Instead of throwing, this returns the default for empty, non-numeric or out-of-range
        /// text: "12" gives 12, and "70000" gives the default.
        /// </summary>
        private static short ToInt16Or(string sValue, short iDefault)
        {
            short iValue;
            return Int16.TryParse(sValue, out iValue) ? iValue : iDefault;
        }

        /// <summary>
        /// Same as ToInt16Or but for long, used for sizes that can exceed the short range.
        /// </summary>
        private static long ToInt64Or(string sValue, long lDefault)
        {
            long lValue;
            return Int64.TryParse(sValue, out lValue) ? lValue : lDefault;
        }

        /// <summary>
        /// Boolean.TryParse ignores case and surrounding whitespace. Null, 1, yes or any other text
        /// returns the default.
        /// </summary>
        private static bool ToBooleanOr(string sValue, bool bDefault)
        {
            bool bValue;
            return Boolean.TryParse(sValue, out bValue) ? bValue : bDefault;
        }
        #endregion
    }
}
