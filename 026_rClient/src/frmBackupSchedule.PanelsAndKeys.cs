/*
 * Arranges the backup schedule form's three collapsible sections (schedule, settings,
 * purge/retention) so that expanding one collapses and restacks the others, and restricts what can
 * be typed into its lists and number boxes. Each layout pass first adds up the height of the
 * hidden option panels into the shared iBB_Height, iFIB_Height and iTotal_Height fields, then
 * subtracts that total from every section's y position and from the form and pnlMain heights. The
 * three Paint handlers share the MANUAL_EVENT flag, and each returns at once while it is set.
 * set_ecp_controls applies the same positions without changing which section is open. The rest
 * sets error colours and bold fonts on the day and week checkboxes, shows tooltips, and mirrors
 * the session quota value into a text box.
 */
namespace rClient
{
	using System;
	using System.Drawing;
	using System.Management;
	using System.Security.Cryptography;
	using System.Windows.Forms;
	using Microsoft.VisualBasic;
	using Microsoft.VisualBasic.CompilerServices;
	using Microsoft.VisualBasic.PowerPacks;
	using Delimon.Win32.IO;

	public partial class frmBackupSchedule : Form
	{
		/// <summary>
		/// Lays out the sections when the schedule section paints. If schedule is open, the other
		/// two are closed beneath it. If nothing is open, schedule is reopened, so this handler
		/// never leaves every section closed.
		/// </summary>
		private void ecpSchedule_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				// The early return skips the reset at the end of the method, so the flag keeps
				// whatever value it had.
				if (MANUAL_EVENT)
					return;
				MANUAL_EVENT = true;

				// The offsets are computed again on each call, so a panel hidden or shown
				// elsewhere takes effect on the next paint.
				iBB_Height = 0;
				iFIB_Height = 0;
				if (!pnlDrateRelOption.Visible)
					iBB_Height = 31;
				if (!pnlFullImageBackupSettings.Visible)
					iFIB_Height = 32;
				// Hidden option panels pull everything up: 31 for the draterel row and 32 for
				// the image settings row. With both hidden the total is 63, so the form becomes
				// 850 x 665 and pnlMain 844 x 634.
				iTotal_Height = iBB_Height + iFIB_Height;

				// With schedule open, its content fills the space up to y 605, and the two closed
				// headers sit 41 px apart at 605 and 646. Example: with only the draterel row
				// hidden, the offset is 31, giving 318, 574 and 615.
				if (ecpSchedule.IsExpanded)
				{
					ecpSettings.IsExpanded = false;
					ecpPurgeRetention.IsExpanded = false;

					ecpSettings.Location = new Point(12, 605 - iTotal_Height);
					ecpPurgeRetention.Location = new Point(12, 646 - iTotal_Height);
					ecpSchedule.Location = new Point(12, 349 - iTotal_Height);
				}
				else
				{
					// The schedule is reopened only when neither other section is open; otherwise
					// the open one keeps its state and its own Paint handler sets its layout.
					if (!(ecpSettings.IsExpanded || ecpPurgeRetention.IsExpanded))
					{
						MANUAL_EVENT = true;

						ecpSettings.IsExpanded = false;
						ecpPurgeRetention.IsExpanded = false;

						ecpSettings.Location = new Point(12, 605 - iTotal_Height);
						ecpPurgeRetention.Location = new Point(12, 646 - iTotal_Height);
						ecpSchedule.Location = new Point(12, 349 - iTotal_Height);

						ecpSchedule.IsExpanded = true;
						ecpSchedule.ButtonSize = ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.None;
						ecpSchedule.UseAnimation = true;
					}
				}

				try
				{
					// A failure to resize is ignored, so the positions set above are kept even if
					// the form size is not updated.
					this.Size = new Size(850, 728 - iTotal_Height);
					pnlMain.Size = new Size(844, 697 - iTotal_Height);
				}
				catch { ;}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(ecpSchedule_Paint()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
			MANUAL_EVENT = false;
		}

		/// <summary>
		/// Lays out the sections when the settings section paints. Opening settings closes both
		/// others and puts the headers at 349, 390 and 648, so settings fills the gap between its
		/// header and purge.
		/// </summary>
		private void ecpSettings_Paint(object sender, PaintEventArgs e)
		{
			bool bUpdate = false;
			try
			{
				if (MANUAL_EVENT)
					return;
				MANUAL_EVENT = true;

				iBB_Height = 0;
				iFIB_Height = 0;
				if (!pnlDrateRelOption.Visible)
					iBB_Height = 31;
				if (!pnlFullImageBackupSettings.Visible)
					iFIB_Height = 32;
				iTotal_Height = iBB_Height + iFIB_Height;

				if (ecpSettings.IsExpanded)
				{
					ecpSchedule.IsExpanded = false;
					ecpSchedule.ButtonSize = ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.None;
					ecpSchedule.UseAnimation = true;

					ecpPurgeRetention.IsExpanded = false;

					ecpSchedule.Location = new Point(12, 349 - iTotal_Height);
					ecpPurgeRetention.Location = new Point(12, 648 - iTotal_Height);
					ecpSettings.Location = new Point(12, 390 - iTotal_Height);
				}
				else
				{
					// When settings is closed and purge is also closed, bUpdate reopens schedule.
					// This test does not look at whether schedule is already open.
					if (!ecpPurgeRetention.IsExpanded)
						bUpdate = true;
				}

				if (bUpdate)
				{
					ecpSettings.IsExpanded = false;
					ecpPurgeRetention.IsExpanded = false;

					ecpSettings.Location = new Point(12, 605 - iTotal_Height);
					ecpPurgeRetention.Location = new Point(12, 646 - iTotal_Height);
					ecpSchedule.Location = new Point(12, 349 - iTotal_Height);

					ecpSchedule.IsExpanded = true;
					ecpSchedule.ButtonSize = ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.None;
					ecpSchedule.UseAnimation = true;
				}

				try
				{
					this.Size = new Size(850, 728 - iTotal_Height);
					pnlMain.Size = new Size(844, 697 - iTotal_Height);
				}
				catch { ;}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(ecpSettings_Paint()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
			MANUAL_EVENT = false;
		}

		/// <summary>
		/// Lays out the sections when the purge/retention section paints. An open purge section
		/// stacks all three headers at 41 px steps: 349, 390, 431, less the offset.
		/// </summary>
		private void ecpPurgeRetention_Paint(object sender, PaintEventArgs e)
		{
			bool bUpdate = false;
			try
			{
				if (MANUAL_EVENT)
					return;
				MANUAL_EVENT = true;

				iBB_Height = 0;
				iFIB_Height = 0;
				if (!pnlDrateRelOption.Visible)
					iBB_Height = 31;
				if (!pnlFullImageBackupSettings.Visible)
					iFIB_Height = 32;
				iTotal_Height = iBB_Height + iFIB_Height;

				if (ecpPurgeRetention.IsExpanded)
				{
					// Check_PadLock_Status is asked only while the cached flag is false. Once it
					// returns true, the flag stays true, and later expansions skip the check.
					if(PAD_LOCK_ENABLED == false)
						PAD_LOCK_ENABLED = Check_PadLock_Status();

					// Without the padlock status the section is closed again. bUpdate stays false
					// on that path, so schedule is not reopened in this pass.
					if (PAD_LOCK_ENABLED)
					{
						ecpSchedule.IsExpanded = false;
						ecpSchedule.ButtonSize = ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.None;
						ecpSchedule.UseAnimation = true;
						ecpSettings.IsExpanded = false;

						ecpSchedule.Location = new Point(12, 349 - iTotal_Height);
						ecpSettings.Location = new Point(12, 390 - iTotal_Height);
						ecpPurgeRetention.Location = new Point(12, 431 - iTotal_Height);
					}
					else
						ecpPurgeRetention.IsExpanded = false;
				}
				else if (!(ecpSchedule.IsExpanded || ecpSettings.IsExpanded))
					bUpdate = true;

				// The positions are reset and the schedule section is reopened.
				if (bUpdate)
				{
					ecpSettings.IsExpanded = false;
					ecpPurgeRetention.IsExpanded = false;

					ecpSettings.Location = new Point(12, 605 - iTotal_Height);
					ecpPurgeRetention.Location = new Point(12, 646 - iTotal_Height);
					ecpSchedule.Location = new Point(12, 349 - iTotal_Height);

					ecpSchedule.IsExpanded = true;
					ecpSchedule.ButtonSize = ExpandCollapsePanel.ExpandCollapseButton.ExpandButtonSize.None;
					ecpSchedule.UseAnimation = true;
				}

				try
				{
					this.Size = new Size(850, 728 - iTotal_Height);
					pnlMain.Size = new Size(844, 697 - iTotal_Height);
				}
				catch { ;}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(ecpPurgeRetention_Paint()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
			MANUAL_EVENT = false;
		}

		/// <summary>
		/// Positions the sections from their current expansion state without opening or closing
		/// any, and without touching MANUAL_EVENT. Schedule takes priority over settings. The last
		/// branch covers both "purge open" and "nothing open". Any exception is swallowed.
		/// </summary>
		private void set_ecp_controls()
		{
			try
			{
				iBB_Height = 0;
				iFIB_Height = 0;
				if (!pnlDrateRelOption.Visible)
					iBB_Height = 31;
				if (!pnlFullImageBackupSettings.Visible)
					iFIB_Height = 32;
				iTotal_Height = iBB_Height + iFIB_Height;

				if (ecpSchedule.IsExpanded)
				{
					ecpSchedule.Location = new Point(12, 349 - iTotal_Height);
					ecpSettings.Location = new Point(12, 605 - iTotal_Height);
					ecpPurgeRetention.Location = new Point(12, 646 - iTotal_Height);
				}
				else if (ecpSettings.IsExpanded)
				{
					ecpSchedule.Location = new Point(12, 349 - iTotal_Height);
					ecpSettings.Location = new Point(12, 390 - iTotal_Height);
					ecpPurgeRetention.Location = new Point(12, 648 - iTotal_Height);
				}
				else
				{
					ecpSchedule.Location = new Point(12, 349 - iTotal_Height);
					ecpSettings.Location = new Point(12, 390 - iTotal_Height);
					ecpPurgeRetention.Location = new Point(12, 431 - iTotal_Height);
				}

				try
				{
					this.Size = new Size(850, 728 - iTotal_Height);
					pnlMain.Size = new Size(844, 697 - iTotal_Height);
				}
				catch { ;}
			}
			catch(Exception)
			{				
			}
		}

		/// <summary>
		/// The INI text is read only when tooltips are enabled. It comes from the Schedule section
		/// under key strMSG57, with the literal passed as the third argument.
		/// </summary>
		private void rbDrateRel_MouseHover(object sender, EventArgs e)
		{
			if (Global.bshowtooltip)
			{
				string strMSG57 = objINI.IniReadValue("Schedule", "strMSG57", "Local store is used to create patch files, make sure you have adequate free space");
				Common.ShowToolTip(strMSG57, (Control)rbDrateRel);
			}
		}

		private void rbDifferential_MouseHover(object sender, EventArgs e)
		{
			// Unlike the draterel tooltip, the text is read on every hover, even when tooltips are
			// off.
			string strMSG50 = objINI.IniReadValue("Schedule", "strMSG50", "Recommended ONLY if you have multiple backup software running the same backup job");
			if (Global.bshowtooltip)
				Common.ShowToolTip(strMSG50, (Control)rbDifferential);
		}

		/// <summary>
		/// Every character is marked handled, so nothing can be typed into this box; the same
		/// pattern repeats for the other combo boxes below.
		/// </summary>
		private void cmbBackupSet_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbBackupSet_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbStartTime_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbStartTime_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbNETReadyAction_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbNETReadyAction_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void txtChunkThreshold_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digits and control characters pass. Example: '7' and backspace are kept, while
			// 'a' or '-' is dropped. txtChkSize uses the same rule.
			e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
		}

		private void txtChkSize_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar);
		}

		private void cmbThresholdSize_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbThresholdSize_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbAttemptWindow_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbAttemptWindow_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbBackupWindow_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbBackupWindow_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void txtPurgeDays_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Digits, '%', the apostrophe and backspace are the only characters allowed. Unlike
			// the chunk boxes, other control characters such as Ctrl+C (char 3) are dropped.
			if (!(char.IsDigit(e.KeyChar) || e.KeyChar == '%' || (e.KeyChar == '\'' || e.KeyChar == '\b')))
				e.Handled = true;
		}

		private void txtKLVersioning_KeyDown(object sender, KeyEventArgs e)
		{
		}

		/// <summary>
		/// Same character filter as txtPurgeDays, wrapped in a try whose exceptions are ignored.
		/// The matching KeyDown handler does nothing.
		/// </summary>
		private void txtKLVersioning_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (!(char.IsDigit(e.KeyChar) || e.KeyChar == '%' || (e.KeyChar == '\'' || e.KeyChar == '\b')))
					e.Handled = true;
			}
			catch (Exception)
			{
			}
		}


		private void cmbFileSelection_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbFileSelection_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}
		
		/// <summary>
		/// User edits mark the form dirty and call EditForm, but changes made while bLoading is set
		/// do not. The display text is updated either way, so a loaded value still shows correctly.
		/// </summary>
		private void txtSesionQuota_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				if (!bLoading)
				{
					Global.IsDirty = true;
					EditForm();
				}

				// Zero stands for no limit: both Text and Tag become "Unlimited". Example: 500
				// shows "500 Mb" and Tag holds the value itself.
				if (txtSesionQuota.Value == 0)
				{
					txtSessionQuota.Text = "Unlimited";
					txtSessionQuota.Tag = "Unlimited";
				}
				else
				{
					txtSessionQuota.Text = (txtSesionQuota.Value).ToString() + " Mb";
					txtSessionQuota.Tag = txtSesionQuota.Value;
				}
			}
			catch (Exception)
			{
				// The catch rethrows, so any exception here reaches the caller of the event.
				throw;
			}
		}

		private void cmbCompressionLevel_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbCompressionLevel_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbpurge_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		private void cmbpurge_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

		private void txtNoOfBackupSetstoKeepOnline_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyDown runs before KeyPress and applies the same test to the current text; an empty box (as KeyPress
			// leaves it after its message) takes the next key.
			if (this.txtNoOfBackupSetstoKeepOnline.Text != "Unlimited" && this.txtNoOfBackupSetstoKeepOnline.Text != "" && !Common.IsNumeric(this.txtNoOfBackupSetstoKeepOnline.Text))
			{
				e.Handled = true;
			}
		}

		private void txtNoOfBackupSetstoKeepOnline_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// KeyPress sees the text before this key is applied, so the test judges what was
				// already typed, not the new character. Text that is neither numeric nor
				// "Unlimited" is rejected with a message and cleared; the cleared box takes the next key.
				if (this.txtNoOfBackupSetstoKeepOnline.Text != "Unlimited" && this.txtNoOfBackupSetstoKeepOnline.Text != "" && !Common.IsNumeric(this.txtNoOfBackupSetstoKeepOnline.Text))
				{
					e.Handled = true;
					MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG5", "Incorrect value entered. Value should be Numeric and within the range."), objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					txtNoOfBackupSetstoKeepOnline.Text = "";
					return;
				}
				if (this.txtNoOfBackupSetstoKeepOnline.Text != "Unlimited")
				{
					if ((Convert.ToDouble(this.txtNoOfBackupSetstoKeepOnline.Text) < 0.0 || Convert.ToDouble(this.txtNoOfBackupSetstoKeepOnline.Text) > 32765.0))
					{
						MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG5", "Incorrect value entered. Value should be Numeric and within the range."), objINI.IniReadValue("Schedule", "strMSG2", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						return;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Marks the week-of-month and weekday checkboxes as missing or chosen. Any exception is
		/// ignored.
		/// </summary>
		private void set_Weekly_Monthly_Controls_Validation()
		{
			try
			{
				if (rbMonthly.Checked)
				{
					// The week group is checked only for monthly schedules. With none of the five
					// ticked, all five turn to the error colour and keep their fonts. Otherwise
					// all return to normal and only the ticked ones turn bold.
					if (!ChkFirst.Checked && !chkSecond.Checked && !chkThird.Checked && !chkFourth.Checked && (!chkFifth.Checked))
					{
						ChkFirst.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkSecond.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkThird.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkFourth.ForeColor = colors.COLOR_MANDATORY_ERROR;
						chkFifth.ForeColor = colors.COLOR_MANDATORY_ERROR;
					}
					else
					{
						ChkFirst.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkSecond.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkThird.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkFourth.ForeColor = colors.COLOR_MANDATORY_NORMAL;
						chkFifth.ForeColor = colors.COLOR_MANDATORY_NORMAL;

						ChkFirst.Font = colors.FONT_LABEL_SCH_NORMAL;
						chkSecond.Font = colors.FONT_LABEL_SCH_NORMAL;
						chkThird.Font = colors.FONT_LABEL_SCH_NORMAL;
						chkFourth.Font = colors.FONT_LABEL_SCH_NORMAL;
						chkFifth.Font = colors.FONT_LABEL_SCH_NORMAL;
						if (ChkFirst.Checked)
							ChkFirst.Font = colors.FONT_LABEL_SCH_BOLD;
						if (chkSecond.Checked)
							chkSecond.Font = colors.FONT_LABEL_SCH_BOLD;
						if (chkThird.Checked)
							chkThird.Font = colors.FONT_LABEL_SCH_BOLD;
						if (chkFourth.Checked)
							chkFourth.Font = colors.FONT_LABEL_SCH_BOLD;
						if (chkFifth.Checked)
							chkFifth.Font = colors.FONT_LABEL_SCH_BOLD;
					}
				}
				// The weekday group is checked whatever the schedule type. Example: with only
				// Monday and Friday ticked, all seven take the normal colour and just those two
				// are bold.
				if ((!chkSunday.Checked && !chkMonday.Checked && !chkTuesday.Checked && !chkWednesday.Checked && !chkThursday.Checked && !chkFriday.Checked && (!chkSaturday.Checked)))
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

					chkSunday.Font = colors.FONT_LABEL_SCH_NORMAL;
					chkMonday.Font = colors.FONT_LABEL_SCH_NORMAL;
					chkTuesday.Font = colors.FONT_LABEL_SCH_NORMAL;
					chkWednesday.Font = colors.FONT_LABEL_SCH_NORMAL;
					chkThursday.Font = colors.FONT_LABEL_SCH_NORMAL;
					chkFriday.Font = colors.FONT_LABEL_SCH_NORMAL;
					chkSaturday.Font = colors.FONT_LABEL_SCH_NORMAL;
					if (chkSunday.Checked)
						chkSunday.Font = colors.FONT_LABEL_SCH_BOLD;
					if (chkMonday.Checked)
						chkMonday.Font = colors.FONT_LABEL_SCH_BOLD;
					if (chkTuesday.Checked)
						chkTuesday.Font = colors.FONT_LABEL_SCH_BOLD;
					if (chkWednesday.Checked)
						chkWednesday.Font = colors.FONT_LABEL_SCH_BOLD;
					if (chkThursday.Checked)
						chkThursday.Font = colors.FONT_LABEL_SCH_BOLD;
					if (chkFriday.Checked)
						chkFriday.Font = colors.FONT_LABEL_SCH_BOLD;
					if (chkSaturday.Checked)
						chkSaturday.Font = colors.FONT_LABEL_SCH_BOLD;
				}				
			}
			catch (Exception)
			{				
			}
		}
	}
}
