using System;
using System.Windows.Forms;
using SqlClient = System.Data.SqlClient;
namespace CalbeZo
{

    public partial class calbeZo : Form
    {
        #region "RBR Restore Control "

        private SqlClient.SqlDataReader RestoreQuery_SQL(long lngSetID, bool bLatestOnly, string sMask, System.DateTime dtFrom, System.DateTime dtTo,
                                                         bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {

            Restore.UIControls.Manager.WriteLog("CALLING RestoreQuery_SQL()...");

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
            string sSeperator = " WHERE";

            string SubQueryIn = null;

            string selWHERE2 = null;

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");

            try
            {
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

            if ((sMask == "-1") | (sMask == "1"))
            {

                sQuerySql = "SELECT * FROM [FullCatalog] " + " WHERE [Restore]=1 " + " AND [Status]=2";

                Restore.UIControls.Manager.WriteLog("QUERY(RESUME) - " + sQuerySql);

                try
                {
                    var sqlConn = new SqlClient.SqlConnection(_ConnString);
                    var sqlComm = new SqlClient.SqlCommand(sQuerySql, sqlConn);
                    sqlConn.Open();
                    SqlClient.SqlDataReader sqlDR = sqlComm.ExecuteReader();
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
                    DeleteQuery("qryGetLatestBySet");
                    DeleteQuery("qryGetLatest");
                }
                catch (Exception)
                {
                }

                try
                {
                    SubQueryIn = "FullCatalogBySet";
                    DeleteQuery(SubQueryIn);

                    try
                    {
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

                        if (!bAllDate)
                        {
                            if (sDateSearch == "Before Date")
                            {
                                sQueryText = sQueryText + sSeperator + " FullCatalog.DateStamp <= '" + dtFrom.ToString(culture) + "' ";
                                sSeperator = " AND";
                            }
                            else
                            {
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
                                    dtTo = dtFrom.AddDays(1);
                                    sQueryText = sQueryText + sSeperator + " FullCatalog.DateStamp <= '" + dtTo.ToString(culture) + "' ";
                                    sSeperator = " AND";
                                }
                            }
                        }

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

                            sSeperator = " AND";
                        }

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
                        if ((lngSetID == 0))
                        {

                            Restore.UIControls.Manager.WriteLog("Filter by SetID - " + lngSetID);

                            //Get Latest Qry                                                        
                            try
                            {

                                SubQueryIn = "FullCatalogLatest";
                                DeleteQuery(SubQueryIn);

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


                                selWHERE2 = selWHERE2 + "GROUP BY FullCatalog.OrigName, FullCatalog.[Restore] ";


                                Restore.UIControls.Manager.WriteLog("QUERY 5 - CREATE VIEW " + SubQueryIn + " AS " + selWHERE2);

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
                                Restore.UIControls.Manager.WriteLog("Error in QUERY 5 - " + ex.Message.ToString());
                            }

                        }
                        else
                        {

                            /*******************FILE LEVEL******************/

                            SubQueryIn = "FullCatalogBySet";
                            DeleteQuery(SubQueryIn);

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
                                if (intDBType == 0)
                                {
                                    if (sBackupLocation == "Local")
                                    {
                                        selWHERE2 = selWHERE2 + "AND Mid(FullCatalog.BackupLocation,2,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Cloud")
                                    {
                                        selWHERE2 = selWHERE2 + "AND Mid(FullCatalog.BackupLocation,3,1)='1' ";
                                    }
                                    else if (sBackupLocation == "Server")
                                    {
                                        selWHERE2 = selWHERE2 + "AND Mid(FullCatalog.BackupLocation,1,1)='1' ";
                                    }
                                }
                                else if (intDBType == 1)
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
                    string[] words = varMask.Split(delimiterChars);
                    foreach (string s in words)
                    {
                        sFilename = s;
                        sWhereItem = "";

                        sFilename = sFilename.Replace("'", "''");

                        //Append Mask
                        if ((sFilename != "") && (sFilename != "*.*") && (sFilename != "*"))
                        {

                            if (sFilename.IndexOf("*") >= 0)
                            {
                                sWhereItem = sFilename.Trim().Replace("*", "%");

                                if (sNewSQL != null)
                                    sNewSQL = sNewSQL + " OR ";


                                if ((!sWhereItem.Contains(".")))
                                {
                                    if ((!sWhereItem.StartsWith("%")))
                                        sWhereItem = "%" + sWhereItem;

                                    if ((!sWhereItem.EndsWith("%")))
                                        sWhereItem = sWhereItem + "%";

                                    sNewSQL = sNewSQL + " (" + SubQueryIn + ".OrigName Like '" + sWhereItem + "') ";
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
                            else
                            {

                                if (string.IsNullOrEmpty(sWhereItem))
                                {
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
                        sNewSQL = "(" + sNewSQL + ")";
                    }

                    //We only need the files that have been prepped
                    sWhereStatus = "(" + SubQueryIn + ".Status = 2) AND (" + SubQueryIn + ".Filename IS NOT NULL)";
                    sNewSQLDate = " AND ((" + SubQueryIn + ".PLUGIN = '') Or (" + SubQueryIn + ".PLUGIN IS NULL)) ";
                    if ((Restore.UIControls.Manager.IsRestoreAll) & (!Restore.UIControls.Manager.IsResumeRestoreAll) & (Restore.UIControls.Manager.SelectedBatch.Replace("Batch ", "") == "1"))
                    {
                        var UpdateSQL = "";
                        if (((lngSetID == 0)))
                        {
                            UpdateSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                            UpdateSQL = UpdateSQL + SubQueryIn + ".[ID] from " + SubQueryIn;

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
                            UpdateSQL = UpdateSQL + ")";
                        }
                        else
                        {
                            UpdateSQL = "Update [Catalog] Set [Restore] = -1 Where [ID] In (SELECT ";
                            UpdateSQL = UpdateSQL + SubQueryIn + ".[ID] from " + SubQueryIn + " WHERE (";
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
                        Restore.UIControls.Manager.WriteLog("sNewSQL - " + UpdateSQL);
                    }

                    if ((Restore.UIControls.Manager.IsRestoreAll) && (Restore.UIControls.Manager.SelectedBatch.Replace("Batch ", "") == "1"))
                    {
                        var sSQL = "";
                        Restore.UIControls.Manager.WriteLog("Delay 2");
                        System.Threading.Thread.Sleep(2000);
                        try
                        {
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

                    if ((lngSetID == 0))
                    {

                        //============All Files============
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
                        sQueryText = sQueryText + ") ";

                    }


                    Restore.UIControls.Manager.WriteLog("RQc : RestoreAll - " + Restore.UIControls.Manager.RestoreAll + "; PlugIn - " + sNewSQLDate);
                    //'--Batching
                    if ((Restore.UIControls.Manager.IsBatch) == true)
                    {
                        if (!string.IsNullOrEmpty(Restore.UIControls.Manager.SelectedBatch))
                        {
                            var IniFile_Local = new IniFile(Restore.UIControls.Manager.iniConfigDBpath);
                            var batchNumber_Local = "";
                            batchNumber_Local = IniFile_Local.IniReadValue("Login", "BatchSize");
                            double iLastID = 0;
                            var sSQL = "";

                            if (Restore.UIControls.Manager.SelectedBatch.Replace("Batch ", "") == "1")
                            {
                                //STARTING VALUE
                                iLastID = 0;
                            }
                            else
                            {
                                sSQL = sQueryText;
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

                                dtIDs = get_Data(sSQL);
                                if (((dtIDs != null) && dtIDs.Rows.Count > 0))
                                {
                                    double i = 0;
                                    for (var j = 0; j <= dtIDs.Rows.Count - 1; j++)
                                    {
                                        i = i + 1;
                                        iLastID = Convert.ToInt64(dtIDs.Rows[j]["ID"].ToString());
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

                            if (iLastID > 0 && (!string.IsNullOrEmpty(batchNumber_Local)))
                            {
                                sQueryText = sQueryText + " AND (" + SubQueryIn + ".ID < " + iLastID.ToString() + ")";
                            }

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
                            sQueryText = sQueryText + " ORDER BY " + SubQueryIn + ".OrigName ";
                        }
                    }
                    try
                    {
                        Restore.UIControls.Manager.WriteLog("QUERY 8 - " + sQueryText);
                        var sqlConn = new SqlClient.SqlConnection(_ConnString);
                        var sqlComm = new SqlClient.SqlCommand(sQueryText, sqlConn);
                        sqlComm.CommandTimeout = 0;
                        sqlConn.Open();
                        rsData = sqlComm.ExecuteReader();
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

            return rsData;
        }

        #endregion

    }
}
