/*
 * Fixes the schedule form's outer size and the pixel position and size of each of its controls,
 * overwriting whatever geometry they had before. Almost every value is a literal, taken in the
 * coordinates of whichever container holds that control. The group boxes stack down the form, and
 * each inner panel sits inset inside its group box. Some controls are assigned twice, and the
 * later assignment is the one that takes effect. The last block derives positions from values set
 * earlier in the method, so the order of the statements matters.
 */
using System.Drawing;
using System.Windows.Forms;


namespace rClient
{
    public partial class frmSchedule : System.Windows.Forms.Form
    {
        /// <summary>
        /// Changes only Location, Size and line end points, never visibility or values, and takes
        /// no input, so every call leaves the same layout.
        /// </summary>
        private void Schedule_Points_Sizes_Hungarian()
        {
            // The line end points below use 699 and 408, one less than this 700 x 409 size, so
            // they sit on the last column and row inside it. If the form size changes, those
            // coordinates have to change with it.
            this.Size = new Size(700, 409);
            this.pnltopPanel.Location = new System.Drawing.Point(0, 0);
            this.pnltopPanel.Size = new System.Drawing.Size(699, 28);
            this.lbtnClose.Location = new System.Drawing.Point(678, 6);
            // The lines are positioned through their X1, Y1, X2 and Y2 end points rather than
            // Location and Size. Only the ends that depend on the form size are set here.
            this.lineR.Y2 = 408;
            this.lineR.X1 = 699;
            this.lineR.X2 = 699;
            this.lineL.Y2 = 408;
            this.lineB.Y1 = 408;
            this.lineB.Y2 = 408;
            this.lineB.X1 = 699;

            // gbChunk gets these same values again further down. Both places must be edited
            // together, or the later assignment silently wins.
            this.gbChunk.Location = new System.Drawing.Point(7, 361);
            this.gbChunk.Size = new System.Drawing.Size(687, 56);

            //Spanned Files
            this.txtChkSize.Location = new System.Drawing.Point(554, 9);
            this.txtChkSize.Size = new System.Drawing.Size(50, 20);
            // In the chunk row the controls run left to right: cbSplit at x 9,
            // lblChunkThresholdSize at 191, txtChunkThreshold at 301, lblChunkSize at 399 and
            // txtChkSize at 554. Labels sit at y 11 and text boxes at y 9, which centres a 15-high
            // label beside a 20-high box.
            this.lblChunkSize.Location = new System.Drawing.Point(399, 11);
            this.lblChunkSize.Size = new System.Drawing.Size(103, 15);

            this.txtChunkThreshold.Location = new System.Drawing.Point(301, 9);
            this.txtChunkThreshold.Size = new System.Drawing.Size(50, 20);
            this.cbSplit.Location = new System.Drawing.Point(9, 10);
            this.cbSplit.Size = new System.Drawing.Size(166, 19);
            this.lblChunkThresholdSize.Location = new System.Drawing.Point(191, 11);
            this.lblChunkThresholdSize.Size = new System.Drawing.Size(104, 15);
           

            // 610 + 84 = 694 lines the Cancel button up with the right edge of the 687-wide group
            // boxes that start at x 7. btnApply, at 518 + 84 = 602, leaves an 8 px gap before it.
            this.btnCancel.Location = new System.Drawing.Point(610, 32);
            this.btnCancel.Size = new System.Drawing.Size(84, 28);
            // The box ends at 296 + 398 = 694, the same right edge. gbBackupTypes, at 7 + 281 =
            // 288, leaves an 8 px gap to its left edge.
            this.gbBackupLocations.Location = new System.Drawing.Point(296, 60);
            this.gbBackupLocations.Size = new System.Drawing.Size(398, 73);
            
            //backUp location
            this.btnCloud.Location = new System.Drawing.Point(6, 24);
            this.btnCloud.Size = new System.Drawing.Size(120, 25);
            // The four location check boxes share y 5 and run at x 8, 103, 185 and 308. btnCloud
            // sits below them at y 24.
            this.chkLocal.Location = new System.Drawing.Point(103, 5);
            this.chkLocal.Size = new System.Drawing.Size(53, 19);
            this.chkC2D.Location = new System.Drawing.Point(185, 5);
            this.chkC2D.Size = new System.Drawing.Size(94, 19);
            this.chkCloud.Location = new System.Drawing.Point(308, 5);
            this.chkCloud.Size = new System.Drawing.Size(56, 19);
            this.chkServer.Location = new System.Drawing.Point(8, 5);
            this.chkServer.Size = new System.Drawing.Size(66, 19);

            // The vertical stack of group boxes is gbBackupPeriod 136 + 219 = 355, then gbChunk at
            // 361 + 56 = 417, then the options slot at 423 + 56 = 479, then gbProperties at 482.
            // Moving one box means shifting every box below it.
            this.gbProperties.Location = new System.Drawing.Point(7, 482);
            this.gbProperties.Size = new System.Drawing.Size(687, 168);

            //gbProperties
            //KL Versioning
            this.lblKLVersioning.Location = new System.Drawing.Point(505, 90);
            // The right column keeps labels ending where inputs begin at x 570. For example, 505 +
            // 59, 483 + 81, 515 + 49 and 476 + 88 all give 564, leaving a 6 px gap.
            this.lblKLVersioning.Size = new System.Drawing.Size(59, 15);
            this.txtKLVersioning.Location = new System.Drawing.Point(570, 87);
            this.txtKLVersioning.Size = new System.Drawing.Size(99, 23);

            //No Encryption
            this.chkNoEncryption.Location = new System.Drawing.Point(7, 89);
            this.chkNoEncryption.Size = new System.Drawing.Size(108, 19);

            //Session Quota (GB)
            this.txtSessionQuota.Location = new System.Drawing.Point(570, 60);
            // txtSesionQuota is placed at (571, 60) further down, almost on top of this box.
            // Moving only one of the two leaves the other at the old spot.
            this.txtSessionQuota.Size = new System.Drawing.Size(82,23);

            //No.Of Backupsetstokeeponline      
            this.txtNoOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(225, 115);
            // txtSesionQuotaNuberofBackupsetstokeepOnline is given the same point (225, 115) later
            // on, with width 70 instead of 52.
            this.txtNoOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(52, 23);

            //Purge Files Older than (Days)
            this.lblDays.Location = new System.Drawing.Point(247, 63);
            this.lblDays.Size = new System.Drawing.Size(42, 15);

            // The purge row reads check box 7 to 176, day count 189 to 241, then lblDays 247 to
            // 289, all on y 60 to 63.
            this.txtPurgeDays.Location = new System.Drawing.Point(189, 60);
            this.txtPurgeDays.Size = new System.Drawing.Size(52, 23);

            this.chkPurgeFilesolderthan.Location = new System.Drawing.Point(7, 62);
            this.chkPurgeFilesolderthan.Size = new System.Drawing.Size(169, 19);

            this.cmbpurge.Location = new System.Drawing.Point(570, 114);
            this.cmbpurge.Size = new System.Drawing.Size(99, 23);

            this.lblSessionQuota.Location = new System.Drawing.Point(483, 63);
            this.lblSessionQuota.Size = new System.Drawing.Size(81, 15);

            this.lblPurge.Location = new System.Drawing.Point(515, 117);
            this.lblPurge.Size = new System.Drawing.Size(49, 15);
            this.lblCompressionLevel.Location = new System.Drawing.Point(453, 36);
            this.lblCompressionLevel.Size = new System.Drawing.Size(93, 15);


            this.lblFileSelection.Location = new System.Drawing.Point(476, 9);
            this.lblFileSelection.Size = new System.Drawing.Size(88, 15);
            // The label spans 4 + 207 = 211, so the count box at x 225 starts 14 px after it.
            this.lblNumberOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(4, 117);
            this.lblNumberOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(207, 15);
            this.cmbCompressionLevel.Location = new System.Drawing.Point(570, 33);
            this.cmbCompressionLevel.Size = new System.Drawing.Size(99, 23);
            this.cmbFileSelection.Location = new System.Drawing.Point(570, 6);
            this.cmbFileSelection.Size = new System.Drawing.Size(99, 23);

            this.chkPurgeIfDeleted.Location = new System.Drawing.Point(7, 35);
            this.chkPurgeIfDeleted.Size = new System.Drawing.Size(180, 19);

            this.chkKLVofFilesOnline.Location = new System.Drawing.Point(7, 8);
            this.chkKLVofFilesOnline.Size = new System.Drawing.Size(231, 19);
            // lblBackupSet, cmbBackupSet and chkSuspendBackupSet share a row near y 34 to 36, at x
            // 13, 115 and 325.
            this.lblBackupSet.Location = new System.Drawing.Point(13, 36);
            this.lblBackupSet.Size = new System.Drawing.Size(93, 15);

            //Encryption Method
            this.cmbEncryptionMethod.Location = new System.Drawing.Point(339, 639);
            this.cmbEncryptionMethod.Size = new System.Drawing.Size(99, 21);

            //backUp BackupSet
            this.cmbBackupSet.Location = new System.Drawing.Point(115, 34);
            this.cmbBackupSet.Size = new System.Drawing.Size(201, 21);

            this.gbBackupPeriod.Location = new System.Drawing.Point(7, 136);
            this.gbBackupPeriod.Size = new System.Drawing.Size(687, 219);

            // lblTip sits in the header row at x 107, next to lblHeader at (3, 5).
            this.lblTip.Location = new System.Drawing.Point(107, 10);
            this.lblTip.Size = new System.Drawing.Size(142, 19);

            this.lblBackupWindow.Location = new System.Drawing.Point(354, 55);
            this.lblBackupWindow.Size = new System.Drawing.Size(76, 15);
            this.cmbBackupWindow.Location = new System.Drawing.Point(445, 52);
            this.cmbBackupWindow.Size = new System.Drawing.Size(99, 23);
            // The date row pairs lblDate at x 21 with dtpDate at x 62 on y 146. The action row
            // below pairs lblAction at x 6 with cmbNETReadyAction at x 54.
            this.dtpDate.Location = new System.Drawing.Point(62, 146);
            this.dtpDate.Size = new System.Drawing.Size(99, 23);

            this.lblAction.Location = new System.Drawing.Point(6, 167);
            this.lblAction.Size = new System.Drawing.Size(36, 15);
            this.cmbNETReadyAction.Location = new System.Drawing.Point(54, 166);
            this.cmbNETReadyAction.Size = new System.Drawing.Size(211, 23);

            this.lblDate.Location = new System.Drawing.Point(21, 146);
            this.lblDate.Size = new System.Drawing.Size(35, 15);
            this.lblAttemptWindow.Location = new System.Drawing.Point(354, 30);
            this.lblAttemptWindow.Size = new System.Drawing.Size(79, 15);
            // This location and size, and btnAdvancedOptions and btnOptions just below, are all
            // reassigned in the last block. Only those later values remain after the method
            // returns.
            this.gbScheduleOptions.Location = new System.Drawing.Point(347, 78);
            this.gbScheduleOptions.Size = new System.Drawing.Size(329, 117);
            this.btnAdvancedOptions.Location = new System.Drawing.Point(96, 68);
            this.btnAdvancedOptions.Size = new System.Drawing.Size(159, 28);
            this.lblTaskStatus.Location = new System.Drawing.Point(12, 175);
            this.lblTaskStatus.Size = new System.Drawing.Size(10, 13);
            // cmbServer is 25 wide at x 223, which overlaps the span of lblTip (107 to 249) if
            // both share a container.
            this.cmbServer.Location = new System.Drawing.Point(223, 9);
            this.cmbServer.Size = new System.Drawing.Size(25, 23);
            this.btnOptions.Location = new System.Drawing.Point(3, 68);
            this.btnOptions.Size = new System.Drawing.Size(85, 28);
            this.chkUseWindowsTaskScheduler.Location = new System.Drawing.Point(3, 47);
            this.chkUseWindowsTaskScheduler.Size = new System.Drawing.Size(282, 19);
            this.chkBackupandShutDown.Location = new System.Drawing.Point(3, 26);
            this.chkBackupandShutDown.Size = new System.Drawing.Size(200, 19);
            this.chkBackupandLogoff.Location = new System.Drawing.Point(3, 5);
            this.chkBackupandLogoff.Size = new System.Drawing.Size(214, 19);
            // Start time, attempt window and backup window form a label column at x 354 and a
            // combo column at x 445, on rows 2, 27 and 52.
            this.lblStartTime.Location = new System.Drawing.Point(354, 6);
            this.lblStartTime.Size = new System.Drawing.Size(68, 15);
            // Weekday check boxes form a column at x 227, running from Sunday at y 5 down to
            // Saturday at y 145 in steps of about 23.
            this.chkSaturday.Location = new System.Drawing.Point(227, 145);
            this.chkSaturday.Size = new System.Drawing.Size(72, 19);
            this.cmbStartTime.Location = new System.Drawing.Point(445, 2);
            this.cmbStartTime.Size = new System.Drawing.Size(99, 23);
            this.chkThursday.Location = new System.Drawing.Point(227, 99);
            this.chkThursday.Size = new System.Drawing.Size(78, 19);
            this.chkFriday.Location = new System.Drawing.Point(227, 122);
            this.chkFriday.Size = new System.Drawing.Size(65, 19);
            this.chkWednesday.Location = new System.Drawing.Point(227, 74);
            this.chkWednesday.Size = new System.Drawing.Size(61, 19);
            this.chkTuesday.Location = new System.Drawing.Point(227, 51);
            this.chkTuesday.Size = new System.Drawing.Size(53, 19);
            this.chkMonday.Location = new System.Drawing.Point(227, 28);
            this.chkMonday.Size = new System.Drawing.Size(55, 19);
            this.cmbAttemptWindow.Location = new System.Drawing.Point(445, 27);
            this.cmbAttemptWindow.Size = new System.Drawing.Size(99, 23);
            this.chkSunday.Location = new System.Drawing.Point(227, 5);
            this.chkSunday.Size = new System.Drawing.Size(74, 19);
            // Week-of-month check boxes form a column at x 127, from chkEvery at y 5 to chkFifth
            // at y 120, in steps of 23.
            this.chkFourth.Location = new System.Drawing.Point(127, 97);
            this.chkFourth.Size = new System.Drawing.Size(77, 19);
            this.chkFifth.Location = new System.Drawing.Point(127, 120);
            this.chkFifth.Size = new System.Drawing.Size(63, 19);
            this.chkThird.Location = new System.Drawing.Point(127, 74);
            this.chkThird.Size = new System.Drawing.Size(78, 19);
            this.chkSecond.Location = new System.Drawing.Point(127, 51);
            this.chkSecond.Size = new System.Drawing.Size(71, 19);
            this.ChkFirst.Location = new System.Drawing.Point(127, 28);
            this.ChkFirst.Size = new System.Drawing.Size(47, 19);
            this.chkEvery.Location = new System.Drawing.Point(127, 5);
            this.chkEvery.Size = new System.Drawing.Size(68, 19);
            // The schedule type radio buttons form the left column at x 7, from rbDaily at y 6
            // through weekly, monthly, once only and on demand to rbNetReady at y 121.
            this.rbOndemand.Location = new System.Drawing.Point(7, 98);
            this.rbOndemand.Size = new System.Drawing.Size(94, 19);
            this.rbOnceOnly.Location = new System.Drawing.Point(7, 75);
            this.rbOnceOnly.Size = new System.Drawing.Size(93, 19);
            this.rbNetReady.Location = new System.Drawing.Point(7, 121);
            this.rbNetReady.Size = new System.Drawing.Size(101, 19);
            this.rbMonthly.Location = new System.Drawing.Point(7, 52);
            this.rbMonthly.Size = new System.Drawing.Size(48, 19);
            this.rbWeekly.Location = new System.Drawing.Point(7, 29);
            this.rbWeekly.Size = new System.Drawing.Size(48, 19);
            this.rbDaily.Location = new System.Drawing.Point(7, 6);
            this.rbDaily.Size = new System.Drawing.Size(50, 19);
            this.btnApply.Location = new System.Drawing.Point(518, 32);
            this.btnApply.Size = new System.Drawing.Size(84, 28);
            this.chkSuspendBackupSet.Location = new System.Drawing.Point(325, 36);
            this.chkSuspendBackupSet.Size = new System.Drawing.Size(99, 19);
            this.gbBackupTypes.Location = new System.Drawing.Point(7, 60);
            this.gbBackupTypes.Size = new System.Drawing.Size(281, 73);
            // The backup type radios form a 2 x 2 grid, with x 8 and 118 as the columns and y 5
            // and 28 as the rows.
            this.rbDrateRel.Location = new System.Drawing.Point(118, 28);
            this.rbDrateRel.Size = new System.Drawing.Size(143, 19);
            this.rbFull.Location = new System.Drawing.Point(118, 5);
            this.rbFull.Size = new System.Drawing.Size(55, 19);
            this.rbDifferential.Location = new System.Drawing.Point(8, 28);
            this.rbDifferential.Size = new System.Drawing.Size(95, 19);
            this.rbIncremental.Location = new System.Drawing.Point(8, 5);
            this.rbIncremental.Size = new System.Drawing.Size(75, 19);            
            this.lblHeader.Location = new System.Drawing.Point(3, 5);
            this.lblHeader.Size = new System.Drawing.Size(188, 19);
            // gbDrateRelOptions and gbFullImageBackupSetings get identical location and size, so
            // they occupy the same slot. This method never touches Visible, so it does not decide
            // which one is seen.
            this.gbDrateRelOptions.Location = new System.Drawing.Point(7, 423);
            this.gbDrateRelOptions.Size = new System.Drawing.Size(687, 56);
            this.txtTempPatch.Location = new System.Drawing.Point(620, 9);
            this.txtTempPatch.Size = new System.Drawing.Size(42, 23);
            // txtRollFwdThreshold is later placed at the same point (125, 8) with width 87.
            this.txtRollFwd.Location = new System.Drawing.Point(125, 8);
            this.txtRollFwd.Size = new System.Drawing.Size(69, 23);
            this.chkRollForwardThreshold.Location = new System.Drawing.Point(9, 1);
            this.chkRollForwardThreshold.Size = new System.Drawing.Size(101, 34);
            this.chkDifferentialMode.Location = new System.Drawing.Point(477, 9);
            this.chkDifferentialMode.Size = new System.Drawing.Size(135, 19);
            this.cmbThresholdSize.Location = new System.Drawing.Point(353, 8);
            this.cmbThresholdSize.Size = new System.Drawing.Size(56, 23);
            this.lblThresholdSize.Location = new System.Drawing.Point(246, 11);
            this.lblThresholdSize.Size = new System.Drawing.Size(99, 15);
            this.gbFullImageBackupSetings.Location = new System.Drawing.Point(7, 423);
            this.gbFullImageBackupSetings.Size = new System.Drawing.Size(687, 56);
            this.btnImageBackupLocation.Location = new System.Drawing.Point(395, 2);
            this.btnImageBackupLocation.Size = new System.Drawing.Size(192, 28);
            this.chkVolumelockonbackup.Location = new System.Drawing.Point(195, 7);
            this.chkVolumelockonbackup.Size = new System.Drawing.Size(133, 19);
            this.chkSkipFreeSpace.Location = new System.Drawing.Point(10, 7);
            this.chkSkipFreeSpace.Size = new System.Drawing.Size(113, 19);
            // This repeats the gbChunk geometry set at the top of the method, with the same
            // values.
            this.gbChunk.Location = new System.Drawing.Point(7, 361);
            this.gbChunk.Size = new System.Drawing.Size(687, 56);
            // The inner panels are inset inside their group boxes. For example, pnlChunk spans 6 +
            // 674 = 680 inside the 687-wide gbChunk, and pnlBackupPeriod reaches 23 + 194 = 217
            // inside the 219-high gbBackupPeriod.
            this.pnlChunk.Location = new System.Drawing.Point(6, 15);
            this.pnlChunk.Size = new System.Drawing.Size(674, 37);
            this.txtSesionQuotaNuberofBackupsetstokeepOnline.Location = new System.Drawing.Point(225, 115);
            this.txtSesionQuotaNuberofBackupsetstokeepOnline.Size = new System.Drawing.Size(70, 23);
            this.txtSesionQuota.Location = new System.Drawing.Point(571, 60);
            this.txtSesionQuota.Size = new System.Drawing.Size(99, 23);
            this.txtRollFwdThreshold.Location = new System.Drawing.Point(125, 8);
            this.txtRollFwdThreshold.Size = new System.Drawing.Size(87, 23);
            this.pnlBackupPeriod.Location = new System.Drawing.Point(9, 23);
            this.pnlBackupPeriod.Size = new System.Drawing.Size(676, 194);
            this.pnlBackuptype.Location = new System.Drawing.Point(8, 15);
            this.pnlBackuptype.Size = new System.Drawing.Size(268, 51);
            this.pnlBackupLocations.Location = new System.Drawing.Point(6, 16);
            this.pnlBackupLocations.Size = new System.Drawing.Size(386, 52);
            this.pnlDrateRelOptions.Location = new System.Drawing.Point(6, 15);
            this.pnlDrateRelOptions.Size = new System.Drawing.Size(676, 37);
            this.pnlFullImageBackupSettings.Location = new System.Drawing.Point(6, 14);
            this.pnlFullImageBackupSettings.Size = new System.Drawing.Size(676, 32);
            // pnlProperties ends at 16 + 143 = 159, inside the 168-high gbProperties.
            this.pnlProperties.Location = new System.Drawing.Point(7, 16);
            this.pnlProperties.Size = new System.Drawing.Size(673, 143);

            // This is derived from cmbAttemptWindow, whose Y was set to 27 above, so the box lands
            // at (349, 29) and replaces the earlier (347, 78). It must run after that combo is
            // placed, or it would use the combo's previous Y.
            this.gbScheduleOptions.Location = new System.Drawing.Point(349,cmbAttemptWindow.Location.Y+2);
            this.gbScheduleOptions.Size = new System.Drawing.Size(329, 217);
            // chkBackupandShutDown's Y of 26 gives 26 + 22 = 48. The three buttons then stack 34
            // px apart, at Y 48, 82 and 116.
            this.btnOptions.Location = new System.Drawing.Point(3, chkBackupandShutDown.Location.Y+22);
            this.btnOptions.Size = new System.Drawing.Size(76, 28);
            this.btnDndsettings.Location = new System.Drawing.Point(3, this.btnOptions.Location.Y+34);
            // Size is a value type, so this copies 76 x 28. A later change to btnOptions.Size does
            // not carry over to this button.
            this.btnDndsettings.Size = this.btnOptions.Size;
            // This overrides the (96, 68) placement above. The button now sits in the same column
            // as btnOptions, at Y 116.
            this.btnAdvancedOptions.Location = new System.Drawing.Point(3, this.btnDndsettings.Location.Y+34);
            this.btnAdvancedOptions.Size = this.btnOptions.Size;
            this.pnlScheduleOptions.Location = new System.Drawing.Point(7, 14);
            // This is computed from the 329 x 217 size assigned just above, giving 324 x 212. It
            // has to stay after that assignment, or it would use the box's earlier size.
            this.pnlScheduleOptions.Size = new System.Drawing.Size(this.gbScheduleOptions.Width - 5, this.gbScheduleOptions.Height - 5);
        }

    }
}
