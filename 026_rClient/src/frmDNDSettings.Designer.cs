using System;
using System.Windows.Forms;

namespace rClient{
public partial class frmPauseBackupSettings : System.Windows.Forms.Form
{
	private void Bindcontrols()
	{
		int TYPE = 0;
		bool[] monthsofyear = new bool[]{
			false,
			false,
			false,
			false,
			false,
			false
		};
		bool[] daysofweek = new bool[]{
			false,
			false,
			false,
			false,
			false,
			false,
			false
		};
		DateTime endtime1 = DateTime.Now;
		bool time1type = false, time2type = false;
		DateTime starttime1 = DateTime.Now, starttime2 = DateTime.Now, endtime2 = DateTime.Now, Xtime = DateTime.Now, scheduleDate = DateTime.Now;
		try {
			dgvPause.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dtpOnceonly.Visible = false;
			BindStartTime();
			SetScheduleCtls(Global.SchedulestartupsetID, ref TYPE, ref monthsofyear, ref daysofweek, ref scheduleDate, ref time1type, ref time2type, ref starttime1, ref endtime1, ref endtime2, ref starttime2, ref Xtime);
			break1check = time1type;
			break2check = time2type;

			if (time1type) {
				chkBreak11.Font = colors.FONT_LABEL_SCH_NORMAL;
				cmbBrk11Pause.Enabled = true;
				cmbBrk11Resume.Enabled = true;
				for (int i = 0; i < cmbBrk11Pause.Items.Count; i++) {
					if (cmbBrk11Pause.Items[i].ToString() == starttime1.ToString("HH:mm")) {
						cmbBrk11Pause.SelectedIndex = i;
						break;
					}
				}
				for (int j = 0; j < cmbBrk11Resume.Items.Count; j++) {
					if (cmbBrk11Resume.Items[j].ToString() == endtime1.ToString("HH:mm")) {
						cmbBrk11Resume.SelectedIndex = j;
						break;
					}
				}
			} else {
				chkBreak11.Font = colors.FONT_LABEL_SCH_NORMAL;
				chkBreak11.Checked = true;
				int index1 = cmbBrk11Pause.Items.IndexOf("00:00");
				cmbBrk11Pause.SelectedIndex = index1;
				cmbBrk11Resume.SelectedIndex = 75;
			}
			Filtertimedifference(cmbBrk11Pause.SelectedItem.ToString(), cmbBrk11Resume.SelectedItem.ToString());

			Rebindstarttime();

			if (time2type) {
				chkBreak12.Font = colors.FONT_LABEL_SCH_NORMAL;
				lblbrk12pause.Font = colors.FONT_LABEL_SCH_NORMAL;
				lblbrk12resume.Font = colors.FONT_LABEL_SCH_NORMAL;
				for (int i = 0; i < cmbBrk12Pause.Items.Count; i++) {
					if (cmbBrk12Pause.Items[i].ToString() == endtime2.ToString("HH:mm")) {
						cmbBrk12Pause.SelectedIndex = i;
						break;
					}
				}
				for (int j = 0; j < cmbBrk12Resume.Items.Count; j++) {
					if (cmbBrk12Resume.Items[j].ToString() == starttime2.ToString("HH:mm")) {
						cmbBrk12Resume.SelectedIndex = j;
						break;
					}
				}
			} else {
				chkBreak12.Font = colors.FONT_LABEL_SCH_NORMAL;
				lblbrk12pause.Font = colors.FONT_LABEL_SCH_NORMAL;
				lblbrk12resume.Font = colors.FONT_LABEL_SCH_NORMAL;
				cmbBrk12Pause.SelectedIndex = -1;
				cmbBrk12Resume.SelectedIndex = -1;
			}
			chkBreak11.Checked = time1type;


			intFreq = TYPE;
			if (TYPE == 1)
				rbDaily.Checked = true;
			else if (TYPE == 2) {
				for (int i = 0; i < daysofweek.Length; i++) {
					chkweeks[i] = daysofweek[i];
					chkweekstemp[i] = daysofweek[i];
				}
				rbWeekly.Checked = true;
			} else if (TYPE == 3) {
				for (int i = 0; i < monthsofyear.Length; i++) {
					chkmonths[i] = monthsofyear[i];
					chkmonthstemp[i] = monthsofyear[i];
				}
				rbMonthly.Checked = true;
			} else if (TYPE == 4)
				rbOnceonly.Checked = true;
			if (time2type) {
				chkBreak12.Checked = true;
				cmbBrk12Pause.Enabled = true;
				cmbBrk12Resume.Enabled = true;
			} else {
				chkBreak12.Checked = false;
				cmbBrk12Pause.Enabled = false;
				cmbBrk12Resume.Enabled = false;
			}

			cmbBrk22Pause.SelectedIndex = -1;
			cmbBrk22Resume.SelectedIndex = -1;
			switch (TYPE) {
				case 1:
					chkEvery.Checked = false;
					chkFirst.Checked = false;
					chkSecond.Checked = false;
					chkThird.Checked = false;
					chkFourth.Checked = false;
					chkFifth.Checked = false;
					chkSunday.Checked = false;
					chkMonday.Checked = false;
					chkTuesday.Checked = false;
					chkwednesday.Checked = false;
					chkThursday.Checked = false;
					chkFriday.Checked = false;
					chkSaturday.Checked = false;
					break;

				case 2:
					chkEvery.Checked = true;
					chkFirst.Checked = false;
					chkSecond.Checked = false;
					chkThird.Checked = false;
					chkFourth.Checked = false;
					chkFifth.Checked = false;
					chkSunday.Checked = daysofweek[0];
					chkMonday.Checked = daysofweek[1];
					chkTuesday.Checked = daysofweek[2];
					chkwednesday.Checked = daysofweek[3];
					chkThursday.Checked = daysofweek[4];
					chkFriday.Checked = daysofweek[5];
					chkSaturday.Checked = daysofweek[6];
					break;

				case 3:
					chkEvery.Checked = false;
					chkFirst.Checked = monthsofyear[1];
					chkSecond.Checked = monthsofyear[2];
					chkThird.Checked = monthsofyear[3];
					chkFourth.Checked = monthsofyear[4];
					chkFifth.Checked = monthsofyear[5];
					chkSunday.Checked = daysofweek[0];
					chkMonday.Checked = daysofweek[1];
					chkTuesday.Checked = daysofweek[2];
					chkwednesday.Checked = daysofweek[3];
					chkThursday.Checked = daysofweek[4];
					chkFriday.Checked = daysofweek[5];
					chkSaturday.Checked = daysofweek[6];
					break;

				case 4:
					dtpOnceonly.Visible = true;
					dtpOnceonly.Value = Xtime.Date;
					chkEvery.Checked = false;
					chkFirst.Checked = false;
					chkSecond.Checked = false;
					chkThird.Checked = false;
					chkFourth.Checked = false;
					chkFifth.Checked = false;
					chkSunday.Checked = false;
					chkMonday.Checked = false;
					chkTuesday.Checked = false;
					chkwednesday.Checked = false;
					chkThursday.Checked = false;
					chkFriday.Checked = false;
					chkSaturday.Checked = false;
					break;

				default:
					chkEvery.Checked = false;
					chkFirst.Checked = false;
					chkSecond.Checked = false;
					chkThird.Checked = false;
					chkFourth.Checked = false;
					chkFifth.Checked = false;
					chkSunday.Checked = false;
					chkMonday.Checked = false;
					chkTuesday.Checked = false;
					chkwednesday.Checked = false;
					chkThursday.Checked = false;
					chkFriday.Checked = false;
					chkSaturday.Checked = false;
					break;

			}

			switch (TYPE) {
				case 1:
					skipclick = true;
					rbDaily.Checked = true;
					skipclick = false;
					break;

				case 2:
					skipclick = true;
					rbWeekly.Checked = true;
					skipclick = false;
					break;

				case 3:
					skipclick = true;
					rbMonthly.Checked = true;
					skipclick = false;
					break;

				case 4:
					skipclick = true;
					rbOnceonly.Checked = true;
					skipclick = false;
					break;

				default:
					skipclick = true;
					rbDaily.Checked = true;
					skipclick = false;
					break;
			}
		} catch (Exception ex) {
			Logs.WriteLog("Excp(Bindcontrols()) - Ex : " + ex.Message);
		} finally {
			bLoading = false;
		}
	}

	private void BindStartTime()
	{
		try {
			double i = 24;
			int j = 0;
			string strtime = "";
			lsttime.Clear();
			cmbBrk11Pause.Items.Clear();
			cmbBrk11Resume.Items.Clear();
			cmbBrk12Pause.Items.Clear();
			cmbBrk12Resume.Items.Clear();
			cmbBrk21Pause.Items.Clear();
			cmbBrk21Resume.Items.Clear();
			cmbBrk22Pause.Items.Clear();
			cmbBrk22Resume.Items.Clear();

			for (int x = 0; x < 96; x++) {
				j = j + 1;
				if (j > 4)
					j = 1;
				if (j == 1)
					i -= 0.55;
				else
					i -= 0.15;
				strtime = i.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture).Replace(".", ":");
				if (!(strtime.Contains(":")))
					strtime = strtime + ":00";
				if (i < 10)
					strtime = "0" + strtime;
				if (strtime.Length < 5)
					strtime = strtime + "0";
				lsttime.Add(strtime);
				cmbBrk11Pause.Items.Add(strtime);
				cmbBrk11Resume.Items.Add(strtime);

				cmbBrk12Pause.Items.Add(strtime);
				cmbBrk12Resume.Items.Add(strtime);

				cmbBrk21Pause.Items.Add(strtime);
				cmbBrk21Resume.Items.Add(strtime);

				cmbBrk22Pause.Items.Add(strtime);
				cmbBrk22Resume.Items.Add(strtime);
			}
		} catch (Exception ex) {
			Logs.WriteLog("Excp(BindStartTime()) - Ex : " + ex.Message.ToString());
		} finally {
		}
	}

#if false // repeat: EditForm and ControlStyle build from frmPauseBackupSettings.cs
	private void EditForm()
	{
		try {
			bool allfalse = false;
			int isdaily = 0;
			bool weekfalse = false;
			bool monthfalse = false;

			allfalse = true;
			if (rbDaily.Checked)
				isdaily = 0;
			else if (rbWeekly.Checked)
				isdaily = 1;
			else if (rbMonthly.Checked)
				isdaily = 2;
			else if (rbOnceonly.Checked)
				isdaily = 3;
			switch (isdaily) {
				case 0:
					allfalse = true;
					monthfalse = false;
					weekfalse = false;
					break;

				case 1:
					allfalse = false;
					weekfalse = true;
					if (chkSunday.Checked) {
						allfalse = true;
						monthfalse = false;
						weekfalse = false;
					} else if (chkMonday.Checked) {
						allfalse = true;
						monthfalse = false;
						weekfalse = false;
					} else if (chkTuesday.Checked) {
						allfalse = true;
						monthfalse = false;
						weekfalse = false;
					} else if (chkwednesday.Checked) {
						allfalse = true;
						monthfalse = false;
						weekfalse = false;
					} else if (chkThursday.Checked) {
						allfalse = true;
						monthfalse = false;
						weekfalse = false;
					} else if (chkFriday.Checked) {
						allfalse = true;
						monthfalse = false;
						weekfalse = false;
					} else if (chkSaturday.Checked) {
						allfalse = true;
						monthfalse = false;
						weekfalse = false;
					}
					break;

				case 2:
					allfalse = false;
					monthfalse = true;
					if (chkEvery.Checked) {
						allfalse = true;
						monthfalse = false;
					} else if (chkFirst.Checked) {
						allfalse = true;
						monthfalse = false;
					} else if (chkSecond.Checked) {
						allfalse = true;
						monthfalse = false;
					} else if (chkThird.Checked) {
						allfalse = true;
						monthfalse = false;
					} else if (chkFourth.Checked) {
						allfalse = true;
						monthfalse = false;
					} else if (chkFifth.Checked) {
						allfalse = true;
						monthfalse = false;
					}


					weekfalse = true;
					if (chkSunday.Checked) {
						allfalse = true;
						weekfalse = false;
					} else if (chkMonday.Checked) {
						allfalse = true;
						weekfalse = false;
					} else if (chkTuesday.Checked) {
						allfalse = true;
						weekfalse = false;
					} else if (chkwednesday.Checked) {
						allfalse = true;
						weekfalse = false;
					} else if (chkThursday.Checked) {
						allfalse = true;
						weekfalse = false;
					} else if (chkFriday.Checked) {
						allfalse = true;
						weekfalse = false;
					} else if (chkSaturday.Checked) {
						allfalse = true;
						weekfalse = false;
					}
					break;

				case 3:
					break;

				case 5:
					break;

			}

			if (weekfalse) {
				chkSunday.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkMonday.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkTuesday.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkwednesday.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkThursday.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkFriday.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkSaturday.ForeColor = colors.COLOR_MANDATORY_ERROR;
			} else {
				chkSunday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkMonday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkTuesday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkwednesday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkThursday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkFriday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkSaturday.ForeColor = colors.COLOR_MANDATORY_NORMAL;
			}
			if (monthfalse) {
				chkEvery.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkFirst.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkSecond.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkThird.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkFourth.ForeColor = colors.COLOR_MANDATORY_ERROR;
				chkFifth.ForeColor = colors.COLOR_MANDATORY_ERROR;
			} else {
				chkEvery.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkFirst.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkSecond.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkThird.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkFourth.ForeColor = colors.COLOR_MANDATORY_NORMAL;
				chkFifth.ForeColor = colors.COLOR_MANDATORY_NORMAL;
			}


		} catch (Exception ex) {
			Logs.WriteLog("Excp(EditForm()) - Ex : " + ex.Message.ToString());
		} finally {
		}

	}

	private void ControlStyle()
	{
		try {
			dgvPause.DefaultCellStyle.Font = colors.FONT_INPUT_CONTROLS;
			dgvPause.DefaultCellStyle.ForeColor = colors.FORE_COLOR_BLACK;
			dgvPause.DefaultCellStyle.BackColor = colors.BACK_COLOR_WHITE;
			dgvPause.BackgroundColor = colors.BACK_COLOR_WHITE;
			gbperiods.BackColor = colors.FORE_COLOR_WHITE;
			gbperiods.Font = colors.FONT_LABEL_SCH_NORMAL;
			gbperiods.ForeColor = colors.FORE_COLOR_RGB;

			gbBreaks.BackColor = colors.FORE_COLOR_WHITE;
			gbBreaks.Font = colors.FONT_LABEL_SCH_NORMAL;
			gbBreaks.ForeColor = colors.FORE_COLOR_RGB;
			tabSchedulepause.ForeColor = colors.FORE_COLOR_BLACK;
			tabSchedulepause.Font = colors.FONT_LABEL_SCH_NORMAL;
			tabSchedulepause.BackColor = colors.BACK_COLOR_WHITE;
			pnltopPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;
			this.BackColor = colors.PANEL_BACK_COLOR_RGB;
			pnlBody.BorderStyle = System.Windows.Forms.BorderStyle.None;
			pnlBody.BackColor = colors.BACK_COLOR_WHITE;

			lbtnClose.BackColor = colors.BACK_COLOR_RGB;
			lbtnClose.Font = colors.FONT_CLOSE_BTN;
			lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
			lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
			lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
			lbtnClose.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;

			lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
			lblHeader.Font = colors.FONT_TOPBAR;
			lblHeader.BackColor = colors.BACK_COLOR_RGB;

			lblbrk11pause.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk11pause.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk11pause.BackColor = colors.BACK_COLOR_WHITE;

			lblbrk11resume.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk11resume.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk11resume.BackColor = colors.BACK_COLOR_WHITE;

			lblbrk12pause.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk12pause.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk12pause.BackColor = colors.BACK_COLOR_WHITE;

			lblPrompt.ForeColor = colors.FORE_COLOR_BLACK;
			lblPrompt.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblPrompt.BackColor = colors.BACK_COLOR_WHITE;

			lblbrk12resume.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk12resume.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk12resume.BackColor = colors.BACK_COLOR_WHITE;

			lblbrk21pause.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk21pause.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk21pause.BackColor = colors.BACK_COLOR_WHITE;

			lblbrk21resume.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk21resume.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk21resume.BackColor = colors.BACK_COLOR_WHITE;

			lblbrk22pause.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk22pause.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk22pause.BackColor = colors.BACK_COLOR_WHITE;

			lblbrk22resume.ForeColor = colors.FORE_COLOR_BLACK;
			lblbrk22resume.Font = colors.FONT_LABEL_SCH_NORMAL;
			lblbrk22resume.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk11Pause.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk11Pause.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk11Pause.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk11Resume.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk11Resume.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk11Resume.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk12Pause.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk12Pause.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk12Pause.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk12Resume.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk12Resume.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk12Resume.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk21Pause.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk21Pause.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk21Pause.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk21Resume.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk21Resume.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk21Resume.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk22Pause.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk22Pause.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk22Pause.BackColor = colors.BACK_COLOR_WHITE;

			cmbBrk22Resume.ForeColor = colors.FORE_COLOR_BLACK;
			cmbBrk22Resume.Font = colors.FONT_INPUT_CONTROLS;
			cmbBrk22Resume.BackColor = colors.BACK_COLOR_WHITE;

			dtpOnceonly.ForeColor = colors.FORE_COLOR_BLACK;
			dtpOnceonly.Font = colors.FONT_INPUT_CONTROLS;
			dtpOnceonly.BackColor = colors.BACK_COLOR_WHITE;

			dtpPauseDay.ForeColor = colors.FORE_COLOR_BLACK;
			dtpPauseDay.Font = colors.FONT_INPUT_CONTROLS;
			dtpPauseDay.BackColor = colors.BACK_COLOR_WHITE;

			btnAdditems.BackColor = colors.BACK_COLOR_WHITE;
			btnAdditems.Font = colors.FONT_LABEL_SCH_NORMAL;
			btnAdditems.ForeColor = colors.FORE_COLOR_RGB;
			btnAdditems.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
			btnAdditems.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
			btnAdditems.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

			btnApply.BackColor = colors.BACK_COLOR_WHITE;
			btnApply.Font = colors.FONT_LABEL_SCH_NORMAL;
			btnApply.ForeColor = colors.FORE_COLOR_RGB;
			btnApply.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
			btnApply.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
			btnApply.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

			btnAdditems.BackColor = colors.BACK_COLOR_WHITE;
			btnAdditems.Font = colors.FONT_LABEL_SCH_NORMAL;
			btnAdditems.ForeColor = colors.FORE_COLOR_RGB;
			btnAdditems.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
			btnAdditems.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
			btnAdditems.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

			btncancel.BackColor = colors.BACK_COLOR_WHITE;
			btncancel.Font = colors.FONT_LABEL_SCH_NORMAL;
			btncancel.ForeColor = colors.FORE_COLOR_RGB;
			btncancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
			btncancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
			btncancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

			chkBreak11.ForeColor = colors.FORE_COLOR_BLACK;
			chkBreak11.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkBreak11.BackColor = colors.BACK_COLOR_WHITE;

			chkBreak12.ForeColor = colors.FORE_COLOR_BLACK;
			chkBreak12.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkBreak12.BackColor = colors.BACK_COLOR_WHITE;

			chkEvery.ForeColor = colors.FORE_COLOR_BLACK;
			chkEvery.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkEvery.BackColor = colors.BACK_COLOR_WHITE;

			chkFifth.ForeColor = colors.FORE_COLOR_BLACK;
			chkFifth.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkFifth.BackColor = colors.BACK_COLOR_WHITE;

			chkFirst.ForeColor = colors.FORE_COLOR_BLACK;
			chkFirst.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkFirst.BackColor = colors.BACK_COLOR_WHITE;

			chkFourth.ForeColor = colors.FORE_COLOR_BLACK;
			chkFourth.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkFourth.BackColor = colors.BACK_COLOR_WHITE;

			chkFriday.ForeColor = colors.FORE_COLOR_BLACK;
			chkFriday.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkFriday.BackColor = colors.BACK_COLOR_WHITE;

			chkMonday.ForeColor = colors.FORE_COLOR_BLACK;
			chkMonday.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkMonday.BackColor = colors.BACK_COLOR_WHITE;

			chkSaturday.ForeColor = colors.FORE_COLOR_BLACK;
			chkSaturday.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkSaturday.BackColor = colors.BACK_COLOR_WHITE;

			chkSecond.ForeColor = colors.FORE_COLOR_BLACK;
			chkSecond.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkSecond.BackColor = colors.BACK_COLOR_WHITE;

			chkSunday.ForeColor = colors.FORE_COLOR_BLACK;
			chkSunday.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkSunday.BackColor = colors.BACK_COLOR_WHITE;

			chkThird.ForeColor = colors.FORE_COLOR_BLACK;
			chkThird.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkThird.BackColor = colors.BACK_COLOR_WHITE;

			chkThursday.ForeColor = colors.FORE_COLOR_BLACK;
			chkThursday.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkThursday.BackColor = colors.BACK_COLOR_WHITE;

			chkTuesday.ForeColor = colors.FORE_COLOR_BLACK;
			chkTuesday.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkTuesday.BackColor = colors.BACK_COLOR_WHITE;

			chkwednesday.ForeColor = colors.FORE_COLOR_BLACK;
			chkwednesday.Font = colors.FONT_LABEL_SCH_NORMAL;
			chkwednesday.BackColor = colors.BACK_COLOR_WHITE;

			pnlperiods.ForeColor = colors.FORE_COLOR_BLACK;
			pnlperiods.Font = colors.FONT_LABEL_SCH_NORMAL;
			pnlperiods.BackColor = colors.BACK_COLOR_WHITE;

			pnlbreaks.ForeColor = colors.FORE_COLOR_BLACK;
			pnlbreaks.Font = colors.FONT_LABEL_SCH_NORMAL;
			pnlbreaks.BackColor = colors.BACK_COLOR_WHITE;

			pnlTimeBreaks.ForeColor = colors.FORE_COLOR_BLACK;
			pnlTimeBreaks.Font = colors.FONT_LABEL_SCH_NORMAL;
			pnlTimeBreaks.BackColor = colors.BACK_COLOR_WHITE;


		} catch (Exception ex) {
			Logs.WriteLog("Excp(ControlStyle()) - Ex : " + ex.Message.ToString());
		} finally {
		}

	}
#endif

}
}
