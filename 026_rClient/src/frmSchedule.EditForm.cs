using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Npgsql;
using rClient;
using System.IO;
using Microsoft.Win32;
#if !DEBUG
    using rChilkat.Db;
#endif

namespace rClient
{
	public partial class frmSchedule : System.Windows.Forms.Form
	{

        private void EditForm()
        {
            try
            {
                bool bValidate = false;
                int NResult = 0;
                bool bMondatory = false;
                bool bMondatory2 = false;
                bValidate = true;

                if (Global.IsDirty == true)
                {
                    btnApply.Text = objINI.IniReadValue("Schedule", "btnApply", "&Apply");
                    lblApply.Text = "Apply";

                    btnCancel.Enabled = true;
                }

                if (rbDaily.Checked == true)
                {
                    NResult = 0;
                }
                else if (rbWeekly.Checked == true)
                {
                    NResult = 1;
                }
                else if (rbMonthly.Checked == true)
                {
                    NResult = 2;
                }
                else if (rbOnceOnly.Checked == true)
                {
                    NResult = 3;
                }
                else if (rbOndemand.Checked == true)
                {
                    NResult = 4;
                }
                else if (rbNetReady.Checked == true)
                {
                    NResult = 5;
                }

                switch (NResult)
                {
                    case 0:
                        {
                            bValidate = true;

                            bMondatory = false;
                            bMondatory2 = false;
                            break;
                        }
                    case 1:
                        {
                            bValidate = false;
                            bMondatory2 = true;
                            if (chkSunday.Checked == true)
                            {
                                bValidate = true;

                                bMondatory = false;
                                bMondatory2 = false;
                            }
                            else if (chkMonday.Checked == true)
                            {
                                bValidate = true;

                                bMondatory = false;
                                bMondatory2 = false;
                            }
                            else if (chkTuesday.Checked == true)
                            {
                                bValidate = true;

                                bMondatory = false;
                                bMondatory2 = false;
                            }
                            else if (chkWednesday.Checked == true)
                            {
                                bValidate = true;

                                bMondatory = false;
                                bMondatory2 = false;
                            }
                            else if (chkThursday.Checked == true)
                            {
                                bValidate = true;

                                bMondatory = false;
                                bMondatory2 = false;
                            }
                            else if (chkFriday.Checked == true)
                            {
                                bValidate = true;

                                bMondatory = false;
                                bMondatory2 = false;
                            }
                            else if (chkSaturday.Checked == true)
                            {
                                bValidate = true;

                                bMondatory = false;
                                bMondatory2 = false;
                            }
                            break;
                        }
                    case 2:
                        {
                            bValidate = false;
                            bMondatory = true;

                            bool cChecked = false;

                            if (chkEvery.Checked == true)
                            {
                                bValidate = true;
                                bMondatory = false;
                            }
                            else if (ChkFirst.Checked == true)
                            {
                                bValidate = true;
                                bMondatory = false;

                            }
                            else if (chkSecond.Checked == true)
                            {
                                bValidate = true;
                                bMondatory = false;

                            }
                            else if (chkThird.Checked == true)
                            {
                                bValidate = true;
                                bMondatory = false;
                            }
                            else if (chkFourth.Checked == true)
                            {
                                bValidate = true;
                                bMondatory = false;

                            }
                            else if (chkFifth.Checked == true)
                            {
                                bValidate = true;
                                bMondatory = false;

                            }

                            bMondatory2 = true;
                            if (chkSunday.Checked == true)
                            {
                                cChecked = true;

                                bMondatory2 = false;
                            }
                            else if (chkMonday.Checked == true)
                            {
                                cChecked = true;
                                bMondatory2 = false;
                            }
                            else if (chkTuesday.Checked == true)
                            {
                                cChecked = true;
                                bMondatory2 = false;
                            }
                            else if (chkWednesday.Checked == true)
                            {
                                cChecked = true;
                                bMondatory2 = false;

                            }
                            else if (chkThursday.Checked == true)
                            {
                                cChecked = true;
                                bMondatory2 = false;
                            }
                            else if (chkFriday.Checked == true)
                            {
                                cChecked = true;
                                bMondatory2 = false;
                            }
                            else if (chkSaturday.Checked == true)
                            {
                                cChecked = true;
                                bMondatory2 = false;
                            }

                            if (bValidate == true && cChecked == true)
                            {
                                bValidate = true;
                            }
                            else
                            {
                                bValidate = false;
                            }
                            break;
                        }
                    case 3:
                        {
                            break;
                        }
                    case 5:
                        {
                            break;
                        }
                }

                if (bValidate == true)
                {
                    btnApply.Enabled = true;
                    lblTip.Visible = false;
                }
                else
                {
                    btnApply.Enabled = false;
                    lblTip.Visible = true;
                }

                if (bMondatory2 == true)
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

                if (bMondatory == true)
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

                if (chkEvery.Enabled == true)
                {
                    chkEvery.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkEvery.Font = colors.FONT_LABEL_NORMAL;
                }

                if (ChkFirst.Enabled == true)
                {
                    ChkFirst.Font = colors.FONT_LABEL;
                }
                else
                {
                    ChkFirst.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkSecond.Enabled == true)
                {
                    chkSecond.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkSecond.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkThird.Enabled == true)
                {
                    chkThird.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkThird.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkFourth.Enabled == true)
                {
                    chkFourth.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkFourth.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkFifth.Enabled == true)
                {
                    chkFifth.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkFifth.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkSunday.Enabled == true)
                {
                    chkSunday.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkSunday.Font = colors.FONT_LABEL_NORMAL;
                }


                if (chkMonday.Enabled == true)
                {
                    chkMonday.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkMonday.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkTuesday.Enabled == true)
                {
                    chkTuesday.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkTuesday.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkWednesday.Enabled == true)
                {
                    chkWednesday.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkWednesday.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkThursday.Enabled == true)
                {
                    chkThursday.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkThursday.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkFriday.Enabled == true)
                {
                    chkFriday.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkFriday.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkSaturday.Enabled == true)
                {
                    chkSaturday.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkSaturday.Font = colors.FONT_LABEL_NORMAL;
                }

                if (rbIncremental.Enabled == true)
                {
                    rbIncremental.Font = colors.FONT_LABEL;
                }
                else
                {
                    rbIncremental.Font = colors.FONT_LABEL_NORMAL;
                }

                if (rbDifferential.Enabled == true)
                {
                    rbDifferential.Font = colors.FONT_LABEL;
                }
                else
                {
                    rbDifferential.Font = colors.FONT_LABEL_NORMAL;
                }

                if (rbDrateRel.Enabled == true)
                {
                    rbDrateRel.Font = colors.FONT_LABEL;
                }
                else
                {
                    rbDrateRel.Font = colors.FONT_LABEL_NORMAL;
                }

                if (rbFull.Enabled == true)
                {
                    rbFull.Font = colors.FONT_LABEL;
                }
                else
                {
                    rbFull.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkServer.Enabled == true)
                {
                    chkServer.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkServer.Font = colors.FONT_LABEL_NORMAL;
                }
                if (chkCloud.Enabled == true)
                {
                    chkCloud.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkCloud.Font = colors.FONT_LABEL_NORMAL;
                }
                if (chkLocal.Enabled == true)
                {
                    chkLocal.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkLocal.Font = colors.FONT_LABEL_NORMAL;
                }
                if (chkC2D.Enabled == true)
                {
                    chkC2D.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkC2D.Font = colors.FONT_LABEL_NORMAL;
                }

                if (cmbStartTime.Enabled == true)
                {
                    cmbStartTime.Font = colors.FONT_LABEL;
                    lblStartTime.Font = colors.FONT_LABEL;
                }
                else
                {
                    cmbStartTime.Font = colors.FONT_LABEL_NORMAL;
                    lblStartTime.Font = colors.FONT_LABEL_NORMAL;
                }

                if (cmbAttemptWindow.Enabled == true)
                {
                    cmbAttemptWindow.Font = colors.FONT_LABEL;
                    lblAttemptWindow.Font = colors.FONT_LABEL;
                }
                else
                {
                    cmbAttemptWindow.Font = colors.FONT_LABEL_NORMAL;
                    lblAttemptWindow.Font = colors.FONT_LABEL_NORMAL;
                }

                if (cmbBackupWindow.Enabled == true)
                {
                    cmbBackupWindow.Font = colors.FONT_LABEL;
                    lblBackupWindow.Font = colors.FONT_LABEL;
                }
                else
                {
                    cmbBackupWindow.Font = colors.FONT_LABEL_NORMAL;
                    lblBackupWindow.Font = colors.FONT_LABEL_NORMAL;
                }

                if (dtpDate.Enabled == true)
                {
                    dtpDate.Font = colors.FONT_LABEL;
                    lblDate.Font = colors.FONT_LABEL;
                }
                else
                {
                    dtpDate.Font = colors.FONT_LABEL_NORMAL;
                    lblDate.Font = colors.FONT_LABEL_NORMAL;
                }

                if (cmbNETReadyAction.Enabled == true)
                {
                    cmbNETReadyAction.Font = colors.FONT_LABEL;
                    lblAction.Font = colors.FONT_LABEL;
                }
                else
                {
                    cmbNETReadyAction.Font = colors.FONT_LABEL_NORMAL;
                    lblAction.Font = colors.FONT_LABEL_NORMAL;
                }


                if (chkSkipFreeSpace.Enabled == true)
                {
                    chkSkipFreeSpace.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkSkipFreeSpace.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkVolumelockonbackup.Enabled == true)
                {
                    chkVolumelockonbackup.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkVolumelockonbackup.Font = colors.FONT_LABEL_NORMAL;
                }


                if (cbSplit.Checked == true)
                {
                    lblChunkThresholdSize.Font = colors.FONT_LABEL;
                    txtChunkThreshold.Font = colors.FONT_LABEL;
                    lblChunkSize.Font = colors.FONT_LABEL;
                    txtChkSize.Font = colors.FONT_LABEL;
                }
                else
                {
                    lblChunkThresholdSize.Font = colors.FONT_LABEL_NORMAL;
                    txtChunkThreshold.Font = colors.FONT_LABEL_NORMAL;
                    lblChunkSize.Font = colors.FONT_LABEL_NORMAL;
                    txtChkSize.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkRollForwardThreshold.Enabled == true)
                {
                    chkRollForwardThreshold.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkRollForwardThreshold.Font = colors.FONT_LABEL_NORMAL;
                }

                if (cmbThresholdSize.Enabled == true)
                {
                    cmbThresholdSize.Font = colors.FONT_LABEL;
                    lblThresholdSize.Font = colors.FONT_LABEL;
                }
                else
                {
                    cmbThresholdSize.Font = colors.FONT_LABEL_NORMAL;
                    lblThresholdSize.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkDifferentialMode.Enabled == true)
                {
                    chkDifferentialMode.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkDifferentialMode.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkKLVofFilesOnline.Enabled == true)
                {
                    chkKLVofFilesOnline.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkKLVofFilesOnline.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkPurgeIfDeleted.Enabled == true)
                {
                    chkPurgeIfDeleted.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkPurgeIfDeleted.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkPurgeFilesolderthan.Enabled == true)
                {
                    chkPurgeFilesolderthan.Font = colors.FONT_LABEL;
                    lblDays.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkPurgeFilesolderthan.Font = colors.FONT_LABEL_NORMAL;
                    lblDays.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkNoEncryption.Enabled == true)
                {
                    chkNoEncryption.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkNoEncryption.Font = colors.FONT_LABEL_NORMAL;
                }

                if (txtNoOfBackupSetstoKeepOnline.Enabled == true)
                {
                    txtNoOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL;
                    lblNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL;
                }
                else
                {
                    txtNoOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_NORMAL;
                    lblNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL_NORMAL;
                }


                if (cmbFileSelection.Enabled == true)
                {
                    cmbFileSelection.Font = colors.FONT_LABEL;
                    lblFileSelection.Font = colors.FONT_LABEL;
                }
                else
                {
                    cmbFileSelection.Font = colors.FONT_LABEL_NORMAL;
                    lblFileSelection.Font = colors.FONT_LABEL_NORMAL;
                }

                if (cmbCompressionLevel.Enabled == true)
                {
                    cmbCompressionLevel.Font = colors.FONT_LABEL;
                    lblCompressionLevel.Font = colors.FONT_LABEL;
                }
                else
                {
                    cmbCompressionLevel.Font = colors.FONT_LABEL_NORMAL;
                    lblCompressionLevel.Font = colors.FONT_LABEL_NORMAL;
                }

                if (cmbpurge.Enabled == true)
                {
                    cmbpurge.Font = colors.FONT_LABEL;
                    lblPurge.Font = colors.FONT_LABEL;
                    switch (Global.strCulture)
                    {
                        case "English US":
                            lblPurge.Location = new System.Drawing.Point(383, 117);
                            lblPurge.Size = new System.Drawing.Size(39, 15);
                            break;
                        case "French (Canadian)":
                            lblPurge.Location = new System.Drawing.Point(474, 117);
                            lblPurge.Size = new System.Drawing.Size(39, 15);
                            break;
                        case "German":
                            lblPurge.Location = new System.Drawing.Point(498, 117);
                            lblPurge.Size = new System.Drawing.Size(65, 15);
                            break;
                        case "Hungarian":
                            lblKLVersioning.Location = new System.Drawing.Point(480, 90);
                            lblPurge.Size = new System.Drawing.Size(49, 15);
                            break;
                        case "Italian":
                            lblPurge.Location = new System.Drawing.Point(497, 117);
                            lblPurge.Size = new System.Drawing.Size(67, 15);
                            break;
                        case "Portuguese":
                            lblPurge.Location = new System.Drawing.Point(525, 117);
                            lblPurge.Size = new System.Drawing.Size(38, 15);
                            break;
                        case "Spanish (Spanish)":
                            lblPurge.Location = new System.Drawing.Point(546, 117);
                            lblPurge.Size = new System.Drawing.Size(38, 15);
                            break;
                        case "Swedish":
                            lblPurge.Location = new System.Drawing.Point(508, 117);
                            lblPurge.Size = new System.Drawing.Size(34, 15);
                            break;
                    }
                }
                else
                {
                    cmbpurge.Font = colors.FONT_LABEL_NORMAL;
                    lblPurge.Font = colors.FONT_LABEL_NORMAL;
                    switch (Global.strCulture)
                    {
                        case "English US":
                            lblPurge.Location = new System.Drawing.Point(384, 117);
                            lblPurge.Size = new System.Drawing.Size(38, 15);
                            break;
                        case "French (Canadian)":
                            lblPurge.Location = new System.Drawing.Point(475, 117);
                            lblPurge.Size = new System.Drawing.Size(38, 15);
                            break;
                        case "German":
                            lblPurge.Location = new System.Drawing.Point(498, 117);
                            lblPurge.Size = new System.Drawing.Size(65, 15);
                            break;
                        case "Hungarian":
                            lblPurge.Location = new System.Drawing.Point(515, 117);
                            lblPurge.Size = new System.Drawing.Size(49, 15);
                            break;
                        case "Italian":
                            lblPurge.Location = new System.Drawing.Point(496, 117);
                            lblPurge.Size = new System.Drawing.Size(68, 15);
                            break;
                        case "Portuguese":
                            lblPurge.Location = new System.Drawing.Point(524, 117);
                            lblPurge.Size = new System.Drawing.Size(39, 15);
                            break;
                        case "Spanish (Spanish)":
                            lblPurge.Location = new System.Drawing.Point(545, 117);
                            lblPurge.Size = new System.Drawing.Size(39, 15);
                            break;
                        case "Swedish":
                            lblPurge.Location = new System.Drawing.Point(508, 117);
                            lblPurge.Size = new System.Drawing.Size(34, 15);
                            break;
                    }
                }

                if (txtSessionQuota.Enabled == true)
                {
                    txtSessionQuota.Font = colors.FONT_LABEL;
                    lblSessionQuota.Font = colors.FONT_LABEL;
                }
                else
                {
                    txtSessionQuota.Font = colors.FONT_LABEL_NORMAL;
                    lblSessionQuota.Font = colors.FONT_LABEL_NORMAL;
                }

                if (rbNetReady.Enabled == true)
                {
                    rbNetReady.Font = colors.FONT_LABEL;
                }
                else
                {
                    rbNetReady.Font = colors.FONT_LABEL_NORMAL;
                }

                if (txtRollFwd.Enabled == true)
                {
                    txtRollFwd.Font = colors.FONT_LABEL;
                }
                else
                {
                    txtRollFwd.Font = colors.FONT_LABEL_NORMAL;
                }

                if (chkServer.Checked == true)
                {
                    chkC2D.Checked = false;
                    chkC2D.Enabled = false;
                }
                else
                {
                    chkC2D.Enabled = true;
                }

                if (Global.LocalMirror == true && Global.LocalMirrorPath != "")
                {
                    chkLocal.Enabled = true;
                }
                else
                {
                    chkLocal.Enabled = false;
                }

                if (chkLocal.Enabled == true)
                {
                    chkLocal.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkLocal.Font = colors.FONT_LABEL_NORMAL;
                }
                if (chkC2D.Enabled == true)
                {
                    chkC2D.Font = colors.FONT_LABEL;
                }
                else
                {
                    chkC2D.Font = colors.FONT_LABEL_NORMAL;
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(EditForm()) - Ex : " + Ex.Message.ToString());
            }
            finally
            {
            }

        }

        private void Copy2DiskRetry(ref string intTemp, string strfolder, string mstrTempFolder, string mstrCacheFolder)
        {
            try
            {
                string exePath = "";
                if (intTemp != "1")
                {
                    sfolder = Common.BrowseFolderDialog("Select Copy to Disk Location");
                    mstrTempFolder = Common.AppendBS(Global.ClientDB.Substring(0, 3) + "Temp");
                    mstrCacheFolder = mstrTempFolder + "Cache";
                    exePath = Path.GetDirectoryName(Application.ExecutablePath);

                    if (sfolder == "")
                    {
                        chkC2D.Checked = false;
                        return;
                    }
                    else if (sfolder == mstrCacheFolder || sfolder == mstrTempFolder || sfolder == exePath || sfolder == Global.ClientDB)
                    {
                        if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                            MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG40", "Please select a valid path"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        else
                            MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG40", "Please select a valid path"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        return;
                    }
                    else if (sfolder == Global.LocalMirrorPath)
                    {
                        if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                            MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG43", "Path already set for Local Mirror"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        else
                            MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG43", "Path already set for Local Mirror"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        return;
                    }
                    else if (sfolder == Global.CloudServicesPath)
                    {
                        if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                            MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG44", "Path already set for Cloud Backup"), objINI.IniReadValue("Schedule", "strMSG41", "Full Image Backup Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        else
                            MessageBox.Show(objINI.IniReadValue("Schedule", "strMSG44", "Path already set for Cloud Backup"), objINI.IniReadValue("Schedule", "strMSG42", "Copy-to-Disk Folder"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
                        return;
                    }

                    if (intTemp == "0")
                    {
                        string confirmMsg = "";
                        string c2dtitle = "";
                        if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                        {
                            confirmMsg = " . " + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + ". ";
                            c2dtitle = objINI.IniReadValue("Schedule", "strMSG45", "Full Image Backup");
                        }
                        else
                        {
                            confirmMsg = " . " + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + ". ";
                            c2dtitle = objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk");
                        }
                        if (Global.C2DPath == "")
                        {
                            string strCnfrmMsg = "";
                            if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                                strCnfrmMsg = objINI.IniReadValue("Schedule", "strMSG36", "The path you have chosen for the Full Image backup is: ");
                            else
                                strCnfrmMsg = objINI.IniReadValue("Schedule", "strMSG37", "The path you have chosen for the Copy-to-Disk backup is: ");
                            MsgBoxCheck msgCloudSetuppath = new MsgBoxCheck();
                            DialogResult result = msgCloudSetuppath.Show(DialogResult.OK, objINI.IniReadValue("Schedule", "strMSG47", "Run Once"), strCnfrmMsg + sfolder + " . " + objINI.IniReadValue("Schedule", "strMSG38", "Click Yes to Confirm, No to change") + ". " + objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"), objINI.IniReadValue("Schedule", "strMSG46", "Copy to Disk"), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                            if (result.ToString().ToLower() == "yes")
                            {
                                intTemp = "1";
                                if (Global.drCheck == true)
                                    Global.frmchkc2dval = "1";
                                else
                                    Global.frmchkc2dval = "0";
                            }
                            else if (result.ToString().ToLower() == "no")
                            {
                                intTemp = "2";
                                this.Copy2DiskRetry(ref intTemp, sfolder, mstrTempFolder, mstrCacheFolder);
                            }
                        }
                    }
                    else
                        intTemp = "1";
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(Copy2DiskRetry()) - Ex : " + Ex.Message.ToString());
                Logs.WriteLog("Copy2DiskRetry() => intTemp : " + intTemp.ToString());
                Logs.WriteLog("Copy2DiskRetry() => strfolder : " + strfolder.ToString());
                Logs.WriteLog("Copy2DiskRetry() => mstrTempFolder : " + mstrTempFolder.ToString());
                Logs.WriteLog("Copy2DiskRetry() => mstrCacheFolder : " + mstrCacheFolder.ToString());
            }
            finally
            {
            }
        }

        private void loadTaskSchedule(bool bFirst)
        {
            string erruc = "";
            try
            {
                if (btaskLoading == false)
                {
                    this.Hide();
                    if (objTaskSch.EditUserInfo(ref WindowsUser, ref WindowsPass, ref erruc, bFirst, ref sRepeatTaskevery, ref sForadurationof, ref bStopAllrunningtasks, ref sStoptaskifitrunslongerthan) == true)
                    {
                        Global.sRepeatTaskevery = sRepeatTaskevery;
                        Global.sForadurationof = sForadurationof;
                        Global.bStopAllrunningtasks = bStopAllrunningtasks;
                        Global.sStoptaskifitrunslongerthan = sStoptaskifitrunslongerthan;
                    }
                    this.Show();
                    if (bLoading == false)
                    {
                        Global.IsDirty = true;
                        EditForm();
                    }
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(loadTaskSchedule()) - Ex : " + Ex.Message.ToString());
                Logs.WriteLog("loadTaskSchedule() => bFirst : " + bFirst.ToString());
            }
            finally
            {
            }

        }

        private bool CheckForNETReadySet(int lngSetID)
        {
            try
            {
                string strQuery = "";
                string strResult = "0";
                strQuery = "SELECT [Frequency] FROM [Schedule] Where [SetNameID] = " + lngSetID;
                strResult = objDB.get_Scalar(strQuery);
                if (strResult == "5")
                {
                    return true;
                }
                return false;
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(CheckForNETReadySet()) - Ex : " + Ex.Message.ToString());
                Logs.WriteLog("CheckForNETReadySet() => lngSetID : " + lngSetID.ToString());
                return false;
            }
            finally
            {
            }
        }

        private void Enable_Draterel_Options()
        {
            try
            {
                chkRollForwardThreshold.Enabled = true;
                txtRollFwd.Enabled = true;
                txtRollFwdThreshold.Enabled = true;
                cmbThresholdSize.Enabled = true;
                chkDifferentialMode.Enabled = true;
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(Enable_Draterel_Options()) - Ex : " + Ex.Message.ToString());
            }
            finally
            {
            }
        }

        private void Disable_Draterel_Options()
        {
            try
            {
                chkRollForwardThreshold.Checked = false;
                chkRollForwardThreshold.Enabled = false;
                txtRollFwd.Text = "";
                txtRollFwdThreshold.Text = "";
                txtRollFwd.Enabled = false;
                txtRollFwdThreshold.Enabled = false;
                cmbThresholdSize.Enabled = false;
                chkDifferentialMode.Checked = false;
                chkDifferentialMode.Enabled = false;
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(Disable_Draterel_Options()) - Ex : " + Ex.Message.ToString());
            }
            finally
            {
            }
        }

        private bool ClearBitReference(int lngSetId)
        {
            try
            {
                string sqlstr = "";
                DataTable dtExtension = new DataTable();
                string refPath = "";
                sqlstr = "SELECT [Extension] from BackupAudit WHERE SetNameID = " + lngSetId + " AND " + "Extension" + " <> 'x01';";
                dtExtension = objDB.get_Data(sqlstr);
                if (dtExtension != null && dtExtension.Rows.Count > 0)
                {
                    for (int i = 0; i < dtExtension.Rows.Count; i++)
                    {
                        string tmpPath = "";
                        string version = "";
                        if (!string.IsNullOrEmpty(Preferences.PatchRefPath))
                            tmpPath = Preferences.PatchRefPath;
                        else
                            tmpPath = getDrateRelTempPath();
                        if (String.IsNullOrEmpty(tmpPath))
                            return false;
                        try
                        {
                            version = dtExtension.Rows[i]["Extension"].ToString();
                        }
                        catch
                        {
                        }
                        if (String.IsNullOrEmpty(version))
                            return false;
                        refPath = Common.AppendBS(tmpPath) + dtExtension.Rows[i]["Extension"].ToString();
                        Array.ForEach(Directory.GetFiles(refPath), delegate (string path) { File.Delete(path); });
                    }
                }
                return true;
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(ClearBitReference()) - Ex : " + Ex.Message.ToString());
                Logs.WriteLog("ClearBitReference() => lngSetId : " + lngSetId.ToString());
                return false;
            }
            finally
            {
            }
        }

        public string getDrateRelTempPath()
        {
            string path = "";
            try
            {
                string sqlstr = "";
                sqlstr = "SELECT [PatchRefPath] FROM [Preferences]";
                path = this.objDB.get_Scalar(sqlstr);
                return path;
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(getDrateRelTempPath()) - Ex : " + Ex.Message.ToString());
                return "";
            }
            finally
            {
            }
        }

        public int GetSetType(int lngSetId)
        {
            int retCode = 1;
            try
            {
                string sqlstr = "";
                string result = "";
                sqlstr = "Select BUType From Setnames Where ID = " + lngSetId;
                result = objDB.get_Scalar(sqlstr);
                if (Convert.ToInt32(result) > 0)
                    retCode = Convert.ToInt32(result);
                return retCode;
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(GetSetType()) - Ex : " + Ex.Message.ToString());
                Logs.WriteLog("GetSetType() => lngSetId : " + lngSetId.ToString());
                return retCode;
            }
            finally
            {
            }
        }
    }
}
