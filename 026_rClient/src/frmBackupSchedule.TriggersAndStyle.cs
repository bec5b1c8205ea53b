using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using Microsoft.Win32.TaskScheduler;

using System.Xml.Serialization;
using System.Text.RegularExpressions;


namespace rClient
{
    public partial class frmBackupSchedule : Form
    {        
        #region AdvntageTaskSettings

        /// <summary>
        /// Parses "N unit" strings such as "30 minutes", "2 hours" or "1 days" and applies them to
        /// every trigger of the named scheduled task. It then registers the task again. Empty or
        /// malformed inputs leave that setting on the triggers as it was.
        /// </summary>
        public void UpdateAdvancedTriggerSettings(string sTaskName, string strRepeatTaskevery, string strForadurationof
                                                   , bool boolStopAllrunningtasks, string strStoptaskifitrunslongerthan)
        {
            //Task trigger Advanced Operation
            int RepeatTaskevery = 0;
            int Foradurationof = 0;
            int Stoptaskifitrunslongerthan = 0;

            string strRepeatTaskto = "";
            string strForadurationto = "";
            string strStoptaskto = "";

            try
            {
                if (!string.IsNullOrEmpty(strRepeatTaskevery))
                {
                    // The interval string is split on single spaces: the first word is the count
                    // and the second is the unit.
                    string[] strRepeaTaskeverySplit = strRepeatTaskevery.Split(' ');
                    int SplitWordCount = 0;
                    // Only exactly two space-separated words are accepted. "30  minutes" with a
                    // double space splits into three parts and is ignored, so the interval stays
                    // as it is.
                    if (strRepeaTaskeverySplit != null && strRepeaTaskeverySplit.Length == 2)
                    {
                        foreach (string strWord in strRepeaTaskeverySplit)
                        {
                            SplitWordCount += 1;

                            // Convert.ToInt16 throws on text that is not a number or lies outside
                            // -32768..32767. The outer catch then logs it, and no trigger is
                            // changed or registered. Zero or negative values parse fine but are
                            // skipped later by the "> 0" checks.
                            if (SplitWordCount == 1)
                                RepeatTaskevery = Convert.ToInt16(strWord);
                            if (SplitWordCount == 2)
                            {
                                strRepeatTaskto = strWord;
                            }                                
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strForadurationof))
                {
                    // The duration accepts either "N unit" or the single word "Indefinitely".
                    string[] strForadurationofSplit = strForadurationof.Split(' ');
                    int SplitWordCount = 0;
                    if (strForadurationofSplit != null && strForadurationofSplit.Length == 2)
                    {
                        foreach (string strWord in strForadurationofSplit)
                        {
                            SplitWordCount += 1;

                            if (SplitWordCount == 1)
                                Foradurationof = Convert.ToInt16(strWord);
                            if (SplitWordCount == 2)
                            {
                                strForadurationto = strWord;
                            }
                        }
                    }
                    else if (strForadurationofSplit != null && strForadurationofSplit.Length == 1)
                    {
                        foreach (string strWord in strForadurationofSplit)
                        {
                            // A single word counts only when it is exactly "Indefinitely", and
                            // this comparison is case-sensitive. Any other single word leaves the
                            // unit empty, so the trigger's duration is left untouched.
                            if (strWord == "Indefinitely")
                            {
                                strForadurationto = strWord;
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strStoptaskifitrunslongerthan))
                {
                    // The same "N unit" rule applies here.
                    string[] strStoptaskifitrunslongerthanSplit = strStoptaskifitrunslongerthan.Split(' ');
                    int SplitWordCount = 0;
                    if (strStoptaskifitrunslongerthanSplit != null && strStoptaskifitrunslongerthanSplit.Length == 2)
                    {
                        foreach (string strWord in strStoptaskifitrunslongerthanSplit)
                        {
                            SplitWordCount += 1;

                            if (SplitWordCount == 1)
                                Stoptaskifitrunslongerthan = Convert.ToInt16(strWord);
                            if (SplitWordCount == 2)
                            {
                                strStoptaskto = strWord;
                            }
                        }
                    }
                }

                

                // This inner try keeps scheduler failures, such as a lookup, access or
                // registration error, under their own log tag, apart from the parse failures
                // caught by the outer handler.
                try
                {
                    using (TaskService ts = new TaskService())
                    {
                        // When no task has this name the result is null, and nothing is changed or
                        // registered.
                        Task t = ts.GetTask(sTaskName);

                        if (t != null)
                        {
                            // The definition is read once and is the one passed to
                            // RegisterTaskDefinition after the triggers are edited.
                            TaskDefinition td = t.Definition;

                            foreach (Trigger T in t.Definition.Triggers)
                            {
                                T.StartBoundary = T.StartBoundary;

                                if (boolStopAllrunningtasks)
                                {
                                    // The flag can only switch this on. Passing false never clears
                                    // a value the trigger already has.
                                    T.Repetition.StopAtDurationEnd = true;
                                }

                                //Repeat task every
                                if (!string.IsNullOrEmpty(strRepeatTaskto) && RepeatTaskevery > 0)
                                {
                                    if (strRepeatTaskto.ToLower() == "hours")
                                    {
                                        // Hours are stored as minutes, so "2 hours" gives an
                                        // interval of 120 minutes. Any unit other than hours or
                                        // minutes leaves the existing interval unchanged.
                                        T.Repetition.Interval = TimeSpan.FromMinutes((double)(RepeatTaskevery * 60));
                                    }
                                    else if (strRepeatTaskto.ToLower() == "minutes")
                                    {
                                        T.Repetition.Interval = TimeSpan.FromMinutes((double)RepeatTaskevery);
                                    }
                                }

                                //For a Duration of
                                if (strForadurationto.ToLower() == "indefinitely")
                                {
                                    //default Duration without Ending Tag, forever running obviously...
                                    T.Repetition.Duration = TimeSpan.Zero;
                                }
                                else if (!string.IsNullOrEmpty(strForadurationto) && Foradurationof > 0)
                                {
                                    // Unit names are compared in lower case, so "Hours" and
                                    // "hours" both match.
                                    if (strForadurationto.ToLower() == "hours")
                                    {
                                        // Adds one minute on top of the requested length, so "2
                                        // hours" becomes 121 minutes. The same extra minute is
                                        // added for minutes and days below.
                                        T.Repetition.Duration = TimeSpan.FromMinutes((double)(Foradurationof * 60 + 1));
                                    }
                                    else if (strForadurationto.ToLower() == "minutes")
                                    {
                                        // Adds the same extra minute, so "30 minutes" becomes a
                                        // duration of 31 minutes.
                                        T.Repetition.Duration = TimeSpan.FromMinutes((double)(Foradurationof + 1));
                                    }
                                    else if (strForadurationto.ToLower() == "days")
                                    {
                                        // Days are turned into minutes plus the same extra minute,
                                        // so "1 days" becomes 24 * 60 + 1 = 1441 minutes.
                                        T.Repetition.Duration = TimeSpan.FromMinutes((double)(Foradurationof * 24 * 60 + 1));
                                    }
                                }
                            }

                            //Stop task if it runs longer than
                            if (!string.IsNullOrEmpty(strStoptaskto) && Stoptaskifitrunslongerthan > 0)
                            {
                                if (strStoptaskto.ToLower() == "hours")
                                    td.Settings.ExecutionTimeLimit = TimeSpan.FromHours((double)Stoptaskifitrunslongerthan);
                                else if (strStoptaskto.ToLower() == "minutes")
                                    td.Settings.ExecutionTimeLimit = TimeSpan.FromMinutes((double)Stoptaskifitrunslongerthan);
                                else if (strStoptaskto.ToLower() == "days")
                                    td.Settings.ExecutionTimeLimit = TimeSpan.FromDays((double)Stoptaskifitrunslongerthan);
                            }

                            // Registers under the stored Windows account with a password logon
                            // only when both the user and the password are set. Otherwise the task
                            // runs as SYSTEM with a service-account logon. CreateOrUpdate
                            // overwrites the existing task of the same name.
                            if (!string.IsNullOrEmpty(WindowsPass) && !string.IsNullOrEmpty(WindowsUser))
                                ts.RootFolder.RegisterTaskDefinition(sTaskName, td, Microsoft.Win32.TaskScheduler.TaskCreation.CreateOrUpdate, WindowsUser, WindowsPass, TaskLogonType.Password, null);
                            else
                                ts.RootFolder.RegisterTaskDefinition(sTaskName, td, Microsoft.Win32.TaskScheduler.TaskCreation.CreateOrUpdate, "SYSTEM", null, TaskLogonType.ServiceAccount, null);
                        }
                    }
                }
                catch (Exception Ex)
                {
                    // The exception message is logged and the method returns without rethrowing,
                    // so the caller gets no sign that the task was not updated.
                    Logs.WriteLog("Excp(UpdateContinuousTaskTrigger()) - Ex : " + Ex.Message.ToString(), 0, 0);
                }
            }
            catch (Exception Ex)
            {
                // A parse failure lands here before the scheduler is opened. The task is left
                // exactly as it was.
                Logs.WriteLog("Excp(UpdateAdvancedTriggerSettings()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }
        #endregion
#if false // older design (frmSchedule): ControlStyle, LoadImages, AddLocalDrive style its controls; frmBackupSchedule has none of them
        #region Events

        /// <summary>
        /// Applies the shared colour and font palette to every panel, label, input and button on
        /// this form. If a line throws, the controls after it keep their designer styling, because
        /// the catch only logs and does not resume.
        /// </summary>
        protected void ControlStyle()
        {
            try
            {
                // The top panel has no border and uses the panel back colour, so it blends with
                // the header strip.
                pnltopPanel.BorderStyle = BorderStyle.None;
                pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;

                pnlBackupLocations.ForeColor = colors.FORE_COLOR_BLACK;
                pnlBackupLocations.Font = colors.FONT_LABEL;
                pnlBackupLocations.BackColor = colors.BACK_COLOR_WHITE;

                pnlBackuptype.ForeColor = colors.FORE_COLOR_BLACK;
                pnlBackuptype.Font = colors.FONT_LABEL;
                pnlBackuptype.BackColor = colors.BACK_COLOR_WHITE;

                pnlBackupPeriod.ForeColor = colors.FORE_COLOR_BLACK;
                pnlBackupPeriod.Font = colors.FONT_LABEL;
                pnlBackupPeriod.BackColor = colors.BACK_COLOR_WHITE;

                pnlScheduleOptions.ForeColor = colors.FORE_COLOR_BLACK;
                pnlScheduleOptions.Font = colors.FONT_LABEL;
                pnlScheduleOptions.BackColor = colors.BACK_COLOR_WHITE;

                pnlDrateRelOptions.ForeColor = colors.FORE_COLOR_BLACK;
                pnlDrateRelOptions.Font = colors.FONT_LABEL;
                pnlDrateRelOptions.BackColor = colors.BACK_COLOR_WHITE;

                pnlProperties.ForeColor = colors.FORE_COLOR_BLACK;
                pnlProperties.Font = colors.FONT_LABEL;
                pnlProperties.BackColor = colors.BACK_COLOR_WHITE;

                lbtnClose.BackColor = colors.BACK_COLOR_RGB;
                lbtnClose.Font = colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                // The close link is styled as white text on the accent background and is never
                // underlined, even on hover or click.
                lbtnClose.LinkBehavior = LinkBehavior.NeverUnderline;

                lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
                lblHeader.Font = colors.FONT_TOPBAR;
                lblHeader.BackColor = colors.BACK_COLOR_RGB;

                // The tip label uses the mandatory-error colour on white so it stands out from the
                // black field labels.
                lblTip.ForeColor = colors.COLOR_MANDATORY_ERROR;
                lblTip.Font = colors.FONT_TOPBAR;
                lblTip.BackColor = colors.FORE_COLOR_WHITE;

                lblAttemptWindow.ForeColor = colors.FORE_COLOR_BLACK;
                lblAttemptWindow.Font = colors.FONT_LABEL;
                lblAttemptWindow.BackColor = colors.BACK_COLOR_WHITE;

                lblAction.ForeColor = colors.FORE_COLOR_BLACK;
                lblAction.Font = colors.FONT_LABEL;
                lblAction.BackColor = colors.BACK_COLOR_WHITE;

                lblDate.ForeColor = colors.FORE_COLOR_BLACK;
                lblDate.Font = colors.FONT_LABEL;
                lblDate.BackColor = colors.BACK_COLOR_WHITE;

                lblBackupSet.ForeColor = colors.FORE_COLOR_BLACK;
                lblBackupSet.Font = colors.FONT_LABEL;
                lblBackupSet.BackColor = colors.BACK_COLOR_WHITE;

                lblStartTime.ForeColor = colors.FORE_COLOR_BLACK;
                lblStartTime.Font = colors.FONT_LABEL;
                lblStartTime.BackColor = colors.BACK_COLOR_WHITE;

                lblBackupWindow.ForeColor = colors.FORE_COLOR_BLACK;
                lblBackupWindow.Font = colors.FONT_LABEL;
                lblBackupWindow.BackColor = colors.BACK_COLOR_WHITE;

                cmbAttemptWindow.ForeColor = colors.FORE_COLOR_BLACK;
                // Input controls use FONT_INPUT_CONTROLS, while their captions use FONT_LABEL, so
                // values and labels can be told apart.
                cmbAttemptWindow.Font = colors.FONT_INPUT_CONTROLS;
                cmbAttemptWindow.BackColor = colors.BACK_COLOR_WHITE;

                cmbBackupWindow.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBackupWindow.Font = colors.FONT_INPUT_CONTROLS;
                cmbBackupWindow.BackColor = colors.BACK_COLOR_WHITE;

                cmbBackupSet.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBackupSet.Font = colors.FONT_INPUT_CONTROLS;
                cmbBackupSet.BackColor = colors.BACK_COLOR_WHITE;

                dtpDate.ForeColor = colors.FORE_COLOR_BLACK;
                dtpDate.Font = colors.FONT_INPUT_CONTROLS;
                dtpDate.BackColor = colors.BACK_COLOR_WHITE;

                cmbStartTime.ForeColor = colors.FORE_COLOR_BLACK;
                cmbStartTime.Font = colors.FONT_INPUT_CONTROLS;
                cmbStartTime.BackColor = colors.BACK_COLOR_WHITE;

                cmbNETReadyAction.ForeColor = colors.FORE_COLOR_BLACK;
                cmbNETReadyAction.Font = colors.FONT_INPUT_CONTROLS;
                cmbNETReadyAction.BackColor = colors.BACK_COLOR_WHITE;

                cmbFileSelection.ForeColor = colors.FORE_COLOR_BLACK;
                cmbFileSelection.Font = colors.FONT_INPUT_CONTROLS;
                cmbFileSelection.BackColor = colors.BACK_COLOR_WHITE;

                cmbCompressionLevel.ForeColor = colors.FORE_COLOR_BLACK;
                cmbCompressionLevel.Font = colors.FONT_INPUT_CONTROLS;
                cmbCompressionLevel.BackColor = colors.BACK_COLOR_WHITE;

                cmbpurge.ForeColor = colors.FORE_COLOR_BLACK;
                cmbpurge.Font = colors.FONT_INPUT_CONTROLS;
                cmbpurge.BackColor = colors.BACK_COLOR_WHITE;

                cmbThresholdSize.ForeColor = colors.FORE_COLOR_BLACK;
                cmbThresholdSize.Font = colors.FONT_INPUT_CONTROLS;
                cmbThresholdSize.BackColor = colors.BACK_COLOR_WHITE;

                cmbBackupSet.ForeColor = colors.FORE_COLOR_BLACK;
                cmbBackupSet.Font = colors.FONT_INPUT_CONTROLS;
                cmbBackupSet.BackColor = colors.BACK_COLOR_WHITE;

                txtSesionQuota.ForeColor = colors.FORE_COLOR_BLACK;
                txtSesionQuota.Font = colors.FONT_INPUT_CONTROLS;
                txtSesionQuota.BackColor = colors.BACK_COLOR_WHITE;

                txtSesionQuotaNuberofBackupsetstokeepOnline.ForeColor = colors.FORE_COLOR_BLACK;
                txtSesionQuotaNuberofBackupsetstokeepOnline.Font = colors.FONT_INPUT_CONTROLS;
                txtSesionQuotaNuberofBackupsetstokeepOnline.BackColor = colors.BACK_COLOR_WHITE;

                txtRollFwdThreshold.ForeColor = colors.FORE_COLOR_BLACK;
                txtRollFwdThreshold.Font = colors.FONT_INPUT_CONTROLS;
                txtRollFwdThreshold.BackColor = colors.BACK_COLOR_WHITE;

                lblCompressionLevel.ForeColor = colors.FORE_COLOR_BLACK;
                lblCompressionLevel.Font = colors.FONT_LABEL;
                lblCompressionLevel.BackColor = colors.BACK_COLOR_WHITE;

                lblFileSelection.ForeColor = colors.FORE_COLOR_BLACK;
                lblFileSelection.Font = colors.FONT_LABEL;
                lblFileSelection.BackColor = colors.BACK_COLOR_WHITE;

                lblNumberOfBackupSetstoKeepOnline.ForeColor = colors.FORE_COLOR_BLACK;
                lblNumberOfBackupSetstoKeepOnline.Font = colors.FONT_LABEL;
                lblNumberOfBackupSetstoKeepOnline.BackColor = colors.BACK_COLOR_WHITE;

                lblPurge.ForeColor = colors.FORE_COLOR_BLACK;
                lblPurge.Font = colors.FONT_LABEL;
                lblPurge.BackColor = colors.BACK_COLOR_WHITE;

                lblSessionQuota.ForeColor = colors.FORE_COLOR_BLACK;
                lblSessionQuota.Font = colors.FONT_LABEL;
                lblSessionQuota.BackColor = colors.BACK_COLOR_WHITE;

                lblThresholdSize.ForeColor = colors.FORE_COLOR_BLACK;
                lblThresholdSize.Font = colors.FONT_LABEL;
                lblThresholdSize.BackColor = colors.BACK_COLOR_WHITE;

                //BottomOfPage
                btnApply.BackColor = colors.BACK_COLOR_WHITE;
                // The buttons along the bottom share one outlined style. White background and
                // accent-coloured text, with the accent colour used for the border and for the
                // hover and pressed backgrounds.
                btnApply.Font = colors.FONT_LABEL;
                btnApply.ForeColor = colors.FORE_COLOR_RGB;
                btnApply.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnApply.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnApply.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btnOptions.BackColor = colors.BACK_COLOR_WHITE;
                btnOptions.Font = colors.FONT_LABEL;
                btnOptions.ForeColor = colors.FORE_COLOR_RGB;
                btnOptions.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnOptions.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnOptions.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btnAdvancedOptions.BackColor = colors.BACK_COLOR_WHITE;
                btnAdvancedOptions.Font = colors.FONT_LABEL;
                btnAdvancedOptions.ForeColor = colors.FORE_COLOR_RGB;
                btnAdvancedOptions.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnAdvancedOptions.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnAdvancedOptions.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btnDndsettings.BackColor = colors.BACK_COLOR_WHITE;
                btnDndsettings.Font = colors.FONT_LABEL;
                btnDndsettings.ForeColor = colors.FORE_COLOR_RGB;
                btnDndsettings.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnDndsettings.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnDndsettings.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                btnCancel.BackColor = colors.BACK_COLOR_WHITE;
                btnCancel.Font = colors.FONT_LABEL;
                btnCancel.ForeColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnCancel.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                //Bit v1 Backup locations               
                btnImageBackupLocation.BackColor = colors.BACK_COLOR_WHITE;
                btnImageBackupLocation.Font = colors.FONT_LABEL;
                btnImageBackupLocation.ForeColor = colors.FORE_COLOR_RGB;
                btnImageBackupLocation.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnImageBackupLocation.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnImageBackupLocation.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                lblDays.ForeColor = colors.FORE_COLOR_BLACK;
                lblDays.Font = colors.FONT_LABEL;
                lblDays.BackColor = colors.BACK_COLOR_WHITE;
                lblKLVersioning.ForeColor = colors.FORE_COLOR_BLACK;
                lblKLVersioning.Font = colors.FONT_LABEL;
                lblKLVersioning.BackColor = colors.BACK_COLOR_WHITE;

                txtKLVersioning.ForeColor = colors.FORE_COLOR_BLACK;
                txtKLVersioning.Font = colors.FONT_INPUT_CONTROLS;
                txtKLVersioning.BackColor = colors.BACK_COLOR_WHITE;

                //v1 color settings
                pnlFullImageBackupSettings.ForeColor = colors.FORE_COLOR_BLACK;
                pnlFullImageBackupSettings.Font = colors.FONT_LABEL;
                pnlFullImageBackupSettings.BackColor = colors.BACK_COLOR_WHITE;

                // Group boxes take the accent colour as their fore colour so their captions are
                // drawn in it, while child labels set their own black fore colour.
                gbFullImageBackupSetings.BackColor = colors.FORE_COLOR_WHITE;
                gbFullImageBackupSetings.Font = colors.FONT_LABEL;
                gbFullImageBackupSetings.ForeColor = colors.FORE_COLOR_RGB;

                //Group box - CheckBox
                chkSuspendBackupSet.ForeColor = colors.FORE_COLOR_BLACK;
                chkSuspendBackupSet.Font = colors.FONT_LABEL;
                chkSuspendBackupSet.BackColor = colors.BACK_COLOR_WHITE;

                // groupbox  
                gbBackupLocations.BackColor = colors.FORE_COLOR_WHITE;
                gbBackupLocations.Font = colors.FONT_LABEL;
                gbBackupLocations.ForeColor = colors.FORE_COLOR_RGB;

                gbBackupPeriod.BackColor = colors.FORE_COLOR_WHITE;
                gbBackupPeriod.Font = colors.FONT_LABEL;
                gbBackupPeriod.ForeColor = colors.FORE_COLOR_RGB;

                gbBackupTypes.BackColor = colors.FORE_COLOR_WHITE;
                gbBackupTypes.Font = colors.FONT_LABEL;
                gbBackupTypes.ForeColor = colors.FORE_COLOR_RGB;

                gbDrateRelOptions.BackColor = colors.FORE_COLOR_WHITE;
                gbDrateRelOptions.Font = colors.FONT_LABEL;
                gbDrateRelOptions.ForeColor = colors.FORE_COLOR_RGB;

                gbChunk.BackColor = colors.FORE_COLOR_WHITE;
                gbChunk.Font = colors.FONT_LABEL;
                gbChunk.ForeColor = colors.FORE_COLOR_RGB;

                cbSplit.ForeColor = colors.FORE_COLOR_BLACK;
                cbSplit.Font = colors.FONT_LABEL;
                cbSplit.BackColor = colors.BACK_COLOR_WHITE;

                lblChunkThresholdSize.ForeColor = colors.FORE_COLOR_BLACK;
                lblChunkThresholdSize.Font = colors.FONT_LABEL;
                lblChunkThresholdSize.BackColor = colors.BACK_COLOR_WHITE;
                lblChunkSize.ForeColor = colors.FORE_COLOR_BLACK;
                lblChunkSize.Font = colors.FONT_LABEL;
                lblChunkSize.BackColor = colors.BACK_COLOR_WHITE;

                btnCloud.BackColor = colors.BACK_COLOR_WHITE;
                btnCloud.Font = colors.FONT_LABEL;
                btnCloud.ForeColor = colors.FORE_COLOR_RGB;
                btnCloud.FlatAppearance.MouseOverBackColor = colors.FORE_COLOR_RGB;
                btnCloud.FlatAppearance.MouseDownBackColor = colors.FORE_COLOR_RGB;
                btnCloud.FlatAppearance.BorderColor = colors.FORE_COLOR_RGB;

                gbProperties.BackColor = colors.FORE_COLOR_WHITE;
                gbProperties.Font = colors.FONT_LABEL;
                gbProperties.ForeColor = colors.FORE_COLOR_RGB;

                gbScheduleOptions.BackColor = colors.FORE_COLOR_WHITE;
                gbScheduleOptions.Font = colors.FONT_LABEL;
                gbScheduleOptions.ForeColor = colors.FORE_COLOR_RGB;

                // These line shapes draw the accent-coloured frame around the form's content.
                lineR.BorderColor = colors.FORE_COLOR_RGB;
                lineL.BorderColor = colors.FORE_COLOR_RGB;
                lineB.BorderColor = colors.FORE_COLOR_RGB;
            }
            catch (Exception Ex)
            {
                // Styling failures are only logged, so the form still opens with whatever styling
                // was applied before the error.
                Logs.WriteLog("Excp(ControlStyle()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            {

            }
        }
        /// <summary>
        /// Loads each destination logo only when its .svg file exists in the images folder under
        /// Global.ClientDB. A missing file leaves that picture box as the designer set it, with no
        /// tooltip. An exception in one render stops the logos after it from loading.
        /// </summary>
        private void LoadImages()
        {
            try
            {
                if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "Amazon_S3.svg"))
                {
                    // MaximumSize is set through the SVGParser type, so it is one shared setting.
                    // It has to be reset to each picture box's size before every render, or a logo
                    // would take the previous box's limit.
                    SVGParser.MaximumSize = new System.Drawing.Size(pbAmazonS3.Width, pbAmazonS3.Height);
                    pbAmazonS3.Image = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "Amazon_S3.svg");
                    // The tooltip is attached only after the logo has rendered, so a box whose
                    // file is missing gets no tooltip.
                    Common.ShowToolTip("Amazon S3", pbAmazonS3);
                }

                if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "wasabi.svg"))
                {
                    SVGParser.MaximumSize = new System.Drawing.Size(pbWasabi.Width, pbWasabi.Height);
                    pbWasabi.Image = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "wasabi.svg");
                    Common.ShowToolTip("Wasabi", pbWasabi);
                }

                if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "google-drive.svg"))
                {
                    SVGParser.MaximumSize = new System.Drawing.Size(pbGoogleDrive.Width, pbGoogleDrive.Height);
                    pbGoogleDrive.Image = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "google-drive.svg");
                    Common.ShowToolTip("Google Drive", pbGoogleDrive);
                }

                if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "one_drive.svg"))
                {
                    SVGParser.MaximumSize = new System.Drawing.Size(pbOneDrive.Width, pbOneDrive.Height);
                    pbOneDrive.Image = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "one_drive.svg");
                    Common.ShowToolTip("One Drive", pbOneDrive);
                }
                if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "local-drive.svg"))
                {
                    SVGParser.MaximumSize = new System.Drawing.Size(pbLocalDrive.Width, pbLocalDrive.Height);
                    pbLocalDrive.Image = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "local-drive.svg");
                    // The local-drive logo is labelled "Map Drive" in its tooltip rather than
                    // "Local Drive".
                    Common.ShowToolTip("Map Drive", pbLocalDrive);
                }
                if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "Dropbox.svg"))
                {
                    SVGParser.MaximumSize = new System.Drawing.Size(pbDropbox.Width, pbDropbox.Height);
                    pbDropbox.Image = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + Common.AppendBS("images") + "Dropbox.svg");
                    Common.ShowToolTip("Dropbox", pbDropbox);
                }
            }
            catch (Exception Ex)
            {
                // Any failure here is logged and the form keeps whatever logos were already
                // loaded.
                Logs.WriteLog("Excp(LoadImages()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
        }
        private void AddLocalDrive()
        {
            try
            {
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(AddLocalDrive()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
        }
        #endregion
#endif
    }
}
