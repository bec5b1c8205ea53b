/*
 * Builds the pause-backup settings window and reacts to its controls. The load handler fills the
 * attempt and backup window combos, writes their note labels from the culture INI file, adds the
 * exception table's columns and sizes the layout for the current culture. The flag bLoading stays
 * set until the load's finally block, so the change handlers below do not mark the settings dirty
 * while load sets controls. The frequency radio buttons pass a code (1 to 4) to switchFrequency
 * and reset the weekday and ordinal checkboxes. Each weekday checkbox writes its slot in
 * chkweekstemp and compares it with chkweeks to decide whether Apply and Cancel appear. Selecting
 * tab 1 reloads one-off pause exceptions from the database into dtexceptions and the grid.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace rClient
{
    public partial class frmPauseBackupSettings : Form
    {
       
        /// <summary>
        /// Runs once when the form loads. Each step sits inside a try, so an exception skips every
        /// later setup step, but the finally block still applies the culture layout and clears
        /// bLoading.
        /// </summary>
        private void frmPauseBackupSettings_Load(object sender, EventArgs e)
        {
           // The INI path is ClientDB, then a Culture folder, then the culture name with ".ini".
           // Each IniReadValue call below passes a section, a key and an English default string.
           INIFile pausefrmsetting = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            try
            {
                // The combos must be filled before SelectedIndex is set on the next lines, or the
                // index is out of range.
                BindBackupWindow();
                BindServerWindow();
                cmbBackupWindow.SelectedIndex = 23 - (Global.iBackupwindow);
                cmbAttemptWindow.SelectedIndex = 23 - (Global.isetwindow);
                // These fields hold the selected text, and the note labels below put it after a
                // line break.
                sattmptwindow = cmbAttemptWindow.SelectedItem.ToString();
                sbackupwindow = cmbBackupWindow.SelectedItem.ToString();
                // If the selected text is exactly "Unlimited", the label shows the "not set"
                // message alone in parentheses. Otherwise it shows the "set to" message, a new
                // line, then the chosen window, all in one pair of parentheses.
                lblattemptnotes.Text = cmbAttemptWindow.SelectedItem.ToString()=="Unlimited" ? "(" + pausefrmsetting.IniReadValue("frmschedulepausesettings", "lblattemptnotes1", "Connection retry not set") + ")" : "(" + pausefrmsetting.IniReadValue("frmschedulepausesettings", "lblattemptnotes", "Connection retry set to") + Environment.NewLine + sattmptwindow + ")";
                // Uses the same rule as the attempt note, driven by the backup window combo:
                // "Unlimited" gives the "not set" text, and any other item is shown after the
                // "Terminate backup in" text.
                lblterminatewindow.Text = cmbBackupWindow.SelectedItem.ToString() == "Unlimited" ? "(" + pausefrmsetting.IniReadValue("frmschedulepausesettings", "lblterminatewindow1", "Terminate backup not set") + ")":"("+ pausefrmsetting.IniReadValue("frmschedulepausesettings", "lblterminatewindow", "Terminate backup in") + Environment.NewLine + sbackupwindow + ")";
                cbbackupwindow.Checked = false;
                cbdndsettings.Checked = false;
                Loadculturetext();
                // The two pickers get today's date as their minimum, so no earlier day can be
                // chosen for a once-only run or a pause day.
                this.dtpOnceonly.MinDate = DateTime.Now.Date;
                this.dtpPauseDay.MinDate = DateTime.Now.Date;
                lblselectdate.Visible = false;
                // The selection checkbox is left checked but hidden, so code that reads it still
                // sees it as on.
                cbEnableSelection.Checked = true;
                cbEnableSelection.Visible = false;
                disablecontrols(false);
                chkBreak22.Checked = false;
                ControlStyle();
                // The grid starts with no columns. The tab handler later binds dtexceptions and
                // inserts its own Select and Remove columns.
                dgvPause.Columns.Clear();
                lblbrk22pause.Font = colors.FONT_LABEL_NORMAL;
                lblbrk22resume.Font = colors.FONT_LABEL_NORMAL;
                chkBreak22.Font = colors.FONT_LABEL_NORMAL;
                cbEnableSelection.Font = colors.FONT_LABEL_NORMAL;
                lblbrk12pause.Font = colors.FONT_LABEL_NORMAL;
                lblbrk12resume.Font = colors.FONT_LABEL_NORMAL;
                lblPrompt.Visible = false;
                cmbBrk22Pause.Enabled = false;
                cmbBrk22Resume.Enabled = false;
                Bindcontrols();
                DataColumn checkBoxColumn = new DataColumn("Select", typeof(Boolean));
                DataColumn ID = new DataColumn("ID", typeof(long));
                DataColumn DateChanged = new DataColumn("Date", typeof(string));
                DataColumn Pause1 = new DataColumn("Pause1", typeof(string));
                DataColumn Resume1 = new DataColumn("Resume1", typeof(string));
                DataColumn Pause2 = new DataColumn("Pause2", typeof(string));
                DataColumn Resume2 = new DataColumn("Resume2", typeof(string));
                // These six columns match dtselectdata in the tab handler by name, type and order.
                // The tab handler copies rows by ItemArray, so the order must stay the same in
                // both tables. Date is a string column and holds the formatted text, not a
                // DateTime.
                dtexceptions.Columns.Add(ID);
                dtexceptions.Columns.Add(DateChanged);
                dtexceptions.Columns.Add(Pause1);
                dtexceptions.Columns.Add(Resume1);
                dtexceptions.Columns.Add(Pause2);
                dtexceptions.Columns.Add(Resume2);
                // bdatafound means saved settings exist. The dialog then keeps its designed size
                // and position, and Apply and Cancel stay hidden until a weekday change shows
                // them.
                if (bdatafound == true)
                {
                    cbdndsettings.Checked = true;
                    btnApply.Visible = false;
                    btncancel.Visible = false;
                }
                else
                {
                    cbdndsettings.Checked = false;
                    // Resizes and repositions controls to fit each language's text widths.
                    // "English US", "French (Canadian)" and any unknown culture share one layout.
                    // The close link sits about 24 px inside the right edge: 557 gives 532, and
                    // 460 gives 436. The body and top panels are 4 px narrower than the form. Each
                    // note label sits about 106 px to the right of its combo: 186 gives 293, and
                    // 140 gives 246.
                    switch (Global.strCulture)
                    {
                        case "English US":
                            Schedule_Points_Sizes_FrenchCanadian();
                            Size = new Size(557, 149);
                            lbtnClose.Location = new Point(532, 6);
                            pnlBody.Size = new Size(553, 145);
                            btnsavebackupwindow.Location = new Point(448, 107);
                            pnltopPanel.Size = new Size(553, 28);
                            cmbAttemptWindow.Location = new Point(186, 40);
                            cmbBackupWindow.Location = new Point(186, 80);
                            lblterminatewindow.Location = new Point(293, 82);
                            lblattemptnotes.Location = new Point(293, 43);
                            break;
                        case "French (Canadian)":
                            Schedule_Points_Sizes_FrenchCanadian();
                            Size = new Size(557, 149);
                            lbtnClose.Location = new Point(532, 6);
                            pnlBody.Size = new Size(553, 145);
                            btnsavebackupwindow.Location = new Point(448, 107);
                            pnltopPanel.Size = new Size(553, 28);
                            cmbAttemptWindow.Location = new Point(186, 40);
                            cmbBackupWindow.Location = new Point(186, 80);
                            lblterminatewindow.Location = new Point(293, 82);
                            lblattemptnotes.Location = new Point(293, 43);
                            break;
                        case "German":
                            Schedule_Points_Sizes_German();
                            Size = new Size(557, 149);
                            lbtnClose.Location = new Point(532, 6);
                            pnlBody.Size = new Size(553, 145);
                            btnsavebackupwindow.Location = new Point(448, 107);
                            pnltopPanel.Size = new Size(553, 28);
                            // German moves the combos 2 px right of the shared layout but keeps
                            // the note labels at 293.
                            cmbAttemptWindow.Location = new Point(188, 40);
                            cmbBackupWindow.Location = new Point(188, 80);
                            lblterminatewindow.Location = new Point(293, 82);
                            lblattemptnotes.Location = new Point(293, 43);
                            break;
                        case "Hungarian":
                            Schedule_Points_Sizes_Hungarian();
                            // Hungarian shrinks the form to 502 px. Like the other narrower
                            // cultures below it, it also drops the save button to y 110 instead of
                            // 107.
                            Size = new Size(502, 149);
                            lbtnClose.Location = new Point(479, 6);
                            pnlBody.Size = new Size(498, 145);
                            btnsavebackupwindow.Location = new Point(392, 110);
                            pnltopPanel.Size = new Size(498, 28);
                            cmbAttemptWindow.Location = new Point(180, 40);
                            cmbBackupWindow.Location = new Point(180, 80);
                            lblterminatewindow.Location = new Point(293, 82);
                            lblattemptnotes.Location = new Point(293, 43);
                            break;
                        case "Italian":
                            Schedule_Points_Sizes_Italian();
                            Size = new Size(525, 149);
                            lbtnClose.Location = new Point(500, 6);
                            pnlBody.Size = new Size(521, 145);
                            btnsavebackupwindow.Location = new Point(416, 110);
                            pnltopPanel.Size = new Size(521, 28);
                            cmbAttemptWindow.Location = new Point(155, 40);
                            cmbBackupWindow.Location = new Point(155, 80);
                            lblterminatewindow.Location = new Point(262, 82);
                            lblattemptnotes.Location = new Point(262, 43);
                            break;
                        case "Portuguese":
                            Schedule_Points_Sizes_Portuguese();
                            // Portuguese is the narrowest layout at 460 px. The top panel is 455
                            // px here, one less than the body.
                            Size = new Size(460, 149);
                            lbtnClose.Location = new Point(436, 6);
                            pnlBody.Size = new Size(456, 145);
                            btnsavebackupwindow.Location = new Point(344, 110);
                            pnltopPanel.Size = new Size(455, 28);
                            cmbAttemptWindow.Location = new Point(140, 40);
                            cmbBackupWindow.Location = new Point(140, 80);
                            lblterminatewindow.Location = new Point(246, 82);
                            lblattemptnotes.Location = new Point(246, 43);
                            break;
                        case "Spanish (Spanish)":
                            Schedule_Points_Sizes_Spanish();
                            // Spanish is the widest layout at 598 px, so the combos and notes move
                            // furthest right.
                            Size = new Size(598, 149);
                            lbtnClose.Location = new Point(573, 6);
                            pnlBody.Size = new Size(594, 145);
                            btnsavebackupwindow.Location = new Point(489, 110);
                            pnltopPanel.Size = new Size(594, 28);
                            cmbAttemptWindow.Location = new Point(216, 40);
                            cmbBackupWindow.Location = new Point(216, 80);
                            lblterminatewindow.Location = new Point(322, 82);
                            lblattemptnotes.Location = new Point(322, 43);
                            break;
                        case "Swedish":
                            Schedule_Points_Sizes_Swedish();
                            Size = new Size(478, 149);
                            lbtnClose.Location = new Point(454, 6);
                            pnlBody.Size = new Size(474, 145);
                            btnsavebackupwindow.Location = new Point(369, 110);
                            pnltopPanel.Size = new Size(474, 28);
                            cmbAttemptWindow.Location = new Point(134, 40);
                            cmbBackupWindow.Location = new Point(134, 80);
                            lblterminatewindow.Location = new Point(240, 82);
                            lblattemptnotes.Location = new Point(240, 43);
                            break;
                        default:
                            Schedule_Points_Sizes_FrenchCanadian();
                            Size = new Size(557, 149);
                            lbtnClose.Location = new Point(532, 6);
                            pnlBody.Size = new Size(553, 145);
                            btnsavebackupwindow.Location = new Point(448, 107);
                            pnltopPanel.Size = new Size(553, 28);
                            cmbAttemptWindow.Location = new Point(186, 40);
                            cmbBackupWindow.Location = new Point(186, 80);
                            lblterminatewindow.Location = new Point(293, 82);
                            lblattemptnotes.Location = new Point(293, 43);
                            break;
                    }
                    // Centering comes after the resize, so the window is centered at its new size
                    // and not the designer size.
                    CenterToScreen();
                    // The backup-window checkbox is on for any nonzero stored window and off for
                    // 0.
                    cbbackupwindow.Checked = (Global.iBackupwindow == 0 ? false : true);
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged. Any controls not yet set keep their designer state.
                Logs.WriteLog("Excp(frmPauseBackupSettings_Load()) - Ex : " + ex.Message, 0, 0);
            }
            finally
            {
                // Repeats the culture helper in finally so it also runs when the try threw, and on
                // the bdatafound path, which skips the switch above. On the other path the helper
                // runs twice.
                switch (Global.strCulture)
                {
                    case "English US":
                        Schedule_Points_Sizes_FrenchCanadian();
                        break;
                    case "French (Canadian)":
                        Schedule_Points_Sizes_FrenchCanadian();
                        break;
                    case "German":
                        Schedule_Points_Sizes_German();
                        break;
                    case "Hungarian":
                        Schedule_Points_Sizes_Hungarian();
                        break;
                    case "Italian":
                        Schedule_Points_Sizes_Italian();
                        break;
                    case "Portuguese":
                        Schedule_Points_Sizes_Portuguese();
                        break;
                    case "Spanish (Spanish)":
                        Schedule_Points_Sizes_Spanish();
                        break;
                    case "Swedish":
                        Schedule_Points_Sizes_Swedish();
                        break;
                    default:
                        Schedule_Points_Sizes_FrenchCanadian();
                        break;
                }
                // Clearing the flag last means every CheckedChanged raised by the setup above saw
                // bLoading as true and did not set Global.IsDirty.
                bLoading = false;
            }
        }
        /// <summary>
        /// Runs on every tab change but only acts when tab index 1 becomes selected. Each visit
        /// rebuilds the grid's data and custom columns from the database. An exception anywhere is
        /// swallowed, and the grid stays however far it got.
        /// </summary>
        private void tabSchedulepause_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                INIFile pausegridsetting = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
                if (tabSchedulepause.SelectedIndex == 1)
                {
                    // The old binding is dropped only when the grid shows rows. An empty grid
                    // keeps whatever DataSource it had.
                    if (dgvPause.Rows.Count > 0)
                        dgvPause.DataSource = null;
                    string sqlText = "";
                    // Only rows with Frequency 0 for the current set ID are read. The code below
                    // reads columns by position: 0 ID, 1 date, 2 to 5 the four times, 7 and 8 the
                    // two break flags. Column 6 (Enable) is read but never copied.
                    sqlText = "SELECT " +
                                         "[ID]," +
                                         "[RescheduleDate] as [Date]," +
                                         "[Break1Pause] as [Pause1]," +
                                         "[Break1Resume ] as [Resume1],"+
                                         "[Break2Pause] as [Pause2]," +
                                         "[Break2Resume] as [Resume2]," +
                                         "[Status] as [Enable]," +
                                         "[Break1]," +
                                         "[Break2] "+
                                         "From [PauseSchedule] " +
                                         "Where [Frequency]=0  AND [SetnameID] = " + Global.SchedulestartupsetID;
                    DBModule dbmodule = new DBModule();
                    DataTable dtrow = dbmodule.get_Data(sqlText);
                    // This is a working table with the same six-column shape as dtexceptions. The
                    // display strings are built here before being copied over.
                    DataTable dtselectdata=new DataTable();
                    DataColumn checkBoxColumn = new DataColumn("Select", typeof(Boolean));
                    DataColumn ID = new DataColumn("ID", typeof(long));
                    DataColumn DateChanged = new DataColumn("Date", typeof(string));
                    DataColumn Pause1 = new DataColumn("Pause1", typeof(string));
                    DataColumn Resume1 = new DataColumn("Resume1", typeof(string));
                    DataColumn Pause2 = new DataColumn("Pause2", typeof(string));
                    DataColumn Resume2 = new DataColumn("Resume2", typeof(string));
                    dtselectdata.Columns.Add(ID);
                    dtselectdata.Columns.Add(DateChanged);
                    dtselectdata.Columns.Add(Pause1);
                    dtselectdata.Columns.Add(Resume1);
                    dtselectdata.Columns.Add(Pause2);
                    dtselectdata.Columns.Add(Resume2);
                    for (int i = 0; i < dtrow.Rows.Count; i++)
                    {
                        DataRow dr = dtselectdata.NewRow();
                        dr["ID"]= dtrow.Rows[i][0];
                        // The date is parsed with the invariant culture. The "/" in the output
                        // pattern is the current culture's date separator, so a culture that uses
                        // "." gets dots in the grid.
                        dr["Date"] = Convert.ToDateTime(dtrow.Rows[i][1],CultureInfo.InvariantCulture).ToString("MM/dd/yyyy");
                        // Column 7 is the first break's on/off flag. When it is off, both of that
                        // break's times show "-" instead of a value. The times use the current
                        // culture and the 24-hour HH:mm form.
                        if (Convert.ToBoolean(dtrow.Rows[i][7])==true)
                        {
                            dr["Pause1"] = Convert.ToDateTime(dtrow.Rows[i][2]).ToString("HH:mm");
                            dr["Resume1"] = Convert.ToDateTime(dtrow.Rows[i][3]).ToString("HH:mm");
                        }
                        else
                        {
                            dr["Pause1"] = "-";
                            dr["Resume1"] = "-";
                        }
                        // Column 8 drives the second break the same way, reading its pause and
                        // resume times from columns 4 and 5.
                        if (Convert.ToBoolean(dtrow.Rows[i][8]) == true)
                        {
                            dr["Pause2"] = Convert.ToDateTime(dtrow.Rows[i][4]).ToString("HH:mm");
                            dr["Resume2"] = Convert.ToDateTime(dtrow.Rows[i][5]).ToString("HH:mm");
                        }
                        else
                        {
                            dr["Pause2"] = "-";
                            dr["Resume2"] = "-";
                        }
                        dtselectdata.Rows.Add(dr);
                    }
                    // dtselectdata is never null at this point, so only the row count matters.
                    // When the query returns no rows, dtexceptions keeps whatever rows it already
                    // held.
                    if (dtselectdata != null && dtselectdata.Rows.Count > 0)
                    {
                        if (dtexceptions != null)
                        {
                            // Old rows are cleared before the copy, so repeated visits to the tab
                            // do not stack duplicates.
                            if (dtexceptions.Rows.Count > 0)
                                dtexceptions.Rows.Clear();
                            // ItemArray copies values by position, which is why both tables must
                            // keep the same column order.
                            foreach (DataRow dataRow in dtselectdata.Rows)
                                dtexceptions.Rows.Add(dataRow.ItemArray);
                        }
                        else
                        {
                            ID = new DataColumn("ID", typeof(long));
                            DateChanged = new DataColumn("Day", typeof(string));
                            Pause1 = new DataColumn("Pause1", typeof(string));
                            Resume1 = new DataColumn("Resume1", typeof(string));
                            Pause2 = new DataColumn("Pause2", typeof(string));
                            Resume2 = new DataColumn("Resume2", typeof(string));
                            dtexceptions.Columns.Add(ID);
                            dtexceptions.Columns.Add(DateChanged);
                            dtexceptions.Columns.Add(Pause1);
                            dtexceptions.Columns.Add(Resume1);
                            dtexceptions.Columns.Add(Pause2);
                            dtexceptions.Columns.Add(Resume2);
                            foreach (DataRow dataRow in dtselectdata.Rows)
                                dtexceptions.Rows.Add(dataRow.ItemArray);
                        }
                    }
                    // The table is bound only when it has rows. Otherwise the grid keeps its
                    // earlier binding or none.
                    if (dtexceptions != null && dtexceptions.Rows.Count > 0)
                        dgvPause.DataSource = dtexceptions;
                    // Custom columns from an earlier visit are removed first, so each visit ends
                    // with one Select column and one Remove column.
                    if (dgvPause.Columns["checkBoxColumn"] != null)
                        dgvPause.Columns.Remove("checkBoxColumn");
                    if (dgvPause.Columns["btndelete"] != null)
                        dgvPause.Columns.Remove("btndelete");
                    DataGridViewCheckBoxColumn dvcheckBoxColumn = new DataGridViewCheckBoxColumn();
                    dvcheckBoxColumn.HeaderText = dvcheckBoxColumn.HeaderText = pausegridsetting.IniReadValue("frmschedulepausesettings","headerselect", "Select");
                    dvcheckBoxColumn.Width = 30;
                    dvcheckBoxColumn.Name = "checkBoxColumn";
                    // The Select column goes in at position 0, ahead of the bound columns, so each
                    // bound column shifts one place right.
                    dgvPause.Columns.Insert(0, dvcheckBoxColumn);
                    dvcheckBoxColumn.Selected = true;
                    DataGridViewButtonColumn dvbuttondel = new DataGridViewButtonColumn();
                    dvbuttondel.HeaderText = "";
                    dvbuttondel.Text = pausegridsetting.IniReadValue("frmschedulepausesettings","btnRemove", "Remove");
                    dvbuttondel.Name = "btndelete";
                    // With this set, every button cell shows the column's Remove text instead of a
                    // cell value.
                    dvbuttondel.UseColumnTextForButtonValue = true;
                    dvbuttondel.FlatStyle = FlatStyle.Flat;
                    // Index 7 is right after the Select column and the six bound columns, so
                    // Remove lands at the end. When nothing is bound, the grid holds only the
                    // Select column, so this insert throws and the empty catch ends the handler.
                    dgvPause.Columns.Insert(7, dvbuttondel);
                    Refresh();
                    dgvPause.Columns["btndelete"].DefaultCellStyle.BackColor = colors.BACK_COLOR_WHITE;
                    dgvPause.Columns["btndelete"].DefaultCellStyle.Font = colors.FONT_LABEL;
                    dgvPause.Columns["btndelete"].DefaultCellStyle.ForeColor = colors.FORE_COLOR_RGB;
                    // After the insert at 0, column 1 is ID. It is hidden only when there is data
                    // to show.
                    if (dtexceptions.Rows.Count > 0)
                        dgvPause.Columns[1].Visible = false;
                    // The break times stay in the table but are hidden, leaving Select, Date and
                    // Remove visible. The Date header reuses the date picker label's text.
                    dgvPause.Columns["Pause1"].Visible = false;
                    dgvPause.Columns["Resume1"].Visible = false;
                    dgvPause.Columns["Pause2"].Visible = false;
                    dgvPause.Columns["Resume2"].Visible = false;
                    dgvPause.Columns["Date"].HeaderText = lbldatepick.Text;
                }
            }
            catch (Exception ex) { }
            finally
            {
            }
        }
        /// <summary>
        /// CheckedChanged fires both when the radio gains its check and when it loses it. Only
        /// gaining calls switchFrequency (1 for daily), but the reset below runs in both cases once
        /// loading has finished.
        /// </summary>
        private void rbDaily_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbDaily.Checked == true)
                    switchFrequency(1);
                if (bLoading) return;
                Global.IsDirty = true;
                // Unlike the other frequency handlers, daily skips the reset only when skipclick
                // and bdatafound are both set.
                if (skipclick && bdatafound) return;
                // Daily needs no ordinal or weekday choice, so every such box is cleared and
                // disabled. Each box that was checked raises its own CheckedChanged here, which
                // updates chkweekstemp.
                chkEvery.Checked = false;
                chkEvery.Enabled = false;
                chkFirst.Checked = false;
                chkFirst.Enabled = false;
                chkSecond.Checked = false;
                chkSecond.Enabled = false;
                chkThird.Checked = false;
                chkThird.Enabled = false;
                chkFourth.Checked = false;
                chkFourth.Enabled = false;
                chkFifth.Checked = false;
                chkFifth.Enabled = false;
                chkSunday.Checked = false;
                chkSunday.Enabled = false;
                chkMonday.Checked = false;
                chkMonday.Enabled = false;
                chkTuesday.Checked = false;
                chkTuesday.Enabled = false;
                chkwednesday.Checked = false;
                chkwednesday.Enabled = false;
                chkThursday.Checked = false;
                chkThursday.Enabled = false;
                chkFriday.Checked = false;
                chkFriday.Enabled = false;
                chkSaturday.Checked = false;
                chkSaturday.Enabled = false;
                Global.IsDirty = true;
                // Daily does not call Hidesave, unlike the weekly and monthly handlers.
                EditForm();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Weekly passes code 2 to switchFrequency. Any skipclick stops the reset below, after the
        /// dirty flag has been set.
        /// </summary>
        private void rbWeekly_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbWeekly.Checked == true)
                    switchFrequency(2);
                if (bLoading) return;
                Global.IsDirty = true;
                if (skipclick) return;
                // The ordinal boxes are cleared and disabled, and the seven weekday boxes are
                // cleared but left enabled for a fresh pick.
                chkEvery.Checked = false;
                chkEvery.Enabled = false;
                chkFirst.Checked = false;
                chkFirst.Enabled = false;
                chkSecond.Checked = false;
                chkSecond.Enabled = false;
                chkThird.Checked = false;
                chkThird.Enabled = false;
                chkFourth.Checked = false;
                chkFourth.Enabled = false;
                chkFifth.Checked = false;
                chkFifth.Enabled = false;
                chkSunday.Checked = false;
                chkSunday.Enabled = true;
                chkMonday.Checked = false;
                chkMonday.Enabled = true;
                chkTuesday.Checked = false;
                chkTuesday.Enabled = true;
                chkwednesday.Checked = false;
                chkwednesday.Enabled = true;
                chkThursday.Checked = false;
                chkThursday.Enabled = true;
                chkFriday.Checked = false;
                chkFriday.Enabled = true;
                chkSaturday.Checked = false;
                chkSaturday.Enabled = true;
                // Every is switched back on after the block cleared it, so weekly ends with only
                // Every checked among the ordinals.
                chkEvery.Checked = true;
                chkEvery.Enabled = true;
                Global.IsDirty = true;
                EditForm();
                Hidesave();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Monthly passes code 3 and enables the First to Fifth ordinals along with all seven
        /// weekdays, all cleared.
        /// </summary>
        private void rbMonthly_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbMonthly.Checked == true)
                    switchFrequency(3);
                if (bLoading) return;
                Global.IsDirty = true;
                if (skipclick) return;
                chkEvery.Checked = false;
                chkEvery.Enabled = true;
                chkFirst.Checked = false;
                chkFirst.Enabled = true;
                chkSecond.Checked = false;
                chkSecond.Enabled = true;
                chkThird.Checked = false;
                chkThird.Enabled = true;
                chkFourth.Checked = false;
                chkFourth.Enabled = true;
                chkFifth.Checked = false;
                chkFifth.Enabled = true;
                chkSunday.Checked = false;
                chkSunday.Enabled = true;
                chkMonday.Checked = false;
                chkMonday.Enabled = true;
                chkTuesday.Checked = false;
                chkTuesday.Enabled = true;
                chkwednesday.Checked = false;
                chkwednesday.Enabled = true;
                chkThursday.Checked = false;
                chkThursday.Enabled = true;
                chkFriday.Checked = false;
                chkFriday.Enabled = true;
                chkSaturday.Checked = false;
                chkSaturday.Enabled = true;
                // Every is cleared and disabled last, so monthly always needs an explicit ordinal
                // and cannot use Every.
                chkEvery.Checked = false;
                chkEvery.Enabled = false;
                Global.IsDirty = true;
                EditForm();
                Hidesave();
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Once-only passes code 4 to switchFrequency. This handler also runs when the radio loses
        /// its check, which is what hides the date picker and its label again.
        /// </summary>
        private void rbOnceonly_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbOnceonly.Checked == true)
                    switchFrequency(4);
                if (bLoading) return;
                Global.IsDirty = true;
                if (skipclick) return;
                dtpOnceonly.Visible = rbOnceonly.Checked == true ? true : false;
                if (rbOnceonly.Checked == true)
                {
                    dtpOnceonly.Visible = true;
                    lblselectdate.Visible = true;
                }
                else
                {
                    dtpOnceonly.Visible = false;
                    lblselectdate.Visible = false;
                }
                // A single date replaces any weekday or ordinal pattern, so every such box is
                // cleared and disabled.
                chkEvery.Checked = false;
                chkEvery.Enabled = false;
                chkFirst.Checked = false;
                chkFirst.Enabled = false;
                chkSecond.Checked = false;
                chkSecond.Enabled = false;
                chkThird.Checked = false;
                chkThird.Enabled = false;
                chkFourth.Checked = false;
                chkFourth.Enabled = false;
                chkFifth.Checked = false;
                chkFifth.Enabled = false;
                chkSunday.Checked = false;
                chkSunday.Enabled = false;
                chkMonday.Checked = false;
                chkMonday.Enabled = false;
                chkTuesday.Checked = false;
                chkTuesday.Enabled = false;
                chkwednesday.Checked = false;
                chkwednesday.Enabled = false;
                chkThursday.Checked = false;
                chkThursday.Enabled = false;
                chkFriday.Checked = false;
                chkFriday.Enabled = false;
                chkSaturday.Checked = false;
                chkSaturday.Enabled = false;
                Global.IsDirty = true;
                EditForm();
            }
            catch (Exception ex) { }
        }
       
        /// <summary>
        /// Hover shows the inverted colour scheme, and MouseLeave below restores white on the
        /// accent colour.
        /// </summary>
        private void btnApply_MouseEnter(object sender, EventArgs e)
        {
            btnApply.BackColor = colors.BACK_COLOR_RGB;
            btnApply.Font = colors.FONT_LABEL;
            btnApply.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnApply_MouseLeave(object sender, EventArgs e)
        {
            btnApply.BackColor = colors.BACK_COLOR_WHITE;
            btnApply.ForeColor = colors.FORE_COLOR_RGB;
            btnApply.Font = colors.FONT_LABEL;
        }

        /// <summary>
        /// Starts dragging the borderless window with the left button. offset is the form's
        /// location minus the press point on screen. For example, a form at 100,50 pressed at
        /// screen 130,60 gets an offset of -30,-10.
        /// </summary>
        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }

        /// <summary>
        /// Moves the form so the cursor keeps the same offset from its corner. With the offset
        /// above, a cursor at screen 200,90 puts the form at 170,80.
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
        /// Releasing any button ends the drag, so later moves do nothing until the next left press.
        /// </summary>
        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        /// <summary>
        /// The header label starts a drag the same way, since it covers part of the top panel and
        /// would otherwise catch the mouse events.
        /// </summary>
        private void lblHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }

        /// <summary>
        /// Converts through the top panel, not the label, and applies the offset saved at press.
        /// </summary>
        private void lblHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                Location = newPoint;
            }
        }

        private void lblHeader_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        /// <summary>
        /// The form is disposed right after closing. Any exception from either call is ignored.
        /// </summary>
        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Close();
                Dispose(true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Any change to Every after load marks the settings dirty and refreshes the edit state.
        /// </summary>
        private void chkEvery_CheckedChanged(object sender, EventArgs e)
        {
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
                Hidesave();
            }
        }


        /// <summary>
        /// Slots run Sunday 0 to Saturday 6, and Saturday writes slot 6. The loop stops at the
        /// first slot where chkweekstemp differs from the saved chkweeks and shows Apply and
        /// Cancel. For example, with all saved days off, checking Saturday makes slot 6 differ.
        /// Once no slot differs, the buttons are not hidden again.
        /// </summary>
        private void chkSaturday_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkSaturday.Checked == true)
                        chkweekstemp[6] = true;
                    else
                        chkweekstemp[6] = false;
                    for (int i = 0; i < chkweeks.Length; i++)
                    {
                        if (chkweekstemp[i] != chkweeks[i])
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings","btncancel","Cancel");
                            // Closeflags is set to "Cancel" whenever the weekday pattern differs
                            // from the saved one.
                            Closeflags = "Cancel";
                            lblPrompt.Visible = false;
                            break;
                        }
                    }
                    Global.IsDirty = true;
                    EditForm();
                    Hidesave();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Friday uses slot 5, with the same compare-and-show steps as Saturday.
        /// </summary>
        private void chkFriday_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkFriday.Checked == true)
                        chkweekstemp[5] = true;
                    else
                        chkweekstemp[5] = false;
                    for (int i = 0; i < chkweeks.Length; i++)
                    {
                        if (chkweekstemp[i] != chkweeks[i])
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings","btncancel","Cancel");
                            Closeflags = "Cancel";
                            lblPrompt.Visible = false;
                            break;
                        }
                    }
                    Global.IsDirty = true;
                    EditForm();
                    Hidesave();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Thursday writes slot 4 before the same comparison against the saved pattern.
        /// </summary>
        private void chkThursday_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkThursday.Checked == true)
                        chkweekstemp[4] = true;
                    else
                        chkweekstemp[4] = false;
                    for (int i = 0; i < chkweeks.Length; i++)
                    {
                        if (chkweekstemp[i] != chkweeks[i])
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings","btncancel","Cancel");
                            Closeflags = "Cancel";
                            lblPrompt.Visible = false;
                            break;
                        }
                    }
                    Global.IsDirty = true;
                    EditForm();
                    Hidesave();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Wednesday owns slot 3. Its box is named chkwednesday in lower case.
        /// </summary>
        private void chkwednesday_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkwednesday.Checked == true)
                        chkweekstemp[3] = true;
                    else
                        chkweekstemp[3] = false;
                    for (int i = 0; i < chkweeks.Length; i++)
                    {
                        if (chkweekstemp[i] != chkweeks[i])
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings","btncancel","Cancel");
                            Closeflags = "Cancel";
                            lblPrompt.Visible = false;
                            break;
                        }
                    }
                    Global.IsDirty = true;
                    EditForm();
                    Hidesave();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Tuesday writes slot 2. The dirty flag is set whether or not any slot differs.
        /// </summary>
        private void chkTuesday_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkTuesday.Checked == true)
                        chkweekstemp[2] = true;
                    else
                        chkweekstemp[2] = false;
                    for (int i = 0; i < chkweeks.Length; i++)
                    {
                        if (chkweekstemp[i] != chkweeks[i])
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings","btncancel","Cancel");
                            Closeflags = "Cancel";
                            lblPrompt.Visible = false;
                            break;
                        }
                    }
                    Global.IsDirty = true;
                    EditForm();
                    Hidesave();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Monday maps to slot 1 and shows Apply and Cancel once any slot differs.
        /// </summary>
        private void chkMonday_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkMonday.Checked == true)
                        chkweekstemp[1] = true;
                    else
                        chkweekstemp[1] = false;
                    for (int i = 0; i < chkweeks.Length; i++)
                    {
                        if (chkweekstemp[i] != chkweeks[i])
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings","btncancel","Cancel");
                            Closeflags = "Cancel";
                            lblPrompt.Visible = false;
                            break;
                        }
                    }
                    Global.IsDirty = true;
                    EditForm();
                    Hidesave();
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Sunday is slot 0, the first slot the comparison loop checks.
        /// </summary>
        private void chkSunday_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkSunday.Checked == true)
                        chkweekstemp[0] = true;
                    else
                        chkweekstemp[0] = false;
                    for (int i = 0; i < chkweeks.Length; i++)
                    {
                        if (chkweekstemp[i] != chkweeks[i])
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings","btncancel","Cancel");
                            Closeflags = "Cancel";
                            lblPrompt.Visible = false;
                            break;
                        }
                    }
                    Global.IsDirty = true;
                    EditForm();
                    Hidesave();
                }
            }
            catch (Exception ex) { }
        }
    }
}
