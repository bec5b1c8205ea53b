/*
 * Reads the backup-schedule form's controls and converts them into the numeric codes, flag strings
 * and dates that SaveScheduleCtls and SaveScheduleCtls_BMR store for the current set (mCurrSetID).
 * Along the way it updates shared Global transfer flags, and some form fields and controls. It
 * then calls ChangeUser and, on newer Windows, UpdateAdvancedTriggerSettings for the task named
 * "rb-" plus the set name. It finishes by refreshing the form through SetAllControls. bLoading is
 * raised around every programmatic control change and restored only if this method raised it.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using JCS;

namespace rClient
{
    public partial class frmBackupSchedule : Form
    {
        private void SaveSchedule()
        {
            // Any exception, for example from an unparseable time text or a non-numeric threshold,
            // jumps to the catch and skips every later step. Global flags already changed before
            // that point keep their new values.
            try
            {
                int iFrequency = 0;
                // Occurence has six slots: index 0 for chkEvery, then 1 to 5 for the first to
                // fifth checkboxes. WeekDay has seven slots with Sunday at index 0 and Saturday at
                // 6.
                bool[] Occurence = new bool[6];
                bool[] WeekDay = new bool[7];
                DateTime dtFrom = DateTime.MinValue, dtTill = DateTime.MinValue, dtAlertTime = DateTime.MinValue;
                int BackupAttempts = 0, NoRetention = 0, VersionRetention = 0, KeepLocationVersion = 0, KeepLocationDays = 0, KeepLocalDays = 0;
                int SessionQuota = 0, compressType = 0, encryType = 0, iFileRetention = 0;
                long DelRentionPeriod = 0;
                string stV = "";
                string sTempPatch = "";
                long enabled = 0, v2v = 0, bNetlimit = 0;
                int FileSelection = 0, iPurgeDel = 0;
                string sUser = "", sPass = "";
                int iType = 0;
                bool WindowsMode = false;
                string ServerName = "";
                string sSpaceMode = "", sBMROption = "", sVolumeLock = "";
                int VersionCount = 0;
                string stRepeatTaskevery = "", stForadurationof = "";
                bool bStopTasks = false;
                string stStoptaskifitrunslongerthan = "";
                int iBackupWindow = 0;

                // iType starts at 1 and is lowered to 0 further down only when no Windows user is
                // set.
                iType = 1;
                // The advanced trigger values are copied from Global here so they can be passed by
                // ref to SaveScheduleCtls.
                stRepeatTaskevery = Global.sRepeatTaskevery;
                stForadurationof = Global.sForadurationof;
                bStopTasks = Global.bStopAllrunningtasks;
                stStoptaskifitrunslongerthan = Global.sStoptaskifitrunslongerthan;

                // Frequency codes are 0 daily, 1 weekly, 2 monthly, 3 once only, 4 on demand and 5
                // NetReady. If no option is checked the value stays 0.
                if (rbDaily.Checked) iFrequency = 0;
                else if (rbWeekly.Checked) iFrequency = 1;
                else if (rbMonthly.Checked) iFrequency = 2;
                else if (rbOnceOnly.Checked) iFrequency = 3;
                else if (rbOndemand.Checked) iFrequency = 4;
                else if (rbNetReady.Checked) iFrequency = 5;

                dtFrom = dtpDate.Value;

                if (chkEvery.Checked) Occurence[0] = true; else Occurence[0] = false;
                if (ChkFirst.Checked) Occurence[1] = true; else Occurence[1] = false;
                if (chkSecond.Checked) Occurence[2] = true; else Occurence[2] = false;
                if (chkThird.Checked) Occurence[3] = true; else Occurence[3] = false;
                if (chkFourth.Checked) Occurence[4] = true; else Occurence[4] = false;
                if (chkFifth.Checked) Occurence[5] = true; else Occurence[5] = false;

                if (chkSunday.Checked) WeekDay[0] = true; else WeekDay[0] = false;
                if (chkMonday.Checked) WeekDay[1] = true; else WeekDay[1] = false;
                if (chkTuesday.Checked) WeekDay[2] = true; else WeekDay[2] = false;
                if (chkWednesday.Checked) WeekDay[3] = true; else WeekDay[3] = false;
                if (chkThursday.Checked) WeekDay[4] = true; else WeekDay[4] = false;
                if (chkFriday.Checked) WeekDay[5] = true; else WeekDay[5] = false;
                if (chkSaturday.Checked) WeekDay[6] = true; else WeekDay[6] = false;

                // ServerName is built as a four-character string of '1'/'0' digits, in the order
                // server, local, cloud, C2D. For example, server and cloud checked gives "1010".
                // Global.bCloudServe is set from chkMapDrive first so the third digit and the
                // global agree.
                if (chkServer.Checked) ServerName = "1"; else ServerName = "0";
                if (chkLocal.Checked) ServerName += "1"; else ServerName += "0";
                Global.bCloudServe = chkMapDrive.Checked;
                if (Global.bCloudServe) ServerName += "1"; else ServerName += "0";
                if (chkC2D.Checked) ServerName += "1"; else ServerName += "0";

                // The backup set name is compared case-insensitively with BMR.BackupSetNameBMR.
                // Only that set goes through the adjusted ServerName rules below.
                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {
                    if (!cbSplit.Checked)
                    {
                        // When Global.bCopy2Disk is already set, the string built above is kept
                        // unchanged.
                        if (Global.bCopy2Disk)
                        {
                        }
                        else
                        {
                            // In both branches the first (server) digit is forced to '0' while the
                            // other three digits are rebuilt. When btnFIBLocation is enabled, this
                            // happens only if Global.C2DPath is non-empty.
                            if (btnFIBLocation.Enabled)
                            {
                                if (Global.C2DPath != "")
                                {
                                    ServerName = "0";
                                    if (chkLocal.Checked) ServerName += "1"; else ServerName += "0";
                                    if (Global.bCloudServe) ServerName += "1"; else ServerName += "0";
                                    if (chkC2D.Checked) ServerName += "1"; else ServerName += "0";
                                }
                            }
                            else
                            {
                                ServerName = "0";
                                if (chkLocal.Checked) ServerName += "1"; else ServerName += "0";
                                if (Global.bCloudServe) ServerName += "1"; else ServerName += "0";
                                if (chkC2D.Checked) ServerName += "1"; else ServerName += "0";
                            }
                        }

                        // Fallback when every digit is '0' and Global.stCloudBackupLocation equals
                        // the fixed thirty-zero string. Cloud services with a path give "0010" and
                        // also turn on bCloudServe. A local mirror path gives "0100". Otherwise
                        // the result is "0001".
                        if (ServerName == "0000" && Global.stCloudBackupLocation == "000000000000000000000000000000")
                        {
                            if (Global.CloudServices && Global.CloudServicesPath != "")
                            {
                                ServerName = "0010";
                                Global.bCloudServe = true;
                            }
                            else if (Global.bLocalTransfer && Global.LocalMirrorPath != "")
                            {
                                ServerName = "0100";
                            }
                            else
                            {
                                ServerName = "0001";
                            }
                        }
                    }
                    else
                    {
                        // With cbSplit checked, the BMR set gets the same four-digit string as any
                        // other set.
                        if (chkServer.Checked) ServerName = "1"; else ServerName = "0";
                        if (chkLocal.Checked) ServerName += "1"; else ServerName += "0";
                        if (Global.bCloudServe) ServerName += "1"; else ServerName += "0";
                        if (chkC2D.Checked) ServerName += "1"; else ServerName += "0";
                    }
                }
                else
                {
                    if (chkServer.Checked) ServerName = "1"; else ServerName = "0";
                    if (chkLocal.Checked) ServerName += "1"; else ServerName += "0";
                    if (Global.bCloudServe) ServerName += "1"; else ServerName += "0";
                    if (chkC2D.Checked) ServerName += "1"; else ServerName += "0";
                }

                // The third digit is rewritten from Global.bCloudServe once more. This picks up
                // the change made in the fallback above; for example, "0000" with cloud set
                // becomes "0010".
                if (ServerName.Length == 4)
                {
                    if (Global.bCloudServe)
                    {
                        //Cloud Service is Registered so we compulsary write 1 at position 3
                        ServerName = ServerName.Substring(0, 2) + "1" + ServerName.Substring(3, 1);
                    }
                    else
                    {
                        //Cloud Service is not Registered so we compulsary write 0 at position 3
                        ServerName = ServerName.Substring(0, 2) + "0" + ServerName.Substring(3, 1);
                    }
                }

                // The server, local and C2D globals need each checkbox to be both checked and
                // enabled. The ServerName digits above look only at Checked, so the two can differ
                // for a disabled box.
                if (chkServer.Checked && chkServer.Enabled) Global.bServerTransfer = true;
                else Global.bServerTransfer = false;

                if (chkLocal.Checked && chkLocal.Enabled) Global.bLocalTransfer = true;
                else Global.bLocalTransfer = false;

                if (Global.bCloudServe) Global.bCloudService = true;
                else Global.bCloudService = false;

                if (chkC2D.Checked && chkC2D.Enabled) Global.bCopy2Disk = true;
                else
                {
                    // This second fallback runs after the digit rewrite above, so its "1000" is
                    // stored as is.
                    if (ServerName == "0000" && Global.stCloudBackupLocation == "000000000000000000000000000000") ServerName = "1000";
                    Global.bCopy2Disk = false;
                }

                // The start time text is parsed, formatted with the invariant culture as "hh:mm
                // tt" and parsed again. This keeps only hour and minute, and the parsed time-only
                // string takes the current date. dtTill gets the same treatment from cmbServer.
                dtAlertTime = Convert.ToDateTime(new DateTime(Convert.ToDateTime(cmbStartTime.Text).Ticks).ToString("hh:mm tt", System.Globalization.CultureInfo.InvariantCulture));
                DateTime dtDT = Convert.ToDateTime(cmbServer.Text);
                dtTill = Convert.ToDateTime(new DateTime(dtDT.Ticks).ToString("hh:mm tt", System.Globalization.CultureInfo.InvariantCulture));

                // Index 0 in the attempt window list maps to 23 and each later index one less, so
                // index 5 gives 18. An unchecked box stores 0; the backup window below uses the
                // same mapping.
                if (cbAttemptWindow.Checked)
                    BackupAttempts = 23 - cmbAttemptWindow.SelectedIndex;
                else
                    BackupAttempts = 0;

                if (cbbackupwindow.Checked)
                    iBackupWindow = 23 - cmbBackupWindow.SelectedIndex;
                else
                    iBackupWindow = 0;

                // VersionRetention is stored as a constant 1, independent of any control.
                VersionRetention = 1;

                KeepLocationVersion = chkKLVofFilesOnline.Checked ? 1 : 0;
                KeepLocationDays = chkPurgeFilesolderthan.Checked ? 1 : 0;

                // Choosing "number of backup sets" clears the purge-days option and sets
                // KeepLocalDays to 0. "Unlimited" or non-numeric text gives NoRetention 0. A
                // numeric count is stored and also empties txtPurgeDays.
                if (rbNumberOfBackupSetstoKeepOnline.Checked)
                {
                    // When bLoading is already set it is left as is. Otherwise it is raised only
                    // for these two control changes, then dropped again.
                    if (bLoading)
                    {
                        rbPurgeFilesolderthan.Checked = false;
                        txtPurgeDays.Text = "0";
                    }
                    else
                    {
                        bLoading = true;
                        rbPurgeFilesolderthan.Checked = false;
                        txtPurgeDays.Text = "0";
                        bLoading = false;
                    }
                    KeepLocalDays = 0;

                    if (txtNoOfBackupSetstoKeepOnline.Text == "Unlimited")
                        NoRetention = 0;
                    else
                    {
                        if (Common.IsNumeric(txtNoOfBackupSetstoKeepOnline.Text))
                        {
                            NoRetention = Convert.ToInt32(txtNoOfBackupSetstoKeepOnline.Text);
                            txtPurgeDays.Text = "";
                        }
                        else
                            NoRetention = 0;
                    }
                }
                else if (rbPurgeFilesolderthan.Checked)
                {
                    // In purge-by-age mode, KeepLocalDays comes from txtPurgeDays, with 0 for
                    // empty or non-numeric text. NoRetention is still read from the set count box
                    // as in the other branch.
                    if (bLoading)
                        rbNumberOfBackupSetstoKeepOnline.Checked = false;
                    else
                    {
                        bLoading = true;
                        rbNumberOfBackupSetstoKeepOnline.Checked = false;
                        bLoading = false;
                    }
                    if (txtPurgeDays.Text == "")
                        KeepLocalDays = 0;
                    else
                    {
                        if (Common.IsNumeric(txtPurgeDays.Text))
                            KeepLocalDays = Convert.ToInt32(txtPurgeDays.Text);
                        else
                            KeepLocalDays = 0;
                    }

                    if (txtNoOfBackupSetstoKeepOnline.Text == "Unlimited")
                        NoRetention = 0;
                    else
                    {
                        if (Common.IsNumeric(txtNoOfBackupSetstoKeepOnline.Text))
                        {
                            NoRetention = Convert.ToInt32(txtNoOfBackupSetstoKeepOnline.Text);
                            txtPurgeDays.Text = "";
                        }
                        else
                            NoRetention = 0;
                    }
                }

                // VersionCount is 0 for empty or non-numeric text. No upper or lower bound is
                // applied.
                if (txtKLVersioning.Text == "")
                    VersionCount = 0;
                else
                {
                    if (Common.IsNumeric(txtKLVersioning.Text))
                        VersionCount = Convert.ToInt32(txtKLVersioning.Text);
                    else
                        VersionCount = 0;
                }

                if (rbRollFwdThreshold.Checked)
                    iFileRetention = 1;
                else iFileRetention = 0;

                // DelRentionPeriod is 0 for empty, "Unlimited" or non-numeric text, otherwise the
                // parsed integer.
                if (txtRollFwd.Text == "" || txtRollFwd.Text == "Unlimited")
                    DelRentionPeriod = 0;
                else
                {
                    if (Common.IsNumeric(txtRollFwd.Text))
                        DelRentionPeriod = Convert.ToInt32(txtRollFwd.Text);
                    else
                        DelRentionPeriod = 0;
                }

                // In threshold mode (iFileRetention 0), an empty combo defaults to "25 %".
                // Roll-forward mode uses "0". The percent sign and spaces are stripped before
                // conversion, so "25 %" becomes 25 in enabled. Text that still is not a number
                // throws.
                if (iFileRetention == 0)
                {
                    if (cmbThresholdSize.Text == "")
                        stV = "25 %";
                    else
                        stV = cmbThresholdSize.Text;
                }
                else
                    stV = "0";

                enabled = Convert.ToInt64(stV.Replace("%", "").Trim());
                v2v = tsDifferentialMode.Checked ? 1 : 0;

                // bNetlimit is 0 when neither box is checked, 1 for log off and 2 for shut down.
                // If both are checked, log off wins.
                if (!cbLogoff.Checked & !cbShutdown.Checked)
                    bNetlimit = 0;
                else if (cbLogoff.Checked)
                    bNetlimit = 1;
                else if (cbShutdown.Checked)
                    bNetlimit = 2;

                // An empty temp path defaults to "DrateRel" under Preferences.PatchRefPath.
                // Common.AppendBS is used so the folder name is joined after a separator.
                if (txtTempPatch.Text == "")
                    sTempPatch = Common.AppendBS(Preferences.PatchRefPath) + "DrateRel";
                else
                    sTempPatch = txtTempPatch.Text;

                // The quota is read from txtSessionQuota.Tag, not its Text. Empty, "Unlimited" or
                // non-numeric tags give 0.
                if (txtSessionQuota.Tag.ToString() == "" || txtSessionQuota.Tag.ToString() == "Unlimited")
                    SessionQuota = 0;
                else
                {
                    if (Common.IsNumeric(txtSessionQuota.Tag.ToString()))
                        SessionQuota = Convert.ToInt32(txtSessionQuota.Tag);
                    else
                        SessionQuota = 0;
                }

                // Both codes come from the combos' SelectedValue first. With encryption on and
                // compression value "0", they become encryType 1 and compressType 0. With
                // encryption on and any other compression, encryType becomes 10 and the
                // compression value is kept.
                compressType = Convert.ToInt32(cmbCompressionLevel.SelectedValue);
                encryType = Convert.ToInt32(cmbEncryptionMethod.SelectedValue);

                if (tsEncryption.Checked && cmbCompressionLevel.SelectedValue.ToString() == "0")
                {
                    encryType = 1; // 1- default
                    compressType = 0;
                }
                else if (tsEncryption.Checked)
                {
                    encryType = 10; // for 256
                }

                FileSelection = cmbFileSelection.SelectedIndex;
                WindowsMode = rbWindowsAccount.Checked;

                // With purge-if-deleted on, the PurgeDel field is used when above 0, and 1
                // otherwise. With it off, 0 is stored.
                if (tsPurgeIfDeleted.Checked)
                {
                    if (PurgeDel > 0)
                        iPurgeDel = Convert.ToInt32(PurgeDel);
                    else
                        iPurgeDel = 1;
                }
                else
                    iPurgeDel = 0;

                // For a NetReady schedule the flag is "1" followed by the chosen action index, so
                // index 2 gives "12". Any other frequency stores "0".
                if (rbNetReady.Checked)
                    NETReadyFlags = "1" + cmbNETReadyAction.SelectedIndex.ToString();
                else
                    NETReadyFlags = "0";

                bPurge = cmbpurge.Text;

                sSpaceMode = "Dynamic";
                sVolumeLock = "Online";
                sBMROption = "";
                // These assignments replace the defaults set just above. A checked skip-free-space
                // box means "Dynamic", and a checked volume-lock box means "Offline".
                if (chkSkipFreeSpace.Checked) sSpaceMode = "Dynamic"; else sSpaceMode = "Fixed";
                if (chkVolumelockonbackup.Checked) sVolumeLock = "Offline"; else sVolumeLock = "Online";

                if (tsSuspendBackupSet.Checked) gSuspended = "True"; else gSuspended = "False";

                // This overrides the value read from rbWindowsAccount, so the account block after
                // the save runs every time.
                WindowsMode = true;

                Split = 0;
                ThresholdSize = 0;
                ChunkSize = 0;
                // Split is 1 only when cbSplit is checked. The chunk threshold and chunk size fall
                // back to 0 when their text is not numeric.
                if (cbSplit.Checked) Split = 1; else Split = 0;
                if (Common.IsNumeric(txtChunkThreshold.Text.ToString())) ThresholdSize = Convert.ToInt32(txtChunkThreshold.Text); else ThresholdSize = 0;
                if (Common.IsNumeric(txtChkSize.Text.ToString())) ChunkSize = Convert.ToInt32(txtChkSize.Text); else ChunkSize = 0;
                CloudBackupLocation = Global.stCloudBackupLocation;

                //To Save Schedule Control..
                SaveScheduleCtls(mCurrSetID, ref iFrequency, ref Occurence, ref WeekDay, ref dtFrom, ref dtAlertTime, ref dtTill, ref BackupAttempts, ref NoRetention, ref VersionRetention, ref KeepLocationVersion, ref KeepLocationDays,
                                 ref KeepLocalDays, ref SessionQuota, ref compressType, ref encryType, ref DelRentionPeriod, ref enabled, ref v2v, ref bNetlimit,
                                 ref WindowsMode, ref WindowsUser, ref WindowsPass, ref Flags, ref FileSelection, ref iPurgeDel, getSetName(), NETReadyFlags, ServerName, bPurge, gSuspended,
                                 ref VersionCount, ref stRepeatTaskevery, ref stForadurationof, ref bStopTasks, ref stStoptaskifitrunslongerthan, ref iBackupWindow, ref Split, ref ThresholdSize, ref ChunkSize, ref CloudBackupLocation);

                // The BMR options are saved separately, after the main schedule record, and
                // sBMROption is passed as an empty string.
                SaveScheduleCtls_BMR(mCurrSetID, sSpaceMode, sBMROption, sVolumeLock);

                // An empty user becomes "P" with iType 0, and an empty password becomes "P".
                // Otherwise the stored credentials pass through with iType 1.
                if (WindowsMode)
                {
                    if (WindowsUser == "")
                    {
                        sUser = "P";
                        iType = 0;
                    }
                    else
                        sUser = WindowsUser;

                    if (WindowsPass == "")
                        sPass = "P";
                    else
                        sPass = WindowsPass;

                    // Application.DoEvents lets the form process pending messages between the task
                    // update steps.
                    ChangeUser("rb-" + getSetName(), sUser, sPass, iType);
                    Application.DoEvents();

                    // On Windows major version 6 or higher, the repeat and stop settings are
                    // applied only if at least one of them is set. The two-second sleep comes
                    // first, before the task named "rb-" plus the set name is updated.
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        //update the repeat trigger values for win 7
                        if (!string.IsNullOrEmpty(Global.sRepeatTaskevery) || !string.IsNullOrEmpty(Global.sForadurationof) || Global.bStopAllrunningtasks || !string.IsNullOrEmpty(Global.sStoptaskifitrunslongerthan))
                        {
                            System.Threading.Thread.Sleep(2000);
                            UpdateAdvancedTriggerSettings("rb-" + getSetName(), Global.sRepeatTaskevery, Global.sForadurationof, Global.bStopAllrunningtasks, Global.sStoptaskifitrunslongerthan);
                        }
                    }

                    Application.DoEvents();
                }

                // bFlagLoad is held true and Global.SetControllsCount is set to 2 while
                // SetAllControls refreshes the form from the saved values. bLoading follows the
                // same raise-and-restore pattern used above.
                bFlagLoad = true;
                Global.SetControllsCount = 2;
                if (bLoading) SetAllControls();
                else
                {
                    bLoading = true;
                    SetAllControls();
                    bLoading = false;
                }
                bFlagLoad = false;
            }
            catch (Exception Ex)
            {
                // The message is logged and shown to the user.
                Logs.WriteLog("Excp(SaveSchedule()) - Ex : " + Ex.Message.ToString(), 0, 0);
                // The dialog uses the form as its owner and the form's caption as its title.
                MessageBox.Show(this, Ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally { }
        }
    }
}
