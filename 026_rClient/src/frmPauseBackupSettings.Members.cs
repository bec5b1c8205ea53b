// Members of frmPauseBackupSettings (the do-not-disturb / pause dialog frmBackupSchedule opens) that its pieces call
// or its InitializeComponent wires but the first commit defines nowhere: fields, constructor, handlers and helpers,
// written from their callers. Apply writes the PauseSchedule row through SaveBackupPausesettings.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace rClient
{
    /// <summary>
    /// Runs the pause-settings dialog. The constructor opens the culture file and builds the
    /// controls while bLoading is raised, so events fired during setup do nothing. After that, user
    /// edits set Global.IsDirty and reveal Apply and Cancel. Apply packs the frequency buttons,
    /// period boxes and day boxes into a number and "1"/"0" strings, turns the break combos into
    /// DateTime values, and passes everything to the save call. The window save button writes the
    /// two window lengths straight into the Schedule row. Clicks in the exception grid keep rowids
    /// in step with the ticked rows.
    /// </summary>
    public enum LogMode { ModeDebug = 0 }

    /// <summary>The stored pause schedule of the set, as SetScheduleCtls reads it.</summary>
    public class DNDProperties
    {
        public long ID;
        public int Frequency;
        public string Periods, Days;
        public DateTime ReSchDate, Pause1, Pause2, Resume1, Resume2;
        public bool[] arrPeriods, arrDays;
        public bool Break1, Break2;
    }

    public partial class frmPauseBackupSettings
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// bLoading is true only while the constructor runs InitializeComponent. Break, Period and
        /// cbbackupwindow_CheckedChanged return early on it, so check states set during setup
        /// neither mark the schedule dirty nor reveal buttons.
        /// </summary>
        private bool bLoading, bdatafound, bremoved, break1check, break2check, skipclick, isTopPanelDragged;
        private string Closeflags = "", datemessage = "", messageboxcaption = "", DNDmessage1 = "", DNDmessage2 = "", sattmptwindow = "", sbackupwindow = "", selecteddate = "";
        private string cmbpause11 = "", cmbpause12 = "", cmbresume11 = "", cmbresume12 = "";
        /// <summary>
        /// Sized to match the controls: six week-of-month boxes (Every plus First to Fifth) and
        /// seven day boxes.
        /// </summary>
        private bool[] chkmonths = new bool[6], chkmonthstemp = new bool[6], chkweeks = new bool[7], chkweekstemp = new bool[7];
        private DataTable dtexceptions = new DataTable();
        private DNDProperties DNDProp = new DNDProperties();
        private long id;
        private int intFreq;
        private INIFile iniculture;
        private List<string> lsttime = new List<string>();
        private List<long> rowids = new List<long>();
        private Point offset;

        public frmPauseBackupSettings()
        {
            // The path is the client database folder, then a Culture subfolder, then the culture
            // name plus .ini. For example, a culture of de-DE gives Culture\de-DE.ini under that
            // folder.
            iniculture = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            bLoading = true;
            InitializeComponent();
            bLoading = false;
        }

        /// <summary>The dialog's texts from the culture file (the attempt-window and DND captions under the keys the schedule dialog reads).</summary>
        private void Loadculturetext()
        {
            lblAttemptWindow.Text = iniculture.IniReadValue("frmschedulepausesettings", "lblAttemptWindow", "Attempt Window");
            cbdndsettings.Text = iniculture.IniReadValue("frmschedulepausesettings", "cbdndsettings1", "DND") + "(" + iniculture.IniReadValue("frmschedulepausesettings", "cbdndsettings2", "Do Not Disturb mode will Pause backup") + ")";
            messageboxcaption = iniculture.IniReadValue("frmschedulepausesettings", "Msgcaption", "DND Settings");
            datemessage = iniculture.IniReadValue("frmschedulepausesettings", "datemessage", "Exception already exists for the selected date.");
            DNDmessage1 = iniculture.IniReadValue("frmschedulepausesettings", "Msgtxt5", "DND Settings will be removed.");
            DNDmessage2 = iniculture.IniReadValue("frmschedulepausesettings", "Msgtxt6", "Do you want to continue?");
        }

        private void BindServerWindow()
        {
            cmbAttemptWindow.Items.Clear();
            // Builds 24 items. i = 1 gives "23 Hour", i = 23 gives "1 Hour", and i = 24 gives
            // "Unlimited". So the item at index k stands for 23 - k hours, and the last index
            // stands for 0.
            for (int i = 1; i < 25; i++)
                cmbAttemptWindow.Items.Add(i == 24 ? "Unlimited" : (24 - i) + " Hour");
        }

        private void BindBackupWindow()
        {
            cmbBackupWindow.Items.Clear();
            for (int i = 1; i < 25; i++)
                cmbBackupWindow.Items.Add(i == 24 ? "Unlimited" : (24 - i) + " Hour");
        }

        private void Hidesave() => btnsavebackupwindow.Visible = false;

        /// <summary>The exception-day break controls follow the selection switch.</summary>
        private void disablecontrols(bool bEnable)
        {
            // chkBreak22's own combos are not in this list. They follow chkBreak22 through Break
            // only when that box changes.
            foreach (Control c in new Control[] { chkBreak21, cmbBrk21Pause, cmbBrk21Resume, chkBreak22 })
                c.Enabled = bEnable;
        }

        private static string Flags(params CheckBox[] boxes)
        {
            string s = "";
            // Adds one character per box, in argument order. For example, Every and Third ticked
            // among the six period boxes give "100100". An empty argument list gives an empty
            // string.
            foreach (CheckBox c in boxes) s += c.Checked ? "1" : "0";
            return s;
        }

        /// <summary>
        /// With no selection the result is today at midnight. Otherwise the item goes through
        /// Convert.ToDateTime: a string such as "10:30" becomes today at that time, and text that
        /// does not parse throws.
        /// </summary>
        private static DateTime Time(ComboBox cmb) => cmb.SelectedItem == null ? DateTime.Today : Convert.ToDateTime(cmb.SelectedItem);

        /// <summary>Frequency 1 daily, 2 weekly, 3 monthly, 4 once (switchFrequency's numbers).</summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            // The frequency is 4 whenever none of the daily, weekly and monthly buttons is
            // checked. The once-only button is implied rather than read.
            int iFrequency = rbDaily.Checked ? 1 : rbWeekly.Checked ? 2 : rbMonthly.Checked ? 3 : 4;
            // Only the once-only frequency takes its date from dtpOnceonly; the others pass the
            // current time. Day flags run Sunday to Saturday, so Monday and Friday give "0100010".
            SaveBackupPausesettings(Global.SchedulestartupsetID, iFrequency == 4 ? dtpOnceonly.Value : DateTime.Now, iFrequency,
                Flags(chkEvery, chkFirst, chkSecond, chkThird, chkFourth, chkFifth),
                Flags(chkSunday, chkMonday, chkTuesday, chkwednesday, chkThursday, chkFriday, chkSaturday),
                chkBreak11.Checked, Time(cmbBrk11Pause), Time(cmbBrk11Resume), chkBreak12.Checked, Time(cmbBrk12Pause), Time(cmbBrk12Resume),
                cbdndsettings.Checked, DateTime.Now, DateTime.Now);
            intFreq = iFrequency;
            // Cleared only after the save call returns. If that call throws, the dialog stays
            // marked dirty.
            Global.IsDirty = false;
        }

        private void btncancel_Click(object sender, EventArgs e) => Close();

        /// <summary>The attempt and backup windows into the set's Schedule row and Global.</summary>
        private void btnsavebackupwindow_Click(object sender, EventArgs e)
        {
            // Index 0 ("23 Hour") stores 23, index 22 ("1 Hour") stores 1, and "Unlimited" at
            // index 23 stores 0. With nothing selected the index is -1, which stores 24.
            Global.isetwindow = 23 - cmbAttemptWindow.SelectedIndex;
            // An unchecked box stores 0, the same value the Unlimited entry produces.
            Global.iBackupwindow = cbbackupwindow.Checked ? 23 - cmbBackupWindow.SelectedIndex : 0;
            // The placeholders @p0 to @p2 are numbered in the same order as the three values
            // passed after the statement.
            DBModule.Execute("UPDATE [Schedule] SET [Window] = @p0, [BackupWindow] = @p1 WHERE [SetNameID] = @p2", Global.isetwindow, Global.iBackupwindow, Global.SchedulestartupsetID);
            sattmptwindow = Convert.ToString(cmbAttemptWindow.SelectedItem);
            sbackupwindow = Convert.ToString(cmbBackupWindow.SelectedItem);
            Hidesave();
        }

        private void cbbackupwindow_CheckedChanged(object sender, EventArgs e)
        {
            cmbBackupWindow.Enabled = cbbackupwindow.Checked;
            // The save button appears only for user changes, not for the check state applied while
            // loading.
            if (!bLoading) btnsavebackupwindow.Visible = true;
        }

        private void Break(CheckBox chk, ComboBox pause, ComboBox resume)
        {
            // The combos follow the box even while loading, so the initial check states leave them
            // correctly enabled. Only the dirty flag and the buttons wait for a real user edit.
            pause.Enabled = chk.Checked;
            resume.Enabled = chk.Checked;
            if (bLoading) return;
            Global.IsDirty = true;
            btnApply.Visible = true;
            btncancel.Visible = true;
        }

        private void chkBreak11_CheckedChanged(object sender, EventArgs e) => Break(chkBreak11, cmbBrk11Pause, cmbBrk11Resume);
        private void chkBreak12_CheckedChanged(object sender, EventArgs e) => Break(chkBreak12, cmbBrk12Pause, cmbBrk12Resume);
        private void chkBreak21_CheckedChanged(object sender, EventArgs e) => Break(chkBreak21, cmbBrk21Pause, cmbBrk21Resume);
        private void chkBreak22_CheckedChanged(object sender, EventArgs e) => Break(chkBreak22, cmbBrk22Pause, cmbBrk22Resume);

        /// <summary>A week-of-month box changes the selection: Apply and Cancel show.</summary>
        private void Period(object sender, EventArgs e)
        {
            if (bLoading) return;
            Global.IsDirty = true;
            btnApply.Visible = true;
            btncancel.Visible = true;
            // A period change also hides the window save button, and it stays hidden until the
            // window controls change again.
            Hidesave();
        }

        private void chkFirst_CheckedChanged(object sender, EventArgs e) => Period(sender, e);
        private void chkSecond_CheckedChanged(object sender, EventArgs e) => Period(sender, e);
        private void chkThird_CheckedChanged(object sender, EventArgs e) => Period(sender, e);
        private void chkFourth_CheckedChanged(object sender, EventArgs e) => Period(sender, e);
        private void chkFifth_CheckedChanged(object sender, EventArgs e) => Period(sender, e);

        private void cbEnableSelection_CheckedChanged(object sender, EventArgs e) => disablecontrols(cbEnableSelection.Checked);

        private void lnkaddExceptions_Click(object sender, EventArgs e) => tabSchedulepause.SelectedTab = tbpageResetpause;

        /// <summary>The IDs of the exception rows ticked in the grid, for RemoveExceptions.</summary>
        private void dgvPause_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Commits the pending edit first. Until then a check box cell keeps its new state in
            // the editor, and Value would still report the old state.
            dgvPause.CommitEdit(DataGridViewDataErrorContexts.Commit);
            // The list is rebuilt from every row on each click, so it always matches the grid.
            // Rows whose Select value is null or not a true bool are left out. A grid without a
            // Select or ID column throws here.
            rowids.Clear();
            foreach (DataGridViewRow r in dgvPause.Rows)
                if (r.Cells["Select"].Value is bool b && b)
                    rowids.Add(Convert.ToInt64(r.Cells["ID"].Value));
        }

        private void dgvPause_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Runs after every bind, so the ID column stays hidden whatever the data source. The
            // Contains check lets a grid without an ID column pass without error.
            if (dgvPause.Columns.Contains("ID")) dgvPause.Columns["ID"].Visible = false;
        }

        private void Hover(Control c, bool bIn)
        {
            c.BackColor = bIn ? colors.BACK_COLOR_RGB : colors.BACK_COLOR_WHITE;
            c.ForeColor = bIn ? colors.FORE_COLOR_WHITE : colors.FORE_COLOR_RGB;
        }

        private void btncancel_MouseEnter(object sender, EventArgs e) => Hover(btncancel, true);
        private void btncancel_MouseLeave(object sender, EventArgs e) => Hover(btncancel, false);
        private void btnAdditems_MouseEnter(object sender, EventArgs e) => Hover(btnAdditems, true);
        private void btnAdditems_MouseLeave(object sender, EventArgs e) => Hover(btnAdditems, false);
        private void lnkaddExceptions_MouseEnter(object sender, EventArgs e) => lnkaddExceptions.Cursor = Cursors.Hand;
        private void lnkaddExceptions_MouseLeave(object sender, EventArgs e) => lnkaddExceptions.Cursor = Cursors.Default;
        private void cbEnableSelection_MouseEnter(object sender, EventArgs e) => cbEnableSelection.Cursor = Cursors.Hand;
    }
}
