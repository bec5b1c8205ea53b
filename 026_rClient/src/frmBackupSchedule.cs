/*
 * Part of the backup schedule form: it registers scheduled tasks, writes schedule and backup-audit
 * settings to the database, and keeps the target checkboxes and purge choice in step with global
 * settings. Each database method builds a SQL string, passes every text value through
 * EscapeSqlText, and sends it to objDB's get_Data or update_Data. Failures are caught and logged,
 * so callers get a zero or false result instead of an exception. Cloud_Activated shares the
 * bCldActivated and bLoading flags with the rest of the form and reads its settings from Global.
 */
namespace rClient {
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using Microsoft.Win32.TaskScheduler;
    using System;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    public partial class frmBackupSchedule : Form
    {
        /// <summary>
        /// Returns true when no task is needed or the task was created and passes the status check;
        /// returns false on a failed status check or any exception. Only intTaskStatus values 0 and
        /// 1 lead to a createTask call. Any other value counts as success without doing anything,
        /// as does a createTask result other than 1.
        /// </summary>
        public bool TaskCreation(string strTaskName, int intTaskStatus, bool bSilent)
        {
            bool bResult = false;
            int intCreated = 0;
            string strStatus = null;
            int taskStatus = 0;
            bool bSuccess = false;
            string locationID = "QuadaVio.TaskScheduler.TaskCreation";
            try
            {
                bSuccess = false;
                // taskStatus is preset to 1 and passed by ref to GetTaskStatus. If it is still 1
                // after the call, creation is treated as failed.
                taskStatus = 1;
                Logs.WriteLog("TaskCreation() => TaskName: " + strTaskName + ": TS-" + Conversions.ToString(intTaskStatus), 0, 0);
                if ((intTaskStatus == 0) || (intTaskStatus == 1))
                {
                    intCreated = createTask(strTaskName);
                    Logs.WriteLog("TaskCreation() => TS-" + Conversions.ToString(intTaskStatus), 0, 0);
                    if (intCreated == 1)
                    {
                        strStatus = Common.GetTaskStatus(strTaskName, ref taskStatus);
                        Logs.WriteLog("TaskCreation() => Status-" + strStatus, 0, 0);
                        if (taskStatus == 1)
                        {
                            if (bSilent)
                            {
                                Logs.WriteLog("[Failure] in Module: " + locationID + " : Error in creating Scheduled Task, Name: " + strTaskName, 0, 0);
                            }
                            else
                            {
                                Logs.WriteLog("[Failure] in Module: " + locationID + " : Error in creating Scheduled Task, Name: " + strTaskName, 0, 0);
                            }
                        }
                        else
                        {
                            bSuccess = true;
                        }
                    }
                    else
                    {
                        bSuccess = true;
                    }
                }
                else
                {
                    bSuccess = true;
                }
                // bResult is assigned only here, so an exception thrown earlier leaves the method
                // returning false.
                bResult = bSuccess;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(TaskCreation()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("TaskCreation() => strTaskName : " + strTaskName.ToString(), 0, 0);
                Logs.WriteLog("TaskCreation() => intTaskStatus : " + intTaskStatus.ToString(), 0, 0);
                Logs.WriteLog("TaskCreation() => bSilent : " + bSilent.ToString(), 0, 0);
            }
            return bResult;
        }
        /// <summary>
        /// Returns whatever update_Data reports for the UPDATE, or 0 if building or running it
        /// throws. Only rows whose SetNameid matches lngSetId change; if none match, nothing is
        /// written.
        /// </summary>
        public int UpdateForceFull(int lngSetId, string strForceFull)
        {
            int intResult = 0;
            try
            {
                string strSQL = "";
                strSQL = "Update [Schedule] Set [Forcefull] = '" + EscapeSqlText(strForceFull) + "' WHERE [SetNameid] = " + Conversions.ToString(lngSetId);
                intResult = this.objDB.update_Data(strSQL);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(UpdateForceFull()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("UpdateForceFull() => lngSetId : " + lngSetId.ToString(), 0, 0);
                Logs.WriteLog("UpdateForceFull() => strForceFull : " + strForceFull.ToString(), 0, 0);
            }
            finally
            {
                
            }
            return intResult;
        }


        /// <summary>
        /// Works on the set's audit rows ordered oldest first, and the loop runs at most twice. The
        /// first pass sets Permanent on every row of the set to '1' or '0' and records the oldest
        /// row's Extension. If a second row exists, the next pass sets Permanent to '0' on every
        /// row of the set whose Extension differs from that one, then stops. With rows A(.x),
        /// B(.y), C(.x) and bSetPermanent true, A and C end as '1' and B as '0'. A single row gets
        /// only the first update, and no rows means no writes.
        /// </summary>
        public void DesignatePermanentBackupSet(int lngSetId, bool bSetPermanent)
        {
            try
            {
                string strSQL = "";
                string extension = "";
                bool bFirstDone = false;
                DataTable tbl = new DataTable();
                int intResult = 0;
                strSQL = "SELECT BackupAudit.Extension, BackupAudit.SetNameID, BackupAudit.DateStamp, BackupAudit.Status, BackupAudit.Permanent From BackupAudit Where (((BackupAudit.SetNameID) = " + Conversions.ToString(lngSetId) + ")) ORDER BY BackupAudit.DateStamp;";
                tbl = this.objDB.get_Data(strSQL);
                if ((tbl != null) && (tbl.Rows.Count > 0))
                {
                    int intLastRow = tbl.Rows.Count - 1;
                    for (int i = 0; i <= intLastRow; i++)
                    {
                        if (bFirstDone)
                        {
                            // Runs only after the first pass has stored the oldest row's
                            // extension, so the comparison always uses that row's value.
                            strSQL = "Update BackupAudit Set Permanent = '0' ";
                            strSQL = strSQL + "Where SetNameID = " + Conversions.ToString(lngSetId);
                            strSQL = strSQL + " AND Extension <> '" + EscapeSqlText(extension) + "'";
                            intResult = this.objDB.update_Data(strSQL);
                            // Clearing the extension and breaking keeps later rows from issuing
                            // further updates.
                            extension = "";
                            break;
                        }
                        // Conversions.ToString on a Boolean gives "True" or "False", so this test
                        // is the same as checking bSetPermanent itself.
                        if (Conversions.ToString(bSetPermanent) == "True")
                        {
                            strSQL = "Update BackupAudit Set Permanent = '1' ";
                        }
                        else
                        {
                            strSQL = "Update BackupAudit Set Permanent  = '0' ";
                        }
                        strSQL = strSQL + "Where SetNameID = " + Conversions.ToString(lngSetId);
                        intResult = this.objDB.update_Data(strSQL);
                        extension = tbl.Rows[i]["Extension"].ToString();
                        bFirstDone = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(DesignatePermanentBackupSet()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("DesignatePermanentBackupSet() => lngSetId : " + lngSetId.ToString(), 0, 0);
                Logs.WriteLog("DesignatePermanentBackupSet() => bSetPermanent : " + bSetPermanent.ToString(), 0, 0);
            }
            finally
            {
                
            }
        }

        

        /// <summary>
        /// Acts as an upsert on Schedule keyed by SetNameID. If any row exists for buSetID, the
        /// three image columns are updated in place. Otherwise a new row is inserted with just
        /// SetNameID and those three columns, so any other columns take their database defaults.
        /// </summary>
        public void SaveScheduleCtls_BMR(long buSetID, string setImageType, string setPartitioning, string setImageMode)
        {
            int intResult = 0;
            try
            {
                {
                    string strSQL = "";
                    DataTable tbl = new DataTable();
                    strSQL = "Select * From Schedule Where SetNameID = " + Conversions.ToString(buSetID);
                    tbl = this.objDB.get_Data(strSQL);
                    if ((tbl != null) && (tbl.Rows.Count > 0))
                    {
                        strSQL = "Update Schedule Set ImageType = '" + EscapeSqlText(setImageType) + "', Partitioning = '" + EscapeSqlText(setPartitioning) + "', ImageMode = '" + EscapeSqlText(setImageMode) + "'";
                        strSQL = strSQL + " Where SetNameID = " + Conversions.ToString(buSetID);
                        intResult = this.objDB.update_Data(strSQL);
                    }
                    else
                    {
                        strSQL = "Insert Into Schedule(SetNameID, ImageType, Partitioning, ImageMode) ";
                        strSQL = (((strSQL + "Values(" + Conversions.ToString(buSetID) + ", '" + EscapeSqlText(setImageType) + "', '" + EscapeSqlText(setPartitioning) + "', '" + EscapeSqlText(setImageMode) + "')")));
                        intResult = this.objDB.update_Data(strSQL);
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SaveScheduleCtls_BMR()) - Ex : " + ex.Message.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls_BMR() => buSetID : " + buSetID.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls_BMR() => setImageType : " + setImageType.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls_BMR() => setPartitioning : " + setPartitioning.ToString(), 0, 0);
                Logs.WriteLog("SaveScheduleCtls_BMR() => setImageMode : " + setImageMode.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil. Null stays null, and concatenating null gives an empty string,
        /// so the SQL gets ''.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds the cloud target checkboxes from the character flags in
        /// Global.stCloudBackupLocation, then sets the purge combo's index, enabled state and
        /// fonts. bCldActivated blocks a nested call from redoing the checkbox part. The purge part
        /// below still runs on every call.
        /// </summary>
        public void Cloud_Activated()
        {
            try
            {
                bool bOtherTarget = false;
                if (!bCldActivated)
                {
                    bCldActivated = true;
                    try
                    {
                        chkAmazonS3.Checked = false;
                        chkDropbox.Checked = false;
                        chkGoogleDrive.Checked = false;
                        chkWasabi.Checked = false;
                        // The flags are read by position: 0 for Amazon S3, 3 for Wasabi, 4 for
                        // Dropbox and 1 for Google Drive, with position 2 unused here. Wasabi is
                        // checked only when position 0 is not "1", because of the else-if. For
                        // example, "10011" checks S3 and Dropbox but not Wasabi.
                        if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
                        {
                            if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
                            {
                                chkAmazonS3.Checked = true;
                            }
                            else if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                            {
                                chkWasabi.Checked = true;
                            }
                            if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                            {
                                chkDropbox.Checked = true;
                            }
                            if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
                            {
                                chkGoogleDrive.Checked = true;
                            }
                            // bLoading is held true while chkMapDrive is set. If the caller
                            // already set it, it is left alone so the caller's state is not
                            // cleared here.
                            if (bLoading)
                            {
                                if ((Global.CloudServices && (Global.CloudServicesPath != "")) && Global.bCloudServe)
                                {
                                    chkMapDrive.Checked = true;
                                }
                                else chkMapDrive.Checked = false;
                            }
                            else
                            {
                                bLoading = true;
                                if ((Global.CloudServices && (Global.CloudServicesPath != "")) && Global.bCloudServe)
                                {
                                    chkMapDrive.Checked = true;
                                }
                                else chkMapDrive.Checked = false;
                                bLoading = false;
                            }
                        }
                        bCldActivated = false;
                        // Choosing the server target clears and locks chkC2D. Otherwise chkC2D is
                        // unlocked but its checked state is kept.
                        if (chkServer.Checked)
                        {
                            chkC2D.Checked = false;
                            chkC2D.Enabled = false;
                        }
                        else
                        {
                            chkC2D.Enabled = true;
                        }

                        // The local checkbox can only be used when local mirroring is on and a
                        // mirror path is set.
                        if (Global.LocalMirror & (Global.LocalMirrorPath != ""))
                        {
                            chkLocal.Enabled = true;
                        }
                        else
                        {
                            chkLocal.Enabled = false;
                        }

                        if (chkLocal.Checked)
                            chkLocal.Font = colors.FONT_LABEL_SCH_BOLD;
                        else chkLocal.Font = colors.FONT_LABEL_SCH_NORMAL;
                        if (chkC2D.Checked == true)
                        {
                            chkC2D.Font = colors.FONT_LABEL_SCH_BOLD;
                        }
                        else
                        {
                            chkC2D.Font = colors.FONT_LABEL_SCH_NORMAL;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                bOtherTarget = false;
                // bOtherTarget is true when any cloud target or the mapped drive is chosen.
                if (chkMapDrive.Checked | (chkAmazonS3.Checked | (chkDropbox.Checked | (chkGoogleDrive.Checked | chkWasabi.Checked))))
                {
                    bOtherTarget = true;
                }

                // Purge rules: server alone gives index 0, locked. No server with local or another
                // target gives index 1, locked. No target at all gives index 0, locked. Only
                // server plus local or another target leaves the combo free for the user.
                if ((((chkServer.Checked == true) & (chkLocal.Checked == false)) & (bOtherTarget == false)))
                {
                    cmbpurge.SelectedIndex = 0;
                    cmbpurge.Enabled = false;
                }
                else if (((chkServer.Checked == false) & ((chkLocal.Checked == true) | bOtherTarget)))
                {
                    cmbpurge.SelectedIndex = 1;
                    cmbpurge.Enabled = false;
                }
                else if ((((chkServer.Checked == false) & (chkLocal.Checked == false)) & (bOtherTarget == false)))
                {
                    cmbpurge.SelectedIndex = 0;
                    cmbpurge.Enabled = false;
                }
                else cmbpurge.Enabled = true;

                // Bold fonts mark the purge combo and its label as editable, and normal fonts mark
                // them as locked.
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

        private void chkC2DLocation()
        {
            try
            {
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp(chkC2DLocation()) - Ex : " + exc.Message.ToString(), 0, 0);

            }
        }
    }
}
