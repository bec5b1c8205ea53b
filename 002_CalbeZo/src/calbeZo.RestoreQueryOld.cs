/*
 * Builds and runs the catalog search behind a restore file listing, against an Access database
 * reached through OLE DB (intDBType 0) or SQL Server (intDBType 1). A mask of "-1" skips all
 * building and reads only the rows already flagged for restore. Otherwise the method rebuilds a
 * chain of saved queries in the database. FullCatalogBySet joins catalog rows to their set name
 * and long path. qryGetLatest keeps the highest ID and newest DateStamp per original name, and
 * when only the latest versions are wanted, FullCatalogLatest or qryGetLatestBySet and
 * FullCatalogLatestBySet are built on top of these. Each saved object goes through DeleteQuery
 * before its CREATE, and later objects read earlier ones, so the order of steps matters; a final
 * SELECT over the chosen source adds the set, mask and status filters, and its reader on the
 * shared oleDB connection is returned.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using Microsoft.Win32;
using Dart.PowerTCP.Ftp;
using Microsoft.Experimental.IO;
using System.Globalization;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        /// <summary>
        /// Returns an open reader over the matching catalog rows, or null when the chosen branch
        /// throws. lngSetID 0 means all sets. bLatestOnly picks the grouped-by-name views. sMask is
        /// a ";"-separated list of name patterns, or "-1" for the restore selection. bAllDate turns
        /// off the date filter, and otherwise sDateSearch ("Before Date", "Between Dates", "On
        /// Date") picks how dtFrom and dtTo are used. sBackupLocation ("Local", "Cloud", "Server")
        /// limits rows by one flag character; bAllSets is not read in the shown body.
        /// </summary>
        private System.Data.OleDb.OleDbDataReader RestoreQuery_OLD(long lngSetID, Boolean bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, Boolean bAllSets, Boolean bAllDate, string sDateSearch, string sBackupLocation)
        {
            Restore.UIControls.Manager.WriteLog("CALLING RestoreQuery()...");

            // Position of the ';' that ends the set query text, used to cut the text before a
            // WHERE clause is added.
            int intEx;
            string sQuery = null;
            string sQueryExtension = null;

            // The four fragments below are each wrapped in parentheses once built, so the final
            // WHERE can join them with AND in any combination.
            string sSetQuery = null;
            string sExtensionQuery = null;
            string sDateQuery = null;
            string sMaskQuery = null;

            string sQry = null;
            string ssQry = null;

            string ssQueryType = null;

            OleDbCommand cmdQuery = new OleDbCommand();
            // Starts as " WHERE" and becomes " AND" after the first condition is added to
            // qryGetLatest, so the conditions can be added in any order without checking which one
            // came first.
            string strWhereOrAnd = " WHERE";
            // Stays null if any step in the chosen branch throws, and that null is what the caller
            // receives.
            OleDbDataReader Result = null;

            // Holds the trailing date and location conditions for the branch that does not group
            // by name; every piece starts with " AND", so it can only follow a condition that is
            // already present.
            string strSQLDateInfo = null;
            string strCombinQry = null;
            string strMid = null;

            // Create a CultureInfo object with the RegionInfo Object for US English.  
            // This is very important so that the dates the are collected are correct for US datetime queries.
            // Otherwise if the server is in canada etc, then it will return d-m-y dates which then couse syntax issues with US dates!
            CultureInfo cIF = new CultureInfo("en-US");

            // "-1" is a special mask: it skips all query building and reads the rows whose Restore
            // field is -1, the value Access uses for a true Yes/No field.
            if (sMask == "-1")
            {
                try
                {
                    cmdQuery.Connection = oleDB;
                    cmdQuery.CommandText = "SELECT * FROM FullCatalog WHERE Restore=-1";
                    Restore.UIControls.Manager.WriteLog("QUERY 1 - " + cmdQuery.CommandText);

                    // The shared connection may already be open from earlier use, and opening an
                    // open connection throws, so it is opened only when its state is not Open.
                    if (cmdQuery.Connection.State != ConnectionState.Open)
                        cmdQuery.Connection.Open();
                    Result = cmdQuery.ExecuteReader();
                }
                catch (System.Exception ex)
                {
                    // On failure the user is told and Result stays null; no exception reaches the
                    // caller.
                    System.Windows.Forms.MessageBox.Show("Error in Restore File Selection , Error:" + ex.Message + " in RestoreQuery(Mask:-1)");
                }
            }
            else
            {
                try
                {
                    // The two grouping queries are removed before the views they read from are
                    // rebuilt. Any exception here is ignored, so a missing object does not stop
                    // the build.
                    DeleteQuery("qryGetLatestBySet");
                    DeleteQuery("qryGetLatest");
                }

                catch (Exception ex)
                {
                }

                try
                {
                    cmdQuery.Connection = oleDB;
                    // ssQueryType names the saved object being built and, later, the source the
                    // final SELECT reads from.
                    ssQueryType = "FullCatalogBySet";
                    //Delete the previous query object.
                    DeleteQuery(ssQueryType);

                    //'Create queries to match what is in the index.
                    try
                    {
                        // Access form: IIF(IsNull(...)) gives OrigName as the long path when one
                        // exists, else the short Filename. Dates in this branch are written
                        // between # marks, as Access SQL expects.
                        if (intDBType == 0)
                        {
                            sQuery = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LongPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, LongPaths.LongPath, IIF(IsNull(LongPaths.[LongPath]),FullCatalog.[Filename],LongPaths.[LongPath]) AS OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation, FullCatalog.LPathID ";
                        }
                        else if (intDBType == 1)
                        {
                            // SQL Server form: IsNull(a,b) takes the place of IIF(IsNull()). The
                            // CAST gives nvarchar(max), so OrigName holds the whole path for mask
                            // matching and grouping by name.
                            sQuery = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LongPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, LongPaths.LongPath, CAST(IsNull(LongPaths.[LongPath],FullCatalog.[Filename])  AS nvarchar(max)) AS OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation, FullCatalog.LPathID ";
                        }
                        // The RIGHT JOIN keeps catalog rows that have no LongPaths entry, so their
                        // OrigName falls back to Filename. The INNER JOIN to SetNames drops rows
                        // whose SetNameID has no matching set.
                        sQuery = sQuery + "FROM SetNames INNER JOIN (LongPaths RIGHT JOIN [FullCatalog] ON LongPaths.PathID = FullCatalog.LongPathID) ON SetNames.ID = FullCatalog.SetNameID";

                        if (intDBType == 0)
                        {
                            // Through OLE DB, Access takes CREATE PROC ... AS SELECT as a saved
                            // query, which later SQL can name like a table, as a SQL Server view
                            // is named.
                            cmdQuery.CommandText = "CREATE PROC FullCatalogBySet AS " + sQuery;
                        }
                        else if (intDBType == 1)
                        {
                            cmdQuery.CommandText = "CREATE VIEW  FullCatalogBySet AS " + sQuery;

                        }
                        Restore.UIControls.Manager.WriteLog("QUERY 2 - " + cmdQuery.CommandText);

                        if (cmdQuery.Connection.State != ConnectionState.Open)
                            cmdQuery.Connection.Open();

                        // A failure here is only logged, so the build goes on with whatever
                        // FullCatalogBySet already exists.
                        cmdQuery.ExecuteNonQuery();

                    }
                    catch (System.Exception ex)
                    {
                        Restore.UIControls.Manager.WriteLog(ex.Message);
                    }

                    // CommandText still holds the CREATE statement from the step above, so this
                    // log line repeats it.
                    Restore.UIControls.Manager.WriteLog("QUERY 3 - " + cmdQuery.CommandText);

                    if (cmdQuery.Connection.State != ConnectionState.Open)
                        cmdQuery.Connection.Open();

                    // qryGetLatest groups FullCatalog by OrigName and keeps Max(ID), the newest
                    // catalog row for each name. The latest-only views join back on this ID. Its
                    // filters are added next, before the GROUP BY.
                    if (intDBType == 0)
                        ssQry = "CREATE PROC qryGetLatest AS SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID FROM FullCatalog ";
                    else if (intDBType == 1)
                        ssQry = "CREATE VIEW qryGetLatest AS SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID FROM FullCatalog ";

                    //'**Check Date Search For Get Latest Latest
                    if (!bAllDate)
                    {
                        // "Before Date" uses dtFrom as an upper bound: rows stamped at or before
                        // it.
                        if (sDateSearch == "Before Date")
                        {
                            if (intDBType == 0)
                                ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp <= #" + dtFrom.ToString(cIF) + "# ";
                            else if (intDBType == 1)
                                ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp <= '" + dtFrom.ToString(cIF) + "' ";
                            strWhereOrAnd = " AND";
                        }
                        else
                        {
                            // DateTime.ToString returns a string, so this lower bound is added for
                            // every search kind except "Before Date".
                            if (dtFrom.ToString() != null)
                            {
                                if (intDBType == 0)
                                    ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp >= #" + dtFrom.ToString(cIF) + "# ";
                                else if (intDBType == 1)
                                    ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp >= '" + dtFrom.ToString(cIF) + "' ";
                                strWhereOrAnd = " AND";
                            }

                            // "Between Dates" adds dtTo as an inclusive upper bound after the
                            // lower bound dtFrom.
                            if (sDateSearch == "Between Dates")
                            {
                                if (dtTo.ToString() != null)
                                {
                                    if (intDBType == 0)
                                        ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                    else if (intDBType == 1)
                                        ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                }
                            }
                            else if (sDateSearch == "On Date")
                            {
                                // "On Date" makes a one-day window. With dtFrom at midnight of the
                                // chosen day, dtTo becomes the next midnight, and rows from dtFrom
                                // up to and including dtTo are kept. dtTo is overwritten, so the
                                // caller's value is not used for this kind.
                                dtTo = dtFrom.AddDays(1);
                                if (intDBType == 0)
                                    ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                else if (intDBType == 1)
                                    ssQry = ssQry + strWhereOrAnd + " FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                strWhereOrAnd = " AND";
                            }
                        }
                    }
                    // BackupLocation is read as a string of flag characters, and each location
                    // tests one 1-based position for '1': Server is position 1, Local is 2, Cloud
                    // is 3. Mid (Access) and Substring (SQL Server) both count from 1.
                    if (sBackupLocation != null)
                    {
                        if (intDBType == 0)
                        {
                            if (sBackupLocation == "Local")
                                ssQry = ssQry + strWhereOrAnd + " Mid(FullCatalog.BackupLocation,2,1)='1' ";
                            else if (sBackupLocation == "Cloud")
                                ssQry = ssQry + strWhereOrAnd + " Mid(FullCatalog.BackupLocation,3,1)='1' ";
                            else if (sBackupLocation == "Server")
                                ssQry = ssQry + strWhereOrAnd + " Mid(FullCatalog.BackupLocation,1,1)='1' ";

                        }
                        else if (intDBType == 1)
                        {
                            if (sBackupLocation == "Local")
                                ssQry = ssQry + strWhereOrAnd + " Substring(FullCatalog.BackupLocation,2,1)='1' ";
                            else if (sBackupLocation == "Cloud")
                                ssQry = ssQry + strWhereOrAnd + " Substring(FullCatalog.BackupLocation,3,1)='1' ";
                            else if (sBackupLocation == "Server")
                                ssQry = ssQry + strWhereOrAnd + " Substring(FullCatalog.BackupLocation,1,1)='1' ";

                        }
                        // Set even when sBackupLocation matches none of the three names and no
                        // condition was added.
                        strWhereOrAnd = " AND";
                    }



                    // Grouping by name gives one row per distinct OrigName, carrying its newest
                    // stamp and highest ID.
                    ssQry += " GROUP BY FullCatalog.OrigName";
                    cmdQuery.CommandText = ssQry;
                    Restore.UIControls.Manager.WriteLog("QUERY 4 - " + cmdQuery.CommandText);

                    if (cmdQuery.Connection.State != ConnectionState.Open)
                        cmdQuery.Connection.Open();

                    // Unlike the FullCatalogBySet step, a failure here goes to the outer catch,
                    // which ends the method with a null result.
                    cmdQuery.ExecuteNonQuery();

                    //'Build query for listings

                    if (bLatestOnly == true)
                    {
                        // Latest versions across all sets: FullCatalogLatest joins FullCatalog to
                        // qryGetLatest on ID, so only the row with the highest ID per name
                        // survives.
                        if (lngSetID == 0)
                        {
                            ssQueryType = "FullCatalogLatest";
                            DeleteQuery(ssQueryType);

                            if (intDBType == 0)
                            {
                                // Access takes First() for non-grouped columns. Each name already
                                // has one row after the join, so First picks that row's values.
                                sQuery = "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                sQuery = sQuery + "First(FullCatalog.ID) AS ID, First(FullCatalog.SetNameID) AS SetNameID, First(FullCatalog.Extension) AS Extension, ";
                                sQuery = sQuery + "First(FullCatalog.File) AS File, First(FullCatalog.Restore) AS Restore, First(FullCatalog.OrigSize) AS OrigSize, First(FullCatalog.Status) AS Status, ";
                                sQuery = sQuery + "First(FullCatalog.PrepSize) AS PrepSize, First(FullCatalog.Attributes) AS Attributes, First(FullCatalog.Filename) AS Filename, ";
                                sQuery = sQuery + "First(FullCatalog.StoreMethod) AS StoreMethod, First(FullCatalog.StoreName) AS StoreName, ";
                                sQuery = sQuery + "First(FullCatalog.LongPathID) AS LongPathID, First(FullCatalog.SetName) AS SetName, First(FullCatalog.SubFolder) AS SubFolder, First(FullCatalog.FullPFolder) AS FullPFolder, ";
                                sQuery = sQuery + "First(FullCatalog.Plugin) AS Plugin, First(FullCatalog.PatchName) AS PatchName, First(FullCatalog.DependentFolder) as DependentFolder, First(FullCatalog.Patch) AS Patch, First(FullCatalog.EncryptMethod) AS EncryptMethod ";
                                // Status = 2 is the only status these listings keep; the date and
                                // location conditions below are added with AND after it.
                                sQuery = sQuery + "FROM FullCatalog INNER JOIN qryGetLatest ON ";
                                sQuery = sQuery + "qryGetLatest.ID = FullCatalog.ID WHERE FullCatalog.Status = 2 ";
                            }
                            else if (intDBType == 1)
                            {
                                // SQL Server has no First(), so Min() is used. With one row per
                                // name after the join, Min returns that row's values.
                                sQuery = "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                sQuery = sQuery + "Min(FullCatalog.ID) AS ID, Min(FullCatalog.SetNameID) AS SetNameID, Min(FullCatalog.Extension) AS Extension, ";
                                // Restore is not put in an aggregate here, so it must also appear
                                // in the GROUP BY below.
                                sQuery = sQuery + "Min(FullCatalog.[File]) AS [File], FullCatalog.[Restore] AS [Restore], Min(FullCatalog.OrigSize) AS OrigSize, Min(FullCatalog.Status) AS Status, ";
                                sQuery = sQuery + "Min(FullCatalog.PrepSize) AS PrepSize, Min(FullCatalog.Attributes) AS Attributes, Min(FullCatalog.Filename) AS Filename, ";
                                sQuery = sQuery + "Min(FullCatalog.StoreMethod) AS StoreMethod, Min(FullCatalog.StoreName) AS StoreName, ";
                                sQuery = sQuery + "Min(FullCatalog.LongPathID) AS LongPathID, Min(FullCatalog.SetName) AS SetName, Min(FullCatalog.SubFolder) AS SubFolder, Min(FullCatalog.FullPFolder) AS FullPFolder, ";
                                sQuery = sQuery + "Min(FullCatalog.Plugin) AS Plugin, Min(FullCatalog.PatchName) AS PatchName, Min(FullCatalog.DependentFolder) as DependentFolder, Min(FullCatalog.Patch) AS Patch, Min(FullCatalog.EncryptMethod) AS EncryptMethod ";
                                sQuery = sQuery + "FROM FullCatalog INNER JOIN qryGetLatest ON ";
                                sQuery = sQuery + "qryGetLatest.ID = FullCatalog.ID WHERE FullCatalog.Status = 2 ";
                            }

                            //'** Check Date for Latest Query
                            if (!bAllDate)
                            {
                                // Same date rules as for qryGetLatest, added with a leading "AND"
                                // because the WHERE already holds the Status test.
                                if (sDateSearch == "Before Date")
                                {
                                    if (intDBType == 0)
                                        sQuery = sQuery + "AND FullCatalog.DateStamp <= #" + dtFrom.ToString(cIF) + "# ";
                                    else if (intDBType == 1)
                                        sQuery = sQuery + "AND FullCatalog.DateStamp <= '" + dtFrom.ToString(cIF) + "' ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        if (intDBType == 0)
                                            sQuery = sQuery + "AND FullCatalog.DateStamp >= #" + dtFrom.ToString(cIF) + "# ";
                                        else if (intDBType == 1)
                                            sQuery = sQuery + "AND FullCatalog.DateStamp >= '" + dtFrom.ToString(cIF) + "' ";
                                    }

                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {
                                            if (intDBType == 0)
                                                sQuery = sQuery + "AND FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                            else if (intDBType == 1)
                                                sQuery = sQuery + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        // Overwrites dtTo with the day after dtFrom, as in the
                                        // qryGetLatest step.
                                        dtTo = dtFrom.AddDays(1);
                                        if (intDBType == 0)
                                            sQuery = sQuery + "AND FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                        else if (intDBType == 1)
                                            sQuery = sQuery + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                    }
                                }
                                // The location test sits inside the date branch here; the else
                                // branch below repeats it, so the location filter applies with or
                                // without a date filter.
                                if (sBackupLocation != null)
                                {
                                    if (intDBType == 0)
                                    {
                                        if (sBackupLocation == "Local")
                                            sQuery = sQuery + "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                        else if (sBackupLocation == "Cloud")
                                            sQuery = sQuery + "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                        else if (sBackupLocation == "Server")
                                            sQuery = sQuery + "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";

                                    }
                                    else if (intDBType == 1)
                                    {
                                        if (sBackupLocation == "Local")
                                            sQuery = sQuery + "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                        else if (sBackupLocation == "Cloud")
                                            sQuery = sQuery + "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                        else if (sBackupLocation == "Server")
                                            sQuery = sQuery + "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";

                                    }
                                }
                            }
                            else
                            {
                                //'** ALL DATE
                                if (sBackupLocation != null)
                                {
                                    // With all dates, only the location condition is added to the
                                    // Status test.
                                    if (intDBType == 0)
                                    {
                                        if (sBackupLocation == "Local")
                                            sQuery = sQuery + "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                        else if (sBackupLocation == "Cloud")
                                            sQuery = sQuery + "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                        else if (sBackupLocation == "Server")
                                            sQuery = sQuery + "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";

                                    }
                                    else if (intDBType == 1)
                                    {
                                        if (sBackupLocation == "Local")
                                            sQuery = sQuery + "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                        else if (sBackupLocation == "Cloud")
                                            sQuery = sQuery + "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                        else if (sBackupLocation == "Server")
                                            sQuery = sQuery + "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";

                                    }
                                }
                            }

                            // Access keeps the ORDER BY in the saved query, newest first. SQL
                            // Server does not allow ORDER BY in a view without TOP, so that form
                            // only groups, adding Restore to match the select list.
                            if (intDBType == 0)
                                sQuery = sQuery + "GROUP BY FullCatalog.OrigName ORDER BY First(FullCatalog.DateStamp) DESC, First(FullCatalog.ID) DESC;";
                            else if (intDBType == 1)
                                sQuery = sQuery + "GROUP BY FullCatalog.OrigName, FullCatalog.[Restore]";

                            // DeleteQuery ran on this name above, so the CREATE does not meet an
                            // object of the same name left from an earlier call.
                            if (intDBType == 0)
                            {
                                cmdQuery.CommandText = "CREATE PROC " + ssQueryType + " AS " + sQuery;
                            }
                            else if (intDBType == 1)
                            {
                                cmdQuery.CommandText = "CREATE VIEW " + ssQueryType + " AS " + sQuery;
                            }
                            Restore.UIControls.Manager.WriteLog("QUERY 5 - " + cmdQuery.CommandText);

                            if (cmdQuery.Connection.State != ConnectionState.Open)
                                cmdQuery.Connection.Open();

                            cmdQuery.ExecuteNonQuery();

                        }
                        else
                        {
                            // Latest versions for one set: FullCatalogBySet is built again, this
                            // time with the set or extension filter inside it. It replaces the
                            // unfiltered object built at the top of the method.
                            ssQueryType = "FullCatalogBySet";
                            DeleteQuery(ssQueryType);
                            if (intDBType == 0)
                            {
                                // This select list leaves out BackupLocation and LPathID. The
                                // location tests below still name FullCatalog.BackupLocation,
                                // which is in scope through the FROM clause.
                                sQuery = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LongPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, LongPaths.LongPath, IIF(IsNull([LongPaths.LongPath]),[FullCatalog.Filename],[LongPaths.LongPath]) AS OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder ";
                            }
                            else if (intDBType == 1)
                            {
                                sQuery = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LongPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, LongPaths.LongPath, CAST(IsNull(LongPaths.[LongPath],FullCatalog.[Filename])  AS nvarchar(max)) AS OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder ";
                            }
                            // The text ends with ';' so the IndexOf below can find the end of the
                            // FROM clause and cut there.
                            sQuery = sQuery + "FROM SetNames INNER JOIN (LongPaths RIGHT JOIN [FullCatalog] ON LongPaths.PathID = FullCatalog.LongPathID) ON SetNames.ID = FullCatalog.SetNameID;";


                            // In the text above the first ';' is the last character, so the
                            // Substring calls below keep everything but the ';'. A result of 0 is
                            // treated as "cut nothing" and the full length is used.
                            intEx = sQuery.IndexOf(';');
                            if (intEx == 0)
                            {
                                intEx = sQuery.Length;
                            }

                            // When sQueryExtension holds a condition it replaces the set test;
                            // otherwise rows are limited to the set lngSetID.
                            if (sQueryExtension != null)
                            {
                                sQuery = sQuery.Substring(0, intEx) + " WHERE FullCatalog.Extension " + sQueryExtension;
                            }
                            else
                            {
                                // For example, lngSetID 7 gives "...SetNameID WHERE
                                // FullCatalog.SetNameID = 7", and date and location tests follow
                                // with " AND".
                                sQuery = sQuery.Substring(0, intEx) + " WHERE FullCatalog.SetNameID = " + lngSetID;
                            }

                            // The same date rules again, here with a leading space, since the text
                            // before them ends with the set ID and has no trailing blank.
                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    if (intDBType == 0)
                                        sQuery = sQuery + " AND FullCatalog.DateStamp <= #" + dtFrom.ToString(cIF) + "# ";
                                    else if (intDBType == 1)
                                        sQuery = sQuery + " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(cIF) + "' ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {

                                        if (intDBType == 0)
                                            sQuery = sQuery + " AND FullCatalog.DateStamp >= #" + dtFrom.ToString(cIF) + "# ";
                                        else if (intDBType == 1)
                                            sQuery = sQuery + " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(cIF) + "' ";
                                    }

                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {

                                            if (intDBType == 0)
                                                sQuery = sQuery + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                            else if (intDBType == 1)
                                                sQuery = sQuery + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        dtTo = dtFrom.AddDays(1);
                                        if (intDBType == 0)
                                            sQuery = sQuery + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                        else if (intDBType == 1)
                                            sQuery = sQuery + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                    }
                                }
                            }
                            // These clauses start with " AND", as the text before them may end in the set ID.
                            if (sBackupLocation != null)
                            {
                                if (intDBType == 0)
                                {
                                    if (sBackupLocation == "Local")
                                        sQuery = sQuery + " AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                    else if (sBackupLocation == "Cloud")
                                        sQuery = sQuery + " AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                    else if (sBackupLocation == "Server")
                                        sQuery = sQuery + " AND Mid(FullCatalog.BackupLocation,1,1)='1' ";

                                }
                                else if (intDBType == 1)
                                {
                                    if (sBackupLocation == "Local")
                                        sQuery = sQuery + " AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                    else if (sBackupLocation == "Cloud")
                                        sQuery = sQuery + " AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                    else if (sBackupLocation == "Server")
                                        sQuery = sQuery + " AND Substring(FullCatalog.BackupLocation,1,1)='1' ";

                                }
                            }

                            // The set-filtered view replaces the unfiltered FullCatalogBySet made
                            // at the top, and both the grouping query and FullCatalogLatestBySet
                            // below read it.
                            if (intDBType == 0)
                            {
                                cmdQuery.CommandText = "CREATE PROC " + ssQueryType + " AS " + sQuery;
                            }
                            else if (intDBType == 1)
                            {
                                cmdQuery.CommandText = "CREATE VIEW " + ssQueryType + " AS " + sQuery;
                            }
                            Restore.UIControls.Manager.WriteLog("QUERY 6 - " + cmdQuery.CommandText);

                            if (cmdQuery.Connection.State != ConnectionState.Open)
                                cmdQuery.Connection.Open();

                            cmdQuery.ExecuteNonQuery();

                            // qryGetLatestBySet takes the highest ID per OrigName inside the
                            // set-filtered rows only, so a newer version in another set does not
                            // hide this set's copy.
                            if (intDBType == 0)
                                cmdQuery.CommandText = "CREATE PROC qryGetLatestBySet AS SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, Max(FullCatalogBySet.ID) AS ID FROM FullCatalogBySet GROUP BY FullCatalogBySet.OrigName";
                            else if (intDBType == 1)
                                cmdQuery.CommandText = "CREATE VIEW qryGetLatestBySet AS SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, Max(FullCatalogBySet.ID) AS ID FROM FullCatalogBySet GROUP BY FullCatalogBySet.OrigName";
                            // The connection is still open from the CREATE VIEW just before, so it
                            // is not checked again.
                            cmdQuery.ExecuteNonQuery();

                            ssQueryType = "FullCatalogLatestBySet";


                            // Same shape as FullCatalogLatest, but reading the set-filtered view
                            // joined to qryGetLatestBySet: one row per name, Status = 2.
                            if (intDBType == 0)
                            {
                                sQuery = "SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, ";
                                sQuery = sQuery + "First(FullCatalogBySet.ID) AS ID, First(FullCatalogBySet.SetNameID) AS SetNameID, ";
                                sQuery = sQuery + "First(FullCatalogBySet.Extension) AS Extension, First(FullCatalogBySet.OrigSize) AS OrigSize, First(FullCatalogBySet.File) AS File, ";
                                sQuery = sQuery + "First(FullCatalogBySet.PrepSize) AS PrepSize, First(FullCatalogBySet.Restore) AS Restore, First(FullCatalogBySet.Status) AS Status, ";
                                sQuery = sQuery + "First(FullCatalogBySet.Attributes) AS Attributes, First(FullCatalogBySet.Filename) AS Filename, ";
                                sQuery = sQuery + "First(FullCatalogBySet.StoreMethod) AS StoreMethod, First(FullCatalogBySet.StoreName) AS StoreName, ";
                                sQuery = sQuery + "First(FullCatalogBySet.LongPathID) AS LongPathID, First(FullCatalogBySet.SetName) AS SetName, First(FullCatalogBySet.FullPFolder) AS FullPFolder, ";
                                sQuery = sQuery + "First(FullCatalogBySet.Plugin) AS Plugin, First(FullCatalogBySet.PatchName) AS PatchName, First(FullCatalogBySet.DependentFolder) as DependentFolder, First(FullCatalogBySet.Patch) AS Patch, First(FullCatalogBySet.SubFolder) AS SubFolder, First(FullCatalogBySet.EncryptMethod) AS EncryptMethod ";
                                sQuery = sQuery + "From FullCatalogBySet INNER JOIN qryGetLatestBySet ON FullCatalogBySet.ID = qryGetLatestBySet.ID WHERE FullCatalogBySet.Status = 2 ";
                            }
                            else if (intDBType == 1)
                            {
                                sQuery = "SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, ";
                                sQuery = sQuery + "Min(FullCatalogBySet.ID) AS ID, Min(FullCatalogBySet.SetNameID) AS SetNameID, ";
                                sQuery = sQuery + "Min(FullCatalogBySet.Extension) AS Extension, Min(FullCatalogBySet.OrigSize) AS OrigSize, Min(FullCatalogBySet.[File]) AS [File], ";

                                // As in FullCatalogLatest, Restore is left out of the aggregates
                                // and is grouped on below.
                                sQuery = sQuery + "Min(FullCatalogBySet.PrepSize) AS PrepSize, FullCatalogBySet.[Restore] AS [Restore], Min(FullCatalogBySet.Status) AS Status, ";
                                sQuery = sQuery + "Min(FullCatalogBySet.Attributes) AS Attributes, Min(FullCatalogBySet.Filename) AS Filename, ";
                                sQuery = sQuery + "Min(FullCatalogBySet.StoreMethod) AS StoreMethod, Min(FullCatalogBySet.StoreName) AS StoreName, ";
                                sQuery = sQuery + "Min(FullCatalogBySet.LongPathID) AS LongPathID, Min(FullCatalogBySet.SetName) AS SetName, Min(FullCatalogBySet.FullPFolder) AS FullPFolder, ";
                                sQuery = sQuery + "Min(FullCatalogBySet.Plugin) AS Plugin, Min(FullCatalogBySet.PatchName) AS PatchName, Min(FullCatalogBySet.DependentFolder) as DependentFolder, Min(FullCatalogBySet.Patch) AS Patch, Min(FullCatalogBySet.SubFolder) AS SubFolder, Min(FullCatalogBySet.EncryptMethod) AS EncryptMethod ";
                                sQuery = sQuery + "From FullCatalogBySet INNER JOIN qryGetLatestBySet ON FullCatalogBySet.ID = qryGetLatestBySet.ID WHERE FullCatalogBySet.Status = 2 ";
                            }

                            // Access sorts by stamp only, newest first. SQL Server groups by name
                            // and Restore, with no ORDER BY.
                            if (intDBType == 0)
                                sQuery = sQuery + "GROUP BY FullCatalogBySet.OrigName ORDER BY First(FullCatalogBySet.DateStamp) DESC;";
                            else if (intDBType == 1)
                                sQuery = sQuery + "GROUP BY FullCatalogBySet.OrigName, FullCatalogBySet.[Restore]";

                            // This name was not removed at the start of the method, so it is
                            // removed here before its CREATE.
                            DeleteQuery(ssQueryType);//'Get rid of previous Query
                                                     //'Create Query

                            if (intDBType == 0)
                            {
                                cmdQuery.CommandText = "CREATE PROC " + ssQueryType + " AS " + sQuery;
                            }
                            else if (intDBType == 1)
                            {
                                cmdQuery.CommandText = "CREATE VIEW " + ssQueryType + " AS " + sQuery;
                            }
                            Restore.UIControls.Manager.WriteLog("QUERY 7 - " + cmdQuery.CommandText);

                            if (cmdQuery.Connection.State != ConnectionState.Open)
                                cmdQuery.Connection.Open();

                            cmdQuery.ExecuteNonQuery();
                            // The final SELECT reads the set's latest view; it repeats the set
                            // test, which this view already applies.
                            ssQueryType = "FullCatalogLatestBySet";
                        }
                    }
                    //'Don't get latest only
                    else
                    {
                        // Without latest-only, the final SELECT reads the FullCatalog table
                        // directly, and date and location conditions go into strSQLDateInfo
                        // instead of a saved object.
                        ssQueryType = "FullCatalog";

                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                // Each date branch writes strSQLDateInfo with a leading " AND",
                                // since it is appended after the Status test in the final WHERE.
                                if (intDBType == 0)
                                    strSQLDateInfo = " AND FullCatalog.DateStamp <= #" + dtFrom.ToString(cIF) + "# ";
                                else if (intDBType == 1)
                                    strSQLDateInfo = " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(cIF) + "' ";
                            }
                            else
                            {
                                // This assignment replaces strSQLDateInfo rather than appending,
                                // which is safe because "Before Date" is handled on the other
                                // branch.
                                if (dtFrom.ToString() != null)
                                {
                                    if (intDBType == 0)
                                        strSQLDateInfo = " AND FullCatalog.DateStamp >= #" + dtFrom.ToString(cIF) + "# ";
                                    else if (intDBType == 1)
                                        strSQLDateInfo = " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(cIF) + "' ";
                                }

                                // The upper bounds are appended to the lower bound, so "Between
                                // Dates" gives two conditions.
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        if (intDBType == 0)
                                            strSQLDateInfo = strSQLDateInfo + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                        else if (intDBType == 1)
                                            strSQLDateInfo = strSQLDateInfo + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    // One-day window as above: dtFrom up to and including the next
                                    // midnight.
                                    dtTo = dtFrom.AddDays(1);
                                    if (intDBType == 0)
                                        strSQLDateInfo = strSQLDateInfo + " AND FullCatalog.DateStamp <= #" + dtTo.ToString(cIF) + "# ";
                                    else if (intDBType == 1)
                                        strSQLDateInfo = strSQLDateInfo + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(cIF) + "' ";
                                }
                            }
                        }

                        // Location tests are appended to whatever date text exists, or start it
                        // when all dates are chosen, from a null string.
                        if (sBackupLocation != null)
                        {
                            if (intDBType == 0)
                            {
                                if (sBackupLocation == "Local")
                                    strSQLDateInfo += " And Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                else if (sBackupLocation == "Cloud")
                                    strSQLDateInfo += " And Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                else if (sBackupLocation == "Server")
                                    strSQLDateInfo += " And Mid(FullCatalog.BackupLocation,1,1)='1' ";

                            }
                            else if (intDBType == 1)
                            {
                                if (sBackupLocation == "Local")
                                    strSQLDateInfo += " And Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                else if (sBackupLocation == "Cloud")
                                    strSQLDateInfo += " And Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                else if (sBackupLocation == "Server")
                                    strSQLDateInfo += " And Substring(FullCatalog.BackupLocation,1,1)='1' ";

                            }
                            strWhereOrAnd = " AND";
                        }
                    }

                    // Set test against the chosen source, e.g. "(FullCatalogLatestBySet.SetNameID
                    // = 7)". lngSetID 0 leaves it out, meaning all sets.
                    if (lngSetID != 0)
                    {
                        sSetQuery = "(" + ssQueryType + ".SetNameID = " + lngSetID + ")";
                    }
                    else
                    {
                        sSetQuery = null;
                    }

                    // Used only when sQueryExtension holds a condition; it then becomes
                    // "(source.Extension <condition>)".
                    if (sQueryExtension != null)
                    {
                        sExtensionQuery = "(" + ssQueryType + ".Extension " + sQueryExtension + ")";
                    }

                    //'This is the new masking query
                    string[] ssDelimStr = { ";" };
                    // Each ';'-separated part of the mask becomes one name test; empty parts from
                    // ";;" or a trailing ';' are kept here and skipped below.
                    string[] ssMask = sMask.Split(ssDelimStr, StringSplitOptions.None);

                    int intCounter;
                    for (intCounter = 0; intCounter <= ssMask.Length - 1; intCounter += 1)
                    {
                        strMid = (ssMask[intCounter]);
                        // Single quotes are doubled so a name such as it's stays inside the SQL
                        // string literal as it''s.
                        strMid = strMid.Replace("'", "''");

                        // Parts that match everything ("", "*.*", "*") add no condition.
                        if (strMid != "" && strMid != "*.*" && strMid != "*")
                        {
                            if (strMid.IndexOf('*') >= 0)
                            {
                                // Every '*' is removed and the rest is matched anywhere in the
                                // name. "*.doc" gives "(source.OrigName Like '%.doc%')", so
                                // "a.docx" also matches. Other pattern characters are passed
                                // through as typed.
                                sQry = strMid.Replace("*", "");
                                if (sMaskQuery != null)
                                {
                                    // Parts are joined with OR, so a row matching any one part is
                                    // kept.
                                    sMaskQuery = sMaskQuery + " " + "OR" + " ";
                                }
                                sMaskQuery = sMaskQuery + "(" + ssQueryType + ".OrigName Like '%" + sQry + "%')";
                            }
                            else
                            {
                                if (sMaskQuery != null)
                                {
                                    sMaskQuery = sMaskQuery + " " + "OR" + " ";
                                }
                                // A part with no '*' is also matched anywhere in the name:
                                // "report" finds "C:\old\report1.txt".
                                sMaskQuery = sMaskQuery + "(" + ssQueryType + ".OrigName Like '%" + strMid + "%')";
                            }
                        }
                    }

                    // Wrapping the OR list in parentheses keeps it from binding with the ANDs
                    // added around it.
                    if (sMaskQuery != null)
                    {
                        sMaskQuery = "(" + sMaskQuery + ")";
                    }

                    // Only rows with Status = 2 are listed in every branch that reaches this
                    // point.
                    sDateQuery = "(" + ssQueryType + ".Status = 2) ";

                    // All sets: the WHERE holds the Status test, with the mask group first when
                    // the mask is not a match-all value.
                    if (lngSetID == 0)
                    {
                        sQuery = "SELECT " + ssQueryType + ".* from " + ssQueryType;

                        // This tests the whole mask string, not its parts; a mask such as "*;*"
                        // therefore takes the else branch.
                        if (sMask == "" || sMask == "*.*" || sMask == "*")
                        {

                            sQuery = sQuery + " WHERE " + sDateQuery;


                        }
                        else
                        {


                            // For example, with mask "*.txt": "SELECT FullCatalog.* from
                            // FullCatalog WHERE (((FullCatalog.OrigName Like '%.txt%')) AND
                            // (FullCatalog.Status = 2) )", and any date text follows.
                            sQuery = sQuery + " WHERE (" + sMaskQuery + " AND " + sDateQuery + ")";
                        }

                        // strSQLDateInfo starts with " AND", so it follows the Status test
                        // directly; it is only set when bLatestOnly is false.
                        if (strSQLDateInfo != null)
                        {
                            sQuery = sQuery + strSQLDateInfo;
                        }

                    }
                    else
                    {
                        // One set: every condition sits inside one outer pair of parentheses,
                        // closed after the date text below.
                        sQuery = "SELECT " + ssQueryType + ".* from " + ssQueryType + " WHERE (";
                        if (sSetQuery != null)
                        {
                            sQuery = sQuery + sSetQuery;

                        }

                        if ((sQueryExtension != null))
                        {
                            sQuery = sQuery + " AND " + sExtensionQuery;
                        }
                        if ((sMaskQuery != null))
                        {
                            sQuery = sQuery + " AND " + sMaskQuery;
                        }
                        // The Status test is always present, so the optional parts can each add "
                        // AND" in front of themselves.
                        sQuery = sQuery + " AND " + sDateQuery;

                        if (strSQLDateInfo != null)
                        {
                            sQuery = sQuery + strSQLDateInfo;
                        }
                        // Example with lngSetID 5 and mask "*.txt": "SELECT FullCatalog.* from
                        // FullCatalog WHERE ((FullCatalog.SetNameID = 5) AND
                        // ((FullCatalog.OrigName Like '%.txt%')) AND (FullCatalog.Status = 2) ) ".
                        sQuery = sQuery + ") ";
                    }

                    cmdQuery.CommandText = sQuery;
                    Restore.UIControls.Manager.WriteLog("QUERY 8 - " + cmdQuery.CommandText);

                    if (cmdQuery.Connection.State != ConnectionState.Open)
                        cmdQuery.Connection.Open();

                    // The reader is returned open on the shared connection; the caller reads and
                    // closes it. Any exception in this branch is swallowed by the catch below,
                    // leaving Result null.
                    Result = cmdQuery.ExecuteReader();
                }
                catch (System.Exception ex)
                {

                }

            }

            // Null means the "-1" or the build branch failed; the caller sees no other sign of the
            // error.
            return Result;
        }
    }
}
