/*
 * Connects and disconnects the SQL Server, PostgreSQL, MySQL and Exchange nodes of the folder
 * view, and mirrors check marks in the backup-set tree (dTree) onto items of the file list
 * (filevw) for the BMR, Hyper-V and VMware sets. The connect handler first tries saved parameters
 * without showing anything and opens a login dialog only if they fail to load or to connect. It
 * fills the node's children only if the matching Global connection ends up open. The tree handlers
 * do nothing unless the backup-set combo text or Global.StartupSetName matches one of the special
 * set names. They pair a tree node with list items by comparing the node's ImageKey to item text,
 * either directly or through a DiskInfo entry. They then save the set. File list items are
 * addressed from 1 to ItemCount, while tree nodes are addressed from 0.
 */
using System;
using System.Drawing;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Diagnostics;
using Delimon.Win32.IO;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using Npgsql;
using MySql.Data.MySqlClient;
using System.Text.RegularExpressions;

namespace rClient
{
    public partial class frmRbclient : System.Windows.Forms.Form
    {
        /// <summary>
        /// Chooses the server type from the DisplayName of the selected folder node. All three
        /// login forms are built up front, and each branch uses the one it needs. A null selection
        /// or any other exception in a branch is only written to the log.
        /// </summary>
        private void mnusqlconnect_Click(System.Object sender, System.EventArgs e)
        {
            frmSqlServerLogin SQLLogin = new frmSqlServerLogin();
            frmExch2010Login frmExch2010login = new frmExch2010Login();
            frmPSQLLogin psqlLogin = new frmPSQLLogin();
            try
            {
                if (folderView1.SelectedNode.DisplayName == "SQL Server")
                {
                    // connect
                    if (DBModule.LoadSQLParameters(Global.StartupSetID) == true)
                    {
                        // With saved parameters loaded, it first tries a connection without
                        // showing anything. The modal login dialog appears only when that returns
                        // false, or when the parameters could not be loaded at all.
                        if (SQLLogin.SQLConnect(Global.SQLDBServer, Global.SQLDBUsername, Global.SQLDBPassword, Global.StartupSetID, false) == false)
                        {
                            SQLLogin.ShowInTaskbar = false;
                            SQLLogin.ShowDialog();
                        }
                    }
                    else
                    {
                        SQLLogin.ShowInTaskbar = false;
                        SQLLogin.ShowDialog();
                    }
                    // The numeric state 1 counts as open here and in the disconnect handler. If
                    // the dialog was cancelled or failed, the node is left untouched.
                    if ((Global.ADODBConnection != null) && (Global.ADODBConnection.State == 1))
                    {
                        // The file view is pointed at the plugin's temp path and the node's old
                        // children are cleared before the databases are loaded under it with the
                        // plugin's icon index.
                        filevw.CurrentFolder = GetPluginTempPath(folderView1.SelectedNode.DisplayName);
                        LoadNullFolders(folderView1.SelectedNode);
                        int PluginIndex = GetPluginIconIndex(folderView1.SelectedNode.DisplayName, false);
                        LoadSQLDatabases(folderView1.SelectedNode, PluginIndex);
                        SetFileListStatus(folderView1.SelectedNode, (int)Global.FileListStatus.SetOn, false);
                    }
                }

                else if (folderView1.SelectedNode.DisplayName == Global.PSQL_DisplayName)
                {
                    //PSQL Server

                    Global.PSQLServer = true;
                    // The two engine flags are set as a pair before the shared login form and
                    // LoadDatabases are used. The MySQL branch sets the opposite pair.
                    Global.MySQLServer = false;
                    // connect
                    if (DBModule.LoadParameters(Global.StartupSetID) == true)
                    {

                        if (psqlLogin.Connect(Global.PSQLDBServer, Global.PSQLDBUsername, Global.PSQLDBPassword, Global.PSQLDBPort, Global.StartupSetID, false) == false)
                        {
                            psqlLogin.ShowInTaskbar = false;
                            psqlLogin.ShowDialog();
                        }
                    }
                    else
                    {
                        psqlLogin.ShowInTaskbar = false;
                        psqlLogin.ShowDialog();
                    }
                    if ((Global.PSQLConnection != null) && (Global.PSQLConnection.State == System.Data.ConnectionState.Open))
                    {
                        filevw.CurrentFolder = GetPluginTempPath(folderView1.SelectedNode.DisplayName);
                        LoadNullFolders(folderView1.SelectedNode);
                        int PluginIndex = GetPluginIconIndex(folderView1.SelectedNode.DisplayName, false);
                        LoadDatabases(folderView1.SelectedNode, PluginIndex);
                        SetFileListStatus(folderView1.SelectedNode, (int)Global.FileListStatus.SetOn, false);
                    }
                }

                else if (folderView1.SelectedNode.DisplayName == Global.MySQL_DisplayName)
                {
                    //MySQL Server

                    Global.PSQLServer = false;
                    Global.MySQLServer = true;
                    // connect
                    if (DBModule.LoadParameters(Global.StartupSetID) == true)
                    {

                        // MySQL reuses the PostgreSQL login form and its Connect method, but
                        // passes the MySQL server, credentials and port.
                        if (psqlLogin.Connect(Global.MySQLDBServer, Global.MySQLDBUsername, Global.MySQLDBPassword, Global.MySQLDBPort, Global.StartupSetID, false) == false)
                        {
                            psqlLogin.ShowInTaskbar = false;
                            psqlLogin.ShowDialog();
                        }
                    }
                    else
                    {
                        psqlLogin.ShowInTaskbar = false;
                        psqlLogin.ShowDialog();
                    }
                    if ((Global.MySQLConnection != null) && (Global.MySQLConnection.State == System.Data.ConnectionState.Open))
                    {
                        filevw.CurrentFolder = GetPluginTempPath(folderView1.SelectedNode.DisplayName);
                        LoadNullFolders(folderView1.SelectedNode);
                        int PluginIndex = GetPluginIconIndex(folderView1.SelectedNode.DisplayName, false);
                        LoadDatabases(folderView1.SelectedNode, PluginIndex);
                        SetFileListStatus(folderView1.SelectedNode, (int)Global.FileListStatus.SetOn, false);
                    }
                }

                else if (folderView1.SelectedNode.DisplayName == "Exchange Server")
                {
                    // connect
                    if (ExchangeServer.Exch2010Connected == false)
                    {
                        // Runs only when no Exchange session exists. It tries saved parameters
                        // with empty explicit credentials first and falls back to the Exchange
                        // login dialog.
                        if (ExchangeServer.LoadExchParams())
                        {
                            if (ExchangeServer.Exch2010Connect("", "", "", false) == false)
                            {
                                frmExch2010login.ShowInTaskbar = false;
                                frmExch2010login.ShowDialog();
                            }
                        }
                        else
                        {
                            frmExch2010login.ShowInTaskbar = false;
                            frmExch2010login.ShowDialog();
                        }
                        // The flag is checked again after the attempt, so a cancelled dialog
                        // leaves the node empty.
                        if (ExchangeServer.Exch2010Connected == true)
                        {
                            LoadNullFolders(folderView1.SelectedNode);
                            LoadExch2010Root(folderView1.SelectedNode);
                            SetFoldersRecursive(folderView1.SelectedNode, -1, false);
                            SetFolderHighlights(folderView1.SelectedNode);
                            SetFileListStatus(folderView1.SelectedNode, (int)Global.FileListStatus.SetOn);
                        }
                    }
                    else
                    {
                        // If a session already exists, the Exchange tree is rebuilt without
                        // connecting again.
                        LoadNullFolders(folderView1.SelectedNode);
                        LoadExch2010Root(folderView1.SelectedNode);
                        SetFoldersRecursive(folderView1.SelectedNode, -1, false);
                        SetFolderHighlights(folderView1.SelectedNode);
                        SetFileListStatus(folderView1.SelectedNode, (int)Global.FileListStatus.SetOn);
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in mnusqlconnect_Click(): " + exc.Message.ToString());
            }
            finally
            {
            }
        }
        /// <summary>
        /// Closes every open SQL Server, PostgreSQL and MySQL connection, whichever node is
        /// selected, and clears the selected node's children. Of the node-specific branches, only
        /// the Exchange one has a body.
        /// </summary>
        private void mnusqldisconnect_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
                               // The status text comes from the MainForm section of the ini file,
                               // with a built-in default. It is cleared again once the connections
                               // are closed.
                               ShowStatusBarMessage(inifile.IniReadValue("MainForm", "strMSG4", "Disconnecting") + Common.Chr(cCaption) + "..." );

                if ((Global.ADODBConnection != null) && (Global.ADODBConnection.State == 1))
                {
                    Global.ADODBConnection.Close();
                }
                if ((Global.PSQLConnection != null) && (Global.PSQLConnection.State == System.Data.ConnectionState.Open))
                {
                    Global.PSQLConnection.Close();
                }
                if ((Global.MySQLConnection != null) && (Global.MySQLConnection.State == System.Data.ConnectionState.Open))
                {
                    Global.MySQLConnection.Close();
                }
                LoadNullFolders(folderView1.SelectedNode);
                ShowStatusBarMessage("");
                if (folderView1.SelectedNode.DisplayName == "SQL Server")
                {
                }
                else if (folderView1.SelectedNode.DisplayName == Global.MySQL_DisplayName)
                {
                }
                else if (folderView1.SelectedNode.DisplayName == Global.PSQL_DisplayName)
                {
                }
                else if (folderView1.SelectedNode.DisplayName == "Exchange Server")
                {
                    // For Exchange, one child node of the selected node is deleted and the session
                    // flag is reset, so the next connect goes through login again. If there is no
                    // such child, the exception is logged and the flag stays set.
                    folderView1.SelectedNode.GetChild(true).Delete();
                    // remove exchange databases and disconnect
                    ExchangeServer.Exch2010Connected = false;
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in mnusqldisconnect_Click(): " + exc.Message.ToString());
            }
            finally
            {
            }
        }

        #region "Treeview Events"

        /// <summary>
        /// Runs only for the BMR set. It rebinds and reloads the set for the checked node. Then,
        /// for every top-level node that shares the checked node's ImageKey, it copies that node's
        /// check state onto the file-list items named by matching DiskInfo entries. Finally it
        /// saves the set.
        /// </summary>
        private void dTree_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            string DiskEntry = "";
            try
            {
                if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim())
                {
                    BindChildTreeView_BMR(e.Node.Text);

                    LoadBackupSet_BMR();

                    for (int i = 0; i < dTree.Nodes.Count; i++)
                    {
                        if (e.Node.ImageKey == dTree.Nodes[i].ImageKey)
                        {

                            // DiskInfo entries have the form name\=key. Empty entries and the
                            // literal "n/a" are skipped.
                            if (DiskInfo != null && DiskInfo.Length > 0)
                            {
                                for (int k = 0; k < DiskInfo.Length; k++)
                                {
                                    DiskEntry = DiskInfo[k];
                                    if (!string.IsNullOrEmpty(DiskEntry))
                                    {
                                        if (DiskEntry != "n/a")
                                        {
                                            DriveSplit1 = DiskEntry.Split(new string[] { "\\=" }, StringSplitOptions.None);
                                            // The regex \\\= matches a backslash followed by "=".
                                            // For example, "Disk 1\=PHYS0" yields "Disk 1" at
                                            // index 0 and "PHYS0" at index 1. An entry without the
                                            // separator gives a one-element array, and the index 1
                                            // read throws, which is caught and logged.
                                            DriveSplit2 = Regex.Split(DiskEntry, @"\\\=");

                                            // Only entries whose key equals the checked node's
                                            // ImageKey are applied. Their name part is looked up
                                            // among the file-list item texts.
                                            if (e.Node.ImageKey == DriveSplit2[1])
                                            {
                                                for (int j = 1; j <= filevw.ItemCount; j++)
                                                {
                                                    if (DriveSplit2[0] == filevw.GetListItem(j).Text)
                                                    {
                                                        // The check state copied is that of dTree.Nodes[i],
                                                        // the top-level node with the same ImageKey, not
                                                        // necessarily e.Node itself.
                                                        if (dTree.Nodes[i].Checked == true)
                                                        {
                                                            filevw.GetListItem(j).Checked = true;
                                                        }
                                                        else
                                                        {
                                                            filevw.GetListItem(j).Checked = false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The checked node is reselected and bTreeNodeCheck is raised before the BMR
                    // set is saved with the new item states.
                    dTree.SelectedNode = e.Node;
                    bTreeNodeCheck = true;
                    SaveBackupSet_BMR();
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in dTree_AfterCheck(): " + exc.Message.ToString());
            }
            finally
            {
            }
        }


        /// <summary>
        /// For the BMR set, a click rebinds the child view to the clicked node's text, selects the
        /// node and reloads the set. Unlike AfterCheck, it does not save.
        /// </summary>
        private void dTree_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            try
            {
                if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim())
                {
                    BindChildTreeView_BMR(e.Node.Text);
                    dTree.SelectedNode = e.Node;
                    LoadBackupSet_BMR();
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in dTree_NodeMouseClick(): " + exc.Message.ToString());
            }
            finally
            {
            }
        }


        /// <summary>
        /// The BMR branch is empty because BMR check changes are handled in AfterCheck. For Hyper-V
        /// and VMware, every click copies the check state of each top-level node onto each list
        /// item whose text equals the node's ImageKey, then saves that set. This costs nodes times
        /// items comparisons.
        /// </summary>
        private void dTree_Click(object sender, System.EventArgs e)
        {
            try
            {

                if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim())
                {
                }
                else if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameHyperV.ToLower().Trim())
                {

                    for (int i = 0; i < dTree.Nodes.Count; i++)
                    {
                        for (int j = 1; j <= filevw.ItemCount; j++)
                        {
                            if (dTree.Nodes[i].ImageKey == filevw.GetListItem(j).Text)
                            {
                                if (dTree.Nodes[i].Checked == true)
                                {
                                    filevw.GetListItem(j).Checked = true;
                                }
                                else
                                {
                                    filevw.GetListItem(j).Checked = false;
                                }
                            }
                        }
                    }

                    // The save runs after the whole sync loop, so it records every item state,
                    // including those of nodes that did not change.
                    SaveBackupSet_HyperV();
                }
                else if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameVMWare.ToLower().Trim())
                {
                    for (int i = 0; i < dTree.Nodes.Count; i++)
                    {
                        for (int j = 1; j <= filevw.ItemCount; j++)
                        {
                            if (dTree.Nodes[i].ImageKey == filevw.GetListItem(j).Text)
                            {
                                if (dTree.Nodes[i].Checked == true)
                                {
                                    filevw.GetListItem(j).Checked = true;
                                }
                                else
                                {
                                    filevw.GetListItem(j).Checked = false;
                                }
                            }
                        }
                    }

                    // Same sync as Hyper-V, but the result is saved to the VMware set.
                    SaveBackupSet_VMWare();
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in dTree_Click(): " + exc.Message.ToString());
            }
            finally
            {
            }
        }


        /// <summary>
        /// Sets the tooltip of the node under the pointer to its own text. Nodes with empty text
        /// keep their tooltip.
        /// </summary>
        private void dTree_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.TreeNode currNode = null;
            try
            {
                if (cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim())
                {
                    System.Windows.Forms.TreeViewHitTestInfo hitTestInfo = dTree.HitTest(e.X, e.Y);
                    if (hitTestInfo.Node != null)
                    {
                        currNode = hitTestInfo.Node;
                        if (currNode != null)
                        {
                            if (!string.IsNullOrEmpty(currNode.Text.ToString()))
                            {
                                currNode.ToolTipText = currNode.Text;
                            }
                        }
                    }
                }
                else if (cmbbackupset.Text.ToLower() == Global.BackupSetNameVMWare.ToLower().Trim())
                {
                    System.Windows.Forms.TreeViewHitTestInfo hitTestInfo = dTree.HitTest(e.X, e.Y);
                    if (hitTestInfo.Node != null)
                    {
                        currNode = hitTestInfo.Node;
                        if (currNode != null)
                        {
                            if (!string.IsNullOrEmpty(currNode.Text.ToString()))
                            {
                                currNode.ToolTipText = currNode.Text;
                            }
                        }
                    }
                }
                else if (cmbbackupset.Text.ToLower() == Global.BackupSetNameHyperV.ToLower().Trim())
                {
                    System.Windows.Forms.TreeViewHitTestInfo hitTestInfo = dTree.HitTest(e.X, e.Y);
                    if (hitTestInfo.Node != null)
                    {
                        currNode = hitTestInfo.Node;
                        if (currNode != null)
                        {
                            if (!string.IsNullOrEmpty(currNode.Text.ToString()))
                            {
                                currNode.ToolTipText = currNode.Text;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in dTree_MouseMove(): " + exc.Message.ToString());
            }
            finally
            {
            }
        }


        /// <summary>
        /// Records that the tree has the focus by setting mFocus to 1.
        /// </summary>
        private void dTree_GotFocus(object sender, System.EventArgs e)
        {
            try
            {
                mFocus = 1;
            }
            catch (Exception exc)
            {
                Logs.WriteLog("Excp in dTree_GotFocus(): " + exc.Message.ToString());
            }
            finally
            {
            }
        }


        /// <summary>
        /// Both context items are hidden first, so they show only when a right-click lands on a
        /// node. The menu itself still opens at the cursor on an empty spot. It is offered only for
        /// the BMR set, judged by Global.StartupSetName rather than the combo text, and only when
        /// Common.Switch(2, false) is false or Global.LockOverride is set.
        /// </summary>
        private void dTree_MouseUp(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                dTreeMenuClear.Visible = false;
                dTreeMenuInclude.Visible = false;

                if (!Common.Switch(2, false) || Global.LockOverride)
                {

                    if ((Global.StartupSetName.Trim().ToLower() == Global.BackupSetNameBMR.ToLower()))
                    {
                        if (e.Button == System.Windows.Forms.MouseButtons.Right)
                        {
                            System.Drawing.Point canvasLocation = new System.Drawing.Point(e.X, e.Y);
                            System.Windows.Forms.TreeNode node = dTree.GetNodeAt(canvasLocation);

                            if (node != null)
                            {
                                // The hit node is selected only for a moment and the previous
                                // selection is restored at once, so a right-click does not move
                                // the visible selection.
                                m_OldSelectNode = dTree.SelectedNode;
                                dTree.SelectedNode = node;
                                dTreeMenuClear.Visible = true;
                                dTreeMenuInclude.Visible = true;
                                dTree.SelectedNode = m_OldSelectNode;
                                m_OldSelectNode = null;
                            }
                            dTreeMenu.Show(System.Windows.Forms.Cursor.Position);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(dTree_MouseUp()) - Ex : " + ex.Message.ToString());
            }
            finally
            {
            }
        }

        /// <summary>
        /// Checks every file-list item, then saves the BMR set and reloads it. Saving comes first
        /// so the reload shows the new state.
        /// </summary>
        private void dTreeMenuInclude_Click(object sender, EventArgs e)
        {
            try
            {

                if (Global.StartupSetName.Trim().ToLower() == Global.BackupSetNameBMR.ToLower())
                {

                    // An empty list skips the loop, but the set is still saved and reloaded.
                    if (filevw != null && filevw.ItemCount > 0)
                    {
                        for (int j = 1; j <= filevw.ItemCount; j++)
                        {
                            filevw.GetListItem(j).Checked = true;
                        }
                    }

                    SaveBackupSet_BMR();
                    LoadBackupSet_BMR();
                }

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(dTreeMenuInclude_Click()) - Ex : " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Unchecks every file-list item, returns top-level nodes whose text equals the selected
        /// node's text (ignoring case) to a regular font, then saves and reloads the BMR set. With
        /// no selected node, the comparison throws after the items are already unchecked, and the
        /// save is skipped.
        /// </summary>
        private void dTreeMenuClear_Click(object sender, EventArgs e)
        {
            try
            {

                if (Global.StartupSetName.Trim().ToLower() == Global.BackupSetNameBMR.ToLower())
                {

                    if (filevw != null && filevw.ItemCount > 0)
                    {
                        for (int j = 1; j <= filevw.ItemCount; j++)
                        {
                            filevw.GetListItem(j).Checked = false;
                        }
                    }

                    for (int i = 0; i < dTree.Nodes.Count; i++)
                    {
                        if (dTree.Nodes[i].Text.ToLower() == dTree.SelectedNode.Text.ToLower())
                        {
                            // A new Font is created for each matching node from the tree's font
                            // with Regular style.
                            dTree.Nodes[i].NodeFont = new System.Drawing.Font(dTree.Font, FontStyle.Regular);
                            dTree.Nodes[i].Text = dTree.Nodes[i].Text;
                        }
                    }

                    // Saving before reloading keeps the cleared state once the set is read back.
                    SaveBackupSet_BMR();
                    LoadBackupSet_BMR();

                }

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp(dTreeMenuClear_Click()) - Ex : " + ex.Message.ToString());
            }
        }

        #endregion
    }
}
