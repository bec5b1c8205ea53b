/*
 * Adds a resource monitor panel, threshold settings and registry key handling to the backup
 * progress form. Two refresh routines fill three rows of process, memory and CPU labels. One ranks
 * processes by working set and queries WMI once per process; the other ranks every WMI process row
 * by CPU. Show, hide and the main toggle switch resize the form and move the bottom controls,
 * choosing the time label's x position per culture. The CPU and memory sliders and switches keep
 * the BackupSetUp_INI_Info thresholds and BackupSetUp.ini in step, and the registry methods move a
 * BackupRestore subkey to and from an override name by copying and deleting, because RegistryKey
 * has no rename.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;

namespace ZalroVel
{
    public partial class frmBackupProgress : Form
    {
        #region Auxillary Features
        /// <summary>
        /// Fills the three label rows from the three processes with the largest working sets, so
        /// the rows are ordered by memory, not by CPU. Each row's CPU figure comes from a separate
        /// WMI lookup by process ID.
        /// </summary>
        private void MemoryReport()
        {
            int count = 0;
            // Declared outside the loop, so if the WMI query returns no row for a process (for
            // example one that has just exited), that row shows the previous row's CPU value
            // again.
            int curCpu = 0;

            try
            {
                foreach (var z in Process.GetProcesses().OrderByDescending(p => p.WorkingSet64).Take(3))
                {
                    count += 1;
                    string procName = z.ProcessName;
                    string Memory = SizeSuffix(z.WorkingSet64);

                    using (ManagementObjectSearcher query = new ManagementObjectSearcher("root\\CIMV2", "select PercentProcessorTime from Win32_PerfFormattedData_PerfProc_Process where IDProcess=" + z.Id))
                    {
                        foreach (ManagementObject process in query.Get())
                        {
                            // PercentProcessorTime in this WMI class is summed over cores and can
                            // exceed 100, so it is divided by the logical processor count. Integer
                            // division truncates: 250 on 4 processors gives 62, shown as "62%",
                            // and 7 gives 1, shown as "01%" by the D2 format.
                            curCpu = Convert.ToInt32((process["PercentProcessorTime"])) / Environment.ProcessorCount;
                        }
                    }

                    // count is the row number, so row 1 is the process with the largest working
                    // set.
                    if (count == 1)
                    {
                        lblProc1.Text = procName;
                        lblMem1.Text = Memory;
                        lblCpu1.Text = curCpu.ToString("D2") + "%";
                    }

                    else if (count == 2)
                    {
                        lblProc2.Text = procName;
                        lblMem2.Text = Memory;
                        lblCpu2.Text = curCpu.ToString("D2") + "%";
                    }

                    else if (count == 3)
                    {
                        lblProc3.Text = procName;
                        lblMem3.Text = Memory;
                        lblCpu3.Text = curCpu.ToString("D2") + "%";
                        // Only the third row goes to the session log. Rows one and two appear only
                        // on screen, and with fewer than three processes nothing is logged.
                        log.WriteLog("Process Name[Mem] - " + procName, LOG0, SESSION_LOG, "S");
                        log.WriteLog("Memory Usage[Mem] - " + Memory, LOG0, SESSION_LOG, "S");
                        log.WriteLog("CPU Usage[Mem] - " + curCpu.ToString("D2") + "%", LOG0, SESSION_LOG, "S");
                        break;
                    }
                }
            }

            catch (Exception ex)
            {
                // After an exception, rows already set in this pass show new values and the rest
                // keep the previous refresh.
                log.WriteLog("Error(MemoryReport) - " + ex.Message, LOG0, SESSION_LOG, "S");
            }
        }

        /// <summary>
        /// Ranks by CPU instead of memory, using one WMI query for all processes rather than one
        /// per process. It writes the same three label rows as MemoryReport, so the panel shows
        /// whichever of the two ran last.
        /// </summary>
        private void Cpuutilization()
        {
            int count = 0;
            string id = "";
            try
            {
                sls.Clear();
                var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT PercentProcessorTime,Name,workingset FROM Win32_PerfFormattedData_PerfProc_Process");

                foreach (ManagementObject process in searcher.Get())
                {
                    // Same scaling as in MemoryReport: 180 on 8 processors becomes 22.
                    int cpuPercent = Convert.ToInt32(process["PercentProcessorTime"]) / Environment.ProcessorCount;
                    string mem = SizeSuffix(Convert.ToInt64(process["workingset"]));
                    // The name and the formatted working set are packed into one key, separated by
                    // '*', and split apart again below. Two rows share a key only when both the
                    // name and the formatted size text match, such as two same-named instances
                    // whose sizes format the same.
                    id = process["Name"].ToString() + "*" + mem;
                    sls.Add(id, cpuPercent);
                }

                // Sorted by CPU, highest first. OrderByDescending is stable, so ties stay in the
                // order sls enumerates them.
                foreach (KeyValuePair<string, int> kvp in sls.OrderByDescending(key => key.Value))
                {
                    string[] k = kvp.Key.Split('*');
                    // The WMI class also returns a _Total row summing all processes and an Idle
                    // row for unused time, and either would otherwise top the list. Skipped rows
                    // don't advance count, so the three rows are always real processes.
                    if (k[0] != "Idle" && k[0] != "_Total")
                    {
                        count = count + 1;
                        if (count == 1)
                        {
                            lblProc1.Text = k[0];
                            lblMem1.Text = k[1];
                            lblCpu1.Text = kvp.Value.ToString("D2") + "%";
                        }
                        else if (count == 2)
                        {
                            lblProc2.Text = k[0];
                            lblMem2.Text = k[1];
                            lblCpu2.Text = kvp.Value.ToString("D2") + "%";
                        }
                        else if (count == 3)
                        {
                            // As in MemoryReport, only the third-ranked process is logged, and it
                            // is logged before its labels are set.
                            log.WriteLog("Process Name - " + k[0], LOG0, SESSION_LOG, "S");
                            log.WriteLog("Memory Usage - " + k[1], LOG0, SESSION_LOG, "S");
                            log.WriteLog("CPU Usage - " + kvp.Value.ToString("D2") + "%", LOG0, SESSION_LOG, "S");
                            lblProc3.Text = k[0];
                            lblMem3.Text = k[1];
                            lblCpu3.Text = kvp.Value.ToString("D2") + "%";
                            break;
                        }
                    }
                }
                // An exception before this line skips this Clear; the Clear at the start of the
                // next pass removes the entries left by a failed pass.
                sls.Clear();
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(Cpuutilization) - " + ex.Message, LOG0, SESSION_LOG, "S");
            }
        }
        #endregion

        #region Resource Monitor Functions
        private void pnlMain_Paint(object sender, PaintEventArgs e)
        {

        }

        private void lnklblprocMon_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

        }

        /// <summary>
        /// Expands the form to 596 pixels tall to fit the 155-pixel monitor panel. The separator,
        /// close-on-finish checkbox and status labels move down by about 150 to 158 pixels compared
        /// with Hidesourcemonitor, so they sit below the panel.
        /// </summary>
        private void Showresourcemonitor()
        {
            tblpnlmemorylst.ForeColor = colors.MEMORY_USAGE_COLOR_RGB;
            lblprocHeader.ForeColor = colors.BACK_COLOR_BLACK;
            lblCpuheader.ForeColor = colors.BACK_COLOR_BLACK;
            lblmemoryheader.ForeColor = colors.BACK_COLOR_BLACK;
            this.pnlresourcemonitor.Size = new System.Drawing.Size(639, 155);
            this.lblLine3.Location = new System.Drawing.Point(10, 528);
            this.chkCloseBackupFinish.Location = new System.Drawing.Point(9, 536);
            this.StatuslblBackup.Location = new System.Drawing.Point(7, 563);
            #region ChangingLocationAs_english_french_culture
            // Each listed culture gets its own x for the time label. A culture not listed leaves
            // the label at whatever x the previous layout gave it.
            switch (RKey.strCulture)
            {
                case "English US":
                    this.StatuslblTime.Location = new System.Drawing.Point(512, 567);
                    break;
                case "French (Canadian)":
                    this.StatuslblTime.Location = new System.Drawing.Point(491, 567);
                    break;
                case "German":
                    this.StatuslblTime.Location = new System.Drawing.Point(493, 567);
                    break;
                case "Hungarian":
                    this.StatuslblTime.Location = new System.Drawing.Point(527, 567);
                    break;
                case "Italian":
                    this.StatuslblTime.Location = new System.Drawing.Point(502, 567);
                    break;
                case "Portuguese":
                    this.StatuslblTime.Location = new System.Drawing.Point(484, 567);
                    break;
                case "Spanish (Spanish)":
                    this.StatuslblTime.Location = new System.Drawing.Point(484, 567);
                    break;
                case "Swedish":
                    this.StatuslblTime.Location = new System.Drawing.Point(508, 567);
                    break;
            }
            #endregion
            // pnlMain stays 8 pixels smaller than the form in each dimension, the same offset used
            // by the other two layouts.
            this.pnlMain.Size = new System.Drawing.Size(642, 588);
            this.Size = new System.Drawing.Size(650, 596);
            this.pnlresourcemonitor.Visible = true;
            this.pnlresourcemonitor.BringToFront();
        }

        /// <summary>
        /// Restores the compact 446-pixel layout: the panel is hidden and sent back, and the bottom
        /// controls return to their positions without the monitor. Here the time label shares y 413
        /// with StatuslblBackup, while Showresourcemonitor puts it 4 pixels below.
        /// </summary>
        private void Hidesourcemonitor()
        {
            this.Size = new System.Drawing.Size(650, 446);
            this.pnlMain.Size = new System.Drawing.Size(642, 439);
            this.pnlresourcemonitor.Visible = false;
            this.pnlresourcemonitor.SendToBack();
            this.lblLine3.Location = new System.Drawing.Point(10, 370);
            this.chkCloseBackupFinish.Location = new System.Drawing.Point(9, 382);
            this.StatuslblBackup.Location = new System.Drawing.Point(7, 413);

            #region ChangingLocationAs_english_french_culture           
            switch (RKey.strCulture)
            {
                case "English US":
                    this.StatuslblTime.Location = new System.Drawing.Point(512, 413);
                    break;
                case "French (Canadian)":
                    this.StatuslblTime.Location = new System.Drawing.Point(491, 413);
                    break;
                case "German":
                    this.StatuslblTime.Location = new System.Drawing.Point(493, 413);
                    break;
                case "Hungarian":
                    this.StatuslblTime.Location = new System.Drawing.Point(527, 413);
                    break;
                case "Italian":
                    this.StatuslblTime.Location = new System.Drawing.Point(502, 413);
                    break;
                case "Portuguese":
                    this.StatuslblTime.Location = new System.Drawing.Point(484, 413);
                    break;
                case "Spanish (Spanish)":
                    this.StatuslblTime.Location = new System.Drawing.Point(484, 413);
                    break;
                case "Swedish":
                    this.StatuslblTime.Location = new System.Drawing.Point(508, 413);
                    break;
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Turns a raw processor-time percentage into a machine-wide figure as text. The float is
        /// truncated to int before integer division, so the result is always whole: 250.7 on 4
        /// processors gives 250 / 4 = 62, returned as "62". An exception caught here returns the
        /// empty string.
        /// </summary>
        private string Currentprocesscpupercent(float val)
        {
            string sCpuPercent = "";
            double cpuvalue = 0;
            try
            {
                cpuvalue = (int)val / Environment.ProcessorCount;
                sCpuPercent = cpuvalue.ToString();
            }
            catch (Exception ex)
            {
                log.WriteLog("Error(Currentprocesscpupercent) - " + ex.Message, LOG0, SESSION_LOG, "S");
            }
            return sCpuPercent;
        }

        private void lblprocessname_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Flips lbltemptext.Tag between "Set" and "Reset" and shows the same word on btnCPUSet, so
        /// the Tag holds the state and the button text matches it after each click. Any other Tag
        /// value changes nothing, and a null Tag throws inside the try, where the empty catch
        /// swallows it and both stay unchanged.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbltemptext.Tag.ToString() == "Set")
                {
                    lbltemptext.Tag = "Reset";
                    btnCPUSet.Text = "Reset";
                }
                else if (lbltemptext.Tag.ToString() == "Reset")
                {
                    btnCPUSet.Text = "Set";
                    lbltemptext.Tag = "Set";
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Gives the same result as val1 != val2, an ordinal comparison: "A" and "a" count as
        /// changed, and two nulls count as unchanged.
        /// </summary>
        private bool ISChanged(string val1, string val2)
        {
            bool value = false;
            if (val1 != val2)
            {
                value = true;
            }
            else
            {
                value = false;
            }
            return value;
        }
        /// <summary>
        /// Same two-state toggle as button1_Click, with lbltemp2.Tag holding the state for
        /// btnememoryset.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                if (lbltemp2.Tag.ToString() == "Set")
                {
                    lbltemp2.Tag = "Reset";
                    btnememoryset.Text = "Reset";
                }
                else if (lbltemp2.Tag.ToString() == "Reset")
                {
                    btnememoryset.Text = "Set";
                    lbltemp2.Tag = "Set";
                }
            }
            catch (Exception)
            {

            }
        }
        #region ButtonStyle
        /// <summary>
        /// On hover the button gets a BACK_COLOR_RGB background with white text, and leaving
        /// restores white with FORE_COLOR_RGB text. The font is set to FONT_LABEL both ways, so it
        /// never changes.
        /// </summary>
        private void btnCPUSet_MouseEnter(object sender, EventArgs e)
        {
            this.btnCPUSet.BackColor = colors.BACK_COLOR_RGB;
            this.btnCPUSet.Font = colors.FONT_LABEL;
            this.btnCPUSet.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnCPUSet_MouseLeave(object sender, EventArgs e)
        {
            this.btnCPUSet.BackColor = colors.BACK_COLOR_WHITE;
            this.btnCPUSet.ForeColor = colors.FORE_COLOR_RGB;
            this.btnCPUSet.Font = colors.FONT_LABEL;
        }

        private void btnememoryset_MouseEnter(object sender, EventArgs e)
        {
            this.btnememoryset.BackColor = colors.BACK_COLOR_RGB;
            this.btnememoryset.Font = colors.FONT_LABEL;
            this.btnememoryset.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnememoryset_MouseLeave(object sender, EventArgs e)
        {
            this.btnememoryset.BackColor = colors.BACK_COLOR_WHITE;
            this.btnememoryset.ForeColor = colors.FORE_COLOR_RGB;
            this.btnememoryset.Font = colors.FONT_LABEL;
        }
        #endregion

        /// <summary>
        /// Stores the slider position as the CPU threshold, but only while bfrmload is false, so
        /// slider changes made during loading are not saved. The in-memory value is updated even if
        /// BackupSetUp.ini is missing; the file is written only when it exists, under section
        /// NGClient, key CpuThreshold.
        /// </summary>
        private void colorSlider1_Scroll(object sender, ScrollEventArgs e)
        {
            if (bfrmload == false)
            {
                BackupSetUp_INI_Info.Cputhreshold = e.NewValue;
                INIFile backmonitor_ini = new INIFile(AppendBS(gsClientPath) + "BackupSetUp.ini");

                if (File.Exists(AppendBS(gsClientPath) + "BackupSetUp.ini") == true)
                {
                    backmonitor_ini.IniWriteValue("NGClient", "CpuThreshold", BackupSetUp_INI_Info.Cputhreshold.ToString());
                }
            }
        }

        /// <summary>
        /// Memory counterpart of colorSlider1_Scroll, saved as MemoryThreshold in the same section.
        /// </summary>
        private void colorSlider2_Scroll(object sender, ScrollEventArgs e)
        {
            if (bfrmload == false)
            {
                BackupSetUp_INI_Info.Memorythreshold = e.NewValue;
                INIFile backmonitor_ini = new INIFile(AppendBS(gsClientPath) + "BackupSetUp.ini");

                if (File.Exists(AppendBS(gsClientPath) + "BackupSetUp.ini") == true)
                {
                    backmonitor_ini.IniWriteValue("NGClient", "MemoryThreshold", BackupSetUp_INI_Info.Memorythreshold.ToString());
                }
            }
        }
        private void cpScan_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Turns the resource monitor on or off and does nothing while bruntime is true. When
        /// resume is true it uses a taller 715-pixel layout with the memory list table shown and
        /// the panel at 259 pixels; otherwise it uses the 596-pixel layout from
        /// Showresourcemonitor.
        /// </summary>
        private void PlainAndSimpleStyleToggleSwitch_CheckedChanged(object sender, EventArgs e)
        {
            if (bruntime == false)
            {
                if (this.PlainAndSimpleStyleToggleSwitch.Checked == true)
                {
                    lblresmon.Enabled = true;
                    if (resume == true)
                    {
                        this.tblpnlmemorylst.Visible = true;
                        this.Size = new System.Drawing.Size(650, 715);
                        this.pnlMain.Size = new System.Drawing.Size(642, 708);
                        this.lblLine3.Location = new System.Drawing.Point(10, 644);
                        this.chkCloseBackupFinish.Location = new System.Drawing.Point(9, 656);
                        this.StatuslblBackup.Location = new System.Drawing.Point(7, 687);
                        
                        #region ChangingLocationAs_english_french_culture
                        switch (RKey.strCulture)
                        {
                            case "English US":
                                this.StatuslblTime.Location = new System.Drawing.Point(512, 687);
                                break;
                            case "French (Canadian)":
                                this.StatuslblTime.Location = new System.Drawing.Point(491, 687);
                                break;
                            case "German":
                                this.StatuslblTime.Location = new System.Drawing.Point(493, 687);
                                break;
                            case "Hungarian":
                                this.StatuslblTime.Location = new System.Drawing.Point(527, 687);
                                break;
                            case "Italian":
                                this.StatuslblTime.Location = new System.Drawing.Point(502, 687);
                                break;
                            case "Portuguese":
                                this.StatuslblTime.Location = new System.Drawing.Point(484, 687);
                                break;
                            case "Spanish (Spanish)":
                                this.StatuslblTime.Location = new System.Drawing.Point(484, 687);
                                break;
                            case "Swedish":
                                this.StatuslblTime.Location = new System.Drawing.Point(508, 687);
                                break;
                        }
                        #endregion

                        this.pnlresourcemonitor.Size = new System.Drawing.Size(639, 259);
                        this.pnlresourcemonitor.BringToFront();
                        this.pnlresourcemonitor.Visible = true;
                    }
                    else
                    { Showresourcemonitor(); }
                    // Set on both show paths; the off branch below leaves showresmon as it is.
                    showresmon = true;
                }
                else
                {
                    lblresmon.Enabled = false;
                    Hidesourcemonitor();
                }
            }
        }

        private void PlainAndSimpleStyleToggleSwitch_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// A threshold of 0 means off. Switching off writes 0, unless ClearOnce is set or the INI
        /// file is missing. Switching on when the stored value is 0 puts 90 into the slider and the
        /// file, while a nonzero stored threshold is left as it is.
        /// </summary>
        private void togggleswitchcpu_CheckedChanged(object sender, EventArgs e)
        {
            if (bfrmload == false)
            {
                // Layout runs first, so the slider is shown or hidden to match the new switch
                // state before any value is written.
                ToogleThreshold_ON_SceenAlignment();
                INIFile backmonitor_ini = new INIFile(AppendBS(gsClientPath) + "BackupSetUp.ini");
                if (togggleswitchcpu.Checked == false)
                {
                    if (ClearOnce == false)
                    {
                        if (File.Exists(AppendBS(gsClientPath) + "BackupSetUp.ini") == true)
                        {
                            BackupSetUp_INI_Info.Cputhreshold = 0;
                            backmonitor_ini.IniWriteValue("NGClient", "CpuThreshold", "0");
                        }
                    }
                }
                else
                {
                    if (BackupSetUp_INI_Info.Cputhreshold == 0)
                    {
                        // Only the slider and the file receive 90 here; this method doesn't assign
                        // BackupSetUp_INI_Info.Cputhreshold.
                        this.SliderCpu.Value = 90;
                        backmonitor_ini.IniWriteValue("NGClient", "CpuThreshold", "90");
                    }
                }
            }
        }

        /// <summary>
        /// Matches the threshold labels, sliders and switch positions to the switch states. While
        /// bfrmload is true it first loads each nonzero stored threshold into its slider and turns
        /// that switch on. Any CheckedChanged this raises returns at once, because those handlers
        /// also test bfrmload, so this restore writes nothing back to the INI file.
        /// </summary>
        private void ToogleThreshold_ON_SceenAlignment()
        {
            if (bfrmload == true)
            {
                if (BackupSetUp_INI_Info.Memorythreshold > 0)
                {
                    this.Slidermemory.Value = BackupSetUp_INI_Info.Memorythreshold;
                    toogleswitchmem.Checked = true;
                }
                if (BackupSetUp_INI_Info.Cputhreshold > 0)
                {
                    this.SliderCpu.Value = BackupSetUp_INI_Info.Cputhreshold;
                    togggleswitchcpu.Checked = true;
                }
            }
            // A switch that is on enables its label with FONT_LABEL and shows its slider; a switch
            // that is off disables the label, uses FONT_LABEL_NORMAL and hides the slider.
            if (toogleswitchmem.Checked == true)
            {
                lblMemtres.Enabled = true;
                lblMemtres.Font = colors.FONT_LABEL;
                Slidermemory.Visible = true;
            }
            else
            {
                lblMemtres.Enabled = false;
                lblMemtres.Font = colors.FONT_LABEL_NORMAL;
                Slidermemory.Visible = false;
            }
            if (togggleswitchcpu.Checked == true)
            {
                lblcputres.Enabled = true;
                lblcputres.Font = colors.FONT_LABEL;
                SliderCpu.Visible = true;
            }
            else
            {
                lblcputres.Enabled = false;
                lblcputres.Font = colors.FONT_LABEL_NORMAL;
                SliderCpu.Visible = false;
            }
            // With both switches off no slider is visible, so labels and switches move 13 pixels
            // down (labels from y 27 to 40, switches from 22 to 35). If either switch is on, both
            // rows use the upper positions, which keeps them aligned.
            if (togggleswitchcpu.Checked == false && toogleswitchmem.Checked == false)
            {
                lblcputres.Location = new Point(8, 40);
                lblMemtres.Location = new Point(337, 40);
                togggleswitchcpu.Location = new Point(204, 35);
                toogleswitchmem.Location = new Point(587, 35);
            }
            else
            {
                lblcputres.Location = new Point(8, 27);
                lblMemtres.Location = new Point(337, 27);
                togggleswitchcpu.Location = new Point(204, 22);
                toogleswitchmem.Location = new Point(587, 22);
            }
        }

        /// <summary>
        /// Memory counterpart of togggleswitchcpu_CheckedChanged, with 85 as the value when
        /// switching on from 0 and MemoryThreshold as the INI key.
        /// </summary>
        private void toogleswitchmem_CheckedChanged(object sender, EventArgs e)
        {
            if (bfrmload == false)
            {
                ToogleThreshold_ON_SceenAlignment();
                INIFile backmonitor_ini = new INIFile(AppendBS(gsClientPath) + "BackupSetUp.ini");
                if (toogleswitchmem.Checked == false)
                {
                    if (ClearOnce == false)
                    {
                        if (File.Exists(AppendBS(gsClientPath) + "BackupSetUp.ini") == true)
                        {
                            BackupSetUp_INI_Info.Memorythreshold = 0;
                            backmonitor_ini.IniWriteValue("NGClient", "MemoryThreshold", "0");
                        }
                    }
                }
                else
                {
                    if (BackupSetUp_INI_Info.Memorythreshold == 0)
                    {
                        this.Slidermemory.Value = 85;
                        backmonitor_ini.IniWriteValue("NGClient", "MemoryThreshold", "85");
                    }
                }
            }
        }

        public void SetPropertiesForStylesTabSwitches()
        {
            this.PlainAndSimpleStyleToggleSwitch.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
            this.togggleswitchcpu.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
            this.toogleswitchmem.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
        }

        /// <summary>
        /// Renames a subkey by copying it to the new name and then deleting the old tree, so
        /// parentKey needs write access. The old key is deleted only after CopyKey reports a full
        /// copy, so a failed copy leaves the original next to a partial new key. Returns true only
        /// when both steps succeed; if the delete throws, both keys remain and false is returned.
        /// </summary>
        public bool RenameSubKey(RegistryKey parentKey, string subKeyName, string newSubKeyName)
        {
            bool bRet = false;
            try
            {
                //copying the subkey
                if (CopyKey(parentKey, subKeyName, newSubKeyName))
                {
                    //delete the subkey with the subtree
                    parentKey.DeleteSubKeyTree(subKeyName);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(RenameSubKey()) - Ex: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
            return bRet;
        }

        /// <summary>
        /// Set by RecurseCopyKey when any level fails, because that method logs and swallows its
        /// own exceptions and returns nothing. CopyKey resets it before each copy, while a direct
        /// call to RecurseCopyKey sees whatever value was left.
        /// </summary>
        private bool recurseCopyFailed = false;

        /// <summary>
        /// CreateSubKey opens the destination if it already exists, so copying onto an existing
        /// name merges into it instead of replacing it. A missing source makes OpenSubKey return
        /// null; RecurseCopyKey then fails on the null key and sets the flag, and CopyKey returns
        /// false with the new destination key left empty.
        /// </summary>
        public bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
        {
            bool bRet = false;
            try
            {
                //Create new key
                RegistryKey destinationKey = parentKey.CreateSubKey(newKeyName);
                //Open the sourceKey we are copying from
                RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy);
                recurseCopyFailed = false;
                RecurseCopyKey(sourceKey, destinationKey);
                bRet = !recurseCopyFailed;
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(CopyKey()) - Ex: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
            return bRet;
        }

        /// <summary>
        /// Copies each value with its original value kind, then creates each subkey under the
        /// destination and recurses into it. A failure is caught at the level where it happens: the
        /// flag is set and that level's remaining values or subkeys are skipped, but the caller's
        /// loop goes on with the next sibling, so the copy can end partial.
        /// </summary>
        public void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            try
            {
                //copy all the values
                foreach (string valueName in sourceKey.GetValueNames())
                {
                    object objValue = sourceKey.GetValue(valueName);
                    RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                    destinationKey.SetValue(valueName, objValue, valKind);
                }

                //For Each subKey 
                //Create a new subKey on destinationKey 
                //Put the subKey values into the New destinationKey subKey 
                //Enumirate all the subkeys of the current subkey.
                foreach (string sourceSubKeyName in sourceKey.GetSubKeyNames())
                {
                    RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName);
                    RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName);
                    //Recursice call for each subKey
                    RecurseCopyKey(sourceSubKey, destSubKey);
                }
            }
            catch (Exception ex)
            {
                recurseCopyFailed = true;
                log.WriteLog("Excp(RecurseCopyKey()) - Ex: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Reduces the two BackupRestore subkeys, named by FilesNotToSnapshotName and
        /// OverrideFilesNotToSnapshotName, to a single key under the first name. If only the
        /// override key exists it is renamed back, and if both exist the override is deleted and
        /// the main key kept. If neither or only the main key exists, nothing changes; every open
        /// asks for write access to HKLM and can throw, which is logged.
        /// </summary>
        public void CheckInitialFIBExcludeOST()
        {
            //HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\FilesNotToSnapshot - exist OST 
            RegistryKey rgOSTKeyAsExclude = null;
            //HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\OverrideFilesNotToSnapshot - OST
            RegistryKey rgOSTKeyOverrideAsExclude = null;
            try
            {
                rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\" + BackupSetUp_INI_Info.FilesNotToSnapshotName, true);
                if (rgOSTKeyAsExclude == null)
                {
                    rgOSTKeyOverrideAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\" + BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, true);
                    if (rgOSTKeyOverrideAsExclude != null)
                    {
                        // The parent is reopened with write access because renaming and deleting
                        // act on a child of the key passed in.
                        rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore", true);
                        if (rgOSTKeyAsExclude != null)
                        {
                            //Rename HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\OverrideFilesNotToSnapshot to FilesNotToSnapshot
                            RenameSubKey(rgOSTKeyAsExclude, BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, BackupSetUp_INI_Info.FilesNotToSnapshotName);
                        }
                    }
                }
                else
                {
                    rgOSTKeyOverrideAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\" + BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, true);
                    if (rgOSTKeyOverrideAsExclude != null)
                    {
                        rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore", true);
                        if (rgOSTKeyAsExclude != null)
                        {
                            //Delete HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\OverrideFilesNotToSnapshot
                            rgOSTKeyAsExclude.DeleteSubKeyTree(BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(CheckInitialFIBExclude()) - Ex: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// When OverrideFilesNotToSnapshot is on and the main key exists, moves the main key to the
        /// override name. An existing override key is deleted first, so the copy inside
        /// RenameSubKey doesn't merge into old contents. If the main key is absent nothing happens,
        /// so calling this again after a move changes nothing.
        /// </summary>
        public void RenameFilesNotToSnapshot()
        {
            RegistryKey rgOSTKeyAsExclude = null;
            RegistryKey rgOSTKeyOverrideAsExclude = null;
            try
            {
                if (BackupSetUp_INI_Info.OverrideFilesNotToSnapshot == true)
                {
                    rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\" + BackupSetUp_INI_Info.FilesNotToSnapshotName, true);
                    if (rgOSTKeyAsExclude != null)
                    {
                        rgOSTKeyOverrideAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\" + BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, true);
                        if (rgOSTKeyOverrideAsExclude != null)
                        {
                            rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore", true);
                            if (rgOSTKeyAsExclude != null)
                            {
                                //Delete HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\OverrideFilesNotToSnapshot
                                rgOSTKeyAsExclude.DeleteSubKeyTree(BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, true);
                            }
                        }
                        // Reopened because the variable may still hold the main subkey when no
                        // override key was found.
                        rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore", true);
                        if (rgOSTKeyAsExclude != null)
                        {
                            //Rename HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\FilesNotToSnapshot to HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\OverrideFilesNotToSnapshot with all contents under it
                            RenameSubKey(rgOSTKeyAsExclude, BackupSetUp_INI_Info.FilesNotToSnapshotName, BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(RenameFilesNotToSnapshot()) - Ex: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }

        /// <summary>
        /// Undoes RenameFilesNotToSnapshot: with the flag on, the main key absent and the override
        /// present, renames the override back. If opening the parent returned null, CopyKey would
        /// throw on it, log and return false, so the override key would stay as it is.
        /// </summary>
        public void RevertToFilesNotToSnapshot()
        {
            //HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\FilesNotToSnapshot - exist OST 
            RegistryKey rgOSTKeyAsExclude = null;
            //HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\OverrideFilesNotToSnapshot - OST
            RegistryKey rgOSTKeyOverrideAsExclude = null;
            try
            {
                if (BackupSetUp_INI_Info.OverrideFilesNotToSnapshot == true)
                {
                    rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\" + BackupSetUp_INI_Info.FilesNotToSnapshotName, true);
                    if (rgOSTKeyAsExclude == null)
                    {
                        rgOSTKeyOverrideAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore\\" + BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, true);
                        if (rgOSTKeyOverrideAsExclude != null)
                        {
                            rgOSTKeyAsExclude = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\BackupRestore", true);
                            //Rename HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\OverrideFilesNotToSnapshot to FilesNotToSnapshot
                            RenameSubKey(rgOSTKeyAsExclude, BackupSetUp_INI_Info.OverrideFilesNotToSnapshotName, BackupSetUp_INI_Info.FilesNotToSnapshotName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(RevertToFilesNotToSnapshot()) - Ex: " + ex.Message.ToString(), LOG0, BACKUP_LOG, "S");
            }
        }
    }
}
