/*
 * Handles the preferences form's events. Picking an encryption method sets the key length limit
 * and hint label. The ASCII and hex key boxes mirror each other, guarded by the bChangeASC and
 * bChangeHex flags, and each edit re-runs ValidateKey to decide whether Apply and the key-file
 * button are enabled. Key generation asks for confirmation until bGenMode is set, then builds a
 * random mixed-case key whose length depends on the method. Password boxes share the b_MSGBOX and
 * b_PWChanged flags to warn once, enable confirmation and compare the two entries. Other handlers
 * write settings to the registry through r_KEY, reload the culture INI file, forward work to the
 * main window and recolour buttons on hover.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using System.Linq;
using System.ServiceProcess;
using Microsoft.VisualBasic;
using System.Security.Cryptography;

namespace rClient
{
    public partial class frmpreferences : Form
    {
        #region frmpreferences
        #region Declaration

        /// <summary>
        /// Runs on every method change. It stores the method's name in both PrintFormInformation
        /// and Global, then maps the selected value to a key length. That length feeds both the
        /// hint label and txtEncryptAscii.MaxLength. Any exception, including one from conversion,
        /// is discarded.
        /// </summary>
        private void cmbencryptmethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var strCName = string.Empty;
                // GetEncryptionMethodNamew turns the numeric SelectedValue into a display name
                // through its out parameter. strCName starts empty so a failed lookup still leaves
                // a defined string.
                GetEncryptionMethodNamew(Convert.ToInt32(cmbencryptmethod.SelectedValue), out strCName);
                PrintFormInformation.EncryptionMethod = strCName;
                Global.strEncryptionMethodName = strCName;

                var mSel = Convert.ToInt32(cmbencryptmethod.SelectedValue.ToString()); 
                        // The label is cleared first, so a value with no case here (for example 1)
                        // leaves it blank and keeps the previous MaxLength.
                        lblKeyLengthMsg.Text = ""; 
                        string strMsg = "* ";   

                        switch (mSel)
                        {
                            case 0:  
                            case 2:
                                // Values 0 and 2 share the 8-character limit. The label text is "*
                                // " plus the two static message parts around the number; a null
                                // part concatenates as empty text.
                                lblKeyLengthMsg.Text = strMsg + lblEncKeyLengthMsg1 + " 8 " + lblEncKeyLengthMsg2;
                                txtEncryptAscii.MaxLength = 8;
                                break;
                            case 3:
                                // Example: value 3 gives "* " + lblEncKeyLengthMsg1 + " 24 " +
                                // lblEncKeyLengthMsg2, and the ASCII box accepts at most 24
                                // characters.
                                lblKeyLengthMsg.Text = strMsg + lblEncKeyLengthMsg1 + " 24 " + lblEncKeyLengthMsg2;
                                txtEncryptAscii.MaxLength = 24;
                                break;
                            case 4:
                                // Value 4 allows a range instead of a fixed length. The 56 cap
                                // matches the 1-to-56 check in btnGenerateKey_Click's Blowfish
                                // length prompt.
                                lblKeyLengthMsg.Text = strMsg + lblEncKeyLengthMsg1 + " 1 to 56 " + lblEncKeyLengthMsg2;
                                txtEncryptAscii.MaxLength = 56;
                                break;
                            case 5:
                                // Values 5, 6 and 7 use 16, 24 and 32 characters.
                                // btnGenerateKey_Click uses the same lengths when it builds a
                                // random key.
                                lblKeyLengthMsg.Text = strMsg + lblEncKeyLengthMsg1+" 16 " + lblEncKeyLengthMsg2;
                                txtEncryptAscii.MaxLength = 16;
                                break;
                            case 6:
                                lblKeyLengthMsg.Text = strMsg + lblEncKeyLengthMsg1 + " 24 " + lblEncKeyLengthMsg2;
                                txtEncryptAscii.MaxLength = 24;
                                break;
                            case 7:
                                lblKeyLengthMsg.Text = strMsg + lblEncKeyLengthMsg1 + " 32 " + lblEncKeyLengthMsg2;
                                txtEncryptAscii.MaxLength = 32;
                                break;
                        } 
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns a drop-down width wide enough for the longest item text in the combo's own font,
        /// plus room for a vertical scroll bar. For an empty list it returns just the scroll bar
        /// width.
        /// </summary>
        private int ComboBoxDropDownWidth(ComboBox myCombo)
        {
            int maxwidth = 0;
            int temp = 0;

            try
            {
                foreach (var obj in myCombo.Items)
                {
                    // GetItemText uses the combo's display member, so the width matches what is
                    // shown, not the bound value.
                    temp = TextRenderer.MeasureText(myCombo.GetItemText(obj), myCombo.Font).Width;
                    if (temp > maxwidth)
                    {
                        maxwidth = temp;
                    }
                }
            }
            catch (Exception) { }
            // Example: items measuring 40, 120 and 85 pixels with a 17-pixel scroll bar give 137.
            // If measuring throws, the widest width found so far is still used.
            return maxwidth + SystemInformation.VerticalScrollBarWidth;
        }
        /// <summary>
        /// Static, so every instance shares them. They are the localized text placed before and
        /// after the key length number in lblKeyLengthMsg.
        /// </summary>
        public static string lblEncKeyLengthMsg1; //Added for making msg label language dependenct
        public static string lblEncKeyLengthMsg2;
        /// <summary>
        /// Reloads the wildcard lists for the backup set whose value is now selected. A failure is
        /// only logged, and the old lists stay on screen.
        /// </summary>
        private void cmbBackupSet_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                LoadWildCards(Convert.ToInt32(cmbBackupSet.SelectedValue));
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(cmbBackupSet_SelectedIndexChanged()  )-Ex: " + ex.Message, 0, 0);
            }
        }

        private void rchtxtWildcardFolderExclusions_MouseHover(object sender, EventArgs e)
        {
            // Shows the full exclusion text as a tooltip, which helps when it is longer than the
            // box.
            Common.ShowToolTip(rchtxtWildcardFolderExclusions.Text, rchtxtWildcardFolderExclusions);
        }


        /// <summary>
        /// Keeps the hex box in step with the ASCII key. Setting txtencryptionHex.Text raises
        /// txtencryptionHex_TextChanged, so bChangeASC is raised around that write to stop the two
        /// handlers from calling each other.
        /// </summary>
        private void txtEncryptAscii_TextChanged(object sender, EventArgs e)
        {
            var strTemp = string.Empty;
            var strKey = string.Empty;
            try
            {
                // bChangeHex is true while txtencryptionHex_TextChanged is writing this box, so
                // that write is not mirrored back into the hex box.
                if (!bChangeHex)
                {
                    bChangeASC = true;
                    // Marks the key as edited for the other handlers that read b_PWChanged.
                    b_PWChanged = true;


                    strTemp = "";
                    strKey = txtEncryptAscii.Text;

                    txtencryptionHex.Text = RKey.String2Hex(strKey);
                    // ValidateKey(false) decides from the new key whether Apply can be pressed.
                    // The key-file button is given that state before both it and the generate
                    // button are switched on.
                    btnApply.Enabled = ValidateKey(false);
                    btncreatekeyfile.Enabled = btnApply.Enabled;
                    btncreatekeyfile.Enabled = true;
                    btnGenerateKey.Enabled = true;
                    // Cleared last, so that later edits typed into the hex box are mirrored into
                    // this box again.
                    bChangeASC = false;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(txtEncryptAscii_TextChanged()  )-Ex: " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Runs when the key box is entered. The first time a non-empty key is entered it asks
        /// before allowing a change. Once b_MSGBOX is set, later entries skip the question and show
        /// the key with certain characters stripped.
        /// </summary>
        private void txtEncryptAscii_Enter(object sender, EventArgs e)
        {

            // Resets the edit flag so only edits made after this entry count as changes.
            b_PWChanged = false;
            DialogResult ynAnswer;
            var strPlain = string.Empty;
            var strC = string.Empty;
            var strPswd = string.Empty;
            try
            {
                // Enter can fire without the box actually holding focus; the work is done only
                // when it does.
                if (txtEncryptAscii.Focused)
                {
                    // b_MSGBOX makes the warning appear once. txtConfirmPassword_Leave clears it
                    // again after a matching password confirmation.
                    if (!b_MSGBOX)
                    {
                        if (txtEncryptAscii.Text != string.Empty)
                        {
                            b_MSGBOX = true;

                            // Prompt text and caption come from the culture INI file, with the
                            // English strings as fallbacks.
                            ynAnswer = MessageBox.Show(
                                ini_File.IniReadValue("Preferences", "strMSG3",
                                    "You are about to change your encryption key!  Do you want to continue?"),
                                ini_File.IniReadValue("Preferences", "strMSG4", "Change Encryption Key"),
                                MessageBoxButtons.YesNo);
                            if (ynAnswer == DialogResult.Yes)
                            {

                                // The selected method value decides whether Apply and the key-file
                                // button stay usable straight away. svKey keeps the key text as it
                                // was before editing in both branches.
                                if (Convert.ToInt32(cmbencryptmethod.SelectedValue) == 1)
                                {
                                    btnApply.Enabled = true;
                                    btncreatekeyfile.Enabled = true;
                                    svKey = txtEncryptAscii.Text;
                                }
                                else
                                {
                                    btnApply.Enabled = false;
                                    btncreatekeyfile.Enabled = false;
                                    svKey = txtEncryptAscii.Text;
                                }

                                // Clears both key boxes and turns masking off, but only when
                                // Common.Switch(8, false) returns false. Emptying the ASCII box
                                // raises txtEncryptAscii_TextChanged, which mirrors the empty key
                                // and recomputes Apply from ValidateKey.
                                if (!Common.Switch(8, false))
                                {
                                    txtEncryptAscii.Text = string.Empty;
                                    txtEncryptAscii.PasswordChar =  (char)0;
                                    txtencryptionHex.Visible = true;
                                    txtencryptionHex.Text = string.Empty;
                                    txtEncryptAscii.PasswordChar =  (char)0;
                                }
                                // Selecting the remaining text lets the next keystroke replace the
                                // whole key.
                                txtEncryptAscii.SelectAll();
                            }
                            else
                                txttempfilepath.Focus();
                        }
                    }
                    else
                    {
                        if (txtEncryptAscii.Text != string.Empty)
                        {
                            // Copies the key one character at a time, leaving out each character
                            // equal to Common.Chr(219). Common.Mid is 1-based, which is why i runs
                            // from 1 to Length.
                            strPlain = txtEncryptAscii.Text;
                            for (int i = 1; i <= strPlain.Length; i++)
                            {

                                strC = Common.Mid(strPlain, i, 1);

                                if (strC != Common.Chr(219).ToString())
                                    strPswd += strC;
                            }

                            txtEncryptAscii.PasswordChar =  (char)0;
                            txtEncryptAscii.PasswordChar =  (char)0;
                            txtencryptionHex.PasswordChar =  (char)0;
                            // Shows the stripped key unmasked. Example: a key whose characters are
                            // a, b, Common.Chr(219), c becomes "abc". The assignment raises
                            // txtEncryptAscii_TextChanged as well.
                            txtEncryptAscii.Text = strPswd;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(txtEncryptAscii_Enter()  )-Ex: " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Generates a random key of the length the selected method needs and puts it in both key
        /// boxes. It asks for confirmation only while bGenMode is false. Once the user agrees,
        /// bGenMode stays true, so later clicks generate at once.
        /// </summary>
        private void btnGenerateKey_Click(object sender, EventArgs e)
        {
            var strName = string.Empty;
            var strPswd = string.Empty;
            var strHex = string.Empty;
            var strKlen = string.Empty;
            var nKlen = 0;
            var iKlen = 0L;
            try
            {
                // Uses the method's display text, as shown in the combo, so the prompt names the
                // method the user sees.
                strName = cmbencryptmethod.GetItemText(cmbencryptmethod.SelectedItem);

                if (!bGenMode)
                {
                    var ynAnswer =
                        MessageBox.Show(
                            ini_File.IniReadValue("Preferences", "strMSG5",
                                "You have requested to generate a key for") + Common.Chr(32) +
                            "\r\n\r\n" + strName + "\r\n\r\n" +
                            ini_File.IniReadValue("Preferences", "strMSG6",
                                "This will replace the current key. Do you wish to continue? (Y/N)"),
                            ini_File.IniReadValue("Preferences", "strMSG7", "Key Generation"),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (ynAnswer == DialogResult.Yes)
                        bGenMode = true;
                    else return;
                }
                 
                int SelectedValue = Convert.ToInt32(cmbencryptmethod.SelectedValue); 
                      
                if (bGenMode)
                {
                    // The lengths match the MaxLength values set in
                    // cmbencryptmethod_SelectedIndexChanged. A value with no case (for example 1)
                    // leaves strPswd empty, and both boxes are then cleared.
                    switch (SelectedValue)
                    {
                        case 0:
                        case 2:
                            {
                                strPswd = RandomPassword(8, eCaseType.ecaseMixedcase);
                                break;
                            }
                        case 3:
                            {
                                strPswd = RandomPassword(24, eCaseType.ecaseMixedcase);
                                break;
                            }
                        case 4:
                            {
                                    /* prompt for key length manually entered */
                                    /* Get length of Manal Key */
                                    if (nBlowfishLen == 0)
                                    {
                                        strKlen = Microsoft.VisualBasic.Interaction.InputBox(
                                            ini_File.IniReadValue("Preferences", "strMSG8",
                                                "Important! Enter the number of characters for BLOWFISH key generation (from 1 to 56 characters)") +
                                            Common.Chr(13) + Common.Chr(13) +
                                            ini_File.IniReadValue("Preferences", "strMSG9",
                                                "TIP! Our default is set to 16 characters, this would be a safe selection if you are unsure what to input."),
                                            ini_File.IniReadValue("Preferences", "strMSG10", "Enter Key Length"), "16",
                                            -1, -1);
                                        // InputBox returns an empty string when cancelled, and
                                        // that ends the click without generating a key.
                                        if (!string.IsNullOrEmpty(strKlen))
                                        {
                                            if (int.TryParse(strKlen, out nKlen))
                                            {
                                                iKlen = nKlen;
                                                // Numbers outside 1 to 56 are rejected with a
                                                // message. nBlowfishLen stays 0 in that case, so the
                                                // next click asks again.
                                                if (iKlen < 1 || iKlen > 56)
                                                {
                                                    MessageBox.Show(
                                                        ini_File.IniReadValue("Preferences", "strMSG11",
                                                            "Blowfish Key must be between 1 and 56 characters in length"),
                                                        ini_File.IniReadValue("Preferences", "strMSG12",
                                                            "Invalid Key Length"), MessageBoxButtons.OK,
                                                        MessageBoxIcon.Asterisk);
                                                    return;
                                                }
                                                nBlowfishLen = (int) iKlen;
                                            }
                                            else
                                            {
                                                // Text that is not a whole number, such as "16a",
                                                // ends here with the key left unchanged.
                                                MessageBox.Show(
                                                    ini_File.IniReadValue("Preferences", "strMSG13",
                                                        "Key Length must be a numeric value"),
                                                    ini_File.IniReadValue("Preferences", "strMSG14", "Error in Key Length"),
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            return;
                                        }
                                    }


                                iKlen = nBlowfishLen;
                                // Example: answering "20" stores 20 and produces a 20-character
                                // mixed-case key. The byte cast is lossless because the length is
                                // held to 1 to 56.
                                strPswd = RandomPassword((byte)iKlen, eCaseType.ecaseMixedcase);

                                break;
                            }
                        case 5:
                            {
                                strPswd = RandomPassword(16, eCaseType.ecaseMixedcase);
                                break;
                            }
                        case 6:
                            {
                                strPswd = RandomPassword(24, eCaseType.ecaseMixedcase);
                                break;
                            }
                        case 7:
                            {
                                strPswd = RandomPassword(32, eCaseType.ecaseMixedcase);
                                break;
                            }
                    }

                    // The hex form is built with Reg_String2Hex, not the String2Hex used when the
                    // user types in the ASCII box.
                    strHex = RKey.Reg_String2Hex(strPswd);
                   
                    txtEncryptAscii.PasswordChar =  (char)0;
                    // Setting the ASCII text can raise txtEncryptAscii_TextChanged, which rewrites
                    // the hex box and re-runs ValidateKey before the hex value below is assigned.
                    txtEncryptAscii.Text = strPswd;
                    lblEncryptionKeyHex.Visible = true;
                    txtencryptionHex.PasswordChar =  (char)0;
                    txtencryptionHex.Visible = true;
                    // This hex assignment can raise txtencryptionHex_TextChanged, which converts
                    // the hex back into the ASCII box and sets Apply, key-file and generate
                    // buttons from ValidateKey.
                    txtencryptionHex.Text = strHex;

                }

                
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(btnGenerateKey_Click()  )-Ex: " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Passes the current ASCII key to CreateEscrow along with 3. It then builds a new ini_File
        /// for the current culture, so later prompts read the right language file.
        /// </summary>
        private void btncreatekeyfile_Click(object sender, EventArgs e)
        {
            try
            {
                CreateEscrow(txtEncryptAscii.Text, 3);
                
                {    //Recreate ini_file for the culture updated
                    // The path is ClientDB, then "Culture", then the culture name with ".ini"
                    // appended, joined through Common.AppendBS.
                    ini_File = new INIFile(Common.AppendBS(Global.ClientDB) +
                                           Common.AppendBS("Culture") + Global.strCulture + ".ini");
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(btncreatekeyfile_Click()  )-Ex: " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Index 0 hides the manual size entry and clears its text, so no old limit remains. Index
        /// 1 shows the entry and resets its unit combo to the first unit. Any other index changes
        /// nothing.
        /// </summary>
        private void cmbMaxFileSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (cmbMaxFileSize.SelectedIndex == 0)
                {

                    txtManualFileSizeLimitSelection.Visible = false;
                    txtManualFileSizeLimitSelection.Text = string.Empty;
                    cmbManualFileSizeLimitSelection.Visible = false;
                }
                else if (cmbMaxFileSize.SelectedIndex == 1)
                {

                    cmbManualFileSizeLimitSelection.SelectedIndex = 0;
                    txtManualFileSizeLimitSelection.Visible = true;
                    cmbManualFileSizeLimitSelection.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(cmbMaxFileSize_SelectedIndexChanged()  )-Ex: " + ex.Message, 0, 0);
            }
        }

        private void btncreatesupportpack_Click(object sender, EventArgs e)
        {
            // the support pack is what the main window's Send Diagnostics collects and sends
            (Application.OpenForms.OfType<frmRbclient>().FirstOrDefault() ?? frmRBclient).mnuSendDiagnostics.PerformClick();
        }

        /// <summary>
        /// Cancels the dialog by clearing Global.mLockUserLevel, bringing the main window forward
        /// and closing this form. The main window is looked up by the name "frmRbclient" each time
        /// it is needed.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Global.mLockUserLevel = "";
            Application.OpenForms["frmRbclient"].BringToFront();
            Application.OpenForms["frmRbclient"].Show();
            // Lets the main window process pending messages, such as repainting, before this form
            // closes.
            Application.DoEvents();
            try
            {
                Close();
                // Exceptions from closing or disposing are ignored, so the main window's state is
                // still restored on the next line.
                Dispose(true);
            }
            catch (Exception)
            {
            }
            Application.OpenForms["frmRbclient"].WindowState = FormWindowState.Normal;
        }

        private void btnEdit_MouseEnter(object sender, EventArgs e)
        {
            // On hover the button is drawn with inverted colours; MouseLeave puts the normal
            // colours back.
            btnEdit.BackColor = colors.BACK_COLOR_RGB;
            btnEdit.Font = colors.FONT_LABEL;
            btnEdit.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnEdit_MouseLeave(object sender, EventArgs e)
        {
            btnEdit.BackColor = colors.BACK_COLOR_WHITE;
            btnEdit.ForeColor = colors.FORE_COLOR_RGB;
            btnEdit.Font = colors.FONT_LABEL;
        }

        /// <summary>
        /// Switches the backup engine setting NBProcess in the registry. It does nothing while
        /// bLoading is set, so filling the form does not write the setting. Unchecking asks first,
        /// and answering No re-checks the box.
        /// </summary>
        private void chkSwitchBackupEngine_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (chkSwitchBackupEngine.Checked)
                        r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "NBProcess", "True");
                    else
                    {
                        var strmsg = ini_File.IniReadValue("Preferences", "strMSG59",
                            "The client will now use old backup engine,would you like to continue?");
                        var dialogueResult = MessageBox.Show(strmsg, Global.ProductName,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                        if(dialogueResult == DialogResult.Yes)
                            r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "NBProcess", "False");
                        else if (dialogueResult == DialogResult.No)
                        {
                            // Re-checking raises this handler again, and that pass also writes
                            // "True", so the value ends up written twice.
                            chkSwitchBackupEngine.Checked = true;
                            r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "NBProcess", "True");
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Parses the selected item text as an integer and stores it in Global.BitMaxMemoryUsage.
        /// Example: "512" stores 512, while non-numeric text fails TryParse and stores 0.
        /// </summary>
        private void cmbMaxMemoryUsage_SelectedIndexChanged(object sender, EventArgs e)
        {
            var value = 0;
            int.TryParse(cmbMaxMemoryUsage.SelectedItem.ToString(), out value);
            Global.BitMaxMemoryUsage = value;
        }

        /// <summary>
        /// Mirror of txtEncryptAscii_TextChanged for the hex box. bChangeHex is raised while the
        /// ASCII box is written, so the ASCII handler does not write back here. Here the generate
        /// button also follows ValidateKey.
        /// </summary>
        private void txtencryptionHex_TextChanged(object sender, EventArgs e)
        {
            var strHex = string.Empty;
            var result = string.Empty;
            // Skipped while txtEncryptAscii_TextChanged is filling this box.
            if (!bChangeASC)
            {
                strHex = txtencryptionHex.Text;
                b_PWChanged = true;


                bChangeHex = true;
                result = string.Empty;
                txtEncryptAscii.Text = RKey.Hex2String(strHex);
                btnApply.Enabled = ValidateKey(false);
                btncreatekeyfile.Enabled = btnApply.Enabled;
                btnGenerateKey.Enabled = btnApply.Enabled;
                bChangeHex = false;
            }
        }

        /// <summary>
        /// Turns a hex string into bytes, two digits per byte, after removing dashes. Because hex
        /// is passed by ref, the caller's string loses its dashes too.
        /// </summary>
        public static byte[] FromHex(ref string hex)
        {
            hex = hex.Replace("-", "");
            // Example: "0A-FF" becomes "0AFF", length 4, giving 2 bytes {0x0A, 0xFF}. With an odd
            // length the integer division drops the last digit.
            var raw = new byte[hex.Length/2];
            for (int i = 0; i < raw.Length; i++)
            {
                // Convert.ToByte with base 16 accepts either letter case and throws
                // FormatException on any non-hex digit.
                raw[i] = System.Convert.ToByte(hex.Substring(i*2, 2), 16);
            }
            return raw;
        }

        #endregion
        private void txttempfilepath_TextChanged(object sender, EventArgs e)
        {
            try
            {
                
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(txttempfilepath_TextChanged()  )-Ex: " + ex.Message, 0, 0);
            }
            finally
            {
                
            }
        }

        private void txtencryptionHex_Enter(object sender, EventArgs e)
        {
            // Selecting the whole hex key on entry lets a new value be typed over it.
            if (txtencryptionHex.Focused) txtencryptionHex.SelectAll();
        }

        private void txtencryptionHex_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void cmbprocessingpriorty_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Saves the chosen culture to the registry. While bLoading is set, Global.strCulture is
        /// not taken from the combo, but the current value is still written.
        /// </summary>
        private void cmbculture_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    Global.strCulture = cmbculture.SelectedItem.ToString();
                }

                //Write the registry value for the selected Culture.
                r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "Culture", Global.strCulture);

                // When Global.bChanged is false, the INI file for the new culture is loaded and
                // the restart notice is read from it, so the notice already appears in the chosen
                // language. Example: picking "de-DE" reads the notice from Culture\de-DE.ini under
                // ClientDB.
                if (!Global.bChanged)
                {
                    ini_File = new INIFile(Common.AppendBS(Global.ClientDB) +
                                           Common.AppendBS("Culture") + Global.strCulture + ".ini");
                    MessageBox.Show(ini_File.IniReadValue("Preferences", "MsgRestart",
                            "Restart the client for changes to take into effect."),
                        ini_File.IniReadValue("Preferences", "MsgHeader", "Preferences"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(cmbculture_SelectedIndexChanged()  )-Ex: " + ex.Message, 0, 0);
            }
            finally
            {
                
            }
        }

        private void txtStoreNameChars_Validating(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Warns the first time the password box gains focus while it holds a password. It uses the
        /// same b_MSGBOX flag as the key box. Only a Yes answer selects the text; No leaves it as
        /// it is.
        /// </summary>
        private void txtPassword_GotFocus(object sender, EventArgs e)
        {
            try
            {
                
                // Reset on each focus so only typing after this point counts as a password change.
                b_PWChanged = false;

                if (!b_MSGBOX)
                {
                    if (!string.IsNullOrEmpty(txtPassword.Text))
                    {
                        b_MSGBOX = true;
                        const string strMsg = "You are about to change your logon password!  Do you want to continue?";

                        switch (MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG17", strMsg),
                            ini_File.IniReadValue("Preferences", "strMSG18", "Change Logon Password"),
                            MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk))
                        {
                            case DialogResult.Abort:
                                break;
                            case DialogResult.Cancel:
                                break;
                            case DialogResult.Ignore:
                                break;
                            case DialogResult.No:
                                break;
                            case DialogResult.None:
                                break;
                            case DialogResult.OK:
                                break;
                            case DialogResult.Retry:
                                break;
                            case DialogResult.Yes:
                                txtPassword.SelectAll();
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in txtPassword_GotFocus(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
              
            }
        }

        private void txtPassword_LostFocus(object sender, EventArgs e)
        {
            try
            {
                
                
                // A password edited while in this box enables the confirmation box and moves focus
                // to it with its text selected.
                if (b_PWChanged)
                {
                    txtConfirmPassword.Enabled = true;
                    txtConfirmPassword.Focus();
                    txtConfirmPassword.SelectAll();
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in txtPassword_LostFocus(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
               
            }
        }

        private void txtEncryptAscii_LostFocus(object sender, EventArgs e)
        {
            try
            {
                // Leaving the key box empty re-enables key generation so a new key can be made.
                if (string.IsNullOrEmpty(txtEncryptAscii.Text))
                    btnGenerateKey.Enabled = true;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in txtPassword_LostFocus(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Checks the confirmation against the password when the confirmation box is left. No check
        /// runs when ActiveControl is btnCancel. A match clears b_PWChanged and b_MSGBOX and
        /// disables the box; a mismatch or blank confirmation shows a message and returns focus.
        /// </summary>
        private void txtConfirmPassword_Leave(object sender, EventArgs e)
        {
            var iRet = 0;
            try
            {
                if (ActiveControl != btnCancel)
                {
                    // Emptiness is tested on trimmed text, but the match below compares untrimmed
                    // text. So "   " counts as blank, while "abc " and "abc" do not match.
                    if (!string.IsNullOrEmpty(txtPassword.Text.Trim()))
                    {
                        if (!string.IsNullOrEmpty(txtConfirmPassword.Text.Trim()))
                        {
                            if (txtPassword.Text == txtConfirmPassword.Text)
                            {
                                b_PWChanged = false;
                                txtConfirmPassword.Enabled = false;
                                // Clearing b_MSGBOX means the next focus on a non-empty password
                                // or key box shows its warning again.
                                b_MSGBOX = false;
                            }
                            else
                            {
                                if (MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG63",
                                        "The confirmation password does not match the password. Please try again?"),
                                    ini_File.IniReadValue("Preferences", "strMSG20", "Verify Password"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation) == DialogResult.OK)
                                {
                                    iRet = 1;
                                    // Setting ActiveControl back to the confirmation box with its
                                    // text selected lets the user retype it at once.
                                    ActiveControl = txtConfirmPassword;
                                    txtConfirmPassword.SelectAll();
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(
                                ini_File.IniReadValue("Preferences", "strMSG68",
                                    "The Confirmation Password cannot be blank. Please enter a valid Confirmation Password."),
                                ini_File.IniReadValue("Preferences", "strMSG20", "Verify Password"),
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            // A blank confirmation also takes focus back, so the box cannot be
                            // left empty except toward Cancel.
                            txtConfirmPassword.Focus();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in txtConfirmPassword_LostFocus(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
               
            }
        }

       
        private void txtDrateRelFolderLimit_Validating(object sender, CancelEventArgs e)
        {
        }
        /// <summary>
        /// MOUSE ENTER/LEAVE EVENT TO CHANGE APPEARANCES
        /// </summary>
        #region RBComponents_EnterLeave
        private void btncreatekeyfile_MouseEnter(object sender, EventArgs e)
        {
            btncreatekeyfile.BackColor = colors.BACK_COLOR_RGB;
            btncreatekeyfile.Font = colors.FONT_LABEL;
            btncreatekeyfile.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btncreatekeyfile_MouseLeave(object sender, EventArgs e)
        {
            btncreatekeyfile.BackColor = colors.BACK_COLOR_WHITE;
            btncreatekeyfile.ForeColor = colors.FORE_COLOR_RGB;
            btncreatekeyfile.Font = colors.FONT_LABEL;
        }

        private void btncreatesupportpack_MouseEnter(object sender, EventArgs e)
        {
            btncreatesupportpack.BackColor = colors.BACK_COLOR_RGB;
            btncreatesupportpack.Font = colors.FONT_LABEL;
            btncreatesupportpack.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btncreatesupportpack_MouseLeave(object sender, EventArgs e)
        {
            btncreatesupportpack.BackColor = colors.BACK_COLOR_WHITE;
            btncreatesupportpack.ForeColor = colors.FORE_COLOR_RGB;
            btncreatesupportpack.Font = colors.FONT_LABEL;
        }

        private void btnGenerateKey_MouseEnter(object sender, EventArgs e)
        {
            btnGenerateKey.BackColor = colors.BACK_COLOR_RGB;
            btnGenerateKey.Font = colors.FONT_LABEL;
            btnGenerateKey.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnGenerateKey_MouseLeave(object sender, EventArgs e)
        {
            btnGenerateKey.BackColor = colors.BACK_COLOR_WHITE;
            btnGenerateKey.ForeColor = colors.FORE_COLOR_RGB;
            btnGenerateKey.Font = colors.FONT_LABEL;
        }

        private void btnTempBrowse_MouseEnter(object sender, EventArgs e)
        {
            btnTempBrowse.BackColor = colors.BACK_COLOR_RGB;
            btnTempBrowse.Font = colors.FONT_LABEL;
            btnTempBrowse.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnTempBrowse_MouseLeave(object sender, EventArgs e)
        {
            btnTempBrowse.BackColor = colors.BACK_COLOR_WHITE;
            btnTempBrowse.ForeColor = colors.FORE_COLOR_RGB;
            btnTempBrowse.Font = colors.FONT_LABEL;
        }
        private void btnDrateRelBrowse_MouseEnter(object sender, EventArgs e)
        {
            btnDrateRelBrowse.BackColor = colors.BACK_COLOR_RGB;
            btnDrateRelBrowse.Font = colors.FONT_LABEL;
            btnDrateRelBrowse.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnDrateRelBrowse_MouseLeave(object sender, EventArgs e)
        {
            btnDrateRelBrowse.BackColor = colors.BACK_COLOR_WHITE;
            btnDrateRelBrowse.ForeColor = colors.FORE_COLOR_RGB;
            btnDrateRelBrowse.Font = colors.FONT_LABEL;
        }
        private void btnApply_MouseEnter(object sender, EventArgs e)
        {
            btnApply.BackColor = colors.BACK_COLOR_RGB;
            btnApply.Font = colors.FONT_LABEL;
            btnApply.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnApply_MouseLeave(object sender, EventArgs e)
        {
            btnApply.BackColor = colors.BACK_COLOR_WHITE;
            btnApply.ForeColor = colors.FORE_COLOR_RGB;
            btnApply.Font = colors.FONT_LABEL;
        }
        private void btnCancel_MouseEnter(object sender, EventArgs e)
        {
            btnCancel.BackColor = colors.BACK_COLOR_RGB;
            btnCancel.Font = colors.FONT_LABEL;
            btnCancel.ForeColor = colors.FORE_COLOR_WHITE;
        }

        private void btnCancel_MouseLeave(object sender, EventArgs e)
        {
            btnCancel.BackColor = colors.BACK_COLOR_WHITE;
            btnCancel.ForeColor = colors.FORE_COLOR_RGB;
            btnCancel.Font = colors.FONT_LABEL;
        }
     
        #endregion
    
        #endregion

        private void txtLogin_TextChanged(object sender, EventArgs e)
        {
            // Editing the login name also sets b_PWChanged, so leaving the password box afterwards
            // enables the confirmation box.
            b_PWChanged = true;
        }

        private void chkExchangeFolderLevelBackup_Click(object sender, EventArgs e)
        {
            // Set before the checkbox is read, even if the registry write below fails.
            Global.EIncludeFromPef = true;

            try
            {
                // Each state updates Global.EInclude, saves it as text in the Exchange server
                // registry key, and then refreshes the main window's view through
                // ToolStripbtnRefresh_Click.
                if (chkExchangeFolderLevelBackup.Checked == true)
                {
                    Global.EInclude = true;
                    r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "EInclude", "True");
                    frmRBclient.ToolStripbtnRefresh_Click(sender, e);
                }
                else
                {
                    Global.EInclude = false;
                    r_KEY.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "EInclude", "False");
                    frmRBclient.ToolStripbtnRefresh_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(chkExchangeFolderLevelBackup_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// After a password edit, and when not loading, this enables the confirmation box and its
        /// label. It clears b_PWChanged, which txtPassword_LostFocus also reads.
        /// </summary>
        private void txtPassword_Leave(object sender, EventArgs e)
        {
            try
            {
                if (!bLoading)
                {
                    if (b_PWChanged)
                    {
                        txtConfirmPassword.Enabled = true;
                        lblConfirmPassword.Enabled = true;
                        b_PWChanged = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public void SetPropertiesForStylesTabSwitches()
        {
            // Both toggle switches use the same PlainAndSimpel style so they look alike.
            togggleswitchcpu.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
            toogleswitchmem.Style = JCS.ToggleSwitch.ToggleSwitchStyle.PlainAndSimpel;
        }

    }


}
