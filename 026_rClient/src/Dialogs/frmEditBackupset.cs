// Rename Backup Set (File menu): the current set's new name, checked as a new set's; the main window shows it when it
// is activated again (Global.bfrm_NewBackupSet).
using System;
using System.Windows.Forms;

namespace rClient
{
    public class frmEditBackupset : frmNewBackupset
    {
        public frmEditBackupset() : base("EditBackupset", "Rename Backup Set")
        {
            txtSetName.Text = Global.StartupSetName;
        }

        protected override void btnOK_Click(object sender, EventArgs e)
        {
            string sName = txtSetName.Text.Trim();
            string sMsg = CheckName(sName, Global.StartupSetID);
            if (sMsg != "")
            {
                Message(sMsg);
                return;
            }
            DBModule.Execute("UPDATE [SetNames] SET [Name] = @p0 WHERE [ID] = @p1", sName, Global.StartupSetID);
            Logs.WriteLog("Backup Set " + Global.StartupSetName + " renamed " + sName, 0, 0);
            Global.StartupSetName = sName;
            Global.bfrm_NewBackupSet = true;
            ReloadMainWindow();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
