/*
 * Checks the preferences form before its values are accepted: required connection fields, numeric
 * backup limits, the encryption key length for the chosen method, and three folder paths. Checks
 * run in a fixed order and stop at the first failure. For most field checks a failure shows a
 * warning, switches the form to the panel holding the bad field, focuses it and returns false.
 * When the temp, DrateRel reference or full image backup temp path differs from the stored
 * Preferences value, the method creates the new folder and calls path-change helpers; for the two
 * DrateRel folders it also runs frmCopyFolders through shared Global fields to move existing
 * files. Any exception escaping these steps is logged and makes the result false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO; 

namespace rClient
{
  public partial class frmpreferences: System.Windows.Forms.Form
  {

    /// <summary>
    /// Returns true only when every check below passes without an exception. On the first failing
    /// check it returns false at once, so later checks and any folder moves after it do not run.
    /// Some text boxes that fail a blank, parse or range check are reset to a fallback value before
    /// returning, so the form can show a changed value after a false result.
    /// </summary>
    private bool ValidateEntries()
    {
      // Stays false until the last statement of the try block, so every early return and every
      // caught exception yields false.
      bool returnval = false;
      int nNum = 0;
      string strmsg = string.Empty;
      // The shared move-failure counter is zeroed before anything else, even when validation fails
      // early.
      Global.FileMoveExceptionCount = 0;
      // One variable serves both copy dialogs; each dialog is created, shown modally and disposed
      // in turn.
      frmCopyFolders frm;
      int i = 0;
      // Expected key length in characters for the chosen encryption method; stays 0 if the
      // selected value matches no case in the switch, so any non-empty key then fails the length
      // test.
      int intSize = 0;
      string strCurrentChar = string.Empty;
      string strTemp = string.Empty;
      string strNewEncKey = string.Empty;
      // Both move flags start true, so the catch block shows a manual-move warning only for a move
      // that this call already marked as failed.
      bool fileSuccessfullyMoved = true;
      bool fileSuccessfullyMovedEBBPath = true;

      try
      {

          // Connection checks run first, in the order login, override password, password, confirm
          // password, server URL, account group, command port, bandwidth. Each tests only that the
          // trimmed text is non-empty; nothing here compares the two passwords or parses the port
          // or bandwidth.
          if (string.IsNullOrEmpty(this.txtLogin.Text.Trim()))
          {
              // Message text and caption come from ini_File.IniReadValue with section Preferences
              // and a key, with the English text passed as the third argument.
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG62", "The Login Name cannot be blank. Please enter a valid Login Name."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              // Every connection failure block repeats the same steps: enable the connection
              // layout, give the connection strip item the alternate color and the others the
              // normal one, show only pnlconnection, then focus the blank box. A new connection
              // check needs this whole block to leave the form in the same state.
              tbllayoupanelconnection.Enabled = true;
              tstripConnection.BackColor = colors.BACK_COLOR_PREF_ALT_RGB;
              tstripAdvncedOption.BackColor = colors.BACK_COLOR_PREF_RGB;
              tstripBackup.BackColor = colors.BACK_COLOR_PREF_RGB;
              tstripClientLocks.BackColor = colors.BACK_COLOR_PREF_RGB;
              tstripBackupExclusion.BackColor = colors.BACK_COLOR_PREF_RGB;
              // lblTemp gets the same color for both back and fore color.
              lblTemp.BackColor = colors.BACK_COLOR_PREF_RGB;
              lblTemp.ForeColor = colors.BACK_COLOR_PREF_RGB;
              pnlconnection.Visible = true;
              pnladvancedoptions.Visible = false;
              pnlclientLocks.Visible = false;
              pnlbackupExclusions.Visible = false;
              pnlbackupsettings.Visible = false;                       
              this.txtLogin.Focus();
              return false;
          }
          
          if (string.IsNullOrEmpty(this.txtoverridepassword.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG66", "The Override Password cannot be blank. Please enter a valid Override Password."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              tbllayoupanelconnection.Enabled = true;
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
              this.txtoverridepassword.Focus();
              return false;
          }

          if (string.IsNullOrEmpty(this.txtPassword.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG67", "The Login Password cannot be blank. Please enter a valid Login Password."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              tbllayoupanelconnection.Enabled = true;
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
              this.txtPassword.Focus();
              return false;
          }

          if (string.IsNullOrEmpty(this.txtConfirmPassword.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG68", "The Confirmation Password cannot be blank. Please enter a valid Confirmation Password."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              tbllayoupanelconnection.Enabled = true;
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
              this.txtConfirmPassword.Focus();
              return false;
          }

          if (string.IsNullOrEmpty(this.txtBackupServerURL.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG24", "You do not have a valid Backup Server URL.  Contact your service provider for assistance."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              tbllayoupanelconnection.Enabled = true;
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
              this.txtBackupServerURL.Focus();
              return false;
          }

          if (string.IsNullOrEmpty(this.txtAccountGroup.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG69", "The Account Group cannot be blank. Please enter a valid Account Group."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              tbllayoupanelconnection.Enabled = true;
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
              this.txtAccountGroup.Focus();
              return false;
          }          

          if (string.IsNullOrEmpty(this.txtCommandPort.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG64", "The Command port value cannot be blank. Please enter a valid port number."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              tbllayoupanelconnection.Enabled = true;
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
              this.txtCommandPort.Focus();
              return false;
          }

          if (string.IsNullOrEmpty(this.txtBandWidth.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG65", "The Bandwidth value cannot be blank. Please enter a valid Bandwidth number."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              tbllayoupanelconnection.Enabled = true;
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
              this.txtBandWidth.Focus();
              return false;
          }



          // Index 1 of cmbMaxFileSize requires a manually entered size; other indexes skip this
          // check. Only blankness is tested here, not whether the text is numeric.
          if (this.cmbMaxFileSize.SelectedIndex == 1)
          {
              if (string.IsNullOrEmpty(this.txtManualFileSizeLimitSelection.Text.Trim()))
              {
                  MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG70", "The Max File Size Limit value cannot be blank. Please enter a valid number."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                  // Backup-panel failures follow the connection pattern but highlight tstripBackup
                  // and show pnlbackupsettings; they do not touch tbllayoupanelconnection.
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
                  this.txtManualFileSizeLimitSelection.Focus();
                  return false;
              }
          }
          // A blank store-name count is replaced with "0" before returning false, so the next
          // attempt starts from a value inside the range.
          if (string.IsNullOrEmpty(this.txtStoreNameChars.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG70", "The Store Name Character value cannot be blank. Value should be Numeric and within the range.") + " (0-55)", ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              this.txtStoreNameChars.Text = "0";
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
              this.txtStoreNameChars.Focus();
              return false;
          }


          nNum = 0;
          // The range suffix is appended outside the ini text, so a translated message still shows
          // (0-55); the same strmsg serves both the parse and the range failure.
          strmsg = ini_File.IniReadValue("Preferences", "strMSG72", "The Store Name Character value should be Numeric and within the range.") + " (0-55)";
          // int.TryParse rejects decimals such as "3.5" and plain text, and the box is reset to
          // "0". nNum is not used afterwards; the range test below converts the text again.
          if (!int.TryParse(this.txtStoreNameChars.Text, out nNum))
          {
              MessageBox.Show(strmsg, ini_File.IniReadValue("Preferences", "strMSG16", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              this.txtStoreNameChars.Text = "0";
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
              this.txtStoreNameChars.Focus();
              return false;
          }

          // The range is inclusive: 0 and 55 pass, -1 and 56 fail. Example: "60" parses as an int,
          // 60 > 55, so the box becomes "0" and false is returned.
          if (Convert.ToDouble(txtStoreNameChars.Text) < 0 || Convert.ToDouble(txtStoreNameChars.Text) > 55)
          {
              MessageBox.Show(strmsg, ini_File.IniReadValue("Preferences", "strMSG16", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              this.txtStoreNameChars.Text = "0";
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
              this.txtStoreNameChars.Focus();
              return false;
          }

          // The DrateRel folder limit goes through the same blank, parse and range sequence, with
          // an inclusive range of 100 to 10000.
          if (string.IsNullOrEmpty(this.txtDrateRelFolderLimit.Text.Trim()))
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG71", "The DrateRel Folder Limit cannot be blank. Value should be Numeric and within the range.") + " (100-10000)", ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              // Blank and non-numeric values are reset to "500", while an out-of-range number is
              // reset to "5000" further down.
              this.txtDrateRelFolderLimit.Text = "500";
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
              this.txtDrateRelFolderLimit.Focus();
              return false;
          }

          strmsg = ini_File.IniReadValue("Preferences", "strMSG73", "The DrateRel Folder Limit value should be Numeric and within the range.") + " (100-10000)";
          nNum = 0;
          if (!int.TryParse(this.txtDrateRelFolderLimit.Text, out nNum))
          {
              MessageBox.Show(strmsg, ini_File.IniReadValue("Preferences", "strMSG16", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              this.txtDrateRelFolderLimit.Text = "500";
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
              this.txtDrateRelFolderLimit.Focus();
              return false;
          }

          // Example: "50" parses but is under 100, so the box is set to "5000" and false is
          // returned; "10000" passes.
          if (Convert.ToDouble(this.txtDrateRelFolderLimit.Text) < 100 || Convert.ToDouble(this.txtDrateRelFolderLimit.Text) > 10000)
          {
              MessageBox.Show(strmsg, ini_File.IniReadValue("Preferences", "strMSG16", "Validation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              this.txtDrateRelFolderLimit.Text = "5000";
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
              this.txtDrateRelFolderLimit.Focus();
              return false;
          }

          // An empty key is accepted here only when the method value is 1, which the switch below
          // maps to size 0. Convert.ToInt32 turns a null SelectedValue into 0, so with no
          // selection the method is treated as 0.
          if (string.IsNullOrEmpty(this.txtEncryptAscii.Text) && Convert.ToInt32(this.cmbencryptmethod.SelectedValue) != 1)
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG25", "You must Enter a valid character encryption key, depending on the method you select."), ini_File.IniReadValue("Preferences", "strMSG23", "Preferences"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              this.txtEncryptAscii.Focus();
              return false;
          }

          // Maps the method value to the required key length in characters: 0 and 2 need 8, 3 and
          // 6 need 24, 5 needs 16, 7 needs 32, 4 starts at 56 as an upper limit, and 1 needs 0.
          switch (Convert.ToInt32(cmbencryptmethod.SelectedValue))
          {
              case 0:
                  intSize = 8;
                  break;
              case 2:
                  intSize = 8;
                  break;
              case 3:
                  intSize = 24;
                  break;
              case 6:
                  intSize = 24;
                  break;
              case 4:
                  intSize = 56;
                  break;
              case 5:
                  intSize = 16;
                  break;
              case 7:
                  intSize = 32;
                  break;
              case 1:
                  intSize = 0;
                  break;
          }

          // Only method 4 gets a variable length. When its key is 1 to 56 characters long and
          // contains Common.Chr(219), which is the character the padding step below appends, the
          // key is rebuilt by the loop that skips that character. intSize is then set to the key's
          // length, so the exact-length test that follows passes.
          if (intSize > 0)
          {
              if (Convert.ToInt32(cmbencryptmethod.SelectedValue) == 4)  //blow fish
              {
                  if (txtEncryptAscii.Text.Length >= 1 && txtEncryptAscii.Text.Length <= 56)
                  {
                      if (Common.Instr(txtEncryptAscii.Text, Common.Chr(219).ToString(), 1) > 0)
                      {
                          // The new key is built one character at a time with Common.Mid and
                          // written back into the text box once the loop ends.
                          for (i = 1; i < txtEncryptAscii.Text.Length; i++)
                          {
                              strCurrentChar = Common.Mid(txtEncryptAscii.Text, i, 1);
                              if (strCurrentChar != Common.Chr(219).ToString())
                                  strNewEncKey += strCurrentChar;
                          }
                          txtEncryptAscii.Text = strNewEncKey;
                      }
                      // Example: method 4 with key "secret" gives intSize 6, so the key is
                      // accepted as it is; a 60-character key keeps intSize at 56 and fails below.
                      intSize = txtEncryptAscii.Text.Length;
                  }
              }
          }
          // For fixed-size methods, a key longer than intSize is refused and a shorter key is
          // padded up to intSize.
          if (!(txtEncryptAscii.Text.Length == intSize))
          {
              if (txtEncryptAscii.Text.Length > intSize)
              {
                  txtEncryptAscii.Focus();
                  // The message names the required size and cmbencryptmethod.SelectedText, joined
                  // with Common.Chr(32) separators; a size of 56 gets the Blowfish variable-length
                  // message instead.
                  if (intSize != 56)
                      MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG26", "You must Enter a valid") + Common.Chr(32) + intSize + Common.Chr(32) + ini_File.IniReadValue("Preferences", "strMSG27", "character encryption key for the") + Common.Chr(32) + cmbencryptmethod.SelectedText + ini_File.IniReadValue("Preferences", "strMSG28", "encryption method.") + ".");
                  else
                      MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG29", "You must Enter a Blowfish encryption key (Variable length 1 to 56 characters)"));
                  return false;
              }
              else
              {
                  // Padding example: method 5 needs 16, so "abc" gets 13 Common.Chr(219)
                  // characters appended, and the padded key is written back into the box.
                  if (intSize != 56)
                  {
                      strTemp = txtEncryptAscii.Text;
                      while (!(strTemp.Length == intSize))
                          strTemp += Common.Chr(219).ToString();
                      txtEncryptAscii.Text = strTemp;
                      // After padding, both key boxes mask their text with '*'.
                      txtEncryptAscii.PasswordChar = '*';
                      txtencryptionHex.PasswordChar = '*';
                  }
                  else
                      MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG29", "You must Enter a Blowfish encryption key (Variable length 1 to 56 characters)"));

              }
          }

          // The temp path must be non-empty. A missing folder is created here, so validation
          // changes the disk even if a later check fails.
          if (!string.IsNullOrEmpty(txttempfilepath.Text))
          {
              try
              {
                  if (!Directory.Exists(txttempfilepath.Text))
                      Directory.CreateDirectory(txttempfilepath.Text);

                  // Both sides pass through Common.AppendBS before the comparison, so they are
                  // compared in the same form; only a difference sets b_temppathChanged.
                  if (Common.AppendBS(txttempfilepath.Text) != Common.AppendBS(Preferences.TempPath))
                  {
                      b_temppathChanged = true;
                  }

              }
              catch (Exception)
              {
                  MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG30", "You must Enter a valid temporary file path"));
                  txttempfilepath.Focus();
                  return false;
              }
          }
          else
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG30", "You must Enter a valid temporary file path"));
              txttempfilepath.Focus();
              return false;
          }

          // b_temppathChanged is a form field. It is cleared once the four path-change helpers
          // have run, so a later call does not repeat them unless the path differs again.
          if (b_temppathChanged)
          {
              if (!Directory.Exists(txttempfilepath.Text))
                  Directory.CreateDirectory(txttempfilepath.Text);
              // Each helper receives the new path first and the old Preferences.TempPath second,
              // both passed through Common.AppendBS. The three Change_TempPath helpers get an
              // empty label here, while the full image backup path passes "Full Image Backup". No
              // folder copy dialog is shown for the temp path.
              ChangePluginPath(Common.AppendBS(txttempfilepath.Text), Common.AppendBS(Preferences.TempPath));
              Change_TempPath_Catalog(Common.AppendBS(txttempfilepath.Text), Common.AppendBS(Preferences.TempPath), "");
              Change_TempPath_RSplit(Common.AppendBS(txttempfilepath.Text), Common.AppendBS(Preferences.TempPath), "");
              Change_TempPath_BBCatalog(Common.AppendBS(txttempfilepath.Text), Common.AppendBS(Preferences.TempPath), "");
              b_temppathChanged = false;
          }

          // The DrateRel reference path must be non-empty; a failure creating its DrateRel
          // subfolder gives the same message as an empty entry.
          if (!string.IsNullOrEmpty(txtdraterelrefpath.Text))
          {
              try
              {
                  // The folder checked and created is the DrateRel subfolder, not the entered
                  // path itself.
                  if (!Directory.Exists(Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel"))
                      Directory.CreateDirectory(Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel");

                  // Change is detected on the entered path itself, not on its DrateRel subfolder.
                  if (Common.AppendBS(txtdraterelrefpath.Text) != Common.AppendBS(Preferences.PatchRefPath))
                  {
                      b_temppatchpathChanged = true;
                  }
              }
              catch (Exception)
              {
                  MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG31", "You must Enter a valid DrateRel Reference Path"));
                  txtdraterelrefpath.Focus();
                  return false;
              }
          }
          else
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG31", "You must Enter a valid DrateRel Reference Path"));
              txtdraterelrefpath.Focus();
              return false;
          }

          // A changed reference path triggers a move of the old DrateRel folder's contents into
          // the new one.
          if (b_temppatchpathChanged)
          {
              // Exceptions from here on are not caught locally; a failed CreateDirectory jumps to
              // the outer catch, which logs the error and returns false.
              if (!Directory.Exists(Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel"))
                  Directory.CreateDirectory(Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel");

              // The new DrateRel folder was just created, so in practice this depends on the old
              // DrateRel folder still existing. If it is missing, nothing is copied and the
              // manual-move warning is shown.
              if (Directory.Exists(Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel") && Directory.Exists(Common.AppendBS(Preferences.PatchRefPath) + "DrateRel"))
              {
                  // No arguments are passed to the copy dialog. The old and new DrateRel folders
                  // are placed in Global.FileMoveSourceLocation and
                  // Global.FileMoveDestinationLocation before ShowDialog, and
                  // Global.FileMoveExceptionCount is read after it returns. The count is zeroed
                  // first so that only this copy's errors are counted.
                  Global.FileMoveSourceLocation = "";
                  Global.FileMoveDestinationLocation = "";
                  Global.FileMoveExceptionCount = 0;
                  frm = new frmCopyFolders();
                  Global.FileMoveSourceLocation = Common.AppendBS(Preferences.PatchRefPath) + "DrateRel";
                  Global.FileMoveDestinationLocation = Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel";
                  // ShowDialog blocks until the dialog closes, so the count checked below reflects
                  // the finished copy.
                  frm.ShowDialog();
                  frm.Dispose();

                  // Any nonzero count marks the move as failed and resets the counter so the next
                  // copy starts from zero.
                  if (Global.FileMoveExceptionCount > 0)
                  {
                      fileSuccessfullyMoved = false;
                      Global.FileMoveExceptionCount = 0;
                  }
                  else
                  {
                      fileSuccessfullyMoved = true;
                  }
              }
              else
                  fileSuccessfullyMoved = false; //don't move files if no loacl data


              // The warning lists the old and new DrateRel folders so the user can move the files
              // by hand. Validation still goes on and can return true.
              if (!fileSuccessfullyMoved)
              {
                  MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG32", "The Temporary Bit Files are not successfully moved to the New TempBitPath") + Environment.NewLine +
                                  Environment.NewLine +
                                  ini_File.IniReadValue("Preferences", "strMSG33", "please move the files manually from:") + Common.Chr(32) + Environment.NewLine +
                                  Common.AppendBS(Preferences.PatchRefPath) + "DrateRel" + Environment.NewLine +
                                  ini_File.IniReadValue("Preferences", "strMSG34", "to:") + Environment.NewLine +
                                  Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel", ini_File.IniReadValue("Preferences", "strMSG36", "RClient"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              }

              // Clearing the field flag keeps a later call from moving the folder again unless the
              // path changes again.
              b_temppatchpathChanged = false;
          }

          // The full image backup temp path follows the same rules as the reference path: it must
          // be non-empty, and its DrateRel subfolder must be creatable.
          if (!string.IsNullOrEmpty(txtFullImageBackupTempPath.Text))
          {
              try
              {
                  if (!Directory.Exists(Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel"))
                      Directory.CreateDirectory(Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel");

                  // Compared with Preferences.FIBTempPath; a difference sets
                  // b_FIBtemppatchpathChanged.
                  if (Common.AppendBS(txtFullImageBackupTempPath.Text) != Common.AppendBS(Preferences.FIBTempPath))
                  {
                      b_FIBtemppatchpathChanged = true;
                  }
              }
              catch (Exception)
              {
                  MessageBox.Show(ini_File.IniReadValue("Preferences", "strFIBMSG31", "You must Enter a valid Full Image Backup Temp Path"));
                  txtFullImageBackupTempPath.Focus();
                  return false;
              }
          }
          else
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strFIBMSG31", "You must Enter a valid Full Image Backup Temp Path"));
              txtFullImageBackupTempPath.Focus();
              return false;
          }

          // This branch runs the RSplit and BBCatalog helpers before the copy dialog, so they get
          // the new path even if the copy later fails.
          if (b_FIBtemppatchpathChanged)
          {
              if (!Directory.Exists(Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel"))
                  Directory.CreateDirectory(Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel");

              Change_TempPath_RSplit(Common.AppendBS(txtFullImageBackupTempPath.Text), Common.AppendBS(Preferences.FIBTempPath), "Full Image Backup");
              Change_TempPath_BBCatalog(Common.AppendBS(txtFullImageBackupTempPath.Text), Common.AppendBS(Preferences.FIBTempPath), "Full Image Backup");

              // Same Global handshake as the reference-path copy, with the full image backup
              // DrateRel folders as source and destination.
              if (Directory.Exists(Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel") && Directory.Exists(Common.AppendBS(Preferences.FIBTempPath) + "DrateRel"))
              {
                  Global.FileMoveSourceLocation = "";
                  Global.FileMoveDestinationLocation = "";
                  Global.FileMoveExceptionCount = 0;
                  frm = new frmCopyFolders();
                  Global.FileMoveSourceLocation = Common.AppendBS(Preferences.FIBTempPath) + "DrateRel";
                  Global.FileMoveDestinationLocation = Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel";
                  frm.ShowDialog();
                  frm.Dispose();

                  if (Global.FileMoveExceptionCount > 0)
                  {
                      Global.FileMoveExceptionCount = 0;
                      fileSuccessfullyMovedEBBPath = false;
                  }
                  else
                  {
                      fileSuccessfullyMovedEBBPath = true;
                  }
              }
              else
                  fileSuccessfullyMovedEBBPath = false; //don't move files if no loacl data

              // Same manual-move warning, listing the old and new full image backup DrateRel
              // folders.
              if (!fileSuccessfullyMovedEBBPath)
              {
                  MessageBox.Show(ini_File.IniReadValue("Preferences", "strFIBMSG32", "The Temporary Bit Files are not successfully moved to the New TempBitPath") + Environment.NewLine +
                                  Environment.NewLine +
                                  ini_File.IniReadValue("Preferences", "strMSG33", "please move the files manually from:") + Common.Chr(32) + Environment.NewLine +
                                  Common.AppendBS(Preferences.FIBTempPath) + "DrateRel" + Environment.NewLine +
                                  ini_File.IniReadValue("Preferences", "strMSG34", "to:") + Environment.NewLine +
                                  Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel", ini_File.IniReadValue("Preferences", "strMSG36", "RClient"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              }

              // Cleared so the move runs once per path change.
              b_FIBtemppatchpathChanged = false;
          }
          // Reached only when every check passed and no exception was thrown; warnings about
          // failed moves do not prevent a true result.
          returnval = true;
      }
      catch (Exception exc)
      {
          if (!fileSuccessfullyMoved)
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strFIBMSG32", "The Temporary Bit Files are not successfully moved to the New TempBitPath") + Environment.NewLine +
                              Environment.NewLine +
                              ini_File.IniReadValue("Preferences", "strMSG33", "please move the files manually from:") + Common.Chr(32) + Environment.NewLine +
                              Common.AppendBS(Preferences.PatchRefPath) + "DrateRel" + Environment.NewLine +
                              ini_File.IniReadValue("Preferences", "strMSG34", "to:") + Environment.NewLine +
                              Common.AppendBS(txtdraterelrefpath.Text) + "DrateRel", ini_File.IniReadValue("Preferences", "strMSG36", "RClient"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              fileSuccessfullyMoved = false;
          }
          if (!fileSuccessfullyMovedEBBPath)
          {
              MessageBox.Show(ini_File.IniReadValue("Preferences", "strFIBMSG32", "The Temporary Bit Files are not successfully moved to the New TempBitPath") + Environment.NewLine +
                              Environment.NewLine +
                              ini_File.IniReadValue("Preferences", "strMSG33", "please move the files manually from:") + Common.Chr(32) + Environment.NewLine +
                              Common.AppendBS(Preferences.FIBTempPath) + "DrateRel" + Environment.NewLine +
                              ini_File.IniReadValue("Preferences", "strMSG34", "to:") + Environment.NewLine +
                              Common.AppendBS(txtFullImageBackupTempPath.Text) + "DrateRel", ini_File.IniReadValue("Preferences", "strMSG36", "RClient"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
              fileSuccessfullyMovedEBBPath = false;
          }
          // Only the exception message is logged; the user sees no separate error dialog for it.
          Logs.WriteLog("Excp(ValidateEntries()  )-Ex: " + exc.Message, 0, 0);
      }
      // False for any failed check or caught exception; true only after the whole try block ran.
      return returnval;
    }


    


  }
}
