using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.PowerPacks;
using Microsoft.VisualBasic;
using System.IO;
using Restore.UIControls;



namespace CalbeZo
{
	/// <summary>
	/// Description of calbeZo.
	/// </summary>
	/// 
 public partial class calbeZo : Form
 {
		#region "MAIN QUERY - RestoreQuery"
        /// <summary>
        /// Builds a chain of saved queries in the catalog database and returns a reader over the
        /// files that match the chosen set, date range, backup location and file mask. The saved
        /// queries are FullCatalog, FullCatalogBySet, qryGetLatest, qryGetLatestBySet,
        /// FullCatalogLatest and FullCatalogLatestBySet. The reader stays open on oleDB and the
        /// caller owns it. The method returns null when the final query fails, when an error is
        /// caught on the way, or when the "-1" mask query fails.
        /// </summary>
        private OleDbDataReader RestoreQuery(long lngSetID, bool bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {
            Manager.WriteLog("CALLING RestoreQuery()...");
            int lngPosn;
            string sSQL = null;
            string sExt = null;
            string sNewSQL = null;
            string sGetLatestSQL = null;
            string sSQLSet = null;
            string sAnd = " WHERE";
            var oDbCommand = new OleDbCommand();
            OleDbDataReader rstQuery = null;
            string SQLTblAll = null;
            string cmd = null;
            string cmd2 = null;
            string sFullSQL = null;
            string sSearch = null;
            string sPlugInsFilter = null;
            string batcnt = null;
            string sPhrase = null, sPattern = null;
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");           

            // FullCatalog is rebuilt only outside restore-all, or on "Batch 1" of a restore-all.
            // Later batches read the saved query that batch 1 left in the database, so every batch
            // pages over the same row definition.
            if (!Manager.IsRestoreAll || Manager.SelectedBatch == "Batch 1")
            {
                oDbCommand.Connection = oleDB;

                try
                {
                    // CREATE PROC fails if a query of that name already exists, so the old one is
                    // dropped first. On a first run there is nothing to drop, and that error is
                    // only logged.
                    DeleteQuery("FullCatalog");
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }

                try
                {
                    // The RIGHT JOIN keeps catalog rows that have no LongPaths256 entry. For those
                    // rows the joined folder and file are null, and OrigName falls back to
                    // Filename.
                    sSQL = "SELECT [Catalog].ID, [Catalog].DateStamp, [Catalog].SetNameID, [Catalog].Extension, [Catalog].[File], [Catalog].[Restore], [Catalog].[Delete], [Catalog].Status, [Catalog].Attributes, [Catalog].Filename, [Catalog].StoreMethod, [Catalog].StoreName, [Catalog].LongPathID, [Catalog].OrigSize, [Catalog].PrepSize, [Catalog].TrfResult, [Catalog].PrepResult, [Catalog].Patch, [Catalog].FullPFolder, IIf(IsNull(LongPaths256.[SourceFolder]+''+LongPaths256.[SourceFile]),[Filename],LongPaths256.[SourceFolder]+''+LongPaths256.[SourceFile]) AS OrigName, SetNames.Name AS SetName, [Catalog].SubFolder, [Catalog].EncryptMethod, [Catalog].Plugin, [Catalog].ModifiedDate, [Catalog].PatchName, [Catalog].DependentFolder, [Catalog].BackupLocation, [Catalog].LPathID, [Catalog].FileIndex, LongPaths256.[SourceFolder] AS [SourceFolder], LongPaths256.[SourceFile] AS [SourceFile] FROM SetNames INNER JOIN (LongPaths256 RIGHT JOIN [Catalog] ON LongPaths256.LPathID = [Catalog].LPathID) ON SetNames.ID = [Catalog].SetNameID";
                    
                    oDbCommand.CommandText = "CREATE PROC FullCatalog AS " + sSQL;
                    Manager.WriteLog("QUERY 0 - " + oDbCommand.CommandText);
                    
                    if ((oDbCommand.Connection.State != ConnectionState.Open))
                    {
                        oDbCommand.Connection.Open();
                    }

                    oDbCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }
            }

            Manager.WriteLog("sMask - " + sMask);
            
            // A mask of "-1" skips every other filter. It returns only the rows already marked for
            // restore ([Restore] = -1) that have Status 2, which is the selection made earlier by
            // the restore-all marking.
            if (sMask == "-1")
            {
                try
                {
                    oDbCommand.Connection = oleDB;
                    oDbCommand.CommandText = "SELECT * FROM FullCatalog WHERE [Restore] = -1 AND [Status] = 2";
                    Manager.WriteLog("QUERY 1 - " + oDbCommand.CommandText);
                    
                    if ((oDbCommand.Connection.State != ConnectionState.Open))
                    {
                        oDbCommand.Connection.Open();
                    }

                    rstQuery = oDbCommand.ExecuteReader();
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }
            }
            else
            {
                oDbCommand.Connection = oleDB;
                try
                {
                    // These two grouped queries read from FullCatalog and FullCatalogBySet, so
                    // they are dropped before those queries are recreated below.
                    DeleteQuery("qryGetLatestBySet");
                    DeleteQuery("qryGetLatest");
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }

                try
                {
                    SQLTblAll = "FullCatalogBySet";
                    DeleteQuery(SQLTblAll);
                    // Get the info that will fill the grid on the restore intermediate screen
                    // SQL Statements
                    // Filter: None
                    try
                    {
                        sSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation,  FullCatalog.[Delete], FullCatalog.FileIndex, FullCatalog.[SourceFolder] AS [SourceFolder], FullCatalog.[SourceFile] AS [SourceFile] ";
                        sSQL = sSQL + "FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID ";
                        
                        oDbCommand.CommandText = "CREATE PROC FullCatalogBySet AS " + sSQL;
                       
                        Manager.WriteLog("QUERY 2 - " + oDbCommand.CommandText);
                       
                        if ((oDbCommand.Connection.State != ConnectionState.Open))
                        {
                            oDbCommand.Connection.Open();
                        }

                        oDbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error - " + ex.Message.ToString());
                    }                    

                    try
                    {
                        // Groups the per-set rows by OrigName. Max(DateStamp) and Max(ID) are
                        // taken separately, so the ID returned is the highest ID for that name.
                        // The later join on ID therefore keeps that row.
                        oDbCommand.CommandText = "CREATE PROC qryGetLatestBySet AS SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, Max(FullCatalogBySet.ID) AS ID From FullCatalogBySet GROUP BY FullCatalogBySet.OrigName;";
                        
                        Manager.WriteLog("QUERY 3 - " + oDbCommand.CommandText);

                        if ((oDbCommand.Connection.State != ConnectionState.Open))
                        {
                            oDbCommand.Connection.Open();
                        }

                        oDbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error - " + ex.Message.ToString());
                    }

                    // sAnd starts as " WHERE" and turns into " AND" after the first condition is
                    // added, so the filters below can be added in any combination and still form
                    // one valid WHERE clause.
                    sGetLatestSQL = "CREATE PROC qryGetLatest AS SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID FROM FullCatalog ";
                    if (!bAllDate)
                    {
                        if (sDateSearch == "Before Date")
                        {
                            if (intDBType == 0)
                            {
                                // Type 0 writes the date as a #...# literal and type 1 as a quoted
                                // string. The en-US culture fixes the text as month/day/year, for
                                // example 3 February 2024 becomes 2/3/2024 12:00:00 AM, whatever
                                // the machine's locale is.
                                sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                            }
                            else if (intDBType == 1)
                            {
                                sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                            }
                            sAnd = " AND";
                        }
                        else
                        {                             

                            if (dtFrom.ToString() != null)
                            {
                                if (intDBType == 0)
                                {
                                    sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                }
                                else if (intDBType == 1)
                                {
                                    sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                }
                                sAnd = " AND";
                            }
                            if (sDateSearch == "Between Dates")
                            {
                                if (dtTo.ToString() != null)
                                {
                                    if (intDBType == 0)
                                    {
                                        sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    }
                                    else if (intDBType == 1)
                                    {
                                        sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    }
                                }
                            }
                            else if (sDateSearch == "On Date")
                            {
                                // "On Date" covers the whole day by using the next midnight as the
                                // upper bound. A dtFrom of 5/1 00:00 gives >= 5/1 00:00 and <= 5/2
                                // 00:00, and because the bound is inclusive a row stamped exactly
                                // 5/2 00:00 also matches.
                                dtTo = dtFrom.AddDays(1);
                                if (intDBType == 0)
                                {
                                    sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                }
                                else if (intDBType == 1)
                                {
                                    sGetLatestSQL = sGetLatestSQL + sAnd + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                }
                                sAnd = " AND";
                            }
                        }
                    }

                    if (sBackupLocation != null)
                    {
                        if (intDBType == 0)
                        {
                            if (sBackupLocation == "Local")
                            {
                                // BackupLocation is read as a string of flag characters: position
                                // 1 is Server, position 2 is Local and position 3 is Cloud, and
                                // '1' marks the copy as present. This filter is only written for
                                // database type 0.
                                sGetLatestSQL = sGetLatestSQL + sAnd + " Mid(FullCatalog.BackupLocation,2,1)='1' ";
                            }
                            else if (sBackupLocation == "Cloud")
                            {
                                sGetLatestSQL = sGetLatestSQL + sAnd + " Mid(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if (sBackupLocation == "Server")
                            {
                                sGetLatestSQL = sGetLatestSQL + sAnd + " Mid(FullCatalog.BackupLocation,1,1)='1' ";
                            }
                        }
                        // sAnd becomes " AND" here even when no location condition was written,
                        // for example with database type 1 or an unrecognised location name.
                        // Nothing after this point is appended to sGetLatestSQL except GROUP BY.
                        sAnd = " AND";
                    }


                    sGetLatestSQL += " GROUP BY FullCatalog.OrigName";

                    try
                    {
                        // sGetLatestSQL already starts with CREATE PROC, so this call saves
                        // qryGetLatest instead of returning rows.
                        oDbCommand.CommandText = sGetLatestSQL;                       
                       
                        Manager.WriteLog("QUERY 4 - " + oDbCommand.CommandText);
                       
                        if ((oDbCommand.Connection.State != ConnectionState.Open))
                        {
                            oDbCommand.Connection.Open();
                        }

                        oDbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error - " + ex.Message.ToString());
                    }

                    if (bLatestOnly)
                    {
                        // A set ID of 0 means all sets. Any other value restricts the rows to that
                        // one set.
                        if (lngSetID == 0)
                        {
                            // Latest,All
                            SQLTblAll = "FullCatalogLatest";
                            DeleteQuery(SQLTblAll);
                            if (intDBType == 0)
                            {
                                sSQL = "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                sSQL = sSQL + "First(FullCatalog.ID) AS ID, First(FullCatalog.SetNameID) AS SetNameID, First(FullCatalog.Extension) AS Extension, ";
                                sSQL = sSQL + "First(FullCatalog.File) AS File, First(FullCatalog.Restore) AS Restore, First(FullCatalog.OrigSize) AS OrigSize, First(FullCatalog.Status) AS Status, ";
                                sSQL = sSQL + "First(FullCatalog.PrepSize) AS PrepSize, First(FullCatalog.Attributes) AS Attributes, First(FullCatalog.Filename) AS Filename, ";
                                sSQL = sSQL + "First(FullCatalog.StoreMethod) AS StoreMethod, First(FullCatalog.StoreName) AS StoreName, ";
                                sSQL = sSQL + "First(FullCatalog.LPathID) AS LPathID, First(FullCatalog.SetName) AS SetName, First(FullCatalog.SubFolder) AS SubFolder, First(FullCatalog.FullPFolder) AS FullPFolder, ";
                                sSQL = sSQL + "First(FullCatalog.Plugin) AS Plugin, First(FullCatalog.PatchName) AS PatchName, First(FullCatalog.DependentFolder) as DependentFolder, First(FullCatalog.Patch) AS Patch, First(FullCatalog.EncryptMethod) AS EncryptMethod, ";
                                sSQL = sSQL + "First(FullCatalog.[Delete]) AS [Delete], First(FullCatalog.[FileIndex]) AS [FileIndex], ";
                                sSQL = sSQL + "First(FullCatalog.[SourceFolder]) AS [SourceFolder], First(FullCatalog.[SourceFile]) AS [SourceFile] ";
                                
                                // The join on ID keeps one catalog row per OrigName: the row whose
                                // ID is the highest ID for that name within the date and location
                                // range. Status 2 is then required on that row, so a name whose
                                // newest row has another status drops out.
                                sSQL = sSQL + "FROM FullCatalog INNER JOIN qryGetLatest ON ";
                                sSQL = sSQL + "qryGetLatest.ID = FullCatalog.ID WHERE FullCatalog.Status = 2 ";
                            }

                            // The same date and location conditions are applied again to the
                            // joined rows, so the row that is kept must also fall inside the
                            // range.
                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    sSQL = sSQL + "AND FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        sSQL = sSQL + "AND FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                    }
                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {
                                            sSQL = sSQL + "AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        dtTo = dtFrom.AddDays(1);
                                        sSQL = sSQL + "AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    }
                                }

                                if (sBackupLocation != null)
                                {
                                    if (intDBType == 0)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (sBackupLocation != null)
                                {
                                    if (intDBType == 0)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }
                                }
                            }
                            // Newest first, with ID breaking ties between equal date stamps.
                            sSQL = sSQL + "GROUP BY FullCatalog.OrigName ORDER BY First(FullCatalog.DateStamp) DESC, First(FullCatalog.ID) DESC;";
                            oDbCommand.CommandText = "CREATE PROC " + SQLTblAll + " AS " + sSQL;
                            Manager.WriteLog("QUERY 5 - " + oDbCommand.CommandText);

                            if ((oDbCommand.Connection.State != ConnectionState.Open))
                            {
                                oDbCommand.Connection.Open();
                            }
                            try
                            {
                                oDbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error - " + ex.Message.ToString());
                            }
                        }

                        else
                        {
                            // Latest, Multiple Sets                   
                            
                            // 1. Create a filtered view of FullCatalog
                            SQLTblAll = "FullCatalogBySet";
                            DeleteQuery(SQLTblAll);
                            sSQL = "SELECT FullCatalog.[ID], FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation, FullCatalog.[Delete] AS [Delete], FullCatalog.FileIndex, FullCatalog.[SourceFolder], FullCatalog.[SourceFile] FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID;";
                            // The trailing ';' is cut off so that the WHERE clause can be appended
                            // to the statement.
                            lngPosn = sSQL.IndexOf(';');

                            if (lngPosn == 0)
                            {
                                lngPosn = Strings.Len(sSQL);
                            }
                            if (sExt != null)
                            {
                                sSQL = string.Concat(sSQL.Substring(0, lngPosn), " WHERE FullCatalog.Extension ", sExt);
                            }
                            else
                            {
                                // Restricts the per-set view to the chosen set. The date and
                                // location conditions below are appended with AND to this WHERE
                                // clause.
                                sSQL = string.Concat(sSQL.Substring(0, lngPosn), " WHERE FullCatalog.SetNameID = ", lngSetID);
                            }
                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    sSQL = sSQL + " AND FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        sSQL = sSQL + " AND FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                    }
                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {
                                            sSQL = sSQL + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        dtTo = dtFrom.AddDays(1);
                                        sSQL = sSQL + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    }
                                }
                            }
                            if (sBackupLocation != null)
                            {
                                if (intDBType == 0)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        // No space is written before this AND. That works only
                                        // because the date conditions above end in a space. When
                                        // bAllDate is set, the text runs straight on from the set
                                        // ID number.
                                        sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        sSQL = sSQL + "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                            }

                            oDbCommand.CommandText = "CREATE PROC " + SQLTblAll + " AS " + sSQL;
                            
                            Manager.WriteLog("QUERY 6 - " + oDbCommand.CommandText);
                            
                            if ((oDbCommand.Connection.State != ConnectionState.Open))
                            {
                                oDbCommand.Connection.Open();
                            }
                            try
                            {
                                oDbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error - " + ex.Message.ToString());
                            }

                            // 2. Final, Latest,Multiple Sets
                            SQLTblAll = "FullCatalogLatestBySet";
                            if (intDBType == 0)
                            {
                                // One Table
                                // Alias = FullCatalogBySet
                                sSQL = "SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, ";
                                sSQL = sSQL + "First(FullCatalogBySet.ID) AS ID, First(FullCatalogBySet.SetNameID) AS SetNameID, ";
                                sSQL = sSQL + "First(FullCatalogBySet.Extension) AS Extension, First(FullCatalogBySet.OrigSize) AS OrigSize, First(FullCatalogBySet.File) AS File, ";
                                sSQL = sSQL + "First(FullCatalogBySet.PrepSize) AS PrepSize, First(FullCatalogBySet.Restore) AS Restore, First(FullCatalogBySet.Status) AS Status, ";
                                sSQL = sSQL + "First(FullCatalogBySet.Attributes) AS Attributes, First(FullCatalogBySet.Filename) AS Filename, ";
                                sSQL = sSQL + "First(FullCatalogBySet.StoreMethod) AS StoreMethod, First(FullCatalogBySet.StoreName) AS StoreName, ";
                                sSQL = sSQL + "First(FullCatalogBySet.LPathID) AS LPathID, First(FullCatalogBySet.SetName) AS SetName, First(FullCatalogBySet.FullPFolder) AS FullPFolder, ";
                                sSQL = sSQL + "First(FullCatalogBySet.Plugin) AS Plugin, First(FullCatalogBySet.PatchName) AS PatchName, First(FullCatalogBySet.DependentFolder) as DependentFolder, First(FullCatalogBySet.Patch) AS Patch, First(FullCatalogBySet.SubFolder) AS SubFolder, First(FullCatalogBySet.EncryptMethod) AS EncryptMethod, ";
                                sSQL = sSQL + "First(FullCatalogBySet.[Delete]) AS [Delete], First(FullCatalogBySet.[FileIndex]) AS [FileIndex], ";
                                sSQL = sSQL + "First(FullCatalogBySet.[SourceFolder]) As [SourceFolder], First(FullCatalogBySet.[SourceFile]) As [SourceFile] ";                               

                                // The FullCatalogBySet view feeds qryGetLatestBySet, so the newest
                                // row is chosen within the selected set only, not across all sets.
                                sSQL = sSQL + "From FullCatalogBySet INNER JOIN qryGetLatestBySet ON FullCatalogBySet.ID = qryGetLatestBySet.ID WHERE FullCatalogBySet.[Status] = 2 ";
                            }
                            sSQL = sSQL + "GROUP BY FullCatalogBySet.OrigName ORDER BY First(FullCatalogBySet.[DateStamp]) DESC;";
                            // The drop happens just before the create, because this query depends
                            // on the FullCatalogBySet view that was recreated above.
                            DeleteQuery(SQLTblAll);
                            oDbCommand.CommandText = "CREATE PROC " + SQLTblAll + " AS " + sSQL;
                            Manager.WriteLog("QUERY 7 - " + oDbCommand.CommandText);

                            if ((oDbCommand.Connection.State != ConnectionState.Open))
                            {
                                oDbCommand.Connection.Open();
                            }
                            try
                            {
                                oDbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error - " + ex.Message.ToString());
                            }
                            // Get Latest from FullCatalogBySet
                            SQLTblAll = "FullCatalogLatestBySet";
                        }
                    }
                    else
                    {
                        // Without "latest only", rows come straight from FullCatalog. The date and
                        // location conditions are collected in sSQLSet, each starting with AND,
                        // and appended after the main WHERE clause further down.
                        SQLTblAll = "FullCatalog";
                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                sSQLSet = " AND FullCatalog.DateStamp <= #" + dtFrom.ToString(culture) + "# ";
                            }
                            else
                            {
                                if (dtFrom.ToString() != null)
                                {
                                    sSQLSet = " AND FullCatalog.DateStamp >= #" + dtFrom.ToString(culture) + "# ";
                                }
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        sSQLSet = sSQLSet + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    dtTo = dtFrom.AddDays(1);
                                    sSQLSet = sSQLSet + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(culture) + "# ";
                                }
                            }
                        }

                        if (sBackupLocation != null)
                        {
                            if (intDBType == 0)
                            {
                                if (sBackupLocation == "Local")
                                {
                                    sSQLSet = sSQLSet + " And Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                }
                                else if (sBackupLocation == "Cloud")
                                {
                                    sSQLSet = sSQLSet + " And Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                }
                                else if (sBackupLocation == "Server")
                                {
                                    sSQLSet = sSQLSet + " And Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                }
                            }
                            sAnd = " AND";
                        }
                    }

                    // Set and extension filters
                    if (lngSetID != 0)
                    {
                        // The table prefix follows SQLTblAll, so the same condition text works
                        // against whichever saved query was chosen above.
                        cmd = "(" + SQLTblAll + ".SetNameID = " + lngSetID + ")";
                    }
                    else
                    {
                        cmd = null;
                    }
                    if (sExt != null)
                    {
                        cmd2 = "(" + SQLTblAll + ".Extension " + sExt + ")";
                    }

                    // File name search, one pattern per ';'
                    foreach (string sPart in sMask.Split(';'))
                    {
                        sPhrase = sPart;
                        sPattern = "";
                        // Single quotes are doubled because the pattern is placed inside a quoted
                        // SQL literal.
                        sPhrase = sPhrase.Replace("'", "''");
                        if (sPhrase != "" && sPhrase != "*.*" && sPhrase != "*")
                        {
                            if (sPhrase.IndexOf('*') >= 0)
                            {
                                // '*' is turned into '%', the wildcard that LIKE uses through OLE
                                // DB.
                                sPattern = sPhrase.Trim().Replace("*", "%");
                            }
                            else
                            {
                                sPattern = sPhrase.Trim();
                            }
                            if (sSearch != null)
                            {
                                sSearch += " OR ";
                            }
                            // A pattern with no dot is matched as a substring anywhere in the full
                            // name, the folder or the file. For example, "tax" becomes "%tax%".
                            if (!sPattern.Contains("."))
                            {
                                if (!sPattern.StartsWith("%"))
                                {
                                    sPattern = "%" + sPattern;
                                }
                                if (!sPattern.EndsWith("%"))
                                {
                                    sPattern += "%";
                                }
                                sSearch = sSearch + " ((" + SQLTblAll + ".OrigName Like '" + sPattern + "')  OR (" + SQLTblAll + ".[SourceFolder] Like '" + sPattern + "')  OR (" + SQLTblAll + ".[SourceFile] Like '" + sPattern + "')) ";
                            }
                            else
                            {
                                // A pattern with a dot is matched against the file-name part only.
                                // Without wildcards, "a.txt" becomes "%a%.txt". MID starts at
                                // FileIndex + 2, which with 1-based MID means the text that
                                // follows the character at position FileIndex + 1.
                                if (!sPattern.Contains("%"))
                                {
                                    sPattern = "%" + sPattern;
                                    sPattern = sPattern.Replace(".", "%.");
                                }
                                sSearch = sSearch + " (((MID(" + SQLTblAll + ".OrigName, " + SQLTblAll + ".FileIndex + 2)) Like '" + sPattern + "')  OR (" + SQLTblAll + ".[SourceFile] Like '" + sPattern + "')) ";
                            }
                        }
                    }
                    if (sSearch != null)
                    {
                        // The OR-ed groups are wrapped in brackets so that the AND conditions
                        // joined to them later apply to the whole group.
                        sSearch = "(" + sSearch + ")";
                    }

                    // Every result requires Status 2 and a non-null Filename.
                    sFullSQL = "(" + SQLTblAll + ".Status = 2) AND (" + SQLTblAll + ".Filename IS NOT NULL)";
                    // This condition admits rows with an empty or null PLUGIN. It is used only in
                    // the places below where it is explicitly appended.
                    sPlugInsFilter = " AND ((" + SQLTblAll + ".PLUGIN = '') Or (" + SQLTblAll + ".PLUGIN IS NULL)) ";

                    // The rows are marked in [Catalog] only once, on batch 1 of a restore-all that
                    // is not being resumed. Later batches and resumed runs rely on the [Restore] =
                    // -1 marks that already exist.
                    if (Manager.IsRestoreAll && !Manager.IsResumeRestoreAll && (Manager.SelectedBatch.Replace("Batch ", "") == "1"))
                    {
                        sNewSQL = "";
                        if (lngSetID == 0)
                        {
                            sNewSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                            sNewSQL = sNewSQL + SQLTblAll + ".[ID] from " + SQLTblAll;
                            // For all sets, the plugin condition is added only when a real mask is
                            // given. With an empty mask, or "*" or "*.*", the plugin rows are
                            // marked as well.
                            if (sMask == "" || sMask == "*.*" || sMask == "*")
                            {
                                sNewSQL = sNewSQL + " WHERE " + sFullSQL;
                            }
                            else
                            {
                                sNewSQL = sNewSQL + " WHERE (" + sSearch + " AND " + sFullSQL + ")" + sPlugInsFilter;
                            }
                            if (sSQLSet != null)
                            {
                                sNewSQL += sSQLSet;
                            }
                            sNewSQL += ")";
                        }

                        else
                        {
                            sNewSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                            sNewSQL = sNewSQL + SQLTblAll + ".[ID] from " + SQLTblAll + " WHERE (";
                            if (cmd != null)
                            {
                                sNewSQL += cmd;
                            }
                            if (sExt != null)
                            {
                                sNewSQL = sNewSQL + " AND " + cmd2;
                            }
                            if (sSearch != null)
                            {
                                sNewSQL = sNewSQL + " AND " + sSearch;
                            }
                            sNewSQL = sNewSQL + " AND " + sFullSQL + sPlugInsFilter;
                            if (sSQLSet != null)
                            {
                                sNewSQL += sSQLSet;
                            }
                            // Two brackets are closed here: the one around the WHERE conditions
                            // and the one around the IN subquery.
                            sNewSQL += "))";
                        }
                        
                        if (!string.IsNullOrEmpty(sNewSQL))
                        {
                            if ((oDbCommand.Connection.State != ConnectionState.Open))
                            {
                                oDbCommand.Connection.Open();
                            }
                            try
                            {
                                oDbCommand.CommandText = sNewSQL;
                                oDbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error - " + ex.Message.ToString());
                            }

                        }
                        Manager.WriteLog("sNewSQL - " + sNewSQL);
                    }
                    
                    // On batch 1 of a restore-all, the totals are read back from the marks just
                    // written. This also happens on a resumed run, where it recounts the existing
                    // marks.
                    if (Manager.IsRestoreAll && (Manager.SelectedBatch.Replace("Batch ", "") == "1"))
                    {
                        batcnt = "";
                        Manager.WriteLog("Delay 2");
                        System.Threading.Thread.Sleep(2000);
                        try
                        {
                            // The count and the total size of the marked rows become the file and
                            // byte totals for the restore. If no rows are marked, the sum is null,
                            // the conversion throws, the empty catch swallows it, and the previous
                            // totals stay as they were.
                            batcnt = "Select count(*) As CNT, Sum(OrigSize) As [OrigSize] from [Catalog] Where [Restore] = -1";
                            System.Data.DataTable dt = new System.Data.DataTable();
                            dt = get_Data(batcnt);
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                Manager.raBytesSelected = Convert.ToInt64(dt.Rows[0]["OrigSize"].ToString());
                                Manager.raFilesSelected = Convert.ToInt64(dt.Rows[0]["CNT"].ToString());

                                Manager.WriteLog("Manager.raFilesSelected : " + Manager.raFilesSelected.ToString());
                                Manager.WriteLog("Manager.raBytesSelected : " + Manager.raBytesSelected.ToString()); 
                            }
                        }
                        catch
                        {
                        }
                    }

                    // Final Result
                    if (lngSetID == 0)
                    {
                        sNewSQL = "SELECT ";

                        if (Manager.IsBatch == true)
                        {
                            IniFile ci = new IniFile(Manager.iniConfigDBpath);
                            string si = "";
                            // BatchSize comes from the [Login] section of the configuration file
                            // and is inserted verbatim as TOP n. When it is empty, the query has
                            // no row limit.
                            si = (ci.IniReadValue("Login", "BatchSize"));

                            if (!string.IsNullOrEmpty(si))
                            {
                                sNewSQL = sNewSQL + "TOP " + si + " ";
                            }
                        }
                        sNewSQL = sNewSQL + SQLTblAll + ".* from " + SQLTblAll;

                        if (sMask == "" || sMask == "*.*" || sMask == "*")
                        {
                            sNewSQL = sNewSQL + " WHERE " + sFullSQL;
                        }
                        else
                        {
                            // sSearch is null only for masks made entirely of empty or "*" parts.
                            // Any other mask reaches this line with a search clause.
                            sNewSQL = sNewSQL + " WHERE (" + sSearch + " AND " + sFullSQL + ")";
                        }
                        if (sSQLSet != null)
                        {
                            sNewSQL += sSQLSet;
                        }
                    }
                    else
                    {
                        sNewSQL = "SELECT ";

                        if (Manager.IsBatch == true)
                        {
                            IniFile bi = new IniFile(Manager.iniConfigDBpath);
                            string sib = "";
                            sib = (bi.IniReadValue("Login", "BatchSize"));

                            if (!string.IsNullOrEmpty(sib))
                            {
                                sNewSQL = sNewSQL + "TOP " + sib + " ";
                            }
                        }
                        sNewSQL = sNewSQL + SQLTblAll + ".* from " + SQLTblAll + " WHERE (";

                        if (cmd != null)
                        {
                            sNewSQL += cmd;
                        }
                        if (sExt != null)
                        {
                            sNewSQL = sNewSQL + " AND " + cmd2;
                        }
                        if (sSearch != null)
                        {
                            sNewSQL = sNewSQL + " AND " + sSearch;
                        }

                        sNewSQL = sNewSQL + " AND " + sFullSQL;
                        if (sSQLSet != null)
                        {
                            sNewSQL += sSQLSet;
                        }
                        sNewSQL += ") ";
                    }

                    Manager.WriteLog("RQc : RestoreAll - " + Manager.RestoreAll + "; PlugIn - " + sPlugInsFilter);

                    //Batch processing
                    if (Manager.IsBatch == true)
                    {
                        if (!string.IsNullOrEmpty(Manager.SelectedBatch))
                        {
                            IniFile ri = new IniFile(Manager.iniConfigDBpath);
                            string sri = "";
                            sri = (ri.IniReadValue("Login", "BatchSize"));
                            double dblAdj = 0.0;
                            string sadj;
                            double dbli;
                            // Batch paging for batch k > 1 works like this. The full matching list
                            // is read newest ID first, and the ID at position BatchSize × (k − 1)
                            // is taken. Only rows below that ID are then returned. For example,
                            // with BatchSize 100 and batch 3, the 200th ID is taken (say 5230),
                            // and "ID < 5230" starts at row 201. If there are fewer rows than
                            // that, the last ID read is used and the batch comes back empty.
                            if (Manager.SelectedBatch.Replace("Batch ", "") == "1")
                            {
                                dblAdj = 0.0;
                            }
                            else
                            {
                                sadj = sNewSQL;
                                // The TOP limit is removed so that the scan can count past the
                                // earlier batches.
                                sadj = sadj.Replace("TOP " + sri, "");

                                if (Manager.IsRestoreAll)
                                {
                                    sadj = sadj + sPlugInsFilter + " ORDER BY " + SQLTblAll + ".ID DESC";
                                }
                                else
                                {
                                    sadj = sadj + " ORDER BY " + SQLTblAll + ".ID DESC";
                                }
                                
                                System.Data.DataTable dt2 = new System.Data.DataTable();
                                dt2 = get_Data(sadj);
                                if (dt2 != null && dt2.Rows.Count > 0)
                                {
                                    dbli = 0.0;
                                    for (int i = 0; i < dt2.Rows.Count; i++)
                                    {
                                        dbli += 1;
                                        dblAdj = Convert.ToInt64(dt2.Rows[i]["ID"].ToString());
                                        // The position is compared as a whole number of rows, so
                                        // BatchSize must be numeric, or Convert.ToInt64 throws and
                                        // the outer catch returns null.
                                        if (dbli == Convert.ToInt64(Convert.ToInt64(sri) * (Convert.ToInt64(Manager.SelectedBatch.Replace("Batch ", "")) - 1)))
                                        {
                                            dbli = 0.0;
                                            break;
                                        }
                                    }
                                }
                                dt2 = null;
                            }
                            if (Manager.IsRestoreAll)
                            {
                                // In a restore-all, only the rows marked on batch 1 are returned.
                                // This keeps the batches inside one fixed selection.
                                sNewSQL = sNewSQL + " AND " + SQLTblAll + ".[Restore] = -1" + sPlugInsFilter;
                            }
                            if(dblAdj > 0 && !string.IsNullOrEmpty(sri))
                            {
                                sNewSQL = sNewSQL + " AND (" + SQLTblAll + ".ID < " + dblAdj + ")";
                            }
                            // Descending ID order must match the order used in the scan above, or
                            // the batch boundaries would not line up.
                            sNewSQL = sNewSQL + " ORDER BY " + SQLTblAll + ".ID DESC";
                        }
                    }
                    else
                    {
                        if (Manager.IsRestoreAll)
                        {
                            // Without batching, a restore-all still returns only marked rows,
                            // filtered for plugins and ordered by ID. An interactive selection is
                            // ordered by name.
                            sNewSQL = sNewSQL + " AND " + SQLTblAll + ".[Restore] = -1";
                        }
                        if (Manager.IsRestoreAll)
                        {
                            sNewSQL = sNewSQL + sPlugInsFilter + " ORDER BY " + SQLTblAll + ".ID DESC";
                        }
                        else
                        {
                            sNewSQL = sNewSQL + " ORDER BY " + SQLTblAll + ".OrigName ";
                        }
                    }

                    // Messages are pumped before and after the two-second wait so that the form
                    // stays responsive while this method runs on the UI thread.
                    System.Windows.Forms.Application.DoEvents();
                    Manager.WriteLog("Delay 2");
                    System.Threading.Thread.Sleep(2000);
                    System.Windows.Forms.Application.DoEvents();

                    oDbCommand.CommandText = sNewSQL;
                    Manager.WriteLog("QUERY 8 - " + oDbCommand.CommandText);
                    
                    if ((oDbCommand.Connection.State != ConnectionState.Open))
                    {
                        oDbCommand.Connection.Open();
                    }
                    try
                    {
                        // The statement is run as a reader. Because the reader holds the
                        // connection, any further command on oleDB has to wait until the caller
                        // closes it.
                        rstQuery = oDbCommand.ExecuteReader();
                    }
                    catch (Exception ex)
                    {
                        // Null tells the caller that no result set exists. The reason is only in
                        // the log.
                        rstQuery = null;
                        Manager.WriteLog("Error - " + ex.Message.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error in RestoreQuery() - " + ex.Message);
                }
            }
            return rstQuery;
        }
        
        #endregion
	}	
}
