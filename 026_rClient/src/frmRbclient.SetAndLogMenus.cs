/*
 * Handles the main form's menu and toolbar events for backup sets and logs. It opens the newest
 * session, restore or backup log in Notepad, deletes session logs, shows modal option, logon,
 * about and set-editing dialogs, toggles AutoSelect, refreshes mailboxes and saves the current
 * set. The set combo's SelectedValueChanged handler reloads a set only while
 * Global.bSetChangeInProgress is true: GotFocus and MouseClick open that gate, and the handler
 * closes it during the reload and reopens it afterwards. frmRbclient_Activated rebuilds inifile
 * from the culture file and relabels the menus with the current set's name, and the other handlers
 * read their captions and messages through that inifile.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace rClient
{
    public partial class frmRbclient
    {
        internal System.Windows.Forms.ToolStripButton ToolStripbtnSave;
        /// <summary>
        /// Folder tree for the loaded set; after a set change its first node is passed to
        /// SetFoldersRecursive, and a node chosen from it is passed to SetFolderHighlights.
        /// </summary>
        LogicNP.FolderViewControl.FolderView folderView1;
        /// <summary>
        /// Shows the schedule text, or "Suspended" in red when the set is suspended; a trailing "+"
        /// is kept in step with the AutoSelect toggle's checked state.
        /// </summary>
        System.Windows.Forms.Label lblScheduleDetails;
        System.Windows.Forms.Label lblBackupset;
        /// <summary>
        /// SelectedValue holds the set ID and Text holds its name; many menu captions built in
        /// frmRbclient_Activated end with this Text.
        /// </summary>
        public System.Windows.Forms.ComboBox cmbbackupset;
        
        internal System.Windows.Forms.ToolStripMenuItem mnuSetMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuSaveSet;
        private System.Windows.Forms.ToolStripMenuItem mnuRenameSet;
        private System.Windows.Forms.ToolStripMenuItem mnuDeleteSet;

        private System.Windows.Forms.ToolStripMenuItem mnuAutoSelect;
        private System.Windows.Forms.ToolStripMenuItem mnuAutoSelectToggle;
        private System.Windows.Forms.ToolStripMenuItem mnuGlobalFilter;

        public System.Windows.Forms.ToolStripMenuItem mnuRunMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuRunNow;
        private System.Windows.Forms.ToolStripMenuItem mnuLocal;
        private System.Windows.Forms.ToolStripMenuItem mnuResumeLast;
        private System.Windows.Forms.ToolStripMenuItem mnuCancelLast;
        
        private System.Windows.Forms.ToolStripMenuItem mnuSelectRestore;
        
        private System.Windows.Forms.ToolStripMenuItem mnuScheduler;
        
        private System.Windows.Forms.ToolStripMenuItem mnuView;
        private System.Windows.Forms.ToolStripMenuItem backupLogToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem mnuBackupLogs;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuExit;

        /// <summary>
        /// Passed to Common.Chr to get the separator character placed between caption parts in menu
        /// texts and status messages.
        /// </summary>
        private const int cCaption = 32;
        /// <summary>
        /// Starts empty; only ToolStripbtnRefresh_Click_OLD builds mailbox paths from it, while
        /// ToolStripbtnRefresh_Click uses Global.ExchTempFolder.
        /// </summary>
        string mstrExchTempFolder = "";
        private System.Windows.Forms.ToolStripMenuItem mnuSaveSetAs;
        private System.Windows.Forms.ToolStripMenuItem mnuOneDriveOptions;

        /// <summary>
        /// Null until frmRbclient_Activated assigns it from the culture file; every IniReadValue
        /// call in these handlers goes through it.
        /// </summary>
        INIFile inifile = null;

        /// <summary>
        /// Forwards to mnuIncludePermission_Click so the toolbar button and the menu item behave
        /// the same; any exception is logged and not rethrown.
        /// </summary>
        private void ToolStripbtnIncludePermission_Click(object sender, System.EventArgs e)
        {
            try
            {
                mnuIncludePermission_Click(sender, e);
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("Excp in ToolStripbtnIncludePermission_Click(): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// frmRbclient_Activated reloads the set when Global.bfrm_NewBackupSet is true once this
        /// modal dialog closes and the main form is active again.
        /// </summary>
        private void ToolStripbtnNewSet_Click(object sender, System.EventArgs e)
        {
            frmNewBackupset frmNBC = new frmNewBackupset();
            frmNBC.ShowInTaskbar = false;
            frmNBC.ShowDialog();
        }

        private void sessionLogToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(Global.LOGFolder);
                // Opens the most recently written SessionLog file in Notepad, as the other log menus open theirs.
                // With no matching file, First throws, and the exception is logged.
                FileInfo latestLogFile = dInfo.GetFiles("SessionLog.*")
                                    .OrderByDescending(f => f.LastWriteTime)
                                    .First<FileInfo>();

                // The path is rebuilt from Global.LOGFolder through Common.AppendBS and the file's
                // Name, not taken from the FileInfo's FullName.
                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(Global.LOGFolder) + latestLogFile.Name);
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("sessionLogToolStripMenuItem_Click()" + ex.Message, 0, 0);
            }

        }

        /// <summary>
        /// The Tag of each backup-log drop-down item holds a file name relative to the log folder;
        /// with no first item the index throws and the exception is logged.
        /// </summary>
        private void log1ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;
            try
            {
                // Get name of first item in the backup log list.
                string sLogFilename = (string)backupLogToolStripMenuItem.DropDownItems[0].Tag;

                // Falls back to Global.ClientDB when Global.LOGFolder is null or empty, so a log
                // name in the Tag is looked up there instead.
                LOGPath = string.IsNullOrEmpty(Global.LOGFolder) ? Global.ClientDB : Global.LOGFolder;
                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(LOGPath) + sLogFilename);

            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("log1ToolStripMenuItem_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Same as log1ToolStripMenuItem_Click but reads the second drop-down item; with fewer than
        /// two items the index throws and the error is logged.
        /// </summary>
        private void log2ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;
            try
            {
                // Get name of second item in the backup log list.
                string sLogFilename = (string)backupLogToolStripMenuItem.DropDownItems[1].Tag;

                LOGPath = string.IsNullOrEmpty(Global.LOGFolder) ? Global.ClientDB : Global.LOGFolder;

                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(LOGPath) + sLogFilename);

            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("log2ToolStripMenuItem_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Same as log1ToolStripMenuItem_Click but reads the third drop-down item; with fewer than
        /// three items the index throws and the error is logged.
        /// </summary>
        private void log3ToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;
            try
            {
                // Get name of third item in the backup log list.
                string sLogFilename = (string)backupLogToolStripMenuItem.DropDownItems[2].Tag;

                LOGPath = string.IsNullOrEmpty(Global.LOGFolder) ? Global.ClientDB : Global.LOGFolder;

                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(LOGPath) + sLogFilename);

            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("log3ToolStripMenuItem_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Opens the restore log with the latest LastWriteTime among files matching
        /// "RestoreLog.log_*"; with none, First throws and the exception is logged.
        /// </summary>
        private void restoreLogToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(Global.LOGFolder);
                FileInfo[] files = dInfo.GetFiles("RestoreLog.log_*");

                // Get the latest restore log
                FileInfo latestLogFile = dInfo.GetFiles("RestoreLog.log_*")
                                    .OrderByDescending(f => f.LastWriteTime)
                                    .First<FileInfo>();

                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(Global.LOGFolder) + latestLogFile.Name);
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("restoreLogToolStripMenuItem_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Deletes each file matching "SessionLog*.txt" in the log folder through Delimon, logging
        /// one of two messages per file according to the Boolean Delete returns. The open handlers
        /// search "SessionLog.*", so a session log without the .txt extension is opened there but
        /// not deleted here.
        /// </summary>
        private void clearSessionLogToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;
            try
            {
                string[] sFiles = Delimon.Win32.IO.Directory.GetFiles(Global.LOGFolder, "SessionLog*.txt");
                foreach (string sFile in sFiles)
                {
                    if (Delimon.Win32.IO.File.Delete(sFile) == true)
                        Logs.WriteLog("{Click Message2}", 0, 0);
                    else
                        Logs.WriteLog("{Click Message3}", 0, 0);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("clearSessionLogToolStripMenuItem_Click(): " + ex.Message, 0, 0);
            }
        }

		/// <summary>
		/// Reloads everything for the set chosen in the combo. It updates the startup set, reloads
		/// its data, rebuilds the OneDrive folder list, closes and clears the database connections,
		/// resets the folder tree highlights and then reopens the change gate.
		/// </summary>
		private void cmbbackupset_SelectedValueChanged(System.Object sender, System.EventArgs e)
		{
            // Starts null, so the block before SetFolderHighlights always picks a node.
            LogicNP.FolderViewControl.FOVTreeNode TreeNodetoSelect = null;
            
            try
			{
                // Set changes are processed only while this flag is true. Focus on the combo (a
                // click or the keyboard) or a mouse click on it sets it, and it is cleared during
                // the reload below. Value changes raised before that, or by the reload itself,
                // pass through without reloading anything.
                if (Global.bSetChangeInProgress == true)
                {
                    // IDs are compared as strings; picking the set already loaded (SelectedValue 3
                    // with StartupSetID 3) skips the reload and only shows "Ready" at the end.
                    if (cmbbackupset.SelectedValue.ToString() != System.Convert.ToString(Global.StartupSetID))
                    { 
                        ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage9", "Changing Backup Set ..."));
				        Logs.WriteLog("Changing Backup Set ...", 0, 0);

                        // Global.StartupSetID and StartupSetName are updated before the loads so
                        // DBModule.LoadGlobalArray and LoadBackupSet work on the newly chosen set.
                        Global.StartupSetID = System.Convert.ToInt32(cmbbackupset.SelectedValue);
                        Global.StartupSetName = cmbbackupset.Text;

                        // Closed while the set reloads, so combo changes it raises are not taken
                        // as a new user choice. If an exception reaches the outer catch before the
                        // flag is reopened, it stays false until the combo next gets the focus
                        // or a mouse click.
                        Global.bSetChangeInProgress = false;                    
                    
				        // The global array is loaded before LoadBackupSet runs, and both run
				        // before the tree is reset below.
				        DBModule.LoadGlobalArray(Global.StartupSetID);
				        LoadBackupSet(Global.StartupSetID);

                        try
                        {
                            // The list is rebuilt from scratch from the lstOneDriveRootFolders
                            // entry whose SetID matches the selected value; with no match or an
                            // empty root folder it stays empty. An error here is logged and does
                            // not stop the set change.
                            Global.lstODFolders.Clear();

                            var res = Global.lstOneDriveRootFolders.FirstOrDefault(x => x.SetID.ToString() == cmbbackupset.SelectedValue.ToString());
                            if (res != null)
                            {
                                if(!string.IsNullOrEmpty(res.OneDriveRootFolder))
                                {
                                    if (res.OneDriveRootFolder.Contains("*"))
                                    {
                                        // A '*'-separated value yields one entry per piece,
                                        // skipped when an entry already ends with that piece. For
                                        // "A*", "A" is added, and the empty piece is then skipped
                                        // because every string ends with "".
                                        string[] Array = res.OneDriveRootFolder.Split('*');
                                        foreach (string sFolder in Array)
                                        {
                                            if (!Global.lstODFolders.Any(x => x.EndsWith(sFolder)))
                                            {
                                                Global.lstODFolders.Add(sFolder);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!Global.lstODFolders.Any(x => x.EndsWith(res.OneDriveRootFolder)))
                                        {
                                            Global.lstODFolders.Add(res.OneDriveRootFolder);
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logs.WriteLog("Excp(OD-SVC): " + ex.Message.ToString(), 0, 0);
                        }
                        // The count is logged whether or not the rebuild failed.
                        Logs.WriteLog("lstODFolders(SVC) Count - " + Global.lstODFolders.Count, 0, 0);
                        
                        // Clear SQL connection parameters
                        Global.SQLDBUsername = ""; Global.SQLDBPassword = ""; Global.SQLDBServer = "";

                        // Closed only when it exists and its State is 1, ADO's open state.
                        if (Global.ADODBConnection != null && Global.ADODBConnection.State == 1)
                        {
					        Global.ADODBConnection.Close();
				        }
                        // PostgreSQL and MySQL settings are cleared and open connections closed;
                        // any exception from this block is ignored.
                        try
                        {
                            // Clear PostgreSQL connection parameters
                            Global.PSQLDBServer = ""; Global.PSQLDBUsername = ""; Global.PSQLDBPassword = ""; Global.PSQLDBPort = "";

                            // Clear MySQL connection parameters
                            Global.MySQLDBServer = ""; Global.MySQLDBUsername = ""; Global.MySQLDBPassword = ""; Global.MySQLDBPort = "";

                            if (Global.PSQLConnection != null && Global.PSQLConnection.State == System.Data.ConnectionState.Open)
                            {
                                Global.PSQLConnection.Close();
                            }
                            if (Global.MySQLConnection != null && Global.MySQLConnection.State == System.Data.ConnectionState.Open)
                            {
                                Global.MySQLConnection.Close();
                            }
                        }
                        catch (Exception) { }
                        // If nothing is selected, or the selection is the SQL Server, PSQL or
                        // MySQL database node, the first node is chosen; otherwise the current
                        // selection is kept. Only the database cases also call SelectNode on the
                        // first node.
                        if (TreeNodetoSelect == null)
				        {
					        if ((folderView1.SelectedNode == null))
					        {
                                TreeNodetoSelect = folderView1.GetFirstNode();
					        }
					        else if (folderView1.SelectedNode.DisplayName == "SQL Server")
					        {
                                TreeNodetoSelect = folderView1.GetFirstNode();
                                folderView1.SelectNode(TreeNodetoSelect.Path, TreeNodetoSelect.Pidl, true);
                            }
					        else if (folderView1.SelectedNode.DisplayName == Global.PSQL_DisplayName)
					        {
                                TreeNodetoSelect = folderView1.GetFirstNode();
                                folderView1.SelectNode(TreeNodetoSelect.Path, TreeNodetoSelect.Pidl, true);
					        }
					        else if (folderView1.SelectedNode.DisplayName == Global.MySQL_DisplayName)
					        {
                                TreeNodetoSelect = folderView1.GetFirstNode();
                                folderView1.SelectNode(TreeNodetoSelect.Path, TreeNodetoSelect.Pidl, true);
					        }
					        else
					        {
                                TreeNodetoSelect = folderView1.SelectedNode;
					        }
				        }
                        // Folder states are reset from the first node down before highlights are
                        // applied from the chosen node.
                        SetFoldersRecursive(folderView1.GetFirstNode(), -1, false, false);
                        SetFolderHighlights(TreeNodetoSelect);

                        
                        // Reopened only after a successful reload; for a skipped reload the gate
                        // is not touched.
                        Global.bSetChangeInProgress = true;
                    }
                }
            }
			catch (System.Exception ex)
			{
				Logs.WriteLog("Excp in cmbbackupset_SelectedValueChanged(): " + ex.Message.ToString(), 0, 0);
			}
            // Runs after the try block, so "Ready" is shown on every exit, including closed gate,
            // same set and caught exception.
            ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
		}

		private void cmbbackupset_GotFocus(object sender, System.EventArgs e)
		{
			try
			{
                // The gate of cmbbackupset_SelectedValueChanged opens here too: Mono raises no
                // MouseClick on a DropDownList combo, and a choice made with the keyboard has none.
                Global.bSetChangeInProgress = true;
			}
			catch (System.Exception ex)
			{
				Logs.WriteLog("Excp in cmbbackupset_GotFocus(): " + ex.Message.ToString(), 0, 0);
			}
		}

		/// <summary>
		/// Opens the same gate as cmbbackupset_GotFocus for a mouse click on the combo.
		/// </summary>
		private void cmbbackupset_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
                Global.bSetChangeInProgress = true;
			}
			catch (System.Exception ex)
			{
				Logs.WriteLog("Excp in cmbbackupset_MouseClick(): " + ex.Message.ToString(), 0, 0);
			}
		}

        /// <summary>
        /// Asks for confirmation with a Yes/No box; only Yes closes the form.
        /// </summary>
        private void mnuExit_Click(object sender, System.EventArgs e)
        {
            // Reads from the "Mainform" section, spelled differently from the "MainForm" section
            // the other lookups use.
            string response = inifile.IniReadValue("Mainform", "strMSG65", "Are you sure you want to close the client?");
            System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(response, Global.ProductName,
                                                                                            System.Windows.Forms.MessageBoxButtons.YesNo,
                                                                                            System.Windows.Forms.MessageBoxIcon.Question);
            if (result == System.Windows.Forms.DialogResult.Yes)
                this.Close();
        }

        /// <summary>
        /// Shows the about box modally, kept out of the taskbar.
        /// </summary>
        private void mnuHelpAbout_Click(object sender, System.EventArgs e)
        {
            frmAbout frmAbout = new frmAbout();
            frmAbout.ShowInTaskbar = false;
            frmAbout.ShowDialog();
        }

        /// <summary>
        /// Shows the log folder dialog modally; mnuLogFolder_Click shows the same dialog.
        /// </summary>
        private void viewEditLogFolderToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            frmViewLogFolder frmVL = new frmViewLogFolder();
            frmVL.ShowInTaskbar = false;
            frmVL.ShowDialog();
        }

        /// <summary>
        /// Opens the locations dialog in the "LocalMirrorOption" mode; any exception is discarded
        /// without logging.
        /// </summary>
        private void mnuLocalMirror_Click(object sender, System.EventArgs e)
        {
            try
            {
                frmLocalLocations frmL = new frmLocalLocations("LocalMirrorOption");
                frmL.ShowInTaskbar = false;
                frmL.ShowDialog();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Opens the OneDrive dialog with "OneDriveOption"; exceptions are discarded without
        /// logging.
        /// </summary>
        private void mnuOneDrive_Click(object sender, System.EventArgs e)
        {
            try
            {
                frmOneDrive frm = new frmOneDrive("OneDriveOption");
                frm.ShowInTaskbar = false;
                frm.ShowDialog();
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// The backup locations dialog opens only if the logon dialog left a non-empty
        /// Global.mLoggedInPW. The password is cleared afterwards, so each use of this menu asks
        /// for logon again.
        /// </summary>
        private void mnuCloudServicesOptions_Click(object sender, System.EventArgs e)
        {
            frmLogon frm = new frmLogon();
            frm.ShowInTaskbar = false;
            frm.ShowDialog();

            if (!string.IsNullOrEmpty(Global.mLoggedInPW))
            {
                frmBackupLocations frmbl = new frmBackupLocations("CloudBackupOption");
                frmbl.ShowInTaskbar = false;
                frmbl.ShowDialog();
            }

            Global.mLoggedInPW = string.Empty;
        }

        /// <summary>
        /// Flips AutoSelect for the current set and keeps the schedule label's "+" suffix in step
        /// with the menu's checked state.
        /// </summary>
        private void mnuAutoSelectToggle_Click(object sender, System.EventArgs e)
        {
            string s = "";
            bool val = false;

            try
            {
                s = inifile.IniReadValue("MainForm", "strMSG35", "Are you sure you want to disable Autoselect?");
                // Turning AutoSelect off needs confirmation: Yes saves false for the set through
                // DBModule.SaveAutoSelect, and No returns before anything changes. When AutoSelect
                // is already off, nothing is saved here.
                if (CBUSet.AutoSelect)
                {
                    if (System.Windows.Forms.MessageBox.Show(s, inifile.IniReadValue("MainForm", "strMSG36", "AutoSelect"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        DBModule.SaveAutoSelect(Global.StartupSetID, val);
                    else
                        return;
                }

                // Passes the opposite of the current checked state, and the label is then updated
                // from the checked state as ApplyAutoSelect leaves it.
                ApplyAutoSelect(!mnuAutoSelectToggle.Checked);

                if (mnuAutoSelectToggle.Checked)
                {
                    // Adds "+" only if it is not already the last character, so "Schedule: Daily"
                    // becomes "Schedule: Daily+" once and repeated toggles do not stack suffixes.
                    if (Common.Right(lblScheduleDetails.Text, 1) != "+")
                    {
                        lblScheduleDetails.Text = lblScheduleDetails.Text + "+";
                    }
                }
                else
                {
                    if (Common.Right(lblScheduleDetails.Text, 1) == "+")
                    {
                        // Drops exactly one trailing character, turning "Schedule: Daily+" back
                        // into "Schedule: Daily".
                        lblScheduleDetails.Text = Common.Left(lblScheduleDetails.Text, lblScheduleDetails.Text.Length - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuAutoSelectToggle_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// frmRbclient_Activated reloads the set if Global.bfrm_AutoSelectFilters is true when the
        /// main form becomes active again.
        /// </summary>
        private void mnuGlobalFilter_Click(object sender, System.EventArgs e)
        {
            frmAutoSelectFilters frmAutoselecFilters = new frmAutoSelectFilters();
            frmAutoselecFilters.ShowInTaskbar = false;
            frmAutoselecFilters.ShowDialog();
        }

        /// <summary>
        /// With Global.LockMasterOverride set, preferences open directly. Otherwise a logon must
        /// leave Global.mLoggedInPW non-empty, and the main window is minimized before preferences
        /// opens. The password is cleared on both paths.
        /// </summary>
        private void mnuPreferences_Click(object sender, System.EventArgs e)
        {
            if (Global.LockMasterOverride == true)
            {
                frmpreferences frmP = new frmpreferences();
                frmP.ShowInTaskbar = true;
                frmP.ShowDialog();
            }
            else
            {
                frmLogon frm = new frmLogon();
                frm.ShowInTaskbar = true;
                frm.ShowDialog();

                if (!string.IsNullOrEmpty(Global.mLoggedInPW))
                {
                    WindowState = FormWindowState.Minimized;                    
                    frmpreferences frmP = new frmpreferences();
                    frmP.ShowInTaskbar = true;
                    frmP.ShowDialog();
                }
            }
            Global.mLoggedInPW = string.Empty;
        }

        /// <summary>
        /// Deletes PSMailboxes.ini first, so the ReadAllKeys fallback can only read a file created
        /// after that deletion. Each mailbox is refreshed under mstrExchTempFolder with no Exch2010
        /// check, then a completion message is shown.
        /// </summary>
        private void ToolStripbtnRefresh_Click_OLD(System.Object sender, System.EventArgs e)
        {
            string[] MailBoxes = null;
            string MailBox = "";
            string MailBoxPath = "";
			System.Data.DataTable MailboxTable = new System.Data.DataTable();

            try
            {
                try
                {
                    if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                    {
                        System.IO.File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                    }
                }
                catch (System.Exception) { }

                MailBoxes = ExchangeServer.GetMailboxes("MailBoxes", ""); //Added for exch 2010 
				if(MailBoxes == null || MailBoxes.Length == 0)
				{
					MailBoxes = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
				}
				if(MailBoxes != null && MailBoxes.Length != 0)
				{
					for(int i = 0; i < MailBoxes.Length; i++)
					{
						MailBox = MailBoxes[i].ToString();
						MailBoxPath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + MailBox;
						ManualRefreshMailBox2010(".rbexag", MailBoxPath, MailBox);
					}
                }

                System.Windows.Forms.MessageBox.Show(inifile.IniReadValue("SetModifiedDateandtime", "strMSG7", "Change completed successfully."), Global.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
			}
			catch (System.Exception ex)
			{
				Logs.WriteLog("Excp(ToolStripbtnRefresh_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
        }

		/// <summary>
		/// Rebuilds mailbox folders only when Global.Exch2010 is set; otherwise it goes straight to
		/// the completion message.
		/// </summary>
		public void ToolStripbtnRefresh_Click(System.Object sender, System.EventArgs e)
		{
			string[] MailBoxes = null;
			string MailBox = "";
			string MailBoxPath = "";
			System.Data.DataTable MailboxTable = new System.Data.DataTable();

			try
			{
				// Rebind folders to exchange databases if connected to Exch 2010
				if (Global.Exch2010)
				{
					// A connection is tried only if not already connected, no earlier connect
					// failed and LoadExchParams succeeds; the result of Exch2010Connect is not
					// checked, and mailboxes are fetched either way.
					if (ExchangeServer.Exch2010Connected == false)
					{
						if (ExchangeServer.Exch2010ConnectFailed == false)
						{
							if (ExchangeServer.LoadExchParams() == true)
							{
								if (ExchangeServer.Exch2010Connect("", "", "", false, false) == false)
								{
									
								}
							}
						}
					}

					try
					{
						// The old mailbox INI is removed so a stale list cannot feed the fallback
						// read; a failed delete is ignored.
						if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
						{
							System.IO.File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
						}
					}
					catch (System.Exception) { }


					MailBoxes = ExchangeServer.GetMailboxes("MailBoxes", ""); //Added for exch 2010 
					// The INI file is read only when GetMailboxes returns null or an empty array.
					if (MailBoxes == null || MailBoxes.Length == 0)
					{
						MailBoxes = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
					}
					if (MailBoxes != null && MailBoxes.Length != 0)
					{
						for (int i = 0; i < MailBoxes.Length; i++)
						{
							MailBox = MailBoxes[i].ToString();
							// Each mailbox path is Global.ExchTempFolder, then "MailBoxes", then
							// the mailbox name, joined with Common.AppendBS.
							MailBoxPath = Common.AppendBS(Global.ExchTempFolder) + Common.AppendBS("MailBoxes") + MailBox;
							ManualRefreshMailBox2010(".rbexag", MailBoxPath, MailBox);
						}
					}
				}

                // When Global.EIncludeFromPef is set, the message is suppressed and the flag
                // reset, so it silences only one refresh.
                if (!Global.EIncludeFromPef)
                    System.Windows.Forms.MessageBox.Show(inifile.IniReadValue("SetModifiedDateandtime", "strMSG7", "Change completed successfully."), Global.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                else
                    Global.EIncludeFromPef = false;
			}
			catch (System.Exception ex)
			{
				Logs.WriteLog("Excp(ToolStripbtnRefresh_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		} 

        /// <summary>
        /// Runs on every activation. It reloads inifile from the Culture folder for
        /// Global.strCulture, applies the culture and rebuilds captions from the current set name.
        /// It then handles the flags left by the set dialogs.
        /// </summary>
        private void frmRbclient_Activated(object sender, System.EventArgs e)
        {
            inifile = new INIFile(Common.AppendBS(Global.ClientDB) + Common.AppendBS("Culture") + Global.strCulture + ".ini");
            ChangeCulture();
            // Each "&" in the set name is doubled so the menu shows it literally instead of taking
            // it as a mnemonic; "A&B" becomes "A&&B" and displays as "A&B".
            mnuSaveSet.Text = inifile.IniReadValue("MainForm", "mnuSaveSet", "Save") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuSaveSetAs.Text = inifile.IniReadValue("MainForm", "mnuSaveas", "Save As") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuRenameSet.Text = inifile.IniReadValue("MainForm", "mnuRenameSet", "Rename") + Common.Chr(cCaption).ToString() + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuDeleteSet.Text = inifile.IniReadValue("MainForm", "mnuDeleteSet", "Delete") + Common.Chr(cCaption).ToString() + " - " + cmbbackupset.Text.Replace("&", "&&");

            //OD Addition for Onedrive
            mnuOneDriveOptions.Text = inifile.IniReadValue("MainForm", "mnuOneDriveOptions", "OneDrive Options") + Common.Chr(cCaption).ToString() + " - " + cmbbackupset.Text.Replace("&", "&&"); // OD Drive Options

            if (CBUSet.AutoSelect)
                mnuAutoSelectToggle.Text = inifile.IniReadValue("MainForm", "mnuAutoSelectToggle", "AutoSelect On") + " - " + cmbbackupset.Text.Replace("&", "&&");
            else
                mnuAutoSelectToggle.Text = inifile.IniReadValue("MainForm", "strMSG50", "AutoSelect Off") + " - " + cmbbackupset.Text.Replace("&", "&&");
            

            // The leading "&" makes the first character of this caption its keyboard mnemonic.
            mnuGlobalFilter.Text = "&" + inifile.IniReadValue("MainForm", "mnuGlobalFilter", "Edit AutoSelect") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuRunNow.Text = inifile.IniReadValue("MainForm", "strMSG51", "Backup Now") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuLocal.Text = inifile.IniReadValue("MainForm", "strMSG52", "Run Copy to Disk") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuResumeLast.Text = inifile.IniReadValue("MainForm", "mnuResumeLast", "Resume Last") + " - " + cmbbackupset.Text.Replace("&", "&&");
            mnuCancelLast.Text = inifile.IniReadValue("MainForm", "mnuCancelLast", "Cancel Last") + " - " + cmbbackupset.Text.Replace("&", "&&");

            ToolStripbtnSave.ToolTipText = inifile.IniReadValue("MainForm", "mnuSaveSet", "Save") + " - " + cmbbackupset.Text.Replace("&", "&&");
            // The label is reset to black each time, so a set that is no longer suspended loses
            // the red "Suspended" text.
            lblScheduleDetails.Text = inifile.IniReadValue("MainForm", "tlstrpStatusMessage5", "Schedule:") + Common.Chr(cCaption).ToString() + Global.ScheduleDetails; //09
            lblScheduleDetails.ForeColor = colors.FORE_COLOR_BLACK;
            // The suspended flag comes back as a string and is compared case-insensitively with
            // "true".
            if (DBModule.IsSuspended(Global.StartupSetID).ToLower() == "true")
            {
                lblScheduleDetails.Text = inifile.IniReadValue("MainForm", "lblSuspended", "Suspended");
                lblScheduleDetails.ForeColor = System.Drawing.Color.Red;
            }


            //11

            string stemp = inifile.IniReadValue("MainForm", "tlstrpStatusMessage5", "Schedule:");

            mnuSetMenu.ToolTipText = inifile.IniReadValue("MainForm", "lblBackupset", "Backupset");
            mnuSetMenu.Text = mnuSetMenu.ToolTipText;

            // Drops the last character of the schedule caption, "Schedule:" giving "Schedule"; the
            // value needs at least one character for Substring.
            mnuAutoSelect.ToolTipText = stemp.Substring(0, stemp.Length - 1);
            mnuAutoSelect.Text = mnuAutoSelect.ToolTipText;

            mnuRunMenu.ToolTipText = inifile.IniReadValue("MainForm", "mnuRunmenu", "Run Backupset");
            mnuRunMenu.Text = mnuRunMenu.ToolTipText;

            mnuSelectRestore.ToolTipText = inifile.IniReadValue("MainForm", "mnuSelectRestore", "Select files for restore...");
            mnuSelectRestore.Text = inifile.IniReadValue("MainForm", "mnuSelectRestoretxt", "Restore");

            mnuScheduler.ToolTipText = inifile.IniReadValue("MainForm", "mnuScheduler", "Options");
            mnuScheduler.Text = mnuScheduler.ToolTipText;

            mnuView.ToolTipText = inifile.IniReadValue("MainForm", "mnuView", "Log Details");
            mnuView.Text = mnuView.ToolTipText;

            mnuHelpMenu.ToolTipText = inifile.IniReadValue("MainForm", "mnuHelpMenu", "Information");
            mnuHelpMenu.Text = mnuHelpMenu.ToolTipText;


            mnuExit.ToolTipText = inifile.IniReadValue("MainForm", "mnuExit", "Exit");
            mnuExit.Text = mnuExit.ToolTipText;

            //11 end
            if (Global.bfrm_NewBackupSet == true)
            {
                // Each flag is cleared before its reload so it is acted on only once.
                Global.bfrm_NewBackupSet = false;
                LoadBackupSet(Global.StartupSetID);
            }

            if (Global.bfrm_AutoSelectFilters == true)
            {
                Global.bfrm_AutoSelectFilters = false;
                LoadBackupSet(Global.StartupSetID);
            }

            if (Global.bfrm_DeleteBackupSet == true)
            {
                Global.bfrm_DeleteBackupSet = false;

                // After a delete, DBModule.StartupSet picks the set to load from the current ID
                // before the reload.
                Global.StartupSetID = DBModule.StartupSet(Global.StartupSetID);
                LoadBackupSet(Global.StartupSetID);   
            }

            // Sync menu items follow Global.OverrideSyncMenu on every activation.
            if (Global.OverrideSyncMenu == true)
            {
                SyncMenuEnabled(true);
            }
            else
            {
                SyncMenuEnabled(false);
            }
        }

        /// <summary>
        /// Like sessionLogToolStripMenuItem_Click, but a newest log of zero length is not opened.
        /// </summary>
        private void mnuSessionLog_Click(object sender, System.EventArgs e)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(Global.LOGFolder);
                FileInfo latestLogFile = dInfo.GetFiles("SessionLog.*")
                                    .OrderByDescending(f => f.LastWriteTime)
                                    .First<FileInfo>();


                if (latestLogFile.Length > 0)
                    System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(Global.LOGFolder) + latestLogFile.Name);
            }
            catch (Exception ex)
            {
                Logs.WriteLog("mnuSessionLog_Click" + ex.Message, 0, 0);
            }
        }

        private void mnuBackupLogs_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Same as log1ToolStripMenuItem_Click but takes the Tag from the mnuBackupLogs drop-down;
        /// with no first item the error is logged.
        /// </summary>
        private void mnubackupLog1_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;
            try
            {
                // Get name of first item in the backup log list.
                string sLogFilename = (string)mnuBackupLogs.DropDownItems[0].Tag;

                LOGPath = string.IsNullOrEmpty(Global.LOGFolder) ? Global.ClientDB : Global.LOGFolder;
                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(LOGPath) + sLogFilename);

            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("mnubackupLog1_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Reads the second mnuBackupLogs item; with fewer than two items the index error is
        /// logged.
        /// </summary>
        private void mnubackupLog2_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;
            try
            {
                // Get name of second item in the backup log list.
                string sLogFilename = (string)mnuBackupLogs.DropDownItems[1].Tag;

                LOGPath = string.IsNullOrEmpty(Global.LOGFolder) ? Global.ClientDB : Global.LOGFolder;

                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(LOGPath) + sLogFilename);

            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("mnubackupLog2_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Reads the third mnuBackupLogs item; with fewer than three items the index error is
        /// logged.
        /// </summary>
        private void mnubackupLog3_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;
            try
            {
                // Get name of third item in the backup log list.
                string sLogFilename = (string)mnuBackupLogs.DropDownItems[2].Tag;

                LOGPath = string.IsNullOrEmpty(Global.LOGFolder) ? Global.ClientDB : Global.LOGFolder;

                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(LOGPath) + sLogFilename);

            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("mnubackupLog3_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Lets the user pick any .log file in the log folder and opens it in Notepad; the file is
        /// opened only when Delimon's Exists reports it present.
        /// </summary>
        private void mnuMoreLogs_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.InitialDirectory = Global.LOGFolder;
                dlg.Title = "Open Log File";
                dlg.Filter = "txt files (*.log)|*.log";
                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;
                dlg.ShowDialog();

                string file = dlg.FileName;
                if (Delimon.Win32.IO.File.Exists(file))
                    System.Diagnostics.Process.Start("notepad.exe", file);
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("mnuMoreLogs_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Same lookup as restoreLogToolStripMenuItem_Click: the newest "RestoreLog.log_*" file by
        /// LastWriteTime, with a logged exception when none exists.
        /// </summary>
        private void mnuRestoreLog_Click(object sender, System.EventArgs e)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(Global.LOGFolder);
                FileInfo[] files = dInfo.GetFiles("RestoreLog.log_*");

                // Get the latest restore log
                FileInfo latestLogFile = dInfo.GetFiles("RestoreLog.log_*")
                                    .OrderByDescending(f => f.LastWriteTime)
                                    .First<FileInfo>();

                System.Diagnostics.Process.Start("notepad.exe", Common.AppendBS(Global.LOGFolder) + latestLogFile.Name);
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("mnuRestoreLog_Click(): " + ex.Message, 0, 0);
            }
        }

        /// <summary>
        /// Deletes each "SessionLog*.txt" file like clearSessionLogToolStripMenuItem_Click, logging
        /// one of two messages per file according to Delete's result.
        /// </summary>
        private void mnuClearSLog_Click(object sender, System.EventArgs e)
        {
            string LOGPath = string.Empty;

            try
            {
                string[] sFiles = Delimon.Win32.IO.Directory.GetFiles(Global.LOGFolder, "SessionLog*.txt");
                foreach (string sFile in sFiles)
                {
                    if (Delimon.Win32.IO.File.Delete(sFile) == true)
                        Logs.WriteLog("{Click Message1}", 0, 0);
                    else
                        Logs.WriteLog("{Click Message2}", 0, 0);
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("mnuClearSLog_Click(): " + ex.Message, 0, 0);
            }
        }

        private void mnuLogFolder_Click(object sender, System.EventArgs e)
        {
            frmViewLogFolder frmVL = new frmViewLogFolder();
            frmVL.ShowInTaskbar = false;
            frmVL.ShowDialog();
        }

        private void mnuHelpMenu_Click(object sender, System.EventArgs e)
        {
            frmAbout frmAbout = new frmAbout();
            frmAbout.ShowInTaskbar = false;
            frmAbout.ShowDialog();
        }

        /// <summary>
        /// Shows the backup set edit dialog modally for renaming.
        /// </summary>
        private void mnuRenameSet_Click(object sender, System.EventArgs e)
        {
            frmEditBackupset frmEB = new frmEditBackupset();
            frmEB.ShowInTaskbar = false;
            frmEB.ShowDialog();
        }

        /// <summary>
        /// Chooses the save routine by set name, comparing trimmed and case-insensitively. "Bmr Set
        /// " matches a BackupSetNameBMR of "BMR SET", and any other name goes to DBModule.SaveSet
        /// with the type from GetCBUType. On an exception the "Saved" status is not shown and only
        /// a log entry is written.
        /// </summary>
        private void ToolStripbtnSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage1", "Saving Backup Set") + Common.Chr(cCaption).ToString() + Global.StartupSetName + "  ...");
                if (cmbbackupset.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
                {
                    SaveBackupSet_BMR();
                }
                else if (cmbbackupset.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
                {
                    SaveBackupSet_HyperV();
                }
                else if (cmbbackupset.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                {
                    SaveBackupSet_VMWare();
                }
                else
                {
                    DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(Global.StartupSetID), false);
                }
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage2", "Backup Set") + Common.Chr(cCaption).ToString() + Global.StartupSetName +
                       Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage3", "Saved"));
            }
            catch (System.Exception ex)
            {
                Logs.WriteLog("Excp(ToolStripbtnSave_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// The menu item shares the toolbar button's save logic and status messages.
        /// </summary>
        private void mnuSaveSet_Click(object sender, System.EventArgs e)
        {
            ToolStripbtnSave_Click(sender, e);
        }

        private void mnuSelectRestore_Click(object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(mnuSelectRestore_Click()) - Ex : " + ex.Message.ToString(), 0, 0);
            }
        }
    }
}
