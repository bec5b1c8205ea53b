/*
 * Loads the program's settings from the local-machine registry into the shared RKey, DBConn,
 * BackupSet_Info, LogWriter and Sch_Prop objects. Each value is read from the native view first
 * and then from Wow6432Node, and temp, cache and log paths are derived from the application
 * folder. Load_Registry has to run before the SQL helpers, because it sets DBConn.ConnectionString
 * and DBConn.DB_Type, which they read. Each query helper opens its own SQL Server connection and
 * calls one stored procedure. It logs failures instead of throwing, so callers receive null, an
 * empty list or zero. Small utilities sit alongside: backslash joining, process start and kill,
 * INI reading, Access compaction through JRO COM, and a version-count check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Security;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;
using Task = System.Threading.Tasks.Task;
using RBSysLibNet82;
using VelreVel;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        #region Registry Functions
        /// <summary>
        /// Description: Load Registry
        /// </summary>
        private void Load_Registry()
        {
            // strBuf is reused for every setting. GetRegKeyValue never returns null when it is
            // given a non-null default, so the string calls below need no null guard.
            string strBuf = "";
            // Any exception in this block jumps to the catch at the end, for example
            // Convert.ToInt32 on non-numeric registry text. Settings read before the failing one
            // are kept, and every later one keeps the value it had before this call.
            try
            {
                // GetRegKeyValue returns an empty string rather than the default when the registry
                // read itself throws, and the check on the next line covers that case.
                RKey.strCulture = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "Culture", "English US");
                if (string.IsNullOrEmpty(RKey.strCulture)) RKey.strCulture = "English US";

                // ApplicationFolder takes precedence, and ClientDB is read only when
                // ApplicationFolder is absent or empty. The resulting DB_Path anchors the temp,
                // log and EnKey.ini paths below.
                DBConn.DB_Path = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ApplicationFolder", "");
                if (String.IsNullOrEmpty(DBConn.DB_Path))
                    DBConn.DB_Path = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ClientDB", "");

                if (!string.IsNullOrEmpty(DBConn.DB_Path))
                {
                    // The first three characters are taken as the drive root. For "D:\RB\App" this
                    // gives "D:\" + "Temp" = "D:\Temp", and the cache folder becomes
                    // "D:\Temp\Cache". A DB_Path shorter than three characters makes Substring
                    // throw, which ends loading in the outer catch.
                    BackupSet_Info.Temp_Folder = DBConn.DB_Path.Substring(0, 3) + "Temp";
                    BackupSet_Info.Cache_Folder = AppendBS(BackupSet_Info.Temp_Folder) + "Cache";
                    LogWriter.LOG_PATH = AppendBS(DBConn.DB_Path) + @"\RBScanLog.Log";
                }

                // LOGFolder falls back to DB_Path, so further down it is empty only when DB_Path
                // is empty as well.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "LogFolder", "");
                RKey.LOGFolder = strBuf;
                if (string.IsNullOrEmpty(RKey.LOGFolder))
                    RKey.LOGFolder = DBConn.DB_Path;

                // Temp_Folder is assigned only when DB_Path is non-empty, so without it this test
                // sees whatever Temp_Folder already held. When it is empty the fixed
                // C:\Temp\LongFileName path is used.
                if (!string.IsNullOrEmpty(BackupSet_Info.Temp_Folder))
                    BackupSet_Info.Long_Path = AppendBS(BackupSet_Info.Temp_Folder) + "LongFileName";
                else
                    BackupSet_Info.Long_Path = "C:\\Temp\\LongFileName";

                // Defaults to 150 when the value is missing. Text that is not a number throws and
                // stops loading.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "LFPathLength", "150");
                if (!string.IsNullOrEmpty(strBuf))
                    BackupSet_Info.Long_Path_Length = Convert.ToInt32(strBuf);
                else
                    BackupSet_Info.Long_Path_Length = 150;

                // At this point BACKUP_LOG_PATH holds only the bare file name. The branch below
                // turns it into a full path.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "NP_BackupLog", "BackupLog.log");
                LogWriter.BACKUP_LOG_PATH = strBuf;

                // This branch runs only when DB_Path is also empty, because of the fallback above.
                // AppendBS("") yields "\", so the log paths become rooted names such as
                // "\SessionLog.txt".
                if (string.IsNullOrEmpty(RKey.LOGFolder))
                {
                    // DEBUG_LOG_PATH must be built before the next line overwrites
                    // BACKUP_LOG_PATH, since both start from the bare name. The same order holds
                    // in the else branch.
                    LogWriter.DEBUG_LOG_PATH = AppendBS(DBConn.DB_Path) + @"RBSync_" + LogWriter.BACKUP_LOG_PATH;
                    LogWriter.BACKUP_LOG_PATH = AppendBS(DBConn.DB_Path) + LogWriter.BACKUP_LOG_PATH;
                    LogWriter.SESSION_LOG_PATH = AppendBS(DBConn.DB_Path) + @"SessionLog.txt";
                }
                else
                {
                    // Example: LOGFolder "D:\Logs" with the default name gives
                    // "D:\Logs\RBSync_BackupLog.log" for debug, "D:\Logs\BackupLog.log" for backup
                    // and "D:\Logs\SessionLog.txt" for session.
                    LogWriter.DEBUG_LOG_PATH = AppendBS(RKey.LOGFolder) + @"RBSync_" + LogWriter.BACKUP_LOG_PATH;
                    LogWriter.BACKUP_LOG_PATH = AppendBS(RKey.LOGFolder) + LogWriter.BACKUP_LOG_PATH;
                    LogWriter.SESSION_LOG_PATH = AppendBS(RKey.LOGFolder) + @"SessionLog.txt";
                }

                // NPLogs keeps the raw text. The check below sets NPLog to true when the trimmed,
                // lower-cased text is "true" or "scan", so " Scan " qualifies. Any other text
                // leaves NPLog as it was, without resetting it to false.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "NPLog", "False");

                if (!string.IsNullOrEmpty(strBuf))
                {
                    RKey.NPLogs = strBuf;
                }

                if (!string.IsNullOrEmpty(strBuf) && (strBuf.ToLower().ToString().Trim() == "true" || strBuf.ToLower().ToString().Trim() == "scan"))
                    RKey.NPLog = true;

                // The comparison ignores case but does not trim. This setting and OverrideInclude
                // below can only switch their flag on.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "EnableVSS", "False");
                if (strBuf.ToUpper() == "TRUE")
                    RKey.EnableVSS = true;

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "OSInfo", "");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.OSInfo = Convert.ToString(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MaxFileSizeLimit", "0");
                if (!string.IsNullOrEmpty(strBuf))
                {
                    // The value is read in megabytes and converted to bytes only when positive.
                    // For example, 10 becomes 10 * 1024 * 1024 = 10485760. Zero, the default,
                    // stays 0.
                    RKey.MaxFileSizeLimit = Convert.ToInt64(strBuf); //Value is read in MB
                    if (RKey.MaxFileSizeLimit > 0)
                    {
                        RKey.MaxFileSizeLimit = RKey.MaxFileSizeLimit * 1024 * 1024; //Convert to bytes.
                    }
                }

                // MaxSyncTransactions, and Priority below, default to "0" when absent.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MaxSyncTransactions", "0");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.MaxSyncTransactions = Convert.ToInt32(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "Priority", "0");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_Priority = Convert.ToInt32(strBuf);

                // This rereads the same NP_BackupLog value with an empty default. PreBackupLog
                // therefore gets the raw registry text, not the composed log path, and keeps its
                // previous value when the registry has none.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "NP_BackupLog", "");
                if (!string.IsNullOrEmpty(strBuf))
                {
                    RKey.PreBackupLog = strBuf;
                }

                RKey.gSQLVersion = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "SQLServerVersion", "");

                // The Bit_ settings from here on are plain copies of numbers or text. Each default
                // applies when the value is missing, and unparsable numeric text ends loading
                // through the outer catch.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BitMaxMemoryUsage", "16");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_MemoryLimit = Convert.ToInt32(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "BitSpeedLevel", "4");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_SpeedLevel = Convert.ToInt32(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "OverrideInclude", "False");
                if (strBuf.ToUpper() == "TRUE")
                    RKey.OVERRIDE_INCLUDE = true;

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBFullPatch", "");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_MDBFullPatch = Convert.ToString(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBPatchThreshold", "100");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_MDBPatchThreshold = Convert.ToInt32(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBLastPatchSize", "0");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_MDBLastPatchSize = Convert.ToInt64(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "MDBBaseCompSize", "0");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_MDBBaseCompSize = Convert.ToInt64(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "EncryptionChange", "False");
                // Convert.ToBoolean accepts "True" or "False" in any case. Text such as "1" or
                // "yes" throws and skips everything that follows.
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.Bit_EncryptionChange = Convert.ToBoolean(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "SyncAlways", "False");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.gSyncAlways = Convert.ToBoolean(strBuf);

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "KLVersions", "0");
                if (!string.IsNullOrEmpty(strBuf))
                    RKey.KLVersions = Convert.ToInt32(strBuf);

                //MSSQL Read 
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "DBType", "0");
                // Only the exact text "1" sets DB_Type to 1, the value
                // get_Orphan_File_Versions_Info_Stored_Procedure checks before querying. Any other
                // value leaves DB_Type unchanged.
                if (strBuf == "1")
                    DBConn.DB_Type = 1;

                // The connection string built next uses this server, Windows integrated security
                // and DBConn.DB_Name_SQL. The user and password read here are stored on DBConn but
                // do not appear in that string.
                DBConn.DB_Server = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "DBServer", "");
                DBConn.DB_User = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "DBUser", "");
                DBConn.DB_Pass = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "DBPass", "");

                //SQL Server connection with native Security.
                DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";" + "Integrated security=SSPI;" + "database=" + DBConn.DB_Name_SQL;

                //Read NP_Ext from EnKey.ini 
                try
                {
                    // EnKey.ini is looked up in the DB_Path folder, and its NP_Ext entry replaces
                    // any earlier value. Read errors are ignored by the empty catch.
                    if (File.Exists(AppendBS(DBConn.DB_Path) + "EnKey.ini"))
                    {
                        INIFile oIniFile = new INIFile(AppendBS(DBConn.DB_Path) + "EnKey.ini");
                        DBConn.NP_Ext = oIniFile.IniReadValue("EnKey", "NP_Ext");
                    }
                }
                catch (Exception) { }

                try
                {
                    // The registry values come first. The ini file is consulted only when either
                    // value is empty, and then it supplies both values plus NP_Ext.
                    DBConn.Prep_UKey = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "NP_UKey", "");
                    DBConn.Prep_HKey = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "NP_HKey", "");

                    try
                    {
                        if (File.Exists(AppendBS(DBConn.DB_Path) + "EnKey.ini"))
                        {
                            if (string.IsNullOrEmpty(DBConn.Prep_UKey) || string.IsNullOrEmpty(DBConn.Prep_HKey))
                            {
                                INIFile oIniFile = new INIFile(AppendBS(DBConn.DB_Path) + "EnKey.ini");
                                DBConn.Prep_UKey = oIniFile.IniReadValue("EnKey", "NP_UKey");
                                DBConn.Prep_HKey = oIniFile.IniReadValue("EnKey", "NP_HKey");
                                DBConn.NP_Ext = oIniFile.IniReadValue("EnKey", "NP_Ext");
                            }
                            
                            // The ini file is deleted whenever it exists, whether or not its
                            // values were used, so later runs see only what the registry holds.
                            // Any failure while reading or deleting is swallowed and loading
                            // continues.
                            File.Delete(AppendBS(DBConn.DB_Path) + "EnKey.ini");
                        }
                    }
                    catch (Exception) { }
                }
                catch (Exception) { }

                // This value comes from the REMOTE_BACKUP_VERSION key, not the settings key, and
                // falls back to the built-in default when absent.
                RKey.SVERSION = GetRegKeyValue(RKey.REMOTE_BACKUP_VERSION, "client", "11.16.3");
                RKey.ProductName = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ProductName", "Remote Backup");

                // The three transfer paths are stored exactly as read and are empty when not
                // configured.
                Sch_Prop.LocalMirror_Path = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "LocalTransferPath", "");
                Sch_Prop.CloudServices_Path = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "CSPath", "");
                Sch_Prop.Copy2Disk_Path = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "C2DPath", "");

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "LogLevel", "0");
                // The value can be empty only when the registry read threw, since ReadRegistry
                // otherwise supplies the "0" default.
                if (string.IsNullOrEmpty(strBuf))
                {
                    RKey.LOG_LEVEL = 0;
                }
                else
                {
                    RKey.LOG_LEVEL = Convert.ToInt32(strBuf);
                }

                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "LogSize", "0");
                if (!string.IsNullOrEmpty(strBuf))
                {
                    Int32 iLogSize;
                    // LogSize is in megabytes with a 50 MB floor. For example, 100 gives 104857600
                    // bytes, while 20 or non-numeric text such as "abc" gives 52428800, which is
                    // 50 * 1024 * 1024.
                    if (Int32.TryParse(strBuf, out iLogSize))
                    {
                        if (iLogSize >= 50)
                        {
                            RKey.LOG_SIZE = iLogSize * 1024 * 1024;
                        }
                        else
                        {
                            RKey.LOG_SIZE = 52428800; //50 MB is the default value.
                        }
                    }
                    else // if the value is not a number, assign the value of 50 MB
                    {
                        RKey.LOG_SIZE = 52428800; //50 MB is the default value.
                    }
                }
                else
                {
                    RKey.LOG_SIZE = 52428800; //50 MB is the default value.
                }

                // Tracing is enabled only when the text equals "true" ignoring case. This code
                // never sets it back to false.
                strBuf = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "Trace", "False");
                if (!string.IsNullOrEmpty(strBuf))
                {
                    if (strBuf.ToLower() == "true") RKey.bTraceLog = true;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged and the method returns normally, so callers cannot
                // tell that loading stopped partway.
                log.WriteLog("Excp(Load_Registry) - " + e.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }      

        /// <summary>
        /// Get Reg Key value
        /// </summary>
        /// <param name="Path">path in registry</param>
        /// <param name="Key">key</param>
        /// <param name="sDefault">default value</param>
        /// <returns>value of respective key</returns>        
        public string GetRegKeyValue(string Path, string Key, string sDefault = "")
        {
            string sValue = "";            
            try
            {
                // The native view is read with an empty default, so the Wow6432Node lookup
                // happens whenever the first read produced no value. ReadRegistry then returns
                // sDefault if the value is missing there too.
                sValue = ReadRegistry(Registry.LocalMachine, "SOFTWARE\\" + Path, Key, "");
                if (sValue == "" || sValue == null)
                    sValue = ReadRegistry(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + Path, Key, sDefault);
            }
            catch (Exception)
            {
                // An exception here yields "" rather than sDefault. Callers that need the default
                // must test for empty themselves, as Load_Registry does for Culture.
                sValue = "";
            }

            return sValue;
        }//Get_Reg_Key_Value

        /// <summary>
        /// Reads registry.
        /// </summary>
        /// <param name="node">node</param>
        /// <param name="nodepath">registry nodepath</param>
        /// <param name="keyname">key name</param>
        /// <param name="sDefault">default value</param>
        /// <returns>value of registry key</returns>
        public static string ReadRegistry(Microsoft.Win32.RegistryKey node, string nodepath, string keyname, string sDefault)
        {
            string nodevalue = "";
            try
            {
                // OpenSubKey returns null when the path does not exist, and the GetValue call then
                // throws into the catch. A missing key and a missing value therefore both end up
                // as empty. Convert.ToString turns a null value into "" and a DWORD such as 5 into
                // "5".
                Microsoft.Win32.RegistryKey nodedata = node.OpenSubKey(nodepath);
                nodevalue = Convert.ToString(nodedata.GetValue(keyname));
            }
            catch
            {
                nodevalue = "";
            }

            // A stored empty string cannot be told apart from a missing value, because both are
            // replaced by sDefault.
            if (string.IsNullOrEmpty(nodevalue)) nodevalue = sDefault;
            return nodevalue;
        }//ReadRegistry

        /// <summary>
        /// Writes the registry.
        /// </summary>
        /// <param name="node">node</param>
        /// <param name="nodepath">registry nodepath</param>
        /// <param name="keyname">key name</param>
        /// <param name="nodevalue">node value</param>
        public void WriteRegistry(Microsoft.Win32.RegistryKey node, string nodepath, string keyname, string nodevalue)
        {
            // The key is opened for writing. If the path does not exist, OpenSubKey returns null
            // and SetValue throws. Nothing is caught here, so every failure reaches the caller.
            Microsoft.Win32.RegistryKey nodedata = node.OpenSubKey(nodepath, true);

            // The value is written as a string, creating it if absent and overwriting it
            // otherwise.
            nodedata.SetValue(keyname, nodevalue);
        }//WriteRegistry

        /// <summary>
        /// Sets the reg key value.
        /// </summary>
        /// <param name="Path">path in registry</param>
        /// <param name="Key">key </param>
        /// <param name="nodevalue">node value</param>
        public void SetRegKeyValue(string Path, string Key, string nodevalue)
        {
            try
            {
                // The native view is tried first, the same order GetRegKeyValue uses. Any failure,
                // such as a missing key or denied access, retries under Wow6432Node, and a second
                // failure propagates to the caller.
                WriteRegistry(Registry.LocalMachine, "SOFTWARE\\" + Path, Key, nodevalue);
            }
            catch (Exception)
            {
                WriteRegistry(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\" + Path, Key, nodevalue);
            }
        }//Set_Reg_Key_Value

        #endregion

        #region check_File_Eligible
        private void check_File_Eligible(string sFilename)
        {
            // The method returns nothing and sFilename does not affect the checks, so its outcome
            // is visible only through the log lines below.
            long lTotalVersions = 0;
            try
            {
                // Every row of dtBackupAuditInfo counts as one version, so the caller must fill
                // that table first. A null table throws and is logged by the catch.
                lTotalVersions = dtBackupAuditInfo.Rows.Count;

                if (KLV_Enabled)
                {
                    // KLV example: with 10 rows and 3 versions to keep, the check passes and 7
                    // versions remain for the next test. With 12 to keep, it logs and returns.
                    if (Purge_KLV_Versions_To_Keep > lTotalVersions)
                    {
                        log.WriteLog("KLV Versions criteria not met", LOG0, DEBUG_LOG, "SP");
                        return;
                    }
                    lTotalVersions = lTotalVersions - Purge_KLV_Versions_To_Keep;
                }

                if (SyncMethod == 0)
                {
                    // SyncMethod 0 example: with 5 sets to keep and 7 remaining versions, 5 < 7
                    // holds, so the message is logged and the method returns. A keep value of 0
                    // disables the test.
                    if ((Purge_Sets_To_Keep > 0) && Purge_Sets_To_Keep < lTotalVersions)
                    {
                        log.WriteLog("BackupSets to keep online criteria not met", LOG0, DEBUG_LOG, "SP");
                        return;
                    }
                }
                else if (SyncMethod == 1)
                {
                    // SyncMethod 1 compares the days-to-keep setting against the same version
                    // count, not against dates. Any other SyncMethod value skips both tests.
                    if ((Purge_Days_To_Keep > 0) && Purge_Days_To_Keep < lTotalVersions)
                    {
                        log.WriteLog("Days to keep online criteria not met", LOG0, DEBUG_LOG, "SP");
                        return;
                    }
                }

            }
            catch (Exception e)
            {
                log.WriteLog("Excp(process_SyncPurge) - " + e.Message.ToString(), LOG0, DEBUG_LOG, "SP");
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Description: Append Backslash to the string
        /// </summary>
        /// <param name="s">input string to function</param>
        /// <returns>returns a string that has backslash as last character</returns>
        public static String AppendBS(String s)
        {
            // Examples: "C:\Data" becomes "C:\Data\", "C:\Data\" is returned unchanged, and ""
            // becomes "\". A null argument throws NullReferenceException.
            if (!s.EndsWith("\\"))
            {
                s = s + "\\";
            }
            return s;
        }

        /// <summary>
        /// Description: Start a process
        /// </summary>
        /// <param name="FilePath">process name to be started</param>
        protected void StartProcess(string FilePath)
        {
            // Before launching, this ends the first running process whose name starts with
            // "cmd.exe", if there is one.
            FindAndKillProcess("cmd.exe");
            Process Process1 = new Process();
            Process1.StartInfo.FileName = FilePath;
            // With UseShellExecute false, FilePath is started directly as an executable rather
            // than through shell file associations. WaitForExit then blocks the caller until that
            // process ends.
            Process1.StartInfo.UseShellExecute = false;
            Process1.Start();
            Process1.WaitForExit();
        }

        /// <summary>
        /// Description: Find and kill a process
        /// </summary>
        /// <param name="name">Process name to be killed</param>
        /// <returns>returns true/false: true -> process found, kills the process returns true; process not found, returns false</returns>
        public bool FindAndKillProcess(string name)
        {
            // Matching is a case-sensitive prefix test on ProcessName. Only the first match in
            // enumeration order is killed before returning true, so other matches keep running. An
            // exception from Kill propagates to the caller.
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.StartsWith(name))
                {
                    clsProcess.Kill();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Description: Read INI file - Gets value for a given Key in another INI file.
        /// </summary>
        /// <param name="path">path of file</param>
        /// <param name="section">section in Ini file been read</param>
        /// <param name="Key">Key in Section to be read</param>
        /// <returns>if found - returns Key Value; if not found returns Blank</returns>
        protected string ReadCustomINIValues(string path, string section, string Key)
        {
            // A new INIFile is created on every call, so the file is re-opened on each read.
            INIFile oIniFile = new INIFile(path);
            return oIniFile.IniReadValue(section, Key);
        }//ReadCustomINIValue

        /// <summary>
        /// Description: Compact Access Database
        /// </summary>
        public void Compact_DB(string connectionString, string mdwfilename)
        {
            try
            {
                // FileInfo.Length throws when the database file does not exist, and the catch
                // below logs that.
                FileInfo mdb = new FileInfo(mdwfilename);
                log.WriteLog("Compacting Access DB... (Actual Size - " + mdb.Length.ToString() + " Bytes).", 0, 0, "SP");
                object[] oParams;
                //Compact into a temp DB
                Object JRO = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
                // The compacted copy is written to a temporary file first, and is then copied
                // over the original.
                if (File.Exists(@"C:\tempdb.mdb")) File.Delete(@"C:\tempdb.mdb");
                // The compacted copy always goes to the fixed path C:\tempdb.mdb, which is cleared
                // beforehand so the target does not already exist. Because every call shares this
                // path, calls must not overlap.
                oParams = new object[] { connectionString, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\tempdb.mdb" + ";Jet OLEDB:Engine Type=5" };
                // CompactDatabase is invoked late-bound through reflection. Errors raised by the
                // COM object arrive wrapped in a TargetInvocationException.
                JRO.GetType().InvokeMember("CompactDatabase", System.Reflection.BindingFlags.InvokeMethod, null, JRO, oParams);
                //Copy the new DB over the old database path
                File.Copy(@"C:\tempdb.mdb", mdwfilename, true);
                //Delete the temp DB
                File.Delete(@"C:\tempdb.mdb");
                // Release the object
                System.Runtime.InteropServices.Marshal.ReleaseComObject(JRO);
                // Release happens only after the copy-back succeeds. On an exception, control
                // jumps straight to the catch.
                JRO = null;
                log.WriteLog("Compacting DB completed.", 0, 0, "SP");
                FileInfo mdb1 = new FileInfo(mdwfilename);
                log.WriteLog("Compacting Access DB... (Size after Compact - " + mdb1.Length.ToString() + " Bytes).", 0, 0, "SP");
            }
            catch (Exception e)
            {
                // The inner exception is preferred so that the COM error message is logged instead
                // of the reflection wrapper's message.
                log.WriteLog("Error(CompactAccessDB) - " + (e.InnerException ?? e).Message.ToString(), 0, 0, "SP");
            }
        }
        #endregion

        private DataTable Get_Data_Welranix()
        {
            // DataSet to receive data from SQL stored procedure
            DataSet dataSetResult = new DataSet();

            // DataTable to receive data from dataSetResult
            DataTable RowData = null;

            try
            {
                // Set up and open SQL Server connection
                SqlConnection SqlConn = new SqlConnection();
                SqlConn.ConnectionString = DBConn.ConnectionString;
                // A failure to open goes to the outer catch, and the method returns null.
                SqlConn.Open();

                // Create SQL Command & fill parameters
                SqlCommand cmd1 = new SqlCommand("get_Orphan_File_Versions_Info", SqlConn);
                // A CommandTimeout of 0 means the command waits as long as the procedure runs,
                // with no time limit.
                cmd1.CommandTimeout = 0;
                cmd1.Parameters.Add("@SetNameId", SqlDbType.Int).Value = 3;
                cmd1.CommandType = CommandType.StoredProcedure;

                // Create SQL Data adapter to receive data from table
                try
                {
                    SqlDataAdapter da = new SqlDataAdapter(cmd1);

                    // Hit the SQL Server and get data to the dataSetResult
                    da.Fill(dataSetResult);
                }
                catch (Exception ex)
                {
                    // A Fill failure is logged and execution continues, so the connection is still
                    // closed and whatever the DataSet holds is examined.
                    log.WriteLog("Excp(Get_Data_Welranix(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }

                // Release all object
                cmd1.Dispose();
                // Closing before the DataSet is read is fine, because a filled DataSet holds its
                // own copy of the rows.
                SqlConn.Close();
                SqlConn.Dispose();

                try
                {
                    // If dataSetResult has dataset, so is dataSetResult.Tables
                    if (dataSetResult != null && dataSetResult.Tables != null)
                    {
                        // There are zero tables when the procedure returns no result set or Fill
                        // failed before loading one, and RowData then stays null.
                        if (dataSetResult.Tables.Count > 0)
                        {
                            // Pickall the first table in the dataset
                            RowData = dataSetResult.Tables[0];
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLog(ex.Message, LOG0, BACKUP_LOG, "SP");
                    RowData = null;
                }
            }
            catch (Exception e)
            {
                log.WriteLog("Excp(Get_Data_Welranix(1)) Ex: " + e.Message, LOG0, BACKUP_LOG, "SP");
            }

            return RowData;
        }

        #region Data_Sets
        /// <summary>
        /// Description: get Data Set Table from MSSQL database
        /// </summary>
        /// <param name="lngCatalogID">Catalog ID, uniquely identification of each row in Catalog table</param>
        /// <returns>return a datatable</returns>
        private DataTable Get_Data_Split_Data_Stored_Procedure(long lngCatalogID)
        {
            // Calls Get_Data_Split_Data for one catalog row and returns its first result table. It
            // uses the same open, fill, close and pick-first-table sequence as the other DataTable
            // helpers, and returns null on failure.
            log.WriteLog("Calling Get_Data_Split_Data_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            // DataSet to receive data from SQL stored procedure
            DataSet dataSetResult = new DataSet();

            // DataTable to receive data from dataSetResult
            DataTable RowData = null;

            try
            {                
                // Set up and open SQL Server connection
                SqlConnection SqlConn = new SqlConnection();
                SqlConn.ConnectionString = DBConn.ConnectionString;
                SqlConn.Open();

                // Create SQL Command & fill parameters
                SqlCommand cmd1 = new SqlCommand("Get_Data_Split_Data", SqlConn);
                cmd1.CommandTimeout = 0;
                // AddWithValue infers the SQL type from the long argument, so @CatalogID is sent
                // as a bigint.
                cmd1.Parameters.AddWithValue("@CatalogID", lngCatalogID);                
                cmd1.CommandType = CommandType.StoredProcedure;

                // Create SQL Data adapter to receive data from table
                try
                {
                    SqlDataAdapter da = new SqlDataAdapter(cmd1);

                    // Hit the SQL Server and get data to the dataSetResult
                    da.Fill(dataSetResult);
                }
                catch (Exception ex)
                {
                    // After logging, the method still closes the connection and returns null
                    // unless a table was loaded.
                    log.WriteLog("Excp(Get_Data_Split_Data_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }

                // Release all object
                cmd1.Dispose();
                SqlConn.Close();
                SqlConn.Dispose();

                try
                {
                    // If dataSetResult has dataset, so is dataSetResult.Tables
                    if (dataSetResult != null && dataSetResult.Tables != null)
                    {
                        if (dataSetResult.Tables.Count > 0)
                        {
                            // Pickall the first table in the dataset
                            RowData = dataSetResult.Tables[0];
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Get_Data_Split_Data_Stored_Procedure(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    RowData = null;
                }
            }
            catch (Exception e)
            {
                log.WriteLog("Excp(Get_Data_Split_Data_Stored_Procedure(2)) Ex: " + e.Message, LOG0, BACKUP_LOG, "SP");
            }

            return RowData;
        }//Get_Data_Split_Data_Stored_Procedure

        /// <summary>
        /// Gets the orphan file versions information stored procedure.
        /// </summary>
        /// <param name="iSetNameID">i set name identifier.</param>
        /// <returns>list with all necessary information</returns>
        public List<File_Versions> get_Orphan_File_Versions_Info_Stored_Procedure(int iSetNameID)
        {
            log.WriteLog("Calling get_Orphan_File_Versions_Info_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");

            // The list is returned even after failures. It is empty when DB_Type is not 1, because
            // no query is made in that case.
            List<File_Versions> oFile_VersionsList = new List<File_Versions>();

            try
            {
                // If MSSQL database
                if (DBConn.DB_Type == 1)
                {
                    // Set the Connection String                    
                    SqlConnection SqlConn = new SqlConnection();
                    // The connection string is the one Load_Registry built, so that method must
                    // have run first.
                    SqlConn.ConnectionString = DBConn.ConnectionString;
                    SqlConn.Open();

                    // Create SQL Command & fill parameters
                    SqlCommand SqlCmd1 = new SqlCommand("get_Orphan_File_Versions_Info", SqlConn);
                    SqlCmd1.CommandType = CommandType.StoredProcedure;
                    SqlCmd1.CommandTimeout = 0;
                    // The set id is passed through unchanged. The procedure's result columns must
                    // include every name read below, otherwise each row throws and is skipped.
                    SqlCmd1.Parameters.AddWithValue("@SetNameId", iSetNameID);

                    try
                    {                        
                        // If the reader fails mid-stream, the loop ends in the outer catch and the
                        // list keeps the rows already added.
                        SqlDataReader reader = SqlCmd1.ExecuteReader();
                        
                        while (reader.Read())
                        {
                            try
                            {
                                // Each local starts at a default that survives when its column is
                                // DBNull or empty. For example, Patch stays "0" and the numeric
                                // ids stay 0.
                                long lngCatalogID = 0;
                                string strFilename = "";
                                string strExtension = "";
                                string strLPFilename = "";
                                long lLPathID = 0;
                                string strStorename = "";
                                long lngPrepSize = 0;
                                string strSubFolder = "";
                                string strBackupLocation = "";
                                // A missing DateStamp leaves the current UTC time in place.
                                DateTime dDateStamp = DateTime.UtcNow;
                                string strPatch = "0";
                                string strPatchName = "";
                                string sFullPFolder = "";
                                string strBasePatchName = "";
                                string strDependentFolder = "";
                                bool bSplit = false;
                                long lSplitCount = 0;
                                string strCloudBackupLocation = "";
                                int S3ID = 0;
                                int GDID = 0;
                                int ODID = 0;
                                int DBXID = 0;
                                string GoogleDriveFileID = "";
                                string OneDriveFileID = "";

                                // Each guard skips both DBNull and values whose text is empty. A
                                // value that is present but does not convert throws and drops the
                                // whole row.
                                if (!reader["CatID"].Equals(DBNull.Value) && Convert.ToString(reader["CatID"]) != "")
                                    lngCatalogID = Convert.ToInt64(reader["CatID"]);

                                if (!reader["Filename"].Equals(DBNull.Value) && Convert.ToString(reader["Filename"]) != "")
                                    strFilename = Convert.ToString(reader["Filename"]);

                                if (!reader["Extension"].Equals(DBNull.Value) && Convert.ToString(reader["Extension"]) != "")
                                    strExtension = Convert.ToString(reader["Extension"]);

                                if (!reader["LPFilename"].Equals(DBNull.Value) && Convert.ToString(reader["LPFilename"]) != "")
                                    strLPFilename = Convert.ToString(reader["LPFilename"]);

                                if (!reader["LPathID"].Equals(DBNull.Value) && Convert.ToString(reader["LPathID"]) != "")
                                    lLPathID = Convert.ToInt64(reader["LPathID"]);

                                if (!reader["Storename"].Equals(DBNull.Value) && Convert.ToString(reader["Storename"]) != "")
                                    strStorename = Convert.ToString(reader["Storename"]);

                                if (!reader["PrepSize"].Equals(DBNull.Value) && Convert.ToString(reader["PrepSize"]) != "")
                                    lngPrepSize = Convert.ToInt64(reader["PrepSize"]);

                                if (!reader["SubFolder"].Equals(DBNull.Value) && Convert.ToString(reader["SubFolder"]) != "")
                                    strSubFolder = Convert.ToString(reader["SubFolder"]);

                                if (!reader["BackupLocation"].Equals(DBNull.Value) && Convert.ToString(reader["BackupLocation"]) != "")
                                    strBackupLocation = Convert.ToString(reader["BackupLocation"]);

                                // ToUniversalTime treats a value of unspecified kind as local
                                // time. For example, 10:00 read on a UTC+2 machine becomes 08:00
                                // UTC.
                                if (!reader["DateStamp"].Equals(DBNull.Value) && Convert.ToString(reader["DateStamp"]) != "")
                                    dDateStamp = Convert.ToDateTime(reader["DateStamp"]).ToUniversalTime();

                                if (!reader["Patch"].Equals(DBNull.Value) && Convert.ToString(reader["Patch"]) != "")
                                    strPatch = Convert.ToString(reader["Patch"]);

                                if (!reader["PatchName"].Equals(DBNull.Value) && Convert.ToString(reader["PatchName"]) != "")
                                    strPatchName = Convert.ToString(reader["PatchName"]);

                                if (!reader["FullPFolder"].Equals(DBNull.Value) && Convert.ToString(reader["FullPFolder"]) != "")
                                    sFullPFolder = Convert.ToString(reader["FullPFolder"]);

                                if (!reader["BasePatchName"].Equals(DBNull.Value) && Convert.ToString(reader["BasePatchName"]) != "")
                                    strBasePatchName = Convert.ToString(reader["BasePatchName"]);

                                if (!reader["DependentFolder"].Equals(DBNull.Value) && Convert.ToString(reader["DependentFolder"]) != "")
                                    strDependentFolder = Convert.ToString(reader["DependentFolder"]);

                                // The guard itself converts to Boolean, so bSplit is assigned only
                                // when the value is true and otherwise keeps false.
                                if (!reader["Split"].Equals(DBNull.Value) && Convert.ToBoolean(reader["Split"]))
                                    bSplit = Convert.ToBoolean(reader["Split"]);

                                // The guard converts the count to Boolean, which is true for any
                                // nonzero number. A zero count leaves lSplitCount at 0 either way.
                                if (!reader["SplitCount"].Equals(DBNull.Value) && Convert.ToBoolean(reader["SplitCount"]))
                                    lSplitCount = Convert.ToInt64(reader["SplitCount"]);

                                if (!reader["CloudBackupLocation"].Equals(DBNull.Value) && Convert.ToString(reader["CloudBackupLocation"]) != "")
                                    strCloudBackupLocation = Convert.ToString(reader["CloudBackupLocation"]);

                                if (!reader["S3ID"].Equals(DBNull.Value) && Convert.ToString(reader["S3ID"]) != "")
                                    S3ID = Convert.ToInt32(reader["S3ID"]);

                                if (!reader["ODID"].Equals(DBNull.Value) && Convert.ToString(reader["ODID"]) != "")
                                    ODID = Convert.ToInt32(reader["ODID"]);

                                if (!reader["GDID"].Equals(DBNull.Value) && Convert.ToString(reader["GDID"]) != "")
                                    GDID = Convert.ToInt32(reader["GDID"]);

                                if (!reader["DBXID"].Equals(DBNull.Value) && Convert.ToString(reader["DBXID"]) != "")
                                    DBXID = Convert.ToInt32(reader["DBXID"]);

                                if (!reader["OneDriveFileID"].Equals(DBNull.Value) && Convert.ToString(reader["OneDriveFileID"]) != "")
                                    OneDriveFileID = Convert.ToString(reader["OneDriveFileID"]);

                                if (!reader["GoogleDriveFileID"].Equals(DBNull.Value) && Convert.ToString(reader["GoogleDriveFileID"]) != "")
                                    GoogleDriveFileID = Convert.ToString(reader["GoogleDriveFileID"]);

                                // The arguments follow the File_Versions constructor order, where
                                // LPathID comes before LPFilename, unlike the read order above.
                                oFile_VersionsList.Add(new File_Versions(lngCatalogID, strFilename, strExtension, lLPathID, strLPFilename, strStorename, lngPrepSize, strSubFolder, strBackupLocation, dDateStamp, 
                                                                         strPatch, strPatchName, sFullPFolder, strBasePatchName, strDependentFolder, bSplit, lSplitCount, strCloudBackupLocation,
                                                                         S3ID, GDID, ODID, DBXID, GoogleDriveFileID, OneDriveFileID));
                            }
                            catch (Exception ex)
                            {
                                // A row that fails conversion is logged and skipped, and reading
                                // continues with the next row.
                                log.WriteLog("Excp(get_Orphan_File_Versions_Info_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                            }
                        } //while
                    }
                    catch (Exception ex)
                    {
                        log.WriteLog("Excp(get_Orphan_File_Versions_Info_Stored_Procedure(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    }

                    // Release all object
                    SqlCmd1.Dispose();
                    SqlConn.Close();
                    SqlConn.Dispose();
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(get_Orphan_File_Versions_Info_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }

            // Callers get an empty list both when no orphans exist and when the query failed. Only
            // the log distinguishes the two.
            return oFile_VersionsList;
        }

        /// <summary>
        /// Gets the orphan patch information stored procedure.
        /// </summary>
        /// <param name="iSetNameID">i set name identifier.</param>
        /// <returns>datatable with all necessary information.</returns>
        private DataTable Get_Orphan_Patch_Info_Stored_Procedure(int iSetNameID)
        {
            // Calls Get_Orphan_Patch_Info for the given set and returns its first result table.
            // The table is null when the connection fails or no table was loaded.
            log.WriteLog("Calling Get_Orphan_Patch_Info_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            // DataSet to receive data from SQL stored procedure
            DataSet dataSetResult = new DataSet();

            // DataTable to receive data from dataSetResult
            DataTable RowData = null;

            try
            {
                // Set up and open SQL Server connection
                SqlConnection SqlConn = new SqlConnection();
                SqlConn.ConnectionString = DBConn.ConnectionString;
                SqlConn.Open();

                // Create SQL Command & fill parameters
                SqlCommand cmd1 = new SqlCommand("Get_Orphan_Patch_Info", SqlConn);

                cmd1.CommandTimeout = 0;
                // The set id is sent with a type inferred from the int argument.
                cmd1.Parameters.AddWithValue("@SetNameId", iSetNameID);
                cmd1.CommandType = CommandType.StoredProcedure;

                // Create SQL Data adapter to receive data from table
                try
                {
                    SqlDataAdapter da = new SqlDataAdapter(cmd1);

                    // Hit the SQL Server and get data to the dataSetResult
                    da.Fill(dataSetResult);
                }
                catch (Exception ex)
                {
                    // The error is logged and the method carries on, so the connection is still
                    // closed before the result is checked.
                    log.WriteLog("Excp(Get_Orphan_Patch_Info_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }

                // Release all object
                cmd1.Dispose();
                SqlConn.Close();
                SqlConn.Dispose();

                try
                {
                    // If dataSetResult has dataset, so is dataSetResult.Tables
                    if (dataSetResult != null && dataSetResult.Tables != null)
                    {
                        if (dataSetResult.Tables.Count > 0)
                        { 
                            // Pickall the first table in the dataset
                            RowData = dataSetResult.Tables[0];
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while picking the table resets RowData to null.
                    log.WriteLog("Excp(Get_Orphan_Patch_Info_Stored_Procedure(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    RowData = null;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Get_Orphan_Patch_Info_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }

            return RowData;
        }//Get_Orphan_Patch_Info_Stored_Procedure

        /// <summary>
        /// Description: Delete_Patch_Orphan_Records_Stored_Procedure
        /// </summary>
        /// <param name="lngCatalogID">Catalog ID, uniquely identification of each row in Catalog table</param>
        /// <returns>returns the affected count reported by the stored procedure; if no rows were affected it will return 0</returns>
        private int Delete_Patch_Orphan_Records_Stored_Procedure(long lngCatalogID)
        {
            // Runs Delete_Patch_Orphan_Records for one catalog id and returns the count the
            // procedure reports through its output parameter.
            log.WriteLog("Calling Delete_Patch_Orphan_Records_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");
            // Return value to be sent back to the Watching Process
            int ReturnValue = 0;

            try
            {
                // Open SQL Server connection
                SqlConnection SqlConn = new SqlConnection();
                SqlConn.ConnectionString = DBConn.ConnectionString;
                SqlConn.Open();

                // Create SQL Command & fill parameters
                SqlCommand cmd1 = new SqlCommand("Delete_Patch_Orphan_Records", SqlConn);
                cmd1.CommandTimeout = 0;
                cmd1.Parameters.AddWithValue("@CatalogID", lngCatalogID);
                cmd1.CommandType = CommandType.StoredProcedure;

                // Pickup output parameter
                SqlParameter ReturnCode = new SqlParameter("@affectedcount", SqlDbType.Int);
                ReturnCode.Direction = ParameterDirection.Output;
                // The procedure must declare an output parameter named @affectedcount, which is
                // read back after execution.
                cmd1.Parameters.Add(ReturnCode);

                try
                {
                    // Execute command
                    ReturnValue = cmd1.ExecuteNonQuery();
                    // The row count from ExecuteNonQuery is replaced by the procedure's own
                    // reported count. If reading that output fails, the catch leaves the
                    // ExecuteNonQuery count in ReturnValue.
                    ReturnValue = Convert.ToInt32(cmd1.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Delete_Patch_Orphan_Records_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                }

                // Release all object
                cmd1.Dispose();
                SqlConn.Close();
                SqlConn.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Delete_Patch_Orphan_Records_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
            }

            // The result is 0 when the connection could not be opened or the command failed before
            // execution.
            return ReturnValue;
        }//Delete_Patch_Orphan_Records_Stored_Procedure

        #endregion
    }
}
