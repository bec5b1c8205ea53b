/*
 * Builds and runs the SQL Server query that picks catalog files for a restore, and returns an open
 * SqlDataReader over them. A mask of "-1" reads the rows already marked for restore. Any other
 * mask drops and recreates a chain of views: FullCatalogBySet, qryGetLatestBySet and qryGetLatest,
 * then, for latest-only requests, FullCatalogLatest (no set) or a set-filtered FullCatalogBySet
 * plus FullCatalogLatestBySet (one set). A final SELECT then reads the chosen view with the
 * status, set, name-mask, date and backup-location filters. Views are created in dependency order,
 * and each DDL step opens its own connection and only logs its own failure, so later steps still
 * run.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Restore.UIControls;
using System.IO;
using System.Data;
using Microsoft.Experimental.IO;
using System.Globalization;


namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        #region restore queries


        /// <summary>
        /// Returns a reader whose connection closes when the reader is closed, so the caller owns
        /// it and must close it. It returns null when the final query, or the resume query, throws.
        /// lngSetID 0 means every set. sMask is a ';'-separated list of name patterns, or "-1" to
        /// resume. sDateSearch is matched against "Before Date", "Between Dates" and "On Date", and
        /// sBackupLocation against "Local", "Cloud" and "Server".
        /// </summary>
        private SqlDataReader RestoreQuery_SQL_OLD(long lngSetID, bool bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {

            #region RestoreQuery_SQL

            Manager.WriteLog("CALLING RestoreQuery_SQL()...");
            
            int i;
            string sSQL = null;
            string sSQLExtensions = null;
            string sSQLSets = null;
            string sSQLMask = null;
            string sSQLMain = null;
            string sRepTable = null;
            string sTemp = null;
            // Used only while building qryGetLatest. It starts as " WHERE" and becomes " AND"
            // after a condition is added, so every condition can be written with the same prefix.
            string sWhere = " WHERE";
            string sMaskRest = null;
            string sSplitVal = null;
            // Dates are turned into text with the en-US format, so the string literals compared
            // with DateStamp are month-first whatever the machine culture is.
            CultureInfo provider = new CultureInfo("en-US");
            SqlDataReader RestoreQuery = null;

            // The resume path reads FullCatalog directly and builds no views and no filters.
            if (sMask == "-1")
            {
                // Unlike the main path, this adds no Status = 2 condition, so every row with
                // Restore = -1 is returned.
                sSQL = "SELECT * FROM FullCatalog WHERE Restore=-1";
                Manager.WriteLog("QUERY 1 - " + sSQL);
                try
                {
                    SqlConnection dbSqlConnection = new SqlConnection(_ConnString);
                    SqlCommand dbSqlCommand = new SqlCommand(sSQL, dbSqlConnection);
                    dbSqlConnection.Open();
                    // CloseConnection ties the connection's lifetime to the reader, which is why
                    // the connection is not wrapped in a using block here.
                    SqlDataReader result = dbSqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    RestoreQuery = result;
                }
                catch (Exception e)
                {
                    // The error is only logged, and RestoreQuery stays null for the caller.
                    Manager.WriteLog("Error in QUERY 1 - " + e.Message.ToString());
                }
            }
            else
            {
                try
                {
                    // CREATE VIEW fails if the name already exists, so the old views are dropped
                    // first. Errors from the drop are ignored.
                    DeleteQuery("qryGetLatestBySet");
                    DeleteQuery("qryGetLatest");
                }
                catch (Exception) { }

                try
                {
                    // sRepTable first names the view being rebuilt. Later it is the view that the
                    // set, mask and status filters and the final SELECT refer to.
                    sRepTable = "FullCatalogBySet";
                    DeleteQuery(sRepTable);

                    try
                    {
                        // OrigName is the LongPaths path when a row is joined, otherwise Filename,
                        // because IsNull falls back to its second argument on null. The RIGHT JOIN
                        // keeps FullCatalog rows that have no LongPaths row, and the INNER JOIN
                        // drops rows whose SetNameID has no SetNames row.
                        sSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LongPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, LongPaths.LongPath, IsNull(LongPaths.[LongPath], FullCatalog.[Filename]) AS OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder, FullCatalog.BackupLocation, FullCatalog.LPathID ";
                        sSQL = sSQL + " FROM SetNames INNER JOIN (LongPaths RIGHT JOIN [FullCatalog] ON LongPaths.PathID = FullCatalog.LongPathID) ON SetNames.ID = FullCatalog.SetNameID";
                        Manager.WriteLog("QUERY 2 - CREATE VIEW  FullCatalogBySet AS " + sSQL);
                        // Each DDL statement gets its own connection, which the using block
                        // disposes even when ExecuteNonQuery throws.
                        using (SqlConnection dbSqlConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand dbSqlCommand = new SqlCommand("CREATE VIEW  FullCatalogBySet AS " + sSQL, dbSqlConnection);
                            dbSqlConnection.Open();
                            dbSqlCommand.ExecuteNonQuery();
                            dbSqlConnection.Close();
                            dbSqlCommand = null;
                        }

                    }
                    catch (Exception e)
                    {
                        Manager.WriteLog("Error in QUERY 2 - " + e.Message.ToString());
                    }
                    try
                    {
                        // One row per OrigName. Each Max is taken on its own, so ID is the largest
                        // ID for that name and not necessarily the ID of the row with the latest
                        // DateStamp.
                        sSQL = "CREATE VIEW qryGetLatestBySet AS SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, Max(FullCatalogBySet.[ID]) AS [ID] From FullCatalogBySet GROUP BY FullCatalogBySet.OrigName";
                        Manager.WriteLog("QUERY 3 - " + sSQL);
                        using (SqlConnection dbSqlConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand dbSqlCommand = new SqlCommand(sSQL, dbSqlConnection);
                            dbSqlConnection.Open();
                            dbSqlCommand.ExecuteNonQuery();
                            dbSqlConnection.Close();
                            dbSqlCommand = null;
                        }
                    }
                    catch (Exception e)
                    {
                        Manager.WriteLog("Error in QUERY 3 - " + e.Message.ToString());
                    }

                    try
                    {
                        // qryGetLatest must exist before FullCatalogLatest is created, since that
                        // view joins to it. Its WHERE conditions apply before grouping, so only
                        // rows inside the date and location range compete for the latest entry.
                        sSQLMain = "CREATE VIEW qryGetLatest AS SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, Max(FullCatalog.ID) AS ID FROM FullCatalog ";
                        if (!bAllDate)
                        {
                            // For "On Date", dtTo is replaced by dtFrom plus one day. For example,
                            // dtFrom at midnight on the 5th gives DateStamp >= the 5th 00:00 AND
                            // <= the 6th 00:00.
                            if (sDateSearch == "Before Date")
                            {
                                sSQLMain = sSQLMain + sWhere + " FullCatalog.DateStamp <= '" + dtFrom.ToString(provider) + "' ";
                                sWhere = " AND";
                            }
                            else
                            {
                                if (dtFrom.ToString() != null)
                                {
                                    sSQLMain = sSQLMain + sWhere + " FullCatalog.DateStamp >= '" + dtFrom.ToString(provider) + "' ";
                                    sWhere = " AND";
                                }

                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        sSQLMain = sSQLMain + sWhere + " FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    dtTo = dtFrom.AddDays(1);
                                    sSQLMain = sSQLMain + sWhere + " FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                    sWhere = " AND";
                                }
                            }
                        }
                        // BackupLocation is read as a string of flag characters with 1-based
                        // positions: position 1 for Server, 2 for Local and 3 for Cloud, each set
                        // when it is '1'. For example, "011" matches Local and Cloud but not
                        // Server. Any other non-null value adds no condition.
                        if (sBackupLocation != null)
                        {
                            if (sBackupLocation == "Local")
                            {
                                sSQLMain = sSQLMain + sWhere + " Substring(FullCatalog.BackupLocation,2,1)='1' ";
                            }
                            else if (sBackupLocation == "Cloud")
                            {
                                sSQLMain = sSQLMain + sWhere + " Substring(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if (sBackupLocation == "Server")
                            {
                                sSQLMain = sSQLMain + sWhere + " Substring(FullCatalog.BackupLocation,1,1)='1' ";
                            }
                            sWhere = " AND";
                        }
                        // GROUP BY must come after all WHERE conditions, which is why the grouping
                        // is added last.
                        sSQLMain = sSQLMain + " GROUP BY FullCatalog.OrigName";
                        Manager.WriteLog("QUERY 4 - " + sSQLMain);
                        using (SqlConnection dbSqlConnection = new SqlConnection(_ConnString))
                        {
                            SqlCommand dbSqlCommand = new SqlCommand(sSQLMain, dbSqlConnection);
                            dbSqlConnection.Open();
                            dbSqlCommand.ExecuteNonQuery();
                            dbSqlConnection.Close();
                            dbSqlCommand = null;
                        }
                    }
                    catch (Exception e)
                    {
                        Manager.WriteLog("Error in QUERY 4 - " + e.Message.ToString());
                    }

                    // Latest-only restores read a view that keeps a single version per original
                    // name instead of every stored copy.
                    if (bLatestOnly)
                    {
                        Manager.WriteLog("Loading Most Recent files...");
                        // With no set filter, the latest rows come from FullCatalog joined to
                        // qryGetLatest.
                        if (lngSetID == 0)
                        {
                            Manager.WriteLog("Filter by SetID - " + lngSetID);
                            try
                            {
                                sRepTable = "FullCatalogLatest";
                                DeleteQuery(sRepTable);

                                // The INNER JOIN on qryGetLatest.ID keeps only the row whose ID
                                // equals the largest ID for its name. The Min aggregates then
                                // return that row's own values, because each group holds that row.
                                sSQL = "SELECT FullCatalog.OrigName AS OrigName, Max(FullCatalog.DateStamp) AS DateStamp, ";
                                sSQL = sSQL + "Min(FullCatalog.ID) AS ID, Min(FullCatalog.SetNameID) AS SetNameID, Min(FullCatalog.Extension) AS Extension, ";
                                sSQL = sSQL + "Min(FullCatalog.[File]) AS [File], FullCatalog.[Restore] AS [Restore], Min(FullCatalog.OrigSize) AS OrigSize, Min(FullCatalog.Status) AS Status, ";
                                sSQL = sSQL + "Min(FullCatalog.PrepSize) AS PrepSize, Min(FullCatalog.Attributes) AS Attributes, Min(FullCatalog.Filename) AS Filename, ";
                                sSQL = sSQL + "Min(FullCatalog.StoreMethod) AS StoreMethod, Min(FullCatalog.StoreName) AS StoreName, ";
                                sSQL = sSQL + "Min(FullCatalog.LongPathID) AS LongPathID, Min(FullCatalog.SetName) AS SetName, Min(FullCatalog.SubFolder) AS SubFolder, Min(FullCatalog.FullPFolder) AS FullPFolder, ";
                                sSQL = sSQL + "Min(FullCatalog.Plugin) AS Plugin, Min(FullCatalog.PatchName) AS PatchName, Min(FullCatalog.DependentFolder) as DependentFolder, Min(FullCatalog.Patch) AS Patch, Min(FullCatalog.EncryptMethod) AS EncryptMethod FROM FullCatalog INNER JOIN qryGetLatest ON ";
                                // Only stored rows (Status 2) are kept. The extra date and
                                // location conditions below are added after this, each with a
                                // leading AND.
                                sSQL = sSQL + "qryGetLatest.ID = FullCatalog.ID WHERE FullCatalog.Status = 2 ";
                                if (!bAllDate)
                                {
                                    if (sDateSearch == "Before Date")
                                    {
                                        sSQL = sSQL + "AND FullCatalog.DateStamp <= '" + dtFrom.ToString(provider) + "' ";
                                    }
                                    else
                                    {
                                        if (dtFrom.ToString() != null)
                                        {
                                            sSQL = sSQL + "AND FullCatalog.DateStamp >= '" + dtFrom.ToString(provider) + "' ";
                                        }

                                        if (sDateSearch == "Between Dates")
                                        {
                                            if (dtTo.ToString() != null)
                                            {
                                                sSQL = sSQL + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                            }
                                        }
                                        else if (sDateSearch == "On Date")
                                        {
                                            dtTo = dtFrom.AddDays(1);
                                            sSQL = sSQL + "AND FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                        }
                                    }
                                    // The location filter is added in both cases: inside this
                                    // block when a date filter is in use, and in the else-if
                                    // branch below when bAllDate is true.
                                    if (sBackupLocation != null)
                                    {
                                        if (sBackupLocation == "Local")
                                        {
                                            sSQL = sSQL + "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Cloud")
                                        {
                                            sSQL = sSQL + "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                        }
                                        else if (sBackupLocation == "Server")
                                        {
                                            sSQL = sSQL + "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                        }
                                    }
                                }
                                else if (sBackupLocation != null)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        sSQL = sSQL + "AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        sSQL = sSQL + "AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        sSQL = sSQL + "AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                                // Grouping also by Restore means that a name with rows of both
                                // Restore values yields two rows.
                                sSQL = sSQL + "GROUP BY FullCatalog.OrigName, FullCatalog.[Restore]";
                                Manager.WriteLog("QUERY 5 - CREATE VIEW " + sRepTable + " AS " + sSQL);
                                using (SqlConnection dbSqlConnection = new SqlConnection(_ConnString))
                                {
                                    SqlCommand dbSqlCommand = new SqlCommand("CREATE VIEW " + sRepTable + " AS " + sSQL, dbSqlConnection);
                                    dbSqlConnection.Open();
                                    dbSqlCommand.ExecuteNonQuery();
                                    dbSqlConnection.Close();
                                    dbSqlCommand = null;
                                }

                            }
                            catch (Exception e)
                            {
                                Manager.WriteLog("Error in QUERY 5 - " + e.Message.ToString());
                            }
                        }
                        else
                        {
                            // For one set, FullCatalogBySet is rebuilt with a WHERE on the set ID,
                            // and FullCatalogLatestBySet is then built on top of it.
                            sRepTable = "FullCatalogBySet";
                            DeleteQuery(sRepTable);

                            sSQL = "SELECT FullCatalog.ID, FullCatalog.DateStamp, FullCatalog.SetNameID, FullCatalog.Extension, FullCatalog.[File], FullCatalog.[Restore], FullCatalog.Status, FullCatalog.Attributes, FullCatalog.Filename, FullCatalog.StoreMethod, FullCatalog.StoreName, FullCatalog.LongPathID, FullCatalog.OrigSize, FullCatalog.PrepSize, FullCatalog.TrfResult, FullCatalog.PrepResult, FullCatalog.Patch, FullCatalog.FullPFolder, LongPaths.LongPath, IsNull(LongPaths.[LongPath], FullCatalog.[Filename]) AS OrigName, SetNames.Name AS SetName, FullCatalog.SubFolder, FullCatalog.EncryptMethod, FullCatalog.Plugin, FullCatalog.ModifiedDate, FullCatalog.PatchName, FullCatalog.DependentFolder ";
                            sSQL = sSQL + "FROM SetNames INNER JOIN (LongPaths RIGHT JOIN [FullCatalog] ON LongPaths.PathID = FullCatalog.LongPathID) ON SetNames.ID = FullCatalog.SetNameID;";
                            // The statement ends with ';'. Cutting at its index removes it so a
                            // WHERE clause can be appended. If the index is 0, the whole string is
                            // kept.
                            i = sSQL.IndexOf(';');
                            if (i == 0)
                            {
                                i = sSQL.Length;
                            }
                            if (sSQLExtensions != null)
                            {
                                sSQL = sSQL.Substring(0, i) + " WHERE FullCatalog.Extension " + sSQLExtensions;
                            }
                            else
                            {
                                // When there is no extension clause, the view is limited to
                                // lngSetID. Every date and location condition below is appended
                                // with AND after this WHERE.
                                sSQL = sSQL.Substring(0, i) + " WHERE FullCatalog.SetNameID = " + lngSetID;
                            }
                            if (!bAllDate)
                            {
                                if (sDateSearch == "Before Date")
                                {
                                    sSQL = sSQL + " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(provider) + "' ";
                                }
                                else
                                {
                                    if (dtFrom.ToString() != null)
                                    {
                                        sSQL = sSQL + " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(provider) + "' ";
                                    }

                                    if (sDateSearch == "Between Dates")
                                    {
                                        if (dtTo.ToString() != null)
                                        {
                                            sSQL = sSQL + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                        }
                                    }
                                    else if (sDateSearch == "On Date")
                                    {
                                        dtTo = dtFrom.AddDays(1);
                                        sSQL = sSQL + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                    }
                                }
                            }
                            if (sBackupLocation != null)
                            {
                                // intDBType 0 uses Mid and intDBType 1 uses Substring, with the
                                // same 1-based flag positions. Any other intDBType adds no
                                // location condition.
                                if (intDBType == 0)
                                {
                                    if (sBackupLocation == "Local")
                                    {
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
                                else if (intDBType == 1)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        sSQL = sSQL + " AND Substring(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        sSQL = sSQL + " AND Substring(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        sSQL = sSQL + " AND Substring(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                            }

                            try
                            {
                                Manager.WriteLog("QUERY 6 - CREATE VIEW " + sRepTable + " AS " + sSQL);
                                using (SqlConnection dbSqlConnection = new SqlConnection(_ConnString))
                                {
                                    SqlCommand dbSqlCommand = new SqlCommand("CREATE VIEW " + sRepTable + " AS " + sSQL, dbSqlConnection);
                                    dbSqlConnection.Open();
                                    dbSqlCommand.ExecuteNonQuery();
                                    dbSqlConnection.Close();
                                    dbSqlCommand = null;
                                }
                            }
                            catch (Exception e)
                            {
                                Manager.WriteLog("Error in QUERY 6 - " + e.Message.ToString());
                            }

                            // After this point, sRepTable names FullCatalogLatestBySet, so the
                            // set, mask and status filters and the final SELECT read this view. It
                            // keeps only Status 2 rows, grouped by OrigName and Restore.
                            sRepTable = "FullCatalogLatestBySet";
                            sSQL = "SELECT FullCatalogBySet.OrigName AS OrigName, Max(FullCatalogBySet.DateStamp) AS DateStamp, ";
                            sSQL = sSQL + "Min(FullCatalogBySet.ID) AS ID, Min(FullCatalogBySet.SetNameID) AS SetNameID, ";
                            sSQL = sSQL + "Min(FullCatalogBySet.Extension) AS Extension, Min(FullCatalogBySet.OrigSize) AS OrigSize, Min(FullCatalogBySet.[File]) AS [File], ";
                            sSQL = sSQL + "Min(FullCatalogBySet.PrepSize) AS PrepSize, FullCatalogBySet.[Restore] AS [Restore], Min(FullCatalogBySet.Status) AS Status, ";
                            sSQL = sSQL + "Min(FullCatalogBySet.Attributes) AS Attributes, Min(FullCatalogBySet.Filename) AS Filename, ";
                            sSQL = sSQL + "Min(FullCatalogBySet.StoreMethod) AS StoreMethod, Min(FullCatalogBySet.StoreName) AS StoreName, ";
                            sSQL = sSQL + "Min(FullCatalogBySet.LongPathID) AS LongPathID, Min(FullCatalogBySet.SetName) AS SetName, Min(FullCatalogBySet.FullPFolder) AS FullPFolder, ";
                            sSQL = sSQL + "Min(FullCatalogBySet.Plugin) AS Plugin, Min(FullCatalogBySet.PatchName) AS PatchName, Min(FullCatalogBySet.DependentFolder) as DependentFolder, Min(FullCatalogBySet.Patch) AS Patch, Min(FullCatalogBySet.SubFolder) AS SubFolder, Min(FullCatalogBySet.EncryptMethod) AS EncryptMethod ";
                            sSQL = sSQL + "From FullCatalogBySet WHERE FullCatalogBySet.Status = 2 ";
                            sSQL = sSQL + "GROUP BY FullCatalogBySet.OrigName, FullCatalogBySet.[Restore]";
                            DeleteQuery(sRepTable);

                            try
                            {
                                Manager.WriteLog("QUERY 7 - CREATE VIEW " + sRepTable + " AS " + sSQL);
                                using (SqlConnection dbSqlConnection = new SqlConnection(_ConnString))
                                {
                                    SqlCommand dbSqlCommand = new SqlCommand("CREATE VIEW " + sRepTable + " AS " + sSQL, dbSqlConnection);
                                    dbSqlConnection.Open();
                                    dbSqlCommand.ExecuteNonQuery();
                                    dbSqlConnection.Close();
                                    dbSqlCommand = null;
                                }
                            }
                            catch (Exception e)
                            {
                                Manager.WriteLog("Error in QUERY 7 - " + e.Message.ToString());
                            }
                        }
                    }
                    else
                    {
                        // Without latest-only, rows come straight from FullCatalog, and the date
                        // and location conditions collect in sTemp. Each condition starts with "
                        // AND", so sTemp can be appended after the main WHERE condition.
                        sRepTable = "FullCatalog";
                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                sTemp = " AND FullCatalog.DateStamp <= '" + dtFrom.ToString(provider) + "' ";
                            }
                            else
                            {
                                if (dtFrom.ToString() != null)
                                {
                                    sTemp = " AND FullCatalog.DateStamp >= '" + dtFrom.ToString(provider) + "' ";
                                }
                                if (sDateSearch == "Between Dates")
                                {
                                    if (dtTo.ToString() != null)
                                    {
                                        sTemp = sTemp + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                    }
                                }
                                else if (sDateSearch == "On Date")
                                {
                                    dtTo = dtFrom.AddDays(1);
                                    sTemp = sTemp + " AND FullCatalog.DateStamp <= '" + dtTo.ToString(provider) + "' ";
                                }
                            }
                        }
                        if (sBackupLocation != null)
                        {
                            if (sBackupLocation == "Local")
                            {
                                sTemp = sTemp + " And Substring(FullCatalog.BackupLocation,2,1)='1' ";

                            }
                            else if(sBackupLocation == "Cloud")
                            {
                                sTemp = sTemp + " And Substring(FullCatalog.BackupLocation,3,1)='1' ";
                            }
                            else if(sBackupLocation == "Server")
                            {
                                sTemp = sTemp + " And Substring(FullCatalog.BackupLocation,1,1)='1' ";
                            }
                            sWhere = " AND";
                        }

                    }

                    // The set condition uses sRepTable, so it is written against whichever view
                    // the final SELECT reads.
                    if (lngSetID != 0)
                    {
                        sSQLSets = "(" + sRepTable + ".SetNameID = " + lngSetID + ")";
                    }
                    else
                    {
                        sSQLSets = null;
                    }

                    if (sSQLExtensions != null)
                    {
                        sSQLExtensions = "(" + sRepTable + ".Extension " + sSQLExtensions + ")";
                    }

                    string[] sSplit = sMask.Split(';');
                    foreach (string sSplit_loopVariable in sSplit)
                    {
                        sSplitVal = sSplit_loopVariable;
                        // Single quotes are doubled because each pattern is placed inside a quoted
                        // SQL literal.
                        sSplitVal = sSplitVal.Replace("'", "''");
                        if ((sSplitVal != "") && (sSplitVal != "*.*") && (sSplitVal != "*"))
                        {
                            // Asterisks are removed and the rest is wrapped in %, so it can match
                            // anywhere in OrigName. For example, "*.doc;it's" gives Like '%.doc%'
                            // OR Like '%it''s%'.
                            if (sSplitVal.IndexOf('*') >= 0)
                            {
                                sSQLMask = sSplitVal.Replace("*", "");
                                if (sMaskRest != null)
                                {
                                    sMaskRest = sMaskRest + " OR ";
                                }
                                sMaskRest = sMaskRest + "(" + sRepTable + ".OrigName Like '%" + sSQLMask + "%')";
                            }
                            else
                            {
                                if (sMaskRest != null)
                                {
                                    sMaskRest = sMaskRest + " OR ";
                                }
                                sMaskRest = sMaskRest + "(" + sRepTable + ".OrigName Like '%" + sSplitVal + "%')";
                            }
                        }
                    }
                    // The OR list is wrapped in parentheses so that it binds as one condition when
                    // ANDed with the status condition.
                    if (sMaskRest != null)
                    {
                        sMaskRest = "(" + sMaskRest + ")";
                    }

                    // Every final query requires Status = 2, whichever view it reads.
                    sSQLMain = "(" + sRepTable + ".Status = 2) ";


                    // Without a set filter, the mask (if any) and the status condition form the
                    // WHERE clause, and the date and location conditions in sTemp follow after it.
                    if (lngSetID == 0)
                    {
                        sSQL = "SELECT " + sRepTable + ".* from " + sRepTable;
                        // This checks the raw sMask. Only a whole mask of "", "*.*" or "*" leaves
                        // out the name filter.
                        if ((sMask == "") || (sMask == "*.*") || (sMask == "*"))
                        {
                            sSQL = sSQL + " WHERE " + sSQLMain;
                        }
                        else
                        {
                            sSQL = sSQL + " WHERE (" + sMaskRest + " AND " + sSQLMain + ")";
                        }
                        // sTemp is only filled in the non-latest branch, and each of its parts
                        // starts with AND.
                        if (sTemp != null)
                        {
                            sSQL = sSQL + sTemp;
                        }
                    }
                    else
                    {
                        // With a set filter, the clause starts with the set condition. The
                        // extension, mask, status and sTemp conditions are then ANDed inside the
                        // same outer parentheses.
                        sSQL = "SELECT " + sRepTable + ".* from " + sRepTable + " WHERE (";
                        if (sSQLSets != null)
                        {
                            sSQL = sSQL + sSQLSets;
                        }
                        if (sSQLExtensions != null)
                        {
                            sSQL = sSQL + " AND " + sSQLExtensions;
                        }
                        if (sMaskRest != null)
                        {
                            sSQL = sSQL + " AND " + sMaskRest;
                        }
                        sSQL = sSQL + " AND " + sSQLMain;
                        if (sTemp != null)
                        {
                            sSQL = sSQL + sTemp;
                        }
                        sSQL = sSQL + ") ";
                    }


                    try
                    {
                        Manager.WriteLog("QUERY 8 - " + sSQL);
                        SqlConnection dbSqlConnection = new SqlConnection(_ConnString);
                        SqlCommand dbSqlCommand = new SqlCommand(sSQL, dbSqlConnection);
                        // A timeout of 0 lets the selection run without a time limit, which
                        // matters when it covers a large catalog.
                        dbSqlCommand.CommandTimeout = 0;
                        dbSqlConnection.Open();
                        RestoreQuery = dbSqlCommand.ExecuteReader(CommandBehavior.CloseConnection);
                    }
                    catch (Exception e)
                    {
                        Manager.WriteLog("Error in QUERY 8 - " + e.Message.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
            // This is null when the final query threw, or when any error escaped to the outer
            // catch, which swallows it without logging.
            return RestoreQuery;

            #endregion

        }


        #endregion

    }
}
