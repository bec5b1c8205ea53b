/*
 * Reacts to the backup schedule form's check boxes, radio buttons and one toggle changing state.
 * Most handlers follow one pattern: unless bLoading is set, they set Global.IsDirty and call
 * EditForm, then bold or unbold the control's font to match its state and show, enable, reset or
 * default the controls that depend on it. bLoading is the shared switch that lets the form be
 * filled without counting as an edit, and several handlers return at once while it is set.
 * Assigning Checked or SelectedIndex inside a handler raises that control's own handler, so the
 * backup-window, do-not-disturb, split and chkKLVofFilesOnline handlers call back into themselves
 * or each other. The cloud and pause handlers hide this form while a modal dialog is open and show
 * it again after it closes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ServiceProcess;

using Microsoft.VisualBasic.PowerPacks;


using RBSysLibNet82;
using Delimon.Win32.IO;
using System.ServiceModel;
using Microsoft.Win32.TaskScheduler;
using MySql.Data.MySqlClient;


using RBCommon; // For RecallAPILib
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using System.Data.OleDb;

namespace rClient
{
    /// <summary>
    /// Summary description for frmBackupSchedule.
    /// </summary>
    public partial class frmBackupSchedule : System.Windows.Forms.Form
    {

        /// <summary>
        /// Shows chkWasabi's state in its font and disables chkAmazonS3 while chkWasabi is checked.
        /// After loading, a change marks the form dirty and, unless bCldActivated is set, checks
        /// the padlock status; when that is on, the cloud locations dialog opens before
        /// Cloud_Activated runs.
        /// </summary>
        private void chkWasabi_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (chkWasabi.Checked)
                {
                    chkWasabi.Font = colors.FONT_LABEL_SCH_BOLD;
                    // chkAmazonS3 is disabled, not unchecked, so a box that is already ticked
                    // stays ticked.
                    chkAmazonS3.Enabled = false;
                }
                else
                {
                    chkWasabi.Font = colors.FONT_LABEL_SCH_NORMAL;
                    chkAmazonS3.Enabled = true;
                }

                // While the form is being filled, only the font and chkAmazonS3 change; nothing is
                // marked dirty and no dialog opens.
                if (bLoading) return;
                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }

                // With bCldActivated set the handler stops after the dirty mark, skipping both the
                // padlock check and Cloud_Activated.
                if (bCldActivated) return;

                // The result is kept in the PAD_LOCK_ENABLED field as well as tested here, so the
                // value outlives this call.
                PAD_LOCK_ENABLED = Check_PadLock_Status();
                if (PAD_LOCK_ENABLED)
                {
                    // These globals are set before frmCloudLocations is created and shown, and
                    // only when the padlock check returned true.
                    Global.bCBClosing = false;
                    Global.intSelectedCloud = 4;
                    Global.CLOUD_SELECTED_INDEX = 3;

                    // This form is hidden while the cloud locations dialog runs; ShowDialog blocks
                    // until it closes, and then the form reappears with focus on cmbBackupSet.
                    this.Hide();
                    frmCloudLocations f = new frmCloudLocations();
                    f.ShowInTaskbar = false;
                    f.ShowDialog();
                    this.Show();
                    this.ActiveControl = cmbBackupSet;
                }

                // Whichever branch runs, Cloud_Activated executes with bLoading true, and bLoading
                // goes back to false afterwards only if it started false.
                if (bLoading) Cloud_Activated();
                else
                {
                    // Raising bLoading around Cloud_Activated means any handler here fired by
                    // control changes it makes skips the dirty mark, and the handlers with an
                    // early return exit before changing anything else. If Cloud_Activated throws,
                    // the catch logs the message and bLoading is left true.
                    bLoading = true;
                    Cloud_Activated();
                    bLoading = false;
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the handler with one log line carrying its message; it is not
                // rethrown.
                Logs.WriteLog("Excp(chkWasabi_CheckedChanged()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

       

        /// <summary>
        /// Shows or hides the chunk threshold and chunk size fields with cbSplit, fills in defaults
        /// when splitting is turned on and may raise the compression level. While bLoading is set,
        /// only the font changes.
        /// </summary>
        private void cbSplitLargeFiles_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                //-3.4.2.6: Fix: Row 92 :UI Inconsistent
                if (cbSplit.Checked)
                    cbSplit.Font = colors.FONT_LABEL_SCH_BOLD;
                else
                    cbSplit.Font = colors.FONT_LABEL_SCH_NORMAL;

                // Returning here while loading keeps stored chunk values from being replaced by
                // defaults or zeros as the form is filled.
                if (bLoading) return;

                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }

                // Turning splitting off hides the chunk fields and writes "0" into both, so the
                // hidden boxes hold zero rather than their previous values.
                if (!cbSplit.Checked)
                {
                    lblChunkThresholdSize.Visible = false;
                    txtChunkThreshold.Visible = false;
                    lblChunkSize.Visible = false;
                    txtChkSize.Visible = false;
                    lblChunkTo.Visible = false;
                    txtChkSize.Text = "0";
                    txtChunkThreshold.Text = "0";
                }
                else
                {
                    // Both text boxes are made visible and enabled together, so a box disabled
                    // elsewhere is usable again once splitting is on.
                    lblChunkThresholdSize.Visible = true;
                    txtChunkThreshold.Visible = true;
                    txtChunkThreshold.Enabled = true;
                    lblChunkTo.Visible = true;
                    lblChunkSize.Visible = true;
                    txtChkSize.Visible = true;
                    txtChkSize.Enabled = true;
                    if (cbSplit.Checked)
                    {
                        //3.4.2.6: Fix: Row 57: Compression should not be Uncompress by default when Splitting is enabled. 
                        if (txtChunkThreshold.Text.Trim() == "" || txtChunkThreshold.Text.Trim() == "0")
                        {
                            // An empty or "0" threshold becomes "1000" and takes focus; a typed
                            // value such as "500" is left as it is.
                            txtChunkThreshold.Text = "1000";
                            txtChunkThreshold.Focus();
                        }
                        // Chunk size defaults to "250" in the same way but without moving focus;
                        // for example "" becomes "250", while "100" stays.
                        if (txtChkSize.Text.Trim() == "" || txtChkSize.Text.Trim() == "0")
                        {
                            txtChkSize.Text = "250";
                        }
                    }
                }

                // chkC2DLocation runs on every change after loading, whether splitting was turned
                // on or off.
                chkC2DLocation();


                bool bisBMR = false;
                // bisBMR is true only when rbDrateRel is checked and the startup set is BMR,
                // Hyper-V or VMware (compared ignoring case), or when Global.ReverseSplit is set.
                if ((Global.StartupSetName.ToLower() == Global.BackupSetNameBMR.ToLower() ||
                  Global.StartupSetName.ToLower() == Global.BackupSetNameHyperV.ToLower() ||
                  Global.StartupSetName.ToLower() == Global.BackupSetNameVMWare.ToLower() ||
                  Global.ReverseSplit) && rbDrateRel.Checked)

                {
                    bisBMR = true;
                }

                // The compression check is skipped when Global.SetControllsCount is exactly 1, and
                // also when bisBMR is true.
                if (Global.SetControllsCount != 1)
                {
                    if (!bisBMR)
                    {
                        //3.4.2.6: Fix: Row 57: Compression should not be Uncompress by default when Splitting is enabled. 
                        if (cbSplit.Checked && cmbCompressionLevel.SelectedIndex == 0)
                        {
                            // With splitting on and compression at index 0, the user sees a
                            // message read from the Schedule section of the INI file, with a
                            // built-in fallback text, and the level moves to index 2. For example
                            // index 0 with split just ticked gives the message and index 2, while
                            // index 1 is left alone.
                            string sCompressonMesg = objINI.IniReadValue("Schedule", "SplitCompressionlevel", "Compression level needs to be set.");
                            MessageBox.Show(sCompressonMesg, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            cmbCompressionLevel.SelectedIndex = 2;
                        }

                    }
                }

                // The dirty mark is repeated after the dependent fields have changed, so EditForm
                // runs again with their final values.
                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This handler has no early return, so the font follows the state even while loading; only
        /// the dirty mark waits until loading has ended.
        /// </summary>
        private void chkSkipFreeSpace_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }

            //-3.4.2.6: Fix: Row 92 :UI Inconsistent                
            if (chkSkipFreeSpace.Checked)
                chkSkipFreeSpace.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkSkipFreeSpace.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        //-3.4.2.6: Fix: Row 92 :UI Inconsistent
        private void chkVolumelockonbackup_CheckedChanged(object sender, EventArgs e)
        {
            // Same order as chkSkipFreeSpace: the dirty mark only after loading, the font always.
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
           
            if (chkVolumelockonbackup.Checked)
                chkVolumelockonbackup.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkVolumelockonbackup.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// The font tracks chkEvery in every case, including while the form is being filled.
        /// </summary>
        private void chkEvery_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkEvery.Checked)
                chkEvery.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkEvery.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// For the week-of-month boxes, set_Weekly_Monthly_Controls_Validation runs only after
        /// loading and before the dirty mark; the font is set in every case.
        /// </summary>
        private void ChkFirst_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                set_Weekly_Monthly_Controls_Validation();
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (ChkFirst.Checked)
                ChkFirst.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                ChkFirst.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// chkSecond follows ChkFirst's steps for its own box.
        /// </summary>
        private void chkSecond_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                set_Weekly_Monthly_Controls_Validation();
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkSecond.Checked)
                chkSecond.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkSecond.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// chkThird follows the same steps as ChkFirst.
        /// </summary>
        private void chkThird_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                set_Weekly_Monthly_Controls_Validation();
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkThird.Checked)
                chkThird.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkThird.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// chkFourth follows the same steps as ChkFirst.
        /// </summary>
        private void chkFourth_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                set_Weekly_Monthly_Controls_Validation();
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkFourth.Checked)
                chkFourth.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkFourth.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// chkFifth follows the same steps as ChkFirst.
        /// </summary>
        private void chkFifth_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                set_Weekly_Monthly_Controls_Validation();
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkFifth.Checked)
                chkFifth.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkFifth.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// The day boxes call set_Weekly_Monthly_Controls_Validation before the loading test, so it
        /// also runs for each day ticked while the form is being filled; only the dirty mark waits.
        /// </summary>
        private void chkSunday_CheckedChanged(object sender, System.EventArgs e)
        {
            set_Weekly_Monthly_Controls_Validation();

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkSunday.Checked)
                chkSunday.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkSunday.Font = colors.FONT_LABEL_SCH_NORMAL;

        }
        /// <summary>
        /// Same order as chkSunday: validation first in every case, the dirty mark only after
        /// loading, then the font.
        /// </summary>
        private void chkMonday_CheckedChanged(object sender, System.EventArgs e)
        {
            set_Weekly_Monthly_Controls_Validation();

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkMonday.Checked)
                chkMonday.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkMonday.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// Same order as chkSunday, for Tuesday.
        /// </summary>
        private void chkTuesday_CheckedChanged(object sender, System.EventArgs e)
        {
            set_Weekly_Monthly_Controls_Validation();

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkTuesday.Checked)
                chkTuesday.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkTuesday.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// Same order as chkSunday, for Wednesday.
        /// </summary>
        private void chkWednesday_CheckedChanged(object sender, System.EventArgs e)
        {
            set_Weekly_Monthly_Controls_Validation();

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkWednesday.Checked)
                chkWednesday.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkWednesday.Font = colors.FONT_LABEL_SCH_NORMAL;

        }

        /// <summary>
        /// Same order as chkSunday, for Thursday.
        /// </summary>
        private void chkThursday_CheckedChanged(object sender, System.EventArgs e)
        {
            set_Weekly_Monthly_Controls_Validation();

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkThursday.Checked)
                chkThursday.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkThursday.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// Same order as chkSunday, for Friday.
        /// </summary>
        private void chkFriday_CheckedChanged(object sender, System.EventArgs e)
        {
            set_Weekly_Monthly_Controls_Validation();

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkFriday.Checked)
                chkFriday.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkFriday.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// Same order as chkSunday, for Saturday.
        /// </summary>
        private void chkSaturday_CheckedChanged(object sender, System.EventArgs e)
        {
            set_Weekly_Monthly_Controls_Validation();

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (chkSaturday.Checked)
                chkSaturday.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                chkSaturday.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// Everything except the final font update runs only after loading. Unchecking asks for
        /// confirmation unless cbShutdown is checked, and answering No puts the tick back; checking
        /// enables the versioning box and lifts a "0" in it to "1".
        /// </summary>
        private void chkKLVofFilesOnline_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (!bLoading)
                    {
                        Global.IsDirty = true;
                        EditForm();
                    }

                    if (!chkKLVofFilesOnline.Checked)
                    {
                        // The versioning box is disabled before any prompt; when cbShutdown is
                        // checked, no prompt appears and the box keeps its text.
                        txtKLVersioning.Enabled = false;
                        txtKLVersioning.Font = colors.FONT_LABEL_NORMAL;
                        lblKLVersioning.Font = colors.FONT_LABEL_NORMAL;
                        string Msg = "";
                        string culture = Global.strCulture;
                        Msg = "";
                        // The prompt joins two Schedule-section INI strings with a blank line
                        // between them, each with a built-in fallback.
                        Msg = objINI.IniReadValue("Schedule", "strMSG27", "If you turn off the Permanent flag, the last version set of files may be purged at the next backup.") +
                           Environment.NewLine + Environment.NewLine +
                           objINI.IniReadValue("Schedule", "strMSG28", "Are you sure you wish to turn off the Keep Last Version Online feature?");

                        //Issue 1: Confirmation message should not prompt if shutdown at a specific time while backup has been scheduled.
                        if (!cbShutdown.Checked)
                        {
                            // No is the default button, so pressing Enter keeps the feature on.
                            DialogResult msg = MessageBox.Show(Msg, objINI.IniReadValue("Schedule", "strMSG29", "Schedule"),
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                            if (msg == DialogResult.No)
                            {
                                // Setting Checked back to true re-enters this handler through its
                                // checked branch, which enables txtKLVersioning, turns a "0" into
                                // "1" and focuses it; the lines after this one repeat the enable
                                // and the bold fonts.
                                chkKLVofFilesOnline.Checked = true;
                                txtKLVersioning.Enabled = true;
                                txtKLVersioning.Font = colors.FONT_LABEL_SCH_BOLD;
                                lblKLVersioning.Font = colors.FONT_LABEL_SCH_BOLD;
                                string culture1 = Global.strCulture;
                            }
                            else
                            {
                                // Confirming writes "0" into the now disabled versioning box and
                                // marks the form dirty again.
                                txtKLVersioning.Text = "0";
                                if (!bLoading)
                                {
                                    Global.IsDirty = true;
                                    EditForm();
                                }
                            }
                        }

                    }
                    else
                    {
                        txtKLVersioning.Enabled = true;
                        txtKLVersioning.Font = colors.FONT_LABEL_SCH_BOLD;
                        lblKLVersioning.Font = colors.FONT_LABEL_SCH_BOLD;
                        // For example "0" becomes "1", while "3" is kept.
                        if (txtKLVersioning.Text.Trim() == "0") txtKLVersioning.Text = "1";
                        string culture = Global.strCulture;
                        txtKLVersioning.Focus();
                    }
                }

                // The check box's own font is set in every path, including while loading and after
                // a refused uncheck.
                if (chkKLVofFilesOnline.Checked)
                    chkKLVofFilesOnline.Font = colors.FONT_LABEL_SCH_BOLD;
                else
                    chkKLVofFilesOnline.Font = colors.FONT_LABEL_SCH_NORMAL;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike chkSkipFreeSpace, this returns early while loading, so the font is not updated as
        /// the form is filled.
        /// </summary>
        private void cbShutdown_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bLoading) return;
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }

            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (cbShutdown.Checked)
                cbShutdown.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                cbShutdown.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        /// <summary>
        /// Same as cbShutdown: an early return while loading, then the dirty mark and the font.
        /// </summary>
        private void cbLogoff_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bLoading) return;
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            //-3.4.2.6: Fix: Row 92 :UI Inconsistent
            if (cbLogoff.Checked)
                cbLogoff.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                cbLogoff.Font = colors.FONT_LABEL_SCH_NORMAL;
        }

        private void chkApplyToAllBackupset_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Ticking loads any existing pre-backup script for the current set into txtBeforeBackup;
        /// unticking empties the box. Nothing runs while loading.
        /// </summary>
        private void cbBeforeBackup_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bLoading) return;
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }

            // The box is disabled first and enabled again only in the checked branch, so it is
            // editable only while cbBeforeBackup is ticked.
            txtBeforeBackup.Enabled = false;
            if (cbBeforeBackup.Checked)
            {
                lblPreBatchScript.Font = colors.FONT_LABEL_SCH_BOLD;
                cbBeforeBackup.Font = colors.FONT_LABEL_SCH_BOLD;
                txtBeforeBackup.Enabled = true;
                // The path is Global.ClientDB passed through Common.AppendBS, then "pre-", the set
                // name shown in cmbBackupSet and ".bat"; for set "Docs" the file name ends in
                // "pre-Docs.bat".
                String strFilePath = Common.AppendBS(Global.ClientDB) + "pre-" + cmbBackupSet.Text + ".bat";
                // Clearing first leaves the box empty when no script file exists, instead of
                // keeping earlier text.
                txtBeforeBackup.Text = "";
                if (Delimon.Win32.IO.File.Exists(strFilePath))
                {
                    txtBeforeBackup.Text = Read_Text_From_File(strFilePath);
                }

                txtBeforeBackup.Focus();

            }
            else
            {
                // Unticking only empties the text box; this handler does not touch the script file
                // itself.
                txtBeforeBackup.Text = "";
                lblPreBatchScript.Font = colors.FONT_LABEL_SCH_NORMAL;
                cbBeforeBackup.Font = colors.FONT_LABEL_SCH_NORMAL;
            }

        }

        /// <summary>
        /// Mirrors cbBeforeBackup for the post-backup script, using the "post-" file name prefix
        /// and txtAfterBackup.
        /// </summary>
        private void cbAfterBackup_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bLoading) return;
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }

            txtAfterBackup.Enabled = false;
            if (cbAfterBackup.Checked)
            {
                lblPostBatchScript.Font = colors.FONT_LABEL_SCH_BOLD;
                cbAfterBackup.Font = colors.FONT_LABEL_SCH_BOLD;
                txtAfterBackup.Enabled = true;
                String strFilePath = Common.AppendBS(Global.ClientDB) + "post-" + cmbBackupSet.Text + ".bat";
                txtAfterBackup.Text = "";
                if (Delimon.Win32.IO.File.Exists(strFilePath))
                {
                    txtAfterBackup.Text = Read_Text_From_File(strFilePath);
                }
                txtAfterBackup.Focus();
            }
            else
            {
                txtAfterBackup.Text = "";
                lblPostBatchScript.Font = colors.FONT_LABEL_SCH_NORMAL;
                cbAfterBackup.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
        }

        /// <summary>
        /// Both the attempt-window label and combo are made visible in either state; the check box
        /// decides only whether the combo is enabled and bold. Nothing runs while loading.
        /// </summary>
        private void cbAttemptWindow_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bLoading) return;
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            lblattemptnotes.Visible = true;
            cmbAttemptWindow.Visible = true;
            if (cbAttemptWindow.Checked)
            {
                cbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                cmbAttemptWindow.Enabled = true;
                cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
            }
            else
            {
                cbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cmbAttemptWindow.Enabled = false;
                cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                // Unchecking resets the combo to index 23, the same index the backup-window
                // handlers use when they reset cmbBackupWindow.
                cmbAttemptWindow.SelectedIndex = 23;
            }

            try
            {
                INIFile objINIlibrary;
                objINIlibrary = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Ticking first asks whether the set's pause schedule may be removed when
        /// Checkexceptionscount returns true, then enables cmbBackupWindow and clears
        /// cbdndsettings; unticking disables and resets the combo. The terminate label is refreshed
        /// last.
        /// </summary>
        private void cbbackupwindow_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bLoading) return;
            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            cmbBackupWindow.Visible = true;
            lblterminatewindow.Visible = true;
            if (cbbackupwindow.Checked)
            {
                //3.4.2.6: Fix: Row 57: Do not disable Count option on the "Auto Terminate after Count" pop-up if Checked/selected by the user
                if (Checkexceptionscount())
                {
                    // The user chooses Yes to delete the set's Pauseschedule rows or No to stay
                    // unticked; DNDmessage1 and DNDmessage2 are shown on separate lines.
                    DialogResult result1 = MessageBox.Show(DNDmessage1 + Environment.NewLine + DNDmessage2, messageboxcaption, MessageBoxButtons.YesNo);
                    if (result1 == DialogResult.Yes)
                    {
                        // The set id is appended to the text; for id 7 the statement ends "Where
                        // [SetnameID] = 7".
                        var queryString = "DELETE From [Pauseschedule] Where [SetnameID] = " + Global.SchedulestartupsetID;
                        if (objDB.update_Data(queryString) != 0)
                        {

                        }
                    }
                    else
                    {
                        // Unticking here re-enters this handler through its unchecked branch,
                        // which disables cmbBackupWindow and resets it to index 23; the return
                        // then stops the checked branch.
                        cbbackupwindow.Checked = false;
                        return;
                    }
                }

                cbbackupwindow.Font = colors.FONT_LABEL_SCH_BOLD;
                cmbBackupWindow.Enabled = true;
                cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                // Clearing cbdndsettings keeps the two options exclusive; if it was ticked, its
                // handler runs its unchecked branch, which can show the same delete prompt.
                cbdndsettings.Checked = false;
                pBoxSettings.Visible = false;
                cbdndsettings.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
            else
            {
                cbbackupwindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cmbBackupWindow.Enabled = false;
                cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                // Index 23 is the reset position shared with the other window combos here.
                cmbBackupWindow.SelectedIndex = 23;
            }

            try
            {
                INIFile objINIlibrary;
                objINIlibrary = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
                // The label is rebuilt only when sbackupwindow already holds text that differs
                // from the selection, and sbackupwindow is then updated to the selection. For
                // example "2 Hours" gives "(Terminate backup in 2 Hours)" with the fallback text,
                // and "Unlimited" gives "(Terminate backup not set)". With no item selected,
                // SelectedItem.ToString throws and the catch skips the label.
                if (!string.IsNullOrEmpty(sbackupwindow))
                {
                    if (cmbBackupWindow.SelectedItem.ToString() != sbackupwindow)
                    {
                        sbackupwindow = cmbBackupWindow.SelectedItem.ToString();
                        lblterminatewindow.Text = cmbBackupWindow.SelectedItem.ToString() == "Unlimited" ? "(" + objINIlibrary.IniReadValue("frmschedulepausesettings", "lblterminatewindow1", "Terminate backup not set") + ")" : "(" + objINIlibrary.IniReadValue("frmschedulepausesettings", "lblterminatewindow", "Terminate backup in") + " " + sbackupwindow + ")";
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Ticking clears the backup window option, shows pBoxSettings and opens the pause settings
        /// dialog; unticking may first ask to delete the pause schedule and hides pBoxSettings.
        /// Nothing runs while loading.
        /// </summary>
        private void cbdndsettings_CheckedChanged(object sender, System.EventArgs e)
        {
            if (bLoading) return;

            if (!bLoading)
            {
                Global.IsDirty = true;
                EditForm();
            }
            if (cbdndsettings.Checked)
            {
                cbbackupwindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cmbBackupWindow.Enabled = false;
                // If cbbackupwindow was ticked, this fires its unchecked branch, which again
                // disables cmbBackupWindow and resets it to index 23.
                cbbackupwindow.Checked = false;
                cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                cmbBackupWindow.SelectedIndex = 23;
                pBoxSettings.Visible = true;
                cbdndsettings.Font = colors.FONT_LABEL_SCH_BOLD;
                // bKeepDND is a one-shot flag set by the unchecked branch when the user refuses.
                // That branch sets the flag and re-ticks the box, this branch then runs, sees the
                // flag, clears it and skips reopening the dialog.
                if (!bKeepDND)
                {
                    // This form is hidden while frmPauseBackupSettings runs modally and is shown
                    // again after it closes.
                    this.Hide();
                    frmPauseBackupSettings f1 = new frmPauseBackupSettings();
                    f1.ShowDialog();
                    this.Show();
                }
                else
                {
                    bKeepDND = false;
                }
            }
            else
            {
                //3.4.2.6: Fix: Row 57: Do not disable Count option on the "Auto Terminate after Count" pop-up if Checked/selected by the user
                if (Checkexceptionscount())
                {
                    // The same Yes/No prompt as in the cbbackupwindow handler; Yes deletes the
                    // set's Pauseschedule rows, No keeps the box ticked.
                    DialogResult result = MessageBox.Show(DNDmessage1 + Environment.NewLine + DNDmessage2, messageboxcaption, MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        var queryString = "DELETE From [Pauseschedule] Where [SetnameID] = " + Global.SchedulestartupsetID;
                        if (objDB.update_Data(queryString) != 0)
                        {

                        }
                    }
                    else
                    {
                        bKeepDND = true;
                        cbdndsettings.Checked = true;
                        return;
                    }
                }

                // Reached after a Yes, or when Checkexceptionscount returned false, so the
                // settings picture is hidden only when the box really stays unticked.
                pBoxSettings.Visible = false;
                cbdndsettings.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
        }

        /// <summary>
        /// WinForms raises CheckedChanged on a radio button when it gains and when it loses its
        /// check, so set_BackupType_Controls runs for either change.
        /// </summary>
        private void rbIncremental_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
                set_BackupType_Controls();
            }
            catch (Exception)
            {
            }
        }
        private void rbDifferential_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
                set_BackupType_Controls();

                if (!bLoading)
                {
                    if (rbDifferential.Checked)
                    {
                        //-3.4.0.2 - Recommended instead of Suggested - Defect Row 151 of 3.4.0.2 Release Feedback Sheet
                        String msg = objINI.IniReadValue("Schedule", "strMSG50", "Recommended ONLY if you have multiple backup software running the same backup job");
                        // The message box appears only when Global.newsetid is positive and equals
                        // Global.SchedulestartupsetID, so a newsetid of 0 never shows it;
                        // otherwise the hint is a tooltip on rbDifferential, and only when
                        // Global.bshowtooltip is set.
                        if (Global.newsetid > 0 && Global.newsetid == Global.SchedulestartupsetID)
                            MessageBox.Show(msg, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        else if (Global.bshowtooltip) Common.ShowToolTip(msg, rbDifferential);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Only the label font follows the toggle; GrayWhenDisabled is set to true in both branches
        /// and nothing is marked dirty.
        /// </summary>
        private void tsDifferentialMode_CheckedChanged(object sender, System.EventArgs e)
        {
            if (tsDifferentialMode.Checked)
            {
                tsDifferentialMode.GrayWhenDisabled = true;
                lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_BOLD;
            }
            else
            {
                tsDifferentialMode.GrayWhenDisabled = true;
                lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_NORMAL;
            }
        }
        private void rbFull_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
                set_BackupType_Controls();

                //* case no:1193115. To apply backup scheme and default setting for BMR backupset.
                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {
                    // These defaults apply when the set name matches BMR.BackupSetNameBMR,
                    // compared case-insensitively, and the test does not look at rbFull.Checked.
                    // Each assignment fires that control's handler when it changes the value; for
                    // example cbSplit going false hides the chunk fields and zeros them.
                    cbSplit.Checked = false;
                    tsEncryption.Checked = true;
                    cmbCompressionLevel.SelectedIndex = 0;
                    chkSkipFreeSpace.Checked = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void rbDrateRel_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
                set_BackupType_Controls();
                // chkNoEncryption is enabled on every change of rbDrateRel, checked or not.
                chkNoEncryption.Enabled = true;

                if (!bLoading)
                {
                    if (rbDrateRel.Checked)
                    {
                        String msg = objINI.IniReadValue("Schedule", "strMSG57", "Local store is used to create patch files, make sure you have adequate free space");
                        // The draterel hint follows the same rule as the differential one: a
                        // message box for a newly created startup set, otherwise a tooltip if
                        // tooltips are on.
                        if (Global.newsetid > 0 && Global.newsetid == Global.SchedulestartupsetID)
                            MessageBox.Show(msg, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        else if (Global.bshowtooltip) Common.ShowToolTip(msg, rbDrateRel);
                    }
                }

                if (rbDrateRel.Checked)
                {
                    // The checked branch shows the draterel options panel and the
                    // differential-mode toggle, then narrows them for image-type sets.
                    rbDrateRel.Font = colors.FONT_LABEL_SCH_BOLD;
                    lblRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
                    tsDifferentialMode.Visible = true;
                    lblDifferentialMode.Font = colors.FONT_LABEL_SCH_DIFFMODE_NORMAL;
                    lblDifferentialMode.Visible = true;
                    pnlDrateRelOption.Visible = true;
                    cbSplit.Enabled = true;

                    // For a bmr-type set the differential mode is switched off and hidden,
                    // roll-forward is disabled and the size threshold is selected.
                    if (Global.BACKUPSET_TYPE == (int)BACKUPSET_BACKUP_TYPE.bmr)
                    {
                        tsDifferentialMode.Checked = false;
                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;
                        rbThresholdSize.Checked = true;
                        rbThresholdSize.Font = colors.FONT_LABEL_SCH_BOLD;

                        //-3.4.2.6: Defect: Row 57 of 3.4.2.7 Release Feedback: This is a backup scheduling pop up issue. When any backupset type other than “File” is selected by the user and “Local” Destination is also selected and Split Checkbox enabled. 
                        //User interface should set Split checkbox disabled and unchecked in order to avoid schedule setting to be inconsistent 
                        //P.S.-This problem was not only with Full Backup but for both Incremental Forever and Full Backup as well. Also,Split Checkbox stayed Checked(enabled).
                        if (rbDrateRel.Checked)
                            cbSplit.Enabled = false;

                        // cbSplit ends up ticked but disabled; if the tick is new, the cbSplit
                        // handler runs and, after loading, fills the chunk defaults "1000" and
                        // "250".
                        cbSplit.Checked = true;
                    }
                    else
                    {
                        lblDifferentialMode.Visible = true;
                        tsDifferentialMode.Visible = true;
                    }
                    // A set name matching the BMR, Hyper-V or VMware name, trimmed and compared
                    // case-insensitively, hides the differential mode and disables roll-forward
                    // even when BACKUPSET_TYPE is not bmr.
                    if (cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower() || cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower() || cmbBackupSet.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                    {
                        lblDifferentialMode.Visible = false;
                        tsDifferentialMode.Visible = false;
                        rbRollFwdThreshold.Enabled = false;
                    }


                    // The threshold combo is enabled first and disabled again when roll-forward is
                    // the chosen threshold.
                    cmbThresholdSize.Enabled = true;
                    if (rbRollFwdThreshold.Checked)
                    {
                        cmbThresholdSize.Enabled = false;
                        rbThresholdSize.Font = colors.FONT_LABEL_SCH_NORMAL;
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
                        txtRollFwd.Font = colors.FONT_LABEL_SCH_BOLD;
                        txtRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
                        if (string.IsNullOrEmpty(txtRollFwd.Text) || txtRollFwd.Text == "0")
                        {
                            // An empty or "0" roll-forward count becomes "10" in both boxes; "5"
                            // would be kept.
                            txtRollFwd.Text = "10";
                            txtRollFwdThreshold.Text = "10";
                        }
                    }
                    else
                    {
                        rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;
                        txtRollFwd.Font = colors.FONT_LABEL_SCH_NORMAL;
                        txtRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;
                        rbThresholdSize.Font = colors.FONT_LABEL_SCH_BOLD;
                        cmbThresholdSize.Font = colors.FONT_LABEL_SCH_BOLD;
                    }
                    // The full-image panel sits at y 104 while the draterel options are shown
                    // and at y 69 otherwise, a 35 pixel shift. It moves only if it is already
                    // visible.
                    if (pnlFullImageBackupSettings.Visible) pnlFullImageBackupSettings.Location = new Point(3, 104);
                }
                else
                {
                    // The unchecked branch hides the draterel controls but leaves
                    // tsDifferentialMode.Checked as it is; only the bmr case clears it.
                    rbDrateRel.Font = colors.FONT_LABEL_SCH_NORMAL;
                    lblRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;
                    tsDifferentialMode.Visible = false;
                    lblDifferentialMode.Visible = false;
                    tsDifferentialMode.Visible = false;
                    pnlDrateRelOption.Visible = false;
                    if (pnlFullImageBackupSettings.Visible) pnlFullImageBackupSettings.Location = new Point(3, 69);
                }

                // set_ecp_controls runs last, after the draterel controls are settled, for both
                // check and uncheck.
                set_ecp_controls();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches between roll-forward and size thresholds, touching those controls only while
        /// rbDrateRel is checked; the font is set in every case.
        /// </summary>
        private void rbRollFwdThreshold_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }
                if (rbDrateRel.Checked)
                {
                    if (rbRollFwdThreshold.Checked)
                    {
                        // As in the rbDrateRel handler, an empty or "0" count becomes "10" in both
                        // boxes.
                        if (string.IsNullOrEmpty(txtRollFwd.Text) || txtRollFwd.Text == "0")
                        {
                            txtRollFwd.Text = "10";
                            txtRollFwdThreshold.Text = "10";
                        }
                        // Unchecking rbThresholdSize fires its handler, which only changes its
                        // font.
                        rbThresholdSize.Checked = false;
                        cmbThresholdSize.Enabled = false;
                        txtRollFwd.Enabled = true;
                        txtRollFwdThreshold.Enabled = true;
                    }
                    else
                    {
                        // Leaving roll-forward zeroes both boxes and disables them, so the size
                        // threshold is the only one in force.
                        txtRollFwd.Text = "0";
                        txtRollFwdThreshold.Text = "0";
                        txtRollFwdThreshold.Enabled = false;
                        txtRollFwd.Enabled = false;
                        rbThresholdSize.Checked = true;
                        cmbThresholdSize.Enabled = true;
                        // SelectedIndex -1 means no size is chosen; index 0 is picked so a size is
                        // always selected once this option is active.
                        if (cmbThresholdSize.SelectedIndex < 0)
                        {
                            cmbThresholdSize.SelectedIndex = 0;
                        }
                    }
                    // The dirty mark is repeated after the threshold controls have changed.
                    if (!bLoading)
                    {
                        Global.IsDirty = true;
                        EditForm();
                    }
                }
                if (rbRollFwdThreshold.Checked)
                    rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_BOLD;
                else
                    rbRollFwdThreshold.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Only the font follows this radio button; choosing it does not mark the form dirty by
        /// itself.
        /// </summary>
        private void rbThresholdSize_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rbThresholdSize.Checked)
                rbThresholdSize.Font = colors.FONT_LABEL_SCH_BOLD;
            else
                rbThresholdSize.Font = colors.FONT_LABEL_SCH_NORMAL;

        }
        private void rbDaily_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                // set_Schedule_Controls runs before the loading test, so it also runs while the
                // form is filled, and it runs again after the controls below change.
                set_Schedule_Controls();
                if (bLoading) return;

                if (!bLoading)
                {
                    // This dirty mark comes without EditForm, so when skipclick stops the handler,
                    // the form is dirty but EditForm has not run.
                    Global.IsDirty = true;
                }
                lblAction.Visible = false;
                cmbNETReadyAction.Visible = false;
                // With skipclick set, only lblAction and cmbNETReadyAction are hidden; the date,
                // windows, chkC2D and font stay untouched.
                if (skipclick) return;
                // A start date in the past is moved to now; for example yesterday becomes the
                // current time, while a future date is kept.
                if (Convert.ToDateTime(dtpDate.Value) < Convert.ToDateTime(DateTime.Now)) dtpDate.Value = DateTime.Now;
                lblDate.Text = "Start:";
                lblDate.Visible = false;
                dtpDate.Visible = false;
                cmbStartTime.Enabled = true;
                // The attempt and backup window combos are enabled and bold only when their check
                // boxes are ticked, matching the state their own handlers set.
                if (cbAttemptWindow.Checked)
                {
                    cmbAttemptWindow.Enabled = true;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbAttemptWindow.Enabled = false;
                    cmbAttemptWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }
                if (cbbackupwindow.Checked)
                {
                    cmbBackupWindow.Enabled = true;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else
                {
                    cmbBackupWindow.Enabled = false;
                    cmbBackupWindow.Font = colors.FONT_LABEL_SCH_NORMAL;
                }

                // chkC2D is enabled unless Global.AllowLocal equals 2; this handler never disables
                // it.
                if(Global.AllowLocal!=2)
                    chkC2D.Enabled = true;
                set_Schedule_Controls();

                if (!bLoading)
                {
                    Global.IsDirty = true;
                    EditForm();
                }

                // Because the event also fires when another schedule option takes the check, the
                // else branch unbolds rbDaily in that case.
                if (rbDaily.Checked)
                {
                    rbDaily.Font = colors.FONT_LABEL_SCH_BOLD;
                }
                else rbDaily.Font = colors.FONT_LABEL_SCH_NORMAL;
            }
            catch (Exception)
            {
            }
        }

    }

}
