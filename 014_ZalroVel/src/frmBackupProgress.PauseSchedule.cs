/*
 * Works out the pause and resume times a running backup should honour for the current day, or for
 * the next day when checked just before midnight, and updates the progress form when the backup
 * pauses or resumes. LoadPauseSettings picks one planner by ifrequency (daily, weekly, monthly or
 * once-only), and each planner fills four ref strings with HH:mm:ss times. A matching
 * exceptionalpause row whose Status is false supplies those times; otherwise a planner may fall
 * back to row 0 of schedulepause, or to onceonlyData for once-only plans. The planners share the
 * form fields dvexceptionalpause, blongchecks (which moves the target date to tomorrow) and
 * binitialcheck (which lets the regular schedule be returned once until it is cleared).
 * checklongruns sets both flags ten minutes before midnight and reloads the shared break and
 * resume fields, and GetWeekOfMonth supplies the week number that the monthly planner matches
 * against arrperiods.
 */
using Microsoft.Win32;
using RBCommon;
using VelreVel;
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Resources;
using System.Windows.Forms;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        /// <summary>
        /// Get pause and resume timings for Weekly Schedule.
        /// 1)Daily is same for all days of the week
        /// 2)Weekly is for each day of the week/s
        /// 3)Monthy is for week days
        /// </summary>
        private void Getschedulepalnweek(ref string break1, ref string resume1, ref string break2, ref string resume2)
        {
            // All four outputs are cleared first, so an empty string means no pause window for
            // that slot, whatever the caller passed in.
            string newdatefilter = string.Empty;
            break1 = string.Empty;
            resume1 = string.Empty;
            break2 = string.Empty;
            resume2 = string.Empty;

            try
            {
                //'Check for current day is a selected option
                bool blnexists = false;
                // DayOfWeek.ToString() gives the enum name, such as "Monday", and that is the text
                // compared with the arrweekdays entries below.
                string dayofweek = DateTime.Now.DayOfWeek.ToString();

                // blongchecks is set by checklongruns shortly before midnight. The weekday test
                // then looks at tomorrow, so the times prepared tonight apply once the day
                // changes.
                if (blongchecks)
                {
                    dayofweek = DateTime.Now.AddDays(1).DayOfWeek.ToString();
                }


                // This is an exact string comparison. An entry such as "Mon" or "monday" does not
                // count here, unlike the substring test in the monthly planner.
                for (int iselection = 0; iselection < arrweekdays.Length; iselection++)
                {
                    if (arrweekdays[iselection] == dayofweek)
                    {
                        blnexists = true;
                        break;
                    }
                }

                // On a selected day an exception row may override the regular schedule. On an
                // unselected day (the else branch) only an exception row can produce times.
                if (blnexists)
                {
                    blnexists = false;
                    if (exceptionalpause != null && exceptionalpause.Rows.Count > 0)
                    {
                        // The view is kept in a form field, so its filtered rows stay reachable
                        // from the form until the next planner call replaces the view.
                        dvexceptionalpause = new DataView(exceptionalpause);

                        if (blongchecks)
                        {
                            // Convert.ToDateTime with a DateTime argument returns that same value.
                            // The date is then written month first, then day, then the four-digit
                            // year, and quoted into the RowFilter expression on RescheduleDate.
                            DateTime newdate = Convert.ToDateTime(DateTime.Now.AddDays(1), System.Globalization.CultureInfo.InvariantCulture);
                            newdatefilter = newdate.ToString("MM/dd/yyyy");
                            dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                            // Clearing the flag here means only the first lookup after
                            // checklongruns fires targets tomorrow. Later calls go back to today's
                            // date.
                            blongchecks = false;
                        }
                        else
                        {
                            DateTime newdate = Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.InvariantCulture);
                            newdatefilter = newdate.ToString("MM/dd/yyyy");
                            dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                        }

                        // If no exception row exists for the target date, the planner falls back
                        // to the regular schedule, but only while binitialcheck is false.
                        if (dvexceptionalpause == null || dvexceptionalpause.Count <= 0)
                        {
                            // binitialcheck makes the regular schedule one-shot. After it is read
                            // the flag becomes true, and later calls return empty strings until
                            // checklongruns or the once-only planner's finally block sets it false
                            // again.
                            if (binitialcheck == false)
                            {
                                // Row 0 of schedulepause holds the regular plan. Convert.ToBoolean
                                // accepts bool, numeric or "True"/"False" text values here,
                                // whereas the exception rows below are cast with (bool) and need a
                                // real boolean in the cell.
                                bool bbreak1 = Convert.ToBoolean(schedulepause.Rows[0]["Break1"]);
                                bool bbreak2 = Convert.ToBoolean(schedulepause.Rows[0]["Break2"]);
                                // Break 2 is nested under Break 1, so a plan that has only Break2
                                // enabled yields no times at all.
                                if (bbreak1)
                                {
                                    // HH:mm:ss is 24-hour time, so a stored 2:30 PM becomes
                                    // "14:30:00". The date part of the stored value is dropped.
                                    break1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Pause"]).ToString("HH:mm:ss");
                                    resume1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Resume"]).ToString("HH:mm:ss");
                                    if (bbreak2)
                                    {
                                        break2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Pause"]).ToString("HH:mm:ss");
                                        resume2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Resume"]).ToString("HH:mm:ss");
                                    }
                                }
                                binitialcheck = true;
                            }
                        }
                        else if ((bool)dvexceptionalpause[0].Row["Status"] == false)
                        {
                            // A Status of false marks an exception that supplies its own break
                            // times. When several rows share the date, only the first row of the
                            // filtered view is used.
                            bool bbreak1 = (bool)dvexceptionalpause[0].Row["Break1"];
                            bool bbreak2 = (bool)dvexceptionalpause[0].Row["Break2"];
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                        }
                        else
                        {
                            // If Status is true on a selected day, the exception is set aside and
                            // the regular schedule applies, under the same one-shot rule.
                            if (binitialcheck == false)
                            {
                                bool bbreak1 = Convert.ToBoolean(schedulepause.Rows[0]["Break1"]);
                                bool bbreak2 = Convert.ToBoolean(schedulepause.Rows[0]["Break2"]);
                                if (bbreak1)
                                {
                                    break1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Pause"]).ToString("HH:mm:ss");
                                    resume1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Resume"]).ToString("HH:mm:ss");
                                    if (bbreak2)
                                    {
                                        break2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Pause"]).ToString("HH:mm:ss");
                                        resume2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Resume"]).ToString("HH:mm:ss");
                                    }
                                }
                                binitialcheck = true;
                            }
                        }
                    }
                    else
                    {
                        // When exceptionalpause is null or has no rows, only the regular schedule
                        // can apply, and it is still read at most once.
                        if (binitialcheck == false)
                        {
                            bool bbreak1 = Convert.ToBoolean(schedulepause.Rows[0]["Break1"]);
                            bool bbreak2 = Convert.ToBoolean(schedulepause.Rows[0]["Break2"]);
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                            binitialcheck = true;
                        }
                    }
                }
                else
                {
                    // On a day not in arrweekdays the regular schedule never applies, so all four
                    // outputs stay empty unless a Status-false exception row matches. If
                    // exceptionalpause is empty, blongchecks is left set by this branch.
                    if (exceptionalpause != null && exceptionalpause.Rows.Count > 0)
                    {
                        dvexceptionalpause = new DataView(exceptionalpause);

                        if (blongchecks)
                        {
                            DateTime newdate = Convert.ToDateTime(DateTime.Now.AddDays(1), System.Globalization.CultureInfo.InvariantCulture);
                            newdatefilter = newdate.ToString("MM/dd/yyyy");
                            dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                            blongchecks = false;
                        }
                        else
                        {
                            DateTime newdate = Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.InvariantCulture);
                            newdatefilter = newdate.ToString("MM/dd/yyyy");
                            dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                        }


                        if (dvexceptionalpause != null && dvexceptionalpause.Count > 0)
                        {
                            if ((bool)dvexceptionalpause[0].Row["Status"] == false)
                            {
                                bool bbreak1 = (bool)dvexceptionalpause[0].Row["Break1"];
                                bool bbreak2 = (bool)dvexceptionalpause[0].Row["Break2"];
                                if (bbreak1)
                                {
                                    break1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Pause"]).ToString("HH:mm:ss");
                                    resume1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Resume"]).ToString("HH:mm:ss");
                                    if (bbreak2)
                                    {
                                        break2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Pause"]).ToString("HH:mm:ss");
                                        resume2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Resume"]).ToString("HH:mm:ss");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, for example an empty schedulepause when Rows[0] is read or a cell
                // that cannot be converted, is only logged. The outputs keep whatever was assigned
                // before the exception.
                log.WriteLog("Excp(Getschedulepalnweek()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
        }

        /// <summary>
        /// Get pause and resume timings for daily Schedule.
        /// 1)Daily is same for all days of the week
        /// 2)Weekly is for each day of the week/s
        /// 3)Monthy is for week days
        /// </summary>
        private void Getscheduleplandaily(ref string break1, ref string resume1, ref string break2, ref string resume2)
        {
            DateTime systemdate = DateTime.Now;
            systemdate.ToShortDateString();
            // The outputs are cleared up front. A daily plan applies to every day, so there is no
            // weekday test before the lookups.
            break1 = string.Empty;
            break2 = string.Empty;
            resume1 = string.Empty;
            resume2 = string.Empty;

            try
            {
                string newdatefilter = string.Empty;
                // When exception rows exist, the row for the target date decides, and the regular
                // schedule is read only when no row matches.
                if (exceptionalpause != null && exceptionalpause.Rows.Count > 0)
                {
                    dvexceptionalpause = new DataView(exceptionalpause);

                    if (blongchecks)
                    {
                        DateTime newdate = Convert.ToDateTime(DateTime.Now.AddDays(1), System.Globalization.CultureInfo.InvariantCulture);
                        newdatefilter = newdate.ToString("MM/dd/yyyy");
                        dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                        // The next-day target is used for this one lookup, and later calls filter
                        // on today again.
                        blongchecks = false;
                    }
                    else
                    {
                        DateTime newdate = Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.InvariantCulture);
                        newdatefilter = newdate.ToString("MM/dd/yyyy");
                        dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                    }

                    if (dvexceptionalpause != null && dvexceptionalpause.Count > 0)
                    {
                        // Unlike the weekly planner, a matching row with Status true is not
                        // followed by the regular schedule here. That day yields four empty
                        // strings.
                        if ((bool)dvexceptionalpause[0].Row["Status"] == false)
                        {
                            bool bbreak1 = (bool)dvexceptionalpause[0].Row["Break1"];
                            bool bbreak2 = (bool)dvexceptionalpause[0].Row["Break2"];
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                        }
                    }
                    else
                    {
                        // If no exception row exists for the date, the regular plan is read, at
                        // most once, until binitialcheck is cleared.
                        if (binitialcheck == false)
                        {
                            bool bbreak1 = Convert.ToBoolean(schedulepause.Rows[0]["Break1"]);
                            bool bbreak2 = Convert.ToBoolean(schedulepause.Rows[0]["Break2"]);
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                            binitialcheck = true;
                        }
                    }
                }
                else
                {
                    // With no exception table, the regular plan applies under the same one-shot
                    // rule. No date filter is built in this branch, so blongchecks is left as it
                    // was.
                    if (binitialcheck == false)
                    {
                        bool bbreak1 = Convert.ToBoolean(schedulepause.Rows[0]["Break1"]);
                        bool bbreak2 = Convert.ToBoolean(schedulepause.Rows[0]["Break2"]);
                        if (bbreak1)
                        {
                            break1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Pause"]).ToString("HH:mm:ss");
                            resume1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Resume"]).ToString("HH:mm:ss");
                            if (bbreak2)
                            {
                                break2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Pause"]).ToString("HH:mm:ss");
                                resume2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Resume"]).ToString("HH:mm:ss");
                            }
                        }
                        binitialcheck = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, and the outputs keep any values already assigned.
                log.WriteLog("Excp(Getscheduleplandaily()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
        }

        /// <summary>
        /// Get pause and resume timings for Monthly Schedule.
        /// 1)Daily is same for all days of the week
        /// 2)Weekly is for each day of the week/s
        /// 3)Monthy is for week days
        /// </summary>
        private void Getscheduleplanmonthly(ref string break1, ref string resume1, ref string break2, ref string resume2)
        {
            //check for current day is a selected option
            bool blcurdayexists = false;
            // Today's weekday and week number are computed before the try block. GetWeekOfMonth
            // handles its own exceptions by logging them and returning 0.
            string dayofweek = DateTime.Now.DayOfWeek.ToString();
            int weekofmonth = GetWeekOfMonth(DateTime.Now);
            bool blwkexist = false;
            break1 = string.Empty;
            break2 = string.Empty;
            resume1 = string.Empty;
            resume2 = string.Empty;

            try
            {
                if (exceptionalpause != null && exceptionalpause.Rows.Count > 0)
                {
                    dvexceptionalpause = new DataView(exceptionalpause);
                    string newdatefilter = "";
                    // In this planner blongchecks is not cleared while the date is chosen. It is
                    // cleared only when an exception row matches, so after a fallback to the
                    // regular schedule the next call still targets tomorrow.
                    if (blongchecks)
                    {
                        DateTime newdate = Convert.ToDateTime(DateTime.Now.AddDays(1), System.Globalization.CultureInfo.InvariantCulture);
                        newdatefilter = newdate.ToString("MM/dd/yyyy");
                        dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                    }
                    else
                    {
                        DateTime newdate = Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.InvariantCulture);
                        newdatefilter = newdate.ToString("MM/dd/yyyy");
                        dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                    }

                    if (dvexceptionalpause != null && dvexceptionalpause.Count > 0)
                    {
                        // The next-day flag is consumed only when a matching exception row is
                        // found.
                        blongchecks = false;
                        // A matching row with Status true means neither the exception nor the
                        // regular schedule supplies times for that day, as in the daily planner.
                        if ((bool)dvexceptionalpause[0].Row["Status"] == false)
                        {
                            bool bbreak1 = (bool)dvexceptionalpause[0].Row["Break1"];
                            bool bbreak2 = (bool)dvexceptionalpause[0].Row["Break2"];
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                        }
                    }
                    else
                    {
                        //when checking ahead of midnight, use the next day
                        if (blongchecks)
                        {
                            // The week number and weekday move to tomorrow only in this fallback
                            // path. The exception lookup above already chose its date from
                            // blongchecks.
                            dayofweek = DateTime.Now.AddDays(1).DayOfWeek.ToString();
                            weekofmonth = GetWeekOfMonth(DateTime.Now.AddDays(1));
                        }

                        // arrperiods holds the selected week numbers of the month. GetWeekOfMonth
                        // counts the first, possibly partial, calendar week as 1.
                        for (int iselection = 0; iselection < arrperiods.Length; iselection++)
                        {
                            if (arrperiods[iselection] == weekofmonth)
                            {
                                blwkexist = true;
                                break;
                            }
                        }

                        if (blwkexist)
                        {
                            // Weekdays are checked only when the week matched. Entries are tested
                            // with Contains, so an entry holding several day names still matches,
                            // and null slots are skipped.
                            for (int iselection = 0; iselection < arrweekdays.Length; iselection++)
                            {
                                if (arrweekdays[iselection] != null)
                                {
                                    if (arrweekdays[iselection].Contains(dayofweek))
                                    {
                                        blcurdayexists = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Both the week and the weekday must be selected. Even then, the regular
                        // plan is one-shot through binitialcheck.
                        if (blcurdayexists && binitialcheck == false)
                        {
                            bool bbreak1 = Convert.ToBoolean(schedulepause.Rows[0]["Break1"]);
                            bool bbreak2 = Convert.ToBoolean(schedulepause.Rows[0]["Break2"]);
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                            binitialcheck = true;
                        }
                    }
                }
                else
                {
                    //when checking ahead of midnight, use the next day
                    if (blongchecks)
                    {
                        // With no exception table, the selection is the same as in the fallback
                        // above. Nothing in this branch clears blongchecks, so it stays set for
                        // later calls.
                        dayofweek = DateTime.Now.AddDays(1).DayOfWeek.ToString();
                        weekofmonth = GetWeekOfMonth(DateTime.Now.AddDays(1));
                    }

                    for (int iselection = 0; iselection < arrperiods.Length; iselection++)
                    {
                        if (arrperiods[iselection] == weekofmonth)
                        {
                            blwkexist = true;
                            break;
                        }
                    }

                    if (blwkexist)
                    {
                        for (int iselection = 0; iselection < arrweekdays.Length; iselection++)
                        {
                            if (arrweekdays[iselection] != null)
                            {
                                if (arrweekdays[iselection].Contains(dayofweek))
                                {
                                    blcurdayexists = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (blcurdayexists && binitialcheck == false)
                    {
                        bool bbreak1 = Convert.ToBoolean(schedulepause.Rows[0]["Break1"]);
                        bool bbreak2 = Convert.ToBoolean(schedulepause.Rows[0]["Break2"]);
                        if (bbreak1)
                        {
                            break1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Pause"]).ToString("HH:mm:ss");
                            resume1 = Convert.ToDateTime(schedulepause.Rows[0]["Break1Resume"]).ToString("HH:mm:ss");
                            if (bbreak2)
                            {
                                break2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Pause"]).ToString("HH:mm:ss");
                                resume2 = Convert.ToDateTime(schedulepause.Rows[0]["Break2Resume"]).ToString("HH:mm:ss");
                            }
                        }
                        binitialcheck = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, and the outputs keep any values already assigned.
                log.WriteLog("Excp(Getscheduleplanmonthly()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
        }

        /// <summary>
        /// Get pause and resume timings for Once Only Schedule.
        /// </summary>
		private void Getscheduleplanonceonly(ref string break1, ref string resume1, ref string break2, ref string resume2)
        {
            DateTime systemdate = DateTime.Now;
            systemdate.ToShortDateString();
            // For a once-only plan the regular times come from onceonlyData rows filtered by date,
            // not from schedulepause.
            break1 = string.Empty;
            break2 = string.Empty;
            resume1 = string.Empty;
            resume2 = string.Empty;

            try
            {
                string newdatefilter = string.Empty;
                if (exceptionalpause != null && exceptionalpause.Rows.Count > 0)
                {
                    dvexceptionalpause = new DataView(exceptionalpause);

                    if (blongchecks)
                    {
                        DateTime newdate = Convert.ToDateTime(DateTime.Now.AddDays(1), System.Globalization.CultureInfo.InvariantCulture);
                        newdatefilter = newdate.ToString("MM/dd/yyyy");
                        dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                        // The next-day target is used once here, as in the daily and weekly
                        // planners.
                        blongchecks = false;
                    }
                    else
                    {
                        DateTime newdate = Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.InvariantCulture);
                        newdatefilter = newdate.ToString("MM/dd/yyyy");
                        dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                    }

                    if (dvexceptionalpause != null && dvexceptionalpause.Count > 0)
                    {
                        // A matching exception row with Status false supplies the times. With
                        // Status true nothing is returned, and onceonlyData is not consulted.
                        if ((bool)dvexceptionalpause[0].Row["Status"] == false)
                        {
                            bool bbreak1 = (bool)dvexceptionalpause[0].Row["Break1"];
                            bool bbreak2 = (bool)dvexceptionalpause[0].Row["Break2"];
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                        }
                    }
                    else
                    {
                        // The same field now views onceonlyData, replacing the exception view
                        // built above.
                        dvexceptionalpause = new DataView(onceonlyData);
                        if (binitialcheck == false)
                        {
                            // This reuses the date string built for the exception table, so the
                            // once-only row is looked up for the same day. Its rows are read
                            // without any Status check, and only the first match is used.
                            dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";

                            if (dvexceptionalpause != null && dvexceptionalpause.Count > 0)
                            {
                                bool bbreak1 = (bool)dvexceptionalpause[0].Row["Break1"];
                                bool bbreak2 = (bool)dvexceptionalpause[0].Row["Break2"];
                                if (bbreak1)
                                {
                                    break1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Pause"]).ToString("HH:mm:ss");
                                    resume1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Resume"]).ToString("HH:mm:ss");
                                    if (bbreak2)
                                    {
                                        break2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Pause"]).ToString("HH:mm:ss");
                                        resume2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Resume"]).ToString("HH:mm:ss");
                                    }
                                }
                            }
                            binitialcheck = true;
                        }
                    }
                }
                else
                {
                    // With no exception table, onceonlyData is filtered directly, and only while
                    // binitialcheck is false. blongchecks is consumed only inside that guard.
                    dvexceptionalpause = new DataView(onceonlyData);
                    if (binitialcheck == false)
                    {
                        if (blongchecks)
                        {
                            DateTime newdate = Convert.ToDateTime(DateTime.Now.AddDays(1), System.Globalization.CultureInfo.InvariantCulture);
                            newdatefilter = newdate.ToString("MM/dd/yyyy");
                            dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                            blongchecks = false;
                        }
                        else
                        {
                            DateTime newdate = Convert.ToDateTime(DateTime.Now, System.Globalization.CultureInfo.InvariantCulture);
                            newdatefilter = newdate.ToString("MM/dd/yyyy");
                            dvexceptionalpause.RowFilter = "RescheduleDate = '" + newdatefilter + "'";
                        }


                        if (dvexceptionalpause != null && dvexceptionalpause.Count > 0)
                        {
                            bool bbreak1 = (bool)dvexceptionalpause[0].Row["Break1"];
                            bool bbreak2 = (bool)dvexceptionalpause[0].Row["Break2"];
                            if (bbreak1)
                            {
                                break1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Pause"]).ToString("HH:mm:ss");
                                resume1 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break1Resume"]).ToString("HH:mm:ss");
                                if (bbreak2)
                                {
                                    break2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Pause"]).ToString("HH:mm:ss");
                                    resume2 = Convert.ToDateTime(dvexceptionalpause[0].Row["Break2Resume"]).ToString("HH:mm:ss");
                                }
                            }
                        }
                        binitialcheck = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Getscheduleplanonceonly()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
            finally
            {
                // The finally block sets binitialcheck false on every exit, including after a
                // logged exception. The once-only data is therefore looked up again on each call,
                // and the flag is left clear for any planner called afterwards.
                binitialcheck = false;
            }
        }


        /// <summary>
        /// Load pause settings based on frequency and day of schedule.
        /// </summary>
		private void LoadPauseSettings(long setnameid, ref string break1, ref string resume1, ref string break2, ref string resume2)
        {
            try
            {
                // ifrequency selects the planner: 1 daily, 2 weekly, 3 monthly, 4 once-only. Any
                // other value, including zero or a negative number, calls nothing and leaves the
                // ref arguments exactly as the caller passed them, whereas each planner first
                // clears all four.
                if (ifrequency > 0)
                {
                    switch (ifrequency)
                    {
                        case 1:
                            Getscheduleplandaily(ref break1, ref resume1, ref break2, ref resume2);
                            break;
                        case 2:
                            Getschedulepalnweek(ref break1, ref resume1, ref break2, ref resume2);
                            break;
                        case 3:
                            Getscheduleplanmonthly(ref break1, ref resume1, ref break2, ref resume2);
                            break;
                        case 4:
                            Getscheduleplanonceonly(ref break1, ref resume1, ref break2, ref resume2);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Failures inside the planners are caught and logged there, so this handler only
                // sees errors raised outside them.
                log.WriteLog("Excp(LoadPauseSettings()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
        }

        /// <summary>
        /// Reload pause settings for the next day shortly before midnight.
        /// </summary>
        private void checklongruns()
        {
            try
            {
                // Adding ten minutes and comparing only the hours and minutes with midnight makes
                // the test true throughout the minute 23:50. For example, 23:50:40 plus ten
                // minutes is 00:00:40, which formats as "00:00".
                DateTime currentTime = DateTime.Now.AddMinutes(10);
                string sCurrentTime = currentTime.ToString("HH:mm");
                // The time-only string parses as midnight of the current day, so sServerEOD reads
                // "00:00". A parse failure would be caught and logged below.
                currentTime = Convert.ToDateTime("00:00");
                string sServerEOD = currentTime.ToString("HH:mm");
                if (sCurrentTime == sServerEOD)
                {
                    // Order matters here. blongchecks must be set before the reload so the
                    // planners target tomorrow, and binitialcheck must be false or the regular
                    // schedule would not be returned.
                    blongchecks = true;
                    binitialcheck = false;
                    // The results land in the form's break1, resume1, break2 and resume2 fields.
                    // If this method runs several times during 23:50, each run sets both flags
                    // afresh and repeats the reload.
                    LoadPauseSettings(BackupSet_Info.SetNameID, ref break1, ref resume1, ref break2, ref resume2);
                    // bonceonly_1 and bonceonly_2 are cleared together with the reload of the next
                    // day's times.
                    bonceonly_1 = false;
                    bonceonly_2 = false;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, and the flags keep whatever values they had reached.
                log.WriteLog("Excp(checklongruns()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
        }

        /// <summary>
        /// Pause and resume the backup process.
        /// </summary>
        private void PauseBackup(string backupstatus)
        {
            try
            {
                // The bar is switched to Marquee first. An argument other than exactly "Pause" or
                // "Resume" (the comparison is case-sensitive) stops with only this change.
                progressBar.Style = ProgressBarStyle.Marquee;
                if (backupstatus == "Pause")
                {
                    // sBackupProgressStatus records the new state, while the caption, image and
                    // tooltip of the button then show the opposite action, Resume while paused.
                    sBackupProgressStatus = "Pause";
                    lblPause.Text = "Resume";
                    // The image is replaced only when the file exists under DBConn.DB_Path, so a
                    // missing file leaves the previous picture in place rather than throwing.
                    if (File.Exists(DBConn.DB_Path + @"/images/resume.jpg"))
                    {
                        btnPause.BackgroundImage = Image.FromFile(DBConn.DB_Path + @"/images/resume.jpg");
                    }
                    // For any culture other than "English US", the text is read from ini_Culture
                    // under the frmZalroVel section, with the English text passed as the third
                    // argument.
                    if (RKey.strCulture != "English US")
                    {
                        toolTip1.SetToolTip(btnPause, ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt21", "Resume Backup"));
                    }
                    else
                    {
                        toolTip1.SetToolTip(btnPause, "Resume Backup");
                    }
                    // The resume field selects the longer message that mentions exceeded system
                    // threshold settings. Otherwise the plain paused message is shown.
                    if (resume)
                    {
                        if (RKey.strCulture != "English US")
                        {
                            lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "RM6", "Backup Paused.") + "(" + ini_Culture.IniReadValue("frmZalroVel", "RM7", "System threshold settings exceeded") + ")";
                        }
                        else
                        {
                            lblProgress.Text = "Backup Paused(System threshold settings exceeded).";
                        }
                    }
                    else
                    {
                        if (RKey.strCulture != "English US")
                        {
                            lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "RM6", "Backup Paused.");
                        }
                        else
                        {
                            lblProgress.Text = "Backup Paused.";
                        }
                    }

                    lblProgress.ForeColor = Color.DarkOrange;
                    // While paused the bar is continuous and empty, replacing the marquee set at
                    // the start.
                    progressBar.Style = ProgressBarStyle.Continuous;
                    progressBar.Value = 0;

                    // Event id 5005 marks a pause and 5006 a resume. Both are written as
                    // information entries carrying the product name, version and backup set name.
                    rbEventsLog.WriteEventLog(RKey.ProductName + "(" + RKey.SVERSION + ") - Backup Paused. " + Environment.NewLine + Environment.NewLine + "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine, (int)rbEventsLog.EventType.INFORMATION, 5005, RKey.ProductName);
                }
                else if (backupstatus == "Resume")
                {
                    sBackupProgressStatus = "Resume";
                    lblPause.Text = "Pause";
                    if (File.Exists(DBConn.DB_Path + @"/images/pause.jpg"))
                    {
                        btnPause.BackgroundImage = Image.FromFile(DBConn.DB_Path + @"/images/pause.jpg");
                    }
                    if (RKey.strCulture != "English US")
                    {
                        toolTip1.SetToolTip(btnPause, ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt22", "Pause Backup"));
                    }
                    else
                    {
                        toolTip1.SetToolTip(btnPause, "Pause Backup");
                    }
                    // #008000 is the HTML green, which restores the running colour after the
                    // orange paused state.
                    lblProgress.ForeColor = ColorTranslator.FromHtml("#008000");
                    if (RKey.strCulture != "English US")
                    {
                        lblProgress.Text = ini_Culture.IniReadValue("frmZalroVel", "lblProgresstxt3", "Please wait while backup is processing") + "...";
                    }
                    else
                    {
                        lblProgress.Text = "Please wait while backup is processing...";
                    }
                    // The marquee is set again because pausing left the bar continuous and empty.
                    progressBar.Style = ProgressBarStyle.Marquee;
                    rbEventsLog.WriteEventLog(RKey.ProductName + "(" + RKey.SVERSION + ") - Backup Resumed. " + Environment.NewLine + Environment.NewLine + "Backup Set: " + BackupSet_Info.BackupSetName + Environment.NewLine, (int)rbEventsLog.EventType.INFORMATION, 5006, RKey.ProductName);
                }
            }
            catch (Exception ex)
            {
                // Any error during the UI update or the event-log write is logged, and the
                // controls keep whatever changes were already applied.
                log.WriteLog("Excp(PauseBackup()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
        }

        /// <summary>
        /// Returns the 1-based calendar week of the month that contains date, with weeks starting
        /// on the current culture's FirstDayOfWeek. Returns 0 if an exception is logged.
        /// </summary>
        private int GetWeekOfMonth(DateTime date)
        {
            // The count is anchored at the first day of the date's own month. The loop below may
            // move date into the following month, but the count stays relative to this anchor.
            DateTime beginningOfMonth = new DateTime(date.Year, date.Month, 1);

            int iweekofmonth = 0;
            try
            {
                // This moves date forward to the last day of its week, the day before
                // FirstDayOfWeek. A date already on that day is not moved.
                while (date.Date.AddDays(1).DayOfWeek != CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                    date = date.AddDays(1);

                // The week number is the whole weeks from the 1st to that week end, plus one.
                // Example with Sunday as the first day and a month whose 1st is a Wednesday: the
                // 2nd moves to Saturday the 4th, 3 days on, giving week 1. The 5th moves to the
                // 11th, 10 days on, giving week 2. The time of day adds less than one day, which
                // never crosses a week boundary, and late days can give 5 or 6.
                iweekofmonth = (int)Math.Truncate(date.Subtract(beginningOfMonth).TotalDays / 7d) + 1;
            }
            catch (Exception ex)
            {
                // On failure the method logs and returns the initial 0.
                log.WriteLog("Excp(GetWeekOfMonth()) - " + ex.Message, LOG0, BACKUP_LOG, "SC");
            }
            return iweekofmonth;
        }
    }
}
