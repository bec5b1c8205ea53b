// New Backup Set (toolbar, File menu, Save As): the name of the new set. OK refuses an empty, invalid or taken name,
// adds the SetNames row and makes it the current set; the main window loads it when it is activated again
// (Global.bfrm_NewBackupSet, frmRbclient_Activated).
using System;
using System.Windows.Forms;

namespace rClient
{
    public class frmNewBackupset : rbDialog
    {
        public TextBox txtSetName;
        public ComboBox cmbType;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// The name and the set type (SetNames.PType, BackupSetType: the item's index). A VMware, Hyper-V or full image
        /// set takes the fixed name the code knows it by (LoadBackupSet, DeleteBackupSet, the restore and exclusion lists).
        /// </summary>
        public frmNewBackupset() : this("NewBackupset", "New Backup Set")
        {
            txtSetName.Width = 240;
            AddLabel(T("NewBackupset", "lblSetType", "Backup Set Type"), 277, 15, 140).BringToFront();
            cmbType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Font = colors.FONT_INPUT_CONTROLS };
            cmbType.SetBounds(280, 40, 138, 21);
            cmbType.Items.AddRange(new object[] { T("NewBackupset", "strType0", "Files and Folders"), "VMware", "Hyper-V", "Full Image Backup" });
            cmbType.SelectedIndex = 0;
            cmbType.SelectedIndexChanged += (s, e) =>
            {
                txtSetName.ReadOnly = cmbType.SelectedIndex > 0;
                txtSetName.Text = cmbType.SelectedIndex > 0 ? cmbType.Text : "";
            };
            pnlMain.Controls.Add(cmbType);
        }

        protected frmNewBackupset(string sSection, string sHeader) : base(sSection, "lblHeader", sHeader, 450, 150)
        {
            AddLabel(T(sSection, "lblSetName", "Backup Set Name"), 20, 15);
            txtSetName = AddText(23, 40, 395);
            AddOKCancel(sSection, btnOK_Click, out btnOK, out btnCancel);
        }

        /// <summary>The name checked as the code checks names: "" when it may be used, else the message.</summary>
        protected string CheckName(string sName, int lngSetID)
        {
            if (sName == "") return T("NewBackupset", "strMSG1", "Please enter a name for the Backup Set.");
            if (frmRegistration.hasSpecialChar(sName) || sName.Contains("'")) return T("NewBackupset", "strMSG2", "The Backup Set name can not contain any of \\ / : * ? \" < > | '");
            if (DBModule.Query("SELECT [ID] FROM [SetNames] WHERE [Name] = @p0 AND [ID] <> @p1", sName, lngSetID).Rows.Count > 0)
                return T("NewBackupset", "strMSG3", "A Backup Set with this name already exists.");
            return "";
        }

        protected virtual void btnOK_Click(object sender, EventArgs e)
        {
            string sName = txtSetName.Text.Trim();
            string sMsg = CheckName(sName, 0);
            if (sMsg != "")
            {
                Message(sMsg);
                return;
            }
            // unsaved changes of the current set are kept, as before a delete
            if (Global.IsDirty && Global.StartupSetID > 0)
                DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(Global.StartupSetID), false);
            // RBDBConvert makes SetNames.ID on SQL Server a plain int (it copies the IDs): there the new set's ID is given
            if (Global.intDBType == (int)enumDBType.enumSQLServer)
                DBModule.Execute("INSERT INTO [SetNames]([ID], [Name], [PType], [AutoSelect]) SELECT ISNULL(MAX([ID]), 0) + 1, @p0, @p1, 0 FROM [SetNames]", sName, cmbType.SelectedIndex);
            else
                DBModule.Execute("INSERT INTO [SetNames]([Name], [PType], [AutoSelect]) VALUES (@p0, @p1, 0)", sName, cmbType.SelectedIndex);
            Global.StartupSetID = Convert.ToInt32(DBModule.Query("SELECT MAX([ID]) FROM [SetNames] WHERE [Name] = @p0", sName).Rows[0][0]);
            Global.StartupSetName = sName;
            DBModule.LoadGlobalArray(Global.StartupSetID);
            Global.bfrm_NewBackupSet = true;
            ReloadMainWindow();
            Logs.WriteLog("New Backup Set: " + sName, 0, 0);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
