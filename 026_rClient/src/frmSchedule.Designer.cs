namespace rClient
{
    partial class frmSchedule
    {
        private void Schedule_Points_Sizes_Italian()
        {
            this.Size = new System.Drawing.Size(700, 411);

            this.pnltopPanel.Location = new System.Drawing.Point(1, 0);
            this.pnltopPanel.Size = new System.Drawing.Size(699, 28);

            this.lbtnClose.Location = new System.Drawing.Point(678, 6);

            this.lineR.Y2 = 411;
            this.lineR.X1 = 699;
            this.lineR.X2 = 699;

            this.lineL.Y2 = 411;

            this.lineB.Y1 = 410;
            this.lineB.Y2 = 410;
            this.lineB.X1 = 701;

            this.gbChunk.Location = new System.Drawing.Point(7, 360);
            this.gbChunk.Size = new System.Drawing.Size(687, 56);

            this.txtChkSize.Location = new System.Drawing.Point(610, 9);
            this.txtChkSize.Size = new System.Drawing.Size(50, 20);

            this.lblChunkSize.Location = new System.Drawing.Point(441, 11);
            this.lblChunkSize.Size = new System.Drawing.Size(155, 15);

            this.txtChunkThreshold.Location = new System.Drawing.Point(369, 9);
            this.txtChunkThreshold.Size = new System.Drawing.Size(50, 20);

            this.cbSplit.Location = new System.Drawing.Point(9, 10);
            this.cbSplit.Size = new System.Drawing.Size(101, 19);

            this.lblChunkThresholdSize.Location = new System.Drawing.Point(229, 11);
            this.lblChunkThresholdSize.Size = new System.Drawing.Size(134, 15);

            this.gbBackupPeriod.Location = new System.Drawing.Point(6, 136);
            this.gbBackupPeriod.Size = new System.Drawing.Size(687, 219);

            this.lblTip.Location = new System.Drawing.Point(107, 10);
            this.lblTip.Size = new System.Drawing.Size(150, 19);

            this.lblBackupWindow.Location = new System.Drawing.Point(360, 55);
            this.lblBackupWindow.Size = new System.Drawing.Size(90, 15);

            this.cmbBackupWindow.Location = new System.Drawing.Point(469, 52);
            this.cmbBackupWindow.Size = new System.Drawing.Size(99, 23);

            this.dtpDate.Location = new System.Drawing.Point(62, 146);
            this.dtpDate.Size = new System.Drawing.Size(99, 23);

            this.lblAction.Location = new System.Drawing.Point(6, 167);
            this.lblAction.Size = new System.Drawing.Size(43, 21);

            this.cmbNETReadyAction.Location = new System.Drawing.Point(54, 166);
            this.cmbNETReadyAction.Size = new System.Drawing.Size(211, 23);

            this.lblDate.Location = new System.Drawing.Point(17, 146);
            this.lblDate.Size = new System.Drawing.Size(39, 15);

            this.lblAttemptWindow.Location = new System.Drawing.Point(360, 30);
            this.lblAttemptWindow.Size = new System.Drawing.Size(103, 15);

            this.gbScheduleOptions.Location = new System.Drawing.Point(353, 78);
            this.gbScheduleOptions.Size = new System.Drawing.Size(324, 117);

            this.btnAdvancedOptions.Location = new System.Drawing.Point(96, 68);
            this.btnAdvancedOptions.Size = new System.Drawing.Size(115, 28);

            this.lblTaskStatus.Location = new System.Drawing.Point(12, 175);
            this.lblTaskStatus.Size = new System.Drawing.Size(10, 13);

            this.cmbServer.Location = new System.Drawing.Point(223, 9);
            this.cmbServer.Size = new System.Drawing.Size(25, 21);

            this.btnOptions.Location = new System.Drawing.Point(3, 68);
            this.btnOptions.Size = new System.Drawing.Size(85, 28);

            this.chkUseWindowsTaskScheduler.Location = new System.Drawing.Point(3, 47);
            this.chkUseWindowsTaskScheduler.Size = new System.Drawing.Size(274, 19);

            this.chkBackupandShutDown.Location = new System.Drawing.Point(3, 26);
            this.chkBackupandShutDown.Size = new System.Drawing.Size(130, 19);

            this.chkBackupandLogoff.Location = new System.Drawing.Point(3, 5);
            this.chkBackupandLogoff.Size = new System.Drawing.Size(138, 19);

            this.lblStartTime.Location = new System.Drawing.Point(360, 6);
            this.lblStartTime.Size = new System.Drawing.Size(71, 15);

            this.chkSaturday.Location = new System.Drawing.Point(227, 145);
            this.chkSaturday.Size = new System.Drawing.Size(63, 19);

            this.cmbStartTime.Location = new System.Drawing.Point(469, 2);
            this.cmbStartTime.Size = new System.Drawing.Size(99, 23);

            this.chkThursday.Location = new System.Drawing.Point(227, 99);
            this.chkThursday.Size = new System.Drawing.Size(65, 19);

            this.chkFriday.Location = new System.Drawing.Point(227, 122);
            this.chkFriday.Size = new System.Drawing.Size(69, 19);

            this.chkWednesday.Location = new System.Drawing.Point(227, 74);
            this.chkWednesday.Size = new System.Drawing.Size(81, 19);

            this.chkTuesday.Location = new System.Drawing.Point(227, 51);
            this.chkTuesday.Size = new System.Drawing.Size(70, 19);

            this.chkMonday.Location = new System.Drawing.Point(227, 28);
            this.chkMonday.Size = new System.Drawing.Size(63, 19);

            this.cmbAttemptWindow.Location = new System.Drawing.Point(469, 27);
            this.cmbAttemptWindow.Size = new System.Drawing.Size(99, 23);

            this.chkSunday.Location = new System.Drawing.Point(227, 5);
            this.chkSunday.Size = new System.Drawing.Size(80, 19);

            this.chkFourth.Location = new System.Drawing.Point(134, 97);
            this.chkFourth.Size = new System.Drawing.Size(72, 19);

            this.chkFifth.Location = new System.Drawing.Point(134, 120);
            this.chkFifth.Size = new System.Drawing.Size(64, 19);

            this.chkThird.Location = new System.Drawing.Point(134, 74);
            this.chkThird.Size = new System.Drawing.Size(55, 19);

            this.chkSecond.Location = new System.Drawing.Point(134, 51);
            this.chkSecond.Size = new System.Drawing.Size(72, 19);

            this.ChkFirst.Location = new System.Drawing.Point(134, 28);
            this.ChkFirst.Size = new System.Drawing.Size(59, 19);

            this.chkEvery.Location = new System.Drawing.Point(134, 5);
            this.chkEvery.Size = new System.Drawing.Size(51, 19);

            this.rbOndemand.Location = new System.Drawing.Point(7, 98);
            this.rbOndemand.Size = new System.Drawing.Size(87, 19);

            this.rbOnceOnly.Location = new System.Drawing.Point(7, 75);
            this.rbOnceOnly.Size = new System.Drawing.Size(101, 19);

            this.rbNetReady.Location = new System.Drawing.Point(7, 121);
            this.rbNetReady.Size = new System.Drawing.Size(85, 19);

            this.rbMonthly.Location = new System.Drawing.Point(7, 52);
            this.rbMonthly.Size = new System.Drawing.Size(68, 19);

            this.rbWeekly.Location = new System.Drawing.Point(7, 29);
            this.rbWeekly.Size = new System.Drawing.Size(119, 19);

            this.rbDaily.Location = new System.Drawing.Point(7, 6);
            this.rbDaily.Size = new System.Drawing.Size(86, 19);

            this.gbProperties.Location = new System.Drawing.Point(6, 483);
            this.gbProperties.Size = new System.Drawing.Size(687, 168);

            this.lblKLVersioning.Location = new System.Drawing.Point(481, 90);
            this.lblKLVersioning.Size = new System.Drawing.Size(83, 15);

            this.txtKLVersioning.Location = new System.Drawing.Point(570, 87);
            this.txtKLVersioning.Size = new System.Drawing.Size(99, 23);

            this.chkNoEncryption.Location = new System.Drawing.Point(7, 89);
            this.chkNoEncryption.Size = new System.Drawing.Size(118, 19);

            this.txtSessionQuota.Location = new System.Drawing.Point(570, 60);
            this.txtSessionQuota.Size = new System.Drawing.Size(82, 23);

            this.txtNoOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(278, 115);
            this.txtNoOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(52, 23);

            this.lblDays.Location = new System.Drawing.Point(272, 63);
            this.lblDays.Size = new System.Drawing.Size(38, 15);

            this.txtPurgeDays.Location = new System.Drawing.Point(214, 60);
            this.txtPurgeDays.Size = new System.Drawing.Size(52, 23);

            this.chkPurgeFilesolderthan.Location = new System.Drawing.Point(7, 62);
            this.chkPurgeFilesolderthan.Size = new System.Drawing.Size(199, 19);

            this.cmbpurge.Location = new System.Drawing.Point(570, 114);
            this.cmbpurge.Size = new System.Drawing.Size(99, 23);

            this.lblSessionQuota.Location = new System.Drawing.Point(480, 63);
            this.lblSessionQuota.Size = new System.Drawing.Size(84, 15);

            this.lblPurge.Location = new System.Drawing.Point(497, 117);
            this.lblPurge.Size = new System.Drawing.Size(67, 15);

            this.lblCompressionLevel.Location = new System.Drawing.Point(430, 36);
            this.lblCompressionLevel.Size = new System.Drawing.Size(134, 15);

            this.lblFileSelection.Location = new System.Drawing.Point(485, 9);
            this.lblFileSelection.Size = new System.Drawing.Size(79, 15);

            this.lblNumberOfBackupSetstoKeepOnline.Location = new System.Drawing.Point(4, 117);
            this.lblNumberOfBackupSetstoKeepOnline.Size = new System.Drawing.Size(258, 15);

            this.cmbCompressionLevel.Location = new System.Drawing.Point(570, 33);
            this.cmbCompressionLevel.Size = new System.Drawing.Size(99, 23);

            this.cmbFileSelection.Location = new System.Drawing.Point(570, 6);
            this.cmbFileSelection.Size = new System.Drawing.Size(99, 23);

            this.chkPurgeIfDeleted.Location = new System.Drawing.Point(7, 35);
            this.chkPurgeIfDeleted.Size = new System.Drawing.Size(214, 19);

            this.chkKLVofFilesOnline.Location = new System.Drawing.Point(7, 8);
            this.chkKLVofFilesOnline.Size = new System.Drawing.Size(250, 19);

            this.lblBackupSet.Location = new System.Drawing.Point(14, 35);
            this.lblBackupSet.Size = new System.Drawing.Size(78, 15);

            this.cmbEncryptionMethod.Location = new System.Drawing.Point(340, 639);
            this.cmbEncryptionMethod.Size = new System.Drawing.Size(99, 21);

            this.cmbBackupSet.Location = new System.Drawing.Point(101, 33);
            this.cmbBackupSet.Size = new System.Drawing.Size(201, 21);

            this.gbBackupTypes.Location = new System.Drawing.Point(6, 60);
            this.gbBackupTypes.Size = new System.Drawing.Size(238, 73);

            this.rbDrateRel.Location = new System.Drawing.Point(127, 27);
            this.rbDrateRel.Size = new System.Drawing.Size(81, 19);

            this.rbFull.Location = new System.Drawing.Point(127, 5);
            this.rbFull.Size = new System.Drawing.Size(56, 19);

            this.rbDifferential.Location = new System.Drawing.Point(8, 27);
            this.rbDifferential.Size = new System.Drawing.Size(94, 19);

            this.rbIncremental.Location = new System.Drawing.Point(8, 5);
            this.rbIncremental.Size = new System.Drawing.Size(98, 19);

            this.lblHeader.Location = new System.Drawing.Point(3, 5);
            this.lblHeader.Size = new System.Drawing.Size(188, 19);

            this.chkSuspendBackupSet.Location = new System.Drawing.Point(311, 35);
            this.chkSuspendBackupSet.Size = new System.Drawing.Size(91, 19);

            this.btnApply.Location = new System.Drawing.Point(516, 31);
            this.btnApply.Size = new System.Drawing.Size(84, 28);

            this.btnCancel.Location = new System.Drawing.Point(608, 31);
            this.btnCancel.Size = new System.Drawing.Size(84, 28);

            this.gbBackupLocations.Location = new System.Drawing.Point(255, 60);
            this.gbBackupLocations.Size = new System.Drawing.Size(439, 73);

            this.btnCloud.Location = new System.Drawing.Point(4, 24);
            this.btnCloud.Size = new System.Drawing.Size(134, 25);

            this.chkLocal.Location = new System.Drawing.Point(91, 5);
            this.chkLocal.Size = new System.Drawing.Size(60, 19);

            this.chkC2D.Location = new System.Drawing.Point(174, 5);
            this.chkC2D.Size = new System.Drawing.Size(101, 19);

            this.chkCloud.Location = new System.Drawing.Point(298, 5);
            this.chkCloud.Size = new System.Drawing.Size(56, 19);

            this.chkServer.Location = new System.Drawing.Point(6, 5);
            this.chkServer.Size = new System.Drawing.Size(62, 19);

            this.gbDrateRelOptions.Location = new System.Drawing.Point(6, 420);
            this.gbDrateRelOptions.Size = new System.Drawing.Size(687, 56);

            this.txtTempPatch.Location = new System.Drawing.Point(620, 5);
            this.txtTempPatch.Size = new System.Drawing.Size(42, 23);

            this.txtRollFwd.Location = new System.Drawing.Point(125, 5);
            this.txtRollFwd.Size = new System.Drawing.Size(69, 23);

            this.chkRollForwardThreshold.Location = new System.Drawing.Point(9, 0);
            this.chkRollForwardThreshold.Size = new System.Drawing.Size(101, 36);

            this.chkDifferentialMode.Location = new System.Drawing.Point(485, 7);
            this.chkDifferentialMode.Size = new System.Drawing.Size(129, 19);

            this.cmbThresholdSize.Location = new System.Drawing.Point(353, 6);
            this.cmbThresholdSize.Size = new System.Drawing.Size(56, 23);

            this.lblThresholdSize.Location = new System.Drawing.Point(284, 10);
            this.lblThresholdSize.Size = new System.Drawing.Size(61, 15);

            this.gbFullImageBackupSetings.Location = new System.Drawing.Point(8, 420);
            this.gbFullImageBackupSetings.Size = new System.Drawing.Size(687, 56);

            this.btnImageBackupLocation.Location = new System.Drawing.Point(395, 2);
            this.btnImageBackupLocation.Size = new System.Drawing.Size(192, 28);

            this.chkVolumelockonbackup.Location = new System.Drawing.Point(195, 7);
            this.chkVolumelockonbackup.Size = new System.Drawing.Size(174, 19);

            this.chkSkipFreeSpace.Location = new System.Drawing.Point(10, 7);
            this.chkSkipFreeSpace.Size = new System.Drawing.Size(123, 19);

            this.pnlChunk.Location = new System.Drawing.Point(6, 15);
            this.pnlChunk.Size = new System.Drawing.Size(674, 37);

            this.gbChunk.Location = new System.Drawing.Point(7, 360);
            this.gbChunk.Size = new System.Drawing.Size(687, 56);

            this.txtSesionQuotaNuberofBackupsetstokeepOnline.Location = new System.Drawing.Point(278, 115);
            this.txtSesionQuotaNuberofBackupsetstokeepOnline.Size = new System.Drawing.Size(70, 23);

            this.txtSesionQuota.Location = new System.Drawing.Point(571, 60);
            this.txtSesionQuota.Size = new System.Drawing.Size(99, 23);

            this.txtRollFwdThreshold.Location = new System.Drawing.Point(125, 4);
            this.txtRollFwdThreshold.Size = new System.Drawing.Size(87, 23);

            this.pnlBackuptype.Location = new System.Drawing.Point(8, 15);
            this.pnlBackuptype.Size = new System.Drawing.Size(220, 51);

            this.pnlBackupLocations.Location = new System.Drawing.Point(8, 16);
            this.pnlBackupLocations.Size = new System.Drawing.Size(424, 52);

            this.pnlBackupPeriod.Location = new System.Drawing.Point(9, 23);
            this.pnlBackupPeriod.Size = new System.Drawing.Size(677, 194);

            this.pnlFullImageBackupSettings.Location = new System.Drawing.Point(6, 14);
            this.pnlFullImageBackupSettings.Size = new System.Drawing.Size(676, 32);

            this.pnlDrateRelOptions.Location = new System.Drawing.Point(6, 15);
            this.pnlDrateRelOptions.Size = new System.Drawing.Size(676, 32);

            this.gbDrateRelOptions.Location = new System.Drawing.Point(6, 420);
            this.gbDrateRelOptions.Size = new System.Drawing.Size(687, 56);

            this.gbFullImageBackupSetings.Location = new System.Drawing.Point(6, 420);
            this.gbFullImageBackupSetings.Size = new System.Drawing.Size(687, 56);

            this.pnlProperties.Location = new System.Drawing.Point(7, 16);
            this.pnlProperties.Size = new System.Drawing.Size(673, 143);

            this.gbScheduleOptions.Location = new System.Drawing.Point(355, this.cmbAttemptWindow.Location.Y + 2);
            this.gbScheduleOptions.Size = new System.Drawing.Size(324, 217);

            this.btnOptions.Location = new System.Drawing.Point(3, this.chkBackupandShutDown.Location.Y + 22);
            this.btnOptions.Size = new System.Drawing.Size(76, 28);

            this.btnDndsettings.Location = new System.Drawing.Point(3, this.btnOptions.Location.Y + 34);
            this.btnDndsettings.Size = this.btnOptions.Size;

            this.btnAdvancedOptions.Location = new System.Drawing.Point(3, this.btnDndsettings.Location.Y + 34);
            this.btnAdvancedOptions.Size = this.btnOptions.Size;

            this.pnlScheduleOptions.Location = new System.Drawing.Point(7, 14);
            this.pnlScheduleOptions.Size = new System.Drawing.Size(this.gbScheduleOptions.Width - 5, this.gbScheduleOptions.Height - 5);
        }
    }
}
