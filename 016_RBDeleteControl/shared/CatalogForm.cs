// Shared base of the restore window CalbeZo.calbeZo (002) and the delete window RBDeleteControl.rbDeleteControl (016):
// 016 is a fork of calbeZo that lost these members, so they are moved here verbatim from 002_CalbeZo/src (the
// "moved from" lines name the source lines), made protected, and this one file is compiled into both assemblies
// (each has its own Jet/SQL Server stand-in types, so the code cannot sit in one shared assembly).
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Restore.UIControls;
using SqlClient = System.Data.SqlClient;

namespace CalbeZo
{
    /// <summary>
    /// Base form for the catalog windows. It holds the catalog connection fields and the members
    /// that build restore queries, maintain the FileIndex column, and read settings from the
    /// Preferences table and the registry. Nothing in this class assigns oleDB, sqlConn,
    /// _ConnString or NGrestoreUI, so each must be set before any member that reads it is called.
    /// Most members catch and log their own errors and return null, 0, an empty string or a
    /// fallback value instead of throwing.
    /// </summary>
    public class CatalogForm : Form
    {
        // moved from 002_CalbeZo/src/calbeZo.cs lines 18,21,42,43,56,57,62,68
        protected const string REG_CLIENT_SETTINGS = @"Software\Quantum Tech, Inc.\Remote Backup\Settings";
        /// <summary>
        /// Read by FileIndex_Reset, which calls AddStatus, and by GetLangFilePath, which calls
        /// AppendBS. When it is null, both calls throw inside a try block. FileIndex_Reset then
        /// only logs the error, and GetLangFilePath returns an empty string.
        /// </summary>
        protected Restore.UIControls.NGRestoreUI NGrestoreUI;
        /// <summary>
        /// Resume point for Update_FileIndex_MDB. Each call reads up to 200000 catalog rows with an
        /// ID above this value, then moves it forward, or sets it back to 0 when the batch comes
        /// back empty. It starts at 0, so the first call reads rows with any positive ID.
        /// </summary>
        protected long lngFileIndexCatID;
        /// <summary>
        /// Read by RestoreQuery to choose the date literal form (#...# or quoted) and whether the
        /// Mid location filters are written. RestoreQuery_SQL reads it only for the per-set
        /// location filter. The other members branch on Manager.DBType instead.
        /// </summary>
        protected int intDBType;// 0 - MS Access, 1 - SQL Server
        /// <summary>
        /// Shared Access connection. RestoreQuery opens it when it finds it closed and leaves it
        /// open, because the reader it returns reads through it. getBRefPath uses it as it stands
        /// and closes it when its own query fails.
        /// </summary>
        protected System.Data.OleDb.OleDbConnection oleDB;
        /// <summary>
        /// Shared SQL Server connection, read only by getBRefPath, which never opens it.
        /// RestoreQuery_SQL declares locals of the same name inside its using blocks, and those
        /// locals hide this field.
        /// </summary>
        protected System.Data.SqlClient.SqlConnection sqlConn;
        /// <summary>
        /// Null until getPatchRefPath first runs. After that the cached path is returned, so a
        /// later change to PatchRefPath in Preferences is not picked up by this form.
        /// </summary>
        protected string _sPatchRefPath;//To get the Selected Patch file from DB (Patchfile Table)
        /// <summary>
        /// Connection string for every short-lived connection in this class. The same text is
        /// handed to OleDbConnection or SqlConnection depending on the database type, so it has to
        /// suit whichever provider Manager.DBType selects.
        /// </summary>
        protected string _ConnString;
        // moved from 002_CalbeZo/src/calbeZo.CatalogColumnsAndWindow.cs lines 819
        protected static string REMOTE_BACKUP_SETTINGS = "Software\\Wow6432Node\\Quantum Tech, Inc.\\Remote Backup\\Settings";

        // moved from 002_CalbeZo/src/calbeZo.RestoreQueryRegion.cs:24-1004
        /// <summary>
        /// Builds a chain of saved queries in the catalog database and returns a reader over the
        /// files that match the chosen set, date range, backup location and file mask. The saved
        /// queries are FullCatalog, FullCatalogBySet, qryGetLatest, qryGetLatestBySet,
        /// FullCatalogLatest and FullCatalogLatestBySet. The reader stays open on oleDB and the
        /// caller owns it. The method returns null when the final query fails, when an error is
        /// caught on the way, or when the "-1" mask query fails.
        /// </summary>
        protected OleDbDataReader RestoreQuery(long lngSetID, bool bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {
            // The steps run in a fixed order. First the FullCatalog base query is rebuilt. Then
            // the method takes either the "-1" resume select or the chain of grouped and latest
            // queries, followed by the optional restore-all marking, the totals, the final SELECT
            // with batch paging and, last, the reader. A failed statement is logged and the chain
            // moves on, so a later step may run against an older saved query of the same name, or
            // against none.
            Manager.WriteLog("CALLING RestoreQuery()...");
            // Position of the ';' that ends the per-set SELECT text. The text is cut there so a
            // WHERE clause can follow.
            int lngPosn;
            string sSQL = null;
            string sExt = null;
            string sNewSQL = null;
            string sGetLatestSQL = null;
            string sSQLSet = null;
            string sAnd = " WHERE";
            // One command object carries every statement in this method. Its Connection is set to
            // oleDB before each group, and its CommandText is replaced for each statement. The
            // reader returned at the end therefore comes from this command on oleDB.
            var oDbCommand = new OleDbCommand();
            // Stays null unless one of the two ExecuteReader calls succeeds. Null is what the
            // caller receives for every failure along the way.
            OleDbDataReader rstQuery = null;
            string SQLTblAll = null;
            string cmd = null;
            string cmd2 = null;
            string sFullSQL = null;
            string sSearch = null;
            string sPlugInsFilter = null;
            string batcnt = null;
            string sPhrase = null, sPattern = null;
            // Created once and passed to each DateTime.ToString call in the date filters of this
            // method.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");           

            // FullCatalog is rebuilt only outside restore-all, or on "Batch 1" of a restore-all.
            // Later batches read the saved query that batch 1 left in the database, so every batch
            // pages over the same row definition.
            if (!Manager.IsRestoreAll || Manager.SelectedBatch == "Batch 1")
            {
                // oleDB must already be assigned. With a null connection, the State check below
                // throws, that error is caught and logged, and FullCatalog is left as DeleteQuery
                // left it.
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
                    
                    // Through OleDb, Access stores CREATE PROC ... AS SELECT as a saved query. The
                    // later statements, and later calls, can then name FullCatalog in FROM clauses
                    // like a table.
                    oDbCommand.CommandText = "CREATE PROC FullCatalog AS " + sSQL;
                    // Each statement is logged with its own number, so an error line logged right
                    // after it can be matched to the statement that caused it.
                    Manager.WriteLog("QUERY 0 - " + oDbCommand.CommandText);
                    
                    if ((oDbCommand.Connection.State != ConnectionState.Open))
                    {
                        oDbCommand.Connection.Open();
                    }

                    // If this fails after the drop succeeded, no FullCatalog exists, and every
                    // later statement that names it fails in turn, each logged separately.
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
                    // Only [Restore] and [Status] are tested on this path. The set, date, location
                    // and batch arguments have no effect on the rows returned.
                    oDbCommand.CommandText = "SELECT * FROM FullCatalog WHERE [Restore] = -1 AND [Status] = 2";
                    Manager.WriteLog("QUERY 1 - " + oDbCommand.CommandText);
                    
                    if ((oDbCommand.Connection.State != ConnectionState.Open))
                    {
                        oDbCommand.Connection.Open();
                    }

                    // The reader stays open on oleDB and is handed to the caller. The caller has
                    // to close it before oleDB can run another command.
                    rstQuery = oDbCommand.ExecuteReader();
                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error - " + ex.Message.ToString());
                }
            }
            else
            {
                // From here on the mask is a real file filter, and the full chain of saved queries
                // is rebuilt on every call.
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
                    // SQLTblAll first names the per-set query being rebuilt. Later it names the
                    // source that the marking UPDATE and the final SELECT read from: FullCatalog,
                    // FullCatalogLatest or FullCatalogLatestBySet.
                    SQLTblAll = "FullCatalogBySet";
                    // The same name is dropped and created again in the per-set latest branch
                    // below, where it gets a set filter.
                    DeleteQuery(SQLTblAll);
                    // Get the info that will fill the grid on the restore intermediate screen
                    // SQL Statements
                    // Filter: None
                    try
                    {
                        // This version of FullCatalogBySet has no WHERE clause, so it covers every
                        // set until the per-set latest branch replaces it.
                        sSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation,  FullCatalog.[Delete], FullCatalog.FileIndex, FullCatalog.[SourceFolder] AS [SourceFolder], FullCatalog.[SourceFile] AS [SourceFile] ";
                        sSQL = sSQL + "FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID ";
                        
                        // Saved under the name FullCatalogBySet, so that qryGetLatestBySet,
                        // created next, can group over it by name.
                        oDbCommand.CommandText = "CREATE PROC FullCatalogBySet AS " + sSQL;
                       
                        Manager.WriteLog("QUERY 2 - " + oDbCommand.CommandText);
                       
                        if ((oDbCommand.Connection.State != ConnectionState.Open))
                        {
                            oDbCommand.Connection.Open();
                        }

                        // An error is only logged, and the next CREATE PROC runs regardless.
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

                        // Like the other CREATE PROC calls, a failure here is logged and the rest
                        // of the chain is still built.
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
                    // With bAllDate true, every date condition is skipped, and the search mode and
                    // both dates are ignored.
                    if (!bAllDate)
                    {
                        // "Before Date" uses dtFrom as the only bound, an upper one. dtTo is not
                        // read in this mode.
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
                            // The first condition written turns sAnd into " AND". For example,
                            // "Before Date" with location "Local" on type 0 gives " WHERE
                            // FullCatalog.DateStamp <= #...# AND
                            // Mid(FullCatalog.BackupLocation,2,1)='1'".
                            sAnd = " AND";
                        }
                        else
                        {                             

                            // Every mode other than "Before Date", including an unrecognised one,
                            // writes dtFrom as the lower bound, because DateTime.ToString never
                            // returns null.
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
                            // "Between Dates" adds dtTo as an inclusive upper bound. For example,
                            // 5/1 to 5/3 keeps a row stamped exactly 5/3 00:00 but not one stamped
                            // later that day.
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

                    // A null location leaves the query without any location condition.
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


                    // Grouping by OrigName gives one row per original path, carrying the newest
                    // DateStamp and the highest ID among the rows that passed the filters.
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

                        // qryGetLatest is saved from the filtered text, so FullCatalogLatest,
                        // which joins it, only sees names that have rows inside the date and
                        // location range.
                        oDbCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error - " + ex.Message.ToString());
                    }

                    // Latest-only builds one more saved query that keeps one row per name.
                    // Otherwise the rows are read from FullCatalog directly, and the filters are
                    // collected in sSQLSet.
                    if (bLatestOnly)
                    {
                        // A set ID of 0 means all sets. Any other value restricts the rows to that
                        // one set.
                        if (lngSetID == 0)
                        {
                            // Latest,All
                            SQLTblAll = "FullCatalogLatest";
                            // Dropped first so the CREATE PROC below can reuse the name.
                            DeleteQuery(SQLTblAll);
                            if (intDBType == 0)
                            {
                                // The join on qryGetLatest.ID leaves a single catalog row for each
                                // OrigName. Each First() here therefore returns that row's value,
                                // and Max(DateStamp) is that row's own stamp.
                                sSQL = "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                sSQL = sSQL + "First(FullCatalog.ID) AS ID, First(FullCatalog.SetNameID) AS SetNameID, First(FullCatalog.Extension) AS Extension, ";
                                sSQL = sSQL + "First(FullCatalog.File) AS File, First(FullCatalog.Restore) AS Restore, First(FullCatalog.OrigSize) AS OrigSize, First(FullCatalog.Status) AS Status, ";
                                sSQL = sSQL + "First(FullCatalog.PrepSize) AS PrepSize, First(FullCatalog.Attributes) AS Attributes, First(FullCatalog.Filename) AS Filename, ";
                                sSQL = sSQL + "First(FullCatalog.StoreMethod) AS StoreMethod, First(FullCatalog.StoreName) AS StoreName, ";
                                sSQL = sSQL + "First(FullCatalog.LPathID) AS LPathID, First(FullCatalog.SetName) AS SetName, First(FullCatalog.SubFolder) AS SubFolder, First(FullCatalog.FullPFolder) AS FullPFolder, ";
                                sSQL = sSQL + "First(FullCatalog.Plugin) AS Plugin, First(FullCatalog.PatchName) AS PatchName, First(FullCatalog.DependentFolder) as DependentFolder, First(FullCatalog.Patch) AS Patch, First(FullCatalog.EncryptMethod) AS EncryptMethod, ";
                                sSQL = sSQL + "First(FullCatalog.[Delete]) AS [Delete], First(FullCatalog.[FileIndex]) AS [FileIndex], First(FullCatalog.BackupLocation) AS BackupLocation, ";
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
                                    // These date conditions are written as #...# literals whatever
                                    // value intDBType holds.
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

                                // The same location flags as in qryGetLatest, written only for
                                // database type 0, each starting with AND after the Status
                                // condition.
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
                                // With bAllDate, only the location condition is added after the
                                // Status filter.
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
                            // Saved as FullCatalogLatest, which stays in SQLTblAll for the marking
                            // and the final SELECT.
                            oDbCommand.CommandText = "CREATE PROC " + SQLTblAll + " AS " + sSQL;
                            Manager.WriteLog("QUERY 5 - " + oDbCommand.CommandText);

                            if ((oDbCommand.Connection.State != ConnectionState.Open))
                            {
                                oDbCommand.Connection.Open();
                            }
                            try
                            {
                                // A failure is only logged. The final SELECT still reads from
                                // FullCatalogLatest.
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
                            // The unfiltered FullCatalogBySet built above is replaced here by one
                            // limited to the chosen set. qryGetLatestBySet reads it by name, so
                            // from now on it groups within that set.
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
                                // When sExt holds an extension condition, the view is limited by
                                // extension rather than by set.
                                sSQL = string.Concat(sSQL.Substring(0, lngPosn), " WHERE FullCatalog.Extension ", sExt);
                            }
                            else
                            {
                                // Restricts the per-set view to the chosen set. The date and
                                // location conditions below are appended with AND to this WHERE
                                // clause.
                                sSQL = string.Concat(sSQL.Substring(0, lngPosn), " WHERE FullCatalog.SetNameID = ", lngSetID);
                            }
                            // The date conditions follow the set condition with AND and use #...#
                            // literals.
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
                                        // The space before AND keeps it apart from the set ID
                                        // number when no date condition was written (bAllDate).
                                        sSQL = sSQL + " AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        sSQL = sSQL + " AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        sSQL = sSQL + " AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                            }

                            // Unlike FullCatalogLatest, this saved query keeps every matching row.
                            // The choice of the newest row per name happens in
                            // FullCatalogLatestBySet below.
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
                            // The grouped SELECT is built only for database type 0, whose SQL
                            // provides the First() aggregate.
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
                                sSQL = sSQL + "First(FullCatalogBySet.[Delete]) AS [Delete], First(FullCatalogBySet.[FileIndex]) AS [FileIndex], First(FullCatalogBySet.BackupLocation) AS BackupLocation, ";
                                sSQL = sSQL + "First(FullCatalogBySet.[SourceFolder]) As [SourceFolder], First(FullCatalogBySet.[SourceFile]) As [SourceFile] ";                               

                                // The FullCatalogBySet view feeds qryGetLatestBySet, so the newest
                                // row is chosen within the selected set only, not across all sets.
                                sSQL = sSQL + "From FullCatalogBySet INNER JOIN qryGetLatestBySet ON FullCatalogBySet.ID = qryGetLatestBySet.ID WHERE FullCatalogBySet.[Status] = 2 ";
                            }
                            // Ordered newest first by date stamp only. Unlike FullCatalogLatest,
                            // there is no ID tie-break here.
                            sSQL = sSQL + "GROUP BY FullCatalogBySet.OrigName ORDER BY First(FullCatalogBySet.[DateStamp]) DESC;";
                            // The drop happens just before the create, because this query depends
                            // on the FullCatalogBySet view that was recreated above.
                            DeleteQuery(SQLTblAll);
                            // Saved as FullCatalogLatestBySet, the name that SQLTblAll holds from
                            // here on.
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
                        // sSQLSet stays null when neither a date nor a location condition applies,
                        // and then nothing is appended after the main WHERE clause.
                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                // "Before Date" starts sSQLSet fresh with the upper bound taken
                                // from dtFrom.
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
                                    // Location conditions are appended after any date conditions
                                    // already in sSQLSet, and only for database type 0.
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
                        // Set 0 means all sets, so no set condition is built.
                        cmd = null;
                    }
                    if (sExt != null)
                    {
                        // cmd2 is built only when sExt holds an extension condition. Otherwise it
                        // stays null and is never appended.
                        cmd2 = "(" + SQLTblAll + ".Extension " + sExt + ")";
                    }

                    // File name search, one pattern per ';'
                    foreach (string sPart in sMask.Split(';'))
                    {
                        // Both variables are reset for each part, so one part's pattern never
                        // carries over to the next.
                        sPhrase = sPart;
                        sPattern = "";
                        // Single quotes are doubled because the pattern is placed inside a quoted
                        // SQL literal.
                        sPhrase = sPhrase.Replace("'", "''");
                        // Empty parts, such as the one left by a trailing ';', and the match-all
                        // parts "*" and "*.*" add no condition. For example, the mask "tax;*"
                        // searches only for "tax".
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
                                // Without '*', the trimmed phrase is the pattern, and the wrapping
                                // below makes it a substring match or a file-name match.
                                sPattern = sPhrase.Trim();
                            }
                            if (sSearch != null)
                            {
                                // Each further pattern is joined with OR, so a row that matches
                                // any one part of the mask is kept.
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
                        // sNewSQL first holds the marking UPDATE and is later reused for the final
                        // SELECT.
                        sNewSQL = "";
                        if (lngSetID == 0)
                        {
                            // The IN subquery selects IDs from SQLTblAll, so the marks follow
                            // whichever saved query was chosen above, latest or not.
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
                                // The search and the Status condition are bracketed together. The
                                // plugin filter and the date and location text from sSQLSet then
                                // follow with AND.
                                sNewSQL = sNewSQL + " WHERE (" + sSearch + " AND " + sFullSQL + ")" + sPlugInsFilter;
                            }
                            if (sSQLSet != null)
                            {
                                // sSQLSet is only filled in the branch without latest-only. The
                                // latest saved queries already carry their date and location
                                // conditions.
                                sNewSQL += sSQLSet;
                            }
                            sNewSQL += ")";
                        }

                        else
                        {
                            sNewSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                            sNewSQL = sNewSQL + SQLTblAll + ".[ID] from " + SQLTblAll + " WHERE (";
                            // lngSetID is non-zero in this branch, so cmd is always set and the
                            // bracket opens with the set condition. Every later part can then
                            // start with AND.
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
                            // The per-set marking always adds the plugin filter, whatever the mask
                            // is.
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
                                // The marking runs on the shared command and connection, before
                                // the count below reads the marks back.
                                oDbCommand.CommandText = sNewSQL;
                                oDbCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Error - " + ex.Message.ToString());
                            }

                        }
                        // The UPDATE text is logged after it has run, whether it succeeded or not.
                        Manager.WriteLog("sNewSQL - " + sNewSQL);
                    }
                    
                    // On batch 1 of a restore-all, the totals are read back from the marks just
                    // written. This also happens on a resumed run, where it recounts the existing
                    // marks.
                    if (Manager.IsRestoreAll && (Manager.SelectedBatch.Replace("Batch ", "") == "1"))
                    {
                        batcnt = "";
                        Manager.WriteLog("Delay 2");
                        // The thread waits two seconds between the marking and the count of the
                        // marks.
                        System.Threading.Thread.Sleep(2000);
                        try
                        {
                            // The count and the total size of the marked rows become the file and
                            // byte totals for the restore. If no rows are marked, the sum is null,
                            // the conversion throws, the empty catch swallows it, and the previous
                            // totals stay as they were.
                            batcnt = "Select count(*) As CNT, Sum(OrigSize) As [OrigSize] from [Catalog] Where [Restore] = -1";
                            System.Data.DataTable dt = new System.Data.DataTable();
                            // get_Data opens its own connection from _ConnString, so the count
                            // does not use oDbCommand.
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
                        // Final statement for all sets: the search and Status conditions, then any
                        // date and location text from sSQLSet.
                        sNewSQL = "SELECT ";

                        // With batching on, BatchSize from the configuration file limits the row
                        // count through TOP.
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
                        // Final statement for one set, with the set condition placed first inside
                        // the bracket.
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
                        // The bracket opened here is closed after the Status condition and the
                        // sSQLSet text.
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
                        // The closing bracket leaves the WHERE clause open, so the batch
                        // conditions below can be added with AND.
                        sNewSQL += ") ";
                    }

                    Manager.WriteLog("RQc : RestoreAll - " + Manager.RestoreAll + "; PlugIn - " + sPlugInsFilter);

                    //Batch processing
                    if (Manager.IsBatch == true)
                    {
                        // An empty SelectedBatch leaves the statement without batch conditions and
                        // without an ORDER BY.
                        if (!string.IsNullOrEmpty(Manager.SelectedBatch))
                        {
                            IniFile ri = new IniFile(Manager.iniConfigDBpath);
                            string sri = "";
                            // BatchSize is read again so that its TOP text can be found and
                            // removed from the copy below.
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
                                // Batch 1 gets no ID bound. TOP alone gives it the first rows in
                                // descending ID order.
                                dblAdj = 0.0;
                            }
                            else
                            {
                                // The scan works on a copy, so the TOP limit stays in the final
                                // statement.
                                sadj = sNewSQL;
                                // The TOP limit is removed so that the scan can count past the
                                // earlier batches.
                                sadj = sadj.Replace("TOP " + sri, "");

                                if (Manager.IsRestoreAll)
                                {
                                    // For a restore-all, the plugin filter is added to the scan,
                                    // as it is to the final restore-all statement below.
                                    sadj = sadj + sPlugInsFilter + " ORDER BY " + SQLTblAll + ".ID DESC";
                                }
                                else
                                {
                                    sadj = sadj + " ORDER BY " + SQLTblAll + ".ID DESC";
                                }
                                
                                System.Data.DataTable dt2 = new System.Data.DataTable();
                                // get_Data runs the scan on its own connection. When it fails and
                                // returns null, dblAdj stays 0 and no ID bound is written.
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
                                            // The counter is reset and the loop ends, leaving
                                            // dblAdj at the boundary ID.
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
                            // A bound is written only when an ID was found and BatchSize is set.
                            // With an empty BatchSize no TOP was added either, so the batch is the
                            // whole result.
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
                            // An interactive result is sorted by original path.
                            sNewSQL = sNewSQL + " ORDER BY " + SQLTblAll + ".OrigName ";
                        }
                    }

                    // Messages are pumped before and after the two-second wait so that the form
                    // stays responsive while this method runs on the UI thread.
                    System.Windows.Forms.Application.DoEvents();
                    Manager.WriteLog("Delay 2");
                    System.Threading.Thread.Sleep(2000);
                    System.Windows.Forms.Application.DoEvents();

                    // The final statement runs on the same command and oleDB connection, which is
                    // opened below if it is not already open.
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
                    // An error outside the inner try blocks lands here. rstQuery is then still
                    // null unless a reader had already been created.
                    Manager.WriteLog("Error in RestoreQuery() - " + ex.Message);
                }
            }
            return rstQuery;
        }

        // moved from 002_CalbeZo/src/calbeZo.RestoreControlRegion.cs:11-898
        protected SqlClient.SqlDataReader RestoreQuery_SQL(long lngSetID, bool bLatestOnly, string sMask, System.DateTime dtFrom, System.DateTime dtTo,
                                                         bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {

            // SQL Server version of RestoreQuery. Each view is made with CREATE VIEW or ALTER VIEW
            // on its own short connection from _ConnString. Dates are written as quoted en-US
            // strings and location flags are tested with Substring. The returned reader owns its
            // connection.
            Restore.UIControls.Manager.WriteLog("CALLING RestoreQuery_SQL()...");

            // Position of the ';' in the per-set view text, where the text is cut before the WHERE
            // clause.
            int intResult;

            string sFilename = null;
            string sSetList = null;

            string sWHERE = null;
            string sWHERE2 = null;
            string sWhereStatus = null;

            string sWhereItem = null;
            string sNewSQL = null;
            string sNewSQLDate = null;

            SqlClient.SqlDataReader rsData = null;
            string sQuerySql = null;
            string sQueryText = null;

            string sWhereDate = null;
            // Does the job of sAnd in RestoreQuery: it is " WHERE" until the first condition is
            // written, then " AND".
            string sSeperator = " WHERE";

            string SubQueryIn = null;

            string selWHERE2 = null;

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

            try
            {
                // ALTER VIEW only succeeds when FullCatalog already exists in the database.
                // Otherwise the error is logged, and the later views and selects depend on
                // whatever FullCatalog is there. OrigName takes the long path only when the
                // LongPaths256 row matches the catalog row's LPathID, extension and set.
                string CreateViewSQL2 = "ALTER VIEW FullCatalog AS " +
                        "SELECT Catalog.[ID], Catalog.DateStamp, Catalog.SetNameID, Catalog.Extension, Catalog.[File], Catalog.[Restore], Catalog.[Status], Catalog.Attributes, Catalog.[Filename], Catalog.StoreMethod, Catalog.StoreName, " +
                        "Catalog.LongPathID, Catalog.OrigSize, Catalog.PrepSize, Catalog.TrfResult, Catalog.PrepResult, Catalog.Patch, Catalog.FullPFolder, " +
                        "'' AS LongPath, " +
                        "CASE WHEN Catalog.LPathID > 0 AND Catalog.Extension = L.Extension AND Catalog.SetNameID = L.SetNameID THEN (L.SourceFolder + '\\' + L.SourceFile) ELSE Catalog.Filename END AS OrigName, " +
                        "Catalog.SubFolder, Catalog.EncryptMethod, Catalog.Plugin, Catalog.ModifiedDate, Catalog.PatchName, Catalog.DependentFolder, Catalog.BackupLocation, Catalog.LPathID, Catalog.[Delete], Catalog.[FileIndex], " +
                        "SetNames.[Name] AS SetName " +
                        "FROM SetNames INNER JOIN " +
                        "(LongPaths256 L RIGHT JOIN " +
                        "[Catalog] ON L.LPathID = Catalog.LPathID) ON SetNames.ID = Catalog.SetNameID ";
                Restore.UIControls.Manager.WriteLog("Query - " + CreateViewSQL2);

                // This local connection hides the sqlConn field. The using block disposes it at
                // the end, even when ExecuteNonQuery throws.
                using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                {
                    var sqlComm = new SqlClient.SqlCommand(CreateViewSQL2, sqlConn);
                    sqlConn.Open();
                    sqlComm.ExecuteNonQuery();
                    sqlConn.Close();
                    sqlComm = null;
                }
            }
            catch (Exception ex)
            {
                Restore.UIControls.Manager.WriteLog("Error in QUERY 1 - " + ex.Message.ToString());
            }

            // A mask of "-1" or "1" takes the resume path. It reads rows with [Restore] = 1 and
            // Status 2, skips every other filter, and rebuilds no view other than FullCatalog.
            if ((sMask == "-1") | (sMask == "1"))
            {

                sQuerySql = "SELECT * FROM [FullCatalog] " + " WHERE [Restore]=1 " + " AND [Status]=2";

                Restore.UIControls.Manager.WriteLog("QUERY(RESUME) - " + sQuerySql);

                try
                {
                    // The connection is not in a using block because the reader returned to the
                    // caller still needs it.
                    var sqlConn = new SqlClient.SqlConnection(_ConnString);
                    var sqlComm = new SqlClient.SqlCommand(sQuerySql, sqlConn);
                    sqlConn.Open();
                    // CommandBehavior.CloseConnection closes this connection when the caller
                    // closes the reader.
                    SqlClient.SqlDataReader sqlDR = sqlComm.ExecuteReader(CommandBehavior.CloseConnection);
                    rsData = sqlDR;
                }
                catch (Exception ex)
                {
                    Restore.UIControls.Manager.WriteLog("Error in QUERY 1 - " + ex.Message.ToString());
                }
            }
            else
            {
                Restore.UIControls.Manager.WriteLog("Value Assigned for SMASK :" + sMask);
                Restore.UIControls.Manager.WriteLog("Outside Smask Section...........");

                try
                {
                    // Errors from these drops are ignored here without logging, and DeleteQuery
                    // swallows its own errors as well.
                    DeleteQuery("qryGetLatestBySet");
                    DeleteQuery("qryGetLatest");
                }
                catch (Exception)
                {
                }

                try
                {
                    // SubQueryIn does the job of SQLTblAll in RestoreQuery. It first names the
                    // view being built and later names the source of the final select.
                    SubQueryIn = "FullCatalogBySet";
                    DeleteQuery(SubQueryIn);

                    try
                    {
                        // This version of the view has no WHERE clause. The per-set latest branch
                        // drops it and creates it again, limited to one set.
                        sQueryText = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, " + "FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, " + "FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, " + "FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, " + "FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, " + "FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, " + "SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, " + "FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation ";
                        sQueryText = sQueryText + "FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID ";

                        Restore.UIControls.Manager.WriteLog("QUERY 2 - CREATE VIEW  " + SubQueryIn + " AS " + sQueryText);

                        using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                        {
                            var sqlComm = new SqlClient.SqlCommand("CREATE VIEW  " + SubQueryIn + " AS " + sQueryText, sqlConn);
                            sqlConn.Open();
                            sqlComm.ExecuteNonQuery();
                            sqlConn.Close();
                            sqlComm = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in QUERY 2 - " + ex.Message.ToString());
                    }

                    try
                    {
                        // Gives one row per OrigName, with the highest ID and the newest date
                        // among the FullCatalogBySet rows.
                        sQueryText = "CREATE VIEW qryGetLatestBySet AS " + "SELECT " + SubQueryIn + ".OrigName AS OrigName, Max(" + SubQueryIn + ".DateStamp) AS DateStamp, Max(" + SubQueryIn + ".[ID]) AS [ID] " + "From " + SubQueryIn + " GROUP BY " + SubQueryIn + ".OrigName";

                        Restore.UIControls.Manager.WriteLog("QUERY 3 - " + sQueryText);

                        using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                        {
                            var sqlComm = new SqlClient.SqlCommand(sQueryText, sqlConn);
                            sqlConn.Open();
                            sqlComm.ExecuteNonQuery();
                            sqlConn.Close();
                            sqlComm = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in QUERY 3 - " + ex.Message.ToString());
                    }

                    try
                    {
                        //Get Latest
                        sQueryText = "CREATE VIEW qryGetLatest AS " + "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID " + "FROM FullCatalog ";

                        // Here the date conditions are written as quoted en-US strings, whatever
                        // the database type.
                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                sQueryText = sQueryText + sSeperator + " FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                                sSeperator = " AND";
                            }
                            else
                            {
                                // As in RestoreQuery, every mode other than "Before Date" writes
                                // dtFrom as the lower bound.
                                if (dtFrom.ToString() != null)
                                {
                                    sQueryText = sQueryText + sSeperator + " FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                    sSeperator = " AND";
                                }
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        sQueryText = sQueryText + sSeperator + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    // "On Date" ends at the next midnight, inclusive, so the view
                                    // covers the whole day of dtFrom.
                                    dtTo = dtFrom.AddDays(1);
                                    sQueryText = sQueryText + sSeperator + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    sSeperator = " AND";
                                }
                            }
                        }

                        // Location flags are tested with Substring, which is 1-based like Mid:
                        // position 1 is Server, 2 is Local and 3 is Cloud.
                        if (sBackupLocation != null)
                        {
                            if (sBackupLocation == "Local")
                            {
                                sQueryText = sQueryText + sSeperator + " Substring(FullCatalog.BackupLocation,2,1)='1' ";
                            }
                            else if (sBackupLocation == "Cloud")
                            {
                                sQueryText = sQueryText + sSeperator + " Substring(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if (sBackupLocation == "Server")
                            {
                                sQueryText = sQueryText + sSeperator + " Substring(FullCatalog.BackupLocation,1,1)='1' ";
                            }

                            // sSeperator becomes " AND" for any non-null location, even an
                            // unrecognised one that wrote no condition.
                            sSeperator = " AND";
                        }

                        // Grouping gives qryGetLatest one row per OrigName within the date and
                        // location range.
                        sQueryText = sQueryText + " GROUP BY FullCatalog.OrigName ";

                        Restore.UIControls.Manager.WriteLog("QUERY 4 - " + sQueryText);

                        using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                        {
                            var sqlComm = new SqlClient.SqlCommand(sQueryText, sqlConn);
                            sqlConn.Open();
                            sqlComm.ExecuteNonQuery();
                            sqlConn.Close();
                            sqlComm = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in QUERY 4 - " + ex.Message.ToString());
                    }

                    //Get only the latest file(s)
                    if (bLatestOnly)
                    {
                        Restore.UIControls.Manager.WriteLog("Loading Most Recent files...");
                        // Set 0 means all sets. The latest row of each name is then taken from
                        // FullCatalog through qryGetLatest.
                        if ((lngSetID == 0))
                        {

                            Restore.UIControls.Manager.WriteLog("Filter by SetID - " + lngSetID);

                            //Get Latest Qry                                                        
                            try
                            {

                                SubQueryIn = "FullCatalogLatest";
                                DeleteQuery(SubQueryIn);

                                // Max() takes the place of the First() used on Access. The join on
                                // qryGetLatest.ID leaves one row per name, so each Max returns
                                // that row's own value. [Restore] is not aggregated, so T-SQL
                                // needs it in the GROUP BY below.
                                selWHERE2 = "SELECT " + "FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                selWHERE2 = selWHERE2 + "Max(FullCatalog.ID) AS ID, Max(FullCatalog.SetNameID) AS SetNameID, Max(FullCatalog.Extension) AS Extension, ";
                                selWHERE2 = selWHERE2 + "Max(FullCatalog.[File]) AS [File], FullCatalog.[Restore] AS [Restore], Max(FullCatalog.OrigSize) AS OrigSize, Max(FullCatalog.Status) AS Status, ";
                                selWHERE2 = selWHERE2 + "Max(FullCatalog.PrepSize) AS PrepSize, Max(FullCatalog.Attributes) AS Attributes, Max(FullCatalog.Filename) AS Filename, ";
                                selWHERE2 = selWHERE2 + "Max(FullCatalog.StoreMethod) AS StoreMethod, Max(FullCatalog.StoreName) AS StoreName, ";
                                selWHERE2 = selWHERE2 + "Max(FullCatalog.LPathID) AS LPathID, Max(FullCatalog.SetName) AS SetName, Max(FullCatalog.SubFolder) AS SubFolder, Max(FullCatalog.FullPFolder) AS FullPFolder, ";
                                selWHERE2 = selWHERE2 + "Max(FullCatalog.Plugin) AS Plugin, Max(FullCatalog.PatchName) AS PatchName, Max(FullCatalog.DependentFolder) as DependentFolder, Max(FullCatalog.Patch) AS Patch, Max(FullCatalog.EncryptMethod) AS EncryptMethod ";
                                selWHERE2 = selWHERE2 + ", Max(FullCatalog.FileIndex) AS FileIndex ";
                                selWHERE2 = selWHERE2 + "FROM FullCatalog INNER JOIN qryGetLatest ON ";
                                selWHERE2 = selWHERE2 + "qryGetLatest.ID = FullCatalog.ID WHERE FullCatalog.Status = 2 ";


                                // The date and location conditions are applied again to the joined
                                // row, so the kept row itself must fall inside the range.
                                if (!bAllDate)
                                {
                                    if (sDateSearch == "Before Date")
                                    {
                                        selWHERE2 = selWHERE2 + "AND FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";

                                    }
                                    else
                                    {
                                        if (dtFrom.ToString() != null)
                                        {
                                            selWHERE2 = selWHERE2 + "AND FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                        }
                                        if (sDateSearch == "Between Dates")
                                        {
                                            if (dtTo.ToString() != null)
                                            {
                                                selWHERE2 = selWHERE2 + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                            }

                                        }
                                        else if (sDateSearch == "On Date")
                                        {
                                            dtTo = dtFrom.AddDays(1);
                                            selWHERE2 = selWHERE2 + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                        }

                                    }

                                    // Inside the date branch, the location condition follows the
                                    // dates. The else branch below adds it on its own when
                                    // bAllDate is set.
                                    if (sBackupLocation != null)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            selWHERE2 = selWHERE2 + "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            selWHERE2 = selWHERE2 + "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            selWHERE2 = selWHERE2 + "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }

                                }
                                else
                                {

                                    if (sBackupLocation != null)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            selWHERE2 = selWHERE2 + "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            selWHERE2 = selWHERE2 + "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            selWHERE2 = selWHERE2 + "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }

                                }


                                // Each name has a single joined row, so grouping on OrigName and
                                // [Restore] still gives one row per name.
                                selWHERE2 = selWHERE2 + "GROUP BY FullCatalog.OrigName, FullCatalog.[Restore] ";


                                Restore.UIControls.Manager.WriteLog("QUERY 5 - CREATE VIEW " + SubQueryIn + " AS " + selWHERE2);

                                using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                                {
                                    // The CREATE VIEW runs on its own connection, which the using
                                    // block closes even when the statement fails.
                                    var sqlComm = new SqlClient.SqlCommand("CREATE VIEW " + SubQueryIn + " AS " + selWHERE2, sqlConn);
                                    sqlConn.Open();
                                    sqlComm.ExecuteNonQuery();
                                    sqlConn.Close();
                                    sqlComm = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Restore.UIControls.Manager.WriteLog("Error in QUERY 5 - " + ex.Message.ToString());
                            }

                        }
                        else
                        {

                            /*******************FILE LEVEL******************/

                            SubQueryIn = "FullCatalogBySet";
                            // FullCatalogBySet is rebuilt here with a set condition, and
                            // FullCatalogLatestBySet is then built over it.
                            DeleteQuery(SubQueryIn);

                            // The trailing ';' marks where the text is cut before the WHERE clause
                            // is appended.
                            selWHERE2 = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, " + "FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, " + "FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, " + "FullCatalog.StoreName, FullCatalog.LPathID, FullCatalog.OrigSize, " + "FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, " + "FullCatalog.Patch, FullCatalog.FullPFolder, FullCatalog.OrigName, " + "SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, " + "FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation, FullCatalog.FileIndex " + "FROM SetNames INNER JOIN FullCatalog ON SetNames.ID = FullCatalog.SetNameID;";

                            intResult = selWHERE2.IndexOf(';');
                            if ((intResult == 0))
                            {
                                intResult = selWHERE2.Length;
                            }

                            if (sSetList != null)
                            {
                                selWHERE2 = selWHERE2.Substring(0, intResult) + " WHERE FullCatalog.Extension " + "" + sSetList;
                            }
                            else
                            {
                                // Limits the view to lngSetID. The date and location conditions
                                // below join it with AND.
                                selWHERE2 = selWHERE2.Substring(0, intResult) + " WHERE FullCatalog.SetNameID = " + lngSetID + "";
                            }

                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    selWHERE2 = selWHERE2 + " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        selWHERE2 = selWHERE2 + " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                    }
                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {

                                            selWHERE2 = selWHERE2 + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";

                                        }

                                    }
                                    else if (sDateSearch == "On Date")
                                    {

                                        dtTo = dtFrom.AddDays(1);
                                        selWHERE2 = selWHERE2 + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";


                                    }


                                }
                            }

                            if (sBackupLocation != null)
                            {
                                // This location filter follows intDBType: Mid for type 0,
                                // Substring for type 1, and no condition for any other value.
                                if (intDBType == 0)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        selWHERE2 = selWHERE2 + " AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        selWHERE2 = selWHERE2 + " AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        selWHERE2 = selWHERE2 + " AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                                else if (intDBType == 1)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        selWHERE2 = selWHERE2 + " AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        selWHERE2 = selWHERE2 + " AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        selWHERE2 = selWHERE2 + " AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                            }

                            try
                            {
                                Restore.UIControls.Manager.WriteLog("QUERY 6 - CREATE VIEW " + SubQueryIn + " AS " + selWHERE2);

                                using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                                {
                                    var sqlComm = new SqlClient.SqlCommand("CREATE VIEW " + SubQueryIn + " AS " + selWHERE2, sqlConn);
                                    sqlConn.Open();
                                    sqlComm.ExecuteNonQuery();
                                    sqlConn.Close();
                                    sqlComm = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Restore.UIControls.Manager.WriteLog("Error in QUERY 6 - " + ex.Message.ToString());
                            }

                            //Get Latest
                            SubQueryIn = "FullCatalogLatestBySet";
                            DeleteQuery(SubQueryIn);
                            // For each OrigName in the per-set view, the row with the highest ID
                            // is kept, but only when its Status is 2. The IN subquery does the
                            // work that the join on qryGetLatestBySet does in RestoreQuery.
                            selWHERE2 = "SELECT FullCatalogBySet.OrigName, FullCatalogBySet.DateStamp, FullCatalogBySet.ID, FullCatalogBySet.SetNameID, " + "FullCatalogBySet.Extension, FullCatalogBySet.OrigSize, " + "FullCatalogBySet.[File], FullCatalogBySet.PrepSize, FullCatalogBySet.[Restore], FullCatalogBySet.[Status], " + "FullCatalogBySet.Attributes, FullCatalogBySet.[Filename], FullCatalogBySet.StoreMethod, FullCatalogBySet.StoreName, " + "FullCatalogBySet.LPathID, FullCatalogBySet.SetName, FullCatalogBySet.FullPFolder, FullCatalogBySet.Plugin, FullCatalogBySet.PatchName, " + "FullCatalogBySet.DependentFolder, FullCatalogBySet.Patch, FullCatalogBySet.SubFolder, FullCatalogBySet.EncryptMethod, FullCatalogBySet.FileIndex " + "FROM FullCatalogBySet " + "WHERE FullCatalogBySet.[Status] = 2 AND FullCatalogBySet.[ID] IN (SELECT Max([ID]) FROM FullCatalogBySet GROUP BY OrigName) ";

                            try
                            {
                                Restore.UIControls.Manager.WriteLog("QUERY 7 - CREATE VIEW " + SubQueryIn + " AS " + selWHERE2);

                                using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                                {
                                    var sqlComm = new SqlClient.SqlCommand("CREATE VIEW " + SubQueryIn + " AS " + selWHERE2, sqlConn);
                                    sqlConn.Open();
                                    sqlComm.ExecuteNonQuery();
                                    sqlConn.Close();
                                    sqlComm = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Restore.UIControls.Manager.WriteLog("Error in QUERY 7 - " + ex.Message.ToString());
                            }

                        }
                    }
                    else
                    {
                        // Without latest-only, rows come straight from FullCatalog. The date and
                        // location text is gathered in sWhereDate, with each part starting with
                        // AND.
                        SubQueryIn = "FullCatalog";

                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                sWhereDate = " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                            }
                            else
                            {
                                if (dtFrom.ToString() != null)
                                {
                                    sWhereDate = " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(culture) + "' ";
                                }
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {

                                        sWhereDate = sWhereDate + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";

                                    }

                                }
                                else if (sDateSearch == "On Date")
                                {

                                    dtTo = dtFrom.AddDays(1);
                                    sWhereDate = sWhereDate + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";


                                }


                            }
                        }

                        // Location conditions are added to sWhereDate for any database type.
                        if (sBackupLocation != null)
                        {
                            if (sBackupLocation == "Local")
                            {
                                sWhereDate = sWhereDate + " And Substring(FullCatalog.BackupLocation,2,1)='1' ";
                            }
                            else if (sBackupLocation == "Cloud")
                            {
                                sWhereDate = sWhereDate + " And Substring(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if (sBackupLocation == "Server")
                            {
                                sWhereDate = sWhereDate + " And Substring(FullCatalog.BackupLocation,1,1)='1' ";
                            }
                            sSeperator = " AND";
                        }
                    }

                    //RESTORE PREP
                    //Build passed arguements
                    if ((lngSetID != 0))
                    {
                        // The set condition takes the source name as its prefix, so it works
                        // against FullCatalog or a latest view.
                        sWHERE = "(" + SubQueryIn + ".SetNameID = " + lngSetID + ")";
                    }
                    else
                    {
                        sWHERE = null;
                    }


                    if (sSetList != null)
                    {
                        sWHERE2 = "(" + SubQueryIn + ".Extension " + "" + sSetList + ")";
                    }

                    var varMask = sMask;
                    char[] delimiterChars = { ';' };
                    // Splitting on ';' lets one mask hold several patterns, which are joined with
                    // OR below.
                    string[] words = varMask.Split(delimiterChars);
                    foreach (string s in words)
                    {
                        sFilename = s;
                        sWhereItem = "";

                        // Quotes are doubled so the pattern can sit inside a quoted SQL literal.
                        sFilename = sFilename.Replace("'", "''");

                        //Append Mask
                        if ((sFilename != "") && (sFilename != "*.*") && (sFilename != "*"))
                        {

                            if (sFilename.IndexOf("*") >= 0)
                            {
                                // '*' becomes '%', the LIKE wildcard in T-SQL.
                                sWhereItem = sFilename.Trim().Replace("*", "%");

                                if (sNewSQL != null)
                                    sNewSQL = sNewSQL + " OR ";


                                if ((!sWhereItem.Contains(".")))
                                {
                                    if ((!sWhereItem.StartsWith("%")))
                                        sWhereItem = "%" + sWhereItem;

                                    if ((!sWhereItem.EndsWith("%")))
                                        sWhereItem = sWhereItem + "%";

                                    // A pattern without a dot is matched against OrigName only.
                                    sNewSQL = sNewSQL + " (" + SubQueryIn + ".OrigName Like '" + sWhereItem + "') ";
                                }
                                else
                                {
                                    if ((!sWhereItem.Contains("%")))
                                    {
                                        sWhereItem = "%" + sWhereItem;
                                        sWhereItem = sWhereItem.Replace(".", "%.");
                                    }

                                    // SUBSTRING starts just after the last backslash and runs to
                                    // the end of OrigName. For C:\Data\a.txt with FileIndex 7, it
                                    // starts at position 9 and returns a.txt, which is then
                                    // matched against the pattern.
                                    sNewSQL = sNewSQL + " ((SUBSTRING(" + SubQueryIn + ".OrigName, " + SubQueryIn + ".FileIndex + 2, len(" + SubQueryIn + ".OrigName) - " + SubQueryIn + ".FileIndex)) " + "Like '" + sWhereItem + "') ";
                                }

                            }
                            else
                            {

                                if (string.IsNullOrEmpty(sWhereItem))
                                {
                                    // Without '*', the trimmed phrase is the pattern.
                                    sWhereItem = sFilename.Trim();
                                }

                                if (sNewSQL != null)
                                    sNewSQL = sNewSQL + " OR ";

                                if ((!sWhereItem.Contains(".")))
                                {
                                    if ((!sWhereItem.StartsWith("%")))
                                        sWhereItem = "%" + sWhereItem;

                                    if ((!sWhereItem.EndsWith("%")))
                                        sWhereItem = sWhereItem + "%";

                                    // sWhereItem already starts and ends with '%', so the extra
                                    // '%' signs give patterns such as '%%tax%%', which LIKE
                                    // matches the same way as '%tax%'.
                                    sNewSQL = sNewSQL + " (" + SubQueryIn + ".OrigName Like '%" + sWhereItem + "%') ";
                                }
                                else
                                {
                                    if ((!sWhereItem.Contains("%")))
                                    {
                                        sWhereItem = "%" + sWhereItem;
                                        sWhereItem = sWhereItem.Replace(".", "%.");
                                    }

                                    sNewSQL = sNewSQL + " ((SUBSTRING(" + SubQueryIn + ".OrigName, " + SubQueryIn + ".FileIndex + 2, len(" + SubQueryIn + ".OrigName) - " + SubQueryIn + ".FileIndex)) " + "Like '" + sWhereItem + "') ";
                                }
                            }
                        }
                    }

                    if (sNewSQL != null)
                    {
                        // The OR-ed tests are bracketed so that the AND conditions around them
                        // apply to the whole group.
                        sNewSQL = "(" + sNewSQL + ")";
                    }

                    //We only need the files that have been prepped
                    sWhereStatus = "(" + SubQueryIn + ".Status = 2) AND (" + SubQueryIn + ".Filename IS NOT NULL)";
                    // Admits only rows whose PLUGIN is empty or null. It is added only where the
                    // code appends it explicitly.
                    sNewSQLDate = " AND ((" + SubQueryIn + ".PLUGIN = '') Or (" + SubQueryIn + ".PLUGIN IS NULL)) ";
                    // The non-short-circuit & evaluates all three operands. A null SelectedBatch
                    // therefore throws here even when IsRestoreAll is false, and the outer catch
                    // logs the error while the method returns null.
                    if ((Restore.UIControls.Manager.IsRestoreAll) & (!Restore.UIControls.Manager.IsResumeRestoreAll) & (Restore.UIControls.Manager.SelectedBatch.Replace("Batch ", "") == "1"))
                    {
                        var UpdateSQL = "";
                        if (((lngSetID == 0)))
                        {
                            UpdateSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                            UpdateSQL = UpdateSQL + SubQueryIn + ".[ID] from " + SubQueryIn;

                            // For all sets, an empty or match-all mask marks rows on Status alone.
                            // Any other mask adds the search and the plugin filter.
                            if (sMask == "" | sMask == "*.*" | sMask == "*")
                            {
                                UpdateSQL = UpdateSQL + " WHERE " + sWhereStatus;
                            }
                            else
                            {
                                UpdateSQL = UpdateSQL + " WHERE (" + sNewSQL + " AND " + sWhereStatus + ")" + sNewSQLDate;
                            }
                            if (sWhereDate != null)
                            {
                                UpdateSQL = UpdateSQL + sWhereDate;
                            }
                            // Closes the IN subquery.
                            UpdateSQL = UpdateSQL + ")";
                        }
                        else
                        {
                            UpdateSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                            UpdateSQL = UpdateSQL + SubQueryIn + ".[ID] from " + SubQueryIn + " WHERE (";
                            // lngSetID is non-zero here, so sWHERE is always set and the later
                            // parts can begin with AND.
                            if (sWHERE != null)
                            {
                                UpdateSQL = UpdateSQL + sWHERE;
                            }
                            if (sSetList != null)
                            {
                                UpdateSQL = UpdateSQL + " AND " + sWHERE2;
                            }
                            if (sNewSQL != null)
                            {
                                UpdateSQL = UpdateSQL + " AND " + sNewSQL;
                            }
                            UpdateSQL = UpdateSQL + " AND " + sWhereStatus + sNewSQLDate;
                            if (sWhereDate != null)
                            {
                                UpdateSQL = UpdateSQL + sWhereDate;
                            }
                            // Closes both the WHERE bracket and the IN subquery.
                            UpdateSQL = UpdateSQL + "))";
                        }

                        if ((!string.IsNullOrEmpty(UpdateSQL)))
                        {
                            try
                            {
                                using (var sqlConn = new SqlClient.SqlConnection(_ConnString))
                                {
                                    var sqlComm = new SqlClient.SqlCommand(UpdateSQL, sqlConn);
                                    sqlConn.Open();
                                    // A timeout of 0 lets the marking UPDATE run with no time
                                    // limit.
                                    sqlComm.CommandTimeout = 0;
                                    sqlComm.ExecuteNonQuery();
                                    sqlConn.Close();
                                    sqlComm = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                Restore.UIControls.Manager.WriteLog("Error - " + ex.Message.ToString());
                            }
                        }
                        // The UPDATE text is logged after it has run, whether it succeeded or not.
                        Restore.UIControls.Manager.WriteLog("sNewSQL - " + UpdateSQL);
                    }

                    // Totals are read back on batch 1 of every restore-all, resumed or not.
                    if ((Restore.UIControls.Manager.IsRestoreAll) && (Restore.UIControls.Manager.SelectedBatch.Replace("Batch ", "") == "1"))
                    {
                        var sSQL = "";
                        Restore.UIControls.Manager.WriteLog("Delay 2");
                        System.Threading.Thread.Sleep(2000);
                        try
                        {
                            // When no row matches, Sum returns null, which becomes an empty
                            // string. Convert.ToInt64 then throws, and the empty catch keeps the
                            // previous totals.
                            sSQL = "Select count(*) As CNT, Sum(OrigSize) As [OrigSize] from [Catalog] Where [Restore] = 1";
                            System.Data.DataTable dtCnt = new System.Data.DataTable();

                            dtCnt = get_Data(sSQL);
                            if (((dtCnt != null) && dtCnt.Rows.Count > 0))
                            {
                                Restore.UIControls.Manager.raBytesSelected = Convert.ToInt64(dtCnt.Rows[0]["OrigSize"].ToString());
                                Restore.UIControls.Manager.raFilesSelected = Convert.ToInt64(dtCnt.Rows[0]["CNT"].ToString());
                                Restore.UIControls.Manager.WriteLog("Manager.raFilesSelected : " + Restore.UIControls.Manager.raFilesSelected.ToString());
                                Restore.UIControls.Manager.WriteLog("Manager.raBytesSelected : " + Restore.UIControls.Manager.raBytesSelected.ToString());
                            }
                        }
                        catch 
                        {
                        }
                    }

                    // All sets: the search and Status condition, followed by sWhereDate.
                    if ((lngSetID == 0))
                    {

                        //============All Files============
                        sQueryText = "SELECT ";
                        // With batching on, BatchSize from the configuration file limits the rows
                        // through TOP. An empty value means no limit.
                        if (Restore.UIControls.Manager.IsBatch == true)
                        {
                            var IniFile_Local = new IniFile(Restore.UIControls.Manager.iniConfigDBpath);
                            var batchNumber_Local = "";
                            batchNumber_Local = IniFile_Local.IniReadValue("Login", "BatchSize");
                            if (!string.IsNullOrEmpty(batchNumber_Local))
                            {
                                sQueryText = sQueryText + "TOP " + batchNumber_Local + " ";
                            }
                        }
                        sQueryText = sQueryText + SubQueryIn + ".* from " + SubQueryIn;

                        if (sMask == "" | sMask == "*.*" | sMask == "*")
                        {
                            sQueryText = sQueryText + " WHERE " + sWhereStatus;
                        }
                        else
                        {
                            sQueryText = sQueryText + " WHERE (" + sNewSQL + " AND " + sWhereStatus + ")";
                        }

                        if (sWhereDate != null)
                        {
                            sQueryText = sQueryText + sWhereDate;
                        }
                    }
                    else
                    {

                        //============Per Set ============
                        sQueryText = "SELECT ";
                        if (Restore.UIControls.Manager.IsBatch == true)
                        {
                            var IniFile_Local = new IniFile(Restore.UIControls.Manager.iniConfigDBpath);
                            var batchNumber_Local = "";
                            batchNumber_Local = IniFile_Local.IniReadValue("Login", "BatchSize");
                            if (!string.IsNullOrEmpty(batchNumber_Local))
                            {
                                sQueryText = sQueryText + "TOP " + batchNumber_Local + " ";
                            }
                        }
                        // The bracket opened here is closed after the Status condition and the
                        // date text.
                        sQueryText = sQueryText + SubQueryIn + ".* from " + SubQueryIn + " WHERE (";

                        if (sWHERE != null)
                        {
                            sQueryText = sQueryText + sWHERE;
                        }
                        if (sSetList != null)
                        {
                            sQueryText = sQueryText + " AND " + sWHERE2;
                        }
                        if (sNewSQL != null)
                        {
                            sQueryText = sQueryText + " AND " + sNewSQL;
                        }

                        sQueryText = sQueryText + " AND " + sWhereStatus;
                        if (sWhereDate != null)
                        {
                            sQueryText = sQueryText + sWhereDate;
                        }
                        // The closing bracket leaves the WHERE clause open, so the batch
                        // conditions can be added with AND.
                        sQueryText = sQueryText + ") ";

                    }


                    Restore.UIControls.Manager.WriteLog("RQc : RestoreAll - " + Restore.UIControls.Manager.RestoreAll + "; PlugIn - " + sNewSQLDate);
                    //'--Batching
                    if ((Restore.UIControls.Manager.IsBatch) == true)
                    {
                        // Without a SelectedBatch, no batch condition and no ORDER BY are added.
                        if (!string.IsNullOrEmpty(Restore.UIControls.Manager.SelectedBatch))
                        {
                            var IniFile_Local = new IniFile(Restore.UIControls.Manager.iniConfigDBpath);
                            var batchNumber_Local = "";
                            batchNumber_Local = IniFile_Local.IniReadValue("Login", "BatchSize");
                            double iLastID = 0;
                            var sSQL = "";

                            // Batch 1 needs no ID bound.
                            if (Restore.UIControls.Manager.SelectedBatch.Replace("Batch ", "") == "1")
                            {
                                //STARTING VALUE
                                iLastID = 0;
                            }
                            else
                            {
                                sSQL = sQueryText;
                                // TOP is removed from the copy so the scan can count past the rows
                                // of the earlier batches.
                                sSQL = sSQL.Replace("TOP " + batchNumber_Local, "");
                                if (Restore.UIControls.Manager.IsRestoreAll)
                                {
                                    sSQL = sSQL + sNewSQLDate + " ORDER BY " + SubQueryIn + ".ID DESC";
                                }
                                else
                                {
                                    sSQL = sSQL + " ORDER BY " + SubQueryIn + ".ID DESC";
                                }
                                System.Data.DataTable dtIDs = new System.Data.DataTable();

                                // A failed scan returns null and leaves iLastID at 0, so no ID
                                // bound is written.
                                dtIDs = get_Data(sSQL);
                                if (((dtIDs != null) && dtIDs.Rows.Count > 0))
                                {
                                    double i = 0;
                                    for (var j = 0; j <= dtIDs.Rows.Count - 1; j++)
                                    {
                                        i = i + 1;
                                        iLastID = Convert.ToInt64(dtIDs.Rows[j]["ID"].ToString());
                                        // The row at position BatchSize × (k − 1) gives the bound.
                                        // For BatchSize 50 and batch 2, that is the 50th ID in
                                        // descending order. A non-numeric BatchSize makes
                                        // Convert.ToInt64 throw, and the outer catch logs it
                                        // before the method returns null.
                                        if ((i == (Convert.ToInt64(batchNumber_Local) * (Convert.ToInt64(Restore.UIControls.Manager.SelectedBatch.Replace("Batch ", "")) - 1))))
                                        {
                                            i = 0;
                                            break;
                                        }
                                    }
                                }
                                dtIDs = null;
                            }

                            if ((Restore.UIControls.Manager.IsRestoreAll))
                            {
                                sQueryText = sQueryText + " AND " + SubQueryIn + ".[Restore] = -1" + sNewSQLDate;
                            }

                            // Rows with an ID below the boundary ID form batch k, given the same
                            // descending order.
                            if (iLastID > 0 && (!string.IsNullOrEmpty(batchNumber_Local)))
                            {
                                sQueryText = sQueryText + " AND (" + SubQueryIn + ".ID < " + iLastID.ToString() + ")";
                            }

                            // Descending ID order matches the scan, so the batch boundaries line
                            // up.
                            sQueryText = sQueryText + " ORDER BY " + SubQueryIn + ".ID DESC";
                        }
                    }
                    else
                    {
                        if ((Restore.UIControls.Manager.IsRestoreAll))
                        {
                            sQueryText = sQueryText + " AND " + SubQueryIn + ".[Restore] = 1";
                        }

                        if ((Restore.UIControls.Manager.IsRestoreAll))
                        {
                            sQueryText = sQueryText + sNewSQLDate + " ORDER BY " + SubQueryIn + ".ID DESC";
                        }
                        else
                        {
                            // An interactive result is sorted by original path.
                            sQueryText = sQueryText + " ORDER BY " + SubQueryIn + ".OrigName ";
                        }
                    }
                    try
                    {
                        Restore.UIControls.Manager.WriteLog("QUERY 8 - " + sQueryText);
                        var sqlConn = new SqlClient.SqlConnection(_ConnString);
                        var sqlComm = new SqlClient.SqlCommand(sQueryText, sqlConn);
                        // A timeout of 0 lets the final select run with no time limit.
                        sqlComm.CommandTimeout = 0;
                        sqlConn.Open();
                        // The reader owns the connection and closes it when the caller closes the
                        // reader.
                        rsData = sqlComm.ExecuteReader(CommandBehavior.CloseConnection);
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Error in QUERY 8 - " + ex.Message.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Restore.UIControls.Manager.WriteLog("Error in RestoreQuery_SQL() - " + ex.Message);
                }
            }

            // Null means the select was never built or failed to run. The reason is only in the
            // log.
            return rsData;
        }

        // moved from 002_CalbeZo/src/calbeZo.RestoreStartAndCatalog.cs:751-830
        protected string getRefPath() 
        {
            // Reads TempPath from the Preferences table over a short connection for the database
            // type in Manager.DBType. Any error gives a fixed fallback path. No row, or a DBType
            // other than 0 or 1, gives null.
            Restore.UIControls.Manager.WriteLog("CALLING getRefPath()...");

            string strRef = null;
            string sQuery = "";

            sQuery = "Select TempPath FROM Preferences";

            Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);

            try
            {
                if (Restore.UIControls.Manager.DBType == 0) 
                {
                    try  
                    { 
                        using (OleDbConnection oleCon = new OleDbConnection(_ConnString)) 
                        { 
                            OleDbCommand cmd = new OleDbCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            OleDbDataReader odr = cmd.ExecuteReader(); 
                        
                            // When Preferences has several rows, the value from the last row read
                            // is kept.
                            while (odr.Read()) 
                            { 
                                // GetString throws on a null TempPath, and the catch then returns
                                // the fallback path.
                                strRef = odr.GetString(0); 
                            }

                            odr.Close(); 
                            oleCon.Close(); 
                            odr = null; 
                            cmd = null; 
                        } 

                    }
                    catch (Exception ex)
                    {
                        strRef = @"C:\Temp\Evvanex";
                        Restore.UIControls.Manager.WriteLog("Error in getRefPath(mdb) - " + ex.Message.ToString());					
                    }
                }

                else if (Restore.UIControls.Manager.DBType == 1) 
                {    
                    try  
                    { 
                        using (SqlConnection oleCon = new SqlConnection(_ConnString)) 
                        { 
                            SqlCommand cmd = new SqlCommand(sQuery, oleCon);
                            cmd.CommandTimeout = 0;
                            oleCon.Open(); 
                            SqlDataReader odr = cmd.ExecuteReader(); 
                        
                            while (odr.Read()) 
                            { 
                                strRef = odr.GetString(0); 
                            }
                            
                            odr.Close(); 
                            oleCon.Close(); 
                            odr = null; 
                            cmd = null; 
                        } 
                    }
                    catch (Exception ex)
                    {
                        strRef = @"C:\Temp\Evvanex"; 
                        Restore.UIControls.Manager.WriteLog("Error in getRefPath(sql) - " + ex.Message.ToString());					
                    }
                }
            }

            catch (Exception ex)
            {
                strRef = @"C:\Temp\Evvanex";
                Restore.UIControls.Manager.WriteLog("Error in getRefPath() - " + ex.Message.ToString());					
            }
            
            return strRef;
        }

        // moved from 002_CalbeZo/src/calbeZo.MoveRestoredFiles.cs:496-504
        protected string getPatchRefPath()
        {
            // Computed once and then reused from _sPatchRefPath.
            if (_sPatchRefPath == null)
            {
                // getBRefPath can return null, and Path.Combine throws ArgumentNullException for a
                // null part. This method does not catch that exception, so the caller sees it.
                _sPatchRefPath = Path.Combine(getBRefPath(), "DrateRel");
            }
            return _sPatchRefPath;
        }

        // moved from 002_CalbeZo/src/calbeZo.RestoreStartAndCatalog.cs:518-586
        protected int getBackupSetID(String sSetName) {
         
            // Looks up the ID of the set named sSetName in SetNames. A result of 0 means no match,
            // a database type other than 0 or 1, or an error, which is logged.
            Restore.UIControls.Manager.WriteLog("CALLING getBackupSetID()...");
            int iID = 0;
            String sQuery = "";

            // Lets the UI process pending messages before the query blocks the thread.
            Application.DoEvents();
            // The name is passed as a parameter, so a quote in a set name needs no escaping.
            sQuery = "Select [ID] FROM SetNames WHERE Name=@Name";
        
            try{
                Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);
                
                if (Restore.UIControls.Manager.DBType == 0) {		       
                    try 
                    { 
                        using (OleDbConnection oleCon = new OleDbConnection(_ConnString)) 
                        { 
                            OleDbCommand cmd = new OleDbCommand(sQuery, oleCon); 
                            // A null name is sent as an empty string. OleDb matches parameters by
                            // position, not by name, which works here because there is only one.
                            cmd.Parameters.AddWithValue("@Name", sSetName ?? "");
                            
                            oleCon.Open(); 
                            OleDbDataReader odr = cmd.ExecuteReader(); 
                            
                            while (odr.Read()) 
                            { 
                                // GetInt32 requires the ID column to be a 32-bit integer. Any
                                // other type throws, and the error is logged. When several sets
                                // share the name, the last row read wins.
                                iID = odr.GetInt32(0); 
                            } 
                            
                            odr.Close(); oleCon.Close(); odr = null; cmd = null; 
                        } 
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Excp(getBackupSetID) - " + ex.Message.ToString());
                    }
		        }
                
                else if (Restore.UIControls.Manager.DBType == 1) {
                    try
                    {
                        using (SqlConnection oleCon = new SqlConnection(_ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, oleCon);
                            cmd.Parameters.AddWithValue("@Name", sSetName ?? "");
                            oleCon.Open();

                            SqlDataReader odr = cmd.ExecuteReader();
                            while (odr.Read())
                            {
                                iID = odr.GetInt32(0);
                            }
                            odr.Close(); oleCon.Close(); odr = null; cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog("Excp(getBackupSetID) - " + ex.Message.ToString());
                    }
		        }
	        }
	        catch(Exception ex)
	        {
                Restore.UIControls.Manager.WriteLog("Excp(getBackupSetID) - " + ex.Message.ToString());
	        }
	        return iID;
        }

        // moved from 002_CalbeZo/src/calbeZo.BackupSetNameWhileResume.cs:199-236
        protected void add_FileIndex()
        {
            // Adds the FileIndex column to Catalog when it is missing and sets it to 0 on the
            // existing rows. When the column already exists, nothing is changed.
            DataTable sDataTable = new DataTable();
            string Exists = "";
            try
            {
                // Only the column schema of this result is used. The DataTable still gets its
                // columns when the table is empty, so the check works on an empty catalog.
                string sQuery = "SELECT Top 1 * FROM [Catalog]";
                sDataTable = get_Data(sQuery);
                if (sDataTable != null)
                {
                    Exists = this.CheckColumnExists(sDataTable, "FileIndex");
                    // CheckColumnExists returns null when the column is missing. The column is
                    // added only in that case, so repeat calls do not alter the table.
                    if (Exists == null)
                    {
                        // Both type names are passed, "Number" and "Int", and AddFieldsWithDefault
                        // builds its ALTER TABLE text from them.
                        int opStatus = this.AddFieldsWithDefault("Catalog", "FileIndex", "Number", "Int");
                        try
                        {
                            // Existing rows are set to 0 so that update_FileIndex, which selects
                            // FileIndex 0 or null, picks them up. The value is sent as a quoted
                            // string, and the database converts it to the integer column.
                            opStatus = this.UpdateFieldsWithDefault("Catalog", "FileIndex", "0");
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
                        }
                        Manager.WriteLog("Column FileIndex added successfully to Catalog table.");
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
            }
        }

        // moved from 002_CalbeZo/src/calbeZo.BackupSetNameWhileResume.cs:116-198
        protected void update_FileIndex()
        {
            // Fills FileIndex row by row for catalog rows where it is 0 or null. It reads the full
            // original path, so long-path rows get the index of their real path, unlike
            // Update_FileIndex_BackEnd, which leaves rows with an LPathID out.
            DataTable sDataTable = new DataTable();
            string sQuery = "";
            string sFileName = "";

            // These values are reset for each row, so a row that fails part-way cannot reuse the
            // previous row's ID or position.
            int ID = 0;
            int nLastIndexOf = 0;
            try
            {
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    // The LongPaths256 join is a RIGHT JOIN, so catalog rows without a long-path
                    // row come back with nulls. Adding strings with + turns the whole result null,
                    // and IIf then falls back to Catalog.Filename.
                    sQuery = "SELECT C.[ID], IIf(IsNull(L.[SourceFolder] + '\\' + L.[SourceFile]), C.[Filename], L.[SourceFolder] + '\\' + L.[SourceFile]) AS [Filename] " +
                            "From SetNames INNER JOIN (LongPaths256 L RIGHT JOIN [Catalog] C ON L.LPathID = C.LPathID) ON SetNames.ID = C.SetNameID " +
                            "Where C.FileIndex = 0 OR C.FileIndex Is Null ";
                }
                else
                {
                    // On SQL Server the long path is used only when LPathID is positive and the
                    // long-path row matches on extension and set. Otherwise the catalog's own
                    // Filename is used.
                    sQuery = "Select Catalog.[ID], CASE WHEN Catalog.LPathID > 0 AND Catalog.Extension = L.Extension AND Catalog.SetNameID = L.SetNameID THEN (L.SourceFolder + '\\' + L.SourceFile) ELSE Catalog.Filename END AS [FileName] " +
                             "From SetNames INNER JOIN (LongPaths256 L RIGHT JOIN [Catalog] ON L.LPathID = Catalog.LPathID) ON SetNames.ID = Catalog.SetNameID " +
                             "Where Catalog.FileIndex = 0 OR Catalog.FileIndex Is Null ";
                }
                // get_Data returns null when the query produced no table. In that case nothing is
                // updated.
                sDataTable = get_Data(sQuery);
                if (sDataTable != null)
                {
                    if (sDataTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < sDataTable.Rows.Count; i++)
                        {
                            sFileName = "";
                            ID = 0;
                            nLastIndexOf = 0;
                            try
                            {
                                // The column is read as "FileName". DataRow lookup by name ignores
                                // case, so this matches the [Filename] alias from the Access query
                                // as well as [FileName] from the SQL Server one.
                                sFileName = Convert.ToString(sDataTable.Rows[i]["FileName"]);
                                if (!string.IsNullOrEmpty(sFileName))
                                {
                                    if (sFileName.Contains("\\"))
                                    {
                                        // FileIndex is the zero-based position of the last
                                        // backslash, which is where the folder part ends. For
                                        // example, "C:\Data\a.txt" gives 7.
                                        nLastIndexOf = sFileName.LastIndexOf("\\");
                                    }
                                    // A DBNull ID becomes 0, which makes the check below skip the
                                    // row.
                                    ID = Convert.ToInt32((sDataTable.Rows[i]["ID"] == DBNull.Value ? 0 : Convert.ToInt32(sDataTable.Rows[i]["ID"])));
                                    // A row is updated only when it has a positive ID and a
                                    // backslash after position 0. Other rows keep FileIndex 0 or
                                    // null, so the next run selects them again.
                                    if (ID > 0 && nLastIndexOf > 0)
                                    {
                                        // Each row is written by its own statement on a new
                                        // connection. A failure stops only that row, because the
                                        // surrounding catch logs it and the loop goes on.
                                        string uQuery = "UPDATE [CATALOG] SET FileIndex = " + nLastIndexOf + " WHERE [ID] = " + ID + "";
                                        set_Data(uQuery);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(add_FileIndex) - " + ex.Message.ToString());
            }
        }

        // moved from 002_CalbeZo/src/calbeZo.CatalogColumnsAndWindow.cs:46-124
        protected void Update_FileIndex_MDB()
        {
            try
            {
                // Computes FileIndex in memory for one batch of catalog rows and writes the
                // changed rows back through a command builder on the same adapter.
                Stopwatch st = new Stopwatch();
                DataSet ds = new DataSet();

                st.Start();
                // This works in batches of at most 200000 rows past lngFileIndexCatID, so each
                // call resumes where the last one stopped. CommandTimeout 0 below means the fill
                // is never cut off by a timeout.
                var sqlQry = "SELECT Top 200000 ID, Filename, FileIndex FROM [Catalog] WHERE [ID] > " + lngFileIndexCatID;
                Manager.WriteLog("Calling(Update_FileIndex_MDB) - " + sqlQry);

                // The connection is opened here and closed at the end of the try block. The
                // adapter uses it both for the fill and for sending the updates.
                var sqlConn = new OleDbConnection();
                sqlConn.ConnectionString = _ConnString;
                sqlConn.Open();

                var dAdapter = new OleDbDataAdapter(new OleDbCommand(sqlQry, sqlConn) { CommandTimeout = 0 });
                Manager.WriteLog("Phase - 1 => " + lngFileIndexCatID);
                try
                {
                    // "Catlog" is the name of the DataTable inside the DataSet, not the database
                    // table. Update further down must use the same name.
                    dAdapter.Fill(ds, "Catlog");
                }
                catch (Exception ex)
                {
                    // Rethrown so that a failed fill skips the rest of the method and is logged by
                    // the outer catch.
                    throw ex;
                }

                Manager.WriteLog("Phase - 2");
                string s_FilePath = "";
                int x_FileIndex = 0;
                // An empty batch goes to the else branch, which sets the resume point back to 0 so
                // the next call starts over from the lowest IDs.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    for (var n = 0; n < ds.Tables[0].Rows.Count; n++)
                    {
                        // "FileName" matches the Filename column because lookup by name ignores
                        // case.
                        s_FilePath = Convert.ToString(ds.Tables[0].Rows[n]["FileName"]);
                        if (!string.IsNullOrEmpty(s_FilePath) && s_FilePath.Contains("\\"))
                        {
                            // One row that fails to convert or assign is skipped without stopping
                            // the rest of the batch.
                            try
                            {
                                // Only the last row of the batch moves the resume point. Its ID is
                                // stored as a whole number.
                                if (n == (ds.Tables[0].Rows.Count - 1))
                                    lngFileIndexCatID = Convert.ToInt32(ds.Tables[0].Rows[n]["ID"]);
                                // This is 0-based, for example "C:\Data\report.txt" gives 7, the
                                // same value the back-end SQL stores. Rows with an empty name or
                                // no backslash keep their current FileIndex.
                                x_FileIndex = s_FilePath.LastIndexOf("\\");
                                // The index is stored as text. The DataRow converts it to the
                                // column's type on assignment, and if the conversion fails, the
                                // catch skips the row.
                                ds.Tables[0].Rows[n]["FileIndex"] = x_FileIndex.ToString();
                            }
                            catch { }
                        }
                    }
                    Manager.WriteLog("Phase - 3");
                    // The builder derives the UPDATE from the SELECT above, so ID has to stay in
                    // that column list as the key. The brackets let reserved column names appear
                    // in the generated statement.
                    var builder = new OleDbCommandBuilder(dAdapter);
                    // The prefix and suffix include spaces, which keep each quoted name apart from
                    // the surrounding SQL in the generated statement.
                    builder.QuotePrefix = " [";
                    builder.QuoteSuffix = "] ";
                    dAdapter.UpdateCommand = builder.GetUpdateCommand();
                    // Update sends an UPDATE only for the rows whose FileIndex was changed above.
                    // Unchanged rows produce no statement.
                    dAdapter.Update(ds, "Catlog");
                }
                else
                    lngFileIndexCatID = 0;
                st.Stop();
                // Elapsed time is logged in seconds with one decimal. For example, 2500 ms gives
                // "2.5 seconds".
                Manager.WriteLog("Phase - 4 => " + string.Format("{0:0.0} seconds", (st.ElapsedMilliseconds / 1000.0)));
                sqlConn.Close();
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(Update_FileIndex_MDB) - " + ex.Message.ToString());
            }
        }

        // moved from 002_CalbeZo/src/calbeZo.CatalogColumnsAndWindow.cs:25-45
        protected void Update_FileIndex_BackEnd()
        {
            string query = "";
            try
            {
                // Worked example for "C:\Data\report.txt": the reversed text up to its first
                // backslash, reversed back, is "report.txt". It is found at 1-based position 9,
                // and minus 2 gives 7, the 0-based position of the last backslash. This matches
                // LastIndexOf in Update_FileIndex_MDB. Rows with an LPathID keep their path in
                // LongPaths256, so they are left out. Only rows with no FileIndex yet (NULL or 0)
                // are touched, so a rerun does not recompute finished rows.
                query = "UPDATE [Catalog]  SET FileIndex = (CHARINDEX(REVERSE(SUBSTRING(REVERSE([Filename]),0,CHARINDEX('\\',REVERSE([Filename])))), [Filename]) - 2)  WHERE (LPathID IS NULL OR LPathID = 0) AND ([FileName] IS NOT NULL) AND (FileIndex IS NULL OR FileIndex = 0) ";
                // set_Data returns the number of rows changed, 1 when the provider gives no count,
                // or 0 on an error.
                var i = set_Data(query);
                Manager.WriteLog("Records affected - " + i);
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(Update_FileIndex_BackEnd) - " + ex.Message.ToString());
            }
            return;
        }

        // moved from 002_CalbeZo/src/calbeZo.CatalogColumnsAndWindow.cs:125-144
        protected void FileIndex_Reset()
        {
            string query = "";
            try
            {
                NGrestoreUI.AddStatus("Updating FileIndex...");
                // Lets the status text paint before the blocking update runs.
                Application.DoEvents();
                // A negative FileIndex is not a position in the name. Setting it back to 0 puts
                // those rows in the unset state that Update_FileIndex_BackEnd selects again.
                query = "UPDATE [Catalog] SET FileIndex = 0 WHERE FileIndex < 0";
                // The logged count comes from set_Data, where 0 can also mean that the update
                // failed.
                var i = set_Data(query);
                Manager.WriteLog("FIR - Records affected - " + i);
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(FileIndex_Reset) - " + ex.Message.ToString());
            }
            return;
        }

        // moved from 002_CalbeZo/src/calbeZo.LoadAndResume.cs:828-847
        /// <summary>
        /// Uses a 1024-character buffer, so longer values are cut short. The text is read up to the
        /// first null character.
        /// </summary>
        protected static string GetIniFileString(string iniFile, string category, string key, string defaultValue)
        {
            string sb;
            string sResult = null;

            try
            {
                // kernel32 is not there off Windows: the shared managed INI reader gives the value or the default
                sResult = new IniFile(iniFile).IniReadValue(category, key, defaultValue);
                // The reader's own result, either the value or defaultValue, is returned
                // unchanged.
                return sResult;
            }
            catch (Exception err)
            {
                // Any exception returns an empty string, not defaultValue.
                return "";
            }
        }

        // moved from 002_CalbeZo/src/calbeZo.LoadAndResume.cs:849-880
        /// <summary>
        /// Returns the path of Culture\&lt;lang&gt;.ini under ClientDB, or null when the file does
        /// not exist, or an empty string on error.
        /// </summary>
        public string GetLangFilePath(string lang)
        {
            string sLangFolderPath = null;

            try
            {
                RegistryKey BaseKey = Registry.LocalMachine;
                // On 32-bit systems the key used is REG_CLIENT_SETTINGS. This assignment replaces
                // REMOTE_BACKUP_SETTINGS for every later use as well.
                if (!Restore.UIControls.Manager.Is64Bit)
                    REMOTE_BACKUP_SETTINGS = REG_CLIENT_SETTINGS;

                // OpenSubKey returns null when the key is missing. GetValue on null then throws,
                // and the catch returns an empty string.
                BaseKey = Registry.LocalMachine.OpenSubKey(REMOTE_BACKUP_SETTINGS);
                // A missing ClientDB value makes ToString throw, with the same empty-string
                // result.
                String sSelectedPath = BaseKey.GetValue("ClientDB").ToString();
                String sCPath;
                
                // The path is built from ClientDB, then Culture, then lang with ".ini" added,
                // joined through AppendBS.
                sCPath = NGrestoreUI.AppendBS(sSelectedPath) + NGrestoreUI.AppendBS("Culture") + lang + ".ini";

                // Only an existing file is returned. Otherwise sLangFolderPath stays null.
                if (File.Exists(sCPath))
                    sLangFolderPath = sCPath;
            }
            catch (Exception err)
            {
                return "";
            }

            return sLangFolderPath;
        }        

        // moved from 002_CalbeZo/src/calbeZo.LoadAndResume.cs:784-802
        /// <summary>
        /// A non-empty string without a leading "/" gets one added in front. A string with a
        /// leading "/" loses its last two characters. An empty string is returned unchanged, and
        /// null throws.
        /// </summary>
        public string FirstSlash(string strA)
        {
            string strRetValue = null;
            if ((strA != ""))
            {
                // For example, "abc" gives "/abc" and "/abc" gives "/a". A string that is only "/"
                // makes Substring throw ArgumentOutOfRangeException.
                if (strA.StartsWith("/"))
                    strRetValue = strA.Substring(0, (strA.Length - 2));
                else
                    strRetValue = "/" + strA;
            }
            else
                strRetValue = strA;
            return strRetValue;
        }

        // moved from 002_CalbeZo/src/calbeZo.RestoreStartAndCatalog.cs:463-515
        protected void DeleteQuery(string sQuery)
        {
            try
            {
                Restore.UIControls.Manager.WriteLog("CALLING DeleteQuery()...");

                // The same DROP VIEW text is sent for both database types.
                sQuery = "DROP VIEW " + sQuery;
                Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery); 
                
                if (Restore.UIControls.Manager.DBType == 0) 
                {    
                    try  
                    { 
                        using (OleDbConnection oleCon = new OleDbConnection(_ConnString)) 
                        { 
                            OleDbCommand cmd = new OleDbCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            // The inner catches discard errors, such as a missing view, without
                            // logging them. A DBType other than 0 or 1 sends no statement at all.
                            cmd.ExecuteNonQuery(); 
                            oleCon.Close(); 
                            cmd = null; 
                        } 

                    }
                    catch (Exception ex)
                    {
                    }
                }
                else if (Restore.UIControls.Manager.DBType == 1) 
                {    
                    try 
                    { 
                        using (SqlConnection oleCon = new SqlConnection(_ConnString)) 
                        { 
                            SqlCommand cmd = new SqlCommand(sQuery, oleCon); 
                            oleCon.Open(); 
                            cmd.ExecuteNonQuery(); 
                            oleCon.Close(); 
                            cmd = null; 
                        } 
                    }
                    catch (Exception ex)
                    {
                    }
                }

            }

	        catch (Exception ex)
	        {
                Restore.UIControls.Manager.WriteLog("Error in DeleteQuery() - " + ex.Message.ToString());
	        }

        }

        // moved from 002_CalbeZo/src/calbeZo.RestoreStartAndCatalog.cs:589-667
        protected string getBRefPath() 
        {
            // Reads PatchRefPath from Preferences through the shared oleDB or sqlConn connection,
            // which this method never opens. An error gives a fixed fallback folder and closes the
            // shared connection. No row, or a DBType other than 0 or 1, gives null.
            Restore.UIControls.Manager.WriteLog("CALLING getBRefPath()...");

            string strRef = null;
            string sQuery = "";

            sQuery = "Select PatchRefPath FROM Preferences";
            Restore.UIControls.Manager.WriteLog("QUERY - " + sQuery);
        
            try
            {
		       if (Restore.UIControls.Manager.DBType == 0) 
		       {
		            OleDbCommand cmd = new OleDbCommand();

		      	    try
			        {
                        cmd.Connection = oleDB;
                        cmd.CommandText = sQuery;
                        // No Open call is made here, so a closed oleDB makes ExecuteReader throw,
                        // and the catch returns the fallback path.
                        OleDbDataReader odr = cmd.ExecuteReader();
                
                        // When there are several rows in Preferences, the value from the last row
                        // wins.
                        while (odr.Read()) 
		                {
                            strRef = odr.GetString(0);
		                }
		          
                        odr.Close();
			        }

                    catch (Exception ex)
                    {
                        strRef = @"C:\Temp\Evvanex\DrateRel";
                        cmd = null;
                        // Closing oleDB here affects every later user of the shared connection.
                        // RestoreQuery opens it again when it finds it closed.
                        oleDB.Close();

                        Restore.UIControls.Manager.WriteLog("Error in getBRefPath() - " + ex.Message.ToString());					
                    }
		
            	}
            	else if (Restore.UIControls.Manager.DBType == 1) 
            	{    
                    SqlCommand cmd = new SqlCommand();
                
                    try
                    {
                        // sqlConn must be assigned and open. Otherwise ExecuteReader throws. If
                        // sqlConn is null, the Close in the catch throws too, and the outer catch
                        // sets the fallback path, so the fallback path is returned in either case.
                        cmd.Connection = sqlConn;
                        cmd.CommandText = sQuery;
                        SqlDataReader odr = cmd.ExecuteReader();
            
                        while (odr.Read()) 
                        {
                            strRef = odr.GetString(0);
                        }
                        
                        odr.Close();
                    }
                    catch(Exception ex)
                    {
                        strRef = @"C:\Temp\Evvanex\DrateRel";

                        cmd = null;
                        sqlConn.Close();

                        Restore.UIControls.Manager.WriteLog("Error in getBRefPath() - " + ex.Message.ToString());					
                    }
    		    }
        	}

            catch (Exception ex)
            {
                Restore.UIControls.Manager.WriteLog("Error in getBRefPath() - " + ex.Message.ToString());
                strRef = @"C:\Temp\Evvanex\DrateRel";
            }

            return strRef;
        }

        // moved from 002_CalbeZo/src/calbeZo.BackupSetNameWhileResume.cs:237-269
        protected string CheckColumnExists(DataTable dTable, string colName)
        {
            // The method returns "Exists" when the column is present and null otherwise. Callers
            // test for null, not for the text.
            string colNames = null;
            int nRepeat = 0;
            try
            {
                if (dTable.Rows.Count >= 0)
                {
                    // Every column is checked. A match sets nRepeat, and a later column that does
                    // not match leaves it set.
                    foreach (DataColumn dc in dTable.Columns)
                    {
                        // The name comparison is ordinal and case-sensitive, so a column named
                        // "fileindex" does not count as a match.
                        if (dc.ColumnName == colName)
                        {
                            colNames = "Exists";
                            nRepeat = 1;
                        }
                    }
                }
                if (nRepeat == 0)
                {
                    colNames = null;
                }
            }
            catch (Exception)
            {
                // When the table cannot be read, the column is reported as missing.
                colNames = null;
            }
            return colNames;
        }

        // moved from 002_CalbeZo/src/calbeZo.BackupSetNameWhileResume.cs:270-333
        /// <summary>
        /// Both a type name for Access and one for SQL Server are passed in. The column is added
        /// without a default value, so UpdateFieldsWithDefault fills the existing rows afterward.
        /// </summary>
        protected int AddFieldsWithDefault(string TableName, string FieldName, string MDBType, string SQLType)
        {
            int rowsAffected = 0;
            string query = "";
            try
            {
                // The table name is bracketed and the field name is not. FieldName therefore has
                // to be a plain identifier without spaces.
                query = "ALTER TABLE [" + TableName + "] ADD " + FieldName + " " + SQLType;
                string MdbQuery = "ALTER TABLE [" + TableName + "] ADD " + FieldName + " " + MDBType;
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(query, connect);
                            connect.Open();
                            // For an ALTER TABLE, ExecuteNonQuery reports no row count and returns
                            // -1. A successful call therefore usually returns -1, while an error
                            // caught here leaves 0.
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(query, connect);
                            // A timeout of 0 lets the ALTER TABLE run with no time limit, even on
                            // a large table.
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(AddFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(AddFieldsWithDefault) - " + ex.Message.ToString());
                // When the outer catch runs, the result is 1 for any exception with a message and
                // 0 only for an empty message.
                if (ex.Message == "")
                    rowsAffected = 0;
                else
                    rowsAffected = 1;
            }
            return rowsAffected;
        }

        // moved from 002_CalbeZo/src/calbeZo.BackupSetNameWhileResume.cs:334-386
        protected int UpdateFieldsWithDefault(string TableName, string FieldName, string Value)
        {
            int rowsAffected = 0;
            string query = "";
            try
            {

                // Every row of the table is updated, because the statement has no WHERE clause.
                query = "UPDATE [" + TableName + "] SET [" + FieldName + "] = '" + Value + "'";

                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(query, connect);
                            connect.Open();
                            // The result is the number of rows set, which is 0 for an empty table
                            // as well as after an error.
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(UpdateFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(query, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            rowsAffected = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(UpdateFieldsWithDefault) - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception) { }
            // The result is 0 whenever a statement fails, because the inner catches log the error
            // and leave rowsAffected at 0.
            return rowsAffected;
        }

        // moved from 002_CalbeZo/src/calbeZo.BackupSetNameWhileResume.cs:387-455
        /// <summary>
        /// Every query is written to the log before it runs, which helps match a logged error to
        /// its statement.
        /// </summary>
        protected DataTable get_Data(string sQuery)
        {
            Manager.WriteLog("CALLING get_Data()...");
            DataSet sDataSet = new DataSet();
            DataTable sDataTable = new DataTable();
            try
            {
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(sQuery, connect);
                            connect.Open();
                            OleDbDataAdapter Adapter = new OleDbDataAdapter();
                            Adapter.SelectCommand = cmd;
                            // Fill adds one DataTable for each result set, and the first one is
                            // returned below.
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            Adapter = null;
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in get_Data() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            SqlDataAdapter Adapter = new SqlDataAdapter();
                            Adapter.SelectCommand = cmd;
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            Adapter = null;
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in get_Data() - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in get_Data() - " + ex.Message.ToString());
            }
            // Null means the query failed or DBType was neither Access nor SQL Server. An empty
            // table means the query ran and matched nothing.
            if (sDataSet != null && sDataSet.Tables.Count > 0)
            {
                return sDataSet.Tables[0];
            }
            else
                return null;
        }

        // moved from 002_CalbeZo/src/calbeZo.BackupSetNameWhileResume.cs:456-516
        /// <summary>
        /// Each write opens a new connection, so calling this in a loop costs one connection per
        /// row.
        /// </summary>
        protected int set_Data(string sQuery)
        {
            Manager.WriteLog("CALLING set_Data()...");
            int res = 0;
            try
            {
                Manager.WriteLog("QUERY - " + sQuery);
                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(sQuery, connect);
                            connect.Open();
                            res = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in set_Data() - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, connect);
                            // A timeout of 0 lets long updates run with no time limit.
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            res = cmd.ExecuteNonQuery();
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Error in set_Data() - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Error in set_Data() - " + ex.Message.ToString());
            }
            // ExecuteNonQuery returns -1 for statements that report no row count. That value is
            // mapped to 1, so 0 is left to mean no rows changed or an error.
            if (res == -1)
            {
                res = 1;
            }
            return res;
        }
    }
}
