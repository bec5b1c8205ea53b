// Helpers of frmpreferences that its pieces call but the first commit defines nowhere, written from their callers:
// the lock code (the inverse of LoadLocks), the wildcard exclusions (the inverse of LoadWildCards), the culture
// texts, the size text, and the key file through the main window's CreateEscrow.
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace rClient
{
    public partial class frmpreferences
    {
        /// <summary>The virtual folders of chkLstboxVirtualExclusions, in LoadWildCards' order.</summary>
        private static readonly string[] VirtualExclusions = { "Application Data", "Cookies", "History", "Temporary Internet Files", "System", "Temporary", "Windows" };

        /// <summary>
        /// The lock code LoadLocks reads: positions 1-19 and 29-33 hold the lock boxes (1 locked, 0 free, 2 not
        /// offered), the others 0; 38 characters, the current length.
        /// </summary>
        private string GetLockCode()
        {
            // The code starts as 38 '0' characters, so any position no checkbox maps to stays '0'.
            char[] code = new string('0', 38).ToCharArray();
            for (int i = 0; i < chkboxarrays.Length; i++)
            {
                // Boxes 0 to 18 keep their index, and every later box moves up by nine, leaving
                // indexes 19 to 27 at '0'. For example, box 19 lands at index 28 and box 23 at
                // index 32. An array of more than 29 boxes would index past the 38 characters and
                // throw.
                int pos = i <= 18 ? i : i + 9;
                // Enabled is tested first, so a disabled box writes '2' even when it is checked.
                // Only enabled boxes give '1' or '0'.
                code[pos] = !chkboxarrays[i].Enabled ? '2' : chkboxarrays[i].Checked ? '1' : '0';
            }
            return new string(code);
        }

        /// <summary>
        /// With no set selected in cmbBackupSet, the startup set's ID is used. Convert.ToInt32
        /// throws if the value is not numeric.
        /// </summary>
        private int ExclusionSetID => Convert.ToInt32(cmbBackupSet.SelectedValue ?? Global.StartupSetID);

        /// <summary>One WILDCARDS row a mask; sMark wraps each (folders "?name?", virtual folders "%name%", as LoadWildCards and the engine read them).</summary>
        private void AddWildcards(string sMasks, string sMark = "")
        {
            // Masks can be separated by ';' or by line breaks. Trim also removes the '\r' left
            // over from "\r\n", and blank entries are dropped. With a mark, its character is
            // trimmed from both ends before the mark wraps the mask, so "Temp" and "?Temp?" both
            // become "?Temp?". Duplicate masks are not merged: "a;a" inserts two rows.
            foreach (string m in sMasks.Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x != ""))
                DBModule.Execute("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [Type], [Status]) VALUES (@p0, 'WILDCARDS', @p1, 0, 0)", ExclusionSetID, sMark == "" ? m : sMark + m.Trim(sMark[0]) + sMark);
        }

        /// <summary>The set's WILDCARDS rows are written anew: first the file masks.</summary>
        private void SaveFileExclusions()
        {
            // This deletes every WILDCARDS row of the set, including the folder and virtual rows.
            // SaveFileExclusions must therefore run before SaveFolderExclusions and
            // SaveVirtualExclusions, or their new rows would be wiped.
            DBModule.Execute("DELETE FROM [BackupSet] WHERE [SetNameID] = @p0 AND [FilePath] = 'WILDCARDS'", ExclusionSetID);
            AddWildcards(rchTxtWildcardFileExclusions.Text);
        }

        /// <summary>
        /// This only inserts rows and never deletes, so the old folder rows must already be gone
        /// through SaveFileExclusions.
        /// </summary>
        private void SaveFolderExclusions() => AddWildcards(rchtxtWildcardFolderExclusions.Text, "?");

        private void SaveVirtualExclusions()
        {
            // List item i pairs with VirtualExclusions[i], so the list must keep this order. The
            // loop stops at the shorter of the two, so extra list items are never saved.
            for (int i = 0; i < chkLstboxVirtualExclusions.Items.Count && i < VirtualExclusions.Length; i++)
                if (chkLstboxVirtualExclusions.GetItemChecked(i))
                    AddWildcards(VirtualExclusions[i], "%");
        }

        /// <summary>Bytes as text with the largest unit that keeps the value at 1 or more, e.g. "1.50 GB".</summary>
        private static string SizeSuffix(double dBytes, int iDecimals)
        {
            // The list ends at "YB", so values of 1024 YB or more stay in YB with a number above
            // 1024.
            string[] units = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            int i = 0;
            // Each pass divides by 1024. For example, 1610612736 bytes is divided three times to
            // 1.5, and with two decimals it gives "1.50 GB". Values under 1024, including
            // negatives, stay in bytes.
            while (dBytes >= 1024 && i < units.Length - 1)
            {
                dBytes /= 1024;
                i++;
            }
            // The "F" format uses the current culture, so the decimal separator can be a comma.
            return dBytes.ToString("F" + iDecimals) + " " + units[i];
        }

        /// <summary>The tab, caption and button texts from the culture file (section Preferences, each under its control's name).</summary>
        private void ChangeCulture()
        {
            // Each call reads the Preferences section, keyed by the text the summary names, and
            // passes the English text as the third argument.
            tstripHeaderText.Text = ini_File.IniReadValue("Preferences", "tstripHeaderText", "Preferences");
            tstripConnection.Text = ini_File.IniReadValue("Preferences", "tstripConnection", "Connection");
            tstripBackup.Text = ini_File.IniReadValue("Preferences", "tstripBackup", "Backup");
            tstripClientLocks.Text = ini_File.IniReadValue("Preferences", "tstripClientLocks", "Client Locks");
            tstripAdvncedOption.Text = ini_File.IniReadValue("Preferences", "tstripAdvncedOption", "Advanced");
            tstripBackupExclusion.Text = ini_File.IniReadValue("Preferences", "tstripBackupExclusion", "Exclusions");
            btnApply.Text = ini_File.IniReadValue("Preferences", "btnApply", "Apply");
            btnCancel.Text = ini_File.IniReadValue("Preferences", "btnCancel", "Cancel");
            // This line depends on tstripHeaderText having been read above, so the header shows
            // the translated title.
            lblHeader.Text = Global.ProductName + " " + tstripHeaderText.Text;
            // The key for each entry is the control's runtime Name. Renaming a control in the
            // designer changes which culture-file key it reads.
            foreach (var t in new (Control c, string s)[] {
                (lblBackupServerURL, "Backup Server URL"), (lbllogin, "Login"), (lblPassword, "Password"), (lblConfirmPassword, "Confirm Password"),
                (lblAccountGroup, "Account Group"), (lblCommandPort, "Command Port"), (lblBandWidth, "Bandwidth (Mbit/s)"), (lbloverridePassword, "Override Password"),
                (btnEdit, "Edit"), (lblEncryptionMethod, "Encryption Method"), (lblEncryptionKey, "Encryption Key"), (lblEncryptionKeyHex, "Encryption Key (Hex)"),
                (btnGenerateKey, "Generate Key"), (btncreatekeyfile, "Create Key File"), (btncreatesupportpack, "Create Support Pack"),
                (lblTempFilePath, "Temporary File Path"), (lblDrateRelRefPath, "DrateRel Reference Path"), (lblFullImageBackupTempPath, "Full Image Backup Temp Path"),
                (btnTempBrowse, "Browse"), (btnDrateRelBrowse, "Browse"), (btnFIBTempPath, "Browse"), (lblStoreNameChars, "Store Name Characters"),
                (chkScheduleOnStartUp, "Schedule on Startup"), (chkStealthMode, "Stealth Mode"), (chkHidetheBackupProgressScreen, "Hide the Backup Progress Screen"),
                (gpboxMaxFileSizeLimit, "Max File Size Limit"), (gpboxDrateRel, "DrateRel"), (lblSpeedLevel, "Speed Level"), (lblMaxMemoryUsage, "Max Memory Usage (MB)"),
                (lblDrateRelFolderLimit, "DrateRel Folder Limit"), (lblCultureSettings, "Language"), (lblProcessingPriority, "Processing Priority"),
                (chkSwitchBackupEngine, "Use the New Backup Engine"), (chkExchangeFolderLevelBackup, "Exchange Folder Level Backup"), (lblcpuusage, "CPU Usage Threshold"),
                (lblmemmoryusage, "Memory Usage Threshold"), (lblcputres, "%"), (lblMemtres, "%"), (grpbyFileAttributes, "Skip Files with these Attributes"),
                (chkHidden, "Hidden"), (chkSystem, "System"), (chkReadOnly, "Read Only"), (chkTemporary, "Temporary"), (lblBackupSettingsLock, "Lock these features of the client:"),
                (chkLockSchedulerWindow, "Scheduler Window"), (chkchangeFileSelection, "Change File Selection"), (chklockNewBackupsetmenu, "New Backup Set Menu"),
                (chklockEntirebackupsetmenu, "Entire Backup Set Menu"), (chklockAutoSelectfeature, "AutoSelect Feature"), (chkLockRestoreFileSelection, "Restore File Selection"),
                (chklockredirectrestore, "Redirect Restore"), (chklockrunscheduleoption, "Run Schedule Option"), (chklockrunnow, "Run Now"), (chklockruncopytodisk, "Run Copy to Disk"),
                (chhlockrunestimator, "Run Estimator"), (chklockencryptionkeymethod, "Encryption Key and Method"), (chklockdeletefilesfromserver, "Delete Files from Server"),
                (chklocksystemstateplugin, "System State Plug-in"), (chklockactivedirectoryplugin, "Active Directory Plug-in"), (chklocksqlserverplugin, "SQL Server Plug-in"),
                (chklockexchangeserverplugin, "Exchange Server Plug-in"), (chklocksimpleinterfacemode, "Simple Interface Mode"), (chklocksharepoint, "SharePoint Plug-in"),
                (chklockcloudservices, "Cloud Services"), (chklockfullimagebackupplugin, "Full Image Backup Plug-in"), (chklockvmwareplugin, "VMware Plug-in"),
                (chklockdbconvert, "Convert DB"), (chklockhypervplugin, "Hyper-V Plug-in"), (lblBackupSet, "Backup Set"), (lblWildCardFileExclusions, "Wildcard File Exclusions"),
                (lblfileExclusion, "File masks separated by ; (e.g. *.tmp;*.bak)"), (lblWildCardFolderExclusions, "Wildcard Folder Exclusions"),
                (lblfolderExclusion, "Folder names separated by ; (e.g. Temp;Cache)"), (lblVirtualExclusions, "Virtual Folder Exclusions") })
                t.c.Text = ini_File.IniReadValue("Preferences", t.c.Name, t.s);
        }

        /// <summary>The key file (Escrow) as the main window writes it (frmRbclient.EscrowAndCloud.cs).</summary>
        private bool CreateEscrow(string sEncryptPW, int iKeyGen = 0)
        {
            // The first open frmRbclient does the writing. With no main window open, nothing is
            // written and the method returns false.
            frmRbclient main = Application.OpenForms.OfType<frmRbclient>().FirstOrDefault();
            return main != null && main.CreateEscrow(sEncryptPW, iKeyGen);
        }
    }
}
