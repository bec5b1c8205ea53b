/*
 * Gathers and records the settings of a backup run and prepares per-set selection data before
 * scanning. log_BackupSet_Info writes a ruled summary of type, scan options, log level,
 * destinations, chunking and encryption to the backup log. It also updates an existing session INI
 * file, notes any non-empty pre-backup batch file and raises an event-log entry.
 * get_Other_Exclusionss turns special BackupSet rows into extension and wildcard lists, among them
 * lstFileExclusions and lstWILDCARD_VIRTUAL, which get_DetailedLog_Info later prints.
 * check_Incremental_FirstTime and get_FastPickDate query BackupAudit to set
 * BackupSet_Info.Incremental_FirstTime; the former also disables or rebuilds the SQL catalog
 * index, and bDisableIndex records that Disable_CatalogIndex already ran. With DEBUG undefined and
 * TRACE defined, Debug calls in this file compile away while Trace calls stay.
 */
#undef DEBUG
#define TRACE

using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Windows.Forms;

using Delimon.Win32.IO;
using Microsoft.VisualBasic.Devices;
using System.Linq;
using System.Data.SqlClient;
using System.ServiceProcess;
using Microsoft.Experimental.IO;
using System.Drawing;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {       
        /// <summary>
        /// Writes every summary line at LOG0 with flag "S" to BACKUP_LOG, framed by two ruled
        /// lines. After the frame it checks for a pre-backup batch file and the mirror folder lock,
        /// then composes the event-log text. Besides logging, it sets strWindowsUserName and
        /// PreBatchFileSize, and for scheduled runs it ticks chkCloseBackupFinish.
        /// </summary>
        private void log_BackupSet_Info()
        {
            // Holds the type name reused in the event-log text at the end. Every branch of the
            // type check below assigns it, so that text always carries one of the four names.
            string strBackupType = "";
            try
            {
                // A failure to read the current Windows identity is swallowed. strWindowsUserName
                // then keeps whatever it held before, and the "Windows User Account" line prints
                // that value.
                strWindowsUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception Ex) { }

            log.WriteLog("==========================================================================================", LOG0, BACKUP_LOG, "S");
            log.WriteLog("UserName               : " + Preferences.FtpUserName, LOG0, BACKUP_LOG, "S");
            // The set line packs the name, SetNameID and Next_Extension together with the product
            // name and RKey.SVERSION, so a single line identifies both the set and the build that
            // ran it.
            log.WriteLog("BackupSet Name         : " + BackupSet_Info.BackupSetName + " (SetID: " + BackupSet_Info.SetNameID + ", Ext: " + BackupSet_Info.Next_Extension + ")" + "\t(" + RKey.ProductName + " " + RKey.SVERSION + ")", LOG0, BACKUP_LOG, "S");

            // Type 3 is Full, 1 is Incremental, 2 is Differential, and any other value is logged
            // as DrateRel.
            if (BackupSet_Info.BackupType == 3)
            {
                log.WriteLog("Selection Mode         : Full", LOG0, BACKUP_LOG, "S");
                strBackupType = "Full";
            }
            else
            {
                if (BackupSet_Info.BackupType == 1)
                {
                    log.WriteLog("Selection Mode         : Incremental", LOG0, BACKUP_LOG, "S");
                    strBackupType = "Incremental";
                }
                else if (BackupSet_Info.BackupType == 2)
                {
                    log.WriteLog("Selection Mode         : Differential", LOG0, BACKUP_LOG, "S");
                    strBackupType = "Differential";
                }
                else
                {
                    // Reached by any type other than 1, 2 or 3. Type 4 is the value
                    // check_Incremental_FirstTime treats separately by joining the Patch table.
                    // This branch alone also logs the roll-forward settings from Sch_Prop.
                    log.WriteLog("Selection Mode         : DrateRel", LOG0, BACKUP_LOG, "S");
                    strBackupType = "DrateRel";

                    // When PatchThreshold is 0, PatchNumber is logged as the roll-forward
                    // threshold. Otherwise the threshold is printed as a percentage: a
                    // PatchThreshold of 25 gives "Threshold Size : 25%".
                    if (Sch_Prop.PatchThreshold == 0)
                    {
                        log.WriteLog("Roll Forward Threshold : " + Sch_Prop.PatchNumber, LOG0, BACKUP_LOG, "S");
                    }
                    else
                    {
                        log.WriteLog("Threshold Size         : " + Sch_Prop.PatchThreshold + "%", LOG0, BACKUP_LOG, "S");
                    }

                    // Only PatchMode 1 adds a line; any other mode prints nothing here.
                    if (Sch_Prop.PatchMode == 1)
                    {
                        log.WriteLog("Differential Mode      : True", LOG0, BACKUP_LOG, "S");
                    }
                }

                // Reached only for non-Full types, so the options below are logged for types 1, 2
                // and every other non-3 value, including the roll-forward type.
                if (BackupSet_Info.BackupType != 3)
                {
                    if (RKey.DisableFirstFull)
                    {
                        log.WriteLog("DisableFirstFull       : Enabled", LOG0, BACKUP_LOG, "S");
                    }

                    if (RKey.Fast_Scan)
                    {
                        log.WriteLog("FastScan               : Enabled", LOG0, BACKUP_LOG, "S");
                    }

                    // FileSelection 0, 1 and 2 map to Archive-Bit, Modified-Datetime and
                    // Fast-Pick, and any other value writes no selection line. The same codes
                    // drive check_Incremental_FirstTime, where 0 and 2 lead to the catalog index
                    // being disabled.
                    if (Sch_Prop.FileSelection == 0)
                    {
                        log.WriteLog("File Selection Method  : Archive-Bit", LOG0, BACKUP_LOG, "S");
                    }
                    else if (Sch_Prop.FileSelection == 1)
                    {
                        log.WriteLog("File Selection Method  : Modified-Datetime", LOG0, BACKUP_LOG, "S");
                    }
                    else if (Sch_Prop.FileSelection == 2)
                    {
                        log.WriteLog("File Selection Method  : Fast-Pick", LOG0, BACKUP_LOG, "S");
                    }
                }
            }

            // LOG_LEVEL values 0 to 3 each print a name, and a value outside that range prints no
            // log-level line.
            if (RKey.LOG_LEVEL == 0)
            {
                log.WriteLog("Log Level              : Standard", LOG0, BACKUP_LOG, "S");
            }
            else if (RKey.LOG_LEVEL == 1)
            {
                log.WriteLog("Log Level              : Detailed", LOG0, BACKUP_LOG, "S");
            }
            else if (RKey.LOG_LEVEL == 2)
            {
                log.WriteLog("Log Level              : Verbose", LOG0, BACKUP_LOG, "S");
            }
            else if (RKey.LOG_LEVEL == 3)
            {
                log.WriteLog("Log Level              : Debug", LOG0, BACKUP_LOG, "S");
            }

            if (bTraceLog)
            {
                log.WriteLog("Trace Log              : True", LOG0, BACKUP_LOG, "S");
            }

            if (RKey.EnableVSS)
            {
                log.WriteLog("Open Files             : VSS support Enabled", LOG0, BACKUP_LOG, "S");
            }
            else
            {
                log.WriteLog("Open Files             : VSS support Disabled", LOG0, BACKUP_LOG, "S");
            }

            // strIsScheduleBackup is compared as text, so only the exact string "True" counts as
            // scheduled. A scheduled run also ticks the chkCloseBackupFinish box on this form
            // while logging.
            if (strIsScheduleBackup == "True")
            {
                chkCloseBackupFinish.Checked = true;
                log.WriteLog("Scheduled Backup       : Yes", LOG0, BACKUP_LOG, "S");
            }
            else
            {
                log.WriteLog("Scheduled Backup       : No", LOG0, BACKUP_LOG, "S");
            }

            log.WriteLog("Windows Version        : " + RKey.OSInfo.ToString(), LOG0, BACKUP_LOG, "S");
            log.WriteLog("Windows Computer Name  : " + RKey.ComputerName, LOG0, BACKUP_LOG, "S");
            log.WriteLog("Windows User Account   : " + strWindowsUserName, LOG0, BACKUP_LOG, "S");

            // DB_Type 0 is logged with the first label and any other value as SQL.
            // Initiate_Connection, however, builds a connection string only for types 0 and 1.
            if (DBConn.DB_Type == 0)
            {
                log.WriteLog("DBType                 : MSAccess", LOG0, BACKUP_LOG, "S");
            }
            else
            {
                log.WriteLog("DBType                 : SQL", LOG0, BACKUP_LOG, "S");
                // The SQL version line is skipped when RKey.gSQLVersion is null or empty.
                if (!String.IsNullOrEmpty(RKey.gSQLVersion))
                    log.WriteLog("SQLVersion             : " + RKey.gSQLVersion.ToString(), LOG0, BACKUP_LOG, "S");
            }

            // The chain tests three-way combinations first, so only the first matching test prints
            // and this chain yields at most one "Backup Locations" line. For example, Server plus
            // Local Mirror without Cloud Service fails the first test and matches the second.
            // Combinations not listed, such as Server with Copy-to-disk, fall to the single-flag
            // tests further down and print "Server". With no flag set, the chain prints nothing.
            if (Sch_Prop.bServer && Sch_Prop.bLocalMirror && Sch_Prop.bCloudService)
            {
                log.WriteLog("Backup Locations       : Server, Local Mirror & Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Status     : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Path       : " + Sch_Prop.LocalMirror_Path.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : " + Sch_Prop.CloudServices_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bServer && Sch_Prop.bLocalMirror)
            {
                log.WriteLog("Backup Locations       : Server & Local Mirror", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Status     : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Path       : " + Sch_Prop.LocalMirror_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bServer && Sch_Prop.bCloudService)
            {
                log.WriteLog("Backup Locations       : Server & Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : " + Sch_Prop.CloudServices_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bCopy2Disk && Sch_Prop.bLocalMirror && Sch_Prop.bCloudService)
            {
                log.WriteLog("Backup Locations       : Copy-to-disk, Local Mirror & Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Status     : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Path       : " + Sch_Prop.LocalMirror_Path.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : " + Sch_Prop.CloudServices_Path.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Path      : " + Sch_Prop.Copy2Disk_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bCopy2Disk && Sch_Prop.bCloudService)
            {
                log.WriteLog("Backup Locations       : Copy-to-disk & Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : " + Sch_Prop.CloudServices_Path.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Path      : " + Sch_Prop.Copy2Disk_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bCopy2Disk && Sch_Prop.bLocalMirror)
            {
                log.WriteLog("Backup Locations       : Copy-to-disk & Local Mirror", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Path      : " + Sch_Prop.Copy2Disk_Path.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Status     : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Path       : " + Sch_Prop.LocalMirror_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bCloudService && Sch_Prop.bLocalMirror)
            {
                log.WriteLog("Backup Locations       : Local Mirror & Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Status     : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Path       : " + Sch_Prop.LocalMirror_Path.ToString(), LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : " + Sch_Prop.CloudServices_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bServer)
            {
                // The Server-only case prints no status or path lines, unlike every other branch.
                log.WriteLog("Backup Locations       : Server", LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bLocalMirror)
            {
                log.WriteLog("Backup Locations       : Local Mirror", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Status     : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("LocalMirror Path       : " + Sch_Prop.LocalMirror_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bCloudService)
            {
                log.WriteLog("Backup Locations       : Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : " + Sch_Prop.CloudServices_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            else if (Sch_Prop.bCopy2Disk)
            {
                log.WriteLog("Backup Locations       : Copy-to-disk", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Copy-to-Disk Path      : " + Sch_Prop.Copy2Disk_Path.ToString(), LOG0, BACKUP_LOG, "S");
            }
            // The provider checks below are separate ifs after the chain. A cloud transfer can
            // therefore add another "Backup Locations" block even when the chain already printed
            // one, and several transfer flags can each print their own block.
            if(IsS3Transfer)
            {
                log.WriteLog("Backup Locations       : Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                // CloudBackupLocation is read by character position. Position 0 and position 3
                // each add a path line when they hold "1", so both lines can appear together. The
                // string needs at least four characters, or Substring(3, 1) throws.
                if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                    log.WriteLog("CloudService Path      : Amazon S3", LOG0, BACKUP_LOG, "S");
                if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                    log.WriteLog("CloudService Path      : Wasabi", LOG0, BACKUP_LOG, "S");
            }
            if(IsDropboxTransfer)
            {
                log.WriteLog("Backup Locations       : Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : Dropbox", LOG0, BACKUP_LOG, "S");
            }
            if(IsGoogleDriveTransfer)
            {
                log.WriteLog("Backup Locations       : Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : Google Drive", LOG0, BACKUP_LOG, "S");
            }
            if (IsOneDriveTransfer)
            {
                log.WriteLog("Backup Locations       : Cloud Service", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Status    : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("CloudService Path      : OneDrive", LOG0, BACKUP_LOG, "S");
            }
            // Chunk settings come from rbSplitThreshold and rbChunckSize and are printed as
            // megabyte figures. They appear only when the INI override is on.
            if (BackupSetUp_INI_Info.OverrideSplit)
            {
                log.WriteLog("Enable Chunks          : True", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Threshold Size         : " + rbSplitThreshold + " MB", LOG0, BACKUP_LOG, "S");
                log.WriteLog("Chunk Size             : " + rbChunckSize + " MB", LOG0, BACKUP_LOG, "S");
            }
            // EncryptionMethod 1 and 10 each print one line, and any other value prints nothing
            // about encryption.
            if (RKey.EncryptionMethod == 1)
            {
                log.WriteLog("No Encryption & No Compression : True", LOG0, BACKUP_LOG, "S");
            }
            else if (RKey.EncryptionMethod == 10)
            {
                log.WriteLog("No Encryption : True", LOG0, BACKUP_LOG, "S");
            }

            //  %session$info.ini log
            if (System.IO.File.Exists(AppendBS(gsClientPath) + "%session$info.ini"))
            {
                // The INI file is only updated when it already exists in the client folder; this
                // code never creates it. All values go under the Session section, and the path is
                // built from gsClientPath passed through AppendBS.
                INIFile sessionInfoIni = new INIFile(AppendBS(gsClientPath) + "%session$info.ini");
                sessionInfoIni.IniWriteValue("Session", "SetName", BackupSet_Info.BackupSetName.ToString());
                // Slashes are stripped from the extension before storing it, so a Next_Extension
                // of "/12" is written as "12".
                sessionInfoIni.IniWriteValue("Session", "Ext", BackupSet_Info.Next_Extension.Replace("/", "").ToString());
                sessionInfoIni.IniWriteValue("Session", "BackupType", BackupSet_Info.BackupType.ToString());

                sessionInfoIni.IniWriteValue("Session", "Window", Sch_Prop.Window.ToString());
                sessionInfoIni.IniWriteValue("Session", "BLocation", Sch_Prop.BackupLocation.ToString());
                sessionInfoIni.IniWriteValue("Session", "CloudBackupLocation", Sch_Prop.CloudBackupLocation.ToString());
                // This note is logged at LOG2 instead of LOG0, but it still falls inside the ruled
                // frame.
                log.WriteLog("%session$info.ini created successfully.", LOG2, BACKUP_LOG, "S");
            }

            log.WriteLog("==========================================================================================", LOG0, BACKUP_LOG, "S");

            // A set-specific batch file named pre-<set name>.bat in the client folder takes
            // precedence, and PRE_BACKUP_BATCH_FILE is checked only when that file is absent.
            // PreBatchFileSize is stored even when it is zero, but the SHELL line is logged only
            // for a non-empty file.
            if (System.IO.File.Exists(AppendBS(gsClientPath) + "pre-" + BackupSet_Info.BackupSetName.ToString() + ".bat"))
            {
                PreBatchFileSize = new System.IO.FileInfo(AppendBS(gsClientPath) + "pre-" + BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
                if (PreBatchFileSize > 0)
                {
                    log.WriteLog("SHELL: " + AppendBS(gsClientPath) + "pre-" + BackupSet_Info.BackupSetName.ToString() + ".bat", LOG0, BACKUP_LOG, "S");
                    log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                }
            }
            else if (System.IO.File.Exists(AppendBS(gsClientPath) + PRE_BACKUP_BATCH_FILE))
            {
                // The generic batch file follows the same rule: its length is always stored, and a
                // zero-length file produces no SHELL line. If neither file exists,
                // PreBatchFileSize keeps its earlier value.
                PreBatchFileSize = new System.IO.FileInfo(AppendBS(gsClientPath) + PRE_BACKUP_BATCH_FILE).Length;
                if (PreBatchFileSize > 0)
                {
                    log.WriteLog("SHELL: " + AppendBS(gsClientPath) + PRE_BACKUP_BATCH_FILE, LOG0, BACKUP_LOG, "S");
                    log.WriteLog("------------------------------------------------------------------------------------------", LOG0, BACKUP_LOG, "S");
                }
            }

            // Only local backups report the mirror folder lock. A non-empty Preferences.LMFLock is
            // logged as enabled, otherwise as disabled, both at LOG2.
            if (IsLocalBackup)
            {
                if (!String.IsNullOrEmpty(Preferences.LMFLock) || !String.IsNullOrEmpty(Preferences.LMFLock))
                {
                    log.WriteLog("Local Mirror Folder lock Enabled.", LOG2, BACKUP_LOG, "S");
                }
                else
                {
                    log.WriteLog("Local Mirror Folder lock Disabled.", LOG2, BACKUP_LOG, "S");
                }
            }

            // Builds a plain-text summary for the Windows event log. It repeats the set name, ID,
            // schedule answer and the type name chosen above, and adds the start time and
            // LogWriter.BACKUP_LOG_PATH. DateTime.Now is formatted with the current culture.
            string sBackupSetName = RKey.ProductName + "(" + RKey.SVERSION + ") - Backup started. " + Environment.NewLine + Environment.NewLine;
            sBackupSetName += "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine;
            sBackupSetName += "Start Time: " + DateTime.Now + Environment.NewLine;
            sBackupSetName += "SetID: " + BackupSet_Info.SetNameID + Environment.NewLine;
            if (strIsScheduleBackup == "True")
            {
                sBackupSetName += "Scheduled Backup: Yes" + Environment.NewLine;
            }
            else
            {
                sBackupSetName += "Scheduled Backup: No" + Environment.NewLine;
            }
            sBackupSetName += "Backup Type: " + strBackupType + Environment.NewLine;
            sBackupSetName += "Backup Log: " + LogWriter.BACKUP_LOG_PATH + Environment.NewLine;

            // Written as an Information entry with event ID 5002 under RKey.ProductName as the
            // source.
            rbEventsLog.WriteEventLog(sBackupSetName, (int)EventLogEntryType.Information, 5002, RKey.ProductName);

        }

        /// <summary>
        /// Writes titled sections to SESSION_LOG for excluded files, auto-select exclusion
        /// extensions and wildcard virtual folders. Each section appears only when its list has
        /// entries, and a blank line precedes each heading. Nothing is written when
        /// RKey.OVERRIDE_INCLUDE is true. Any exception stops the listing where it occurs and is
        /// logged at LOG3.
        /// </summary>
        public void get_DetailedLog_Info()
        {
            try
            {
                int icounter = 0;
                icounter = lstIncludedFiles.Count;

                if (RKey.OVERRIDE_INCLUDE == false)
                {
                    if (lstExcludedFiles.Count > 0)
                    {
                        log.WriteLog("", LOG0, SESSION_LOG);
                        log.WriteLog("Excluded File(s)...", LOG0, SESSION_LOG);
                        log.WriteLog("-------------------", LOG0, SESSION_LOG);
                        // Each Excluded_Files entry prints its Filepath, one per line.
                        foreach (Excluded_Files e in lstExcludedFiles)
                        {
                            log.WriteLog(e.Filepath.ToString(), LOG0, SESSION_LOG);
                        }
                    }

                    if (lstFileExclusions.Count > 0)
                    {
                        log.WriteLog("", LOG0, SESSION_LOG);
                        log.WriteLog("Auto-Select Exclusion(s)...", LOG0, SESSION_LOG);
                        log.WriteLog("---------------------------", LOG0, SESSION_LOG);
                        foreach (string e in lstFileExclusions)
                        {
                            log.WriteLog(e.ToString(), LOG0, SESSION_LOG);
                        }
                    }

                    if (lstWILDCARD_VIRTUAL.Count > 0)
                    {
                        log.WriteLog("", LOG0, SESSION_LOG);
                        log.WriteLog("WILDCARD Virtual Folder(s)...", LOG0, SESSION_LOG);
                        log.WriteLog("-----------------------------", LOG0, SESSION_LOG);
                        foreach (string e in lstWILDCARD_VIRTUAL)
                        {
                            log.WriteLog(e.ToString(), LOG0, SESSION_LOG);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                log.WriteLog("Error - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }

        }

        /// <summary>
        /// Replaces DBConn.ConnectionString according to DB_Type. Type 0 gets a Jet OLE DB 4.0
        /// string for DB_Name_OLDB inside DB_Path, and type 1 gets a SQL Server string. Any other
        /// type leaves the existing string untouched. Errors are logged at LOG3 to the session log.
        /// </summary>
        private void Initiate_Connection()
        {
            try
            {
                if (DBConn.DB_Type == 0)
                {
                    DBConn.ConnectionString = "Provider=Microsoft.Jet.Oledb.4.0; Data Source=" + AppendBS(DBConn.DB_Path) + DBConn.DB_Name_OLDB + "; Mode=16";
                }
                else if (DBConn.DB_Type == 1)
                {
                    // Integrated (SSPI) security is the default. DBConn.Conn_Timeout is appended
                    // directly after the database name, so it has to carry its own leading
                    // separator.
                    DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";Integrated security=SSPI;database=" + DBConn.DB_Name_SQL + DBConn.Conn_Timeout;
                    // When both DB_User and DB_Pass are non-empty, the integrated string is
                    // overwritten with a SQL-login string. A user with an empty password keeps
                    // integrated security.
                    if (!String.IsNullOrEmpty(DBConn.DB_User) && !String.IsNullOrEmpty(DBConn.DB_Pass))
                    {
                        DBConn.ConnectionString = "Server=" + DBConn.DB_Server + ";database=" + DBConn.DB_Name_SQL + ";uid=" + DBConn.DB_User + ";pwd=" + DBConn.DB_Pass + ";Trusted_Connection=False" + DBConn.Conn_Timeout;
                    }
                }
            }
            catch (Exception Ex)
            {
                log.WriteLog("Error(Initiate_Connection) - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Decides whether an incremental or differential run must behave as a first run, and
        /// stores the answer in BackupSet_Info.Incremental_FirstTime. The flag starts false and
        /// turns true when no qualifying BackupAudit row exists for this set or the table comes
        /// back null. For archive-bit incremental or differential runs, it also turns true when the
        /// newest row recorded zero selected or transferred files. On SQL it then disables or
        /// rebuilds the catalog index. An exception is logged and leaves the flag at whatever was
        /// set before the failure.
        /// </summary>
        private void check_Incremental_FirstTime()
        {
            DataTable dt = new DataTable();
            try
            {
                log.WriteLog("Calling check_Incremental_FirstTime()...", LOG0, SESSION_LOG, "S");

                BackupSet_Info.Incremental_FirstTime = false;
                string sQueryAppend = "";
                // By default only rows with Status 6 qualify, and RKey.IncPartialCheck widens this
                // to 6 or 7.
                string sIncPartialAppend = " ([Status] = 6) ";

                if (RKey.IncPartialCheck)
                {
                    sIncPartialAppend = " ([Status] = 6 Or [Status] = 7) ";
                }

                // Archive-bit selection for incremental or differential runs also accepts Status
                // 7, whatever IncPartialCheck says.
                if (BackupSet_Info.BackupType == 1 || BackupSet_Info.BackupType == 2)
                {
                    if (Sch_Prop.FileSelection == 0)
                    {
                        sIncPartialAppend = " ([Status] = 6 Or [Status] = 7) ";
                    }
                }

                // Type 4 joins the Patch table, so only sets that also have Patch rows can match.
                // Every other type reads BackupAudit alone. SetNameID is concatenated into the SQL
                // text.
                if (BackupSet_Info.BackupType == 4)
                {
                    sQueryAppend = "SELECT Top 1 * FROM [BackupAudit] B, Patch P WHERE B.SetNameID = P.SetNameID AND " + sIncPartialAppend + " AND B.SetNameID = " + BackupSet_Info.SetNameID;
                }
                else
                {
                    sQueryAppend = "SELECT Top 1 * FROM [BackupAudit] WHERE " + sIncPartialAppend + " AND SetNameID = " + BackupSet_Info.SetNameID;
                }

                // Both keep rows with nonzero, non-null Selected and Transferred and return the
                // newest DateStamp first.
                if (DBConn.DB_Type == 0)
                {
                    sQueryAppend += " AND [Selected] <> 0 AND [Transferred] <> 0 AND [Selected] Is Not Null AND [Transferred] Is Not Null ORDER BY [DateStamp] Desc";
                }
                else
                {
                    sQueryAppend += " AND [Selected] <> 0 AND [Transferred] <> 0 AND [Selected] IS NOT NULL AND [Transferred] IS NOT NULL ORDER BY [DateStamp] Desc";
                }

                log.WriteLog("Query(CIF) - " + sQueryAppend, LOG0, SESSION_LOG, "S");
                dt = RBScanningDAL.get_Data(sQueryAppend, "check_Incremental_FirstTime");

                // Because the query uses Top 1, a non-null table has zero or one row.
                if (dt != null)
                {
                    if (dt.Rows.Count == 0)
                    {
                        BackupSet_Info.Incremental_FirstTime = true;
                    }
                    else if (dt.Rows.Count == 1 && (BackupSet_Info.BackupType == 1 || BackupSet_Info.BackupType == 2) && Sch_Prop.FileSelection == 0)
                    {
                        // This recheck applies only to incremental or differential runs with
                        // archive-bit selection. If the newest audit row shows nothing selected or
                        // nothing transferred, this run starts over as a first run. For example,
                        // Selected 120 and Transferred 0 sets the flag to true.
                        long lngSelected = 0;
                        long lngTransferred = 0;
                        try
                        {
                            // DBNull becomes 0. A conversion failure, such as a value beyond Int32
                            // range, also resets both counts to 0 through the catch, and that in
                            // turn forces the first-time path.
                            lngSelected = Convert.ToInt32(dt.Rows[0]["Selected"] == System.DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["Selected"]));
                            lngTransferred = Convert.ToInt32(dt.Rows[0]["Transferred"] == System.DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["Transferred"]));
                            log.WriteLog("lngSelected - " + lngSelected, LOG3, SESSION_LOG, "S");
                        }
                        catch
                        {
                            lngSelected = 0; lngTransferred = 0;
                        }
                        if (lngSelected == 0 || lngTransferred == 0)
                        {
                            log.WriteLog("0 files selected/transferred in last backup, so run full backup again now.", LOG0, SESSION_LOG, "S");
                            BackupSet_Info.Incremental_FirstTime = true;
                        }
                    }
                }
                else
                {
                    // A null table is treated the same as no history, so the flag becomes true.
                    log.WriteLog("No entries found in BackupAudit(null).", LOG0, SESSION_LOG, "S");
                    BackupSet_Info.Incremental_FirstTime = true;
                }

                // The Dispose call has its own catch, so a null table from the path above cannot
                // skip the logging and index steps that follow.
                try
                {
                    dt.Dispose();
                }
                catch (Exception) { }

                log.WriteLog("Incremental FirstTime(CIF) - " + BackupSet_Info.Incremental_FirstTime.ToString(), LOG0, SESSION_LOG, "S");
                // The result is written to both the session log and the backup log.
                log.WriteLog("Incremental FirstTime(CIF) - " + BackupSet_Info.Incremental_FirstTime.ToString(), LOG0, BACKUP_LOG, "S");

                // Index handling runs only on SQL (DB_Type 1) and only while bDisableIndex is
                // false, so a successful Disable_CatalogIndex is not repeated. The index is
                // disabled for resumed runs, Full runs, archive-bit or fast-pick selection, and
                // first-time runs. Otherwise, for example a modified-datetime run with history, it
                // is rebuilt only when Check_CatalogIndexON returns 1.
                if (DBConn.DB_Type == 1 && !bDisableIndex)
                {
                    if (IsResumeLast || BackupSet_Info.BackupType == 3 || Sch_Prop.FileSelection == 0 || Sch_Prop.FileSelection == 2 || BackupSet_Info.Incremental_FirstTime)
                    {
                        Disable_CatalogIndex();
                    }
                    else
                    {
                        if (Check_CatalogIndexON() == 1)
                        {
                            Rebuild_CatalogIndex();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                log.WriteLog("Excp(check_Incremental_FirstTime) - " + Ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Sets BackupSet_Info.FastPickDate from the newest qualifying BackupAudit row of this set.
        /// It prefers StartTimeStamp and falls back to DateStamp when that is empty.
        /// Incremental_FirstTime is reset to false first and set true when the date is missing or
        /// unparsable, or, for types 1 and 2 only, when no row or a null table comes back.
        /// FastPickDate keeps its earlier value whenever no date is parsed.
        /// </summary>
        private void get_FastPickDate()
        {
            DataTable dt = new DataTable();
            try
            {
                log.WriteLog("Calling get_FastPickDate()...", LOG3, SESSION_LOG, "S");
                BackupSet_Info.Incremental_FirstTime = false;

                // Uses the same status rule as check_Incremental_FirstTime, but without the
                // archive-bit widening to Status 7.
                string sIncPartialAppend = " ([Status] = 6) ";

                if (RKey.IncPartialCheck)
                {
                    sIncPartialAppend = " ([Status] = 6 Or [Status] = 7) ";
                }

                dt = RBScanningDAL.get_Data("SELECT TOP 1 [DateStamp], StartTimeStamp FROM [BackupAudit] WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND " + sIncPartialAppend + " ORDER BY DateStamp DESC", "getFiles_ModifiedDate");
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        // Convert.ToString turns DBNull into an empty string, so a null
                        // StartTimeStamp falls through to DateStamp.
                        string sModifiedDate = Convert.ToString(dt.Rows[0]["StartTimeStamp"]);
                        if (string.IsNullOrEmpty(sModifiedDate))
                        {
                            sModifiedDate = Convert.ToString(dt.Rows[0]["DateStamp"]);
                        }

                        try
                        {
                            if (!string.IsNullOrEmpty(sModifiedDate))
                            {
                                // Convert.ToDateTime parses with the current culture. A string it
                                // cannot read throws into the catch below, which sets the
                                // first-time flag.
                                BackupSet_Info.FastPickDate = Convert.ToDateTime(sModifiedDate);
                                log.WriteLog("FastPict Date - " + BackupSet_Info.FastPickDate.ToString(), LOG0, SESSION_LOG, "");
                            }
                            else
                            {
                                log.WriteLog("Unable to get FastPick date.", LOG0, SESSION_LOG, "");
                                BackupSet_Info.Incremental_FirstTime = true;
                            }
                        }
                        catch (Exception Ex)
                        {
                            log.WriteLog("Error in get_FastPickDate() - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                            BackupSet_Info.Incremental_FirstTime = true;
                        }
                    }
                    else
                    {
                        // With no history, only incremental and differential runs are marked
                        // first-time, and other types keep false.
                        if (BackupSet_Info.BackupType == 1 || BackupSet_Info.BackupType == 2)
                        {
                            BackupSet_Info.Incremental_FirstTime = true;
                        }
                    }
                }
                else
                {
                    if (BackupSet_Info.BackupType == 1 || BackupSet_Info.BackupType == 2)
                    {
                        BackupSet_Info.Incremental_FirstTime = true;
                    }
                }
                if (BackupSet_Info.Incremental_FirstTime == true)
                {
                    log.WriteLog("Incremental/Differential FirstTime - True", LOG0, SESSION_LOG, "");
                }

                try
                {
                    // As in check_Incremental_FirstTime, a null table makes Dispose throw into its
                    // own empty catch instead of reaching the outer handler.
                    dt.Dispose();
                }
                catch (Exception) { }
            }
            catch (Exception Ex)
            {
                log.WriteLog("Error in get_FastPickDate() - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }

            // These two lines sit outside the try, so both values are logged even after an
            // exception.
            log.WriteLog("IncFT - " + BackupSet_Info.Incremental_FirstTime.ToString(), LOG3, SESSION_LOG, "S");
            log.WriteLog("FPD - " + BackupSet_Info.FastPickDate, LOG3, SESSION_LOG, "S");
        }

        /// <summary>
        /// Reads this set's BackupSet rows whose FilePath is USER_TYPE, HKEY_CLASSES_ROOT or
        /// WILDCARDS, and fills lstFileInclusions, lstFileExclusions, lstWILDCARD_FILE,
        /// lstWILDCARD_FOLDER and lstWILDCARD_VIRTUAL. Nothing is collected unless
        /// BackupSet_Info.AutoSelect is true, and that includes wildcard rows. A list is replaced
        /// only when its collected string is non-empty, so an earlier list survives when no rows
        /// match. A failing row is logged and the loop continues.
        /// </summary>
        private void get_Other_Exclusionss()
        {
            try
            {
                log.WriteLog("Process Other types...", LOG0, SESSION_LOG, "");
                DataTable dt = new DataTable();
                string sUserFileExt = "", sUserFileExt_NS = "", sTemp = "", sTemp_NS = "", sFolder = "", sFile = "", sWild_Virtual = "";
                dt = RBScanningDAL.get_Data("SELECT ID, FilePath, FileName, FileExt, Type, Status FROM BackupSet WHERE SetNameID = " + BackupSet_Info.SetNameID + " AND (FilePath = 'USER_TYPE' Or FilePath = 'HKEY_CLASSES_ROOT' Or FilePath = 'WILDCARDS')  ORDER BY FilePath, FileName, Type", "Others");
                if (dt != null && dt.Rows.Count > 0)
                {
                    if (BackupSet_Info.AutoSelect)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            try
                            {
                                // Extension rows are split by Status: Status "2" goes to the
                                // inclusion string and any other status to the exclusion string,
                                // both space-separated. The "AutoSelect : Enabled" line is written
                                // once per extension row.
                                if (Convert.ToString(dt.Rows[i]["FilePath"]) == "USER_TYPE" || Convert.ToString(dt.Rows[i]["FilePath"]) == "HKEY_CLASSES_ROOT")
                                {
                                    if (BackupSet_Info.AutoSelect)
                                    {
                                        log.WriteLog("AutoSelect : Enabled.", LOG0, SESSION_LOG, "");
                                        if (Convert.ToString(dt.Rows[i]["Status"]) == "2")
                                        {
                                            if (!String.IsNullOrEmpty(sUserFileExt))
                                            {
                                                sUserFileExt += " ";
                                            }
                                            sUserFileExt += Convert.ToString(dt.Rows[i]["FileExt"]);
                                        }
                                        else
                                        {
                                            if (!String.IsNullOrEmpty(sUserFileExt_NS))
                                            {
                                                sUserFileExt_NS += " ";
                                            }
                                            sUserFileExt_NS += Convert.ToString(dt.Rows[i]["FileExt"]);
                                        }
                                    }
                                    else
                                    {
                                        log.WriteLog("AutoSelect is disabled.", LOG0, SESSION_LOG, "");
                                    }
                                }
                                else if (Convert.ToString(dt.Rows[i]["FilePath"]) == "WILDCARDS")
                                {
                                    // Wildcard names are sorted by their delimiters. A %name% goes
                                    // into the virtual string with its percent signs trimmed,
                                    // joined by "*". A ?name? goes into the folder string, and
                                    // anything else into the file string, both joined by ":" and
                                    // kept as written. For example, rows "%Docs%", "?tmp?" and
                                    // "*.bak" give "Docs", "?tmp?" and "*.bak".
                                    string sFileName = Convert.ToString(dt.Rows[i]["FileName"]);
                                    if (!string.IsNullOrEmpty(sFileName))
                                    {
                                        if (sFileName.StartsWith("%") && sFileName.EndsWith("%"))
                                        {
                                            if (!String.IsNullOrEmpty(sWild_Virtual))
                                            {
                                                sWild_Virtual += "*";
                                            }
                                            sWild_Virtual += sFileName.Trim('%');
                                        }
                                        else if (sFileName.StartsWith("?") && sFileName.EndsWith("?"))
                                        {
                                            if (!String.IsNullOrEmpty(sFolder))
                                            {
                                                sFolder += ":";
                                            }
                                            sFolder += sFileName;
                                        }
                                        else
                                        {
                                            if (!String.IsNullOrEmpty(sFile))
                                            {
                                                sFile += ":";
                                            }
                                            sFile += sFileName;
                                        }
                                    }
                                }
                            }
                            catch (Exception Ex)
                            {
                                log.WriteLog("Error - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                            }
                        }
                    }
                }

                // Each joined string is split back on its own separator to build its list, so "doc
                // xls" becomes the entries "doc" and "xls". A name that itself contains its
                // separator splits into several entries.
                if (!String.IsNullOrEmpty(sUserFileExt))
                {
                    lstFileInclusions = sUserFileExt.Split(' ').ToList<string>();
                }

                if (!String.IsNullOrEmpty(sUserFileExt_NS))
                {
                    lstFileExclusions = sUserFileExt_NS.Split(' ').ToList<string>();
                }

                if (!String.IsNullOrEmpty(sFile))
                {
                    lstWILDCARD_FILE = sFile.Split(':').ToList<string>();
                }

                if (!String.IsNullOrEmpty(sFolder))
                {
                    lstWILDCARD_FOLDER = sFolder.Split(':').ToList<string>();
                }

                if (!String.IsNullOrEmpty(sWild_Virtual))
                {
                    lstWILDCARD_VIRTUAL = sWild_Virtual.Split('*').ToList<string>();
                }

                log.WriteLog("Prepared Other types list.", LOG0, SESSION_LOG, "");

                try
                {
                    dt.Dispose();
                }
                catch (Exception) { }
                dt = null;
            }
            catch (Exception Ex)
            {
                log.WriteLog("Error - " + Ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Disables the Catalog index named in the statement through
        /// RBScanningDAL.InsertUpdateQuery, then sets bDisableIndex, which
        /// check_Incremental_FirstTime reads to avoid disabling it again. It overwrites the shared
        /// sQuery field on the way. If the call throws, the exception is swallowed without logging
        /// and bDisableIndex keeps its earlier value.
        /// </summary>
        private void Disable_CatalogIndex()
        {
            try
            {
                log.WriteLog("DISABLE Index Start", LOG0, SESSION_LOG, "S");

                sQuery = "ALTER INDEX [IDX_Catalog_Filename_Storename_Ext_SetID] ON [Catalog] DISABLE";
                RBScanningDAL.InsertUpdateQuery(sQuery);
                bDisableIndex = true;

                log.WriteLog("DISABLE Index end", LOG0, SESSION_LOG, "S");
            }
            catch (Exception)
            {
            }
        }
    }
}
