/*
 * Loads the stored settings of the selected backup set into the schedule form's controls and into
 * shared Global fields. The set combo is filled from DBModule when it has no selection, and the
 * set's PType row value marks it as an image, Hyper-V or VMware set. SetScheduleCtls then returns
 * the stored settings through ref parameters. Those locals decide check, enabled, visible and text
 * states, and the backup-period layout runs once for every set and again in a branch chosen by
 * whether the combo text matches the image name, the VMware name, or neither. bLoading is set true
 * at the start and false just before EditForm, and skipclick is raised around each period radio
 * change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using Microsoft.Win32.TaskScheduler;
using System.Security.Principal;
using System.Management;
using Npgsql;
using NpgsqlTypes;
using Microsoft.Win32;
using MySql.Data;
using MySql.Data.MySqlClient;
using MySql.Data.Types;


namespace rClient
{
    public partial class frmSchedule : System.Windows.Forms.Form
    {
		/// <summary>
		/// Reads the current set's stored options and applies them to the form. The order of steps
		/// matters: mCurrSetID and Global.BACKUPSET_TYPE must be settled first, and the per-kind
		/// names in Global and BMR must be assigned before the name comparisons that pick a layout
		/// branch. Nothing is returned. If a step throws, the outer catch logs it, controls set
		/// before the failure keep their new values, and later controls keep their old ones.
		/// </summary>
		private void SetAllControls()
		{
			try
			{
				LoadImages();
				// The form-level credentials are emptied before the ref call. If SetScheduleCtls
				// leaves them unchanged, a value from an earlier call is therefore not carried
				// over.
				WindowsUser = "";
				WindowsPass = "";
				// These locals are defaults that SetScheduleCtls overwrites by ref. If Schedule
				// stays 0, every period switch below takes its daily case.
				int Schedule = 0;
				// The monthly layouts read indexes 1 to 5 of this array, for the first to fifth
				// week boxes.
				bool[] strWeekNumAr = new bool[6];
				// Index 0 is Sunday and index 6 is Saturday, matching the order in which the
				// weekday boxes are assigned below.
				bool[] strWeekDayAr = new bool[7];
				// Defaults to now. The once-only case compares only the date part of this value
				// with today.
				DateTime setDate = DateTime.Now;
				DateTime tmpSetTime = DateTime.Now;
				DateTime ScheduleTime = DateTime.Now;
				int tmpWindowSize = 0;
				int tmpServerAttemptWindow = 0;
				int iFlags = 0;
				bool bPHashMode = false;
				int iSetOption = 0;
				int tiCompreesionLevel = 0;
				int tiSessionLevel = 0;
				long lSessionQouta = 0;
				int tEncrypt = 0;
				int NoOfBackupsetsToKeepOnline = 0;
				int iDaysToOverWriteFiles = 0;
				int rollFwd = 0;
				long lDifferential = 0;
				int iShutdownPC = 0;
				string TempPatchPath = "";
				long lPurgeIfDeleted = 0;
				long lselectionmethodf = 0;
				bool bUseTaskScheduler = false;
				int ActionFlag = 0;
				string strBackupLocation = "";
				string BackupSrcType = "";
				string BackupSrcFullPath = "";
				string BackupSrcMode = "";
				int iKLCount = 0;
				string sRepeatTaskevery = "";
				string sForadurationof = "";
				bool bStopAllrunningtasks = false;
				string sStoptaskifitrunslongerthan = "";
				int iStreamingBackup = 0;
				int iMultiThreadFE = 0;
				int iMultiThreadBE = 0;
				string strCloudStatus = "";
				// bLoading stays true while controls are set. It is cleared only near the end,
				// just before EditForm, so an exception part way through leaves it true.
				bLoading = true;
				Schedule = 0;
				// Flags value handed to SetScheduleCtls unless that call replaces it.
				iFlags = 1;

				// With no selection (for example, the first load of the form), the set list is
				// fetched and bound first. Otherwise the current selection is taken as the set to
				// show.
				if (cmbBackupSet.SelectedIndex == -1)
				{
					// Fills Global.objdtBackupSet by ref. The table is shared with the type lookup
					// below, so that lookup sees the same rows the combo shows.
					DBModule.EnumcboBackupSets(ref Global.objdtBackupSet, mCurrSetID,false);
					if (Global.objdtBackupSet != null && Global.objdtBackupSet.Rows.Count > 0)
					{
						// The key column name depends on the database type: "ID" when
						// Global.intDBType is 1, "SetNames.ID" for any other type. The lookup loop
						// below repeats the same rule, so both must change together.
						if (Global.intDBType == 1)
							cmbBackupSet.ValueMember = "ID";
						else
							cmbBackupSet.ValueMember = "SetNames.ID";

						cmbBackupSet.DisplayMember = "Name";
						// ValueMember and DisplayMember are set before DataSource, and the startup
						// set is selected once the rows are bound.
						cmbBackupSet.DataSource = Global.objdtBackupSet;
						cmbBackupSet.SelectedValue = Global.StartupSetID;
					}

					// If the table was null or empty, SelectedValue is null and Convert.ToInt32
					// turns that into 0, so mCurrSetID becomes 0.
					mCurrSetID = Convert.ToInt32(cmbBackupSet.SelectedValue);
				}
				else
				{
					mCurrSetID = Convert.ToInt32(cmbBackupSet.SelectedValue);
				}

				// Type detection runs only when rows exist. BACKUPSET_TYPE is reset to 0 first, so
				// a set with no usable PType, or one not found, counts as kind 0 and gets no
				// special name below.
				if (Global.objdtBackupSet != null && Global.objdtBackupSet.Rows.Count > 0)
				{
					string strBackupSetValue = "";
					string sValueMember = "ID";
					Global.BACKUPSET_TYPE = 0;

					try
					{

						Logs.WriteLog("SAC: mCurrSetID - " + mCurrSetID, 0);
						Logs.WriteLog("SAC: SetsCount - " + Global.objdtBackupSet.Rows.Count, 0);
						if (Global.intDBType != 1)
							sValueMember = "SetNames.ID";
						// Linear scan for the row whose key equals mCurrSetID. The key goes
						// through Convert.ToInt16, so a key outside the short range throws
						// OverflowException. That exception lands in the inner catch and leaves
						// the type at 0.
						for (int i = 0; i < Global.objdtBackupSet.Rows.Count; i++)
						{
							if (mCurrSetID == Convert.ToInt16(Global.objdtBackupSet.Rows[i][sValueMember]))
							{
								// An empty PType does not stop the scan; the loop moves on. If
								// several rows share the ID, the first one with a non-empty PType
								// decides the type.
								strBackupSetValue = Convert.ToString(Global.objdtBackupSet.Rows[i]["PType"]);
								if (!string.IsNullOrEmpty(strBackupSetValue))
								{
									Global.BACKUPSET_TYPE = Convert.ToInt16(strBackupSetValue);
									break;
								}
							}
						}
					}
					catch (Exception ex)
					{
						// A failed lookup is only logged. The rest of the method goes on with
						// whatever type was reached, which is 0 unless a match was already parsed.
						Logs.WriteLog("Excp(SetAllControls) - " + ex.Message.ToString(), 0);
					}

					// All four per-kind names are cleared, then at most one is set to the combo
					// text. Example: PType 2 sets BackupSetNameHyperV to the combo text and leaves
					// both image names and the VMware name empty. The later layout branches depend
					// on these names.
					Global.BackupSetNameBMR = "";
					BMR.BackupSetNameBMR = "";
					Global.BackupSetNameHyperV = "";
					Global.BackupSetNameVMWare = "";
					// Type 3 is the image kind, 2 Hyper-V and 1 VMware, as the log lines state.
					// For type 0 or any other value, StartupSetName is not touched.
					if (Global.BACKUPSET_TYPE == 3)
					{
						Global.StartupSetName = cmbBackupSet.Text;
						Global.BackupSetNameBMR = cmbBackupSet.Text;
						BMR.BackupSetNameBMR = cmbBackupSet.Text;
						Logs.WriteLog("SAC: BackupSetType : Full Image Backup", 0);
					}
					else if (Global.BACKUPSET_TYPE == 2)
					{
						Global.StartupSetName = cmbBackupSet.Text;
						Global.BackupSetNameHyperV = cmbBackupSet.Text;
						Logs.WriteLog("SAC: BackupSetType : Hyper-V", 0);
					}
					else if (Global.BACKUPSET_TYPE == 1)
					{
						Global.StartupSetName = cmbBackupSet.Text;
						Global.BackupSetNameVMWare = cmbBackupSet.Text;
						Logs.WriteLog("SAC: BackupSetType : VMware", 0);
					}

				}

				// The two calls differ only in the boolean argument: true when the combo text
				// equals the image set name (case-insensitive), false otherwise. Besides the
				// locals, the call fills the form fields Flags, NETReadyFlags, bPurge and
				// gSuspended, and the credentials, all by ref.
				if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
					SetScheduleCtls(mCurrSetID, ref Schedule, ref strWeekNumAr, ref strWeekDayAr, ref setDate, ref tmpSetTime,
						ref ScheduleTime, ref tmpWindowSize, ref NoOfBackupsetsToKeepOnline, ref iFlags, ref bPHashMode,
						ref iSetOption, ref iDaysToOverWriteFiles, ref lSessionQouta, ref tiCompreesionLevel, ref tEncrypt,
						ref tiSessionLevel, ref rollFwd, ref lDifferential, ref iShutdownPC, ref bUseTaskScheduler,
						ref WindowsUser, ref WindowsPass, ref Flags, ref lselectionmethodf, ref lPurgeIfDeleted,
						ref NETReadyFlags, ref strBackupLocation, ref bPurge, ref gSuspended, true, ref BackupSrcType,
						ref BackupSrcFullPath, ref BackupSrcMode, ref iKLCount, ref sRepeatTaskevery, ref sForadurationof,
						ref bStopAllrunningtasks, ref sStoptaskifitrunslongerthan, ref tmpServerAttemptWindow,
						ref iStreamingBackup, ref iMultiThreadFE, ref iMultiThreadBE, ref strCloudStatus);
				else
					SetScheduleCtls(mCurrSetID, ref Schedule, ref strWeekNumAr, ref strWeekDayAr, ref setDate, ref tmpSetTime,
						ref ScheduleTime, ref tmpWindowSize, ref NoOfBackupsetsToKeepOnline, ref iFlags, ref bPHashMode,
						ref iSetOption, ref iDaysToOverWriteFiles, ref lSessionQouta, ref tiCompreesionLevel, ref tEncrypt,
						ref tiSessionLevel, ref rollFwd, ref lDifferential, ref iShutdownPC, ref bUseTaskScheduler,
						ref WindowsUser, ref WindowsPass, ref Flags, ref lselectionmethodf, ref lPurgeIfDeleted,
						ref NETReadyFlags, ref strBackupLocation, ref bPurge, ref gSuspended, false, ref BackupSrcType,
						ref BackupSrcFullPath, ref BackupSrcMode, ref iKLCount, ref sRepeatTaskevery, ref sForadurationof,
						ref bStopAllrunningtasks, ref sStoptaskifitrunslongerthan, ref tmpServerAttemptWindow,
						ref iStreamingBackup, ref iMultiThreadFE, ref iMultiThreadBE, ref strCloudStatus);
				// Both window sizes are published in Global as returned, before they are turned
				// into combo indexes further down.
				Global.iBackupwindow = tmpServerAttemptWindow;
				Global.isetwindow = tmpWindowSize;

				// In both branches cbSplit follows iStreamingBackup: 1 checks it and any other
				// value clears it. For image, Hyper-V and VMware sets, the layout branches may
				// still force it on later.
				if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
				{
					if (iStreamingBackup == 1)
					{
						cbSplit.Checked = true;
					}
					else
					{
						cbSplit.Checked = false;
					}
				}
				else
				{
					if (iStreamingBackup == 1)
					{
						cbSplit.Checked = true;
					}
					else
					{
						cbSplit.Checked = false;
					}
				}

				// The two multithread values fill the chunk threshold and chunk size boxes. When
				// split is on and a box ends up empty or "0", the chunk step near the end replaces
				// it with 1000 or 250.
				txtChunkThreshold.Text = iMultiThreadFE.ToString();
				txtChkSize.Text = iMultiThreadBE.ToString();

				// gSuspended is compared with the exact, case-sensitive string "True". A suspended
				// set has its type, period, properties, schedule-options and chunk groups
				// disabled; any other value enables all five.
				if (gSuspended == "True")
				{
					chkSuspendBackupSet.Checked = true;
					gbBackupTypes.Enabled = false;
					gbBackupPeriod.Enabled = false;
					gbProperties.Enabled = false;
					gbScheduleOptions.Enabled = false;
					gbChunk.Enabled = false;
				}
				else
				{
					chkSuspendBackupSet.Checked = false;
					gbBackupTypes.Enabled = true;
					gbBackupPeriod.Enabled = true;
					gbProperties.Enabled = true;
					gbScheduleOptions.Enabled = true;
					gbChunk.Enabled = true;
				}

				//SERVER BACKUP CHECK
				chkServer.Checked = getBackupLoc(strBackupLocation, 1);

				//SERVER BACKUP  DESIGN
				if (chkServer.Checked == true)
				{
					// getBackupLoc is read with 1 for server, 2 local, 3 cloud and 4 copy to disk,
					// as the section comments mark. A checked server box also sets
					// Global.bServerTransfer. The box can still be disabled again when copy to
					// disk turns out to be checked.
					chkServer.Enabled = true;
					Global.bServerTransfer = true;
				}
				else
					Global.bServerTransfer = false;

				// The local box is usable only when local transfer is allowed and a mirror path
				// exists. Otherwise it is forced off, so a stored local flag is not shown.
				if (Global.bLocalTransfer == true && Global.LocalMirrorPath != "")
				{
					// LOCAL BACKUP DESIGN
					chkLocal.Enabled = true;

					chkLocal.Checked = getBackupLoc(strBackupLocation, 2);
				}
				else
				{
					chkLocal.Enabled = false;
					chkLocal.Checked = false;
				}


				// A 30-character LockFeature yields its character at offset 28 (the 29th). Any
				// other non-empty length yields offset 36. A string that is not 30 long and
				// shorter than 37 makes Substring throw, and the outer catch then ends setup. If
				// LockFeature is empty, bDisableCloudService keeps whatever value it already had.
				if (Preferences.LockFeature != "")
				{
					if (Preferences.LockFeature.Length == 30)
						Global.bDisableCloudService = Preferences.LockFeature.Substring(28, 1);
					else
						Global.bDisableCloudService = Preferences.LockFeature.Substring(36, 1);
				}

				// Only "1" or "2" disables the cloud box. "0", an empty value or any other
				// character leaves it enabled. This sets enabled only; the stored cloud flag still
				// decides whether the box is checked.
				if (Global.bDisableCloudService != "")
				{
					if (Global.bDisableCloudService == "0")
					{
						chkCloud.Enabled = true;
					}
					else if (Global.bDisableCloudService == "1" || Global.bDisableCloudService == "2")
					{
						chkCloud.Enabled = false;
					}
					else
					{
						chkCloud.Enabled = true;
					}
				}
				else
				{
					chkCloud.Enabled = true;
				}

				//CLOUD BACKUP CHECK
				chkCloud.Checked = getBackupLoc(strBackupLocation, 3);

				//COPY TO DISK BACKUP CHECK
				chkC2D.Checked = getBackupLoc(strBackupLocation, 4);

				// COPY TO DISK BACKUP DESIGN
				// SERVER BACKUP CHECK && DESIGN
				if (chkC2D.Checked == true && chkC2D.Enabled == true)
				{
					// This check reads chkC2D.Enabled as it stood before this method, because the
					// box is only set enabled further down. When copy to disk is checked and
					// enabled, the server box is disabled and Global.bCopy2Disk is set.
					chkServer.Enabled = false;
					Global.bCopy2Disk = true;
				}
				else
					Global.bCopy2Disk = false;

				// WINDOWS TASK CHECK
				// WINDOWS TASK DESIGN
				btaskLoading = true;
				bUseTaskScheduler = true;
				if (bUseTaskScheduler)
				{
					chkUseWindowsTaskScheduler.Checked = true;
					btnOptions.Visible = true;
					// Common.GetTaskStatus receives the name from getSetName() and also updates
					// intTaskStatus by ref. The label shows the returned text after "Status: ".
					// btaskLoading is raised around this block while the box is changed.
					lblTaskStatus.Text = "Status: " + Common.GetTaskStatus(getSetName(), ref intTaskStatus);
				}
				else
				{
					chkUseWindowsTaskScheduler.Checked = false;
					btnOptions.Visible = false;
					lblTaskStatus.Text = "";
				}
				btaskLoading = false;


				// BACKUPTYPES CHECK AND DESIGN
				int l_BUType = GetSetType(mCurrSetID);

				// GetSetType returning 0 is shown as incremental. Any value outside 1 to 4 also
				// checks incremental through the default case, but i_BUType keeps that raw value;
				// for example 7 stays 7.
				if (l_BUType == 0)
					l_BUType = 1;

				// BACKUPTYPES DESIGN
				switch (l_BUType)
				{
					case 1:
						// incremental
						rbIncremental.Checked = true;
						break;
					case 2:
						// Differential
						rbDifferential.Checked = true;
						break;
					case 3:
						// Full
						rbFull.Checked = true;
						break;
					// Type 4 checks rbDrateRel. The image, Hyper-V and VMware branches read that
					// radio later to force split on and lock it.
					case 4:
						// BBR
						rbDrateRel.Checked = true;
						break;
					default:
						rbIncremental.Checked = true;
						break;
				}

				// Saved after the 0-to-1 substitution, so a type of 0 is stored as 1.
				i_BUType = l_BUType;

				// The time combos and copy-to-disk are enabled before the period layout, so only
				// the on-demand case needs to turn them off.
				cmbStartTime.Enabled = true;
				cmbAttemptWindow.Enabled = true;
				cmbBackupWindow.Enabled = true;
				chkC2D.Enabled = true;

				// BACKUP PERIOD DESIGN
				switch (Schedule)
				{
					// First period layout, applied to every set. The branch layouts further down
					// repeat it with extra steps for the matched set kind, so a change to one case
					// usually needs the same change in each copy.
					case 0:
						//daily
						lblDate.Visible = false;
						dtpDate.Visible = false;

						chkEvery.Checked = false;
						chkEvery.Enabled = false;
						ChkFirst.Checked = false;
						ChkFirst.Enabled = false;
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
						chkWednesday.Checked = false;
						chkWednesday.Enabled = false;
						chkThursday.Checked = false;
						chkThursday.Enabled = false;
						chkFriday.Checked = false;
						chkFriday.Enabled = false;
						chkSaturday.Checked = false;
						chkSaturday.Enabled = false;
						break;
					case 1:
						//weekly
						lblDate.Visible = false;
						dtpDate.Visible = false;

						// Weekly keeps the "every" box checked but locked, hides the date, locks
						// the week-number boxes, and loads the seven weekday boxes from
						// strWeekDayAr.
						chkEvery.Checked = true;
						chkEvery.Enabled = false;
						ChkFirst.Checked = false;
						ChkFirst.Enabled = false;
						chkSecond.Checked = false;
						chkSecond.Enabled = false;
						chkThird.Checked = false;
						chkThird.Enabled = false;
						chkFourth.Checked = false;
						chkFourth.Enabled = false;
						chkFifth.Checked = false;
						chkFifth.Enabled = false;
						chkSunday.Checked = strWeekDayAr[0];
						chkSunday.Enabled = true;
						chkMonday.Checked = strWeekDayAr[1];
						chkMonday.Enabled = true;
						chkTuesday.Checked = strWeekDayAr[2];
						chkTuesday.Enabled = true;
						chkWednesday.Checked = strWeekDayAr[3];
						chkWednesday.Enabled = true;
						chkThursday.Checked = strWeekDayAr[4];
						chkThursday.Enabled = true;
						chkFriday.Checked = strWeekDayAr[5];
						chkFriday.Enabled = true;
						chkSaturday.Checked = strWeekDayAr[6];
						chkSaturday.Enabled = true;

						cmbStartTime.Enabled = true;
						cmbAttemptWindow.Enabled = true;
						cmbBackupWindow.Enabled = true;

						if (Global.AllowLocal != 2)
							chkC2D.Enabled = true;
						break;
					case 2:
						//Monthly
						lblDate.Visible = false;
						dtpDate.Visible = false;

						chkEvery.Checked = false;
						chkEvery.Enabled = false;
						// Monthly loads the week-number boxes from strWeekNumAr[1..5] and the
						// weekdays from strWeekDayAr. Example: strWeekNumAr[2] true and
						// strWeekDayAr[1] true shows second week plus Monday checked.
						ChkFirst.Checked = strWeekNumAr[1];
						ChkFirst.Enabled = true;
						chkSecond.Checked = strWeekNumAr[2];
						chkSecond.Enabled = true;
						chkThird.Checked = strWeekNumAr[3];
						chkThird.Enabled = true;
						chkFourth.Checked = strWeekNumAr[4];
						chkFourth.Enabled = true;
						chkFifth.Checked = strWeekNumAr[5];
						chkFifth.Enabled = true;
						chkSunday.Checked = strWeekDayAr[0];
						chkSunday.Enabled = true;
						chkMonday.Checked = strWeekDayAr[1];
						chkMonday.Enabled = true;
						chkTuesday.Checked = strWeekDayAr[2];
						chkTuesday.Enabled = true;
						chkWednesday.Checked = strWeekDayAr[3];
						chkWednesday.Enabled = true;
						chkThursday.Checked = strWeekDayAr[4];
						chkThursday.Enabled = true;
						chkFriday.Checked = strWeekDayAr[5];
						chkFriday.Enabled = true;
						chkSaturday.Checked = strWeekDayAr[6];
						chkSaturday.Enabled = true;

						cmbStartTime.Enabled = true;
						cmbAttemptWindow.Enabled = true;
						cmbBackupWindow.Enabled = true;

						if (Global.AllowLocal != 2)
							chkC2D.Enabled = true;
						break;
					case 3:
						//Once Only
						lblDate.Visible = true;
						dtpDate.Visible = true;
						// A once-only date already past hides the date and rewrites Schedule to 4.
						// The later radio switch then checks rbOndemand instead of rbOnceOnly, and
						// the final date step uses today's date. Example: a stored date of
						// yesterday shows the set as on demand.
						if (setDate.Date < DateTime.Now.Date)
						{
							lblDate.Visible = false;
							dtpDate.Visible = false;
							Schedule = 4;//no report sets schedules
						}

						chkEvery.Checked = false;
						chkEvery.Enabled = false;
						ChkFirst.Checked = false;
						ChkFirst.Enabled = false;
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
						chkWednesday.Checked = false;
						chkWednesday.Enabled = false;
						chkThursday.Checked = false;
						chkThursday.Enabled = false;
						chkFriday.Checked = false;
						chkFriday.Enabled = false;
						chkSaturday.Checked = false;
						chkSaturday.Enabled = false;
						cmbStartTime.Enabled = true;
						cmbAttemptWindow.Enabled = true;
						cmbBackupWindow.Enabled = true;

						if (Global.AllowLocal != 2)
							chkC2D.Enabled = true;
						dtpDate.Value = setDate;

						break;
					// On demand disables the time combos and copy-to-disk. In this first pass it
					// leaves the weekday and week boxes as they were.
					case 4:
						//On Demand
						cmbStartTime.Enabled = false;
						cmbAttemptWindow.Enabled = false;
						cmbBackupWindow.Enabled = false;
						chkC2D.Enabled = false;
						break;
					case 5:
						// Net Ready
						lblDate.Visible = false;
						dtpDate.Visible = false;

						cmbNETReadyAction.Visible = true;
						lblAction.Visible = true;
						// The second character of NETReadyFlags is the action index; for example
						// "13" selects index 3. A flags string shorter than two characters, or a
						// non-digit there, throws, and the outer catch ends setup.
						cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));

						break;

					// Any unknown schedule number is laid out like daily, and the radio switch
					// below checks rbDaily for it too.
					default:
						//Daily
						lblDate.Visible = false;
						dtpDate.Visible = false;

						chkEvery.Checked = false;
						chkEvery.Enabled = false;
						ChkFirst.Checked = false;
						ChkFirst.Enabled = false;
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
						chkWednesday.Checked = false;
						chkWednesday.Enabled = false;
						chkThursday.Checked = false;
						chkThursday.Enabled = false;
						chkFriday.Checked = false;
						chkFriday.Enabled = false;
						chkSaturday.Checked = false;
						chkSaturday.Enabled = false;
						break;

				}


				// rollFwd 0 checks the threshold box and fills both roll text boxes from
				// tiSessionLevel, with 0 shown as "Unlimited" and "0". Example: tiSessionLevel 5
				// gives "5" in both and no percent selection. A non-zero rollFwd clears the box
				// and selects its percent entry instead.
				if (rollFwd == 0)
				{
					chkRollForwardThreshold.Checked = true;
					if (tiSessionLevel == 0)
					{
						txtRollFwd.Text = "Unlimited";
						txtRollFwdThreshold.Text = "0";
					}
					else
					{
						txtRollFwd.Text = tiSessionLevel.ToString();
						txtRollFwdThreshold.Text = tiSessionLevel.ToString();
					}
					cmbThresholdSize.SelectedIndex = -1;
				}
				else
				{
					chkRollForwardThreshold.Checked = false;
					// Searches the list for the text "<rollFwd> %". If no item matches, the text
					// is added and the search runs again. The added item always matches on the
					// next pass, so the loop adds at most one item. For example, rollFwd 15
					// selects or adds "15 %". The loop ends once an item is selected.
					cmbThresholdSize.SelectedIndex = -1;
					while (true)
					{
						for (int i = 0; i < cmbThresholdSize.Items.Count; i++)
						{
							if (cmbThresholdSize.Items[i].ToString() == rollFwd + " %")
							{
								cmbThresholdSize.SelectedIndex = i;
							}
						}

						if (cmbThresholdSize.SelectedIndex != -1)
							break;

						cmbThresholdSize.Items.Add(rollFwd + " %");
					}
					// Whenever a percent entry is selected, both roll text boxes are reset to
					// "10", whatever tiSessionLevel holds.
					txtRollFwd.Text = "10";
					txtRollFwdThreshold.Text = "10";
				}
				// Only the exact value 1 checks differential mode; 0 or any other value clears it.
				if (lDifferential == 1)
				{
					chkDifferentialMode.Checked = true;
				}
				else
				{
					chkDifferentialMode.Checked = false;
				}
				// 1 means logoff and 2 shutdown. Every other value, including negatives, leaves
				// both boxes cleared, so at most one of the two is ever checked here.
				switch (iShutdownPC)
				{
					case 0:
						//None
						chkBackupandLogoff.Checked = false;
						chkBackupandShutDown.Checked = false;
						break;
					case 1:
						//Logoff
						chkBackupandLogoff.Checked = true;
						chkBackupandShutDown.Checked = false;
						break;
					case 2:
						//ShutDown
						chkBackupandLogoff.Checked = false;
						chkBackupandShutDown.Checked = true;
						break;
					default:
						chkBackupandLogoff.Checked = false;
						chkBackupandShutDown.Checked = false;
						break;
				}

				if (TempPatchPath != "")
					txtTempPatch.Text = TempPatchPath;
				else
					txtTempPatch.Text = Common.AppendBS(Preferences.PatchRefPath) + "DrateRel";

				gbBackupTypes.Visible = true;

				// BACKUP PERIOD SETTING CHECK AND DESIGN
				switch (Schedule)
				{
					// Each period radio is set with skipclick raised and lowered around it. The
					// radio is chosen from Schedule after the first layout, which may already have
					// turned a past once-only 3 into 4.
					case 0:
						skipclick = true;
						rbDaily.Checked = true;
						skipclick = false;
						break;
					case 1:
						skipclick = true;
						rbWeekly.Checked = true;
						skipclick = false;
						break;
					case 2:
						skipclick = true;
						rbMonthly.Checked = true;
						skipclick = false;
						break;
					case 3:
						skipclick = true;
						rbOnceOnly.Checked = true;
						skipclick = false;
						break;
					case 4:
						skipclick = true;
						rbOndemand.Checked = true;
						skipclick = false;
						break;
					case 5:
						skipclick = true;
						rbNetReady.Checked = true;
						skipclick = false;
						break;
					default:
						skipclick = true;
						rbDaily.Checked = true;
						skipclick = false;
						break;

				}

				// SCHEDULE TIME SETTING
				for (int i = 0; i < cmbStartTime.Items.Count; i++)
				{
					// The stored time is matched as 24-hour "HH:mm" text; for example 21:05
					// matches the entry "21:05". The first equal entry is selected.
					if (cmbStartTime.Items[i].ToString() == tmpSetTime.ToString("HH:mm"))
					{
						cmbStartTime.SelectedIndex = i;
						break;
					}
				}

				// With no match, the first entry is selected. An empty list makes this assignment
				// throw, and the outer catch then ends setup.
				if (cmbStartTime.SelectedIndex == -1)
				{
					cmbStartTime.SelectedIndex = 0;
				}


				// BIND SERVER ATTEMPT TIME
				BindServerTime();

				// BindServerTime rebuilds the server list first. It is then matched to the same
				// stored start time as the start combo.
				for (int i = 0; i < cmbServer.Items.Count; i++)
				{
					if (cmbServer.Items[i].ToString() == tmpSetTime.ToString("HH:mm"))
					{
						cmbServer.SelectedIndex = i;
						break;
					}
				}

				// If the server list has no match, its first entry is used. The two window combos
				// that follow are selected by counting back from index 23, so a stored window of 0
				// selects index 23 and 23 selects index 0. A value that gives an index outside a
				// list throws, and the outer catch ends setup.
				if (cmbServer.SelectedIndex == -1)
				{
					cmbServer.SelectedIndex = 0;
				}

				// BACKUP WINDOW SETTING
				cmbAttemptWindow.SelectedIndex = 23 - tmpWindowSize;
				// SERVER ATTEMPT WINDOW SETTING
				cmbBackupWindow.SelectedIndex = 23 - tmpServerAttemptWindow;
				// PURGE SETTING
				txtPurgeDays.Text = iDaysToOverWriteFiles.ToString();

				//KL versioning settings
				if (Common.IsNumeric(iKLCount.ToString()))
					txtKLVersioning.Text = iKLCount.ToString();
				else 
					txtKLVersioning.Text = "0";

				// These four task-scheduler options are not put into any control here; they are
				// only stored in Global.
				Global.sRepeatTaskevery = sRepeatTaskevery;
				Global.sForadurationof = sForadurationof;
				Global.bStopAllrunningtasks = bStopAllrunningtasks;
				Global.sStoptaskifitrunslongerthan = sStoptaskifitrunslongerthan;

				// A positive purge-days value checks the purge box and disables the keep-online
				// count and session-quota boxes. Zero or a negative value clears the box, forces
				// the days text to "0", and enables those three controls. In both branches the
				// days box and its label stay enabled.
				if (iDaysToOverWriteFiles > 0)
				{
					chkPurgeFilesolderthan.Checked = true;
					txtPurgeDays.Enabled = true;
					lblDays.Enabled = true;
					lblNumberOfBackupSetstoKeepOnline.Enabled = false;
					txtNoOfBackupSetstoKeepOnline.Enabled = false;
					txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = false;
				}
				else
				{
					chkPurgeFilesolderthan.Checked = false;

					txtPurgeDays.Text = "0";
					txtPurgeDays.Enabled = true;
					lblDays.Enabled = true;
					lblNumberOfBackupSetstoKeepOnline.Enabled = true;
					txtNoOfBackupSetstoKeepOnline.Enabled = true;
					txtSesionQuotaNuberofBackupsetstokeepOnline.Enabled = true;
				}
				// BACKUPSET KEEP ONLINE
				if (NoOfBackupsetsToKeepOnline == 0)
					txtNoOfBackupSetstoKeepOnline.Text = "Unlimited";
				else
					txtNoOfBackupSetstoKeepOnline.Text = NoOfBackupsetsToKeepOnline.ToString();

				// KEEP VERSIONS ONLINE CHECK
				chkKLVofFilesOnline.Checked = bPHashMode == true ? true : false;

				// KEEP VERSIONS ONLINE DESIGN
				if (chkKLVofFilesOnline.Checked == false)
				{
					// With keep-versions unchecked, the count box is disabled and both fonts drop
					// to the normal label font. The label is placed per culture; a culture not
					// listed keeps the label's current position and size.
					txtKLVersioning.Enabled = false;
					txtKLVersioning.Font = colors.FONT_LABEL_NORMAL;
					lblKLVersioning.Font = colors.FONT_LABEL_NORMAL;
					switch (Global.strCulture)
					{
						case "English US":
							lblKLVersioning.Location = new System.Drawing.Point(339, 90);
							lblKLVersioning.Size = new Size(83, 15);
							break;
						case "French (Canadian)":
							lblKLVersioning.Location = new System.Drawing.Point(433, 90);
							lblKLVersioning.Size = new Size(106, 15);
							break;
						case "German":
							lblKLVersioning.Location = new System.Drawing.Point(462, 90);
							lblKLVersioning.Size = new Size(101, 15);
							break;
						case "Hungarian":
							lblKLVersioning.Location = new System.Drawing.Point(480, 90);
							lblKLVersioning.Size = new Size(58, 15);
							break;
						case "Italian":
							lblKLVersioning.Location = new System.Drawing.Point(481, 90);
							lblKLVersioning.Size = new Size(83, 15);
							break;
						case "Portuguese":
							lblKLVersioning.Location = new System.Drawing.Point(485, 90);
							lblKLVersioning.Size = new Size(78, 15);
							break;
						case "Spanish (Spanish)":
							lblKLVersioning.Location = new System.Drawing.Point(490, 90);
							lblKLVersioning.Size = new Size(94, 15);
							break;
						case "Swedish":
							lblKLVersioning.Location = new System.Drawing.Point(459, 90);
							lblKLVersioning.Size = new Size(83, 15);
							break;
					}
				}
				else
				{
					// The checked layout uses the label font and differs from the unchecked one by
					// a few pixels for some cultures. Example: French (Canadian) moves from x 433
					// width 106 to x 434 width 111.
					txtKLVersioning.Enabled = true;
					txtKLVersioning.Font = colors.FONT_LABEL;
					lblKLVersioning.Font = colors.FONT_LABEL;

					switch (Global.strCulture)
					{
						case "English US":
							lblKLVersioning.Location = new System.Drawing.Point(339, 90);
							lblKLVersioning.Size = new Size(83, 15);
							break;
						case "French (Canadian)":
							lblKLVersioning.Location = new System.Drawing.Point(434, 90);
							lblKLVersioning.Size = new Size(111, 15);
							break;
						case "German":
							lblKLVersioning.Location = new System.Drawing.Point(461, 90);
							lblKLVersioning.Size = new Size(102, 15);
							break;
						case "Hungarian":
							lblKLVersioning.Location = new System.Drawing.Point(480, 90);
							lblKLVersioning.Size = new Size(59, 15);
							break;
						case "Italian":
							lblKLVersioning.Location = new System.Drawing.Point(481, 90);
							lblKLVersioning.Size = new Size(83, 15);
							break;
						case "Portuguese":
							lblKLVersioning.Location = new System.Drawing.Point(484, 90);
							lblKLVersioning.Size = new Size(79, 15);
							break;
						case "Spanish (Spanish)":
							lblKLVersioning.Location = new System.Drawing.Point(489, 90);
							lblKLVersioning.Size = new Size(95, 15);
							break;
						case "Swedish":
							lblKLVersioning.Location = new System.Drawing.Point(459, 90);
							lblKLVersioning.Size = new Size(83, 15);
							break;
					}
				}

				// After trimming, a count of "0" is shown as "1", so a set with no stored count
				// displays 1.
				if (txtKLVersioning.Text.Trim() == "0")
					txtKLVersioning.Text = "1";

				// PURGE IF DELETED
				PurgeDel = lPurgeIfDeleted;
				// PurgeDel keeps the raw value, while any non-zero value, including negatives,
				// checks the box and draws it in the mandatory error colour. Zero clears it and
				// uses the normal mandatory colour.
				bPurgeDelete = false;
				if (lPurgeIfDeleted == 0)
				{
					chkPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_NORMAL;
					chkPurgeIfDeleted.Checked = false;
				}
				else
				{
					bPurgeDelete = true;
					chkPurgeIfDeleted.Checked = true;
					chkPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_ERROR;
				}
				// SESSION QUOTA DESIGN


				if (lSessionQouta == 0)
				{
					// Tag carries the numeric quota whichever text is shown. Example: 500 shows
					// "500 Mb" with Tag 500, and 0 shows "Unlimited" with Tag 0.
					txtSessionQuota.Text = "Unlimited";
					txtSessionQuota.Tag = lSessionQouta;
				}
				else
				{
					txtSessionQuota.Text = lSessionQouta + " Mb";
					txtSessionQuota.Tag = lSessionQouta;
				}

				// ENCRYPTION CHECK AND DESIGN
				if (tEncrypt == 1)
					chkNoEncryption.Checked = true;
				else if (tEncrypt == 10)
					chkNoEncryption.Checked = true;
				else
				{
					// Only tEncrypt values 1 and 10 check the no-encryption box; all other values
					// clear it.
					chkNoEncryption.Checked = false;
				}


				// Stored levels 0, 3, 6 and 9 map to combo indexes 0 to 3. Any other level, such
				// as 5, falls back to index 0.
				switch (tiCompreesionLevel)
				{
					case 0:
						//None
						cmbCompressionLevel.SelectedIndex = 0;
						break;
					case 3:
						//Normal
						cmbCompressionLevel.SelectedIndex = 1;
						break;
					case 6:
						//Extreme
						cmbCompressionLevel.SelectedIndex = 2;
						break;
					case 9:
						//High
						cmbCompressionLevel.SelectedIndex = 3;
						break;
					default:
						cmbCompressionLevel.SelectedIndex = 0;
						break;
				}

				if (Global.intRetail == 1)
					tEncrypt = 1;

				//FILE SELECTION

				if (lselectionmethodf == 1)
				{
					// Methods 1 to 3 select the same combo index and are mirrored in
					// mcurFileSelection. Any other value, including 0, selects index 0.
					cmbFileSelection.SelectedIndex = 1;
					mcurFileSelection = 1;
				}
				else if (lselectionmethodf == 2)
				{
					cmbFileSelection.SelectedIndex = 2;
					mcurFileSelection = 2;
				}
				else if (lselectionmethodf == 3)
				{
					cmbFileSelection.SelectedIndex = 3;
					mcurFileSelection = 3;
				}
				else
				{
					cmbFileSelection.SelectedIndex = 0;
					mcurFileSelection = 0;
				}


				// Shows the stored date for now. The last step of the method assigns the picker
				// again from the final Schedule.
				dtpDate.Value = setDate;

				// When NETReadyFlags is non-empty, a first character of 1 shows the action combo
				// and selects the index given by the second character. Any other first digit hides
				// both. Examples: "12" shows index 2, and "05" hides the action. A non-digit makes
				// Convert throw.
				if (NETReadyFlags != "")
				{
					ActionFlag = Convert.ToInt16(NETReadyFlags.Substring(0, 1));
					if (ActionFlag == 1)
					{
						cmbNETReadyAction.Visible = true;
						lblAction.Visible = true;
						cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));
					}
					else
					{
						cmbNETReadyAction.Visible = false;
						lblAction.Visible = false;
					}
				}

				// Server-only selects purge index 0 and locks it. No server but local or cloud
				// selects index 1 and locks it. Any other mix, including server together with
				// local or cloud, or no location at all, selects index 0 and leaves it editable.
				if (chkServer.Checked == true && chkLocal.Checked == false && chkCloud.Checked == false)
				{
					cmbpurge.SelectedIndex = 0;
					cmbpurge.Enabled = false;

				}
				else if (chkServer.Checked == false && (chkLocal.Checked == true || chkCloud.Checked == true))
				{
					cmbpurge.SelectedIndex = 1;
					cmbpurge.Enabled = false;
				}
				else
				{
					cmbpurge.SelectedIndex = 0;
					cmbpurge.Enabled = true;
				}

				// For the image set, purge is written as "All" through UpdatePurgeValues for
				// Global.StartupSetID, and bPurge is updated too. The final purge step therefore
				// writes "All" back into the combo.
				if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
				{
					UpdatePurgeValues(Global.StartupSetID, "All");
					cmbpurge.Text = "All";
					bPurge = cmbpurge.Text;

					gbFullImageBackupSetings.Visible = true;

					// SKIP FREE SPACE CHECK AND DESIGN
					if (BackupSrcType.Trim() != "")
					{
						// Skip-free-space is checked for "Dynamic" and also when no source type is
						// stored; any other value clears it. The volume-lock box below is checked
						// only for the exact value "Offline".
						if (BackupSrcType == "Dynamic")
							chkSkipFreeSpace.Checked = true;
						else
							chkSkipFreeSpace.Checked = false;
					}
					else
						chkSkipFreeSpace.Checked = true;

					// BACKUP BY VOL LOCK CHECK AND DESGIN
					if (BackupSrcMode.Trim() != "")
					{
						if (BackupSrcMode == "Offline")
							chkVolumelockonbackup.Checked = true;
						else
							chkVolumelockonbackup.Checked = false;
					}
					else
						chkVolumelockonbackup.Checked = false;

					// The image-settings group is raised above the DrateRel options for the image
					// set. Non-image sets reverse this order.
					gbDrateRelOptions.SendToBack();
					gbFullImageBackupSetings.BringToFront();

					// An image set going to the server without split asks the user first. OK turns
					// split on; Cancel leaves it off. The prompt and title come from objINI, with
					// the given defaults when the keys are missing.
					if (cbSplit.Checked == false && chkServer.Checked == true)
					{
						//Full Image Backup file needs to be chunked for online transfer

						DialogResult dlgResult;
						dlgResult = MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"),
							objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
						if (dlgResult == DialogResult.OK)
						{
							cbSplit.Checked = true;
						}

					}

				}
				else
				{
					// Non-image sets show the stored purge text, or the first entry when bPurge is
					// empty.
					if (bPurge != "")
						cmbpurge.Text = bPurge;
					else
						cmbpurge.SelectedIndex = 0;

					gbFullImageBackupSetings.Visible = false;
					gbDrateRelOptions.BringToFront();
					gbFullImageBackupSetings.SendToBack();
				}

				// Copy-to-disk is made visible and the image location button hidden. The image
				// branch then shows the button again.
				chkC2D.Visible = true;
				btnImageBackupLocation.Visible = false;


				// Three layout branches: the image set (matched by name, case-insensitive), then
				// the VMware set (matched after trimming), then every other set, including
				// Hyper-V.
				if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
				{
					// An image set cannot use Net Ready, incremental or differential. These radios
					// are unchecked and disabled; full and DrateRel are not touched here.
					rbNetReady.Checked = false;
					rbNetReady.Enabled = false;

					rbIncremental.Checked = false;
					rbDifferential.Checked = false;

					rbIncremental.Enabled = false;
					rbDifferential.Enabled = false;

					//BMR selected
					cbSplit.Enabled = true;
					// Enabled here first so the name checks below can lock them again for the
					// matched kind.
					chkDifferentialMode.Enabled = true;
					chkRollForwardThreshold.Enabled = true;

					// The two roll text boxes follow the threshold box, which was checked earlier
					// only when rollFwd was 0.
					if (chkRollForwardThreshold.Checked)
					{
						txtRollFwd.Enabled = true;
						txtRollFwdThreshold.Enabled = true;
					}
					else
					{
						txtRollFwd.Enabled = false;
						txtRollFwdThreshold.Enabled = false;
					}

					// For image, Hyper-V and VMware sets, DrateRel forces split on and locks it.
					// Differential mode and roll forward are disabled for all three kinds of set.
					if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
					{
						// Example: a set whose stored type is 4 has rbDrateRel checked, so split
						// becomes checked and locked. A full-type set keeps split editable.
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}
					else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}
					else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}

					// The font shows the final enabled state: FONT_LABEL when enabled,
					// FONT_LABEL_NORMAL when locked. The same pattern applies to roll forward
					// below.
					if (chkDifferentialMode.Enabled == true)
						chkDifferentialMode.Font = colors.FONT_LABEL;
					else
						chkDifferentialMode.Font = colors.FONT_LABEL_NORMAL;

					if (chkRollForwardThreshold.Enabled == true)
						chkRollForwardThreshold.Font = colors.FONT_LABEL;
					else
						chkRollForwardThreshold.Font = colors.FONT_LABEL_NORMAL;

					chkC2DLocation();

					// The image location button is shown and enabled only in this branch.
					btnImageBackupLocation.Visible = true;

					// LOCAL BACKUP CHECK
					if (Global.bLocalTransfer == true && Global.LocalMirrorPath != "")
						chkLocal.Enabled = true;
					else
						chkLocal.Enabled = false;

					btnImageBackupLocation.Enabled = true;

					// Enabled again before the image period layout, because on demand disables
					// them.
					cmbStartTime.Enabled = true;
					cmbAttemptWindow.Enabled = true;
					cmbBackupWindow.Enabled = true;
					chkC2D.Enabled = true;

					// BACKUP PERIOD DESIGN
					switch (Schedule)
					{
						// Second period layout for the image set. Unlike the first pass, on demand
						// and Net Ready here also clear and disable every week and weekday box.
						case 0:
							//daily
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;
						case 1:
							//weekly
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = true;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
							chkSecond.Checked = false;
							chkSecond.Enabled = false;
							chkThird.Checked = false;
							chkThird.Enabled = false;
							chkFourth.Checked = false;
							chkFourth.Enabled = false;
							chkFifth.Checked = false;
							chkFifth.Enabled = false;
							chkSunday.Checked = strWeekDayAr[0];
							chkSunday.Enabled = true;
							chkMonday.Checked = strWeekDayAr[1];
							chkMonday.Enabled = true;
							chkTuesday.Checked = strWeekDayAr[2];
							chkTuesday.Enabled = true;
							chkWednesday.Checked = strWeekDayAr[3];
							chkWednesday.Enabled = true;
							chkThursday.Checked = strWeekDayAr[4];
							chkThursday.Enabled = true;
							chkFriday.Checked = strWeekDayAr[5];
							chkFriday.Enabled = true;
							chkSaturday.Checked = strWeekDayAr[6];
							chkSaturday.Enabled = true;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;


							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;

							break;
						case 2:
							//Monthly
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = strWeekNumAr[1];
							ChkFirst.Enabled = true;
							chkSecond.Checked = strWeekNumAr[2];
							chkSecond.Enabled = true;
							chkThird.Checked = strWeekNumAr[3];
							chkThird.Enabled = true;
							chkFourth.Checked = strWeekNumAr[4];
							chkFourth.Enabled = true;
							chkFifth.Checked = strWeekNumAr[5];
							chkFifth.Enabled = true;
							chkSunday.Checked = strWeekDayAr[0];
							chkSunday.Enabled = true;
							chkMonday.Checked = strWeekDayAr[1];
							chkMonday.Enabled = true;
							chkTuesday.Checked = strWeekDayAr[2];
							chkTuesday.Enabled = true;
							chkWednesday.Checked = strWeekDayAr[3];
							chkWednesday.Enabled = true;
							chkThursday.Checked = strWeekDayAr[4];
							chkThursday.Enabled = true;
							chkFriday.Checked = strWeekDayAr[5];
							chkFriday.Enabled = true;
							chkSaturday.Checked = strWeekDayAr[6];
							chkSaturday.Enabled = true;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;

							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;
							break;
						case 3:
							//Once Only
							lblDate.Visible = true;
							dtpDate.Visible = true;
							if (setDate.Date < DateTime.Now.Date)
							{
								lblDate.Visible = false;
								dtpDate.Visible = false;
								Schedule = 4;//no report sets schedules
							}

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;

							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;
							dtpDate.Value = setDate;

							break;
						// On demand locks the time combos and copy-to-disk, hides the date and
						// clears all period boxes.
						case 4:
							//On Demand
							cmbStartTime.Enabled = false;
							cmbAttemptWindow.Enabled = false;
							cmbBackupWindow.Enabled = false;
							chkC2D.Enabled = false;
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;

						case 5:
							// Net Ready
							//	- If Net Ready is selected, disable all the other controls in 'BACKUP PERIOD' section.
							lblDate.Visible = false;
							dtpDate.Visible = false;

							cmbNETReadyAction.Visible = true;
							lblAction.Visible = true;
							// Reads the action index from the second character of NETReadyFlags
							// again; a flags string shorter than two characters throws.
							cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;

					}
				}
				else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
				{

					// VMware set: split, differential and roll forward are enabled, then the name
					// checks below lock differential and roll forward for the matched kind.
					cbSplit.Enabled = true;
					chkDifferentialMode.Enabled = true;
					chkRollForwardThreshold.Enabled = true;
					if (chkRollForwardThreshold.Checked)
					{
						txtRollFwd.Enabled = true;
						txtRollFwdThreshold.Enabled = true;
					}
					else
					{
						txtRollFwd.Enabled = false;
						txtRollFwdThreshold.Enabled = false;
					}

					if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}
					else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}
					else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}

					if (chkDifferentialMode.Enabled == true)
						chkDifferentialMode.Font = colors.FONT_LABEL;
					else
						chkDifferentialMode.Font = colors.FONT_LABEL_NORMAL;

					if (chkRollForwardThreshold.Enabled == true)
						chkRollForwardThreshold.Font = colors.FONT_LABEL;
					else
						chkRollForwardThreshold.Font = colors.FONT_LABEL_NORMAL;

					//DRATEREL SCHEDULE OPTIONS
					rbIncremental.Checked = false;
					// A VMware set loses incremental, differential and Net Ready. All the other
					// period radios and boxes are enabled, and the switch below clears and
					// disables the ones that do not apply.
					rbDifferential.Checked = false;

					rbIncremental.Enabled = false;
					rbDifferential.Enabled = false;

					rbNetReady.Checked = false;
					rbNetReady.Enabled = false;
					// Enable/Disabling all controls in Backup period
					rbDaily.Enabled = true;
					rbWeekly.Enabled = true;
					rbMonthly.Enabled = true;
					rbOnceOnly.Enabled = true;
					rbOndemand.Enabled = true;
					chkEvery.Enabled = true;
					ChkFirst.Enabled = true;
					chkSecond.Enabled = true;
					chkThird.Enabled = true;
					chkFourth.Enabled = true;
					chkFifth.Enabled = true;
					chkSunday.Enabled = true;
					chkMonday.Enabled = true;
					chkTuesday.Enabled = true;
					chkWednesday.Enabled = true;
					chkThursday.Enabled = true;
					chkFriday.Enabled = true;
					chkSaturday.Enabled = true;

					//ADVANCED OPTIONS ENABLE/DISABLE
					chkNoEncryption.Enabled = true;
					// Advanced options, including no-encryption, compression, logoff and shutdown,
					// are all enabled for the VMware set.
					cmbCompressionLevel.Enabled = true;
					chkBackupandLogoff.Enabled = true;
					chkBackupandShutDown.Enabled = true;

					// BACKUP PERIOD DESIGN
					switch (Schedule)
					{
						// Third copy of the period layout, for VMware sets. It follows the same
						// cases as the image branch.
						case 0:
							//daily
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;
						case 1:
							//weekly
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = true;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
							chkSecond.Checked = false;
							chkSecond.Enabled = false;
							chkThird.Checked = false;
							chkThird.Enabled = false;
							chkFourth.Checked = false;
							chkFourth.Enabled = false;
							chkFifth.Checked = false;
							chkFifth.Enabled = false;
							chkSunday.Checked = strWeekDayAr[0];
							chkSunday.Enabled = true;
							chkMonday.Checked = strWeekDayAr[1];
							chkMonday.Enabled = true;
							chkTuesday.Checked = strWeekDayAr[2];
							chkTuesday.Enabled = true;
							chkWednesday.Checked = strWeekDayAr[3];
							chkWednesday.Enabled = true;
							chkThursday.Checked = strWeekDayAr[4];
							chkThursday.Enabled = true;
							chkFriday.Checked = strWeekDayAr[5];
							chkFriday.Enabled = true;
							chkSaturday.Checked = strWeekDayAr[6];
							chkSaturday.Enabled = true;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;

							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;

							break;
						case 2:
							//Monthly
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = strWeekNumAr[1];
							ChkFirst.Enabled = true;
							chkSecond.Checked = strWeekNumAr[2];
							chkSecond.Enabled = true;
							chkThird.Checked = strWeekNumAr[3];
							chkThird.Enabled = true;
							chkFourth.Checked = strWeekNumAr[4];
							chkFourth.Enabled = true;
							chkFifth.Checked = strWeekNumAr[5];
							chkFifth.Enabled = true;
							chkSunday.Checked = strWeekDayAr[0];
							chkSunday.Enabled = true;
							chkMonday.Checked = strWeekDayAr[1];
							chkMonday.Enabled = true;
							chkTuesday.Checked = strWeekDayAr[2];
							chkTuesday.Enabled = true;
							chkWednesday.Checked = strWeekDayAr[3];
							chkWednesday.Enabled = true;
							chkThursday.Checked = strWeekDayAr[4];
							chkThursday.Enabled = true;
							chkFriday.Checked = strWeekDayAr[5];
							chkFriday.Enabled = true;
							chkSaturday.Checked = strWeekDayAr[6];
							chkSaturday.Enabled = true;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;

							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;
							break;
						case 3:
							//Once Only
							lblDate.Visible = true;
							dtpDate.Visible = true;
							if (setDate.Date < DateTime.Now.Date)
							{
								lblDate.Visible = false;
								dtpDate.Visible = false;
								Schedule = 4;//no report sets schedules
							}
							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;

							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;
							dtpDate.Value = setDate;

							break;
						case 4:
							//On Demand
							cmbStartTime.Enabled = false;
							cmbAttemptWindow.Enabled = false;
							cmbBackupWindow.Enabled = false;
							chkC2D.Enabled = false;
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;

						case 5:
							// Net Ready
							//	- If Net Ready is selected, disable all the other controls in 'BACKUP PERIOD' section.
							lblDate.Visible = false;
							dtpDate.Visible = false;

							cmbNETReadyAction.Visible = true;
							lblAction.Visible = true;
							cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;

					}
				}
				else
				{


					if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
					{
						//BMR SERVER BACKUP CHECK
						chkLocal.Enabled = true;
						chkCloud.Enabled = true;
						chkC2D.Enabled = true;
						chkServer.Enabled = true;
					}

					// A Hyper-V set loses incremental and differential. The re-enable step further
					// down skips this set, so both stay disabled.
					if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
					{
						rbIncremental.Checked = false;
						rbDifferential.Checked = false;

						rbIncremental.Enabled = false;
						rbDifferential.Enabled = false;
					}

					// Enabled for every set in this branch. The name checks below then lock
					// differential and roll forward for a Hyper-V set.
					cbSplit.Enabled = true;
					chkDifferentialMode.Enabled = true;
					chkRollForwardThreshold.Enabled = true;

					if (chkRollForwardThreshold.Checked)
					{
						txtRollFwd.Enabled = true;
						txtRollFwdThreshold.Enabled = true;
					}
					else
					{
						txtRollFwd.Enabled=false;
						txtRollFwdThreshold.Enabled=false;
					}

					// Example: a Hyper-V set with DrateRel checked gets split forced on and
					// locked, and differential mode and roll forward disabled. For any other set
					// in this branch they stay enabled.
					if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}
					else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}
					else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
					{
						if (rbDrateRel.Checked)
						{
							cbSplit.Enabled = false;
							cbSplit.Checked = true;
						}
						else
						{
							cbSplit.Enabled = true;
						}
						chkDifferentialMode.Enabled = false;
						chkRollForwardThreshold.Enabled = false;
					}

					if (chkDifferentialMode.Enabled == true)
						chkDifferentialMode.Font = colors.FONT_LABEL;
					else
						chkDifferentialMode.Font = colors.FONT_LABEL_NORMAL;

					if (chkRollForwardThreshold.Enabled == true)
						chkRollForwardThreshold.Font = colors.FONT_LABEL;
					else
						chkRollForwardThreshold.Font = colors.FONT_LABEL_NORMAL;


					// BACKUP PERIOD DESIGN
					rbNetReady.Enabled = true;
					// Every period radio, weekday box and backup type radio is enabled here, except
					// incremental and differential for the Hyper-V set. The switch below then
					// clears and disables the boxes that do not apply to the schedule.
					rbDaily.Enabled = true;
					rbWeekly.Enabled = true;
					rbMonthly.Enabled = true;
					rbOnceOnly.Enabled = true;
					rbNetReady.Enabled = true;
					rbOndemand.Enabled = true;
					chkEvery.Enabled = true;
					ChkFirst.Enabled = true;
					chkSecond.Enabled = true;
					chkThird.Enabled = true;
					chkFourth.Enabled = true;
					chkFifth.Enabled = true;
					chkSunday.Enabled = true;
					chkMonday.Enabled = true;
					chkTuesday.Enabled = true;
					chkWednesday.Enabled = true;
					chkThursday.Enabled = true;
					chkFriday.Enabled = true;
					chkSaturday.Enabled = true;
					// Only sets other than Hyper-V get incremental and differential back.
					if (cmbBackupSet.Text.Trim().ToLower() != Global.BackupSetNameHyperV.Trim().ToLower())
					{
						rbIncremental.Enabled = true;
						rbDifferential.Enabled = true;
					}
					rbDrateRel.Enabled = true;
					rbFull.Enabled = true;

					// ADVANCED OPTIONS ENABLE/DISBALE
					cmbCompressionLevel.Enabled = true;
					// This branch enables compression, logoff and shutdown; it does not set the
					// no-encryption box's enabled state.
					chkBackupandLogoff.Enabled = true;
					chkBackupandShutDown.Enabled = true;

					// BACKUP PERIOD DESIGN
					switch (Schedule)
					{
						// Fourth copy of the period layout, for all sets that are neither image
						// nor VMware.
						case 0:
							//daily
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;
						case 1:
							//weekly
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = true;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
							chkSecond.Checked = false;
							chkSecond.Enabled = false;
							chkThird.Checked = false;
							chkThird.Enabled = false;
							chkFourth.Checked = false;
							chkFourth.Enabled = false;
							chkFifth.Checked = false;
							chkFifth.Enabled = false;
							chkSunday.Checked = strWeekDayAr[0];
							chkSunday.Enabled = true;
							chkMonday.Checked = strWeekDayAr[1];
							chkMonday.Enabled = true;
							chkTuesday.Checked = strWeekDayAr[2];
							chkTuesday.Enabled = true;
							chkWednesday.Checked = strWeekDayAr[3];
							chkWednesday.Enabled = true;
							chkThursday.Checked = strWeekDayAr[4];
							chkThursday.Enabled = true;
							chkFriday.Checked = strWeekDayAr[5];
							chkFriday.Enabled = true;
							chkSaturday.Checked = strWeekDayAr[6];
							chkSaturday.Enabled = true;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;


							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;

							break;
						case 2:
							//Monthly
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = strWeekNumAr[1];
							ChkFirst.Enabled = true;
							chkSecond.Checked = strWeekNumAr[2];
							chkSecond.Enabled = true;
							chkThird.Checked = strWeekNumAr[3];
							chkThird.Enabled = true;
							chkFourth.Checked = strWeekNumAr[4];
							chkFourth.Enabled = true;
							chkFifth.Checked = strWeekNumAr[5];
							chkFifth.Enabled = true;
							chkSunday.Checked = strWeekDayAr[0];
							chkSunday.Enabled = true;
							chkMonday.Checked = strWeekDayAr[1];
							chkMonday.Enabled = true;
							chkTuesday.Checked = strWeekDayAr[2];
							chkTuesday.Enabled = true;
							chkWednesday.Checked = strWeekDayAr[3];
							chkWednesday.Enabled = true;
							chkThursday.Checked = strWeekDayAr[4];
							chkThursday.Enabled = true;
							chkFriday.Checked = strWeekDayAr[5];
							chkFriday.Enabled = true;
							chkSaturday.Checked = strWeekDayAr[6];
							chkSaturday.Enabled = true;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;

							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;
							break;
						case 3:
							//Once Only
							lblDate.Visible = true;
							dtpDate.Visible = true;
							if (setDate.Date < DateTime.Now.Date)
							{
								lblDate.Visible = false;
								dtpDate.Visible = false;
								Schedule = 4;//no report sets schedules
							}

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;

							cmbStartTime.Enabled = true;
							cmbAttemptWindow.Enabled = true;
							cmbBackupWindow.Enabled = true;

							if (Global.AllowLocal != 2)
								chkC2D.Enabled = true;
							dtpDate.Value = setDate;

							break;
						case 4:
							//On Demand
							cmbStartTime.Enabled = false;
							cmbAttemptWindow.Enabled = false;
							cmbBackupWindow.Enabled = false;
							chkC2D.Enabled = false;
							lblDate.Visible = false;
							dtpDate.Visible = false;

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;

						case 5:
							// Net Ready
							//	- If Net Ready is selected, disable all the other controls in 'BACKUP PERIOD' section.
							lblDate.Visible = false;
							dtpDate.Visible = false;

							cmbNETReadyAction.Visible = true;
							lblAction.Visible = true;
							cmbNETReadyAction.SelectedIndex = Convert.ToInt16(NETReadyFlags.Substring(1, 1));

							chkEvery.Checked = false;
							chkEvery.Enabled = false;
							ChkFirst.Checked = false;
							ChkFirst.Enabled = false;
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
							chkWednesday.Checked = false;
							chkWednesday.Enabled = false;
							chkThursday.Checked = false;
							chkThursday.Enabled = false;
							chkFriday.Checked = false;
							chkFriday.Enabled = false;
							chkSaturday.Checked = false;
							chkSaturday.Enabled = false;
							break;

					}
				}

				//BACKUP PERIOD SETTING
				try
				{
					// Final date choice: Schedule 3 takes Global.setDate, and any other value,
					// including a past once-only rewritten to 4, takes today. Errors here, such as
					// a date outside the picker's range, are swallowed so the remaining steps
					// still run.
					if (Schedule == 3)
					{
						dtpDate.Value = Global.setDate;
					}
					else
					{
						dtpDate.Value = DateTime.Now;
					}

					// Re-applies the purge text after the layouts. For the image set bPurge now
					// holds "All".
					if (bPurge != "")
						cmbpurge.Text = bPurge;
					else
						cmbpurge.SelectedIndex = 0;
				}
				catch (Exception)
				{
				}

				// Global.bCloudServe follows the cloud flag of the stored location string.
				Global.bCloudServe = getBackupLoc(strBackupLocation, 3);
				// CHUNK SETTING
				if (cbSplit.Checked == true)
				{
					// With split on, an empty or "0" chunk threshold becomes "1000" and an empty
					// or "0" chunk size becomes "250". Example: iMultiThreadFE 0 shows "1000".
					// Non-zero values are kept.
					if (txtChunkThreshold.Text.Trim() == "" || txtChunkThreshold.Text.Trim() == "0")
					{
						txtChunkThreshold.Text = "1000";
					}
					if (txtChkSize.Text.Trim() == "" || txtChkSize.Text.Trim() == "0")
					{
						txtChkSize.Text = "250";
					}
				}

				// The raw location string is kept on the form for code outside this method.
				stBackupLocation = strBackupLocation;

				if (getBackupLoc(strBackupLocation, 3) == true)
				{
					Global.bCloudServe = true;
				}
				// The cloud status string from SetScheduleCtls is stored in Global as it was
				// returned.
				Global.stCloudBackupLocation = strCloudStatus;
				// Loading is marked finished before EditForm runs, so EditForm sees bLoading
				// false.
				bLoading = false;
				EditForm();

				// The advanced-options button is shown only while the properties group is hidden.
				if (gbProperties.Visible)
					btnAdvancedOptions.Visible = false;
				else
					btnAdvancedOptions.Visible = true;
			}
			catch (Exception ex)
			{
				// Any failure in setup is logged with its message only. In that case bLoading
				// stays true and EditForm is not called.
				Logs.WriteLog("Excp(SetAllControls()) - Ex : " + ex.Message.ToString(), 0);
			}
			finally
			{
			}
		}
    }
}
