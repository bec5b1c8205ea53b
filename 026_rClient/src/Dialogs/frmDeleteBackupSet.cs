// Delete Backup Set (DeleteBackupSet, after its Yes/No/Cancel question): Global.OldBackupSetName is the set and
// Global.bDeleteBackupSet whether its files on the Backup Server go too. Delete removes the set and its rows from
// the catalog; the main window loads another set when it is activated again (Global.bfrm_DeleteBackupSet).
using System;
using System.Windows.Forms;

namespace rClient
{
    public class frmDeleteBackupSet : rbDialog
    {
        private Label lblMessage;
        private Button btnOK;
        private Button btnCancel;

        public frmDeleteBackupSet() : base("DeleteBackupSet", "lblHeader", "Delete Backup Set", 450, 150)
        {
            lblMessage = AddLabel(T("DeleteBackupSet", "lblMessage", "Delete Backup Set") + ": " + Global.OldBackupSetName + "?" + Environment.NewLine +
                (Global.bDeleteBackupSet ? T("DeleteBackupSet", "lblServerFiles", "Its files on the Backup Server are deleted too.")
                                         : T("DeleteBackupSet", "lblKeepFiles", "Its files stay on the Backup Server.")), 20, 15, 400, 60);
            AddOKCancel("DeleteBackupSet", btnOK_Click, out btnOK, out btnCancel);
            btnOK.Text = T("DeleteBackupSet", "btnDelete", "Delete");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var rows = DBModule.Query("SELECT [ID] FROM [SetNames] WHERE [Name] = @p0", Global.OldBackupSetName).Rows;
            if (rows.Count == 0)
            {
                Message(T("DeleteBackupSet", "strMSG1", "The Backup Set does not exist") + ": " + Global.OldBackupSetName);
                return;
            }
            int lngSetID = Convert.ToInt32(rows[0][0]);
            if (Global.bDeleteBackupSet)
                DeleteServerFiles();
            foreach (string sTable in new[] { "BackupSet", "Schedule", "PauseSchedule", "Catalog", "BackupAudit", "ErrorHandling" })
                if (DBModule.CheckTableExists(sTable))
                    DBModule.Execute("DELETE FROM [" + sTable + "] WHERE [SetNameID] = @p0", lngSetID);
            DBModule.Execute("DELETE FROM [CloudDrive] WHERE [SetID] = @p0", lngSetID);
            DBModule.Execute("DELETE FROM [SetNames] WHERE [ID] = @p0", lngSetID);
            Logs.WriteLog("Backup Set deleted: " + Global.OldBackupSetName, 0, 0);
            Global.bfrm_DeleteBackupSet = true;
            ReloadMainWindow();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>The set's files on the Backup Server: the delete program opens (RBDelete.exe, as Delete Files from Server does).</summary>
        private void DeleteServerFiles()
        {
            string sExe = Common.AppendBS(Global.ClientDB) + "RBDelete.exe";
            try
            {
                if (System.IO.File.Exists(sExe))
                    Common.RunExternalExes(sExe, "", "Normal");
                else
                    Logs.WriteLog("DeleteServerFiles: " + sExe + " not found", 0, 0);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(DeleteServerFiles) " + ex.Message, 0, 0);
            }
        }
    }
}
