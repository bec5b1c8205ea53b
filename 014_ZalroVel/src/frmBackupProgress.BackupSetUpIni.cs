/*
 * Loads backup settings from an INI file into shared objects (BackupSetUp_INI_Info, DBConn, RKey,
 * BMR_Prop) and form fields. It also provides a helper that hides a SQL password before logging
 * and a method that animates trailing dots on a status label. get_BackupSetUpINI_Info assigns
 * defaults first. Only if the file exists does it read each key, nearly all from the NGClient
 * section, each in its own try block, so a bad value leaves the default or earlier value while the
 * other keys still load. Some reads depend on earlier results: the SQL temp database limits need
 * the database type and temp flag, thread count needs MultiProcessor, and reverse split needs
 * OverrideSplit.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Management;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;

namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// Fills BackupSetUp_INI_Info, DBConn, RKey, BMR_Prop and several form fields from the INI
        /// file named by BackupSetUpINI_Path and BackupSetUpINI_Name, so both must be set before
        /// the call. It returns nothing. Each key's errors are swallowed in that key's own catch,
        /// and anything reaching the outermost catch is logged rather than rethrown, so callers
        /// never see an exception from the parsing itself.
        /// </summary>
        public void get_BackupSetUpINI_Info()
        {
            try
            {
                log.WriteLog("calling get_BackupSetUpINI_Info()...", LOG3, SESSION_LOG, "S");

                // These defaults apply whether or not the INI file exists; when it is missing,
                // execution skips every read below and only these values remain.
                BackupSetUp_INI_Info.BackupThreshold = 5000;
                BackupSetUp_INI_Info.ScanMod = "50,150,650,1650";
                BackupSetUp_INI_Info.TempSpaceThreshold = 20480;
                // Temp space is configured in megabytes; multiplying by 1024 twice gives the byte
                // figure that later decides whether the temp-directory timer is enabled.
                BackupSetUp_INI_Info.TempSpaceThreshold_Bytes = BackupSetUp_INI_Info.TempSpaceThreshold * 1024 * 1024;
                BackupSetUp_INI_Info.FastScan = false;
                DateTime dtModifiedDate;
                dtModifiedDate = DateTime.Now;
                // The first-full modified date defaults to yesterday: Now minus one day, truncated
                // by .Date to midnight. It is replaced only when RKey.DisableFirstFull is set and
                // a ModifiedDate key parses.
                dtModifiedDate = dtModifiedDate.AddDays(-1);

                BackupSetUp_INI_Info.DisableFirstFull_ModifiedDate = dtModifiedDate.Date;
                lngMAXMDBFileSize = 1879048192; // 1.75 GB
                // FTP defaults: one retry, and a retry timeout of 2. The INI may change both, and
                // the timeout is afterwards capped at 30.
                intFTPFileRetry = 1;
                intFTPFileRetryTimeout = 2;
                intIntegrityMaxRetry = 0;
                bNewExt = true;
                // IsSQLTempDatabase and UseSP start false, so a non-SQL database or a missing INI
                // file keeps both off.
                BackupSetUp_INI_Info.IsSQLTempDatabase = false;
                BackupSetUp_INI_Info.UseSP = false;
                string sPath;

                // The path is the folder passed through AppendBS followed by the file name.
                // Nothing below runs unless that file exists.
                sPath = AppendBS(BackupSetUp_INI_Info.BackupSetUpINI_Path) + BackupSetUp_INI_Info.BackupSetUpINI_Name;
                if (File.Exists(sPath))
                {
                    try
                    {
                        // sTemp is not declared in this method, so it is a member of the form. It
                        // is cleared here and reused as the scratch value for every key, and it
                        // keeps the last value read after the method ends.
                        sTemp = "";
                        // One INIFile instance serves every read below. Each IniReadValue call
                        // takes a section and a key, and an empty result is treated throughout as
                        // not set.
                        INIFile cINI = new INIFile(sPath);

                        try
                        {
                            // Three built-in values always start the list. Any ODAttributes value
                            // from the INI is appended after a comma, so it adds to them rather
                            // than replacing them.
                            string sAttributes = "4194336,4194304,5242912";
                            sTemp = cINI.IniReadValue("NGClient", "ODAttributes");

                            if (!String.IsNullOrEmpty(sTemp))
                            {
                                sAttributes = sAttributes + "," + Convert.ToString(sTemp);
                            }
                            log.WriteLog("=>OD=> sAttributes : " + sAttributes, LOG0, DEBUG_LOG, "S");

                            if (!string.IsNullOrEmpty(sAttributes))
                            {
                                // Split keeps empty pieces, so a configured value with a trailing
                                // or doubled comma adds an empty string entry to the list.
                                String[] sArray = sAttributes.Split(',');

                                for (int i = 0; i < sArray.Length; i++)
                                {
                                    string sval = sArray[i];

                                    // ODAttributes only grows here: a piece already present,
                                    // whether from an earlier call or from earlier in this same
                                    // string, is skipped. Example: with an empty list and pieces
                                    // a,b,a, the first a takes the else branch, then b is checked
                                    // and added, and the second a is found and skipped.
                                    if (BackupSetUp_INI_Info.ODAttributes.Count > 0)
                                    {
                                        if (!BackupSetUp_INI_Info.ODAttributes.Exists(x => x.Equals(sval)))
                                        {
                                            log.WriteLog("=>OD=> ODAttributes : " + sval, LOG0, DEBUG_LOG, "S");
                                            BackupSetUp_INI_Info.ODAttributes.Add(sval);
                                        }
                                    }
                                    else
                                    {
                                        log.WriteLog("=>OD=> ODAttributes : " + sval, LOG0, DEBUG_LOG, "S");
                                        BackupSetUp_INI_Info.ODAttributes.Add(sval);
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            //Lock Folder

                            BackupSetUp_INI_Info.IsLockFolderInOtherMachine = false;
                            // Convert.ToBoolean accepts true or false in any letter case. Any
                            // other text throws, and the empty catch leaves the false assigned
                            // just above. This pattern of default, read and then convert recurs
                            // for most keys below.
                            sTemp = cINI.IniReadValue("NGClient", "IsLockFolderInOtherMachine");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.IsLockFolderInOtherMachine = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        { }

                        try
                        {
                            BackupSetUp_INI_Info.LockFolderServiceURL = "";
                            // The URL is trimmed of surrounding spaces, unlike LockFolderPath
                            // below, which is stored exactly as read.
                            sTemp = cINI.IniReadValue("NGClient", "LockFolderServiceURL");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.LockFolderServiceURL = Convert.ToString(sTemp.Trim());
                            }
                        }
                        catch
                        { }

                        try
                        {
                            BackupSetUp_INI_Info.LockFolderPath = "";
                            sTemp = cINI.IniReadValue("NGClient", "LockFolderPath");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.LockFolderPath = Convert.ToString(sTemp);
                            }
                        }
                        catch
                        { }

                        //IP Ping 
                        try
                        {
                            // The ping host has a built-in default and is the only key read from
                            // the http section rather than NGClient.
                            BackupSetUp_INI_Info.NetFtpPingHost = "google.com";
                            sTemp = cINI.IniReadValue("http", "NetFtpPingHost");
                            if (!string.IsNullOrEmpty((sTemp)))
                            {
                                BackupSetUp_INI_Info.NetFtpPingHost = sTemp;
                            }
                        }
                        catch (System.Exception ex)
                        {
                        }

                        //OneDrive

                        try
                        {
                            // This override defaults to true, so only an explicit false in the INI
                            // turns it off; invalid text keeps true.
                            BackupSetUp_INI_Info.IsOneDriveFolderOverride = true;
                            sTemp = cINI.IniReadValue("NGClient", "IsOneDriveFolderOverride");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.IsOneDriveFolderOverride = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            //In MB, minimum param allowed should be "5"
                            BackupSetUp_INI_Info.OneDriveDownloadChunkSizeInMB = 5;
                            // The INI key is OneDriveDownloadChunkSize while the property carries
                            // an InMB suffix; the value is taken as megabytes.
                            sTemp = cINI.IniReadValue("NGClient", "OneDriveDownloadChunkSize");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.OneDriveDownloadChunkSizeInMB = Convert.ToInt32(sTemp);
                            }
                            // The chunk size has a floor of 5: a configured 3, 0 or a negative
                            // number becomes 5. Non-numeric text throws in Convert.ToInt32 and
                            // keeps the 5 set before the read. No upper bound is applied.
                            if (BackupSetUp_INI_Info.OneDriveDownloadChunkSizeInMB < 5)
                            {
                                BackupSetUp_INI_Info.OneDriveDownloadChunkSizeInMB = 5;
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // The write-file override defaults to true and, like the folder
                            // override above, is turned off only by false.
                            BackupSetUp_INI_Info.ONEDRIVE_WRITE_FILE_OVERRIDE = true;
                            sTemp = cINI.IniReadValue("NGClient", "ONEDRIVE_WRITE_FILE_OVERRIDE");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.ONEDRIVE_WRITE_FILE_OVERRIDE = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        //isOneDriveCorporateAccount
                        try
                        {
                            // The corporate-account flag defaults to false and is turned on only
                            // by the text true.
                            BackupSetUp_INI_Info.IsOneDriveCorporateAccount = false;
                            sTemp = cINI.IniReadValue("NGClient", "IsOneDriveCorporateAccount");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.IsOneDriveCorporateAccount = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            // Client ID, client secret, tenant ID and user ID are each reset to
                            // empty before their read, so a value from an earlier call does not
                            // survive when the key is absent.
                            BackupSetUp_INI_Info.OneDriveClientID = "";
                            sTemp = cINI.IniReadValue("NGClient", "OneDriveClientID");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.OneDriveClientID = sTemp;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            BackupSetUp_INI_Info.OneDriveClientSecret = "";
                            sTemp = cINI.IniReadValue("NGClient", "OneDriveClientSecret");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.OneDriveClientSecret = sTemp;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            BackupSetUp_INI_Info.OneDriveTenantID = "";
                            sTemp = cINI.IniReadValue("NGClient", "OneDriveTenantID");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.OneDriveTenantID = sTemp;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            BackupSetUp_INI_Info.ONEDRIVE_USER_ID = "";
                            sTemp = cINI.IniReadValue("NGClient", "ONEDRIVE_USER_ID");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.ONEDRIVE_USER_ID = sTemp;
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            // ScanMod and BackupThreshold are not reset here. They keep the
                            // defaults from the top of the method unless the key holds a value,
                            // and a non-integer threshold throws and leaves 5000.
                            sTemp = cINI.IniReadValue("NGClient", "ScanMod");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.ScanMod = sTemp;
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "BackupThreshold");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.BackupThreshold = Convert.ToInt32(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // NGSync defaults to true and NGSendDB below to false; each is reset
                            // before its read, so only a valid boolean changes it.
                            BackupSetUp_INI_Info.NGSync = true;
                            sTemp = cINI.IniReadValue("NGClient", "NGSync");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.NGSync = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            BackupSetUp_INI_Info.NGSendDB = false;
                            sTemp = cINI.IniReadValue("NGClient", "NGSendDB");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.NGSendDB = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // The INI key is UseSQLBackupAgent while the property is
                            // USE_SQLBACKUP_AGENT; an invalid value keeps false.
                            BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT = false;
                            sTemp = cINI.IniReadValue("NGClient", "UseSQLBackupAgent");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.USE_SQLBACKUP_AGENT = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // The SQL temp database settings apply only when DBConn.DB_Type is the
                            // SQL backup type. For other types IsSQLTempDatabase keeps the false
                            // from the top, and the limits block that follows is skipped.
                            if (DBConn.DB_Type == (int)BACKUP_TYPE.SQL)
                            {
                                // For SQL the temp database is on by default; the INI can only
                                // turn it off, with false.
                                BackupSetUp_INI_Info.IsSQLTempDatabase = true;
                                sTemp = cINI.IniReadValue("NGClient", "IsSQLTempDatabase");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    BackupSetUp_INI_Info.IsSQLTempDatabase = Convert.ToBoolean(sTemp);
                                }

                                if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                                {
                                    iScan_Rec_Per_Batch = 100;
                                    iScan_Rec_Per_Batch = 5; //single thread to avoid error - Msg 55601, Level 17, State 1, Line 1
                                    // The temp database reuses the main connection string, so it
                                    // targets the same server with the same credentials.
                                    DBConn.SQL_TempDB_ConnString = DBConn.ConnectionString;
                                    // Add_Dynamic_Table is called for both names before any drop.
                                    // Drop_SQLTempDB runs only when IsResumeLast is false, so a
                                    // resumed run skips it.
                                    Add_Dynamic_Table("BCatalogDflt");
                                    Add_Dynamic_Table("BTemp");
                                    if (IsResumeLast == false)
                                    {
                                        Drop_SQLTempDB();
                                    }
                                    log.WriteLog("Multicore Enabled - True", LOG0, SESSION_LOG, "S");
                                    // The connection string passes through MaskConnectionString so
                                    // a password is not written to the session log; if masking
                                    // fails, an empty string is logged instead.
                                    log.WriteLog("Multicore ConnectionString : " + MaskConnectionString(DBConn.ConnectionString), LOG0, SESSION_LOG, "S");
                                }
                            }
                        }
                        catch
                        {
                        }

                        // This check sits outside the try above, so it also runs when a setup step
                        // there threw after IsSQLTempDatabase became true. The table and record
                        // limits default to 80 and 20000, and each can be overridden by an integer
                        // key; non-integer text keeps that default.
                        if (BackupSetUp_INI_Info.IsSQLTempDatabase)
                        {
                            //Set Default
                            DBConn.SQL_TempDB_MaxTablesCountPerDB = 80;
                            DBConn.SQL_TempDB_MaxRecordsCountPerTable = 20000; //MaxTablesRec


                            try
                            {
                                sTemp = cINI.IniReadValue("NGClient", "SQLMaxTablesCount");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    DBConn.SQL_TempDB_MaxTablesCountPerDB = Convert.ToInt32(sTemp);
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                sTemp = cINI.IniReadValue("NGClient", "SQLMaxRecordsCount");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    DBConn.SQL_TempDB_MaxRecordsCountPerTable = Convert.ToInt32(sTemp);
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                sTemp = cINI.IniReadValue("NGClient", "UseSP");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    BackupSetUp_INI_Info.UseSP = Convert.ToBoolean(sTemp);
                                }
                                BackupSetUp_INI_Info.UseSP = false;
                            }
                            catch
                            {
                            }
                            // The effective values are logged after all overrides, so the session
                            // log shows what will be used.
                            log.WriteLog("SQLTDB => UseSP - " + BackupSetUp_INI_Info.UseSP.ToString(), LOG0, SESSION_LOG, "S");
                            log.WriteLog("SQLTDB => SQLMaxTablesCount - " + DBConn.SQL_TempDB_MaxTablesCountPerDB, LOG0, SESSION_LOG, "S");
                            log.WriteLog("SQLTDB => SQLMaxRecordsCount - " + DBConn.SQL_TempDB_MaxRecordsCountPerTable, LOG0, SESSION_LOG, "S");
                        }

                        try
                        {
                            // OverrideTransfer, Trace and several keys below get no default in
                            // this method; an absent or invalid value leaves the field as it was
                            // before the call.
                            sTemp = cINI.IniReadValue("NGClient", "OverrideTransfer");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                bOverrideTransfer = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        try
                        {
                            // An absent key sets 10 minutes. A non-integer throws before the log
                            // line, so neither an assignment nor the log entry happens and the
                            // previous value stays.
                            sTemp = cINI.IniReadValue("NGClient", "TSThresholdTimeOut");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                intMaxTSThresholdTimeOut = Convert.ToInt32(sTemp);
                            }
                            else
                            {
                                intMaxTSThresholdTimeOut = 10;
                            }
                            log.WriteLog("TempSpaceThreshold Timeout Value : " + intMaxTSThresholdTimeOut + " Min", LOG0, SESSION_LOG, "S");

                        }
                        catch
                        {
                        }

                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "Trace");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                bTraceLog = Convert.ToBoolean(sTemp);
                            }
                        }
                        catch
                        {
                        }

                        #region FTPSettings
                        /*************************
                        FTP Settings
                        *************************/
                        try
                        {
                            // TRetryCount replaces the default of one retry. The exact text 5 maps
                            // to 1, any other integer is used as given, and non-integer text
                            // throws and keeps the default.
                            sTemp = cINI.IniReadValue("NGClient", "TRetryCount");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                if (sTemp == "5")
                                {
                                    intFTPFileRetry = 1;
                                }
                                else
                                {
                                    intFTPFileRetry = Convert.ToInt32(sTemp);
                                }

                            }

                        }
                        catch
                        {
                        }
                        //Integrity Max Retry
                        try
                        {
                            // Unlike most keys, a non-integer IntegrityMaxRetry resets to 0 in the
                            // catch instead of keeping the earlier value.
                            sTemp = cINI.IniReadValue("NGClient", "IntegrityMaxRetry");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                intIntegrityMaxRetry = Convert.ToInt32(sTemp);
                            }
                        }
                        catch
                        {
                            intIntegrityMaxRetry = 0;
                        }

                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "TRetryTimeout");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                // The timeout is read without a range check here; the cap after
                                // the NewExt block bounds it.
                                intFTPFileRetryTimeout = Convert.ToInt32(sTemp);
                            }

                        }
                        catch
                        {
                        }

                        //NewExt settings
                        try
                        {
                            // NewExt is false only for the text false in any case. An absent key,
                            // any other text or an error all give true.
                            sTemp = cINI.IniReadValue("NGClient", "NewExt");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                if (sTemp.ToLower() == "false")
                                {
                                    bNewExt = false;
                                }
                                else
                                {
                                    bNewExt = true;
                                }
                            }
                            else
                            {
                                bNewExt = true;
                            }
                        }
                        catch
                        {
                            bNewExt = true;
                        }

                        // The cap applies after the read, whatever its outcome: a configured 45
                        // becomes 30. Values of 30 or less, including zero and negatives, are not
                        // adjusted.
                        if (intFTPFileRetryTimeout > 30)
                        {
                            intFTPFileRetryTimeout = 30;
                        }
                        #endregion

                        #region File Settings
                        /*************************
                        File Settings
                        *************************/
                        try
                        {

                            // MaxMDBSize is read as a byte count with Convert.ToInt64. An absent
                            // key restores the default, and non-numeric text throws and keeps the
                            // same default from the top, so only a number changes it.
                            sTemp = cINI.IniReadValue("NGClient", "MaxMDBSize");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                lngMAXMDBFileSize = Convert.ToInt64(sTemp);
                            }
                            else
                            {
                                lngMAXMDBFileSize = 1879048192; // 1.75 GB
                            }
                        }
                        catch
                        {
                        }

                        //Free Space Threshold
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "FreeSpaceThreshold");
                            // The raw value is logged before validation, so it appears in the log
                            // even when it is rejected.
                            log.WriteLog("FreeSpaceThreshold value from BackupSetup.ini : " + sTemp + " MB", LOG0, SESSION_LOG, "S");

                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                int iFreeSpaceThresholdInMB;
                                // Free space is in megabytes. Any non-zero integer, negative
                                // included, is converted with long arithmetic: 500 gives 500 *
                                // 1024 * 1024 = 524,288,000 bytes in lngMAXFreeSpaceThreshold.
                                // Zero, non-integer text and an absent key each set the threshold
                                // to 0 and mark isSkipFreeSpaceThreshold, with log messages 1, 2
                                // and 3 telling which case occurred.
                                if (Int32.TryParse(sTemp, out iFreeSpaceThresholdInMB))
                                {
                                    if (iFreeSpaceThresholdInMB != 0)
                                    {
                                        lngMAXFreeSpaceThreshold = iFreeSpaceThresholdInMB * 1024L * 1024L;
                                        BackupSetUp_INI_Info.FreeSpaceThreshold = Convert.ToInt32(sTemp);
                                        BackupSetUp_INI_Info.FreeSpaceThreshold_Bytes = BackupSetUp_INI_Info.FreeSpaceThreshold * 1024 * 1024;
                                    }
                                    else
                                    {
                                        log.WriteLog("FreeSpaceThreshold Skipped - 1 ", LOG0, SESSION_LOG, "S");
                                        lngMAXFreeSpaceThreshold = 0;
                                        // This method only ever sets isSkipFreeSpaceThreshold to
                                        // true and never back to false, so a value set by an
                                        // earlier call stays.
                                        isSkipFreeSpaceThreshold = true;
                                    }
                                }
                                else
                                {
                                    log.WriteLog("FreeSpaceThreshold Skipped - 2 ", LOG0, SESSION_LOG, "S");
                                    lngMAXFreeSpaceThreshold = 0;
                                    isSkipFreeSpaceThreshold = true;
                                }
                            }
                            else
                            {
                                log.WriteLog("FreeSpaceThreshold Skipped - 3 ", LOG0, SESSION_LOG, "S");
                                lngMAXFreeSpaceThreshold = 0;
                                isSkipFreeSpaceThreshold = true;
                            }

                        }
                        catch
                        {
                        }

                        //Temp Space Threshold
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "TempSpaceThreshold");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                // A present TempSpaceThreshold replaces both the megabyte value
                                // and its byte figure. A non-integer throws and keeps both
                                // defaults from the top.
                                BackupSetUp_INI_Info.TempSpaceThreshold = Convert.ToInt32(sTemp);
                                BackupSetUp_INI_Info.TempSpaceThreshold_Bytes = BackupSetUp_INI_Info.TempSpaceThreshold * 1024 * 1024;
                            }
                        }
                        catch
                        {
                        }

                        if (BackupSetUp_INI_Info.TempSpaceThreshold_Bytes != 0)
                        {
                            // The temp directory timer is enabled when the byte figure is
                            // non-zero. This method never disables it, so a zero figure leaves the
                            // timer as it was.
                            tmrCheckTempDirectory.Enabled = true;
                        }

                        //Fast Scan - skip attributes checking
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "FastScan");
                            // Only the text true, in any case, enables fast scan; anything else
                            // leaves the false set at the top.
                            if ((!string.IsNullOrEmpty(sTemp)) && (sTemp.ToLower() == "true"))
                            {
                                BackupSetUp_INI_Info.FastScan = true;
                            }
                        }
                        catch
                        {
                        }

                        //Max file size supported 
                        try
                        {
                            try
                            {
                                sTemp = cINI.IniReadValue("NGClient", "MaxFileSizeLimit");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    // The limit is cleared to 0 before conversion, so non-numeric
                                    // text that throws in Convert.ToInt64 leaves 0 rather than an
                                    // earlier limit. An absent key skips the block and leaves the
                                    // earlier limit untouched.
                                    RKey.MaxFileSizeLimit = 0;
                                    RKey.MaxFileSizeLimit = Convert.ToInt64(sTemp);
                                    if (RKey.MaxFileSizeLimit > 0)
                                    {
                                        // The limit is given in megabytes and stored in bytes: 100
                                        // becomes 104,857,600. Zero or a negative value is kept
                                        // unscaled.
                                        RKey.MaxFileSizeLimit = RKey.MaxFileSizeLimit * 1024 * 1024;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }

                        }
                        catch (Exception ex1)
                        {
                        }

                        //Command Timeout
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "Command_Timeout");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                // Command and connection timeouts are stored as given, with no
                                // range check; a non-integer keeps DBConn's existing value.
                                DBConn.Command_Timeout = Convert.ToInt32(sTemp);
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        //Connection Timeout
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "Connection_Timeout");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                DBConn.Connection_Timeout = Convert.ToInt32(sTemp);
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        //OverrideNGTransfer
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "OverrideNGTransfer");
                            // OverrideNGTransfer can only be switched on here; false or an absent
                            // key leaves DBConn.OverrideNGTransfer as it was.
                            if ((!string.IsNullOrEmpty(sTemp)) && (sTemp.ToLower() == "true"))
                            {
                                DBConn.OverrideNGTransfer = true;
                            }
                        }
                        catch
                        {
                        }

                        //BMR - Badblocklimit
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "BMRBadblocklimit");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                // The bad block limit is kept as text. An absent key gives the
                                // text 1024, and a present value is passed on without checking
                                // that it is numeric.
                                BMR_Prop.Image_Badblocklimit = sTemp.ToString();
                            }
                            else
                            {
                                BMR_Prop.Image_Badblocklimit = "1024";
                            }
                        }
                        catch
                        {
                        }

                        //BMR - VerboseLog
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "BMRVerboseLog");
                            // VerboseLog becomes true for the text true and false when the key is
                            // absent. Any other present text leaves it unchanged.
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                if (sTemp.ToLower() == "true")
                                {
                                    BMR_Prop.Image_VerboseLog = "true";
                                }
                            }
                            else
                            {
                                BMR_Prop.Image_VerboseLog = "false";
                            }
                        }
                        catch
                        {
                        }

                        //ModifiedDate
                        try
                        {
                            // ModifiedDate is read only when RKey.DisableFirstFull is set. The
                            // text is parsed with US culture first, which reads a numeric date
                            // month first. If that throws, it is parsed with French culture, which
                            // reads day first, so a value whose first number is above 12 still
                            // parses. If both fail, the catch logs to the backup log and
                            // yesterday's default from the top stays.
                            if (RKey.DisableFirstFull)
                            {
                                sTemp = cINI.IniReadValue("NGClient", "ModifiedDate");

                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    DateTime dtTemp;

                                    try
                                    {
                                        dtTemp = DateTime.Parse(sTemp, new System.Globalization.CultureInfo("en-US", true));
                                    }
                                    catch
                                    {
                                        dtTemp = DateTime.Parse(sTemp, new System.Globalization.CultureInfo("fr-FR", true));
                                    }
                                    BackupSetUp_INI_Info.DisableFirstFull_ModifiedDate = dtTemp.Date;
                                }
                                // The date in effect is logged whether it came from the INI or
                                // from the default.
                                log.WriteLog("DisableFirstFull_ModifiedDate : " + BackupSetUp_INI_Info.DisableFirstFull_ModifiedDate.ToString(), LOG0, SESSION_LOG, "S");
                            }
                        }
                        catch
                        {
                            log.WriteLog("ModifiedDate is not in correct format in BackupSetUp.ini", LOG0, BACKUP_LOG, "S");
                        }

                        //BMR - VSS Retry Timeout
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "BMRVSSRetryTimeOut");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                int iVal;
                                // The retry value is kept as the original text when it parses as
                                // an integer. Otherwise, when the key is absent, or on any error,
                                // the text 5 is used.
                                if (int.TryParse(sTemp, out iVal))
                                {
                                    BMR_Prop.Image_Retry = sTemp;
                                }
                                else
                                {
                                    BMR_Prop.Image_Retry = "5";
                                }
                            }
                            else
                            {
                                BMR_Prop.Image_Retry = "5";
                            }
                        }
                        catch
                        {
                            BMR_Prop.Image_Retry = "5";
                        }

                        //BMR - ForceVHDX - false, use config file vhdx - true - use BMR vhdx
                        try
                        {
                            // ForceVHDX is the text false unless the key holds true in any case,
                            // and it falls back to false on error.
                            BMR_Prop.Image_ForceVHDX = "false";
                            sTemp = cINI.IniReadValue("NGClient", "ForceVHDX");
                            if ((!string.IsNullOrEmpty(sTemp)) && sTemp.ToLower() == "true")
                            {
                                BMR_Prop.Image_ForceVHDX = "true";
                            }
                        }
                        catch
                        {
                            BMR_Prop.Image_ForceVHDX = "false";
                        }

                        //OverrideSPInsert - default - true
                        try
                        {
                            // OverrideSPInsert defaults to true and is turned off only by the text
                            // false. OverridePrep below works the other way round: false unless
                            // the text is true.
                            BackupSetUp_INI_Info.OverrideSPInsert = true;
                            sTemp = cINI.IniReadValue("NGClient", "OverrideSPInsert");
                            if ((!string.IsNullOrEmpty(sTemp)) && sTemp.ToLower() == "false")
                            {
                                BackupSetUp_INI_Info.OverrideSPInsert = false;
                            }
                        }
                        catch
                        {
                            BackupSetUp_INI_Info.OverrideSPInsert = true;
                        }

                        try
                        {
                            BackupSetUp_INI_Info.OverridePrep = false;
                            sTemp = cINI.IniReadValue("NGClient", "OverridePrep");
                            if ((!string.IsNullOrEmpty(sTemp)) && sTemp.ToLower() == "true")
                            {
                                BackupSetUp_INI_Info.OverridePrep = true;
                            }
                        }
                        catch
                        {
                            BackupSetUp_INI_Info.OverridePrep = false;
                        }

                        //MultiProcessor - default - true
                        try
                        {
                            // Only true or false, in any case, are recognised; other text or an
                            // error keeps the default true.
                            BackupSetUp_INI_Info.MultiProcessor = true;
                            sTemp = cINI.IniReadValue("NGClient", "MultiProcessor");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                if (sTemp.ToLower() == "false")
                                {
                                    BackupSetUp_INI_Info.MultiProcessor = false;
                                }
                                else if (sTemp.ToLower() == "true")
                                {
                                    BackupSetUp_INI_Info.MultiProcessor = true;
                                }
                            }
                        }
                        catch
                        {
                            BackupSetUp_INI_Info.MultiProcessor = true;
                        }

                        //Thread Count
                        if (BackupSetUp_INI_Info.MultiProcessor)
                        {
                            try
                            {
                                // ThreadCount is read only when MultiProcessor is true. A
                                // non-integer, an absent key or an error gives 2. When
                                // MultiProcessor is false, the earlier ThreadCount is kept.
                                BackupSetUp_INI_Info.ThreadCount = 2;
                                sTemp = cINI.IniReadValue("NGClient", "ThreadCount");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    int iThreadCount;
                                    if (Int32.TryParse(sTemp, out iThreadCount))
                                    {
                                        BackupSetUp_INI_Info.ThreadCount = iThreadCount;
                                    }
                                    else
                                    {
                                        BackupSetUp_INI_Info.ThreadCount = 2;
                                    }
                                }
                                else
                                {
                                    BackupSetUp_INI_Info.ThreadCount = 2;
                                }

                            }
                            catch
                            {
                                BackupSetUp_INI_Info.ThreadCount = 2;
                            }
                        }

                        // The clamps run whether or not MultiProcessor is set, so an earlier
                        // ThreadCount is also bounded: 250 becomes 100, and 0 or -3 becomes 2. The
                        // final range is 1 to 100.
                        if (BackupSetUp_INI_Info.ThreadCount > 100) //excessive number processor issue
                        {
                            BackupSetUp_INI_Info.ThreadCount = 100;
                        }
                        if (BackupSetUp_INI_Info.ThreadCount <= 0) //zero or negative number processor issue
                        {
                            BackupSetUp_INI_Info.ThreadCount = 2;
                        }

                        //OverrideDrateRel - default - true, false - will not use draterel service method
                        BackupSetUp_INI_Info.OverrideDrateRel = true;
                        // The default true is set outside the try, and only true or false text
                        // changes it; other text keeps true.
                        try
                        {
                            sTemp = cINI.IniReadValue("NGClient", "OverrideDrateRel");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                if (sTemp.ToLower() == "true")
                                {
                                    BackupSetUp_INI_Info.OverrideDrateRel = true;
                                }
                                else if (sTemp.ToLower() == "false")
                                {
                                    BackupSetUp_INI_Info.OverrideDrateRel = false;
                                }
                            }
                        }
                        catch
                        {
                        }

                        // On a 32-bit system the flag is forced off regardless of the INI, so the
                        // new-module branch is reached only on a 64-bit system with the flag still
                        // on.
                        if (BackupSetUp_INI_Info.OverrideDrateRel &&
                            !is64BitOperatingSystem)
                        {
                            log.WriteLog("DrateRel using old module because 32-bit", LOG0, SESSION_LOG, "S");
                            BackupSetUp_INI_Info.OverrideDrateRel = false;
                        }

                        if (BackupSetUp_INI_Info.OverrideDrateRel)
                        {
                            log.WriteLog("DrateRel Using New Module", LOG0, SESSION_LOG, "S");
                        }
                        else
                        {
                            log.WriteLog("DrateRel Using Old Module", LOG0, SESSION_LOG, "S");
                        }

                        try
                        {
                            // IsOneLocation gets no default here. The key changes it only for true
                            // or false; otherwise its earlier value stands.
                            sTemp = cINI.IniReadValue("NGClient", "OverrideIsOneLocation");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                if (sTemp.ToLower() == "false")
                                {
                                    BackupSetUp_INI_Info.IsOneLocation = false;
                                }
                                else if (sTemp.ToLower() == "true")
                                {
                                    BackupSetUp_INI_Info.IsOneLocation = true;
                                }
                            }
                        }
                        catch
                        {
                        }

                        //SQLProviderName
                        try
                        {
                            // SQLProviderName is replaced only by a non-empty value and is not
                            // reset, so an earlier value survives an absent key.
                            sTemp = cINI.IniReadValue("NGClient", "SQLProviderName");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.SQLProviderName = sTemp;
                            }
                        }
                        catch
                        {
                        }

                        //FilesNotToSnapshotName
                        try
                        {
                            // Both snapshot names are reset to their built-in text before the
                            // read, so an absent key restores the default rather than keeping an
                            // earlier value.
                            BackupSetUp_INI_Info.FilesNotToSnapshotName = "FilesNotToSnapshot";
                            sTemp = cINI.IniReadValue("NGClient", "FilesNotToSnapshotName");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.FilesNotToSnapshotName = sTemp;
                            }
                        }
                        catch
                        {
                        }

                        //OverrideFilesNotToSnapshotName
                        try
                        {
                            BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName = "OVERRIDE:FilesNotToSnapshot";
                            sTemp = cINI.IniReadValue("NGClient", "OverrideFilesNotToSnapshotName");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName = sTemp;
                            }
                        }
                        catch
                        {
                        }

                        //OverrideFilesNotToSnapshot
                        try
                        {
                            // OverrideFilesNotToSnapshot defaults to true, and only true or false
                            // text changes it.
                            BackupSetUp_INI_Info.OverrideFilesNotToSnapshot = true;
                            sTemp = cINI.IniReadValue("NGClient", "OverrideFilesNotToSnapshot");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                if (sTemp.ToLower() == "false")
                                {
                                    BackupSetUp_INI_Info.OverrideFilesNotToSnapshot = false;
                                }
                                else if (sTemp.ToLower() == "true")
                                {
                                    BackupSetUp_INI_Info.OverrideFilesNotToSnapshot = true;
                                }
                            }
                        }
                        catch
                        {
                        }

                        #region Reverse Split
                        /*******************
                        Start Reverse Split
                        *******************/
                        try
                        {
                            // bReverseSplit starts false. It is read from the INI only when
                            // OverrideSplit is already true; in that case it defaults to true, and
                            // the key can turn it off with false. OverrideSplit is not assigned in
                            // this method, so its value at call time decides.
                            bReverseSplit = false;

                            if (BackupSetUp_INI_Info.OverrideSplit == true)
                            {
                                bReverseSplit = true;
                                sTemp = cINI.IniReadValue("NGClient", "ReverseSplit");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    if (sTemp.ToLower() == "false")
                                    {
                                        bReverseSplit = false;
                                    }
                                    else if (sTemp.ToLower() == "true")
                                    {
                                        bReverseSplit = true;
                                    }
                                }
                            }

                            // When reverse split is still off and BackupSet_Info.BackupType is 4,
                            // it is forced on for the OP_FamilyIndex values ESENT_BACKUP,
                            // NATIVEMSSQL_BACKUP and NATIVEEXCH_BACKUP, whatever the INI said.
                            if ((bReverseSplit == false) && (BackupSet_Info.BackupType == 4))
                            {
                                if ((BackupSet_Info.PType == (int)OP_FamilyIndex.ESENT_BACKUP) ||
                                    (BackupSet_Info.PType == (int)OP_FamilyIndex.NATIVEMSSQL_BACKUP) || 
                                    (BackupSet_Info.PType == (int)OP_FamilyIndex.NATIVEEXCH_BACKUP))
                                {
                                    bReverseSplit = true;
                                }
                            }

                            #region VSSLIB

                            try
                            {
                                // VHDLocation and MaxFileSplitSize sit inside the reverse split
                                // try block, so an exception earlier in that block skips both.
                                // sVHDLocation has no default here and changes only for a
                                // non-empty value.
                                sTemp = cINI.IniReadValue("NGClient", "VHDLocation");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    sVHDLocation = sTemp;
                                }
                            }
                            catch
                            {
                            }

                            //Max File Split Size
                            try
                            {
                                sTemp = cINI.IniReadValue("NGClient", "MaxFileSplitSize");
                                if (!string.IsNullOrEmpty(sTemp))
                                {
                                    // The split size is given in megabytes and stored in bytes:
                                    // 2048 becomes 2,147,483,648. Zero or a negative value is kept
                                    // unscaled. Unlike MaxFileSizeLimit, it is not cleared first,
                                    // so non-numeric text keeps the earlier value.
                                    RKey.MaxFileSplitSize = Convert.ToInt64(sTemp);
                                    if (RKey.MaxFileSplitSize > 0)
                                    {
                                        RKey.MaxFileSplitSize = RKey.MaxFileSplitSize * 1024 * 1024;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                            #endregion
                        }
                        catch
                        {
                        }

                        try
                        {
                            // VSSWriterOptions is reset to empty on each call, so it holds only
                            // what the current INI file provides.
                            BackupSetUp_INI_Info.VSSWriterOptions = "";
                            sTemp = cINI.IniReadValue("NGClient", "VSSWriterOptions");
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                BackupSetUp_INI_Info.VSSWriterOptions = sTemp;
                            }
                        }
                        catch (Exception ex)
                        {
                        }


                        #endregion
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        //IO prob
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions outside the inner try reach here, for example from building the
                // path or from File.Exists. They are logged at LOG3 to the session log, and the
                // method returns normally with whatever defaults were already set.
                log.WriteLog("Error(get_BackupSetUpINI_Info) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Parses the string with SqlConnectionStringBuilder, replaces a non-empty password with
        /// five asterisks and returns the rebuilt string. The rebuilt form can differ in key
        /// spelling and order from the input. Text the builder rejects makes the method return an
        /// empty string instead of throwing, so no unmasked value is returned.
        /// </summary>
        private static string MaskConnectionString(string connectionString)
        {
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                if (!string.IsNullOrEmpty(builder.Password))
                {
                    builder.Password = "*****";
                }
                return builder.ConnectionString;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Advances a trailing-dot animation on the status label by one step per call, based on the
        /// label's current text. With NewStatusMessage set to Uploading, successive calls show
        /// Uploading., Uploading.., Uploading... and then Uploading again. The text Scanning in
        /// progress is replaced by the plain message, and any other text is left unchanged, so the
        /// cycle starts only once the label holds one of these forms.
        /// </summary>
        private void ShowStatus()
        {
            try
            {
                // The branches are tested in order, so if NewStatusMessage is itself Scanning in
                // progress, the first branch always matches and no dots are ever added.
                if (StatuslblBackup.Text == "Scanning in progress")
                {
                    UpdateToolStripStatus(NewStatusMessage);
                }
                else if (StatuslblBackup.Text == NewStatusMessage)
                {
                    UpdateToolStripStatus(NewStatusMessage + ".");
                }
                else if (StatuslblBackup.Text == NewStatusMessage + ".")
                {
                    UpdateToolStripStatus(NewStatusMessage + "..");
                }
                else if (StatuslblBackup.Text == NewStatusMessage + "..")
                {
                    UpdateToolStripStatus(NewStatusMessage + "...");
                }
                else if (StatuslblBackup.Text == NewStatusMessage + "...")
                {
                    UpdateToolStripStatus(NewStatusMessage);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception raised while reading or updating the label is logged at LOG0 to
                // the session log rather than rethrown.
                log.WriteLog("Excp(ShowStatus) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }

    }
}
