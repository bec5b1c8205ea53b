/*
 * Handles the pause/resume and cancel buttons of the backup progress form and supplies helpers the
 * form uses while a backup runs. Pause, resume and cancel reach the backup work only through the
 * shared string sBackupProgressStatus, whose values are "Pause", "Resume" and "Cancel". Each
 * handler also restyles the button, tooltip, status label and progress bar, and writes an
 * event-log entry. Cancel asks for confirmation, moves a paused backup through "Resume" to
 * "Cancel", and then calls AbortTransfer on the transfer object. The other helpers format elapsed
 * times and byte counts, read the BackupAudit and Preferences tables into shared settings, and
 * take the product name from rcap.ini.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Experimental.IO;
using Microsoft.Win32;
using VelreVel;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Chooses pause or resume from lblPause.Text, not from sBackupProgressStatus. Every branch
        /// therefore changes the label together with the status; otherwise the next click would
        /// repeat the same action.
        /// </summary>
        private void btnPause_Click(object sender, EventArgs e)
        {
            progressBar.Style = ProgressBarStyle.Marquee;
            if (lblPause.Text == "Pause")
            {
                // Only this shared string is seen by the rest of the backup; the remaining lines
                // of this branch change the display and the log.
                sBackupProgressStatus = "Pause";
                lblPause.Text = "Resume";
                // The image is swapped only when the file exists, so a missing images folder keeps
                // the previous image instead of making Image.FromFile throw.
                if (File.Exists(DBConn.DB_Path + "/images/resume.jpg"))
                {
                    btnPause.BackgroundImage = Image.FromFile(DBConn.DB_Path + "/images/resume.jpg");
                }
                // For non-US cultures the text comes from the culture INI under section
                // frmZalroVel, with the English text passed as the third argument of IniReadValue,
                // the same text the English US branch uses directly.
                if (RKey.strCulture != "English US")
                {
                    toolTip1.SetToolTip(btnPause, ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt21", "Resume Backup"));
                }
                else
                {
                    toolTip1.SetToolTip(btnPause, "Resume Backup");
                }
                if (RKey.strCulture != "English US")
                {
                    lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "RM6", "Backup Paused.");
                }
                else
                {
                    lblProgress.Text = "Backup Paused.";
                }
                // Dark orange marks the paused state, and the bar is stopped and emptied; each
                // resume path sets the colour back to #008000 and the bar to Marquee.
                lblProgress.ForeColor = Color.DarkOrange;
                progressBar.Style = ProgressBarStyle.Continuous;
                progressBar.Value = 0;
                // Writes the pause to the event log with product name, version and backup set
                // name; the resume entries below pass 5006 where this one passes 5005, with the
                // other numeric arguments unchanged.
                rbEventsLog.WriteEventLog(RKey.ProductName + "(" + RKey.SVERSION + ") - Backup Paused. " + Environment.NewLine + Environment.NewLine + "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine, 4, 5005, RKey.ProductName);
            }
            else
            {
                // When the resource monitor is shown and resume is set, resuming first asks the
                // user through Custommsgbox, and the static Custommsgbox.taginfo picks one of two
                // resume paths. If taginfo is neither 0 nor 1, the backup stays paused and only
                // the label colour changes.
                if (showresmon && resume)
                {
                    lblProgress.ForeColor = ColorTranslator.FromHtml("#008000");
                    Custommsgbox reso = new Custommsgbox();
                    reso.MessageResults(reso.rbClearOnce);
                    if (Custommsgbox.taginfo == 0)
                    {
                        // Choice 0 sets ClearOnce and saves the current memory and CPU thresholds
                        // to BackupSetUp.ini under NGClient, then zeroes them in memory so this
                        // run continues with no thresholds.
                        ClearOnce = true;
                        INIFile ini = new INIFile(AppendBS(gsClientPath) + "BackupSetUp.ini");
                        // The writes come before the zeroing on the next lines; in the reverse
                        // order the INI would receive 0 instead of the thresholds in use.
                        ini.IniWriteValue("NGClient", "MemoryThreshold", Convert.ToString(BackupSetUp_INI_Info.Memorythreshold));
                        ini.IniWriteValue("NGClient", "CpuThreshold", Convert.ToString(BackupSetUp_INI_Info.Cputhreshold));
                        BackupSetUp_INI_Info.Memorythreshold = 0;
                        BackupSetUp_INI_Info.Cputhreshold = 0;
                        // Turning off both toggles and clearing showresmon and resume sends any
                        // later resume click down the plain path at the end of this method.
                        toogleswitchmem.Checked = false;
                        togggleswitchcpu.Checked = false;
                        showresmon = false;
                        resume = false;
                        Hidesourcemonitor();
                        PlainAndSimpleStyleToggleSwitch.Checked = false;
                        sBackupProgressStatus = "Resume";
                        lblPause.Text = "Pause";
                        if (File.Exists(DBConn.DB_Path + "/images/pause.jpg"))
                        {
                            btnPause.BackgroundImage = Image.FromFile(DBConn.DB_Path + "/images/pause.jpg");
                        }
                        if (RKey.strCulture != "English US")
                        {
                            toolTip1.SetToolTip(btnPause, ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt22", "Pause Backup"));
                        }
                        else
                        {
                            toolTip1.SetToolTip(btnPause, "Pause Backup");
                        }
                        if (RKey.strCulture != "English US")
                        {
                            // The ellipsis is appended after the lookup, so the default text gives
                            // the same result as the English branch.
                            lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt3", "Please wait while backup is processing") + "...";
                        }
                        else
                        {
                            lblProgress.Text = "Please wait while backup is processing...";
                        }
                        progressBar.Style = ProgressBarStyle.Marquee;
                        rbEventsLog.WriteEventLog(RKey.ProductName + "(" + RKey.SVERSION + ") - Backup Resumed. " + Environment.NewLine + Environment.NewLine + "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine, 4, 5006, RKey.ProductName);
                    }
                    else if (Custommsgbox.taginfo == 1)
                    {
                        // Choice 1 runs the same resume steps as choice 0 but sets ClearOnce false
                        // and leaves the thresholds both unsaved and unchanged in memory.
                        ClearOnce = false;
                        toogleswitchmem.Checked = false;
                        togggleswitchcpu.Checked = false;
                        showresmon = false;
                        resume = false;
                        Hidesourcemonitor();
                        PlainAndSimpleStyleToggleSwitch.Checked = false;
                        sBackupProgressStatus = "Resume";
                        lblPause.Text = "Pause";
                        if (File.Exists(DBConn.DB_Path + "/images/pause.jpg"))
                        {
                            btnPause.BackgroundImage = Image.FromFile(DBConn.DB_Path + "/images/pause.jpg");
                        }
                        if (RKey.strCulture != "English US")
                        {
                            toolTip1.SetToolTip(btnPause, ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt22", "Pause Backup"));
                        }
                        else
                        {
                            toolTip1.SetToolTip(btnPause, "Pause Backup");
                        }
                        if (RKey.strCulture != "English US")
                        {
                            lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt3", "Please wait while backup is processing") + "...";
                        }
                        else
                        {
                            lblProgress.Text = "Please wait while backup is processing...";
                        }
                        progressBar.Style = ProgressBarStyle.Marquee;
                        rbEventsLog.WriteEventLog(RKey.ProductName + "(" + RKey.SVERSION + ") - Backup Resumed. " + Environment.NewLine + Environment.NewLine + "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine, 4, 5006, RKey.ProductName);
                    }
                }
                else
                {
                    // Plain resume, used when the resource monitor is not involved: the running
                    // state is restored at once without any dialog.
                    lblProgress.ForeColor = ColorTranslator.FromHtml("#008000");
                    sBackupProgressStatus = "Resume";
                    lblPause.Text = "Pause";
                    if (File.Exists(DBConn.DB_Path + "/images/pause.jpg"))
                    {
                        btnPause.BackgroundImage = Image.FromFile(DBConn.DB_Path + "/images/pause.jpg");
                    }
                    if (RKey.strCulture != "English US")
                    {
                        toolTip1.SetToolTip(btnPause, ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt22", "Pause Backup"));
                    }
                    else
                    {
                        toolTip1.SetToolTip(btnPause, "Pause Backup");
                    }
                    if (RKey.strCulture != "English US")
                    {
                        lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt3", "Please wait while backup is processing") + "...";
                    }
                    else
                    {
                        lblProgress.Text = "Please wait while backup is processing...";
                    }
                    progressBar.Style = ProgressBarStyle.Marquee;
                    rbEventsLog.WriteEventLog(RKey.ProductName + "(" + RKey.SVERSION + ") - Backup Resumed. " + Environment.NewLine + Environment.NewLine + "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine, 4, 5006, RKey.ProductName);
                }
            }
        }
        /// <summary>
        /// One button either ends the application or cancels the backup, depending on
        /// lblClose.Text. Cancelling needs a Yes from a confirmation box, then sets the status to
        /// Cancel, asks the transfer object to abort and disables both buttons.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            string strText = string.Empty;
            string strCaption = string.Empty;
            if (lblClose.Text == "Close")
            {
                try
                {
                    // Environment.Exit ends the process and does not return, so the later calls
                    // run only if it throws. Each call is wrapped so that a failure falls through
                    // to the next, milder shutdown step.
                    Environment.Exit(1);
                }
                catch
                {
                }
                try
                {
                    Application.ExitThread();
                }
                catch
                {
                }
                try
                {
                    Application.Exit();
                }
                catch
                {
                }
                try
                {
                    this.Close();
                }
                catch
                {
                }
            }
            else
            {
                // Builds the warning from five culture INI entries, joined with
                // Environment.NewLine; the English US text below uses \n inside one literal
                // instead.
                if (RKey.strCulture != "English US")
                {
                    strCaption = ini_Culture.IniReadValue("frmZalroVel", "Msgcaption", "Cancel Process");
                    strText = ini_Culture.IniReadValue("frmZalroVel", "Msg1", "Warning") + ":" + ini_Culture.IniReadValue("frmZalroVel", "Msg2", "Cancelling will prevent the backup integrity checks.") + System.Environment.NewLine
                         + ini_Culture.IniReadValue("frmZalroVel", "Msg3", "We strongly recommend you continue the backup.") + System.Environment.NewLine
                         + ini_Culture.IniReadValue("frmZalroVel", "Msg4", "If  you cancel the backup, please re-run it at a later date.") + System.Environment.NewLine + System.Environment.NewLine
                         + ini_Culture.IniReadValue("frmZalroVel", "Msg5", "Do you want to cancel the backup?");
                }
                else
                {
                    strCaption = "Cancel Process";
                    strText = "Warning: Cancelling will prevent the backup integrity checks.\n We strongly recommend you continue the backup.\n If  you cancel the backup, please re-run it at a later date.\n \n Do you want to cancel the backup?";
                }
                // Only a Yes answer changes anything; No leaves the status, the buttons and the
                // transfer as they were.
                if (MessageBox.Show(strText, strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // A paused backup is switched to Resume first, and Thread.Sleep blocks this UI
                    // thread for 5000 ms, so the status reads Resume for five seconds before it
                    // becomes Cancel.
                    if (sBackupProgressStatus == "Pause")
                    {
                        sBackupProgressStatus = "Resume";
                        Thread.Sleep(5000);
                    }
                    sBackupProgressStatus = "Cancel";
                    if (RKey.strCulture != "English US")
                    {
                        lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt5", "Cancelling backup");
                    }
                    else
                    {
                        lblProgress.Text = "Cancelling backup...";
                    }
                    // Pause is disabled as soon as cancelling starts, so the status can no longer
                    // be switched to Pause or Resume.
                    btnPause.Enabled = false;
                    rbEventsLog.WriteEventLog(RKey.ProductName + "(" + RKey.SVERSION + ") - User Canceled Backup. " + Environment.NewLine + Environment.NewLine + "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine, 2, 5004, RKey.ProductName);
                    // A TransferLibrary is created when none exists, so AbortTransfer always has
                    // an object to be called on.
                    if (objTransfer == null)
                    {
                        objTransfer = new TransferLibrary();
                    }
                    // The status was set to Cancel just above, so this check passes here; ToUpper
                    // makes the comparison ignore case.
                    if (sBackupProgressStatus.ToUpper() == "CANCEL")
                    {
                        objTransfer.AbortTransfer();
                    }
                    // Disabling Cancel last stops a second click from showing the dialog again
                    // while the abort is under way.
                    btnCancel.Enabled = false;
                }//End Dialog result
            }//End If Cancel
        }//End btnCancel_Click
        #region "FORM Events"
        //Add-on to correct processbar display only
        protected override CreateParams CreateParams
        {
            get
            {
                // The base parameters are kept and only the extended-style bit is ORed in, so
                // every other style the form sets is preserved.
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED  
                return cp;
            }
        }
        #endregion
        //Disable/enable controls while edit variables
        private void EnableControls(bool bStatus)
        {
            // Shows or hides the three progress bars and their three percentage labels together:
            // true shows all six and false hides all six.
            pgBarScanning.Visible = bStatus;
            pgBarPrepared.Visible = bStatus;
            pgBarTransferred.Visible = bStatus;
            lblFileTransferredPerct.Visible = bStatus;
            lblFilePreparedPerct.Visible = bStatus;
            lblFileSelectedPerct.Visible = bStatus;
        }
        #region "ToolTip"
        /// <summary>
        /// Sets the tooltips of the form's labels, bars, buttons, close-on-finish check box and log
        /// link. Non-US cultures read each text from the culture INI with the English text as the
        /// third argument, and any exception is written to the session log instead of being thrown
        /// to the caller.
        /// </summary>
        protected void BackupProgressToolTip()
        {
            try
            {
                if (RKey.strCulture != "English US")
                {
                    toolTip1.SetToolTip(lblBackupSetName, ini_Culture.IniReadValue("frmZalroVel", "lblBackupSetNameTip", "Backup set name"));
                    toolTip1.SetToolTip(this.lblProgress, ini_Culture.IniReadValue("frmZalroVel", "lblProgressTip", "Processing status") + "...");
                    toolTip1.SetToolTip(this.progressBar, ini_Culture.IniReadValue("frmZalroVel", "progressBarTip", "Backup progress") + "...");
                    toolTip1.SetToolTip(this.lblFileSelected, ini_Culture.IniReadValue("frmZalroVel", "lblFileSelectedTip", "Files Selected"));
                    toolTip1.SetToolTip(this.lblBytesSelected, ini_Culture.IniReadValue("frmZalroVel", "lblBytesSelectedTip", "Bytes Selected"));
                    toolTip1.SetToolTip(this.lblFilePrepared, ini_Culture.IniReadValue("frmZalroVel", "lblFilePreparedTip", "Files Prepared"));
                    toolTip1.SetToolTip(this.lblBytesPrepared, ini_Culture.IniReadValue("frmZalroVel", "lblBytesPreparedTip", "Bytes Prepared"));
                    toolTip1.SetToolTip(this.lblFileTransferred, ini_Culture.IniReadValue("frmZalroVel", "lblFileTransferredTip", "Files Transferred"));
                    toolTip1.SetToolTip(this.lblBytesTransferred, ini_Culture.IniReadValue("frmZalroVel", "lblBytesTransferredTip", "Bytes Transferred"));
                    toolTip1.SetToolTip(this.btnPause, ini_Culture.IniReadValue("frmZalroVel", "btnPauseTip", "Pause Backup"));
                    toolTip1.SetToolTip(this.btnCancel, ini_Culture.IniReadValue("frmZalroVel", "btnCancelTip", "Cancel Backup"));
                    toolTip1.SetToolTip(chkCloseBackupFinish, ini_Culture.IniReadValue("frmZalroVel", "chkCloseBackupFinishTip", "Select this option if you want the client to close automatically upon completion."));
                    toolTip1.SetToolTip(lnkViewLogs, ini_Culture.IniReadValue("frmZalroVel", "lnkViewLogs1", "Click here to view logs"));
                }
                else
                {
                    toolTip1.SetToolTip(lblBackupSetName, "Backup set name");
                    toolTip1.SetToolTip(this.lblProgress, "Processing status...");
                    toolTip1.SetToolTip(this.progressBar, "Backup progress...");
                    toolTip1.SetToolTip(this.lblFileSelected, "Files Selected");
                    toolTip1.SetToolTip(this.lblBytesSelected, "Bytes Selected");
                    toolTip1.SetToolTip(this.lblFilePrepared, "Files Prepared");
                    toolTip1.SetToolTip(this.lblBytesPrepared, "Bytes Prepared");
                    toolTip1.SetToolTip(this.lblFileTransferred, "Files Transferred");
                    toolTip1.SetToolTip(this.lblBytesTransferred, "Bytes Transferred");
                    toolTip1.SetToolTip(this.btnPause, "Pause Backup");
                    toolTip1.SetToolTip(this.btnCancel, "Cancel Backup");
                    toolTip1.SetToolTip(this.chkCloseBackupFinish, "Select this option if you want the client to close automatically upon completion.");
                    toolTip1.SetToolTip(this.lnkViewLogs, "Backup Set Name");
                    toolTip1.SetToolTip(this.lnkViewLogs, "Click here to view logs");
                }
            }//End Try
            catch (Exception ex)
            {
                /* Write the session log */
                log.WriteLog("Error(BackupProgressToolTip() - " + ex.Message, LOG0, SESSION_LOG, "");
            }
        }//End BackupProgressToolTip()
        #endregion
        #region "Completed time calculation"
        /// <summary>
        /// Builds a span from the stored ElapsedDays, ElapsedHours, ElapsedMinutes and
        /// ElapsedSeconds, adds sw1's elapsed time, and prints days, hours, minutes and seconds as
        /// colon-separated fields of at least two digits. Example: 0 d 1 h 59 m 30 s plus 45 s on
        /// sw1 carries into 00:02:00:15. On any exception the empty string is returned.
        /// </summary>
        public string FormattedTimeFromMilliSecond(System.TimeSpan t)
        {
            string FormattedTime = "";           
            try
            {
                t = new System.TimeSpan(ElapsedDays, ElapsedHours, ElapsedMinutes, ElapsedSeconds).Add(sw1.Elapsed);
                FormattedTime = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}", t.Days, t.Hours, t.Minutes, t.Seconds);
            }//End Try
            catch (Exception ex)
            {
            }//End Catch
            return FormattedTime;
        }//End FormattedTimeFromMilliSecond()
        /// <summary>
        /// Works like FormattedTimeFromMilliSecond but also includes ElapsedMilliSeconds, adds
        /// swScanDB, and appends a fifth field for milliseconds. D2 only pads to two digits, so 7
        /// ms prints as 07 and 250 ms as 250; on an exception the result is empty.
        /// </summary>
        public string FormattedTimeFromMilliSecond_DB(System.TimeSpan t)
        {
            string FormattedTimeFromMilliSecond_DB = "";        
            try
            {
               t = new System.TimeSpan(ElapsedDays, ElapsedHours, ElapsedMinutes, ElapsedSeconds, ElapsedMilliSeconds).Add(swScanDB.Elapsed);
                FormattedTimeFromMilliSecond_DB = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}:{4:D2}", t.Days, t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
            }
            catch (Exception ex)
            { }
            return FormattedTimeFromMilliSecond_DB;
        }
        /// <summary>
        /// Same calculation and format as FormattedTimeFromMilliSecond_DB, timed by swPrepDB.
        /// </summary>
        public string FormattedTimeFromMilliSecond_DBPrep(System.TimeSpan t)
        {
            string FormattedTimeFromMilliSecond_DBPrep = "";
            try
            {
                t = new System.TimeSpan(ElapsedDays, ElapsedHours, ElapsedMinutes, ElapsedSeconds, ElapsedMilliSeconds).Add(swPrepDB.Elapsed);
                FormattedTimeFromMilliSecond_DBPrep = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}:{4:D2}", t.Days, t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
            }
            catch (Exception ex)
            { }
            return FormattedTimeFromMilliSecond_DBPrep;
        }
        /// <summary>
        /// Same calculation and format as FormattedTimeFromMilliSecond_DB, timed by swCompDB.
        /// </summary>
        public string FormattedTimeFromMilliSecond_DBComp(System.TimeSpan t)
        {
            string FormattedTimeFromMilliSecond_DBComp = "";
            try
            {
                t = new System.TimeSpan(ElapsedDays, ElapsedHours, ElapsedMinutes, ElapsedSeconds, ElapsedMilliSeconds).Add(swCompDB.Elapsed);
                FormattedTimeFromMilliSecond_DBComp = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}:{4:D2}", t.Days, t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
            }
            catch (Exception ex)
            { }
            return FormattedTimeFromMilliSecond_DBComp;
        }
        /// <summary>
        /// Same calculation and format as FormattedTimeFromMilliSecond_DB, timed by swTransDB.
        /// </summary>
        public string FormattedTimeFromMilliSecond_DBTrans(System.TimeSpan t)
        {
            string FormattedTimeFromMilliSecond_DBTrans = "";
            try
            {
                t = new System.TimeSpan(ElapsedDays, ElapsedHours, ElapsedMinutes, ElapsedSeconds, ElapsedMilliSeconds).Add(swTransDB.Elapsed);
                FormattedTimeFromMilliSecond_DBTrans = string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}:{4:D2}", t.Days, t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
            }
            catch (Exception ex)
            { }
            return FormattedTimeFromMilliSecond_DBTrans;
        }
        #endregion
        #region "CommaSeperator"
        /// <summary>
        /// Parses the text as a 64-bit integer and formats it with group separators and no decimals
        /// in the current culture, so "1234567" becomes "1,234,567" under en-US. Empty, non-numeric
        /// or out-of-range text throws, because nothing is caught here.
        /// </summary>
        public string ToFormattedThousands(string number)
        {
            return Convert.ToInt64(number).ToString("N0");
        }
        #endregion
        #region "File Size calculation"
        /// <summary>
        /// Negative values recurse on the negated value and get a minus prefix, and zero returns
        /// early because the logarithm of 0 is negative infinity. mag is the base-1024 logarithm
        /// truncated toward zero, and the value is divided by 1024 raised to mag. Example:
        /// 1,572,864 gives log ≈ 2.07, mag 2, and 1,572,864 / 1,048,576 = 1.5, printed as "1.50"
        /// followed by SizeSuffixes[2].
        /// </summary>
        private static string SizeSuffix(Int64 value)
        {
            try
            {
                if (value < 0) { return "-" + SizeSuffix(-value); }
                if (value == 0) { return "0.0 bytes"; }
                //mag is 0 for bytes, 1 for KB, 2, for MB, etc.
                int mag = (int)Math.Log(value, 1024);
                //1L << (mag * 10) == 2 ^ (10 * mag) 
                //[i.e. the number of bytes in the unit corresponding to mag]
                decimal adjustedSize = (decimal)value / (1L << (mag * 10));
                return string.Format("{0:n2} {1}",
                   adjustedSize,
                     SizeSuffixes[mag]);
            }
            catch
            {
            }
            // Reached only when something in the try throws; the n2 format has no effect on a
            // string argument, so this returns "0.0 bytes".
            return string.Format("{0:n2} {1}",
                       "0.0",
                        "bytes");
        }
        //New Function to convert Bytes to any approriate size         
        private static string BytesToString(long byteCount)
        {
            // Seven suffixes reach EB, which covers the full long range: long.MaxValue is about 8
            // EB and gives magnitude 6.
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

            //If zero bytes, return 0 bytes
            if (byteCount == 0) return "0 "+suf[0];

            //Get magnitude (positive)
            long bytes = Math.Abs(byteCount);

            //Get correct size suffix
            int magnitude = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));

            // Math.Round rounds midpoints to even by default, so a quotient of exactly 1.25
            // becomes 1.2, not 1.3.
            double adjustedSize = Math.Round((bytes / Math.Pow(1024, magnitude)), 1);

            //Return result with sign of original
            return (Math.Sign(byteCount) * adjustedSize) + " " + suf[magnitude];
        }
        #endregion
        /// <summary>
        /// Returns false only when BackupAudit holds at least one row for SetID; a null result, an
        /// empty table or an exception all give true. Errors whose messages match the listed
        /// database conditions are also stored in sScan_DBError and passed to
        /// WriteBackupErrorinSessioninfo.
        /// </summary>
        public bool getBackupauditdtls(int SetID)
        {
            System.Data.DataTable objDataTable = new System.Data.DataTable();            
            try
            {                
                objDataTable = RBScanningDAL.get_Data("SELECT * FROM BackupAudit WHERE SetNameID=" + SetID, "BackupAudit");                
                if (objDataTable != null)
                {
                    if (objDataTable.Rows.Count > 0)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    try
                    {
                        objDataTable.Dispose();
                    }
                    catch (Exception Ex)
                    {
                        if (Ex.Message.ToString().ToLower().Contains("system resource exceeded") || Ex.Message.ToString().ToLower().Contains("unspecified error") || Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = Ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                    }
                }
            }//End Try
            catch (Exception ex)
            {
                // Messages are lower-cased before being matched against these three texts; other
                // exceptions only reach the session log on the next line.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Error(getBackupAuditDetails) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }
            objDataTable = null;            
            return true;
        }//End getBackupauditdtls()
        /// <summary>
        /// Loads the first Preferences row into the shared Preferences settings and derives the
        /// working folders from it. Only row 0 is read, and an empty table leaves every setting
        /// unchanged. Database errors are handled in the same way as in getBackupauditdtls.
        /// </summary>
        public void getpreftabdatils()
        {
            DataTable objDataTable = new DataTable();
            try
            {
                objDataTable = RBScanningDAL.get_Data("SELECT * FROM Preferences", "Preferences");
                if (objDataTable != null)
                {
                    if (objDataTable.Rows.Count > 0)
                    {
                        // Convert.ToString turns a DBNull into an empty string, but
                        // Convert.ToInt16 throws on DBNull. A null EncryptMethod therefore skips
                        // every later assignment and goes straight to the outer catch.
                        Preferences.EncryptPW = Convert.ToString(objDataTable.Rows[0]["EncryptPW"]);
                        Preferences.EncryptMethod = Convert.ToInt16(objDataTable.Rows[0]["EncryptMethod"]);
                        Preferences.TempPath = Convert.ToString(objDataTable.Rows[0]["TempPath"]);
                        Preferences.PatchRefPath = Convert.ToString(objDataTable.Rows[0]["PatchRefPath"]);
                        Preferences.FtpUserName = Convert.ToString(objDataTable.Rows[0]["FtpLogin"]);
                        // The FtpLogin value is passed by reference to DecryptBYTES through a
                        // local copy, and the returned text replaces Preferences.FtpUserName.
                        DESBytes.clsDESBytes objDESBytes = new DESBytes.clsDESBytes();
                        string sDecrypt = Preferences.FtpUserName;
                        Preferences.FtpUserName = objDESBytes.DecryptBYTES(ref sDecrypt);
                        try
                        {
                            // The lock fields are reset to empty and UnLocked first. Locked is set
                            // only when a non-empty value comes back from decryption, and any
                            // exception in this block leaves LockStatus at UnLocked.
                            Preferences.LMFLock = "";
                            Preferences.LockStatus = LockStatus.UnLocked;
                            Preferences.LMFLock = Convert.ToString(objDataTable.Rows[0]["LMFLock"] == DBNull.Value ? "" : Convert.ToString(objDataTable.Rows[0]["LMFLock"]));
                            if (!string.IsNullOrEmpty(Preferences.LMFLock))
                            {
                                sDecrypt = Preferences.LMFLock;
                                Preferences.LMFLock = objDESBytes.DecryptBYTES(ref sDecrypt);
                            }
                            if (!string.IsNullOrEmpty(Preferences.LMFLock))
                            {
                                Preferences.LockStatus = LockStatus.Locked;
                            }
                        }//End Try
                        catch
                        { }//End Catch
                        // Empty configured paths fall back to fixed folders under C:\Temp, so
                        // Long_Path and DRATEREL_TEMPPATH are always non-empty after this point.
                        if (!string.IsNullOrEmpty(Preferences.TempPath))
                        {
                            BackupSet_Info.Long_Path = AppendBS(Preferences.TempPath) + "LongFileName";
                        }
                        else
                        {
                            BackupSet_Info.Long_Path = @"C:\Temp\LongFileName";
                        }
                        if (!string.IsNullOrEmpty(Preferences.PatchRefPath))
                        {
                            DRATEREL_TEMPPATH = AppendBS(Preferences.PatchRefPath) + "DrateRel";
                        }
                        else
                        {
                            DRATEREL_TEMPPATH = @"C:\Temp\DrateRel";
                        }
                        Preferences.Locks = Convert.ToString(objDataTable.Rows[0]["HowHeard"]);
                        // For the set named "full image backup" (compared case-insensitively),
                        // FIBTempPath replaces TempPath, PatchRefPath and DRATEREL_TEMPPATH,
                        // overriding the values set above. Long_Path keeps the value built from
                        // the original TempPath because it was computed earlier.
                        if (BackupSet_Info.BackupSetName.ToLower() == "full image backup")
                        {
                            try
                            {
                                // If reading FIBTempPath throws, for example for a missing column,
                                // Preferences.FIBTempPath keeps whatever it held before.
                                Preferences.FIBTempPath = Convert.ToString(objDataTable.Rows[0]["FIBTempPath"]);
                            }
                            catch { }
                            if (!string.IsNullOrEmpty(Preferences.FIBTempPath))
                            {
                                FIB_TEMPPATH = AppendBS(Preferences.FIBTempPath) + "DrateRel";
                            }
                            else
                            {
                                FIB_TEMPPATH = @"C:\Temp\DrateRel";
                            }
                            DRATEREL_TEMPPATH = FIB_TEMPPATH;
                            Preferences.PatchRefPath = Preferences.FIBTempPath;
                            Preferences.TempPath = Preferences.FIBTempPath;

                            // sVHDLocation takes the raw FIBTempPath, and the folder is created
                            // when it does not exist. A failure while checking or creating it
                            // clears sVHDLocation to an empty string.
                            sVHDLocation = Preferences.FIBTempPath;
                            try
                            {
                                if (!String.IsNullOrEmpty(sVHDLocation) && !Directory.Exists(sVHDLocation))
                                {
                                    Directory.CreateDirectory(sVHDLocation);
                                }
                            }
                            catch
                            {
                                sVHDLocation = "";
                            }
                        }
                    }

                    // The table is disposed whenever the query returned a table, whether or not it
                    // had any rows.
                    try
                    {
                        objDataTable.Dispose();
                    }
                    catch (Exception Ex)
                    {
                        if (Ex.Message.ToString().ToLower().Contains("system resource exceeded") || Ex.Message.ToString().ToLower().Contains("unspecified error") || Ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                        {
                            sScan_DBError = Ex.Message.ToString();
                            WriteBackupErrorinSessioninfo(sScan_DBError);
                        }
                    }
                }
            }//End Try
            catch (Exception ex)
            {
                // Same filtering as in getBackupauditdtls: only the three matched database
                // messages go to sScan_DBError, and every exception is logged.
                if (ex.Message.ToString().ToLower().Contains("system resource exceeded") || ex.Message.ToString().ToLower().Contains("unspecified error") || ex.Message.ToString().ToLower().Contains("could not update; currently locked"))
                {
                    sScan_DBError = ex.Message.ToString();
                    WriteBackupErrorinSessioninfo(sScan_DBError);
                }
                log.WriteLog("Error(getpreferencesDetails) - " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }//End catch
            objDataTable = null;
        }
        #region "Getting the Product Name"
        /// <summary>
        /// Reads rcap.ini from the database folder line by line and keeps only the last two lines;
        /// the second-to-last line becomes RKey.ProductName. Example: lines A, B and C set
        /// ProductName to B. A missing or zero-length file is skipped, a one-line file leaves
        /// ProductName unchanged, and exceptions go to the session log.
        /// </summary>
        private void GetProductName()
        {
            StreamReader objFile = default(StreamReader);
            Encoding objStreamRead = Encoding.Default;
            string sResult = "", sLicensekey = "", sprevLicensekey = "";
            string sinifile = "rcap.ini";
            string sinipath = "";
            try
            {
                sinipath = AppendBS(DBConn.DB_Path) + sinifile;
                if (Delimon.Win32.IO.File.Exists(sinipath))
                {
                    if ((new FileInfo(sinipath)).Length > 0)
                    {
                        objFile = new StreamReader(sinipath, objStreamRead);
                        //Reading license key into Variable
                        while ((sResult = objFile.ReadLine()) != null)
                        {
                            sprevLicensekey = sLicensekey;
                            sLicensekey = sResult;
                        }
                        objFile.Close();
                        objFile.Dispose();
                        if (!string.IsNullOrEmpty(sprevLicensekey))
                        {
                            RKey.ProductName = sprevLicensekey;
                        }
                    }
                }

            }//End Try
            catch (Exception ex)
            {
                log.WriteLog("Excp(GetProductName()) - Ex : " + ex.Message.ToString(), LOG0, SESSION_LOG, "");
            }//End Catch
        }//End GetProductName()
        #endregion  
    }
}
