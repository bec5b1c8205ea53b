/*
 * Keeps the Backupset rows for Exchange mailboxes in the startup backup set in step with the
 * mailbox list and the folder tree. Every query is a string built per database type. SQL Server
 * literals get an N prefix so Unicode names survive; SQLite literals do not. Rows are matched on
 * FilePath 'ADDED_PLUGINS', Global.StartupSetID, extension and FileName. EInclude and the two
 * refresh methods read mailbox names from ExchangeServer.GetMailboxes, or from the keys of
 * PSMailboxes.ini in the client DB folder when that gives nothing, then add a parent row for the
 * Exchange path and one child row per mailbox where none exists. SClearMailBoxList goes the other
 * way, copying a stored Status into the node selected in folderView1, and every method logs
 * exceptions instead of passing them to the caller.
 */
using System;
using Microsoft.VisualBasic;
using System.Data;
using System.Management;
using System.Timers;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace rClient
{
	public partial class frmRbclient : Form
	{
        #region Exchange_MailBoxes
		/// <summary>
		/// Finds the rows for one mailbox path under the Exchange temp folder and pushes their
		/// stored Status into folderView1.SelectedNode, then refreshes that node's subfolders, file
		/// list and highlights. The FileName it matches is the escaped temp folder, then the value
		/// Common.AppendBS gives for "MailBoxes", then the escaped strExchPath, concatenated. Every
		/// row acts on the same selected node, so when several rows match, the last row's Status is
		/// the one left on the node. If no row matches, the tree is not touched.
		/// </summary>
		public void SClearMailBoxList(string strExchPath)
		{
			string strQuery = "";
			DataTable rsETempList = new DataTable();
			try
			{
				// Only SQLite and SQL Server build a query; any other Global.intDBType leaves
				// strQuery as the empty string set above.
				if (Global.intDBType == ((int)enumDBType.enumSQLite))
				{
					strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset " + "WHERE Backupset.FilePath = 'ADDED_PLUGINS' " + "AND Backupset.SetNameID = " + Global.StartupSetID + " " + "AND Backupset.FileExt = '.rbexag' " + "AND Backupset.FileName ='" + Common.ReplaceSingleQuote(Common.AppendBS(mstrExchTempFolder)) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(strExchPath) + "'";
				}
				else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
				{
					// Same query as the SQLite branch except for the N prefix on the FileName
					// literal, which makes SQL Server read it as a Unicode string.
					strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset " + "WHERE Backupset.FilePath = 'ADDED_PLUGINS' " + "AND Backupset.SetNameID = " + Global.StartupSetID + " " + "AND Backupset.FileExt = '.rbexag' " + "AND Backupset.FileName =N'" + Common.ReplaceSingleQuote(Common.AppendBS(mstrExchTempFolder)) + Common.AppendBS("MailBoxes") + Common.ReplaceSingleQuote(strExchPath) + "'";
				}
				rsETempList = objDB.get_Data(strQuery);
				// A null table and an empty table both skip the tree update.
				if (rsETempList != null)
				{
					if (rsETempList.Rows.Count > 0)
					{
						for (int i = 0; i <= rsETempList.Rows.Count - 1; i++)
						{
                            // Status is converted to int; a DBNull or non-numeric value throws
                            // here and ends the loop through the catch below, which only logs it.
                            SetFolderStatus(folderView1.SelectedNode, Convert.ToInt32(rsETempList.Rows[i]["Status"]), true);
							// The same node then goes with -1 to the subfolder and file list
							// helpers, after its own status is set, and SetFolderHighlights runs
							// last so it follows all three updates.
							SetFoldersRecursive(folderView1.SelectedNode, -1, false, false);
							SetFileListStatus(folderView1.SelectedNode, -1, false);
                            SetFolderHighlights(folderView1.SelectedNode);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Nothing is rethrown, so a caller cannot tell a failed update from one where no
				// row matched.
				Logs.WriteLog("Excp(SClearMailBoxList()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}
		/// <summary>
		/// Adds one child row per mailbox under strExchPath and then removes the row for
		/// strExchPath itself, leaving only the mailbox rows. Example: with strExchPath P and
		/// mailboxes A and B, the first pass inserts a row for P if missing, each pass inserts the
		/// row for P joined with A or B if missing, and the final DELETE removes P, leaving two
		/// rows. sExt is used only in the existence checks; rows are always written and deleted
		/// with '.rbexag'.
		/// </summary>
		public void EInclude(string sExt, string strExchPath, string strMailBox)
		{
			string[] arrMailBoxes = null;
			string strQuery = "";
			string strCompExchPath = "";
			DataTable rsETempList = new DataTable();
			try
			{
				// Deletes any old PSMailboxes.ini before asking for mailboxes, so a file read by
				// the fallback below was written after this point; a failed delete is ignored, and
				// then the old file may still be read.
				try
				{
					if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
					{
						File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
					}
				}
				catch (Exception)
				{
				}
				// Strings.Replace with start 1 and count -1 removes every case-sensitive
				// occurrence of "MailBoxes\" from strMailBox, not only a leading one; for example
				// "MailBoxes\Sales" becomes "Sales".
				arrMailBoxes = ExchangeServer.GetMailboxes("MailBoxes", Strings.Replace(strMailBox, "MailBoxes\\", "", 1, -1, CompareMethod.Binary));
				// The ini keys are used only when GetMailboxes gives null or an empty array.
				if (arrMailBoxes == null || arrMailBoxes.Length == 0)
				{
					arrMailBoxes = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
				}
				// Length >= 0 holds for any non-null array, so an empty list still reaches the
				// DELETE after the loop and removes the parent row without adding children; only a
				// null list leaves the table unchanged.
				if (arrMailBoxes != null && arrMailBoxes.Length >= 0)
				{
					for (int i = 0; i <= arrMailBoxes.Length - 1; i++)
					{
						strCompExchPath = arrMailBoxes[i].ToString();
						{
							// The parent row for strExchPath is checked only on the first pass, so
							// it is inserted at most once per call.
							if (i == 0)
							{
								if (Global.intDBType == ((int)enumDBType.enumSQLite))
								{
									strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + Common.ReplaceSingleQuote(strExchPath) + "'";
								}
								else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
								{
									strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + Common.ReplaceSingleQuote(strExchPath) + "'";
								}
								// get_Data returns the matching rows; the result is used only for
								// the null test and the row count.
								rsETempList = objDB.get_Data(strQuery);
								if (rsETempList != null)
								{
									// Inserts only when no row matches, so repeated calls add no
									// duplicates; a null result from get_Data skips the insert.
									if (rsETempList.Rows.Count == 0)
									{
										if (Global.intDBType == ((int)enumDBType.enumSQLite))
										{
											// Values are SetNameID, FilePath 'ADDED_PLUGINS', the
											// escaped path, '.rbexag', Type 2, Status 2, Permanent
											// 'Y' and Temp_Status 2.
											strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(strExchPath) + "','.rbexag',2,2,'Y',2)";
										}
										else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
										{
											strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + Common.ReplaceSingleQuote(strExchPath) + "','.rbexag',2,2,'Y',2)";
										}
										objDB.update_Data(strQuery);
									}
								}
							}
							rsETempList = null;
							// The child FileName is strExchPath joined by Common.AppendBS to the
							// mailbox name. It is escaped once here, so the queries below embed it
							// as is, and escaping it again would change the name being matched.
							string strCompExchFullPath = Common.AppendBS(strExchPath) + strCompExchPath;
							strCompExchFullPath = Common.ReplaceSingleQuote(strCompExchFullPath);
							if (Global.intDBType == ((int)enumDBType.enumSQLite))
							{
								strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + strCompExchFullPath + "'";
							}
							else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
							{
								strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + strCompExchFullPath + "'";
							}
							rsETempList = objDB.get_Data(strQuery);
							if (rsETempList != null)
							{
								// Same existence check as for the parent row: a child row is
								// inserted only when no row with this FileName and extension
								// exists.
								if (rsETempList.Rows.Count == 0)
								{
									if (Global.intDBType == ((int)enumDBType.enumSQLite))
									{
										strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
									}
									else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
									{
										strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
									}
									objDB.update_Data(strQuery);
								}
							}
						}
					}
					// Runs after the loop, so the parent row inserted on the first pass is removed
					// again; it also removes a parent row that existed before the call.
					if (Global.intDBType == ((int)enumDBType.enumSQLite))
					{
						strQuery = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS'" + " AND [SetNameID]=" + Global.StartupSetID + " " + "AND [FileName]='" + Common.ReplaceSingleQuote(strExchPath) + "'" + " AND [FileExt]='.rbexag'";
					}
					else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
					{
						strQuery = "DELETE FROM BackupSet WHERE [FilePath] ='ADDED_PLUGINS'" + " AND [SetNameID]=" + Global.StartupSetID + " " + "AND [FileName]=N'" + Common.ReplaceSingleQuote(strExchPath) + "'" + " AND [FileExt]='.rbexag'";
					}
					objDB.update_Data(strQuery);
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(EInclude()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}
		/// <summary>
		/// Does the same lookup and inserts as EInclude but has no closing DELETE, so the parent
		/// row for strExchPath stays next to the child rows. Example: with mailboxes A and B and no
		/// matching rows at the start, three rows result: the path itself, and the path joined with
		/// A and with B.
		/// </summary>
		public void ManualRefreshMailBox2010_OLD(string sExt, string strExchPath, string strMailBox)
		{
			string[] arrMailBoxes = null;
			string strQuery = "";
			string strCompExchPath = "";
			DataTable rsETempList = new DataTable();
			try
			{
				try
				{
					if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
					{
						File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
					}
				}
				catch (Exception)
				{
				}
				// The prefix "MailBoxes\" is stripped from every position in strMailBox,
				// case-sensitively, as in EInclude.
				arrMailBoxes = ExchangeServer.GetMailboxes("MailBoxes", Strings.Replace(strMailBox, "MailBoxes\\", "", 1, -1, CompareMethod.Binary));
				if (arrMailBoxes == null || arrMailBoxes.Length == 0)
				{
					arrMailBoxes = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
				}
				// An empty list passes this test as well; here it only means the loop does nothing
				// and no row is written.
				if (arrMailBoxes != null && arrMailBoxes.Length >= 0)
				{
					for (int i = 0; i <= arrMailBoxes.Length - 1; i++)
					{
						strCompExchPath = arrMailBoxes[i].ToString();
						{
							if (i == 0)
							{
								if (Global.intDBType == ((int)enumDBType.enumSQLite))
								{
									strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + Common.ReplaceSingleQuote(strExchPath) + "'";
								}
								else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
								{
									strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + Common.ReplaceSingleQuote(strExchPath) + "'";
								}
								rsETempList = objDB.get_Data(strQuery);
								if (rsETempList != null)
								{
									if (rsETempList.Rows.Count == 0)
									{
										if (Global.intDBType == ((int)enumDBType.enumSQLite))
										{
											strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(strExchPath) + "','.rbexag',2,2,'Y',2)";
										}
										else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
										{
											strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + Common.ReplaceSingleQuote(strExchPath) + "','.rbexag',2,2,'Y',2)";
										}
										objDB.update_Data(strQuery);
									}
								}
							}
							rsETempList = null;
							// Escaped once here; the SELECT and INSERT below embed this value
							// without escaping it again.
							string strCompExchFullPath = Common.AppendBS(strExchPath) + strCompExchPath;
							strCompExchFullPath = Common.ReplaceSingleQuote(strCompExchFullPath);
							if (Global.intDBType == ((int)enumDBType.enumSQLite))
							{
								strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + strCompExchFullPath + "'";
							}
							else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
							{
								strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + strCompExchFullPath + "'";
							}
							rsETempList = objDB.get_Data(strQuery);
							if (rsETempList != null)
							{
								if (rsETempList.Rows.Count == 0)
								{
									if (Global.intDBType == ((int)enumDBType.enumSQLite))
									{
										strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
									}
									else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
									{
										strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
									}
									objDB.update_Data(strQuery);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The log tag has no _OLD suffix, so entries from this method and from
				// ManualRefreshMailBox2010_OLD1 carry the same text.
				Logs.WriteLog("Excp(ManualRefreshMailBox2010()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}
		/// <summary>
		/// Gates the refresh on a marker row whose FileName is the escaped Exchange temp folder
		/// followed by "MailBoxes". A marker with Status "1" stops the method at once. A marker
		/// with any other status takes the first branch; no marker takes the else branch. Child
		/// rows are written only when Global.EInclude is true, and in that case the parent row for
		/// strExchPath is deleted in both branches.
		/// </summary>
		public void ManualRefreshMailBox2010_OLD1(string sExt, string strExchPath, string strMailBox)
		{
			string[] arrMailBoxes = null;
			string strQuery = "";
			string strCompExchPath = "";
			DataTable rsETempList = new DataTable();
			bool bETempRstFound = false;
			bool bEIncudeDeleted = false;
			try
			{
				try
				{
					if (File.Exists(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini"))
					{
						File.Delete(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
					}
				}
				catch (Exception)
				{
				}
				// This query is the same for both database types, with no N prefix on the FileName
				// literal. The FileName it matches ends in "MailBoxes" with no mailbox path after
				// it, unlike the one in SClearMailBoxList.
				strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset " + "WHERE Backupset.FilePath = 'ADDED_PLUGINS' " + "AND Backupset.SetNameID = " + Global.StartupSetID + " " + "AND Backupset.FileExt = '.rbexag' " + "AND Backupset.FileName = '" + Common.ReplaceSingleQuote(Common.AppendBS(mstrExchTempFolder)) + "MailBoxes'";
				rsETempList = objDB.get_Data(strQuery);
				if (rsETempList != null)
				{
					if (rsETempList.Rows.Count > 0)
					{
						// Status is compared as text, so only a value whose string form is "1"
						// stops the refresh; only the first returned row is checked.
						if (!string.Equals(rsETempList.Rows[0]["Status"].ToString(), "1", StringComparison.CurrentCultureIgnoreCase))
						{
							bETempRstFound = true;
						}
						else
						{
							return;
						}
					}
				}
				if (bETempRstFound == true)
				{
					if (Global.intDBType == ((int)enumDBType.enumSQLite))
					{
						strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + Common.ReplaceSingleQuote(strExchPath) + "'";
					}
					else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
					{
						strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + Common.ReplaceSingleQuote(strExchPath) + "'";
					}
					// The result is only tested for null; Rows.Count >= 0 holds for any table, so
					// a present and a missing parent row both go on to fetch mailboxes.
					rsETempList = objDB.get_Data(strQuery);
					if (rsETempList != null)
					{
						if (rsETempList.Rows.Count >= 0)
						{
							arrMailBoxes = ExchangeServer.GetMailboxes("MailBoxes", Strings.Replace(strMailBox, "MailBoxes\\", "", 1, -1, CompareMethod.Binary));
							if (arrMailBoxes == null || arrMailBoxes.Length == 0)
							{
								arrMailBoxes = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
							}
							if (arrMailBoxes != null && arrMailBoxes.Length >= 0)
							{
								for (int i = 0; i <= arrMailBoxes.Length - 1; i++)
								{
									strCompExchPath = arrMailBoxes[i].ToString();
									{
										// On the first pass the parent row is inserted if missing;
										// if it exists with Status "1", the method returns before
										// any child row is written.
										if (i == 0)
										{
											if (Global.intDBType == ((int)enumDBType.enumSQLite))
											{
												strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + Common.ReplaceSingleQuote(strExchPath) + "'";
											}
											else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
											{
												strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + Common.ReplaceSingleQuote(strExchPath) + "'";
											}
											rsETempList = objDB.get_Data(strQuery);
											if (rsETempList != null)
											{
												if (rsETempList.Rows.Count == 0)
												{
													if (Global.intDBType == ((int)enumDBType.enumSQLite))
													{
														strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + Common.ReplaceSingleQuote(strExchPath) + "','.rbexag',2,2,'Y',2)";
													}
													else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
													{
														strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + Common.ReplaceSingleQuote(strExchPath) + "','.rbexag',2,2,'Y',2)";
													}
													objDB.update_Data(strQuery);
												}
												else
												{
													if (string.Equals(rsETempList.Rows[0]["Status"].ToString(), "1", StringComparison.CurrentCultureIgnoreCase))
													{
														return;
													}
												}
											}
										}
										// Without Global.EInclude, the loop only ensures the
										// parent row and adds no child rows.
										if (Global.EInclude == true)
										{
											// The flag makes the DELETE run once per call, on the
											// first pass. When the parent row was just inserted
											// above, this removes it again in the same pass.
											// Example: two mailboxes, no matching rows and
											// EInclude true give a parent insert, a parent delete
											// and two child inserts.
											if (bEIncudeDeleted == false)
											{
												if (Global.intDBType == ((int)enumDBType.enumSQLite))
												{
													strQuery = "DELETE FROM BackupSet " + "WHERE [FilePath] ='ADDED_PLUGINS'" + " AND [SetNameID]=" + Global.StartupSetID + " " + "AND [FileName]='" + Common.ReplaceSingleQuote(strExchPath) + "'" + " AND [FileExt]='.rbexag'";
												}
												else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
												{
													strQuery = "DELETE FROM BackupSet " + "WHERE [FilePath] ='ADDED_PLUGINS'" + " AND [SetNameID]=" + Global.StartupSetID + " " + "AND [FileName]=N'" + Common.ReplaceSingleQuote(strExchPath) + "'" + " AND [FileExt]='.rbexag'";
												}
												objDB.update_Data(strQuery);
												bEIncudeDeleted = true;
											}
											rsETempList = null;
											string strCompExchFullPath = Common.AppendBS(strExchPath) + strCompExchPath;
											// The child path is escaped once here and embedded as
											// is in the SELECT and INSERT below.
											strCompExchFullPath = Common.ReplaceSingleQuote(strCompExchFullPath);
											if (Global.intDBType == ((int)enumDBType.enumSQLite))
											{
												strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + strCompExchFullPath + "'";
											}
											else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
											{
												strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + strCompExchFullPath + "'";
											}
											rsETempList = objDB.get_Data(strQuery);
											if (rsETempList != null)
											{
												if (rsETempList.Rows.Count == 0)
												{
													if (Global.intDBType == ((int)enumDBType.enumSQLite))
													{
														strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
													}
													else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
													{
														strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
													}
													objDB.update_Data(strQuery);
												}
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// With no marker row, the refresh runs only if the parent row already exists.
					// A missing parent row leaves the table unchanged, and this branch never
					// inserts a parent row.
					if (Global.intDBType == ((int)enumDBType.enumSQLite))
					{
						strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + Common.ReplaceSingleQuote(strExchPath) + "'";
					}
					else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
					{
						strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + Common.ReplaceSingleQuote(strExchPath) + "'";
					}
					rsETempList = objDB.get_Data(strQuery);
					if (rsETempList != null)
					{
						if (rsETempList.Rows.Count > 0)
						{
							// The same Status "1" stop as for the marker row, checked on the
							// parent's first row.
							if (string.Equals(rsETempList.Rows[0]["Status"].ToString(), "1", StringComparison.CurrentCultureIgnoreCase))
							{
								return;
							}
							else
							{
								// Mailbox names are fetched only when the parent row exists with a
								// status other than "1".
								arrMailBoxes = ExchangeServer.GetMailboxes("MailBoxes", Strings.Replace(strMailBox, "MailBoxes\\", "", 1, -1, CompareMethod.Binary));
								if (arrMailBoxes == null || arrMailBoxes.Length == 0)
								{
									arrMailBoxes = ReadAllKeys(Common.AppendBS(Global.ClientDB) + "PSMailboxes.ini");
								}
								// The parent row is deleted before the list is checked, so with
								// Global.EInclude true it is removed even when no mailbox names
								// are found.
								if (Global.EInclude == true)
								{
									if (Global.intDBType == ((int)enumDBType.enumSQLite))
									{
										strQuery = "DELETE FROM BackupSet " + "WHERE [FilePath] ='ADDED_PLUGINS'" + " AND [SetNameID]=" + Global.StartupSetID + " " + "AND [FileName]='" + Common.ReplaceSingleQuote(strExchPath) + "'" + " AND [FileExt]='.rbexag'";
									}
									else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
									{
										strQuery = "DELETE FROM BackupSet " + "WHERE [FilePath] ='ADDED_PLUGINS'" + " AND [SetNameID]=" + Global.StartupSetID + " " + "AND [FileName]=N'" + Common.ReplaceSingleQuote(strExchPath) + "'" + " AND [FileExt]='.rbexag'";
									}
									objDB.update_Data(strQuery);
								}
								// Length >= 0 makes this only a null check; an empty list skips
								// the loop after the parent row is already gone.
								if (arrMailBoxes != null && arrMailBoxes.Length >= 0)
								{
									if (Global.EInclude == true)
									{
										// Each mailbox name gets a child row if no row with that
										// FileName exists; no parent row is written in this
										// branch.
										for (int i = 0; i <= arrMailBoxes.Length - 1; i++)
										{
											strCompExchPath = arrMailBoxes[i].ToString();
											rsETempList = null;
											string strCompExchFullPath = Common.AppendBS(strExchPath) + strCompExchPath;
											strCompExchFullPath = Common.ReplaceSingleQuote(strCompExchFullPath);
											if (Global.intDBType == ((int)enumDBType.enumSQLite))
											{
												strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = '" + strCompExchFullPath + "'";
											}
											else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
											{
												strQuery = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FilePath, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status, Backupset.Permanent, Backupset.Type " + "From Backupset WHERE Backupset.FilePath='ADDED_PLUGINS' " + "AND Backupset.SetNameID=" + Global.StartupSetID + " " + "AND Backupset.FileExt ='" + Common.ReplaceSingleQuote(sExt) + "' " + "AND Backupset.FileName = N'" + strCompExchFullPath + "'";
											}
											// A null result skips the insert for this mailbox, and
											// the loop moves on to the next name.
											rsETempList = objDB.get_Data(strQuery);
											if (rsETempList != null)
											{
												if (rsETempList.Rows.Count == 0)
												{
													if (Global.intDBType == ((int)enumDBType.enumSQLite))
													{
														strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS','" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
													}
													else if (Global.intDBType == ((int)enumDBType.enumSQLServer))
													{
														strQuery = "INSERT INTO Backupset ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [Permanent], [Temp_Status]) " + "VALUES (" + Global.StartupSetID + ",'ADDED_PLUGINS',N'" + strCompExchFullPath + "','.rbexag',2,2,'Y',2)";
													}
													objDB.update_Data(strQuery);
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
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(ManualRefreshMailBox2010()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}
		#endregion
	}
}
