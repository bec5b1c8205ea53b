// AutoSelect - Edit Filters: the current set's wildcards (its BackupSet rows with FilePath WILDCARDS, which
// Common.CheckGlobalFilters matches names against); the main window reloads the set when it is activated again.
using System;
using System.Linq;
using System.Windows.Forms;

namespace rClient
{
    public class frmAutoSelectFilters : rbDialog
    {
        /// <summary>
        /// Holds the wildcards being edited. Nothing reaches the database until OK, so Cancel
        /// leaves the stored set unchanged.
        /// </summary>
        public ListBox lstFilters;
        public TextBox txtFilter;
        private Button btnOK;
        private Button btnCancel;

        public frmAutoSelectFilters() : base("AutoSelectFilters", "lblHeader", "AutoSelect Filters", 450, 300)
        {
            AddLabel(T("AutoSelectFilters", "lblFilter", "Wildcard (e.g. *.tmp)"), 20, 12);
            txtFilter = AddText(23, 36, 250);
            AddButton(T("AutoSelectFilters", "btnAdd", "Add"), 280, 30, btnAdd_Click, 70);
            // Remove does nothing when no entry is selected, since SelectedIndex is then -1.
            AddButton(T("AutoSelectFilters", "btnRemove", "Remove"), 355, 30, (s, e) => { if (lstFilters.SelectedIndex >= 0) lstFilters.Items.RemoveAt(lstFilters.SelectedIndex); }, 70);
            lstFilters = new ListBox { Font = colors.FONT_INPUT_CONTROLS };
            lstFilters.SetBounds(23, 72, 402, 160);
            // Loads only the current set's wildcard rows, in ID order, so the list opens as it was
            // last saved.
            foreach (System.Data.DataRow r in DBModule.Query("SELECT [FileName] FROM [BackupSet] WHERE [SetNameID] = @p0 AND [FilePath] = 'WILDCARDS' ORDER BY [ID]", Global.StartupSetID).Rows)
                lstFilters.Items.Add(Convert.ToString(r[0]));
            pnlMain.Controls.Add(lstFilters);
            AddOKCancel("AutoSelectFilters", btnOK_Click, out btnOK, out btnCancel);
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string s = txtFilter.Text.Trim();
            // Blank input is ignored, and an exact duplicate is not added twice. The match is
            // case-sensitive, so *.TMP and *.tmp are both kept.
            if (s != "" && !lstFilters.Items.Contains(s)) lstFilters.Items.Add(s);
            txtFilter.Text = "";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Replaces rather than merges: all of the set's wildcard rows are deleted, then one
            // row per list entry is inserted in list order, with FileExt empty and Type and Status
            // 0.
            DBModule.Execute("DELETE FROM [BackupSet] WHERE [SetNameID] = @p0 AND [FilePath] = 'WILDCARDS'", Global.StartupSetID);
            foreach (string s in lstFilters.Items.Cast<string>())
                DBModule.Execute("INSERT INTO [BackupSet]([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status]) VALUES (@p0, 'WILDCARDS', @p1, '', 0, 0)", Global.StartupSetID, s);
            // Filters count as on only while at least one wildcard remains, so emptying the list
            // turns them off.
            Global.GlobalFilters = lstFilters.Items.Count > 0;
            Global.bfrm_AutoSelectFilters = true;
            ReloadMainWindow();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
