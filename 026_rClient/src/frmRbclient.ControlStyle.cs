/*
 * Two helpers for the main client form. IsSharePointAvailable probes the registry for SharePoint
 * server extensions at 6.0, then 12.0, then 14.0, stopping at the first whose stsadm.exe exists on
 * disk. It stores that path in Global.StsadmPath and, for some sources, sets Global.bWss2. Only
 * when all three probes fail and Global.OverrideSharePoint is set does it try fixed install
 * folders and a plugin registry entry. ControlStyle applies shared colors and fonts from the
 * colors class to the form's title bar, labels, combo box, status strip and menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Management;
using System.Windows.Forms.VisualStyles;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using Microsoft.Win32;


namespace rClient
{
    public partial class frmRbclient : Form
    {
        /// <summary>
        /// Returns true once an existing stsadm.exe is found, and leaves its full path in
        /// Global.StsadmPath for other code to run.
        /// </summary>
        private bool IsSharePointAvailable()
        {
            bool functionReturnValue = false;
            string sRegVal = null;

            // Any exception is swallowed, so the method returns whatever result had been reached
            // when it was thrown.
            try
            {
                //check for wss2 first            
                sRegVal = rKey.GetRegKeyValue("Microsoft\\Shared Tools\\Web Server Extensions\\6.0", "SharePoint", "");

                // The comparison is case-insensitive, so a value of "Installed" or "INSTALLED"
                // also counts as present.
                if (sRegVal.ToLower() == "installed")
                {
                    // StsadmPath is written before the file check, so it can keep a candidate path
                    // even when the method returns false.
                    Global.StsadmPath = rKey.GetRegKeyValue("Microsoft\\Shared Tools\\Web Server Extensions\\6.0", "Location", "");
                    // The registry Location value is joined with a BIN folder, giving a path of
                    // the form Location\BIN\stsadm.exe.
                    Global.StsadmPath = Common.AppendBS(Global.StsadmPath) + Common.AppendBS("BIN") + "stsadm.exe";
                    if (File.Exists(Global.StsadmPath))
                    {
                        functionReturnValue = true;
                        // Only the 6.0 probe and the plugin fallback set bWss2, and nothing here
                        // ever clears it back to false.
                        Global.bWss2 = true;
                    }
                }
                //incase of wss2 not available, check for other versions
                if (!functionReturnValue)
                {
                    // This runs only when the 6.0 key was missing or its stsadm.exe was absent, so
                    // the older version wins when both exist.
                    sRegVal = rKey.GetRegKeyValue("Microsoft\\Shared Tools\\Web Server Extensions\\12.0", "SharePoint", "");

                    if (sRegVal.ToLower() == "installed")
                    {
                        Global.StsadmPath = rKey.GetRegKeyValue("Microsoft\\Shared Tools\\Web Server Extensions\\12.0", "Location", "");
                        Global.StsadmPath = Common.AppendBS(Global.StsadmPath) + Common.AppendBS("BIN") + "stsadm.exe";
                        if (File.Exists(Global.StsadmPath))
                        {
                            // A hit from the 12.0 key leaves bWss2 untouched.
                            functionReturnValue = true;
                        }
                    }
                }

                // The 14.0 key is the last registry probe before the manual fallbacks.
                if (!functionReturnValue)
                {
                    sRegVal = rKey.GetRegKeyValue("Microsoft\\Shared Tools\\Web Server Extensions\\14.0", "SharePoint", "");

                    if (sRegVal.ToLower() == "installed")
                    {
                        Global.StsadmPath = rKey.GetRegKeyValue("Microsoft\\Shared Tools\\Web Server Extensions\\14.0", "Location", "");
                        Global.StsadmPath = Common.AppendBS(Global.StsadmPath) + Common.AppendBS("BIN") + "stsadm.exe";
                        if (File.Exists(Global.StsadmPath))
                        {
                            functionReturnValue = true;
                        }
                    }
                }

                // The hard-coded locations are tried only when the registry gave nothing and the
                // override flag is set.
                if ((!functionReturnValue) && Global.OverrideSharePoint)
                {
                    // The fixed 60 path is not marked as bWss2, even though the 6.0 registry probe
                    // is.
                    if (File.Exists("C:\\Program Files\\Common Files\\Microsoft Shared\\Web Server Extensions\\60\\bin\\stsadm.exe"))
                    {
                        Global.StsadmPath = "C:\\Program Files\\Common Files\\Microsoft Shared\\Web Server Extensions\\60\\bin\\stsadm.exe";
                        functionReturnValue = true;
                    }
                    // Each remaining fallback is tried only while nothing has been found.
                    if (!functionReturnValue)
                    {
                        if (File.Exists("C:\\Program Files\\Common Files\\Microsoft Shared\\Web Server Extensions\\12\\bin\\stsadm.exe"))
                        {
                            Global.StsadmPath = "C:\\Program Files\\Common Files\\Microsoft Shared\\Web Server Extensions\\12\\bin\\stsadm.exe";
                            functionReturnValue = true;
                        }
                    }
                    if (!functionReturnValue)
                    {
                        // The plugin key's stsadm value is treated as a folder, and the executable
                        // name is appended to it.
                        sRegVal = rKey.GetRegKeyValue("Quantum Tech, Inc.\\Remote Backup\\Plugins\\SharePoint", "stsadm", "");
                        if (File.Exists(Common.AppendBS(sRegVal) + "stsadm.exe"))
                        {
                            Global.StsadmPath = Common.AppendBS(sRegVal) + "stsadm.exe";
                            functionReturnValue = true;
                            Global.bWss2 = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //skip;
            }
            // False means that no source yielded an existing stsadm.exe, or that an exception cut
            // the search short.
            return functionReturnValue;
        }

        /// <summary>
        /// Any exception is logged with its message, and every styling step after the failing one
        /// is skipped.
        /// </summary>
        private void ControlStyle()
        {
            try
            {
                // The top panel and the window buttons share BACK_COLOR_RGB, which is also the
                // form's own background, so the title area reads as one strip.
                pnltopPanel.BorderStyle = BorderStyle.None;
                pnltopPanel.BackColor = colors.PANEL_BACK_COLOR_RGB;

                lbtnClose.BackColor = colors.BACK_COLOR_RGB;
                lbtnClose.Font = colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = colors.FORE_COLOR_WHITE;
                // Setting LinkColor and ActiveLinkColor to the same white as ForeColor stops the
                // link-label buttons from changing colour when clicked.
                lbtnClose.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                lbtnClose.LinkBehavior = LinkBehavior.NeverUnderline;

                lbtnMinimize.BackColor = colors.BACK_COLOR_RGB;
                lbtnMinimize.Font = colors.FONT_CLOSE_BTN;
                lbtnMinimize.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnMinimize.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnMinimize.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                lbtnMinimize.LinkBehavior = LinkBehavior.NeverUnderline;

                // Unlike Close and Minimize, both maximize buttons get no Font here, so they keep
                // the font they already had.
                lbtnMaximize.BackColor = colors.BACK_COLOR_RGB;
                lbtnMaximize.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnMaximize.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnMaximize.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                lbtnMaximize.LinkBehavior = LinkBehavior.NeverUnderline;

                lbtnMaxmize2.BackColor = colors.BACK_COLOR_RGB;
                lbtnMaxmize2.ForeColor = colors.FORE_COLOR_WHITE;
                lbtnMaxmize2.LinkColor = colors.FORE_COLOR_WHITE;
                lbtnMaxmize2.ActiveLinkColor = colors.FORE_COLOR_WHITE;
                lbtnMaxmize2.LinkBehavior = LinkBehavior.NeverUnderline;

                lblHeader.ForeColor = colors.FORE_COLOR_WHITE;
                lblHeader.Font = colors.FONT_TOPBAR;
                lblHeader.BackColor = colors.BACK_COLOR_RGB;

                // Section labels use black on white, the reverse of the white-on-colour title bar.
                lblBackupset.ForeColor = colors.FORE_COLOR_BLACK;
                lblBackupset.Font = colors.FONT_LABEL;
                lblBackupset.BackColor = colors.BACK_COLOR_WHITE;

                lblContents.ForeColor = colors.FORE_COLOR_BLACK;
                lblContents.Font = colors.FONT_LABEL;
                lblContents.BackColor = colors.BACK_COLOR_WHITE;

                lblScheduleDetails.ForeColor = colors.FORE_COLOR_BLACK;
                lblScheduleDetails.Font = colors.FONT_LABEL;
                lblScheduleDetails.BackColor = colors.BACK_COLOR_WHITE;


                cmbbackupset.ForeColor = colors.FORE_COLOR_BLACK;
                cmbbackupset.Font = colors.FONT_INPUT_CONTROLS;
                cmbbackupset.BackColor = colors.BACK_COLOR_WHITE;

                statusStripBottom.ForeColor = colors.FORE_COLOR_WHITE;
                statusStripBottom.Font = colors.FONT_TOPBAR;
                statusStripBottom.BackColor = colors.BACK_COLOR_RGB;

                menuStripVertical.Font = colors.FONT_MENU;
                // The form background is set last, so it stays unchanged if any earlier control
                // assignment throws.
                this.BackColor = colors.BACK_COLOR_RGB;
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp in ControlStyle(): " + e.Message.ToString(), 0, 0);
            }
        }

    }
}
