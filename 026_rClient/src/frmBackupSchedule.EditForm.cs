/*
 * Keeps the backup schedule form consistent with the user's choices and handles the Copy-to-Disk
 * folder choice, task-account settings and a few per-set database lookups. EditForm reads the
 * selected frequency and the weekday and week-of-month boxes, decides whether Apply is enabled,
 * colors incomplete groups, and bolds every option in effect. loadTaskSchedule hides the form
 * while objTaskSch.EditUserInfo runs, copies the returned repeat and stop settings into Global,
 * and, outside of loading, marks Global.IsDirty and reruns EditForm. Copy2DiskRetry asks for a
 * folder, refuses reserved paths and may call itself once more after a "No". The remaining methods
 * query objDB or reset the draterel controls, and all of them log exceptions through Logs.WriteLog
 * instead of throwing.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using Microsoft.Win32;

namespace rClient
{
	public partial class frmBackupSchedule : Form
	{
		#region "Functions"
		/// <summary>
		/// Recomputes the form's validity and styling from the current control state only; it takes
		/// no input and its whole result is in control properties. bDirty decides whether Apply is
		/// enabled, bW whether the weekday boxes get the error color, and bF the same for the
		/// week-of-month boxes.
		/// </summary>
		private void EditForm()
		{
			try
			{
				{
					bool bDirty = false;
					int temp = 0;
					bool bF = false;
					// bW and bF mean "this group needs a selection and has none"; both start
					// false, so only Weekly and Monthly can set them.
					bool bW = false;
					// Start clean...
					bDirty = true;

					// While edits are pending, the Apply caption is read from the INI Schedule
					// section with "&Apply" as the default, and Cancel is enabled.
					if (Global.IsDirty)
					{
						btnApply.Text = objINI.IniReadValue("Schedule", "btnApply", "&Apply");
						lblApply.Text = "Apply";
						lblApply.Tag = "Apply";
						btnCancel.Enabled = true;
					}

					// Maps the frequency radio buttons to codes 0 to 5; if none is checked, temp
					// stays 0 and the schedule is treated as Daily. Code 5 is the Frequency value
					// that CheckForNETReadySet looks for.
					if (rbDaily.Checked)
					{
						temp = 0;
					}
					else if (rbWeekly.Checked)
					{
						temp = 1;
					}
					else if (rbMonthly.Checked)
					{
						temp = 2;
					}
					else if (rbOnceOnly.Checked)
					{
						temp = 3;
					}
					else if (rbOndemand.Checked)
					{
						temp = 4;
					}
					else if (rbNetReady.Checked)
					{
						temp = 5;
					}

					// Codes 3 and 5 have empty cases and code 4 has none, so all three keep bDirty
					// true with bW and bF false, which leaves Apply enabled.
					switch (temp)
					{
						case 0: // Daily
							{
								bDirty = true;
								bF = false;
								bW = false;
								break;
							}

						// Weekly is complete once any weekday is checked: bW starts true and the
						// first checked day clears it and sets bDirty. For example, with only
						// Friday checked, Sunday to Thursday fail and the Friday branch sets
						// bDirty true and bW false.
						case 1: // Weekly
							{
								bDirty = false;
								bW = true;
								// Reset...
								if (this.chkSunday.Checked == true)
								{
									bDirty = true;
									bF = false;
									bW = false;
									break;
								}
								else if (this.chkMonday.Checked == true)
								{
									bDirty = true;
									bF = false;
									bW = false;
									break;
								}
								else if (this.chkTuesday.Checked == true)
								{
									bDirty = true;
									bF = false;
									bW = false;
									break;
								}
								else if (this.chkWednesday.Checked == true)
								{
									bDirty = true;
									bF = false;
									bW = false;
									break;
								}
								else if (this.chkThursday.Checked == true)
								{
									bDirty = true;
									bF = false;
									bW = false;
									break;
								}
								else if (this.chkFriday.Checked == true)
								{
									bDirty = true;
									bF = false;
									bW = false;
									break;
								}
								else if (this.chkSaturday.Checked == true)
								{
									bDirty = true;
									bF = false;
									bW = false;
									break;
								}
								// With no weekday checked, bDirty stays false and bW true, so
								// Apply is disabled, lblTip shows and the weekday boxes turn to
								// the error color.
								break;
							}

						// Monthly needs both a week-of-month choice and a weekday. With Second
						// checked and no weekday, the first chain sets bDirty true, BChkSunday
						// stays false, and the test further down turns bDirty back to false; bF is
						// false and bW true, so only the weekday boxes are flagged.
						case 2: // Monthly
							{
								// Reset...
								bDirty = false;
								bF = true;
								// BChkSunday is set by whichever weekday box is checked first, not
								// only Sunday.
								var BChkSunday = false;

								if (this.chkEvery.Checked == true)
								{
									bDirty = true;
									bF = false;
								}
								else if (this.ChkFirst.Checked == true)
								{
									bDirty = true;
									bF = false;
								}
								else if (this.chkSecond.Checked == true)
								{
									bDirty = true;
									bF = false;
								}
								else if (this.chkThird.Checked == true)
								{
									bDirty = true;
									bF = false;
								}
								else if (this.chkFourth.Checked == true)
								{
									bDirty = true;
									bF = false;
								}
								else if (this.chkFifth.Checked == true)
								{
									bDirty = true;
									bF = false;
								}

								bW = true;

								if (this.chkSunday.Checked == true)
								{
									BChkSunday = true;
									bW = false;
								}
								else if (this.chkMonday.Checked == true)
								{
									BChkSunday = true;
									bW = false;
								}
								else if (this.chkTuesday.Checked == true)
								{
									BChkSunday = true;
									bW = false;
								}
								else if (this.chkWednesday.Checked == true)
								{
									BChkSunday = true;
									bW = false;
								}
								else if (this.chkThursday.Checked == true)
								{
									BChkSunday = true;
									bW = false;
								}
								else if (this.chkFriday.Checked == true)
								{
									BChkSunday = true;
									bW = false;
								}
								else if (this.chkSaturday.Checked == true)
								{
									BChkSunday = true;
									bW = false;
								}

								// The single & evaluates both operands, but with two bools the
								// result equals &&: Apply is enabled only when a week choice and a
								// weekday are both present.
								if (bDirty & BChkSunday)
									bDirty = true;
								else
									bDirty = false;
								break;
							}

						case 3: // Once Off
							{
								break;
							}

						case 5: // On Network Up or Down
							{
								break;
							}
					}

					// Set the values...
					if (bDirty)
					{
						// A complete schedule enables Apply and hides lblTip; an incomplete one
						// disables Apply and shows lblTip.
						btnApply.Enabled = true;
						lblTip.Visible = false;
					}
					else
					{
						btnApply.Enabled = false;
						lblTip.Visible = true;
					}

					// The whole weekday group shares one color, so one missing selection flags all
					// seven boxes.
					if (bW)
					{
						chkSunday.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkMonday.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkTuesday.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkWednesday.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkThursday.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkFriday.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkSaturday.ForeColor = colors.COLOR_MANDATORY_ERROR;
					}
					else
					{
						chkSunday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkMonday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkTuesday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkWednesday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkThursday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkFriday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkSaturday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
					}

					if (bF)
					{
						chkEvery.ForeColor = colors.COLOR_MANDATORY_ERROR;
						ChkFirst.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkSecond.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkThird.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkFourth.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkFifth.ForeColor = colors.COLOR_MANDATORY_ERROR;
					}
					else
					{
						chkEvery.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						ChkFirst.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkSecond.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkThird.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkFourth.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkFifth.ForeColor = colors.COLOR_MANDATORY_NORMAL;
					}

					// From here each checked or enabled control, and its label where there is one,
					// is set to the bold schedule font and every other one to the normal font, so
					// bold marks the options in effect.
					if (chkEvery.Checked)
						chkEvery.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkEvery.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (ChkFirst.Checked)
						ChkFirst.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						ChkFirst.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkSecond.Checked)
						chkSecond.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkSecond.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkThird.Checked)
						chkThird.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkThird.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkFourth.Checked)
						chkFourth.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkFourth.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkFifth.Checked)
						chkFifth.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkFifth.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkSunday.Checked)
						chkSunday.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkSunday.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkMonday.Checked)
						chkMonday.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkMonday.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkTuesday.Checked)
						chkTuesday.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkTuesday.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkWednesday.Checked)
						chkWednesday.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkWednesday.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkThursday.Checked)
						chkThursday.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkThursday.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkFriday.Checked)
						chkFriday.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkFriday.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkSaturday.Checked)
						chkSaturday.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkSaturday.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (rbIncremental.Checked)
						rbIncremental.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						rbIncremental.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (rbDifferential.Checked)
						rbDifferential.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						rbDifferential.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (rbDrateRel.Checked)
						rbDrateRel.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						rbDrateRel.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (rbFull.Checked)
						rbFull.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						rbFull.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkServer.Checked)
						chkServer.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkLocal.Checked)
						chkLocal.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkLocal.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkC2D.Checked)
						chkC2D.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkC2D.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (cmbStartTime.Enabled)
					{
						cmbStartTime.Font = colors.FONT_LABEL_SCH_BOLD;
						lblStartTime.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						cmbStartTime.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblStartTime.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (dtpDate.Enabled)
					{
						dtpDate.Font = colors.FONT_LABEL_SCH_BOLD;
						lblDate.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						dtpDate.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblDate.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (cmbNETReadyAction.Enabled)
					{
						cmbNETReadyAction.Font = colors.FONT_LABEL_SCH_BOLD;
						lblAction.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						cmbNETReadyAction.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblAction.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (chkSkipFreeSpace.Checked)
						chkSkipFreeSpace.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkSkipFreeSpace.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkVolumelockonbackup.Checked)
						chkVolumelockonbackup.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkVolumelockonbackup.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (cbSplit.Checked)
					{
						lblChunkThresholdSize.Font = colors.FONT_LABEL_SCH_BOLD;
						txtChunkThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
						lblChunkSize.Font = colors.FONT_LABEL_SCH_BOLD;
						txtChkSize.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						lblChunkThresholdSize.Font = colors.FONT_LABEL_SCH_NORMAL;
						txtChunkThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblChunkSize.Font = colors.FONT_LABEL_SCH_NORMAL;
						txtChkSize.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (rbRollFwdThreshold.Checked)
						rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (cmbThresholdSize.Enabled)
					{
						cmbThresholdSize.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						cmbThresholdSize.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					// The differential-mode toggle styles its label with the separate DIFFMODE
					// fonts rather than the toggle itself.
					if (tsDifferentialMode.Checked)
						lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_BOLD;
					else
						lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_NORMAL;

					if (chkKLVofFilesOnline.Checked)
						chkKLVofFilesOnline.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkKLVofFilesOnline.Font = colors.FONT_LABEL_SCH_NORMAL;

					// The purge-if-deleted and encryption toggles use color rather than font:
					// their boxes or labels take the error color while the toggle is on.
					if (!tsPurgeIfDeleted.Checked)
						chkPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_NORMAL;
					else
						chkPurgeIfDeleted.ForeColor = colors.COLOR_MANDATORY_ERROR;

					if (rbPurgeFilesolderthan.Checked)
					{
						chkPurgeFilesolderthan.Font = colors.FONT_LABEL_SCH_BOLD;
						lblDays.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						chkPurgeFilesolderthan.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblDays.Font = colors.FONT_LABEL_SCH_NORMAL;
					}
					if (tsEncryption.Checked)
						lblEncryption.ForeColor = colors.COLOR_MANDATORY_ERROR;
					else
						lblEncryption.ForeColor = colors.COLOR_MANDATORY_NORMAL;

					if (txtNoOfBackupSetstoKeepOnline.Enabled)
					{
						txtNoOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_BOLD;
						lblNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						txtNoOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (cmbFileSelection.Enabled)
					{
						cmbFileSelection.Font = colors.FONT_LABEL_SCH_BOLD;
						lblFileSelection.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						cmbFileSelection.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblFileSelection.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (cmbCompressionLevel.Enabled)
					{
						cmbCompressionLevel.Font = colors.FONT_LABEL_SCH_BOLD;
						lblCompressionLevel.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						cmbCompressionLevel.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblCompressionLevel.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (cmbpurge.Enabled)
					{
						cmbpurge.Font = colors.FONT_LABEL_SCH_BOLD;
						lblPurge.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						cmbpurge.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblPurge.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (txtSessionQuota.Enabled)
					{
						txtSessionQuota.Font = colors.FONT_LABEL_SCH_BOLD;
						lblSessionQuota.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						txtSessionQuota.Font = colors.FONT_LABEL_SCH_NORMAL;
						lblSessionQuota.Font = colors.FONT_LABEL_SCH_NORMAL;
					}

					if (rbNetReady.Checked)
						rbNetReady.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						rbNetReady.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (txtRollFwd.Enabled)
						txtRollFwd.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						txtRollFwd.Font = colors.FONT_LABEL_SCH_NORMAL;

					// Server and Copy-to-Disk cannot both be on here: a checked chkServer clears
					// and disables chkC2D, and an unchecked one only re-enables it without
					// checking it.
					if (chkServer.Checked)
					{
						chkC2D.Checked = false;
						chkC2D.Enabled = false;
					}
					else
					{
						chkC2D.Enabled = true;
					}
					// chkLocal is enabled only when a local mirror is on and its path is
					// non-empty; disabling it leaves its Checked state as it was.
					if (Global.LocalMirror && Global.LocalMirrorPath != "")
					{
						chkLocal.Enabled = true;
					}
					else
					{
						chkLocal.Enabled = false;
					}
					// The chkLocal and chkC2D fonts are set again after the enable steps above, so
					// a chkC2D cleared by the server rule ends up in the normal font.
					if (chkLocal.Checked)
						chkLocal.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkLocal.Font = colors.FONT_LABEL_SCH_NORMAL;

					if (chkC2D.Checked)
						chkC2D.Font = colors.FONT_LABEL_SCH_BOLD;
					else
						chkC2D.Font = colors.FONT_LABEL_SCH_NORMAL;
				}
			}
			catch (Exception exc)
			{
				// An exception ends the method at the failing step, so any styling after that step
				// keeps its old state.
				Logs.WriteLog("Excp(EditForm()) - Ex : " + exc.Message.ToString(), 0, 0);
			}
			finally
			{
			}
		}

		/// <summary>
		/// intTemp carries state across calls: "1" means done and the method does nothing, "0"
		/// means a first pick that may need confirmation, and any other value, such as "2", means a
		/// repeat pick accepted without asking. The chosen folder goes to the field sfolder;
		/// strfolder appears only in the error log, and the two folder parameters are overwritten
		/// locally.
		/// </summary>
		private void Copy2DiskRetry(ref string intTemp, string strfolder, string mstrTempFolder, string mstrCacheFolder)
		{
			try
			{
				{
					if (intTemp != "1")
					{
						// An empty result unchecks chkC2D and returns with intTemp unchanged.
						sfolder = Common.BrowseFolderDialog("Select Copy to Disk Location");
						// The temp folder is built from the first three characters of
						// Global.ClientDB; with ClientDB starting "D:\", it is
						// Common.AppendBS("D:\Temp"), and the cache folder is that result plus
						// "Cache".
						mstrTempFolder = Common.AppendBS(Global.ClientDB.Substring(0, 3) + "Temp");
						mstrCacheFolder = mstrTempFolder + "Cache";
						string strProgDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
						if (sfolder == "")
						{
							chkC2D.Checked = false;
							return;
						}
						// Refuses the cache folder, the temp folder, the program directory and
						// Global.ClientDB itself, using exact, case-sensitive comparison. The
						// message title names a Full Image folder when the BMR set is selected and
						// a Copy-to-Disk folder otherwise.
						if (sfolder == mstrCacheFolder | sfolder == mstrTempFolder | sfolder == strProgDir | sfolder == Global.ClientDB)
						{
							if (this.cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
							{
								MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG40", "Please select a valid path"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
							}
							else
							{
								MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG40", "Please select a valid path"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
							}
							return;
						}

						// A folder equal to the local mirror path is refused next, and after it
						// one equal to the cloud services path; each refusal returns with intTemp
						// unchanged.
						if (sfolder == Global.LocalMirrorPath)
						{
							if (this.cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
							{
								MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG43", "Path already set for Local Mirror"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
							}
							else
							{
								MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG43", "Path already set for Local Mirror"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
							}
							return;
						}

						if (sfolder == Global.CloudServicesPath)
						{
							if (this.cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
							{
								MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG44", "Path already set for Cloud Backup"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
							}
							else
							{
								MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG44", "Path already set for Cloud Backup"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
							}
							return;
						}

						// A confirmation is asked for only on a first pick, and only when
						// Global.C2DPath is still empty; with a stored path, intTemp remains "0".
						if (intTemp == "0")
						{
							string strMsg1 = "";
							string strMsg2 = "";

							if (this.cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
							{
								strMsg1 = "" + Common.Chr(32) + "." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + "." + Common.Chr(32) + "";
								strMsg2 = objINI.IniReadValue("Schedule", "strMSG45", "Full Image Backup");
							}
							else
							{
								strMsg1 = "" + Common.Chr(32) + "." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + "." + Common.Chr(32) + "";
								strMsg2 = objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk");
							}

							if (Global.C2DPath == "")
							{
								string strMsg = "";

								if (this.cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
									strMsg = objINI.IniReadValue("Schedule", "strMSG36", "The path you have chosen for the Full Image backup is: ");
								else
									strMsg = objINI.IniReadValue("Schedule", "strMSG37", "The path you have chosen for the Copy-to-Disk backup is: ");

								MsgBoxCheck msgDlg = new MsgBoxCheck();
								DialogResult userResponse = msgDlg.Show(DialogResult.OK, objINI.IniReadValue("Schedule", "strMSG47", "Run Once"), strMsg + sfolder + Common.Chr(32) + "." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + "." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"), objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
								// The answer is compared by its lowercased enum name, so only
								// "yes" and "no" change intTemp.
								if (userResponse.ToString().ToLower() == "yes")
								{
									// Confirmed: Global.frmchkc2dval takes "1" or "0" to match
									// Global.drCheck.
									intTemp = "1";
									if (Global.drCheck)
										Global.frmchkc2dval = "1";
									else
										Global.frmchkc2dval = "0";
								}
								else if (userResponse.ToString().ToLower() == "no")
								{
									// Declined: the method runs again with "2", browses once more,
									// passes the same path checks, skips this confirmation block
									// and sets "1" in the else branch.
									intTemp = "2";
									Copy2DiskRetry(ref intTemp, sfolder, mstrTempFolder, mstrCacheFolder);
								}
							}
						}
						else
						{
							// Reached for any intTemp other than "0" and "1", which marks a repeat
							// pick as accepted.
							intTemp = "1";
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Logs the exception together with every input, so a failed call can be traced
				// from the log alone.
				Logs.WriteLog("Excp(Copy2DiskRetry()) - Ex : " + exc.Message.ToString(), 0, 0);
				Logs.WriteLog("Copy2DiskRetry() => intTemp : " + intTemp.ToString(), 0, 0);
				Logs.WriteLog("Copy2DiskRetry() => strfolder : " + strfolder.ToString(), 0, 0);
				Logs.WriteLog("Copy2DiskRetry() => mstrTempFolder : " + mstrTempFolder.ToString(), 0, 0);
				Logs.WriteLog("Copy2DiskRetry() => mstrCacheFolder : " + mstrCacheFolder.ToString(), 0, 0);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Runs only when btaskLoading is false. The form is hidden during EditUserInfo and shown
		/// again afterward. The account choice is written to Global before the call and read back
		/// after, so any change made to that global during the call shows in the radio button.
		/// </summary>
		private void loadTaskSchedule(bool bFirst)
		{
			string wUser = "";
			try
			{
				{
					Global.USE_LOCAL_SYSTEM_ACCOUNT = this.rbLocalSystemAccount.Checked;
					if (btaskLoading == false)
					{
						this.Hide();
						// The repeat and stop settings are passed by reference, but they are
						// copied to Global only when EditUserInfo returns true.
						if (objTaskSch.EditUserInfo(ref WindowsUser, ref WindowsPass, ref wUser,bFirst,ref sRepeatTaskevery,ref sForadurationof,ref bStopAllrunningtasks,ref sStoptaskifitrunslongerthan))
						{
                            Global.sRepeatTaskevery = sRepeatTaskevery;
                            Global.sForadurationof = sForadurationof;
							Global.bStopAllrunningtasks = bStopAllrunningtasks;
							Global.sStoptaskifitrunslongerthan = sStoptaskifitrunslongerthan;
						}
						this.rbLocalSystemAccount.Checked = Global.USE_LOCAL_SYSTEM_ACCOUNT;
						this.Show();
						// Outside of initial loading, a task edit counts as a change: IsDirty is
						// set and EditForm runs again to update the Apply and Cancel state.
						if (bLoading == false)
						{
							Global.IsDirty = true;
							EditForm();
						}
					}
				}
			}
			catch (Exception exc)
			{
				Logs.WriteLog("Excp(loadTaskSchedule()) - Ex : " + exc.Message.ToString(), 0, 0);
				Logs.WriteLog("loadTaskSchedule() => bFirst : " + bFirst.ToString(), 0, 0);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Reads the set's stored Frequency and returns true only for the string "5", the code
		/// EditForm gives to rbNetReady. Any other value and any exception give false.
		/// </summary>
		private bool CheckForNETReadySet(int lngSetID)
		{
			try
			{
				{
					string strSQL = "";
					string intIsNetReady = "0";

					strSQL = "SELECT [Frequency] FROM [Schedule] Where [SetNameID] = " + lngSetID;
					intIsNetReady = objDB.get_Scalar(strSQL);

					if (intIsNetReady == "5")
						return true;
					else
						return false;
				}
			}
			catch (Exception exc)
			{
				Logs.WriteLog("Excp(CheckForNETReadySet()) - Ex : " + exc.Message.ToString(), 0, 0);
				Logs.WriteLog("CheckForNETReadySet() => lngSetID : " + lngSetID.ToString(), 0, 0);
				return false;
			}
			finally
			{
			}
		}

		#region "Draterel Option Controls"
		/// <summary>
		/// Only enables the draterel controls. Unchecking rbDrateRel changes nothing here.
		/// </summary>
		private void Enable_Draterel_Options(){
            try
            {
                if (this.rbDrateRel.Checked)
                {
                    this.rbRollFwdThreshold.Enabled = true;
                    txtRollFwd.Enabled = true;
                    txtRollFwdThreshold.Enabled = true;
                    this.cmbThresholdSize.Enabled = true;	
                    this.lblDifferentialMode.Visible = true;
                    this.tsDifferentialMode.Visible = true;
					// For the BMR, Hyper-V and VMWare sets, compared after trimming and
					// lowercasing both sides, the differential-mode toggle is hidden and the
					// roll-forward threshold disabled again right after being enabled.
					if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower() ||
					   cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower() ||
					   cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
					{
						lblDifferentialMode.Visible = false;
						tsDifferentialMode.Visible = false;
						rbRollFwdThreshold.Enabled = false;
					}
				}
			}
			catch (Exception exc)
			{
				Logs.WriteLog("Excp(Enable_Draterel_Options()) - Ex : " + exc.Message.ToString(), 0, 0);
			}
			finally
			{
			}
		}
		/// <summary>
		/// Resets the draterel options to their defaults whatever bStatus is: roll-forward
		/// cleared and the threshold-size option selected. Only the panel and the differential-mode
		/// visibility follow bStatus.
		/// </summary>
		private void Draterel_Options_Controls(bool bStatus)
		{
			try
			{
				this.pnlDrateRelOption.Visible = bStatus;
				this.rbRollFwdThreshold.Checked = false;
				this.rbRollFwdThreshold.Enabled = true;
				this.txtRollFwd.Text = "";
				this.txtRollFwdThreshold.Text = "";
				this.txtRollFwd.Enabled = true;
				this.txtRollFwdThreshold.Enabled = true;
				this.rbThresholdSize.Checked = true;
				this.rbThresholdSize.Enabled = true;
				this.cmbThresholdSize.Enabled = true;
				this.tsDifferentialMode.Visible = bStatus;
				this.lblDifferentialMode.Visible = bStatus;
			}
			catch (Exception exc)
			{
				// The log tag reads Disable_Draterel_Options, not this method's name, so search
				// the logs for that string.
				Logs.WriteLog("Excp(Disable_Draterel_Options()) - Ex : " + exc.Message.ToString(), 0, 0);
			}
			finally
			{
			}
		}
		/// <summary>
		/// Deletes the files in each draterel reference folder recorded for this set, except the
		/// 'x01' entry. Only top-level files are removed, and the folders themselves remain. With
		/// no audit rows, the result is true.
		/// </summary>
		private bool ClearBitReference(int lngSetId)
		{
				try
				{
					string sqlQuery = "";
					DataTable dt = new DataTable();
					string path = "";
					sqlQuery = "SELECT [Extension] from BackupAudit WHERE SetNameID = " + lngSetId + " AND Extension <> 'x01';";
					dt = objDB.get_Data(sqlQuery);
					if (dt != null && dt.Rows.Count > 0)
					{
						for (int iCount = 0; iCount < dt.Rows.Count; iCount++)
						{
							string DraterelTemppath = "";
							string extension = "";
							// The base folder is Preferences.PatchRefPath when set, and otherwise
							// the PatchRefPath column read from the database; it is resolved again
							// for every row.
							if (string.IsNullOrEmpty(Preferences.PatchRefPath))
							{
								DraterelTemppath = getDrateRelTempPath();
							}
							else
							{
								DraterelTemppath = Preferences.PatchRefPath;
							}
							if (string.IsNullOrEmpty(DraterelTemppath))
							{
								// Returning false here or on an empty Extension leaves in place
								// any deletions already done for earlier rows.
								return false;
							}
							try
							{
								extension = dt.Rows[iCount]["Extension"].ToString();
							}
							catch
							{
							}
							if (string.IsNullOrEmpty(extension))
							{
								return false;
							}
							// Each folder is the base folder after Common.AppendBS, followed by
							// the row's Extension value.
							path = Common.AppendBS(DraterelTemppath) + dt.Rows[iCount]["Extension"].ToString();
							// Directory.GetFiles lists only the folder's top-level files. A
							// missing folder throws DirectoryNotFoundException, and a file that
							// cannot be deleted throws as well; both reach the catch below, which
							// returns false.
							Array.ForEach(Directory.GetFiles(path), delegate (string path1) { File.Delete(path1); });
						}
					}
							
					return true;
				}
				catch(Exception exc)
				{
                    Logs.WriteLog("Excp(ClearBitReference()) - Ex : " + exc.Message.ToString(), 0, 0);
                    Logs.WriteLog("ClearBitReference() => lngSetId : " + lngSetId.ToString(), 0, 0);
					return false;
				}
				finally
				{
				}
				
		}
		/// <summary>
		/// Returns whatever objDB.get_Scalar gives for the PatchRefPath query, or "" after logging
		/// an exception; ClearBitReference treats an empty result as failure.
		/// </summary>
		public string getDrateRelTempPath()
		{
			string strPath = "";
			try
			{
				string strSql = "";
				strSql = "SELECT [PatchRefPath] FROM [Preferences]";
				strPath = objDB.get_Scalar(strSql);
				return strPath;
			}
			catch (Exception exc)
			{
				Logs.WriteLog("Excp(getDrateRelTempPath()) - Ex : " + exc.Message.ToString(), 0, 0);
				return "";
			}
			finally
			{
			}
		}
	
		/// <summary>
		/// Returns the set's BUType only when it converts to a positive integer and 1 otherwise.
		/// "3" gives 3, while "0" or "-2" give 1. Convert.ToInt32 turns a null string into 0, which
		/// also gives 1, and a non-numeric string throws FormatException, which is logged and gives
		/// 1.
		/// </summary>
		public int GetSetType(int lngSetId)
		{
			int Setop = 1;
			try
			{
				string strSql = "";
				string op;
				strSql = "Select BUType From Setnames Where ID = " + lngSetId;
				op = objDB.get_Scalar(strSql);
				if(Convert.ToInt32(op)> 0)
					Setop = Convert.ToInt32(op);
				return Setop;
			}
			catch (Exception exc)
			{
				Logs.WriteLog("Excp(GetSetType()) - Ex : " + exc.Message.ToString(), 0, 0);
				Logs.WriteLog("GetSetType() => lngSetId : " + lngSetId.ToString(), 0, 0);
				return Setop;
			}
			finally
			{
			}
		}
		#endregion "Draterel Option Controls"
		#endregion "Functions"
	}
}
