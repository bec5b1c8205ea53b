/*
 * Fills the preferences dialog from stored settings and provides helpers for its encryption and
 * exclusion controls. Encryption methods are bound as a DataTable to cmbencryptmethod, languages
 * come from culture.ini, lock flags and advanced options come from a lock string and Global
 * values, and backup sets and wildcard exclusions come from DBModule queries. SetEncryptionMethod,
 * GetEncryptionMethodNamew and ValidateKey read the DataRowView items that LoadEncryptionMethods
 * binds, so it must run first. Apart from SecureRnd, each method catches its own exceptions and
 * logs them through Logs.WriteLog. A failure therefore leaves controls partly filled and yields
 * the default result instead of throwing.
 */
#region "Imports"

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;

using System.Windows.Forms;
#endregion

namespace rClient

{
    public partial class frmpreferences : Form
    {
        #region "METHODS"
        /// <summary>
        /// Builds a two-column string table of display name and method number and binds it to
        /// cmbencryptmethod, so SelectedValue is the number as a string, which ValidateKey converts
        /// with Convert.ToInt32. When Global.RetailVersion is 1 only method 5 is offered; any other
        /// value offers the seven methods 0 and 2 to 7. Method 1 is never listed here, although
        /// ValidateKey handles it.
        /// </summary>
        private void LoadEncryptionMethods()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("EMethodName", typeof(string));
            dt.Columns.Add("EMethodNumber", typeof(string));
            try
            {
                cmbencryptmethod.Items.Clear();
                if (Global.RetailVersion == 1)
                {
                    dt.Rows.Add(new object[] { "AES 128-bit", "5" });
                }
                else
                {
                    dt.Rows.Add(new object[] { "DES [8.2 Compatible]", "0" });
                    dt.Rows.Add(new object[] { "DES [8.3 Standard]", "2" });
                    dt.Rows.Add(new object[] { "TDES [Triple-DES]", "3" });
                    dt.Rows.Add(new object[] { "Blowfish [Variable-Key]", "4" });
                    dt.Rows.Add(new object[] { "AES [128-bit]", "5" });
                    dt.Rows.Add(new object[] { "AES [192-bit]", "6" });
                    dt.Rows.Add(new object[] { "AES 256-bit [Most Secure but slowest]", "7" });
                }
                // The member names must match the column names added above; SetEncryptionMethod
                // and GetEncryptionMethodNamew also read these two columns by name.
                cmbencryptmethod.ValueMember = "EMethodNumber";
                cmbencryptmethod.DisplayMember = "EMethodName";
                cmbencryptmethod.DataSource = dt;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadEncryptionMethods()  )-Ex: " + ex.Message);
            }
        } //LoadEncryptionMethods

        /// <summary>
        /// Adds each line of culture.ini, found in the Global.ClientDB folder, as one item of
        /// cmbculture, blank lines included. If the file is missing the list is left empty, and a
        /// read error is logged with the list still empty because all lines are read before any are
        /// added.
        /// </summary>
        private void LoadLanguages()
        {
            string strSQLCommand = "";
            int intUID = 0;
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {
                //Load culture files
                cmbculture.Items.Clear();
                
                string strFileName = Common.AppendBS(Global.ClientDB) + "culture.ini";
                if (System.IO.File.Exists(strFileName))
                {
                    var reader = System.IO.File.ReadAllLines(strFileName);
                    foreach (var strPerLang in reader)
                        cmbculture.Items.Add(strPerLang);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadLanguages()  )-Ex: " + ex.Message);
            }

        }

        /// <summary>
        /// Unlocks fields that are normally hidden or read-only: the command port, the login,
        /// password and confirmation boxes, the backup server URL (shown masked with '*') and the
        /// key file button. b_Override is always set, but Global.OverrideMode is switched on only
        /// when Global.RetailVersion is 0. Nothing in this method turns these back off.
        /// </summary>
        public void OverridePassword()
        {
            try
            {

                if (Global.RetailVersion == 0)
                    Global.OverrideMode = true;

                b_Override = true;

                lblCommandPort.Visible = true;
                txtCommandPort.Visible = true;

                txtLogin.Enabled = true;
                txtPassword.Enabled = true;
                txtConfirmPassword.Enabled = true;
                txtBackupServerURL.Visible = true;
                txtBackupServerURL.Enabled = true;
                txtBackupServerURL.PasswordChar = '*';
                btncreatekeyfile.Visible = true;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(OverridePassword()  )-Ex: " + ex.Message);
            }
        } //OverridePassword

        /// <summary>
        /// Applies a digit string to chkboxarrays, one character per box. '1' checks the box, '0'
        /// unchecks it, '2' disables it without changing its check state, and any other character
        /// leaves it as it is. Characters 1 to 19 drive boxes 0 to 18 and characters 29 to 33 drive
        /// boxes 19 to 23; characters 20 to 28 are not read here. chkboxarrays needs at least 24
        /// entries, or the indexing throws and is logged.
        /// </summary>
        private void LoadLocks(string strLocks)
        {

            try
            {
                int i = 0;

                // Common.Mid is 1-based here, so box i reads character i + 1; for example, box 0
                // reads the first character.
                for (i = 0; i <= 18; i++)
                {   

                    if (Common.Mid(strLocks, i + 1, 1) == "1")
                    {
                        chkboxarrays[i].Checked = true;
                    }
                    else if (Common.Mid(strLocks, i + 1, 1) == "0")
                    {
                        chkboxarrays[i].Checked = false;
                    }
                    else if (Common.Mid(strLocks, i + 1, 1) == "2")
                    {
                        chkboxarrays[i].Enabled = false;
                    }
                }

                // For boxes 19 to 23 the two branches differ only in that the else branch also
                // re-enables a box on '1', undoing an earlier '2'. Which branch runs depends on a
                // length threshold set for each box. For a 37-character string, boxes 20 and 21
                // are re-enabled on '1' while boxes 19, 22 and 23 are not.
                if (strLocks.Length == 37) //This is to accomodate older lock length > 21-Mar-2014
                {
                    if (Common.Mid(strLocks, 29, 1) == "1")
                    {
                        chkboxarrays[19].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 29, 1) == "0")
                    {
                        chkboxarrays[19].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 29, 1) == "2")
                    {
                        chkboxarrays[19].Enabled = false;
                    }
                }
                else
                {
                    if (Common.Mid(strLocks, 29, 1) == "1")
                    {
                        chkboxarrays[19].Enabled = true;
                        chkboxarrays[19].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 29, 1) == "0")
                    {
                        chkboxarrays[19].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 29, 1) == "2")
                    {
                        chkboxarrays[19].Enabled = false;
                    }
                }

                // Boxes 20 and 21 use the opposite test to box 19: only strings longer than 37
                // skip the re-enable, so a 38-character string checks box 20 on '1' without
                // enabling it.
                if (strLocks.Length > 37)
                {
                    if (Common.Mid(strLocks, 30, 1) == "1")
                    {
                        chkboxarrays[20].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 30, 1) == "0")
                    {
                        chkboxarrays[20].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 30, 1) == "2")
                    {
                        chkboxarrays[20].Enabled = false;
                    }
                }
                else
                {
                    if (Common.Mid(strLocks, 30, 1) == "1")
                    {
                        chkboxarrays[20].Enabled = true;
                        chkboxarrays[20].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 30, 1) == "0")
                    {
                        chkboxarrays[20].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 30, 1) == "2")
                    {
                        chkboxarrays[20].Enabled = false;
                    }
                }
                if (strLocks.Length > 37)
                {
                    if (Common.Mid(strLocks, 31, 1) == "1")
                    {
                        chkboxarrays[21].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 31, 1) == "0")
                    {
                        chkboxarrays[21].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 31, 1) == "2")
                    {
                        chkboxarrays[21].Enabled = false;
                    }
                }
                else
                {
                    if (Common.Mid(strLocks, 31, 1) == "1")
                    {
                        chkboxarrays[21].Enabled = true;
                        chkboxarrays[21].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 31, 1) == "0")
                    {
                        chkboxarrays[21].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 31, 1) == "2")
                    {
                        chkboxarrays[21].Enabled = false;
                    }
                }

                // Box 22 switches at a length above 35 and box 23 at a length above 36, so a
                // 36-character string re-enables box 23 on '1' but not box 22.
                if (strLocks.Length > 35)
                {
                    if (Common.Mid(strLocks, 32, 1) == "1")
                    {
                        chkboxarrays[22].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 32, 1) == "0")
                    {
                        chkboxarrays[22].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 32, 1) == "2")
                    {
                        chkboxarrays[22].Enabled = false;
                    }
                }
                else
                {
                    if (Common.Mid(strLocks, 32, 1) == "1")
                    {
                        chkboxarrays[22].Enabled = true;
                        chkboxarrays[22].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 32, 1) == "0")
                    {
                        chkboxarrays[22].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 32, 1) == "2")
                    {
                        chkboxarrays[22].Enabled = false;
                    }
                }
                if (strLocks.Length > 36)
                {
                    if (Common.Mid(strLocks, 33, 1) == "1")
                    {
                        chkboxarrays[23].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 33, 1) == "0")
                    {
                        chkboxarrays[23].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 33, 1) == "2")
                    {
                        chkboxarrays[23].Enabled = false;
                    }
                }
                else
                {
                    if (Common.Mid(strLocks, 33, 1) == "1")
                    {
                        chkboxarrays[23].Enabled = true;
                        chkboxarrays[23].Checked = true;
                    }
                    else if (Common.Mid(strLocks, 33, 1) == "0")
                    {
                        chkboxarrays[23].Checked = false;
                    }
                    else if (Common.Mid(strLocks, 33, 1) == "2")
                    {
                        chkboxarrays[23].Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadLocks()  )-Ex: " + ex.Message);
            }

        }


        /// <summary>
        /// Copies the Global backup options into the advanced controls. The selection loops pick
        /// the first combo item whose integer value equals the Global value and leave the selection
        /// alone when none matches. An item that is not numeric makes Convert.ToInt32 throw, which
        /// is logged and skips every remaining step.
        /// </summary>
        private void LoadAdvancedOptions()
        {
            double dblMHz = 0;

            try
            {
                // Each Skip flag sets its check box both ways, so clearing a Global flag also
                // clears a box left checked by an earlier load.
                if (Global.SkipHidden) chkHidden.Checked = true; else chkHidden.Checked = false;
                if (Global.SkipReadOnly) chkReadOnly.Checked = true; else chkReadOnly.Checked = false;
                if (Global.SkipTemporary) chkTemporary.Checked = true; else chkTemporary.Checked = false;
                if (Global.SkipSystem) chkSystem.Checked = true; else chkSystem.Checked = false;

                txtStoreNameChars.Text = Global.StoreNameChars != 0 ? Global.StoreNameChars.ToString() : "0";
                // Shows the buffer size multiplied by 8 and divided by 1024 twice; for example, a
                // BufferSize of 1048576 gives 8.
                txtBandWidth.Text = (((Global.BufferSize * 8) / 1024) / 1024).ToString();
                chkExchangeFolderLevelBackup.Checked = Global.EInclude ? true : false;

                chkSwitchBackupEngine.Checked = Global.NewBackupProgress ? true : false;
                // A zero limit is shown as the default of 5000 instead of 0.
                txtDrateRelFolderLimit.Text = Global.DrateRelFolderLimit != 0 ? Global.DrateRelFolderLimit.ToString() : "5000";
                for (int i = 0; i < cmbMaxMemoryUsage.Items.Count; i++)
                {
                    if (Convert.ToInt32(cmbMaxMemoryUsage.Items[i]) == Global.BitMaxMemoryUsage)
                    {
                        cmbMaxMemoryUsage.SelectedIndex = i;
                        break;
                    }
                }

                for (int i = 0; i < cmbSpeedLevel.Items.Count; i++)
                {
                    if (Convert.ToInt32(cmbSpeedLevel.Items[i]) == Global.BitSpeedLevel)
                    {
                        cmbSpeedLevel.SelectedIndex = i;
                        break;
                    }
                }

                // Priority values 1, 2 and 3 select items 0, 1 and 2; any other value falls back
                // to item 1, the same as 2.
                if (Global.OverridePriority == 1)
                {
                    cmbprocessingpriorty.SelectedIndex = 0;
                }
                else if (Global.OverridePriority == 2)
                {
                    cmbprocessingpriorty.SelectedIndex = 1;
                }
                else if (Global.OverridePriority == 3)
                {
                    cmbprocessingpriorty.SelectedIndex = 2;
                }
                else
                {
                    cmbprocessingpriorty.SelectedIndex = 1;
                }

                // A MaxFileSize of 0 selects the first size option and hides and clears the manual
                // size inputs; any other value selects option 1 and shows them.
                if (Global.MaxFileSize == 0)
                {
                    cmbMaxFileSize.SelectedIndex = 0;

                    txtManualFileSizeLimitSelection.Visible = false;
                    cmbManualFileSizeLimitSelection.Visible = false;
                    txtManualFileSizeLimitSelection.Text = string.Empty;
                }
                else
                {
                    // The raw MaxFileSize is shown first with unit index 0. When MaxFileSizeMB is
                    // positive, the block below replaces both, and if that block throws, the empty
                    // catch keeps these first values.
                    txtManualFileSizeLimitSelection.Text = Global.MaxFileSize.ToString();
                    cmbManualFileSizeLimitSelection.Visible = true;
                    cmbManualFileSizeLimitSelection.SelectedIndex = 0;
                    cmbMaxFileSize.SelectedIndex = 1;
                    txtManualFileSizeLimitSelection.Visible = true;

                    try
                    {
                        if (Global.MaxFileSizeMB > 0)
                        {
                            // Converts megabytes to bytes before formatting with SizeSuffix; for
                            // example, 5 MB becomes 5242880 bytes.
                            double Bytes = Global.MaxFileSizeMB * 1024 * 1024;
                            string result = SizeSuffix(Bytes, 2);

                            // Strips the unit suffix so only the number stays in the text box. The
                            // last two characters of the formatted text then pick the unit index:
                            // MB 0, GB 1, TB 2, PB 3, EB 4, ZB 5, YB 6. A suffix outside that list
                            // leaves unit index 0 from above.
                            txtManualFileSizeLimitSelection.Text = result.Replace(" GB", "").Replace(" MB", "").Replace(" TB", "").Replace(" PB", "").Replace(" EB", "").Replace(" ZB", "").Replace(" YB", "");
                            if (Common.Right(result, 2) == "MB") cmbManualFileSizeLimitSelection.SelectedIndex = 0;
                            else if (Common.Right(result, 2) == "GB") cmbManualFileSizeLimitSelection.SelectedIndex = 1;
                            else if (Common.Right(result, 2) == "TB") cmbManualFileSizeLimitSelection.SelectedIndex = 2;
                            else if (Common.Right(result, 2) == "PB") cmbManualFileSizeLimitSelection.SelectedIndex = 3;
                            else if (Common.Right(result, 2) == "EB") cmbManualFileSizeLimitSelection.SelectedIndex = 4;
                            else if (Common.Right(result, 2) == "ZB") cmbManualFileSizeLimitSelection.SelectedIndex = 5;
                            else if (Common.Right(result, 2) == "YB") cmbManualFileSizeLimitSelection.SelectedIndex = 6;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }


            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadAdvancedOptions()  )-Ex: " + ex.Message);
            }

        } //LoadAdvancedOptions


        /// <summary>
        /// Binds every backup set except the three names excluded in the query to cmbBackupSet,
        /// with ID as value and Name as display text, then selects the row whose ID equals
        /// Global.StartupSetID. If nothing matches, the binding's own default selection stays. A
        /// null or empty result leaves the combo unbound. db_MOD is replaced with a new DBModule on
        /// each call.
        /// </summary>
        private void LoadBackupExclusions()
        {

            string strSQLCommand = "SELECT [ID], [Name] FROM [Setnames] WHERE [Name] NOT IN('Full Image Backup','VMware','Hyper-V')";
            int intCnt = 0;
            db_MOD = new DBModule();
            try
            {
                DataTable dt = db_MOD.get_Data(strSQLCommand);
                if (dt != null && dt.Rows.Count > 0)
                {
                    cmbBackupSet.ValueMember = "ID";
                    cmbBackupSet.DisplayMember = "Name";
                    cmbBackupSet.DataSource = dt;

                    // Walks the bound DataRowView items rather than dt's rows, so intCnt ends
                    // equal to the matching row's index in the combo.
                    foreach (DataRowView row in cmbBackupSet.Items)
                    {
                        if (Convert.ToInt32(row["ID"]) == Global.StartupSetID)
                        {
                            cmbBackupSet.SelectedIndex = intCnt;
                            break;
                        }
                        ++intCnt;
                    }

                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadBackupExclusions()  )-Ex: " + ex.Message);
            }
        } //LoadBackupExclusions


        /// <summary>
        /// Rebuilds the exclusion controls for one backup set from its BackupSet rows whose
        /// FilePath is 'WILDCARDS'. All virtual-folder boxes are unchecked first, so no check from
        /// a previously loaded set survives. A FileName with a leading or trailing '*' goes to the
        /// file mask; one that starts and ends with '?' goes to the folder mask; a leading '%'
        /// checks a virtual-folder box; anything else also goes to the file mask. Masks are joined
        /// with ';', so rows "*.tmp" and "*.bak" give "*.tmp;*.bak".
        /// </summary>
        private void LoadWildCards(int intSetID)
        {
            string strSQLCommand = "SELECT * FROM BackupSet WHERE SetNameID = " + intSetID + " AND FilePath = 'WILDCARDS'";
            string strTest = string.Empty;
            string strFileExcludedMask = string.Empty;
            string strFolderExcludedMask = string.Empty;
            DataTable dt = new DataTable();
            try
            {
                //Clear the check box
                for (int intCntchkWildcards = 0; intCntchkWildcards < chkLstboxVirtualExclusions.Items.Count; intCntchkWildcards++)
                    chkLstboxVirtualExclusions.SetItemChecked(intCntchkWildcards, false);

                db_MOD = new DBModule();
                dt = db_MOD.get_Data(strSQLCommand);
                if (dt != null && dt.Rows.Count > 0)
                {
                    for (int intCntchkWildcards = 0; intCntchkWildcards < dt.Rows.Count; intCntchkWildcards++)
                    {
                        // The cast throws if FileName is DBNull; the exception is logged and both
                        // mask boxes keep their previous contents.
                        strTest = (string)dt.Rows[intCntchkWildcards]["FileName"];
                        if (Common.Left(strTest, 1) == "*" || Common.Left(strTest, 2) == "." || Common.Right(strTest, 1) == "*")
                        {
                            strFileExcludedMask = strFileExcludedMask == string.Empty ? strTest : strFileExcludedMask + ";" + strTest;
                        }
                        else if (Common.Left(strTest, 1) == "?" && Common.Right(strTest, 1) == "?")
                        {
                            strFolderExcludedMask = strFolderExcludedMask == String.Empty ? strTest : strFolderExcludedMask + ";" + strTest;
                        }
                        else if (Common.Left(strTest, 1) == "%")
                        {
                            // Drops the first and last characters, so "%Cookies%" becomes
                            // "Cookies" and checks item 1; names not in the switch are ignored.
                            // These are the same tokens GetEquivalentNames produces.
                            strTest = Common.Mid(strTest, 2, strTest.Length - 2);

                            switch (strTest)
                            {
                                case "Application Data":
                                    chkLstboxVirtualExclusions.SetItemChecked(0, true);
                                    break;
                                case "Cookies":
                                    chkLstboxVirtualExclusions.SetItemChecked(1, true);
                                    break;
                                case "History":
                                    chkLstboxVirtualExclusions.SetItemChecked(2, true);
                                    break;
                                case "Temporary Internet Files":
                                    chkLstboxVirtualExclusions.SetItemChecked(3, true);
                                    break;
                                case "System":
                                    chkLstboxVirtualExclusions.SetItemChecked(4, true);
                                    break;
                                case "Temporary":
                                    chkLstboxVirtualExclusions.SetItemChecked(5, true);
                                    break;
                                // Both "Winnt" and "Windows" check the same item, 6.
                                case "Winnt":
                                case "Windows":
                                    chkLstboxVirtualExclusions.SetItemChecked(6, true);
                                    break;
                            }
                        }
                        else //File with extensions to be excluded
                            strFileExcludedMask = strFileExcludedMask == string.Empty ? strTest : strFileExcludedMask + ";" + strTest;
                    }

                    rchTxtWildcardFileExclusions.Text = strFileExcludedMask;
                    rchtxtWildcardFolderExclusions.Text = strFolderExcludedMask;

                    // Refresh plus DoEvents processes pending window messages, so the new checks
                    // are painted before the method returns.
                    chkLstboxVirtualExclusions.Refresh();
                    System.Windows.Forms.Application.DoEvents();

                }
                else //None found
                {
                    // With no rows both mask boxes are cleared, and the virtual-folder boxes stay
                    // unchecked from the reset above.
                    rchTxtWildcardFileExclusions.Text = string.Empty;
                    rchtxtWildcardFolderExclusions.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(LoadWildCards()  )-Ex: " + ex.Message);
            }
        } //LoadWildCards

        /// <summary>
        /// Returns a category code for one exclusion entry: 1 for '*' patterns and for anything
        /// unmatched, 2 when the text starts or ends with '?', and 3 for a leading '%'. The codes
        /// follow the same split as the file mask, folder mask and virtual boxes in LoadWildCards,
        /// except that here a '?' at one end is enough for 2. If an exception is thrown, it is
        /// logged and 0 is returned.
        /// </summary>
        private int Typeofwildcard(string strinput)
        {
            int intType = 0;

            try
            {
                if (Common.Left(strinput, 1) == "*" || Common.Left(strinput, 2) == "*." || Common.Right(strinput, 1) == "*")
                    intType = 1;
                else if (Common.Left(strinput, 1) == "?" || Common.Right(strinput, 1) == "?")
                    intType = 2;
                else if (Common.Left(strinput, 1) == "%")
                    intType = 3;
                else
                    intType = 1;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(Typeofwildcard()  )-Ex: " + ex.Message);
            }

            return intType;

        } //Typeofwildcard

        /// <summary>
        /// Maps a virtual-folder display name to the %-wrapped token stored in the exclusion rows;
        /// for example, "Cookies Folder" gives "%Cookies%", which LoadWildCards turns back into
        /// item 1. Any other name returns an empty string.
        /// </summary>
        private string GetEquivalentNames(string strinput)
        {

            string strOutput = string.Empty;

            try
            {
                switch (strinput)
                {
                    case "Windows Folder":
                        strOutput = "%Windows%";
                        break;
                    case "Temporary Folder":
                        strOutput = "%Temporary%";
                        break;
                    case "System Folder":
                        strOutput = "%System%";
                        break;
                    case "Internet Cache Folder":
                        strOutput = "%Temporary Internet Files%";
                        break;
                    case "Cookies Folder":
                        strOutput = "%Cookies%";
                        break;
                    case "History Folder":
                        strOutput = "%History%";
                        break;
                    case "Application Data Folder":
                        strOutput = "%Application Data%";
                        break;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(GetEquivalentNames()  )-Ex: " + ex.Message);
            }
            return strOutput;
        } //GetEquivalentNames

        /// <summary>
        /// Selects the cmbencryptmethod item whose EMethodNumber equals iEncryptionMethod and
        /// returns its display name through strEncMethod. The name is updated for every item
        /// visited, so with no match the selection is unchanged and strEncMethod holds the last
        /// item's name; in the retail list, asking for 7 returns "AES 128-bit". intCtrlCount counts
        /// every item, DataRowView or not, so it stays equal to the item's index.
        /// </summary>
        public void SetEncryptionMethod(int iEncryptionMethod, out string strEncMethod)
        {
            string vEMethodNumber = string.Empty;
            int intCtrlCount = 0;
            strEncMethod = string.Empty;
            try
            {
                foreach (object item in cmbencryptmethod.Items)
                {
                    DataRowView item2 = item as DataRowView;
                    if (item2 != null)
                    {
                        vEMethodNumber = (string)item2["EMethodNumber"];
                        strEncMethod = (string)item2["EMethodName"];
                        if (vEMethodNumber == iEncryptionMethod.ToString())
                        {
                            cmbencryptmethod.SelectedIndex = intCtrlCount;
                            break;
                        }
                    }
                    ++intCtrlCount;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SetEncryptionMethod()  )-Ex: " + ex.Message);
            }
        } //SetEncryptionMethod

        /// <summary>
        /// Performs the same lookup as SetEncryptionMethod without changing the selection, so it
        /// also returns the last item's name when nothing matches.
        /// </summary>
        private void GetEncryptionMethodNamew(int iEncryptionMethod, out string strEncMethod)
        {
            string vEMethodNumber = string.Empty;
            int intCtrlCount = 0;
            strEncMethod = string.Empty;
            try
            {
                foreach (object item in cmbencryptmethod.Items)
                {
                    DataRowView item2 = item as DataRowView;
                    if (item2 != null)
                    {
                        vEMethodNumber = (string)item2["EMethodNumber"];
                        strEncMethod = (string)item2["EMethodName"];
                        if (vEMethodNumber == iEncryptionMethod.ToString())
                        {
                            break;
                        }
                    }
                    ++intCtrlCount;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(SetEncryptionMethod()  )-Ex: " + ex.Message);
            }
        } //GetEncryptionMethodNamew



        /// <summary>
        /// Returns true when the selected method has a nonzero key size and, for methods other than
        /// 1, the ASCII key box is not empty. An empty key with any method other than 1 returns
        /// false at once; when bShowMessage is set, it first shows a message read from the ini file
        /// and focuses the key box. Method 1, and any value not in the switch, leave the size at 0
        /// and return false. The key length is read only for method 4.
        /// </summary>
        private bool ValidateKey(bool bShowMessage = false)
        {
            bool bISOk = false;
            bool bRetValue = false;
            int iFinalByte = 0;

            try
            {
                if (txtEncryptAscii.Text == "" && Convert.ToInt32(cmbencryptmethod.SelectedValue) != 1)
                {
                    if (bShowMessage)
                    {
                        MessageBox.Show(ini_File.IniReadValue("Preferences", "strMSG25", "You must Enter a valid character encryption key, depending on the method you select."),
                        ini_File.IniReadValue("Preferences", "strMSG37", "Encrypt Data"), MessageBoxButtons.OK);
                        txtEncryptAscii.Focus();
                        bISOk = false;
                        return false;
                    }
                    else
                    {
                        bISOk = false;
                        return false;
                    }
                }

                bRetValue = false;

                // Key sizes in bytes for each method number: 8 for the DES entries (0 and 2), 24
                // for Triple-DES (3) and AES-192 (6), 56 as the Blowfish maximum (4), 16 for
                // AES-128 (5) and 32 for AES-256 (7).
                switch (Convert.ToInt32(cmbencryptmethod.SelectedValue))
                {
                    case 0:
                    case 2:
                        iFinalByte = 8;
                        break;
                    case 3:
                    case 6:
                        iFinalByte = 24;
                        break;
                    case 4:
                        iFinalByte = 56;
                        break;
                    case 5:
                        iFinalByte = 16;
                        break;
                    case 7:
                        iFinalByte = 32;
                        break;
                    case 1:
                        iFinalByte = 0;
                        break;
                }

                bRetValue = false;

                if (iFinalByte > 0)
                {
                    // For Blowfish, a key of 1 to 56 characters replaces the size with its actual
                    // length; for method 4 the result is true in either case.
                    if (Convert.ToInt32(cmbencryptmethod.SelectedValue) == 4)
                    {
                        if ((txtEncryptAscii.TextLength >= 1 && txtEncryptAscii.TextLength <= 56))
                        {
                            iFinalByte = txtEncryptAscii.TextLength;
                            bRetValue = true;
                        }
                        else
                        {
                            if (txtEncryptAscii.TextLength == iFinalByte)
                                txtencryptionHex.MaxLength = txtEncryptAscii.TextLength;
                        }
                        bRetValue = true;
                    }
                    else
                    {
                        bRetValue = true;
                    }

                    bISOk = bRetValue;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(ValidateKey()  )-Ex: " + ex.Message);
            }
            return bISOk;
        }

        /// <summary>
        /// When the hex key is empty, it is filled from the ASCII key through RKey.Reg_String2Hex.
        /// When the hex key is already set, neither value is changed, even if the ASCII key is
        /// empty.
        /// </summary>
        public void SetEncryptionKeys(ref string strASciiKey, ref string strHxKey)
        {
            try
            {
                if (strHxKey == string.Empty)
                    strHxKey = RKey.Reg_String2Hex(strASciiKey);
                else if (strASciiKey == string.Empty)
                {
                    //Nothing
                }
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("Excp(SetEncryptionKeys()) - Ex : " + ex.Message.ToString());
            }
            finally
            {
                //Nothing
            }
        } //SetEncryptionKeys

        /// <summary>
        /// Returns a uniform float in [0, 1). Four random bytes form a 32-bit value, shifting right
        /// by 8 keeps its top 24 bits (0 to 16777215), and dividing by 16777216 scales that below
        /// 1. Twenty-four bits fit a float's precision exactly, so the result never rounds up to 1.
        /// </summary>
        private static float SecureRnd()
        {
            byte[] bytes = new byte[4];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return (BitConverter.ToUInt32(bytes, 0) >> 8) / 16777216f;
        }

        /// <summary>
        /// Builds a string of btLength characters, each drawn from SecureRnd and mapped onto digits
        /// and letters; a length of 0 returns an empty string. Lowercase mode gives 0-9 and a-z,
        /// uppercase mode gives 0-9 and A-Z, and mixed mode gives 0-9, A-Z and a-z.
        /// </summary>
        private string RandomPassword(byte btLength = 10, eCaseType CharacterCase = eCaseType.ecaseMixedcase)
        {
            string strRandomOut = string.Empty;
            string strTempRandom = string.Empty;
            byte btRandomVal = 0;
            byte btCnt = 0; //Loop Var
            try
            {
                for (btCnt = 1; btCnt <= btLength; btCnt++)
                {
                    if (CharacterCase == eCaseType.ecaseLowercase)
                    {
                        // 36 slots start at code 48 ('0'); slots past '9' (57) jump by 39 to the
                        // lowercase letters, so 58 becomes 97 ('a') and 83 becomes 122 ('z').
                        btRandomVal = (byte)(((SecureRnd() * (36)) + 48));
                        if (btRandomVal > 57)
                            btRandomVal += Convert.ToByte(39);
                    }
                    else if (CharacterCase == eCaseType.ecaseUppercase)
                    {
                        // Uses the same 36 slots, but the jump of 7 lands on uppercase letters: 58
                        // becomes 65 ('A') and 83 becomes 90 ('Z').
                        btRandomVal = (byte)(((SecureRnd() * (36)) + 48));
                        if (btRandomVal > 57)
                            btRandomVal += Convert.ToByte(7);
                    }
                    else //Mixed Case
                    {
                        // 62 slots run from 48 to 109. Past '9', adding 7 reaches 'A' to 'Z', and
                        // anything then above 90 adds 6 more to skip the symbols before 'a'. For
                        // example, 84 becomes 91 and then 97 ('a'), and 109 becomes 122 ('z').
                        btRandomVal = (byte)(((SecureRnd() * (62)) + 48));
                        if (btRandomVal > 57)
                            btRandomVal += Convert.ToByte(7);
                        if (btRandomVal > 90)
                            btRandomVal += Convert.ToByte(6);
                    }

                    strTempRandom += Common.Chr(btRandomVal);
                }

                strRandomOut = strTempRandom;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(RandomPassword()  )-Ex: " + ex.Message);
            }
            return strRandomOut;
        }
        #endregion
    }
}
