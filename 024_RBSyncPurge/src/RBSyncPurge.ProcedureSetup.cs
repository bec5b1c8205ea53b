/*
 * Keeps the SQL Server stored procedures used by the purge in step with this code, and calls three
 * of them. Add_Procudures drops and recreates eighteen procedures, one at a time, by sending DROP
 * and CREATE text through RBSyncPurgeDAL.Insert_Update_Delete_Record. It has to run before the
 * three wrappers, which need Remove_Split_Data_Entry, Rename_Catalog_Entry and
 * Get_Count_Split_Data to exist. Each wrapper opens its own SqlConnection from
 * DBConn.ConnectionString, runs one procedure and reads the count from its @affectedcount output
 * parameter. Errors go to log.WriteLog and are never rethrown, so a failed call returns the count
 * as it stood, normally 0. The static ints are the level and type codes passed to WriteLog.
 */
#region

using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security;
using System.Security.Principal;
using velreVelPlugins;

#endregion

namespace RBSyncPurge
{
    public partial class RBSyncPurge
    {
        private static string sFtpUsernName = "";
        /// <summary>
        /// SQL condition on alias C with a space on each side, so it can be joined into queries
        /// that alias Catalog as C; the procedures below write the same test inline.
        /// </summary>
        public static string SKIP_ALL_PLUGIN_FILES = " (C.[PlugIn] <> 'Exchange Server') ";
        /// <summary>
        /// Static, so one value is shared by every instance in the process; it starts false.
        /// </summary>
        public static bool SyncPurge_Completed = false;

        /// <summary>
        /// Log type codes passed as plain ints to WriteLog; SESSION_LOG, BACKUP_LOG and DEBUG_LOG
        /// have the same values as the LOG_TYPE members of the same names.
        /// </summary>
        private static int SESSION_LOG = 0;
        private static int BACKUP_LOG = 1;

        private static int DEBUG_LOG = 2;

        /// <summary>
        /// Value 3, which has no LOG_TYPE member.
        /// </summary>
        private static int BOTH_LOG = 3;

        /// <summary>
        /// Level codes 0 to 3, in the same order as LOG_LEVEL STANDARD to TRACE; this file logs
        /// call entry at LOG3 and exceptions at LOG0.
        /// </summary>
        private static int LOG0 = 0;
        private static int LOG1 = 1;
        private static int LOG2 = 2;

        private static int LOG3 = 3;

        //**************************PROCEDURE*************************************
        #region SP Routines

        private int Remove_Split_Data_Entry_Stored_Procedure(long lngCatID, string sStorename)
        {
            // The entry trace goes to the debug log at the most detailed level; failures go to the
            // backup log at LOG0.
            log.WriteLog("Calling Remove_Split_Data_Entry_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");

            // Stays 0 when opening the connection or running the procedure throws, so 0 means both
            // "nothing deleted" and "failed".
            var iCount = 0;
            try
            {
                // A new connection for each call; if Open throws, the outer catch logs it with
                // marker (2) and the method returns 0.
                var sqlConnection = new SqlConnection();
                sqlConnection.ConnectionString = DBConn.ConnectionString;
                sqlConnection.Open();
                var sqlCmd = new SqlCommand("Remove_Split_Data_Entry", sqlConnection);
                // A timeout of 0 lets the command run with no time limit, so a large Split_Data
                // delete is not cut off.
                sqlCmd.CommandTimeout = 0;
                sqlCmd.Parameters.AddWithValue("@lngCatID", lngCatID);
                sqlCmd.Parameters.AddWithValue("@sStorename", sStorename);
                // StoredProcedure makes the command text a procedure name and binds the parameters
                // by name.
                sqlCmd.CommandType = CommandType.StoredProcedure;
                // The procedure sets this from @@ROWCOUNT after its DELETE on Split_Data by CatID
                // and Storename; removing three split rows gives 3.
                var cmdOutput = new SqlParameter("@affectedcount", SqlDbType.Int);
                cmdOutput.Direction = ParameterDirection.Output;
                sqlCmd.Parameters.Add(cmdOutput);
                try
                {
                    // Because the procedure runs with SET NOCOUNT ON, ExecuteNonQuery returns -1,
                    // and the next line replaces that value with the output parameter.
                    iCount = sqlCmd.ExecuteNonQuery();
                    // Output parameters are filled only after execution finishes, so this read has
                    // to follow the call.
                    iCount = Convert.ToInt32(sqlCmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Remove_Split_Data_Entry_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG,
                        "SP");
                }

                // The inner catch lets execution errors fall through, so this cleanup still runs
                // after a failed procedure call.
                sqlCmd.Dispose();
                sqlConnection.Close();
                sqlConnection.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Remove_Split_Data_Entry_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG,
                    "SP");
            }

            return iCount;
        }

        private int Rename_Catalog_Entry_Stored_Procedure(long lngCatID, string sStorename, string sPermExt)
        {
            log.WriteLog("Calling Rename_Catalog_Entry_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");

            var iCount = 0;
            try
            {
                var sqlConnection = new SqlConnection();
                sqlConnection.ConnectionString = DBConn.ConnectionString;
                sqlConnection.Open();
                var sqlCmd = new SqlCommand("Rename_Catalog_Entry", sqlConnection);
                sqlCmd.CommandTimeout = 0;
                sqlCmd.Parameters.AddWithValue("@lngCatID", lngCatID);
                sqlCmd.Parameters.AddWithValue("@sStorename", sStorename);
                sqlCmd.Parameters.AddWithValue("@sPermExt", sPermExt);
                sqlCmd.CommandType = CommandType.StoredProcedure;
                var cmdOutput = new SqlParameter("@affectedcount", SqlDbType.Int);
                cmdOutput.Direction = ParameterDirection.Output;
                sqlCmd.Parameters.Add(cmdOutput);
                try
                {
                    iCount = sqlCmd.ExecuteNonQuery();
                    // The output count replaces the -1 that ExecuteNonQuery returns under NOCOUNT.
                    iCount = Convert.ToInt32(sqlCmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Rename_Catalog_Entry_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG,
                        "SP");
                }

                sqlCmd.Dispose();
                sqlConnection.Close();
                sqlConnection.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Rename_Catalog_Entry_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG,
                    "SP");
            }

            return iCount;
        }

        private int Get_Count_Split_Data_Stored_Procedure(long lngCatID)
        {
            log.WriteLog("Calling Get_Count_Split_Data_Stored_Procedure()...", LOG3, DEBUG_LOG, "SP");

            var iCount = 0;
            var dstCatalog = new DataSet();
            try
            {
                var sqlConnection = new SqlConnection();
                sqlConnection.ConnectionString = DBConn.ConnectionString;
                sqlConnection.Open();
                var sqlCmd = new SqlCommand("Get_Count_Split_Data", sqlConnection);
                sqlCmd.CommandTimeout = 0;
                sqlCmd.Parameters.AddWithValue("@lngCatID", lngCatID);
                sqlCmd.CommandType = CommandType.StoredProcedure;
                var cmdOutput = new SqlParameter("@affectedcount", SqlDbType.Int);
                cmdOutput.Direction = ParameterDirection.Output;
                sqlCmd.Parameters.Add(cmdOutput);
                try
                {
                    // The procedure only assigns a variable and sends no result set, so
                    // ExecuteScalar's return value is not used; the count comes only from the
                    // output parameter.
                    sqlCmd.ExecuteScalar();
                    iCount = Convert.ToInt32(sqlCmd.Parameters["@affectedcount"].Value);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Get_Count_Split_Data_Stored_Procedure(0)) Ex: " + ex.Message, LOG0, BACKUP_LOG,
                        "SP");
                }

                sqlCmd.Dispose();
                sqlConnection.Close();
                sqlConnection.Dispose();
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Get_Count_Split_Data_Stored_Procedure(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG,
                    "SP");
            }

            return iCount;
        }

        /// <summary>
        /// Builds DROP PROCEDURE by appending the name as given; the callers in this file pass
        /// bracketed dbo names. Any exception from the DAL call is logged with the query text and
        /// not rethrown, so a failed drop, such as one for a procedure that is not there yet, still
        /// lets the CREATE that follows run.
        /// </summary>
        private void Drop_Procedures(string sProcedureName)
        {
            log.WriteLog("Calling Drop_Procedures() Procedure Name: " + sProcedureName, LOG3, DEBUG_LOG, "SP");

            var sQuery = "";
            try
            {
                sQuery = "DROP PROCEDURE " + sProcedureName;
                var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
            }
            catch (Exception ex)
            {
                log.WriteLog("Excp(Drop_Procedures()) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                log.WriteLog("Excp(Drop_Procedures()) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
            }
        }

        /// <summary>
        /// For each of eighteen procedures, drops it and then creates it from the text held here,
        /// so the database always ends up with this version of the body. Each drop/create pair has
        /// its own try, so one failure is logged with its block number and query text, and the
        /// remaining procedures are still created. DROP and CREATE go out as separate calls because
        /// T-SQL requires CREATE PROCEDURE to be alone in its batch.
        /// </summary>
        private void Add_Procudures()
        {
            // Declared outside the inner tries so every catch can log the query text that was last
            // assigned.
            var sQuery = "";
            try
            {
                try
                {
                    Drop_Procedures("[dbo].[Delete_Catalog_Records]");
                    // With @iType 0, deletes the one Catalog row matching ID and Storename; any
                    // other @iType deletes every row in the set with that Extension. @@ROWCOUNT
                    // reads the count from whichever DELETE ran.
                    sQuery = @"CREATE PROCEDURE [dbo].[Delete_Catalog_Records]
	  @lngCatID bigint,
	  @sStorename nvarchar(max),
	  @sExt nvarchar(10),
	  @SetNameID int,
	  @iType int,
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
	  IF (@iType = 0)
		  BEGIN
			DELETE FROM [CATALOG] WHERE [ID] = @lngCatID AND Storename = @sStorename;
		  END
	  ELSE
		  BEGIN
			DELETE FROM [CATALOG] WHERE [SetNameID] = @SetNameID AND Extension = @sExt;
		  END
	  SET @affectedcount = @@ROWCOUNT;
	  RETURN @affectedcount;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(1)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(1)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Delete_LongPaths256_Records]");
                    // Deletes LongPaths256 rows matching both the path ID and the extension, and
                    // reports how many it removed.
                    sQuery = @"CREATE PROCEDURE [dbo].[Delete_LongPaths256_Records]
	  @lngLPathID bigint,
	  @sExt nvarchar(10),
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
	  DELETE FROM [LongPaths256]  WHERE LPathID = @lngLPathID AND [Extension] = @sExt;
	  SET @affectedcount = @@ROWCOUNT;
	  RETURN @affectedcount;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(2)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(2)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Delete_Patch_Orphan_Records]");
                    // Deletes every Patch row for the given catalog ID; the parameter defaults to
                    // 0.
                    sQuery = @"CREATE PROCEDURE [dbo].[Delete_Patch_Orphan_Records]
      @CatalogID bigint = 0,
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
      DELETE FROM [Patch] WHERE [CatalogID] = @CatalogID;
	  SET @affectedcount = @@ROWCOUNT;
	  RETURN @affectedcount;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(3)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(3)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Get_Count_Split_Data]");
                    // Assigns COUNT(*) to the output parameter without returning a result set;
                    // used by Get_Count_Split_Data_Stored_Procedure.
                    sQuery = @"CREATE PROCEDURE [dbo].[Get_Count_Split_Data]
      @lngCatID bigint = 0,
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
	  SELECT @affectedcount = COUNT(*) FROM  [Split_Data] Where [CatID] = @lngCatID;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(4)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(4)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Get_Data_Split_Data]");
                    // Returns the two drive file IDs, StoreName and SplitSize for each Split_Data
                    // row of the catalog ID, as a result set with no output count.
                    sQuery = @"CREATE PROCEDURE [dbo].[Get_Data_Split_Data]
      @CatalogID bigint = 0
AS
BEGIN
      SET NOCOUNT ON;
      Select [GoogleDriveFileID], [OneDriveFileID], [StoreName], [SplitSize] from [Split_Data] Where [CatID] = @CatalogID;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(5)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(5)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[get_File_Versions_Info]");
                    // Returns status-2 versions of one file in a set, newest ID first, excluding
                    // Exchange Server plugin rows. @iFileType 0 matches Catalog.Filename and gives
                    // an empty LPFilename; any other value matches LongPaths256 SourceFolder and
                    // SourceFile, and because the WHERE tests L, rows with no long-path match drop
                    // out. Patch columns are NULL where no Patch row joins.
                    sQuery =
                        @"CREATE PROCEDURE [dbo].[get_File_Versions_Info](@SetnameID int, @sFilename nvarchar(max), @sFile nvarchar(max), @sFolder nvarchar(max), @iFileType int = 0)
     
AS
BEGIN
      SET NOCOUNT ON;
       IF (@iFileType = 0)
		   BEGIN
				SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, '' AS LPFilename, C.Storename, C.[CloudBackupLocation], C.[S3ID], C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID], C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder],C.[Split],C.[SplitCount] FROM [Catalog] C LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID] WHERE (C.[Status] = 2) AND C.SetNameID = @SetnameID AND C.[ID] > 0 AND (C.[Filename] = @sFilename) AND (C.[PlugIn] <> 'Exchange Server') ORDER BY C.[ID] DESC
		   END
	   ELSE
			BEGIN
				SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, (L.SourceFolder + '\' + L.SourceFile) AS LPFilename, C.Storename, C.[CloudBackupLocation], C.[S3ID], C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID], C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder],C.[Split],C.[SplitCount] FROM [Catalog] C LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID] WHERE (C.[Status] = 2) AND C.SetNameID = @SetnameID AND C.[ID] > 0 AND (L.SourceFolder = @sFolder AND L.SourceFile = @sFile) AND (C.[PlugIn] <> 'Exchange Server') ORDER BY C.[ID] DESC
			END
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(6)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(6)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[get_File_Versions_Info_Non_KLV]");
                    // Selects all status-2 rows in the set with an exact extension; Split and
                    // SplitCount come right after Storename here rather than last, so a reader
                    // that uses column positions has to allow for the different order.
                    sQuery =
                        @"CREATE PROCEDURE [dbo].[get_File_Versions_Info_Non_KLV](@SetnameID int, @sExt nvarchar(10))
     
AS
BEGIN
      SET NOCOUNT ON;
      SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, (L.SourceFolder + '\' + L.SourceFile) AS LPFilename, C.Storename, C.[Split], C.[SplitCount], C.[CloudBackupLocation], C.[S3ID], C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID], C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder] FROM [Catalog] C LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID] WHERE (C.[Status] = 2) AND C.SetNameID = @SetnameID AND C.[ID] > 0 AND C.[Extension] = @sExt AND (C.[PlugIn] <> 'Exchange Server') ORDER BY C.[ID] DESC
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(7)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(7)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[get_Files_For_Purge_If_Deleted]");
                    // Lists each filename and long path, once per pair, for status-2 rows whose
                    // filename has no status-2 row with the purge extension in the same set. If
                    // the subquery yields a NULL filename, NOT IN matches nothing and the list is
                    // empty.
                    sQuery =
                        @"CREATE PROCEDURE [dbo].[get_Files_For_Purge_If_Deleted](@SetNameID int = 0, @PurgeExt nvarchar(10))
     
AS
BEGIN
      SET NOCOUNT ON;
      SELECT C.[Filename], (L.[SourceFolder] + '\' + L.[SourceFile]) AS LPFilename FROM [Catalog] C LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID WHERE (C.[Status] = 2) AND C.SetNameID = @SetNameID AND C.[FILENAME] NOT IN (SELECT SC.[FILENAME] FROM [CATALOG] SC WHERE (SC.[Status] = 2) AND SC.SetNameID = @SetNameID AND SC.[EXTENSION] = @PurgeExt) AND (C.[PlugIn] <> 'Exchange Server') GROUP BY C.[FILENAME], (L.[SourceFolder] + '\' + L.[SourceFile])
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(8)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(8)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[get_Files_List_Backupsets]");
                    // Lists each filename and long path pair that has at least one status-2 row
                    // with the purge extension; every group holds at least one row, so the HAVING
                    // clause keeps them all.
                    sQuery =
                        @"CREATE PROCEDURE [dbo].[get_Files_List_Backupsets](@SetNameID int = 0, @PurgeExt nvarchar(10))
     
AS
BEGIN
      SET NOCOUNT ON;
      SELECT C.[Filename], (L.[SourceFolder] + '\' + L.[SourceFile]) AS LPFilename FROM [Catalog] C LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID WHERE (C.[Status] = 2) AND C.SetNameID = @SetNameID AND C.Extension = @PurgeExt AND (C.[PlugIn] <> 'Exchange Server') GROUP BY C.[FILENAME], (L.[SourceFolder] + '\' + L.[SourceFile]) HAVING COUNT(*) > 0 
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(9)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(9)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[get_Files_List_Days]");
                    // Like get_Files_List_Backupsets, but also needs DATEDIFF(DAY, DateStamp, now)
                    // above 0, which counts midnights crossed: a row stamped at 23:59 yesterday
                    // qualifies at 00:01 today, and one stamped earlier today does not.
                    sQuery =
                        @"CREATE PROCEDURE [dbo].[get_Files_List_Days](@SetNameID int = 0, @PurgeExt nvarchar(10))
     
AS
BEGIN
      SET NOCOUNT ON;
      SELECT C.[Filename], (L.[SourceFolder] + '\' + L.[SourceFile]) AS LPFilename FROM [Catalog] C LEFT JOIN Longpaths256 L ON C.LPathID = L.LPathID AND C.SetNameID = L.SetNameID WHERE (C.[Status] = 2) AND C.SetNameID = @SetNameID AND C.Extension = @PurgeExt AND  (C.[PlugIn] <> 'Exchange Server') AND DATEDIFF(DAY, [DateStamp], GETDATE()) > 0 GROUP BY C.[FILENAME], (L.[SourceFolder] + '\' + L.[SourceFile])
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(10)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(10)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[get_Orphan_File_Versions_Info]");
                    // Selects status-3 rows of a set, newest first, with the same columns as
                    // get_File_Versions_Info; unlike the status-2 queries, it has no plugin or
                    // filename filter.
                    sQuery =
                        @"CREATE PROCEDURE [dbo].[get_Orphan_File_Versions_Info]
      @SetNameId int = 0
AS
BEGIN
      SET NOCOUNT ON;
      SELECT [ID] AS CatID, C.[Filename], C.[Extension], C.LPathID, (L.SourceFolder + '\' + L.SourceFile) AS LPFilename, C.Storename, C.[CloudBackupLocation], C.[S3ID], C.[ODID], C.[GDID], C.[DBXID], C.[OneDriveFileID], C.[GoogleDriveFileID], C.PrepSize, C.[SubFolder], C.BackupLocation, C.[DateStamp], [Patch], [PatchName], [FullPFolder], [BasePatchName], [DependentFolder],C.[Split],C.[SplitCount] FROM [Catalog] C LEFT OUTER JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND C.LPathID = L.LPathID LEFT JOIN Patch P ON P.SetNameID = C.SetNameID AND P.CatalogID = C.[ID] WHERE C.SetNameID = @SetNameId AND C.[ID] > 0 AND (C.[Status] = 3) ORDER BY C.[ID] DESC
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(11)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(11)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Get_Orphan_Patch_Info]");
                    // Lists Patch rows in the set whose CatalogID has no Catalog row in that set,
                    // giving each one's base patch name and catalog ID.
                    sQuery =
                        @"CREATE PROCEDURE [dbo].[Get_Orphan_Patch_Info]
      @SetNameID int = 0
AS
BEGIN
      SET NOCOUNT ON;
      SELECT [BasePatchName], [CatalogID] FROM [Patch] WHERE [SetNameID] = @SetNameID AND [CatalogID] NOT IN (SELECT [ID] FROM [Catalog] WHERE [SetNameID] = @SetNameID)
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(12)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(12)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Remove_BackupAudit_Entry_Non_KLV]");
                    // Only counts; nothing is deleted. It counts status-2 rows in the set whose
                    // Extension contains @PurgeExt anywhere, so "ab" matches "xaby", and % or _ in
                    // @PurgeExt act as LIKE wildcards.
                    sQuery = @"CREATE PROCEDURE [dbo].[Remove_BackupAudit_Entry_Non_KLV]
      @SetNameID int = 0,
	  @PurgeExt nvarchar(10),
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
	  SELECT @affectedcount = COUNT(*) FROM [CATALOG]  WHERE ([Status] = 2) AND [Extension] LIKE '%' + @PurgeExt + '%' AND SetNameID = @SetNameID;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(13)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(13)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Remove_FTP_Directory]");
                    // Also only counts, with the same contains match as above but on SubFolder
                    // instead of Extension.
                    sQuery = @"CREATE PROCEDURE [dbo].[Remove_FTP_Directory]
      @SetNameID int = 0,
	  @PurgeExt nvarchar(10),
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
	  SELECT @affectedcount = COUNT(*) FROM [CATALOG]  WHERE ([Status] = 2) AND [SubFolder] LIKE '%' + @PurgeExt + '%' AND SetNameID = @SetNameID;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(14)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(14)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Remove_Split_Data_Entry]");
                    // Deletes the Split_Data rows for one catalog ID and store name;
                    // Remove_Split_Data_Entry_Stored_Procedure calls it.
                    sQuery = @"CREATE PROCEDURE [dbo].[Remove_Split_Data_Entry]
	  @lngCatID bigint,
	  @sStorename nvarchar(max),
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
	  DELETE FROM [Split_Data] WHERE [CatID] = @lngCatID AND Storename = @sStorename;
	  SET @affectedcount = @@ROWCOUNT;
	  RETURN @affectedcount;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(15)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(15)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }


                try
                {
                    Drop_Procedures("[dbo].[Rename_Catalog_Entry]");
                    // Renames one Catalog row's extension; Rename_Catalog_Entry_Stored_Procedure
                    // calls it.
                    sQuery = @"CREATE PROCEDURE [dbo].[Rename_Catalog_Entry]
	  @lngCatID bigint,
	  @sStorename nvarchar(max),
	  @sPermExt nvarchar(100),
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
      UPDATE [CATALOG] SET [Extension] = @sPermExt WHERE [ID] = @lngCatID AND [Storename] = @sStorename;
	  SET @affectedcount = @@ROWCOUNT;
	  RETURN @affectedcount;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(16)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(16)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Update_Catalog_Plugin]");
                    // Sets NULL Plugin values in the set to an empty string. A NULL fails the <>
                    // 'Exchange Server' test in the queries above and drops the row, while ''
                    // passes that test.
                    sQuery = @"CREATE PROCEDURE [dbo].[Update_Catalog_Plugin]
      @SetNameID int = 0,
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
      UPDATE [CATALOG] SET [Plugin] = '' WHERE [Plugin] IS NULL AND [SetNameID] = @SetNameID;
	  SET @affectedcount = @@ROWCOUNT;
	  RETURN @affectedcount;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(17)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(17)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }

                try
                {
                    Drop_Procedures("[dbo].[Update_Catalog_Records]");
                    // Sets both backup location columns on the Catalog row matching ID and
                    // Storename; both parameters are declared nvarchar(100).
                    sQuery = @"CREATE PROCEDURE [dbo].[Update_Catalog_Records]
	  @sCloudBkupLoc nvarchar(100),
	  @sBkupLoc nvarchar(100),
	  @lngCatID bigint,
	  @sStorename nvarchar(max),
	  @affectedcount int OUT
AS
BEGIN
      SET NOCOUNT ON;
      UPDATE [CATALOG] SET [CloudBackupLocation] = @sCloudBkupLoc, [BackupLocation] = @sBkupLoc WHERE [ID] = @lngCatID AND [Storename] = @sStorename;
	  SET @affectedcount = @@ROWCOUNT;
	  RETURN @affectedcount;
END";
                    var iCount = RBSyncPurgeDAL.Insert_Update_Delete_Record(sQuery);
                }
                catch (Exception ex)
                {
                    log.WriteLog("Excp(Add_Procudures(18)) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                    log.WriteLog("Excp(Add_Procudures(18)) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
                }
            }
            catch (Exception ex)
            {
                // Reached only if something outside the inner tries throws; the inner blocks
                // already catch their own errors.
                log.WriteLog("Excp(Add_Procudures()) Ex: " + ex.Message, LOG0, BACKUP_LOG, "SP");
                log.WriteLog("Excp(Add_Procudures()) sQuery: " + sQuery, LOG0, BACKUP_LOG, "SP");
            }
        }

        #endregion
    }
}
