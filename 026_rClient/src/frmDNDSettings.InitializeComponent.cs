/*
 * Builds a borderless two-tab schedule and exceptions form, wiring control events to handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using Microsoft.Win32;

namespace rClient
{
    public partial class frmDNDSettings : Form
    {
        /// <summary>
        /// Layout stays suspended until every control is configured, then resumes once.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBody = new System.Windows.Forms.Panel();
            this.tabSchedulepause = new System.Windows.Forms.TabControl();
            this.tbpageSchedule = new System.Windows.Forms.TabPage();
            this.lblPrompt = new System.Windows.Forms.Label();
            this.btncancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.gbBreaks = new System.Windows.Forms.GroupBox();
            this.pnlTimeBreaks = new System.Windows.Forms.Panel();
            this.lnkaddExceptions = new System.Windows.Forms.LinkLabel();
            this.lblselectdate = new System.Windows.Forms.Label();
            this.dtpOnceonly = new System.Windows.Forms.DateTimePicker();
            this.cmbBrk12Resume = new System.Windows.Forms.ComboBox();
            this.cmbBrk11Resume = new System.Windows.Forms.ComboBox();
            this.cmbBrk11Pause = new System.Windows.Forms.ComboBox();
            this.chkBreak12 = new System.Windows.Forms.CheckBox();
            this.chkBreak11 = new System.Windows.Forms.CheckBox();
            this.lblbrk11resume = new System.Windows.Forms.Label();
            this.cmbBrk12Pause = new System.Windows.Forms.ComboBox();
            this.lblbrk12pause = new System.Windows.Forms.Label();
            this.lblbrk12resume = new System.Windows.Forms.Label();
            this.lblbrk11pause = new System.Windows.Forms.Label();
            this.gbperiods = new System.Windows.Forms.GroupBox();
            this.pnlperiods = new System.Windows.Forms.Panel();
            this.chkwednesday = new System.Windows.Forms.CheckBox();
            this.chkFriday = new System.Windows.Forms.CheckBox();
            this.rbOnceonly = new System.Windows.Forms.RadioButton();
            this.chkSunday = new System.Windows.Forms.CheckBox();
            this.rbMonthly = new System.Windows.Forms.RadioButton();
            this.chkMonday = new System.Windows.Forms.CheckBox();
            this.chkFirst = new System.Windows.Forms.CheckBox();
            this.chkEvery = new System.Windows.Forms.CheckBox();
            this.rbWeekly = new System.Windows.Forms.RadioButton();
            this.chkTuesday = new System.Windows.Forms.CheckBox();
            this.chkSaturday = new System.Windows.Forms.CheckBox();
            this.chkFifth = new System.Windows.Forms.CheckBox();
            this.rbDaily = new System.Windows.Forms.RadioButton();
            this.chkFourth = new System.Windows.Forms.CheckBox();
            this.chkSecond = new System.Windows.Forms.CheckBox();
            this.chkThursday = new System.Windows.Forms.CheckBox();
            this.chkThird = new System.Windows.Forms.CheckBox();
            this.tbpageResetpause = new System.Windows.Forms.TabPage();
            this.dgvPause = new System.Windows.Forms.DataGridView();
            this.pnlbreaks = new System.Windows.Forms.Panel();
            this.lblMultilingualtext = new System.Windows.Forms.Label();
            this.lbldatepick = new System.Windows.Forms.Label();
            this.chkBreak21 = new System.Windows.Forms.CheckBox();
            this.dtpPauseDay = new System.Windows.Forms.DateTimePicker();
            this.cbEnableSelection = new System.Windows.Forms.CheckBox();
            this.btnAdditems = new System.Windows.Forms.Button();
            this.lblbrk21resume = new System.Windows.Forms.Label();
            this.cmbBrk21Pause = new System.Windows.Forms.ComboBox();
            this.cmbBrk22Resume = new System.Windows.Forms.ComboBox();
            this.lblbrk21pause = new System.Windows.Forms.Label();
            this.lblbrk22resume = new System.Windows.Forms.Label();
            this.cmbBrk21Resume = new System.Windows.Forms.ComboBox();
            this.chkBreak22 = new System.Windows.Forms.CheckBox();
            this.lblbrk22pause = new System.Windows.Forms.Label();
            this.cmbBrk22Pause = new System.Windows.Forms.ComboBox();
            this.pnltopPanel = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lbtnClose = new System.Windows.Forms.LinkLabel();
            this.pnlBody.SuspendLayout();
            this.tabSchedulepause.SuspendLayout();
            this.tbpageSchedule.SuspendLayout();
            this.gbBreaks.SuspendLayout();
            this.pnlTimeBreaks.SuspendLayout();
            this.gbperiods.SuspendLayout();
            this.pnlperiods.SuspendLayout();
            this.tbpageResetpause.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPause)).BeginInit();
            this.pnlbreaks.SuspendLayout();
            this.pnltopPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBody
            // 
            this.pnlBody.BackColor = System.Drawing.Color.White;
            this.pnlBody.Controls.Add(this.tabSchedulepause);
            this.pnlBody.Controls.Add(this.pnltopPanel);
            this.pnlBody.Location = new System.Drawing.Point(2, 2);
            this.pnlBody.Name = "pnlBody";
            this.pnlBody.Size = new System.Drawing.Size(775, 426);
            this.pnlBody.TabIndex = 2;
            this.pnlBody.TabStop = true;
            // 
            // tabSchedulepause
            // 
            this.tabSchedulepause.Controls.Add(this.tbpageSchedule);
            this.tabSchedulepause.Controls.Add(this.tbpageResetpause);
            this.tabSchedulepause.Location = new System.Drawing.Point(7, 34);
            this.tabSchedulepause.Name = "tabSchedulepause";
            this.tabSchedulepause.SelectedIndex = 0;
            this.tabSchedulepause.Size = new System.Drawing.Size(766, 384);
            this.tabSchedulepause.TabIndex = 102;
            this.tabSchedulepause.SelectedIndexChanged += new System.EventHandler(this.tabSchedulepause_SelectedIndexChanged);
            // 
            // tbpageSchedule
            // 
            this.tbpageSchedule.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tbpageSchedule.Controls.Add(this.lblPrompt);
            this.tbpageSchedule.Controls.Add(this.btncancel);
            this.tbpageSchedule.Controls.Add(this.btnApply);
            this.tbpageSchedule.Controls.Add(this.gbBreaks);
            this.tbpageSchedule.Controls.Add(this.gbperiods);
            this.tbpageSchedule.Location = new System.Drawing.Point(4, 22);
            this.tbpageSchedule.Name = "tbpageSchedule";
            this.tbpageSchedule.Padding = new System.Windows.Forms.Padding(3);
            this.tbpageSchedule.Size = new System.Drawing.Size(758, 358);
            this.tbpageSchedule.TabIndex = 0;
            this.tbpageSchedule.Text = "DND Settings";
            this.tbpageSchedule.UseVisualStyleBackColor = true;
            // 
            // lblPrompt
            // 
            this.lblPrompt.AutoSize = true;
            this.lblPrompt.Location = new System.Drawing.Point(9, 325);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new System.Drawing.Size(165, 13);
            this.lblPrompt.TabIndex = 117;
            this.lblPrompt.Text = "DND settings saved successfully.";
            // 
            // btncancel
            // 
            this.btncancel.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            this.btncancel.FlatAppearance.BorderSize = 2;
            this.btncancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btncancel.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.btncancel.ForeColor = System.Drawing.Color.White;
            this.btncancel.Location = new System.Drawing.Point(646, 317);
            this.btncancel.Margin = new System.Windows.Forms.Padding(4);
            this.btncancel.Name = "btncancel";
            this.btncancel.Size = new System.Drawing.Size(101, 28);
            this.btncancel.TabIndex = 116;
            this.btncancel.Text = "Cancel";
            this.btncancel.UseVisualStyleBackColor = false;
            this.btncancel.Click += new System.EventHandler(this.btncancel_Click);
            this.btncancel.MouseEnter += new System.EventHandler(this.btncancel_MouseEnter);
            this.btncancel.MouseLeave += new System.EventHandler(this.btncancel_MouseLeave);
            // 
            // btnApply
            // 
            this.btnApply.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            this.btnApply.FlatAppearance.BorderSize = 2;
            this.btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnApply.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.btnApply.ForeColor = System.Drawing.Color.White;
            this.btnApply.Location = new System.Drawing.Point(538, 317);
            this.btnApply.Margin = new System.Windows.Forms.Padding(4);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(101, 28);
            this.btnApply.TabIndex = 115;
            this.btnApply.Text = "Save";
            this.btnApply.UseVisualStyleBackColor = false;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            this.btnApply.MouseEnter += new System.EventHandler(this.btnApply_MouseEnter);
            this.btnApply.MouseLeave += new System.EventHandler(this.btnApply_MouseLeave);
            // 
            // gbBreaks
            // 
            this.gbBreaks.Controls.Add(this.pnlTimeBreaks);
            this.gbBreaks.Location = new System.Drawing.Point(386, 5);
            this.gbBreaks.Name = "gbBreaks";
            this.gbBreaks.Size = new System.Drawing.Size(366, 306);
            this.gbBreaks.TabIndex = 116;
            this.gbBreaks.TabStop = false;
            this.gbBreaks.Text = "Time Breaks";
            // 
            // pnlTimeBreaks
            // 
            this.pnlTimeBreaks.Controls.Add(this.lnkaddExceptions);
            this.pnlTimeBreaks.Controls.Add(this.lblselectdate);
            this.pnlTimeBreaks.Controls.Add(this.dtpOnceonly);
            this.pnlTimeBreaks.Controls.Add(this.cmbBrk12Resume);
            this.pnlTimeBreaks.Controls.Add(this.cmbBrk11Resume);
            this.pnlTimeBreaks.Controls.Add(this.cmbBrk11Pause);
            this.pnlTimeBreaks.Controls.Add(this.chkBreak12);
            this.pnlTimeBreaks.Controls.Add(this.chkBreak11);
            this.pnlTimeBreaks.Controls.Add(this.lblbrk11resume);
            this.pnlTimeBreaks.Controls.Add(this.cmbBrk12Pause);
            this.pnlTimeBreaks.Controls.Add(this.lblbrk12pause);
            this.pnlTimeBreaks.Controls.Add(this.lblbrk12resume);
            this.pnlTimeBreaks.Controls.Add(this.lblbrk11pause);
            this.pnlTimeBreaks.Location = new System.Drawing.Point(6, 19);
            this.pnlTimeBreaks.Name = "pnlTimeBreaks";
            this.pnlTimeBreaks.Size = new System.Drawing.Size(354, 276);
            this.pnlTimeBreaks.TabIndex = 115;
            // 
            // lnkaddExceptions
            // 
            this.lnkaddExceptions.AutoSize = true;
            this.lnkaddExceptions.Location = new System.Drawing.Point(251, 244);
            this.lnkaddExceptions.Name = "lnkaddExceptions";
            this.lnkaddExceptions.Size = new System.Drawing.Size(81, 13);
            this.lnkaddExceptions.TabIndex = 129;
            this.lnkaddExceptions.TabStop = true;
            this.lnkaddExceptions.Text = "Add Exceptions";
            this.lnkaddExceptions.Visible = false;
            this.lnkaddExceptions.Click += new System.EventHandler(this.lnkaddExceptions_Click);
            this.lnkaddExceptions.MouseEnter += new System.EventHandler(this.lnkaddExceptions_MouseEnter);
            this.lnkaddExceptions.MouseLeave += new System.EventHandler(this.lnkaddExceptions_MouseLeave);
            // 
            // lblselectdate
            // 
            this.lblselectdate.Location = new System.Drawing.Point(60, 23);
            this.lblselectdate.Name = "lblselectdate";
            this.lblselectdate.Size = new System.Drawing.Size(78, 15);
            this.lblselectdate.TabIndex = 115;
            this.lblselectdate.Text = "Date : ";
            this.lblselectdate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dtpOnceonly
            // 
            this.dtpOnceonly.CustomFormat = "MM/dd/yyyy";
            this.dtpOnceonly.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpOnceonly.Location = new System.Drawing.Point(147, 20);
            this.dtpOnceonly.Name = "dtpOnceonly";
            this.dtpOnceonly.Size = new System.Drawing.Size(121, 20);
            this.dtpOnceonly.TabIndex = 105;
            this.dtpOnceonly.ValueChanged += new System.EventHandler(this.dtpOnceonly_ValueChanged);
            // 
            // cmbBrk12Resume
            // 
            this.cmbBrk12Resume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk12Resume.FormattingEnabled = true;
            this.cmbBrk12Resume.Location = new System.Drawing.Point(147, 207);
            this.cmbBrk12Resume.Name = "cmbBrk12Resume";
            this.cmbBrk12Resume.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk12Resume.Sorted = true;
            this.cmbBrk12Resume.TabIndex = 113;
            this.cmbBrk12Resume.SelectedIndexChanged += new System.EventHandler(this.cmbBrk12Resume_SelectedIndexChanged);
            // 
            // cmbBrk11Resume
            // 
            this.cmbBrk11Resume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk11Resume.FormattingEnabled = true;
            this.cmbBrk11Resume.Location = new System.Drawing.Point(147, 114);
            this.cmbBrk11Resume.Name = "cmbBrk11Resume";
            this.cmbBrk11Resume.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk11Resume.Sorted = true;
            this.cmbBrk11Resume.TabIndex = 108;
            this.cmbBrk11Resume.SelectedIndexChanged += new System.EventHandler(this.cmbBrk11Resume_SelectedIndexChanged);
            // 
            // cmbBrk11Pause
            // 
            this.cmbBrk11Pause.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk11Pause.FormattingEnabled = true;
            this.cmbBrk11Pause.Location = new System.Drawing.Point(147, 83);
            this.cmbBrk11Pause.Name = "cmbBrk11Pause";
            this.cmbBrk11Pause.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk11Pause.Sorted = true;
            this.cmbBrk11Pause.TabIndex = 107;
            this.cmbBrk11Pause.SelectedIndexChanged += new System.EventHandler(this.cmbBrk11Pause_SelectedIndexChanged);
            // 
            // chkBreak12
            // 
            this.chkBreak12.AutoSize = true;
            this.chkBreak12.Location = new System.Drawing.Point(147, 151);
            this.chkBreak12.Name = "chkBreak12";
            this.chkBreak12.Size = new System.Drawing.Size(103, 17);
            this.chkBreak12.TabIndex = 114;
            this.chkBreak12.Text = "Pause Interval 2";
            this.chkBreak12.UseVisualStyleBackColor = true;
            this.chkBreak12.CheckedChanged += new System.EventHandler(this.chkBreak12_CheckedChanged);
            // 
            // chkBreak11
            // 
            this.chkBreak11.AutoSize = true;
            this.chkBreak11.Location = new System.Drawing.Point(147, 58);
            this.chkBreak11.Name = "chkBreak11";
            this.chkBreak11.Size = new System.Drawing.Size(103, 17);
            this.chkBreak11.TabIndex = 109;
            this.chkBreak11.Text = "Pause Interval 1";
            this.chkBreak11.UseVisualStyleBackColor = true;
            this.chkBreak11.CheckedChanged += new System.EventHandler(this.chkBreak11_CheckedChanged);
            // 
            // lblbrk11resume
            // 
            this.lblbrk11resume.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblbrk11resume.Location = new System.Drawing.Point(66, 117);
            this.lblbrk11resume.Name = "lblbrk11resume";
            this.lblbrk11resume.Size = new System.Drawing.Size(72, 15);
            this.lblbrk11resume.TabIndex = 106;
            this.lblbrk11resume.Text = "To : ";
            this.lblbrk11resume.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbBrk12Pause
            // 
            this.cmbBrk12Pause.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk12Pause.FormattingEnabled = true;
            this.cmbBrk12Pause.Location = new System.Drawing.Point(147, 176);
            this.cmbBrk12Pause.Name = "cmbBrk12Pause";
            this.cmbBrk12Pause.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk12Pause.Sorted = true;
            this.cmbBrk12Pause.TabIndex = 112;
            this.cmbBrk12Pause.SelectedIndexChanged += new System.EventHandler(this.cmbBrk12Pause_SelectedIndexChanged);
            // 
            // lblbrk12pause
            // 
            this.lblbrk12pause.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblbrk12pause.Location = new System.Drawing.Point(63, 179);
            this.lblbrk12pause.Name = "lblbrk12pause";
            this.lblbrk12pause.Size = new System.Drawing.Size(75, 15);
            this.lblbrk12pause.TabIndex = 110;
            this.lblbrk12pause.Text = "From : ";
            this.lblbrk12pause.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblbrk12resume
            // 
            this.lblbrk12resume.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.lblbrk12resume.Location = new System.Drawing.Point(66, 210);
            this.lblbrk12resume.Name = "lblbrk12resume";
            this.lblbrk12resume.Size = new System.Drawing.Size(72, 15);
            this.lblbrk12resume.TabIndex = 111;
            this.lblbrk12resume.Text = "To : ";
            this.lblbrk12resume.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblbrk11pause
            // 
            this.lblbrk11pause.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblbrk11pause.Location = new System.Drawing.Point(63, 86);
            this.lblbrk11pause.Name = "lblbrk11pause";
            this.lblbrk11pause.Size = new System.Drawing.Size(75, 15);
            this.lblbrk11pause.TabIndex = 105;
            this.lblbrk11pause.Text = "From : ";
            this.lblbrk11pause.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gbperiods
            // 
            this.gbperiods.Controls.Add(this.pnlperiods);
            this.gbperiods.Location = new System.Drawing.Point(6, 5);
            this.gbperiods.Name = "gbperiods";
            this.gbperiods.Size = new System.Drawing.Size(374, 306);
            this.gbperiods.TabIndex = 101;
            this.gbperiods.TabStop = false;
            this.gbperiods.Text = "Periods";
            // 
            // pnlperiods
            // 
            this.pnlperiods.Controls.Add(this.chkwednesday);
            this.pnlperiods.Controls.Add(this.chkFriday);
            this.pnlperiods.Controls.Add(this.rbOnceonly);
            this.pnlperiods.Controls.Add(this.chkSunday);
            this.pnlperiods.Controls.Add(this.rbMonthly);
            this.pnlperiods.Controls.Add(this.chkMonday);
            this.pnlperiods.Controls.Add(this.chkFirst);
            this.pnlperiods.Controls.Add(this.chkEvery);
            this.pnlperiods.Controls.Add(this.rbWeekly);
            this.pnlperiods.Controls.Add(this.chkTuesday);
            this.pnlperiods.Controls.Add(this.chkSaturday);
            this.pnlperiods.Controls.Add(this.chkFifth);
            this.pnlperiods.Controls.Add(this.rbDaily);
            this.pnlperiods.Controls.Add(this.chkFourth);
            this.pnlperiods.Controls.Add(this.chkSecond);
            this.pnlperiods.Controls.Add(this.chkThursday);
            this.pnlperiods.Controls.Add(this.chkThird);
            this.pnlperiods.Location = new System.Drawing.Point(6, 19);
            this.pnlperiods.Name = "pnlperiods";
            this.pnlperiods.Size = new System.Drawing.Size(362, 276);
            this.pnlperiods.TabIndex = 116;
            // 
            // chkwednesday
            // 
            this.chkwednesday.AutoSize = true;
            this.chkwednesday.Location = new System.Drawing.Point(251, 133);
            this.chkwednesday.Name = "chkwednesday";
            this.chkwednesday.Size = new System.Drawing.Size(83, 17);
            this.chkwednesday.TabIndex = 19;
            this.chkwednesday.Text = "Wednesday";
            this.chkwednesday.UseVisualStyleBackColor = true;
            this.chkwednesday.CheckedChanged += new System.EventHandler(this.chkwednesday_CheckedChanged);
            // 
            // chkFriday
            // 
            this.chkFriday.AutoSize = true;
            this.chkFriday.Location = new System.Drawing.Point(251, 209);
            this.chkFriday.Name = "chkFriday";
            this.chkFriday.Size = new System.Drawing.Size(54, 17);
            this.chkFriday.TabIndex = 21;
            this.chkFriday.Text = "Friday";
            this.chkFriday.UseVisualStyleBackColor = true;
            this.chkFriday.CheckedChanged += new System.EventHandler(this.chkFriday_CheckedChanged);
            // 
            // rbOnceonly
            // 
            this.rbOnceonly.AutoSize = true;
            this.rbOnceonly.Location = new System.Drawing.Point(15, 132);
            this.rbOnceonly.Name = "rbOnceonly";
            this.rbOnceonly.Size = new System.Drawing.Size(73, 17);
            this.rbOnceonly.TabIndex = 100;
            this.rbOnceonly.TabStop = true;
            this.rbOnceonly.Text = "Once only";
            this.rbOnceonly.UseVisualStyleBackColor = true;
            this.rbOnceonly.CheckedChanged += new System.EventHandler(this.rbOnceonly_CheckedChanged);
            // 
            // chkSunday
            // 
            this.chkSunday.AutoSize = true;
            this.chkSunday.Location = new System.Drawing.Point(251, 19);
            this.chkSunday.Name = "chkSunday";
            this.chkSunday.Size = new System.Drawing.Size(62, 17);
            this.chkSunday.TabIndex = 16;
            this.chkSunday.Text = "Sunday";
            this.chkSunday.UseVisualStyleBackColor = true;
            this.chkSunday.CheckedChanged += new System.EventHandler(this.chkSunday_CheckedChanged);
            // 
            // rbMonthly
            // 
            this.rbMonthly.AutoSize = true;
            this.rbMonthly.Location = new System.Drawing.Point(14, 94);
            this.rbMonthly.Name = "rbMonthly";
            this.rbMonthly.Size = new System.Drawing.Size(62, 17);
            this.rbMonthly.TabIndex = 99;
            this.rbMonthly.TabStop = true;
            this.rbMonthly.Text = "Monthly";
            this.rbMonthly.UseVisualStyleBackColor = true;
            this.rbMonthly.CheckedChanged += new System.EventHandler(this.rbMonthly_CheckedChanged);
            // 
            // chkMonday
            // 
            this.chkMonday.AutoSize = true;
            this.chkMonday.Location = new System.Drawing.Point(251, 57);
            this.chkMonday.Name = "chkMonday";
            this.chkMonday.Size = new System.Drawing.Size(64, 17);
            this.chkMonday.TabIndex = 17;
            this.chkMonday.Text = "Monday";
            this.chkMonday.UseVisualStyleBackColor = true;
            this.chkMonday.CheckedChanged += new System.EventHandler(this.chkMonday_CheckedChanged);
            // 
            // chkFirst
            // 
            this.chkFirst.AutoSize = true;
            this.chkFirst.Location = new System.Drawing.Point(143, 55);
            this.chkFirst.Name = "chkFirst";
            this.chkFirst.Size = new System.Drawing.Size(45, 17);
            this.chkFirst.TabIndex = 8;
            this.chkFirst.Text = "First";
            this.chkFirst.UseVisualStyleBackColor = true;
            this.chkFirst.CheckedChanged += new System.EventHandler(this.chkFirst_CheckedChanged);
            // 
            // chkEvery
            // 
            this.chkEvery.AutoSize = true;
            this.chkEvery.Location = new System.Drawing.Point(143, 19);
            this.chkEvery.Name = "chkEvery";
            this.chkEvery.Size = new System.Drawing.Size(53, 17);
            this.chkEvery.TabIndex = 15;
            this.chkEvery.Text = "Every";
            this.chkEvery.UseVisualStyleBackColor = true;
            this.chkEvery.CheckedChanged += new System.EventHandler(this.chkEvery_CheckedChanged);
            // 
            // rbWeekly
            // 
            this.rbWeekly.AutoSize = true;
            this.rbWeekly.Location = new System.Drawing.Point(14, 54);
            this.rbWeekly.Name = "rbWeekly";
            this.rbWeekly.Size = new System.Drawing.Size(61, 17);
            this.rbWeekly.TabIndex = 98;
            this.rbWeekly.TabStop = true;
            this.rbWeekly.Text = "Weekly";
            this.rbWeekly.UseVisualStyleBackColor = true;
            this.rbWeekly.CheckedChanged += new System.EventHandler(this.rbWeekly_CheckedChanged);
            // 
            // chkTuesday
            // 
            this.chkTuesday.AutoSize = true;
            this.chkTuesday.Location = new System.Drawing.Point(251, 95);
            this.chkTuesday.Name = "chkTuesday";
            this.chkTuesday.Size = new System.Drawing.Size(67, 17);
            this.chkTuesday.TabIndex = 18;
            this.chkTuesday.Text = "Tuesday";
            this.chkTuesday.UseVisualStyleBackColor = true;
            this.chkTuesday.CheckedChanged += new System.EventHandler(this.chkTuesday_CheckedChanged);
            // 
            // chkSaturday
            // 
            this.chkSaturday.AutoSize = true;
            this.chkSaturday.Location = new System.Drawing.Point(251, 243);
            this.chkSaturday.Name = "chkSaturday";
            this.chkSaturday.Size = new System.Drawing.Size(68, 17);
            this.chkSaturday.TabIndex = 22;
            this.chkSaturday.Text = "Saturday";
            this.chkSaturday.UseVisualStyleBackColor = true;
            this.chkSaturday.CheckedChanged += new System.EventHandler(this.chkSaturday_CheckedChanged);
            // 
            // chkFifth
            // 
            this.chkFifth.AutoSize = true;
            this.chkFifth.Location = new System.Drawing.Point(143, 209);
            this.chkFifth.Name = "chkFifth";
            this.chkFifth.Size = new System.Drawing.Size(46, 17);
            this.chkFifth.TabIndex = 12;
            this.chkFifth.Text = "Fifth";
            this.chkFifth.UseVisualStyleBackColor = true;
            this.chkFifth.CheckedChanged += new System.EventHandler(this.chkFifth_CheckedChanged);
            // 
            // rbDaily
            // 
            this.rbDaily.AutoSize = true;
            this.rbDaily.Location = new System.Drawing.Point(15, 19);
            this.rbDaily.Name = "rbDaily";
            this.rbDaily.Size = new System.Drawing.Size(48, 17);
            this.rbDaily.TabIndex = 97;
            this.rbDaily.TabStop = true;
            this.rbDaily.Text = "Daily";
            this.rbDaily.UseVisualStyleBackColor = true;
            this.rbDaily.CheckedChanged += new System.EventHandler(this.rbDaily_CheckedChanged);
            // 
            // chkFourth
            // 
            this.chkFourth.AutoSize = true;
            this.chkFourth.Location = new System.Drawing.Point(143, 172);
            this.chkFourth.Name = "chkFourth";
            this.chkFourth.Size = new System.Drawing.Size(56, 17);
            this.chkFourth.TabIndex = 11;
            this.chkFourth.Text = "Fourth";
            this.chkFourth.UseVisualStyleBackColor = true;
            this.chkFourth.CheckedChanged += new System.EventHandler(this.chkFourth_CheckedChanged);
            // 
            // chkSecond
            // 
            this.chkSecond.AutoSize = true;
            this.chkSecond.Location = new System.Drawing.Point(143, 95);
            this.chkSecond.Name = "chkSecond";
            this.chkSecond.Size = new System.Drawing.Size(63, 17);
            this.chkSecond.TabIndex = 9;
            this.chkSecond.Text = "Second";
            this.chkSecond.UseVisualStyleBackColor = true;
            this.chkSecond.CheckedChanged += new System.EventHandler(this.chkSecond_CheckedChanged);
            // 
            // chkThursday
            // 
            this.chkThursday.AutoSize = true;
            this.chkThursday.Location = new System.Drawing.Point(251, 172);
            this.chkThursday.Name = "chkThursday";
            this.chkThursday.Size = new System.Drawing.Size(70, 17);
            this.chkThursday.TabIndex = 20;
            this.chkThursday.Text = "Thursday";
            this.chkThursday.UseVisualStyleBackColor = true;
            this.chkThursday.CheckedChanged += new System.EventHandler(this.chkThursday_CheckedChanged);
            // 
            // chkThird
            // 
            this.chkThird.AutoSize = true;
            this.chkThird.Location = new System.Drawing.Point(143, 133);
            this.chkThird.Name = "chkThird";
            this.chkThird.Size = new System.Drawing.Size(50, 17);
            this.chkThird.TabIndex = 10;
            this.chkThird.Text = "Third";
            this.chkThird.UseVisualStyleBackColor = true;
            this.chkThird.CheckedChanged += new System.EventHandler(this.chkThird_CheckedChanged);
            // 
            // tbpageResetpause
            // 
            this.tbpageResetpause.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tbpageResetpause.Controls.Add(this.dgvPause);
            this.tbpageResetpause.Controls.Add(this.pnlbreaks);
            this.tbpageResetpause.Location = new System.Drawing.Point(4, 22);
            this.tbpageResetpause.Name = "tbpageResetpause";
            this.tbpageResetpause.Padding = new System.Windows.Forms.Padding(3);
            this.tbpageResetpause.Size = new System.Drawing.Size(758, 358);
            this.tbpageResetpause.TabIndex = 1;
            this.tbpageResetpause.Text = "DND Exceptions";
            this.tbpageResetpause.UseVisualStyleBackColor = true;
            // 
            // dgvPause
            // 
            this.dgvPause.AllowUserToAddRows = false;
            this.dgvPause.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPause.Location = new System.Drawing.Point(6, 68);
            this.dgvPause.Name = "dgvPause";
            this.dgvPause.ReadOnly = true;
            this.dgvPause.RowHeadersVisible = false;
            this.dgvPause.Size = new System.Drawing.Size(746, 280);
            this.dgvPause.TabIndex = 103;
            this.dgvPause.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvPause_CellContentClick);
            this.dgvPause.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dgvPause_DataBindingComplete);
            this.dgvPause.MouseEnter += new System.EventHandler(this.dgvPause_MouseEnter);
            this.dgvPause.MouseLeave += new System.EventHandler(this.dgvPause_MouseLeave);
            // 
            // pnlbreaks
            // 
            this.pnlbreaks.Controls.Add(this.lblMultilingualtext);
            this.pnlbreaks.Controls.Add(this.lbldatepick);
            this.pnlbreaks.Controls.Add(this.chkBreak21);
            this.pnlbreaks.Controls.Add(this.dtpPauseDay);
            this.pnlbreaks.Controls.Add(this.cbEnableSelection);
            this.pnlbreaks.Controls.Add(this.btnAdditems);
            this.pnlbreaks.Controls.Add(this.lblbrk21resume);
            this.pnlbreaks.Controls.Add(this.cmbBrk21Pause);
            this.pnlbreaks.Controls.Add(this.cmbBrk22Resume);
            this.pnlbreaks.Controls.Add(this.lblbrk21pause);
            this.pnlbreaks.Controls.Add(this.lblbrk22resume);
            this.pnlbreaks.Controls.Add(this.cmbBrk21Resume);
            this.pnlbreaks.Controls.Add(this.chkBreak22);
            this.pnlbreaks.Controls.Add(this.lblbrk22pause);
            this.pnlbreaks.Controls.Add(this.cmbBrk22Pause);
            this.pnlbreaks.Location = new System.Drawing.Point(6, 7);
            this.pnlbreaks.Name = "pnlbreaks";
            this.pnlbreaks.Size = new System.Drawing.Size(746, 55);
            this.pnlbreaks.TabIndex = 129;
            // 
            // lblMultilingualtext
            // 
            this.lblMultilingualtext.AutoSize = true;
            this.lblMultilingualtext.Location = new System.Drawing.Point(191, 6);
            this.lblMultilingualtext.Name = "lblMultilingualtext";
            this.lblMultilingualtext.Size = new System.Drawing.Size(26, 13);
            this.lblMultilingualtext.TabIndex = 154;
            this.lblMultilingualtext.Text = "Add";
            this.lblMultilingualtext.Visible = false;
            // 
            // lbldatepick
            // 
            this.lbldatepick.AutoSize = true;
            this.lbldatepick.Location = new System.Drawing.Point(22, 6);
            this.lbldatepick.Name = "lbldatepick";
            this.lbldatepick.Size = new System.Drawing.Size(30, 13);
            this.lbldatepick.TabIndex = 129;
            this.lbldatepick.Text = "Date";
            // 
            // chkBreak21
            // 
            this.chkBreak21.AutoSize = true;
            this.chkBreak21.Enabled = false;
            this.chkBreak21.Location = new System.Drawing.Point(260, 5);
            this.chkBreak21.Name = "chkBreak21";
            this.chkBreak21.Size = new System.Drawing.Size(103, 17);
            this.chkBreak21.TabIndex = 110;
            this.chkBreak21.Text = "Pause Interval 1";
            this.chkBreak21.UseVisualStyleBackColor = true;
            this.chkBreak21.CheckedChanged += new System.EventHandler(this.chkBreak21_CheckedChanged);
            // 
            // dtpPauseDay
            // 
            this.dtpPauseDay.CustomFormat = "MM/dd/yyyy";
            this.dtpPauseDay.Font = new System.Drawing.Font("Calibri", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dtpPauseDay.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpPauseDay.Location = new System.Drawing.Point(25, 28);
            this.dtpPauseDay.Name = "dtpPauseDay";
            this.dtpPauseDay.Size = new System.Drawing.Size(120, 22);
            this.dtpPauseDay.TabIndex = 104;
            this.dtpPauseDay.ValueChanged += new System.EventHandler(this.dtpPauseDay_ValueChanged);
            // 
            // cbEnableSelection
            // 
            this.cbEnableSelection.AutoSize = true;
            this.cbEnableSelection.Location = new System.Drawing.Point(572, 33);
            this.cbEnableSelection.Name = "cbEnableSelection";
            this.cbEnableSelection.Size = new System.Drawing.Size(105, 17);
            this.cbEnableSelection.TabIndex = 128;
            this.cbEnableSelection.Text = "DND Exceptions";
            this.cbEnableSelection.UseVisualStyleBackColor = true;
            this.cbEnableSelection.Visible = false;
            this.cbEnableSelection.CheckedChanged += new System.EventHandler(this.cbEnableSelection_CheckedChanged);
            this.cbEnableSelection.MouseEnter += new System.EventHandler(this.cbEnableSelection_MouseEnter);
            // 
            // btnAdditems
            // 
            this.btnAdditems.BackColor = System.Drawing.Color.FromArgb(27, 83, 166);
            this.btnAdditems.FlatAppearance.BorderSize = 2;
            this.btnAdditems.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAdditems.Font = new System.Drawing.Font("Calibri", 9.75F);
            this.btnAdditems.ForeColor = System.Drawing.Color.White;
            this.btnAdditems.Location = new System.Drawing.Point(152, 26);
            this.btnAdditems.Margin = new System.Windows.Forms.Padding(4);
            this.btnAdditems.Name = "btnAdditems";
            this.btnAdditems.Size = new System.Drawing.Size(88, 28);
            this.btnAdditems.TabIndex = 126;
            this.btnAdditems.Text = "Add";
            this.btnAdditems.UseVisualStyleBackColor = false;
            this.btnAdditems.Click += new System.EventHandler(this.btnAdditems_Click);
            this.btnAdditems.MouseEnter += new System.EventHandler(this.btnAdditems_MouseEnter);
            this.btnAdditems.MouseLeave += new System.EventHandler(this.btnAdditems_MouseLeave);
            // 
            // lblbrk21resume
            // 
            this.lblbrk21resume.AutoSize = true;
            this.lblbrk21resume.Location = new System.Drawing.Point(197, 68);
            this.lblbrk21resume.Name = "lblbrk21resume";
            this.lblbrk21resume.Size = new System.Drawing.Size(20, 13);
            this.lblbrk21resume.TabIndex = 107;
            this.lblbrk21resume.Text = "To";
            // 
            // cmbBrk21Pause
            // 
            this.cmbBrk21Pause.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk21Pause.FormattingEnabled = true;
            this.cmbBrk21Pause.Location = new System.Drawing.Point(260, 31);
            this.cmbBrk21Pause.Name = "cmbBrk21Pause";
            this.cmbBrk21Pause.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk21Pause.TabIndex = 108;
            // 
            // cmbBrk22Resume
            // 
            this.cmbBrk22Resume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk22Resume.FormattingEnabled = true;
            this.cmbBrk22Resume.Location = new System.Drawing.Point(431, 65);
            this.cmbBrk22Resume.Name = "cmbBrk22Resume";
            this.cmbBrk22Resume.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk22Resume.TabIndex = 114;
            // 
            // lblbrk21pause
            // 
            this.lblbrk21pause.AutoSize = true;
            this.lblbrk21pause.Location = new System.Drawing.Point(197, 34);
            this.lblbrk21pause.Name = "lblbrk21pause";
            this.lblbrk21pause.Size = new System.Drawing.Size(30, 13);
            this.lblbrk21pause.TabIndex = 106;
            this.lblbrk21pause.Text = "From";
            // 
            // lblbrk22resume
            // 
            this.lblbrk22resume.AutoSize = true;
            this.lblbrk22resume.Location = new System.Drawing.Point(395, 68);
            this.lblbrk22resume.Name = "lblbrk22resume";
            this.lblbrk22resume.Size = new System.Drawing.Size(20, 13);
            this.lblbrk22resume.TabIndex = 112;
            this.lblbrk22resume.Text = "To";
            // 
            // cmbBrk21Resume
            // 
            this.cmbBrk21Resume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk21Resume.FormattingEnabled = true;
            this.cmbBrk21Resume.Location = new System.Drawing.Point(233, 65);
            this.cmbBrk21Resume.Name = "cmbBrk21Resume";
            this.cmbBrk21Resume.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk21Resume.TabIndex = 109;
            // 
            // chkBreak22
            // 
            this.chkBreak22.AutoSize = true;
            this.chkBreak22.Location = new System.Drawing.Point(431, 5);
            this.chkBreak22.Name = "chkBreak22";
            this.chkBreak22.Size = new System.Drawing.Size(103, 17);
            this.chkBreak22.TabIndex = 115;
            this.chkBreak22.Text = "Pause Interval 2";
            this.chkBreak22.UseVisualStyleBackColor = true;
            this.chkBreak22.CheckedChanged += new System.EventHandler(this.chkBreak22_CheckedChanged);
            // 
            // lblbrk22pause
            // 
            this.lblbrk22pause.AutoSize = true;
            this.lblbrk22pause.Location = new System.Drawing.Point(395, 34);
            this.lblbrk22pause.Name = "lblbrk22pause";
            this.lblbrk22pause.Size = new System.Drawing.Size(30, 13);
            this.lblbrk22pause.TabIndex = 111;
            this.lblbrk22pause.Text = "From";
            // 
            // cmbBrk22Pause
            // 
            this.cmbBrk22Pause.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrk22Pause.FormattingEnabled = true;
            this.cmbBrk22Pause.Location = new System.Drawing.Point(431, 31);
            this.cmbBrk22Pause.Name = "cmbBrk22Pause";
            this.cmbBrk22Pause.Size = new System.Drawing.Size(121, 21);
            this.cmbBrk22Pause.TabIndex = 113;
            // 
            // pnltopPanel
            // 
            this.pnltopPanel.BackColor = System.Drawing.Color.FromArgb(1, 116, 199);
            this.pnltopPanel.Controls.Add(this.lblHeader);
            this.pnltopPanel.Controls.Add(this.lbtnClose);
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            this.pnltopPanel.Name = "pnltopPanel";
            this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
            this.pnltopPanel.TabIndex = 96;
            this.pnltopPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseDown);
            this.pnltopPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseMove);
            this.pnltopPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnltopPanel_MouseUp);
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.ForeColor = System.Drawing.Color.White;
            this.lblHeader.Location = new System.Drawing.Point(4, 4);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(160, 19);
            this.lblHeader.TabIndex = 88;
            this.lblHeader.Text = "Backup Pause Settings";
            this.lblHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseDown);
            this.lblHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseMove);
            this.lblHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lblHeader_MouseUp);
            // 
            // lbtnClose
            // 
            this.lbtnClose.AutoSize = true;
            this.lbtnClose.BackColor = System.Drawing.Color.Silver;
            this.lbtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbtnClose.Font = new System.Drawing.Font("Lucida Console", 12F, System.Drawing.FontStyle.Bold);
            this.lbtnClose.LinkArea = new System.Windows.Forms.LinkArea(0, 1);
            this.lbtnClose.Location = new System.Drawing.Point(753, 6);
            this.lbtnClose.Name = "lbtnClose";
            this.lbtnClose.Size = new System.Drawing.Size(19, 16);
            this.lbtnClose.TabIndex = 86;
            this.lbtnClose.TabStop = true;
            this.lbtnClose.Text = "X";
            this.lbtnClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lbtnClose_LinkClicked);
            // 
            // frmDNDSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(1, 116, 199);
            this.ClientSize = new System.Drawing.Size(779, 430);
            this.Controls.Add(this.pnlBody);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmDNDSettings";
            this.ShowInTaskbar = false;
            this.Text = "frmDNDSettings";
            this.Load += new System.EventHandler(this.frmDNDSettings_Load);
            this.pnlBody.ResumeLayout(false);
            this.tabSchedulepause.ResumeLayout(false);
            this.tbpageSchedule.ResumeLayout(false);
            this.tbpageSchedule.PerformLayout();
            this.gbBreaks.ResumeLayout(false);
            this.pnlTimeBreaks.ResumeLayout(false);
            this.pnlTimeBreaks.PerformLayout();
            this.gbperiods.ResumeLayout(false);
            this.pnlperiods.ResumeLayout(false);
            this.pnlperiods.PerformLayout();
            this.tbpageResetpause.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvPause)).EndInit();
            this.pnlbreaks.ResumeLayout(false);
            this.pnlbreaks.PerformLayout();
            this.pnltopPanel.ResumeLayout(false);
            this.pnltopPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
