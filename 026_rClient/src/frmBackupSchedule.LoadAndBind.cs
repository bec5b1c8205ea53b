using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32.TaskScheduler;
using Microsoft.Win32;
using Delimon.Win32.IO;

namespace rClient
{
    public partial class frmBackupSchedule : System.Windows.Forms.Form
    {
        #region Events
#if false // older design (frmSchedule) Load: it sets controls frmBackupSchedule does not have; frmBackupSchedule_Load builds
        private void LoadEvent_Schedule()
        {
            string strCustPopup = null;
            string pblpath = "";
            string iconpath = "";
            // Any exception in the steps below is only logged. Every step after the failing one is
            // skipped, so a failure such as an unreadable icon leaves the edition, language and
            // backup-set adjustments unapplied.
            try
            {
                BindServerWindow();
                BindBackupWindow();
                BindStartTime();
                BindCompressionLevel();
                BindEncryptionMethod();
                // This runs after the lists are bound and before the backup-set check below. The
                // cmbBackupSet.Text comparison reads whatever this call leaves selected.
                LoadBackupSet(0);

                lblAttemptWindow.Visible = false;
                lblBackupWindow.Visible = false;
                cmbAttemptWindow.Visible = false;
                cmbBackupWindow.Visible = false;

                if (Global.LockMasterOverride)
                    btnAdvancedOptions.Visible = false;
                else
                    btnAdvancedOptions.Visible = true;

                pblpath = Common.AppendBS(Global.ClientDB) + "rcap.ini";
                if (Delimon.Win32.IO.File.Exists(pblpath))
                {
                    System.IO.StreamReader objReader = new System.IO.StreamReader(pblpath);
                    string strLine = objReader.ReadLine();
                    // Only the last line of rcap.ini is kept. The title uses that line, and an
                    // empty file or a blank last line falls back to the product name.
                    while (strLine != null)
                    {
                        strCustPopup = strLine;
                        strLine = objReader.ReadLine();
                    }
                    objReader.Close();
                    if ((strCustPopup == null) || string.IsNullOrEmpty(strCustPopup))
                    {
                        Text = Global.ProductName + " Scheduler";
                    }
                    else
                    {
                        Text = strCustPopup + " Scheduler";
                    }
                }
                else
                {
                    Text = Global.ProductName + " Scheduler";
                }

                iconpath = Common.AppendBS(Global.ClientDB) + "rbicon.ico";
                if (Delimon.Win32.IO.File.Exists(iconpath))
                {
                    System.Drawing.Icon objicon;
                    objicon = System.Drawing.Icon.ExtractAssociatedIcon(iconpath);
                    this.Icon = objicon;
                }

                // When intRetail is 1, the differential option and the server time list are
                // hidden.
                if (Global.intRetail == 1)
                {
                    rbDifferential.Visible = false;
                    cmbServer.Visible = false;
                }
                // When AllowLocal is 2, chkC2D is disabled but stays visible.
                if (Global.AllowLocal == 2)
                    chkC2D.Enabled = false;

                if (Common.Switch_Reg(mytoolsClass.SWITCHREG.ENABLE_SOURCE_SIDE_C2C) == true)
                {
                    rbDrateRel.Visible = false;
                    chkDifferentialMode.Visible = false;
                    txtRollFwdThreshold.Visible = false;
                    lblThresholdSize.Visible = false;
                    cmbThresholdSize.Visible = false;
                    chkRollForwardThreshold.Visible = false;
                }

                gbDrateRelOptions.Visible = true;
                rbNetReady.Text = Global.NETReadyName;
                rbNetReady.Visible = true;
                gbProperties.Visible = false;

                // This needs at least two items in cmbNETReadyAction. Otherwise it throws, and the
                // catch skips the rest of the setup.
                cmbNETReadyAction.SelectedIndex = 1;
                // The backup-set name is compared case-insensitively with the BMR set name.
                if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
                {
                    rbNetReady.Checked = false;
                    rbNetReady.Enabled = false;
                    rbIncremental.Checked = false;
                    rbDifferential.Checked = false;
                    rbIncremental.Enabled = false;
                    rbDifferential.Enabled = false;
                    gbFullImageBackupSetings.Visible = true;
                    chkSkipFreeSpace.Checked = true;
                    chkVolumelockonbackup.Checked = false;
                    btnImageBackupLocation.Visible = true;
                }
                else
                {
                    chkC2D.Visible = true;
                    btnImageBackupLocation.Visible = false;
                    gbFullImageBackupSetings.Visible = false;
                }
                // This is called after both branches so it runs on the C2D and image-option state
                // that either branch left.
                chkC2DLocation();

                if (chkKLVofFilesOnline.Checked == false)
                {
                    txtKLVersioning.Enabled = false;
                    txtKLVersioning.Font = colors.FONT_LABEL_NORMAL;
                    lblKLVersioning.Font = colors.FONT_LABEL_NORMAL;

                    // Only the Y position of 90 is fixed. A culture not listed here keeps the
                    // label's current position and size.
                    switch (Global.strCulture)
                    {
                        case "English US":
                            lblKLVersioning.Location = new System.Drawing.Point(339, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                        case "French (Canadian)":
                            lblKLVersioning.Location = new System.Drawing.Point(433, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(106, 15);
                            break;
                        case "German":
                            lblKLVersioning.Location = new System.Drawing.Point(462, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(101, 15);
                            break;
                        case "Hungarian":
                            lblKLVersioning.Location = new System.Drawing.Point(480, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(58, 15);
                            break;
                        case "Italian":
                            lblKLVersioning.Location = new System.Drawing.Point(481, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                        case "Portuguese":
                            lblKLVersioning.Location = new System.Drawing.Point(485, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(78, 15);
                            break;
                        case "Spanish (Spanish)":
                            lblKLVersioning.Location = new System.Drawing.Point(490, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(94, 15);
                            break;
                        case "Swedish":
                            lblKLVersioning.Location = new System.Drawing.Point(459, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                    }
                }
                else
                {
                    txtKLVersioning.Enabled = true;
                    txtKLVersioning.Font = colors.FONT_LABEL;
                    lblKLVersioning.Font = colors.FONT_LABEL;

                    // These positions differ by a pixel or so from the disabled branch, which uses
                    // colors.FONT_LABEL_NORMAL instead of colors.FONT_LABEL.
                    switch (Global.strCulture)
                    {
                        case "English US":
                            lblKLVersioning.Location = new System.Drawing.Point(339, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                        case "French (Canadian)":
                            lblKLVersioning.Location = new System.Drawing.Point(434, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(111, 15);
                            break;
                        case "German":
                            lblKLVersioning.Location = new System.Drawing.Point(461, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(102, 15);
                            break;
                        case "Hungarian":
                            lblKLVersioning.Location = new System.Drawing.Point(480, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(59, 15);
                            break;
                        case "Italian":
                            lblKLVersioning.Location = new System.Drawing.Point(481, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                        case "Portuguese":
                            lblKLVersioning.Location = new System.Drawing.Point(484, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(79, 15);
                            break;
                        case "Spanish (Spanish)":
                            lblKLVersioning.Location = new System.Drawing.Point(489, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(95, 15);
                            break;
                        case "Swedish":
                            lblKLVersioning.Location = new System.Drawing.Point(459, 90);
                            lblKLVersioning.Size = new System.Drawing.Size(83, 15);
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(LoadEvent_Schedule()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }
#endif

        private void BindServerWindow()
        {
            try
            {
                cmbAttemptWindow.Items.Clear();
                // Index 0 is "23 Hour" and index 22 is "1 Hour". The last item, index 23, is
                // "Unlimited". There is no "24 Hour" or "0 Hour" entry, so an index maps to 23 -
                // index hours, except 23.
                for (int i = 1; i < 25; i++)
                {
                    if (i == 24)
                        cmbAttemptWindow.Items.Add("Unlimited");
                    else
                        cmbAttemptWindow.Items.Add((24 - i) + " Hour");
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(BindServerWindow()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }

        private void BindBackupWindow()
        {
            try
            {
                cmbBackupWindow.Items.Clear();
                // This builds the same 24 items as BindServerWindow: "23 Hour" at index 0 down to
                // "1 Hour" at 22, then "Unlimited" at 23.
                for (int i = 1; i < 25; i++)
                {
                    if (i == 24)
                        cmbBackupWindow.Items.Add("Unlimited");
                    else
                        cmbBackupWindow.Items.Add((24 - i) + " Hour");
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(BindBackupWindow()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }

        private void BindStartTime()
        {
            try
            {
                double time_val = 24;
                int colCounter = 0;
                string time_text = "";
                cmbStartTime.Items.Clear();
                // The list has 96 entries, in quarter hours, from "23:45" down to "00:00", newest
                // first. Any code that maps a SelectedIndex to a time depends on this order.
                for (int i = 0; i < 96; i++)
                {
                    // colCounter cycles 1, 2, 3, 4. The first step of each cycle subtracts 0.55,
                    // which jumps from a whole hour to its :45 (for example 23.00 to 22.45). The
                    // other three steps subtract 0.15, giving :30, :15 and :00. Each cycle removes
                    // exactly one hour.
                    colCounter = colCounter + 1;
                    if (colCounter > 4)
                        colCounter = 1;

                    if (colCounter == 1)
                        time_val = time_val - 0.55;
                    else
                        time_val = time_val - 0.15;

                    // Rounding to two decimals absorbs the binary error that builds up from
                    // repeated subtraction, so 23.3 prints as "23.3" and not a long tail. The dot
                    // then becomes the separator, giving "23:3".
                    time_text = time_val.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture).Replace(".", ":");
                    if (!time_text.Contains(":"))
                        time_text = time_text + (":00");
                    // The zero is added before the length check on purpose. A whole hour like 9
                    // becomes "9:00" and then "09:00", which is already 5 long. If the length
                    // check ran first, "9:00" would wrongly become "9:000".
                    if (time_val < 10) time_text = "0" + time_text;
                    // This fills in a dropped trailing zero. For example, "23:3" becomes "23:30"
                    // and "09:3" becomes "09:30".
                    if (time_text.Length < 5)
                        time_text = time_text + "0";

                    cmbStartTime.Items.Add(time_text);
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(BindStartTime()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }

        private void BindServerTime()
        {
            try
            {
                double time_val = 24;
                int colCounter = 0;
                string time_text = "";
                cmbServer.Items.Clear();
                for (int i = 0; i < 96; i++)
                {
                    colCounter = colCounter + 1;
                    if (colCounter > 4)
                        colCounter = 1;

                    if (colCounter == 1)
                        time_val = time_val - 0.55;
                    else
                        time_val = time_val - 0.15;

                    // This uses the same formatting and padding as BindStartTime. 0.55 steps cross
                    // an hour and 0.15 steps move a quarter, so cmbServer gets the same 96 entries
                    // from "23:45" to "00:00".
                    time_text = time_val.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture).Replace(".", ":");
                    if (!time_text.Contains(":"))
                        time_text = time_text + (":00");
                    if (time_val < 10) time_text = "0" + time_text;
                    if (time_text.Length < 5)
                        time_text = time_text + "0";

                    cmbServer.Items.Add(time_text);
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(BindServerTime()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }
        private void BindCompressionLevel_OLD()
        {
            DataTable dtComp = new DataTable();
            try
            {
                System.Data.DataRow rwComp;

                dtComp.Columns.Add("ID", typeof(int));
                dtComp.Columns.Add("Name", typeof(string));

                for (int i = 0; i < 4; i++)
                {
                    rwComp = dtComp.NewRow();
                    if (i == 0)
                    {
                        rwComp["ID"] = "0";
                        rwComp["Name"] = "NoCompression";
                    }
                    else if (i == 1)
                    {
                        rwComp["ID"] = "3";
                        rwComp["Name"] = "Low";
                    }
                    else if (i == 2)
                    {
                        rwComp["ID"] = "6";
                        rwComp["Name"] = "Medium";
                    }
                    else if (i == 3)
                    {
                        rwComp["ID"] = "9";
                        rwComp["Name"] = "High";
                    }
                    dtComp.Rows.Add(rwComp);
                }
                if (dtComp != null)
                {
                    if (dtComp.Rows.Count > 0)
                    {
                        // ValueMember and DisplayMember are set before DataSource, so the binding
                        // uses ID and Name from the start.
                        cmbCompressionLevel.ValueMember = "ID";
                        cmbCompressionLevel.DisplayMember = "Name";
                        cmbCompressionLevel.DataSource = dtComp;
                    }
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(BindCompressionLevel()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }

        private void BindCompressionLevel()
        {
            DataTable dtComp = new DataTable();
            try
            {
                System.Data.DataRow rwComp;

                // ID is an int column. The string values below such as "3" are converted to int
                // when assigned, so SelectedValue is an int.
                dtComp.Columns.Add("ID", typeof(int));
                dtComp.Columns.Add("Name", typeof(string));

                for (int i = 0; i < 4; i++)
                {
                    rwComp = dtComp.NewRow();
                    if (i == 0)
                    {
                        // The compression IDs are 0, 3, 6 and 9, not 0 to 3. Code must read
                        // SelectedValue for the level; SelectedIndex is only the row position.
                        rwComp["ID"] = "0";
                        rwComp["Name"] = "No Compression";
                    }
                    else if (i == 1)
                    {
                        rwComp["ID"] = "3";
                        rwComp["Name"] = "Low";
                    }
                    else if (i == 2)
                    {
                        rwComp["ID"] = "6";
                        rwComp["Name"] = "Medium";
                    }
                    else if (i == 3)
                    {
                        rwComp["ID"] = "9";
                        rwComp["Name"] = "High";
                    }
                    dtComp.Rows.Add(rwComp);
                }
                if (dtComp != null)
                {
                    if (dtComp.Rows.Count > 0)
                    {
                        cmbCompressionLevel.ValueMember = "ID";
                        cmbCompressionLevel.DisplayMember = "Name";
                        cmbCompressionLevel.DataSource = dtComp;
                    }
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(BindCompressionLevel()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }

        private void BindEncryptionMethod()
        {
            DataTable dtComp = new DataTable();
            try
            {
                System.Data.DataRow rwComp;

                dtComp.Columns.Add("ID", typeof(int));
                dtComp.Columns.Add("Name", typeof(string));

                // The encryption IDs 0 to 7 equal their row positions, so here SelectedIndex and
                // SelectedValue agree as long as this order is kept.
                for (int i = 0; i < 8; i++)
                {
                    rwComp = dtComp.NewRow();
                    if (i == 0)
                    {
                        rwComp["ID"] = "0";
                        rwComp["Name"] = "NoEncryption";
                    }
                    else if (i == 1)
                    {
                        rwComp["ID"] = "1";
                        rwComp["Name"] = "DES (Original)";
                    }
                    else if (i == 2)
                    {
                        rwComp["ID"] = "2";
                        rwComp["Name"] = "DES (Standard)";
                    }
                    else if (i == 3)
                    {
                        rwComp["ID"] = "3";
                        rwComp["Name"] = "TDES (Triple-DES)";
                    }
                    else if (i == 4)
                    {
                        rwComp["ID"] = "4";
                        rwComp["Name"] = "BLOWFISH";
                    }
                    else if (i == 5)
                    {
                        rwComp["ID"] = "5";
                        rwComp["Name"] = "AES (128-bit)";
                    }
                    else if (i == 6)
                    {
                        rwComp["ID"] = "6";
                        rwComp["Name"] = "AES (192-bit)";
                    }
                    else if (i == 7)
                    {
                        rwComp["ID"] = "7";
                        rwComp["Name"] = "AES 256-bit [Most Secure but slowest]";
                    }
                    dtComp.Rows.Add(rwComp);
                }
                if (dtComp != null)
                {
                    if (dtComp.Rows.Count > 0)
                    {
                        // As with compression, the members are set before DataSource so
                        // SelectedValue returns the int ID.
                        cmbEncryptionMethod.ValueMember = "ID";
                        cmbEncryptionMethod.DisplayMember = "Name";
                        cmbEncryptionMethod.DataSource = dtComp;
                    }
                }
            }
            catch (Exception Ex)
            {
                Logs.WriteLog("Excp(BindEncryptionMethod()) - Ex : " + Ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }
        #endregion
    }
}
