/*
 * Lays out the schedule form for the English (US) text lengths by giving every control a fixed
 * position and size in pixels. A single method does all of this, with no branching. Most values
 * are constants, so it has no inputs and reads no state. A few values near the end are worked out
 * from positions set earlier in the same method. Because of that, the order of its statements
 * matters: a derived line must come after the lines it reads, and a later assignment replaces any
 * earlier one to the same control.
 */
namespace rClient
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class frmSchedule : Form
    {
        /// <summary>
        /// Each Location is relative to the control's parent container, not to the form, so equal
        /// numbers on different controls do not mean they line up on screen. Calling this more than
        /// once gives the same layout, because every value it reads from another control is also
        /// set by this method first.
        /// </summary>
        private void Schedule_Points_Sizes_EnglishUS( )
        {
            // The top panel below is given the same 560 width, so it spans the whole form.
            this.Size = new System.Drawing.Size(560, 597);
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            this.pnltopPanel.Size = new System.Drawing.Size(560, 28);
            this.lbtnClose.Location = new System.Drawing.Point(539, 6);
            // lineR sits at x 559, one pixel inside the 560-wide form. lineL and lineR both end at
            // y 421, and lineB is drawn at y 420, so the three lines meet at their corners.
            this.lineR.Y2 = 421;
            this.lineR.X1 = 559;
            this.lineR.X2 = 559;
            this.lineL.Y2 = 421;
            this.lineB.Y1 = 420;
            this.lineB.Y2 = 420;
            this.lineB.X1 = 562;
            // The group boxes stack downward with small gaps. gbBackupPeriod runs from y 140 to
            // 140 + 219 = 359, so gbChunk starts at 360 and ends at 416. The options box at 421
            // ends at 477, and gbProperties starts at 482.
            this.gbChunk.Location = new System.Drawing.Point(6, 360);
            this.gbChunk.Size = new System.Drawing.Size(547, 56);
            // The chunk controls sit in one row, left to right: cbSplit at 9,
            // lblChunkThresholdSize at 122, txtChunkThreshold at 263, lblChunkSize at 330,
            // txtChkSize at 445. Labels are placed 2 pixels lower than the 20-high text boxes so
            // their text lines up.
            this.txtChkSize.Location = new System.Drawing.Point(445, 9);
            this.txtChkSize.Size = new System.Drawing.Size(50, 20);
            this.lblChunkSize.Location = new System.Drawing.Point(330, 11);
            this.lblChunkSize.Size = new System.Drawing.Size(94, 15);
            this.txtChunkThreshold.Location = new System.Drawing.Point(263, 9);
            this.txtChunkThreshold.Size = new System.Drawing.Size(50, 20);
            this.cbSplit.Location = new System.Drawing.Point(9, 10);
            this.cbSplit.Size = new System.Drawing.Size(102, 19);
            this.lblChunkThresholdSize.Location = new System.Drawing.Point(122, 11);
            this.lblChunkThresholdSize.Size = new System.Drawing.Size(114, 15);
            this.cmbEncryptionMethod.Location = new System.Drawing.Point(338, 581);
            this.cmbEncryptionMethod.Size = new System.Drawing.Size(99, 21);
            this.gbProperties.Location = new System.Drawing.Point(8, 482);
            this.gbProperties.Size = new System.Drawing.Size(545, 168);
            // The labels in the properties right column all end at x 422. For example, 339 + 83,
            // 338 + 84, 383 + 39, 312 + 110 and 343 + 79 all give 422. Their inputs start at x
            // 429, which leaves a 7-pixel gap. Resizing one of these labels without moving it
            // breaks that right edge.
            this.lblKLVersioning.Location = new System.Drawing.Point(339, 90);
            this.lblKLVersioning.Size = new System.Drawing.Size(83, 15);
            this.txtKLVersioning.Location = new System.Drawing.Point(429, 87);
            this.txtKLVersioning.Size = new System.Drawing.Size(99, 23);
            this.chkNoEncryption.Location = new System.Drawing.Point(7, 89);
            this.chkNoEncryption.Size = new System.Drawing.Size(103, 19);
            this.txtSessionQuota.Location = new System.Drawing.Point(429, 60);
            this.txtSessionQuota.Size = new System.Drawing.Size(82, 23);
            this.txtSesionQuota.Location = new System.Drawing.Point(430, 60);
            this.txtSesionQuota.Size = new System.Drawing.Size(99, 23);
            this.txtNoOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(224, 115);
            this.txtNoOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(52, 23);
            // Labels sit 3 pixels below the 23-high input on the same row. Here lblDays is at y 63
            // next to txtPurgeDays at y 60, with txtPurgeDays ending at 214 and lblDays starting
            // at 220.
            this.lblDays.Location = new System.Drawing.Point(220, 63);
            this.lblDays.Size = new System.Drawing.Size(32, 15);
            this.txtPurgeDays.Location = new System.Drawing.Point(162, 60);
            this.txtPurgeDays.Size = new System.Drawing.Size(52, 23);
            this.chkPurgeFilesolderthan.Location = new System.Drawing.Point(7, 62);
            this.chkPurgeFilesolderthan.Size = new System.Drawing.Size(149, 19);
            this.cmbpurge.Location = new System.Drawing.Point(429, 114);
            this.cmbpurge.Size = new System.Drawing.Size(99, 23);
            this.lblSessionQuota.Location = new System.Drawing.Point(338, 63);
            this.lblSessionQuota.Size = new System.Drawing.Size(84, 15);
            this.lblPurge.Location = new System.Drawing.Point(383, 117);
            this.lblPurge.Size = new System.Drawing.Size(39, 15);
            this.lblCompressionLevel.Location = new System.Drawing.Point(312, 36);
            this.lblCompressionLevel.Size = new System.Drawing.Size(110, 15);
            this.lblFileSelection.Location = new System.Drawing.Point(343, 9);
            this.lblFileSelection.Size = new System.Drawing.Size(79, 15);
            this.lblNumberOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(4, 117);
            this.lblNumberOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(215, 15);
            this.cmbCompressionLevel.Location = new System.Drawing.Point(429, 33);
            this.cmbCompressionLevel.Size = new System.Drawing.Size(99, 23);
            this.cmbFileSelection.Location = new System.Drawing.Point(429, 6);
            this.cmbFileSelection.Size = new System.Drawing.Size(99, 23);
            this.chkPurgeIfDeleted.Location = new System.Drawing.Point(7, 35);
            this.chkPurgeIfDeleted.Size = new System.Drawing.Size(181, 19);
            this.chkKLVofFilesOnline.Location = new System.Drawing.Point(7, 8);
            this.chkKLVofFilesOnline.Size = new System.Drawing.Size(220, 19);
            // btnApply ends at 409 + 75 = 484 and btnCancel starts at 490, so the two buttons are
            // 6 pixels apart on the same row.
            this.btnCancel.Location = new System.Drawing.Point(490, 32);
            this.btnCancel.Size = new System.Drawing.Size(63, 28);
            this.btnApply.Location = new System.Drawing.Point(409, 32);
            this.btnApply.Size = new System.Drawing.Size(75, 28);
            this.gbBackupPeriod.Location = new System.Drawing.Point(6, 140);
            this.gbBackupPeriod.Size = new System.Drawing.Size(547, 219);
            this.lblTip.Location = new System.Drawing.Point(107, 10);
            this.lblTip.Size = new System.Drawing.Size(134, 19);
            // The schedule settings on the right share one column: lblStartTime, lblAttemptWindow
            // and lblBackupWindow at x 287, with their combo boxes at x 398 and y 2, 27 and 52.
            this.lblBackupWindow.Location = new System.Drawing.Point(287, 55);
            this.lblBackupWindow.Size = new System.Drawing.Size(94, 15);
            this.cmbBackupWindow.Location = new System.Drawing.Point(398, 52);
            this.cmbBackupWindow.Size = new System.Drawing.Size(99, 23);
            this.dtpDate.Location = new System.Drawing.Point(49, 146);
            this.dtpDate.Size = new System.Drawing.Size(99, 23);
            this.lblAction.Location = new System.Drawing.Point(6, 169);
            this.lblAction.Size = new System.Drawing.Size(42, 15);
            this.cmbNETReadyAction.Location = new System.Drawing.Point(54, 166);
            this.cmbNETReadyAction.Size = new System.Drawing.Size(211, 23);
            this.lblDate.Location = new System.Drawing.Point(6, 149);
            this.lblDate.Size = new System.Drawing.Size(34, 15);
            this.lblAttemptWindow.Location = new System.Drawing.Point(287, 30);
            this.lblAttemptWindow.Size = new System.Drawing.Size(103, 15);
            // This position and size for gbScheduleOptions, and the values for btnAdvancedOptions
            // and btnOptions just below, are replaced near the end of the method. The later
            // assignments are the ones that take effect.
            this.gbScheduleOptions.Location = new System.Drawing.Point(281, 78);
            this.gbScheduleOptions.Size = new System.Drawing.Size(260, 117);
            this.btnAdvancedOptions.Location = new System.Drawing.Point(87, 68);
            this.btnAdvancedOptions.Size = new System.Drawing.Size(120, 28);
            this.lblTaskStatus.Location = new System.Drawing.Point(12, 175);
            this.lblTaskStatus.Size = new System.Drawing.Size(10, 13);
            this.cmbServer.Location = new System.Drawing.Point(176, 9);
            this.cmbServer.Size = new System.Drawing.Size(25, 23);
            this.btnOptions.Location = new System.Drawing.Point(3, 68);
            this.btnOptions.Size = new System.Drawing.Size(76, 28);
            this.chkUseWindowsTaskScheduler.Location = new System.Drawing.Point(3, 47);
            this.chkUseWindowsTaskScheduler.Size = new System.Drawing.Size(182, 19);
            this.chkBackupandShutDown.Location = new System.Drawing.Point(3, 26);
            this.chkBackupandShutDown.Size = new System.Drawing.Size(147, 19);
            this.chkBackupandLogoff.Location = new System.Drawing.Point(3, 5);
            this.chkBackupandLogoff.Size = new System.Drawing.Size(129, 19);
            this.lblStartTime.Location = new System.Drawing.Point(287, 6);
            this.lblStartTime.Size = new System.Drawing.Size(64, 15);
            // The weekday check boxes form a column at x 177, from chkSunday at y 5 down to
            // chkSaturday at y 145, spaced 23 to 25 pixels apart. They are assigned out of order,
            // but the y values give the on-screen order.
            this.chkSaturday.Location = new System.Drawing.Point(177, 145);
            this.chkSaturday.Size = new System.Drawing.Size(74, 19);
            this.cmbStartTime.Location = new System.Drawing.Point(398, 2);
            this.cmbStartTime.Size = new System.Drawing.Size(99, 23);
            this.chkThursday.Location = new System.Drawing.Point(177, 99);
            this.chkThursday.Size = new System.Drawing.Size(75, 19);
            this.chkFriday.Location = new System.Drawing.Point(177, 122);
            this.chkFriday.Size = new System.Drawing.Size(59, 19);
            this.chkWednesday.Location = new System.Drawing.Point(177, 74);
            this.chkWednesday.Size = new System.Drawing.Size(90, 19);
            this.chkTuesday.Location = new System.Drawing.Point(177, 51);
            this.chkTuesday.Size = new System.Drawing.Size(69, 19);
            this.chkMonday.Location = new System.Drawing.Point(177, 28);
            this.chkMonday.Size = new System.Drawing.Size(70, 19);
            this.cmbAttemptWindow.Location = new System.Drawing.Point(398, 27);
            this.cmbAttemptWindow.Size = new System.Drawing.Size(99, 23);
            this.chkSunday.Location = new System.Drawing.Point(177, 5);
            this.chkSunday.Size = new System.Drawing.Size(65, 19);
            // The week-of-month check boxes form a column at x 101, from chkEvery at 5 through
            // ChkFirst, chkSecond, chkThird and chkFourth to chkFifth at 120. Their rows line up
            // with the weekday column only as far as Wednesday; after that they sit 2 pixels
            // higher.
            this.chkFourth.Location = new System.Drawing.Point(101, 97);
            this.chkFourth.Size = new System.Drawing.Size(63, 19);
            this.chkFifth.Location = new System.Drawing.Point(101, 120);
            this.chkFifth.Size = new System.Drawing.Size(50, 19);
            this.chkThird.Location = new System.Drawing.Point(101, 74);
            this.chkThird.Size = new System.Drawing.Size(54, 19);
            this.chkSecond.Location = new System.Drawing.Point(101, 51);
            this.chkSecond.Size = new System.Drawing.Size(65, 19);
            this.ChkFirst.Location = new System.Drawing.Point(101, 28);
            this.ChkFirst.Size = new System.Drawing.Size(50, 19);
            this.chkEvery.Location = new System.Drawing.Point(101, 5);
            this.chkEvery.Size = new System.Drawing.Size(56, 19);
            // The period radio buttons form a column at x 7, spaced 23 pixels apart from y 6:
            // rbDaily, rbWeekly, rbMonthly, rbOnceOnly, rbOndemand, then rbNetReady at 121.
            this.rbOndemand.Location = new System.Drawing.Point(7, 98);
            this.rbOndemand.Size = new System.Drawing.Size(90, 19);
            this.rbOnceOnly.Location = new System.Drawing.Point(7, 75);
            this.rbOnceOnly.Size = new System.Drawing.Size(81, 19);
            this.rbNetReady.Location = new System.Drawing.Point(7, 121);
            this.rbNetReady.Size = new System.Drawing.Size(82, 19);
            this.rbMonthly.Location = new System.Drawing.Point(7, 52);
            this.rbMonthly.Size = new System.Drawing.Size(71, 19);
            this.rbWeekly.Location = new System.Drawing.Point(7, 29);
            this.rbWeekly.Size = new System.Drawing.Size(66, 19);
            this.rbDaily.Location = new System.Drawing.Point(7, 6);
            this.rbDaily.Size = new System.Drawing.Size(51, 19);
            // gbBackupTypes spans x 6 to 248 and gbBackupLocations starts at 257, so the two group
            // boxes sit side by side at y 64 with a 9-pixel gap.
            this.gbBackupLocations.Location = new System.Drawing.Point(257, 64);
            this.gbBackupLocations.Size = new System.Drawing.Size(294, 73);
            this.btnCloud.Location = new System.Drawing.Point(5, 21);
            this.btnCloud.Size = new System.Drawing.Size(97, 28);
            // The location check boxes sit in one row at y 4, left to right: chkServer at 6,
            // chkLocal at 77, chkC2D at 139, chkCloud at 233.
            this.chkLocal.Location = new System.Drawing.Point(77, 4);
            this.chkLocal.Size = new System.Drawing.Size(53, 19);
            this.chkC2D.Location = new System.Drawing.Point(139, 4);
            this.chkC2D.Size = new System.Drawing.Size(93, 19);
            this.chkCloud.Location = new System.Drawing.Point(233, 4);
            this.chkCloud.Size = new System.Drawing.Size(57, 19);
            this.chkServer.Location = new System.Drawing.Point(6, 4);
            this.chkServer.Size = new System.Drawing.Size(62, 19);
            this.gbBackupTypes.Location = new System.Drawing.Point(6, 64);
            this.gbBackupTypes.Size = new System.Drawing.Size(242, 73);
            this.rbDrateRel.Location = new System.Drawing.Point(130, 27);
            this.rbDrateRel.Size = new System.Drawing.Size(78, 19);
            this.rbFull.Location = new System.Drawing.Point(130, 4);
            this.rbFull.Size = new System.Drawing.Size(44, 19);
            this.rbDifferential.Location = new System.Drawing.Point(5, 27);
            this.rbDifferential.Size = new System.Drawing.Size(87, 19);
            this.rbIncremental.Location = new System.Drawing.Point(5, 4);
            this.rbIncremental.Size = new System.Drawing.Size(91, 19);
            this.chkSuspendBackupSet.Location = new System.Drawing.Point(294, 38);
            this.chkSuspendBackupSet.Size = new System.Drawing.Size(72, 19);
            this.cmbBackupSet.Location = new System.Drawing.Point(84, 36);
            this.cmbBackupSet.Size = new System.Drawing.Size(201, 21);
            this.lblBackupSet.Location = new System.Drawing.Point(12, 38);
            this.lblBackupSet.Size = new System.Drawing.Size(66, 15);
            this.lblHeader.Location = new System.Drawing.Point(3, 5);
            this.lblHeader.Size = new System.Drawing.Size(188, 19);
            // gbDrateRelOptions and gbFullImageBackupSetings are given exactly the same bounds, so
            // they cover the same area between gbChunk and gbProperties. Nothing in this method
            // chooses between them.
            this.gbDrateRelOptions.Location = new System.Drawing.Point(6, 421);
            this.gbDrateRelOptions.Size = new System.Drawing.Size(547, 56);
            this.txtTempPatch.Location = new System.Drawing.Point(477, 9);
            this.txtTempPatch.Size = new System.Drawing.Size(42, 23);
            this.txtRollFwd.Location = new System.Drawing.Point(106, 8);
            this.txtRollFwd.Size = new System.Drawing.Size(69, 23);
            this.chkRollForwardThreshold.Location = new System.Drawing.Point(9, 1);
            this.chkRollForwardThreshold.Size = new System.Drawing.Size(101, 34);
            this.chkDifferentialMode.Location = new System.Drawing.Point(349, 9);
            this.chkDifferentialMode.Size = new System.Drawing.Size(123, 19);
            this.cmbThresholdSize.Location = new System.Drawing.Point(285, 8);
            this.cmbThresholdSize.Size = new System.Drawing.Size(56, 23);
            this.lblThresholdSize.Location = new System.Drawing.Point(197, 11);
            this.lblThresholdSize.Size = new System.Drawing.Size(82, 15);
            this.gbFullImageBackupSetings.Location = new System.Drawing.Point(6, 421);
            this.gbFullImageBackupSetings.Size = new System.Drawing.Size(547, 56);
            this.btnImageBackupLocation.Location = new System.Drawing.Point(281, 5);
            this.btnImageBackupLocation.Size = new System.Drawing.Size(142, 28);
            this.chkVolumelockonbackup.Location = new System.Drawing.Point(130, 10);
            this.chkVolumelockonbackup.Size = new System.Drawing.Size(138, 17);
            this.chkSkipFreeSpace.Location = new System.Drawing.Point(11, 10);
            this.chkSkipFreeSpace.Size = new System.Drawing.Size(100, 17);
            // The inner panels are inset about 4 to 8 pixels from their group boxes. Each panel is
            // a little smaller than its group box so it stays inside the border; for example,
            // pnlProperties is 533 by 143 inside the 545 by 168 gbProperties.
            this.pnlBackuptype.Location = new System.Drawing.Point(8, 15);
            this.pnlBackuptype.Size = new System.Drawing.Size(230, 51);
            this.pnlBackupLocations.Location = new System.Drawing.Point(4, 16);
            this.pnlBackupLocations.Size = new System.Drawing.Size(287, 52);
            this.pnlDrateRelOptions.Location = new System.Drawing.Point(6, 15);
            this.pnlDrateRelOptions.Size = new System.Drawing.Size(536, 37);
            this.pnlFullImageBackupSettings.Location = new System.Drawing.Point(6, 14);
            this.pnlFullImageBackupSettings.Size = new System.Drawing.Size(532, 36);
            this.pnlProperties.Location = new System.Drawing.Point(7, 16);
            this.pnlProperties.Size = new System.Drawing.Size(533, 143);
            // The schedule options box is now placed relative to the attempt-window row: 27 + 2 =
            // y 29. It is also made taller (217 instead of 117) to fit the extra button stacked
            // below. This has to run after cmbAttemptWindow is positioned above.
            this.gbScheduleOptions.Location = new System.Drawing.Point(281, this.cmbAttemptWindow.Location.Y + 2);
            this.gbScheduleOptions.Size = new System.Drawing.Size(260, 217);
            // The buttons are stacked relative to the check box above them. chkBackupandShutDown
            // is at y 26, so btnOptions goes to 26 + 22 = 48, btnDndsettings to 48 + 34 = 82, and
            // btnAdvancedOptions to 82 + 34 = 116. Each step reads the previous control's new
            // position, so these lines must keep this order.
            this.btnOptions.Location = new System.Drawing.Point(3, this.chkBackupandShutDown.Location.Y + 22);
            this.btnOptions.Size = new System.Drawing.Size(76, 28);
            this.btnDndsettings.Location = new System.Drawing.Point(3, this.btnOptions.Location.Y + 34);
            // The two buttons below btnOptions copy its 76 by 28 size, so the three buttons stay
            // the same size when btnOptions changes.
            this.btnDndsettings.Size = btnOptions.Size;
            this.btnAdvancedOptions.Location = new System.Drawing.Point(3, this.btnDndsettings.Location.Y + 34);
            this.btnAdvancedOptions.Size = btnOptions.Size;
            this.pnlScheduleOptions.Location = new System.Drawing.Point(8, 14);
            // The panel is sized from the group box values set just above: 260 - 5 by 217 - 5
            // gives 255 by 212. It must come after the gbScheduleOptions assignments, or it would
            // pick up the earlier 117 height.
            this.pnlScheduleOptions.Size = new System.Drawing.Size(gbScheduleOptions.Width - 5, gbScheduleOptions.Height - 5);
            this.pnlBackupPeriod.Location = new System.Drawing.Point(6, 23);
            this.pnlBackupPeriod.Size = new System.Drawing.Size(539, 193);
        }
    }
}
