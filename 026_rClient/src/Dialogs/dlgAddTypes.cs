// AutoSelect - Add/Edit user file type (file list menu): a named list of extensions (space-separated) the current
// set selects, kept as its USER_TYPE item (BackupSet row FilePath USER_TYPE, FileName the name, FileExt the list).
// bEditMode edits the type the caller filled in, else a new one is added.
using System;
using System.Linq;
using System.Windows.Forms;

namespace rClient
{
    public class dlgAddTypes : rbDialog
    {
        /// <summary>
        /// The caller sets this together with txtFileName before showing the dialog, because the
        /// name to edit is captured when the dialog becomes visible.
        /// </summary>
        public bool bEditMode;
        public TextBox txtFileName;
        public TextBox txtExtension;
        private Button btnOK;
        private Button btnCancel;
        /// <summary>
        /// Holds the name the type had when the dialog opened, so a renamed type can still be found
        /// by its old name.
        /// </summary>
        private string sOldName = "";

        public dlgAddTypes() : base("AddTypes", "lblHeader", "User File Type", 450, 180)
        {
            AddLabel(T("AddTypes", "lblFileName", "File Type Name"), 20, 12);
            txtFileName = AddText(23, 35, 400);
            AddLabel(T("AddTypes", "lblExtension", "Extensions (separated by spaces)"), 20, 70);
            txtExtension = AddText(23, 93, 400);
            AddOKCancel("AddTypes", btnOK_Click, out btnOK, out btnCancel);
            // The name is read on each show, so the caller must fill txtFileName before Show. In
            // add mode it is cleared, so the lookup below checks the new name instead.
            VisibleChanged += (s, e) => { if (Visible) sOldName = bEditMode ? txtFileName.Text.Trim() : ""; };
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string sName = txtFileName.Text.Trim(), sExt = txtExtension.Text.Trim();
            if (sName == "" || sExt == "")
            {
                Message(T("AddTypes", "strMSG1", "Please enter the name and the extensions of the file type."));
                return;
            }
            // The match ignores case. In edit mode it looks up the type being edited by its old
            // name; in add mode it looks for a duplicate of the new name, so "Docs" and "docs"
            // clash.
            CBUSetItem old = Global.lstCBUSetItem.FirstOrDefault(i => i.Filepath == "USER_TYPE" && string.Equals(i.Filename, bEditMode ? sOldName : sName, StringComparison.OrdinalIgnoreCase));
            if (!bEditMode && old != null)
            {
                Message(T("AddTypes", "strMSG2", "A file type with this name already exists."));
                return;
            }
            // An edit of a name not found in the list falls through to the insert branch and is
            // added as a new type.
            if (old != null)
            {
                // The WHERE clause uses the stored name old.Filename, not sOldName, so the row
                // matches exactly whatever the case of the typed text.
                DBModule.Execute("UPDATE [BackupSet] SET [FileName] = @p0, [FileExt] = @p1 WHERE [SetNameID] = @p2 AND [FilePath] = 'USER_TYPE' AND [FileName] = @p3", sName, sExt, Global.StartupSetID, old.Filename);
                // The stale entry leaves the cached list before BUItemLoad is called with the
                // updated values.
                Global.lstCBUSetItem.Remove(old);
            }
            else
                DBModule.Execute("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status]) VALUES (@p0, 'USER_TYPE', @p1, @p2, 0, 2)", Global.StartupSetID, sName, sExt);
            // This takes the highest ID among rows with this set and name, which after an insert
            // is the row just added.
            int id = Convert.ToInt32(DBModule.Query("SELECT MAX([ID]) FROM [BackupSet] WHERE [SetNameID] = @p0 AND [FilePath] = 'USER_TYPE' AND [FileName] = @p1", Global.StartupSetID, sName).Rows[0][0]);
            // An edited type keeps its existing Status, while a new one gets 2, the same value the
            // INSERT wrote.
            CBUSet.BUItemLoad(id, "USER_TYPE", sName, sExt, 0, old != null ? old.Status : 2);
            // Closing with OK tells the caller that the type was saved.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
