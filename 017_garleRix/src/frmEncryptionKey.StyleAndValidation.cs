/*
 * Styles the controls of the encryption-key and restore form from the shared Colors constants, and
 * checks the user's input before a restore step is allowed to go on. ControlStyle only sets colors
 * and fonts, and FindKillProcess ends every running process with a given name. The three
 * validators each return a bool. On the first empty or invalid field they show a localized message
 * through getcultureText, focus that control where they can, and return false. ValidateInput also
 * copies the FTP login, password, account, address and port into fields of the form as it passes
 * each check, so a false result can leave some of those fields already updated.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


namespace garleRix
{
    public partial class frmEncryptionKey : Form
    {
        /// <summary>
        /// Gives each control a BackColor, Font and ForeColor taken from Colors. Text boxes and
        /// combo boxes get FONT_INPUT_CONTROLS, while labels, radio buttons and buttons get
        /// FONT_LABEL. The wizard and browse buttons swap the title-bar scheme, with a white
        /// background and BACK_COLOR_RGB text. The method returns nothing and reports no failure.
        /// </summary>
        private void ControlStyle()
        {
            // One try block covers the whole sequence. An exception at any assignment skips every
            // assignment after it, so those controls keep their designer styling, and nothing is
            // shown to the user.
            try
            {
                // Labels
                lblHeader.ForeColor = Colors.FORE_COLOR_WHITE;
                // The header label uses the top-bar font on the main RGB background, which matches
                // the close and minimize buttons styled below.
                lblHeader.Font = Colors.FONT_TOPBAR;
                lblHeader.BackColor = Colors.BACK_COLOR_RGB;

                // Panels

                pnltopPanel.BackColor = Colors.PANEL_BACK_COLOR_RGB;
                // The form itself takes the same background as the top panel, so the panel does
                // not stand out as a separate block. The panel border is also turned off.
                this.BackColor = Colors.PANEL_BACK_COLOR_RGB;
                pnltopPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;

                // buttons

                btnClose.BackColor = Colors.BACK_COLOR_RGB;
                // The close and minimize buttons share FONT_CLOSE_BTN, which gives them one size
                // even though they are separate controls.
                btnClose.Font = Colors.FONT_CLOSE_BTN;
                btnClose.ForeColor = Colors.FORE_COLOR_WHITE;

                btnMinimize.BackColor = Colors.BACK_COLOR_RGB;
                btnMinimize.Font = Colors.FONT_CLOSE_BTN;
                btnMinimize.ForeColor = Colors.FORE_COLOR_WHITE;

                // These are LinkLabel versions of the close and minimize buttons. A LinkLabel
                // draws its link text with LinkColor and ActiveLinkColor rather than ForeColor, so
                // both are set to white as well. Without that, the default link colors would show
                // on the dark bar.
                lbtnClose.BackColor = Colors.BACK_COLOR_RGB;
                lbtnClose.Font = Colors.FONT_CLOSE_BTN;
                lbtnClose.ForeColor = Colors.FORE_COLOR_WHITE;

                lbtnClose.LinkColor = Colors.FORE_COLOR_WHITE;
                lbtnClose.ActiveLinkColor = Colors.FORE_COLOR_WHITE;
                lbtnMinimize.BackColor = Colors.BACK_COLOR_RGB;
                lbtnMinimize.Font = Colors.FONT_CLOSE_BTN;
                lbtnMinimize.ForeColor = Colors.FORE_COLOR_WHITE;

                lbtnMinimize.LinkColor = Colors.FORE_COLOR_WHITE;
                lbtnMinimize.ActiveLinkColor = Colors.FORE_COLOR_WHITE;

                lbtnHelp.BackColor = Colors.BACK_COLOR_RGB;
                lbtnHelp.Font = Colors.FONT_CLOSE_BTN;
                lbtnHelp.ForeColor = Colors.FORE_COLOR_WHITE;

                lbtnHelp.LinkColor = Colors.FORE_COLOR_WHITE;
                lbtnHelp.ActiveLinkColor = Colors.FORE_COLOR_WHITE;
                // The progress label is the only control here that uses the white back color
                // constant with black text.
                lblProgress.ForeColor = Colors.FORE_COLOR_BLACK;
                lblProgress.Font = Colors.FONT_LABEL;
                lblProgress.BackColor = Colors.BACK_COLOR_WHITE;


                // Back, Next and Cancel use the inverted scheme: a white background with text in
                // the title-bar RGB color.
                btnBack.BackColor = Colors.FORE_COLOR_WHITE;
                btnBack.Font = Colors.FONT_LABEL;
                btnBack.ForeColor = Colors.BACK_COLOR_RGB;

                btnNext.BackColor = Colors.FORE_COLOR_WHITE;
                btnNext.Font = Colors.FONT_LABEL;
                btnNext.ForeColor = Colors.BACK_COLOR_RGB;

                btnCancel.BackColor = Colors.FORE_COLOR_WHITE;
                btnCancel.Font = Colors.FONT_LABEL;
                btnCancel.ForeColor = Colors.BACK_COLOR_RGB;
                rdBtnKeyFile.BackColor = Colors.FORE_COLOR_WHITE;
                rdBtnKeyFile.Font = Colors.FONT_LABEL;
                rdBtnKeyFile.ForeColor = Colors.FORE_COLOR_BLACK;

                lblKeyFileLocation.BackColor = Colors.FORE_COLOR_WHITE;
                lblKeyFileLocation.Font = Colors.FONT_LABEL;
                lblKeyFileLocation.ForeColor = Colors.FORE_COLOR_BLACK;

                txtWebKeyLocation.BackColor = Colors.FORE_COLOR_WHITE;
                txtWebKeyLocation.Font = Colors.FONT_LABEL;
                txtWebKeyLocation.ForeColor = Colors.FORE_COLOR_BLACK;

                rdManualBtn.BackColor = Colors.FORE_COLOR_WHITE;
                rdManualBtn.Font = Colors.FONT_LABEL;
                rdManualBtn.ForeColor = Colors.FORE_COLOR_BLACK;

                btnWebBrowseKey.BackColor = Colors.FORE_COLOR_WHITE;
                btnWebBrowseKey.Font = Colors.FONT_LABEL;
                btnWebBrowseKey.ForeColor = Colors.BACK_COLOR_RGB;




                lblDB.BackColor = Colors.FORE_COLOR_WHITE;
                lblDB.Font = Colors.FONT_LABEL;
                lblDB.ForeColor = Colors.FORE_COLOR_BLACK;

                // lblSQLInfo is the only control in this method colored with
                // COLOR_MANDATORY_ERROR. It shares the italic label font with the two SQL version
                // labels below.
                lblSQLInfo.BackColor = Colors.FORE_COLOR_WHITE;
                lblSQLInfo.Font = Colors.FONT_LABEL_Italic;
                lblSQLInfo.ForeColor = Colors.COLOR_MANDATORY_ERROR;

                lblSQLVersion.BackColor = Colors.FORE_COLOR_WHITE;
                lblSQLVersion.Font = Colors.FONT_LABEL_Italic;
                lblSQLVersion.ForeColor = Colors.FORE_COLOR_BLACK;

                lblClientSQLVersion.BackColor = Colors.FORE_COLOR_WHITE;
                lblClientSQLVersion.Font = Colors.FONT_LABEL_Italic;
                lblClientSQLVersion.ForeColor = Colors.FORE_COLOR_BLACK;


                rbAccess.BackColor = Colors.FORE_COLOR_WHITE;
                rbAccess.Font = Colors.FONT_LABEL;
                rbAccess.ForeColor = Colors.FORE_COLOR_BLACK;

                rbSQL.BackColor = Colors.FORE_COLOR_WHITE;
                rbSQL.Font = Colors.FONT_LABEL;
                rbSQL.ForeColor = Colors.FORE_COLOR_BLACK;

                // In WinForms, child controls inherit Font and ForeColor from their group box
                // unless they set their own. Each child below sets its own values, so it does not
                // take on the RGB caption color used here.
                gbFTP.BackColor = Colors.FORE_COLOR_WHITE;
                gbFTP.Font = Colors.FONT_LABEL;
                gbFTP.ForeColor = Colors.FORE_COLOR_RGB;

                gbSQL.BackColor = Colors.FORE_COLOR_WHITE;
                gbSQL.Font = Colors.FONT_LABEL;
                gbSQL.ForeColor = Colors.FORE_COLOR_RGB;




                lblFTPURL.BackColor = Colors.FORE_COLOR_WHITE;
                lblFTPURL.Font = Colors.FONT_LABEL;
                lblFTPURL.ForeColor = Colors.FORE_COLOR_BLACK;

                txtFTPURL.BackColor = Colors.FORE_COLOR_WHITE;
                txtFTPURL.Font = Colors.FONT_INPUT_CONTROLS;
                txtFTPURL.ForeColor = Colors.FORE_COLOR_BLACK;

                lblFTPPort.BackColor = Colors.FORE_COLOR_WHITE;
                lblFTPPort.Font = Colors.FONT_LABEL;
                lblFTPPort.ForeColor = Colors.FORE_COLOR_BLACK;

                txtFTPPort.BackColor = Colors.FORE_COLOR_WHITE;
                txtFTPPort.Font = Colors.FONT_INPUT_CONTROLS;
                txtFTPPort.ForeColor = Colors.FORE_COLOR_BLACK;

                lblUser.BackColor = Colors.FORE_COLOR_WHITE;
                lblUser.Font = Colors.FONT_LABEL;
                lblUser.ForeColor = Colors.FORE_COLOR_BLACK;

                txtFTPUser.BackColor = Colors.FORE_COLOR_WHITE;
                txtFTPUser.Font = Colors.FONT_INPUT_CONTROLS;
                txtFTPUser.ForeColor = Colors.FORE_COLOR_BLACK;

                lblPassword.BackColor = Colors.FORE_COLOR_WHITE;
                lblPassword.Font = Colors.FONT_LABEL;
                lblPassword.ForeColor = Colors.FORE_COLOR_BLACK;

                txtFTPPassword.BackColor = Colors.FORE_COLOR_WHITE;
                txtFTPPassword.Font = Colors.FONT_INPUT_CONTROLS;
                txtFTPPassword.ForeColor = Colors.FORE_COLOR_BLACK;

                lblFTPAccountGroup.BackColor = Colors.FORE_COLOR_WHITE;
                lblFTPAccountGroup.Font = Colors.FONT_LABEL;
                lblFTPAccountGroup.ForeColor = Colors.FORE_COLOR_BLACK;

                txtFTPAccountGroup.BackColor = Colors.FORE_COLOR_WHITE;
                txtFTPAccountGroup.Font = Colors.FONT_INPUT_CONTROLS;
                txtFTPAccountGroup.ForeColor = Colors.FORE_COLOR_BLACK;

                lblKey.BackColor = Colors.FORE_COLOR_WHITE;
                lblKey.Font = Colors.FONT_LABEL;
                lblKey.ForeColor = Colors.FORE_COLOR_BLACK;

                // txtEKey and txtKey are both styled as input boxes. ValidateFieldforDR and
                // ValidateInput check txtKey.
                txtEKey.BackColor = Colors.FORE_COLOR_WHITE;
                txtEKey.Font = Colors.FONT_INPUT_CONTROLS;
                txtEKey.ForeColor = Colors.FORE_COLOR_BLACK;

                txtKey.BackColor = Colors.FORE_COLOR_WHITE;
                txtKey.Font = Colors.FONT_INPUT_CONTROLS;
                txtKey.ForeColor = Colors.FORE_COLOR_BLACK;

                rbAsciiFormat.BackColor = Colors.FORE_COLOR_WHITE;
                rbAsciiFormat.Font = Colors.FONT_LABEL;
                rbAsciiFormat.ForeColor = Colors.FORE_COLOR_BLACK;

                rbHexFormat.BackColor = Colors.FORE_COLOR_WHITE;
                rbHexFormat.Font = Colors.FONT_LABEL;
                rbHexFormat.ForeColor = Colors.FORE_COLOR_BLACK;

                lblSQLServerName.BackColor = Colors.FORE_COLOR_WHITE;
                lblSQLServerName.Font = Colors.FONT_LABEL;
                lblSQLServerName.ForeColor = Colors.FORE_COLOR_BLACK;

                // The instance list combo box gets the input font. Its Text, whether typed or
                // picked from the list, is what SQLValidation checks as the server name.
                cmbListofInstances.BackColor = Colors.FORE_COLOR_WHITE;
                cmbListofInstances.Font = Colors.FONT_INPUT_CONTROLS;
                cmbListofInstances.ForeColor = Colors.FORE_COLOR_BLACK;

                txtSQLServerName.BackColor = Colors.FORE_COLOR_WHITE;
                txtSQLServerName.Font = Colors.FONT_INPUT_CONTROLS;
                txtSQLServerName.ForeColor = Colors.FORE_COLOR_BLACK;

                // The two authentication radio buttons are styled alike. SQLValidation uses
                // rbUseSQLAuthendication to decide whether the SQL user name and password are
                // required.
                rbUseWindowsAuthendication.BackColor = Colors.FORE_COLOR_WHITE;
                rbUseWindowsAuthendication.Font = Colors.FONT_LABEL;
                rbUseWindowsAuthendication.ForeColor = Colors.FORE_COLOR_BLACK;

                rbUseSQLAuthendication.BackColor = Colors.FORE_COLOR_WHITE;
                rbUseSQLAuthendication.Font = Colors.FONT_LABEL;
                rbUseSQLAuthendication.ForeColor = Colors.FORE_COLOR_BLACK;

                lblSQLUsername.BackColor = Colors.FORE_COLOR_WHITE;
                lblSQLUsername.Font = Colors.FONT_LABEL;
                lblSQLUsername.ForeColor = Colors.FORE_COLOR_BLACK;

                txtSQLUsername.BackColor = Colors.FORE_COLOR_WHITE;
                txtSQLUsername.Font = Colors.FONT_INPUT_CONTROLS;
                txtSQLUsername.ForeColor = Colors.FORE_COLOR_BLACK;

                lblSQLPassword.BackColor = Colors.FORE_COLOR_WHITE;
                lblSQLPassword.Font = Colors.FONT_LABEL;
                lblSQLPassword.ForeColor = Colors.FORE_COLOR_BLACK;

                txtSQLPassword.BackColor = Colors.FORE_COLOR_WHITE;
                txtSQLPassword.Font = Colors.FONT_INPUT_CONTROLS;
                txtSQLPassword.ForeColor = Colors.FORE_COLOR_BLACK;

                lblSQLDatabase.BackColor = Colors.FORE_COLOR_WHITE;
                lblSQLDatabase.Font = Colors.FONT_LABEL;
                lblSQLDatabase.ForeColor = Colors.FORE_COLOR_BLACK;

                txtSQLDatabase.BackColor = Colors.FORE_COLOR_WHITE;
                txtSQLDatabase.Font = Colors.FONT_INPUT_CONTROLS;
                txtSQLDatabase.ForeColor = Colors.FORE_COLOR_BLACK;

                lblSQLDataFilePath.BackColor = Colors.FORE_COLOR_WHITE;
                lblSQLDataFilePath.Font = Colors.FONT_LABEL;
                lblSQLDataFilePath.ForeColor = Colors.FORE_COLOR_BLACK;

                txtSQLDataFilePath.BackColor = Colors.FORE_COLOR_WHITE;
                txtSQLDataFilePath.Font = Colors.FONT_INPUT_CONTROLS;
                txtSQLDataFilePath.ForeColor = Colors.FORE_COLOR_BLACK;


                btnAdvanced.BackColor = Colors.FORE_COLOR_WHITE;
                btnAdvanced.Font = Colors.FONT_LABEL;
                btnAdvanced.ForeColor = Colors.BACK_COLOR_RGB;




                lblRoot.BackColor = Colors.FORE_COLOR_WHITE;
                lblRoot.Font = Colors.FONT_LABEL;
                lblRoot.ForeColor = Colors.FORE_COLOR_BLACK;

                txtRoot.BackColor = Colors.FORE_COLOR_WHITE;
                txtRoot.Font = Colors.FONT_INPUT_CONTROLS;
                txtRoot.ForeColor = Colors.FORE_COLOR_BLACK;

                btnBrowseRoot.BackColor = Colors.FORE_COLOR_WHITE;
                btnBrowseRoot.Font = Colors.FONT_LABEL;
                btnBrowseRoot.ForeColor = Colors.BACK_COLOR_RGB;

                lblEncryptionKey.BackColor = Colors.FORE_COLOR_WHITE;
                lblEncryptionKey.Font = Colors.FONT_LABEL;
                lblEncryptionKey.ForeColor = Colors.FORE_COLOR_BLACK;

                // txtEnKey and txtEncryptionKey both get input styling. The local-restore branch
                // of ValidateInput checks txtEncryptionKey.
                txtEnKey.BackColor = Colors.FORE_COLOR_WHITE;
                txtEnKey.Font = Colors.FONT_INPUT_CONTROLS;
                txtEnKey.ForeColor = Colors.FORE_COLOR_BLACK;

                txtEncryptionKey.BackColor = Colors.FORE_COLOR_WHITE;
                txtEncryptionKey.Font = Colors.FONT_INPUT_CONTROLS;
                txtEncryptionKey.ForeColor = Colors.FORE_COLOR_BLACK;


                rbAscii.BackColor = Colors.FORE_COLOR_WHITE;
                rbAscii.Font = Colors.FONT_LABEL;
                rbAscii.ForeColor = Colors.FORE_COLOR_BLACK;

                rbHex.BackColor = Colors.FORE_COLOR_WHITE;
                rbHex.Font = Colors.FONT_LABEL;
                rbHex.ForeColor = Colors.FORE_COLOR_BLACK;


                btnLocalAdvanced.BackColor = Colors.FORE_COLOR_WHITE;
                btnLocalAdvanced.Font = Colors.FONT_LABEL;
                btnLocalAdvanced.ForeColor = Colors.BACK_COLOR_RGB;

                lblTemp.BackColor = Colors.FORE_COLOR_WHITE;
                lblTemp.Font = Colors.FONT_LABEL;
                lblTemp.ForeColor = Colors.FORE_COLOR_BLACK;

                txtTemp.BackColor = Colors.FORE_COLOR_WHITE;
                txtTemp.Font = Colors.FONT_INPUT_CONTROLS;
                txtTemp.ForeColor = Colors.FORE_COLOR_BLACK;

                btnBrowseTemp.BackColor = Colors.FORE_COLOR_WHITE;
                btnBrowseTemp.Font = Colors.FONT_LABEL;
                btnBrowseTemp.ForeColor = Colors.BACK_COLOR_RGB;

                lblEncryptMethod.BackColor = Colors.FORE_COLOR_WHITE;
                lblEncryptMethod.Font = Colors.FONT_LABEL;
                lblEncryptMethod.ForeColor = Colors.FORE_COLOR_BLACK;

                // The encryption method combo box uses the input font like the other editable
                // fields.
                cmbEncrytMethod.BackColor = Colors.FORE_COLOR_WHITE;
                cmbEncrytMethod.Font = Colors.FONT_INPUT_CONTROLS;
                cmbEncrytMethod.ForeColor = Colors.FORE_COLOR_BLACK;

                btnKeyFile.BackColor = Colors.FORE_COLOR_WHITE;
                btnKeyFile.Font = Colors.FONT_LABEL;
                btnKeyFile.ForeColor = Colors.BACK_COLOR_RGB;

            }
            catch (Exception eX)
            {
                // ignore the error
            }
        }

        /// <summary>
        /// Ends every process whose name matches the argument. Process.GetProcessesByName takes the
        /// process name without its extension. Kill asks the process to end and returns without
        /// waiting for it to exit. An exception on any one process stops the loop, so processes
        /// after it keep running, and the error is not reported.
        /// </summary>
        public void FindKillProcess(string name)
        {
            try
            {
                // If no process matches, the returned array is empty and the method does nothing.
                foreach (System.Diagnostics.Process clsProcess in System.Diagnostics.Process.GetProcessesByName(name))
                {
                    clsProcess.Kill();
                }
            }
            catch (Exception e)
            {
                // ignore this error.
            }
        }
        /// <summary>
        /// Checks the FTP fields only while the gbFTP group is visible. It tests URL, port, user,
        /// password, group and key in that order, and stops at the first empty one. The port is
        /// only checked for being non-empty, not for being numeric. When the group is hidden, the
        /// method returns true without checking anything.
        /// </summary>
        private bool ValidateFieldforDR()
        {
            try
            {

                // Tying the check to visibility means hidden FTP fields never block the user, even
                // if they are empty.
                if (gbFTP.Visible == true)
                {
                    // Only an exact empty string fails this test. Text made of spaces passes,
                    // because it is not compared after trimming.
                    if (txtFTPURL == null || txtFTPURL.Text == "")
                    {
                        // The message is looked up under key sMsg4 in section DR of
                        // rbManager.langfile, with the English text passed as the fourth argument.
                        // The caption is an empty string and the icon is Asterisk, as in the other
                        // field checks here.
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg4", "Please enter a valid FTP URL"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtFTPURL.Focus();
                        return false;
                    }
                    if (txtFTPPort == null || txtFTPPort.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg5", "Please enter a valid FTP Port"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtFTPPort.Focus();
                        return false;
                    }
                    if (txtFTPUser == null || txtFTPUser.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg6", "Please enter a valid FTP Login"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtFTPUser.Focus();
                        return false;
                    }
                    if (txtFTPPassword == null || txtFTPPassword.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg7", "Please enter a valid FTP Password"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtFTPPassword.Focus();
                        return false;
                    }
                    if (txtFTPAccountGroup == null || txtFTPAccountGroup.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg8", "Please enter a valid Group"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtFTPAccountGroup.Focus();
                        return false;
                    }
                    // The encryption key is checked last, so if the FTP fields are also empty, the
                    // user is told about them first.
                    if (txtKey == null || txtKey.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg9", "Please enter a valid EncryptionKey"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtKey.Focus();
                        return false;
                    }

                    return true;
                }
                else
                {
                    return true;
                }


            }
            catch (Exception ex)
            {
                // Any exception during the checks is shown as the sMsg10 text followed by the
                // exception message, under the sMsg11 caption. The method then returns false, so
                // an unexpected error counts as invalid input.
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg10", "Error in Validation, Error: ") + ex.Message, getcultureText(rbManager.langfile, "DR", "sMsg11", "Error in Validation"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Checks SQL connection fields only when the SQL radio button is checked. The server name,
        /// database and data file path are always required in that case. The user name and password
        /// are also required only when SQL authentication is selected. The first empty field gets a
        /// message and focus, and the method returns false.
        /// </summary>
        private bool SQLValidation()
        {
            try
            {
                if (rbSQL.Checked)
                {
                    // The server name is read from the combo box Text, so a name typed in by hand
                    // counts the same as one chosen from the list.
                    if (cmbListofInstances == null || cmbListofInstances.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg12", "Please enter a valid SQL ServerName"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        cmbListofInstances.Focus();
                        return false;
                    }
                    if (txtSQLDatabase == null || txtSQLDatabase.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg13", "Please enter a valid SQL Database"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtSQLDatabase.Focus();
                        return false;
                    }
                    if (txtSQLDataFilePath == null || txtSQLDataFilePath.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg14", "Please enter a valid SQL DataFilePath"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtSQLDataFilePath.Focus();
                        return false;
                    }

                    // With Windows authentication selected, the SQL user name and password are not
                    // looked at, even if they are filled in.
                    if (rbUseSQLAuthendication.Checked)
                    {
                        if (txtSQLUsername == null || txtSQLUsername.Text == "")
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg15", "Please enter a valid SQL Username"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            txtSQLUsername.Focus();
                            return false;
                        }
                        if (txtSQLPassword == null || txtSQLPassword.Text == "")
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg16", "Please enter a valid SQL Password"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            txtSQLPassword.Focus();
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        return true;
                    }

                }
                else
                {
                    // When rbSQL is not checked, for example when rbAccess is chosen, no SQL field
                    // is validated and the method returns true.
                    return true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg10", "Error in Validation, Error: ") + ex.Message, getcultureText(rbManager.langfile, "DR", "sMsg11", "Error in Validation"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Picks its checks from bLocalRestore. A local restore needs an existing root folder and
        /// an encryption key. A remote restore needs FTP credentials, an address, a numeric port
        /// and a key, and stores several of them in fields. Both paths then require a temp location
        /// from frmMyServer, which is created if it does not exist yet. The method returns true
        /// only when every check passes.
        /// </summary>
        private bool ValidateInput()
        {
            try
            {
                if (bLocalRestore)
                {
                    // An empty root folder gets the same sMsg17 message as a folder that does not
                    // exist.
                    if (txtRoot.Text == null || txtRoot.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg17", "Please enter a valid User Root Folder"), getcultureText(rbManager.langfile, "DR", "sMsg18", "User Root Folder"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtRoot.Focus();
                        return false;
                    }
                    // Directory.Exists returns false, and does not throw, for a missing folder, a
                    // malformed path or a folder it cannot access. Each of these cases therefore
                    // shows the sMsg17 message.
                    if (!Directory.Exists(txtRoot.Text))
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg17", "Please enter a valid User Root Folder"), getcultureText(rbManager.langfile, "DR", "sMsg18", "User Root Folder"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtRoot.Focus();
                        return false;
                    }
                    if (txtEncryptionKey.Text == null || txtEncryptionKey.Text == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg9", "Please enter a valid Encryption Key"), getcultureText(rbManager.langfile, "DR", "lblEncryptionKey", "Encryption Key"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        txtEncryptionKey.Focus();
                        return false;
                    }

                }
                else
                {

                    // Remote branch. The wording depends on bWebRestoreInitialStage. In that stage
                    // the fields are expected to come from a key file, so the message asks for a
                    // different key file. Otherwise it asks the user to type the value.
                    if (txtFTPUser.Text == null || txtFTPUser.Text == "")
                    {
                        if (bWebRestoreInitialStage)
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg19", "Key file doesn't have a FTP Login, Please select a valid key file"), getcultureText(rbManager.langfile, "DR", "sMsg20", "Client Restore"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg21", "Please enter the FTP Login"), getcultureText(rbManager.langfile, "DR", "sMsg20", "Client Restore"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        txtFTPUser.Focus();
                        return false;
                    }
                    // sUsername is stored right after its own check. If a later check fails, it
                    // stays set to the value just read.
                    sUsername = txtFTPUser.Text;

                    if (txtFTPPassword.Text == null || txtFTPPassword.Text == "")
                    {
                        if (bWebRestoreInitialStage)
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg22", "Key file doesn't have a FTP password, Please select a valid key file"), getcultureText(rbManager.langfile, "DR", "sMsg20", "Client Restore"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg23", "Please enter the FTP Password"), getcultureText(rbManager.langfile, "DR", "sMsg20", "Client Restore"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        txtFTPPassword.Focus();
                        return false;
                    }
                    sPassword = txtFTPPassword.Text;

                    // An empty group box keeps any account already in sAccount. Only if that is
                    // also empty does it fall back to "TryAllAccounts". Example: text "" with
                    // sAccount null gives "TryAllAccounts", and text "Sales" gives "Sales"
                    // whatever sAccount held.
                    if (txtFTPAccountGroup.Text == null || txtFTPAccountGroup.Text == "")
                    {
                        if (sAccount == null || sAccount == "") sAccount = "TryAllAccounts";
                    }
                    else
                    {
                        sAccount = txtFTPAccountGroup.Text;
                    }

                    // The text box fills strFTPURL and strFTPPort only when the field is still
                    // empty. A value already in the field takes priority. Example: strFTPURL holds
                    // one address and txtFTPURL holds another, so the field's address is kept and
                    // the text box is ignored.
                    if (strFTPURL == null || strFTPURL == "")
                    {
                        strFTPURL = txtFTPURL.Text;
                    }
                    if (strFTPPort == null || strFTPPort == "")
                    {
                        strFTPPort = txtFTPPort.Text;
                    }
                    // This check runs again after the fallback, so it fails only when both the
                    // field and the text box are empty. No control is focused here, and the
                    // message points the user to the Advanced button.
                    if (strFTPURL == null || strFTPURL == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg24", "Please enter the Server Address, Click Advanced and Access Server Address"), getcultureText(rbManager.langfile, "DR", "sMsg20", "Client Restore"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                    if (strFTPPort == null || strFTPPort == "")
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg25", "Please enter the Server Port, Click Advanced and Access Server Port"), getcultureText(rbManager.langfile, "DR", "sMsg20", "Client Restore"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                    // Convert.ToInt32 turns "21" into 21. It throws FormatException for "abc" and
                    // OverflowException for "99999999999". Either error is wrapped in a new
                    // Exception and caught by the outer catch, which shows it after the sMsg10
                    // text. No range check follows, so "0" or "70000" are accepted.
                    try
                    {
                        intPort = Convert.ToInt32(strFTPPort);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Please Enter a valid Port Number, Click Advanced and Access Server Port. Error: " + e.Message);
                    }

                    // The key is checked after the port has been parsed. A bad port is therefore
                    // reported before a missing key.
                    if (txtKey.Text == null || txtKey.Text == "")
                    {
                        if (bWebRestoreInitialStage)
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg26", "Key file doesn't have a Encryption Key, Please select a valid key file"), getcultureText(rbManager.langfile, "DR", "sMsg20", "Client Restore"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg27", "Please enter the Encryption Key"), getcultureText(rbManager.langfile, "DR", "lblKey", "Encryption Key"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        txtKey.Focus();
                        return false;
                    }

                }

                // The temp location is read from the txtTempLocation box on frmMyServer and is
                // required for both local and remote restore. No control is focused, because the
                // box is not on this form.
                if (frmMyServer.txtTempLocation.Text == null || frmMyServer.txtTempLocation.Text == "")
                {
                    MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg28", "Please enter a valid Temp Location"), getcultureText(rbManager.langfile, "DR", "sMsg29", "Temporary Location"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }

                // Directory.CreateDirectory also creates any missing parent folders. If it cannot
                // create the path, for example because the path is invalid or access is denied, it
                // throws, and the outer catch reports the error and returns false.
                if (!Directory.Exists(frmMyServer.txtTempLocation.Text))
                {
                    Directory.CreateDirectory(frmMyServer.txtTempLocation.Text);

                    // The second Exists check catches the case where the create call returned but
                    // the folder still cannot be seen.
                    if (!Directory.Exists(frmMyServer.txtTempLocation.Text))
                    {
                        MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg30", "Please enter a valid Temp Location, Click on the Advanced button to change the Temp Location"), getcultureText(rbManager.langfile, "DR", "sMsg29", "Temporary Location"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Outer handler for this method. It also receives the wrapped port-parse error, so
                // that message appears after the localized "Error in Validation" text.
                MessageBox.Show(getcultureText(rbManager.langfile, "DR", "sMsg10", "Error in Validation, Error: ") + ex.Message, getcultureText(rbManager.langfile, "DR", "sMsg11", "Error in Validation"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Reached only when no check returned false and nothing threw. In the remote case, the
            // FTP fields and intPort hold the values that were just validated.
            return true;
        }
    }
}
