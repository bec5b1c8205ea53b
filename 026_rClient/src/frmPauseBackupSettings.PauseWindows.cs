/*
 * Provides the event handling for a pause-schedule settings form: the Do Not Disturb checkbox
 * switches the form between a large schedule layout and a compact one, and the remaining handlers
 * react to edits in the combo boxes and the date picker. Turning the checkbox on sizes the form
 * per culture, then either reveals existing exception data or binds fresh controls. Turning it off
 * can delete the saved Pauseschedule rows for the current set, after the user confirms. The
 * selection handlers compare each control against a cached string (sattmptwindow, sbackupwindow,
 * cmbpause11, cmbresume11, cmbpause12, cmbresume12, selecteddate) and reveal Save or Apply/Cancel
 * only when the value really changes. Those caches must be seeded first, because an empty cache
 * disables change detection; bLoading and bdatafound also steer which path each handler takes.
 */
namespace rClient
{
	using Microsoft.VisualBasic;
	using Microsoft.VisualBasic.CompilerServices;
	
	using System.Data.SqlClient;
	using System.Data.OleDb;
	
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;
using System.Data.Common;
using System.Management;
using Npgsql;
using MySql.Data.MySqlClient;

public partial class frmPauseBackupSettings : System.Windows.Forms.Form
{
	
	//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
	{
		// The designer may have created no components container, so the null check keeps disposal
		// from failing on forms without one.
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	
	/// <summary>
	/// Runs on every check-state change, including changes made in code such as the re-check in the
	/// No branch below, so both branches must be able to run again without harm.
	/// </summary>
	private void cbdndsettings_CheckedChanged(object eventSender, System.EventArgs eventArgs)
	{
		// Any exception thrown anywhere in the handler is caught and discarded, so a failure part
		// way through can leave the form partly resized or partly reset.
		try {
			// The culture INI path is built from the client DB folder, a Culture folder and the
			// current culture name plus ".ini", each folder part passed through AppendBS; each
			// lookup below supplies an English default used when a key is absent.
			INIFile iniculture = new INIFile(rClient.Common.AppendBS(rClient.Global.ClientDB) + rClient.Common.AppendBS("Culture") + rClient.Global.strCulture + ".ini");
			// The prompt label is hidden on either branch, before any layout work.
			lblPrompt.Visible = false;

			if (cbdndsettings.Checked == true) {
				// The label text depends only on the backup-window combo: "Unlimited" gives the
				// not-set text, while any other value, say X, gives "(Terminate backup in" then a
				// newline then "X)" with default strings, using the cached sbackupwindow rather
				// than the combo text.
				lblterminatewindow.Text = cmbBackupWindow.SelectedItem.ToString() == "Unlimited" ? "(" + iniculture.IniReadValue("frmschedulepausesettings", "lblterminatewindow1", "Terminate backup not set") + ")" : "(" + iniculture.IniReadValue("frmschedulepausesettings", "lblterminatewindow", "Terminate backup in") + Environment.NewLine + sbackupwindow + ")";
				cbdndsettings.Font = colors.FONT_LABEL;
				btnsavebackupwindow.Visible = false;
				// Turning Do Not Disturb on clears the backup-window checkbox, so the two options
				// are never both checked from this side, and the Save button for the backup window
				// is hidden first.
				if (cbbackupwindow.Checked == true) {
					cbbackupwindow.Checked = false;
				}
				cbbackupwindow.Font = colors.FONT_LABEL_NORMAL;

				// Every culture gets the same expanded 779x546 frame; the cases differ only in the
				// x position of the two combos and their note labels, so that longer or shorter
				// captions fit. For example, Swedish moves the combos to x 134 and the labels to
				// 240, while English US uses 186 and 293. Cultures not listed fall to the default,
				// which matches English US.
				switch (rClient.Global.strCulture) {
					case "English US":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
						break;
					case "French (Canadian)":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
						break;
					case "German":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(188, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(188, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
						break;
					case "Hungarian":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(180, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(180, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
						break;
					case "Italian":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(155, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(155, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(262, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(262, 43);
						break;
					case "Portuguese":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(140, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(140, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(246, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(246, 43);
						break;
					case "Spanish (Spanish)":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(216, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(216, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(322, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(322, 43);
						break;
					case "Swedish":
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(134, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(134, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(240, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(240, 43);
						break;
					default:
						this.Size = new System.Drawing.Size(779, 546);
						this.lbtnClose.Location = new System.Drawing.Point(753, 6);
						this.pnlBody.Size = new System.Drawing.Size(775, 542);
						this.btnApply.Location = new System.Drawing.Point(548, 322);
						this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
						this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
						this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
						this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
						this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
						break;
				}

				// The form is recentred after the resize so the larger window stays on screen.
				this.CenterToScreen();
				// bdatafound means a saved schedule is already present: exceptions can be added
				// through the link, and Apply/Cancel stay hidden until an edit is detected.
				if (bdatafound == true) {
					lnkaddExceptions.Visible = true;
					btnApply.Visible = false;
					btncancel.Visible = false;

					// The break caches are seeded only for checked breaks; an unchecked break
					// keeps its previous cache value, and if that is empty its combo handlers will
					// not reveal Apply.
					if (chkBreak11.Checked == true) {
						cmbpause11 = cmbBrk11Pause.SelectedItem.ToString();
						cmbresume11 = cmbBrk11Resume.SelectedItem.ToString();
					}

					if (chkBreak12.Checked == true) {
						cmbpause12 = cmbBrk12Pause.SelectedItem.ToString();
						cmbresume12 = cmbBrk12Resume.SelectedItem.ToString();
					}
					// Only frequency value 4 seeds selecteddate from the once-only picker; for any
					// other value dtpOnceonly_ValueChanged stays inactive while selecteddate is
					// empty.
					if (intFreq == 4)
						selecteddate = dtpOnceonly.Value.ToString();
				} else {
					// Without saved data the controls are bound fresh and break 1 is pre-checked.
					// DoEvents lets pending window messages run between these steps.
					lblselectdate.Visible = false;
					Application.DoEvents();
					Bindcontrols();

					chkBreak11.Checked = true;
					Application.DoEvents();
				}

			} else {
				// The unchecked branch does nothing while bLoading is true, so clearing the box
				// during load never prompts or deletes.
				cbdndsettings.Font = colors.FONT_LABEL_NORMAL;
				if (bLoading == false) {
					
					// A confirmation is shown only when Checexceptionscount reports exceptions;
					// otherwise the else branch shrinks the form without asking and without
					// touching the database.
					if (Checexceptionscount() == true) {
						DialogResult result = MessageBox.Show(DNDmessage1 + Environment.NewLine + DNDmessage2, messageboxcaption, MessageBoxButtons.YesNo);
						
						if (result == DialogResult.Yes) {
							// bremoved records that the user agreed to remove the schedule; the No
							// branch sets it back to false.
							bremoved = true;
							// The DELETE targets every Pauseschedule row whose SetnameID equals
							// the global SchedulestartupsetID, so all pause entries of that set go
							// at once.
							string myDelete = "DELETE From [Pauseschedule] Where [SetnameID] = " + rClient.Global.SchedulestartupsetID;
							// The in-memory state is reset only when NonQueryoperation reports
							// success: rows are cleared, bdatafound is set to false, and
							// Apply/Cancel with the localized Cancel caption are shown. Because
							// bdatafound is false, checking the box again takes the Bindcontrols
							// path.
							if (NonQueryoperation(myDelete) == true) {
								if (dtexceptions.Rows.Count > 0)
									dtexceptions.Rows.Clear();
								bdatafound = false;
								lnkaddExceptions.Visible = false;
								btnApply.Visible = true;
								btncancel.Visible = true;
								btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings", "btncancel", "Cancel");
								Closeflags = "Cancel";
								cbbackupwindow.Enabled = true;
							}
							// The compact layout is 149 pixels high and its width varies by
							// culture, from 460 for Portuguese to 598 for Spanish (Spanish). The
							// close button, body panel and Save button shift with that width. This
							// switch runs even when the delete failed.
							switch (rClient.Global.strCulture) {
								case "English US":
									{
										this.Size = new System.Drawing.Size(557, 149);
										this.lbtnClose.Location = new System.Drawing.Point(532, 6);
										this.pnlBody.Size = new System.Drawing.Size(553, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
										this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(188, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(188, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
										break;
									}
								case "French (Canadian)":
									{
										this.Size = new System.Drawing.Size(557, 149);
										this.lbtnClose.Location = new System.Drawing.Point(532, 6);
										this.pnlBody.Size = new System.Drawing.Size(553, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
										this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(188, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(188, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
										break;
									}
								case "German":
									{
										this.Size = new System.Drawing.Size(557, 149);
										this.lbtnClose.Location = new System.Drawing.Point(532, 6);
										this.pnlBody.Size = new System.Drawing.Size(553, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
										this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
										break;
									}
								case "Hungarian":
									{
										this.Size = new System.Drawing.Size(502, 149);
										this.lbtnClose.Location = new System.Drawing.Point(479, 6);
										this.pnlBody.Size = new System.Drawing.Size(498, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(392, 110);
										this.pnltopPanel.Size = new System.Drawing.Size(498, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(180, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(180, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
										break;
									}
								case "Italian":
									{
										this.Size = new System.Drawing.Size(525, 149);
										this.lbtnClose.Location = new System.Drawing.Point(500, 6);
										this.pnlBody.Size = new System.Drawing.Size(521, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(416, 110);
										this.pnltopPanel.Size = new System.Drawing.Size(521, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(155, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(155, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(262, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(262, 43);
										break;
									}
								case "Portuguese":
									{
										this.Size = new System.Drawing.Size(460, 149);
										this.lbtnClose.Location = new System.Drawing.Point(436, 6);
										this.pnlBody.Size = new System.Drawing.Size(456, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(344, 110);
										this.pnltopPanel.Size = new System.Drawing.Size(455, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(140, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(140, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(246, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(246, 43);
										break;
									}
								case "Spanish (Spanish)":
									{
										this.Size = new System.Drawing.Size(598, 149);
										this.lbtnClose.Location = new System.Drawing.Point(573, 6);
										this.pnlBody.Size = new System.Drawing.Size(594, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(489, 110);
										this.pnltopPanel.Size = new System.Drawing.Size(594, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(216, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(216, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(322, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(322, 43);
										break;
									}
								case "Swedish":
									{
										this.Size = new System.Drawing.Size(478, 149);
										this.lbtnClose.Location = new System.Drawing.Point(454, 6);
										this.pnlBody.Size = new System.Drawing.Size(474, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(369, 110);
										this.pnltopPanel.Size = new System.Drawing.Size(474, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(134, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(134, 80);
										this.lblterminatewindow.Location = new System.Drawing.Point(240, 82);
										this.lblattemptnotes.Location = new System.Drawing.Point(240, 43);
										break;
									}
								default:
									{
										this.Size = new System.Drawing.Size(557, 149);
										this.lbtnClose.Location = new System.Drawing.Point(532, 6);
										this.pnlBody.Size = new System.Drawing.Size(553, 145);
										this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
										this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
										this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
										this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
										break;
									}
							}
							this.CenterToScreen();
							// The reset tab is removed whenever the Yes path completes the layout
							// change.
							tabSchedulepause.TabPages.Remove(tbpageResetpause);

						} else if (result == DialogResult.No) {
							// Re-checking the box raises this handler again, so the checked branch
							// runs in full: culture positions are applied and the caches
							// re-seeded. The lines after it then set the expanded frame, the same
							// one every culture case uses.
							cbdndsettings.Checked = true;
							bremoved = false;
							this.Size = new System.Drawing.Size(779, 546);
							this.lbtnClose.Location = new System.Drawing.Point(753, 6);
							this.pnlBody.Size = new System.Drawing.Size(775, 542);
							this.btnApply.Location = new System.Drawing.Point(548, 322);
							this.pnltopPanel.Size = new System.Drawing.Size(779, 28);
							this.CenterToScreen();
						}
					} else {
						// No exceptions exist, so the form shrinks straight to the compact culture
						// layout; the sizes match the Yes path except for the German and English
						// US combo offsets.
						switch (rClient.Global.strCulture) {
							case "English US":
								{
									this.Size = new System.Drawing.Size(557, 149);
									this.lbtnClose.Location = new System.Drawing.Point(532, 6);
									this.pnlBody.Size = new System.Drawing.Size(553, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
									this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
									break;
								}
							case "French (Canadian)":
								{
									this.Size = new System.Drawing.Size(557, 149);
									this.lbtnClose.Location = new System.Drawing.Point(532, 6);
									this.pnlBody.Size = new System.Drawing.Size(553, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
									this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
									break;
								}
							case "German":
								{
									this.Size = new System.Drawing.Size(557, 149);
									this.lbtnClose.Location = new System.Drawing.Point(532, 6);
									this.pnlBody.Size = new System.Drawing.Size(553, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
									this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(188, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(188, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
									break;
								}
							case "Hungarian":
								{
									this.Size = new System.Drawing.Size(502, 149);
									this.lbtnClose.Location = new System.Drawing.Point(479, 6);
									this.pnlBody.Size = new System.Drawing.Size(498, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(392, 110);
									this.pnltopPanel.Size = new System.Drawing.Size(498, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(180, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(180, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(293, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(293, 43);
									break;
								}
							case "Italian":
								{
									this.Size = new System.Drawing.Size(525, 149);
									this.lbtnClose.Location = new System.Drawing.Point(500, 6);
									this.pnlBody.Size = new System.Drawing.Size(521, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(416, 110);
									this.pnltopPanel.Size = new System.Drawing.Size(521, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(155, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(155, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(262, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(262, 43);
									break;
								}
							case "Portuguese":
								{
									this.Size = new System.Drawing.Size(460, 149);
									this.lbtnClose.Location = new System.Drawing.Point(436, 6);
									this.pnlBody.Size = new System.Drawing.Size(456, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(344, 110);
									this.pnltopPanel.Size = new System.Drawing.Size(455, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(140, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(140, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(246, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(246, 43);
									break;
								}
							case "Spanish (Spanish)":
								{
									this.Size = new System.Drawing.Size(598, 149);
									this.lbtnClose.Location = new System.Drawing.Point(573, 6);
									this.pnlBody.Size = new System.Drawing.Size(594, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(489, 110);
									this.pnltopPanel.Size = new System.Drawing.Size(594, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(216, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(216, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(322, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(322, 43);
									break;
								}
							case "Swedish":
								{
									this.Size = new System.Drawing.Size(478, 149);
									this.lbtnClose.Location = new System.Drawing.Point(454, 6);
									this.pnlBody.Size = new System.Drawing.Size(474, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(369, 110);
									this.pnltopPanel.Size = new System.Drawing.Size(474, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(134, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(134, 80);
									this.lblterminatewindow.Location = new System.Drawing.Point(240, 82);
									this.lblattemptnotes.Location = new System.Drawing.Point(240, 43);
									break;
								}
							default:
								{
									this.Size = new System.Drawing.Size(557, 149);
									this.lbtnClose.Location = new System.Drawing.Point(532, 6);
									this.pnlBody.Size = new System.Drawing.Size(553, 145);
									this.btnsavebackupwindow.Location = new System.Drawing.Point(448, 107);
									this.pnltopPanel.Size = new System.Drawing.Size(553, 28);
									this.cmbAttemptWindow.Location = new System.Drawing.Point(186, 40);
									this.cmbBackupWindow.Location = new System.Drawing.Point(186, 80);
									break;
								}
						}
						// The backup-window checkbox is enabled again so it can be chosen once Do
						// Not Disturb is off.
						cbbackupwindow.Enabled = true;
						this.CenterToScreen();

						// The reset tab is removed here too, so both off paths end without it.
						tabSchedulepause.TabPages.Remove(tbpageResetpause);
					}
				}
			}

		} catch (Exception) {
		}
	}

	private void dtpPauseDay_ValueChanged(System.Object sender, System.EventArgs e)
	{
		try {
		} catch (Exception) {
		}
	}

	/// <summary>
	/// The text of lblMultilingualtext acts as a mode switch: exactly "Add" adds exceptions,
	/// exactly "Remove" removes them, and any other text does nothing.
	/// </summary>
	private void btnAdditems_Click_1(System.Object eventSender, System.EventArgs eventArgs)
	{
		// Exceptions raised by AddExceptions or RemoveExceptions are swallowed here, so failures
		// show no message.
		try {
			if (lblMultilingualtext.Text == "Add")
				AddExceptions();
			else if (lblMultilingualtext.Text == "Remove")
				RemoveExceptions();
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Hover styling fills the Save button with the theme colour and white text; MouseLeave
	/// restores the white fill and theme-coloured text, keeping the same font.
	/// </summary>
	private void btnsavebackupwindow_MouseEnter(System.Object eventSender, System.EventArgs eventArgs)
	{
		btnsavebackupwindow.BackColor = colors.BACK_COLOR_RGB;
		btnsavebackupwindow.Font = colors.FONT_LABEL;
		btnsavebackupwindow.ForeColor = colors.FORE_COLOR_WHITE;
	}

	private void btnsavebackupwindow_MouseLeave(System.Object eventSender, System.EventArgs eventArgs)
	{
		btnsavebackupwindow.BackColor = colors.BACK_COLOR_WHITE;
		btnsavebackupwindow.ForeColor = colors.FORE_COLOR_RGB;
		btnsavebackupwindow.Font = colors.FONT_LABEL;
	}

	/// <summary>
	/// Change detection for the attempt window: an empty sattmptwindow means the cache was never
	/// seeded, and nothing happens.
	/// </summary>
	private void cmbAttemptWindow_SelectedIndexChanged(System.Object eventSender, System.EventArgs eventArgs)
	{
		try {
			// The culture INI file is opened again on each selection change, so edits to that file
			// show up the next time a label is rebuilt.
			INIFile iniculture = new INIFile(rClient.Common.AppendBS(rClient.Global.ClientDB) + rClient.Common.AppendBS("Culture") + rClient.Global.strCulture + ".ini");

			if (!string.IsNullOrEmpty(sattmptwindow)) {
				// Only a value different from the cache reveals Save and updates the cache. For
				// example, a cache of "Unlimited" and a new pick X gives "(Connection retry set
				// to" then a newline then "X)"; picking "Unlimited" again shows the not-set text
				// instead.
				if (cmbAttemptWindow.SelectedItem.ToString() != sattmptwindow) {
					btnsavebackupwindow.Visible = true;
					sattmptwindow = cmbAttemptWindow.SelectedItem.ToString();
					lblattemptnotes.Text = cmbAttemptWindow.SelectedItem.ToString() == "Unlimited" ? "(" + iniculture.IniReadValue("frmschedulepausesettings", "lblattemptnotes1", "Connection retry not set") + ")" : "(" + iniculture.IniReadValue("frmschedulepausesettings", "lblattemptnotes", "Connection retry set to") + Environment.NewLine + sattmptwindow + ")";
				}
			}
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Works like the attempt-window handler, but for the backup-termination combo, the
	/// sbackupwindow cache and lblterminatewindow; the checked branch of the Do Not Disturb handler
	/// reads the same cache.
	/// </summary>
	private void cmbBackupWindow_SelectedIndexChanged(System.Object eventSender, System.EventArgs eventArgs)
	{
		try {
			INIFile iniculture = new INIFile(rClient.Common.AppendBS(rClient.Global.ClientDB) + rClient.Common.AppendBS("Culture") + rClient.Global.strCulture + ".ini");

			if (!string.IsNullOrEmpty(sbackupwindow)) {
				// Reselecting the cached value does nothing, so Save stays hidden when a user
				// returns to the original choice only after saving; no other path here hides it
				// again.
				if (cmbBackupWindow.SelectedItem.ToString() != sbackupwindow) {
					btnsavebackupwindow.Visible = true;
					sbackupwindow = cmbBackupWindow.SelectedItem.ToString();
					lblterminatewindow.Text = cmbBackupWindow.SelectedItem.ToString() == "Unlimited" ? "(" + iniculture.IniReadValue("frmschedulepausesettings", "lblterminatewindow1", "Terminate backup not set") + ")" : "(" + iniculture.IniReadValue("frmschedulepausesettings", "lblterminatewindow", "Terminate backup in") + Environment.NewLine + sbackupwindow + ")";
				}
			}
		} catch (Exception) {
		}
	}

	/// <summary>
	/// The once-only date is tracked only outside loading and only after selecteddate has been
	/// seeded, which happens for frequency value 4.
	/// </summary>
	private void dtpOnceonly_ValueChanged(object sender, System.EventArgs e)
	{
		try {
			if (bLoading == false) {
				if (!string.IsNullOrEmpty(selecteddate)) {
					// Values are compared through DateTime.ToString, so any difference in the
					// formatted date or time counts as a change; the new text becomes the cache,
					// so repeated edits are tracked from the latest value.
					if (selecteddate != dtpOnceonly.Value.ToString()) {
						btnApply.Visible = true;
						btncancel.Visible = true;
						// Apply and Cancel appear together; Cancel gets its localized caption from
						// the shared iniculture reader, and Closeflags is set to "Cancel".
						btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings", "btncancel", "Cancel");
						Closeflags = "Cancel";
						selecteddate = dtpOnceonly.Value.ToString();
					}
				}
			}
		} catch (Exception) {
		}
	}
	/// <summary>
	/// The four break combo handlers share one pattern: skip when the cache is empty, otherwise
	/// reveal Apply/Cancel, set Closeflags and store the new selection only when it differs from
	/// the cache.
	/// </summary>
	private void cmbBrk11Resume_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		try {
			if (!string.IsNullOrEmpty(cmbresume11)) {
				// Only the break 1 resume cache is compared and updated here, so changes to the
				// other three combos do not affect this check.
				if (cmbresume11 != cmbBrk11Resume.SelectedItem.ToString()) {
					btnApply.Visible = true;
					btncancel.Visible = true;
					btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings", "btncancel", "Cancel");
					Closeflags = "Cancel";
					cmbresume11 = cmbBrk11Resume.SelectedItem.ToString();
				}
			}
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Handles the break 2 pause combo; its cache is seeded only when chkBreak12 is checked at the
	/// moment Do Not Disturb is turned on with saved data.
	/// </summary>
	private void cmbBrk12Pause_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		try {
			if (!string.IsNullOrEmpty(cmbpause12)) {
				if (cmbpause12 != cmbBrk12Pause.SelectedItem.ToString()) {
					btnApply.Visible = true;
					btncancel.Visible = true;
					btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings", "btncancel", "Cancel");
					Closeflags = "Cancel";
					cmbpause12 = cmbBrk12Pause.SelectedItem.ToString();
				}
			}
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Handles the break 2 resume combo through cmbresume12, with the same empty-cache guard and
	/// the same reveal of Apply/Cancel.
	/// </summary>
	private void cmbBrk12Resume_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		try {
			if (!string.IsNullOrEmpty(cmbresume12)) {
				if (cmbresume12 != cmbBrk12Resume.SelectedItem.ToString()) {
					btnApply.Visible = true;
					btncancel.Visible = true;
					btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings", "btncancel", "Cancel");
					Closeflags = "Cancel";
					cmbresume12 = cmbBrk12Resume.SelectedItem.ToString();
				}
			}
		} catch (Exception) {
		}
	}
	/// <summary>
	/// Handles the break 1 pause combo; break 1 is pre-checked when no saved data exists, but its
	/// cache is filled only on the saved-data path.
	/// </summary>
	private void cmbBrk11Pause_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		try {
			if (!string.IsNullOrEmpty(cmbpause11)) {
				// Choosing an item equal to the cache leaves the buttons as they are, so a user
				// who reverts a change still sees Apply if it was already shown.
				if (cmbpause11 != cmbBrk11Pause.SelectedItem.ToString()) {
					btnApply.Visible = true;
					btncancel.Visible = true;
					btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings", "btncancel", "Cancel");
					Closeflags = "Cancel";
					cmbpause11 = cmbBrk11Pause.SelectedItem.ToString();
				}
			}
		} catch (Exception) {
		}
	}
}
}
