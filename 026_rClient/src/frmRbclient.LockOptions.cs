/*
 * Drives the lock-down and selection state of the backup client's main form. LockOptions walks
 * nineteen lock areas in a fixed order. It turns menu and toolbar items on or off from
 * Common.Switch results, Global.LockOverride and single characters of Preferences.LockFeature, and
 * it stores per-feature flags in Global. SetFileListStatus walks every item in the file view,
 * drops shell virtual entries and hands each remaining item to SetItemStatus. SetItemStatus turns
 * the tree node and item into a key of tree name, name, extension and type, may write Exchange
 * mailbox rows to the Backupset table, gets or changes the status through CBUSet, and sets the
 * item's overlay icon and columns.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Npgsql;
using MySql.Data.MySqlClient;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;
using RBSysLibNet82;
using valbeZa;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.ServiceModel;

namespace rClient
{
	public partial class frmRbclient : System.Windows.Forms.Form
	{

		#region Locking
		/// <summary>
		/// Runs each lock area once, in order 1 to 19, and later areas can override earlier ones on
		/// shared controls: area 4 disables mnuNewSet even when area 3 enabled it, and area 12
		/// disables mnuDeleteSet after area 4 enabled it. Any exception is logged and skips the
		/// remaining areas, but the finally block still sets mnuChangeKey visibility.
		/// </summary>
		public void LockOptions()
		{
			try
			{
				// The loop with a switch runs the cases strictly one after another, so the case
				// numbers give the order in which controls are written.
				for (int n = 1; n <= 19; n++) {
					switch (n) {
						case 1:
							//Enable/Disable "Schedule" Option
							if ((Common.Switch(ClientLockDownArea.cChangeSchedule, false)) && !Global.LockOverride) {
								mnuSchedule.Enabled = false;
							} else {
								mnuSchedule.Enabled = true;
							}
							break;
						case 2:
							//Enable/Disable "Include/Exclude Global Filter" Options
							if ((Common.Switch(ClientLockDownArea.cChangeGlobalFilter, false)) && !Global.LockOverride) {
								ToolStripbtnIncludePermission.Enabled = false;
								ToolStripbtnInclude.Enabled = false;
								ToolStripbtnExclude.Enabled = false;
								ToolStripbtnClear.Enabled = false;
							} else {
								ToolStripbtnIncludePermission.Enabled = true;
								ToolStripbtnInclude.Enabled = true;
								ToolStripbtnExclude.Enabled = true;
								ToolStripbtnClear.Enabled = true;
							}
							break;
						case 3:
							//Enable/Disable "New set Option
							if ((Common.Switch(ClientLockDownArea.cCreateNewBackupSet, false)) && !Global.LockOverride) {
								mnuNewSet.Enabled = false;
								ToolStripbtnNewSet.Enabled = false;
							} else {
								mnuNewSet.Enabled = true;
								ToolStripbtnNewSet.Enabled = true;
							}
							break;
						case 4:
							//Enable/Disable "Set Options"
							if ((Common.Switch(ClientLockDownArea.cChangeSetOptions, false)) && !Global.LockOverride) {
								mnuNewSet.Enabled = false;
								// New Backup Set disables if change set is denied
								mnuSaveSet.Enabled = false;
								mnuSaveSetAs.Enabled = false;
								mnuDeleteSet.Enabled = false;
								mnuRenameSet.Enabled = false;
								//Ticket :#946 - In RPS even with locked if the user has select the files also the user can edit the set option
								ToolStripbtnNewSet.Enabled = false;
								// New Backup Set Button disables if change set is denied
								ToolStripbtnSave.Enabled = false;
							} else {
								// Re-checks the new-set lock so that opening set options does not
								// re-enable New Set when area 3 locked it, keeping both areas in
								// agreement on mnuNewSet and ToolStripbtnNewSet.
								if ((Common.Switch(ClientLockDownArea.cCreateNewBackupSet, false)) && !Global.LockOverride) {
									mnuNewSet.Enabled = false;
									ToolStripbtnNewSet.Enabled = false;
								} else {
									mnuNewSet.Enabled = true;
									ToolStripbtnNewSet.Enabled = true;
								}
								mnuSaveSet.Enabled = true;
								mnuSaveSetAs.Enabled = true;
								mnuDeleteSet.Enabled = true;
								mnuRenameSet.Enabled = true;
								ToolStripbtnSave.Enabled = true;
							}
							break;
						case 5:
							//Enable/Disable "Selection Options"
							if ((Common.Switch(ClientLockDownArea.cLockSelectionOption, false)) && !Global.LockOverride) {
								// These options are linked to Global.AutoSelect
								mnuAutoSelectToggle.Enabled = false;
								mnuGlobalFilter.Enabled = false;
							} else if (!(Common.Switch(ClientLockDownArea.cLockSelectionOption, true))) {
								//If change set is denied don't enable it - bug fix #239
								if ((Common.Switch(ClientLockDownArea.cChangeSetOptions, false)) && !Global.LockOverride) {
									mnuAutoSelectToggle.Enabled = false;
									mnuGlobalFilter.Enabled = false;
								} else {
									mnuAutoSelectToggle.Enabled = true;
									mnuGlobalFilter.Enabled = true;
								}
							}
							break;
						case 6:
							//Enable/Disable "Selection Restore Option"
							if ((Common.Switch(ClientLockDownArea.cRestoreSelected, false)) && !Global.LockOverride) {
								mnuSelectRestore.Enabled = false;
							} else {
								mnuSelectRestore.Enabled = true;
							}
							break;
						case 7:
							//Enable/Disable "Change Setting"
							if ((Common.Switch(ClientLockDownArea.cChangeSetting, false)) && !Global.LockOverride) {
							} else {
							}
							break;

						case 8:

							//Enable/Disable "Run Schedule Settings"
							if ((Common.Switch(ClientLockDownArea.cRunSchedule, false)) && !Global.LockOverride) {
								// Checked follows the lock: locked gives disabled and unchecked,
								// unlocked gives enabled and checked, so each call resets any
								// checked state set elsewhere.
								mnuRunSchedule.Enabled = false;
								mnuRunSchedule.Checked = false;

							} else {
								mnuRunSchedule.Enabled = true;
								mnuRunSchedule.Checked = true;
							}

							break;
						case 9:
							//Enable/Disable "Run Backup Set Now Settings"
							if ((Common.Switch(ClientLockDownArea.cRunNow, false)) && !Global.LockOverride) {
								mnuRunNow.Enabled = false;
							} else {
								mnuRunNow.Enabled = true;
							}

							break;
						case 10:
							//Enable/Disable "View Local Option"
							if ((Common.Switch(ClientLockDownArea.ccLocalView, false)) && !Global.LockOverride) {
								// Uses Visible rather than Enabled, so the local view entry is
								// hidden; as in area 5, it is shown again only when the second
								// Switch call with true returns false.
								mnuLocal.Visible = false;

							} else if (!(Common.Switch(ClientLockDownArea.ccLocalView, true))) {
								mnuLocal.Visible = true;
							}
							break;
						case 11:
							//Enable/Disable "Local Restore Option"
							if ((Common.Switch(ClientLockDownArea.ccLocalRestore, false)) && !Global.LockOverride) {
							} else {

							}
							break;
						case 12:
							//Enable/Disable "View Synchronization Option"
							if ((Common.Switch(ClientLockDownArea.cchangeREK, false)) && !Global.LockOverride) {
								// This lock also disables mnuDeleteSet, overriding area 4; the
								// unlock branch does not touch mnuDeleteSet, so it keeps the state
								// area 4 left.
								mnuSynch.Enabled = false;
								mnuDelete.Enabled = false;
								mnuDeleteSet.Enabled = false;
							} else if (!(Common.Switch(ClientLockDownArea.cchangeREK, true))) {
								mnuSynch.Enabled = true;
								mnuDelete.Enabled = true;
							}
							break;
						case 13:
							//Enable/Disable "Change Backup Key"
							if ((Common.Switch(ClientLockDownArea.cChangeKey, false)) && !Global.LockOverride) {
								mnuChangeKey.Enabled = false;
							} else {
								mnuChangeKey.Enabled = true;
							}
							break;

						case 14:
							//Enable/Disable simple backup sets
							if ((Common.Switch(ClientLockDownArea.cchangeDisableBackupSet, false)) && !Global.LockOverride) {
								// Hidden when locked, and shown again only when the second Switch
								// call with true returns false; otherwise visibility is left as it
								// was.
								mnuSimple.Visible = false;
							} else if (!(Common.Switch(ClientLockDownArea.cchangeDisableBackupSet, true))) {
								mnuSimple.Visible = true;
							}
							break;

						case 15:
							//Enable/Disable Cloud services
							if (!string.IsNullOrEmpty(Preferences.LockFeature)) {
								if (Preferences.LockFeature.Length == 30) {
									// Takes the one character Common.Mid returns at position 29,
									// whatever the string's length.
									Global.DisableCloudService = Common.Mid(Preferences.LockFeature, 29, 1);
								} else {
									Global.DisableCloudService = Common.Mid(Preferences.LockFeature, 29, 1);
								}
								if (!string.IsNullOrEmpty(Global.DisableCloudService)) {
									// Only "0" enables the cloud services menu; any other
									// non-empty character disables it.
									if (Global.DisableCloudService == "0") {
										mnuCloudServicesOptions.Enabled = true;
									} else {
										mnuCloudServicesOptions.Enabled = false;
									}
								} else {
									// When no character was read, the client edition decides:
									// edition 3 enables mnuCloudServicesOptions1, while editions
									// 1, 2 or any other value leave the menus unchanged.
									switch (Global.ClientEdition) {
										case 1:
											break;
										case 2:
											break;
										case 3:
											mnuCloudServicesOptions1.Enabled = true;
											break;
									}
								}
							}
							break;

						case 16:
							//Enable/Disable Bare Metal Backup
							if (!string.IsNullOrEmpty(Preferences.LockFeature)) {
								// Positions 30 to 33 are read only from strings longer than 30
								// characters; a string of 30 or fewer sets the flag to "2". For
								// example, a 33-character value fills DisableBMR, DisableVMBackup,
								// DisableSQLDB and DisableHyperv from positions 30, 31, 32 and 33.
								if (Preferences.LockFeature.Length > 30) {
									Global.DisableBMR = Common.Mid(Preferences.LockFeature, 30, 1);
								} else {
									Global.DisableBMR = "2";
								}
							}
							break;

						case 17:
							//Enable/Disable VM Backup
							if (!string.IsNullOrEmpty(Preferences.LockFeature)) {
								if (Preferences.LockFeature.Length > 30) {
									Global.DisableVMBackup = Common.Mid(Preferences.LockFeature, 31, 1);
								} else {
									Global.DisableVMBackup = "2";
								}
							}
							break;

						case 18:
							//Enable/Disable SQL Simple Backup
							if (!string.IsNullOrEmpty(Preferences.LockFeature)) {
								if (Preferences.LockFeature.Length > 30) {
									Global.DisableSQLDB = Common.Mid(Preferences.LockFeature, 32, 1);
								} else {
									Global.DisableSQLDB = "2";
								}
								//Issue #925 - If locked in client then lock in partner also
								if (Global.DisableSQLDB == "2" || Global.DisableSQLDB == "1") {
									mnuConvertDB.Visible = false;
								} else if (Global.DisableSQLDB == "0" && Global.intDBType == 0) {
									mnuConvertDB.Visible = true;
								} else {
									mnuConvertDB.Visible = false;
								}
							} else {
								mnuConvertDB.Visible = false;
							}
							break;

						case 19:
							//Enable/Disable Hyper-v Backup
							if (!string.IsNullOrEmpty(Preferences.LockFeature)) {
								if (Preferences.LockFeature.Length > 30) {
									Global.DisableHyperv = Common.Mid(Preferences.LockFeature, 33, 1);
								} else {
									Global.DisableHyperv = "2";
								}
							}
							break;

					}

				}
			} catch (Exception ex) {
				Logs.WriteLog("Error in LockOptions(): " + ex.Message.ToString(), 0, 0);
			} finally {
				// Runs even after an exception, so mnuChangeKey visibility always follows
				// Global.pfmenu, independent of area 13, which only sets Enabled.
				if ((Global.pfmenu))
					mnuChangeKey.Visible = true;
				else
					mnuChangeKey.Visible = false;
			}
		}
		#endregion

		#region SetFileListStatus
		/// <summary>
		/// Refreshes the selection status of every file-view item against tree node Node; nStatus
		/// is forwarded to SetItemStatus, where -1 only reads and shows the stored status and any
		/// other value also changes it.
		/// </summary>
		public void SetFileListStatus(LogicNP.FolderViewControl.FOVTreeNode Node, int nStatus, bool bSetStatus = true)
		{
			try {
				// When the file view is empty and the combo box names the bare-metal set (compared
				// lower-case and trimmed), disk details are gathered first, then the tree is bound
				// and the set loaded, so the view has content before the loop below.
				if (this.filevw.ItemCount == 0) {
					if ((cmbbackupset.Text.ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim())) {
						GetDiskDetails();
						BindTreeView_BMR();
						LoadBackupSet_BMR();
					}
				}



				// Items are fetched by 1-based index up to ItemCount, which is read again on each
				// pass, so the bound shrinks as items are deleted.
				for (int i = 1; i <= filevw.ItemCount; i++) {
					try {
						LogicNP.FileViewControl.ListItem item = filevw.GetListItem(i);
						if (item != null) {
							//to avoid removal of rbtempdriveconfig.file in display grid,excluded virtual files alone.
							if (Common.Left(item.Path.ToString(), 3) == "::{" && Common.Right(item.Path.ToString(), 1) == "}") {
								item.Delete();
								// Deleting shifts the next item into index i, so stepping back
								// keeps it from being skipped.
								i--;
							} else {
								if ((nStatus == -1)) {
									SetItemStatus(Node, item, -1);
								} else {
									SetItemStatus(Node, item, nStatus);
								}
							}
						}
					} catch (Exception ex) {
						// A failure on one item is logged and the loop moves on to the next index.
						Logs.WriteLog("Excp in SetFileListStatus()-GetListItem(i): " + ex.Message.ToString(), 0, 0);
					} finally {
					}
				}
			} catch (Exception ex) {
				Logs.WriteLog("Excp in SetFileListStatus(): " + ex.Message.ToString(), 0, 0);
			} finally {
			}
		}
		#endregion

		#region SetItemStatus
		/// <summary>
		/// Builds the key CBUSet uses for Item under Node, optionally writes Exchange mailbox rows
		/// to Backupset, applies NewStatus through CBUSet unless it is -1, and draws the resulting
		/// status. Type values set here are 2 for a directory, 3 for a file and 4 for a plugin or
		/// drive entry.
		/// </summary>
		private void SetItemStatus(LogicNP.FolderViewControl.FOVTreeNode Node, LogicNP.FileViewControl.ListItem Item, int NewStatus)
		{
			string strFolder = "";
			string strName = "";
			string strTreeName = "";
			string strExt = "";
			string strItemType = "";
			int lngStatus;
			int lngType = 0;
			string strVolpath = "";
			string strFSPath = "";
			string strItemPath = "";

			// Hidden on every call and shown again only by the Exchange mailbox branch, so the
			// button reflects the last item processed.
			this.ToolStripbtnRefresh.Visible = false;
			try {
				// An empty node path marks a virtual node; only custom nodes among them are
				// handled, and they all share the tree name "ADDED_PLUGINS".
				if (string.IsNullOrEmpty(Node.Path.ToString())) {
					//Code to handle backup of virtual files(i.e. other info folder ---one drive backup)
					if (Node.IsCustom()) {
						this.ToolStripbtnIncludePermission.Enabled = false;
						strTreeName = "ADDED_PLUGINS";
						// Each plugin node maps to a file name in its own temp folder plus a
						// plugin-specific extension; for database plugins the item text becomes
						// the file name, so item "Sales" under the SQL Server node gives
						// mstrSQLTempFolder through Common.AppendBS followed by "Sales.rbsql".
						if (Node.Text == Global.SysStatePlugName) {
							//Collecting SS and AD details
							strName = Common.AppendBS(this.mstrSysTempFolder) + Global.SysStatePlugName + ".rbss";
							strExt = ".rbss";
						} else if (Node.Text == Global.ADPlugName) {
							strName = Common.AppendBS(this.mstrADTempFolder) + Global.ADPlugName + ".rbad";
							strExt = ".rbad";
						} else if (Node.Text == "SQL Server") {
							strName = Common.AppendBS(this.mstrSQLTempFolder) + Item.Text + ".rbsql";
							strExt = ".rbsql";
						} else if (Node.Text == Global.PSQL_DisplayName) {
							strName = Common.AppendBS(this.mstrPSQLTempFolder) + Item.Text + ".pgsql";
							strExt = ".pgsql";
						} else if (Node.Text == Global.MySQL_DisplayName) {
							strName = Common.AppendBS(this.mstrMySQLTempFolder) + Item.Text + ".mysql";
							strExt = ".mysql";
						} else if (Node.Text == "Exchange Server") {
							// The Exchange Server node itself uses the item text with no extension
							// added to the name, while strExt is still ".rbexag".
							strName = Common.AppendBS(this.mstrExchTempFolder) + Item.Text;
							strExt = ".rbexag";
						} else if (Common.CheckUserData(Node.UserData.ToString())) {
							LogicNP.FolderViewControl.FOVTreeNode currentNode;
							string query = null;
							int mailBoxCount = 0;
							DataTable dt = new DataTable();

							currentNode = Node;
							// Walks up from Node, putting each display name in front with a
							// backslash separator, until it reaches the Exchange Server node; a
							// chain Exchange Server > Store > Box yields "Store\Box". DoEvents
							// keeps the UI responding during the walk.
							while (currentNode.DisplayName != "Exchange Server") {
								strFolder = currentNode.DisplayName + ((strFolder == "") ? "" : "\\") + strFolder;
								currentNode = currentNode.Parent;
								Application.DoEvents();
							}

							strName = Common.AppendBS(this.mstrExchTempFolder) + Common.AppendBS(strFolder) + Item.Text;
							strExt = ".rbexag";
							this.ToolStripbtnRefresh.Visible = true;
							// With the mailbox option on and an Exchange 2010 connection, a stored
							// row whose file name is the folder path itself triggers
							// ManualRefreshMailBox2010 for the item.
							if (Global.bRMBox) {
								if (ExchangeServer.Exch2010Connected) {
									// intDBType 0 and 1 build the same query; type 1 prefixes
									// string literals with N, the SQL Server form for Unicode
									// literals.
									if (Global.intDBType == 0)
										query = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = \'" + Common.AppendBS(this.mstrExchTempFolder) + Common.ReplaceSingleQuote(strFolder) + "\'";
									else if (Global.intDBType == 1)
										query = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = N\'" + Common.AppendBS(this.mstrExchTempFolder) + Common.ReplaceSingleQuote(strFolder) + "\'";

									dt = this.objDB.get_Data(query);
									//For Rename Scenario
									if (dt != null && dt.Rows.Count > 0) {
										ManualRefreshMailBox2010(strExt, strName, Item.Text);
									}
								}
							}
							dt = null;
							// For status 2, if a row for the parent folder path exists, the item's
							// own row is deleted and mailBoxCount becomes the row count, which
							// skips the per-item writes below.
							if ((NewStatus == 2)) {
								//to check all are deleted 
								if (Global.intDBType == 0)
									query = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = \'" + Common.AppendBS(this.mstrExchTempFolder) + Common.ReplaceSingleQuote(strFolder) + "\'";
								else if (Global.intDBType == 1)
									query = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = N\'" + Common.AppendBS(this.mstrExchTempFolder) + Common.ReplaceSingleQuote(strFolder) + "\'";

								dt = this.objDB.get_Data(query);
								if (dt != null && dt.Rows.Count > 0) {
									mailBoxCount = dt.Rows.Count;
									if (Global.intDBType == 0)
										query = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN('" + Common.ReplaceSingleQuote(strName) + "') AND [FileExt]='.rbexag'";
									else if (Global.intDBType == 1)
										query = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName] IN(N'" + Common.ReplaceSingleQuote(strName) + "') AND [FileExt]='.rbexag'";
									this.objDB.update_Data(query);
								}
							} else if ((NewStatus == -1)) {
								// Status -1 only reads, so a count of 1 skips all database writes.
								mailBoxCount = 1;
							}
							// Reached for status 2 without a folder row and for every status other
							// than 2 and -1. Only positive statuses write: an existing item row is
							// updated, otherwise a new row with Type 2 and Permanent 'Y' is
							// inserted, while status 0 only runs the select.
							if ((mailBoxCount == 0)) {
								if (Global.intDBType == 0)
									query = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = \'" + Common.ReplaceSingleQuote(strName) + "\'";
								else if (Global.intDBType == 1)
									query = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type From Backupset WHERE Backupset.FilePath = 'ADDED_PLUGINS' AND Backupset.SetNameID = " + Global.StartupSetID + " AND Backupset.FileExt = '.rbexag' AND Backupset.FileName = N\'" + Common.ReplaceSingleQuote(strName) + "\'";

								dt = this.objDB.get_Data(query);
								if ((NewStatus > 0)) {
									if (dt != null && dt.Rows.Count > 0) {
										// Status 1 and other positive values produce the same
										// effect: the value is written into both Status and
										// Temp_Status.
										if ((NewStatus == 1)) {
											if (Global.intDBType == 0)
												query = "UPDATE Backupset SET [Status] = 1,[Temp_Status] = 1 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.ReplaceSingleQuote(strName.ToString()) + "' AND [FileExt]='.rbexag'";
											else if (Global.intDBType == 1)
												query = "UPDATE Backupset SET [Status] = 1,[Temp_Status] = 1 WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.ReplaceSingleQuote(strName.ToString()) + "' AND [FileExt]='.rbexag'";
										} else {
											if (Global.intDBType == 0)
												query = "UPDATE Backupset SET [Status] = " + NewStatus + ",[Temp_Status] = " + NewStatus + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]='" + Common.ReplaceSingleQuote(strName.ToString()) + "' AND [FileExt]='.rbexag'";
											else if (Global.intDBType == 1)
												query = "UPDATE Backupset SET [Status] = " + NewStatus + ",[Temp_Status] = " + NewStatus + " WHERE [FilePath] ='ADDED_PLUGINS' AND [SetNameID]=" + Global.StartupSetID + " AND [FileName]=N'" + Common.ReplaceSingleQuote(strName.ToString()) + "' AND [FileExt]='.rbexag'";
										}
										this.objDB.update_Data(query);
									} else {
										if (Global.intDBType == 0)
											query = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(strName) + "','.rbexag',2," + NewStatus + ",'Y'," + NewStatus + ")";
										else if (Global.intDBType == 1)
											query = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + Common.ReplaceSingleQuote(strName) + "','.rbexag',2," + NewStatus + ",'Y'," + NewStatus + ")";
										this.objDB.update_Data(query);
									}
								}
							}
						} else if (Node.Text == "SharePoint") {
							strName = mstrSPointTempFolder;
							strExt = ".rbsp";
							//To Handle Sharepoint Node Selection 
						} else if (Common.CheckSPUserData(Node.UserData.ToString())) {
							// SharePoint entries are named by their UserData category folder plus
							// the display name; site collection names pass through
							// Common.ConvertSPWebSite first.
							if ((Node.UserData.ToString() == "Site Collections")) {
								strName = Common.AppendBS(this.mstrSPointTempFolder) + Common.AppendBS("Site Collections") + Common.ConvertSPWebSite(Node.DisplayName, false) + ".rbsp";
							} else if ((Node.UserData.ToString() == "Backup Items")) {
								strName = Common.AppendBS(this.mstrSPointTempFolder) + Common.AppendBS("Backup Items") + Node.DisplayName + ".rbsp";
							}
							strExt = ".rbsp";
						} else if (Node.Text == "Exchange Server(VSS)") {
							// Both Exchange VSS node texts map to the same ExchangeDB.rbexvss
							// entry, so selecting either one changes a single shared status.
							strExt = ".rbexvss";
							strName = Common.AppendBS(this.mstrExchangeDBTempFolder) + "ExchangeDB.rbexvss";
						} else if (Node.Text == "Exchange Server-Database Level") {
							strExt = ".rbexvss";
							strName = Common.AppendBS(this.mstrExchangeDBTempFolder) + "ExchangeDB.rbexvss";
						} else if (Node.Text == "Active Directory(VSS)") {
							strExt = ".rbadvss";
							strName = Common.AppendBS(this.mstrADDBTempFolder) + "ADDB.rbadvss";
						}
						// Set for every custom virtual node, including texts that match no branch
						// and leave the name and extension empty.
						lngType = 4;
					}
				} else {
					//Check if the drive selection is through my computer node & if the contents is grid is only the selected drive,not all drives -WSRECOVERY
					if (Common.Left(Node.Path.ToString(), 3) == "::{" && folderView1.SelectedNode.DisplayName.ToString() == "My Computer") {
						strTreeName = "DISKDRIVE";
						strName = Item.Path;
						int bs = Common.FindRoot(Item.Path, "\\");
						if (bs > 0) {
							strTreeName = Common.Mid(Item.Path, 1, bs - 1);
							strName = Common.Mid(Item.Path, bs + 1, Item.Path.Length);
						}
						strExt = "";
						lngType = 4;
					} else if (Common.Left(Node.Path.ToString(), 3) == "::{" && cmbbackupset.Text.ToString().ToLower().Trim() != Global.BackupSetNameBMR.ToLower().Trim()) {
						strTreeName = "DISKDRIVE";
						strName = Item.Path;
						int bs = Common.FindRoot(Item.Path, "\\");
						if (bs > 0) {
							strTreeName = Common.Mid(Item.Path, 1, bs - 1);
							strName = Common.Mid(Item.Path, bs + 1, Item.Path.Length);
						}
						strExt = "";
						lngType = 4;
					} else {
						// Ordinary folders: the node path is the tree name, the item's name and
						// extension come from its path, and Common.FileInfoType decides between
						// type 2 and 3.
						strTreeName = Node.Path;
						strExt = Common.FileExtOnly(Item.Path);
						strName = Common.FileNameOnly(Item.Path);
						if (Common.FileInfoType(Item.Path) == "Directory") {
							lngType = 2;
						} else {
							lngType = 3;
						}
					}
				}
				// CBUSet.ParentStatus is computed for the same key and passed to both
				// CurrentStatus and ChangeStatus.
				lngStatus = CBUSet.CurrentStatus(strTreeName, strName, strExt, lngType, CBUSet.ParentStatus(strTreeName, strName, strExt, lngType));
				// For any NewStatus other than -1, ChangeStatus is called whether or not the
				// status already matches, and its result replaces lngStatus.
				if (!(NewStatus == -1)) {
					if (!(lngStatus == NewStatus)) {
						lngStatus = CBUSet.ChangeStatus(strTreeName, strName, strExt, lngType, NewStatus, CBUSet.ParentStatus(strTreeName, strName, strExt, lngType), true);
					} else {
						lngStatus = CBUSet.ChangeStatus(strTreeName, strName, strExt, lngType, NewStatus, CBUSet.ParentStatus(strTreeName, strName, strExt, lngType), true);
					}
				}
				// Only files get a Type column value: the user type name when Global.ViewUTypes
				// and CBUSet.AutoSelect are both set, otherwise the file type name from
				// Common.FileTypeName.
				if (lngType == 3) {
					if (Global.ViewUTypes && CBUSet.AutoSelect) {
						strItemType = CBUSet.UserTypeName(strTreeName, strName, strExt, lngType);
					} else {
						strItemType = Common.FileTypeName(strName);
					}
				} else {
					strItemType = "";
				}
				// Statuses 1, 2 and 5 select the exclude, include and include-with-permissions
				// overlays; any other status sets the overlay to 0.
				switch (lngStatus) {
					case 1:
						Item.OverlayIconIndex = (LogicNP.FileViewControl.OverlayIcons)Global.lngFlistSmallExclude;
						if (strItemType != "") {
							Item.SetColumnText("Type", 2, strItemType);
						}
						break;
					case 2:
						Item.OverlayIconIndex = (LogicNP.FileViewControl.OverlayIcons)Global.lngFlistSmallInclude;
						if (strItemType != "") {
							Item.SetColumnText("Type", 2, strItemType);
						}
						break;
					case 5:
						Item.OverlayIconIndex = (LogicNP.FileViewControl.OverlayIcons)Global.lngFlistSmallInclPermissions;
						if (strItemType != "") {
							Item.SetColumnText("Type", 2, strItemType);
						}
						break;
					default:
						if ((Item.GetAttributes((LogicNP.FileViewControl.ItemAttributes)0x10000) & (LogicNP.FileViewControl.ItemAttributes)0x10000) != 0) {
							Item.OverlayIconIndex = (LogicNP.FileViewControl.OverlayIcons)0;
						} else if (((int)Item.GetAttributes((LogicNP.FileViewControl.ItemAttributes)WS_MINIMIZEBOX) & WS_MINIMIZEBOX) != 0) {
							Item.OverlayIconIndex = (LogicNP.FileViewControl.OverlayIcons)0;
						} else {
							Item.OverlayIconIndex = (LogicNP.FileViewControl.OverlayIcons)0;
						}
						if (strItemType != "") {
							Item.SetColumnText("Type", 2, strItemType);
							// For the bare-metal set, columns 3 and 4 are filled with the total
							// size and free space that BindVolumeSizeFileView_BMR returns for the
							// item text.
							if (cmbbackupset.Text.Trim().ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim()) {
								Item.SetColumnText("Total Size", 3, BindVolumeSizeFileView_BMR(Item.Text, 3));
								Item.SetColumnText("Free Space", 4, BindVolumeSizeFileView_BMR(Item.Text, 4));
							}
							break; 
						} else {
							// Fills the same size columns when there is no type text, as for
							// directory and type 4 entries.
							if (cmbbackupset.Text.Trim().ToLower().Trim() == Global.BackupSetNameBMR.ToLower().Trim()) {
								Item.SetColumnText("Total Size", 3, BindVolumeSizeFileView_BMR(Item.Text, 3));
								Item.SetColumnText("Free Space", 4, BindVolumeSizeFileView_BMR(Item.Text, 4));
							}
						}
						break;
						}
			} catch (Exception ex) {
				Logs.WriteLog("Excp in SetItemStatus(): " + ex.Message.ToString(), 0, 0);
			} finally {
			}
		}
		#endregion

	}

}
