#region Namespace Import
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using System.ServiceProcess;
using Microsoft.VisualBasic;
#endregion

#pragma warning disable 219

namespace rClient
{
    public partial class frmPauseBackupSettings : System.Windows.Forms.Form
    {
        #region DND settings
        ////Do not disturb settings

#if false // repeat: SaveBackupPausesettings and Switch build from frmPauseBackupSettings.cs
        /// <summary>
        /// Description: To save the data to the Pauseschedule Table
        /// </summary>
        ///  <param name="setnameid">buSetID</param>  <param name="RescheduleDate">Reschedule date</param>    <param name="iFrequency">intoptFreq</param>  <param name="sBackupperiod">speriods</param>  <param name="weekdays">sday</param>  <param name="break1">bisbreak1</param>    <param name="Break1Pause">dtp1from</param>  <param name="Break1Resume">dtp1to</param>  <param name="break2">bisbreak2</param>    <param name="Break2Pause">dtp2from</param>  <param name="Break2Resume">dtp2to</param>  <param name="bstatus">DND enable</param> <param name="CreationDate"></param>  <param name="UpdatedDate"></param>
        private void SaveBackupPausesettings(int setnameid, DateTime RescheduleDate, int iFrequency, string sBackupperiod, string weekdays, bool break1, DateTime Break1Pause, DateTime Break1Resume, bool break2, DateTime Break2Pause, DateTime Break2Resume, bool bstatus, DateTime CreationDate, DateTime UpdatedDate)
        {
            INIFile newRegkeys = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            int intrtn = 0;
            string insQuery = string.Empty;
            DBModule dbOps = new DBModule();
            System.Data.DataTable dt_Data = new System.Data.DataTable();
            int newstatus = bstatus == false ? 0 : 1;
            int break11 = break1 == false ? 0 : 1;
            int break21 = break2 == false ? 0 : 1;
            // When break 2 is off, its times are stored as the 01/01/1900 placeholder instead of
            // whatever the controls held.
            Break2Pause = break21 == 1 ? Break2Pause : Convert.ToDateTime("01/01/1900");
            Break2Resume = break21 == 1 ? Break2Resume : Convert.ToDateTime("01/01/1900");
            // The existence check uses Global.SchedulestartupsetID, not setnameid. It decides
            // whether that set already has its weekly row (Frequency > 0).
            string query = "Select COUNT(*) from [PauseSchedule] Where [Frequency] > 0 AND [SetNameID] = " + Global.SchedulestartupsetID + "";
            int _CALCULATION = Convert.ToInt32(dbOps.get_Scalar(query));
            dt_Data = dbOps.get_Data(query);
            // If a weekly row exists, it is updated in place. Otherwise a new one is inserted, so
            // each set keeps at most one weekly row.
            if (_CALCULATION > 0)
            {
                if (Global.intDBType == 0)
                {
                    // The subquery must yield one ID, which relies on the single weekly row per
                    // set kept above. With DB type 0, dates are written with the default DateTime
                    // text of the current culture. Type 1 uses the fixed "MM/dd/yyyy HH:mm" form.
                    insQuery = "UPDATE [PauseSchedule] SET [SetnameID] = '" + setnameid + "',[RescheduleDate] ='" + RescheduleDate + "',[Frequency] ='" + iFrequency + "',[Periods] ='" + sBackupperiod + "',[Days] ='" + weekdays + "',[Break1] ='" + break11  + "',[Break1Pause] ='" + Break1Pause + "',[Break1Resume] ='" + Break1Resume + "',[Break2] ='" + break21 + "',[Break2Pause] ='" + Break2Pause + "',[Break2Resume] ='" + Break2Resume + "',[Status] ='" + newstatus + "',[CreationDate] ='" + CreationDate + "',[UpdatedDate] ='" + UpdatedDate + "' Where [ID] = (Select [ID] From [PauseSchedule] Where [Frequency] > 0 AND [SetNameID] = " + Global.SchedulestartupsetID + ")";
                }
                else if (Global.intDBType == 1)
                {
                    insQuery = "UPDATE [PauseSchedule] SET [SetnameID] = '" + setnameid + "',[RescheduleDate] ='" + RescheduleDate.ToString("MM/dd/yyyy") + "',[Frequency] ='" + iFrequency + "',[Periods] ='" + sBackupperiod + "',[Days] ='" + weekdays + "',[Break1] ='" + break11  + "',[Break1Pause] ='" + Break1Pause.ToString("MM/dd/yyyy HH:mm") + "',[Break1Resume] ='" + Break1Resume.ToString("MM/dd/yyyy HH:mm") + "',[Break2] ='" + break21 + "',[Break2Pause] ='" + Break2Pause.ToString("MM/dd/yyyy HH:mm") + "',[Break2Resume] ='" + Break2Resume.ToString("MM/dd/yyyy HH:mm") + "',[Status] ='" + newstatus + "',[CreationDate] ='" + CreationDate.ToString("MM/dd/yyyy HH:mm") + "',[UpdatedDate] ='" + UpdatedDate.ToString("MM/dd/yyyy HH:mm") + "' Where [ID] = (Select [ID] From [PauseSchedule] Where [Frequency] > 0 AND [SetNameID] = " + Global.SchedulestartupsetID + ")";
                }
            }
            else
            {
                // A freshly inserted row gets the 01/01/1900 placeholder as UpdatedDate.
                UpdatedDate = Convert.ToDateTime("01/01/1900");
                if (Global.intDBType == 0)
                {
                    insQuery = "INSERT INTO [PauseSchedule] (SetNameID,RescheduleDate,Frequency,Periods,Days,Break1,Break1Pause,Break1Resume,Break2,Break2Pause,Break2Resume,Status,CreationDate,UpdatedDate)  VALUES ('" + setnameid + "','" + RescheduleDate + "','" + iFrequency + "','" + sBackupperiod + "','" + weekdays + "','" + break11 + "','" + Break1Pause + "','" + Break1Resume + "','" + break21 + "','" + Break2Pause + "','" + Break2Resume + "','" + newstatus + "','" + CreationDate + "','" + UpdatedDate + "')";
                }
                else if (Global.intDBType == 1)
                {
                    insQuery = "INSERT INTO [PauseSchedule] (SetNameID,RescheduleDate,Frequency,Periods,Days,Break1,Break1Pause,Break1Resume,Break2,Break2Pause,Break2Resume,Status,CreationDate,UpdatedDate)  VALUES ('" + setnameid + "','" + RescheduleDate.ToString("MM/dd/yyyy") + "','" + iFrequency + "','" + sBackupperiod + "','" + weekdays + "','" + break11  + "','" + Break1Pause.ToString("MM/dd/yyyy HH:mm") + "','" + Break1Resume.ToString("MM/dd/yyyy HH:mm") + "','" + break21 + "','" + Break2Pause.ToString("MM/dd/yyyy HH:mm") + "','" + Break2Resume.ToString("MM/dd/yyyy HH:mm") + "','" + newstatus + "','" + CreationDate.ToString("MM/dd/yyyy HH:mm") + "','" + UpdatedDate.ToString("MM/dd/yyyy HH:mm") + "')";
                }
            }
            Logs.WriteLog("QUERY [SaveBackupPausesettings()] : " + insQuery, (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
            // If update_Data throws, intrtn stays 0, so the finally block takes the failure
            // branch.
            try { intrtn = dbOps.update_Data(insQuery); }
            catch (Exception ex) { Logs.WriteLog("Excp(SaveBackupPausesettings()) - Ex : " + ex.Message.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg); }
            finally
            {
                // Success requires at least one affected row. Only then does the exceptions link
                // appear and Apply and Cancel hide.
                if (intrtn > 0)
                {
                    lnkaddExceptions.Visible = true;
                    // The exceptions tab is added only while a single page exists, so saving again
                    // does not add it twice.
                    if (tabSchedulepause.TabPages.Count == 1) tabSchedulepause.TabPages.Add(tbpageResetpause);
                    lblPrompt.Visible = true;
                    lblPrompt.ForeColor = Color.Green;
                    lblPrompt.Text = newRegkeys.IniReadValue("frmschedulepausesettings", "Msgtxt1", "DND settings saved successfully.");
                    btnApply.Visible = false;
                    btncancel.Visible = false;
                }
                else
                {
                    lnkaddExceptions.Visible = false;
                    Logs.WriteLog("Excp(SaveBackupPausesettings()) - Ex : Unable to update records", (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
                }
                dbOps = null;
                this.Refresh();
            }
        }

        /// <summary>
        /// Sets the character at the given index to "1", or to "0" when Rev is set
        /// </summary>
        /// <returns>strlock with the changed character</returns>
        private string Switch(string strlock, int Index, bool Rev)
        {
            try
            {
                if (!Rev)
                    strlock = strlock.Remove(Index, 1).Insert(Index, "1");
                else
                    strlock = strlock.Remove(Index, 1).Insert(Index, "0");
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(Switch()) - Ex : " + ex.Message.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
                Logs.WriteLog("Switch() => strlock : " + strlock.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
                Logs.WriteLog("Switch() => Index : " + Index.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
                Logs.WriteLog("Switch() => Rev : " + Rev.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
            }
            finally { }

            return strlock;
        }
#endif

        /// <summary>
        /// To get details of selected set and enable disable controls based on the databse records
        /// </summary>
        /// <param name="buSetID">Selected backup set</param>
        private void SetScheduleCtls(int buSetID, ref int intoptFreq, ref bool[] arrchkFreq, ref bool[] arrchkWeekdays, ref DateTime setdate, ref bool break1, ref bool break2, ref DateTime pausebackup, ref DateTime resumebackup, ref DateTime pausebackup2, ref DateTime resumebackup2, ref DateTime resdate)
        {

            string strQuery = "";
            System.Data.DataTable dtable = new System.Data.DataTable();
            DBModule dbOps = new DBModule();
            string speriods = string.Empty;
            string days = string.Empty;
            try
            {
                // Reads the set's weekly row. Exception rows (Frequency 0) are excluded.
                strQuery = "Select * From [PauseSchedule] Where [Frequency] > 0 AND  [SetNameID] = " + buSetID + "";
                dtable = dbOps.get_Data(strQuery);

                if (dtable != null && dtable.Rows.Count > 0)
                {
                    bdatafound = true;
                    // A non-numeric Frequency falls back to 1.
                    if (Common.IsNumeric(dtable.Rows[0]["Frequency"].ToString()))
                        intoptFreq = Convert.ToInt32(dtable.Rows[0]["Frequency"].ToString());
                    else
                        intoptFreq = 1;

                    id = dtable.Rows[0]["ID"] != DBNull.Value ? Convert.ToInt64(dtable.Rows[0]["ID"]) : 0;
                    // Missing Periods and Days default to six and seven zero flags. arrchkFreq and
                    // arrchkWeekdays must be at least as long as the stored strings. An extra
                    // character throws inside the loop, is logged by the catch below, and leaves
                    // the later outputs unset.
                    speriods = dtable.Rows[0]["Periods"] != DBNull.Value ? dtable.Rows[0]["Periods"].ToString() : "000000";
                    days = dtable.Rows[0]["Days"] != DBNull.Value ? dtable.Rows[0]["Days"].ToString() : "0000000";
                    resdate = dtable.Rows[0]["RescheduleDate"] != DBNull.Value ? Convert.ToDateTime(dtable.Rows[0]["RescheduleDate"]) : Convert.ToDateTime("01/01/1900");
                    char[] chars = speriods.ToCharArray();
                    char[] chars1 = days.ToCharArray();
                    for (int len = 0; len < chars.Length; len++)
                    {
                        // Only '0' clears a flag. Any other character sets it.
                        if (chars[len] == '0')
                        {
                            arrchkFreq[len] = Convert.ToBoolean(0);
                        }
                        else
                        {
                            arrchkFreq[len] = Convert.ToBoolean(1);
                        }
                    }
                    for (int len = 0; len < chars1.Length; len++)
                    {
                        if (chars1[len] == '0')
                        {
                            arrchkWeekdays[len] = Convert.ToBoolean(0);
                        }
                        else
                        {
                            arrchkWeekdays[len] = Convert.ToBoolean(1);
                        }
                    }
                    // The unboxing cast needs the column to arrive as a bool. Any other boxed type
                    // throws InvalidCastException, which the catch below logs.
                    break1 = dtable.Rows[0]["Break1"] != DBNull.Value ? (Boolean)(dtable.Rows[0]["Break1"]) : false;
                    break2 = dtable.Rows[0]["Break2"] != DBNull.Value ? (Boolean)(dtable.Rows[0]["Break2"]) : false;
                    // Missing break times default to the current time.
                    DateTime strdtp1 = dtable.Rows[0]["Break1Pause"] != DBNull.Value ? Convert.ToDateTime(dtable.Rows[0]["Break1Pause"]) : System.DateTime.Now;
                    DateTime strdtp2 = dtable.Rows[0]["Break1Resume"] != DBNull.Value ? Convert.ToDateTime(dtable.Rows[0]["Break1Resume"]) : System.DateTime.Now;
                    DateTime strdtp3 = dtable.Rows[0]["Break2Pause"] != DBNull.Value ? Convert.ToDateTime(dtable.Rows[0]["Break2Pause"]) : System.DateTime.Now;
                    DateTime strdtp4 = dtable.Rows[0]["Break2Resume"] != DBNull.Value ? Convert.ToDateTime(dtable.Rows[0]["Break2Resume"]) : System.DateTime.Now;
                    pausebackup = strdtp1;
                    resumebackup = strdtp2;
                    pausebackup2 = strdtp3;
                    resumebackup2 = strdtp4;

                    #region -- To store selected day, time to struct --
                    DNDProp.ID = id;
                    DNDProp.Frequency = intoptFreq;
                    DNDProp.Periods = speriods;
                    DNDProp.Days = days;
                    DNDProp.ReSchDate = resdate;
                    // These are the caller's array objects, not copies, so later changes to the
                    // arrays also show through DNDProp.
                    DNDProp.arrPeriods = arrchkFreq;
                    DNDProp.arrDays = arrchkWeekdays;
                    DNDProp.Break1 = break1;
                    DNDProp.Break2 = break2;
                    DNDProp.Pause1 = strdtp1;
                    DNDProp.Pause2 = strdtp3;
                    DNDProp.Resume1 = strdtp2;
                    DNDProp.Resume2 = strdtp4;
                    #endregion
                }
                else
                {
                    // With no weekly row, the ref outputs keep the values the caller passed in.
                    bdatafound = false;
                    bremoved = true;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SetScheduleCtls()) : " + ex.Message.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
                Logs.WriteLog("SetScheduleCtls() => buSetID : " + buSetID.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
            }
            finally { }
        }

        /// <summary>
        /// Inserts one single-date exception and then reloads the exception grid. An exception row
        /// is marked by Frequency 0 and all-zero Periods and Days. Disabled breaks and UpdatedDate
        /// are stored as 01/01/1900.
        /// </summary>
        private void Saveexceptionldays(int setnameid, DateTime RescheduleDate, bool break1, DateTime Break1Pause, DateTime Break1Resume, bool break2, DateTime Break2Pause, DateTime Break2Resume, bool bstatus, DateTime CreationDate, DateTime UpdatedDate)
        {
            try
            {
                INIFile iniculture = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
                DBModule dbOps = new DBModule();
                System.Data.DataTable dt_Data = new System.Data.DataTable();
                string insQuery = "";
                int break11 = break1 == false ? 0 : 1;
                int break21 = break2 == false ? 0 : 1;
                int newstatus = bstatus == false ? 0 : 1;
                Break1Pause = break11 == 1 ? Break1Pause : Convert.ToDateTime("01/01/1900");
                Break1Resume = break11 == 1 ? Break1Resume : Convert.ToDateTime("01/01/1900");
                Break2Pause = break21 == 1 ? Break2Pause : Convert.ToDateTime("01/01/1900");
                Break2Resume = break21 == 1 ? Break2Resume : Convert.ToDateTime("01/01/1900");
                UpdatedDate = Convert.ToDateTime("01/01/1900");
                if (Global.intDBType == 0)
                {
                    // RescheduleDate is written as a date only ("MM/dd/yyyy"). AddExceptions
                    // compares against this format when it checks for an existing exception.
                    insQuery = "INSERT INTO [PauseSchedule] (SetNameID,RescheduleDate,Frequency,Periods,Days,Break1,Break1Pause,Break1Resume,Break2,Break2Pause,Break2Resume,Status,CreationDate,UpdatedDate)  VALUES ('" + setnameid + "','" + RescheduleDate.ToString("MM/dd/yyyy") + "','" + 0 + "',000000,0000000,'" + break11 + "','" + Break1Pause + "','" + Break1Resume + "','" + break21 + "','" + Break2Pause + "','" + Break2Resume + "','" + Convert.ToInt32(bstatus) + "','" + CreationDate + "','" + UpdatedDate + "')";
                }
                else if (Global.intDBType == 1)
                {
                    insQuery = "INSERT INTO [PauseSchedule] (SetNameID,RescheduleDate,Frequency,Periods,Days,Break1,Break1Pause,Break1Resume,Break2,Break2Pause,Break2Resume,Status,CreationDate,UpdatedDate)  VALUES ('" + setnameid + "','" + RescheduleDate.ToString("MM/dd/yyyy") + "','" + 0 + "',000000,0000000,'" + break11 +"','" + Break1Pause.ToString("MM/dd/yyyy HH:mm") + "','" + Break1Resume.ToString("MM/dd/yyyy HH:mm") + "','" + break21 + "','" + Break2Pause.ToString("MM/dd/yyyy HH:mm") + "','" + Break2Resume.ToString("MM/dd/yyyy HH:mm") + "','" + Convert.ToInt32(bstatus) + "','" + CreationDate.ToString("MM/dd/yyyy HH:mm")+ "','" + UpdatedDate.ToString("MM/dd/yyyy HH:mm") + "')";
                }

                Logs.WriteLog("QUERY [SaveBackupPausesettings()] : " + insQuery, (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
                // An insert failure is only logged. The finally block still reloads the grid from
                // the database.
                try { int intrtn = dbOps.update_Data(insQuery); }
                catch (Exception ex) { Logs.WriteLog("Excp(SaveBackupPausesettings()) - Ex : " + ex.Message.ToString(), (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg); }
                finally
                {
                    // Lists every single-date exception row (Frequency 0) for the set. The rows
                    // are read by position below, so the column order here must stay: 0 ID, 1
                    // date, 2 to 5 break times, 7 Break1, 8 Break2.
                    insQuery = "SELECT [ID],[RescheduleDate] as [Date],[Break1Pause] as [Pause1],[Break1Resume ] as [Resume1],[Break2Pause] as [Pause2],[Break2Resume] as [Resume2],[Status] as [Enable],[Break1],[Break2] From [PauseSchedule] Where [Frequency]=0  AND [SetnameID] = " + Global.SchedulestartupsetID + "";
                    dt_Data = dbOps.get_Data(insQuery);

                    DataTable dt = new System.Data.DataTable();
                    System.Data.DataColumn blnSelect = new System.Data.DataColumn("Select", typeof(bool));
                    System.Data.DataColumn blnorderid = new System.Data.DataColumn("ID", typeof(Int64));
                    System.Data.DataColumn datetimeDate = new System.Data.DataColumn("Date", typeof(string));
                    System.Data.DataColumn startTime1 = new System.Data.DataColumn("Pause1", typeof(string));
                    System.Data.DataColumn EndTime1 = new System.Data.DataColumn("Resume1", typeof(string));
                    System.Data.DataColumn startTime2 = new System.Data.DataColumn("Pause2", typeof(string));
                    System.Data.DataColumn EndTime2 = new System.Data.DataColumn("Resume2", typeof(string));
                    dt.Columns.Add(blnorderid);
                    dt.Columns.Add(datetimeDate);
                    dt.Columns.Add(startTime1);
                    dt.Columns.Add(EndTime1);
                    dt.Columns.Add(startTime2);
                    dt.Columns.Add(EndTime2);
                    DataRow newrow;

                    for (int i = 0; i < dt_Data.Rows.Count; i++)
                    {
                        newrow = dt.NewRow();
                        newrow["ID"] = dt_Data.Rows[i][0];
                        newrow["Date"] = Convert.ToDateTime(dt_Data.Rows[i][1], CultureInfo.InvariantCulture).ToString("MM/dd/yyyy");
                        // A disabled break shows "-" instead of its stored placeholder time.
                        if (Convert.ToBoolean(dt_Data.Rows[i][7]))
                        {
                            newrow["Pause1"] = Convert.ToDateTime(dt_Data.Rows[i][2]).ToString("HH:mm");
                            newrow["Resume1"] = Convert.ToDateTime(dt_Data.Rows[i][3]).ToString("HH:mm");
                        }
                        else
                        {
                            newrow["Pause1"] = "-";
                            newrow["Resume1"] = "-";
                        }
                        if (Convert.ToBoolean(dt_Data.Rows[i][8]))
                        {
                            newrow["Pause2"] = Convert.ToDateTime(dt_Data.Rows[i][4]).ToString("HH:mm");
                            newrow["Resume2"] = Convert.ToDateTime(dt_Data.Rows[i][5]).ToString("HH:mm");
                        }
                        else
                        {
                            newrow["Pause2"] = "-";
                            newrow["Resume2"] = "-";
                        }
                        dt.Rows.Add(newrow);
                    }

                    // The grid's table is rebuilt only when the query returned rows. With none,
                    // dtexceptions and the grid keep what they held before.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        dtexceptions = null;
                        dtexceptions = new DataTable();
                        blnorderid = new System.Data.DataColumn("ID", typeof(Int64));
                        datetimeDate = new System.Data.DataColumn("Date", typeof(string));
                        startTime1 = new System.Data.DataColumn("Pause1", typeof(string));
                        EndTime1 = new System.Data.DataColumn("Resume1", typeof(string));
                        startTime2 = new System.Data.DataColumn("Pause2", typeof(string));
                        EndTime2 = new System.Data.DataColumn("Resume2", typeof(string));
                        dtexceptions.Columns.Add(blnorderid);
                        dtexceptions.Columns.Add(datetimeDate);
                        dtexceptions.Columns.Add(startTime1);
                        dtexceptions.Columns.Add(EndTime1);
                        dtexceptions.Columns.Add(startTime2);
                        dtexceptions.Columns.Add(EndTime2);
                        foreach (DataRow drow in dt.Rows)
                            dtexceptions.Rows.Add(drow.ItemArray);
                    }

                    if (dtexceptions != null && dtexceptions.Rows.Count > 0)
                    {
                        dgvPause.DataSource = dtexceptions.DefaultView;
                        dgvPause.Refresh();
                        #region AddButtoncolumn
                        // Columns added by an earlier reload are removed first, so rebinding never
                        // leaves a duplicate checkbox or Remove column.
                        if (dgvPause.Columns["checkBoxColumn"] != null)
                        { dgvPause.Columns.Remove("checkBoxColumn"); }                       

                        if (dgvPause.Columns["btndelete"] != null)
                            dgvPause.Columns.Remove("btndelete");
                        DataGridViewCheckBoxColumn chkSelectColumn = new DataGridViewCheckBoxColumn();
                        chkSelectColumn.HeaderText = iniculture.IniReadValue("frmschedulepausesettings", "headerselect", "Select");
                        chkSelectColumn.Width = 30;
                        chkSelectColumn.Name = "checkBoxColumn";
                        // The checkbox goes in at index 0, which shifts the bound columns right.
                        // The layout is 0 checkbox, 1 ID, 2 Date, 3 to 6 the pause and resume
                        // times, and 7 the Remove button.
                        dgvPause.Columns.Insert(0, chkSelectColumn);

                        DataGridViewButtonColumn DeleteColumn = new DataGridViewButtonColumn();
                        DeleteColumn.HeaderText = "";
                        DeleteColumn.Text = iniculture.IniReadValue("frmschedulepausesettings", "btnRemove", "Remove");
                        DeleteColumn.Name = "btndelete";
                        DeleteColumn.UseColumnTextForButtonValue = true;
                        DeleteColumn.FlatStyle = FlatStyle.Flat;
                        dgvPause.Columns.Insert(7, DeleteColumn);
                        #endregion
                        dbOps = null;
                        this.Refresh();
                        // Index 1 is the ID column only because the checkbox was inserted at 0
                        // first.
                        dgvPause.Columns[1].Visible = false;
                        dgvPause.Columns["btndelete"].DefaultCellStyle.BackColor = colors.BACK_COLOR_WHITE;
                        dgvPause.Columns["btndelete"].DefaultCellStyle.Font = colors.FONT_LABEL_SCH_NORMAL;
                        dgvPause.Columns["btndelete"].DefaultCellStyle.ForeColor = colors.FORE_COLOR_RGB;
                        dgvPause.Columns["Pause1"].Visible = false;
                        dgvPause.Columns["Resume1"].Visible = false;
                        dgvPause.Columns["Pause2"].Visible = false;
                        dgvPause.Columns["Resume2"].Visible = false;
                        // The date header reuses the date picker's label text, so it follows the
                        // loaded culture.
                        dgvPause.Columns["Date"].HeaderText = lbldatepick.Text;

                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(Saveexceptionldays()) - Ex : " + ex.Message, (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
            }
        }

        /// <summary>
        /// Counts the set's weekly rows (Frequency &gt; 0) and returns true only when one exists. A
        /// non-numeric result or a failing query gives false.
        /// </summary>
        private bool Checexceptionscount()
        {
            bool countvalue = false;
            int count = 0;
            string query = string.Empty;
            query = "Select COUNT(*) from [Pauseschedule] Where [Frequency] > 0 AND [SetnameID] = " + Global.SchedulestartupsetID + "";
            try
            {
                DBModule dbOps = new DBModule();
                string com = dbOps.get_Scalar(query);
                if (int.TryParse(com, out count))
                {
                    if (count > 0)
                        countvalue = true;
                }
                else
                    countvalue = false;
            }
            catch (Exception ex) { }
            return countvalue;
        }


        /// <summary>
        /// Shows Apply and Cancel only for a weekly frequency (above 0) that differs from intFreq
        /// while break 1 is checked. Otherwise the buttons are left as they are.
        /// </summary>
        private void switchFrequency(int frequency)
        {
            if (frequency > 0)
            {
                if (frequency != intFreq)
                {
                    if (chkBreak11.Checked == true)
                    {
                        if (chkBreak11.Checked == true)
                        {
                            btnApply.Visible = true;
                            btncancel.Visible = true;
                            try { btncancel.Text = iniculture.IniReadValue("frmschedulepausesettings", "btncancel", "Cancel"); Closeflags = "Cancel"; }
                            catch { }
                            lblPrompt.Visible = false;
                        }
                        else
                        {
                            btnApply.Visible = false;
                            btncancel.Visible = false;
                            lblPrompt.Visible = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when at least one row was affected. On an exception the error and the
        /// query text are both logged and false is returned.
        /// </summary>
        private bool NonQueryoperation(string query)
        {
            bool isqueryexcuted = false;
            DBModule dbOps = new DBModule();
            try { isqueryexcuted = (dbOps.update_Data(query) > 0) ? true : false; }
            catch (Exception ex) { isqueryexcuted = false; Logs.WriteLog("Excp(NonQueryoperation()) - Ex : " + ex.Message, (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg); Logs.WriteLog("Excp(QUERY) - Ex : " + query, (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg); }
            return isqueryexcuted;
        }

        #region Exceptions

        private void AddExceptions()
        {
            INIFile newRegkeys = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");

            string strquery = "";
            DBModule dbOps = null;
            string datenow = "";
            if (Global.intDBType == 0)
            {
                // DB type 0 compares with DateValue on both sides, so only the date part decides a
                // match. Type 1 compares the stored text against the same "MM/dd/yyyy" form
                // Saveexceptionldays writes.
                datenow = dtpPauseDay.Value.ToString(CultureInfo.CurrentCulture.DateTimeFormat);
                strquery = "SELECT COUNT(RescheduleDate) From [PauseSchedule] WHERE [Frequency] = 0 AND DateValue([RescheduleDate]) = DateValue('" + datenow + "') AND [SetnameID] = " + Global.SchedulestartupsetID + "";
            }
            else if (Global.intDBType == 1)
            {
                datenow = dtpPauseDay.Value.ToString("MM/dd/yyyy");
                strquery = "SELECT COUNT(RescheduleDate) From [PauseSchedule] WHERE [Frequency] = 0 AND [RescheduleDate] = '" + datenow + "' AND [SetnameID] = " + Global.SchedulestartupsetID + "";
            }

            try
            {
                dbOps = new DBModule();
                // A date that already has an exception is rejected with a message, so the set
                // holds at most one exception per date.
                if (Convert.ToInt32(dbOps.get_Scalar(strquery)) > 0)
                {
                    MessageBox.Show(datemessage, messageboxcaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // The combo items are "HH:mm" strings and convert to today's date at that time.
                // When a break is unchecked, Saveexceptionldays replaces its times with the
                // placeholder. Any failure here is swallowed without a log.
                Saveexceptionldays(Global.SchedulestartupsetID, dtpPauseDay.Value,
                                           chkBreak21.Checked,
                                           Convert.ToDateTime(cmbBrk21Pause.SelectedItem),
                                           Convert.ToDateTime(cmbBrk21Resume.SelectedItem),
                                           chkBreak22.Checked,
                                           Convert.ToDateTime(cmbBrk22Pause.SelectedItem),
                                           Convert.ToDateTime(cmbBrk22Resume.SelectedItem),
                                           cbEnableSelection.Checked,
                                           DateTime.Now,
                                           DateTime.Now);
            }
            catch (Exception ex)
            {
            }

        }

        private void RemoveExceptions()
        {
            string deleteQuery = string.Empty;
            DBModule dbOps = new DBModule();
            string DeleteIds = "";
            INIFile newRegkeys = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            try
            {
                string strmsg = string.Empty;
                // Picks the singular or plural confirmation text by the number of selected IDs.
                if (rowids.Count>1)
                {
                   strmsg = newRegkeys.IniReadValue("frmschedulepausesettings", "Msgtxt3", "Are you sure,do you want to delete the selected items?");
                }
                else
                {
                    strmsg = newRegkeys.IniReadValue("frmschedulepausesettings", "Msgtxt4", "Are you sure,do you want to delete the selected item?");
                }
                DialogResult dresult = MessageBox.Show(strmsg, messageboxcaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dresult == DialogResult.Yes)
                {
                    if (rowids.Count > 0)
                    {
                        // Joins the selected IDs for the IN list. For example, {12, 15} gives
                        // "12,15".
                        for (int i = 0; i < rowids.Count; i++)
                        {
                            if (DeleteIds == "")
                                DeleteIds = rowids[i].ToString();
                            else
                                DeleteIds = DeleteIds + "," + rowids[i].ToString();
                        }

                        deleteQuery = "DELETE From [PauseSchedule] Where [ID] IN (" + DeleteIds + ")";
                        int intDeleted = dbOps.update_Data(deleteQuery);
                        // The exception list is reloaded only when the affected row count equals
                        // the number of selected IDs.
                        if (intDeleted > 0 && intDeleted == rowids.Count)
                            deleteQuery = "SELECT [ID],[RescheduleDate] as [Date],[Break1Pause] as [Pause1],[Break1Resume ] as [Resume1],[Break2Pause] as [Pause2],[Break2Resume] as [Resume2],[Status] as [Enable],[Break1],[Break2] From [PauseSchedule] Where [Frequency]=0  AND [SetnameID] = " + Global.SchedulestartupsetID + "";
                        System.Data.DataTable dt_DataFetch = new System.Data.DataTable();
                        dt_DataFetch = dbOps.get_Data(deleteQuery);
                        // When no exception rows remain, the selection is cleared and the grid
                        // unbound. The finally block still resets the Add caption.
                        if(dt_DataFetch == null || dt_DataFetch.Rows.Count == 0)
                        {
                            if (dtexceptions.Rows.Count > 0)
                            {
                                if (rowids.Count > 0)
                                    rowids.Clear();
                                dtexceptions = null;
                                dgvPause.DataSource = dtexceptions;
                                return;
                            }
                        }
                        System.Data.DataTable dt = new System.Data.DataTable();
                        System.Data.DataColumn blnSelect = new System.Data.DataColumn("Select", typeof(bool));
                        System.Data.DataColumn blnorderid = new System.Data.DataColumn("ID", typeof(Int64));
                        System.Data.DataColumn datetimeDate = new System.Data.DataColumn("Date", typeof(string));
                        System.Data.DataColumn startTime1 = new System.Data.DataColumn("Pause1", typeof(string));
                        System.Data.DataColumn EndTime1 = new System.Data.DataColumn("Resume1", typeof(string));
                        System.Data.DataColumn startTime2 = new System.Data.DataColumn("Pause2", typeof(string));
                        System.Data.DataColumn EndTime2 = new System.Data.DataColumn("Resume2", typeof(string));
                        dt.Columns.Add(blnorderid);
                        dt.Columns.Add(datetimeDate);
                        dt.Columns.Add(startTime1);
                        dt.Columns.Add(EndTime1);
                        dt.Columns.Add(startTime2);
                        dt.Columns.Add(EndTime2);
                        DataRow newrow;

                        for (int i = 0; i < dt_DataFetch.Rows.Count; i++)
                        {
                            newrow = dt.NewRow();
                            newrow["ID"] = dt_DataFetch.Rows[i][0];
                            newrow["Date"] = Convert.ToDateTime(dt_DataFetch.Rows[i][1], CultureInfo.InvariantCulture).ToString("MM/dd/yyyy");
                            if (Convert.ToBoolean(dt_DataFetch.Rows[i][7]))
                            {
                                newrow["Pause1"] = Convert.ToDateTime(dt_DataFetch.Rows[i][2]).ToString("HH:mm");
                                newrow["Resume1"] = Convert.ToDateTime(dt_DataFetch.Rows[i][3]).ToString("HH:mm");
                            }
                            else
                            {
                                newrow["Pause1"] = "-";
                                newrow["Resume1"] = "-";
                            }
                            if (Convert.ToBoolean(dt_DataFetch.Rows[i][8]))
                            {
                                newrow["Pause2"] = Convert.ToDateTime(dt_DataFetch.Rows[i][4]).ToString("HH:mm");
                                newrow["Resume2"] = Convert.ToDateTime(dt_DataFetch.Rows[i][5]).ToString("HH:mm");
                            }
                            else
                            {
                                newrow["Pause2"] = "-";
                                newrow["Resume2"] = "-";
                            }
                            dt.Rows.Add(newrow);
                        }

                        if (dt != null && dt.Rows.Count > 0)
                        {
                            dtexceptions = null;
                            dtexceptions = new DataTable();
                            blnorderid = new System.Data.DataColumn("ID", typeof(Int64));
                            datetimeDate = new System.Data.DataColumn("Date", typeof(string));
                            startTime1 = new System.Data.DataColumn("Pause1", typeof(string));
                            EndTime1 = new System.Data.DataColumn("Resume1", typeof(string));
                            startTime2 = new System.Data.DataColumn("Pause2", typeof(string));
                            EndTime2 = new System.Data.DataColumn("Resume2", typeof(string));
                            dtexceptions.Columns.Add(blnorderid);
                            dtexceptions.Columns.Add(datetimeDate);
                            dtexceptions.Columns.Add(startTime1);
                            dtexceptions.Columns.Add(EndTime1);
                            dtexceptions.Columns.Add(startTime2);
                            dtexceptions.Columns.Add(EndTime2);
                            foreach (DataRow drow in dt.Rows)
                                dtexceptions.Rows.Add(drow.ItemArray);
                        }

                        if (dtexceptions != null && dtexceptions.Rows.Count > 0)
                        {
                            // The old selection refers to rows that are gone, so it is cleared
                            // before rebinding.
                            rowids.Clear();
                            dgvPause.DataSource = dtexceptions;
                        }
                       
                        else
                            dgvPause.DataSource = null;
                    }
                }
                else if (dresult == DialogResult.No)
                {
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // With nothing selected, the button caption returns to "Add".
                if (rowids != null && rowids.Count==0)
                {
                    lblMultilingualtext.Text="Add";
                    btnAdditems.Text = newRegkeys.IniReadValue("frmschedulepausesettings", "btnAdditems", "Add"); ;
                }
                dbOps = null;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the break-2 combo lists from lsttime with break 1's range removed. lsttime is
        /// changed in place, so it must be refilled by Rebindstarttime before each call.
        /// </summary>
        private void Filtertimedifference(string cmbpause, string cmbresume)
        {
            try
            {
                cmbBrk12Pause.Items.Clear();
                cmbBrk12Resume.Items.Clear();
                if (lsttime.Contains(cmbpause))
                    lsttime.Remove(cmbpause);
                // The loop steps 15 minutes at a time from the break-1 pause slot to its resume
                // slot and removes each slot from lsttime, so break 2 can only pick times outside
                // break 1. For example, "09:00" to "10:00" removes 09:00, 09:15, 09:30, 09:45 and
                // 10:00. cmbresume must lie on the same quarter-hour grid as cmbpause, or this
                // loop never ends.
                while (cmbpause != cmbresume)
                {
                    DateTime dsttartDate = Convert.ToDateTime(cmbpause);
                    dsttartDate = dsttartDate.AddMinutes(15);
                    // Only the "HH:mm" part is kept, so a step past 23:45 wraps to 00:00. A break
                    // that runs over midnight is walked through the next morning.
                    cmbpause = dsttartDate.ToString("HH:mm");
                    if (lsttime.Contains(cmbpause))
                        lsttime.Remove(cmbpause);

                }
                if (lsttime.Contains(cmbpause))
                    lsttime.Remove(cmbpause);
                // A second break needs at least two free slots, one to pause and one to resume.
                // With fewer, break 2 is switched off.
                if (lsttime.Count >= 2)
                {
                    for (int i = 0; i < lsttime.Count; i++)
                    {
                        cmbBrk12Pause.Items.Add(lsttime[i]);
                        cmbBrk12Resume.Items.Add(lsttime[i]);
                    }
                }
                else
                    chkBreak12.Checked = false;
            }
            catch (Exception ex)
            {

            }
            finally { }
        }

        /// <summary>
        /// Fills lsttime with 96 quarter-hour slots as "HH:mm", newest first, starting at 23:45.
        /// </summary>
        private void Rebindstarttime()
        {
            try
            {
                double sptime = 24;
                int index = 0;
                string instime = "";
                if (lsttime.Count > 0)
                    lsttime.Clear();
                for (int i = 0; i < 96; i++)
                {
                    index++;
                    if (index > 4)
                        index = 1;
                    // The fractional part holds minutes, not a fraction of an hour. Within an hour
                    // each step subtracts 0.15 (23.45, 23.30, 23.15, 23.00), and at the hour
                    // boundary it subtracts 0.55 to go from 23.00 to 22.45.
                    if (index == 1)
                        sptime = sptime - 0.55;
                    else
                        sptime = sptime - 0.15;
                    // "0.##" rounds away floating-point drift from the repeated subtraction. It
                    // also drops trailing zeros, so 23.30 prints as "23.3", which is repaired
                    // below.
                    instime = sptime.ToString("0.##", CultureInfo.InvariantCulture).Replace(".", ":");
                    if (!instime.Contains(":"))
                        instime = instime + ":" + "00";
                    // Pads the hour to two digits, so 9:45 becomes "09:45".
                    if (sptime < 10)
                        instime = "0" + instime;
                    // Restores the zero that "0.##" dropped, so "23:3" becomes "23:30".
                    if (instime.Length < 5)
                        instime = instime + "0";
                    lsttime.Add(instime);
                }

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(Rebindstarttime()) - Ex : " + ex.Message, (int)LogMode.ModeDebug, (int)LogType.RevAutoUpdateMsg);
            }
            finally
            { }
        }

        #region Schedule_pausePoints_Sizes
        private void Schedule_Points_Sizes_FrenchCanadian()
        {
        }

        private void Schedule_Points_Sizes_German()
        {
        }

        private void Schedule_Points_Sizes_Hungarian()
        {
        }

        private void Schedule_Points_Sizes_Italian()
        {
        }

        private void Schedule_Points_Sizes_Portuguese()
        {
        }

        private void Schedule_Points_Sizes_Spanish()
        {
        }

        private void Schedule_Points_Sizes_Swedish()
        {
        }
        #endregion
        #endregion
    }
}
