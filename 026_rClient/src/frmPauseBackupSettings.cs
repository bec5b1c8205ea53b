/*
 * Backs a Windows Forms dialog that sets when backups pause: a schedule frequency with day
 * choices, and up to two break windows. EditForm reads which frequency radio button is checked and
 * recolors the weekday and month-ordinal check boxes to flag a group that still needs a selection.
 * ControlStyle paints every control from the shared colors class, so calling it after EditForm
 * resets those check boxes to black. SaveBackupPausesettings counts PauseSchedule rows with a
 * positive Frequency for Global.SchedulestartupsetID to choose between UPDATE and INSERT, formats
 * dates by Global.intDBType, runs the statement through DBModule and then updates the prompt, tabs
 * and buttons. EscapeSqlText prepares text values for that SQL, Switch sets one character of a
 * flag string, and each method logs its errors through Logs.WriteLog instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RBSysLibNet82;
using Delimon.Win32.IO;
using MySql.Data;
using MySql.Data.MySqlClient;
using Npgsql;

namespace rClient
{
    public partial class frmPauseBackupSettings : Form
    {
        #region "Form Events"
        /// <summary>
        /// Highlights the schedule check boxes that still need a choice. With Weekly, the seven day
        /// boxes take COLOR_MANDATORY_ERROR until any day is checked. With Monthly, the ordinal
        /// boxes (Every through Fifth) and the day boxes are each flagged until one box in that
        /// group is checked. Every other case gets COLOR_MANDATORY_NORMAL. It reads only current
        /// control values, so calling it again after any radio or check box change recomputes the
        /// whole state.
        /// </summary>
        private void EditForm()
        {
            // Any exception is caught and logged with the Excp(EditForm()) prefix, and controls
            // changed before the failure keep their new colors and fonts.
            try
            {

                bool disabledPeriod = false;
                int selectedValue = 0;
                bool blnMonth = false;
                bool blnweek = false;
                disabledPeriod = true;

                // The radio buttons map to 0 Daily, 1 Weekly, 2 Monthly and 3 Once only. If none
                // is checked, selectedValue stays 0 and the form is handled as Daily, which clears
                // both highlights.
                if (rbDaily.Checked)
                {
                    selectedValue = 0;
                }
                else if (rbWeekly.Checked)
                {
                    selectedValue = 1;
                }
                else if (rbMonthly.Checked)
                {
                    selectedValue = 2;
                }
                else if (rbOnceonly.Checked)
                {
                    selectedValue = 3;
                }

                switch (selectedValue)
                {
                    // Daily needs no day or ordinal choice, so both flags are cleared.
                    case 0:
                        disabledPeriod = true;
                        blnMonth = false;
                        blnweek = false;
                        break;

                    // Weekly: blnweek starts true and any single checked day turns it off. The
                    // else-if chain stops at the first checked day, but every branch sets the same
                    // values, so it does not matter which day matched. Example: Weekly with only
                    // Thursday checked leaves blnweek false, and all day boxes get the normal
                    // color.
                    case 1:
                        disabledPeriod = false;
                        blnweek = true;

                        if (chkSunday.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                            blnweek = false;
                        }
                        else if (chkMonday.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                            blnweek = false;
                        }
                        else if (chkTuesday.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                            blnweek = false;
                        }
                        else if (chkwednesday.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                            blnweek = false;
                        }
                        else if (chkThursday.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                            blnweek = false;
                        }
                        else if (chkFriday.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                            blnweek = false;
                        }

                        else if (chkSaturday.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                            blnweek = false;
                        }
                        break;
                    // Monthly tests two groups independently. blnMonth covers the ordinal boxes
                    // and is cleared by any one of them; then blnweek is set and cleared by any
                    // checked day. Example: Monthly with Second checked and no day gives blnMonth
                    // false and blnweek true, so only the day boxes turn to the error color.
                    case 2:
                        disabledPeriod = false;
                        blnMonth = true;
                        if (chkEvery.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                        }
                        else if (chkFirst.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                        }
                        else if (chkSecond.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                        }
                        else if (chkThird.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                        }
                        else if (chkFourth.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                        }
                        else if (chkFifth.Checked)
                        {
                            disabledPeriod = true;
                            blnMonth = false;
                        }

                        // blnweek is set here, after the ordinal chain, so the day-box test below
                        // decides the weekday highlight on its own, whatever the ordinal boxes
                        // hold.
                        blnweek = true;
                        if (chkSunday.Checked)
                        {
                            disabledPeriod = true;
                            blnweek = false;
                        }
                        else if (chkMonday.Checked)
                        {
                            disabledPeriod = true;
                            blnweek = false;
                        }
                        else if (chkTuesday.Checked)
                        {
                            disabledPeriod = true;
                            blnweek = false;
                        }
                        else if (chkwednesday.Checked)
                        {
                            disabledPeriod = true;
                            blnweek = false;
                        }
                        else if (chkThursday.Checked)
                        {
                            disabledPeriod = true;
                            blnweek = false;
                        }
                        else if (chkFriday.Checked)
                        {
                            disabledPeriod = true;
                            blnweek = false;
                        }

                        else if (chkSaturday.Checked)
                        {
                            disabledPeriod = true;
                            blnweek = false;
                        }
                        break;
                    // Once only leaves both flags at false, so neither group is highlighted.
                    case 3:
                        break;
                    case 5:
                       
                        break;

                }

                // All seven day boxes get one color so the group reads as a single required
                // choice. Once any day is checked, every day box returns to normal.
                if (blnweek)
                {
                    chkSunday.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkMonday.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkTuesday.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkwednesday.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkThursday.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkFriday.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkSaturday.ForeColor = colors.COLOR_MANDATORY_ERROR;

                }
                else
                {
                    chkSunday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkMonday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkTuesday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkwednesday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkThursday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkFriday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkSaturday.ForeColor = colors.COLOR_MANDATORY_NORMAL;

                }

                // The six ordinal boxes are colored the same way from blnMonth.
                if (blnMonth)
                {
                    chkEvery.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkFirst.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkSecond.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkThird.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkFourth.ForeColor = colors.COLOR_MANDATORY_ERROR;
                    chkFifth.ForeColor = colors.COLOR_MANDATORY_ERROR;
                }
                else
                {
                    chkEvery.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkFirst.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkSecond.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkThird.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkFourth.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                    chkFifth.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                }
                // Fonts follow Enabled rather than Checked: an enabled box gets FONT_LABEL and a
                // disabled one FONT_LABEL_NORMAL. The result therefore depends on whatever enabled
                // or disabled the boxes before this call.
                if (chkEvery.Enabled)
                    chkEvery.Font = colors.FONT_LABEL;
                else
                    chkEvery.Font = colors.FONT_LABEL_NORMAL;
                if (chkFirst.Enabled)
                    chkFirst.Font = colors.FONT_LABEL;
                else
                    chkFirst.Font = colors.FONT_LABEL_NORMAL;
                if (chkSecond.Enabled)
                    chkSecond.Font = colors.FONT_LABEL;
                else
                    chkSecond.Font = colors.FONT_LABEL_NORMAL;
                if (chkThird.Enabled)
                    chkThird.Font = colors.FONT_LABEL;
                else
                    chkThird.Font = colors.FONT_LABEL_NORMAL;
                if (chkFourth.Enabled)
                    chkFourth.Font = colors.FONT_LABEL;
                else
                    chkFourth.Font = colors.FONT_LABEL_NORMAL;
                if (chkFifth.Enabled)
                    chkFifth.Font = colors.FONT_LABEL;
                else
                    chkFifth.Font = colors.FONT_LABEL_NORMAL;
                if (chkSunday.Enabled)
                    chkSunday.Font = colors.FONT_LABEL;
                else
                    chkSunday.Font = colors.FONT_LABEL_NORMAL;
                if (chkMonday.Enabled)
                    chkMonday.Font = colors.FONT_LABEL;
                else
                    chkMonday.Font = colors.FONT_LABEL_NORMAL;
                if (chkTuesday.Enabled)
                    chkTuesday.Font = colors.FONT_LABEL;
                else
                    chkTuesday.Font = colors.FONT_LABEL_NORMAL;
                if (chkwednesday.Enabled)
                    chkwednesday.Font = colors.FONT_LABEL;
                else
                    chkwednesday.Font = colors.FONT_LABEL_NORMAL;
                if (chkThursday.Enabled)
                    chkThursday.Font = colors.FONT_LABEL;
                else
                    chkThursday.Font = colors.FONT_LABEL_NORMAL;
                if (chkFriday.Enabled)
                    chkFriday.Font = colors.FONT_LABEL;
                else
                    chkFriday.Font = colors.FONT_LABEL_NORMAL;
                if (chkSaturday.Enabled)
                    chkSaturday.Font = colors.FONT_LABEL;
                else
                    chkSaturday.Font = colors.FONT_LABEL_NORMAL;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                Logs.WriteLog("Excp(EditForm()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Applies the shared colors and fonts to the grid, group boxes, tab control, panels,
        /// header, labels, combo boxes, date pickers, buttons and check boxes. It sets fixed values
        /// only and reads no control state. It does overwrite the check box ForeColor and Font that
        /// EditForm sets, so the order of these two calls decides which look remains.
        /// </summary>
        private void ControlStyle()
        {
            try
            {
                // DefaultCellStyle gives the base look for every grid cell that has no style of
                // its own; BackgroundColor covers the grid area with no rows.
                dgvPause.DefaultCellStyle.Font = colors.FONT_INPUT_CONTROLS;
                dgvPause.DefaultCellStyle.ForeColor = colors.FORE_COLOR_BLACK;
                dgvPause.DefaultCellStyle.BackColor = colors.BACK_COLOR_WHITE;
                dgvPause.BackgroundColor = colors.BACK_COLOR_WHITE;

                gbperiods.BackColor = colors.FORE_COLOR_WHITE;
                gbperiods.Font = colors.FONT_LABEL;
                gbperiods.ForeColor = colors.FORE_COLOR_RGB;

                gbBreaks.BackColor = colors.FORE_COLOR_WHITE;
                gbBreaks.Font = colors.FONT_LABEL;
                gbBreaks.ForeColor = colors.FORE_COLOR_RGB;

                tabSchedulepause.ForeColor = colors.FORE_COLOR_BLACK;
                tabSchedulepause.Font = colors.FONT_LABEL;
                tabSchedulepause.BackColor = colors.BACK_COLOR_WHITE;


                // The top panel and the form share PANEL_BACK_COLOR_RGB while the body panel is
                // white, which sets the header band apart from the content.
                pnltopPanel.BorderStyle = BorderStyle.None;
                pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;
                this.BackColor = colors.PANEL_BACK_COLOR_RGB;
                pnlBody.BorderStyle = BorderStyle.None;
                pnlBody.BackColor = colors.BACK_COLOR_WHITE;

                // The close control is a LinkLabel, which draws its link text in LinkColor and
                // ActiveLinkColor, so those are set along with ForeColor. NeverUnderline keeps the
                // text from being underlined.
                lbtnClose.BackColor = colors.BACK_COLOR_RGB;
                lbtnClose.Font = colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkBehavior = LinkBehavior.NeverUnderline;

                lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
                lblHeader.Font = colors.FONT_TOPBAR;
                lblHeader.BackColor = colors.BACK_COLOR_RGB;

                // Break pause and resume labels and the prompt use the bold label font on white.
                // The terminate-window and attempt-notes labels below use FONT_LABEL_NORMAL
                // instead.
                lblbrk11pause.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk11pause.Font = colors.FONT_LABEL;
                lblbrk11pause.BackColor = colors.BACK_COLOR_WHITE;

                lblbrk11resume.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk11resume.Font = colors.FONT_LABEL;
                lblbrk11resume.BackColor = colors.BACK_COLOR_WHITE;

                lblbrk12pause.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk12pause.Font = colors.FONT_LABEL;
                lblbrk12pause.BackColor = colors.BACK_COLOR_WHITE;

                lblPrompt.ForeColor = colors.FORE_COLOR_BLACK;
                lblPrompt.Font = colors.FONT_LABEL;
                lblPrompt.BackColor = colors.BACK_COLOR_WHITE;

                lblbrk12resume.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk12resume.Font = colors.FONT_LABEL;
                lblbrk12resume.BackColor = colors.BACK_COLOR_WHITE;

                lblbrk21pause.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk21pause.Font = colors.FONT_LABEL;
                lblbrk21pause.BackColor = colors.BACK_COLOR_WHITE;

                lblbrk21resume.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk21resume.Font = colors.FONT_LABEL;
                lblbrk21resume.BackColor = colors.BACK_COLOR_WHITE;

                lblbrk22pause.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk22pause.Font = colors.FONT_LABEL;
                lblbrk22pause.BackColor = colors.BACK_COLOR_WHITE;

                lblbrk22resume.ForeColor = colors.FORE_COLOR_BLACK;
                lblbrk22resume.Font = colors.FONT_LABEL;
                lblbrk22resume.BackColor = colors.BACK_COLOR_WHITE;

                lblAttemptWindow.ForeColor = colors.FORE_COLOR_BLACK;
                lblAttemptWindow.Font = colors.FONT_LABEL;
                lblAttemptWindow.BackColor = colors.BACK_COLOR_WHITE;

                lblterminatewindow.ForeColor = colors.FORE_COLOR_BLACK;
                lblterminatewindow.Font = colors.FONT_LABEL_NORMAL;
                lblterminatewindow.BackColor = colors.BACK_COLOR_WHITE;

                lblattemptnotes.ForeColor = colors.FORE_COLOR_BLACK;
                lblattemptnotes.Font = colors.FONT_LABEL_NORMAL;
                lblattemptnotes.BackColor = colors.BACK_COLOR_WHITE;

                // The attempt and backup window combos and the eight break pause and resume combos
                // all take FONT_INPUT_CONTROLS, so every input field looks alike.
                cmbAttemptWindow.ForeColor = colors.FORE_COLOR_BLACK;
                cmbAttemptWindow.Font = colors.FONT_INPUT_CONTROLS;
                cmbAttemptWindow.BackColor = colors.BACK_COLOR_WHITE;

                cmbBackupWindow.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBackupWindow.Font = colors.FONT_INPUT_CONTROLS;
                cmbBackupWindow.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk11Pause.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk11Pause.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk11Pause.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk11Resume.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk11Resume.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk11Resume.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk12Pause.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk12Pause.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk12Pause.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk12Resume.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk12Resume.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk12Resume.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk21Pause.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk21Pause.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk21Pause.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk21Resume.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk21Resume.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk21Resume.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk22Pause.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk22Pause.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk22Pause.BackColor = colors.BACK_COLOR_WHITE;

                cmbBrk22Resume.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBrk22Resume.Font = colors.FONT_INPUT_CONTROLS;
                cmbBrk22Resume.BackColor = colors.BACK_COLOR_WHITE;

                
                // Both date pickers get the same input font and colors as the combo boxes.
                dtpOnceonly.ForeColor = colors.FORE_COLOR_BLACK;
                dtpOnceonly.Font = colors.FONT_INPUT_CONTROLS;
                dtpOnceonly.BackColor = colors.BACK_COLOR_WHITE;

                
                dtpPauseDay.ForeColor = colors.FORE_COLOR_BLACK;
                dtpPauseDay.Font = colors.FONT_INPUT_CONTROLS;
                dtpPauseDay.BackColor = colors.BACK_COLOR_WHITE;

                // Each button gets a white background and FORE_COLOR_RGB text, with its
                // FlatAppearance hover, pressed and border colors all set to FORE_COLOR_RGB.
                // FlatAppearance values take effect only when a button's FlatStyle is Flat.
                btnAdditems.BackColor = colors.BACK_COLOR_WHITE;
                btnAdditems.Font = colors.FONT_LABEL;
                btnAdditems.ForeColor = colors.FORE_COLOR_RGB;
                btnAdditems.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnAdditems.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnAdditems.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btnApply.BackColor = colors.BACK_COLOR_WHITE;
                btnApply.Font = colors.FONT_LABEL;
                btnApply.ForeColor = colors.FORE_COLOR_RGB;
                btnApply.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnApply.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnApply.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btnAdditems.BackColor = colors.BACK_COLOR_WHITE;
                btnAdditems.Font = colors.FONT_LABEL;
                btnAdditems.ForeColor = colors.FORE_COLOR_RGB;
                btnAdditems.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnAdditems.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnAdditems.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btncancel.BackColor = colors.BACK_COLOR_WHITE;
                btncancel.Font = colors.FONT_LABEL;
                btncancel.ForeColor = colors.FORE_COLOR_RGB;
                btncancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btncancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btncancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btnsavebackupwindow.BackColor = colors.BACK_COLOR_WHITE;
                btnsavebackupwindow.Font = colors.FONT_LABEL;
                btnsavebackupwindow.ForeColor = colors.FORE_COLOR_RGB;
                btnsavebackupwindow.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnsavebackupwindow.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnsavebackupwindow.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;


                // These check box styles are the base look; EditForm later replaces ForeColor and
                // Font on the day and ordinal boxes.
                chkBreak11.ForeColor = colors.FORE_COLOR_BLACK;
                chkBreak11.Font = colors.FONT_LABEL;
                chkBreak11.BackColor = colors.BACK_COLOR_WHITE;

                chkBreak12.ForeColor = colors.FORE_COLOR_BLACK;
                chkBreak12.Font = colors.FONT_LABEL;
                chkBreak12.BackColor = colors.BACK_COLOR_WHITE;

                cbdndsettings.ForeColor = colors.FORE_COLOR_BLACK;
                cbdndsettings.Font = colors.FONT_LABEL_NORMAL;
                cbdndsettings.BackColor = colors.BACK_COLOR_WHITE;

                cbbackupwindow.ForeColor = colors.FORE_COLOR_BLACK;
                cbbackupwindow.Font = colors.FONT_LABEL_NORMAL;
                cbbackupwindow.BackColor = colors.BACK_COLOR_WHITE;

                chkEvery.ForeColor = colors.FORE_COLOR_BLACK;
                chkEvery.Font = colors.FONT_LABEL;
                chkEvery.BackColor = colors.BACK_COLOR_WHITE;

                chkFifth.ForeColor = colors.FORE_COLOR_BLACK;
                chkFifth.Font = colors.FONT_LABEL;
                chkFifth.BackColor = colors.BACK_COLOR_WHITE;

                chkFirst.ForeColor = colors.FORE_COLOR_BLACK;
                chkFirst.Font = colors.FONT_LABEL;
                chkFirst.BackColor = colors.BACK_COLOR_WHITE;

                chkFourth.ForeColor = colors.FORE_COLOR_BLACK;
                chkFourth.Font = colors.FONT_LABEL;
                chkFourth.BackColor = colors.BACK_COLOR_WHITE;

                chkFriday.ForeColor = colors.FORE_COLOR_BLACK;
                chkFriday.Font = colors.FONT_LABEL;
                chkFriday.BackColor = colors.BACK_COLOR_WHITE;

                chkMonday.ForeColor = colors.FORE_COLOR_BLACK;
                chkMonday.Font = colors.FONT_LABEL;
                chkMonday.BackColor = colors.BACK_COLOR_WHITE;

                chkSaturday.ForeColor = colors.FORE_COLOR_BLACK;
                chkSaturday.Font = colors.FONT_LABEL;
                chkSaturday.BackColor = colors.BACK_COLOR_WHITE;

                chkSecond.ForeColor = colors.FORE_COLOR_BLACK;
                chkSecond.Font = colors.FONT_LABEL;
                chkSecond.BackColor = colors.BACK_COLOR_WHITE;

                chkSunday.ForeColor = colors.FORE_COLOR_BLACK;
                chkSunday.Font = colors.FONT_LABEL;
                chkSunday.BackColor = colors.BACK_COLOR_WHITE;

                chkThird.ForeColor = colors.FORE_COLOR_BLACK;
                chkThird.Font = colors.FONT_LABEL;
                chkThird.BackColor = colors.BACK_COLOR_WHITE;

                chkThursday.ForeColor = colors.FORE_COLOR_BLACK;
                chkThursday.Font = colors.FONT_LABEL;
                chkThursday.BackColor = colors.BACK_COLOR_WHITE;

                chkTuesday.ForeColor = colors.FORE_COLOR_BLACK;
                chkTuesday.Font = colors.FONT_LABEL;
                chkTuesday.BackColor = colors.BACK_COLOR_WHITE;

                chkwednesday.ForeColor = colors.FORE_COLOR_BLACK;
                chkwednesday.Font = colors.FONT_LABEL;
                chkwednesday.BackColor = colors.BACK_COLOR_WHITE;

                pnlperiods.ForeColor = colors.FORE_COLOR_BLACK;
                pnlperiods.Font = colors.FONT_LABEL;
                pnlperiods.BackColor = colors.BACK_COLOR_WHITE;

                pnlbreaks.ForeColor = colors.FORE_COLOR_BLACK;
                pnlbreaks.Font = colors.FONT_LABEL;
                pnlbreaks.BackColor = colors.BACK_COLOR_WHITE;

                pnlTimeBreaks.ForeColor = colors.FORE_COLOR_BLACK;
                pnlTimeBreaks.Font = colors.FONT_LABEL;
                pnlTimeBreaks.BackColor = colors.BACK_COLOR_WHITE;

            }
            catch (Exception ex)
            {
                // A failure partway through leaves the earlier controls styled and the rest at
                // their designer values.
                Logs.WriteLog("Excp(ControlStyle()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }
        #endregion "Form Events"
        #region "Functions"
        /// <summary>
        /// Doubles each single quote so a value can sit inside a single-quoted SQL literal: it's
        /// becomes it''s. A null input returns null, which string concatenation then writes as
        /// nothing between the quotes.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Writes one pause-schedule row and shows the outcome on the form. The caller's setnameid
        /// is the value stored in the row, but the existence check and the UPDATE target select by
        /// Global.SchedulestartupsetID. Every value, numbers included, is written inside single
        /// quotes in the statement.
        /// </summary>
        private void SaveBackupPausesettings(int setnameid,
                                     DateTime RescheduleDate,
                                     int iFrequency,
                                     string sBackupperiod,
                                     string weekdays,
                                     Boolean break1,
                                     DateTime Break1Pause,
                                     DateTime Break1Resume,
                                     Boolean break2,
                                     DateTime Break2Pause,
                                     DateTime Break2Resume,
                                     Boolean bstatus,
                                     DateTime CreationDate,
                                     DateTime UpdatedDate)
            {

            // The INI path is the ClientDB folder, then Culture, then strCulture plus .ini, joined
            // with AppendBS. The file is read only after a successful save, for the prompt text.
            INIFile objIni = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");

                // iRetStatus stays 0 unless update_Data returns a value, so an exception during
                // the write is handled as a failed save in the finally block.
                int iRetStatus = 0;
                string strQuerry = string.Empty;
                DBModule objDB = new DBModule();

                //Updated for the record count if exists we need to update else need to insert.
            System.Data.DataTable dtpausesettings = new System.Data.DataTable();
            // Booleans are written into the statement as 1 or 0.
            int intstatus = bstatus ? 1 : 0;
                int intbreak1 = break1 ? 1 : 0;
                int intbreak2 = break2 ? 1 : 0;
                // With break 2 off, its pause and resume times are replaced by the date parsed
                // from the fixed literal, so whatever the caller passed for break 2 is not stored.
                // Break 1 times are stored as passed even when break1 is false.
                Break2Pause = intbreak2 == 1 ? Break2Pause : Convert.ToDateTime("01/01/1900"); ;
                Break2Resume = intbreak2 == 1 ? Break2Resume : Convert.ToDateTime("01/01/1900"); ;

                // The period and day strings are the only free-text values, so only they go
                // through EscapeSqlText; numbers and dates are concatenated as they are.
                string safeBackupperiod = EscapeSqlText(sBackupperiod);
                string safeWeekdays = EscapeSqlText(weekdays);

                // Counts rows for Global.SchedulestartupsetID that have a positive Frequency. A
                // row with Frequency 0 or below is not counted, so its presence still leads to an
                // INSERT.
                string tmpqry = "Select COUNT(*) from [PauseSchedule] Where [Frequency] > 0 AND [SetNameID] = " + Global.SchedulestartupsetID;
                // get_Scalar's result goes through Convert.ToInt32 to give the count as an Int32.
                Int32 cnt = Convert.ToInt32(objDB.get_Scalar(tmpqry));
                dtpausesettings = objDB.get_Data(tmpqry);

                // A count above 0 builds an UPDATE; otherwise an INSERT. The UPDATE finds its row
                // with a subquery on the same condition as the count, so it relies on that
                // condition matching one row.
                if (cnt > 0)
                {
                    // For DB type 0, each DateTime is concatenated with its default ToString().
                    // That gives the current culture's short date and long time, seconds included,
                    // and RescheduleDate keeps its time part.
                    if (Global.intDBType == 0)
                    {
                        strQuerry = "UPDATE [PauseSchedule] SET [SetnameID] = '" + setnameid + "'," +
                                                                 "[RescheduleDate] ='" + RescheduleDate + "'," +
                                                                 "[Frequency] ='" + iFrequency + "'," +
                                                                 "[Periods] ='" + safeBackupperiod + "'," +
                                                                 "[Days] ='" + safeWeekdays + "'," +
                                                                 "[Break1] ='" + intbreak1 + "'," +
                                                                 "[Break1Pause] ='" + Break1Pause + "'," +
                                                                 "[Break1Resume] ='" + Break1Resume + "'," +
                                                                 "[Break2] ='" + intbreak2 + "'," +
                                                                 "[Break2Pause] ='" + Break2Pause + "'," +
                                                                 "[Break2Resume] ='" + Break2Resume + "'," +
                                                                 "[Status] ='" + intstatus + "'," +
                                                                 "[CreationDate] ='" + CreationDate + "'," +
                                                                 "[UpdatedDate] ='" + UpdatedDate + "'" +
                                                                 " Where [ID] = (Select [ID] From [PauseSchedule] Where [Frequency] > 0 AND [SetNameID] = " + Global.SchedulestartupsetID + ")";
                    }
                    else if (Global.intDBType == 1)
                    {
                        // For DB type 1, break, creation and update times use "MM/dd/yyyy HH:mm",
                        // so seconds are dropped: 14:05:30 is written as 14:05. In a .NET custom
                        // format, "/" is the current culture's date separator, so the output has
                        // slashes only where the culture uses them. RescheduleDate here is written
                        // as a date only ("MM/dd/yyyy"), as in the INSERT below.
                        strQuerry = "UPDATE [PauseSchedule] SET [SetnameID] = '" + setnameid + "'," +
                                                                 "[RescheduleDate] ='" + RescheduleDate.ToString("MM/dd/yyyy") + "'," +
                                                                 "[Frequency] ='" + iFrequency + "'," +
                                                                 "[Periods] ='" + safeBackupperiod + "'," +
                                                                 "[Days] ='" + safeWeekdays + "'," +
                                                                 "[Break1] ='" + intbreak1 + "'," +
                                                                 "[Break1Pause] ='" + Break1Pause.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                                 "[Break1Resume] ='" + Break1Resume.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                                 "[Break2] ='" + intbreak2 + "'," +
                                                                 "[Break2Pause] ='" + Break2Pause.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                                 "[Break2Resume] ='" + Break2Resume.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                                 "[Status] ='" + intstatus + "'," +
                                                                 "[CreationDate] ='" + CreationDate.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                                 "[UpdatedDate] ='" + UpdatedDate.ToString("MM/dd/yyyy HH:mm") + "'" +
                                                                 " Where [ID] = (Select [ID] From [PauseSchedule] Where [Frequency] > 0 AND [SetNameID] = " + Global.SchedulestartupsetID + ")";
                    }
                }
                else
                {
                    // A new row always gets the date parsed from the fixed literal as UpdatedDate,
                    // whatever the caller passed. Only the UPDATE path stores the caller's
                    // UpdatedDate.
                    UpdatedDate = Convert.ToDateTime("01/01/1900");
                    // intDBType 0 and 1 are the only values that build a statement. For any other
                    // value strQuerry stays empty, and that empty string is logged and passed to
                    // update_Data.
                    if (Global.intDBType == 0)
                    {
                        // The column list must match the VALUES order below. Both follow the same
                        // sequence as the UPDATE's SET list.
                        strQuerry = "INSERT INTO [PauseSchedule] " +
                                        "(SetNameID,RescheduleDate,Frequency,Periods,Days,Break1,Break1Pause,Break1Resume,Break2,Break2Pause,Break2Resume,Status,CreationDate,UpdatedDate) " +
                                            " VALUES ('" + setnameid + "'," +
                                                "'" + RescheduleDate + "'," +
                                                "'" + iFrequency + "'," +
                                                "'" + safeBackupperiod + "'," +
                                                "'" + safeWeekdays + "'," +
                                                "'" + intbreak1 + "'," +
                                                "'" + Break1Pause + "'," +
                                                "'" + Break1Resume + "'," +
                                                "'" + intbreak2 + "'," +
                                                "'" + Break2Pause + "'," +
                                                "'" + Break2Resume + "'," +
                                                "'" + intstatus + "'," +
                                                "'" + CreationDate + "'," +
                                                "'" + UpdatedDate + "')";
                    }
                    else if (Global.intDBType == 1)
                    {
                        // Same column list as the type 0 INSERT. RescheduleDate is written as a
                        // date only and the other dates without seconds, matching the type 1
                        // UPDATE.
                        strQuerry = "INSERT INTO [PauseSchedule] " +
                                        "(SetNameID,RescheduleDate,Frequency,Periods,Days,Break1,Break1Pause,Break1Resume,Break2,Break2Pause,Break2Resume,Status,CreationDate,UpdatedDate) " +
                                            " VALUES ('" + setnameid + "'," +
                                                "'" + RescheduleDate.ToString("MM/dd/yyyy") + "'," +
                                                "'" + iFrequency + "'," +
                                                "'" + safeBackupperiod + "'," +
                                                "'" + safeWeekdays + "'," +
                                                "'" + intbreak1 + "'," +
                                                "'" + Break1Pause.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                "'" + Break1Resume.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                "'" + intbreak2 + "'," +
                                                 "'" + Break2Pause.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                 "'" + Break2Resume.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                "'" + intstatus + "'," +
                                                "'" + CreationDate.ToString("MM/dd/yyyy HH:mm") + "'," +
                                                "'" + UpdatedDate.ToString("MM/dd/yyyy HH:mm") + "')";
                    }
                }

                // The full statement, values included, is logged before it runs, so a failed save
                // can be matched with its SQL.
                Logs.WriteLog("QUERY [SaveBackupPausesettings()] : " + strQuerry, 0, 0);

                try
                {
                    // update_Data's return is used as the status: any value above 0 counts as
                    // saved.
                    iRetStatus = objDB.update_Data(strQuerry);
                }
                catch (Exception ex)
                {
                    // The exception is swallowed here. The finally block still runs and, with
                    // iRetStatus at 0, takes the failure branch.
                    Logs.WriteLog("Excp(SaveBackupPausesettings()) - Ex : " + ex.Message.ToString(), 0, 0);
                }
                finally
                {

                    // The form's feedback depends only on iRetStatus, so the same branch runs
                    // whether the statement was an UPDATE or an INSERT.
                    if (iRetStatus > 0)
                    {
                    lnkaddExceptions.Visible = true;
                    // The reset-pause tab page is added only while the tab control has a single
                    // page, so saving again does not add it a second time.
                    if (tabSchedulepause.TabPages.Count == 1)
                            tabSchedulepause.TabPages.Add(tbpageResetpause);
                        lblPrompt.Visible = true;
                        lblPrompt.ForeColor = Color.Green;
                    // The success text comes from key Msgtxt1 in the frmschedulepausesettings
                    // section of the culture INI file. The third argument to IniReadValue is an
                    // English sentence.
                    lblPrompt.Text = objIni.IniReadValue("frmschedulepausesettings", "Msgtxt1", "DND settings saved successfully.");
                    // Apply and Cancel are hidden after a successful save, and nothing in this
                    // method shows them again.
                    btnApply.Visible = false;
                        btncancel.Visible = false;
                    }
                    else
                    {
                    // On failure the exceptions link is hidden and a log line is written, but the
                    // prompt label is left as it was.
                    lnkaddExceptions.Visible = false;
                    Logs.WriteLog("Excp(SaveBackupPausesettings()) - Ex : Unable to update records", 0, 0);
                    }
                    // objDB is released and the form repainted on both the success and the failure
                    // path.
                    objDB = null;
                    Refresh();
                }
            }

        /// <summary>
        /// Returns strlock with the character at Index set to "1" when Rev is false, or to "0" when
        /// Rev is true, keeping the length unchanged. Example: "0000" with Index 2 and Rev false
        /// gives "0010"; "1111" with Index 2 and Rev true gives "1101".
        /// </summary>
        private string Switch(string strlock, int Index, bool Rev)
        {
            try
            {
                // Remove then Insert at the same position replaces exactly one character. An Index
                // below 0, or at or beyond the string length, makes Remove throw
                // ArgumentOutOfRangeException.
                if (!Rev)
                    strlock = strlock.Remove(Index, 1).Insert(Index, "1");
                else
                    strlock = strlock.Remove(Index, 1).Insert(Index, "0");
            }
            catch (Exception ex)
            {
                // The catch logs the message and all three arguments, and the method then returns
                // strlock as it was passed in, so a bad index leaves the string unchanged.
                Logs.WriteLog("Excp(Switch()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("Switch() => strlock : " + strlock.ToString(), 0, 0);
                Logs.WriteLog("Switch() => Index : " + Index.ToString(), 0, 0);
                Logs.WriteLog("Switch() => Rev : " + Rev.ToString(), 0, 0);
            }
            finally
            {
            }
            // The caller must use this return value, because strings are immutable and the
            // argument itself is not changed.
            return strlock;
        }
        #endregion "Functions"
    }
}
