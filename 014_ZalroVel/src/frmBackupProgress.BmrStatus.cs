/*
 * Tracks a volume image backup by polling an INI file that the backup engine writes, and turns its
 * text into results for the backup form. update_BMR_Mode looks up the target drive among the local
 * drive entries, returns that drive's size text and switches the mode to "Offline" for a removable
 * drive root. calc_BMR_DriveSize turns text such as "500 GB" into bytes. The two
 * check_BMR_BackupStatus loops read Progress and Status about once a second until success, a
 * warning or cancellation, sharing BMR_Prop, Counter.Scan_ExcpCount, intScanWarningCount and
 * bmrRetry with the rest of the form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Management;
using System.Data.SqlClient;
using System.ServiceProcess;
using System.ServiceModel;
using velreVelPlugins;



namespace ZalroVel
{
    public partial class frmBackupProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns the size text of the drive whose entry starts with the same letter as sFilename,
        /// or "" when the mode is not "Online", no entry matches, or the size field is missing; as
        /// a side effect it may switch BMR_Prop.Image_Bkup_Mode to "Offline".
        /// </summary>
        private string update_BMR_Mode(string sFilename)
        {
            // Stays "" unless a matching drive entry has a fifth '='-separated field.
            string sDiskSpace = "";
            try
            {
                log.WriteLog("Calling(update_BMR_Mode)...", LOG3, SESSION_LOG, "S");
                // The lookup runs only in "Online" mode, so a mode already set to "Offline" is
                // left alone and "" is returned.
                if (BMR_Prop.Image_Bkup_Mode == "Online")
                {
                    clsDiskInfoEx MyInfo = new clsDiskInfoEx();
                    string[] ldrive = MyInfo.GetAllLocalDrives();
                    if (ldrive.Length != 0)
                    {
                        log.WriteLog("UBM : " + ldrive.Length, LOG0, DEBUG_LOG, "S");
                        for (int ic = 0; ic < ldrive.Length; ic++)
                        {
                            // Each entry is '='-separated; the code reads field 0 as the drive
                            // root without a backslash, field 2 as the drive type and field 4 as
                            // the size text.
                            string sValue = ldrive[ic];
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                log.WriteLog("sValue - " + sValue, LOG0, DEBUG_LOG, "S");
                                // Entries reading "n/a" in any case are skipped. The letter test
                                // is case-sensitive, and an empty sFilename makes Substring throw,
                                // so the outer catch logs it and "" is returned.
                                if (sValue.ToLower() != "n/a" && sValue.Substring(0, 1) == sFilename.Substring(0, 1))
                                {
                                    string[] path = sValue.Split('=');
                                    try
                                    {
                                        // If the entry has fewer than five fields, the empty catch
                                        // below leaves sDiskSpace as "", but the type test that
                                        // follows can still run.
                                        sDiskSpace = path[4].ToString();
                                        if (sDiskSpace.EndsWith("\\"))
                                        {
                                            // Replace removes every backslash in the size text,
                                            // not only the trailing one.
                                            sDiskSpace = sDiskSpace.Replace("\\", "");

                                        }
                                        log.WriteLog("sDiskSpace - " + sDiskSpace, LOG0, DEBUG_LOG, "S");
                                    }
                                    catch
                                    { }
                                    // Only an exact drive root matches: "E:\" with field 0 "E:"
                                    // and field 2 "Removable" switches to Offline, while
                                    // "E:\Backup" keeps Online. An entry with fewer than three
                                    // fields throws here and is caught by the outer handler.
                                    if (sFilename == (path[0] + "\\") && path[2] == "Removable")
                                    {
                                        BMR_Prop.Image_Bkup_Mode = "Offline";
                                    }
                                    // The search stops at the first entry with the matching
                                    // letter, whether or not the mode changed.
                                    break;
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception MainStrExp)
            {
                log.WriteLog("Excp(update_BMR_Mode) - " + MainStrExp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
            return sDiskSpace;
        }
        /// <summary>
        /// Same polling as the string overload, but with no retry on "0x800" statuses and no
        /// split-backup label updates; it returns nothing, so callers see only the side effects on
        /// counters and logs.
        /// </summary>
        private void check_BMR_BackupStatus()
        {
            try
            {
                log.WriteLog("Calling(check_BMR_BackupStatus)...", LOG3, SESSION_LOG, "S");
                do
                {
                    // A new INIFile is built each pass, so the loop always reads the engine's
                    // latest written values.
                    INIFile objINIFile = new INIFile(BMR_Prop.BMR_INIPath);
                    if (File.Exists(BMR_Prop.BMR_INIPath))
                    {

                        // Cancellation is checked before the pause, so a cancel request set
                        // elsewhere ends the loop on the next pass without reading the file again.
                        if (sBackupProgressStatus.ToUpper() == "CANCEL")
                        {
                            UpdateToolStripStatus("Cancelling backup...");
                            break;
                        }
                        // The one-second pause sets the polling rate. When the INI file does not
                        // exist, the else branch logs and the loop checks again without this
                        // pause.
                        Thread.Sleep(1000);

                        BMR_Prop.BMR_INIProgress = objINIFile.IniReadValue("BMR", "Progress");
                        BMR_Prop.BMR_INIStatus = objINIFile.IniReadValue("BMR", "Status");

                        log.WriteLog("Progress(ini) - " + BMR_Prop.BMR_INIProgress, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("Status(ini) - " + BMR_Prop.BMR_INIStatus, LOG0, DEBUG_LOG, "S");


                        log.WriteLog("check_BMR_BackupStatus => BMR_Prop.BMR_INIProgress : " + BMR_Prop.BMR_INIProgress, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("check_BMR_BackupStatus => BMR_Prop.BMR_INIStatus : " + BMR_Prop.BMR_INIStatus, LOG0, DEBUG_LOG, "S");

                        // Any non-empty status other than the two in-progress texts and the
                        // success text is treated as a warning. The later branches are reached
                        // only with an empty status, an in-progress text, or a status that
                        // contains the success text.
                        if (BMR_Prop.BMR_INIStatus != "Preparing backup container.." && BMR_Prop.BMR_INIStatus != "Backing up.." && !BMR_Prop.BMR_INIStatus.ToLower().Contains("Backup operation finished successfully!".ToLower()) && !string.IsNullOrEmpty(BMR_Prop.BMR_INIStatus))
                        {
                            log.WriteLog("WARN: " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                            // Each warning both adds an audit entry for the source volume and
                            // raises Counter.Scan_ExcpCount by one before the loop ends.
                            Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), BMR_Prop.BMR_INIStatus.ToString(), 955, 0);
                            Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                            break;
                        }
                        else if (BMR_Prop.BMR_INIStatus.ToLower().Contains("error") || BMR_Prop.BMR_INIStatus.ToLower().Contains("failed"))
                        {
                            log.WriteLog("WARN: " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                            Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), BMR_Prop.BMR_INIStatus.ToString(), 955, 0);
                            Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                            break;
                        }
                        else if (BMR_Prop.BMR_INIStatus.ToLower().Contains("Bad blocks found".ToLower()) && BMR_Prop.BMR_INIProgress == "100.00%")
                        {
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIProgress, LOG0, SESSION_LOG, "S");
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIStatus, LOG0, SESSION_LOG, "S");
                            try
                            {
                                // The bad block count is the second ':'-separated piece: "...Bad
                                // blocks found: 12" gives "12", which adds 12 to
                                // intScanWarningCount. A non-numeric piece or a missing colon adds
                                // nothing.
                                string[] arrVal = BMR_Prop.BMR_INIStatus.Split(':');
                                if (arrVal.Length >= 2)
                                {
                                    // Passing a null char array makes TrimEnd and TrimStart remove
                                    // white space.
                                    string sScanCount = arrVal[1].TrimEnd((char[])null).TrimStart((char[])null);
                                    int iScanCount = 0;
                                    if (int.TryParse(sScanCount, out iScanCount))
                                    {
                                        intScanWarningCount = intScanWarningCount + iScanCount;
                                    }

                                }
                            }
                            catch (Exception)
                            {
                                // ignore parsing warning
                            }
                            log.WriteLog("WARN: Volume verification failed. One or more bad blocks may indicate drive failure likely. for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                            Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), "Volume verification failed. One or more bad blocks may indicate drive failure likely.",
                                                    955, 0);
                            Counter.Scan_ExcpCount =Counter.Scan_ExcpCount + 1;
                            break;
                        }
                        else if (BMR_Prop.BMR_INIStatus.ToLower().Contains("Backup operation finished successfully!".ToLower()) && BMR_Prop.BMR_INIProgress == "100.00%")
                        {
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIProgress, LOG0, SESSION_LOG, "S");
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIStatus, LOG0, SESSION_LOG, "S");
                            break;
                        }
                        else
                        {
                            // Reached for in-progress texts, an empty status, or the success text
                            // before progress reads "100.00%".
                            log.WriteLog("check_BMR_BackupStatus => Continue...", LOG0, DEBUG_LOG, "S");
                        }
                    }
                    else
                    {
                        log.WriteLog("File not exists - " + BMR_Prop.BMR_INIPath, LOG0, BACKUP_LOG, "");
                    }

                } while (BMR_Prop.BMR_INIStatus != "Backup operation finished successfully!");
            }
            catch (Exception MainStrExp)
            {
                log.WriteLog("Excp(check_BMR_BackupStatus) - " + MainStrExp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }

        }
        /// <summary>
        /// Waits for the volume image backup to end; returns "retry" when it should be run again.
        /// </summary>
        public string check_BMR_BackupStatus(string s)
        {
            // Stays "" for success, warnings, cancellation and exceptions, so callers can tell
            // "retry" apart from every other ending.
            string sResult = "";
            try
            {
                log.WriteLog("Calling(check_BMR_BackupStatus)...", LOG3, SESSION_LOG, "S");
                do
                {
                    INIFile objINIFile = new INIFile(BMR_Prop.BMR_INIPath);
                    if (File.Exists(BMR_Prop.BMR_INIPath))
                    {

                        // Checked before sleeping, so a cancel request set elsewhere ends the wait
                        // on the next pass.
                        if (sBackupProgressStatus.ToUpper() == "CANCEL")
                        {
                            UpdateToolStripStatus("Cancelling backup...");
                            break;
                        }
                        // Sets a polling rate of about one read per second. When the INI file is
                        // missing, the else branch logs and loops again without this pause.
                        Thread.Sleep(1000);

                        BMR_Prop.BMR_INIProgress = objINIFile.IniReadValue("BMR", "Progress");
                        BMR_Prop.BMR_INIStatus = objINIFile.IniReadValue("BMR", "Status");

                        log.WriteLog("Progress(ini) - " + BMR_Prop.BMR_INIProgress, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("Status(ini) - " + BMR_Prop.BMR_INIStatus, LOG0, DEBUG_LOG, "S");

                        log.WriteLog("check_BMR_BackupStatus => BMR_Prop.BMR_INIProgress : " + BMR_Prop.BMR_INIProgress, LOG0, DEBUG_LOG, "S");
                        log.WriteLog("check_BMR_BackupStatus => BMR_Prop.BMR_INIStatus : " + BMR_Prop.BMR_INIStatus, LOG0, DEBUG_LOG, "S");

                        // For backup type 4 with bReverseSplit set, the status label shows the
                        // volume and current progress text on every pass, using culture text from
                        // ini_Culture when RKey.strCulture is not "English US".
                        if (BackupSet_Info.BackupType == 4 && bReverseSplit == true) //if split backup type
                        {
                            if (!string.IsNullOrEmpty(BMR_Prop.BMR_INIProgress))
                            {
                                if (RKey.strCulture != "English US")
                                {
                                    if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                    {
                                        // The third argument is the fallback text used when the
                                        // culture file has no entry.
                                        UpdateToolStripStatus(ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup") + "...");
                                    }
                                    else
                                        StatuslblBackup.Text = BMR_Prop.BMR_SourceVolume + ini_Culture.IniReadValue("frmZalroVel", "StatuslblBackup2", "Volume Backup is in progress") + "...(" + BMR_Prop.BMR_INIProgress + ")";
                                }
                                else if (sBackupProgressStatus.ToUpper() == "CANCEL")
                                {
                                    UpdateToolStripStatus("Cancelling backup...");
                                }
                                else
                                    StatuslblBackup.Text = BMR_Prop.BMR_SourceVolume + " Volume Backup is in progress...(" + BMR_Prop.BMR_INIProgress + ")";
                            }
                            // Forces a repaint so the new label text shows while this loop keeps
                            // running.
                            this.Refresh();
                        }

                        // Any non-empty status other than the in-progress texts and the success
                        // text ends the loop, either with "retry" or as a warning.
                        if (BMR_Prop.BMR_INIStatus != "Preparing backup container.." && BMR_Prop.BMR_INIStatus != "Backing up.." && !BMR_Prop.BMR_INIStatus.ToLower().Contains("Backup operation finished successfully!".ToLower()) && !string.IsNullOrEmpty(BMR_Prop.BMR_INIStatus))
                        {
                            // A status containing "0x800" is retried while bmrRetry is 0, 1 or 2.
                            // If bmrRetry starts at 0, the counter goes 0→1, 1→2, 2→3, so the
                            // fourth such failure is recorded as a warning. bmrRetry is not reset
                            // in this method.
                            if (BMR_Prop.BMR_INIStatus.ToLower().Contains("0x800"))
                            {
                                if (bmrRetry <= 2)
                                {
                                    bmrRetry += 1;
                                    log.WriteLog("Retry (" + bmrRetry + ") for volume: " + BMR_Prop.BMR_SourceVolume.ToString() + " - Reason: " + BMR_Prop.BMR_INIStatus.ToString(), LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("1 Retry (" + bmrRetry + ") for volume: " + BMR_Prop.BMR_SourceVolume.ToString() + " - Reason: " + BMR_Prop.BMR_INIStatus.ToString(), LOG0, SESSION_LOG, "S");
                                    // Returning "retry" hands the decision to run the backup again
                                    // to the caller; nothing is counted as a warning on this path.
                                    sResult = "retry";
                                    break;
                                }
                                else
                                {
                                    log.WriteLog("WARN - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("WARN 1 - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, SESSION_LOG, "S");
                                    // A warning adds an audit entry and raises
                                    // Counter.Scan_ExcpCount by one, the same as in the
                                    // parameterless overload.
                                    Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), BMR_Prop.BMR_INIStatus.ToString(), 955, 0);
                                    Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                                    break;
                                }

                            }
                            else
                            {
                                log.WriteLog("WARN - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                                log.WriteLog("WARN 2 - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, SESSION_LOG, "S");
                                Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), BMR_Prop.BMR_INIStatus.ToString(), 955, 0);
                                Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                                break;
                            }
                        }
                        else if (BMR_Prop.BMR_INIStatus.ToLower().Contains("error") || BMR_Prop.BMR_INIStatus.ToLower().Contains("failed"))
                        {
                            if (BMR_Prop.BMR_INIStatus.ToLower().Contains("0x800"))
                            {
                                if (bmrRetry <= 2)
                                {
                                    bmrRetry += 1;
                                    log.WriteLog("Retry (" + bmrRetry + ") for volume: " + BMR_Prop.BMR_SourceVolume.ToString() + " - Reason: " + BMR_Prop.BMR_INIStatus.ToString(), LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("2 Retry (" + bmrRetry + ") for volume: " + BMR_Prop.BMR_SourceVolume.ToString() + " - Reason: " + BMR_Prop.BMR_INIStatus.ToString(), LOG0, SESSION_LOG, "S");
                                    sResult = "retry";
                                    break;
                                }
                                else
                                {
                                    log.WriteLog("WARN - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                                    log.WriteLog("WARN 3 - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                                    Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), BMR_Prop.BMR_INIStatus.ToString(), 955, 0);
                                    Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                                    break;
                                }
                            }
                            else
                            {
                                log.WriteLog("WARN - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                                log.WriteLog("WARN 4 - " + BMR_Prop.BMR_INIStatus + " for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                                Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), BMR_Prop.BMR_INIStatus.ToString(), 955, 0);
                                Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                                break;
                            }

                        }
                        else if (BMR_Prop.BMR_INIStatus.ToLower().Contains("Bad blocks found".ToLower()) && BMR_Prop.BMR_INIProgress == "100.00%")
                        {
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIProgress, LOG0, SESSION_LOG, "S");
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIStatus, LOG0, SESSION_LOG, "S");
                            try
                            {
                                // The second ':'-separated piece is the count: "Bad blocks found:
                                // 3" adds 3 to intScanWarningCount, and unparsable text adds
                                // nothing.
                                string[] arrVal = BMR_Prop.BMR_INIStatus.Split(':');
                                if (arrVal.Length >= 2)
                                {
                                    string sScanCount = arrVal[1].TrimEnd((char[])null).TrimStart((char[])null);
                                    int iScanCount = 0;
                                    if (int.TryParse(sScanCount, out iScanCount))
                                    {
                                        intScanWarningCount = intScanWarningCount + iScanCount;
                                    }

                                }
                            }
                            catch (Exception)
                            {
                                // ignore parsing warning
                            }
                            log.WriteLog("WARN: Volume verification failed. One or more bad blocks may indicate drive failure likely. for volume: " + BMR_Prop.BMR_SourceVolume.ToString(), LOG0, BACKUP_LOG, "S");
                            Append_BackupAuditLog(BMR_Prop.BMR_SourceVolume.ToString(), "Volume verification failed. One or more bad blocks may indicate drive failure likely.",
                                                    955, 0);
                            Counter.Scan_ExcpCount = Counter.Scan_ExcpCount + 1;
                            break;
                        }
                        else if (BMR_Prop.BMR_INIStatus.ToLower().Contains("Backup operation finished successfully!".ToLower()) && BMR_Prop.BMR_INIProgress == "100.00%")
                        {
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIProgress, LOG0, SESSION_LOG, "S");
                            log.WriteLog("BMR Completed Successfully - " + BMR_Prop.BMR_INIStatus, LOG0, SESSION_LOG, "S");
                            break;
                        }
                        else
                        {
                            // Reached for in-progress texts, an empty status, or success text
                            // before progress reaches "100.00%".
                            log.WriteLog("check_BMR_BackupStatus => Continue...", LOG0, DEBUG_LOG, "S");
                        }
                    }
                    else
                    {
                        log.WriteLog("File not exists - " + BMR_Prop.BMR_INIPath, LOG0, BACKUP_LOG, "");
                    }

                } while (BMR_Prop.BMR_INIStatus != "Backup operation finished successfully!");
            }
            catch (Exception MainStrExp)
            {
                log.WriteLog("Excp(check_BMR_BackupStatus) - " + MainStrExp.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
            // "retry" only from the two "0x800" branches; "" otherwise.
            return sResult;
        }
        /// <summary>
        /// Update the progress bar with percentage
        /// </summary>
        private void Update_ProgressBar_Scan(string sPercent)
        {
            try
            {
                // Holds the whole-number part of the percentage, for both the bar and the label.
                int itempPercent = 0;
                log.WriteLog("Update_ProgressBar_Scan() - " + sPercent, LOG0, DEBUG_LOG, "S");
                if (!string.IsNullOrEmpty(sPercent))
                {
                    // Keeps the text before the last '.', so "45.67%" gives 45. Text with no '.'
                    // makes Substring throw, and the empty catch leaves the bar unchanged.
                    if (int.TryParse(sPercent.Substring(0, sPercent.LastIndexOf('.')), out itempPercent))
                    {
                        // Setting the range on every call keeps any value from 0 to 100 valid. A
                        // negative number still throws on assignment and is swallowed.
                        pgBarScanning.Minimum = 0;
                        pgBarScanning.Maximum = 100;

                        // Values above 100 are clamped for the bar only, e.g. "120.0%" shows a
                        // full bar.
                        if (itempPercent >= 100)
                        {
                            pgBarScanning.Value = 100;
                        }
                        else
                        {
                            pgBarScanning.Value = itempPercent;
                        }
                        // The label shows the unclamped integer, so "120.0%" is shown as "120%".
                        lblFileSelectedPerct.Text = Convert.ToString(itempPercent) + "%";
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Converts size text whose first space-separated token is a whole number into bytes, using
        /// powers of 1024; it returns 0 for empty or unparsable text.
        /// </summary>
        private long calc_BMR_DriveSize(string sDiskSpace)
        {
            long VolumeTotalSize = 0;
            try
            {
                log.WriteLog("Calling(calc_BMR_DriveSize) - " + sDiskSpace, LOG3, SESSION_LOG, "S");
                if (!string.IsNullOrEmpty(sDiskSpace))
                {
                    // Only the first token is parsed, so "1.5 TB" fails and returns 0 because
                    // TryParse sets the value to 0 on failure.
                    if (long.TryParse(sDiskSpace.Split(' ')[0], out VolumeTotalSize))
                    {
                        // The unit is found anywhere in the text and tested from largest to
                        // smallest; a number with no TB, GB or MB unit is returned as is.
                        if (sDiskSpace.Contains("TB"))
                        {
                            // Example: "2 TB" gives 2 × 1024⁴ = 2,199,023,255,552 bytes; the
                            // arithmetic is done in long because the first operand is long.
                            VolumeTotalSize = VolumeTotalSize * 1024 * 1024 * 1024 * 1024;
                        }
                        else if (sDiskSpace.Contains("GB"))
                        {
                            // Example: "500 GB" gives 500 × 1024³ = 536,870,912,000 bytes.
                            VolumeTotalSize = VolumeTotalSize * 1024 * 1024 * 1024;
                        }
                        else if (sDiskSpace.Contains("MB"))
                        {
                            // Example: "750 MB" gives 750 × 1024² = 786,432,000 bytes.
                            VolumeTotalSize = VolumeTotalSize * 1024 * 1024;
                        }
                    }
                }
            }
            catch (Exception MainStrExp)
            {
                log.WriteLog("Excp(calc_BMR_DriveSize) - " + MainStrExp.Message.ToString(), LOG0, DEBUG_LOG, "S");
            }
            return VolumeTotalSize;
        }
    }

}
