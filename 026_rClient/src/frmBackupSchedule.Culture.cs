/*
 * Localizes and lays out the backup schedule form, and handles a few of its smaller events.
 * ChangeCulture opens an INI file named after the current culture and fills each control's text
 * from the "Schedule" and "frmschedulepausesettings" sections, passing English text as the default
 * argument. It then calls position_Controls_Based_On_Culture, which puts controls back at fixed
 * coordinates and, for any culture other than "English US", places them in chains measured from
 * the widths of their neighbours. The hover handlers read their tooltip texts from the same objINI
 * field that ChangeCulture assigns. Checkexceptionscount counts pause-schedule rows for the
 * startup set, and the settings picture box opens the pause settings dialog modally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Npgsql;
using System.IO;

using System.Linq;
using System.Management;
using System.ServiceProcess;
using Delimon.Win32.IO;

using CalbeZo;
using rClient.ExpandCollapsePanel;
using System.Data.OleDb;
using RBSysLibNet82;

namespace rClient
{
    public partial class frmBackupSchedule : System.Windows.Forms.Form
    {
        #region "Change in Language Mode"
        /// <summary>
        /// Several controls are assigned more than once below, so the text a control shows is
        /// whichever assignment runs last. Each IniReadValue call takes a section, a key and
        /// default text.
        /// </summary>
        private void ChangeCulture()
        {
            try
            {
                // The path is Global.ClientDB, then a "Culture" folder, then the culture name with
                // ".ini", joined with Common.AppendBS. For example, the culture "English US"
                // selects a file named "English US.ini".
                objINI = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
                lblHeader.Text = Global.ProductName + Common.Chr(32) + objINI.IniReadValue("Schedule", "lblHeader", "Scheduler");
                lblBackupSet.Text = objINI.IniReadValue("Schedule", "lblBackupSet", "Backup Set");
                // The later lblDate assignment in this method replaces this one, so the text it
                // shows has no appended " : ".
                lblDate.Text = objINI.IniReadValue("Schedule", "lblDate", "Start") + " : ";
                lblTip.Text = "***" + Common.Chr(32) + objINI.IniReadValue("Schedule", "lblTip", "REQUIRED") + Common.Chr(32) + "***";
                lblSuspendBackupSet.Text = objINI.IniReadValue("Schedule", "chkSuspendBackupSet", "Suspend");
                btnApply.Text = objINI.IniReadValue("Schedule", "btnApply", "Apply");
                btnApply.Tag = "Apply";
                btnCancel.Text = objINI.IniReadValue("Schedule", "btnCancel", "Cancel");
                ecpBackupLocations.Text = objINI.IniReadValue("Schedule", "gbBackupLocations", "Backup Locations");
                chkServer.Text = objINI.IniReadValue("Schedule", "chkServer", "Server");
                chkLocal.Text = objINI.IniReadValue("Schedule", "chkLocal", "Local");
                chkC2D.Text = objINI.IniReadValue("Schedule", "chkC2D", "Copy to Disk");
                ecpBackupType.Text = objINI.IniReadValue("Schedule", "gbBackupTypes", "Backup Type");
                rbIncremental.Text = objINI.IniReadValue("Schedule", "rbIncremental", "Incremental");
                rbDifferential.Text = objINI.IniReadValue("Schedule", "rbDifferential", "Differential");
                rbFull.Text = objINI.IniReadValue("Schedule", "rbFull", "Full");
                rbDrateRel.Text = objINI.IniReadValue("Schedule", "rbDrateRel", "DrateRel");
                lblDifferentialMode.Text = objINI.IniReadValue("Schedule", "chkDifferentialMode", "Differential Mode");
                cbSplit.Text = objINI.IniReadValue("Schedule", "cbSplit", "Split Large Files");
                // These two chunk labels are first set to fixed English, then set again from the
                // lblSplitAbove and lblSplitFilesize keys further down. Those last keys decide
                // what the labels show.
                lblChunkThresholdSize.Text = objINI.IniReadValue("Schedule", "Schedule_lblChunkThresholdSize", "FileSize Above") + " (MB)";
                lblChunkSize.Text = objINI.IniReadValue("Schedule", "Schedule_lblChunkSize", "FileSize") + " (MB)";
                lblChunkThresholdSize.Text = "FileSize Above (MB)";
                lblChunkSize.Text = "FileSize (MB)";
                rbDaily.Text = objINI.IniReadValue("Schedule", "rbDaily", "Daily");
                rbWeekly.Text = objINI.IniReadValue("Schedule", "rbWeekly", "Weekly");
                rbMonthly.Text = objINI.IniReadValue("Schedule", "rbMonthly", "Monthly");
                rbOnceOnly.Text = objINI.IniReadValue("Schedule", "rbOnceOnly", "Once Only");
                rbOndemand.Text = objINI.IniReadValue("Schedule", "rbOndemand", "On Demand");
                rbNetReady.Text = objINI.IniReadValue("Schedule", "rbNetReady", "Net Ready");
                // The localized "Net Ready" text is also stored in Global.NETReadyName, so code
                // outside this form can read it.
                Global.NETReadyName = rbNetReady.Text;
                chkEvery.Text = objINI.IniReadValue("Schedule", "chkEvery", "Every");
                ChkFirst.Text = objINI.IniReadValue("Schedule", "ChkFirst", "First");
                chkSecond.Text = objINI.IniReadValue("Schedule", "chkSecond", "Second");
                chkThird.Text = objINI.IniReadValue("Schedule", "chkThird", "Third");
                chkFourth.Text = objINI.IniReadValue("Schedule", "chkFourth", "Fourth");
                chkFifth.Text = objINI.IniReadValue("Schedule", "chkFifth", "Fifth");
                chkSunday.Text = objINI.IniReadValue("Schedule", "chkSunday", "Sun");
                chkMonday.Text = objINI.IniReadValue("Schedule", "chkMonday", "Mon");
                chkTuesday.Text = objINI.IniReadValue("Schedule", "chkTuesday", "Tue");
                chkWednesday.Text = objINI.IniReadValue("Schedule", "chkWednesday", "Wed");
                chkThursday.Text = objINI.IniReadValue("Schedule", "chkThursday", "Thu");
                chkFriday.Text = objINI.IniReadValue("Schedule", "chkFriday", "Fri");
                chkSaturday.Text = objINI.IniReadValue("Schedule", "chkSaturday", "Sat");
                lblDate.Text = objINI.IniReadValue("Schedule", "lblDate", "Start :");
                lblAction.Text = objINI.IniReadValue("Schedule", "lblAction", "Action") + " : ";
                // This fixed English text is replaced again further down by the lblNRAction key.
                lblAction.Text = "Internet Available : ";
                lblStartTime.Text = objINI.IniReadValue("Schedule", "lblStartTime", "Start Time") + " : ";
                ecpSettings.Text = objINI.IniReadValue("Schedule", "gbProperties", "Properties");
                chkSkipFreeSpace.Text = objINI.IniReadValue("Schedule", "chkSkipFreeSpace", "Skip free space");
                chkVolumelockonbackup.Text = objINI.IniReadValue("Schedule", "chkVolumelockonbackup", "Volume lock on backup");
                ecpSchedule.Text = objINI.IniReadValue("Schedule", "strMSG29", "Schedule");
                ecpSettings.Text = objINI.IniReadValue("Schedule", "gbProperties", "Properties");
                lblRollFwdThreshold.Text = objINI.IniReadValue("Schedule", "chkRollForwardThreshold", "Roll-Forward Threshold") + " : ";
                chkKLVofFilesOnline.Text = objINI.IniReadValue("Schedule", "chkKLVofFilesOnline", "Keep Latest Versions of Files Online");
                rbPurgeFilesolderthan.Text = objINI.IniReadValue("Schedule", "chkPurgeFilesolderthan", "Purge Files older than");
                lblDays.Text = objINI.IniReadValue("Schedule", "lblDays", "Days");
                tsEncryption.Text = objINI.IniReadValue("Schedule", "chkNoEncryption", "No Encryption");
                rbNumberOfBackupSetstoKeepOnline.Text = objINI.IniReadValue("Schedule", "lblNumberOfBackupSetstoKeepOnline", "Number of Backupsets to Keep Online");
                lblFileSelection.Text = objINI.IniReadValue("Schedule", "lblFileSelection", "File Selection");
                lblCompressionLevel.Text = objINI.IniReadValue("Schedule", "lblCompressionLevel", "Compression Level");
                lblSessionQuota.Text = objINI.IniReadValue("Schedule", "lblSessionQuota", "Session Quota");
                lblKLVersioning.Text = objINI.IniReadValue("Schedule", "lblKLVersioning", "K L Versioning");
                lblPurge.Text = objINI.IniReadValue("Schedule", "lblLocationToPurge", "Location to Purge");
                lblPostBackup.Text = objINI.IniReadValue("Schedule", "lblPostBackup", "Post Backup");
                lblRunTask.Text = objINI.IniReadValue("Schedule", "lblRunTask", "Run Task");
                rbLocalSystemAccount.Text = objINI.IniReadValue("Schedule", "rbLocalSystemAccount", "Local System Account");
                rbWindowsAccount.Text = objINI.IniReadValue("Schedule", "rbWindowsAccount", "Windows Account");
                chkSkipFreeSpace.Text = objINI.IniReadValue("Schedule", "chkSkipFreeSpace", "Skip free space");
                chkVolumelockonbackup.Text = objINI.IniReadValue("Schedule", "chkVolumelockonbackup", "Volume lock on backup");
                // The Purge and Retention texts are joined with a doubled ampersand. WinForms text
                // drawn with mnemonic processing shows that as a single "&".
                ecpPurgeRetention.Text = objINI.IniReadValue("Schedule", "gbPurge", "Purge") + " && " + objINI.IniReadValue("Schedule", "gbRetention", "Retention");
                lblPurgeIfDeleted.Text = objINI.IniReadValue("Schedule", "chkPurgeIfDeleted", "Purge If Deleted /Unmarked");
                // lblEncryption and tsEncryption read the same chkNoEncryption key, so both show
                // the same text.
                lblEncryption.Text = objINI.IniReadValue("Schedule", "chkNoEncryption", "No Encryption");
                lblOffsite.Text = objINI.IniReadValue("Schedule", "lblOffsite", "Offsite") + " : ";
                lblOnSite.Text = objINI.IniReadValue("Schedule", "lblOnsite", "OnSite") + " : ";
                lblCloud.Text = objINI.IniReadValue("Schedule", "lblCloud", "Cloud") + " : ";
                chkMapDrive.Text = objINI.IniReadValue("Schedule", "chkMapDrive", "Map Drive");
                // These keys give the chunk size labels their final text, with " (MB)" appended.
                // They override the values assigned to the same labels earlier in this method.
                lblChunkThresholdSize.Text = objINI.IniReadValue("Schedule", "lblSplitAbove", "FileSize Above") + " (MB)";
                lblChunkSize.Text = objINI.IniReadValue("Schedule", "lblSplitFilesize", "FileSize") + " (MB)";
                lblChunkTo.Text = objINI.IniReadValue("Schedule", "lblSplitTo", "to");
                rbThresholdSize.Text = objINI.IniReadValue("Schedule", "rbTSPercent", "Percentage") + " (%)";
                lblFIBLocation.Text = objINI.IniReadValue("Schedule", "lblFIBLocation", "Image Backup Folder");
                // This replaces the earlier lblStartTime text, so the label ends up without the "
                // : " suffix.
                lblStartTime.Text = objINI.IniReadValue("Schedule", "lblStartTime", "Start Time");
                cbShutdown.Text = objINI.IniReadValue("Schedule", "cbShutdown", "Shut down");
                cbLogoff.Text = objINI.IniReadValue("Schedule", "cbLogoff", "Log off");
                btnTask.Text = objINI.IniReadValue("Schedule", "btnTaskSettings", "Settings");
                // The lblNRAction key sets the final text of lblAction and overrides both earlier
                // assignments.
                lblAction.Text = objINI.IniReadValue("Schedule", "lblNRAction", "Internet Available");
                chkApplyToAllBackupset.Text = objINI.IniReadValue("Schedule", "chkApplyToAllBackupset", "Apply To All Backupset");
                cbBeforeBackup.Text = objINI.IniReadValue("Schedule", "cbBeforeBackup", "Before Backup");
                cbAfterBackup.Text = objINI.IniReadValue("Schedule", "cbAfterBackup", "After Backup");
                lblPreBatchScript.Text = objINI.IniReadValue("Schedule", "lblBeforeBackupScript", "Before Backup Script");
                lblPostBatchScript.Text = objINI.IniReadValue("Schedule", "lblAfterBackupScript", "After Backup Script");
                cbAttemptWindow.Text = objINI.IniReadValue("frmschedulepausesettings", "lblAttemptWindow", "Attempt Window");
                cbbackupwindow.Text = objINI.IniReadValue("frmschedulepausesettings", "cbbackupwindow", "Backup Window");
                // The two DND keys are joined as "first(second)", with no space before the
                // parenthesis.
                cbdndsettings.Text = objINI.IniReadValue("frmschedulepausesettings", "cbdndsettings1", "DND") + "(" + objINI.IniReadValue("frmschedulepausesettings", "cbdndsettings2", "Do Not Disturb mode will Pause backup") + ")";
                // SelectedItem is null when a combo has nothing selected, and ToString on it then
                // throws. The empty catch leaves both note labels as they were and lets the rest
                // of the method run.
                try
                {
                    // When the attempt combo shows "Unlimited", the note reads "(Connection retry
                    // not set)" with the default text. Otherwise the text "Connection retry set
                    // to" is followed by the value held in sattmptwindow. The terminate note on
                    // the next line works the same way, using sbackupwindow.
                    lblattemptnotes.Text = cmbAttemptWindow.SelectedItem.ToString() == "Unlimited" ? "(" + objINI.IniReadValue("frmschedulepausesettings", "lblattemptnotes1", "Connection retry not set") + ")" : "(" + objINI.IniReadValue("frmschedulepausesettings", "lblattemptnotes", "Connection retry set to") + " " + sattmptwindow + ")";
                    lblterminatewindow.Text = cmbBackupWindow.SelectedItem.ToString() == "Unlimited" ? "(" + objINI.IniReadValue("frmschedulepausesettings", "lblterminatewindow1", "Terminate backup not set") + ")" : "(" + objINI.IniReadValue("frmschedulepausesettings", "lblterminatewindow", "Terminate backup in") + " " + sbackupwindow + ")";

                }
                catch { }
                // The DND prompt texts and caption are kept in fields so they can be used outside
                // this method without reading the INI again.
                DNDmessage1 = objINI.IniReadValue("frmschedulepausesettings", "Msgtxt5", "DND Settings will be removed.");
                DNDmessage2 = objINI.IniReadValue("frmschedulepausesettings", "Msgtxt6", "Click Yes to continue and No from stop removing the settings.");
                messageboxcaption = objINI.IniReadValue("frmschedulepausesettings", "Msgcaption", "DND Settings");
                // Layout runs after all texts are set because its positions come from the
                // controls' current widths.
                position_Controls_Based_On_Culture();
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining assignments and skips the layout step.
                // Controls keep the texts already set, and the message is logged with the method
                // name.
                Logs.WriteLog("ChangeCulture() " + ex.Message, 0, 0);
            }
        }
        /// <summary>
        /// First puts controls back at fixed designer-style coordinates. Outside "English US", it
        /// then places many of them just past the right edge of the control before them. Any
        /// exception is caught and ignored, so layout can stop part way through.
        /// </summary>
        private void position_Controls_Based_On_Culture()
        {
            // Holds the widest of the six schedule radio buttons and is used to place the start
            // time label.
            int rbwidth;
            try
            {
                // Reads Global.strCulture again from the registry value "Culture", passing
                // "English US" as the default. The comparisons below use this value, not the one
                // ChangeCulture used to choose the INI file.
                Global.strCulture = rKey.GetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "Culture", "English US");
                // These coordinates apply to every culture. The English branch below sets the same
                // values again.
                lblBackupSet.Location = new System.Drawing.Point(17, 11);
                cmbBackupSet.Location = new Point(144, 13);
                lblSuspendBackupSet.Location = new Point(435, 20);
                tsSuspendBackupSet.Location = new Point(502, 17);
                lblChunkThresholdSize.Location = new System.Drawing.Point(167, 7);
                lblChunkThresholdSize.Size = new Size(132, 18);
                txtChunkThreshold.Location = new Point(305, 3);
                lblChunkTo.Location = new Point(376, 6);
                lblChunkSize.Location = new Point(413, 6);
                txtChkSize.Location = new Point(536, 3);
                tsDifferentialMode.Location = new Point(510, 12);
                // The second Size assignment wins, so the toggle ends up 27 by 17.
                tsDifferentialMode.Size = new System.Drawing.Size(26, 16);
                tsDifferentialMode.Size = new System.Drawing.Size(27, 17);
                lblDifferentialMode.Location = new Point(541, 12);
                btnFIBLocation.Location = new Point(563, 0);

                lblStartTime.Location = new Point(117,16);
                cmbStartTime.Location = new Point(200, 13);
                txtKLVersioning.Size = new Size(40, 22);
                txtPurgeDays.Size = new Size(40, 22);
                // Takes a running maximum. For example, widths of 60, 70, 65, 90, 80 and 85 give
                // rbwidth = 90.
                rbwidth = rbDaily.Width;
                if (rbwidth < rbWeekly.Width)
                    rbwidth = rbWeekly.Width;
                if (rbwidth < rbMonthly.Width)
                    rbwidth = rbMonthly.Width;
                if (rbwidth < rbNetReady.Width)
                    rbwidth = rbNetReady.Width;
                if (rbwidth < rbOnceOnly.Width)
                    rbwidth = rbOnceOnly.Width;
                if (rbwidth < rbOndemand.Width)
                    rbwidth = rbOndemand.Width;

                // AutoSize is switched on so the script labels' widths follow their new text
                // before they are checked against 116 and 122 pixels.
                lblPreBatchScript.AutoSize = true;
                lblPostBatchScript.AutoSize = true;
                btnApply.Location = new System.Drawing.Point(667, 14);
                btnCancel.Location = new System.Drawing.Point(751, 14);
                txtNoOfBackupSetstoKeepOnline.Size = new Size(83, 26);
                txtSesionQuotaNuberofBackupsetstokeepOnline.Font = colors.FONT_LABEL_SCH_BOLD;
                // This is an exact string match. Every other culture value, including other
                // English variants, takes the else branch.
                if (Global.strCulture == "English US")
                {
                    lblBackupSet.Location = new System.Drawing.Point(17, 11);
                    cmbBackupSet.Location = new Point(144, 13);
                    lblSuspendBackupSet.Location = new Point(435, 20);
                    tsSuspendBackupSet.Location = new Point(502, 17);
                }
                else
                {
                    // The backup set combo starts 5 px past the label's right edge. For example, a
                    // label at X 17 that is 100 px wide puts the combo at X 122.
                    cmbBackupSet.Location = new Point(lblBackupSet.Location.X + lblBackupSet.Width + 5, 13);
                    lblSuspendBackupSet.Location = new Point(cmbBackupSet.Location.X + cmbBackupSet.Width + 10, 13);
                    tsSuspendBackupSet.Location = new Point(lblSuspendBackupSet.Location.X + lblSuspendBackupSet.Width, 13);
                    // Cancel is right-aligned so its right edge sits at X 832, and Apply is placed
                    // 8 px to its left. For example, two 75 px buttons give Cancel X 757 and Apply
                    // X 674.
                    btnCancel.Location = new System.Drawing.Point(832 - btnCancel.Width, 14);
                    btnApply.Location = new System.Drawing.Point(btnCancel.Location.X - 8 - btnApply.Width, 14);

                    // The Server, Local and Amazon S3 checkboxes move right, into one column at
                    // rows Y 5, 31 and 58, only when the Offsite label's right edge plus 10 would
                    // pass X 81.
                    if (lblOffsite.Location.X + lblOffsite.Width + 10 > 81)
                    {
                        chkServer.Location = new Point(lblOffsite.Location.X + lblOffsite.Width + 10, 5);
                        chkLocal.Location = new Point(chkServer.Location.X, 31);
                        chkAmazonS3.Location = new Point(chkServer.Location.X, 58);
                    }

                    // Map Drive moves only when Copy to Disk's right edge plus 10 passes X 429. It
                    // is then placed 80 px past that edge, on row Y 31.
                    if (chkC2D.Location.X + chkC2D.Width + 10 > 429)
                    {
                        chkMapDrive.Location = new Point(chkC2D.Location.X + chkC2D.Width + 80, 31);
                    }

                    cbBeforeBackup.Location = new Point(146, 4);
                    cbAfterBackup.Location = new Point(cbBeforeBackup.Location.X + cbBeforeBackup.Width + 10, 4);

                    // Both combos are placed after whichever of the two checkboxes is wider, so
                    // they line up in one column. Each note label follows its combo with a 10 px
                    // gap.
                    if (cbAttemptWindow.Width > cbbackupwindow.Width)
                    {
                        cmbAttemptWindow.Location = new Point(cbAttemptWindow.Location.X + cbAttemptWindow.Width + 10, 0);
                        lblattemptnotes.Location = new Point(cmbAttemptWindow.Location.X + cmbAttemptWindow.Width + 10, 4);
                        cmbBackupWindow.Location = new Point(cbAttemptWindow.Location.X + cbAttemptWindow.Width + 10, 31);
                        lblterminatewindow.Location = new Point(cmbBackupWindow.Location.X + cmbBackupWindow.Width + 10, 34);
                    }
                    else
                    {
                        cmbAttemptWindow.Location = new Point(cbbackupwindow.Location.X + cbbackupwindow.Width + 10, 0);
                        lblattemptnotes.Location = new Point(cmbAttemptWindow.Location.X + cmbAttemptWindow.Width + 10, 4);
                        cmbBackupWindow.Location = new Point(cbbackupwindow.Location.X + cbbackupwindow.Width + 10, 31);
                        lblterminatewindow.Location = new Point(cmbBackupWindow.Location.X + cmbBackupWindow.Width + 10, 34);
                    }

                    lblChunkThresholdSize.Location = new Point(cbSplit.Location.X + cbSplit.Width + 10, 6);
                    // The threshold box is measured from the fixed X 167, not from the label's new
                    // X. French (Canadian) gets a 70 px gap and every other culture 35 px.
                    if (Global.strCulture == "French (Canadian)")
                        txtChunkThreshold.Location = new Point(167 + lblChunkThresholdSize.Width + 70, 2);
                    else
                        txtChunkThreshold.Location = new Point(167 + lblChunkThresholdSize.Width + 35, 2);
                    // "to" sits a fixed 70 px right of the threshold box's left edge. The size
                    // label and its box then follow with 10 px gaps.
                    lblChunkTo.Location = new Point(txtChunkThreshold.Location.X + 70, 6);
                    lblChunkSize.Location = new Point(lblChunkTo.Location.X + lblChunkTo.Width + 10, 6);
                    txtChkSize.Location = new Point(lblChunkSize.Location.X + lblChunkSize.Width + 10, 2);

                    tsDifferentialMode.Location = new Point(rbDrateRel.Location.X + rbDrateRel.Width + 10, 13);
                    lblDifferentialMode.Location = new Point(tsDifferentialMode.Location.X + 30, 14);

                    // txtRollFwd and txtRollFwdThreshold get the same position, 10 px past the
                    // roll-forward radio button.
                    txtRollFwd.Location = new Point(rbRollFwdThreshold.Location.X + rbRollFwdThreshold.Width + 10, 4);
                    txtRollFwdThreshold.Location = new Point(rbRollFwdThreshold.Location.X + rbRollFwdThreshold.Width + 10, 4);
                    rbThresholdSize.Location = new Point(txtRollFwdThreshold.Location.X + 140, 4);
                    cmbThresholdSize.Location = new Point(rbThresholdSize.Location.X + rbThresholdSize.Width + 5, 4);

                    btnFIBLocation.Location = new Point(lblFIBLocation.Location.X + lblFIBLocation.Width + 5, 0);

                    // The start time label is placed 10 px past the widest schedule radio button,
                    // counting from X 6. With rbwidth 90 it lands at X 106.
                    lblStartTime.Location = new Point(6 + rbwidth + 10, 16);
                    cmbStartTime.Location = new Point(lblStartTime.Location.X + lblStartTime.Width + 10, 13);

                    // A script label wider than 116 px (122 px for the post-backup one) stops
                    // auto-sizing, gets a fixed 40 px height, and has its text aligned to the top
                    // left.
                    if (lblPreBatchScript.Width > 116)
                    {
                        lblPreBatchScript.AutoSize = false;
                        lblPreBatchScript.Height = 40;
                        lblPreBatchScript.TextAlign = ContentAlignment.TopLeft;
                    }
                    if (lblPostBatchScript.Width > 122)
                    {
                        lblPostBatchScript.AutoSize = false;
                        lblPostBatchScript.Height = 40;
                        lblPostBatchScript.TextAlign = ContentAlignment.TopLeft;
                    }

                }
                // The purge and retention boxes follow their options' drawn widths in every culture (the English
                // texts are wider than the designer's in the fonts this machine has).
                txtKLVersioning.Location = new Point(chkKLVofFilesOnline.Location.X + chkKLVofFilesOnline.Width + 5, 57);
                // The purge and retention rows use fixed Y values of 57, 99, 141, 180 and 216.
                // Each box or combo sits 5 px past its option's right edge.
                txtPurgeDays.Location = new Point(rbPurgeFilesolderthan.Location.X + rbPurgeFilesolderthan.Width + 5, 99);
                lblDays.Location = new Point(txtPurgeDays.Location.X + txtPurgeDays.Width + 5, 102);
                txtNoOfBackupSetstoKeepOnline.Location = new Point(rbNumberOfBackupSetstoKeepOnline.Location.X + rbNumberOfBackupSetstoKeepOnline.Width + 5, 141);
                // The session quota box gets the same position as the backup-set count box next to
                // the same radio button, and uses the bold schedule label font set above.
                txtSesionQuotaNuberofBackupsetstokeepOnline.Location = new Point(rbNumberOfBackupSetstoKeepOnline.Location.X + rbNumberOfBackupSetstoKeepOnline.Width + 5, 141);
                tsPurgeIfDeleted.Location = new Point(lblPurgeIfDeleted.Location.X + lblPurgeIfDeleted.Width + 5, 180);
                cmbpurge.Location = new Point(lblPurge.Location.X + lblPurge.Width + 5, 216);
            }
            catch (Exception)
            {

            }

        }

        #endregion

        #region Mouse Click and Mouse Hover

        /// <summary>
        /// The tooltip appears only when Global.bshowtooltip is set. Its text is read from objINI
        /// on every hover, so it follows the culture file loaded most recently.
        /// </summary>
        private void rbOndemand_MouseHover(object sender, System.EventArgs e)
        {
            if (Global.bshowtooltip)
            {
                string strToolTip = objINI.IniReadValue("Schedule", "strMSG58", "This backup set currently not scheduled, will only run if triggered manually.");
                Common.ShowToolTip(strToolTip, rbOndemand);
            }
        }

        private void rbOnceOnly_MouseHover(object sender, System.EventArgs e)
        {
            if (Global.bshowtooltip)
            {
                string strToolTip = objINI.IniReadValue("Schedule", "strMSG59", "This backup set will run as scheduled only once. Please change the schedule or run the backup manually.");
                Common.ShowToolTip(strToolTip, rbOnceOnly);
            }
        }

        /// <summary>
        /// Returns true only when the scalar result parses as an integer greater than zero. For
        /// example, "3" gives true, while "0", an unparsable string or a null result give false. A
        /// database exception is swallowed and also gives false.
        /// </summary>
        private bool Checkexceptionscount()
        {
            bool btempval = false;
            int ccount = 0;
            string final_query = string.Empty;
            // Counts Pauseschedule rows that have a Frequency greater than zero for
            // Global.SchedulestartupsetID, with the ID concatenated straight into the SQL text.
            final_query = @"Select COUNT(*) from [Pauseschedule] Where [Frequency] > 0 AND [SetnameID] = " + Global.SchedulestartupsetID;
            try
            {
                DBModule objDB = new DBModule();
                string retval = objDB.get_Scalar(final_query);
                if (int.TryParse(retval, out ccount))
                {
                    if (ccount > 0)
                        btempval = true;
                }
                else
                    btempval = false;

            }
            catch (Exception)
            {

            }
            return btempval;
        }

        /// <summary>
        /// Apply is enabled before the dialog opens. This form is hidden while
        /// frmPauseBackupSettings is shown modally, and shown again once ShowDialog returns.
        /// </summary>
        private void pBoxSettings_Click(object sender, EventArgs e)
        {
            try
            {
                btnApply.Enabled = true;
                this.Hide();
                frmPauseBackupSettings DNDfrm = new frmPauseBackupSettings();
               DNDfrm.ShowDialog();
                this.Show();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Any change of start time enables Apply, even when the same value is picked again.
        /// </summary>
        private void cmbStartTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnApply.Enabled = true;
        }

        #endregion

        #region Dispose
        /// <summary>
        /// The designer's components container is disposed only on an explicit dispose, when
        /// disposing is true. The base form's Dispose always runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
