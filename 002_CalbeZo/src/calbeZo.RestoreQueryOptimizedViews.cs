/*
 * Builds Jet-style SQL views (IIf, Last, #date# literals) and a parameterized filter that pick the
 * files of a restore job, then returns an open OleDbDataReader over the next batch. On the first
 * batch (Manager.ENH_Current_Batch is 0) it drops and recreates FullCatalog, and FullCatalogLatest
 * when only the latest versions are wanted. For a restore-all, it also flags matching Catalog rows
 * with [Restore] = -1 and stores file and byte totals on Manager. Each later call reads up to
 * Manager.ENH_Batch_Size flagged rows that still pass the same filters. A mask of "-1" skips all
 * of this and returns every flagged status-2 row as a resume.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using Microsoft.VisualBasic.PowerPacks;
using System.IO;
using Restore.UIControls;
using System.Threading;
using System.Globalization;
using System.Security.Principal;
using System.Windows.Forms.VisualStyles;

namespace CalbeZo
{
	public partial class calbeZo : CatalogForm
	{
		
		private OleDbDataReader RestoreQuery_OPTIMIZED_VIEWS(long lngSetID, bool bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
		{
			// Batch mode is set on Manager before any branch, so the resume path sets it too.
			Manager.ENH_Batch = true;
			
			string sFullCatalogSql = null;
			
			string sWhere = "";
			string sMaskWhere = "";
			
			string sSelect = null;
			string sFrom = null;
			string sSetWhere = null;
			string sInSpec = null;
			string sInSpecWhere = null;
			string sContWhere = "";
			string sStatusCheck = null;
			string sViewName = null;
			string sSourceView = null;
			OleDbCommand oOleCom = new OleDbCommand();
			OleDbDataReader oRst = null;
			
			string sWild = null;
			string sSubExt = null;
			List<string> lstMaskValues = new List<string>();
			
			CultureInfo enUS = new CultureInfo("en-US");
			
			Manager.WriteLog("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
			Manager.WriteLog("CALLING RestoreQuery_OPTIMIZED_VIEWS(Ctrl)...");
			Manager.WriteLog("ENH_Current_Batch : " + Manager.ENH_Current_Batch);
			
			// Views are rebuilt only on the first batch, and later batches query whatever batch 0
			// created.
			if (Manager.ENH_Current_Batch == 0)
			{
				oOleCom.Connection = oleDB;
				try
				{
					// A failed drop is only logged, so the CREATE VIEW below is still attempted.
					DeleteQuery("FullCatalog");
				}
				catch (Exception ex)
				{
					Manager.WriteLog("Error - " + ex.Message.ToString());
				}
				
				try
				{
					// OrigName prefers the long path. The RIGHT JOIN keeps every Catalog row, so
					// where no LongPaths256 row matches, the concatenation is Null and IIf falls
					// back to [Filename].
					sSelect = "SELECT C.ID, C.DateStamp, C.SetNameID, C.Extension, C.[File], C.[Restore], C.[Delete], C.Status, C.Attributes, C.Filename, C.StoreMethod, C.StoreName, C.LongPathID, C.OrigSize, C.PrepSize, C.TrfResult, C.PrepResult, C.Patch, C.FullPFolder, IIf(IsNull(LP.[SourceFolder] + '' + LP.[SourceFile]),[Filename],LP.[SourceFolder] + '' + LP.[SourceFile]) AS OrigName, SN.Name AS SetName, C.SubFolder, C.EncryptMethod, C.Plugin, C.ModifiedDate, C.PatchName, C.DependentFolder, C.BackupLocation, C.LPathID, C.FileIndex, LP.[SourceFolder] AS [SourceFolder], LP.[SourceFile] AS [SourceFile], C.[FileIndex] AS FileIndex";
					sFrom = " FROM SetNames SN INNER JOIN (LongPaths256 LP RIGHT JOIN [Catalog] C ON LP.LPathID = C.LPathID) ON SN.ID = C.SetNameID";
					sFullCatalogSql = sSelect + sFrom;
					oOleCom.CommandText = "CREATE VIEW FullCatalog AS " + sFullCatalogSql;
					Manager.WriteLog("QUERY 0 - " + oOleCom.CommandText);
					if (oOleCom.Connection.State != System.Data.ConnectionState.Open)
					{
						oOleCom.Connection.Open();
					}
					oOleCom.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Manager.WriteLog("Excp(0) - " + ex.Message.ToString());
				}
			}
			
			Manager.WriteLog("sMask - " + sMask);
			// A mask of "-1" means resume: no date, set or name filters and no batch limit, just
			// every row still flagged for restore with status 2.
			if (sMask == "-1")
			{
				try
				{
					Manager.ENH_Status = "Resume";
					oOleCom.Connection = oleDB;
					oOleCom.CommandText = "SELECT * FROM FullCatalog WHERE [Restore] = -1 AND [Status] = 2";
					Manager.WriteLog("QUERY 1 - " + oOleCom.CommandText);
					if (oOleCom.Connection.State != System.Data.ConnectionState.Open)
					{
						oOleCom.Connection.Open();
					}
					oRst = oOleCom.ExecuteReader();
				}
				catch (Exception ex)
				{
					// Only this branch reports errors to the user. The text comes from the
					// language file when custom loading is on, otherwise the English default is
					// used, and oRst stays null.
					if (bLoadCustom == true)
					{
						MessageBox.Show(getcultureText(langfile, "NGRestore", "sMsg50", "Error in Restore File Selection , Error:") + ex.Message + " " + getcultureText(langfile, "NGRestore", "sMsg39", "in RestoreQuery(Mask:-1)"));
					}
					else
					{
						MessageBox.Show("Error in Restore File Selection , Error:" + ex.Message + " in RestoreQuery(Mask:-1)");
					}
				}
			}
			else
			{
				oOleCom.Connection = oleDB;
				try
				{
					if (Manager.ENH_Current_Batch == 0)
					{
						DeleteQuery("qryGetLatestBySet");
						DeleteQuery("qryGetLatest");
						DeleteQuery("FullCatalogBySet");
						DeleteQuery("FullCatalogLatest");
					}
				}
				catch (Exception ex)
				{
					Manager.WriteLog("Error - " + ex.Message.ToString());
				}
				try
				{
					Manager.WriteLog("LatestOnly   - " + bLatestOnly);
					Manager.WriteLog("SetID Filter - " + lngSetID);
					
					// sViewName is an empty prefix put before every column reference, so the
					// filters use bare column names and fit whichever view sSourceView names.
					sViewName = "";
					sSourceView = "FullCatalog";
					
					if (bLatestOnly == true)
					{
						sViewName = "";
						sSourceView = "FullCatalogLatest";
						if (Manager.ENH_Current_Batch == 0)
						{
							DeleteQuery(sViewName);
							if (intDBType == 0)
							{
								// Collapses FullCatalog to one row per OrigName by taking Last()
								// of each column, so each file is offered only once.
								sFullCatalogSql = "SELECT Last(FC.OrigName) AS OrigName, Last(FC.DateStamp) AS DateStamp, Last(FC.ID) AS ID, Last(FC.SetNameID) AS SetNameID, Last(FC.Extension) AS Extension, Last(FC.File) AS File, Last(FC.[Restore]) AS [Restore], Last(FC.OrigSize) AS OrigSize, Last(FC.Status) AS Status, Last(FC.PrepSize) AS PrepSize, Last(FC.Attributes) AS Attributes, Last(FC.Filename) AS Filename, Last(FC.StoreMethod) AS StoreMethod, Last(FC.StoreName) AS StoreName, Last(FC.LPathID) AS LPathID, Last(FC.SetName) AS SetName, Last(FC.SubFolder) AS SubFolder, Last(FC.FullPFolder) AS FullPFolder, Last(FC.[PLUGIN]) AS Plugin, Last(FC.PatchName) AS PatchName, Last(FC.DependentFolder) as DependentFolder, Last(FC.Patch) AS Patch, Last(FC.EncryptMethod) AS EncryptMethod FROM FullCatalog FC WHERE FC.Status = 2 ";
							}
							sFullCatalogSql = sFullCatalogSql + "GROUP BY FC.OrigName";
							oOleCom.CommandText = "CREATE VIEW " + sSourceView + " AS " + sFullCatalogSql;
							Manager.WriteLog("QUERY 1 - " + oOleCom.CommandText);
							if (oOleCom.Connection.State != System.Data.ConnectionState.Open)
							{
								oOleCom.Connection.Open();
							}
							try
							{
								oOleCom.ExecuteNonQuery();
							}
							catch (Exception ex)
							{
								Manager.WriteLog("Excp(1) - " + ex.Message.ToString());
							}
						}
					}
					
					// Date bounds are written as #...# literals formatted with en-US, so the day
					// and month order does not follow the machine's culture.
					if (bAllDate == false)
					{
						if (sDateSearch == "Before Date")
						{
							sContWhere = sViewName + "[DateStamp] <= #" + dtFrom.ToString(enUS) + "# ";
						}
						else
						{
							if (dtFrom.ToString() != null)
							{
								sContWhere = " (" + sViewName + "[DateStamp] >= #" + dtFrom.ToString(enUS) + "#) ";
							}
							// "Between Dates" adds dtTo as an inclusive upper bound. Any search
							// type other than "Before Date", "Between Dates" or "On Date" keeps
							// only the lower bound.
							if (sDateSearch == "Between Dates")
							{
								if (dtTo.ToString() != null)
								{
									sContWhere = sContWhere + " AND (" + sViewName + "[DateStamp] <= #" + dtTo.ToString(enUS) + "#) ";
								}
							}
							else if (sDateSearch == "On Date")
							{
								// "On Date" spans dtFrom to dtFrom plus one day, for example
								// midnight of the chosen day to midnight of the next, with both
								// ends included.
								dtTo = dtFrom.AddDays(1);
								sContWhere = sContWhere + " AND (" + sViewName + "[DateStamp] <= #" + dtTo.ToString(enUS) + "#) ";
							}
						}
					}
					
					// A set ID of 0 means all sets, so no set condition is added.
					if (lngSetID != 0)
					{
						sSetWhere = "(" + sViewName + "[SetNameID] = " + lngSetID + ")";
					}
					else
					{
						sSetWhere = null;
					}
					
					if (sInSpec != null)
					{
						sInSpecWhere = "(" + sViewName + "[Extension] " + sInSpec + ")";
					}
					
					// Each ';'-separated part becomes a Like ? clause that matches anywhere in
					// OrigName. Empty parts, "*" and "*.*" add nothing. Asterisks are stripped and
					// the text wrapped in %, so "*.doc;report" gives the values "%.doc%" and
					// "%report%", joined by OR.
					string[] sNameParts = sMask.Split(';');
					foreach (string sNamePart in sNameParts)
					{
						sWild = sNamePart;
						if (sWild != "" && sWild != "*.*" && sWild != "*")
						{
							if (sWild.IndexOf('*') >= 0)
							{
								sSubExt = sWild.Replace("*", "");
								if (!string.IsNullOrEmpty(sMaskWhere))
								{
									sMaskWhere = sMaskWhere + " OR ";
								}
								sMaskWhere = sMaskWhere + "(" + sViewName + "[OrigName] Like ?)";
								// Values are added in the same order as their ? placeholders,
								// because OleDb binds parameters by position, not by name.
								lstMaskValues.Add("%" + sSubExt + "%");
							}
							else
							{
								if (!string.IsNullOrEmpty(sMaskWhere))
								{
									sMaskWhere = sMaskWhere + " OR ";
								}
								sMaskWhere = sMaskWhere + "(" + sViewName + "[OrigName] Like ?)";
								lstMaskValues.Add("%" + sWild + "%");
							}
						}
					}
					if (!string.IsNullOrEmpty(sMaskWhere))
					{
						// The parentheses keep the OR list from mixing with the AND conditions
						// added later.
						sMaskWhere = "(" + sMaskWhere + ")";
					}
					
					// Status 2 is always required. Each optional condition is ANDed onto it, so
					// with no filters the clause is just this one test.
					sWhere = " WHERE ([Status] = 2)";

					if (!string.IsNullOrEmpty(sSetWhere))
					{
						sWhere = sWhere + " AND " + sSetWhere;
					}
					
					if (!string.IsNullOrEmpty(sInSpec))
					{
						sWhere = sWhere + " AND (" + sInSpecWhere + ")";
					}
					
					if (!string.IsNullOrEmpty(sMaskWhere))
					{
						sWhere = sWhere + " AND (" + sMaskWhere + ")";
					}
					
					if (!string.IsNullOrEmpty(sContWhere))
					{
						sWhere = sWhere + " AND (" + sContWhere + ")";
					}
					
					if (!string.IsNullOrEmpty(sStatusCheck))
					{
						sWhere = sWhere + " AND (" + sStatusCheck + ")";
					}
					
					Manager.WriteLog("IsRestoreAll - " + Manager.IsRestoreAll);
					
					if (Manager.ENH_Current_Batch == 0)
					{
						Manager.WriteLog("Function - " + sFunction);
						Manager.WriteLog("ViewName - " + sViewName);
						Manager.WriteLog("SetWhere - " + sSetWhere);
						Manager.WriteLog("sInSpec - " + sInSpec);
						Manager.WriteLog("InSpecWhere - " + sInSpecWhere);
						Manager.WriteLog("AllDate - " + bAllDate);
						Manager.WriteLog("DateSearch - " + sDateSearch);
						Manager.WriteLog("DateFilter - " + sContWhere);
						Manager.WriteLog("BackupLocation - " + sBackupLocation);
						Manager.WriteLog("FilenameFilter - " + sMaskWhere);
						Manager.WriteLog("StatusCheck - " + sStatusCheck);
					}
					
					if (Manager.Start_RestoreAll == true && Manager.ENH_Current_Batch == 0)
					{
						string sUpdSQL = "";
						try
						{
							int intRestored = 0;
							// A full restore marks every Catalog row whose ID passes the same
							// filters in the source view. This runs only on the first batch, so
							// later batches depend on the [Restore] flag set here.
							sUpdSQL = "UPDATE [CATALOG] SET [RESTORE] = -1 WHERE [ID] IN " ;
							sUpdSQL = sUpdSQL + " (SELECT [ID] FROM " + sSourceView + " " + sWhere + ")";
							Manager.WriteLog("QUERY(Upd) - " + sUpdSQL);
							if (oOleCom.Connection.State != System.Data.ConnectionState.Open)
							{
								oOleCom.Connection.Open();
							}
							oOleCom.CommandTimeout = 0;
							oOleCom.CommandText = sUpdSQL;
							// The subquery embeds sWhere, so the mask values must be bound here in
							// placeholder order. CommandTimeout 0 lets a large update run with no
							// time limit.
							oOleCom.Parameters.Clear();
							foreach (string sMaskValue in lstMaskValues)
							{
								oOleCom.Parameters.AddWithValue("?", sMaskValue);
							}
							intRestored = oOleCom.ExecuteNonQuery();
							Manager.WriteLog("Updated : " + intRestored + " record(s).");
						}
						catch (Exception ex)
						{
							Manager.WriteLog("Excp(Upd) - " + ex.Message.ToString());
						}
						
						try
						{
							Manager.WriteLog("Delay 1");
							Thread.Sleep(1000);
							
							string sCountSql = null;
							// The totals count every flagged status-2 row. With no such rows SUM
							// is Null, which Convert.ToString turns into "", so the byte total
							// stays 0.
							sCountSql = "Select COUNT(*) As [Files], Sum(OrigSize) As [Bytes] FROM [Catalog] WHERE [Restore] = -1 AND [Status] = 2";
							DataTable dtCount = new DataTable();
							dtCount = get_Data(sCountSql);
							if (dtCount != null && dtCount.Rows.Count > 0)
							{
								Int64 Files = 0;
								double bytes = 0.0;
								string sResult = Convert.ToString(dtCount.Rows[0]["Files"]);
								if (!string.IsNullOrEmpty(sResult))
								{
									Files = Convert.ToInt64(sResult);
								}
								
								sResult = Convert.ToString(dtCount.Rows[0]["Bytes"]);
								if (!string.IsNullOrEmpty(sResult))
								{
									bytes = Convert.ToInt64(sResult);
								}
								
								Manager.ENH_Total_Files_Count = Files;
								Manager.ENH_Total_Bytes_Count = Manager.FileSize(bytes);
								Manager.WriteLog("ENH_Total_Files_Count - " + Manager.ENH_Total_Files_Count);
								Manager.WriteLog("ENH_Total_Bytes_Count - " + Manager.ENH_Total_Bytes_Count);
							}
						}
						catch (Exception ex)
						{
							Manager.WriteLog("Excp(Cnt) - " + ex.Message.ToString());
						}
					}
					
					// Lets the form handle pending messages between the first-batch work and the
					// batch read.
					Application.DoEvents();
					
					// When resuming, the batch is read from FullCatalog even if LatestOnly chose
					// FullCatalogLatest.
					if (Manager.ENH_ResumeRestore == true)
					{
						sSourceView = "FullCatalog";
					}
					
					// Each call returns at most ENH_Batch_Size rows, and only those flagged
					// [Restore] = -1. They are ordered by smallest PrepSize first, with ID
					// breaking ties so the order is stable between calls.
					sSelect = "SELECT TOP " + Manager.ENH_Batch_Size + " * FROM " + sSourceView;
					sWhere =  sWhere + " AND ([Restore] = -1) ORDER BY [PrepSize], [ID] ";
					sFullCatalogSql = sSelect + sWhere;
					
					oOleCom.CommandText = sFullCatalogSql;
					// The command is shared with the update above, so its parameters are cleared
					// and the mask values bound again in order.
					oOleCom.Parameters.Clear();
					foreach (string sMaskValue in lstMaskValues)
					{
						oOleCom.Parameters.AddWithValue("?", sMaskValue);
					}
					Manager.WriteLog("QUERY 8 - " + oOleCom.CommandText);
					try
					{
						if (oOleCom.Connection.State != System.Data.ConnectionState.Open)
						{
							oOleCom.Connection.Open();
						}
						oRst = oOleCom.ExecuteReader();
					}
					catch (Exception ex)
					{
						// On failure the caller gets null instead of an exception. Otherwise the
						// caller owns the open reader.
						oRst = null;
						Manager.WriteLog("Excp(8) - " + ex.Message.ToString());
					}
				}
				catch (Exception ex)
				{
					Manager.WriteLog("Excp(RestoreQuery_OPTIMIZED_VIEWS) - " + ex.Message);
				}
			}
			
			Manager.WriteLog("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
			// Null is returned when the selected read failed or was never reached because an
			// earlier step threw.
			return oRst;
		}
		
		
	}
}
