/*
 * Loads, shows and applies the client's preferences in a form split into five panels: connection,
 * advanced options, backup exclusions, backup settings and client locks. Tool-strip items switch
 * between the panels. The Load handler fills the controls from the static Preferences values, from
 * Global settings and from an INI file of CPU and memory thresholds. While it runs, bLoading is
 * true, so change handlers such as txtPassword_TextChanged ignore these programmatic edits.
 * btnApply_Click validates the entries, saves exclusions, lock codes and preferences, recomputes
 * globals such as maximum file size, buffer size and priority, and hands them to
 * Common.SaveRegValues. It then reloads preferences from the database unless a password mismatch
 * means the typed values must stay on screen.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Npgsql;
using Svg;

/// Prefrences form 
namespace rClient
{
    public partial class frmpreferences : System.Windows.Forms.Form
    {
        /// <summary>
        /// Fills every control from stored settings before the form is shown. Everything runs
        /// inside one try, so an exception logs and skips the rest of the loading. The finally
        /// block always clears bLoading, so the change handlers work again even after a failure.
        /// </summary>
        private void frmpreferencescopy_Load(System.Object sender, System.EventArgs e)
        {
            string[] retailactive = new string[2];
            string keyfound;
            try
            {    
               
                // The two size-limit choices come from the Preferences section of ini_File, with
                // built-in defaults when a key is absent. Index 0 is the entry that btnApply_Click
                // treats as no limit (MaxFileSize 0).
                retailactive[0] = ini_File.IniReadValue("Preferences", "cmbMaxFileSize0", "Unlimited");
                retailactive[1] = ini_File.IniReadValue("Preferences", "cmbMaxFileSize1", "Limited");

                {
                    // The upper bound is inclusive, so with two entries the loop adds indexes 0
                    // and 1 in that order.
                    var loopTo = retailactive.Length - 1;
                    for (int i = 0; i <= loopTo; i++)
                        cmbMaxFileSize.Items.Add(retailactive[i]);
                }

                tbllayoupanelconnection.Enabled = false;
                try
                {
                    int resourceInt = 0;
                    // The thresholds come from a separate INI file whose path is
                    // Common.AppendBS(Global.ClientDB) followed by sIniName. When that file does
                    // not exist, the CPU and memory controls keep their designer state.
                    INIFile ini = new INIFile(Common.AppendBS(Global.ClientDB) + sIniName); 
                    if (File.Exists(Common.AppendBS(Global.ClientDB) + sIniName))
                    {
                        // Process CPU status
                        string cputStatus = ini.IniReadValue("NGClient", "CpuThreshold", "0");
                        // Both thresholds default to "0", which the branches below treat as
                        // "feature switched off".
                        string memtStatus = ini.IniReadValue("NGClient", "MemoryThreshold", "0");

                        // Only the exact text "0" takes this branch. A value such as " 0" fails
                        // this comparison but still parses, because int.TryParse allows
                        // surrounding spaces, so it is shown as enabled with 0.
                        if (cputStatus == "0")
                        {
                            togggleswitchcpu.Checked = false;
                            // Cpu Usage Disabled
                            lblcputres.Enabled = false;
                            SliderCpu.Enabled = false;
                            // A disabled slider is parked at 10. cputres is left untouched, so it
                            // keeps whatever value it had before.
                            SliderCpu.Value = 10;
                        }
                        else
                        {
                            // Text that is not an integer, for example "abc" or "50%", is treated
                            // the same as "0": the switch is off and the slider is disabled at 10.
                            if (!int.TryParse(cputStatus, out resourceInt))
                            {
                                togggleswitchcpu.Checked = false;
                                // In Case of invalid value
                                lblcputres.Enabled = false; 
                                SliderCpu.Enabled = false; 
                                SliderCpu.Value = 10;                               
                            }
                            else
                            {
                                // Cpu Usage Enabled
                                togggleswitchcpu.Checked = true;
                                lblcputres.Enabled = true;
                                SliderCpu.Enabled = true;
                                // The value is used as read, with no range check. For example,
                                // "75" sets the slider to 75 and cputres to 75.
                                SliderCpu.Value = Convert.ToInt32(cputStatus);  
                                // Set up default value in case slider not changes
                                cputres = Convert.ToInt32(cputStatus);
                            }
                        } 
                        
                        // Same three-way rule as the CPU threshold: "0" or non-numeric text
                        // disables the memory controls, and any other integer enables them and
                        // seeds memtres.
                        if(memtStatus == "0")
                        {
                            toogleswitchmem.Checked = false;
                            // Memory Usage Disabled
                            lblMemtres.Enabled = false;
                            Slidermemory.Enabled = false;
                            Slidermemory.Value = 10;
                        }
                        else
                        {
                            if (!int.TryParse(memtStatus, out resourceInt))
                            {
                                toogleswitchmem.Checked = false;
                                // In Case of invalid value
                                lblMemtres.Enabled = false;
                                Slidermemory.Enabled = false;
                                Slidermemory.Value = 10;
                            }
                            else
                            {
                                // Memory Usage Enabled
                                toogleswitchmem.Checked = true;
                                lblMemtres.Enabled = true;
                                Slidermemory.Enabled = true;
                                // memtres is seeded here because a slider-change event may never
                                // fire if the user leaves the slider alone.
                                Slidermemory.Value = Convert.ToInt32(memtStatus);
                                // Set up default value in case slider not changes
                                memtres = Convert.ToInt32(memtStatus);
                            }
                        }                                               
                    }
                }
                catch (Exception)
                {
                }

                // Index 1 is the selection that btnApply_Click maps to OverridePriority 2.
                cmbprocessingpriorty.SelectedIndex = 1;

                keyfound = "";
                // The confirmation box starts disabled. Only a user edit of txtPassword enables
                // it, through txtPassword_TextChanged.
                txtConfirmPassword.Enabled = false;
                LoadLanguages();

                pnluserpassword.Visible = false;
                pnlregistration.Visible = false;
                // Set before any text box is filled, so that assigning txtPassword.Text below does
                // not count as a user change and does not enable the confirmation box.
                bLoading = true;

                if (Global.RetailVersion == 1)
                    btnGenerateKey.Visible = false;

                LoadEncryptionMethods();
                cmbencryptmethod.DropDownWidth = ComboBoxDropDownWidth(cmbencryptmethod);

                // The name is built as first name, a space (character 32), then last name. With
                // both parts empty the box holds a single space.
                txtName.Text = Preferences.Firstname + Common.Chr(32).ToString() + Preferences.Lastname;
                txtCompany.Text = Preferences.Company;
                txtAddress1.Text = Preferences.Address1;
                txtAddress2.Text = Preferences.Address2;
                txtCity.Text = Preferences.City;
                txtState.Text = Preferences.State;
                txtZipCode.Text = Preferences.ZipCode;
                txtCountry.Text = Preferences.Country;
                txtTelephone.Text = Preferences.Telephone;
                txtFax.Text = Preferences.Fax;
                txtEMail.Text = Preferences.EMail;
                txtPrefix.Text = Preferences.Prefix;
                txtAreaCode.Text = Preferences.Areacode;
                txtDUNLogin.Text = Preferences.UserLogIn;
                txtDUNPassword.Text = Preferences.UserPassword;
                txtLogin.Text = Preferences.FTPLogin;
                // Password and confirmation get the same stored value, so an untouched form passes
                // the match check in btnApply_Click.
                txtPassword.Text = Preferences.FTPPassword;
                txtConfirmPassword.Text = Preferences.FTPPassword;
                txtBackupServerURL.Text = Preferences.ServerURL;
                txtAccountGroup.Text = Preferences.Authentication;
                txtCommandPort.Text = Preferences.FTPPort;
                txttempfilepath.Text = Preferences.TempPath;
                txtdraterelrefpath.Text = Preferences.PatchRefPath;
                txtEncryptAscii.Text = Preferences.EncryptPW;
                txtoverridepassword.Text = Preferences.OverridePW;

                // The order matters here. A loopback server address is first replaced by
                // Global.OverrideIP when that is set. The FTP comparison that follows then sees
                // the replaced address.
                if (txtBackupServerURL.Text == "127.0.0.1" && Global.OverrideIP != string.Empty)
                    txtBackupServerURL.Text = Global.OverrideIP;

                txtFTPURL.Text = Preferences.FTPURL;

                // When the FTP URL equals the (possibly replaced) server address and
                // Global.DUNIpAddress is set, the server box is switched to that address instead.
                if (txtFTPURL.Text == txtBackupServerURL.Text && Global.DUNIpAddress != string.Empty)
                    txtBackupServerURL.Text = Global.DUNIpAddress;

                txtServerDialUpNumber1.Text = Preferences.DialUp1;
                txtServerDialUpNumber2.Text = Preferences.DialUp2;
                txtAccountGroup.Text = Preferences.Authentication;
                txtFullImageBackupTempPath.Text = Preferences.FIBTempPath;
                txtModem.Text = Preferences.Modem;
                txtEntryName.Text = Preferences.EntryName;
                chkAdvanced.Checked = Convert.ToBoolean(Preferences.Advanced);
                if (Global.retailflag == 1 && Global.mretail == 0)
                {
                }

                txtTimeout.Text = Preferences.Timeout.ToString();
                txtModem.Text = Preferences.Modem;
                txtEntryName.Text = Preferences.EntryName;
                chkAdvanced.Checked = Convert.ToBoolean(Preferences.Advanced);
                chkScheduleOnStartUp.Checked = Convert.ToBoolean(Preferences.AutoRun);
                chkAutoFilter.Checked = Convert.ToBoolean(Preferences.AutoFilter);
                chkprefix.Checked = Convert.ToBoolean(Preferences.UsePrefix);
                chkprefix.Checked = Convert.ToBoolean(Preferences.UsePrefix);
                chkareacode.Checked = Convert.ToBoolean(Preferences.UseAreacode);
                if (string.IsNullOrEmpty(txtCommandPort.Text) && Global.mretail == 0)
                {
                }

                ChkAlwaysSave.Checked = Convert.ToBoolean(Global.AlwaysSave);
                // An empty stored override password is shown as "Admin".
                if (string.IsNullOrEmpty(txtoverridepassword.Text))
                    txtoverridepassword.Text = "Admin";

                if (Preferences.ModemType == 0)
                    Global.ConnectMethod = 2;
                Global.ConnectMethod = 2;

                // keyfound is filled from the stored encryption method. The same name is later
                // copied to Global.strEncryptionMethodName, Global.strEncryptionMethod and the
                // print information.
                SetEncryptionMethod(Preferences.EncryptMethod, out keyfound);

                Global.strEncryptionMethodName = keyfound;
                ControlStyle();
                LoadImages();

                // The 24 lock checkboxes are collected into chkboxarrays in a fixed order, before
                // LoadLocks runs below with Preferences.LockFeature.
                chkboxarrays = new CheckBox[] { chkLockSchedulerWindow, chkchangeFileSelection, chklockNewBackupsetmenu, chklockEntirebackupsetmenu, chklockAutoSelectfeature, chkLockRestoreFileSelection, chklockredirectrestore, chklockrunscheduleoption, chklockrunnow, chklockruncopytodisk, chhlockrunestimator, chklockencryptionkeymethod, chklockdeletefilesfromserver, chklocksystemstateplugin, chklockactivedirectoryplugin, chklocksqlserverplugin, chklockexchangeserverplugin, chklocksimpleinterfacemode, chklocksharepoint, chklockcloudservices, chklockfullimagebackupplugin, chklockvmwareplugin, chklockdbconvert, chklockhypervplugin };

                // connection pannel visibility
                pnlconnection.BringToFront();
                // The connection panel is the starting view; the other four panels are hidden.
                pnladvancedoptions.Visible = false;
                pnlbackupExclusions.Visible = false;
                pnlbackupsettings.Visible = false;
                pnlclientLocks.Visible = false;

                // Setting these checkboxes can raise their CheckedChanged handlers.
                // chkHidetheBackupProgressScreen's handler writes Global.QuietMode straight back,
                // so the value does not change.
                chkStealthMode.Checked = Convert.ToBoolean(Global.StealthMode);
                chkHidetheBackupProgressScreen.Checked = Convert.ToBoolean(Global.QuietMode);

                // The special override password "everyone" triggers OverridePassword before the
                // locks are loaded.
                if (Preferences.OverridePW == "everyone")
                    OverridePassword();

                LoadLocks(Preferences.LockFeature);                
                LoadAdvancedOptions();
                LoadBackupExclusions();
                // The wildcards are loaded for ExclusionSetID, after LoadBackupExclusions has run.
                LoadWildCards(ExclusionSetID);

                // At the "user" level only the advanced-options tab stays usable, and that panel
                // is brought to the front instead of the connection panel. At "admin" and at any
                // other level all five tabs are enabled.
                if (Global.mLockUserLevel == "user")
                {
                    pnladvancedoptions.Visible = true;
                    pnladvancedoptions.BringToFront();
                    pnlconnection.SendToBack();

                    tstripConnection.Enabled = false;
                    tstripAdvncedOption.Enabled = true;
                    tstripBackupExclusion.Enabled = false;
                    tstripBackup.Enabled = false;
                    tstripClientLocks.Enabled = false;
                }
                else if (Global.mLockUserLevel == "admin")
                {
                    tstripConnection.Enabled = true;
                    tstripAdvncedOption.Enabled = true;
                    tstripBackupExclusion.Enabled = true;
                    tstripBackup.Enabled = true;
                    tstripClientLocks.Enabled = true;
                }
                else
                {
                    tstripConnection.Enabled = true;
                    tstripAdvncedOption.Enabled = true;
                    tstripBackupExclusion.Enabled = true;
                    tstripBackup.Enabled = true;
                    tstripClientLocks.Enabled = true;
                    ChangeCulture();
                }

                // This runs after the level check. When Common.Switch(12, false) is true and
                // Global.LockOverride is false, the advanced-options panel and tab are disabled.
                // For a "user" level that leaves no tab enabled.
                if (Common.Switch(12, false) && !Global.LockOverride)
                {
                    pnladvancedoptions.Enabled = false;
                    tstripAdvncedOption.Enabled = false;
                }

                ChangeCulture();

                // The caption is built after ChangeCulture has run: product name, a space, then
                // the header text.
                this.Text = Global.ProductName + " " + tstripHeaderText.Text;

                bLoading = false;

                // The loading flag is cleared here on the normal path; the finally block clears it
                // again on every path.
                Global.strEncryptionMethod = keyfound;

                // 'Print Form Information
                PrintFormInformation.UserName = !string.IsNullOrEmpty(txtLogin.Text) ? txtLogin.Text : "N/A";
                // Each print field falls back to "N/A" when its source is empty. The password is
                // copied as typed.
                PrintFormInformation.Password = !string.IsNullOrEmpty(txtPassword.Text) ? txtPassword.Text : "N/A";
                PrintFormInformation.EncryptionKeyAscii = !string.IsNullOrEmpty(txtEncryptAscii.Text) ? txtEncryptAscii.Text : "N/A";
                PrintFormInformation.EncryptionKeyHex = !string.IsNullOrEmpty(txtencryptionHex.Text) ? txtencryptionHex.Text : "N/A";
                PrintFormInformation.AccountGroup = !string.IsNullOrEmpty(txtAccountGroup.Text) ? txtAccountGroup.Text : "N/A";
                PrintFormInformation.EncryptionMethod = !string.IsNullOrEmpty(keyfound) ? keyfound : "N/A";
                try
                {
                    // The date and time parts are separated by ten spaces, and "hh ... tt" gives a
                    // 12-hour clock with AM/PM. If formatting throws, the plain
                    // DateTime.ToString() result is used.
                    PrintFormInformation.DateAndTime = DateTime.Now.ToString("MM/dd/yyyy") + "          " + DateTime.Now.ToString("hh:mm:ss tt");
                }
                catch (Exception)
                {
                    PrintFormInformation.DateAndTime = DateTime.Now.ToString();
                }

                // Giving lblTemp the same back and fore colour makes its text blend into the
                // background. The tab handlers repeat this pairing.
                lblTemp.BackColor = colors.BACK_COLOR_PREF_RGB;
                lblTemp.ForeColor = colors.BACK_COLOR_PREF_RGB;
                // The drop-down width is set again at the end of loading, this time through
                // Common.ComboBoxDropDownWidth.
                cmbencryptmethod.DropDownWidth = Common.ComboBoxDropDownWidth(cmbencryptmethod);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(frmPreferences_Load()  )-Ex: " + ex.Message, 0, 0);
            }
            finally
            {
                bLoading = false;
            }
        }

        private void lbtnClose_MouseHover(System.Object sender, System.EventArgs e)
        {
            // Hover and leave swap the close link's background between the two control-box colours
            // in colors.
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }

        private void txtdraterelrefpath_TextChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logs.WriteLog($"Excp(txtdraterelrefpath_TextChanged()  )-Ex: {ex.Message}", 0, 0);
            }
            finally
            {
            }
        }

        private void lbtnClose_MouseLeave(System.Object sender, System.EventArgs e)
        {
            lbtnClose.BackColor = colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }

        private void chkHidetheBackupProgressScreen_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            // Global.QuietMode is written as soon as the box is toggled, not when Apply is
            // pressed.
            Global.QuietMode = (chkHidetheBackupProgressScreen.Checked ? true : false);
        }

        private void cmbSpeedLevel_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            {
                int speedlevel = 0;
                // When the selected text is not an integer, TryParse leaves speedlevel at 0, and 0
                // is stored in Global.BitSpeedLevel.
                int.TryParse(cmbSpeedLevel.SelectedItem.ToString(), out speedlevel);
                Global.BitSpeedLevel = speedlevel;
            }
        }

        private void btnTempBrowse_Click(System.Object sender, System.EventArgs e)
        {
            // An empty result from the folder dialog leaves the current path unchanged.
            string folderName = Common.BrowseFolderDialog("Browse Temporary File Path");
            if (!string.IsNullOrEmpty(folderName))
                txttempfilepath.Text = folderName;
        }

        private void btnDrateRelBrowse_Click(System.Object sender, System.EventArgs e)
        {
            string folderName = Common.BrowseFolderDialog("Browse DrateRel Path");
            if (!string.IsNullOrEmpty(folderName))
                txtdraterelrefpath.Text = folderName;
        }

        /// <summary>
        /// Each tab handler gives its own strip the ALT colour and the other four strips the normal
        /// colour. It then shows its panel and hides the other four, so exactly one panel is
        /// visible. This one also disables tbllayoupanelconnection.
        /// </summary>
        private void tstripConnection_Click(System.Object sender, System.EventArgs e)
        {
            tbllayoupanelconnection.Enabled = false;
            tstripConnection.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
            tstripAdvncedOption.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackup.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripClientLocks.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackupExclusion.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.ForeColor = colors.BACK_COLOR_PREF_RGB;

            pnlconnection.Visible = true;
            pnladvancedoptions.Visible = false;
            pnlclientLocks.Visible = false;
            pnlbackupExclusions.Visible = false;
            pnlbackupsettings.Visible = false;
        }

        private void tstripBackup_Click(System.Object sender, System.EventArgs e)
        {
            tstripConnection.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripAdvncedOption.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackup.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
            tstripClientLocks.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackupExclusion.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.ForeColor = colors.BACK_COLOR_PREF_RGB;

            pnlbackupsettings.Visible = true;
            pnladvancedoptions.Visible = false;
            pnlclientLocks.Visible = false;
            pnlbackupExclusions.Visible = false;
            pnlconnection.Visible = false;
        }

        private void tstripClientLocks_Click(System.Object sender, System.EventArgs e)
        {
            tstripConnection.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripAdvncedOption.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackup.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripClientLocks.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
            tstripBackupExclusion.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.ForeColor = colors.BACK_COLOR_PREF_RGB;

            pnlclientLocks.Visible = true;
            pnladvancedoptions.Visible = false;
            pnlbackupsettings.Visible = false;
            pnlconnection.Visible = false;
            pnlbackupExclusions.Visible = false;
        }

        private void tstripAdvncedOption_Click(object sender, EventArgs e)
        {
            // Global.bChanged is true only while cmbculture's selection is reset from
            // Global.strCulture, and false again before the handler returns.
            Global.bChanged = true;
            cmbculture.SelectedItem = Global.strCulture;

            tstripConnection.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripAdvncedOption.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
            tstripBackup.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripClientLocks.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackupExclusion.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.BackColor = colors.BACK_COLOR_PREF_RGB;
            lblTemp.ForeColor = colors.BACK_COLOR_PREF_RGB;

            pnladvancedoptions.Visible = true;
            pnlbackupExclusions.Visible = false;
            pnlbackupsettings.Visible = false;
            pnlclientLocks.Visible = false;
            pnlconnection.Visible = false;
            Global.bChanged = false;
        }

        private void tstripBackupExclusion_Click(object sender, EventArgs e)
        {
            tstripConnection.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripAdvncedOption.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackup.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripClientLocks.BackColor = colors.BACK_COLOR_PREF_RGB;
            tstripBackupExclusion.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
            // Only the exclusions tab gives lblTemp the ALT colour; every other tab resets it to
            // the normal colour.
            lblTemp.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
            lblTemp.ForeColor = colors.BACK_COLOR_PREF_ALT_RGB;

            pnlbackupExclusions.Visible = true;
            pnladvancedoptions.Visible = false;
            pnlbackupsettings.Visible = false;
            pnlclientLocks.Visible = false;
            pnlconnection.Visible = false;
        }

        private void lbtnClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clearing the lock level means the next opening of this form starts without a stored
            // user/admin level.
            Global.mLockUserLevel = "";

            // The main window is raised and shown before this form closes, so focus goes back to
            // it.
            Application.OpenForms["frmRbclient"].BringToFront();

            Application.OpenForms["frmRbclient"].Show();
            Application.DoEvents();
            try
            {
                this.Close();
                // Any exception from closing or disposing is swallowed, so the main window's state
                // is still set back to Normal below.
                Dispose(true);
            }
            catch (Exception)
            {
            }

            Application.OpenForms["frmRbclient"].WindowState = FormWindowState.Normal;
        }

        private void pnltopPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                // offset is the form's location minus the pointer's screen position, so adding it
                // to later pointer positions keeps the grab point fixed. For example, a form at
                // (100,100) grabbed at (150,110) gives an offset of (-50,-10). Moving the pointer
                // to (200,130) then places the form at (150,120).
                System.Drawing.Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));
                offset = new Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
            {
                // A press with any button other than the left one cancels dragging.
                isTopPanelDragged = false;
            }
        }

        private void pnltopPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                System.Drawing.Point newPoint = pnltopPanel.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                newPoint.Offset(offset);
                // The form only moves while a left-button drag that began on this panel or on the
                // header text is in progress.
                Location = newPoint;
            }
        }

        private void pnltopPanel_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        private void btnlgncancel_Click(System.Object sender, System.EventArgs e)
        {
           
        }

        private void pictureboxLock_MouseLeave(System.Object sender, System.EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        private void txtPassword_TextChanged(System.Object sender, System.EventArgs e)
        {
            if (!bLoading)
            {
                // b_PWChanged and the enabled confirmation controls mark a real user edit. The
                // programmatic fill during loading is skipped because bLoading is true then.
                b_PWChanged = true;
                txtConfirmPassword.Enabled = true;
                lblConfirmPassword.Enabled = true;
            }
        }

        private void tstripHeaderText_MouseMove(object sender, MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // The header text shares isTopPanelDragged and offset with the top panel, so a
                // drag started on either one moves the form the same way.
                System.Drawing.Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                Location = newPoint;
            }
        }

        private void tstripHeaderText_MouseUp(object sender, MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        private void tstripHeaderText_MouseDown(object sender, MouseEventArgs e)
        {
            // Same offset calculation as pnltopPanel_MouseDown.
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                System.Drawing.Point pointStartPosition = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                offset = new System.Drawing.Point();
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }

        /// <summary>
        /// Runs ValidateEntries first, then requires the password to match its confirmation. Only
        /// the mismatch path sets bKeepEntries, so the finally block reloads preferences from the database
        /// after every other exit. That includes failed validation, a successful save and a caught
        /// exception. On a mismatch the typed values stay on screen for correction.
        /// </summary>
        private void btnApply_Click(System.Object sender, System.EventArgs e)
        {
            string encryptName = string.Empty;
            bool bKeepEntries = false;
            int maxLength = 0;

            try
            {
                // A failed validation returns at once, and the finally block still reloads
                // preferences.
                if (!ValidateEntries())
                    return;
                // The notice is shown only when bchanged is set and the manual size is an integer.
                // It then clears bchanged, so it appears once per change. Non-numeric text leaves
                // bchanged set.
                if (bchanged)
                {
                    if (!string.IsNullOrEmpty(txtManualFileSizeLimitSelection.Text) && int.TryParse(txtManualFileSizeLimitSelection.Text, out maxLength))
                    {
                        string skipMsg = ini_File.IniReadValue("Preferences", "strMSG60", "Max File Size is set to");
                        string chgMsg = ini_File.IniReadValue("Preferences", "strMSG61", "the client will skip the files that are over");
                        if (Global.bshowtooltip)
                            Common.ShowToolTip(skipMsg + Common.Chr(32).ToString() + txtManualFileSizeLimitSelection.Text + Common.Chr(32).ToString() + cmbManualFileSizeLimitSelection.SelectedItem.ToString() + "," + chgMsg + Common.Chr(32).ToString() + txtManualFileSizeLimitSelection.Text + Common.Chr(32).ToString() + cmbManualFileSizeLimitSelection.SelectedItem.ToString(), Global.ProductName, ToolTipIcon.Warning, txtManualFileSizeLimitSelection);
                        // The message reads: skip text, size, unit, a comma, change text, size,
                        // unit. For example, with 5 and the unit item "MB" it becomes "...set to 5
                        // MB,the client will skip the files that are over 5 MB".
                        MessageBox.Show(skipMsg + Common.Chr(32).ToString() + txtManualFileSizeLimitSelection.Text + Common.Chr(32).ToString() + cmbManualFileSizeLimitSelection.SelectedItem.ToString() + "," + chgMsg + Common.Chr(32).ToString() + txtManualFileSizeLimitSelection.Text + Common.Chr(32).ToString() + cmbManualFileSizeLimitSelection.SelectedItem.ToString(), Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        bchanged = false;
                    }
                }

                // Two empty boxes also match and take the save path; the blank-password messages
                // below are reached only when the two texts differ.
                if (txtPassword.Text == txtConfirmPassword.Text)
                {
                    // Convert.ToInt32 turns a null SelectedValue into 0 before the method name is
                    // looked up.
                    GetEncryptionMethodNamew(Convert.ToInt32(cmbencryptmethod.SelectedValue), out encryptName);

                    // 'Print Form Information
                    PrintFormInformation.UserName = !string.IsNullOrEmpty(txtLogin.Text) ? txtLogin.Text : "N/A";
                    PrintFormInformation.Password = !string.IsNullOrEmpty(txtPassword.Text) ? txtPassword.Text : "N/A";
                    PrintFormInformation.EncryptionKeyAscii = !string.IsNullOrEmpty(txtEncryptAscii.Text) ? txtEncryptAscii.Text : "N/A";
                    PrintFormInformation.EncryptionKeyHex = !string.IsNullOrEmpty(txtencryptionHex.Text) ? txtencryptionHex.Text : "N/A";
                    PrintFormInformation.AccountGroup = !string.IsNullOrEmpty(txtAccountGroup.Text) ? txtAccountGroup.Text : "N/A";
                    PrintFormInformation.EncryptionMethod = !string.IsNullOrEmpty(encryptName) ? encryptName : "N/A";
                    try
                    {
                        PrintFormInformation.DateAndTime = DateTime.Now.ToString("MM/dd/yyyy") + "          " + DateTime.Now.ToString("hh:mm:ss tt");
                    }
                    catch (Exception)
                    {
                        PrintFormInformation.DateAndTime = DateTime.Now.ToString();
                    }

                    bapply = true;
                    // The lock code and all three exclusion lists are stored before
                    // SavePreferences runs.
                    Global.strLockFeature = GetLockCode();
                    SaveFileExclusions();
                    SaveFolderExclusions();
                    SaveVirtualExclusions();

                    // When SavePreferences returns false, none of the globals below change and no
                    // "saved" message appears. Preferences are still reloaded in finally.
                    if (SavePreferences(false, true))
                    {
                        double skipSize = 0D;

                        // 'Recalculate the max file size
                        if (cmbMaxFileSize.SelectedIndex == 0)
                        {
                            Global.MaxFileSize = 0D;
                            Global.MaxFileSizeMB = 0D;
                        }
                        else if (double.TryParse(txtManualFileSizeLimitSelection.Text, out skipSize))
                        {
                            // The unit index raises the typed size by powers of 1024, from index 0
                            // (×1) to index 6 (×1024^6). For example, "2" with index 2 gives
                            // 2×1024×1024 = 2097152. The same product is stored in MaxFileSizeMB.
                            if (cmbManualFileSizeLimitSelection.SelectedIndex == 0)
                            {
                                Global.MaxFileSize = Convert.ToDouble(txtManualFileSizeLimitSelection.Text);
                                Global.MaxFileSizeMB = Global.MaxFileSize;
                            }
                            else if (cmbManualFileSizeLimitSelection.SelectedIndex == 1)
                            {
                                Global.MaxFileSize = Convert.ToDouble(txtManualFileSizeLimitSelection.Text) * 1024d;
                                Global.MaxFileSizeMB = Global.MaxFileSize;
                            }
                            else if (cmbManualFileSizeLimitSelection.SelectedIndex == 2)
                            {
                                Global.MaxFileSize = Convert.ToDouble(txtManualFileSizeLimitSelection.Text) * 1024d * 1024d;
                                Global.MaxFileSizeMB = Global.MaxFileSize;
                            }
                            else if (cmbManualFileSizeLimitSelection.SelectedIndex == 3)
                            {
                                Global.MaxFileSize = Convert.ToDouble(txtManualFileSizeLimitSelection.Text) * 1024d * 1024d * 1024d;
                                Global.MaxFileSizeMB = Global.MaxFileSize;
                            }
                            else if (cmbManualFileSizeLimitSelection.SelectedIndex == 4) // 4=TB
                            {
                                Global.MaxFileSize = Convert.ToDouble(txtManualFileSizeLimitSelection.Text) * 1024d * 1024d * 1024d * 1024d;
                                Global.MaxFileSizeMB = Global.MaxFileSize;
                            }
                            else if (cmbManualFileSizeLimitSelection.SelectedIndex == 5) // 5 = PB
                            {
                                Global.MaxFileSize = Convert.ToDouble(txtManualFileSizeLimitSelection.Text) * 1024d * 1024d * 1024d * 1024d * 1024d;
                                Global.MaxFileSizeMB = Global.MaxFileSize;
                            }
                            else if (cmbManualFileSizeLimitSelection.SelectedIndex == 6) // 6= EB
                            {
                                Global.MaxFileSize = Convert.ToDouble(txtManualFileSizeLimitSelection.Text) * 1024d * 1024d * 1024d * 1024d * 1024d * 1024d;
                                Global.MaxFileSizeMB = Global.MaxFileSize;
                            }
                        }

                        // 'Processing Preference Priority
                        if (cmbprocessingpriorty.SelectedIndex == 0)
                            Global.OverridePriority = 1;
                        else if (cmbprocessingpriorty.SelectedIndex == 1)
                            Global.OverridePriority = 2; // Using Local Priority
                        else if (cmbprocessingpriorty.SelectedIndex == 2)
                            Global.OverridePriority = 3; // Always use the lowest priority
                        else
                            Global.OverridePriority = 2; // defaulting to local priority

                        Global.SkipHidden = (chkHidden.Checked ? true : false);
                        Global.SkipReadOnly = (chkReadOnly.Checked ? true : false);
                        Global.SkipSystem = (chkSystem.Checked ? true : false);
                        Global.SkipTemporary = (chkTemporary.Checked ? true : false);
                        Global.StealthMode = (chkStealthMode.Checked ? true : false);
                        int folderLimit = 0;
                        // Text that is not an integer leaves folderLimit at 0, and that 0 is
                        // stored.
                        int.TryParse(txtDrateRelFolderLimit.Text, out folderLimit);
                        Global.DrateRelFolderLimit = folderLimit;
                        // The bandwidth box is scaled by 1024×1024/8. For example, 8 gives
                        // 8×1048576/8 = 1048576. An empty box gives 8388608. Non-numeric text
                        // makes Convert.ToInt64 throw, which the outer catch logs, and preferences
                        // are then reloaded.
                        Global.BufferSize = !string.IsNullOrEmpty(txtBandWidth.Text) ? Convert.ToInt64(txtBandWidth.Text) * 1024L * 1024L / 8L : 8388608L;
                        // Called only after all the globals above have been assigned.
                        Common.SaveRegValues(true);
                        Global.mLockUserLevel = "";
                        btnApply.Text = ini_File.IniReadValue("Preferences", "btnApply", "Apply");
                        btnCancel.Text = ini_File.IniReadValue("Preferences", "StrCloseMSG", "Close");

                        // Runs after the registry values are saved and before the confirmation
                        // message.
                        ChangeTemp_ExchaneBackupForUpdateFile("apply");
                        var restartClientMsg = ini_File.IniReadValue("Preferences", "strMSG1", "Preferences Saved") + Environment.NewLine + ini_File.IniReadValue("Preferences", "MsgRestart", "Restart the client for changes to take into effect.");
                        MessageBox.Show(restartClientMsg, Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    if (txtoverridepassword.Text != "everyone")
                    {
                        if (!Global.LockMasterOverride)
                        {
                        }
                    }
                }
                else
                {
                    // The checks run in order: blank password, then blank confirmation, then plain
                    // mismatch. Trim means text made only of spaces counts as blank. Focus goes to
                    // the box that needs fixing.
                    if (string.IsNullOrEmpty(txtPassword.Text.Trim()))
                    {
                        MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG67", "The Login Password cannot be blank. Please enter a valid Login Password."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtPassword.Focus();
                    }
                    else if (string.IsNullOrEmpty(txtConfirmPassword.Text.Trim()))
                    {
                        MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG68", "The Confirmation Password cannot be blank. Please enter a valid Confirmation Password."), ini_File.IniReadValue("Preferences", "strMSG20", "Verify Password"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtConfirmPassword.Focus();
                    }
                    else
                    {
                        MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG63", "The confirmation password does not match the password. Please try again?"), ini_File.IniReadValue("Preferences", "strMSG20", "Verify Password"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        txtConfirmPassword.Focus();
                    }

                    // Setting bKeepEntries here stops the finally block from reloading preferences. The
                    // return still runs finally, so the user's unsaved entries are kept.
                    bKeepEntries = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog($"Excp(btnApply_Click()  )-Ex: {ex.Message}", 0, 0);
            }
            finally
            {
                // Every exit except the password mismatch reloads the stored preferences through
                // DBModule.LoadPreferences, including the catch path.
                if (!bKeepEntries)
                {
                    DBModule.LoadPreferences();
                }
            }
        }

        private void btncreatekeyfile_MouseHover(object sender, EventArgs e)
        {
            // These hover tooltips use fixed English text rather than entries from ini_File.
            Common.ShowToolTip("Create Key Disk ,and store in a secure Location", btncreatekeyfile);
        }

        private void btncreatesupportpack_MouseHover(object sender, EventArgs e)
        {
            Common.ShowToolTip("Click to create  a support pack,observe file name and forward to support", btncreatesupportpack);
        }

        private void txtEncryptAscii_Leave(object sender, EventArgs e)
        {
            // Only when focus has really left and the ASCII key box is empty is Generate Key
            // re-enabled. This only changes Enabled, so a button hidden for Global.RetailVersion 1
            // stays hidden.
            if (!txtEncryptAscii.Focused)
            {
                if (string.IsNullOrEmpty(txtEncryptAscii.Text))
                    btnGenerateKey.Enabled = true;
            }
        }
    }
}
