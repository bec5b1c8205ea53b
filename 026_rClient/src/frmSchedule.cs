/*
 * Handles the schedule settings form's Apply button and the change and click events of its
 * destination, quota and task-scheduler controls. Most change handlers set Global.IsDirty and call
 * EditForm unless bLoading is set. btnApply_Click saves the backup set and builds the Windows task
 * only while that flag is set, but SaveSchedule runs on every Apply that passes validation. The
 * Apply handler checks its inputs in a fixed order and returns at the first failure, then saves
 * and runs SchWrap.exe for task updates or suspension. After a successful save the button becomes
 * Close, so the next click takes the hide path. The Server and Local check handlers keep the purge
 * combo's selection and enabled state in step with the checked destinations.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using static Delimon.Win32.IO.File;
using Delimon.Win32.IO;
using System.Data.Common;
using System.Security.Cryptography;
using System.Data.Sql;
using Microsoft.Win32.TaskScheduler;
using System.Runtime.CompilerServices;
using valbeZa;

namespace rClient
{
	public partial class frmSchedule: System.Windows.Forms.Form
	{
		/// <summary>
		/// Runs in two modes chosen by lblApply.Text: "Close" hides the form, and any other text
		/// validates and saves. Each failed check shows a message and returns. The form stays in
		/// save mode, so the user can correct the value and press Apply again.
		/// </summary>
		private void btnApply_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			bool loadFalseCheck= false;
			string arBackupDays="";
			string arWeekWeekDays="";
			string arDisabledDays="";
			// dt and tmptime get their real values from dtpDate and cmbStartTime only on the
			// task-scheduler path below; until then they hold the current time.
			DateTime dt=DateTime.Now;
			string tmptime=DateTime.Now.ToShortTimeString();
			string s="";
			string warning="";
			
			//SKIP & EXIT IF FORM NEEDS TO BE CLOSED
			if (lblApply.Text == "Close")
			{
				// Close mode: newsetid is cleared and bfrm_NewBackupSet raised before the form is
				// hidden and detached from its parent.
				Global.newsetid=0;
				Global.bfrm_NewBackupSet=true;
				this.Hide();
				this.Parent=null;
				loadFalseCheck=true;
			}
			else
			{
				//  SAVING SETTINGS PROCEDURE
				
				
				
				try
				{
					// Once-only schedules compare only the date part. Any time today passes, and
					// any date before today is refused.
					if (rbOnceOnly.Checked)
					{
						if (dtpDate.Value.Date < DateTime.Now.Date)
						{
							string msaDtValDt =objINI.IniReadValue("Schedule", "strMSG49", "Date should be greater than or equal to current date.");
							MessageBox.Show(msaDtValDt,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							dtpDate.Focus();
							return;
							
						}
					}
				}
				catch (Exception exp)
				{
					
				}
				
				// Convert.ToInt64 throws on non-numeric or out-of-range text. The exception lands
				// in the catch below, which shows the numeric-value message and returns without
				// saving.
				try
				{
					if (cbSplit.Checked)
					{
						if (txtChunkThreshold.Text.Trim()=="")
						{
							string msaChnkThre =objINI.IniReadValue("Schedule", "strMSGValChunkThreshold1", "Threshold Size should not be blank!");
							MessageBox.Show(msaChnkThre,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							return;
						}
						if (txtChkSize.Text.Trim()=="")
						{
							string msaChnkSze =objINI.IniReadValue("Schedule", "strMSGValChunkSize1", "Chunk Size should not be blank!");
							MessageBox.Show(msaChnkSze,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							return;
						}
						// The blank checks run before these conversions, so an empty box gets its
						// own message instead of the generic numeric one from the catch.
						if (!(Convert.ToInt64(txtChunkThreshold.Text.Trim())>0L))
						{
							string msaChnkThreVal =objINI.IniReadValue("Schedule", "strMSGValChunkThreshold2", "Threshold Size should be greater than zero!");
							MessageBox.Show(msaChnkThreVal,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							return;
						}
						if (!(Convert.ToInt64(txtChkSize.Text.Trim())>0L))
						{
							string msaChnkSizeVal =objINI.IniReadValue("Schedule", "strMSGValChunkSize2", "Chunk Size should be greater than zero!");
							MessageBox.Show(msaChnkSizeVal,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							return;
						}
						// Threshold must be strictly larger than chunk size: 100 and 50 pass,
						// while 50 and 50 fail.
						if (!(Convert.ToInt64(txtChunkThreshold.Text.Trim())> Convert.ToInt64(txtChkSize.Text.Trim())))
						{
							string msaChkThreSzeVal =objINI.IniReadValue("Schedule", "strMSGValChunkThresholdSize1", "Threshold Size should be greater than to Chunk Size!");
							MessageBox.Show(msaChkThreSzeVal,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							dtpDate.Focus();
							return;
						}
					}
					// For BMR
					// Make chunk update only for BMR.
					if (cmbBackupSet.Text.ToLower()==BMR.BackupSetNameBMR.ToLower())
					{
						// For the BMR set, server transfer needs split turned on. OK turns split
						// on and Cancel turns server off. Both answers end the click without
						// saving, so Apply must be pressed again.
						if (!cbSplit.Checked && chkServer.Checked == true)
						{
							DialogResult msgboxresult = MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"),objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
							
							if (msgboxresult == DialogResult.OK)
							{
								cbSplit.Checked = true;
							}
							else
							{
								chkServer.Checked = false;
							}
							return;
						}
					}
					// For BMR
				}
				catch (Exception exp)
				{
					MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG5", "Incorrect value entered. Value should be Numeric and within the range."),objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
					
				}
				
				//Storing the values of the settings where the setting is dirty
				if (Global.IsDirty==true)
				{
					// Backup type codes handed to SaveSet: 1 incremental, 2 differential, 3 full,
					// 4 draterel. No selection falls back to 1.
					if (rbIncremental.Checked == true)
					{
						i_BUType=1;
					}
					else if (rbDifferential.Checked == true)
					{
						i_BUType=2;
					}
					else if (rbFull.Checked == true)
					{
						i_BUType=3;
					}
					else if (rbDrateRel.Checked == true)
					{
						i_BUType=4;
					}
					else
					{
						i_BUType=1;
					}
					// SaveSet receives the set id and the type code, then UpdateSet writes the set
					// under its trimmed name. Both calls run before the purge and K L checks
					// below, so a later return does not undo them.
					DBModule.SaveSet(mCurrSetID, i_BUType, true);
					UpdateSet(mCurrSetID, SetName(mCurrSetID).Trim());
					bool blnCheckPurgeSetValidity;
					int days;
					int kls;
					try
					{
						// Blank purge days are refused only when purging by age is checked. K L
						// versioning is required whether or not its checkbox is ticked.
						if (chkPurgeFilesolderthan.Checked && string.IsNullOrEmpty(txtPurgeDays.Text.Trim()))
						{
							string msaPurge =objINI.IniReadValue("Schedule", "MsgPurgeDays", "Purge Days should not be blank!");
							MessageBox.Show(msaPurge,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							txtPurgeDays.Focus();
							return;
						}
						if (string.IsNullOrEmpty(txtKLVersioning.Text.Trim()))
						{
							string msaKlversioning ="K L " +objINI.IniReadValue("Schedule", "MsgKLVersioning", "Versioning should not be blank!");
							MessageBox.Show(msaKlversioning,objINI.IniReadValue("Schedule", "strMSG29", "Schedule"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
							txtKLVersioning.Focus();
							return;
						}
					}
					catch (Exception exp)
					{
						// Anything thrown by these checks is only logged, and saving goes on.
						Logs.WriteLog("Excp(btnApply_Click) => " + exp.Message, 0,0);
					}
					
					blnCheckPurgeSetValidity = false;
					days = 0;
					kls = 0;
					// Purge days must not be smaller than kls; when purging by age is off, the
					// number of sets to keep is used instead. Example: kls 5 with purge days 3
					// sets blnCheckPurgeSetValidity and stops the save, while 5 and 5 pass. Text
					// that fails Convert.ToInt16, including values above 32767, leaves its
					// variable at 0.
					if (chkKLVofFilesOnline.Checked)
					{
						try
						{
							kls = Convert.ToInt16(txtKLVersioning.Text.Trim());
						}
						catch
						{
						}
						if (chkPurgeFilesolderthan.Checked)
						{
							try
							{
								days = Convert.ToInt16(txtPurgeDays.Text.Trim());
							}
							catch
							{
							}
							if (days < kls)
								blnCheckPurgeSetValidity = true;
						}
						else
						{
							// A sets-to-keep value of Unlimited skips the comparison, so no K L
							// limit applies.
							if (txtNoOfBackupSetstoKeepOnline.Text != "Unlimited")
							{
								try
								{
									days = Convert.ToInt16(txtNoOfBackupSetstoKeepOnline.Text.Trim());
								}
								catch
								{
								}
								if (days < kls)
									blnCheckPurgeSetValidity = true;
							}
						}
					}
					if (blnCheckPurgeSetValidity)
					{
						string msaPrgSets =objINI.IniReadValue("Schedule", "strMSG48", "Purge Days/Sets value should always be greater than K L Versioning");
						MessageBox.Show(msaPrgSets,objINI.IniReadValue("Schedule", "strCaption", "KLVersioning"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return;
					}
					
					
					if (chkUseWindowsTaskScheduler.Checked)
					{
						// Credentials from the task-scheduler options form are taken only when no
						// WindowsUser has been set yet.
						if (WindowsUser == "")
						{
							WindowsUser = objTaskSch.txtUserName.Text;
							WindowsPass = objTaskSch.txtPassword.Text;
						}
						// Credentials are checked only when OverrideValidUser is "false" and both
						// user and password are filled in. Otherwise the task is built with
						// whatever credentials are present.
						if (Global.OverrideValidUser.ToLower() == "false")
						{
							//fix for: "A value must be passed for the Password paameter" in frmSchedule.cs code
							if ((WindowsUser != "") && (WindowsPass != ""))
							{
								if (WindowsUser.IndexOf("\\", 0) + 1 > 0)
								{
									MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG1", "INFO - Unable to check credentials on domain controller. Please verify job registered properly in Task Scheduler."),objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
								}
								else
								{
									// A failed credential check returns before any flag strings
									// are built or any task is created.
									if (IsValidateCredentials(WindowsUser, WindowsPass, ""))
									{}
									else
									{
										//'Job cannot be created due to invalid username and password
										MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG3", "ERROR - Cannot validate credentials or insufficient permission to create/update job in Task Scheduler."),objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
										return;
									}
								}
							}
						}
						
						
						//Don't create repeat job while creating windows schedule if there is already a schedule set
						arBackupDays="000000";
						// arBackupDays has one position per frequency option: daily, weekly,
						// monthly, once, on demand and net ready. arWeekWeekDays has one position
						// per week choice, every and first to fifth. arDisabledDays has one
						// position per weekday, starting at Sunday. Switch is called for each
						// position with true when its control is unchecked.
						arWeekWeekDays="000000";
						arDisabledDays="0000000";
						//Backup Days
						if (rbDaily.Checked == true)
							arBackupDays=Switch(arBackupDays, 0, false);
						else
							arBackupDays=Switch(arBackupDays, 0, true);
						if (rbWeekly.Checked == true)
							arBackupDays=Switch(arBackupDays, 1, false);
						else
							arBackupDays=Switch(arBackupDays, 1, true);
						if (rbMonthly.Checked == true)
							arBackupDays=Switch(arBackupDays, 2, false);
						else
							arBackupDays=Switch(arBackupDays, 2, true);
						if (rbOnceOnly.Checked == true)
							arBackupDays=Switch(arBackupDays, 3, false);
						else
							arBackupDays=Switch(arBackupDays, 3, true);
						if (rbOndemand.Checked == true)
							arBackupDays=Switch(arBackupDays, 4, false);
						else
							arBackupDays=Switch(arBackupDays, 4, true);
						if (rbNetReady.Checked == true)
							arBackupDays=Switch(arBackupDays, 5, false);
						else
							arBackupDays=Switch(arBackupDays, 5, true);
						
						
						//week weeks The First Second Third Fourth Fifth
						if (chkEvery.Checked == true)
							arWeekWeekDays=Switch(arWeekWeekDays, 0, false);
						else
							arWeekWeekDays=Switch(arWeekWeekDays, 0, true);
						if (ChkFirst.Checked == true)
							arWeekWeekDays=Switch(arWeekWeekDays, 1, false);
						else
							arWeekWeekDays=Switch(arWeekWeekDays, 1, true);
						if (chkSecond.Checked == true)
							arWeekWeekDays=Switch(arWeekWeekDays, 2, false);
						else
							arWeekWeekDays=Switch(arWeekWeekDays, 2, true);
						if (chkThird.Checked == true)
							arWeekWeekDays=Switch(arWeekWeekDays, 3, false);
						else
							arWeekWeekDays=Switch(arWeekWeekDays, 3, true);
						if (chkFourth.Checked == true)
							arWeekWeekDays=Switch(arWeekWeekDays, 4, false);
						else
							arWeekWeekDays=Switch(arWeekWeekDays, 4, true);
						if (chkFifth.Checked == true)
							arWeekWeekDays=Switch(arWeekWeekDays, 5, false);
						else
							arWeekWeekDays=Switch(arWeekWeekDays, 5, true);
						//Monthly day
						if (chkSunday.Checked == true)
							arDisabledDays=Switch(arDisabledDays, 0, false);
						else
							arDisabledDays=Switch(arDisabledDays, 0, true);
						if (chkMonday.Checked == true)
							arDisabledDays=Switch(arDisabledDays, 1, false);
						else
							arDisabledDays=Switch(arDisabledDays, 1, true);
						if (chkTuesday.Checked == true)
							arDisabledDays=Switch(arDisabledDays, 2, false);
						else
							arDisabledDays=Switch(arDisabledDays, 2, true);
						if (chkWednesday.Checked == true)
							arDisabledDays=Switch(arDisabledDays, 3, false);
						else
							arDisabledDays=Switch(arDisabledDays, 3, true);
						if (chkThursday.Checked == true)
							arDisabledDays=Switch(arDisabledDays, 4, false);
						else
							arDisabledDays=Switch(arDisabledDays, 4, true);
						if (chkFriday.Checked == true)
							arDisabledDays=Switch(arDisabledDays, 5, false);
						else
							arDisabledDays=Switch(arDisabledDays, 5, true);
						if (chkSaturday.Checked == true)
							arDisabledDays=Switch(arDisabledDays, 6, false);
						else
							arDisabledDays=Switch(arDisabledDays, 6, true);
						
						dt=dtpDate.Value;
						
						// The start time is normalised to 12-hour form with AM/PM, so "14:30" in
						// the combo becomes "02:30 PM". The loop below turns it back into "HH:mm"
						// to find the matching combo item.
						tmptime=new DateTime(Convert.ToDateTime(cmbStartTime.Text).Ticks).ToString("hh:mm tt");
						
						string strLoginName="";
						// Both names are empty here, so the two overrides below leave WindowsUser
						// and WindowsPass unchanged.
						string strLoginPwd="";
						
						//If While creating taskScheduler need another windows user to And can Not reset later And it Not override, You have To write the variable here
						if (!string.IsNullOrEmpty(strLoginName))
							WindowsUser=strLoginName;
						if (!string.IsNullOrEmpty(strLoginPwd))
							WindowsPass=strLoginPwd;
						// A true result means a scheduling clash. Apply is disabled and the
						// start-time label is coloured as an error until a new time is chosen.
						if (CheckTaskSchedulerSet(mCurrSetID, dt, tmptime, WindowsUser, WindowsPass, arBackupDays, arWeekWeekDays, arDisabledDays) == true)
						{
							btnApply.Enabled=false;
							lblTip.Visible=true;
							lblStartTime.ForeColor=colors.COLOR_MANDATORY_ERROR;
							
							warning="There is another job scheduled at the same time, under different account. Would you like to postpones this one by 15 minutes ?";
							
							
							// No is the default button. Either answer ends the click without
							// creating the task or saving the schedule.
							DialogResult msgboxresult = MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG4", warning),objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
							if (msgboxresult == System.Windows.Forms.DialogResult.Yes)
							{
								for (int intItemSupplyLoop=0; intItemSupplyLoop<cmbStartTime.Items.Count; intItemSupplyLoop++)
								{
									if (cmbStartTime.Items[intItemSupplyLoop].ToString()==Convert.ToDateTime(tmptime).ToString("HH:mm"))
									{
										// A match at index 0 wraps to the last item. For any other
										// match inside the list the earlier item is selected, so a
										// match at index 10 selects index 9.
										if (intItemSupplyLoop == 0)
										{
											cmbStartTime.SelectedIndex=cmbStartTime.Items.Count - 1;
										}
										else
										{
											if (intItemSupplyLoop + 1 > cmbStartTime.Items.Count)
												cmbStartTime.SelectedIndex=intItemSupplyLoop + 1;
											else
												cmbStartTime.SelectedIndex=intItemSupplyLoop - 1;
										}
										
										//Enable the save button now
										btnApply.Enabled=true;
										// Moving the time puts the form back to its normal state,
										// so the user can press Apply again with the new time.
										lblStartTime.ForeColor=colors.COLOR_MANDATORY_NORMAL;
										//Make those pale fields editable again
										lblTip.Visible=false;
										break;
									}
								}
								//don't go any further.
								return;
							}
							
							return;
						}
						else
						{
							//'Enable the save button now
							btnApply.Enabled=true;
							//Make those pale fields editable again
							lblTip.Visible=false;
						}
						//'Create Windows Task for backup
						CreateWindowsTask(SetName(mCurrSetID), WindowsUser, WindowsPass, Flags, intTaskStatus, true);
					}
					// IsDirty is cleared only after the set save and task creation have run. Any
					// return above leaves the changes pending for the next Apply.
					Global.IsDirty=false;
				}
				if (lblApply.Text != "Close")
				{
					// SaveSchedule and Cloud_Activated run on every Apply that passes validation,
					// whether or not the form was dirty.
					SaveSchedule();
					
					Cloud_Activated();
					
					if (chkUseWindowsTaskScheduler.Checked)
					{
						// A task configuration change runs SchWrap.exe from the ClientDB folder in
						// U mode. An empty user or password is sent as P, and each double quote is
						// replaced by the literal text chr$(34) so the quoted arguments stay
						// intact.
						if (Global.TaskConfigChange == true)
						{
							//error fix: "The value of Password is NULL" when windows user is not defined (ex:update backup schedule dates)
							string strLoginName="";
							string strLoginPwd="";
							
							if (!string.IsNullOrEmpty(strLoginName))
								WindowsUser=strLoginName;
							if (!string.IsNullOrEmpty(strLoginPwd))
								WindowsPass=strLoginPwd;
							string exe_acl="";
							exe_acl=Common.AppendBS(Global.ClientDB) + "SchWrap.exe";
							if (WindowsUser == "")
							{
								s="P";
							}
							else
							{
								s=WindowsUser;
							}
							s=s.Replace("\"", "chr$(34)");
							if (WindowsPass == "")
							{
								warning="P";
							}
							else
							{
								warning=WindowsPass;
							}
							// warning is reused here to hold the password argument.
							warning=warning.Replace("\"", "chr$(34)");
							// A missing SchWrap.exe is only logged, and the save still completes.
							if (!System.IO.File.Exists(exe_acl))
							{
								Logs.WriteLog("Cannot Run " + Common.AppendBS(Global.ClientDB) + "SchWrap.exe", 0,0);
							}
							else
							{
								// For a set named Docs with no stored credentials the arguments
								// are: "/s" "rb-Docs" "P" "P" "U".
								string param_acl=" \"/s\" \"rb-" + SetName(mCurrSetID) + "\" \"" + s + "\" \"" + warning + "\" \"U\"";
								Common.RunExternalExe(exe_acl, param_acl, "Hidden");
							}
						}
					
						// gSuspended is compared as the text "True". A suspended set has its task
						// deleted by name, then SchWrap.exe runs in D mode, for example with "/s"
						// "rb-Docs" "S" "S" "D".
						if (gSuspended == "True")
						{
							
							deleteTask("rb-" + SetName(mCurrSetID));
							
							string exe_acl="";
							exe_acl=Common.AppendBS(Global.ClientDB) + "SchWrap.exe";
							if (!System.IO.File.Exists(exe_acl))
							{
								Logs.WriteLog("Cannot Run " + Common.AppendBS(Global.ClientDB) + "SchWrap.exe", 0,0);
							}
							else
							{
								string param_acl=" \"/s\" \"rb-" + SetName(mCurrSetID) + "\" \"S\" \"S\" \"D\"";
								Common.RunExternalExe(exe_acl, param_acl, "Hidden");
							}
						}
					}
					
					// Apply switches to Close mode, so the next click takes the hide path at the
					// top of this method.
					btnApply.Text=objINI.IniReadValue("Schedule", "btnClose", "C&lose");
					lblApply.Text="Close";
					btnCancel.Enabled=true;
				}
				Global.newsetid=0;
			}
		}
		private void txtSesionQuotaNuberofBackupsetstokeepOnline_ValueChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			// A spinner value of zero is shown as Unlimited in the linked text box. btnApply_Click
			// skips the sets-to-keep comparison for that text.
			if (txtSesionQuotaNuberofBackupsetstokeepOnline.Value == Convert.ToDecimal(0))
				txtNoOfBackupSetstoKeepOnline.Text="Unlimited";
			else
				txtNoOfBackupSetstoKeepOnline.Text=txtSesionQuotaNuberofBackupsetstokeepOnline.Value.ToString();
		}
		/// <summary>
		/// KeyPress fires before the key's character reaches the box, so the test looks at the text
		/// already typed. Non-numeric text other than Unlimited swallows the key, shows a warning
		/// and clears the box.
		/// </summary>
		private void txtNoOfBackupSetstoKeepOnline_KeyPress(System.Object eventSender, System.Windows.Forms.KeyPressEventArgs eventArgs)
		{
			if (txtNoOfBackupSetstoKeepOnline.Text != "Unlimited" && Common.IsNumeric(txtNoOfBackupSetstoKeepOnline.Text) != true)
			{
				eventArgs.Handled = true;
				MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG5", "Incorrect value entered. Value should be Numeric and within the range."),objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				txtNoOfBackupSetstoKeepOnline.Text="";
				return;
			}
			else if (txtNoOfBackupSetstoKeepOnline.Text != "Unlimited")
			{
				// Numeric text outside 0 to 32765 only shows a warning; the key is still accepted.
				if ((Convert.ToDouble(txtNoOfBackupSetstoKeepOnline.Text) < Convert.ToDouble("0")) || Convert.ToDouble(txtNoOfBackupSetstoKeepOnline.Text) > Convert.ToDouble("32765"))
				{
					MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG5", "Incorrect value entered. Value should be Numeric and within the range."),objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
		}
		
		private void txtNoOfBackupSetstoKeepOnline_KeyDown(System.Object eventSender, System.Windows.Forms.KeyEventArgs eventArgs)
		{
			//typed data will be allowed only digits
			if (txtNoOfBackupSetstoKeepOnline.Text != "Unlimited" && Common.IsNumeric(txtNoOfBackupSetstoKeepOnline.Text) != true)
			{
				eventArgs.Handled = true;
			}
		}
		/// <summary>
		/// A roll-forward threshold of zero is displayed as Unlimited.
		/// </summary>
		private void txtRollFwdThreshold_ValueChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (txtRollFwdThreshold.Value == Convert.ToDecimal(0))
				txtRollFwd.Text="Unlimited";
			else
				txtRollFwd.Text=txtRollFwdThreshold.Value.ToString();
		}
		/// <summary>
		/// Unlike the two spinner handlers above, this one marks the form dirty.
		/// </summary>
		private void txtSesionQuota_ValueChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			
			//0 means unlimited
			if (!bLoading)
			{
				Global.IsDirty=true;
				EditForm();
			}
			// Tag keeps the value apart from the display text. A value of 500 shows "500 Mb" with
			// the decimal 500 in Tag, and 0 shows Unlimited with the string Unlimited in Tag.
			if (txtSesionQuota.Value == Convert.ToDecimal(0))
			{
				txtSessionQuota.Text="Unlimited";
				txtSessionQuota.Tag="Unlimited";
			}
			else
			{
				txtSessionQuota.Text=txtSesionQuota.Value.ToString() + " Mb";
				txtSessionQuota.Tag=txtSesionQuota.Value;
			}
		}
		private void chkBackupandShutDown_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			// Changes made while bLoading is set neither mark the form dirty nor call EditForm.
			if (!bLoading)
			{
				Global.IsDirty=true;
				EditForm();
			}
		}
		
		private void chkBackupandLogoff_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (!bLoading)
			{
				Global.IsDirty=true;
				EditForm();
			}
		}
		
		/// <summary>
		/// The startup-set notice appears only for a user change on a set whose newsetid is
		/// positive and equals SchedulestartupsetID. The tooltip is shown only when
		/// Global.bshowtooltip is set. loadTaskSchedule runs even while loading.
		/// </summary>
		private void chkUseWindowsTaskScheduler_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (this.chkUseWindowsTaskScheduler.Checked == true)
			{
				if (!bLoading)
				{
					if ((Global.newsetid > 0) && (Global.newsetid == Global.SchedulestartupsetID))
					{
						string bmrtip=objINI.IniReadValue("Schedule", "strMSG53", "This backup set is set to use Windows Task Scheduler to trigger the scheduled backups.");
						MessageBox.Show(bmrtip,Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						if (Global.bshowtooltip) Common.ShowToolTip(bmrtip, rbDrateRel);
					}
				}
				
				if (!bLoading)
				{
					Global.IsDirty=true;
					EditForm();
				}
				loadTaskSchedule(true);
				btnOptions.Visible=true;
			}
			else
			{
				btnOptions.Visible=false;
				if (!bLoading)
				{
					Global.IsDirty=true;
					EditForm();
				}
			}
		}
		
		private void chkServer_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (!bLoading)
			{
				Global.IsDirty=true;
				EditForm();
			}
			// The purge combo follows the destinations. Server only selects index 0. Local or
			// Cloud without server selects index 1. Nothing checked selects index 0. Each of these
			// locks the combo; server together with Local or Cloud leaves it free for the user.
			if (chkServer.Checked == true && chkLocal.Checked == false && chkCloud.Checked == false)
			{
				cmbpurge.SelectedIndex=0;
				cmbpurge.Enabled=false;
			}
			else if (chkServer.Checked == false && (chkLocal.Checked == true || chkCloud.Checked == true))
			{
				cmbpurge.SelectedIndex=1;
				cmbpurge.Enabled=false;
			}
			else if (chkServer.Checked == false && chkLocal.Checked == false && chkCloud.Checked == false)
			{
				cmbpurge.SelectedIndex=0;
				cmbpurge.Enabled=false;
			}
			else
				cmbpurge.Enabled=true;
			// When the combo is enabled, it and its label get FONT_LABEL; otherwise both get
			// FONT_LABEL_NORMAL.
			if (cmbpurge.Enabled == true)
			{
				cmbpurge.Font=colors.FONT_LABEL;
				lblPurge.Font=colors.FONT_LABEL;
			}
			else
			{
				cmbpurge.Font=colors.FONT_LABEL_NORMAL;
				lblPurge.Font=colors.FONT_LABEL_NORMAL;
			}
		}
		
		private void chkServer_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			bool loadFalseCheck= false;
			string warning="";
			if (cmbBackupSet.Text.ToLower() != BMR.BackupSetNameBMR.ToLower())
			{
				// For non-BMR sets, turning server off while Copy to Disk is off asks for
				// confirmation, with No as the default. No sets chkServer back on, which raises
				// CheckedChanged and recomputes the purge combo.
				if (chkServer.Checked == false && chkC2D.Checked == false && loadFalseCheck == false)
				{
					//Prevent Logical Backup Sets from being created without both Server and Local settings enabled.
					warning=objINI.IniReadValue("Schedule", "strMSG12", " * * Warning * * ") + Environment.NewLine + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG13", "By disabling SERVER backup you are no longer transmitting a copy of data ") + " "  + objINI.IniReadValue("Schedule", "strMSG14", "to your Backup Service Provider. This serverely limits their ability to provide you ") + " " + objINI.IniReadValue("Schedule", "strMSG15", "recovery services in the event of a local storage failure.") + Environment.NewLine + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG16", "(YES) to Disable Server,") + Environment.NewLine + Environment.NewLine + objINI.IniReadValue("Schedule", "strMSG17", "(NO) to Keep Enabled");
					DialogResult msgboxresult = MessageBox.Show(warning,objINI.IniReadValue("Schedule", "strMSG18", "Server Backup"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (msgboxresult == System.Windows.Forms.DialogResult.Yes)
					{
						loadFalseCheck=true;
					}
					else if (msgboxresult == System.Windows.Forms.DialogResult.No)
					{
						loadFalseCheck=true;
						//always have SERVER CONNECTION enabled.
						chkServer.Checked=true;
					}
				}
			}
			if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
			{
				// BMR sets get the same split prompt as btnApply_Click: OK turns split on, and
				// Cancel turns server off again.
				if (!cbSplit.Checked && chkServer.Checked == true)
				{
					DialogResult msgboxresult = MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"),objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					
					if (msgboxresult == DialogResult.OK)
					{
						cbSplit.Checked = true;
					}
					else
					{
						chkServer.Checked = false;
					}
				}
			}
			// The fonts are refreshed here because the check changes above can alter the combo's
			// enabled state through CheckedChanged.
			if (cmbpurge.Enabled == true)
			{
				cmbpurge.Font=colors.FONT_LABEL;
				lblPurge.Font=colors.FONT_LABEL;
			}
			else
			{
				cmbpurge.Font=colors.FONT_LABEL_NORMAL;
				lblPurge.Font=colors.FONT_LABEL_NORMAL;
			}
		}
		
		private void chkLocal_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (!bLoading)
			{
				Global.IsDirty=true;
				EditForm();
			}
			if (chkServer.Checked == true && chkLocal.Checked == false && chkCloud.Checked == false)
			{
				cmbpurge.SelectedIndex=0;
				cmbpurge.Enabled=false;
			}
			else if (chkServer.Checked == false && (chkLocal.Checked == true || chkCloud.Checked == true))
			{
				cmbpurge.SelectedIndex=1;
				cmbpurge.Enabled=false;
			}
			else if (chkServer.Checked == false && chkLocal.Checked == false && chkCloud.Checked == false)
			{
				cmbpurge.SelectedIndex=0;
				cmbpurge.Enabled=false;
			}
			else
				cmbpurge.Enabled=true;
			//Set for BMR
			if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
			{
				// For the BMR set, unchecking Local keeps it enabled only when LocalTransfer is on
				// and LocalMirrorPath is set. It also enables the image location button.
				if (chkLocal.Checked == true)
				{
				}
				else
				{
					if (Global.LocalTransfer && Global.LocalMirrorPath != "")
						chkLocal.Enabled=true;
					else
						chkLocal.Enabled=false;
					btnImageBackupLocation.Enabled=true;
				}
			}
			if (cmbpurge.Enabled == true)
			{
				cmbpurge.Font=colors.FONT_LABEL;
				lblPurge.Font=colors.FONT_LABEL;
			}
			else
			{
				cmbpurge.Font=colors.FONT_LABEL_NORMAL;
				lblPurge.Font=colors.FONT_LABEL_NORMAL;
			}
		}
		
		private void chkCloud_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (!bLoading)
			{
				Global.IsDirty=true;
				EditForm();
			}
			//BMR
			if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
			{
				// Checking Cloud shows btnCloud and calls Cloud_Activated. Unchecking hides the
				// button and the six provider pictures.
				if (chkCloud.Checked)
				{
					btnCloud.Visible=true;
					btnCloud.Enabled=true;
					Cloud_Activated();
				}
				else
				{
					btnCloud.Visible=false;
					pbAmazonS3.Visible=false;
					pbGoogleDrive.Visible=false;
					pbOneDrive.Visible=false;
					pbLocalDrive.Visible=false;
					pbWasabi.Visible=false;
					pbDropbox.Visible=false;
				}
			}
			//NON BMR SET
			else if (cmbBackupSet.Text.ToLower() != BMR.BackupSetNameBMR.ToLower())
			{
				if (chkCloud.Checked)
				{
					// In the non-BMR branch, Cloud_Activated runs before btnCloud is shown, and
					// the check is set again afterwards.
					Cloud_Activated();
					btnCloud.Visible=true;
					btnCloud.Enabled=true;
					chkCloud.Checked=true;
				}
				else
				{
					btnCloud.Visible=false;
					pbAmazonS3.Visible=false;
					pbGoogleDrive.Visible=false;
					pbOneDrive.Visible=false;
					pbLocalDrive.Visible=false;
					pbWasabi.Visible=false;
					pbDropbox.Visible=false;
				}
			}
		}
		
		/// <summary>
		/// Acts only when the click leaves Copy to Disk checked. frmgrpname starts at "0" and
		/// becomes "1" on Yes or "2" on No. Copy2DiskRetry takes it by ref and may change it, and
		/// the value left afterwards decides what is stored.
		/// </summary>
		private void chkC2D_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			if (chkC2D.Checked == true)
			{
				string mymsg="";
				string uname="";
				string pword="";
				string frmgrpname="0";
				
				if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
				{
					mymsg=objINI.IniReadValue("Schedule", "strMSG36", "The path you have chosen for the Full Image backup is:") + Common.Chr(32);
				}
				else
				{
					mymsg=objINI.IniReadValue("Schedule", "strMSG37", "The path you have chosen for the Copy-to-Disk backup is:") + Common.Chr(32);
				}
				// When bFlagLoad is set, no dialog is shown and server is only disabled.
				if (bFlagLoad == true)
				{
					if (chkC2D.Checked == true)
						chkServer.Enabled=false;
					
				}
				else
				{
					frmgrpname="0";
					sfolder=Global.C2DPath;
					// An empty C2DPath skips the confirmation and starts from C:\LocalBackup.
					if (sfolder != "")
					{
						MsgBoxCheck frmmsgbox=new MsgBoxCheck();
						DialogResult result=frmmsgbox.Show(DialogResult.OK, objINI.IniReadValue("Schedule", "strMSG47", "Run Once"),mymsg + sfolder + " ." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + "." + Common.Chr(32) + objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"),objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
						// DialogResult.Yes and DialogResult.No print as "Yes" and "No", so the
						// lowercase comparison identifies the button pressed.
						if (result.ToString().ToLower() == "yes")
						{
							//Execute the Browse Copy-to-Disk Folder Procedure
							frmgrpname="1";
							// frmchkc2dval mirrors Global.drCheck as "1" or "0".
							if (Global.drCheck)
								Global.frmchkc2dval="1";
							else
								Global.frmchkc2dval="0";
						}
						else if (result.ToString().ToLower() == "no")
						{
							chkC2D.Checked=false;
							frmgrpname="2";
							Copy2DiskRetry(ref frmgrpname, sfolder, uname, pword);
						}
					}
					else
						sfolder="C:\\LocalBackup";
					// Copy2DiskRetry runs on every path of this branch with the current folder and
					// frmgrpname by reference.
					Copy2DiskRetry(ref frmgrpname, sfolder, uname, pword);
					// Outcome "1" turns Copy to Disk on and Server off and disabled, then stores
					// the folder under C2DPath in REMOTE_BACKUP_SETTINGS. Outcome "2" only stores
					// the folder and updates Global.C2DPath.
					if (frmgrpname == "1")
					{
						Global.bCopy2Disk=true;
						Global.C2DPath=sfolder;
						chkC2D.Checked=true;
						chkServer.Checked=false;
						chkServer.Enabled=false;
						rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "C2DPath", sfolder);
					}
					if (frmgrpname == "2")
					{
						rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "C2DPath", sfolder);
						Global.C2DPath=sfolder;
					}
				}
			}
		}
		
		private void chkC2D_CheckedChanged(System.Object eventSender, System.EventArgs eventArgs)
		{
			
			if (!bLoading)
			{
				Global.IsDirty=true;
				EditForm();
			}
			//BMR
			if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
			{
				// Copy to Disk and Server exclude each other. Unchecking clears Global.bCopy2Disk
				// and re-enables Server, while checking disables it. Server's font follows its
				// enabled state, and BMR and other sets are handled the same way.
				if (chkC2D.Checked == false)
				{
					Global.bCopy2Disk=false;
					chkServer.Enabled=true;
					if (chkServer.Enabled == true)
						chkServer.Font=colors.FONT_LABEL;
					else
						chkServer.Font=colors.FONT_LABEL_NORMAL;
				}
				else
				{
					chkServer.Enabled=false;
					if (chkServer.Enabled==true)
						chkServer.Font=colors.FONT_LABEL;
					else
						chkServer.Font=colors.FONT_LABEL_NORMAL;
				}
			}
			else
			{
				if (chkC2D.Checked == false)
				{
					Global.bCopy2Disk=false;
					chkServer.Enabled=true;
					if (chkServer.Enabled == true)
						chkServer.Font=colors.FONT_LABEL;
					else
						chkServer.Font=colors.FONT_LABEL_NORMAL;
				}
				else
				{
					chkServer.Enabled=false;
					if (chkServer.Enabled == true)
						chkServer.Font=colors.FONT_LABEL;
					else
						chkServer.Font=colors.FONT_LABEL_NORMAL;
				}
			}
		}
	}
}
