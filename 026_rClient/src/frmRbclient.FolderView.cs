using System;
using System.Windows.Forms;
namespace rClient
{
    using System.IO;
    using System.Data.SqlClient;
    using System.Security;
    using System.ServiceProcess;
    using System.Windows.Forms.VisualStyles;
    using Delimon.Win32.IO;
    using Microsoft.VisualBasic;
    using Microsoft.Win32;
    using LogicNP.FolderViewControl;
	using Microsoft.VisualBasic.FileIO;
	using Npgsql;
    using MySql.Data.MySqlClient;
    using System.Windows.Input;
	using System.Data;
	using System.Linq;
	using System.Timers;
	using System.Security.Principal;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.Diagnostics;
    using System.Security.AccessControl;
    using System.Management;

    public partial class frmRbclient : System.Windows.Forms.Form
    {
        #region events

        /// <summary>
        /// Runs on double-click and, for the SQL Server node, the nodes named by
        /// Global.PSQL_DisplayName and Global.MySQL_DisplayName and the Exchange Server node, makes
        /// sure a connection exists before filling the node with its children. Other nodes fall
        /// through with no action, and any exception is logged and swallowed.
        /// </summary>
        private void folderView1_DoubleClick(System.Object sender, EventArgs e)
        {
            // All three login forms are created before the node type is known; at most one of them
            // is shown per call.
            frmSqlServerLogin frmSqlSrv = new frmSqlServerLogin();
            frmPSQLLogin frmPSQLSrv = new frmPSQLLogin();
            frmExch2010Login frmExch2010Srv = new frmExch2010Login();

            int lngNodeIndex = 0;
            // Icon index looked up by the node's display name and passed to LoadSQLDatabases and
            // LoadDatabases below. This call sits outside the try block, so an exception here is
            // not logged by the handler's catch.
            lngNodeIndex = GetPluginIconIndex(folderView1.SelectedNode.DisplayName.ToString(), false, "");
            try
            {

                #region DoubleClick

                //selected item is sql server
                if (folderView1.SelectedNode.Text == "SQL Server")
                {
                    // State 1 is the value this code treats as an open ADODB connection; a null
                    // connection or any other state starts a connect attempt.
                    if ((Global.ADODBConnection == null) || (Global.ADODBConnection.State != 1))
                    {
                        // When saved parameters load for the startup set, a silent connect with
                        // the loaded server, user name and password is tried first; the dialog
                        // appears only if that connect fails or the parameters cannot be loaded.
                        if (DBModule.LoadSQLParameters(Global.StartupSetID))
                        {
                            if (!frmSqlSrv.SQLConnect(Global.SQLDBServer, Global.SQLDBUsername, Global.SQLDBPassword, Global.StartupSetID))
                            {
                                frmSqlSrv.ShowInTaskbar = false;
                                // ShowDialog blocks until the login form closes; its result is not
                                // read, because the connection state is tested again below.
                                frmSqlSrv.ShowDialog();
                            }
                        }
                        else
                        {
                            frmSqlSrv.ShowInTaskbar = false;
                            frmSqlSrv.ShowDialog();
                        }

                    }
                    // Re-checked after any connect attempt or dialog, so the node is filled only
                    // when a connection actually ended up open; if the dialog closes without one,
                    // nothing is loaded.
                    if (Global.ADODBConnection != null)
                    {
                        if (Global.ADODBConnection.State == 1)
                        {
                            //fill up the sqlserver node
                            LoadNullFolders(folderView1.SelectedNode);
                            // LoadNullFolders runs first on the node, then the databases are added
                            // under it, and SetFileListStatus gets -1 and false, the same
                            // arguments every call to it in this file uses.
                            LoadSQLDatabases(folderView1.SelectedNode, lngNodeIndex);
                            SetFileListStatus(folderView1.SelectedNode, -1, false);
                        }
                    }

                }
                else if (folderView1.SelectedNode.Text == Global.PSQL_DisplayName)
                {
                    // Exactly one of the two flags is true after this branch; both are set before
                    // the connect call or dialog, and the MySQL branch below uses the same
                    // frmPSQLLogin form.
                    Global.PSQLServer = true;
                    Global.MySQLServer = false;
                    if ((Global.PSQLConnection == null) || (Global.PSQLConnection.State != System.Data.ConnectionState.Open))
                    {
                        if (DBModule.LoadParameters(Global.StartupSetID))
                        {
                            // Connect receives the saved server, user name, password and port;
                            // unlike the SQL Server path, openness here is tested with
                            // System.Data.ConnectionState.Open.
                            if (!frmPSQLSrv.Connect(Global.PSQLDBServer, Global.PSQLDBUsername, Global.PSQLDBPassword, Global.PSQLDBPort, Global.StartupSetID))
                            {
                                frmPSQLSrv.ShowInTaskbar = false;
                                frmPSQLSrv.ShowDialog();
                            }
                        }
                        else
                        {
                            frmPSQLSrv.ShowInTaskbar = false;
                            frmPSQLSrv.ShowDialog();
                        }

                    }

                    // Filled through LoadDatabases, the loader shared with the MySQL node, rather
                    // than LoadSQLDatabases.
                    if ((Global.PSQLConnection != null) && (Global.PSQLConnection.State == System.Data.ConnectionState.Open))
                    {
                        //fill up the psql node
                        LoadNullFolders(folderView1.SelectedNode);
                        LoadDatabases(folderView1.SelectedNode, lngNodeIndex);
                        SetFileListStatus(folderView1.SelectedNode, -1, false);
                    }
                }
                else if (folderView1.SelectedNode.Text == Global.MySQL_DisplayName)
                {
                    // Mirrors the branch above with the flags swapped, the MySQL credentials and
                    // port passed to the same login form, and Global.MySQLConnection tested
                    // instead.
                    Global.PSQLServer = false;
                    Global.MySQLServer = true;

                    if ((Global.MySQLConnection == null) || (Global.MySQLConnection.State != System.Data.ConnectionState.Open))
                    {
                        if (DBModule.LoadParameters(Global.StartupSetID))
                        {
                            if (!frmPSQLSrv.Connect(Global.MySQLDBServer, Global.MySQLDBUsername, Global.MySQLDBPassword, Global.MySQLDBPort, Global.StartupSetID))
                            {
                                frmPSQLSrv.ShowInTaskbar = false;
                                frmPSQLSrv.ShowDialog();
                            }
                        }
                        else
                        {
                            frmPSQLSrv.ShowInTaskbar = false;
                            frmPSQLSrv.ShowDialog();
                        }
                    }

                    if ((Global.MySQLConnection != null) && (Global.MySQLConnection.State == System.Data.ConnectionState.Open))
                    {
                        //fill up the mysql node
                        LoadNullFolders(folderView1.SelectedNode);
                        LoadDatabases(folderView1.SelectedNode, lngNodeIndex);
                        SetFileListStatus(folderView1.SelectedNode, -1, false);
                    }
                }

                else if (folderView1.SelectedNode.DisplayName == "Exchange Server")
                {
                    //selected item is exchange

                    if (!ExchangeServer.Exch2010Connected)
                    {
                        // Once a connect has been flagged as failed, double-click makes no new
                        // attempt and only points the user to the right-click Connect item.
                        if (!ExchangeServer.Exch2010ConnectFailed)
                        {

                            // LoadExchParams reports whether saved Exchange parameters are
                            // available; only then is Exch2010Connect tried without showing the
                            // dialog.
                            if (ExchangeServer.LoadExchParams())
                            {
                                if (!ExchangeServer.Exch2010Connect())
                                {
                                    frmExch2010Srv.ShowInTaskbar = false;
                                    frmExch2010Srv.ShowDialog();
                                }
                            }
                            else
                            {
                                frmExch2010Srv.ShowInTaskbar = false;
                                frmExch2010Srv.ShowDialog();
                            }
                            // Tested again after the attempt or dialog, so root folders are loaded
                            // only when the connection succeeded.
                            if (ExchangeServer.Exch2010Connected)
                            {
                                //load the root folders
                                LoadNullFolders(folderView1.SelectedNode);
                                LoadExch2010Root(folderView1.SelectedNode);
                                SetFileListStatus(folderView1.SelectedNode, -1, false);
                            }
                        }
                        else
                        {
                            // The status text is read from the MainForm section of the ini file,
                            // with the English text passed as the fallback value.
                            ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage10", "Right Click and Select Connect to Connect to Exchange Server"));
                        }
                    }
                    else
                    {
                        //exchange already connected
                        //load the root folders
                        LoadNullFolders(folderView1.SelectedNode);
                        // Already connected, so the root folders are reloaded on each double-click
                        // without any connection work.
                        LoadExch2010Root(folderView1.SelectedNode);
                        SetFileListStatus(folderView1.SelectedNode, -1, false);
                    }

                }
                else if (folderView1.SelectedNode.DisplayName == "SharePoint")
                {

                }



                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged at level 0 and not rethrown, so a load that fails partway
                // leaves the node as far as it got.
                Logs.WriteLog("Excp in folderView1_DoubleClick(): " + ex.Message.ToString(), 0);
            }
            finally
            {
            }

        }

        /// <summary>
        /// Nothing is done on a plain click; selection work happens in NodeClick and AfterSelect.
        /// </summary>
        private void folderView1_Click(System.Object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_Click(): " + ex.Message.ToString(), 0);
            }
            finally
            {
            }
        }

        private void folderView1_PopupContextMenu(System.Object sender, LogicNP.FolderViewControl.PopupContextMenuEventArgs e)
        {
            try
            {
                #region Context Menu

                // Empties the shell context menu the control would show, so none of its own items
                // appear; the form's mnuselect menu is shown from NodeRightClick instead.
                e.ShellMenu.Clear();
                #endregion
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_PopupContextMenu(): " + ex.Message.ToString(), 0);
            }
            finally
            {

            }

        }

        /// <summary>
        /// Expansion is never cancelled here, since the try block is empty.
        /// </summary>
        private void folderView1_BeforeExpand(System.Object sender, LogicNP.FolderViewControl.FolderViewCancelEventArgs e)
        {

            try
            {

            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_BeforeExpand(): " + ex.Message.ToString(), 0);
            }
            finally
            {

            }
        }

        private void folderView1_GotFocus(System.Object sender, System.EventArgs e)
        {
            try
            {
                // mFocus becomes 1 whenever the tree gains focus; NodeClick sets the same value.
                mFocus = 1;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_GotFocus(): " + ex.Message.ToString(), 0);
            }
            finally
            {

            }

        }

        /// <summary>
        /// Central selection handler: sets the include, exclude, clear and permission controls for
        /// the new node, and for custom nodes connects on demand and fills filevw with that node's
        /// items. Its finally block always calls filevw_CurrentFolderChanged, even after an
        /// exception or an early return.
        /// </summary>
        private void folderView1_AfterSelect(System.Object sender, LogicNP.FolderViewControl.FolderViewEventArgs e)
        {
            var lngNodeIndex = 0;
            // Login forms are created on every selection, before it is known whether a custom
            // server node is selected.
            frmSqlServerLogin frmSqlSrv = new frmSqlServerLogin();
            frmExch2010Login frmExch2010Srv = new frmExch2010Login();
            frmPSQLLogin frmPSQLSrv = new frmPSQLLogin();

            // While Common.Switch(2, false) is true, the include, exclude and clear buttons are
            // disabled for every node; otherwise only custom nodes change them, and non-custom
            // nodes keep whatever states earlier selections left.
            if (Common.Switch(2, false))
            {
                ToolStripbtnInclude.Enabled = false;
                ToolStripbtnExclude.Enabled = false;
                ToolStripbtnClear.Enabled = false;
            }
            else
            {
                if (folderView1.SelectedNode.IsCustom())
                {
                    // The Exchange Server root is the one custom node that never enables these
                    // three buttons here.
                    if (folderView1.SelectedNode.DisplayName == "Exchange Server")
                    {
                        ToolStripbtnInclude.Enabled = false;
                        ToolStripbtnExclude.Enabled = false;
                        ToolStripbtnClear.Enabled = false;
                    }
                    else
                    {
                        ToolStripbtnInclude.Enabled = true;
                        ToolStripbtnExclude.Enabled = true;
                        ToolStripbtnClear.Enabled = true;
                    }
                }
            }

            #region AfterSelect
            try
            {
                //selected item is one of the custom nodes
                if (folderView1.SelectedNode.Path.ToString() == "" || Common.Left(folderView1.SelectedNode.Path, 3) == @"::{")
                {
                    // Custom nodes and shell virtual folders, whose path is empty or begins with
                    // the ::{ class-ID prefix, show their text in the files label and disable
                    // Back; real paths show the full path and enable Back.
                    FilesLabel(e.Node.Text);
                    ToolStripbtnBack.Enabled = false;
                }
                else
                {
                    FilesLabel(e.Node.Path);
                    ToolStripbtnBack.Enabled = true;
                }

                //check to see if the path is like c:\ or .zip file
                if ((folderView1.SelectedNode.Path.Length == 3 && Common.Right(folderView1.SelectedNode.Path.ToString(), 2) == ":\\") || Common.Right(folderView1.SelectedNode.Path.ToString(), 4) == ".zip" || Common.Right(folderView1.SelectedNode.Path.ToString(), 4) == ".rar")
                {
                    // do not allow to include/exclude a complete volume or a .zip file using poermissions mode
                    mnuIncludePermission.Visible = false;
                    // Reached for a drive root, where a three-character path ends in :\ as in C:\,
                    // and for paths ending in .zip or .rar.
                    ToolStripbtnIncludePermission.Enabled = false;
                }
                else
                {
                    mnuIncludePermission.Visible = true;
                    ToolStripbtnIncludePermission.Enabled = true;

                    // For other paths, permission selection is withdrawn again while
                    // Common.Switch(2, false) holds, unless Global.LockOverride is set.
                    if (Common.Switch(2, false) && !Global.LockOverride)
                    {
                        ToolStripbtnIncludePermission.Enabled = false;
                        mnuIncludePermission.Visible = false;
                    }

                }


                //check to see if the path is like sql or Exchange
                if ((folderView1.SelectedNode.Text == "SQL Server") || (folderView1.SelectedNode.Text == Global.MySQL_DisplayName) || (folderView1.SelectedNode.Text == Global.PSQL_DisplayName) || (folderView1.SelectedNode.Text == "Computer") || (Common.Left(folderView1.SelectedNode.Path, 3) == @"::{") || (folderView1.SelectedNode.Text == "System State") || (folderView1.SelectedNode.Text == "Exchange Server") || (folderView1.SelectedNode.Text == "SharePoint") || folderView1.SelectedNode.Text == "MailBoxes")
                {
                    //do not allow to include/exclude these nodes using permissions mode
                    ToolStripbtnIncludePermission.Enabled = false;
                    // Named server and system nodes and any ::{ shell folder also lose the
                    // Properties item; this runs after the checks above, so it overrides whatever
                    // they enabled.
                    mnuIncludePermission.Visible = false;
                    mnuProperties.Visible = false;
                }

                //check to see if the path is sql/psql/mysql to disable permissions
                if ((folderView1.SelectedNode.Text == Global.PSQL_DisplayName) | (folderView1.SelectedNode.Text == Global.MySQL_DisplayName))
                {
                    ToolStripbtnIncludePermission.Enabled = false;
                    mnuIncludePermission.Visible = false;
                    mnuProperties.Visible = false;
                }

                // RefreshTree runs on every selection, before any of the custom-node loading
                // below.
                folderView1.RefreshTree();

                //Check to see if the selected node is a custom node
                if (folderView1.SelectedNode.IsCustom())
                {
                    //if selected node is custom node, then disable the include/exclude permission button/menu and 
                    //change display to file view mode
                    ToolStripbtnIncludePermission.Enabled = false;
                    // The file list is detached from the tree while custom items are loaded and is
                    // attached again near the end of this block.
                    folderView1.FileView = null;

                    //set lngNodeIndex to the index of the correct icon
                    lngNodeIndex = GetPluginIconIndex(folderView1.SelectedNode.DisplayName.ToString(), false, "");

                    //set files folder location
                    filevw.CurrentFolder = GetPluginTempPath(folderView1.SelectedNode.DisplayName);
                    // filevw.CurrentFolder now points at the plugin's temp path; LoadNullFolders
                    // then runs once here for every custom node, whereas the double-click handler
                    // calls it inside each server branch.
                    LoadNullFolders(folderView1.SelectedNode);

                    // Processes pending window messages so the UI changes made so far are painted
                    // before the connect and load calls below.
                    System.Windows.Forms.Application.DoEvents();
                    // check to see if the selected node is sql server or exchange server
                    if (folderView1.SelectedNode.DisplayName == "SQL Server")
                    {

                        // Same connect-or-prompt sequence as on double-click, but matched on
                        // DisplayName rather than Text.
                        if ((Global.ADODBConnection == null) || (Global.ADODBConnection.State != 1))
                        {
                            if (DBModule.LoadSQLParameters(Global.StartupSetID))
                            {
                                if (!frmSqlSrv.SQLConnect(Global.SQLDBServer, Global.SQLDBUsername, Global.SQLDBPassword, Global.StartupSetID))
                                {
                                    frmSqlSrv.ShowInTaskbar = false;
                                    frmSqlSrv.ShowDialog();
                                }
                            }
                            else
                            {
                                frmSqlSrv.ShowInTaskbar = false;
                                frmSqlSrv.ShowDialog();
                            }


                        }
                        if (Global.ADODBConnection != null)
                        {
                            if (Global.ADODBConnection.State == 1)
                            {
                                //fill up the sqlserver node
                                LoadSQLDatabases(folderView1.SelectedNode, lngNodeIndex);
                                SetFileListStatus(folderView1.SelectedNode, -1, false);
                            }
                        }

                    }
                    else if (folderView1.SelectedNode.DisplayName == Global.PSQL_DisplayName)
                    {
                        // The flags are set before connecting, exactly as on the double-click
                        // path.
                        Global.PSQLServer = true;
                        Global.MySQLServer = false;
                        if ((Global.PSQLConnection == null) || (Global.PSQLConnection.State != System.Data.ConnectionState.Open))
                        {
                            if (DBModule.LoadParameters(Global.StartupSetID))
                            {
                                if (!frmPSQLSrv.Connect(Global.PSQLDBServer, Global.PSQLDBUsername, Global.PSQLDBPassword, Global.PSQLDBPort, Global.StartupSetID))
                                {
                                    frmPSQLSrv.ShowInTaskbar = false;
                                    frmPSQLSrv.ShowDialog();
                                }
                            }
                            else
                            {
                                frmPSQLSrv.ShowInTaskbar = false;
                                frmPSQLSrv.ShowDialog();
                            }

                        }

                        if ((Global.PSQLConnection != null) && (Global.PSQLConnection.State == System.Data.ConnectionState.Open))
                        {
                            //fill up the psql node
                            LoadDatabases(folderView1.SelectedNode, lngNodeIndex);
                            SetFileListStatus(folderView1.SelectedNode, -1, false);
                        }

                    }
                    else if (folderView1.SelectedNode.DisplayName == Global.MySQL_DisplayName)
                    {
                        Global.PSQLServer = false;
                        Global.MySQLServer = true;

                        if ((Global.MySQLConnection == null) || (Global.MySQLConnection.State != System.Data.ConnectionState.Open))
                        {
                            if (DBModule.LoadParameters(Global.StartupSetID))
                            {
                                if (!frmPSQLSrv.Connect(Global.MySQLDBServer, Global.MySQLDBUsername, Global.MySQLDBPassword, Global.MySQLDBPort, Global.StartupSetID))
                                {
                                    frmPSQLSrv.ShowInTaskbar = false;
                                    frmPSQLSrv.ShowDialog();
                                }
                            }
                            else
                            {
                                frmPSQLSrv.ShowInTaskbar = false;
                                frmPSQLSrv.ShowDialog();
                            }

                        }

                        if ((Global.MySQLConnection != null) && (Global.MySQLConnection.State == System.Data.ConnectionState.Open))
                        {

                            //fill up the mysql node
                            LoadDatabases(folderView1.SelectedNode, lngNodeIndex);
                            SetFileListStatus(folderView1.SelectedNode, -1, false);
                        }

                    }
                    // check to see if the selected node is the exchange node
                    else if (folderView1.SelectedNode.DisplayName == "Exchange Server")
                    {
                        //selected item is exchange node

                        if (!ExchangeServer.Exch2010Connected)
                        {
                            // A previously failed Exchange connect is not retried on selection;
                            // only a status message is shown.
                            if (!ExchangeServer.Exch2010ConnectFailed)
                            {

                                if (ExchangeServer.LoadExchParams())
                                {
                                    if (!ExchangeServer.Exch2010Connect())
                                    {
                                        frmExch2010Srv.ShowInTaskbar = false;
                                        frmExch2010Srv.ShowDialog();
                                    }
                                }
                                else
                                {
                                    frmExch2010Srv.ShowInTaskbar = false;
                                    frmExch2010Srv.ShowDialog();
                                }
                                if (ExchangeServer.Exch2010Connected)
                                {
                                    // After the root folders load, SetFoldersRecursive and
                                    // SetFolderHighlights apply status to the subtree before the
                                    // file-list status is set, steps the double-click handler does
                                    // not take.
                                    LoadExch2010Root(folderView1.SelectedNode);
                                    SetFoldersRecursive(folderView1.SelectedNode, -1, false);
                                    SetFolderHighlights(folderView1.SelectedNode);
                                    SetFileListStatus(folderView1.SelectedNode, -1, false);
                                }
                            }
                            else
                            {
                                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage10", "Right Click and Select Connect to Connect to Exchange Server"));
                            }
                        }
                        else
                        {
                            // When already connected, the root is reloaded and statuses are
                            // applied again on each selection.
                            LoadExch2010Root(folderView1.SelectedNode);
                            SetFoldersRecursive(folderView1.SelectedNode, -1, false);
                            SetFolderHighlights(folderView1.SelectedNode);
                            SetFileListStatus(folderView1.SelectedNode, -1, false);
                        }

                    }
                    else if (folderView1.SelectedNode.DisplayName == "SharePoint")
                    {

                    }
                    // check to see if the selected node has user data property set. if it is, then it is programatically added node
                    else if (folderView1.SelectedNode.UserData.ToString() != "" && Common.CheckSPUserData(folderView1.SelectedNode.UserData.ToString()))
                    {
                        // allow to include/exclude in a vol. Browser style view allows for this.


                    }
                    else if (folderView1.SelectedNode.UserData.ToString() != "" && Common.CheckUserData(folderView1.SelectedNode.UserData.ToString()))
                    {
                        // For a node whose UserData passes Common.CheckUserData, the loop climbs
                        // parent by parent until it meets the node whose DisplayName equals the
                        // selected node's UserData, building the relative path along the way.
                        FOVTreeNode tempNode;
                        tempNode = folderView1.SelectedNode;
                        string parentNodeDispalyName = "";
                        while (tempNode.DisplayName != folderView1.SelectedNode.UserData.ToString())
                        {
                            // Reaching the Exchange Server root means no ancestor matched
                            // UserData, so an error item is added to the file list and the handler
                            // returns; the finally block still runs filevw_CurrentFolderChanged.
                            if (tempNode.DisplayName == "Exchange Server")
                            {
                                Logs.WriteLog("Error in finding the Selected Node, Restart the client and try again", 0);
                                filevw.AddCustomItem("Error in Opening Object", lngNodeIndex);
                                filevw.GetItemFromName("Error in Opening Object").UserData = "";
                                return;
                            }
                            // Each step prepends the current name and a backslash, and the first
                            // step adds no separator. Example: selecting Sub under Inbox under the
                            // node named in UserData gives Sub, then Inbox\Sub, and the loop stops
                            // at the matching node, whose own name is not included.
                            parentNodeDispalyName = tempNode.DisplayName + (parentNodeDispalyName == "" ? "" : "\\") + parentNodeDispalyName;
                            tempNode = tempNode.Parent;
                            System.Windows.Forms.Application.DoEvents();
                        }

                        // selected item is a subnode of Exchange/Sql Server
                        LoadExch2010Tables(folderView1.SelectedNode, parentNodeDispalyName);
                        // LoadExch2010Tables receives the selected node and the relative path
                        // built above, followed by the same status and highlight calls used for
                        // the Exchange root.
                        SetFoldersRecursive(folderView1.SelectedNode, -1, false);
                        SetFolderHighlights(folderView1.SelectedNode);
                        SetFileListStatus(folderView1.SelectedNode, -1, false);
                    }
                    else
                    {
                        // Any other custom node gets a single file-list item named after itself,
                        // with the plugin icon and an empty UserData.
                        filevw.AddCustomItem(folderView1.SelectedNode.DisplayName, lngNodeIndex);
                        filevw.GetItemFromName(folderView1.SelectedNode.DisplayName).UserData = "";
                        SetFileListStatus(folderView1.SelectedNode, -1, false);
                    }
                    // Attaches the filled list back to the tree; the status bar then shows the
                    // item count, or Ready when the list is empty.
                    folderView1.FileView = filevw;
                    if (filevw.ItemCount > 0)
                    {
                        // The n0 format groups digits with no decimals, so 1234 items read 1,234
                        // under a culture that uses commas, followed by the character Common.Chr
                        // returns for cCaption and the localized Object(s) text.
                        ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
                    }
                    else
                    {
                        ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // The exception is only logged; the finally block below still refreshes the
                // file-list state.
                Logs.WriteLog("Excp in folderView1_AfterSelect(): " + ex.Message.ToString(), 0);
            }
            finally
            {
                // Runs on every exit from this handler, so button and status-bar updates always
                // follow a selection.
                filevw_CurrentFolderChanged(sender, e);
            }
        }

        /// <summary>
        /// Runs for each node the tree adds and decides whether to keep it, deleting reparse points
        /// when the OneDrive override is off, links whose target check succeeds when Global.IsVista
        /// is set, global-filter matches, and .zip or .cab paths. Kept nodes get stored status when
        /// Global.StartupSetID is non-zero.
        /// </summary>
        private void folderView1_NodeAdd(System.Object sender, LogicNP.FolderViewControl.FolderViewEventArgs e)
        {
            Logs.WriteLog("folderView1_NodeAdd() - Node.Path: " + e.Node.Path, 2);

            Delimon.Win32.IO.FileAttributes fileAttributes;
            try
            {
                // The FldV_NA letters trace how far processing got; each deletion is logged at
                // level 2 with a DEL- prefix and the path.
                Logs.WriteLog("FldV_NA(A)", 0);

                // With the OneDrive override on, paths containing onedrive in any case skip the
                // reparse-point test, and other reparse points are only logged, never deleted.
                if (Global.IsOneDriveFolderOverride)
                {
                    Logs.WriteLog("FldV_NA(B)", 0);

                    if (!(e.Node.Path.ToLower().Contains("onedrive")))
                    {
                        Logs.WriteLog("FldV_NA(C)", 0);

                        fileAttributes = Delimon.Win32.IO.File.GetAttributes(e.Node.Path.ToString());
                        if (fileAttributes.HasFlag(Delimon.Win32.IO.FileAttributes.ReparsePoint))
                        {
                            // Looks for any entry of Global.lstODFolders contained in the path,
                            // compared case-insensitively; FirstOrDefault gives null when none
                            // matches, and only then is anything logged.
                            string str = (Global.lstODFolders.FirstOrDefault(x => e.Node.Path.ToLower().Contains(x.ToLower())));
                            if (str == null)
                            {
                                if (!(string.IsNullOrWhiteSpace(e.Node.Path)))
                                {
                                    // An unlisted reparse point is logged unless its path ends
                                    // exactly in \Dropbox, a case-sensitive test.
                                    if (!(e.Node.Path.EndsWith(@"\Dropbox")))
                                    {
                                        Logs.WriteLog("FldV_NA(C1) " + e.Node.Path, 2);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Logs.WriteLog("FldV_NA(D)", 0);
                    // With the override off, any node whose attributes include ReparsePoint is
                    // removed and processing stops for it.
                    fileAttributes = Delimon.Win32.IO.File.GetAttributes(e.Node.Path.ToString());
                    if (fileAttributes.HasFlag(Delimon.Win32.IO.FileAttributes.ReparsePoint))
                    {
                        Logs.WriteLog("DEL-FldV_NA(D1) " + e.Node.Path, 2);
                        e.Node.Delete();
                        return;
                    }
                }

                Logs.WriteLog("FldV_NA(E)", 0);

                if (Global.IsVista)
                {
                    Logs.WriteLog("FldV_NA(F)", 0);

                    // The Link bit is masked out of the node attributes; when it is set and
                    // Common.GetLinkTarget returns true for the path, the node is deleted.
                    if ((e.Node.GetAttributes(LogicNP.FolderViewControl.NodeAttributes.Link) & LogicNP.FolderViewControl.NodeAttributes.Link) != 0)
                    {
                        if (Common.GetLinkTarget(e.Node.Path.ToString()))
                        {
                            Logs.WriteLog("DEL-FldV_NA(F1) " + e.Node.Path, 2);
                            e.Node.Delete();
                            return;
                        }
                    }
                }

                Logs.WriteLog("FldV_NA(G)", 0);

                // Global filters are applied only to a non-empty path, which is passed through
                // Common.AppendBS before matching.
                if (!(string.IsNullOrEmpty(e.Node.Path.ToString())))
                {
                    if (Global.GlobalFilters)
                    {
                        if (Common.CheckGlobalFilters(Common.AppendBS(e.Node.Path.ToString())))
                        {
                            Logs.WriteLog("DEL-FldV_NA(G1) " + e.Node.Path, 2);
                            e.Node.Delete();
                            return;
                        }
                    }
                }

                Logs.WriteLog("FldV_NA(H)", 0);

                // The path is lower-cased before the extension test, so .zip and .cab nodes are
                // removed in any letter case.
                if (Common.Right(e.Node.Path.ToLower(), 4) == ".zip" || Common.Right(e.Node.Path.ToLower(), 4) == ".cab")
                {
                    Logs.WriteLog("DEL-FldV_NA(H1) " + e.Node.Path, 2);
                    e.Node.Delete();
                    return;
                }

                Logs.WriteLog("FldV_NA(I)", 0);

                // Status restoration is skipped when StartupSetID is 0; otherwise SetFolderStatus
                // runs with -1 and true, then SetFolderHighlights marks the node.
                if (Global.StartupSetID != 0)
                {
                    // Call SetFolderStatus recursively to set nodes status based on existing constraints only if startupsetid <> 0.
                    SetFolderStatus(e.Node, -1, true);
                    SetFolderHighlights(e.Node);
                }

            }
            catch (Exception ex)
            {

                // A failure in any step is logged and the node stays in the tree, because deletion
                // happens only on the paths above.
                Logs.WriteLog("Excp in folderView1_NodeAdd(): " + ex.Message.ToString(), 0);
            }
            finally
            {
            }


        }

        private void folderView1_NodeClick(System.Object sender, LogicNP.FolderViewControl.FolderViewEventArgs e)
        {

            try
            {
                // Clicking a node selects it and sets mFocus to 1, as GotFocus does.
                e.Node.Selected = true;
                mFocus = 1;
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_NodeClick(): " + ex.Message.ToString(), 0);
            }
            finally
            {
            }


        }

        /// <summary>
        /// Selects the clicked node, sets the visibility of each mnuselect item for its type, and
        /// shows the menu; while Common.Switch(2, false) is true and Global.LockOverride is not, no
        /// menu appears at all.
        /// </summary>
        private void folderView1_NodeRightClick(System.Object sender, LogicNP.FolderViewControl.FolderViewCancelEventArgs e)
        {
            #region nodeRightClick

            try
            {
                //if snapshot / offline mode is not enabled or override lock is true then show the menu. One expection is the include/exclude permissions
                if (!(Common.Switch(2, false)) | Global.LockOverride)
                {
                    // Paths containing Documents, as judged by a non-zero Common.Instr result, are
                    // selected by PIDL alone with an empty path; custom nodes are selected
                    // directly, and all others by both path and PIDL.
                    if (Common.Instr(e.Node.Path, "Documents", 1) != 0)
                    {
                        folderView1.SelectNode("", e.Node.Pidl, false);
                    }
                    else if (e.Node.IsCustom())
                    {
                        ToolStripbtnIncludePermission.Enabled = false;
                        e.Node.Selected = true;
                    }
                    else
                    {
                        folderView1.SelectNode(e.Node.Path, e.Node.Pidl, false);
                    }

                    // These items start hidden on every right-click and are shown again only by
                    // the branches below that need them.
                    mnusqldisconnect.Visible = false;
                    mnusqlconnect.Visible = false;
                    mnusqledit.Visible = false;
                    mnuAddBackupItem.Visible = false;
                    mnuAdmin.Visible = false;
                    mnuAddSite.Visible = false;
                    mnuProperties.Visible = false;

                    // For custom nodes the selection, archive and date items are hidden, and the
                    // node's text then decides which connect, disconnect and include items appear.
                    if (e.Node.IsCustom())
                    {
                        //hide the menu items like select all, archive flags,times. 
                        //do not allow include permission buttons
                        ToolStripbtnIncludePermission.Enabled = false;
                        mnuselectsep2.Visible = false;
                        mnuSelectAS.Visible = false;
                        mnuSetArchiveFlag.Visible = false;
                        mnuResetArchive.Visible = false;
                        mnuSetModDateTime.Visible = false;
                        mnuClearAll.Visible = false;
                        mnuselectsep1.Visible = false;
                        mnuExclude.Visible = false;
                        mnuIncludePermission.Visible = false;
                        if (e.Node.Text == "SQL Server")
                        {
                            mnuselectsep1.Visible = true;
                            mnusqledit.Visible = true;
                            // Connected means the same state-1 test used on selection; then
                            // Disconnect and Include appear, otherwise only Connect.
                            if (Global.ADODBConnection != null && Global.ADODBConnection.State == 1)
                            {
                                mnusqldisconnect.Visible = true;
                                mnusqlconnect.Visible = false;
                                mnuInclude.Visible = true;
                            }
                            else
                            {
                                mnuInclude.Visible = false;
                                mnusqlconnect.Visible = true;
                                mnusqldisconnect.Visible = false;
                            }
                        }
                        else if (e.Node.Text == Global.PSQL_DisplayName)
                        {
                            mnuselectsep1.Visible = true;
                            mnusqledit.Visible = true;
                            if ((Global.PSQLConnection != null) && (Global.PSQLConnection.State == System.Data.ConnectionState.Open))
                            {
                                mnusqldisconnect.Visible = true;
                                mnusqlconnect.Visible = false;
                                mnuInclude.Visible = true;
                            }
                            else
                            {
                                mnuInclude.Visible = false;
                                mnusqlconnect.Visible = true;
                                mnusqldisconnect.Visible = false;
                            }
                        }
                        else if (e.Node.Text == Global.MySQL_DisplayName)
                        {
                            mnuselectsep1.Visible = true;
                            mnusqledit.Visible = true;
                            if ((Global.MySQLConnection != null) && (Global.MySQLConnection.State == System.Data.ConnectionState.Open))
                            {
                                mnusqldisconnect.Visible = true;
                                mnusqlconnect.Visible = false;
                                mnuInclude.Visible = true;
                            }
                            else
                            {
                                mnuInclude.Visible = false;
                                mnusqlconnect.Visible = true;
                                mnusqldisconnect.Visible = false;
                            }
                        }
                        else if (e.Node.Text == "Exchange Server")
                        {
                            mnuselectsep1.Visible = true;
                            mnusqledit.Visible = true;
                            mnuClearAll.Visible = true;
                            mnuClear.Visible = false;
                            // Exchange counts as connected when either Global.ExchConnected or
                            // ExchangeServer.Exch2010Connected is true.
                            if (Global.ExchConnected)
                            {
                                mnusqldisconnect.Visible = true;
                                mnusqlconnect.Visible = false;
                                mnuInclude.Visible = true;
                            }
                            else if (ExchangeServer.Exch2010Connected)
                            {
                                mnusqldisconnect.Visible = true;
                                mnusqlconnect.Visible = false;
                                mnuInclude.Visible = true;
                            }
                            else
                            {
                                mnuInclude.Visible = false;
                                mnusqlconnect.Visible = true;
                                mnusqldisconnect.Visible = false;
                            }
                        }
                        else if (e.Node.Text == "SharePoint")
                        {
                            // With Global.bWss2 set, the SharePoint node offers no Include; Add
                            // Site and Admin are shown either way.
                            if (Global.bWss2)
                            {
                                mnuInclude.Visible = false;
                            }
                            else
                            {
                                mnuInclude.Visible = true;
                            }

                            mnuAddSite.Visible = true;
                            mnuAdmin.Visible = true;
                        }
                        else if (e.Node.Text == "MailBoxes")
                        {
                            // MailBoxes always shows Include; with Global.Exch2010 set, this
                            // branch also shows Exclude and hides Clear.
                            if (Global.Exch2010)
                            {
                                mnuInclude.Visible = true;
                                mnuClear.Visible = false;
                                mnuExclude.Visible = true;
                            }
                            else
                            {
                                mnuInclude.Visible = true;
                            }
                        }
                        else
                        {
                            mnuInclude.Visible = true;
                            // An overlay icon equal to Global.lngFtreeSmallInclPermissions marks a
                            // node already chosen for permissions, so both Include and
                            // include-permission are hidden.
                            if ((int)e.Node.OverlayIconIndex == Global.lngFtreeSmallInclPermissions)
                            {
                                //already selected for permission
                                //turn off the select permission button/menu
                                mnuIncludePermission.Visible = false;
                                mnuInclude.Visible = false;
                            }
                            else
                            {
                                // check to see if the path is like .zip file to disable include permission buttons
                                if ((Common.Right(e.Node.Text, 4).ToLower() == ".zip") || (Common.Right(e.Node.Text, 4).ToLower() == ".rar") || e.Node.Text == "System State")
                                {
                                    mnuIncludePermission.Visible = false;
                                }
                                else
                                {
                                    mnuIncludePermission.Visible = true;
                                }
                            }
                        }
                        // These settings apply after the branch chain for every custom node:
                        // Exclude and Clear end visible and include-permission ends hidden, and
                        // for Exchange Server the next block also hides Exclude, Clear, Include
                        // and the separator.
                        mnuExclude.Visible = true;
                        mnuClear.Visible = true;
                        mnuIncludePermission.Visible = false;
                        if (e.Node.Text == "Exchange Server")
                        {
                            mnuselectsep1.Visible = false;
                            mnuExclude.Visible = false;
                            mnuClear.Visible = false;
                            mnuInclude.Visible = false;
                        }

                    }
                    else
                    {
                        //hide the menu items like select all, archive flags,times. 
                        //do not allow include permission buttons
                        mnuselectsep2.Visible = false;
                        mnuSelectAS.Visible = false;
                        // For ordinary file-system nodes, BackupAudit.FileSelection picks the
                        // extra items: 0 shows set and reset archive flag, 2 shows set modified
                        // date and time, and any other value shows neither.
                        if (BackupAudit.FileSelection == 0)
                        {
                            mnuSetArchiveFlag.Visible = true;
                            mnuResetArchive.Visible = true;
                            mnuSetModDateTime.Visible = false;
                        }
                        else if (BackupAudit.FileSelection == 2)
                        {
                            mnuSetArchiveFlag.Visible = false;
                            mnuResetArchive.Visible = false;
                            mnuSetModDateTime.Visible = true;
                        }
                        else
                        {
                            mnuSetArchiveFlag.Visible = false;
                            mnuResetArchive.Visible = false;
                            mnuSetModDateTime.Visible = false;
                        }
                        // Clear All, the separator, Exclude and Include are always offered for
                        // non-custom nodes.
                        mnuClearAll.Visible = true;
                        mnuselectsep1.Visible = true;
                        mnuExclude.Visible = true;
                        mnuInclude.Visible = true;
                        if (e.Node.Text != "SQL Server" || e.Node.Text != Global.PSQL_DisplayName || e.Node.Text != Global.MySQL_DisplayName || e.Node.Text != "Exchange Server" || e.Node.Text != "SharePoint" || e.Node.Text != "MailBoxes")
                        {
                            //if already selected for permission then disable the include button/menu
                            if ((int)e.Node.OverlayIconIndex == Global.lngFtreeSmallInclPermissions)
                            {
                                // Same overlay test as for custom nodes: a node already included
                                // for permissions hides both include items; otherwise names ending
                                // in .zip or .rar, and System State, hide only include-permission.
                                mnuIncludePermission.Visible = false;
                                mnuInclude.Visible = false;
                            }
                            else
                            {
                                // check to see if the path is like .zip file to disable include permission buttons
                                if ((Common.Right(e.Node.Text, 4).ToLower() == ".zip") || (Common.Right(e.Node.Text, 4).ToLower() == ".rar") || e.Node.Text == "System State")
                                {
                                    mnuIncludePermission.Visible = false;
                                }
                                else
                                {
                                    mnuIncludePermission.Visible = true;
                                }
                            }
                        }
                    }
                    // The menu opens at the mouse position read when this line runs.
                    mnuselect.Show(System.Windows.Forms.Cursor.Position);
                }
            }

            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_NodeRightClick(): " + ex.Message.ToString(), 0);
            }
            finally
            {
            }
            #endregion
        }

        private void folderView1_BeforeSelect(System.Object sender, LogicNP.FolderViewControl.FolderViewCancelEventArgs e)
        {

            #region folderview_beforeSelect
            try
            {
                // Only a node with an empty path can be cancelled here: it is refused unless it is
                // custom or its empty path equals the text of the tree's first node.
                if (e.Node.Path == "")
                {
                    //you can always select the root node
                    if (e.Node.Path != folderView1.GetFirstNode().Text.ToString() && (!e.Node.IsCustom()))
                        e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in folderView1_BeforeSelect(): " + ex.Message.ToString(), 0);
            }
            finally
            {

            }

            #endregion
        }

        /// <summary>
        /// Refreshes the file-list status, the include-permission button and the status bar for the
        /// current tree selection; it is also called from AfterSelect's finally block.
        /// </summary>
        private void filevw_CurrentFolderChanged(System.Object sender, System.EventArgs e)
        {

            try
            {
                // Pending messages are processed before and after the update so the tree and list
                // repaint around it.
                System.Windows.Forms.Application.DoEvents();
                // The permission button starts disabled and is enabled again only for real folders
                // that pass the checks below.
                ToolStripbtnIncludePermission.Enabled = false;

                if (folderView1.SelectedNode != null)
                {
                    Logs.WriteLog("filevw_CurrentFolderChanged() - Node Path: " + folderView1.SelectedNode.Path.ToString(), 2);

                    // Custom nodes and ::{ shell folders skip this block, leaving the button
                    // disabled and the status bar as set elsewhere.
                    if (folderView1.SelectedNode.Path != "" && Common.Left(folderView1.SelectedNode.Path, 3) != @"::{")
                    {
                        SetFileListStatus(folderView1.SelectedNode, -1, false);
                        if ((!string.IsNullOrEmpty(folderView1.SelectedNode.Path.ToString())))
                        {
                            ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
                            Logs.WriteLog("Files loaded successfully...", 0);
                        }

                        // check for important events when folders are selected
                        if (folderView1.SelectedNode.IsFolder() == true)
                        {
                            //**************CHECKS Select Permissions*****************************************
                            //*********************************************************************************
                            ToolStripbtnIncludePermission.Enabled = true;
                            // While Common.Switch(2, false) holds without Global.LockOverride, the
                            // button and menu item are withdrawn again; the same test repeats
                            // below for folders that are not drive roots.
                            if (Common.Switch(2, false) && !Global.LockOverride)
                            {
                                ToolStripbtnIncludePermission.Enabled = false;
                                mnuIncludePermission.Visible = false;
                            }

                            // do not allow to include/exclude a complete volume using poermissions mode
                            if (folderView1.SelectedNode.Path.Length == 3 && Common.Right(folderView1.SelectedNode.Path.ToString(), 2) == ":\\")
                            {
                                // A drive root such as C:\, three characters ending in :\, cannot
                                // be included with permissions.
                                ToolStripbtnIncludePermission.Enabled = false;
                            }
                            else
                            {
                                ToolStripbtnIncludePermission.Enabled = true;
                                if (Common.Switch(2, false) && !Global.LockOverride)
                                {
                                    ToolStripbtnIncludePermission.Enabled = false;
                                    mnuIncludePermission.Visible = false;
                                }
                            }
                        }


                        //check to see if the path is like sql/psql/mysql/Exchange to disable permissions
                        if (folderView1.SelectedNode.Text == "SQL Server" | folderView1.SelectedNode.Text == Global.MySQL_DisplayName | folderView1.SelectedNode.Text == Global.PSQL_DisplayName | folderView1.SelectedNode.Text == "System State" | folderView1.SelectedNode.Text == "Exchange Server" | folderView1.SelectedNode.Text == "SharePoint")
                        {
                            // Named server and system nodes always end with the button disabled,
                            // whatever the folder checks above set; the non-short-circuit |
                            // evaluates every comparison.
                            ToolStripbtnIncludePermission.Enabled = false;
                        }

                    }

                }
                else
                {
                    // With no selected node, the status bar shows the ini text for Ready.
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                }
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in filevw_CurrentFolderChanged(): " + ex.Message.ToString(), 0);
                // After logging, the status bar is cleared rather than left with an earlier count.
                ShowStatusBarMessage("");
            }
            finally
            {

            }

        }

        #endregion

    }
}
