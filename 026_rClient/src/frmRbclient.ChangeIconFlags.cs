/*
 * Applies a check-state change to the user's selection in the folder tree or the file list, then
 * saves the backup set. mFocus picks the source: 1 works on folderView1.SelectedNode, 2 on every
 * selected filevw item. Plain folders and files go through SetItemStatus or SetFolderStatus,
 * optional prompts, and the SetFoldersRecursive, SetFileListStatus and SetFolderHighlights
 * refresh. Custom mailbox nodes also get their ADDED_PLUGINS rows in Backupset inserted, updated
 * or deleted, and the comma list strSExchExc is kept in step. DBModule.SaveSet runs last, unless
 * an early return or an exception intervenes.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.PowerPacks;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using rClient;
using Microsoft.Win32;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using Npgsql;

// This form is the main display form in the client.
// This form displays folderview and fileview controls and handles their events.
// It uses these controls to select files and folders and to check the flags of the selected files (these are used for backup).



namespace rClient
{
	public partial class frmRbclient : System.Windows.Forms.Form
	{
		/// <summary>
		/// bflag is the new state. It is handed to every Set* call and, for mailbox rows, written
		/// into Status and Temp_Status. At 0 the mailbox path ends by deleting rows. On that path a
		/// negative value is replaced by 2 before the folder calls.
		/// </summary>
		private void ChangeIconFlags(int bflag)
		{
            // nnn holds the folder the change belongs to. Both cases pass it to SetItemStatus
            // together with each list item.
            LogicNP.FolderViewControl.FOVTreeNode nnn;
            short i = 0;
            LogicNP.FileViewControl.ListItem lvw;
            System.Windows.Forms.DialogResult result2 = System.Windows.Forms.DialogResult.None;
            string msg = null;
            // node_temp is filled only on the mailbox path of case 1. In case 2 it stays empty, so
            // every name built from it there is empty.
            string node_temp = "";
            // Reset on every call, so the modification-date dialog treats its path as a folder
            // unless the single-file branch further down sets this to true.
            frmModDate.bFile = false;
            // The whole body sits in one try. An exception at any step jumps to the catch at the
            // end and skips the save.
            try
            {
                // The three special backup sets are matched case-insensitively after trimming both
                // sides. For them the method returns before changing anything and before the save.
                if (cmbbackupset.Text.Trim().ToLower() == Global.BackupSetNameBMR.Trim().ToLower())
                {
                    return;
                }
                if (cmbbackupset.Text.Trim().ToLower() == Global.BackupSetNameHyperV.Trim().ToLower())
                {
                    return;
                }
                if (cmbbackupset.Text.Trim().ToLower() == Global.BackupSetNameVMWare.Trim().ToLower())
                {
                    return;
                }
                // 1 means the folder tree is the source and 2 means the file list. No other case
                // exists, so any other value falls straight through to the save.
                switch (mFocus)
                {
                    case 1:
                        // Custom nodes are not handled by path: they are recognised by their text
                        // or by their UserData.
                        if (folderView1.SelectedNode.IsCustom())
                        {
                            // The four named roots take a bulk path: every list item gets the new
                            // state, then the tree is refreshed with -1. `|` on bools evaluates
                            // every comparison but gives the same result as `||`.
                            if (folderView1.SelectedNode.Text == "SQL Server" | folderView1.SelectedNode.Text == Global.MySQL_DisplayName | folderView1.SelectedNode.Text == Global.PSQL_DisplayName | folderView1.SelectedNode.Text == "Exchange Server")
                            {
                                nnn = folderView1.SelectedNode;
                                // filevw items are numbered from 1, so the loop runs from 1 to
                                // ItemCount inclusive. An empty list runs zero times.
                                for (i = 1; i <= filevw.ItemCount; i++)
                                {
                                    SetItemStatus(nnn, filevw.GetListItem(i), bflag);
                                }
                                // The last of the four names is left out here, so that root only
                                // has its list items set, never its own folder status.
                                if (folderView1.SelectedNode.Text == "SQL Server" | folderView1.SelectedNode.Text == Global.MySQL_DisplayName | folderView1.SelectedNode.Text == Global.PSQL_DisplayName)
                                {
                                    SetFolderStatus(folderView1.SelectedNode, bflag, true);
                                }
                                // -1 is passed instead of bflag for the subtree refresh. This
                                // method uses the same value after every item-level change.
                                SetFoldersRecursive(folderView1.SelectedNode, -1, false, false);
                                SetFolderHighlights(folderView1.SelectedNode);
                            }
                            else if (folderView1.SelectedNode.UserData.ToString() != "" && Common.CheckUserData(folderView1.SelectedNode.UserData.ToString()))
                            {
                                // Reached when the node has non-empty UserData that
                                // Common.CheckUserData accepts. UserData.ToString() is called on
                                // the raw value, so the node must have UserData set. The mailbox
                                // logic below turns the node's position under the ancestor named
                                // by UserData into node_temp and cnt.
                                node_temp = "";
                                string strSql = "";
                                // Without Global.Exch2010 this whole block is skipped. node_temp
                                // stays empty, no rows change, and only the tree-status calls
                                // after the block run.
                                if (Global.Exch2010)
                                {
                                    LogicNP.FolderViewControl.FOVTreeNode ptr = folderView1.SelectedNode;
                                    int cnt = 0;
                                    // Walks up from the selected node, putting each DisplayName in
                                    // front with a backslash, until it meets the ancestor whose
                                    // name equals UserData. cnt counts the names added. Example:
                                    // node Y under X under that ancestor gives node_temp "X\Y" and
                                    // cnt 2. Selecting the ancestor itself gives "" and 0.
                                    while (ptr.DisplayName != folderView1.SelectedNode.UserData.ToString())
                                    {
                                        // Reaching the root tested here ends the walk even when no
                                        // ancestor matched UserData, so the walk never climbs
                                        // above that root.
                                        if (ptr.DisplayName == "Exchange Server")
                                            break;
                                        node_temp = ptr.DisplayName + ((node_temp == "") ? "" : "\\") + node_temp;
                                        ptr = ptr.Parent;
                                        cnt++;
                                        // Lets pending window messages run on each step, so the
                                        // interface can react while the walk goes on.
                                        Application.DoEvents();
                                    }

                                    // spExchExc and userName are reused further down, when
                                    // strSExchExc is edited.
                                    string[] spExchExc = null;
                                    string userName = "";
                                    if (!string.IsNullOrEmpty(strSExchExc))
                                    {
                                        spExchExc = strSExchExc.Split(',');
                                    }

                                    string[] storw = null;
                                    string temp_stor = "";
                                    System.Data.DataTable dtin = new System.Data.DataTable();
                                    try
                                    {
                                        // The file is removed before the lookup, so the fallback
                                        // read below can only see keys written after this point,
                                        // never those of an earlier lookup. A failed delete is
                                        // ignored.
                                        if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                                            File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // The backslash path becomes a slash path for the lookup, so
                                    // "X\Y" becomes "X/Y". An empty node_temp stays empty.
                                    string sname = node_temp.Replace("\\", "/");
                                    // When the lookup yields null or nothing, the keys of
                                    // PSMailboxes.ini are used instead. storw can still end up
                                    // null or empty.
                                    storw = ExchangeServer.GetMailboxes("MailBoxes", sname);
                                    if (storw == null || storw.Length == 0)
                                        storw = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");

                                    // cnt 1 means the selected node sits directly below the
                                    // UserData ancestor, so node_temp is a single name.
                                    if (cnt == 1) //Change for each Mailbox backup
                                    {
                                        // When node_temp is "MailBoxes" or empty, only the
                                        // MailBoxes row is fetched. Any other single name fetches
                                        // every .rbexag row of the set, so the loop below can
                                        // match both the node's own row and its mailbox rows.
                                        if (node_temp == "MailBoxes")
                                        {
                                            // Every select here returns the same nine Backupset
                                            // columns; only the FileName filter changes. The rows
                                            // handled all carry FilePath 'ADDED_PLUGINS', the
                                            // set's StartupSetID and FileExt '.rbexag'.
                                            strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                        }
                                        else
                                        {
                                            if (node_temp == "")
                                            {
                                                strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                            }
                                            else
                                                strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag'";
                                        }

                                        dtin = objDB.get_Data(strSql);

                                        // Matching happens only when the select returned a table
                                        // with at least one row. Otherwise nothing is updated or
                                        // queued.
                                        if (dtin != null && dtin.Rows.Count > 0)
                                        {
                                            // Every row is compared with every mailbox name, so r
                                            // rows and m names give r × m comparisons. The node's
                                            // own row matches once per name, so its status update
                                            // repeats m times with the same effect.
                                            for (int ctr = 0; ctr < dtin.Rows.Count; ctr++)
                                            {
                                                // With no mailbox names, no row is matched or
                                                // queued. temp_stor then stays empty and the else
                                                // branch further down runs.
                                                if (storw != null && storw.Length != 0)
                                                {
                                                    for (int j = 0; j < storw.Length; j++)
                                                    {
                                                        // This first case matches the node's own row,
                                                        // prefix\MailBoxes\node_temp. The second case below
                                                        // matches one mailbox row under it,
                                                        // prefix\MailBoxes\node_temp\name.
                                                        if (Convert.ToString(dtin.Rows[ctr]["FileName"]) == Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + node_temp) //i.e. for specific Mailboxes chkd/unchkd
                                                        {
                                                            // With bflag 2, the row is set to 2 and its name is
                                                            // queued in temp_stor for the DELETE further down.
                                                            // SClearMailBoxList receives node_temp\name for the
                                                            // current mailbox.
                                                            if (bflag == 2) //Exclude
                                                            {
                                                                // intDBType 0 and 1 build the same statement except
                                                                // for the N prefix, which marks the string literal
                                                                // as Unicode text. The same split recurs for every
                                                                // statement that carries a name.
                                                                if (Global.intDBType == 0)
                                                                    strSql = "UPDATE Backupset SET [Status] = 2,[Temp_Status] = 2 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                                else if (Global.intDBType == 1)
                                                                    strSql = "UPDATE Backupset SET [Status] = 2,[Temp_Status] = 2 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                                // Every SQL statement built in this method is run
                                                                // through objDB.update_Data or objDB.get_Data, one
                                                                // statement per call.
                                                                objDB.update_Data(strSql);
                                                                // temp_stor grows into a quoted, comma-separated
                                                                // list for an IN clause: 'a', then 'a','b'. The same
                                                                // name can appear more than once, which IN
                                                                // tolerates.
                                                                if (temp_stor == "")
                                                                    temp_stor = "'" + Common.ReplaceSingleQuote(Convert.ToString(dtin.Rows[ctr]["FileName"])) + "'";
                                                                else
                                                                    temp_stor = temp_stor + ",'" + Common.ReplaceSingleQuote(Convert.ToString(dtin.Rows[ctr]["FileName"])) + "'";

                                                                SClearMailBoxList(Common.AppendBS(node_temp) + storw[j]);
                                                            }
                                                            else
                                                            {
                                                                // Any other bflag is written as given into both
                                                                // status columns.
                                                                if (Global.intDBType == 0)
                                                                    strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                                else if (Global.intDBType == 1)
                                                                    strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                                objDB.update_Data(strSql);
                                                            }
                                                        }
                                                        else if (Convert.ToString(dtin.Rows[ctr]["FileName"]) == Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(node_temp) + storw[j]) //i.e. for specific Mailboxes chkd/unchkd
                                                        {
                                                            // Same handling for a mailbox row under the node.
                                                            // Here both node_temp and the mailbox name are
                                                            // quote-escaped in the statement.
                                                            if (bflag == 2) //Exclude
                                                            {
                                                                if (Global.intDBType == 0)
                                                                    strSql = "UPDATE Backupset SET [Status] = 2,[Temp_Status] = 2 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(Common.ReplaceSingleQuote(node_temp)) + Common.ReplaceSingleQuote(storw[j]) + "' AND [FileExt]='.rbexag'";
                                                                else if (Global.intDBType == 1)
                                                                    strSql = "UPDATE Backupset SET [Status] = 2,[Temp_Status] = 2 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(Common.ReplaceSingleQuote(node_temp)) + Common.ReplaceSingleQuote(storw[j]) + "' AND [FileExt]='.rbexag'";
                                                                objDB.update_Data(strSql);
                                                                if (temp_stor == "")
                                                                    temp_stor = "'" + Common.ReplaceSingleQuote(Convert.ToString(dtin.Rows[ctr]["FileName"])) + "'";
                                                                else
                                                                    temp_stor = temp_stor + ",'" + Common.ReplaceSingleQuote(Convert.ToString(dtin.Rows[ctr]["FileName"])) + "'";

                                                                SClearMailBoxList(Common.AppendBS(node_temp) + storw[j]);
                                                            }
                                                            else
                                                            {
                                                                if (Global.intDBType == 0)
                                                                    strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(Common.ReplaceSingleQuote(node_temp)) + Common.ReplaceSingleQuote(storw[j]) + "' AND [FileExt]='.rbexag'";
                                                                else if (Global.intDBType == 1)
                                                                    strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(Common.ReplaceSingleQuote(node_temp)) + Common.ReplaceSingleQuote(storw[j]) + "' AND [FileExt]='.rbexag'";
                                                                objDB.update_Data(strSql);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Drops the table reference; its rows were only needed for
                                        // the matching above.
                                        dtin = null;
                                    }
                                    else if (cnt == 2)
                                    {
                                        // cnt 2 means node_temp holds two names, such as "X\Y".
                                        // Its own row is queued for deletion without a lookup.
                                        if (node_temp != "")
                                            temp_stor = "'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "'";
                                    }
                                    else if (cnt == 0)
                                    {
                                        // cnt 0 means the selected node is the UserData ancestor
                                        // itself. Only an ancestor named "MailBoxes" queues
                                        // anything, and with node_temp empty the lookup covers the
                                        // top level.
                                        string exclname = "";
                                        if (folderView1.SelectedNode.UserData.ToString() == "MailBoxes")
                                        {
                                            try
                                            {
                                                if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                                                    File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                            }
                                            catch (Exception)
                                            {
                                            }

                                            // Repeats the delete, lookup and fallback sequence
                                            // from above with the same empty name.
                                            sname = node_temp.Replace("\\", "/");
                                            storw = ExchangeServer.GetMailboxes("MailBoxes", sname);
                                            if (storw == null || storw.Length == 0)
                                                storw = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                            if (storw != null && storw.Length != 0)
                                            {
                                                // Builds temp_stor over every mailbox name. With
                                                // Global.EInclude, each name is looked up again and
                                                // its own results are queued as
                                                // prefix\MailBoxes\name\sub. Otherwise the name
                                                // itself is queued as prefix\MailBoxes\name.
                                                for (int stor = 0; stor < storw.Length; stor++) //creating stor string of all selected mailboxes
                                                {
                                                    if (Global.EInclude == true)
                                                    {
                                                        string[] arrwMbx = null;
                                                        // Removes every "MailBoxes\" occurrence from the
                                                        // name before the second lookup; start 1 and count
                                                        // -1 mean all occurrences, and binary compare is
                                                        // case-sensitive. For example, "MailBoxes\A" becomes
                                                        // "A".
                                                        arrwMbx = ExchangeServer.GetMailboxes("MailBoxes", Microsoft.VisualBasic.Strings.Replace(storw[stor].ToString(), "MailBoxes\\", "", 1, -1,Microsoft.VisualBasic.CompareMethod.Binary));
                                                        if (arrwMbx != null && arrwMbx.Length != 0)
                                                        {
                                                            for (int temp1 = 0; temp1 < arrwMbx.Length; temp1++)
                                                            {
                                                                // exclname does not depend on temp1, so it is the
                                                                // same escaped name for every sub-result.
                                                                exclname = Common.ReplaceSingleQuote(Convert.ToString(storw[stor].ToString()));

                                                                    if (temp_stor == "")
                                                                        temp_stor = "'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(exclname) + Common.ReplaceSingleQuote(arrwMbx[temp1].ToString()) + "'";
                                                                    else
                                                                        temp_stor = temp_stor + ", '" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(exclname) + Common.ReplaceSingleQuote(arrwMbx[temp1].ToString()) + "'";
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        string inclname = "";                                                    
                                                            inclname = Common.ReplaceSingleQuote(Convert.ToString(storw[stor].ToString()));
                                                            if (temp_stor == "")
                                                                temp_stor = "'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + inclname + "'";
                                                            else
                                                                temp_stor = temp_stor + ", '" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + inclname + "'";
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // A non-empty temp_stor means rows were queued. They are
                                    // deleted in one statement, strSExchExc is updated, and then
                                    // the node's own row is rewritten or re-created. An empty
                                    // temp_stor takes the else branch further down.
                                    if ((temp_stor != ""))
                                    {
                                        // temp_stor already carries its quotes and commas, so it
                                        // goes into IN(...) unchanged.
                                        if (Global.intDBType == 0)
                                            strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN(" + temp_stor + ") AND [FileExt]='.rbexag'";
                                        else if (Global.intDBType == 1)
                                            strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN(N" + temp_stor + ") AND [FileExt]='.rbexag'";
                                        objDB.update_Data(strSql);

                                        System.Data.DataTable dt = null;
                                        // strSExchExc is a comma list of node paths. bflag 1
                                        // appends node_temp: "A" plus "B" gives "A,B", and an
                                        // empty list becomes just the name.
                                        if (bflag == 1)
                                        {
                                            if (strSExchExc == "")
                                                strSExchExc = node_temp;
                                            else
                                                strSExchExc = strSExchExc + "," + node_temp;
                                        }
                                        else if (bflag == 2)
                                        {
                                            // bflag 2 rebuilds the list without any entry equal to
                                            // node_temp: "A,B,A" without "A" gives "B". An empty
                                            // list is left as it is, and removing the only entry
                                            // leaves an empty string.
                                            spExchExc = null;
                                            userName = "";
                                            if (!string.IsNullOrEmpty(strSExchExc))
                                            {
                                                spExchExc = strSExchExc.Split(',');
                                            }

                                            if (spExchExc != null && spExchExc.Length != 0)
                                            {
                                                for (int cnCount = 0; cnCount < spExchExc.Length; cnCount++)
                                                {
                                                    if (node_temp != spExchExc[cnCount].ToString())
                                                    {
                                                        if (userName == "")
                                                            userName = spExchExc[cnCount].ToString();
                                                        else
                                                            userName = userName + "," + spExchExc[cnCount].ToString();
                                                    }
                                                }
                                                strSExchExc = userName;
                                            }
                                        }
                                        // dt is replaced by the result of the select below, which
                                        // can be null.
                                        dt = new System.Data.DataTable();
                                        // Fetches the node's own row. That is the MailBoxes row
                                        // when the node's text is "MailBoxes" or node_temp is
                                        // empty, and prefix\MailBoxes\node_temp otherwise.
                                        if (folderView1.SelectedNode.Text == "MailBoxes")
                                            strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                        else
                                        {
                                            if (node_temp == "")
                                                strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                            else
                                            {

                                                if (Global.intDBType == 0)
                                                    strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "'";
                                                else if (Global.intDBType == 1)
                                                    strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "'";
                                            }
                                        }
                                        dt = objDB.get_Data(strSql);
                                        // For bflag 1 and 2, an existing row is updated to the new
                                        // state and a missing one is inserted. A null result from
                                        // get_Data goes straight to an insert.
                                        if (bflag > 0)
                                        {
                                            if (dt != null)
                                            {
                                                string filepath = "";
                                                if (dt.Rows.Count > 0)
                                                {
                                                    // An empty node_temp or a node text of "MailBoxes"
                                                    // updates the MailBoxes row; anything else updates
                                                    // the node's own row.
                                                    if (node_temp == "" || folderView1.SelectedNode.Text == "MailBoxes") //i.e. Exchange Server is checked
                                                        strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes' AND [FileExt]='.rbexag'";
                                                    else
                                                    {
                                                        if (Global.intDBType == 0)
                                                            strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                        else if (Global.intDBType == 1)
                                                            strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                    }
                                                    objDB.update_Data(strSql);
                                                }
                                                else
                                                {
                                                    // filepath picks the same row the select targeted:
                                                    // the MailBoxes row for "MailBoxes" or an empty
                                                    // name, otherwise prefix\MailBoxes\node_temp with
                                                    // quotes escaped.
                                                    if (node_temp == "MailBoxes")
                                                        filepath = Common.AppendBS(mstrExchTempFolder) + "MailBoxes";
                                                    else if (node_temp == "")
                                                        filepath = Common.AppendBS(mstrExchTempFolder) + "MailBoxes";
                                                    else
                                                        filepath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp);

                                                    // New rows always get FilePath 'ADDED_PLUGINS',
                                                    // extension '.rbexag', Type 2 and Permanent 'Y',
                                                    // with bflag in both Status and Temp_Status.
                                                    if (Global.intDBType == 0)
                                                        strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                    else if (Global.intDBType == 1)
                                                        strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                    objDB.update_Data(strSql);
                                                    // With EInclude set, the newly inserted node is also
                                                    // passed to EInclude, with a path built from
                                                    // node_temp as stored.
                                                    if (Global.EInclude == true)
                                                        EInclude(".rbexag", Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + node_temp, node_temp);
                                                }
                                                // Selecting the MailBoxes node with an empty
                                                // node_temp also covers every mailbox. EInclude
                                                // handles each name when Global.EInclude is set;
                                                // otherwise a row with the new state is inserted for
                                                // each name.
                                                if (folderView1.SelectedNode.Text == "MailBoxes")
                                                {
                                                    if (node_temp == "") //i.e. either Exchange Server or Mailboxes
                                                    {
                                                        try
                                                        {
                                                            if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                                                                File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }

                                                        // sname is built from node_temp, which is empty in
                                                        // this branch, so this is the top-level lookup.
                                                        sname = node_temp.Replace("\\", "/");
                                                        storw = ExchangeServer.GetMailboxes("MailBoxes", sname);
                                                        if (storw == null || storw.Length == 0)
                                                            storw = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                                        if (storw != null && storw.Length != 0)
                                                        {
                                                            for (int stor = 0; stor < storw.Length; stor++)
                                                            {
                                                                if (Global.EInclude == true)
                                                                {
                                                                    string inclname = "";
                                                                    string inclpath = "";                                                               
                                                                        inclname = storw[stor].ToString();
                                                                        inclpath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + inclname;
                                                                        EInclude(".rbexag", inclpath, inclname);
 
                                                                }
                                                                else
                                                                {
                                                                    string exclname = "";                                                                
                                                                        exclname = Common.ReplaceSingleQuote(storw[stor].ToString());
                                                                        filepath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + exclname;
                                                                        if (Global.intDBType == 0)
                                                                            strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                                        else if (Global.intDBType == 1)
                                                                            strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                                        objDB.update_Data(strSql);
                                                                    
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A null select result leads to a plain insert, with
                                                // no EInclude call and no per-mailbox rows.
                                                string filepath = "";
                                                if (node_temp == "MailBoxes")
                                                    filepath = Common.AppendBS(mstrExchTempFolder) + "MailBoxes";
                                                else if (node_temp == "")
                                                    filepath = Common.AppendBS(mstrExchTempFolder) + "MailBoxes";
                                                else
                                                    filepath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp);

                                                if (Global.intDBType == 0)
                                                    strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                else if (Global.intDBType == 1)
                                                    strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                objDB.update_Data(strSql);
                                            }
                                        }
                                        else
                                        {
                                            // For bflag 0 or below, unless node_temp is
                                            // "MailBoxes", the node's own row is set to 2, or
                                            // inserted with 2 when missing. The zero or negative
                                            // value itself is never written here.
                                            if (node_temp != "MailBoxes")
                                            {
                                                if (dt != null && dt.Rows.Count > 0)
                                                {
                                                    if (node_temp == "")
                                                        strSql = "UPDATE Backupset SET [Status] = 2 ,[Temp_Status] = 2 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes' AND [FileExt]='.rbexag'";
                                                    else
                                                    {
                                                        if (Global.intDBType == 0)
                                                            strSql = "UPDATE Backupset SET [Status] = 2,[Temp_Status] = 2 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                        else if (Global.intDBType == 1)
                                                            strSql = "UPDATE Backupset SET [Status] = 2,[Temp_Status] = 2 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                    }
                                                    objDB.update_Data(strSql);
                                                }
                                                else
                                                {
                                                    string filepath = "";
                                                    if (node_temp == "")
                                                        filepath = Common.AppendBS(mstrExchTempFolder) + "MailBoxes";
                                                    else
                                                        filepath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp);

                                                    if (Global.intDBType == 0)
                                                        strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + filepath + "','.rbexag',2,2,'Y',2)";
                                                    else if (Global.intDBType == 1)
                                                        strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + filepath + "','.rbexag',2,2,'Y',2)";
                                                    objDB.update_Data(strSql);
                                                }
                                            }
                                        }
                                    }
                                    else //if the node (direct unexpanded child of Exc) is unchecked, other things have to be updated
                                    {
                                        // Reached when nothing was queued, for example cnt 1 with
                                        // bflag other than 2, cnt 3 or more, or a cnt 0 ancestor
                                        // not named "MailBoxes". The node's row is written with
                                        // bflag as given and then read back.
                                        System.Data.DataTable dtin1 = new System.Data.DataTable();
                                        if (folderView1.SelectedNode.Text == "MailBoxes")
                                            strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                        else
                                        {
                                            if (node_temp == "")
                                                strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                            else
                                            {
                                                if (Global.intDBType == 0)
                                                    strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "'";
                                                else if (Global.intDBType == 1)
                                                    strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "'";
                                            }
                                        }
                                        dtin1 = objDB.get_Data(strSql);
                                        // A null result skips every write on this path. A
                                        // node_temp of "MailBoxes" skips them too.
                                        if ((dtin1 != null))
                                        {
                                            if (node_temp != "MailBoxes")
                                            {
                                                // filepath is computed before the choice, but only
                                                // the insert uses it. The update repeats the path in
                                                // its WHERE clause.
                                                string filepath = "";
                                                if (node_temp == "")
                                                    filepath = Common.AppendBS(mstrExchTempFolder) + "MailBoxes";
                                                else
                                                    filepath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp);

                                                // Updates when the row exists and inserts when it
                                                // does not. The chosen statement runs once, right
                                                // after.
                                                if (dtin1.Rows.Count > 0)
                                                {
                                                    if (node_temp == "" || folderView1.SelectedNode.Text == "MailBoxes")
                                                        strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes' AND [FileExt]='.rbexag'";
                                                    else
                                                    {
                                                        if (Global.intDBType == 0)
                                                            strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                        else if (Global.intDBType == 1)
                                                            strSql = "UPDATE Backupset SET [Status] = " + bflag + ",[Temp_Status] = " + bflag + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "' AND [FileExt]='.rbexag'";
                                                    }
                                                }
                                                else
                                                {
                                                    if (Global.intDBType == 0)
                                                        strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                    else if (Global.intDBType == 1)
                                                        strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                }
                                                objDB.update_Data(strSql);

                                                // Deleted again before the lookup further down, for
                                                // the same reason as the first delete.
                                                try
                                                {
                                                    if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                                                        File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                                }
                                                catch (Exception)
                                                {
                                                }

                                                if (folderView1.SelectedNode.Text == "MailBoxes")
                                                {
                                                    strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                                }
                                                else
                                                {
                                                    if (node_temp == "")
                                                        strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + "MailBoxes'";
                                                    else
                                                    {
                                                        if (Global.intDBType == 0)
                                                            strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = '" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "'";
                                                        else if (Global.intDBType == 1)
                                                            strSql = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = N'" + Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp) + "'";
                                                    }
                                                }
                                                // Re-reads the row just written. Exactly one row is
                                                // required before mailbox handling starts, so
                                                // duplicates or a missing row skip it.
                                                dtin1 = objDB.get_Data(strSql);
                                                if (dtin1.Rows.Count == 1) //this becomes the first chkd node (Mbx)) to be stored
                                                {
                                                    // sname1 is the slash form of node_temp, as in the
                                                    // earlier lookups.
                                                    string sname1 = node_temp.Replace("\\", "/");
                                                    storw = ExchangeServer.GetMailboxes("MailBoxes", sname1);
                                                    if (storw == null || storw.Length == 0)
                                                        storw = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                                    if (storw != null && storw.Length != 0)
                                                    {
                                                        // For an empty node_temp on the "MailBoxes" node, a
                                                        // row with bflag is inserted for every mailbox name.
                                                        // For any other node, the first pass calls EInclude
                                                        // once for the node itself when enabled, and the
                                                        // break ends the loop without using the names.
                                                        for (int stor = 0; stor < storw.Length; stor++)
                                                        {
                                                            if (node_temp == "")
                                                            {                                                                    
                                                                    if (folderView1.SelectedNode.Text == "MailBoxes")
                                                                    {
                                                                        filepath = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(storw[stor].ToString());
                                                                    
                                                                         if (Global.intDBType == 0)
                                                                        strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                                         else if (Global.intDBType == 1)
                                                                             strSql = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + filepath + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                                         objDB.update_Data(strSql);
                                                                    }
                                                                
                                                            }
                                                            else
                                                            {
                                                                if (Global.EInclude == true)
                                                                {
                                                                    EInclude(".rbexag", Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + node_temp, node_temp);
                                                                }
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Tree refresh after the mailbox work. For 1 and 2, the node and
                                // its subtree get bflag, the file list is recomputed with -1, and
                                // highlights start from the selected node.
                                if (bflag > 0)
                                {
                                    SetFolderStatus(folderView1.SelectedNode, bflag, true);
                                    SetFoldersRecursive(folderView1.SelectedNode, bflag, false, false);
                                    SetFileListStatus(folderView1.SelectedNode, -1, false);
                                    SetFolderHighlights(folderView1.SelectedNode);
                                }
                                else if (bflag == 0)
                                {
                                    // bflag 0 refreshes the views first. Then it deletes the
                                    // node's row and one row per mailbox under it,
                                    // prefix\MailBoxes\node_temp\name. On the "MailBoxes" node it
                                    // finally deletes every .rbexag row of the set, whatever the
                                    // earlier deletes removed.
                                    string db_node = "";
                                    string[] db_storw = null;
                                    // For 0 the file list is updated before the tree, with true as
                                    // the third argument, unlike the branch for 1 and 2.
                                    SetFileListStatus(folderView1.SelectedNode, bflag, true);
                                    SetFolderHighlights(folderView1.SelectedNode);
                                    SetFolderStatus(folderView1.SelectedNode, bflag, true);
                                    SetFoldersRecursive(folderView1.SelectedNode, bflag, true, false);
                                    db_node = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(node_temp);
                                    if ((db_node != ""))
                                    {//for unchecking the children of the parent in parent currently being handled
                                        if (Global.intDBType == 0)
                                            strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN('" + db_node + "') AND [FileExt]='.rbexag'";
                                        else if (Global.intDBType == 1)
                                            strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN(N'" + db_node + "') AND [FileExt]='.rbexag'";
                                        objDB.update_Data(strSql);
                                    }
                                    db_node = "";
                                    try
                                    {
                                        if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                                            File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    // This sname is a new local; the earlier one exists only
                                    // inside the Global.Exch2010 block.
                                    string sname = node_temp.Replace("\\", "/");
                                    db_storw = ExchangeServer.GetMailboxes("MailBoxes", sname);
                                    if (db_storw == null || db_storw.Length == 0)
                                        db_storw = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");

                                    if (db_storw != null && db_storw.Length != 0)
                                    {
                                        // One DELETE per mailbox name. With no names returned,
                                        // only the node's own row was removed.
                                        for (int stor = 0; stor < db_storw.Length; stor++)
                                        {
                                            db_node = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + Common.AppendBS(Common.ReplaceSingleQuote(node_temp)) + Common.ReplaceSingleQuote(db_storw[stor].ToString());
                                            if (Global.intDBType == 0)
                                                strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN('" + db_node + "') AND [FileExt]='.rbexag'";
                                            else if (Global.intDBType == 1)
                                                strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN(N'" + db_node + "') AND [FileExt]='.rbexag'";
                                            objDB.update_Data(strSql);
                                        }
                                    }
                                    if (folderView1.SelectedNode.Text == "MailBoxes")
                                    {
                                        // Both database types run the same statement, since it
                                        // carries no text taken from node names.
                                        if (Global.intDBType == 0)
                                            strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileExt]='.rbexag'";
                                        else if (Global.intDBType == 1)
                                            strSql = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileExt]='.rbexag'";
                                        objDB.update_Data(strSql);
                                    }
                                }
                                else
                                {
                                    // A negative bflag is replaced by 2 before the folder is
                                    // marked, while the subtree and the file list still get -1.
                                    bflag = 2;
                                    SetFolderStatus(folderView1.SelectedNode, bflag, true);
                                    SetFoldersRecursive(folderView1.SelectedNode, -1, false, false);
                                    SetFileListStatus(folderView1.SelectedNode, -1, false);
                                    SetFolderHighlights(folderView1.SelectedNode);
                                }
                            }
                            else if (folderView1.SelectedNode.Text == "SharePoint")
                            {
                                // The node whose text is tested above gets only its own status,
                                // with no recursion into its subtree. The file list and highlights
                                // are then recomputed.
                                SetFolderStatus(folderView1.SelectedNode, bflag, true);
                                SetFileListStatus(folderView1.SelectedNode, -1, false);
                                SetFolderHighlights(folderView1.SelectedNode);
                            }
                            else
                            {
                                // Any other custom node is handled like a folder path.
                                // NodeChangedText records its path, bflag 2 can raise the
                                // whole-drive and fast-pick prompts, and the subtree is set
                                // recursively. Unlike the non-custom branch below, the auto-select
                                // toggle is not consulted.
                                Global.NodeChangedText = folderView1.SelectedNode.Path;
                                if (bflag == 2)
                                {
                                    // A whole drive is a path of exactly three characters ending
                                    // in ":\", such as "C:\"; "C:\Data" is longer and skips the
                                    // prompt. Answering No returns before any status change and
                                    // before the save.
                                    if (Strings.Len(Global.NodeChangedText) == 3 && Common.Right(Global.NodeChangedText, 2) == ":\\")
                                    {
                                        // The prompt is assembled from three MainForm entries of
                                        // inifile, joined by line breaks.
                                        msg = inifile.IniReadValue("MainForm", "strMSG1", "We do not recommend selecting the entire drive. Scanning and backup will take too long.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG2", "Instead, select only critical files and folders.") + System.Environment.NewLine + Microsoft.VisualBasic.Constants.vbNewLine + inifile.IniReadValue("MainForm", "strMSG3", "Select Yes to continue anyway. Select No to cancel.");
                                        result2 = MessageBox.Show(msg, inifile.IniReadValue("MainForm", "strMSG4", "Warning"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                        if (result2 == System.Windows.Forms.DialogResult.No)
                                        {
                                            return;
                                        }
                                    }
                                    // The fast-pick prompt appears only while
                                    // BackupAudit.FileSelection is 2 and FastpickWarned is false.
                                    // Yes runs DirSearch with the current time and reports
                                    // failures; No opens frmModDate on the path; Cancel sets
                                    // FastpickWarned so the prompt never returns. After Yes or No
                                    // the prompt comes back next time.
                                    if (BackupAudit.FileSelection == 2)
                                    {
                                        if (!FastpickWarned)
                                        {
                                            msg = inifile.IniReadValue("MainForm", "strMSG4", "Warning") + ":" + inifile.IniReadValue("MainForm", "strMSG17", "Fast Pick Selection Mode is ON.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG18", "It is recommended to set modified date/time on all files/folders added to backup set since last run.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG19", "Select 'Yes' to set modified date/time to current date/time.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG20", "Select 'No' to manually set modified date/time.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG21", "Select 'Cancel' if you do not want to change modified date/time OR if this is the first backup session.") + System.Environment.NewLine + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG23", "Note") + ":" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG22", "If this is your first backup session, then this action is not necessary. Select 'Cancel' to skip this operation.");
                                            // With YesNoCancel, closing the box with its close
                                            // button counts as Cancel.
                                            result2 = MessageBox.Show(msg, inifile.IniReadValue("MainForm", "strMSG24", "File Selection"), System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                                            if (result2 == System.Windows.Forms.DialogResult.Yes)
                                            {
                                                // intFailedCount is reset before the run. A nonzero
                                                // value afterwards brings up the partial-failure
                                                // message with the count.
                                                intFailedCount = 0;
                                                // DirSearch gets the folder path and the current
                                                // time. The count of the returned list is what gets
                                                // logged.
                                                lstTotalFiles = DirSearch(folderView1.SelectedNode.Path, System.DateTime.Now, false);
                                                Logs.WriteLog("Total files modified: " + lstTotalFiles.Count.ToString(), 0, 0);
                                                // The file view is refreshed and messages are pumped
                                                // before the result box opens.
                                                filevw.RefreshView();
                                                Application.DoEvents();
                                                if (intFailedCount > 0)
                                                {
                                                    msg = inifile.IniReadValue("MainForm", "strMSG25", "Change completed, but some files could not be set.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG26", "Failed Count") + " = " + intFailedCount + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG27", "Check Session Log for details.");
                                                    MessageBox.Show(msg, Global.ProductName, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                                }
                                                else
                                                    MessageBox.Show(inifile.IniReadValue("MainForm", "strMSG28", "Change completed successfully."), Global.ProductName, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                            }
                                            else if (result2 == System.Windows.Forms.DialogResult.No)
                                            {
                                                frmModDate.sPath = folderView1.SelectedNode.Path;
                                                // Shown modally, so the view refresh waits until the
                                                // dialog closes.
                                                frmModDate.ShowDialog();
                                                filevw.RefreshView();
                                            }
                                            else if (result2 == System.Windows.Forms.DialogResult.Cancel)
                                            {
                                                FastpickWarned = true;
                                            }
                                        }
                                    }
                                }
                                // The folder and its subtree both get bflag. Highlights are
                                // recomputed from the tree's first node, not the selected one.
                                SetFolderStatus(folderView1.SelectedNode, bflag, true);
                                SetFoldersRecursive(folderView1.SelectedNode, bflag, true, false);
                                SetFileListStatus(folderView1.SelectedNode, -1, false);
                                SetFolderHighlights(folderView1.GetFirstNode());
                            }
                        }
                        else
                        {
                            // Ordinary folder nodes. The same drive and fast-pick prompts run only
                            // for bflag 2. The folder itself is always set, but its subtree only
                            // when the auto-select override is off.
                            Global.NodeChangedText = folderView1.SelectedNode.Path;
                            if (bflag == 2)
                            {
                                if (Strings.Len(Global.NodeChangedText) == 3 && Common.Right(Global.NodeChangedText, 2) == ":\\")
                                {
                                    msg = inifile.IniReadValue("MainForm", "strMSG1", "We do not recommend selecting the entire drive. Scanning and backup will take too long.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG2", "Instead, select only critical files and folders.") + System.Environment.NewLine + Microsoft.VisualBasic.Constants.vbNewLine + inifile.IniReadValue("MainForm", "strMSG3", "Select Yes to continue anyway. Select No to cancel.");
                                    result2 = MessageBox.Show(msg, inifile.IniReadValue("MainForm", "strMSG4", "Warning"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                    if (result2 == System.Windows.Forms.DialogResult.No)
                                    {
                                        return;
                                    }
                                }
                                if (BackupAudit.FileSelection == 2)
                                {
                                    if (!FastpickWarned)
                                    {
                                        // Same prompt as in the custom branch, except that the
                                        // Common.Chr(cCaption) character is inserted after the
                                        // "Warning" caption.
                                        msg = inifile.IniReadValue("MainForm", "strMSG4", "Warning") + ":" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG17", "Fast Pick Selection Mode is ON.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG18", "It is recommended to set modified date/time on all files/folders added to backup set since last run.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG19", "Select 'Yes' to set modified date/time to current date/time.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG20", "Select 'No' to manually set modified date/time.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG21", "Select 'Cancel' if you do not want to change modified date/time OR if this is the first backup session.") + System.Environment.NewLine + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG23", "Note") + ":" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG22", "If this is your first backup session, then this action is not necessary. Select 'Cancel' to skip this operation.");
                                        result2 = MessageBox.Show(msg, inifile.IniReadValue("MainForm", "strMSG24", "File Selection"), System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                                        if (result2 == System.Windows.Forms.DialogResult.Yes)
                                        {
                                            intFailedCount = 0;
                                            lstTotalFiles = DirSearch(folderView1.SelectedNode.Path, System.DateTime.Now, false);
                                            Logs.WriteLog("Total files modified: " + lstTotalFiles.Count.ToString(), 0, 0);
                                            filevw.RefreshView();
                                            Application.DoEvents();
                                            if (intFailedCount > 0)
                                            {
                                                // Here the Common.Chr(cCaption) character sits
                                                // before "=" instead of after it, as it does in the
                                                // other branches.
                                                msg = inifile.IniReadValue("MainForm", "strMSG25", "Change completed, but some files could not be set.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG26", "Failed Count") + Common.Chr(cCaption).ToString() + "=" + intFailedCount + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG27", "Check Session Log for details.");
                                                MessageBox.Show(msg, Global.ProductName, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                            }
                                            else
                                                MessageBox.Show(inifile.IniReadValue("MainForm", "strMSG28", "Change completed successfully."), Global.ProductName, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                        }
                                        else if (result2 == System.Windows.Forms.DialogResult.No)
                                        {
                                            frmModDate.sPath = folderView1.SelectedNode.Path;
                                            frmModDate.ShowDialog();
                                            filevw.RefreshView();
                                        }
                                        else if (result2 == System.Windows.Forms.DialogResult.Cancel)
                                        {
                                            FastpickWarned = true;
                                        }
                                    }
                                }
                            }
                            // The folder is set before the toggle test, so it is marked even when
                            // its subtree is left alone.
                            SetFolderStatus(folderView1.SelectedNode, bflag, true);
                            // Recursion is skipped only when the auto-select menu item is checked
                            // and Global.OverrideAS prints as "true" in any letter case. A bool
                            // true prints "True", so both a bool and a string value work.
                            if (!(mnuAutoSelectToggle.Checked && Global.OverrideAS.ToString().ToLower() == "true"))
                            {
                                SetFoldersRecursive(folderView1.SelectedNode, bflag, true, false);
                                SetFileListStatus(folderView1.SelectedNode, -1, false);
                                SetFolderHighlights(folderView1.GetFirstNode());
                            }
                            else
                            {
                                // Without recursion, only the file view is redrawn and the
                                // highlights recomputed.
                                filevw.RefreshView();
                                SetFolderHighlights(folderView1.GetFirstNode());
                            }
                        }
                        break;
                    // Case 2 works on the file list. nnn is the folder whose contents are shown,
                    // and each selected item is passed with it to SetItemStatus.
                    case 2:
                        nnn = folderView1.SelectedNode;
                        if (nnn.IsCustom())
                        {
                            // The permission button is disabled whenever the shown folder is a
                            // custom node, even when nothing is selected.
                            ToolStripbtnIncludePermission.Enabled = false;
                            // FirstSelectedItem and NextSelectedItem walk the selection; null
                            // means nothing is selected, or nothing is left.
                            lvw = filevw.FirstSelectedItem;

                            if (lvw != null)
                            {
                                // The two placeholder texts mean the list holds no real objects.
                                // The method returns without changing anything and without saving.
                                if (lvw.DisplayName == "No Objects Found" | lvw.DisplayName == "Error in Opening Object")
                                    return;
                                // Each pass handles one selected item and then refreshes the tree,
                                // list and highlights, so n items mean n refreshes. The loop ends
                                // when NextSelectedItem returns null.
                                do //till there are no selected items
                                {
                                    // The item is marked before any mailbox handling, so it stays
                                    // marked even if a later database write throws.
                                    SetItemStatus(nnn, lvw, bflag);

                                    if (Global.Exch2010)
                                    {
                                        string[] storw = null;
                                        string[] spExchExc = null;
                                        string userName = "";
                                        string temporary = "";
                                        string strSelect = "";
                                        string strInsert = "";
                                        System.Data.DataTable dtin = new System.Data.DataTable();
                                        // node_temp is never set in case 2, so every name built
                                        // from it here is empty, and the mailbox lookup below asks
                                        // for the top level.
                                        if (bflag == 1)
                                        {
                                            if (strSExchExc == "")
                                                strSExchExc = node_temp;
                                            else
                                                strSExchExc = strSExchExc + "," + node_temp;
                                        }
                                        else if (bflag == 2)
                                        {
                                            // For the "MailBoxes" item with bflag 2, the MailBoxes
                                            // row is created with state 2 when missing; an
                                            // existing row is left unchanged. Then each mailbox
                                            // goes to EInclude, or gets its own row inserted when
                                            // absent.
                                            if (lvw.Text == "MailBoxes")//if mailboxes folder it will be the first time when mailbox are getting unselected, hence creqting the folderentries in BS
                                            {
                                                try
                                                {
                                                    if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
                                                        File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                                }
                                                catch (Exception)
                                                {
                                                }
                                                // temporary names the MailBoxes row,
                                                // prefix\MailBoxes, and is reused below for each
                                                // mailbox row.
                                                temporary = Common.AppendBS(mstrExchTempFolder) + "MailBoxes";

                                                if (Global.intDBType == 0)
                                                    strSelect = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileExt ='.rbexag' AND Backupset.FileName = '" + Common.ReplaceSingleQuote(temporary) + "'";
                                                else if (Global.intDBType == 1)
                                                    strSelect = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileExt ='.rbexag' AND Backupset.FileName = N'" + Common.ReplaceSingleQuote(temporary) + "'";

                                                dtin = objDB.get_Data(strSelect);

                                                if (dtin != null)
                                                {
                                                    // Inserts only when the select returned an empty
                                                    // table. A null table inserts nothing.
                                                    if (dtin.Rows.Count == 0)
                                                    {
                                                        if (Global.intDBType == 0)
                                                            strInsert = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(temporary) + "','.rbexag',2,2,'Y',2)";
                                                        else if (Global.intDBType == 1)
                                                            strInsert = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + Common.ReplaceSingleQuote(temporary) + "','.rbexag',2,2,'Y',2)";
                                                        objDB.update_Data(strInsert);
                                                    }
                                                }
                                                string sname = node_temp.Replace("\\", "/");
                                                storw = ExchangeServer.GetMailboxes("MailBoxes", sname);
                                                if (storw == null || storw.Length == 0)
                                                    storw = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
                                                if (storw != null && storw.Length != 0)
                                                {
                                                    for (int stor = 0; stor < storw.Length; stor++)
                                                    {
                                                        if (Global.EInclude == true)
                                                        {
                                                            string inclname = "";
                                                            string incltemp = "";

                                                            inclname = storw[stor].ToString();
                                                            incltemp = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + inclname;
                                                            EInclude(".rbexag", incltemp, inclname);
                                                        }
                                                        else
                                                        {
                                                            string exclname = "";
                                                            exclname = Common.ReplaceSingleQuote(Convert.ToString(storw[stor].ToString()));
                                                            temporary = Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + exclname;
                                                            if (Global.intDBType == 0)
                                                                strSelect = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileExt ='.rbexag' AND Backupset.FileName = '" + Common.ReplaceSingleQuote(temporary) + "'";
                                                            else if (Global.intDBType == 1)
                                                                strSelect = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' AND Backupset.SetNameID=" + Global.StartupSetID + " AND Backupset.FileExt ='.rbexag' AND Backupset.FileName = N'" + Common.ReplaceSingleQuote(temporary) + "'";

                                                            dtin = objDB.get_Data(strSelect);

                                                            if (dtin != null)
                                                            {
                                                                // Existing mailbox rows keep their state. Only
                                                                // absent ones are inserted, with bflag in both
                                                                // status columns.
                                                                if (dtin.Rows.Count == 0)
                                                                {
                                                                    if (Global.intDBType == 0)
                                                                        strInsert = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + temporary + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                                    else if (Global.intDBType == 1)
                                                                        strInsert = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + temporary + "','.rbexag',2," + bflag + ",'Y'," + bflag + ")";
                                                                    objDB.update_Data(strInsert);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Any other item only reaches EInclude, with its
                                                // text as both the name and the last part of the
                                                // path; item A gives prefix\MailBoxes\A.
                                                if (Global.EInclude == true)
                                                {
                                                    EInclude(".rbexag", Common.AppendBS(mstrExchTempFolder) + Common.AppendBS("MailBoxes") + lvw.Text, lvw.Text);
                                                }
                                            }

                                            spExchExc = null;
                                            userName = "";
                                            // The VB Split with limit -1 returns all pieces.
                                            // Entries equal to node_temp are dropped and the rest
                                            // are rejoined with commas.
                                            spExchExc = Microsoft.VisualBasic.Strings.Split(strSExchExc, ",", -1, Microsoft.VisualBasic.CompareMethod.Binary);

                                            if (spExchExc != null && spExchExc.Length != 0)
                                            {
                                                for (int cnCount = 0; cnCount < spExchExc.Length; cnCount++)
                                                {
                                                    if (node_temp != spExchExc[cnCount].ToString())
                                                    {
                                                        if (userName == "")
                                                            userName = spExchExc[cnCount].ToString();
                                                        else
                                                            userName = userName + "," + spExchExc[cnCount];
                                                    }
                                                }
                                                strSExchExc = userName;
                                            }
                                        }
                                        else if (bflag == 0)
                                        {
                                            // bflag 0 on the "MailBoxes" item removes every
                                            // .rbexag row of the set. Other items change no rows
                                            // here.
                                            if (lvw.Text == "MailBoxes")//if mailboxes folder, delete all the DB entries
                                            {
                                                if (Global.intDBType == 0)
                                                    strSelect = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileExt]='.rbexag'";
                                                else if (Global.intDBType == 1)
                                                    strSelect = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileExt]='.rbexag'";
                                                objDB.update_Data(strSelect);
                                            }
                                        }
                                    }

                                    SetFoldersRecursive(folderView1.SelectedNode, -1, false, false);
                                    SetFileListStatus(folderView1.SelectedNode, -1, false);
                                    SetFolderHighlights(folderView1.SelectedNode);

                                    lvw = filevw.NextSelectedItem;
                                } while (!(lvw == null));
                            }
                        }
                        else
                        {
                            // Non-custom folders. Only the first selected item is checked against
                            // the drive and fast-pick prompts, but every selected item gets the
                            // new state afterwards.
                            lvw = filevw.FirstSelectedItem;
                            if (lvw != null)
                            {
                                if (bflag == 2)
                                {
                                    // Records the first item's path for the drive check below:
                                    // "D:\" prompts, "D:\Docs" does not.
                                    Global.NodeChangedText = lvw.Path;
                                    if (Strings.Len(Global.NodeChangedText) == 3 && Common.Right(Global.NodeChangedText, 2) == ":\\")
                                    {
                                        msg = inifile.IniReadValue("MainForm", "strMSG1", "We do not recommend selecting the entire drive. Scanning and backup will take too long.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG2", "Instead, select only critical files and folders.") + System.Environment.NewLine + Microsoft.VisualBasic.Constants.vbNewLine + inifile.IniReadValue("MainForm", "strMSG3", "Select Yes to continue anyway. Select No to cancel.");
                                        result2 = MessageBox.Show(msg, inifile.IniReadValue("MainForm", "strMSG4", "Warning"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                        if (result2 == System.Windows.Forms.DialogResult.No)
                                        {
                                            return;
                                        }
                                    }
                                    if (BackupAudit.FileSelection == 2)
                                    {
                                        if (!FastpickWarned)
                                        {
                                            msg = inifile.IniReadValue("MainForm", "strMSG4", "Warning") + ":" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG17", "Fast Pick Selection Mode is ON.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG18", "It is recommended to set modified date/time on all files/folders added to backup set since last run.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG19", "Select 'Yes' to set modified date/time to current date/time.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG20", "Select 'No' to manually set modified date/time.") + System.Environment.NewLine + "-" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG21", "Select 'Cancel' if you do not want to change modified date/time OR if this is the first backup session.") + System.Environment.NewLine + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG23", "Note") + ":" + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "strMSG22", "If this is your first backup session, then this action is not necessary. Select 'Cancel' to skip this operation.");
                                            result2 = MessageBox.Show(msg, inifile.IniReadValue("MainForm", "strMSG24", "File Selection"), System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                                            if (result2 == System.Windows.Forms.DialogResult.Yes)
                                            {
                                                intFailedCount = 0;
                                                // The folder attribute decides how DirSearch runs. A
                                                // folder is searched with false and its count is
                                                // logged; a single file is passed with true and
                                                // nothing is logged.
                                                if ((lvw.GetAttributes(LogicNP.FileViewControl.ItemAttributes.Folder) & LogicNP.FileViewControl.ItemAttributes.Folder) != 0)
                                                {
                                                    lstTotalFiles = DirSearch(lvw.Path, System.DateTime.Now, false);
                                                    Logs.WriteLog("Total files modified: " + lstTotalFiles.Count.ToString(), 0, 0);
                                                }
                                                else
                                                {
                                                    lstTotalFiles = DirSearch(lvw.Path, System.DateTime.Now, true);
                                                }

                                                filevw.RefreshView();
                                                Application.DoEvents();
                                                if (intFailedCount > 0)
                                                {
                                                    msg = inifile.IniReadValue("MainForm", "strMSG25", "Change completed, but some files could not be set.") + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG26", "Failed Count") + "=" + Common.Chr(cCaption).ToString() + intFailedCount + System.Environment.NewLine + inifile.IniReadValue("MainForm", "strMSG27", "Check Session Log for details.");
                                                    MessageBox.Show(msg, Global.ProductName, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                                }
                                                else
                                                    MessageBox.Show(inifile.IniReadValue("MainForm", "strMSG28", "Change completed successfully."), Global.ProductName, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                                            }
                                            else if (result2 == System.Windows.Forms.DialogResult.No)
                                            {
                                                // For a file, frmModDate.bFile is set to true before
                                                // the dialog opens. For a folder it keeps the false
                                                // set at the start of the method.
                                                if ((lvw.GetAttributes(LogicNP.FileViewControl.ItemAttributes.Folder) & LogicNP.FileViewControl.ItemAttributes.Folder) != 0)
                                                {
                                                    frmModDate.sPath = lvw.Path;
                                                    frmModDate.ShowDialog();
                                                    filevw.RefreshView();
                                                }
                                                else
                                                {
                                                    frmModDate.sPath = lvw.Path;
                                                    frmModDate.bFile = true;
                                                    frmModDate.ShowDialog();
                                                    filevw.RefreshView();
                                                }
                                            }
                                            else if (result2 == System.Windows.Forms.DialogResult.Cancel)
                                            {
                                                FastpickWarned = true;
                                            }
                                        }
                                    }
                                }
                                // Applies bflag to every selected item, pumping messages between
                                // items. The tree and list refresh run once, after the loop.
                                do //till there are no selected items
                                {
                                    SetItemStatus(nnn, lvw, bflag);
                                    Application.DoEvents();
                                    lvw = filevw.NextSelectedItem;
                                    
                                } while (!(lvw == null));
                                
                            }
                            // Same auto-select rule as in case 1, but the file list is recomputed
                            // for nnn, the folder captured before the loop.
                            if (!(mnuAutoSelectToggle.Checked && Global.OverrideAS.ToString().ToLower() == "true"))
                            {
                                SetFoldersRecursive(folderView1.SelectedNode, -1, false, false);
                                SetFileListStatus(nnn, -1, false);
                                SetFolderHighlights(folderView1.GetFirstNode());
                            }
                            else
                            {
                                filevw.RefreshView();
                                SetFolderHighlights(folderView1.GetFirstNode());
                            }
                        }

                        break;
                }

                // Every path that gets here saves the set, including mFocus values with no case.
                // The two status bar messages bracket the DBModule.SaveSet call.
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage1", "Saving Backup Set ") + Global.StartupSetName + "  ...");
                // GetCBUType is read for the same set ID and passed straight to SaveSet.
                DBModule.SaveSet(Global.StartupSetID, DBModule.GetCBUType(Global.StartupSetID), false);
                ShowStatusBarMessage(inifile.IniReadValue("MainForm", "lblBackupset", "Backup Set") + Common.Chr(cCaption).ToString() + Global.StartupSetName + Common.Chr(cCaption).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage3", "Saved"));
            }
            catch (Exception ex)
            {
                // Any exception above is logged with its message only, and the method returns
                // normally. So when something fails before the save, both the save and the "Saved"
                // message are skipped.
                Logs.WriteLog("Excp in ChangeIconFlags(): " + ex.Message.ToString(), 0, 0);
            }
            finally
            { }
        }
	}
}
