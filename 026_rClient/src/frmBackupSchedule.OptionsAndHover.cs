/*
 * Event handlers for the backup-schedule form that switch the schedule type (weekly, monthly,
 * NET-ready, once only, on demand), the run account, the retention mode and several option
 * toggles, plus window dragging and button hover colours. Most handlers follow the same pattern:
 * refresh controls through set_Schedule_Controls, stop early while bLoading is set so values
 * loaded into the form are not treated as user edits, otherwise set Global.IsDirty and call
 * EditForm. A second flag, skipclick, lets the schedule handlers mark the form dirty but skip
 * their layout and default-value work. Selected options are shown in the bold schedule font and
 * cleared ones in the normal font, and the drag handlers share isTopPanelDragged and offset
 * between mouse-down, move and up.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;
using System.Security.Authentication;

namespace rClient
{
    public partial class frmBackupSchedule : Form
    {
        /// <summary>
        /// Handles both checking and unchecking of the weekly option. When checked, it lays the
        /// seven weekday boxes out in a single column and makes sure at least one day is ticked.
        /// set_Schedule_Controls runs both first and last, so control states are refreshed before
        /// and after this handler moves and ticks boxes. Any exception ends the handler without a
        /// message, leaving whatever controls were already changed as they are.
        /// </summary>
        private void rbWeekly_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                set_Schedule_Controls();
                // While the form is loading, only the refresh above runs: no dirty flag and no
                // layout change.
                if (bLoading)
                    return;
                Global.IsDirty = true;
                lblAction.Visible = false;
                cmbNETReadyAction.Visible = false;
                // With skipclick set, the form is still marked dirty and the NET-ready action
                // controls stay hidden, but dates, fonts and checkbox layout are left alone.
                if (skipclick)
                    return;

                lblDate.Text = "Start:";
                lblDate.Visible = false;
                // The full date and time is compared, so a start earlier today is also moved
                // forward. For example, a value of yesterday 08:00 becomes the current moment.
                if (Convert.ToDateTime(dtpDate.Value) < Convert.ToDateTime(DateTime.Now))
                    dtpDate.Value = DateTime.Now;
                dtpDate.Visible = false;
                cmbStartTime.Enabled = true;
                // The attempt-window combo is usable, and bold, only while its checkbox is ticked;
                // the backup-window combo below follows its own checkbox the same way.
                if (cbAttemptWindow.Checked)
                {
                    cmbAttemptWindow.Enabled = true;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbAttemptWindow.Enabled = false;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                if (cbbackupwindow.Checked)
                {
                    cmbBackupWindow.Enabled = true;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbBackupWindow.Enabled = false;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                // chkC2D is enabled unless Global.AllowLocal is 2; this handler never disables it.
                if (!(Global.AllowLocal == 2))
                    chkC2D.Enabled = true;
                Global.IsDirty = true;
                EditForm();
                if (rbWeekly.Checked == true)
                {
                    rbWeekly.Font = colors.FONT_LABEL_SCH_BOLD;
                    // The week-of-month boxes, whose column the weekdays move into, hide for a weekly run.
                    Schedule_Checkboxes_Visible(true);
                    // One column at x = 357, with rows 29 pixels apart from y = 13 down to y =
                    // 187.
                    chkSunday.Location = new System.Drawing.Point(357, 13);
                    chkMonday.Location = new System.Drawing.Point(357, 42);
                    chkTuesday.Location = new System.Drawing.Point(357, 71);
                    chkWednesday.Location = new System.Drawing.Point(357, 100);
                    chkThursday.Location = new System.Drawing.Point(357, 129);
                    chkFriday.Location = new System.Drawing.Point(357, 158);
                    chkSaturday.Location = new System.Drawing.Point(357, 187);

                    // A weekly schedule with no day ticked is replaced by all seven days, each
                    // shown bold.
                    if (chkSunday.Checked == false && chkMonday.Checked == false && chkTuesday.Checked == false && chkWednesday.Checked == false && chkThursday.Checked == false && chkFriday.Checked == false && chkSaturday.Checked == false)
                    {
                        chkSunday.Checked = true;
                        chkMonday.Checked = true;
                        chkTuesday.Checked = true;
                        chkWednesday.Checked = true;
                        chkThursday.Checked = true;
                        chkFriday.Checked = true;
                        chkSaturday.Checked = true;
                        chkSunday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkMonday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkTuesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkWednesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkThursday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkFriday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkSaturday.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                    else
                    {
                        // Only ticked days are made bold here; unticked days keep whatever font
                        // they already had.
                        if(chkSunday.Checked)
                            chkSunday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkMonday.Checked)
                            chkMonday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkTuesday.Checked)
                            chkTuesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkWednesday.Checked)
                            chkWednesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkThursday.Checked)
                            chkThursday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkFriday.Checked)
                            chkFriday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkSaturday.Checked)
                            chkSaturday.Font = colors.FONT_LABEL_SCH_BOLD;
                    }

                }
                else
                    rbWeekly.Font = colors.FONT_LABEL_SCH_NORMAL;

                // Runs again so that state derived from the new checkbox values is refreshed after
                // the defaults above.
                set_Schedule_Controls();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Handles both checking and unchecking of the monthly option. A monthly schedule uses two
        /// columns: week-of-month boxes (first to fifth) at x = 308 and weekday boxes at x = 406.
        /// Each column is separately defaulted to all ticked when nothing in it is ticked. Unlike
        /// the weekly handler, it leaves lblDate and dtpDate visibility alone.
        /// </summary>
        private void rbMonthly_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                set_Schedule_Controls();
                if (bLoading)
                    return;
                Global.IsDirty = true;
                lblAction.Visible = false;
                cmbNETReadyAction.Visible = false;
                if (skipclick)
                    return;
                // A start date earlier than the current moment is moved up to now, the same rule
                // the weekly handler uses.
                if (Convert.ToDateTime(dtpDate.Value) < Convert.ToDateTime(DateTime.Now))
                    dtpDate.Value = DateTime.Now;
                cmbStartTime.Enabled = true;
                if (cbAttemptWindow.Checked)
                {
                    cmbAttemptWindow.Enabled = true;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbAttemptWindow.Enabled = false;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                if (cbbackupwindow.Checked)
                {
                    cmbBackupWindow.Enabled = true;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbBackupWindow.Enabled = false;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }
                if (!(Global.AllowLocal == 2))
                    chkC2D.Enabled = true;
                Global.IsDirty = true;
                EditForm();
                // These two calls run whether monthly is being checked or unchecked, before the
                // monthly-only layout below.
                Schedule_Checkboxes_Visible(true);
                set_Schedule_Controls();

                if (rbMonthly.Checked == true)
                {
                    // The every-week box is hidden, since the monthly layout takes its week
                    // choices from the five week-of-month boxes.
                    chkEvery.Visible = false;
                    rbMonthly.Font = colors.FONT_LABEL_SCH_BOLD;
                    // Week-of-month boxes go at x = 308 and weekday boxes at x = 406, both with
                    // rows 29 pixels apart starting at y = 13.
                    ChkFirst.Location = new System.Drawing.Point(308, 13);
                    chkSecond.Location = new System.Drawing.Point(308, 42);
                    chkThird.Location = new System.Drawing.Point(308, 71);
                    chkFourth.Location = new System.Drawing.Point(308, 100);
                    chkFifth.Location = new System.Drawing.Point(308, 129);
                    chkSunday.Location = new System.Drawing.Point(406, 13);
                    chkMonday.Location = new System.Drawing.Point(406, 42);
                    chkTuesday.Location = new System.Drawing.Point(406, 71);
                    chkWednesday.Location = new System.Drawing.Point(406, 100);
                    chkThursday.Location = new System.Drawing.Point(406, 129);
                    chkFriday.Location = new System.Drawing.Point(406, 158);
                    chkSaturday.Location = new System.Drawing.Point(406, 187);

                    // No week of the month ticked means all five are ticked, so the monthly
                    // schedule always has at least one week.
                    if (ChkFirst.Checked == false && chkSecond.Checked == false && chkThird.Checked == false && chkFourth.Checked == false && chkFifth.Checked == false)
                    {
                        ChkFirst.Checked = true;
                        chkSecond.Checked = true;
                        chkThird.Checked = true;
                        chkFourth.Checked = true;
                        chkFifth.Checked = true;
                        ChkFirst.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkSecond.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkThird.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkFourth.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkFifth.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                    else
                    {
                        if(ChkFirst.Checked)
                            ChkFirst.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkSecond.Checked)
                            chkSecond.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkThird.Checked)
                            chkThird.Font = colors.FONT_LABEL_SCH_BOLD;
                        if (chkFourth.Checked)
                            chkFourth.Font = colors.FONT_LABEL_SCH_BOLD;
                        if (chkFifth.Checked)
                            chkFifth.Font = colors.FONT_LABEL_SCH_BOLD;
                    }

                    // The weekday column is defaulted on its own: for example, with only the
                    // second week ticked and no days ticked, the second week stays as it is and
                    // all seven days become ticked.
                    if ((chkSunday.Checked == false && chkMonday.Checked == false && chkTuesday.Checked == false && chkWednesday.Checked == false && chkThursday.Checked == false && chkFriday.Checked == false && chkSaturday.Checked == false))
                    {
                        chkSunday.Checked = true;
                        chkMonday.Checked = true;
                        chkTuesday.Checked = true;
                        chkWednesday.Checked = true;
                        chkThursday.Checked = true;
                        chkFriday.Checked = true;
                        chkSaturday.Checked = true;
                        chkSunday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkMonday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkTuesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkWednesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkThursday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkFriday.Font = colors.FONT_LABEL_SCH_BOLD;
                        chkSaturday.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                    else
                    {

                        if(chkSunday.Checked)
                            chkSunday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkMonday.Checked)
                            chkMonday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkTuesday.Checked)
                            chkTuesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkWednesday.Checked)
                            chkWednesday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkThursday.Checked)
                            chkThursday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkFriday.Checked)
                            chkFriday.Font = colors.FONT_LABEL_SCH_BOLD;
                        if(chkSaturday.Checked)
                            chkSaturday.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                }
                else
                    rbMonthly.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Handles the NET-ready option, which shows the action combo and its label instead of a
        /// start date. Only one backup set may use this option. When another set already has it, a
        /// validation message is shown and the handler returns before any layout change.
        /// </summary>
        private void rbNetReady_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                set_Schedule_Controls();
                if (bLoading)
                    return;
                Global.IsDirty = true;
                lblAction.Visible = false;
                cmbNETReadyAction.Visible = false;
                if (skipclick)
                    return;
                if (rbNetReady.Checked == true)
                {
                    // The check is made only when the option is being turned on, using the set
                    // currently selected in cmbBackupSet.
                    if (CheckForNETReadySet(cmbBackupSet.SelectedIndex))
                    {
                        // The message is built from INI entries in the Schedule section, with the
                        // name in Global.NETReadyName between the two parts.
                        MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG19", "There is an existing backup set already marked as ") + Common.Chr(32).ToString() + Global.NETReadyName + objINI.IniReadValue("Schedule", "strMSG20", ". You cannot have more than one set with this feature."), objINI.IniReadValue("Schedule", "strMSG21", "Validation Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
                // The start date is still kept no earlier than now, even though the date picker is
                // then hidden.
                if (Convert.ToDateTime(dtpDate.Value) < Convert.ToDateTime(DateTime.Now))
                    dtpDate.Value = DateTime.Now;
                lblDate.Visible = false;
                dtpDate.Visible = false;
                // These controls are shown both when NET-ready is checked and when it is
                // unchecked; the other schedule handlers hide them again at their start.
                cmbNETReadyAction.Visible = true;
                lblAction.Visible = true;
                Global.IsDirty = true;
                EditForm();
                if (rbNetReady.Checked == true)
                {
                    rbNetReady.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                    rbNetReady.Font = colors.FONT_LABEL_SCH_NORMAL;
                set_Schedule_Controls();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Handles the once-only option, which is the one schedule type that keeps the start-date
        /// picker visible. When the option is turned on, the user is told that the set will run
        /// only once. The notice is a message box for the set identified by Global.newsetid when
        /// that id is positive and equals Global.SchedulestartupsetID; otherwise it is a tooltip,
        /// shown only if tooltips are enabled.
        /// </summary>
        private void rbOnceOnly_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                set_Schedule_Controls();
                if (bLoading)
                    return;

                // The notice appears before the skipclick check, so it is shown even when the rest
                // of the handler is skipped.
                if (rbOnceOnly.Checked == true)
                {
                    string message = objINI.IniReadValue("Schedule", "strMSG59",
                        "This backup set will run as scheduled only once. Please change the schedule or run the backup manually.");
                    if (Global.newsetid > 0 && Global.newsetid == Global.SchedulestartupsetID)
                    {
                        MessageBox.Show(message, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (Global.bshowtooltip)
                        Common.ShowToolTip(message, rbOnceOnly);
                }
                
                Global.IsDirty = true;
                lblAction.Visible = false;
                cmbNETReadyAction.Visible = false;
                if (skipclick)
                    return;
                lblDate.Text = "Start:";
                // Only calendar days are compared here, unlike in the weekly and monthly handlers.
                // For example, a value of today 06:00 at 10:00 is kept, but yesterday's date is
                // replaced by now.
                if(dtpDate.Value.Date < DateTime.Now.Date)
                    dtpDate.Value = DateTime.Now;
                dtpDate.Visible = true;
                cmbStartTime.Enabled = true;
                if (cbAttemptWindow.Checked)
                {
                    cmbAttemptWindow.Enabled = true;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbAttemptWindow.Enabled = false;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                if (cbbackupwindow.Checked)
                {
                    cmbBackupWindow.Enabled = true;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbBackupWindow.Enabled = false;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                if (!(Global.AllowLocal == 2))
                {
                    chkC2D.Enabled = true;
                }

                Global.IsDirty = true;
                EditForm();

                if (rbOnceOnly.Checked == true)
                {
                    rbOnceOnly.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                    rbOnceOnly.Font = colors.FONT_LABEL_SCH_NORMAL;
                set_Schedule_Controls();

            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Handles the on-demand option, which has no start date or run days. It shows the same
        /// kind of notice as the once-only handler, taken from a different INI entry. It then hides
        /// the date, pushes the stored date into the past and disables chkC2D.
        /// </summary>
        private void rbOndemand_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                set_Schedule_Controls();
                if (bLoading)
                    return;

                if (rbOndemand.Checked == true)
                {
                    string message = objINI.IniReadValue("Schedule", "strMSG58", "This backup set currently not scheduled, will only run if triggered manually.");

                    if (Global.newsetid > 0 && Global.newsetid == Global.SchedulestartupsetID)
                        MessageBox.Show(message, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else if (Global.bshowtooltip)
                        Common.ShowToolTip(message, rbOndemand);
                }
                Global.IsDirty = true;
                lblAction.Visible = false;
                cmbNETReadyAction.Visible = false;
                if (skipclick)
                    return;
                lblDate.Text = "Start:";
                lblDate.Visible = false;
                // A date at or after now is set to this moment minus one day. For example, at
                // 10:00 on the 5th a value of 12:00 on the 5th becomes 10:00 on the 4th, while a
                // value already in the past is left unchanged.
                if (Convert.ToDateTime(dtpDate.Value) >= Convert.ToDateTime(DateTime.Now))
                    dtpDate.Value = Convert.ToDateTime(DateTime.Now.AddDays(-1));
                dtpDate.Visible = false;
                // cmbStartTime is not enabled here, unlike in the dated schedule handlers.
                if (cbAttemptWindow.Checked)
                {
                    cmbAttemptWindow.Enabled = true;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbAttemptWindow.Enabled = false;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                if (cbbackupwindow.Checked)
                {
                    cmbBackupWindow.Enabled = true;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbBackupWindow.Enabled = false;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }
                // Disabled unconditionally; the weekly, monthly and once-only handlers re-enable
                // it only when Global.AllowLocal is not 2.
                chkC2D.Enabled = false;
                Global.IsDirty = true;
                EditForm();
               
                if (rbOndemand.Checked == true)
                    rbOndemand.Font = colors.FONT_LABEL_SCH_BOLD;
                else
                    rbOndemand.Font = colors.FONT_LABEL_SCH_NORMAL;
                set_Schedule_Controls();
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// The task button is shown, enabled and placed at (16, 62) whether this account option is
        /// being checked or unchecked. The task schedule is reloaded with false only on checking,
        /// and only after loading has finished.
        /// </summary>
        private void rbLocalSystemAccount_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            btnTask.Visible = true;
            btnTask.Enabled = true;
            btnTask.Location = new System.Drawing.Point(16, 62);
            if (rbLocalSystemAccount.Checked == true)
            {
                rbLocalSystemAccount.Font = colors.FONT_LABEL_SCH_BOLD;
                if (bLoading == false)
                    loadTaskSchedule(false);
            }
            else
            {
                rbLocalSystemAccount.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
        }

        /// <summary>
        /// Works the same way as the local system account handler, for the Windows account option:
        /// the same task-button placement, and a reload with false only when checked and not
        /// loading.
        /// </summary>
        private void rbWindowsAccount_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            btnTask.Visible = true;
            btnTask.Enabled = true;
            btnTask.Location = new System.Drawing.Point(16, 62);
            if (rbWindowsAccount.Checked == true)
            {
                rbWindowsAccount.Font = colors.FONT_LABEL_SCH_BOLD;
                if (bLoading == false)
                    loadTaskSchedule(false);
            }
            else
            {
                rbWindowsAccount.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
        }

        /// <summary>
        /// Switches retention to purging by age. When the user turns it on, an empty or "0" day
        /// count becomes "90", the day box is enabled and the keep-online count controls are
        /// disabled. When the user turns it off, the day count is reset to "0" and the count
        /// controls are enabled again. The font update at the end also runs during loading, so a
        /// loaded setting is displayed correctly.
        /// </summary>
        private void rbPurgeFilesolderthan_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (bLoading == false)
                {
                    if (bLoading == false)
                    {
                        Global.IsDirty = true;
                        EditForm();
                    }
                    if (rbPurgeFilesolderthan.Checked == true)
                    {
                        // "0" and blank both mean no age is set, so switching to purging by age
                        // always starts with a usable value of 90 days.
                        if (txtPurgeDays.Text == "0" || txtPurgeDays.Text.Trim() == "")
                            txtPurgeDays.Text = "90";
                        txtPurgeDays.Enabled = true;
                        lblDays.Enabled = true;
                        lblNumberOfBackupSetstoKeepOnline.Enabled = false;
                        txtNoOfBackupSetstoKeepOnline.Enabled = false;
                        txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = false;
                        txtNoOfBackupSetstoKeepOnline.Enabled = false;
                        txtNoOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_NORMAL;
                        lblNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_NORMAL;
                        lblNumberOfBackupSetstoKeepOnline.Enabled = false;
                        // Focus moves to the day box so the value can be typed straight away.
                        txtPurgeDays.Focus();
                    }
                    else
                    {
                        // Writing "0" here also raises txtPurgeDays_TextChanged, which marks the
                        // form dirty when not loading.
                        txtPurgeDays.Text = "0";
                        txtPurgeDays.Enabled = false;
                        lblDays.Enabled = false;
                        lblNumberOfBackupSetstoKeepOnline.Enabled = true;
                        txtNoOfBackupSetstoKeepOnline.Enabled = true;
                        txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = true;
                        txtNoOfBackupSetstoKeepOnline.Enabled = true;
                        txtNoOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_BOLD;
                        lblNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_BOLD;
                        lblNumberOfBackupSetstoKeepOnline.Enabled = true;
                    }
                }

                // Runs even while loading, unlike the block above, so the fonts match the loaded
                // option.
                if (rbPurgeFilesolderthan.Checked == true)
                {
                    rbPurgeFilesolderthan.Font = colors.FONT_LABEL_SCH_BOLD;
                    lblDays.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    rbPurgeFilesolderthan.Font = colors.FONT_LABEL_SCH_NORMAL;
                    lblDays.Font = colors.FONT_LABEL_SCH_NORMAL;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Updates the keep-online-count option with no bLoading check and no dirty flag of its
        /// own. Both branches leave the count controls enabled. On unchecking, the purge day box is
        /// reset to "0", which marks the form dirty through txtPurgeDays_TextChanged unless
        /// loading.
        /// </summary>
        private void rbNumberOfBackupSetstoKeepOnline_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            if (rbNumberOfBackupSetstoKeepOnline.Checked == true)
            {
                rbNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_BOLD;
                lblDays.Font = colors.FONT_LABEL_SCH_NORMAL;
                txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = true;
                txtNoOfBackupSetstoKeepOnline.Enabled = true;
                // Focus moves to the count box so the user can type the number right away.
                txtNoOfBackupSetstoKeepOnline.Focus();
            }
            else
            {
                txtPurgeDays.Text = "0";
                rbNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_NORMAL;
                lblDays.Font = colors.FONT_LABEL_SCH_BOLD;
                txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = true;
                txtNoOfBackupSetstoKeepOnline.Enabled = true;
            }
        }

        /// <summary>
        /// Text edits mark the form dirty only after loading, so values written into the box during
        /// load do not count as changes.
        /// </summary>
        private void txtChunkThreshold_TextChanged(System.Object sender, System.EventArgs e)
        {
            if (bLoading == false)
            {
                Global.IsDirty = true;
                EditForm();
            }
        }

        /// <summary>
        /// The same dirty rule as the chunk-threshold box.
        /// </summary>
        private void txtChkSize_TextChanged(System.Object sender, System.EventArgs e)
        {
            if (bLoading == false)
            {
                Global.IsDirty = true;
                EditForm();
            }
        }

        /// <summary>
        /// Also reached when the retention handlers write "0" or "90" into the day box, so those
        /// resets mark the form dirty too.
        /// </summary>
        private void txtPurgeDays_TextChanged(System.Object sender, System.EventArgs e)
        {
            if (bLoading)
                return;
            Global.IsDirty = true;
            EditForm();
        }

        /// <summary>
        /// Mirrors the numeric quota into the keep-online text box: 0 is shown as "Unlimited" and
        /// any other value as its number, so 5 shows as "5". During loading the text is not updated
        /// here.
        /// </summary>
        private void txtSesionQuotaNuberofBackupsetstokeepOnline_ValueChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (bLoading)
                    return;
                Global.IsDirty = true;
                EditForm();
                if (txtSesionQuotaNuberofBackupsetstokeepOnline.Value == 0)
                    txtNoOfBackupSetstoKeepOnline.Text = "Unlimited";
                else
                    txtNoOfBackupSetstoKeepOnline.Text = txtSesionQuotaNuberofBackupsetstokeepOnline.Value.ToString();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Date changes made by the schedule handlers also pass through here, so clamping the start
        /// date marks the form dirty when not loading.
        /// </summary>
        private void dtpDate_ValueChanged(System.Object sender, System.EventArgs e)
        {
            if (bLoading == false)
            {
                Global.IsDirty = true;
                EditForm();
            }
        }

        /// <summary>
        /// Suspends or resumes the backup set by disabling or enabling the five settings panels.
        /// When the user turns suspension on, a tooltip explains the effect and a Yes/No question
        /// names the selected set. Answering No turns the toggle back off, re-enables the panels
        /// and returns. During loading the question is skipped and the panels are disabled directly
        /// when the loaded value is on.
        /// </summary>
        private void tsSuspendBackupSet_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (bLoading == false)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
                if (tsSuspendBackupSet.Checked == true)
                {
                    // The label stays in the normal font until the suspension is confirmed; it
                    // becomes bold only after a Yes answer or during loading.
                    lblSuspendBackupSet.Font = colors.FONT_LABEL_SCH_NORMAL;
                    if (bLoading == false)
                    {
                        string msg1 = objINI.IniReadValue("Schedule", "strMSG51", "The client will not be able to run both MANUAL and SCHEDULED backups while the backup set is suspended.");
                        string msg2 = objINI.IniReadValue("Schedule", "strMSG52", "will be suspended. Would you like to continue?");
                        if (Global.bshowtooltip)
                            Common.ShowToolTip(msg1, tsSuspendBackupSet);
                        DialogResult diares = MessageBox.Show(cmbBackupSet.Text + Common.Chr(32).ToString() + msg2, Global.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (diares == DialogResult.No)
                        {
                            tsSuspendBackupSet.Checked = false;
                            ecpBackupLocations.Enabled = true;
                            ecpBackupType.Enabled = true;
                            ecpSchedule.Enabled = true;
                            ecpSettings.Enabled = true;
                            ecpPurgeRetention.Enabled = true;
                            return;
                        }
                    }
                    lblSuspendBackupSet.Font = colors.FONT_LABEL_SCH_BOLD;
                    ecpBackupLocations.Enabled = false;
                    ecpBackupType.Enabled = false;
                    ecpSchedule.Enabled = false;
                    ecpSettings.Enabled = false;
                    ecpPurgeRetention.Enabled = false;
                }
                else
                {
                    ecpBackupLocations.Enabled = true;
                    ecpBackupType.Enabled = true;
                    ecpSchedule.Enabled = true;
                    ecpSettings.Enabled = true;
                    ecpPurgeRetention.Enabled = true;
                }
            }
            catch (Exception ex)
            {

            }
               
        }

        /// <summary>
        /// Colours the purge-if-deleted label with the mandatory error colour when the option is on
        /// and the normal colour when it is off. On each user change to on it shows a warning that
        /// explains what the option deletes. The colour is set before the bLoading return so loaded
        /// values are displayed, but loading never shows the warning.
        /// </summary>
        private void tsPurgeIfDeleted_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            if (bLoading == false)
            {
                Global.IsDirty = true;
                EditForm();
            }

            if (tsPurgeIfDeleted.Checked == true)
                lblPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_ERROR;
            else
                lblPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_NORMAL;

            if (bLoading)
                return;

            try
            {
                if (tsPurgeIfDeleted.Checked == true)
                {
                    lblPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    // bPurgeDelete is a one-shot flag: when set, it is cleared and the warning is
                    // skipped this one time, so the next time the option is turned on the warning
                    // appears again.
                    if (bPurgeDelete)
                    {
                        bPurgeDelete = false;
                        return;
                    }
                    string msg1 = "";
                    msg1 = objINI.IniReadValue("Schedule", "strMSG35", "If selected, purges/deletes files from server that are deleted from harddrive on the client system and/or unselected from backupset ONLY if that file is ready for purging.");
                    MessageBox.Show(msg1, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    lblPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_NORMAL;

                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Marks the form dirty after loading and shows the encryption label in the mandatory error
        /// colour while encryption is on, or the normal colour while it is off.
        /// </summary>
        private void tsEncryption_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (bLoading == false)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
                if (tsEncryption.Checked == true)
                    lblEncryption.ForeColor = colors.COLOR_MANDATORY_ERROR;
                else
                    lblEncryption.ForeColor = colors.COLOR_MANDATORY_NORMAL;
            }
            catch (Exception ex)
            { 
            }
        }

        /// <summary>
        /// Starts dragging the borderless window with the left button. Any other button ends a
        /// drag.
        /// </summary>
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                // The offset is the window location minus the cursor's screen point. For example,
                // a window at (100, 100) pressed at screen point (150, 110) stores an offset of
                // (-50, -10).
                Point pointStartPosition = PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = Location.X - pointStartPosition.X;
                offset.Y = Location.Y - pointStartPosition.Y;
            }
            else
                isTopPanelDragged = false;
        }

        /// <summary>
        /// While dragging, the window moves to the cursor's screen point plus the stored offset.
        /// Continuing the example, a cursor at (170, 130) puts the window at (120, 120).
        /// </summary>
        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                Location = newPoint;
            }
        }

        /// <summary>
        /// Releasing any button ends the drag, so later mouse moves no longer reposition the
        /// window.
        /// </summary>
        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        /// <summary>
        /// Lets the header label start a drag as well, using the same flag and offset as the top
        /// panel and the same arithmetic.
        /// </summary>
        private void lblHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = Location.X - pointStartPosition.X;
                offset.Y = Location.Y - pointStartPosition.Y;
            }
            else
                isTopPanelDragged = false;
        }

        private void lblHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // The point is converted through pnltopPanel, as in the top panel's move handler.
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                Location = newPoint;
            }
        }

        /// <summary>
        /// Ends a drag started from the header label, like the panel's mouse-up handler.
        /// </summary>
        private void lblHeader_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        /// <summary>
        /// Hovering swaps the button to the filled background with white text; leaving restores the
        /// white background and coloured text. The font stays bold in both states.
        /// </summary>
        private void btnApply_MouseEnter(System.Object sender, System.EventArgs e)
        {
            
            btnApply.BackColor = colors.BACK_COLOR_RGB;
            btnApply.Font = colors.FONT_LABEL_SCH_BOLD;
            btnApply.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnApply_MouseLeave(System.Object sender, System.EventArgs e)
        {
            btnApply.BackColor = colors.BACK_COLOR_WHITE;
            btnApply.ForeColor = colors.FORE_COLOR_RGB;
            btnApply.Font = colors.FONT_LABEL_SCH_BOLD;
        }

        /// <summary>
        /// The same hover colours as the apply button, for the cancel button.
        /// </summary>
        private void btnCancel_MouseEnter(System.Object sender, System.EventArgs e)
        {
            btnCancel.BackColor = colors.BACK_COLOR_RGB;
            btnCancel.Font = colors.FONT_LABEL_SCH_BOLD;
            btnCancel.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnCancel_MouseLeave(System.Object sender, System.EventArgs e)
        {
            btnCancel.BackColor = colors.BACK_COLOR_WHITE;
            btnCancel.ForeColor = colors.FORE_COLOR_RGB;
            btnCancel.Font = colors.FONT_LABEL_SCH_BOLD;
        }

        private void btnImageBackupLocation_MouseEnter(System.Object sender, System.EventArgs e)
        {
        }

        private void btnImageBackupLocation_MouseLeave(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The same hover colours as the apply button, for the task button.
        /// </summary>
        private void btnTask_MouseEnter(System.Object sender, System.EventArgs e)
        {
            btnTask.BackColor = colors.BACK_COLOR_RGB;
            btnTask.Font = colors.FONT_LABEL_SCH_BOLD;
            btnTask.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnTask_MouseLeave(System.Object sender, System.EventArgs e)
        {
            btnTask.BackColor = colors.BACK_COLOR_WHITE;
            btnTask.ForeColor = colors.FORE_COLOR_RGB;
            btnTask.Font = colors.FONT_LABEL_SCH_BOLD;
        }

        /// <summary>
        /// Uses MouseHover, which fires only once the pointer has rested over the control, so the
        /// highlight appears after a short pause. MouseLeave then restores the normal colour.
        /// </summary>
        private void lbtnClose_MouseHover(System.Object sender, System.EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void lbtnClose_MouseLeave(System.Object sender, System.EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }

        private void ecpBackupLocations_Paint(System.Object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(ecpBackupLocations_Paint()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        private void ecpBackupType_Paint(System.Object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(ecpBackupType_Paint()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }
    }

}
