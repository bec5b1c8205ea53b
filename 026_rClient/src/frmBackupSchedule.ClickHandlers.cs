/*
 * Event handlers for the backup schedule form react to clicks, selection changes and check changes
 * on its controls. Most of them mark the form edited through Global.IsDirty and EditForm, but only
 * while bLoading is false. Code that changes controls itself sets bLoading to true around the call
 * and then restores it, so handlers raised by those changes do not count as user edits. Choosing a
 * backup set reloads all controls, then saves the set with the type taken from the radio buttons.
 * The server, local, copy-to-disk and cloud target check boxes together decide whether the purge
 * combo is fixed or left to the user. Checking a cloud or mapped-drive target can hide this form
 * while frmCloudLocations runs modally, then shows this form again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace rClient
{
	public partial class frmBackupSchedule : Form
	{
		/// <summary>
		/// Confirms or changes the copy-to-disk folder when the box becomes checked. OkAction
		/// carries the outcome through Copy2DiskRetry, which takes it by ref, to the branches at
		/// the end. A value of 1 commits copy-to-disk and turns off the server target. A value of 2
		/// stores the folder only. Any other value puts the server target back on. Unchecking the
		/// box does nothing here.
		/// </summary>
		private void chkC2D_Click(object sender, EventArgs e)
		{
			string strPathMsg, strTempFolder = "";
			string strCacheFolder = "";
			String OkAction;
			try
			{
				
				if (chkC2D.Checked)
				{
					// The prompt text names a Full Image backup when the selected set matches
					// BMR.BackupSetNameBMR, compared without regard to case, and a Copy-to-Disk
					// backup otherwise.
					OkAction = "0";
					if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
					{
						strPathMsg = objINI.IniReadValue("Schedule", "strMSG36", "The path you have chosen for the Full Image backup is:") + Common.Chr(32);
					}
					else
					{
						strPathMsg = objINI.IniReadValue("Schedule", "strMSG37", "The path you have chosen for the Copy-to-Disk backup is:") + Common.Chr(32);
					}
					// While the form is loading, the handler only locks out the server target and
					// skips the prompt and all saving.
					if (bFlagLoad)
					{
						if (chkC2D.Checked)
						{
							chkServer.Enabled = false;
						}
						return;
					}
					OkAction = "0";
					// Global.C2DPath holds the stored folder. The prompt is shown only when the
					// folder is not empty.
					sfolder = Global.C2DPath;
					if (sfolder != "")
					{
						MsgBoxCheck msgBoxCheck = new MsgBoxCheck();
						DialogResult result = msgBoxCheck.Show(DialogResult.OK, objINI.IniReadValue("Schedule", "strMSG47", "Run Once"), strPathMsg + sfolder + Common.Chr(32) + "." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + "." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"), objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						// The result is matched by its lowercased enum name, so "yes" means
						// DialogResult.Yes. Any other result, such as closing the box, leaves
						// OkAction at 0.
						if (result.ToString().ToLower() == "yes")
						{
							OkAction = "1";
                            // Global.drCheck is stored as the string "1" or "0" in
                            // Global.frmchkc2dval.
                            if (Global.drCheck)
                                Global.frmchkc2dval = "1";
                            else
                                Global.frmchkc2dval = "0";
                        }
						else if (result.ToString().ToLower() == "no")
						{
							// Answering No unchecks the box and asks for another folder with
							// OkAction 2. Copy2DiskRetry runs here and once more below with
							// whatever OkAction this call leaves behind.
							chkC2D.Checked = false;
							OkAction = "2";
							Copy2DiskRetry(ref OkAction, sfolder, strTempFolder, strCacheFolder);
						}
					}
					else
					{
						// With no stored folder, a fixed default is proposed and OkAction stays 0
						// going into Copy2DiskRetry.
						sfolder = "C:\\LocalBackup";
					}
					Copy2DiskRetry(ref OkAction, sfolder, strTempFolder, strCacheFolder);
					if (OkAction == "1")
					{
						Global.bCopy2Disk = true;
						Global.C2DPath = sfolder;
						chkC2D.Checked = true;
						chkServer.Checked = false;
						chkServer.Enabled = false;
						// Writes the folder under Global.REMOTE_BACKUP_SETTINGS as C2DPath, so
						// both the registry and Global.C2DPath hold the same path.
						rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "C2DPath", sfolder);
					}
					else if (OkAction == "2")
					{
						rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "C2DPath", sfolder);
						Global.C2DPath = sfolder;
					}
					else
					{
						chkServer.Checked = true;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Runs when Incremental is chosen. rbDifferential_Click and rbFull_Click repeat the same
		/// prompt, so a change to one should be made to all three.
		/// </summary>
		private void rbIncremental_Click(object sender, EventArgs e)
		{
			string strMsg = "";
			try
			{
				// Leaving a DrateRel set (type 4) offers to delete its reference files. No is the
				// default button, so pressing Enter keeps them.
				if (GetSetType(mCurrSetID) == 4)
				{
					strMsg = objINI.IniReadValue("Schedule", "strMSG22", "Do you want to delete the DrateRel files stored in the DrateRel Reference Location?.") + Environment.NewLine + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG23", "Selecting 'Yes' would delete all DrateRel Reference files stored in the DrateRel Reference Location for this Backup Set.") + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG24", "Selecting 'No' will not delete the DrateRel Reference Files.") + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG25", "If you intend to change Backup Type of this Backup Set to DrateRel again in the future, select 'No'.");
					DialogResult dialogResult = MessageBox.Show(strMsg, objINI.IniReadValue("Schedule", "strMSG26", "Delete DrateRel Reference Files"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (dialogResult == DialogResult.Yes)
					{
						ClearBitReference(mCurrSetID);
					}
					else if (dialogResult == DialogResult.No)
					{
						// Answering No also clears the shutdown option. Yes deletes the reference
						// files for mCurrSetID through ClearBitReference and leaves shutdown as it
						// is.
						cbShutdown.Checked = false;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Same DrateRel reference prompt as rbIncremental_Click, raised when the user leaves a
		/// type 4 set for Differential.
		/// </summary>
		private void rbDifferential_Click(object sender, EventArgs e)
		{
			string strMsg = "";
			try
			{
				if (GetSetType(mCurrSetID) == 4)
				{
					strMsg = objINI.IniReadValue("Schedule", "strMSG22", "Do you want to delete the DrateRel files stored in the DrateRel Reference Location?.") + Environment.NewLine + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG23", "Selecting 'Yes' would delete all DrateRel Reference files stored in the DrateRel Reference Location for this Backup Set.") + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG24", "Selecting 'No' will not delete the DrateRel Reference Files.") + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG25", "If you intend to change Backup Type of this Backup Set to DrateRel again in the future, select 'No'.");
					DialogResult dialogResult = MessageBox.Show(strMsg, objINI.IniReadValue("Schedule", "strMSG26", "Delete DrateRel Reference Files"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (dialogResult == DialogResult.Yes)
					{
						ClearBitReference(mCurrSetID);
					}
					else if (dialogResult == DialogResult.No)
					{
						cbShutdown.Checked = false;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Same DrateRel reference prompt as rbIncremental_Click, raised when the user leaves a
		/// type 4 set for Full.
		/// </summary>
		private void rbFull_Click(object sender, EventArgs e)
		{
			string strMsg = "";
			try
			{
				if (GetSetType(mCurrSetID) == 4)
				{
					strMsg = objINI.IniReadValue("Schedule", "strMSG22", "Do you want to delete the DrateRel files stored in the DrateRel Reference Location?.") + Environment.NewLine + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG23", "Selecting 'Yes' would delete all DrateRel Reference files stored in the DrateRel Reference Location for this Backup Set.") + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG24", "Selecting 'No' will not delete the DrateRel Reference Files.") + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG25", "If you intend to change Backup Type of this Backup Set to DrateRel again in the future, select 'No'.");
					DialogResult dialogResult = MessageBox.Show(strMsg, objINI.IniReadValue("Schedule", "strMSG26", "Delete DrateRel Reference Files"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (dialogResult == DialogResult.Yes)
					{
						ClearBitReference(mCurrSetID);
					}
					else if (dialogResult == DialogResult.No)
					{
						cbShutdown.Checked = false;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Only user actions count as edits: while bLoading is set, clicks caused by loading leave
		/// Global.IsDirty unchanged. The other single-purpose handlers below follow the same rule.
		/// </summary>
		private void cmbStartTime_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		/// <summary>
		/// Marks the form edited first, then asks for confirmation only when the box is now
		/// checked. Yes clears Shutdown, so Logoff and Shutdown are never both confirmed. No, the
		/// default button, unchecks Logoff again.
		/// </summary>
		private void cbLogoff_Click(object sender, EventArgs e)
		{
			try
			{
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				string strMsg = "";
				// strMSG9 and strMSG11 are read without fallback text, so the message depends on
				// the culture file holding those keys.
				strMsg = objINI.IniReadValue("Schedule", "strMSG9") + Environment.NewLine + Environment.NewLine + "(" + objINI.IniReadValue("Schedule", "strMSG11") + ")";
				if (cbLogoff.Checked)
				{
					DialogResult dialogResult = MessageBox.Show(strMsg, objINI.IniReadValue("Schedule", "strMSG10", "Backup and Logoff"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (dialogResult == DialogResult.Yes)
					{
						if (cbShutdown.Checked)
						{
							cbShutdown.Checked = false;
						}
					}
					else if (dialogResult == DialogResult.No)
					{
						cbLogoff.Checked = false;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Applies only to the full image set with the server target on, when the user unchecks
		/// chunking. OK re-checks chunking and shows the threshold and size fields. Cancel drops
		/// the server target instead and hides the chunk fields. In both cases the two text boxes
		/// stay enabled.
		/// </summary>
		private void cbSplit_Click(object sender, EventArgs e)
		{
			if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower() && !cbSplit.Checked && chkServer.Checked)
			{
				Logs.WriteLog("cbSplit()..", 0, 0);
				if (MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"), objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
				{
					cbSplit.Checked = true;
					lblChunkThresholdSize.Visible = true;
					txtChunkThreshold.Visible = true;
					txtChunkThreshold.Enabled = true;
					lblChunkTo.Visible = true;
					lblChunkSize.Visible = true;
					txtChkSize.Visible = true;
					txtChkSize.Enabled = true;
				}
				else
				{
					chkServer.Checked = false;
					lblChunkThresholdSize.Visible = false;
					txtChunkThreshold.Visible = false;
					txtChunkThreshold.Enabled = true;
					lblChunkTo.Visible = false;
					lblChunkSize.Visible = false;
					txtChkSize.Visible = false;
					txtChkSize.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Same edit-tracking rule as cmbStartTime_Click, applied to another schedule control.
		/// </summary>
		private void cmbNETReadyAction_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void cmbThresholdSize_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void tsDifferentialMode_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void cmbAttemptWindow_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void cmbBackupWindow_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		/// <summary>
		/// Mirrors cbLogoff_Click: it confirms only on checking, Yes clears Logoff and No, the
		/// default button, unchecks Shutdown. The prompt text says the setting affects scheduled
		/// backups only.
		/// </summary>
		private void cbShutdown_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
			string strMsg = "";
			strMsg = objINI.IniReadValue("Schedule", "strMSG6", "Enable automatic 'Shutdown' after backup is complete?") + Environment.NewLine + Environment.NewLine + "(" + objINI.IniReadValue("Schedule", "strMSG7", "Note: This setting only applies for Scheduled Backups.") + ")";
			if (cbShutdown.Checked)
			{
				DialogResult dialogResult = MessageBox.Show(strMsg, objINI.IniReadValue("Schedule", "strMSG8", "Backup and Shutdown"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (dialogResult == DialogResult.Yes)
				{
					if (cbLogoff.Checked)
					{
						cbLogoff.Checked = false;
					}
				}
				else if (dialogResult == DialogResult.No)
				{
					cbShutdown.Checked = false;
				}
			}
		}

		private void chkKLVofFilesOnline_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void txtKLVersioning_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void txtSessionQuota_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void txtNoOfBackupSetstoKeepOnline_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		private void txtRollFwdThreshold_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		/// <summary>
		/// A threshold of 0 is shown as "Unlimited". Any other value is shown as its number, so 5
		/// shows as "5".
		/// </summary>
		private void txtRollFwdThreshold_ValueChanged(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
			if (txtRollFwdThreshold.Value == 0m)
			{
				txtRollFwd.Text = "Unlimited";
			}
			else
			{
				txtRollFwd.Text = txtRollFwdThreshold.Value.ToString();
			}
		}

		private void txtRollFwd_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		/// <summary>
		/// Loads the chosen set into the form and then saves it. bLoadSchedule suppresses all of
		/// this while the schedule list is being filled, but btnApply is still disabled at the end.
		/// </summary>
		private void cmbBackupSet_SelectedIndexChanged(object sender, EventArgs e)
		{
			int setType;
			try
			{
				if (bLoadSchedule)
				{
					return;
				}
				// mCurrSetID and Global.SchedulestartupsetID both switch to the new set before any
				// loading, so the calls below work on the new set.
				mCurrSetID = Convert.ToInt32(cmbBackupSet.SelectedValue);
				Global.SchedulestartupsetID = mCurrSetID;
				get_CloudSettings_Info(mCurrSetID);
				// A value of 1 tells cmbCompressionLevel_SelectedIndexChanged not to warn about
				// chunking while the controls are being set.
				Global.SetControllsCount = 1;
				// Each loading step runs with bLoading true so that handlers raised by control
				// updates do not mark the form edited. The previous value is restored afterwards,
				// and a caller that was already loading keeps the flag set.
				if (bLoading)
				{
					SetAllControls();
				}
				else
				{
					bLoading = true;
					SetAllControls();
					bLoading = false;
				}
				if (bLoading)
				{
					Load_Batch_File();
				}
				else
				{
					bLoading = true;
					Load_Batch_File();
					bLoading = false;
				}
				// Trace: a user picks a set while bLoading is false, so IsDirty becomes true. The
				// set is then saved with the type from the radio buttons, and IsDirty is reset to
				// false.
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				if (Global.IsDirty)
				{
					// Stored set types: Incremental 1, Differential 2, Full 3, DrateRel 4. With
					// no button checked the value stays 1.
					setType = 1;
					if (rbIncremental.Checked)
					{
						setType = 1;
					}
					else if (rbDifferential.Checked)
					{
						setType = 2;
					}
					else if (rbFull.Checked)
					{
						setType = 3;
					}
					else if (rbDrateRel.Checked)
					{
						setType = 4;
					}
					// Saves the set under mCurrSetID, which is now the newly selected set, with
					// the type chosen above.
					DBModule.SaveSet(mCurrSetID, setType, false);
					Global.IsDirty = false;
				}
				if (bLoading)
				{
					Cloud_Activated();
				}
				else
				{
					bLoading = true;
					Cloud_Activated();
					bLoading = false;
				}
				// Hyper-V and VMware sets always get Incremental and Differential disabled. An old
				// Hyper-V backup also has both unchecked. A newer one has DrateRel unchecked
				// instead.
				if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
				{
					if (Global.IsOldHyperVBackup)
					{
						rbIncremental.Checked = false;
						rbDifferential.Checked = false;
						rbIncremental.Enabled = false;
						rbDifferential.Enabled = false;
					}
					else
					{
						rbDrateRel.Checked = false;
						rbDrateRel.Checked = false;
						rbIncremental.Enabled = false;
						rbDifferential.Enabled = false;
					}
					// Fonts follow the checked state: the checked button is bold and the others
					// are normal.
					if (rbIncremental.Checked)
					{
						rbIncremental.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						rbIncremental.Font = colors.FONT_LABEL_SCH_NORMAL;
					}
					if (rbDifferential.Checked)
					{
						rbDifferential.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						rbDifferential.Font = colors.FONT_LABEL_SCH_NORMAL;
					}
				}
				else if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
				{
					rbIncremental.Checked = false;
					rbDifferential.Checked = false;
					rbIncremental.Enabled = false;
					rbDifferential.Enabled = false;
					if (rbIncremental.Checked)
					{
						rbIncremental.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						rbIncremental.Font = colors.FONT_LABEL_SCH_NORMAL;
					}
					if (rbDifferential.Checked)
					{
						rbDifferential.Font = colors.FONT_LABEL_SCH_BOLD;
					}
					else
					{
						rbDifferential.Font = colors.FONT_LABEL_SCH_NORMAL;
					}
				}
				// set_ecp_controls runs after the set-specific radio changes. It is skipped if an
				// earlier step throws, because the catch is empty.
				set_ecp_controls();
			}
			catch (Exception ex)
			{
			}
			// Runs after the try block, so Apply is disabled even when loading fails.
			btnApply.Enabled = false;
		}

		/// <summary>
		/// Updates the note under the attempt window and keeps the selected text in sattmptwindow.
		/// "Unlimited" shows the not-set note. Any other choice, for example "2 Hours", shows the
		/// retry note followed by that text.
		/// </summary>
		private void cmbAttemptWindow_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The culture file path joins Global.ClientDB, a Culture folder and
				// Global.strCulture with ".ini".
				INIFile iNIFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
				sattmptwindow = cmbAttemptWindow.SelectedItem.ToString();
				lblattemptnotes.Text = ((!(cmbAttemptWindow.SelectedItem.ToString() == "Unlimited")) ? ("(" + iNIFile.IniReadValue("frmschedulepausesettings", "lblattemptnotes", "Connection retry set to") + " " + sattmptwindow + ")") : ("(" + iNIFile.IniReadValue("frmschedulepausesettings", "lblattemptnotes1", "Connection retry not set") + ")"));
			}
			catch (Exception ex)
			{
			}
		}

		private void cmbFileSelection_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				if (!bLoading)
				{
					// Index 2 is the mode the message calls Fast Pick. The advisory appears only
					// when switching to it from another mode, and only for user changes.
					if (cmbFileSelection.SelectedIndex == 2 && !(mcurFileSelection == 2))
					{
						string strMsg = "";
						strMsg = objINI.IniReadValue("Schedule", "strMSG30", "Fast Pick Selection Mode:") + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG31", "It is recommended to use this mode ONLY if you have large number of files for backup (greater than 50,000) ") + Common.Chr(32) + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG32", "and/or in cases where Archive Bit Selection Mode cannot be used.");
						strMsg = strMsg + Environment.NewLine + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG33", "Refer to Help File for more information about this selection mode.");
						MessageBox.Show(strMsg, objINI.IniReadValue("Schedule", "strMSG34", "File Selection Mode"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else
					{
						// mcurFileSelection changes only in this branch, so after choosing index 2
						// it still holds the previous mode.
						mcurFileSelection = cmbFileSelection.SelectedIndex;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Warns that no compression (index 0) cannot be combined with chunking, then unchecks
		/// chunking. Trace: a standard set with cbSplit checked and SetControllsCount 2 shows the
		/// message and clears split. The same set with SetControllsCount 1 stays silent.
		/// </summary>
		private void cmbCompressionLevel_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				bool bSplitExempt = false;
				// DrateRel on a full-image, Hyper-V or VMware set, or with Global.ReverseSplit,
				// exempts the set from the rule below.
				if ((Global.StartupSetName.ToLower() == Global.BackupSetNameBMR.ToLower() || Global.StartupSetName.ToLower() == Global.BackupSetNameHyperV.ToLower() || Global.StartupSetName.ToLower() == Global.BackupSetNameVMWare.ToLower() || Global.ReverseSplit) && rbDrateRel.Checked)
				{
					bSplitExempt = true;
				}
				// SetControllsCount equal to 1 (set by cmbBackupSet_SelectedIndexChanged)
				// suppresses the warning, as does the exemption above.
				if (Global.SetControllsCount != 1 && !bSplitExempt && cbSplit.Checked && cmbCompressionLevel.SelectedIndex == 0)
				{
					MessageBox.Show(objINI.IniReadValue("Schedule", "SplitNoCompression", "No Compression requires file chunking disabled."), Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					cbSplit.Checked = false;
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Same label logic as cmbAttemptWindow_SelectedIndexChanged, but for the terminate-backup
		/// window. The selected text is kept in sbackupwindow.
		/// </summary>
		private void cmbBackupWindow_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				try
				{
					INIFile iNIFile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
					sbackupwindow = cmbBackupWindow.SelectedItem.ToString();
					lblterminatewindow.Text = ((!(cmbBackupWindow.SelectedItem.ToString() == "Unlimited")) ? ("(" + iNIFile.IniReadValue("frmschedulepausesettings", "lblterminatewindow", "Terminate backup in") + " " + sbackupwindow + ")") : ("(" + iNIFile.IniReadValue("frmschedulepausesettings", "lblterminatewindow1", "Terminate backup not set") + ")"));
				}
				catch (Exception ex)
				{
				}
			}
			catch (Exception ex2)
			{
			}
		}

		private void cmbpurge_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				Global.IsDirty = true;
				EditForm();
			}
		}

		/// <summary>
		/// Recomputes the purge choice from all targets. Server only forces index 0. No server with
		/// local or another target forces index 1. No target at all forces index 0. Only server
		/// together with local or another target leaves the combo for the user to set.
		/// </summary>
		private void chkServer_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkServer.Checked)
				{
					chkServer.Font = colors.FONT_LABEL_SCH_BOLD;
				}
				else
				{
					chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
				}
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				bool bOtherTarget = false;
				// bOtherTarget is true when any of mapped drive, Amazon S3, Dropbox, Google Drive or
				// Wasabi is chosen.
				if (chkMapDrive.Checked || chkAmazonS3.Checked || chkDropbox.Checked || chkGoogleDrive.Checked || chkWasabi.Checked)
				{
					bOtherTarget = true;
				}
				if (chkServer.Checked && !chkLocal.Checked && !bOtherTarget)
				{
					cmbpurge.SelectedIndex = 0;
					cmbpurge.Enabled = false;
				}
				else if (!chkServer.Checked && (chkLocal.Checked || bOtherTarget))
				{
					cmbpurge.SelectedIndex = 1;
					cmbpurge.Enabled = false;
				}
				else if (!chkServer.Checked && !chkLocal.Checked && !bOtherTarget)
				{
					cmbpurge.SelectedIndex = 0;
					cmbpurge.Enabled = false;
				}
				else
				{
					cmbpurge.Enabled = true;
				}
				// The purge combo and its label are bold only when the user can change the combo.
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
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Uses the same purge rules as chkServer_CheckedChanged, since either box can change the
		/// mix of targets.
		/// </summary>
		private void chkLocal_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkLocal.Checked)
				{
					chkLocal.Font = colors.FONT_LABEL_SCH_BOLD;
				}
				else
				{
					chkLocal.Font = colors.FONT_LABEL_SCH_NORMAL;
				}
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				bool bOtherTarget = false;
				if (chkMapDrive.Checked || chkAmazonS3.Checked || chkDropbox.Checked || chkGoogleDrive.Checked || chkWasabi.Checked)
				{
					bOtherTarget = true;
				}
				if (chkServer.Checked && !chkLocal.Checked && !bOtherTarget)
				{
					cmbpurge.SelectedIndex = 0;
					cmbpurge.Enabled = false;
				}
				else if (!chkServer.Checked && (chkLocal.Checked || bOtherTarget))
				{
					cmbpurge.SelectedIndex = 1;
					cmbpurge.Enabled = false;
				}
				else if (!chkServer.Checked && !chkLocal.Checked && !bOtherTarget)
				{
					cmbpurge.SelectedIndex = 0;
					cmbpurge.Enabled = false;
				}
				else
				{
					cmbpurge.Enabled = true;
				}
				// For the full image set, unchecking Local keeps the box enabled only when
				// Global.LocalTransfer is on and Global.LocalMirrorPath is not empty. Otherwise it
				// cannot be checked again from here. The image location button is enabled either
				// way.
				if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
				{
					if (!chkLocal.Checked)
					{
						if (!Global.LocalTransfer || !(Global.LocalMirrorPath != ""))
						{
							chkLocal.Enabled = false;
						}
						else
						{
							chkLocal.Enabled = true;
						}
						btnFIBLocation.Enabled = true;
					}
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
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Checking copy-to-disk disables the server target. Unchecking it clears Global.bCopy2Disk
		/// and enables the server target again. The full-image and other branches do the same
		/// thing.
		/// </summary>
		private void chkC2D_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkC2D.Checked)
				{
					chkC2D.Font = colors.FONT_LABEL_SCH_BOLD;
				}
				else
				{
					chkC2D.Font = colors.FONT_LABEL_SCH_NORMAL;
				}
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
				{
					if (chkC2D.Checked)
					{
						chkServer.Enabled = false;
						// The server box is bold only when it is both enabled and checked.
						if (chkServer.Enabled)
						{
							if (chkServer.Checked)
							{
								chkServer.Font = colors.FONT_LABEL_SCH_BOLD;
							}
							else
							{
								chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
							}
						}
						else
						{
							chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
						}
					}
					else
					{
						Global.bCopy2Disk = false;
						chkServer.Enabled = true;
						if (chkServer.Enabled)
						{
							if (chkServer.Checked)
							{
								chkServer.Font = colors.FONT_LABEL_SCH_BOLD;
							}
							else
							{
								chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
							}
						}
						else
						{
							chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
						}
					}
				}
				else if (chkC2D.Checked)
				{
					chkServer.Enabled = false;
					if (chkServer.Enabled)
					{
						if (chkServer.Checked)
						{
							chkServer.Font = colors.FONT_LABEL_SCH_BOLD;
						}
						else
						{
							chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
						}
					}
					else
					{
						chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
					}
				}
				else
				{
					Global.bCopy2Disk = false;
					chkServer.Enabled = true;
					if (chkServer.Enabled)
					{
						if (chkServer.Checked)
						{
							chkServer.Font = colors.FONT_LABEL_SCH_BOLD;
						}
						else
						{
							chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
						}
					}
					else
					{
						chkServer.Font = colors.FONT_LABEL_SCH_NORMAL;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// When the user checks or unchecks the mapped drive and the cloud is not activated, this
		/// form hides while frmCloudLocations runs modally with selector 3 and index 2. Unlike the
		/// cloud boxes below, no logon is asked first.
		/// </summary>
		private void chkMapDrive_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkMapDrive.Checked)
				{
					chkMapDrive.Font = colors.FONT_LABEL_SCH_BOLD;
				}
				else
				{
					chkMapDrive.Font = colors.FONT_LABEL_SCH_NORMAL;
				}
				if (!bLoading)
				{
					if (!bLoading)
					{
						Global.IsDirty = true;
						EditForm();
					}
					if (!bCldActivated)
					{
						Global.bCBClosing = false;
						Global.intSelectedCloud = 3;
						Global.CLOUD_SELECTED_INDEX = 2;
						Hide();
						frmCloudLocations frmCloudLocations = new frmCloudLocations();
						frmCloudLocations.ShowInTaskbar = false;
						frmCloudLocations.ShowDialog();
						Show();
						ActiveControl = cmbBackupSet;
						// Setting Checked from Global.bCloudServe raises this handler again. With
						// bLoading set, that nested call only updates the font.
						if (bLoading)
						{
							chkMapDrive.Checked = Global.bCloudServe;
							Cloud_Activated();
						}
						else
						{
							bLoading = true;
							chkMapDrive.Checked = Global.bCloudServe;
							Cloud_Activated();
							bLoading = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged with the handler name and message instead of being shown.
				Logs.WriteLog("Excp(chkMapDrive_CheckedChanged()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}

		/// <summary>
		/// Asks for logon once per form while PAD_LOCK_ENABLED is false. A non-empty
		/// Global.mLoggedInPW after frmLogon closes sets the flag, so later calls return true
		/// without asking. An exception returns the flag unchanged.
		/// </summary>
		private bool Check_PadLock_Status()
		{
			try
			{
				if (!PAD_LOCK_ENABLED)
				{
					frmLogon frmLogon = new frmLogon();
					frmLogon.ShowInTaskbar = false;
					frmLogon.ShowDialog();
					if (!string.IsNullOrEmpty(Global.mLoggedInPW))
					{
						PAD_LOCK_ENABLED = true;
					}
				}
			}
			catch (Exception ex)
			{
			}
			return PAD_LOCK_ENABLED;
		}

		/// <summary>
		/// Amazon S3 and Wasabi lock each other out: checking S3 disables Wasabi and unchecking
		/// enables it again. The locations dialog opens with selector 0 and index 0 only after a
		/// successful logon.
		/// </summary>
		private void chkAmazonS3_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkAmazonS3.Checked)
				{
					chkAmazonS3.Font = colors.FONT_LABEL_SCH_BOLD;
					chkWasabi.Enabled = false;
				}
				else
				{
					chkAmazonS3.Font = colors.FONT_LABEL_SCH_NORMAL;
					chkWasabi.Enabled = true;
				}
				if (!bLoading)
				{
					if (!bLoading)
					{
						Global.IsDirty = true;
						EditForm();
					}
					if (!bCldActivated)
					{
						PAD_LOCK_ENABLED = Check_PadLock_Status();
						if (PAD_LOCK_ENABLED)
						{
							Global.bCBClosing = false;
							Global.intSelectedCloud = 0;
							Global.CLOUD_SELECTED_INDEX = 0;
							Hide();
							frmCloudLocations frmCloudLocations = new frmCloudLocations();
							frmCloudLocations.ShowInTaskbar = false;
							frmCloudLocations.ShowDialog();
							Show();
							ActiveControl = cmbBackupSet;
						}
						// Cloud_Activated runs even when the logon fails and the dialog never
						// opens.
						if (bLoading)
						{
							Cloud_Activated();
						}
						else
						{
							bLoading = true;
							Cloud_Activated();
							bLoading = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(chkAmazonS3_CheckedChanged()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}

		/// <summary>
		/// Same flow as chkAmazonS3_CheckedChanged, with selector 1 and index 4 and no Wasabi lock.
		/// </summary>
		private void chkDropbox_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkDropbox.Checked)
				{
					chkDropbox.Font = colors.FONT_LABEL_SCH_BOLD;
				}
				else
				{
					chkDropbox.Font = colors.FONT_LABEL_SCH_NORMAL;
				}
				if (!bLoading)
				{
					if (!bLoading)
					{
						Global.IsDirty = true;
						EditForm();
					}
					if (!bCldActivated)
					{
						PAD_LOCK_ENABLED = Check_PadLock_Status();
						if (PAD_LOCK_ENABLED)
						{
							Global.bCBClosing = false;
							Global.intSelectedCloud = 1;
							Global.CLOUD_SELECTED_INDEX = 4;
							Hide();
							frmCloudLocations frmCloudLocations = new frmCloudLocations();
							frmCloudLocations.ShowInTaskbar = false;
							frmCloudLocations.ShowDialog();
							Show();
							ActiveControl = cmbBackupSet;
						}
						if (bLoading)
						{
							Cloud_Activated();
						}
						else
						{
							bLoading = true;
							Cloud_Activated();
							bLoading = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(chkDropbox_CheckedChanged()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}

		/// <summary>
		/// Same flow as chkDropbox_CheckedChanged, with selector 1 and index 1. While loading, the
		/// handler returns right after setting the font.
		/// </summary>
		private void chkGoogleDrive_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				if (chkGoogleDrive.Checked)
				{
					chkGoogleDrive.Font = colors.FONT_LABEL_SCH_BOLD;
				}
				else
				{
					chkGoogleDrive.Font = colors.FONT_LABEL_SCH_NORMAL;
				}
				// Because of this early return, the bLoading checks that follow always find it
				// false.
				if (bLoading)
				{
					return;
				}
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}
				if (!bCldActivated)
				{
					PAD_LOCK_ENABLED = Check_PadLock_Status();
					if (PAD_LOCK_ENABLED)
					{
						Global.bCBClosing = false;
						Global.intSelectedCloud = 1;
						Global.CLOUD_SELECTED_INDEX = 1;
						Hide();
						frmCloudLocations frmCloudLocations = new frmCloudLocations();
						frmCloudLocations.ShowInTaskbar = false;
						frmCloudLocations.ShowDialog();
						Show();
						ActiveControl = cmbBackupSet;
					}
					if (bLoading)
					{
						Cloud_Activated();
					}
					else
					{
						bLoading = true;
						Cloud_Activated();
						bLoading = false;
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(chkGoogleDrive_CheckedChanged()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}
	}
}
