/*
 * Loads the schedule row of the current backup set and turns it into this run's settings:
 * destination flags, encryption and compression choices, quota, patch values and timer switches.
 * All of these are written into fields the form shares with its other parts. The four-character
 * BackupLocation and the longer CloudBackupLocation are read as per-position "1"/"0" flags. Those
 * flags are adjusted by bCloudServices, bLocalTransfer, a resume file and a C2D.ini marker, and
 * they are tallied in BMRDestinationCount. get_Schedule_Info calls get_CloudDrive_Info and then
 * copies the loaded credentials and flags into static members of the transfer, scan and purge
 * libraries, so those copies depend on that call coming first. get_Next_SubFolder separately works
 * out the next hexadecimal sub-folder name from BackupAudit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Delimon.Win32.IO;
using Microsoft.Win32;
using RBCommon;
using System.Security.Cryptography;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region Methods
        // 1. Get Schedule Information for a Backup Set
        private void get_Schedule_Info()
        {
            // Only the first matching row is read; with a null table or no rows, Sch_Prop is left
            // as it was and only a log entry is written. Any exception in the body, such as a
            // missing column or a value that cannot convert to Int16, jumps to the outer catch.
            // That catch logs the message, and every setting after the failing step stays
            // unassigned, including get_CloudDrive_Info and the library copies.
            try
            {
                log.WriteLog("get_Schedule_Info() Begin", LOG3, SESSION_LOG, "S");
                log.WriteLog("get_Schedule_Info() BackupSet_Info.SetNameID : " + BackupSet_Info.SetNameID.ToString(), LOG3, SESSION_LOG, "S");

                DataTable dtSchedule = new DataTable();
                sQuery = "SELECT * FROM Schedule WHERE SetNameID = " + BackupSet_Info.SetNameID;
                log.WriteLog("get_Schedule_Info() sQuery : " + sQuery.ToString(), LOG3, SESSION_LOG, "S");

                dtSchedule = RBScanningDAL.get_Data(sQuery, "Schedule");
                if (dtSchedule != null)
                {
                    log.WriteLog("get_Schedule_Info() Found Schdule Info", LOG3, SESSION_LOG, "S");

                    if (dtSchedule.Rows.Count > 0)
                    {
                        log.WriteLog("get_Schedule_Info() SchduleInfo>0", LOG3, SESSION_LOG, "S");

                        // BackupLocation holds four flag characters, read below as position 0
                        // server, 1 local mirror, 2 cloud service and 3 copy to disk. A DBNull
                        // column becomes "1000", which is server only. A DBNull CntCTD becomes
                        // "0".
                        Sch_Prop.BackupLocation = Convert.ToString(dtSchedule.Rows[0]["BackupLocation"] == DBNull.Value ? "1000" : Convert.ToString(dtSchedule.Rows[0]["BackupLocation"]));
                        Sch_Prop.CntCTD = Convert.ToString(dtSchedule.Rows[0]["CntCTD"] == DBNull.Value ? "0" : Convert.ToString(dtSchedule.Rows[0]["CntCTD"]));

                        // An empty string from the column also falls back to "1000", so the
                        // clearing steps below always have a value to work on.
                        if (string.IsNullOrEmpty(Sch_Prop.BackupLocation))
                        {
                            Sch_Prop.BackupLocation = "1000";
                        }
                        else
                        {
                            if (Sch_Prop.BackupLocation == "0000")
                            {
                                Sch_Prop.BackupLocation = "0000";
                            }
                        }

                        // The clearing steps run in this order, and each one rewrites a single
                        // position. A string of any other length skips all of them and also skips
                        // the destination flags further down. Example: "1011" with bCloudServices
                        // false first loses position 3 because position 0 is set, giving "1010",
                        // and then loses position 2, giving "1000".
                        if (!string.IsNullOrEmpty(Sch_Prop.BackupLocation) && Sch_Prop.BackupLocation.Length == 4)
                        {
                            // The schedule's server and copy-to-disk flags are not kept together:
                            // when both are "1", copy to disk is dropped, so "1001" becomes
                            // "1000".
                            if (Sch_Prop.BackupLocation.Substring(0, 1) == "1" && Sch_Prop.BackupLocation.Substring(3, 1) == "1")
                            {
                                Sch_Prop.BackupLocation = Sch_Prop.BackupLocation.Substring(0, 3) + "0";
                            }

                            // Without bCloudServices the cloud position is forced to "0", so
                            // "0110" becomes "0100".
                            if (!bCloudServices)
                            {
                                if (Sch_Prop.BackupLocation.Substring(2, 1) == "1")
                                {
                                    Sch_Prop.BackupLocation = Sch_Prop.BackupLocation.Substring(0, 2) + "0" + Sch_Prop.BackupLocation.Substring(3, 1);
                                }
                            }

                            // Without bLocalTransfer the local mirror position is forced to "0",
                            // so "1100" becomes "1000".
                            if (!bLocalTransfer)
                            {
                                if (Sch_Prop.BackupLocation.Substring(1, 1) == "1")
                                {
                                    Sch_Prop.BackupLocation = Sch_Prop.BackupLocation.Substring(0, 1) + "0" + Sch_Prop.BackupLocation.Substring(2, 2);
                                }
                            }
                        }

                        // Each numeric column is converted to Int16, with 0 for DBNull. A stored
                        // value outside the Int16 range throws OverflowException, which ends the
                        // method through the outer catch.
                        Sch_Prop.StoreMethod = Convert.ToInt16(dtSchedule.Rows[0]["StoreMethod"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["StoreMethod"]) : 0);
                        Sch_Prop.EncryptMethod = Convert.ToInt16(dtSchedule.Rows[0]["EncryptMethod"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["EncryptMethod"]) : 0);
                        Sch_Prop.FileSelection = Convert.ToInt16(dtSchedule.Rows[0]["FileSelection"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["FileSelection"]) : 0);

                        // Only EncryptMethod 7 or 10 takes the thread count and the multiprocessor
                        // switch from the INI settings; every other method runs with no parallel
                        // processes. Any cloud transfer found later switches parallel processing
                        // off again.
                        if (Sch_Prop.EncryptMethod == 7 || Sch_Prop.EncryptMethod == 10)
                        {
                            objPrepSet.NoofparallelProcess = BackupSetUp_INI_Info.ThreadCount;
                            objPrepSet.Multiprocessor = BackupSetUp_INI_Info.MultiProcessor;
                        }
                        else
                        {
                            objPrepSet.NoofparallelProcess = 0;
                            objPrepSet.Multiprocessor = false;
                        }

                        Sch_Prop.Window = Convert.ToInt16(dtSchedule.Rows[0]["Window"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["Window"]) : 0);
                        // BackupWindow has its own try, so a missing or unconvertible column
                        // leaves it at 0 instead of aborting the remaining steps.
                        try
                        {
                            Sch_Prop.BackupWindow = 0;
                            Sch_Prop.BackupWindow = Convert.ToInt16(dtSchedule.Rows[0]["BackupWindow"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["BackupWindow"]) : 0);
                        }
                        catch { Sch_Prop.BackupWindow = 0; }
                        Sch_Prop.WinLogShut = Convert.ToInt16(dtSchedule.Rows[0]["Shutdown"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["Shutdown"]) : 0);
                        // A DBNull CompLevel defaults to 6, which the mapping below turns into 2.
                        Sch_Prop.CompressionLevel = Convert.ToInt16(dtSchedule.Rows[0]["CompLevel"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["CompLevel"]) : 6);

                        // Stored levels 0, 3, 6 and 9 map to 0, 1, 2 and 3, and any other value,
                        // such as 5, becomes 2. complevel receives the mapped value, not the
                        // stored one.
                        if (Sch_Prop.CompressionLevel == 0)
                        {
                            Sch_Prop.CompressionLevel = 0;
                        }
                        else if (Sch_Prop.CompressionLevel == 3)
                        {
                            Sch_Prop.CompressionLevel = 1;
                        }
                        else if (Sch_Prop.CompressionLevel == 6)
                        {
                            Sch_Prop.CompressionLevel = 2;
                        }
                        else if (Sch_Prop.CompressionLevel == 9)
                        {
                            Sch_Prop.CompressionLevel = 3;
                        }
                        else
                        {
                            Sch_Prop.CompressionLevel = 2;
                        }

                        // The encryption method is published to RKey and lngEncryptMethod at this
                        // point. The BMR rule at the end can still set Sch_Prop and RKey to 1.
                        RKey.EncryptionMethod = Sch_Prop.EncryptMethod;
                        lngEncryptMethod = RKey.EncryptionMethod;
                        complevel = Sch_Prop.CompressionLevel;

                        Sch_Prop.SizeLimitSessionQuota = Convert.ToInt16(dtSchedule.Rows[0]["SizeLimit"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["SizeLimit"]) : 0);
                        // The Permanent column is read as a Boolean into isKLV, and DBNull gives
                        // false.
                        Sch_Prop.isKLV = dtSchedule.Rows[0]["Permanent"] != DBNull.Value ? Convert.ToBoolean(dtSchedule.Rows[0]["Permanent"]) : false;

                        // A limit of zero or less leaves SessionQuotaLimit_99Percent untouched.
                        // For a limit of 100 the value is 100 × 1024 × 1024 × 0.99 = 103,809,024.
                        if (Sch_Prop.SizeLimitSessionQuota > 0)
                        {
                            SessionQuotaLimit_99Percent = Sch_Prop.SizeLimitSessionQuota * 1024 * 1024 * 0.99;
                        }
                        // Any failure while reading the resume file is swallowed without a log
                        // entry, and the method carries on with the values already set.
                        try
                        {
                            log.WriteLog("get_Schedule_Info() Check BackupLocation for Resume : " + IsResumeLast.ToString(), LOG3, SESSION_LOG, "S");

                            // The resume values are read after the bit clearing above. A resumed
                            // BackupLocation therefore keeps every destination bit it was saved
                            // with, whatever bCloudServices and bLocalTransfer say now; a file
                            // without them keeps the schedule's, as when there is no file.
                            if (IsResumeLast)
                            {
                                // The resume file is %session$info.ini under gsClientPath. When
                                // that file is absent, the cleared schedule value stands.
                                if (System.IO.File.Exists(AppendBS(gsClientPath) + "%session$info.ini"))
                                {
                                    log.WriteLog("get_Schedule_Info() Check BackupLocation from sessioninfo : ", LOG3, SESSION_LOG, "S");
                                    INIFile objSesInfoIni = new INIFile(AppendBS(gsClientPath) + "%session$info.ini");
                                    Sch_Prop.BackupLocation = objSesInfoIni.IniReadValue("Session", "BLocation", Sch_Prop.BackupLocation);
                                    Sch_Prop.CloudBackupLocation = objSesInfoIni.IniReadValue("Session", "CloudBackupLocation", Sch_Prop.CloudBackupLocation);
                                    log.WriteLog("get_Schedule_Info() Resume BackupLocation : " + Sch_Prop.BackupLocation.ToString(), LOG3, SESSION_LOG, "S");
                                }
                            }
                        }
                        catch (Exception ex) { }

                        log.WriteLog("get_Schedule_Info() Found Sch_Prop.BackupLocation : " + Sch_Prop.BackupLocation.ToString(), LOG3, SESSION_LOG, "S");

                        // From here the four positions set the destination flags. A server
                        // destination adds 2 to BMRDestinationCount and each other destination
                        // adds 1, so "1100" adds 3 and "0100" adds 1. This method does not reset
                        // the count before adding to it.
                        if (Sch_Prop.BackupLocation != "" && Sch_Prop.BackupLocation != null)
                        {
                            if (Sch_Prop.BackupLocation.Length == 4)
                            {
                                if (Sch_Prop.BackupLocation.Substring(0, 1) == "1")
                                {
                                    Sch_Prop.bServer = true;
                                    IsServerBackup = true;
                                    BMRDestinationCount += 2;
                                }
                                else
                                {
                                    Sch_Prop.bServer = false;
                                    IsServerBackup = false;
                                }

                                if (Sch_Prop.BackupLocation.Substring(1, 1) == "1")
                                {
                                    Sch_Prop.bLocalMirror = true;
                                    IsLocalBackup = true;
                                    BMRDestinationCount++;
                                }
                                else
                                {
                                    Sch_Prop.bLocalMirror = false;
                                    IsLocalBackup = false;
                                }

                                if (Sch_Prop.BackupLocation.Substring(2, 1) == "1")
                                {
                                    Sch_Prop.bCloudService = true;
                                    IsCloudBackup = true;
                                    BMRDestinationCount++;
                                }
                                else
                                {
                                    Sch_Prop.bCloudService = false;
                                    IsCloudBackup = false;
                                }

                                // Copy to disk turns the server flags off, yet it writes "1" into
                                // position 0 of BackupLocation, so "0001" ends as "1001" with
                                // bServer false. BMRDestinationCount gains 1 for copy to disk.
                                // Because a schedule "1..1" is cleared above, position 3 can
                                // arrive here together with position 0 only from the resume file.
                                if (Sch_Prop.BackupLocation.Substring(3, 1) == "1")
                                {
                                    Sch_Prop.bCopy2Disk = true;
                                    IsC2D = true;
                                    BMRDestinationCount++;

                                    // When bMillion is false, copy to disk also sets bMDBC2D; with
                                    // DB_Type 1 it additionally sets bSQLC2D and bPrepTmr.
                                    if (!bMillion) { bMDBC2D = true; if (DBConn.DB_Type == 1) { bSQLC2D = true; log.WriteLog("tmrPrep_Tick-Check bPrepTmr =True - 2", LOG3, SESSION_LOG, "P"); bPrepTmr = true; } }
                                    Sch_Prop.bServer = false;
                                    IsServerBackup = false;

                                    Sch_Prop.BackupLocation = "1" + Sch_Prop.BackupLocation.Substring(1, 3);
                                }
                                else
                                {
                                    Sch_Prop.bCopy2Disk = false;
                                    IsC2D = false;
                                }

                                // OverrideSplit is read once here and decides below whether the
                                // C2D.ini case narrows a BMR set to copy to disk alone.
                                bool bOverrideSplit = BackupSetUp_INI_Info.OverrideSplit;

                                try
                                {
                                    // Only the presence of C2D.ini in the database folder matters,
                                    // not its content. It forces copy to disk for this run and is
                                    // deleted after the flags are set. Unlike the schedule case,
                                    // it sets position 3 and leaves position 0 as it is, so "1000"
                                    // becomes "1001".
                                    string sTempPath = AppendBS(DBConn.DB_Path) + "C2D.ini";

                                    if (System.IO.File.Exists(sTempPath))
                                    {
                                        log.WriteLog("C2D ini Exist", LOG0, SESSION_LOG, "S");

                                        Sch_Prop.bCopy2Disk = true;
                                        IsC2D = true;

                                        if (!bMillion)
                                        {
                                            bMDBC2D = true;

                                            if (DBConn.DB_Type == 1)
                                            {
                                                bSQLC2D = true;
                                                bPrepTmr = true;
                                            }
                                        }

                                        Sch_Prop.bServer = false;
                                        IsServerBackup = false;
                                        Sch_Prop.BackupLocation = Sch_Prop.BackupLocation.Substring(0, 3) + "1";

                                        log.WriteLog("C2D ini Delete - Start", LOG3, SESSION_LOG, "S");
                                        log.WriteLog("C2D ini Delete - Path: " + sTempPath, LOG3, SESSION_LOG, "S");

                                        // If Delete throws, the flags set above stay in force, the
                                        // BMR narrowing below is skipped, and the catch logs the
                                        // error.
                                        System.IO.File.Delete(sTempPath);

                                        log.WriteLog("C2D ini Delete - End", LOG3, SESSION_LOG, "S");

                                        // For a BMR set without OverrideSplit, the marker resets
                                        // BMRDestinationCount to 1 and leaves copy to disk as the
                                        // only destination flag. Cloud positions read later from
                                        // CloudBackupLocation can still add to that count.
                                        if (BackupSet_Info.BMR && !bOverrideSplit)
                                        {
                                            BMRDestinationCount = 1;
                                            Sch_Prop.bCopy2Disk = true;
                                            IsC2D = true;

                                            Sch_Prop.bCloudService = false;
                                            IsCloudBackup = false;

                                            Sch_Prop.bLocalMirror = false;
                                            IsLocalBackup = false;

                                            Sch_Prop.bServer = false;
                                            IsServerBackup = false;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.WriteLog("C2D ini Delete - Error: " + ex.ToString(), LOG0, SESSION_LOG, "S");
                                }
                            }

                            // This database-type check runs for any non-empty BackupLocation,
                            // whatever its length. The old SQLite type turns the prep timer on and
                            // catalog temp off, MS Access turns catalog temp on, and other types
                            // change neither.
                            if (DBConn.DB_Type == (int)DBConn.DataType.E2_SQLITE_OLD)
                            {
                                log.WriteLog("tmrPrep_Tick-Check bPrepTmr =True - 3", LOG3, SESSION_LOG, "P");
                                bPrepTmr = true;
                                bCatalogTemp = false;
                            }
                            else if (DBConn.DB_Type == (int)DBConn.DataType.E2_MSACCESS)
                            {
                                bCatalogTemp = true;
                            }
                        }

                        log.WriteLog("get_Schedule_Info() Final BackupLocation : " + Sch_Prop.BackupLocation.ToString(), LOG3, SESSION_LOG, "S");

                        // A resumed run turns bPrepTmr off again, overriding every earlier step in
                        // this method that set it. It also points the backup log path at
                        // RKey.PreBackupLog inside LOGFolder, or inside the database folder when
                        // LOGFolder is empty. A fresh run always sets bPrepTmr.
                        if (IsResumeLast)
                        {
                            bPrepTmr = false;

                            if (string.IsNullOrEmpty(RKey.LOGFolder))
                            {
                                LogWriter.BACKUP_LOG_PATH = AppendBS((DBConn.DB_Path)) + RKey.PreBackupLog;
                            }
                            else
                            {
                                LogWriter.BACKUP_LOG_PATH = AppendBS((RKey.LOGFolder)) + RKey.PreBackupLog;
                            }
                        }
                        else
                        {
                            log.WriteLog("tmrPrep_Tick-Check bPrepTmr =True - 4", LOG3, SESSION_LOG, "P");
                            bPrepTmr = true;
                        }

                        // Each patch value defaults to 0 when its column is DBNull.
                        Sch_Prop.PatchThreshold = Convert.ToInt16(dtSchedule.Rows[0]["PatchThreshold"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["PatchThreshold"]) : 0);
                        Sch_Prop.PatchNumber = Convert.ToInt16(dtSchedule.Rows[0]["PatchNumber"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["PatchNumber"]) : 0);
                        Sch_Prop.PatchMode = Convert.ToInt16(dtSchedule.Rows[0]["PatchMode"] != DBNull.Value ? Convert.ToInt16(dtSchedule.Rows[0]["PatchMode"]) : 0);

                        // The temp-directory check is disabled for a set with no server
                        // destination. A BMR set then re-enables it when OverrideSplit is on, even
                        // without a server destination, and disables it otherwise.
                        if (!IsServerBackup)
                        {
                            BackupSetUp_INI_Info.TempSpaceThreshold_Bytes = 0; tmrCheckTempDirectory.Enabled = false;
                        }

                        if (BackupSet_Info.BMR)
                        {
                            if (BackupSetUp_INI_Info.OverrideSplit)
                                tmrCheckTempDirectory.Enabled = true;
                            else
                            {
                                BackupSetUp_INI_Info.TempSpaceThreshold_Bytes = 0; tmrCheckTempDirectory.Enabled = false;
                            }
                        }

                        // IsOneLocation ends true only when the INI asks for it and the run has no
                        // server destination.
                        if (BackupSetUp_INI_Info.IsOneLocation)
                        {
                            if (IsServerBackup)
                            {
                                IsOneLocation = false;
                            }
                            else
                            {
                                IsOneLocation = true;
                            }
                        }
                        else
                            IsOneLocation = false;

                        // Get_CloudBackupLocation
                        Sch_Prop.CloudBackupLocation = Convert.ToString(dtSchedule.Rows[0]["CloudBackupLocation"] == DBNull.Value ? "00000000000000000000000000000000" : Convert.ToString(dtSchedule.Rows[0]["CloudBackupLocation"]));
                        // CloudBackupLocation is read as per-position flags, and only positions 0
                        // to 4 are examined here. DBNull yields a string of zeros, so no cloud
                        // transfer is flagged.
                        log.WriteLog("get_Schedule_Info() Sch_Prop.CloudBackupLocation: " + Sch_Prop.CloudBackupLocation, LOG0, SESSION_LOG, "S");

                        // Position 0 or position 3 makes the run an S3 transfer, and position 3
                        // also marks it Wasabi; either or both add 2 to BMRDestinationCount only
                        // once. Every other cloud position adds 2 of its own, so "01100" adds 4. A
                        // value shorter than five characters makes Substring throw, and the outer
                        // catch then skips everything below, including get_CloudDrive_Info.
                        if ((Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1") || (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1"))
                        {
                            if (Sch_Prop.CloudBackupLocation.Substring(0, 1) == "1")
                            {
                                log.WriteLog("CloudBackupLocation: Amazon s3", LOG0, SESSION_LOG, "S");
                            }

                            if (Sch_Prop.CloudBackupLocation.Substring(3, 1) == "1")
                            {
                                IsWasabiTransfer = true;
                                log.WriteLog("CloudBackupLocation: Wasabi", LOG0, SESSION_LOG, "S");
                            }

                            IsS3Transfer = true;
                            BMRDestinationCount += 2;
                        }

                        if (Sch_Prop.CloudBackupLocation.Substring(1, 1) == "1")
                        {
                            IsGoogleDriveTransfer = true;
                            BMRDestinationCount += 2;
                        }

                        if (Sch_Prop.CloudBackupLocation.Substring(2, 1) == "1")
                        {
                            IsOneDriveTransfer = true;
                            BMRDestinationCount += 2;
                        }

                        if (Sch_Prop.CloudBackupLocation.Substring(4, 1) == "1")
                        {
                            IsDropboxTransfer = true;
                            BMRDestinationCount += 2;
                        }

                        {
                            // FtpUsernName comes from Preferences and is passed on below to the
                            // transfer, scan and purge libraries.
                            FtpUsernName = Preferences.FtpUserName;
                        }

                        // Any cloud transfer turns parallel processing off, overriding the setting
                        // made earlier for EncryptMethod 7 and 10.
                        if (IsS3Transfer || IsGoogleDriveTransfer || IsOneDriveTransfer || IsDropboxTransfer)
                        {
                            objPrepSet.NoofparallelProcess = 0;
                            objPrepSet.Multiprocessor = false;
                        }

                        // get_CloudDrive_Info fills the credential fields that are copied below,
                        // which is why it runs before these assignments.
                        get_CloudDrive_Info();

                        // Dropbox_Timeout and Dropbox_RetryCount are not set by
                        // get_CloudDrive_Info, so they carry whatever the form already held.
                        VelreVel.TransferLibrary.Dropbox_AccessKey = this.Dropbox_AccessKey;
                        VelreVel.TransferLibrary.Dropbox_SecretKey = this.Dropbox_SecretKey;
                        VelreVel.TransferLibrary.Dropbox_RedirectUri = this.Dropbox_RedirectUri;
                        VelreVel.TransferLibrary.Dropbox_AccessToken = this.Dropbox_AccessToken;
                        VelreVel.TransferLibrary.Dropbox_RefreshToken = this.Dropbox_RefreshToken;
                        VelreVel.TransferLibrary.Dropbox_Timeout = this.Dropbox_Timeout;
                        VelreVel.TransferLibrary.Dropbox_RetryCount = this.Dropbox_RetryCount;
                        VelreVel.TransferLibrary.IsDropboxTransfer = this.IsDropboxTransfer;

                        // ScanEngine receives the same set of values as TransferLibrary; the two
                        // lists differ only in order.
                        ScanLibrary.ScanEngine.Dropbox_AccessKey = this.Dropbox_AccessKey;
                        ScanLibrary.ScanEngine.Dropbox_SecretKey = this.Dropbox_SecretKey;
                        ScanLibrary.ScanEngine.Dropbox_RedirectUri = this.Dropbox_RedirectUri;
                        ScanLibrary.ScanEngine.Dropbox_AccessToken = this.Dropbox_AccessToken;
                        ScanLibrary.ScanEngine.Dropbox_RefreshToken = this.Dropbox_RefreshToken;
                        ScanLibrary.ScanEngine.Dropbox_Timeout = this.Dropbox_Timeout;
                        ScanLibrary.ScanEngine.Dropbox_RetryCount = this.Dropbox_RetryCount;
                        ScanLibrary.ScanEngine.IsDropboxTransfer = this.IsDropboxTransfer;

                        VelreVel.TransferLibrary.rbAWSAccessKey = this.rbAWSAccessKey;
                        VelreVel.TransferLibrary.rbAWSSecretKey = this.rbAWSSecretKey;
                        VelreVel.TransferLibrary.rbAWSBucketName = this.rbAWSBucketName;
                        VelreVel.TransferLibrary.rbAWSRegionEndpoint = this.rbAWSRegionEndpoint;
                        VelreVel.TransferLibrary.FtpUsernName = this.FtpUsernName;
                        VelreVel.TransferLibrary.GoogleDriveJasonName = this.GoogleDriveJasonName;
                        VelreVel.TransferLibrary.GoogleDriveRootFolderID = this.GoogleDriveRootFolderID;
                        VelreVel.TransferLibrary.IsWasabiTransfer = this.IsWasabiTransfer;
                        VelreVel.TransferLibrary.IsS3Transfer = this.IsS3Transfer;
                        VelreVel.TransferLibrary.IsGoogleDriveTransfer = this.IsGoogleDriveTransfer;
                        VelreVel.TransferLibrary.IsOneDriveTransfer = this.IsOneDriveTransfer;

                        ScanLibrary.ScanEngine.rbAWSAccessKey = this.rbAWSAccessKey;
                        ScanLibrary.ScanEngine.rbAWSSecretKey = this.rbAWSSecretKey;
                        ScanLibrary.ScanEngine.rbAWSBucketName = this.rbAWSBucketName;
                        ScanLibrary.ScanEngine.rbAWSRegionEndpoint = this.rbAWSRegionEndpoint;
                        ScanLibrary.ScanEngine.FtpUsernName = this.FtpUsernName;
                        ScanLibrary.ScanEngine.GoogleDriveJasonName = this.GoogleDriveJasonName;
                        ScanLibrary.ScanEngine.GoogleDriveRootFolderID = this.GoogleDriveRootFolderID;
                        ScanLibrary.ScanEngine.IsS3Transfer = this.IsS3Transfer;
                        ScanLibrary.ScanEngine.IsWasabiTransfer = this.IsWasabiTransfer;
                        ScanLibrary.ScanEngine.IsGoogleDriveTransfer = this.IsGoogleDriveTransfer;
                        ScanLibrary.ScanEngine.IsOneDriveTransfer = this.IsOneDriveTransfer;

                        // The purge library takes only the FTP user name.
                        RBSyncPurge.RBSyncPurge.FtpUsernName = this.FtpUsernName;

                        // A BMR set without OverrideSplit that ends with at most one destination
                        // point has EncryptMethod forced to 1 in Sch_Prop and RKey. For example,
                        // "0100" with no cloud flags gives a count of 1 and is forced, while
                        // "1000" gives 2 and keeps its method.
                        if (BackupSet_Info.BMR && !BackupSetUp_INI_Info.OverrideSplit)
                        {
                            if (BMRDestinationCount <= 1)
                            {
                                Sch_Prop.EncryptMethod = 1;
                                RKey.EncryptionMethod = 1;
                            }
                        }
                    }
                    else
                    {
                        log.WriteLog("get_Schedule_Info() SchduleInfo<=0", LOG3, SESSION_LOG, "S");
                    }
                }
                else
                {
                    log.WriteLog("get_Schedule_Info() Schdule Info not found", LOG3, SESSION_LOG, "S");
                }

                // Dispose is wrapped because dtSchedule is null when the query returned no table.
                try { dtSchedule.Dispose(); }
                catch { }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(get_Schedule_Info) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Loads credentials for the set's cloud drives with Status 1 into form fields, with one
        /// branch per CloudType. Rows are applied in table order, so with two rows of the same type
        /// the last one wins. Keys, secrets, bucket, region and Dropbox tokens pass through
        /// Crypto.StringCheckAndDecrypt, while the Google Drive root folder and the Dropbox
        /// redirect URI are taken as stored. A row whose CloudType or CloudID is not an integer
        /// throws, and the catch logs it and skips the remaining rows.
        /// </summary>
        private void get_CloudDrive_Info()
        {
            try
            {
                log.WriteLog("get_CloudDrive_Info() Begin", LOG3, SESSION_LOG, "S");
                log.WriteLog("get_CloudDrive_Info() BackupSet_Info.SetNameID : " + BackupSet_Info.SetNameID.ToString(), LOG3, SESSION_LOG, "S");

                DataTable dtCloudDrive = new DataTable();
                sQuery = "Select * from [CloudDrive] Where [Status] = 1 And [SetID] = " + BackupSet_Info.SetNameID;
                log.WriteLog("get_CloudDrive_Info() sQuery : " + sQuery.ToString(), LOG3, SESSION_LOG, "S");

                dtCloudDrive = RBScanningDAL.get_Data(sQuery, "CloudDrive");
                if (dtCloudDrive != null)
                {
                    log.WriteLog("get_CloudDrive_Info() Found CloudDrive info. Count: " + dtCloudDrive.Rows.Count, LOG3, SESSION_LOG, "S");

                    if (dtCloudDrive.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtCloudDrive.Rows.Count; i++)
                        {
                            // A DBNull CloudType becomes an empty string and fails to convert.
                            // Types outside the four handled groups are passed over without
                            // changing any field.
                            int strCloudType = Convert.ToInt32(dtCloudDrive.Rows[i]["CloudType"].ToString());

                            if (strCloudType == (int)RBSysConstants.CloudType.S3 || strCloudType == (int)RBSysConstants.CloudType.S3_Compatible)
                            {
                                Sch_Prop.S3ID = Convert.ToInt32(dtCloudDrive.Rows[i]["CloudID"].ToString());
                                rbAWSAccessKey = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["AccessKey"].ToString());
                                rbAWSSecretKey = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["SecretKey"].ToString());
                                rbAWSBucketName = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["BucketName"].ToString());
                                rbAWSRegionEndpoint = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["Region"].ToString());
                            }
                            else if (strCloudType == (int)RBSysConstants.CloudType.GoogleDrive)
                            {
                                Sch_Prop.GDID = Convert.ToInt32(dtCloudDrive.Rows[i]["CloudID"].ToString());
                                GoogleDriveRootFolderID = Convert.ToString(dtCloudDrive.Rows[i]["RootFolder"].ToString());
                                // The token file name is built from the cloud id, so CloudID 5
                                // gives "5_token.json".
                                GoogleDriveJasonName = Sch_Prop.GDID + "_token.json";
                            }
                            else if (strCloudType == (int)RBSysConstants.CloudType.OneDrive)
                            {
                                // A OneDrive row sets only its id here.
                                Sch_Prop.ODID = Convert.ToInt32(dtCloudDrive.Rows[i]["CloudID"].ToString());
                            }
                            else if (strCloudType == (int)RBSysConstants.CloudType.Dropbox)
                            {
                                Sch_Prop.DBXID = Convert.ToInt32(dtCloudDrive.Rows[i]["CloudID"].ToString());
                                Dropbox_AccessKey = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["AccessKey"].ToString());
                                Dropbox_SecretKey = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["SecretKey"].ToString());
                                Dropbox_RedirectUri = Convert.ToString(dtCloudDrive.Rows[i]["Dropbox_RedirectUri"].ToString());
                                Dropbox_AccessToken = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["Dropbox_AccessToken"].ToString());
                                Dropbox_RefreshToken = Crypto.StringCheckAndDecrypt(dtCloudDrive.Rows[i]["Dropbox_RefreshToken"].ToString());
                            }
                        }
                    }
                }
                else
                {
                    log.WriteLog("get_CloudDrive_Info() CloudDrive Info not found", LOG3, SESSION_LOG, "S");
                }

                try { dtCloudDrive.Dispose(); }
                catch { }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(get_CloudDrive_Info) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "S");
            }
        }

        // 2. Get Next Sub Folder
        private void get_Next_SubFolder()
        {
            // Finds the highest hexadecimal Extension in BackupAudit other than 'x01' and sets
            // Next_SubFolder to its successor. With Access the query sorts by numeric value and
            // returns one row; other databases fetch every extension and the maximum is found in
            // code. An empty table starts at "001", and a null table leaves Next_Extension and
            // Next_SubFolder unchanged.
            try
            {
                List<int> listInts = new List<int>();
                DataTable dtBackupAudit = new DataTable();

                string qry = "";

                // Clng('&H' & [Extension]) sorts by hexadecimal value rather than text, so "100"
                // (256) ranks above "FF" (255), an order a text sort would reverse.
                if (DBConn.DB_Type == (int)DBConn.DataType.E2_MSACCESS)
                    qry = "SELECT Top 1 [Extension] From BackupAudit WHERE [Extension] <>'x01' ORDER BY Clng('&H' & [Extension]) DESC";
                else
                    qry = "SELECT [Extension] From BackupAudit WHERE [Extension] <>'x01'";

                log.WriteLog("get_Next_SubFolder - Query = " + qry.ToString(), LOG0, SESSION_LOG, "S");

                dtBackupAudit = RBScanningDAL.get_Data(qry, "BackupAudit");
                if (dtBackupAudit != null)
                {
                    log.WriteLog("get_Next_SubFolder - dtBackupAudit Not null", LOG3, SESSION_LOG, "S");

                    if (dtBackupAudit.Rows.Count > 0)
                    {
                        log.WriteLog("get_Next_SubFolder - dtBackupAudit.Rows.Count > 0 = True", LOG3, SESSION_LOG, "S");

                        // With Access the first row is already the maximum, so Prev_SubFolder is
                        // taken exactly as stored.
                        if (DBConn.DB_Type == (int)DBConn.DataType.E2_MSACCESS)
                        {
                            BackupSet_Info.Prev_SubFolder = Convert.ToString(dtBackupAudit.Rows[0]["Extension"]);
                            log.WriteLog("get_Next_SubFolder - BackupSet_Info.Prev_SubFolder: MDB - " + BackupSet_Info.Prev_SubFolder.ToString(), LOG0, SESSION_LOG, "S");

                            if (!string.IsNullOrEmpty(BackupSet_Info.Prev_SubFolder))
                            {
                                GenerateStoreName objGenerateStoreName = new GenerateStoreName();
                                BackupSet_Info.Next_Extension = objGenerateStoreName.GetNextExt(BackupSet_Info.Prev_SubFolder);
                                log.WriteLog("get_Next_SubFolder - BackupSet_Info.Next_Extension: MDB - " + BackupSet_Info.Next_Extension.ToString(), LOG0, SESSION_LOG, "S");
                                BackupSet_Info.Next_SubFolder = BackupSet_Info.Next_Extension;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < dtBackupAudit.Rows.Count; i++)
                            {
                                // Empty values and values that are not purely hexadecimal are
                                // skipped. If none remain, listInts.Max() throws
                                // InvalidOperationException, the catch logs it, and Next_SubFolder
                                // keeps its earlier value.
                                if (!string.IsNullOrEmpty(dtBackupAudit.Rows[i]["Extension"].ToString()) && OnlyHexInString(dtBackupAudit.Rows[i]["Extension"].ToString()))
                                {
                                    //go convert HEX to INT
                                    int intValue = Convert.ToInt32(dtBackupAudit.Rows[i]["Extension"].ToString(), 16);
                                    listInts.Add(intValue);
                                }
                            }

                            int maxIntValue = listInts.Max();
                            // A maximum below 4095 (hex FFF) gets "00" in front of its uppercase
                            // hex digits, and a larger one is kept as is. So 31 gives "001F", 10
                            // gives "00A" and 4095 gives "FFF".
                            string hex = maxIntValue.ToString("X");

                            if (maxIntValue < 4095)
                                BackupSet_Info.Prev_SubFolder = "00" + hex;
                            else
                                BackupSet_Info.Prev_SubFolder = hex;

                            log.WriteLog("get_Next_SubFolder - BackupSet_Info.Prev_SubFolder: SQL - " + BackupSet_Info.Prev_SubFolder.ToString(), LOG0, SESSION_LOG, "S");

                            if (!string.IsNullOrEmpty(BackupSet_Info.Prev_SubFolder))
                            {
                                GenerateStoreName objGenerateStoreName = new GenerateStoreName();
                                // GenerateStoreName.GetNextExt computes the successor name, and
                                // the same value is stored as both Next_Extension and
                                // Next_SubFolder.
                                BackupSet_Info.Next_Extension = objGenerateStoreName.GetNextExt(BackupSet_Info.Prev_SubFolder);
                                log.WriteLog("get_Next_SubFolder - BackupSet_Info.Next_Extension: SQL - " + BackupSet_Info.Next_Extension.ToString(), LOG0, SESSION_LOG, "S");
                                BackupSet_Info.Next_SubFolder = BackupSet_Info.Next_Extension;
                            }
                        }
                    }
                    else
                    {
                        // With no audit rows, the first sub-folder is "001".
                        BackupSet_Info.Next_Extension = "001";
                        BackupSet_Info.Next_SubFolder = BackupSet_Info.Next_Extension;
                        log.WriteLog("get_Next_SubFolder - BackupSet_Info.Next_Extension[1]: " + BackupSet_Info.Next_Extension.ToString(), LOG3, SESSION_LOG, "S");
                    }
                }
                // Dispose is wrapped because dtBackupAudit is null when the query returned no
                // table.
                try { dtBackupAudit.Dispose(); }
                catch { }
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(get_Next_SubFolder) - " + ex.Message.ToString(), LOG3, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Returns true when the whole string is one or more hexadecimal digits in either case:
        /// "0A3" and "ff" match, while "x01", "" and "1 2" do not. \Z also lets a single trailing
        /// newline through. A null argument makes Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public bool OnlyHexInString(string sHex)
        {
            return Regex.IsMatch(sHex, @"\A\b[0-9a-fA-F]+\b\Z");
        }

        /// <summary>
        /// Formats only the Hours, Minutes and Seconds components as two-digit fields inside
        /// parentheses followed by "sec". Days and milliseconds are dropped, so 1 day 2 h 3 min 4.5
        /// s gives "(02:03:04sec)".
        /// </summary>
        public string getFormattedTimeFromMilliSecond(TimeSpan t)
        {
            return string.Format("({0:D2}:{1:D2}:{2:D2}sec)", t.Hours, t.Minutes, t.Seconds);
        }
        #endregion
    }
}
