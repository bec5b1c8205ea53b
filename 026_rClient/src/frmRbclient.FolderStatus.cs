/*
 * Computes and draws the backup selection state of folder-tree nodes, and handles a few related
 * main-form tasks. SetFolderStatus turns a node into a key of fill, item path, extension and
 * level, reads stored statuses from CBUSet, may write a new status, then sets the node's overlay
 * icon and bold flag. SetFoldersRecursive drives it over a subtree, SetFolderHighlights adds bold
 * to nodes with marked children, and ApplyAutoSelect repaints root nodes through both walkers. The
 * Check*CacheFolder methods create plugin temp folders and store their paths in form fields that
 * the node-mapping code reads to build keys. The rest deletes a backup set after prompting and
 * fills Exchange 2010 mailbox nodes.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using Delimon.Win32.IO;
using System.Security.Cryptography;

namespace rClient
{
    public partial class frmRbclient : Form 
    {
        #region My Functions
       
        /// <summary>
        /// Maps the node to the key CBUSet stores statuses under, optionally writes bs_new for it,
        /// then redraws the node from the resulting current status. A bs_new of -1 only reads and
        /// redraws. bSetBold lets a status be written for a node that already has a hard status
        /// even when the restore-search flag is off. Custom plugin nodes, parentless roots and
        /// three-character drive paths use level 4; other folders and files use level 2.
        /// </summary>
        private void SetFolderStatus(LogicNP.FolderViewControl.FOVTreeNode Node, int bs_new, bool bSetBold)
        {
            string strFilePath = "";
            string strPath = "";
            string strFill = "";
            string strFileExt = "";

            int nStatus = 0;
            int shortstatus = 0;
            // Starts at -1, the same value tested after HardStatus to mean the item has no hard
            // status of its own.
            int hardstatus = -1;
            string strSearchPath = "";
            // Passed to ChangeStatus, and also decides whether the parent status is read again
            // after a write.
            bool bRestoreSearch = false;

            int oldhardstatus = 0;
            int oldshortstatus = 0;
            
            try
            {
                // A null path stops at once. An empty path stops too, except on custom plugin
                // nodes, whose paths are empty.
                if (Node.Path != null)
                {
                    if (Node.Path == "" & !Node.IsCustom())
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                // custom nodes
                if (Node.Parent == null | Node.IsCustom())
                {
                    // Custom plugin nodes all share the fill ADDED_PLUGINS, and their item path is
                    // chosen from the node text or UserData. Non-custom parentless roots use the
                    // fill DISKDRIVE and their own text instead.
                    if (Node.IsCustom())
                    {
                        // The include-with-permissions button is disabled whenever any custom node
                        // is processed, before its kind is known.
                        ToolStripbtnIncludePermission.Enabled = false;
                        strFill = "ADDED_PLUGINS";
                        if (Node.Text == Global.SysStatePlugName)
                        {
                            // An extension set here makes the later extension lookup from the path
                            // unnecessary.
                            strFilePath = Common.AppendBS(mstrSysTempFolder) + Global.SysStatePlugName + ".rbss";
                            strFileExt = ".rbss";
                        }
                        else if (Node.Text == Global.ADPlugName)
                        {
                            strFilePath = Common.AppendBS(mstrADTempFolder) + Global.ADPlugName + ".rbad";
                            strFileExt = ".rbad";
                        }
                        else if (Node.Text == "SQL Server")
                        {
                            // The SQL, PostgreSQL, MySQL and Exchange root nodes key on the bare
                            // temp folder and set no extension, so the extension is derived from
                            // the folder path further down.
                            strFilePath = mstrSQLTempFolder;
                        }
                        else if (Node.Text == Global.PSQL_DisplayName)
                        {
                            strFilePath = mstrPSQLTempFolder;
                        }
                        else if (Node.Text == Global.MySQL_DisplayName)
                        {
                            strFilePath = mstrMySQLTempFolder;
                        }
                        else if (Node.Text == "Exchange Server")
                        {
                            strFilePath = mstrExchTempFolder;
                        }
                        else if (Node.Text == "SharePoint")
                        {
                            strFilePath = mstrSPointTempFolder;
                            // SharePoint root and its sub-items all use the .rbsp extension, so
                            // they are stored under one extension.
                            strFileExt = ".rbsp";
                        }
                        else if (Common.CheckSPUserData((Node.UserData).ToString()))
                        {
                            // Only the Site Collections and Backup Items categories build a path.
                            // Any other category accepted by CheckSPUserData leaves the item path
                            // empty but still sets .rbsp.
                            if ((Node.UserData).ToString() == "Site Collections")
                            {
                                // The site collection's display name goes through ConvertSPWebSite
                                // before becoming the file name, while Backup Items use the
                                // display name as is.
                                strFilePath = Common.AppendBS(mstrSPointTempFolder) +
                                              Common.AppendBS("Site Collections") +
                                              Common.ConvertSPWebSite(Node.DisplayName, false) + ".rbsp";
                            }
                            else if ((Node.UserData).ToString() == "Backup Items")
                            {
                                strFilePath = Common.AppendBS(mstrSPointTempFolder) +
                                              Common.AppendBS("Backup Items") + Node.DisplayName + ".rbsp";
                            }

                            strFileExt = ".rbsp";
                        }
                        else if (Common.CheckUserData((Node.UserData).ToString()))
                        {
                            // Builds a relative path by walking up to the ancestor whose display
                            // name is Exchange Server, putting each name in front. For example,
                            // node Bob under Mailboxes under Exchange Server gives Mailboxes\Bob.
                            // The walk needs such an ancestor. Without one, it reaches a null
                            // parent and the method ends in the catch block.
                            LogicNP.FolderViewControl.FOVTreeNode sNode = Node;
                            while (sNode.DisplayName != "Exchange Server")
                            {
                                strPath = (sNode.DisplayName + (strPath == "" ? "" : "\\") + strPath);
                                sNode = sNode.Parent;
                                // Pumps pending UI messages on each step, so other form handlers
                                // can run in the middle of this method.
                                Application.DoEvents();
                            }
                            strFilePath = Common.AppendBS(mstrExchTempFolder) + strPath;
                            strFileExt = ".rbexag";
                        }
                        else if (Node.Text == "Exchange Server(VSS)")
                        {
                            // The Exchange VSS and Exchange database-level nodes build the same
                            // key, so they share one stored status.
                            strFileExt = ".rbexvss";
                            strFilePath = Common.AppendBS(mstrExchangeDBTempFolder) + "ExchangeDB.rbexvss";
                        }
                        else if (Node.Text == "Exchange Server-Database Level")
                        {
                            strFileExt = ".rbexvss";
                            strFilePath = Common.AppendBS(mstrExchangeDBTempFolder) + "ExchangeDB.rbexvss";
                        }
                        else if (Node.Text == "Active Directory(VSS)")
                        {
                            // The folder fields used by these VSS branches are set by
                            // CheckVSSCacheFolder. Until it has run for that name, the path starts
                            // from whatever the field holds.
                            strFileExt = ".rbadvss";
                            strFilePath = Common.AppendBS(mstrADDBTempFolder) + "ADDB.rbadvss";
                        }

                        // Every custom node gets level 4, including one that matched no branch
                        // above and so keeps an empty item path.
                        shortstatus = 4;
                    }
                    else
                    {
                        strFill = "DISKDRIVE";
                        strFilePath = Node.Text;
                        shortstatus = 4;
                    }
                }
                // sub nodes
                else if (Node.Path.Length == 3)
                {
                    // A three-character path such as C:\ is treated as a drive root and keyed
                    // under DISKDRIVE with the path itself as the item.
                    strFill = "DISKDRIVE";
                    strFilePath = Node.Path;
                    shortstatus = 4;
                }
                else
                {
                    // A result of 0 keys the node under its parent's path with its own text. A
                    // positive result is used as a 1-based split point: the text before it becomes
                    // the fill and the text after it the item. A negative result leaves both empty
                    // but still uses level 2.
                    int nRoot = Common.FindRoot(Node.Path, "\\");
                    if (nRoot == 0)
                    {
                        strFill = Node.Parent.Path;
                        strFilePath = Node.Text;
                    }
                    else if (nRoot > 0)
                    {
                        strFill = Common.Mid(Node.Path, 1, nRoot - 1);
                        strFilePath = Common.Mid(Node.Path, nRoot + 1, Node.Path.Length);
                    }
                    shortstatus = 2;
                }

                // The extension is FileExtOnly's result with a dot in front. For example,
                // report.txt gives .txt, while a folder named Data gives a lone dot, which the
                // next check turns back into an empty string.
                if (strFileExt == "")
                {
                    strFileExt = "." + Common.FileExtOnly(strFilePath);
                }
                if (strFileExt == ".")
                {
                    strFileExt = "";
                }

                // Both levels set here turn on the restore-search flag.
                if (shortstatus == 4 | shortstatus == 2)
                {
                    bRestoreSearch = true;
                }
                else
                {
					if ((Common.AppendBS(strFill)+strFilePath).ToUpper() == Global.NodeChangedText.ToUpper()) {
						bRestoreSearch = true;
					}
                }

                // get hard status
                hardstatus = CBUSet.HardStatus(strFill, strFilePath, strFileExt, shortstatus);
                // get current parent status
                oldshortstatus = CBUSet.ParentStatus(strFill, strFilePath, strFileExt, shortstatus);

                // change current item status
                if (hardstatus == -1 & bs_new != -1)
                {
                    // Nothing is written when bs_new is -1. If the item has no hard status, the
                    // new status is always written. Otherwise it is written only when restore
                    // search or bSetBold is on, and the bSetBold-only case passes false as the
                    // restore flag.
                    oldhardstatus = CBUSet.ChangeStatus(strFill, strFilePath, strFileExt, shortstatus, bs_new, 
                        	oldshortstatus, bRestoreSearch);

                }
                else
                {
                    if (bRestoreSearch & bs_new != -1)
                    {
                        oldhardstatus = CBUSet.ChangeStatus(strFill, strFilePath, strFileExt, shortstatus, bs_new,
                                oldshortstatus, bRestoreSearch);
                    } else if (bSetBold & bs_new != -1) {
						oldhardstatus = CBUSet.ChangeStatus(strFill, strFilePath, strFileExt, shortstatus, bs_new,
                                oldshortstatus, false);
					}
                }

                // A write can change the inherited status, so the parent status is read again from
                // CBUSet rather than reusing the value read before the write.
                if (bRestoreSearch)
                {
                    oldshortstatus = CBUSet.ParentStatus(strFill, strFilePath, strFileExt, shortstatus);
                }
                else
                {
                    if (bs_new == 1)
                    {
                        oldshortstatus = 1;
                    }
                    else
                    {
                        if (hardstatus == 1 | hardstatus == 2)
                        {
                            if (oldshortstatus == 2 | oldshortstatus == 0)
                            {
                                oldshortstatus = hardstatus;
                            }
                            else
                            {
                                if (bs_new == 1)
                                {
                                    oldshortstatus = 1;
                                }
                            }
                        }
                        else
                        {
                            oldshortstatus = CBUSet.ParentStatus(strFill, strFilePath, strFileExt, shortstatus);
                        }
                    }
                }

                // get new instant
                nStatus = CBUSet.CurrentStatus(strFill, strFilePath, String.Empty, shortstatus, CBUSet.ParentStatus(strFill, strFilePath, String.Empty, shortstatus));
                // insert new image
                switch (nStatus)
                {
                    // CurrentStatus and its parent status are queried with an empty extension,
                    // unlike the earlier calls. Status 2 shows the include overlay, 5 the
                    // include-with-permissions overlay, and 1 the exclude overlay.
                    case 2:
                        Node.OverlayIconIndex = (LogicNP.FolderViewControl.OverlayIcons)Global.lngFtreeSmallInclude; break;
                    case 5:
                        Node.OverlayIconIndex = (LogicNP.FolderViewControl.OverlayIcons)Global.lngFtreeSmallInclPermissions; break;
                    case 1:
                        Node.OverlayIconIndex = (LogicNP.FolderViewControl.OverlayIcons)Global.lngFtreeSmallExclude; break;
                    default:
                        // Any other status clears the overlay to index 0. The attribute bit tests
                        // only choose between branches that each assign 0.
                        if (((int)Node.GetAttributes((LogicNP.FolderViewControl.NodeAttributes)0x10000) & 0x10000) != 0)
                        {
                            Node.OverlayIconIndex = (LogicNP.FolderViewControl.OverlayIcons)0;
                        }
                        else if (((int)Node.GetAttributes((LogicNP.FolderViewControl.NodeAttributes)WS_MINIMIZEBOX) & WS_MINIMIZEBOX) != 0)
                        {
                            Node.OverlayIconIndex = (LogicNP.FolderViewControl.OverlayIcons)0;
                        }
                        else
                        {
                            Node.OverlayIconIndex = (LogicNP.FolderViewControl.OverlayIcons)0;
                        }
                        break;
                }

                // make ANY item(s) bold if the bit has been set
                if (hardstatus == 0)
                {
                    // Outside the -1 case, the node is bold exactly when the current status is
                    // nonzero. For example, hard status 0 with current status 2 is bold, and with
                    // current status 0 it is not.
                    if (nStatus == 0)
                    {
                        Node.Bold = false;
                    }
                    else
                    {
                        Node.Bold = true;
                    }
                }
                else if (hardstatus == -1)
                {
                    // With no hard status the node is never bold, whatever the current status. The
                    // early return skips nothing, since this is the last step.
                    Node.Bold = false;
                    return;
                }
                else
                {
                    if (nStatus == 0)
                    {
                        Node.Bold = false;
                    }
                    else
                    {
                        Node.Bold = true;
                    }
                }

            }
            catch (Exception e)
            {
                // Any failure, such as the Exchange ancestor walk reaching null, is logged with
                // its message only. The node keeps whatever overlay and bold state had been set
                // before the failure.
                Logs.WriteLog("Excp in SetFolderStatus(): " + e.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Walks the subtree depth first and sets Bold on each node whose key has at least one
        /// marked child in CBUSet. It never clears Bold, so it only adds to what SetFolderStatus
        /// drew. The key mapping follows SetFolderStatus, with some differences: drive roots key on
        /// their text, other folders always use the parent path plus their text, and the Exchange
        /// root gets .rbexag. Errors are swallowed without logging.
        /// </summary>
        private void SetFolderHighlights(LogicNP.FolderViewControl.FOVTreeNode Node)
        {
            LogicNP.FolderViewControl.FOVTreeNode oNode;
            LogicNP.FolderViewControl.FOVTreeNode cNode;

            string strFilePath = "";
            string strPath = "";
            string strFileExt = "";
            string strFill = "";

            int shortstatus = 0;

            try
            {

                // A null node skips the mapping. Reading its children then throws into the outer
                // empty catch, so the call does nothing.
                if (Node != null)
                {
                    // The single bar evaluates both sides. A node is mapped when it has a path or
                    // is a custom plugin node.
                    if (Node.Path != "" | Node.IsCustom())
                    {
                        // custom nodes
                        if (Node.IsCustom())
                        {
                            // As in SetFolderStatus, the include-with-permissions button is
                            // disabled for every custom node.
                            ToolStripbtnIncludePermission.Enabled = false;
                            strFill = "ADDED_PLUGINS";
                            if (Node.Text == Global.SysStatePlugName)
                            {
                                strFilePath = Common.AppendBS(mstrSysTempFolder) + Global.SysStatePlugName + ".rbss";
                            }
                            else if (Node.Text == Global.ADPlugName)
                            {
                                strFilePath = Common.AppendBS(mstrADTempFolder) + Global.ADPlugName + ".rbad";
                            }
                            else if (Node.Text == "SQL Server")
                            {
                                strFilePath = mstrSQLTempFolder;
                            }
                            else if (Node.Text == Global.MySQL_DisplayName)
                            {
                                strFilePath = mstrMySQLTempFolder;
                            }
                            else if (Node.Text == Global.PSQL_DisplayName)
                            {
                                strFilePath = mstrPSQLTempFolder;
                            }
                            else if (Node.Text == "Exchange Server")
                            {
                                strFilePath = mstrExchTempFolder;
                                // Unlike SetFolderStatus, the Exchange root here is keyed with
                                // .rbexag, the same extension as its mailbox children.
                                strFileExt = ".rbexag";
                            }
                            else if (Node.Text == "SharePoint")
                            {
                                strFilePath = mstrSPointTempFolder;
                                strFileExt = ".rbsp";
                            }
                            else if (Common.CheckSPUserData((Node.UserData).ToString()))
                            {
                                if ((Node.UserData).ToString() == "Site Collections")
                                {
                                    strFilePath = Common.AppendBS(mstrSPointTempFolder) +
                                                  Common.AppendBS("Site Collections") +
                                                  Common.ConvertSPWebSite(Node.DisplayName, false) + ".rbsp";
                                }
                                else if ((Node.UserData).ToString() == "Backup Items")
                                {
                                    strFilePath = Common.AppendBS(mstrSPointTempFolder) +
                                                  Common.AppendBS("Backup Items") + Node.DisplayName + ".rbsp";
                                }

                                strFileExt = ".rbsp";
                            }
                            else if (Common.CheckUserData((Node.UserData).ToString()))
                            {
                                // Same upward walk to the Exchange Server ancestor as in
                                // SetFolderStatus. It has the same need for that ancestor to
                                // exist; here a missing one ends silently in the empty catch.
                                oNode = Node;
                                while (oNode.DisplayName != "Exchange Server")
                                {
                                    strPath = (oNode.DisplayName + (strPath == "" ? "" : "\\") + strPath);
                                    oNode = oNode.Parent;
                                    Application.DoEvents();
                                }
                                strFilePath = Common.AppendBS(mstrExchTempFolder) + strPath;
                                strFileExt = ".rbexag";
                            }
                            else if (Node.Text == "Exchange Server(VSS)")
                            {
                                strFileExt = ".rbexvss";
                                strFilePath = Common.AppendBS(mstrExchangeDBTempFolder) + "ExchangeDB.rbexvss";
                            }
                            else if (Node.Text == "Exchange Server-Database Level")
                            {
                                strFileExt = ".rbexvss";
                                strFilePath = Common.AppendBS(mstrExchangeDBTempFolder) + "ExchangeDB.rbexvss";
                            }
                            else if (Node.Text == "Active Directory(VSS)")
                            {
                                strFileExt = ".rbadvss";
                                strFilePath = Common.AppendBS(mstrADDBTempFolder) + "ADDB.rbadvss";
                            }

                            // Every custom node is queried at level 4, including one that matched
                            // no branch and has an empty item path.
                            shortstatus = 4;
                        }
                        // sub nodes
                        else if (Node.Parent == null)
                        {
                            // Parentless roots and three-character drive paths both key under
                            // DISKDRIVE with the node text.
                            strFill = "DISKDRIVE";
                            strFilePath = Node.Text;
                            shortstatus = 4;
                        }
                        else if (Node.Path.Length == 3)
                        {
                            strFill = "DISKDRIVE";
                            strFilePath = Node.Text;
                            shortstatus = 4;
                        }
                        else
                        {
                            // Any deeper node keys on its parent's path and its own text at level
                            // 2, with no split of its own path.
                            strFill = Node.Parent.Path;
                            strFilePath = Node.Text;
                            shortstatus = 2;
                        }

                        // The extension is derived from the item path as in SetFolderStatus. A
                        // lone dot for a name without an extension becomes empty.
                        if (strFileExt == "")
                        {
                            strFileExt = "." + Common.FileExtOnly(strFilePath);
                        }
                        if (strFileExt == ".")
                        {
                            strFileExt = "";
                        }

                        // get the # of children to determine of the item should be bold
                        if (CBUSet.ChildrenMarked(strFill, strFilePath, strFileExt, shortstatus) > 0)
                        {
                            Node.Bold = true;
                        }
                    }
                }

                // search children nodes
                cNode = Node.GetChild(false);
                // Recurses into each child, then moves to the next sibling. For a leaf node, the
                // child is null: the recursive call returns through its own catch, and reading
                // NextSibling throws into the empty catch. The child stays null, so the loop ends.
                do
                {
                    try {
                        SetFolderHighlights(cNode);
                        cNode = cNode.NextSibling;
                    }
                    catch (Exception)
                    {
                    }
                } while (cNode != null);
            }
            catch (Exception)
            {
            }
            finally
            {
            }
        }

       /// <summary>
       /// Applies SetFolderStatus to the node and every descendant. With nStatus of -1, it only
       /// reads and redraws. Otherwise each child is written once with bSetBold false, then again
       /// as the root of its own recursive call with bSetBold true. So every descendant below the
       /// first level goes through SetFolderStatus twice.
       /// </summary>
       private void SetFoldersRecursive(LogicNP.FolderViewControl.FOVTreeNode Node, int nStatus, bool bSetStatus,
                                                    bool bDisplayDrive = false)
        {
            try {
                  LogicNP.FolderViewControl.FOVTreeNode cNode;
                  // The starting node always gets bSetBold true, so a status other than -1 is
                  // written to it even when it already has a hard status.
                  if (nStatus == -1)
                {
                    SetFolderStatus(Node, -1, true);
                }
                else
                {
                    SetFolderStatus(Node, nStatus, true);
                }

                // search children nodes
                cNode = Node.GetChild(false);
                if (cNode != null)
                {
                    do
                    {
                        if (!Global.StealthMode & bDisplayDrive)
                        {
                        }

                        if (nStatus == -1)
                        {
                            // In refresh mode only the recursive call touches the child, so each
                            // descendant is redrawn once.
                            SetFoldersRecursive(cNode, -1, false, bDisplayDrive);
                        }
                        else
                        {
                            // The child is written here with bSetBold false, and the recursive
                            // call below handles it again with bSetBold true.
                            SetFolderStatus(cNode, nStatus, false);
                            // to prevent recursion when it hits the last node(s)
                            if (cNode != null)
                            {
                                SetFoldersRecursive(cNode, nStatus, bSetStatus, bDisplayDrive);
                            }
                        }
                        // Siblings are followed until NextSibling returns null. The null test
                        // before the do loop covers a node without children.
                        cNode = cNode.NextSibling;
                    } while (cNode != null);
                }
            }
            catch (Exception e)
            {
                // An exception stops the walk at that point. Later siblings at that level and
                // their subtrees are not processed, and only the message is logged.
                Logs.WriteLog("Excp in SetFoldersRecursive(): " + e.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }
		
        /// <summary>
        /// Deletes the backup set shown in the combo box after prompting. Three set names are
        /// refused outright. Pending edits to the current set are saved first. The user's choice
        /// about server files is stored in Global.bDeleteBackupSet and the trimmed set name in
        /// Global.OldBackupSetName, and only then is the delete dialog opened modally.
        /// </summary>
        public void DeleteBackupSet()
        {
            frmNewBackupset frmNewBackupset = new frmNewBackupset();
            string strMsg = String.Empty;

            try
            {
                // This check ignores case and surrounding spaces, while the vmware and hyper-v
                // checks below compare the exact text.
                if (cmbbackupset.Text.Trim().ToLower() == "full image backup")
                {
                    string strMsgFI = "";
                    // Message texts come from the ini file's MainForm section, with the English
                    // text as the fallback when a key is absent.
                    strMsgFI = inifile.IniReadValue("MainForm", "strMSG5",
                        "You do not have permissions to delete this Backup Set");
                    System.Windows.Forms.MessageBox.Show(strMsgFI,
                        inifile.IniReadValue("MainForm", "strMSG15", "Not Enough Permission(s)"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (cmbbackupset.Text == "vmware")
                {
                    string strMsgFI = "";
                    strMsgFI = inifile.IniReadValue("MainForm", "strMSG5",
                        "You do not have permissions to delete this Backup Set");
                    System.Windows.Forms.MessageBox.Show(strMsgFI,
                        inifile.IniReadValue("MainForm", "strMSG15", "Not Enough Permission(s)"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                if (cmbbackupset.Text == "hyper-v")
                {
                    string strMsgFI = "";
                    strMsgFI = inifile.IniReadValue("MainForm", "strMSG5",
                        "You do not have permissions to delete this Backup Set");
                    System.Windows.Forms.MessageBox.Show(strMsgFI,
                        inifile.IniReadValue("MainForm", "strMSG15", "Not Enough Permission(s)"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                strMsg = String.Empty;
                DialogResult iRes;
                bool bDelFiles, bSetToDel;

                bDelFiles = false;
                bSetToDel = false;

                // Unsaved changes are saved to the startup set, with its stored type, before the
                // delete dialog runs, and the dirty flag is then cleared.
                if (Global.IsDirty)
                {
                    DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(Global.StartupSetID), false);
                    Global.IsDirty = false;
                }

                // standard backup prompt
                if (Common.Switch_Reg(13) == false)
                {
                    // When registry switch 13 is off, the user chooses: Yes also deletes the
                    // server files, No keeps them, and Cancel aborts. The default button is No, so
                    // pressing Enter keeps the files.
                    strMsg = inifile.IniReadValue("MainForm", "strMSG7",
                        "Do you wish to delete the Backup Set and files from Backup (Remote) Server for this Backup Set?") +
                             Environment.NewLine + Environment.NewLine +
                             inifile.IniReadValue("MainForm", "strMSG8",
                                 "Yes - Selecting 'Yes' will delete the Backup Set and all the files backed up for this Backup Set from the Backup Server.") +
                             Environment.NewLine +
                             inifile.IniReadValue("MainForm", "strMSG9",
                                 "No - Selecting 'No' will delete the Backup Set, but will leave all the files in the Backup Server.") +
                             Environment.NewLine +
                             inifile.IniReadValue("MainForm", "strMSG10", "Cancel - Select 'Cancel' to cancel this operation.");

                    iRes = MessageBox.Show(strMsg,
                        inifile.IniReadValue("MainForm", "strMSG11", "Delete Backup Set:") + Common.Chr(cCaption) +
                        cmbbackupset.Text + "?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2);
                    // In a Yes/No/Cancel box, closing the window reports Cancel, so it also aborts
                    // before any global is changed.
                    if (iRes == DialogResult.Yes)
                        bDelFiles = true;
                    else if (iRes == DialogResult.No)
                        bDelFiles = false;
                    else if (iRes == DialogResult.Cancel) return;
                }
                    // restricted backup prompt
                else
                {
                    // When switch 13 is on, the files on the server are always kept. The message
                    // only informs the user, and deleting the set continues.
                    strMsg = inifile.IniReadValue("MainForm", "strMSG12",
                        "You do not have permissions to delete the files backed up from the Backup Set,") +
                             Environment.NewLine +
                             inifile.IniReadValue("MainForm", "strMSG13", "contact your Service Provider to delete them.") +
                             Environment.NewLine +
                             inifile.IniReadValue("MainForm", "strMSG14",
                                 "The Backup Set will still be deleted from your current list and catalog.");
                    MessageBox.Show(strMsg,
                        inifile.IniReadValue("MainForm", "strMSG15", "Not Enough Permission(s)"), MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    bDelFiles = false;
                }
                // The choice and name are handed over through globals set before the dialog opens.
                Global.bDeleteBackupSet = bDelFiles;

                Global.OldBackupSetName = cmbbackupset.Text.Trim();
                frmDeleteBackupSet frmDeleteBackupSet = new frmDeleteBackupSet();
                frmDeleteBackupSet.ShowInTaskbar = false;
                // ShowDialog blocks until the delete dialog closes, so this method returns only
                // after the deletion step ends.
                frmDeleteBackupSet.ShowDialog();

            }
            catch (Exception e)
            {
                // Failures, including ones raised inside the delete dialog, are logged with the
                // message only.
                Logs.WriteLog("Excp(DeleteBackupSet()) - Ex : " + e.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }
		
       /// <summary>
       /// Switches AutoSelect for the current backup set. It updates the menu caption and check
       /// mark, sets CBUSet.AutoSelect and the form flag, and repaints node statuses when
       /// OverrideAS reads as true. The flag is saved through DBModule only when turning it on. The
       /// file pane is refreshed unless a custom plugin node is selected.
       /// </summary>
       public void ApplyAutoSelect(bool bOn)
        {
            try {
                  LogicNP.FolderViewControl.FOVTreeNode Node;
                if (bOn)
                {
                    // Ampersands in the set name are doubled so the menu shows them literally
                    // instead of as a mnemonic. For example, A&B is displayed as A&B.
                    mnuAutoSelectToggle.Text = (inifile.IniReadValue("MainForm", "mnuAutoSelectToggle", "AutoSelect On") +
                                                " - " + cmbbackupset.Text.Replace("&", "&&"));
                    DBModule.SaveAutoSelect(Global.StartupSetID,bOn);
                    mnuAutoSelectToggle.Checked = true;

                    // The global filter menu is enabled only when switches 5 and 4 are both off.
                    // The single ampersand evaluates both calls.
                    if (Common.Switch(5, false) == false &
                        Common.Switch(4, false) == false)
                    {
                        mnuGlobalFilter.Enabled = true;
                    }
                    else
                    {
                        mnuGlobalFilter.Enabled = false;
                    }

                    // autoselect is on now
                    CBUSet.AutoSelect = true;

                    b_AutoSelect = true;
                    // Converting to text and comparing to true works whether OverrideAS holds a
                    // boolean or a string.
                    if (Global.OverrideAS.ToString().ToLower() == "true")
                    {
                        // Walks the nodes returned by GetFirstNode and GetNextNode. Only nodes
                        // with an empty path or custom plugin nodes are redrawn in read-only mode
                        // with -1, along with their subtrees, and then re-highlighted.
                        Node = folderView1.GetFirstNode();
                        do
                        {
                            if (Node.Path == "" | Node.IsCustom())
                            {
                                SetFoldersRecursive(Node, -1, false, false);
                                SetFolderHighlights(Node);
                            }
                            Node = folderView1.GetNextNode();
                        } while (Node != null);
                    }

					// A regular folder selection has its file list refreshed so the items pick up
					// the new AutoSelect state.
					if (!(folderView1.SelectedNode.IsCustom())) {
						filevw.RefreshView();
						ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7",
						                                          "Ready"));
					}
                }
                else
                {
                    // Turning off always disables the global filter menu, whatever switches 4 and
                    // 5 hold.
                    mnuAutoSelectToggle.Text = (inifile.IniReadValue("MainForm", "strMSG50", "AutoSelect Off") + " - " +
                                                cmbbackupset.Text.Replace("&", "&&"));
                    mnuAutoSelectToggle.Checked = false;
                    mnuGlobalFilter.Enabled = false;
                    // autoselect is off now
                    CBUSet.AutoSelect = false;
                    b_AutoSelect = false;

                    // repaint the existing panes with the new status
                    if (Global.OverrideAS.ToString().ToLower() == "true")
                    {
                        // Same read-only repaint as in the on branch, so overlays reflect
                        // AutoSelect being off.
                        Node = folderView1.GetFirstNode();
                        do
                        {
                            if (Node.Path == "" | Node.IsCustom())
                            {
                                SetFoldersRecursive(Node, -1, false, false);
                                SetFolderHighlights(Node);
                            }
                            Node = folderView1.GetNextNode();
                        } while (Node != null);
                    }

					if (!(folderView1.SelectedNode.IsCustom())) {
						filevw.RefreshView();
						ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7",
						                                          "Ready"));
					}
                }
            } catch (Exception e) {
                Logs.WriteLog("Excp in ApplyAutoSelect(): " + e.Message.ToString(), 0, 0);
			} finally {
            }
        }
		
 /// <summary>
 /// Sets the AD temp folder to the temp path plus the name, and a second folder that nests the same
 /// name inside it, creating either one if missing. SetFolderStatus builds the AD plugin key from
 /// the first of these.
 /// </summary>
 public void CheckADCacheFolder(string strFolderName)
        {
            try
            {
                mstrADTempFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (!System.IO.Directory.Exists(mstrADTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrADTempFolder);
                }

                mstrSecADTempFolder = Common.AppendBS(mstrADTempFolder) + strFolderName;
                if (!System.IO.Directory.Exists(mstrSecADTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrSecADTempFolder);
                }
            }
            catch (Exception e)
            {
                // If creation fails, the fields already hold the new paths even though the folders
                // may not exist, and the error is only logged.
                Logs.WriteLog("Excp(CheckADCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }

       /// <summary>
       /// Same two-level pattern for the system-state plugin. The outer folder is what
       /// SetFolderStatus uses for the .rbss key.
       /// </summary>
       public void CheckSysCacheFolder(string strFolderName)
        {
            try
            {
                mstrSysTempFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (!System.IO.Directory.Exists(mstrSysTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrSysTempFolder);
                }

                mstrSecSysTempFolder = Common.AppendBS(mstrSysTempFolder) + strFolderName;
                if (!System.IO.Directory.Exists(mstrSecSysTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrSecSysTempFolder);
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(CheckSysCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }
		
        /// <summary>
        /// Sets and creates the single SQL temp folder, which SetFolderStatus uses directly as the
        /// SQL node's key.
        /// </summary>
        public void CheckSQLCacheFolder(string strFolderName)
        {
            try
            {
                mstrSQLTempFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (!System.IO.Directory.Exists(mstrSQLTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrSQLTempFolder);
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(CheckSQLCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Same single-folder pattern for PostgreSQL.
        /// </summary>
        public void CheckPSQLCacheFolder(string strFolderName)
        {
            try
            {
                mstrPSQLTempFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (!System.IO.Directory.Exists(mstrPSQLTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrPSQLTempFolder);
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(CheckPSQLCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Same single-folder pattern for MySQL.
        /// </summary>
        public void CheckMySQLCacheFolder(string strFolderName)
        {
            try
            {
                mstrMySQLTempFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (!System.IO.Directory.Exists(mstrMySQLTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrMySQLTempFolder);
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(CheckMySQLCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Besides the form field, the path is published to Global.ExchTempFolder. That happens
        /// only when the folder exists or was created without an exception.
        /// </summary>
        public void CheckExchCacheFolder(string strFolderName)
        {
            try
            {
                mstrExchTempFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (!System.IO.Directory.Exists(mstrExchTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrExchTempFolder);
                }
                Global.ExchTempFolder = mstrExchTempFolder;
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(CheckExchCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Creates three folders: the SharePoint temp folder, a sibling with -Temp added to the
        /// name, and a Site Collections folder inside the first. That last folder matches the path
        /// SetFolderStatus builds for site-collection nodes.
        /// </summary>
        public void CheckSPointCacheFolder(string strFolderName)
        {
            string strSPointSiteCollectionTempFolder = "";
            try
            {
                mstrSPointTempFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (!System.IO.Directory.Exists(mstrSPointTempFolder))
                {
                    System.IO.Directory.CreateDirectory(mstrSPointTempFolder);
                }

                mstrSPointTemp2Folder = Common.AppendBS(Preferences.TempPath) + strFolderName + "-Temp";

                if (!System.IO.Directory.Exists(mstrSPointTemp2Folder))
                {
                    System.IO.Directory.CreateDirectory(mstrSPointTemp2Folder);
                }

                strSPointSiteCollectionTempFolder = Common.AppendBS(mstrSPointTempFolder) + "Site Collections";
                if (!System.IO.Directory.Exists(strSPointSiteCollectionTempFolder))
                {
                    System.IO.Directory.CreateDirectory(strSPointSiteCollectionTempFolder);
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(CheckExchCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Creates the VSS cache folder for the given name, and also records it as the Exchange or
        /// AD database folder when the name matches either VSS node text, ignoring case. Any other
        /// name only creates the folder. It also makes sure the shared VSS expose path is set and
        /// exists.
        /// </summary>
        public void CheckVSSCacheFolder(string strFolderName)
        {
            string strVSSFolder = "";
            try
            {
                strVSSFolder = Common.AppendBS(Preferences.TempPath) + strFolderName;
                if (strFolderName.ToLower() == "exchange server(vss)")
                {
                    mstrExchangeDBTempFolder = strVSSFolder;
                }
                else if (strFolderName.ToLower() == "active directory(vss)")
                {
                    mstrADDBTempFolder = strVSSFolder;
                }

                if (!System.IO.Directory.Exists(strVSSFolder))
                {
                    System.IO.Directory.CreateDirectory(strVSSFolder);
                }

                if (String.IsNullOrEmpty(Global.strVssExposePath))
                {
                    // An expose path that is already set is kept. Only a null or empty value gets
                    // the default VSS folder under the temp path.
                    Global.strVssExposePath = Common.AppendBS(Preferences.TempPath) + "VSS";
                }

                if (!System.IO.Directory.Exists(Global.strVssExposePath))
                {
                    System.IO.Directory.CreateDirectory(Global.strVssExposePath);
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(CheckVSSCacheFolder()) - Ex : " + e.Message.ToString(), 0, 0);
            }
        }
		
        /// <summary>
        /// When Exchange 2010 is connected, adds a single MailBoxes child under the given node and
        /// a MailBoxes entry in the file pane, then reports the pane's item count. The tree child
        /// is added only when the node has no children, so repeated expansion does not duplicate
        /// it. The file-pane item is added on every call.
        /// </summary>
        public void LoadExch2010Root(LogicNP.FolderViewControl.FOVTreeNode fExisTree)
        {
            int iIndex;
            LogicNP.FolderViewControl.FOVTreeNode sNode;
            // The ID is read before the try block, so a null node raises an exception to the
            // caller instead of being logged.
            nint iExisNodeID = fExisTree.ID;

            try
            {
                // The call with true gives the tree icon and the later call with false gives the
                // list icon.
                iIndex = GetPluginIconIndex("MailBoxes", true, "MailBoxes");
                if ((ExchangeServer.Exch2010Connected))
                {
                    if (fExisTree.GetChildren(true) == 0)
                    {
                        nint SNodeID = folderView1.AddCustomNode(iExisNodeID, fExisTree,
                            (LogicNP.FolderViewControl.NodeAddRelationTypes)6, "MailBoxes", iIndex, iIndex);
                        sNode = folderView1.GetNodeFromID(SNodeID);
                        // UserData carries the category MailBoxes, which LoadExch2010Tables later
                        // reads back to choose icons and fetch mailboxes.
                        sNode.UserData = "MailBoxes";
                        fExisTree.Expanded = true;
                    }

                    iIndex = GetPluginIconIndex("MailBoxes", false, "MailBoxes");
                    filevw.AddCustomItem("MailBoxes", iIndex);
                    filevw.GetItemFromName("MailBoxes").UserData = "MailBoxes";
                }

                if (filevw.ItemCount > 0)
                {
                    // The n0 format adds group separators and no decimals; for example, 1234 items
                    // show as 1,234 under an English culture.
                    ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(cCaption) +
                                         inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
                }
                else
                {
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(LoadExch2010Root()) - Ex : " + e.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Rebuilds the children of an Exchange node from a fresh mailbox list. It reloads the
        /// exclude list from the registry, deletes existing child nodes and the cached
        /// PSMailboxes.ini, and asks ExchangeServer for mailboxes. If that returns nothing, it
        /// falls back to reading keys from the ini file. The result is sorted, and each entry
        /// becomes a child node and a file-pane item unless excluded.
        /// </summary>
        public void LoadExch2010Tables(LogicNP.FolderViewControl.FOVTreeNode fExisTree, string strExchPath)
        {
            LogicNP.FolderViewControl.FOVTreeNode oNode;
            nint iExisNodeID;
            int iIndex;
            string[] strItems;
            string strExchObj;

            try
            {
                // The exclude list is read again on each expansion, so registry changes apply
                // without a restart.
                ExchangeServer.ExchExcludeList = rKey.GetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "ExcludeItems", "");

                iIndex = GetPluginIconIndex(fExisTree.UserData.ToString(), false, "");
                iExisNodeID = fExisTree.ID;
                // clear existing child nodes
                try
                {
                    // Deletes the first child again and again until none is left. A failure stops
                    // the clearing silently, and the rest still runs.
                    oNode = fExisTree.GetChild(true);
                    while (oNode != null)
                    {
                        oNode.Delete();
                        oNode = fExisTree.GetChild(true);
                    }
                }
                catch (Exception)
                {
                }

                strExchObj = fExisTree.UserData.ToString();

                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage8", "Expanding") +
                                     Common.Chr(cCaption) + strExchObj + "/" + strExchPath + "...");

                Logs.WriteLog("[DEBUG] ExchPath: " + strExchPath, 2, 0);

                // delete the file first
                try
                {
                    // Removing the cache file first keeps an earlier run's list from being read by
                    // the fallback below, as long as the deletion succeeds. A failed deletion is
                    // ignored.
                    if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                    {
                        System.IO.File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                    }
                }
                catch (Exception)
                {
                }

                Logs.WriteLog("[DEBUG] ExchObj = " + strExchObj, 2, 0);

                // Backslashes in the path are sent as forward slashes; for example, Org\Unit
                // becomes Org/Unit.
                string newExcPath = strExchPath.Replace("\\", "/");
                strItems = ExchangeServer.GetMailboxes(strExchObj, newExcPath);
                Application.DoEvents();
                Logs.WriteLog("[DEBUG] Getting mailboxes..." + strExchObj, 2, 0);
                // get all the values and populate the table
                if (strItems == null || strItems.Length == 0)
                {
                    if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                    {
                        strItems = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                    }
                }
				
                if (strItems != null && strItems.Length > 0)
                {
                    try
                    {
                        // Sorting uses the default string comparison, and a sort failure leaves
                        // the original order.
                        Array.Sort(strItems);
                    }
                    catch (Exception)
                    {
                    }

                    Logs.WriteLog("[DEBUG] Total Mailboxes returned: " + strItems.Length.ToString(), 2, 0);
                    for (int i = 0; i < strItems.Length; i++)
                    {
                        Logs.WriteLog("[DEBUG] Mailbox: " + strItems[i].ToString(), 2, 0);

                        // The two marker strings become error items in the file pane only, with
                        // empty UserData and no tree node. Any message from the Exchange object is
                        // logged.
                        if (strItems[i].ToString() == "No Objects Found" || strItems[i].ToString() == "Error in Opening Object")
                        {
                            iIndex = GetPluginIconIndex("Exchange Error", false, "");
                            filevw.AddCustomItem((strItems[i]).ToString(), iIndex);
                            filevw.GetItemFromName((strItems[i]).ToString()).UserData = "";
                            if (ExchangeServer.objExch2010.Messages() != "")
                            {
                                Logs.WriteLog(ExchangeServer.objExch2010.Messages(), 0, 0);
                            }
                        }
                        else
                        {
                            // Names in the colon-separated exclude list are skipped. Other names
                            // get both a tree child and a pane item, each carrying the parent's
                            // UserData, so they share its category.
                            if (ChkExchExclude(ExchangeServer.ExchExcludeList, (strItems[i]).ToString()) == false)
                            {
                                iIndex = GetPluginIconIndex(strExchObj, true, "");
                                nint SNodeID = folderView1.AddCustomNode(iExisNodeID, fExisTree,
                                    (LogicNP.FolderViewControl.NodeAddRelationTypes)6, (strItems[i]).ToString(),
                                    iIndex, iIndex);
                                LogicNP.FolderViewControl.FOVTreeNode sNode = folderView1.GetNodeFromID(SNodeID);
                                sNode.UserData = fExisTree.UserData;
                                iIndex = GetPluginIconIndex(strExchObj, false, "");
                                filevw.AddCustomItem((strItems[i]).ToString(), iIndex);
                                filevw.GetItemFromName((strItems[i]).ToString()).UserData = fExisTree.UserData;
                            }
                        }
                    }
                }

                // The mailbox list is cleared through SClearMailBoxList only when a path was
                // given, not at the category root.
                if (strExchPath != "")
                {
                    SClearMailBoxList(strExchPath);
                }

                if (filevw.ItemCount > 0)
                {
                    ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(cCaption) +
                                         inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
                }
                else
                {
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                }

                // Expands the node after its children are rebuilt, even when none were added.
                fExisTree.Expanded = true;
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(LoadExch2010Tables()) - Ex : " + e.Message.ToString(), 0, 0);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns true when strName equals one whole entry of the colon-separated list, comparing
        /// case and text exactly. For example, Alice:Bob with Bob gives true, while bob or Bo gives
        /// false. An empty list has one empty entry, so only an empty name matches it.
        /// </summary>
        public bool ChkExchExclude(string strItems, string strName)
        {
            bool ChkExchExclude = false;
            try
            {

                // A null list makes Split throw. The catch logs it and the method returns false.
                string[] aNodes = strItems.Split(':');
                for (int i = 0; i < aNodes.Length; i++)
                {
                    // The loop keeps going after a match, but the result stays true once it has
                    // been set.
                    if ((aNodes[i]).ToString() == strName)
                    {
                        ChkExchExclude = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logs.WriteLog("Excp(ChkExchExclude()) - Ex : " + e.Message.ToString(), 0, 0);
            }
            return ChkExchExclude;
        }

       #endregion
    }
}
