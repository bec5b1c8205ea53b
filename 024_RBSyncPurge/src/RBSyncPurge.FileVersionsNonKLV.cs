/*
 * Loads the catalog versions of one non-KLV file for the current backup set and passes them on for
 * examination or purging. On SQL databases set to use stored procedures, the rows come from a
 * stored-procedure call. Otherwise an inline SELECT is built in the Access or SQL dialect and run
 * through RBSyncPurgeDAL.get_FileVersions. The rows are stored in the shared lstFileVersions field
 * before examine_File_Non_KLV or purge_All_Versions is called with no arguments.
 */
using System;

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        /// <summary>
        /// sFilename is used only in the log; rows are selected by backup set and sExt.
        /// bPurgeAllVersions chooses purging over examination.
        /// </summary>
        private void get_File_Versions_Info_Non_KLV( string sFilename, string sExt, bool bPurgeAllVersions = false )
        {
            try
            {
                log.WriteLog("calling get_File_Versions_Info_Non_KLV()...", LOG3, DEBUG_LOG, "SP"); 

                string sCatQuery = "";

                // The stored-procedure path is taken only when both conditions hold, and it
                // receives just the set ID and the extension.
                if (DBConn.DB_Type == (int)RBVars.RBDB_TYPE.RBSQL && DBConn.IsStoredProcedure)
                {
                    lstFileVersions = get_File_Versions_Info_Non_KLV_Stored_Procedure(BackupSet_Info.SetNameID, sExt);
                }
                else
                {
                    // Doubling single quotes lets the extension sit inside a quoted SQL literal,
                    // so O'x becomes O''x; a null extension becomes an empty string.
                    string sSafeExt = (sExt ?? "").Replace("'", "''");

                    // Access requires parentheses around each join when a FROM clause has more
                    // than one join, so its query is written separately from the SQL one.
                    if (DBConn.DB_Type == (int)RBVars.RBDB_TYPE.RBACCESS)
                    {
                        sCatQuery = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, " +
                                    "       (L.[SourceFolder] + '\\' + L.[SourceFile]) AS LPFilename," +
                                    "        C.[Storename], C.[Split], C.[SplitCount], C.[CloudBackupLocation], C.[S3ID], C.[ODID]," +
                                    "        C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID], " +
                                    "        C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], " +
                                    "        [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder] " +
                                    " FROM (([Catalog] C " +
                                    "      LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID) " +
                                    "      LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID]) ";

                        // Only rows with Status 2, a positive ID and the exact extension are kept,
                        // together with the SKIP_ALL_PLUGIN_FILES condition. The rows are ordered
                        // with the highest catalog ID first.
                        sCatQuery += " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0 " +
                                     " AND C.[Extension] = '" + sSafeExt + "' AND " + SKIP_ALL_PLUGIN_FILES +
                                     " ORDER BY C.[ID] DESC ";
                    }
                    else
                    {
                        // The SQL dialect uses unparenthesised joins but selects the same columns
                        // and filters.
                        sCatQuery = " SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, " +
                                    "       (L.SourceFolder + '\\' + L.SourceFile) AS LPFilename," +
                                    "        C.Storename, C.[Split], C.[SplitCount], C.[CloudBackupLocation], C.[S3ID], C.[ODID]," +
                                    "        C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID], " +
                                    "        C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], " +
                                    "        [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder] " +
                                    " FROM [Catalog] C " +
                                    " LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID " +
                                    " LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID] ";

                        sCatQuery += " WHERE (C.[Status] = 2) AND C.SetNameID = " + BackupSet_Info.SetNameID + " AND C.[ID] > 0 " +
                                     " AND C.[Extension] = '" + sSafeExt + "' AND " + SKIP_ALL_PLUGIN_FILES +
                                     " ORDER BY C.[ID] DESC ";
                    }
                    log.WriteLog("QUERY     : " + sCatQuery, LOG3, DEBUG_LOG, "SP");

                    lstFileVersions = RBSyncPurgeDAL.get_FileVersions(sCatQuery);
                }

                // A null result and an empty list are only logged, so neither examination nor
                // purging runs.
                if (lstFileVersions != null)
                {                    
                    log.WriteLog("FILENAME  : " + sFilename, LOG0, DEBUG_LOG, "SP");
                    log.WriteLog("VERSION(s): " + lstFileVersions.Count, LOG0, DEBUG_LOG, "SP");
                    
                    if (lstFileVersions.Count > 0)
                    {
                        if (!bPurgeAllVersions)
                            examine_File_Non_KLV();
                        else
                            purge_All_Versions();
                    }
                    else
                        log.WriteLog("File version count is zero", LOG0, DEBUG_LOG, "SP");
                }
                else
                    log.WriteLog("No file versions found", LOG0, DEBUG_LOG, "SP"); 
            }
            catch (Exception ex)
            {
                // Any failure is logged by message and swallowed, so the caller gets no signal. If
                // the failure came before the assignment, lstFileVersions keeps its earlier value.
                log.WriteLog("Excp(get_File_Versions_Info_Non_KLV) - " + ex.Message.ToString(), LOG0, DEBUG_LOG, "SP"); 
            }
        }        
    }
}
