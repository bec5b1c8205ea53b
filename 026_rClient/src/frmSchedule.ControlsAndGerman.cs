/*
 * Lays out the schedule form at fixed pixel coordinates: the fields declare its controls, and
 * Schedule_Points_Sizes_German gives each control field an absolute Location and Size and sets
 * endpoint coordinates on the three border lines, which are matched to the form's 700 x 409 size.
 * Almost all values are literals. Near the end, the schedule-options group and its buttons are
 * placed from positions set earlier in the same method, so the order of the statements matters.
 * gbScheduleOptions, btnOptions and btnAdvancedOptions are each assigned twice, and only their
 * second values remain.
 */
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Microsoft.VisualBasic.PowerPacks;

namespace rClient
{
    public partial class frmSchedule : Form
    {
        /// <summary>
        /// The method below gives every control field here a Location and Size, and the three
        /// LineShape fields get endpoint coordinates instead. None of them is created in this file,
        /// so each must already be constructed before Schedule_Points_Sizes_German runs; otherwise
        /// the first property assignment on it throws NullReferenceException.
        /// </summary>
        private System.Windows.Forms.Panel pnltopPanel;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.LinkLabel lbtnClose;
        internal System.Windows.Forms.ComboBox cmbBackupSet;
        internal System.Windows.Forms.Label lblBackupSet;
        private System.Windows.Forms.CheckBox chkSuspendBackupSet;
        private System.Windows.Forms.GroupBox gbBackupTypes;
        private System.Windows.Forms.GroupBox gbBackupLocations;
        private System.Windows.Forms.GroupBox gbBackupPeriod;
        private System.Windows.Forms.GroupBox gbDrateRelOptions;
        private System.Windows.Forms.GroupBox gbScheduleOptions;
        private System.Windows.Forms.GroupBox gbProperties;
        internal System.Windows.Forms.Button btnCancel;
        internal System.Windows.Forms.Button btnApply;
        /// <summary>
        /// Border lines from the Visual Basic PowerPacks library. The method sets only some of
        /// their endpoints: X1, X2 and Y2 on lineR, Y2 on lineL, and X1, Y1 and Y2 on lineB. Every
        /// other coordinate keeps whatever value it had before the call.
        /// </summary>
        private Microsoft.VisualBasic.PowerPacks.LineShape lineR;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineL;
        private Microsoft.VisualBasic.PowerPacks.LineShape lineB;
        private System.Windows.Forms.Panel pnlBackupPeriod;
        internal System.Windows.Forms.Label lblAction;
        internal System.Windows.Forms.ComboBox cmbNETReadyAction;
        internal System.Windows.Forms.Label lblDate;
        internal System.Windows.Forms.Label lblAttemptWindow;
        internal System.Windows.Forms.Label lblStartTime;
        private System.Windows.Forms.CheckBox chkSaturday;
        internal System.Windows.Forms.ComboBox cmbStartTime;
        private System.Windows.Forms.CheckBox chkThursday;
        private System.Windows.Forms.CheckBox chkFriday;
        private System.Windows.Forms.CheckBox chkWednesday;
        private System.Windows.Forms.CheckBox chkTuesday;
        private System.Windows.Forms.CheckBox chkMonday;
        internal System.Windows.Forms.ComboBox cmbAttemptWindow;
        private System.Windows.Forms.CheckBox chkSunday;
        private System.Windows.Forms.CheckBox chkFourth;
        private System.Windows.Forms.CheckBox chkFifth;
        private System.Windows.Forms.CheckBox chkThird;
        private System.Windows.Forms.CheckBox chkSecond;
        private System.Windows.Forms.CheckBox ChkFirst;
        private System.Windows.Forms.CheckBox chkEvery;
        private System.Windows.Forms.RadioButton rbOndemand;
        private System.Windows.Forms.RadioButton rbOnceOnly;
        private System.Windows.Forms.RadioButton rbNetReady;
        private System.Windows.Forms.RadioButton rbMonthly;
        private System.Windows.Forms.RadioButton rbWeekly;
        private System.Windows.Forms.RadioButton rbDaily;
        private System.Windows.Forms.Panel pnlBackupLocations;
        private System.Windows.Forms.CheckBox chkLocal;
        private System.Windows.Forms.CheckBox chkC2D;
        private System.Windows.Forms.CheckBox chkCloud;
        private System.Windows.Forms.CheckBox chkServer;
        /// <summary>
        /// These four backup-type radio buttons and pnlBackuptype are public, so code outside the
        /// class can read or change them directly, not only through the form.
        /// </summary>
        public System.Windows.Forms.RadioButton rbDrateRel;
        public System.Windows.Forms.RadioButton rbFull;
        public System.Windows.Forms.RadioButton rbDifferential;
        public System.Windows.Forms.RadioButton rbIncremental;
        private System.Windows.Forms.Panel pnlScheduleOptions;
        internal System.Windows.Forms.Button btnOptions;
        private System.Windows.Forms.CheckBox chkUseWindowsTaskScheduler;
        private System.Windows.Forms.CheckBox chkBackupandShutDown;
        private System.Windows.Forms.CheckBox chkBackupandLogoff;
        private System.Windows.Forms.Panel pnlDrateRelOptions;
        internal System.Windows.Forms.ComboBox cmbThresholdSize;
        internal System.Windows.Forms.Label lblThresholdSize;
        /// <summary>
        /// Placed at (125, 8), the same point as the TextBox txtRollFwd. This NumericUpDown is 87
        /// wide and the TextBox 69, so the two overlap whenever both are visible.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtRollFwdThreshold;
        private System.Windows.Forms.Panel pnlProperties;
        internal System.Windows.Forms.ComboBox cmbpurge;
        internal System.Windows.Forms.Label lblSessionQuota;
        /// <summary>
        /// Placed at (571, 60), 99 wide. That is one pixel right of txtSessionQuota at (570, 60),
        /// which is 82 wide, so the two occupy nearly the same area.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtSesionQuota;
        internal System.Windows.Forms.Label lblPurge;
        internal System.Windows.Forms.Label lblCompressionLevel;
        internal System.Windows.Forms.Label lblFileSelection;
        internal System.Windows.Forms.Label lblNumberOfBackupSetstoKeepOnline;
        /// <summary>
        /// Placed at (230, 115), 70 wide, the same point as the 52-wide TextBox
        /// txtNoOfBackupSetstoKeepOnline, so the two overlap when both are visible.
        /// </summary>
        private System.Windows.Forms.NumericUpDown txtSesionQuotaNuberofBackupsetstokeepOnline;
        internal System.Windows.Forms.ComboBox cmbCompressionLevel;
        internal System.Windows.Forms.ComboBox cmbFileSelection;
        private System.Windows.Forms.CheckBox chkNoEncryption;
        private System.Windows.Forms.CheckBox chkPurgeIfDeleted;
        private System.Windows.Forms.CheckBox chkKLVofFilesOnline;
        internal System.Windows.Forms.ComboBox cmbServer;
        private System.Windows.Forms.GroupBox gbFullImageBackupSetings;
        private System.Windows.Forms.Panel pnlFullImageBackupSettings;
        private System.Windows.Forms.CheckBox chkVolumelockonbackup;
        private System.Windows.Forms.CheckBox chkSkipFreeSpace;
        private System.Windows.Forms.CheckBox chkRollForwardThreshold;
        private System.Windows.Forms.CheckBox chkDifferentialMode;
        internal System.Windows.Forms.Label lblDays;
        private System.Windows.Forms.TextBox txtPurgeDays;
        private System.Windows.Forms.CheckBox chkPurgeFilesolderthan;
        private System.Windows.Forms.TextBox txtNoOfBackupSetstoKeepOnline;
        private System.Windows.Forms.TextBox txtRollFwd;
        private System.Windows.Forms.TextBox txtSessionQuota;
        internal System.Windows.Forms.Button btnImageBackupLocation;
        private System.Windows.Forms.DateTimePicker dtpDate;
        private System.Windows.Forms.TextBox txtTempPatch;
        internal System.Windows.Forms.Label lblTaskStatus;
        internal System.Windows.Forms.Label lblTip;
        internal System.Windows.Forms.ComboBox cmbEncryptionMethod;
        public System.Windows.Forms.Panel pnlBackuptype;
        internal System.Windows.Forms.Button btnAdvancedOptions;
        internal System.Windows.Forms.Label lblKLVersioning;
        private System.Windows.Forms.TextBox txtKLVersioning;
        internal System.Windows.Forms.Label lblBackupWindow;
        internal System.Windows.Forms.ComboBox cmbBackupWindow;
        internal System.Windows.Forms.Button btnDndsettings;
        private System.Windows.Forms.GroupBox gbChunk;
        private System.Windows.Forms.Panel pnlChunk;
        private System.Windows.Forms.TextBox txtChunkThreshold;
        private System.Windows.Forms.CheckBox cbSplit;
        internal System.Windows.Forms.Label lblChunkThresholdSize;
        private System.Windows.Forms.TextBox txtChkSize;
        internal System.Windows.Forms.Label lblChunkSize;
        internal System.Windows.Forms.Button btnCloud;
        /// <summary>
        /// Values are literals except at the end, where gbScheduleOptions, its buttons and
        /// pnlScheduleOptions are computed from Location and Size values assigned earlier in this
        /// same call. Moving those source assignments below their readers would change the result.
        /// </summary>
        private void Schedule_Points_Sizes_German()
        {
            // The border lines below are matched to this size. x = 699 is one less than the 700
            // width and y = 408 one less than the 409 height, so the lines fall on the last pixel
            // column and row of the form if it has no window border.
            this.Size = new System.Drawing.Size(700, 409);
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            // The top panel is 699 wide, so it stops at x = 699, where lineR runs. The close link
            // at x = 678 sits 21 px in from that edge.
            this.pnltopPanel.Size = new System.Drawing.Size(699, 28);
            this.lbtnClose.Location = new System.Drawing.Point(678, 6);
            // 407 + 1 = 408. lineR and lineL both end on the row where lineB runs, so the side
            // lines meet the bottom line there.
            this.lineR.Y2 = 407 + 1;
            this.lineR.X1 = 699;
            this.lineR.X2 = 699;
            this.lineL.Y2 = 407 + 1;
            this.lineB.Y1 = 407 + 1;
            this.lineB.Y2 = 407 + 1;
            // 699 + 1 = 700. lineB starts one pixel right of lineR's x = 699, at the full form
            // width.
            this.lineB.X1 = 699 + 1;
            // gbChunk sits 4 px below gbBackupPeriod, which ends at 137 + 219 = 356. It is
            // assigned again further down with the same Location and Size, so the later pair
            // leaves this placement unchanged.
            this.gbChunk.Location = new System.Drawing.Point(7, 360);
            this.gbChunk.Size = new System.Drawing.Size(687, 56);
            // The chunk row runs left to right: cbSplit 9–132, lblChunkThresholdSize 174–297,
            // txtChunkThreshold 325–375, lblChunkSize 397–493, txtChkSize 502–552. The labels sit
            // at y = 11, 2 px lower than the text boxes at y = 9.
            this.txtChkSize.Location = new System.Drawing.Point(502, 9);
            this.txtChkSize.Size = new System.Drawing.Size(50, 20);
            this.lblChunkSize.Location = new System.Drawing.Point(397, 11);
            this.lblChunkSize.Size = new System.Drawing.Size(96, 15);
            this.txtChunkThreshold.Location = new System.Drawing.Point(325, 9);
            this.txtChunkThreshold.Size = new System.Drawing.Size(50, 20);
            this.cbSplit.Location = new System.Drawing.Point(9, 10);
            this.cbSplit.Size = new System.Drawing.Size(123, 19);
            this.lblChunkThresholdSize.Location = new System.Drawing.Point(174, 11);
            this.lblChunkThresholdSize.Size = new System.Drawing.Size(123, 15);
            // chkSuspendBackupSet starts at 319, 9 px right of cmbBackupSet, which ends at 109 +
            // 201 = 310. lblBackupSet spans 12–98 to the left, on the same row.
            this.chkSuspendBackupSet.Location = new System.Drawing.Point(319, 38);
            this.chkSuspendBackupSet.Size = new System.Drawing.Size(82, 19);
            // The two upper groups share y = 61 and height 73. gbBackupTypes spans 6–239 and
            // gbBackupLocations 247–692, leaving an 8 px gap. Both end at 134, 3 px above
            // gbBackupPeriod at 137.
            this.gbBackupTypes.Location = new System.Drawing.Point(6, 61);
            this.gbBackupTypes.Size = new System.Drawing.Size(233, 73);
            // The backup types form a 2 x 2 grid with columns at x 8 and 117 and rows at y 4 and
            // 27. Incremental and Full are on the top row, Differential and rbDrateRel below them.
            this.rbDrateRel.Location = new System.Drawing.Point(117, 27);
            this.rbDrateRel.Size = new System.Drawing.Size(97, 19);
            this.rbFull.Location = new System.Drawing.Point(117, 4);
            this.rbFull.Size = new System.Drawing.Size(45, 19);
            this.rbDifferential.Location = new System.Drawing.Point(8, 27);
            this.rbDifferential.Size = new System.Drawing.Size(87, 19);
            this.rbIncremental.Location = new System.Drawing.Point(8, 4);
            this.rbIncremental.Size = new System.Drawing.Size(92, 19);
            this.lblHeader.Location = new System.Drawing.Point(3, 5);
            this.lblHeader.Size = new System.Drawing.Size(188, 19);
            this.lblBackupSet.Location = new System.Drawing.Point(12, 38);
            this.lblBackupSet.Size = new System.Drawing.Size(86, 15);
            this.cmbEncryptionMethod.Location = new System.Drawing.Point(338, 639);
            this.cmbEncryptionMethod.Size = new System.Drawing.Size(99, 21);
            this.cmbBackupSet.Location = new System.Drawing.Point(109, 36);
            this.cmbBackupSet.Size = new System.Drawing.Size(201, 21);
            // btnCancel ends at 609 + 84 = 693. btnApply, placed further down at (483, 33) and 118
            // wide, ends at 601, leaving 8 px between the two buttons on the same row.
            this.btnCancel.Location = new System.Drawing.Point(609, 33);
            this.btnCancel.Size = new System.Drawing.Size(84, 28);
            this.gbBackupLocations.Location = new System.Drawing.Point(247, 61);
            this.gbBackupLocations.Size = new System.Drawing.Size(445, 73);
            // btnCloud's 138 px width at x = 4 spans roughly the chkServer and chkLocal columns
            // above it. It ends at 23 + 26 = 49, inside the 52-tall pnlBackupLocations. The check
            // boxes sit 20 px apart: chkServer 6–68, chkLocal 88–142, chkC2D 162–336, chkCloud
            // 356–416.
            this.btnCloud.Location = new System.Drawing.Point(4, 23);
            this.btnCloud.Size = new System.Drawing.Size(138, 26);
            this.chkLocal.Location = new System.Drawing.Point(88, 4);
            this.chkLocal.Size = new System.Drawing.Size(54, 19);
            this.chkC2D.Location = new System.Drawing.Point(162, 4);
            this.chkC2D.Size = new System.Drawing.Size(174, 19);
            this.chkCloud.Location = new System.Drawing.Point(356, 4);
            this.chkCloud.Size = new System.Drawing.Size(60, 19);
            this.chkServer.Location = new System.Drawing.Point(6, 4);
            this.chkServer.Size = new System.Drawing.Size(62, 19);
            // y = 482 lies below the 409 px form height set at the top of this method. The same
            // holds for gbDrateRelOptions at 421 and gbFullImageBackupSetings at 423.
            this.gbProperties.Location = new System.Drawing.Point(7, 482);
            this.gbProperties.Size = new System.Drawing.Size(687, 168);
            // Every label in the right column ends at x = 563 (461 + 102, 478 + 85, 498 + 65, 437
            // + 126, 483 + 80), and its input starts at 570, or 571 for txtSesionQuota. Rows step
            // by 27: the inputs sit at y 6, 33, 60, 87 and 114, and the labels 3 px lower.
            this.lblKLVersioning.Location = new System.Drawing.Point(461, 90);
            this.lblKLVersioning.Size = new System.Drawing.Size(102, 15);
            this.txtKLVersioning.Location = new System.Drawing.Point(570, 87);
            this.txtKLVersioning.Size = new System.Drawing.Size(99, 23);
            // The left column check boxes use the same 27 px step at x = 7: chkKLVofFilesOnline at
            // 8, chkPurgeIfDeleted at 35, chkPurgeFilesolderthan at 62, chkNoEncryption at 89.
            // lblNumberOfBackupSetstoKeepOnline continues the step at 117.
            this.chkNoEncryption.Location = new System.Drawing.Point(7, 89);
            this.chkNoEncryption.Size = new System.Drawing.Size(145, 19);
            this.txtSessionQuota.Location = new System.Drawing.Point(570, 60);
            this.txtSessionQuota.Size = new System.Drawing.Size(82, 23);
            this.txtNoOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(230, 115);
            this.txtNoOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(52, 23);
            // lblDays begins 6 px right of txtPurgeDays, which ends at 189 + 52 = 241. The text
            // box itself starts 9 px after chkPurgeFilesolderthan, which ends at 7 + 173 = 180.
            this.lblDays.Location = new System.Drawing.Point(247, 63);
            this.lblDays.Size = new System.Drawing.Size(31, 15);
            this.txtPurgeDays.Location = new System.Drawing.Point(189, 60);
            this.txtPurgeDays.Size = new System.Drawing.Size(52, 23);
            this.chkPurgeFilesolderthan.Location = new System.Drawing.Point(7, 62);
            this.chkPurgeFilesolderthan.Size = new System.Drawing.Size(173, 19);
            this.cmbpurge.Location = new System.Drawing.Point(570, 114);
            this.cmbpurge.Size = new System.Drawing.Size(99, 23);
            this.lblSessionQuota.Location = new System.Drawing.Point(478, 63);
            this.lblSessionQuota.Size = new System.Drawing.Size(85, 15);
            this.lblPurge.Location = new System.Drawing.Point(498, 117);
            this.lblPurge.Size = new System.Drawing.Size(65, 15);
            this.lblCompressionLevel.Location = new System.Drawing.Point(437, 36);
            this.lblCompressionLevel.Size = new System.Drawing.Size(126, 15);
            this.lblFileSelection.Location = new System.Drawing.Point(483, 9);
            this.lblFileSelection.Size = new System.Drawing.Size(80, 15);
            this.lblNumberOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(4, 117);
            this.lblNumberOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(220, 15);
            this.cmbCompressionLevel.Location = new System.Drawing.Point(570, 33);
            this.cmbCompressionLevel.Size = new System.Drawing.Size(99, 23);
            this.cmbFileSelection.Location = new System.Drawing.Point(570, 6);
            this.cmbFileSelection.Size = new System.Drawing.Size(99, 23);
            this.chkPurgeIfDeleted.Location = new System.Drawing.Point(7, 35);
            this.chkPurgeIfDeleted.Size = new System.Drawing.Size(210, 19);
            this.chkKLVofFilesOnline.Location = new System.Drawing.Point(7, 8);
            this.chkKLVofFilesOnline.Size = new System.Drawing.Size(278, 19);
            this.btnApply.Location = new System.Drawing.Point(483, 33);
            this.btnApply.Size = new System.Drawing.Size(118, 28);
            // gbBackupPeriod spans y 137–356. Its inner pnlBackupPeriod, set further down at (6,
            // 23) and 194 tall, ends at 217 in group coordinates, 2 px short of the group's 219.
            this.gbBackupPeriod.Location = new System.Drawing.Point(6, 137);
            this.gbBackupPeriod.Size = new System.Drawing.Size(687, 219);
            this.lblTip.Location = new System.Drawing.Point(107, 10);
            this.lblTip.Size = new System.Drawing.Size(165, 19);
            // The right block of the period area has labels at x = 400 and combos at x = 513. The
            // combo rows step by 25: start time 2, attempt window 27, backup window 52. The labels
            // sit 3–4 px lower, at 6, 30 and 55.
            this.lblBackupWindow.Location = new System.Drawing.Point(400, 55);
            this.lblBackupWindow.Size = new System.Drawing.Size(91, 15);
            this.cmbBackupWindow.Location = new System.Drawing.Point(513, 52);
            this.cmbBackupWindow.Size = new System.Drawing.Size(99, 23);
            // Date and action take the bottom-left rows. lblDate at y = 149 sits beside dtpDate at
            // x = 62, and lblAction at y = 169 beside cmbNETReadyAction, which spans 54–265.
            this.dtpDate.Location = new System.Drawing.Point(62, 146);
            this.dtpDate.Size = new System.Drawing.Size(99, 23);
            this.lblAction.Location = new System.Drawing.Point(6, 169);
            this.lblAction.Size = new System.Drawing.Size(43, 15);
            this.cmbNETReadyAction.Location = new System.Drawing.Point(54, 166);
            this.cmbNETReadyAction.Size = new System.Drawing.Size(211, 23);
            this.lblDate.Location = new System.Drawing.Point(6, 149);
            this.lblDate.Size = new System.Drawing.Size(49, 15);
            this.lblAttemptWindow.Location = new System.Drawing.Point(400, 30);
            this.lblAttemptWindow.Size = new System.Drawing.Size(95, 15);
            // Overwritten further down by (398, cmbAttemptWindow.Location.Y + 2) and 284 x 217, so
            // this placement has no lasting effect. The same holds for btnAdvancedOptions and
            // btnOptions just below.
            this.gbScheduleOptions.Location = new System.Drawing.Point(393, 78);
            this.gbScheduleOptions.Size = new System.Drawing.Size(284, 117);
            this.btnAdvancedOptions.Location = new System.Drawing.Point(87, 68);
            this.btnAdvancedOptions.Size = new System.Drawing.Size(147, 28);
            this.lblTaskStatus.Location = new System.Drawing.Point(12, 175);
            this.lblTaskStatus.Size = new System.Drawing.Size(10, 13);
            this.cmbServer.Location = new System.Drawing.Point(223, 9);
            this.cmbServer.Size = new System.Drawing.Size(25, 21);
            this.btnOptions.Location = new System.Drawing.Point(3, 68);
            this.btnOptions.Size = new System.Drawing.Size(76, 28);
            // The three option check boxes stack at x = 3 in 21 px steps: y 5, 26 and 47. The
            // later recomputation of btnOptions reads chkBackupandShutDown's y = 26, so that
            // assignment must stay ahead of it.
            this.chkUseWindowsTaskScheduler.Location = new System.Drawing.Point(3, 47);
            this.chkUseWindowsTaskScheduler.Size = new System.Drawing.Size(224, 19);
            this.chkBackupandShutDown.Location = new System.Drawing.Point(3, 26);
            this.chkBackupandShutDown.Size = new System.Drawing.Size(142, 19);
            this.chkBackupandLogoff.Location = new System.Drawing.Point(3, 5);
            this.chkBackupandLogoff.Size = new System.Drawing.Size(150, 19);
            this.lblStartTime.Location = new System.Drawing.Point(400, 6);
            this.lblStartTime.Size = new System.Drawing.Size(54, 15);
            // The weekday column sits at x = 227. It steps by 23 from Sunday at 5 to Wednesday at
            // 74, then by 25 to Thursday at 99, and by 23 again to Friday 122 and Saturday 145.
            // Its rows from Thursday on therefore sit 2 px below the ordinal column's Fourth (97)
            // and Fifth (120).
            this.chkSaturday.Location = new System.Drawing.Point(227, 145);
            this.chkSaturday.Size = new System.Drawing.Size(71, 19);
            this.cmbStartTime.Location = new System.Drawing.Point(513, 2);
            this.cmbStartTime.Size = new System.Drawing.Size(99, 23);
            this.chkThursday.Location = new System.Drawing.Point(227, 99);
            this.chkThursday.Size = new System.Drawing.Size(89, 19);
            this.chkFriday.Location = new System.Drawing.Point(227, 122);
            this.chkFriday.Size = new System.Drawing.Size(64, 19);
            this.chkWednesday.Location = new System.Drawing.Point(227, 74);
            this.chkWednesday.Size = new System.Drawing.Size(78, 19);
            this.chkTuesday.Location = new System.Drawing.Point(227, 51);
            this.chkTuesday.Size = new System.Drawing.Size(73, 19);
            this.chkMonday.Location = new System.Drawing.Point(227, 28);
            this.chkMonday.Size = new System.Drawing.Size(68, 19);
            this.cmbAttemptWindow.Location = new System.Drawing.Point(513, 27);
            this.cmbAttemptWindow.Size = new System.Drawing.Size(99, 23);
            this.chkSunday.Location = new System.Drawing.Point(227, 5);
            this.chkSunday.Size = new System.Drawing.Size(70, 19);
            // The ordinal column sits at x = 127 in even 23 px steps: Every 5, First 28, Second
            // 51, Third 74, Fourth 97, Fifth 120.
            this.chkFourth.Location = new System.Drawing.Point(127, 97);
            this.chkFourth.Size = new System.Drawing.Size(61, 19);
            this.chkFifth.Location = new System.Drawing.Point(127, 120);
            this.chkFifth.Size = new System.Drawing.Size(61, 19);
            this.chkThird.Location = new System.Drawing.Point(127, 74);
            this.chkThird.Size = new System.Drawing.Size(58, 19);
            this.chkSecond.Location = new System.Drawing.Point(127, 51);
            this.chkSecond.Size = new System.Drawing.Size(64, 19);
            this.ChkFirst.Location = new System.Drawing.Point(127, 28);
            this.ChkFirst.Size = new System.Drawing.Size(61, 19);
            this.chkEvery.Location = new System.Drawing.Point(127, 5);
            this.chkEvery.Size = new System.Drawing.Size(58, 19);
            // The schedule kinds stack at x = 7 in 23 px steps: Daily 6, Weekly 29, Monthly 52,
            // OnceOnly 75, Ondemand 98, NetReady 121. The date row follows at 146.
            this.rbOndemand.Location = new System.Drawing.Point(7, 98);
            this.rbOndemand.Size = new System.Drawing.Size(102, 19);
            this.rbOnceOnly.Location = new System.Drawing.Point(7, 75);
            this.rbOnceOnly.Size = new System.Drawing.Size(86, 19);
            this.rbNetReady.Location = new System.Drawing.Point(7, 121);
            this.rbNetReady.Size = new System.Drawing.Size(83, 19);
            this.rbMonthly.Location = new System.Drawing.Point(7, 52);
            this.rbMonthly.Size = new System.Drawing.Size(79, 19);
            this.rbWeekly.Location = new System.Drawing.Point(7, 29);
            this.rbWeekly.Size = new System.Drawing.Size(92, 19);
            this.rbDaily.Location = new System.Drawing.Point(7, 6);
            this.rbDaily.Size = new System.Drawing.Size(60, 19);
            // This row runs chkRollForwardThreshold 9–110, at 34 px tall nearly twice the usual
            // 19, then txtRollFwd 125–194, lblThresholdSize 246–344, cmbThresholdSize 349–405,
            // chkDifferentialMode 482–611 and txtTempPatch 620–662.
            this.gbDrateRelOptions.Location = new System.Drawing.Point(7, 421);
            this.gbDrateRelOptions.Size = new System.Drawing.Size(687, 56);
            this.txtTempPatch.Location = new System.Drawing.Point(620, 9);
            this.txtTempPatch.Size = new System.Drawing.Size(42, 23);
            this.txtRollFwd.Location = new System.Drawing.Point(125, 8);
            this.txtRollFwd.Size = new System.Drawing.Size(69, 23);
            this.chkRollForwardThreshold.Location = new System.Drawing.Point(9, 1);
            this.chkRollForwardThreshold.Size = new System.Drawing.Size(101, 34);
            this.chkDifferentialMode.Location = new System.Drawing.Point(482, 9);
            this.chkDifferentialMode.Size = new System.Drawing.Size(129, 19);
            this.cmbThresholdSize.Location = new System.Drawing.Point(349, 8);
            this.cmbThresholdSize.Size = new System.Drawing.Size(56, 23);
            this.lblThresholdSize.Location = new System.Drawing.Point(246, 11);
            this.lblThresholdSize.Size = new System.Drawing.Size(98, 15);
            // This is placed at almost the same spot and size as gbDrateRelOptions (7, 421, 687 x
            // 56).
            this.gbFullImageBackupSetings.Location = new System.Drawing.Point(7, 423);
            this.gbFullImageBackupSetings.Size = new System.Drawing.Size(687, 56);
            // The image row runs chkSkipFreeSpace 10–163, chkVolumelockonbackup 195–363 and
            // btnImageBackupLocation 395–564. The button at y = 2 is 28 tall and ends at 30,
            // inside the 32-tall pnlFullImageBackupSettings.
            this.btnImageBackupLocation.Location = new System.Drawing.Point(395, 2);
            this.btnImageBackupLocation.Size = new System.Drawing.Size(169, 28);
            this.chkVolumelockonbackup.Location = new System.Drawing.Point(195, 7);
            this.chkVolumelockonbackup.Size = new System.Drawing.Size(168, 19);
            this.chkSkipFreeSpace.Location = new System.Drawing.Point(10, 7);
            this.chkSkipFreeSpace.Size = new System.Drawing.Size(153, 19);
            // pnlChunk's 674 x 37 at (6, 15) fits inside gbChunk's 687 x 56 with 7 px spare on the
            // right and 4 below.
            this.pnlChunk.Location = new System.Drawing.Point(6, 15);
            this.pnlChunk.Size = new System.Drawing.Size(674, 37);
            this.gbChunk.Location = new System.Drawing.Point(7, 360);
            this.gbChunk.Size = new System.Drawing.Size(687, 56);
            this.txtSesionQuotaNuberofBackupsetstokeepOnline.Location = new System.Drawing.Point(230, 115);
            this.txtSesionQuotaNuberofBackupsetstokeepOnline.Size = new System.Drawing.Size(70, 23);
            this.txtSesionQuota.Location = new System.Drawing.Point(571, 60);
            this.txtSesionQuota.Size = new System.Drawing.Size(99, 23);
            this.txtRollFwdThreshold.Location = new System.Drawing.Point(125, 8);
            this.txtRollFwdThreshold.Size = new System.Drawing.Size(87, 23);
            // Each inner panel is inset a few pixels into its group box. For example,
            // pnlBackuptype ends at 8 + 220 = 228 inside a 233-wide group, and pnlProperties at 16
            // + 143 = 159 inside a 168-tall one. These are literals, so their order relative to
            // the children above does not matter.
            this.pnlBackupPeriod.Location = new System.Drawing.Point(6, 23);
            this.pnlBackupPeriod.Size = new System.Drawing.Size(680, 194);
            this.pnlBackuptype.Location = new System.Drawing.Point(8, 15);
            this.pnlBackuptype.Size = new System.Drawing.Size(220, 51);
            this.pnlBackupLocations.Location = new System.Drawing.Point(4, 16);
            this.pnlBackupLocations.Size = new System.Drawing.Size(436, 52);
            this.pnlDrateRelOptions.Location = new System.Drawing.Point(6, 15);
            this.pnlDrateRelOptions.Size = new System.Drawing.Size(676, 37);
            this.pnlFullImageBackupSettings.Location = new System.Drawing.Point(6, 14);
            this.pnlFullImageBackupSettings.Size = new System.Drawing.Size(676, 32);
            this.pnlProperties.Location = new System.Drawing.Point(7, 16);
            this.pnlProperties.Size = new System.Drawing.Size(673, 143);
            // This replaces the earlier (393, 78), 284 x 117 placement. cmbAttemptWindow was set
            // to y = 27 above, so the group lands at (398, 29) and now reaches 29 + 217 = 246.
            // Because the value is read here, the combo's assignment must come first.
            this.gbScheduleOptions.Location = new System.Drawing.Point(398, cmbAttemptWindow.Location.Y + 2);
            this.gbScheduleOptions.Size = new System.Drawing.Size(284, 217);
            // chkBackupandShutDown sits at y = 26, so btnOptions moves from its earlier y = 68 to
            // 26 + 22 = 48.
            this.btnOptions.Location = new System.Drawing.Point(3, chkBackupandShutDown.Location.Y + 22);
            this.btnOptions.Size = new System.Drawing.Size(76, 28);
            // Each following button sits 34 px below the previous one, its 28 px height plus a 6
            // px gap: btnDndsettings at 48 + 34 = 82. Size is a struct, so this copies btnOptions'
            // 76 x 28, and later changes to btnOptions.Size do not carry over.
            this.btnDndsettings.Location = new System.Drawing.Point(3, btnOptions.Location.Y + 34);
            this.btnDndsettings.Size = this.btnOptions.Size;
            // This replaces the earlier (87, 68), 147 x 28 placement. The button lands at 82 + 34
            // = 116 and ends at 144, inside the 217-tall group.
            this.btnAdvancedOptions.Location = new System.Drawing.Point(3, btnDndsettings.Location.Y + 34);
            this.btnAdvancedOptions.Size = this.btnOptions.Size;
            // The panel size is derived from the group's final size: 284 - 5 = 279 wide by 217 - 5
            // = 212 tall. Placed before the second gbScheduleOptions assignment, it would instead
            // take 279 x 112 from the first, 117-tall size.
            this.pnlScheduleOptions.Location = new System.Drawing.Point(7, 14);
            this.pnlScheduleOptions.Size = new System.Drawing.Size(this.gbScheduleOptions.Width - 5, this.gbScheduleOptions.Height - 5);
        }
    }
}
