/*
 * Lays out the schedule form for its Portuguese sizing by giving the form and its controls fixed
 * pixel locations and sizes, all within one private method. Each Location is relative to the
 * control's parent, so equal numbers mean different screen spots for controls in different group
 * boxes or panels. The method only sets geometry and reads nothing but other controls'
 * coordinates. A few controls are assigned more than once and the last assignment wins. The final
 * block derives positions from values set earlier, so it must stay after them.
 */
#region Using directives

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.PowerPacks;
using Microsoft.Win32.TaskScheduler;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;

#endregion

namespace rClient
{
	public partial class frmSchedule : Form
	{
		
		#region PointsSizes
		/// <summary>
		/// Every line dereferences a control field, so the controls must already exist when this
		/// runs; otherwise the first null field throws a NullReferenceException.
		/// </summary>
		private void Schedule_Points_Sizes_Portuguese()
		{
			// The form is 700 by 412 pixels, and the top panel and the border lines below are
			// sized against these two numbers, so changing one means updating the others.
			Size = new System.Drawing.Size(700, 412);
			pnltopPanel.Location = new System.Drawing.Point(1, 0);
			pnltopPanel.Size = new System.Drawing.Size(699, 28);

			
			// Puts the close control near the right end of the 699-pixel-wide top panel, 21 pixels
			// from its right edge.
			lbtnClose.Location = new System.Drawing.Point(678, 6);
			
			// The right border sits at X 699 and the bottom border at Y 411, the last pixel column
			// and row of a 700 by 412 form counted from zero. The left line only gets a new length
			// and keeps its X.
			lineR.Y2 = 412;
			lineR.X1 = 699; 
			lineR.X2 = 699;
			
			lineL.Y2 = 412;
			
			lineB.Y1 = 411;
			lineB.Y2 = 411;
			lineB.X1 = 700;
			
			// Full-width group boxes start at X 6 and are 687 wide, so their right edge is at 693,
			// 7 pixels short of the form edge. The same rectangle is assigned again near the end
			// of the method.
			gbChunk.Location = new System.Drawing.Point(6, 368);
			gbChunk.Size = new System.Drawing.Size(687, 56);
			
			// Each label sits just left of its text box. 352 + 144 = 496, and the box starts at
			// 505. Likewise 131 + 137 = 268, and the threshold box starts at 277.
			txtChkSize.Location = new System.Drawing.Point(505, 9);
			txtChkSize.Size = new System.Drawing.Size(50, 20);
			
			lblChunkSize.Location = new System.Drawing.Point(352, 11);
			lblChunkSize.Size = new System.Drawing.Size(144, 15);
			
			txtChunkThreshold.Location = new System.Drawing.Point(277, 9);
			txtChunkThreshold.Size = new System.Drawing.Size(50, 20);
			
			cbSplit.Location = new System.Drawing.Point(9, 10);
			cbSplit.Size = new System.Drawing.Size(106, 19);
			
			lblChunkThresholdSize.Location = new System.Drawing.Point(131, 11);
			lblChunkThresholdSize.Size = new System.Drawing.Size(137, 15);
			
			gbBackupPeriod.Location = new System.Drawing.Point(6, 141);
			gbBackupPeriod.Size = new System.Drawing.Size(687, 219);
			
			lblTip.Location = new System.Drawing.Point(107, 10);
			lblTip.Size = new System.Drawing.Size(153, 19);
			
			lblBackupWindow.Location = new System.Drawing.Point(355, 55);
			lblBackupWindow.Size = new System.Drawing.Size(98, 15);
			
			cmbBackupWindow.Location = new System.Drawing.Point(470, 52);
			cmbBackupWindow.Size = new System.Drawing.Size(99, 23);
			
			// The date label ends at 21 + 62 = 83 and the picker starts at 88.
			dtpDate.Location = new System.Drawing.Point(88, 146);
			dtpDate.Size = new System.Drawing.Size(99, 23);
			
			lblAction.Location = new System.Drawing.Point(15, 167);
			lblAction.Size = new System.Drawing.Size(33, 15);
			
			cmbNETReadyAction.Location = new System.Drawing.Point(54, 166);
			cmbNETReadyAction.Size = new System.Drawing.Size(211, 23);
			
			lblDate.Location = new System.Drawing.Point(21, 146);
			lblDate.Size = new System.Drawing.Size(62, 15);
			
			// The start-time, attempt-window and backup-window rows share label X 355 and combo X
			// 470. The combos sit at Y 2, 27 and 52.
			lblAttemptWindow.Location = new System.Drawing.Point(355, 30);
			lblAttemptWindow.Size = new System.Drawing.Size(93, 15);
			
			// This placement is overwritten near the end of the method, where its Y and height are
			// recomputed.
			gbScheduleOptions.Location = new System.Drawing.Point(348, 78);
			gbScheduleOptions.Size = new System.Drawing.Size(329, 117);
			
			// This is replaced later by a position chained from btnDndsettings.
			btnAdvancedOptions.Location = new System.Drawing.Point(96, 68);
			btnAdvancedOptions.Size = new System.Drawing.Size(137, 28);
			
			lblTaskStatus.Location = new System.Drawing.Point(12, 175);
			lblTaskStatus.Size = new System.Drawing.Size(10, 13);
			
			cmbServer.Location = new System.Drawing.Point(223, 9);
			cmbServer.Size = new System.Drawing.Size(25, 21);
			
			// This is overwritten later with a Y derived from chkBackupandShutDown and a width of
			// 76.
			btnOptions.Location = new System.Drawing.Point(3, 68);
			btnOptions.Size = new System.Drawing.Size(85, 28);
			
			chkUseWindowsTaskScheduler.Location = new System.Drawing.Point(3, 47);
			chkUseWindowsTaskScheduler.Size = new System.Drawing.Size(248, 19);
			
			chkBackupandShutDown.Location = new System.Drawing.Point(3, 26);
			chkBackupandShutDown.Size = new System.Drawing.Size(134, 19);
			
			chkBackupandLogoff.Location = new System.Drawing.Point(3, 5);
			chkBackupandLogoff.Size = new System.Drawing.Size(116, 19);
			
			lblStartTime.Location = new System.Drawing.Point(355, 6);
			lblStartTime.Size = new System.Drawing.Size(81, 15);
			
			// The weekday check boxes form one column at X 227, stepping about 23 pixels from
			// Sunday at Y 5 to Saturday at Y 145. They are assigned here in a different order from
			// how they appear on screen.
			chkSaturday.Location = new System.Drawing.Point(227, 145);
			chkSaturday.Size = new System.Drawing.Size(64, 19);
			
			cmbStartTime.Location = new System.Drawing.Point(470, 2);
			cmbStartTime.Size = new System.Drawing.Size(99, 23);
			
			chkThursday.Location = new System.Drawing.Point(227, 99);
			chkThursday.Size = new System.Drawing.Size(90, 19);
			
			chkFriday.Location = new System.Drawing.Point(227, 122);
			chkFriday.Size = new System.Drawing.Size(85, 19);
			
			chkWednesday.Location = new System.Drawing.Point(227, 74);
			chkWednesday.Size = new System.Drawing.Size(91, 19);
			
			chkTuesday.Location = new System.Drawing.Point(227, 51);
			chkTuesday.Size = new System.Drawing.Size(54, 19);
			
			chkMonday.Location = new System.Drawing.Point(227, 28);
			chkMonday.Size = new System.Drawing.Size(101, 19);
			
			cmbAttemptWindow.Location = new System.Drawing.Point(470, 27);
			cmbAttemptWindow.Size = new System.Drawing.Size(99, 23);
			
			chkSunday.Location = new System.Drawing.Point(227, 5);
			chkSunday.Size = new System.Drawing.Size(74, 19);
			
			// The Every and First to Fifth boxes use a second column at X 127 with the same
			// vertical steps, from Every at Y 5 to Fifth at Y 120.
			chkFourth.Location = new System.Drawing.Point(127, 97);
			chkFourth.Size = new System.Drawing.Size(65, 19);
			
			chkFifth.Location = new System.Drawing.Point(127, 120);
			chkFifth.Size = new System.Drawing.Size(64, 19);
			
			chkThird.Location = new System.Drawing.Point(127, 74);
			chkThird.Size = new System.Drawing.Size(70, 19);
			
			chkSecond.Location = new System.Drawing.Point(127, 51);
			chkSecond.Size = new System.Drawing.Size(73, 19);
			
			ChkFirst.Location = new System.Drawing.Point(127, 28);
			ChkFirst.Size = new System.Drawing.Size(74, 19);
			
			chkEvery.Location = new System.Drawing.Point(127, 5);
			chkEvery.Size = new System.Drawing.Size(52, 19);
			
			// The schedule-kind radio buttons stack at X 7, from Daily at Y 6 to rbNetReady at Y
			// 121, about 23 pixels apart.
			rbOndemand.Location = new System.Drawing.Point(7, 98);
			rbOndemand.Size = new System.Drawing.Size(99, 19);
			
			rbOnceOnly.Location = new System.Drawing.Point(7, 75);
			rbOnceOnly.Size = new System.Drawing.Size(113, 19);
			
			rbNetReady.Location = new System.Drawing.Point(7, 121);
			rbNetReady.Size = new System.Drawing.Size(85, 19);
			
			rbMonthly.Location = new System.Drawing.Point(7, 52);
			rbMonthly.Size = new System.Drawing.Size(70, 19);
			
			rbWeekly.Location = new System.Drawing.Point(7, 29);
			rbWeekly.Size = new System.Drawing.Size(71, 19);
			
			rbDaily.Location = new System.Drawing.Point(7, 6);
			rbDaily.Size = new System.Drawing.Size(93, 19);
			
			gbProperties.Location = new System.Drawing.Point(6, 490);
			gbProperties.Size = new System.Drawing.Size(687, 168);
			
			// The right-hand labels in this group all end at X 563 (484 + 79, 443 + 120, 454 +
			// 109, 525 + 38). Their inputs start at 570, which leaves a 7-pixel gap.
			lblKLVersioning.Location = new System.Drawing.Point(484, 90);
			lblKLVersioning.Size = new System.Drawing.Size(79, 15);
			
			txtKLVersioning.Location = new System.Drawing.Point(570, 87);
			txtKLVersioning.Size = new System.Drawing.Size(99, 23);
			
			chkNoEncryption.Location = new System.Drawing.Point(7, 89);
			chkNoEncryption.Size = new System.Drawing.Size(115, 19);
			
			txtSessionQuota.Location = new System.Drawing.Point(570, 60);
			txtSessionQuota.Size = new System.Drawing.Size(82, 23);
			
			txtNoOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(310, 115);
			txtNoOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(52, 23);
			
			lblDays.Location = new System.Drawing.Point(272, 63);
			lblDays.Size = new System.Drawing.Size(29, 15);
			
			// The purge-days box ends at 214 + 52 = 266, and lblDays follows at 272.
			txtPurgeDays.Location = new System.Drawing.Point(214, 60);
			txtPurgeDays.Size = new System.Drawing.Size(52, 23);
			
			chkPurgeFilesolderthan.Location = new System.Drawing.Point(7, 62);
			chkPurgeFilesolderthan.Size = new System.Drawing.Size(203, 19);
			
			cmbpurge.Location = new System.Drawing.Point(570, 114);
			cmbpurge.Size = new System.Drawing.Size(99, 23);
			
			lblSessionQuota.Location = new System.Drawing.Point(484, 63);
			lblSessionQuota.Size = new System.Drawing.Size(79, 15);
			
			lblPurge.Location = new System.Drawing.Point(525, 117);
			lblPurge.Size = new System.Drawing.Size(38, 15);
			
			lblCompressionLevel.Location = new System.Drawing.Point(443, 36);
			lblCompressionLevel.Size = new System.Drawing.Size(120, 15);
			
			lblFileSelection.Location = new System.Drawing.Point(454, 9);
			lblFileSelection.Size = new System.Drawing.Size(109, 15);
			
			lblNumberOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(4, 117);
			lblNumberOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(296, 15);
			
			cmbCompressionLevel.Location = new System.Drawing.Point(570, 33);
			cmbCompressionLevel.Size = new System.Drawing.Size(99, 23);
			
			cmbFileSelection.Location = new System.Drawing.Point(570, 6);
			cmbFileSelection.Size = new System.Drawing.Size(99, 23);
			
			chkPurgeIfDeleted.Location = new System.Drawing.Point(7, 35);
			chkPurgeIfDeleted.Size = new System.Drawing.Size(199, 19);
			
			chkKLVofFilesOnline.Location = new System.Drawing.Point(7, 8);
			chkKLVofFilesOnline.Size = new System.Drawing.Size(327, 19);
			
			lblBackupSet.Location = new System.Drawing.Point(11, 38);
			lblBackupSet.Size = new System.Drawing.Size(113, 15);
			
			cmbEncryptionMethod.Location = new System.Drawing.Point(340, 649);
			cmbEncryptionMethod.Size = new System.Drawing.Size(99, 21);
			
			cmbBackupSet.Location = new System.Drawing.Point(135, 36);
			cmbBackupSet.Size = new System.Drawing.Size(201, 21);
			
			// The backup-type radio buttons form a two-by-two grid, in columns X 8 and X 129 and
			// rows between Y 4 and Y 28.
			gbBackupTypes.Location = new System.Drawing.Point(6, 62);
			gbBackupTypes.Size = new System.Drawing.Size(227, 73);
			
			rbDrateRel.Location = new System.Drawing.Point(129, 25);
			rbDrateRel.Size = new System.Drawing.Size(81, 22);
			
			rbFull.Location = new System.Drawing.Point(129, 4);
			rbFull.Size = new System.Drawing.Size(56, 19);
			
			rbDifferential.Location = new System.Drawing.Point(8, 28);
			rbDifferential.Size = new System.Drawing.Size(83, 19);
			
			rbIncremental.Location = new System.Drawing.Point(8, 4);
			rbIncremental.Size = new System.Drawing.Size(91, 19);
			
			lblHeader.Location = new System.Drawing.Point(3, 5);
			lblHeader.Size = new System.Drawing.Size(188, 19);
			
			chkSuspendBackupSet.Location = new System.Drawing.Point(345, 38);
			chkSuspendBackupSet.Size = new System.Drawing.Size(84, 19);
			
			// Apply and Cancel are each 84 wide with an 8-pixel gap. Cancel ends at 609 + 84 =
			// 693, the same right edge as the full-width group boxes.
			btnApply.Location = new System.Drawing.Point(517, 32);
			btnApply.Size = new System.Drawing.Size(84, 28);
			
			btnCancel.Location = new System.Drawing.Point(609, 32);
			btnCancel.Size = new System.Drawing.Size(84, 28);
			
			gbBackupLocations.Location = new System.Drawing.Point(243, 62);
			gbBackupLocations.Size = new System.Drawing.Size(449, 73);
			btnCloud.Location = new System.Drawing.Point(4, 24);
			btnCloud.Size = new System.Drawing.Size(175, 26);
			
			// The location check boxes share Y 4, ordered left to right as server, local, C2D and
			// cloud. btnCloud sits on the row below at Y 24.
			chkLocal.Location = new System.Drawing.Point(103, 4);
			chkLocal.Size = new System.Drawing.Size(53, 19);
			
			chkC2D.Location = new System.Drawing.Point(181, 4);
			chkC2D.Size = new System.Drawing.Size(118, 19);
			
			chkCloud.Location = new System.Drawing.Point(324, 4);
			chkCloud.Size = new System.Drawing.Size(66, 19);
			
			chkServer.Location = new System.Drawing.Point(6, 4);
			chkServer.Size = new System.Drawing.Size(72, 19);
			
			// This is assigned again with identical values a few lines below, and the repeat has
			// no further effect.
			gbDrateRelOptions.Location = new System.Drawing.Point(6, 428);
			gbDrateRelOptions.Size = new System.Drawing.Size(687, 56);
			
			txtTempPatch.Location = new System.Drawing.Point(620, 9);
			txtTempPatch.Size = new System.Drawing.Size(42, 23);
			
			txtRollFwd.Location = new System.Drawing.Point(125, 8);
			txtRollFwd.Size = new System.Drawing.Size(69, 23);
			
			chkRollForwardThreshold.Location = new System.Drawing.Point(9, 1);
			chkRollForwardThreshold.Size = new System.Drawing.Size(101, 34);
			
			chkDifferentialMode.Location = new System.Drawing.Point(496, 9);
			chkDifferentialMode.Size = new System.Drawing.Size(118, 19);
			
			cmbThresholdSize.Location = new System.Drawing.Point(373, 8);
			cmbThresholdSize.Size = new System.Drawing.Size(56, 23);
			
			lblThresholdSize.Location = new System.Drawing.Point(246, 11);
			lblThresholdSize.Size = new System.Drawing.Size(113, 15);
			
			gbDrateRelOptions.Location = new System.Drawing.Point(6, 428);
			gbDrateRelOptions.Size = new System.Drawing.Size(687, 56);
			
			// This uses the same rectangle as gbDrateRelOptions, so the two boxes overlap
			// completely.
			gbFullImageBackupSetings.Location = new System.Drawing.Point(6, 428);
			gbFullImageBackupSetings.Size = new System.Drawing.Size(687, 56);
			
			btnImageBackupLocation.Location = new System.Drawing.Point(395, 2);
			btnImageBackupLocation.Size = new System.Drawing.Size(227, 28);
			
			chkVolumelockonbackup.Location = new System.Drawing.Point(195, 7);
			chkVolumelockonbackup.Size = new System.Drawing.Size(185, 19);
			
			chkSkipFreeSpace.Location = new System.Drawing.Point(10, 7);
			chkSkipFreeSpace.Size = new System.Drawing.Size(101, 19);
			
			// The inner panels sit 6 to 9 pixels inside their group boxes and are 10 to 14 pixels
			// narrower. For example, pnlChunk sits at X 6 and is 675 wide inside the 687-wide
			// gbChunk.
			pnlChunk.Location = new System.Drawing.Point(6, 15);
			pnlChunk.Size = new System.Drawing.Size(675, 37);
			
			gbChunk.Location = new System.Drawing.Point(6, 368);
			gbChunk.Size = new System.Drawing.Size(687, 56);
			
			// This box uses the same top-left point (310, 115) as txtNoOfBackupSetstoKeepOnline
			// but is 70 wide instead of 52.
			txtSesionQuotaNuberofBackupsetstokeepOnline.Location = new System.Drawing.Point(310, 115);
			txtSesionQuotaNuberofBackupsetstokeepOnline.Size = new System.Drawing.Size(70, 23);
			
			txtSesionQuota.Location = new System.Drawing.Point(571, 60);
			txtSesionQuota.Size = new System.Drawing.Size(99, 23);
			
			txtRollFwdThreshold.Location = new System.Drawing.Point(125, 8);
			txtRollFwdThreshold.Size = new System.Drawing.Size(87, 23);
			
			pnlBackuptype.Location = new System.Drawing.Point(8, 15);
			pnlBackuptype.Size = new System.Drawing.Size(216, 51);
			
			pnlBackupLocations.Location = new System.Drawing.Point(4, 16);
			pnlBackupLocations.Size = new System.Drawing.Size(440, 52);
			
			pnlBackupPeriod.Location = new System.Drawing.Point(9, 23);
			pnlBackupPeriod.Size = new System.Drawing.Size(677, 194);
			
			pnlDrateRelOptions.Location = new System.Drawing.Point(6, 15);
			pnlDrateRelOptions.Size = new System.Drawing.Size(676, 37);
			
			pnlFullImageBackupSettings.Location = new System.Drawing.Point(6, 14);
			pnlFullImageBackupSettings.Size = new System.Drawing.Size(676, 32);
			
			pnlProperties.Location = new System.Drawing.Point(7, 16);
			pnlProperties.Size = new System.Drawing.Size(673, 143);
			
			// From here on, positions are chained from values assigned earlier, so the order of
			// lines matters. The Y is the attempt-window combo's Y plus 2, which is 27 + 2 = 29,
			// replacing the earlier (348, 78); the height grows from 117 to 217.
			gbScheduleOptions.Location = new Point(350, cmbAttemptWindow.Location.Y + 2);
			gbScheduleOptions.Size = new System.Drawing.Size(329, 217);
			
			// Y = chkBackupandShutDown Y 26 + 22 = 48, and the width shrinks from 85 to 76.
			btnOptions.Location = new Point(3, chkBackupandShutDown.Location.Y + 22);
			btnOptions.Size = new Size(76, 28);
			
			// Y = 48 + 34 = 82. It copies btnOptions' Size, so it must come after the line above.
			btnDndsettings.Location = new Point(3, btnOptions.Location.Y + 34);
			btnDndsettings.Size = btnOptions.Size;
			
			// Y = 82 + 34 = 116, overriding the earlier (96, 68) placement. Its size is again
			// copied from btnOptions.
			btnAdvancedOptions.Location = new Point(3, btnDndsettings.Location.Y + 34);
			btnAdvancedOptions.Size = btnOptions.Size;
			
			// The size is computed from the group box after that box gets its final size, giving
			// 329 - 5 = 324 by 217 - 5 = 212. Placed above the gbScheduleOptions assignment, it
			// would use the old 117 height instead.
			pnlScheduleOptions.Location = new Point(7, 14);
			pnlScheduleOptions.Size = new System.Drawing.Size(gbScheduleOptions.Width - 5,gbScheduleOptions.Height - 5);
		}
		#endregion
	}
}
