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
            char[] code = new string('0', 38).ToCharArray();
            for (int i = 0; i < chkboxarrays.Length; i++)
            {
                int pos = i <= 18 ? i : i + 9;
                code[pos] = !chkboxarrays[i].Enabled ? '2' : chkboxarrays[i].Checked ? '1' : '0';
            }
            return new string(code);
        }

        private int ExclusionSetID => Convert.ToInt32(cmbBackupSet.SelectedValue ?? Global.StartupSetID);

        private void AddWildcards(string sMasks)
        {
            foreach (string m in sMasks.Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x != ""))
                DBModule.Execute("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [Type], [Status]) VALUES (@p0, 'WILDCARDS', @p1, 0, 0)", ExclusionSetID, m);
        }

        /// <summary>The set's WILDCARDS rows are written anew: first the file masks.</summary>
        private void SaveFileExclusions()
        {
            DBModule.Execute("DELETE FROM [BackupSet] WHERE [SetNameID] = @p0 AND [FilePath] = 'WILDCARDS'", ExclusionSetID);
            AddWildcards(rchTxtWildcardFileExclusions.Text);
        }

        private void SaveFolderExclusions() => AddWildcards(rchtxtWildcardFolderExclusions.Text);

        private void SaveVirtualExclusions()
        {
            for (int i = 0; i < chkLstboxVirtualExclusions.Items.Count && i < VirtualExclusions.Length; i++)
                if (chkLstboxVirtualExclusions.GetItemChecked(i))
                    AddWildcards("%" + VirtualExclusions[i] + "%");
        }

        /// <summary>Bytes as text with the largest unit that keeps the value at 1 or more, e.g. "1.50 GB".</summary>
        private static string SizeSuffix(double dBytes, int iDecimals)
        {
            string[] units = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
            int i = 0;
            while (dBytes >= 1024 && i < units.Length - 1)
            {
                dBytes /= 1024;
                i++;
            }
            return dBytes.ToString("F" + iDecimals) + " " + units[i];
        }

        /// <summary>The tab and button texts from the culture file.</summary>
        private void ChangeCulture()
        {
            tstripHeaderText.Text = ini_File.IniReadValue("Preferences", "tstripHeaderText", "Preferences");
            tstripConnection.Text = ini_File.IniReadValue("Preferences", "tstripConnection", "Connection");
            tstripBackup.Text = ini_File.IniReadValue("Preferences", "tstripBackup", "Backup");
            tstripClientLocks.Text = ini_File.IniReadValue("Preferences", "tstripClientLocks", "Client Locks");
            tstripAdvncedOption.Text = ini_File.IniReadValue("Preferences", "tstripAdvncedOption", "Advanced");
            tstripBackupExclusion.Text = ini_File.IniReadValue("Preferences", "tstripBackupExclusion", "Exclusions");
            btnApply.Text = ini_File.IniReadValue("Preferences", "btnApply", "Apply");
            btnCancel.Text = ini_File.IniReadValue("Preferences", "btnCancel", "Cancel");
            lblHeader.Text = Global.ProductName + " " + tstripHeaderText.Text;
        }

        /// <summary>The key file (Escrow) as the main window writes it (frmRbclient.16.cs).</summary>
        private bool CreateEscrow(string sEncryptPW, int iKeyGen = 0)
        {
            frmRbclient main = Application.OpenForms.OfType<frmRbclient>().FirstOrDefault();
            return main != null && main.CreateEscrow(sEncryptPW, iKeyGen);
        }
    }
}
