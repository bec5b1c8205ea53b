/*
 * Handles the buttons and check boxes of a backup schedule form. Apply works in two stages keyed
 * on lblApply.Text. On the first click it checks the inputs in order and returns at the first
 * failure. If Global.IsDirty is set, it saves the set's backup type, checks credentials and the
 * keep-latest limits, packs the schedule choices into flag strings, tests for a clashing job and
 * creates the Windows task. It then saves the batch file, backup window and schedule, may run
 * SchWrap.exe, and relabels the button Close, so the next click only hides the form. The other
 * handlers cancel, choose and confirm the Copy-to-Disk or Full Image folder, and react to the
 * server and local check boxes. They share Global.IsDirty, Global.newsetid and Global.C2DPath.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

namespace rClient
{
	public partial class frmBackupSchedule : System.Windows.Forms.Form
	{
    /// <summary>
    /// Every validation failure shows a message and returns before the schedule is saved. The outer
    /// catch at the end has an empty body, so any exception that escapes the inner try blocks ends
    /// the click with no message and no log entry.
    /// </summary>
    private void btnApply_Click(object sender, EventArgs e)
		{
			try
			{
                bool bClose = false;
				string sWORDay = "";
				string sRecurrence = "";
				string sNoRepeatDays = "";
				System.DateTime sAT = DateTime.Now;
				string sAT1 = DateTime.Now.ToShortTimeString();
				string sMessage = "";
                string sWindowsUser = "";
                string sWindowsPass = "";

                // lblApply becomes "Close" only at the end of a successful apply, so this branch
                // is the second click. It hides and detaches the form, resets the new-set id and
                // sets the same main-window flag used after a save, then reloads the main window.
                if (lblApply.Text == "Close")
                {
                    Global.newsetid = 0;
                    Global.bfrm_NewBackupSet = true;
                    Hide();
                    Parent = null;
                    rbDialog.ReloadMainWindow();
                    bClose = true;
                    return;
                }

            try
            {
                // Only the date parts are compared. A once-only job dated today passes whatever
                // its time, and one dated yesterday is rejected.
                if (rbOnceOnly.Checked)
                {
                    if (dtpDate.Value.Date < DateTime.Now.Date)
                    {
                        string message = objINI.IniReadValue("Schedule", "strMSG49", "Date should be greater than or equal to current date.");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            dtpDate.Focus();
                            return;
                    }
             }
               }
               catch (Exception ex)
                {

                }
                try
                {
                    // The checks run in a fixed order: both fields must be non-blank, then each
                    // must be positive, then the threshold must be strictly larger than the chunk
                    // size. For example, threshold 100 with chunk 100 is rejected, and 200 with
                    // 100 passes.
                    if (cbSplit.Checked)
                    {
                        if (txtChunkThreshold.Text.Trim() == "")
                        {
                            string message = objINI.IniReadValue("Schedule", "strMSGValChunkThreshold1", "Threshold Size should not be blank!");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        if (txtChkSize.Text.Trim() == "")
                        {
                            string message = objINI.IniReadValue("Schedule", "strMSGValChunkSize1", "Chunk Size should not be blank!");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // A non-numeric value makes Convert.ToInt64 throw. The catch below
                        // then reports it and Apply stops.
                        if (Convert.ToInt64(txtChunkThreshold.Text.Trim()) <= 0)
                        {
                            string message = objINI.IniReadValue("Schedule", "strMSGValChunkThreshold2", "Threshold Size should be greater than zero!");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        if (Convert.ToInt64(txtChkSize.Text.Trim()) <= 0)
                        {
                            string message = objINI.IniReadValue("Schedule", "strMSGValChunkSize2", "Chunk Size should be greater than zero!");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        if (Convert.ToInt64(txtChunkThreshold.Text.Trim()) <= Convert.ToInt64(txtChkSize.Text.Trim()))
                        {
                            string message = objINI.IniReadValue("Schedule", "strMSGValChunkThresholdSize1", "Threshold Size should be greater than to Chunk Size!");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            dtpDate.Focus();
                            return;
                        }
                    }
                    // The set name is compared case-insensitively. For the full-image set, server
                    // upload without splitting is not accepted. OK turns splitting on and shows
                    // the chunk fields, and Cancel unticks server and hides them. Apply returns in
                    // both cases, so the user must click again, and the new chunk fields then go
                    // through the checks above.
                    if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                    {
                        if (!cbSplit.Checked && chkServer.Checked)
                        {
                            Logs.WriteLog("btnApply()..", 0, 0);
                            DialogResult result = MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"), objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            if (result == DialogResult.OK)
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
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logs.WriteLog("Excp(btnApply_Click) => " + ex.Message.ToString(), 0, 0);
                    MessageBox.Show(ex.Message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                try
                {
                    // Because of the else-if, only the first missing script is reported. These two
                    // messages are fixed text rather than INI lookups. An exception here is only
                    // logged, and Apply carries on.
                    if (cbBeforeBackup.Checked && string.IsNullOrEmpty(txtBeforeBackup.Text.Trim()))
                    {
                        MessageBox.Show("Before Backup Script should not be blank!", "Schedule", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtBeforeBackup.Focus();
                        return;
                    }
                    else if (cbAfterBackup.Checked && string.IsNullOrEmpty(txtAfterBackup.Text.Trim()))
                    {
                        MessageBox.Show("After Backup Script should not be blank!", "Schedule", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtAfterBackup.Focus();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Logs.WriteLog("Excp(btnApply_Click) => " + ex.Message.ToString(),0,0);
                }

                // The type save, the task checks and the task creation run only for a dirty form.
                // A clean form skips straight to the saving steps further down.
                if (Global.IsDirty)
				{
					// Maps the chosen radio button to a backup type code: incremental 1,
					// differential 2, full 3, DrateRel 4. With none checked, the code falls back
					// to 1.
					if (rbIncremental.Checked)
					{
						i_BUType = 1;
					} else if (rbDifferential.Checked)
					{
						i_BUType = 2;
					} else if (rbFull.Checked)
					{
						i_BUType = 3;
					} else if (rbDrateRel.Checked)
					{
						i_BUType = 4;
					}

					else
					{
						//default
						i_BUType = 1;
					}

                    // SaveSet and UpdateSet run before the purge and keep-latest checks below, so
                    // a return from those checks leaves these two saves in place while the task is
                    // not created.
                    DBModule.SaveSet(mCurrSetID, i_BUType, true);

                    UpdateSet(mCurrSetID, SetName(mCurrSetID).Trim());

                    try
                    {
                        // Because of the else-if, the keep-latest text is checked for blank
                        // whenever the purge case does not fail first, even if keep-latest online
                        // is not ticked. An exception here is only logged.
                        if (chkPurgeFilesolderthan.Checked && string.IsNullOrEmpty(txtPurgeDays.Text.Trim()))
                        {
                            string message = objINI.IniReadValue("Schedule", "MsgPurgeDays", "Purge Days should not be blank!");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            txtPurgeDays.Focus();
                            return;
                        }
                        else if (string.IsNullOrEmpty(txtKLVersioning.Text.Trim()))
                        {
                            string message = "K L " + objINI.IniReadValue("Schedule", "MsgKLVersioning", "Versioning should not be blank!");
                            MessageBox.Show(message, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            txtKLVersioning.Focus();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logs.WriteLog("Excp(btnApply_Click) => " + ex.Message.ToString(), 0, 0);
                    }

                    // The keep-latest cross-check applies only when chkKLVofFilesOnline is ticked.
                    // Text that Convert.ToInt16 cannot parse, such as a non-number or a value
                    // above 32767, leaves the variable at 0. A keep-latest value of 0 therefore
                    // lets the check pass.
                    bool blnKLValiadte = false;
                    int iDays = 0;
                    int iKeepLatest = 0;
                    if (chkKLVofFilesOnline.Checked)
                    {
                        try
                        {
                            iKeepLatest = Convert.ToInt16(txtKLVersioning.Text.Trim());
                        }
                        catch { }

                        // With purge ticked, the limit is the purge-days count. Otherwise it is
                        // the number of sets kept online, unless that field reads "Unlimited".
                        // Example: keep latest 5 with purge 3 days gives 3 < 5 and is rejected,
                        // while 5 or 7 days pass because only a strictly smaller value fails.
                        if (chkPurgeFilesolderthan.Checked)
                        {
                            try { iDays = Convert.ToInt16(txtPurgeDays.Text.Trim()); }
                            catch { }

                            if (iDays < iKeepLatest)
                                blnKLValiadte = true;
                        }
                        else
                        {
                            if (txtNoOfBackupSetstoKeepOnline.Text != "Unlimited")
                            {

                                try { iDays = Convert.ToInt16(txtNoOfBackupSetstoKeepOnline.Text.Trim()); }
                                catch { }
                                if (iDays < iKeepLatest)
                                    blnKLValiadte = true;
                            }
                        }
                    }
                    if (blnKLValiadte)
                    {
                        string pkMessage = objINI.IniReadValue("Schedule", "strMSG48", "Purge Days/Sets value should always be greater than K L Versioning");
                        MessageBox.Show(pkMessage, objINI.IniReadValue("Schedule", "strCaption", "KLVersioning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }

                    // When no user is stored yet, the credentials are taken from the
                    // task-scheduler sub-form's text boxes.
                    if (WindowsUser == "")
					{
						WindowsUser = objTaskSch.txtUserName.Text;
						WindowsPass = objTaskSch.txtPassword.Text;
					}

					// Credentials are checked only when OverrideValidUser reads "false" (any case)
					// and both user and password are non-empty. A name containing a backslash
					// (domain form) is not checked: an information box is shown and Apply
					// continues. Any other name goes to IsValidateCredentials, and a failure stops
					// Apply.
					if (Global.OverrideValidUser.ToLower() == "false")
					{
						if (WindowsUser != "" && WindowsPass != "")
						{
							if (WindowsUser.IndexOf("\\", 0) + 1 > 0)
							{
								MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG1", "INFO - Unable to check credentials on domain controller. Please verify job registered properly in Task Scheduler."), objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
							else
							{
								if (IsValidateCredentials(WindowsUser, WindowsPass, ""))
								{
								} else
								{
									MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG3", "ERROR - Cannot validate credentials or insufficient permission to create/update job in Task Scheduler."), objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
								    return; }
							}
						}
					}

					// Three positional flag strings are built. sWORDay has six positions: daily,
					// weekly, monthly, once, on demand and net ready. sRecurrence has six: every,
					// first to fifth. sNoRepeatDays has seven, for Sunday to Saturday. Each
					// position is set by Switch with false when its control is checked and true
					// when it is not. The lengths and positions must match whatever reads them in
					// CheckTaskSchedulerSet and the task code.
					sWORDay = "000000";
					sRecurrence = "000000";
					sNoRepeatDays = "0000000";
					if (rbDaily.Checked)
					{
						sWORDay = Switch(sWORDay, 0, false);
					}
					else
					{
						sWORDay = Switch(sWORDay, 0, true);
					}

					if (rbWeekly.Checked)
					{
						sWORDay = Switch(sWORDay, 1, false);
					}
					else
					{
						sWORDay = Switch(sWORDay, 1, true);
					}

					if (rbMonthly.Checked)
					{
						sWORDay = Switch(sWORDay, 2, false);
					}
					else
					{
						sWORDay = Switch(sWORDay, 2, true);
					}

					if (rbOnceOnly.Checked)
					{
						sWORDay = Switch(sWORDay, 3, false);
					}
					else
					{
						sWORDay = Switch(sWORDay, 3, true);
					}

					if (rbOndemand.Checked)
					{
						sWORDay = Switch(sWORDay, 4, false);
					}
					else
					{
						sWORDay = Switch(sWORDay, 4, true);
					}

					if (rbNetReady.Checked)
                        {
                            sWORDay = Switch(sWORDay, 5, false);
                        } else
                        {
                            sWORDay = Switch(sWORDay, 5, true);
                        }

                        // Recurrence positions 0 to 5 follow chkEvery and then the first to fifth
                        // check boxes, in that order.
                        if (chkEvery.Checked)
						{
							sRecurrence = Switch(sRecurrence, 0, false);
						}
						else
						{
							sRecurrence = Switch(sRecurrence, 0, true);
						}

						if (ChkFirst.Checked)
						{
							sRecurrence = Switch(sRecurrence, 1, false);
						}
						else
						{
							sRecurrence = Switch(sRecurrence, 1, true);
						}

						if (chkSecond.Checked)
						{
							sRecurrence = Switch(sRecurrence, 2, false);
						}
						else
						{
							sRecurrence = Switch(sRecurrence, 2, true);
						}

						if (chkThird.Checked)
						{
							sRecurrence = Switch(sRecurrence, 3, false);
						}
						else
						{
							sRecurrence = Switch(sRecurrence, 3, true);
						}

						if (chkFourth.Checked)
						{
							sRecurrence = Switch(sRecurrence, 4, false);
						}
						else
						{
							sRecurrence = Switch(sRecurrence, 4, true);
						}

						if (chkFifth.Checked)
						{
							sRecurrence = Switch(sRecurrence, 5, false);
						}
						else
						{
							sRecurrence = Switch(sRecurrence, 5, true);
						}

						// Day positions 0 to 6 run from Sunday to Saturday.
						if (chkSunday.Checked)
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 0, false);
						}
						else
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 0, true);
						}

						if (chkMonday.Checked)
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 1, false);
						}
						else
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 1, true);
						}

						if (chkTuesday.Checked)
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 2, false);
						}
						else
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 2, true);
						}

						if (chkWednesday.Checked)
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 3, false);
						}
						else
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 3, true);
						}

						if (chkThursday.Checked)
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 4, false);
						}
						else
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 4, true);
						}

						if (chkFriday.Checked)
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 5, false);
						}
						else
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 5, true);
						}

						if (chkSaturday.Checked)
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 6, false);
						}
						else
						{
							sNoRepeatDays = Switch(sNoRepeatDays, 6, true);
						}

						// The start time is reformatted to 12-hour text, so "14:30" becomes "02:30
						// PM". If the combo text cannot be parsed, Convert.ToDateTime throws and
						// the outer catch ends the click silently.
						sAT = dtpDate.Value;
						sAT1 = new System.DateTime(Convert.ToDateTime(cmbStartTime.Text).Ticks).ToString("hh:mm tt");

						string password = "";
						string user = "";

						if (!string.IsNullOrEmpty(password)) WindowsUser = password;
						if (!string.IsNullOrEmpty(user)) WindowsPass = user;

						// A true result is treated as a clash with another job. Apply is disabled,
						// the tip is shown and the start-time label turns red. Both answers to the
						// question return without creating the task.
						if (CheckTaskSchedulerSet(mCurrSetID, sAT, sAT1, WindowsUser, WindowsPass, sWORDay, sRecurrence, sNoRepeatDays))
						{
							btnApply.Enabled = false;
                            lblTip.Visible = true;

							lblStartTime.ForeColor = colors.COLOR_MANDATORY_ERROR;

							sMessage = "There is another job scheduled at the same time, under different account. Would you like to postpones this one by 15 minutes ?";

							DialogResult response = MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG4", sMessage), objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
							// On Yes, the loop looks for the start time, written as 24-hour
							// "HH:mm", among cmbServer's items. When it finds it, it moves
							// cmbStartTime's selection, re-enables Apply and clears the warning
							// colour and tip. The user must then click Apply again to submit the
							// new time.
							if (response == DialogResult.Yes)
							{

								for (int i = 0; i < cmbServer.Items.Count; i++)
								{
									if (cmbServer.Items[i].ToString() == Convert.ToDateTime(sAT1).ToString("HH:mm"))
									{
										if (i == 0)
										{
											cmbStartTime.SelectedIndex = cmbServer.Items.Count - 1;
										}
										else
										{
											if (((i + 1)) > cmbStartTime.Items.Count)
												cmbStartTime.SelectedIndex = i + 1;
											else
												cmbStartTime.SelectedIndex =  i -1;
										}
										
										btnApply.Enabled = true;

										lblStartTime.ForeColor = colors.COLOR_MANDATORY_NORMAL;
                                        lblTip.Visible = false;
                                        break;
									}
								}
								return;

							}
                            return;
                        }
                        else
						{
							// There is no clash, so the warning state is cleared, the Windows task
							// is created for the set and the form is marked clean.
							btnApply.Enabled = true;
                            lblTip.Visible = false;

							CreateWindowsTask(SetName(mCurrSetID), WindowsUser, WindowsPass, Flags, intTaskStatus, true);
							Global.IsDirty = false;
						}
                }
                    // This saving sequence also runs for a clean form. The batch file, backup
                    // window and schedule are saved in that order, before any cloud step or
                    // SchWrap call.
                    if (lblApply.Text != "Close")
                    {
                        Save_Batch_File();
                        savebackupwindow(false);
                        SaveSchedule();
                        Cloud_Activated();

                        // When the task configuration has changed, SchWrap.exe is run hidden from
                        // the ClientDB folder. Its arguments are the set's task name "rb-<set
                        // name>", the user, the password and "U". An empty user or password is
                        // sent as "P". Double quotes are replaced by the text chr$(34) so they
                        // cannot end the quoted argument early. A missing exe is only logged.
                        if (Global.TaskConfigChange)
                        {
                            string password = "";
                            string user = "";

                            if (!string.IsNullOrEmpty(password)) WindowsUser = password;
                            if (!string.IsNullOrEmpty(user)) WindowsPass = user;

                            string pgmFilesDir;
                            pgmFilesDir = Common.AppendBS(Global.ClientDB) + "SchWrap.exe";
                            if (WindowsUser == "")
                            {
                                sWindowsUser = "P";
                            }
                            else
                            {
                                sWindowsUser = WindowsUser;
                            }
                            sWindowsUser = sWindowsUser.Replace("\"", "chr$(34)");

                            if (WindowsPass == "")
                            {
                                sWindowsPass = "P";
                            }
                            else
                            {
                                sWindowsPass = WindowsPass;
                            }
                            sWindowsPass = sWindowsPass.Replace("\"", "chr$(34)");
                            if (!File.Exists(pgmFilesDir))
                            {
                                Logs.WriteLog("Cannot Run " + Common.AppendBS(Global.ClientDB) + "SchWrap.exe", 0, 0);
                            }
                            else
                            {
                                string paramList = " \"/s\" \"rb-" + SetName(mCurrSetID) + "\" \"" + sWindowsUser + "\" \"" + sWindowsPass + "\" \"U\"";

                                Common.RunExternalExe(pgmFilesDir, paramList, "Hidden");
                            }
                        }

                        // For a suspended schedule, the set's task is deleted and SchWrap is run
                        // with "S" "S" "D" in place of the credentials and mode.
                        if (gSuspended == "True")
                        {
                            deleteTask("rb-" + SetName(mCurrSetID));
                            string pgmFilesDir;
                            pgmFilesDir = Common.AppendBS(Global.ClientDB) + "SchWrap.exe";
                            if (!File.Exists(pgmFilesDir))
                            {
                                Logs.WriteLog("Cannot Run " + Common.AppendBS(Global.ClientDB) + "SchWrap.exe", 0, 0);
                            }
                            else
                            {
                                string paramList = " \"/s\" \"rb-" + SetName(mCurrSetID) + "\" \"S\" \"S\" \"D\"";
                                Common.RunExternalExe(pgmFilesDir, paramList, "Hidden");
                            }
                        }

                        // The button is relabelled Close, and lblApply is set to match. The next
                        // click takes the early Close branch at the top of this handler.
                        btnApply.Text = objINI.IniReadValue("Schedule", "btnClose", "C&lose");
                        lblApply.Text = "Close";
                        lblApply.Tag = "Close";
                        btnCancel.Enabled = true;
                        // the main window works out its Run menu again for the saved schedule (Backup Now), as after Close
                        Global.bfrm_NewBackupSet = true;
                        rbDialog.ReloadMainWindow();
                    }
                    // The new-set id is cleared on every path that reaches this point, both dirty
                    // and clean.
                    Global.newsetid = 0;
            }
				catch (Exception exc)
			{
			}
		}
    
    /// <summary>
    /// Both branches hide and detach the form. The dirty branch also clears Global.IsDirty and
    /// re-enables Apply, so unsaved edits stop being flagged. Unlike Close, Cancel does not reload
    /// the main window.
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
		{
			if (Global.IsDirty)
			{
				Global.IsDirty = false;
				btnApply.Enabled = true;

                Hide();
                Parent = null;
            }
			else
			{
                Hide();
                Parent = null;
            }
            Global.newsetid = 0;
		}
		
		/// <summary>
		/// Chooses the Copy-to-Disk or Full Image folder. lTT tracks the user's choice: 0 means no
		/// stored path yet, 1 means confirmed, 2 means the user chose to change it, and 3 means
		/// cancelled. Only a confirmed path is stored.
		/// </summary>
		private void btnImageBackupLocation_Click(System.Object sender, System.EventArgs e)
		{
			
			string CS_HashCode = "";
			
			string strBackupLocation = "";
			string strCaption = "";
			int lTT = 0;
		    string ttt_Title = "";
			
			if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
			{
				ttt_Title = objINI.IniReadValue("Schedule", "strMSG36", "The path you have chosen for the Full Image backup is:") + Common.Chr(32).ToString();
			}
			else
			{
				ttt_Title = objINI.IniReadValue("Schedule", "strMSG37", "The path you have chosen for the Copy-to-Disk backup is:") + Common.Chr(32).ToString();
			}

            // While the form is loading, the handler only disables server upload when Copy-to-Disk
            // is ticked, and it shows no dialogs.
            if (bFlagLoad)
            {
                if (chkC2D.Checked)
                    chkServer.Enabled = false;
            }
            else
            {
                
                // For the full-image set without Copy-to-Disk, the local mirror and mapped-drive
                // boxes are enabled again when those features are on and have a path.
                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {
                    if (chkC2D.Checked)
                    { }
                    else
                    {
                        if (Global.LocalMirror && Global.LocalMirrorPath != "")
                            chkLocal.Enabled = true;
                        if (Global.CloudServices && Global.CloudServicesPath != "")
                            chkMapDrive.Enabled = true;
                    }
                }

                lTT = 0;

                CS_HashCode = Global.C2DPath;

                // A stored path is offered first in a Yes/No/Cancel box with No as the default
                // button. Yes keeps it, No leads to browsing, and Cancel leads to the cancel
                // branch below. With no stored path, the default below is used, lTT stays 0, and
                // the user must browse and then confirm.
                if (CS_HashCode != "")
				{
                    DialogResult dr = MessageBox.Show(ttt_Title + CS_HashCode + Common.Chr(32).ToString() + "." + Common.Chr(32).ToString() + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change."), objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                    if (dr == DialogResult.Yes)
                    {
                        Common.ShowToolTip(CS_HashCode, btnFIBLocation);

                        lTT = 1;
                    }
                    else if (dr == DialogResult.No)
                    {
                        lTT = 2;
                    }
                    else if (dr == DialogResult.Cancel)
                    {
                        lTT = 3;
                    }
                    
                }
				else
					CS_HashCode = @"C:\LocalBackup";

				// The loop browses only while lTT is 0 or 2. An empty browse result returns. The
				// chosen folder is rejected if it equals the Temp folder on the ClientDB drive
				// (the first three characters of ClientDB, such as C:\), its Cache folder, the
				// program's folder or ClientDB itself. All these comparisons are exact string
				// matches.
				while(true)
				{
					if (lTT != 1 && lTT != 3)
					{
						CS_HashCode = Common.BrowseFolderDialog("Select Image Backup Location");

                        string strTmp = Common.AppendBS(Global.ClientDB.Substring(0, 3) + "Temp");
                        string strCache = strTmp + "Cache";

                        string AppPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);

                        if (CS_HashCode == "")
							return;
						else if ((CS_HashCode == strCache) || (CS_HashCode == strTmp) || (CS_HashCode == AppPath) || (CS_HashCode == Global.ClientDB))
						{
							if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                                MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG40", "Please select a valid path"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            else
                                MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG40", "Please select a valid path"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            return;
						}
						// The folder may not be the same as the local mirror path or the cloud
						// services path. Either match shows a message and returns without storing
						// anything.
						if (CS_HashCode == Global.LocalMirrorPath)
						{
							if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                                MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG43", "Path already set for Local Mirror"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            else
                                MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG43", "Path already set for Local Mirror"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            return;
                        }
						if (CS_HashCode == Global.CloudServicesPath)
						{
							if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                                MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG44", "Path already set for Cloud Backup"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            else
                                MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG44", "Path already set for Cloud Backup"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                            return;
                        }

						// With no earlier path (lTT 0), the browsed folder needs a Yes to be
						// confirmed, and No loops back to the browser. After the user chose to
						// change a stored path (lTT 2), the browsed folder is accepted without a
						// second question.
						if (lTT == 0)
						{
							string mMD = "";
							string mTC = "";
							if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
							{
								mMD = Common.Chr(32).ToString() + "." + Common.Chr(32).ToString() + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change.") + Common.Chr(32).ToString();
                                mTC = objINI.IniReadValue("Schedule", "strMSG45", "Full Image Backup");
                            }
							else
							{
								mMD = Common.Chr(32).ToString() + "." + Common.Chr(32).ToString() + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change.") + Common.Chr(32).ToString();
                                mTC = objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk");
                            }
							
							DialogResult ba = MessageBox.Show(ttt_Title + CS_HashCode + mMD, mTC, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
							if (ba == DialogResult.Yes)
							{
								lTT = 1;
							}
							else if (ba == DialogResult.No)
							{
								continue;
							}
						}
						else
							lTT = 1;
					}
					break;
				}
				
				// A confirmed folder turns Copy-to-Disk on and server upload off and disables it.
				// The folder is saved both in Global.C2DPath and under C2DPath in the remote
				// backup settings registry key. Cancel unticks local and re-enables the local and
				// mapped-drive boxes.
				if (lTT == 1)
				{
					Global.bCopy2Disk = true;
					Global.C2DPath = CS_HashCode;
					chkServer.Checked = false;
					chkServer.Enabled = false;

					Common.ShowToolTip(CS_HashCode, btnFIBLocation);
					rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "C2DPath", CS_HashCode);
				}
                else if (lTT == 3)
                {
                    chkLocal.Checked = false;
                    chkLocal.Enabled = true;
                    chkMapDrive.Enabled = true;
                }
            }
		}

		/// <summary>
		/// The only effect is to make the task button visible.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			btnTask.Visible = true;
		}

		/// <summary>
		/// Outside form loading, a click marks the form dirty and calls EditForm. The task schedule
		/// is reloaded either way.
		/// </summary>
		private void btnTask_Click(object sender, EventArgs e)
		{
			if (!bLoading)
			{
				
				Global.IsDirty = true;
				EditForm();
			}
			loadTaskSchedule(false);
		}

        /// <summary>
        /// bFlag starts false and is only set after the prompt, so the warning depends only on the
        /// two check boxes. For a set other than full image, unticking server while Copy-to-Disk is
        /// off asks for confirmation: Yes leaves server off, and No ticks it again. For the
        /// full-image set, the same chunking prompt as in Apply follows.
        /// </summary>
        private void chkServer_Click(object sender, EventArgs e)
		{
            try
            {

                bool bFlag = false;
                string sMessage = "";

                if (cmbBackupSet.Text.ToLower() != BMR.BackupSetNameBMR.ToLower())
                {
                    if (!chkServer.Checked && !chkC2D.Checked && !bFlag)
                    {
                        sMessage = objINI.IniReadValue("Schedule", "strMSG12", " * * Warning * * ") + System.Environment.NewLine + System.Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG13", "By disabling SERVER backup you are no longer transmitting a copy of data ") + " " + objINI.IniReadValue("Schedule", "strMSG14", "to your Backup Service Provider. This serverely limits their ability to provide you ") + " " + objINI.IniReadValue("Schedule", "strMSG15", "recovery services in the event of a local storage failure.") + System.Environment.NewLine + System.Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG16", "(YES) to Disable Server,") + System.Environment.NewLine + System.Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG17", "(NO) to Keep Enabled");

                        DialogResult response = MessageBox.Show(sMessage, objINI.IniReadValue("Schedule", "strMSG18", "Server Backup"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                        if (response == DialogResult.Yes)
                        {
                            bFlag = true;
                        }
                        else if (response == DialogResult.No)
                        {
                            bFlag = true;
                            chkServer.Checked = true;
                        }
                    }
                }

                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {
                    if (!cbSplit.Checked && chkServer.Checked)
                    {
                        Logs.WriteLog("chkServer()..", 0, 0);
                        DialogResult result = MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"), objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (result == DialogResult.OK)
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

                // The purge combo and its label are shown bold when the combo is enabled and
                // normal when it is not. Exceptions in this handler are ignored.
                if (cmbpurge.Enabled)
                {
                    cmbpurge.Font = colors.FONT_LABEL_SCH_BOLD;
                    lblPurge.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbpurge.Font = colors.FONT_LABEL_NORMAL;
                    lblPurge.Font = colors.FONT_LABEL_NORMAL;
                }
            }
				catch (Exception exc)
			{
			}
		}
		/// <summary>
		/// This click only refreshes the bold or normal font of the purge controls, like the end of
		/// the server handler, and ignores exceptions.
		/// </summary>
		private void chkLocal_Click(System.Object sender, EventArgs e)
		{
            try
            {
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
            catch (Exception exc)
            {
            }
        }
    }
}
