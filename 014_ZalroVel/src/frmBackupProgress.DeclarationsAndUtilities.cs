/*
 * Holds the backup progress form's settings and the helper routines that prepare, describe and
 * move backup files. Compress_File copies a catalog database into the temp folder and zips it with
 * the decrypted preference password. get_Escrow_Version picks the next escrow extension number
 * from the server's file list. get_RecoveryDisk_Info writes decrypted preference values to a
 * temporary INI, runs a helper executable from the same folder and then deletes the INI.
 * ServerTransfer_For_SendDB loads the shared objTransfer from the fields declared here and from
 * schedule and backup-set state; Send_Other_Locations and Send_GCloud_Locations copy a finished
 * file to disk mirrors or enabled cloud services, and get_BBCatalog_Info gathers catalog rows for
 * reverse split. Each method catches its own exceptions and logs them instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net.Cache;
using System.Windows.Forms;
using XceedZipLib;
using Microsoft.Win32;
using RBSysLibNet82;
using System.Net.NetworkInformation;
using Microsoft.VisualBasic;
using System.ServiceProcess;
using System.Threading;
using System.Linq;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region "Declarations"

        //DropBox
        public string Dropbox_AccessKey;
        /// <summary>
        /// These Dropbox values are copied onto the plugin's static fields on every Dropbox upload
        /// in Send_GCloud_Locations, so a change here takes effect on the next call.
        /// </summary>
        public string Dropbox_SecretKey;
        public string Dropbox_RedirectUri;
        public string Dropbox_RefreshToken;
        public string Dropbox_AccessToken;

        //AWS S3
        public string rbAWSRegionEndpoint;
        /// <summary>
        /// The S3 values are pushed to the plugin by Send_GCloud_Locations, together with
        /// FtpUsernName.
        /// </summary>
        public string rbAWSAccessKey;
        public string rbAWSSecretKey;
        public string rbAWSBucketName;
        public string FtpUsernName;

        // GDrive
        public string GoogleDriveJasonName;
        /// <summary>
        /// GoogleDriveRootFolderID is the parent under which a folder named after the extension is
        /// looked up or created.
        /// </summary>
        public string GoogleDriveRootFolderID;
        /// <summary>
        /// These three static retry values are handed unchanged to objTransfer in
        /// ServerTransfer_For_SendDB as FTPFileRetry, FTPFileRetryAfter and ST_IntegrityMaxRetry.
        /// </summary>
        private static int intFTPFileRetry;
        private static int intFTPFileRetryTimeout;

        private static int intIntegrityMaxRetry;

        /// <summary>
        /// Passed straight through to objTransfer.bOverrideTransfer.
        /// </summary>
        private bool bOverrideTransfer;

        /// <summary>
        /// While false, get_BBCatalog_Info returns at once without querying BBCatalog.
        /// </summary>
        bool bReverseSplit;

        string TempPath;


        bool IsC2D;
        bool IsServerBackup;
        bool IsLocalBackup;
        bool IsCloudBackup;

        /// <summary>
        /// Copied to objTransfer.CatalogTemp in ServerTransfer_For_SendDB.
        /// </summary>
        bool bCatalogTemp;

        /// <summary>
        /// ServerTransfer_For_SendDB sets this timer's interval to 1000 ms; if the timer is null at
        /// that point the assignment throws, the outer catch logs it and every later objTransfer
        /// assignment is skipped.
        /// </summary>
        private System.Windows.Forms.Timer tmrTransfer;

























        /// <summary>
        /// Plain value record of one backup schedule's settings; because it is a struct, assigning
        /// it copies every field, so editing a copy leaves the original unchanged.
        /// </summary>
        public struct Schedule
        {
            public int BackupSchedID_PK;
            public int SchedFrequency;
            public int Day;
            public string ActivityRan;
            public string DateRan;
            public string RanT;
            public string ReRunLimit;
            public int Level;
            public int ULimitType;
            public int PurgeType;
            public int PurgeSkip;
            public int PurgeFileCnt;
            public int PurgeDays;
            public string EnableTransfer;
            public int EmailType;
            public int ServerChoice;
            public int FileSelection;
            public string OverrideReason;
            public int MediaID;
            public int BMRMediaID;
            public int NASCount;
            public int NumberOfCopies;
            public int UnitOfTime;
            public int BackupSet;
            public string ConvertVHDX;
            public int Encryption;
            public int UseCompression;
            public string BMREncryption;
            public string BMRUseCompression;
            public int BMRCompressionLevel;
            public string NASPath;
            public int Shutdown;
            public string SchedName;
            public string SchedDescription;
            public int Retention;
            public string RetentionFolder;
            public string RetentionSubFolder;
            public int Export;
            public bool ExportEmail;
            public bool ExportBMP;
            public bool ExportEscrow;
            public string Fx;
            public int AutoRetention;
            public string BPThrottle;
            public int Bandwidth;
            public int ConsecPurge;
            public int PurgeConsecDays;
            public int BackupType;
            public int TimeForFilTrans;
            public int TimeForFilTransType;
            public int RetryTimes;
            public int RetryInterval;
            public string GlobalSettings;
            public double Compression;
            public bool AmazonS3;
            public bool GoogleDrive;
            public bool Dropbox;
            public bool bServer;
            public bool bLocalMirror;
            public bool bCloudService;
            public bool bCopy2Disk;
            public int SpeedThrottle;
            public bool SpeedThrottleSpecified;
            public int SchedDescriptionType;
            public string SchedDescriptionText;
            public int PatchMode;
            // members the pieces read and write that the struct lacked
            public string BackupLocation;
            public string CloudBackupLocation;
            public string CloudServices_Path;
            public string Copy2Disk_Path;
            public string LocalMirror_Path;
            public string CntCTD;
            public int CompressionLevel;
            public int EncryptMethod;
            public int S3ID;
            public int GDID;
            public int ODID;
            public int DBXID;
            public bool OneDrive;
            public int PatchNumber;
            public int PatchThreshold;
            public long SizeLimitSessionQuota;
            public int StoreMethod;
            public int WinLogShut;
            public int Window;
            public int BackupWindow;
            public bool isKLV;

        }

        /// <summary>
        /// File names joined to DBConn.DB_Path by get_RecoveryDisk_Info: the INI is created there
        /// and filled, and the executable is run from the same folder.
        /// </summary>
        static string ini_RECOVERY_DISK;
        static string exe_RECOVERY_DISK;

        /// <summary>
        /// Verification defaults copied into objTransfer's ST_VerifyEach, ST_VerifyBaseFileinServer
        /// and ST_VerifyFileinServer; only the base-file check starts enabled.
        /// </summary>
        static bool bVerifyEach = false;
        static bool bVerifyBaseFileinServer = true;
        static bool bVerifyFileinServer = false;

        /// <summary>
        /// Forwarded as objTransfer.ST_EnableTrace.
        /// </summary>
        static bool bTraceLog;

        /// <summary>
        /// While true, ServerTransfer_For_SendDB sets objTransfer.ST_FileExt to "1"; otherwise to
        /// an empty string.
        /// </summary>
        static bool bNewExt = true;


        /// <summary>
        /// Compress_File reads its source file from this folder, and ServerTransfer_For_SendDB
        /// passes it on as ST_DRATEREL_TEMPPATH.
        /// </summary>
        static string DRATEREL_TEMPPATH;

        /// <summary>
        /// Both are overwritten with the same DBConn.ConnectionString each time
        /// ServerTransfer_For_SendDB runs.
        /// </summary>
        static string sConnString_AccessDB;
        static string sConnString_SQLDB;

        #endregion

        #region "Utility Functions"

        #region "--- Commpess_File  ---"
        /// <summary>
        /// Returns true only when the zip call succeeds and the zip file then exists on disk; any
        /// exception or zip error yields false. The source is first copied into
        /// Preferences.TempPath (as backup.mdb when DB_Type is 0, otherwise under its own name),
        /// and that copy, not the source, is what gets zipped.
        /// </summary>
        private bool Compress_File(string sZipName, string sSourceFile)
        {
            bool rCode = false;
            try
            {
                log.WriteLog("Calling Compress_File()...", LOG3, SESSION_LOG, "SC");
                // Both names are made absolute here: the zip goes in Preferences.TempPath and the
                // source is read from DRATEREL_TEMPPATH.
                sZipName = AppendBS(Preferences.TempPath) + sZipName;
                string sEncPW;
                xcdError result;
                
                // The archive password is the decrypted Preferences.EncryptPW; the log line
                // further down writes asterisks in its place.
                sEncPW = objTransfer.DecryptString(Preferences.EncryptPW);

                sSourceFile = AppendBS(DRATEREL_TEMPPATH) + sSourceFile;
                log.WriteLog("CF-1-" + sSourceFile, LOG3, SESSION_LOG, "SC");
                string sDBPath = "";
                if (DBConn.DB_Type == 0)
                {
                    sDBPath = AppendBS(Preferences.TempPath) + "backup.mdb";
                }
                else
                {
                    sDBPath = AppendBS(Preferences.TempPath) + Path.GetFileName(sSourceFile);
                }

                // A missing source is only logged; the method still goes on to build the archive
                // from whatever file sDBPath names at that point.
                if (File.Exists(sSourceFile))
                {
                    File.Copy(sSourceFile, sDBPath, true);
                }
                else
                {
                    log.WriteLog("File not exists - " + sSourceFile, LOG3, SESSION_LOG, "SC");
                }

                log.WriteLog("CF-2-" + sDBPath, LOG3, SESSION_LOG, "SC");
                // PreservePaths off stores the copy without its folder path, and
                // BackgroundProcessing off keeps Zip() synchronous, so the result checked below is
                // final.
                XceedZip zipObject = new XceedZip();
                zipObject.License("XXXXX-XXXXX-XXXXX-XXXX");
                zipObject.CompressionLevel = xcdCompressionLevel.xclMedium;
                zipObject.PreservePaths = false;
                zipObject.UseTempFile = false;
                zipObject.BackgroundProcessing = false;
                zipObject.ZipOpenedFiles = false;
                // Clearing both lists before AddFilesToProcess leaves sDBPath as the only file to
                // be archived.
                zipObject.FilesToProcess = "";
                zipObject.FilesToExclude = "";

                log.WriteLog("CF-3-" + sZipName, LOG3, SESSION_LOG, "SC");
                zipObject.AddFilesToProcess(sDBPath); //add a file
                zipObject.ZipFilename = sZipName;
                zipObject.EncryptionPassword = sEncPW;
                log.WriteLog("CF-4-********", LOG3, SESSION_LOG, "SC");
                // Anything other than xerSuccess is turned into readable text with
                // GetErrorDescription and logged to the backup log.
                result = zipObject.Zip(); //do the rest		
                if (result == xcdError.xerSuccess)
                {
                    log.WriteLog("CF-5", LOG3, SESSION_LOG, "SC");
                    // A success code alone is not enough: rCode becomes true only if the archive
                    // file is actually present.
                    if (!File.Exists(sZipName))
                    {
                        log.WriteLog("Compress_File Completed, but the Resulting Zip File was not created.", LOG0, BACKUP_LOG, "S");
                    }
                    else
                    {
                        rCode = true;
                        // The temp copy is removed only on full success; after a failure it stays
                        // in Preferences.TempPath.
                        if (File.Exists(sDBPath))
                        {
                            File.Delete(sDBPath);
                        }
                        log.WriteLog("Compress_File Completed.", LOG0, SESSION_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("Excp(Compress_File) - " + zipObject.GetErrorDescription(xcdValueType.xvtError, Convert.ToInt32(result)).ToString(), LOG0, BACKUP_LOG, "S");
                }
            }
            catch (System.Exception ex)
            {
                log.WriteLog("Excp(Compress_File) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
            return rCode;
        }
        #endregion

        #region "--- get_Escrow_Version  ---"

        /// <summary>
        /// Builds the next escrow extension number from server file names ending in ".x" plus
        /// digits: the highest number found plus one. For files named a.x03 and b.x07 the result is
        /// "08"; with no files it is "01"; any exception returns an empty string.
        /// </summary>
        private string get_Escrow_Version()
        {
            string rCode = "";
            try
            {
                log.WriteLog("Calling get_Escrow_Version(NG)...", LOG3, SESSION_LOG, "SC");
                

                List<VelreVel.Files_List> lstFiles = objTransfer.Escrow_GetServerFiles();
                log.WriteLog("Files Count - " + lstFiles.Count, LOG0, SESSION_LOG, "SC");

                if (lstFiles.Count > 0)
                {
                    int LastVer = 0;
                    int ExtNo = 0;
                    foreach (VelreVel.Files_List Item in lstFiles)
                    {
                        string Ext = Item.Filename;
                        string EscrowExt = "";
                        log.WriteLog("Escrow files in server - " + Item.Filename, LOG0, SESSION_LOG, "SC");
                        // LastIndexOf takes the final ".x", so a name like data.x1.x05 yields
                        // "05"; a name with no ".x" makes Substring throw on index -1, which is
                        // swallowed here and leaves EscrowExt empty.
                        try
                        {
                            Ext = Ext.Substring(Ext.LastIndexOf(".x"));
                            EscrowExt = Ext.Replace(".x", "");
                        }
                        catch
                        { }

                        // An empty or non-numeric suffix, or one above 32767, makes
                        // Convert.ToInt16 throw; the outer catch then logs it and the method
                        // returns an empty string instead of a version.
                        ExtNo = Convert.ToInt16(EscrowExt);
                        if (ExtNo > LastVer)
                        {
                            LastVer = ExtNo;
                        }
                    }

                    LastVer += 1;
                    rCode = LastVer.ToString();
                    // Only single-digit results get a leading zero: 9 becomes "09", 10 stays "10"
                    // and 100 stays "100".
                    if (rCode.Length == 1)
                    {
                        rCode = "0" + LastVer.ToString();
                    }
                }
                else
                {
                    rCode = "01";
                }
            }
            catch (System.Exception ex)
            {
                log.WriteLog("Excp(get_Escrow_Version) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
            return rCode;
        }

        #endregion

        #region "--- get_RecoveryDisk_Info  ---"
        /// <summary>
        /// Reads the first Preferences row, decrypts its server and encryption fields into locals
        /// and writes them to a temporary INI in DBConn.DB_Path under section CreateRecoveryDSK. It
        /// then runs the recovery-disk executable from the same folder in a hidden window, waits
        /// for it and deletes the INI in a finally block. A null or empty Preferences result does
        /// nothing.
        /// </summary>
        private void get_RecoveryDisk_Info()
        {
            DataTable objDT = new DataTable();
            try
            {
                log.WriteLog("Calling get_RecoveryDisk_Info()...", LOG0, SESSION_LOG, "SC");
                string sINIPath = AppendBS(DBConn.DB_Path) + ini_RECOVERY_DISK;
                objDT = RBScanningDAL.get_Data("SELECT * FROM Preferences", "Preferences");
                if(objDT !=null)
                {
                    log.WriteLog("Preference Count - " + objDT.Rows.Count, LOG0, SESSION_LOG, "SC");
                    if (objDT.Rows.Count > 0)
                    {
                        // objTransfer is created on demand here because DecryptString and
                        // Reg_String2Hex below are called on it.
                        if(objTransfer==null)
                        {
                            log.WriteLog("objTransfer : null", LOG0, SESSION_LOG, "");
                            objTransfer = new VelreVel.TransferLibrary();
                        }
                        string sTemp = ""; string sServerURL = ""; string sFTPPort = ""; string sFTPLogin = ""; string sFTPPassword = ""; string sAuthentication = ""; string sHowHeard = ""; string sEncryptMethod = ""; string sEncryptPW = ""; string sHexKey = "";
                        // Each decrypt sits in its own try: a value that fails to decrypt, or
                        // decrypts to empty, leaves its local as an empty string, and that empty
                        // string is still written to the INI.
                        try
                        {
                            sTemp = objTransfer.DecryptString(objDT.Rows[0]["ServerURL"].ToString());
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                sServerURL = sTemp;
                            }
                        }
                        catch { }
                        // FTPPort, HowHeard and EncryptMethod are used as read, without
                        // decryption.
                        sFTPPort = objDT.Rows[0]["FTPPort"].ToString();
                        try
                        {
                            sTemp = objTransfer.DecryptString(objDT.Rows[0]["FTPLogin"].ToString());
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                sFTPLogin = sTemp;
                            }
                        }
                        catch { }
                        try
                        {
                            sTemp = objTransfer.DecryptString(objDT.Rows[0]["FTPPassword"].ToString());
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                sFTPPassword = sTemp;
                            }
                        }
                        catch { }
                        try
                        {
                            sTemp = objTransfer.DecryptString(objDT.Rows[0]["Authentication"].ToString());
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                sAuthentication = sTemp;
                            }
                        }
                        catch { }
                        sHowHeard = objDT.Rows[0]["HowHeard"].ToString();
                        sEncryptMethod = objDT.Rows[0]["EncryptMethod"].ToString();
                        try
                        {
                            sTemp = objTransfer.DecryptString(objDT.Rows[0]["EncryptPW"].ToString());
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                sEncryptPW = sTemp;
                            }
                        }
                        catch { }
                        // The hex key is derived from the already decrypted sEncryptPW, so it
                        // depends on the decryption step above; a failure here leaves sHexKey
                        // empty.
                        try
                        {
                            sTemp = objTransfer.Reg_String2Hex(sEncryptPW);
                            if (!string.IsNullOrEmpty(sTemp))
                            {
                                sHexKey = sTemp;
                            }
                        }
                        catch { }

                        // File.Create returns an open stream; closing it at once releases the
                        // handle so INIFile can write to the file.
                        if (!(File.Exists(sINIPath)))
                        {
                            File.Create(sINIPath).Close();
                        }

                        if(File.Exists(sINIPath))
                        {
                            log.WriteLog("Updating ini file - " + sINIPath, LOG0, SESSION_LOG, "SC");
                            // The finally deletes the INI after the executable exits or after any
                            // failure in between, so this method does not leave the file behind.
                            try
                            {
                                INIFile clsINI;
                                clsINI = new INIFile(sINIPath);
                                clsINI.IniWriteValue("CreateRecoveryDSK", "UserName", sFTPLogin);
                                clsINI.IniWriteValue("CreateRecoveryDSK", "Password", sFTPPassword);
                                clsINI.IniWriteValue("CreateRecoveryDSK", "AccountGroup", sAuthentication);
                                clsINI.IniWriteValue("CreateRecoveryDSK", "BackupServer", sServerURL);
                                clsINI.IniWriteValue("CreateRecoveryDSK", "Port Number", sFTPPort);
                                // An empty or non-numeric EncryptMethod makes Convert.ToInt16 throw.
                                // The rest is then skipped, the INI is still deleted and the
                                // executable never runs.
                                clsINI.IniWriteValue("CreateRecoveryDSK", "Encryption Method", get_EncryptMethod_Text(Convert.ToInt16(sEncryptMethod)));
                                clsINI.IniWriteValue("CreateRecoveryDSK", "txtEncryptPW", sEncryptPW);
                                clsINI.IniWriteValue("CreateRecoveryDSK", "Encryption Key (HEX)", sHexKey);
                                clsINI.IniWriteValue("CreateRecoveryDSK", "Date & Time", System.DateTime.Now.ToString());
                                // gSwitch records Switch(20, sHowHeard), which inspects the 20th
                                // character of the HowHeard preference; iKeyGen is written as the
                                // fixed text "110".
                                clsINI.IniWriteValue("CreateRecoveryDSK", "gbKeyEscrowEnabled", RKey.gCreateRecovery.ToString());
                                clsINI.IniWriteValue("CreateRecoveryDSK", "gSwitch", Switch(20, sHowHeard).ToString());
                                clsINI.IniWriteValue("CreateRecoveryDSK", "iKeyGen", "110");
                                string sEXEPath = AppendBS(DBConn.DB_Path) + exe_RECOVERY_DISK;
                                if (File.Exists(sEXEPath))
                                {
                                    try
                                    {
                                        // The executable receives its own full path as its
                                        // argument line; sEXEPath cannot be null here because it
                                        // was built by concatenation.
                                        string sArgument = sEXEPath ?? "";
                                        log.WriteLog("Executing exe - " + sEXEPath, LOG0, SESSION_LOG, "SC");
                                        Process objProcess = new System.Diagnostics.Process
                                        {
                                            EnableRaisingEvents = false,
                                            StartInfo =
                                            {
                                                WindowStyle=ProcessWindowStyle.Hidden,
                                                FileName=sEXEPath,
                                                Arguments=sArgument
                                            }
                                        };
                                        objProcess.Start();
                                        // WaitForExit blocks the calling thread until the
                                        // executable ends, which keeps the INI on disk for the
                                        // executable's whole run before the finally removes it.
                                        objProcess.WaitForExit();
                                        objProcess.Close();
                                    }
                                    catch (System.Exception ex)
                                    {
                                        log.WriteLog("Excp " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
                                    }
                                }
                                else
                                {
                                    log.WriteLog("File not exists - " + sEXEPath, LOG0, SESSION_LOG, "SC");
                                }
                            }
                            finally
                            {
                                //delete ini file
                                if (File.Exists(sINIPath))
                                {
                                    File.Delete(sINIPath);
                                }
                            }
                        }
                        else
                        {
                            log.WriteLog("File not exists - " + sINIPath, LOG0, SESSION_LOG, "SC");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.WriteLog("Excp(get_RecoveryDisk_Info) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
        }
        #endregion

        #region "--- Switch  ---"
        /// <summary>
        /// Reads one flag character at 1-based position Index of sHowHeard and maps it to a bool.
        /// Without the OverrideLocks registry value, a normal check passes on "1" or "2" and a
        /// purchase check on "2" or no character; with the override set, both kinds pass only on
        /// "2" or no character. Example: a 20th character of "1" is true for a normal check without
        /// the override and false in every other mode.
        /// </summary>
        public bool Switch(int Index, string sHowHeard, bool IsPurchased = false)
        {
            bool rCode = false;
            string sStoredValue = "";
            try
            {
                bool OverrideLock = false;

                // The registry lookup falls back to "False", and the comparison uses ToUpper, so
                // only a stored "true" in any casing turns the override on.
                sTemp = GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "OverrideLocks", "False");
                if (sTemp.ToUpper() == "TRUE")
                {
                    OverrideLock = true;
                }

                if (OverrideLock == false)
                {
                    // A string shorter than Index gives an empty sStoredValue, which counts as a
                    // pass in purchase mode and under the override but as a fail in a normal
                    // check.
                    sStoredValue = Mid(sHowHeard, Index, 1);
                    if (IsPurchased)
                    {
                        if (sStoredValue == "2" || sStoredValue == "")
                        {
                            rCode = true;
                        }
                        else
                        {
                            rCode = false;
                        }
                    }
                    else
                    {
                        if (sStoredValue == "1" || sStoredValue == "2")
                        {
                            rCode = true;
                        }
                        else
                        {
                            rCode = false;
                        }
                    }
                }
                else
                {
                    sStoredValue = Mid(sHowHeard, Index, 1);

                    if (sStoredValue == "2" || sStoredValue == "")
                    {
                        rCode = true;
                    }
                    else
                    {
                        rCode = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from the registry read, leaves the result false.
                log.WriteLog("Excp(Switch) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
            return rCode;
        }
        #endregion

        #region "--- Mid  ---"
        /// <summary>
        /// Wraps Visual Basic's Strings.Mid, which counts from 1: Mid("ABCDE", 2, 3) returns "BCD",
        /// and a start past the end returns an empty string. Null or empty input returns an empty
        /// string without calling it, and a start below 1 or a negative length throws inside, is
        /// logged and also yields an empty string.
        /// </summary>
        public string Mid(string param, int startIndex, int length)
        {
            string rCode = "";
            try
            {
                if(!string.IsNullOrEmpty(param))
                {
                    rCode = Strings.Mid(param, startIndex, length);
                }
            }
            catch (System.Exception ex)
            {
                log.WriteLog("Excp(Mid()) - Ex : " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
                // param is known to be non-empty here, since a null or empty param never reaches
                // the call that can throw.
                log.WriteLog("Mid() => param : " + param.ToString(), LOG0, SESSION_LOG, "");
                log.WriteLog("Mid() => startIndex : " + startIndex.ToString(), LOG0, SESSION_LOG, "");
                log.WriteLog("Mid() => length : " + length.ToString(), LOG0, SESSION_LOG, "");
            }
            return rCode;
        }
        #endregion

        #region "--- get_EncryptMethod_Text  ---"
        /// <summary>
        /// Maps the stored encryption method number to its display name for the INI; 1 and any
        /// value outside 0 and 2 to 7 give an empty string.
        /// </summary>
        private string get_EncryptMethod_Text(int iEncMethod)
        {
            string sReturn = "";
            switch (iEncMethod)
            {
                case 0:
                    sReturn = "DES (8.2 Compatible)";
                    break;
                case 2:
                    sReturn = "DES (8.3 Standard)";
                    break;
                case 3:
                    sReturn = "TDES (Triple-DES)";
                    break;
                case 4:
                    sReturn = "Blowfish (Variable-Key)";
                    break;
                case 5:
                    sReturn = "AES 128-bit";
                    break;
                case 6:
                    sReturn = "AES 192-bit";
                    break;
                case 7:
                    sReturn = "AES 256-bit (Most Secure but slowest)";
                    break;
            }
            return sReturn;
        }
        #endregion

        #region "--- ServerTransfer_For_SendDB  ---"
        /// <summary>
        /// Copies everything the transfer library needs onto the shared objTransfer: set and folder
        /// identifiers, database and temp locations, destination flags from Sch_Prop, SQL
        /// credentials for DB_Type 1, the decrypted server login from the cached FTP details,
        /// throttle, timeout, verification and retry options, and log settings. It only assigns
        /// properties and starts no transfer. An exception part way through is logged and leaves
        /// the properties after that point at their earlier values.
        /// </summary>
        private void ServerTransfer_For_SendDB()
        {
            try
            {
                log.WriteLog("DB=> ServerTransfer_For_SendDB Start => ", LOG3, SESSION_LOG, "S");

                if (objTransfer == null)
                {
                    log.WriteLog("objTransfer : null", LOG0, SESSION_LOG, "");
                    objTransfer = new VelreVel.TransferLibrary();
                }

                if (objTransfer.ST_TransferStatus != "Disconnected")
                {
                    if (objTransfer.ST_ServerStatus.ToLower() == "connecting to server...")
                    {
                        
                    }
                }
                
                tmrTransfer.Interval = 1000;

                // Slashes are removed from the next extension before it becomes the subfolder
                // name, so "/x05" becomes "x05"; a null extension leaves SubFolder unchanged.
                if (BackupSet_Info.Next_Extension != null)
                {
                    objTransfer.SubFolder = BackupSet_Info.Next_Extension.Replace("/", "");
                }

                objTransfer.DBType = DBConn.DB_Type;

                objTransfer.SetID = BackupSet_Info.SetNameID;

                // The catalog is named backup.mdb under gsClientPath, the same name Compress_File
                // gives its copy when DB_Type is 0.
                objTransfer.MDBPath = AppendBS(gsClientPath);

                objTransfer.MDBName = "backup.mdb";

                objTransfer.SR_TempDBLocation = AppendBS(DBConn.DB_Path) + AppendBS(sTrans_DB_Folder);

                objTransfer.SR_TempDBName = sT_TempDBName;

                objTransfer.ST_DBTempConnString = DBConn.ConnString_DBTemp;

                objTransfer.IsC2D = Sch_Prop.bCopy2Disk;

                objTransfer.sC2DPath = sC2DPath;

                objTransfer.IsCloudBackup = Sch_Prop.bCloudService;

                objTransfer.sCloudPath = sCloudPath;

                objTransfer.IsLocalBackup = Sch_Prop.bLocalMirror;

                objTransfer.sLocalPath = sLocalPath;

                objTransfer.IsServerBackup = Sch_Prop.bServer;

                objTransfer.CatalogTemp = bCatalogTemp;

                // SQL credentials are set only for DB_Type 1; for other types objTransfer keeps
                // whatever SQL values it already holds.
                if (DBConn.DB_Type == 1)
                {
                    objTransfer.SQLServerName = gsSQLServerName;
                    objTransfer.SQLDBName = gsSQLDBName;
                    objTransfer.SQLUserName = gsSQLUserName;
                    objTransfer.SQLPassword = gsSQLPassword;
                }

                // objFTPDetails is fetched once and reused on later calls; when it is null or has
                // no rows, the server URL, port and login keep whatever objTransfer already had.
                if (objFTPDetails == null)
                {
                    objFTPDetails = objTransfer.GetFTPDetails();
                }

                if (objFTPDetails != null)
                {
                    if (objFTPDetails.Rows.Count > 0)
                    {
                        objTransfer.serverURL = objTransfer.DecryptString(objFTPDetails.Rows[0]["ServerURL"].ToString());
                        objTransfer.ServerPort = objFTPDetails.Rows[0]["FTPPort"].ToString();
                        objTransfer.Username = objTransfer.DecryptString(objFTPDetails.Rows[0]["FTPLogin"].ToString());
                        objTransfer.Password = objTransfer.DecryptString(objFTPDetails.Rows[0]["FTPPassword"].ToString());
                        objTransfer.AccountGroup = objTransfer.DecryptString(objFTPDetails.Rows[0]["Authentication"].ToString());
                        // gsTemPath is the FTP details' TempPath with a Cache folder appended,
                        // while the two objTransfer temp paths below come from
                        // Preferences.TempPath instead.
                        gsTemPath = AppendBS(objFTPDetails.Rows[0]["TempPath"].ToString()) + "Cache\\";
                    }
                }

                log.WriteLog("DB=> serverURL    => " + objTransfer.serverURL, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> ServerPort   => " + objTransfer.ServerPort, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Username     => " + objTransfer.Username, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> Password     => ********", LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> AccountGroup => " + objTransfer.AccountGroup, LOG3, SESSION_LOG, "S");

                objTransfer.IsRestore = true;

                // Convert.ToInt32 on gsLevel here and on sTimeout below throws on non-numeric
                // text; the outer catch then logs it and every later property stays unset.
                objTransfer.LogLevel = Convert.ToInt32(gsLevel);

                objTransfer.Version = RKey.SVERSION.ToString();

                objTransfer.TempPathLocation = AppendBS(Preferences.TempPath) + "Cache\\";

                objTransfer.SR_TemPath = AppendBS(Preferences.TempPath) + "Cache\\";

                // ST_PrepStatus "2" is the only value that marks preparation as completed.
                if (ST_PrepStatus == "2")
                {
                    objTransfer.isPrepCompleted = true;
                }
                else
                {
                    objTransfer.isPrepCompleted = false;
                }

                objTransfer.FTPQueueLimit = RKey.QueueLimit;

                // BackupType 2 is treated as differential; every other type is not.
                if (BackupSet_Info.BackupType == 2)
                {
                    objTransfer.ST_IsDifferential = true;
                }
                else
                {
                    objTransfer.ST_IsDifferential = false;
                }

                objTransfer.Timeout = Convert.ToInt32(sTimeout);

                // Throttle is capped at 8388608: a value of 10000000 becomes 8388608, 500000 stays
                // 500000, and text that is not an integer falls back to the cap through this inner
                // catch.
                try
                {
                    if (Convert.ToInt32(sThrottle) > 8388608)
                    {
                        objTransfer.Throttle = 8388608;
                    }
                    else
                    {
                        objTransfer.Throttle = Convert.ToInt32(sThrottle);
                    }
                }
                catch (System.Exception)
                {
                    objTransfer.Throttle = 8388608;
                }

                objTransfer.bUsePassive = this.UsePassive;

                sConnString_AccessDB = DBConn.ConnectionString;
                sConnString_SQLDB = DBConn.ConnectionString;
                objTransfer.ST_LoginRcdID = Convert.ToString(sLoginRcdID);

                objTransfer.ST_AltSerialNo = Convert.ToString(sAltSerialNo);

                // sOverrideHS turns the override on only when it reads "true" after trimming, in
                // any casing; null, empty or anything else gives false.
                if (string.IsNullOrEmpty(sOverrideHS))
                {
                    objTransfer.bOverrideHS = false;
                }
                else
                {
                    if (sOverrideHS.ToLower().Trim() == "true")
                    {
                        objTransfer.bOverrideHS = true;
                    }
                    else
                    {
                        objTransfer.bOverrideHS = false;
                    }
                }

                // BackupType 4 marks a draterel, and FileSelection 0 selects archive-bit mode.
                objTransfer.ST_DrateRel = (BackupSet_Info.BackupType == 4) ? true : false;
                objTransfer.ST_ArchieveBit = Sch_Prop.FileSelection == 0 ? true : false;
                objTransfer.ST_PatchMode = Sch_Prop.PatchMode;
                objTransfer.ST_VerifyEach = bVerifyEach;
                objTransfer.ST_VerifyBaseFileinServer = bVerifyBaseFileinServer;
                objTransfer.ST_VerifyFileinServer = bVerifyFileinServer;
                objTransfer.ST_LOGFolder = RKey.LOGFolder;
                objTransfer.FTPFileRetry = intFTPFileRetry;
                objTransfer.ST_EnableTrace = bTraceLog;
                objTransfer.bOverrideTransfer = bOverrideTransfer;
                objTransfer.FTPFileRetryAfter = intFTPFileRetryTimeout;
                objTransfer.ST_IntegrityMaxRetry = intIntegrityMaxRetry;
                objTransfer.sCulturePath = strCultureLoc;
                objTransfer.sCulture = RKey.strCulture;

                if (bNewExt == true)
                {
                    objTransfer.ST_FileExt = "1";
                }
                else
                {
                    objTransfer.ST_FileExt = "";
                }

                objTransfer.ST_DRATEREL_TEMPPATH = DRATEREL_TEMPPATH;
                // BackupLogPath is set only when a path is known, so an empty log path leaves the
                // previous value in place.
                if (!string.IsNullOrEmpty(LogWriter.BACKUP_LOG_PATH))
                {
                    objTransfer.BackupLogPath = LogWriter.BACKUP_LOG_PATH;
                }

                objTransfer.IsSPInsert = BackupSetUp_INI_Info.OverrideSPInsert;
                objTransfer.ST_LogSize = RKey.LOG_SIZE;
                objTransfer.ST_ProductName = RKey.ProductName.ToString().Trim();
                objTransfer.ST_OverrideNGTransfer = DBConn.OverrideNGTransfer;
                objTransfer.ST_OverrideNGTransfer = DBConn.OverrideNGTransfer;
                objTransfer.bTransferwithOldClient = DBConn.IsTransferwithOldClient;
                objTransfer.IsRestore = true;
                
            }
            catch (System.Exception ex)
            {
                log.WriteLog("DB=> Excp(ServerTransfer_For_SendDB) => " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
                log.WriteLog("Excp(ServerTransfer()). Err --- " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
        }
        #endregion

        #region "--- Send_Other_Locations  ---"
        /// <summary>
        /// Copies sFile into a subfolder named sExt under sPath, overwriting a file of the same
        /// name there. The subfolder is created on demand, but only when sPath already exists; a
        /// missing base path is logged and nothing is copied.
        /// </summary>
        private void Send_Other_Locations(string sPath, string sExt, string sFile)
        {
            try
            {
                string sDestPath = AppendBS(sPath) + sExt;
                if (Directory.Exists(sPath))
                {
                    if (!(Directory.Exists(sDestPath)))
                    {
                        Directory.CreateDirectory(sDestPath);
                    }

                    if (Directory.Exists(sDestPath))
                    {
                        // The destination keeps sFile's own file name.
                        sDestPath = AppendBS(sDestPath) + Path.GetFileName(sFile);
                        File.Copy(sFile, sDestPath, true);
                        log.WriteLog("File transferred successfully - " + sDestPath, LOG0, SESSION_LOG, "SC");
                    }
                    else
                    {
                        log.WriteLog("Unable to create directory - " + sDestPath, LOG0, SESSION_LOG, "SC");
                    }
                }
                else
                {
                    log.WriteLog("Destination path not exists - " + sPath, LOG0, SESSION_LOG, "SC");
                }

            }
            catch (System.Exception ex)
            {
                log.WriteLog("Excp(Send_Other_Locations) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "SC");
            }
        }
        #endregion

        #region "--- Send_GCloud_Locations  ---"
        /// <summary>
        /// Uploads one finished file to each cloud service enabled in Sch_Prop, in the order S3,
        /// Google Drive, Dropbox, after pointing the plugin's static log settings at the session
        /// log. Failures reported by a service are only logged; an exception from S3 or Google
        /// Drive ends the method through the outer catch, so services later in the order are not
        /// tried.
        /// </summary>
        private void Send_GCloud_Locations(string sPath, string sExt, string sFile, string sOrigname)
        {
            try
            {
                log.WriteLog("DB=> CALLING Send_GCloud_Locations() => " + sOrigname, LOG3, SESSION_LOG, "S");

                string sDestPath = AppendBS(sPath) + sExt;

                velreVelPlugins.velreVelPlugin.LogLevel = RKey.LOG_LEVEL;
                velreVelPlugins.velreVelPlugin.LogSize = RKey.LOG_SIZE;
                velreVelPlugins.velreVelPlugin.BackupLog = LogWriter.SESSION_LOG_PATH;
                velreVelPlugins.velreVelPlugin.DebugLog = LogWriter.SESSION_LOG_PATH;
                velreVelPlugins.velreVelPlugin.SessionLog = LogWriter.SESSION_LOG_PATH;

                string sFileName = Path.GetFileName(sFile);
                log.WriteLog("DB=> sOrigname  => " + sOrigname, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> sFile      => " + sFileName, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> sPath      => " + sPath, LOG3, SESSION_LOG, "S");
                log.WriteLog("DB=> sExt       => " + sExt, LOG3, SESSION_LOG, "S");

                if (Sch_Prop.AmazonS3)
                {
                    // Credentials are copied only when the plugin has none yet, so values already
                    // set on the plugin stay in force and later edits to this form's fields are
                    // not copied again.
                    if (string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.rbAWSAccessKey))
                    {
                        velreVelPlugins.velreVelPlugin.rbAWSAccessKey = this.rbAWSAccessKey;
                        velreVelPlugins.velreVelPlugin.rbAWSSecretKey = this.rbAWSSecretKey;
                        velreVelPlugins.velreVelPlugin.rbAWSBucketName = this.rbAWSBucketName;
                        velreVelPlugins.velreVelPlugin.rbAWSRegionEndpoint = this.rbAWSRegionEndpoint;
                        velreVelPlugins.velreVelPlugin.FtpUsernName = this.FtpUsernName;
                    }

                    log.WriteLog("DB=> CALLING TransferUtilityUploadFileToAwsS3()...", LOG3, SESSION_LOG, "S");
                    // The S3 call gets the bare file name plus sPath, the sExt folder and
                    // sOrigname; its bool result decides only which line is logged.
                    if (objAWS3.TransferUtilityUploadFileToAwsS3TestConnection(
                        sFileName,
                        sPath,
                        sExt,
                        sOrigname))
                    {
                        log.WriteLog("DB=> UPLOADED(S3) " + sFile, LOG3, SESSION_LOG, "S");
                    }
                    else
                    {
                        log.WriteLog("DB=> FAILED(S3) " + sFile, LOG3, SESSION_LOG, "S");
                    }

                }

                if (Sch_Prop.GoogleDrive)
                {
                    if (string.IsNullOrEmpty(velreVelPlugins.velreVelPlugin.GoogleDriveJasonName))
                    {
                        velreVelPlugins.velreVelPlugin.GoogleDriveJasonName = this.GoogleDriveJasonName;
                    }
                    string GoogleDriveRootFolderID = this.GoogleDriveRootFolderID;

                    // The folder named sExt is looked up under the root folder and created when
                    // absent; an empty id after both steps skips the upload and is logged as a
                    // failure.
                    string sFolderID = objGDrive.GoogleDriveCheckFileOrFolderExists(sExt, true, GoogleDriveRootFolderID);
                    log.WriteLog("DB=> sFolderID 1 => " + sFolderID, LOG3, SESSION_LOG, "S");
                    
                    if (string.IsNullOrEmpty(sFolderID))
                    {
                        sFolderID = objGDrive.GoogleDriveCreateFolder(sExt, GoogleDriveRootFolderID);
                    }
                    log.WriteLog("DB=> sFolderID 2 => " + sFolderID, LOG3, SESSION_LOG, "S");
                    string sUploadedFileID = "";
                    if (!string.IsNullOrEmpty(sFolderID))
                    {
                        log.WriteLog("DB=> CALLING UploadFileToGoogleDrive()...", LOG3, SESSION_LOG, "S");
                        sUploadedFileID = objGDrive.UploadFileToGoogleDriveTestConnection(
                            sFolderID,
                            sFileName,
                            sPath,
                            sOrigname);
                    }
                    if (!string.IsNullOrEmpty(sUploadedFileID))
                    {
                        log.WriteLog("DB=> UPLOADED(GD) " + sFile, LOG3, SESSION_LOG, "S");
                        log.WriteLog("DB=> sUploadedFileID => " + sUploadedFileID, LOG3, SESSION_LOG, "S");
                    }
                    else
                    {
                        log.WriteLog("DB=> FAILED(GD) " + sFile, LOG3, SESSION_LOG, "S");
                    }

                }

                // Unlike S3 and Google Drive, the Dropbox settings are overwritten on every call,
                // including retry count and chunk size.
                if (Sch_Prop.Dropbox)
                {
                    velreVelPlugins.velreVelPlugin.Dropbox_AccessKey = this.Dropbox_AccessKey;
                    velreVelPlugins.velreVelPlugin.Dropbox_SecretKey = this.Dropbox_SecretKey;
                    velreVelPlugins.velreVelPlugin.Dropbox_RedirectUri = this.Dropbox_RedirectUri;
                    velreVelPlugins.velreVelPlugin.Dropbox_AccessToken = this.Dropbox_AccessToken;
                    velreVelPlugins.velreVelPlugin.Dropbox_RefreshToken = this.Dropbox_RefreshToken;
                    velreVelPlugins.velreVelPlugin.Dropbox_RetryCount = this.Dropbox_RetryCount;
                    velreVelPlugins.velreVelPlugin.Dropbox_ChunkSize = this.Dropbox_ChunkSize;

                    log.WriteLog("DB=> CALLING UploadFileToDropboxAsync()...", LOG3, SESSION_LOG, "S");
                    // The upload runs on a pool thread and is waited for here; only an upload
                    // that reports success is logged as UPLOADED, and its error is logged.
                    System.Threading.Tasks.Task<bool> tDropbox = System.Threading.Tasks.Task.Run(() => objDropbox.UploadFileToDropboxAsync(sExt, sFile, sFile));
                    try
                    {
                        // Wait rethrows a failed upload wrapped in an AggregateException, and
                        // GetBaseException unwraps it for the log; Wait also blocks the calling
                        // thread until the upload ends.
                        tDropbox.Wait();
                    }
                    catch (System.Exception exDropbox)
                    {
                        log.WriteLog("DB=> Excp(Dropbox) => " + exDropbox.GetBaseException().Message, LOG0, SESSION_LOG, "S");
                    }
                    // Result is read only after the RanToCompletion check, so a faulted or
                    // cancelled task cannot throw again here.
                    if (tDropbox.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && tDropbox.Result)
                    {
                        log.WriteLog("DB=> UPLOADED(Dropbox) " + sFile, LOG3, SESSION_LOG, "S");
                    }
                    else
                    {
                        log.WriteLog("DB=> FAILED(Dropbox) " + sFile, LOG3, SESSION_LOG, "S");
                    }
                }


            }
            catch (System.Exception ex)
            {
                log.WriteLog("DB=> Excp(Send_GCloud_Locations) => " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }
        #endregion

        #region "--- get_BBCatalog_Info  ---"

        /// <summary>
        /// Loads catalog rows with Status 2 for the current backup set into lstBBCatalogFiles,
        /// skipping file names already in the list, so repeated calls only add new names. It does
        /// nothing unless bReverseSplit is true.
        /// </summary>
        private void get_BBCatalog_Info()
        {
            try
            {
                if (bReverseSplit==false) { return; }

                log.WriteLog("RS: Calling get_BBCatalog_Info()...", LOG3, SESSION_LOG, "S");
                string sSQL = "SELECT BBCatID, [FileName], [DateStamp] FROM BBCatalog WHERE [Status] = 2 AND SetNameID = " + BackupSet_Info.SetNameID;
                log.WriteLog("RS: Query  " + sSQL, LOG3, SESSION_LOG, "S");
                DataTable objDT = get_Data_MainDB(sSQL, "BBCatalog");
                if (objDT != null)
                {
                    if(objDT.Rows.Count>0)
                    {
                        long lBBCatID = 0;
                        string sFilename = "";
                        // This initial time is replaced on every row before it is used, so it
                        // never reaches the list.
                        string sDateStamp = System.DateTime.UtcNow.ToString();
                        for(int i=0; i< objDT.Rows.Count; i++)
                        {
                            // Each row has its own try, so a bad row is logged and skipped while
                            // the rest still load; DBNull values become 0 or an empty string, and
                            // a BBCatID outside the int range throws and skips its row.
                            try
                            {
                                lBBCatID = Convert.ToInt32(objDT.Rows[i]["BBCatID"] == System.DBNull.Value ? 0 : Convert.ToInt32(objDT.Rows[i]["BBCatID"]));
                                sFilename = Convert.ToString(objDT.Rows[i]["FileName"] == System.DBNull.Value ? "" : Convert.ToString(objDT.Rows[i]["FileName"]));
                                sDateStamp = Convert.ToString(objDT.Rows[i]["DateStamp"] == System.DBNull.Value ? "" : Convert.ToString(objDT.Rows[i]["DateStamp"]));
                                // Duplicates are matched by exact, case-sensitive FileName; the
                                // first row seen for a name is kept and later rows with that name
                                // are dropped, whatever their id.
                                if (!(lstBBCatalogFiles.Any(x => x.FileName == sFilename)))
                                {
                                    lstBBCatalogFiles.Add(new BBCatalog_Files(lBBCatID, sFilename, sDateStamp));
                                }
                            }
                            catch(Exception ex)
                            {
                                log.WriteLog("RS: Excp(get_BBCatalog_Info) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
                            }
                            
                        }

                    }
                }
                // The logged count covers the whole list, including entries added by earlier
                // calls.
                log.WriteLog("RS: BBCatalog FilesCount -  " + lstBBCatalogFiles.Count, LOG3, SESSION_LOG, "S");

            }
            catch (System.Exception ex)
            {
                log.WriteLog("RS: Excp(get_BBCatalog_Info) - " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        #endregion

        #endregion
    }
}
