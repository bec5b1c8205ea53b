/*
 * Switches the main window to a chosen backup set and holds the helpers that this switch and the
 * form's setup use. LoadBackupSet closes any open database connections, binds the set list, and
 * records the set's type in the Global fields. It then relabels the menus, works out the resume
 * state and refreshes the folder tree. Depending on the type, it shows either the normal folder
 * view or a separate tree for image or virtual-machine sets. LoadBackupLogMenus fills up to three
 * log entries from the audit table, and for image sets GetDiskDetails must fill DiskInfo before
 * TreeViewSetStatus_BMR and ChildTreeViewSetStatus_BMR parse it. Smaller routines map plugin
 * display names to icon indexes or temp folders, build the window caption and build the Windows
 * version string.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Management;
using LogicNP;
using LogicNP.FolderViewControl;
using Npgsql;
using MySql.Data.MySqlClient;

namespace rClient
{
    public partial class frmRbclient : Form
    {

        #region "<LoadBackupLogs>"
        /// <summary>
        /// Fills the backup-log menu with up to three dated entries for one set. It reads audit
        /// rows newest first and keeps only those that have a matching log file on disk. The menu
        /// must already hold at least three drop-down items, because slots 0 to 2 are addressed
        /// directly.
        /// </summary>
        private void LoadBackupLogMenus(Int64 lngSetNameId)
        {
            System.Data.DataTable dtResult = new System.Data.DataTable() ;
            string TActivityLog;
            // DESC ordering means the first three rows with files on disk are the three newest
            // logs.
            string sQuery2 = "SELECT [Datestamp],[Extension] FROM BackupAudit WHERE [SetNameID]=" + lngSetNameId + " ORDER BY [Datestamp] DESC";
            string sTest;
            DateTime steststr, stempdt;
            int itestcount = 0;
            // Resets to the empty state first: slot 0 reads "(none)" and is disabled, slots 1 and
            // 2 are hidden, and the parent menu is disabled. If no log file is found, the menu
            // stays this way.
            mnuBackupLogs.Enabled = false;
            mnuBackupLogs.DropDownItems[0].Visible = true;
            mnuBackupLogs.DropDownItems[0].Text = "(none)";
            mnuBackupLogs.DropDownItems[0].Enabled = false;
            mnuBackupLogs.DropDownItems[1].Visible = false;
            mnuBackupLogs.DropDownItems[2].Visible = false;
            // back-ups
            try
            {
                // A null result or zero rows leaves the reset state untouched, and the restore-log
                // check further down is skipped as well.
                dtResult = objDB.get_Data_BackupAudit(sQuery2);
                if (dtResult != null)
                {
                    if (dtResult.Rows.Count > 0)
                    {
                        for (int ix = 0; ix < dtResult.Rows.Count; ix++)
                        {
                            // The per-row try means one bad row is skipped and the loop goes on
                            // with the next row. A DBNull Datestamp is one such case, because its
                            // cast to DateTime throws.
                            try
                            {
                                stempdt = (DateTime)dtResult.Rows[ix]["Datestamp"];
                                // The log folder is LOGFolder when it is set, otherwise ClientDB,
                                // and AppendBS gives it a trailing backslash.
                                TActivityLog = (string.IsNullOrEmpty(Global.LOGFolder) ? (Common.AppendBS(Global.ClientDB)) : (Common.AppendBS(Global.LOGFolder)));
                                // Builds a wildcard such as folder\ + yyyyMMdd + Extension +
                                // "*.log", so any file whose name starts with that day and
                                // extension matches.
                                sTest = TActivityLog + stempdt.ToString("yyyyMMdd") + dtResult.Rows[ix]["Extension"] + "*.log";
                                // Dir returns an empty string when nothing matches. In that case
                                // the name is rebuilt from the day before the stamp, and that
                                // second pattern is the one tested below.
                                if (Microsoft.VisualBasic.FileSystem.Dir(sTest, Microsoft.VisualBasic.FileAttribute.Normal) == "")
                                {
                                    steststr = (DateTime)dtResult.Rows[ix]["Datestamp"];
                                    steststr = steststr.AddDays(-1);
                                    sTest = TActivityLog + steststr.ToString("yyyyMMdd") + dtResult.Rows[ix]["Extension"] + "*.log";
                                }
                                if (Microsoft.VisualBasic.FileSystem.Dir(sTest, Microsoft.VisualBasic.FileAttribute.Normal) != "")
                                {
                                    // The entry text is always the audit row's own timestamp, even
                                    // when the matching file came from the previous day's name.
                                    mnuBackupLogs.DropDownItems[itestcount].Text = stempdt.ToString();
                                    mnuBackupLogs.DropDownItems[itestcount].Visible = true;
                                    mnuBackupLogs.DropDownItems[itestcount].Enabled = true;
                                    // Tag holds the bare file name that Dir returns for the
                                    // pattern, without the folder part.
                                    mnuBackupLogs.DropDownItems[itestcount].Tag = Microsoft.VisualBasic.FileSystem.Dir(sTest, Microsoft.VisualBasic.FileAttribute.Normal);
                                    // itestcount only advances on a match, so visible entries fill
                                    // slots 0, 1, 2 in order with no gaps. The first match
                                    // overwrites the "(none)" placeholder.
                                    itestcount += 1;
                                }
                                // Stops after the third match (itestcount becomes 3), since only
                                // three slots exist.
                                if (itestcount > 2)
                                {
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // The parent menu is enabled only when at least one log was found.
                        if (itestcount > 0) mnuBackupLogs.Enabled = true;
                        // Disables the restore-log item when LOGFolder holds no RestoreLog.log_*
                        // file. This check uses LOGFolder directly, without the ClientDB fallback,
                        // and it never re-enables the item. An exception here goes to the outer
                        // catch and is only logged.
                        if (Delimon.Win32.IO.Directory.GetFiles(Global.LOGFolder, "RestoreLog.log_*").Length == 0) restoreLogToolStripMenuItem.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, together with the query text. Menu slots already
                // filled keep their state.
                Logs.WriteLog("Excp(LoadBackupLogMenus()) Ex: " + ex.Message + " : Query(LoadBackupLogMenus) : " + sQuery2, 0, 0);
            }
        }
        /// <summary>
        /// Runs the same search as LoadBackupLogMenus, but fills backupLogToolStripMenuItem and
        /// reads through objDB.get_Data. It has no per-row try, so a row whose cast fails ends the
        /// whole loop in the outer catch.
        /// </summary>
        private void LoadBackupLogMenus_OLD(Int64 lngSetNameId)
        {
            System.Data.DataTable dtResult = new System.Data.DataTable();
            string TActivityLog;
            string sQuery2 = "SELECT [Datestamp],[Extension] FROM BackupAudit WHERE [SetNameID]=" + lngSetNameId + " ORDER BY [Datestamp] DESC";
            string sTest;
            DateTime steststr,stempdt;
            int itestcount = 0;
            // Same reset as above: slot 0 shows a disabled "(none)", slots 1 and 2 are hidden, and
            // the menu is disabled.
            backupLogToolStripMenuItem.Enabled = false;
            backupLogToolStripMenuItem.DropDownItems[0].Visible = true;
            backupLogToolStripMenuItem.DropDownItems[0].Text = "(none)";
            backupLogToolStripMenuItem.DropDownItems[0].Enabled = false;
            backupLogToolStripMenuItem.DropDownItems[1].Visible = false;
            backupLogToolStripMenuItem.DropDownItems[2].Visible = false;
            try
            {
                dtResult = objDB.get_Data(sQuery2);
                if (dtResult != null)
                {
                    if (dtResult.Rows.Count > 0)
                    {
                        for (int ix = 0; ix < dtResult.Rows.Count; ix++)
                        {
                            // A DBNull stamp throws here and leaves the method. Slots filled so
                            // far stay visible, but the parent menu is not enabled, because the
                            // line that enables it is never reached.
                            stempdt =(DateTime)dtResult.Rows[ix]["Datestamp"];
                            TActivityLog = (string.IsNullOrEmpty(Global.LOGFolder) ? (Common.AppendBS(Global.ClientDB)) : (Common.AppendBS(Global.LOGFolder)));
                            sTest = TActivityLog + stempdt.ToString("yyyyMMdd") + dtResult.Rows[ix]["Extension"] + "*.log";
                            if (Microsoft.VisualBasic.FileSystem.Dir(sTest, Microsoft.VisualBasic.FileAttribute.Normal) == "")
                            {
                                steststr = (DateTime)dtResult.Rows[ix]["Datestamp"];
                                steststr = steststr.AddDays(-1);
                                sTest = TActivityLog + steststr.ToString("yyyyMMdd") + dtResult.Rows[ix]["Extension"] + "*.log";
                            }
                            if (Microsoft.VisualBasic.FileSystem.Dir(sTest, Microsoft.VisualBasic.FileAttribute.Normal) != "")
                            {
                                backupLogToolStripMenuItem.DropDownItems[itestcount].Text = stempdt.ToString();
                                backupLogToolStripMenuItem.DropDownItems[itestcount].Visible = true;
                                backupLogToolStripMenuItem.DropDownItems[itestcount].Enabled = true;
                                backupLogToolStripMenuItem.DropDownItems[itestcount].Tag = Microsoft.VisualBasic.FileSystem.Dir(sTest, Microsoft.VisualBasic.FileAttribute.Normal);
                                itestcount++;
                            }
                            if (itestcount > 2)
                            {
                                break;
                            }
                        }
                        if (itestcount > 0) backupLogToolStripMenuItem.Enabled = true;
                        // As above, this only ever disables the restore-log item, and it looks in
                        // LOGFolder alone.
                        if (Delimon.Win32.IO.Directory.GetFiles(Global.LOGFolder,"RestoreLog.log_*").Length == 0) restoreLogToolStripMenuItem.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("LoadBackupLogMenus(): " + ex.Message + " : Query(LoadBackupLogMenus) : " + sQuery2, 0, 0);
            }
        }
        #endregion
        #region "GetPluginIconIndex"
        /// <summary>
        /// Maps a plugin display name to an image index, using exact, case-sensitive string
        /// matches. For the Exchange object nodes, fTree picks the tree table or the list table.
        /// strName tells the container node (same name as the plugin) apart from its children. For
        /// example, "MailBoxes" with strName "MailBoxes" and fTree true gives ixTreeObjects[2],
        /// while a child mailbox gives ixTreeObjects[4]. Unmatched names return 0.
        /// </summary>
        private int GetPluginIconIndex(string strpluginname, bool fTree = false, string strName = "")
        {
            Icon ImagePluginIcon;
            int intIconIndex = 0;

            try
            {
                if (strpluginname == "System State")
                {
                    intIconIndex = Global.customiconsysix;
                }
                else if (strpluginname == "Active Directory")
                {
                    intIconIndex = Global.customiconadix;
                }
                else if (strpluginname == "SQL Server")
                {
                    intIconIndex = Global.customiconsqlix;
                }
                else if (strpluginname == Global.PSQL_DisplayName)
                {
                    intIconIndex = Global.customiconpsqlix;
                }
                else if (strpluginname == Global.MySQL_DisplayName)
                {
                    intIconIndex = Global.customiconmysqlix;
                }
                else if (strpluginname == "Exchange Server")
                {
                    // Loads images\server.ico from the startup folder and registers it as a new
                    // custom icon on every call, returning the index AddCustomIcon gives. If the
                    // file cannot be loaded, the exception is logged and 0 is returned.
                    ImagePluginIcon = new Icon(Common.AppendBS(Application.StartupPath) + @"images\server.ico");
                    intIconIndex = folderView1.AddCustomIcon(ImagePluginIcon);
                }
                else if (strpluginname == "SharePoint")
                {
                    intIconIndex = Global.customiconspix;
                }
                else if (strpluginname == "Exchange Server(VSS)")
                {
                    intIconIndex = Global.customiconexvssix;
                }
                else if (strpluginname == "Exchange Server-Database Level")
                {
                    intIconIndex = Global.customiconexvssix;
                }
                else if (strpluginname == "Active Directory(VSS)")
                {
                    intIconIndex = Global.customiconadvssix;
                }

                else if (strpluginname == "MailBoxes")
                {
                    if (strName == "MailBoxes")
                    {
                        if (fTree)
                        {
                            intIconIndex = Global.ixTreeObjects[2];
                        }
                        else
                        {
                            intIconIndex = Global.ixListObjects[2];
                        }
                    }
                    else
                    {
                        if (fTree)
                        {
                            intIconIndex = Global.ixTreeObjects[4];
                        }
                        else
                        {
                            intIconIndex = Global.ixListObjects[4];
                        }
                    }
                }

                else if (strpluginname == "Public Folders")
                {
                    if (strName == "Public Folders")
                    {
                        if (fTree)
                        {
                            intIconIndex = Global.ixTreeObjects[0];
                        }
                        else
                        {
                            intIconIndex = Global.ixListObjects[0];
                        }
                    }
                    else
                    {
                        if (fTree)
                        {
                            intIconIndex = Global.ixTreeObjects[3];
                        }
                        else
                        {
                            intIconIndex = Global.ixListObjects[3];
                        }
                    }
                }

                else if (strpluginname == "Address Lists")
                {
                    // Both the container and its children use slot 1 of the chosen table.
                    if (strName == "Address Lists")
                    {
                        if (fTree)
                        {
                            intIconIndex = Global.ixTreeObjects[1];
                        }
                        else
                        {
                            intIconIndex = Global.ixListObjects[1];
                        }
                    }
                    else
                    {
                        if (fTree)
                        {
                            intIconIndex = Global.ixTreeObjects[1];
                        }
                        else
                        {
                            intIconIndex = Global.ixListObjects[1];
                        }
                    }
                }
                else if (strpluginname == "Exchange Error")
                {
                    if (fTree)
                    {
                        intIconIndex = Global.ixTreeObjects[5];
                    }
                    else
                    {
                        intIconIndex = Global.ixListObjects[5];
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure, the method returns whatever intIconIndex held, which is 0
                // unless an earlier branch had assigned it.
                Logs.WriteLog("Excp in GetPluginIconIndex(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
            return intIconIndex;
        }
        #endregion

        #region "GetPluginTempPath"
        /// <summary>
        /// Returns the form's temp-folder field for a plugin display name, matched exactly. Names
        /// not listed, such as "Exchange Server-Database Level" or the Exchange object nodes,
        /// return an empty string.
        /// </summary>
        private string GetPluginTempPath(string strpluginname)
        {
            string strPath = "";

            try
            {
                if (strpluginname == "System State")
                {
                   strPath = mstrSysTempFolder;
                }
                else if (strpluginname == "Active Directory")
                {
                    strPath = mstrADTempFolder;
                }
                else if (strpluginname == "SQL Server")
                {
                    strPath = mstrSQLTempFolder;
                }
                else if (strpluginname == Global.MySQL_DisplayName)
                {
                    strPath = mstrMySQLTempFolder;
                }
                else if (strpluginname == Global.PSQL_DisplayName)
                {
                    strPath = mstrPSQLTempFolder;
                }
                else if (strpluginname == "Exchange Server")
                {
                    strPath = mstrExchTempFolder;
                }
                else if (strpluginname == "SharePoint")
                {
                    strPath = mstrSPointTempFolder;
                }
                else if (strpluginname == "Exchange Server(VSS)")
                {
                    strPath = mstrExchangeDBTempFolder;
                }
                else if (strpluginname == "Active Directory(VSS)")
                {
                    strPath = mstrADDBTempFolder;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in GetPluginTempPath(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
            return strPath;
        }
        #endregion

        #region "Load BackupSet from lngSetID"
        /// <summary>
        /// Loads the backup set with the given id and updates the window for it
        /// </summary>
        public void LoadBackupSet(int lngSetID)
        {
            // Subfolder of ClientDB that is searched for per-set resume .mdb files.
            string sDBName = "TempDB";
            FOVTreeNode ftNodeRoot, ftNodeend;

            System.Data.DataTable objDataTableBSName = null;
            // Resets the fast-pick warning flag for each newly loaded set.
            FastpickWarned = false;
            try
            {
                // Closes any shared ADODB, PostgreSQL or MySQL connection still open from the
                // previous set before the new set's table is opened at the end.
                if (Global.ADODBConnection != null)
                {
                    if (Global.ADODBConnection.State == Global.rADOConst.adStateOpen)
                    {
                        Global.ADODBConnection.Close();
                    }
                }
                if (Global.PSQLConnection != null)
                {
                    if (Global.PSQLConnection.State == System.Data.ConnectionState.Open)
                    {
                        Global.PSQLConnection.Close();
                    }
                }
                if (Global.MySQLConnection != null)
                {
                    if (Global.MySQLConnection.State == System.Data.ConnectionState.Open)
                    {
                        Global.MySQLConnection.Close();
                    }
                }

                // Fills objDataTableBSName by ref with the set list used to bind the combo box.
                DBModule.EnumcboBackupSets(ref objDataTableBSName, lngSetID, true);
                if (objDataTableBSName != null)
                {
                    if (objDataTableBSName.Rows.Count > 0)
                    {
                        // Binds the combo box with SetID as the value and SetName as the shown
                        // text, so SelectedValue can select by id.
                        cmbbackupset.DataSource = objDataTableBSName;
                        cmbbackupset.ValueMember = "SetID";
                        cmbbackupset.DisplayMember = "SetName";
                        // Only a positive id selects a set and reads its type. For zero or less,
                        // StartupSetName and the three per-type names keep their previous values.
                        if (lngSetID > 0)
                        {
                            cmbbackupset.SelectedValue = lngSetID;
                            // The set name is taken from the combo text after selection, so it is
                            // whatever SetName the bound row shows.
                            Global.StartupSetName = cmbbackupset.Text;
                            string strtype = "";
                            Global.BACKUPSET_TYPE = 0;
                            try
                            {
                                // Scans for the row whose SetID equals the id and reads its PType.
                                // If PType is empty, the scan continues and BACKUPSET_TYPE stays
                                // 0. Any conversion error is swallowed, which also leaves the type
                                // at 0.
                                for (int rowIndex = 0; rowIndex < objDataTableBSName.Rows.Count; rowIndex++)
                                {
                                    if (lngSetID == Convert.ToInt16(objDataTableBSName.Rows[rowIndex]["SetID"]))
                                    {
                                        strtype = Convert.ToString(objDataTableBSName.Rows[rowIndex]["PType"]);
                                        if (!string.IsNullOrEmpty(strtype))
                                        {
                                            Global.BACKUPSET_TYPE = Convert.ToInt16(strtype);
                                            break;
                                        }
                                    }
                                }
                            }
                            catch 
                            {

                            }
                            // Clears all three per-type names so that at most one of them holds
                            // the current set name.
                            Global.BackupSetNameBMR = "";
                            Global.BackupSetNameHyperV = "";
                            Global.BackupSetNameVMWare = "";

                            // Type 3 marks an image set, 2 a Hyper-V set and 1 a VMware set. Any
                            // other value, including 0, leaves all three names empty, and the set
                            // is shown as a normal file set.
                            if (Global.BACKUPSET_TYPE == 3)
                            {
                                Global.BackupSetNameBMR = Global.StartupSetName;
                                Logs.WriteLog("LSB: BackupSetType : Full Image Backup", 0, 0);
                            }
                            else if (Global.BACKUPSET_TYPE == 2)
                            {
                                Global.BackupSetNameHyperV = Global.StartupSetName;
                                Logs.WriteLog("LSB: BackupSetType : Hyper-V", 0, 0);
                            }
                            else if (Global.BACKUPSET_TYPE == 1)
                            {
                                Global.BackupSetNameVMWare = Global.StartupSetName;
                                Logs.WriteLog("LSB: BackupSetType : VMware", 0, 0);
                            }

                        }
                    }
                }
                // Stores the id in the registry under "BackupSet" even when no rows were returned.
                rKey.SetRegKeyValue(Global.REMOTE_BACKUP_SETTINGS, "BackupSet", lngSetID.ToString());
                cmbbackupset.DropDownWidth = Common.ComboBoxDropDownWidth(cmbbackupset);
                // The schedule label is the localized "Schedule:", then the character from
                // cCaption, then ScheduleDetails. The red "Suspended" text replaces it when the
                // set is suspended.
                lblScheduleDetails.Text = inifile.IniReadValue("MainForm", "tlstrpStatusMessage5", "Schedule:") + Common.Chr(cCaption).ToString() + Global.ScheduleDetails;
                lblScheduleDetails.ForeColor = colors.FORE_COLOR_BLACK;
                // The suspended check and the schedule and log calls below use
                // Global.StartupSetID, not the lngSetID argument. IsSuspended returns a string
                // that is compared case-insensitively to "true".
                if (DBModule.IsSuspended(Global.StartupSetID).ToLower() == "true")
                {
                    lblScheduleDetails.Text = inifile.IniReadValue("MainForm", "lblSuspended", "Suspended");
                    lblScheduleDetails.ForeColor = Color.Red;
                }
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage4", "Changing Backup Set to") + Common.Chr(cCaption).ToString() + cmbbackupset.Text);

                // Each "&" in the set name is doubled because a single "&" marks a mnemonic in
                // menu text. A set named "A&B" is shown as "Save - A&B".
                mnuSaveSet.Text = inifile.IniReadValue("MainForm", "mnuSaveSet", "Save") + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuSaveSetAs.Text = inifile.IniReadValue("MainForm", "mnuSaveas", "Save As") + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuRenameSet.Text = inifile.IniReadValue("MainForm", "mnuRenameSet", "Rename") + Common.Chr(cCaption).ToString() + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuDeleteSet.Text = inifile.IniReadValue("MainForm", "mnuDeleteSet", "Delete") + Common.Chr(cCaption).ToString() + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuOneDriveOptions.Text = inifile.IniReadValue("MainForm", "mnuOneDriveOptions", "OneDrive Options") + Common.Chr(cCaption).ToString() + " - " + cmbbackupset.Text.Replace("&", "&&");
                // The toggle's caption shows the current AutoSelect state: the "On" text when
                // enabled, the "Off" text otherwise.
                if (CBUSet.AutoSelect) mnuAutoSelectToggle.Text = (inifile.IniReadValue("MainForm", "mnuAutoSelectToggle", "AutoSelect On") + " - " + cmbbackupset.Text.Replace("&", "&&")); else mnuAutoSelectToggle.Text = inifile.IniReadValue("MainForm", "strMSG50", "AutoSelect Off") + " - " + cmbbackupset.Text.Replace("&", "&&");
                // The leading "&" makes the first letter of the caption the mnemonic key.
                mnuGlobalFilter.Text = "&" + inifile.IniReadValue("MainForm", "mnuGlobalFilter", "Edit AutoSelect") + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuRunNow.Text = inifile.IniReadValue("MainForm", "strMSG51", "Backup Now") + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuLocal.Text = inifile.IniReadValue("MainForm", "strMSG52", "Run Copy to Disk") + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuResumeLast.Text = inifile.IniReadValue("MainForm", "mnuResumeLast", "Resume Last") + " - " + cmbbackupset.Text.Replace("&", "&&");
                mnuCancelLast.Text = inifile.IniReadValue("MainForm", "mnuCancelLast", "Cancel Last") + " - " + cmbbackupset.Text.Replace("&", "&&");

                ToolStripbtnSave.ToolTipText = inifile.IniReadValue("MainForm", "mnuSaveSet", "Save") + " - " + cmbbackupset.Text.Replace("&", "&&");

                if (!Global.LockOverride)
                {
                    LockOptions();
                }
                // Hides Save As, Delete, Rename and OneDrive options for sets with these fixed
                // names, compared case-insensitively. The test is on the name, not on
                // BACKUPSET_TYPE.
                if (Global.StartupSetName.ToLower() == "full image backup" || Global.StartupSetName.ToLower() == "hyper-v" || Global.StartupSetName.ToLower() == "vmware")
                {
                    mnuSaveSetAs.Visible = false;
                    mnuDeleteSet.Visible = false;
                    mnuRenameSet.Visible = false;
                    mnuOneDriveOptions.Visible = false;
                }
                else
                {
                    mnuSaveSetAs.Visible = true;
                    mnuDeleteSet.Visible = true;
                    mnuRenameSet.Visible = true;
                    mnuOneDriveOptions.Visible = true;
                }
                try
                {
                    string _oneDriveConsumer = System.Environment.GetEnvironmentVariable("OneDriveConsumer");
                    string _oneDrive = System.Environment.GetEnvironmentVariable("OneDrive");
                    string _oneDriveCommercial = System.Environment.GetEnvironmentVariable("OneDriveCommercial");
                    // Hides OneDrive options when none of the three OneDrive environment variables
                    // is set. This can only hide the item, never show one hidden just above.
                    if (string.IsNullOrEmpty(_oneDriveConsumer) && string.IsNullOrEmpty(_oneDrive) && string.IsNullOrEmpty(_oneDriveCommercial))
                    {
                        mnuOneDriveOptions.Visible = false;
                    }
                }
                catch (Exception)
                {

                }

                // Applies the set's AutoSelect state, then loads the schedule items for the
                // current set id.
                ApplyAutoSelect(CBUSet.AutoSelect);

                CBUSet.SetScheduleItems(Global.StartupSetID);

                // plugcount still holds the value stored at the end of the previous load. In this
                // mode, Resume is offered only when both a "<id>_*.mdb" file exists in
                // ClientDB\TempDB and ResumeSet reports more than zero. For set 7, a file
                // "7_a.mdb" plus a positive ResumeSet turns Resume on, and either one alone turns
                // it off.
                if (Global.NewBackupProgress && Global.plugcount == 0)
                {
                    String sActivityLogPath;
                    sActivityLogPath = Common.AppendBS(Global.ClientDB) + Common.AppendBS(sDBName);
                    // GetFiles sits outside the inner try, so a missing TempDB folder throws into
                    // the outer catch and the rest of the load is skipped.
                    string[] fileEntries = System.IO.Directory.GetFiles(sActivityLogPath, lngSetID.ToString() + "_*.mdb");
                    try
                    {
                        if (fileEntries != null && fileEntries.Length != 0)
                            Global.ResumeFlag = true;
                        else
                            Global.ResumeFlag = false;
                        if (DBModule.ResumeSet(lngSetID, false) > 0)
                            Global.NeedsResume = true;
                        else
                            Global.NeedsResume = false;
                        
                        if (Global.ResumeFlag && Global.NeedsResume)
                            ResumeFlag(true);
                        else
                            ResumeFlag(false);
                    }
                    catch (Exception)
                    {

                    }

                }
                else
                {
                    // Outside that mode, ResumeSet alone decides whether Resume is shown.
                    if (DBModule.ResumeSet(lngSetID, false) > 0)
                        Global.NeedsResume = true;
                    else
                        Global.NeedsResume = false;
                    if (Global.NeedsResume) 
                        ResumeFlag(true);
                    else
                        ResumeFlag(false);
                }
                // When switch 9 is on and there is no lock override, Backup Now is disabled.
                // Otherwise it follows CBUSet.mRunAllowed.
                if (Common.Switch(9, false) && !Global.LockOverride)
                {
                    mnuRunNow.Enabled = false;
                }
                else
                {
                    mnuRunNow.Enabled = CBUSet.mRunAllowed;
                }

                // Runs only when the folder tree has a selection. It first recomputes the first
                // node recursively, then walks every node through GetNextNode. Nodes with an empty
                // Path or custom nodes are recomputed and rehighlighted, and a selected custom
                // node also has its file list status refreshed.
                if (folderView1.SelectedNode != null)
                {
                    ftNodeRoot = folderView1.SelectedNode;
                    ftNodeend = folderView1.GetFirstNode();
                    SetFoldersRecursive(ftNodeend, -1, false, false);
                    SetFolderHighlights(ftNodeend);

                    do
                    {
                        if (ftNodeend.Path == "" || ftNodeend.IsCustom())
                        {
                            if (ftNodeend.IsCustom() && ftNodeend.Selected)
                            {
                                SetFileListStatus(ftNodeend, -1, false);
                            }
                            SetFoldersRecursive(ftNodeend, -1, false, false);
                            SetFolderHighlights(ftNodeend);
                        }
                        // The walk ends when GetNextNode returns null.
                        ftNodeend = folderView1.GetNextNode();
                    }
                    while ((ftNodeend != null));
                }

                // Refills the log menu for the newly current set.
                LoadBackupLogMenus(Global.StartupSetID);
                // Chooses the view by comparing the combo text, trimmed and lower-cased, against
                // the per-type name filled above. An image set gets a disk tree in dTree instead
                // of the folder view.
                if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim())
                {
                    dTree.Nodes.Clear();
                    // Clears both drive trackers that TreeViewSetStatus_BMR and its final call
                    // read.
                    tempPhysicalDriveValue = "";
                    firstPhysicalDriveValue = "";
                    folderView1.Visible = false;
                    filevw.CurrentFolder = "";
                    filevw.ShowFolders = false;
                    // File check boxes are shown unless switch 2 is on without a lock override.
                    if (!Common.Switch(2, false) || Global.LockOverride) filevw.ShowCheckBoxes = true;
                    filevw.RefreshView();
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                    dTree.Visible = true;
                    dTree.CheckBoxes = false;
                    dTree.LabelEdit = false;
                    FilesLabel(Global.BackupSetNameBMR.ToString());
                    // DiskInfo must be filled before TreeViewSetStatus_BMR parses it.
                    // LoadBackupSet_BMR is called here and again at the end of every
                    // ChildTreeViewSetStatus_BMR call.
                    GetDiskDetails();
                    BindTreeView_BMR();
                    LoadBackupSet_BMR();
                    TreeViewSetStatus_BMR();

                    SetFileListStatus(folderView1.SelectedNode,-1, false);
                }
                else if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameHyperV.ToLower().Trim())
                {
                    // The virtual-machine view uses a checkable dTree. Only tempPhysicalDriveValue
                    // is reset here, not firstPhysicalDriveValue.
                    dTree.Nodes.Clear();
                    tempPhysicalDriveValue = "";
                    folderView1.Visible = false;
                    filevw.CurrentFolder = "";
                    filevw.ShowFolders = false;
                    if (!Common.Switch(2, false) || Global.LockOverride) filevw.ShowCheckBoxes = true;
                    filevw.RefreshView();
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                    dTree.Visible = true;
                    dTree.CheckBoxes = true;
                    dTree.LabelEdit = false;

                    lblContents.Text = inifile.IniReadValue("MainForm", "strMSG56", "Running Virtual Machine(s)");
                    // When the override global equals "true", compared case-insensitively, binding
                    // and loading the VM list are skipped, and the tree stays empty after Clear.
                    if (Global.OverrideHyperVBackupSet.ToLower() != "True".ToLower())
                    {
                        BindTreeView_HyperV();
                        LoadBackupSet_HyperV();
                    }
                    SetFileListStatus(folderView1.SelectedNode, -1, false);
                }
                else if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameVMWare.ToLower().Trim())
                {
                    dTree.Nodes.Clear();
                    tempPhysicalDriveValue = "";
                    folderView1.Visible = false;
                    filevw.CurrentFolder = "";
                    filevw.ShowFolders = false;
                    if (!Common.Switch(2, false) || Global.LockOverride) filevw.ShowCheckBoxes = true;
                    filevw.RefreshView();
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                    dTree.Visible = true;
                    dTree.CheckBoxes = true;
                    dTree.LabelEdit = false;

                    lblContents.Text = inifile.IniReadValue("MainForm", "strMSG56", "Running Virtual Machine(s)");                    
                    // Same override rule as the Hyper-V branch, using the VMware override global.
                    if (Global.OverrideVMwareBackupSet.ToLower() != "True".ToLower())
                    {

                        BindTreeView_VMWare();
                        LoadBackupSet_VMWare();
                    }
                    SetFileListStatus(folderView1.SelectedNode, -1, false);
                }
                else
                {
                    // A normal file set restores the folder view, hides dTree and turns off file
                    // check boxes.
                    folderView1.Visible = true;
                    filevw.ShowFolders = true;
                    dTree.Visible = false;
                    filevw.ShowCheckBoxes = false;

                    lblContents.Text = inifile.IniReadValue("MainForm", "strMSG16", "Contents of:") + " " + inifile.IniReadValue("MainForm", "strMSG55", "Computer");
                }
                ToolStripbtnViewDetails.Enabled = true;
                // Switch 2 disables Include, Exclude and Clear only. View Details and Include
                // Permission keep the states they had.
                if (Common.Switch(2, false))
                {
                    ToolStripbtnInclude.Enabled = false;
                    ToolStripbtnExclude.Enabled = false;
                    ToolStripbtnClear.Enabled = false;
                }
                else
                {
                    // For the image and virtual-machine sets, all selection buttons, including
                    // View Details, are disabled.
                    if (Global.StartupSetName.ToLower() == Global.BackupSetNameBMR.ToLower() || Global.StartupSetName.ToLower() == Global.BackupSetNameHyperV.ToLower() || Global.StartupSetName.ToLower() == Global.BackupSetNameVMWare.ToLower())
                    {
                        ToolStripbtnViewDetails.Enabled = false;
                        ToolStripbtnIncludePermission.Enabled = false;
                        ToolStripbtnInclude.Enabled = false;
                        ToolStripbtnExclude.Enabled = false;
                        ToolStripbtnClear.Enabled = false;
                    }
                    else
                    {
                        ToolStripbtnIncludePermission.Enabled = true;
                        ToolStripbtnInclude.Enabled = true;
                        ToolStripbtnExclude.Enabled = true;
                        ToolStripbtnClear.Enabled = true;
                    }
                }

                // Reopens the set table and keeps the plugin count, which the next LoadBackupSet
                // reads in its resume check.
                Global.plugcount = DBModule.OpenBackupSetTable(Global.StartupSetID);

            }
            catch (Exception ex)
            {
                // Any exception is logged and ends the load, leaving everything after the failing
                // step unchanged.
                Logs.WriteLog("Excp in LoadBackupSet(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {

            }
        }
        #endregion

        #region "SetCaption"
        /// <summary>
        /// Builds the header text from the last line of the caption file in ClientDB. A non-empty
        /// last line also becomes Global.ProductName. For a file holding "X" followed by an empty
        /// line, the last line is empty, so the stored ProductName is used instead.
        /// </summary>
        public void SetCaption()
        {
            string capFN;
            string capLine;
            string str = "";
            try
            {
                // Powered equal to 0 appends a fixed "powered by" suffix to the header. Any other
                // value leaves the suffix empty.
                if (Global.Powered == 0)
                {
                    Global.PoweredTitle = "· powered by RBackup 2009 ®";
                }
                else
                {
                    Global.PoweredTitle = "";
                }
                capFN = Common.AppendBS(Global.ClientDB) + rcaption_file;
                if (Delimon.Win32.IO.File.Exists(capFN))
                {
                    FileInfo ff = new FileInfo(capFN);
                    // A zero-length file is treated like a missing one.
                    if (ff.Length > 0)
                    {
                        using (StreamReader rdr = new StreamReader(capFN, Encoding.Default))
                        {
                            // Reads to the end so that only the last line is kept.
                            while ((capLine = rdr.ReadLine()) != null)
                            {
                                str = capLine;
                            }
                            rdr.Close();
                            rdr.Dispose();
                        }
                        if (!(string.IsNullOrEmpty(str)))
                        {
                            // Header format is: caption, space, suffix, " - ", FTPLogin.
                            lblHeader.Text = str + " " + Global.PoweredTitle + " - " + Preferences.FTPLogin;
                            Global.ProductName = str;
                        }
                        else
                        {
                            lblHeader.Text = Global.ProductName + " " + Global.PoweredTitle + " - " + Preferences.FTPLogin;
                        }
                    }
                    else
                    {
                        lblHeader.Text = Global.ProductName + " " + Global.PoweredTitle + " - " + Preferences.FTPLogin;
                    }
                }
                else
                {
                    lblHeader.Text = Global.ProductName + " " + Global.PoweredTitle + " - " + Preferences.FTPLogin;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in SetCaption(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }
        #endregion

        #region "GetOSInfo"
        /// <summary>
        /// Builds Global.WindowsVersion from WMI as Caption_vVersion, an optional _SPmajor.minor
        /// part, and _&lt;AddressWidth&gt;-bit. For example, Caption "OS", Version "1.2", service
        /// pack 0.0 and width 64 give "OS_v1.2_64-bit".
        /// </summary>
        public void GetOSInfo()
        {
            string OSInfo = "";
            string SPInfo = "";
            string OSArch = "";
            try
            {
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");

                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    // With several instances, the last one read wins. TrimEnd drops trailing
                    // spaces from Caption.
                    OSInfo = managementObject["Caption"].ToString().TrimEnd() + "_v" + managementObject["Version"].ToString();
                    SPInfo = managementObject["ServicePackMajorVersion"].ToString() + "." + managementObject["ServicePackMinorVersion"].ToString();
                }

                ManagementObjectSearcher managementObjectSearcherBit = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                foreach (ManagementObject managementObject in managementObjectSearcherBit.Get())
                {
                    // Display information for each processor.
                    OSArch = managementObject["AddressWidth"].ToString().TrimEnd() + "-bit";
                }

                // The service-pack part is left out when it reads "0.0". With 1.0 the example
                // becomes "OS_v1.2_SP1.0_64-bit".
                if (SPInfo != "0.0")
                {
                    Global.WindowsVersion = OSInfo + "_SP" + SPInfo + "_" + OSArch;
                }
                else
                {
                    Global.WindowsVersion = OSInfo + "_" + OSArch;
                }
            }
            catch (Exception ex)
            {
                // On failure, only the log is written and WindowsVersion keeps its previous value.
                Logs.WriteLog("Excp in GetOSInfo(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }
        #endregion

        /// <summary>
        /// Fills the form's DiskInfo array from GetAllLocalDrives. If that call throws, DiskInfo
        /// keeps its previous contents.
        /// </summary>
        public void GetDiskDetails()
        {
            getDiskPartition.clsDiskInfoEx g = new getDiskPartition.clsDiskInfoEx();
            try
            {
                DiskInfo = g.GetAllLocalDrives();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in GetDiskDetails(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
                g = null;
            }
        }
        /// <summary>
        /// Walks DiskInfo and calls ChildTreeViewSetStatus_BMR once for each run of entries that
        /// share the text after "\=". It compares only against the previous entry's value, so
        /// entries "P\=D0", "Q\=D0", "R\=D1" give calls for D0 and D1. The value "D0" would be
        /// called again only if it reappeared after D1.
        /// </summary>
        public void TreeViewSetStatus_BMR()
        {
            string s = "";
            try
            {
                if (DiskInfo != null && DiskInfo.Length != 0)
                {
                    for (int rowIndex = 0; rowIndex < DiskInfo.Length; rowIndex++)
                    {
                        s = DiskInfo[rowIndex];
                        if (!string.IsNullOrEmpty(s))
                        {
                            // Empty and "n/a" entries are skipped.
                            if (s != "n/a")
                            {
                                // The string split and the regex split use the same "\=" separator
                                // and give the same pieces. Only DriveSplit2 is read. An entry
                                // without the separator has no element 1, throws, and ends the
                                // loop through the catch.
                                DriveSplit1 = s.Split(new string[] { "\\=" }, StringSplitOptions.None);
                                DriveSplit2 = System.Text.RegularExpressions.Regex.Split(s, @"\\\=");
                                if (tempPhysicalDriveValue == DriveSplit2[1])
                                {
                                }
                                else
                                {
                                    tempPhysicalDriveValue = DriveSplit2[1];
                                    ChildTreeViewSetStatus_BMR(tempPhysicalDriveValue);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in TreeViewSetStatus_BMR(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
            // Runs after the loop, outside the try, with firstPhysicalDriveValue, so a failure in
            // this call is not caught here.
            ChildTreeViewSetStatus_BMR(firstPhysicalDriveValue);
        }
        /// <summary>
        /// Refreshes the file view without folders. It then adds one custom item, with the
        /// customiconfibix icon, for each DiskInfo entry whose text after "\=" equals
        /// sPhysicalDrive, labelled with the text before it. An entry "P\=D0" with sPhysicalDrive
        /// "D0" adds item "P", and a label of "n/a" is skipped.
        /// </summary>
        public void ChildTreeViewSetStatus_BMR(string sPhysicalDrive)
        {
            filevw.ShowFolders = false;
            filevw.RefreshView();
            ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
            string s = "";
            try
            {
                if (DiskInfo != null && DiskInfo.Length != 0)
                {
                    for (int rowIndex = 0; rowIndex < DiskInfo.Length; rowIndex++)
                    {
                        s = DiskInfo[rowIndex];
                        if (!string.IsNullOrEmpty(s))
                        {
                            if (s != "n/a")
                            {
                                DriveSplit1 = s.Split(new string[] { "\\=" }, StringSplitOptions.None);
                                DriveSplit2 = System.Text.RegularExpressions.Regex.Split(s, @"\\\=");
                                if (sPhysicalDrive == DriveSplit2[1])
                                {
                                    if (DriveSplit2[0] != "n/a")
                                    {
                                        filevw.AddCustomItem(DriveSplit2[0], Global.customiconfibix);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in ChildTreeViewSetStatus_BMR(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            {
            }
            // Shows the item count with culture grouping followed by the localized " Object(s)."
            // text, so 1234 shows as "1,234" in English cultures. An empty view shows "Ready".
            if (filevw.ItemCount > 0)
            {
                ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
            }
            else
            {
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
            }
            // Reloads the image set's stored selection after the items are added, on every call.
            LoadBackupSet_BMR();
        }
    }
}
