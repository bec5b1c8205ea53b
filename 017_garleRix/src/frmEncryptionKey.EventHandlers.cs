/*
 * Event handlers for a borderless form whose header reads "Disaster Recovery", where the user
 * picks either a key file or manual key entry, an Access or SQL database, key formats, folders and
 * server settings. Most handlers only flip the enabled, visible or checked state of sibling
 * controls, so which controls are usable depends on which radio button fired last. The panel and
 * header-label handlers share isTopPanelDragged and offset to drag the window by either one.
 * bStarted and bCancelled let Cancel either request a stop of running work or quit the
 * application. strFTPURL and strFTPPort are handed to the General statics before the server dialog
 * opens and read back after it closes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using System.Xml.XPath;
using garleRix;
using RBSysLibNet82;
using Xceed.Zip;
using Dart.PowerTCP.Ftp;
using System.Data.SqlClient;
using Xceed.Compression;
using Xceed.Compression.Formats;
using Xceed.FileSystem;
using Xceed.Zip.Archive;
using Microsoft.Win32;
using Microsoft.Experimental.IO;


namespace garleRix
{
    public partial class frmEncryptionKey : System.Windows.Forms.Form
    {

        #region Single_Click_Handler

        /// <summary>
        /// Environment.Exit ends the process with exit code 1 and does not return when it succeeds,
        /// so the later calls act only as fallbacks if it throws. Each step has its own empty catch
        /// so that a failure in one still lets the next one run.
        /// </summary>
        private void CloseApp()
        {
            try
            {
                System.Environment.Exit(1);
            }
            catch
            {
            }
            try
            {
                Application.ExitThread();
            }
            catch
            {
            }
            try
            {
                Application.Exit();
            }
            catch
            {
            }
            try
            {
                this.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// If the process is running in backgroud will cancel the process.
        /// Otherwise will Close the application
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            
            // While work is running, Cancel only sets bCancelled and shows the "Cancelling..."
            // text (key sMsg120) instead of closing, so the running work is not cut off by a
            // process exit.
            if (bStarted)
            {
                bCancelled = true;
                setDisplayText(getcultureText(rbManager.langfile, "DR", "sMsg120", "Cancelling..."));
            }
            else
                CloseApp();
            
        }
        /// <summary>
        /// Browse for the Web Recovery Folder and displaysthe path in the text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWebBrowseKey_Click(object sender, System.EventArgs e)
        {
            // The same folder dialog serves every browse button, so it opens on whatever folder
            // was last chosen by any of them.
            if (DialogResult.OK == fldrBrowserDlg.ShowDialog())
            {
                // ReadKeyFile gets the folder, not a file. The text box is filled only when it
                // returns true, with "\recovery.dat" appended, e.g. C:\Backup becomes
                // C:\Backup\recovery.dat.
                if (this.ReadKeyFile(fldrBrowserDlg.SelectedPath))
                    this.txtWebKeyLocation.Text = fldrBrowserDlg.SelectedPath + "\\recovery.dat";
            }            
        }

        private void btnAdvanced_Click(object sender, System.EventArgs e)
        {
            // The fields must be copied into General before the dialog opens so it shows them, and
            // copied back after ShowDialog returns. They are read back whatever button closed the
            // dialog.
            General.FTPURL = strFTPURL;
            General.FTPPort =strFTPPort ;
            this.frmMyServer.PopulateInfo(false);
            this.frmMyServer.ShowDialog();

            strFTPURL  = General.FTPURL;
            strFTPPort = General.FTPPort;

            

        }
        private void btnLocalAdvanced_Click(object sender, System.EventArgs e)
        {
            // The local variant passes true to PopulateInfo and neither seeds nor reads back
            // strFTPURL and strFTPPort.
            this.frmMyServer.PopulateInfo(true);


            this.frmMyServer.ShowDialog();
            
           
        }
        private void btnBrowseTemp_Click(object sender, System.EventArgs e)
        {
            if (DialogResult.OK == fldrBrowserDlg.ShowDialog())
            {
                txtTemp.Text = fldrBrowserDlg.SelectedPath;
            }
        }
        private void btnKeyFile_Click(object sender, System.EventArgs e)
        {
            if (DialogResult.OK == fldrBrowserDlg.ShowDialog())
            {
                // Unlike the web browse button, the result of ReadKeyFile is ignored here and no
                // text box is updated.
                this.ReadKeyFile(fldrBrowserDlg.SelectedPath);
            }

        }
        private void btnBrowseRoot_Click(object sender, System.EventArgs e)
        {
            if (DialogResult.OK == fldrBrowserDlg.ShowDialog())
            {
                txtRoot.Text = fldrBrowserDlg.SelectedPath;
            }
        }

        #endregion
        #region Mouse_Event_Processing

        private void pnltopPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button starts a drag; any other button clears the flag, so a right
            // click cannot leave a drag running.
            if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));

                offset = new Point();
                // The offset is the form's top-left corner minus the cursor's screen position. For
                // example, a form at (200,100) grabbed at screen point (230,110) gives an offset
                // of (-30,-10).
                offset.X = this.Location.X - pointStartPosition.X;
                offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
            {
                isTopPanelDragged = false;
            }
        }
        private void pnltopPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }
        private void pnltopPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // e.X and e.Y are relative to the control that raised the event, so they are
                // converted to screen coordinates first. Continuing the example, moving the cursor
                // to (300,150) and adding (-30,-10) puts the form at (270,140), which keeps the
                // grab point under the cursor.
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(offset);
                this.Location = newPoint;
            }
        }

        #endregion

        #region CheckedChanged_Event_Processing

        private void rbUseWindowsAuthendication_CheckedChanged(object sender, System.EventArgs e)
        {
            // The Windows and SQL authentication handlers below set these fields without testing
            // Checked, so they act on both the check and the uncheck event.
            this.txtSQLUsername.Enabled = false;
            this.txtSQLPassword.Enabled = false;
        }

        private void rbUseSQLAuthendication_CheckedChanged(object sender, System.EventArgs e)
        {
            this.txtSQLUsername.Enabled = true;
            this.txtSQLPassword.Enabled = true;
        }


        private void rbAsciiFormat_CheckedChanged(object sender, System.EventArgs e)
        {
            // In manual mode any change of key format clears txtKey, so a key typed in one format
            // is not kept under the other.
            if (rdManualBtn.Checked)
            {
                this.txtKey.Text = "";
            }
            // chkAscii mirrors this radio button. The HEX handler sets the opposite value, so both
            // handlers agree on chkAscii whichever of the pair fires last.
            if (rbAsciiFormat.Checked == true)
            {
                chkAscii.Checked = true;
            }
            else
            {
                chkAscii.Checked = false;
            }
        }

        private void rbHexFormat_CheckedChanged(object sender, System.EventArgs e)
        {
            
            if (rdManualBtn.Checked)
            {
                this.txtKey.Text = "";
            }
            if (rbHexFormat.Checked == true)
            {
                chkAscii.Checked = false;
            }
            else
            {
                chkAscii.Checked = true;
            }
        }
        private void rdBtnKeyFile_CheckedChanged(object sender, System.EventArgs e)
        {
            // CheckedChanged also fires when the button is unchecked, so the body runs only on the
            // transition to checked.
            if(rdBtnKeyFile.Checked)
            {
                btnNext.Enabled = true;
                lblKeyFileLocation.Enabled = true;
                btnWebBrowseKey.Enabled = true;
                this.ClearValues();
            }
        }
        private void rdManualBtn_CheckedChanged(object sender, System.EventArgs e)
        {
            if(rdManualBtn.Checked)
            {
                btnNext.Enabled = true; 
                // Manual entry turns off the key-file location controls and empties
                // txtWebKeyLocation before clearing the other values.
                lblKeyFileLocation.Enabled = false;
                btnWebBrowseKey.Enabled = false;
                txtWebKeyLocation.Text="";
                this.ClearValues();
         
            }
        }

        private void rbAccess_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
           
                // Visibility follows rbSQL.Checked, not rbAccess, so the SQL group is correct no
                // matter which button of the pair raised the event.
                gbSQL.Visible = rbSQL.Checked;
                gbSQL.Enabled = rbSQL.Checked;
                // The SQL info and client-version labels are hidden whenever this handler runs;
                // rbSQL_CheckedChanged shows them again.
                lblSQLInfo.Visible = false;
                lblClientSQLVersion.Visible = false;
                
            }
            catch (System.Exception)
            {
               


            }
        }

        private void rbSQL_CheckedChanged(object sender, System.EventArgs e)
        {
            gbSQL.Enabled = rbSQL.Checked;
            gbSQL.Visible = rbSQL.Checked;
            lblSQLInfo.Visible = true;
            lblClientSQLVersion.Visible = true;
            try
            {
                // The message depends on Manager.sCommArg. "DR" compares against the new client
                // machine (sMsg126); any other value compares against the server (sMsg127).
                if (Manager.sCommArg == "DR")
                {
                    lblSQLInfo.Text = getcultureText(rbManager.langfile, "DR", "sMsg126", "The version of the MS SQL installed in the new Client machine should be greater than or equal to that of the old machine.");

                }
                else
                {
                    lblSQLInfo.Text = getcultureText(rbManager.langfile, "DR", "sMsg127", "The version of the MS SQL installed in the RBS Server should be greater than or equal to that of the client machine.");
                }
                // The client version label stays visible only in key-file mode and is hidden for
                // manual entry. If neither mode is checked, it keeps the visible state set above.
                if (rdManualBtn.Checked)
                    lblClientSQLVersion.Visible = false;
                else if (rdBtnKeyFile.Checked)
                    lblClientSQLVersion.Visible = true;


            }
            catch (System.Exception)
            {

            }
            
            
        }


        private void rbAscii_CheckedChanged(object sender, System.EventArgs e)
        {
            // Same pattern as the txtKey pair above, applied to txtEncryptionKey and chkText.
            // Manual mode clears the key on a format change, and chkText is checked exactly when
            // ASCII is the selected format.
            if (rdManualBtn.Checked)
            {
                this.txtEncryptionKey.Text = "";
            }
            if (rbAscii.Checked == true)
            {
                chkText.Checked = true;
            }
            else
            {
                chkText.Checked = false;
            }
        }
        private void rbHex_CheckedChanged(object sender, System.EventArgs e)
        {
            if (rdManualBtn.Checked)
            {
                this.txtEncryptionKey.Text = "";
            }
            if (rbHex.Checked == true)
            {
                chkText.Checked = false;
            }
            else
            {
                chkText.Checked = true;
            }
        }

        #endregion

        #region Selectionchange_Event_Processing

        private void cmbListofInstances_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string strDatafilePath = "";

            // GetDataFilePath receives both the selected value and the displayed instance name.
            // The instance name then fills txtSQLServerName, which the version lookup reads.
            strDatafilePath = this.GetDataFilePath(cmbListofInstances.SelectedValue.ToString(), cmbListofInstances.Text);
            this.txtSQLServerName.Text = cmbListofInstances.Text;
            this.txtSQLDataFilePath.Text = strDatafilePath;

            // The version lookup is skipped for an empty instance name, so lblSQLVersion keeps its
            // previous text in that case.
            if (!string.IsNullOrEmpty(this.txtSQLServerName.Text))            
                this.lblSQLVersion.Text = this.GetSQLVersionDetails(txtSQLServerName.Text);
            

        }
        #endregion

        #region Mouse_Events

        #region Drag_Control

        private void lblHeader_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
                // Same drag start as the top panel. It writes the same flag and offset, so a drag
                // may begin on the label and be tracked by either control's move handler.
                if (e.Button == MouseButtons.Left)
            {
                isTopPanelDragged = true;
                Point pointStartPosition = this.PointToScreen(new Point(e.X, e.Y));

                this.offset = new Point();
                this.offset.X = this.Location.X - pointStartPosition.X;
                this.offset.Y = this.Location.Y - pointStartPosition.Y;
            }
            else
                isTopPanelDragged = false;

        }
        private void lblHeader_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (isTopPanelDragged)
            {
                // The point is converted through pnltopPanel even though the event comes from the
                // label, so the result depends on where the label sits within the panel.
                Point newPoint = pnltopPanel.PointToScreen(new Point(e.X, e.Y));
                newPoint.Offset(this.offset);
                this.Location = newPoint;
            }
        }
        private void lblHeader_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            isTopPanelDragged = false;
        }

        #endregion

        #region Control_Box_Hover

        private void lbtnHelp_MouseHover(object sender, System.EventArgs e)
        {
            // MouseHover fires only after the pointer rests on the control, not the moment it
            // enters, so the highlight appears with a short delay. MouseLeave restores the normal
            // color.
            lbtnHelp.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }
        private void lbtnHelp_MouseLeave(object sender, System.EventArgs e)
        {
            lbtnHelp.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }
        private void lbtnMinimize_MouseHover(object sender, System.EventArgs e)
        {
            lbtnMinimize.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }
        private void lbtnMinimize_MouseLeave(object sender, System.EventArgs e)
        {
            lbtnMinimize.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }
        private void lbtnClose_MouseHover(object sender, System.EventArgs e)
        {
            lbtnClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSEOVER;
        }
        private void lbtnClose_MouseLeave(object sender, System.EventArgs e)
        {
            lbtnClose.BackColor = Colors.BACK_COLOR_CONTROL_BOX_MOUSELEAVE;
        }
        #endregion

        #region Buttons_Mouse_Events
        // with Mouseevents like Mouseenter/Mouseleave take care to change the colors 
        // of the buttons
        private void btnCancel_MouseEnter(object sender, System.EventArgs e)
        {
            // On enter the button switches to the filled RGB background with white text, and
            // MouseLeave swaps these back. The font is set to the same value in both cases.
            btnCancel.BackColor = Colors.BACK_COLOR_RGB;
            btnCancel.Font = Colors.FONT_LABEL;
            btnCancel.ForeColor = Colors.FORE_COLOR_WHITE;

        }

        private void btnCancel_MouseLeave(object sender, System.EventArgs e)
        {
            btnCancel.BackColor = Colors.BACK_COLOR_WHITE;
            btnCancel.Font = Colors.FONT_LABEL;
            btnCancel.ForeColor = Colors.FORE_COLOR_RGB;
        }

        private void btnBack_MouseEnter(object sender, System.EventArgs e)
        {
            btnBack.BackColor = Colors.BACK_COLOR_RGB;
            btnBack.Font = Colors.FONT_LABEL;
            btnBack.ForeColor = Colors.FORE_COLOR_WHITE;
        }

        private void btnBack_MouseLeave(object sender, System.EventArgs e)
        {
            btnBack.BackColor = Colors.BACK_COLOR_WHITE;
            btnBack.Font = Colors.FONT_LABEL;
            btnBack.ForeColor = Colors.FORE_COLOR_RGB;
        }

        private void btnAdvanced_MouseEnter(object sender, System.EventArgs e)
        {
            btnAdvanced.BackColor = Colors.BACK_COLOR_RGB;
            btnAdvanced.Font = Colors.FONT_LABEL;
            btnAdvanced.ForeColor = Colors.FORE_COLOR_WHITE;
        }

        private void btnAdvanced_MouseLeave(object sender, System.EventArgs e)
        {
            btnAdvanced.BackColor = Colors.BACK_COLOR_WHITE;
            btnAdvanced.Font = Colors.FONT_LABEL;
            btnAdvanced.ForeColor = Colors.FORE_COLOR_RGB;
        }
        #endregion
        #endregion

        private void Loadculture()
        {
            try
            {
                lblHeader.Text = getcultureText(rbManager.langfile, "DR", "lblHeader", "Disaster Recovery");
                rdBtnKeyFile.Text = getcultureText(rbManager.langfile, "DR", "rdBtnKeyFile", "I have a copy of my Key File available now.");
                lblKeyFileLocation.Text = getcultureText(rbManager.langfile, "DR", "lblKeyFileLocation", "Select the key file location");
                btnWebBrowseKey.Text = getcultureText(rbManager.langfile, "DR", "btnWebBrowseKey", "Browse for key file");
                rdManualBtn.Text = getcultureText(rbManager.langfile, "DR", "rdManualBtn", "I know my Username, Password and Encryption Key.");
                btnBack.Text = getcultureText(rbManager.langfile, "DR", "btnBack", "Back");
                btnNext.Text = getcultureText(rbManager.langfile, "DR", "btnNext", "Next");
                btnCancel.Text = getcultureText(rbManager.langfile, "DR", "btnCancel", "Cancel");
                lblUser.Text = getcultureText(rbManager.langfile, "DR", "lblUser", "Login");
                lblTemp.Text = getcultureText(rbManager.langfile, "DR", "lblTemp", "Temp Location");
                lblSQLDatabase.Text = getcultureText(rbManager.langfile, "DR", "lblSQLDatabase", "Database");
                lblSQLUsername.Text = getcultureText(rbManager.langfile, "DR", "lblSQLUsername", "Username");
                lblSQLServerName.Text = getcultureText(rbManager.langfile, "DR", "lblSQLServerName", "Instance");
                lblSQLPassword.Text = getcultureText(rbManager.langfile, "DR", "lblSQLPassword", "Password");
                lblSQLDataFilePath.Text = getcultureText(rbManager.langfile, "DR", "lblSQLDataFilePath", "DataFile Path");
                lblRoot.Text = getcultureText(rbManager.langfile, "DR", "lblRoot", "User Root Folder");
                lblProgress.Text = getcultureText(rbManager.langfile, "DR", "lblProgress", "Processing...");
                lblPassword.Text = getcultureText(rbManager.langfile, "DR", "lblPassword", "Password");
                lblKeyFileLocation.Text = getcultureText(rbManager.langfile, "DR", "lblKeyFileLocation", "Select the key file location");
                lblKey.Text = getcultureText(rbManager.langfile, "DR", "lblKey", "Encryption Key");
                lblFTPURL.Text = getcultureText(rbManager.langfile, "DR", "lblFTPURL", "Server URL");
                lblFTPPort.Text = getcultureText(rbManager.langfile, "DR", "lblFTPPort", "Server Port");
                lblFTPAccountGroup.Text = getcultureText(rbManager.langfile, "DR", "lblFTPAccountGroup", "Group");
                lblEncryptMethod.Text = getcultureText(rbManager.langfile, "DR", "lblEncryptMethod", "Encryption Method");
                lblEncryptionKey.Text = getcultureText(rbManager.langfile, "DR", "lblEncryptionKey", "Encryption Key");
                lblDB.Text = getcultureText(rbManager.langfile, "DR", "lblDB", "Database");
                gbSQL.Text = getcultureText(rbManager.langfile, "DR", "gbSQL", "Microsoft SQL Server");
                gbFTP.Text = getcultureText(rbManager.langfile, "DR", "gbFTP", "Server Details");
                chkText.Text = getcultureText(rbManager.langfile, "DR", "chkText", "ASCII Format");
                chkAscii.Text = getcultureText(rbManager.langfile, "DR", "chkAscii", "ASCII Format");
                btnWebBrowseKey.Text = getcultureText(rbManager.langfile, "DR", "btnWebBrowseKey", "Browse for key file");
                btnLocalAdvanced.Text = getcultureText(rbManager.langfile, "DR", "btnLocalAdvanced", "Advanced");
                btnKeyFile.Text = getcultureText(rbManager.langfile, "DR", "btnKeyFile", "Use Key File");
                btnAdvanced.Text = getcultureText(rbManager.langfile, "DR", "btnAdvanced", "Advanced");
                rdBtnKeyFile.Text = getcultureText(rbManager.langfile, "DR", "rdBtnKeyFile", "I have a copy of my Key File available now.");
                rbUseWindowsAuthendication.Text = getcultureText(rbManager.langfile, "DR", "rbUseWindowsAuthendication", "Windows Authentication");
                rbUseSQLAuthendication.Text = getcultureText(rbManager.langfile, "DR", "rbUseSQLAuthendication", "SQL Authentication");
                rbSQL.Text = getcultureText(rbManager.langfile, "DR", "rbSQL", "SQL");
                rbHexFormat.Text = getcultureText(rbManager.langfile, "DR", "rbHexFormat", "HEX");
                rbHex.Text = getcultureText(rbManager.langfile, "DR", "rbHex", "Hex Format");
                rbAsciiFormat.Text = getcultureText(rbManager.langfile, "DR", "rbAsciiFormat", "ASCII");
                rbAscii.Text = getcultureText(rbManager.langfile, "DR", "rbAscii", "ASCII Format");
                rbAccess.Text = getcultureText(rbManager.langfile, "DR", "rbAccess", "Access");
                rdManualBtn.Text = getcultureText(rbManager.langfile, "DR", "rdManualBtn1", "I know my Encryption Key.");

                // SetLocation runs only when a culture is set and differs from "English US", so
                // the default layout is left untouched for that culture or when no culture is set.
                if (rbManager.gCulture != null && rbManager.gCulture != "English US")
                {
                    SetLocation(rbManager.gCulture);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining captions from being set; it is only logged
                // with level 0, and the form keeps whatever text it had for the rest.
                rbManager.WriteLog("Excp(Loadculture()) : " + ex.Message, 0);
            }
        }
    }
}
