// Control fields of frmPauseBackupSettings that its InitializeComponent (frmPauseBackupSettings.Designer.cs) creates; the first commit does not declare them.
namespace rClient
{
    public partial class frmPauseBackupSettings
    {
        /// <summary>
        /// Declares the pause dialog's controls as internal fields of the partial form, so
        /// InitializeComponent can build them and the handlers in the other part can read and set
        /// them. Being internal, they are also reachable from any code in the same assembly. Each
        /// field is null until InitializeComponent has run, so no code may touch a control before
        /// that.
        /// </summary>
        internal System.Windows.Forms.Panel pnlBody;
        internal System.Windows.Forms.Button btnsavebackupwindow;
        internal System.Windows.Forms.CheckBox cbdndsettings;
        internal System.Windows.Forms.CheckBox cbbackupwindow;
        internal System.Windows.Forms.Label lblattemptnotes;
        internal System.Windows.Forms.Label lblterminatewindow;
        /// <summary>
        /// Like cmbAttemptWindow, this holds 24 items. The window save handler turns the selected
        /// index into hours as 23 minus the index, so the item order matters.
        /// </summary>
        internal System.Windows.Forms.ComboBox cmbBackupWindow;
        internal System.Windows.Forms.Label lblAttemptWindow;
        internal System.Windows.Forms.ComboBox cmbAttemptWindow;
        /// <summary>
        /// lnkaddExceptions switches this control to tbpageResetpause, so both pages must stay
        /// inside this one tab control.
        /// </summary>
        internal System.Windows.Forms.TabControl tabSchedulepause;
        internal System.Windows.Forms.TabPage tbpageSchedule;
        internal System.Windows.Forms.Label lblPrompt;
        internal System.Windows.Forms.Button btncancel;
        internal System.Windows.Forms.Button btnApply;
        internal System.Windows.Forms.GroupBox gbBreaks;
        internal System.Windows.Forms.Panel pnlTimeBreaks;
        internal System.Windows.Forms.LinkLabel lnkaddExceptions;
        internal System.Windows.Forms.Label lblselectdate;
        internal System.Windows.Forms.DateTimePicker dtpOnceonly;
        internal System.Windows.Forms.ComboBox cmbBrk12Resume;
        internal System.Windows.Forms.ComboBox cmbBrk11Resume;
        internal System.Windows.Forms.ComboBox cmbBrk11Pause;
        /// <summary>
        /// Each break check box enables its own pause and resume combos through Break. This one
        /// drives cmbBrk12Pause and cmbBrk12Resume.
        /// </summary>
        internal System.Windows.Forms.CheckBox chkBreak12;
        internal System.Windows.Forms.CheckBox chkBreak11;
        internal System.Windows.Forms.Label lblbrk11resume;
        internal System.Windows.Forms.ComboBox cmbBrk12Pause;
        internal System.Windows.Forms.Label lblbrk12pause;
        internal System.Windows.Forms.Label lblbrk12resume;
        internal System.Windows.Forms.Label lblbrk11pause;
        internal System.Windows.Forms.GroupBox gbperiods;
        internal System.Windows.Forms.Panel pnlperiods;
        internal System.Windows.Forms.CheckBox chkwednesday;
        internal System.Windows.Forms.CheckBox chkFriday;
        /// <summary>
        /// Apply never tests this button. Once-only is assumed whenever the daily, weekly and
        /// monthly buttons are all unchecked.
        /// </summary>
        internal System.Windows.Forms.RadioButton rbOnceonly;
        internal System.Windows.Forms.CheckBox chkSunday;
        internal System.Windows.Forms.RadioButton rbMonthly;
        internal System.Windows.Forms.CheckBox chkMonday;
        /// <summary>
        /// The six week-of-month boxes are read in the order Every, First, Second, Third, Fourth,
        /// Fifth to form the period flag string, so that order is part of what gets saved.
        /// </summary>
        internal System.Windows.Forms.CheckBox chkFirst;
        internal System.Windows.Forms.CheckBox chkEvery;
        internal System.Windows.Forms.RadioButton rbWeekly;
        internal System.Windows.Forms.CheckBox chkTuesday;
        internal System.Windows.Forms.CheckBox chkSaturday;
        internal System.Windows.Forms.CheckBox chkFifth;
        internal System.Windows.Forms.RadioButton rbDaily;
        internal System.Windows.Forms.CheckBox chkFourth;
        internal System.Windows.Forms.CheckBox chkSecond;
        internal System.Windows.Forms.CheckBox chkThursday;
        internal System.Windows.Forms.CheckBox chkThird;
        internal System.Windows.Forms.TabPage tbpageResetpause;
        /// <summary>
        /// The grid must have columns named Select and ID. The click handler reads both by name,
        /// and the binding handler hides ID.
        /// </summary>
        internal System.Windows.Forms.DataGridView dgvPause;
        internal System.Windows.Forms.Panel pnlbreaks;
        internal System.Windows.Forms.Label lblMultilingualtext;
        internal System.Windows.Forms.Label lbldatepick;
        internal System.Windows.Forms.CheckBox chkBreak21;
        internal System.Windows.Forms.DateTimePicker dtpPauseDay;
        internal System.Windows.Forms.CheckBox cbEnableSelection;
        internal System.Windows.Forms.Button btnAdditems;
        internal System.Windows.Forms.Label lblbrk21resume;
        internal System.Windows.Forms.ComboBox cmbBrk21Pause;
        internal System.Windows.Forms.ComboBox cmbBrk22Resume;
        internal System.Windows.Forms.Label lblbrk21pause;
        internal System.Windows.Forms.Label lblbrk22resume;
        internal System.Windows.Forms.ComboBox cmbBrk21Resume;
        internal System.Windows.Forms.CheckBox chkBreak22;
        internal System.Windows.Forms.Label lblbrk22pause;
        internal System.Windows.Forms.ComboBox cmbBrk22Pause;
        internal System.Windows.Forms.Panel pnltopPanel;
        internal System.Windows.Forms.Label lblHeader;
        internal System.Windows.Forms.LinkLabel lbtnClose;
    }
}
