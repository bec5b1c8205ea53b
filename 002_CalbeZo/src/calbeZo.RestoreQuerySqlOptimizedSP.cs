/*
 * Builds and runs the query that selects catalog rows to restore, and returns an open
 * SqlDataReader, or null when a step fails. On the first batch (ENH_Current_Batch 0) it creates
 * the spFullCatalog and spFullCatalogLatest procedures if they are absent. For a restore-all
 * request it also marks the newest row of each original name for restore and loads the marked
 * totals. A mask of "-1" runs a direct query for marked, restorable rows. Any other mask composes
 * set, filename and date filters into a WHERE clause, which is escaped, quoted and passed as a
 * string literal to one of the procedures. The procedure appends that clause to its own SELECT and
 * limits rows with TOP set from the batch size; errors are logged and never thrown.
 */
#region "Initial Stuffs"
#region "Imports"
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Management;
using System.Windows.Forms;
using Restore.UIControls;
using Microsoft.Win32;
using Microsoft.Experimental.IO;
using System.IO;
using Restore;
using System.Globalization;
#endregion
namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        #region "Restore Data"
        /// <summary>
        /// lngSetID 0 means every set, sMask is a semicolon-separated list of name patterns, and
        /// bAllDate true skips date filtering. Setup work (creating procedures, dropping views,
        /// marking rows, logging filters) runs only when ENH_Current_Batch is 0, so a restore's
        /// first call must be made with it at 0. The returned reader owns its connection, which
        /// closes when the reader is closed.
        /// </summary>
        private SqlDataReader RestoreQuery_SQL_OPTIMIZED_SP(long lngSetID, bool bLatestOnly, string sMask, DateTime dtFrom, DateTime dtTo, bool bAllSets, bool bAllDate, string sDateSearch, string sBackupLocation)
        {
            string sqlquery = null;
            string SetWhere = null;
            string sInSpec = null;
            string InSpecWhere = null;
            string AttribWhere = null;
            string DateFilter = null;
            string FilenameFilter = null;
            string StatusCheck = null;
            SqlDataReader Dr = null;
            string oneMask;
            Manager.WriteLog("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
            Manager.WriteLog("CALLING RestoreQuery_SQL_OPTIMIZED_SP(Ctrl)...");
            Manager.WriteLog("ENH_Current_Batch : " + Manager.ENH_Current_Batch.ToString());
            Manager.WriteLog("ENH_ResumeRestore : " + Manager.ENH_ResumeRestore.ToString());
            #region "Create Stored Procedure"
            // Later batches rely on the procedure created here during batch 0.
            if (Manager.ENH_Current_Batch == 0)
            {
                try
                {
                    // @TopValue is compared with 0 as a number: a positive value becomes "TOP n",
                    // and 0 or less returns every row. @input is concatenated after the joins, so
                    // it must be SQL text that starts with WHERE. OrigName takes the folder and
                    // file from LongPaths256 when LPathID is above 0 and the extension and set
                    // match; otherwise it falls back to Filename.
                    string StoreProcedure = "CREATE PROC spFullCatalog(@input nvarchar(max), @TopValue Varchar(15)) AS " +
                        "BEGIN DECLARE @sqlCommand nvarchar(max) " +
                        " IF @TopValue > 0 SET @TopValue = 'TOP ' + @TopValue " +
                        " ELSE SET @TopValue = '' " +
                        " SET @sqlCommand = 'SET NOCOUNT ON SELECT ' + @TopValue + '" +
                        "  C.[ID], C.DateStamp, C.SetNameID, C.Extension, C.[File], C.[Restore], C.[Status], " +
                        " C.Attributes, C.[Filename], C.StoreMethod, C.StoreName, C.LongPathID, C.OrigSize, " +
                        " C.PrepSize, C.TrfResult, C.PrepResult, C.Patch, C.FullPFolder, '''' AS LongPath, " +
                        " CASE WHEN C.LPathID > 0 AND C.Extension = L.Extension AND C.SetNameID = L.SetNameID THEN (L.SourceFolder + '''' + L.SourceFile) ELSE C.Filename END AS OrigName, " +
                        " C.SubFolder, C.EncryptMethod, C.Plugin, C.ModifiedDate, C.PatchName, C.DependentFolder, " +
                        " C.BackupLocation, C.LPathID, C.[Delete], C.[FileIndex], S.[Name] AS SetName " +
                        " FROM [Catalog] AS C " +
                        " LEFT OUTER JOIN LongPaths256 AS L ON C.LPathID = L.LPathID " +
                        " INNER JOIN SETNAMES AS S ON C.SetNameID = S.ID ' + " +
                        " + @input " +
                        " EXEC (@sqlCommand) " +
                        " END ";
                    // CREATE PROC fails if the procedure already exists, so existence is checked
                    // first. The statement runs as its own command because CREATE PROC must be
                    // alone in its batch.
                    if (!check_SP_Exist("spFullCatalog"))
                    {
                        Manager.WriteLog("Query - " + StoreProcedure);
                        using (SqlConnection conn = new SqlConnection(_ConnString))
                        {
                            SqlCommand cmdSProc = new SqlCommand(StoreProcedure, conn);
                            conn.Open();
                            cmdSProc.ExecuteNonQuery();
                            conn.Close();
                            cmdSProc = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is only logged; the later Exec of the missing procedure then
                    // fails, and the method returns null.
                    Manager.WriteLog("Excp(Qry 1) - " + ex.Message.ToString());
                }
            }
            #endregion
            // A resumed restore clears the mask, so no filename filter is built and every marked,
            // restorable row qualifies.
            if (Manager.ENH_ResumeRestore)
            {
                sMask = "";
                Manager.WriteLog("ResumeRestore - " + Manager.ResumeRestore);
            }
            #region "Get Info From the Data Reader"
            // This path skips the set, date and name filters and the TOP batch limit, and reads
            // FullCatalog directly.
            if (sMask == "-1")
            {
                //***************   ONLY THOSE MARKED AND RESTORABLE ARE IN THIS PATH
                sqlquery = "SELECT * FROM [FullCatalog] " +
                            " WHERE [Restore]=1 " +
                            " AND [Status]=2"; //Restorable must be 2
                Manager.WriteLog("QUERY 1 - " + sqlquery);
                SqlConnection conn = null;
                try
                {
                    conn = new SqlConnection(_ConnString);
                    SqlCommand cmd = new SqlCommand(sqlquery, conn);
                    conn.Open();
                    // CloseConnection ties the connection's lifetime to the reader handed back to
                    // the caller.
                    Dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                }
                catch (Exception ex)
                {
                    // On failure the connection is closed here, because no reader exists to close
                    // it, and Dr stays null.
                    if (conn != null) conn.Close();
                    Manager.WriteLog("Error in QUERY 1 - " + ex.Message.ToString());
                }
            }
            else
            {
                #region "Optimized Restore"
                #region "Delete Views for Date Sequencing"
                // View cleanup runs only once per restore, on the first batch.
                if (Manager.ENH_Current_Batch == 0)
                {
                    try
                    {
                        DeleteQuery("qryGetLatestBySet");
                        DeleteQuery("qryGetLatest");

                        string newview;
                        newview = "FullCatalogBySet";
                        newview = "FullCatalogLatest";
                        DeleteQuery(newview);
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(DeleteViews) - " + ex.Message.ToString());
                    }
                }
                #endregion
                try
                {
                    Manager.WriteLog("Most Recent Version - " + bLatestOnly);
                    string TablePrefix = "C";
                    // Latest-only and restore-all both switch to the grouped procedure and the FC
                    // alias it uses.
                    if (bLatestOnly == true || Manager.Start_RestoreAll)
                    {
                        sqlquery = "FullCatalogLatest";
                        if (Manager.ENH_Current_Batch == 0)
                        {
                            Manager.WriteLog("Loading Most Recent files...");
                            Manager.WriteLog("Filter by SetID - " + lngSetID);
                            try
                            {
                                sqlquery = "FullCatalogLatest";
                                DeleteQuery(sqlquery);

                                // The procedure groups FullCatalog rows that share OrigName.
                                // DateStamp and ID take the group maximum, and Restore takes the
                                // maximum of its int value, so one marked version marks the group.
                                // Every other column takes its own MIN independently, so values in
                                // one result row can come from different versions. The procedure
                                // text has no GROUP BY, so @input must supply "GROUP BY
                                // FC.OrigName" after its WHERE.
                                sqlquery = "CREATE PROC spFullCatalogLatest(@input nvarchar(max), @TopValue Varchar(15)) AS " +
                                    "BEGIN DECLARE @sqlCommand nvarchar(max) " +
                                    " IF @TopValue > 0 SET @TopValue = 'TOP ' + @TopValue " +
                                    " ELSE SET @TopValue = '' " +
                                    " SET @sqlCommand = 'SET NOCOUNT ON SELECT ' + @TopValue + '" +
                                    "  FC.OrigName AS OrigName, MAX(FC.DateStamp) AS DateStamp, MAX(FC.ID) AS ID, " +
                                    " Min(FC.SetNameID) AS SetNameID, Min(FC.Extension) AS Extension, Min(FC.[File]) AS [File], " +
                                    " MAX(CONVERT(int, FC.[Restore])) AS [Restore], Min(FC.OrigSize) AS OrigSize, Min(FC.Status) AS Status, " +
                                    " Min(FC.PrepSize) AS PrepSize, Min(FC.Attributes) AS Attributes, Min(FC.Filename) AS Filename, " +
                                    " Min(FC.StoreMethod) AS StoreMethod, Min(FC.StoreName) AS StoreName, Min(FC.LPathID) AS LPathID, " +
                                    " Min(FC.SetName) AS SetName, Min(FC.SubFolder) AS SubFolder, Min(FC.FullPFolder) AS FullPFolder, " +
                                    " Min(FC.Plugin) AS Plugin, Min(FC.PatchName) AS PatchName, Min(FC.DependentFolder) AS DependentFolder, " +
                                    " Min(FC.Patch) AS Patch, Min(FC.EncryptMethod) AS EncryptMethod " +
                                    " FROM FullCatalog FC ' +" +
                                    " @input " +
                                    " EXEC (@sqlCommand) " +
                                    " END ";
                                if (!check_SP_Exist("spFullCatalogLatest"))
                                {
                                    Manager.WriteLog("QUERY 2 - " + sqlquery);
                                    using (SqlConnection conn = new SqlConnection(_ConnString))
                                    {
                                        SqlCommand cmdSProc = new SqlCommand(sqlquery, conn);
                                        conn.Open();
                                        cmdSProc.ExecuteNonQuery();
                                        conn.Close();
                                        cmdSProc = null;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Manager.WriteLog("Excp(QUERY 2) - " + ex.Message.ToString());
                            }
                        }
                        // FC matches the alias inside spFullCatalogLatest, so every filter built
                        // below must use it.
                        TablePrefix = "FC";
                    }
                    if (TablePrefix != "FC")
                    {
                        // Start Preparing the Query
                        sqlquery = "FullCatalog";
                    }
                    // A resume uses the C alias, which matches the column prefix used by
                    // spFullCatalog.
                    if (Manager.ENH_ResumeRestore)
                    {
                        TablePrefix = "C";
                    }

                    #region "Date From To"
                    DateFilter = "";
                    if (bAllDate == false)
                    {
                        // "Before Date" uses only dtFrom as an upper bound. Every other mode uses
                        // dtFrom as a lower bound, and "Between Dates" and "On Date" add an upper
                        // bound.
                        switch (sDateSearch)
                        {
                            case "Before Date":
                                // The fixed en-US culture makes the date text month-first whatever
                                // the machine's culture is.
                                DateFilter = "" + TablePrefix + ".DateStamp <= '" + dtFrom.ToString(new CultureInfo("en-US")) + "' ";
                                break;
                            default:
                                if (dtFrom.ToString() != null)
                                {
                                    DateFilter = "" + TablePrefix + ".DateStamp >= '" + dtFrom.ToString(new CultureInfo("en-US")) + "' ";
                                }
                                switch (sDateSearch)
                                {
                                    case "Between Dates":
                                        if (dtTo.ToString() != null)
                                        {
                                            DateFilter = DateFilter + " AND  " + TablePrefix + ".DateStamp <= '" + dtTo.ToString(new CultureInfo("en-US")) + "' ";
                                        }
                                        break;
                                    case "On Date":
                                        // "On Date" covers dtFrom through one day later, with both
                                        // ends inclusive. For example, a midnight dtFrom gives
                                        // DateStamp >= that midnight AND <= the next midnight.
                                        dtTo = dtFrom.AddDays(1);
                                        DateFilter = DateFilter + " AND  " + TablePrefix + ".DateStamp <= '" + dtTo.ToString(new CultureInfo("en-US")) + "' ";
                                        break;
                                }
                                break;
                        }
                    }
                    #endregion
                    #region "Backup Location"

                    // Local/Remote backup optionally set
                    sBackupLocation = "";
                    if (sBackupLocation != null)
                    {
                        if (sBackupLocation == "Local")
                        {
                            AttribWhere = " SUBSTRING(" + TablePrefix + ".BackupLocation,2,1)='1' ";
                        }
                        else if (sBackupLocation == "Cloud")
                        {
                            AttribWhere = AttribWhere + " SUBSTRING(" + TablePrefix + ".BackupLocation,3,1)='1' ";
                        }
                        else if (sBackupLocation == "Server")
                        {
                            AttribWhere = AttribWhere + " SUBSTRING(" + TablePrefix + ".BackupLocation,1,1)='1' ";
                        }
                    }
                    #endregion
                    #region "SetWhere"
                    // For example, set 7 with the FC prefix gives "(FC.SetNameID = 7)"; 0 adds no
                    // set condition.
                    if (lngSetID != 0)
                    {
                        SetWhere = "(" + TablePrefix + ".SetNameID = " + lngSetID + ")";
                    }
                    //If it is all of most recent
                    else
                    {
                        SetWhere = null;
                    }

                    #endregion

                    #region "InSpecWhere"
                    if (sInSpec != null)
                    {
                        InSpecWhere = "(" + TablePrefix + ".Extension " + sInSpec + ")";
                    }
                    #endregion
                    #region "FilenameFilter"
                    FilenameFilter = "";
                    // Each pattern becomes a substring LIKE, and the patterns are ORed. For
                    // example, "*.doc;report" gives ((C.OrigName Like '%.doc%') OR (C.OrigName
                    // Like '%report%')). Empty, "*" and "*.*" entries add nothing, so "*.*" alone
                    // yields no name filter.
                    string[] MaskList = sMask.Split(';');
                    foreach (string oneMask_loopVariable in MaskList)
                    {
                        oneMask = oneMask_loopVariable;
                        //Sanitize input (convert single quote into 2 for sqlquery inject prevention
                        oneMask = oneMask.Replace("'", "''");
                        if (oneMask != "" && oneMask != "*.*" && oneMask != "*")
                        {

                            // Every * is removed, so wildcard position is lost: "*.doc" becomes
                            // '%.doc%', which also matches "a.docx".
                            if (oneMask.IndexOf('*') >= 0)
                            {
                                string mask = oneMask.Replace("*", "");
                                if (!string.IsNullOrEmpty(FilenameFilter))
                                {
                                    FilenameFilter = FilenameFilter + " OR ";
                                }
                                FilenameFilter = FilenameFilter + "(" + TablePrefix + ".OrigName Like '%" + mask + "%')";
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(FilenameFilter))
                                {
                                    FilenameFilter = FilenameFilter + " OR ";
                                }
                                FilenameFilter = FilenameFilter + "(" + TablePrefix + ".OrigName Like '%" + oneMask + "%')";
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(FilenameFilter))
                    {
                        FilenameFilter = "(" + FilenameFilter + ")";
                    }
                    #endregion
                    // Start Preparing the Query
                    sqlquery = " WHERE (" + TablePrefix + ".[Status] = 2)";

                    #region "All other filters"
                    // Each optional filter is ANDed in its own parentheses. Unset filters are null
                    // or empty and are skipped.
                    if (!string.IsNullOrEmpty(SetWhere))
                    {
                        sqlquery = sqlquery + " AND " + SetWhere;
                    }
                    if (!string.IsNullOrEmpty(sInSpec))
                    {
                        sqlquery = sqlquery + " AND (" + InSpecWhere + ")";
                    }
                    if (!string.IsNullOrEmpty(FilenameFilter))
                    {
                        sqlquery = sqlquery + " AND (" + FilenameFilter + ")";
                    }
                    if (!string.IsNullOrEmpty(DateFilter))
                    {
                        sqlquery = sqlquery + " AND (" + DateFilter + ")";
                    }
                    if (!string.IsNullOrEmpty(StatusCheck))
                    {
                        sqlquery = sqlquery + " AND (" + StatusCheck + ")";
                    }
                    #endregion
                    #region "Logs"
                    // Filters are logged only once per restore, on the first batch.
                    if (Manager.ENH_Current_Batch == 0)
                    {
                        Manager.WriteLog("Function - " + sFunction);
                        Manager.WriteLog("SetWhere - " + SetWhere);
                        Manager.WriteLog("sInSpec - " + sInSpec);
                        Manager.WriteLog("InSpecWhere - " + InSpecWhere);
                        Manager.WriteLog("AllDate - " + bAllDate);
                        Manager.WriteLog("DateSearch - " + sDateSearch);
                        Manager.WriteLog("DateFilter - " + DateFilter);
                        Manager.WriteLog("BackupLocation - " + sBackupLocation);
                        Manager.WriteLog("FilenameFilter - " + FilenameFilter);
                        Manager.WriteLog("StatusCheck - " + StatusCheck);
                    }
                    #endregion

                    #region "RequestRestoreAll & Mark all as Restorable"
                    // Marking runs once, before the Restore = 1 test, GROUP BY and quoting are
                    // appended, because the UPDATE embeds sqlquery as plain SQL.
                    if ((Manager.Start_RestoreAll == true) && (Manager.ENH_Current_Batch == 0))
                    {
                        try
                        {
                            int lngAffected = 0;
                            // For each OrigName that passes the filters, the row with the highest
                            // ID gets Restore = 1, so only one version per name is marked.
                            string qrys = "UPDATE [CATALOG] SET [RESTORE] = 1 WHERE [ID] IN " +
                                    " (SELECT MAX(FC.ID) AS ID FROM FullCatalog FC" +
                                    " " + sqlquery +
                                    " GROUP BY FC.OrigName) ";
                            Manager.WriteLog("QUERY(Upd) - " + qrys);
                            using (SqlConnection Conn = new SqlConnection(_ConnString))
                            {
                                SqlCommand cmdUpdt = new SqlCommand(qrys, Conn);
                                // A CommandTimeout of 0 makes the command wait without a time
                                // limit on a large catalog.
                                cmdUpdt.CommandTimeout = 0;
                                Conn.Open();
                                lngAffected = cmdUpdt.ExecuteNonQuery();

                                Manager.WriteLog("Updated : " + lngAffected + " record(s).");
                                Conn.Close();
                                cmdUpdt = null;
                            }

                            try
                            {
                                // The Files and Bytes of vwGetMarkedCount feed the restore totals.
                                // An empty value leaves its total at 0, and any error is ignored,
                                // so the totals keep their earlier values.
                                qrys = "SELECT * FROM vwGetMarkedCount ";
                                DataTable dt = new DataTable(); // Get the catalog query as a datatable
                                dt = get_Data(qrys);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    Int64 lngCNT = 0;
                                    double lngOSZ = 0;
                                    string value = System.Convert.ToString(dt.Rows[0]["Files"]);
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        lngCNT = System.Convert.ToInt64(value);
                                    }
                                    value = System.Convert.ToString(dt.Rows[0]["Bytes"]);
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        lngOSZ = System.Convert.ToInt64(value);
                                    }
                                    Manager.ENH_Total_Files_Count = lngCNT;
                                    Manager.ENH_Total_Bytes_Count = Manager.FileSize(lngOSZ);
                                }
                            }
                            catch { }
                        }
                        catch (Exception ex)
                        {
                            Manager.WriteLog("Excp(Upd) - " + ex.Message.ToString());
                        }
                    }
                    #endregion

                    // PrepSize ascending puts the smallest prepared files first, so each TOP batch
                    // takes the smallest remaining marked rows.
                    if (TablePrefix == "FC" || Manager.Start_RestoreAll)
                    {
                        // Index IXLastestView is created for this cohesion
                        sqlquery = sqlquery + " AND (" + TablePrefix + ".[Restore] = 1) GROUP BY " + TablePrefix + ".OrigName ORDER BY PrepSize ASC ";
                    }
                    else
                    {
                        sqlquery = sqlquery + " AND (" + TablePrefix + ".[Restore] = 1) ORDER BY PrepSize ASC ";
                    }

                    // To escape the single quote (apostrophe) issues in subfolder names
                    if (sqlquery.Contains("'"))
                    {
                        // Every quote is doubled because the whole clause is about to become one
                        // string literal argument.
                        sqlquery = sqlquery.Replace("'", "''");
                    }
                    // Wrap string 
                    if (sqlquery.Contains("WHERE"))
                    {
                        // An opening quote goes before WHERE and a closing quote at the end. For
                        // example, " WHERE (C.[Status] = 2) AND (C.[Restore] = 1) ORDER BY
                        // PrepSize ASC " becomes " 'WHERE (C.[Status] = 2) ... ASC '".
                        sqlquery = sqlquery.Replace("WHERE", "'WHERE") + "'";
                    }
                    else if (sqlquery.Contains("GROUP"))
                    {
                        sqlquery = sqlquery.Replace("GROUP", "'GROUP") + "'";
                    }
                    else if (sqlquery.Contains("ORDER"))
                    {
                        sqlquery = sqlquery.Replace("ORDER", "'ORDER") + "'";
                    }

                    #region "Fully Qualified StoreProcedure"
                    SqlConnection readerConn = null;
                    try
                    {
                        // The grouped procedure is chosen for latest-only or restore-all, unless
                        // this is a resume.
                        if (((TablePrefix == "FC") || (Manager.Start_RestoreAll == true)) && !Manager.ENH_ResumeRestore)
                        {
                            // This gives, for example, "Exec spFullCatalogLatest 'WHERE ...',
                            // '500'", where the batch size feeds @TopValue and 0 removes the TOP
                            // limit.
                            sqlquery = "Exec spFullCatalogLatest " + sqlquery + ", '" + Manager.ENH_Batch_Size + "'";
                        }
                        else
                        {
                            sqlquery = "Exec spFullCatalog " + sqlquery + ", '" + Manager.ENH_Batch_Size + "'";
                        }
                        Manager.WriteLog("QUERY 8 - " + sqlquery);
                        Manager.WriteLog("RQS : RestoreAll - " + Manager.RestoreAll + "; PlugIn - " + sPlugInCheck);
                        SqlConnection conn = new SqlConnection(_ConnString);
                        readerConn = conn;
                        SqlCommand cmd = new SqlCommand(sqlquery, conn);
                        cmd.CommandTimeout = 0;
                        conn.Open();
                        // The caller must close the reader to release this connection.
                        Dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    }
                    catch (Exception ex)
                    {
                        // Only a connection whose reader was never returned is closed here, and Dr
                        // stays null.
                        if (readerConn != null) readerConn.Close();
                        Manager.WriteLog("Error in QUERY 8 - " + ex.Message.ToString());
                    }
                    #endregion


                }
                catch (Exception ex)
                {
                    Manager.WriteLog("Error in RestoreQuery_SQL() - " + ex.Message);
                }
                #endregion
            }
            #endregion
            Manager.WriteLog("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
            // Null here means that a step failed and was logged.
            return Dr;
        }
        /// <summary>
        /// Check whether the SP exists or not
        /// </summary>
        private bool check_SP_Exist(string spName)
        {
            string sqlquery = "";
            bool retVal = false;
            try
            {
                // sysobjects type 'P' limits the search to stored procedures. The name is bound as
                // a parameter, so the procedure name is not spliced into the SQL text.
                sqlquery = "IF EXISTS (SELECT * FROM sysobjects WHERE type = 'P' AND name = @spName) " +
                            "BEGIN " +
                            "SELECT 1 " +
                            "END " +
                            "ELSE " +
                            "BEGIN " +
                            "SELECT 0 " +
                            "END";
                SqlConnection conn = new SqlConnection(_ConnString);
                SqlCommand cmd = new SqlCommand(sqlquery, conn);
                cmd.Parameters.AddWithValue("@spName", spName ?? string.Empty);
                conn.Open();
                // The scalar is 1 or 0, so true means the procedure exists.
                int count = System.Convert.ToInt16(cmd.ExecuteScalar());
                if (count > 0)
                {
                    retVal = true;
                }
                conn.Close();
                cmd = null;
            }
            catch (Exception ex)
            {
                // An error returns false, so the caller goes on to try CREATE PROC; if the
                // procedure already exists that fails, and the failure is logged.
                Manager.WriteLog("Error in QUERY 1 - " + ex.Message.ToString());
            }
            return retVal;
        }
        #endregion
    }
}
#endregion
